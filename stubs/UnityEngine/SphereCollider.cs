// Stand-in for the Unity engine: UnityEngine.SphereCollider.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        /// <summary>
        /// center stays zero here; Unity exposes a settable center.
        /// </summary>
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            float r = m_Radius * MaxAbsScale();
            Vector3 c = transform.TransformPoint(m_Center);
            Vector3 extents = new Vector3(r, r, r);
            min = c - extents;
            max = c + extents;
        }
    }
}
