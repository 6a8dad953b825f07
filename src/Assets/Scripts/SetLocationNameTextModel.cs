/*
 * Shows or clears the location name banner. A non-empty text is localized and stored on the level
 * with its duration. An empty text clears the message and resets the duration to -1. The script
 * advances immediately.
 */
using System.Xml;
using UnityEngine;

public class SetLocationNameTextModel : ScriptModel
{
	public string text;
	public float duration;

	public SetLocationNameTextModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
		text = elem.GetAttribute("text");
		if(elem.HasAttribute("duration")) {
			duration = Util.ParseFloat(elem.GetAttribute("duration"));
		} else {
			// -1 means no duration attribute was given. toXML writes duration only when it is
			// above -1, so the absent case survives a save and reload.
			duration = -1;
		}
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("setLocationNameText");
		writer.WriteAttributeString("text", text);
		if(duration > -1) {
			writer.WriteAttributeString("duration", duration.ToString());
		}
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		if(text != string.Empty) {
			level.locationNameMessage = LocalizationHelper.LocalizeLocationNameText(text);
			level.locationNameMessageDuration = duration;
		} else {
			level.locationNameMessage = null;
			level.locationNameMessageDuration = -1;
		}
		nextScriptable.nextScript (this);
	}
		
	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
