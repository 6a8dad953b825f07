// Stand-in for Rewired's ReInput (the input manager: its one player, its actions, layouts, default maps and controllers).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();
        public static PlayerHelper players { get; } = new PlayerHelper();

        public sealed class PlayerHelper
        {
            private Player player;

            internal PlayerHelper()
            {
            }

            internal void Reset()
            {
                player = null;
            }

            public Player GetPlayer(int playerId)
            {
                if (playerId != 0)
                {
                    return null;
                }
                if (player == null)
                {
                    player = new Player(0);
                }
                return player;
            }
        }

        public sealed class ControllerHelper
        {
            public Keyboard Keyboard { get; } = new Keyboard();
            public Mouse Mouse { get; } = new Mouse();

            internal ControllerHelper()
            {
            }
        }

        public sealed class MappingHelper
        {
            private readonly List<InputAction> actions = new List<InputAction>
            {
                new InputAction(0, "Move Horizontal"),
                new InputAction(1, "Move Vertical"),
                new InputAction(2, "Jump"),
                new InputAction(3, "Punch"),
                new InputAction(4, "Inflate"),
                new InputAction(5, "Menu"),
                new InputAction(6, "Confirm"),
                new InputAction(7, "Switch Spell Left"),
                new InputAction(8, "Switch Spell Right"),
                new InputAction(9, "Move Horizontal Menu"),
                new InputAction(10, "Move Vertical Menu"),
                new InputAction(11, "Cancel"),
                new InputAction(15, "Camera Up"),
                new InputAction(16, "Camera Down"),
                new InputAction(17, "Super Bounce"),
                new InputAction(18, "Sonic Burst Punch")
            };

            private readonly InputLayout defaultLayout = new InputLayout(0);

            private readonly (string action, Pole pole, KeyCode key)[] defaultKeyboardBindings =
            {
                ("Move Horizontal", Pole.Negative, KeyCode.LeftArrow),
                ("Move Horizontal", Pole.Positive, KeyCode.RightArrow),
                ("Move Vertical", Pole.Positive, KeyCode.UpArrow),
                ("Move Vertical", Pole.Negative, KeyCode.DownArrow),
                ("Move Horizontal Menu", Pole.Negative, KeyCode.LeftArrow),
                ("Move Horizontal Menu", Pole.Positive, KeyCode.RightArrow),
                ("Move Vertical Menu", Pole.Positive, KeyCode.UpArrow),
                ("Move Vertical Menu", Pole.Negative, KeyCode.DownArrow),
                ("Jump", Pole.Positive, KeyCode.Z),
                ("Punch", Pole.Positive, KeyCode.X),
                ("Inflate", Pole.Positive, KeyCode.C),
                ("Sonic Burst Punch", Pole.Positive, KeyCode.A),
                ("Super Bounce", Pole.Positive, KeyCode.S),
                ("Switch Spell Left", Pole.Positive, KeyCode.Q),
                ("Switch Spell Right", Pole.Positive, KeyCode.W),
                ("Camera Up", Pole.Positive, KeyCode.PageUp),
                ("Camera Down", Pole.Positive, KeyCode.PageDown),
                ("Confirm", Pole.Positive, KeyCode.Return),
                ("Cancel", Pole.Positive, KeyCode.Backspace),
                ("Menu", Pole.Positive, KeyCode.Escape)
            };

            internal MappingHelper()
            {
            }

            internal IList<InputAction> Actions
            {
                get { return actions; }
            }

            public InputAction GetAction(int actionId)
            {
                foreach (InputAction action in actions)
                {
                    if (action.id == actionId)
                    {
                        return action;
                    }
                }
                return null;
            }

            public InputAction GetAction(string actionName)
            {
                foreach (InputAction action in actions)
                {
                    if (action.name == actionName)
                    {
                        return action;
                    }
                }
                return null;
            }

            public IList<InputBehavior> GetInputBehaviors(int playerId)
            {
                Player player = players.GetPlayer(playerId);
                return player != null ? player.behaviors : new List<InputBehavior>();
            }

            public InputLayout GetLayout(ControllerType controllerType, int layoutId)
            {
                return layoutId == defaultLayout.id ? defaultLayout : null;
            }

            internal ControllerMap CreateDefaultMap(Controller controller)
            {
                ControllerMap map = ControllerMap.Create(controller, 0, defaultLayout.id);
                if (controller.type == ControllerType.Keyboard)
                {
                    foreach ((string action, Pole pole, KeyCode key) binding in defaultKeyboardBindings)
                    {
                        map.ReplaceOrCreateElementMap(new ElementAssignment(ControllerElementType.Button, (int)binding.key, AxisRange.Full, binding.key, GetAction(binding.action).id, binding.pole, false));
                    }
                }
                return map;
            }
        }
    }
}
