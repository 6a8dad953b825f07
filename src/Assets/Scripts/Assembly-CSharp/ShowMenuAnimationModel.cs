/*
 * Script step that pauses the level, opens an inventory menu set up to play the chosen animation,
 * and waits until that menu is gone before handing control to the next step.
 */
using UnityEngine;
using System;
using System.Xml;

public class ShowMenuAnimationModel : ScriptModel {
  public String selection;

  InventoryMenuModel imm;

  public ShowMenuAnimationModel(NextScriptable nextScriptable) : base(nextScriptable) {}

  public override void fromXML(System.Xml.XmlElement elem) {
    selection = elem.GetAttribute("selection");
  }
  
  public override void toXML(XmlWriter writer) {
    writer.WriteStartElement("showMenuAnimation", null);
    writer.WriteAttributeString("selection", selection);
    writer.WriteEndElement();
  }

  public override void start(LevelModel level) {
    level.PausePhysicsObjects();
    imm = new InventoryMenuModel(level.gm);
    imm.animationSelection = selection;
    level.gm.paused = true;
    // pauseable stays false while the menu shows; onFrame sets it back to true once
    // level.gm.pauseMenu becomes null.
    level.gm.pauseable = false;
    level.gm.pauseMenu = imm;
    level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.portalSuckSound, 0.75f, 0.75f, 3f, 3f, true);
  }

  public override void onFrame(LevelModel level) {
    // Polled each frame; this step never clears pauseMenu itself and ends only once it is null.
    if (level.gm.pauseMenu == null) {
      level.gm.pauseable = true;
      nextScriptable.nextScript(this);
    }
  }
  public override void onKey(String key, LevelModel level) {}

}
