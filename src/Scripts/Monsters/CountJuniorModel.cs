/*
 * Runs a boss that switches between scripted cutscene poses and a combat loop, with a nested view
 * class that turns the model's state into sprites, sounds and warp shader settings each frame.
 * Outside code drives the boss through PlayAnimation command strings such as "Fight", "Idle" and
 * "Dash". Move advances the timers every fixed step and chains snapping spell volleys, pauses,
 * dashes and portal teleports through ChooseNextAttack. Damage interrupts any attack with a
 * tantrum, and when that tantrum ends in combat the boss teleports. The model and view share
 * behaviorState, SnapTimer, warpFactor and the portal references, and the view sets behaviorState
 * back to IDLE when a stopped tantrum finishes.
 */
using UnityEngine;
using System;

public class CountJuniorModel : MonsterModel
{
	public const float COUNT_JUNIOR_WIDTH = 0.6f;
	public const float COUNT_JUNIOR_HEIGHT = 2.2f;

	/// <summary>
	/// Picks which branch of Move runs and which animation the view plays. TANTRUM, STOP_TANTRUM,
	/// POSING, DYING and DEAD are set from PlayAnimation or Damage, and only the view moves
	/// STOP_TANTRUM on to IDLE.
	/// </summary>
	private enum BehaviorStates
	{
		IDLE,
		SNAPPING,
		TANTRUM,
		STOP_TANTRUM,
		SUCKED_INTO_PORTAL,
		DASHING,
		NON_COMBAT_PORTAL,
		POSING,
		DYING,
		DEAD
	}

	/// <summary>
	/// The current step of the combat loop. NON_COMBAT is -1, so the other values start at 0. Both
	/// teleport states also make the boss immune to hits.
	/// </summary>
	private enum CombatStates
	{
		NON_COMBAT = -1,
		HORIZONTAL_SPELLS,
		TELEPORT_OUT,
		TELEPORT_IN,
		DASH
	}

	/// <summary>
	/// The view reads this to flip the sprite, and GetHandLocation and spell firing use it to pick
	/// a side. During combat, Move overwrites it every step so the boss faces Chris.
	/// </summary>
	public bool facingRight;

	BehaviorStates behaviorState = BehaviorStates.IDLE;
	CombatStates combatState = CombatStates.NON_COMBAT;
	/// <summary>
	/// Counts down from 25 while snapping. The view picks snap sprites from the remaining value,
	/// and the spell fires once while the value lies between 15 and 10.
	/// </summary>
	private float SnapTimer = 0f;
	private bool SnapEffectInitiated = false;
	private int spellsToLaunch = 0;
	private int spellsLaunched = 0;
	private float CombatPauseTimer = 0f;
	/// <summary>
	/// Set by Fight or Fight2. While it is false, Damage ignores hits, expiring timers start no new
	/// attack, and CanHurtChris returns false.
	/// </summary>
	private bool combatOn = false;
	/// <summary>
	/// Set by the StopCombat command. It is only acted on at the next ChooseNextAttack or
	/// StartCombatTeleport, which clear it and fall back to Idle, so the attack in progress
	/// finishes first.
	/// </summary>
	private bool stopCombat = false;
	/// <summary>
	/// Set by Fight2 and never cleared in this class. It enables aimed spells, the alternate
	/// teleport heights, moving in Y when teleporting, and monster summoning.
	/// </summary>
	private bool combatTry2 = false;

	private float teleportDestinationX;
	private float teleportDestinationY;
	private PortalModel outPortal = null;
	private PortalModel inPortal = null;
	/// <summary>
	/// The shader scrunch amount for the boss's own teleport. At 1 the sprite looks normal; it
	/// falls toward 0.1 while being sucked out and rises back to 1 while coming in.
	/// </summary>
	private float warpFactor;

	private float dashDestinationX;

	/// <summary>
	/// While this is above zero, Move skips the whole attack state machine.
	/// </summary>
	public float TantrumTimer = 0f;

	/// <summary>
	/// Adds up fixed steps between summons. It stays past its limit for the whole warp-in, so the
	/// summon branch keeps running every step until the creature is fully out.
	/// </summary>
	private float SummonMonsterTimer = 0f;
	private PortalModel monsterPortal = null;
	private MonsterModel summonMonster = null;
	private float summonWarpFactor;

	public CountJuniorModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		dead = false;

		type = "count_junior";
		shadowScale = 1f;
		hp = 45;
		maxHp = 45;

