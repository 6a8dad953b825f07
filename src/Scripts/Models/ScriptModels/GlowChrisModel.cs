/*
 * Script step stored as a glowChris element with an HTML-style color. start raises two level
 * counters and plays a sound. Each frame then tints Chris: first brightening into the color and
 * washing it out, then darkening to black. Only after that does the step lower the counters and
 * continue to the next script.
 */
using UnityEngine;
using System.Xml;

public class GlowChrisModel : ScriptModel {
	string color;
	private Color rootColor;
	private HSBColor currentColor;
	private bool fadeOut;

	public GlowChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {
	}

	override public void fromXML(XmlElement elem) {
		color = elem.GetAttribute("color");
	}
		
	override public void toXML(XmlWriter writer) {
		writer.WriteStartElement("glowChris");
		writer.WriteAttributeString("color", color);
		writer.WriteEndElement();
	}

	override public void start(LevelModel level) {
		level.swallowPunchOnScript = true;
		ColorUtility.TryParseHtmlString(color, out rootColor);
		currentColor = new HSBColor(rootColor);
		// Brightness starts at 0, so the tint begins black whatever the parsed color's brightness.
		currentColor.b = 0;
		Vector2 position;
		bool facingRight = true;
		position = new Vector2(level.chris.position.x, level.chris.position.y);
		facingRight = level.chris.FacingRight;
		SoundManager.PlaySound(level.gm.soundManager.magicSound, level.chris.chrisView.feetAudioSource, 0.6f, 0.6f, 0.5f, 0.5f, true, new Vector2(level.chris.position.x, level.chris.position.y));
		// Both counters are decremented only when the fade-out finishes, so each start is balanced
		// by exactly one finish.
		++level.moveChrisDuringScriptCounter;
		++level.moveMonstersDuringScriptCounter;
		fadeOut = false;
	}

	private Rect GetTargetHitbox(LevelModel level) {
		return level.chris.GetHitbox(false);
	}

	override public void onFrame(LevelModel level) {
		if (!fadeOut) { // glow in
			// Each frame adds 0.02 brightness, so it takes about 50 frames to go from 0 to 1. From
			// then on saturation also drops 0.02 per frame, so a fully saturated color reaches 0
			// after about 50 more frames and the fade-out begins.
			currentColor.b = currentColor.b + 0.02f;
			if (currentColor.b >= 1) {
				currentColor.s = currentColor.s - 0.02f;
			}
			level.chris.chrisView.forceTint = currentColor.ToColor();
			if (currentColor.s <= 0) {
				fadeOut = true; // switch - start the glow out.
			}
		}
		else {
			// The fade-out subtracts 0.1 from each channel per frame while blue stays positive.
			// From a near-white tint this takes about 10 frames. Then the tint is set to black and
			// the step ends.
			if (level.chris.chrisView.forceTint.b > 0) {
				level.chris.chrisView.forceTint.r -= 0.1f;
				level.chris.chrisView.forceTint.g -= 0.1f;
				level.chris.chrisView.forceTint.b -= 0.1f;
			}
			else {
				level.chris.chrisView.forceTint = Color.black;
				--level.moveChrisDuringScriptCounter;
				--level.moveMonstersDuringScriptCounter;
				nextScriptable.nextScript(this);
			}
		}
	}

	override public void onKey(string key, LevelModel level) {
	}
}
