/*
 * Starts a demo reel: it raises the bloom threshold, hides the HUD, lets monsters move, stops
 * ambience and starts a fixed song. It then spawns a demo_reel monster registered as DemoReel and
 * plays a drama sound. Keys are ignored until onFrame has counted down 30 frames. The next key
 * then lowers the monster movement counter raised in start and advances.
 */
using System.Xml;
using UnityEngine;

public class ShowDemoReelModel : ScriptModel
{
	private LevelModel level;
	/// <summary>
	/// Counts down from 30 once per frame, giving a minimum showing time before a key can end the
	/// reel.
	/// </summary>
	private int frames;

	public ShowDemoReelModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("showDemoReel");
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		this.level = level;
		level.gm.bloomEffect.threshold = 1.5f;
		level.hideHUD = true;
		level.swallowPunchOnScript = true;
		level.moveMonstersDuringScriptCounter++;
		level.gm.soundManager.StopAmbience();
		level.gm.soundManager.StartSong("01-Flying High", 1);
		MonsterModel model = LevelLoader.getMonsterModel("demo_reel", level, 0, 0, null);
		level.AddMonster(model);
		level.monsterMap["DemoReel"] = model;
		level.gm.soundManager.PlayGlobalSound2(level.gm.soundManager.dramaSound, 1, 1, 0.8f, 0.8f);
		frames = 30;
	}
		
	public override void onFrame(LevelModel level) {
		frames--;
	}		

	public override void onKey(string key, LevelModel level)
	{
		if(frames <= 0) {
			level.moveMonstersDuringScriptCounter--;
			nextScriptable.nextScript (this);
		}
	}
}
