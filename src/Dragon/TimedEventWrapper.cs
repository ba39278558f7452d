/*
 * Holds a list of timed triggers and, when triggered, hands that list to the event manager with
 * this object as the sender.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Event that wraps a list of timed triggers
	/// </summary>
	public class TimedEventWrapper : GenericEventWrapper<TimedEvent.TimedTrigger>, IEventWrapper<TimedEvent.TimedTrigger>
	{
        /// <summary>
        /// These are explicit interface members: the wrapper reports that it can always fire, and
        /// Events returns the list itself rather than a copy.
        /// </summary>
        bool IEventWrapper <TimedEvent.TimedTrigger>.CanFire
        {
            get
            {
                return true;
            }
        }

        List <TimedEvent.TimedTrigger> IEventWrapper<TimedEvent.TimedTrigger>.Events
        {
            get
            {
                return m_events;
            }
        }

        public override void Trigger(Collider collider, GameObject sender)
		{
            Singleton<EventManager>.Instance.CallTimedTriggers(m_events, gameObject);
		}
	}
}
