/*
 * A hovering armored balloon enemy that lines up with Chris and then charges him sideways. Move
 * runs a state machine: in PREPARING_TO_JOUST it steers to Chris's hitbox-center height within 4
 * units horizontally. It then enters JOUSTING, which holds still for PreJoustPauseTimer and
 * charges for JoustTimer, then pauses in POST_JOUST_PAUSING and starts preparing again. Damage can
 * move it to BLOCKING or DEAD, and PlayAnimation lets scripts set state, facing and a portal mode.
 * The nested view reads behaviorState, facingRight and isPortal each frame to choose the sprite,
 * sword pose and shadow. All timers count fixed-step ticks, since Move subtracts
 * deltaTime/fixedDeltaTime from them.
 */
using System;
using UnityEngine;

public class RedBalloonKnightModel : MonsterModel
{
	/// <summary>
	/// behaviorState is never set in the constructor, so it starts as IDLE; IDLE and STORY_JOUST
	/// have no branch in Move, so the knight keeps whatever velocity it already has.
	/// </summary>
	private enum BehaviorStates
	{
		IDLE,
		PREPARING_TO_JOUST,
		JOUSTING,
		POST_JOUST_PAUSING,
		BLOCKING,
		STORY_JOUST,
		DEAD
	}

	/// <summary>
	/// Rebuilds the knight's look from the model on every Update; it owns the string and sword
	/// views drawn with it.
	/// </summary>
	private class RedBalloonKnightView : MonsterView
	{
		private RedBalloonKnightModel redBalloonKnightModel;

		public float frame;

		public BalloonStringView stringView;

		public BalloonSwordView swordView;

		public RedBalloonKnightView(RedBalloonKnightModel monsterModel, float startX, float startY)
			: base(monsterModel, startX, startY)
		{
			redBalloonKnightModel = monsterModel;
			stringView = new BalloonStringView(monsterModel.level, startX, startY, monsterModel, spriteRenderer);
			swordView = new BalloonSwordView(monsterModel.level, startX, startY, monsterModel, spriteRenderer, false);
		}

		public override void Update()
		{
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
			// flipX is true when facing right, so the base sprite art is mirrored for that
			// direction.
			if (redBalloonKnightModel.facingRight)
			{
				spriteRenderer.flipX = true;
			}
			else
			{
				spriteRenderer.flipX = false;
			}
			spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[0];
			// The sword starts each frame at REST, so IDLE and DEAD fall through to a resting
			// sword.
			swordView.swordPosition = BalloonSwordView.Positions.REST;
			// In portal mode the portal sprite replaces the default, and the string, sword and
			// shield renderers are disabled.
			if (redBalloonKnightModel.isPortal)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.redBalloon[17];
				stringView.stringRenderer.enabled = false;
				swordView.swordRenderer.enabled = false;
				swordView.shieldRenderer.enabled = false;
			}
			else if (redBalloonKnightModel.behaviorState == BehaviorStates.PREPARING_TO_JOUST || redBalloonKnightModel.behaviorState == BehaviorStates.POST_JOUST_PAUSING || redBalloonKnightModel.behaviorState == BehaviorStates.BLOCKING)
			{
				swordView.swordPosition = BalloonSwordView.Positions.READY;
			}
			else if (redBalloonKnightModel.behaviorState == BehaviorStates.JOUSTING || redBalloonKnightModel.behaviorState == BehaviorStates.STORY_JOUST)
			{
				swordView.swordPosition = BalloonSwordView.Positions.JOUST;
			}
			if (!redBalloonKnightModel.isPortal && swordView != null)
			{
				swordView.Update(0f);
			}
			// A dead knight's body sprite is hidden, but its string view still updates below.
			if (redBalloonKnightModel.behaviorState == BehaviorStates.DEAD)
			{
				spriteRenderer.enabled = false;
			}
			UpdateShadingAndLighting(null, (!redBalloonKnightModel.isPortal) ? "BalloonShadow" : "BalloonPortal", false, false);
			if (!redBalloonKnightModel.isPortal)
			{
				stringView.Update();
			}
		}

