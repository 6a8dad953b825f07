/*
 * Sets the level's animationsFrozen flag and advances at once. The flag stays set until other code
 * clears it, such as a closed message or a menu's resume callback.
 */
using System.Xml;
using UnityEngine;

public class FreezeAnimationsModel : ScriptModel
{
	public FreezeAnimationsModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("freezeAnimations");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.animationsFrozen = true;
		nextScriptable.nextScript (this);
	}
		
	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
