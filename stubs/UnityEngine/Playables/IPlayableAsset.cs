// Stand-in for the Unity engine: UnityEngine.Playables.IPlayableAsset.
namespace UnityEngine.Playables
{
    public interface IPlayableAsset
    {
    }
}
