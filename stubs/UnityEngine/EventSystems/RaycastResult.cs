// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult (a UI element found under the pointer).
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
    }
}
