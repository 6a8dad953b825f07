/*
 * Hides the boss health bar by clearing the level's target monster, then advances immediately.
 * ShowBossHealthBarModel is the script that sets that target.
 */
using System.Xml;
using UnityEngine;

public class HideBossHealthBarModel : ScriptModel
{
	public HideBossHealthBarModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("hideBossHealthBar");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.bossHealthBarTarget = null;
		nextScriptable.nextScript (this);
	}
		
	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
