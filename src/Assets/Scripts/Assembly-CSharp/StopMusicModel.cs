/*
 * Script step without attributes that stops the current song in start and advances to the next
 * script at once, leaving onFrame with nothing to do.
 */
using UnityEngine;
using System;
using System.Xml;

public class StopMusicModel : ScriptModel {

  public StopMusicModel(NextScriptable nextScriptable) : base(nextScriptable) {}

  public override void fromXML(System.Xml.XmlElement elem) {
  }
  
  public override void toXML(XmlWriter writer) {
    writer.WriteStartElement("stopMusic", null);
    writer.WriteEndElement();
  }

  public override void start(LevelModel level) {
    level.gm.soundManager.StopSong();
    nextScriptable.nextScript(this);
  }

  public override void onFrame(LevelModel level) {
    //nop
  }
  public override void onKey(String key, LevelModel level) {}

}
