/*
 * Turns credits on in game data and resets currentCredit to index 0, then continues straight to
 * the next script; the step takes no attributes.
 */
using System.Xml;

public class StartCreditsModel : ScriptModel
{
    public StartCreditsModel(NextScriptable nextScriptable) : base(nextScriptable)
    {

    }

    public override void fromXML(XmlElement elem)
    {

    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("startCredits");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.gm.gameData.creditsOn = true;
        level.gm.gameData.currentCredit = 0;

        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level)
    {

    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
