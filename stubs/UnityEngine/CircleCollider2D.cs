// Stand-in for Unity's UnityEngine.CircleCollider2D (a circle shape's radius and offset).
namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public CircleCollider2D()
        {
        }
    }
}
