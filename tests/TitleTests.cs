using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TitleTests
{
    const string Down = "hold Move Vertical Menu -1 1";

    static Program AtLogoMenu(params string[] args)
    {
        Program program = Session.Start(args);
        program.Run("wait 15");
        program.Run("press Confirm");
        program.Run("wait 15");
        return program;
    }

    static Program AtGameModeMenu(params string[] args)
    {
        Program program = AtLogoMenu(args);
        program.Run("press Confirm");
        program.Run("wait 15");
        program.Run("press Confirm");
        program.Run("wait 15");
        return program;
    }

    static void RunUntilLevel(Program program)
    {
        for (int i = 0; i < 300 && (program.gm.level == null || program.gm.level.currentMessage == null); i++)
        {
            program.Run("wait 1");
        }
    }

    public static Program StoryInAlabama1(int difficulty, params string[] args)
    {
        Program program = AtGameModeMenu(args);
        program.Run("press Confirm");
        program.Run("wait 15");
        for (int i = 0; i < difficulty; i++)
        {
            program.Run(Down);
        }
        program.Run("press Confirm");
        RunUntilLevel(program);
        program.Run("wait 100");
        program.Run("press Jump");
        program.Run("hold Move Horizontal 1 150");
        program.Run("wait 60");
        Assert.Equal("Game1/NormalMode/Alabama/Alabama1", program.gm.levelName);
        return program;
    }

    public static void CrossAlabama1(Program program)
    {
        foreach (string line in new[] { "hold Move Horizontal 1 190", "key RightArrow+Z 25", "hold Move Horizontal 1 10", "key RightArrow+Z 25", "wait 30",
            "hold Move Vertical -1 30", "key DownArrow+X 10", "wait 30", "hold Move Horizontal 1 200" })
        {
            program.Run(line);
        }
    }

    [Fact]
    public void BootLoadsDataAndStartsTitleMusic()
    {
        Program program = Session.Start();
        GameMaster gm = program.gm;
        Assert.NotNull(gm.settingsData);
        Assert.NotNull(gm.lockData);
        Assert.NotNull(gm.titleScreen);
        Assert.Equal("01-Flying High", gm.soundManager.currentSongName);
        Assert.StartsWith("mode: title (PRESENTS)", program.Look());
    }

    [Fact]
    public void TitleIntroFadesThroughPresentsAndPublisherAndAnyButtonSkipsToLogoMenu()
    {
        Program program = Session.Start();
        List<TitleScreenModel.TitleScreenState> seen = new List<TitleScreenModel.TitleScreenState>();
        for (int i = 0; i < 600 && program.gm.titleScreen.state != TitleScreenModel.TitleScreenState.LOGO; i++)
        {
            if (!seen.Contains(program.gm.titleScreen.state))
            {
                seen.Add(program.gm.titleScreen.state);
            }
            program.Run("wait 1");
        }
        Assert.Equal(new[] { TitleScreenModel.TitleScreenState.PRESENTS, TitleScreenModel.TitleScreenState.PRESENTS_FADE_OUT,
            TitleScreenModel.TitleScreenState.PUBLISHER, TitleScreenModel.TitleScreenState.PUBLISHER_FADE_OUT }, seen);
        Assert.IsType<LogoMenuModel>(program.gm.titleScreen.menu);

        program = Session.Start();
        program.Run("wait 15");
        program.Run("press Punch");
        Assert.Equal(TitleScreenModel.TitleScreenState.LOGO, program.gm.titleScreen.state);
        Assert.Contains("menu: LogoMenuModel [PLAY] OPTIONS CREDITS QUIT", program.Look());
    }

    [Fact]
    public void LogoMenuOpensPlayAndOptionsRollsCreditsAndQuitsOnYes()
    {
        Program program = AtLogoMenu();
        program.Run("press Confirm");
        Assert.IsType<GameSlotMenuModel>(program.gm.titleScreen.menu);
        program.Run("wait 15");
        program.Run("press Cancel");
        program.Run("hold Move Horizontal Menu 1 1");
        program.Run("press Confirm");
        Assert.IsType<OptionsMenuModel>(program.gm.titleScreen.menu);
        program.Run("wait 15");
        program.Run("press Cancel");
        program.Run("hold Move Horizontal Menu 1 1");
        program.Run("press Confirm");
        LogoMenuModel logo = Assert.IsType<LogoMenuModel>(program.gm.titleScreen.menu);
        float startY = logo.creditsY;
        program.Run("wait 30");
        Assert.True(logo.creditsMode && logo.creditsY > startY);
        Assert.Contains("creditsBox: Game Design", program.Look());
        program.Run("press Confirm");
        Assert.False(logo.creditsMode);
        Assert.DoesNotContain("creditsBox", program.Look());
        program.Run("hold Move Horizontal Menu 1 1");
        program.Run("press Confirm");
        Assert.Contains("queryText: Are you sure you want to quit?", program.Look());
        program.Run("hold Move Horizontal Menu -1 1");
        program.Run("press Confirm");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void EmptySlotStartsNewGameAndUsedSlotShowsItsLevelCookiesAndPlayTime()
    {
        Program program = AtLogoMenu();
        string data = Application.persistentDataPath;
        program.Run("press Confirm");
        program.Run("wait 15");
        Assert.Contains("slot1Text: New Game", program.Look());
        program.Run("press Confirm");
        Assert.IsType<GameModeMenuModel>(program.gm.titleScreen.menu);
        program.Run("wait 15");
        program.Run("press Confirm");
        program.Run("wait 15");
        program.Run("press Confirm");
        RunUntilLevel(program);

        program = AtLogoMenu("--data", data);
        program.Run("press Confirm");
        program.Run("wait 15");
        Assert.Contains("slot1Text: Alabama /   Cookies 0    Time played 00:00 /   Story Mode (Recommended)", program.Look());
        Assert.Contains("slot2Text: New Game", program.Look());
    }

    [Fact]
    public void GameModeMenuStartsStoryAndKeepsOtherModesLockedUntilLockDataUnlocksThem()
    {
        Program program = AtGameModeMenu("--qa");
        Assert.Contains("type3Text: Mean Mode (dim)", program.Look());
        for (int i = 0; i < 3; i++)
        {
            program.Run(Down);
            program.Run("press Confirm");
            Assert.IsType<GameModeMenuModel>(program.gm.titleScreen.menu);
        }
        program.Run("key F12");
        Assert.True(program.gm.lockData.MeanModeUnlocked);
        Assert.Contains("type3Text: Mean Mode\n", program.Look());
        program.Run("hold Move Vertical Menu 1 1");
        program.Run("press Confirm");
        Assert.IsType<DifficultyMenuModel>(program.gm.titleScreen.menu);
        program.Run("wait 15");
        program.Run("press Confirm");
        RunUntilLevel(program);
        Assert.Equal("Game1/MeanMode/Intro/Alabama", program.gm.levelName);
        Assert.Equal(GameData.GameModeEnum.Mean_Mode, program.gm.gameData.gameMode);

        program = AtGameModeMenu();
        program.Run("press Confirm");
        Assert.IsType<DifficultyMenuModel>(program.gm.titleScreen.menu);
    }

    [Fact]
    public void ChosenDifficultyStartsNormalGameSavesLoadsSpritesDrawsAndRunsMainScript()
    {
        Program program = AtGameModeMenu();
        program.Run("press Confirm");
        program.Run("wait 15");
        program.Run(Down);
        program.Run("press Confirm");
        RunUntilLevel(program);
        GameMaster gm = program.gm;
        Assert.Equal("Game1/NormalMode/Intro/Alabama", gm.levelName);
        Assert.Equal(GameData.DifficultyEnum.Hard_For_No_Reason, gm.gameData.difficulty);
        SaveLoadManager.LoadGames();
        Assert.Equal("Game1/NormalMode/Intro/Alabama", SaveLoadManager.saveGame[0].currentLevel);
        Assert.True(GameObject.Find("LevelSpriteManager").GetComponent<LevelSpriteManager>().spritesByName.ContainsKey("RockTile_0"));
        Assert.Equal(40, gm.level.view.tileViews.Count);
        program.Run("wait 120");
        Assert.Contains("dialog: What a nice day for a float over Alabama!", program.Look());
        program.Run("press Jump");
        Assert.Null(gm.level.currentMessage);
        Assert.DoesNotContain("dialog:", program.Look());
        Assert.Empty(PlayerLoop.errors);
    }

    [Fact]
    public void NewStoryGameCrossesAlabama1OnFootIntoAlabama2()
    {
        Program program = StoryInAlabama1(0);
        Assert.Equal(GameData.FloatAbilitiesEnum.NO_FLOAT, program.gm.gameData.floatAbility);
        Assert.Equal(0, program.gm.gameData.maxBalloons);
        CrossAlabama1(program);
        Assert.Equal("Game1/NormalMode/Alabama/Alabama2", program.gm.levelName);
        Assert.Equal(3f, program.gm.gameData.health);
    }

    [Fact]
    public void CancelOnDifficultyMenuGoesBackToGameModeMenu()
    {
        Program program = AtGameModeMenu();
        GameModeMenuModel gameMode = Assert.IsType<GameModeMenuModel>(program.gm.titleScreen.menu);
        program.Run("press Confirm");
        Assert.IsType<DifficultyMenuModel>(program.gm.titleScreen.menu);
        program.Run("wait 15");
        program.Run("press Cancel");
        Assert.Same(gameMode, program.gm.titleScreen.menu);
        Assert.Null(program.gm.level);
    }
}
