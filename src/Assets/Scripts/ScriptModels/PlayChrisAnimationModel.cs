/*
 * Script step that asks Chris to play a named animation and advances immediately, without waiting
 * for the animation to finish.
 */
using System.Xml;
using UnityEngine;

public class PlayChrisAnimationModel : ScriptModel {
    public string name;

    public PlayChrisAnimationModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        // The name is passed through as-is to PlayAnimation on Chris.
        name = elem.GetAttribute("name");
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("playChrisAnimation");
        writer.WriteAttributeString("name", name);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.chris.PlayAnimation(name);
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) {
    }

    public override void onKey(string key, LevelModel level) {}
}
