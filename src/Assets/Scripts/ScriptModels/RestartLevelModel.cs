/*
 * Restarts the level through a fade. start flags level.chris as waiting, freezes animations and
 * begins a fade-out. onFrame then polls the fader on each call until it reports faded, refills
 * health, mp and balloons to their maxima, and starts level.gm.levelName again at the start
 * position and facing stored on level.gm.level. It never calls nextScript, so the script chain
 * does not advance past this step.
 */
using System.Xml;

public class RestartLevelModel : ScriptModel
{
    public RestartLevelModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {

    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("restartLevel");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        level.chris.WaitingToStartNewLevel = true;
        level.animationsFrozen = true;
        level.gm.faderController.StartFadeOut();
    }

    public override void onFrame(LevelModel level)
    {
        if (level.gm.faderController.IsFaded())
        {
            level.gm.gameData.health = level.gm.gameData.maxHealth;
            level.gm.gameData.mp = level.gm.gameData.maxMp;
            level.gm.gameData.balloons = level.gm.gameData.maxBalloons;
            level.gm.StartLevel(level.gm.levelName, false, true, false, level.gm.level.chrisStartX, level.gm.level.chrisStartY, level.gm.level.chrisStartFacingRight, level.gm.gameData.floatState);
        }
    }

    public override void onKey(string key, LevelModel level)
    {

    }
}
