/*
 * Script step that plays one named sound effect and then continues. Unlike the other audio steps
 * it does its work in onFrame rather than start, so nothing plays until onFrame runs.
 */
using UnityEngine;
using System;
using System.Xml;

public class StartSoundEffectModel : ScriptModel {
  public String name;
  public float volume;

  public StartSoundEffectModel(NextScriptable nextScriptable) : base(nextScriptable) {}

  public override void fromXML(System.Xml.XmlElement elem) {
    name = elem.GetAttribute("name");
    volume = Util.ParseFloat(elem.GetAttribute("volume"));
  }
  
  public override void toXML(XmlWriter writer) {
    writer.WriteStartElement("startSoundEffect", null);
    writer.WriteAttributeString("name", name);
    writer.WriteAttributeString("volume", volume.ToString());
    writer.WriteEndElement();
  }

  public override void start(LevelModel level) {
    level.swallowPunchOnScript = true;
  }

  public override void onFrame(LevelModel level) {
    // Maps the name to a clip by exact string match; the names are distinct, so at most one clip
    // is chosen, and only Chime also accepts a lowercase spelling.
    AudioClip clip = null;
    float pitch = 1f;
    if (name == "Fanfare") clip = level.gm.soundManager.fanfareSound;
    if (name == "PianoChrisTheme") clip = level.gm.soundManager.pianoChrisThemeSound;
    if (name == "Highlight") clip = level.gm.soundManager.highlightSound;
    if (name == "Whistle") {
      clip = level.gm.soundManager.whistleSound;
    }
    if (name == "HornHonk") {
      clip = level.gm.soundManager.hornHonkSound;
    }
    if (name == "Pop") {
      clip = level.gm.soundManager.popSound;
    }
    if (name == "Magic") clip = level.gm.soundManager.magicSound;
    if (name == "ElevatorDing") clip = level.gm.soundManager.elevatorDingSound;
    if (name == "chime" || name == "Chime") {
      clip = level.gm.soundManager.chimeSound;
    }
    if (name == "Squash") {
      clip = level.gm.soundManager.squashSound;
    }
    if (name == "TwigSnap") {
      clip = level.gm.soundManager.twigSnapSound;
    }
    if (name == "Splash") {
      clip = level.gm.soundManager.splashSound;
      // Splash alone plays at pitch 0.4; every other clip keeps pitch 1.
      pitch = .4f;
    }
    if (name == "Snap") {
      clip = level.gm.soundManager.snapSound;
    }
    // An unknown name leaves clip null and plays nothing, yet the script still advances; volume
    // fills both volume arguments and pitch fills both pitch arguments.
    if (clip != null)
      level.gm.soundManager.PlayGlobalSound2(clip, volume, volume, pitch, pitch);
    nextScriptable.nextScript(this);
  }
  public override void onKey(String key, LevelModel level) {}

}
