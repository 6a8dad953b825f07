using System;
using UnityEngine;

/// <summary>
/// Boilerplate stuff for spells that involve tethering.
/// 
/// Also handles general catenary curve math.
/// </summary>
public static class TetherUtil
{
    /// <summary>
    /// Sizes both the shared point buffer and every rope's positionCount. GetCatenaryPoints writes
    /// exactly this many points.
    /// </summary>
    public const int segmentCount = 50;

    /// <summary>
    /// Every UpdateTether call reuses this buffer, so no array is allocated each frame. Its
    /// contents are only valid until the next call.
    /// </summary>
    private static Vector3[] segmentPoints = new Vector3[segmentCount];

    /// <summary>
    /// Holds everything InitializeTether adds, so that RemoveTether can undo it.
    /// </summary>
    public class TetherInfo
    {
        public Rigidbody2D rigidBody;

        public DistanceJoint2D distanceJoint;

        public CircleCollider2D collider;

        public BounceBehavior bounceBehavior;

        public GameObject rope;

        public LineRenderer lineRenderer;

        // If the object you should swing from isn't tethered to another Rigidbody,
        // set this to a tiny Rigidbody with gravityScale = 0
        public Rigidbody2D targetRigidBody;
    }

    /// <summary>
    /// Add a Rigidbody + circle collider to the specified object, set up to be
    /// pushed by a DistanceJoint2D. Creates a rope game object with
    /// a line renderer component. Adds a rigidbody, DistanceJoint2D, collider, and bouncebehavior to the specified targetobject.
    /// </summary>
    /// <param name="ropeColor">Color of the rope. Use Color.white for default</param>
    /// <param name="tetheredObject">Object to be tethered</param>
    /// <param name="rigidBodyAnchorPoint">"Origin" point on the rigidbody; where the rope is connect</param>
    /// <param name="targetObject">Object to tether to</param>
    /// <param name="tetherPoint">Origin point for non-rigidbody'd objects; where the rope is connected</param>
    /// <param name="ropeLength">Max length between rigidbody and tether object</param>
    /// <param name="colliderRadius">Radius of collider circle for tethered object</param>
    /// <param name="bounceAudioSource">Audio source played by the bounce behavior</param>
    public static void InitializeTether(Color ropeColor, GameObject tetheredObject, Vector2 rigidBodyAnchorPoint, GameObject targetObject, Vector2 tetherPoint,
        float ropeLength, float colliderRadius, AudioSource bounceAudioSource, out TetherInfo tetherInfo, bool underwater=false)
    {
        // Tethered Object (Rigidbody)
        Rigidbody2D rigidBody = tetheredObject.AddComponent<Rigidbody2D>();
        rigidBody.drag = 0.3f;
        rigidBody.mass = 1;
        rigidBody.simulated = true;
        // Negative gravity makes the tethered object rise until the rope is taut.
        rigidBody.gravityScale = -0.5f;
        rigidBody.angularDrag = 7f;
        rigidBody.interpolation = RigidbodyInterpolation2D.Interpolate;
        rigidBody.freezeRotation = true;

        // Underwater, drag is heavier and the upward pull is doubled, from -0.5 to -1.
        if (underwater)
        {
            rigidBody.drag = 0.8f;
            rigidBody.angularDrag = 45f;
            rigidBody.gravityScale = -1f;
        }

        DistanceJoint2D distanceJoint = rigidBody.gameObject.AddComponent<DistanceJoint2D>();
        // The distance is fixed to ropeLength instead of the current gap. With maxDistanceOnly the
        // joint acts like a rope: the ends cannot separate beyond ropeLength but can come closer.
        distanceJoint.autoConfigureDistance = false;
        distanceJoint.maxDistanceOnly = true;
        distanceJoint.distance = ropeLength;
        distanceJoint.anchor = rigidBodyAnchorPoint;
        // tetherPoint is a world position while there is no target body. Once connectedBody is set
        // below, it is read relative to that body.
        distanceJoint.connectedAnchor = tetherPoint;

        CircleCollider2D collider = rigidBody.gameObject.AddComponent<CircleCollider2D>();
        collider.radius = colliderRadius;
        // Example: anchor y -0.5 and radius 0.25 give an offset of -0.25, so the bottom of the
        // circle sits at the anchor height.
        collider.offset = new Vector2(0, (rigidBodyAnchorPoint.y) + colliderRadius); // Push collider halfway up, to make intuitive as player's center
        collider.sharedMaterial = Singleton<GameMaster>.Instance.spriteManager.materials.bouncy;

        BounceBehavior bounceBehavior = rigidBody.gameObject.AddComponent<BounceBehavior>();
        bounceBehavior.gm = Singleton<GameMaster>.Instance;
        bounceBehavior.audioSource = bounceAudioSource;

        Rigidbody2D targetRigidBody = null;
        if (targetObject != null)
        {
            // Target (Rigidbody)
            targetRigidBody = targetObject.AddComponent<Rigidbody2D>();
            // Kinematic, so forces from the joint do not move the target; it only provides the
            // anchor.
            targetRigidBody.bodyType = RigidbodyType2D.Kinematic;
            distanceJoint.connectedBody = targetRigidBody;
        }

        // Rope
        GameObject rope = new GameObject("rope");
        LineRenderer lineRenderer = rope.AddComponent<LineRenderer>();
        lineRenderer.material = Singleton<GameMaster>.Instance.spriteManager.materials.particleAlphaPremultiply;
        lineRenderer.startColor = ropeColor;
        lineRenderer.endColor = ropeColor;
        lineRenderer.startWidth = 0.015f;
        lineRenderer.endWidth = 0.015f;
        lineRenderer.sortingLayerName = "Spells Behind";
        lineRenderer.positionCount = segmentCount;

        // Pack results
        tetherInfo = new TetherInfo();
        tetherInfo.rigidBody = rigidBody;
        tetherInfo.rope = rope;
        tetherInfo.collider = collider;
        tetherInfo.bounceBehavior = bounceBehavior;
        tetherInfo.lineRenderer = lineRenderer;
        tetherInfo.distanceJoint = distanceJoint;

        // Stays null when there is no target, so RemoveTether knows there is no added body to
        // destroy.
        if (targetObject != null)
        {
            tetherInfo.targetRigidBody = targetRigidBody;
        }
    }

