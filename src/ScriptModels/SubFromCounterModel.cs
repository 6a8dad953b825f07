/*
 * Subtracts the value attribute from a named counter in the game data's global string map, writes
 * the result back as a string and continues to the next script.
 */
using System.Xml;

public class SubFromCounterModel : ScriptModel
{
    public string name;
    public int value;

    public SubFromCounterModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        name = elem.GetAttribute("name");
        value = int.Parse(elem.GetAttribute("value"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("subFromCounter");
        writer.WriteAttributeString("name", name);
        writer.WriteAttributeString("value", value.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        // A missing counter is first seeded with "0", so subtracting 3 from an unset name stores
        // "-3".
        if (!level.gm.gameData.global.ContainsKey(name))
        {
            level.gm.gameData.global[name] = "0";
        }
        // The stored text must parse as an int, so a "true" written by SetFlagModel under the same
        // name would make int.Parse throw.
        int oldValue = int.Parse(level.gm.gameData.global[name]);
        level.gm.gameData.global[name] = (oldValue - value).ToString();
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
