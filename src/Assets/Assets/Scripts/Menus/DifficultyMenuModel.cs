/*
 * Shows a list of four difficulties plus a back entry and moves a selection through it with the up
 * and down keys. On confirm it plays a sound and either calls onCancel or passes the chosen
 * GameData.DifficultyEnum to the startGame callback supplied by whoever built the menu. The nested
 * view reads the model's selection on every Update to place a cursor and tint the entry texts.
 * Each input handler ignores keys while the title screen is in LOGO_FADE_OUT, the state that a
 * game launch sets.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DifficultyMenuModel : MenuModel
{ 
	/// <summary>
	/// Navigation does arithmetic on these values, so it relies on the order TYPE_1 to TYPE_4
	/// followed by BACK; any new entry must go before BACK.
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

	/// <summary>
	/// Receives the chosen difficulty, and the caller decides what starting means;
	/// GameModeMenuModel passes one of its Launch methods here.
	/// </summary>
	public Action<GameData.DifficultyEnum> startGame;

	public DifficultyMenuModel(GameMaster gm, Action onCancel, Action<GameData.DifficultyEnum> startGame) : base(gm)
    {
		this.onCancel = onCancel;
		this.startGame = startGame;
	}

    /// <summary>
    /// Builds the view once and then reuses it, so the view's GameObject lookups run only on the
    /// first call.
    /// </summary>
    public override MenuView GetView() {
		if (view == null) {
			view = new DifficultyMenuView(this);
		}
		return view;
	}

	public override void OnCancel() {
		// Once a launch has set LOGO_FADE_OUT, input is dropped so a second choice cannot replace
		// the pending start.
		if (gm.titleScreen != null && gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
			return;
		}

		gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

		onCancel();
	}

	public override void OnConfirm() {
		if (gm.titleScreen != null && gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
			return;
		}

		// Entries map to difficulties explicitly rather than by ordinal: TYPE_2 gives
		// Hard_For_No_Reason and TYPE_3 gives Easier_Than_Recommended.
		if (selection == Selection.BACK) {
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

			onCancel();
		}
		else if (selection == Selection.TYPE_1) {
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

			startGame(GameData.DifficultyEnum.Recommended);
		}
		else if (selection == Selection.TYPE_2) {
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

			startGame(GameData.DifficultyEnum.Hard_For_No_Reason);
		}
		else if (selection == Selection.TYPE_3) {
			gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

			startGame(GameData.DifficultyEnum.Easier_Than_Recommended);
		}
        else if (selection == Selection.TYPE_4)
        {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);

            startGame(GameData.DifficultyEnum.Ridiculously_Easy);
        }
    }

	/// <summary>
	/// Makes this instance the current menu on whichever of the title screen and the level exist;
	/// if both are non-null, both are set.
	/// </summary>
	public void ReturnToDifficultyMenu() {
        if (gm.titleScreen != null)
        {
            gm.titleScreen.menu = this;
        }

        if (gm.level != null)
        {
            gm.level.levelMenu = this;
        }
	}

	public override void OnDownKey()
    {
		if (gm.titleScreen != null && gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
			return;
		}

		// Moving down from BACK wraps to TYPE_1. For example, TYPE_4 (3) + 1 gives BACK (4), and
		// one more press returns to TYPE_1.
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
		if (gm.titleScreen != null && gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
			return;
		}

		// Moving up at TYPE_1 does not wrap: the selection stays on TYPE_1, but the click still
		// plays.
		if (selection > Selection.TYPE_1) {
			selection -= 1;
			gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
		} else {
			selection = Selection.TYPE_1;
			gm.soundManager.PlayGlobalSound (gm.soundManager.clickSound);
		}
	}

    public class DifficultyMenuView : MenuView
    {
        private Image cursor;
        private DifficultyMenuModel model;

		private Text type1Text;
		private Text type2Text;
		private Text type3Text;
        private Text type4Text;

        public DifficultyMenuView(DifficultyMenuModel model)
        {
            // The parents are activated before GameObject.Find, because Find only returns active
            // objects.
            model.gm.TitleScreenMenus.SetActive(true);
            model.gm.uiManager.difficultyMenu.SetActive(true);
            cursor = GameObject.Find("DifficultyMenuCursor").GetComponent<Image>();
			type1Text = GameObject.Find("DifficultyMenuText1").GetComponent<Text>();
			type2Text = GameObject.Find("DifficultyMenuText2").GetComponent<Text>();
			type3Text = GameObject.Find("DifficultyMenuText3").GetComponent<Text>();
            type4Text = GameObject.Find("DifficultyMenuText4").GetComponent<Text>();
            this.model = model;
        }

        public override void Update()
        {
			// Visibility is reasserted every frame while this view is being updated.
			model.gm.TitleScreenMenus.SetActive(true);
			model.gm.uiManager.difficultyMenu.SetActive(true);

			Color active;
			ColorUtility.TryParseHtmlString ("#C8E7EC", out active);
			Color disabled;
            ColorUtility.TryParseHtmlString("#196d7b", out disabled);

			// With no level loaded, all four entries are bright. Inside a level, the difficulty
			// already in use is dimmed; for example, playing on Recommended greys type1Text.
			if (model.gm.level == null || model.gm.gameData.difficulty != GameData.DifficultyEnum.Recommended) {
				type1Text.color = active;
			} else {
				type1Text.color = disabled;
			}
			if (model.gm.level == null || model.gm.gameData.difficulty != GameData.DifficultyEnum.Hard_For_No_Reason) {
				type2Text.color = active;
			} else {
				type2Text.color = disabled;
			}
			if (model.gm.level == null || model.gm.gameData.difficulty != GameData.DifficultyEnum.Easier_Than_Recommended) {
				type3Text.color = active;
			} else {
				type3Text.color = disabled;
			}
            if (model.gm.level == null || model.gm.gameData.difficulty != GameData.DifficultyEnum.Ridiculously_Easy)
            {
                type4Text.color = active;
            }
            else
            {
                type4Text.color = disabled;
            }

            // Each entry has a hard-coded anchored position, so moving the texts in the scene
            // means changing these numbers. A selection outside the enum leaves pos unchanged.
            Vector2 pos = cursor.rectTransform.anchoredPosition;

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
