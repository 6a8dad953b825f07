/*
 * Plays one global sound, shakes the level view's camera with the fixed arguments 4 and 0.05, and
 * passes control to the next script at once without waiting for the shake.
 */
using UnityEngine;
using System.Xml;

public class ShakeCameraModel : ScriptModel
{
    public ShakeCameraModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("shakeCamera");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.monsterBigStep, 1f, 1f, 0.55f, 0.6f, true);
        level.view.ShakeCamera(4f, 0.05f);

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
