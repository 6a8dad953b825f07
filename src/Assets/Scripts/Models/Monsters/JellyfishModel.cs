using System;
using UnityEngine;

/// <summary>
/// Drifts in repeating 34-frame pulses and sinks once dead.
/// </summary>
public class JellyfishModel : MonsterModel {
	public const float JELLYFISH_WIDTH = 0.5f;
	public const float JELLYFISH_HEIGHT = 0.7f;

	// The angle at which the jelly moves from its initial bouyant position
	public float angle;
	
	// The initial velocity of the jelly for each of its bouyant periods
	public Vector2 initVelocity;

	// A value from 0 to 34 representing the current frame of bouyancy
	private float frame;
	
	// Constructor class
	public JellyfishModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		base.dead = false;
		base.type = "jellyfish";
		base.shadowScale = 0;
	}

	public override void Damage(Pow pow) {
		if (!dead) {
			this.PlayDamageSound();

			velocity.x = pow.xforce * 0.75f;
			velocity.y = pow.yforce * 0.75f;

			dead = true;
		}
	}

	public override void Draw()  {
		this.view = new JellyfishModel.JellyfishView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox() {
		Rect rect = new Rect(base.position.x - JELLYFISH_WIDTH / 2, base.position.y - JELLYFISH_HEIGHT / 2 + 0.1F, JELLYFISH_WIDTH, JELLYFISH_HEIGHT);
		return rect;
	}

	// FixedUpdate() is called at a constant rate
	public override void Move(bool blockControls) {
		// This ratio scales per-step amounts to the real frame time. Example: deltaTime 0.04 with
		// fixedDeltaTime 0.02 gives 2.
		float frameRate = Time.deltaTime / Time.fixedDeltaTime;

		if (dead) {
			// Dead jellyfish decay downward quickly
			velocity.y -= 1f * frameRate * 0.75f;

			// Falling speed is capped at 14.
			if (velocity.y < -14f) {
				velocity.y = -14f;
			}
		} else {
			// Far below the level and more than 5 units right of Chris, the update returns before
			// FixedUpdateMovement, so the jellyfish stops entirely.
			if (position.y < -level.tiles.tileRows * level.tiles.tileHeight - 1 && position.x > level.chris.position.x + 5) return;

			/*
			  Jellyfish move in discrete chunks of movement called buoyancies, repeating every 34 frames
			  Between frames 12 and 22 their velocity is set to their initial velocity
			  Otherwise their velocity slowly decays
			*/
			frame += frameRate;
			// Subtracting keeps the remainder. Because the test is > rather than >=, frame can sit
			// at exactly 34.
			if (frame > 34) {
				frame -= 34;
			}

			if (frame >= 12 && frame < 22) {
				// Vector2 is a value type, so the mean-mode boost changes only this copy. The
				// boost is reapplied from initVelocity each frame and never compounds.
				velocity = this.initVelocity;
				if (level.gm.gameData.IsMeanMode()) {
					velocity *= 1.5f;
				}
			} else {
				// This decay is per call and not scaled by frameRate.
				velocity *= 0.93f;
			}
		}

		// The superclass handles position changing, wall detection, and collision. Any code that modifies position needs to come before the call to this
		FixedUpdateMovement();
	}

	public override void OnDamageChris() {
	}

	public override void PlayAnimation(string animationName) {
	}

	// Activate() is called when the monster is on screen. This could happen many times throughout the level
	public override void Activate() {
		base.Activate();

		// Start moving in a random, mostly upward direction
		Vector2 v = UnityEngine.Random.insideUnitCircle.normalized;
		// Rejection sampling keeps unit vectors with y >= 0 and |x| <= 0.3, about 17 degrees
		// either side of straight up. The speed is then 4.
		while (v.y < 0 || v.x < -0.3 || v.x > 0.3) {
			v = UnityEngine.Random.insideUnitCircle.normalized;
		}
		velocity = v * 4;
		// A new pulse direction is drawn on every activation.
		this.initVelocity = velocity;
	}

	// Deactivate() is called when the monster is considered too far offscreen to ever be visible again and should never be active again
	public override void Deactivate() {
		base.Deactivate();

		// Only dead jellyfish are removed. Living ones remain and can be activated again.
		if (this.dead) {
			level.RemoveMonster(this);
		}
	}

	public override Sharpness GetSharpness() {
		return Sharpness.BLUNT;
	}

	// View class
	private class JellyfishView : MonsterView {

		// Constructor class
		public JellyfishView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
		}
		
		// Update() method is called at a consistent, yet variable rate calculated to maintain realtime animations
		public override void Update() {
			
			// Use smoothly interpolated positions if supported
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			JellyfishModel jellyfishModel = (JellyfishModel) monsterModel;

			Quaternion tempQuaternion = base.spriteRenderer.transform.localRotation;

			if (monsterModel.IsDead()) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jellyfish[6];

				if (monsterModel.velocity.x < 0) {
					spriteRenderer.flipX = true;
				} else {
					spriteRenderer.flipX = false;
				}
				tempQuaternion.eulerAngles = new Vector3(0, 0, 0);
			} else {
				// Depending on what part of the buoyancy the jellyfish is in, update the sprite
				if (jellyfishModel.frame < 4) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jellyfish[0];
				} else if (jellyfishModel.frame < 8) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jellyfish[1];
				} else if (jellyfishModel.frame < 14) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jellyfish[2];
				} else if (jellyfishModel.frame < 26) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jellyfish[3];
				} else if (jellyfishModel.frame < 30) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jellyfish[4];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jellyfish[5];
				}
				// Example: velocity (0, 4) is +90 degrees from (-1, 0). Negated that is -90, and
				// adding 90 gives 0, so the sprite is upright.
				double angle = -Vector2.SignedAngle(monsterModel.velocity, new Vector2(-1, 0));
				
				tempQuaternion.eulerAngles = new Vector3(0f, 0f, (float) (angle + 90));
			}

			base.spriteRenderer.transform.localRotation = tempQuaternion;
			
			UpdateShadingAndLighting(null, null, false, false, 1f);
		}
	}
}
