/*
 * A stationary monster that turns to face level.chris every update and throws an EggGrenadeModel
 * toward it each time ThrowTimer passes 40 fixed-step units; any single hit kills it. The nested
 * view maps ThrowTimer to a body sprite and to an eyes sprite drawn on a separate object above it.
 * The view keeps the two objects aligned and destroys the extra one on Undraw.
 */
using System;
using UnityEngine;

public class PenguinGrenadierModel : MonsterModel
{
	public const float PENGUIN_WIDTH = 1.7249999f;
	public const float PENGUIN_HEIGHT = 2f;

	public bool facingRight;
	public float ThrowTimer;

	public PenguinGrenadierModel(LevelModel level, float startX, float startY)
		: base(level, startX, startY)
	{
		this.dead = false;
		this.type = "penguin_grenadier";
		this.shadowScale = 1.6f;
	}

	public override void Damage(Pow pow)
	{
		// No block or immunity: any hit while alive kills it and launches the body at three
		// quarters of the hit's force.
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
		this.view = new PenguinGrenadierModel.PenguinGrenadierView(this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		// Centred on position.x with half of PENGUIN_WIDTH to each side, and its bottom at
		// position.y.
		Rect result = new Rect(position.x - 0.86249995f, position.y, PENGUIN_WIDTH, PENGUIN_HEIGHT);
		return result;
	}

	public override void Move(bool blockControls)
	{
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (!this.dead)
		{
			// Facing follows chris every step, so each grenade goes toward chris's side; at equal
			// x it faces left.
			this.facingRight = (this.level.chris.position.x > this.position.x);
			this.ThrowTimer += deltaTimeRate;
			if (this.ThrowTimer >= 40f)
			{
				// Subtracting keeps the overshoot: 39.5 plus a step of 1.2 gives 40.7, which
				// throws and leaves 0.7, so the throw rhythm does not drift.
				this.ThrowTimer -= 40f;
				// The egg starts 0.9 ahead of centre and 2.1 above the feet, with a random forward
				// speed of 3 to 7 and an upward speed of 10.
				EggGrenadeModel eggGrenadeModel = new EggGrenadeModel(this.level, position.x + (facingRight ? 0.9f : -0.9f), position.y + 2.1f);
				eggGrenadeModel.velocity = new Vector2(facingRight ? UnityEngine.Random.Range(3f, 7f) : UnityEngine.Random.Range(-7f, -3f), 10f);
				eggGrenadeModel.Activate();
				this.level.AddMonster(eggGrenadeModel);
				SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound, view.audioSource2, 0.4f, 0.5f, 1.1f, 1.3f, true, position);
			}
		}
		else
		{
			// Dead bodies fall with gravity 0.75 per unit, capped at 14 downward.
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
		// Removed from the level only once dead.
		if (this.dead)
		{
			this.level.RemoveMonster(this);
		}
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.SHARP;
	}

	private class PenguinGrenadierView : MonsterView
	{
		public PenguinGrenadierView(MonsterModel monsterModel, float startX, float startY)
			: base(monsterModel, startX, startY)
		{
			// The eyes are a second sprite object sorted one step above the body, given the body's
			// colour at full alpha.
			this.eyesPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.eyesRenderer = this.eyesPrefab.GetComponent<SpriteRenderer>();
			this.eyesRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.eyesRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 1;
			MonsterView.maxMonsterId++;
			this.eyesRenderer.color = new Color(this.spriteRenderer.color.r, this.spriteRenderer.color.g, this.spriteRenderer.color.b, 1f);
		}

		public override void Update()
		{
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			Vector3 position = this.monsterPrefab.transform.position;
			this.monsterPrefab.transform.position = position;
			if (this.monsterModel.IsDead())
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[23];
				if (this.monsterModel.velocity.x < 0f)
				{
					this.spriteRenderer.flipX = true;
				}
				else
				{
					this.spriteRenderer.flipX = false;
				}
				// The eyes are hidden while dead and shown again on the living branch.
				this.eyesRenderer.enabled = false;
			}
			else
			{
				this.eyesRenderer.enabled = true;
				PenguinGrenadierModel penguinGrenadierModel = (PenguinGrenadierModel)this.monsterModel;
				// The bands follow ThrowTimer as it rises from 0 to 40: above 35, 30, 25, 10 and
				// 5, and below that, each picks a body sprite; the eyes are empty in the first and
				// last bands.
				if (penguinGrenadierModel.ThrowTimer > 35f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[32];
				}
				else if (penguinGrenadierModel.ThrowTimer > 30f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[31];
				}
				else if (penguinGrenadierModel.ThrowTimer > 25f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[30];
				}
				else if (penguinGrenadierModel.ThrowTimer > 10f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[29];
				}
				else if (penguinGrenadierModel.ThrowTimer > 5f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[34];
				}
				else
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[33];
				}
				if (penguinGrenadierModel.ThrowTimer > 35f)
				{
					this.eyesRenderer.sprite = null;
				}
				else if (penguinGrenadierModel.ThrowTimer > 30f)
				{
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[37];
				}
				else if (penguinGrenadierModel.ThrowTimer > 25f)
				{
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[36];
				}
				else if (penguinGrenadierModel.ThrowTimer > 10f)
				{
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[35];
				}
				else if (penguinGrenadierModel.ThrowTimer > 5f)
				{
					this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[38];
				}
				else
				{
					this.eyesRenderer.sprite = null;
				}
				if (!penguinGrenadierModel.facingRight)
				{
					this.spriteRenderer.flipX = false;
				}
				else
				{
					this.spriteRenderer.flipX = true;
				}
			}
			// The eyes copy the body's position, scale and flip every frame, whichever branch ran.
			this.eyesPrefab.transform.position = this.monsterPrefab.transform.position;
			this.eyesPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.eyesRenderer.flipX = this.spriteRenderer.flipX;
			this.UpdateShadingAndLighting(null, null, false, false, 1f);
		}

		public override void Undraw()
		{
			// This view created the eyes object, so it destroys it before the base cleanup.
			UnityEngine.Object.Destroy(this.eyesPrefab.gameObject);
			base.Undraw();
		}

		private Component eyesPrefab;

		private SpriteRenderer eyesRenderer;

		private TilesModel.TileSoundClass soundClass;
	}
}
