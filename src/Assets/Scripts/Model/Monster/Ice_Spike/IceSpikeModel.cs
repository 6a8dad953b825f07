/*
 * Drives an icicle projectile that either flies along its velocity or, when created as falling,
 * accelerates downward under its own gravity. Each Move either removes a dead spike once its
 * shatter sound ends, or runs the shatter checks and then moves it. Splat is the one path to
 * destruction: it plays the shatter sound, throws ice chunks and mist, marks the spike dead and
 * calls the base deactivation. The nested view needs to exist before Splat runs, because Splat
 * reads its audio source and sprite scale.
 */
using UnityEngine;

public class IceSpikeModel : MonsterModel {

	public const float ICE_SPIKE_WIDTH = 1.1f;
	public const float ICE_SPIKE_HEIGHT = 0.3f;

	/// <summary>
	/// Non-defensive damage sets this to 1, and the next Move splats the spike rather than
	/// splatting it at once.
	/// </summary>
	private int FramesTilDead;
	public bool falling;

	/// <summary>
	/// On a Splat, one chunk particle is thrown for each name here, so this list sets how many
	/// chunks appear.
	/// </summary>
	private string[] chunks = new string[]{"Ice Spike Chunk1", "Ice Spike Chunk2", "Ice Spike Chunk3", "Ice Spike Chunk4", "Ice Spike Chunk5", "Ice Spike Chunk6", "Ice Spike Chunk7", "Ice Spike Chunk8", "Ice Spike Chunk9", "Ice Spike Chunk10"};

	public IceSpikeModel(LevelModel level, float startX, float startY, bool falling) : base(level, startX, startY) {
		dead = false;
		type = "ice_spike";
		shadowScale = 0;
		// Only falling spikes get a shadow; Move sets the same value again each frame while
		// falling.
		if (falling) {
			shadowScale = 0.2f;
		}
		infront = false;
		this.falling = falling;
		FramesTilDead = 0;
		isProjectile = true;
	}

	public override void Damage(Pow pow) {
		// A defensive pow shatters the spike right away; any other pow only queues a shatter for
		// the next Move.
		if (pow.defense) {
			Splat();
		} else {
			FramesTilDead = 1;
		}
	}


	public override void Draw() {
		view = new IceSpikeView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
		// The angle runs from the (-1,0) direction to the velocity. For a falling velocity of
		// (0,-v) it is 90 degrees, so the sine is 1 and the tall 0.3 x 1.1 box is used; sideways
		// or upward motion gives a sine of at most 0.5 and the wide 1.1 x 0.3 box.
		float angle = -Vector2.SignedAngle(velocity, new Vector2(-1,0));
		if (System.Math.Sin(angle*System.Math.PI/180) > 0.5) {
			Rect hitbox = new Rect(position.x-ICE_SPIKE_HEIGHT/2, position.y-ICE_SPIKE_WIDTH/2, ICE_SPIKE_HEIGHT, ICE_SPIKE_WIDTH);
		
			return hitbox;
		} else {
			Rect hitbox = new Rect(position.x-ICE_SPIKE_WIDTH/2, position.y-ICE_SPIKE_HEIGHT/2, ICE_SPIKE_WIDTH, ICE_SPIKE_HEIGHT);
		
			return hitbox;
		}
	}

	public override void Move(bool blockControls) {
		// Ratio of this frame's time to the fixed step, which scales the per-frame gravity below
		// to frame rate.
		float frames = Time.deltaTime/Time.fixedDeltaTime;

		if (dead) {

			// A dead spike stays in the level with its sprite hidden (see the view's Update) until
			// the shatter sound on its audio source stops, and only then is it removed.
			if (!(view as IceSpikeView).audioSource.isPlaying) {
				level.RemoveMonster(this as MonsterModel);
			}

			return;
		}

		if (FramesTilDead == 1) {
			Splat();
		}

		if (!falling && level.tiles.getObstacle(position.x, position.y, true, true, false)) {
			Splat();
		}

		// A falling spike shatters once it drops below the bottom of row tileRows-3, offset down
		// by the spike height.
		if (falling && position.y < -(level.tiles.tileRows-3)*level.tiles.tileHeight-ICE_SPIKE_HEIGHT) {
			Splat();
		}

		if (falling) {
			shadowScale = 0.2f;
			velocity.x = 0;
			// Gravity is 0.5 per frame, capped at -12. Starting from the shooter's -0.1, the spike
			// reaches -12.1 after 24 frames and is clamped to -12.
			velocity.y -= 1*frames*0.5f;
			if (velocity.y < -12) {
				velocity.y = -12;
			}
		}

		FixedUpdateMovement();
	}

	private void Splat() {
		// Sets dead and calls the base Deactivate directly, since this class overrides Deactivate
		// with an empty body.
		SoundManager.PlaySound(level.gm.soundManager.crystalShatterSound, (view as IceSpikeView).audioSource, 0.15f, 0.25f, 0.4f, 0.5f, true, position);

		for (int i = 0; i < chunks.Length; i++) {
			ThrowOffChunk(chunks[i]);
		}

		ThrowOffCrystalMist(velocity);

		dead = true;
		base.Deactivate();
	}

