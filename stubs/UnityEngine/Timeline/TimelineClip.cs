// Stand-in for the Unity engine: UnityEngine.Timeline.TimelineClip.
namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        internal TimelineClip()
        {
        }

        public Object asset { get; set; }

        public string displayName { get; set; }
    }
}
