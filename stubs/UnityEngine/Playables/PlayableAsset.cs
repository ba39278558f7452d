// Stand-in for the Unity engine: UnityEngine.Playables.PlayableAsset.
namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
    }
}
