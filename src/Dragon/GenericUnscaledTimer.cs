/*
 * Behaves like GenericTimer but counts down in unscaled time, so it keeps running when
 * Time.timeScale is 0 or changed.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class GenericUnscaledTimer : GenericTimer
    {
        public GenericUnscaledTimer() { }

        public override void Update()
        {
            if (m_paused) return;
            m_timerDuration -= Time.unscaledDeltaTime;
            if (m_timerDuration <= 0.0f)
            {
                Stop();
                Fire();
            }
        }
    }
}
