// Stand-in for the Unity engine: UnityEngine.ControllerColliderHit.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        private readonly Collider m_Collider;

        internal ControllerColliderHit(Collider collider)
        {
            m_Collider = collider;
        }

        public GameObject gameObject
        {
            get { return m_Collider != null ? m_Collider.gameObject : null; }
        }
    }
}
