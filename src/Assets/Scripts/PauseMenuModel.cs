/*
 * Drives the in-game pause menu. The arrow keys move a selection over five entries, and confirming
 * either resumes play or replaces gm.pauseMenu with a submenu or a yes/no prompt. Each submenu
 * gets a callback that puts this same instance back into gm.pauseMenu, so the cursor position
 * survives a round trip. PauseMenuView reads the selection on each Update to place the cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuModel : MenuModel
{
    public PauseMenuModel(GameMaster gm) : base(gm)
    {
    }

    /// <summary>
    /// Creates the view on the first request and reuses it afterwards.
    /// </summary>
    public override MenuView GetView()
    {
        if (this.view == null)
        {
            this.view = new PauseMenuModel.PauseMenuView(this);
        }
        return this.view;
    }

    /// <summary>
    /// Cancel resumes play directly and plays no sound of its own, unlike confirming a submenu.
    /// </summary>
    public override void OnCancel()
    {
        this.gm.ResumePausedGame();
    }

    /// <summary>
    /// Moves up one entry and wraps from the top entry, VIDEO_OPTIONS, to the last entry, RESUME.
    /// </summary>
    public override void OnUpKey()
    {
        if (this.selection > PauseMenuModel.Selection.VIDEO_OPTIONS)
        {
            this.selection--;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        this.selection = PauseMenuModel.Selection.RESUME;
        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
    }

    /// <summary>
    /// Moves down one entry and wraps from RESUME back to VIDEO_OPTIONS. Both directions rely on
    /// the enum values being consecutive.
    /// </summary>
    public override void OnDownKey()
    {
        if (this.selection < PauseMenuModel.Selection.RESUME)
        {
            this.selection++;
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
            return;
        }
        this.selection = PauseMenuModel.Selection.VIDEO_OPTIONS;
        this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.clickSound, 1f, 1f, 1f, 1f, true);
    }

    /// <summary>
    /// The menu is a single column, so horizontal input is ignored here and in OnRightKey.
    /// </summary>
    public override void OnLeftKey()
    {
    }

    public override void OnRightKey()
    {
    }

    public override void OnConfirm()
    {
        // Resuming plays no confirm sound, matching OnCancel.
        if (this.selection == PauseMenuModel.Selection.RESUME)
        {
            this.gm.ResumePausedGame();
            return;
        }
        if (this.selection == PauseMenuModel.Selection.RETURN_TO_MAIN_MENU)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            // Quitting requires a second confirmation. A yes runs QuitGame, and a no restores this
            // menu with RETURN_TO_MAIN_MENU still selected.
            this.gm.pauseMenu = new YesNoQueryModel(this.gm, Util.Localize("QUIT.AND.RETURN.TO.THE.MAIN.MENU"), delegate
            {
                this.QuitGame();
            }, delegate
            {
                this.ReturnToPauseMenu();
            });
            return;
        }
        if (this.selection == PauseMenuModel.Selection.VIDEO_OPTIONS)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            VideoMenuModel videoMenuModel = new VideoMenuModel(this.gm, delegate
            {
                this.ReturnToPauseMenu();
            });
            // Each options submenu is initialized before it replaces gm.pauseMenu. Its callback
            // returns control to this instance.
            videoMenuModel.InitializeValues();
            this.gm.pauseMenu = videoMenuModel;
            return;
        }
        if (this.selection == PauseMenuModel.Selection.AUDIO_OPTIONS)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            AudioMenuModel audioMenuModel = new AudioMenuModel(this.gm, delegate
            {
                this.ReturnToPauseMenu();
            });
            audioMenuModel.InitializeValues();
            this.gm.pauseMenu = audioMenuModel;
            return;
        }
        if (this.selection == PauseMenuModel.Selection.CONTROLS)
        {
            this.gm.soundManager.PlayGlobalSound(this.gm.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
            ControlsMenuModel controlsMenuModel = new ControlsMenuModel(this.gm, delegate
            {
                this.ReturnToPauseMenu();
            });
            controlsMenuModel.InitializeValues();
            this.gm.pauseMenu = controlsMenuModel;
            return;
        }
    }

    /// <summary>
    /// Clears the paused state first, then starts the title screen.
    /// </summary>
    public void QuitGame()
    {
        this.gm.ResumePausedGame();
        this.gm.StartTitleScreen();
    }

    /// <summary>
    /// Reinstalls this existing instance rather than a new one, so the selection and cached view
    /// carry over.
    /// </summary>
    public void ReturnToPauseMenu()
    {
        this.gm.pauseMenu = this;
    }

    /// <summary>
    /// The cursor starts on RESUME, so an immediate confirm unpauses.
    /// </summary>
    public PauseMenuModel.Selection selection = PauseMenuModel.Selection.RESUME;

    public enum Selection
    {
        VIDEO_OPTIONS,
        AUDIO_OPTIONS,
        CONTROLS,
        RETURN_TO_MAIN_MENU,
        RESUME
    }

    public class PauseMenuView : MenuView
    {
        public PauseMenuView(PauseMenuModel model)
        {
            model.gm.uiManager.pauseMenu.SetActive(true);
            this.cursor = GameObject.Find("PauseMenuCursor").GetComponent<Image>();
            this.model = model;
        }

        /// <summary>
        /// Keeps the panel active and moves the cursor. The four option rows use the same positions
        /// as the music menu's song rows, and RESUME sits on the bottom row at y = -285.
        /// </summary>
        public override void Update()
        {
            this.model.gm.uiManager.pauseMenu.SetActive(true);
            Vector2 anchoredPosition = this.cursor.rectTransform.anchoredPosition;
            if (this.model.selection == PauseMenuModel.Selection.VIDEO_OPTIONS)
            {
                anchoredPosition.x = -559f;
                anchoredPosition.y = 150f;
            }
            else if (this.model.selection == PauseMenuModel.Selection.AUDIO_OPTIONS)
            {
                anchoredPosition.x = -559f;
                anchoredPosition.y = 50f;
            }
            else if (this.model.selection == PauseMenuModel.Selection.CONTROLS)
            {
                anchoredPosition.x = -559f;
                anchoredPosition.y = -50f;
            }
            else if (this.model.selection == PauseMenuModel.Selection.RETURN_TO_MAIN_MENU)
            {
                anchoredPosition.x = -559f;
                anchoredPosition.y = -150f;
            }
            else if (this.model.selection == PauseMenuModel.Selection.RESUME)
            {
                anchoredPosition.x = -181.5f;
                anchoredPosition.y = -285f;
            }
            this.cursor.rectTransform.anchoredPosition = anchoredPosition;
        }

        private Image cursor;

        private PauseMenuModel model;
    }
}
