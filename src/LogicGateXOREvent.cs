/*
 * Fires its handlers only for the first trigger that passes CanTrigger; later triggers just raise
 * the counter. At Start it destroys its own GameObject when it has no handlers, and otherwise
 * registers itself with each handler.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	public class LogicGateXOREvent : EventTriggerBase
	{
		private int m_active;
		private List<GameObject> m_listeners = new List<GameObject>();

		protected override void Start ()
		{
			base.Start();

			m_active = 0;
			if ( handlers.Count == 0 )	//destroy itself, its useless
			{
				Destroy( gameObject );
				return;
			}

			for ( int i = 0; i < handlers.Count; i++ )
			{
				handlers[i].RegisterEventTrigger( gameObject );
			}
		}

		public override void Trigger(Collider collider, GameObject sender)
		{
			if ( CanTrigger( collider ) )
			{
				m_active++;
				// The counter is reset only in Start, so after the first firing further triggers
				// do nothing.
				if ( m_active == 1 )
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
