using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MonsterTests
{
    HashSet<string> seen = new HashSet<string>();
    bool measuring;

    static Program StartLevel(string name)
    {
        UnityEngine.Random.InitState(7);
        Program program = Session.Start();
        program.Run("level Game1/NormalMode/" + name);
        program.Frames(20);
        Assert.Equal(GameData.DifficultyEnum.Recommended, program.gm.gameData.difficulty);
        Assert.Equal("Game1/NormalMode/" + name, program.gm.level.levelName);
        return program;
    }

    void Run(Program program, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            if (!measuring)
            {
                program.gm.gameData.health = program.gm.gameData.maxHealth;
            }
            program.Frames(1);
            foreach (MonsterModel monster in program.gm.level.monsters)
            {
                seen.Add(monster.type);
            }
        }
    }

    void Near(Program program, MonsterModel monster)
    {
        ChrisModel chris = program.gm.level.chris;
        chris.position = new Vector3(monster.position.x - 3f, -10.9f, 0f);
        chris.velocity = Vector2.zero;
        Run(program, 5);
        for (int i = 0; i < 60 && !monster.IsActive(); i++)
        {
            Run(program, 1);
        }
    }

    bool Hurts(Program program, MonsterModel monster)
    {
        GameData data = program.gm.gameData;
        ChrisModel chris = program.gm.level.chris;
        data.health = data.maxHealth;
        chris.BlinkingInvulnerableTimer = 0;
        measuring = true;
        for (int i = 0; i < 150 && data.health == data.maxHealth; i++)
        {
            List<Rect> pows = monster.GetMonsterPows();
            chris.position = pows != null && pows.Count > 0 ? pows[0].center : monster.GetHitbox().center;
            Run(program, 1);
        }
        measuring = false;
        bool hurt = data.health < data.maxHealth;
        data.health = data.maxHealth;
        chris.BlinkingInvulnerableTimer = 0;
        return hurt;
    }

    static Pow Punch(MonsterModel monster)
    {
        return new Pow(monster.GetHitbox(), 25f, 3f, 1f, 15f, false, false, false, true);
    }

    // spec: "type/flags ...", flags: k dies to punches, h hurts Chris on touch, p harmless prop, m moves
    void Expect(Program program, string spec, string spawns)
    {
        LevelModel level = program.gm.level;
        List<MonsterModel> checkedMonsters = new List<MonsterModel>();
        foreach (string word in Words(spec))
        {
            string type = word.Split('/')[0], flags = word.Split('/')[1];
            MonsterModel monster = null;
            for (int i = 0; i < 200 && monster == null; i++)
            {
                monster = level.monsters.FirstOrDefault(m => m.type == type && !checkedMonsters.Contains(m) && !m.IsDead());
                Run(program, monster == null ? 1 : 0);
            }
            Assert.True(monster != null, type + " is not in the level");
            checkedMonsters.Add(monster);
            Near(program, monster);
            Assert.True(monster.IsActive(), type + " is not active near Chris");
            if (flags.Contains('m'))
            {
                Vector3 was = monster.position;
                Run(program, 20);
                Assert.True((monster.position - was).magnitude > 0.01f, type + " does not move");
            }
            if (flags.Contains('h'))
            {
                Assert.True(Hurts(program, monster), type + " does not hurt Chris");
            }
            if (flags.Contains('p'))
            {
                Assert.False(monster.CanHurtChris(), type + " hurts Chris");
            }
            Near(program, monster);
            int hits = 0;
            for (; hits < 10 && !monster.IsDead() && level.monsters.Contains(monster); hits++)
            {
                monster.Damage(new Pow(monster.GetHitbox(), hits % 2 == 0 ? 25f : -25f, 3f, 1f, 15f, false, false, false, true));
                Run(program, 20);
            }
            Assert.True(flags.Contains('k') == monster.IsDead(), type + (monster.IsDead() ? " dies" : " survives " + hits + " hits"));
        }
        Run(program, 60);
        foreach (string type in Words(spawns))
        {
            Assert.True(seen.Contains(type), type + " never appears");
        }
        Assert.Empty(PlayerLoop.errors);
    }

    static string[] Words(string text)
    {
        return text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    }

    static float BarFill(GameMaster gm)
    {
        return gm.uiManager.bossHealthMeter.transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().fillAmount;
    }

    static bool Opening(MonsterModel boss)
    {
        FieldInfo state = boss.GetType().GetField("behaviorState", BindingFlags.Instance | BindingFlags.NonPublic);
        return !(boss is YukiModel) || new[] { "INJURED", "UPPERCUT", "FALLING" }.Contains(state.GetValue(boss).ToString());
    }

    void Beat(Program program, string victoryText, params string[] bosses)
    {
        GameMaster gm = program.gm;
        LevelModel level = gm.level;
        for (int i = 0; i < 300 && level.currentHotspot != null; i++)
        {
            Run(program, 1);
        }
        MonsterModel boss = level.bossHealthBarTarget;
        Assert.NotNull(boss);
        Assert.Equal(bosses[0], boss.type);
        Assert.True(gm.uiManager.bossHealthMeter.activeSelf);
        Assert.Equal(boss.maxHp, boss.hp);
        float fullBar = BarFill(gm);
        Assert.True(Hurts(program, boss), boss.type + " does not hurt Chris");
        if (boss is BalloonVillagerModel)
        {
            level.chris.position = new Vector3(3f, -10.95f, 0f);
        }
        List<string> fought = new List<string> { boss.type };
        bool barFollowed = false, inflate = false;
        for (int frame = 0; frame < 4000 && level.instructionMessage != victoryText; frame++)
        {
            gm.gameData.health = gm.gameData.maxHealth;
            if (level.bossHealthBarTarget != null && level.bossHealthBarTarget != boss)
            {
                boss = level.bossHealthBarTarget;
                fought.Add(boss.type);
            }
            inflate |= boss is BuzzkillModel && boss.hp <= 1;
            if (inflate)
            {
                gm.gameData.maxBalloons = gm.gameData.balloons = 2;
                level.chris.FloatState = ChrisModel.FloatStateEnum.FLOATING;
            }
            float before = boss.hp;
            if (level.currentHotspot == null && !boss.IsDead() && boss.hp > 0 && frame % 16 == 0 && Opening(boss))
            {
                boss.Damage(Punch(boss));
            }
            Run(program, 1);
            if (boss.hp < before && boss.hp >= 1 && level.bossHealthBarTarget == boss)
            {
                Assert.Equal(Mathf.Clamp01((boss.hp + 0.041f) / 100.041f + 0.041f), BarFill(gm), 3);
                barFollowed |= BarFill(gm) < fullBar;
            }
        }
        Assert.True(barFollowed, "the bar does not follow the boss's hp");
        Assert.Equal(bosses, fought.ToArray());
        Assert.Equal(victoryText, level.instructionMessage);
        Assert.Empty(PlayerLoop.errors);
    }

    [Fact]
    public void AlabamaMonstersLiveHurtAndDie()
    {
        Program program = StartLevel("Alabama/Alabama9");
        Expect(program, "pokerbill/hkm spider/hkm bat/hkm normal_balloon/p collectable_generator/p kid/p memory_character/p random_object/p "
            + "world_map/p world_map_pin/p world_map_arrow/pm", "");
    }

    [Fact]
    public void TransylvaniaMonstersLiveHurtAndDie()
    {
        Program program = StartLevel("Transylvania/Transylvania2");
        Expect(program, "skull_pillar/hkm candelabra/h candelabra/p bouncing_ball/hkm blue_fire/h jack_in_the_box/h portal/p portal/p purple_spell/p", "");
    }

    [Fact]
    public void TransylvaniaBossesFallAndStartVictory()
    {
        Beat(StartLevel("Transylvania/CountJuniorBoss"), "Count Junior is beaten!", "count_junior");
        Beat(StartLevel("Transylvania/WoeBoss"), "Woe is beaten!", "woe");
    }

    [Fact]
    public void KingdomAndCloudWastelandsMonsters()
    {
        Program program = StartLevel("KingdomOfLostBalloons/Villagers");
        Expect(program, "balloon_villager/pm balloon_puppy/pm", "");
        program.gm.level.chris.position = new Vector3(16.5f, -10.95f, 0f);
        Run(program, 120);
        program.Run("press Jump");
        Beat(program, "Dave is beaten!", "balloon_villager");
        program = StartLevel("CloudWastelands/Cloud2");
        Expect(program, "red_balloon/km", "");
        MonsterModel knight = program.gm.level.monsters.First(m => m.type == "red_balloon_knight");
        Near(program, knight);
        Assert.True(Hurts(program, knight));
        knight.Damage(Punch(knight));
        Run(program, 20);
        Assert.False(knight.IsDead());
        knight.Damage(new Pow(knight.GetHitbox(), 25f, 5f, 1f, 15f, false, false, false, true) { breaksArmor = true });
        Assert.True(knight.IsDead());
    }

    [Fact]
    public void MexicoMonstersAndMayanIdol()
    {
        Program program = StartLevel("Mexico/Jungle2");
        Expect(program, "tree_frog/hk spear_trap/h mayan_spitting_face/p boulder_generator/p boulder/hm", "blow_dart");
        Beat(StartLevel("Mexico/JungleBoss"), "The idol is beaten!", "mayan_idol");
    }

    [Fact]
    public void MalaysiaMonstersAndBuzzkill()
    {
        Program program = StartLevel("Malaysia/StiltVillage2");
        Expect(program, "mosquito/hkm flying_fish_generator/p", "");
        MonsterModel generator = program.gm.level.monsters.First(m => m.type == "flying_fish_generator");
        program.gm.level.chris.position = new Vector3(generator.position.x + 5f, -10.9f, 0f);
        Expect(program, "flying_fish/hkm", "");
        Beat(StartLevel("Malaysia/StiltVillageBoss"), "Buzzkill is beaten!", "buzzkill");
    }

    [Fact]
    public void LosAngelesMonstersAndSmogMonster()
    {
        Program program = StartLevel("LosAngeles/Freeway2");
        Expect(program, "tailpipe_smog/h slime/hk slime/hk smokestack/p turbine/h", "smogball");
        Beat(StartLevel("LosAngeles/FreewayBoss"), "The smog monster is beaten!", "smog_monster");
    }

    [Fact]
    public void SiberiaMonstersAndIceCreature()
    {
        Program program = StartLevel("Siberia/Railway2");
        Expect(program, "snowman/hk powerboard_generator/p", "powerboard");
        program = StartLevel("Siberia/RailwayBoss");
        Beat(program, "The ice creature is beaten!", "ice_creature");
        Assert.DoesNotContain(program.gm.level.monsters, m => m.type == "ice_spike" || m.type == "ice_spike_shooter");
    }

    [Fact]
    public void ChileMonstersAndElDoctorPinguino()
    {
        Program program = StartLevel("Chile/Volcano2");
        Expect(program, "penguin_gunner_generator/p penguin_grenadier/hk penguin_slider/hkm turret/k gas_tank/p elevator/p gas_receptacle/p fire_rain_generator/p",
            "fire_rain");
        MonsterModel generator = program.gm.level.monsters.First(m => m.type == "penguin_gunner_generator");
        Near(program, generator);
        program.gm.level.chris.position = new Vector3(generator.position.x - 14f, -10.9f, 0f);
        Run(program, 200);
        Assert.Contains("penguin_gunner", seen);
        Beat(StartLevel("Chile/VolcanoBoss"), "El Doctor Pinguino is beaten!", "el_doctor_pinguino");
    }

    [Fact]
    public void JapanMonstersAndYuki()
    {
        Program program = StartLevel("Japan/CastleExterior2");
        Expect(program, "ninja_cat_star/hk ninja_cat_sword/hkm", "ninjastar");
        Beat(StartLevel("Japan/CastleBoss"), "Yuki is beaten!", "yuki");
    }

    [Fact]
    public void GreatBarrierReefMonstersAndLargeUrchin()
    {
        Program program = StartLevel("GreatBarrierReef/AustralianCoast2");
        Expect(program, "lancet_fish/hkm jellyfish/hkm small_urchin/hk crab/hkm sea_cucumber/h laser/p blue_32/p", "laser_stream");
        Beat(StartLevel("GreatBarrierReef/ReefBoss"), "The large urchin is beaten!", "large_urchin");
        Assert.Contains("crosshairs", seen);
    }

    [Fact]
    public void EgyptMonstersSusanAndSelqet()
    {
        Program program = StartLevel("Egypt/Desert2");
        Expect(program, "mummy/hk spike_wall/h sandstorm_generator/p", "flying_rock bat");
        MonsterModel rock = null;
        for (int i = 0; i < 300 && rock == null; i++)
        {
            rock = program.gm.level.monsters.FirstOrDefault(m => m.type == "flying_rock");
            Run(program, rock == null ? 1 : 0);
        }
        Assert.True(Hurts(program, rock), "flying_rock does not hurt Chris");
        Assert.DoesNotContain(rock, program.gm.level.monsters);
        Beat(StartLevel("Egypt/DesertBoss"), "Susan and Selqet are beaten!", "susan", "selqet");
    }

    [Fact]
    public void TheEndBossesAndTitleCards()
    {
        Beat(StartLevel("TheVortex/CountJuniorBoss"), "Count Junior is beaten for good!", "count_junior_boss");
        Beat(StartLevel("TheVortex/LichBoss"), "The lich is beaten!", "lich_boss");
        Program program = StartLevel("TheVortex/Ending");
        LevelModel level = program.gm.level;
        Run(program, 40);
        MonsterModel card = level.monsterMap["EndTitleCard"];
        Assert.Equal("end_title_card", card.type);
        Assert.Equal(program.gm.GetCameraRect().center, (Vector2)card.position);
        Assert.False(card.CanHurtChris());
        program.Run("press Jump");
        Run(program, 40);
        Assert.Equal("demo_reel", level.monsterMap["DemoReel"].type);
        Assert.Equal(2, level.monsters.Count(m => m.type == "demo_reel"));
        program.Run("press Jump");
        Run(program, 5);
        Assert.Equal("Thanks for playing!", level.instructionMessage);
        Assert.True(LockData.LoadLockData().MeanModeUnlocked && LockData.LoadLockData().DevCommentaryUnlocked);
        Assert.Empty(PlayerLoop.errors);
    }
}
