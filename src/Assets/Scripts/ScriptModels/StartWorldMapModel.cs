/*
 * Switches to the world map, fading out first unless the screen is already faded; in the fading
 * case, onFrame waits for the fade to finish. The move-during-script counters are raised in start
 * and lowered in StartWorldMap under the same allow flags. The step never calls nextScript.
 */
using System.Xml;
using UnityEngine;

public class StartWorldMapModel : ScriptModel {
	
	public StartWorldMapModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("startWorldMap");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		level.swallowPunchOnScript = true;
		level.chris.WaitingToStartNewLevel = true;
		// When the screen is already faded, the map starts here with no fade-out.
		if (level.gm.faderController.IsFaded()) {
			this.StartWorldMap(level);
		} else {
			level.fadingOut = true;
			level.animationsFrozen = true;
			level.gm.faderController.StartFadeOut();
		}
		if (level.allowChrisAnimationsDuringMessages) {
			level.moveChrisDuringScriptCounter++;
		}
		if (level.allowMonsterAnimationsDuringMessages) {
			level.moveMonstersDuringScriptCounter++;
		}
	}

	public override void onFrame(LevelModel level) {
		if (level.gm.faderController.IsFaded()) {
			this.StartWorldMap(level);
		}
	}
	
	private void StartWorldMap(LevelModel level) {
		if (level.allowChrisAnimationsDuringMessages) {
			level.moveChrisDuringScriptCounter--;
		}
		if (level.allowMonsterAnimationsDuringMessages) {
			level.moveMonstersDuringScriptCounter--;
		}
		level.gm.StartWorldMap();
	}

	public override void onKey(string key, LevelModel level) {
	}

}
