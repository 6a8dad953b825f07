/*
 * Drives a player-steered submarine: once a "Control" animation call sets controllable, Move reads
 * analog input each fixed step in HandleMovement, HandleAttacking and HandleSound, and always
 * finishes with the base movement step unless the level is fading out or a hotspot is active.
 * HandleMovement turns stick input into damped, clamped velocity, keeps the hitbox out of tiles
 * with edge probes and snap-to-grid corrections, sheds bubbles and moves the camera.
 * HandleAttacking alternates torpedoes between two arms on a shared cooldown. The nested view
 * reads facingRight, monitorUp, ShootingLeft and TorpedoCooldownTimer from the model to turn the
 * hull, show the arms and monitor, and animate arm recoil.
 */
using System;
using UnityEngine;

public class Blue32Model : MonsterModel
{
	public const float BLUE32_WIDTH = 2f;
	public const float BLUE32_HEIGHT = 1.5f;
	public bool facingRight;
	public bool monitorUp;
	public bool controllable;
	/// <summary>
	/// Counts down in fixed-step units: 20 after a shot, reaching 0 after about 20 fixed steps, and
	/// a new shot is allowed only at exactly 0.
	/// </summary>
	private float TorpedoCooldownTimer;
	/// <summary>
	/// Flipped before each shot, so the first shot uses the left arm and shots then alternate
	/// sides.
	/// </summary>
	private bool ShootingLeft;

	public Blue32Model(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "blue_32";
		this.shadowScale = 2f;
		this.infront = true;
	}

	public override void Damage(Pow pow)
	{
	}

