/*
 * Models a destructible gun turret that turns toward the player, fires a laser bolt, waits, and
 * repeats; once hp reaches zero it stays as a smoking wreck. While aiming, Move rotates
 * AimingAngle 1.5 degrees per call until it is within 6 degrees of the player. Once the cooldown
 * has run out and the turret is strictly on camera, it stops aiming and counts ShootTimer down
 * from 15. When that count ends it spawns the bolt and sets a 24-step cooldown. Damage starts the
 * blink timer that both Move and the view read. The nested view stacks gun and muzzle-flash
 * sprites above the base and rotates them by AimingAngle.
 */
using System;
using UnityEngine;
using Rewired;

public class TurretModel : MonsterModel
{

	public const float TURRET_WIDTH = 1.5f;
	public const float TURRET_HEIGHT = 1.5f;

	public float ShootTimer;
	public int ExplosionTimer;

	public float CooldownTimer;

	public int frame;

	public Vector2 target;

	/// <summary>
	/// This value is in radians. Starting at pi, the barrel points toward negative x.
	/// </summary>
	public double AimingAngle = Math.PI;
	public bool IsAiming = true;
	
	public TurretModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "turret";
		this.shadowScale = 0f;
		this.hp = 3f;
		this.maxHp = 3f;
	}

	public override void Damage(Pow pow)
	{
		// Hits are ignored while the turret is blinking or after it dies. Each accepted hit starts
		// pow.iframes of blinking, which Move counts down in fixed-step units.
		if (this.BlinkingInvulnerableTimer <= 0f && !this.dead)
		{
			this.PlayDamageSound();
			this.hp -= pow.damage;
			this.BlinkingInvulnerableTimer = pow.iframes;
			if (this.hp <= 0f)
			{
				this.CreateExplosion();
				// After this first explosion, 24 more steps follow, with a burst whenever the
				// decremented timer is a multiple of 3, which gives 8 more.
				this.ExplosionTimer = 24;
				this.hp = 0f;
				this.dead = true;
			}
			return;
		}
	}

	public override bool IsImmuneToHits(Pow pow)
	{
		if (this.BlinkingInvulnerableTimer > 0f)
		{
			return true;
		}
		return base.IsImmuneToHits(pow);
	}

	public override void Draw()
	{
		this.view = new TurretModel.TurretView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(this.position.x - 0.75f, this.position.y - 0.75f, 1.5f, 1.5f);
		return result;
	}

	public override void Move(bool blockControls)
	{
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (this.IsDead())
		{
			// A dead turret clears its blinking, so the view shows the wreck solidly. It also
			// emits smoke on every 12th call.
			this.BlinkingInvulnerableTimer = 0f;
			this.frame++;
			if (this.frame % 12 == 0)
			{
				this.ThrowOffSmoke();
			}
			if (this.ExplosionTimer > 0)
			{
				this.ExplosionTimer--;
				if (this.ExplosionTimer % 3 == 0)
				{
					this.CreateExplosion();
				}
			}
			return;
		}
		if (this.BlinkingInvulnerableTimer > 0f)
		{
			this.BlinkingInvulnerableTimer -= deltaTimeRate;
			if (this.BlinkingInvulnerableTimer < 0f)
			{
				this.BlinkingInvulnerableTimer = 0f;
			}
		}
		if (this.IsAiming)
		{
			// The cooldown counts down only while aiming. It can end slightly below zero, which
			// still counts as ready.
			if (this.CooldownTimer >= 0f)
			{
				this.CooldownTimer -= deltaTimeRate;
			}
			// This is the angle from the turret to the player's position, in the range -pi to pi.
			double angleToChris = Math.Atan2((double)(this.level.chris.position.y - this.position.y), (double)(this.level.chris.position.x - this.position.x));
			// The target angle is shifted by a full turn when it is more than half a turn from
			// AimingAngle, so the barrel turns the short way. For example, aiming at 3.0 rad with
			// the player at -3.0 rad shifts the target to about 3.28, a turn of 0.28 instead of 6.
			if (angleToChris - this.AimingAngle > Math.PI)
			{
				angleToChris -= Math.PI * 2.0;
			}
			if (this.AimingAngle - angleToChris > Math.PI)
			{
				angleToChris += Math.PI * 2.0;
			}
			// Outside a 6-degree dead zone, the barrel turns 1.5 degrees per call. For example,
			// being 30 degrees off takes 16 calls to come within range.
			if (this.AimingAngle > angleToChris + 6.0 * Math.PI / 180.0)
			{
				this.AimingAngle -= 1.5 * Math.PI / 180.0;
			}
			else if (this.AimingAngle < angleToChris - 6.0 * Math.PI / 180.0)
			{
				this.AimingAngle += 1.5 * Math.PI / 180.0;
			}
			else if (this.CooldownTimer <= 0f && this.level.IsInCameraStrict(this, 0f, 0f, 0f, 0f))
			{
				this.IsAiming = false;
				Rect hitbox = this.level.chris.GetHitbox(false);
				this.target = new Vector2(hitbox.center.x, hitbox.center.y);
				// This 15-step wind-up is what the view shows as three muzzle-flash stages.
				this.ShootTimer = 15f;
			}
		}
		if (!this.IsAiming)
		{
			this.ShootTimer -= deltaTimeRate;
			if (this.ShootTimer <= 0f)
			{
				this.ShootTimer = 0f;
				// The muzzle sits 1.3 units out along AimingAngle, and the bolt leaves at speed 10
				// in that same direction.
				Vector2 muzzle = (Vector2)this.position + 1.3f * new Vector2((float)Math.Cos(this.AimingAngle), (float)Math.Sin(this.AimingAngle));
				LaserBoltModel laserBolt = new LaserBoltModel(this.level, muzzle.x, muzzle.y);
				laserBolt.velocity = (muzzle - (Vector2)this.position).normalized * 10f;
				this.level.AddMonster(laserBolt);
				SoundManager.PlaySound(this.level.gm.soundManager.laserLoSound, this.view.audioSource2, 0.8f, 0.8f, 0.9f, 1.1f, true, this.position);
				// Aiming resumes, with 24 steps of cooldown before the next shot.
				this.CooldownTimer = 24f;
				this.IsAiming = true;
				this.ShootTimer = 0f;
			}
		}
		this.FixedUpdateMovement();
	}
	
	/// <summary>
	/// Puffs of gray smoke rise at 5 to 9 with a slight sideways drift.
	/// </summary>
	private void ThrowOffSmoke()
	{
		ParticleModel particleModel = new ParticleModel("Smoke", this.level, this.position.x, this.position.y);
		particleModel.velocity.x = UnityEngine.Random.Range(-0.1f, 0.1f);
		particleModel.velocity.y = UnityEngine.Random.Range(5f, 9f);
		particleModel.fadeOut = true;
		particleModel.ay = 0f;
		particleModel.alpha = 0.4f;
		particleModel.tint = Color.gray;
		particleModel.multiplyScale = 1.1f;
		particleModel.timeToLive = 14f;
		this.level.AddParticle(particleModel);
	}

	private void CreateExplosion()
	{
		// Each burst is jittered up to half a unit from the center and plays a global sound.
		ParticleModel particleModel = new ParticleModel("Explosion", this.level, this.position.x + UnityEngine.Random.Range(-0.5f, 0.5f), this.position.y + UnityEngine.Random.Range(-0.5f, 0.5f));
		particleModel.velocity.x = 0f;
		particleModel.velocity.y = 0f;
		particleModel.ay = 0f;
		particleModel.timeToLive = 16f;
		particleModel.fadeOut = true;
		particleModel.inFront = true;
		this.level.AddParticle(particleModel);
		this.level.gm.soundManager.PlayGlobalSound(this.level.gm.soundManager.fireballLandBigSound, 0.9f, 1f, 0.8f, 1.2f, false);
	}

	public override void OnDamageChris()
	{
	}

	public override bool CanHurtChris()
	{
		return false;
	}

	public override void PlayAnimation(string animationName)
	{
		// The "Destroyed" animation request marks the turret dead without any explosions.
		if (animationName == "Destroyed")
		{
			this.hp = 0f;
			this.dead = true;
		}
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.BLUNT;
	}

	public override bool CanBeLightninged()
	{
		return true;
	}

	public override bool BlocksSpells()
	{
		// Only a live turret blocks spells.
		return !this.IsDead();
	}

	private class TurretView : MonsterView
	{
		private Component gunPrefab;

		private SpriteRenderer gunRenderer;

		private Component shotPrefab;

		private SpriteRenderer shotRenderer;

		public TurretView(TurretModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			// The gun and shot sprites are extra instances of the monster prefab, sorted one and
			// two above the base so they draw over it in that order.
			this.gunPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.gunRenderer = this.gunPrefab.GetComponent<SpriteRenderer>();
			this.gunRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.gunRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 1;

			this.shotPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.shotRenderer = this.shotPrefab.GetComponent<SpriteRenderer>();
			this.shotRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.shotRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 2;

			MonsterView.maxMonsterId += 2;
		}

		public override void Update()
		{
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			TurretModel turretModel = (TurretModel)this.monsterModel;
			if (turretModel.IsDead())
			{
				this.gunRenderer.enabled = false;
				this.shotRenderer.enabled = false;
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.turret[1];
			}
			else
			{
				this.shotRenderer.enabled = true;
				this.gunRenderer.enabled = true;
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.turret[0];
				this.gunRenderer.sprite = this.monsterModel.level.gm.spriteManager.turret[5];

				Quaternion localRotation = this.spriteRenderer.transform.localRotation;
				// The overlay rotation is AimingAngle in degrees plus 180. For example, the
				// starting angle pi gives 360.
				localRotation.eulerAngles = new Vector3(0f, 0f, (float)(turretModel.AimingAngle / Math.PI * 180.0) + 180f);
				this.gunRenderer.transform.localRotation = localRotation;
				this.shotRenderer.transform.localRotation = localRotation;

				// The flash stage follows ShootTimer: 15 to 10 shows the first sprite, below 10 to
				// 5 the second, below 5 the third, and the flash is hidden at zero, which is its
				// value while aiming.
				if (turretModel.ShootTimer >= 10f)
				{
					this.shotRenderer.sprite = this.monsterModel.level.gm.spriteManager.turret[2];
				}
				else if (turretModel.ShootTimer >= 5f)
				{
					this.shotRenderer.sprite = this.monsterModel.level.gm.spriteManager.turret[3];
				}
				else if (turretModel.ShootTimer > 0f)
				{
					this.shotRenderer.sprite = this.monsterModel.level.gm.spriteManager.turret[4];
				}
				else
				{
					this.shotRenderer.enabled = false;
				}
			}

			// Each frame the overlays copy the base's interpolated position, scale and flip.
			this.gunPrefab.transform.position = this.monsterPrefab.transform.position;
			this.gunPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.gunRenderer.flipX = this.spriteRenderer.flipX;
			this.shotPrefab.transform.position = this.monsterPrefab.transform.position;
			this.shotPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.shotRenderer.flipX = this.spriteRenderer.flipX;

			if (turretModel.BlinkingInvulnerableTimer > 0f)
			{
				// While blinking, the whole-number part of the timer picks visibility: even shows
				// the base, and odd hides both the base and the gun.
				if ((int)turretModel.BlinkingInvulnerableTimer % 2 == 0)
				{
					this.spriteRenderer.enabled = true;
				}
				else
				{
					this.spriteRenderer.enabled = false;
					this.gunRenderer.enabled = false;
				}
			}
			else
			{
				this.spriteRenderer.enabled = true;
			}

			this.UpdateShadingAndLighting(null, null, false, false, 1f);

			// The gun gets its own shading and lighting pass, separate from the base.
			Util.UpdateShadingAndLighting(turretModel.level, turretModel, this.gunPrefab, this.gunRenderer, Color.black, true, 0f, true, null, true, null, false, false, null, null, 1f);
		}

		public override void Undraw()
		{
			// The overlays are separate objects and must be destroyed along with the base.
			UnityEngine.Object.Destroy(this.gunPrefab.gameObject);
			UnityEngine.Object.Destroy(this.shotPrefab.gameObject);
			base.Undraw();
		}
	}
}
