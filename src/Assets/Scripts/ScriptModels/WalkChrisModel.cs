/*
 * Walks Chris at a fixed horizontal velocity for a given number of seconds, making one movement
 * call per onFrame and continuing the script once the time has passed. start resets the elapsed
 * time and raises the level's moveMonstersDuringScriptCounter. The final frame lowers the counter
 * again, so each walk leaves it balanced.
 */
using System.Xml;
using UnityEngine;

public class WalkChrisModel : ScriptModel {
    public float seconds;
    public float velocityX;
    bool ignoreCollisions = true;

    /// <summary>
    /// Holds the elapsed time of the walk rather than a start timestamp; it is reset in start so
    /// the step can run again.
    /// </summary>
    float startTime;

    public WalkChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        seconds = Util.ParseFloat(elem.GetAttribute("seconds"));
        velocityX = Util.ParseFloat(elem.GetAttribute("velocityX"));
        if (elem.HasAttribute("ignoreCollisions")) {
            // A missing attribute means true, and toXML writes the attribute only when it is
            // false, so a round trip keeps the value.
            ignoreCollisions = System.Convert.ToBoolean(elem.GetAttribute("ignoreCollisions"));
        } else {
            ignoreCollisions = true;
        }
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("walkChris");

        writer.WriteAttributeString("seconds", seconds.ToString());
        writer.WriteAttributeString("velocityX", velocityX.ToString());
        if (!ignoreCollisions) {
            writer.WriteAttributeString("ignoreCollisions", ignoreCollisions.ToString());
        }

        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        startTime = 0.0f;
        level.moveMonstersDuringScriptCounter += 1;
    }
    public override void onFrame(LevelModel level) {
        
        level.chris.ignoreCollisions = ignoreCollisions;
        level.chris.FixedUpdateChris(true, velocityX);
        // Collision ignoring applies only to this one movement call and is then turned off.
        level.chris.ignoreCollisions = false;
        startTime += Time.deltaTime;

        // With seconds at 0.5 and about 60 frames per second, the walk ends after roughly 30
        // frames.
        if (startTime >= seconds) {
            level.moveMonstersDuringScriptCounter -= 1;
            nextScriptable.nextScript(this);
        }
    }

    public override void onKey(string key, LevelModel level) {}
}
