// Stand-in for Unity's UnityEngine.UI.Graphic (colour and raycast target of a UI element on a RectTransform; no drawing).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private static readonly List<Graphic> allGraphics = new List<Graphic>();

        public Color color = Color.white;
        public bool raycastTarget = true;

        public Graphic()
        {
            allGraphics.Add(this);
        }

        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                return rt != null ? rt : gameObject.AddComponent<RectTransform>();
            }
        }

        internal static List<Graphic> AllGraphics()
        {
            allGraphics.RemoveAll(g => g == null);
            return new List<Graphic>(allGraphics);
        }

        protected internal override void OnCloned(Component original)
        {
            base.OnCloned(original);
            allGraphics.Add(this);
        }
    }
}
