/*
 * Script step that lets Chris keep moving for a fixed number of seconds, optionally letting
 * monsters move and take damage too. start resets the timer and raises the level's permission
 * counters. onFrame adds each frame's Time.deltaTime, and once the total reaches seconds it lowers
 * the same counters and advances.
 */
using System.Xml;
using UnityEngine;
using System;

public class LetChrisFallModel : ScriptModel {
    public float seconds;
    public bool allowMonsterMovement;
    public bool allowMonsterDamage;

    /// <summary>
    /// Holds elapsed time since start; it is reset in start so a reused instance counts from zero.
    /// </summary>
    float startTime;

    public LetChrisFallModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        seconds = Util.ParseFloat(elem.GetAttribute("seconds"));
        if (elem.HasAttribute("allowMonsterMovement")) {
            allowMonsterMovement = Convert.ToBoolean(elem.GetAttribute("allowMonsterMovement"));
        } else {
            allowMonsterMovement = false;
        }
        if (elem.HasAttribute("allowMonsterDamage")) {
            allowMonsterDamage = Convert.ToBoolean(elem.GetAttribute("allowMonsterDamage"));
        } else {
            allowMonsterDamage = false;
        }
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("letChrisFall");

        writer.WriteAttributeString("seconds", seconds.ToString());
        if (allowMonsterMovement) {
            writer.WriteAttributeString("allowMonsterMovement", true.ToString());
        }
        if (allowMonsterDamage) {
            writer.WriteAttributeString("allowMonsterDamage", true.ToString());
        }

        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        level.swallowPunchOnScript = true;
        startTime = 0.0f;
        level.moveChrisDuringScriptCounter += 1;
        if (allowMonsterMovement) {
            level.moveMonstersDuringScriptCounter += 1;
        }
        if (allowMonsterDamage) {
            level.damageMonstersDuringScriptCounter += 1;
        }
    }
    public override void onFrame(LevelModel level) {
        startTime += Time.deltaTime;

        // With seconds = 1.5 at 60 frames per second this fires on about the 90th frame; seconds
        // of zero or less end the step on the first frame.
        if (startTime >= seconds) {
            level.moveChrisDuringScriptCounter -= 1;
            // These decrements test the same flags as start, so each counter returns to the value
            // it had before this step.
            if (allowMonsterMovement) {
                level.moveMonstersDuringScriptCounter -= 1;
            }
            if (allowMonsterDamage) {
                level.damageMonstersDuringScriptCounter -= 1;
            }
            nextScriptable.nextScript(this);
        }
    }

    public override void onKey(string key, LevelModel level) {}
}