		if (level.gm.gameData.IsMeanMode())
		{
			hp = 60;
			maxHp = 60;
		}
	}

	/// <summary>
	/// Drops the hit outside combat, during either teleport state, while blinking, and for any hit
	/// of 24 or more. In mean mode an armor-breaking hit only plays a clink. An accepted hit
	/// cancels the current volley and pause, stops horizontal motion and starts a 48-step tantrum.
	/// </summary>
	public override void Damage(Pow pow)
	{
		if (!combatOn)
			return;
		if (combatState == CombatStates.TELEPORT_IN || combatState == CombatStates.TELEPORT_OUT)
			return;
		if (BlinkingInvulnerableTimer > 0f)
			return;
		if (pow.damage >= 24f)
			return;

		if (level.gm.gameData.IsMeanMode() && pow.breaksArmor)
		{
			SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
			return;
		}

		spellsToLaunch = 0;
		spellsLaunched = 0;
		CombatPauseTimer = 0f;
		SnapTimer = 0f;

		velocity.x = 0f;

		if (!dead)
		{
			PlayDamageSound();
			// Damage counts double, and once hp falls below half it counts triple. With maxHp 45
			// and hp 25, a 2-point hit first leaves 21. That is below 22.5, so another 2 comes
			// off, leaving 19.
			hp -= pow.damage * 2f;

			bool halfwayPointPassed = (hp < (maxHp * 0.5f));
			if (halfwayPointPassed)
				hp -= pow.damage;

			// At zero hp combatOn is cleared, so when the tantrum expires Move does not teleport
			// and the victory script takes over.
			if (hp <= 0f)
			{
				TantrumTimer = 48f;
				behaviorState = BehaviorStates.TANTRUM;
				combatOn = false;
				level.StartVictoryScript();
			}
			else
			{
				// Starts 64 steps of blinking immunity, which lasts longer than the 48-step
				// tantrum that begins with it.
				BlinkingInvulnerableTimer = 64f;

				TantrumTimer = 48f;
				behaviorState = BehaviorStates.TANTRUM;
			}
		}
	}

	/// <summary>
	/// Uses the same checks as the early returns in Damage for hit size, teleport states and
	/// blinking, so callers can tell in advance that such hits are ignored.
	/// </summary>
	public override bool IsImmuneToHits(Pow pow)
	{
		if (pow.damage >= 24f)
			return true;
		if (combatState == CombatStates.TELEPORT_IN || combatState == CombatStates.TELEPORT_OUT)
			return true;
		if (BlinkingInvulnerableTimer > 0f)
			return true;
		return base.IsImmuneToHits (pow);
	}

	public override bool IsActive()
	{
		return true;
	}

	/// <summary>
	/// Builds a new view each time it is called; the view keeps a reference back to this model.
	/// </summary>
	public override void Draw()
	{
		view = new CountJuniorView(this, position.x, position.y);
	}

	/// <summary>
	/// The hitbox is 0.6 wide and centred on position.x, and it widens to 0.9 while dashing.
	/// position.y is its bottom edge.
	/// </summary>
	public override Rect GetHitbox()
	{
		if (behaviorState == BehaviorStates.DASHING)
			return new Rect(position.x - 0.45f, position.y, 0.9f, COUNT_JUNIOR_HEIGHT);

		Rect hitbox = new Rect(position.x - (0.15f + 0.15f), position.y, COUNT_JUNIOR_WIDTH, COUNT_JUNIOR_HEIGHT);

		return hitbox;
	}

	public override void Move(bool blockControls)
	{
		// Converts real frame time into fixed-step units, so 1.0 means one physics step. The
		// step-count timers here (tantrum 48, snap 25, pauses) use this unit. The portal warp
		// below uses raw Time.deltaTime instead, so it runs in seconds.
		float tempDeltaTime = Time.deltaTime / Time.fixedDeltaTime;

		if (combatState != CombatStates.NON_COMBAT)
		{
			if (level.chris.position.x < position.x)
				facingRight = false;
			else
				facingRight = true;
		}

		if (BlinkingInvulnerableTimer > 0f)
		{
			BlinkingInvulnerableTimer -= tempDeltaTime;
			if (BlinkingInvulnerableTimer <= 0f)
				BlinkingInvulnerableTimer = 0f;
		}

		// TransformSpells and SummonMonsters run even during a tantrum, so projectiles keep
		// converting and a summon in progress keeps warping in.
		if (behaviorState != BehaviorStates.DEAD)
		{
			TransformSpells ();
		}

		SummonMonsters (tempDeltaTime);

		// While a tantrum runs, none of the dash, snap, pause or portal steps below are processed.
		// When the tantrum expires during combat, the next move is always a teleport.
		if (TantrumTimer > 0f)
		{
			TantrumTimer -= tempDeltaTime;

			if (TantrumTimer <= 0f)
			{
				TantrumTimer = 0f;

				if (combatOn)
				{
					StartCombatTeleport();
				}
			}
		}
		else
		{
			if (behaviorState == BehaviorStates.DASHING)
			{
				if (combatOn)
				{
					if (dashDestinationX < position.x)
						facingRight = false;
					else
						facingRight = true;

					// Arrival means being within 0.2 of the target on either side. The dash then
					// stops, and a 6-step pause leads to the next choice.
					if (position.x > dashDestinationX - (0.01f + 0.19f) && position.x < dashDestinationX + (0.01f + 0.19f))
					{
						velocity.x = 0f;

						behaviorState = BehaviorStates.IDLE;

						StartCombatPause(6f);
					}
				}
			}

			// SnapTimer counts down from 25. At zero one spell is counted, and either the next
			// snap starts or, once the volley is complete, a 20-step pause begins.
			if (SnapTimer > 0f && behaviorState == BehaviorStates.SNAPPING)
			{
				SnapTimer -= tempDeltaTime;

				if (SnapTimer <= 0f)
				{
					SnapTimer = 0f;

					behaviorState = BehaviorStates.IDLE;

					if (combatOn)
					{
						switch (combatState)
						{
							case CombatStates.HORIZONTAL_SPELLS:
							{
								spellsLaunched++;

								if (spellsLaunched == spellsToLaunch)
								{
									StartCombatPause (20f);
								}
								else
								{
									StartSnapping ();
								}

								break;
							}
						}
					}
				}
				else if (SnapTimer <= 15f && SnapTimer > 10f && SnapEffectInitiated == false)
				{
					SnapEffectInitiated = true;

					SoundManager.PlaySound (level.gm.soundManager.snapSound, view.audioSource, 1f, 1f, 1f, 1f, true, position);

					Vector2 handLocation = GetHandLocation ();

					Util.ThrowOffPurpleSpark (handLocation, level);
					Util.ThrowOffPurpleSpark (handLocation, level);
					Util.ThrowOffPurpleSpark (handLocation, level);
					Util.ThrowOffPurpleSpark (handLocation, level);
					Util.ThrowOffPurpleSpark (handLocation, level);
					Util.ThrowOffPurpleSpark (handLocation, level);

					if (combatOn)
					{
						switch (combatState)
						{
							case CombatStates.HORIZONTAL_SPELLS:
							{
								PurpleSpellModel horizontalSpell = new PurpleSpellModel (level, handLocation.x, handLocation.y);

								float spellVelocity = 10f;
								if (!facingRight)
									spellVelocity = -10f;

								horizontalSpell.velocity = new Vector2 (spellVelocity, 0f);

								// LOW is used when the top of Chris's hitbox is less than 1.65
								// above the boss's feet, otherwise HIGH. In Fight2, LOW
								// additionally requires Chris to be no more than 2 below the boss,
								// and HIGH requires him to be between 2 below and 3.3 above.
								// Failing both, the spell is aimed straight at Chris's hitbox
								// centre at speed 10. In the first fight the DIRECT branch is
								// never reached.
								if (level.chris.GetHitbox (false).yMax < position.y + (0.45f + 1.2f) && (combatTry2 == false || level.chris.position.y > (position.y - 2)))
								{
									horizontalSpell.movementStyle = PurpleSpellModel.MovementStyles.HORIZONTAL_LOW;
								}
								else if (combatTry2 == false || ((level.chris.position.y < position.y + (0.45f + 2.85f)) && level.chris.position.y > (position.y - 2)))
								{
									horizontalSpell.movementStyle = PurpleSpellModel.MovementStyles.HORIZONTAL_HIGH;
								}
								else
								{
									horizontalSpell.movementStyle = PurpleSpellModel.MovementStyles.DIRECT;
									horizontalSpell.velocity = (level.chris.GetHitbox (false).center - handLocation).normalized * 10f;
								}

								level.AddMonster (horizontalSpell);
								horizontalSpell.PlayAnimation ("Open");

								break;
							}
						}
					}
				}
			}

			// When the pause runs out, ChooseNextAttack picks a volley, a dash or a teleport.
			if (CombatPauseTimer > 0f)
			{
				CombatPauseTimer -= tempDeltaTime;

				if (CombatPauseTimer <= 0f)
				{
					CombatPauseTimer = 0f;

					if (combatOn)
					{
						ChooseNextAttack ();
					}
				}
			}

			if (behaviorState == BehaviorStates.SUCKED_INTO_PORTAL)
			{
				if (combatState == CombatStates.TELEPORT_OUT)
				{
					// Shrinking at 2 per second, the warp goes from 1 to 0.1 in about 0.45 s,
					// after which the boss is moved to the destination.
					warpFactor -= Time.deltaTime * 2f;

					if (warpFactor <= 0.1f)
					{
						StartCombatTeleportIn ();
					}
				}
				else if (combatState == CombatStates.TELEPORT_IN)
				{
					warpFactor += Time.deltaTime * 2f;

					// Once the warp is back at 1, both portals close and a 2-step pause comes
					// before the next choice.
					if (warpFactor > 1f)
					{
						warpFactor = 1f;

						behaviorState = BehaviorStates.IDLE;

						// Both portals exist here because StartCombatTeleport created them. Idle,
						// which removes them, also sets this state back to IDLE, so this branch
						// does not run afterwards.
						inPortal.PlayAnimation ("Close");
						outPortal.PlayAnimation ("Close");

						if (combatOn)
						{
							StartCombatPause (2f);
						}
					}
				}
			}
		}

		// Runs after all state changes, so a dash velocity set this step takes effect right away.
		FixedUpdateMovement ();
	}

	/// <summary>
	/// The hand point is 0.62 in front of the body and 2.14 above the feet. Sparks and spells spawn
	/// here, so the point switches sides with facingRight.
	/// </summary>
	public Vector2 GetHandLocation()
	{
		if (facingRight)
			return new Vector2 (position.x + (0.45f + 0.17f), position.y + 2.14f);
		else
			return new Vector2 (position.x - (0.45f + 0.17f), position.y + 2.14f);
	}

	public override void OnDamageChris()
	{
	}

	public override bool CanHurtChris()
	{
		// Touching the boss only hurts Chris during combat, and not while the boss is being sucked
		// into a portal.
		return combatOn && !(behaviorState == BehaviorStates.SUCKED_INTO_PORTAL);
	}

	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Idle")
		{
			// Idle fully ends combat. It clears every timer and counter, removes both teleport
			// portals from the level and forgets them.
			combatState = CombatStates.NON_COMBAT;
			SnapTimer = 0f;
			BlinkingInvulnerableTimer = 0f;
			CombatPauseTimer = 0f;
			combatOn = false;

			spellsLaunched = 0;
			spellsToLaunch = 0;

			if (outPortal != null)
				level.RemoveMonster(outPortal);
			if (inPortal != null)
				level.RemoveMonster(inPortal);
			inPortal = null;
			outPortal = null;

			// A running tantrum is not cut short: STOP_TANTRUM lets the view finish the current
			// cycle before it sets IDLE.
			if (behaviorState == BehaviorStates.TANTRUM)
				behaviorState = BehaviorStates.STOP_TANTRUM;
			else
				behaviorState = BehaviorStates.IDLE;
		}
		else if (animationName == "Snap")
		{
			StartSnapping();
		}
		else if (animationName == "Tantrum")
		{
			behaviorState = BehaviorStates.TANTRUM;
			((CountJuniorView)view).frame = 0;
		}
		else if (animationName == "Turn Left")
		{
			facingRight = false;
		}
		else if (animationName == "Turn Right")
		{
			facingRight = true;
		}
		else if (animationName == "Fight")
		{
			combatOn = true;
			ShootHorizontalSpells ();
		}
		else if (animationName == "Fight2")
		{
			combatOn = true;
			// Fight2 turns on the second-fight options and, like Fight, begins with a spell
			// volley.
			combatTry2 = true;
			ShootHorizontalSpells ();
		}
		else if (animationName == "StopCombat")
		{
			// Only flags the stop; the current attack plays out until the next decision point.
			stopCombat = true;
		}
		else if (animationName == "Dash")
		{
			behaviorState = BehaviorStates.DASHING;
		}
		else if (animationName == "Portal")
		{
			behaviorState = BehaviorStates.NON_COMBAT_PORTAL;
		}
		else if (animationName == "Pose")
		{
			behaviorState = BehaviorStates.POSING;
			((CountJuniorView)view).poseFrame = 0f;
		}
		else if (animationName == "Dying")
		{
			behaviorState = BehaviorStates.DYING;
		}
		else if (animationName == "Die")
		{
			behaviorState = BehaviorStates.DEAD;
		}
	}

	public override void Deactivate ()
	{
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return Sharpness.SHARP;
	}

	/// <summary>
	/// Restarts the 25-step snap and re-arms the once-per-snap spell effect.
	/// </summary>
	private void StartSnapping()
	{
		behaviorState = BehaviorStates.SNAPPING;
		SnapTimer = 25f;
		SnapEffectInitiated = false;
	}

	private void ShootHorizontalSpells()
	{
		combatState = CombatStates.HORIZONTAL_SPELLS;
		spellsLaunched = 0;
		spellsToLaunch = UnityEngine.Random.Range (2, 3);
		StartSnapping();
	}

	/// <summary>
	/// Picks a destination on the opposite side of x = 8. In the first fight this is always y -8
	/// with x between 2 and 5 or 11 and 14. In Fight2 there is a 40% chance of y -4 with x between
	/// 1.5 and 3 or 12.7 and 14.2. Old portals are removed before new ones are added, so only one
	/// pair exists at a time.
	/// </summary>
	private void StartCombatTeleport()
	{
		if (stopCombat)
		{
			stopCombat = false;
			PlayAnimation ("Idle");
			return;
		}

		combatState = CombatStates.TELEPORT_OUT;

		if (combatTry2 == false || UnityEngine.Random.value < 0.6f)
		{
			teleportDestinationY = -8f;

			if (position.x > 8f)
				teleportDestinationX = UnityEngine.Random.Range (2f, 5f);
			else
				teleportDestinationX = UnityEngine.Random.Range (11f, 14f);
		}
		else
		{
			teleportDestinationY = -4f;

			if (position.x > 8f)
				teleportDestinationX = UnityEngine.Random.Range (1.5f, 3f);
			else
				teleportDestinationX = UnityEngine.Random.Range (12.7f, 14.2f);
		}

		warpFactor = 1f;

		behaviorState = BehaviorStates.SUCKED_INTO_PORTAL;

		SoundManager.PlaySound(level.gm.soundManager.portalSuckSound, view.audioSource2, COUNT_JUNIOR_WIDTH, COUNT_JUNIOR_WIDTH, 1f, 1f, true, position);

		if (outPortal != null)
			level.RemoveMonster(outPortal);
		outPortal = new PortalModel (level, position.x, position.y + (0.45f + 2.55f), true);
		level.AddMonster (outPortal);
		outPortal.PlayAnimation("Open");

		if (inPortal != null)
			level.RemoveMonster(inPortal);
		float inPortalY = position.y + (0.45f + 2.55f);
		// In the first fight the in-portal stays at the current height, because
		// StartCombatTeleportIn only changes Y in Fight2.
		if (combatTry2)
			inPortalY = teleportDestinationY + (0.45f + 2.55f);
		inPortal = new PortalModel (level, teleportDestinationX, inPortalY, true);
		level.AddMonster (inPortal);
		inPortal.PlayAnimation("Open");
	}

	/// <summary>
	/// The boss jumps instantly at the warp's smallest point, taking X from inPortal.
	/// </summary>
	private void StartCombatTeleportIn()
	{
		combatState = CombatStates.TELEPORT_IN;

		SetX (inPortal.position.x);

		if (combatTry2)
			SetY (teleportDestinationY);

		SoundManager.PlaySound(level.gm.soundManager.portalUnsuckSound, view.audioSource2, COUNT_JUNIOR_WIDTH, COUNT_JUNIOR_WIDTH, 1f, 1f, true, position);
	}

	private void StartCombatPause(float howLong)
	{
		CombatPauseTimer = howLong;
		// Clearing SnapTimer keeps a leftover snap from finishing and counting a spell after the
		// pause has been scheduled.
		SnapTimer = 0f;
	}

	/// <summary>
	/// The dash stays on the boss's own side of x = 8 and needs a target at least 1.45 away. It
	/// redraws at most 100 times, then falls back to 5 or 11. For example, with the boss at 3, a
	/// draw of 4 is only 1 away and is rejected; a draw of 4.6 is accepted and sets velocity to +8.
	/// </summary>
	private void Dash()
	{
		combatState = CombatStates.DASH;

		behaviorState = BehaviorStates.DASHING;

		if (position.x < 8f)
		{
			dashDestinationX = UnityEngine.Random.Range (2f, 5f);

			int i = 0;
			while (Math.Abs (position.x - dashDestinationX) < (0.9f + 0.55f) && i < 100)
			{
				dashDestinationX = UnityEngine.Random.Range (2f, 5f);
				i++;
			}
			if (i >= 100)
			{
				dashDestinationX = 5f;
			}
		}
		else
		{
			dashDestinationX = UnityEngine.Random.Range (11f, 14f);

			int i = 0;
			while (Math.Abs (position.x - dashDestinationX) < (0.9f + 0.55f) && (i < 100))
			{
				dashDestinationX = UnityEngine.Random.Range (11f, 14f);
				i++;
			}
			if (i >= 100)
			{
				dashDestinationX = 11f;
			}
		}

		if (dashDestinationX > position.x)
			velocity.x = 8f;
		else
			velocity.x = -8f;
	}

	/// <summary>
	/// The boss stays and attacks unless Chris is near the boss's own edge (left of 5 when the boss
	/// is left of 8, right of 11 when it is right of 8) and within 3 vertically; in that case it
	/// teleports across. At y -8 or below, an attack is a coin flip between a dash and a volley; at
	/// any other height it is always a volley. At exactly x = 8 both side flags are false, so only
	/// a vertical gap over 3 stops a teleport.
	/// </summary>
	private void ChooseNextAttack()
	{
		if (stopCombat)
		{
			stopCombat = false;
			PlayAnimation ("Idle");
			return;
		}

		bool tooCloseToLeft = (position.x < 8f);
		bool tooCloseToRight = (position.x > 8f);
		bool playerTooCloseToLeft = (level.chris.position.x < 5f);
		bool playerTooCloseToRight = (level.chris.position.x > 11f);

		if ((tooCloseToLeft && !playerTooCloseToLeft) || (tooCloseToRight && !playerTooCloseToRight) || (Math.Abs(level.chris.position.y - position.y) > 3))
		{
			if (position.y <= -8f && UnityEngine.Random.Range (0f, 1f) < 0.5f)
				Dash ();
			else
				ShootHorizontalSpells ();
		}
		else
		{
			StartCombatTeleport ();
		}
	}

	public override int GetBossPortraitIndex()
	{
		return 0;
	}

	public override bool CanBeLightninged()
	{
		return false;
	}

	/// <summary>
	/// Builds a catch box 1.8 wide, centred on the boss, reaching from 1.5 below the feet to 3.7
	/// above. Fireball variants, Crystal and MasterSwordShot spells that overlap it are marked gone
	/// and replaced by a colliding particle at the same spot. The particle keeps half the x speed
	/// and has no y speed. Other spell types pass through unchanged.
	/// </summary>
	private void TransformSpells()
	{
		Rect PopStarHitbox = new Rect (position.x - 0.9f, position.y - 1.5f, 1.8f, 5.2f);

		for (int i = 0; i < level.spells.Count; i++)
		{
			SpellModel spell = level.spells [i];
			if (spell.GetHitbox().Overlaps(PopStarHitbox))
			{
				if (spell.type == "Fireball" || spell.type == "SuperFireball" || spell.type == "SuperFireball2")
				{
					spell.gone = true;
					ParticleModel bigBounceBall = new ParticleModel ("Gumball", level, spell.position.x, spell.position.y);
					bigBounceBall.velocity = spell.velocity;
					bigBounceBall.velocity.x *= 0.5f;
					bigBounceBall.velocity.y = 0f;
					bigBounceBall.checkCollisions = true;
					level.AddParticle(bigBounceBall);

					Util.AddTransformationPoofs (level, spell.GetHitbox (), true);
				}
				else if (spell.type == "Crystal")
				{
					spell.gone = true;
					ParticleModel bigBounceBall = new ParticleModel ("Peppermint", level, spell.position.x, spell.position.y);
					bigBounceBall.velocity = spell.velocity;
					bigBounceBall.velocity.x *= 0.5f;
					bigBounceBall.velocity.y = 0f;
					bigBounceBall.checkCollisions = true;
					level.AddParticle(bigBounceBall);

					Util.AddTransformationPoofs (level, spell.GetHitbox (), true);
				}
				else if (spell.type == "MasterSwordShot")
				{
					spell.gone = true;
					ParticleModel bigBounceBall = new ParticleModel ("Lifesaver", level, spell.position.x, spell.position.y);
					bigBounceBall.velocity = spell.velocity;
					bigBounceBall.velocity.x *= 0.5f;
					bigBounceBall.velocity.y = 0f;
					bigBounceBall.checkCollisions = true;
					level.AddParticle(bigBounceBall);

					Util.AddTransformationPoofs (level, spell.GetHitbox (), true);
				}
			}
		}
	}

	private void SummonMonsters(float deltaTimeRate)
	{
		// Summoning only happens in Fight2, while combat is on and hp is below half.
		if (combatOn == false || combatTry2 == false)
			return;

		if (hp < (maxHp * 0.5f))
		{
			SummonMonsterTimer += deltaTimeRate;

			float monsterSummonTimerMax = 220f;
			if (level.gm.gameData.IsMeanMode())
				monsterSummonTimerMax = 160f;

			if (SummonMonsterTimer > monsterSummonTimerMax)
			{
				if (summonMonster == null)
				{
					float monsterResult = UnityEngine.Random.value;

					// Below 20% hp every summon is a boulder. Otherwise the random value picks one
					// of four types, each with a one-in-four chance.
					if (hp < (maxHp * 0.2f))
						summonMonster = new BoulderModel (level, UnityEngine.Random.Range (5f, 10f), -3f, false);
					else if (monsterResult < 0.25f)
						summonMonster = new BatModel (level, 12f, level.chris.GetHitbox(false).center.y);
					else if (monsterResult < 0.50f)
						summonMonster = new RedBalloonKnightModel (level, UnityEngine.Random.Range (5f, 10f), UnityEngine.Random.Range (-3f, -7f));
					else if (monsterResult < 0.75f)
						summonMonster = new TreeFrogModel (level, UnityEngine.Random.Range (5f, 10f), UnityEngine.Random.Range (-3f, -7f));
					else
						summonMonster = new BouncingBallModel (level, UnityEngine.Random.Range (5f, 10f), UnityEngine.Random.Range (-3f, -7f));

					if (monsterPortal != null)
						level.RemoveMonster(monsterPortal);
					// The portal sits 1 above the new creature, and any earlier summon portal is
					// removed first.
					monsterPortal = new PortalModel (level, summonMonster.position.x, summonMonster.position.y + 1f, true);
					level.AddMonster (monsterPortal);
					monsterPortal.PlayAnimation ("Open");

					summonWarpFactor = 0f;

					summonMonster.PlayAnimation ("Portal");
					
					level.AddMonster (summonMonster);
				}

				// The warp grows at 0.75 per second of real time, so it takes about 1.33 s to go
				// from 0 to 1.
				summonWarpFactor += Time.deltaTime * 0.75f;

				if (summonWarpFactor > 1f)
				{
					summonWarpFactor = 1f;

					summonMonster.PlayAnimation ("Unportal");

					monsterPortal.PlayAnimation ("Close");

					// Switches back to the plain lit material, replacing the warp material used
					// while the creature emerged.
					summonMonster.view.spriteRenderer.material = level.gm.spriteManager.materials.lit;

					summonMonster = null;
					
					SummonMonsterTimer = 0f;
				}
				else if (summonMonster != null)
				{
					Bounds spriteBounds = summonMonster.view.spriteRenderer.bounds;

					ApplyWarpMaterial (summonMonster, level, spriteBounds);
				}
			}
		}
	}

	/// <summary>
	/// Expresses the portal position as a fraction of the sprite's bounds. For example, with bounds
	/// min.x 4 and size 2, a portal at x 5 gives 0.5. A portal above the sprite gives a Y value
	/// greater than 1.
	/// </summary>
	private void ApplyWarpMaterial(MonsterModel target, LevelModel level, Bounds spriteBounds)
	{
		target.view.spriteRenderer.material = level.gm.spriteManager.materials.litWarp;
		target.view.spriteRenderer.material.SetFloat ("_ScrunchPower", summonWarpFactor);
		target.view.spriteRenderer.material.SetFloat ("_ScrunchDistance", 1.25f);

		float normalizedWarpCenterX = (monsterPortal.position.x - spriteBounds.min.x) / spriteBounds.size.x;
		float normalizedWarpCenterY = (monsterPortal.position.y - spriteBounds.min.y) / spriteBounds.size.y;

		target.view.spriteRenderer.material.SetVector("_WarpCenter", new Vector4(normalizedWarpCenterX, normalizedWarpCenterY, 0, 0));
	}

	/// <summary>
	/// Reads the model's private state directly and picks sprites by index from the countJunior
	/// sprite list. Its own timers use the same fixed-step units as the model.
	/// </summary>
	public class CountJuniorView : MonsterView
	{
		private CountJuniorModel countJrModel;
		public float frame;
		public float poseFrame;

		private bool canStopTantrum = false;

		private bool wasDashing = false;

		private float StartDashTimer = 0f;
		private float FinishDashTimer = 0f;

		public CountJuniorView(CountJuniorModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			countJrModel = monsterModel;
		}

		public override void Update ()
		{
	 		float tempDeltaTime = Time.deltaTime / Time.fixedDeltaTime;

			var chrisTileSoundClass = countJrModel.level.tiles.getSoundClass (countJrModel.position.x, countJrModel.position.y - 0.5f);
			
			// The dash timers count down in fixed-step units and are clamped at zero.
			if (StartDashTimer > 0f)
				StartDashTimer -= tempDeltaTime;
			if (FinishDashTimer > 0f)
				FinishDashTimer -= tempDeltaTime;
			if (StartDashTimer < 0f)
				StartDashTimer = 0f;
			if (FinishDashTimer < 0f)
				FinishDashTimer = 0f;

			// wasDashing holds the state from the previous Update, so this catches the first frame
			// of a dash and shows a 3-unit wind-up sprite.
			if (countJrModel.behaviorState == BehaviorStates.DASHING && wasDashing == false)
			{
				StartDashTimer = 3f;
			}

			if (countJrModel.behaviorState == BehaviorStates.IDLE || countJrModel.behaviorState == BehaviorStates.SNAPPING)
			{
				// A dash that just ended (into IDLE or SNAPPING) starts a 6-unit landing. frame is
				// reset so the landing sound can play after 3.
				if (wasDashing)
				{
					FinishDashTimer = 6f;
					frame = 0f;
				}
			}

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			// flipX is true when facing right, so the sprites face left when not flipped.
			if (countJrModel.facingRight)
				spriteRenderer.flipX = true;
			else
				spriteRenderer.flipX = false;

			// Every state except NON_COMBAT_PORTAL resets the material to lit, undoing any warp
			// material from an earlier frame. SUCKED_INTO_PORTAL applies the warp again below.
			if (countJrModel.behaviorState != BehaviorStates.NON_COMBAT_PORTAL)
				spriteRenderer.material = monsterModel.level.gm.spriteManager.materials.lit;

			// The dash wind-up and landing timers take priority over whatever behaviorState says.
			if (StartDashTimer > 0f)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [23];
			}
			else if (FinishDashTimer > 0f)
			{
				frame += tempDeltaTime;

				if (frame < 3f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [26];
				else
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [27];

				if (frame > 3f && !audioSource.isPlaying)
				{
					SoundManager.PlaySound(countJrModel.level.gm.soundManager.GetLandSound(chrisTileSoundClass), audioSource, 0.35f, 0.5f, 0.8f, 1.2f, true, countJrModel.position);
				}
			}
			else if (countJrModel.behaviorState == BehaviorStates.IDLE)
			{
				frame += tempDeltaTime;

				// Idle loops every 48 units through 8 sprites, 6 units each. For example, frame 20
				// shows sprite 3.
				if (frame > 48f)
					frame -= 48f;

				if (frame < 6f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [0];
				else if (frame < 12f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [1];
				else if (frame < 18f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [2];
				else if(frame < 24f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [3];
				else if (frame < 30f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [4];
				else if (frame < 36f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [5];
				else if (frame < 42f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [6];
				else
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [7];
			}
			else if (countJrModel.behaviorState == BehaviorStates.POSING)
			{
				poseFrame += tempDeltaTime;

				// The pose shows one opening sprite for 6 units, then alternates between two
				// sprites every 6 units.
				if (poseFrame < 6f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [28];
				else if (poseFrame % 12f < 6f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [29];
				else
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [30];
			}
			else if (countJrModel.behaviorState == BehaviorStates.SNAPPING)
			{
				// The sprite follows the model's remaining SnapTimer. Below 5 nothing is assigned,
				// so the last sprite stays.
				if (countJrModel.SnapTimer > 26f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [8];
				else if (countJrModel.SnapTimer > 22f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [9];
				else if (countJrModel.SnapTimer > 15f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [10];
				else if (countJrModel.SnapTimer > 10f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [11];
				else if (countJrModel.SnapTimer > 5f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [12];
			}
			else if (countJrModel.behaviorState == BehaviorStates.TANTRUM || countJrModel.behaviorState == BehaviorStates.STOP_TANTRUM)
			{
				frame += tempDeltaTime;

				// The tantrum cycle is 28 units long. In STOP_TANTRUM the view waits until frame
				// wraps below 3.5, then plays a short ending and at 8 sets the model to IDLE.
				if (frame > 28f)
					frame -= 28f;

				if (countJrModel.behaviorState == BehaviorStates.TANTRUM)
					canStopTantrum = false;
				if (frame < 3.5f && countJrModel.behaviorState == BehaviorStates.STOP_TANTRUM)
					canStopTantrum = true;

				if (canStopTantrum)
				{
					if (frame < 3.5f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [13];
					else if (frame < 8f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [21];
					else
						countJrModel.behaviorState = BehaviorStates.IDLE;
				}
				else
				{
					if (frame < 3.5f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [13];
					else if (frame < 7f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [14];
					else if (frame < 10.5f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [15];
					else if (frame < 14f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [16];
					else if (frame < 17.5f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [17];
					else if (frame < 20f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [18];
					else if (frame < 23.5f)
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [19];
					else
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [20];

					// The landing sound plays in the 20 to 23.5 window of each cycle, only if the
					// audio source is free.
					if (frame > 20f && frame < 23.5f && !audioSource.isPlaying)
					{
						SoundManager.PlaySound(countJrModel.level.gm.soundManager.GetLandSound(chrisTileSoundClass), audioSource, 0.35f, 0.5f, 0.8f, 1.2f, true, countJrModel.position);
					}
				}
			}
			else if (countJrModel.behaviorState == BehaviorStates.SUCKED_INTO_PORTAL)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [22];

				// The bounds are read before the material changes, and the warp centre is worked
				// out from them the same way as in ApplyWarpMaterial.
				Bounds spriteBounds = spriteRenderer.bounds;

				spriteRenderer.material = monsterModel.level.gm.spriteManager.materials.litWarp;
				spriteRenderer.material.SetFloat ("_ScrunchPower", countJrModel.warpFactor);
				spriteRenderer.material.SetFloat ("_ScrunchDistance", 1.25f);

				Vector2 warpPosition;
				// Coming in, the warp centres on the in-portal; while leaving, it centres on the
				// out-portal.
				if (countJrModel.combatState == CombatStates.TELEPORT_IN)
					warpPosition = countJrModel.inPortal.position;
				else
					warpPosition = countJrModel.outPortal.position;

				float normalizedWarpCenterX = (warpPosition.x - spriteBounds.min.x) / spriteBounds.size.x;
				float normalizedWarpCenterY = (warpPosition.y - spriteBounds.min.y) / spriteBounds.size.y;

				spriteRenderer.material.SetVector("_WarpCenter", new Vector4(normalizedWarpCenterX, normalizedWarpCenterY, 0, 0));
			}
			else if (countJrModel.behaviorState == BehaviorStates.NON_COMBAT_PORTAL)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [22];
			}
			else if (countJrModel.behaviorState == BehaviorStates.DASHING)
			{
				frame += tempDeltaTime;

				if (frame > 6f)
					frame -= 6f;

				if (frame < 3f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [24];
				else
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [25];
			}
			else if (countJrModel.behaviorState == BehaviorStates.DYING)
			{
				frame += tempDeltaTime;

				// Dying loops every 72 units.
				if (frame > 72f)
					frame -= 72f;

				if (frame < 52f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [32];
				else if (frame < 60f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [33];
				else if (frame < 68f)
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [34];
				else
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [35];
			}
			else if (countJrModel.behaviorState == BehaviorStates.DEAD)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.countJunior [32];
			}

			// Saves this frame's state for next Update's dash start and end checks.
			if (countJrModel.behaviorState != BehaviorStates.DASHING)
				wasDashing = false;
			else
				wasDashing = true;

			if (countJrModel.BlinkingInvulnerableTimer > 0f)
			{
				// The parity of the timer's integer part toggles visibility every fixed step while
				// the boss is blinking.
				if ((int)countJrModel.BlinkingInvulnerableTimer % 2 == 0)
				{
					spriteRenderer.enabled = true;
				}
				else
				{
					spriteRenderer.enabled = false;
				}
			}
			else
			{
				spriteRenderer.enabled = true;
			}

			// Turns highlights off before applying the shared shading and lighting update.
			showHighlights = false;

			UpdateShadingAndLighting (null, null, false, false, 1f);
		}
	}
}
