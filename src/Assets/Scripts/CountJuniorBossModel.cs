/*
 * Runs a flying boss monster as a state machine, with a nested view that draws its body and a
 * separate wing sprite. The level calls Move each tick, which counts down the blink and fade
 * timers and then runs CombatMovement. CombatMovement steps the current state, and each state
 * calls ChooseNextMove when it ends; the next move is picked at random with weights that depend on
 * the combat phase. PlayAnimation("Fight") must run first, because no combat movement happens
 * while CombatPhase is 0. The view reads the model's private state, AnimationFrame and attack
 * flags each frame to pick sprites and lighting.
 */
using System;
using UnityEngine;

public class CountJuniorBossModel : MonsterModel
{
	public const float BOSS_WIDTH = 1.8f;
	public const float BOSS_HEIGHT = 3.6f;
	/// <summary>
	/// Only one state is active at a time; LAUGHING and the IsPreAttack and IsPostAttack flags
	/// decide both movement in CombatMovement and sprite choice in the view.
	/// </summary>
	private enum BehaviorStates
	{
		IDLE,
		LAUGHING,
		FLYING,
		SNAPPING,
		BEAM_ACROSS,
		BEAM_DOWN,
		SWIPING,
		DYING,
		AVOID_BOUNCE
	}

	public bool facingRight;
	/// <summary>
	/// Counts up or down depending on the state, in fixed-step units (deltaTimeRate), except while
	/// DYING, where it goes up by exactly 1 per Move call.
	/// </summary>
	private float AnimationFrame;
	/// <summary>
	/// 0 until the "Fight" animation, then 1, 2 or 3 as hp falls below 60% and 30% of maxHp.
	/// </summary>
	private int CombatPhase;
	/// <summary>
	/// Shared target for FLYING, AVOID_BOUNCE and the approach part of both beam attacks; each
	/// Start method overwrites it.
	/// </summary>
	private Vector2 FlyingDestination;
	/// <summary>
	/// True while an attack is still lining up (moving into place or winding up); the attack itself
	/// runs once it turns false.
	/// </summary>
	private bool IsPreAttack;
	private bool IsPostAttack;
	/// <summary>
	/// Reset on each phase change so the first move of a new phase is a fixed signature attack
	/// instead of a random one.
	/// </summary>
	private bool InitializedNewPhaseMove;
	private bool ShotPurpleSpell;
	private int SnapCount;
	private int SnapCountTilChange;
	/// <summary>
	/// The beam the boss owns while firing; it is removed and set to null when the beam ends, when
	/// the boss dies or when the player dies, so at most one exists.
	/// </summary>
	private LaserStreamModel laserStream;
	/// <summary>
	/// Spacing between death explosions in DYING frames; it is redrawn after each explosion.
	/// </summary>
	private int FramesTilExplosion = UnityEngine.Random.Range(9, 15);
	/// <summary>
	/// Set to 240 by "FadeIn" and counted down in Move; the view turns it into a fade-in
	/// brightness.
	/// </summary>
	private float FadeTimer;

	private BehaviorStates behaviorState;

	public CountJuniorBossModel (LevelModel level, float startX, float startY) : base (level, startX, startY)
	{
		dead = false;
		type = "count_junior_boss";
		shadowScale = 0;
		hp = 77;
		maxHp = 77;
		if (level.gm.gameData.IsMeanMode()) {
			hp = 90;
			maxHp = 90;
		}
		infront = true;
	}

	/// <summary>
	/// Each accepted hit takes 1.5 times the pow damage, and 0.4 times more once hp is below half.
	/// With damage 10 at hp 30, hp drops to 15, which is under 38.5 (half of 77), so 4 more come
	/// off, leaving 11. The half check uses hp after the first subtraction.
	/// </summary>
	public override void Damage(Pow pow){
		if (behaviorState == BehaviorStates.DYING){
			return;
		}

		if (BlinkingInvulnerableTimer > 0){
			return;
		}

		PlayDamageSound();
		
		SoundManager.PlaySound(level.gm.soundManager.roar1Sound, view.audioSource2, 0.6f, 0.7f, 0.8f, 1.2f, true, position);
		
		hp -= pow.damage * 1.5f;
		bool hurtFarther = (hp < maxHp * 0.5f);
		if (hurtFarther){
			hp -= pow.damage * 0.4f;
		}
		
		// A bounce hit while a swipe or across-beam is still lining up makes the boss dash away
		// instead of finishing the attack.
		if (pow.isBounce){
			if (behaviorState == BehaviorStates.BEAM_ACROSS || behaviorState == BehaviorStates.SWIPING){
				if (IsPreAttack){
					StartAvoidBounce();
				}				
			}
		}
		
		BlinkingInvulnerableTimer = pow.iframes;
		// Death stops the music, enters DYING from frame 0, removes any active beam and any
		// collectable generators, and keeps the player from dying by falling while the death
		// sequence plays.
		if (hp <= 0){
			level.gm.soundManager.StopSong();
			
			behaviorState = BehaviorStates.DYING;
			AnimationFrame = 0;
			
			if (laserStream != null){
				level.RemoveMonster(laserStream);
				laserStream = null;
			}
			
			level.view.ShakeCamera(4, 0.025f);
			
			level.chris.canDieByFalling = false;
			
			for (int i = 0; i < level.monsters.Count; i++){
				if (level.monsters[i].type == "collectable_generator"){
					level.RemoveMonster(level.monsters[i]);
				}
			}
		}
	}

