// Stand-in for Rewired's controllers: Controller, Keyboard, Mouse and Joystick (answering from UnityEngine.Input).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        public int id { get; }
        public ControllerType type { get; }
        public string hardwareIdentifier { get; }

        protected Controller(int id, ControllerType type, string hardwareIdentifier)
        {
            this.id = id;
            this.type = type;
            this.hardwareIdentifier = hardwareIdentifier;
        }

        internal abstract bool IsElementPressed(ActionElementMap elementMap, bool previousFrame);

        internal abstract string GetElementName(int elementIdentifierId);

        internal abstract bool IsAnyElementActive();
    }

    public sealed class Keyboard : Controller
    {
        private static KeyCode[] keys;

        internal Keyboard() : base(0, ControllerType.Keyboard, "Keyboard")
        {
        }

        internal static KeyCode[] Keys
        {
            get
            {
                if (keys == null)
                {
                    List<KeyCode> list = new List<KeyCode>();
                    foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                    {
                        string keyName = key.ToString();
                        if (key == KeyCode.None || keyName.StartsWith("Mouse") || keyName.StartsWith("Joystick") || list.Contains(key))
                        {
                            continue;
                        }
                        list.Add(key);
                    }
                    keys = list.ToArray();
                }
                return keys;
            }
        }

        public ControllerPollingInfo PollForFirstKeyDown()
        {
            foreach (KeyCode key in Keys)
            {
                if (Input.GetKeyDown(key))
                {
                    return new ControllerPollingInfo(ControllerType.Keyboard, id, ControllerElementType.Button, (int)key, GetKeyName(key), key);
                }
            }
            return new ControllerPollingInfo();
        }

        internal override bool IsElementPressed(ActionElementMap elementMap, bool previousFrame)
        {
            KeyCode key = elementMap.keyCode;
            if (key == KeyCode.None)
            {
                return false;
            }
            return previousFrame ? (Input.GetKey(key) && !Input.GetKeyDown(key)) || Input.GetKeyUp(key) : Input.GetKey(key);
        }

        internal override string GetElementName(int elementIdentifierId)
        {
            return GetKeyName((KeyCode)elementIdentifierId);
        }

        internal override bool IsAnyElementActive()
        {
            foreach (KeyCode key in Keys)
            {
                if (Input.GetKey(key))
                {
                    return true;
                }
            }
            return false;
        }

        internal static string GetKeyName(KeyCode key)
        {
            string keyName = key.ToString();
            if (keyName.StartsWith("Alpha") && keyName.Length == 6)
            {
                return keyName.Substring(5);
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < keyName.Length; i++)
            {
                char c = keyName[i];
                if (i > 0 && (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(keyName[i - 1]))) && !char.IsUpper(keyName[i - 1]))
                {
                    sb.Append(' ');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public sealed class Mouse : Controller
    {
        internal const int FirstButtonId = 3;

        private static readonly string[] elementNames =
        {
            "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel", "Left Mouse Button", "Right Mouse Button", "Middle Mouse Button"
        };

        internal Mouse() : base(0, ControllerType.Mouse, "Mouse")
        {
        }

        public ControllerPollingInfo PollForFirstElementDown()
        {
            for (int button = 0; button < elementNames.Length - FirstButtonId; button++)
            {
                if (Input.GetMouseButtonDown(button))
                {
                    int elementId = FirstButtonId + button;
                    return new ControllerPollingInfo(ControllerType.Mouse, id, ControllerElementType.Button, elementId, elementNames[elementId], KeyCode.None);
                }
            }
            return new ControllerPollingInfo();
        }

        internal override bool IsElementPressed(ActionElementMap elementMap, bool previousFrame)
        {
            int button = elementMap.elementIdentifierId - FirstButtonId;
            if (button < 0 || button >= elementNames.Length - FirstButtonId)
            {
                return false;
            }
            return previousFrame ? (Input.GetMouseButton(button) && !Input.GetMouseButtonDown(button)) || Input.GetMouseButtonUp(button) : Input.GetMouseButton(button);
        }

        internal override string GetElementName(int elementIdentifierId)
        {
            return elementIdentifierId >= 0 && elementIdentifierId < elementNames.Length ? elementNames[elementIdentifierId] : string.Empty;
        }

        internal override bool IsAnyElementActive()
        {
            for (int button = 0; button < elementNames.Length - FirstButtonId; button++)
            {
                if (Input.GetMouseButton(button))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public sealed class Joystick : Controller
    {
        public Guid hardwareTypeGuid { get; }

        internal Joystick(int id, string hardwareIdentifier, Guid hardwareTypeGuid) : base(id, ControllerType.Joystick, hardwareIdentifier)
        {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

        internal override bool IsElementPressed(ActionElementMap elementMap, bool previousFrame)
        {
            return false;
        }

        internal override string GetElementName(int elementIdentifierId)
        {
            return "Button " + elementIdentifierId;
        }

        internal override bool IsAnyElementActive()
        {
            return false;
        }
    }
}
