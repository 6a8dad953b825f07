using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class BuilderTests
{
    static Program StartBuilder(params string[] args)
    {
        Program program = Session.Start(new[] { "--builder" }.Concat(args).ToArray());
        program.Run("wait 60");
        return program;
    }

    static string Tile(GameMaster gm, int x, int y)
    {
        return gm.level.tiles.tiles[x][y];
    }

    static void AssertPoint(float x, float y, Vector2 point)
    {
        Assert.Equal(x, point.x, 3);
        Assert.Equal(y, point.y, 3);
    }

    static void AssertRect(float x, float y, float width, float height, Rect rect)
    {
        AssertPoint(x, y, rect.position);
        AssertPoint(width, height, rect.size);
    }

    [Fact]
    public void StartWiresBuilderLoadsSpriteSetsAndDrawsLevel()
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        Program program;
        try
        {
            program = StartBuilder();
        }
        finally
        {
            Console.SetOut(console);
        }
        GameMaster gm = program.gm;
        LevelBuilder builder = gm.levelBuilder;
        Assert.Same(GameObject.Find("LevelBuilder").GetComponent<LevelBuilder>(), builder);
        Assert.Same(gm, builder.gm);
        Assert.True(builder.ready);
        Assert.Equal(12, Enumerable.Range(1, 12).Select(i => output.ToString().Contains("Beginning to load " + i)).Count(loaded => loaded));
        Assert.Contains("RockTile_0", builder.alabamaSprites.spritesByName.Keys);
        Assert.Contains("TreeRoots", builder.mexicoSprites.spritesByName.Keys);
        Assert.Contains("ColumnTop", builder.transylvaniaSprites.spritesByName.Keys);
        Assert.Contains("Pottery", builder.malaysiaSprites.spritesByName.Keys);
        Assert.Contains("Icicles", builder.cloudWastelandSprites.spritesByName.Keys);
        Assert.Contains("HeliumTank", builder.kingdomOfLostBalloonsSprites.spritesByName.Keys);
        Assert.Contains("Bus", builder.losAngelesSprites.spritesByName.Keys);
        Assert.Contains("TrainLeft", builder.siberiaSprites.spritesByName.Keys);
        Assert.Contains("LargePipe", builder.chileSprites.spritesByName.Keys);
        Assert.Contains("Roof", builder.japanSprites.spritesByName.Keys);
        Assert.Contains("Algae1", builder.australiaSprites.spritesByName.Keys);
        Assert.Contains("PillarTile_0", builder.egyptSprites.spritesByName.Keys);
        Assert.Equal("Game1/NormalMode/AlabamaIntro", gm.level.levelName);
        Assert.Same(builder.alabamaSprites, gm.level.spriteManager);
        Assert.Equal(200, gm.level.view.tileViews.Count);
        Assert.Equal("COLLECTABLES", builder.modeDropdown.captionText.text);
        Assert.Equal("Cookie", builder.selectorDropdown.captionText.text);
        Assert.DoesNotContain("Exception", output.ToString());
        Assert.StartsWith("mode: level builder, level Game1/NormalMode/AlabamaIntro", program.Look());
    }

    [Fact]
    public void DropdownsChooseModeCategoryAndItem()
    {
        Program program = StartBuilder();
        LevelBuilder builder = program.gm.levelBuilder;
        program.Run("dropdown mode TILES");
        Assert.Equal("Mexico", builder.categoryDropdown.captionText.text);
        Assert.Equal("Rock", builder.selectorDropdown.captionText.text);
        program.Run("dropdown category Alabama");
        Assert.Equal(new[] { "Rock", "Spikes", "{DELETE}" }, builder.selectorDropdown.options.Select(option => option.text));
        program.Run("dropdown selector Spikes");
        Assert.Equal("Spikes", builder.selectorDropdown.captionText.text);
        program.Run("rightclick 1000 400");
        Assert.Equal("Alabama/Spikes", Tile(program.gm, 8, 6));
        Assert.True(program.gm.level.tiles.traps[8][6]);
    }

    [Fact]
    public void RightClickPlacesTileCollectableDecorationHotspotAndMonster()
    {
        Program program = StartBuilder();
        GameMaster gm = program.gm;
        program.Run("rightclick 500 700");
        CollectableModel cookie = gm.level.collectables.Single();
        Assert.Equal("cookie", cookie.type);
        Assert.Equal(new Vector2(5f, -3.75f), new Vector2(cookie.x, cookie.y));

        program.Run("dropdown mode TILES");
        program.Run("dropdown category Alabama");
        program.Run("rightclick 1000 400");
        Assert.Equal("Alabama/RockTile", Tile(gm, 8, 6));
        Assert.True(gm.level.tiles.obstacles[8][6]);

        program.Run("dropdown mode DECALS");
        program.Run("dropdown category Alabama");
        program.Run("rightclick 700 500");
        DecorationModel house = gm.level.decorations.Single();
        Assert.Equal("Alabama/ChrisHouse", house.filenames.Single());
        Assert.Equal(7f, house.x, 3);
        Assert.NotNull(house.getView());

        program.Run("dropdown mode HOTSPOTS");
        program.Run("rightclick 300 300");
        program.Run("mouse 100 200");
        program.Run("mouse 500 600");
        AssertRect(3f, -7.8f, 2f, 3f, gm.level.hotspots.Single().rect);
        program.Run("rightclick");
        program.Run("mouse 900 900");
        AssertRect(3f, -7.8f, 2f, 3f, gm.level.hotspots.Single().rect);

        program.Run("dropdown mode MONSTERS");
        program.Run("rightclick 800 300");
        MonsterModel spider = gm.level.monsters.Single();
        Assert.Equal("spider", spider.type);
        AssertPoint(8f, -7.8f, spider.position);
        Assert.Contains("monster: spider x=8.00 y=-7.80", program.Look());
    }

    [Fact]
    public void RightClickPlacesTreeAndColumnInTheirSets()
    {
        Program program = StartBuilder("--level", "Game1/NormalMode/Mexico/Jungle1");
        program.Run("dropdown mode DECALS");
        program.Run("dropdown category Mexico");
        program.Run("dropdown selector Tree");
        program.Run("rightclick 700 400");
        Assert.Equal(5, program.gm.level.decorations.Count);
        Assert.Single(program.gm.level.decorations, decoration => decoration.type == DecorationModel.DecorationType.TREE && decoration.treeHeight == 4);

        program = StartBuilder("--level", "Game1/NormalMode/Transylvania/Transylvania1");
        program.Run("dropdown mode DECALS");
        program.Run("dropdown category Transylvania");
        program.Run("dropdown selector ColumnRight");
        program.Run("rightclick 700 800");
        DecorationModel top = program.gm.level.decorations.Single(decoration => decoration.type == DecorationModel.DecorationType.COLUMN);
        Assert.True(top.flipX);
        Assert.Contains(program.gm.level.decorations, decoration => decoration.filenames[0] == "Transylvania/ColumnBottom");
    }

    [Fact]
    public void CtrlRightClickFillsTiles()
    {
        Program program = StartBuilder();
        GameMaster gm = program.gm;
        program.Run("dropdown mode TILES");
        program.Run("dropdown category Alabama");
        program.Run("rightclick 100 200 LeftControl");
        for (int x = 0; x < 40; x++)
        {
            for (int y = 0; y < 10; y++)
            {
                Assert.Equal("Alabama/RockTile", Tile(gm, x, y));
            }
        }
        Assert.Equal(600, gm.level.view.tileViews.Count);
    }

    [Fact]
    public void ShiftRightClickOrDeleteItemRemovesWhatIsUnderTheMouse()
    {
        Program program = StartBuilder();
        GameMaster gm = program.gm;
        program.Run("rightclick 500 700");
        program.Run("rightclick 500 700 LeftShift");
        Assert.Empty(gm.level.collectables);

        program.Run("dropdown mode MONSTERS");
        program.Run("rightclick 800 300");
        program.Run("dropdown selector {DELETE}");
        program.Run("rightclick 800 300");
        Assert.Empty(gm.level.monsters);

        program.Run("dropdown mode DECALS");
        program.Run("dropdown category Alabama");
        program.Run("rightclick 700 500");
        program.Run("rightclick 700 500 LeftShift");
        Assert.Empty(gm.level.decorations);

        program.Run("dropdown mode HOTSPOTS");
        program.Run("rightclick 300 300");
        program.Run("rightclick 500 600");
        program.Run("dropdown selector {DELETE}");
        program.Run("rightclick 400 400");
        Assert.Empty(gm.level.hotspots);

        program.Run("dropdown mode TILES");
        program.Run("dropdown category Alabama");
        program.Run("rightclick 300 50 RightShift");
        Assert.Equal("", Tile(gm, 2, 10));
        Assert.False(gm.level.tiles.obstacles[2][10]);
        Assert.Equal(199, gm.level.view.tileViews.Count);
    }

    [Fact]
    public void MouseNearScreenEdgeScrolls()
    {
        Program program = StartBuilder();
        Transform camera = program.gm.camera.transform;
        AssertPoint(9.6f, -5.4f, camera.position);
        program.Run("mouse 1915 500");
        program.Run("wait 20");
        Assert.Equal(9.6f + 2.1f, camera.position.x, 3);
        program.Run("mouse 1000 5");
        program.Run("wait 20");
        Assert.Equal(-5.4f - 2.1f, camera.position.y, 3);
        program.Run("mouse 5 500");
        program.Run("wait 60");
        Assert.Equal(9.6f, camera.position.x, 3);
    }

    [Fact]
    public void SaveWritesLevelOutThatLevelLoaderReadsBack()
    {
        string previous = Directory.GetCurrentDirectory();
        string folder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Directory.SetCurrentDirectory(folder);
        try
        {
            Program program = StartBuilder();
            GameMaster gm = program.gm;
            program.Run("dropdown selector Blue Balloon");
            program.Run("rightclick 500 700");
            program.Run("dropdown mode TILES");
            program.Run("dropdown category Alabama");
            program.Run("dropdown selector Spikes");
            program.Run("rightclick 1000 400");
            program.Run("dropdown mode DECALS");
            program.Run("dropdown category Alabama");
            program.Run("rightclick 700 500");
            program.Run("dropdown mode HOTSPOTS");
            program.Run("rightclick 300 300");
            program.Run("mouse 500 600");
            program.Run("rightclick");
            program.Run("dropdown mode MONSTERS");
            program.Run("rightclick 800 300");
            Assert.StartsWith("saved ", program.Run("save"));

            XmlDocument saved = new XmlDocument();
            saved.Load(Path.Combine(folder, "level-out.xml"));
            XmlDocument original = new XmlDocument();
            original.LoadXml(((TextAsset)Resources.Load("Levels/Game1/NormalMode/AlabamaIntro")).text);
            foreach (XmlAttribute attribute in original.DocumentElement.Attributes)
            {
                saved.DocumentElement.SetAttribute(attribute.Name, attribute.Value);
            }
            LevelModel loaded = new LevelLoader().LoadLevel(gm, saved, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL, "level-out");

            Assert.Equal("Alabama/Spikes", loaded.tiles.tiles[8][6]);
            Assert.True(loaded.tiles.traps[8][6]);
            Assert.Equal("Alabama/RockTile", loaded.tiles.tiles[39][14]);
            Assert.Equal(201, loaded.tiles.tiles.Sum(column => column.Count(tile => !string.IsNullOrEmpty(tile))));
            CollectableModel balloon = loaded.collectables.Single();
            Assert.Equal("balloon", balloon.type);
            Assert.Equal(new Vector2(5f, -3.75f), new Vector2(balloon.x, balloon.y));
            DecorationModel house = loaded.decorations.Single();
            Assert.Equal("Alabama/ChrisHouse", house.filenames.Single());
            Assert.Equal(gm.level.decorations[0].lightColor, house.lightColor);
            AssertRect(3f, -7.8f, 2f, 3f, loaded.hotspots.Single().rect);
            MonsterModel spider = loaded.monsters.Single();
            Assert.Equal("spider", spider.type);
            AssertPoint(8f, -7.8f, spider.position);
        }
        finally
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(folder, true);
        }
    }
}
