/*
 * Removes one ability from game data by name, then recomputes the magic HUD and the selected
 * action from the abilities that remain, and continues. An unmatched name still runs that
 * recomputation.
 */
using System.Xml;

public class UnlearnSpellModel : ScriptModel
{
    public string spell;

    public UnlearnSpellModel(NextScriptable nextScriptable) : base(nextScriptable)
    {
    }

    public override void fromXML(XmlElement elem)
    {
        spell = elem.GetAttribute("spell");
    }

    public override void toXML(XmlWriter writer)
    {
        writer.WriteStartElement("unlearnSpell");
        writer.WriteAttributeString("spell", spell);
        writer.WriteEndElement();
    }

    public override void start(LevelModel level)
    {
        if (spell == "fireball")
        {
            level.gm.gameData.knowsFireball = false;
        }
        else if (spell == "crystal")
        {
            level.gm.gameData.knowsCrystal = false;
        }
        else if (spell == "defense")
        {
            level.gm.gameData.knowsDefense = false;
        }
        else if (spell == "thunder")
        {
            level.gm.gameData.knowsThunder = false;
        }
        else if (spell == "sword")
        {
            level.gm.gameData.upgradeSword = false;
        }

        // When none of the four spells is known, the meter is hidden and both mp and maxMp drop to
        // 0; the sword flag is not part of this check.
        if (!level.gm.gameData.knowsFireball && !level.gm.gameData.knowsCrystal &&!level.gm.gameData.knowsDefense &&!level.gm.gameData.knowsThunder)
        {
            level.gm.gameData.showMagicMeter = false;
            level.gm.gameData.mp = 0;
            level.gm.gameData.maxMp = 0;
        }

        // The action falls back to FIST and becomes FIREBALL only while fireball is still known,
        // so this step also resets a selected crystal, defense or thunder action.
        level.gm.gameData.currentAction = GameData.ActionEnum.FIST;
        if (level.gm.gameData.knowsFireball)
        {
            level.gm.gameData.currentAction = GameData.ActionEnum.FIREBALL;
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
