/*
 * Script step that steers one monster toward the centre of level.chris's hitbox at a constant
 * speed, re-aiming every frame. It finishes once the monster is within 0.1 units of that centre on
 * both axes. While it runs, it keeps the level's two move-during-script counters raised and lowers
 * them on arrival, just before calling the next step.
 */
using System.Xml;
using UnityEngine;

public class MoveToChrisModel : ScriptModel
{
	string id;

	public MoveToChrisModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("moveToChris");
		writer.WriteAttributeString ("id", id);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		level.swallowPunchOnScript = true;

		Vector3 targetCenter = level.chris.GetHitbox(false).center;
		// The offset divided by the distance gives a unit vector, which is then scaled to speed 2.
		// A target offset of (3, 4) has distance 5 and yields velocity (1.2, 1.6).
		monster.velocity = (targetCenter - monster.position) / Vector2.Distance (targetCenter, monster.position) * 2;

		level.moveChrisDuringScriptCounter++;
		level.moveMonstersDuringScriptCounter++;
	}

	public override void onFrame(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];

		Vector3 targetCenter = level.chris.GetHitbox(false).center;
		if (monster.position.x > targetCenter.x-0.1f && monster.position.x < targetCenter.x+0.1f &&
			monster.position.y > targetCenter.y-0.1f && monster.position.y < targetCenter.y+0.1f) {
			monster.velocity = new Vector2 (0, 0);

			level.moveChrisDuringScriptCounter--;
			level.moveMonstersDuringScriptCounter--;

			nextScriptable.nextScript (this);
		} else {
			monster.velocity = (targetCenter - monster.position) / Vector2.Distance (targetCenter, monster.position) * 2;
		}
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
