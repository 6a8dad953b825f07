/*
 * Runs a flying boss fight as a per-frame state machine, with a nested view that picks sprites and
 * fades from the same state. Move ticks the invulnerability, fade and mana timers, then
 * CombatMovement steers the boss and its sword for the current behaviorState, then
 * FixedUpdateMovement runs. ChooseNextMove and the Start methods switch states and seed
 * AnimationFrame, which each state reuses as its own timer. Scripted calls to PlayAnimation begin
 * the fight: "Fight" creates the sword, which the thrust, damage and sword-steering code all read.
 * Damage lowers hp and, at zero, moves to DYING, which counts up to the victory script.
 */
using Rewired;
using UnityEngine;
using System;
public class LichModel : MonsterModel {
	/// <summary>
	/// NOT_FIGHTING is pinned to -1 and DYING to 9, so IDLE through SPELL take 0 to 6 and
	/// AVOID_BOUNCE takes 10; the shown code only compares these values for equality.
	/// </summary>
	private enum BehaviorStates {
		NOT_FIGHTING = -1,
		IDLE,
		FLYING_TO_LOCATION,
		CATCHING_SWORD,
		THRUST_OFF,
		THRUST_ON,
		PRE_SPELL,
		SPELL,
		DYING = 9,
		AVOID_BOUNCE
	}
	private enum Spells {
		FIREBALL,
		CRYSTAL,
		THUNDER,
		DEFENSE
	}
	/// <summary>
	/// In phase 1 the sword loops SPINNING, PRE_SHOOTING, SHOOTING, PAUSING and back to SPINNING;
	/// phase 2 goes from spinning straight to SHOOTING.
	/// </summary>
	private enum SwordBehaviorStates {
		SPINNING,
		PRE_SHOOTING,
		SHOOTING,
		PAUSING
	}

	/// <summary>
	/// World-unit size of the hitbox built in GetHitbox.
	/// </summary>
	public const float BOSS_WIDTH = 0.9f;
	public const float BOSS_HEIGHT = 3.0f;

	private class LichView : MonsterView {
		private LichModel lichModel;

		/// <summary>
		/// Flap counter in fixed-step units: it wraps at 28, and each of the four wing sprites
		/// lasts 7 units.
		/// </summary>
		public float frame;

		public LichView(LichModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			this.lichModel = monsterModel;
		}

