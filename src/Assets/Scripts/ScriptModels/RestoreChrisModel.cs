/*
 * Refills health, mp and balloons in game data to their maximum values and hands control to the
 * next script; the step takes no attributes and writes an empty restoreChris element.
 */
using System.Xml;

public class RestoreChrisModel : ScriptModel
{
    public RestoreChrisModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {

    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("restoreChris");

        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.gm.gameData.health = level.gm.gameData.maxHealth;
        level.gm.gameData.mp = level.gm.gameData.maxMp;
        level.gm.gameData.balloons = level.gm.gameData.maxBalloons;
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
