/*
 * Draws one pooled health bar that tracks a CombatHandler on screen. Activate binds the handler,
 * picks the human, dragon or turret visuals and subscribes to its health, death, revive and
 * visibility events, and FreeHealthBar undoes all of it. Each frame the bar moves to the target's
 * screen position, and a red trailing fill drains after a delay toward the green fill for current
 * health. A red value of zero marks the bar as spent: Show then does nothing and the bar stays
 * hidden.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;

    public class EnemyHealthBar : MonoBehaviour
    {
        public bool isActive {
            get { return m_isActive; }
        }

        private float normalizedLife {
            get { return m_combatHandler.CurrentHealthbar/ m_combatHandler.HealthBarMax; }
        }
        /// <summary>
        /// Red trailing value as a fraction of the handler's maximum.
        /// </summary>
        private float normalizedRedLife {
            get { return m_redHealth / m_combatHandler.HealthBarMax; }
        }

        /// <summary>
        /// Health units the red fill drains per second once the delay has elapsed.
        /// </summary>
        [SerializeField]
        private float m_redHealthBarSpeed = 0.5f;
        [SerializeField]
        private float m_redHealthBarDelay = 0.5f;

        [HideInInspector]
        private Transform m_objectToFollow;
        [HideInInspector]
        private bool m_isActive;
        private CombatHandler m_combatHandler;

        [SerializeField]
        private GameObject m_humanHealthBar;
        [SerializeField]
        private GameObject m_dragonHealthBar;
        [SerializeField]
        private GameObject m_turretHealthBar;
        [SerializeField]
        private Image[] m_enemyHealthTakedamageRed;
        [SerializeField]
        private Image[] m_enemyHealthFilledGreen;

        /// <summary>
        /// Counts down before the red fill starts draining; OnHealthChanged re-arms it.
        /// </summary>
        private float m_redHealthBarDelayTimer;
        private CombatHandler.HealthBarType m_healthBarType;
        private float m_redHealth;

        /// <summary>
        /// Shadows Component.gameObject with a reference cached in Awake.
        /// </summary>
        [System.NonSerialized]
        public GameObject gameObject;

        private void Awake()
        {
            gameObject = base.gameObject;
        }

        /// <summary>
        /// Fraction of the handler's maximum for any amount, e.g. 50 of 200 gives 0.25.
        /// </summary>
        float newNormalizedLife(float changeAmmount)
        {
            return (changeAmmount) / (m_combatHandler.HealthBarMax);
        }

        public void Activate(CombatHandler combatHandler, CombatHandler.HealthBarType healthBarType)
        {
            m_isActive = true;
            m_combatHandler = combatHandler;
            m_healthBarType = healthBarType;
            // Each of these five subscriptions is removed in FreeHealthBar.
            m_combatHandler.OnHealthChanged += OnHealthChanged;
            m_combatHandler.OnDeath += Hide;
            m_combatHandler.OnRevive += Show;
            m_combatHandler.OnVisible += Show;
            m_combatHandler.OnInvisible += Hide;
            m_objectToFollow = m_combatHandler.gameObject.transform;

            switch (healthBarType)
            {
                case CombatHandler.HealthBarType.HUMAN:
                    m_humanHealthBar.SetActive(true);
                    m_dragonHealthBar.SetActive(false);
                    m_turretHealthBar.SetActive(false);
                    break;
                case CombatHandler.HealthBarType.DRAGON:
                    m_humanHealthBar.SetActive(false);
                    m_dragonHealthBar.SetActive(true);
                    m_turretHealthBar.SetActive(false);
                    break;
                case CombatHandler.HealthBarType.TURRET:
                    m_humanHealthBar.SetActive(false);
                    m_dragonHealthBar.SetActive(false);
                    m_turretHealthBar.SetActive(true);
                    break;
                default:
                    break;
            }

            m_redHealth = m_combatHandler.CurrentHealthbar;
            // The fill arrays are indexed by the numeric value of the bar type, so their order
            // must follow the HealthBarType values.
            m_enemyHealthTakedamageRed[(int)m_healthBarType].fillAmount = newNormalizedLife(m_combatHandler.CurrentHealthbar);
            m_enemyHealthFilledGreen[(int)m_healthBarType].fillAmount = newNormalizedLife(m_combatHandler.CurrentHealthbar);

            // Show runs first and shows the bar when red health is positive; if the handler does
            // not display health bars, the bar is turned off straight away.
            Show();

            if (!m_combatHandler.displayHealthBar)
            {
                Hide();
            }
        }

        private void Update()
        {
            if (m_objectToFollow != null)
            {
                // The target position is raised by healthBarHeight world units before it is
                // projected through Camera.main.
                Vector3 overlay = Vector3.up * m_combatHandler.healthBarHeight;
                transform.position = Camera.main.WorldToScreenPoint(m_objectToFollow.position + overlay);
            }

            // The red fill moves only while it is above current health; healing above it leaves it
            // where it is.
            if (m_combatHandler != null && m_redHealth > m_combatHandler.CurrentHealthbar)
            {
                if (m_redHealthBarDelayTimer > 0)
                {
                    m_redHealthBarDelayTimer -= Time.deltaTime;
                }
                else
                {
                    m_redHealth -= (m_redHealthBarSpeed) * Time.deltaTime;
                    
                    // The clamp stops the drain at current health, never below 0: with red 80,
                    // current 50 and speed 0.5, red reaches 50 after 60 seconds of draining.
                    m_redHealth = Mathf.Clamp(m_redHealth, Mathf.Max(0f, m_combatHandler.CurrentHealthbar), m_combatHandler.HealthBarMax);
                    m_enemyHealthTakedamageRed[(int) m_healthBarType].fillAmount = normalizedRedLife;
                    // Red can reach zero only when current health is at or below 0, and then the
                    // bar hides.
                    if (m_redHealth == 0)
                    {
                        Hide();
                    }
                }
            }
        }

        public void OnHealthChanged(int newHealth, int oldHealth)
        {
            // A spent bar (red 0) restarts its trail from the new health.
            if (m_redHealth == 0)
            {
                m_redHealth = newHealth;
                m_enemyHealthTakedamageRed[(int)m_healthBarType].fillAmount = normalizedRedLife;
            }

            // The delay is re-armed only when red is not above current health, so a hit during a
            // drain does not restart it.
            if (m_redHealth <= m_combatHandler.CurrentHealthbar)
            {
                m_redHealthBarDelayTimer = m_redHealthBarDelay;
            }
            
            m_enemyHealthFilledGreen[(int)m_healthBarType].fillAmount = newNormalizedLife(newHealth);
        }

        public CombatHandler GetCombatHandler()
        {
            return m_combatHandler;
        }

        public void FreeHealthBar()
        {
            m_objectToFollow = null;
            // With red at zero, Show does nothing until Activate sets it again.
            m_redHealth = 0;
            m_isActive = false;

            if (m_combatHandler != null)
            {
                m_combatHandler.OnHealthChanged -= OnHealthChanged;
                m_combatHandler.OnDeath -= Hide;
                m_combatHandler.OnRevive -= Show;
                m_combatHandler.OnVisible -= Show;
                m_combatHandler.OnInvisible -= Hide;
                m_combatHandler = null;
            }
            Hide();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            // Zero red health keeps a freed or emptied bar hidden even on revive or visibility
            // events.
            if (m_redHealth > 0)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
