/*
 * Runs a boss monster that stays passive until a "Fight" or "Fight2" animation command switches on
 * combat. Once in combat, each Move call drives a state machine: an attack (three dashes, a ring
 * of spines from the centre, or a fan of spines from a corner) runs until it raises
 * ChooseMoveNextTurn. ChooseNextMove then turns that into a pause and picks the next attack at
 * random. Low health in the first combat phase hypnotizes Chris through a level script, unless
 * Stronger is set. Later phases only dash. The nested view reads facingRight, isPortal and
 * BlinkingInvulnerableTimer to pick, flip and blink the sprite.
 */
using System;
using UnityEngine;

public class LargeUrchinModel : MonsterModel
{
	/// <summary>
	/// Same width as the literal in GetHitbox, which does not read this constant.
	/// </summary>
	public const float LARGE_URCHIN_WIDTH = 2.2f;

	/// <summary>
	/// Same height as the literal in GetHitbox, which does not read this constant.
	/// </summary>
	public const float LARGE_URCHIN_HEIGHT = 1.8f;

	public bool facingRight;

	public bool isCombat;

	/// <summary>
	/// Raised when an attack finishes; the next CombatMovement call passes it to ChooseNextMove,
	/// which turns it into a WaitTimer pause.
	/// </summary>
	private bool ChooseMoveNextTurn;

	/// <summary>
	/// Pause length counted in fixed-step units; the boss stands still while it is above zero.
	/// </summary>
	private float WaitTimer;

	/// <summary>
	/// Shared counter: the cooldown between spines while shooting, and the afterimage counter while
	/// dashing.
	/// </summary>
	private float AnimationFrame;

	/// <summary>
	/// Set by "Fight2"; doubles damage to Chris and skips the hypnosis phase.
	/// </summary>
	public bool Stronger;

	/// <summary>
	/// Dashes done in the current dashing attack; the attack ends after the third.
	/// </summary>
	private int DashCount;

	/// <summary>
	/// 0 is the wind-up with crosshairs shown, 1 is the charge toward DashTarget.
	/// </summary>
	private int DashPhase;

	private float DashTimer;

	/// <summary>
	/// Marker at the dash target; it is removed when the charge starts, when hypnosis starts, or
	/// when hp runs out.
	/// </summary>
	private CrosshairsModel Crosshairs;

	private Vector2 DashTarget;

	/// <summary>
	/// 1 is normal combat, 2 is hypnotizing Chris (the boss is frozen and cannot be damaged), 3 is
	/// the later phase that only dashes with short pauses.
	/// </summary>
	private int CombatPhase = 1;

	private int ShootPhase;

	private float ShootAngle;

	private int ShootCount;

	/// <summary>
	/// Picks one of four fixed corner targets, 0 to 3.
	/// </summary>
	private int ShootCorner;

	/// <summary>
	/// While true, the view shows sprite 4 instead of the idle cycle; "Idle" clears it.
	/// </summary>
	public bool isPortal;

	private LargeUrchinModel.BehaviorStates behaviorState;

