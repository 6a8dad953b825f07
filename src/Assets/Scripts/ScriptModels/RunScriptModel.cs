/*
 * Runs one of the level's named script lists in place, choosing it by the name attribute, which is
 * the only data kept in XML. start copies that list's steps into scriptBlock and redirects each
 * step's nextScriptable to this model. nextScript then advances through the steps, and after the
 * last one it points them back at the level before handing control upward.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class RunScriptModel : ScriptModel, NextScriptable {
	
	public String name;
	public int currentScript;
	public List<ScriptModel> scriptBlock = new List<ScriptModel>();
	public LevelModel level;
	
	public RunScriptModel(NextScriptable nextScriptable) : base(nextScriptable) {
		this.currentScript = 0;
	}

	public override void fromXML(XmlElement elem) {
		this.name = elem.GetAttribute("name");
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("runScript");
		writer.WriteAttributeString("name", this.name);
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		this.level = level;
		this.currentScript = 0;
		this.scriptBlock.Clear();
		// Names are matched case-insensitively, and an unrecognised name leaves scriptBlock empty.
		if (this.name.ToLower() == "customscript1") {
			this.scriptBlock.AddRange(level.customScript1.scripts);
		} else if (this.name.ToLower() == "customscript2") {
			this.scriptBlock.AddRange(level.customScript2.scripts);
		} else if (this.name.ToLower() == "onvictory") {
			this.scriptBlock.AddRange(level.onVictoryScript.scripts);
		} else if (this.name.ToLower() == "ondeath") {
			this.scriptBlock.AddRange(level.onDeathScript.scripts);
		} else if (this.name.ToLower() == "onfinaldeath") {
			this.scriptBlock.AddRange(level.onFinalDeathScript.scripts);
		}
		for (int i = 0; i < this.scriptBlock.Count; i++) {
			this.scriptBlock[i].nextScriptable = this;
		}
		// An empty list finishes immediately instead of indexing step 0.
		if (this.scriptBlock.Count == 0) {
			this.nextScriptable.nextScript(this);
			return;
		}
		this.scriptBlock[this.currentScript].start(level);
	}

	public override void onFrame(LevelModel level) {
		this.scriptBlock[this.currentScript].onFrame(level);
	}

	public override void onKey(string key, LevelModel level) {
		this.scriptBlock[this.currentScript].onKey(key, level);
	}

	public void nextScript(ScriptModel caller) {
		if (this.currentScript < this.scriptBlock.Count - 1) {
			this.currentScript++;
			this.scriptBlock[this.currentScript].start(this.level);
		} else {
			// The step objects belong to the level's list, so resetting nextScriptable to the
			// level stops them reporting to this model once it is done.
			for (int i = 0; i < this.scriptBlock.Count; i++) {
				this.scriptBlock[i].nextScriptable = this.level;
			}
			this.nextScriptable.nextScript(this);
		}
	}

}
