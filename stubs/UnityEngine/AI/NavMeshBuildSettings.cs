// Stand-in for the Unity engine: UnityEngine.AI.NavMeshBuildSettings.
namespace UnityEngine.AI
{
    public struct NavMeshBuildSettings
    {
        internal float m_AgentRadius;

        public float agentRadius
        {
            get { return m_AgentRadius; }
        }
    }
}
