/*
 * Drives a flying enemy whose spawn tag picks its behaviour: a fixed right or left flyer, a
 * CONTROLLABLE one the player steers vertically that neither takes nor deals damage, or, for any
 * other non-null tag, a flyer parked just beyond one level edge that launches after a delay parsed
 * from the tag. Move counts that delay down, then a one-off sparkle timer, applies steering for
 * the controllable type and gravity once dead. Levels whose name ends with PokerbillPen run level
 * scripts when a pokerbill is damaged or hurts the player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PokerbillModel : MonsterModel
{
	public const float POKERBILL_WIDTH = 2.8f;
	public const float POKERBILL_HEIGHT = 0.2f;
	public bool facingRight;
	public float framesToActivation;
	public float TimeToSparkle;
	public PokerbillModel.BehaviorTypes behaviorType;

	public PokerbillModel(LevelModel level, float startX, float startY, string tag) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "pokerbill";
		this.shadowScale = 1.5f;
		this.tag = tag;
		this.TimeToSparkle = UnityEngine.Random.Range(0.1f, 5f);
		if (tag != null)
		{
			if (tag == "right_flyer")
			{
				this.behaviorType = PokerbillModel.BehaviorTypes.RIGHT_FLYER;
				this.velocity = new Vector2(5f, 0f);
			}
			else if (tag == "left_flyer")
			{
				this.behaviorType = PokerbillModel.BehaviorTypes.LEFT_FLYER;
				this.velocity = new Vector2(-5f, 0f);
			}
			else if (tag == "controllable")
			{
				this.behaviorType = PokerbillModel.BehaviorTypes.CONTROLLABLE;
				this.velocity = new Vector2(5f, 0f);
			}
			else
			{
				try
				{
					// A tag that fails to parse leaves framesToActivation at 0, so Move never
					// launches it.
					this.framesToActivation = Util.ParseFloat(tag);
				}
				catch
				{
				}
				// A spawn in the right half moves just off the left edge (x = -2, or 0 in level
				// builder mode) and vice versa; facingRight is false on the left edge, and Move
				// launches at +4 when it is false, so the pokerbill crosses toward the far side.
				float levelWidth = level.tiles.tileWidth * (float)level.tiles.tileCols;
				if (startX > levelWidth / 2f)
				{
					this.facingRight = false;
					this.velocity = new Vector2(0f, 0f);
					if (level.gm.LEVEL_BUILDER_MODE)
					{
						this.SetX(0f);
					}
					else
					{
						this.SetX(-2f);
					}
				}
				else
				{
					this.facingRight = true;
					this.velocity = new Vector2(0f, 0f);
					if (level.gm.LEVEL_BUILDER_MODE)
					{
						this.SetX(levelWidth);
					}
					else
					{
						this.SetX(levelWidth + 2f);
					}
				}
			}
		}
	}

	public override void Damage(Pow pow)
	{
		if (this.behaviorType == PokerbillModel.BehaviorTypes.CONTROLLABLE)
		{
			return;
		}
		// The PokerbillPen script starts on every call, even for a pokerbill that is already dead.
		if (this.level.levelName.EndsWith("PokerbillPen"))
		{
			this.level.StartCustomScript1();
		}
		if (!this.dead)
		{
			this.PlayDamageSound();
			this.velocity.x = pow.xforce * 0.75f;
			this.velocity.y = pow.yforce * 0.75f;
			this.dead = true;
		}
	}

	public override void Draw()
	{
		this.view = new PokerbillModel.PokerbillView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		// A 2.4 by 0.2 box with its lower edge 0.3 below position.y, spanning x-1.4 to x+1.0 when
		// facingRight and x-1.0 to x+1.4 otherwise.
		if (this.facingRight)
		{
			Rect result = new Rect(this.position.x - 1.4f, this.position.y - 0.2f - 0.1f, 2.3999999f, 0.2f);
			return result;
		}
		Rect result2 = new Rect(this.position.x - 1.4f + 0.4f, this.position.y - 0.2f - 0.1f, 2.3999999f, 0.2f);
		return result2;
	}

	public override Vector2 GetActiveAtLongRangeDistance()
	{
		return new Vector2(4f, 8f);
	}

	public override void Move(bool blockControls)
	{
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (this.framesToActivation > 0f)
		{
			this.framesToActivation -= deltaTimeRate;
			if (this.framesToActivation <= 0f)
			{
				if (this.facingRight)
				{
					this.velocity = new Vector2(-4f, 0f);
				}
				else
				{
					this.velocity = new Vector2(4f, 0f);
				}
			}
		}
		else if (this.TimeToSparkle > 0f)
		{
			this.TimeToSparkle -= Time.deltaTime;
			if (this.TimeToSparkle <= 0f)
			{
				this.AddSparkle();
			}
		}
		if (this.behaviorType == PokerbillModel.BehaviorTypes.CONTROLLABLE && !blockControls && this.level.chris.DeathState == 0)
		{
			float verticalInput = this.level.gm.player.GetAxisRaw("Move Vertical");
			// Dead zone: axis values under 0.1 in magnitude count as no input.
			if (Math.Abs(verticalInput) < 0.1)
			{
				verticalInput = 0f;
			}
			this.velocity.y = this.velocity.y + verticalInput * deltaTimeRate;
			// Without input the vertical speed eases back by 0.05 per step until within 0.01 of
			// zero; from 0.3 it takes 6 steps.
			if (verticalInput == 0f)
			{
				if ((double)this.velocity.y > 0.01)
				{
					this.velocity.y = this.velocity.y - 0.05f * deltaTimeRate;
				}
				if ((double)this.velocity.y < -0.01)
				{
					this.velocity.y = this.velocity.y + 0.05f * deltaTimeRate;
				}
			}
			// Speed is clamped to ±5 and height to the band -12 to -4.
			if (this.velocity.y > 5f)
			{
				this.velocity.y = 5f;
			}
			if (this.velocity.y < -5f)
			{
				this.velocity.y = -5f;
			}
			if (this.position.y > -4f)
			{
				this.position.y = -4f;
			}
			if (this.position.y < -12f)
			{
				this.position.y = -12f;
			}
		}
		if (this.dead)
		{
			this.velocity.y = this.velocity.y - 1f * deltaTimeRate * 0.75f;
			if (this.velocity.y < -14f)
			{
				this.velocity.y = -14f;
			}
		}
		this.FixedUpdateMovement();
	}

	/// <summary>
	/// The sparkle spawns at a fixed point of the current sprite converted to world space, moves
	/// with the pokerbill's velocity, has no gravity or collisions and a timeToLive of 10 without
	/// fading.
	/// </summary>
	private void AddSparkle()
	{
		if (this.dead)
		{
			return;
		}
		Vector2 sparklePosition = Util.ConvertBitmapPointToWorldPoint(this.view.spriteRenderer, new Vector2(297f, 169f), false);
		string type = "Sparkle";
		ParticleModel particleModel = new ParticleModel(type, this.level, sparklePosition.x, sparklePosition.y);
		particleModel.checkCollisions = false;
		particleModel.velocity.x = this.velocity.x;
		particleModel.velocity.y = this.velocity.y;
		particleModel.ay = 0f;
		particleModel.timeToLive = 10f;
		particleModel.fadeOut = false;
		this.level.AddParticle(particleModel);
	}

	public override void PlayAnimation(string animationName)
	{
	}

	public override void OnDamageChris()
	{
		if (this.level.levelName.EndsWith("PokerbillPen"))
		{
			this.level.StartOnDeathScript();
		}
	}

	/// <summary>
	/// A controllable pokerbill is never deactivated; others are removed from the level once dead.
	/// </summary>
	public override void Deactivate()
	{
		if (this.behaviorType == PokerbillModel.BehaviorTypes.CONTROLLABLE)
		{
			return;
		}
		base.Deactivate();
		if (this.dead)
		{
			this.level.RemoveMonster(this);
		}
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.SHARP;
	}

	public override bool CanBeLightninged()
	{
		return this.behaviorType != PokerbillModel.BehaviorTypes.CONTROLLABLE;
	}

	public override bool CanHurtChris()
	{
		return this.behaviorType != PokerbillModel.BehaviorTypes.CONTROLLABLE;
	}

	private class PokerbillView : MonsterView
	{
		private float frame;

		public PokerbillView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			// A random starting frame from 0 to 39 keeps pokerbills out of step with one another.
			this.frame = (float)UnityEngine.Random.Range(0, 40);
		}

		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			// Alive sprites mirror when moving left; the dead sprite below uses the opposite rule.
			if (this.monsterModel.velocity.x < 0f)
			{
				this.spriteRenderer.flipX = true;
			}
			else
			{
				this.spriteRenderer.flipX = false;
			}
			if (this.monsterModel.IsDead())
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.pokerbill[7];
				if (this.monsterModel.velocity.x < 0f)
				{
					this.spriteRenderer.flipX = false;
				}
				else
				{
					this.spriteRenderer.flipX = true;
				}
			}
			else
			{
				this.frame += deltaTimeRate;
				// Animation loop of 46 units: sprite 0 for 10 units, then sprites 1 to 6 for 6
				// units each.
				if (this.frame > 46f)
				{
					this.frame -= 46f;
				}
				if (this.frame < 10f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.pokerbill[0];
				}
				else if (this.frame < 16f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.pokerbill[1];
				}
				else if (this.frame < 22f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.pokerbill[2];
				}
				else if (this.frame < 28f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.pokerbill[3];
				}
				else if (this.frame < 34f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.pokerbill[4];
				}
				else if (this.frame < 40f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.pokerbill[5];
				}
				else
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.pokerbill[6];
				}
			}
			base.UpdateShadingAndLighting(null, null, false, false, 1f);
		}
	}

	/// <summary>
	/// NORMAL is the default, kept for a null tag or a numeric delay tag.
	/// </summary>
	public enum BehaviorTypes
	{
		NORMAL,
		RIGHT_FLYER,
		LEFT_FLYER,
		CONTROLLABLE
	}
}
