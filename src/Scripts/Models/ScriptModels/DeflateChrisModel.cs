using UnityEngine;
using System.Xml;

public class DeflateChrisModel : ScriptModel {
	private bool instantly = false;

	public DeflateChrisModel(NextScriptable nextScriptable) : base(nextScriptable) {
	}

	/// <summary>
	/// Stays false without the attribute. Convert.ToBoolean throws on anything other than "true" or
	/// "false", in any case.
	/// </summary>
	override public void fromXML(XmlElement elem) {
		if (elem.HasAttribute("instantly")) {
			instantly = System.Convert.ToBoolean(elem.GetAttribute("instantly"));
		}
	}

	override public void toXML(XmlWriter writer) {
		writer.WriteStartElement("deflateChris");
		// Written only when true, so the default round-trips as a missing attribute.
		if (instantly) {
			writer.WriteAttributeString("instantly", "true");
		}
		writer.WriteEndElement();
	}

	override public void start(LevelModel level) {
		// Runs only when Chris is not NORMAL. The tether is removed first, before any deflating.
		if (level.chris.FloatState != ChrisModel.FloatStateEnum.NORMAL) {
			if (level.chris.tethered) {
				TetherUtil.RemoveTether(level.chris.tetherInfo);
				level.chris.tetherInfo = null;
				level.chris.tethered = false;
			}

			//Just change the float state to nothing to make sure chris actually
			//respawns from checkpoint. Shouldn't  really matter since we are close to a checkpoint.
			if (level.chris.DeathState == ChrisModel.DeathStateEnum.POPPED_AND_WAITING_TO_RESET ||
			   level.chris.DeathState == ChrisModel.DeathStateEnum.DEAD_RESET_NOW)
			{
				level.chris.FloatState = ChrisModel.FloatStateEnum.NORMAL;
			}
			else {
				level.chris.velocity = new Vector2(0, 0);
				level.chris.Deflate(instantly);
				level.chris.KnockedBack = false;
				level.chris.suspended = false;
				//Put these in case tether got set off
				level.chris.chrisView.overrideAnimation = false;
			}
		}
		// Runs on every path, which undoes HoverChrisModel and ActivateScriptAfterChrisHangsModel.
		level.chris.suspended = false;
		level.chris.hangingStoryMode = false;
		nextScriptable.nextScript(this);
	}

	override public void onFrame(LevelModel level) {
	}

	override public void onKey(string key, LevelModel level) {
	}
}
