/*
 * Condition that holds only when no monster of type "gas_receptacle" in the level is still
 * unfilled; it has no settings, so its XML element carries no attributes.
 */
using UnityEngine;
using System.Xml;

public class AllReceptaclesFilledModel : ConditionModel {

  public AllReceptaclesFilledModel() {}

public bool check (LevelModel level) {
  for (int i=0; i<level.monsters.Count; i++) {
    if (level.monsters[i].type == "gas_receptacle" && !((GasReceptacleModel)level.monsters[i]).isFilled)
      return false;
  }
  return true;
}

public void fromXML(System.Xml.XmlElement elem) {

}

public void toXML(XmlWriter writer) {
  writer.WriteStartElement("allReceptaclesFilled", null);
  writer.WriteEndElement();
}

}
