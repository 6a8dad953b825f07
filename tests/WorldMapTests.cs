using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldMapTests
{
    static Vector2 Dot(string place)
    {
        WorldMapModel.WorldMapLocationData data = WorldMapModel.worldMapLocations[place];
        return new Vector2(data.dotX / 100f - 8f, -data.dotY / 100f + 4.5f);
    }

    static Program StartOnMap(GameData data, Vector2 position, params string[] args)
    {
        Program program = args.Length > 0 ? new Program(args) : Session.Start();
        GameMaster gm = program.gm;
        CreditsModule.PopulateCredits();
        data.slotNumber = gm.currentSlot;
        data.worldMapX = position.x;
        data.worldMapY = position.y;
        gm.gameData = data;
        gm.StartWorldMap();
        program.Frames(10);
        return program;
    }

    static void AssertNoErrors()
    {
        Assert.True(PlayerLoop.errors.Count == 0, string.Join("\n", PlayerLoop.errors.Take(3)));
    }

    [Fact]
    public void FloatingUpFromALevelSavesTheMapAndDrawsTheAvailablePlaces()
    {
        Program program = Session.Start();
        GameMaster gm = program.gm;
        CreditsModule.PopulateCredits();
        gm.gameData = SaveLoadManager.CreateNewQuickStartGameData();
        gm.gameData.slotNumber = gm.currentSlot;
        gm.gameData.worldMapLocations["Egypt"] = new GameData.WorldLocationData { name = "Egypt", available = true, icon = "!" };
        gm.gameData.worldMapLocations["Mexico"] = new GameData.WorldLocationData { name = "Mexico", available = false, icon = "fire" };
        gm.StartLevel("Game1/NormalMode/Mexico/Jungle1", true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
        program.Frames(30);

        program.Run("hold Inflate 1 300");
        Assert.Contains("queryText: Float to the world map?", program.Look());
        program.Run("hold Move Horizontal -1 1");
        program.Run("press Confirm");
        program.Frames(100);

        Assert.NotNull(gm.worldMap);
        Assert.Null(gm.level);
        Assert.Equal("WORLDMAP", SaveLoadManager.LoadGame(gm.currentSlot).currentLevel);
        string[] expected = { "Transylvania", "Kingdom of Lost Balloons", "Siberia", "Los Angeles", "Malaysia", "Japan", "Chile", "Great Barrier Reef", "Egypt" };
        WorldMapView view = gm.worldMap.view;
        Assert.Equal(expected.Select(place => Dot(place)), view.dotViews.Select((dot, i) => new Vector2(dot.x, view.dotRootY[i])));
        Assert.Contains("places: Transylvania (help), Kingdom of Lost Balloons, Siberia (ice), Los Angeles (help), Malaysia (help), Japan (help), Chile (help), Great Barrier Reef (help), Egypt (!)", program.Look());
        AssertNoErrors();
    }

    [Fact]
    public void ChrisFliesWithTheMoveAxesAndWrapsAtTheMapEdges()
    {
        Program program = StartOnMap(SaveLoadManager.CreateNewQuickStartGameData(), new Vector2(-7.5f, 0f));
        WorldMapChrisModel chris = program.gm.worldMap.chris;

        program.Run("hold Move Vertical 1 60");
        Assert.True(chris.position.y > 0.5f, "y=" + chris.position.y);
        Assert.Equal(-7.5f, chris.position.x, 3);

        program.Run("hold Move Horizontal -1 80");
        Assert.True(chris.position.x > 7f, "x=" + chris.position.x);

        program.Run("hold Move Horizontal 1 100");
        Assert.True(chris.position.x < -7f, "x=" + chris.position.x);

        program.Run("hold Move Vertical 1 250");
        Assert.Equal(4.4f, chris.position.y, 3);
        AssertNoErrors();
    }

    [Fact]
    public void NearAPlaceJumpPunchOrConfirmStartsThatPlacesLevelInTheGameMode()
    {
        Program program = StartOnMap(SaveLoadManager.CreateNewQuickStartGameData(), Dot("Mexico"));
        Assert.Contains("near Mexico", program.Look());
        program.Run("press Jump");
        Assert.True(program.gm.worldMap.WaitingForFadeOut);
        program.Frames(60);
        Assert.Equal("Game1/NormalMode/Mexico/Jungle1", program.gm.levelName);
        Assert.Equal(2f, program.gm.level.chris.position.x, 3);
        AssertNoErrors();

        GameData mean = SaveLoadManager.CreateNewQuickStartGameData();
        mean.gameMode = GameData.GameModeEnum.Mean_Mode;
        program = StartOnMap(mean, Dot("Siberia"));
        program.Run("press Punch");
        program.Frames(60);
        Assert.Equal("Game1/MeanMode/Siberia/Railway", program.gm.levelName);
        Assert.Equal(8f, program.gm.level.chris.position.x, 3);

        GameData commentary = SaveLoadManager.CreateNewQuickStartGameData();
        commentary.gameMode = GameData.GameModeEnum.Dev_Commentary;
        program = StartOnMap(commentary, Dot("Japan"));
        program.Run("press Confirm");
        program.Frames(60);
        Assert.Equal("Game1/DevCommentary/Japan/CastleExterior1", program.gm.levelName);
        AssertNoErrors();
    }

    [Fact]
    public void APlaceWithACheckpointAsksToResumeFromIt()
    {
        Program program = StartOnMap(SaveLoadManager.CreateNewQuickStartGameData(), Dot("Mexico"));
        GameMaster gm = program.gm;
        program.Run("press Jump");
        program.Frames(60);
        program.Run("hold Move Horizontal 1 80");
        program.Run("hold Inflate 1 300");
        program.Run("hold Move Horizontal -1 1");
        program.Run("press Confirm");
        program.Frames(100);
        Assert.NotNull(gm.worldMap);
        Assert.Contains("Mexico (fire) [checkpoint]", program.Look());

        program.Run("press Jump");
        Assert.IsType<WorldMapYesNoQueryModel>(gm.worldMap.query);
        string look = program.Look();
        Assert.Contains("menu: WorldMapYesNoQueryModel [YES] NO", look);
        Assert.Contains("queryText: Resume from checkpoint?", look);
        program.Run("press Confirm");
        program.Frames(60);
        Assert.Equal("Game1/NormalMode/Mexico/Jungle1", gm.levelName);
        Assert.Equal(12f, gm.level.chris.position.x, 3);

        program.Run("hold Inflate 1 300");
        program.Run("hold Move Horizontal -1 1");
        program.Run("press Confirm");
        program.Frames(100);
        program.Run("press Jump");
        program.Frames(10);
        program.Run("hold Move Horizontal 1 1");
        Assert.Contains("menu: WorldMapYesNoQueryModel YES [NO]", program.Look());
        program.Run("press Confirm");
        program.Frames(60);
        Assert.Equal("Game1/NormalMode/Mexico/Jungle1", gm.levelName);
        Assert.Equal(2f, gm.level.chris.position.x, 3);
        AssertNoErrors();
    }

    [Fact]
    public void APlaceThatIsNotAvailableCannotBeEntered()
    {
        Program program = StartOnMap(SaveLoadManager.CreateNewQuickStartGameData(), Dot("Alabama"));
        GameMaster gm = program.gm;
        Assert.False(gm.gameData.worldMapLocations["Alabama"].available);
        Assert.DoesNotContain("Alabama", program.Look());

        program.Run("press Jump");
        program.Run("press Punch");
        program.Run("press Confirm");
        program.Frames(60);
        Assert.NotNull(gm.worldMap);
        Assert.Null(gm.level);
        Assert.Null(gm.worldMap.query);
        Assert.False(gm.worldMap.WaitingForFadeOut);
        AssertNoErrors();
    }

    [Fact]
    public void ContinuingASavedGameReturnsToTheMapOrToTheSavedLevel()
    {
        string data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        string[] args = { "--data", data };
        StartOnMap(SaveLoadManager.CreateNewQuickStartGameData(), Dot("Japan"), args);

        Program program = new Program(args);
        program.Frames(30);
        program.Run("press Confirm");
        program.Frames(60);
        program.Run("press Confirm");
        program.Run("press Confirm");
        program.Frames(120);
        GameMaster gm = program.gm;
        Assert.NotNull(gm.worldMap);
        Assert.Equal(Dot("Japan"), (Vector2)gm.worldMap.chris.position);

        program.Run("press Jump");
        program.Frames(60);
        Assert.Equal("Game1/NormalMode/Japan/CastleExterior1", SaveLoadManager.LoadGame(gm.currentSlot).currentLevel);

        program = new Program(args);
        program.Frames(30);
        program.Run("press Confirm");
        program.Frames(60);
        program.Run("press Confirm");
        program.Run("press Confirm");
        program.Frames(120);
        gm = program.gm;
        Assert.Equal("Game1/NormalMode/Japan/CastleExterior1", gm.levelName);
        Assert.Equal(3f, gm.level.chris.position.x, 3);
        AssertNoErrors();
    }
}
