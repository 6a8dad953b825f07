/*
 * Ends play by sending the game to the title screen; start never calls nextScript, so the script
 * chain stops here.
 */
using System.Xml;
using UnityEngine;

public class EndGameModel : ScriptModel {
	
	public EndGameModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("endGame");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		level.gm.StartTitleScreen();
	}

	public override void onFrame(LevelModel level) {
	}

	public override void onKey(string key, LevelModel level) {
	}

}
