/*
 * Runs a boss idol that starts as a decoration, comes to life and fights. It is driven by a state
 * machine on behaviorState. PlayAnimation("ComeToLife") and then PlayAnimation("Fight") take it
 * out of its inert states. Each Move call counts down invulnerability, dispatches to one Move*
 * method for the current state, then calls FixedUpdateMovement. Floating around, it triggers lunge
 * or ceiling attacks and, once hp falls below two thresholds, blood sweeps that fill a shared
 * BloodPoolModel. Fatal damage switches it to explosions and then a fall that starts the victory
 * script. The nested view reads the model's state and timers every update to pick sprites, eye
 * animations and a blood-on-face overlay.
 */
using UnityEngine;

public class MayanIdolModel : MonsterModel
{
	/// <summary>
	/// Chosen by PlayAnimation and by the Move* methods; the view reads it every update to pick
	/// sprites and highlights.
	/// </summary>
	public BehaviorStates behaviorState;
	public BehaviorStates plannedAttack = BehaviorStates.LUNGE_ATTACK; //The attack he plans after spending some time preparing.

	/// <summary>
	/// Phase of the hover bob, in seconds; it wraps at 4, which is two full periods of the sine in
	/// MoveFloatingAround.
	/// </summary>
	public float hoverFrame = 0;

	/// <summary>
	/// Counted down in seconds (Time.deltaTime) while floating around; an attack starts once it
	/// reaches zero.
	/// </summary>
	public float AttackTimer = 0;
	/// <summary>
	/// Counted in fixed-step frames rather than seconds, so 1.2f*60 means 72 frames of wind-up.
	/// </summary>
	public float WaitToAttackTimer = 0;

	/// <summary>
	/// Frame counter for the blood sweep: 36 frames of mouth opening, then 24 frames of pouring
	/// before moving sideways.
	/// </summary>
	public float OpenMouthTimer = 0;
	/// <summary>
	/// Counts up in frames only while the idol sits at the right edge after a sweep; reaching 24
	/// ends the sweep.
	/// </summary>
	public float CloseMouthTimer = 0;

	/// <summary>
	/// Frames left of the death explosions.
	/// </summary>
	public float ExplodingTimer = 0;

	public const float IDOL_WIDTH = 2.8f;
	public const float IDOL_HEIGHT = 2.8f;

	/// <summary>
	/// Horizontal bounds the idol patrols and attacks between.
	/// </summary>
	private const float LEFT_LIMIT_X = 1f;
	private const float RIGHT_LIMIT_X = 14.95f;
	
	/// <summary>
	/// Cruising height that RETURN_TO_FLOATING_AROUND steers back to.
	/// </summary>
	private const float FLOATING_AROUND_Y = -2.0f;

	private bool floatingLeft = false;
	/// <summary>
	/// Number of blood sweeps started, 0 to 2; it picks which hp threshold comes next and which
	/// half of the pool to fill.
	/// </summary>
	private int bloodSweeps = 0;
	/// <summary>
	/// Created lazily by the first sweep and reused by the second, by blood drops and by the death
	/// drain.
	/// </summary>
	private BloodPoolModel bloodPool = null;
	/// <summary>
	/// Guards StartVictoryScript so it fires once while the dead idol keeps falling.
	/// </summary>
	private bool victory = false;
	private bool bloodStained = false; //Are we bloodstained?

