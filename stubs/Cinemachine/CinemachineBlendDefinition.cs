// Stand-in for Unity Cinemachine: how the brain blends from one live virtual camera to the next.
using System;

namespace Cinemachine
{
    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            Cut,
            EaseInOut
        }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }

        /// <summary>A cut, or no time, means no blend.</summary>
        internal bool IsCut
        {
            get { return m_Style == Style.Cut || m_Time <= 0f; }
        }

        /// <summary>Blend weight 0..1 for progress 0..1: EaseInOut is the smooth ease curve, 3t² - 2t³.</summary>
        internal float Evaluate(float progress)
        {
            float t = progress < 0f ? 0f : (progress > 1f ? 1f : progress);
            if (m_Style == Style.Cut)
            {
                return 1f;
            }
            return t * t * (3f - 2f * t);
        }
    }
}
