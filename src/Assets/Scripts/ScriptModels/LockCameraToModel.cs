/*
 * Points the level camera at a monster named by id and hands control on straight away.
 */
using System;
using System.Xml;
using UnityEngine;

public class LockCameraToModel : ScriptModel {
		
	public String id;
	
	public LockCameraToModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
		this.id = elem.GetAttribute("id");
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("lockCameraTo");
		writer.WriteAttributeString("id", this.id);
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		// The id must already be in monsterMap, so a createMonster step with that id has to run
		// earlier.
		MonsterModel monsterModel = level.monsterMap[this.id];
		level.cameraTarget = monsterModel.view.monsterPrefab;
		this.nextScriptable.nextScript(this);
	}

	public override void onFrame(LevelModel level) {
	}

	public override void onKey(string key, LevelModel level) {
	}

}
