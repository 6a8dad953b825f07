/*
 * A sword monster driven by a mode state machine in Move. IDLE and WALK alternate on timers while
 * CheckForAlert looks for level.chris ahead of it; a sighting starts a DASH, which ends at a wall
 * or ledge in a SLASH, and SLASH and BLOCK both fall back to IDLE. Damage from the front without
 * breaksArmor becomes a BLOCK instead of a kill. PlayAnimation("Shade") starts ShadeAppearedTimer,
 * and while it runs Move only counts down, hits are ignored and it cannot hurt. The nested view
 * reads mode, AnimationTimer, blockLeft and the shade fields each frame to choose sprite, flip and
 * tint.
 */
using UnityEngine;

public class NinjaCatSwordModel : MonsterModel
{
	public const float CAT_WIDTH = 0.8f;
	public const float CAT_HEIGHT = 1.4f;

	public bool facingRight;
	public NinjaCatSwordModel.Modes mode;
	/// <summary>
	/// Counts fixed-step units within the current mode; every mode change resets it to 0, and the
	/// view uses it directly to step the SLASH sprites.
	/// </summary>
	public float AnimationTimer;
	public bool isShade;
	/// <summary>
	/// Set to 60 by the Shade animation and counted down by Move; while above 0 the monster is
	/// frozen, immune and harmless, and the view fades it in from this value.
	/// </summary>
	public float ShadeAppearedTimer;
	/// <summary>
	/// Flipped each time a BLOCK starts from another mode, so successive blocks alternate between
	/// the two block sprites.
	/// </summary>
	public bool blockLeft = true;

	public NinjaCatSwordModel(LevelModel level, float startX, float startY, bool left, string tag)
		: base(level, startX, startY)
	{
		this.dead = false;
		this.type = "ninja_cat_sword";
		this.shadowScale = 1f;
		// Defaults to facing left; only a false left argument turns it right.
		if (!left)
		{
			this.facingRight = true;
		}
		this.tag = tag;
	}

