// The main scene, built in code as Unity would load it: the objects and prefabs the scripts read through fields,
// with blank placeholder art (named from ArtNames.txt where the code looks art up by name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class MainScene
{
    public const int ArrayLength = 132;

    static Dictionary<string, List<string>> artNames;

    public static GameMaster Build(string[] args)
    {
        PlayerLoop.Reset();
        LoadArtNames();
        SceneManager.sceneBuilder = BuildLevelSpriteScene;

        GameObject gmObject = new GameObject("GameMaster");
        gmObject.SetActive(false);
        GameMaster gm = gmObject.AddComponent<GameMaster>();
        SoundManager soundManager = gmObject.AddComponent<SoundManager>();
        soundManager.enabled = false;
        SpriteManager spriteManager = gmObject.AddComponent<SpriteManager>();
        UIManager uiManager = gmObject.AddComponent<UIManager>();
        for (int i = 0; i < 4; i++)
        {
            gmObject.AddComponent<AudioSource>().loop = i < 2;
        }
        gm.soundManager = soundManager;
        gm.spriteManager = spriteManager;
        gm.uiManager = uiManager;
        FillArt(gm);
        FillArt(soundManager);
        FillArt(spriteManager);
        FillArt(uiManager);
        FillNamed(soundManager.music, "music");
        FillNamed(soundManager.ambience, "ambience");
        FillNamed(spriteManager.chrisHighlight, "highlight");

        GameObject cameraObject = new GameObject("Main Camera");
        gm.camera = cameraObject.AddComponent<Camera>();
        gm.camera.orthographicSize = 5.4f;
        cameraObject.AddComponent<BloomOptimized>();
        cameraObject.AddComponent<DarknessPunchOut>();
        gm.guiCamera = new GameObject("GUI Camera").AddComponent<Camera>();

        GameObject faderObject = new GameObject("Fader", typeof(RectTransform));
        faderObject.AddComponent<Image>();
        gm.fader = faderObject.AddComponent<ScreenFader>();

        GameObject canvasObject = new GameObject("Canvas", typeof(RectTransform));
        gm.canvas = canvasObject.AddComponent<Canvas>();
        canvasObject.AddComponent<CanvasScaler>();
        gm.reverbMixerGroup = new AudioMixerGroup();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        gm.HUD = new GameObject("HUD", typeof(RectTransform));
        gm.MenuSystem = new GameObject("MenuSystem", typeof(RectTransform));
        gm.TitleScreenMenus = new GameObject("TitleScreenMenus", typeof(RectTransform));
        gm.WorldMapMenus = new GameObject("WorldMapMenus", typeof(RectTransform));
        gm.levelBuilderPanel = new GameObject("LevelBuilderPanel", typeof(RectTransform));

        gm.backdropPrefab = Prefab("Backdrop", 0);
        gm.chrisPrefab = Prefab("Chris", 4);
        gm.tilePrefab = Prefab("Tile", 0);
        gm.decalPrefab = Prefab("Decal", 0);
        gm.collectablePrefab = Prefab("Collectable", 1);
        gm.monsterPrefab = Prefab("Monster", 3);
        gm.particlePrefab = Prefab("Particle", 0);
        gm.spellPrefab = Prefab("Spell", 1);

        foreach (string arg in Options(args, "--qa")) gm.QA_MODE = true;
        foreach (string arg in Options(args, "--demo")) gm.DEMO_MODE = true;
        foreach (string arg in Options(args, "--steam-demo")) gm.STEAM_DEMO_MODE = true;
        foreach (string arg in Options(args, "--builder")) gm.LEVEL_BUILDER_MODE = true;
        foreach (string dir in Options(args, "--data")) Application.persistentDataPath = dir;

        gmObject.SetActive(true);
        return gm;
    }

    static IEnumerable<string> Options(string[] args, string name)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == name)
            {
                yield return i + 1 < args.Length ? args[i + 1] : null;
            }
        }
    }

    static Transform Prefab(string name, int audioSources)
    {
        GameObject prefab = GameObject.CreatePrefab(name);
        prefab.AddComponent<SpriteRenderer>();
        for (int i = 0; i < audioSources; i++)
        {
            prefab.AddComponent<AudioSource>();
        }
        return prefab.transform;
    }

    static void BuildLevelSpriteScene(int index)
    {
        string[] sets = { "", "Alabama", "Transylvania", "Mexico", "Malaysia", "Cloud Wastelands", "Kingdom of Lost Balloons",
            "Los Angeles", "Siberia", "Chile", "Japan", "Australia", "Egypt" };
        LevelSpriteManager manager = new GameObject("LevelSpriteManager").AddComponent<LevelSpriteManager>();
        List<string> names = ArtNamesOf(sets[index]);
        manager.sprites = new Sprite[names.Count];
        for (int i = 0; i < names.Count; i++)
        {
            manager.sprites[i] = (Sprite)Blank(typeof(Sprite), names[i]);
        }
    }

    static void LoadArtNames()
    {
        artNames = new Dictionary<string, List<string>>();
        List<string> section = null;
        foreach (string raw in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ArtNames.txt")))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                section = ArtNamesOf(line.Substring(1, line.Length - 2));
            }
            else
            {
                section.Add(line);
            }
        }
    }

    static List<string> ArtNamesOf(string section)
    {
        List<string> names;
        if (!artNames.TryGetValue(section, out names))
        {
            names = new List<string>();
            artNames[section] = names;
        }
        return names;
    }

    static void FillNamed(object[] array, string section)
    {
        List<string> names = ArtNamesOf(section);
        for (int i = 0; i < array.Length && i < names.Count; i++)
        {
            ((UnityEngine.Object)array[i]).name = names[i];
        }
    }

    static void FillArt(object target)
    {
        foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (field.GetValue(target) != null && !field.FieldType.IsArray)
            {
                continue;
            }
            Type type = field.FieldType;
            if (type == typeof(string) && field.IsPublic)
            {
                field.SetValue(target, "");
            }
            else if (type.IsArray && (type.GetElementType() == typeof(Sprite) || type.GetElementType() == typeof(AudioClip)))
            {
                Array old = (Array)field.GetValue(target);
                if (old != null && old.Length > 0 && old.GetValue(0) != null)
                {
                    continue;
                }
                Array array = Array.CreateInstance(type.GetElementType(), ArrayLength);
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Blank(type.GetElementType(), field.Name + "_" + i), i);
                }
                field.SetValue(target, array);
            }
            else if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material) || type == typeof(PhysicsMaterial2D))
            {
                field.SetValue(target, Blank(type, field.Name));
            }
            else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly == typeof(GameMaster).Assembly)
            {
                object value = Activator.CreateInstance(type);
                FillArt(value);
                field.SetValue(target, value);
            }
        }
    }

    static UnityEngine.Object Blank(Type type, string name)
    {
        UnityEngine.Object blank;
        if (type == typeof(Sprite))
        {
            blank = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 64f);
        }
        else if (type == typeof(AudioClip))
        {
            blank = AudioClip.Create(name, 44100, 1, 44100, false);
        }
        else if (type == typeof(Material))
        {
            blank = new Material(Shader.Find("Sprites/Default"));
        }
        else
        {
            blank = (UnityEngine.Object)Activator.CreateInstance(type);
        }
        blank.name = name;
        return blank;
    }
}
