/*
 * Runs the intro before the title logo menu: a two-second presents card, a slow fade, a two-second
 * publisher card, another fade, then the logo. Update advances the timed states each frame and
 * waits on the shared fader between cards. FixedUpdate lets a button or mouse release jump
 * straight to the logo, and it drives whichever menu is current. StartLogo and ReturnToLogoMenu
 * both leave the model in LOGO with the logo menu current. In LOGO_FADE_OUT the stored start
 * action is invoked once the fader reports faded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenModel {

	public enum TitleScreenState {
		PRESENTS,
		PRESENTS_FADE_OUT,
		PUBLISHER,
		PUBLISHER_FADE_OUT,
		LOGO,
		LOGO_FADE_OUT,
		NO_LOGO
	};

	public GameMaster gm;
	public TitleScreenView view;

	/// <summary>
	/// Starts at PRESENTS, the enum's first value, since the constructor never sets it.
	/// </summary>
	public TitleScreenState state;

	/// <summary>
	/// Counts seconds down for both the presents card and the publisher card, and is reset to 2
	/// between them.
	/// </summary>
	public float PresentsTimer;
	public float LogoFadeInTimer;

	public MenuModel menu;
	private LogoMenuModel logoMenu;

	public Action startGameAction;
	public GameData.DifficultyEnum startDifficulty;

	public float frame = 0;

	public TitleScreenModel (GameMaster gm) {
		this.gm = gm;
		view = new TitleScreenView (this);
		PresentsTimer = 2f;
		logoMenu = new LogoMenuModel (gm);
	}

	public void Draw() {
		view.Draw();
	}

	public void Undraw() {
		view.Undraw();
	}
		
	public void Update() {
		view.Update();
		if (state == TitleScreenState.PRESENTS) {
			PresentsTimer -= Time.deltaTime;
			if (PresentsTimer <= 0f) {
				state = TitleScreenState.PRESENTS_FADE_OUT;
				gm.faderController.StartSlowFadeOut();
			}
		} else if (state == TitleScreenState.PRESENTS_FADE_OUT) {
			if (gm.faderController.IsFaded()) {
				gm.faderController.StartSlowFadeIn ();
				PresentsTimer = 2f;
				state = TitleScreenState.PUBLISHER;
			}
		} else if (state == TitleScreenState.PUBLISHER) {
			PresentsTimer -= Time.deltaTime;
			if (PresentsTimer <= 0f) {
				state = TitleScreenState.PUBLISHER_FADE_OUT;
				gm.faderController.StartSlowFadeOut();
			}
		} else if (state == TitleScreenState.PUBLISHER_FADE_OUT) {
			if (gm.faderController.IsFaded()) {
				StartLogo();
			}
		} else if (state == TitleScreenState.LOGO) {
			LogoFadeInTimer -= Time.deltaTime;
			if (LogoFadeInTimer <= 0f) {
				LogoFadeInTimer = 0f;
			}
		} else if (state == TitleScreenState.LOGO_FADE_OUT) {
			if (gm.faderController.IsFaded()) {
				startGameAction();
			}
		}
		gm.uiManager.UpdatePauseMenu (gm, menu);
	}

	public void FixedUpdate() {
		frame++;
		if (gm.player.GetAnyButtonUp()|| Input.GetMouseButtonUp(0)) {
			// Releases during the first ten fixed steps are ignored and do not skip the intro.
			if(frame > 10){
				if (state == TitleScreenState.PRESENTS || state == TitleScreenState.PRESENTS_FADE_OUT || state == TitleScreenState.PUBLISHER || state == TitleScreenState.PUBLISHER_FADE_OUT) {
					StartLogo ();
					// Overrides the 0.75 set by StartLogo, so after a skip the logo timer starts
					// already expired.
					LogoFadeInTimer = 0;
				}
			}

		}
		if (menu != null) {
			menu.FixedUpdate ();
		}
	}

	public void StartLogo() {
		state = TitleScreenState.LOGO;
		gm.faderController.StartSlowFadeIn();
		LogoFadeInTimer = 0.75f;
		menu = logoMenu;
	}

	public void ReturnToLogoMenu () {
		state = TitleScreenState.LOGO;
		menu = logoMenu;
		logoMenu.creditsMode = false;
	}
}
