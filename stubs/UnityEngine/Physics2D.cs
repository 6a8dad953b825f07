// Stand-in for Unity's UnityEngine.Physics2D (gravity and a step that moves bodies and holds distance joints; no collisions).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        public static bool Simulate(float step)
        {
            if (step <= 0f)
            {
                return false;
            }
            Rigidbody2D.allBodies.RemoveAll(b => b == null);
            DistanceJoint2D.allJoints.RemoveAll(j => j == null);
            List<Rigidbody2D> bodies = new List<Rigidbody2D>(Rigidbody2D.allBodies);
            foreach (Rigidbody2D body in bodies)
            {
                if (!body.IsSimulated || body.bodyType == RigidbodyType2D.Static)
                {
                    continue;
                }
                if (body.bodyType == RigidbodyType2D.Dynamic)
                {
                    body.velocity += (gravity * body.gravityScale + body.accumulatedForce / body.mass) * step;
                    body.velocity *= 1f / (1f + step * body.drag);
                }
                body.accumulatedForce = Vector2.zero;
                if (body.velocity != Vector2.zero)
                {
                    body.position += body.velocity * step;
                }
            }
            foreach (DistanceJoint2D joint in new List<DistanceJoint2D>(DistanceJoint2D.allJoints))
            {
                SolveDistanceJoint(joint);
            }
            return true;
        }

        private static void SolveDistanceJoint(DistanceJoint2D joint)
        {
            if (!joint.isActiveAndEnabled)
            {
                return;
            }
            Rigidbody2D body = joint.GetComponent<Rigidbody2D>();
            if (body == null || !body.IsSimulated)
            {
                return;
            }
            Rigidbody2D other = joint.connectedBody;
            if (other != null && !other.IsSimulated)
            {
                other = null;
            }
            Vector2 pointA = body.GetRelativePoint(joint.anchor);
            Vector2 pointB = other != null ? other.GetRelativePoint(joint.connectedAnchor) : joint.connectedAnchor;
            Vector2 delta = pointA - pointB;
            float length = delta.magnitude;
            if (joint.autoConfigureDistance)
            {
                joint.distance = length;
                joint.autoConfigureDistance = false;
            }
            float stretch = length - joint.distance;
            if (length <= 0f || (joint.maxDistanceOnly && stretch <= 0f))
            {
                return;
            }
            float inverseMassA = body.InverseMass;
            float inverseMassB = other != null ? other.InverseMass : 0f;
            float inverseMassSum = inverseMassA + inverseMassB;
            if (inverseMassSum <= 0f)
            {
                return;
            }
            Vector2 normal = delta / length;
            body.position -= normal * (stretch * inverseMassA / inverseMassSum);
            if (other != null)
            {
                other.position += normal * (stretch * inverseMassB / inverseMassSum);
            }
            Vector2 otherVelocity = other != null ? other.velocity : Vector2.zero;
            float separatingSpeed = Vector2.Dot(body.velocity - otherVelocity, normal);
            if (joint.maxDistanceOnly ? separatingSpeed > 0f : separatingSpeed != 0f)
            {
                body.velocity -= normal * (separatingSpeed * inverseMassA / inverseMassSum);
                if (other != null)
                {
                    other.velocity += normal * (separatingSpeed * inverseMassB / inverseMassSum);
                }
            }
        }
    }
}
