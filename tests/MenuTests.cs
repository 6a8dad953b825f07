using System;
using System.IO;
using I2.Loc;
using UnityEngine;
using Xunit;

public class MenuTests
{
    const string Down = "hold Move Vertical Menu -1 1";
    const string Up = "hold Move Vertical Menu 1 1";
    const string Left = "hold Move Horizontal Menu -1 1";
    const string Right = "press Move Horizontal Menu";

    static Program Title(params string[] args)
    {
        Program program = Session.Start(args);
        Run(program, "wait 12", "press Confirm", "wait 2");
        return program;
    }

    static Program Restart(params string[] args)
    {
        string[] all = new string[args.Length + 2];
        all[0] = "--data";
        all[1] = Application.persistentDataPath;
        args.CopyTo(all, 2);
        Program program = new Program(all);
        Run(program, "wait 12", "press Confirm", "wait 2");
        return program;
    }

    static void Run(Program program, params string[] lines)
    {
        foreach (string line in lines)
        {
            program.Run(line);
            if (PlayerLoop.errors.Count > 0)
            {
                throw new Exception("after '" + line + "': " + PlayerLoop.errors[0]);
            }
        }
    }

    static MenuModel Menu(Program program)
    {
        GameMaster gm = program.gm;
        if (gm.pauseMenu != null)
        {
            return gm.pauseMenu;
        }
        if (gm.level != null && gm.level.levelMenu != null)
        {
            return gm.level.levelMenu;
        }
        return gm.titleScreen != null ? gm.titleScreen.menu : null;
    }

    static string SettingsFile()
    {
        return File.ReadAllText(Path.Combine(Application.persistentDataPath, "settings.dat"));
    }

    static Program TitleOptions(params string[] args)
    {
        Program program = Title(args);
        Run(program, Right, "press Confirm", "wait 2");
        return program;
    }

    [Fact]
    public void AudioMenuChangesVolumesAndSavesThem()
    {
        Program program = TitleOptions();
        Run(program, Down, Down, "press Confirm", "wait 2");
        Assert.IsType<AudioMenuModel>(Menu(program));
        Run(program, Down, Left, Left, Down, Right, Down, Left, Left, Left, "wait 2");
        GameMaster gm = program.gm;
        Assert.Equal(0.4f, gm.settingsData.musicVolume, 3);
        Assert.Equal(0.7f, gm.settingsData.ambienceVolume, 3);
        Assert.Equal(0.3f, gm.settingsData.fxVolume, 3);
        Assert.Contains("musicValue: 40%", program.Look());
        Assert.Contains("musicVolume=\"0.4\"", SettingsFile());
        float playing = gm.soundManager.GetSongVolume();
        gm.soundManager.FadeOutSong();
        program.Run("wait 1");
        Assert.InRange(gm.soundManager.GetSongVolume(), playing * 0.9f, playing);

        Program again = Restart();
        Assert.Equal(0.4f, again.gm.settingsData.musicVolume, 3);
        Assert.Equal(0.3f, again.gm.settingsData.fxVolume, 3);
    }

