/*
 * When triggered, moves the assigned controller to the configured state, ignoring which collider
 * or sender caused it.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SetTerribleTerrorStateEvent : TriggerEvent 
	{
		[SerializeField] private TerribleTerrorController				m_terribleTerrorController;		
		[SerializeField] private TerribleTerrorController.TerrorState	m_terrorState;

		public override void Trigger(Collider collider, GameObject sender)
		{
			m_terribleTerrorController.SetState(m_terrorState);
		}
	}
}
