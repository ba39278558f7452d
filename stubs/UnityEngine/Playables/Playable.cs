// Stand-in for the Unity engine: UnityEngine.Playables.Playable.
namespace UnityEngine.Playables
{
    public struct Playable : IPlayable
    {
        private readonly PlayableHandle m_Handle;

        internal Playable(PlayableHandle handle)
        {
            m_Handle = handle;
        }

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            return new Playable(new PlayableHandle(graph, null, inputCount));
        }

        public PlayableHandle GetHandle()
        {
            return m_Handle;
        }
    }
}
