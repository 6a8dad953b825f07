// Stand-in for Unity's UnityEngine.Rigidbody2D and its body-type and interpolation enums (moved by Physics2D.Simulate; no collisions).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum RigidbodyInterpolation2D
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> allBodies = new List<Rigidbody2D>();

        private RigidbodyType2D bodyTypeValue = RigidbodyType2D.Dynamic;
        private float massValue = 1f;
        internal Vector2 accumulatedForce;

        public Vector2 velocity;
        public float gravityScale = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool simulated = true;
        public bool freezeRotation;
        public RigidbodyInterpolation2D interpolation;

        public Rigidbody2D()
        {
            allBodies.Add(this);
        }

        public RigidbodyType2D bodyType
        {
            get { return bodyTypeValue; }
            set
            {
                bodyTypeValue = value;
                if (value == RigidbodyType2D.Static)
                {
                    velocity = Vector2.zero;
                }
            }
        }

        public float mass
        {
            get { return massValue; }
            set { massValue = Mathf.Max(value, 0.0001f); }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 force)
        {
            if (bodyTypeValue == RigidbodyType2D.Dynamic)
            {
                accumulatedForce += force;
            }
        }

        public Vector2 GetRelativePoint(Vector2 relativePoint)
        {
            return (Vector2)(transform.position + transform.rotation * (Vector3)relativePoint);
        }

        internal bool IsSimulated
        {
            get { return simulated && gameObject.activeInHierarchy; }
        }

        internal float InverseMass
        {
            get { return bodyTypeValue == RigidbodyType2D.Dynamic ? 1f / massValue : 0f; }
        }

        protected internal override void OnCloned(Component original)
        {
            base.OnCloned(original);
            allBodies.Add(this);
        }
    }
}
