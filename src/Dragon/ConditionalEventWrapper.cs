namespace Sellaren.Dragon
{
    using System.Collections.Generic;
    using UnityEngine;

    public class ConditionalEventWrapper : ConditionalEvent, IEventWrapper<TriggerEvent>
    {
        [SerializeField]
        private List<TriggerEvent> m_events; // Multiple TriggerEvents to be triggered if and only if the conditions are met

        /// <summary>
        /// Lets the event system ask whether the wrapped events may fire, using the same conditions
        /// as Trigger.
        /// </summary>
        bool IEventWrapper<TriggerEvent>.CanFire { get { return ConditionsMet(); } }

        List<TriggerEvent> IEventWrapper<TriggerEvent>.Events { get { return m_events; } }

        // Called when all the conditions are met
        public override void TriggerEvent(Collider collider, GameObject sender)
        {
            base.TriggerEvent(collider, sender);
            // The wrapped events fire with no delay, no collider, and this object as the sender.
            Singleton<EventManager>.Instance.CallTriggers(0.0f, m_events, null, gameObject, false);
        }
    }
}
