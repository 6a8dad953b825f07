// Stand-in for Unity's UnityEngine.UI.MaskableGraphic (a Graphic a mask may clip).
namespace UnityEngine.UI
{
    public class MaskableGraphic : Graphic
    {
        public MaskableGraphic()
        {
        }
    }
}
