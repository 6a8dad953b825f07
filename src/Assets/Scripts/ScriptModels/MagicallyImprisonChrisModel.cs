/*
 * Script step that surrounds Chris with three purple spell monsters orbiting him and freezes him
 * in an injured pose. start creates the spells at Chris's position, sets their orbit angles, adds
 * them to the level and registers them under fixed ids. The first onFrame then suspends and poses
 * Chris and advances. The spells stay in the level after the step ends.
 */
using System.Xml;
using UnityEngine;

public class MagicallyImprisonChrisModel : ScriptModel {
    PurpleSpellModel spell1;
    PurpleSpellModel spell2;
    PurpleSpellModel spell3;

    public MagicallyImprisonChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {}

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("magicallyImprisonChris");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        spell1 = new PurpleSpellModel(level, level.chris.position.x, level.chris.position.y);
        spell2 = new PurpleSpellModel(level, level.chris.position.x, level.chris.position.y);
        spell3 = new PurpleSpellModel(level, level.chris.position.x, level.chris.position.y);

        spell1.movementStyle = PurpleSpellModel.MovementStyles.ROTATE_AROUND_CHRIS;
        spell2.movementStyle = PurpleSpellModel.MovementStyles.ROTATE_AROUND_CHRIS;
        spell3.movementStyle = PurpleSpellModel.MovementStyles.ROTATE_AROUND_CHRIS;

        // Starting angles of 30, 115 and 225 degrees spread the spells around Chris; spell2 keeps
        // its default Z tilt while the other two tilt by 45 and -45.
        spell1.rotateAngle = 30.0f;
        spell2.rotateAngle = 115.0f;
        spell3.rotateAngle = 225.0f;

        spell1.rotateZAngle = 45.0f;
        spell3.rotateZAngle = -45.0f;

        level.AddMonster(spell1);
        level.AddMonster(spell2);
        level.AddMonster(spell3);

        // Fixed ids let later scripts that look monsters up in monsterMap, such as the tether
        // step, reach these spells.
        level.monsterMap["MagicallyImprisonChrisSpell1"] = spell1;
        level.monsterMap["MagicallyImprisonChrisSpell2"] = spell2;
        level.monsterMap["MagicallyImprisonChrisSpell3"] = spell3;
    }

    /// <summary>
    /// The pose and freeze are applied on a single frame, after which the script advances.
    /// </summary>
    public override void onFrame(LevelModel level) {
        level.chris.chrisView.overrideAnimation = true;
        level.chris.hidden = false;
        level.chris.suspended = true;
        level.chris.chrisView.spriteRenderer.sprite = level.chris.chrisView.GetChrisSprites().chrisInjured[0];
        level.chris.velocity = new Vector2(0, 0);
        level.chris.BlinkingInvulnerableTimer = 0.0f;
        nextScriptable.nextScript(this);
    }

    public override void onKey(string key, LevelModel level) {}

}
