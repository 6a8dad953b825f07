/*
 * Runs an invisible spawner that drops falling ice spikes at a fixed rate. It has no view and an
 * empty hitbox, ignores damage and never hurts Chris; it only counts frames and moves with its own
 * velocity.
 */
using UnityEngine;

public class IceSpikeShooterModel : MonsterModel {

	public const float ICE_SPIKE_WIDTH = 1.1f;
	public const float ICE_SPIKE_HEIGHT = 0.3f;

	private float ShootFrames;


	public IceSpikeShooterModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
		dead = false;
		type = "ice_spike_shooter";
		shadowScale = 0;
		infront = false;
	}

	public override void Damage(Pow pow) {
	}


	public override void Draw() {
		view = null;
	}

	public override Rect GetHitbox() {

		return new Rect(0, 0, 0, 0);
	}

	public override void Move(bool blockControls) {
		float frames = Time.deltaTime/Time.fixedDeltaTime;

		// Removes itself from the level once its x leaves the span from 0 to tileWidth*tileCols.
		if (position.x < 0 || position.x > level.tiles.tileWidth*level.tiles.tileCols) {
			dead = true;
			base.Deactivate();
			level.RemoveMonster(this);
		}

		ShootFrames += frames;
		// Keeps the remainder after each shot, so a count of 18.7 drops to 0.7 and the spacing
		// between spikes holds at varying frame rates.
		if (ShootFrames > 18) {
			ShootFrames -= 18;
			IceSpikeModel spike = new IceSpikeModel(level, position.x, position.y, true);
			spike.velocity = new Vector2(0, -0.1f);
			spike.falling = true;
			level.AddMonster(spike);
		}

		FixedUpdateMovement();
	}

	public override bool CanHurtChris() {
		return false;
	}

	public override void OnDamageChris() {
	}

	public override void PlayAnimation(string animationName) {
	}

	public override void Deactivate() {
	}

	public override bool IsActive() {
		return true;
	}

	public override Sharpness GetSharpness() {
		return Sharpness.BOUNCY;
	}

	public override bool CanBeLightninged() {
		return false;
	}
}
