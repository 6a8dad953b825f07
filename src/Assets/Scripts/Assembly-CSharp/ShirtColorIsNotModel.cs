/*
 * Inverse outfit check: false only when the color attribute is one of the five known lowercase
 * names and matches the current outfit.
 */
using UnityEngine;
using System;
using System.Xml;

public class ShirtColorIsNotModel : ConditionModel {

  public string color = String.Empty;

  public ShirtColorIsNotModel() {}
  
  public bool check (LevelModel level) {
    if (color == "blue" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.BLUE)
      return false;
    if (color == "green" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.GREEN)
      return false;
    if (color == "gold" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.GOLD)
      return false;
    if (color == "red" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RED)
      return false;
    if (color == "retro" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO)
      return false;
    // An unknown or misspelled color yields true, so for example "Red" passes even while the
    // outfit is red.
    return true;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    color = elem.GetAttribute("color");
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("shirtColorIsNot", null);
    writer.WriteAttributeString("color", color);
    writer.WriteEndElement();
  }

}
