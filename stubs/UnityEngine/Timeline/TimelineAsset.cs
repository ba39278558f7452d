// Stand-in for the Unity engine: UnityEngine.Timeline.TimelineAsset (only its media kinds are used).
namespace UnityEngine.Timeline
{
    public class TimelineAsset : ScriptableObject
    {
        public enum MediaType
        {
            Animation = 0,
            Audio = 1,
            Texture = 2,
            Video = 2,
            Script = 3,
            Hybrid = 4,
            Group = 5
        }
    }
}
