/*
 * Sets or clears the obstacle flag of the grid cell at integer x, y according to the value
 * attribute, then continues to the next script.
 */
using System.Xml;

public class SetTileObstacleModel : ScriptModel
{
    int x;
    int y;
    bool value;

    public SetTileObstacleModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        x = int.Parse(elem.GetAttribute("x"));
        y = int.Parse(elem.GetAttribute("y"));
        value = bool.Parse(elem.GetAttribute("value"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setTileObstacle");
        writer.WriteAttributeString("x", x.ToString());
        writer.WriteAttributeString("y", y.ToString());
        writer.WriteAttributeString("value", value.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        // Unlike DestroyTileModel, this leaves the tile name and the drawn tiles untouched, so the
        // cell looks the same and only its obstacle state changes.
        level.tiles.obstacles[x][y] = value;

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
