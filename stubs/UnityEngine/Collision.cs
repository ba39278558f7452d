// Stand-in for the Unity engine: UnityEngine.Collision (the other side of a contact).
namespace UnityEngine
{
    public class Collision
    {
        private readonly Collider m_Collider;

        internal Collision(Collider other)
        {
            m_Collider = other;
        }

        public GameObject gameObject
        {
            get { return m_Collider != null ? m_Collider.gameObject : null; }
        }
    }
}
