/*
 * Clears a named flag by storing the string "false" in the game data's global map instead of
 * removing the key, then hands control on; SetFlagModel writes "true" under the same scheme.
 */
using System.Xml;

public class UnsetFlagModel : ScriptModel
{
    public string name;

    public UnsetFlagModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        name = elem.GetAttribute("name");
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("unsetFlag");
        writer.WriteAttributeString("name", name);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.gm.gameData.global[name] = "false";
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