    /// <summary>
    /// Update the graphic for the tether. Call in LateUpdate.
    /// </summary>
    public static void UpdateTether(TetherInfo tetherInfo)
    {
        Vector2 origin = tetherInfo.distanceJoint.connectedAnchor;
        Rigidbody2D targetBody = tetherInfo.distanceJoint.connectedBody;

        if (targetBody != null)
        {
            origin = targetBody.GetRelativePoint(tetherInfo.distanceJoint.connectedAnchor);
            origin = (Vector2)targetBody.transform.position + tetherInfo.distanceJoint.connectedAnchor;
        }

        Vector2 originRigidBody = tetherInfo.rigidBody.GetRelativePoint(tetherInfo.distanceJoint.anchor);
        originRigidBody = (Vector2)tetherInfo.rigidBody.transform.position + tetherInfo.distanceJoint.anchor;
        // Draws the rope 0.2 shorter than the joint limit. For example, with ropeLength 2 the rope
        // curves only while the ends are less than 1.8 apart, and is drawn straight beyond that.
        GetCatenaryPoints(originRigidBody, origin, tetherInfo.distanceJoint.distance - 0.2f, segmentCount, segmentPoints);

        tetherInfo.lineRenderer.SetPositions(segmentPoints);
    }

    /// <summary>
    /// Removes only what InitializeTether added; the tethered and target objects themselves remain.
    /// Destroy takes effect at the end of the frame.
    /// </summary>
    public static void RemoveTether(TetherInfo tetherInfo)
    {
        MonoBehaviour.Destroy(tetherInfo.rope);
        MonoBehaviour.Destroy(tetherInfo.bounceBehavior);
        MonoBehaviour.Destroy(tetherInfo.collider);
        MonoBehaviour.Destroy(tetherInfo.distanceJoint);
        MonoBehaviour.Destroy(tetherInfo.rigidBody);

        if (tetherInfo.targetRigidBody != null)
        {
            MonoBehaviour.Destroy(tetherInfo.targetRigidBody);
        }
    }

