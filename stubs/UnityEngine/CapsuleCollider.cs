// Stand-in for the Unity engine: UnityEngine.CapsuleCollider.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;
        private float m_Height = 2f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            // The local box that holds the capsule along its Y axis.
            float width = m_Radius * 2f;
            BoxToWorld(m_Center, new Vector3(width, Mathf.Max(m_Height, width), width), out min, out max);
        }
    }
}
