/*
 * Turns on one named unlock in the lock data and saves it, unless game data blocks unlocks or
 * DEMO_MODE is set, in which case nothing changes. Control moves to the next script either way.
 */
using System.Xml;

public class UnlockModel : ScriptModel
{
    public string name;

    public UnlockModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        name = elem.GetAttribute("name");
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("unlock");
        writer.WriteAttributeString("name", name);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        if (!level.gm.gameData.unlocksBlocked && !level.gm.DEMO_MODE)
        {
            // Names are matched exactly against three fixed strings; an unknown name sets nothing,
            // but the lock data is still saved.
            if (name == "Mean Mode")
            {
                level.gm.lockData.MeanModeUnlocked = true;
            }
            if (name == "Dev Commentary")
            {
                level.gm.lockData.DevCommentaryUnlocked = true;
            }
            if (name == "Quick Start")
            {
                level.gm.lockData.QuickStartUnlocked = true;
            }

            LockData.SaveLockData(level.gm.lockData);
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
