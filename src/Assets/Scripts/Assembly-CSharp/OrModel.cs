/*
 * Logical-or over child conditions, each parsed from a nested XML element through
 * IfModel.GetConditionModel and its own fromXML.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class OrModel : ConditionModel {

  public List<ConditionModel> conditions;

  public OrModel() {}

  public bool check (LevelModel level) {
  // Returns at the first true child, so later children are not checked; an empty list yields
  // false.
  foreach (ConditionModel conditionModel in conditions) {
    if (conditionModel.check(level))
      return true;
  }
  return false;
}

public void fromXML(System.Xml.XmlElement elem) {
  conditions = new List<ConditionModel>();
  foreach (XmlNode subNode in elem.ChildNodes) {
    ConditionModel subModel = IfModel.GetConditionModel((XmlElement)subNode);
    subModel.fromXML((XmlElement)subNode);
    conditions.Add(subModel);
  }
}

/// <summary>
/// Children are written back inside one "or" element in list order, matching the order fromXML read
/// them.
/// </summary>
public void toXML(XmlWriter writer) {
  writer.WriteStartElement("or", null);
  foreach (var c in conditions) {
    c.toXML(writer);
  }
  writer.WriteEndElement();
}

}
