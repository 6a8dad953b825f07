/*
 * Condition true when a counter is strictly above value; counters are strings in the global
 * dictionary, except "deathCount", which reads the dedicated deathCount field instead.
 */
using UnityEngine;
using System;
using System.Xml;

public class CounterGreaterThanModel : ConditionModel {

  public int value;

  public string name = String.Empty;

  public CounterGreaterThanModel() {}
  
  public bool check (LevelModel level) {
    int v;
    if (name != "deathCount") {
      // A missing counter is created as "0" before parsing, so value -1 passes for a fresh counter
      // while value 0 does not.
      if (!level.gm.gameData.global.ContainsKey(name))
        level.gm.gameData.global[name] = "0";
      v = int.Parse(level.gm.gameData.global[name]);
    }
    else {
      v = level.gm.gameData.deathCount;
    }
    if (v > value)
      return true;
    return false;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    name = elem.GetAttribute("name");
    value = int.Parse(elem.GetAttribute("value"));
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("counterGreaterThan", null);
    writer.WriteAttributeString("name", name);
    writer.WriteAttributeString("value", value.ToString());
    writer.WriteEndElement();
  }

}
