using UnityEngine;
using Xunit;

public class ScriptTests
{
    static Program Level(string name)
    {
        Program program = Session.Start();
        program.Run("level Game1/NormalMode/Alabama/" + name);
        return program;
    }

    static void Say(Program program)
    {
        MessageModel message = program.gm.level.currentMessage;
        while (program.gm.level != null && program.gm.level.currentMessage == message)
        {
            program.Run("wait 10");
            program.Run("press Jump");
        }
    }

    static void RunTo(Program program, string script)
    {
        LevelModel level = program.gm.level;
        for (int i = 0; i < 600 && (script == null ? level.currentHotspot != null : level.currentHotspot == null || level.currentHotspot.scripts[level.currentScript].GetType().Name != script); i++)
        {
            program.Run("wait 1");
            if (level.currentMessage != null && level.currentMessage.currentCharacter >= level.currentMessage.msg.Length)
            {
                program.Run("press Jump");
            }
        }
    }

    static bool Flag(Program program, string name)
    {
        return program.gm.gameData.IsFlagSet(name);
    }

    [Fact]
    public void FlowTakesBothBranchesOfEveryConditionAndAnswersQueries()
    {
        Program program = Session.Start();
        program.gm.lockData.MeanModeUnlocked = true;
        program.Run("level Game1/NormalMode/Alabama/Alabama2");
        program.Run("wait 120");
        program.Run("press Jump");
        program.Run("wait 15");
        program.Run("hold Move Horizontal Menu -1 1");
        program.Run("press Confirm");
        program.Run("wait 15");
        program.Run("press Confirm");
        program.Run("wait 2");
        string[] conditions = { "flagNotSet", "flagSet", "cookiesLessThan", "monsterInLevel", "currentSongIsNot", "counterEquals",
            "completionEquals", "counterGreaterThan", "counterLessThan", "shirtColorIsNot", "shirtColorIs", "chrisHigherThan",
            "magicMeterOn", "spellNotSelected", "allReceptaclesFilled", "checkpointSetFor", "or", "and" };
        foreach (string condition in conditions)
        {
            Assert.True(Flag(program, "A." + condition + ".yes") != Flag(program, "B." + condition + ".yes"), condition);
            Assert.True(Flag(program, "A." + condition + ".no") != Flag(program, "B." + condition + ".no"), condition);
        }
        Assert.True(Flag(program, "A.unlocksAllowed.yes") && Flag(program, "B.isSteamDemo.no") && Flag(program, "A.locked.no"));
        Program demo = TitleTests.StoryInAlabama1(2, "--steam-demo");
        TitleTests.CrossAlabama1(demo);
        demo.Run("wait 5");
        Assert.True(Flag(demo, "A.unlocksAllowed.no") && Flag(demo, "B.isSteamDemo.yes"));
        Assert.True(Flag(demo, "B.locked.yes"));
        Assert.True(Flag(program, "FlowPartA") && Flag(program, "FlowPartB"));
        Assert.True(Flag(program, "FlowQueryYes") && Flag(program, "FlowQueryNo"));
        Assert.True(Flag(program, "FlowDone"));
    }

    [Fact]
    public void DialogueShowsPortraitsWaitsForKeysAndSetsTexts()
    {
        Program program = Level("Alabama3");
        program.Run("wait 20");
        LevelModel level = program.gm.level;
        Assert.Equal("Ganaraj", level.currentMessage.face);
        Assert.Equal("Happy", level.currentMessage.expression);
        Assert.Contains("text LocationNameText: Ganaraj's Yard", program.Look());
        program.Run("wait 100");
        Assert.Equal("Worried", level.currentMessage.expression);
        Assert.Contains("dialog: Chris! Over here! Something is wrong with the sky.", program.Look());
        MessageModel titleCard = new MessageModel(level);
        titleCard.face = "titleCard";
        titleCard.rawMsg = titleCard.msg = "[Happy]Chapter One";
        level.currentHotspot.scripts.Insert(level.currentScript + 1, titleCard);
        program.Run("press Jump");
        Assert.Same(titleCard, level.currentMessage);
        program.Run("press Jump");
        Assert.Equal("Chris", level.currentMessage.face);
        program.Run("wait 120");
        Assert.Contains("dialog: The sky? It looks fine to me. Press Z if you agree.", program.Look());
        program.Run("press Jump");
        program.Run("wait 2");
        Assert.Equal("Look up at the sky.", level.hintText);
        Assert.Contains("text InstructionText: Press Z to jump.", program.Look());
    }

