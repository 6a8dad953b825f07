/*
 * Runs one of two lists of script steps depending on whether every condition holds against the
 * level, and reads and writes itself as an XML if element. start evaluates the conditions, records
 * the outcome in failed, and starts step 0 of the chosen block. onFrame and onKey forward to the
 * active step of that block. Each step reports back through nextScript, which starts the following
 * step or, after the last one, hands control to this model's own nextScriptable. currentScript is
 * one index shared by whichever block is active.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class IfModel : ScriptModel, NextScriptable {
	
	/// <summary>
	/// Index of the running step in thenBlock or elseBlock, whichever failed selects.
	/// </summary>
	public int currentScript;
	/// <summary>
	/// True when a condition failed at start; routes onFrame, onKey and nextScript to elseBlock
	/// instead of thenBlock.
	/// </summary>
	public bool failed;
	/// <summary>
	/// Saved by start so that nextScript, which receives no level, can start the following step.
	/// </summary>
	public LevelModel level;
	
	public List<ConditionModel> conditions = new List<ConditionModel>();
	public List<ScriptModel> thenBlock = new List<ScriptModel>();
	public List<ScriptModel> elseBlock = new List<ScriptModel>();
	
	public IfModel(NextScriptable nextScriptable) : base(nextScriptable) {
		this.currentScript = 0;
	}

	/// <summary>
	/// Maps a condition element's name to a new, unconfigured condition, and the caller must still
	/// call fromXML on it. Names are compared case-sensitively, and any other name throws, so an
	/// unknown tag stops loading.
	/// </summary>
	public static ConditionModel GetConditionModel(XmlElement elem) {
		if (elem.Name == "flagNotSet") {
			return new FlagNotSetModel();
		}
		if (elem.Name == "cookiesLessThan") {
			return new CookiesLessThanModel();
		}
		if (elem.Name == "flagSet") {
			return new FlagSetModel();
		}
		if (elem.Name == "monsterInLevel") {
			return new MonsterInLevelModel();
		}
		if (elem.Name == "currentSongIsNot") {
			return new CurrentSongIsNotModel();
		}
		if (elem.Name == "counterEquals") {
			return new CounterEqualsModel();
		}
		if (elem.Name == "completionEquals") {
			return new CompletionEqualsModel();
		}
		if (elem.Name == "counterGreaterThan") {
			return new CounterGreaterThanModel();
		}
		if (elem.Name == "counterLessThan") {
			return new CounterLessThanModel();
		}
		if (elem.Name == "shirtColorIsNot") {
			return new ShirtColorIsNotModel();
		}
		if (elem.Name == "shirtColorIs") {
			return new ShirtColorIsModel();
		}
		if (elem.Name == "chrisHigherThan") {
			return new ChrisHigherThanModel();
		}
		if (elem.Name == "magicMeterOn") {
			return new MagicMeterOnModel();
		}
		if (elem.Name == "spellNotSelected") {
			return new SpellNotSelectedModel();
		}
		if (elem.Name == "allReceptaclesFilled") {
			return new AllReceptaclesFilledModel();
		}
		if (elem.Name == "checkpointSetFor") {
			return new CheckpointSetForModel();
		}
		if (elem.Name == "or") {
			return new OrModel();
		}
		if (elem.Name == "and") {
			return new AndModel();
		}
		if (elem.Name == "locked") {
			return new LockedModel();
		}
		if (elem.Name == "unlocksAllowed") {
			return new UnlocksAllowedModel();
		}
		if (elem.Name == "isSteamDemo") {
			return new IsSteamDemoModel();
		}
		throw new Exception("Don't recognize " + elem.Name);
	}
	
	public override void fromXML(XmlElement elem) {
		this.conditions = new List<ConditionModel>();
		this.thenBlock = new List<ScriptModel>();
		this.elseBlock = new List<ScriptModel>();
		
		// Children named then and else become the two blocks, and every other non-comment child is
		// parsed as a condition. A second then or else element appends to the same list.
		foreach (XmlNode node in elem.ChildNodes) {

			if (node.Name == "then") {
				foreach (XmlNode childNode in node.ChildNodes) {
					if (childNode.NodeType == XmlNodeType.Comment) {
						continue;
					}
					// Each step is created with this model passed to getScriptModel, then filled
					// from its own element.
					ScriptModel scriptModel = LevelLoader.getScriptModel((XmlElement)childNode, this);
					scriptModel.fromXML((XmlElement)childNode);
					this.thenBlock.Add(scriptModel);
				}
			} else if (node.Name == "else") {
				foreach (XmlNode childNode in node.ChildNodes) {
					if (childNode.NodeType == XmlNodeType.Comment) {
						continue;
					}
					ScriptModel scriptModel = LevelLoader.getScriptModel((XmlElement)childNode, this);
					scriptModel.fromXML((XmlElement)childNode);
					this.elseBlock.Add(scriptModel);
				}
			} else {
				if (node.NodeType == XmlNodeType.Comment) {
					continue;
				}
				ConditionModel conditionModel = IfModel.GetConditionModel((XmlElement)node);
				conditionModel.fromXML((XmlElement)node);
				this.conditions.Add(conditionModel);
			}
		}
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("if");
		// Conditions are written before the blocks as direct children of if, which is how fromXML
		// tells them apart from then and else.
		foreach (ConditionModel conditionModel in this.conditions) {
			conditionModel.toXML(writer);
		}
		// then is always written, even when empty, but else only when it has steps; fromXML reads
		// a missing else as an empty block.
		writer.WriteStartElement("then");
		foreach (ScriptModel scriptModel in this.thenBlock) {
			scriptModel.toXML(writer);
		}
		writer.WriteEndElement();
		if (this.elseBlock.Count > 0) {
			writer.WriteStartElement("else");
			foreach (ScriptModel scriptModel2 in this.elseBlock) {
				scriptModel2.toXML(writer);
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		this.level = level;
		// Conditions combine with AND: the loop stops at the first false one, so later conditions
		// are not checked. With no conditions, allConditionsMet stays true and the then block
		// runs.
		bool allConditionsMet = true;
		for (int i = 0; i < this.conditions.Count; i++) {
			ConditionModel conditionModel = this.conditions[i];
			if (!conditionModel.check(level)) {
				allConditionsMet = false;
				break;
			}
		}
		if (!allConditionsMet) {
			this.failed = true;
			// A failed test with no else block finishes this model at once by passing control to
			// its own nextScriptable.
			if (this.elseBlock.Count == 0) {
				this.nextScriptable.nextScript(this);
			} else {
				this.currentScript = 0;
				this.elseBlock[this.currentScript].start(level);
			}
		} else {
			this.failed = false;
			this.currentScript = 0;
			this.thenBlock[this.currentScript].start(level);
		}
	}

	public override void onFrame(LevelModel level) {
		if (!this.failed) {
			this.thenBlock[this.currentScript].onFrame(level);
		} else {
			this.elseBlock[this.currentScript].onFrame(level);
		}
	}

	public override void onKey(string key, LevelModel level) {
		if (!this.failed) {
			this.thenBlock[this.currentScript].onKey(key, level);
		} else {
			this.elseBlock[this.currentScript].onKey(key, level);
		}
	}

	/// <summary>
	/// Called when the active step finishes. Example: with three then steps, the finish at index 0
	/// starts step 1, the finish at index 1 starts step 2, and the finish at index 2 hands control
	/// upward. The caller argument is not consulted.
	/// </summary>
	public void nextScript(ScriptModel caller) {
		if (!this.failed) {
			if (this.currentScript < this.thenBlock.Count - 1) {
				this.currentScript++;
				this.thenBlock[this.currentScript].start(this.level);
			} else {
				this.nextScriptable.nextScript(this);
			}
		} else if (this.currentScript < this.elseBlock.Count - 1) {
			this.currentScript++;
			this.elseBlock[this.currentScript].start(this.level);
		} else {
			this.nextScriptable.nextScript(this);
		}
	}

}
