// Stand-in for TinyTween: a tween between two floats, advanced by Update with elapsed seconds.
using System;

namespace TinyTween
{
    public class FloatTween
    {
        private float m_startValue;
        private float m_endValue;
        private float m_currentValue;
        private float m_duration;
        private float m_currentTime;
        private TweenState m_state = TweenState.Stopped;
        private ScaleFunc m_scaleFunc;

        public float EndValue
        {
            get { return m_endValue; }
        }

        public float CurrentValue
        {
            get { return m_currentValue; }
        }

        public float CurrentTime
        {
            get { return m_currentTime; }
        }

        public TweenState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// Starts from start at time 0. A duration of zero or less completes at once at end.
        /// </summary>
        public void Start(float start, float end, float duration, ScaleFunc scaleFunc)
        {
            if (scaleFunc == null)
            {
                throw new ArgumentNullException(nameof(scaleFunc));
            }

            m_startValue = start;
            m_endValue = end;
            m_duration = duration;
            m_scaleFunc = scaleFunc;
            m_currentTime = 0f;
            m_state = TweenState.Running;

            if (duration <= 0f)
            {
                m_currentValue = end;
                m_state = TweenState.Stopped;
                return;
            }

            UpdateValue();
        }

        public void Stop(StopBehavior stopBehavior)
        {
            if (stopBehavior == StopBehavior.ForceComplete && m_scaleFunc != null)
            {
                m_currentTime = Math.Max(m_duration, 0f);
                m_currentValue = m_endValue;
            }

            m_state = TweenState.Stopped;
        }

        /// <summary>
        /// Advances a running tween; at or past the duration it ends at the end value and stops.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (m_state != TweenState.Running)
            {
                return;
            }

            m_currentTime += elapsedTime;
            if (m_currentTime >= m_duration)
            {
                m_currentTime = m_duration;
                m_currentValue = m_endValue;
                m_state = TweenState.Stopped;
                return;
            }

            UpdateValue();
        }

        private void UpdateValue()
        {
            float progress = m_scaleFunc(m_currentTime / m_duration);
            m_currentValue = m_startValue + (m_endValue - m_startValue) * progress;
        }
    }
}
