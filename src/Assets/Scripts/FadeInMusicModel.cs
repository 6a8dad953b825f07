/*
 * Switches or adjusts the background song. A different song is stopped, restarted at the given
 * volume and faded in. The song already playing only has its volume changed. The script advances
 * at once.
 */
using System.Xml;
using UnityEngine;

public class FadeInMusicModel : ScriptModel
{
	public string songName;
	public float volume;

	public FadeInMusicModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
		songName = elem.GetAttribute("song");
		volume = Util.ParseFloat(elem.GetAttribute("volume"));
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("fadeInMusic");
		writer.WriteAttributeString("song", songName);
		writer.WriteAttributeString("volume", volume.ToString());
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		// The songs are compared by name, so asking for the current song changes its volume
		// without restarting it.
		if(level.gm.soundManager.currentSongName != songName) {
			level.gm.soundManager.StopSong();
			level.gm.soundManager.StartSong(songName, volume);
			level.gm.soundManager.FadeInSong();
		} else {
			level.gm.soundManager.ChangeSongVolume(volume);
		}
		nextScriptable.nextScript (this);
	}
		
	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
