/*
 * Draws one particle on screen by keeping a sprite object in step with a ParticleModel that holds
 * the particle's motion and timing. The constructor clones the game master's particle prefab at
 * the start point and sets its sorting layer, material and rotation once. After that, each call to
 * Update copies the model's position, facing, tint, fade alpha and scale onto the clone. It then
 * picks the sprite in UpdateAnimation and, for shaded types, runs lighting with a shadow sprite
 * from GetShadowSprite. The field shadingOverride links the last two steps: Update clears it,
 * UpdateAnimation may set it, and GetShadowSprite reads it, so this call order matters.
 */
using UnityEngine;

public class ParticleView {

	/// <summary>
	/// The clone created in the constructor, not the prefab asset itself; Update moves and scales
	/// this object every call.
	/// </summary>
	public Component particlePrefab;
	public ParticleModel particleModel;
	
	/// <summary>
	/// Taken from the clone in the constructor; the tint, alpha, flip, sprite and material changes
	/// all go through this renderer.
	/// </summary>
	public SpriteRenderer spriteRenderer = null;

	/// <summary>
	/// A lookup name that GetShadowSprite uses instead of the current sprite's name. Update resets
	/// it to null before UpdateAnimation, so only the popped Sensei and Dave types set during the
	/// current call ever use it.
	/// </summary>
	private string shadingOverride;

	/// <summary>
	/// Tracks which way the sprite currently faces. It starts true, so the unflipped sprite counts
	/// as facing right. Update toggles flipX instead of setting it, which means this flag must
	/// always match the renderer's real flip state.
	/// </summary>
	private bool facingRight = true;
	
	/// <summary>
	/// Needs particleModel.level.gm to be set, because the prefab, the sprite manager and its
	/// materials all come from it.
	/// </summary>
	public ParticleView(ParticleModel particleModel, float startX, float startY) {
		this.particleModel = particleModel;
		GameMaster gm = particleModel.level.gm;
		
		// The two-argument Vector3 sets z to 0. Quaternion.identity starts the clone unrotated, so
		// any rotation comes only from the step further below.
		particlePrefab = Component.Instantiate(gm.particlePrefab, new Vector3(startX, startY), Quaternion.identity);
		spriteRenderer = particlePrefab.GetComponent<SpriteRenderer>();

		if (particleModel.inFront) {
			spriteRenderer.sortingLayerName = "Particles Front";
		}

		// This check runs after the inFront check, so a particle flagged both inFront and behind
		// ends up on "Spells Behind".
		if (particleModel.behind) {
			spriteRenderer.sortingLayerName = "Spells Behind";
		}
		
		// Only the types listed in IsShaded get the lit material. Update repeats the same IsShaded
		// test to decide whether to run shading, so the material and the lighting pass always
		// apply to the same types.
		if (IsShaded()) {
			spriteRenderer.material = gm.spriteManager.materials.lit;
		}

		// Applied once at creation as a z-axis turn in degrees, which Transform.Rotate uses.
		// Update never changes the rotation again.
		if (particleModel.rotation != 0) {
			spriteRenderer.transform.Rotate(new Vector3(0, 0, particleModel.rotation));
		}
	}

