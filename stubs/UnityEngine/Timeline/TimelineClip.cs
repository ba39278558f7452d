// Stand-in for the Unity engine: UnityEngine.Timeline.TimelineClip.
namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        public Object asset { get; set; }

        public string displayName { get; set; }
    }
}
