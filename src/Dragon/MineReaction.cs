/*
 * Trigger and damage receiver for a Mine. Any damageable object that enters the trigger takes the
 * MineStats base damage, and then the mine despawns. When the mine itself is hit, it despawns on
 * any hit if m_noneElemental is set. Otherwise it despawns only for elements whose flags are
 * enabled.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class MineReaction : BaseObject, IDamageable
	{
		[SerializeField]
		protected MineStats m_stats = null;

		[SerializeField]
		protected Mine m_mine = null;

		[Header("Elemental Despawn Hit Types:")]
		[SerializeField]
		private bool m_fire = false;

		[SerializeField]
		private bool m_ice = false;

		[SerializeField]
		private bool m_electricity = false;

		[SerializeField]
		private bool m_poison = false;

		[SerializeField]
		private bool m_noneElemental = true;

		[Space]
		[SerializeField]
		private PostFabricEvent m_SndDamage;

		private void OnTriggerEnter(Collider other)
		{
			int dmg = 0;
			IDamageable characterToDealDamage = other.GetComponent<IDamageable>();

			if (characterToDealDamage != null)
			{
				if (m_SndDamage != null)
				{
					Debug.Log("SND Damged by Caltrap!");
					m_SndDamage.PlayEvent();
				}
				DamageInfo info = new DamageInfo();
				info = m_stats.GetDamageInfo();
				dmg = m_stats.baseDamage;
				characterToDealDamage.OnHit(transform, dmg, info);

				// Despawn runs after OnHit, so the target is damaged before the mine is returned.
				m_mine.Despawn();
			}
		}

		public bool ConsumeSender(DamageInfo damageInfo)
		{
			if (m_SndDamage != null)
			{
				Debug.Log("SND Damged by Caltrap!");
				m_SndDamage.PlayEvent();
			}
			m_mine.Despawn();
			return false;
		}

		public void OnHit(Transform sender, int damage, DamageInfo damageInfo)
		{
			if (m_SndDamage != null)
			{
				Debug.Log("SND Damged by Caltrap!");
				m_SndDamage.PlayEvent();
			}
			if (m_noneElemental)
			{
				m_mine.Despawn();
			}
			else
			{
				// This path runs only when m_noneElemental is false; a hit from an element whose
				// flag is off leaves the mine in place.
				CheckForElementalDespawn(damageInfo.elementalType);
			}
		}

		private void CheckForElementalDespawn(ElementalType type)
		{
			switch (type)
			{
				case ElementalType.Fire:
					if (m_fire)
					{
						m_mine.Despawn();
					}
					break;
				case ElementalType.Ice:
					if (m_ice)
					{
						m_mine.Despawn();
					}
					break;
				case ElementalType.Electricity:
					if (m_electricity)
					{
						m_mine.Despawn();
					}
					break;
				case ElementalType.Poison:
					if (m_poison)
					{
						m_mine.Despawn();
					}
					break;
				// Element types not listed above never despawn the mine.
				default:
					break;
			}
		}

		public bool CanRumble()
		{
			return false;
		}

		public int GetHealth()
		{
			return 0;
		}
	}
}
