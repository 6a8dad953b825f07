/*
 * Script step stored as a faceChrisToward element that names a monster by id. start turns Chris
 * toward that monster and passes control on at once.
 */
using UnityEngine;
using System.Xml;

public class FaceChrisTowardModel : ScriptModel {
	public string id;

	public FaceChrisTowardModel(NextScriptable nextScriptable) : base(nextScriptable) {
	}

	override public void fromXML(XmlElement elem) {
		id = elem.GetAttribute("id");
	}

	override public void toXML(XmlWriter writer) {
		writer.WriteStartElement("faceChrisToward");
		writer.WriteAttributeString("id", id);
		writer.WriteEndElement();
	}

	override public void start(LevelModel level) {
		// id must be a key of level.monsterMap. When both x positions are equal, the strict
		// comparison leaves Chris facing left.
		MonsterModel monster = level.monsterMap[id];
		level.chris.FacingRight = (monster.position.x > level.chris.position.x);
		nextScriptable.nextScript(this);
	}

	override public void onFrame(LevelModel level) {
	}

	override public void onKey(string key, LevelModel level) {
	}
}
