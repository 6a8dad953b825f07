/*
 * Sets the outfit in game data from the color attribute by mapping five fixed names to
 * ChrisOutfitEnum values. Any other name leaves the outfit as it was, and the step then continues
 * to the next script.
 */
using System.Xml;

public class SetShirtColorModel : ScriptModel
{
    // Possible values: blue, green, gold, red, retro
    public string color;

    public SetShirtColorModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        color = elem.GetAttribute("color");
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setShirtColor");
        writer.WriteAttributeString("color", color);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        // Matching is exact and case-sensitive, so "Blue" matches none of the branches.
        if (color == "blue")
        {
            level.gm.gameData.chrisOutfit = GameData.ChrisOutfitEnum.BLUE;
        }
        else if (color == "green")
        {
            level.gm.gameData.chrisOutfit = GameData.ChrisOutfitEnum.GREEN;
        }
        else if (color == "gold")
        {
            level.gm.gameData.chrisOutfit = GameData.ChrisOutfitEnum.GOLD;
        }
        else if (color == "red")
        {
            level.gm.gameData.chrisOutfit = GameData.ChrisOutfitEnum.RED;
        }
        else if (color == "retro")
        {
            level.gm.gameData.chrisOutfit = GameData.ChrisOutfitEnum.RETRO;
            // Retro is the only colour that also calls StopHanging on level.chris, and it does so
            // after the outfit has been set.
            level.chris.StopHanging();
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
