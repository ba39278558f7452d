/*
 * Forwards trigger entries from this object's collider to a BaseDragonAttack elsewhere, and does
 * nothing if none is assigned.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SendDragonAttackHitEvent : MonoBehaviour
	{
		[SerializeField]
		private BaseDragonAttack m_baseAttack;

		private void OnTriggerEnter(Collider other)
		{
			if (m_baseAttack != null)
			{
				m_baseAttack.OnTriggerEnter(other);
			}
		}
	}
}