    [Fact]
    public void VideoMenuAppliesVsyncBloomAndAsksToRestartForAnotherMonitor()
    {
        Program program = TitleOptions("--monitors", "2");
        GameMaster gm = program.gm;
        Run(program, Down, "press Confirm", "wait 2");
        Assert.IsType<VideoMenuModel>(Menu(program));
        Run(program, Down, Right, Right, Down, Right, Down, Right, Down, Down, Right, "wait 2");
        Assert.Equal("Every Frame", Shown(program, "vsyncValue"));
        Assert.Equal("Yes", Shown(program, "windowedValue"));
        Assert.Equal("1280 x 720", Shown(program, "resolutionValue"));
        Assert.Equal("No", Shown(program, "bloomOnValue"));
        Run(program, Down, "press Confirm", "wait 5");
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.False(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        Assert.False(gm.bloomEffect.enabled);
        Assert.Contains("bloomOn=\"False\"", SettingsFile());
        Assert.Contains("vsync=\"1\"", SettingsFile());

        Run(program, Up, Up, Right, "wait 2");
        Assert.Contains("displayValue: Monitor 2", program.Look());
        Run(program, Down, Down, "press Confirm", "wait 2");
        Assert.IsType<YesNoQueryModel>(Menu(program));
        Assert.Contains("must restart", program.Look());
        Run(program, "press Confirm", "wait 2");
        Assert.IsType<OptionsMenuModel>(Menu(program));
        Assert.Equal(1, PlayerPrefs.GetInt("UnitySelectMonitor"));
        Assert.True(gm.changedMonitor);

        Program again = Restart("--monitors", "2");
        Assert.False(again.gm.bloomEffect.enabled);
        Assert.Equal(1, QualitySettings.vSyncCount);
        Run(again, Right, "press Confirm", "wait 2", Down, "press Confirm", "wait 2");
        Assert.Contains("displayValue: Monitor 2", again.Look());
    }
    static Program TitleControls()
    {
        Program program = TitleOptions();
        Run(program, Down, Down, Down, "press Confirm", "wait 2");
        Assert.IsType<ControlsMenuModel>(Menu(program));
        return program;
    }

    [Fact]
    public void ControlsMenuRebindsByKeyClearsAndRestoresDefaultsAndKeepsBindingsAfterRestart()
    {
        Program program = TitleControls();
        Run(program, Down, Left, Down, Down, Down, Down, "press Confirm", "wait 2");
        Assert.True(((ControlsMenuModel)Menu(program)).polling);
        Run(program, "key J", "wait 12");
        Assert.False(((ControlsMenuModel)Menu(program)).polling);
        Assert.Contains("jumpValue: J", program.Look());
        Assert.Contains("keyboardKeyCode=\"J\"", SettingsFile());

        Run(program, Down, Down, Down, Right, "press Confirm", "wait 2");
        Assert.True(((ControlsMenuModel)Menu(program)).clearMode);
        Run(program, Up, Up, "press Confirm", "wait 2");
        Assert.DoesNotContain("punchValue: X", program.Look());
        Run(program, Down, Down, "press Confirm", "wait 2");
        Assert.False(((ControlsMenuModel)Menu(program)).clearMode);

        program = Restart();
        Run(program, Right, "press Confirm", "wait 2", Down, Down, Down, "press Confirm", "wait 2");
        Assert.Contains("jumpValue: J", program.Look());
        Run(program, "key J", "wait 2");
        Assert.IsType<OptionsMenuModel>(Menu(program));
        Run(program, "press Confirm", "wait 2");
        Assert.IsType<ControlsMenuModel>(Menu(program));

        Run(program, Right, "press Confirm", "wait 2");
        Assert.Contains("Reset all controls", program.Look());
        Run(program, "press Confirm", "wait 2");
        Assert.Contains("jumpValue: J", program.Look());
        Run(program, "press Confirm", "wait 2", Left, "press Confirm", "wait 2");
        Assert.Contains("jumpValue: Z", program.Look());
        Assert.Contains("punchValue: X", program.Look());

        program = Restart();
        Run(program, Right, "press Confirm", "wait 2", Down, Down, Down, "press Confirm", "wait 2");
        Assert.Contains("jumpValue: Z", program.Look());
    }
    [Fact]
    public void SettingsAreReadFromOlderFilesAndADamagedFileGivesDefaults()
    {
        Program program = TitleOptions();
        Run(program, Down, Down, "press Confirm", "wait 2", Down, Left, Left, "wait 2");
        string dir = Application.persistentDataPath;
        string dat = Path.Combine(dir, "settings.dat");
        Assert.True(File.Exists(dat));

        File.Move(dat, Path.Combine(dir, "settings.aocs"));
        Assert.Equal(0.4f, Restart().gm.settingsData.musicVolume, 3);
        File.Move(Path.Combine(dir, "settings.aocs"), Path.Combine(dir, "settings.aoc"));
        Assert.Equal(0.4f, Restart().gm.settingsData.musicVolume, 3);

        File.WriteAllText(dat, "not a settings file");
        program = Restart();
        Assert.Equal(0.6f, program.gm.settingsData.musicVolume, 3);
        Assert.True(program.gm.settingsData.bloomOn);
        Run(program, Right, "press Confirm", "wait 2", Down, Down, "press Confirm", "wait 2");
        Assert.Contains("musicValue: 60%", program.Look());
    }

    static Program NewGameInSlot1(params string[] args)
    {
        Program program = Title(args);
        Run(program, "press Confirm", "wait 2", "press Confirm", "wait 2", "press Confirm", "wait 2", "press Confirm", "wait 80");
        Assert.NotNull(program.gm.level);
        return program;
    }

    [Fact]
    public void GameSlotsSaveLoadDeleteAndADamagedSaveShowsAsNewGame()
    {
        Program program = NewGameInSlot1();
        string level = program.gm.levelName;
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save0v2.aoc")));

        program = Restart();
        Run(program, "press Confirm", "wait 2");
        Assert.IsType<GameSlotMenuModel>(Menu(program));
        Assert.DoesNotContain("slot1Text: New Game", program.Look());
        Assert.Contains("slot2Text: New Game", program.Look());
        Run(program, "press Confirm", "wait 80");
        Assert.Equal(level, program.gm.levelName);

        File.WriteAllText(Path.Combine(Application.persistentDataPath, "save1v2.aoc"), "damaged");
        program = Restart();
        Run(program, "press Confirm", "wait 2");
        Assert.Contains("slot2Text: New Game", program.Look());
        Run(program, Down, Down, Down, Left, "press Confirm", "wait 2");
        Assert.True(((GameSlotMenuModel)Menu(program)).deleteMode);
        Run(program, Down, "press Confirm", "wait 2");
        Assert.Contains("delete", program.Look());
        Run(program, "press Confirm", "wait 2");
        Assert.DoesNotContain("slot1Text: New Game", program.Look());
        Run(program, "press Confirm", "wait 2", Left, "press Confirm", "wait 2");
        Assert.Contains("slot1Text: New Game", program.Look());

        program = Restart();
        Run(program, "press Confirm", "wait 2");
        Assert.Contains("slot1Text: New Game", program.Look());
        Run(program, "press Confirm", "wait 2");
        Assert.IsType<GameModeMenuModel>(Menu(program));
    }

    [Fact]
    public void LockDataIsSharedSavedAndReadBackAndLockedRowsStayLocked()
    {
        Program program = Title("--qa");
        Run(program, "press Confirm", "wait 2", "press Confirm", "wait 2", Down, "press Confirm", "wait 2");
        Assert.IsType<GameModeMenuModel>(Menu(program));
        Run(program, "key F12", "wait 1");
        Assert.True(program.gm.lockData.QuickStartUnlocked && program.gm.lockData.MeanModeUnlocked && program.gm.lockData.DevCommentaryUnlocked);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "global.aoc")));
        Run(program, "press Confirm", "wait 2");
        Assert.IsType<DifficultyMenuModel>(Menu(program));

        program = Restart();
        Assert.True(program.gm.lockData.MeanModeUnlocked);
        Run(program, "press Confirm", "wait 2", Down, Down, "press Confirm", "wait 2", Down, Down, "press Confirm", "wait 2");
        Assert.Equal(2, program.gm.currentSlot);
        Assert.IsType<DifficultyMenuModel>(Menu(program));

        program = Restart("--qa");
        Run(program, "key F12", "wait 1");
        program = Restart();
        Assert.False(program.gm.lockData.QuickStartUnlocked);
        Run(program, "press Confirm", "wait 2", "press Confirm", "wait 2", Down, Down, "press Confirm", "wait 2");
        Assert.IsType<GameModeMenuModel>(Menu(program));
    }

    [Fact]
    public void PauseOnTheTitleOpensPauseMenuWithOptionsAndResumes()
    {
        Program program = Title();
        Run(program, "press Menu", "wait 2");
        Assert.IsType<PauseMenuModel>(Menu(program));
        Assert.True(program.gm.paused);
        Run(program, Up, Up, "press Confirm", "wait 2");
        Assert.IsType<ControlsMenuModel>(Menu(program));
        Run(program, "press Cancel", "wait 2");
        Assert.IsType<PauseMenuModel>(Menu(program));
        Run(program, Down, "press Confirm", "wait 2");
        Assert.Contains("main menu", program.Look());
        Run(program, "press Confirm", "wait 2", Down, "press Confirm", "wait 2");
        Assert.False(program.gm.paused);
        Assert.Null(program.gm.pauseMenu);
        Assert.IsType<LogoMenuModel>(Menu(program));
    }
    static Program QaGame(string fKey)
    {
        Program program = Title("--qa");
        if (!program.gm.lockData.QuickStartUnlocked)
        {
            Run(program, "key F12");
        }
        Run(program, "press Confirm", "wait 2", "press Confirm", "wait 2", Down, "key " + fKey + "+Return", "wait 2");
        Assert.IsType<DifficultyMenuModel>(Menu(program));
        Run(program, "press Confirm", "wait 80");
        return program;
    }

    [Fact]
    public void QaModeKeysToggleCheatsAndF1F2F3StartPreEgyptPreVortexAndEndGames()
    {
        Program program = QaGame("F1");
        GameMaster gm = program.gm;
        Assert.Equal("Game1/NormalMode/KingdomOfLostBalloons/MainStreet", gm.levelName);
        Assert.True(gm.gameData.IsFlagSet("DefeatedMayanIdol"));
        Assert.False(gm.gameData.IsFlagSet("DefeatedSelqet"));
        Run(program, "key F7", "key F8", "key F10", "key F11");
        Assert.True(gm.INVULNERABLE);
        Assert.False(gm.SHOW_HUD);
        Assert.False(gm.SHOW_DEBUG);
        Assert.Equal(1999, gm.gameData.cookies);
        Run(program, "press Menu", "wait 2");
        Assert.IsType<InventoryMenuModel>(Menu(program));
        bool airbag = gm.gameData.upgradeAirbagFist;
        Run(program, "key F9");
        Assert.NotEqual(airbag, gm.gameData.upgradeAirbagFist);

        program = QaGame("F2");
        Assert.Equal("Game1/NormalMode/KingdomOfLostBalloons/Occupied/MainStreet", program.gm.levelName);
        Assert.True(program.gm.gameData.IsFlagSet("DefeatedSelqet"));
        program = QaGame("F3");
        Assert.Equal("Game1/NormalMode/KingdomOfLostBalloons/Restored/MainStreet", program.gm.levelName);
        Assert.True(program.gm.gameData.IsFlagSet("BeatGame"));
    }
    const string Library = "Game1/NormalMode/KingdomOfLostBalloons/Library";

    static Program InLibrary()
    {
        Program program = NewGameInSlot1();
        GameMaster gm = program.gm;
        gm.gameData = SaveLoadManager.CreateNewQuickStartGameData();
        gm.gameData.slotNumber = gm.currentSlot;
        gm.gameData.cookies = 100;
        gm.StartLevel(Library, true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
        Run(program, "wait 60");
        Assert.Equal(Library, gm.levelName);
        CloseDialog(program);
        return program;
    }

    static void CloseDialog(Program program)
    {
        for (int i = 0; i < 10 && program.gm.level.currentHotspot != null; i++)
        {
            Run(program, "press Jump", "wait 10");
        }
        Assert.Null(program.gm.level.currentHotspot);
    }

    static void WalkTo(Program program, float x)
    {
        ChrisModel chris = program.gm.level.chris;
        for (int i = 0; i < 200 && chris.position.x < x; i++)
        {
            Run(program, "hold Move Horizontal 1 2");
        }
        Run(program, "wait 10");
    }

    static string Shown(Program program, string field)
    {
        foreach (string line in program.Look().Split('\n'))
        {
            if (line.StartsWith("  " + field + ": "))
            {
                return line.Substring(field.Length + 4);
            }
        }
        return null;
    }

    [Fact]
    public void LibraryOpensReturnedSkyBookVolumesAndTheBookReaderShowsPages()
    {
        Program program = InLibrary();
        GameMaster gm = program.gm;
        gm.gameData.global["ReturnedSkyBookJ"] = "true";
        Run(program, "press Punch", "wait 2");
        Assert.IsType<LibraryMenuModel>(Menu(program));
        Assert.Equal("Volume J", Shown(program, "option1Text"));
        Run(program, Down, "press Confirm", "wait 2");
        Assert.IsType<LibraryReaderMenuModel>(Menu(program));
        Assert.Equal("Volume J", Shown(program, "titleText"));
        Assert.StartsWith("Weston James", Shown(program, "pageText"));
        Run(program, "press Cancel", "wait 2", Down, "press Confirm", "wait 2");
        Assert.IsType<LibraryMenuModel>(Menu(program));
        Run(program, Up, Up, "press Confirm", "wait 2");
        Assert.Null(gm.level.levelMenu);

        WalkTo(program, 8.5f);
        Run(program, "press Punch", "wait 2");
        Assert.IsType<LibraryReaderMenuModel>(Menu(program));
        Assert.Equal("Notice", Shown(program, "titleText"));
        Assert.StartsWith("The library is open to every balloon.", Shown(program, "pageText"));
        Run(program, "press Confirm", "wait 2");
        Assert.Null(gm.level.levelMenu);
    }

    [Fact]
    public void MusicianPlaysTheChosenSong()
    {
        Program program = InLibrary();
        GameMaster gm = program.gm;
        WalkTo(program, 13.5f);
        Run(program, "press Punch", "wait 2");
        Assert.IsType<MusicianMenuModel>(Menu(program));
        Assert.Equal("Flying High", Shown(program, "song1Text"));
        Run(program, Right, "press Confirm", "wait 2");
        Assert.Equal("Count Junior's Theme", Shown(program, "song1Text"));
        Run(program, Down, Down, "press Confirm", "wait 2");
        Assert.Equal("07-Floating Away", gm.soundManager.currentSongName);
        Run(program, "press Cancel", "wait 2");
        Assert.Null(gm.level.levelMenu);
    }

    [Fact]
    public void SlotMachineTakesCookiesStopsReelsAndPaysOut()
    {
        Program program = InLibrary();
        GameMaster gm = program.gm;
        WalkTo(program, 18.5f);
        Run(program, "press Punch", "wait 2");
        Assert.IsType<LevelYesNoQueryModel>(Menu(program));
        Assert.Equal("Insert 7 cookies?", Shown(program, "queryText"));
        Run(program, "wait 10", Left, "press Confirm", "wait 2");
        Assert.IsType<SlotMachineModel>(Menu(program));
        Assert.Equal(93, gm.gameData.cookies);
        Run(program, "wait 20", "press Confirm", "wait 20", "press Confirm", "wait 20", "press Confirm");
        string won = null;
        for (int i = 0; i < 400 && !(Menu(program) is LevelYesNoQueryModel); i++)
        {
            Run(program, "wait 1");
            won = won ?? gm.level.instructionMessage;
        }
        Assert.IsType<LevelYesNoQueryModel>(Menu(program));
        int payout = gm.gameData.cookies - 93;
        Assert.Contains(payout, new[] { 0, 100, 200, 300, 400, 500 });
        Assert.Equal(payout == 0 ? null : "You won " + payout + " cookies!", won);
        Run(program, "press Confirm", "wait 2");
        Assert.Null(gm.level.levelMenu);
    }

    [Fact]
    public void GeographyTriviaAsksFiveTimedQuestionsAndStoresTheScore()
    {
        Program program = InLibrary();
        GameMaster gm = program.gm;
        WalkTo(program, 23.5f);
        Run(program, "press Punch", "wait 2");
        Assert.IsType<GeographyTriviaMenuModel>(Menu(program));
        int correct = 0;
        for (int q = 0; q < 5; q++)
        {
            Assert.StartsWith("Question " + (q + 1) + " - 10", Shown(program, "titleText"));
            string question = Shown(program, "pageText").Split(" / ")[0];
            GeographyTriviaMenuModel.Question asked = GeographyTriviaMenuModel.deck.Find(d => LocalizationManager.GetTranslation(d.questionKey) == question);
            Assert.NotNull(asked);
            GeographyTriviaMenuModel trivia = (GeographyTriviaMenuModel)Menu(program);
            int target = q % 2 == 0 ? (int)asked.correctAnswer : ((int)asked.correctAnswer + 1) % 4;
            while ((int)trivia.selection != target)
            {
                Run(program, Down);
            }
            if (q == 4)
            {
                Run(program, "wait 260");
                Assert.StartsWith("Question 5 - 5", Shown(program, "titleText"));
                Run(program, "wait 260");
            }
            else
            {
                Run(program, "press Confirm");
            }
            correct += target == (int)asked.correctAnswer ? 1 : 0;
            Run(program, "wait 25");
        }
        Assert.Null(gm.level.levelMenu);
        Assert.Equal(3, correct);
        Assert.Equal("60", gm.gameData.global["GeographyTriviaScore"]);
        Run(program, "wait 60");
        Assert.Contains("dialog: I know my geography!", program.Look());
    }

    [Fact]
    public void ScriptedYesNoQueryRunsTheChosenBranch()
    {
        Program program = InLibrary();
        GameMaster gm = program.gm;
        WalkTo(program, 28.5f);
        Run(program, "press Punch", "wait 2");
        Assert.IsType<LevelYesNoQueryModel>(Menu(program));
        Assert.Equal("Borrow a book?", Shown(program, "queryText"));
        Run(program, "wait 10", Left, "press Confirm", "wait 60");
        Assert.True(gm.gameData.IsFlagSet("LibraryBorrowedBook"));
        Assert.Contains("dialog: I'll bring it back soon.", program.Look());
    }
    static Program InLibraryWith(Func<GameData> newGameData)
    {
        Program program = NewGameInSlot1();
        GameMaster gm = program.gm;
        gm.gameData = newGameData();
        gm.gameData.slotNumber = gm.currentSlot;
        gm.StartLevel(Library, true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
        Run(program, "wait 60");
        CloseDialog(program);
        return program;
    }

    [Fact]
    public void InventoryMenuShowsStatsChoosesAttackOpensReferenceOptionsAndSavesAndQuits()
    {
        Program program = InLibraryWith(SaveLoadManager.CreateNewPreEgyptGameData);
        GameMaster gm = program.gm;
        gm.gameData.global["GotFlagUSA"] = "true";
        gm.gameData.global["GotSkyBookJ"] = "true";
        Run(program, "press Menu", "wait 40");
        Assert.IsType<InventoryMenuModel>(Menu(program));
        Assert.True(gm.paused);
        Assert.Equal("Health 3/3", Shown(program, "healthText"));
        Assert.Equal("Cookies 180", Shown(program, "cookiesText"));
        Assert.Equal("Magic 50/50", Shown(program, "magicText"));
        Assert.Equal(gm.GetHintText() + " (dim)", Shown(program, "cloudText"));
        Assert.Null(Shown(program, "completionText"));
        Assert.Equal("book8", Shown(program, "books"));
        Assert.Contains("flagUSA", Shown(program, "flags"));
        Assert.DoesNotContain("flagJapan", Shown(program, "flags"));

        Run(program, Down, "press Confirm", "wait 2");
        Assert.Equal(GameData.ActionEnum.FIREBALL, gm.gameData.currentAction);
        Run(program, "press Sonic Burst Punch", "wait 2");
        Assert.IsType<InventoryReaderMenuModel>(Menu(program));
        Assert.Equal("Ability Reference", Shown(program, "titleText"));
        Assert.StartsWith("Fireball:", Shown(program, "pageText"));
        Run(program, "press Cancel", "wait 2");
        Assert.IsType<InventoryMenuModel>(Menu(program));

        Run(program, Right, Up, "press Confirm", "wait 2");
        Assert.IsType<OptionsMenuModel>(Menu(program));
        Assert.Equal("Difficulty", Shown(program, "difficultyText"));
        Run(program, Up, "press Confirm", "wait 2");
        Assert.IsType<DifficultyMenuModel>(Menu(program));
        Run(program, Down, Down, Down, "press Confirm", "wait 2");
        Assert.IsType<YesNoQueryModel>(Menu(program));
        Assert.Contains("new modes can't be unlocked", Shown(program, "queryText"));
        Run(program, Left, "press Confirm", "wait 2");
        Assert.Equal(GameData.DifficultyEnum.Ridiculously_Easy, gm.gameData.difficulty);
        Assert.True(gm.gameData.unlocksBlocked);
        Assert.IsType<OptionsMenuModel>(Menu(program));
        Run(program, "press Cancel", "wait 2");
        Assert.IsType<InventoryMenuModel>(Menu(program));

        Run(program, Down, "press Confirm", "wait 40");
        Assert.False(gm.paused);
        Assert.Null(gm.pauseMenu);

        gm.gameData.global["BeatGame"] = "true";
        Run(program, "press Menu", "wait 40");
        Assert.StartsWith("Completion ", Shown(program, "completionText"));
        Run(program, Right, Down, "press Confirm", "wait 2");
        Assert.Contains("main menu", Shown(program, "queryText"));
        Run(program, Left, "press Confirm", "wait 2");
        Assert.NotNull(gm.titleScreen);
        Assert.Null(gm.level);

        program = Restart();
        Run(program, "press Confirm", "wait 2");
        Assert.StartsWith("Library", Shown(program, "slot1Text"));
    }
    [Fact]
    public void SwitchingLanguageChangesTermsAndLevelTextsAndIsSaved()
    {
        try
        {
            Program program = TitleOptions();
            GameMaster gm = program.gm;
            Assert.Equal("Language: English", Shown(program, "difficultyText"));
            Run(program, Up, Right, "wait 2");
            Assert.Equal("Idioma: Español", Shown(program, "difficultyText"));
            Assert.Equal("es", LocalizationManager.CurrentLanguageCode);
            Assert.Contains("languageCode=\"es\"", SettingsFile());
            Run(program, Right, "wait 2");
            Assert.Equal("Langue: Français", Shown(program, "difficultyText"));
            Run(program, Left, "press Cancel", "wait 2");
            Assert.IsType<LogoMenuModel>(Menu(program));

            program = Restart();
            gm = program.gm;
            Assert.Equal("es", gm.settingsData.languageCode);
            Run(program, "press Confirm", "wait 2");
            Assert.Equal("Atrás", Shown(program, "backText"));
            Assert.Equal("Nueva partida", Shown(program, "slot1Text"));
            Run(program, "press Confirm", "wait 2", "press Confirm", "wait 2", "press Confirm", "wait 80");
            gm.gameData = SaveLoadManager.CreateNewQuickStartGameData();
            gm.gameData.slotNumber = gm.currentSlot;
            gm.StartLevel(Library, true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
            Run(program, "wait 100");
            Assert.Contains("dialog: ¡Cuántos libros hay aquí arriba!", program.Look());
            Assert.Equal("Biblioteca del Cielo", gm.level.locationNameMessage);
            CloseDialog(program);
            WalkTo(program, 28.5f);
            Run(program, "press Punch", "wait 2");
            Assert.Equal("¿Tomar prestado un libro?", Shown(program, "queryText"));
            Run(program, "wait 10", Left, "press Confirm", "wait 60");
            Assert.Contains("dialog: Lo devolveré pronto.", program.Look());

            program = Restart();
            Run(program, "press Confirm", "wait 2");
            Assert.StartsWith("Biblioteca", Shown(program, "slot1Text"));
        }
        finally
        {
            LocalizationManager.CurrentLanguageCode = "en";
        }
    }
    [Fact]
    public void DemoModeOffersTheDemoGameAndBlocksUnlocks()
    {
        Program program = Title("--demo");
        GameMaster gm = program.gm;
        Run(program, "press Confirm", "wait 2", "press Confirm", "wait 2");
        Assert.IsType<GameModeMenuModel>(Menu(program));
        Assert.StartsWith("Demo Version", Shown(program, "type2Text"));
        Run(program, Down, Down, "press Confirm", "wait 2");
        Assert.IsType<GameModeMenuModel>(Menu(program));
        Run(program, Up, "press Confirm", "wait 2");
        Assert.IsType<DifficultyMenuModel>(Menu(program));
        Run(program, "press Confirm", "wait 80");
        Assert.Equal("PlaythroughDemo/Alabama1", gm.levelName);
        Assert.Equal(6, gm.gameData.maxHealth);
        CloseDialog(program);
        Assert.False(gm.lockData.QuickStartUnlocked);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "global.aoc")));
    }

    [Fact]
    public void SteamDemoKeepsEnglishAndBlocksOtherGameModes()
    {
        try
        {
            Program program = TitleOptions("--qa");
            Run(program, "key F12", Up, Right, "wait 2", "press Cancel", "wait 2");
            Assert.Equal("es", program.gm.settingsData.languageCode);

            program = Restart("--steam-demo");
            Assert.Equal("en", LocalizationManager.CurrentLanguageCode);
            Assert.True(program.gm.lockData.QuickStartUnlocked);
            Run(program, Right, "press Confirm", "wait 2", Up, Right, "wait 2");
            Assert.Equal("es", program.gm.settingsData.languageCode);
            Assert.Equal("en", LocalizationManager.CurrentLanguageCode);
            Run(program, "press Cancel", "wait 2", Left, "press Confirm", "wait 2", "press Confirm", "wait 2");
            Assert.IsType<GameModeMenuModel>(Menu(program));
            foreach (string row in new[] { Down, Down, Down })
            {
                Run(program, row, "press Confirm", "wait 2");
                Assert.IsType<GameModeMenuModel>(Menu(program));
            }
        }
        finally
        {
            LocalizationManager.CurrentLanguageCode = "en";
        }
    }
    [Fact]
    public void MouseClicksAndHoversReachTheMenuHandlers()
    {
        Program program = Session.Start();
        GameMaster gm = program.gm;
        Run(program, "wait 12", "click TitleScreenPlay");
        Assert.IsType<GameSlotMenuModel>(Menu(program));
        Run(program, "hover TitleScreenBack");
        Assert.Equal(GameSlotMenuModel.Selection.BACK, ((GameSlotMenuModel)Menu(program)).selection);
        Run(program, "click TitleScreenBack", "hover TitleScreenOptions");
        Assert.Equal(LogoMenuModel.Selection.OPTIONS, ((LogoMenuModel)Menu(program)).selection);
        Run(program, "click TitleScreenOptions", "click TitleScreenOptionsAudio");
        Assert.IsType<AudioMenuModel>(Menu(program));
        Run(program, "click PauseMenuAudioOption1", "click PauseMenuAudioOption2 right");
        Assert.Equal(0.7f, gm.settingsData.musicVolume, 3);
        Assert.Equal(0.5f, gm.settingsData.ambienceVolume, 3);
        Assert.Contains("ambienceVolume=\"0.5\"", SettingsFile());
        Run(program, "click PauseMenuAudioBack");
        Assert.IsType<OptionsMenuModel>(Menu(program));
        Assert.Equal("no GameMaster.HandleClick_Nothing\n", program.Run("click Nothing"));
    }
    [Fact]
    public void OptionsMenuOnTheMapOffersDifficultyAndTheMapIsSavedToTheSlot()
    {
        Program program = NewGameInSlot1();
        GameMaster gm = program.gm;
        gm.StartWorldMap();
        Run(program, "wait 40", "press Menu", "wait 40");
        Assert.NotNull(gm.worldMap);
        Assert.IsType<InventoryMenuModel>(Menu(program));
        Run(program, Up, "press Confirm", "wait 2");
        Assert.IsType<OptionsMenuModel>(Menu(program));
        Assert.Equal("Difficulty", Shown(program, "difficultyText"));
        Run(program, Up, "press Confirm", "wait 2", Down, "press Confirm", "wait 2");
        Assert.Equal("Change the difficulty setting?", Shown(program, "queryText"));
        Run(program, "press Confirm", "wait 2");
        Assert.IsType<DifficultyMenuModel>(Menu(program));
        Run(program, Down, "press Confirm", "wait 2", Left, "press Confirm", "wait 2");
        Assert.Equal(GameData.DifficultyEnum.Hard_For_No_Reason, gm.gameData.difficulty);
        Assert.False(gm.gameData.unlocksBlocked);
        Assert.IsType<OptionsMenuModel>(Menu(program));

        program = Restart();
        Run(program, "press Confirm", "wait 2");
        Assert.StartsWith("World Map", Shown(program, "slot1Text"));
        Run(program, "press Confirm", "wait 60");
        Assert.NotNull(program.gm.worldMap);
    }
}
