/*
 * Runs a flying boss as a state machine. Move ticks the blink timer and then hands off, based on
 * behaviorState, to one Move* routine before FixedUpdateMovement applies the velocity. Attack
 * states finish through ChooseNextMove, which randomly starts one of four moves: a waypoint loop,
 * summoning four mosquitoes, a three-shot wind attack, or a dive. Each move is entered through a
 * Start* method that resets the fields it uses. Damage never kills the boss; it pins hp at 1 and
 * starts a chase that latches onto the player and drains health until the player floats for two
 * drain ticks, which inflates the boss and starts the victory script. The nested view reads the
 * model's private state and AnimationFrame to choose body and wing sprites.
 */
using System;
using UnityEngine;
using System.Linq;

public class BuzzkillModel : MonsterModel {
	
	/// <summary>
	/// Waypoints for the flying-around loop, visited in index order and wrapping from the last back
	/// to index 0.
	/// </summary>
	private Vector2[] flyingAroundLocations = new Vector2[] {
		new Vector2(15.275f, -17),
		new Vector2(12.275f, -20),
		new Vector2(9.275f, -19),
		new Vector2(1.275f,  -16),
		new Vector2(12.275f, -13)
	};

	/// <summary>
	/// Width and height of the hitbox built in GetHitbox.
	/// </summary>
	public const float BUZZKILL_WIDTH = 1.0f;
	public const float BUZZKILL_HEIGHT = 1.8f;

	/// <summary>
	/// Read by the view to mirror the sprite. Most Move* routines set it from the current velocity
	/// or the player's side.
	/// </summary>
	public bool facingRight = false;

	/// <summary>
	/// The view has a sprite branch for every one of these states. Several flying states share the
	/// same flapping animation.
	/// </summary>
	private enum BehaviorStates {IDLE, POSING, FLYING_AROUND, PREDIVE,
		DIVING, SUMMONING, BLOODSUCK, INFLATED, DIVE_RECOVER, BLOODSUCK_CHASE,
		PRE_WIND_ATTACK, WIND_ATTACK, INFLATED_STOPPED, AVOID_BOUNCE
	};
	/// <summary>
	/// IDLE is the start state. Scripts leave it through PlayAnimation("Fight").
	/// </summary>
	private BehaviorStates behaviorState = BehaviorStates.IDLE;

	private enum SummonPattern {FOUR_SIDES, BOTTOM, TOP};
	private SummonPattern chosenSummonPattern = SummonPattern.FOUR_SIDES;

	/// <summary>
	/// Counts fixed-step units (deltaTimeRate) since the current state began. Each Move* routine
	/// and the view compare it against thresholds such as 12, 36 or 40.
	/// </summary>
	private float AnimationFrame = 0;

	/// <summary>
	/// Index of the waypoint currently being flown to, and the index at which the loop stops.
	/// </summary>
	private int currentFlyingAroundLocation = 0;
	private int finalFlyingAroundLocation = 0;


	/// <summary>
	/// Set once when the dive begins: aimed at the player's hitbox centre with length 15. It stays
	/// fixed for the whole dive.
	/// </summary>
	private Vector2 diveVelocity = new Vector2(0, 0);
	/// <summary>
	/// Ensures each summon spawns its mosquitoes only once, even though AnimationFrame stays above
	/// 12 for many updates.
	/// </summary>
	private bool hasSummoned = false;

	/// <summary>
	/// Seconds, wrapped into 0–4, that drive the sine bob in the IDLE and INFLATED_STOPPED states.
	/// </summary>
	private float hoverFrame = 0;

	/// <summary>
	/// Accumulates fixed-step units during the bloodsuck. Every 20 units one drain tick fires.
	/// </summary>
	private float damageChrisTimer = 0;
	/// <summary>
	/// Counts drain ticks during which the player was FLOATING. It is not reset between ticks, so
	/// the two ticks need not be consecutive.
	/// </summary>
	private int heliumUnits = 0;
	private bool victory = false;
	/// <summary>
	/// Song volume saved before it is lowered to 40% when the latch begins.
	/// </summary>
	private float originalMusicVolume = 0;

	/// <summary>
	/// FiredWindball allows one windball per wind-attack cycle. WindballsThrown counts across
	/// cycles and is reset after the third.
	/// </summary>
	public bool FiredWindball = false;
	public int WindballsThrown = 0;

	public Vector2 avoidBounceTarget = new Vector2(0, 0);
	public int hitsWhileSummoned = 0;

