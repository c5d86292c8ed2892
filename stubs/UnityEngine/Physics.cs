// Part of the stand-in for the Unity engine: plain box physics (raycasts, overlap, trigger/collision enter), bodies, joints, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1 }

    /// <summary>Layer names come from a fixed table of the ones the game uses, at Unity's indices.</summary>
    public struct LayerMask
    {
        /// <summary>
        /// Unity's built-in layers at indices 1, 2, 4 and 5 are null here. So NameToLayer gives -1
        /// for names such as Water or UI, which Unity maps to 4 and 5.
        /// </summary>
        static readonly string[] sNames = { "Default", null, null, null, null, null, null, null, "PlayerCollidable", "PlayerIgnoreCollision", "ObstacleIgnoreCollision" };

        public int value { get; }

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(sNames, layerName); }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        internal Collider hitCollider;

        public Collider collider { get { return hitCollider; } }
        public Rigidbody rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : hitCollider != null ? hitCollider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    /// <summary>What a receiver of OnCollisionEnter learns of the other collider.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        /// <summary>
        /// This gives the other collider's own object. Unity's Collision.gameObject gives the
        /// object of that collider's Rigidbody when it has one.
        /// </summary>
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    /// <summary>An axis-aligned box: its centre follows the transform, its size is scaled by lossyScale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                // Rotation moves the centre but does not turn the size, so a box rotated 90° about
                // y keeps its x and z extents. Unity's bounds enclose the rotated box.
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    /// <summary>A body keeps its fields; forces change its velocity at once; a non-kinematic body moves in the fixed step.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
            }
        }

        public void AddRelativeForce(float x, float y, float z) { AddForce(transform.TransformDirection(new Vector3(x, y, z)), ForceMode.Force); }
        /// <summary>
        /// The position is ignored, so no torque results. Unity also spins the body when the point
        /// is off its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }

        /// <summary>Pushes away from the explosion (lowered by upwardsModifier), weaker with distance, none past the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = (transform.position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(direction * explosionForce * falloff, ForceMode.Force);
        }
    }

    /// <summary>
    /// This is empty. Unity's ConstantForce adds its force to the body every physics step, while
    /// this one has no settings and moves nothing.
    /// </summary>
    public class ConstantForce : Behaviour { }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public struct JointMotor
    {
        public float targetVelocity;
    }

    /// <summary>Joints keep their settings; they are not simulated.</summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public bool autoConfigureConnectedAnchor = true;
        public float breakForce = Mathf.Infinity;
        public float breakTorque = Mathf.Infinity;
    }

    public class HingeJoint : Joint
    {
        public bool useSpring;
        public JointSpring spring;
        public bool useLimits;
        public JointLimits limits;
        public JointMotor motor;
    }

    public static class Physics
    {
        public const int AllLayers = ~0;
        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly bool[,] sIgnored = new bool[32, 32];
        static HashSet<long> sTouching = new HashSet<long>();
        static Dictionary<Collider, Vector3> sLastCenters = new Dictionary<Collider, Vector3>();

        /// <summary>
        /// There is no third argument, so a pair can be ignored but never restored. Unity's
        /// IgnoreLayerCollision(layer1, layer2, ignore) can restore it.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer2 < 0 || layer1 > 31 || layer2 > 31) return;
            sIgnored[layer1, layer2] = true;
            sIgnored[layer2, layer1] = true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return Raycast(ray, out RaycastHit hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        /// <summary>
        /// Every enabled box of a live object on the mask that the ray enters (not starting inside), nearest first.
        /// Queries pass through triggers: the game's own sensor rays must not land on its pickups.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (HitBox(ray, b.min, b.max, out float distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { point = ray.GetPoint(distance), distance = distance, hitCollider = c });
                }
            }
            // Results are sorted nearest first, whereas Unity leaves the order of RaycastAll
            // results undefined.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                // Triggers are always skipped, and there is no layer mask or ignored-layer check.
                // With its default settings, Unity's OverlapSphere also returns triggers.
                if (c.isTrigger) continue;
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                if ((closest - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        static List<Collider> LiveColliders()
        {
            return Engine.colliders.FindAll(c => c is BoxCollider && c.enabled && !c.destroyed && c.gameObject.Live);
        }

        /// <summary>Slab test; a ray running along a face (within a small skin) does not count as entering.</summary>
        static bool HitBox(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            const float skin = 1e-4f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o <= min[i] + skin || o >= max[i] - skin) return false;
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                near = Math.Max(near, t1);
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            if (near < 0f) return false;
            distance = near;
            return true;
        }

        internal static void Reset()
        {
            Array.Clear(sIgnored, 0, sIgnored.Length);
            sTouching = new HashSet<long>();
            sLastCenters = new Dictionary<Collider, Vector3>();
        }

        /// <summary>
        /// One fixed step: bodies move by their velocity under gravity, then pairs of boxes (one with a body) that begin
        /// to overlap get OnTriggerEnter (either is a trigger) or OnCollisionEnter.
        /// </summary>
        internal static void Simulate(float dt)
        {
            // Bodies only move: nothing pushes overlapping boxes apart, and rotation and
            // angularDrag go unused. Only the enter messages are sent, never the Stay or Exit
            // messages Unity also sends.
            List<Rigidbody> moving = Engine.bodies.FindAll(b => !b.isKinematic && !b.destroyed && b.gameObject.Live);
            moving.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
            List<Vector3> targets = new List<Vector3>();
            foreach (Rigidbody body in moving)
            {
                Vector3 v = body.velocity;
                v += gravity * dt;
                v *= Mathf.Clamp01(1f - body.drag * dt);
                body.velocity = v;
                targets.Add(body.transform.position + v * dt);
            }
            for (int i = 0; i < moving.Count; i++) moving[i].transform.position = targets[i];

            List<Collider> boxes = LiveColliders();
            Bounds[] bounds = new Bounds[boxes.Count];
            Rigidbody[] owners = new Rigidbody[boxes.Count];
            Dictionary<Collider, Vector3> centers = new Dictionary<Collider, Vector3>();
            for (int i = 0; i < boxes.Count; i++)
            {
                bounds[i] = boxes[i].bounds;
                owners[i] = boxes[i].attachedRigidbody;
                centers[boxes[i]] = bounds[i].center;
            }

            HashSet<long> touching = new HashSet<long>();
            List<Collider[]> entered = new List<Collider[]>();
            for (int i = 0; i < boxes.Count; i++)
            {
                // Any body counts, kinematic or not. So a kinematic body meeting a box without a
                // body gets OnCollisionEnter here, which Unity sends only when a non-kinematic
                // body takes part.
                if ((object)owners[i] == null) continue;
                for (int j = 0; j < boxes.Count; j++)
                {
                    if (j == i || ReferenceEquals(owners[i], owners[j]) || ((object)owners[j] != null && j < i)) continue;
                    Collider a = boxes[i], b = boxes[j];
                    if (sIgnored[a.gameObject.layer, b.gameObject.layer] || !bounds[i].Intersects(bounds[j])) continue;
                    long key = Math.Min(a.id, b.id) * 4294967296L + Math.Max(a.id, b.id);
                    touching.Add(key);
                    if (!sTouching.Contains(key)) entered.Add(new[] { a, b });
                }
            }

            Dictionary<Collider, Vector3> lastCenters = sLastCenters;
            sTouching = touching;
            sLastCenters = centers;

            foreach (Collider[] pair in entered)
            {
                Collider a = pair[0], b = pair[1];
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, "OnTriggerEnter", b);
                    Notify(b, "OnTriggerEnter", a);
                    continue;
                }
                Vector3 moveA = lastCenters.TryGetValue(a, out Vector3 lastA) ? centers[a] - lastA : Vector3.zero;
                Vector3 moveB = lastCenters.TryGetValue(b, out Vector3 lastB) ? centers[b] - lastB : Vector3.zero;
                Vector3 relative = (moveA - moveB) / dt;
                Bounds boundsA = a.bounds, boundsB = b.bounds;
                Bounds overlap = new Bounds();
                overlap.SetMinMax(Vector3.Max(boundsA.min, boundsB.min), Vector3.Min(boundsA.max, boundsB.max));
                Notify(a, "OnCollisionEnter", Hit(b, relative, overlap.center));
                Notify(b, "OnCollisionEnter", Hit(a, -relative, overlap.center));
            }
        }

        static Collision Hit(Collider other, Vector3 relative, Vector3 point)
        {
            return new Collision { collider = other, relativeVelocity = relative, contacts = new[] { new ContactPoint { point = point } } };
        }

        /// <summary>The message goes to the collider's object and, if elsewhere, to its body's object.</summary>
        static void Notify(Collider self, string message, object arg)
        {
            if (self.destroyed) return;
            Engine.Send(self.gameObject, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, self.gameObject)) Engine.Send(body.gameObject, message, arg);
        }

        static int Depth(Transform t)
        {
            int depth = 0;
            for (; t.parentTransform != null; t = t.parentTransform) depth++;
            return depth;
        }
    }
}
