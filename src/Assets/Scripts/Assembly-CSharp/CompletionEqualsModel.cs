/*
 * Condition true when the completion percentage from game data equals the integer "value"
 * attribute exactly, so 49 does not match 50.
 */
using UnityEngine;
using System.Xml;

public class CompletionEqualsModel : ConditionModel {

  public int value;


  public CompletionEqualsModel() {}

public bool check (LevelModel level) {
  return level.gm.gameData.GetCompletionPercentage() == value;
}

public void fromXML(System.Xml.XmlElement elem) {
  value = int.Parse(elem.GetAttribute("value"));
}

public void toXML(XmlWriter writer) {
  writer.WriteStartElement("completionEquals", null);
  writer.WriteAttributeString("value", value.ToString());
  writer.WriteEndElement();
}

}
