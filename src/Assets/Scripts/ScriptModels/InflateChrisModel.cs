/*
 * Script step that puts Chris into the floating state if he is not already in it, then advances at
 * once from start.
 */
using System;
using System.Xml;
using UnityEngine;

public class InflateChrisModel : ScriptModel {
    bool instantly;

    public InflateChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {}

    public override void fromXML(XmlElement elem) {
        // Convert.ToBoolean accepts only "true" or "false", in any case; a missing attribute
        // leaves instantly false.
        if (elem.HasAttribute("instantly")) {
            instantly = Convert.ToBoolean(elem.GetAttribute("instantly"));
        }
    }

    public override void toXML(XmlWriter writer) {
        writer.WriteStartElement("inflateChris");
        if (instantly) {
            writer.WriteAttributeString("instantly", "true");
        }
        writer.WriteEndElement();
    }

    public override void start(LevelModel level) {
        // When Chris is already floating, nothing changes and no balloon is added. Otherwise this
        // clears the suspension and animation override that hover or imprison steps set.
        if (level.chris.FloatState != ChrisModel.FloatStateEnum.FLOATING) {
            level.chris.velocity = new Vector2(0, 0);
            level.gm.gameData.balloons += 1;
            level.chris.Inflate(instantly);
            level.chris.KnockedBack = false;
            level.chris.suspended = false;
            level.chris.chrisView.overrideAnimation = false;
        }
        nextScriptable.nextScript(this);
    }

    public override void onFrame(LevelModel level) {
    }

    public override void onKey(string key, LevelModel level) {}
}
