/*
 * Base for XML-defined script steps. Each step reads and writes itself as XML, runs through start,
 * onFrame and onKey against a LevelModel, and reports completion through nextScriptable.
 */
using System.Xml;

public abstract class ScriptModel
{
	public NextScriptable nextScriptable;

	public ScriptModel (NextScriptable nextScriptable) {
		this.nextScriptable = nextScriptable;
	}

	public abstract void fromXML(XmlElement elem);
	public abstract void toXML(XmlWriter writer);
	public abstract void start(LevelModel level);
	public abstract void onFrame(LevelModel level);
	public abstract void onKey(string key, LevelModel level);
}