	public override void Damage(Pow pow)
	{
		// Ignores all damage while dead or while the shade is still appearing.
		if (!this.dead && ShadeAppearedTimer <= 0f)
		{
			// A blow counts as frontal when it has no horizontal force or pushes against the
			// facing: facing right, xforce -3 is frontal, while xforce 3 hits the back and falls
			// through to the kill below.
			if (pow.xforce == 0f || this.facingRight == pow.xforce < 0f)
			{
				if (!pow.breaksArmor)
				{
					// The clink and the blockLeft flip happen only on entering BLOCK; a hit during
					// a block just freezes it again and restarts the 16-unit block timer.
					if (this.mode != NinjaCatSwordModel.Modes.BLOCK)
					{
						SoundManager.PlaySound(this.level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
						this.blockLeft = !this.blockLeft;
					}
					this.velocity.x = 0f;
					this.velocity.y = 0f;
					this.mode = NinjaCatSwordModel.Modes.BLOCK;
					this.AnimationTimer = 0f;
					return;
				}
			}
			// Back hits and armor-breaking hits kill in one blow and launch the body at three
			// quarters of the hit's force, which the dead branch of Move then pulls down.
			this.PlayDamageSound();
			this.velocity.x = pow.xforce * 0.75f;
			this.velocity.y = pow.yforce * 0.75f;
			this.dead = true;
		}
	}

	public override bool IsImmuneToHits(Pow pow)
	{
		if (ShadeAppearedTimer > 0)
			return true;
		// Frontal blows, judged as in Damage, are reported as immune; only back hits defer to the
		// base rule.
		if (pow.xforce == 0f || this.facingRight == pow.xforce < 0f)
		{
			return true;
		}
		return base.IsImmuneToHits(pow);
	}

	public override void Draw()
	{
		this.view = new NinjaCatSwordModel.NinjaCatSwordView(this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		// Bottom-centred on position: normally 0.8 wide from x-0.4, widened to 1.2 from x-0.6
		// while slashing so the swing reaches further on both sides.
		if (this.mode == NinjaCatSwordModel.Modes.SLASH)
		{
			return new Rect(position.x - 0.6f, position.y, 1.2f, CAT_HEIGHT);
		}
		Rect result = new Rect(position.x - 0.4f, position.y, CAT_WIDTH, CAT_HEIGHT);
		return result;
	}

	private void CheckForAlert()
	{
		// Together the two tests require level.chris to be on the side it faces: facing right
		// needs chris.x > x, facing left needs chris.x < x, and equal x never alerts.
		if (this.level.chris.position.x < this.position.x || this.facingRight)
		{
			if (this.level.chris.position.x > this.position.x || !this.facingRight)
			{
				if (this.level.IsInCameraStrict(this, 0f, 0f, 0f, 0f))
				{
					Rect hitbox = this.GetHitbox();
					Rect chrisHitbox = this.level.chris.GetHitbox(false);
					Vector2 chrisPoint = new Vector2(chrisHitbox.center.x, chrisHitbox.center.y + 0.3f);
					// Line of sight runs from its hitbox centre to 0.3 above the centre of chris's
					// hitbox, and chris's feet must be strictly within one unit of its own height.
					if (!this.level.tiles.IsLineObstructed(hitbox.center, chrisPoint) && this.level.chris.position.y > this.position.y - 1f && this.level.chris.position.y < this.position.y + 1f)
					{
						this.AnimationTimer = 0f;
						this.mode = NinjaCatSwordModel.Modes.DASH;
						SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound, view.audioSource2, 0.8f, 0.8f, 0.7f, 0.8f, true, position);
					}
				}
			}
		}
	}

	public override void Move(bool blockControls)
	{
		// Timers count in fixed-step units: a frame lasting two fixed steps advances them by 2, so
		// durations stay the same at any frame rate.
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (ShadeAppearedTimer > 0f)
		{
			ShadeAppearedTimer -= deltaTimeRate;
			// Returning here also skips FixedUpdateMovement, so the shade does not move until its
			// timer runs out.
			return;
		}
		if (!this.dead)
		{
			if (this.mode == NinjaCatSwordModel.Modes.IDLE)
			{
				this.velocity = new Vector2(0f, 0f);
				this.AnimationTimer += deltaTimeRate;
				// Idles for 36 units, then walks; CheckForAlert below can still override either
				// mode.
				if (this.AnimationTimer >= 36f)
				{
					this.mode = NinjaCatSwordModel.Modes.WALK;
					this.AnimationTimer = 0f;
				}
				this.CheckForAlert();
			}
			else if (this.mode == NinjaCatSwordModel.Modes.WALK)
			{
				this.AnimationTimer += deltaTimeRate;
				if (this.facingRight)
				{
					this.velocity.x = 4f;
				}
				else
				{
					this.velocity.x = -4f;
				}
				// Probes 0.45 either side of centre: a solid tile 0.5 above the feet is a wall,
				// and no solid tile 0.3 below the feet is a ledge.
				bool wallLeft = this.level.tiles.getObstacle(this.position.x - 0.4f - 0.05f, this.position.y + 0.5f, false, true, false);
				bool ledgeLeft = !this.level.tiles.getObstacle(this.position.x - 0.4f - 0.05f, this.position.y - 0.3f, false, true, false);
				bool wallRight = this.level.tiles.getObstacle(this.position.x + 0.4f + 0.05f, this.position.y + 0.5f, false, true, false);
				bool ledgeRight = !this.level.tiles.getObstacle(this.position.x + 0.4f + 0.05f, this.position.y - 0.3f, false, true, false);
				// Only the side it is moving toward matters; it turns around rather than walking
				// into a wall or off an edge.
				if ((this.velocity.x < 0f && (wallLeft || ledgeLeft)) || (this.velocity.x > 0f && (wallRight || ledgeRight)))
				{
					this.facingRight = !this.facingRight;
					this.velocity.x = this.velocity.x * -1f;
				}
				// Walks for 80 units, then goes back to IDLE.
				if (this.AnimationTimer >= 80f)
				{
					this.mode = NinjaCatSwordModel.Modes.IDLE;
					this.AnimationTimer = 0f;
				}
				this.CheckForAlert();
			}
			else if (this.mode == NinjaCatSwordModel.Modes.BLOCK)
			{
				this.velocity = new Vector2(0f, 0f);
				this.AnimationTimer += deltaTimeRate;
				if (this.AnimationTimer >= 16f)
				{
					this.mode = NinjaCatSwordModel.Modes.IDLE;
					this.AnimationTimer = 0f;
				}
			}
			else
			{
				// DASH has no timer and keeps speed 8 until the same wall or ledge probe stops it,
				// so it ends in a slash at the edge instead of running off.
				if (this.mode == NinjaCatSwordModel.Modes.DASH)
				{
					if (this.facingRight)
					{
						this.velocity = new Vector2(8f, 0f);
					}
					else
					{
						this.velocity = new Vector2(-8f, 0f);
					}
					bool wallLeft = this.level.tiles.getObstacle(this.position.x - 0.4f - 0.05f, this.position.y + 0.5f, false, true, false);
					bool ledgeLeft = !this.level.tiles.getObstacle(this.position.x - 0.4f - 0.05f, this.position.y - 0.3f, false, true, false);
					bool wallRight = this.level.tiles.getObstacle(this.position.x + 0.4f + 0.05f, this.position.y + 0.5f, false, true, false);
					bool ledgeRight = !this.level.tiles.getObstacle(this.position.x + 0.4f + 0.05f, this.position.y - 0.3f, false, true, false);
					if ((this.velocity.x < 0f && (wallLeft || ledgeLeft)) || (this.velocity.x > 0f && (wallRight || ledgeRight)))
					{
						this.velocity.x = 0f;
						this.mode = NinjaCatSwordModel.Modes.SLASH;
						this.AnimationTimer = 0f;
						SoundManager.PlaySound(this.level.gm.soundManager.swordSound, view.audioSource2, 0.8f, 0.8f, 1.3f, 1.4f, true, position);
					}
				}
				else if (this.mode == NinjaCatSwordModel.Modes.SLASH)
				{
					this.velocity = new Vector2(0f, 0f);
					this.AnimationTimer += deltaTimeRate;
					// The slash lasts 16 units, matching the view's four 4-unit slash sprites.
					if (this.AnimationTimer >= 16f)
					{
						this.mode = NinjaCatSwordModel.Modes.IDLE;
						this.AnimationTimer = 0f;
					}
				}
			}
		}
		else
		{
			// Dead bodies fall with gravity 0.75 per unit, capped at 14 downward, and keep the
			// horizontal velocity from the killing hit.
			this.velocity.y = this.velocity.y - 1f * deltaTimeRate * 0.75f;
			if (this.velocity.y < -14f)
			{
				this.velocity.y = -14f;
			}
		}
		this.FixedUpdateMovement();
	}

	public override void OnDamageChris()
	{
		// Touching chris triggers a slash on the spot, interrupting whatever mode it was in.
		SoundManager.PlaySound(this.level.gm.soundManager.swordSound, view.audioSource2, 0.8f, 0.8f, 1.3f, 1.4f, true, position);
		this.mode = NinjaCatSwordModel.Modes.SLASH;
		this.AnimationTimer = 0f;
	}

	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Shade")
		{
			this.isShade = true;
			ShadeAppearedTimer = 60f;
			// Turns to face chris as it appears, which puts chris on the side CheckForAlert looks
			// at.
			this.facingRight = this.level.chris.position.x > this.position.x;
			Util.AddTransformationPoofs(this.level, this.GetHitbox(), false);
			SoundManager.PlaySound(this.level.gm.soundManager.poofSound, view.audioSource, 0.8f, 0.8f, 0.95f, 1.05f, true, position);
		}
	}

