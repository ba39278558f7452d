/*
 * Shows a screen-space health bar for a PatchTrap with two fills: a green one that jumps to the
 * trap's health on each hit, and a red one that waits out a delay and then drains toward the green
 * one, so recent damage stays visible for a moment. Activate binds the bar to a trap and
 * subscribes to its hit event. Update keeps the bar above the trap and animates the red fill.
 * FreeHealthBar unbinds and hides the bar, and it also runs when the game-over sequence starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class PatchTrapHealthBar : MonoBehaviour
    {
        [SerializeField] private float m_redHealthBarSpeed = 0.5f;
        [SerializeField] private float m_redHealthBarDelay = 0.5f;
        [SerializeField] Image m_enemyHealthTakedamageRed = null;
        [SerializeField] Image m_enemyHealthFilledGreen = null;

        private float m_redHealthBarDelayTimer;
        private float m_redHealth;
        /// <summary>
        /// Hides the inherited gameObject property with a field that Awake fills, so Activate and
        /// FreeHealthBar read the cached field.
        /// </summary>
        [NonSerialized]
        public new GameObject gameObject;
        [HideInInspector]
        private Transform m_objectToFollow;
        [HideInInspector]
        private bool m_isActive;
        private PatchTrap m_patchTrap;

        public bool isActive { get { return m_isActive; } }

        /// <summary>
        /// Red health as a fraction of max health; with MaxHealth 100 and m_redHealth 40 this is
        /// 0.4. It needs a bound trap.
        /// </summary>
        private float normalizedRedLife { get { return m_redHealth / m_patchTrap.MaxHealth; } }

        private void Awake()
        {
            gameObject = base.gameObject;
        }

        private void Start()
        {
            if (DragonGlobalAccessor.DragonGame != null)
            {
                // Removing the handler before adding it means the handler is never attached twice.
                DragonGlobalAccessor.DragonGame.OnGameOverStart -= FreeHealthBar;
                DragonGlobalAccessor.DragonGame.OnGameOverStart += FreeHealthBar;
            }
        }

        private void OnDestroy()
        {
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnGameOverStart -= FreeHealthBar;
            }
        }

        private float newNormalizedLife(float changeAmmount)
        {
            return (changeAmmount / m_patchTrap.MaxHealth);
        }

        public void Activate(PatchTrap patchTrap)
        {
            m_isActive = true;

            m_patchTrap = patchTrap;
            m_patchTrap.OnWasHit += OnHealthChanged;

            m_objectToFollow = patchTrap.gameObject.transform;
            gameObject.SetActive(true);

            // Red health starts equal to current health, so nothing drains until the trap loses
            // health.
            m_redHealth = m_patchTrap.CurrentHealth;
            
            m_enemyHealthTakedamageRed.fillAmount = newNormalizedLife(m_patchTrap.CurrentHealth);
            m_enemyHealthFilledGreen.fillAmount = newNormalizedLife(m_patchTrap.CurrentHealth);
        }

        private void Update()
        {
            if (m_objectToFollow != null)
            {
                Vector3 offset = Vector3.up * m_patchTrap.healthBarHeight;
                transform.position = Camera.main.WorldToScreenPoint(m_objectToFollow.position + offset);
            }

            if (m_patchTrap != null)
            {
                // The red fill drains only while it sits above the trap's current health, and only
                // after the delay timer has run out.
                if (m_redHealth > m_patchTrap.CurrentHealth)
                {
                    if (m_redHealthBarDelayTimer > 0.0f)
                    {
                        m_redHealthBarDelayTimer -= Time.deltaTime;
                    }
                    else
                    {
                        m_redHealth -= m_redHealthBarSpeed * Time.deltaTime;
                        // The clamp stops the drain at current health and never below zero. With
                        // red at 50, current health at 45 and a speed of 0.5, red falls by 0.5 per
                        // second and stops at 45.
                        m_redHealth = Mathf.Clamp(m_redHealth, Mathf.Max(0.0f, m_patchTrap.CurrentHealth), m_patchTrap.MaxHealth);

                        m_enemyHealthTakedamageRed.fillAmount = normalizedRedLife;
                    }
                }
            }
        }

        public void OnHealthChanged(int newHealth, int oldHealth)
        {
            if (m_redHealth == 0.0f)
            {
                // Bar was reset, snap to new hp;
                m_redHealth = newHealth;
                m_enemyHealthTakedamageRed.fillAmount = normalizedRedLife;
            }

            // The delay timer restarts only when the red value is not above the trap's current
            // health at the time of the hit.
            if (m_redHealth <= m_patchTrap.CurrentHealth)
            {
                m_redHealthBarDelayTimer = m_redHealthBarDelay;
            }

            // Green uses the newHealth argument passed by the event, not the trap's CurrentHealth.
            m_enemyHealthFilledGreen.fillAmount = newNormalizedLife(newHealth);
        }

        public void FreeHealthBar()
        {
            m_objectToFollow = null;
            // A zero red value is the marker that OnHealthChanged checks, so the red fill snaps to
            // the next health value it receives.
            m_redHealth = 0.0f;
            m_isActive = false;

            if(m_patchTrap != null)
            {
                m_patchTrap.OnWasHit -= this.OnHealthChanged;
                m_patchTrap = null;
            }

            gameObject.SetActive(false);
        }
    }
}
