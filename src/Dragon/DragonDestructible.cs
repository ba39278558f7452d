/*
 * Breakable world object: hits arrive through OnHit or Hurt and lower m_health, and when health
 * first reaches zero TriggerAction plays a pooled destroy effect at the object and OnTriggered
 * fires the configured events. m_triggered keeps that from running twice, and while it is set
 * m_collider stays off when the object is enabled again. Subclasses bring the object back with
 * TriggerReset, which stops the effect, restores full health through OnUntriggered and switches
 * the collider on again.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Something in the world that the characters can break. Hits take health; at zero the action
    /// is triggered once (destroy VFX and the configured events) until the destructible is reset.
    /// </summary>
    public class DragonDestructible : MonoBehaviour, IDamageable
    {
        [Header("Health")]
        [SerializeField]
        private float m_initialHealth = 1f;

        /// <summary>
        /// Current health, set to m_initialHealth in Awake and kept at zero or above by Hurt.
        /// </summary>
        protected float m_health;

        [SerializeField]
        protected Collider m_collider;

        [Header("Destruction")]
        [SerializeField]
        private VFXObject m_destroyVFX = null;

        [SerializeField]
        private TriggerEvent[] m_eventsOnDestroyed = null;

        [SerializeField]
        private bool m_consumeProjectiles = true;

        protected VFXObject m_vfxInstance;

        [Header("Audio")]
        [SerializeField]
        private string m_audioDragonInteract = string.Empty;

        /// <summary>
        /// Stays 0 when no event name is set, which PlayAudio treats as no sound.
        /// </summary>
        protected int m_audioDragonInteractID;

        /// <summary>
        /// Set on the first drop to zero and cleared only by OnUntriggered.
        /// </summary>
        private bool m_triggered;

        public float InitialHealth
        {
            get { return m_initialHealth; }
        }

        public float Health
        {
            get { return m_health; }
        }

        protected virtual void Awake()
        {
            // Falls back to a collider on this object when none is assigned.
            if (m_collider == null)
            {
                m_collider = GetComponent<Collider>();
            }
            m_health = m_initialHealth;
            if (!string.IsNullOrEmpty(m_audioDragonInteract))
            {
                m_audioDragonInteractID = Fabric.EventManager.GetIDFromEventName(m_audioDragonInteract);
            }
        }

        protected virtual void OnEnable()
        {
            if (m_collider != null)
            {
                // A destructible already broken keeps its collider off when it is switched back
                // on.
                m_collider.enabled = !m_triggered;
            }
        }

        protected virtual void OnDisable()
        {
            // The pooled destroy effect goes back to its pool when this object is switched off.
            if (m_vfxInstance != null)
            {
                m_vfxInstance.Stop();
                // Dropping the reference keeps a later TriggerReset or OnDisable from stopping it
                // again.
                m_vfxInstance = null;
            }
        }

        public virtual void OnHit(Transform sender, int amount, DamageInfo damageInfo)
        {
            // Once health is zero, further hits play no sound and deal no damage.
            if (m_health > 0)
            {
                PlayAudio(m_audioDragonInteractID);
                Hurt(amount, damageInfo);
            }
        }

        /// <summary>
        /// damageInfo may be null (environment damage such as a rolling dragon).
        /// </summary>
        public virtual void Hurt(float damage, DamageInfo damageInfo)
        {
            if (m_health <= 0)
            {
                return;
            }
            // Example: health 1 hit for 3 gives -2, clamped to 0, and the action triggers.
            m_health -= damage;
            if (m_health <= 0)
            {
                m_health = 0;
                TriggerAction();
            }
        }

        protected virtual void TriggerAction()
        {
            if (m_triggered)
            {
                return;
            }
            m_triggered = true;
            // The effect is optional; the events in OnTriggered still run without it.
            if (m_destroyVFX != null && VFXPool.Instance != null)
            {
                m_vfxInstance = VFXPool.Instance.GetFromPool(m_destroyVFX, true);
                if (m_vfxInstance != null)
                {
                    m_vfxInstance.transform.position = transform.position;
                    m_vfxInstance.Play();
                }
            }
            OnTriggered();
        }

        protected virtual void OnTriggered()
        {
            if (m_eventsOnDestroyed == null)
            {
                return;
            }
            for (int i = 0; i < m_eventsOnDestroyed.Length; i++)
            {
                if (m_eventsOnDestroyed[i] != null)
                {
                    // Each event receives this object's collider and game object.
                    m_eventsOnDestroyed[i].Trigger(m_collider, gameObject);
                }
            }
        }

        /// <summary>
        /// Makes the destructible whole again: full health and ready to trigger.
        /// </summary>
        protected virtual void OnUntriggered()
        {
            m_triggered = false;
            m_health = m_initialHealth;
        }

        protected void TriggerReset()
        {
            if (m_vfxInstance != null)
            {
                m_vfxInstance.Stop();
                m_vfxInstance = null;
            }
            // Health and the flag are restored before the collider is enabled again.
            OnUntriggered();
            if (m_collider != null)
            {
                m_collider.enabled = true;
            }
        }

        protected void PlayAudio(int eventID)
        {
            if (eventID != 0 && Fabric.EventManager.Instance != null)
            {
                Fabric.EventManager.Instance.PostEvent(eventID, Fabric.EventAction.PlaySound, null, gameObject);
            }
        }

        public virtual bool ConsumeSender(DamageInfo damageInfo)
        {
            // The answer ignores damageInfo and depends only on the serialized setting.
            return m_consumeProjectiles;
        }

        public virtual bool CanRumble()
        {
            // A broken destructible reports false.
            return m_health > 0;
        }
    }
}