	public void Update() {
		// Uses the model's interpolated position so the sprite moves smoothly between the model's
		// own update steps.
		particlePrefab.transform.position = particleModel.GetInterpolatedUpdatePosition();

		// turn!
		bool shouldFlip = false;
		// With neither force flag set, facing follows the sign of the x velocity. An x velocity of
		// exactly 0 changes nothing, so a particle that stops keeps the last direction it faced.
		if (!particleModel.forceLeft && !particleModel.forceRight) {
			if (facingRight && particleModel.velocity.x < 0) {
				shouldFlip = true;
				facingRight = false;
			}
			if (!facingRight && particleModel.velocity.x > 0) {
				shouldFlip = true;
				facingRight = true;
			}
		} else {
            // With a force flag set, velocity is ignored. For example, a right-facing particle
            // with forceLeft flips once and then stays facing left, whatever its velocity.
            if (facingRight && particleModel.forceLeft)
            {
                shouldFlip = true;
                facingRight = false;
            }
            if (!facingRight && particleModel.forceRight)
            {
                shouldFlip = true;
                facingRight = true;
            }
		}

		// Toggles the flip instead of assigning it, so it relies on facingRight having stayed in
		// sync since the constructor.
		if (shouldFlip) {
			spriteRenderer.flipX = !spriteRenderer.flipX;
		}

		// tint!
		Color tint = spriteRenderer.color;
		// Color is a struct, so tint is a local copy. The model's tint is written to the renderer
		// only when it differs, and that includes the model's own alpha until the fade code below
		// replaces it.
		if (particleModel.tint != spriteRenderer.color) {
			tint = particleModel.tint;
			spriteRenderer.color = tint;
		}

		// Fade alpha is worked out from frame against timeToLive, and every faded value is
		// multiplied by the model's alpha. The timeToLive > 0 checks keep these divisions from
		// dividing by zero.
		float halfway = particleModel.timeToLive / 2;
		if (!particleModel.fadeOutImmediately) {
			// Holds full opacity for the first half of the life, then falls linearly. For example,
			// timeToLive 60 gives halfway 30, and frame 45 gives (30 - 15) / 30 = 0.5 times alpha,
			// reaching 0 at frame 60. Until frame passes halfway, the fadeIn or plain alpha branch
			// below is used instead.
			if (particleModel.fadeOut && particleModel.timeToLive > 0 && particleModel.frame > halfway) {
				tint.a = (halfway - (particleModel.frame - halfway)) / halfway;
				tint.a *= particleModel.alpha;
			} else if (particleModel.fadeIn && particleModel.timeToLive > 0) {
				// Rises linearly over the whole lifetime; frame 15 of 60 gives 0.25 times alpha.
				tint.a = particleModel.frame / particleModel.timeToLive;
				tint.a *= particleModel.alpha;
			} else {
				tint.a = particleModel.alpha;
			}
		} else { // fadeOutImmediately
			// Falls linearly from the first frame; frame 15 of 60 gives (60 - 15) / 60 = 0.75
			// times alpha. When fadeOut and fadeIn are both set, fadeOut takes priority.
			if (particleModel.fadeOut && particleModel.timeToLive > 0) {
				tint.a = (particleModel.timeToLive - particleModel.frame) / particleModel.timeToLive;
				tint.a *= particleModel.alpha;
			} else if (particleModel.fadeIn && particleModel.timeToLive > 0) {
				tint.a = particleModel.frame / particleModel.timeToLive;
				tint.a *= particleModel.alpha;
			} else {
				tint.a = particleModel.alpha;
			}
		}

		// Writes to the renderer only when the alpha actually changed, which avoids setting the
		// color again on every call.
		if (tint.a != spriteRenderer.color.a) {
			spriteRenderer.color = tint;
		}

		// apply scaling
		if (particleModel.scale != particlePrefab.transform.localScale.x) {
			Vector3 scale = particlePrefab.transform.localScale;
			scale.x = particleModel.scale;
			scale.y = particleModel.scale;
			particlePrefab.transform.localScale = scale;
		}

		// Clears the override from the previous call first. Otherwise a value set by
		// UpdateAnimation would carry into a call where that method is skipped.
		shadingOverride = null;
		// When gameData is null, UpdateAnimation is skipped. The renderer then keeps whatever
		// sprite it had before, which is the prefab's sprite if this has never run.
		if (particleModel.level.gm.gameData != null) {
			UpdateAnimation();
		}

		if (IsShaded()) {
			// Black is used by default. A shockedColor other than white is scaled by a fresh
			// random factor between 0 and 0.75 on every call, so the darkening changes from frame
			// to frame.
			Color darkeningColor = Color.black;
			if (particleModel.shockedColor != Color.white) {
				darkeningColor = particleModel.shockedColor * Random.Range(0.0f, 0.75f);
			}
			// GetShadowSprite is called here, after UpdateAnimation, so it looks up the sprite and
			// override chosen in this same call.
			Util.UpdateShadingAndLighting(particleModel.level, null, particlePrefab, spriteRenderer, darkeningColor, false, 0.0f, false, null, true, null, false, false,  GetShadowSprite(), null, 1.0f);
		}
	}

