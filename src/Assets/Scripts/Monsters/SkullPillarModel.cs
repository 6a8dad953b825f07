/*
 * A monster that stays still until it spots the player, pauses briefly, then slides sideways along
 * the ground, stopping at walls and ledges. A hit kills it at once, breaks it into eight falling
 * pieces and knocks the body back by the force of the hit. Move runs a three-state machine kept in
 * behaviorState and AlertedTimer, and the nested view reads those same private fields each frame
 * to choose its sprite and flip. A non-null tag makes it fast: it notices the player over a taller
 * band without a line-of-sight check, speeds up harder, reaches twice the top speed and is tinted
 * red. Move plays sounds through the view's audio sources, so the view made by Draw must exist
 * before the pillar wakes.
 */
using UnityEngine;

public class SkullPillarModel : MonsterModel {

	/// <summary>
	/// The hitbox is centred on position.x and rises upward from position.y, so position is the
	/// bottom centre of the pillar.
	/// </summary>
	public const float SKULL_PILLAR_WIDTH = 0.55f;
	public const float SKULL_PILLAR_HEIGHT = 2.0f;
	
	public bool facingRight;
	
	/// <summary>
	/// Starts as ASLEEP, the enum's first member.
	/// </summary>
	BehaviorStates behaviorState;
	/// <summary>
	/// Seconds left in the alerted pause, counted down with Time.deltaTime.
	/// </summary>
	float AlertedTimer;
	
	/// <summary>
	/// Counts Move calls while rushing, so dust appears on every fifth call.
	/// </summary>
	int frame;

	// It's fast if it has a tag
	bool fast;

	public SkullPillarModel(LevelModel level, float startX, float startY, string tag) : base(level, startX, startY) {
		
		dead = false;
		this.type = "skull_pillar";
		this.shadowScale = 0.75f;

		// Any non-null tag makes the pillar fast, but only the exact tag "fastright" makes it face
		// right; any other tag rushes left.
		fast = tag != null;
		facingRight = tag == "fastright";
		this.tag = tag;
	}

