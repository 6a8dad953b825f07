/*
 * Script step that makes the named ambience play at a given volume, then passes control on within
 * the same call.
 */
using UnityEngine;
using System;
using System.Xml;

public class StartAmbienceModel : ScriptModel {
  public String ambienceName;
  public float volume;

  public StartAmbienceModel(NextScriptable nextScriptable) : base(nextScriptable) {}

  public override void fromXML(System.Xml.XmlElement elem) {
    // The XML attribute is "ambience", matching what toXML writes.
    ambienceName = elem.GetAttribute("ambience");
    volume = Util.ParseFloat(elem.GetAttribute("volume"));
  }
  
  public override void toXML(XmlWriter writer) {
    writer.WriteStartElement("startAmbience", null);
    writer.WriteAttributeString("ambience", ambienceName);
    writer.WriteAttributeString("volume", volume.ToString());
    writer.WriteEndElement();
  }

  public override void start(LevelModel level) {
    // A different ambience is stopped and the new one started; if the same one is already current,
    // only its volume changes and it is not restarted.
    if (level.gm.soundManager.currentAmbienceName != ambienceName) {
      level.gm.soundManager.StopAmbience();
      level.gm.soundManager.StartAmbience(ambienceName, volume);
    }
    else {
      level.gm.soundManager.ChangeAmbienceVolume(volume);
    }
    // The step completes inside start, which is why onFrame has nothing to do.
    nextScriptable.nextScript(this);
  }

  public override void onFrame(LevelModel level) {
    //nop
  }
  public override void onKey(String key, LevelModel level) {}

}
