/*
 * Sets the level's hideHUD flag and moves on to the next script in the same call. This script
 * never clears the flag.
 */
using System.Xml;
using UnityEngine;

public class HideHUDModel : ScriptModel
{
	public HideHUDModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("hideHUD");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.hideHUD = true;
		nextScriptable.nextScript (this);
	}
		
	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
