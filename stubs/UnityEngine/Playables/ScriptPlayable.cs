// Stand-in for the Unity engine: UnityEngine.Playables.ScriptPlayable<T> (a playable that owns a behaviour).
namespace UnityEngine.Playables
{
    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        private readonly PlayableHandle m_Handle;

        private ScriptPlayable(PlayableHandle handle)
        {
            m_Handle = handle;
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T>(new PlayableHandle(graph, new T(), inputCount));
        }

        public PlayableHandle GetHandle()
        {
            return m_Handle;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable.m_Handle);
        }
    }
}
