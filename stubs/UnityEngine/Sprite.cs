// Stand-in for Unity's UnityEngine.Sprite (a named rectangle of a texture with a pivot and a pixels-per-unit scale).
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Texture2D textureValue;
        private Rect rectValue;
        private Vector2 pivotInPixels;
        private float pixelsPerUnitValue;

        public Sprite()
            : this(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(50f, 50f), 100f)
        {
        }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivotInPixels, float pixelsPerUnit)
        {
            textureValue = texture;
            rectValue = rect;
            this.pivotInPixels = pivotInPixels;
            pixelsPerUnitValue = pixelsPerUnit;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit);
        }

        public Texture2D texture
        {
            get { return textureValue; }
        }

        public Rect rect
        {
            get { return rectValue; }
        }

        public Rect textureRect
        {
            get { return rectValue; }
        }

        public Vector2 textureRectOffset
        {
            get { return Vector2.zero; }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rectValue.width / pixelsPerUnitValue, rectValue.height / pixelsPerUnitValue, 0.2f);
                Vector3 centre = new Vector3(
                    (rectValue.width * 0.5f - pivotInPixels.x) / pixelsPerUnitValue,
                    (rectValue.height * 0.5f - pivotInPixels.y) / pixelsPerUnitValue,
                    0f);
                return new Bounds(centre, size);
            }
        }
    }
}