		public override void Update() {
			// Scales per-frame counters to fixed-step units; when deltaTime equals fixedDeltaTime
			// this is 1.
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			if(lichModel.facingRight) {
				spriteRenderer.flipX = false;
			} else {
				spriteRenderer.flipX = true;
			}

			// Hovering, flying, lining up a spell, the scripted pre-fight state and bounce
			// avoidance all share the flapping cycle.
			if(lichModel.behaviorState == BehaviorStates.IDLE || lichModel.behaviorState == BehaviorStates.FLYING_TO_LOCATION || lichModel.behaviorState == BehaviorStates.PRE_SPELL || lichModel.behaviorState == BehaviorStates.NOT_FIGHTING || lichModel.behaviorState == LichModel.BehaviorStates.AVOID_BOUNCE) {
				frame += deltaTimeRate;
				// Subtracting rather than zeroing keeps the leftover, e.g. 27.5 + 1 = 28.5 wraps
				// to 0.5.
				if(frame > 7f * 4f) {
					frame -= 7f * 4f;
				}

				// Horizontal speed under 1 uses the hover sprites 0-3; moving against the facing
				// direction uses 4-7; any other case uses 8-11.
				if(lichModel.velocity.x < 1f && lichModel.velocity.x > -1f) {
					if(frame < 7f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[0]; // flap 1
					} else if(frame < 7f * 2f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[1]; // flap 2
					} else if(frame < 7f * 3f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[2]; // flap 3
					} else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[3]; // flap 4
					}
				} else if((lichModel.velocity.x <= -1f && lichModel.facingRight) || (lichModel.velocity.x >= 1f && !lichModel.facingRight)) {
					if(frame < 7f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[4]; // flap 1, flying right
					} else if(frame < 7f * 2f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[5]; // flap 2, flying right
					} else if(frame < 7f * 3f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[6]; // flap 3, flying right
					} else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[7]; // flap 4, flying right
					}
				} else {
					if(frame < 7f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[8]; // flap 1, flying left
					} else if(frame < 7f * 2f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[9]; // flap 2, flying left
					} else if(frame < 7f * 3f) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[10]; // flap 3, flying left
					} else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[11]; // flap 4, flying left
					}
				}
			} else if(lichModel.behaviorState == BehaviorStates.SPELL) {
				// AnimationFrame counts down from 24 here; above 6 the far-arm pose shows, and it
				// alternates with the spell sprite by AnimationFrame mod 8, e.g. 22 gives 6 (spell
				// sprite) and 18 gives 2 (plain far arm).
				if(lichModel.AnimationFrame > 24f - 18f && lichModel.AnimationFrame % 8f > 4f) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[12]; // side far arm, spell
				} else if(lichModel.AnimationFrame > 24f - 18f) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[13]; // side, far arm
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[14]; // side, near arm
				}
			} else if(lichModel.behaviorState == BehaviorStates.CATCHING_SWORD) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[15]; // up
			} else if(lichModel.behaviorState == BehaviorStates.THRUST_OFF) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[16]; // falling, less flat, holding sword
			} else if(lichModel.behaviorState == BehaviorStates.THRUST_ON) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[19]; // plunging
			} else if(lichModel.behaviorState == BehaviorStates.DYING) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[18]; // wizard, getting blown up
			}

			float alpha = 1f;
			float fadeAlpha = 1f;

			// FadeTimer starts at 180 from the "FadeIn" animation; above 120 the boss is fully
			// transparent, then alpha rises linearly to 1 as the timer reaches 0.
			if(lichModel.FadeTimer > 0f) {
				float flash = 0f;
				if(lichModel.FadeTimer <= 120f) {
					flash = 1f - lichModel.FadeTimer / 120f;
				} else {
					flash = 0f;
				}
				alpha = flash;
				// Sprite opacity doubles the ramp and caps at 1, so it is opaque from FadeTimer 60
				// on, e.g. at 90 alpha is 0.25 and opacity 0.5, at 30 alpha is 0.75 and opacity 1.
				fadeAlpha = alpha * 2f;
				if(fadeAlpha > 1f) {
					fadeAlpha = 1f;
				}
			} else if(lichModel.behaviorState == BehaviorStates.DYING) {
				// While dying, alpha climbs from 1 toward 2 over the 480 frames of the death
				// sequence and stays at 1 from frame 480 on; sprite opacity stays 1.
				float flash = 0f;
				if(lichModel.AnimationFrame < 8f * 60f) {
					flash = lichModel.AnimationFrame / (8f * 60f);
				}
				alpha = 1f + flash;
			} else {
				this.forceTint = Color.black;
			}

			spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, fadeAlpha);

			if(lichModel.BlinkingInvulnerableTimer > 0f) { // Doing Hurt Animation, blink on and off
				// Toggles each whole unit of the timer, e.g. 5.3 truncates to 5, which is odd, so
				// the sprite is hidden that frame.
				if((int)lichModel.BlinkingInvulnerableTimer % 2 == 0) {
					spriteRenderer.enabled = true;
				} else {
					spriteRenderer.enabled = false;
				}
			} else {
				spriteRenderer.enabled = true;
			}

			// The unclamped alpha, not fadeAlpha, is what goes to the shading call.
			UpdateShadingAndLighting(null, null, false, false, alpha);
		}

		public override void Undraw() {
			base.Undraw();
		}
	}

	/// <summary>
	/// Refreshed from the player's x in most moving states; it drives the sprite flip, the
	/// projectile directions and the thrust's target sword angle.
	/// </summary>
	public bool facingRight = true;

	/// <summary>
	/// Shared per-state timer: idle and spell count it down, the thrust states count it up for
	/// afterimages, and DYING counts it up to 480.
	/// </summary>
	private float AnimationFrame;
	private Vector2 FlyingDestination;
	/// <summary>
	/// Integer Random.Range excludes the upper bound, so the explosion interval is 9 to 14 frames;
	/// it is re-rolled after each explosion.
	/// </summary>
	private int FramesTilExplosion = UnityEngine.Random.Range(9, 15);
	private float FadeTimer;
	private bool DefenseActive;
	/// <summary>
	/// Each time this runs out, Move resets it to 48 and restores 1 mp, up to maxMp.
	/// </summary>
	private float RegenMagicTimer;
	private float mp = 70;
	private float maxMp = 70;
	/// <summary>
	/// Per-unit rotation applied to the sword while it flies back, computed in StartThrust.
	/// </summary>
	private float swordCatchAngleDelta;
	private Vector2 swordDestination;
	/// <summary>
	/// Guards against casting more than once in a SPELL state; it is cleared when PRE_SPELL hands
	/// over to SPELL.
	/// </summary>
	private bool CastSpell;
	private float SpellDelay;
	/// <summary>
	/// About 0.7071, so (Root2, Root2) is a unit vector at 45 degrees.
	/// </summary>
	public float Root2 = 1f / (float)Math.Sqrt(2);
	private LichSwordModel sword;
	/// <summary>
	/// Shared by all sword substates and reset to 0 on each substate change.
	/// </summary>
	private float SwordAnimationTimer;
	private bool startedMusic = false;

	private BehaviorStates behaviorState;
	private SwordBehaviorStates swordBehaviorState;
	private Spells currentSpell;

	public LichModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		dead = false;
		type = "lich_boss";
		shadowScale = 1f;
		hp = 100f;
		maxHp = 100f;
		infront = true;
	}

	/// <summary>
	/// The dying and invulnerability checks come first, so a blocked hit plays no sound and changes
	/// no state.
	/// </summary>
	public override void Damage(Pow pow) {
		if(this.behaviorState == BehaviorStates.DYING) {
			return;
		}

		if(BlinkingInvulnerableTimer > 0) {
			return;
		}

		PlayDamageSound();
		SoundManager.PlaySound(level.gm.soundManager.mummySound, this.view.audioSource2, 0.6f, 0.7f, 1.6f, 1.8f, true, position);

		// A bounce hit while the boss is lining up a spell sends it dashing to the far side
		// instead of casting.
		if(pow.isBounce && behaviorState == BehaviorStates.PRE_SPELL) {
			StartAvoidBounce();
		}

		hp -= pow.damage * 1.4f;

		// hp is checked after the first subtraction; outside mean mode each hit then costs 1.8x
		// damage, e.g. hp 60 hit for 10 drops to 46, below 50, so it ends at 42.
		bool earnedCowardTrophy = hp < maxHp * 0.5f;
		if(earnedCowardTrophy && !level.gm.gameData.IsMeanMode()) {
			hp -= pow.damage * 0.4f;
		}

		// Set before the death check, so the blink also starts on the killing blow; IsImmuneToHits
		// reads the same timer.
		BlinkingInvulnerableTimer = pow.iframes;
		if(hp <= 0) {
			level.gm.soundManager.StopSong();
			behaviorState = BehaviorStates.DYING;
			// AnimationFrame restarts at 0 because the death sequence counts up from it.
			sword.shown = false;
			AnimationFrame = 0;
			level.view.ShakeCamera(4f, 0.025f);
			// Walks from the end so entries that RemoveMonster takes out do not shift ones still
			// to be visited.
			for(int i = level.monsters.Count - 1; i >= 0; i--) {
				MonsterModel monster = level.monsters[i];
				if(monster.type == "lich_fireball" || monster.type == "lich_crystal") {
					level.RemoveMonster(monster);
				}
			}
		}
	}

	/// <summary>
	/// Mirrors the early returns in Damage.
	/// </summary>
	public override bool IsImmuneToHits(Pow pow) {
		if(behaviorState == BehaviorStates.DYING) {
			return true;
		}
		if(BlinkingInvulnerableTimer > 0) {
			return true;
		}
		return base.IsImmuneToHits(pow);
	}

	public override void Draw() {
		this.view = new LichView(this, position.x, position.y);
	}

	public override bool IsActive() {
		return true;
	}

	public override Rect GetHitbox() {
		// The box is centred on position.x and starts 0.3 above position.y, so its centre is 1.8
		// above position.y; sword targets are measured from that centre.
		Rect hitbox = new Rect(position.x - (BOSS_WIDTH / 2), position.y + (3f / 2f) * (1f / 5f), BOSS_WIDTH, BOSS_HEIGHT);
		return hitbox;
	}

	/// <summary>
	/// Timers run in fixed-step units; the invulnerability and fade timers clamp at 0, while the
	/// mana timer is simply reset to 48 once it reaches 0.
	/// </summary>
	public override void Move(bool blockControls) {
		float deltaTimeRate = (Time.deltaTime / Time.fixedDeltaTime);

		if(BlinkingInvulnerableTimer > 0) {
			BlinkingInvulnerableTimer -= deltaTimeRate;
			if(BlinkingInvulnerableTimer < 0) {
				BlinkingInvulnerableTimer = 0;
			}
		}

		if(FadeTimer > 0) {
			FadeTimer -= deltaTimeRate;
			if(FadeTimer < 0) {
				FadeTimer = 0;
			}
		}

		if(RegenMagicTimer > 0) {
			RegenMagicTimer -= deltaTimeRate;
		}

		if(RegenMagicTimer <= 0) {
			RegenMagicTimer = 48f;
			if(mp < maxMp) {
				mp += 1;
			}
		}

		// Steering runs before FixedUpdateMovement so the velocity chosen this frame is the one
		// used by the movement step.
		CombatMovement(deltaTimeRate);

		FixedUpdateMovement();
	}

	/// <summary>
	/// The first call of the fight starts the music; one roll is compared with cumulative
	/// thresholds, e.g. normal mode gives idle below 0.15, spell below 0.5, thrust below 0.7, else
	/// flying.
	/// </summary>
	private void ChooseNextMove() {
		if(!startedMusic) {
			level.gm.soundManager.StartSong("25-What Goes Up", 0.8f);
			startedMusic = true;
		}
		float chanceToWait = 0.15f;
		float chanceToCastSpell = 0.5f;
		float chanceToSwordStab = 0.7f;
		if(level.gm.gameData.IsMeanMode()) {
			chanceToWait = 0.1f;
			chanceToCastSpell = 0.5f;
			chanceToSwordStab = 0.6f;
		}

		float r = UnityEngine.Random.value;
		// An idle boss never chooses idle again; a roll of 0.1 while idle falls through to
		// StartSpell.
		if(r < chanceToWait && behaviorState != BehaviorStates.IDLE) {
			StartIdle();
		} else if(r < chanceToCastSpell) {
			StartSpell();
		} else if(r < chanceToSwordStab) {
			StartThrust();
		} else {
			StartFlying();
		}
	}

	private void StartIdle() {
		this.swordDestination = GetHitbox().center;
		behaviorState = BehaviorStates.IDLE;
		// Waits 10 to 25 fixed-step units before the next choice.
		AnimationFrame = UnityEngine.Random.Range(10f, 25f);
		velocity = new Vector2(0, 0);
	}

	private void StartFlying() {
		this.swordDestination = GetHitbox().center;
		bool tooClose = true;
		// Retries until the chosen corner lies more than 0.5 from the boss on at least one axis,
		// so it never picks the corner it already hovers at.
		while(tooClose) {
			float r = UnityEngine.Random.Range(0f, 1f);
			if(r < 0.25f) {
				FlyingDestination = new Vector2(0.3f * 11f, -3.5f); // top left
			} else if(r < 0.5f) {
				FlyingDestination = new Vector2(12.8f, -3.5f); // top right
			} else if(r < 0.75f) {
				FlyingDestination = new Vector2(12.8f, -3.5f - 5.5f); // bottom right
			} else {
				FlyingDestination = new Vector2(0.3f * 11f, -3.5f - 5.5f); // bottom left
			}

			if(FlyingDestination.x < position.x - 0.5f || FlyingDestination.x > position.x + 0.5f || FlyingDestination.y < position.y - 0.5f || FlyingDestination.y > position.y + 0.5f) {
				tooClose = false;
			}
		}

		behaviorState = BehaviorStates.FLYING_TO_LOCATION;

	}

	private void StartAvoidBounce() {
		behaviorState = BehaviorStates.AVOID_BOUNCE;
		// Compares against half the level width and flies horizontally to the other side, to x 12
		// from the left half or x 3 from the right.
		if(position.x < level.tiles.tileWidth * level.tiles.tileCols / 2f) {
			FlyingDestination = new Vector2(4f * 3f, position.y);
		} else {
			FlyingDestination = new Vector2(1f * 3f, position.y);
		}
	}

	private void StartSpell() {
		this.swordDestination = GetHitbox().center;

		float castType = UnityEngine.Random.Range(0f, 1f);

		this.currentSpell = Spells.FIREBALL;
		// Crystals are only possible below half hp, with a 75% chance; otherwise the spell is a
		// fireball.
		if(castType < 0.75f && hp < maxHp * 0.5f) {
			this.currentSpell = Spells.CRYSTAL;
		}

		float mpUsed;
		if(currentSpell == Spells.FIREBALL) {
			mpUsed = 1;
		} else if(currentSpell == Spells.CRYSTAL) {
			mpUsed = 3;
		} else if(currentSpell == Spells.DEFENSE) {
			mpUsed = 15;
		} else {
			mpUsed = 6;
		}

		// Without enough mana the boss flies to a corner instead, and no mana is spent.
		if(mp < mpUsed) {
			StartFlying();
			return;
		}

		mp -= mpUsed;
		// Projectile spells first line up the fist with the player in PRE_SPELL; other spells go
		// straight to SPELL with the 24-unit countdown.
		if(currentSpell == Spells.FIREBALL || currentSpell == Spells.CRYSTAL) {
			behaviorState = BehaviorStates.PRE_SPELL;
		} else {
			behaviorState = BehaviorStates.SPELL;
			AnimationFrame = 24f;
			velocity = new Vector2(0f, 0f);
		}

	}

	private void StartThrust() {
		behaviorState = BehaviorStates.CATCHING_SWORD;

		velocity = new Vector2(0f, 0f);

		// Figure out how much change to apply to angle
		float destinationAngle = facingRight ? -70f : +70f;


		// The catch point is 1.5 above the hitbox centre, the same target CATCHING_SWORD steers
		// toward.
		Vector2 swordTargetStart = GetHitbox().center + new Vector2(0f, 1.5f);
		float dist = (swordTargetStart - ((Vector2)sword.position)).magnitude; // distance
		// Spreads the turn over the estimated steps of travel at speed 15, e.g. 6 units away gives
		// 6/15/0.02 = 20 steps, so turning from 180 to -70 is -12.5 per step.
		this.swordCatchAngleDelta = (destinationAngle - sword.angle) / (dist / 15f / 0.02f);

		SoundManager.PlaySound(level.gm.soundManager.sonicBurstPunchSound, sword.view.audioSource2, 0.6f, 0.8f, 1.9f, 2.1f, true, sword.position);
	}

	/// <summary>
	/// Converts a fixed point on the sprite bitmap to world space using the current sprite, so the
	/// result follows the flip and the pose.
	/// </summary>
	private Vector2 GetFistLocation() {
		Vector2 pos = new Vector2(431f, 148f);

		pos = Util.ConvertBitmapPointToWorldPoint(view.spriteRenderer, pos);
		return pos;
	}

	private void CombatMovement(float deltaTimeRate) {
		bool moveSwordNormally = true;
		if(this.behaviorState == BehaviorStates.IDLE) {
			velocity = new Vector2(0, 0);

			facingRight = (level.chris.position.x > position.x) ? true : false;

			AnimationFrame -= deltaTimeRate;
			if(AnimationFrame <= 0) {
				AnimationFrame = 0;
				ChooseNextMove();
			}
		} else if(this.behaviorState == BehaviorStates.FLYING_TO_LOCATION) {
			float flyingSpeed = 7f;
			Vector2 pos = FlyingDestination;
			velocity = (pos - (Vector2)position).normalized * flyingSpeed;
			this.facingRight = (level.chris.position.x > position.x) ? true : false;

			if(Vector2.Distance(pos, position) < 0.2f) {
				ChooseNextMove();
			}
		} else if(this.behaviorState == BehaviorStates.AVOID_BOUNCE) {
			float flyingSpeed = 12f;
			Vector2 pos = FlyingDestination;
			velocity = (pos - (Vector2)position).normalized * flyingSpeed;
			this.facingRight = (level.chris.position.x > position.x) ? true : false;

			if(Vector2.Distance(pos, position) < 0.5f) {
				ChooseNextMove();
			}
		} else if(this.behaviorState == BehaviorStates.PRE_SPELL) {
			// Accelerates vertically by 0.2 per step toward the player's centre, capped at 7
			// either way, and casts once the fist is within 0.5 of it.
			velocity.x = 0;
			Vector2 fistPos = GetFistLocation();
			Rect chrisBox = level.chris.GetHitbox();
			Vector2 chrisFocalPoint = chrisBox.center;
			if(chrisFocalPoint.y > fistPos.y) {
				velocity.y += 0.2f;
			} else {
				velocity.y -= 0.2f;
			}
			if(velocity.y > 7) {
				velocity.y = 7;
			}
			if(velocity.y < -7) {
				velocity.y = -7;
			}

			this.facingRight = (level.chris.position.x > position.x) ? true : false;

			if(fistPos.y > chrisFocalPoint.y - 0.5f && fistPos.y < chrisFocalPoint.y + 0.5f) {
				this.behaviorState = BehaviorStates.SPELL;
				velocity = new Vector2(0, 0);
				AnimationFrame = 24f;

				this.CastSpell = false;
			}
		} else if(this.behaviorState == BehaviorStates.SPELL) {
			AnimationFrame -= deltaTimeRate;

			// The projectile leaves after 12 of the 24 units, and the state ends when the
			// countdown reaches 0.
			if(!this.CastSpell && AnimationFrame < 24f - 12f) {
				Vector2 fistPos = GetFistLocation();
				this.CastSpell = true;
				if(this.currentSpell == Spells.CRYSTAL) {
					SoundManager.PlaySound(level.gm.soundManager.crystalSound, this.view.audioSource, 0.9f, 1f, 0.8f, 1.2f, true, position);
					// Three crystals fan out forward, 45 degrees up and 45 degrees down;
					// CreateCrystal mirrors them when facing left.
					CreateCrystal(fistPos, new Vector2(1, 0), 15);
					CreateCrystal(fistPos, new Vector2(Root2, Root2), 15);
					CreateCrystal(fistPos, new Vector2(Root2, -Root2), 15);
				} else if(this.currentSpell == Spells.FIREBALL) {
					SoundManager.PlaySound(level.gm.soundManager.fireballSound, this.view.audioSource, 0.7f, 0.8f, 0.8f, 1.2f, true, position);
					LichFireballModel p = new LichFireballModel(level, fistPos.x, fistPos.y);
					p.velocity = new Vector2(facingRight ? 15 : -15, 0);

					level.AddMonster(p);
				}
			}

			if(AnimationFrame <= 0) {
				ChooseNextMove();
			}
		} else if(this.behaviorState == BehaviorStates.CATCHING_SWORD) {
			// The sword is steered at speed 15 toward the catch point; within 0.3 it is hidden and
			// the boss starts diving at speed 20.
			Vector2 swordTarget = GetHitbox().center + new Vector2(0f, 1.5f);
			Vector2 swordTargetDelta = swordTarget - ((Vector2)sword.position);

			this.sword.velocity = swordTargetDelta.normalized * 15f;
			this.sword.angle += this.swordCatchAngleDelta * deltaTimeRate;

			if(swordTargetDelta.magnitude < 0.3f) {
				sword.shown = false;
				behaviorState = BehaviorStates.THRUST_OFF;
				SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource2, 0.8f, 0.8f, 0.7f, 0.8f, true, position);
				velocity = new Vector2(0, -20f);
			}
			moveSwordNormally = false;
		} else if(this.behaviorState == BehaviorStates.THRUST_OFF) {
			velocity = new Vector2(0, -20f);

			// Once far below the arena, the boss reappears at y 1 above the player's x;
			// prePosition is moved too, so the jump is not treated as movement between the two
			// positions.
			if(position.y < -15) {
				position.y = 1f;
				position.x = level.chris.position.x;
				prePosition = position;
				behaviorState = BehaviorStates.THRUST_ON;
				SoundManager.PlaySound(level.gm.soundManager.sonicBurstPunchSound, view.audioSource2, 0.8f, 0.8f, 0.4f, 0.5f, true, position);
			}
			moveSwordNormally = false;

			AnimationFrame += deltaTimeRate;
			if(AnimationFrame % 4 == 1) {
				LeaveShadow();
			}
		} else if(this.behaviorState == BehaviorStates.THRUST_ON) {
			// Below y -5 the dive brakes by 1.2 per step, e.g. from -20 it takes 17 steps to reach
			// 0.4, and then the sword reappears at the boss pointing at 180 before idling.
			if(position.y < -5) { // Spawn sword down there
				velocity.y += 1.2f;

				if(velocity.y >= 0) { // rising again
					sword.position = GetHitbox().center;
					sword.prePosition = sword.position;
					sword.angle = 180f;
					sword.shown = true;
					StartIdle();
				}
			} else { // Waiting to spawn sword
				velocity = new Vector2(0, -20f);
			}
			moveSwordNormally = false;

			AnimationFrame += deltaTimeRate;
			if(AnimationFrame % 4 == 1) {
				LeaveShadow();
			}
		} else if(this.behaviorState == BehaviorStates.DYING) {
			moveSwordNormally = false;
			// Counts one per call rather than by deltaTimeRate; an explosion fires whenever the
			// truncated frame is a multiple of the current interval, up to frame 480.
			AnimationFrame++;

			if((int)AnimationFrame % FramesTilExplosion == 0 && AnimationFrame <= 60f * 8f) {
				CreateExplosion();
			}
			velocity = new Vector2(0f, 0f);

			if(AnimationFrame >= 60f * 8f) {
				level.StartVictoryScript();
			}
		}

		// The sword moves on its own only in states that do not steer it and while it is shown; at
		// or below a quarter of max hp it switches to the faster phase 2. Otherwise its substate
		// resets so it next starts spinning.
		if(moveSwordNormally && sword != null && sword.shown) {
			if(hp > this.maxHp * 0.25f) {
				MoveSwordPhase1(deltaTimeRate);
			} else {
				MoveSwordPhase2(deltaTimeRate);
			}
		} else {
			SwordAnimationTimer = 0;
			swordBehaviorState = SwordBehaviorStates.SPINNING;
		}
	}

	private void MoveSwordPhase1(float deltaTimeRate) {
		if(this.swordBehaviorState == SwordBehaviorStates.PAUSING) {
			this.sword.velocity = new Vector2(0f, 0f);
			SwordAnimationTimer += deltaTimeRate;
			if(SwordAnimationTimer > 60f * 0.25f) {
				SwordAnimationTimer = 0;
				swordBehaviorState = SwordBehaviorStates.SPINNING;
			}
		} else if(this.swordBehaviorState == SwordBehaviorStates.SPINNING) {
			// Spins 17 degrees per unit, wrapped back below 360.
			sword.angle += deltaTimeRate * 17f;
			if(sword.angle > 360f) {
				sword.angle -= 360f;
			}
			sword.velocity = new Vector2(0f, 0f);

			if(!sword.view.audioSource2.isPlaying) {
				SoundManager.PlaySound(level.gm.soundManager.swordSound, sword.view.audioSource2, 0.8f, 0.8f, 1.9f, 2.1f, true, sword.position);
			}

			bool shoot = false;
			Vector2 chrisCenter = level.chris.GetHitbox().center;

			// The goal is in degrees from -180 to 180 while the sword heading, angle + 90, can
			// reach 450, so the ±360 terms catch wrap-around, e.g. angle 300 gives 390, which
			// matches a goal of 30 plus 360.
			double goalAngle = (Math.Atan2((double)(chrisCenter.y - sword.position.y), (double)(chrisCenter.x - sword.position.x)) / Math.PI) * 180f;
			float currentAngle = sword.angle + 90f;
			if(Math.Abs(goalAngle - currentAngle) < 4 || Math.Abs(goalAngle - 360 - currentAngle) < 4 || Math.Abs(goalAngle + 360 - currentAngle) < 4) {
				shoot = true;
			}
			SwordAnimationTimer += deltaTimeRate;
			// It must spin more than 16 units and point within 4 degrees of the player before the
			// 6-unit wind-up.
			if(SwordAnimationTimer > 16f && shoot) {
				SwordAnimationTimer = 0;
				swordBehaviorState = SwordBehaviorStates.PRE_SHOOTING;
				this.velocity = new Vector2(0f, 0f);
			}
		} else if(this.swordBehaviorState == SwordBehaviorStates.PRE_SHOOTING) {
			SwordAnimationTimer += deltaTimeRate;
			this.velocity = new Vector2(0f, 0f);
			if(SwordAnimationTimer > 6f) {
				SwordAnimationTimer = 0;
				swordBehaviorState = SwordBehaviorStates.SHOOTING;
				float shootAngle = sword.angle + 90f;
				float shootAngleInRadians = shootAngle * (float)(Math.PI / 180.0);
				// Launches at speed 15 along the same heading, angle + 90 from the +x axis, that
				// the aim test used.
				sword.velocity = new Vector2((float)Math.Cos(shootAngleInRadians), (float)Math.Sin(shootAngleInRadians)) * 15f;
				SoundManager.PlaySound(level.gm.soundManager.sonicBurstPunchSound, sword.view.audioSource2, 0.6f, 0.8f, 1.9f, 2.1f, true, sword.position);
			}
		} else if(this.swordBehaviorState == SwordBehaviorStates.SHOOTING) {
			// Only the wall it is heading toward ends the shot: x below 1.5 or above 14.6, y above
			// -1.5 or below -8; then it rests for 15 units.
			if((this.sword.velocity.x < 0 && this.sword.position.x < 1.5f) || (this.sword.velocity.x > 0 && this.sword.position.x > 14.6f) || (this.sword.velocity.y > 0 && this.sword.position.y > -1.5f) || (this.sword.velocity.y < 0 && this.sword.position.y < -8f)) {
				swordBehaviorState = SwordBehaviorStates.PAUSING;
				SwordAnimationTimer = 0;
				this.velocity = new Vector2(0f, 0f);
			}
		}
	}

	/// <summary>
	/// Phase 2 widens aim to 6 degrees, needs only 3 units of spin, has no wind-up and pauses 3
	/// units; PRE_SHOOTING is handled like SPINNING in case the switch to phase 2 happens mid
	/// wind-up.
	/// </summary>
	private void MoveSwordPhase2(float deltaTimeRate) {
		sword.isPurple = true;
		if(this.swordBehaviorState == SwordBehaviorStates.PAUSING) {
			this.sword.velocity = new Vector2(0f, 0f);
			SwordAnimationTimer += deltaTimeRate;
			if(SwordAnimationTimer > 60f * 0.05f) {
				SwordAnimationTimer = 0;
				swordBehaviorState = SwordBehaviorStates.SPINNING;
			}
		} else if(this.swordBehaviorState == SwordBehaviorStates.SPINNING || this.swordBehaviorState == SwordBehaviorStates.PRE_SHOOTING) {
			sword.angle += deltaTimeRate * 17f;
			if(sword.angle > 360f) {
				sword.angle -= 360f;
			}
			sword.velocity = new Vector2(0f, 0f);

			if(!sword.view.audioSource2.isPlaying) {
				SoundManager.PlaySound(level.gm.soundManager.swordSound, sword.view.audioSource2, 0.8f, 0.8f, 1.9f, 2.1f, true, sword.position);
			}

			bool shoot = false;
			Vector2 chrisCenter = level.chris.GetHitbox().center;

			double goalAngle = (Math.Atan2((double)(chrisCenter.y - sword.position.y), (double)(chrisCenter.x - sword.position.x)) / Math.PI) * 180f;
			float currentAngle = sword.angle + 90f;
			if(Math.Abs(goalAngle - currentAngle) < 6 || Math.Abs(goalAngle - 360 - currentAngle) < 6 || Math.Abs(goalAngle + 360 - currentAngle) < 6) {
				shoot = true;
			}
			SwordAnimationTimer += deltaTimeRate;
			if(SwordAnimationTimer > 60f * 0.05f && shoot) {
				SwordAnimationTimer = 0;
				swordBehaviorState = SwordBehaviorStates.SHOOTING;
				float shootAngle = sword.angle + 90f;
				float shootAngleInRadians = shootAngle * (float)(Math.PI / 180.0);
				sword.velocity = new Vector2((float)Math.Cos(shootAngleInRadians), (float)Math.Sin(shootAngleInRadians)) * 15f;
				SoundManager.PlaySound(level.gm.soundManager.sonicBurstPunchSound, sword.view.audioSource2, 0.6f, 0.8f, 1.9f, 2.1f, true, sword.position);
			}
		} else if(this.swordBehaviorState == SwordBehaviorStates.SHOOTING) {
			if((this.sword.velocity.x < 0 && this.sword.position.x < 1.5f) || (this.sword.velocity.x > 0 && this.sword.position.x > 14.6f) || (this.sword.velocity.y > 0 && this.sword.position.y > -1.5f) || (this.sword.velocity.y < 0 && this.sword.position.y < -8f)) {
				swordBehaviorState = SwordBehaviorStates.PAUSING;
				SwordAnimationTimer = 0;
				this.velocity = new Vector2(0f, 0f);
			}
		}
	}

	/// <summary>
	/// direction is a copied struct, so flipping its x does not touch the caller's vector; with a
	/// unit vector, speed becomes the crystal's speed.
	/// </summary>
	private void CreateCrystal(Vector2 location, Vector2 direction, float speed) {
		LichCrystalModel c = new LichCrystalModel(level, location.x, location.y);

		if(!facingRight) {
			direction.x *= -1;
		}

		c.velocity.x = direction.x * speed;
		c.velocity.y = direction.y * speed;

		level.AddMonster(c);
	}

	private void CreateExplosion() {
		FramesTilExplosion = UnityEngine.Random.Range(9, 15);

		// Places the blast within 0.9 either side and 0 to 3 above the boss position, about the
		// span of its hitbox.
		ParticleModel p = new ParticleModel("Explosion", level, position.x + (UnityEngine.Random.Range(-0.9f, 0.9f)), position.y + (UnityEngine.Random.Range(0f, 3f)));
		p.velocity.x = 0;
		p.velocity.y = 0;
		p.ay = 0;
		p.timeToLive = 16;
		p.fadeOut = true;
		p.inFront = true;
		level.AddParticle(p);
		level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.fireballLandBigSound, 0.9f, 1f, 0.8f, 1.2f);
		Util.Rumble(0.5f, 1f);
	}

	/// <summary>
	/// Afterimage of the current sprite, tinted red at 0.3 alpha, drifting at 60% of the boss
	/// velocity for 15 to 25 units.
	/// </summary>
	private void LeaveShadow() {
		ParticleModel p = new ParticleModel("LichShadow", level, position.x, position.y);
		p.velocity = velocity * 0.6f;
		p.spriteOverride = view.spriteRenderer.sprite;
		p.checkCollisions = false;
		p.ay = 0;
		p.timeToLive = 20 + UnityEngine.Random.Range(-5f, 5f);
		p.fadeOut = true;
		p.forceLeft = facingRight;
		p.forceRight = !facingRight;
		p.tint = new Color(1f, 0f, 0f);
		p.alpha = 0.3f;


		level.AddParticle(p);
	}

	public override void OnDamageChris() {

	}

	public override bool CanHurtChris() {
		return behaviorState != BehaviorStates.DYING;
	}

	/// <summary>
	/// Entry points for scripted sequences; "Fight" creates the sword at a fixed spot and starts
	/// with a thrust, which needs that sword, and "FadeIn" starts the 180-unit fade the view reads.
	/// </summary>
	public override void PlayAnimation(string animationName) {
		if(animationName == "Idle") {
			behaviorState = BehaviorStates.IDLE;
		} else if(animationName == "Fight") {
			sword = new LichSwordModel(level, 8.610151f, -7.895719f);
			sword.angle = 180f;
			level.AddMonster(sword);
			StartThrust();
		} else if(animationName == "FadeIn") {
			behaviorState = BehaviorStates.NOT_FIGHTING;
			FadeTimer = 60f * 3f;
		}
	}

	public override void Deactivate() {
		
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}

	public override int GetBossPortraitIndex() {
		return 13;
	}

	public override float GetDamageToChrisLevel() {
		return 1.5f;
	}

	public override bool CanBeLightninged() {
		return behaviorState != BehaviorStates.DYING;
	}
}
