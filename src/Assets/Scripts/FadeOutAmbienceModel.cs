/*
 * Asks the sound manager to fade out the ambient sound and advances in the same call, so later
 * script steps do not wait for the fade to end.
 */
using System.Xml;
using UnityEngine;

public class FadeOutAmbienceModel : ScriptModel
{
	public FadeOutAmbienceModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("fadeOutAmbience");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.gm.soundManager.FadeOutAmbience();
		nextScriptable.nextScript (this);
	}
		
	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