    [Fact]
    public void HudShowsBossBarAndCompassThenHides()
    {
        Program program = Level("Alabama3");
        program.Run("wait 120");
        program.Run("press Jump");
        program.Run("wait 120");
        program.Run("press Jump");
        LevelModel level = program.gm.level;
        Assert.Null(level.bossHealthBarTarget);
        Assert.True(level.magicCompassCounter > 0);
        program.Run("wait 5");
        Assert.True(level.hideHUD);
        Assert.Equal("None", level.currentMessage.face);
    }

    [Fact]
    public void GameDataScriptsChangeTheSavedGame()
    {
        Program program = Level("Alabama4");
        program.Run("wait 100");
        GameData data = program.gm.gameData;
        Assert.Contains("dialog: A balloon, a red shirt, and 25 cookies!", program.Look());
        Assert.Equal("2", data.global["BalloonsForSale"]);
        Assert.True(data.IsFlagSet("MetBalloonSeller") && !data.IsFlagSet("SellerAway"));
        Assert.Equal(1, data.maxBalloons);
        Assert.Equal(4, data.maxHealth);
        Assert.Equal(60, data.maxMp);
        Assert.True(data.knowsFireball && !data.knowsCrystal && data.upgradeSuperBounce);
        Assert.Equal(GameData.FloatAbilitiesEnum.CAN_SWITCH, data.floatAbility);
        Assert.Equal(GameData.ChrisOutfitEnum.RED, data.chrisOutfit);
        Assert.True(program.gm.level.lockSpell);
        data.health = 1;
        program.Run("press Jump");
        program.Run("wait 3");
        Assert.Equal(4, data.health);
        Assert.Contains("I feel much better.", program.gm.level.currentMessage.msg);
    }

    [Fact]
    public void ProgressScriptsMarkTheMapSaveUnlocksAndEarnAchievements()
    {
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        Program program = Level("Alabama5");
        program.Run("wait 60");
        System.Console.SetOut(console);
        GameData data = program.gm.gameData;
        Assert.True(data.worldMapLocations["Transylvania"].available);
        Assert.Equal("!", data.worldMapLocations["Transylvania"].icon);
        Assert.Null(data.worldMapLocations["Alabama"].icon);
        Assert.Equal("Game1/NormalMode/Alabama/Alabama5", data.worldMapLocations["Transylvania"].checkpointFilename);
        Assert.Null(data.worldMapLocations["Alabama"].checkpointFilename);
        Assert.Equal(-3.8f, data.worldMapX, 3);
        Assert.Equal(1.5f, data.worldMapY, 3);
        Assert.True(program.gm.level.floatToWorldMap);
        Assert.Contains("Galaxy: achievement ACH_HILLTOP unlocked", log.ToString());
        Assert.Contains("text Credits1Text", program.Look());

        Program blocked = Session.Start();
        blocked.Run("level Game1/NormalMode/TheVortex/Ending");
        blocked.gm.gameData.unlocksBlocked = true;
        foreach (string line in new[] { "wait 40", "press Jump", "wait 40", "press Jump", "wait 5" })
        {
            blocked.Run(line);
        }
        Assert.Equal("Thanks for playing!", blocked.gm.level.instructionMessage);
        Assert.False(blocked.gm.lockData.MeanModeUnlocked || blocked.gm.lockData.DevCommentaryUnlocked);
    }

    [Fact]
    public void AudioScriptsStartFadeAndStopMusicAndAmbience()
    {
        Program program = Level("Alabama6");
        program.Run("wait 20");
        SoundManager sound = program.gm.soundManager;
        Assert.Equal("02-Something in the Bushes", sound.currentSongName);
        Assert.Equal("Wind", sound.currentAmbienceName);
        Assert.True(sound.IsGlobalSound2Playing());
        float fadingIn = sound.GetSongVolume();
        program.Run("wait 30");
        Assert.True(sound.GetSongVolume() > fadingIn);
        Say(program);
        program.Run("wait 20");
        Assert.Equal("02-Something in the Bushes", sound.currentSongName);
        program.Run("wait 60");
        Assert.Equal("03-Bamavania", sound.currentSongName);
        Assert.Equal("", sound.currentAmbienceName);
    }

