// Stand-in for Unity's UnityEngine.Canvas (the root a UI hangs from; no drawing).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Canvas()
        {
        }
    }
}
