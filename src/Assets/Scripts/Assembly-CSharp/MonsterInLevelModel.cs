/*
 * Condition true when the monster registered under id is non-null, not dead, and still present in
 * level.monsters.
 */
using UnityEngine;
using System;
using System.Xml;

public class MonsterInLevelModel : ConditionModel {

  public string id = String.Empty;

  public MonsterInLevelModel() {}
  
  public bool check (LevelModel level) {
    if (!level.monsterMap.ContainsKey(id))
      return false;
    MonsterModel m = level.monsterMap[id];
    if (m == null)
      return false;
    if (m.IsDead())
      return false;
    // An entry in monsterMap alone is not enough; the same instance must also be in the monsters
    // list.
    if (level.monsters.Contains(m))
      return true;
    return false;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    id = elem.GetAttribute("id");
  }

  public void toXML(XmlWriter writer) {
      writer.WriteStartElement("monsterInLevel", null);
      writer.WriteAttributeString("id", id);
      writer.WriteEndElement();
  }

}
