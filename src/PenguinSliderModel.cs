/*
 * Drives a penguin that slides at constant speed toward the side the player was on when it first
 * moved, bouncing off walls and falling where its probe tile is open; one hit knocks it away under
 * gravity. The first Move call picks the direction and plays the slide sound through the view, so
 * Draw must come first. The nested view alternates two slide sprites with a matching eye layer and
 * shows a turn pose for 7 units whenever the horizontal velocity changes sign.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PenguinSliderModel : MonsterModel
{
	public const float PENGUIN_WIDTH = 2f;
	public const float PENGUIN_HEIGHT = 1.5f;
	public bool facingRight;
	/// <summary>
	/// False until the first Move, which fixes the direction once; the slider never re-aims at the
	/// player afterwards.
	/// </summary>
	public bool launched;

	public PenguinSliderModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "penguin_slider";
		this.shadowScale = 2f;
	}

	public override void Damage(Pow pow)
	{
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
		this.view = new PenguinSliderModel.PenguinSliderView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		// A 2 by 1.5 box centred on position.x, rising from position.y.
		Rect result = new Rect(this.position.x - 1.0f, this.position.y, 2.0f, 1.5f);
		return result;
	}

	public override void Move(bool blockControls)
	{
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (!this.dead)
		{
			if (!this.launched)
			{
				this.launched = true;
				SoundManager.PlaySound(this.level.gm.soundManager.slideSound, this.view.audioSource, 0.9f, 1f, 1f, 1f, true, this.position);
				this.facingRight = (this.level.chris.position.x > this.position.x);
			}
			// Speed is rewritten every step, 6 or 9 in mean mode, so the 1.5 factor is never
			// compounded.
			if (this.facingRight)
			{
				this.velocity.x = 6f;
			}
			else
			{
				this.velocity.x = -6f;
			}
			if (this.level.gm.gameData.IsMeanMode())
			{
				this.velocity.x = this.velocity.x * 1.5f;
			}
			// Wall probes sit 0.05 beyond each side, 0.7 above position.y; only the side moved
			// toward reverses direction.
			bool wallLeft = this.level.tiles.getObstacle(this.position.x - 1.0f - 0.05f, this.position.y + 0.7f, false, true, false);
			// True when the tile at the centre, 0.2 above position.y, is not solid; then gravity
			// applies, otherwise vertical speed is held at zero.
			bool noFloorBelow = !this.level.tiles.getObstacle(this.position.x, this.position.y + 0.2f, false, true, false);
			bool wallRight = this.level.tiles.getObstacle(this.position.x + 1.0f + 0.05f, this.position.y + 0.7f, false, true, false);
			if (wallLeft && this.velocity.x < 0f)
			{
				this.velocity.x = this.velocity.x * -1f;
				this.facingRight = !this.facingRight;
			}
			if (wallRight && this.velocity.x > 0f)
			{
				this.velocity.x = this.velocity.x * -1f;
				this.facingRight = !this.facingRight;
			}
			if (noFloorBelow)
			{
				// Gravity is 0.75 per fixed step downward, capped at a fall speed of 14; the dead
				// branch uses the same rule.
				this.velocity.y = this.velocity.y - 1f * deltaTimeRate * 0.75f;
				if (this.velocity.y < -14f)
				{
					this.velocity.y = -14f;
				}
			}
			else
			{
				this.velocity.y = 0f;
			}
		}
		else
		{
			this.velocity.y = this.velocity.y - 1f * deltaTimeRate * 0.75f;
			if (this.velocity.y < -14f)
			{
				this.velocity.y = -14f;
			}
		}
		this.FixedUpdateMovement();
	}

	public override void PlayAnimation(string animationName)
	{
	}

	public override void OnDamageChris()
	{
	}

	public override void Deactivate()
	{
		base.Deactivate();
		// A dead slider is also removed from the level after base deactivation.
		if (this.dead)
		{
			this.level.RemoveMonster(this);
		}
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.SHARP;
	}

	/// <summary>
	/// Adds an eye layer one sorting step above the body, with the body's tint but full opacity.
	/// </summary>
	private class PenguinSliderView : MonsterView
	{
		public PenguinSliderView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			this.eyesPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.eyesRenderer = this.eyesPrefab.GetComponent<SpriteRenderer>();
			this.eyesRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.eyesRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 1;
			MonsterView.maxMonsterId++;
			this.eyesRenderer.color = new Color(this.spriteRenderer.color.r, this.spriteRenderer.color.g, this.spriteRenderer.color.b, 1f);
		}

		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			Vector3 position = this.monsterPrefab.transform.position;
			this.monsterPrefab.transform.position = position;
			if (this.monsterModel.IsDead())
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[24];
				if (this.monsterModel.velocity.x < 0f)
				{
					this.spriteRenderer.flipX = true;
				}
				else
				{
					this.spriteRenderer.flipX = false;
				}
				this.eyesRenderer.enabled = false;
			}
			else
			{
				this.eyesRenderer.enabled = true;
				PenguinSliderModel penguinSliderModel = (PenguinSliderModel)this.monsterModel;
				// Slide loop of 8 units: two sprites of 4 units each.
				this.frame += deltaTimeRate;
				if (this.frame > 8f)
				{
					this.frame -= 8f;
				}
				if (this.TurnTimer > 0f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[41];
				}
				else if (this.frame < 4f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[39];
				}
				else
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[40];
				}
				if (this.TurnTimer > 0f)
				{
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[44];
				}
				else if (this.frame < 4f)
				{
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[42];
				}
				else
				{
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[43];
				}
				// flipX follows the velocity sign, true when moving right; a mismatch with the
				// current flip means the slider reversed, which starts the 7-unit turn pose.
				if (this.monsterModel.velocity.x < 0f)
				{
					if (this.spriteRenderer.flipX)
					{
						this.TurnTimer = 7f;
					}
					this.spriteRenderer.flipX = false;
				}
				else
				{
					if (!this.spriteRenderer.flipX)
					{
						this.TurnTimer = 7f;
					}
					this.spriteRenderer.flipX = true;
				}
				if (this.TurnTimer > 0f)
				{
					this.TurnTimer -= deltaTimeRate;
					if (this.TurnTimer < 0f)
					{
						this.TurnTimer = 0f;
					}
				}
			}
			this.eyesPrefab.transform.position = this.monsterPrefab.transform.position;
			this.eyesPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.eyesRenderer.flipX = this.spriteRenderer.flipX;
			base.UpdateShadingAndLighting(null, null, false, false, 1f);
		}

		public override void Undraw()
		{
			UnityEngine.Object.Destroy(this.eyesPrefab.gameObject);
			base.Undraw();
		}

		private float frame;

		/// <summary>
		/// Remaining turn-pose time in fixed-step units, clamped at zero.
		/// </summary>
		private float TurnTimer;

		private Transform eyesPrefab;

		private SpriteRenderer eyesRenderer;
	}
}
