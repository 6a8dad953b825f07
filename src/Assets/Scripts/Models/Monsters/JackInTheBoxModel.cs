/*
 * A monster fixed in place in a box that opens and closes on a 180-frame loop of the level's
 * global frame. For frames 0 to 60 of each loop its head is out, and while it is out it can hurt
 * Chris and blocks spells; for the rest of the loop it is closed. Move sets poppedOut and plays
 * the open, close and music sounds, using a louder setting when the strict camera test passes than
 * when only the looser one does. The nested view draws the box and a separate head object, picking
 * sprites from the same frame count and rotating them to the orientation. PopUp, Reset, Deactivate
 * and the music step cast view to the nested view, so they need the view that Draw creates.
 */
using System;
using UnityEngine;

public class JackInTheBoxModel : MonsterModel {
	/// <summary>
	/// Width runs across the opening direction and height along it; GetHitbox swaps the two for
	/// LEFT and RIGHT boxes.
	/// </summary>
	public const float JACK_WIDTH = 0.9f;
	public const float JACK_HEIGHT = 1.8f;

	// The direction the box opens towards
	public Orientations orientation;

	// Whether the head is currently out of the box
	public bool poppedOut;

	// Whether the box is drawn behind the tiles
	public bool hideTop;

	// Constructor class
	public JackInTheBoxModel(LevelModel level, float startX, float startY, Orientations orientation, bool hideTop) : base(level, startX, startY) {
		base.dead = false;
		base.type = "jack_in_the_box";
		base.shadowScale = 0;
		this.orientation = orientation;
		this.hideTop = hideTop;
	}

	public override void Damage(Pow pow) {
	}

