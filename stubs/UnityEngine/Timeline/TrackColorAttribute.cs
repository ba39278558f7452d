// Stand-in for the Unity engine: UnityEngine.Timeline.TrackColorAttribute.
using System;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
        }
    }
}