	public LargeUrchinModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "large_urchin";
		this.shadowScale = 2.4f;
		this.hp = 60f;
		this.maxHp = 60f;
		// Mean mode raises health from 60 to 85.
		if (level.gm.gameData.IsMeanMode())
		{
			this.hp = 85f;
			this.maxHp = 85f;
		}
		this.infront = true;
	}

	/// <summary>
	/// Hits count only in combat, outside the blink window and outside phase 2.
	/// </summary>
	public override void Damage(Pow pow)
	{
		if (!this.isCombat)
		{
			return;
		}
		if (this.BlinkingInvulnerableTimer > 0f)
		{
			return;
		}
		if (this.CombatPhase == 2)
		{
			return;
		}
		this.PlayDamageSound();
		// Damage is scaled by 1.5, for example a hit of 4 removes 6 hp, so 60 hp takes ten such
		// hits.
		this.hp -= (float)pow.damage * 1.5f;
		this.BlinkingInvulnerableTimer = pow.iframes;
		// Running out of hp clears any crosshairs and hands the ending to the level's victory
		// script; dead is not set here.
		if (this.hp <= 0f)
		{
			if (this.Crosshairs != null)
			{
				this.level.RemoveMonster(this.Crosshairs);
				this.Crosshairs = null;
			}
			this.level.StartVictoryScript();
		}
	}

	public override bool IsImmuneToHits(Pow pow)
	{
		return this.BlinkingInvulnerableTimer > 0f || base.IsImmuneToHits(pow);
	}

	public override void Draw()
	{
		this.view = new LargeUrchinModel.LargeUrchinView(this, this.position.x, this.position.y);
	}

	public override bool IsActive()
	{
		return true;
	}

	public override Rect GetHitbox()
	{
		// Spans 1.1 on either side of position.x and starts 0.3 above position.y.
		return new Rect(this.position.x - 1.1f, this.position.y + 0.3f, 2.2f, 1.8f);
	}

	public override void Move(bool blockControls)
	{
		// The ratio of frame time to fixed step, so timers count fixed steps; a 1/60 s frame with
		// a 0.02 s step gives about 0.83.
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (this.BlinkingInvulnerableTimer > 0f)
		{
			this.BlinkingInvulnerableTimer -= deltaTimeRate;
			if (this.BlinkingInvulnerableTimer < 0f)
			{
				this.BlinkingInvulnerableTimer = 0f;
			}
		}
		if (this.isCombat)
		{
			this.CombatMovement(deltaTimeRate);
		}
		base.FixedUpdateMovement();
	}

	/// <summary>
	/// While hypnosis is active, hurting Chris releases him, clears the on-screen instruction and
	/// moves to phase 3 with a fresh pause.
	/// </summary>
	public override void OnDamageChris()
	{
		if (this.CombatPhase == 2)
		{
			this.level.chris.hypnotized = false;
			this.CombatPhase = 3;
			this.level.instructionMessage = null;
			this.ChooseMoveNextTurn = true;
		}
	}

	private void CombatMovement(float deltaTimeRate)
	{
		// In phase 2 the boss stays frozen and only watches Chris; losing hypnosis or Chris dying
		// ends the phase.
		if (this.CombatPhase == 2)
		{
			this.velocity = new Vector2(0f, 0f);
			if (!this.level.chris.hypnotized || this.level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE)
			{
				this.level.chris.hypnotized = false;
				this.CombatPhase = 3;
				this.ChooseMoveNextTurn = true;
			}
			return;
		}
		// ChooseNextMove also runs during the pause, because it counts WaitTimer down and makes
		// the choice when the pause expires.
		if (this.ChooseMoveNextTurn || this.WaitTimer > 0f)
		{
			this.ChooseNextMove(deltaTimeRate);
		}
		if (this.WaitTimer > 0f)
		{
			return;
		}
		// Checked again because ChooseNextMove can have just entered phase 2.
		if (this.CombatPhase == 2)
		{
			return;
		}
		if (this.behaviorState == LargeUrchinModel.BehaviorStates.DASHING)
		{
			this.CombatMoveDashing(deltaTimeRate);
		}
		else if (this.behaviorState == LargeUrchinModel.BehaviorStates.SHOOTING_CENTER)
		{
			this.CombatMoveShootingCenter(deltaTimeRate);
		}
		else if (this.behaviorState == LargeUrchinModel.BehaviorStates.SHOOTING_CORNER)
		{
			this.CombatMoveShootingCorner(deltaTimeRate);
		}
	}

	private void CombatMoveShootingCorner(float deltaTimeRate)
	{
		// Phase 0 travels to the chosen corner, and phase 1 fires the fan of spines.
		if (this.ShootPhase == 0)
		{
			Vector2 cornerTarget;
			if (this.ShootCorner == 0)
			{
				cornerTarget = new Vector2(1.5f, -2.4f);
			}
			else if (this.ShootCorner == 1)
			{
				cornerTarget = new Vector2(1.5f, -9.4f);
			}
			else if (this.ShootCorner == 2)
			{
				cornerTarget = new Vector2(14.6f, -2.4f);
			}
			else
			{
				cornerTarget = new Vector2(14.6f, -9.4f);
			}
			// Speed 6.5, or 8.125 in mean mode.
			this.velocity = (cornerTarget - (Vector2)this.position).normalized * 6.5f;
			if (this.level.gm.gameData.IsMeanMode())
			{
				this.velocity *= 1.25f;
			}
			// Within 0.5 of the corner it stops and aims; the start angle is jittered by up to
			// 0.15 radians.
			if ((cornerTarget - (Vector2)this.position).magnitude <= 0.5f)
			{
				this.velocity = new Vector2(0f, 0f);
				this.ShootPhase = 1;
				this.AnimationFrame = 0f;
				this.ShootCount = 0;
				if (this.ShootCorner == 0)
				{
					this.ShootAngle = UnityEngine.Random.Range(-0.15f, 0.15f);
				}
				else if (this.ShootCorner == 1)
				{
					// A start angle of π/2 points up; 3π/2 points down.
					this.ShootAngle = 1.57079637f + UnityEngine.Random.Range(-0.15f, 0.15f);
				}
				else if (this.ShootCorner == 2)
				{
					this.ShootAngle = 4.71238899f + UnityEngine.Random.Range(-0.15f, 0.15f);
				}
				else
				{
					this.ShootAngle = Mathf.PI + UnityEngine.Random.Range(-0.15f, 0.15f);
				}
			}
		}
		else if (this.ShootPhase == 1)
		{
			this.velocity = new Vector2(0f, 0f);
			if (this.AnimationFrame <= 0f)
			{
				// Each spine starts 0.8 above position plus 0.9 along the aim direction, and flies
				// at 12.
				Vector2 shootDirection = new Vector2((float)Math.Cos((double)this.ShootAngle), (float)Math.Sin((double)this.ShootAngle));
				Vector2 spineStart = (Vector2)this.position + new Vector2(0f, 1f) * 0.8f + 0.9f * shootDirection;
				LargeUrchinSpineModel largeUrchinSpineModel = new LargeUrchinSpineModel(this.level, spineStart.x, spineStart.y);
				largeUrchinSpineModel.velocity = shootDirection * 12f;
				largeUrchinSpineModel.dir = largeUrchinSpineModel.velocity;
				largeUrchinSpineModel.urchin = this;
				largeUrchinSpineModel.Activate();
				this.level.AddMonster(largeUrchinSpineModel);
				// Six fixed steps between spines.
				this.AnimationFrame = 6f;
				this.ShootCount++;
				// Each shot turns 30° clockwise. From corner 0 that gives 0°, −30°, and so on down
				// to −150°, a 150° fan over six spines.
				this.ShootAngle -= Mathf.PI / 6f;
			}
			else
			{
				this.AnimationFrame -= deltaTimeRate;
				// The attack ends only after the sixth spine's cooldown has run out.
				if (this.AnimationFrame <= 0f && this.ShootCount >= 6)
				{
					this.ChooseMoveNextTurn = true;
				}
			}
		}
	}

	private void CombatMoveShootingCenter(float deltaTimeRate)
	{
		if (this.ShootPhase == 0)
		{
			// The centre of the tile grid, lowered by 0.9.
			Vector2 arenaCenter = new Vector2((float)this.level.tiles.tileCols * this.level.tiles.tileWidth / 2f, -(float)this.level.tiles.tileRows * this.level.tiles.tileHeight / 2f - 0.9f);
			this.velocity = (arenaCenter - (Vector2)this.position).normalized * 6.5f;
			if (this.level.gm.gameData.IsMeanMode())
			{
				this.velocity *= 1.25f;
			}
			if ((arenaCenter - (Vector2)this.position).magnitude <= 0.5f)
			{
				this.velocity = new Vector2(0f, 0f);
				this.ShootPhase = 1;
				this.AnimationFrame = 0f;
				this.ShootCount = 0;
				// Random start angle anywhere around the full circle.
				this.ShootAngle = UnityEngine.Random.Range(0f, 6.28318548f);
			}
		}
		else if (this.ShootPhase == 1)
		{
			this.velocity = new Vector2(0f, 0f);
			if (this.AnimationFrame <= 0f)
			{
				Vector2 shootDirection = new Vector2((float)Math.Cos((double)this.ShootAngle), (float)Math.Sin((double)this.ShootAngle));
				Vector2 spineStart = (Vector2)this.position + new Vector2(0f, 1f) * 0.8f + 0.9f * shootDirection;
				LargeUrchinSpineModel largeUrchinSpineModel = new LargeUrchinSpineModel(this.level, spineStart.x, spineStart.y);
				largeUrchinSpineModel.velocity = shootDirection * 12f;
				largeUrchinSpineModel.dir = largeUrchinSpineModel.velocity;
				largeUrchinSpineModel.urchin = this;
				largeUrchinSpineModel.Activate();
				this.level.AddMonster(largeUrchinSpineModel);
				this.AnimationFrame = 6f;
				this.ShootCount++;
				// 0.698 radians is 40°, so nine spines cover the full 360° ring.
				this.ShootAngle += 0.698131740f;
			}
			else
			{
				this.AnimationFrame -= deltaTimeRate;
				// Ends after nine spines and the last cooldown.
				if (this.AnimationFrame <= 0f && this.ShootCount >= 9)
				{
					this.ChooseMoveNextTurn = true;
				}
			}
		}
	}

	private void CombatMoveDashing(float deltaTimeRate)
	{
		if (this.DashPhase == 0)
		{
			this.velocity = new Vector2(0f, 0f);
			if (this.Crosshairs == null)
			{
				// The target is Chris's position jittered by up to 2 on each axis. It is rerolled
				// up to 100 times to keep it 1.5 inside the arena edges; if every roll fails, the
				// last one is used.
				this.DashTarget = new Vector2(this.level.chris.position.x + UnityEngine.Random.Range(-2f, 2f), this.level.chris.position.y + UnityEngine.Random.Range(-2f, 2f));
				int tries = 0;
				while (tries < 100 && (this.DashTarget.x < 1.5f || this.DashTarget.x > (float)this.level.tiles.tileWidth * (float)this.level.tiles.tileCols - 1.5f || this.DashTarget.y > -1.5f || this.DashTarget.y < -this.level.tiles.tileHeight * (float)this.level.tiles.tileRows + 1.5f))
				{
					this.DashTarget = new Vector2(this.level.chris.position.x + UnityEngine.Random.Range(-2f, 2f), this.level.chris.position.y + UnityEngine.Random.Range(-2f, 2f));
					tries++;
				}
				// The marker is drawn 0.9 above the target.
				this.Crosshairs = new CrosshairsModel(this.level, this.DashTarget.x, this.DashTarget.y + 0.9f);
				this.level.AddMonster(this.Crosshairs);
			}
			this.DashTimer += deltaTimeRate;
			// Wind-up of 26 fixed steps, or 18 in mean mode, before the charge.
			int dashWindupFrames = 26;
			if (this.level.gm.gameData.IsMeanMode())
			{
				dashWindupFrames = 18;
			}
			if (this.DashTimer >= (float)dashWindupFrames)
			{
				SoundManager.PlaySound(this.level.gm.soundManager.portalUnsuckSound, this.view.audioSource2, 1f, 1f, 0.8f, 0.9f, true, (Vector2)this.position);
				this.DashTimer = 0f;
				this.DashCount++;
				this.DashPhase = 1;
				this.level.RemoveMonster(this.Crosshairs);
				this.Crosshairs = null;
			}
		}
		else if (this.DashPhase == 1)
		{
			// Charges at speed 14, recomputing the direction every call.
			this.velocity = (this.DashTarget - (Vector2)this.position).normalized * 14f;
			float magnitude = (this.DashTarget - (Vector2)this.position).magnitude;
			if (magnitude > 0.75f)
			{
				this.AnimationFrame += deltaTimeRate;
				if (this.AnimationFrame % 4f == 1f)
				{
					this.LeaveShadow();
				}
			}
			// Within 0.2 it stops and returns to wind-up for the next dash; DashCount was reset
			// when dashing was chosen.
			if (magnitude < 0.2f)
			{
				this.DashPhase = 0;
				this.velocity = new Vector2(0f, 0f);
				if (this.DashCount == 3)
				{
					this.ChooseMoveNextTurn = true;
				}
			}
		}
	}

	/// <summary>
	/// Sets the pause once per finished attack: 85 after shooting, 60 after dashing, 25 in mean
	/// mode, and 15 in phase 3, which overrides the others.
	/// </summary>
	private void ChooseNextMove(float deltaTimeRate)
	{
		if (this.ChooseMoveNextTurn)
		{
			if (this.behaviorState == LargeUrchinModel.BehaviorStates.SHOOTING_CENTER || this.behaviorState == LargeUrchinModel.BehaviorStates.SHOOTING_CORNER)
			{
				this.WaitTimer = 85f;
			}
			else
			{
				this.WaitTimer = 60f;
			}
			if (this.level.gm.gameData.IsMeanMode())
			{
				this.WaitTimer = 25f;
			}
			if (this.CombatPhase == 3)
			{
				this.WaitTimer = 15f;
			}
		}
		// Cleared so later calls only count the pause down instead of restarting it.
		this.ChooseMoveNextTurn = false;
		if (this.WaitTimer > 0f)
		{
			this.velocity = new Vector2(0f, 0f);
			this.WaitTimer -= deltaTimeRate;
			if (this.WaitTimer > 0f)
			{
				return;
			}
		}
		// Hypnosis starts only in phase 1 with hp in (0, 18], with Chris alive, not knocked back
		// and more than 4 away; otherwise the check repeats at the next choice.
		if (this.hp <= 18f && this.hp > 0f && this.CombatPhase == 1 && !this.level.chris.KnockedBack && (this.position - this.level.chris.position).magnitude > 4f && this.level.chris.DeathState == ChrisModel.DeathStateEnum.ALIVE)
		{
			if (this.Stronger)
			{
				// Stronger bosses skip hypnosis; the raised flag gives a short phase-3 pause at
				// the next call, after this call's pick.
				this.CombatPhase = 3;
				this.ChooseMoveNextTurn = true;
			}
			else
			{
				this.CombatPhase = 2;
				this.velocity = new Vector2(0f, 0f);
				// Chris is freed from hanging and his moves are reset before hypnosis, so nothing
				// carries over while the level script runs.
				this.level.chris.StopHanging();
				this.level.chris.ResetAllMoves(true);
				this.level.chris.hypnotized = true;
				if (this.Crosshairs != null)
				{
					this.level.RemoveMonster(this.Crosshairs);
					this.Crosshairs = null;
				}
				this.level.StartCustomScript1();
				return;
			}
		}
		// An integer from 0 to 2. Repeating the same shooting attack, or any choice outside phase
		// 1, falls through to dashing.
		int nextAttack = UnityEngine.Random.Range(0, 3);
		if (nextAttack == 0 && this.behaviorState != LargeUrchinModel.BehaviorStates.SHOOTING_CENTER && this.CombatPhase == 1)
		{
			this.behaviorState = LargeUrchinModel.BehaviorStates.SHOOTING_CENTER;
			this.ShootPhase = 0;
			this.ShootCount = 0;
		}
		else if (nextAttack == 1 && this.behaviorState != LargeUrchinModel.BehaviorStates.SHOOTING_CORNER && this.CombatPhase == 1)
		{
			this.behaviorState = LargeUrchinModel.BehaviorStates.SHOOTING_CORNER;
			this.ShootPhase = 0;
			this.ShootCount = 0;
			this.ShootCorner = UnityEngine.Random.Range(0, 4);
		}
		else
		{
			this.behaviorState = LargeUrchinModel.BehaviorStates.DASHING;
			this.DashCount = 0;
			this.DashPhase = 0;
			this.velocity = new Vector2(0f, 0f);
		}
	}

	private void LeaveShadow()
	{
		// Afterimage that copies the current sprite, drifts at 40% of the boss velocity without
		// gravity, and fades over 15 to 25 steps in a faint purple tint.
		ParticleModel particleModel = new ParticleModel("LargeUrchinShadow", this.level, this.position.x, this.position.y);
		particleModel.velocity = this.velocity * 0.4f;
		particleModel.spriteOverride = this.view.spriteRenderer.sprite;
		particleModel.checkCollisions = false;
		particleModel.ay = 0f;
		particleModel.timeToLive = 20f + UnityEngine.Random.Range(-5f, 5f);
		particleModel.fadeOut = true;
		particleModel.forceLeft = this.facingRight;
		particleModel.forceRight = !this.facingRight;
		particleModel.tint = new Color(0.3f, 0.1f, 0.3f);
		particleModel.alpha = 0.3f;
		this.level.AddParticle(particleModel);
	}

	public override bool CanHurtChris()
	{
		return this.isCombat;
	}

	/// <summary>
	/// Commands from level scripts: "Fight" and "Fight2" start combat in the dashing state, and
	/// "Fight2" also sets Stronger.
	/// </summary>
	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Idle")
		{
			this.behaviorState = LargeUrchinModel.BehaviorStates.IDLE;
			this.isPortal = false;
		}
		else if (animationName == "Turn Left")
		{
			this.facingRight = false;
		}
		else if (animationName == "Turn Right")
		{
			this.facingRight = true;
		}
		else if (animationName == "Fight")
		{
			this.isCombat = true;
			this.behaviorState = LargeUrchinModel.BehaviorStates.DASHING;
		}
		else if (animationName == "Fight2")
		{
			this.isCombat = true;
			this.behaviorState = LargeUrchinModel.BehaviorStates.DASHING;
			this.Stronger = true;
		}
		else if (animationName == "Portal")
		{
			this.isPortal = true;
		}
	}

	public override void Deactivate()
	{
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.SHARP;
	}

	public override int GetBossPortraitIndex()
	{
		return 9;
	}

	public override float GetDamageToChrisLevel()
	{
		if (this.Stronger)
		{
			return 2f;
		}
		return 1f;
	}

	private enum BehaviorStates
	{
		IDLE,
		DASHING,
		SHOOTING_CENTER,
		SHOOTING_CORNER
	}

	private class LargeUrchinView : MonsterView
	{
		private LargeUrchinModel largeUrchinModel;

		public float frame;

		public LargeUrchinView(LargeUrchinModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			this.largeUrchinModel = monsterModel;
		}

		/// <summary>
		/// Each frame the view places the sprite at the interpolated position and mirrors it when
		/// facing right.
		/// </summary>
		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			if (this.largeUrchinModel.facingRight)
			{
				this.spriteRenderer.flipX = true;
			}
			else
			{
				this.spriteRenderer.flipX = false;
			}
			if (this.largeUrchinModel.isPortal)
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.largeUrchin[4];
			}
			else
			{
				// A 48-step idle loop showing sprites 0, 1, 2, 1 for 12 steps each; for example,
				// frame 30 shows sprite 2.
				this.frame += deltaTimeRate;
				if (this.frame > 48f)
				{
					this.frame -= 48f;
				}
				if (this.frame < 12f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.largeUrchin[0];
				}
				else if (this.frame < 24f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.largeUrchin[1];
				}
				else if (this.frame < 36f)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.largeUrchin[2];
				}
				else
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.largeUrchin[1];
				}
			}
			if (this.largeUrchinModel.BlinkingInvulnerableTimer > 0f)
			{
				// While blinking, the sprite is shown when the timer's integer part is even and
				// hidden when it is odd, giving a flicker that flips every step.
				if ((int)this.largeUrchinModel.BlinkingInvulnerableTimer % 2 == 0)
				{
					this.spriteRenderer.enabled = true;
				}
				else
				{
					this.spriteRenderer.enabled = false;
				}
			}
			else
			{
				this.spriteRenderer.enabled = true;
			}
			this.UpdateShadingAndLighting(null, "LargeUrchinIdle1", false, false, 1f);
		}
	}
}
