/*
 * Script step that teleports Chris to a given x and, if supplied, a given y, then advances in
 * start.
 */
using System.Xml;
using UnityEngine;

public class SetChrisXModel : ScriptModel {
    public float x;
    public float? y;

    public SetChrisXModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        x = Util.ParseFloat(elem.GetAttribute("x"));
        // Reset to null first so that a missing y attribute means "leave y alone", even if this
        // instance parsed a y before.
        y = null;
        if (elem.HasAttribute("y")) {
            y = Util.ParseFloat(elem.GetAttribute("y"));
        }
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("setChrisX");
        writer.WriteAttributeString("x", x.ToString());
        // toXML mirrors fromXML: y is written only when present, so a round trip keeps the
        // attribute optional.
        if (y != null) {
            writer.WriteAttributeString("y", y.ToString());
        }
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.chris.SetX(x);
        if (y != null) {
            level.chris.SetY((float)y);
        }
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) {
    }

    public override void onKey(string key, LevelModel level) {}
}
