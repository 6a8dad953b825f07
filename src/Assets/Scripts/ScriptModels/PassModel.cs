/*
 * A step that only hands control to the next step as soon as it starts; it reads nothing and
 * writes an empty pass element.
 */
using System.Xml;
using UnityEngine;

public class PassModel : ScriptModel {
	
	public PassModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("pass");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		this.nextScriptable.nextScript(this);
	}

	public override void onFrame(LevelModel level) {
	}

	public override void onKey(string key, LevelModel level) {
	}

}
