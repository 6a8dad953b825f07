// Stand-in for Unity's UnityEngine.Camera (an orthographic camera at its transform's position; no rendering).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> allCameras = new List<Camera>();

        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public Camera()
        {
            allCameras.Add(this);
        }

        public static Camera main
        {
            get
            {
                allCameras.RemoveAll(c => c == null);
                foreach (Camera camera in allCameras)
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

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

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect pixels = PixelRect;
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(
                pixels.x + viewport.x * pixels.width,
                pixels.y + viewport.y * pixels.height,
                viewport.z);
        }

        protected internal override void OnCloned(Component original)
        {
            base.OnCloned(original);
            allCameras.Add(this);
        }
    }
}
