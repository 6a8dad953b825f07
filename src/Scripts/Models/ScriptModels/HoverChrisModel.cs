/*
 * Script step stored as an empty hoverChris element. It sets swallowPunchOnScript, suspends Chris
 * with zero velocity and passes control on at once, leaving nothing for onFrame or onKey.
 */
using UnityEngine;
using System.Xml;

public class HoverChrisModel : ScriptModel {

	public HoverChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {
	}

	override public void fromXML(XmlElement elem) {
	}

	override public void toXML(XmlWriter writer) {
		writer.WriteStartElement("hoverChris");
		writer.WriteEndElement();
	}

	override public void start(LevelModel level) {
		level.swallowPunchOnScript = true;
		level.chris.suspended = true;
		level.chris.velocity = new Vector3(0, 0, 0);
		nextScriptable.nextScript(this);
	}

	override public void onFrame(LevelModel level) {
	}

	override public void onKey(string key, LevelModel level) {
	}
}
