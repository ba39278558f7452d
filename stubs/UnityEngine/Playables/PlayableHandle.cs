// Stand-in for the Unity engine: UnityEngine.Playables.PlayableHandle (the node a playable stands for).
namespace UnityEngine.Playables
{
    public sealed class PlayableHandle
    {
        internal readonly PlayableGraph m_Graph;
        internal readonly object m_Behaviour;
        internal int m_InputCount;

        internal PlayableHandle(PlayableGraph graph, object behaviour, int inputCount)
        {
            m_Graph = graph;
            m_Behaviour = behaviour;
            m_InputCount = inputCount;
        }
    }
}
