/*
 * Script step that removes Chris's tether and advances immediately.
 */
using System.Xml;
using UnityEngine;

public class UntetherChrisModel : ScriptModel {
    public UntetherChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("untetherChris");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.chris.tethered = false;
        TetherUtil.RemoveTether(level.chris.tetherInfo);
        // Clearing the reference after removal means Chris holds no tether info until one of the
        // tether-making steps sets it again.
        level.chris.tetherInfo = null;
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) {
    }

    public override void onKey(string key, LevelModel level) {}
}