    /// <summary>
    /// Calculates segmentCount evenly spaced catenary points between a and b, where the distance between a and b is length.
    /// https://en.wikipedia.org/wiki/Catenary
    /// </summary>
    /// <param name="a">Endpoint 1</param>
    /// <param name="b">Endpoint 2</param>
    /// <param name="length">Target length between a and b, must be greater than or equal to distance between a and b</param>
    /// <param name="segmentCount">the number of points to split the area between a and b into</param>
    /// <param name="points">Receives the calculated points</param>
    public static void GetCatenaryPoints(Vector2 a, Vector2 b, double length, int segmentCount, Vector3[] points)
    {
        int maxIterations = 100;
        double epsilon = 1e-10;
        double epsilon2 = 1e-8;
        double stepScale = 0.5;
        double minimizationMinStep = 1e-9;
        double xThresh = 0.001;
        double catenaryParam = 1.0;

        // Swap so that a is the left end and the x steps are positive. Output always runs left to
        // right, whatever the argument order.
        if (a.x > b.x)
        {
            Vector2 temp = b;
            b = a;
            a = temp;
        }

        double xDiff = b.x - a.x;
        double yDiff = b.y - a.y;


        // A near-vertical span would make the catenary solve work with an almost-zero width, so a
        // vertical line at the mean x is drawn instead.
        if (Math.Abs(xDiff) < xThresh)
        {
            // x coords are nearly identical
            // This means there is no difference in x values, so we're completely vertical--

            float xPos = (a.x + b.x) / 2.0f;
            // Points start at a and stop one step short of b. With 50 segments, the last point is
            // 49/50 of the way.
            float step = (float) (yDiff / segmentCount);
            for (int i = 0; i < segmentCount; i += 1)
            {
                points[i].x = xPos;
                points[i].y = a.y + i * step;
            }
        }

        else if (length <= Math.Sqrt(xDiff * xDiff + yDiff * yDiff))
        {
            // Just straight line--
            float xStep = (float)(xDiff / segmentCount);
            // The rope is taut or stretched, so it is drawn as a straight line, which also ends
            // one step short of b.
            float yStep = (float)(yDiff / segmentCount);

            for (int i = 0; i < segmentCount; i += 1)
            {
                points[i].x = a.x + i * xStep;
                points[i].y = a.y + i * yStep;
            }
        }

        else
        {
            // Catenary curve--
            double cParam;
            // For a catenary spanning width xDiff, length² − yDiff² = (2·sinh(c·xDiff/2)/c)².
            // pCalc is the square root of the left side, and the Newton loop solves for c.
            double pCalc = Math.Sqrt(length * length - yDiff * yDiff);
            double halfXDiff = xDiff * 0.5;

            // Newton iteration with step halving
            for (int i = 1; i <= maxIterations; i += 1)
            {
                double function = 2.0 * Math.Sinh(catenaryParam * halfXDiff) / catenaryParam - pCalc;
                double derivative = 2 * (Math.Cosh(catenaryParam * halfXDiff) * (halfXDiff / catenaryParam) - Math.Sinh(catenaryParam * halfXDiff) / (catenaryParam * catenaryParam));
                // Stop once the residual is tiny or the slope is too flat to give a usable step.
                if (Math.Abs(function) < epsilon2 || Math.Abs(derivative) < epsilon)
                {
                    break;
                }

                double paramDelta = -function / derivative;
                double scale = 1;
                cParam = catenaryParam + scale * paramDelta;
                double funcParam = 2.0 * Math.Sinh(cParam * halfXDiff) / cParam - pCalc;

                // Halve the step while it would make c negative or increase the residual. After
                // about 30 halvings the scale drops below 1e-9, and the last candidate is kept as
                // it is.
                while (cParam < 0.0 || Math.Abs(funcParam) > Math.Abs(function))
                {
                    scale *= stepScale;

                    if (scale < minimizationMinStep)
                    {
                        break;
                    }

                    cParam = catenaryParam + scale * paramDelta;
                    funcParam = 2.0 * Math.Sinh(cParam * halfXDiff) / cParam - pCalc;
                }

                catenaryParam = cParam;
            }

            // The log needs length > |yDiff|, which holds here because length exceeds the chord.
            double xCenter = 0.5 * (Math.Log((length + yDiff) / (length - yDiff)) / catenaryParam - xDiff);
            double yCenter = a.x - xCenter;

            // At x = a.x the cosh argument is xCenter·c, so this offset makes the curve pass
            // through a.
            double zCenter = a.y - Math.Cosh(xCenter * catenaryParam) / catenaryParam;

            float xStep = (float) (xDiff / segmentCount);
            for (int i = 0; i < segmentCount; i += 1)
            {
                points[i].x = a.x + i * xStep;
                // cosh is smallest where x equals yCenter, so the rope's lowest point lies at x =
                // yCenter.
                points[i].y = (float) (Math.Cosh((points[i].x - yCenter) * catenaryParam) / catenaryParam + zCenter);
            }

            // Ensure that we hit the target distance at least
            points[segmentCount - 1].x = b.x;
            points[segmentCount - 1].y = b.y;
        }
    }
}
