/*
 * Script step stored as a faceChris element with a dir attribute. start turns Chris and hands over
 * to the next script in the same call.
 */
using UnityEngine;
using System.Xml;

public class FaceChrisModel : ScriptModel {
	public string dir;

	public FaceChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {
	}

	override public void fromXML(XmlElement elem) {
		dir = elem.GetAttribute("dir");
	}

	override public void toXML(XmlWriter writer) {
		writer.WriteStartElement("faceChris");
		writer.WriteAttributeString("dir", dir);
		writer.WriteEndElement();
	}

	override public void start(LevelModel level) {
		// Only "left", in any letter case, faces left. Any other value faces right, including a
		// missing attribute, which GetAttribute reads as an empty string.
		if (dir.ToLower() == "left") {
			level.chris.FacingRight = false;
		}
		else {
			level.chris.FacingRight = true;
		}
		nextScriptable.nextScript(this);
	}

	override public void onFrame(LevelModel level) {
	}

	override public void onKey(string key, LevelModel level) {
	}
}
