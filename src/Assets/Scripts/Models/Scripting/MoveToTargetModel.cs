/*
 * Script step that moves monster id toward the hitbox centre of the monster named by target at
 * speed 2, recomputed every frame. start raises the level's two move-during-script counters and
 * sets swallowPunchOnScript. onFrame stops the mover, lowers both counters and advances the script
 * once the mover is within 0.4 units of that centre on each axis.
 */
using System.Xml;
using UnityEngine;

public class MoveToTargetModel : ScriptModel
{
	string id;
	string target;

	public MoveToTargetModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
		target = elem.GetAttribute("target");
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("moveToTarget");
		writer.WriteAttributeString ("id", id);
		writer.WriteAttributeString ("target", target);
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		MonsterModel targetMonster = level.monsterMap[target];
		level.swallowPunchOnScript = true;

		Vector3 targetCenter = targetMonster.GetHitbox().center;
		monster.velocity = (targetCenter - monster.position) / Vector2.Distance (targetCenter, monster.position) * 2;

		level.moveChrisDuringScriptCounter++;
		level.moveMonstersDuringScriptCounter++;
	}

	public override void onFrame(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		MonsterModel targetMonster = level.monsterMap[target];

		Vector3 targetCenter = targetMonster.GetHitbox().center;
		// Velocity is re-aimed before the arrival test, so a target that moves is still tracked.
		// The arrival box is ±0.4 around the centre, wider than the 0.1 used by MoveToChrisModel.
		monster.velocity = (targetCenter - monster.position) / Vector2.Distance (targetCenter, monster.position) * 2;
		if (monster.position.x > targetCenter.x-0.4f && monster.position.x < targetCenter.x+0.4f &&
			monster.position.y > targetCenter.y-0.4f && monster.position.y < targetCenter.y+0.4f) {
			monster.velocity = new Vector2 (0, 0);

			level.moveChrisDuringScriptCounter--;
			level.moveMonstersDuringScriptCounter--;

			nextScriptable.nextScript (this);
		}
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
