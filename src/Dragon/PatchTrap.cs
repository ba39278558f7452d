/*
 * Keeps a destructible trap alive under a parent that holds a PlayerDragonCombatHandler and shows
 * its health on the enemy health bar. Enabling refills health and registers the bar. Each hit
 * lowers health and plays a sound. At zero or below the trap unregisters, deactivates and reports
 * TrapDestroyed(revive: true) to the parent handler; otherwise it plays the hit animation.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class PatchTrap : MonoBehaviour, IDamageable
	{
		[SerializeField]
		[ReadOnly]
		private int m_currentHealth;

		[SerializeField]
		protected float m_healthBarHeight = 3f;

		[SerializeField]
		private int m_maxHealth = 50;

		private PlayerDragonCombatHandler m_patchCombat;

		private Animator m_trapAnimator;

		/// <summary>
		/// The trigger name is hashed once per instance so each hit sets the trigger by id.
		/// </summary>
		private int m_animHitID = Animator.StringToHash("Hit");

		[SerializeField]
		private PostFabricEvent m_sndNetHit;

		[SerializeField]
		private PostFabricEvent m_sndNetDestroy;

		public Action<int, int> OnWasHit;

		public float healthBarHeight => m_healthBarHeight;

		public float CurrentHealth => (float)m_currentHealth;

		public float MaxHealth => (float)m_maxHealth;

		private void Awake()
		{
			// Requires the trap to have a parent transform when it wakes.
			m_patchCombat = base.transform.parent.GetComponent<PlayerDragonCombatHandler>();
			m_trapAnimator = base.transform.GetComponent<Animator>();
		}

		private void OnEnable()
		{
			m_currentHealth = m_maxHealth;
			DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager.Register(this);
		}

		public void SetActive(bool active)
		{
			base.gameObject.SetActive(active);
			if (!active)
			{
				DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager.Unregister(this);
			}
		}

		public bool ConsumeSender(DamageInfo damageInfo)
		{
			return true;
		}

		public void OnHit(Transform sender, int damage, DamageInfo damageInfo)
		{
			if (OnWasHit != null)
			{
				// Listeners get (health after, health before); for max 50 and damage 20 that is
				// (30, 50). Health is not clamped, so it can go below zero.
				OnWasHit(m_currentHealth - damage, m_currentHealth);
			}
			m_currentHealth -= damage;
			if (m_sndNetHit != null)
			{
				m_sndNetHit.PlayEvent();
			}
			if (m_currentHealth <= 0)
			{
				if (m_sndNetDestroy != null)
				{
					m_sndNetDestroy.PlayEvent();
				}
				DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager.Unregister(this);
				SetActive(active: false);
				m_patchCombat.TrapDestroyed(revive: true);
			}
			else
			{
				m_trapAnimator.SetTrigger(m_animHitID);
			}
		}

		public bool CanRumble()
		{
			return true;
		}

		private void OnDestroy()
		{
			if (DragonGlobalAccessor.DragonGameUIManager != null && DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager != null)
			{
				// Passes the parent combat handler, not this trap, to Unregister.
				DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager.Unregister((CombatHandler)m_patchCombat);
			}
		}

		public int GetHealth()
		{
			return m_currentHealth;
		}
	}
}