	public override void Damage(Pow pow) {
		
		// Only the first hit while alive has an effect; later hits do nothing.
		if (!dead) {
			
			PlayDamageSound();
			SoundManager.PlaySound(level.gm.soundManager.crumbleSound, view.audioSource2, 0.8f, 0.8f, 0.95f, 1.05f, true, position);

			dead = true;

			// The eight pieces sit between 0.2 and 1.3 up the pillar and use the four piece
			// sprites twice.
			ParticleModel particle = new ParticleModel("Skull Pillar Piece1", level, position.x - 0.07f, position.y + 1.3f);
			ParticleModel particle2 = new ParticleModel("Skull Pillar Piece2", level, position.x + 0.05f, position.y + 1.3f);
			ParticleModel particle3 = new ParticleModel("Skull Pillar Piece3", level, position.x - 0.09f, position.y + 0.8f);
			ParticleModel particle4 = new ParticleModel("Skull Pillar Piece4", level, position.x + 0.02f, position.y + 0.6f);
			ParticleModel particle5 = new ParticleModel("Skull Pillar Piece1", level, position.x - 0.03f, position.y + 0.34f);
			ParticleModel particle6 = new ParticleModel("Skull Pillar Piece2", level, position.x + 0.08f, position.y + 0.4f);
			ParticleModel particle7 = new ParticleModel("Skull Pillar Piece3", level, position.x, position.y + 0.22f);
			ParticleModel particle8 = new ParticleModel("Skull Pillar Piece4", level, position.x - 0.05f, position.y + 0.2f);

			particle.timeToLive = 40;
			particle2.timeToLive = 40;
			particle3.timeToLive = 40;
			particle4.timeToLive = 40;
			particle5.timeToLive = 40;
			particle6.timeToLive = 40;
			particle7.timeToLive = 40;
			particle8.timeToLive = 40;

			particle.ay = -0.75f;
			particle2.ay = -0.75f;
			particle3.ay = -0.75f;
			particle4.ay = -0.75f;
			particle5.ay = -0.75f;
			particle6.ay = -0.75f;
			particle7.ay = -0.75f;
			particle8.ay = -0.75f;

			// A hit centred above the pillar's middle gives the body 0.75 of the force, and higher
			// pieces fly faster. A hit from lower down gives the body 0.5 of the force, and the
			// lowest pieces fly fastest. For example, with xforce 8 the body moves at 6 after a
			// high hit and at 4 after a low one.
			if (pow.rect.center.y > GetHitbox().center.y) {
				
				velocity.x = (pow.xforce * 0.75f);
				velocity.y = (pow.yforce * 0.75f);

				particle.velocity = new Vector2((pow.xforce * 0.75f) / 1.1f, (pow.yforce * 0.75f) / 1.1f);
				particle2.velocity = new Vector2((pow.xforce * 0.75f) / 1.2f, (pow.yforce * 0.75f) / 1.2f);
				particle3.velocity = new Vector2((pow.xforce * 0.75f) / 1.24f, (pow.yforce * 0.75f) / 1.24f);
				particle4.velocity = new Vector2((pow.xforce * 0.75f) / 1.32f, (pow.yforce * 0.75f) / 1.32f);
				particle5.velocity = new Vector2((pow.xforce * 0.75f) / 1.39f, (pow.yforce * 0.75f) / 1.39f);
				particle6.velocity = new Vector2((pow.xforce * 0.75f) / 1.42f, (pow.yforce * 0.75f) / 1.42f);
				particle7.velocity = new Vector2((pow.xforce * 0.75f) / 1.5f, (pow.yforce * 0.75f) / 1.5f);
				particle8.velocity = new Vector2((pow.xforce * 0.75f) / 1.5f, (pow.yforce * 0.75f) / 1.5f);

			} else {
				
				velocity.x = ((pow.xforce * 0.75f) / 1.5f);
				velocity.y = ((pow.yforce * 0.75f) / 1.5f);

				particle.velocity = new Vector2((pow.xforce * 0.75f) / 1.42f, (pow.yforce * 0.75f) / 1.42f);
				particle2.velocity = new Vector2((pow.xforce * 0.75f) / 1.39f, (pow.yforce * 0.75f) / 1.39f);
				particle3.velocity = new Vector2((pow.xforce * 0.75f) / 1.3f, (pow.yforce * 0.75f) / 1.3f);
				particle4.velocity = new Vector2((pow.xforce * 0.75f) / 1.2f, (pow.yforce * 0.75f) / 1.2f);
				particle5.velocity = new Vector2((pow.xforce * 0.75f), (pow.yforce * 0.75f));
				particle6.velocity = new Vector2((pow.xforce * 0.75f), (pow.yforce * 0.75f));
				particle7.velocity = new Vector2((pow.xforce * 0.75f) / 1.21f, (pow.yforce * 0.75f) / 1.21f);
				particle8.velocity = new Vector2((pow.xforce * 0.75f) / 1.32f, (pow.yforce * 0.75f) / 1.32f);
			}

			level.AddParticle(particle); 
			level.AddParticle(particle2); 
			level.AddParticle(particle3); 
			level.AddParticle(particle4); 
			level.AddParticle(particle5); 
			level.AddParticle(particle6); 
			level.AddParticle(particle7); 
			level.AddParticle(particle8); 
		}
	}

	public override void Draw() {
		
		this.view = new SkullPillarView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
	
		// For example, a pillar at (3, 1) covers x from 2.725 to 3.275 and y from 1 to 3.
		Rect rect = new Rect(position.x - SKULL_PILLAR_WIDTH / 2.0f, position.y, SKULL_PILLAR_WIDTH, SKULL_PILLAR_HEIGHT);
		return rect;
	}

