/*
 * Condition true whenever the sound manager's current song name differs from the "name" attribute;
 * the string comparison is ordinal and case-sensitive.
 */
using UnityEngine;
using System;
using System.Xml;

public class CurrentSongIsNotModel : ConditionModel {

  public string name = String.Empty;

  public CurrentSongIsNotModel() {}
  
  public bool check (LevelModel level) {
    return level.gm.soundManager.currentSongName != name;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    name = elem.GetAttribute("name");
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("currentSongIsNot", null);
    writer.WriteAttributeString("name", name);
    writer.WriteEndElement();
  }

}
