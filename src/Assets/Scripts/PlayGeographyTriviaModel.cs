/*
 * Opens a geography trivia menu and freezes animations, but does not advance in start. The script
 * waits until the menu calls OnResume, which removes the menu, unfreezes animations and only then
 * moves on.
 */
using System.Xml;

public class PlayGeographyTriviaModel : ScriptModel
{
	/// <summary>
	/// Stored in start so that OnResume can reach the level when the menu finishes.
	/// </summary>
	private LevelModel level;

	public PlayGeographyTriviaModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("playGeographyTrivia");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.swallowPunchOnScript = true;
		this.level = level;
		level.levelMenu = new GeographyTriviaMenuModel(level.gm, delegate {
			OnResume();
		});
		level.animationsFrozen = true;
	}

	public void OnResume() {
		level.levelMenu = null;
		level.animationsFrozen = false;
		nextScriptable.nextScript (this);
	}

	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
