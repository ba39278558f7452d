using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Fires a list of handlers, each after its own delay, through the event manager.
	/// </summary>
	public class TimedEventTriggerBase : TriggerEvent
	{
		public List<TimedEvent.TimedTrigger> events = new List<TimedEvent.TimedTrigger>();

		public override void Trigger(Collider collider, GameObject sender)
		{
			StartEvents(events, collider);
		}

		protected void StartEvents(List<TimedEvent.TimedTrigger> timedEvents, Collider collider)
		{
			if (timedEvents == null || timedEvents.Count == 0)
			{
				return;
			}

			Singleton<EventManager>.Instance.CallTimedTriggers(timedEvents, gameObject, collider);
		}
	}
}
