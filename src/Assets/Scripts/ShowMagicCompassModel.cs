/*
 * Starts the magic compass display by setting the level's counter to 120, then advances to the
 * next script in the same call without waiting for it.
 */
using System.Xml;
using UnityEngine;

public class ShowMagicCompassModel : ScriptModel
{
	public ShowMagicCompassModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("showMagicCompass");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.magicCompassCounter = 120;
		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
