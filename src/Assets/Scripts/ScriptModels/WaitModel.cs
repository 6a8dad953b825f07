/*
 * Pauses the script for a number of seconds, advancing when accumulated frame time reaches it or
 * as soon as any key arrives.
 */
using System.Xml;
using UnityEngine;

public class WaitModel : ScriptModel {
	
	public float seconds;
	private float startTime;
	
	public WaitModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
		this.seconds = Util.ParseFloat(elem.GetAttribute("seconds"));
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("wait");
		writer.WriteAttributeString("seconds", this.seconds.ToString());
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		level.swallowPunchOnScript = true;
		this.startTime = 0.0f;
	}

	public override void onFrame(LevelModel level) {
		// startTime sums Time.deltaTime from the 0 set in start; with seconds 1.5 at 60 frames per
		// second, this takes about 90 frames.
		this.startTime += Time.deltaTime;
		if (this.startTime >= this.seconds) {
			this.nextScriptable.nextScript(this);
		}
	}

	public override void onKey(string key, LevelModel level) {
		this.nextScriptable.nextScript(this);
	}

}
