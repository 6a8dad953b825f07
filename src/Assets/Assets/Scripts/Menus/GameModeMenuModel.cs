/*
 * Runs the title-screen list of four game modes plus a back entry. Confirming a mode checks the
 * demo flags and unlock data, then either buzzes or replaces gm.titleScreen.menu with a
 * DifficultyMenuModel. That menu's startGame is one of the private Launch methods, and its
 * onCancel is ReturnToGameModeMenu, so backing out returns to this same instance with its
 * selection kept. A Launch method stores the start action and difficulty on the title screen,
 * starts the screen and music fades, and sets LOGO_FADE_OUT, which makes both menus ignore further
 * input. Every handler reads gm.titleScreen without a null check, so this menu needs a title
 * screen to exist.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameModeMenuModel : MenuModel
{ 
	/// <summary>
	/// Navigation does arithmetic on these values, so any new entry must stay before BACK.
	/// </summary>
	public enum Selection {
        TYPE_1,
        TYPE_2,
        TYPE_3,
        TYPE_4,
		BACK,
	}

	public Selection selection;

	public Action onCancel;

	public GameModeMenuModel(GameMaster gm, Action onCancel) : base(gm)
    {
		this.onCancel = onCancel;
	}

    public override MenuView GetView() {
		// The view is created once on the first call and then reused.
		if (view == null) {
			view = new GameModeMenuView(this);
		}
		return view;
	}

	public override void OnCancel() {
		// After a Launch method sets LOGO_FADE_OUT, keys are ignored so the stored start action
		// cannot be overwritten.
		if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
			return;
		}

		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

		onCancel();
	}

	public override void OnConfirm() {
		if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
			return;
		}

		if (selection == Selection.BACK) {
			onCancel();
		}
		else if (selection == Selection.TYPE_1) {
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

			gm.titleScreen.menu = new DifficultyMenuModel(gm, ReturnToGameModeMenu, LaunchNormalGame);
		}
		else if (selection == Selection.TYPE_2) {
			// The order of these checks matters. STEAM_DEMO_MODE rejects first, then DEMO_MODE
			// opens the demo difficulty menu without consulting QuickStartUnlocked. The unlock is
			// checked only when neither flag is set.
			if (gm.STEAM_DEMO_MODE) {
				gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
			} else if (gm.DEMO_MODE) {
				gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

				gm.titleScreen.menu = new DifficultyMenuModel(gm, ReturnToGameModeMenu, LaunchDemoGame);
			} else if (!gm.lockData.QuickStartUnlocked) {
				gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
			} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

				// This is the default start for the entry; QA_MODE may swap it below.
				Action<GameData.DifficultyEnum> startGame = LaunchQuickStartGame;

				if (gm.QA_MODE) {
					// The keys are sampled at the moment of confirm and checked in order, so
					// holding F1 and F2 together picks LaunchPreEgyptGame.
					if (Input.GetKey(KeyCode.F1)) {
						startGame = LaunchPreEgyptGame;
					}
					else if (Input.GetKey(KeyCode.F2)) {
						startGame = LaunchPreVortexGame;
					}
					else if (Input.GetKey(KeyCode.F3)) {
						startGame = LaunchEndGame;
					}
				}

				gm.titleScreen.menu = new DifficultyMenuModel (gm, ReturnToGameModeMenu, startGame);
			}
		}
		else if (selection == Selection.TYPE_3)
        {
            // Uses the same gate pattern as quick start, but without a demo branch.
            if (gm.STEAM_DEMO_MODE) {
				gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
			} else if (!gm.lockData.MeanModeUnlocked) {
				gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
			} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

				gm.titleScreen.menu = new DifficultyMenuModel (gm, ReturnToGameModeMenu, LaunchMeanModeGame);
			}
        }
        else if (selection == Selection.TYPE_4)
        {
            if (gm.STEAM_DEMO_MODE) {
				gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
			} else if (!gm.lockData.DevCommentaryUnlocked) {
				gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
			} else {
				gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

				// Skips the difficulty menu and launches straight away with Ridiculously_Easy.
				LaunchDevCommentaryGame(GameData.DifficultyEnum.Ridiculously_Easy);
			}
        }
	}

	/// <summary>
	/// The Launch methods differ only in which GameMaster start method they store. None of them
	/// starts the game itself; each records the action and difficulty on the title screen and
	/// begins the fades.
	/// </summary>
	private void LaunchNormalGame(GameData.DifficultyEnum difficulty) {
		gm.titleScreen.startGameAction = gm.StartNormalGame;
		gm.titleScreen.startDifficulty = difficulty;
		gm.faderController.StartFadeOut();
		gm.soundManager.FadeOutSong();
		// This is set last; it is the state that blocks further input in both menus.
		gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
	}

	private void LaunchQuickStartGame(GameData.DifficultyEnum difficulty) {
		gm.titleScreen.startGameAction = gm.StartQuickStartGame;
		gm.titleScreen.startDifficulty = difficulty;
		gm.faderController.StartFadeOut();
		gm.soundManager.FadeOutSong();
		gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
	}

	private void LaunchPreEgyptGame(GameData.DifficultyEnum difficulty) {
		gm.titleScreen.startGameAction = gm.StartPreEgyptGame;
		gm.titleScreen.startDifficulty = difficulty;
		gm.faderController.StartFadeOut();
		gm.soundManager.FadeOutSong();
		gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
	}

	private void LaunchPreVortexGame(GameData.DifficultyEnum difficulty) {
		gm.titleScreen.startGameAction = gm.StartPreVortexGame;
		gm.titleScreen.startDifficulty = difficulty;
		gm.faderController.StartFadeOut();
		gm.soundManager.FadeOutSong();
		gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
	}

	private void LaunchEndGame(GameData.DifficultyEnum difficulty) {
		gm.titleScreen.startGameAction = gm.StartEndGame;
		gm.titleScreen.startDifficulty = difficulty;
		gm.faderController.StartFadeOut();
		gm.soundManager.FadeOutSong();
		gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
	}

	private void LaunchDemoGame(GameData.DifficultyEnum difficulty) {
		gm.titleScreen.startGameAction = gm.StartDemoGame;
		gm.titleScreen.startDifficulty = difficulty;
		gm.faderController.StartFadeOut();
		gm.soundManager.FadeOutSong();
		gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
	}

	private void LaunchMeanModeGame(GameData.DifficultyEnum difficulty) {
		gm.titleScreen.startGameAction = gm.StartMeanModeGame;
		gm.titleScreen.startDifficulty = difficulty;
		gm.faderController.StartFadeOut();
		gm.soundManager.FadeOutSong();
		gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
	}

	private void LaunchDevCommentaryGame(GameData.DifficultyEnum difficulty) {
		gm.titleScreen.startGameAction = gm.StartDevCommentaryGame;
		gm.titleScreen.startDifficulty = difficulty;
		gm.faderController.StartFadeOut();
		gm.soundManager.FadeOutSong();
		gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
	}

	/// <summary>
	/// Passed as the difficulty menu's onCancel; it restores this instance rather than building a
	/// new one, so the selection survives.
	/// </summary>
	public void ReturnToGameModeMenu() {
		gm.titleScreen.menu = this;
	}

	public override void OnDownKey()
    {
		if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
			return;
		}

		// Moving down from BACK wraps to TYPE_1; for example, TYPE_4 (3) + 1 gives BACK (4).
		if (selection < Selection.BACK) {
			selection += 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		} else {
			selection = Selection.TYPE_1;
			gm.soundManager.PlayGlobalSound (gm.soundManager.clickSound);
		}
	}
		
	public override void OnLeftKey()
    {
	}

	public override void OnRightKey()
    {
	}

	public override void OnUpKey()
    {
		if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
			return;
		}

		// Moving up at TYPE_1 stays on TYPE_1 instead of wrapping, but the click still plays.
		if (selection > Selection.TYPE_1) {
			selection -= 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		} else {
			selection = Selection.TYPE_1;
			gm.soundManager.PlayGlobalSound (gm.soundManager.clickSound);
		}
	}

    public class GameModeMenuView : MenuView
    {
        private Image cursor;
        private GameModeMenuModel model;

		private Text type1Text;
		private Text type2Text;
		private Text type3Text;
        private Text type4Text;

        public GameModeMenuView(GameModeMenuModel model)
        {
            // The parents are activated before GameObject.Find, because Find only returns active
            // objects.
            model.gm.TitleScreenMenus.SetActive(true);
            model.gm.uiManager.gameModeMenu.SetActive(true);
            cursor = GameObject.Find("GameModeMenuCursor").GetComponent<Image>();
			type1Text = GameObject.Find("GameModeMenuText1").GetComponent<Text>();
			type2Text = GameObject.Find("GameModeMenuText2").GetComponent<Text>();
			type3Text = GameObject.Find("GameModeMenuText3").GetComponent<Text>();
            type4Text = GameObject.Find("GameModeMenuText4").GetComponent<Text>();
            this.model = model;
        }

        public override void Update()
        {
			model.gm.TitleScreenMenus.SetActive(true);
			model.gm.uiManager.gameModeMenu.SetActive(true);

			Color active;
			ColorUtility.TryParseHtmlString ("#C8E7EC", out active);
			Color disabled;
			ColorUtility.TryParseHtmlString ("#696969", out disabled);

			// The TYPE_2 tint follows the same condition OnConfirm uses to allow it. TYPE_1 and
			// BACK are never tinted here.
			if (model.gm.lockData.QuickStartUnlocked || model.gm.DEMO_MODE) {
				type2Text.color = active;
			} else {
				type2Text.color = disabled;
			}
			if (model.gm.lockData.MeanModeUnlocked && !model.gm.DEMO_MODE) {
				type3Text.color = active;
			} else {
				type3Text.color = disabled;
			}
            if (model.gm.lockData.DevCommentaryUnlocked && !model.gm.DEMO_MODE)
            {
                type4Text.color = active;
            }
            else
            {
                type4Text.color = disabled;
            }

			// This is applied after the unlock checks so that it overrides them: in
			// STEAM_DEMO_MODE, entries 2 to 4 are grey even when unlocked.
			if (model.gm.STEAM_DEMO_MODE) {
				type2Text.color = disabled;
                type3Text.color = disabled;
                type4Text.color = disabled;
			}

			if (model.gm.DEMO_MODE) {
				// Rewrites the label every frame while in DEMO_MODE; nothing here restores the
				// earlier text.
				type2Text.text = "Demo Version\n   Get straight to the action!";
			}

            Vector2 pos = cursor.rectTransform.anchoredPosition;

            // These cursor coordinates are hard-coded per entry and must follow any layout change
            // to the texts.
            if (model.selection == Selection.TYPE_1)
            {
                pos.x = -517;
                pos.y = 363;
			}
			else if (model.selection == Selection.TYPE_2) {
				pos.x = -513;
				pos.y = 155;
			}
			else if (model.selection == Selection.TYPE_3) {
				pos.x = -513;
				pos.y = -60;
			}
            else if (model.selection == Selection.TYPE_4)
            {
                pos.x = -513;
                pos.y = -268;
            }
            else if (model.selection == Selection.BACK)
            {
                pos.x = -112;
                pos.y = -409;
            }

            cursor.rectTransform.anchoredPosition = pos;
        }
    }
}
