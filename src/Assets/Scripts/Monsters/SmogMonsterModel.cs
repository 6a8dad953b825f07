/*
 * Drives an enemy through two encounters: a freeway chase, where it hops between fixed stops and
 * fires smog balls, and an arena fight whose three phases switch on remaining hp. Move runs once
 * per update: it applies a hover bob, dispatches on the private behaviorState, and then calls the
 * base movement. Scripted cues arrive through PlayAnimation as strings and set that state. Each
 * combat state has a CombatStart method that sets its timers and targets and a CombatMove method
 * that advances it and calls the next start, with CombatChooseNextAttack picking the branch. The
 * nested view reads the model's state, timers and facing every frame to choose sprites for three
 * stacked renderers, and Draw must build that view before Move runs, because Move casts it and
 * reads its frame.
 */
using UnityEngine;
using System;
using System.Linq;

public class SmogMonsterModel : MonsterModel {
	/// <summary>
	/// Width of the standard hitbox; GetHitbox centres it on position, so it spans x - 0.9 to x +
	/// 0.9.
	/// </summary>
	public const float SMOG_MONSTER_WIDTH = 1.8f;
	public const float SMOG_MONSTER_HEIGHT = 2f;
	/// <summary>
	/// Stops visited in order during the normal-mode freeway chase. currentFreewayChasePosition
	/// indexes this array, and reaching its length switches to fleeing.
	/// </summary>
	private UnityEngine.Vector2[] freewayChasePositions = new UnityEngine.Vector2[2] {
		new UnityEngine.Vector2(50f, -6.45f),
		new UnityEngine.Vector2(86.25f, -6.4f)
	};
	/// <summary>
	/// Mean-mode stops: the same first two plus a third, so in mean mode the chase takes one more
	/// defeat before the monster flees.
	/// </summary>
	private UnityEngine.Vector2[] meanModeFreewayChasePositions = new UnityEngine.Vector2[3] {
		new UnityEngine.Vector2(50f, -6.45f),
		new UnityEngine.Vector2(86.25f, -6.4f),
		new UnityEngine.Vector2(129.1632f, -7.133106f)
	};
	public bool facingRight = false;
	/// <summary>
	/// 1.4 and 15 match the x targets of CombatStartPreparingToSeparate and the track in
	/// CombatMoveCrossingInPieces, which runs x from 1.4 to 1.4 + 13.6 = 15.
	/// </summary>
	public const float LEFT_CROSS = 1.4f;
	public const float RIGHT_CROSS = 15f;
	/// <summary>
	/// Current state from the enum below. Move, GetHitbox, CanHurtChris, Damage and the view all
	/// branch on it.
	/// </summary>
	private SmogMonsterModel.BehaviorStates behaviorState;
	/// <summary>
	/// Latch that limits BlowCigarPuff to one puff per pass of the view frame through the 7 to 14
	/// window.
	/// </summary>
	private bool blewSmoke = false;
	/// <summary>
	/// Counted in seconds, not fixed ticks, and wraps every 4; it feeds the sine hover in Move.
	/// </summary>
	private float hoverFrame = 0f;
	private int currentFreewayChasePosition = 0;
	/// <summary>
	/// Counts down in fixed ticks. A shot fires once it drops to a threshold, and the view picks
	/// windup sprites from its value.
	/// </summary>
	private float ShootSmogBallTimer = 0f;
	private bool FiredSmogBall = false;
	/// <summary>
	/// Freeway-only pause before shooting starts at a stop. It counts down only while the monster
	/// is inside the camera.
	/// </summary>
	private float FreewayShootDelayTimer = 0f;
	public bool isCombat = false;
	public bool victory = false;
	/// <summary>
	/// 1 until hp drops below 70% of maxHp, 2 while the spider spin runs, and 3 once hp falls below
	/// 42% of maxHp.
	/// </summary>
	public int combatPhase = 1;
	/// <summary>
	/// Tick counter shared by posing, exploding, spinning, separating, crossing and reconstituting.
	/// Each start method resets or presets it before its state reads it.
	/// </summary>
	public float AnimationTimer;
	public UnityEngine.Vector2 currentCrossToPosition;
	public int SmogBallCount = 0;
	/// <summary>
	/// Tendril smogballs registered with the level. Slots 0 to 4 reach toward wallPoint1 and slots
	/// 5 to 9 toward wallPoint2; slot i and slot i + 5 get the same distPercentage.
	/// </summary>
	public SmogballModel[] SmogTendrils = new SmogballModel[20];
	/// <summary>
	/// Marks which of the five tendril columns (indices 0 to 4) have already slid across during
	/// CROSSING_IN_PIECES.
	/// </summary>
	public bool[] HasTendrilCrossed = new bool[10];
	/// <summary>
	/// -1 means no column is moving yet, 0 to 4 names the column now sliding (its partner is at
	/// index + 5), and -2 means the body itself is crossing.
	/// </summary>
	public int currentCrossingTendril = -1;
	public UnityEngine.Vector2 wallPoint1;
	public UnityEngine.Vector2 wallPoint2;
	/// <summary>
	/// Edge that wallPoint1 travels along during the spin: 1 is the top (y = -1) moving left, 2 the
	/// left wall (x = 1.15) moving down, 3 the bottom (y = -10) moving right, 4 the right wall (x =
	/// 14.95) moving up. wallPoint2 moves the opposite way.
	/// </summary>
	public int wallPoint1IsOn;
	/// <summary>
	/// Counts consecutive repeats of the same phase 1 move; once it reaches 2, the next choice is
	/// forced to the other move.
	/// </summary>
	public int sameMoveCount = 0;
	public bool createdTendrils;
	public bool removeTendrils;
	public bool onGround;
	public const int SPIDER_BALL_COUNT = 5;
	
