// The program's start: builds the main scene, then runs the player loop on typed commands, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Rewired;
using UnityEngine;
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
                Hold(new List<KeyCode> { (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true) }, frames);
                return "";
            case "wait":
                Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                return "";
            case "look":
                return Look();
            case "quit":
                Application.Quit();
                return "";
            default:
                return "unknown command: " + words[0] + " (press ACTION, hold ACTION VALUE FRAMES, key NAME [FRAMES], wait N, look, quit)\n";
        }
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
            lines.Add("mode: level builder, level " + gm.levelName);
        }
        else if (gm.level != null)
        {
            lines.Add("mode: level " + gm.levelName + " (" + gm.level.displayName + ")");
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
                    lines.Add("  " + field.Name + ": " + Shown(text));
                }
            }
        }
        if (gm.level != null && gm.level.chris != null)
        {
            ChrisModel chris = gm.level.chris;
            GameData data = gm.gameData;
            lines.Add(string.Format(CultureInfo.InvariantCulture, "chris: x={0:0.00} y={1:0.00} {2} {3}{4}{5} health={6}/{7} balloons={8}/{9} cookies={10}",
                chris.position.x, chris.position.y, chris.DeathState, chris.FloatState, chris.Crouched ? " crouched" : "", chris.Hanging ? " hanging" : "",
                data.health, data.maxHealth, data.balloons, data.maxBalloons, data.cookies));
            Rect camera = gm.GetCameraRect();
            foreach (MonsterModel monster in gm.level.monsters)
            {
                if (camera.Contains(monster.position))
                {
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "monster: {0} x={1:0.00} y={2:0.00} hp={3}/{4}", monster.type, monster.position.x, monster.position.y, monster.hp, monster.maxHp));
                }
            }
        }
        UIManager ui = gm.uiManager;
        if (ui.dialogBox != null && ui.dialogBox.activeSelf && !string.IsNullOrEmpty(ui.dialogBoxText.text))
        {
            lines.Add("dialog: " + Shown(ui.dialogBoxText));
        }
        foreach (Text text in new[] { ui.instructionText, ui.locationNameText, ui.credits1Text, ui.credits2Text })
        {
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                lines.Add("text " + text.gameObject.name + ": " + Shown(text));
            }
        }
        return string.Join("\n", lines) + "\n";
    }

    static string Shown(Text text)
    {
        return text.text.Replace("\n", " / ");
    }

    static string Cursor(object menu)
    {
        foreach (string name in new[] { "selection", "cursor", "cursorPosition", "selectedIndex", "choice" })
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
