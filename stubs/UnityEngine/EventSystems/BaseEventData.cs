// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (an event raised through an event system).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
