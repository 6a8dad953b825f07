// Stand-in for Rewired's ActionElementMap (one binding of a controller element to an action).
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        private static int nextId;

        public int id { get; }
        public int actionId { get; internal set; }
        public ControllerElementType elementType { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public bool invert { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }

        public string elementIdentifierName
        {
            get
            {
                Controller controller = controllerMap != null ? controllerMap.controller : null;
                return controller != null ? controller.GetElementName(elementIdentifierId) : string.Empty;
            }
        }

        internal ActionElementMap(ElementAssignment assignment)
        {
            id = ++nextId;
            Assign(assignment);
        }

        internal void Assign(ElementAssignment assignment)
        {
            actionId = assignment.actionId;
            elementType = assignment.type;
            elementIdentifierId = assignment.elementIdentifierId;
            axisRange = assignment.axisRange;
            axisContribution = assignment.axisContribution;
            invert = assignment.invert;
            keyCode = assignment.keyboardKey;
        }
    }
}
