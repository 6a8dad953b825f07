// Stand-in for Unity's UnityEngine.Collider2D (shape settings kept for a physics step that solves no collisions).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Collider2D()
        {
        }
    }
}
