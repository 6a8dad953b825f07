/*
 * Marks a named world map location as available or unavailable in game data. If game data already
 * has an entry, only its available flag changes. Otherwise a new entry is created from the given
 * flag, the location's default icon and its name. Control then passes to the next script.
 */
using System.Xml;

public class SetWorldMapAvailableModel : ScriptModel
{
    public string locationName;
    public bool available;

    public SetWorldMapAvailableModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        locationName = elem.GetAttribute("locationName");
        available = bool.Parse(elem.GetAttribute("available"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setWorldMapAvailable");
        writer.WriteAttributeString("locationName", locationName);
        writer.WriteAttributeString("available", available.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        if (level.gm.gameData.worldMapLocations.ContainsKey(locationName))
        {
            level.gm.gameData.worldMapLocations[locationName].available = available;
        }
        else
        {
            // When game data has no entry yet, the name must exist in
            // WorldMapModel.worldMapLocations, since that entry's defaultIcon seeds the new
            // record.
            WorldMapModel.WorldMapLocationData worldMapLocationData = WorldMapModel.worldMapLocations[locationName];
            level.gm.gameData.worldMapLocations[locationName] = new GameData.WorldLocationData()
            {
                available = this.available,
                icon = worldMapLocationData.defaultIcon,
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
