// Stand-in for the Unity engine: UnityEngine.Playables.IPlayableBehaviour.
namespace UnityEngine.Playables
{
    public interface IPlayableBehaviour
    {
    }
}
