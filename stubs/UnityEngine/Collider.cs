// Stand-in for the Unity engine: UnityEngine.Collider (world bounds from its transform).
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;
        private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        internal Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        // Whether the collider takes part in queries and contacts: alive, enabled and in an active hierarchy.
        internal bool IsLive
        {
            get { return this != null && m_Enabled && gameObject.activeInHierarchy; }
        }

        // The world axis-aligned box that holds the collider.
        internal virtual void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }

        internal float MaxAbsScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        // World bounds of a local box given by its centre and size.
        internal void BoxToWorld(Vector3 localCenter, Vector3 localSize, out Vector3 min, out Vector3 max)
        {
            Vector3 half = localSize * 0.5f;
            min = max = transform.TransformPoint(localCenter);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = transform.TransformPoint(localCenter + new Vector3(
                    (i & 1) == 0 ? -half.x : half.x,
                    (i & 2) == 0 ? -half.y : half.y,
                    (i & 4) == 0 ? -half.z : half.z));
                min = Physics.Min(min, corner);
                max = Physics.Max(max, corner);
            }
        }
    }
}
