/*
 * Runs the game's top-level lifecycle from one Unity component. Start loads settings, lock data
 * and localization, sets up the sound, sprite and UI managers, then opens either the title screen
 * or the level-builder scene sweep. The game moves between three modes, a level, the world map and
 * the title screen; StartLevel, StartWorldMap and StartTitleScreen each call CleanPreviousMode to
 * undraw and drop the outgoing mode before installing the next. Update and FixedUpdate send each
 * frame's work to the pause menu or to the live mode, and FixedUpdate also starts a level once the
 * AsynchronousLoad coroutine raises isLevelReadyToStart. The many HandleClick_/HandleHover_
 * methods are UI event targets that set a menu model's selection and, for clicks, call its
 * OnConfirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using I2.Loc;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Galaxy.Api;

/// <summary>
/// Derives from Singleton&lt;GameMaster&gt;. Menu and mode models receive this instance through
/// their constructors (new TitleScreenModel(this), new InventoryMenuModel(this) and so on), and the
/// managers receive it through SetAudioSources, Initialize and Apply, so the public fields below
/// are the state those objects share.
/// </summary>
public class GameMaster : Singleton<GameMaster>
{
  /// <summary>
  /// When true, Start skips the title screen and sweeps build-index scenes 1 to
  /// maxLevelBuilderLevel to collect sprite managers, then opens LEVEL_BUILDER_LEVEL. FixedUpdate
  /// also sends the isLevelReadyToStart hand-off to LoadNextLevelBuilderLevel instead of
  /// BeginStartedLevel, and Update keeps the system cursor visible.
  /// </summary>
  public bool LEVEL_BUILDER_MODE;
  public bool DEMO_MODE;
  /// <summary>
  /// Start checks this after applying the saved language and sets the language code to "en", so in
  /// this mode the saved choice never takes effect.
  /// </summary>
  public bool STEAM_DEMO_MODE;
  public bool BETA_MODE;
  /// <summary>
  /// Turns on the function-key toggles at the end of Update: F7 INVULNERABLE, F8 SHOW_HUD, F10
  /// SHOW_DEBUG, F11 cookies and F12 the mode unlocks.
  /// </summary>
  public bool QA_MODE;
  /// <summary>
  /// Flipped by F7 when QA_MODE is on.
  /// </summary>
  public bool INVULNERABLE;

  /// <summary>
  /// Path under Resources/Levels of the level that StartLevelBuilder loads and draws after the
  /// sprite sweep has finished.
  /// </summary>
  public string LEVEL_BUILDER_LEVEL = "Game1/NormalMode/AlabamaIntro";

  public const float MIN_Y_VELOCITY = -14;

  /// <summary>
  /// SHOW_DEBUG and SHOW_HUD start true and can be flipped by F10 and F8 in QA mode.
  /// </summary>
  public bool SHOW_DEBUG = true;
  public bool SHOW_HUD = true;

  public Transform backdropPrefab;
  public Transform chrisPrefab;
  public Transform tilePrefab;
  public Transform decalPrefab;
  public Transform collectablePrefab;
  public Transform monsterPrefab;
  public Transform particlePrefab;
  public Transform spellPrefab;

  public GameObject levelBuilderPanel;
  /// <summary>
  /// Main camera. Enforce16x9AspectRatio letterboxes its viewport rect, GetCameraRect reads its
  /// world-space bounds, and Start pulls the bloom and darkness-punch-out effects from its
  /// components.
  /// </summary>
  public Camera camera;
  public Camera guiCamera;
  /// <summary>
  /// Only its ScreenFader component is used; Start stores that component in faderController.
  /// </summary>
  public Component fader;
  public BloomOptimized bloomEffect;
  public DarknessPunchOut darknessPunchOutEffect;
  public AudioMixerGroup reverbMixerGroup;

  public Canvas canvas;

  /// <summary>
  /// Rewired player 0, set in Start. FixedUpdate polls its "Menu" button to pause, settings are
  /// loaded against it, and RestoreDefaultControls reloads its controller maps.
  /// </summary>
  public Player player;

  /// <summary>
  /// Progress for the current save slot. It stays null until a Start*Game method or LoadGame runs,
  /// which is why the F11 key and GetHintText test it for null.
  /// </summary>
  public GameData gameData;
  public SettingsData settingsData;
  public LockData lockData;

  /// <summary>
  /// Slot chosen on the title screen. Each Start*Game method copies it into gameData.slotNumber,
  /// and every later save uses that copy.
  /// </summary>
  public int currentSlot;

  /// <summary>
  /// Active level, or null while the world map or title screen is up. StartLevel assigns it before
  /// the level's scene has finished loading, so isLoadingLevel guards it until BeginStartedLevel
  /// draws it.
  /// </summary>
  public LevelModel level;
  /// <summary>
  /// Resource path of the active level. SaveProvisionalCookies uses it as the key into the cookie
  /// dictionaries, and CleanPreviousMode resets it to empty.
  /// </summary>
  public string levelName;
  /// <summary>
  /// Set in Start (normal mode), in StartLevelBuilder and in CalculateWordCount. StartLevel needs
  /// it, so levels can only start after one of these has run.
  /// </summary>
  private LevelLoader levelLoader;
  public ScreenFader faderController;
  public SpriteManager spriteManager;
  public SoundManager soundManager;
  public LevelBuilder levelBuilder;
  public UIManager uiManager;

  /// <summary>
  /// Number of build-index scenes swept in level-builder mode. GetLevelBuilderSprites maps indices
  /// 1 to 12 onto the twelve sprite fields of levelBuilder.
  /// </summary>
  private int maxLevelBuilderLevel = 12;
  /// <summary>
  /// Raised at the end of AsynchronousLoad and read in FixedUpdate; BeginStartedLevel and
  /// LoadNextLevelBuilderLevel lower it, so each finished load is handled once.
  /// </summary>
  private bool isLevelReadyToStart;
  /// <summary>
  /// True from the start of AsynchronousLoad until the level begins. While it is set, Update and
  /// FixedUpdate skip level.Update and level.FixedUpdate, because the new level is assigned but not
  /// yet drawn.
  /// </summary>
  private bool isLoadingLevel;
  private int currentLevelBuilderLevel;

  /// <summary>
  /// Set by PauseGame and cleared by ResumePausedGame. While it is set, Update only refreshes the
  /// pause-menu UI and FixedUpdate only ticks sound and pauseMenu.
  /// </summary>
  public bool paused;
  /// <summary>
  /// PauseGame returns at once while this is false.
  /// </summary>
  public bool pauseable = true;
  /// <summary>
  /// Menu shown while paused: PauseGame fills it, and the handlers below cast it to options, video,
  /// audio, controls, difficulty and query models, so any menu reached from the pause screen is
  /// kept here. Handlers use pauseMenu ?? titleScreen.menu or pauseMenu ?? level.levelMenu, so this
  /// field wins whenever it is set.
  /// </summary>
  public MenuModel pauseMenu;

  public WorldMapModel worldMap;

  public TitleScreenModel titleScreen;

  public GameObject HUD;

  public GameObject MenuSystem;
  public GameObject TitleScreenMenus;
  public GameObject WorldMapMenus;

  /// <summary>
  /// Screen size captured when the window loses focus. It stays at its default 0 by 0 until the
  /// first focus loss, and OnApplicationFocus checks for that.
  /// </summary>
  private Resolution preFocusResolution;
  /// <summary>
  /// When true, OnApplicationQuit deletes the resolution width and height keys from PlayerPrefs.
  /// </summary>
  public bool changedMonitor;
  /// <summary>
  /// Window size the current letterbox was computed for; CheckForScreenSizeChange compares it
  /// against the live size.
  /// </summary>
  private Vector2 lastScreenSize;
  /// <summary>
  /// One-shot guard so SetupGogGalaxyAchievements sends its request only once per run.
  /// </summary>
  private bool GogGalaxyAchievementsSetup;

  /// <summary>
  /// Startup order matters. The input player must exist before settings are loaded against it, the
  /// language code must be set before LoadLocalizationKey, and sound, sprite and UI managers are
  /// set up before settingsData.Apply(this) runs.
  /// </summary>
  private void Start()
  {
    // Galaxy sign-in is tried only when the manager reports it is initialized. A Galaxy error is
    // logged as a warning and startup goes on.
    if (GogGalaxyManager.IsInitialized()) {
      Debug.Log("Signing user in using Galaxy client...");
      try {
          GalaxyInstance.User().SignInGalaxy();
      } catch (GalaxyInstance.Error e) {
          Debug.LogWarning("SignInGalaxy failed for reason " + e);
      }
    }

    // allow chris to go up to 90 fps
    Application.targetFrameRate = 90;

    // Letterboxes the cameras before the first frame so the title screen opens at 16:9.
    Enforce16x9AspectRatio();

    // Only Rewired player index 0 is used for input in this class.
    player = ReInput.players.GetPlayer(0);

    bloomEffect = camera.GetComponent<BloomOptimized>();
    darknessPunchOutEffect = camera.GetComponent<DarknessPunchOut>();
    faderController = fader.GetComponent<ScreenFader>();

    settingsData = SettingsData.LoadSettingsData(player);

    // A null saved language leaves the I2 Localization current language as it is.
    if (settingsData.languageCode != null)
    {
      LocalizationManager.CurrentLanguageCode = settingsData.languageCode;
    }
    // Runs after the saved language has been applied, so in the Steam demo it overrides it.
    if (STEAM_DEMO_MODE == true)
    {
      LocalizationManager.CurrentLanguageCode = "en";
    }
    LocalizationHelper.LoadLocalizationKey();

    lockData = LockData.LoadLockData();

    // Passes in every AudioSource on this GameObject, then builds the sound manager's lookup
    // tables.
    soundManager.SetAudioSources(this, GetComponents<AudioSource>());
    soundManager.InitializeAccessDictionaries();
    spriteManager.BuildShadingSpritesByNameDictionary();

    uiManager.Initialize(this);

    // Applied only after sound, sprites and UI are ready.
    settingsData.Apply(this);

    // Normal startup hides the builder panel, creates the LevelLoader and opens the title screen.
    // Builder startup finds the scene object named "LevelBuilder" and starts the sprite sweep with
    // currentLevelBuilderLevel still at 0.
    if (LEVEL_BUILDER_MODE == false)
    {
      levelBuilderPanel.SetActive(false);
      levelLoader = new LevelLoader();
      StartTitleScreen();
    }
    else
    {
      GameObject go = GameObject.Find("LevelBuilder");
      levelBuilder = go.GetComponent<LevelBuilder>();
      LoadNextLevelBuilderLevel();
    }

    // Seeds the stored size, so CheckForScreenSizeChange only redoes the letterbox after a real
    // resize.
    lastScreenSize = new Vector2(Screen.width, Screen.height);
  }

  /// <summary>
  /// Each Start*Game method follows the same order: fill the credits, build fresh GameData from the
  /// matching SaveLoadManager factory, copy the title screen's chosen difficulty, block unlocks on
  /// the two easiest difficulties, set the slot, then call StartLevel. StartLevel needs gameData,
  /// so it must come last.
  /// </summary>
  public void StartNormalGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewNormalGameData();
    gameData.difficulty = titleScreen.startDifficulty;
	  // Only Easier_Than_Recommended and Ridiculously_Easy set unlocksBlocked; any other
	  // difficulty keeps the factory's value.
	  if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
	  {
      gameData.unlocksBlocked = true;
	  }
    gameData.slotNumber = currentSlot;

    // Arguments in order: success, save, useDefaultStart, startX, startY, startFacingRight, float
    // state. success=true zeroes deathCount and merges provisional cookies, and save=true writes
    // the slot before the new scene loads.
    StartLevel("Game1/NormalMode/Intro/Alabama", true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
  }

  /// <summary>
  /// Quick start uses its own data factory, begins on the balloon kingdom's main street and passes
  /// startFacingRight as false.
  /// </summary>
  public void StartQuickStartGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewQuickStartGameData();
    gameData.difficulty = titleScreen.startDifficulty;
	  if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
	  {
      gameData.unlocksBlocked = true;
	  }
    gameData.slotNumber = currentSlot;

    // With useDefaultStart true, the level's own start position is what gets saved (StartLevel
    // saves level.chrisStartX/Y), not these zeros.
    StartLevel("Game1/NormalMode/KingdomOfLostBalloons/MainStreet", true, true, true, 0, 0, false, ChrisModel.FloatStateEnum.NORMAL);
  }

  /// <summary>
  /// Same start level and facing as quick start, but with the pre-Egypt data factory.
  /// </summary>
  public void StartPreEgyptGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewPreEgyptGameData();
    gameData.difficulty = titleScreen.startDifficulty;
	  if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
	  {
      gameData.unlocksBlocked = true;
	  }
    gameData.slotNumber = currentSlot;

    StartLevel("Game1/NormalMode/KingdomOfLostBalloons/MainStreet", true, true, true, 0, 0, false, ChrisModel.FloatStateEnum.NORMAL);
  }

  /// <summary>
  /// Pre-vortex data begins on the occupied version of the main street.
  /// </summary>
  public void StartPreVortexGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewPreVortexGameData();
    gameData.difficulty = titleScreen.startDifficulty;
	  if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
	  {
      gameData.unlocksBlocked = true;
	  }
    gameData.slotNumber = currentSlot;

    StartLevel("Game1/NormalMode/KingdomOfLostBalloons/Occupied/MainStreet", true, true, true, 0, 0, false, ChrisModel.FloatStateEnum.NORMAL);
  }

  /// <summary>
  /// End-game data begins on the restored version of the main street.
  /// </summary>
  public void StartEndGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewEndGameData();
    gameData.difficulty = titleScreen.startDifficulty;
    if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
      {
      gameData.unlocksBlocked = true;
      }
    gameData.slotNumber = currentSlot;

    StartLevel("Game1/NormalMode/KingdomOfLostBalloons/Restored/MainStreet", true, true, true, 0, 0, false, ChrisModel.FloatStateEnum.NORMAL);
  }

  /// <summary>
  /// Mean mode reuses normal-game data, marks gameMode as Mean_Mode and begins from the MeanMode
  /// intro level.
  /// </summary>
  public void StartMeanModeGame()
	  {
	  CreditsModule.PopulateCredits();

	  gameData = SaveLoadManager.CreateNewNormalGameData();
    gameData.difficulty = titleScreen.startDifficulty;
    if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
    {
      gameData.unlocksBlocked = true;
    }
    gameData.gameMode = GameData.GameModeEnum.Mean_Mode;
	  gameData.slotNumber = currentSlot;

	  StartLevel("Game1/MeanMode/Intro/Alabama", true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
  }

  /// <summary>
  /// Dev commentary ignores the title screen's difficulty: it always uses Ridiculously_Easy with
  /// unlocks blocked, and it begins at the DevCommentary intro.
  /// </summary>
  public void StartDevCommentaryGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewNormalGameData();
    gameData.difficulty = GameData.DifficultyEnum.Ridiculously_Easy;
    gameData.unlocksBlocked = true;
    gameData.gameMode = GameData.GameModeEnum.Dev_Commentary;
    gameData.slotNumber = currentSlot;

    StartLevel("Game1/DevCommentary/Intro/Alabama", true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
  }
  
  /// <summary>
  /// Uses the same data factory, difficulty handling and starting level as StartPreEgyptGame.
  /// </summary>
  public void StartTestModeGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewPreEgyptGameData();
    gameData.difficulty = titleScreen.startDifficulty;
    if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
    {
      gameData.unlocksBlocked = true;
    }
    gameData.slotNumber = currentSlot;

    StartLevel("Game1/NormalMode/KingdomOfLostBalloons/MainStreet", true, true, true, 0, 0, false, ChrisModel.FloatStateEnum.NORMAL);
  }

  /// <summary>
  /// Demo run: playthrough-demo data and the PlaythroughDemo/Alabama1 level.
  /// </summary>
  public void StartDemoGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewPlaythroughDemoGameData();
    gameData.difficulty = titleScreen.startDifficulty;
	  if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
	  {
      gameData.unlocksBlocked = true;
	  }
    gameData.slotNumber = currentSlot;

    StartLevel("PlaythroughDemo/Alabama1", true, true, true, 0, 0, false, ChrisModel.FloatStateEnum.NORMAL);
  }
  
  /// <summary>
  /// After-Mexico quick-start data, marked Dev_Commentary while keeping the chosen difficulty.
  /// </summary>
  public void StartSpecialTestModeGame()
  {
    CreditsModule.PopulateCredits();

    gameData = SaveLoadManager.CreateNewQuickStartGameDataAfterMexico();
    gameData.difficulty = titleScreen.startDifficulty;
    if (gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended || gameData.difficulty == GameData.DifficultyEnum.Ridiculously_Easy)
    {
      gameData.unlocksBlocked = true;
    }
    gameData.gameMode = GameData.GameModeEnum.Dev_Commentary;
    gameData.slotNumber = currentSlot;

    StartLevel("Game1/NormalMode/KingdomOfLostBalloons/MainStreet", true, true, true, 0, 0, false, ChrisModel.FloatStateEnum.NORMAL);
  }

  /// <summary>
  /// Resumes a saved slot. The string "WORLDMAP", which StartWorldMap writes as the saved level,
  /// selects the world map. Any other value is treated as a level path under Resources/Levels.
  /// </summary>
  public void LoadGame(GameData gameData)
  {
    CreditsModule.PopulateCredits();

    this.gameData = gameData;

    if (this.gameData.currentLevel != "WORLDMAP")
    {
      // Restores the saved position, facing and float state with useDefaultStart false. save=false
      // means loading does not rewrite the slot, while success=true still resets deathCount and
      // merges any provisional cookies in the loaded data.
      StartLevel(this.gameData.currentLevel, true, true, false, gameData.chrisStartX, gameData.chrisStartY, gameData.chrisStartDir, gameData.chrisStartFloatState);
    }
    else
    {
      StartWorldMap();
    }
  }

  /// <summary>
  /// Fits a 16:9 viewport inside the window by shrinking and centering the normalized rects of both
  /// cameras. For 1920x1200 the aspect is 1.6, so ratioChange = 1.6/1.778 = 0.9: height 0.9 and y
  /// 0.05, giving 5% bars above and below. For 2560x1080, ratioChange is 1.333, its inverse is
  /// 0.75: width 0.75 and x 0.125.
  /// </summary>
  public void Enforce16x9AspectRatio()
  {
    float desiredRatio = 16 / 9f;
    float windowAspect = (float)Screen.width / (float)Screen.height;
    float ratioChange = windowAspect / desiredRatio;

    Camera c = this.camera;
    // A window narrower than 16:9 keeps full width and loses height.
    if (ratioChange < 1)
    {
      // Black bars on top & bottom
      Rect rect = c.rect;
      rect.width = 1;
      rect.height = ratioChange;
      rect.x = 0;
      rect.y = (1 - ratioChange) / 2;
      // Match value 0 makes the UI scale with width, which is the dimension left whole in this
      // branch; the other branch uses 1 for height.
      this.canvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
      c.rect = rect;
      guiCamera.rect = rect;
    }
    else
    {
      // Black bars on left and right
      float inverseRatioChange = 1 / ratioChange;
      Rect rect = c.rect;
      rect.width = inverseRatioChange;
      rect.height = 1;
      rect.x = (1 - inverseRatioChange) / 2;
      rect.y = 0;
      this.canvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
      c.rect = rect;
      guiCamera.rect = rect;
    }
  }

  /// <summary>
  /// Called every Update. It redoes the letterbox only when the window size differs from the last
  /// one handled.
  /// </summary>
  private void CheckForScreenSizeChange()
  {
    Vector2 screenSize = new Vector2(Screen.width, Screen.height);
    if (lastScreenSize != screenSize)
    {
      lastScreenSize = screenSize;
      Enforce16x9AspectRatio();
    }
  }

  /// <summary>
  /// Per frame: set cursor visibility, check the letterbox, drive the pause UI or one active mode,
  /// then read the QA keys.
  /// </summary>
  private void Update()
  {
    // The system cursor shows whenever something clickable may be on screen: the level builder, a
    // pause menu, a level's own menu, the title screen, or a world-map query.
    bool showSystemCursor = 
    (
      this.LEVEL_BUILDER_MODE ||
      (pauseMenu != null) ||
      (level != null && level.levelMenu != null) ||
      (this.titleScreen != null) ||
      (this.worldMap != null && this.worldMap.query != null)
    );
    Cursor.visible = showSystemCursor;
    CheckForScreenSizeChange();

    // The else-if chain gives priority to pause, then a fully loaded level, then the world map,
    // then the title screen. While a level is still loading its update is skipped and control
    // falls to the later checks.
    if (paused == true)
    {
      uiManager.UpdatePauseMenu(this, pauseMenu);
    }
    else
      if (level != null && isLoadingLevel == false)
    {
      level.Update();
    }
    else
        if (worldMap != null)
    {
      worldMap.Update();
    }
    else
        if (titleScreen != null)
    {
      titleScreen.Update();
    }

    if (QA_MODE == true)
    {
      if (Input.GetKeyDown(KeyCode.F7))
      {
        INVULNERABLE = !INVULNERABLE;
      }
    
      if (Input.GetKeyDown(KeyCode.F8))
      {
        SHOW_HUD = !SHOW_HUD;
      }
    
      if (Input.GetKeyDown(KeyCode.F10))
      {
        SHOW_DEBUG = !SHOW_DEBUG;
      }
    
      // F11 toggles cookies: any count below MAX_COOKIES jumps to the maximum, and a full count
      // drops to 0.
      if (Input.GetKeyDown(KeyCode.F11) && gameData != null)
      {
        if (gameData.cookies < GameData.MAX_COOKIES)
        {
          gameData.cookies = GameData.MAX_COOKIES;
        }
        else
        {
          gameData.cookies = 0;
        }
      }

      // F12 decides from DevCommentaryUnlocked alone and sets all three unlocks to its opposite,
      // then saves the lock data so the change persists.
      if (Input.GetKeyDown(KeyCode.F12) && lockData != null)
      {
        if (lockData.DevCommentaryUnlocked == false)
        {
          lockData.QuickStartUnlocked = true;
          lockData.MeanModeUnlocked = true;
          lockData.DevCommentaryUnlocked = true;
        }
        else
        {
          lockData.QuickStartUnlocked = false;
          lockData.MeanModeUnlocked = false;
          lockData.DevCommentaryUnlocked = false;
        }
        LockData.SaveLockData(lockData);
      }
    }
  }

  /// <summary>
  /// Fixed-step tick. Sound ticks every step. While paused only pauseMenu ticks. Otherwise the
  /// steps are: check the Menu button, tick the level, hand off a finished load, then tick the
  /// world map and title screen. Unlike Update, these last checks are separate ifs, not an else-if
  /// chain.
  /// </summary>
  private void FixedUpdate()
  {
    soundManager.FixedUpdate();

    if (paused == true)
    {
      pauseMenu.FixedUpdate();
    }
    else
    {
      // paused was false when this branch was entered, so the rest of this step still runs even if
      // PauseGame pauses now. The level gets one more FixedUpdate before the pause takes hold.
      if (player.GetButtonDown("Menu") == true)
      {
        PauseGame();
      }

      if (level != null && isLoadingLevel == false)
      {
        level.FixedUpdate();
      }

      // Receives the hand-off from AsynchronousLoad. In play, the loaded level is drawn and its
      // main script starts. In builder mode, the sweep moves to the next scene.
      if (isLevelReadyToStart == true)
      {
        if (LEVEL_BUILDER_MODE == false)
        {
          BeginStartedLevel();
        }
        else
        {
          LoadNextLevelBuilderLevel();
        }
      }

      if (worldMap != null)
      {
        worldMap.FixedUpdate();
      }

      if (titleScreen != null)
      {
        titleScreen.FixedUpdate();
      }
    }
  }

  /// <summary>
  /// Tears down whichever mode is active, checked in the order level, world map, title screen, and
  /// hands back the outgoing level's sprite set through oldSpriteSet (empty if no level was up).
  /// StartLevel compares that value to decide whether a new scene must load.
  /// </summary>
  private void CleanPreviousMode(string newSpriteSet, out string oldSpriteSet)
  {
    // Always turned off here. StartLevel turns it back on only for dark levels.
    this.darknessPunchOutEffect.enabled = false;

    oldSpriteSet = string.Empty;

    if (level != null)
    {
      level.Undraw();
      oldSpriteSet = level.spriteSet;
      // The level's additive scene is unloaded only when the next sprite set differs, so
      // consecutive levels sharing a set keep their scene. The world map and title screen pass an
      // empty set, which unloads any outgoing level whose set is not empty.
      if (oldSpriteSet != newSpriteSet)
      {
        SceneManager.UnloadSceneAsync(level.GetSceneIndex());
        // Runs right after the unload request, so assets the outgoing level used can be freed.
        Resources.UnloadUnusedAssets();
      }
      // levelName is cleared here, which is why SaveProvisionalCookies must run before this
      // method.
      level = null;
      levelName = string.Empty;
    }
    else
      if (worldMap != null)
    {
      worldMap.Undraw();
      worldMap = null;
    }
    else
        if (titleScreen != null)
    {
      titleScreen.Undraw();
      titleScreen = null;
    }
  }

  /// <summary>
  /// Commits the cookies found in the level being left. The count is added to cookies, and the
  /// found indices listed under levelName are appended to the permanent list, which is created on
  /// first use. Example: cookies 10 and provisionalCookies 3 give 13. AddRange does not filter
  /// duplicates. levelName must still name the level being left.
  /// </summary>
  private void SaveProvisionalCookies()
  {
    gameData.cookies += gameData.provisionalCookies;

    if (gameData.provisionalCookiesFound.ContainsKey(levelName) == true)
    {
      if (gameData.cookiesFound.ContainsKey(levelName) == false)
      {
        gameData.cookiesFound[levelName] = new List<int>();
      }
      gameData.cookiesFound[levelName].AddRange(gameData.provisionalCookiesFound[levelName]);
    }
  }

  /// <summary>
  /// Moves into a level, in this order: request achievements once, set the float state, commit or
  /// drop provisional cookies, parse the level XML, build the LevelModel, save if asked, clean up
  /// the previous mode, install the new level, then either load its scene in the background or
  /// start it at once.
  /// </summary>
  public void StartLevel(string levelName, bool success, bool save, bool useDefaultStart, float startX, float startY, bool startFacingRight, ChrisModel.FloatStateEnum initialFloatState)
  {
    SetupGogGalaxyAchievements();

    gameData.floatState = initialFloatState;

    // When success is false, deathCount is kept and the provisional cookies are not committed; the
    // clears below then throw them away.
    if (success == true)
    {
      gameData.deathCount = 0;
      SaveProvisionalCookies();
    }

    gameData.provisionalCookies = 0;
    gameData.provisionalCookiesFound.Clear();

    // levelName must name a TextAsset under Resources/Levels, such as
    // "Game1/NormalMode/Intro/Alabama".
    TextAsset xmlAsset = (TextAsset)Resources.Load("Levels/" + levelName);

    XmlDocument xmlDoc = new XmlDocument();
    xmlDoc.LoadXml(xmlAsset.text);

    // The new model is built while the old mode is still live, so the old level's sprite set can
    // still be read in CleanPreviousMode.
    LevelModel level = levelLoader.LoadLevel(this, xmlDoc, useDefaultStart, startX, startY, startFacingRight, initialFloatState, levelName);

    if (save == true)
    {
      // Saves the start the loader settled on (level.chrisStartX and so on), not the raw
      // startX/startY arguments. This way a level entered with useDefaultStart saves its real
      // spawn point.
      SaveLoadManager.SaveGame(gameData, gameData.slotNumber, level.levelName, level.displayName, level.chrisStartX, level.chrisStartY, level.chrisStartFacingRight, initialFloatState);
    }

    string newSpriteSet = level.spriteSet;
    string oldSpriteSet;
    CleanPreviousMode(newSpriteSet, out oldSpriteSet);

    this.level = level;
    this.levelName = levelName;

    // Turns the darkness effect back on, since CleanPreviousMode switched it off.
    if (this.level.dark == true)
    {
      darknessPunchOutEffect.enabled = true;
    }

    // If these sprite sets don't match, we're going to have to do some asynchronous loading.
    // Also, if oldSpriteSet == string.Empty, this will be our first time loading a scene.
    if (oldSpriteSet != newSpriteSet || oldSpriteSet == string.Empty)
    {
      // Background path: the level is assigned but not drawn. isLoadingLevel keeps it from ticking
      // until FixedUpdate sees isLevelReadyToStart and calls BeginStartedLevel.
      IEnumerator loadRoutine = this.AsynchronousLoad(level.GetSceneIndex());
      StartCoroutine(loadRoutine);
    }
    else
    {
      // Same sprite set as the outgoing level, so its scene is already loaded and the level can
      // start in this call.
      BeginStartedLevel();
    }
  }

  /// <summary>
  /// Enters the world map. It turns defense off, sets the float state to FLOATING, commits cookies,
  /// resets counters, and saves the slot with level name "WORLDMAP", the value LoadGame checks for.
  /// It then tears down the previous mode, draws the map and fades in.
  /// </summary>
  public void StartWorldMap()
  {
    gameData.defenseActive = false;
    gameData.floatState = ChrisModel.FloatStateEnum.FLOATING;

    SaveProvisionalCookies();

    gameData.deathCount = 0;
    gameData.provisionalCookies = 0;
    gameData.cookiesFound.Clear();
    gameData.provisionalCookiesFound.Clear();

    SaveLoadManager.SaveGame(gameData, gameData.slotNumber, "WORLDMAP", "World Map", 0, 0, true, ChrisModel.FloatStateEnum.FLOATING);

    // An empty new sprite set makes CleanPreviousMode unload the outgoing level's scene if that
    // level's set is not empty.
    string newSpriteSet = string.Empty;
    string oldSpriteSet;
    CleanPreviousMode(newSpriteSet, out oldSpriteSet);

    worldMap = new WorldMapModel(this);
    // Bloom threshold for the map is 0.55; the title screen uses 0.65.
    this.bloomEffect.threshold = 0.55f;
    // Forces a garbage collection after teardown and before the map is drawn.
    System.GC.Collect();
    worldMap.Draw();
    faderController.StartFadeIn();

    // With no active vortex, "01-Flying High" always restarts. With the vortex active, "22-Into
    // the Vortex" restarts only if it is not already the current song, so it plays on without a
    // break.
    if (!worldMap.IsVortexActive())
    {
      soundManager.StopSong();
      soundManager.StartSong("01-Flying High", 0.7f);
    }
    else if (soundManager.currentSongName != "22-Into the Vortex")
    {
      soundManager.StopSong();
      soundManager.StartSong("22-Into the Vortex", 0.7f);
    }

    // Wind ambience replaces whatever ambience the previous mode was playing.
    this.soundManager.StopAmbience();
    this.soundManager.StartAmbience("Wind", 0.6f);
  }

  /// <summary>
  /// Opens the title screen: tears down the previous mode, draws the title, fades slowly in from
  /// opaque black, and starts "01-Flying High". Ambience is stopped and no new ambience starts. It
  /// does not touch gameData, so it can run before any game exists, as it does from Start.
  /// </summary>
  public void StartTitleScreen()
  {
    string newSpriteSet = string.Empty;
    string oldSpriteSet;
    CleanPreviousMode(newSpriteSet, out oldSpriteSet);

    titleScreen = new TitleScreenModel(this);
    this.bloomEffect.threshold = 0.65f;
    System.GC.Collect();
    titleScreen.Draw();
    faderController.fadeColor = new Color(0, 0, 0, 1f);
    faderController.StartSlowFadeIn();

    soundManager.StopSong();
    soundManager.StartSong("01-Flying High", 0.7f);
    soundManager.StopAmbience();
  }

  /// <summary>
  /// Coroutine that loads a build-index scene additively. It is used by StartLevel with the level's
  /// scene index and by the builder sweep with indices 1 to 12. Scene activation is held back;
  /// while held, Unity's load progress stops at 0.9, so the loop releases activation once progress
  /// reaches 0.9 and then waits for isDone. At the end it raises isLevelReadyToStart for
  /// FixedUpdate.
  /// </summary>
  IEnumerator AsynchronousLoad(int scene)
  {
    // Set before the first yield so the level is shielded from Update and FixedUpdate right away.
    this.isLoadingLevel = true;
    yield return null;

    AsyncOperation ao = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
    ao.allowSceneActivation = false;

    while (ao.isDone == false)
    {
      // Maps raw progress 0 to 0.9 onto 0 to 1 for the log. A raw 0.45 gives 0.5 and logs "Loading
      // progress: 50%".
      float progress = Mathf.Clamp01(ao.progress / 0.9f);
      Debug.Log("Loading progress: " + (progress * 100) + "%");

      // Loading progress is a value from zero to one inclusive.
      // According to the Unity manual, we should allow actitvation only when the progress is 0.9f.
      if (ao.progress == 0.9f)
      {
        ao.allowSceneActivation = true;
      }

      yield return null;
    }

    // After allowing the scene to finish loading, we can finish up.
    this.isLevelReadyToStart = true;
  }

  /// <summary>
  /// Starts a level whose scene is ready. Both flags are cleared first, so FixedUpdate will not
  /// start it again and Update resumes ticking it. Then come a GC pass, the inventory-menu
  /// activation, Draw, and StartMainScript. Draw runs before the main script starts.
  /// </summary>
  private void BeginStartedLevel()
  {
    isLevelReadyToStart = false;
    isLoadingLevel = false;
    System.GC.Collect();
    uiManager.ActivateInventoryMenuToPreventLaterSlowness();
    level.Draw();
    level.StartMainScript();
  }

  /// <summary>
  /// Returns the world-space rectangle the main camera sees at its near clip plane, found by
  /// projecting the viewport corners (0,0) and (1,1). top works out to lowerLeft.y, so the Rect's y
  /// is the bottom edge. Example: corners (-8,-4.5) and (8,4.5) give Rect(-8, -4.5, 16, 9).
  /// </summary>
  public Rect GetCameraRect()
  {
    Vector3 lowerLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, camera.nearClipPlane));
    Vector3 upperRight = camera.ViewportToWorldPoint(new Vector3(1, 1, camera.nearClipPlane));

    float width = upperRight.x - lowerLeft.x;
    float height = upperRight.y - lowerLeft.y;

    float top = upperRight.y - height;
    float left = lowerLeft.x;

    Rect rect = new Rect(lowerLeft.x, top, width, height);
    return rect;
  }

  /// <summary>
  /// Moves the builder sweep forward one scene. On the first call the counter is 0, so nothing is
  /// harvested and scene 1 starts loading. Later calls, made by FixedUpdate when a load finishes,
  /// harvest the scene just loaded before moving on. Once scene 12 is harvested the counter reaches
  /// 13, which exceeds 12, and the builder opens.
  /// </summary>
  private void LoadNextLevelBuilderLevel()
  {
    // Clearing both flags stops FixedUpdate from calling back in until the next coroutine
    // finishes.
    this.isLevelReadyToStart = false;
    this.isLoadingLevel = false;

    if (this.currentLevelBuilderLevel > 0)
    {
      GetLevelBuilderSprites();
    }

    this.currentLevelBuilderLevel++;

    if (this.currentLevelBuilderLevel > this.maxLevelBuilderLevel)
    {
      StartLevelBuilder();
    }
    else
    {
      Debug.Log("Beginning to load " + this.currentLevelBuilderLevel);
      // The build index equals the counter, so the sweep loads scenes 1 through 12 in order.
      IEnumerator ao = this.AsynchronousLoad(this.currentLevelBuilderLevel);
      StartCoroutine(ao);
    }
  }

  /// <summary>
  /// Finds the "LevelSpriteManager" object in the scene just loaded and builds its by-name sprite
  /// table. It stores that manager in the levelBuilder field matching the current counter (1 is
  /// alabamaSprites, 12 is egyptSprites), then requests the unload of that scene's build index.
  /// </summary>
  private void GetLevelBuilderSprites()
  {
    GameObject go = GameObject.Find("LevelSpriteManager");
    LevelSpriteManager lsm = go.GetComponent<LevelSpriteManager>();
    lsm.BuildSpritesByNameDictionary();

    if (this.currentLevelBuilderLevel == 1)
    {
      this.levelBuilder.alabamaSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 2)
    {
      this.levelBuilder.transylvaniaSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 3)
    {
      this.levelBuilder.mexicoSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 4)
    {
      this.levelBuilder.malaysiaSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 5)
    {
      this.levelBuilder.cloudWastelandSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 6)
    {
      this.levelBuilder.kingdomOfLostBalloonsSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 7)
    {
      this.levelBuilder.losAngelesSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 8)
    {
      this.levelBuilder.siberiaSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 9)
    {
      this.levelBuilder.chileSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 10)
    {
      this.levelBuilder.japanSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 11)
    {
      this.levelBuilder.australiaSprites = lsm;
    }
    if (this.currentLevelBuilderLevel == 12)
    {
      this.levelBuilder.egyptSprites = lsm;
    }

    // Lastly, unload the temp scene.
    SceneManager.UnloadSceneAsync(this.currentLevelBuilderLevel);
  }

  /// <summary>
  /// Runs after the sprite sweep. It readies the builder, shows its panel, loads
  /// LEVEL_BUILDER_LEVEL with the default start, facing right and normal float, and draws it.
  /// Unlike StartLevel it does not save, call CleanPreviousMode or call StartMainScript.
  /// </summary>
  private void StartLevelBuilder()
  {
    levelBuilder.MakeReady();
    levelBuilderPanel.SetActive(true);
    levelLoader = new LevelLoader();

    TextAsset xmlAsset = (TextAsset)Resources.Load("Levels/" + LEVEL_BUILDER_LEVEL);

    XmlDocument xmlDoc = new XmlDocument();
    xmlDoc.LoadXml(xmlAsset.text);

    level = levelLoader.LoadLevel(this, xmlDoc, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL, LEVEL_BUILDER_LEVEL);
    level.Draw();
  }

  /// <summary>
  /// Opens the pause screen unless pauseable is false. On the title screen an open menu first goes
  /// back to the logo menu. Physics objects in a level are paused. With neither a level nor the
  /// world map up, this is the title screen: music pauses and a PauseMenuModel opens. Otherwise an
  /// InventoryMenuModel opens with the portal sound, and music is not paused here.
  /// </summary>
  public void PauseGame()
  {
    if (this.pauseable == false)
    {
      return;
    }

    if (this.titleScreen != null && this.titleScreen.menu != null)
    {
      this.titleScreen.ReturnToLogoMenu();
    }

    if (level != null)
    {
      level.PausePhysicsObjects();
    }

    paused = true;

    if (level == null && this.worldMap == null)
    {
      this.soundManager.PauseMusic();
      pauseMenu = new PauseMenuModel(this);
      this.soundManager.PlayGlobalSound(this.soundManager.confirmSound, 1f, 1f, 1f, 1f, true);
    }
    else
    {
      pauseMenu = new InventoryMenuModel(this);
      this.soundManager.PlayGlobalSound2(this.soundManager.portalSuckSound, 0.75f, 0.75f, 3.0f, 3.0f);
    }
  }

  /// <summary>
  /// Undoes PauseGame: resumes level physics, clears paused and unpauses music. Nulling pauseMenu
  /// makes later ?? lookups fall back to the title screen's or level's own menu.
  /// </summary>
  public void ResumePausedGame()
  {
    if (level != null)
    {
      level.ResumePhysicsObjects();
    }

    paused = false;

    this.soundManager.UnpauseMusic();
    pauseMenu = null;
  }

  /// <summary>
  /// Records the window size when focus is lost. When focus returns, if a size was recorded (width
  /// and height above 0) and the window now differs, it is set back. Example: 1920x1080 before,
  /// 1280x720 on return gives SetResolution(1920, 1080) with the current full-screen state.
  /// </summary>
  public void OnApplicationFocus(bool focus)
  {
    if (!focus)
    {
      preFocusResolution = new Resolution();
      preFocusResolution.width = Screen.width;
      preFocusResolution.height = Screen.height;
    }
    else if (preFocusResolution.width > 0 && preFocusResolution.height > 0)
    {
      if (preFocusResolution.width != Screen.width || preFocusResolution.height != Screen.height)
      {
        Screen.SetResolution(preFocusResolution.width, preFocusResolution.height, Screen.fullScreen);
      }
    }
  }

  /// <summary>
  /// Deletes the PlayerPrefs keys Unity keeps for the screen-manager resolution, but only when
  /// changedMonitor is set, so the next launch does not read the stored size.
  /// </summary>
  public void OnApplicationQuit()
  {
    if (this.changedMonitor)
    {
      PlayerPrefs.DeleteKey("Screenmanager Resolution Width");
      PlayerPrefs.DeleteKey("Screenmanager Resolution Height");
    }
  }

  /// <summary>
  /// Reloads Rewired's default maps for keyboard, joystick and mouse on player 0, then saves the
  /// settings data.
  /// </summary>
  public void RestoreDefaultControls()
  {
    player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
    player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
    player.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);

    SettingsData.SaveSettingsData(settingsData);
  }

  /// <summary>
  /// Returns the localized hint for the first unmet step of story progress, or an empty string when
  /// no game is loaded. Intro levels come first: a path ending "Intro/Alabama" gives HINTTEXT.1 and
  /// any other path containing "Intro" gives HINTTEXT.2. The rest counts six defeat flags and walks
  /// story flags in a fixed order. When every flag is set it returns HINTTEXT.15.
  /// </summary>
  public string GetHintText()
  {
    if (this.gameData == null)
    {
      return string.Empty;
    }

    if (this.gameData.currentLevel.EndsWith("Intro/Alabama"))
    {
      return Util.Localize("HINTTEXT.1");
    }

    if (this.gameData.currentLevel.Contains("Intro"))
    {
      return Util.Localize("HINTTEXT.2");
    }

    int numPrisonersSaved = 0;

    if (gameData.IsFlagSet("DefeatedBuzzkill") == true) { numPrisonersSaved++; }
    if (gameData.IsFlagSet("DefeatedWoe") == true) { numPrisonersSaved++; }
    if (gameData.IsFlagSet("DefeatedSmogMonster") == true) { numPrisonersSaved++; }
    if (gameData.IsFlagSet("DefeatedLargeUrchin") == true) { numPrisonersSaved++; }
    if (gameData.IsFlagSet("DefeatedElDoctorPinguino") == true) { numPrisonersSaved++; }
    if (gameData.IsFlagSet("DefeatedYuki") == true) { numPrisonersSaved++; }

    // The tailor hint shows only while the tailor is unvisited and fewer than six are saved;
    // meeting either condition moves past it.
    if (gameData.IsFlagSet("VisitedKingdomOfLostBalloonsTailor") == false && numPrisonersSaved < 6)
    {
      return Util.Localize("HINTTEXT.3");
    }

    if (gameData.knowsFireball == false)
    {
      return Util.Localize("HINTTEXT.4");
    }

    // With 2 saved, the tailor visited and the fireball known, the result is HINTTEXT.5 with
    // {KIDS} replaced by "4". Exactly one saved uses the HINTTEXT.5B key instead, with "5".
    if (numPrisonersSaved == 1)
    {
      return Util.Localize("HINTTEXT.5B").Replace("{KIDS}", (6 - numPrisonersSaved).ToString());
    }

    if (numPrisonersSaved < 6)
    {
      return Util.Localize("HINTTEXT.5").Replace("{KIDS}", (6 - numPrisonersSaved).ToString());
    }

    // From here all six are saved, and each flag check returns the hint for the first step not yet
    // done.
    if (gameData.IsFlagSet("Act2TalkedToHelio1") == false)
    {
      return Util.Localize("HINTTEXT.6");
    }

    if (gameData.IsFlagSet("Act2TalkedToHelio2") == false)
    {
      return Util.Localize("HINTTEXT.7");
    }

    if (gameData.IsFlagSet("Act2MetPinguinoAndYukiInChile") == false)
    {
      return Util.Localize("HINTTEXT.8");
    }

    if (gameData.IsFlagSet("Act2MetBuzzkill") == false)
    {
      return Util.Localize("HINTTEXT.9");
    }

    if (gameData.IsFlagSet("Act2GotOrbFragment") == false)
    {
      return Util.Localize("HINTTEXT.10");
    }

    if (gameData.IsFlagSet("Act2AcceptedFinalQuest") == false)
    {
      return Util.Localize("HINTTEXT.11");
    }

    if (gameData.IsFlagSet("BackDoor9VisitedBackDoor10") == false)
    {
      return Util.Localize("HINTTEXT.12");
    }

    if (gameData.IsFlagSet("BeatGame") == false)
    {
      return Util.Localize("HINTTEXT.13");
    }

    if (gameData.IsFlagSet("GotPowersBack") == false)
    {
      return Util.Localize("HINTTEXT.14");
    }

    return Util.Localize("HINTTEXT.15");
  }

  /// <summary>
  /// Logs word counts for the sky-book pages and the inventory info pages. Geography trivia always
  /// logs 0. Any exception is logged by its message only. It replaces levelLoader with a new
  /// instance.
  /// </summary>
  private void CalculateWordCount()
  {
    try
    {
      int wordCount = 0;

      levelLoader = new LevelLoader();

      wordCount = 0;
      foreach (string page in LibraryReaderMenuModel.skyBook)
      {
        wordCount += CalculateWordCountForString(page);
      }
      Debug.Log("Sky Book: " + wordCount);

      // Geography Trivia is no longer counted toward word count
      wordCount = 0;
      Debug.Log("Geography Trivia: " + wordCount);

      wordCount = 0;
      foreach (string page in InventoryReaderMenuModel.infoPages)
      {
        wordCount += CalculateWordCountForString(page);
      }
      Debug.Log("Moveset Descriptions: " + wordCount);
    }
    catch (Exception e)
    {
      Debug.Log(e.Message);
    }
  }

  /// <summary>
  /// Messages already counted by CalculateWordCountForScripts. The set lives as long as this
  /// component, so a repeated long message is counted once across every call.
  /// </summary>
  HashSet<string> messagesCounted = new HashSet<string>();

  /// <summary>
  /// Counts maximal runs of non-whitespace characters. "Hello,  big world!" gives 3. A null or
  /// empty string gives 0.
  /// </summary>
  private int CalculateWordCountForString(string text)
  {
    if (text == null)
    {
      return 0;
    }

    MatchCollection matches = Regex.Matches(text, @"[\S]+");
    return matches.Count;
  }

  /// <summary>
  /// A null hotspot counts 0; otherwise its script list is counted.
  /// </summary>
  private int CalculateWordCountForScript(HotspotModel script)
  {
    if (script == null)
    {
      return 0;
    }

    return CalculateWordCountForScripts(script.scripts);
  }

  /// <summary>
  /// Walks a script list recursively. Messages count when new or shorter than 20 characters.
  /// Queries count their question plus both branches, instruction-text scripts count their text,
  /// and if-blocks count both branches. Types are matched exactly with GetType, so subclasses and
  /// any other script type add nothing. A null list gives 0.
  /// </summary>
  private int CalculateWordCountForScripts(List<ScriptModel> scripts)
  {
    if (scripts == null)
    {
      return 0;
    }

    int wordCount = 0;

    foreach (ScriptModel model in scripts)
    {
      if (model.GetType() == typeof(MessageModel))
      {
        MessageModel castedModel = (MessageModel)model;

        // A 25-character line seen twice counts once; a short line like "Yes!" counts every time
        // it appears. The message is recorded either way.
        if (messagesCounted.Contains(castedModel.msg) == false || castedModel.msg.Length < 20)
        {
          wordCount += CalculateWordCountForString(castedModel.msg);
        }

        messagesCounted.Add(castedModel.msg);
      }
      else
        if (model.GetType() == typeof(QueryModel))
      {
        QueryModel castedModel = (QueryModel)model;

        wordCount += CalculateWordCountForString(castedModel.msg);
        wordCount += CalculateWordCountForScripts(castedModel.onYesBlock);
        wordCount += CalculateWordCountForScripts(castedModel.onNoBlock);
      }
      else
          if (model.GetType() == typeof(SetInstructionTextModel))
      {
        SetInstructionTextModel castedModel = (SetInstructionTextModel)model;

        wordCount += CalculateWordCountForString(castedModel.text);
      }
      else
            if (model.GetType() == typeof(IfModel))
      {
        IfModel castedModel = (IfModel)model;

        wordCount += CalculateWordCountForScripts(castedModel.thenBlock);
        wordCount += CalculateWordCountForScripts(castedModel.elseBlock);
      }
    }

    return wordCount;
  }

  /// <summary>
  /// Requests user stats and achievements from Galaxy the first time StartLevel runs. The guard is
  /// set even if the request threw, so it is never retried in the same run.
  /// </summary>
  private void SetupGogGalaxyAchievements()
  {
    if (GogGalaxyAchievementsSetup == true)
    {
      return;
    }

    try {
        GalaxyInstance.Stats().RequestUserStatsAndAchievements();
    } catch (GalaxyInstance.Error e) {
        Debug.LogWarning("RequestUserStatsAndAchievements() failed for reason " + e);
    }

    GogGalaxyAchievementsSetup = true;
  }

  #region TitleScreenModel Button Handlers

  /// <summary>
  /// Title logo buttons act only when the title screen's menu is exactly LogoMenuModel. They set
  /// the selection and call OnConfirm, so a click takes the same path as confirming that item with
  /// the keyboard or a pad.
  /// </summary>
  public void HandleClick_TitleScreenPlay()
  {
    if (titleScreen.menu.GetType() != typeof(LogoMenuModel))
    {
      return;
    }

    ((LogoMenuModel)titleScreen.menu).selection = LogoMenuModel.Selection.PLAY;
    ((LogoMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Selects OPTIONS on the logo menu and confirms it.
  /// </summary>
  public void HandleClick_TitleScreenOptions()
  {
    if (titleScreen.menu.GetType() != typeof(LogoMenuModel))
    {
      return;
    }

    ((LogoMenuModel)titleScreen.menu).selection = LogoMenuModel.Selection.OPTIONS;
    ((LogoMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Selects CREDITS on the logo menu and confirms it.
  /// </summary>
  public void HandleClick_TitleScreenCredits()
  {
    if (titleScreen.menu.GetType() != typeof(LogoMenuModel))
    {
      return;
    }

    ((LogoMenuModel)titleScreen.menu).selection = LogoMenuModel.Selection.CREDITS;
    ((LogoMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Selects QUIT on the logo menu and confirms it.
  /// </summary>
  public void HandleClick_TitleScreenQuit()
  {
    if (titleScreen.menu.GetType() != typeof(LogoMenuModel))
    {
      return;
    }

    ((LogoMenuModel)titleScreen.menu).selection = LogoMenuModel.Selection.QUIT;
    ((LogoMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Logo hover handlers act only when ControlsUtil.WasMouseJustUsed reports recent mouse use and
  /// the logo menu is showing. They play the click sound and move the highlight without confirming.
  /// </summary>
  public void HandleHover_TitleScreenPlay()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen.menu.GetType() != typeof(LogoMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((LogoMenuModel)titleScreen.menu).selection = LogoMenuModel.Selection.PLAY;
  }

  public void HandleHover_TitleScreenOptions()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen.menu.GetType() != typeof(LogoMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((LogoMenuModel)titleScreen.menu).selection = LogoMenuModel.Selection.OPTIONS;
  }

  public void HandleHover_TitleScreenCredits()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen.menu.GetType() != typeof(LogoMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((LogoMenuModel)titleScreen.menu).selection = LogoMenuModel.Selection.CREDITS;
  }

  public void HandleHover_TitleScreenQuit()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen.menu.GetType() != typeof(LogoMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((LogoMenuModel)titleScreen.menu).selection = LogoMenuModel.Selection.QUIT;
  }

  /// <summary>
  /// Options buttons resolve the menu as pauseMenu when it is set, else the title screen's menu.
  /// The same buttons therefore work for options opened from the pause screen and from the title.
  /// The cast assumes an OptionsMenuModel is showing.
  /// </summary>
  public void HandleClick_TitleScreenOptionsVideo()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.VIDEO_OPTIONS;
    ((OptionsMenuModel)menu).OnConfirm();
  }

  public void HandleClick_TitleScreenOptionsAudio()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.AUDIO_OPTIONS;
    ((OptionsMenuModel)menu).OnConfirm();
  }

  public void HandleClick_TitleScreenOptionsControls()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.CONTROLS;
    ((OptionsMenuModel)menu).OnConfirm();
  }

  public void HandleClick_TitleScreenOptionsDifficulty()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.DIFFICULTY;
    ((OptionsMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// GO_BACK is confirmed the same way as the other options rows.
  /// </summary>
  public void HandleClick_TitleScreenOptionsGoBack()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.GO_BACK;
    ((OptionsMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Options hovers resolve the menu before the mouse check; the check still returns before
  /// anything changes.
  /// </summary>
  public void HandleHover_TitleScreenOptionsVideo()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.VIDEO_OPTIONS;
  }

  public void HandleHover_TitleScreenOptionsAudio()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.AUDIO_OPTIONS;
  }

  public void HandleHover_TitleScreenOptionsControls()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.CONTROLS;
  }

  public void HandleHover_TitleScreenOptionsDifficulty()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.DIFFICULTY;
  }

  public void HandleHover_TitleScreenOptionsGoBack()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((OptionsMenuModel)menu).selection = OptionsMenuModel.Selection.GO_BACK;
  }

  /// <summary>
  /// Save-slot buttons check for a title screen with a menu, and that the menu is exactly
  /// GameSlotMenuModel, before selecting and confirming SLOT_1.
  /// </summary>
  public void HandleClick_TitleScreenGame1()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.SLOT_1;
    ((GameSlotMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Same guards as slot 1, for SLOT_2.
  /// </summary>
  public void HandleClick_TitleScreenGame2()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.SLOT_2;
    ((GameSlotMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Same guards as slot 1, for SLOT_3.
  /// </summary>
  public void HandleClick_TitleScreenGame3()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.SLOT_3;
    ((GameSlotMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// In delete mode the back button confirms CANCEL; otherwise it confirms BACK.
  /// </summary>
  public void HandleClick_TitleScreenBack()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    if (((GameSlotMenuModel)titleScreen.menu).deleteMode == true)
    {
      ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.CANCEL;
    }
    else
    {
      ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.BACK;
    }

    ((GameSlotMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Selects DELETE and confirms it, which the slot menu handles.
  /// </summary>
  public void HandleClick_TitleScreenDelete()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.DELETE;
    ((GameSlotMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Slot hovers act only after recent mouse use and only on the slot menu, then click and move the
  /// highlight.
  /// </summary>
  public void HandleHover_TitleScreenGame1()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.SLOT_1;
  }

  public void HandleHover_TitleScreenGame2()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.SLOT_2;
  }

  public void HandleHover_TitleScreenGame3()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.SLOT_3;
  }

  /// <summary>
  /// Highlights CANCEL in delete mode and BACK otherwise, matching what the click handler would
  /// confirm.
  /// </summary>
  public void HandleHover_TitleScreenBack()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);

    if (((GameSlotMenuModel)titleScreen.menu).deleteMode == true)
    {
      ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.CANCEL;
    }
    else
    {
      ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.BACK;
    }
  }

  /// <summary>
  /// Highlights DELETE without confirming.
  /// </summary>
  public void HandleHover_TitleScreenDelete()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameSlotMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameSlotMenuModel)titleScreen.menu).selection = GameSlotMenuModel.Selection.DELETE;
  }

  /// <summary>
  /// Game-mode buttons 1 to 4 map to TYPE_1 to TYPE_4 on a GameModeMenuModel title menu, with the
  /// same null and exact-type guards as the slot buttons.
  /// </summary>
  public void HandleClick_TitleScreenGameType1()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.TYPE_1;
    ((GameModeMenuModel)titleScreen.menu).OnConfirm();
  }

  public void HandleClick_TitleScreenGameType2()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.TYPE_2;
    ((GameModeMenuModel)titleScreen.menu).OnConfirm();
  }

  public void HandleClick_TitleScreenGameType3()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.TYPE_3;
    ((GameModeMenuModel)titleScreen.menu).OnConfirm();
  }

  public void HandleClick_TitleScreenGameType4()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.TYPE_4;
    ((GameModeMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Confirms BACK on the game-mode menu.
  /// </summary>
  public void HandleClick_TitleScreenGameTypeBack()
  {
    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.BACK;
    ((GameModeMenuModel)titleScreen.menu).OnConfirm();
  }

  /// <summary>
  /// Game-mode hovers follow the same mouse, null and type checks, then highlight TYPE_1.
  /// </summary>
  public void HandleHover_TitleScreenGameType1()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.TYPE_1;
  }

  public void HandleHover_TitleScreenGameType2()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.TYPE_2;
  }

  public void HandleHover_TitleScreenGameType3()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.TYPE_3;
  }

  public void HandleHover_TitleScreenGameType4()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.TYPE_4;
  }

  /// <summary>
  /// Highlights BACK on the game-mode menu.
  /// </summary>
  public void HandleHover_TitleScreenGameTypeBack()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    if (titleScreen == null || titleScreen.menu == null)
    {
      return;
    }

    if (titleScreen.menu.GetType() != typeof(GameModeMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((GameModeMenuModel)titleScreen.menu).selection = GameModeMenuModel.Selection.BACK;
  }

  /// <summary>
  /// Difficulty buttons look in pauseMenu first, then the title menu, and act only on an exact
  /// DifficultyMenuModel. Difficulty can therefore be chosen from either place. Buttons 1 to 4 map
  /// to TYPE_1 to TYPE_4.
  /// </summary>
  public void HandleClick_TitleScreenDifficulty1()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.TYPE_1;
    ((DifficultyMenuModel)menu).OnConfirm();
  }

  public void HandleClick_TitleScreenDifficulty2()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.TYPE_2;
    ((DifficultyMenuModel)menu).OnConfirm();
  }

  public void HandleClick_TitleScreenDifficulty3()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.TYPE_3;
    ((DifficultyMenuModel)menu).OnConfirm();
  }

  public void HandleClick_TitleScreenDifficulty4()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.TYPE_4;
    ((DifficultyMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Confirms BACK on the difficulty menu.
  /// </summary>
  public void HandleClick_TitleScreenDifficultyBack()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.BACK;
    ((DifficultyMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Difficulty hovers check recent mouse use first, then the exact menu type, then click and
  /// highlight.
  /// </summary>
  public void HandleHover_TitleScreenDifficulty1()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.TYPE_1;
  }

  public void HandleHover_TitleScreenDifficulty2()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.TYPE_2;
  }

  public void HandleHover_TitleScreenDifficulty3()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.TYPE_3;
  }

  public void HandleHover_TitleScreenDifficulty4()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.TYPE_4;
  }

  /// <summary>
  /// Highlights BACK on the difficulty menu.
  /// </summary>
  public void HandleHover_TitleScreenDifficultyBack()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (menu.GetType() != typeof(DifficultyMenuModel))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((DifficultyMenuModel)menu).selection = DifficultyMenuModel.Selection.BACK;
  }

  #endregion TitleScreenModel Button Handlers

  #region PauseMenuModel Button Handlers

  /// <summary>
  /// Pause-menu buttons cast pauseMenu straight to PauseMenuModel. They are valid only while the
  /// PauseMenuModel that PauseGame opens from the title screen is showing.
  /// </summary>
  public void HandleClick_PauseMenuOptionsVideo()
  {
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.VIDEO_OPTIONS;
    ((PauseMenuModel)pauseMenu).OnConfirm();
  }

  public void HandleClick_PauseMenuOptionsAudio()
  {
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.AUDIO_OPTIONS;
    ((PauseMenuModel)pauseMenu).OnConfirm();
  }

  public void HandleClick_PauseMenuOptionsControls()
  {
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.CONTROLS;
    ((PauseMenuModel)pauseMenu).OnConfirm();
  }

  /// <summary>
  /// The Quit button maps to RETURN_TO_MAIN_MENU.
  /// </summary>
  public void HandleClick_PauseMenuOptionsQuit()
  {
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.RETURN_TO_MAIN_MENU;
    ((PauseMenuModel)pauseMenu).OnConfirm();
  }

  /// <summary>
  /// Confirms RESUME on the pause menu.
  /// </summary>
  public void HandleClick_PauseMenuOptionsResume()
  {
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.RESUME;
    ((PauseMenuModel)pauseMenu).OnConfirm();
  }

  /// <summary>
  /// Pause-menu hovers follow recent mouse use and move the highlight without confirming.
  /// </summary>
  public void HandleHover_PauseMenuOptionsVideo()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.VIDEO_OPTIONS;
  }

  public void HandleHover_PauseMenuOptionsAudio()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.AUDIO_OPTIONS;
  }

  public void HandleHover_PauseMenuOptionsControls()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.CONTROLS;
  }

  public void HandleHover_PauseMenuOptionsQuit()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.RETURN_TO_MAIN_MENU;
  }

  public void HandleHover_PauseMenuOptionsResume()
  {
    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((PauseMenuModel)pauseMenu).selection = PauseMenuModel.Selection.RESUME;
  }

  /// <summary>
  /// Yes/no query buttons serve queries under the pause screen or the title screen, resolved by the
  /// same ?? lookup, and confirm at once.
  /// </summary>
  public void HandleClick_PauseMenuQueryYes()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((YesNoQueryModel)menu).selection = YesNoQueryModel.Selection.YES;
    ((YesNoQueryModel)menu).OnConfirm();
  }

  public void HandleClick_PauseMenuQueryNo()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((YesNoQueryModel)menu).selection = YesNoQueryModel.Selection.NO;
    ((YesNoQueryModel)menu).OnConfirm();
  }

  /// <summary>
  /// Query hovers highlight YES or NO after recent mouse use.
  /// </summary>
  public void HandleHover_PauseMenuQueryYes()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((YesNoQueryModel)menu).selection = YesNoQueryModel.Selection.YES;
  }

  public void HandleHover_PauseMenuQueryNo()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((YesNoQueryModel)menu).selection = YesNoQueryModel.Selection.NO;
  }

  /// <summary>
  /// Video buttons 1 to 5 map, in order, to VSYNC, WINDOWED, RESOLUTION, DISPLAY and BLOOM, on
  /// whichever VideoMenuModel is showing under pause or title.
  /// </summary>
  public void HandleClick_PauseMenuVideoOption1()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.VSYNC;
    ((VideoMenuModel)menu).OnConfirm();
  }

  public void HandleClick_PauseMenuVideoOption2()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.WINDOWED;
    ((VideoMenuModel)menu).OnConfirm();
  }

  public void HandleClick_PauseMenuVideoOption3()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.RESOLUTION;
    ((VideoMenuModel)menu).OnConfirm();
  }

  public void HandleClick_PauseMenuVideoOption4()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.DISPLAY;
    ((VideoMenuModel)menu).OnConfirm();
  }

  public void HandleClick_PauseMenuVideoOption5()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.BLOOM;
    ((VideoMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// APPLY and BACK are confirmed like the numbered video rows.
  /// </summary>
  public void HandleClick_PauseMenuVideoApply()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.APPLY;
    ((VideoMenuModel)menu).OnConfirm();
  }

  public void HandleClick_PauseMenuVideoBack()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.BACK;
    ((VideoMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Video hovers click and highlight the matching row after recent mouse use; 1 to 5 follow the
  /// same order as the click handlers.
  /// </summary>
  public void HandleHover_PauseMenuVideoOption1()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.VSYNC;
  }

  public void HandleHover_PauseMenuVideoOption2()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.WINDOWED;
  }

  public void HandleHover_PauseMenuVideoOption3()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.RESOLUTION;
  }

  public void HandleHover_PauseMenuVideoOption4()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.DISPLAY;
  }

  public void HandleHover_PauseMenuVideoOption5()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.BLOOM;
  }

  public void HandleHover_PauseMenuVideoApply()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.APPLY;
  }

  public void HandleHover_PauseMenuVideoBack()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((VideoMenuModel)menu).selection = VideoMenuModel.Selection.BACK;
  }

  /// <summary>
  /// Audio rows take the raw event data, which must be PointerEventData. A right click lowers the
  /// selected volume through SubFromValue; any other button confirms. Rows 1 to 3 are music,
  /// ambience and effects volume.
  /// </summary>
  public void HandleClick_PauseMenuAudioOption1(BaseEventData data)
  {
    PointerEventData pointerData = data as PointerEventData;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((AudioMenuModel)menu).selection = AudioMenuModel.Selection.MUSIC_VOLUME;

    if (pointerData.button == PointerEventData.InputButton.Right)
    {
      ((AudioMenuModel)menu).SubFromValue();
    }
    else
    {
      ((AudioMenuModel)menu).OnConfirm();
    }
  }

  /// <summary>
  /// Ambience row: right click lowers the value, other buttons confirm.
  /// </summary>
  public void HandleClick_PauseMenuAudioOption2(BaseEventData data)
  {
    PointerEventData pointerData = data as PointerEventData;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((AudioMenuModel)menu).selection = AudioMenuModel.Selection.AMBIENCE_VOLUME;

    if (pointerData.button == PointerEventData.InputButton.Right)
    {
      ((AudioMenuModel)menu).SubFromValue();
    }
    else
    {
      ((AudioMenuModel)menu).OnConfirm();
    }
  }

  /// <summary>
  /// Effects row: right click lowers the value, other buttons confirm.
  /// </summary>
  public void HandleClick_PauseMenuAudioOption3(BaseEventData data)
  {
    PointerEventData pointerData = data as PointerEventData;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((AudioMenuModel)menu).selection = AudioMenuModel.Selection.FX_VOLUME;
    
    if (pointerData.button == PointerEventData.InputButton.Right)
    {
      ((AudioMenuModel)menu).SubFromValue();
    }
    else
    {
      ((AudioMenuModel)menu).OnConfirm();
    }
  }

  /// <summary>
  /// Confirms BACK on the audio menu.
  /// </summary>
  public void HandleClick_PauseMenuAudioBack()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((AudioMenuModel)menu).selection = AudioMenuModel.Selection.BACK;
    ((AudioMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Audio hovers highlight the music, ambience and effects rows or BACK after recent mouse use.
  /// </summary>
  public void HandleHover_PauseMenuAudioOption1()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((AudioMenuModel)menu).selection = AudioMenuModel.Selection.MUSIC_VOLUME;
  }

  public void HandleHover_PauseMenuAudioOption2()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((AudioMenuModel)menu).selection = AudioMenuModel.Selection.AMBIENCE_VOLUME;
  }

  public void HandleHover_PauseMenuAudioOption3()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((AudioMenuModel)menu).selection = AudioMenuModel.Selection.FX_VOLUME;
  }

  public void HandleHover_PauseMenuAudioBack()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    ((AudioMenuModel)menu).selection = AudioMenuModel.Selection.BACK;
  }

  /// <summary>
  /// True while the controls menu is capturing a new binding, waiting for the confirm button to
  /// come up, or still counting down after a capture. Every controls handler returns early while it
  /// is true, so the mouse cannot change the row in the middle of a capture.
  /// </summary>
  private bool WaitingOnPolling(ControlsMenuModel menu)
  {
    return menu.polling || menu.waitingForConfirmUp || menu.endPollingCountdown > 0;
  }

  /// <summary>
  /// Rebind rows 1 to 15 map, in order, to LEFT, RIGHT, UP, DOWN, JUMP, PUNCH, LOOKUP, LOOKDN,
  /// MENU, SWITCH_L, SWITCH_R, CANCEL, FLOAT, SONIC_PUNCH and BOUNCE. After OnConfirm each clears
  /// waitingForConfirmUp, so WaitingOnPolling then depends only on polling and the countdown.
  /// </summary>
  public void HandleClick_PauseMenuControlsOption1()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.LEFT;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption2()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.RIGHT;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption3()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.UP;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption4()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.DOWN;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption5()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.JUMP;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption6()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.PUNCH;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption7()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.LOOKUP;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption8()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.LOOKDN;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption9()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.MENU;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption10()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.SWITCH_L;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption11()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.SWITCH_R;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption12()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.CANCEL;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption13()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.FLOAT;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption14()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.SONIC_PUNCH;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  public void HandleClick_PauseMenuControlsOption15()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.BOUNCE;
    ((ControlsMenuModel)menu).OnConfirm();
    ((ControlsMenuModel)menu).waitingForConfirmUp = false;
  }

  /// <summary>
  /// DEFAULTS is ignored during a capture and while clearMode is on.
  /// </summary>
  public void HandleClick_PauseMenuControlsDefaults()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    if (((ControlsMenuModel)menu).clearMode == true)
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.DEFAULTS;
    ((ControlsMenuModel)menu).OnConfirm();
  }
  
  /// <summary>
  /// CLEAR is refused only during a capture; unlike the rebind rows it leaves waitingForConfirmUp
  /// as OnConfirm set it.
  /// </summary>
  public void HandleClick_PauseMenuControlsClear()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.CLEAR;
    ((ControlsMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// BACK is ignored during a capture and in clear mode, so clear mode must be ended some other
  /// way.
  /// </summary>
  public void HandleClick_PauseMenuControlsBack()
  {
    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    if (((ControlsMenuModel)menu).clearMode == true)
    {
      return;
    }

    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.BACK;
    ((ControlsMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Controls hovers check recent mouse use and any capture in progress before clicking and
  /// highlighting; rows 1 to 15 use the same order as the click handlers.
  /// </summary>
  public void HandleHover_PauseMenuControlsOption1()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.LEFT;
  }

  public void HandleHover_PauseMenuControlsOption2()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.RIGHT;
  }

  public void HandleHover_PauseMenuControlsOption3()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.UP;
  }

  public void HandleHover_PauseMenuControlsOption4()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.DOWN;
  }

  public void HandleHover_PauseMenuControlsOption5()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.JUMP;
  }

  public void HandleHover_PauseMenuControlsOption6()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.PUNCH;
  }

  public void HandleHover_PauseMenuControlsOption7()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.LOOKUP;
  }

  public void HandleHover_PauseMenuControlsOption8()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.LOOKDN;
  }

  public void HandleHover_PauseMenuControlsOption9()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.MENU;
  }

  public void HandleHover_PauseMenuControlsOption10()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.SWITCH_L;
  }

  public void HandleHover_PauseMenuControlsOption11()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.SWITCH_R;
  }

  public void HandleHover_PauseMenuControlsOption12()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.CANCEL;
  }

  public void HandleHover_PauseMenuControlsOption13()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.FLOAT;
  }

  public void HandleHover_PauseMenuControlsOption14()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.SONIC_PUNCH;
  }

  public void HandleHover_PauseMenuControlsOption15()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.BOUNCE;
  }

  /// <summary>
  /// The DEFAULTS highlight is also blocked in clear mode, matching its click handler.
  /// </summary>
  public void HandleHover_PauseMenuControlsDefaults()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    if (((ControlsMenuModel)menu).clearMode == true)
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.DEFAULTS;
  }

  public void HandleHover_PauseMenuControlsClear()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.CLEAR;
  }

  /// <summary>
  /// The BACK highlight is blocked in clear mode, matching its click handler.
  /// </summary>
  public void HandleHover_PauseMenuControlsBack()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? titleScreen.menu;
    if (WaitingOnPolling((ControlsMenuModel)menu))
    {
      return;
    }

    if (((ControlsMenuModel)menu).clearMode == true)
    {
      return;
    }

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((ControlsMenuModel)menu).selection = ControlsMenuModel.Selection.BACK;
  }

  /// <summary>
  /// Library buttons resolve pauseMenu first, then the active level's own menu, so a level must be
  /// up when nothing is paused. Options 1 to 8 select VOLUME_J, VOLUME_L, VOLUME_M, VOLUME_P1,
  /// VOLUME_P2, VOLUME_S, VOLUME_U and VOLUME_W, then confirm.
  /// </summary>
  public void HandleClick_LibraryMenuControlsOption1()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_J;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryMenuControlsOption2()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_L;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryMenuControlsOption3()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_M;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryMenuControlsOption4()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_P1;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryMenuControlsOption5()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_P2;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryMenuControlsOption6()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_S;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryMenuControlsOption7()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_U;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryMenuControlsOption8()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_W;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Confirms RESUME on the library menu.
  /// </summary>
  public void HandleClick_LibraryMenuControlsResume()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.RESUME;
    ((LibraryMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Library hovers click and highlight the volume rows in the same order after recent mouse use.
  /// </summary>
  public void HandleHover_LibraryMenuControlsOption1()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_J;
  }

  public void HandleHover_LibraryMenuControlsOption2()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_L;
  }

  public void HandleHover_LibraryMenuControlsOption3()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_M;
  }

  public void HandleHover_LibraryMenuControlsOption4()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_P1;
  }

  public void HandleHover_LibraryMenuControlsOption5()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_P2;
  }

  public void HandleHover_LibraryMenuControlsOption6()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_S;
  }

  public void HandleHover_LibraryMenuControlsOption7()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_U;
  }

  public void HandleHover_LibraryMenuControlsOption8()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.VOLUME_W;
  }

  public void HandleHover_LibraryMenuControlsResume()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryMenuModel)menu).selection = LibraryMenuModel.Selection.RESUME;
  }

  /// <summary>
  /// Reader buttons confirm CLOSE, PREV or NEXT on the LibraryReaderMenuModel under pause or the
  /// level.
  /// </summary>
  public void HandleClick_LibraryReaderMenuControlsClose()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryReaderMenuModel)menu).selection = LibraryReaderMenuModel.Selection.CLOSE;
    ((LibraryReaderMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryReaderMenuControlsPrev()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryReaderMenuModel)menu).selection = LibraryReaderMenuModel.Selection.PREV;
    ((LibraryReaderMenuModel)menu).OnConfirm();
  }

  public void HandleClick_LibraryReaderMenuControlsNext()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryReaderMenuModel)menu).selection = LibraryReaderMenuModel.Selection.NEXT;
    ((LibraryReaderMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Reader hovers highlight CLOSE, PREV or NEXT after recent mouse use.
  /// </summary>
  public void HandleHover_LibraryReaderMenuControlsClose()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryReaderMenuModel)menu).selection = LibraryReaderMenuModel.Selection.CLOSE;
  }

  public void HandleHover_LibraryReaderMenuControlsPrev()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryReaderMenuModel)menu).selection = LibraryReaderMenuModel.Selection.PREV;
  }

  public void HandleHover_LibraryReaderMenuControlsNext()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LibraryReaderMenuModel)menu).selection = LibraryReaderMenuModel.Selection.NEXT;
  }

  /// <summary>
  /// Musician buttons 1 to 4 confirm SONG_1 to SONG_4; PREV, CLOSE and NEXT follow. The menu comes
  /// from pauseMenu or the level's menu.
  /// </summary>
  public void HandleClick_MusicianMenuControlsOption1()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.SONG_1;
    ((MusicianMenuModel)menu).OnConfirm();
  }

  public void HandleClick_MusicianMenuControlsOption2()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.SONG_2;
    ((MusicianMenuModel)menu).OnConfirm();
  }

  public void HandleClick_MusicianMenuControlsOption3()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.SONG_3;
    ((MusicianMenuModel)menu).OnConfirm();
  }

  public void HandleClick_MusicianMenuControlsOption4()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.SONG_4;
    ((MusicianMenuModel)menu).OnConfirm();
  }

  public void HandleClick_MusicianMenuControlsPrev()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.PREV;
    ((MusicianMenuModel)menu).OnConfirm();
  }

  public void HandleClick_MusicianMenuControlsClose()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.CLOSE;
    ((MusicianMenuModel)menu).OnConfirm();
  }

  public void HandleClick_MusicianMenuControlsNext()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.NEXT;
    ((MusicianMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Musician hovers highlight the same rows after recent mouse use.
  /// </summary>
  public void HandleHover_MusicianMenuControlsOption1()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.SONG_1;
  }

  public void HandleHover_MusicianMenuControlsOption2()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.SONG_2;
  }

  public void HandleHover_MusicianMenuControlsOption3()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.SONG_3;
  }

  public void HandleHover_MusicianMenuControlsOption4()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.SONG_4;
  }

  public void HandleHover_MusicianMenuControlsPrev()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.PREV;
  }

  public void HandleHover_MusicianMenuControlsClose()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.CLOSE;
  }

  public void HandleHover_MusicianMenuControlsNext()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((MusicianMenuModel)menu).selection = MusicianMenuModel.Selection.NEXT;
  }

  /// <summary>
  /// Level query buttons confirm YES or NO on the LevelYesNoQueryModel under pause or the level.
  /// </summary>
  public void HandleClick_LevelMenuQueryYes()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LevelYesNoQueryModel)menu).selection = LevelYesNoQueryModel.Selection.YES;
    ((LevelYesNoQueryModel)menu).OnConfirm();
  }

  public void HandleClick_LevelMenuQueryNo()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((LevelYesNoQueryModel)menu).selection = LevelYesNoQueryModel.Selection.NO;
    ((LevelYesNoQueryModel)menu).OnConfirm();
  }

  /// <summary>
  /// Level query hovers highlight YES or NO after recent mouse use.
  /// </summary>
  public void HandleHover_LevelMenuQueryYes()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((LevelYesNoQueryModel)menu).selection = LevelYesNoQueryModel.Selection.YES;
  }

  public void HandleHover_LevelMenuQueryNo()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((LevelYesNoQueryModel)menu).selection = LevelYesNoQueryModel.Selection.NO;
  }

  /// <summary>
  /// World-map query buttons read worldMap.query directly, with no pause fallback, so they work
  /// only while the map is up with a query showing.
  /// </summary>
  public void HandleClick_WorldMapMenuQueryYes()
  {
    MenuModel menu = this.worldMap.query;
    ((WorldMapYesNoQueryModel)menu).selection = WorldMapYesNoQueryModel.Selection.YES;
    ((WorldMapYesNoQueryModel)menu).OnConfirm();
  }

  public void HandleClick_WorldMapMenuQueryNo()
  {
    MenuModel menu = this.worldMap.query;
    ((WorldMapYesNoQueryModel)menu).selection = WorldMapYesNoQueryModel.Selection.NO;
    ((WorldMapYesNoQueryModel)menu).OnConfirm();
  }

  /// <summary>
  /// World-map query hovers highlight YES or NO after recent mouse use.
  /// </summary>
  public void HandleHover_WorldMapMenuQueryYes()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.worldMap.query;
    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((WorldMapYesNoQueryModel)menu).selection = WorldMapYesNoQueryModel.Selection.YES;
  }

  public void HandleHover_WorldMapMenuQueryNo()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    MenuModel menu = this.worldMap.query;
    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    ((WorldMapYesNoQueryModel)menu).selection = WorldMapYesNoQueryModel.Selection.NO;
  }

  /// <summary>
  /// Inventory reader buttons confirm CLOSE, PREV or NEXT on the reader under pause or the level.
  /// </summary>
  public void HandleClick_InventoryReaderMenuControlsClose()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryReaderMenuModel)menu).selection = InventoryReaderMenuModel.Selection.CLOSE;
    ((InventoryReaderMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryReaderMenuControlsPrev()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryReaderMenuModel)menu).selection = InventoryReaderMenuModel.Selection.PREV;
    ((InventoryReaderMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryReaderMenuControlsNext()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryReaderMenuModel)menu).selection = InventoryReaderMenuModel.Selection.NEXT;
    ((InventoryReaderMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Inventory reader hovers highlight CLOSE, PREV or NEXT after recent mouse use.
  /// </summary>
  public void HandleHover_InventoryReaderMenuControlsClose()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryReaderMenuModel)menu).selection = InventoryReaderMenuModel.Selection.CLOSE;
  }

  public void HandleHover_InventoryReaderMenuControlsPrev()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryReaderMenuModel)menu).selection = InventoryReaderMenuModel.Selection.PREV;
  }

  public void HandleHover_InventoryReaderMenuControlsNext()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryReaderMenuModel)menu).selection = InventoryReaderMenuModel.Selection.NEXT;
  }

  /// <summary>
  /// Inventory buttons confirm one item each on the InventoryMenuModel that PauseGame opens inside
  /// a level or on the world map. Most names match their Selection value; OPTIONS, RESUME and
  /// SAVE_AND_QUIT are the menu's command rows.
  /// </summary>
  public void HandleClick_InventoryMenuControlsOptions()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.OPTIONS;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsResume()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.RESUME;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsSaveAndQuit()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.SAVE_AND_QUIT;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsUnpoppable()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.UNPOPPABLE;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsTuffstuff()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.TUFFSTUFF;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsInflate()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.INFLATE_DEFLATE;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsFloatFall()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.FLOAT_FALL;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsSuperBounce()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.SUPER_BOUNCE;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsStaticCling()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.STATIC_CLING;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsSonicBurstPunch()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.SONIC_BURST_PUNCH;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsChargeMagic()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.CHARGE_MAGIC;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsDrawMagic()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.DRAW_MAGIC;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsMagicCompass()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.MAGIC_COMPASS;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsBreathForce()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.BREATH_FORCE;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// The Punch button maps to AIRBAG_FIST.
  /// </summary>
  public void HandleClick_InventoryMenuControlsPunch()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.AIRBAG_FIST;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsFireball()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.FIREBALL;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsCrystal()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.CRYSTAL;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsDefense()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.DEFENSE;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsThunder()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.THUNDER;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// The Sword button maps to MASABARUNE.
  /// </summary>
  public void HandleClick_InventoryMenuControlsSword()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.MASABARUNE;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  public void HandleClick_InventoryMenuControlsPropulsionKick()
  {
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.PROPULSION_KICK;
    ((InventoryMenuModel)menu).OnConfirm();
  }

  /// <summary>
  /// Inventory hovers click and highlight the same items after recent mouse use; Punch and Sword
  /// map as in the click handlers.
  /// </summary>
  public void HandleHover_InventoryMenuControlsOptions()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.OPTIONS;
  }

  public void HandleHover_InventoryMenuControlsResume()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.RESUME;
  }

  public void HandleHover_InventoryMenuControlsSaveAndQuit()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.SAVE_AND_QUIT;
  }

  public void HandleHover_InventoryMenuControlsUnpoppable()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.UNPOPPABLE;
  }

  public void HandleHover_InventoryMenuControlsTuffstuff()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.TUFFSTUFF;
  }

  public void HandleHover_InventoryMenuControlsInflate()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.INFLATE_DEFLATE;
  }

  public void HandleHover_InventoryMenuControlsFloatFall()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.FLOAT_FALL;
  }

  public void HandleHover_InventoryMenuControlsSuperBounce()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.SUPER_BOUNCE;
  }

  public void HandleHover_InventoryMenuControlsStaticCling()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.STATIC_CLING;
  }

  public void HandleHover_InventoryMenuControlsSonicBurstPunch()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.SONIC_BURST_PUNCH;
  }

  public void HandleHover_InventoryMenuControlsChargeMagic()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.CHARGE_MAGIC;
  }

  public void HandleHover_InventoryMenuControlsDrawMagic()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.DRAW_MAGIC;
  }

  public void HandleHover_InventoryMenuControlsMagicCompass()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.MAGIC_COMPASS;
  }

  public void HandleHover_InventoryMenuControlsBreathForce()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.BREATH_FORCE;
  }

  public void HandleHover_InventoryMenuControlsPunch()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.AIRBAG_FIST;
  }

  public void HandleHover_InventoryMenuControlsFireball()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.FIREBALL;
  }

  public void HandleHover_InventoryMenuControlsCrystal()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.CRYSTAL;
  }

  public void HandleHover_InventoryMenuControlsDefense()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.DEFENSE;
  }

  public void HandleHover_InventoryMenuControlsThunder()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.THUNDER;
  }

  public void HandleHover_InventoryMenuControlsSword()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.MASABARUNE;
  }

  public void HandleHover_InventoryMenuControlsPropulsionKick()
  {
    if (!ControlsUtil.WasMouseJustUsed(this)) return;

    soundManager.PlayGlobalSound(soundManager.clickSound, 1, 1, 1, 1, true);
    MenuModel menu = this.pauseMenu ?? level.levelMenu;
    ((InventoryMenuModel)menu).selection = InventoryMenuModel.Selection.PROPULSION_KICK;
  }

  #endregion PauseMenuModel Button Handlers
}
