/*
 * Condition true only when the named global entry exists and equals "true" exactly; unlike the
 * counter checks it does not create missing entries.
 */
using UnityEngine;
using System;
using System.Xml;

public class FlagSetModel : ConditionModel {

  public string name = String.Empty;

  public FlagSetModel() {}
  
  public bool check (LevelModel level) {
      if (level.gm.gameData.global.ContainsKey(name)) {
        if (level.gm.gameData.global[name] == "true") {
          return true;
        }
      }
      // Missing keys and values such as "True" or "1" fall through to false.
      return false;
    }

  public void fromXML(System.Xml.XmlElement elem) {
    name = elem.GetAttribute("name");
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("flagSet", null);
    writer.WriteAttributeString("name", name);
    writer.WriteEndElement();
  }
}