	public override void Draw()
	{
		this.view = new Blue32View(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(this.position.x - 1f, this.position.y, 2f, 1.5f);
		return result;
	}

	public override void Deactivate()
	{
	}

	public override bool IsActive()
	{
		return true;
	}

	public override void Move(bool blockControls)
	{
		// Ratio of this frame to one fixed step, e.g. 0.0167 s / 0.02 s ≈ 0.83, so per-step
		// amounts below scale to the real frame length.
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (this.controllable && !blockControls)
		{
			this.HandleMovement(deltaTimeRate);
			this.HandleAttacking(deltaTimeRate);
			this.HandleSound();
		}
		if (!this.level.fadingOut && this.level.currentHotspot == null)
		{
			base.FixedUpdateMovement();
		}
	}

	private void HandleMovement(float deltaTimeRate)
	{
		float verticalInput = this.level.gm.player.GetAxisRaw("Move Vertical");
		float horizontalInput = this.level.gm.player.GetAxisRaw("Move Horizontal");
		// Dead zone: stick deflections under 0.3 count as no input, so that resting drift does not
		// move the submarine.
		if ((double)Math.Abs(verticalInput) < 0.3)
		{
			verticalInput = 0f;
		}
		if ((double)Math.Abs(horizontalInput) < 0.3)
		{
			horizontalInput = 0f;
		}
		if (this.level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE)
		{
			verticalInput = 0f;
			horizontalInput = 0f;
		}
		// Input adds up to 1 per fixed step; with no input, speed decays by 0.1 per step toward
		// zero, e.g. 1.0 stops after about 10 steps, and is snapped to 0 inside ±0.01 so it never
		// oscillates around zero.
		this.velocity.y = this.velocity.y + verticalInput * deltaTimeRate;
		if (verticalInput == 0f)
		{
			if ((double)this.velocity.y > 0.01)
			{
				this.velocity.y = this.velocity.y - 0.1f * deltaTimeRate;
			}
			if ((double)this.velocity.y < -0.01)
			{
				this.velocity.y = this.velocity.y + 0.1f * deltaTimeRate;
			}
			if ((double)this.velocity.y >= -0.01 && (double)this.velocity.y <= 0.01)
			{
				this.velocity.y = 0f;
			}
		}
		if ((double)this.velocity.y > 5.0)
		{
			this.velocity.y = 5f;
		}
		if ((double)this.velocity.y < -5.0)
		{
			this.velocity.y = -5f;
		}
		// Depth is held between 0 at the top and two units below the bottom of the tile grid
		// (tileHeight × tileRows).
		if ((double)this.position.y > 0.0)
		{
			this.position.y = 0f;
		}
		if ((double)this.position.y < (double)(-this.level.tiles.tileHeight * (float)this.level.tiles.tileRows - 2f))
		{
			this.position.y = -this.level.tiles.tileHeight * (float)this.level.tiles.tileRows - 2f;
		}
		this.velocity.x = this.velocity.x + horizontalInput * deltaTimeRate;
		if ((double)horizontalInput == 0.0)
		{
			if ((double)this.velocity.x > 0.01)
			{
				this.velocity.x = this.velocity.x - 0.1f * deltaTimeRate;
			}
			if ((double)this.velocity.x < -0.01)
			{
				this.velocity.x = this.velocity.x + 0.1f * deltaTimeRate;
			}
			if ((double)this.velocity.x >= -0.01 && (double)this.velocity.x <= 0.01)
			{
				this.velocity.x = 0f;
			}
		}
		if ((double)this.velocity.x > 5.0)
		{
			this.velocity.x = 5f;
		}
		if ((double)this.velocity.x < -5.0)
		{
			this.velocity.x = -5f;
		}
		// Horizontal position may run one unit past either side of the grid, which is half the
		// hitbox width beyond the edge.
		if ((double)this.position.x < -1.0)
		{
			this.position.x = -1f;
		}
		if ((double)this.position.x > (double)(this.level.tiles.tileWidth * (float)this.level.tiles.tileCols + 1f))
		{
			this.position.x = this.level.tiles.tileWidth * (float)this.level.tiles.tileCols + 1f;
		}
		// Facing changes only above 0.3 speed, so a slow coast after releasing the stick keeps the
		// current heading.
		if ((double)Math.Abs(this.velocity.x) > 0.3)
		{
			this.facingRight = ((double)this.velocity.x > 0.0);
		}
		Rect hitbox = this.GetHitbox();
		// Walls are probed 0.1 outside each side at three heights; the low probes and the high
		// probes pass different extra flags to getObstacle than the middle ones.
		bool wallLeftMiddle = this.level.tiles.getObstacle(hitbox.xMin - 0.1f, hitbox.center.y);
		bool wallRightMiddle = this.level.tiles.getObstacle(hitbox.xMax + 0.1f, hitbox.center.y);
		bool wallLeftLow = this.level.tiles.getObstacle(hitbox.xMin - 0.1f, hitbox.yMin + 0.2f, false, false, true);
		bool wallRightLow = this.level.tiles.getObstacle(hitbox.xMax + 0.1f, hitbox.yMin + 0.2f, false, false, true);
		bool wallLeftHigh = this.level.tiles.getObstacle(hitbox.xMin - 0.1f, hitbox.yMax - 0.2f, true);
		bool wallRightHigh = this.level.tiles.getObstacle(hitbox.xMax + 0.1f, hitbox.yMax - 0.2f, true);
		if (this.velocity.x < 0f && (wallLeftLow || wallLeftMiddle || wallLeftHigh))
		{
			this.velocity.x = 0f;
			// Snaps so the hitbox's left edge (x − 1) sits 0.05 right of the tile boundary, e.g.
			// tileWidth 1 and x 3.97 gives floor 3, so x becomes 4.05 and the edge 3.05.
			this.position.x = (float)((int)Math.Floor((double)(this.position.x / this.level.tiles.tileWidth))) * this.level.tiles.tileWidth + 1f + 0.05f;
		}
		if (this.velocity.x > 0f && (wallRightHigh || wallRightMiddle || wallRightLow))
		{
			this.velocity.x = 0f;
			this.position.x = (float)((int)Math.Floor((double)(this.position.x / this.level.tiles.tileWidth)) + 1) * this.level.tiles.tileWidth - 1f - 0.05f;
		}
		// Recomputed because the wall snap may have moved x.
		hitbox = this.GetHitbox();
		bool floorBelow = this.level.tiles.getObstacle(this.position.x, hitbox.yMin - 0.1f, false, false, true);
		bool ceilingAbove = this.level.tiles.getObstacle(this.position.x, hitbox.yMax + 0.09f, true);
		bool floorBelowLeft = this.level.tiles.getObstacle(hitbox.xMin, hitbox.yMin - 0.1f, false, false, true);
		bool floorBelowRight = this.level.tiles.getObstacle(hitbox.xMax, hitbox.yMin - 0.1f, false, false, true);
		bool ceilingAboveLeft = this.level.tiles.getObstacle(hitbox.xMin, hitbox.yMax + 0.09f, true);
		bool ceilingAboveRight = this.level.tiles.getObstacle(hitbox.xMax, hitbox.yMax + 0.09f, true);
		if (this.velocity.y < 0f && (floorBelowLeft || floorBelow || floorBelowRight))
		{
			float landingY = this.position.y;
			// Climbs in 0.5 steps from the current height until no floor probe hits below; it
			// stops at 0, the top of the level.
			while (landingY <= 0f && (this.level.tiles.getObstacle(hitbox.xMin, landingY - 0.1f, false, false, true) || this.level.tiles.getObstacle(this.position.x, landingY - 0.1f, false, false, true) || this.level.tiles.getObstacle(hitbox.xMax, landingY - 0.1f, false, false, true)))
			{
				landingY += 0.5f;
			}
			// Rounds to whole units: a search ending at −2.7 gives ceil(−2.81) = −2, then −1 +
			// 0.05, so the hitbox bottom rests at −2.95.
			this.position.y = (float)((int)Math.Ceiling((double)(landingY - 0.11f))) - 1f + 0.05f;
			this.velocity.y = 0f;
		}
		if (this.velocity.y > 0f && (ceilingAboveLeft || ceilingAbove || ceilingAboveRight))
		{
			this.velocity.y = 0f;
			float ceilingY = this.position.y;
			// Steps down one unit at a time while the hitbox top (y + 1.5, plus 0.09) is still
			// inside a ceiling, bounded by the grid bottom.
			while (ceilingY >= -this.level.tiles.tileHeight * (float)this.level.tiles.tileRows && (this.level.tiles.getObstacle(hitbox.xMin, ceilingY + 1.5f + 0.09f, true) || this.level.tiles.getObstacle(this.position.x, ceilingY + 1.5f + 0.09f, true) || this.level.tiles.getObstacle(hitbox.xMax, ceilingY + 1.5f + 0.09f, true)))
			{
				ceilingY -= 1f;
			}
			// Puts the hitbox top 0.04 under the whole unit above the free spot, e.g. ceilingY
			// −4.3 gives floor(−2.71) = −3, so y = −3.54 and the top is −2.04.
			this.position.y = (float)((int)Math.Floor((double)(ceilingY + 1.5f + 0.09f))) + 1f - 1.5f - 0.04f;
		}
		// The three thresholds stack: above 0.45 speed three bubbles leave the tailpipe each step,
		// above 0.35 two, above 0.2 one, each thrown backwards at slightly different fractions of
		// velocity.
		if ((double)this.velocity.magnitude > 0.45)
		{
			Util.ThrowOffBubble(this.level, this.GetTailpipePoint(), this.velocity * -0.77f, false, 1f);
		}
		if ((double)this.velocity.magnitude > 0.35)
		{
			Util.ThrowOffBubble(this.level, this.GetTailpipePoint(), this.velocity * -0.75f, false, 1f);
		}
		if ((double)this.velocity.magnitude > 0.2)
		{
			Util.ThrowOffBubble(this.level, this.GetTailpipePoint(), this.velocity * -0.73f, false, 1f);
		}
		this.level.HandleCameraMovement(deltaTimeRate);
	}

	private void HandleSound()
	{
		float engineVolume = this.GetEngineVolume();
		// Starts the looping engine sound only when it is not already playing; the volume is then
		// updated every step to track speed.
		if (!this.view.audioSource.isPlaying)
		{
			SoundManager.PlaySound(this.level.gm.soundManager.submarineSound, this.view.audioSource, engineVolume, engineVolume, 0.7f, 0.7f, true, this.position);
		}
		this.view.audioSource.volume = engineVolume;
	}

	/// <summary>
	/// Volume is a tenth of speed, e.g. speed 3 gives 0.3; since speed is clamped per axis to 5, a
	/// diagonal can exceed 5, and the return is capped at 0.5.
	/// </summary>
	private float GetEngineVolume()
	{
		float magnitude = this.velocity.magnitude;
		if ((double)magnitude >= 5.0)
		{
			return 0.5f;
		}
		return magnitude / 10f;
	}

	/// <summary>
	/// The tailpipe is 0.85 behind the centre on the side opposite the facing, 0.65 up.
	/// </summary>
	private Vector2 GetTailpipePoint()
	{
		if (this.facingRight)
		{
			return new Vector2(this.position.x - 0.85f, this.position.y + 0.65f);
		}
		return new Vector2(this.position.x + 0.85f, this.position.y + 0.65f);
	}

	private void HandleAttacking(float deltaTimeRate)
	{
		if (this.TorpedoCooldownTimer > 0f)
		{
			this.TorpedoCooldownTimer -= deltaTimeRate;
			if (this.TorpedoCooldownTimer <= 0f)
			{
				this.TorpedoCooldownTimer = 0f;
			}
		}
		// Firing needs an expired cooldown, a fresh press of the "Punch" button and Chris alive.
		if (this.TorpedoCooldownTimer == 0f && this.level.gm.player.GetButtonDown("Punch") && this.level.chris.DeathState == ChrisModel.DeathStateEnum.ALIVE)
		{
			this.ShootingLeft = !this.ShootingLeft;
			this.TorpedoCooldownTimer = 20f;
			Vector2 torpedoStart;
			// Each arm has its own muzzle offset, mirrored by facing.
			if (this.ShootingLeft)
			{
				if (this.facingRight)
				{
					torpedoStart = new Vector2(this.position.x + 0.8f, this.position.y + 0.65f);
				}
				else
				{
					torpedoStart = new Vector2(this.position.x - 0.8f, this.position.y + 0.65f);
				}
			}
			else if (this.facingRight)
			{
				torpedoStart = new Vector2(this.position.x + 0.75f, this.position.y + 0.69f);
			}
			else
			{
				torpedoStart = new Vector2(this.position.x - 0.75f, this.position.y + 0.69f);
			}
			SpellModel spellModel = new SpellModel("Torpedo", this.level, torpedoStart.x, torpedoStart.y);
			// The torpedo inherits the submarine's velocity plus 9 in the facing direction; the
			// inherited part is also kept separately in initialVelocity.
			spellModel.velocity = new Vector2(this.velocity.x + (float)(this.facingRight ? 9 : -9), this.velocity.y);
			spellModel.initialVelocity = new Vector2(this.velocity.x, this.velocity.y);
			// Emits 25 bubbles at the muzzle, thrown along 71–78 % of the torpedo's velocity.
			for (int i = 0; i < 5; i++)
			{
				Util.ThrowOffBubble(this.level, torpedoStart, spellModel.velocity * 0.73f, true, 1f);
				Util.ThrowOffBubble(this.level, torpedoStart, spellModel.velocity * 0.78f, true, 1f);
				Util.ThrowOffBubble(this.level, torpedoStart, spellModel.velocity * 0.75f, true, 1f);
				Util.ThrowOffBubble(this.level, torpedoStart, spellModel.velocity * 0.71f, true, 1f);
				Util.ThrowOffBubble(this.level, torpedoStart, spellModel.velocity * 0.73f, true, 1f);
			}
			// The torpedo is drawn one sorting order below the arm that fired it, so it appears to
			// come out from behind that arm; this needs the view created by Draw.
			if (this.ShootingLeft)
			{
				spellModel.GetView().spriteRenderer.sortingLayerName = ((Blue32View)this.view).leftArmRenderer.sortingLayerName;
				spellModel.GetView().spriteRenderer.sortingOrder = ((Blue32View)this.view).leftArmRenderer.sortingOrder - 1;
			}
			else
			{
				spellModel.GetView().spriteRenderer.sortingLayerName = ((Blue32View)this.view).rightArmRenderer.sortingLayerName;
				spellModel.GetView().spriteRenderer.sortingOrder = ((Blue32View)this.view).rightArmRenderer.sortingOrder - 1;
			}
			this.level.AddSpell(spellModel);
		}
	}

	public override void OnDamageChris()
	{
	}

	/// <summary>
	/// "Control" also points the camera at the view's object, so Draw must have run first.
	/// </summary>
	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Monitor")
		{
			this.monitorUp = true;
			return;
		}
		if (animationName == "Control")
		{
			this.controllable = true;
			this.level.cameraTarget = this.view.monsterPrefab;
		}
	}

