// Stand-in for the Unity engine: UnityEngine.Playables.ScriptPlayable<T> (timelines are not played here).
namespace UnityEngine.Playables
{
    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T>();
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable();
        }
    }
}
