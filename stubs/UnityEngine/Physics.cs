// Stand-in for Unity's physics: rigidbodies that rest on the tops of static box colliders (the
// scene's ground) and fall where there is none, wheel colliders that touch that ground and hold
// against sliding sideways, and box colliders tested for overlap as world boxes (trigger and
// collision messages, no collision response).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        /// <summary>
        /// centerOfMass, freezeRotation, interpolation and solverIterationCount are stored, but
        /// nothing in this stub reads them, and bodies never turn under physics; in Unity they
        /// change the simulation.
        /// </summary>
        public Vector3 velocity, centerOfMass;
        public float mass = 1, drag;
        public bool isKinematic, useGravity = true, freezeRotation;
        public RigidbodyInterpolation interpolation;
        public int solverIterationCount = 6;
        Vector3 mAccel, mDeltaV;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: mAccel += force / mass; break;
                case ForceMode.Acceleration: mAccel += force; break;
                case ForceMode.Impulse: mDeltaV += force / mass; break;
                default: mDeltaV += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

        /// <summary>
        /// The rotation is set at once; Unity's MoveRotation applies it during the next physics
        /// step.
        /// </summary>
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                // Grounded wheels take away the sideways slide the body carries into the step;
                // this step's forces and pushes still move it.
                Vector3 v = velocity;
                foreach (WheelCollider wheel in GetComponentsInChildren<WheelCollider>())
                    if (wheel.isGrounded)
                    {
                        Vector3 side = wheel.transform.right;
                        v -= Mathf.Clamp01(wheel.sidewaysFriction.stiffness) * Vector3.Dot(v, side) * side;
                    }
                v += mAccel * dt + mDeltaV;
                if (useGravity) v += Physics.gravity * dt;
                v *= Mathf.Clamp01(1 - drag * dt);
                Vector3 p = transform.position + v * dt;
                float top;
                if (Physics.Ground(new Vector3(p.x, transform.position.y, p.z), out top) && p.y < top) { p.y = top; if (v.y < 0) v.y = 0; }
                velocity = v;
                transform.position = p;
            }
            mAccel = mDeltaV = Vector3.zero;
        }
    }

    public class ConfigurableJoint : Component { }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial material;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2; } }

        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            min = Vector3.one * float.MaxValue;
            max = -min;
            for (int i = 0; i < 8; ++i)
            {
                Vector3 corner = center + Vector3.Scale(0.5f * size, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 p = transform.TransformPoint(corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
    }

    public struct JointSpring { public float spring, damper; }

    public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }

    public struct WheelHit { public Vector3 normal, forwardDir; }

    public class WheelCollider : Collider
    {
        public float radius = 0.5f, suspensionDistance = 0.3f;
        public JointSpring suspensionSpring;
        public WheelFrictionCurve forwardFriction, sidewaysFriction;

        public bool isGrounded
        {
            get
            {
                float top;
                return Physics.Ground(transform.position, out top) && transform.position.y - radius <= top + suspensionDistance + 0.001f;
            }
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            if (!isGrounded) return false;
            Vector3 forward = transform.forward;
            forward.y = 0;
            // The normal is always straight up here, whereas Unity reports the normal of the
            // surface the wheel touches.
            hit.normal = Vector3.up;
            hit.forwardDir = forward.normalized;
            return true;
        }
    }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; private set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // A pair of colliders, the same in either order.
        struct Pair : System.IEquatable<Pair>
        {
            public Collider a, b;
            public Rigidbody bodyA, bodyB;
            public bool trigger;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; bodyA = bodyB = null; trigger = false; }
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }

        static HashSet<Pair> sIgnored = new HashSet<Pair>();
        static HashSet<Pair> sOverlaps = new HashSet<Pair>();
        internal static List<(Vector3 min, Vector3 max)> sGround;

        // The highest top of the static, non-trigger box colliders under a point that is not more
        // than a step above it: the scene's ground there. The boxes are gathered once a frame, before
        // its fixed steps (Engine.Frame forgets the last frame's).
        internal static bool Ground(Vector3 point, out float top)
        {
            if (sGround == null)
            {
                sGround = new List<(Vector3, Vector3)>();
                foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider)))
                    if (box.enabled && !box.isTrigger && box.attachedRigidbody == null)
                    {
                        Vector3 min, max;
                        box.WorldBox(out min, out max);
                        sGround.Add((min, max));
                    }
            }
            top = float.MinValue;
            foreach (var (min, max) in sGround)
                if (point.x >= min.x && point.x <= max.x && point.z >= min.z && point.z <= max.z && max.y <= point.y + 0.5f)
                    top = Mathf.Max(top, max.y);
            return top > float.MinValue;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            sIgnored.Add(new Pair(collider1, collider2));
        }

        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)))
                body.Integrate(Time.fixedDeltaTime);

            var boxes = new List<BoxCollider>();
            foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider)))
                if (box.enabled) boxes.Add(box);
            int n = boxes.Count;
            var min = new Vector3[n];
            var max = new Vector3[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; ++i)
            {
                boxes[i].WorldBox(out min[i], out max[i]);
                bodies[i] = boxes[i].attachedRigidbody;
            }

            var overlaps = new HashSet<Pair>();
            for (int i = 0; i < n; ++i)
                for (int j = i + 1; j < n; ++j)
                {
                    if (min[i].x > max[j].x || min[j].x > max[i].x || min[i].y > max[j].y || min[j].y > max[i].y || min[i].z > max[j].z || min[j].z > max[i].z) continue;
                    var p = new Pair(boxes[i], boxes[j]) { bodyA = bodies[i], bodyB = bodies[j], trigger = boxes[i].isTrigger || boxes[j].isTrigger };
                    if (p.bodyA == null && p.bodyB == null || p.bodyA == p.bodyB || p.a.gameObject == p.b.gameObject || sIgnored.Contains(p)) continue;
                    overlaps.Add(p);
                    if (sOverlaps.Contains(p)) continue;
                    // Only enter messages and OnTriggerExit exist here, with no OnTriggerStay,
                    // OnCollisionStay or OnCollisionExit, all of which Unity sends.
                    if (p.trigger) SendPair(p, "OnTriggerEnter", p.b, p.a);
                    else SendPair(p, "OnCollisionEnter", new Collision(p.b), new Collision(p.a));
                }

            // Pairs that end with both colliders still enabled on active objects get their exit.
            var live = new HashSet<BoxCollider>(boxes);
            foreach (Pair p in sOverlaps)
                if (p.trigger && !overlaps.Contains(p) && live.Contains((BoxCollider)p.a) && live.Contains((BoxCollider)p.b))
                    SendPair(p, "OnTriggerExit", p.b, p.a);
            sOverlaps = overlaps;
            sIgnored.RemoveWhere(p => p.a == null || p.b == null);
        }

        static void SendPair(Pair p, string message, object toA, object toB)
        {
            Send(p.a, p.bodyA, message, toA);
            Send(p.b, p.bodyB, message, toB);
        }

        static void Send(Collider self, Rigidbody body, string message, object arg)
        {
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != self.gameObject)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
