// Stand-in for the Unity engine: UnityEngine.Playables.PlayableExtensions.
namespace UnityEngine.Playables
{
    public static class PlayableExtensions
    {
        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
        {
        }
    }
}
