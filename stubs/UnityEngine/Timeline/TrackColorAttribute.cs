// Stand-in for the Unity engine: UnityEngine.Timeline.TrackColorAttribute.
using System;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        private readonly Color m_Color;

        public TrackColorAttribute(float r, float g, float b)
        {
            m_Color = new Color(r, g, b);
        }
    }
}
