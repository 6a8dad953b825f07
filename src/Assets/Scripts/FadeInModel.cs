/*
 * Starts a screen fade-in and hands control to the next script in the same call, without waiting
 * for the fade to finish. It has no attributes and ignores frames and keys.
 */
using System.Xml;
using UnityEngine;

public class FadeInModel : ScriptModel
{	
	public FadeInModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("fadeIn");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.gm.faderController.StartFadeIn();
		nextScriptable.nextScript (this);
	}
		
	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
