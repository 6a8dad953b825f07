/*
 * Marks a named flag by storing the string "true" in the game data's global map, overwriting any
 * existing entry, then moves on; UnsetFlagModel writes "false" under the same kind of key.
 */
using System.Xml;

public class SetFlagModel : ScriptModel
{
    public string name;

    public SetFlagModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        name = elem.GetAttribute("name");
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setFlag");
        writer.WriteAttributeString("name", name);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.gm.gameData.global[name] = "true";
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
