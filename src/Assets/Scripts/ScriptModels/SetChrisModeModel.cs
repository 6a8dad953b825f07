/*
 * Switches the float ability in game data by matching the mode attribute against five fixed
 * strings, and some modes also change HUD flags or a meter on level.chris. An unmatched mode
 * changes nothing, and control passes to the next script in every case.
 */
using System.Xml;

public class SetChrisModeModel : ScriptModel
{
    public string mode;

    public SetChrisModeModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        mode = elem.GetAttribute("mode");
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("setChrisMode");
        writer.WriteAttributeString("mode", mode);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        // no_float also forces the action to FIST, hides both the balloon count and the magic
        // meter, and turns defense off.
        if (mode == "no_float")
        {
            level.gm.gameData.floatAbility = GameData.FloatAbilitiesEnum.NO_FLOAT;
            level.gm.gameData.currentAction = GameData.ActionEnum.FIST;
            level.gm.gameData.showBalloonCount = false;
            level.gm.gameData.showMagicMeter = false;
            level.gm.gameData.defenseActive = false;
        }
        else if (mode == "must_float")
        {
            level.gm.gameData.floatAbility = GameData.FloatAbilitiesEnum.MUST_FLOAT;
        }
        else if (mode == "can_switch")
        {
            level.gm.gameData.floatAbility = GameData.FloatAbilitiesEnum.CAN_SWITCH;
        }
        else if (mode == "total_balloon")
        {
            level.gm.gameData.floatAbility = GameData.FloatAbilitiesEnum.TOTAL_BALLOON;
            // The meter is set directly on level.chris to 800, not stored in game data.
            level.chris.TotalBalloonMeter = 800;
        }
        else if (mode == "can_switch_restore")
        {
            // This undoes the HUD part of no_float: the balloon count shows again, and the magic
            // meter shows only if at least one of the four spells is known. currentAction and
            // defenseActive are left as they are.
            level.gm.gameData.floatAbility = GameData.FloatAbilitiesEnum.CAN_SWITCH;
            level.gm.gameData.showBalloonCount = true;
            if (level.gm.gameData.knowsFireball || level.gm.gameData.knowsCrystal || level.gm.gameData.knowsDefense || level.gm.gameData.knowsThunder)
            {
                level.gm.gameData.showMagicMeter = true;
            }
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
