// Stand-in for Unity's UnityEngine.PhysicsMaterial2D (bounciness and friction a collider carries).
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction = 0.4f;

        public PhysicsMaterial2D()
        {
        }

        public PhysicsMaterial2D(string name)
        {
            this.name = name;
        }
    }
}
