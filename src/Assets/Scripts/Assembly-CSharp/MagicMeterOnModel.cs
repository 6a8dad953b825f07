/*
 * Condition without attributes that is true while the showMagicMeter flag in game data is set; its
 * XML form is an empty element.
 */
using UnityEngine;
using System.Xml;

public class MagicMeterOnModel : ConditionModel {


  public MagicMeterOnModel() {}
  
  public bool check (LevelModel level) {
    if (level.gm.gameData.showMagicMeter)
      return true;
    return false;
  }

  public void fromXML(System.Xml.XmlElement elem) {
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("magicMeterOn", null);
    writer.WriteEndElement();
  }

}
