/*
 * Script step that makes the named song play at the given volume and then continues at once.
 */
using UnityEngine;
using System;
using System.Xml;

public class StartMusicModel : ScriptModel {
  public String songName;
  public float volume;

  public StartMusicModel(NextScriptable nextScriptable) : base(nextScriptable) {}

  public override void fromXML(System.Xml.XmlElement elem) {
    // Reads the "song" attribute, the same name toXML writes.
    songName = elem.GetAttribute("song");
    volume = Util.ParseFloat(elem.GetAttribute("volume"));
  }
  
  public override void toXML(XmlWriter writer) {
    writer.WriteStartElement("startMusic", null);
    writer.WriteAttributeString("song", songName);
    writer.WriteAttributeString("volume", volume.ToString());
    writer.WriteEndElement();
  }

  public override void start(LevelModel level) {
    // Switching songs stops the current one first; asking for the song that is already current
    // only adjusts its volume and does not restart it.
    if (level.gm.soundManager.currentSongName != songName) {
      level.gm.soundManager.StopSong();
      level.gm.soundManager.StartSong(songName, volume);
    }
    else {
      level.gm.soundManager.ChangeSongVolume(volume);
    }
    nextScriptable.nextScript(this);
  }

  public override void onFrame(LevelModel level) {
    //nop
  }
  public override void onKey(String key, LevelModel level) {}

}
