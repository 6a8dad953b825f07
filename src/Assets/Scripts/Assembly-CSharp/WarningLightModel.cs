/*
 * Models a flashing warning light that moves by its velocity each fixed step. It plays a horn once
 * when it gets within 4 units beyond the camera's right edge, and removes itself once it passes x
 * = -5. It has no hitbox, cannot hurt or be damaged, and casts a light of range 8 above its
 * position. The view alternates two sprites every 9 fixed steps and keeps any playing sound panned
 * to the light's position.
 */
using UnityEngine;
using Rewired;

public class WarningLightModel : MonsterModel
{

	public const float WARNING_LIGHT_WIDTH = 0.4f;
	public const float WARNING_LIGHT_HEIGHT = 0.4f;

	/// <summary>
	/// This flag is latched so the horn plays only once per light.
	/// </summary>
	private bool PlayedSound;
	
	public WarningLightModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "warning_light";
		this.shadowScale = 0f;
		this.infront = false;
		this.shade = false;
		this.isTrap = true;
	}

	public override void Damage(Pow pow)
	{
	}

	public override void Draw()
	{
		this.view = new WarningLightModel.WarningLightView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		return new Rect(0f, 0f, 0f, 0f);
	}

	public override void Move(bool blockControls)
	{
		// Past x = -5, the light is deactivated, marked dead and removed from the level.
		if (this.position.x < -5f)
		{
			this.active = false;
			this.dead = true;
			this.level.RemoveMonster(this);
		}

		if (!this.PlayedSound)
		{
			// For example, with the camera's right edge at 20, the horn plays on the first step
			// the light is left of 24.
			if (this.position.x < this.level.gm.GetCameraRect().xMax + 4f)
			{
				this.PlayedSound = true;
				SoundManager.PlaySound(this.level.gm.soundManager.trainHornSound, this.view.audioSource, 0.6f, 0.6f, 0.95f, 1.05f, true, this.position);
			}
		}
		this.FixedUpdateMovement();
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
	}

	public override bool IsActive()
	{
		return true;
	}

	public override void Deactivate()
	{
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.BLUNT;
	}

	public override bool CanBeLightninged()
	{
		return false;
	}

	public override bool BlocksSpells()
	{
		return false;
	}

	public override float GetLightRange()
	{
		return 8f;
	}

	public override Color GetLightColor()
	{
		Color result = default(Color);
		ColorUtility.TryParseHtmlString("#cd0f0fFF", out result);
		return result;
	}
	
	public override Vector2 GetLightCenter()
	{
		return new Vector2(this.position.x, this.position.y + 5.53f);
	}

	private class WarningLightView : MonsterView
	{
		private float frame;

		public WarningLightView(WarningLightModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			this.spriteRenderer.sortingLayerName = "ForegroundDecorations";
			ColorUtility.TryParseHtmlString("#FF7F80FF", out this.forceTint);
		}

		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.frame += deltaTimeRate;
			// The frame wraps into 0 to 18. The first half shows one sprite and the second half
			// the other, so each lasts 9 fixed steps.
			if (this.frame > 18f)
			{
				this.frame -= 18f;
			}
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			if (this.frame < 9f)
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.powerboard[7];
			}
			else
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.powerboard[8];
			}

			this.UpdateShadingAndLighting(null, null, false, true, 1f);

			// Each playing source is panned to the light's current model position, so the horn
			// follows the moving light.
			if (this.audioSource.isPlaying)
			{
				SoundManager.PanSoundToLocation(this.audioSource, this.monsterModel.position);
			}

			if (this.audioSource2.isPlaying)
			{
				SoundManager.PanSoundToLocation(this.audioSource2, this.monsterModel.position);
			}
		}

		public override void Undraw()
		{
			base.Undraw();
		}
	}
}
