/*
 * Reads a single "value" attribute from an XML script step. When started, it maps that value onto
 * the level's two flags that allow animations during messages, then hands control straight to the
 * next script step.
 */
using System.Xml;

public class AllowAnimationsDuringMessagesModel : ScriptModel
{
	public string value;

	public AllowAnimationsDuringMessagesModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		value = elem.GetAttribute("value");
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("allowAnimationsDuringMessages");
		writer.WriteAttributeString ("value", value);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		// The comparison ignores case, and "monsters" enables only the monster flag. Any other
		// text leaves both flags as they were.
		if (value.ToLower() == "true") {
			level.allowChrisAnimationsDuringMessages = true;
			level.allowMonsterAnimationsDuringMessages = true;
		} else if (value.ToLower() == "false") {
			level.allowChrisAnimationsDuringMessages = false;
			level.allowMonsterAnimationsDuringMessages = false;
		} else if (value.ToLower() == "monsters") {
			level.allowChrisAnimationsDuringMessages = false;
			level.allowMonsterAnimationsDuringMessages = true;
		}

		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level)
	{
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
