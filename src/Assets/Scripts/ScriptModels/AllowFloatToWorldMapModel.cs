/*
 * Sets the level's floatToWorldMap flag to true and passes straight on to the next script; the
 * step never sets it back to false, and its XML form is an empty allowFloatToWorldMap element.
 */
using System.Xml;

public class AllowFloatToWorldMapModel : ScriptModel
{
    public AllowFloatToWorldMapModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {

    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("allowFloatToWorldMap");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.floatToWorldMap = true;

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
