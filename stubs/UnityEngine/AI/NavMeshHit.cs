// Stand-in for the Unity engine: UnityEngine.AI.NavMeshHit.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        internal Vector3 m_Position;

        public Vector3 position
        {
            get { return m_Position; }
        }
    }
}
