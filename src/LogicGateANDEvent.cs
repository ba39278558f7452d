using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// There is a bug with the editor not saving the references of the objects
	/// here if their gameobject is disabled, so make sure that is not the case
	/// for the referenced objects.
	/// </summary>
	public class LogicGateANDEvent : EventTriggerBase
	{
		/// <summary>
		/// Every registered input must send once before the handlers fire.
		/// </summary>
		private List<GameObject> m_listeners = new List<GameObject>();


		protected override void Start ()
		{
			base.Start();

			// A gate with no outputs removes its whole GameObject.
			if ( handlers.Count == 0 )	//destroy itself, its useless
			{
				Destroy( gameObject );
				return;
			}

			for ( int i = 0; i < handlers.Count; i++ )
			{
				// Each handler registers this gate as a listener, so the gate counts entries in
				// its own list.
				handlers[i].RegisterEventTrigger( gameObject );
			}
		}

		public override void Trigger(Collider collider, GameObject sender)
		{
			if ( CanTrigger( collider ) )
			{
				// Remove ignores senders not in the list, and a repeated sender changes nothing
				// after its first removal.
				m_listeners.Remove( sender );
				// Once the list is empty, every further trigger fires the handlers again.
				if (m_listeners.Count == 0)
				{
					CallTriggers( m_handlersCallDelay, handlers, collider );
				}
			}
		}

		public override void RegisterEventTrigger( GameObject eventTrigger )
		{
			m_listeners.Add( eventTrigger );
		}
	}
}
