/*
 * Asks the player a yes/no question and then runs one of two nested blocks of steps. Children are
 * built with this query as their NextScriptable, so each child reports back through nextScript.
 * nextScript walks the chosen block and then hands control to the query's own successor. onFrame
 * and onKey forward to the current child only after an answer has started a block.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class QueryModel : ScriptModel, NextScriptable {
	
	public int currentScript;
	public bool answered;
	public bool yes;
	public LevelModel level;
	
	public List<ScriptModel> onYesBlock = new List<ScriptModel>();
	public List<ScriptModel> onNoBlock = new List<ScriptModel>();
	public string msg;
	
	public QueryModel(NextScriptable nextScriptable) : base(nextScriptable) {
		this.currentScript = 0;
	}

	public override void fromXML(XmlElement elem) {
		this.msg = elem.GetAttribute("msg");
		this.onYesBlock = new List<ScriptModel>();
		this.onNoBlock = new List<ScriptModel>();
		
		// Only onYes and onNo children are read; comment nodes inside them are skipped, and each
		// other child becomes a step built and parsed through LevelLoader.
		foreach (XmlNode node in elem.ChildNodes) {

			if (node.Name == "onYes") {
				foreach (XmlNode childNode in node.ChildNodes) {
					if (childNode.NodeType == XmlNodeType.Comment) {
						continue;
					}
					ScriptModel scriptModel = LevelLoader.getScriptModel((XmlElement)childNode, this);
					scriptModel.fromXML((XmlElement)childNode);
					this.onYesBlock.Add(scriptModel);
				}
			} else if (node.Name == "onNo") {
				foreach (XmlNode childNode in node.ChildNodes) {
					if (childNode.NodeType == XmlNodeType.Comment) {
						continue;
					}
					ScriptModel scriptModel = LevelLoader.getScriptModel((XmlElement)childNode, this);
					scriptModel.fromXML((XmlElement)childNode);
					this.onNoBlock.Add(scriptModel);
				}
			}
		}
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("query");
		writer.WriteAttributeString("msg", this.msg);
		writer.WriteStartElement("onYes");
		foreach (ScriptModel scriptModel in this.onYesBlock) {
			scriptModel.toXML(writer);
		}
		writer.WriteEndElement();
		// onYes is always written, even when empty, but onNo only when it has steps.
		if (this.onNoBlock.Count > 0) {
			writer.WriteStartElement("onNo");
			foreach (ScriptModel scriptModel2 in this.onNoBlock) {
				scriptModel2.toXML(writer);
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		level.swallowPunchOnScript = true;
		this.level = level;
		this.answered = false;
		string message = LocalizationHelper.LocalizeQueryText(this.msg);
		this.level.chris.StartQuery(message);
	}

	public override void onFrame(LevelModel level) {
		// answered is set once a non-empty block is started, so the block is started only once per
		// answer; an empty chosen block hands control on at once instead.
		if (level.chris.queryAnswered && !this.answered) {
			this.yes = level.chris.queryYes;
			this.currentScript = 0;
			if (this.yes) {
				if (this.onYesBlock.Count == 0) {
					this.nextScriptable.nextScript(this);
				} else {
					this.answered = true;
					this.onYesBlock[this.currentScript].start(level);
				}
			} else if (this.onNoBlock.Count == 0) {
				this.nextScriptable.nextScript(this);
			} else {
				this.answered = true;
				this.onNoBlock[this.currentScript].start(level);
			}
		}
		// The first child started above also gets its onFrame in the same frame.
		if (this.answered) {
			if (this.yes) {
				this.onYesBlock[this.currentScript].onFrame(level);
			} else {
				this.onNoBlock[this.currentScript].onFrame(level);
			}
		}
	}

	public override void onKey(string key, LevelModel level) {
		if (this.answered) {
			if (this.yes) {
				this.onYesBlock[this.currentScript].onKey(key, level);
			} else {
				this.onNoBlock[this.currentScript].onKey(key, level);
			}
		}
	}

	public void nextScript(ScriptModel caller) {
		if (!this.answered) {
			return;
		}
		if (this.yes) {
			// Example: a yes block of two steps starts at index 0. The first child's call moves to
			// index 1 and starts it. The second child's call finds 1 < 1 false and passes control
			// to the query's successor.
			if (this.currentScript < this.onYesBlock.Count - 1) {
				this.currentScript++;
				this.onYesBlock[this.currentScript].start(this.level);
			} else {
				this.nextScriptable.nextScript(this);
			}
		} else if (this.currentScript < this.onNoBlock.Count - 1) {
			this.currentScript++;
			this.onNoBlock[this.currentScript].start(this.level);
		} else {
			this.nextScriptable.nextScript(this);
		}
	}

}
