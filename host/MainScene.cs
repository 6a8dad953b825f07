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
        FillNamed(spriteManager.monsterShading, "monster shading");
        FillNamed(spriteManager.chrisShading, "chris shading");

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
        foreach (string name in new[] { "LibraryReaderMenuMainText", "InventoryReaderMenuMainText" })
        {
            Text page = new GameObject(name, typeof(RectTransform)).AddComponent<Text>();
            page.rectTransform.sizeDelta = new Vector2(1200f, 520f);
            page.fontSize = 40;
        }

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
        BuildMenuTexts();

        foreach (string arg in Options(args, "--qa")) gm.QA_MODE = true;
        foreach (string arg in Options(args, "--demo")) gm.DEMO_MODE = true;
        foreach (string arg in Options(args, "--steam-demo")) gm.STEAM_DEMO_MODE = true;
        foreach (string arg in Options(args, "--builder")) gm.LEVEL_BUILDER_MODE = true;
        foreach (string dir in Options(args, "--data")) Application.persistentDataPath = dir;
        int monitors = 1;
        foreach (string count in Options(args, "--monitors")) monitors = int.Parse(count);
        Display.displays = new Display[monitors];
        for (int i = 0; i < monitors; i++) Display.displays[i] = new Display();
        foreach (string name in Options(args, "--level")) gm.LEVEL_BUILDER_LEVEL = name;
        if (gm.LEVEL_BUILDER_MODE)
        {
            BuildLevelBuilder(gm);
        }

        GogGalaxyManager.Initialize();
        gmObject.SetActive(true);
        return gm;
    }

    static void BuildLevelBuilder(GameMaster gm)
    {
        LevelBuilder builder = new GameObject("LevelBuilder").AddComponent<LevelBuilder>();
        builder.gm = gm;
        gm.levelBuilder = builder;
        builder.modeDropdown = BuilderDropdown(gm, "ModeDropdown", builder.onModeDropdownChanged);
        foreach (string mode in Enum.GetNames(typeof(LevelBuilder.BuilderModeEnum)))
        {
            builder.modeDropdown.options.Add(new Dropdown.OptionData(mode));
        }
        builder.modeDropdown.RefreshShownValue();
        builder.categoryDropdown = BuilderDropdown(gm, "CategoryDropdown", builder.onCategoryDropdownChanged);
        builder.categoryDropdown.options.Add(new Dropdown.OptionData("General"));
        builder.categoryDropdown.RefreshShownValue();
        builder.selectorDropdown = BuilderDropdown(gm, "SelectorDropdown", builder.onSelectorDropdownChanged);
        GameObject save = new GameObject("SaveButton", typeof(RectTransform));
        save.transform.SetParent(gm.levelBuilderPanel.transform);
        save.AddComponent<Image>();
        save.AddComponent<ClickHandler>().onClick = builder.WriteOutXMLFile;
    }

    static Dropdown BuilderDropdown(GameMaster gm, string name, Action onChanged)
    {
        GameObject dropdownObject = new GameObject(name, typeof(RectTransform));
        dropdownObject.transform.SetParent(gm.levelBuilderPanel.transform);
        Dropdown dropdown = dropdownObject.AddComponent<Dropdown>();
        GameObject label = new GameObject("Label", typeof(RectTransform));
        label.transform.SetParent(dropdownObject.transform);
        dropdown.captionText = label.AddComponent<Text>();
        dropdown.onValueChanged.AddListener(value => onChanged());
        return dropdown;
    }

    static readonly string[,] MenuTexts =
    {
        { "PlayGameText", "PLAY" }, { "OptionsText", "OPTIONS" }, { "CreditsText", "CREDITS" }, { "QuitText", "QUIT" },
        { "GameSlotMenuDeleteText", "DELETE" },
        { "GameModeMenuText1", "GAMETYPE.STORYMODE.TITLEONLY" }, { "GameModeMenuText2", "GAMETYPE.QUICKSTART.TITLEONLY" },
        { "GameModeMenuText3", "GAMETYPE.MEANMODE.TITLEONLY" }, { "GameModeMenuText4", "GAMETYPE.DEVELOPERCOMMENTARY.TITLEONLY" },
        { "DifficultyMenuText1", "DIFFICULTY.RECOMMENDED.TITLEONLY" }, { "DifficultyMenuText2", "DIFFICULTY.HARDFORNOREASON.TITLEONLY" },
        { "DifficultyMenuText3", "DIFFICULTY.EASIERTHANRECOMMENDED.TITLEONLY" }, { "DifficultyMenuText4", "DIFFICULTY.RIDICULOUSLYEASY.TITLEONLY" },
    };

    static void BuildMenuTexts()
    {
        for (int i = 0; i < MenuTexts.GetLength(0); i++)
        {
            GameObject textObject = new GameObject(MenuTexts[i, 0], typeof(RectTransform));
            textObject.AddComponent<Text>();
            textObject.AddComponent<MenuTerm>().term = MenuTexts[i, 1];
        }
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
            else if (!section.Contains(line))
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

public class ClickHandler : MonoBehaviour
{
    public Action onClick;
}

public class MenuTerm : MonoBehaviour
{
    public string term;
    string language;

    void Update()
    {
        if (language != I2.Loc.LocalizationManager.CurrentLanguageCode)
        {
            language = I2.Loc.LocalizationManager.CurrentLanguageCode;
            GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation(term);
        }
    }
}
