using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class WorldMapScratch
{
    readonly ITestOutputHelper output;
    public WorldMapScratch(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void AllPlaces()
    {
        foreach (string place in WorldMapModel.worldMapLocations.Keys)
        {
            if (place == "Alabama" || place == "Kingdom of Lost Balloons") continue;
            foreach (GameData.GameModeEnum mode in new[] { GameData.GameModeEnum.Story_Mode, GameData.GameModeEnum.Mean_Mode })
            {
            GameData data = SaveLoadManager.CreateNewPreVortexGameData();
            data.gameMode = mode;
            data.worldMapLocations[place] = new GameData.WorldLocationData { name = place, available = true };
            Program program = Session.Start();
            GameMaster gm = program.gm;
            CreditsModule.PopulateCredits();
            data.slotNumber = gm.currentSlot;
            WorldMapModel.WorldMapLocationData loc = WorldMapModel.worldMapLocations[place];
            data.worldMapX = loc.dotX / 100f - 8f; data.worldMapY = -loc.dotY / 100f + 4.5f;
            gm.gameData = data;
            gm.StartWorldMap();
            program.Frames(10);
            program.Run("press Jump");
            program.Frames(200);
            output.WriteLine(place + ": " + program.Look().Replace("\n", " | "));
            foreach (Exception e in PlayerLoop.errors.Take(2)) output.WriteLine("ERR " + e.Message);
            }
        }
    }
}
