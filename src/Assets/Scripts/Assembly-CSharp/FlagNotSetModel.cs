/*
 * Inverse flag check: fails only when the named global entry exists and holds exactly the string
 * "true".
 */
using UnityEngine;
using System;
using System.Xml;

public class FlagNotSetModel : ConditionModel {

  public string name = String.Empty;

  public FlagNotSetModel() {}
  
  public bool check (LevelModel level) {
      if (level.gm.gameData.global.ContainsKey(name)) {
        if (level.gm.gameData.global[name] == "true") {
          return false;
        }
      }
      // Absent keys and any other stored text, such as "True" or "false", count as not set;
      // missing entries are not created.
      return true;
    }

  public void fromXML(System.Xml.XmlElement elem) {
    name = elem.GetAttribute("name");
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("flagNotSet", null);
    writer.WriteAttributeString("name", name);
    writer.WriteEndElement();
  }
}
