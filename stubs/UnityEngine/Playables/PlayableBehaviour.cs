// Stand-in for the Unity engine: UnityEngine.Playables.PlayableBehaviour.
namespace UnityEngine.Playables
{
    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
    }
}