	/// <summary>
	/// Matches the early returns in Damage so hits are rejected during death and during the blink
	/// window.
	/// </summary>
	public override bool IsImmuneToHits(Pow pow){
		if (behaviorState == BehaviorStates.DYING){
			return true;
		}
		
		if (BlinkingInvulnerableTimer > 0){
			return true;
		}
		
		return base.IsImmuneToHits(pow);
	}

	public override void Draw ()
	{
		view = new CountJuniorBossView(this, position.x, position.y);
	}

	public override bool IsActive(){
		return true;
	}

	/// <summary>
	/// The beam-down hitbox is a short band 2.4 to 4.0 above position; otherwise it is a 1.8 by 3.6
	/// box centred on x and starting 0.4 above position.
	/// </summary>
	public override Rect GetHitbox ()
	{
		if (behaviorState == BehaviorStates.BEAM_DOWN){
			Rect beamDownHitbox = new Rect(position.x - 0.9f, position.y + 2.4f, CountJuniorBossModel.BOSS_WIDTH, 1.6f);
			return beamDownHitbox;
		}
		
		Rect rect = new Rect(position.x - 0.9f, position.y + 0.4f, CountJuniorBossModel.BOSS_WIDTH, CountJuniorBossModel.BOSS_HEIGHT);
		return rect;
	}

	public override void Move (bool blockControls){
		// Ratio of the real frame time to the fixed step, so all counters and timers advance in
		// fixed-step frames whatever the frame rate.
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;

		if (BlinkingInvulnerableTimer > 0){
			BlinkingInvulnerableTimer -= deltaTimeRate;
			if (BlinkingInvulnerableTimer < 0){
				BlinkingInvulnerableTimer = 0;
			}
		}
		
		if (FadeTimer > 0){
			FadeTimer -= deltaTimeRate;
			if (FadeTimer < 0){
				FadeTimer = 0;
			}
		}
		
		CombatMovement(deltaTimeRate);
		
		FixedUpdateMovement();
	}

	/// <summary>
	/// Checks the phase thresholds before rolling. Both checks run in the same call, so one big hit
	/// can take phase 1 straight to 3; with maxHp 77 the limits are 46.2 and 23.1. Each branch
	/// compares rand to cumulative bounds, and a guarded move that would repeat the current state
	/// falls through to the next band. In phase 1, when the boss is IDLE, rand 0.1 gives swiping
	/// instead of idle.
	/// </summary>
	private void ChooseNextMove(){
		
		IsPostAttack = false;
		if (CombatPhase == 1 && hp < maxHp * 0.6f){
			CombatPhase = 2;
			InitializedNewPhaseMove = false;
		}
		if (CombatPhase == 2 && hp < maxHp * 0.3f){
			CombatPhase = 3;
			InitializedNewPhaseMove = false;
		}

		float rand = UnityEngine.Random.value;
		if (CombatPhase == 1){
			if (rand < 0.25f && behaviorState != BehaviorStates.IDLE){
				StartIdle();
			} else if (rand < 0.50f){
				StartSwiping();
			} else if (rand < 0.75f && behaviorState != BehaviorStates.SNAPPING){
				StartSnapping();
			} else {
				StartFlying();
			}
		} else if (CombatPhase == 2){
			
			// The first move after entering phase 2 is always a downward beam.
			if (!InitializedNewPhaseMove){
				InitializedNewPhaseMove = true;
				StartBeamDown();
			} else if (rand < 0.15f && behaviorState != BehaviorStates.IDLE){
				StartIdle();
			} else if (rand < 0.30f){
				StartSwiping();
			} else if (rand < 0.45f && behaviorState != BehaviorStates.SNAPPING){
				StartSnapping();
			} else if (rand < 0.85f && behaviorState != BehaviorStates.BEAM_DOWN){
				StartBeamDown();
			} else {
				StartFlying();
			}
		} else if (CombatPhase == 3){
			// The first move after entering phase 3 is always a sideways beam.
			if (!InitializedNewPhaseMove){
				InitializedNewPhaseMove = true;
				StartBeamAcross();
			} else if (rand < 0.10f && behaviorState != BehaviorStates.IDLE){
				StartIdle();
			} else if (rand < 0.34f){
				StartSwiping();
			} else if (rand < 0.40f && behaviorState != BehaviorStates.SNAPPING){
				StartSnapping();
			} else if (rand < 0.50f && behaviorState != BehaviorStates.BEAM_DOWN){
				StartBeamDown();
			} else if (rand < 0.85f){
				StartBeamAcross();
			} else {
				StartFlying();
			}
		}
	}
	
