/*
 * A boss monster hovers in place and runs one attack at a time (left pincer, right pincer or
 * stinger), each as a timeline driven by AnimationFrame, while a nested view draws its body, eyes
 * and the active appendage. PlayAnimation moves it out of hiding: "Roar" sets NONCOMBAT_READY and
 * bursts a wall decoration, and "Fight" starts the first right-pincer attack. From then on, each
 * attack ends by calling ChooseNextMove. Hits land only during the stinger or from reflected pows;
 * at zero hp the model sinks until y < -10, then sets RETREATED and calls
 * level.StartCustomScript1. The view reads behaviorState, AnimationFrame and each appendage's
 * current and previous position to place sprites between fixed steps.
 */
using UnityEngine;

public class SusanModel : MonsterModel
{
	/// <summary>
	/// Starts as NONCOMBAT_HIDING, the enum's first member, so InCombat is false and Damage does
	/// nothing until PlayAnimation("Fight") starts an attack.
	/// </summary>
	private BehaviorStates behaviorState;
	/// <summary>
	/// Holds the attack state that was active when hp reached zero, so the view keeps drawing that
	/// appendage while it withdraws during the retreat.
	/// </summary>
	private BehaviorStates retreatingBehaviorState = BehaviorStates.LEFT_PINCER;

	// Animation frames
	private float AnimationFrame;
	/// <summary>
	/// The current appendage positions are advanced by Move. The Pre* copies hold each value from
	/// before the latest step, so the view can interpolate between the two.
	/// </summary>
	private Vector2 LeftPincerPosition;
	private Vector2 RightPincerPosition;
	private Vector2 StingerPosition;
	private Vector2 PreLeftPincerPosition;
	private Vector2 PreRightPincerPosition;
	private Vector2 PreStingerPosition;

	/// <summary>
	/// Counts ChooseNextMove calls. Every third call forces a stinger.
	/// </summary>
	private int MoveCount;

	/// <summary>
	/// hoverFrame is in real seconds and wraps at 4, giving one hover cycle every four seconds.
	/// </summary>
	public float hoverFrame;
	public float hoverYAdjust;

	private enum BehaviorStates
	{
        NONCOMBAT_HIDING,
        NONCOMBAT_READY,
		LEFT_PINCER,
		RIGHT_PINCER,
		STINGER,
		RETREATING,
		RETREATED
	}

	public SusanModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		dead = false;
		type = "susan";
		shadowScale = 0f;

		// Mean mode raises the pool from 40 to 60.
		hp = 40f;
		maxHp = 40f;
		if (level.gm.gameData.IsMeanMode())
		{
			hp = 60f;
			maxHp = 60f;
		}

