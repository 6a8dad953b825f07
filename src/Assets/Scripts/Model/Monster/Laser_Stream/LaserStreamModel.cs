/*
 * Represents one straight laser segment with a set angle and length. It moves only by its velocity
 * and never reacts to damage. The isGreen and isPurple flags pick its damage, light colour, sprite
 * and whether it blocks spells, and a green segment cannot be removed through Deactivate.
 */
using UnityEngine;

public class LaserStreamModel : MonsterModel {

	public const float LASER_WIDTH = 0.22f;
	public const float LASER_HEIGHT = 0.1f;

	public float angle;
	public bool isGreen;
	public bool isPurple;
	public float length = 1;

	public LaserStreamModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		dead = false;
		type = "laser_stream";
		shadowScale = 0;
		infront = false;
		active = true;
		isProjectile = true;
		shade = false;
	}

	public override void Damage(Pow pow) {

	}

	public override void Draw() {
		view = new LaserStreamView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
		// Only an exact angle of 90 or 270 lays the length along x. Any other angle, such as 0,
		// gives a box LASER_WIDTH wide and length tall.
		if (angle == 90 || angle == 270) {
			Rect hitbox = new Rect(position.x-length*0.5f, position.y-LASER_WIDTH*0.5f, length, LASER_WIDTH);

			return hitbox;
		} else {
			Rect hitbox = new Rect(position.x-LASER_WIDTH*0.5f, position.y-length*0.5f, LASER_WIDTH, length);

			return hitbox;
		}
	}

	public override void Move(bool blockControls) {

		FixedUpdateMovement();
	}

	public override void OnDamageChris() {
		// When a non-green segment hits Chris at zero health, Chris's shocked colour is set from
		// the parsed colour string.
		if (!isGreen && level.gm.gameData.health == 0) {
			Color laserColor;
			ColorUtility.TryParseHtmlString("#DD0000FF", out laserColor);

			if (isGreen) {
				ColorUtility.TryParseHtmlString("#00DD00FF", out laserColor);
			}

			level.chris.ShockedColor = laserColor;
		}
	}

	public override void PlayAnimation(string animationName) {
	}

	public override void Deactivate() {
		// Returning early keeps a green segment in the level whenever Deactivate is called.
		if (isGreen) {
			//Cant be deleted
			return;
		}
		base.Deactivate();
		level.RemoveMonster(this as MonsterModel);
	}

	public override float GetDamageToChrisLevel() {
		// isGreen is checked first, so a segment with both flags uses the green values. Normal
		// damage is 3 for green, 2 for purple and 12 for plain; mean mode raises green and purple
		// to 24.
		if (isGreen) {
			if (level.gm.gameData.IsMeanMode()) {
				return 24;
			}
			return 3;
		} else if (isPurple) {
			if (level.gm.gameData.IsMeanMode()) {
				return 24;
			}
			return 2;
		}
		return 12;
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}

	public override bool CanBeLightninged() {
		return false;
	}

	public override float GetLightRange() {
		return 6;
	}

	public override Color GetLightColor() {
		Color color;
		ColorUtility.TryParseHtmlString("#632e2eFF", out color);
		if (isGreen) {
			ColorUtility.TryParseHtmlString("#75fa79FF", out color);
		}
		// Purple is applied last, so if both flags are set the purple light colour wins.
		if (isPurple) {
			ColorUtility.TryParseHtmlString("#572a61FF", out color);
		}
		return color;
	}

	public override bool IsActive() {
		return true;
	}


	public override bool BlocksSpells() {
		// Purple segments let spells pass through; all others block them.
		return !isPurple;
	}

	private class LaserStreamView : MonsterView {

		public LaserStreamView(LaserStreamModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
		}

		public override void Update() {

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			float newAngle = (monsterModel as LaserStreamModel).angle;
			float newLength = (monsterModel as LaserStreamModel).length;


			Quaternion rotation = spriteRenderer.transform.localRotation;
			rotation.eulerAngles = new Vector3(0, 0, newAngle);
			spriteRenderer.transform.localRotation = rotation;

			spriteRenderer.sprite = monsterModel.level.gm.spriteManager.laser[4];
			// Stretches the sprite's y axis to match the model length, for example 1/0.22, about
			// 4.5, for the default length of 1. The z rotation above lines that axis up with the
			// hitbox's long side.
			spriteRenderer.transform.localScale = new Vector3(1, newLength/LASER_WIDTH, 1);


			if ((monsterModel as LaserStreamModel).isGreen) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.laser[5];
			} else if ((monsterModel as LaserStreamModel).isPurple) {
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.laser[6];
			} else {
				// Only the plain segment updates shading and lighting; green and purple keep their
				// sprite as it is.
				showHighlights = false;
				UpdateShadingAndLighting();
			}
		}
	}
}
