/*
 * Stores an integer counter in the game data's global string map under the given name, replacing
 * any earlier entry. The number is kept as its ToString text, so value 5 becomes "5", which
 * SubFromCounterModel parses back with int.Parse.
 */
using System.Xml;

public class SetCounterModel : ScriptModel
{
    public string name;
    public int value;

    public SetCounterModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        name = elem.GetAttribute("name");
        value = int.Parse(elem.GetAttribute("value"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setCounter");
        writer.WriteAttributeString("name", name);
        writer.WriteAttributeString("value", value.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.gm.gameData.global[name] = value.ToString();
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
