using UnityEngine;

public class CrosshairsModel : MonsterModel {

	public const float CROSSHAIRS_WIDTH = 1f;
	public const float CROSSHAIRS_HEIGHT = 1f;

	private float frame;

	public CrosshairsModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		dead = false;
		type = "crosshairs";
		shadowScale = 0;
		infront = true;
		shade = false;
	}

	public override void Damage(Pow pow) {
	}

	public override void Draw() {
		view = new CrosshairsView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
		Rect hitbox = new Rect(position.x-CROSSHAIRS_WIDTH/2, position.y-CROSSHAIRS_HEIGHT/2, CROSSHAIRS_WIDTH, CROSSHAIRS_HEIGHT);
		return hitbox;
	}

	public override void Move(bool blockControls) {
		frame += Time.deltaTime/Time.fixedDeltaTime;
		if (frame > 40) {
			frame -= 40;
		}
	}

	public override void OnDamageChris() {
	}

	public override bool CanHurtChris() {
		return false;
	}

	public override void PlayAnimation(string animationName) {
	}

	public override bool IsActive() {
		return true;
	}

	public override void Deactivate() {
	}

	public override Sharpness GetSharpness() {
		return Sharpness.BOUNCY;
	}

	public override bool CanBeLightninged() {
		return false;
	}

	public override bool BlocksSpells() {
		return false;
	}

	private class CrosshairsView : MonsterView {
		public CrosshairsView(CrosshairsModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
		}

		public override void Update() {
			float frame = (monsterModel as CrosshairsModel).frame;

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			Quaternion rotation = spriteRenderer.transform.localRotation;
			rotation.eulerAngles = new Vector3(0, 0, -frame*360/40);
			spriteRenderer.transform.localRotation = rotation;

			spriteRenderer.sprite = monsterModel.level.gm.spriteManager.miscellaneousMonsters[32];
			Color color = spriteRenderer.color;
			if (frame < 20) {
				color.a = 0.5f + frame/40;
			} else {
				color.a = 1 - (frame-20)/40;
			}
			spriteRenderer.color = color;
			showHighlights = false;
			showShading = false;
			UpdateShadingAndLighting(null, null, true, true);
		}
	}
}
