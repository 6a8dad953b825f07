// Stand-in for Rewired's enums (controller types, poles, axis ranges, element and action types).
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }

    public enum Pole
    {
        Positive,
        Negative
    }

    public enum AxisRange
    {
        Full,
        Positive,
        Negative
    }

    public enum ControllerElementType
    {
        Axis,
        Button
    }
}
