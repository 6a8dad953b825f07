/*
 * Mirrors the move into camera. start sets the monster's velocity and raises both
 * move-during-script counters, and onFrame waits until IsInCamera with margin 1.0f turns false. It
 * then zeroes the velocity, lowers the counters and hands control on.
 */
using System;
using System.Xml;
using UnityEngine;

public class MoveOutOfCameraModel : ScriptModel {
	
	String id;
	public float x;
	public float y;
	
	public MoveOutOfCameraModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
		this.id = elem.GetAttribute("id");
		this.x = Util.ParseFloat(elem.GetAttribute("x"));
		this.y = Util.ParseFloat(elem.GetAttribute("y"));
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("moveOutOfCamera");
		writer.WriteAttributeString("id", this.id);
		writer.WriteAttributeString("x", this.x.ToString());
		writer.WriteAttributeString("y", this.y.ToString());
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		MonsterModel monsterModel = level.monsterMap[this.id];
		level.swallowPunchOnScript = true;
		monsterModel.velocity.x = this.x;
		monsterModel.velocity.y = this.y;
		level.moveChrisDuringScriptCounter++;
		level.moveMonstersDuringScriptCounter++;
	}

	public override void onFrame(LevelModel level) {
		MonsterModel monsterModel = level.monsterMap[this.id];
		// Until this check fails, the step stays current, because start never calls nextScript.
		if (!level.IsInCamera(monsterModel, 1.0f)) {
			monsterModel.velocity = new Vector2(0.0f, 0.0f);
			level.moveChrisDuringScriptCounter--;
			level.moveMonstersDuringScriptCounter--;
			this.nextScriptable.nextScript(this);
		}
	}

	public override void onKey(string key, LevelModel level) {
	}

}
