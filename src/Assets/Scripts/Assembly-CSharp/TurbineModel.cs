/*
 * Models a fixed wind turbine trap that pushes the player while the player floats, and emits
 * air-puff particles. Each Move call checks whether the player's hitbox center lies in the
 * turbine's 3-unit lane with a clear tile line to the turbine. If so, it sets or adds a wind
 * velocity on the player, and it spawns one puff while the turbine is on screen. The nested view
 * alternates two sprites at the fixed-step rate and rotates the sprite once for sideways turbines.
 * A "Turn Off" animation request stops the wind, the puffs, the animation and the turbine's
 * ability to hurt.
 */
using System;
using UnityEngine;
using Rewired;

public class TurbineModel : MonsterModel
{

	public const float TURBINE_WIDTH = 3.0f;
	public const float TURBINE_HEIGHT = 0.6f;

	/// <summary>
	/// The N variants spawn no puffs and push nothing. UpN is drawn like Up, and RightN is boxed
	/// and rotated like Right.
	/// </summary>
	public enum Directions
	{
		Up,
		Left,
		Down,
		Right,
		UpN,
		DownN,
		RightN
	}

	public TurbineModel.Directions direction;
	public bool off;

	public TurbineModel(LevelModel level, float startX, float startY, TurbineModel.Directions direction) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "turbine";
		this.shadowScale = 0f;
		this.infront = true;
		this.direction = direction;
		this.tag = direction.ToString();
		this.isTrap = true;
	}

	public override void Damage(Pow pow)
	{
	}

	public override void Draw()
	{
		this.view = new TurbineModel.TurbineView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		// Up and Down share the same box, 3 wide by 0.6 tall, centered on the position. Every
		// other direction gets that box turned sideways, 0.6 wide by 3 tall.
		if (this.direction == TurbineModel.Directions.Down || this.direction == TurbineModel.Directions.DownN)
		{
			Rect result = new Rect(this.position.x - 1.5f, this.position.y - 0.3f, 3f, TurbineModel.TURBINE_HEIGHT);
			return result;
		}
		if (this.direction == TurbineModel.Directions.Up || this.direction == TurbineModel.Directions.UpN)
		{
			Rect result2 = new Rect(this.position.x - 1.5f, this.position.y - 0.3f, 3f, TurbineModel.TURBINE_HEIGHT);
			return result2;
		}
		Rect result3 = new Rect(this.position.x - 0.3f, this.position.y - 1.5f, TurbineModel.TURBINE_HEIGHT, 3f);
		return result3;
	}

	public override bool IsActive()
	{
		return true;
	}

	public override void Move(bool blockControls)
	{
		if (this.level.chris.IsFloating() && !this.off)
		{
			Vector2 center = this.level.chris.GetHitbox(false).center;
			// Vertical wind is skipped entirely in zero difficulty mode, while sideways wind still
			// applies.
			if ((this.direction == TurbineModel.Directions.Up || this.direction == TurbineModel.Directions.Down) && !this.level.gm.gameData.IsZeroDifficultyMode())
			{
				// Lane test: with the turbine at x = 10, centers from 8.5 to 11.5 count, and the
				// tile line between the center and the turbine must be unobstructed.
				if (center.x >= this.position.x - 1.5f && center.x <= this.position.x + 1.5f && !this.level.tiles.IsLineObstructed(center, this.position))
				{
					if (this.direction == TurbineModel.Directions.Up)
					{
						// Vertical wind is assigned rather than added, so when several turbines
						// reach the player, the last one to run wins. Mean mode raises the push
						// from 6 to 8 upward and from 10 to 12 downward.
						this.level.chris.windVelocity.y = 6f;
						if (this.level.gm.gameData.IsMeanMode())
						{
							this.level.chris.windVelocity.y = 8f;
						}
					}
					else
					{
						this.level.chris.windVelocity.y = -10f;
						if (this.level.gm.gameData.IsMeanMode())
						{
							this.level.chris.windVelocity.y = -12f;
						}
					}
				}
			}
			else if (this.direction == TurbineModel.Directions.Left || this.direction == TurbineModel.Directions.Right)
			{
				if (center.y >= this.position.y - 1.5f && center.y <= this.position.y + 1.5f && !this.level.tiles.IsLineObstructed(center, this.position))
				{
					// Sideways wind is added only while the current x wind is below the push
					// amount in that direction. At normal strength, 0 becomes 4.5 and then gains
					// nothing more, but 4.4 would become 8.9. Mean mode uses 5.5.
					if (this.level.gm.gameData.IsMeanMode())
					{
						if (this.direction == TurbineModel.Directions.Right)
						{
							if (this.level.chris.windVelocity.x < 5.5f)
							{
								this.level.chris.windVelocity.x = this.level.chris.windVelocity.x + 5.5f;
							}
						}
						else if (this.level.chris.windVelocity.x > -5.5f)
						{
							this.level.chris.windVelocity.x = this.level.chris.windVelocity.x - 5.5f;
						}
					}
					else if (this.direction == TurbineModel.Directions.Right)
					{
						if (this.level.chris.windVelocity.x < 4.5f)
						{
							this.level.chris.windVelocity.x = this.level.chris.windVelocity.x + 4.5f;
						}
					}
					else if (this.level.chris.windVelocity.x > -4.5f)
					{
						this.level.chris.windVelocity.x = this.level.chris.windVelocity.x - 4.5f;
					}
				}
			}
		}
		// Puffs are spawned only while the turbine is on and within the camera, so off-screen
		// turbines add no particles.
		if (!this.off)
		{
			if (this.direction != TurbineModel.Directions.UpN)
			{
				if (this.direction != TurbineModel.Directions.DownN)
				{
					if (this.level.IsInCamera(this, 0f))
					{
						if (this.direction != TurbineModel.Directions.RightN)
						{
							float x = this.position.x;
							float y = this.position.y;
							// The spawn point jitters by up to one unit across the airflow.
							if (this.direction == TurbineModel.Directions.Left || this.direction == TurbineModel.Directions.Right)
							{
								y += UnityEngine.Random.Range(-1f, 1f);
							}
							else
							{
								x += UnityEngine.Random.Range(-1f, 1f);
							}
							ParticleModel particleModel = new ParticleModel("Air Puff", this.level, x, y);
							particleModel.checkCollisions = false;
							if (this.direction == TurbineModel.Directions.Up)
							{
								particleModel.velocity = new Vector2(0f, 12f);
							}
							if (this.direction == TurbineModel.Directions.Down)
							{
								particleModel.velocity = new Vector2(0f, -12f);
							}
							if (this.direction == TurbineModel.Directions.Left)
							{
								particleModel.velocity = new Vector2(-12f, 0f);
							}
							if (this.direction == TurbineModel.Directions.Right)
							{
								particleModel.velocity = new Vector2(12f, 0f);
							}
							particleModel.ay = 0f;
							// The lifetime varies between 10 and 20.
							particleModel.timeToLive = 15f + UnityEngine.Random.Range(-5f, 5f);
							particleModel.fadeOut = true;
							particleModel.scale = 0.1f;
							particleModel.multiplyScale = 1.25f;
							particleModel.alpha = 0.2f;
							particleModel.rotation = (float)UnityEngine.Random.Range(0, 360);
							this.level.AddParticle(particleModel);
						}
					}
				}
			}
		}
		this.FixedUpdateMovement();
	}

	public override void OnDamageChris()
	{
	}

	public override bool CanHurtChris()
	{
		return !this.off;
	}

	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Turn Off")
		{
			this.off = true;
		}
	}

	public override void Deactivate()
	{
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.SHARP;
	}

	public override bool CanBeLightninged()
	{
		return false;
	}

	public override bool BlocksSpells()
	{
		return false;
	}

	/// <summary>
	/// Draws the turbine at its interpolated position, with a two-sprite spin chosen by direction.
	/// </summary>
	private class TurbineView : MonsterView
	{
		private TurbineModel turbineModel;

		private float frame;

		private bool rotated;

		public TurbineView(TurbineModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			this.turbineModel = monsterModel;
		}

		public override void Update()
		{
			// The frame counter advances by elapsed time measured in fixed steps, so the two
			// sprites swap once per fixed step whatever the render rate.
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			this.frame += deltaTimeRate;
			if (this.turbineModel.direction == TurbineModel.Directions.Up || this.turbineModel.direction == TurbineModel.Directions.UpN)
			{
				// An off turbine freezes on the first sprite of its pair.
				if ((int)this.frame % 2 == 0 || this.turbineModel.off)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.turbine[3];
				}
				else
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.turbine[4];
				}
			}
			else if ((int)this.frame % 2 == 0 || this.turbineModel.off)
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.turbine[0];
			}
			else
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.turbine[1];
			}
			if (this.turbineModel.direction == TurbineModel.Directions.Left)
			{
				// Rotate adds to the current rotation on each call, so it is applied once and then
				// latched by rotated.
				if (!this.rotated)
				{
					this.spriteRenderer.transform.Rotate(new Vector3(0f, 0f, -90f));
				}
				this.rotated = true;
			}
			else if (this.turbineModel.direction == TurbineModel.Directions.Right || this.turbineModel.direction == TurbineModel.Directions.RightN)
			{
				if (!this.rotated)
				{
					this.spriteRenderer.transform.Rotate(new Vector3(0f, 0f, 90f));
				}
				this.rotated = true;
			}
			this.showShading = false;
			this.showHighlights = false;
		}

		public override void Undraw()
		{
			base.Undraw();
		}
	}
}
