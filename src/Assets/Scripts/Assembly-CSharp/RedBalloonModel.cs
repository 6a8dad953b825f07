/*
 * An unarmored hovering balloon that drifts toward Chris when he is within 6 units and pops on any
 * damage. Move bobs it and switches it between IDLE chasing and LAUGHING, which starts when Chris
 * is dying or when it hurts him. The nested view chooses the laugh frame from LaughTimer. If a
 * script has set VictoryOnDefeat, a pop counts the remaining live red balloons and starts the
 * level's victory script when none are left.
 */
using System;
using UnityEngine;

public class RedBalloonModel : MonsterModel
{
	/// <summary>
	/// behaviorState is not set in the constructor, so a new balloon starts in IDLE.
	/// </summary>
	private enum BehaviorStates
	{
		IDLE,
		LAUGHING,
		DEAD
	}

	private class RedBalloonView : MonsterView
	{
		private RedBalloonModel redBalloonModel;

		public float frame;

		public BalloonStringView stringView;

		/// <summary>
		/// Unlike the knight, this view has only a string view and no sword.
		/// </summary>
		public RedBalloonView(RedBalloonModel monsterModel, float startX, float startY)
			: base(monsterModel, startX, startY)
		{
			redBalloonModel = monsterModel;
			stringView = new BalloonStringView(monsterModel.level, startX, startY, monsterModel, spriteRenderer);
		}