	public override void Move(bool blockControls) {
		
		// Ratio of frame time to the fixed step; here it only scales the fall after death.
		float deltaMult = Time.deltaTime / Time.fixedDeltaTime;

		if (!dead) {
			
			if (behaviorState == BehaviorStates.ASLEEP) { 
				if (CanSeeChris()) {
					behaviorState = BehaviorStates.ALERTED;
					// The view shows the alert sprite only while the timer is between 0 and 0.2,
					// so it first cycles the rushing frames for about 0.05 s.
					AlertedTimer = 0.25f;
				}
			} else if (behaviorState == BehaviorStates.ALERTED) {
				
				AlertedTimer -= Time.deltaTime;
				
				if (AlertedTimer <= 0f) {
					AlertedTimer = 0f;
					behaviorState = BehaviorStates.RUSHING;
				}
				
			} else if (behaviorState == BehaviorStates.RUSHING) {
				
				// Vertical speed stays at zero while rushing, so a living pillar never falls.
				velocity.y = 0;

				// Speed is added once per call and is not scaled by deltaMult. The slow pillar
				// reaches 4 after 20 calls, and the fast one reaches 8 after about 27.
				var speed = fast ? 0.3f : 0.2f;
				var maxSpeed = fast ? 8 : 4f;

				if (facingRight) {
					velocity.x += speed;
				} else {
					velocity.x -= speed;
				}

				if (velocity.x < -maxSpeed) {
					velocity.x = -maxSpeed;
				}
				
				if (velocity.x > maxSpeed) {
					velocity.x = maxSpeed;
				}
			
				// Each side is probed 0.05 past the edge: 0.2 above the feet for a wall and 0.3
				// below the feet for floor. The pillar never turns around; each call adds speed
				// and then sets it back to zero, so it waits at the edge.
				bool hitWallLeft = level.tiles.getObstacle (position.x - (SKULL_PILLAR_WIDTH / 2.0f) - 0.05f, position.y + 0.2f, false, true, false);
				bool missedTileLeft = !level.tiles.getObstacle (position.x - (SKULL_PILLAR_WIDTH / 2.0f) - 0.05f, position.y - 0.3f, false, true, false);				
				
				bool hitWallRight = level.tiles.getObstacle (position.x + (SKULL_PILLAR_WIDTH / 2.0f) + 0.05f, position.y + 0.2f, false, true, false);
				bool missedTileRight = !level.tiles.getObstacle (position.x + (SKULL_PILLAR_WIDTH / 2.0f) + 0.05f, position.y - 0.3f, false, true, false);				
				
				if (velocity.x < 0) {
					if (hitWallLeft || missedTileLeft) {
						velocity.x = 0;
					}
				}
				
				if (velocity.x > 0) {
					if (hitWallRight || missedTileRight) {
						velocity.x = 0;
					}
				}

				frame++;
				if (frame >= 5) {
					frame = 0;
					
					if (velocity.x != 0) {
						
						ParticleModel particle = new ParticleModel("Dust", level, position.x, position.y);
						particle.ay = 0;
						particle.fadeOut = true;
						particle.timeToLive = 20;
						// Dust drifts at half the pillar's horizontal speed.
						particle.velocity = new Vector2(velocity.x / 2, velocity.y);
						particle.forceLeft = false;
						particle.forceRight = true;
						level.AddParticle(particle); 
					}
				}
				
				// The rumble uses the second audio source only while the pillar is moving, and it
				// starts again whenever that source has gone quiet.
				if (velocity.x != 0 && !view.audioSource2.isPlaying) {
					SoundManager.PlaySound(level.gm.soundManager.rumbleSound, view.audioSource2, 0.6f, 0.6f, 0.95f, 1.05f, true, position);
				}
			}
			
			
			// The skull sound uses the first audio source, so it can play alongside the rumble.
			if (behaviorState == BehaviorStates.ALERTED || behaviorState == BehaviorStates.RUSHING) {
				if (!view.audioSource.isPlaying) {
					SoundManager.PlaySound(level.gm.soundManager.skullPillarSound, view.audioSource, 0.6f, 0.6f, 0.95f, 1.05f, true, position);
				}
			}
			
		} else {
			
			// Gravity after death is 0.75 per fixed step; at deltaMult 1 the pillar reaches the
			// -14 cap after about 19 calls from rest.
			velocity.y -= (1f * deltaMult * 0.75f);
			
			if (velocity.y < -14) {
				velocity.y = -14;
			}
		}

		// Runs in every state, alive or dead.
		FixedUpdateMovement();
	}
	