	/// <summary>
	/// shadowScale starts at 0 and is raised by the view while the idol comes to life.
	/// </summary>
	public MayanIdolModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		dead = false;
		type = "mayan_idol";
		shadowScale = 0;
		hp = 50;
		maxHp = 50;
		// Mean mode raises both hp and maxHp, so the blood-sweep thresholds scale with it (66% of
		// 90 is 59.4).
		if (level.gm.gameData != null && level.gm.gameData.IsMeanMode())
		{
			hp = 90;
			maxHp = 90;
		}
		infront = true;
	}

	public enum BehaviorStates
	{
		DECORATION, COMING_TO_LIFE, RETURN_TO_FLOATING_AROUND, FLOATING_AROUND, PREPARING_ATTACK, CEILING_ATTACK, LUNGE_ATTACK, SWEEPING_BLOOD, EXPLODING, PRE_SWEEPING_BLOOD,
	}//end enum

	//Apply the damage of a pow to this monster
	public override void Damage(Pow pow)
	{
		// Damage is ignored until the idol has been made to fight.
		if (behaviorState == BehaviorStates.DECORATION || behaviorState == BehaviorStates.COMING_TO_LIFE)
			return;
		if (BlinkingInvulnerableTimer > 0)
			return;
		
		PlayDamageSound();

		// The roar is skipped while the second audio source is still busy, so repeated hits don't
		// restart it.
		if (!view.audioSource2.isPlaying)
			SoundManager.PlaySound(this.level.gm.soundManager.roar1Sound, view.audioSource2, .6f, .7f, .5f, .6f, true, this.position);

		// Pow damage is doubled; a pow dealing 5 removes 10 of the 50 hp.
		hp -= pow.damage * 2;
		// IsImmuneToHits and the early return above both check this timer, and the view blinks the
		// sprite while it runs.
		BlinkingInvulnerableTimer = pow.iframes;

		if (hp <= 0)
		{
			SoundManager.PlaySound(this.level.gm.soundManager.roar1Sound, view.audioSource2, .8f, .8f, .8f, .8f, true, this.position);
			hp = 0;
			velocity = new Vector2(0, 0);
			behaviorState = BehaviorStates.EXPLODING;
			ExplodingTimer = 120; //Each explosion has a delay of 6 frames. 120/6=20

			dead = true;
			// The pool drains only if at least one sweep has created it.
			if (bloodPool != null)
				bloodPool.PlayAnimation("Drain");
		} //end if
	}//end function

	//Is it possible to hit this monster with a given pow? Some monsters
	//(e.g. demons, gargoyles) may be immune to certain types of pows.
	public override bool IsImmuneToHits(Pow pow)
	{
		// Immune while blinking, otherwise the base rules decide.
		if (BlinkingInvulnerableTimer > 0)
			return true;
		return base.IsImmuneToHits(pow);
	}//end function

	//Create this monster's view
	public override void Draw()
	{
		view = new MayanIdolView(this, position.x, position.y);
	}//end function

	//Returns the hitbox for player->monster attacks
	public override Rect GetHitbox()
	{
		// Centered on position with the full 2.8 width but 0.4 less height, so it spans from 1.4
		// below the centre to 1.0 above it.
		Rect hitBox = new Rect(position.x - .5f * IDOL_WIDTH, position.y - .5f * IDOL_HEIGHT, IDOL_WIDTH, IDOL_HEIGHT - 0.4f);
		return hitBox;
	}//end function

	//Update this monster's position, and do any other actions that need to occur per frame
	public override void Move(bool blockControls)
	{
		// Fixed-step frames this update covers; with a fixedDeltaTime of 1/60 and a 1/30 frame
		// this is 2, so frame-based timers stay frame-rate independent.
		float totalFrames = (Time.deltaTime / Time.fixedDeltaTime);
		if (BlinkingInvulnerableTimer > 0)
		{
			BlinkingInvulnerableTimer -= totalFrames;
			if (BlinkingInvulnerableTimer < 0)
				BlinkingInvulnerableTimer = 0;
		} //end if
		
		// Once dead, no Move* state method runs again; Damage has already set EXPLODING.
		if (dead)
		{
			if (behaviorState == BehaviorStates.EXPLODING)
			{
				// An explosion spawns on any update where the truncated timer is a multiple of 6,
				// starting at 120 itself; which later ones fire depends on the values the
				// countdown lands on.
				if ((int)ExplodingTimer %6 == 0)
					CreateExplosion();
				ExplodingTimer -= totalFrames;
				if (ExplodingTimer <= 0)
				{
					ExplodingTimer = 0;
					// After the explosions the state is no longer EXPLODING, so the else branch
					// below takes over and the idol falls.
					behaviorState = BehaviorStates.FLOATING_AROUND;
				}//end if	
			}//end if
			else
			{
				// Gravity of 0.75 per frame, capped at a falling speed of 14.
				velocity.y -= 1f * totalFrames * 0.75f;
				
				if (velocity.y < -14)
					velocity.y = -14;
				
				// Victory starts once the idol is 4 units below the bottom of the tile grid.
				if(position.y<-level.tiles.tileRows*level.tiles.tileHeight-4 && !victory)
				{
					victory = true;
					level.StartVictoryScript();
				}
			}
		}//end if
		else if (behaviorState == BehaviorStates.RETURN_TO_FLOATING_AROUND)
			MoveReturnToFloatingAround();
		else if (behaviorState == BehaviorStates.FLOATING_AROUND)
			MoveFloatingAround();
		else if (behaviorState == BehaviorStates.PREPARING_ATTACK)
			MovePreparingAttack();
		else if (behaviorState == BehaviorStates.LUNGE_ATTACK)
			MoveLungeAttack();
		else if (behaviorState == BehaviorStates.CEILING_ATTACK)
			MoveCeilingAttack();
		else if (behaviorState == BehaviorStates.PRE_SWEEPING_BLOOD)
			MovePreSweepingBlood();
		else if (behaviorState == BehaviorStates.SWEEPING_BLOOD)
			MoveSweepingBlood();

		// Applies whatever velocity the state methods left, which is why they set velocity rather
		// than position.
		FixedUpdateMovement();
	}//end function
	
	/// <summary>
	/// Steers back to the cruise height at speed 2 and snaps onto it within a 0.1 tolerance,
	/// keeping the current horizontal direction until the limit is reached.
	/// </summary>
	private void MoveReturnToFloatingAround()
	{
		if (position.y > FLOATING_AROUND_Y - 0.1f && position.y < FLOATING_AROUND_Y + 0.1f)
		{
			behaviorState = BehaviorStates.FLOATING_AROUND;
			velocity = new Vector2(0, 0);
			position.y = FLOATING_AROUND_Y;
			hoverFrame = 0; //Turns off the bob up/down motion
		} //into floatingaround
		else
		{
			//If we were going left, and we're still going left, move left
			//If we were going right, and we're still going right, move right
			//Otherwise, don't move at all left/right:
			if (floatingLeft && position.x > LEFT_LIMIT_X)
				velocity.x = -2;
			else if (!floatingLeft && position.x < RIGHT_LIMIT_X)
				velocity.x = 2;
			else
				velocity.x = 0;
			if (position.y <= FLOATING_AROUND_Y - 0.1f)
				velocity.y = 2;
			else
				velocity.y = -2;
		}//end else
	}//end function

    /// <summary>
    /// Patrols between the limits at speed 6 (9 in mean mode), bobbing vertically, and decides when
    /// to attack or sweep blood.
    /// </summary>
    private void MoveFloatingAround()
    {
        if ( floatingLeft )
			velocity.x = -6;
		else
			velocity.x = 6;
		if (level.gm.gameData.IsMeanMode())
        {
			if ( floatingLeft )
				velocity.x = -6*1.5f;
			else
				velocity.x = 6*1.5f;
		}
        // Direction flips only on reaching a limit, so the idol overshoots by at most one update's
        // movement.
        if ( floatingLeft && position.x <= LEFT_LIMIT_X )
		     floatingLeft = false;
        if ( !floatingLeft && position.x >= RIGHT_LIMIT_X )
		     floatingLeft = true;
		
		//Bouncing up and down while we fly around:
		
		hoverFrame += Time.deltaTime;
		if (hoverFrame > 4.0f)
		{
			hoverFrame -= 4.0f;
		}//endif

		// sin(hoverFrame·π)/24 is added straight to position each update, so the offset per update
		// peaks at about 0.042 and the bob repeats every 2 seconds of hoverFrame.
		float moveVertical = (Mathf.Sin(hoverFrame * (180 * Mathf.Deg2Rad) )) / 24;
		
		position.y += moveVertical;
		
		AttackTimer -= Time.deltaTime;
		// An attack needs the timer expired and Chris more than 4.5 units away horizontally; if he
		// stays within that band the idol keeps floating with the timer below zero.
		if (AttackTimer <= 0 && ( level.chris.position.x < position.x-4.5f || level.chris.position.x > position.x+4.5f )) {
			//Preparing attack!
			WaitToAttackTimer = 1.2f*60;
			
			if (level.gm.gameData.IsMeanMode())
				WaitToAttackTimer = 45;
			
			velocity = new Vector2(0, 0);
			// Faces Chris; the attack methods read floatingLeft for their direction.
			if ( level.chris.position.x < position.x )
				floatingLeft = true;
			else
				floatingLeft = false;
			// A floating or morphing Chris gets the horizontal ceiling sweep; otherwise the idol
			// lunges down.
			if (level.chris.FloatState == ChrisModel.FloatStateEnum.MORPH_IN || level.chris.FloatState == ChrisModel.FloatStateEnum.FLOATING) {
					plannedAttack = BehaviorStates.CEILING_ATTACK;
			}//endif
			else {
				plannedAttack = BehaviorStates.LUNGE_ATTACK;
			}//end else
			behaviorState = BehaviorStates.PREPARING_ATTACK;
		}//end if
		else {
			// Blood sweeps are only checked when no attack starts and the idol is within 0.2 of
			// the left limit. With maxHp 50 the first needs hp below 33, the second below 16.5.
			if (position.x <= LEFT_LIMIT_X + 0.2f && bloodSweeps == 0 && hp < maxHp * 0.66) {
				OpenMouthTimer = 36;
				CloseMouthTimer = 0;
				behaviorState = BehaviorStates.PRE_SWEEPING_BLOOD;
				velocity = new Vector2(0, 0);
			} else if (position.x <= LEFT_LIMIT_X + 0.2f && bloodSweeps == 1 && hp < maxHp * 0.33) {
				OpenMouthTimer = 36;
				CloseMouthTimer = 0;
				behaviorState = BehaviorStates.PRE_SWEEPING_BLOOD;
				velocity = new Vector2(0, 0);
			}//end else
		}//end else
		
	}//end function

	/// <summary>
	/// Holds still, then draws back, while WaitToAttackTimer counts down in frames, then launches
	/// plannedAttack.
	/// </summary>
	private void MovePreparingAttack()
	{
		// Reset on every update of the wind-up, so the 5 s (2.5 s mean) countdown starts only once
		// the idol is floating again.
		AttackTimer = 5f;
		if (level.gm.gameData.IsMeanMode())
			AttackTimer = 2.5f;
		
		velocity = new Vector2(0, 0);
		WaitToAttackTimer -= Time.deltaTime / Time.fixedDeltaTime;

		// Ceiling attacks launch horizontally at 15; lunges launch straight down at 16, and
		// MoveLungeAttack adds the sideways motion.
		if (WaitToAttackTimer <= 0) {
			WaitToAttackTimer = 0;
			behaviorState = plannedAttack;
			if (behaviorState == BehaviorStates.CEILING_ATTACK) {
				if (floatingLeft)
					velocity = new Vector2(-15f, 0);
				else
					velocity = new Vector2(15f, 0);
			} //endif
			else {
				if (floatingLeft) {
					velocity = new Vector2(0f, -16f);
				} //endif
				else {
					velocity = new Vector2(0f, -16f);
				} //end else
			} //end else
		} //endif
		else {
			//Drawing back from Chris while we prepare for the attack:
			if (WaitToAttackTimer > 40) {
				// Only while more than 40 frames remain, i.e. the first 32 of 72 frames (5 of 45
				// in mean mode). The idol drifts away from Chris: sideways for a ceiling attack,
				// up and back for a lunge.
				if (plannedAttack == BehaviorStates.CEILING_ATTACK) {
					if (floatingLeft) {
						velocity.x = 0.1f * 6;
					} //endif
					else {
						velocity.x = -0.1f * 6;
					} //end else
				} //endif
				else {
					if (floatingLeft) {
						velocity = new Vector2(0.041f * 6, 0.1f * 6);
					} //endif
					else {
						velocity = new Vector2(-0.041f * 6, 0.1f * 6);
					} //end else
				} //end else
			}//end outer if

		}//end else
	}//end function

	/// <summary>
	/// Flies at constant speed until it reaches the limit in its direction of travel, then returns
	/// to cruising.
	/// </summary>
	private void MoveCeilingAttack()
	{
		if (velocity.x > 0 && position.x >= RIGHT_LIMIT_X) {
			velocity = new Vector2(0, 0);
			behaviorState = BehaviorStates.RETURN_TO_FLOATING_AROUND;
		} //endif
		else if (velocity.x < 0 && position.x <= LEFT_LIMIT_X) { 
			velocity = new Vector2(0, 0);
			behaviorState = BehaviorStates.RETURN_TO_FLOATING_AROUND;
		} //endif
	}//end function

	/// <summary>
	/// Upward acceleration of 0.5 per frame takes vertical speed from -16 to 16 in 64 frames, a
	/// downward swoop and climb. Horizontal speed ramps up to 7 in the first part, holds at 7, then
	/// ramps back toward 0.
	/// </summary>
	private void MoveLungeAttack()
	{
		float totalFrames = (Time.deltaTime / Time.fixedDeltaTime);
		// Full sideways speed while vertical speed is between -12 and 12.
		if (velocity.y > -12 && velocity.y < 12) {
			if (floatingLeft)
				velocity.x = -7f;
			else
				velocity.x = 7f;
		} //endif
		else if (velocity.y <= -12) {
			if (floatingLeft) {
				if (velocity.x > -7)
					velocity.x -= totalFrames * 0.5f;
			} else {
				if (velocity.x < 7)
					velocity.x += totalFrames * 0.5f;
			}
		} else {
			if (floatingLeft) {
				if (velocity.x < 0)
					velocity.x += totalFrames * 0.5f;
			} else {
				if (velocity.x > 0)
					velocity.x -= totalFrames * 0.5f;
			}
		} //end else

		//Don't want do to MASSIVE damage when Idol hits the wall...
		if (velocity.x > 0 && position.x >= RIGHT_LIMIT_X)
			{velocity.x = 0;}
		else if (velocity.x < 0 && position.x <= LEFT_LIMIT_X)
			{velocity.x = 0;}
		
		// The exit check below needs this to reach 16; the lunge has no other end condition.
		velocity.y += totalFrames * 0.5f;
		
		if (velocity.y >= 16) {
			velocity = new Vector2(0, 0);
			behaviorState = BehaviorStates.RETURN_TO_FLOATING_AROUND;
		} //endif
	}//end function

	/// <summary>
	/// Holds still while the mouth opens for 36 frames; the view shows the opening sprites once 12
	/// or fewer remain.
	/// </summary>
	private void MovePreSweepingBlood()
	{
		velocity = new Vector2(0, 0);
		if (OpenMouthTimer > 0) {
			OpenMouthTimer -= Time.deltaTime / Time.fixedDeltaTime;
			if (OpenMouthTimer <= 0) {
				// OpenMouthTimer is reused as the 24-frame pour countdown for SWEEPING_BLOOD, and
				// the sweep is counted here before it starts.
				OpenMouthTimer = 24f;
				CloseMouthTimer = 0;
				behaviorState = BehaviorStates.SWEEPING_BLOOD;
				bloodSweeps++;
				velocity = new Vector2(0, -3);
			}//end if
		}//end if
	}//end function
	
	/// <summary>
	/// Descends to 2.4 below cruise height, pours for 24 frames, then slides right while blood
	/// drops fill the pool. It returns to cruising after 24 frames at the right edge.
	/// </summary>
	private void MoveSweepingBlood()
	{
		if (position.y > FLOATING_AROUND_Y - 2.4f)
			velocity = new Vector2(0, -3);
		else {
			if (OpenMouthTimer > 0) {
				velocity = new Vector2(0, 0);
				OpenMouthTimer -= Time.deltaTime / Time.fixedDeltaTime;
				// The pour sound starts in the last 14 frames of the pour and is not restarted
				// while already playing.
				if (OpenMouthTimer < 14 && !view.audioSource.isPlaying) {
					SoundManager.PlaySound(this.level.gm.soundManager.pourSound, view.audioSource, 0.7f, 0.8f, 1f, 1f, true, this.position);
				}
			}//end if
			// From here bloodStained stays true, switching the view to stained sprites for the
			// rest of the fight.
			if (OpenMouthTimer <= 0) {
				bloodStained = true;
				// Acceleration of 0.2 per update, not per frame, up to speed 6.
				if (velocity.x < 6f) {
					velocity.x += 0.2f;
				}//end if
				// Stops 1 unit short of the right limit; within 4 units it brakes by 0.3 per
				// update while faster than 0.4.
				if (position.x >= RIGHT_LIMIT_X - 1) {
					velocity = new Vector2(0, 0);
					CloseMouthTimer += Time.deltaTime / Time.fixedDeltaTime;
					if (CloseMouthTimer >= 24)
						behaviorState = BehaviorStates.RETURN_TO_FLOATING_AROUND;
				} else if (position.x >= RIGHT_LIMIT_X -4 && velocity.x > 0.4) {
					velocity.x -= 0.3f;
				}//end else if
				// Placed at x 0 and 5.95 below cruise height; added once, then shared by later
				// sweeps.
				if (bloodPool == null) {
					bloodPool = new BloodPoolModel(level, 0, FLOATING_AROUND_Y-5.95f);
					level.AddMonster(bloodPool);
				}//end if
				// Fill is linear in x across the patrol range: the first sweep fills 0 to 0.5, the
				// second 0.5 to 0.8. At the midpoint x 7.975 the first sweep gives 0.25.
				if (bloodSweeps == 1)
					bloodPool.PercentFilled = 0.5f * (position.x - LEFT_LIMIT_X) / (RIGHT_LIMIT_X - LEFT_LIMIT_X);
				else if (bloodSweeps == 2)
					bloodPool.PercentFilled = 0.5f + 0.3f * (position.x - LEFT_LIMIT_X) / (RIGHT_LIMIT_X - LEFT_LIMIT_X);
			}//end if
			// A drop spawns every update from the last 7 pour frames until CloseMouthTimer starts
			// counting at the right edge. Drops take the idol's velocity and the pool reference
			// current at that moment.
			if (OpenMouthTimer < 7 && CloseMouthTimer == 0) {
				BloodDropModel blood = new BloodDropModel(level, position.x + 0.07f, position.y - 1.28f);
				// The drop's previous x is shifted back by 0.02 of the velocity.
				blood.prePosition.x -= velocity.x * 0.02f;
				blood.velocity = velocity;
				blood.bloodPool = bloodPool;
				level.AddMonster(blood);
			}//end if
		}//end else
	}//end function

	//Called whenever this monster damages Chris. Should be overridden by child classes
	public override void OnDamageChris()
	{
	}//end function

    //Play an animation on this monster (only used by some monster types)
    public override void PlayAnimation( string animationName )
	{	
		// Growl and state change only; the view grows the idol while COMING_TO_LIFE.
		if (animationName == "ComeToLife")
		{
			SoundManager.PlaySound(this.level.gm.soundManager.growl1Sound, view.audioSource2, 0.8f, 0.8f, 1, 1, true, this.position);
			behaviorState = BehaviorStates.COMING_TO_LIFE;
		}//end if
		if (animationName == "Fight")
		{
			behaviorState = BehaviorStates.RETURN_TO_FLOATING_AROUND;
			// The first attack comes 5 s after the fight begins, 2 s in mean mode.
			AttackTimer = 5.0f;
			if (level.gm.gameData.IsMeanMode())
				AttackTimer = 2.0f;
		}//end if
	}//end function
	
	//Called when the monster is removed from play
	public override void Deactivate()
	{
	}//end function

	//Get the sharpness of this monster
	public override Sharpness GetSharpness()
	{
		return Sharpness.BLUNT;
	}//end function

	/// <summary>
	/// This and the next two overrides make the idol inert while it is decoration or coming to
	/// life.
	/// </summary>
	public override bool BlocksSpells()
	{
		if (behaviorState == BehaviorStates.DECORATION || behaviorState == BehaviorStates.COMING_TO_LIFE)
			return false;
		return true;
	} //endif

	public override bool CanBeLightninged()
	{
		if (behaviorState == BehaviorStates.DECORATION || behaviorState == BehaviorStates.COMING_TO_LIFE)
			return false;
		return true;
	} //endif

	//Returns false if this monster is not harmful right now
	public override bool CanHurtChris()
	{
		if (behaviorState == BehaviorStates.DECORATION || behaviorState == BehaviorStates.COMING_TO_LIFE)
			return false;
		return true;
	}//end function

	public override int GetBossPortraitIndex()
	{
		return 2;
	}//end function

	/// <summary>
	/// Explosions land within ±1.4 of the centre, half the idol's size, so they stay on its body.
	/// </summary>
	private void CreateExplosion()
	{
		//Spawn the explosion somewhere on the idol:
		ParticleModel particle = new ParticleModel("Explosion",
			this.level, 
			this.position.x + Random.Range(-1.4f,1.4f), 
			this.position.y + Random.Range(-1.4f,1.4f));
		particle.velocity.x = 0;
		particle.velocity.y = 0;
		particle.ay = 0; //this particle does not fall
		// Time is in frames, and ay 0 with zero velocity keeps the particle in place.
		particle.timeToLive = 16; //lasts for x frames
		particle.fadeOut = true;
		particle.inFront = true;
		this.level.AddParticle(particle);
		this.level.gm.soundManager.PlayGlobalSound(this.level.gm.soundManager.fireballLandBigSound, 0.9f, 1.0f, 0.8f, 1.2f, false);
		Util.Rumble(0.5f, 1f);
	}//end function

	/// <summary>
	/// Draws the idol from the model's state and timers each update, with a second sprite object
	/// for blood running down the face.
	/// </summary>
	private class MayanIdolView : MonsterView
	{
		private MayanIdolModel mayanIdolModel;
		public float frame = 0;
		/// <summary>
		/// A separate instance of the monster prefab, owned by this view and destroyed in Undraw.
		/// </summary>
		private Component bloodOnFacePrefab;
		private SpriteRenderer bloodOnFaceRenderer;
		private float scale = 1; //This is 1.1 when fully in effect.
		public MayanIdolView(MayanIdolModel monsterModel, float startX, float startY) : base( monsterModel, startX, startY )
		{
			mayanIdolModel = monsterModel;
			
			//--Spawn the monster prefab
			bloodOnFacePrefab = Object.Instantiate( monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			
			//--Alter the idol face
			this.bloodOnFaceRenderer = bloodOnFacePrefab.GetComponent<SpriteRenderer>();
			// Uses the main sprite's layer and one order higher, so the blood always draws over
			// the face.
			this.bloodOnFaceRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			this.bloodOnFaceRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
			
			maxMonsterId++;
		}//end function

		/// <summary>
		/// Every update the overlay is hidden and then re-enabled only in the sweeping branches.
		/// Sprites are picked from behaviorState and the timers, and the rest goes to
		/// UpdateShadingAndLighting unless the idol is still decoration.
		/// </summary>
		public override void Update()
		{
			// Fixed-step frames this update covers, used to advance the idle cycle.
			float totalFrames = (Time.deltaTime / Time.fixedDeltaTime);
			
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            string bodyAnimationNameToPlay = null;
            string spriteAnimationNameToPlay = null;
			// Hidden by default so it only appears during SWEEPING_BLOOD.
			bloodOnFaceRenderer.enabled = false;

			//-- Position the blood on face over the monster
			bloodOnFacePrefab.transform.position = monsterPrefab.transform.position;
			bloodOnFacePrefab.transform.localScale = monsterPrefab.transform.localScale;
			bloodOnFaceRenderer.flipX = spriteRenderer.flipX;
			
			Color lightingTint = monsterModel.level.view.GetLightingTint(monsterPrefab.transform.position, monsterModel);
			//Add forceTint to the ambient color
			Color forceNonAlpha = new Color(forceTint.r, forceTint.g, forceTint.b, 0);
			
			// The overlay's material gets the same ambient and light colours for shaded monsters.
			if (monsterModel.shade) {
				bloodOnFaceRenderer.material.SetColor("_AmbientColor", monsterModel.level.chrisAmbientLightColor + forceNonAlpha);
				bloodOnFaceRenderer.material.SetColor("_LightColor", lightingTint);
			} //endif
			
			if (mayanIdolModel.behaviorState == BehaviorStates.DECORATION) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[0];
				spriteRenderer.sortingLayerName = "TileDecorations";
				showHighlights = false;
				forceHighlightAlpha = 0f;
			} else if (mayanIdolModel.behaviorState == BehaviorStates.COMING_TO_LIFE) {
				// Grows by 0.0008 per update, not per frame, so reaching 1.1 takes 125 updates.
				if (scale < 1.1f) { //x0.1 increase over 125 updates
					scale += 0.0008f;
				}//end if
				else {
					scale = 1.1f;
				}//end else
				// Maps scale 1 to 1.1 onto shadow scale 0 to 3; at scale 1.05 the shadow is 1.5.
				mayanIdolModel.shadowScale = 3f * ((scale - 1f) / 0.1f);
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[1];
				spriteRenderer.sortingLayerName = "TileDecorations";
				if (forceHighlightAlpha < 1)
					forceHighlightAlpha += 0.01f;
				showHighlights = true;
				spriteAnimationNameToPlay = "MayanIdolEyes";
                bodyAnimationNameToPlay = "MayanIdolIdle";
			} //endif
			else {
				mayanIdolModel.shadowScale = 3f;
				spriteRenderer.sortingLayerName = "Monsters Front";
				
				// Two mouth-opening stages in the last 12 frames of PRE_SWEEPING_BLOOD: wider at 6
				// or fewer.
				if (mayanIdolModel.behaviorState == BehaviorStates.PRE_SWEEPING_BLOOD && mayanIdolModel.OpenMouthTimer <= 12) {
					if (mayanIdolModel.OpenMouthTimer <= 6) {
						if (!mayanIdolModel.bloodStained)
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[10];
						else
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[12];
						bodyAnimationNameToPlay = "MayanIdolOpenMouth2";
					}//end if
					else {
						if (!mayanIdolModel.bloodStained)
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[9];
						else
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[11];
						bodyAnimationNameToPlay = "MayanIdolOpenMouth1";
					}//end else
				}//end if
				else if (mayanIdolModel.behaviorState == BehaviorStates.SWEEPING_BLOOD) {
					// CloseMouthTimer counts up, so the three overlay stages play in reverse
					// order. The mouth sprite goes back to the half-open stage and the overlay
					// disappears from 20 frames.
					if (mayanIdolModel.CloseMouthTimer > 0) {
						if (mayanIdolModel.CloseMouthTimer >= 20) {
							if (!mayanIdolModel.bloodStained)
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[9];
							else
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[11];
							bodyAnimationNameToPlay = "MayanIdolOpenMouth1";
						}//end if
						else {
							if (!mayanIdolModel.bloodStained)
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[10];
							else
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[12];
							bodyAnimationNameToPlay = "MayanIdolOpenMouth2";
							
							bloodOnFaceRenderer.enabled = true;
							// Overlay stages by timer: 14 and up, 7 to 14, below 7.
							if (mayanIdolModel.CloseMouthTimer >= 14)
								bloodOnFaceRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[13];
							else if (mayanIdolModel.CloseMouthTimer >= 7)
								bloodOnFaceRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[14];
							else
								bloodOnFaceRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[15];
						}//end else
					}//end if
					else {
						if (!mayanIdolModel.bloodStained)
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[10];
						else
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[12];
						bodyAnimationNameToPlay = "MayanIdolOpenMouth2";
	
						bloodOnFaceRenderer.enabled = true;
						// During the pour OpenMouthTimer counts down from 24, so the overlay
						// advances through its three stages in order.
						if (mayanIdolModel.OpenMouthTimer >= 14)
							bloodOnFaceRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[13];
						else if (mayanIdolModel.OpenMouthTimer >= 7)
							bloodOnFaceRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[14];
						else
							bloodOnFaceRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[15];
					}//end else
				}//end if
				else {
					// The idle face cycles every 33 frames, 11 frames per sprite.
					frame += totalFrames;
					if (frame > 33) 
						frame -= 33;
					//Pareidolia = seeing faces in things like this  :  )
					
					if (!mayanIdolModel.bloodStained)
					{
						if (frame < 11)
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[1];
						else if (frame < 22)
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[4];
						else
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[5];
					}
					else
					{
						if (frame < 11)
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[6];
						else if (frame < 22)
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[7];
						else
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mayanIdol[8];
					}

					bodyAnimationNameToPlay = "MayanIdolIdle";
				}//end else
			}//end else

			// Scale stays at 1.1 after coming to life, since nothing else lowers it.
			spriteRenderer.gameObject.transform.localScale = new Vector3(scale, scale);
			
			if (mayanIdolModel.behaviorState != BehaviorStates.DECORATION) {
				if ( mayanIdolModel.BlinkingInvulnerableTimer > 0 ) {
					// While invulnerable the sprite shows on even truncated timer values and hides
					// on odd ones, blinking roughly every frame. Highlights are hidden with it.
					if ( ((int)mayanIdolModel.BlinkingInvulnerableTimer) % 2 == 0 )
						spriteRenderer.enabled = true;
					else
					{
						spriteRenderer.enabled = false;
						showHighlights = false;
					}
				} else
					spriteRenderer.enabled = true;
				
				if ( !mayanIdolModel.dead )
				{
					if (mayanIdolModel.behaviorState == BehaviorStates.FLOATING_AROUND) {
						// Over the last 2 s before an attack the eye glow ramps from 0.3 to 1; at
						// 1 s left it is 0.3 + 0.7·0.5 = 0.65.
						if (mayanIdolModel.AttackTimer < 2) {
							forceHighlightAlpha = 0.3f + 0.7f*((2-mayanIdolModel.AttackTimer)/2);
							spriteAnimationNameToPlay = "MayanIdolEyes";
							showHighlights = true;
						}//end if
						else {
							forceHighlightAlpha = 0.3f;
							spriteAnimationNameToPlay = "MayanIdolEyes";
							showHighlights = true;
						}//end else
					}//end if
					else if (mayanIdolModel.behaviorState == BehaviorStates.PREPARING_ATTACK) {
						forceHighlightAlpha = 1;
						// Eyes look sideways for a ceiling attack and down-sideways for a lunge,
						// toward the side Chris is on.
						if (mayanIdolModel.plannedAttack == BehaviorStates.CEILING_ATTACK) {
							if (mayanIdolModel.floatingLeft)
								spriteAnimationNameToPlay = "MayanIdolEyesLeft";
							else
								spriteAnimationNameToPlay = "MayanIdolEyesRight";
						}//end if
						else {
							if (mayanIdolModel.floatingLeft)
								spriteAnimationNameToPlay = "MayanIdolEyesDownLeft";
							else
								spriteAnimationNameToPlay = "MayanIdolEyesDownRight";
						}//end else
						showHighlights = true;
					}//end else if
					else if (mayanIdolModel.behaviorState == BehaviorStates.LUNGE_ATTACK
							|| mayanIdolModel.behaviorState == BehaviorStates.CEILING_ATTACK
							|| mayanIdolModel.behaviorState == BehaviorStates.PRE_SWEEPING_BLOOD
							|| mayanIdolModel.behaviorState == BehaviorStates.SWEEPING_BLOOD
							|| mayanIdolModel.behaviorState == BehaviorStates.RETURN_TO_FLOATING_AROUND) {
						forceHighlightAlpha = 0.3f;
						spriteAnimationNameToPlay = "MayanIdolEyes";
						showHighlights = true;
					}//end if
				}//end if
				// An alpha of exactly 0 turns highlights off, which covers the decoration state
				// and the start of coming to life.
				if (forceHighlightAlpha == 0)
					showHighlights = false;
				// Skipped while DECORATION, so the decoration sprite gets no shading update from
				// here.
				UpdateShadingAndLighting(spriteAnimationNameToPlay, bodyAnimationNameToPlay, false, false, 1);
			} //end if
		}//end function

		/// <summary>
		/// The overlay object created in the constructor is destroyed here together with the base
		/// view.
		/// </summary>
		public override void Undraw()
		{
			base.Undraw();
			Object.Destroy(bloodOnFacePrefab.gameObject);
		}//end function
	}//end class
}//end class
