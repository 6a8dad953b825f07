/*
 * Drives a laser bolt that can be reflected back to hit monsters. Before reflection it hurts Chris
 * and is destroyed by hitting an obstacle, by a defensive pow, or one Move after ordinary damage.
 * After ReflectProjectile sets the flag, it ignores damage and stops hurting Chris, and each Move
 * it emits a pow at its hitbox so it can harm others until it hits a monster or an obstacle. The
 * nested view cycles six animation frames and rotates them to face the velocity.
 */
using UnityEngine;

public class LaserBoltModel : MonsterModel {

	public const float LASERBOLT_WIDTH = 0.5f;
	public const float LASERBOLT_HEIGHT = 0.1f;

	private int FramesTilDead;
	/// <summary>
	/// Once set, it is never cleared; it switches the bolt from hurting Chris to damaging monsters.
	/// </summary>
	private bool reflected;

	public LaserBoltModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		dead = false;
		type = "laserbolt";
		shadowScale = 0;
		infront = true;
		active = true;
		FramesTilDead = 0;
		isProjectile = true;
	}

	public override void Damage(Pow pow) {
		// A reflected bolt cannot be destroyed by damage, so it keeps flying.
		if (reflected) {
			return;
		}
		if (pow.defense) {
			dead = true;
			base.Deactivate();
			// A defensive pow removes the bolt without the splat particle; non-defensive damage
			// delays removal to the next Move.
			level.RemoveMonster(this as MonsterModel);
		} else {
			FramesTilDead = 1;
		}
	}


	public override void Draw() {
		view = new LaserBoltView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
		float angle = -Vector2.SignedAngle(velocity, new Vector2(-1,0));
		// The same orientation rule as the ice spike: a mostly downward velocity (sine above 0.5)
		// gives the tall 0.1 x 0.5 box, and any other direction gives the wide 0.5 x 0.1 box.
		if (System.Math.Sin(angle*System.Math.PI/180) > 0.5) {
			Rect hitbox = new Rect(position.x-LASERBOLT_HEIGHT/2, position.y-LASERBOLT_WIDTH/2, LASERBOLT_HEIGHT, LASERBOLT_WIDTH);

			return hitbox;
		} else {
			Rect hitbox = new Rect(position.x-LASERBOLT_WIDTH/2, position.y-LASERBOLT_HEIGHT/2, LASERBOLT_WIDTH, LASERBOLT_HEIGHT);
		
			return hitbox;
		}
	}

	public override void Move(bool blockControls) {

		if (FramesTilDead == 1) {
			dead = true;
			base.Deactivate();
			level.RemoveMonster(this as MonsterModel);
		}

		if (level.tiles.getObstacle(position.x, position.y, true, true, false)) {
			Splat();
		}

		if (reflected) {
			// Each Move while reflected adds a pow covering the bolt's hitbox, carrying 1.5 times
			// its velocity and flagged as reflected.
			Pow pow = new Pow(GetHitbox(), velocity.x*1.5f, velocity.y*1.5f, 1, 8, false, false, true);
			pow.reflected = true;
			level.pows.Add(pow);

			if (CheckForCollisionWithOtherMonster()) {
				Splat();
			}
		}


		FixedUpdateMovement();
	}

	private void Splat() {
		// Leaves a 4-frame splat particle aimed along the velocity, then removes the bolt through
		// Deactivate.
		ParticleModel splat = new ParticleModel("LaserBolt Splat", level, position.x, position.y);
		splat.rotation = -Vector2.SignedAngle(velocity, new Vector2(-1,0));
		splat.timeToLive = 4;
		splat.fadeOutImmediately = true;
		splat.ay = 0;
		level.AddParticle(splat);
		this.Deactivate();
	}

	public override void OnDamageChris() {
		// Touching Chris destroys only a bolt that has not been reflected.
		if (!reflected) {
			Splat();
		}
	}

	public override void ReflectProjectile() {
		// Only sets the flag; this class does not change the bolt's velocity here.
		reflected = true;
	}

	public override bool CanHurtChris() {
		return !reflected;
	}

	public override void PlayAnimation(string animationName) {
	}

	public override void Deactivate() {
		base.Deactivate();
		level.RemoveMonster(this as MonsterModel);
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}

	public override bool CanBeLightninged() {
		return false;
	}

	public override float GetLightRange() {
		return 3;
	}

	public override Color GetLightColor() {
		Color color;
		ColorUtility.TryParseHtmlString("#7a0418FF", out color);
		return color;
	}


	private class LaserBoltView : MonsterView {
		private float frame;

		public LaserBoltView(LaserBoltModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
		}

		public override void Update() {
			float frames = Time.deltaTime/Time.fixedDeltaTime;

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			Quaternion rotation = spriteRenderer.transform.localRotation;
			double angle = -Vector2.SignedAngle((monsterModel as LaserBoltModel).velocity, new Vector2(-1,0));
			rotation.eulerAngles = new Vector3(0, 0, (float)angle);
			spriteRenderer.transform.localRotation = rotation;

			frame += frames;
			// The frame counter wraps at 18, so 17.5 plus 1 becomes 0.5 and the animation restarts
			// at the first sprite.
			if (frame > 18) {
				frame -= 18;
			}

			// Six sprites are each shown for 3 frames of the 18-frame cycle.
			if (frame < 3) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[25];
			} else if (frame < 6) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[26];
			} else if (frame < 9) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[27];
			} else if (frame < 12) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[47];
			} else if (frame < 15) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[48];
			} else {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.penguin[49];
			}

			showHighlights = false;
			UpdateShadingAndLighting();
		}
	}
}
