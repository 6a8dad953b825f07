/*
 * Runs the title screen's save-slot menu: it lists three save slots, starts a new or saved game
 * from one, or deletes one after a yes/no query. The model holds the cursor (selection) and a
 * deleteMode flag, and the nested view reads both every frame to place the cursor, swap its sprite
 * and relabel the back button. Every input handler returns early once the title screen is in
 * LOGO_FADE_OUT, which LaunchSavedGame sets, so nothing changes while a saved game is starting.
 * Slot data comes from SaveLoadManager.saveGame, which the constructor loads before SelectSlot or
 * the view index slots 0 to 2.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameSlotMenuModel : MenuModel {
    /// <summary>
    /// Cursor position; it starts at SLOT_1 because that is the enum's value 0 and the field has no
    /// initialiser.
    /// </summary>
    public GameSlotMenuModel.Selection selection;
    /// <summary>
    /// When true, confirming a slot asks to delete it instead of playing it, the back button reads
    /// CANCEL, and DELETE is hidden and cannot be reached with the arrows.
    /// </summary>
    public bool deleteMode;

    public GameSlotMenuModel(GameMaster gm) : base(gm) {
        SaveLoadManager.LoadGames();
    }

    public override MenuView GetView() {
        // The view is built once and cached in the base field, so later calls return the same
        // instance and its looked-up UI objects.
        if (view == null) view = new GameSlotMenuView(this);
        return view;
    }

    public override void OnCancel() {
        // Ignored during the fade-out that LaunchSavedGame starts, so the menu cannot be left once
        // a save is loading.
        if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
            return;
        }
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        gm.titleScreen.ReturnToLogoMenu();
    }

    public override void OnConfirm() {
        if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
            return;
        }
        if (selection == GameSlotMenuModel.Selection.BACK) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.titleScreen.ReturnToLogoMenu();
        } else if (selection == GameSlotMenuModel.Selection.SLOT_1) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            SelectSlot(0);
        } else if (selection == GameSlotMenuModel.Selection.SLOT_2) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            SelectSlot(1);
        } else if (selection == GameSlotMenuModel.Selection.SLOT_3) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            SelectSlot(2);
        } else if (selection == GameSlotMenuModel.Selection.DELETE) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // Entering delete mode moves the cursor to CANCEL, which the view draws where BACK
            // was, so that same button now backs out of deleting.
            deleteMode = true;
            selection = GameSlotMenuModel.Selection.CANCEL;
        } else if (selection == GameSlotMenuModel.Selection.CANCEL) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // Leaving delete mode puts the cursor back on BACK, the entry that CANCEL had
            // replaced.
            selection = GameSlotMenuModel.Selection.BACK;
            deleteMode = false;
        }
    }

    /// <summary>
    /// A slot that is null or marked deleted counts as free: outside delete mode it leads to the
    /// new-game path, and in delete mode it only plays the buzz sound. An occupied slot is either
    /// launched or offered for deletion.
    /// </summary>
    private void SelectSlot(int slot) {
        if (!deleteMode) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            if (SaveLoadManager.saveGame[slot] == null || SaveLoadManager.saveGame[slot].deleted) {
                gm.currentSlot = slot;
                LaunchNewGame(slot);
                return;
            }
            gm.currentSlot = slot;
            LaunchSavedGame(slot);
            return;
        } else {
            if (SaveLoadManager.saveGame[slot] == null || SaveLoadManager.saveGame[slot].deleted) {
                gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 1f, 1f, 1f, 1f, true);
                return;
            }
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // The yes/no query replaces this menu as the title screen's menu; Yes runs DeleteGame,
            // No runs ReturnToGameSlotMenu, and both put this same instance back.
            gm.titleScreen.menu = new YesNoQueryModel(gm, Util.Localize("ARE.YOU.SURE.YOU.WANT.TO.DELETE.THIS.GAME"), DeleteGame, ReturnToGameSlotMenu);
        }
    }

    /// <summary>
    /// Reinstalls this same instance rather than a new one, so selection and deleteMode are kept;
    /// it serves as the query's No answer and as the game mode menu's way back.
    /// </summary>
    public void ReturnToGameSlotMenu() {
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        gm.titleScreen.menu = this;
    }

    /// <summary>
    /// The slot to delete is taken from selection, which this class leaves on the slot confirmed in
    /// SelectSlot while the query is shown. Any other selection deletes nothing, but the menu is
    /// still restored and delete mode is still left.
    /// </summary>
    public void DeleteGame() {
        if (selection == GameSlotMenuModel.Selection.SLOT_1) {
            SaveLoadManager.DeleteGame(0);
        } else if (selection == GameSlotMenuModel.Selection.SLOT_2) {
            SaveLoadManager.DeleteGame(1);
        } else if (selection == GameSlotMenuModel.Selection.SLOT_3) {
            SaveLoadManager.DeleteGame(2);
        }
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        gm.titleScreen.menu = this;
        deleteMode = false;
    }

    private void LaunchNewGame(int slot) {
        // A new game goes through the game mode menu first, and that menu's back action returns
        // here.
        gm.titleScreen.menu = new GameModeMenuModel(gm, ReturnToGameSlotMenu);
    }

    /// <summary>
    /// Starting a saved game happens in two steps. This method stores the save on gm, hands
    /// LaunchSavedGameAction to the title screen and starts the screen and song fades. The load
    /// itself runs only when that stored action is invoked.
    /// </summary>
    private void LaunchSavedGame(int slot) {
        gm.gameData = SaveLoadManager.saveGame[slot];
        gm.titleScreen.startGameAction = LaunchSavedGameAction;
        gm.faderController.StartFadeOut();
        gm.soundManager.FadeOutSong();
        // Setting LOGO_FADE_OUT makes every input handler in this class return early.
        gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO_FADE_OUT;
    }

    private void LaunchSavedGameAction() {
        gm.LoadGame(gm.gameData);
    }

    public void ReturnToOptionsMenu() {
        gm.titleScreen.menu = this;
    }

    /// <summary>
    /// Outside delete mode, Down cycles SLOT_1 → SLOT_2 → SLOT_3 → BACK → SLOT_1, and from DELETE
    /// (value 4, above BACK) it goes to SLOT_1. In delete mode the loop is SLOT_1 → SLOT_2 → SLOT_3
    /// → CANCEL → SLOT_1, which skips BACK and DELETE.
    /// </summary>
    public override void OnDownKey() {
        if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
            return;
        }
        if (!deleteMode) {
            // This relies on the enum order: the three slots and BACK are 0 to 3, so ++ walks them
            // in screen order.
            if (selection < GameSlotMenuModel.Selection.BACK) {
                selection++;
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            } else {
                selection = GameSlotMenuModel.Selection.SLOT_1;
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            }
        } else if (selection < GameSlotMenuModel.Selection.SLOT_3) {
            selection++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else if (selection == GameSlotMenuModel.Selection.SLOT_3) {
            selection = GameSlotMenuModel.Selection.CANCEL;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else if (selection == GameSlotMenuModel.Selection.CANCEL) {
            selection = GameSlotMenuModel.Selection.SLOT_1;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        }
    }

    /// <summary>
    /// Left only switches between BACK and DELETE on the bottom row, and only outside delete mode;
    /// on a slot it does nothing.
    /// </summary>
    public override void OnLeftKey() {
        if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
            return;
        }
        if (!deleteMode) {
            if (selection == GameSlotMenuModel.Selection.DELETE) {
                selection = GameSlotMenuModel.Selection.BACK;
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            } else if (selection == GameSlotMenuModel.Selection.BACK) {
                selection = GameSlotMenuModel.Selection.DELETE;
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            }
        }
    }

    /// <summary>
    /// Does the same as OnLeftKey, because with two bottom buttons either direction simply switches
    /// to the other one.
    /// </summary>
    public override void OnRightKey() {
        if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
            return;
        }
        if (!deleteMode) {
            if (selection == GameSlotMenuModel.Selection.DELETE) {
                selection = GameSlotMenuModel.Selection.BACK;
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            } else if (selection == GameSlotMenuModel.Selection.BACK) {
                selection = GameSlotMenuModel.Selection.DELETE;
                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            }
        }
    }

    public override void OnUpKey() {
        if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
            return;
        }
        // Values 1 to 3 (SLOT_2, SLOT_3, BACK) step up by one. From CANCEL or DELETE the cursor
        // jumps to SLOT_3. At SLOT_1, Up does nothing, whereas Down wraps around.
        if (selection > GameSlotMenuModel.Selection.SLOT_1 && selection <= GameSlotMenuModel.Selection.BACK) {
            selection--;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else if (selection == GameSlotMenuModel.Selection.CANCEL || selection == GameSlotMenuModel.Selection.DELETE) {
            selection = GameSlotMenuModel.Selection.SLOT_3;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        }
    }

    /// <summary>
    /// The arrow handlers compare and increment these values, so the slots must stay 0 to 2 and
    /// BACK must stay 3.
    /// </summary>
    public enum Selection {
        SLOT_1,
        SLOT_2,
        SLOT_3,
        BACK,
        DELETE,
        CANCEL
    }

    /// <summary>
    /// Looks up its UI objects by name once, and GameObject.Find skips inactive objects, so the
    /// constructor activates the menu panels before searching.
    /// </summary>
    public class GameSlotMenuView : MenuView {
        private Image cursor;
        private GameSlotMenuModel model;
        private Text slot1Text;
        private Text slot2Text;
        private Text slot3Text;
        private Text backText;
        private Text deleteText;

        public GameSlotMenuView(GameSlotMenuModel model) {
            model.gm.TitleScreenMenus.SetActive(true);
            model.gm.uiManager.gameSlotMenu.SetActive(true);
            cursor = GameObject.Find("GameSlotMenuCursor").GetComponent<Image>();
            slot1Text = GameObject.Find("GameSlotMenuText1").GetComponent<Text>();
            slot2Text = GameObject.Find("GameSlotMenuText2").GetComponent<Text>();
            slot3Text = GameObject.Find("GameSlotMenuText3").GetComponent<Text>();
            backText = GameObject.Find("GameSlotMenuBackText").GetComponent<Text>();
            deleteText = GameObject.Find("GameSlotMenuDeleteText").GetComponent<Text>();
            this.model = model;
        }

        /// <summary>
        /// An empty or deleted slot reads NEW.GAME. Otherwise it shows the level name, then a line
        /// with cookies and play time, then a line with mode and difficulty. {0:D2} pads hours and
        /// minutes to two digits, so 1 h 5 min shows as 01:05.
        /// </summary>
        private void UpdateSlotText(GameData gameData, Text slotText) {
            if (gameData == null || gameData.deleted) {
                slotText.text = Util.Localize("NEW.GAME");
                return;
            }
            string text = LocalizationHelper.LocalizeLevelDisplayName(gameData.currentLevelDisplayName);
            slotText.text = string.Concat(new object[] {
                text,
                "\n  ",
                Util.Localize("COOKIES"),
                " ",
                gameData.cookies,
                "    ",
                Util.Localize("TIME.PLAYED"),
                " ",
                string.Format("{0:D2}:{1:D2}", gameData.playTime.Hours, gameData.playTime.Minutes),
                "\n  ",
                gameData.GetGameModeString(),
                " (",
                gameData.GetDifficultyString(),
                ")"
            });
        }

        /// <summary>
        /// Re-applies everything from the model on every call, so changes to the model need no
        /// explicit refresh.
        /// </summary>
        public override void Update() {
            model.gm.TitleScreenMenus.SetActive(true);
            model.gm.uiManager.gameSlotMenu.SetActive(true);
            UpdateSlotText(SaveLoadManager.saveGame[0], slot1Text);
            UpdateSlotText(SaveLoadManager.saveGame[1], slot2Text);
            UpdateSlotText(SaveLoadManager.saveGame[2], slot3Text);
            if (model.deleteMode) {
                // Delete mode uses a different blueBalloon sprite for the cursor than normal mode.
                cursor.sprite = model.gm.spriteManager.blueBalloon[7];
                deleteText.enabled = false;
                backText.text = Util.Localize("CANCEL");
            } else {
                cursor.sprite = model.gm.spriteManager.blueBalloon[8];
                deleteText.enabled = true;
                backText.text = Util.Localize("BACK");
            }
            // The position is copied out, edited per selection and written back, because
            // anchoredPosition is a struct value. BACK and CANCEL sit 10 units apart since CANCEL
            // is drawn on the same backText label.
            Vector2 anchoredPosition = cursor.rectTransform.anchoredPosition;
            if (model.selection == GameSlotMenuModel.Selection.SLOT_1) {
                anchoredPosition.x = -513f;
                anchoredPosition.y = 221f;
            } else if (model.selection == GameSlotMenuModel.Selection.SLOT_2) {
                anchoredPosition.x = -513f;
                anchoredPosition.y = -2f;
            } else if (model.selection == GameSlotMenuModel.Selection.SLOT_3) {
                anchoredPosition.x = -513f;
                anchoredPosition.y = -217f;
            } else if (model.selection == GameSlotMenuModel.Selection.BACK) {
                anchoredPosition.x = -338f;
                anchoredPosition.y = -376f;
            } else if (model.selection == GameSlotMenuModel.Selection.CANCEL) {
                anchoredPosition.x = -348f;
                anchoredPosition.y = -376f;
            } else if (model.selection == GameSlotMenuModel.Selection.DELETE) {
                anchoredPosition.x = 80f;
                anchoredPosition.y = -376f;
            }
            cursor.rectTransform.anchoredPosition = anchoredPosition;
        }
    }
}
