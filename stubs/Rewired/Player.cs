// Stand-in for Rewired's Player (actions read from the player's keyboard and mouse maps, rebinding, polling and save data).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private const int PositiveIndex = 0;
        private const int NegativeIndex = 1;

        private class ActionState
        {
            public readonly float[] lastPressTime = { float.NegativeInfinity, float.NegativeInfinity };
            public readonly bool[] doublePressed = new bool[2];
        }

        private readonly Dictionary<int, ActionState> states = new Dictionary<int, ActionState>();
        private readonly HashSet<string> reportedUnknownActions = new HashSet<string>();
        private int observedFrame = -1;
        private bool hasMousePosition;
        private float lastMouseX;
        private float lastMouseY;

        internal readonly List<InputBehavior> behaviors = new List<InputBehavior>();

        public int id { get; }
        public ControllerHelper controllers { get; }

        internal Player(int id)
        {
            this.id = id;
            behaviors.Add(new InputBehavior(0, "Default"));
            foreach (InputAction action in ReInput.mapping.Actions)
            {
                states[action.id] = new ActionState();
            }
            controllers = new ControllerHelper(this);
        }

        public bool GetButton(string actionName)
        {
            return IsPressed(actionName, PositiveIndex, false);
        }

        public bool GetButtonDown(string actionName)
        {
            return IsPressed(actionName, PositiveIndex, false) && !IsPressed(actionName, PositiveIndex, true);
        }

        public bool GetButtonUp(string actionName)
        {
            return !IsPressed(actionName, PositiveIndex, false) && IsPressed(actionName, PositiveIndex, true);
        }

        public bool GetNegativeButton(string actionName)
        {
            return IsPressed(actionName, NegativeIndex, false);
        }

        public bool GetNegativeButtonDown(string actionName)
        {
            return IsPressed(actionName, NegativeIndex, false) && !IsPressed(actionName, NegativeIndex, true);
        }

        public bool GetNegativeButtonDoublePressDown(string actionName)
        {
            InputAction action = FindAction(actionName);
            return action != null && states[action.id].doublePressed[NegativeIndex];
        }

        public float GetAxisRaw(string actionName)
        {
            InputAction action = FindAction(actionName);
            return action != null ? ReadValue(action, false) : 0f;
        }

        public bool GetAnyButtonUp()
        {
            Observe();
            foreach (InputAction action in ReInput.mapping.Actions)
            {
                float value = ReadValue(action, false);
                float previousValue = ReadValue(action, true);
                for (int pole = PositiveIndex; pole <= NegativeIndex; pole++)
                {
                    if (!IsPressed(value, pole) && IsPressed(previousValue, pole))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
        }

        public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
        {
            List<ControllerMapSaveData> mapSaveData = new List<ControllerMapSaveData>();
            foreach (ControllerMap map in controllers.maps.AllMaps)
            {
                mapSaveData.Add(map.controllerType == ControllerType.Joystick ? new JoystickMapSaveData(map) : new ControllerMapSaveData(map));
            }
            return new PlayerSaveData(behaviors.ToArray(), mapSaveData);
        }

        private InputAction FindAction(string actionName)
        {
            Observe();
            InputAction action = ReInput.mapping.GetAction(actionName);
            if (action == null && reportedUnknownActions.Add(actionName))
            {
                Debug.LogError("Rewired: no action named \"" + actionName + "\".");
            }
            return action;
        }

        private bool IsPressed(string actionName, int pole, bool previousFrame)
        {
            InputAction action = FindAction(actionName);
            return action != null && IsPressed(ReadValue(action, previousFrame), pole);
        }

        private bool IsPressed(float value, int pole)
        {
            float deadZone = behaviors[0].buttonDeadZone;
            return pole == PositiveIndex ? value > deadZone : value < -deadZone;
        }

        private float ReadValue(InputAction action, bool previousFrame)
        {
            float value = 0f;
            foreach (ControllerMap map in controllers.maps.AllMaps)
            {
                if (!map.enabled)
                {
                    continue;
                }
                foreach (ActionElementMap elementMap in map.AllMaps)
                {
                    if (elementMap.actionId == action.id && map.controller.IsElementPressed(elementMap, previousFrame))
                    {
                        value += elementMap.axisContribution == Pole.Positive ? 1f : -1f;
                    }
                }
            }
            return Mathf.Clamp(value, -1f, 1f);
        }

        private void Observe()
        {
            if (observedFrame == Time.frameCount)
            {
                return;
            }
            observedFrame = Time.frameCount;
            float now = Time.unscaledTime;
            foreach (InputAction action in ReInput.mapping.Actions)
            {
                ActionState state = states[action.id];
                float value = ReadValue(action, false);
                float previousValue = ReadValue(action, true);
                for (int pole = PositiveIndex; pole <= NegativeIndex; pole++)
                {
                    state.doublePressed[pole] = false;
                    if (IsPressed(value, pole) && !IsPressed(previousValue, pole))
                    {
                        if (now - state.lastPressTime[pole] <= behaviors[0].buttonDoublePressSpeed)
                        {
                            state.doublePressed[pole] = true;
                            state.lastPressTime[pole] = float.NegativeInfinity;
                        }
                        else
                        {
                            state.lastPressTime[pole] = now;
                        }
                    }
                }
            }
            UpdateLastActiveController();
        }

        private void UpdateLastActiveController()
        {
            Vector3 mousePosition = Input.mousePosition;
            bool mouseMoved = hasMousePosition && (mousePosition.x != lastMouseX || mousePosition.y != lastMouseY);
            hasMousePosition = true;
            lastMouseX = mousePosition.x;
            lastMouseY = mousePosition.y;
            if (ReInput.controllers.Keyboard.IsAnyElementActive())
            {
                controllers.lastActiveController = ReInput.controllers.Keyboard;
            }
            else if (mouseMoved || ReInput.controllers.Mouse.IsAnyElementActive())
            {
                controllers.lastActiveController = ReInput.controllers.Mouse;
            }
        }

        public sealed class ControllerHelper
        {
            private readonly Player player;
            internal Controller lastActiveController;

            public MapHelper maps { get; }
            public PollingHelper polling { get; }
            public IList<Joystick> Joysticks { get; } = new List<Joystick>();

            internal ControllerHelper(Player player)
            {
                this.player = player;
                lastActiveController = ReInput.controllers.Keyboard;
                maps = new MapHelper(this);
                polling = new PollingHelper(this);
            }

            public Controller GetLastActiveController()
            {
                player.Observe();
                return lastActiveController;
            }

            internal IEnumerable<Controller> ControllersOfType(ControllerType controllerType)
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard:
                        return new Controller[] { ReInput.controllers.Keyboard };
                    case ControllerType.Mouse:
                        return new Controller[] { ReInput.controllers.Mouse };
                    case ControllerType.Joystick:
                        return new List<Controller>(Joysticks);
                    default:
                        return new Controller[0];
                }
            }

            internal Controller GetController(ControllerType controllerType, int controllerId)
            {
                foreach (Controller controller in ControllersOfType(controllerType))
                {
                    if (controller.id == controllerId)
                    {
                        return controller;
                    }
                }
                return null;
            }
        }

        public sealed class MapHelper
        {
            private readonly ControllerHelper controllers;
            private readonly List<ControllerMap> maps = new List<ControllerMap>();

            internal MapHelper(ControllerHelper controllers)
            {
                this.controllers = controllers;
                LoadDefaultMaps(ControllerType.Keyboard);
                LoadDefaultMaps(ControllerType.Mouse);
            }

            internal IList<ControllerMap> AllMaps
            {
                get { return maps; }
            }

            public void LoadDefaultMaps(ControllerType controllerType)
            {
                maps.RemoveAll(map => map.controllerType == controllerType);
                foreach (Controller controller in controllers.ControllersOfType(controllerType))
                {
                    maps.Add(ReInput.mapping.CreateDefaultMap(controller));
                }
            }

            public int AddMapsFromXml(ControllerType controllerType, int controllerId, IList<string> xmlData)
            {
                Controller controller = controllers.GetController(controllerType, controllerId);
                if (controller == null)
                {
                    return 0;
                }
                int added = 0;
                foreach (string xml in xmlData)
                {
                    ControllerMap map = ControllerMap.FromXmlString(controller, xml);
                    if (map == null)
                    {
                        continue;
                    }
                    maps.RemoveAll(existing => existing.controller == controller && existing.categoryId == map.categoryId && existing.layoutId == map.layoutId);
                    maps.Add(map);
                    added++;
                }
                return added;
            }

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
            {
                foreach (ControllerMap map in maps)
                {
                    if (map.controllerType == controllerType && map.controllerId == controllerId && map.categoryId == categoryId && map.layoutId == layoutId)
                    {
                        return map;
                    }
                }
                return null;
            }

            public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps)
            {
                List<ActionElementMap> result = new List<ActionElementMap>();
                foreach (ControllerMap map in maps)
                {
                    if (map.controllerType != controllerType || (skipDisabledMaps && !map.enabled))
                    {
                        continue;
                    }
                    foreach (ActionElementMap elementMap in map.AllMaps)
                    {
                        if (elementMap.actionId == actionId)
                        {
                            result.Add(elementMap);
                        }
                    }
                }
                return result;
            }
        }

        public sealed class PollingHelper
        {
            private readonly ControllerHelper controllers;

            internal PollingHelper(ControllerHelper controllers)
            {
                this.controllers = controllers;
            }

            public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType controllerType, int controllerId)
            {
                Controller controller = controllers.GetController(controllerType, controllerId);
                if (controller is Keyboard)
                {
                    return ((Keyboard)controller).PollForFirstKeyDown();
                }
                if (controller is Mouse)
                {
                    return ((Mouse)controller).PollForFirstElementDown();
                }
                return new ControllerPollingInfo();
            }
        }
    }
}
