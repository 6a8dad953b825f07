/*
 * Script step in which a monster, cast to CountJuniorModel, fires a purple_spell monster at
 * another monster, at level.chris or at a fixed point, then waits until the spell has crossed past
 * the target. Unless noSnap is set, start plays a "Snap" animation and onFrame launches the spell
 * after 0.3 seconds. With noSnap, the spell launches at once from the caster's hitbox centre
 * instead of its hand. phase is 0 before launch, 1 in flight and 2 after, and the
 * move-during-script counters raised in start are lowered when the spell is removed.
 */
using System.Xml;
using UnityEngine;

public class ShootCountJrSpellAtModel : ScriptModel
{
	string id;
	string target;
	private bool noSnap;
	private float targetX;
	private float targetY;
	private int phase;
	private MonsterModel purpleSpell;
	private float startTime;

	public ShootCountJrSpellAtModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
		// Either target is set or targetX and targetY are used, never both; a target of "Chris"
		// aims at level.chris.
		target = null;
		if (elem.HasAttribute ("target")) {
			target = elem.GetAttribute("target");
		} else {
			targetX = Util.ParseFloat(elem.GetAttribute("targetX"));
			targetY = Util.ParseFloat(elem.GetAttribute("targetY"));
		}
		noSnap = false;
		if (elem.HasAttribute ("noSnap")) {
			// bool.Parse accepts "true" or "false" regardless of case, and throws FormatException
			// on any other text.
			noSnap = bool.Parse(elem.GetAttribute("noSnap"));
		}
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("shootCountJrSpellAt");
		writer.WriteAttributeString ("id", id);
		if (target != null) {
			writer.WriteAttributeString ("target", target);
		} else {
			writer.WriteAttributeString ("targetX", targetX.ToString());
			writer.WriteAttributeString ("targetY", targetY.ToString());
		}
		if (noSnap) {
			writer.WriteAttributeString ("noSnap", noSnap.ToString());
		}
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		level.swallowPunchOnScript = true;
		if (!noSnap) {
			MonsterModel monster = level.monsterMap[id];
			monster.PlayAnimation ("Snap");
			startTime = 0;
		} else {
			LaunchSpell(level);
		}

		level.moveChrisDuringScriptCounter++;
		level.moveMonstersDuringScriptCounter++;
	}

	private Vector3 GetTargetLocation(LevelModel level) {
		Vector3 targetLocation;
		if (target != null) {
			Rect targetHitbox;
			if (target == "Chris") {
				targetHitbox = level.chris.GetHitbox(false);
			} else {
				MonsterModel targetMonster = level.monsterMap[target];
				targetHitbox = targetMonster.GetHitbox();
			}

			// aim right in the center
			targetLocation = targetHitbox.center;

		} else {
			targetLocation = new Vector3(targetX, targetY);
		}

		return targetLocation;
	}


	private void LaunchSpell(LevelModel level) {
		MonsterModel monster = level.monsterMap[id];

		Vector3 targetLocation = GetTargetLocation(level);

		phase++;
		Vector2 handLocation = ((CountJuniorModel) monster).GetHandLocation();

		if (noSnap) {
			handLocation = ((CountJuniorModel) monster).GetHitbox().center;
		}
	
		purpleSpell = LevelLoader.getMonsterModel ("purple_spell", level, handLocation.x, handLocation.y, null);
		level.AddMonster (purpleSpell);

		// The spell moves along a unit vector toward the target, scaled to speed 10. A target
		// offset of (6, 8) has distance 10 and gives velocity (6, 8).
		purpleSpell.velocity = (targetLocation - purpleSpell.position) / Vector3.Distance (targetLocation, purpleSpell.position)*10f;

	}

	public override void onFrame(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		startTime += Time.deltaTime;

		Vector3 targetLocation = GetTargetLocation(level);

		if (phase == 0 && startTime >= 0.3f) {
			LaunchSpell (level);
		}

		if (phase == 1) {
			bool passed = false;
			// The spell counts as passed once caster and spell are on opposite sides of the
			// target's x. Only x is checked, so a vertical offset does not delay completion.
			if (monster.position.x < targetLocation.x && purpleSpell.position.x > targetLocation.x) {
				passed = true;
			}
			if (monster.position.x > targetLocation.x && purpleSpell.position.x < targetLocation.x) {
				passed = true;
			}
			if (passed) {
				phase++;

				level.RemoveMonster (purpleSpell);
				level.CleanRemovedMonsters();

				level.moveChrisDuringScriptCounter--;
				level.moveMonstersDuringScriptCounter--;

				nextScriptable.nextScript (this);
			}

		}
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
