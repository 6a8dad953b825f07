/*
 * Condition without attributes that returns the STEAM_DEMO_MODE field on level.gm unchanged.
 */
using UnityEngine;
using System.Xml;

public class IsSteamDemoModel : ConditionModel {

  public IsSteamDemoModel() {}

public bool check (LevelModel level) {
  return level.gm.STEAM_DEMO_MODE;
}

public void fromXML(System.Xml.XmlElement elem) {

}

public void toXML(XmlWriter writer) {
  writer.WriteStartElement("isSteamDemo", null);
  writer.WriteEndElement();
}

}
