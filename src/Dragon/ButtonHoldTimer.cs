/*
 * A countdown timer that, when it runs out, passes its stored action ID to an Action<int>
 * callback, and reports how much of its duration has elapsed.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon {
    public class ButtonHoldTimer : GenericTimer {
        private int m_actionID;
        private float m_maxTime;


        protected override void Fire() {
            if (m_callback != null) {
                m_callback.DynamicInvoke(new object[] { m_actionID });
            }
        }

        internal void Start(float duration, Action<int> onButtonFilled, int actionID) {
            m_actionID = actionID;
            m_callback = onButtonFilled;
            m_maxTime = duration;
            // The base overload reuses m_callback, so the callback must be assigned before this
            // call.
            Start(duration);
        }

        public float GetProgress() {
            // For example, m_maxTime 2 with 0.5 left gives (2 - 0.5) / 2 = 0.75; after firing,
            // Stop zeroes the remaining time, so the result is 1.
            return (m_maxTime - m_timerDuration) / m_maxTime;
        }
    }
}
