/*
 * Reads a createMonster step from XML and writes it back. When run, it spawns a monster of the
 * given type at (x, y) and adds it to the level. It registers the monster in monsterMap under its
 * id so later steps can look it up, then hands control on at once.
 */
using System;
using System.Xml;
using UnityEngine;

public class CreateMonsterModel : ScriptModel {
	
	public String type;
	public float x;
	public float y;
	public String id;
	public String tag;
	
	public CreateMonsterModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
		this.type = elem.GetAttribute("type");
		this.x = Util.ParseFloat(elem.GetAttribute("x"));
		this.y = Util.ParseFloat(elem.GetAttribute("y"));
		this.id = elem.GetAttribute("id");
		// tag is optional and stays null when absent, which makes toXML leave it out again.
		if (elem.HasAttribute("tag")) {
			this.tag = elem.GetAttribute("tag");
		}
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("createMonster");
		writer.WriteAttributeString("type", this.type);
		writer.WriteAttributeString("x", this.x.ToString());
		writer.WriteAttributeString("y", this.y.ToString());
		writer.WriteAttributeString("id", this.id);
		if (this.tag != null) {
			writer.WriteAttributeString("tag", this.tag);
		}
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		MonsterModel monsterModel = LevelLoader.getMonsterModel(this.type, level, this.x, this.y, this.tag);
		level.AddMonster(monsterModel);
		level.monsterMap[this.id] = monsterModel;
		this.nextScriptable.nextScript(this);
	}

	public override void onFrame(LevelModel level) {
	}

	public override void onKey(string key, LevelModel level) {
	}

}
