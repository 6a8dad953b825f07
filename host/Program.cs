// The program's start: builds the main scene, then runs the player loop on typed commands, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Program
{
    public GameMaster gm;

    public static void Main(string[] args)
    {
        Program program = new Program(args);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.Write(program.Run(line));
        }
    }

    public Program(string[] args)
    {
        gm = MainScene.Build(args);
        PlayerLoop.Frame();
    }

    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return "";
        }
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "press":
                Hold(Keys(rest, 1), 1);
                return "";
            case "hold":
                int frames = int.Parse(words[words.Length - 1]);
                float value = float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture);
                Hold(Keys(string.Join(" ", words.Skip(1).Take(words.Length - 3)), value), frames);
                return "";
            case "key":
                frames = words.Length > 2 ? int.Parse(words[2]) : 1;
                Hold(words[1].Split('+').Select(name => (KeyCode)Enum.Parse(typeof(KeyCode), name, true)).ToList(), frames);
                return "";
            case "click":
            case "hover":
                return Mouse(words[0] == "click", words[1], words.Length > 2 && words[2] == "right");
            case "wait":
                Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                return "";
            case "level":
                if (gm.DEMO_MODE || gm.STEAM_DEMO_MODE)
                {
                    return "level is not available in the demo: start it from the game mode menu\n";
                }
                MethodInfo newGameData = typeof(SaveLoadManager).GetMethod("CreateNew" + (words.Length > 2 ? words[2] : "Normal") + "GameData");
                if (newGameData == null)
                {
                    return "no game data SaveLoadManager.CreateNew" + words[2] + "GameData\n";
                }
                CreditsModule.PopulateCredits();
                gm.gameData = (GameData)newGameData.Invoke(null, null);
                gm.gameData.slotNumber = gm.currentSlot;
                gm.StartLevel(words[1], true, true, true, 0, 0, true, ChrisModel.FloatStateEnum.NORMAL);
                Frames(1);
                return "";
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f);
                Frames(1);
                return "";
            case "rightclick":
                return RightClick(words.Skip(1).ToArray());
            case "dropdown":
                return ChooseDropdown(words[1], string.Join(" ", words.Skip(2)));
            case "save":
                GameObject.Find("SaveButton").GetComponent<ClickHandler>().onClick();
                return "saved " + System.IO.Path.GetFullPath("level-out.xml") + "\n";
            case "look":
                return Look();
            case "quit":
                Application.Quit();
                return "";
            default:
                return "unknown command: " + words[0] + " (press ACTION, hold ACTION VALUE FRAMES, key NAME[+NAME] [FRAMES], click NAME [right], hover NAME, wait N, level NAME [QuickStart|PreEgypt|PreVortex...], mouse X Y, rightclick [X Y] [KEY...], dropdown mode|category|selector OPTION, save, look, quit)\n";
        }
    }

    string RightClick(string[] words)
    {
        int keys = 0;
        if (words.Length >= 2 && float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
        {
            Input.mousePosition = new Vector3(x, float.Parse(words[1], CultureInfo.InvariantCulture), 0f);
            keys = 2;
        }
        List<KeyCode> held = words.Skip(keys).Select(word => (KeyCode)Enum.Parse(typeof(KeyCode), word, true)).ToList();
        held.Add(KeyCode.Mouse1);
        Hold(held, 1);
        return "";
    }

    string ChooseDropdown(string which, string choice)
    {
        LevelBuilder builder = gm.levelBuilder;
        Dropdown dropdown = which == "mode" ? builder.modeDropdown : which == "category" ? builder.categoryDropdown : builder.selectorDropdown;
        int index = dropdown.options.FindIndex(option => string.Equals(option.text, choice, StringComparison.OrdinalIgnoreCase));
        if (index < 0 && !int.TryParse(choice, out index))
        {
            return "no option " + choice + " in " + which + ": " + string.Join(", ", dropdown.options.Select(option => option.text)) + "\n";
        }
        dropdown.value = index;
        Frames(1);
        return "";
    }

    string Mouse(bool click, string name, bool right)
    {
        MethodInfo handler = typeof(GameMaster).GetMethod((click ? "HandleClick_" : "HandleHover_") + name);
        if (handler == null)
        {
            return "no GameMaster." + (click ? "HandleClick_" : "HandleHover_") + name + "\n";
        }
        Input.mousePosition += new Vector3(1f, 1f, 0f);
        Frames(1);
        int button = right ? 1 : 0;
        if (click)
        {
            Input.SetMouseButton(button, true);
            Frames(1);
            Input.SetMouseButton(button, false);
            Frames(1);
        }
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        pointer.button = (PointerEventData.InputButton)button;
        try
        {
            handler.Invoke(gm, handler.GetParameters().Length == 0 ? null : new object[] { pointer });
            Frames(1);
        }
        catch (TargetInvocationException e)
        {
            PlayerLoop.errors.Add(e.InnerException);
            return "Exception: " + e.InnerException + "\n";
        }
        return "";
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count && !Application.quitRequested; i++)
        {
            PlayerLoop.Frame();
        }
    }

    void Hold(List<KeyCode> keys, int frames)
    {
        foreach (KeyCode key in keys)
        {
            Input.SetHeld(key, true);
        }
        Frames(frames);
        foreach (KeyCode key in keys)
        {
            Input.SetHeld(key, false);
        }
        Frames(1);
    }

    List<KeyCode> Keys(string action, float value)
    {
        InputAction inputAction = ReInput.mapping.GetAction(action);
        if (inputAction == null)
        {
            throw new ArgumentException("no action named " + action);
        }
        Pole pole = value < 0 ? Pole.Negative : Pole.Positive;
        return ReInput.players.GetPlayer(0).controllers.maps.ElementMapsWithAction(ControllerType.Keyboard, inputAction.id, true)
            .Where(map => map.axisContribution == pole && map.keyCode != KeyCode.None).Select(map => map.keyCode).Take(1).ToList();
    }

    public string Look()
    {
        List<string> lines = new List<string>();
        if (gm.LEVEL_BUILDER_MODE && gm.level != null)
        {
            lines.Add("mode: level builder, level " + gm.level.levelName);
            LevelBuilder builder = gm.levelBuilder;
            LevelModel edited = gm.level;
            int tiles = edited.tiles.tiles.Sum(column => column.Count(tile => !string.IsNullOrEmpty(tile)));
            Vector3 mouse = gm.camera.ScreenToWorldPoint(Input.mousePosition);
            lines.Add("builder: " + builder.modeDropdown.captionText.text + " / " + builder.categoryDropdown.captionText.text + " / " + builder.selectorDropdown.captionText.text);
            lines.Add(string.Format(CultureInfo.InvariantCulture, "camera: x={0:0.00} y={1:0.00} mouse: x={2:0.00} y={3:0.00}", gm.camera.transform.position.x, gm.camera.transform.position.y, mouse.x, mouse.y));
            lines.Add("placed: tiles=" + tiles + " collectables=" + edited.collectables.Count + " decorations=" + edited.decorations.Count + " hotspots=" + edited.hotspots.Count + " monsters=" + edited.monsters.Count);
        }
        else if (gm.level != null)
        {
            lines.Add("mode: level " + gm.levelName + " (" + gm.level.displayName + ")");
            if (gm.level.spriteManager != null && gm.level.view.tileViews != null)
            {
                lines.Add("drawn: sprite set " + gm.level.spriteSet + " (" + gm.level.spriteManager.sprites.Length + " sprites), " + gm.level.view.tileViews.Count + " tiles, " + gm.level.view.decalViews.Count + " decals");
            }
        }
        else if (gm.worldMap != null)
        {
            lines.Add("mode: world map");
        }
        else if (gm.titleScreen != null)
        {
            lines.Add("mode: title (" + gm.titleScreen.state + ")");
        }
        object menu = (object)gm.pauseMenu ?? (gm.level != null ? (object)gm.level.levelMenu : null) ?? (gm.worldMap != null ? (object)gm.worldMap.query : null) ?? (gm.titleScreen != null ? gm.titleScreen.menu : null);
        if (menu != null)
        {
            lines.Add("menu: " + menu.GetType().Name + Cursor(menu));
            FieldInfo viewField = typeof(MenuModel).GetField("view", BindingFlags.Instance | BindingFlags.NonPublic);
            object view = menu is MenuModel ? viewField.GetValue(menu) : null;
            foreach (FieldInfo field in view != null ? view.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : new FieldInfo[0])
            {
                Text text = field.GetValue(view) as Text;
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    lines.Add("  " + field.Name + ": " + Shown(text) + (Dim(text) ? " (dim)" : ""));
                }
            }
            foreach (string group in new[] { "flags", "books" })
            {
                FieldInfo groupField = view != null ? view.GetType().GetField(group, BindingFlags.Instance | BindingFlags.NonPublic) : null;
                GameObject shown = groupField != null ? groupField.GetValue(view) as GameObject : null;
                if (shown != null && shown.transform.localScale.x > 0f)
                {
                    lines.Add("  " + group + ": " + string.Join(" ", view.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.Name.StartsWith(group.TrimEnd('s')) && f.GetValue(view) is Image image && image.enabled).Select(f => f.Name)));
                }
            }
        }
        if (gm.level != null && gm.level.chris != null)
        {
            ChrisModel chris = gm.level.chris;
            GameData data = gm.gameData;
            if (data != null)
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, "chris: x={0:0.00} y={1:0.00} {2} {3}{4}{5} health={6}/{7} balloons={8}/{9} cookies={10}",
                    chris.position.x, chris.position.y, chris.DeathState, chris.FloatState, chris.Crouched ? " crouched" : "", chris.Hanging ? " hanging" : "",
                    data.health, data.maxHealth, data.balloons, data.maxBalloons, data.cookies));
            }
            Rect camera = gm.GetCameraRect();
            foreach (MonsterModel monster in gm.level.monsters)
            {
                if (camera.Contains(monster.position))
                {
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "monster: {0} x={1:0.00} y={2:0.00} hp={3}/{4}{5}", monster.type, monster.position.x, monster.position.y, monster.hp, monster.maxHp, monster.IsDead() ? " dead" : ""));
                }
            }
            if (gm.HUD.activeSelf)
            {
                UIManager hud = gm.uiManager;
                List<string> parts = new List<string>();
                if (hud.cookieCounterText.enabled)
                {
                    parts.Add("cookies " + hud.cookieCounterText.text);
                }
                int shown = hud.balloonMeters.Count(meter => meter.activeSelf);
                if (shown > 0)
                {
                    parts.Add("balloons " + hud.balloonMeters.Count(meter => meter.activeSelf && meter.transform.GetChild(2).GetComponent<Image>().enabled) + "/" + shown);
                }
                if (hud.magicIcon.activeSelf)
                {
                    parts.Add("action " + gm.gameData.currentAction + " (icon " + hud.magicIcon.transform.GetChild(2).GetComponent<Image>().sprite.name + ")");
                }
                if (hud.magicMeter.activeSelf)
                {
                    parts.Add(string.Format(CultureInfo.InvariantCulture, "magic {0}/{1}", gm.gameData.mp, gm.gameData.maxMp));
                }
                if (parts.Count > 0)
                {
                    lines.Add("hud: " + string.Join(", ", parts));
                }
            }
            MonsterModel boss = gm.level != null ? gm.level.bossHealthBarTarget : null;
            if (boss != null && gm.uiManager.bossHealthMeter.activeSelf)
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, "boss bar: {0} hp={1:0.##}/{2} fill={3:0.000}", boss.type, boss.hp, boss.maxHp,
                    gm.uiManager.bossHealthMeter.transform.GetChild(1).GetComponent<Image>().fillAmount));
            }
        }
        if (gm.level == null && gm.worldMap != null && gm.worldMap.chris != null)
        {
            WorldMapModel map = gm.worldMap;
            lines.Add(string.Format(CultureInfo.InvariantCulture, "map: chris x={0:0.00} y={1:0.00}{2}{3}", map.chris.position.x, map.chris.position.y,
                map.CloseLocationData != null ? " near " + map.CloseLocationData.name : "", map.WaitingForFadeOut ? " (entering)" : ""));
            List<string> places = new List<string>();
            int dot = 0;
            foreach (string name in map.worldMapNames)
            {
                GameData.WorldLocationData data;
                bool available = gm.gameData.worldMapLocations.TryGetValue(name, out data) ? data.available : WorldMapModel.worldMapLocations[name].defaultAvailable;
                if (available && dot < map.view.dotViews.Count)
                {
                    WorldMapDotView view = map.view.dotViews[dot++];
                    places.Add(name + (view.icon != null ? " (" + view.icon + ")" : "") + (view.checkpointRenderer.enabled ? " [checkpoint]" : ""));
                }
            }
            lines.Add("places: " + string.Join(", ", places));
        }
        UIManager ui = gm.uiManager;
        if (ui.dialogBox != null && ui.dialogBox.activeSelf && !string.IsNullOrEmpty(ui.dialogBoxText.text))
        {
            lines.Add("dialog: " + Shown(ui.dialogBoxText));
        }
        foreach (Text text in gm.level == null && gm.worldMap != null ? new Text[0] : new[] { ui.instructionText, ui.locationNameText, ui.credits1Text, ui.credits2Text })
        {
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                lines.Add("text " + text.gameObject.name + ": " + Shown(text));
            }
        }
        return string.Join("\n", lines) + "\n";
    }

    static bool Dim(Text text)
    {
        Color unset = new Color(50 / 255f, 50 / 255f, 50 / 255f, 1f);
        return text.color != unset && Mathf.Max(text.color.r, Mathf.Max(text.color.g, text.color.b)) < 0.5f;
    }

    static string Shown(Text text)
    {
        return text.text.Replace("\n", " / ");
    }

    static string Cursor(object menu)
    {
        foreach (string name in new[] { "selection", "cursor", "cursorPosition", "selectedIndex", "choice", "state" })
        {
            FieldInfo field = menu.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null || (!field.FieldType.IsEnum && field.FieldType != typeof(int) && field.FieldType != typeof(bool)))
            {
                continue;
            }
            object value = field.GetValue(menu);
            if (!field.FieldType.IsEnum)
            {
                return " " + name + "=" + value;
            }
            return " " + string.Join(" ", Enum.GetNames(field.FieldType).Select(option => option == value.ToString() ? "[" + option + "]" : option));
        }
        return "";
    }
}
