/*
 * Stores a world map position in game data, converting the x and y attributes into the game data's
 * coordinates, and continues to the next script.
 */
using System.Xml;

public class SetWorldMapLocationModel : ScriptModel
{
    public float x;
    public float y;

    public SetWorldMapLocationModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        x = Util.ParseFloat(elem.GetAttribute("x"));
        y = Util.ParseFloat(elem.GetAttribute("y"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setWorldMapLocation");
        writer.WriteAttributeString("x", x.ToString());
        writer.WriteAttributeString("y", y.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        // Divides by 100 and shifts x by -8, then negates y and shifts it by +4.5. For example, x
        // 800, y 450 gives (0, 0), and x 0, y 0 gives (-8, 4.5).
        level.gm.gameData.worldMapX = (x / 100f - 8f);
        level.gm.gameData.worldMapY = (-y / 100f + 4.5f);
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {
        
    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
