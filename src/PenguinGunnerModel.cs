/*
 * Drives a ground enemy that runs back and forth, stops to fire short bursts of laser bolts at
 * level.chris, then runs again; one hit knocks it away and it falls under gravity. Move is a
 * two-state machine, running or firing, steered by RunningTimer, RechargeTimer, FiringModeTimer
 * and ShotFiredTimer, all counted in fixed-step units. The nested view reads those same public
 * fields every frame to pick body, eye and muzzle-flash sprites, so firing thresholds in Move and
 * in the view must change together. Draw has to run before any shot, because firing plays its
 * sound through the view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PenguinGunnerModel : MonsterModel
{
	/// <summary>
	/// Hitbox width, centred on position.x; GetHitbox and the wall and ledge probes in Move repeat
	/// this value as a literal, so a change must be made in each place.
	/// </summary>
	public const float PENGUIN_WIDTH = 1.7249999f;
	public const float PENGUIN_HEIGHT = 2f;
	public bool facingRight;
	/// <summary>
	/// Counts down while running and must reach zero before an open-ground burst, so the starting
	/// 30 delays the first burst; the view shows a standing pose while it is 55 or more.
	/// </summary>
	public float RunningTimer = 30f;
	public bool IsRunning = true;
	public float FiringModeTimer;
	public float ShotFiredTimer;
	/// <summary>
	/// While positive the penguin neither turns toward the player nor starts a burst in the open,
	/// and a wall or ledge turns it around instead of stopping it to shoot.
	/// </summary>
	public float RechargeTimer;
	public Vector2 SavedShotVelocity;
	public int ShotsFired;

	public PenguinGunnerModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "penguin_gunner";
		this.shadowScale = 1f;
	}

	/// <summary>
	/// Only the first hit counts: it applies 75% of the pow's force as velocity and marks the
	/// penguin dead, after which Move switches to falling.
	/// </summary>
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
		this.view = new PenguinGunnerModel.PenguinGunnerView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(this.position.x - 1.7249999f / 2f, this.position.y, 1.7249999f, 2f);
		return result;
	}

	public override void Move(bool blockControls)
	{
		// Ratio of this frame's time to the fixed step; with a 0.01 s frame and a 0.02 s fixed
		// step every timer drops by 0.5.
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (!this.dead)
		{
			// Facing follows the player only when not recharging and only once the player is more
			// than 5 units to the other side, so it does not flip while the player is close.
			if (this.RechargeTimer <= 0f)
			{
				if (this.level.chris.position.x > this.position.x + 5f && !this.facingRight)
				{
					this.facingRight = true;
				}
				if (this.level.chris.position.x < this.position.x - 5f && this.facingRight)
				{
					this.facingRight = false;
				}
			}
			else
			{
				this.RechargeTimer -= deltaTimeRate;
			}
			Rect hitbox = this.GetHitbox();
			Rect chrisHitbox = this.level.chris.GetHitbox(false);
			Vector2 muzzle = new Vector2(this.position.x + ((!this.facingRight) ? -1.16f : 1.16f), this.position.y + 1.49f);
			if (this.IsRunning)
			{
				if (this.facingRight)
				{
					this.velocity.x = 4f;
				}
				else
				{
					this.velocity.x = -4f;
				}
				// Angle from muzzle to the player's hitbox centre in degrees, mapped into 0..360;
				// a player level with the muzzle to the left gives 180.
				double aimAngleDegrees = Math.Atan2((double)(chrisHitbox.center.y - muzzle.y), (double)(chrisHitbox.center.x - muzzle.x)) * 180.0 / 3.1415926535897931;
				if (aimAngleDegrees < 0.0)
				{
					aimAngleDegrees += 360.0;
				}
				this.RunningTimer -= deltaTimeRate;
				if (this.RunningTimer <= 0f && !this.level.tiles.IsLineObstructed(hitbox.center, chrisHitbox.center))
				{
					// A burst needs the player within the shot windows (below 45 or above 315
					// degrees rightward, 135 to 215 leftward), the penguin facing the player,
					// strictly on camera, and recharge over.
					if ((aimAngleDegrees < 45.0 || aimAngleDegrees > 315.0 || (aimAngleDegrees > 135.0 && aimAngleDegrees < 215.0)) && this.facingRight == (this.level.chris.position.x > this.position.x) && this.level.IsInCameraStrict(this, 0f, 0f, 0f, 0f) && this.RechargeTimer <= 0f)
					{
						// Burst starts: 36 units long, first bolt due after 12, horizontal motion
						// stopped.
						this.RunningTimer = 0f;
						this.RechargeTimer = 0f;
						this.FiringModeTimer = 36f;
						this.ShotsFired = 0;
						this.ShotFiredTimer = 12f;
						this.IsRunning = false;
						this.velocity.x = 0f;
					}
				}
				if (this.IsRunning)
				{
					// Probes sit 0.05 beyond each hitbox side: a wall is a solid tile 0.5 above
					// the feet, a ledge is no solid tile 0.3 below them; only the side moved
					// toward is checked.
					bool wallLeft = this.level.tiles.getObstacle(this.position.x - 1.7249999f / 2f - 0.05f, this.position.y + 0.5f, false, true, false);
					bool ledgeLeft = !this.level.tiles.getObstacle(this.position.x - 1.7249999f / 2f - 0.05f, this.position.y - 0.3f, false, true, false);
					bool wallRight = this.level.tiles.getObstacle(this.position.x + 1.7249999f / 2f + 0.05f, this.position.y + 0.5f, false, true, false);
					bool ledgeRight = !this.level.tiles.getObstacle(this.position.x + 1.7249999f / 2f + 0.05f, this.position.y - 0.3f, false, true, false);
					if ((this.velocity.x < 0f && (wallLeft || ledgeLeft)) || (this.velocity.x > 0f && (wallRight || ledgeRight)))
					{
						// With recharge over it starts a burst even without line of sight; a
						// blocked line then ends the burst on the next step, turning it around
						// with 30 recharge. Otherwise it reverses now with 20 recharge.
						if (this.RechargeTimer <= 0f)
						{
							this.RunningTimer = 0f;
							this.RechargeTimer = 0f;
							this.FiringModeTimer = 36f;
							this.ShotsFired = 0;
							this.ShotFiredTimer = 12f;
							this.IsRunning = false;
							this.velocity.x = 0f;
						}
						else
						{
							this.facingRight = !this.facingRight;
							this.velocity.x *= -1f;
							this.RechargeTimer = 20f;
						}
					}
				}
			}
			else
			{
				this.velocity.x = 0f;
				if (this.FiringModeTimer > 0f)
				{
					this.FiringModeTimer -= deltaTimeRate;
					// Normal end of a burst: run 60 units before the next open-ground burst, with
					// 10 units of recharge.
					if (this.FiringModeTimer <= 0f)
					{
						this.FiringModeTimer = 0f;
						this.IsRunning = true;
						this.RunningTimer = 60f;
						this.RechargeTimer = 10f;
					}
					this.ShotFiredTimer -= deltaTimeRate;
					if (this.ShotFiredTimer <= 0f)
					{
						// Adding 12 instead of assigning it keeps the overshoot, so the cadence
						// does not drift with frame time.
						this.ShotFiredTimer += 12f;
						// Starting from 36 and 12, expiries land near FiringModeTimer 24, 12 and
						// 0; the guard drops the last, so a burst yields at most two bolts.
						if (this.FiringModeTimer > 6f && this.level.IsInCamera(this, 0f))
						{
							this.facingRight = (this.level.chris.position.x > this.position.x);
							muzzle = new Vector2(this.position.x + ((!this.facingRight) ? -1.16f : 1.16f), this.position.y + 1.49f);
							this.ShotsFired++;
							// Bolt spawns 0.25 units from the muzzle toward the player's hitbox
							// centre and flies at speed 10 toward a point 0.3 above that centre.
							Vector2 shotStart = muzzle + (chrisHitbox.center - muzzle).normalized * 0.25f;
							LaserBoltModel laserBoltModel = new LaserBoltModel(this.level, shotStart.x, shotStart.y);
							Vector2 shotTarget = new Vector2(chrisHitbox.center.x, chrisHitbox.center.y + 0.3f);
							laserBoltModel.velocity = (shotTarget - (Vector2)laserBoltModel.position).normalized * 10f;
							// Only the first bolt is aimed live; the second copies its velocity,
							// so it flies parallel even if the player has moved.
							if (this.ShotsFired == 1)
							{
								this.SavedShotVelocity = laserBoltModel.velocity;
							}
							else
							{
								laserBoltModel.velocity = this.SavedShotVelocity;
							}
							this.level.AddMonster(laserBoltModel);
							SoundManager.PlaySound(this.level.gm.soundManager.laserHiSound, this.view.audioSource2, 0.8f, 0.8f, 0.9f, 1.1f, true, this.position);
						}
					}
					// Checked every firing step: a blocked line of sight or the player within 1.5
					// units horizontally ends the burst at once, turns the penguin and makes it
					// run 60 units with 30 recharge.
					if (this.level.tiles.IsLineObstructed(hitbox.center, chrisHitbox.center) || (this.level.chris.position.x >= this.position.x - 1.5f && this.level.chris.position.x <= this.position.x + 1.5f))
					{
						this.FiringModeTimer = 0f;
						this.IsRunning = true;
						this.RunningTimer = 60f;
						this.RechargeTimer = 30f;
						this.facingRight = !this.facingRight;
					}
				}
			}
			// A living penguin never moves vertically; only a dead one gets gravity, 0.75 per
			// fixed step capped at a fall speed of 14.
			this.velocity.y = 0f;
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

	/// <summary>
	/// After the base deactivation a dead penguin is also removed from the level; a living one
	/// stays registered.
	/// </summary>
	public override void Deactivate()
	{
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

	/// <summary>
	/// Adds eye and muzzle-flash layers, each a separate instance of the level's monster prefab
	/// drawn one sorting step above the body.
	/// </summary>
	private class PenguinGunnerView : MonsterView
	{
		public PenguinGunnerView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			this.eyesPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.eyesRenderer = this.eyesPrefab.GetComponent<SpriteRenderer>();
			this.eyesRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.eyesRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 1;
			this.laserPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.laserRenderer = this.laserPrefab.GetComponent<SpriteRenderer>();
			this.laserRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.laserRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 1;
			MonsterView.maxMonsterId += 2;
		}

		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			Vector3 position = this.monsterPrefab.transform.position;
			this.monsterPrefab.transform.position = position;
			if (this.monsterModel.IsDead())
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[22];
				if (this.monsterModel.velocity.x < 0f)
				{
					this.spriteRenderer.flipX = true;
				}
				else
				{
					this.spriteRenderer.flipX = false;
				}
				this.eyesRenderer.enabled = false;
				this.laserRenderer.enabled = false;
			}
			else
			{
				this.eyesRenderer.enabled = true;
				PenguinGunnerModel penguinGunnerModel = (PenguinGunnerModel)this.monsterModel;
				if (penguinGunnerModel.IsRunning)
				{
					// Run cycle of 24 units: six sprites of 4 units each, with eye sprites 6 to 11
					// paired with body sprites 0 to 5.
					this.frame += deltaTimeRate;
					if (this.frame > 24f)
					{
						this.frame -= 24f;
					}
					// Standing pose for the first 5 units after RunningTimer is reset to 60.
					if (penguinGunnerModel.RunningTimer >= 55f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[16];
					}
					else if (this.frame < 4f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[0];
					}
					else if (this.frame < 8f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[1];
					}
					else if (this.frame < 12f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[2];
					}
					else if (this.frame < 16f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[3];
					}
					else if (this.frame < 20f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[4];
					}
					else
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[5];
					}
					if (penguinGunnerModel.RunningTimer >= 55f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[21];
					}
					else if (this.frame < 4f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[6];
					}
					else if (this.frame < 8f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[7];
					}
					else if (this.frame < 12f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[8];
					}
					else if (this.frame < 16f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[9];
					}
					else if (this.frame < 20f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[10];
					}
					else
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[11];
					}
					// Footsteps use the tile surface half a unit below the feet, play at frames 6
					// to 8 and 18 to 20 only when the audio source is idle, at half the surface's
					// volume multiplier.
					this.soundClass = penguinGunnerModel.level.gm.level.tiles.getSoundClass(penguinGunnerModel.position.x, penguinGunnerModel.position.y - 0.5f);
					if (this.frame >= 6f && this.frame < 8f && !this.audioSource.isPlaying)
					{
						float footVolumeMultiplier = penguinGunnerModel.level.gm.soundManager.GetFootVolumeMultiplier(this.soundClass) * 0.5f;
						SoundManager.PlaySound(penguinGunnerModel.level.gm.soundManager.GetStep1Sound(this.soundClass), this.audioSource, 0.2f * footVolumeMultiplier, 0.3f * footVolumeMultiplier, 0.8f, 1.3f, true, penguinGunnerModel.position);
					}
					if (this.frame >= 18f && this.frame < 20f && !this.audioSource.isPlaying)
					{
						float footVolumeMultiplier = penguinGunnerModel.level.gm.soundManager.GetFootVolumeMultiplier(this.soundClass) * 0.5f;
						SoundManager.PlaySound(penguinGunnerModel.level.gm.soundManager.GetStep2Sound(this.soundClass), this.audioSource, 0.2f * footVolumeMultiplier, 0.3f * footVolumeMultiplier, 0.8f, 1.3f, true, penguinGunnerModel.position);
					}
					this.laserRenderer.enabled = false;
				}
				else
				{
					// Sprite 12 for the first 6 units of the burst, 13 for the next 6, then
					// alternating every 6; at FiringModeTimer 20, 20 % 12 = 8 gives sprite 14, at
					// 16 it gives 15.
					if (penguinGunnerModel.FiringModeTimer > 30f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[12];
					}
					else if (penguinGunnerModel.FiringModeTimer > 24f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[13];
					}
					else if (penguinGunnerModel.FiringModeTimer % 12f > 6f)
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[14];
					}
					else
					{
						this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[15];
					}
					if (penguinGunnerModel.FiringModeTimer > 30f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[17];
					}
					else if (penguinGunnerModel.FiringModeTimer > 24f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[18];
					}
					else if (penguinGunnerModel.FiringModeTimer % 12f > 6f)
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[19];
					}
					else
					{
						this.eyesRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[20];
					}
					// Flash only in the last 24 units: a remainder above 9 shows sprite 45 and 6
					// to 9 shows 46, so each bolt fired near 24 or 12 gets about 3 units of each.
					if (penguinGunnerModel.FiringModeTimer <= 24f)
					{
						if (penguinGunnerModel.FiringModeTimer % 12f > 9f)
						{
							this.laserRenderer.enabled = true;
							this.laserRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[45];
						}
						else if (penguinGunnerModel.FiringModeTimer % 12f > 6f)
						{
							this.laserRenderer.enabled = true;
							this.laserRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[46];
						}
						else
						{
							this.laserRenderer.enabled = false;
						}
					}
					else
					{
						this.laserRenderer.enabled = false;
					}
				}
				if (!penguinGunnerModel.facingRight)
				{
					this.spriteRenderer.flipX = false;
				}
				else
				{
					this.spriteRenderer.flipX = true;
				}
			}
			// Eye and flash layers copy the body's position, scale and flip each update so all
			// three stay aligned.
			this.eyesPrefab.transform.position = this.monsterPrefab.transform.position;
			this.eyesPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.eyesRenderer.flipX = this.spriteRenderer.flipX;
			this.laserPrefab.transform.position = this.monsterPrefab.transform.position;
			this.laserPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.laserRenderer.flipX = this.spriteRenderer.flipX;
			base.UpdateShadingAndLighting(null, null, false, false, 1f);
		}

		public override void Undraw()
		{
			UnityEngine.Object.Destroy(this.eyesPrefab.gameObject);
			UnityEngine.Object.Destroy(this.laserPrefab.gameObject);
			base.Undraw();
		}

		private float frame;

		private Transform eyesPrefab;

		private SpriteRenderer eyesRenderer;

		private Transform laserPrefab;

		private SpriteRenderer laserRenderer;

		private TilesModel.TileSoundClass soundClass;
	}
}
