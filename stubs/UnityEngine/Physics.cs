// Stand-in for the Unity engine: UnityEngine.Physics (queries against collider world bounds, contacts each fixed step).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static Dictionary<ContactPair, bool> s_Contacts = new Dictionary<ContactPair, bool>();

        /// <summary>
        /// Unity's gravity has a setter and only starts at this value. Here the getter always
        /// builds the same vector and there is no setter, so scripts cannot change gravity.
        /// </summary>
        public static Vector3 gravity
        {
            get { return new Vector3(0f, -9.81f, 0f); }
        }

        /// <summary>
        /// In Unity, queriesHitTriggers is a settable static property that defaults to true. Here
        /// it is a constant, so every query left at UseGlobal keeps trigger colliders.
        /// </summary>
        public const bool queriesHitTriggers = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(ray.origin, ray.direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The sphere is swept as a cube with half size equal to the radius. Near the corners
            // of a collider's box it therefore hits sooner, and sometimes where Unity's round
            // sphere would miss.
            return Cast(origin, direction, new Vector3(radius, radius, radius), maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The capsule is swept as the box that holds it, from the middle of its segment.
            Vector3 half = (point2 - point1) * 0.5f;
            Vector3 extents = new Vector3(Mathf.Abs(half.x) + radius, Mathf.Abs(half.y) + radius, Mathf.Abs(half.z) + radius);
            return Cast(point1 + half, direction, extents, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                Vector3 min, max;
                c.GetWorldBounds(out min, out max);
                // A collider matches as soon as its world box comes within the radius. For
                // example, with radius 1 and a sphere collider whose box corner lies 0.9 from the
                // position, it matches here, while Unity, which tests the real shape, would not
                // report it.
                if ((ClosestPoint(position, min, max) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Collider[] found = OverlapSphere(position, radius, layerMask, queryTriggerInteraction);
            int count = Mathf.Min(found.Length, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = found[i];
            }
            return count;
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The world box that holds the oriented box.
            Vector3 right = orientation * new Vector3(halfExtents.x, 0f, 0f);
            Vector3 up = orientation * new Vector3(0f, halfExtents.y, 0f);
            Vector3 forward = orientation * new Vector3(0f, 0f, halfExtents.z);
            Vector3 extents = new Vector3(
                Mathf.Abs(right.x) + Mathf.Abs(up.x) + Mathf.Abs(forward.x),
                Mathf.Abs(right.y) + Mathf.Abs(up.y) + Mathf.Abs(forward.y),
                Mathf.Abs(right.z) + Mathf.Abs(up.z) + Mathf.Abs(forward.z));
            return OverlapAabb(center - extents, center + extents, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Unity tests the capsule's rounded shape. This stub takes the axis-aligned box that
            // holds both end spheres, so a collider sitting only in a corner of that box still
            // counts as overlapping.
            Vector3 r = new Vector3(radius, radius, radius);
            return OverlapAabb(Min(point0, point1) - r, Max(point0, point1) + r, layerMask, queryTriggerInteraction);
        }

        internal static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
        }

        internal static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
        }

        private static Vector3 ClosestPoint(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        private static bool Overlaps(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x <= maxB.x && maxA.x >= minB.x
                && minA.y <= maxB.y && maxA.y >= minB.y
                && minA.z <= maxB.z && maxA.z >= minB.z;
        }

        private static Collider[] OverlapAabb(Vector3 min, Vector3 max, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                Vector3 cMin, cMax;
                c.GetWorldBounds(out cMin, out cMax);
                if (Overlaps(min, max, cMin, cMax))
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // Live colliders whose layer is in the mask, triggers kept or dropped as asked.
        private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            List<Collider> result = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !hitTriggers))
                {
                    continue;
                }
                result.Add(c);
            }
            return result;
        }

        private static bool Cast(Vector3 origin, Vector3 direction, Vector3 extents, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in CastAll(origin, direction, extents, maxDistance, layerMask, queryTriggerInteraction))
            {
                if (!found || hit.m_Distance < hitInfo.m_Distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // Sweeps a box of the given half extents (zero for a ray) along the direction against every candidate's
        // bounds. Colliders that already hold the start are not hit, as in Unity.
        private static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, Vector3 extents, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return hits;
            }
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                Vector3 min, max;
                c.GetWorldBounds(out min, out max);
                float distance;
                Vector3 normal;
                if (RayBox(origin, dir, min - extents, max + extents, out distance, out normal) && distance <= maxDistance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.m_Collider = c;
                    hit.m_Distance = distance;
                    hit.m_Normal = normal;
                    hit.m_Point = ClosestPoint(origin + dir * distance, min, max);
                    hits.Add(hit);
                }
            }
            return hits;
        }

        private static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
        {
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            normal = Vector3.zero;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? origin.x : (axis == 1 ? origin.y : origin.z);
                float d = axis == 0 ? dir.x : (axis == 1 ? dir.y : dir.z);
                float lo = axis == 0 ? min.x : (axis == 1 ? min.y : min.z);
                float hi = axis == 0 ? max.x : (axis == 1 ? max.y : max.z);
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
                tExit = Mathf.Min(tExit, t2);
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            if (tEnter < 0f)
            {
                return false;
            }
            distance = tEnter;
            return true;
        }

        private static List<Collider> LiveColliders()
        {
            List<Collider> result = new List<Collider>();
            foreach (GameObject go in GameObject.LiveGameObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.IsLive)
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        // One fixed step: bodies move by their velocity, then trigger and collision messages are sent for the pairs
        // whose bounds overlap. A pair needs a rigidbody on one side, as in Unity.
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            foreach (GameObject go in GameObject.LiveGameObjects)
            {
                foreach (Rigidbody body in go.GetComponents<Rigidbody>())
                {
                    body.Step(dt);
                }
            }

            List<Collider> colliders = LiveColliders();
            int n = colliders.Count;
            Vector3[] mins = new Vector3[n];
            Vector3[] maxs = new Vector3[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                colliders[i].GetWorldBounds(out mins[i], out maxs[i]);
                bodies[i] = colliders[i].attachedRigidbody;
            }

            Dictionary<ContactPair, bool> current = new Dictionary<ContactPair, bool>();
            List<ContactMessage> messages = new List<ContactMessage>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody a = bodies[i];
                    Rigidbody b = bodies[j];
                    if ((a == null && b == null) || (a != null && ReferenceEquals(a, b)))
                    {
                        continue;
                    }
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (!trigger && (a == null || a.isKinematic) && (b == null || b.isKinematic))
                    {
                        continue;
                    }
                    if (!Overlaps(mins[i], maxs[i], mins[j], maxs[j]))
                    {
                        continue;
                    }
                    ContactPair pair = colliders[i].GetInstanceID() < colliders[j].GetInstanceID()
                        ? new ContactPair(colliders[i], colliders[j])
                        : new ContactPair(colliders[j], colliders[i]);
                    current[pair] = trigger;
                    bool wasTrigger;
                    bool stay = s_Contacts.TryGetValue(pair, out wasTrigger) && wasTrigger == trigger;
                    messages.Add(new ContactMessage(pair, trigger, stay ? "Stay" : "Enter"));
                }
            }
            foreach (KeyValuePair<ContactPair, bool> old in s_Contacts)
            {
                bool nowTrigger;
                if (current.TryGetValue(old.Key, out nowTrigger) && nowTrigger == old.Value)
                {
                    continue;
                }
                // Unity sends no exit for a collider that was disabled or destroyed.
                if (old.Key.A.IsLive && old.Key.B.IsLive)
                {
                    messages.Insert(0, new ContactMessage(old.Key, old.Value, "Exit"));
                }
            }
            s_Contacts = current;

            foreach (ContactMessage message in messages)
            {
                Send(message.Pair.A, message.Pair.B, message.Trigger, message.Phase);
                Send(message.Pair.B, message.Pair.A, message.Trigger, message.Phase);
            }
        }

        // Sends the message to the collider's object and to its rigidbody's object when that is another one.
        private static void Send(Collider self, Collider other, bool trigger, string phase)
        {
            if (self == null || other == null)
            {
                return;
            }
            string method = (trigger ? "OnTrigger" : "OnCollision") + phase;
            object argument = trigger ? (object)other : new Collision(other);
            GameObject target = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            target.SendMessage(method, argument, SendMessageOptions.DontRequireReceiver);
            if (body != null && !ReferenceEquals(body.gameObject, target))
            {
                body.gameObject.SendMessage(method, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Clear()
        {
            s_Contacts.Clear();
        }

        private struct ContactPair : System.IEquatable<ContactPair>
        {
            public readonly Collider A;
            public readonly Collider B;

            public ContactPair(Collider a, Collider b)
            {
                A = a;
                B = b;
            }

            public bool Equals(ContactPair other)
            {
                return ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B);
            }

            public override bool Equals(object obj)
            {
                return obj is ContactPair && Equals((ContactPair)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(A) * 31 + RuntimeHelpers.GetHashCode(B);
            }
        }

        private struct ContactMessage
        {
            public readonly ContactPair Pair;
            public readonly bool Trigger;
            public readonly string Phase;

            public ContactMessage(ContactPair pair, bool trigger, string phase)
            {
                Pair = pair;
                Trigger = trigger;
                Phase = phase;
            }
        }
    }
}
