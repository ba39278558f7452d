/*
 * Damages the exploration player on trigger or collision contact. Both Unity callbacks pass the
 * touching object to ApplyHazard, which hits it only when m_damage is positive and the object
 * resolves to a valid exploration player with an IDamageable component.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	[RequireComponent(typeof(Collider))]
	public class HazardousObject : BaseObject 
	{
#region Vars
		[SerializeField] private DamageInfo								m_damageInfo;
		[SerializeField] private int									m_damage;
#endregion // Vars
#region Monobehaviour
		protected override void Awake()
		{
			base.Awake();
			// Marks this hazard as the attack's owner before any hit passes the shared DamageInfo
			// on.
			m_damageInfo.ownerOfAttack = transform;
		}
#endregion // Monobehaviour
#region BaselineObject
		public void OnTriggerEnter(Collider other)
		{
			ApplyHazard(other.gameObject);	
		}

		public void OnCollisionEnter(Collision collision)
		{
			ApplyHazard(collision.gameObject);	
		}
#endregion // BaselineObject
#region Methods
		public void ApplyHazard(GameObject sender)
		{
			if (m_damage > 0)
			{
				Player player = null;
				if (DragonGlobalAccessor.DragonGame.IsValidExplorationPlayer(sender, ref player))
				{
					IDamageable damageable = player.GetComponent<IDamageable>();
					if (damageable != null)
						damageable.OnHit(transform, m_damage, m_damageInfo);
				}
			}
		}
#endregion // Methods
	}
}
