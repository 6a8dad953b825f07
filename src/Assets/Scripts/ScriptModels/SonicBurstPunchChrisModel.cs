/*
 * Script step that runs Chris's sonic burst punch to completion while the script holds control.
 * start begins the punch and raises the move counters. onFrame drives the punch and moves monsters
 * each frame, and once SonicBurstPunchDurationTimer reaches zero or below it lowers the counters
 * and advances.
 */
using System.Xml;
using UnityEngine;

public class SonicBurstPunchChrisModel : ScriptModel {
    bool instantly;

    public SonicBurstPunchChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("sonicBurstPunchChris");
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.chris.StartSonicBurstPunch();
        level.moveChrisDuringScriptCounter += 1;
        level.moveMonstersDuringScriptCounter += 1;
    }

    public override void onFrame(LevelModel level) {
        level.chris.HandleSonicBurstPunch();
        level.MoveMonsters(true);
        if (level.chris.SonicBurstPunchDurationTimer <= 0.0f) {
            level.moveChrisDuringScriptCounter -= 1;
            level.moveMonstersDuringScriptCounter -= 1;
            nextScriptable.nextScript(this);
        }
    }

    public override void onKey(string key, LevelModel level) {}
}