	public void ThrowOffChunk(string type) {
		
		float angle = -Vector2.SignedAngle(velocity, new Vector2(-1,0));

		ParticleModel particle = new ParticleModel(type, level, position.x, position.y);
		particle.forceLeft = true;
		particle.rotation = (float)angle;
		particle.checkCollisions = false;
		// Chunks are 1.25 times the view's sprite scale: 0.625 for a falling spike (0.5) and 1.0
		// otherwise (0.8).
		particle.scale = (view as IceSpikeView).spriteRenderer.transform.localScale.x*1.25f;
		// Chunks fly back against the spike's motion at 35% of its speed, plus a random spread of
		// up to 4 on each axis; they live 10 to 30 frames.
		particle.velocity.x = (float)velocity.x*-0.35f + UnityEngine.Random.Range(-4f, 4f);
		particle.velocity.y = (float)velocity.y*-0.35f + UnityEngine.Random.Range(-4f, 4f);
		particle.ay = -0.5f;
		particle.timeToLive = 20+UnityEngine.Random.Range(-10f, 10f);
		particle.fadeOut = true;
		level.AddParticle(particle);
	}

	public void ThrowOffCrystalPiece(int pieceType) {
		string type = "";

		// Values 1 to 7 pick the matching piece; any other value, including 0 or a negative, picks
		// Piece8.
		if (pieceType == 1) {
			type = "Crystal Piece1";
		} else if (pieceType == 2) {
			type = "Crystal Piece2";
		} else if (pieceType == 3) {
			type = "Crystal Piece3";
		} else if (pieceType == 4) {
			type = "Crystal Piece4";
		} else if (pieceType == 5) {
			type = "Crystal Piece5";
		} else if (pieceType == 6) {
			type = "Crystal Piece6";
		} else if (pieceType == 7) {
			type = "Crystal Piece7";
		} else {
			type = "Crystal Piece8";
		}

		ParticleModel particle = new ParticleModel(type, level, position.x+UnityEngine.Random.Range(-0.1f, 0.1f), position.y+UnityEngine.Random.Range(-0.1f, 0.1f));
		particle.checkCollisions = true;
		particle.velocity.x = UnityEngine.Random.Range(-10f, 10f);
		particle.velocity.y = UnityEngine.Random.Range(-10f, 10f);
		particle.ay = -1;
		particle.timeToLive = 30+UnityEngine.Random.Range(-10f, 10f);
		particle.fadeOut = true;
		level.AddParticle(particle);
	}

	public void ThrowOffCrystalMist(Vector2 velocity) {
		string type = "Crystal Mist";

		// Three mist puffs drift opposite the passed velocity at 10% of its speed, with a random
		// spread of up to 3 and a short 12 to 14 frame life.
		for (int i = 0; i < 3; i++) {
			ParticleModel particle = new ParticleModel(type, level, position.x, position.y);
			particle.checkCollisions = false;
			particle.velocity.x = -velocity.x*0.1f + (float)UnityEngine.Random.Range(-3f, 3f);
			particle.velocity.y = -velocity.y*0.1f + (float)UnityEngine.Random.Range(-3f, 3f);
			particle.ay = UnityEngine.Random.Range(-0.2f, 0.2f);
			particle.rotation = UnityEngine.Random.Range(0, 360);
			particle.timeToLive = UnityEngine.Random.Range(12f, 14f);
			particle.fadeOut = true;
			particle.fadeOutImmediately = true;
			particle.tint = new Color(171/255f, 240/255f, 255/255f);
			level.AddParticle(particle);
		}
	}

	public override void OnDamageChris() {
		Splat();
	}

	public override bool CanHurtChris() {
		return true;
	}

	public override void PlayAnimation(string animationName) {
	}

	/// <summary>
	/// Left empty, so outside callers cannot deactivate the spike; Splat calls base.Deactivate
	/// itself.
	/// </summary>
	public override void Deactivate() {
	}

	public override bool IsActive() {
		return true;
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}

	public override bool CanBeLightninged() {
		return false;
	}

	public override bool BlocksSpells() {
		return !dead;
	}

	private class IceSpikeView : MonsterView {
		private float frame;

		public IceSpikeView(IceSpikeModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			// Falling spikes are drawn at 0.5 scale and others at 0.8; ThrowOffChunk derives chunk
			// size from this value.
			if (monsterModel.falling) {
				spriteRenderer.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			} else {
				spriteRenderer.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			}
		}

		public override void Update() {
			// Hides the sprite while the dead model waits in Move for its sound to end.
			if (monsterModel.IsDead()) {
				spriteRenderer.enabled = false;
				return;
			}

			float frames = Time.deltaTime/Time.fixedDeltaTime;

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();


			spriteRenderer.flipX = true;
			Quaternion rotation = spriteRenderer.transform.localRotation;
			// Points the sprite along the velocity with the same angle that GetHitbox uses, so the
			// picture matches the hitbox orientation.
			double angle = -Vector2.SignedAngle((monsterModel as IceSpikeModel).velocity, new Vector2(-1,0));
			rotation.eulerAngles = new Vector3(0, 0, (float)angle);
			spriteRenderer.transform.localRotation = rotation;

			frame += frames;

			spriteRenderer.sprite = monsterModel.level.gm.spriteManager.iceCreature[26];

			showHighlights = false;
			UpdateShadingAndLighting();
		}
	}
}
