/*
 * Runs lists of TriggerEvent handlers at once or after a delay, using coroutines started on this
 * singleton so callers need no coroutine host of their own. CallTriggers applies one delay to a
 * whole list, while CallTimedTriggers starts one coroutine per TimedTrigger, each waiting its own
 * time. Null handlers are skipped in both paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	public class EventManager : Singleton<EventManager>
	{
        public EventManager() {}

		public void CallTriggers(float delay, List<TriggerEvent> eventHandlers, Collider collider = null, GameObject sender = null, bool ignorePause = false)
		{
			// A delay of zero or less runs the handlers synchronously inside this call; a positive
			// delay defers them to a coroutine.
			if ( delay > 0)
			{
				StartCoroutine( Instance.CallDelayedTriggers( delay, eventHandlers, collider, sender, ignorePause ) );
			}
			else
			{
				ExecuteCallTriggers( collider, sender, eventHandlers );
			}
		}

		private IEnumerator CallDelayedTriggers( float delay, List<TriggerEvent> eventHandlers, Collider collider, GameObject sender, bool ignorePause )
		{
			if ( eventHandlers.Count > 0 )
			{
				// WaitForSeconds follows scaled time, so ignorePause switches to
				// Utils.WaitForRealSeconds instead.
				if ( ignorePause )
				{
					yield return StartCoroutine( Utils.WaitForRealSeconds(delay) );
				}
				else
				{
					yield return new WaitForSeconds( delay );
				}

				ExecuteCallTriggers( collider, sender, eventHandlers );
			}
		}

		private void ExecuteCallTriggers(Collider collider, GameObject sender, List<TriggerEvent> eventHandlers )
		{
			for ( int i = 0; i < eventHandlers.Count; i++ )
			{
				if ( eventHandlers[i] != null )
				{
					eventHandlers[i].Trigger( collider, sender );
				}
			}
		}

		/// <summary>
		/// Call multiple triggers with specific time.
		/// Use this to trigger multiple events with different timings.
		/// </summary>
		public void CallTimedTriggers(List<TimedEvent.TimedTrigger> triggers, GameObject sender, Collider collider = null)
		{
			for (int i=0; i<triggers.Count; i++)
			{
				CallTimedTrigger( triggers[i], sender, collider );
			}
		}

		/// <summary>
		/// Call a timed triggers.
		/// </summary>
		public void CallTimedTrigger(TimedEvent.TimedTrigger trigger, GameObject sender, Collider collider = null)
		{
			StartCoroutine(ExecuteTimedTrigger( trigger, sender, collider ));
		}

		/// <summary>
		/// Execute a single timed event trigger
		/// </summary>
		private IEnumerator ExecuteTimedTrigger(TimedEvent.TimedTrigger trigger, GameObject sender, Collider collider)
		{
			// A TimedTrigger with no handler ends without waiting.
			if (trigger.handler != null)
			{
				yield return new WaitForSeconds( trigger.time );

				trigger.handler.Trigger(collider, sender);
			}
		}
	}
}
