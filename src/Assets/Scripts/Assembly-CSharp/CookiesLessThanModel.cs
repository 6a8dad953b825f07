/*
 * Condition that compares the player's cookies against the "count" attribute.
 */
using UnityEngine;
using System;
using System.Xml;

public class CookiesLessThanModel : ConditionModel {

  public int count;

  public CookiesLessThanModel() {}
  
  public bool check (LevelModel level) {
    // Adds confirmed and provisional cookies; for example 3 + 2 against count 5 is false, since 5
    // is not below 5.
    if (level.gm.gameData.cookies + level.gm.gameData.provisionalCookies < count)
      return true;
    return false;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    count = System.Convert.ToInt32(elem.GetAttribute("count"));
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("cookiesLessThan", null);
    writer.WriteAttributeString("count", count.ToString());
    writer.WriteEndElement();
  }

}
