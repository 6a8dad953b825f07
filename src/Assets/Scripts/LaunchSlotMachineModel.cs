/*
 * Installs a slot machine as the level menu, freezes animations and advances to the next script at
 * once. When the slot machine invokes its callback, OnResume plays the confirm sound, clears the
 * menu and unfreezes animations.
 */
using System.Xml;
using UnityEngine;

public class LaunchSlotMachineModel : ScriptModel
{
	/// <summary>
	/// Stored in start so that OnResume can reach the level after the slot machine closes.
	/// </summary>
	private LevelModel level;

	public LaunchSlotMachineModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("launchSlotMachine");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.swallowPunchOnScript = true;
		this.level = level;
		level.levelMenu = new SlotMachineModel(level.gm, delegate {
			OnResume();
		});
		level.animationsFrozen = true;
		nextScriptable.nextScript (this);
	}

	public void OnResume() {
		level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.confirmSound, 1, 1, 1, 1, true);
		level.levelMenu = null;
		level.animationsFrozen = false;
	}

	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