		infront = false;
	}

	public override void Damage(Pow pow)
	{
		if (!InCombat())
		{
			// Noncombat mode.
			return;
		}

		// A hit taken during the blink window after an earlier hit is ignored.
		if (BlinkingInvulnerableTimer > 0f)
		{
			return;
		}

		// Outside the stinger attack, hits only clink off the shell unless the pow was reflected.
		if (behaviorState != BehaviorStates.STINGER && !pow.reflected)
		{
			SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
			return;
		}

		PlayDamageSound();

        // Play the roar sound, if not already playing a roar sound.
        if (!view.audioSource2.isPlaying)
        {
            SoundManager.PlaySound(level.gm.soundManager.roar1Sound, view.audioSource2, 0.6f, 0.7f, 0.6f, 0.7f, true, position);
        }

		// Damage is doubled. For example, pow.damage 5 removes 10 hp, so four such hits empty the
		// 40 hp pool.
		hp -= pow.damage * 2f;
		BlinkingInvulnerableTimer = pow.iframes;
		// This runs at most once, because RETREATING makes InCombat false and the guard above then
		// rejects later hits.
		if (hp <= 0f)
		{
			retreatingBehaviorState = behaviorState;
			behaviorState = BehaviorStates.RETREATING;
		}
	}

	/// <summary>
	/// Called by Move once the sinking body passes y = -10. AnimationFrame is reset, and the level
	/// script takes over from here.
	/// </summary>
	private void HandOffToSelqet()
	{
		behaviorState = BehaviorStates.RETREATED;
		AnimationFrame = 0f;
		level.StartCustomScript1();
	}

	/// <summary>
	/// While the blink timer runs, hits are refused here as well as ignored in Damage.
	/// </summary>
	public override bool IsImmuneToHits(Pow pow)
	{
		if (BlinkingInvulnerableTimer > 0f)
		{
			return true;
		}

		return base.IsImmuneToHits(pow);
	}

	public override void Draw()
	{
		// Each call builds a new SusanView and stores it in view.
		view = new SusanView(this, position.x, position.y);
	}

	public override bool IsActive()
	{
		return true;
	}

	/// <summary>
	/// Rect takes (x, yMin, width, height). The left pincer box reaches 13.3 units right of x -
	/// 0.4, spanning from y - 1.8 to y - 0.3.
	/// </summary>
	public override Rect GetHitbox()
	{
		if (behaviorState == BehaviorStates.LEFT_PINCER)
		{
			Rect hitbox = new Rect(LeftPincerPosition.x - 0.4f, LeftPincerPosition.y - 1.8f, 13.3f, 1.5f);
			return hitbox;
		}
		else if (behaviorState == BehaviorStates.RIGHT_PINCER)
		{
			// This mirrors the left box, so its right edge sits at x + 0.4 and it extends 13.3
			// units to the left.
			Rect hitbox = new Rect(RightPincerPosition.x - 13.3f + 0.4f, RightPincerPosition.y - 1.8f, 13.3f, 1.5f);
			return hitbox;
		}
		else
		{
			// Every other state, including noncombat and retreat, uses the stinger box: one unit
			// wide and five tall, starting 0.5 above the stinger point. CanHurtChris is false
			// outside combat, though.
			Rect hitbox = new Rect(StingerPosition.x - 0.5f, StingerPosition.y + 0.5f, 1f, 5f);
			return hitbox;
		}
	}

	public override void Move(bool blockControls)
	{
		// Converts frame time into fixed-step units. For example, if deltaTime is twice
		// fixedDeltaTime, the multiplier is 2 and every frame counter advances by 2.
		float fixedDeltaTimeMultiplier = Time.deltaTime / Time.fixedDeltaTime;

        if (behaviorState != BehaviorStates.RETREATING && behaviorState != BehaviorStates.RETREATED)
        {
			hoverFrame += Time.deltaTime;
			if (hoverFrame > 4f)
				hoverFrame -= 4f;
			// The sine completes one cycle as hoverFrame runs 0 to 4. Its value (at most 1/288) is
			// added to y on every call, not scaled by time.
			hoverYAdjust = Mathf.Sin(hoverFrame / 2 * Mathf.PI) / 288;
			position.y += hoverYAdjust;
		}

		if (BlinkingInvulnerableTimer > 0f)
		{
			// The blink timer counts down in fixed-step units and is clamped at zero.
			BlinkingInvulnerableTimer -= fixedDeltaTimeMultiplier;
			if (BlinkingInvulnerableTimer < 0f)
			{
				BlinkingInvulnerableTimer = 0f;
			}
		}

		// Normal timeline: creep right for 40 frames at 0.1 (4 units), pause to 50, then strike to
		// 75 at 0.32 (8 units). It holds to 95 and pulls back to 120 at 0.35 (8.75 units).
		if (behaviorState == BehaviorStates.LEFT_PINCER)
		{
			// Saved before advancing, so the view can lerp from here to the new position.
			PreLeftPincerPosition = LeftPincerPosition;
			AnimationFrame += fixedDeltaTimeMultiplier;

			if (!level.gm.gameData.IsMeanMode())
			{
				if (AnimationFrame < 40f)
				{
					// Watch Chris.
					LeftPincerPosition.x += fixedDeltaTimeMultiplier * 0.1f;
				}
				else if (AnimationFrame < 50f)
				{
					// Hit prep.
				}
				else if (AnimationFrame < 75)
				{
					// No new sound starts while audioSource3 is still playing, so the strike does
					// not restart it every frame.
					if (!view.audioSource3.isPlaying)
					{
						SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource3, 0.4f, 0.5f, 0.4f, 0.5f, true, LeftPincerPosition);
					}

					// Pincering.
					LeftPincerPosition.x += fixedDeltaTimeMultiplier * 0.32f;
				}
				else if (AnimationFrame < 95)
				{
					// Hit done.
				}
				else if (AnimationFrame < 120)
				{
					// Pull back.
					LeftPincerPosition.x -= fixedDeltaTimeMultiplier * 0.35f;
				}
				else
				{
					// The Start* methods reset AnimationFrame to 0, so this branch runs once per
					// attack.
					ChooseNextMove();
				}
			}
			else
			{
				// Mean mode scales frame lengths by about 2/3 and speeds by 1.5, so the distances
				// match. For example, the strike runs 16.7 frames at 0.48, about 8 units.
				if (AnimationFrame < 26.6)
				{
					// Watch Chris.
					LeftPincerPosition.x += fixedDeltaTimeMultiplier * 0.15f;
				}
				else if (AnimationFrame < 33.3)
				{
					// Hit prep.
				}
				else if (AnimationFrame < 50f)
				{
					if (!view.audioSource3.isPlaying)
					{
						SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource3, 0.4f, 0.5f, 0.4f, 0.5f, true, LeftPincerPosition);
					}

					// Pincering.
					LeftPincerPosition.x += fixedDeltaTimeMultiplier * 0.48f;
				}
				else if (AnimationFrame < 63.3)
				{
					// Hit done.
				}
				else if (AnimationFrame < 80f)
				{
					// Pull back.
					LeftPincerPosition.x -= fixedDeltaTimeMultiplier * 0.525f;
				}
				else
				{
					ChooseNextMove();
				}
			}
		}
		else if (behaviorState == BehaviorStates.RIGHT_PINCER)
		{
			// This mirrors the left pincer: it starts on the right and moves toward negative x,
			// using the same frame thresholds and distances.
			PreRightPincerPosition = RightPincerPosition;
			AnimationFrame += fixedDeltaTimeMultiplier;

			if (!level.gm.gameData.IsMeanMode())
			{
				if (AnimationFrame < 40f)
				{
					// Watch Chris.
					RightPincerPosition.x -= fixedDeltaTimeMultiplier * 0.1f;
				}
				else if (AnimationFrame < 50f)
				{
					// Hit prep.
				}
				else if (AnimationFrame < 75)
				{
					if (!view.audioSource3.isPlaying)
					{
						SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource3, 0.4f, 0.5f, 0.4f, 0.5f, true, RightPincerPosition);
					}

					// Pincering.
					RightPincerPosition.x -= fixedDeltaTimeMultiplier * 0.32f;
				}
				else if (AnimationFrame < 95)
				{
					// Hit done.
				}
				else if (AnimationFrame < 120)
				{
					// Pull back.
					RightPincerPosition.x += fixedDeltaTimeMultiplier * 0.35f;
				}
				else
				{
					ChooseNextMove();
				}
			}
			else
			{
				if (AnimationFrame < 26.6)
				{
					// Watch Chris.
					RightPincerPosition.x -= fixedDeltaTimeMultiplier * 0.15f;
				}
				else if (AnimationFrame < 33.3)
				{
					// Hit prep.
				}
				else if (AnimationFrame < 50f)
				{
					if (!view.audioSource3.isPlaying)
					{
						SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource3, 0.4f, 0.5f, 0.4f, 0.5f, true, RightPincerPosition);
					}

					// Pincering.
					RightPincerPosition.x -= fixedDeltaTimeMultiplier * 0.48f;
				}
				else if (AnimationFrame < 63.3)
				{
					// Hit done.
				}
				else if (AnimationFrame < 80f)
				{
					// Pull back.
					RightPincerPosition.x += fixedDeltaTimeMultiplier * 0.525f;
				}
				else
				{
					ChooseNextMove();
				}
			}
		}
		else if (behaviorState == BehaviorStates.STINGER)
		{
			// Normal timeline: descend for 55 frames at 0.04 (2.2 units), strike to 85 at 0.25
			// (7.5 units), and hold to 100. It then rises to 135 at 0.25 (8.75 units).
			PreStingerPosition = StingerPosition;
			AnimationFrame += fixedDeltaTimeMultiplier;

			if (!level.gm.gameData.IsMeanMode())
			{
				if (AnimationFrame < 55f)
				{
					// Get into position.
					StingerPosition.y -= fixedDeltaTimeMultiplier * 0.04f;
				}
				else if (AnimationFrame < 85)
				{
					if (!view.audioSource3.isPlaying)
					{
						SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource3, 0.4f, 0.5f, 0.5f, 0.6f, true, StingerPosition);
					}

					// Striking.
					StingerPosition.y -= fixedDeltaTimeMultiplier * 0.25f;
				}
				else if (AnimationFrame < 100)
				{
					// Hit done.
				}
				else if (AnimationFrame < 135)
				{
					// Pull back.
					StingerPosition.y += fixedDeltaTimeMultiplier * 0.25f;
				}
				else
				{
					ChooseNextMove();
				}
			}
			else
			{
				// The mean timeline descends 36.6 × 0.06 ≈ 2.2 and strikes 20 × 0.375 = 7.5, the
				// same distances in fewer frames.
				if (AnimationFrame < 36.6)
				{
					// Get into position.
					StingerPosition.y -= fixedDeltaTimeMultiplier * 0.06f;
				}
				else if (AnimationFrame < 56.6)
				{
					if (!view.audioSource3.isPlaying)
					{
						SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource3, 0.4f, 0.5f, 0.5f, 0.6f, true, StingerPosition);
					}

					// Striking.
					StingerPosition.y -= fixedDeltaTimeMultiplier * 0.375f;
				}
				else if (AnimationFrame < 66.6)
				{
					// Hit done.
				}
				else if (AnimationFrame < 90f)
				{
					// Pull back.
					StingerPosition.y += fixedDeltaTimeMultiplier * 0.375f;
				}
				else
				{
					ChooseNextMove();
				}
			}
		}
		else if (behaviorState == BehaviorStates.RETREATING)
        {
			// The body sinks 0.1 per step while the pincers withdraw outward and the stinger
			// rises. The Pre* copies keep the view interpolating.
			position.y -= fixedDeltaTimeMultiplier * 0.1f;
			
			PreLeftPincerPosition = LeftPincerPosition;
			LeftPincerPosition.x -= fixedDeltaTimeMultiplier * 0.2f;

			PreRightPincerPosition = RightPincerPosition;
			RightPincerPosition.x += fixedDeltaTimeMultiplier * 0.2f;

			PreStingerPosition = StingerPosition;
			StingerPosition.y += fixedDeltaTimeMultiplier * 0.2f;

			// Starting from y near 0, this takes about 100 fixed steps. The state change keeps the
			// hand-off from repeating.
			if (position.y < -10f)
            {
				HandOffToSelqet();
			}
		}
		else if (behaviorState == BehaviorStates.RETREATED)
        {
			// Velocity is zeroed before FixedUpdateMovement runs in this final state.
			velocity = new Vector2(0f, 0f);
        }

		// This runs in every state, after the state-specific position changes.
		FixedUpdateMovement();
	}

	public override bool CanHurtChris()
	{
		return InCombat();
	}

	public override bool CanBeLightninged()
	{
		return InCombat();
	}

	public override bool BlocksSpells()
	{
		return InCombat();
	}

	/// <summary>
	/// True only for the three attack states. CanHurtChris, CanBeLightninged, BlocksSpells and
	/// Damage all depend on it.
	/// </summary>
	public bool InCombat()
    {
		return behaviorState != BehaviorStates.NONCOMBAT_READY && behaviorState != BehaviorStates.NONCOMBAT_HIDING && behaviorState != BehaviorStates.RETREATING && behaviorState != BehaviorStates.RETREATED;
    }

	public override int GetBossPortraitIndex()
	{
		return 10;
	}

	private void BurstWall()
	{
		SoundManager.PlaySound(level.gm.soundManager.boulderSound, view.audioSource, 1f, 1f, 1.3f, 1.3f, true, position);

		DecorationModel wall = null;
		// The loop does not stop early, so if several decorations match, the last one is swapped.
		for (int i = 0; i < level.decorations.Count; i++)
		{
			if (level.decorations[i].filenames[0] == "Egypt/PyramidWall")
			{
				wall = level.decorations[i];
			}
		}

		if (wall != null)
		{
			// Only the decoration's filename changes. All decorations are then undrawn and redrawn
			// so the broken sprite shows.
			wall.filenames[0] = "Egypt/PyramidWallBroken";
			level.view.UndrawDecorations();
			level.view.DrawDecorations();
		}

		// 100 faint puffs are scattered over the wall area at x 5.5 to 12.5.
		for (int i = 0; i < 100; i++)
		{
			ThrowOffPoof(level, "Air Puff", new Vector2(Random.Range(5.5f, 12.5f), Random.Range(-3.5f, -7.5f)));
		}

		// Eighteen debris pieces reuse six sprites, each with its own start point and launch
		// velocity.
		CreateWallParticle("Wall Particle1", new Vector2(7f, -4f), new Vector2(-3f, -4f));
		CreateWallParticle("Wall Particle2", new Vector2(8.2f, -5.3f), new Vector2(-4f, -2f));
		CreateWallParticle("Wall Particle3", new Vector2(11f, -3.8f), new Vector2(4f, -5f));
		CreateWallParticle("Wall Particle4", new Vector2(6.5f, -6f), new Vector2(-2f, 1f));
		CreateWallParticle("Wall Particle5", new Vector2(9f, -7f), new Vector2(-3.5f, 3f));
		CreateWallParticle("Wall Particle6", new Vector2(12f, -6f), new Vector2(5f, 2f));

		CreateWallParticle("Wall Particle3", new Vector2(5f, -3.5f), new Vector2(-3.4f, -4.5f));
		CreateWallParticle("Wall Particle4", new Vector2(6.2f, -5.3f), new Vector2(-4.2f, -2.1f));
		CreateWallParticle("Wall Particle5", new Vector2(12f, -3.8f), new Vector2(4.3f, -5.4f));
		CreateWallParticle("Wall Particle6", new Vector2(6.7f, -6f), new Vector2(-2.2f, 1.4f));
		CreateWallParticle("Wall Particle1", new Vector2(8.4f, -7.5f), new Vector2(-3.7f, 3.3f));
		CreateWallParticle("Wall Particle2", new Vector2(11f, -6f), new Vector2(5.5f, 2.4f));

		CreateWallParticle("Wall Particle3", new Vector2(5.2f, -2.5f), new Vector2(-3.4f, -4.5f));
		CreateWallParticle("Wall Particle4", new Vector2(6.3f, -4.3f), new Vector2(-4.2f, -2.1f));
		CreateWallParticle("Wall Particle5", new Vector2(10.9f, -2.8f), new Vector2(0.9f, -5.4f));
		CreateWallParticle("Wall Particle6", new Vector2(6.3f, -5f), new Vector2(-2.2f, 1.4f));
		CreateWallParticle("Wall Particle1", new Vector2(9.4f, -6.5f), new Vector2(-1.7f, 3.3f));
		CreateWallParticle("Wall Particle2", new Vector2(10.2f, -5f), new Vector2(0.5f, 2.4f));
	}

	/// <summary>
	/// The level parameter shadows the inherited field. Puffs have no gravity, random speeds up to
	/// 2 per axis, alpha 0.2, and a lifetime of 25 to 35.
	/// </summary>
	public void ThrowOffPoof(LevelModel level, string type, Vector2 start)
	{
		ParticleModel poof = new ParticleModel(type, level, start.x, start.y);
		poof.checkCollisions = false;
		poof.velocity = new Vector2(Random.Range(-2f, 2f), Random.Range(-2f, 2f));
		poof.ay = 0f;
		poof.timeToLive = 30f + Random.Range(-5f, 5f);
		poof.fadeOut = true;
		poof.alpha = 0.2f;
		poof.inFront = true;
		level.AddParticle(poof);
	}

	/// <summary>
	/// The velocity parameter shadows the model's own velocity field, so the particle gets the
	/// argument. Debris falls at ay -0.5, lives 55 to 65 and is drawn at 1.5 scale.
	/// </summary>
	public void CreateWallParticle(string type, Vector2 start, Vector2 velocity)
	{
		ParticleModel particle = new ParticleModel(type, level, start.x, start.y);
		particle.checkCollisions = false;
		particle.velocity = velocity;
		particle.ay = -0.5f;
		particle.timeToLive = 60f + Random.Range(-5f, 5f);
		particle.fadeOut = true;
		particle.inFront = true;
		particle.scale = 1.5f;
		level.AddParticle(particle);
	}

	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Roar")
		{
			// NONCOMBAT_READY still counts as out of combat; only "Fight" makes the boss
			// vulnerable and harmful.
			behaviorState = BehaviorStates.NONCOMBAT_READY;
			SoundManager.PlaySound(level.gm.soundManager.roar1Sound, view.audioSource2, 0.6f, 0.7f, 0.6f, 0.7f, true, position);
			BurstWall();
		}
		else if (animationName == "Fight")
		{
			// Any animation name other than these two is ignored.
			StartRightPincer();
		}
	}

	private void ChooseNextMove()
	{
		// After Fight, calls 1 and 2 pick at random, call 3 is a stinger, 4 and 5 are random, 6 is
		// a stinger, and so on.
		MoveCount++;

		// Every third move is a stinger.
		if (MoveCount % 3 == 0)
		{
			StartStinger();
		}
		else
		{
			// The integer overload excludes 3, so each of 0, 1 and 2 has a one-in-three chance.
			int move = Random.Range(0, 3);
			if (move == 0)
			{
				StartLeftPincer();
			}
			else if (move == 1)
			{
				StartRightPincer();
			}
			else
			{
				StartStinger();
			}
		}
	}

	private void StartLeftPincer()
	{
		// The pincer starts at the height of level.chris's hitbox centre. Its hitbox then spans x
		// -13.7 to -0.4 before creeping in.
		LeftPincerPosition = new Vector2(-13.3f, level.chris.GetHitbox(false).center.y);
		PreLeftPincerPosition = LeftPincerPosition;
		AnimationFrame = 0f;
		behaviorState = BehaviorStates.LEFT_PINCER;
	}

	private void StartRightPincer()
	{
		// The right pincer's hitbox starts spanning x 18.8 to 32.1.
		RightPincerPosition = new Vector2(31.7f, level.chris.GetHitbox(false).center.y);
		PreRightPincerPosition = RightPincerPosition;
		AnimationFrame = 0f;
		behaviorState = BehaviorStates.RIGHT_PINCER;
	}

	private void StartStinger()
	{
		// The target x is fixed here and not updated during the attack. Descent then starts from y
		// = 0.
		StingerPosition = new Vector2(level.chris.GetHitbox(false).center.x, 0f);
		PreStingerPosition = StingerPosition;
		AnimationFrame = 0f;
		behaviorState = BehaviorStates.STINGER;
	}

	public override void Deactivate()
	{
	}

	public override Sharpness GetSharpness()
	{
		return Sharpness.SHARP;
	}

	public override void OnDamageChris()
	{
	}

	private class SusanView : MonsterView
	{
		private SusanModel susanModel;
		private Component eyesPrefab;
		private SpriteRenderer eyesRenderer;
		private Component appendagePrefab;
		private SpriteRenderer appendageRenderer;
		private float faceFrame;
		private Color appendageForceTint;

		/// <summary>
		/// The body and eyes sit on FarDecorations with the eyes one order above, while the
		/// appendage draws on "Monsters Front".
		/// </summary>
		public SusanView(SusanModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			susanModel = monsterModel;

			spriteRenderer.sortingLayerName = "FarDecorations";

			eyesPrefab = Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			eyesRenderer = eyesPrefab.GetComponent<SpriteRenderer>();
			eyesRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			eyesRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;

			appendagePrefab = Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			appendageRenderer = appendagePrefab.GetComponent<SpriteRenderer>();
			appendageRenderer.sortingLayerName = "Monsters Front";
			maxMonsterId += 2;
			// Both tints start at 0.2 grey. UpdateAppendage switches the appendage tint to 0.3
			// during pincers.
			forceTint = new Color(0.2f, 0.2f, 0.2f);
			appendageForceTint = new Color(0.2f, 0.2f, 0.2f);
		}

		public override void Update()
		{
			float fixedDeltaTimeMultiplier = Time.deltaTime / Time.fixedDeltaTime;

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			// faceFrame wraps every 24 steps, showing susan[0] to susan[3] for six steps each.
			faceFrame += fixedDeltaTimeMultiplier;
			if (faceFrame > 4 * 6)
			{
				faceFrame -= 4 * 6;
			}

			if (faceFrame < 6)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.susan[0];
			}
			else if (faceFrame < 12)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.susan[1];
			}
			else if (faceFrame < 18)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.susan[2];
			}
			else
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.susan[3];
			}

			float chrisX = monsterModel.level.chris.position.x;
			// Eye sprite by level.chris's x relative to the body. For example, with the body at x
			// = 10, x = 7 gives susan[4], 9 gives susan[5], 11 gives susan[6], and 13 gives
			// susan[7].
			if (chrisX < monsterModel.position.x - 2)
			{
				eyesRenderer.sprite = monsterModel.level.gm.spriteManager.susan[4];
			}
			else if (chrisX < monsterModel.position.x)
			{
				eyesRenderer.sprite = monsterModel.level.gm.spriteManager.susan[5];
			}
			else if (chrisX < monsterModel.position.x + 2)
			{
				eyesRenderer.sprite = monsterModel.level.gm.spriteManager.susan[6];
			}
			else
			{
				eyesRenderer.sprite = monsterModel.level.gm.spriteManager.susan[7];
			}
			if (susanModel.BlinkingInvulnerableTimer > 0f)
			{
				// The integer part of the timer decides visibility. For example, 4.8 truncates to
				// 4 and shows, while 5.3 truncates to 5 and hides.
				if ((int)susanModel.BlinkingInvulnerableTimer % 2 == 0)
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
			// The eyes and appendage blink together with the body.
			eyesRenderer.enabled = spriteRenderer.enabled;
			appendageRenderer.enabled = spriteRenderer.enabled;

			eyesRenderer.transform.position = spriteRenderer.transform.position;

			UpdateAppendage();

			string customShader = null;
			// The custom shader is applied to the appendage only while a stinger is active.
			if (susanModel.behaviorState == BehaviorStates.STINGER)
            {
				customShader = "SusanStinger";
            }
			Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, appendagePrefab, appendageRenderer, appendageForceTint, true, 0f, true, null, true, customShader);
			UpdateShadingAndLighting(null, null);
		}

		private void UpdateAppendage()
        {
			appendageRenderer.flipX = false;

			// During the retreat, the saved attack state keeps the withdrawing appendage drawn. In
			// noncombat states neither branch below matches, so the sprite and position stay as
			// they were.
			BehaviorStates behaviorState = susanModel.behaviorState;
			if (behaviorState == BehaviorStates.RETREATING || behaviorState == BehaviorStates.RETREATED)
            {
				behaviorState = susanModel.retreatingBehaviorState;
			}

			if (behaviorState == BehaviorStates.STINGER)
			{
				appendageForceTint = new Color(0.2f, 0.2f, 0.2f);

				// The sprite cycles every 12 frames, showing susan[14], susan[15] and susan[16]
				// for four frames each.
				if (susanModel.AnimationFrame % 12 < 4)
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[14];
				}
				else if (susanModel.AnimationFrame % 12 < 8)
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[15];
				}
				else
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[16];
				}
				// Time since the last fixed step divided by fixedDeltaTime gives a 0 to 1 fraction
				// for lerping between the previous and current position.
				float interpolationTime = Time.time - Time.fixedTime;
				appendageRenderer.transform.position = Vector3.Lerp(susanModel.PreStingerPosition, susanModel.StingerPosition, interpolationTime / Time.fixedDeltaTime);
			}
			else if (behaviorState == BehaviorStates.LEFT_PINCER || behaviorState == BehaviorStates.RIGHT_PINCER)
			{
				appendageForceTint = new Color(0.3f, 0.3f, 0.3f);

				// These thresholds are not scaled for mean mode. For example, the mean strike
				// (frames 33.3 to 50) shows only susan[10].
				if (susanModel.AnimationFrame < 10)
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[8];
				}
				else if (susanModel.AnimationFrame < 20)
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[9];
				}
				else if (susanModel.AnimationFrame < 60)
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[10];
				}
				else if (susanModel.AnimationFrame < 65)
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[11];
				}
				else if (susanModel.AnimationFrame < 100)
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[12];
				}
				else
				{
					appendageRenderer.sprite = monsterModel.level.gm.spriteManager.susan[12];
				}

				if (behaviorState == BehaviorStates.LEFT_PINCER)
				{
					float interpolationTime = Time.time - Time.fixedTime;
					appendageRenderer.transform.position = Vector3.Lerp(susanModel.PreLeftPincerPosition, susanModel.LeftPincerPosition, interpolationTime / Time.fixedDeltaTime);
				} 
				else
				{
					// flipX is reset to false at the top of each call, so only the right pincer is
					// mirrored.
					appendageRenderer.flipX = true;
					float interpolationTime = Time.time - Time.fixedTime;
					appendageRenderer.transform.position = Vector3.Lerp(susanModel.PreRightPincerPosition, susanModel.RightPincerPosition, interpolationTime / Time.fixedDeltaTime);
				}
			}
		}

		public override void Undraw()
		{
			// The eyes and appendage objects are destroyed here along with the base view's object.
			base.Undraw();
			Object.Destroy(eyesPrefab.gameObject);

			Object.Destroy(appendagePrefab.gameObject);
		}
	}
}
