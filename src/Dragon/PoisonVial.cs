/*
 * A destructible vial reports its damage and destruction to a linked combat handler. OnEnable
 * restores it to unbroken, with the idle effect shown and the collider on. Breaking it, through
 * TriggerAction or BreakIt, hides the idle effect, turns off the collider and notifies the
 * handler.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class PoisonVial : DragonDestructible {

        [SerializeField] EnemyDragonCombatHandler m_combatHandler;
        [SerializeField] VFXObject m_hitVFX;
		[SerializeField] GameObject m_idleVFX;
        bool m_isBroken;
        [SerializeField] bool m_canTakeDamage = true;

		protected override void OnEnable() {
			base.OnEnable();
			if( m_idleVFX != null ) {
				m_idleVFX.SetActive( true );
			}
			IsBroken = false;
			TriggerReset();
			OnUntriggered();
            m_collider.enabled = true;
		}

        public void SetCanTakeDmg(bool state) {
            // Re-enabling is refused once health is gone, while disabling always applies.
            if (state && m_health > 0) {
                m_collider.enabled = state;
                m_canTakeDamage = state;
            }
            else if (!state) {
                m_collider.enabled = state;
                m_canTakeDamage = state;
            }
        }

        public bool IsBroken {
            get { return m_isBroken; }
            set { m_isBroken = value; }
        }

        public bool CanTakeDamage {
            get { return m_canTakeDamage; }
            set { m_canTakeDamage = value; }
        }

        protected override void TriggerAction()
        {
            base.TriggerAction();
            IsBroken = true;
			if( m_idleVFX != null ) {
				m_idleVFX.SetActive( false );
			}
			m_collider.enabled = false;
			if ( m_combatHandler != null ) {
                m_combatHandler.PoisonnVialDestroyed();
                m_combatHandler.TriggerPoisonvialDestroyed(transform);
            }
        }

        public void BreakIt() {
            TriggerAction();
        }

        public override void Hurt(float damage, DamageInfo damageInfo) {
            if (CanTakeDamage) {
				float oldHealth = Health;
				base.Hurt(damage, damageInfo);
				// If IsBroken is true after the hit, the handler receives the health held before
				// it instead of the raw damage. For example, 30 damage against 10 remaining
				// reports 10.
				if ( !IsBroken ) {
					PlayHitVFX();
					m_combatHandler.PoisionVialHurt(damage);
				}
				else {
					m_combatHandler.PoisionVialHurt(oldHealth);
				}
            }
		}

		/// <summary>
		/// Applies damage even when CanTakeDamage is false, and does not report to the combat
		/// handler.
		/// </summary>
		public void RemoveImmunityHurt( float damage, DamageInfo damageInfo ) {
			base.Hurt( damage, damageInfo );
			if ( !IsBroken ) {
				PlayHitVFX();
			}
		}

		protected virtual void PlayHitVFX() {
			m_vfxInstance = VFXPool.Instance.GetFromPool( m_hitVFX, true );
			m_vfxInstance.transform.position = transform.position;
			m_vfxInstance.Play();
		}
	}
}
