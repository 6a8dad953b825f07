/*
 * An invisible spawner that adds a PenguinGunnerModel at its own position on a countdown while it
 * is out of camera. In mean mode it spawns every 60 units regardless of other conditions.
 * Otherwise it spawns every 120 units, and only while it is more than 4 units right of level.chris
 * and its last penguin is missing or dead. It ignores damage, cannot hurt or be lightninged, and
 * is visible only in LEVEL_BUILDER_MODE.
 */
using UnityEngine;

public class PenguinGunnerGeneratorModel : MonsterModel
{
	public const float PENGUIN_WIDTH = 1f;

	public const float PENGUIN_HEIGHT = 0.5f;

	public float ShootPenguinTimer;

	public PenguinGunnerModel lastAddedPenguin;

	public PenguinGunnerGeneratorModel(LevelModel level, float startX, float startY)
		: base(level, startX, startY)
	{
		this.dead = false;
		this.type = "penguin_gunner_generator";
		this.shadowScale = 0f;
	}

	public override void Damage(Pow pow)
	{
	}

	public override void Draw()
	{
		this.view = new PenguinGunnerGeneratorModel.PenguinGunnerGeneratorView(this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(position.x - 0.5f, position.y - 0.25f, PENGUIN_WIDTH, PENGUIN_HEIGHT);
		return result;
	}

	public override void Move(bool blockControls)
	{
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		if (!this.level.IsInCamera(this, -1f))
		{
			if (this.level.gm.gameData.IsMeanMode() || (this.position.x > this.level.chris.position.x + 4f && (this.lastAddedPenguin == null || this.lastAddedPenguin.IsDead())))
			{
				// The countdown only runs while spawning is allowed; because it starts at 0, the
				// first spawn happens on the first allowed step.
				if (this.ShootPenguinTimer > 0f)
				{
					this.ShootPenguinTimer -= deltaTimeRate;
				}
				if (this.ShootPenguinTimer <= 0f)
				{
					this.ShootPenguinTimer = 120f;
					if (this.level.gm.gameData.IsMeanMode())
					{
						this.ShootPenguinTimer = 60f;
					}
					PenguinGunnerModel penguinGunnerModel = new PenguinGunnerModel(this.level, this.position.x, this.position.y);
					this.level.AddMonster(penguinGunnerModel);
					// Outside mean mode, this reference makes the spawner wait for each spawned
					// penguin to die before the next.
					this.lastAddedPenguin = penguinGunnerModel;
				}
			}
		}
	}

	public override void PlayAnimation(string animationName)
	{
	}

	public override void OnDamageChris()
	{
	}

	/// <summary>
	/// Empty, so the base deactivation is not run.
	/// </summary>
	public override void Deactivate()
	{
	}

	public override bool CanHurtChris()
	{
		return false;
	}

	public override bool CanBeLightninged()
	{
		return false;
	}

	private class PenguinGunnerGeneratorView : MonsterView
	{
		public PenguinGunnerGeneratorView(MonsterModel monsterModel, float startX, float startY)
			: base(monsterModel, startX, startY)
		{
		}

		public override void Update()
		{
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[0];
			// The sprite is still set every frame, so level builder mode shows it.
			if (!monsterModel.level.gm.LEVEL_BUILDER_MODE)
				this.spriteRenderer.enabled = false;
			this.UpdateShadingAndLighting(null, null, false, false, 1f);
		}
	}
}