	/// <summary>
	/// Turns the model's type string into a sprite from the sprite manager. Timed types pick a
	/// frame from frame versus timeToLive, looping types use frame modulo a cycle length, and piece
	/// types switch to a second sprite once landed. Popped Sensei and Dave pieces also set
	/// shadingOverride. Adding a particle type means adding a branch here, and an IsShaded entry
	/// too if it should be lit.
	/// </summary>
	private void UpdateAnimation() {
		SpriteManager sm = particleModel.level.gm.spriteManager;

		// proceed directly if using an override
		if (particleModel.spriteOverride != null) {
			this.spriteRenderer.sprite = particleModel.spriteOverride;
			return;
		}

		// This default also covers any type string that matches none of the branches below, so an
		// unknown or misspelled type shows this sprite instead of failing.
		Sprite chosenSprite = sm.glasses[0];
		if (particleModel.type == "Glasses") {
			chosenSprite = sm.glasses[0];
		} else if (particleModel.type == "Popped Chris Piece") {
			// Each popped Chris piece uses a pair of entries from the character's poppedParticles
			// array, and landed switches to the second one. Pieces 4 and 5 use the pairs 7/8 and
			// 10/11, which leaves out indices 6 and 9.
			chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[0];
			if (particleModel.landed) {
				chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[1];
			}
		} else if (particleModel.type == "Popped Chris Piece2") {
			chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[2];
			if (particleModel.landed) {
				chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[3];
			}
		} else if (particleModel.type == "Popped Chris Piece3") {
			chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[4];
			if (particleModel.landed) {
				chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[5];
			}
		} else if (particleModel.type == "Popped Chris Piece4") {
			chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[7];
			if (particleModel.landed) {
				chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[8];
			}
		} else if (particleModel.type == "Popped Chris Piece5") {
			chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[10];
			if (particleModel.landed) {
				chosenSprite = particleModel.level.chris.chrisView.GetChrisSprites().poppedParticles[11];
			}
		} else if (particleModel.type == "Forming Fireball0") {
			chosenSprite = sm.fireballForming[0];
		} else if (particleModel.type == "Forming Fireball1") {
			chosenSprite = sm.fireballForming[1];
		} else if (particleModel.type == "Forming Fireball2") {
			chosenSprite = sm.fireballForming[2];
		} else if (particleModel.type == "Firespark1") {
			chosenSprite = sm.fireballSpark[0];
		} else if (particleModel.type == "Firespark2") {
			chosenSprite = sm.fireballSpark[1];
		} else if (particleModel.type == "Firespark3") {
			chosenSprite = sm.fireballSpark[2];
		} else if (particleModel.type == "Fireball Burst") {
			// Two-stage: sprite 0 for the first half of the life, sprite 1 from the midpoint on.
			if (particleModel.frame < particleModel.timeToLive / 2)  {
				chosenSprite = sm.fireballBurst[0];
			} else {
				chosenSprite = sm.fireballBurst[1];
			}
		} else if (particleModel.type == "Sonic Boom") {
			// Splits the life into quarters, and the thresholds are strict. With timeToLive 40,
			// frame 25 is above 20 and shows sprite 2, while frame exactly 10 is not above 10 and
			// still shows sprite 0.
			if (particleModel.frame > particleModel.timeToLive * 0.75f) {
				chosenSprite = sm.miscParticles[3];
			} else if (particleModel.frame > particleModel.timeToLive * 0.5f) {
				chosenSprite = sm.miscParticles[2];
			} else if (particleModel.frame > particleModel.timeToLive * 0.25f) {
				chosenSprite = sm.miscParticles[1];
			} else {
				chosenSprite = sm.miscParticles[0];
			}
		} else if (particleModel.type == "Charge Magic Fireball") {
			// Loops every 40 frames, showing each of the sprites 9 to 18 for 4 frames. The cast
			// cuts the fractional frame, so frame 87.6 becomes 87, 87 % 40 = 7, and that shows
			// sprite 10.
			if (((int)particleModel.frame) % 40 < 4) {
				chosenSprite = sm.chargeMagic[9];
			} else if (((int)particleModel.frame) % 40 < 8) {
				chosenSprite = sm.chargeMagic[10];
			} else if (((int)particleModel.frame) % 40 < 12) {
				chosenSprite = sm.chargeMagic[11];
			} else if (((int)particleModel.frame) % 40 < 16) {
				chosenSprite = sm.chargeMagic[12];
			} else if (((int)particleModel.frame) % 40 < 20) {
				chosenSprite = sm.chargeMagic[13];
			} else if (((int)particleModel.frame) % 40 < 24) {
				chosenSprite = sm.chargeMagic[14];
			} else if (((int)particleModel.frame) % 40 < 28) {
				chosenSprite = sm.chargeMagic[15];
			} else if (((int)particleModel.frame) % 40 < 32) {
				chosenSprite = sm.chargeMagic[16];
			} else if (((int)particleModel.frame) % 40 < 36) {
				chosenSprite = sm.chargeMagic[17];
			} else {
				chosenSprite = sm.chargeMagic[18];
			}
		} else if (particleModel.type == "Charge Magic Crystal") {
			// Same 40-frame, 4-frames-per-sprite loop as the fireball charge above, using sprites
			// 19 to 28.
			if (((int)particleModel.frame) % 40 < 4) {
				chosenSprite = sm.chargeMagic[19];
			} else if (((int)particleModel.frame) % 40 < 8) {
				chosenSprite = sm.chargeMagic[20];
			} else if (((int)particleModel.frame) % 40 < 12) {
				chosenSprite = sm.chargeMagic[21];
			} else if (((int)particleModel.frame) % 40 < 16) {
				chosenSprite = sm.chargeMagic[22];
			} else if (((int)particleModel.frame) % 40 < 20) {
				chosenSprite = sm.chargeMagic[23];
			} else if (((int)particleModel.frame) % 40 < 24) {
				chosenSprite = sm.chargeMagic[24];
			} else if (((int)particleModel.frame) % 40 < 28) {
				chosenSprite = sm.chargeMagic[25];
			} else if (((int)particleModel.frame) % 40 < 32) {
				chosenSprite = sm.chargeMagic[26];
			} else if (((int)particleModel.frame) % 40 < 36) {
				chosenSprite = sm.chargeMagic[27];
			} else {
				chosenSprite = sm.chargeMagic[28];
			}
		} else if (particleModel.type == "Charge Magic Thunder") {
			// Same loop again, using sprites 29 to 38; the three charge types together fill
			// indices 9 to 38 of chargeMagic.
			if (((int)particleModel.frame) % 40 < 4) {
				chosenSprite = sm.chargeMagic[29];
			} else if (((int)particleModel.frame) % 40 < 8) {
				chosenSprite = sm.chargeMagic[30];
			} else if (((int)particleModel.frame) % 40 < 12) {
				chosenSprite = sm.chargeMagic[31];
			} else if (((int)particleModel.frame) % 40 < 16) {
				chosenSprite = sm.chargeMagic[32];
			} else if (((int)particleModel.frame) % 40 < 20) {
				chosenSprite = sm.chargeMagic[33];
			} else if (((int)particleModel.frame) % 40 < 24) {
				chosenSprite = sm.chargeMagic[34];
			} else if (((int)particleModel.frame) % 40 < 28) {
				chosenSprite = sm.chargeMagic[35];
			} else if (((int)particleModel.frame) % 40 < 32) {
				chosenSprite = sm.chargeMagic[36];
			} else if (((int)particleModel.frame) % 40 < 36) {
				chosenSprite = sm.chargeMagic[37];
			} else {
				chosenSprite = sm.chargeMagic[38];
			}
		} else if (particleModel.type == "Crystal Piece1") {
			chosenSprite = sm.miscParticles[14];
		} else if (particleModel.type == "Crystal Piece2") {
			chosenSprite = sm.miscParticles[15];
		} else if (particleModel.type == "Crystal Piece3") {
			chosenSprite = sm.miscParticles[16];
		} else if (particleModel.type == "Crystal Piece4") {
			chosenSprite = sm.miscParticles[17];
		} else if (particleModel.type == "Crystal Piece5") {
			chosenSprite = sm.miscParticles[18];
		} else if (particleModel.type == "Crystal Piece6") {
			chosenSprite = sm.miscParticles[19];
		} else if (particleModel.type == "Crystal Piece7") {
			chosenSprite = sm.miscParticles[20];
		} else if (particleModel.type == "Crystal Piece8") {
			chosenSprite = sm.miscParticles[21];
		} else if (particleModel.type == "Crystal Mist") {
			chosenSprite = sm.miscParticles[22];
		} else if (particleModel.type == "Air Puff") {
			chosenSprite = sm.miscParticles[23];
		} else if (particleModel.type == "Defense Shatter") {
			// Splits the life into fifths, stepping from sprite 24 up to sprite 28 as frame passes
			// each 20 percent mark.
			if (particleModel.frame > particleModel.timeToLive * 0.8f) {
				chosenSprite = sm.miscParticles[28];
			} else if (particleModel.frame > particleModel.timeToLive * 0.6f) {
				chosenSprite = sm.miscParticles[27];
			} else if (particleModel.frame > particleModel.timeToLive * 0.4f) {
				chosenSprite = sm.miscParticles[26];
			} else if (particleModel.frame > particleModel.timeToLive * 0.2f) {
				chosenSprite = sm.miscParticles[25];
			} else {
				chosenSprite = sm.miscParticles[24];
			}
		} else if (particleModel.type == "Explosion") {
			// Splits the life into roughly sixths, stepping from sprite 29 to sprite 34. With
			// timeToLive 60, frame 45 is above 39.6 but not above 50, so it shows sprite 33.
			if (particleModel.frame > particleModel.timeToLive * 5f / 6f) {
				chosenSprite = sm.miscParticles[34];
			} else if (particleModel.frame > particleModel.timeToLive * 0.66f) {
				chosenSprite = sm.miscParticles[33];
			} else if (particleModel.frame > particleModel.timeToLive * 0.5f) {
				chosenSprite = sm.miscParticles[32];
			} else if (particleModel.frame > particleModel.timeToLive * 0.33f) {
				chosenSprite = sm.miscParticles[31];
			} else if (particleModel.frame > particleModel.timeToLive * 0.166f) {
				chosenSprite = sm.miscParticles[30];
			} else {
				chosenSprite = sm.miscParticles[29];
			}
		} else if (particleModel.type == "Smoke") {
			// Reuses the explosion's last two sprites, 33 in the first half of the life and 34
			// after.
			if (particleModel.frame > particleModel.timeToLive * 0.5f) {
				chosenSprite = sm.miscParticles[34];
			} else {
				chosenSprite = sm.miscParticles[33];
			}
		} else if (particleModel.type == "Forming Thunder1") {
			chosenSprite = sm.miscParticles[35];
		} else if (particleModel.type == "Forming Thunder2") {
			chosenSprite = sm.miscParticles[36];
		} else if (particleModel.type == "Thunder Impact") {
			// Two-stage like the fireball burst: sprite 37 before the midpoint and 38 from it on.
			if (particleModel.frame < particleModel.timeToLive / 2) {
				chosenSprite = sm.miscParticles[37];
			} else {
				chosenSprite = sm.miscParticles[38];
			}
		} else if (particleModel.type == "Thunder Particle1") {
			chosenSprite = sm.miscParticles[39];
		} else if (particleModel.type == "Thunder Particle2") {
			chosenSprite = sm.miscParticles[40];
		} else if (particleModel.type == "Thunder Particle3") {
			chosenSprite = sm.miscParticles[41];
		} else if (particleModel.type == "Thunder Particle4") {
			chosenSprite = sm.miscParticles[42];
		} else if (particleModel.type == "Charged Magic Fireball") {
			// A 16-frame back-and-forth loop through sprites 0, 1, 2, 1, four frames each. For
			// example frame 13 gives 13 % 16 = 13, which shows sprite 1 again.
			int frame = ((int)particleModel.frame) % 16;
			if (frame < 4) {
				chosenSprite = sm.chargeMagic[0];
			} else if (frame < 8) {
				chosenSprite = sm.chargeMagic[1];
			} else if (frame < 12) {
				chosenSprite = sm.chargeMagic[2];
			} else {
				chosenSprite = sm.chargeMagic[1];
			}
		} else if (particleModel.type == "Charged Magic Crystal") {
			// Same back-and-forth loop using sprites 3, 4, 5, 4.
			int frame = ((int)particleModel.frame) % 16;
			if (frame < 4) {
				chosenSprite = sm.chargeMagic[3];
			} else if (frame < 8) {
				chosenSprite = sm.chargeMagic[4];
			} else if (frame < 12) {
				chosenSprite = sm.chargeMagic[5];
			} else {
				chosenSprite = sm.chargeMagic[4];
			}
		} else if (particleModel.type == "Charged Magic Thunder") {
			// Same back-and-forth loop using sprites 6, 7, 8, 7.
			int frame = ((int)particleModel.frame) % 16;
			if (frame < 4) {
				chosenSprite = sm.chargeMagic[6];
			} else if (frame < 8) {
				chosenSprite = sm.chargeMagic[7];
			} else if (frame < 12) {
				chosenSprite = sm.chargeMagic[8];
			} else {
				chosenSprite = sm.chargeMagic[7];
			}
		} else if (particleModel.type == "Sonic Burst") {
			// Quarters of the life mapped to sprites 43 to 46, with the same strict thresholds as
			// the sonic boom.
			if (particleModel.frame > particleModel.timeToLive * 0.75f) {
				chosenSprite = sm.miscParticles[46];
			} else if (particleModel.frame > particleModel.timeToLive * 0.5f) {
				chosenSprite = sm.miscParticles[45];
			} else if (particleModel.frame > particleModel.timeToLive * 0.25f) {
				chosenSprite = sm.miscParticles[44];
			} else {
				chosenSprite = sm.miscParticles[43];
			}
		} else if (particleModel.type == "Dust") {
			// Fifths of the life mapped to sprites 4 to 8.
			if (particleModel.frame > particleModel.timeToLive * 0.8f) {
				chosenSprite = sm.miscParticles[8];
			} else if (particleModel.frame > particleModel.timeToLive * 0.6f) {
				chosenSprite = sm.miscParticles[7];
			} else if (particleModel.frame > particleModel.timeToLive * 0.4f) {
				chosenSprite = sm.miscParticles[6];
			} else if (particleModel.frame > particleModel.timeToLive * 0.2f) {
				chosenSprite = sm.miscParticles[5];
			} else {
				chosenSprite = sm.miscParticles[4];
			}
		} else if (particleModel.type == "Skull Pillar Piece1") {
			chosenSprite = sm.miscParticles[9];
		} else if (particleModel.type == "Skull Pillar Piece2") {
			chosenSprite = sm.miscParticles[10];
		} else if (particleModel.type == "Skull Pillar Piece3") {
			chosenSprite = sm.miscParticles[11];
		} else if (particleModel.type == "Skull Pillar Piece4") {
			chosenSprite = sm.miscParticles[12];
		} else if (particleModel.type == "Whitespark1") {
			chosenSprite = sm.miscParticles[47];
		} else if (particleModel.type == "Whitespark2") {
			chosenSprite = sm.miscParticles[48];
		} else if (particleModel.type == "Whitespark3") {
			chosenSprite = sm.miscParticles[49];
		} else if (particleModel.type == "Transformation Poof1") {
			chosenSprite = sm.miscParticles[50];
		} else if (particleModel.type == "Transformation Poof2") {
			chosenSprite = sm.miscParticles[51];
		} else if (particleModel.type == "Transformation Poof3") {
			chosenSprite = sm.miscParticles[52];
		} else if (particleModel.type == "Transformation Poof4") {
			chosenSprite = sm.miscParticles[53];
		} else if (particleModel.type == "Transformation Poof5") {
			chosenSprite = sm.miscParticles[54];
		} else if (particleModel.type == "Transformation Glow Chris") {
			chosenSprite = sm.miscParticles[55];
		} else if (particleModel.type == "Transformation Glow Candelabra") {
			chosenSprite = sm.miscParticles[56];
		} else if (particleModel.type == "Cigar Puff") {
			// Eighths of the life mapped to cigarSmoke sprites 0 to 7, one step every 12.5
			// percent.
			if (particleModel.frame > particleModel.timeToLive * 0.875f) {
				chosenSprite = sm.cigarSmoke[7];
			} else if (particleModel.frame > particleModel.timeToLive * 0.75f) {
				chosenSprite = sm.cigarSmoke[6];
			} else if (particleModel.frame > particleModel.timeToLive * 0.625f) {
				chosenSprite = sm.cigarSmoke[5];
			} else if (particleModel.frame > particleModel.timeToLive * 0.5f) {
				chosenSprite = sm.cigarSmoke[4];
			} else if (particleModel.frame > particleModel.timeToLive * 0.375f) {
				chosenSprite = sm.cigarSmoke[3];
			} else if (particleModel.frame > particleModel.timeToLive * 0.25f) {
				chosenSprite = sm.cigarSmoke[2];
			} else if (particleModel.frame > particleModel.timeToLive * 0.125f) {
				chosenSprite = sm.cigarSmoke[1];
			} else {
				chosenSprite = sm.cigarSmoke[0];
			}
		} else if (particleModel.type == "Sparkle") {
			// Fifths of the life mapped to sparkle sprites 0 to 4.
			if (particleModel.frame > particleModel.timeToLive * 0.8f) {
				chosenSprite = sm.sparkle[4];
			} else if (particleModel.frame > particleModel.timeToLive * 0.6f) {
				chosenSprite = sm.sparkle[3];
			} else if (particleModel.frame > particleModel.timeToLive * 0.4f) {
				chosenSprite = sm.sparkle[2];
			} else if (particleModel.frame > particleModel.timeToLive * 0.2f) {
				chosenSprite = sm.sparkle[1];
			} else {
				chosenSprite = sm.sparkle[0];
			}
		} else if (particleModel.type == "Popped Red Balloon Piece") {
			// Each popped red balloon piece pairs a flying sprite with a landed sprite: 11/12,
			// 13/14 and 15/16.
			chosenSprite = sm.redBalloon[11];
			if (particleModel.landed) {
				chosenSprite = sm.redBalloon[12];
			}
		} else if (particleModel.type == "Popped Red Balloon Piece2") {
			chosenSprite = sm.redBalloon[13];
			if (particleModel.landed) {
				chosenSprite = sm.redBalloon[14];
			}
		} else if (particleModel.type == "Popped Red Balloon Piece3") {
			chosenSprite = sm.redBalloon[15];
			if (particleModel.landed) {
				chosenSprite = sm.redBalloon[16];
			}
		} else if (particleModel.type == "Popped Sensei Piece") {
			// Shadows for Sensei pieces are looked up under the red balloon piece names instead of
			// the sprite's own name, and the landed sprite also switches to a different override
			// name.
			chosenSprite = sm.miscParticles[65];
			shadingOverride = "RedBalloonPoppedPiece1";
			if (particleModel.landed) {
				chosenSprite = sm.miscParticles[66];
				shadingOverride = "RedBalloonPoppedPiece2";
			}
		} else if (particleModel.type == "Popped Sensei Piece2") {
			chosenSprite = sm.miscParticles[67];
			shadingOverride = "RedBalloonPoppedPiece3";
			if (particleModel.landed) {
				chosenSprite = sm.miscParticles[68];
				shadingOverride = "RedBalloonPoppedPiece4";
			}
		} else if (particleModel.type == "Popped Sensei Piece3") {
			chosenSprite = sm.miscParticles[69];
			shadingOverride = "RedBalloonPoppedPiece5";
			if (particleModel.landed) {
				chosenSprite = sm.miscParticles[70];
				shadingOverride = "RedBalloonPoppedPiece6";
			}
		} else if (particleModel.type == "Sensei Hat") {
			// No shading override here, so the hat's shadow is looked up under the name of
			// whichever sprite is showing.
			chosenSprite = sm.miscParticles[63];
			if (particleModel.landed) {
				chosenSprite = sm.miscParticles[64];
			}
		} else if (particleModel.type == "Fist Wave") {
			// Two-stage: sprite 57 before the midpoint of the life and 58 after.
			if (particleModel.frame < particleModel.timeToLive / 2) {
				chosenSprite = sm.miscParticles[57];
			} else {
				chosenSprite = sm.miscParticles[58];
			}
		} else if (particleModel.type == "Flip Attack Wave") {
			// Quarters of the life mapped to sprites 59 to 62.
			if (particleModel.frame > particleModel.timeToLive * 0.75f) {
				chosenSprite = sm.miscParticles[62];
			} else if (particleModel.frame > particleModel.timeToLive * 0.5f) {
				chosenSprite = sm.miscParticles[61];
			} else if (particleModel.frame > particleModel.timeToLive * 0.25f) {
				chosenSprite = sm.miscParticles[60];
			} else {
				chosenSprite = sm.miscParticles[59];
			}
		} else if (particleModel.type == "Blood Splash1") {
			chosenSprite = sm.miscParticles[71];
		} else if (particleModel.type == "Blood Splash2") {
			chosenSprite = sm.miscParticles[72];
		} else if (particleModel.type == "Blood Splash3") {
			chosenSprite = sm.miscParticles[73];
		} else if (particleModel.type == "Blood Splash Drop1") {
			chosenSprite = sm.miscParticles[74];
		} else if (particleModel.type == "Blood Splash Drop2") {
			chosenSprite = sm.miscParticles[75];
		} else if (particleModel.type == "Blood Splash Drop3") {
			chosenSprite = sm.miscParticles[76];
		} else if (particleModel.type == "Blood Splash Drop4") {
			chosenSprite = sm.miscParticles[77];
		} else if (particleModel.type == "Blood Splash Drop5") {
			chosenSprite = sm.miscParticles[78];
		} else if (particleModel.type == "Candelabra Fire") {
			// Quarters of the life mapped to candelabra sprites 4 to 7.
			if (particleModel.frame > particleModel.timeToLive * 0.75f) {
				chosenSprite = sm.candelabra[7];
			} else if (particleModel.frame > particleModel.timeToLive * 0.5f) {
				chosenSprite = sm.candelabra[6];
			} else if (particleModel.frame > particleModel.timeToLive * 0.25f) {
				chosenSprite = sm.candelabra[5];
			} else {
				chosenSprite = sm.candelabra[4];
			}
		} else if (particleModel.type == "LaserBolt Splat") {
			// Runs in the opposite order to the other two-stage types: sprite 51 for the first
			// half and sprite 50 after it.
			if (particleModel.frame > particleModel.timeToLive * 0.5f) {
				chosenSprite = sm.penguin[50];
			} else {
				chosenSprite = sm.penguin[51];
			}
		} else if (particleModel.type == "Slimeball Splat") {
			chosenSprite = sm.slime[23];
		} else if (particleModel.type == "Slimeball Piece1") {
			chosenSprite = sm.slime[24];
		} else if (particleModel.type == "Slimeball Piece2") {
			chosenSprite = sm.slime[25];
		} else if (particleModel.type == "Smog Puff") {
			// Loops every 16 frames through four sprites, 10, 11, 12 and 13, one after another
			// with no back-and-forth.
			int frame = ((int)particleModel.frame) % 16;
			if (frame < 4) {
				chosenSprite = sm.smogMonster[10];
			} else if (frame < 8) {
				chosenSprite = sm.smogMonster[11];
			} else if (frame < 12) {
				chosenSprite = sm.smogMonster[12];
			} else {
				chosenSprite = sm.smogMonster[13];
			}
		} else if (particleModel.type == "Snowman Piece1") {
			chosenSprite = sm.miscParticles[84];
		} else if (particleModel.type == "Snowman Piece2") {
			chosenSprite = sm.miscParticles[85];
		} else if (particleModel.type == "Snowman Piece3") {
			chosenSprite = sm.miscParticles[86];
		} else if (particleModel.type == "Snowman Piece4") {
			chosenSprite = sm.miscParticles[87];
		} else if (particleModel.type == "Snowman Piece5") {
			chosenSprite = sm.miscParticles[88];
		} else if (particleModel.type == "Snowball Piece1") {
			chosenSprite = sm.miscParticles[79];
		} else if (particleModel.type == "Snowball Piece2") {
			chosenSprite = sm.miscParticles[80];
		} else if (particleModel.type == "Snowball Piece3") {
			chosenSprite = sm.miscParticles[81];
		} else if (particleModel.type == "Snowball Piece4") {
			chosenSprite = sm.miscParticles[82];
		} else if (particleModel.type == "Snowball Piece5") {
			chosenSprite = sm.miscParticles[83];
		} else if (particleModel.type == "Ice Creature Glow") {
			chosenSprite = sm.miscParticles[89];
		} else if (particleModel.type == "Ice Creature Chunk1") {
			chosenSprite = sm.miscParticles[90];
		} else if (particleModel.type == "Ice Creature Chunk2") {
			chosenSprite = sm.miscParticles[91];
		} else if (particleModel.type == "Ice Creature Chunk3") {
			chosenSprite = sm.miscParticles[92];
		} else if (particleModel.type == "Ice Creature Chunk4") {
			chosenSprite = sm.miscParticles[93];
		} else if (particleModel.type == "Ice Creature Chunk5") {
			chosenSprite = sm.miscParticles[94];
		} else if (particleModel.type == "Ice Creature Chunk6") {
			chosenSprite = sm.miscParticles[95];
		} else if (particleModel.type == "Ice Creature Chunk7") {
			chosenSprite = sm.miscParticles[96];
		} else if (particleModel.type == "Ice Spike Chunk1") {
			chosenSprite = sm.miscParticles[97];
		} else if (particleModel.type == "Ice Spike Chunk2") {
			chosenSprite = sm.miscParticles[98];
		} else if (particleModel.type == "Ice Spike Chunk3") {
			chosenSprite = sm.miscParticles[99];
		} else if (particleModel.type == "Ice Spike Chunk4") {
			chosenSprite = sm.miscParticles[100];
		} else if (particleModel.type == "Ice Spike Chunk5") {
			chosenSprite = sm.miscParticles[101];
		} else if (particleModel.type == "Ice Spike Chunk6") {
			chosenSprite = sm.miscParticles[102];
		} else if (particleModel.type == "Ice Spike Chunk7") {
			chosenSprite = sm.miscParticles[103];
		} else if (particleModel.type == "Ice Spike Chunk8") {
			chosenSprite = sm.miscParticles[104];
		} else if (particleModel.type == "Ice Spike Chunk9") {
			chosenSprite = sm.miscParticles[105];
		} else if (particleModel.type == "Ice Spike Chunk10") {
			chosenSprite = sm.miscParticles[123];
		} else if (particleModel.type == "Bubble1") {
			chosenSprite = sm.miscParticles[106];
		} else if (particleModel.type == "Bubble2") {
			chosenSprite = sm.miscParticles[107];
		} else if (particleModel.type == "Bubble3") {
			chosenSprite = sm.miscParticles[108];
		} else if (particleModel.type == "Impact") {
			chosenSprite = sm.impact[4];
		} else if (particleModel.type == "Sand") {
			chosenSprite = sm.miscParticles[109];
		} else if (particleModel.type == "Vomit1") {
			chosenSprite = sm.mummy[12];
		} else if (particleModel.type == "Vomit2") {
			chosenSprite = sm.mummy[13];
		} else if (particleModel.type == "Vomit3") {
			chosenSprite = sm.mummy[14];
		} else if (particleModel.type == "Wall Particle1") {
			chosenSprite = sm.miscParticles[110];
		} else if (particleModel.type == "Wall Particle2") {
			chosenSprite = sm.miscParticles[111];
		} else if (particleModel.type == "Wall Particle3") {
			chosenSprite = sm.miscParticles[112];
		} else if (particleModel.type == "Wall Particle4") {
			chosenSprite = sm.miscParticles[113];
		} else if (particleModel.type == "Wall Particle5") {
			chosenSprite = sm.miscParticles[114];
		} else if (particleModel.type == "Wall Particle6") {
			chosenSprite = sm.miscParticles[115];
		} else if (particleModel.type == "Popped Dave Piece") {
			// Dave pieces reuse the red balloon shading names one to three and have no landed
			// variant.
			chosenSprite = sm.miscParticles[117];
			shadingOverride = "RedBalloonPoppedPiece1";
		} else if (particleModel.type == "Popped Dave Piece2") {
			chosenSprite = sm.miscParticles[118];
			shadingOverride = "RedBalloonPoppedPiece2";
		} else if (particleModel.type == "Popped Dave Piece3") {
			chosenSprite = sm.miscParticles[119];
			shadingOverride = "RedBalloonPoppedPiece3";
		} else if (particleModel.type == "Dave Helmet") {
			chosenSprite = sm.miscParticles[116];
		} else if (particleModel.type == "Gumball") {
			chosenSprite = sm.miscParticles[120];
		} else if (particleModel.type == "Peppermint") {
			chosenSprite = sm.miscParticles[122];
		} else if (particleModel.type == "Lifesaver") {
			chosenSprite = sm.miscParticles[121];
		} else if (particleModel.type == "Exclamation Point") {
			chosenSprite = sm.miscParticles[124];
		} else if (particleModel.type == "Collected1") {
			chosenSprite = sm.miscParticles[125];
		} else if (particleModel.type == "Collected2") {
			chosenSprite = sm.miscParticles[126];
		} else if (particleModel.type == "Crumb1") {
			chosenSprite = sm.miscParticles[127];
		} else if (particleModel.type == "Crumb2") {
			chosenSprite = sm.miscParticles[128];
		} else if (particleModel.type == "Crumb3") {
			chosenSprite = sm.miscParticles[129];
		} else if (particleModel.type == "Crumb4") {
			chosenSprite = sm.miscParticles[130];
		} else if (particleModel.type == "CookieFlash") {
			chosenSprite = sm.miscParticles[131];
		} else if (particleModel.type == "Grass") {
			chosenSprite = sm.miscParticles[13];
		} else if (particleModel.type == "SpellAura2") {
			chosenSprite = sm.spellFormation[0];
		} else if (particleModel.type == "SpellAura3") {
			chosenSprite = sm.spellFormation[1];
		} else if (particleModel.type == "SpellAura4") {
			chosenSprite = sm.spellFormation[2];
		} else if (particleModel.type == "SpellAura5") {
			chosenSprite = sm.spellFormation[3];
		} else if (particleModel.type == "FireballAura1") {
			chosenSprite = sm.spellFormation[4];
		} else if (particleModel.type == "FireballAura2") {
			chosenSprite = sm.spellFormation[5];
		} else if (particleModel.type == "FireballAura3") {
			chosenSprite = sm.spellFormation[6];
		} else if (particleModel.type == "FireballAura4") {
			chosenSprite = sm.spellFormation[7];
		} else if (particleModel.type == "FireballAura5") {
			chosenSprite = sm.spellFormation[8];
		}

		// The only place the chosen sprite is assigned; GetShadowSprite later reads its name.
		this.spriteRenderer.sprite = chosenSprite;
	}
	