		public override void Update()
		{
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
			if (redBalloonModel.facingRight)
			{
				spriteRenderer.flipX = true;
			}
			else
			{
				spriteRenderer.flipX = false;
			}
			if (redBalloonModel.behaviorState == BehaviorStates.IDLE)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[0];
			}
			else if (redBalloonModel.behaviorState == BehaviorStates.LAUGHING)
			{
				// LaughTimer counts down from about 80 through 8-tick bands, showing frames 1 to
				// 10 in turn; for example, 50 is above 48 and shows frame 4.
				if (redBalloonModel.LaughTimer > 72f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[1];
				}
				else if (redBalloonModel.LaughTimer > 64f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[2];
				}
				else if (redBalloonModel.LaughTimer > 56f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[3];
				}
				else if (redBalloonModel.LaughTimer > 48f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[4];
				}
				else if (redBalloonModel.LaughTimer > 40f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[5];
				}
				else if (redBalloonModel.LaughTimer > 32f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[6];
				}
				else if (redBalloonModel.LaughTimer > 24f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[7];
				}
				else if (redBalloonModel.LaughTimer > 16f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[8];
				}
				else if (redBalloonModel.LaughTimer > 8f)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[9];
				}
				else
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[10];
				}
			}
			else if (redBalloonModel.behaviorState == BehaviorStates.DEAD)
			{
				// The popped body is hidden, but its string view still updates below.
				spriteRenderer.enabled = false;
			}
			UpdateShadingAndLighting(null, "BalloonShadow");
			stringView.Update();
		}

		public override void Undraw()
		{
			base.Undraw();
			stringView.Undraw();
		}
	}

	public const float RED_BALLOON_WIDTH = 0.98f;

	public const float RED_BALLOON_HEIGHT = 1.1f;

	public bool facingRight;

	public float hoverFrame;

	private BehaviorStates behaviorState;

	private float LaughTimer;

	private bool VictoryOnDefeat;

	public RedBalloonModel(LevelModel level, float startX, float startY)
		: base(level, startX, startY)
	{
		dead = false;
		type = "red_balloon";
		shadowScale = 1f;
	}

	/// <summary>
	/// No armor or state check: every call pops the balloon.
	/// </summary>
	public override void Damage(Pow pow)
	{
		SoundManager.PlaySound(level.gm.soundManager.popSound, view.audioSource, 1f, 1f, 0.95f, 1.05f, true, position);
		CreatePoppedPieces();
		behaviorState = BehaviorStates.DEAD;
		velocity = new Vector2(0f, 0f);
		dead = true;
		if (!VictoryOnDefeat)
		{
			return;
		}
		// This runs after dead is set above. Only the exact type "red_balloon" is counted, so
		// knights, typed "red_balloon_knight", never delay the victory.
		int aliveRedBalloons = 0;
		for (int i = 0; i < level.monsters.Count; i++)
		{
			if (level.monsters[i].type == "red_balloon" && !level.monsters[i].IsDead())
			{
				aliveRedBalloons++;
			}
		}
		if (aliveRedBalloons == 0)
		{
			level.StartVictoryScript();
		}
	}

	public override void Draw()
	{
		view = new RedBalloonView(this, position.x, position.y);
	}

	public override bool IsActive()
	{
		return true;
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(position.x - 0.49f, position.y - 0.55f, 0.98f, 1.1f);
		return result;
	}

	public override void Move(bool blockControls)
	{
		// The number of fixed-step ticks this frame stands for, used to run LaughTimer down.
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		hoverFrame += Time.deltaTime;
		if (hoverFrame > 4f)
		{
			hoverFrame -= 4f;
		}
		// Same bob as the knight: one wave every 4 seconds, adding at most 1/144 to y each call.
		float hoverOffset = Mathf.Sin(hoverFrame / 2f * Mathf.PI) / 144f;
		position.y += hoverOffset;
		// The LAUGHING check stops the timer from restarting on every tick. Once a laugh of 78 to
		// 81 ticks ends, a still-nonzero DeathState starts another on the next tick.
		if (level.chris.DeathState != 0 && behaviorState != BehaviorStates.LAUGHING)
		{
			LaughTimer = 80 + UnityEngine.Random.Range(-2, 2);
			behaviorState = BehaviorStates.LAUGHING;
			velocity = new Vector2(0f, 0f);
		}
		if (behaviorState == BehaviorStates.LAUGHING)
		{
			LaughTimer -= deltaTimeRate;
			if (LaughTimer <= 0f)
			{
				LaughTimer = 0f;
				behaviorState = BehaviorStates.IDLE;
			}
		}
		else if (behaviorState == BehaviorStates.IDLE)
		{
			// The balloon chases only while no hotspot is active; otherwise it keeps its current
			// velocity.
			if (level.currentHotspot == null)
			{
				facingRight = level.chris.position.x > position.x;
				// Within 6 units it heads straight at Chris's hitbox centre at 4.5: an offset of
				// (3, 4), length 5, gives velocity (2.7, 3.6).
				Vector2 toChris = level.chris.GetHitbox(false).center - (Vector2)position;
				if ((double)toChris.magnitude < 6.0)
				{
					toChris.Normalize();
					velocity = toChris * 4.5f;
				}
				else
				{
					velocity = new Vector2(0f, 0f);
				}
				// Each probe zeroes only the blocked component, so the balloon slides along walls
				// and floors.
				if (level.tiles.getObstacle(position.x + 0.49f, position.y, true, true) && velocity.x > 0f)
				{
					velocity.x = 0f;
				}
				if (level.tiles.getObstacle(position.x - 0.49f, position.y, true, true) && velocity.x < 0f)
				{
					velocity.x = 0f;
				}
				if (level.tiles.getObstacle(position.x, position.y - 0.55f, true, true) && velocity.y < 0f)
				{
					velocity.y = 0f;
				}
				if (level.tiles.getObstacle(position.x, position.y + 0.55f, true, true) && velocity.y > 0f)
				{
					velocity.y = 0f;
				}
			}
		}
		else if (behaviorState == BehaviorStates.DEAD && !view.audioSource.isPlaying)
		{
			// Removal waits until the pop sound has stopped.
			level.RemoveMonster(this);
		}
		FixedUpdateMovement();
	}

	/// <summary>
	/// Hurting Chris starts a laugh of exactly 80 ticks with the balloon frozen in place.
	/// </summary>
	public override void OnDamageChris()
	{
		if (!dead)
		{
			LaughTimer = 80f;
			behaviorState = BehaviorStates.LAUGHING;
			velocity = new Vector2(0f, 0f);
		}
	}

	public override bool CanHurtChris()
	{
		return !dead;
	}

	public override bool BlocksSpells()
	{
		return !dead;
	}

	public override bool CanBeLightninged()
	{
		return !dead;
	}

	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Idle")
		{
			behaviorState = BehaviorStates.IDLE;
		}
		else if (animationName == "Turn Left")
		{
			facingRight = false;
		}
		else if (animationName == "Turn Right")
		{
			facingRight = true;
		}
		else if (animationName == "VictoryOnDefeat")
		{
			// Read only by Damage, which then checks for the victory condition.
			VictoryOnDefeat = true;
		}
	}

	public override Sharpness GetSharpness()
	{
		return Sharpness.BOUNCY;
	}

	/// <summary>
	/// The same three-piece burst as the knight's pop.
	/// </summary>
	public void CreatePoppedPieces()
	{
		ParticleModel piece1 = new ParticleModel("Popped Red Balloon Piece", level, position.x + 0.55f, position.y + 0.82500005f);
		piece1.checkCollisions = true;
		piece1.velocity.x = UnityEngine.Random.Range(5, 15);
		piece1.velocity.y = UnityEngine.Random.Range(8, 20);
		piece1.scale = 1.5f;
		level.AddParticle(piece1);
		ParticleModel piece2 = new ParticleModel("Popped Red Balloon Piece2", level, position.x - 0.55f, position.y + 0.66f);
		piece2.checkCollisions = true;
		piece2.velocity.x = 0f - UnityEngine.Random.Range(5, 15);
		piece2.velocity.y = UnityEngine.Random.Range(8, 20);
		piece2.scale = 1.5f;
		level.AddParticle(piece2);
		ParticleModel piece3 = new ParticleModel("Popped Red Balloon Piece3", level, position.x, position.y + 0.33f);
		piece3.checkCollisions = true;
		piece3.velocity.x = UnityEngine.Random.Range(-3, 3);
		piece3.velocity.y = 0f;
		piece3.scale = 1.5f;
		level.AddParticle(piece3);
	}
}
