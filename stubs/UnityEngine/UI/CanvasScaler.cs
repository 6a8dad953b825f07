// Stand-in for Unity's UnityEngine.UI.CanvasScaler (keeps whether the canvas scales with screen width or height).
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;

        public CanvasScaler()
        {
        }
    }
}