	public override void Draw()  {
		this.view = new JackInTheBoxModel.JackInTheBoxView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox() {
		Rect rect;
		
		// The hitbox starts half a tile out from the box centre and extends JACK_HEIGHT in the
		// opening direction. For example, UP at (5, 3) with a tile height of 1 gives x from 4.55
		// to 5.45 and y from 3.5 to 5.3. NONE takes the last branch, the same as RIGHT.
		if (orientation == Orientations.UP) {
			rect = new Rect(base.position.x - 0.45f, base.position.y + level.tiles.tileHeight / 2, JACK_WIDTH, JACK_HEIGHT);
		} else if (orientation == Orientations.DOWN) {
			rect = new Rect(base.position.x - 0.45f, base.position.y - level.tiles.tileHeight / 2 - JACK_HEIGHT, JACK_WIDTH, JACK_HEIGHT);
		} else if (orientation == Orientations.LEFT) {
			rect = new Rect(base.position.x - level.tiles.tileHeight / 2 - JACK_HEIGHT, base.position.y - 0.45f, JACK_HEIGHT, JACK_WIDTH);
		} else {
			rect = new Rect(base.position.x + level.tiles.tileWidth / 2, base.position.y - 0.45f, JACK_HEIGHT, JACK_WIDTH);
		}
		
		return rect;
	}

	public override void Move(bool blockControls) {
		// The cast truncates globalFrame before the modulo, so frame lies in 0 to 179.
		int frame = (int) level.globalFrame % 180;

		// Testing the flag as well as the frame means PopUp and Reset each run once per
		// transition, so their sounds are not repeated every tick. At frame 60 the head is still
		// out, and it closes on the first tick past 60.
		if (!poppedOut && frame <= 60) {
			this.PopUp();
		}
		else if (poppedOut && frame > 60) {
			this.Reset();
		}
		// The music cue fires only on the tick where the truncated frame equals 60, which is the
		// last frame of the open phase.
		if (frame == 60) {
			if (level.IsInCameraStrict(this, 0.000f, 0.000f, 0.000f, 0.000f)) {
				SoundManager.PlaySound(level.gm.soundManager.jackInTheBoxMusicSound, ((JackInTheBoxView) view).audioSource2, 0.8f, 1.0f, 0.95f, 1.05f, true, this.position);
			}
			else if (level.IsInCamera(this, 0.000f)) {
				SoundManager.PlaySound(level.gm.soundManager.jackInTheBoxMusicSound, ((JackInTheBoxView) view).audioSource2, 0.4f, 0.5f, 0.95f, 1.05f, true, this.position);
			}
		}
	}

	/// <summary>
	/// CanHurtChris and BlocksSpells both return this flag, so setting it here is what makes the
	/// box dangerous.
	/// </summary>
	public void PopUp() {
		this.poppedOut = true;
		if (level.IsInCameraStrict(this, 0.000f, 0.000f, 0.000f, 0.000f)) {
			SoundManager.PlaySound(level.gm.soundManager.jackInTheBoxOpenSound, ((JackInTheBoxView) view).audioSource, 0.5f, 0.6f, 0.95f, 1.05f, true, this.position);
		} else if (level.IsInCamera(this, 0.000f)) {
			SoundManager.PlaySound(level.gm.soundManager.jackInTheBoxOpenSound, ((JackInTheBoxView) view).audioSource, 0.2f, 0.3f, 0.95f, 1.05f, true, this.position);
		}
	}

	/// <summary>
	/// Clearing the flag makes the box harmless again and hides the head in the view.
	/// </summary>
	public void Reset() {
		this.poppedOut = false;
		if (level.IsInCameraStrict(this, 0.000f, 0.000f, 0.000f, 0.000f)) {
			SoundManager.PlaySound(level.gm.soundManager.jackInTheBoxCloseSound, ((JackInTheBoxView) view).audioSource, 0.5f, 0.6f, 0.95f, 1.05f, true, this.position);
		} else if (level.IsInCamera(this, 0.000f)) {
			SoundManager.PlaySound(level.gm.soundManager.jackInTheBoxCloseSound, ((JackInTheBoxView) view).audioSource, 0.2f, 0.3f, 0.95f, 1.05f, true, this.position);
		}
	}

	public override void OnDamageChris() {
	}

	public override void PlayAnimation(string animationName) {
	}

	// Deactivate() is called when the monster is considered too far offscreen to ever be visible again and should never be active again
	public override void Deactivate() {
		((JackInTheBoxView) view).audioSource.Stop();
		((JackInTheBoxView) view).audioSource2.Stop();
		// Both audio sources are stopped first, so sounds from PopUp, Reset or the music do not
		// keep playing once the monster is deactivated.
		base.Deactivate();  
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}
	
	public override bool CanBeLightninged() {
		return false;
	}

	public override bool CanHurtChris() {
		return poppedOut;
	}

	public override bool BlocksSpells() {
		return poppedOut;
	}

	// View class
	private class JackInTheBoxView : MonsterView {

		/// <summary>
		/// A typed reference to the model, so the view can read poppedOut, orientation and hideTop
		/// without casting.
		/// </summary>
		private JackInTheBoxModel jackInTheBoxModel;

		/// <summary>
		/// The head is a second object created by this view. Its position, scale and rotation are
		/// copied from the box on every Update, and Undraw destroys it.
		/// </summary>
		private Component headPrefab;
		private SpriteRenderer headRenderer;
		
		// Constructor class
		public JackInTheBoxView(JackInTheBoxModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			jackInTheBoxModel = monsterModel;
			// hideTop moves the box 20 places lower in sort order. If an obstacle lies one unit
			// above the box, the box also gets a wipe material cut at 0.37.
			if (jackInTheBoxModel.hideTop) {
				spriteRenderer.sortingOrder -= 20;
				
				if (monsterModel.level.tiles.getObstacle(monsterModel.position.x, monsterModel.position.y + 1, false, true, false)) {
					spriteRenderer.material = monsterModel.level.gm.spriteManager.materials.litWipeUp;
					spriteRenderer.material.SetFloat("_WipeY", 0.37f);
				}
			}

			// Head creates
			headPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			headRenderer = headPrefab.GetComponent<SpriteRenderer>();
			headRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			// The head takes the box's order and the box moves one above it, so the box draws over
			// the head. For example, an order of 10 gives the head 10 and the box 11.
			int startLayer = spriteRenderer.sortingOrder;
			headRenderer.sortingOrder = startLayer;
			spriteRenderer.sortingOrder = startLayer + 1;

			MonsterView.maxMonsterId++;
		}
		
		// Update() is called at a consistent, yet variable rate calculated to maintain realtime animations
		public override void Update() {
			Vector2 interpolatedPosition = base.monsterModel.GetInterpolatedUpdatePosition();

			interpolatedPosition.x -= 0.03f;

			base.monsterPrefab.transform.position = interpolatedPosition;

			Vector2 scale = base.monsterPrefab.transform.localScale;
			// Scale is forced to 1.1 on every update, and the head copies it just below.
			scale.x = 1.1f;
			scale.y = 1.10f;
			base.monsterPrefab.transform.localScale = scale;
			
			headPrefab.transform.position = base.monsterPrefab.transform.position;
			headPrefab.transform.localScale = monsterPrefab.transform.localScale;
			headRenderer.flipX = spriteRenderer.flipX;
			string wipeAnimation = null;

			// An UP box draws its opened art in the box sprite itself (sprites 8 to 14), so the
			// separate head is shown only for the other orientations.
			if (jackInTheBoxModel.poppedOut && jackInTheBoxModel.orientation != Orientations.UP) {
				headRenderer.enabled = true;
			} else {
				headRenderer.enabled = false;
			}
			
			// The closed sprite is set on every update and is replaced below only while the head
			// is out.
			spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[0];
			
			if (jackInTheBoxModel.poppedOut) {
				// This is the same loop count Move uses, so this block only sees frames 0 to 60.
				int frame = (int) monsterModel.level.globalFrame % 180;

				// Update the head sprite
				if (frame < 4) {
					headRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[1];
				} else if (frame < 8) {
					headRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[2];
				} else if (frame > 56) {
					headRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[7];
				} else if (frame > 52) {
					headRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[6];
				} else if (frame % 20 < 5) {
					headRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[3];
				} else if (frame % 20 < 10) {
					headRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[4];
				} else if (frame % 20 < 15) {
					headRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[5];
				} else {
					headRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[4];
				}

				// The rotation is read from the box renderer but is applied only to the head, at
				// the end of this block.
				Quaternion tempQuaternion = spriteRenderer.transform.localRotation;
				
				// Rotate and change box sprite depending on the box facing
				if (jackInTheBoxModel.orientation == Orientations.UP) {
					tempQuaternion.eulerAngles = new Vector3(0, 0, 0);
					if (frame < 4) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[8];
					} else if (frame < 8) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[9];
					} else if (frame > 56) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[14];
					} else if (frame > 52) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[13];
					} else if (frame % 20 < 5) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[10];
					} else if (frame % 20 < 10) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[11];
					} else if (frame % 20 < 15) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[12];
					} else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[11];
					}
				} else if (jackInTheBoxModel.orientation == Orientations.DOWN){
					// Non-UP boxes use four sprites each, holding one open sprite through the
					// middle frames. In the last frames they also name a wipe animation that is
					// passed to the shading calls.
					if (frame < 4) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[23];
					} else if (frame < 8) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[24];
					} else if (frame > 56) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[26];
						wipeAnimation = "JackInTheBoxOpenBottom1";
					} else if (frame > 52) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[25];
					} else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[24];
					}
					tempQuaternion.eulerAngles = new Vector3(0, 0, 180);

					// The offset is applied after the head has copied the box position, so it is
					// relative to the box on every update.
					Vector2 tempPos = headPrefab.transform.position;
					tempPos.y -= 0.1f;
					headPrefab.transform.position = tempPos;
				} else if (jackInTheBoxModel.orientation == Orientations.LEFT){
					if (frame < 4) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[15];
					} else if (frame < 8) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[16];
					} else if (frame > 56) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[18];
						wipeAnimation = "JackInTheBoxOpenLeft1";
					} else if (frame > 52) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[17];
					} else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[16];
					}
					tempQuaternion.eulerAngles = new Vector3(0, 0, 90);

					Vector2 tempPos = headPrefab.transform.position;
					tempPos.x -= 0.08f;
					headPrefab.transform.position = tempPos;
				} else {
					if (frame < 4) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[19];
					} else if (frame < 8) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[20];
					} else if (frame > 56) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[22];
						wipeAnimation = "JackInTheBoxOpenRight1";
					} else if (frame > 52) {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[21];
					} else {
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.jackInTheBox[20];
					}
					tempQuaternion.eulerAngles = new Vector3(0, 0, 270);

					Vector2 tempPos = headPrefab.transform.position;
					tempPos.x += 0.16f;
					headPrefab.transform.position = tempPos;
				}

				// While the box is closed the head keeps its last rotation, but it is disabled and
				// not drawn.
				headRenderer.transform.localRotation = tempQuaternion;
			}

			// The box and the head get the same wipe name. It is null except in the final open
			// frames of DOWN, LEFT and RIGHT boxes.
			UpdateShadingAndLighting(null, wipeAnimation, false, false, 1.0f);
			Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, headPrefab, headRenderer, forceTint, tintHighlights, forceHighlightAlpha, showHighlights, null, showShading, wipeAnimation, false, false, null, null, 1f);
		}

		public override void Undraw() {
			base.Undraw();
			// The head object was created by this view, so it is destroyed here after the base
			// cleanup.
			UnityEngine.Object.Destroy(headPrefab.gameObject);
		}
	}

	/// <summary>
	/// NONE is handled nowhere on its own; the hitbox treats it as RIGHT, and the view uses the
	/// RIGHT sprites and rotation.
	/// </summary>
	public enum Orientations {
		UP = 0,
		LEFT = 1,
		DOWN = 2,
		RIGHT = 3,
		NONE = 4
	}
}
