/*
 * Sets the icon of a named world map location in game data, creating the entry when it is absent,
 * then continues to the next script.
 */
using System.Xml;

public class SetWorldMapIconModel : ScriptModel
{
    public string locationName;
    public string icon;

    public SetWorldMapIconModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        locationName = elem.GetAttribute("locationName");
        icon = elem.GetAttribute("icon");
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setWorldMapIcon");
        writer.WriteAttributeString("locationName", locationName);
        writer.WriteAttributeString("icon", icon);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        if (level.gm.gameData.worldMapLocations.ContainsKey(locationName))
        {
            // The literal text "null" in the XML clears the icon to a real null, and any other
            // string is stored as given.
            if (icon != "null")
            {
                level.gm.gameData.worldMapLocations[locationName].icon = icon;
            }
            else
            {
                level.gm.gameData.worldMapLocations[locationName].icon = null;
            }
        }
        else
        {
            // A new entry takes its availability from the location's defaultAvailable and its icon
            // straight from the attribute.
            WorldMapModel.WorldMapLocationData worldMapLocationData = WorldMapModel.worldMapLocations[locationName];
            level.gm.gameData.worldMapLocations[locationName] = new GameData.WorldLocationData()
            {
                available = worldMapLocationData.defaultAvailable,
                icon = icon,
                name = locationName
            };
        }

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