		/// <summary>
		/// Tears down the string and sword views along with the base view.
		/// </summary>
		public override void Undraw()
		{
			base.Undraw();
			stringView.Undraw();
			if (swordView != null)
			{
				swordView.Undraw();
			}
		}
	}

	/// <summary>
	/// GetHitbox uses these sizes as literals, with half of each (0.49, 0.55) as the offset from
	/// the centre.
	/// </summary>
	public const float RED_BALLOON_WIDTH = 0.98f;

	public const float RED_BALLOON_HEIGHT = 1.1f;

	public bool facingRight;

	public float hoverFrame;

	/// <summary>
	/// These timers count fixed-step ticks; Move subtracts deltaTime/fixedDeltaTime from them.
	/// </summary>
	public float PreJoustPauseTimer;

	public float JoustTimer;

	public float InjuredTimer;

	public float StuckTimer;

	public float PostJoustPauseTimer;

	public float BlockingTimer;

	private bool isPortal;

	private BehaviorStates behaviorState;

	public RedBalloonKnightModel(LevelModel level, float startX, float startY)
		: base(level, startX, startY)
	{
		dead = false;
		type = "red_balloon_knight";
		shadowScale = 1f;
	}

	/// <summary>
	/// Portal mode ignores all damage. An armor-breaking pow pops the knight, and Move removes it
	/// once the pop sound stops. Any other hit clinks and, unless the knight is mid-charge, makes
	/// it block.
	/// </summary>
	public override void Damage(Pow pow)
	{
		if (isPortal)
		{
			return;
		}
		if (pow.breaksArmor)
		{
			SoundManager.PlaySound(level.gm.soundManager.popSound, view.audioSource, 1f, 1f, 0.95f, 1.05f, true, position);
			CreatePoppedPieces();
			behaviorState = BehaviorStates.DEAD;
			velocity = new Vector2(0f, 0f);
			dead = true;
		}
		else
		{
			if (!view.audioSource.isPlaying)
			{
				SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
			}
			// A charging knight keeps charging through ordinary hits; in any other state it
			// freezes, faces Chris and blocks for 10 ticks, and each further hit resets that to
			// 10.
			if (behaviorState != BehaviorStates.JOUSTING)
			{
				behaviorState = BehaviorStates.BLOCKING;
				facingRight = level.chris.position.x > position.x;
				velocity = new Vector2(0f, 0f);
				BlockingTimer = 10f;
			}
		}
	}

	public override bool IsImmuneToHits(Pow pow)
	{
		return true;
	}

	public override void Draw()
	{
		view = new RedBalloonKnightView(this, position.x, position.y);
	}

	public override bool IsActive()
	{
		return true;
	}

	public override Rect GetHitbox()
	{
		// Centred on position: at (10, 5) the box spans x 9.51 to 10.49 and y 4.45 to 5.55.
		Rect result = new Rect(position.x - 0.49f, position.y - 0.55f, 0.98f, 1.1f);
		return result;
	}

	public override void Move(bool blockControls)
	{
		// hoverFrame wraps every 4 seconds, and sin(hoverFrame/2·π) makes one full wave per wrap.
		// The result, at most 1/144 units, is added straight to position.y each call, in every
		// state including portal and dead; for example, hoverFrame 1 adds 1/144.
		hoverFrame += Time.deltaTime;
		if (hoverFrame > 4f)
		{
			hoverFrame -= 4f;
		}
		float hoverOffset = Mathf.Sin(hoverFrame / 2f * Mathf.PI) / 144f;
		position.y += hoverOffset;
		// Returning here skips FixedUpdateMovement, so a portal knight only bobs.
		if (isPortal)
		{
			velocity = new Vector2(0f, 0f);
			return;
		}
		if (behaviorState == BehaviorStates.PREPARING_TO_JOUST)
		{
			if (position.x < level.chris.position.x)
			{
				facingRight = true;
			}
			else
			{
				facingRight = false;
			}
			float y = level.chris.GetHitbox(false).center.y;
			// The knight starts the joust when it is within ±0.1 of Chris's centre height and
			// strictly within 4 units horizontally. With Chris at x 10, a knight at 13 qualifies
			// but one at 14 does not. Velocity is zeroed and a 28-tick wind-up begins.
			if (position.y > y - 0.1 && position.y < y + 0.1 && position.x < level.chris.position.x + 4.0 && position.x > level.chris.position.x - 4.0)
			{
				behaviorState = BehaviorStates.JOUSTING;
				velocity = new Vector2(0f, 0f);
				PreJoustPauseTimer = 28f;
				SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource, 0.45f, 0.45f, 1.7f, 1.7f, true, position);
			}
			else
			{
				// Outside the band the knight moves at 4 units toward it on each axis. A knight at
				// x 6 with Chris at 10 moves right, while one at 8 holds its x position.
				if (position.y < y - 0.1)
				{
					velocity.y = 4f;
				}
				else if (position.y > y + 0.1)
				{
					velocity.y = -4f;
				}
				else
				{
					velocity.y = 0f;
				}
				if (position.x <= level.chris.position.x - 4.0)
				{
					velocity.x = 4f;
				}
				else if (position.x >= level.chris.position.x + 4.0)
				{
					velocity.x = -4f;
				}
				else
				{
					velocity.x = 0f;
				}
			}
			// These probes run after steering and override it this tick. They act only on a
			// component already heading into the tile, so the zeroed velocity from the joust
			// transition passes through unchanged.
			bool hitWall = false;
			// Blocked sideways, the knight moves vertically instead to get around; at or below the
			// target height it goes up, otherwise down.
			if (level.tiles.getObstacle(position.x + 0.49f, position.y, true, true) && velocity.x > 0f)
			{
				velocity.x = 0f;
				if (position.y <= y)
				{
					velocity.y = 4f;
				}
				else
				{
					velocity.y = -4f;
				}
				hitWall = true;
			}
			if (level.tiles.getObstacle(position.x - 0.49f, position.y, true, true) && velocity.x < 0f)
			{
				velocity.x = 0f;
				if (position.y <= y)
				{
					velocity.y = 4f;
				}
				else
				{
					velocity.y = -4f;
				}
				hitWall = true;
			}
			// Blocked by floor or ceiling, it stops vertically and, unless a wall was also hit,
			// slides horizontally toward Chris's side.
			if (level.tiles.getObstacle(position.x, position.y - 0.55f, true, true) && velocity.y < 0f)
			{
				velocity.y = 0f;
				if (!hitWall)
				{
					if (position.x <= level.chris.position.x)
					{
						velocity.x = 4f;
					}
					else
					{
						velocity.x = -4f;
					}
				}
			}
			if (level.tiles.getObstacle(position.x, position.y + 0.55f, true, true) && velocity.y > 0f)
			{
				velocity.y = 0f;
				if (!hitWall)
				{
					if (position.x <= level.chris.position.x)
					{
						velocity.x = 4f;
					}
					else
					{
						velocity.x = -4f;
					}
				}
			}
		}
		else if (behaviorState == BehaviorStates.JOUSTING)
		{
			// There are two phases. While PreJoustPauseTimer is above zero the knight winds up;
			// when it runs out, JoustTimer gets 40 ticks. With deltaTime equal to fixedDeltaTime,
			// that is 28 ticks still and then 40 ticks charging.
			if (PreJoustPauseTimer > 0f)
			{
				PreJoustPauseTimer -= Time.deltaTime / Time.fixedDeltaTime;
				if (PreJoustPauseTimer <= 0f)
				{
					PreJoustPauseTimer = 0f;
					JoustTimer = 40f;
					SoundManager.PlaySound(level.gm.soundManager.propulsionKickSound, view.audioSource, 0.5f, 0.5f, 1.5f, 1.5f, true, position);
				}
			}
			else
			{
				// facingRight is only updated in the preparing branch, so the charge keeps the
				// direction chosen before it began.
				if (facingRight)
				{
					velocity.x = 11f;
				}
				else
				{
					velocity.x = -11f;
				}
				JoustTimer -= Time.deltaTime / Time.fixedDeltaTime;
				// The timer must go below zero, not just reach it. The tick that ends the charge
				// still moves at 11; the 32-tick pause zeroes velocity from the next tick on.
				if (JoustTimer < 0f)
				{
					JoustTimer = 0f;
					behaviorState = BehaviorStates.POST_JOUST_PAUSING;
					PostJoustPauseTimer = 32f;
				}
				else
				{
					// Two air puffs trail the charge, from a fixed point on the sprite's bitmap,
					// moving opposite it at 66% and 75% of its speed.
					ThrowOffAirPuff(new Vector2(1027f, 936f), (0f - velocity.x) * 0.66f, 0.2f);
					ThrowOffAirPuff(new Vector2(1027f, 936f), (0f - velocity.x) * 0.75f, 0.2f);
					bool hitWall = false;
					if (level.tiles.getObstacle(position.x + 0.49f, position.y, true, true) && velocity.x > 0f)
					{
						hitWall = true;
					}
					if (level.tiles.getObstacle(position.x - 0.49f, position.y, true, true) && velocity.x < 0f)
					{
						hitWall = true;
					}
					// Velocity is set back to ±11 each tick and then zeroed here again, so the
					// knight stays pressed against the wall until JoustTimer runs out.
					if (hitWall)
					{
						velocity = new Vector2(0f, 0f);
					}
				}
			}
		}
		else if (behaviorState == BehaviorStates.POST_JOUST_PAUSING)
		{
			velocity = new Vector2(0f, 0f);
			PostJoustPauseTimer -= Time.deltaTime / Time.fixedDeltaTime;
			if (PostJoustPauseTimer <= 0f)
			{
				PostJoustPauseTimer = 0f;
				behaviorState = BehaviorStates.PREPARING_TO_JOUST;
			}
		}
		else if (behaviorState == BehaviorStates.BLOCKING)
		{
			// Frozen while it keeps turning to face Chris; a new hit in Damage refills
			// BlockingTimer.
			velocity = new Vector2(0f, 0f);
			facingRight = level.chris.position.x > position.x;
			BlockingTimer -= Time.deltaTime / Time.fixedDeltaTime;
			if (BlockingTimer <= 0f)
			{
				BlockingTimer = 0f;
				behaviorState = BehaviorStates.PREPARING_TO_JOUST;
			}
		}
		else if (behaviorState == BehaviorStates.DEAD && !view.audioSource.isPlaying)
		{
			// Removal waits until the pop sound on the view's audio source has stopped.
			level.RemoveMonster(this);
		}
		// Applies velocity in every state that reaches here, including IDLE and STORY_JOUST.
		FixedUpdateMovement();
	}

	public override void OnDamageChris()
	{
	}

	public override bool CanHurtChris()
	{
		// In portal mode or once popped, contact does not hurt Chris.
		return !isPortal && !dead;
	}

	/// <summary>
	/// Script commands; names not listed here are ignored. "Portal" leaves behaviorState as it is,
	/// while "Unportal" also restarts the fight. "Joust" sets STORY_JOUST, which the view draws
	/// with a charging sword but which Move never changes.
	/// </summary>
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
		else if (animationName == "Joust")
		{
			SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource, 0.45f, 0.45f, 1.7f, 1.7f, true, position);
			behaviorState = BehaviorStates.STORY_JOUST;
		}
		else if (animationName == "Fight")
		{
			behaviorState = BehaviorStates.PREPARING_TO_JOUST;
		}
		else if (animationName == "Portal")
		{
			isPortal = true;
		}
		else if (animationName == "Unportal")
		{
			isPortal = false;
			behaviorState = BehaviorStates.PREPARING_TO_JOUST;
		}
	}

	public override Sharpness GetSharpness()
	{
		return Sharpness.SHARP;
	}

	public override float GetDamageToChrisLevel()
	{
		return 2f;
	}

	public override bool BlocksSpells()
	{
		return !dead;
	}

	public override bool CanBeLightninged()
	{
		return !dead;
	}

	/// <summary>
	/// The bitmap point is turned into a world point through the current sprite; a result of
	/// exactly (0, 0) is taken as no point, and no puff is made. Velocity is jittered by ±0.1,
	/// lifetime is 5 to 15, and rotation is an integer from 0 to 359.
	/// </summary>
	public void ThrowOffAirPuff(Vector2 bitmapStart, float velocityX, float velocityY)
	{
		string particleName = "Air Puff";
		Vector2 puffPosition = Util.ConvertBitmapPointToWorldPoint(view.spriteRenderer, bitmapStart);
		if (puffPosition.x != 0f || puffPosition.y != 0f)
		{
			ParticleModel particleModel = new ParticleModel(particleName, level, puffPosition.x, puffPosition.y);
			particleModel.checkCollisions = false;
			particleModel.velocity.x = velocityX + UnityEngine.Random.Range(-0.1f, 0.1f);
			particleModel.velocity.y = velocityY + UnityEngine.Random.Range(-0.1f, 0.1f);
			particleModel.ay = UnityEngine.Random.Range(0f, 0.2f);
			particleModel.timeToLive = 10f + UnityEngine.Random.Range(-5f, 5f);
			particleModel.fadeOut = true;
			particleModel.scale = 0.1f;
			particleModel.multiplyScale = 1.25f;
			particleModel.alpha = 0.2f;
			particleModel.rotation = UnityEngine.Random.Range(0, 360);
			level.AddParticle(particleModel);
		}
	}

	/// <summary>
	/// Three pieces: one flies up and right and one up and left, each with integer x speed 5–14 and
	/// y speed 8–19. The third has no upward speed and an x speed from −3 to 2.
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