	private void StartIdle(){
		
		behaviorState = BehaviorStates.IDLE;
		// Idle lasts 50 to 75 frames before the next move is chosen.
		AnimationFrame = UnityEngine.Random.Range(50f, 75f);
		
	}
	
	private void StartFlying(){
		// Picks a random point in the arena band and rerolls up to 100 times so the target is at
		// least 3 units away; after 100 tries the last roll is kept.
		FlyingDestination = new Vector2(UnityEngine.Random.Range(3f, 12f), UnityEngine.Random.Range(-4f, -8f));
		int tries = 0;
		while ((FlyingDestination - (Vector2)position).magnitude < 3 && tries < 100){
			FlyingDestination = new Vector2(UnityEngine.Random.Range(3f, 12f), UnityEngine.Random.Range(-4f, -8f));
			tries++;
		}
		
		behaviorState = BehaviorStates.FLYING;
	}

	private void StartAvoidBounce(){
		// Flies toward the far side: x 12 if the boss is in the left half of the tile map,
		// otherwise x 3, at the current height.
		if (position.x < level.tiles.tileWidth * level.tiles.tileCols / 2f){
			FlyingDestination = new Vector2(12, position.y);
		} else {
			FlyingDestination = new Vector2(3, position.y);
		}
		behaviorState = BehaviorStates.AVOID_BOUNCE;
	}
	
	private void StartSnapping(){
		IsPreAttack = true;
		behaviorState = BehaviorStates.SNAPPING;
		AnimationFrame = 0;
		ShotPurpleSpell = false;
		facingRight = level.chris.position.x > position.x;
		
		SnapCount = 0;
		// The number of snaps before the next move: 2 normally, 5 in mean mode.
		SnapCountTilChange = 2;
		if (level.gm.gameData.IsMeanMode()){
			SnapCountTilChange = 5;
		}
	}
	
	private void StartBeamAcross(){
		behaviorState = BehaviorStates.BEAM_ACROSS;
		AnimationFrame = 0;
		
		// Lines up on the side opposite the player, 1 unit below the player's height, so the beam
		// sweeps across toward them.
		if (level.chris.position.x < 8.05f){
			FlyingDestination = new Vector2(14, level.chris.position.y - 1);
		} else {
			FlyingDestination = new Vector2(2, level.chris.position.y - 1);
		}

		IsPreAttack = true;
	}
	
	private void StartBeamDown(){
		behaviorState = BehaviorStates.BEAM_DOWN;
		AnimationFrame = 0;
		
		// Goes to the top corner on the side opposite the player, at y -5, before sweeping back
		// across.
		if (level.chris.position.x < 8.05f){
			FlyingDestination = new Vector2(16, -5);
		} else {
			FlyingDestination = new Vector2(2, -5);
		}
		
		IsPreAttack = true;
	}
	
	
	private void StartSwiping(){
		behaviorState = BehaviorStates.SWIPING;
		AnimationFrame = 0;

		IsPreAttack = true;
	}
	
