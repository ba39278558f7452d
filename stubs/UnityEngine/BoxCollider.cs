// Stand-in for the Unity engine: UnityEngine.BoxCollider.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            BoxToWorld(m_Center, m_Size, out min, out max);
        }
    }
}
