/*
 * Condition true when the "color" attribute names the current outfit in game data; accepted names
 * are lowercase blue, green, gold, red and retro.
 */
using UnityEngine;
using System;
using System.Xml;

public class ShirtColorIsModel : ConditionModel {

  public string color = String.Empty;

  public ShirtColorIsModel() {}
  
  public bool check (LevelModel level) {
    if (color == "blue" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.BLUE)
      return true;
    if (color == "green" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.GREEN)
      return true;
    if (color == "gold" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.GOLD)
      return true;
    if (color == "red" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RED)
      return true;
    if (color == "retro" && level.gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO)
      return true;
    // Any other color string, including capitalised forms such as "Blue", never matches, so the
    // condition is false.
    return false;
  }

  public void fromXML(System.Xml.XmlElement elem) {
    color = elem.GetAttribute("color");
  }

  public void toXML(XmlWriter writer) {
    writer.WriteStartElement("shirtColorIs", null);
    writer.WriteAttributeString("color", color);
    writer.WriteEndElement();
  }

}
