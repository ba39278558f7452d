// Stand-in for the Unity engine: UnityEngine.Playables.Playable.
namespace UnityEngine.Playables
{
    public struct Playable : IPlayable
    {
    }
}
