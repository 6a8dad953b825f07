/*
 * Condition true when the named spell differs from the current action in game data; known names
 * are lowercase fist, fireball, crystal, defense, thunder and sword.
 */
using UnityEngine;
using System;
using System.Xml;

public class SpellNotSelectedModel : ConditionModel {

  public string name = String.Empty;

  public SpellNotSelectedModel() {}
  
  public bool check (LevelModel level) {
    if (name == "fist" && level.gm.gameData.currentAction != GameData.ActionEnum.FIST)
      return true;
    if (name == "fireball" && level.gm.gameData.currentAction != GameData.ActionEnum.FIREBALL)
      return true;
    if (name == "crystal" && level.gm.gameData.currentAction != GameData.ActionEnum.CRYSTAL)
      return true;
    if (name == "defense" && level.gm.gameData.currentAction != GameData.ActionEnum.DEFENSE)
      return true;
    if (name == "thunder" && level.gm.gameData.currentAction != GameData.ActionEnum.THUNDER)
      return true;
    if (name == "sword" && level.gm.gameData.currentAction != GameData.ActionEnum.SWORD)
      return true;
    // An unknown name returns false rather than true, so "Fist" or "ice" never passes even though
    // no spell by that name is selected.
    return false;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    name = elem.GetAttribute("name");
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("spellNotSelected", null);
    writer.WriteAttributeString("name", name);
    writer.WriteEndElement();
  }

}
