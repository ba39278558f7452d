using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Wrapper that can call another trigger event.
    /// </summary>
    public class EventWrapper : GenericEventWrapper<TriggerEvent>, IEventWrapper<TriggerEvent>
    {
        /// <summary>
        /// Always fires; there is no condition.
        /// </summary>
        bool IEventWrapper<TriggerEvent>.CanFire { get { return true; } }

        List<TriggerEvent> IEventWrapper<TriggerEvent>.Events { get { return m_events; } }

        public override void Trigger(Collider collider, GameObject sender)
        {
            // Fires the events with no delay and a null collider, with this object as sender.
            Singleton<EventManager>.Instance.CallTriggers(0.0f, m_events, null, gameObject, false);
        }
    }

    /// <summary>
    /// Generic class to wrap a set amount of events.
    /// </summary>
    /// <typeparam name="T">Type of the wrapped events.</typeparam>
	public abstract class GenericEventWrapper<T> : TriggerEvent
    {
        [SerializeField]
        protected List<T> m_events;
    }
}
