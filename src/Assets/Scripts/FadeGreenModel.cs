/*
 * Runs a two-phase green flash. start tints the fader half-transparent green and fades out.
 * onFrame waits until the screen is fully faded, then fades back in. Once IsFaded turns false
 * again, it restores the opaque black fader color, lowers the movement counters raised in start
 * and advances.
 */
using System.Xml;
using UnityEngine;

public class FadeGreenModel : ScriptModel
{
	/// <summary>
	/// False while fading out toward the green tint, and true once the fade-in has been started.
	/// </summary>
	private bool fadingIn;

	public FadeGreenModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("fadeGreen");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.swallowPunchOnScript = true;
		if(level.allowChrisAnimationsDuringMessages) {
			level.moveChrisDuringScriptCounter++;
		}
		if(level.allowMonsterAnimationsDuringMessages) {
			level.moveMonstersDuringScriptCounter++;
		}
		level.gm.faderController.fadeColor = new Color(0, 0.5f, 0, 0.5f);
		level.gm.faderController.StartFadeOut();
		fadingIn = false;
	}

	public override void onFrame(LevelModel level)
	{
		if(!fadingIn) {
			if(level.gm.faderController.IsFaded()) {
				fadingIn = true;
				level.gm.faderController.StartFadeIn();
			}
		} else if(!level.gm.faderController.IsFaded()) {
			level.gm.faderController.fadeColor = new Color(0, 0, 0, 1);
			if(level.allowChrisAnimationsDuringMessages) {
				level.moveChrisDuringScriptCounter--;
			}
			if(level.allowMonsterAnimationsDuringMessages) {
				level.moveMonstersDuringScriptCounter--;
			}
			nextScriptable.nextScript (this);
		}
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
