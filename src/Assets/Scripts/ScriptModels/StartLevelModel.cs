/*
 * Leaves the current level for a named one. start freezes the level, untethers everything and
 * begins a fade-out, and onFrame waits for the fader to report faded before asking the game
 * manager to load the level. Optional attributes set a spawn point and facing, a spawn height
 * relative to the player, a forced float state, a slow fade and whether to save.
 */
using System;
using System.Xml;
using UnityEngine;

public class StartLevelModel : ScriptModel {
	
	public String levelName;
	public float? startX;
	public float? startY;
	public string startDir;
	public bool forceDeflate;
	public bool slowFade;
	public float? fromRelativeY;
	public float? toRelativeY;
	public bool saveGame = true;
	
	public StartLevelModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
		this.levelName = elem.GetAttribute("name");
		if (elem.HasAttribute("startX")) {
			this.startX = Util.ParseFloat(elem.GetAttribute("startX"));
		}
		if (elem.HasAttribute("startY")) {
			this.startY = Util.ParseFloat(elem.GetAttribute("startY"));
		}
		if (elem.HasAttribute("startDir")) {
			this.startDir = elem.GetAttribute("startDir");
		}
		if (elem.HasAttribute("noSave")) {
			// noSave is stored inverted, so saveGame stays true unless the attribute reads true;
			// Convert.ToBoolean throws on text other than true or false.
			this.saveGame = !Convert.ToBoolean(elem.GetAttribute("noSave"));
		}
		if (elem.HasAttribute("fromRelativeY")) {
			this.fromRelativeY = Util.ParseFloat(elem.GetAttribute("fromRelativeY"));
		}
		if (elem.HasAttribute("toRelativeY")) {
			this.toRelativeY = Util.ParseFloat(elem.GetAttribute("toRelativeY"));
		}
		if (elem.HasAttribute("forceDeflate")) {
			this.forceDeflate = Convert.ToBoolean(elem.GetAttribute("forceDeflate"));
		}
		if (elem.HasAttribute("slowFade")) {
			this.slowFade = Convert.ToBoolean(elem.GetAttribute("slowFade"));
		}
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("startLevel");
		// startX and startY are written only alongside startDir, so a position without a direction
		// is not saved.
		if (this.startDir == null) {
			writer.WriteAttributeString("name", this.levelName);
		} else {
			writer.WriteAttributeString("name", this.levelName);
			writer.WriteAttributeString("startX", this.startX.ToString());
			writer.WriteAttributeString("startY", this.startY.ToString());
			writer.WriteAttributeString("startDir", this.startDir);
		}
		if (this.fromRelativeY != null) {
			writer.WriteAttributeString("fromRelativeY", this.fromRelativeY.ToString());
			writer.WriteAttributeString("toRelativeY", this.toRelativeY.ToString());
		}
		if (!this.saveGame) {
			writer.WriteAttributeString("noSave", "true");
		}
		if (this.forceDeflate) {
			writer.WriteAttributeString("forceDeflate", "true");
		}
		if (this.slowFade) {
			writer.WriteAttributeString("slowFade", "true");
		}
		writer.WriteEndElement();
	}
	
	public override void start(LevelModel level) {
		level.swallowPunchOnScript = true;
		level.chris.WaitingToStartNewLevel = true;
		level.fadingOut = true;
		level.animationsFrozen = true;
		level.UntetherAll();
		// A slow fade is used if either the level or this step asks for one.
		if (!level.slowFade && !this.slowFade) {
			level.gm.faderController.StartFadeOut();
		} else {
			level.gm.faderController.StartSlowFadeOut();
		}
		// Both move-during-script counters are cleared outright rather than decremented.
		level.moveChrisDuringScriptCounter = 0;
		level.moveMonstersDuringScriptCounter = 0;
	}

	public override void onFrame(LevelModel level) {
		if (level.gm.faderController.IsFaded()) {
			this.StartLevel(level);
		}
	}
	
	private void StartLevel(LevelModel level) {
		float x = 0.0f;
		float y = 0.0f;
		if (this.startX != null) {
			x = (float)this.startX;
		}
		if (this.startY != null) {
			y = (float)this.startY;
		}
		// fromRelativeY overrides startY: with the player at y 10, fromRelativeY 2 and toRelativeY
		// 5, the new y is 10 - 2 + 5 = 13.
		if (this.fromRelativeY != null) {
			y = level.chris.position.y - (float)this.fromRelativeY;
			y += (float)this.toRelativeY;
		}
		ChrisModel.FloatStateEnum floatState = level.chris.FloatState;
		if (this.forceDeflate) {
			floatState = ChrisModel.FloatStateEnum.NORMAL;
		}
		// The credit index advances only while credits are on and wraps to 0 once it reaches the
		// credit count; with three credits, 2 becomes 3 and then 0.
		if (level.gm.gameData.creditsOn) {
			level.gm.gameData.currentCredit++;
		}
		if (level.gm.gameData.currentCredit >= CreditsModule.credits.Count) {
			level.gm.gameData.currentCredit = 0;
		}
		// Passes whether startDir is absent and whether it differs from "left", so a missing
		// direction also yields true for the latter.
		level.gm.StartLevel(this.levelName, true, this.saveGame, this.startDir == null, x, y, this.startDir != "left", floatState);
	}

	public override void onKey(string key, LevelModel level) {
	}

}
