// Stand-in for the Unity engine: UnityEngine.Playables.IPlayable.
namespace UnityEngine.Playables
{
    public interface IPlayable
    {
    }
}