	/// <summary>
	/// Starts with 60 hp, or 80 in mean mode. These totals set the phase thresholds, for example 60
	/// * 0.7 = 42 and 60 * 0.42 = 25.2.
	/// </summary>
	public SmogMonsterModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		this.dead = false;
		this.type = "smog_monster";
		this.shadowScale = 1f;
		this.hp = 60f;
		this.maxHp = 60f;
		// Mean mode raises maxHp as well as hp, so the percentage thresholds scale with it.
		if (level.gm.gameData.IsMeanMode()) {
			this.hp = 80f;
			this.maxHp = 80f;
		}
		this.infront = true;
	}
	
	/// <summary>
	/// Hits are ignored while blinking. During freeway shooting, a hit counts only when the monster
	/// is strictly inside the camera, and dropping to zero sends it on to the next stop with hp
	/// refilled rather than killing it. In combat every hit deals double damage, and reaching zero
	/// clamps hp there.
	/// </summary>
	public override void Damage(Pow pow) {
		if (this.BlinkingInvulnerableTimer > 0f) {
			return;
		}
		if (this.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_SHOOTING) {
			if (!this.level.IsInCameraStrict(this, 1f)) {
				return;
			}
			this.PlayDamageSound();
			this.hp -= pow.damage;
			this.BlinkingInvulnerableTimer = pow.iframes;
			if (this.hp <= 0f) {
				this.FlyToNextFreewayChasePosition();
			}
		}
		if (this.isCombat) {
			this.PlayDamageSound();
			this.hp -= pow.damage * 2f;
			this.BlinkingInvulnerableTimer = pow.iframes;
			// With maxHp 60 this fires once hp is below 42, or below 56 with 80 in mean mode. It
			// starts a level script and sends the monster to the arena centre, where the chooser
			// turns phase 2 into the explosion.
			if (this.combatPhase == 1 && this.hp < this.maxHp * 0.7f) {
				this.combatPhase = 2;
				this.level.StartCustomScript1();
				this.CombatStartMoveToCenter();
			}
			if (this.hp <= 0f) {
				this.hp = 0f;
				// The victory flag makes StartVictoryScript fire once, even though later hits keep
				// landing at zero hp.
				if (!this.victory) {
					this.level.StartVictoryScript();
				}
				this.victory = true;
			}
		}
	}
	
	/// <summary>
	/// While blinking, every hit bounces off; otherwise the base rule decides.
	/// </summary>
	public override bool IsImmuneToHits(Pow pow) {
		if (this.BlinkingInvulnerableTimer > 0f) {
			return true;
		}
		return base.IsImmuneToHits(pow);
	}
	
	/// <summary>
	/// Builds a fresh SmogMonsterView at the current position and stores it as view. Move and
	/// BlowCigarPuff both read this view, so it has to exist before they run.
	/// </summary>
	public override void Draw() {
		this.view = new SmogMonsterModel.SmogMonsterView(this, this.position.x, this.position.y);
	}
	
	public override bool IsActive() {
		return true;
	}
	
	/// <summary>
	/// Spinning and crossing use a smaller box, 1.3 wide and 0.8 tall, running from y - 0.2 to y +
	/// 0.6. Otherwise the box is 1.8 by 2 centred on position; at (8, -5) it spans x 7.1 to 8.9 and
	/// y -6 to -4.
	/// </summary>
	public override UnityEngine.Rect GetHitbox() {
		if (this.behaviorState == SmogMonsterModel.BehaviorStates.SPIDER_SPINNING || this.behaviorState == SmogMonsterModel.BehaviorStates.CROSSING_IN_PIECES) {
			return new UnityEngine.Rect(this.position.x - 0.65f, this.position.y - 0.2f, 1.3f, 0.8f);
		}
		UnityEngine.Rect result = new UnityEngine.Rect(this.position.x - 0.9f, this.position.y - 1f, SmogMonsterModel.SMOG_MONSTER_WIDTH, 2f);
		return result;
	}
	
	public override void Move(bool blockControls) {
		// Frame time expressed in fixed-step ticks. A 0.01 s frame against a 0.02 s fixed step
		// gives 0.5, so every tick-based timer here runs at the same speed at any frame rate.
		float deltaTimeRate = UnityEngine.Time.deltaTime / UnityEngine.Time.fixedDeltaTime;
		if (this.BlinkingInvulnerableTimer > 0f) {
			this.BlinkingInvulnerableTimer -= deltaTimeRate;
			if (this.BlinkingInvulnerableTimer < 0f) {
				this.BlinkingInvulnerableTimer = 0f;
			}
		}
		// If chris is not alive, the monster drops its current action and poses. POSING is
		// excluded so the pose timer is not reset every frame, and the two states with active
		// tendril smogballs are excluded too.
		if (this.level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE && this.behaviorState != SmogMonsterModel.BehaviorStates.POSING && this.behaviorState != SmogMonsterModel.BehaviorStates.SPIDER_SPINNING && this.behaviorState != SmogMonsterModel.BehaviorStates.CROSSING_IN_PIECES) {
			this.AnimationTimer = 0f;
			this.behaviorState = SmogMonsterModel.BehaviorStates.POSING;
		}
		// Hover bob, skipped while a pudding so that gravity alone moves it. The offset is added
		// each frame rather than set, so y drifts along a sine with a 4-second period in
		// hoverFrame, moving at most 1/144 per frame.
		if (this.behaviorState != SmogMonsterModel.BehaviorStates.PUDDING) {
			this.hoverFrame += UnityEngine.Time.deltaTime;
			if (this.hoverFrame > 4f) {
				this.hoverFrame -= 4f;
			}
			float hoverOffset = (float)Math.Sin((double)(this.hoverFrame / 2f * Mathf.PI)) / 144f;
			this.position.y = this.position.y + hoverOffset;
		}
		if (this.behaviorState == SmogMonsterModel.BehaviorStates.IDLE) {
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLYING) {
			this.facingRight = true;
			Vector2 chaseTarget;
			if (this.level.gm.gameData.IsMeanMode()) {
				chaseTarget = this.meanModeFreewayChasePositions[this.currentFreewayChasePosition];
			} else {
				chaseTarget = this.freewayChasePositions[this.currentFreewayChasePosition];
			}
			// Velocity is recomputed toward the target on every update, so the approach corrects
			// itself despite the hover drift.
			this.velocity = (chaseTarget - (UnityEngine.Vector2)this.position).normalized * 7f;
			if (UnityEngine.Vector2.Distance(chaseTarget, this.position) < 0.2f) {
				this.behaviorState = SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_SHOOTING;
				this.ShootSmogBallTimer = 50f;
				this.FiredSmogBall = false;
			}
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_SHOOTING) {
			this.velocity = new UnityEngine.Vector2(0f, 0f);
			this.facingRight = false;
			// If chris gets past the monster on the x axis, that counts like a defeat and moves it
			// on to the next stop.
			if (this.level.chris.position.x > this.position.x) {
				this.FlyToNextFreewayChasePosition();
			} else if (this.FreewayShootDelayTimer > 0f) {
				if (this.level.IsInCamera(this, 0f)) {
					this.FreewayShootDelayTimer -= deltaTimeRate;
				}
			} else {
				// Fires once when the timer reaches 40 and resets it to 42 at 0. So the first shot
				// comes 10 ticks after the pause, and each later shot 2 ticks after a reset, every
				// 42 ticks.
				this.ShootSmogBallTimer -= deltaTimeRate;
				if (this.ShootSmogBallTimer <= 40f && !this.FiredSmogBall) {
					this.FiredSmogBall = true;
					// An off-camera shot is skipped but still marked as fired, so the cycle keeps
					// its timing.
					if (this.level.IsInCamera(this, 0f)) {
						SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound, this.view.audioSource2, 0.8f, 0.8f, 0.68f, 0.72f, true, this.position);
						SmogballModel smogball = new SmogballModel(this.level, this.position.x - 0.5f, this.position.y - 0.8f);
						// Launched from 0.5 left of and 0.8 below the body, aimed at the centre of
						// chris's hitbox at speed 10.
						smogball.velocity = (this.level.chris.GetHitbox(false).center - (UnityEngine.Vector2)smogball.position).normalized * 10f;
						smogball.startScale = 0.5f;
						this.level.AddMonster(smogball);
					}
				}
				if (this.ShootSmogBallTimer <= 0f) {
					// Resetting to 42 instead of 50 makes later cycles 8 ticks shorter than the
					// first.
					this.ShootSmogBallTimer = 42f;
					this.FiredSmogBall = false;
				}
			}
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLEEING) {
			// Once every stop is used up, the monster leaves to the right with a slight upward
			// drift.
			this.facingRight = true;
			this.velocity = new UnityEngine.Vector2(7f, 0.1f);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.POSING) {
			// Counts up so the view can run its 104-tick pose choreography; facing follows chris.
			this.AnimationTimer += deltaTimeRate;
			this.velocity = new UnityEngine.Vector2(0f, 0f);
			this.facingRight = (this.level.chris.position.x > this.position.x);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.PUDDING) {
			// Falls under gravity of 0.75 per tick, capped at -14, until onGround latches. After
			// that it is never cleared in this class, so gravity stops applying.
			this.AnimationTimer += deltaTimeRate;
			this.velocity.x = 0f;
			if (!this.onGround) {
				this.velocity.y = this.velocity.y - 1f * deltaTimeRate * 0.75f;
				if (this.velocity.y < -14f) {
					this.velocity.y = -14f;
				}
			}
			// Probes a point 1.15 below the centre, just under the bottom of the 2-tall body.
			UnityEngine.Vector2 top = new UnityEngine.Vector2(this.position.x, this.position.y - 1f - 0.15f);
			if (this.level.tiles.getObstacle(top.x, top.y, false, true, true)) {
				// Bounces by reversing 30% of the downward speed and settles once the rebound is
				// under 0.5. Landing at -10 rebounds to 3, while landing at -1.5 rebounds to 0.45
				// and settles.
				if (this.velocity.y < 0f) {
					SoundManager.PlaySound(this.level.gm.soundManager.metalClinkSound, this.view.audioSource, 0.2f, 0.3f, 0.9f, 1.1f, true, this.position);
					this.velocity.y *= -0.3f;
					if (Math.Abs(this.velocity.y) < 0.5f) {
						this.velocity.y = 0f;
						this.onGround = true;
					}
				}
			}
			this.facingRight = (this.level.chris.position.x > this.position.x);
		} else {
			// Every other state is a combat state, handled by CombatMovement.
			this.CombatMovement(deltaTimeRate);
		}
		base.FixedUpdateMovement();
		// This cast requires that Draw has already built a SmogMonsterView.
		SmogMonsterModel.SmogMonsterView smogMonsterView = (SmogMonsterModel.SmogMonsterView)this.view;
		// Puffs once each time the view frame enters the 7 to 14 window in the idle, crossing or
		// fleeing loops. Leaving the window, or those states, rearms the latch.
		if (smogMonsterView.frame >= 7f && smogMonsterView.frame < 14f && ((this.behaviorState == SmogMonsterModel.BehaviorStates.IDLE || this.behaviorState == SmogMonsterModel.BehaviorStates.CROSS_TO_POSITION) || this.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLEEING)) {
			if (!this.blewSmoke) {
				this.BlowCigarPuff();
				this.blewSmoke = true;
			}
		} else {
			this.blewSmoke = false;
		}
	}
	
	/// <summary>
	/// Called when freeway hp hits zero or chris gets past. Sets a 32-tick on-screen pause, refills
	/// hp to 3 (6 in mean mode) and heads for the next stop. When the index reaches the length of
	/// the current mode's array, the monster flees instead. In normal mode, going from index 0 to 1
	/// flies to (86.25, -6.4); the next call makes it 2, equal to the length, so it flees.
	/// </summary>
	private void FlyToNextFreewayChasePosition() {
		this.FreewayShootDelayTimer = 32f;
		this.hp = 3f;
		if (this.level.gm.gameData.IsMeanMode()) {
			this.hp = 6f;
		}
		this.behaviorState = SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLYING;
		this.currentFreewayChasePosition++;
		// && binds tighter than ||, so this reads as: normal mode and past both normal stops, or
		// mean mode and past all three mean-mode stops.
		if (!this.level.gm.gameData.IsMeanMode() && this.currentFreewayChasePosition >= System.Linq.Enumerable.Count<Vector2>(this.freewayChasePositions) || this.level.gm.gameData.IsMeanMode() && this.currentFreewayChasePosition >= System.Linq.Enumerable.Count<Vector2>(this.meanModeFreewayChasePositions)) {
			this.behaviorState = SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLEEING;
		}
	}
	
	/// <summary>
	/// Spawns a translucent puff at the drawn position of the body, 0.4 toward the facing side and
	/// 0.88 up. The puff moves with the monster's velocity and fades over 32 to 36 ticks, with no
	/// gravity and no collisions.
	/// </summary>
	private void BlowCigarPuff() {
		string type = "Cigar Puff";
		float puffX = this.view.monsterPrefab.transform.position.x;
		if (this.facingRight) {
			puffX += 0.4f;
		} else {
			puffX -= 0.4f;
		}
		float puffY = this.view.monsterPrefab.transform.position.y + 0.88f;
		ParticleModel particleModel = new ParticleModel(type, this.level, puffX, puffY);
		particleModel.checkCollisions = false;
		particleModel.velocity.x = this.velocity.x;
		particleModel.velocity.y = this.velocity.y;
		particleModel.ay = 0f;
		particleModel.alpha = 0.5f;
		particleModel.timeToLive = UnityEngine.Random.Range(32f, 36f);
		particleModel.fadeOut = true;
		this.level.AddParticle(particleModel);
	}
	
	public override void OnDamageChris() {
	}
	
	/// <summary>
	/// Contact damage applies in the two active freeway states, and in every state once isCombat is
	/// set.
	/// </summary>
	public override bool CanHurtChris() {
		if (this.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLYING || this.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_SHOOTING) {
			return true;
		}
		return this.isCombat;
	}
	
	/// <summary>
	/// Entry point for scripted cues; each recognised name sets the state and the timers it needs,
	/// and unknown names are ignored. "StartFreewayChase" restarts at stop 0 with 3 hp (6 in mean
	/// mode) and a 32-tick pause, and "Pose" and "Turn into Pudding" restart AnimationTimer for the
	/// view.
	/// </summary>
	public override void PlayAnimation(string animationName) {
		if (animationName == "Idle") {
			this.behaviorState = SmogMonsterModel.BehaviorStates.IDLE;
			this.velocity = new UnityEngine.Vector2(0f, 0f);
			return;
		}
		if (animationName == "Turn Left") {
			this.facingRight = false;
			return;
		}
		if (animationName == "Turn Right") {
			this.facingRight = true;
			return;
		}
		if (animationName == "StartFreewayChase") {
			this.hp = 3f;
			if (this.level.gm.gameData.IsMeanMode()) {
				this.hp = 6f;
			}
			this.behaviorState = SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLYING;
			this.currentFreewayChasePosition = 0;
			this.FreewayShootDelayTimer = 32f;
			return;
		}
		if (animationName == "Pose") {
			this.behaviorState = SmogMonsterModel.BehaviorStates.POSING;
			this.AnimationTimer = 0f;
			return;
		}
		if (animationName == "Fight") {
			this.isCombat = true;
			// Combat opens with a cross without going through the chooser, so the first choice
			// sees CROSS_TO_POSITION as the previous move and a count of 0.
			this.CombatStartCrossToPosition();
			return;
		}
		if (animationName == "Turn into Pudding") {
			this.behaviorState = SmogMonsterModel.BehaviorStates.PUDDING;
			this.AnimationTimer = 0f;
			return;
		}
	}
	
	public override void Deactivate() {
	}
	
	public override MonsterModel.Sharpness GetSharpness() {
		return MonsterModel.Sharpness.BLUNT;
	}
	
	public override int GetBossPortraitIndex() {
		return 5;
	}
	
	/// <summary>
	/// Routes each combat state to its CombatMove method; non-combat states are handled in Move
	/// before this is reached.
	/// </summary>
	private void CombatMovement(float deltaTimeRate) {
		if (this.behaviorState == SmogMonsterModel.BehaviorStates.CROSS_TO_POSITION) {
			this.CombatMoveCrossToPosition(deltaTimeRate);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.SHOOTING) {
			this.CombatMoveShooting(deltaTimeRate);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.EXPLODING) {
			this.CombatMoveExploding(deltaTimeRate);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.SPIDER_SPINNING) {
			this.CombatMoveSpiderSpin(deltaTimeRate);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.UNEXPLODING) {
			this.CombatMoveUnexploding(deltaTimeRate);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.PREPARING_TO_SEPARATE) {
			this.CombatMovePreparingToSeparate(deltaTimeRate);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.SEPARATING) {
			this.CombatMoveSeparating(deltaTimeRate);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.CROSSING_IN_PIECES) {
			this.CombatMoveCrossingInPieces(deltaTimeRate);
		} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.RECONSTITUTING) {
			this.CombatMoveReconstituting(deltaTimeRate);
		}
	}
	
	/// <summary>
	/// Picks the next move when one finishes. Phase 1 chooses crossing or shooting at random, but
	/// sameMoveCount climbs 0, 1, 2 on repeats, and at 2 the other move is forced and the count
	/// resets, so the same move runs at most three times in a row. Phase 2 always explodes. Phase 3
	/// crosses after unexploding, shooting or reconstituting, and after a cross it either shoots or
	/// prepares to separate, at 50% each.
	/// </summary>
	private void CombatChooseNextAttack() {
		if (this.combatPhase == 1) {
			// Saved before a start call changes behaviorState, so the comparison below can detect
			// a repeat.
			SmogMonsterModel.BehaviorStates behaviorStates = this.behaviorState;
			if (this.sameMoveCount < 2) {
				if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
					this.CombatStartCrossToPosition();
				} else {
					this.CombatStartShooting();
				}
			} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.SHOOTING) {
				this.CombatStartCrossToPosition();
			} else {
				this.CombatStartShooting();
			}
			if (this.behaviorState == behaviorStates) {
				this.sameMoveCount++;
			} else {
				this.sameMoveCount = 0;
			}
		} else if (this.combatPhase == 2) {
			this.CombatStartExploding();
		} else if (this.combatPhase == 3) {
			if (this.behaviorState == SmogMonsterModel.BehaviorStates.UNEXPLODING || this.behaviorState == SmogMonsterModel.BehaviorStates.SHOOTING || this.behaviorState == SmogMonsterModel.BehaviorStates.RECONSTITUTING) {
				this.CombatStartCrossToPosition();
			} else if (this.behaviorState == SmogMonsterModel.BehaviorStates.CROSS_TO_POSITION) {
				if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
					this.CombatStartShooting();
				} else {
					this.CombatStartPreparingToSeparate();
				}
			}
		}
	}
	
	/// <summary>
	/// Picks one of four arena corners, each at 25%, rejecting any whose x and y are both within
	/// 0.5 of the current position. The corners are 8.5 apart in x and 4 in y, so at most one is
	/// rejected, and the loop always ends on a different corner from the one the monster sits on.
	/// </summary>
	private void CombatStartCrossToPosition() {
		this.behaviorState = SmogMonsterModel.BehaviorStates.CROSS_TO_POSITION;
		bool keepPicking = true;
		while (keepPicking) {
			float value = UnityEngine.Random.Range(0f, 1f);
			if (value < 0.25f) {
				this.currentCrossToPosition = new UnityEngine.Vector2(4.3f, -3f);
			} else if (value < 0.5f) {
				this.currentCrossToPosition = new UnityEngine.Vector2(12.8f, -3f);
			} else if (value < 0.75f) {
				this.currentCrossToPosition = new UnityEngine.Vector2(12.8f, -7f);
			} else {
				this.currentCrossToPosition = new UnityEngine.Vector2(4.3f, -7f);
			}
			if (this.currentCrossToPosition.x < this.position.x - 0.5f || this.currentCrossToPosition.x > this.position.x + 0.5f || this.currentCrossToPosition.y < this.position.y - 0.5f || this.currentCrossToPosition.y > this.position.y + 0.5f) {
				keepPicking = false;
			}
		}
	}
	
	/// <summary>
	/// Starts a three-ball volley; GetShootSpeed gives the ticks per ball.
	/// </summary>
	private void CombatStartShooting() {
		this.behaviorState = SmogMonsterModel.BehaviorStates.SHOOTING;
		this.ShootSmogBallTimer = (float)this.GetShootSpeed();
		this.SmogBallCount = 0;
		this.FiredSmogBall = false;
	}
	
	/// <summary>
	/// Targets the arena centre (8.05, -5.5). On arrival CombatMoveCrossToPosition calls the
	/// chooser, which explodes in phase 2.
	/// </summary>
	private void CombatStartMoveToCenter() {
		this.behaviorState = SmogMonsterModel.BehaviorStates.CROSS_TO_POSITION;
		this.currentCrossToPosition = new UnityEngine.Vector2(8.05f, -5.5f);
	}
	
	/// <summary>
	/// Stops in place; CombatMoveExploding waits 25 ticks of AnimationTimer before starting the
	/// spin.
	/// </summary>
	private void CombatStartExploding() {
		SoundManager.PlaySound(this.level.gm.soundManager.portalSuckSound, this.view.audioSource, 1f, 1f, 1f, 1f, true, this.position);
		this.behaviorState = SmogMonsterModel.BehaviorStates.EXPLODING;
		this.velocity = new UnityEngine.Vector2(0f, 0f);
		this.AnimationTimer = 0f;
	}
	
	/// <summary>
	/// Spawns ten tendrils at the body. If chris is within 1.5 horizontally, the arms start
	/// horizontal toward the side walls at x 1.15 and 14.95 (edge 2); otherwise they start vertical
	/// toward y -1 and -10 (edge 1). Each group of five gets distPercentage 0.2, 0.4, 0.6, 0.8 and
	/// 1.0, spacing the balls evenly along the arm with the last one at the wall point.
	/// AnimationTimer restarts, so the view replays its burst frames for the first 35 ticks.
	/// </summary>
	private void CombatStartSpiderSpin() {
		SoundManager.PlaySound(this.level.gm.soundManager.poofSound, this.view.audioSource2, 1f, 1f, 1f, 1f, true, this.position);
		this.behaviorState = SmogMonsterModel.BehaviorStates.SPIDER_SPINNING;
		this.velocity = new UnityEngine.Vector2(0f, 0f);
		for (int i = 0; i < 10; i++) {
			SmogballModel smogballModel = new SmogballModel(this.level, this.position.x, this.position.y);
			smogballModel.isTendril = true;
			smogballModel.smogMonster = this;
			this.level.AddMonster(smogballModel);
			this.SmogTendrils[i] = smogballModel;
			if (this.level.chris.position.x > this.position.x - 1.5f && this.level.chris.position.x < this.position.x + 1.5f) {
				this.wallPoint1 = new UnityEngine.Vector2(1.15f, this.position.y);
				this.wallPoint2 = new UnityEngine.Vector2(14.95f, this.position.y);
				this.wallPoint1IsOn = 2;
			} else {
				this.wallPoint1 = new UnityEngine.Vector2(this.position.x, -1f);
				this.wallPoint2 = new UnityEngine.Vector2(this.position.x, -10f);
				this.wallPoint1IsOn = 1;
			}
			if (i < 5) {
				smogballModel.distPercentage = (float)(i + 1) / 5f;
			} else {
				smogballModel.distPercentage = (float)(i - 5 + 1) / 5f;
			}
		}
		this.AnimationTimer = 0f;
	}
	
	/// <summary>
	/// Removes the ten tendrils when leaving the spin, then plays the reform animation.
	/// CombatMoveUnexploding moves on to preparing to separate after 25 ticks.
	/// </summary>
	private void CombatStartUnexplode() {
		SoundManager.PlaySound(this.level.gm.soundManager.portalUnsuckSound, this.view.audioSource, 1f, 1f, 1f, 1f, true, this.position);
		if (this.behaviorState == SmogMonsterModel.BehaviorStates.SPIDER_SPINNING) {
			for (int i = 0; i < 10; i++) {
				this.level.RemoveMonster(this.SmogTendrils[i]);
			}
		}
		this.AnimationTimer = 0f;
		this.behaviorState = SmogMonsterModel.BehaviorStates.UNEXPLODING;
	}
	
	/// <summary>
	/// Targets the side opposite the centre line at x 8.05: a monster right of it goes to (1.4,
	/// -5.5), otherwise to (15, -5.5).
	/// </summary>
	private void CombatStartPreparingToSeparate() {
		this.behaviorState = SmogMonsterModel.BehaviorStates.PREPARING_TO_SEPARATE;
		if (this.position.x > 8.05f) {
			this.currentCrossToPosition = new UnityEngine.Vector2(1.4f, -5.5f);
		} else {
			this.currentCrossToPosition = new UnityEngine.Vector2(15f, -5.5f);
		}
	}
	
	/// <summary>
	/// Faces the far side, using x 7.5 as the divide, since that is where the pieces will cross to.
	/// The tendrils are created later, after 12 ticks.
	/// </summary>
	private void CombatStartSeparating() {
		this.behaviorState = SmogMonsterModel.BehaviorStates.SEPARATING;
		this.AnimationTimer = 0f;
		this.velocity = new UnityEngine.Vector2(0f, 0f);
		this.facingRight = (this.position.x < 7.5);
		this.createdTendrils = false;
		SoundManager.PlaySound(this.level.gm.soundManager.portalSuckSound, this.view.audioSource, 1f, 1f, 1f, 1f, true, this.position);
	}
	
	/// <summary>
	/// AnimationTimer starts at 24, so the first column is picked after 24 ticks rather than a full
	/// 48. All crossed flags are cleared and no column is moving yet.
	/// </summary>
	private void CombatStartCrossingInPieces() {
		SoundManager.PlaySound(this.level.gm.soundManager.poofSound, this.view.audioSource2, 1f, 1f, 1f, 1f, true, this.position);
		this.behaviorState = SmogMonsterModel.BehaviorStates.CROSSING_IN_PIECES;
		this.AnimationTimer = 24f;
		this.velocity = new UnityEngine.Vector2(0f, 0f);
		this.facingRight = (this.position.x < 7.5);
		for (int i = 0; i < 10; i++) {
			this.HasTendrilCrossed[i] = false;
		}
		this.currentCrossingTendril = -1;
	}
	
	/// <summary>
	/// Flips facing because the body has just crossed to the other side. CombatMoveReconstituting
	/// then pulls the tendrils in and removes them once.
	/// </summary>
	private void CombatStartReconstituting() {
		SoundManager.PlaySound(this.level.gm.soundManager.portalUnsuckSound, this.view.audioSource, 1f, 1f, 1f, 1f, true, this.position);
		this.behaviorState = SmogMonsterModel.BehaviorStates.RECONSTITUTING;
		this.AnimationTimer = 0f;
		this.facingRight = !this.facingRight;
		this.removeTendrils = false;
	}
	
	/// <summary>
	/// Moves toward currentCrossToPosition at 6, or 8 in phase 3, and 1.5 times that in mean mode
	/// (9 or 12), facing the direction of travel. Within 0.2 of the target, the chooser takes over.
	/// </summary>
	private void CombatMoveCrossToPosition(float deltaTimeRate) {
		float speed = 6f;
		if (this.combatPhase == 3) {
			speed = 8f;
		}
		if (this.level.gm.gameData.IsMeanMode()) {
			speed *= 1.5f;
		}
		UnityEngine.Vector2 vector = this.currentCrossToPosition;
		this.velocity = (vector - (UnityEngine.Vector2)this.position).normalized * speed;
		this.facingRight = (this.velocity.x > 0f);
		if (UnityEngine.Vector2.Distance(vector, this.position) < 0.2f) {
			this.CombatChooseNextAttack();
		}
	}
	
	/// <summary>
	/// Holds still facing chris; each ball fires when the timer reaches 28, and the volley ends
	/// after the third. With a 42-tick period the first ball leaves 14 ticks in and the chooser
	/// runs at 126 ticks; with 36 the windup is 8 ticks and the volley lasts 108.
	/// </summary>
	private void CombatMoveShooting(float deltaTimeRate) {
		this.velocity = new UnityEngine.Vector2(0f, 0f);
		this.facingRight = (this.level.chris.position.x > this.position.x);
		this.ShootSmogBallTimer -= deltaTimeRate;
		if (this.ShootSmogBallTimer <= 28f && !this.FiredSmogBall) {
			this.FiredSmogBall = true;
			SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound, this.view.audioSource2, 0.8f, 0.8f, 0.68f, 0.72f, true, this.position);
			SmogballModel smogballModel = new SmogballModel(this.level, this.position.x - 0.5f, this.position.y - 0.8f);
			smogballModel.velocity = (this.level.chris.GetHitbox(false).center - (UnityEngine.Vector2)smogballModel.position).normalized * 10f;
			smogballModel.startScale = 0.5f;
			this.level.AddMonster(smogballModel);
			this.SmogBallCount++;
		}
		if (this.ShootSmogBallTimer <= 0f) {
			if (this.SmogBallCount >= 3) {
				this.CombatChooseNextAttack();
			} else {
				this.ShootSmogBallTimer = (float)this.GetShootSpeed();
				this.FiredSmogBall = false;
			}
		}
	}
	
	/// <summary>
	/// Spins after 25 ticks, but only in phase 2.
	/// </summary>
	private void CombatMoveExploding(float deltaTimeRate) {
		this.AnimationTimer += deltaTimeRate;
		if (this.AnimationTimer > 25f && this.combatPhase == 2) {
			this.CombatStartSpiderSpin();
		}
	}
	
	/// <summary>
	/// For the first 10 ticks the arms grow linearly from the body to the wall points; at tick 5
	/// the outer ball is halfway there. After that the wall points crawl around the arena edge by
	/// 0.2 per call (0.3 in mean mode), switching edges at the corners, and each ball sits at its
	/// fraction of its arm. The spin ends once hp drops below 42% of maxHp (25.2 of 60), which
	/// moves the fight to phase 3.
	/// </summary>
	private void CombatMoveSpiderSpin(float deltaTimeRate) {
		this.AnimationTimer += deltaTimeRate;
		if (this.AnimationTimer < 10f) {
			for (int i = 0; i < 5; i++) {
				this.SmogTendrils[i].position = (UnityEngine.Vector2)this.position + this.AnimationTimer / 10f * (this.wallPoint1 - (UnityEngine.Vector2)this.position) * this.SmogTendrils[i].distPercentage;
			}
			for (int i = 5; i < 10; i++) {
				this.SmogTendrils[i].position = (UnityEngine.Vector2)this.position + this.AnimationTimer / 10f * (this.wallPoint2 - (UnityEngine.Vector2)this.position) * this.SmogTendrils[i].distPercentage;
			}
		} else {
			float spreadSpeed = 1f;
			if (this.level.gm.gameData.IsMeanMode()) {
				spreadSpeed = 1.5f;
			}
			if (this.wallPoint1IsOn == 1) {
				this.wallPoint1.x = this.wallPoint1.x - 0.2f * spreadSpeed;
				this.wallPoint2.x = this.wallPoint2.x + 0.2f * spreadSpeed;
				if (this.wallPoint1.x <= 1.15f) {
					this.wallPoint1IsOn = 2;
				}
			} else if (this.wallPoint1IsOn == 2) {
				this.wallPoint1.y = this.wallPoint1.y - 0.2f * spreadSpeed;
				this.wallPoint2.y = this.wallPoint2.y + 0.2f * spreadSpeed;
				if (this.wallPoint1.y <= -10f) {
					this.wallPoint1IsOn = 3;
				}
			} else if (this.wallPoint1IsOn == 3) {
				this.wallPoint1.x = this.wallPoint1.x + 0.2f * spreadSpeed;
				this.wallPoint2.x = this.wallPoint2.x - 0.2f * spreadSpeed;
				if (this.wallPoint1.x >= 14.95f) {
					this.wallPoint1IsOn = 4;
				}
			} else {
				this.wallPoint1.y = this.wallPoint1.y + 0.2f * spreadSpeed;
				this.wallPoint2.y = this.wallPoint2.y - 0.2f * spreadSpeed;
				if (this.wallPoint1.y >= -1f) {
					this.wallPoint1IsOn = 1;
				}
			}
			for (int j = 0; j < 5; j++) {
				this.SmogTendrils[j].position = (UnityEngine.Vector2)this.position + (this.wallPoint1 - (UnityEngine.Vector2)this.position) * this.SmogTendrils[j].distPercentage;
			}
			for (int j = 5; j < 10; j++) {
				this.SmogTendrils[j].position = (UnityEngine.Vector2)this.position + (this.wallPoint2 - (UnityEngine.Vector2)this.position) * this.SmogTendrils[j].distPercentage;
			}
		}
		this.facingRight = (this.level.chris.position.x > this.position.x);
		// hp is changed only in Damage, so the switch to phase 3 happens on the first update after
		// the hit that crosses the threshold.
		if (this.hp < this.maxHp * 0.42f) {
			this.combatPhase = 3;
			this.CombatStartUnexplode();
		}
	}
	
	/// <summary>
	/// After 25 ticks of the reform animation, heads for the far side.
	/// </summary>
	private void CombatMoveUnexploding(float deltaTimeRate) {
		this.AnimationTimer += deltaTimeRate;
		if (this.AnimationTimer > 25f) {
			this.CombatStartPreparingToSeparate();
		}
	}
	
	/// <summary>
	/// Moves at a fixed speed of 8, which mean mode does not raise, and starts separating within
	/// 0.2 of the target.
	/// </summary>
	private void CombatMovePreparingToSeparate(float deltaTimeRate) {
		float speed = 8f;
		UnityEngine.Vector2 vector = this.currentCrossToPosition;
		this.velocity = (vector - (UnityEngine.Vector2)this.position).normalized * speed;
		this.facingRight = (this.velocity.x > 0f);
		if (UnityEngine.Vector2.Distance(vector, this.position) < 0.2f) {
			this.CombatStartSeparating();
		}
	}
	
	/// <summary>
	/// At 12 ticks, spawns ten tendrils at the body with vertical arms toward y -1 and -10. From
	/// then until 24 the arms extend by the factor (t - 12) / 10, reaching full length at 22 and
	/// 1.2 times it by 24. Past 24 the pieces start crossing.
	/// </summary>
	private void CombatMoveSeparating(float deltaTimeRate) {
		this.AnimationTimer += deltaTimeRate;
		// createdTendrils makes the spawning run once per separation; CombatStartSeparating clears
		// it.
		if (this.AnimationTimer >= 12f && !this.createdTendrils) {
			this.createdTendrils = true;
			for (int i = 0; i < 10; i++) {
				SmogballModel smogballModel = new SmogballModel(this.level, this.position.x, this.position.y);
				smogballModel.isTendril = true;
				smogballModel.smogMonster = this;
				this.level.AddMonster(smogballModel);
				this.SmogTendrils[i] = smogballModel;
				this.wallPoint1 = new UnityEngine.Vector2(this.position.x, -1f);
				this.wallPoint2 = new UnityEngine.Vector2(this.position.x, -10f);
				this.wallPoint1IsOn = 1;
				if (i < 5) {
					smogballModel.distPercentage = (float)(i + 1) / 5f;
				} else {
					smogballModel.distPercentage = (float)(i - 5 + 1) / 5f;
				}
			}
		} else if (this.AnimationTimer >= 12f && this.AnimationTimer <= 24f) {
			for (int i = 0; i < 5; i++) {
				this.SmogTendrils[i].position = (UnityEngine.Vector2)this.position + (this.AnimationTimer - 12f) / 10f * (this.wallPoint1 - (UnityEngine.Vector2)this.position) * this.SmogTendrils[i].distPercentage;
			}
			for (int i = 5; i < 10; i++) {
				this.SmogTendrils[i].position = (UnityEngine.Vector2)this.position + (this.AnimationTimer - 12f) / 10f * (this.wallPoint2 - (UnityEngine.Vector2)this.position) * this.SmogTendrils[i].distPercentage;
			}
		} else if (this.AnimationTimer > 24f) {
			this.CombatStartCrossingInPieces();
		}
	}
	
	/// <summary>
	/// Runs in 48-tick slots. At each slot boundary it either picks a random unmarked column from 0
	/// to 4 and marks it, or, once all five are marked, sets -2 so the body crosses next; the
	/// boundary after the body's crossing starts reconstituting. Within a slot, the chosen column's
	/// two balls slide along x from 1.4 to 15 when the body is on the left (x &lt; 7), or from 15
	/// to 1.4 otherwise. At tick 24 of a slot the column sits at 13.6 * 0.5 + 1.4 = 8.2.
	/// </summary>
	public void CombatMoveCrossingInPieces(float deltaTimeRate) {
		this.AnimationTimer += deltaTimeRate;
		if (this.AnimationTimer >= 48f) {
			if (this.currentCrossingTendril == -2) {
				this.CombatStartReconstituting();
			} else {
				this.AnimationTimer -= 48f;
				// The check runs before a pick, so the fifth column still gets its full slot
				// before the body goes.
				bool allTendrilsCrossed = true;
				for (int i = 0; i < 5; i++) {
					if (!this.HasTendrilCrossed[i]) {
						allTendrilsCrossed = false;
					}
				}
				if (allTendrilsCrossed) {
					this.currentCrossingTendril = -2;
					SoundManager.PlaySound(this.level.gm.soundManager.portalSuckSound, this.view.audioSource2, 1f, 1f, 1f, 1f, true, this.position);
				} else {
					// The retry loop ends because this branch is reached only while at least one
					// of the five columns is unmarked.
					this.currentCrossingTendril = UnityEngine.Random.Range(0, 5);
					while (this.HasTendrilCrossed[this.currentCrossingTendril]) {
						this.currentCrossingTendril = UnityEngine.Random.Range(0, 5);
					}
					this.HasTendrilCrossed[this.currentCrossingTendril] = true;
					SoundManager.PlaySound(this.level.gm.soundManager.portalSuckSound, this.view.audioSource2, 1f, 1f, 1f, 1f, true, this.position);
				}
			}
		} else if (this.currentCrossingTendril > -1) {
			// The side comes from the body's x, which stays put while the columns move.
			if (this.position.x < 7f) {
				this.SmogTendrils[this.currentCrossingTendril].position.x = 13.6f * (this.AnimationTimer / 48f) + 1.4f;
				this.SmogTendrils[this.currentCrossingTendril + 5].position.x = 13.6f * (this.AnimationTimer / 48f) + 1.4f;
			} else {
				this.SmogTendrils[this.currentCrossingTendril].position.x = 13.6f - 13.6f * (this.AnimationTimer / 48f) + 1.4f;
				this.SmogTendrils[this.currentCrossingTendril + 5].position.x = 13.6f - 13.6f * (this.AnimationTimer / 48f) + 1.4f;
			}
		} else if (this.currentCrossingTendril == -2) {
			// The body follows the same 1.4 to 15 track in its facing direction, which
			// CombatStartCrossingInPieces set toward the far side.
			if (this.facingRight) {
				this.position.x = 13.6f * (this.AnimationTimer / 48f) + 1.4f;
			} else {
				this.position.x = 13.6f - 13.6f * (this.AnimationTimer / 48f) + 1.4f;
			}
		}
	}
	
	/// <summary>
	/// Recomputes vertical wall points at the body's new x and scales the arms by 1 - t / 5, so
	/// they shrink from full length at tick 0 to the body at tick 5 and keep going until tick 10.
	/// From tick 10 the tendrils are removed, and after tick 25 the chooser runs, which in phase 3
	/// leads to a cross.
	/// </summary>
	private void CombatMoveReconstituting(float deltaTimeRate) {
		this.AnimationTimer += deltaTimeRate;
		if (this.AnimationTimer < 10f) {
			this.wallPoint1 = new UnityEngine.Vector2(this.position.x, -1f);
			this.wallPoint2 = new UnityEngine.Vector2(this.position.x, -10f);
			for (int i = 0; i < 5; i++) {
				this.SmogTendrils[i].position = (UnityEngine.Vector2)this.position + (1f - this.AnimationTimer / 5f) * (this.wallPoint1 - (UnityEngine.Vector2)this.position) * this.SmogTendrils[i].distPercentage;
			}
			for (int i = 5; i < 10; i++) {
				this.SmogTendrils[i].position = (UnityEngine.Vector2)this.position + (1f - this.AnimationTimer / 5f) * (this.wallPoint2 - (UnityEngine.Vector2)this.position) * this.SmogTendrils[i].distPercentage;
			}
		} else {
			if (!this.removeTendrils) {
				this.removeTendrils = true;
				// The removeTendrils flag makes the removal happen once, while the state keeps
				// waiting until tick 25.
				for (int i = 0; i < 10; i++) {
					this.level.RemoveMonster(this.SmogTendrils[i]);
				}
			}
			if (this.AnimationTimer > 25f) {
				this.CombatChooseNextAttack();
			}
		}
	}
	
	/// <summary>
	/// Ticks per shot cycle: 36 in mean mode, otherwise 42 in phase 1 and 36 after that. Shots fire
	/// at 28, so this sets a windup of 14 or 8 ticks.
	/// </summary>
	private float GetShootSpeed() {
		if (this.level.gm.gameData.IsMeanMode()) {
			return 36f;
		}
		if (this.combatPhase == 1) {
			return 42f;
		}
		return 36f;
	}
	
	/// <summary>
	/// Values from PREPARING_TO_SEPARATE onward are numbered from 11, so no state has the value 10.
	/// </summary>
	private enum BehaviorStates {
		IDLE,
		FREEWAY_CHASE_FLYING,
		FREEWAY_CHASE_SHOOTING,
		FREEWAY_CHASE_FLEEING,
		POSING,
		CROSS_TO_POSITION,
		SHOOTING,
		EXPLODING,
		SPIDER_SPINNING,
		UNEXPLODING,
		PREPARING_TO_SEPARATE = 11,
		SEPARATING,
		CROSSING_IN_PIECES,
		RECONSTITUTING,
		PUDDING
	}
	
	/// <summary>
	/// Draws the monster as three sprites stacked at one spot: the inherited body renderer on top,
	/// an eyes layer beneath it and a smog layer at the bottom. Update chooses all three sprites
	/// from the model's state and timers, then copies the body's position, scale and flip onto the
	/// other two. Undraw destroys the two extra objects before the base cleanup.
	/// </summary>
	private class SmogMonsterView : MonsterView {
		private SmogMonsterModel smogMonsterModel;
		public float frame = 0f;
		private UnityEngine.Component smogPrefab;
		private SpriteRenderer smogRenderer;
		private UnityEngine.Component eyesPrefab;
		private SpriteRenderer eyesRenderer;
		
		public SmogMonsterView(SmogMonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			this.smogMonsterModel = monsterModel;
			this.smogPrefab = UnityEngine.Object.Instantiate<UnityEngine.Transform>(monsterModel.level.gm.monsterPrefab, new UnityEngine.Vector3(startX, startY), UnityEngine.Quaternion.identity);
			this.eyesPrefab = UnityEngine.Object.Instantiate<UnityEngine.Transform>(monsterModel.level.gm.monsterPrefab, new UnityEngine.Vector3(startX, startY), UnityEngine.Quaternion.identity);
			this.smogRenderer = this.smogPrefab.GetComponent<SpriteRenderer>();
			this.eyesRenderer = this.eyesPrefab.GetComponent<SpriteRenderer>();
			this.smogRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.eyesRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			// The layers take consecutive sorting orders: smog at the base order, eyes at +1 and
			// the body at +2. maxMonsterId is advanced by two alongside the two extra objects.
			int sortingOrder = this.spriteRenderer.sortingOrder;
			this.smogRenderer.sortingOrder = sortingOrder;
			this.eyesRenderer.sortingOrder = sortingOrder + 1;
			this.spriteRenderer.sortingOrder = sortingOrder + 2;
			MonsterView.maxMonsterId += 2;
			// Both overlays keep the body's tint but are translucent, smog at 75% alpha and eyes
			// at 50%.
			this.smogRenderer.color = new UnityEngine.Color(this.spriteRenderer.color.r, this.spriteRenderer.color.g, this.spriteRenderer.color.b, 0.75f);
			this.eyesRenderer.color = new UnityEngine.Color(this.spriteRenderer.color.r, this.spriteRenderer.color.g, this.spriteRenderer.color.b, 0.5f);
		}
		
		/// <summary>
		/// Chooses sprites through a priority chain, so the first matching branch wins, reading
		/// timers in the same tick units as the model. dynamicLightObstacleName is set only by the
		/// idle and head loops; the other branches leave it null.
		/// </summary>
		public override void Update() {
			float deltaTimeRate = UnityEngine.Time.deltaTime / UnityEngine.Time.fixedDeltaTime;
			string dynamicLightObstacleName = null;
			// Draws at the interpolated position rather than the raw model position.
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			if (this.smogMonsterModel.facingRight) {
				this.spriteRenderer.flipX = true;
			} else {
				this.spriteRenderer.flipX = false;
			}
			// Idle loop, used while idle, flying, fleeing, crossing, preparing to separate, and
			// posing past tick 104. Freeway shooting also uses it while the shot timer is below 8
			// or the arrival pause is running. The body cycles eight sprites over 56 ticks, seven
			// ticks each, while smog, eyes and the light shape cycle four over 28. At frame 30 the
			// body shows index 14, and since 30 % 28 = 2, smog and eyes show their first sprites.
			if (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.IDLE || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLYING || (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_SHOOTING && this.smogMonsterModel.ShootSmogBallTimer < 8f) || (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_SHOOTING && this.smogMonsterModel.FreewayShootDelayTimer > 0f) || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_FLEEING || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.CROSS_TO_POSITION || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.PREPARING_TO_SEPARATE || (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.POSING && this.smogMonsterModel.AnimationTimer >= 104f)) {
				this.frame += deltaTimeRate;
				if (this.frame > 56f) {
					this.frame -= 56f;
				}
				if (this.frame < 7f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[0];
				} else if (this.frame < 14f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[1];
				} else if (this.frame < 21f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[2];
				} else if (this.frame < 28f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[3];
				} else if (this.frame < 35f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[14];
				} else if (this.frame < 42f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[15];
				} else if (this.frame < 49f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[16];
				} else {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[17];
				}
				// frame % 28 runs the overlays twice per body cycle.
				float idleFrame = this.frame % 28f;
				if (idleFrame < 7f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[22];
				} else if (idleFrame < 14f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[23];
				} else if (idleFrame < 21f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[24];
				} else {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[25];
				}
				if (idleFrame < 7f) {
					dynamicLightObstacleName = "SmogMonsterIdle1";
				} else if (idleFrame < 14f) {
					dynamicLightObstacleName = "SmogMonsterIdle2";
				} else if (idleFrame < 21f) {
					dynamicLightObstacleName = "SmogMonsterIdle3";
				} else {
					dynamicLightObstacleName = "SmogMonsterIdle4";
				}
				if (idleFrame < 7f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[18];
				} else if (idleFrame < 14f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[19];
				} else if (idleFrame < 21f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[20];
				} else {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[21];
				}
			} else if (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.FREEWAY_CHASE_SHOOTING || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.SHOOTING) {
				if (this.smogMonsterModel.ShootSmogBallTimer >= 28f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[4];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 24f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[5];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 20f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[6];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 16f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[7];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 12f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[8];
				} else {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[9];
				}
				if (this.smogMonsterModel.ShootSmogBallTimer >= 28f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[26];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 24f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[27];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 20f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[28];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 16f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[29];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 12f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[30];
				} else {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[31];
				}
				if (this.smogMonsterModel.ShootSmogBallTimer >= 28f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[32];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 24f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[33];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 20f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[34];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 16f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[35];
				} else if (this.smogMonsterModel.ShootSmogBallTimer >= 12f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[36];
				} else {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[37];
				}
			} else if (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.POSING && this.smogMonsterModel.AnimationTimer < 104f) {
				if (this.smogMonsterModel.AnimationTimer < 4f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[38];
				} else if (this.smogMonsterModel.AnimationTimer < 8f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[39];
				} else if (this.smogMonsterModel.AnimationTimer < 12f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[40];
				} else if (this.smogMonsterModel.AnimationTimer < 16f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[41];
				} else if (this.smogMonsterModel.AnimationTimer < 20f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[42];
				} else if (this.smogMonsterModel.AnimationTimer < 24f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[43];
				} else if (this.smogMonsterModel.AnimationTimer < 28f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[44];
				} else if (this.smogMonsterModel.AnimationTimer < 32f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[45];
				} else if (this.smogMonsterModel.AnimationTimer < 36f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[46];
				} else if (this.smogMonsterModel.AnimationTimer < 40f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[47];
				} else if (this.smogMonsterModel.AnimationTimer < 44f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[48];
				} else if (this.smogMonsterModel.AnimationTimer < 48f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[49];
				} else if (this.smogMonsterModel.AnimationTimer < 52f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[50];
				} else if (this.smogMonsterModel.AnimationTimer < 56f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[51];
				} else if (this.smogMonsterModel.AnimationTimer < 60f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[52];
				} else if (this.smogMonsterModel.AnimationTimer < 64f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[53];
				} else if (this.smogMonsterModel.AnimationTimer < 68f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[54];
				} else if (this.smogMonsterModel.AnimationTimer < 72f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[55];
				} else if (this.smogMonsterModel.AnimationTimer < 76f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[56];
				} else if (this.smogMonsterModel.AnimationTimer < 80f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[57];
				} else if (this.smogMonsterModel.AnimationTimer < 84f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[58];
				} else if (this.smogMonsterModel.AnimationTimer < 88f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[40];
				} else if (this.smogMonsterModel.AnimationTimer < 92f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[41];
				} else if (this.smogMonsterModel.AnimationTimer < 96f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[42];
				} else if (this.smogMonsterModel.AnimationTimer < 100f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[43];
				} else {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[59];
				}
				if (this.smogMonsterModel.AnimationTimer < 4f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[60];
				} else if (this.smogMonsterModel.AnimationTimer < 8f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[61];
				} else if (this.smogMonsterModel.AnimationTimer < 12f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[62];
				} else if (this.smogMonsterModel.AnimationTimer < 16f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[63];
				} else if (this.smogMonsterModel.AnimationTimer < 20f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[64];
				} else if (this.smogMonsterModel.AnimationTimer < 24f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[65];
				} else if (this.smogMonsterModel.AnimationTimer < 28f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[66];
				} else if (this.smogMonsterModel.AnimationTimer < 32f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[67];
				} else if (this.smogMonsterModel.AnimationTimer < 36f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[68];
				} else if (this.smogMonsterModel.AnimationTimer < 40f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[69];
				} else if (this.smogMonsterModel.AnimationTimer < 44f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[70];
				} else if (this.smogMonsterModel.AnimationTimer < 48f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[71];
				} else if (this.smogMonsterModel.AnimationTimer < 52f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[72];
				} else if (this.smogMonsterModel.AnimationTimer < 56f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[73];
				} else if (this.smogMonsterModel.AnimationTimer < 60f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[74];
				} else if (this.smogMonsterModel.AnimationTimer < 64f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[75];
				} else if (this.smogMonsterModel.AnimationTimer < 68f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[76];
				} else if (this.smogMonsterModel.AnimationTimer < 72f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[77];
				} else if (this.smogMonsterModel.AnimationTimer < 76f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[78];
				} else if (this.smogMonsterModel.AnimationTimer < 80f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[79];
				} else if (this.smogMonsterModel.AnimationTimer < 84f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[80];
				} else if (this.smogMonsterModel.AnimationTimer < 88f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[62];
				} else if (this.smogMonsterModel.AnimationTimer < 92f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[63];
				} else if (this.smogMonsterModel.AnimationTimer < 96f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[64];
				} else if (this.smogMonsterModel.AnimationTimer < 100f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[65];
				} else {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[81];
				}
				if (this.smogMonsterModel.AnimationTimer < 32f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[82];
				} else if (this.smogMonsterModel.AnimationTimer < 84f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[83];
				} else {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[82];
				}
			} else if ((this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.EXPLODING || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.SPIDER_SPINNING || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.SEPARATING) && this.smogMonsterModel.AnimationTimer < 35f) {
				if (this.smogMonsterModel.AnimationTimer < 5f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[84];
				} else if (this.smogMonsterModel.AnimationTimer < 10f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[85];
				} else if (this.smogMonsterModel.AnimationTimer < 15f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[86];
				} else if (this.smogMonsterModel.AnimationTimer < 20f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[87];
				} else if (this.smogMonsterModel.AnimationTimer < 25f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[88];
				} else if (this.smogMonsterModel.AnimationTimer < 30f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[89];
				} else {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[90];
				}
				if (this.smogMonsterModel.AnimationTimer < 5f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[91];
				} else if (this.smogMonsterModel.AnimationTimer < 10f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[92];
				} else if (this.smogMonsterModel.AnimationTimer < 15f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[93];
				} else if (this.smogMonsterModel.AnimationTimer < 20f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[94];
				} else if (this.smogMonsterModel.AnimationTimer < 25f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[95];
				} else if (this.smogMonsterModel.AnimationTimer < 30f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[96];
				} else {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[97];
				}
				if (this.smogMonsterModel.AnimationTimer < 5f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[98];
				} else if (this.smogMonsterModel.AnimationTimer < 10f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[99];
				} else if (this.smogMonsterModel.AnimationTimer < 15f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[100];
				} else if (this.smogMonsterModel.AnimationTimer < 20f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[101];
				} else if (this.smogMonsterModel.AnimationTimer < 25f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[102];
				} else {
					this.eyesRenderer.sprite = null;
				}
			} else if (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.UNEXPLODING || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.RECONSTITUTING) {
				if (this.smogMonsterModel.AnimationTimer < 5f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[90];
				} else if (this.smogMonsterModel.AnimationTimer < 10f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[89];
				} else if (this.smogMonsterModel.AnimationTimer < 15f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[86];
				} else if (this.smogMonsterModel.AnimationTimer < 20f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[85];
				} else {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[84];
				}
				if (this.smogMonsterModel.AnimationTimer < 5f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[97];
				} else if (this.smogMonsterModel.AnimationTimer < 10f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[96];
				} else if (this.smogMonsterModel.AnimationTimer < 15f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[93];
				} else if (this.smogMonsterModel.AnimationTimer < 20f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[92];
				} else {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[91];
				}
				if (this.smogMonsterModel.AnimationTimer < 5f) {
					this.eyesRenderer.sprite = null;
				} else if (this.smogMonsterModel.AnimationTimer < 10f) {
					this.eyesRenderer.sprite = null;
				} else if (this.smogMonsterModel.AnimationTimer < 15f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[100];
				} else if (this.smogMonsterModel.AnimationTimer < 20f) {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[99];
				} else {
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[98];
				}
			} else if (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.SPIDER_SPINNING || this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.CROSSING_IN_PIECES) {
				this.frame += deltaTimeRate;
				if (this.frame > 56f) {
					this.frame -= 56f;
				}
				if (this.frame < 7f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[103];
				} else if (this.frame < 14f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[104];
				} else if (this.frame < 21f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[105];
				} else if (this.frame < 28f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[106];
				} else if (this.frame < 35f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[107];
				} else if (this.frame < 42f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[108];
				} else if (this.frame < 49f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[109];
				} else {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[110];
				}
				if (this.frame < 7f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[111];
				} else if (this.frame < 14f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[112];
				} else if (this.frame < 21f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[113];
				} else if (this.frame < 28f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[114];
				} else if (this.frame < 35f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[111];
				} else if (this.frame < 42f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[112];
				} else if (this.frame < 49f) {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[113];
				} else {
					this.smogRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[114];
				}
				this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[115];
				if (this.spriteRenderer.sprite.name == "SmogMonsterHead5") {
					dynamicLightObstacleName = "SmogMonsterHead1";
				} else if (this.spriteRenderer.sprite.name == "SmogMonsterHead6") {
					dynamicLightObstacleName = "SmogMonsterHead2";
				} else if (this.spriteRenderer.sprite.name == "SmogMonsterHead7") {
					dynamicLightObstacleName = "SmogMonsterHead3";
				} else if (this.spriteRenderer.sprite.name == "SmogMonsterHead8") {
					dynamicLightObstacleName = "SmogMonsterHead4";
				}
			} else if (this.smogMonsterModel.behaviorState == SmogMonsterModel.BehaviorStates.PUDDING) {
				this.frame += deltaTimeRate;
				// Wrapping at 28 makes the % 28 tests below match frame directly.
				if (this.frame > 28f) {
					this.frame -= 28f;
				}
				if (this.frame % 28f < 7f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[116];
				} else if (this.frame % 28f < 14f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[117];
				} else if (this.frame % 28f < 21f) {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[118];
				} else {
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[119];
				}
				this.smogRenderer.sprite = null;
				this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.smogMonster[120];
			}
			// While invulnerable only the body layer blinks, toggling on each whole tick of the
			// remaining timer. For example, 5.3 truncates to 5, which is odd, so the body is
			// hidden; 4.9 truncates to 4, so it is shown.
			if (this.smogMonsterModel.BlinkingInvulnerableTimer > 0f) {
				if ((int)this.smogMonsterModel.BlinkingInvulnerableTimer % 2 == 0) {
					this.spriteRenderer.enabled = true;
				} else {
					this.spriteRenderer.enabled = false;
				}
			} else {
				this.spriteRenderer.enabled = true;
			}
			// The overlays copy the body's final position, scale and flip so the three layers stay
			// aligned.
			this.eyesPrefab.transform.position = this.monsterPrefab.transform.position;
			this.eyesPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.eyesRenderer.flipX = this.spriteRenderer.flipX;
			this.smogPrefab.transform.position = this.monsterPrefab.transform.position;
			this.smogPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.smogRenderer.flipX = this.spriteRenderer.flipX;
			// Body lighting uses the chosen obstacle name, which may be null; the smog layer falls
			// back to the body sprite's own name.
			this.UpdateShadingAndLighting(null, dynamicLightObstacleName, false, false, 1f);
			if (dynamicLightObstacleName == null) {
				dynamicLightObstacleName = this.spriteRenderer.sprite.name;
			}
			Util.UpdateShadingAndLighting(this.monsterModel.level, this.monsterModel, this.smogPrefab, this.smogRenderer, this.forceTint, true, 0f, false, null, true, dynamicLightObstacleName, false, false, null, null, 1f);
		}
		
		/// <summary>
		/// Destroys the two overlay objects created in the constructor, then runs the base cleanup.
		/// </summary>
		public override void Undraw() {
			UnityEngine.Object.Destroy(this.eyesPrefab.gameObject);
			UnityEngine.Object.Destroy(this.smogPrefab.gameObject);
			base.Undraw();
		}
	}
}
