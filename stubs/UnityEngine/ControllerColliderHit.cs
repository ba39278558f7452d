// Stand-in for the Unity engine: UnityEngine.ControllerColliderHit.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        private readonly Collider m_Collider;

        public GameObject gameObject
        {
            get { return m_Collider != null ? m_Collider.gameObject : null; }
        }
    }
}
