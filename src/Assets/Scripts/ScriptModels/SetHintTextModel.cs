/*
 * Replaces the level's hintText with the text attribute, writes the same text back in toXML and
 * passes control straight to the next script.
 */
using System.Xml;

public class SetHintTextModel : ScriptModel
{
    public string text;

    public SetHintTextModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        text = elem.GetAttribute("text");
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setHintText");
        writer.WriteAttributeString("text", text);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.hintText = text;
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