	public override bool CanHurtChris()
	{
		return false;
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.BOUNCY;
	}

	public override bool BlocksSpells()
	{
		return false;
	}

	public override bool CanBeLightninged()
	{
		return false;
	}

	/// <summary>
	/// Renders the hull plus three extra sprite objects (left arm, right arm, monitor) that follow
	/// the hull every frame.
	/// </summary>
	private class Blue32View : MonsterView
	{
		private Blue32Model blue32Model;
		private Component leftArmPrefab;
		public SpriteRenderer leftArmRenderer;
		private Component rightArmPrefab;
		public SpriteRenderer rightArmRenderer;
		private Component monitorPrefab;
		private SpriteRenderer monitorRenderer;
		/// <summary>
		/// Turn animation state in the range −25..25: negative means facing right and flips the
		/// sprites; it moves 2 per fixed step, so a full turn takes 25 steps.
		/// </summary>
		private float directionTimer = 25f;

		public Blue32View(Blue32Model monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			this.blue32Model = monsterModel;
			this.leftArmPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.rightArmPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.monitorPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.leftArmRenderer = this.leftArmPrefab.GetComponent<SpriteRenderer>();
			this.rightArmRenderer = this.rightArmPrefab.GetComponent<SpriteRenderer>();
			this.monitorRenderer = this.monitorPrefab.GetComponent<SpriteRenderer>();
			this.leftArmRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.rightArmRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.monitorRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			// Draw order from back to front: right arm, hull, monitor, left arm.
			int sortingOrder = this.spriteRenderer.sortingOrder;
			this.rightArmRenderer.sortingOrder = sortingOrder;
			this.spriteRenderer.sortingOrder = sortingOrder + 1;
			this.monitorRenderer.sortingOrder = sortingOrder + 2;
			this.leftArmRenderer.sortingOrder = sortingOrder + 3;
			// Raises the shared counter by three, one for each extra object made here.
			MonsterView.maxMonsterId += 3;
		}

		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			if (this.blue32Model.facingRight)
			{
				if (this.directionTimer > -25f)
				{
					this.directionTimer -= deltaTimeRate * 2f;
				}
				if (this.directionTimer < -25f)
				{
					this.directionTimer = -25f;
				}
			}
			else
			{
				if (this.directionTimer < 25f)
				{
					this.directionTimer += deltaTimeRate * 2f;
				}
				if (this.directionTimer > 25f)
				{
					this.directionTimer = 25f;
				}
			}
			this.spriteRenderer.flipX = (this.directionTimer < 0f);
			// Beyond 15 the side view with both arms and the optional monitor is shown; between 5
			// and 15 and below 5 two different single turn frames are shown with the extras
			// hidden.
			if (Math.Abs(this.directionTimer) > 15f)
			{
				this.rightArmRenderer.enabled = true;
				this.leftArmRenderer.enabled = true;
				this.monitorRenderer.enabled = this.blue32Model.monitorUp;
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.blue32[0];
				this.leftArmRenderer.sprite = this.monsterModel.level.gm.spriteManager.blue32[1];
				this.rightArmRenderer.sprite = this.monsterModel.level.gm.spriteManager.blue32[2];
				this.monitorRenderer.sprite = this.monsterModel.level.gm.spriteManager.blue32[5];
			}
			else if (Math.Abs(this.directionTimer) > 5f)
			{
				this.rightArmRenderer.enabled = false;
				this.leftArmRenderer.enabled = false;
				this.monitorRenderer.enabled = false;
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.blue32[3];
			}
			else
			{
				this.rightArmRenderer.enabled = false;
				this.leftArmRenderer.enabled = false;
				this.monitorRenderer.enabled = false;
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.blue32[4];
			}
			// Extras are reset to the hull position every frame before the recoil offset below, so
			// the offset never accumulates across frames.
			this.leftArmPrefab.transform.position = this.monsterPrefab.transform.position;
			this.leftArmPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.leftArmRenderer.flipX = this.spriteRenderer.flipX;
			this.rightArmPrefab.transform.position = this.monsterPrefab.transform.position;
			this.rightArmPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.rightArmRenderer.flipX = this.spriteRenderer.flipX;
			this.monitorPrefab.transform.position = this.monsterPrefab.transform.position;
			this.monitorPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.monitorRenderer.flipX = this.spriteRenderer.flipX;
			// Recoil runs during the first half of the cooldown (timer 20 down to 10): facing
			// right, the firing arm shifts back by timer × 0.005 (0.1 at 20); facing left, it
			// shifts by (timer − 10) × 0.005 (0.05 at 20, 0 at 10).
			if (this.blue32Model.TorpedoCooldownTimer > 10f)
			{
				if (this.blue32Model.ShootingLeft)
				{
					Vector2 leftArmPosition = this.leftArmRenderer.transform.position;
					if (this.blue32Model.facingRight)
					{
						leftArmPosition.x -= this.blue32Model.TorpedoCooldownTimer * 0.005f;
					}
					else
					{
						leftArmPosition.x += (this.blue32Model.TorpedoCooldownTimer - 10f) * 0.005f;
					}
					this.leftArmRenderer.transform.position = leftArmPosition;
				}
				else
				{
					Vector2 rightArmPosition = this.rightArmRenderer.transform.position;
					if (this.blue32Model.facingRight)
					{
						rightArmPosition.x -= this.blue32Model.TorpedoCooldownTimer * 0.005f;
					}
					else
					{
						rightArmPosition.x += (this.blue32Model.TorpedoCooldownTimer - 10f) * 0.005f;
					}
					this.rightArmRenderer.transform.position = rightArmPosition;
				}
			}
			// The hull uses the base shading; each extra renderer is shaded separately with the
			// same tint settings.
			base.UpdateShadingAndLighting(null, null, false, false, 1f);
			Util.UpdateShadingAndLighting(this.monsterModel.level, this.monsterModel, this.leftArmPrefab, this.leftArmRenderer, this.forceTint, this.tintHighlights, this.forceHighlightAlpha, true, null, true, null, false, false, null, null, 1f);
			Util.UpdateShadingAndLighting(this.monsterModel.level, this.monsterModel, this.rightArmPrefab, this.rightArmRenderer, this.forceTint, this.tintHighlights, this.forceHighlightAlpha, true, null, true, null, false, false, null, null, 1f);
			Util.UpdateShadingAndLighting(this.monsterModel.level, this.monsterModel, this.monitorPrefab, this.monitorRenderer, this.forceTint, this.tintHighlights, this.forceHighlightAlpha, true, null, true, null, false, false, null, null, 1f);
		}

		/// <summary>
		/// The three extra objects are not owned by the base view and must be destroyed here.
		/// </summary>
		public override void Undraw()
		{
			base.Undraw();
			UnityEngine.Object.Destroy(this.leftArmPrefab.gameObject);
			UnityEngine.Object.Destroy(this.rightArmPrefab.gameObject);
			UnityEngine.Object.Destroy(this.monitorPrefab.gameObject);
		}
	}
}
