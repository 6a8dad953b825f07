/*
 * Runs several sequences of script steps side by side, each read from a part element, and
 * continues only after every sequence has finished. Each part keeps its own step index in
 * currentScripts and a flag in finished. onFrame and onKey are forwarded to the current step of
 * every unfinished part. Steps report completion through nextScript, which finds the caller's
 * part, advances it, and calls this model's nextScriptable once all flags are set.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class SimultaneousModel : ScriptModel, NextScriptable {
	
	public LevelModel level;
	
	/// <summary>
	/// One list of steps per part element, in document order; children not named part are ignored.
	/// </summary>
	public List<List<ScriptModel>> parts = new List<List<ScriptModel>>();
	public List<int> currentScripts = new List<int>();
	public List<bool> finished = new List<bool>();
	
	public SimultaneousModel(NextScriptable nextScriptable) : base(nextScriptable) {
	}

	public override void fromXML(XmlElement elem) {
		this.parts = new List<List<ScriptModel>>();
		foreach (XmlNode node in elem.ChildNodes) {
			if (node.Name == "part") {
				List<ScriptModel> scriptModels = new List<ScriptModel>();
				foreach (XmlNode childNode in node.ChildNodes) {
					if (childNode.NodeType == XmlNodeType.Comment) {
						continue;
					}
					ScriptModel scriptModel = LevelLoader.getScriptModel((XmlElement)childNode, this);
					scriptModel.fromXML((XmlElement)childNode);
					scriptModels.Add(scriptModel);
				}
				this.parts.Add(scriptModels);
			}
		}
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("simultaneous");
		foreach (List<ScriptModel> scriptModels in this.parts) {
			writer.WriteStartElement("part");
			foreach (ScriptModel scriptModel in scriptModels) {
				scriptModel.toXML(writer);
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		this.level = level;
		// Both lists are rebuilt and filled before any part starts, so a step that finishes inside
		// its own start and calls nextScript finds its index and flag already present.
		this.currentScripts = new List<int>();
		this.finished = new List<bool>();
		for (int i = 0; i < this.parts.Count; i++) {
			this.finished.Add(false);
			this.currentScripts.Add(0);
		}
		for (int i = 0; i < this.parts.Count; i++) {
			this.parts[i][0].start(level);
		}
	}

	public override void onFrame(LevelModel level) {
		for (int i = 0; i < this.parts.Count; i++) {
			if (!this.finished[i]) {
				this.parts[i][this.currentScripts[i]].onFrame(level);
			}
		}
	}

	public override void onKey(string key, LevelModel level) {
		for (int i = 0; i < this.parts.Count; i++) {
			if (!this.finished[i]) {
				this.parts[i][this.currentScripts[i]].onKey(key, level);
			}
		}
	}

	public void nextScript(ScriptModel caller) {
		for (int i = 0; i < this.parts.Count; i++) {
			// The finishing step's part is found by searching each part for the caller, because
			// nextScript receives only the step, not its part index.
			if (this.parts[i].Contains(caller)) {
				if (this.currentScripts[i] < this.parts[i].Count - 1) {
					this.currentScripts[i]++;
					this.parts[i][this.currentScripts[i]].start(this.level);
				} else {
					this.finished[i] = true;
					int finishedCount = 0;
					for (int j = 0; j < this.finished.Count; j++) {
						if (this.finished[j]) {
							finishedCount++;
						}
					}
					// Example: with two parts, the first part to finish sets one flag, giving a
					// count of 1 of 2, and nothing more happens. When the second finishes, the
					// count reaches 2 and control passes upward.
					if (finishedCount == this.finished.Count) {
						this.nextScriptable.nextScript(this);
					}
				}
			}
		}
	}

}
