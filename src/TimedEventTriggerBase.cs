using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Fires a list of handlers, each after its own delay, through the event manager.
	/// </summary>
	public class TimedEventTriggerBase : TriggerEvent
	{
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
