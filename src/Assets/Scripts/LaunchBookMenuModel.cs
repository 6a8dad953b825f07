/*
 * Opens a paged reader menu built from the text and title attributes, freezes animations and
 * advances immediately, so the menu stays up while later script steps run. The menu's close
 * callback, OnResume, plays the confirm sound, removes the menu and unfreezes animations.
 */
using System.Xml;
using UnityEngine;

public class LaunchBookMenuModel : ScriptModel
{
	/// <summary>
	/// Kept from start so that OnResume, called later by the menu, can reach the level.
	/// </summary>
	private LevelModel level;
	private string text;
	private string title;

	public LaunchBookMenuModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
		text = elem.GetAttribute("text");
		title = elem.GetAttribute("title");
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("launchBookMenu");
		writer.WriteAttributeString("text", text);
		writer.WriteAttributeString("title", title);
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		level.swallowPunchOnScript = true;
		this.level = level;
		LibraryReaderMenuModel menu = new LibraryReaderMenuModel(level.gm, delegate {
			OnResume();
		}, title);
		level.levelMenu = menu;
		menu.GetPagesFromText(text);
		level.animationsFrozen = true;
		nextScriptable.nextScript (this);
	}

	public void OnResume() {
		level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.confirmSound, 1, 1, 1, 1, true);
		level.levelMenu = null;
		level.animationsFrozen = false;
	}

	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
