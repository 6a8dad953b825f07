/*
 * Drives the title screen's main menu: a row of PLAY, OPTIONS, CREDITS and QUIT moved through with
 * Left and Right, plus a scrolling credits mode. Confirming opens the slot menu, the options menu
 * or a quit query, and each gets a way back to this same instance. Credits mode hides the row,
 * advances creditsY in FixedUpdate, and lets the view interpolate between preCreditsY and creditsY
 * each frame for smooth scrolling; Confirm or a mouse release ends it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LogoMenuModel : MenuModel {
    public LogoMenuModel.Selection selection;
    public bool creditsMode;
    /// <summary>
    /// preCreditsY and creditsY hold the credits position before and after the latest fixed step,
    /// and the view interpolates between the two.
    /// </summary>
    public float preCreditsY;
    public float creditsY;
    /// <summary>
    /// Generated on the first entry into credits and kept for later visits.
    /// </summary>
    public string creditsText;
    /// <summary>
    /// Scroll start position; every entry into credits resets both Y values to it.
    /// </summary>
    public float creditsStartY = -1568.3f;

    public LogoMenuModel(GameMaster gm) : base(gm) {
    }

    public override MenuView GetView() {
        if (view == null) view = new LogoMenuModel.LogoMenuView(this);
        return view;
    }

    /// <summary>
    /// Cancel has no effect on this menu.
    /// </summary>
    public override void OnCancel() {
    }

    public override void OnConfirm() {
        // This check comes before the fade-out guard, so Confirm always ends credits whatever
        // entry is selected, and the state returns to LOGO.
        if (creditsMode) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO;
            creditsMode = false;
            return;
        }
        if (gm.titleScreen.state == TitleScreenModel.TitleScreenState.LOGO_FADE_OUT) {
            return;
        }
        if (selection == LogoMenuModel.Selection.QUIT) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // The yes/no query replaces this menu; Yes quits the application and No reinstalls
            // this instance.
            gm.titleScreen.menu = new YesNoQueryModel(gm, Util.Localize("ARE.YOU.SURE.YOU.WANT.TO.QUIT"), QuitGame, ReturnToLogoMenu);
        } else if (selection == LogoMenuModel.Selection.PLAY) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.titleScreen.menu = new GameSlotMenuModel(gm);
        } else if (selection == LogoMenuModel.Selection.OPTIONS) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // The options menu gets a setter that installs its submenus as the title screen's
            // menu. Passing false turns its fourth row into the language selector instead of
            // difficulty.
            gm.titleScreen.menu = new OptionsMenuModel(gm, ReturnToLogoMenu, (MenuModel m) => {
                gm.titleScreen.menu = m;
            }, false);
        } else if (selection == LogoMenuModel.Selection.CREDITS) {
            gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            gm.titleScreen.state = TitleScreenModel.TitleScreenState.NO_LOGO;
            creditsMode = true;
            // Both Y values start equal, so the first interpolated frame does not jump.
            creditsY = creditsStartY;
            preCreditsY = creditsY;
            if (creditsText == null) {
                creditsText = CreditsModule.GenerateCreditText();
            }
        }
    }

    public void QuitGame() {
        Application.Quit();
    }

    public void ReturnToLogoMenu() {
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
        gm.titleScreen.menu = this;
    }

    /// <summary>
    /// Up and Down do nothing because the entries form a single row.
    /// </summary>
    public override void OnDownKey() {
    }

    public override void OnLeftKey() {
        if (creditsMode) {
            return;
        }
        // Left from PLAY wraps to QUIT, and Right from QUIT wraps to PLAY.
        if (selection > LogoMenuModel.Selection.PLAY) {
            selection--;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else {
            selection = LogoMenuModel.Selection.QUIT;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        }
    }

    public override void OnRightKey() {
        if (creditsMode) {
            return;
        }
        if (selection < LogoMenuModel.Selection.QUIT) {
            selection++;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        } else {
            selection = LogoMenuModel.Selection.PLAY;
            gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
        }
    }

    public override void OnUpKey() {
    }

    public override void FixedUpdate() {
        base.FixedUpdate();
        if (creditsMode) {
            preCreditsY = creditsY;
            // Adds 2 units scaled by deltaTime / fixedDeltaTime, so when the two are equal the
            // credits rise exactly 2 units per call.
            creditsY += Time.deltaTime / Time.fixedDeltaTime * 2f;
            // A mouse release ends credits only once creditsY exceeds creditsStartY + 10
            // (−1558.3). At 2 units per step that takes about six steps.
            if (Input.GetMouseButtonUp(0) && creditsY > creditsStartY + 10f) {
                gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
                gm.titleScreen.state = TitleScreenModel.TitleScreenState.LOGO;
                creditsMode = false;
            }
        }
    }

    public enum Selection {
        PLAY,
        OPTIONS,
        CREDITS,
        QUIT
    }

    public class LogoMenuView : MenuView {
        private LogoMenuModel model;
        public Text playGameText;
        public Text optionsText;
        public Text creditsText;
        public Text quitText;
        public Text creditsBox;
        public Image cursor;

        public LogoMenuView(LogoMenuModel model) {
            model.gm.TitleScreenMenus.SetActive(true);
            model.gm.uiManager.logoMenu.SetActive(true);
            playGameText = GameObject.Find("PlayGameText").GetComponent<Text>();
            optionsText = GameObject.Find("OptionsText").GetComponent<Text>();
            creditsText = GameObject.Find("CreditsText").GetComponent<Text>();
            quitText = GameObject.Find("QuitText").GetComponent<Text>();
            cursor = GameObject.Find("MainLogoMenuCursor").GetComponent<Image>();
            creditsBox = GameObject.Find("CreditsBox").GetComponent<Text>();
            this.model = model;
        }

        public override void Update() {
            model.gm.TitleScreenMenus.SetActive(true);
            model.gm.uiManager.logoMenu.SetActive(true);
            Color transparent;
            // One colour parsed from a hex string is applied to all five texts on every frame.
            ColorUtility.TryParseHtmlString("#52CCDFFF", out transparent);
            playGameText.color = transparent;
            optionsText.color = transparent;
            creditsText.color = transparent;
            quitText.color = transparent;
            creditsBox.color = transparent;
            creditsBox.text = model.creditsText;
            playGameText.enabled = !model.creditsMode;
            optionsText.enabled = !model.creditsMode;
            creditsText.enabled = !model.creditsMode;
            quitText.enabled = !model.creditsMode;
            cursor.enabled = !model.creditsMode;
            creditsBox.enabled = model.creditsMode;
            Vector3 creditsPosition = creditsBox.rectTransform.anchoredPosition;
            // This is the fraction of the current fixed step already elapsed. For example, halfway
            // through a step it is 0.5, which places the credits midway between preCreditsY and
            // creditsY. Vector2.Lerp clamps the fraction to the range 0 to 1.
            float timeSinceFixedStep = UnityEngine.Time.time - UnityEngine.Time.fixedTime;
            creditsPosition = Vector2.Lerp(new Vector2(creditsPosition.x, model.preCreditsY), new Vector2(creditsPosition.x, model.creditsY), timeSinceFixedStep / Time.fixedDeltaTime);
            creditsBox.rectTransform.anchoredPosition = creditsPosition;
            Vector2 cursorPosition = cursor.rectTransform.anchoredPosition;
            if (model.selection == LogoMenuModel.Selection.PLAY) {
                cursorPosition.x = -636f;
                cursorPosition.y = -379f;
            } else if (model.selection == LogoMenuModel.Selection.OPTIONS) {
                cursorPosition.x = -316f;
                cursorPosition.y = -379f;
            } else if (model.selection == LogoMenuModel.Selection.CREDITS) {
                cursorPosition.x = 57f;
                cursorPosition.y = -379f;
            } else {
                cursorPosition.x = 460f;
                cursorPosition.y = -379f;
            }
            cursor.rectTransform.anchoredPosition = cursorPosition;
        }
    }
}
