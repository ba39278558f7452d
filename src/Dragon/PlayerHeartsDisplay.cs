/*
 * Builds a row of heart icons for one exploration character and keeps them in step with that
 * character's health. Awake instantiates MAX_NUMBER_OF_HEARTS hearts and registers the display
 * with the game. RegisterWithPlayer must then run before any refresh, because m_statsToFollow
 * stays null until it binds the character's combat handler. Each heart holds 4 health points:
 * health changes refill the unlocked hearts and request damage animations, and max health changes
 * lock or unlock hearts.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PlayerHeartsDisplay : BaseObject
    {
        /// <summary>
        /// With 4 health per heart, this caps the displayed max health at 48.
        /// </summary>
        public static int MAX_NUMBER_OF_HEARTS = 12;

        private CombatHandler       m_statsToFollow;

        private PlayerHeartIcon[]   m_heartImagesUI         = new PlayerHeartIcon[MAX_NUMBER_OF_HEARTS];

        [SerializeField]
        private ExplorationCharacterType m_characterType;

        [SerializeField]
        private GameObject m_heart;

        public ExplorationCharacterType CharacterType
        {
            get { return m_characterType; }
        }

        /// <summary>
        /// Number of unlocked hearts from the last UpdateHeartCount; UpdateHealthCount only touches
        /// this many.
        /// </summary>
        private int     m_activeHeartImageCount;

        private Animator                m_animator;
        private FabricSoundBehavior     m_healthLowSoundBehaviour;
        private int                     m_animHealthLowID = Animator.StringToHash("Health Low");

        protected override void Awake()
        {
            base.Awake();
            for (int i = 0; i < MAX_NUMBER_OF_HEARTS; i++)
            {
                GameObject heart = Instantiate(m_heart, transform) as GameObject;
                m_heartImagesUI[i] = heart.GetComponentInChildren<PlayerHeartIcon>();
            }

            m_animator = GetComponent<Animator>();

            DragonGlobalAccessor.DragonGame.AddHeartDisplay(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_animator != null)
            {
                // Fetched on each enable so OnDisable can force-stop the health-low sound the
                // animator plays.
                m_healthLowSoundBehaviour = m_animator.GetBehaviour<FabricSoundBehavior>();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_healthLowSoundBehaviour != null)
            {
                m_healthLowSoundBehaviour.ForceStop();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_statsToFollow != null)
            {
                m_statsToFollow.OnHealthChanged -= UpdateHealthCount;
                m_statsToFollow.OnMaxHealthChanged -= OnMaxHeartsChanged;
            }
        }

        public void RegisterWithPlayer()
        {
            m_statsToFollow = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(m_characterType).GetCombatHandler();
            m_statsToFollow.OnHealthChanged -= UpdateHealthCount;
            m_statsToFollow.OnHealthChanged += UpdateHealthCount;

            m_statsToFollow.OnMaxHealthChanged -= OnMaxHeartsChanged;
            m_statsToFollow.OnMaxHealthChanged += OnMaxHeartsChanged;

            UpdateHeartCount(false);
            // Health Low is set for health 1 to 4, that is within the first heart's worth; it is
            // off at 0.
            m_animator.SetBool(m_animHealthLowID, m_statsToFollow.CurrentHealth > 0 && m_statsToFollow.CurrentHealth <= 4);
        }

        private void UpdateHealthCount(int newHealth, int oldHealth)
        {
            bool wasHealthLost = oldHealth > newHealth;

            for (int i = 0; i < m_activeHeartImageCount; i++)
            {
                // Heart i shows health minus 4·i, clamped to 0..4. Example: health 6 gives heart 0
                // = 4, heart 1 = 2 and heart 2 = 0.
                int healthInHeart = Mathf.Clamp(newHealth - i * 4, 0, 4);
                m_heartImagesUI[i].SetImage(healthInHeart);

                if (wasHealthLost)
                {
                    // Every active heart is asked; each heart's own checks and shared counter
                    // decide whether it animates.
                    m_heartImagesUI[i].TakeDamage();
                }
            }

            m_animator.SetBool(m_animHealthLowID, newHealth > 0 && newHealth <= 4);
        }

        private void OnMaxHeartsChanged(int amount)
        {
            UpdateHeartCount(true);
        }

        public void Refresh()
        {
            UpdateHeartCount(false);
        }

        private void UpdateHeartCount(bool playUnlockAnim)
        {
            m_activeHeartImageCount = 0;
            int health = m_statsToFollow.CurrentHealth;
            int maxHealth = m_statsToFollow.MaxHealth;
            // Walks down from the last heart, so only the highest unlocked heart gets the unlock
            // animation before playUnlockAnim is cleared. Example: max health 10 unlocks hearts 0
            // to 2 because 10 > 8, and only heart 2 may animate.
            for (int i = MAX_NUMBER_OF_HEARTS - 1; i >= 0; --i)
            {
                if (maxHealth > (i * 4))
                {
                    m_heartImagesUI[i].SetImage(Mathf.Clamp(health - i * 4, 0, 4));
                    m_heartImagesUI[i].UnlockHeart(playUnlockAnim);
                    playUnlockAnim = false;
                    m_activeHeartImageCount++;
                }
                else
                {
                    // Hearts beyond max health are drawn full and locked.
                    m_heartImagesUI[i].SetImage(4);
                    m_heartImagesUI[i].SetLockedState(true);
                }
            }
        }
    }
}
