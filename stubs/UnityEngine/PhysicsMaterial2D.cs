// Stand-in for Unity's UnityEngine.PhysicsMaterial2D (a material a collider carries).
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
        }
    }
}
