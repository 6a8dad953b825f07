/*
 * Condition true only when game data does not block unlocks and level.gm is not in DEMO_MODE; it
 * reads no attributes.
 */
using UnityEngine;
using System.Xml;

public class UnlocksAllowedModel : ConditionModel {

  public UnlocksAllowedModel() {}

public bool check (LevelModel level) {
  return !level.gm.gameData.unlocksBlocked && !level.gm.DEMO_MODE;
}

public void fromXML(System.Xml.XmlElement elem) {

}

public void toXML(XmlWriter writer) {
  writer.WriteStartElement("unlocksAllowed", null);
  writer.WriteEndElement();
}

}
