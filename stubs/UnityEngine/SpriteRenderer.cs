// Stand-in for Unity's UnityEngine.SpriteRenderer (keeps what is set and reports bounds; no drawing).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        private static Material defaultMaterial;

        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;

        public SpriteRenderer()
        {
            if (defaultMaterial == null)
            {
                defaultMaterial = new Material(Shader.Find("Sprites/Default"));
                defaultMaterial.name = "Sprites-Default";
            }
            sharedMaterial = defaultMaterial;
        }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Bounds local = sprite.bounds;
                Vector3 centre = local.center;
                if (flipX)
                {
                    centre.x = -centre.x;
                }
                if (flipY)
                {
                    centre.y = -centre.y;
                }
                Vector3 scale = transform.localScale;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    scale = Vector3.Scale(scale, t.localScale);
                }
                Vector3 position = transform.position;
                Quaternion rotation = transform.rotation;
                Vector3 extents = local.extents;
                Bounds world = new Bounds(position + rotation * Vector3.Scale(scale, centre), Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 offset = new Vector3(
                        (corner & 1) == 0 ? -extents.x : extents.x,
                        (corner & 2) == 0 ? -extents.y : extents.y,
                        (corner & 4) == 0 ? -extents.z : extents.z);
                    world.Encapsulate(position + rotation * Vector3.Scale(scale, centre + offset));
                }
                return world;
            }
        }
    }
}
