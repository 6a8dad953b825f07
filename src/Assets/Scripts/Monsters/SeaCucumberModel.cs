/*
 * Runs a harmless-to-hit sea cucumber monster on a fixed 330-step loop: idle wobble, a flip-over,
 * an attack window with extended legs, then a flip back. Each Move recomputes the loop position
 * from the level's global frame plus an offset parsed from the tag, and that shared `frame` value
 * drives both CanHurtChris and the private view's sprite choices. Draw must create the view before
 * Move runs, because Move reads the view's audio source. The view owns seven extra sprite objects
 * (hole, five legs, ring) beside the base body sprite, and destroys them in Undraw.
 */
using System;
using UnityEngine;

public class SeaCucumberModel : MonsterModel {
	
	/// <summary>
	/// Side lengths of the square hitbox built in GetHitbox, in the same units as position.
	/// </summary>
	public const float SEA_CUCUMBER_WIDTH = 5.0f;
	public const float SEA_CUCUMBER_HEIGHT = 5.0f;

	/// <summary>
	/// Position within the loop, in [0, 330) for non-negative inputs; written only by Move and read
	/// by CanHurtChris and SeaCucumberView.Update.
	/// </summary>
	float frame;
	const float FRAME_START_ATTACK = 145;
	const float FRAME_STOP_ATTACK = 310;
	/// <summary>
	/// Used as the literal threshold 20 in the idle loop and in SetLegSprite; the loop length in
	/// Move and the flip-back phase add their own 20 after FRAME_STOP_ATTACK.
	/// </summary>
	const float FRAME_TRANSITION_COUNT = 20;

	/// <summary>
	/// The tag is kept because Move parses it as a frame offset, so cucumbers with different tags
	/// attack out of step with each other.
	/// </summary>
	public SeaCucumberModel(LevelModel level, float startX, float startY, string tag) : base(level, startX, startY) {
		
		dead = false;
		this.type = "sea_cucumber";
		this.shadowScale = 0;
		this.tag = tag;
	}

	/// <summary>
	/// Left empty, so no Pow ever damages or kills this monster.
	/// </summary>
	public override void Damage(Pow pow) {
	}

	public override void Draw() {
		
		// Move dereferences view.audioSource, so this must run before the first Move.
		this.view = new SeaCucumberView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
	
		// Centered on position; with both sizes 5, a cucumber at (10, 4) covers x 7.5 to 12.5 and
		// y 1.5 to 6.5.
		Rect rect = new Rect(position.x - SEA_CUCUMBER_WIDTH / 2.0f, position.y - SEA_CUCUMBER_WIDTH / 2.0f, SEA_CUCUMBER_WIDTH, SEA_CUCUMBER_HEIGHT);
		return rect;
	}

	public override void Move(bool blockControls) {
		
		
		// Example: globalFrame 1000 with tag "30" gives 1030 % 330 = 40, the idle phase; the same
		// level frame with tag "200" gives 1200 % 330 = 210, inside the attack window.
		frame = (level.globalFrame + Util.ParseFloat(tag)) % (FRAME_STOP_ATTACK + 20);

		if (CanHurtChris()) {
				// Restarts the sound whenever the source is idle or has played more than 0.2
				// seconds of its clip, so it keeps repeating for the whole attack window.
				if (view.audioSource.time > 0.2f || !view.audioSource.isPlaying) {
					SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource, 0.1f, 0.2f, 0.5f, 0.6f, true, position);
				}
		}
			
