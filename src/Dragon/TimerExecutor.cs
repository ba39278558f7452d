/*
 * A singleton that drives every registered GenericTimer: each Update snapshots the registered
 * GUIDs and calls the update callback of each timer that is not paused. Timers register and
 * deregister themselves by GUID, and GUIDs come from a static counter. PauseExecutor halts all
 * timers at once without touching their own pause flags.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Sellaren.Dragon {
    public class TimerExecutor : Singleton<TimerExecutor> {
        /// <summary>
        /// Static, so GUIDs stay unique across executor instances; the first GUID handed out is 0.
        /// </summary>
        private static int m_cumulativeTimerCount = 0;
        private class TimerInstance {
            public GenericTimer timer;
            public Delegate updateCallback;

            public TimerInstance(GenericTimer timer, Delegate updateCallback)
            {
                this.timer = timer;
                this.updateCallback = updateCallback;
            }
        }

        /// <summary>
        /// Created in Awake, so Register or Deregister calls before Awake would hit a null
        /// dictionary.
        /// </summary>
        private Dictionary<int, TimerInstance> m_timerMapping;
        private List<int> m_timerGUIDs;
        private bool m_executing = true;

        public TimerExecutor() { }

        public void Register(GenericTimer timer, Delegate updateCallback)
        {
            // The indexer overwrites, so registering the same GUID again replaces the entry.
            m_timerMapping[timer.GUID] = new TimerInstance(timer, updateCallback);
        }

        public void Deregister(GenericTimer timer)
        {
            if (m_timerMapping.ContainsKey(timer.GUID))
            {
                m_timerMapping.Remove(timer.GUID);
            }
        }

        public int GetTimerGUID()
        {
            return m_cumulativeTimerCount++;
        }

        public void PauseExecutor()
        {
            m_executing = false;
        }

        public void UnpauseExecutor()
        {
            m_executing = true;
        }

        public void Pause(GenericTimer timer)
        {
            if(timer != null)
            {
                timer.Pause();
            }
        }

        public void Unpause(GenericTimer timer)
        {
            if (timer != null)
            {
                timer.Unpause();
            }
        }

        public void Stop(GenericTimer timer)
        {
            if(timer != null)
            {
                timer.Stop();
            }
        }

        protected override void Awake() {
            m_timerMapping = new Dictionary<int, TimerInstance>();
        }

        protected override void OnDestroy() {
            if(!DragonGlobalAccessor.IsQuitting && m_timerMapping != null && m_timerMapping.Count > 0)
            {
                Debug.LogError("TimerExecutor was destroyed whilst timers were running.\nThis may result in undefined behaviour.");
            }
            base.OnDestroy();
        }

        void Update() {
            if (m_executing) {
                // The keys are copied because a callback can deregister a timer that has expired
                // or register a new one mid-loop; TryGetValue then skips GUIDs removed earlier in
                // the same pass.
                m_timerGUIDs = new List<int>(m_timerMapping.Keys);
                for (var i = m_timerGUIDs.Count - 1; i >= 0; i--) {
                    TimerInstance instance;
                    if (m_timerMapping.TryGetValue(m_timerGUIDs[i], out instance) && !instance.timer.Paused) {
                        instance.updateCallback.DynamicInvoke();
                    }
                }
            }

        }



    }
}
