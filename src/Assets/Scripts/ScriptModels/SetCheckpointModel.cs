/*
 * Records a checkpoint for a named world map location. When game data already holds that location,
 * its checkpoint file becomes the current level's name and its start x, y and facing come from the
 * XML attributes. An unknown location name is ignored, and the step continues to the next script
 * in both cases.
 */
using System.Xml;
using UnityEngine;

public class SetCheckpointModel : ScriptModel
{
    public string locationName;
    public float startX;
    public float startY;
    public bool facingRight;

    public SetCheckpointModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        locationName = elem.GetAttribute("locationName");
        startX = Util.ParseFloat(elem.GetAttribute("startX"));
        startY = Util.ParseFloat(elem.GetAttribute("startY"));
        // facingRight has no default, so a missing attribute makes bool.Parse throw inside
        // fromXML.
        facingRight = bool.Parse(elem.GetAttribute("facingRight"));
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setCheckpoint");
        writer.WriteAttributeString("locationName", locationName);
        writer.WriteAttributeString("startX", startX.ToString());
        writer.WriteAttributeString("startY", startY.ToString());
        writer.WriteAttributeString("facingRight", facingRight.ToString());
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        if (level.gm.gameData.worldMapLocations.ContainsKey(locationName))
        {
            level.gm.gameData.worldMapLocations[locationName].checkpointFilename = level.levelName;
            level.gm.gameData.worldMapLocations[locationName].checkpointStartX = startX;
            level.gm.gameData.worldMapLocations[locationName].checkpointStartY = startY;
            level.gm.gameData.worldMapLocations[locationName].checkpointStartFacingRight = facingRight;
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