		FixedUpdateMovement();
	}

	public override void OnDamageChris() {
		
	}

	public override void PlayAnimation(string animationName) {
		
	}
	
	public override bool BlocksSpells() {
		return false;
	}

	public override bool CanBeLightninged() {
		return false;
	}
	
	public override MonsterModel.Sharpness GetSharpness() {
		return Sharpness.BLUNT;
	}
	
	/// <summary>
	/// Both bounds are strict, so at exactly 145 the legs are already drawn but contact does not
	/// hurt, and 310 is already harmless.
	/// </summary>
	public override bool CanHurtChris() {
		return frame > FRAME_START_ATTACK && frame < FRAME_STOP_ATTACK;
	}


	private class SeaCucumberView : MonsterView {
		
		/// <summary>
		/// Seven extra objects, all cloned from the same monster prefab as the body, each kept with
		/// its SpriteRenderer so Update can swap sprites without repeated lookups.
		/// </summary>
		Component holePrefab;
		Component leg1Prefab;
		Component leg2Prefab;
		Component leg3Prefab;
		Component leg4Prefab;
		Component leg5Prefab;
		Component ringPrefab;

		SpriteRenderer holeRenderer;
		SpriteRenderer leg1Renderer;
		SpriteRenderer leg2Renderer;
		SpriteRenderer leg3Renderer;
		SpriteRenderer leg4Renderer;
		SpriteRenderer leg5Renderer;
		SpriteRenderer ringRenderer;

		public SeaCucumberView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
			
			holePrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			holeRenderer = holePrefab.GetComponent<SpriteRenderer>();
			
			leg1Prefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			leg1Renderer = leg1Prefab.GetComponent<SpriteRenderer>();
			
			leg2Prefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			leg2Renderer = leg2Prefab.GetComponent<SpriteRenderer>();
			
			leg3Prefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			leg3Renderer = leg3Prefab.GetComponent<SpriteRenderer>();
			
			leg4Prefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			leg4Renderer = leg4Prefab.GetComponent<SpriteRenderer>();
			
			leg5Prefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			leg5Renderer = leg5Prefab.GetComponent<SpriteRenderer>();
			
			ringPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			ringRenderer = ringPrefab.GetComponent<SpriteRenderer>();

			

			// Starts from the body's rotation but overwrites all Euler angles, leaving only a Z
			// turn; 72-degree steps spread legs 2 to 5 evenly around the circle, and leg 1 keeps
			// the prefab's rotation.
			var rotation = spriteRenderer.transform.localRotation;
			rotation.eulerAngles = new Vector3(0, 0, 72);
			leg2Renderer.transform.localRotation = rotation;
			
			rotation.eulerAngles = new Vector3(0, 0, 144);
			leg3Renderer.transform.localRotation = rotation;
			
			rotation.eulerAngles = new Vector3(0, 0, 216);
			leg4Renderer.transform.localRotation = rotation;
			
			rotation.eulerAngles = new Vector3(0, 0, 288);
			leg5Renderer.transform.localRotation = rotation;

			// The hole takes the body's old order and the body moves up one, so draw order is
			// hole, body, ring, then legs 1 to 5 on top.
			int order = spriteRenderer.sortingOrder;
			holeRenderer.sortingOrder = order;
			spriteRenderer.sortingOrder = order + 1;
			ringRenderer.sortingOrder = order + 2;
			leg1Renderer.sortingOrder = order + 3;
			leg2Renderer.sortingOrder = order + 4;
			leg3Renderer.sortingOrder = order + 5;
			leg4Renderer.sortingOrder = order + 6;
			leg5Renderer.sortingOrder = order + 7;
			// Raised by seven, one step for each extra renderer created above.
			maxMonsterId += 7;
		}

		public override void Update() {
			

			// Only the body object follows the interpolated model position here.
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			var seaCucumberModel = (SeaCucumberModel)monsterModel;

			// The hole sprite is the same in every phase.
			holeRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[20];

			// Idle wobble over a 24-frame cycle in 4-frame steps: sprites 0, 1, 2, 3, 2, 1; for
			// example frame 50 gives 50 % 24 = 2, so sprite 0.
			if (seaCucumberModel.frame < 125) {
				if (seaCucumberModel.frame % 24 < 4) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[0];
				} else if (seaCucumberModel.frame % 24 < 8) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[1];
				} else if (seaCucumberModel.frame % 24 < 12) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[2];
				} else if (seaCucumberModel.frame % 24 < 16) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[3];
				} else if (seaCucumberModel.frame % 24 < FRAME_TRANSITION_COUNT) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[2];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[1];
				}
				
				SetLegsVisible(false);
				
			} else if (seaCucumberModel.frame < FRAME_START_ATTACK) {
				
				// Frames 125 to 144 flip the body through sprites 4, 5, 6, 7, five frames each;
				// the last flip step ends exactly at FRAME_START_ATTACK.
				float transitionFlipFrames = 5;
				if (seaCucumberModel.frame < 125 + transitionFlipFrames * 1) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[4];
				} else if (seaCucumberModel.frame < 125 + transitionFlipFrames * 2) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[5];
				} else if (seaCucumberModel.frame < 125 + transitionFlipFrames * 3) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[6];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[7];
				}
				
				SetLegsVisible(false);

			} else if (seaCucumberModel.frame < FRAME_STOP_ATTACK) {
				
				// The ring is toggled with the legs, so it too is shown only in this phase.
				SetLegsVisible(true);

				// Legs grow through sprites 11, 12, 13 in six-frame steps (145 to 162), then
				// shrink back through 13, 12, 11 over frames 292 to 309, mirroring the start.
				if (seaCucumberModel.frame < FRAME_START_ATTACK + 6) {
					leg1Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
					leg2Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
					leg3Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
					leg4Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
					leg5Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
				} else if (seaCucumberModel.frame < FRAME_START_ATTACK + 12 + 0) {
					leg1Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
					leg2Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
					leg3Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
					leg4Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
					leg5Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
				} else if (seaCucumberModel.frame < FRAME_START_ATTACK + 12 + 6) {
					leg1Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
					leg2Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
					leg3Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
					leg4Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
					leg5Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
				} else if (seaCucumberModel.frame < FRAME_STOP_ATTACK - 12 - 6) {
					// Each leg gets its own offset into SetLegSprite's 48-frame cycle so the five
					// legs do not move in unison; at frame 170 leg 1 gets 13 (sprite 9) while leg
					// 2 gets 20 (sprite 15).
					SetLegSprite(leg1Renderer, seaCucumberModel.frame - FRAME_START_ATTACK - 12);
					SetLegSprite(leg2Renderer, seaCucumberModel.frame - FRAME_START_ATTACK - 12 + 7);
					SetLegSprite(leg3Renderer, seaCucumberModel.frame - FRAME_START_ATTACK - 12 + 16);
					SetLegSprite(leg4Renderer, seaCucumberModel.frame - FRAME_START_ATTACK - 12 - 5);
					SetLegSprite(leg5Renderer, seaCucumberModel.frame - FRAME_START_ATTACK - 12 + 21);
				} else if (seaCucumberModel.frame < FRAME_STOP_ATTACK - 12) {
					leg1Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
					leg2Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
					leg3Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
					leg4Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
					leg5Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
				} else if (seaCucumberModel.frame < FRAME_STOP_ATTACK - 6) {
					leg1Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
					leg2Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
					leg3Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
					leg4Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
					leg5Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
				} else {
					leg1Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
					leg2Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
					leg3Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
					leg4Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
					leg5Renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
				}
				
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[0];

				// The ring picks among sprites 17 to 19 from the frame's place in 16- and 24-frame
				// cycles, while the body holds sprite 0.
				if (seaCucumberModel.frame % 16 < 4) {
					ringRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[17];
				} else if (seaCucumberModel.frame % 24 < 8) {
					ringRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[18];
				} else if (seaCucumberModel.frame % 24 < 12) {
					ringRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[19];
				} else {
					ringRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[18];
				}
			} else {
				
				// Frames 310 to 329 replay the flip in reverse, sprites 7, 6, 5, 4, ending on the
				// sprite the flip-over began with just before the loop wraps back to idle.
				float transitionFlipFrames = 5;
				if (seaCucumberModel.frame < FRAME_STOP_ATTACK + 20 - transitionFlipFrames * 3) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[7];
				} else if (seaCucumberModel.frame < FRAME_STOP_ATTACK + 20 - transitionFlipFrames * 2) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[6];
				} else if (seaCucumberModel.frame < FRAME_STOP_ATTACK + 20 - transitionFlipFrames) {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[5];
				} else {
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[4];
				}
				
				SetLegsVisible(false);

			}

			// Scale is reset on every update for all eight renderers, not only once at creation.
			spriteRenderer.transform.localScale = new Vector2(0.8f, 0.8f);
			holeRenderer.transform.localScale = new Vector2(0.8f, 0.8f);
			leg1Renderer.transform.localScale = new Vector2(0.8f, 0.8f);
			leg2Renderer.transform.localScale = new Vector2(0.8f, 0.8f);
			leg3Renderer.transform.localScale = new Vector2(0.8f, 0.8f);
			leg4Renderer.transform.localScale = new Vector2(0.8f, 0.8f);
			leg5Renderer.transform.localScale = new Vector2(0.8f, 0.8f);
			ringRenderer.transform.localScale = new Vector2(0.8f, 0.8f);

			// The body uses the base view's shading, and the legs and ring get the same tint and
			// highlight settings through Util so they match it.
			UpdateShadingAndLighting();
			Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, leg1Prefab, leg1Renderer, forceTint, tintHighlights, forceHighlightAlpha);
			Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, leg2Prefab, leg2Renderer, forceTint, tintHighlights, forceHighlightAlpha);
			Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, leg3Prefab, leg3Renderer, forceTint, tintHighlights, forceHighlightAlpha);
			Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, leg4Prefab, leg4Renderer, forceTint, tintHighlights, forceHighlightAlpha);
			Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, leg5Prefab, leg5Renderer, forceTint, tintHighlights, forceHighlightAlpha);
			Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, ringPrefab, ringRenderer, forceTint, tintHighlights, forceHighlightAlpha);
		}
		
		/// <summary>
		/// Also toggles the ring, which belongs to the attack phase along with the legs.
		/// </summary>
		private void SetLegsVisible(bool visible) {
			leg1Renderer.enabled = visible;
			leg2Renderer.enabled = visible;
			leg3Renderer.enabled = visible;
			leg4Renderer.enabled = visible;
			leg5Renderer.enabled = visible;
			ringRenderer.enabled = visible;
		}

		/// <summary>
		/// Runs a 48-frame cycle in 4-frame steps: 14, 15, 16, 9, twice, then 10, 11, 12, 13; for
		/// example an input of 37 gives 37 % 48 = 37, under 40, so sprite 11.
		/// </summary>
		private void SetLegSprite(SpriteRenderer renderer, float frame) {
			if (frame % 48 < 4) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[14];
			} else if (frame % 48 < 8) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[15];
			} else if (frame % 48 < 12) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[16];
			} else if (frame % 48 < 16) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[9];
			} else if (frame % 48 < FRAME_TRANSITION_COUNT) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[14];
			} else if (frame % 48 < 24) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[15];
			} else if (frame % 48 < 28) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[16];
			} else if (frame % 48 < 32) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[9];
			} else if (frame % 48 < 36) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[10];
			} else if (frame % 48 < 40) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[11];
			} else if (frame % 48 < 44) {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[12];
			} else {
				renderer.sprite = monsterModel.level.gm.spriteManager.seaCucumber[13];
			}
		}

		/// <summary>
		/// The base cleanup runs first, then each of the seven extra objects created in the
		/// constructor is destroyed so none outlive the view.
		/// </summary>
		public override void Undraw() {
			
			base.Undraw();
			UnityEngine.Object.Destroy(holePrefab.gameObject);
			UnityEngine.Object.Destroy(leg1Prefab.gameObject);
			UnityEngine.Object.Destroy(leg2Prefab.gameObject);
			UnityEngine.Object.Destroy(leg3Prefab.gameObject);
			UnityEngine.Object.Destroy(leg4Prefab.gameObject);
			UnityEngine.Object.Destroy(leg5Prefab.gameObject);
			UnityEngine.Object.Destroy(ringPrefab.gameObject);
		}
	}
}
