// Stand-in for Unity's UnityEngine.DistanceJoint2D (keeps two anchor points at most, or exactly, a distance apart).
using System.Collections.Generic;

namespace UnityEngine
{
    public class DistanceJoint2D : Behaviour
    {
        internal static readonly List<DistanceJoint2D> allJoints = new List<DistanceJoint2D>();

        public Rigidbody2D connectedBody;
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public float distance = 1f;
        public bool autoConfigureDistance = true;
        public bool maxDistanceOnly;

        public DistanceJoint2D()
        {
            allJoints.Add(this);
        }

        protected internal override void OnCloned(Component original)
        {
            base.OnCloned(original);
            allJoints.Add(this);
        }
    }
}
