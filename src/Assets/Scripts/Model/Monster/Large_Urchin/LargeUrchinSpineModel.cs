/*
 * Drives a spine that a large urchin fires. The spine grows in place, waits, and then travels
 * until it hits an obstacle. Move runs these phases in order: scale grows from 0.1 to 1, then
 * DelayTimer counts to 30, and only after both does the spine move. On hitting an obstacle it
 * stops and lingers harmlessly for a countdown before it removes itself, and it is also removed
 * early if its urchin dies during the wait.
 */
using UnityEngine;

public class LargeUrchinSpineModel : MonsterModel {

	public const float SPINE_WIDTH = 0.4f;
	public const float SPINE_HEIGHT = 1f;

	/// <summary>
	/// 0 means in flight. Hitting an obstacle sets it to 25, and each Move then counts it down; the
	/// spine is removed when it reaches 1.
	/// </summary>
	private int FramesTilDead;
	private float DelayTimer;
	private bool playedInitSound;
	/// <summary>
	/// Direction used only to rotate the sprite; the spine's movement comes from velocity.
	/// </summary>
	public Vector2 dir;
	private float scale = 0.1f;

	public LargeUrchinModel urchin;

	public LargeUrchinSpineModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		dead = false;
		type = "large_urchin_spine";
		shadowScale = 0;
		infront = false;
		FramesTilDead = 0;
		isProjectile = true;
	}

	public override void Damage(Pow pow) {
		// Damage is ignored while the spine is stuck, and only a defensive pow breaks it.
		if (FramesTilDead > 0) {
			return;
		}
		if (pow.defense) {
			Splat();
		} else {
		}
	}


	public override void Draw() {
		view = new LargeUrchinSpineView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
		float angle = -Vector2.SignedAngle(velocity, new Vector2(-1,0));
		// The comparison is the reverse of the ice spike's. Travel with an angle sine below 0.5
		// gives a box 1 wide and 0.4 tall; a downward (0,-v) velocity gives a sine of 1 and the
		// 0.4 x 1 box.
		if (System.Math.Sin(angle*System.Math.PI/180) < 0.5) {
			Rect hitbox = new Rect(position.x-SPINE_HEIGHT/2, position.y-SPINE_WIDTH/2, SPINE_HEIGHT, SPINE_WIDTH);
		
			return hitbox;
		} else {
			Rect hitbox = new Rect(position.x-SPINE_WIDTH/2, position.y-SPINE_HEIGHT/2, SPINE_WIDTH, SPINE_HEIGHT);
		
			return hitbox;
		}
	}

	public override void Move(bool blockControls) {
		float frames = Time.deltaTime/Time.fixedDeltaTime;

		if (scale < 1) {
			// Growing at 0.04 per frame takes about 23 frames to go from 0.1 to 1, and the
			// 30-frame wait starts after that.
			scale += frames*0.04f;
		} else {
			scale = 1;

			if (DelayTimer < 30) {
				DelayTimer += frames;
			}
		}

		if (!playedInitSound) {
			playedInitSound = true;
			SoundManager.PlaySound(level.gm.soundManager.spearTrapSound, (view as LargeUrchinSpineView).audioSource, 0.4f, 0.50f, 1.4f, 1.6f, true, position);
		}
			
		if (FramesTilDead > 1) {
			FramesTilDead--;
		}

		if (FramesTilDead == 1) {
			dead = true;
			Splat();
		}

		// If its urchin dies before the wait reaches 20 frames, the spine is removed.
		if (urchin != null && urchin.IsDead() && DelayTimer < 20) {
			dead = true;
			Splat();
		}

		if (FramesTilDead == 0 && level.tiles.getObstacle(position.x, position.y, true, true, false)) {
			// A stuck spike stops dead. It can no longer hurt Chris or be damaged, and it is
			// removed after 24 more Moves.
			FramesTilDead = 25;
			velocity = new Vector2(0,0);
		}

		if (scale >= 1 && DelayTimer >= 30) {
			FixedUpdateMovement();
		}
	}

	private void Splat() {
		this.Deactivate();
	}

	public override void OnDamageChris() {
		Splat();
	}

	public override void ReflectProjectile() {
		Splat();
	}

	public override bool CanHurtChris() {
		// Stuck spines are harmless, and so is every spine while Chris is hypnotized.
		if (FramesTilDead > 0) {
			return false;
		}
		if (level.chris.hypnotized) {
			return false;
		}
		return true;
	}

	public override void PlayAnimation(string animationName) {
	}

	public override void Deactivate() {
		base.Deactivate();
		level.RemoveMonster(this as MonsterModel);
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}

	public override bool CanBeLightninged() {
		return false;
	}

	public override float GetDamageToChrisLevel() {
		// Deals 2 damage when the owning urchin is in its stronger state, and 1 otherwise.
		if (urchin != null && urchin.Stronger) {
			return 2;
		}
		return 1;
	}

	private class LargeUrchinSpineView : MonsterView {
		public LargeUrchinSpineView(LargeUrchinSpineModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			// Drawn behind other sprites with a fixed dark tint.
			spriteRenderer.sortingOrder = -100;
			forceTint = new Color(0.2f, 0.2f, 0.2f);
		}

		public override void Update() {

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			Quaternion rotation = spriteRenderer.transform.localRotation;
			double angle = -Vector2.SignedAngle((monsterModel as LargeUrchinSpineModel).dir, new Vector2(-1,0));
			// Rotated from dir, plus 90 degrees, and scaled by the model's growth value so the
			// spine appears to grow out.
			rotation.eulerAngles = new Vector3(0, 0, (float)angle+90);
			spriteRenderer.transform.localRotation = rotation;

			spriteRenderer.sprite = monsterModel.level.gm.spriteManager.largeUrchin[3];
			Vector2 scale =  spriteRenderer.transform.localScale;
			scale = new Vector2((monsterModel as LargeUrchinSpineModel).scale,(monsterModel as LargeUrchinSpineModel).scale);
			spriteRenderer.transform.localScale = scale;
			showHighlights = false;
			UpdateShadingAndLighting();
		}
	}
}
