/*
 * Toggles level darkness. The first run darkens the level, enables the punch-out effect and swaps
 * both ambient colours for a fixed one. A later run restores them unless alwaysOff was set, and
 * either way the step hands control on at once.
 */
using System.Xml;
using UnityEngine;

public class TurnOffLightsModel : ScriptModel {
	
	public bool alwaysOff;
	
	public TurnOffLightsModel(NextScriptable nextScriptable) : base(nextScriptable) {
	
	}

	public override void fromXML(XmlElement elem) {
		// Any alwaysOff attribute turns the flag on, whatever its value.
		if (elem.HasAttribute("alwaysOff")) {
			this.alwaysOff = true;
		}
	}
	
	public override void toXML(XmlWriter writer) {
		writer.WriteStartElement("turnOffLights");
		if (this.alwaysOff) {
			writer.WriteAttributeString("alwaysOff", "true");
		}
		writer.WriteEndElement();
	}

	public override void start(LevelModel level) {
		if (!level.dark) {
			level.dark = true;
			level.gm.darknessPunchOutEffect.enabled = true;
			// The current colours are saved before being overwritten so that turning the lights
			// back on can restore them.
			level.savedShadowAmbientLightColor = level.shadowAmbientLightColor;
			level.savedChrisAmbientLightColor = level.chrisAmbientLightColor;
			ColorUtility.TryParseHtmlString("#3e242cAF", out level.shadowAmbientLightColor);
			ColorUtility.TryParseHtmlString("#3e242cAF", out level.chrisAmbientLightColor);
			level.gm.soundManager.PlayGlobalSound2(level.gm.soundManager.clickSound, 0.5f, 0.5f, 1.0f, 1.0f);
		} else if (!this.alwaysOff) {
			level.dark = false;
			level.gm.darknessPunchOutEffect.enabled = false;
			level.gm.soundManager.PlayGlobalSound2(level.gm.soundManager.snapSound, 1.0f, 1.0f, 1.0f, 1.0f);
			level.shadowAmbientLightColor = level.savedShadowAmbientLightColor;
			level.chrisAmbientLightColor = level.savedChrisAmbientLightColor;
		}
		nextScriptable.nextScript(this);
	}

	public override void onFrame(LevelModel level) {
	}

	public override void onKey(string key, LevelModel level) {
	}

}
