/*
 * Script step that animates a monster being sucked into, or emerging from, the monster named by
 * portalId, using a litWarp sprite material whose _ScrunchPower follows warpFactor. Warping out,
 * the monster drifts toward the portal until its sprite bounds contain the portal position, then
 * warpFactor falls from 1 and the monster is removed at 0.1 or below. Warping in, the monster is
 * placed below the portal, warpFactor rises from 0.1 to 1, and the ordinary lit material is
 * restored. Both directions raise the move-during-script counters in start and lower them before
 * advancing.
 */
using System.Xml;
using UnityEngine;

public class WarpMonsterModel : ScriptModel
{
	public string id;
	public string portalId;
	private Vector3 portalPosition;
	private float warpFactor;
	private bool warpIn;
	private bool playedWarpSound;

	public WarpMonsterModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}
		
	public override void fromXML(XmlElement elem)
	{
		id = elem.GetAttribute("id");
		portalId = elem.GetAttribute("portal");
		// Only the presence of "in" counts; its value is not read.
		if (elem.HasAttribute ("in")) {
			warpIn = true;
		}
	}

	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement ("warpMonster");
		writer.WriteAttributeString ("portal", portalId);
		writer.WriteAttributeString ("id", id);
		if (warpIn) {
			writer.WriteAttributeString ("in", "true");
		}
		writer.WriteEndElement ();
	}

	public override void start(LevelModel level)
	{
		level.swallowPunchOnScript = true;

		MonsterModel portalMonster = level.monsterMap[portalId];
		portalPosition = portalMonster.position;

		MonsterModel monster = level.monsterMap[id];
		monster.PlayAnimation ("Portal");

		if (warpIn) {
			warpFactor = 0.1f;
			monster.position = new Vector3 (portalPosition.x, portalPosition.y-3, 0);
			// A "balloon_villager" appears 1.5 higher, at the portal's y minus 1.5.
			if (monster.type == "balloon_villager") {
				monster.position.y += 1.5f;
			}
			monster.prePosition = monster.position;
			monster.view.Update();
			Bounds b = monster.view.spriteRenderer.bounds;
			ApplyWarpMaterial (monster, level, b);
		} else {
			warpFactor = 1f;
		}
		level.moveChrisDuringScriptCounter++;
		level.moveMonstersDuringScriptCounter++;

		playedWarpSound = false;
	}

	public override void onFrame(LevelModel level)
	{
		MonsterModel monster = level.monsterMap[id];
		Bounds b = monster.view.spriteRenderer.bounds;

		if (!warpIn) {
			if (!b.Contains (portalPosition)) {
				Vector3 toPortalVector = portalPosition - monster.position;
				// The monster moves 1.5 times the remaining offset per second, so the approach
				// slows as it closes in. An offset of 2 at 60 frames per second moves 0.05 on the
				// first frame.
				monster.position += toPortalVector * Time.deltaTime * 1.5f;
			} else {
				// At 1.5 per second, warpFactor drops from 1 to 0.1 in about 0.6 seconds.
				warpFactor -= Time.deltaTime * 1.5f;

				if (!playedWarpSound) {
					playedWarpSound = true;
					MonsterModel portalMonster = level.monsterMap[portalId];
					SoundManager.PlaySound (level.gm.soundManager.portalSuckSound, portalMonster.view.audioSource2, 0.6f, 0.6f, 1f, 1f, true, portalPosition);
				}
			}
		} else {
			warpFactor += Time.deltaTime * 1.5f;
			if (warpFactor > 1) {
				warpFactor = 1;
			}
			if (!playedWarpSound) {
				playedWarpSound = true;
				MonsterModel portalMonster = level.monsterMap[portalId];
				SoundManager.PlaySound (level.gm.soundManager.portalUnsuckSound, portalMonster.view.audioSource2, 0.6f, 0.6f, 1f, 1f, true, portalPosition);
			}
		}
			
		ApplyWarpMaterial (monster, level, b);


		if (!warpIn) {
			if (warpFactor <= 0.1f) {
				level.RemoveMonster(monster);
				level.CleanRemovedMonsters();
				level.moveChrisDuringScriptCounter--;
				level.moveMonstersDuringScriptCounter--;
				nextScriptable.nextScript (this);
			}
		} else {
			if (warpFactor >= 1) {
				monster.view.spriteRenderer.material = level.gm.spriteManager.materials.lit;
				level.moveChrisDuringScriptCounter--;
				level.moveMonstersDuringScriptCounter--;
				nextScriptable.nextScript (this);
			}
		}
	}

	void ApplyWarpMaterial (MonsterModel target, LevelModel level, Bounds spriteBounds) {
		target.view.spriteRenderer.material = level.gm.spriteManager.materials.litWarp;

		target.view.spriteRenderer.material.SetFloat ("_ScrunchPower", this.warpFactor);
		target.view.spriteRenderer.material.SetFloat ("_ScrunchDistance", 1.25f);

		// The portal position is expressed as a fraction of the sprite bounds; bounds from x 4 to
		// 6 with the portal at 5 give pivotX 0.5.
		float pivotX = (portalPosition.x - spriteBounds.min.x) / spriteBounds.size.x;
		float pivotY = (portalPosition.y - spriteBounds.min.y) / spriteBounds.size.y;


		target.view.spriteRenderer.material.SetVector ("_WarpCenter", new Vector4 (pivotX, pivotY, 0, 0));
	}

	public override void onKey(string key, LevelModel level)
	{
	}
}
