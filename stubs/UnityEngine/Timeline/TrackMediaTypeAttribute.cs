// Stand-in for the Unity engine: UnityEngine.Timeline.TrackMediaTypeAttribute.
using System;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackMediaTypeAttribute : Attribute
    {
        public TrackMediaTypeAttribute(TimelineAsset.MediaType mt)
        {
        }
    }
}
