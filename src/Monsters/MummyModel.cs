/*
 * Runs a stationary mummy enemy that turns around at random intervals and spits streams of vomit
 * projectiles while Chris is in front of it, in clear line of sight and on camera. Move runs each
 * fixed step, ticking the invulnerability timer and calling HandleAlertMovement to update the
 * turn, shoot and just-shot timers. The nested view reads those timers every frame to choose a
 * sprite. A "Prone" animation switches the mummy into a lying state in which it cannot move, be
 * damaged, block spells or hurt Chris.
 */
using UnityEngine;

public class MummyModel : MonsterModel
{
	private class MummyView : MonsterView
	{
		private MummyModel mummyModel;

		private float frame;

		public MummyView(MummyModel monsterModel, float startX, float startY)
			: base(monsterModel, startX, startY)
		{
			mummyModel = monsterModel;
		}

		/// <summary>
		/// Checks run in priority order: dead, then prone, then shooting, just-shot, just-turned
		/// and idle, so only the first matching state picks the sprite.
		/// </summary>
		public override void Update()
		{
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
			if (monsterModel.IsDead())
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[10];
				if (monsterModel.velocity.x > 0f)
				{
					spriteRenderer.flipX = false;
				}
				else
				{
					spriteRenderer.flipX = true;
				}
			}
			else if (mummyModel.isProne)
			{
				if (!mummyModel.facingRight)
				{
					spriteRenderer.flipX = false;
				}
				else
				{
					spriteRenderer.flipX = true;
				}
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[11];
			}
			else
			{
				if (!mummyModel.facingRight)
				{
					spriteRenderer.flipX = false;
				}
				else
				{
					spriteRenderer.flipX = true;
				}
				if (mummyModel.IsShooting)
				{
					// While shooting, ticks 0 to 4 and 4 to 8 each show their own frame, then the
					// last two frames alternate every 4 ticks (for example, 13 % 8 = 5 picks the
					// last frame).
					if (mummyModel.ShootingTimer < 4f)
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[4];
					}
					else if (mummyModel.ShootingTimer < 8f)
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[5];
					}
					else if (mummyModel.ShootingTimer % 8f < 4f)
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[6];
					}
					else
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[7];
					}
				}
				else if (mummyModel.JustShotTimer > 0f)
				{
					if (mummyModel.JustShotTimer > 4f)
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[8];
					}
					else
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[9];
					}
				}
				else if (mummyModel.JustTurnedTimer > 0f)
				{
					if (mummyModel.JustTurnedTimer > 8f)
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[1];
					}
					else if (mummyModel.JustTurnedTimer > 4f)
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[2];
					}
					else
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[3];
					}
					// The turn frames are drawn with the flip inverted from the new facing set by
					// Damage or HandleAlertMovement.
					spriteRenderer.flipX = !spriteRenderer.flipX;
				}
				else
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[0];
				}
			}
			if (mummyModel.BlinkingInvulnerableTimer > 0f && !mummyModel.dead)
			{
				// The integer part of the timer toggles visibility each tick, so the sprite
				// flickers until the timer reaches zero.
				if ((int)mummyModel.BlinkingInvulnerableTimer % 2 == 0)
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
			UpdateShadingAndLighting();
		}
	}

	public const float MUMMY_WIDTH = 0.8f;

	public const float MUMMY_HEIGHT = 2.15f;

	public bool facingRight;

	public float TurnTimer;

	public float JustTurnedTimer;

	public float JustShotTimer;

	public float ShootingTimer;

	public bool IsShooting;

	public bool isProne;

	/// <summary>
	/// TurnTimer starts at a random whole number from 120 to 299, so the first turn happens at a
	/// different time for each mummy.
	/// </summary>
	public MummyModel(LevelModel level, float startX, float startY, bool facingLeft)
		: base(level, startX, startY)
	{
		facingRight = !facingLeft;
		dead = false;
		type = "mummy";
		shadowScale = 1f;
		hp = 6f;
		maxHp = 6f;
		infront = true;
		TurnTimer = Random.Range(120, 300);
	}

	public override void Damage(Pow pow)
	{
		// A prone mummy and one that is still blinking ignore hits completely.
		if (isProne)
		{
			return;
		}
		if (BlinkingInvulnerableTimer > 0f)
		{
			return;
		}
		if (!dead)
		{
			PlayDamageSound();
			hp -= pow.damage;
			BlinkingInvulnerableTimer = pow.iframes;
			// A hit also turns the mummy toward Chris and plays the 12-tick turn animation.
			facingRight = level.chris.position.x > position.x;
			JustTurnedTimer = 12f;
			if (hp <= 0f)
			{
				// A killing blow keeps three quarters of the pow's force, and Move then applies
				// gravity to that velocity.
				velocity.x = pow.xforce * 0.75f;
				velocity.y = pow.yforce * 0.75f;
				dead = true;
				view.audioSource2.Stop();
			}
		}
	}

	public override bool IsImmuneToHits(Pow pow)
	{
		if (BlinkingInvulnerableTimer > 0f)
		{
			return true;
		}
		if (isProne)
		{
			return true;
		}
		return base.IsImmuneToHits(pow);
	}

	public override void Draw()
	{
		view = new MummyView(this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(position.x - 0.4f, position.y, 0.8f, 2.15f);
		return result;
	}

	public override void Move(bool blockControls)
	{
		// Timers count in fixed-step units: when deltaTime equals fixedDeltaTime the rate is 1,
		// and a frame twice that long advances every timer by 2.
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (BlinkingInvulnerableTimer > 0f)
		{
			BlinkingInvulnerableTimer -= deltaTimeRate;
			if (BlinkingInvulnerableTimer < 0f)
			{
				BlinkingInvulnerableTimer = 0f;
			}
		}
		if (!dead && !isProne)
		{
			HandleAlertMovement(deltaTimeRate);
		}
		else if (isProne)
		{
			velocity = new Vector2(0f, 0f);
		}
		else
		{
			// Dead mummies fall, gaining 0.75 of downward speed per step, with the fall speed
			// capped at 14.
			velocity.y -= 1f * deltaTimeRate * 0.75f;
			if (velocity.y < -14f)
			{
				velocity.y = -14f;
			}
		}
		FixedUpdateMovement();
	}

	private void HandleAlertMovement(float deltaTimeRate)
	{
		// An alert mummy never walks, so its velocity is reset to zero every step.
		velocity = new Vector2(0f, 0f);
		if (JustTurnedTimer > 0f)
		{
			JustTurnedTimer -= deltaTimeRate;
		}
		if (JustShotTimer > 0f)
		{
			JustShotTimer -= deltaTimeRate;
		}
		if (!IsShooting)
		{
			TurnTimer -= deltaTimeRate;
			if (TurnTimer <= 0f)
			{
				// In mean mode the turn delay is shortened to 120 to 159 steps.
				TurnTimer = Random.Range(120, 300);
				if (level.gm.gameData.IsMeanMode())
				{
					TurnTimer = Random.Range(120, 160);
				}
				JustTurnedTimer = 12f;
				facingRight = !facingRight;
			}
		}
		// Hitbox center y is position.y + 1.075, so the eye sits at position.y + 2.675, near the
		// height where vomit spawns.
		Vector2 eyePoint = new Vector2(position.x, GetHitbox().center.y + 1.6f);
		// The mummy shoots only if it faces Chris's side, the line from Chris's hitbox center to
		// the eye is clear, and it is within the strict camera check with a 0.5 margin. Losing any
		// of these ends shooting and starts the 8-tick just-shot animation.
		if (facingRight == level.chris.position.x > position.x && !level.tiles.IsLineObstructed(level.chris.GetHitbox().center, eyePoint) && level.IsInCameraStrict(this, 0.5f))
		{
			if (!IsShooting)
			{
				ShootingTimer = 0f;
				IsShooting = true;
			}
		}
		else if (IsShooting)
		{
			JustShotTimer = 8f;
			IsShooting = false;
			view.audioSource2.Stop();
		}
		if (!IsShooting)
		{
			return;
		}
		ShootingTimer += deltaTimeRate;
		if (!view.audioSource2.isPlaying)
		{
			SoundManager.PlaySound(level.gm.soundManager.mummySound, view.audioSource2, 0.7f, 0.8f, 0.95f, 1.05f, true, position);
		}
		// After the first 8 ticks of shooting, every further step spawns two projectiles 1.06 to
		// the facing side at 18 speed. The second projectile's speed is scaled by 0.8 to 1.2, and
		// each gets a random vertical speed between -3 and 3.
		if (ShootingTimer >= 8f)
		{
			VomitModel vomitModel = new VomitModel(level, position.x + (facingRight ? 1.06f : (-1.06f)), position.y + 2.76f + Random.Range(-0.04f, 0.04f));
			vomitModel.velocity = new Vector2((float)((!facingRight) ? (-18) : 18), Random.Range(-3f, 3f));
			level.AddMonster(vomitModel);
			vomitModel = new VomitModel(level, position.x + (facingRight ? 1.06f : (-1.06f)), position.y + 2.76f + Random.Range(-0.04f, 0.04f));
			vomitModel.velocity = new Vector2((float)((!facingRight) ? (-18) : 18) * Random.Range(0.8f, 1.2f), Random.Range(-3f, 3f));
			level.AddMonster(vomitModel);
		}
		// Outside mean mode, shooting gives up after 420 ticks and the mummy turns away. In mean
		// mode it keeps shooting for as long as the sight conditions hold.
		if (ShootingTimer > 420f && !level.gm.gameData.IsMeanMode())
		{
			TurnTimer = Random.Range(120, 300);
			facingRight = !facingRight;
			JustShotTimer = 8f;
			IsShooting = false;
			view.audioSource2.Stop();
		}
	}

	public override void OnDamageChris()
	{
	}

	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Prone")
		{
			isProne = true;
			shadowScale = 2f;
		}
	}

	public override void Deactivate()
	{
		// The looping shooting sound is stopped before deactivation, and dead mummies are also
		// removed from the level.
		IsShooting = false;
		if (view != null)
		{
			view.audioSource2.Stop();
		}
		base.Deactivate();
		if (dead)
		{
			level.RemoveMonster(this);
		}
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.BLUNT;
	}

	public override bool BlocksSpells()
	{
		return !isProne;
	}

	public override bool CanBeLightninged()
	{
		return !isProne;
	}

	public override bool CanHurtChris()
	{
		return !isProne;
	}
}
