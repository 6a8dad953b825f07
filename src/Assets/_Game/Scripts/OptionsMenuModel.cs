/*
 * Shows the options menu and routes to the video, audio, controls and difficulty submenus, or lets
 * the fourth row cycle the game's language. The menu never installs a menu itself: each submenu
 * change goes through the caller's setMenu delegate. Each submenu receives ReturnToOptionsMenu,
 * which hands this same instance back to setMenu, and leaving calls the caller's onCancel. The
 * showDifficulty flag decides what the fourth row does, and the nested view reads it on every
 * frame to relabel that row. Difficulty changes pass through a yes/no query, and the two easiest
 * settings block unlocks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class OptionsMenuModel : MenuModel {
    /// <summary>
    /// The cursor starts on GO_BACK, so an immediate Confirm leaves the menu.
    /// </summary>
    public OptionsMenuModel.Selection selection = OptionsMenuModel.Selection.GO_BACK;

    /// <summary>
    /// Supplied by the caller and decides where a menu is installed; LogoMenuModel, for example,
    /// passes a setter for the title screen's menu.
    /// </summary>
    private Action<MenuModel> setMenu;
    private Action onCancel;
    /// <summary>
    /// True makes the fourth row open the difficulty menu; false turns that row into the language
    /// selector.
    /// </summary>
    private bool showDifficulty;

    /// <summary>
    /// Parallel to languageNames: index i in both arrays must describe the same language. These
    /// codes are what CycleLanguage stores in the settings and passes to the I2
    /// LocalizationManager.
    /// </summary>
    private string[] languageCodes = new string[] {
        "en", "es", "fr", "de", "pt-BR", "ru"
    };

    private string[] languageNames = new string[] {
        "English", "Español", "Français", "Deutsch", "Português (BR)", "Русский"
    };

    public OptionsMenuModel(GameMaster gm, Action onCancel, Action<MenuModel> setMenu, bool showDifficulty) : base(gm) {
        this.setMenu = setMenu;
        this.onCancel = onCancel;
        this.showDifficulty = showDifficulty;
    }

    public override MenuView GetView() {
        if (view == null) view = new OptionsMenuView(this);
        return view;
    }

    /// <summary>
    /// Cancel leaves from any row, not only from GO_BACK.
    /// </summary>
    public override void OnCancel() {
        LocalizationHelper.LoadLocalizationKey();
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        onCancel();
    }

    public override void OnConfirm() {
        if (selection == OptionsMenuModel.Selection.GO_BACK) {
            LocalizationHelper.LoadLocalizationKey();
            onCancel();
        } else if (selection == OptionsMenuModel.Selection.VIDEO_OPTIONS) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            VideoMenuModel videoMenuModel = new VideoMenuModel(gm, ReturnToOptionsMenu);
            videoMenuModel.InitializeValues();
            setMenu(videoMenuModel);
        } else if (selection == OptionsMenuModel.Selection.AUDIO_OPTIONS) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            AudioMenuModel audioMenuModel = new AudioMenuModel(gm, ReturnToOptionsMenu);
            audioMenuModel.InitializeValues();
            setMenu(audioMenuModel);
        } else if (selection == OptionsMenuModel.Selection.CONTROLS) {
            LocalizationHelper.LoadLocalizationKey();
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            ControlsMenuModel controlsMenuModel = new ControlsMenuModel(gm, ReturnToOptionsMenu);
            controlsMenuModel.InitializeValues();
            setMenu(controlsMenuModel);
        } else if (selection == OptionsMenuModel.Selection.DIFFICULTY && showDifficulty) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            DifficultyMenuModel difficultMenuModel = new DifficultyMenuModel(gm, ReturnToOptionsMenu, new Action<GameData.DifficultyEnum>(StartSetDifficulty));
            setMenu(difficultMenuModel);
        } else if (selection == OptionsMenuModel.Selection.DIFFICULTY && !showDifficulty) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            CycleLanguage(true);
        }
    }

    /// <summary>
    /// The confirmation question is chosen here. Either of the two easiest settings shows the
    /// unlock warning, but only while unlocks are not yet blocked; once they are blocked, the
    /// generic question is used.
    /// </summary>
    public void StartSetDifficulty(GameData.DifficultyEnum difficulty) {
        string query = Util.Localize("CHANGE.DIFFICULTY.SETTING");
        if (difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || difficulty == GameData.DifficultyEnum.Ridiculously_Easy) {
            if (!gm.gameData.unlocksBlocked) {
                query = Util.Localize("NEW.MODES.WONT.BE.UNLOCKABLE.CONTINUE");
            }
        }
        // Yes applies the difficulty, and No builds a fresh difficulty menu. The query is assigned
        // to gm.pauseMenu directly rather than through setMenu.
        YesNoQueryModel yesNoQueryModel = new YesNoQueryModel(gm, query, delegate () {
            FinishSetDifficulty(difficulty);
        }, ReturnToDifficultyMenu);
        gm.pauseMenu = yesNoQueryModel;
    }

    /// <summary>
    /// Choosing either easiest difficulty sets unlocksBlocked, and nothing here sets it back to
    /// false, so choosing a harder setting afterwards leaves unlocks blocked.
    /// </summary>
    public void FinishSetDifficulty(GameData.DifficultyEnum difficulty) {
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        gm.gameData.difficulty = difficulty;
        if (gm.gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gm.gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy) {
            gm.gameData.unlocksBlocked = true;
        }
        ReturnToOptionsMenu();
    }

    public void ReturnToDifficultyMenu() {
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        DifficultyMenuModel difficultyMenuModel = new DifficultyMenuModel(gm, ReturnToOptionsMenu, new Action<GameData.DifficultyEnum>(StartSetDifficulty));
        setMenu(difficultyMenuModel);
    }

    public void ReturnToOptionsMenu() {
        setMenu(this);
    }

    /// <summary>
    /// Down wraps from GO_BACK to VIDEO_OPTIONS and Up wraps the other way. All five rows are
    /// reachable whatever showDifficulty is.
    /// </summary>
    public override void OnDownKey() {
        if (selection < OptionsMenuModel.Selection.GO_BACK) {
            selection++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        selection = OptionsMenuModel.Selection.VIDEO_OPTIONS;
        gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
    }

    /// <summary>
    /// Left and Right act only on the language row, stepping back or forward through the languages.
    /// </summary>
    public override void OnLeftKey() {
        if (selection == OptionsMenuModel.Selection.DIFFICULTY && !showDifficulty) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            CycleLanguage(false);
        }
    }

    public override void OnRightKey() {
        if (selection == OptionsMenuModel.Selection.DIFFICULTY && !showDifficulty) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            CycleLanguage(true);
        }
    }

    public override void OnUpKey() {
        if (selection > OptionsMenuModel.Selection.VIDEO_OPTIONS) {
            selection--;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        selection = OptionsMenuModel.Selection.GO_BACK;
        gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
    }

    /// <summary>
    /// Does nothing when STEAM_DEMO_MODE is set. Otherwise it finds the current code's index, steps
    /// one forward or back with wrap-around, applies the result and saves. For example, "fr" is
    /// index 2 and next gives 3 ("de"), while previous from "en" (0) wraps to 5 ("ru"). A code not
    /// in the list counts as index 0, so next gives "es".
    /// </summary>
    private void CycleLanguage(bool next) {
        if (gm.STEAM_DEMO_MODE) {
            return;
        }
        int languageIndex = 0;
        for (int i = 0; i < languageCodes.Length; i++) {
            if (languageCodes[i] == gm.settingsData.languageCode) {
                languageIndex = i;
            }
        }
        if (next) {
            languageIndex++;
            if (languageIndex >= languageCodes.Length) {
                languageIndex = 0;
            }
        } else {
            languageIndex--;
            if (languageIndex < 0) {
                languageIndex = languageCodes.Length - 1;
            }
        }
        // The settings are saved on every step, not when the menu closes.
        gm.settingsData.languageCode = languageCodes[languageIndex];
        LocalizationManager.CurrentLanguageCode = gm.settingsData.languageCode;
        SettingsData.SaveSettingsData(gm.settingsData);
    }

    /// <summary>
    /// Returns the display name at the stored code's index, falling back to languageNames[0] when
    /// the code is not in the list.
    /// </summary>
    public string GetLanguageName() {
        int languageIndex = 0;
        for (int i = 0; i < languageCodes.Length; i++) {
            if (languageCodes[i] == gm.settingsData.languageCode) {
                languageIndex = i;
            }
        }
        return languageNames[languageIndex];
    }

    public enum Selection {
        VIDEO_OPTIONS,
        AUDIO_OPTIONS,
        CONTROLS,
        DIFFICULTY,
        GO_BACK
    }

    public class OptionsMenuView : MenuView {
        private Image cursor;
        private OptionsMenuModel model;
        private Text difficultyText;

        /// <summary>
        /// GameObject.Find skips inactive objects, so the options panel is activated before the
        /// lookups.
        /// </summary>
        public OptionsMenuView(OptionsMenuModel model) {
            model.gm.TitleScreenMenus.SetActive(true);
            model.gm.uiManager.optionsMenu.SetActive(true);
            cursor = GameObject.Find("OptionsMenuCursor").GetComponent<Image>();
            difficultyText = GameObject.Find("OptionsMenuOption4Text").GetComponent<Text>();
            this.model = model;
        }

        public override void Update() {
            model.gm.TitleScreenMenus.SetActive(true);
            model.gm.uiManager.optionsMenu.SetActive(true);
            // The conditional covers the whole concatenation. With showDifficulty the row reads
            // DIFFICULTY; otherwise it reads LANGUAGE: followed by the current language name,
            // which is re-read every frame and so follows each cycle.
            difficultyText.text = model.showDifficulty ? Util.Localize("DIFFICULTY") : Util.Localize("LANGUAGE") + ": " + model.GetLanguageName();
            Vector2 anchoredPosition = cursor.rectTransform.anchoredPosition;
            // The four main rows sit 100 units apart at x −559, from y 150 down to −150, and
            // GO_BACK has its own position below them.
            if (model.selection == OptionsMenuModel.Selection.VIDEO_OPTIONS) {
                anchoredPosition.x = -559f;
                anchoredPosition.y = 150f;
            } else if (model.selection == OptionsMenuModel.Selection.AUDIO_OPTIONS) {
                anchoredPosition.x = -559f;
                anchoredPosition.y = 50f;
            } else if (model.selection == OptionsMenuModel.Selection.CONTROLS) {
                anchoredPosition.x = -559f;
                anchoredPosition.y = -50f;
            } else if (model.selection == OptionsMenuModel.Selection.DIFFICULTY) {
                anchoredPosition.x = -559f;
                anchoredPosition.y = -150f;
            } else if (model.selection == OptionsMenuModel.Selection.GO_BACK) {
                anchoredPosition.x = -181.5f;
                anchoredPosition.y = -285f;
            }
            cursor.rectTransform.anchoredPosition = anchoredPosition;
        }
    }
}
