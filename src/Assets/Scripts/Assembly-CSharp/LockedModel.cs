/*
 * Condition that reports whether a named unlockable is still locked, by negating the matching flag
 * in level.gm.lockData.
 */
using UnityEngine;
using System;
using System.Xml;

public class LockedModel : ConditionModel {

  public string name = String.Empty;

  public LockedModel() {}

  public bool check (LevelModel level) {
    if (name == "Quick Start")
      return !level.gm.lockData.QuickStartUnlocked;
    if (name == "Mean Mode")
      return !level.gm.lockData.MeanModeUnlocked;
    if (name == "Dev Commentary")
      return !level.gm.lockData.DevCommentaryUnlocked;
    // Any name other than the three listed ones counts as locked, so a misspelled name yields
    // true.
    return true;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    name = elem.GetAttribute("name");
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("locked", null);
    writer.WriteAttributeString("name", name);
    writer.WriteEndElement();
  }

}
