/*
 * Shows a boss health bar that fills from zero. start targets the monster named by id and sets its
 * hp to 0. Each frame then adds one hp and plays a sound until maxHp is reached, and only then
 * does the script advance. For example, a maxHp of 40 takes 40 frames.
 */
using System.Xml;
using UnityEngine;

public class ShowBossHealthBarModel : ScriptModel
{
	public string id;

	public ShowBossHealthBarModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
		id = elem.GetAttribute("id");
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("showBossHealthBar");
		writer.WriteAttributeString("id", id);
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		MonsterModel boss = level.monsterMap[id];
		level.bossHealthBarTarget = boss;
		boss.hp = 0;
	}
		
	public override void onFrame(LevelModel level) {
		MonsterModel boss = level.monsterMap[id];
		if(boss.hp < boss.maxHp) {
			boss.hp++;
			if(boss.hp > boss.maxHp) {
				boss.hp = boss.maxHp;
			}
			level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.confirmSound, 0.5f, 0.5f, 3, 3, true);
		} else {
			nextScriptable.nextScript (this);
		}
	}		

	public override void onKey(string key, LevelModel level)
	{
	}
}