	/// <summary>
	/// Mean mode raises hp and maxHp from 50 to 80.
	/// </summary>
	public BuzzkillModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		dead = false;
		type = "buzzkill";
		shadowScale = 1.0f;
		hp = 50;
		maxHp = 50;
		if (level.gm.gameData.IsMeanMode()) {
			hp = 80;
			maxHp = 80;
		}
		infront = true;
	}

	
	/// <summary>
	/// Hits do nothing in the scripted and bloodsuck states or while the blink timer runs.
	/// Otherwise the damage is scaled and the boss is never killed: reaching zero hp pins it at 1
	/// and starts the bloodsuck chase. For example, at 50 hp in normal mode a pow of damage 5
	/// removes 10 hp, so five hits start the chase.
	/// </summary>
	public override void Damage(Pow pow) {
		if (behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.POSING
		|| behaviorState == BehaviorStates.BLOODSUCK || behaviorState == BehaviorStates.INFLATED
		|| behaviorState == BehaviorStates.INFLATED_STOPPED || behaviorState == BehaviorStates.BLOODSUCK_CHASE) {
			return;
		}
		if (BlinkingInvulnerableTimer > 0) {
			return;
		}
		PlayDamageSound();
		// A bounce hit in a mostly stationary state makes the boss flee sideways. StartAvoidBounce
		// runs before the summon check, so a bounce during a summon leaves SUMMONING first and is
		// not counted in hitsWhileSummoned.
		if (pow.isBounce) {
			if (behaviorState == BehaviorStates.PREDIVE || behaviorState == BehaviorStates.SUMMONING
			|| behaviorState == BehaviorStates.WIND_ATTACK || behaviorState == BehaviorStates.DIVE_RECOVER || behaviorState == BehaviorStates.PRE_WIND_ATTACK) {
				StartAvoidBounce();
			}
		}
		if (behaviorState == BehaviorStates.SUMMONING) {
			hitsWhileSummoned++;
			// Five non-bounce hits during a summon end it early through ChooseNextMove.
			if (hitsWhileSummoned >= 5) {
				ChooseNextMove();
			}
		}
		if (level.gm.gameData.IsMeanMode()) {
			// Mean mode multiplies damage by 1.5 and normal mode by 2. For example, with a pow of
			// damage 4, mean mode removes 6 of 80 hp, while normal mode removes 8 of 50.
			hp -= pow.damage * 1.5f;
		}
		else {
			hp -= pow.damage * 2;
		}
		// The pow's iframes become the blink timer. This timer also gates Damage and
		// IsImmuneToHits, and the view uses it for flicker.
		BlinkingInvulnerableTimer = pow.iframes;
		if (hp <= 0) {
			// Pinning hp at 1 keeps the boss alive so the bloodsuck sequence can play out instead
			// of a death.
			hp = 1;
			StartBloodsuck();
		}
	}
	
	public override bool IsImmuneToHits(Pow pow) {
		if (BlinkingInvulnerableTimer > 0) {
			return true;
		}
		return base.IsImmuneToHits(pow);
	}

	public override void Draw() {
		// Each call builds a fresh view and stores it as the current one.
		BuzzkillView buzzkillView = new BuzzkillView(this, this.position.x, this.position.y);
		view = buzzkillView;
	}
	
	public override bool IsActive() {
		return true;
	}

	public override Rect GetHitbox() {
		// Spans x from position.x − 0.5 to + 0.5 and y from position.y − 1.3 to + 0.5, so the box
		// sits mostly below the position.
		Rect box = new Rect(position.x - BUZZKILL_WIDTH / 2f, position.y - 0.9f -0.4f, BUZZKILL_WIDTH, BUZZKILL_HEIGHT);
		return box;
	}

	public override void Move(bool blockControls) {
		// Ratio of this frame's time to the fixed step, so timers and frame counters advance in
		// fixed-step units whatever the frame rate.
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;

		// Cleared every update. MoveBloodsuck sets it again when it needs to force the player's
		// injured sprite.
		level.chris.chrisView.overrideAnimation = false;

		if (BlinkingInvulnerableTimer > 0) {
			BlinkingInvulnerableTimer -= deltaTimeRate;
			if (BlinkingInvulnerableTimer < 0) {
				BlinkingInvulnerableTimer = 0;
			}
		}

		// If the player is no longer alive, the boss switches to POSING once, resetting its frame
		// so the pose animation starts from the beginning.
		if (level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE && behaviorState != BehaviorStates.POSING) {
			AnimationFrame = 0;
			behaviorState = BehaviorStates.POSING;
		}

		if (behaviorState == BehaviorStates.POSING) {
			velocity = new Vector2(0, 0);
			AnimationFrame += deltaTimeRate;
		}
		else if (behaviorState == BehaviorStates.IDLE) {
			//hoverFrame from 0-4
			hoverFrame += Time.deltaTime;
			if (hoverFrame > 4) {
				hoverFrame -= 4;
			}
			// hoverFrame/2·π gives a sine with a four-second period. Each update adds at most
			// 1/144 of a unit to y, so the boss drifts gently up and down.
			float relativePos = Mathf.Sin(hoverFrame / 2 * Mathf.PI) / 144;
			position.y += relativePos;
		}
		else if (behaviorState == BehaviorStates.FLYING_AROUND) {
			MoveFlyingAround(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.AVOID_BOUNCE) {
			MoveAvoidBounce(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.PREDIVE) {
			MovePredive(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.DIVING) {
			MoveDive(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.DIVE_RECOVER) {
			MoveDiveRecover(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.PRE_WIND_ATTACK) {
			MovePreWindAttack(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.WIND_ATTACK) {
			MoveWindAttack(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.SUMMONING) {
			MoveSummon(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.BLOODSUCK_CHASE) {
			MoveBloodsuckChase(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.BLOODSUCK) {
			MoveBloodsuck(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.INFLATED) {
			MoveInflated(deltaTimeRate);
		}
		else if (behaviorState == BehaviorStates.INFLATED_STOPPED) {
			// Same bob as IDLE, but AnimationFrame keeps running so the view loops the inflated
			// frames.
			hoverFrame += Time.deltaTime;
			if (hoverFrame > 4) {
				hoverFrame -= 4;
			}
			float relativePos = Mathf.Sin(hoverFrame / 2 * Mathf.PI) / 144;
			position.y += relativePos;
			AnimationFrame += deltaTimeRate;
		}

		// Applies the velocity that the chosen routine set.
		FixedUpdateMovement();
	}

	private void MoveFlyingAround(float deltaTimeRate) {
		// Flies straight at the current waypoint at speed 6, or 9 in mean mode. Within 0.5 units
		// it advances to the next index, wrapping at the end of the array, and it hands over to
		// ChooseNextMove on reaching the final index.
		Vector2 nextLocation = flyingAroundLocations[currentFlyingAroundLocation];
		Vector2 velocityVector = nextLocation - (Vector2)position;
		float distance = velocityVector.magnitude;
		velocityVector.Normalize();
		velocity = velocityVector * 6;
		if (level.gm.gameData.IsMeanMode()) {
			velocity = velocityVector * 9;
		}
		facingRight = velocity.x > 0;

		if (distance < 0.5f) {
			if (currentFlyingAroundLocation == finalFlyingAroundLocation) {
				ChooseNextMove();
			}
			else {
				currentFlyingAroundLocation++;
				if (currentFlyingAroundLocation == flyingAroundLocations.Length) {
					currentFlyingAroundLocation = 0;
				}
			}
		}
	}

	/// <summary>
	/// Flies at speed 10 to the target chosen in StartAvoidBounce and picks a new move within 0.5
	/// units of it.
	/// </summary>
	private void MoveAvoidBounce(float deltaTimeRate) {
		Vector2 nextLocation = avoidBounceTarget;
		Vector2 velocityVector = nextLocation - (Vector2)position;
		float distance = velocityVector.magnitude;
		velocityVector.Normalize();
		velocity = velocityVector * 10;
		facingRight = velocity.x > 0;

		if (distance < 0.5f) {
			ChooseNextMove();
		}
	}

	/// <summary>
	/// Rises with upward speed growing by 0.2 each update, capped at 7, until it is more than 4
	/// units above the player. It then stops and locks diveVelocity toward the player's current
	/// hitbox centre.
	/// </summary>
	private void MovePredive(float deltaTimeRate) {
		velocity.x = 0;
		velocity.y += 0.2f;
		if (velocity.y > 7) {
			velocity.y = 7;
		}
		facingRight = level.chris.position.x > position.x;

		if (position.y > level.chris.position.y + 4) {
			SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource2, 0.8f, 0.8f, 1.5f, 1.5f, true, position);
			behaviorState = BehaviorStates.DIVING;
			velocity = new Vector2(0, 0);
			AnimationFrame = 0;
			diveVelocity = level.chris.GetHitbox(false).center - (Vector2)position;
			diveVelocity.Normalize();
			diveVelocity *= 15;
		}
	}

	/// <summary>
	/// The first 36 frames hold still as a wind-up. After that the boss flies along diveVelocity
	/// until frame 72, or until it comes within 0.5 of either side edge of the level.
	/// </summary>
	private void MoveDive(float deltaTimeRate) {
		AnimationFrame += deltaTimeRate;
		facingRight = diveVelocity.x > 0;

		if (AnimationFrame < 36) {
			velocity = new Vector2(0, 0);
		}
		else {
			// Velocity differs from diveVelocity only on the first moving frame, so the kick sound
			// plays once per dive.
			if (velocity != diveVelocity) {
				SoundManager.PlaySound(level.gm.soundManager.propulsionKickSound, view.audioSource2, 0.8f, 0.8f, 1.5f, 1.5f, true, position);
			}
			velocity = diveVelocity;

			if (position.x < 0.5f || position.x > level.tiles.tileWidth * level.tiles.tileCols - 0.5f) {
				// Jumping the frame past 72 ends the dive this same update.
				AnimationFrame = 73;
			}
		}

		if (AnimationFrame > 72) {
			velocity = new Vector2(0, 0);
			behaviorState = BehaviorStates.DIVE_RECOVER;
			AnimationFrame = 0;
		}
	}

	/// <summary>
	/// Drifts at speed 2 back inside x 3 to width − 3 and y −5 to −(height − 3). It picks the next
	/// move once at least 24 frames have passed and both axes are already in range.
	/// </summary>
	private void MoveDiveRecover(float deltaTimeRate) {
		if (position.x < 3) {
			velocity.x = 2;
		}
		else if (position.x > level.tiles.tileWidth * level.tiles.tileCols - 3) {
			velocity.x = -2;
		}
		else {
			velocity.x = 0;
		}

		if (position.y > -5) {
			velocity.y = -2;
		}
		else if (position.y < -(level.tiles.tileHeight * level.tiles.tileRows - 3)) {
			velocity.y = 2;
		}
		else {
			velocity.y = 0;
		}

		AnimationFrame += deltaTimeRate;
		if (AnimationFrame > 24 && velocity.x == 0 && velocity.y == 0) {
			ChooseNextMove();
		}
		facingRight = velocity.x > 0;
	}

	/// <summary>
	/// Accelerates vertically toward the player's hitbox centre by 0.2 per update, clamped to ±7.
	/// It starts the wind attack once its y is within 0.5 of that centre.
	/// </summary>
	private void MovePreWindAttack(float deltaTimeRate) {
		velocity.x = 0;
		Vector2 chrisCenter = level.chris.GetHitbox(false).center;

		if (chrisCenter.y > position.y) {
			velocity.y += 0.2f;
		}
		else {
			velocity.y -= 0.2f;
		}

		if (velocity.y > 7) {
			velocity.y = 7;
		}
		if (velocity.y < -7) {
			velocity.y = -7;
		}

		facingRight = level.chris.position.x > position.x;

		if (position.y > chrisCenter.y - 0.5f && position.y < chrisCenter.y + 0.5f) {
			SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource2, 0.8f, 0.8f, 0.68f, 0.72f, true, position);
			behaviorState = BehaviorStates.WIND_ATTACK;
			velocity = new Vector2(0, 0);
			AnimationFrame = 0;
			FiredWindball = false;
		}
	}

	/// <summary>
	/// At frame 18 it fires one windball 0.5 units ahead on the facing side at speed 10. At frame
	/// 36 it either ends after the third windball or re-aligns through PRE_WIND_ATTACK for another
	/// shot.
	/// </summary>
	private void MoveWindAttack(float deltaTimeRate) {
		AnimationFrame += deltaTimeRate;
		if (AnimationFrame >= 18 && !FiredWindball) {
			FiredWindball = true;
			WindballModel windball;
			if (facingRight) {
				windball = new WindballModel(level, position.x + 0.5f, position.y);
				windball.velocity = new Vector2(10, 0);
			}
			else {
				windball = new WindballModel(level, position.x - 0.5f, position.y);
				windball.velocity = new Vector2(-10, 0);
			}
			level.AddMonster(windball);
			WindballsThrown++;
		}
		if (AnimationFrame >= 36) {
			if (WindballsThrown >= 3) {
				WindballsThrown = 0;
				ChooseNextMove();
			}
			else {
				// StartWindAttack does not reset AnimationFrame. MovePreWindAttack zeroes it when
				// the next WIND_ATTACK begins.
				StartWindAttack();
			}
		}
	}

	/// <summary>
	/// Stays still facing the player. At frame 12 it spawns four mosquitoes placed by the chosen
	/// pattern, and the summon ends at frame 300 unless Damage ends it sooner.
	/// </summary>
	private void MoveSummon(float deltaTimeRate) {
		velocity = new Vector2(0, 0);
		facingRight = level.chris.position.x > position.x;
		AnimationFrame += deltaTimeRate;
		if (AnimationFrame > 12 && !hasSummoned) {
			hasSummoned = true;
			float sideTopLeftX, sideCenterLeftX, sideCenterRightX, sideRightX;
			float sideTopLeftY, sideCenterLeftY, sideCenterRightY, sideRightY;
			Rect cameraRect = level.gm.GetCameraRect();

			// FOUR_SIDES places one mosquito 2 units past each camera edge: below, above, left and
			// right, each centred on that edge. The variable names do not match these positions.
			if (chosenSummonPattern == SummonPattern.FOUR_SIDES) {
				sideTopLeftX = cameraRect.center.x;
				sideTopLeftY = cameraRect.yMin - 2;
				sideCenterLeftX = cameraRect.center.x;
				sideCenterLeftY = cameraRect.yMax + 2;
				sideCenterRightX = cameraRect.xMin - 2;
				sideCenterRightY = cameraRect.center.y;
				sideRightX = cameraRect.xMax + 2;
				sideRightY = cameraRect.center.y;
			}
			else if (chosenSummonPattern == SummonPattern.TOP) {
				sideTopLeftY = cameraRect.yMax + 2;
				sideCenterLeftY = sideTopLeftY;
				sideCenterRightY = sideTopLeftY;
				sideRightY = sideTopLeftY;

				sideTopLeftX = cameraRect.xMin - 2;
				sideCenterLeftX = cameraRect.xMin + cameraRect.width * 0.33f;
				sideCenterRightX = cameraRect.xMin + cameraRect.width * 0.66f;
				sideRightX = cameraRect.xMax + 2;
				
			}
			else {
				// The remaining pattern, BOTTOM, uses the same four x positions 2 units below the
				// camera.
				sideTopLeftY = cameraRect.yMin - 2;
				sideCenterLeftY = sideTopLeftY;
				sideCenterRightY = sideTopLeftY;
				sideRightY = sideTopLeftY;

				sideTopLeftX = cameraRect.xMin - 2;
				sideCenterLeftX = cameraRect.xMin + cameraRect.width * 0.33f;
				sideCenterRightX = cameraRect.xMin + cameraRect.width * 0.66f;
				sideRightX = cameraRect.xMax + 2;				
			}

			MosquitoModel mosquitoTopLeft = new MosquitoModel(level, sideTopLeftX, sideTopLeftY, "SUMMONED");
			MosquitoModel mosquitoCenterLeft = new MosquitoModel(level, sideCenterLeftX, sideCenterLeftY, "SUMMONED");
			MosquitoModel mosquitoCenterRight = new MosquitoModel(level, sideCenterRightX, sideCenterRightY, "SUMMONED");
			MosquitoModel mosquitoRight = new MosquitoModel(level, sideRightX, sideRightY, "SUMMONED");

			level.AddMonster(mosquitoTopLeft);
			level.AddMonster(mosquitoCenterLeft);
			level.AddMonster(mosquitoCenterRight);
			level.AddMonster(mosquitoRight);

		}

		if (AnimationFrame >= 300) {
			ChooseNextMove();
		}
	}

	
	
	/// <summary>
	/// Uses the player's rendered transform position rather than the model position. It flies at
	/// speed 9.5 to a point 0.7 units to the player's side, whichever side the boss is on, and 1.5
	/// units above.
	/// </summary>
	private void MoveBloodsuckChase(float deltaTimeRate) {
		facingRight = velocity.x > 0;
		Vector2 chrisPosition = (Vector2)level.chris.chrisView.chrisPrefab.transform.position;
		Vector2 targetPosition;
		if (position.x > chrisPosition.x) {
			targetPosition = new Vector2(chrisPosition.x + 0.7f, chrisPosition.y + 1.5f);
		}
		else {
			targetPosition = new Vector2(chrisPosition.x - 0.7f, chrisPosition.y + 1.5f);
		}
		Vector2 velocityVector = targetPosition - (Vector2)position;
		float distance = velocityVector.magnitude;
		velocityVector.Normalize();
		velocityVector *= 9.5f;
		velocity = velocityVector;
		
		// Within 0.3 units the latch begins. Music drops to 40%, the player is suspended with
		// moves reset, the screen fades out, and every mosquito plays its "Flee" animation.
		if (distance < 0.3) {
			originalMusicVolume = level.gm.soundManager.GetSongVolume();
			level.gm.soundManager.ChangeSongVolume(originalMusicVolume * 0.4f);
			behaviorState = BehaviorStates.BLOODSUCK;
			AnimationFrame = 0;
			level.chris.suspended = true;
			level.chris.InAir = true;
			level.chris.StopHanging();
			level.chris.ResetAllMoves(true);
			level.gm.faderController.StartFadeOut(0.5f);
			for (int i = 0; i < level.monsters.Count; i++) {
				if (level.monsters[i].type == "mosquito") {
					level.monsters[i].PlayAnimation("Flee");
				}
			}
		}
	}

	/// <summary>
	/// Each update pins the boss beside the player, freezes the player vertically, and runs a
	/// reduced copy of the player's float controls. This lets the player inflate while held.
	/// </summary>
	private void MoveBloodsuck(float deltaTimeRate) {
		velocity = new Vector2(0, 0);
		if (!level.gm.soundManager.IsGlobalSoundPlaying()) {
			level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.heartbeatSound, 0.75f, 0.85f, 1, 1, true);
		}
		Vector2 chrisPosition = (Vector2)level.chris.chrisView.chrisPrefab.transform.position;
		// Offset from the player: 0.55 sideways and 1.35 up in the NORMAL float state, otherwise
		// 0.7 and 1.5.
		Vector2 blood = new Vector2(0.55f, 1.35f);
		if (level.chris.FloatState != ChrisModel.FloatStateEnum.NORMAL) {
			blood = new Vector2(0.7f, 1.5f);
		}
		if (position.x > chrisPosition.x) {
			position = new Vector2(chrisPosition.x + blood.x, chrisPosition.y + blood.y);
			facingRight = false;
		}
		else {
			position = new Vector2(chrisPosition.x - blood.x, chrisPosition.y + blood.y);
			facingRight = true;
		}

		AnimationFrame += deltaTimeRate;

		// After a 40-frame lead-in, a tick fires every 20 units. For example, the first tick lands
		// near frame 60 and the second near frame 80, so two floating ticks are the fastest way to
		// inflate.
		if (AnimationFrame > 40) {
			damageChrisTimer += deltaTimeRate;
			if (damageChrisTimer > 20) {
				damageChrisTimer -= 20;
				// The 0.025 drain is skipped once the player's health is below 0.05, but the boss
				// still heals 1 hp per tick, up to maxHp.
				if (level.gm.gameData.health >= 0.05f) {
					level.chris.DamageChris(0, MonsterModel.Sharpness.NUMB, 0.025f, false, this, false);
				}
				hp += 1;
				SoundManager.PlaySound(level.gm.soundManager.confirmSound, view.audioSource, 0.5f, 0.5f, 3, 3, false, position);
				if (hp > maxHp) {
					hp = maxHp;
				}
				if (level.chris.FloatState == ChrisModel.FloatStateEnum.FLOATING) {
					heliumUnits++;
				}
				// The second floating tick releases the player, fades the song and the screen
				// back, and starts the rise.
				if (heliumUnits >= 2) {
					behaviorState = BehaviorStates.INFLATED;
					SoundManager.PlaySound(level.gm.soundManager.inflateSound, view.audioSource, 0.6f, 0.6f, 0.8f, 0.8f, true, position);
					level.chris.suspended = false;
					AnimationFrame = 0;
					level.gm.soundManager.FadeOutSong();
					level.gm.faderController.StartFadeIn(0.5f);
				}
			}
		}
		level.chris.velocity.y = 0;
		// Pressing left or right nudges the player by 0.5. Otherwise horizontal speed halves each
		// update.
		if (level.gm.player.GetButtonDown("Move Horizontal")) {
			level.chris.velocity.x = 0.5f;
		}
		else if (level.gm.player.GetNegativeButtonDown("Move Horizontal")) {
			level.chris.velocity.x = -0.5f;
		}
		else {
			level.chris.velocity.x *= 0.5f;
		}
		level.chris.FacingRight = !facingRight;
		// Inflate starts a 16-unit morph into FLOATING, and releasing it starts a morph back. The
		// timer below completes whichever morph is running.
		if (level.gm.player.GetButtonDown("Inflate") && !level.chris.IsFloating()) {
			if (level.chris.FloatState == ChrisModel.FloatStateEnum.NORMAL || level.chris.FloatState == ChrisModel.FloatStateEnum.MORPH_OUT) {
				level.chris.ChangeFloatStateTimer = 16;
				level.chris.FloatState = ChrisModel.FloatStateEnum.MORPH_IN;
				SoundManager.PlaySound(level.gm.soundManager.inflateSound, level.chris.chrisView.effectAudioSource, 0.7f, 0.7f, 0.95f, 1.05f, true, position);
			}
		}
		if (!level.gm.player.GetButton("Inflate") && level.chris.IsFloating()) {
			level.chris.ChangeFloatStateTimer = 16;
			level.chris.FloatState = ChrisModel.FloatStateEnum.MORPH_OUT;
			SoundManager.PlaySound(level.gm.soundManager.deflateSound, level.chris.chrisView.effectAudioSource, 0.7f, 0.7f, 0.95f, 1.05f, true, position);
		}
		if (level.chris.ChangeFloatStateTimer > 0) {
			level.chris.ChangeFloatStateTimer -= deltaTimeRate;
		}
		if (level.chris.ChangeFloatStateTimer < 0) {
			level.chris.ChangeFloatStateTimer = 0;
		}
		if (level.chris.ChangeFloatStateTimer == 0 && level.chris.FloatState == ChrisModel.FloatStateEnum.MORPH_OUT) {
			level.chris.FloatState = ChrisModel.FloatStateEnum.NORMAL;
		}
		if (level.chris.ChangeFloatStateTimer == 0 && level.chris.FloatState == ChrisModel.FloatStateEnum.MORPH_IN) {
			level.chris.FloatState = ChrisModel.FloatStateEnum.FLOATING;
		}
		// In the NORMAL state the player's animation is overridden with the first injured sprite.
		if (level.chris.FloatState == ChrisModel.FloatStateEnum.NORMAL) {
			level.chris.chrisView.overrideAnimation = true;
			level.chris.chrisView.spriteRenderer.sprite = level.chris.chrisView.GetChrisSprites().chrisInjured[0];
		}
		else {
			level.chris.chrisView.overrideAnimation = false;
		}
	}

	/// <summary>
	/// After 40 frames it rises with speed growing by 0.3 per fixed step, capped at 9. The victory
	/// script starts once y passes 2, and the flag prevents it from starting twice.
	/// </summary>
	private void MoveInflated(float deltaTimeRate) {
		AnimationFrame += deltaTimeRate;
		velocity.x = 0;
		if (AnimationFrame > 40) {
			velocity.y += 0.3f * deltaTimeRate;
		}
		if (velocity.y > 9) {
			velocity.y = 9;
		}
		if (position.y > 2 && !victory) {
			victory = true;
			level.StartVictoryScript();
		}
	}

	/// <summary>
	/// Rolls a uniform value in [0,1): below 0.25 flies around, below 0.5 summons, below 0.75
	/// wind-attacks, and otherwise dives. A roll that would repeat the current loop or summon falls
	/// through to the next band. For example, 0.1 while FLYING_AROUND starts a summon.
	/// </summary>
	private void ChooseNextMove() {
		float choice = UnityEngine.Random.Range(0,1.0f);
		if (choice < 0.25f && behaviorState != BehaviorStates.FLYING_AROUND) {
			StartFlyingAround();
		}
		else if (choice < 0.5f && behaviorState != BehaviorStates.SUMMONING) {
			StartSummon();
		}
		else if (choice < 0.75f) {
			StartWindAttack();
		}
		else {
			StartDive();
		}
	}

	/// <summary>
	/// Starts at the waypoint nearest the boss and stops one index before it, so the loop covers
	/// the array. For example, nearest index 3 visits 3, 4, 0, 1, 2. Nearest index 0 or 1 sets the
	/// end to index 4.
	/// </summary>
	private void StartFlyingAround() {
		float minDistance = float.MaxValue;
		for (int i = 0; i < flyingAroundLocations.Length; i++) {
			float distance = Vector2.Distance(flyingAroundLocations[i], position);
			if (distance < minDistance) {
				minDistance = distance;
				currentFlyingAroundLocation = i;
			}
		}
		finalFlyingAroundLocation = currentFlyingAroundLocation - 1;
		if (finalFlyingAroundLocation <= 0) {
			finalFlyingAroundLocation = flyingAroundLocations.Length - 1;
		}
		behaviorState = BehaviorStates.FLYING_AROUND;
	}

	private void StartAvoidBounce() {
		behaviorState = BehaviorStates.AVOID_BOUNCE;
		// Flees to x = 16 from the left half of the level, or to x = 1 from the right half,
		// keeping the current height.
		avoidBounceTarget = position.x < level.tiles.tileWidth * level.tiles.tileCols / 2 ? new Vector2(16, position.y) : new Vector2(1, position.y);
	}

	
	private void StartDive() {
		behaviorState = BehaviorStates.PREDIVE;
		velocity = new Vector2(0, 0);
	}

	private void StartWindAttack() {
		behaviorState = BehaviorStates.PRE_WIND_ATTACK;
		velocity = new Vector2(0, 0);
	}

	private void StartSummon() {
		AnimationFrame = 0;
		behaviorState = BehaviorStates.SUMMONING;
		hitsWhileSummoned = 0;
		velocity = new Vector2(0, 0);
		
		// Picks one of the three patterns at random. Unity's integer Random.Range excludes its
		// upper bound, so the result stays within the enum.
		chosenSummonPattern = (SummonPattern)UnityEngine.Random.Range(0,System.Enum.GetValues(typeof(SummonPattern)).Length);
		hasSummoned = false;
		SoundManager.PlaySound(level.gm.soundManager.mosquitoBuzzSound, view.audioSource2, 0.6f, 0.6f, 3, 3, true, position);
		SoundManager.PlaySound(level.gm.soundManager.kazooSound, view.audioSource, 0.4f, 0.4f, 0.5f, 0.5f, true, position);
	}

	private void StartBloodsuck() {
		// Starts the level's first custom script as the chase begins.
		level.StartCustomScript1();
		AnimationFrame = 0;
		behaviorState = BehaviorStates.BLOODSUCK_CHASE;
	}

	public override void OnDamageChris() {
	}

	/// <summary>
	/// BlocksSpells, CanBeLightninged and CanHurtChris test the same state list and return false in
	/// IDLE, POSING, BLOODSUCK, INFLATED and BLOODSUCK_CHASE.
	/// </summary>
	public override bool BlocksSpells() {
		if (behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.POSING
		|| behaviorState == BehaviorStates.BLOODSUCK || behaviorState == BehaviorStates.INFLATED
		|| behaviorState == BehaviorStates.BLOODSUCK_CHASE) {
			return false;
		}
		else {
			return true;
		}
	}

	public override bool CanBeLightninged() {
		if (behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.POSING
		|| behaviorState == BehaviorStates.BLOODSUCK || behaviorState == BehaviorStates.INFLATED
		|| behaviorState == BehaviorStates.BLOODSUCK_CHASE) {
			return false;
		}
		else {
			return true;
		}
	}

	public override bool CanHurtChris() {
		if (behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.POSING
		|| behaviorState == BehaviorStates.BLOODSUCK || behaviorState == BehaviorStates.INFLATED
		|| behaviorState == BehaviorStates.BLOODSUCK_CHASE) {
			return false;
		}
		else {
			return true;
		}
	}

	/// <summary>
	/// Script commands. "Fight" begins the battle with the flying-around loop.
	/// </summary>
	public override void PlayAnimation(string animationName) {
		if (animationName == "Idle") {
			behaviorState = BehaviorStates.IDLE;
		}
		else if (animationName == "Turn Left") {
			facingRight = false;
		}
		else if (animationName == "Turn Right") {
			facingRight = true;
		}
		else if (animationName == "Pose") {
			behaviorState = BehaviorStates.POSING;
		}
		else if (animationName == "Fight") {
			StartFlyingAround();
		}
		else if (animationName == "Inflated") {
			// Frame 32 skips the view's inflating frames 0–23 and enters its 32-frame loop at
			// offset 8, which shows body sprite 31.
			AnimationFrame = 32;
			behaviorState = BehaviorStates.INFLATED_STOPPED;
		}
	}

	public override void Deactivate() {
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}

	public override int GetBossPortraitIndex() {
		return 3;
	}

	/// <summary>
	/// Nested so it can read the model's private state and AnimationFrame. It adds two extra sprite
	/// objects for the front and back wings.
	/// </summary>
	private class BuzzkillView : MonsterView {
		private BuzzkillModel buzzkillModel;

		public float frame = 0;
		public float wingFrame = 0;

		private Component frontWingsPrefab;
		private SpriteRenderer frontWingsRenderer;

		private Component backWingsPrefab;
		private SpriteRenderer backWingsRenderer;

		public BuzzkillView(BuzzkillModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			this.buzzkillModel = monsterModel;
			spriteRenderer.sortingLayerName = "Monsters Front2";

			// Both wing objects share the body's sorting layer. Their order places the back wings
			// below the body and the front wings above it.
			frontWingsPrefab = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			backWingsPrefab = MonoBehaviour.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			frontWingsRenderer = frontWingsPrefab.GetComponent<SpriteRenderer>();
			backWingsRenderer = backWingsPrefab.GetComponent<SpriteRenderer>();
			frontWingsRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			backWingsRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			int baseLayer = spriteRenderer.sortingOrder;
			backWingsRenderer.sortingOrder = baseLayer;
			spriteRenderer.sortingOrder = baseLayer + 1;
			frontWingsRenderer.sortingOrder = baseLayer + 2;
			MonsterView.maxMonsterId += 2;
		}

		/// <summary>
		/// Every update it positions the body, clears any dive tilt, chooses sprites by state,
		/// syncs the wings, and applies the blink flicker on top.
		/// </summary>
		public override void Update() {
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			string sound = null;
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
			if (buzzkillModel.facingRight) {
				spriteRenderer.flipX = true;
			}
			else {
				spriteRenderer.flipX = false;
			}
			Quaternion rotation = spriteRenderer.transform.localRotation;
			rotation.eulerAngles = new Vector3(0, 0, 0);
			spriteRenderer.transform.localRotation = rotation;

			if (buzzkillModel.behaviorState == BehaviorStates.IDLE || buzzkillModel.behaviorState == BehaviorStates.FLYING_AROUND
			|| buzzkillModel.behaviorState == BehaviorStates.PREDIVE || buzzkillModel.behaviorState == BehaviorStates.BLOODSUCK_CHASE
			|| buzzkillModel.behaviorState == BehaviorStates.PRE_WIND_ATTACK || buzzkillModel.behaviorState == BehaviorStates.DIVE_RECOVER
			|| buzzkillModel.behaviorState == BehaviorStates.AVOID_BOUNCE) {
				// Flying body cycle of 40 units: sprites 0, 1, 2, 1, each shown for 10. The wings
				// cycle four sprites at one per unit.
				frame += deltaTimeRate;
				if (frame > 40) frame -= 40;
				if (frame < 10) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[0];
				}
				else if (frame < 20) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[1];
				}
				else if (frame < 30) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[2];
				}
				else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[1];
				}

				frontWingsRenderer.enabled = true;
				backWingsRenderer.enabled = true;

				wingFrame += deltaTimeRate;
				//faster wings, 4 frames:
				if (wingFrame > 4) wingFrame -= 4;
				if (wingFrame < 1) {
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[3];
				}
				else if (wingFrame < 2) {
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[4];
				}
				else if (wingFrame < 3) {
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[5];
				}
				else {
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[6];
				}

				if (wingFrame < 1) {
					backWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[7];
				}
				else if (wingFrame < 2) {
					backWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[8];
				}
				else if (wingFrame < 3) {
					backWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[9];
				}
				else {
					backWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[10];
				}

				// Keeps a quiet buzz looping on the second audio source while in a flying state.
				if (!audioSource2.isPlaying) {
					SoundManager.PlaySound(monsterModel.level.gm.soundManager.mosquitoBuzzSound, audioSource2, 0.25f, 0.25f, 1, 1, true, monsterModel.position);
				}
			}
			else if (buzzkillModel.behaviorState == BehaviorStates.POSING){
				if (buzzkillModel.AnimationFrame < 6) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[11];
				}
				else if (buzzkillModel.AnimationFrame < 12) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[12];
				}
				else if (buzzkillModel.AnimationFrame < 18) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[13];
				}
				else if (buzzkillModel.AnimationFrame < 24) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[14];
				}
				else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[15];
				}
				frontWingsRenderer.enabled = false;
				backWingsRenderer.enabled = false;
			}
			else if (buzzkillModel.behaviorState == BehaviorStates.SUMMONING){
				if (buzzkillModel.AnimationFrame < 6) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[20];
				}
				else if (buzzkillModel.AnimationFrame < 12) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[21];
				}
				else if (buzzkillModel.AnimationFrame % 12 < 6) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[22];
				}
				else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[23];
				}
				frontWingsRenderer.enabled = false;
				backWingsRenderer.enabled = false;
			}
			else if (buzzkillModel.behaviorState == BehaviorStates.DIVING) {
				if (buzzkillModel.AnimationFrame < 8) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[13];
				}
				else if (buzzkillModel.AnimationFrame < 36) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[14];
				}
				else {
					if (buzzkillModel.AnimationFrame < 48) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[16];
					}
					else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[17];
					}
					sound = "BuzzkillDive1";
					rotation = spriteRenderer.transform.localRotation;
					// Tilts the diving sprite along diveVelocity, adding 180° when the sprite is
					// mirrored. For example, velocity (−10.6, −10.6) gives −135°, and with 180°
					// added that is 45°.
					double angle = Math.Atan2(buzzkillModel.diveVelocity.y, buzzkillModel.diveVelocity.x) / Math.PI * 180;
					if (!buzzkillModel.facingRight) {
						angle += 180;
					}
					rotation.eulerAngles = new Vector3(0, 0, (float)angle);
					spriteRenderer.transform.localRotation = rotation;
				}
				frontWingsRenderer.enabled = false;
				backWingsRenderer.enabled = false;
			}
			else if (buzzkillModel.behaviorState == BehaviorStates.BLOODSUCK) {
				if (buzzkillModel.AnimationFrame < 10) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[11];
					frontWingsRenderer.enabled = false;
				}
				else if (buzzkillModel.AnimationFrame < 20){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[12];
					frontWingsRenderer.enabled = false;
				}
				else if (buzzkillModel.AnimationFrame < 30) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[24];
					frontWingsRenderer.enabled = true;
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[39];
				}
				else if (buzzkillModel.AnimationFrame < 40) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[25];
					frontWingsRenderer.enabled = true;
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[40];
				}
				else if ((buzzkillModel.AnimationFrame - 40) % 12 < 4) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[26];
					frontWingsRenderer.enabled = true;
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[41];
				}
				else if ((buzzkillModel.AnimationFrame - 40) % 12 < 8) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[34];
					frontWingsRenderer.enabled = true;
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[42];
				}
				else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[35];
					frontWingsRenderer.enabled = true;
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[43];
				}
				backWingsRenderer.enabled = false;
			}
			else if (buzzkillModel.behaviorState == BehaviorStates.INFLATED || buzzkillModel.behaviorState == BehaviorStates.INFLATED_STOPPED) {
				frontWingsRenderer.enabled = true;
				if (buzzkillModel.AnimationFrame < 8) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[27];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[44];
				}
				else if (buzzkillModel.AnimationFrame < 16){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[28];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[45];
				}
				else if (buzzkillModel.AnimationFrame < 24) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[29];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[46];
				}
				else if ((buzzkillModel.AnimationFrame - 24) % 32 < 8) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[30];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[47];
				}
				else if ((buzzkillModel.AnimationFrame - 24) % 32 < 16) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[31];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[47];
				}
				else if ((buzzkillModel.AnimationFrame - 24) % 32 < 24) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[32];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[47];
				}
				else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[33];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[47];
				}
				backWingsRenderer.enabled = false;
			}
			else if (buzzkillModel.behaviorState == BehaviorStates.WIND_ATTACK) {
				if (buzzkillModel.AnimationFrame < 6) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[11];
					frontWingsRenderer.enabled = false;
				}
				else if (buzzkillModel.AnimationFrame < 12) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[12];
					frontWingsRenderer.enabled = false;
				}
				else if (buzzkillModel.AnimationFrame < 18) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[13];
					frontWingsRenderer.enabled = false;
				}
				else if (buzzkillModel.AnimationFrame < 24) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[36];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[48];
					frontWingsRenderer.enabled = true;
				}
				else if (buzzkillModel.AnimationFrame < 30) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[37];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[49];
					frontWingsRenderer.enabled = true;
				}
				else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[38];
					frontWingsRenderer.sprite = monsterModel.level.gm.spriteManager.buzzkill[50];
					frontWingsRenderer.enabled = true;
				}
				backWingsRenderer.enabled = false;
			}

			// Called before the blink check, so a blink frame can still hide wings that were just
			// enabled.
			ShowWings(deltaTimeRate);

			if (buzzkillModel.BlinkingInvulnerableTimer > 0) {
				// The body shows when the integer part of the timer is even and hides, with both
				// wings, when it is odd.
				if ((int)buzzkillModel.BlinkingInvulnerableTimer % 2 == 0) {
					spriteRenderer.enabled = true;
				}
				else {
					spriteRenderer.enabled = false;
					backWingsRenderer.enabled = false;
					frontWingsRenderer.enabled = false;
				}
			}
			else {
				spriteRenderer.enabled = true;
			}

			UpdateShadingAndLighting(null, sound, false, false, 1f);

			if (audioSource.isPlaying) {
				SoundManager.PanSoundToLocation(audioSource, monsterModel.position);
			}
			if (audioSource2.isPlaying) {
				SoundManager.PanSoundToLocation(audioSource2, monsterModel.position);
			}
		}

		
		/// <summary>
		/// Copies the body's position, scale and flip to both wings and applies the same lighting
		/// colours when shading is on. The forced tint is added with zero alpha so the ambient
		/// colour's alpha is left unchanged.
		/// </summary>
		void ShowWings(float deltaTimeRate) {
			frontWingsPrefab.transform.position = monsterPrefab.transform.position;
			frontWingsPrefab.transform.localScale = monsterPrefab.transform.localScale;
			frontWingsRenderer.flipX = spriteRenderer.flipX;

			backWingsPrefab.transform.position = monsterPrefab.transform.position;
			backWingsPrefab.transform.localScale = monsterPrefab.transform.localScale;
			backWingsRenderer.flipX = spriteRenderer.flipX;

			Color lightingTint = monsterModel.level.view.GetLightingTint(monsterPrefab.transform.position, monsterModel);
			Color ambientTintToUse = new Color(forceTint.r, forceTint.g, forceTint.b, 0);
			if (monsterModel.shade) {
				frontWingsRenderer.material.SetColor("_AmbientColor", monsterModel.level.chrisAmbientLightColor + ambientTintToUse);
				frontWingsRenderer.material.SetColor("_LightColor", lightingTint);
				backWingsRenderer.material.SetColor("_AmbientColor", monsterModel.level.chrisAmbientLightColor + ambientTintToUse);
				backWingsRenderer.material.SetColor("_LightColor", lightingTint);
			}
		}

		/// <summary>
		/// Destroys both wing objects as well, since the base undraw is not given them.
		/// </summary>
		public override void Undraw() {
			base.Undraw();
			MonoBehaviour.Destroy(frontWingsPrefab.gameObject);
			MonoBehaviour.Destroy(backWingsPrefab.gameObject);
		}
	}
}
