// Stand-in for Unity's UnityEngine.BoxCollider2D (a box shape's size and offset).
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public BoxCollider2D()
        {
        }
    }
}
