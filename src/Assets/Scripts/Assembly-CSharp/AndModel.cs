/*
 * Logical-and over a list of child conditions, each built from a child XML element and checked in
 * list order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class AndModel : ConditionModel {

  public List<ConditionModel> conditions;

  public AndModel() {}

public bool check (LevelModel level) {
  // Stops at the first child that is false; an empty list yields true because the loop never runs.
  for (int i=0; i<conditions.Count; i++) {
    ConditionModel condition = conditions[i];
    if (!condition.check(level))
      return false;
  }
  return true;
}

public void fromXML(System.Xml.XmlElement elem) {
  conditions = new List<ConditionModel>();
  // Each child node is cast to XmlElement, turned into a condition by IfModel.GetConditionModel,
  // then filled by its own fromXML.
  foreach (XmlNode subNode in elem.ChildNodes) {
    ConditionModel subModel = IfModel.GetConditionModel((XmlElement)subNode);
    subModel.fromXML((XmlElement)subNode);
    conditions.Add(subModel);
  }
}

public void toXML(XmlWriter writer) {
  writer.WriteStartElement("and", null);
  foreach (var c in conditions) {
    c.toXML(writer);
  }
  writer.WriteEndElement();
}

}
