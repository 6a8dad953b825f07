// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData (which mouse button, and where, a pointer event is).
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public Vector2 position;
        public InputButton button;

        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
        }
    }
}
