// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (an event raised through an event system).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }
}