	public override void Deactivate()
	{
		// A shade skips the base deactivation and is removed only once dead; after a dead shade is
		// removed, StartCustomScript1 runs if NoAliveMonsters reports none left.
		if (!isShade)
			base.Deactivate();
		if (this.dead)
		{
			this.level.RemoveMonster(this);
			if (this.isShade && this.level.NoAliveMonsters())
			{
				this.level.StartCustomScript1();
			}
		}
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.SHARP;
	}

	public override bool CanHurtChris()
	{
		return this.ShadeAppearedTimer <= 0f;
	}

	public enum Modes
	{
		IDLE,
		WALK,
		BLOCK,
		DASH,
		SLASH
	}

	private class NinjaCatSwordView : MonsterView
	{
		public NinjaCatSwordView(MonsterModel monsterModel, float startX, float startY)
			: base(monsterModel, startX, startY)
		{
			// Keeps the starting colour so the shade tint is recomputed from it each frame rather
			// than compounding.
			this.origColor = this.spriteRenderer.color;
		}

		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			Vector3 position = this.monsterPrefab.transform.position;
			// Draws the sprite half a unit below the interpolated position.
			position.y -= 0.5f;
			this.monsterPrefab.transform.position = position;
			NinjaCatSwordModel ninjaCatSwordModel = (NinjaCatSwordModel)this.monsterModel;
			if (this.monsterModel.IsDead())
			{
				// The dead sprite is flipped by flight direction rather than by facingRight.
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[49];
				if (this.monsterModel.velocity.x < 0f)
				{
					this.spriteRenderer.flipX = true;
				}
				else
				{
					this.spriteRenderer.flipX = false;
				}
			}
			else
			{
				if (ninjaCatSwordModel.mode == NinjaCatSwordModel.Modes.IDLE)
				{
					// frame is shared by all looping modes and is not reset on a mode change, so a
					// new loop may start partway through.
					this.frame += deltaTimeRate;
					if (this.frame > 32f)
					{
						this.frame -= 32f;
					}
					// A 32-unit loop of four 8-unit steps that returns through the middle sprite.
					if (this.frame < 8f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[33];
					}
					else if (this.frame < 16f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[34];
					}
					else if (this.frame < 24f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[35];
					}
					else
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[34];
					}
				}
				else if (ninjaCatSwordModel.mode == NinjaCatSwordModel.Modes.WALK)
				{
					// A 30-unit loop of six 5-unit steps.
					this.frame += deltaTimeRate;
					if (this.frame > 30f)
					{
						this.frame -= 30f;
					}
					if (this.frame < 5f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[36];
					}
					else if (this.frame < 10f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[37];
					}
					else if (this.frame < 15f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[38];
					}
					else if (this.frame < 20f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[39];
					}
					else if (this.frame < 25f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[40];
					}
					else
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[41];
					}
				}
				else if (ninjaCatSwordModel.mode == NinjaCatSwordModel.Modes.BLOCK)
				{
					if (ninjaCatSwordModel.blockLeft)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[42];
					}
					else
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[43];
					}
				}
				else if (ninjaCatSwordModel.mode == NinjaCatSwordModel.Modes.DASH)
				{
					// An 8-unit loop alternating two sprites every 4 units.
					this.frame += deltaTimeRate;
					if (this.frame > 8f)
					{
						this.frame -= 8f;
					}
					if (this.frame < 4f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[44];
					}
					else
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[45];
					}
				}
				else if (ninjaCatSwordModel.mode == NinjaCatSwordModel.Modes.SLASH)
				{
					// Driven by the model's AnimationTimer rather than frame, so the four sprites
					// line up with the 16-unit slash in Move.
					if (ninjaCatSwordModel.AnimationTimer < 4f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[45];
					}
					else if (ninjaCatSwordModel.AnimationTimer < 8f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[46];
					}
					else if (ninjaCatSwordModel.AnimationTimer < 12f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[47];
					}
					else
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.ninjaCat[48];
					}
				}
				if (!ninjaCatSwordModel.facingRight)
				{
					this.spriteRenderer.flipX = false;
				}
				else
				{
					this.spriteRenderer.flipX = true;
				}
			}
			if (ninjaCatSwordModel.isShade)
			{
				// The tint fades with the shade timer: at 60 the fade is 0.5, giving alpha 0.05
				// with red and green lowered by 1 and blue by 0.5; at 30, alpha is 0.3; at 0,
				// alpha is 0.55 with the original colour.
				float shadeFade = 0.5f * (ninjaCatSwordModel.ShadeAppearedTimer / 60f);
				float alpha = 0.55f - shadeFade;
				this.spriteRenderer.color = new Color(this.origColor.r - shadeFade * 2f, this.origColor.g - shadeFade * 2f, this.origColor.b - shadeFade, alpha);
			}
			this.UpdateShadingAndLighting(null, null, false, false, 1f);
		}

		public override void Undraw()
		{
			base.Undraw();
		}

		private float frame;
		private Color origColor;
		private TilesModel.TileSoundClass soundClass;
	}
}
