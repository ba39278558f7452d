// Stand-in for the Unity engine: UnityEngine.Timeline.TrackClipTypeAttribute.
using System;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        /// <summary>
        /// clipClass is dropped here; Unity keeps it.
        /// </summary>
        public TrackClipTypeAttribute(Type clipClass)
        {
        }
    }
}
