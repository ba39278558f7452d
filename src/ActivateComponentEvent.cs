/*
 * When triggered, sets the enabled flag of each listed behaviour to the value Utils.GetNewValue
 * derives from the configured ChangeState and that behaviour's current flag.
 */
using UnityEngine;
using Sellaren;

namespace Sellaren
{
	/// <summary>
	/// Handler that can activate/deactivate a component.
	/// </summary>
	public class ActivateComponentEvent : TriggerEvent
	{
		[SerializeField]
		private MonoBehaviour[] m_targets;

		[SerializeField]
		private ChangeState m_newState;

		public override void Trigger( Collider collider, GameObject sender )
		{
			for ( int i = 0; i < m_targets.Length; i++ )
			{
				bool state = Utils.GetNewValue( m_newState, m_targets[i].enabled );
				m_targets[i].enabled = state;
			}
		}
	}
}
