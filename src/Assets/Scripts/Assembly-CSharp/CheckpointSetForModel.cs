/*
 * Condition true when the world-map location named by locationName exists and its checkpoint file
 * name equals the current level's name.
 */
using UnityEngine;
using System;
using System.Xml;

public class CheckpointSetForModel : ConditionModel {

  public string locationName = String.Empty;

  public CheckpointSetForModel() {}

public bool check (LevelModel level) {
  // The key check comes first, so an unknown location yields false instead of failing the lookup.
  if (level.gm.gameData.worldMapLocations.ContainsKey(locationName) &&
      level.gm.gameData.worldMapLocations[locationName].checkpointFilename == level.levelName)
    return true;
  return false;
}

public void fromXML(System.Xml.XmlElement elem) {
  locationName = elem.GetAttribute("locationName");
}

public void toXML(XmlWriter writer) {
  writer.WriteStartElement("checkpointSetFor", null);
  writer.WriteAttributeString("locationName", locationName);
  writer.WriteEndElement();
}

}
