/*
 * Drives a crystal projectile that bounces off walls a fixed number of times before shattering.
 * Each Move counts down a short bounce cooldown, checks for an obstacle just above the crystal,
 * and on contact spends a bounce, flips a velocity component and plays a bounce sound. When
 * bounces run out it throws crystal pieces, plays a shatter sound and removes itself. It sheds a
 * mist particle on most Moves, and it is also removed on touching Chris or by a defensive pow.
 */
using UnityEngine;

public class LichCrystalModel : MonsterModel {

	public const float CRYSTAL_WIDTH = 0.2f;
	public const float CRYSTAL_HEIGHT = 0.2f;
	/// <summary>
	/// A cooldown in frames after each bounce, so that one contact with a wall does not spend more
	/// than one bounce while the crystal is still overlapping it.
	/// </summary>
	public float JustBouncedTimer = 0;
	/// <summary>
	/// Bounces left; reaching 0 on a contact shatters the crystal, so the default of 2 gives one
	/// real bounce.
	/// </summary>
	public int bounces = 2;

	public LichCrystalModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		dead = false;
		type = "lich_crystal";
		shadowScale = 0;
		infront = true;
		shade = false;
		isProjectile = true;
	}

	public override void Damage(Pow pow) {
		if (pow.defense) {
			dead = true;
			base.Deactivate();
			level.RemoveMonster(this as MonsterModel);
		}
	}


	public override void Draw() {
		view = new LichCrystalView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
		// A square box, since both sides use CRYSTAL_WIDTH.
		Rect hitbox = new Rect(position.x-CRYSTAL_WIDTH/2, position.y-CRYSTAL_WIDTH/2, CRYSTAL_WIDTH, CRYSTAL_WIDTH);

		return hitbox;
	}

	public override void Move(bool blockControls) {

		if (JustBouncedTimer > 0) {
			JustBouncedTimer -= Time.deltaTime/Time.fixedDeltaTime;
		}
		if (JustBouncedTimer < 0) {
			// Clamped to exactly 0, because the bounce check below tests for equality with 0.
			JustBouncedTimer = 0;
		}

		// The obstacle probe sits 0.25 above the crystal's position.
		if (level.tiles.getObstacle(position.x, position.y+0.25f, true, false, true) && JustBouncedTimer == 0) {

			Rect crystalHitbox = GetHitbox();
			bounces -= 1;
			JustBouncedTimer = 3;

			float hCenter = (crystalHitbox.x+crystalHitbox.width/2);
			float vCenter = (crystalHitbox.y+crystalHitbox.height/2);

			float hDist = Mathf.Abs(position.x-hCenter);
			float vDist = Mathf.Abs(position.y-vCenter);
			if (hDist > vDist) {
				if (hCenter > position.x) {
					if (velocity.x > 0) {
						velocity.x = -velocity.x;
					}
				} else {
					if (velocity.x < 0) {
						velocity.x = -velocity.x;
					}
				}
			} else {
				if (vCenter > position.y) {
					if (velocity.y > 0) {
						velocity.y = -velocity.y;
					}
				} else {
					if (velocity.y < 0) {
						velocity.y = -velocity.y;
					}
				}
			}

			if (bounces == 0) {
				// Two full sets of pieces 1 to 8 give 16 fragments on the shatter.
				for (int i = 1; i <= 8; i++) {
					ThrowOffCrystalPiece(i);
				}
				for (int i = 1; i <= 8; i++) {
					ThrowOffCrystalPiece(i);
				}
				SoundManager.PlaySound(level.gm.soundManager.crystalShatterSound, (view as LichCrystalView).audioSource, 0.3f, 0.4f, 0.8f, 1.2f, true, position);
				Explode();
			} else {
				SoundManager.PlaySound(level.gm.soundManager.crystalBounceSound, (view as LichCrystalView).audioSource, 0.3f, 0.4f, 0.8f, 1.2f, true, position);
			}
		}
		ThrowOffCrystalMist();

		FixedUpdateMovement();
	}

	public void Explode() {
		this.Deactivate();
	}

	public void ThrowOffCrystalPiece(int pieceType) {
		string type = "";

		if (pieceType == 1) {
			type = "Crystal Piece1";
		} else if (pieceType == 2) {
			type = "Crystal Piece2";
		} else if (pieceType == 3) {
			type = "Crystal Piece3";
		} else if (pieceType == 4) {
			type = "Crystal Piece4";
		} else if (pieceType == 5) {
			type = "Crystal Piece5";
		} else if (pieceType == 6) {
			type = "Crystal Piece6";
		} else if (pieceType == 7) {
			type = "Crystal Piece7";
		} else {
			type = "Crystal Piece8";
		}

		ParticleModel particle = new ParticleModel(type, level, position.x+UnityEngine.Random.Range(-0.1f, 0.1f), position.y+UnityEngine.Random.Range(-0.1f, 0.1f));
		particle.checkCollisions = true;
		particle.velocity.x = UnityEngine.Random.Range(-10f, 10f);
		particle.velocity.y = UnityEngine.Random.Range(-10f, 10f);
		particle.ay = -1;
		particle.timeToLive = 30+UnityEngine.Random.Range(-10f, 10f);
		particle.fadeOut = true;
		level.AddParticle(particle);
	}

	public void ThrowOffCrystalMist() {
		string type = "Crystal Mist";

		// With integer arguments Random.Range returns 0 to 3, so mist appears on 3 of every 4
		// Moves.
		float model = UnityEngine.Random.Range(0, 4);
		if (model < 3) {
			type = "Crystal Mist";
		} else {
			return;
		}
		ParticleModel particle = new ParticleModel(type, level, position.x, position.y);
		particle.checkCollisions = false;
		// Mist trails behind the crystal at a speed set by its own velocity, for example an x
		// velocity of 8 gives (8-20)/2 = -6 and -8 gives 6.
		particle.velocity.x = (velocity.x-Mathf.Sign(velocity.x)*20)/2;
		particle.velocity.y = (velocity.y-Mathf.Sign(velocity.y)*20)/2;
		// Mathf.Sign returns 1 for zero, which would give a zero axis a drift of -10, so that axis
		// is set to 0 here.
		if (velocity.x == 0) {
			particle.velocity.x = 0;
		}
		if (velocity.y == 0) {
			particle.velocity.y = 0;
		}
		particle.ay = UnityEngine.Random.Range(-0.2f, 0.2f);
		particle.rotation = UnityEngine.Random.Range(0, 360);
		particle.timeToLive = UnityEngine.Random.Range(4f, 6f);
		particle.fadeOut = true;
		level.AddParticle(particle);
	}

	public override void OnDamageChris() {
		Explode();
	}

	public override bool CanHurtChris() {
		return true;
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
		ColorUtility.TryParseHtmlString("#272f33FF", out color);
		return color;
	}


	private class LichCrystalView : MonsterView {
		private float frame;

		public LichCrystalView(LichCrystalModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			// Each crystal starts at a random rotation, which stays fixed because Update never
			// changes it.
			monsterPrefab.transform.Rotate(new Vector3(0,0,UnityEngine.Random.Range(0, 360)));
		}

		public override void Update() {

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			spriteRenderer.sprite = monsterModel.level.gm.spriteManager.crystal[0];

			UpdateShadingAndLighting();
		}
	}
}
