/*
 * A countdown that registers its Update with the TimerExecutor singleton on Start; each tick
 * subtracts scaled frame time, and at zero or below it deregisters and runs Fire, which calls the
 * callback through DynamicInvoke. The GUID fetched in the constructor keys the registration, so
 * restarting a timer replaces its own entry. Subclasses customize Process, Fire and Update.
 */
using UnityEngine;
using System;

namespace Sellaren.Dragon
{
    public class GenericTimer
    {
        protected float m_timerDuration;
        protected Delegate m_callback;
        protected bool m_paused;

        private int m_guid;
        public int GUID { get { return m_guid; } }

        /// <summary>
        /// A paused timer with time left still counts as running; Stop zeroes the time.
        /// </summary>
        public bool IsRunning { get { return m_timerDuration > 0; } }
        public bool Paused { get { return m_paused; } }

        public GenericTimer()
        {
            m_guid = Singleton<TimerExecutor>.Instance.GetTimerGUID();
        }

        public void Start(float duration, params object[] args)
        {
            // Reuses the previous callback, and if none was set the start is rejected with an
            // error.
            Start(duration, m_callback, args);
        }

        public void Start(float duration, Delegate callback, params object[] args)
        {
            // Process runs before the null check, so it sees the args even when the start is
            // rejected.
            Process(args);
            if (callback == null)
            {
                Debug.LogError("No callback was assigned to a timer that was started. Please user GenericTimer.Start(float, Delegate, params object[] args).");
                return;
            }

            m_paused = false;
            m_callback = callback;
            m_timerDuration = duration;
            Singleton<TimerExecutor>.Instance.Register(this, new Action(this.Update));
        }

        public void Stop()
        {
            if (Singleton<TimerExecutor>.Instance != null)
            {
                Singleton<TimerExecutor>.Instance.Deregister(this);
            }
            m_timerDuration = 0.0f;
        }

        public void Pause()
        {
            m_paused = true;
        }

        public void Unpause()
        {
            m_paused = false;
        }

        public virtual void Update()
        {
            if (m_paused) return;
            m_timerDuration -= Time.deltaTime;
            if(m_timerDuration <= 0.0f)
            {
                // Stop comes before Fire, so a callback that restarts this timer is not
                // deregistered afterwards.
                Stop();
                Fire();
            }
        }

        public void AppendDuration(float duration)
        {
            // Only changes the remaining time; a stopped timer is not registered, so this does not
            // resume it.
            m_timerDuration += duration;
        }


        protected virtual void Process(params object[] args)
        {
            
        }

        protected virtual void Fire()
        {
            if(m_callback != null)
            {
                m_callback.DynamicInvoke();
            }
        }
    }
}
