// Stand-in for Unity's UnityEngine.Camera (an orthographic camera at its transform's position; no rendering).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        private Rect PixelRect
        {
            get
            {
                float xMin = Mathf.Clamp01(rect.xMin) * Screen.width;
                float yMin = Mathf.Clamp01(rect.yMin) * Screen.height;
                float xMax = Mathf.Clamp01(rect.xMax) * Screen.width;
                float yMax = Mathf.Clamp01(rect.yMax) * Screen.height;
                return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
            }
        }

        public float aspect
        {
            get
            {
                Rect pixels = PixelRect;
                return pixels.height > 0f ? pixels.width / pixels.height : 1f;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                centre.x + (position.x - 0.5f) * 2f * halfWidth,
                centre.y + (position.y - 0.5f) * 2f * halfHeight,
                centre.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                (position.x - centre.x) / (2f * halfWidth) + 0.5f,
                (position.y - centre.y) / (2f * halfHeight) + 0.5f,
                position.z - centre.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pixels = PixelRect;
            Vector3 viewport = new Vector3(
                (position.x - pixels.x) / pixels.width,
                (position.y - pixels.y) / pixels.height,
                position.z);
            return ViewportToWorldPoint(viewport);
        }
    }
}
