/*
 * Condition true when a named global counter, parsed from its stored string, is strictly below
 * value.
 */
using UnityEngine;
using System;
using System.Xml;

public class CounterLessThanModel : ConditionModel {

  public int value;

  public string name = String.Empty;

  public CounterLessThanModel() {}
  
  public bool check (LevelModel level) {
    // A missing counter is stored as "0" before parsing, so with value 1 a never-touched counter
    // passes and the entry now exists.
    if (!level.gm.gameData.global.ContainsKey(name))
      level.gm.gameData.global[name] = "0";
    int v = int.Parse(level.gm.gameData.global[name]);
    if (v < value)
      return true;
    return false;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    name = elem.GetAttribute("name");
    value = int.Parse(elem.GetAttribute("value"));
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("counterLessThan", null);
    writer.WriteAttributeString("name", name);
    writer.WriteAttributeString("value", value.ToString());
    writer.WriteEndElement();
  }

}