	/// <summary>
	/// Called once per Move. Each state branch sets velocity for FixedUpdateMovement and ends by
	/// calling ChooseNextMove when its time or distance condition is met.
	/// </summary>
	private void CombatMovement(float deltaTimeRate){
		if (CombatPhase == 0){
			return;
		}

		// he laughs if chris dies
		if (behaviorState != BehaviorStates.DYING && level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE){
			behaviorState = BehaviorStates.LAUGHING;
			velocity = new Vector2(0, 0);
			if (laserStream != null){
				level.RemoveMonster(laserStream);
				laserStream = null;
			}
			
		}
		
		if (behaviorState == BehaviorStates.IDLE){
			velocity = new Vector2(0, 0);
			
			facingRight = level.chris.position.x > position.x;
			
			AnimationFrame -= deltaTimeRate;
	
			if (AnimationFrame <= 0){
				AnimationFrame = 0;
				ChooseNextMove();
			}
		} else if (behaviorState == BehaviorStates.FLYING){
			// Flies at a fixed speed of 5 (6 in mean mode) and arrives within 1 unit. The
			// normalized direction keeps speed constant whatever the distance.
			velocity = (FlyingDestination - (Vector2)position).normalized * 5;
			if (level.gm.gameData.IsMeanMode()){
				velocity *= 1.2f;
			}
			facingRight = velocity.x > 0;
		
			
			if ((FlyingDestination - (Vector2)position).magnitude < 1){
				ChooseNextMove();
			}
		} else if (behaviorState == BehaviorStates.AVOID_BOUNCE){
			velocity = (FlyingDestination - (Vector2)position).normalized * 10;
			facingRight = velocity.x > 0;
		
			
			if ((FlyingDestination - (Vector2)position).magnitude < 1){
				ChooseNextMove();
			}
		} else if (behaviorState == BehaviorStates.SWIPING){

			// Moves vertically at speed 5 until the boss's y is between 2 below the player's y and
			// the player's y, then stops and plays the wind-up sound.
			if (IsPreAttack){
				facingRight = level.chris.position.x > position.x;
				if (position.y >= level.chris.position.y - 2 && position.y <= level.chris.position.y){
					IsPreAttack = false;
					velocity = new Vector2(0, 0);
					SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource, 0.8f, 0.8f, 1.5f, 1.5f, true, position);
				} else if (position.y < level.chris.position.y - 2){
					velocity = new Vector2(0, 5);
				} else {
					velocity = new Vector2(0, -5);
				}
			} else if (IsPostAttack){
				velocity = new Vector2(0, 0);
				AnimationFrame -= deltaTimeRate;
				if (AnimationFrame < 0){
					AnimationFrame = 0;
					ChooseNextMove();
				}
			} else {
				// After 24 wind-up frames the boss dashes at speed 15 toward the side it faces.
				// The kick sound plays only on the first dash frame, while velocity.x is still 0.
				// Passing x 14.2 or x 2 starts a 12-frame post-attack hold.
				AnimationFrame += deltaTimeRate;
				if (AnimationFrame > 24){
					if (velocity.x == 0){
						SoundManager.PlaySound(level.gm.soundManager.propulsionKickSound, view.audioSource, 0.8f, 0.8f, 1.5f, 1.5f, true, position);
					}
					if (facingRight){
						velocity = new Vector2(15, 0);
					} else {
						velocity = new Vector2(-15, 0);
					}
					if (facingRight && position.x > 14.2f){
						velocity = new Vector2(0, 0);
						AnimationFrame = 12;
						IsPostAttack = true;
					} else if (!facingRight && position.x < 2){
						velocity = new Vector2(0, 0);
						AnimationFrame = 12;
						IsPostAttack = true;
					}
				}
			}

		} else if (behaviorState == BehaviorStates.SNAPPING){
			velocity = new Vector2(0, 0);
			AnimationFrame += deltaTimeRate;
			
			// A 20-frame wind-up, after which AnimationFrame restarts at 0 for the snap cycle.
			if (IsPreAttack){
				if (AnimationFrame > 20){
					IsPreAttack = false;
					AnimationFrame = 0;
				}
				
			} else {
				// At frame 18 of each snap cycle, one big spell is fired straight at the centre of
				// the player's hitbox at speed 15, from a point near the boss's hand with six
				// sparks. ShotPurpleSpell limits it to one per cycle.
				if (AnimationFrame > 18 && !ShotPurpleSpell){
					ShotPurpleSpell = true;
					SoundManager.PlaySound(level.gm.soundManager.snapSound, view.audioSource, 1, 1, 1, 1, true, position);
					
					Vector2 spellLocation = new Vector2(position.x + (facingRight ? 1.12f : -1.12f), position.y + 2.84f);
					Util.ThrowOffPurpleSpark(spellLocation, level);
					Util.ThrowOffPurpleSpark(spellLocation, level);
					Util.ThrowOffPurpleSpark(spellLocation, level);
					Util.ThrowOffPurpleSpark(spellLocation, level);
					Util.ThrowOffPurpleSpark(spellLocation, level);
					Util.ThrowOffPurpleSpark(spellLocation, level);
						
					PurpleSpellModel spell = new PurpleSpellModel(level, spellLocation.x, spellLocation.y);
					spell.isBig = true;
					spell.movementStyle = PurpleSpellModel.MovementStyles.DIRECT;
					spell.velocity = (level.chris.GetHitbox(false).center - spellLocation).normalized * 15;
					level.AddMonster(spell);
					spell.PlayAnimation("Open");
				}
				
				// Each 30-frame cycle counts one snap. Until the limit is reached, the boss turns
				// toward the player again and repeats.
				if (AnimationFrame > 30){
					SnapCount++;
					if (SnapCount >= SnapCountTilChange){
						ChooseNextMove();
					} else {
						facingRight = level.chris.position.x > position.x;
						AnimationFrame = 0;
						ShotPurpleSpell = false;
					}
				}
			}
			
		} else if (behaviorState == BehaviorStates.BEAM_ACROSS){
			// Moves at speed 10 to the line-up point, then faces the player before firing.
			if (IsPreAttack){
				velocity = (FlyingDestination - (Vector2)position).normalized * 10;
				facingRight = velocity.x > 0;
				
				if ((FlyingDestination - (Vector2)position).magnitude < 1){
					AnimationFrame = 0;
					IsPreAttack = false;
					facingRight = level.chris.position.x > position.x;
				}
			} else {
				velocity = new Vector2(0, 0);
				AnimationFrame += deltaTimeRate;
				// The beam spawns at frame 36, 9.5 units to the facing side, with length 18 and
				// angle 90 or 270. It is removed after frame 96, and the next move comes after
				// frame 104. Sparks fly from frame 24 to 96.
				if (AnimationFrame > 36 && laserStream == null){
					SoundManager.PlaySound(level.gm.soundManager.laserStreamSound, view.audioSource, 0.6f, 0.7f, 1.2f, 1.4f, true, position);
			
					laserStream = new LaserStreamModel(level, position.x + (facingRight ? 9.5f : -9.5f), position.y + 3.5f);
					laserStream.length = 18;
					laserStream.angle = (facingRight ? 90 : 270);
					laserStream.isPurple = true;
					laserStream.SetInFront(true);
					level.AddMonster(laserStream);
				}
				if (AnimationFrame > 96 && laserStream != null){
					view.audioSource.Stop();
					level.RemoveMonster(laserStream);
					laserStream = null;
				}
				
				if (AnimationFrame > 24 && AnimationFrame <= 96){
					Util.ThrowOffPurpleSpark(new Vector2(position.x + (facingRight ? 0.5f : -0.5f), position.y + 3.5f), level);
				}
				
				if (AnimationFrame > 104){
					ChooseNextMove();
				}
			}

		} else if (behaviorState == BehaviorStates.BEAM_DOWN){
			if (IsPreAttack){
				velocity = (FlyingDestination - (Vector2)position).normalized * 10;
				facingRight = velocity.x > 0;
				
				if ((FlyingDestination - (Vector2)position).magnitude < 1){
					AnimationFrame = 0;
					IsPreAttack = false;
					// Faces right when the boss ended up on the left (x below 7), so the sweep
					// crosses the arena.
					facingRight = position.x < 7;
				}
			} else {
				// While firing, the boss drifts sideways at speed 6 and the beam is moved each
				// frame to stay 1.5 units ahead of it.
				if (facingRight){
					velocity = new Vector2(6, 0);
				} else {
					velocity = new Vector2(-6, 0);
				}
				
				AnimationFrame += deltaTimeRate;
				// The beam spawns at frame 8, pointing down (angle 180, length 14) from 4.7 below
				// position. It ends after frame 104, and the next move comes after frame 114.
				if (AnimationFrame > 8 && laserStream == null){
					SoundManager.PlaySound(level.gm.soundManager.laserStreamSound, view.audioSource, 0.6f, 0.7f, 1.2f, 1.4f, true, position);
			
					laserStream = new LaserStreamModel(level, position.x + (facingRight ? 1.5f : -1.5f), position.y - 4.7f);
					laserStream.length = 14;
					laserStream.angle = 180;
					laserStream.isPurple = true;
					laserStream.SetInFront(true);
					level.AddMonster(laserStream);
				}
				
				
				if (AnimationFrame > 104 && laserStream != null){
					view.audioSource.Stop();
					level.RemoveMonster(laserStream);
					laserStream = null;
				}
				
				if (AnimationFrame > 24 && AnimationFrame <= 104){
					Util.ThrowOffPurpleSpark(new Vector2(position.x + (facingRight ? 1.5f : -1.5f), position.y + 2.3f), level);
				}
				if (laserStream != null){
					laserStream.position.x = position.x + (facingRight ? 1.5f : -1.5f);
				}
				
				if (AnimationFrame > 114){
					ChooseNextMove();
				}
			}
		} else if (behaviorState == BehaviorStates.DYING){
			// The step is 1 per call, so AnimationFrame stays whole and the modulo test can match.
			// If an explosion at frame 12 redraws the gap as 10, the next one lands at frame 20.
			AnimationFrame++;
			if (AnimationFrame % FramesTilExplosion == 0 && AnimationFrame <= 480){
				CreateExplosion();
			}
			
			velocity = new Vector2(0, 0);
			// From frame 480 on, the victory script is started on each call.
			if (AnimationFrame >= 480){
				level.StartVictoryScript();
			}
		}
	}
	
	private void CreateExplosion(){
		FramesTilExplosion = UnityEngine.Random.Range(9, 15);
		// Places a still, fading explosion at a random point within the body's width and height,
		// then rumbles and plays a global impact sound.
		ParticleModel explosion = new ParticleModel("Explosion", level, position.x + UnityEngine.Random.Range(-1.8f, 1.8f), position.y + UnityEngine.Random.Range(0f, CountJuniorBossModel.BOSS_HEIGHT));
		explosion.velocity.x = 0;
		explosion.velocity.y = 0;
		explosion.ay = 0;
		explosion.timeToLive = 16;
		explosion.fadeOut = true;
		explosion.inFront = true;
		level.AddParticle(explosion);
		
		Util.Rumble(0.5f, 1);
		
		level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.fireballLandBigSound, 0.9f, 1, 0.8f, 1.2f, false);
	}

	/// <summary>
	/// Draws the body and a second object for the wings. It reads the outer model's private state
	/// to choose sprites, and must be undrawn through Undraw so the wing object is destroyed too.
	/// </summary>
	private class CountJuniorBossView : MonsterView {

		private CountJuniorBossModel countJuniorBossModel;

		public float frame;
		public float laughFrame;
		public float wingFrame;
		private Component wingsPrefab;
		private SpriteRenderer wingsRenderer;

		public CountJuniorBossView (CountJuniorBossModel monsterModel, float startX, float startY) : base (monsterModel, startX, startY)
		{
			countJuniorBossModel = monsterModel;
			
			// The wing object is a separate copy of the monster prefab, drawn one sorting step
			// behind the body so the wings show behind it.
			wingsPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			wingsRenderer = wingsPrefab.GetComponent<SpriteRenderer>();
			wingsRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			
			int sortingOrder = spriteRenderer.sortingOrder;
			wingsRenderer.sortingOrder = sortingOrder;
			spriteRenderer.sortingOrder = sortingOrder + 1;
			
			MonsterView.maxMonsterId++;
		}
		
		public override void Update(){
			
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
			
			
			if (countJuniorBossModel.facingRight){
				spriteRenderer.flipX = true;
				
			} else {
				spriteRenderer.flipX = false;
			}
			

			// Resets laughFrame whenever the boss is not laughing, so each laugh starts from its
			// opening sprite.
			if (countJuniorBossModel.behaviorState != CountJuniorBossModel.BehaviorStates.LAUGHING){
				laughFrame = 0;
			}
			
			// The hover loop covers idle, flying, avoiding and the wind-up of every attack. It
			// runs 28 frames, 7 per sprite, and shows the wings.
			if (countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.IDLE || 
				countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.FLYING ||
				(countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.SWIPING && countJuniorBossModel.IsPreAttack) ||
				(countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.BEAM_ACROSS && countJuniorBossModel.IsPreAttack) ||
				(countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.BEAM_DOWN && countJuniorBossModel.IsPreAttack) || 
				(countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.SNAPPING && countJuniorBossModel.IsPreAttack) ||
				countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.AVOID_BOUNCE
				){
				frame += deltaTimeRate;
				if (frame > 28){
					frame -= 28;
				}
				
				if (frame < 7){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[0];
				} else if (frame < 14){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[1];
				} else if (frame < 21){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[2];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[3];
				}
				
				wingsRenderer.enabled = true;
				
			} else if (countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.LAUGHING){
				laughFrame += deltaTimeRate;

				// The opening sprite shows for 4 frames, then a 16-frame loop of four 4-frame
				// sprites.
				if (laughFrame < 4){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[38];
					
				} else if (laughFrame%16 < 4){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[8];
				} else if (laughFrame%16 < 8){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[9];
				} else if (laughFrame%16 < 12){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[37];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[9];
				}
				
				wingsRenderer.enabled = true;
				
			} else if (countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.SNAPPING){
				
				if (countJuniorBossModel.AnimationFrame < 6){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[18];
				} else if (countJuniorBossModel.AnimationFrame < 18){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[19];
				} else if (countJuniorBossModel.AnimationFrame < 24){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[20];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[21];
				}
				
				wingsRenderer.enabled = true;
				
			} else if (countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.SWIPING){
				// The post-attack hold counts down from 12, so its first sprite shows only in the
				// last 6 frames of the hold.
				if (countJuniorBossModel.AnimationFrame < 6 && countJuniorBossModel.IsPostAttack){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[27];
				} else if (countJuniorBossModel.IsPostAttack){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[26];
				} else if (countJuniorBossModel.AnimationFrame < 6){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[22];
				} else if (countJuniorBossModel.AnimationFrame < 24){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[23];
				} else if (countJuniorBossModel.AnimationFrame < 29){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[24];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[25];
				}
				
				wingsRenderer.enabled = false;
				
			} else if (countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.BEAM_ACROSS){
				if (countJuniorBossModel.AnimationFrame < 8){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[32];
				} else if (countJuniorBossModel.AnimationFrame < 36){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[33];
				} else if (countJuniorBossModel.AnimationFrame > 96){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[36];
				} else if (countJuniorBossModel.AnimationFrame%16 < 8){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[34];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[35];
				}
				
				wingsRenderer.enabled = false;
				
			} else if (countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.BEAM_DOWN){
				if (countJuniorBossModel.AnimationFrame < 8){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[28];
				} else if (countJuniorBossModel.AnimationFrame > 104){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[31];
				} else if (countJuniorBossModel.AnimationFrame%16 < 8){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[29];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[30];
				}
				
				wingsRenderer.enabled = false;
				
			} else if (countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.DYING){
				// The 28-frame death loop shows eight sprites for 3.5 frames each.
				if (countJuniorBossModel.AnimationFrame%28 < 3.5){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[10];
				} else if (countJuniorBossModel.AnimationFrame%28 < 7){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[11];
				} else if (countJuniorBossModel.AnimationFrame%28 < 10.5){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[12];
				} else if (countJuniorBossModel.AnimationFrame%28 < 14){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[13];
				} else if (countJuniorBossModel.AnimationFrame%28 < 17.5){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[14];
				} else if (countJuniorBossModel.AnimationFrame%28 < 21){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[15];
				} else if (countJuniorBossModel.AnimationFrame%28 < 24.5){
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[16];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[17];
				}
				
				wingsRenderer.enabled = false;
			}
			
			float overrideLightingMultiplier = 1.0f;
			// FadeIn starts at 240, so the boss stays black (multiplier 0) while the timer is
			// above 120, then brightens linearly; at 60 the multiplier is 0.5. While dying, the
			// multiplier rises from 1 to 2 over 480 frames.
			if (countJuniorBossModel.FadeTimer > 0){
				float multiplier = 0;
				if (countJuniorBossModel.FadeTimer <= 120){
					multiplier = 1.0f - (countJuniorBossModel.FadeTimer / 120.0f); 
				}
				overrideLightingMultiplier = multiplier;
			} else if (countJuniorBossModel.behaviorState == CountJuniorBossModel.BehaviorStates.DYING){
				float multiplier = 0;
				if (countJuniorBossModel.AnimationFrame < 480){
					multiplier = countJuniorBossModel.AnimationFrame / 480.0f;
				}
				overrideLightingMultiplier = 1 + multiplier;
			} else {
				forceTint = Color.black;
			}
			
			ShowWings(deltaTimeRate, overrideLightingMultiplier);
			
			if (countJuniorBossModel.BlinkingInvulnerableTimer > 0){
				// Uses the parity of the whole part of the blink timer, so the body and wings are
				// hidden on every other fixed-step frame.
				int modulation = ((int)countJuniorBossModel.BlinkingInvulnerableTimer) % 2;
				if (modulation == 0){
					spriteRenderer.enabled = true;
				} else {
					spriteRenderer.enabled = false;
					wingsRenderer.enabled = false;
				}
			} else {
				spriteRenderer.enabled = true;
			}
			
			
			UpdateShadingAndLighting(null, null, false, false, overrideLightingMultiplier);
		}
		
		/// <summary>
		/// Advances the wing animation faster the faster the boss moves: 0.8 plus speed/5 per
		/// frame, so at speed 5 that is 1.8 per frame over a 20-frame cycle. The wing object
		/// follows the body's position, scale and flip, and gets the same lighting multiplier.
		/// </summary>
		private void ShowWings(float deltaTimeRate, float forceLightingMultiplier){
			
			if (wingsRenderer.enabled){
				float renderMod = (deltaTimeRate * 0.8f + (deltaTimeRate * (countJuniorBossModel.velocity.magnitude / 5)));
				wingFrame += renderMod;
				if (wingFrame > 20){
					wingFrame -= 20;
				}
				
				if (wingFrame < 5){
					wingsRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[4];
				} else if (wingFrame < 10){
					wingsRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[5];
					// Plays the flap only if the channel is silent or more than 0.2 seconds into
					// its current sound, so flaps do not restart on every frame of this quarter.
					if (!audioSource3.isPlaying || audioSource3.time > 0.2f){
						SoundManager.PlaySound(monsterModel.level.gm.soundManager.wingFlapSound, audioSource3, 0.5f, 0.7f, 0.8f, 1.2f, true, monsterModel.position);
					}
				} else if (wingFrame < 15){
					wingsRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[6];
				} else {
					wingsRenderer.sprite = monsterModel.level.gm.spriteManager.countJrBoss[7];
				}
			}
			
			wingsPrefab.transform.position = monsterPrefab.transform.position;
			wingsPrefab.transform.localScale = monsterPrefab.transform.localScale;
			wingsRenderer.flipX = spriteRenderer.flipX;
			
			Color baseLightColor = Color.black;
			
			baseLightColor = monsterModel.level.view.GetLightingTint(spriteRenderer.bounds.center, monsterModel) * forceLightingMultiplier;
			Color flashColor = new Color(forceTint.r, forceTint.g, forceTint.b, 0);
			
			// The wing material colours are set only for shaded monsters, using the same lighting
			// multiplier as the body.
			if (monsterModel.shade){
				Color ambientColor = monsterModel.level.chrisAmbientLightColor * forceLightingMultiplier;
				wingsRenderer.material.SetColor("_AmbientColor", ambientColor);
				wingsRenderer.material.SetColor("_LightColor", baseLightColor);
				wingsRenderer.material.SetColor("_FlashColor", flashColor);
			}
		}
		
		/// <summary>
		/// The wing object is not part of the base view, so it is destroyed here along with it.
		/// </summary>
		public override void Undraw(){
			base.Undraw();
			UnityEngine.Object.Destroy (wingsPrefab.gameObject);
		}


	}

	public override void OnDamageChris(){


	}

	/// <summary>
	/// Contact stops hurting the player once the death sequence starts.
	/// </summary>
	public override bool CanHurtChris (){
		return behaviorState != BehaviorStates.DYING;
	}

	/// <summary>
	/// Entry point for level scripts. "Fight" sets phase 1 and IDLE before choosing, so the idle
	/// band is skipped: rand below 0.5 gives a swipe, up to 0.75 a snap, otherwise flying. "FadeIn"
	/// starts the 240-frame fade.
	/// </summary>
	public override void PlayAnimation (string animationName){

		if (animationName == "Idle"){
			behaviorState = BehaviorStates.IDLE;
		} else if (animationName == "Laugh"){
			SoundManager.PlaySound(level.gm.soundManager.roar1Sound, view.audioSource2, 1, 1, 2, 2, true, position);
			
			behaviorState = BehaviorStates.LAUGHING;
		} else if (animationName == "Fight"){
			CombatPhase = 1;
			behaviorState = BehaviorStates.IDLE;
			ChooseNextMove();
		} else if (animationName == "FadeIn"){
			SoundManager.PlaySound(level.gm.soundManager.growl1Sound, view.audioSource2, 1, 1, 1.3f, 1.3f, true, position);
			FadeTimer = 240;
		}
	}

	public override void Deactivate(){


	}

	public override Sharpness GetSharpness(){
		return Sharpness.SHARP;
	}

	public override int GetBossPortraitIndex(){
		return 12;
	}

	public override float GetDamageToChrisLevel(){
		return 1;
	}

	public override bool CanBeLightninged (){
		return behaviorState != BehaviorStates.DYING;
	}

}