	/// <summary>
	/// Returns the shading sprite whose name matches the current sprite, or shadingOverride if one
	/// is set. It returns null when the dictionary has no entry for that name. It reads
	/// spriteRenderer.sprite, so it depends on the sprite already set for this call.
	/// </summary>
	public Sprite GetShadowSprite() {
		string spriteName = spriteRenderer.sprite.name;
		if (shadingOverride != null) {
			spriteName = shadingOverride;
		}
		
		// ContainsKey is checked before the indexer, so a missing name returns null instead of
		// throwing.
		if (!particleModel.level.gm.spriteManager.particleShadingSpritesByName.ContainsKey(spriteName)) {
			return null;
		}
		
		return particleModel.level.gm.spriteManager.particleShadingSpritesByName[spriteName];
	}

	/// <summary>
	/// Lists the types that get the lit material in the constructor and the shading pass in Update.
	/// The list is matched by exact string against the same type names as UpdateAnimation, so
	/// renaming a type means changing both places.
	/// </summary>
	private bool IsShaded() {
		return (particleModel.type == "Popped Chris Piece" || particleModel.type == "Popped Chris Piece2" || particleModel.type == "Popped Chris Piece3" || particleModel.type == "Popped Chris Piece4" || particleModel.type == "Popped Chris Piece5" || particleModel.type == "Skull Pillar Piece1" || particleModel.type == "Skull Pillar Piece2" || particleModel.type == "Skull Pillar Piece3" || particleModel.type == "Skull Pillar Piece4" || particleModel.type == "Popped Red Balloon Piece" || particleModel.type == "Popped Red Balloon Piece2" || particleModel.type == "Popped Red Balloon Piece3" || particleModel.type == "Fist Wave" || particleModel.type == "Popped Sensei Piece" || particleModel.type == "Popped Sensei Piece2" || particleModel.type == "Popped Sensei Piece3" || particleModel.type == "Sensei Hat" || particleModel.type == "Slimeball Splat" || particleModel.type == "Slimeball Piece1" || particleModel.type == "Slimeball Piece2" || particleModel.type == "Smog Puff" || particleModel.type == "Snowman Piece1" || particleModel.type == "Snowman Piece2" || particleModel.type == "Snowman Piece3" || particleModel.type == "Snowman Piece4" || particleModel.type == "Snowman Piece5" || particleModel.type == "Snowball Piece1" || particleModel.type == "Snowball Piece2" || particleModel.type == "Snowball Piece3" || particleModel.type == "Snowball Piece4" || particleModel.type == "Snowball Piece5" || particleModel.type == "Ice Creature Chunk1" || particleModel.type == "Ice Creature Chunk2" || particleModel.type == "Ice Creature Chunk3" || particleModel.type == "Ice Creature Chunk4" || particleModel.type == "Ice Creature Chunk5" || particleModel.type == "Ice Creature Chunk6" || particleModel.type == "Ice Creature Chunk7" || particleModel.type == "Ice Spike Chunk1" || particleModel.type == "Ice Spike Chunk2" || particleModel.type == "Ice Spike Chunk3" || particleModel.type == "Ice Spike Chunk4" || particleModel.type == "Ice Spike Chunk5" || particleModel.type == "Ice Spike Chunk6" || particleModel.type == "Ice Spike Chunk7" || particleModel.type == "Ice Spike Chunk8" || particleModel.type == "Ice Spike Chunk9" || particleModel.type == "Ice Spike Chunk10" || particleModel.type == "Vomit1" || particleModel.type == "Vomit2" || particleModel.type == "Vomit3" || particleModel.type == "Popped Dave Piece" || particleModel.type == "Popped Dave Piece2" || particleModel.type == "Popped Dave Piece3" || particleModel.type == "Dave Helmet" || particleModel.type == "Gumball" || particleModel.type == "Lifesaver" || particleModel.type == "Peppermint" || particleModel.type == "Crumb1" || particleModel.type == "Crumb2" || particleModel.type == "Crumb3" || particleModel.type == "Crumb4" || particleModel.type == "Grass");
	}
}