	private bool CanSeeChris() {

		// The slow pillar needs the player on the ground, with feet between 0.1 below and 0.3
		// above its own, and a clear line between points 0.3 above each. The fast pillar checks
		// only a vertical band from 0.1 below to 3 above, at any horizontal distance and with the
		// player in the air or not.
		if (!fast) {
			if (level.chris.position.y < position.y + 0.3f && level.chris.position.y > position.y - 0.1f && !level.chris.InAir) {
				Vector2 chrisHead = new Vector2(level.chris.position.x, level.chris.position.y + 0.3f);
				Vector2 head = new Vector2(position.x, position.y + 0.3f);
				if (!level.tiles.IsLineObstructed(chrisHead, head)) {
					return true;
				}
			}
		} else {
			return level.chris.position.y >= position.y - 0.1f && level.chris.position.y <= position.y + 3f;
		}
		
		return false;
	}

	public override void OnDamageChris() {
		
	}

	public override void PlayAnimation(string animationName) {
		
	}
	
	public override void Deactivate () {
		// Only a dead pillar is removed from the level; a living one stays in the level's list.
		base.Deactivate();

		if (dead) {
			level.RemoveMonster(this);
		}
	}
	
	
	public override MonsterModel.Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}
	
	
	
	

	private enum BehaviorStates {
		ASLEEP,
		ALERTED,
		RUSHING
	}

	/// <summary>
	/// Sprite indices: 0 asleep, 1 alert, 2 to 4 the rushing cycle, 5 dead.
	/// </summary>
	private class SkullPillarView : MonsterView {

		private SkullPillarModel skullPillarModel;
		/// <summary>
		/// This counter is separate from the model's frame and advances with frame time.
		/// </summary>
		private float frame;

		public SkullPillarView(SkullPillarModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			skullPillarModel = monsterModel;
			tintHighlights = false;
		}

		public override void Update() {
			
			float deltaMult = Time.deltaTime / Time.fixedDeltaTime;
			
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
			
			if (monsterModel.IsDead()) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.skullPillar[5];
				
				if (monsterModel.velocity.x < 0) {
				// A dead pillar flips by its knockback direction.
				spriteRenderer.flipX = true;
				} else {
					spriteRenderer.flipX = false;
				}
			} else {
				
				if (skullPillarModel.behaviorState == SkullPillarModel.BehaviorStates.ASLEEP) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.skullPillar[0];
					
					// As when rushing, flipX is set when the pillar faces right.
					if (!skullPillarModel.facingRight) {
						spriteRenderer.flipX = false;
					} else {
						spriteRenderer.flipX = true;
					}
				} else {
					
					if (skullPillarModel.AlertedTimer > 0 && skullPillarModel.AlertedTimer < 0.2) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.skullPillar[1];
						
					} else {
						
						// Frame wraps at 20, and the sprites run 2, 3, 4, 3, each for 5 units. For
						// example, 19.5 plus 1 gives 20.5, which wraps to 0.5 and shows sprite 2.
						frame += deltaMult;
						
						if (frame > 20) {
							frame -= 20;
						}
						
						if (frame < 5) {
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.skullPillar[2];
						} else if (frame < 10) {
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.skullPillar[3];
						} else if (frame < 15) {
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.skullPillar[4];
						} else {
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.skullPillar[3];
						}
					}
					
					// At zero speed the previous flip is kept.
					if (monsterModel.velocity.x < 0) {
						spriteRenderer.flipX = false;
					} else if (monsterModel.velocity.x > 0) {
						spriteRenderer.flipX = true;
					}
				}
				
			}

			
			// The tint is set again every frame: dark grey, or dark red when the pillar is fast.
			forceTint = new Color(0.1f, 0.1f, 0.1f);

			if (skullPillarModel.fast) {
				forceTint = new Color(0.3f, 0.1f, 0.1f);
			}

			UpdateShadingAndLighting();

		}
	
	}
}
