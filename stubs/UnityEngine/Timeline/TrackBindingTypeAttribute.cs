// Stand-in for the Unity engine: UnityEngine.Timeline.TrackBindingTypeAttribute.
using System;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public TrackBindingTypeAttribute(Type type)
        {
        }
    }
}
