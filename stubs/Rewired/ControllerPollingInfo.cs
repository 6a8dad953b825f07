// Stand-in for Rewired's ControllerPollingInfo (the result of polling a controller for the first element down).
using UnityEngine;

namespace Rewired
{
    public struct ControllerPollingInfo
    {
        public bool success { get; }
        public ControllerType controllerType { get; }
        public int controllerId { get; }
        public ControllerElementType elementType { get; }
        public int elementIdentifierId { get; }
        public string elementIdentifierName { get; }
        public KeyCode keyboardKey { get; }

        internal ControllerPollingInfo(ControllerType controllerType, int controllerId, ControllerElementType elementType, int elementIdentifierId, string elementIdentifierName, KeyCode keyboardKey)
        {
            success = true;
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.elementType = elementType;
            this.elementIdentifierId = elementIdentifierId;
            this.elementIdentifierName = elementIdentifierName;
            this.keyboardKey = keyboardKey;
        }
    }
}
