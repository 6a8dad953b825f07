// Stand-in for Rewired's ControllerMap, KeyboardMap, MouseMap and JoystickMap (bindings of one controller, saved and loaded as XML).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace Rewired
{
    public abstract class ControllerMap
    {
        private readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        public int categoryId { get; }
        public int layoutId { get; }
        public bool enabled { get; set; } = true;
        public Controller controller { get; }

        public ControllerType controllerType
        {
            get { return controller.type; }
        }

        public int controllerId
        {
            get { return controller.id; }
        }

        internal IList<ActionElementMap> AllMaps
        {
            get { return elementMaps; }
        }

        protected ControllerMap(Controller controller, int categoryId, int layoutId)
        {
            this.controller = controller;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }

        internal static ControllerMap Create(Controller controller, int categoryId, int layoutId)
        {
            switch (controller.type)
            {
                case ControllerType.Keyboard:
                    return new KeyboardMap(controller, categoryId, layoutId);
                case ControllerType.Mouse:
                    return new MouseMap(controller, categoryId, layoutId);
                case ControllerType.Joystick:
                    return new JoystickMap(controller, categoryId, layoutId);
                default:
                    throw new ArgumentException("No map type for controller type " + controller.type);
            }
        }

        public bool ReplaceOrCreateElementMap(ElementAssignment assignment)
        {
            if (ReInput.mapping.GetAction(assignment.actionId) == null)
            {
                return false;
            }
            foreach (ActionElementMap elementMap in elementMaps)
            {
                if (elementMap.id == assignment.elementMapId)
                {
                    elementMap.Assign(assignment);
                    return true;
                }
            }
            ActionElementMap created = new ActionElementMap(assignment);
            created.controllerMap = this;
            elementMaps.Add(created);
            return true;
        }

        public bool DeleteElementMap(int elementMapId)
        {
            for (int i = 0; i < elementMaps.Count; i++)
            {
                if (elementMaps[i].id == elementMapId)
                {
                    elementMaps[i].controllerMap = null;
                    elementMaps.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public string ToXmlString()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(GetType().Name);
            root.SetAttribute("categoryId", categoryId.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("layoutId", layoutId.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("enabled", enabled ? "true" : "false");
            foreach (ActionElementMap elementMap in elementMaps)
            {
                XmlElement element = doc.CreateElement("ActionElementMap");
                element.SetAttribute("actionId", elementMap.actionId.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("elementType", elementMap.elementType.ToString());
                element.SetAttribute("elementIdentifierId", elementMap.elementIdentifierId.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("axisRange", elementMap.axisRange.ToString());
                element.SetAttribute("axisContribution", elementMap.axisContribution.ToString());
                element.SetAttribute("invert", elementMap.invert ? "true" : "false");
                if (elementMap.keyCode != KeyCode.None)
                {
                    element.SetAttribute("keyboardKeyCode", elementMap.keyCode.ToString());
                }
                root.AppendChild(element);
            }
            doc.AppendChild(root);
            return doc.OuterXml;
        }

        internal static ControllerMap FromXmlString(Controller controller, string xmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlString);
            XmlElement root = doc.DocumentElement;
            ControllerMap map = Create(controller, ParseInt(root, "categoryId"), ParseInt(root, "layoutId"));
            if (root.Name != map.GetType().Name)
            {
                return null;
            }
            map.enabled = root.GetAttribute("enabled") != "false";
            foreach (XmlElement element in root.GetElementsByTagName("ActionElementMap"))
            {
                KeyCode key = KeyCode.None;
                if (element.HasAttribute("keyboardKeyCode"))
                {
                    key = (KeyCode)Enum.Parse(typeof(KeyCode), element.GetAttribute("keyboardKeyCode"));
                }
                ElementAssignment assignment = new ElementAssignment(
                    (ControllerElementType)Enum.Parse(typeof(ControllerElementType), element.GetAttribute("elementType")),
                    ParseInt(element, "elementIdentifierId"),
                    (AxisRange)Enum.Parse(typeof(AxisRange), element.GetAttribute("axisRange")),
                    key,
                    ParseInt(element, "actionId"),
                    (Pole)Enum.Parse(typeof(Pole), element.GetAttribute("axisContribution")),
                    element.GetAttribute("invert") == "true");
                map.ReplaceOrCreateElementMap(assignment);
            }
            return map;
        }

        private static int ParseInt(XmlElement element, string attribute)
        {
            return int.Parse(element.GetAttribute(attribute), CultureInfo.InvariantCulture);
        }
    }

    public sealed class KeyboardMap : ControllerMap
    {
        internal KeyboardMap(Controller controller, int categoryId, int layoutId) : base(controller, categoryId, layoutId)
        {
        }
    }

    public sealed class MouseMap : ControllerMap
    {
        internal MouseMap(Controller controller, int categoryId, int layoutId) : base(controller, categoryId, layoutId)
        {
        }
    }

    public sealed class JoystickMap : ControllerMap
    {
        internal JoystickMap(Controller controller, int categoryId, int layoutId) : base(controller, categoryId, layoutId)
        {
        }
    }
}
