/*
 * Condition true while level.chris is strictly above the y threshold read from the "y" attribute;
 * a position exactly at y counts as false.
 */
using UnityEngine;
using System.Xml;

public class ChrisHigherThanModel : ConditionModel {

  public float y;

  public ChrisHigherThanModel() {}

public bool check (LevelModel level) {
  return level.chris.position.y > y;
}

public void fromXML(System.Xml.XmlElement elem) {
  y = Util.ParseFloat(elem.GetAttribute("y"));
}

public void toXML(XmlWriter writer) {
  writer.WriteStartElement("chrisHigherThan", null);
  writer.WriteAttributeString("y", y.ToString());
  writer.WriteEndElement();
}

}
