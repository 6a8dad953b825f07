using System;
using UnityEngine;

/// <summary>
/// Swims horizontally at a fixed speed and pauses after hitting Chris.
/// </summary>
public class LancetFishModel : MonsterModel {
	
	// Dimensions
	public const float LANCETFISH_WIDTH = 3f;
	public const float LANCETFISH_HEIGHT = 1.2f;

	// Whether the lancet fish is facing right
	public bool facingRight;
	
	// Timer set when Chris is hit, will pause lancet fish movement
	public float EmbarrasedTimer;

	// Timer set at level load that will delay the lancet fish from moving
	public float framesToActivation;
	
	// Constructor class
	public LancetFishModel(LevelModel level, float startX, float startY, string tag) : base(level, startX, startY) {
		base.dead = false;
		base.type = "lancet_fish";
		base.shadowScale = 1;
		this.tag = tag;
		
		// Both edge tags behave the same. The side is chosen by startX against half the level
		// width. The fish is moved 2 units beyond the edge, or onto it in builder mode, and waits
		// there.
		if (tag == "left" || tag == "right") {
			float width = level.tiles.tileWidth * level.tiles.tileCols;
			if (startX < width / 2) {
				facingRight = true;
				velocity = new Vector2(0, 0);
				if (level.gm.LEVEL_BUILDER_MODE) {
					SetX(0 - 0);
				} else {
					SetX(0 - 2);
				}
			} else {
				facingRight = false;
				velocity = new Vector2(0, 0);
				if (level.gm.LEVEL_BUILDER_MODE) {
					SetX(width + 0);
				} else {
					SetX(width + 2);
				}
			}
			// Semi-random delay to lancet fish start
			framesToActivation = UnityEngine.Random.Range(80, 140);
		} else {
			// Any other tag swims left at once.
			facingRight = false;
			velocity = new Vector2(-4, 0);
			framesToActivation = 0;
		}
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
		this.view = new LancetFishModel.LancetFishView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox() {
		Rect rect = new Rect(base.position.x - LANCETFISH_WIDTH / 2, base.position.y - LANCETFISH_HEIGHT / 2 + 0.1F, LANCETFISH_WIDTH, LANCETFISH_HEIGHT);
		return rect;
	}

	// FixedUpdate() is called at a constant rate
	public override void Move(bool blockControls) {
		float frameRate = Time.deltaTime / Time.fixedDeltaTime;

		if (dead) {
			// Dead fish decay downward quickly
			velocity.y -= 1f * frameRate * 0.75f;

			if (velocity.y < -14f) {
				velocity.y = -14f;
			}
		} else if (EmbarrasedTimer > 0) {
			// Fish stay still for a while after hitting Chris
			EmbarrasedTimer -= frameRate;
			// Velocity is zeroed on every step of the stun, not only when it starts.
			velocity = new Vector2(0f, 0f);
		} else if (framesToActivation > 0) {
			// The fish is waiting to start
			framesToActivation -= frameRate;
		} else if (framesToActivation <= 0) {
			// Pick a direction based on where it got spawned

			if (facingRight) {
				velocity = new Vector2(4, 0);
			} else {
				velocity = new Vector2(-4, 0);
			}
			if (level.gm.gameData.IsMeanMode()) {
				velocity.x *= 1.5f;
			}

		}

		// The superclass handles position changing, wall detection, and collision. Any code that modifies position needs to come before the call to this
		FixedUpdateMovement();
	}

	public override void OnDamageChris() {
		// Get stunned briefly
		EmbarrasedTimer = 64;
		velocity = new Vector2(0, 0);
	}

	public override void PlayAnimation(string animationName) {
	}

	// Deactivate() is called when the monster is considered too far offscreen to ever be visible again and should never be active again
	public override void Deactivate() {
		base.Deactivate();

		if (this.dead) {
			level.RemoveMonster(this);
		}
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}
	
	public override Vector2 GetActiveAtLongRangeDistance() {
		return new Vector2(4f, 0f);
	}

	// View class
	private class LancetFishView : MonsterView {
		// The current frame of the swimming animation
		private float frame = 0;

		// Constructor class
		public LancetFishView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
		}

		// Update() is called at a consistent, yet variable rate calculated to maintain realtime movement
		public override void Update() {
			float frameRate = Time.deltaTime / Time.fixedDeltaTime;
			
			// Use smoothly interpolated positions if supported
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
			
			LancetFishModel lancetFishModel = (LancetFishModel) monsterModel;

			// If the fish died, show the dead sprite
			if (monsterModel.IsDead()) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[4];
				
				// Face the direction the fish is moving
				if (monsterModel.velocity.x < 0) {
					spriteRenderer.flipX = true;
				} else {
					spriteRenderer.flipX = false;
				}
			} else {
				// Unless staggering, advance a frame of animation
				if (lancetFishModel.EmbarrasedTimer <= 0) {
					// The swim cycle is 40 frames, with 8 sprites of 5 frames each. It pauses
					// during a stun and resumes where it stopped.
					frame += frameRate;
					if (frame > 40) {
						frame -= 40;
					}
					if (frame < 5) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[5];
					} else if (frame < 10) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[6];
					} else if (frame < 15) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[7];
					} else if (frame < 20) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[8];
					} else if (frame < 25) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[9];
					} else if (frame < 30) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[10];
					} else if (frame < 35) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[11];
					} else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[12];
					}
				} else if (lancetFishModel.EmbarrasedTimer >= 60) {
					// The stun sequence is sprite 0 at 60 and above, then sprites 1 and 2
					// alternating every 4 frames, then sprite 3 below 4. Example: a timer of 50
					// falls in 48-51, so sprite 1.
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[0];
				} else if (lancetFishModel.EmbarrasedTimer >= 56) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[1];
				} else if (lancetFishModel.EmbarrasedTimer >= 52) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[2];
				} else if (lancetFishModel.EmbarrasedTimer >= 48) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[1];
				} else if (lancetFishModel.EmbarrasedTimer >= 44) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[2];
				} else if (lancetFishModel.EmbarrasedTimer >= 40) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[1];
				} else if (lancetFishModel.EmbarrasedTimer >= 36) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[2];
				} else if (lancetFishModel.EmbarrasedTimer >= 32) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[1];
				} else if (lancetFishModel.EmbarrasedTimer >= 28) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[2];
				} else if (lancetFishModel.EmbarrasedTimer >= 24) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[1];
				} else if (lancetFishModel.EmbarrasedTimer >= 20) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[2];
				} else if (lancetFishModel.EmbarrasedTimer >= 16) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[1];
				} else if (lancetFishModel.EmbarrasedTimer >= 12) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[2];
				} else if (lancetFishModel.EmbarrasedTimer >= 8) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[1];
				} else if (lancetFishModel.EmbarrasedTimer >= 4) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[2];
				} else {
					// Fully recovered
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lancetFish[3];
				}
				// The art faces left, so it is flipped when facing right. Dead fish flip by their
				// velocity instead.
				if (!lancetFishModel.facingRight) {
					spriteRenderer.flipX = false;
				} else {
					spriteRenderer.flipX = true;
				}
			}
			
			UpdateShadingAndLighting(null, null, false, false, 1f);
		}
	}
}
