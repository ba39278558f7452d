using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// A trigger volume: a collider entering it triggers the handlers, and one leaving it
	/// triggers the exit handlers.
	/// </summary>
	[RequireComponent(typeof(Collider))]
	public class EventTrigger : EventTriggerBase
	{
		public List<TriggerEvent> exitHandlers = new List<TriggerEvent>();

		protected override void Start()
		{
			base.Start();

			// Each handler learns of this volume, so a logic gate counts it as one of its inputs.
			for (int i = 0; i < handlers.Count; i++)
			{
				if (handlers[i] != null)
				{
					handlers[i].RegisterEventTrigger(gameObject);
				}
			}
		}

		protected virtual void OnTriggerEnter(Collider collider)
		{
			Trigger(collider, gameObject);
		}

		protected virtual void OnTriggerExit(Collider collider)
		{
			if (enabled)
			{
				CallTriggers(m_handlersCallDelay, exitHandlers, collider);
			}
		}
	}
}