    [Fact]
    public void TransitionsStartRestartAndEndTheGame()
    {
        Program program = Level("Alabama3");
        program.Run("wait 20");
        Say(program);
        Say(program);
        program.Run("wait 5");
        Say(program);
        program.Run("wait 60");
        Assert.Equal("Game1/NormalMode/Alabama/Alabama4", program.gm.levelName);

        program = Level("Alabama6");
        program.Run("wait 20");
        LevelModel first = program.gm.level;
        Say(program);
        program.Run("wait 90");
        Say(program);
        program.Run("wait 60");
        Assert.NotSame(first, program.gm.level);
        Assert.True(Flag(program, "CreekSweptBack"));
        Assert.Equal(3f, program.gm.level.chris.position.x);
        Say(program);
        program.Run("wait 90");
        Assert.Contains("queryText: Cross the creek to the windy field?", program.Look());
        program.Run("hold Move Horizontal Menu -1 1");
        program.Run("press Confirm");
        program.Run("wait 60");
        Assert.Equal("Game1/NormalMode/Alabama/Alabama7", program.gm.levelName);

        program = Level("Alabama6");
        program.gm.gameData.global["CreekSweptBack"] = "true";
        program.Run("wait 20");
        Say(program);
        program.Run("wait 90");
        program.Run("press Confirm");
        program.Run("wait 5");
        Say(program);
        program.Run("wait 5");
        Assert.StartsWith("mode: title", program.Look());
    }

