/*
 * Script step that sets Chris's velocity once from x and y and advances at once in start.
 */
using System.Xml;
using UnityEngine;

public class SetChrisVelocityModel : ScriptModel {
    public float x;
    public float y;

    public SetChrisVelocityModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        x = Util.ParseFloat(elem.GetAttribute("x"));
        y = Util.ParseFloat(elem.GetAttribute("y"));
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("setChrisVelocity");
        writer.WriteAttributeString("x", x.ToString());
        writer.WriteAttributeString("y", y.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        // Unlike the hover step, this does not suspend Chris or touch the move counters; it only
        // replaces the velocity.
        level.chris.velocity = new Vector2(x, y);
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) {
    }

    public override void onKey(string key, LevelModel level) {}
}
