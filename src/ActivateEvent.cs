/*
 * On trigger, applies the serialized ChangeState to the active flag of each listed GameObject,
 * skipping null entries; SetActiveState is public, so other code can apply any ChangeState to the
 * same list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	public class ActivateEvent : TriggerEvent
	{
		[SerializeField]
		private List<GameObject> m_targets;

		[SerializeField]
		private ChangeState m_newState;


		public override void Trigger( Collider collider, GameObject sender )
		{
			SetActiveState(m_newState);
		}

		public void SetActiveState(ChangeState state)
		{
			var count = m_targets.Count;
			for ( int i = 0; i < count; i++ )
			{
				if( m_targets[i] != null )
				{
					bool newState = Utils.GetNewValue( state, m_targets[i].activeSelf );
					m_targets[i].SetActive( newState );
				}
			}
		}
	}
}
