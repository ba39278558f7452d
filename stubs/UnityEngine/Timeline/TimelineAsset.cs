// Stand-in for the Unity engine: UnityEngine.Timeline.TimelineAsset (only its media kinds are used).
namespace UnityEngine.Timeline
{
    public class TimelineAsset : ScriptableObject
    {
        public enum MediaType
        {
            Script = 3
        }
    }
}
