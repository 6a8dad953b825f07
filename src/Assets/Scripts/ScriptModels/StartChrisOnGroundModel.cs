/*
 * Script step that snaps Chris onto the ground with WarpToGround and advances immediately; it has
 * no attributes, so fromXML reads nothing and toXML writes an empty element.
 */
using System.Xml;
using UnityEngine;

public class StartChrisOnGroundModel : ScriptModel {
    public StartChrisOnGroundModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("startChrisOnGround");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.chris.WarpToGround();
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) {
    }

    public override void onKey(string key, LevelModel level) {}
}
