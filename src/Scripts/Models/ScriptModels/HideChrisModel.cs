/*
 * Script step stored as an empty hideChris element. It sets Chris's hidden flag and moves on to
 * the next script in the same call.
 */
using UnityEngine;
using System.Xml;

public class HideChrisModel : ScriptModel {

	public HideChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {
	}

	override public void fromXML(XmlElement elem) {
	}

	override public void toXML(XmlWriter writer) {
		writer.WriteStartElement("hideChris");
		writer.WriteEndElement();
	}

	override public void start(LevelModel level) {
		level.chris.hidden = true;
		nextScriptable.nextScript(this);
	}

	override public void onFrame(LevelModel level) {
	}

	override public void onKey(string key, LevelModel level) {
	}
}
