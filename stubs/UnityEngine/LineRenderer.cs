// Stand-in for Unity's UnityEngine.LineRenderer (keeps its points, widths and colours; no drawing).
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[] { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float startWidth = 1f;
        public float endWidth = 1f;

        public LineRenderer()
        {
        }

        public int positionCount
        {
            set
            {
                Vector3[] resized = new Vector3[Mathf.Max(0, value)];
                System.Array.Copy(positions, resized, Mathf.Min(positions.Length, resized.Length));
                positions = resized;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public void SetPositions(Vector3[] newPositions)
        {
            System.Array.Copy(newPositions, positions, Mathf.Min(newPositions.Length, positions.Length));
        }

        protected internal override void OnCloned(Component original)
        {
            base.OnCloned(original);
            positions = (Vector3[])positions.Clone();
        }
    }
}
