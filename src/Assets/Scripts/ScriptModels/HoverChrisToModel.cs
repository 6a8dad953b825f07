/*
 * Scripted step that flies Chris in a straight line to a fixed point and waits for him to arrive
 * before handing control to the next script. fromXML and toXML round-trip the target and the hang
 * flag; start suspends and poses Chris and aims his velocity at the target; onFrame polls his
 * position until he is close enough. The move counters raised in start are lowered only on
 * arrival, so the step holds them for its whole run.
 */
using System.Xml;
using UnityEngine;

public class HoverChrisToModel : ScriptModel {
    float x;
    float y;
    bool hang;

    public HoverChrisToModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        x = Util.ParseFloat(elem.GetAttribute("x"));
        y = Util.ParseFloat(elem.GetAttribute("y"));
        // Only the presence of hang counts, so hang="false" still sets it; toXML writes "true".
        if (elem.HasAttribute("hang")) {
            hang = true;
        }
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("hoverChrisTo");
        writer.WriteAttributeString("x", x.ToString());
        writer.WriteAttributeString("y", y.ToString());
        if (hang) {
            writer.WriteAttributeString("hang", "true");
        }
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.swallowPunchOnScript = true;
        level.chris.suspended = true;
        if (hang) {
            level.chris.hangingStoryMode = true;
        } else {
            level.chris.chrisView.overrideAnimation = true;
            level.chris.chrisView.spriteRenderer.sprite = level.chris.chrisView.GetChrisSprites().chrisInjured[0];
            level.chris.velocity = new Vector2(0, 0);
            level.chris.BlinkingInvulnerableTimer = 0.0f;
        }
        
        Vector3 target = new Vector3(x, y, 0.0f);
        // Unit direction to the target scaled to a speed of 2: from (0,0) to (3,4) the distance is
        // 5, giving a velocity of (1.2, 1.6).
        level.chris.velocity = (target - level.chris.position) / Vector2.Distance(target, level.chris.position) * 2.0f;

        level.moveChrisDuringScriptCounter += 1;
        level.moveMonstersDuringScriptCounter += 1;
    }

    public override void onFrame(LevelModel level) {
        // Arrival is a box test rather than a distance test: each axis must be within 0.1, so an
        // offset of (0.09, -0.09) counts.
        if (level.chris.position.x > x - 0.1f && level.chris.position.x < x + 0.1f &&
            level.chris.position.y > y - 0.1f && level.chris.position.y < y + 0.1f) {
            level.chris.velocity = new Vector2(0, 0);
            level.moveChrisDuringScriptCounter -= 1;
            level.moveMonstersDuringScriptCounter -= 1;
            nextScriptable.nextScript(this);
        }
    }

    public override void onKey(string key, LevelModel level) {}

}
