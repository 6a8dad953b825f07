using System;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class LevelTests
{
    const string Alabama1 = "Game1/NormalMode/Alabama/Alabama1";
    const float Floor = -9.95f;

    readonly ITestOutputHelper output;

    public LevelTests(ITestOutputHelper output)
    {
        this.output = output;
    }

    static Program StartAlabama1(Func<GameData> newGameData, float startX = float.NaN)
    {
        Program program = Session.Start();
        GameMaster gm = program.gm;
        program.Frames(5);
        CreditsModule.PopulateCredits();
        gm.titleScreen.startDifficulty = GameData.DifficultyEnum.Recommended;
        gm.gameData = newGameData();
        gm.gameData.difficulty = gm.titleScreen.startDifficulty;
        gm.gameData.slotNumber = gm.currentSlot;
        if (float.IsNaN(startX))
        {
            gm.StartLevel(Alabama1, true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
        }
        else
        {
            gm.StartLevel(Alabama1, true, true, false, startX, -10f, true, ChrisModel.FloatStateEnum.NORMAL);
        }
        program.Frames(20);
        Assert.NotNull(gm.level);
        Assert.Equal(Alabama1, gm.levelName);
        return program;
    }

    static KeyCode Key(string action, float value)
    {
        InputAction inputAction = ReInput.mapping.GetAction(action);
        Pole pole = value < 0 ? Pole.Negative : Pole.Positive;
        return ReInput.players.GetPlayer(0).controllers.maps.ElementMapsWithAction(ControllerType.Keyboard, inputAction.id, true)
            .First(map => map.axisContribution == pole && map.keyCode != KeyCode.None).keyCode;
    }

    static void Down(string action, float value = 1f)
    {
        Input.SetHeld(Key(action, value), true);
    }

    static void Up(string action, float value = 1f)
    {
        Input.SetHeld(Key(action, value), false);
    }

    static bool FramesUntil(Program program, int max, Func<bool> done)
    {
        for (int i = 0; i < max; i++)
        {
            if (done())
            {
                return true;
            }
            program.Frames(1);
        }
        return done();
    }

    void AssertNoErrors()
    {
        foreach (Exception e in PlayerLoop.errors.Take(3))
        {
            output.WriteLine("ERR " + e);
        }
        Assert.Empty(PlayerLoop.errors);
    }

    [Fact]
    public void WalkCrouchJumpAndLandOnTiles()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData);
        ChrisModel chris = program.gm.level.chris;
        Assert.Equal(2f, chris.position.x, 2);
        Assert.Equal(Floor, chris.position.y, 2);

        program.Run("hold Move Horizontal 1 20");
        Assert.True(chris.position.x > 3.5f);
        Assert.True(chris.FacingRight);
        Assert.Equal(Floor, chris.position.y, 2);
        Assert.False(chris.InAir);

        Down("Move Vertical", -1);
        program.Frames(5);
        Assert.True(chris.Crouched);
        Assert.True(chris.GetHitbox().height < 1f);
        Up("Move Vertical", -1);
        program.Frames(1);
        Assert.False(chris.Crouched);

        program.Run("hold Jump 1 10");
        Assert.True(chris.InAir);
        Assert.True(chris.position.y > Floor + 2f);
        Assert.True(FramesUntil(program, 60, () => !chris.InAir));
        Assert.Equal(Floor, chris.position.y, 2);
        Assert.Contains("chris: x=", program.Look());
        AssertNoErrors();
    }

    [Fact]
    public void HangOnLedgeAndClimbUp()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData, 18f);
        ChrisModel chris = program.gm.level.chris;

        Down("Move Horizontal", 1);
        Down("Jump");
        Assert.True(FramesUntil(program, 60, () => chris.Hanging));
        Up("Jump");
        program.Frames(5);
        Assert.True(chris.Hanging);
        Assert.Contains("hanging", program.Look());

        program.Run("hold Jump 1 15");
        Up("Move Horizontal", 1);
        Assert.False(chris.Hanging);
        Assert.True(FramesUntil(program, 60, () => !chris.InAir));
        Assert.Equal(-5.95f, chris.position.y, 2);
        Assert.True(chris.position.x > 19.55f && chris.position.x < 23f);
        AssertNoErrors();
    }

    [Fact]
    public void FallingIntoThePitKillsAndRestartsAtTheStart()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData, 27.5f);
        GameMaster gm = program.gm;
        LevelModel level = gm.level;
        ChrisModel chris = level.chris;

        program.Run("hold Move Horizontal 1 20");
        Assert.True(chris.InAir);
        Assert.True(FramesUntil(program, 120, () => chris.DeathState != ChrisModel.DeathStateEnum.ALIVE));
        Assert.True(chris.position.y < -14f);
        Assert.Equal(0f, gm.gameData.health);
        Assert.Equal(1, gm.gameData.deathCount);

        Assert.True(FramesUntil(program, 200, () => gm.level != level && gm.level != null));
        program.Frames(20);
        Assert.Equal(Alabama1, gm.levelName);
        Assert.Equal(27.5f, gm.level.chris.position.x, 2);
        Assert.Equal(ChrisModel.DeathStateEnum.ALIVE, gm.level.chris.DeathState);
        Assert.Equal(gm.gameData.maxHealth, gm.gameData.health);
        AssertNoErrors();
    }

    [Fact]
    public void PickupsFillTheCountsAndTheHudFollows()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewPreEgyptGameData);
        GameMaster gm = program.gm;
        ChrisModel chris = gm.level.chris;
        UIManager ui = gm.uiManager;
        gm.gameData.health = 2;
        gm.gameData.mp = 10;
        program.Frames(1);
        Assert.Equal("180 x", ui.cookieCounterText.text);
        float healthFill = ui.healthMeter.transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().fillAmount;
        float magicFill = ui.magicMeter.transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().fillAmount;

        Down("Inflate");
        Assert.True(FramesUntil(program, 60, () => gm.level.collectables.Single(c => c.type == "balloon").isCollected()));
        Assert.True(chris.IsFloating());
        Assert.Equal(1, gm.gameData.balloons);
        Assert.True(ui.balloonMeters[0].transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().enabled);
        Up("Inflate");
        Assert.True(FramesUntil(program, 120, () => !chris.InAir && !chris.IsFloating()));

        program.Run("hold Move Horizontal 1 80");
        Assert.Equal(2, gm.gameData.provisionalCookies);
        Assert.All(gm.level.collectables, c => Assert.True(c.isCollected(), c.type));
        Assert.Equal(3f, gm.gameData.health);
        Assert.Equal(50f, gm.gameData.mp);
        Assert.Equal("182 x", ui.cookieCounterText.text);
        Assert.True(ui.cookieCounterText.enabled);
        Assert.True(ui.healthMeter.transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().fillAmount > healthFill);
        Assert.True(ui.magicMeter.transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().fillAmount > magicFill);
        AssertNoErrors();
    }

    [Fact]
    public void TrapsAndMonstersHurtChrisAndKnockHimBack()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData, 27.5f);
        GameMaster gm = program.gm;
        ChrisModel chris = gm.level.chris;
        Down("Move Horizontal", -1);
        Assert.True(FramesUntil(program, 60, () => gm.gameData.health < 3));
        Up("Move Horizontal", -1);
        Assert.Equal(2f, gm.gameData.health);
        Assert.True(chris.KnockedBack);
        Assert.True(chris.velocity.x > 0 && chris.velocity.y > 0);
        Assert.True(chris.BlinkingInvulnerableTimer > 0);
        program.Frames(60);
        Assert.True(chris.position.x > 26.45f);

        program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData, 36f);
        gm = program.gm;
        chris = gm.level.chris;
        MonsterModel spider = gm.level.monsters.Single();
        Assert.Contains("monster: spider", program.Look());
        Assert.True(FramesUntil(program, 120, () => gm.gameData.health < 3));
        Assert.Equal(2f, gm.gameData.health);
        Assert.True(chris.KnockedBack);
        Assert.True(chris.velocity.x < 0);
        Assert.True(spider.position.x > chris.position.x);
        AssertNoErrors();
    }

    [Fact]
    public void AtZeroHealthOnDeathRunsAndTheLevelFadesAndRestartsWhereItStarted()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData, 27.5f);
        GameMaster gm = program.gm;
        LevelModel level = gm.level;
        gm.gameData.health = 1;
        Down("Move Horizontal", -1);
        Assert.True(FramesUntil(program, 60, () => gm.gameData.IsFlagSet("Alabama1OnDeath")));
        Up("Move Horizontal", -1);
        Assert.Same(level.onDeathScript, level.currentHotspot);
        Assert.True(level.chris.WaitingToStartNewLevel);
        Assert.False(gm.faderController.IsFaded());
        Assert.True(FramesUntil(program, 200, () => gm.level != level && gm.level != null));
        program.Frames(20);
        Assert.Equal(Alabama1, gm.levelName);
        Assert.Equal(27.5f, gm.level.chris.position.x, 2);
        Assert.Equal(Floor, gm.level.chris.position.y, 2);
        Assert.Equal(3f, gm.gameData.health);
        Assert.Equal(ChrisModel.DeathStateEnum.ALIVE, gm.level.chris.DeathState);
        AssertNoErrors();
    }

    [Fact]
    public void AtZeroHealthWithoutOnDeathChrisFallsTheLevelFadesAndOnFinalDeathRuns()
    {
        Program program = Session.Start();
        GameMaster gm = program.gm;
        program.Run("level Game1/NormalMode/Alabama/Alabama9 QuickStart");
        LevelModel level = gm.level;
        gm.gameData.health = 1;
        Down("Move Horizontal");
        Assert.True(FramesUntil(program, 200, () => level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE));
        Up("Move Horizontal");
        Assert.True(FramesUntil(program, 400, () => gm.gameData.IsFlagSet("MonsterMeadowFinalDeath")));
        Assert.Same(level.onFinalDeathScript, level.currentHotspot);
        program.Run("wait 60");
        Assert.Contains("dialog: Those critters got me.", program.Look());
        program.Run("press Jump");
        program.Run("wait 30");
        program.Run("press Jump");
        Assert.True(FramesUntil(program, 200, () => gm.level != level && gm.level != null));
        Assert.Equal(3f, gm.gameData.health);
        Assert.Equal(ChrisModel.DeathStateEnum.ALIVE, gm.level.chris.DeathState);
        AssertNoErrors();
    }

    [Fact]
    public void MenuPausesIntoTheInventoryResumeReturnsAndSaveAndQuitGoesToTheTitle()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData);
        GameMaster gm = program.gm;
        ChrisModel chris = gm.level.chris;

        program.Run("press Menu");
        program.Run("wait 30");
        Assert.True(gm.paused);
        InventoryMenuModel menu = Assert.IsType<InventoryMenuModel>(gm.pauseMenu);
        Assert.Contains("menu: InventoryMenuModel", program.Look());
        program.Run("press Move Horizontal");
        program.Run("wait 30");
        Assert.Equal(2f, chris.position.x, 2);
        Assert.Equal(InventoryMenuModel.Selection.RESUME, menu.selection);
        program.Run("press Confirm");
        program.Run("wait 30");
        Assert.False(gm.paused);
        Assert.Null(gm.pauseMenu);
        program.Run("hold Move Horizontal 1 30");
        Assert.True(chris.position.x > 3f);

        program.Run("press Menu");
        program.Run("wait 30");
        menu = Assert.IsType<InventoryMenuModel>(gm.pauseMenu);
        program.Run("press Move Horizontal");
        program.Run("hold Move Vertical -1 1");
        Assert.Equal(InventoryMenuModel.Selection.SAVE_AND_QUIT, menu.selection);
        program.Run("press Confirm");
        YesNoQueryModel query = Assert.IsType<YesNoQueryModel>(gm.pauseMenu);
        program.Run("press Move Vertical");
        Assert.Equal(YesNoQueryModel.Selection.YES, query.selection);
        program.Run("press Confirm");
        program.Run("wait 30");
        Assert.False(gm.paused);
        Assert.Null(gm.level);
        Assert.NotNull(gm.titleScreen);
        Assert.StartsWith("mode: title", program.Look());
        Assert.Equal(Alabama1, SaveLoadManager.LoadGame(gm.gameData.slotNumber).currentLevel);
        AssertNoErrors();
    }

    [Fact]
    public void FloatingToTheTopAsksForTheWorldMapNoStaysAndYesGoesThere()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData);
        GameMaster gm = program.gm;
        LevelModel level = gm.level;
        Assert.True(level.floatToWorldMap);

        Down("Inflate");
        Assert.True(FramesUntil(program, 400, () => level.levelMenu != null));
        Up("Inflate");
        Assert.True(level.chris.position.y > 3f);
        Assert.Contains("queryText: Float to the world map?", program.Look());
        program.Run("wait 20");
        program.Run("press Confirm");
        Assert.Null(level.levelMenu);
        Assert.Equal(ChrisModel.FloatStateEnum.MORPH_OUT, level.chris.FloatState);
        Assert.True(FramesUntil(program, 300, () => !level.chris.InAir));
        Assert.Same(level, gm.level);

        Down("Inflate");
        Assert.True(FramesUntil(program, 400, () => level.levelMenu != null));
        Up("Inflate");
        LevelYesNoQueryModel query = Assert.IsType<LevelYesNoQueryModel>(level.levelMenu);
        program.Run("wait 20");
        program.Run("press Move Horizontal");
        program.Run("hold Move Horizontal -1 1");
        Assert.Equal(LevelYesNoQueryModel.Selection.YES, query.selection);
        program.Run("press Confirm");
        Assert.True(level.chris.WaitingToEnterWorldMap);
        Assert.True(FramesUntil(program, 200, () => gm.worldMap != null));
        program.Run("wait 20");
        Assert.Null(gm.level);
        Assert.Equal("WORLDMAP", gm.gameData.currentLevel);
        Assert.StartsWith("mode: world map", program.Look());
        output.WriteLine(program.Look());
        AssertNoErrors();
    }

    [Fact]
    public void AHotspotRunsWhenChrisWalksInAndAnOnPunchHotspotOnAPunch()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData, 11f);
        GameMaster gm = program.gm;
        ChrisModel chris = gm.level.chris;

        Down("Move Horizontal", 1);
        Assert.True(FramesUntil(program, 60, () => chris.position.x > 12.4f));
        Assert.False(gm.gameData.IsFlagSet("Alabama1WalkedIntoHotspot"));
        Assert.True(FramesUntil(program, 10, () => gm.gameData.IsFlagSet("Alabama1WalkedIntoHotspot")));
        Assert.True(chris.GetHitbox().Overlaps(gm.level.hotspots[0].rect));
        program.Frames(1);
        Assert.Contains("text InstructionText: Try a punch just ahead with X.", program.Look());
        Assert.True(FramesUntil(program, 60, () => chris.position.x > 16.8f));
        Up("Move Horizontal", 1);
        program.Frames(20);
        Assert.True(chris.GetHitbox().Overlaps(gm.level.hotspots[1].rect));
        Assert.False(gm.gameData.IsFlagSet("Alabama1PunchedHotspot"));

        program.Run("press Punch");
        Assert.True(gm.gameData.IsFlagSet("Alabama1PunchedHotspot"));
        Assert.Equal(185, gm.gameData.cookies);
        Assert.Equal("185 x", gm.uiManager.cookieCounterText.text);
        Assert.Null(gm.level.currentHotspot);
        AssertNoErrors();
    }

    [Fact]
    public void InflateFloatsUpAndDeflateComesBackDown()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData, 6f);
        GameMaster gm = program.gm;
        ChrisModel chris = gm.level.chris;

        Down("Inflate");
        program.Frames(30);
        Assert.Equal(ChrisModel.FloatStateEnum.FLOATING, chris.FloatState);
        Assert.Equal(0, gm.gameData.balloons);
        Assert.True(chris.position.y > Floor + 1f);
        Assert.Contains("FLOATING", program.Look());
        program.Run("hold Move Horizontal 1 20");
        Assert.True(chris.position.x > 7f);
        Assert.True(chris.IsFloating());
        Up("Inflate");
        program.Frames(1);
        Assert.Equal(ChrisModel.FloatStateEnum.MORPH_OUT, chris.FloatState);
        Assert.True(FramesUntil(program, 120, () => !chris.InAir));
        Assert.Equal(ChrisModel.FloatStateEnum.NORMAL, chris.FloatState);
        Assert.Equal(Floor, chris.position.y, 2);
        program.Frames(1);
        Assert.Equal(1, gm.gameData.balloons);
        AssertNoErrors();
    }

    [Fact]
    public void FloatFallSuperBouncePropulsionKickAndSonicBurstPunchWhereTheGameDataAllows()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewPreVortexGameData, 6f);
        GameMaster gm = program.gm;
        ChrisModel chris = gm.level.chris;

        Down("Jump");
        Assert.True(FramesUntil(program, 40, () => chris.velocity.y < 0));
        program.Frames(15);
        Assert.True(chris.FloatFalling);
        Assert.True(chris.velocity.y >= -5f);
        Up("Jump");
        Assert.True(FramesUntil(program, 120, () => !chris.InAir));

        program.Run("hold Jump 1 5");
        program.Run("press Super Bounce");
        Assert.True(chris.SuperBounceDownTimer > 0);
        Assert.Equal(-17f, chris.velocity.y);
        Assert.True(FramesUntil(program, 30, () => chris.SuperBounceUpTimer > 0));
        float bottom = chris.position.y;
        program.Frames(20);
        Assert.True(chris.position.y > bottom + 4f);
        Assert.True(FramesUntil(program, 120, () => !chris.InAir));

        float x = chris.position.x;
        Down("Move Vertical", -1);
        program.Frames(2);
        Assert.True(chris.Crouched);
        program.Run("press Jump");
        Up("Move Vertical", -1);
        Assert.True(chris.PropulsionKickDurationTimer > 0);
        Assert.True(chris.velocity.x >= 12f);
        program.Frames(20);
        Assert.True(chris.position.x > x + 2f);

        x = chris.position.x;
        program.Run("press Sonic Burst Punch");
        Assert.True(chris.SonicBurstPunchDurationTimer > 0);
        Assert.True(chris.velocity.x >= 15f);
        program.Frames(10);
        Assert.True(chris.position.x > x + 2f);
        AssertNoErrors();
    }

    [Fact]
    public void WithoutTheUpgradesTheMovesDoNothing()
    {
        Program program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData, 6f);
        ChrisModel chris = program.gm.level.chris;
        program.Run("hold Jump 1 5");
        program.Run("press Super Bounce");
        Assert.Equal(0f, chris.SuperBounceDownTimer);
        program.Run("press Sonic Burst Punch");
        Assert.Equal(0f, chris.SonicBurstPunchDurationTimer);
        AssertNoErrors();
    }

    Program SpiderAhead(GameData.ActionEnum action)
    {
        Program program = StartAlabama1(() =>
        {
            GameData data = SaveLoadManager.CreateNewPreEgyptGameData();
            data.knowsThunder = true;
            data.knowsDefense = true;
            data.currentAction = action;
            return data;
        }, 33f);
        return program;
    }

    static MonsterModel WaitForSpiderWithin(Program program, float reach)
    {
        ChrisModel chris = program.gm.level.chris;
        MonsterModel spider = program.gm.level.monsters.Single(monster => monster.type == "spider");
        Assert.True(FramesUntil(program, 200, () => spider.GetHitbox().xMin < chris.position.x + reach));
        Assert.False(spider.IsDead());
        return spider;
    }

    [Fact]
    public void PunchAndSwordHitsHurtAMonster()
    {
        Program program = SpiderAhead(GameData.ActionEnum.FIST);
        GameMaster gm = program.gm;
        Down("Move Vertical", -1);
        MonsterModel spider = WaitForSpiderWithin(program, 1.3f);
        program.Run("press Punch");
        Assert.True(FramesUntil(program, 15, () => spider.IsDead()));
        Up("Move Vertical", -1);
        Assert.Equal(3f, gm.gameData.health);
        program.Frames(60);
        Assert.DoesNotContain(spider, gm.level.monsters);

        program = SpiderAhead(GameData.ActionEnum.FIST);
        gm = program.gm;
        program.Run("press Switch Spell Left");
        Assert.Equal(GameData.ActionEnum.SWORD, gm.gameData.currentAction);
        spider = WaitForSpiderWithin(program, 2f);
        program.Run("press Punch");
        Assert.True(FramesUntil(program, 15, () => spider.IsDead()));
        Assert.Equal(3f, gm.gameData.health);
        AssertNoErrors();
    }

    [Fact]
    public void FireballCrystalAndThunderSpellsHitTheMonsterAndCostMagic()
    {
        foreach (GameData.ActionEnum action in new[] { GameData.ActionEnum.FIREBALL, GameData.ActionEnum.CRYSTAL, GameData.ActionEnum.THUNDER })
        {
            Program program = SpiderAhead(action);
            GameMaster gm = program.gm;
            MonsterModel spider = WaitForSpiderWithin(program, 4f);
            gm.level.reverbOn = true;
            program.Run("press Punch");
            program.Frames(4);
            Assert.All(gm.level.spells, spell => Assert.Same(gm.reverbMixerGroup, spell.view.audioSource.outputAudioMixerGroup));
            int cost = action == GameData.ActionEnum.FIREBALL ? 1 : action == GameData.ActionEnum.CRYSTAL ? 3 : 6;
            Assert.True(gm.gameData.mp <= 50 - cost + 1, "magic regenerates one point at most");
            if (action != GameData.ActionEnum.THUNDER)
            {
                string type = action == GameData.ActionEnum.FIREBALL ? "Fireball" : "Crystal";
                Assert.Contains(gm.level.spells, spell => spell.type == type);
            }
            Assert.True(FramesUntil(program, 30, () => spider.IsDead()), action.ToString());
            Assert.Equal(3f, gm.gameData.health);
        }
        AssertNoErrors();
    }

    [Fact]
    public void DefenseOrbsTakeTheHitAndHurtTheMonster()
    {
        Program program = SpiderAhead(GameData.ActionEnum.DEFENSE);
        GameMaster gm = program.gm;
        program.Run("press Punch");
        program.Frames(4);
        Assert.True(gm.gameData.defenseActive);
        Assert.True(gm.gameData.mp <= 36f);
        Assert.Equal(3, gm.level.spells.Count(spell => spell.type == "Defense"));
        MonsterModel spider = gm.level.monsters.Single();
        Assert.True(FramesUntil(program, 200, () => spider.IsDead()));
        Assert.False(gm.gameData.defenseActive);
        Assert.Equal(3f, gm.gameData.health);
        AssertNoErrors();
    }

    [Fact]
    public void SwitchSpellCyclesThroughTheKnownSpellsAndTheHudIconFollows()
    {
        Program program = SpiderAhead(GameData.ActionEnum.FIST);
        GameMaster gm = program.gm;
        UnityEngine.UI.Image icon = gm.uiManager.magicIcon.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>();
        Assert.Same(gm.spriteManager.spellIcon[0], icon.sprite);
        GameData.ActionEnum[] right = { GameData.ActionEnum.FIREBALL, GameData.ActionEnum.CRYSTAL, GameData.ActionEnum.DEFENSE, GameData.ActionEnum.THUNDER, GameData.ActionEnum.SWORD, GameData.ActionEnum.FIST };
        for (int i = 0; i < right.Length; i++)
        {
            program.Run("press Switch Spell Right");
            Assert.Equal(right[i], gm.gameData.currentAction);
            Assert.Same(gm.spriteManager.spellIcon[(i + 1) % 6], icon.sprite);
        }
        program.Run("press Switch Spell Left");
        Assert.Equal(GameData.ActionEnum.SWORD, gm.gameData.currentAction);
        program.Run("press Switch Spell Left");
        Assert.Equal(GameData.ActionEnum.THUNDER, gm.gameData.currentAction);

        program = StartAlabama1(SaveLoadManager.CreateNewQuickStartGameData);
        program.Run("press Switch Spell Right");
        Assert.Equal(GameData.ActionEnum.FIST, program.gm.gameData.currentAction);
        AssertNoErrors();
    }
}
