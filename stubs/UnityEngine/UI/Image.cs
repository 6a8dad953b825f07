// Stand-in for Unity's UnityEngine.UI.Image (keeps its sprite, colour and fill; no drawing).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float fillAmountValue = 1f;

        public Sprite sprite;

        public Image()
        {
        }

        public float fillAmount
        {
            get { return fillAmountValue; }
            set { fillAmountValue = Mathf.Clamp01(value); }
        }
    }
}
