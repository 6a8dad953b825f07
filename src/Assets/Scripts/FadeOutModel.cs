/*
 * Fades the screen out and holds the script in onFrame until the fader reports fully faded, then
 * advances.
 */
using System.Xml;
using UnityEngine;

public class FadeOutModel : ScriptModel
{
	/// <summary>
	/// When true, Chris and monsters may keep moving during the fade. The counters raised in start
	/// are lowered again once the screen is faded, keeping them balanced.
	/// </summary>
	private bool allowMovement = true;

	public FadeOutModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
		// The attribute's presence alone clears allowMovement and its value is not read. toXML
		// writes the attribute back only in that case.
		if(elem.HasAttribute("allowMovement")) {
			allowMovement = false;
		}
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("fadeOut");
		if(!allowMovement) {
			writer.WriteAttributeString("allowMovement", "false");
		}
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.swallowPunchOnScript = true;
		if(allowMovement) {
			level.moveChrisDuringScriptCounter++;
			level.moveMonstersDuringScriptCounter++;
		}
		level.gm.faderController.StartFadeOut();
	}

	public override void onFrame(LevelModel level)
	{
		if(level.gm.faderController.IsFaded()) {
			if(allowMovement) {
				level.moveChrisDuringScriptCounter--;
				level.moveMonstersDuringScriptCounter--;
			}
			nextScriptable.nextScript (this);
		}
	}
		
	public override void onKey(string key, LevelModel level)
	{
	}
}
