// Stand-in for Rewired's PlayerSaveData, ControllerMapSaveData and JoystickMapSaveData (what a player's settings save).
using System;
using System.Collections.Generic;

namespace Rewired
{
    public class PlayerSaveData
    {
        public InputBehavior[] inputBehaviors { get; }
        public IEnumerable<ControllerMapSaveData> AllControllerMapSaveData { get; }

        internal PlayerSaveData(InputBehavior[] inputBehaviors, IList<ControllerMapSaveData> mapSaveData)
        {
            this.inputBehaviors = inputBehaviors;
            AllControllerMapSaveData = mapSaveData;
        }
    }

    public class ControllerMapSaveData
    {
        public ControllerMap map { get; }
        public int categoryId { get; }
        public int layoutId { get; }
        public string controllerHardwareIdentifier { get; }
        public Type mapType { get; }

        internal ControllerMapSaveData(ControllerMap map)
        {
            this.map = map;
            categoryId = map.categoryId;
            layoutId = map.layoutId;
            controllerHardwareIdentifier = map.controller.hardwareIdentifier;
            mapType = map.GetType();
        }
    }

    public class JoystickMapSaveData : ControllerMapSaveData
    {
        public Guid joystickHardwareTypeGuid { get; }

        internal JoystickMapSaveData(ControllerMap map) : base(map)
        {
            joystickHardwareTypeGuid = ((Joystick)map.controller).hardwareTypeGuid;
        }
    }
}
