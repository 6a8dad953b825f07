// Stand-in for Rewired's ElementAssignment (what to bind to an action when creating or replacing an element map).
using UnityEngine;

namespace Rewired
{
    public struct ElementAssignment
    {
        public int elementMapId;
        public ControllerElementType type;
        public int elementIdentifierId;
        public AxisRange axisRange;
        public KeyCode keyboardKey;
        public int actionId;
        public Pole axisContribution;
        public bool invert;

        public ElementAssignment(ControllerElementType type, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey, int actionId, Pole axisContribution, bool invert)
        {
            elementMapId = -1;
            this.type = type;
            this.elementIdentifierId = elementIdentifierId;
            this.axisRange = axisRange;
            this.keyboardKey = keyboardKey;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.invert = invert;
        }
    }
}