    [Fact]
    public void ChrisControlScriptsMoveFloatTetherWarpAndHideChris()
    {
        Program program = Level("Alabama7");
        LevelModel level = program.gm.level;
        ChrisModel chris = level.chris;
        RunTo(program, "GlowChrisModel");
        Assert.Equal(-9.95f, chris.position.y, 2);
        System.IO.StringWriter saved = new System.IO.StringWriter();
        using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(saved))
        {
            level.currentHotspot.scripts[level.currentScript].toXML(writer);
        }
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.LoadXml(saved.ToString());
        Assert.IsType<GlowChrisModel>(LevelLoader.getScriptModel(document.DocumentElement, level));
        Assert.True(chris.FacingRight);
        RunTo(program, "WalkChrisModel");
        program.Run("wait 51");
        Assert.True(chris.position.x > 8f);
        RunTo(program, "LetChrisFallModel");
        Assert.Equal(-7f, chris.position.y, 1);
        RunTo(program, "MessageModel");
        Assert.Equal(-9.95f, chris.position.y, 2);
        RunTo(program, "MagicallyImprisonChrisModel");
        Assert.Equal(8f, chris.position.x, 0);
        Assert.Equal(-7f, chris.position.y, 0);
        Assert.True(chris.suspended);
        RunTo(program, "WaitModel");
        Assert.True(chris.tethered);
        Assert.Equal(ChrisModel.FloatStateEnum.FLOATING, chris.FloatState);
        Assert.Equal(3, level.monsters.FindAll(monster => monster.type == "purple_spell").Count);
        program.Run("wait 26");
        RunTo(program, "WaitModel");
        Assert.True(chris.tethered);
        Assert.Equal(GameData.FloatAbilitiesEnum.MUST_FLOAT, program.gm.gameData.floatAbility);
        program.Run("wait 26");
        RunTo(program, "WaitModel");
        Assert.True(chris.hidden);
        Assert.False(chris.tethered);
        RunTo(program, null);
        Assert.False(chris.hidden);
        Assert.True(chris.hangingStoryMode);
        Assert.Equal(22.3f, chris.position.x, 1);
        Assert.Equal(0, level.monsters.FindAll(monster => monster.type == "purple_spell").Count);
        Assert.Contains("text InstructionText: Jump at the ledge to grab it, then press Z to pull yourself up.", program.Look());
        program.Run("hold Move Horizontal 1 4");
        Assert.True(chris.Hanging);
        for (int i = 0; i < 30 && !Flag(program, "WindyFieldClimbed"); i++)
        {
            program.Run("press Jump");
        }
        Assert.True(Flag(program, "WindyFieldClimbed"));
    }

    [Fact]
    public void MonsterControlScriptsWarpMoveTetherAndRemoveMonsters()
    {
        Program program = Level("Alabama8");
        program.Run("wait 5");
        Assert.Equal(GameData.FloatAbilitiesEnum.CAN_SWITCH, program.gm.gameData.floatAbility);
        LevelModel level = program.gm.level;
        MonsterModel countJr = level.monsterMap["CountJr"];
        RunTo(program, "MessageModel");
        Assert.Same(countJr, level.bossHealthBarTarget);
        Assert.Equal(countJr.maxHp, countJr.hp);
        Assert.Equal(12f, countJr.position.x, 1);
        Assert.Contains(level.monsterMap["Josh"], level.monsters);
        RunTo(program, "ShootCountJrSpellAtModel");
        program.Run("wait 20");
        Assert.Contains(level.monsters, monster => monster.type == "purple_spell");
        RunTo(program, "WaitModel");
        Assert.NotNull(level.monsterMap["Balloon"].tetherInfo);
        RunTo(program, "MoveToChrisModel");
        Assert.Null(level.monsterMap["Balloon"].tetherInfo);
        Assert.True(Vector2.Distance(countJr.position, level.monsterMap["Josh"].GetHitbox().center) < 0.6f);
        RunTo(program, "MoveOutOfCameraModel");
        Rect chris = level.chris.GetHitbox(false);
        Assert.Equal(chris.yMin - 3, level.monsterMap["Balloon"].position.y, 2);
        Assert.Equal(10f, countJr.position.x, 1);
        RunTo(program, "MessageModel");
        Assert.False(level.IsInCamera(countJr, 1.0f));
        Assert.Contains(level.monstersToRemove, monster => monster.type == "penguin_slider");
        Assert.Contains(level.monsters, monster => monster.type == "random_object");
        RunTo(program, "StartLevelModel");
        Assert.Null(level.bossHealthBarTarget);
        Assert.DoesNotContain(countJr, level.monsters);
        Assert.DoesNotContain(level.monsterMap["Josh"], level.monsters);
    }

    [Fact]
    public void MenuScriptsOpenMenusAndCinematicsEndOnTheWorldMap()
    {
        Program program = Level("Alabama11");
        program.Run("wait 20");
        Say(program);
        Assert.IsType<InventoryMenuModel>(program.gm.pauseMenu);
        Assert.Equal("SUPER BOUNCE", ((InventoryMenuModel)program.gm.pauseMenu).animationSelection);
        program.Run("wait 220");
        Assert.Null(program.gm.pauseMenu);
        System.Type[] menus = { typeof(LibraryMenuModel), typeof(MusicianMenuModel), typeof(LevelYesNoQueryModel), typeof(LibraryReaderMenuModel), typeof(GeographyTriviaMenuModel) };
        foreach (System.Type menu in menus)
        {
            program.Run("hold Move Horizontal 1 40");
            Assert.IsType(menu, program.gm.level.levelMenu);
            program.Run("press Cancel");
            program.Run("wait 20");
        }
        for (int i = 0; i < 14 && program.gm.level.levelMenu != null; i++)
        {
            program.Run("press Confirm");
            program.Run("wait 40");
        }
        Assert.True(Flag(program, "FairTriviaPlayed"));
        program.Run("hold Move Horizontal 1 60");
        program.Run("wait 40");
        Assert.Contains("monster: end_title_card", program.Look());
        program.Run("press Jump");
        program.Run("wait 40");
        Assert.Contains("monster: demo_reel", program.Look());
        program.Run("press Jump");
        program.Run("wait 60");
        Assert.StartsWith("mode: world map", program.Look());
    }

    [Fact]
    public void CameraEffectsAndGeometryScriptsChangeTheLevel()
    {
        Program program = Level("Alabama10");
        program.Run("wait 5");
        LevelModel level = program.gm.level;
        MonsterModel kim = level.monsterMap["Kim"];
        RunTo(program, "MessageModel");
        Assert.Same(kim.view.monsterPrefab, level.cameraTarget);
        Assert.True(program.gm.GetCameraRect().center.x > 20f);
        Say(program);
        program.Run("wait 1");
        Assert.True(level.view.shakeCameraAmount > 0);
        Assert.Contains(level.particles, particle => particle.type == "Explosion");
        Assert.Empty(level.decorations);
        Assert.Equal("", level.tiles.tiles[15][9]);
        Assert.False(level.tiles.obstacles[15][9]);
        Assert.Equal("Alabama/RockTile", level.tiles.tiles[16][9]);
        Assert.False(level.tiles.obstacles[16][9]);
        Assert.True(level.view.IsCollisionPhysicsActive());
        Assert.Single(level.collectables);
        Assert.Equal(10f, level.collectables[0].x);
        Assert.True(level.dark && program.gm.darknessPunchOutEffect.enabled);
        Assert.True(level.animationsFrozen);
        Say(program);
        Assert.False(level.dark || program.gm.darknessPunchOutEffect.enabled);
        Assert.Equal(new Color(0, 0.5f, 0, 0.5f), program.gm.faderController.fadeColor);
        RunTo(program, "StartLevelModel");
        Assert.Equal(new Color(0, 0, 0, 1), program.gm.faderController.fadeColor);
    }
}
