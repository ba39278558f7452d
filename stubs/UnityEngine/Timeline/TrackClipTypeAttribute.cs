// Stand-in for the Unity engine: UnityEngine.Timeline.TrackClipTypeAttribute.
using System;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type clipClass;

        public TrackClipTypeAttribute(Type clipClass)
        {
            this.clipClass = clipClass;
        }
    }
}
