/*
 * Drives the parent animator of one HUD heart whose fill the heart display sets with SetImage,
 * from 0 for empty to 4 for full. m_imageIndex keeps the last fill so a rise to full can play a
 * heal. Each trigger set also resets competing triggers, so a stale damage or heal trigger does
 * not fire afterwards. Unlocking blocks damage and heal animations until CanPlayDamageAnim or
 * locking clears the flag.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PlayerHeartIcon : SetImageFromIndex
    {
        [SerializeField]
        private Animator m_parentAnimator;

        private bool m_isUnlocking;
        private bool m_canPlayDamageAnim;

        /// <summary>
        /// Shared by every heart instance; TakeDamage does nothing while it is above zero.
        /// </summary>
        public static int HeartsPlayingDamageAnimation = 0;

        /// <summary>
        /// Starts full, so the first SetImage(4) does not count as a heal.
        /// </summary>
        private int m_imageIndex = 4;

        private int m_animDamageTakenID = Animator.StringToHash("Damage Taken");
        private int m_animUnlockedID = Animator.StringToHash("Unlocked");
        private int m_animNewlyUnlockedID = Animator.StringToHash("Newly Unlocked");
        private int m_animHeartHealedID = Animator.StringToHash("Heart Healed");


        private void OnEnable()
        {
            if (m_parentAnimator != null)
            {
                HUDCanPlayDamageAnimationBehaviour animBehaviour = m_parentAnimator.GetBehaviour<HUDCanPlayDamageAnimationBehaviour>();
                // Hands this heart to the state behaviour on the parent animator.
                animBehaviour.Initialise(this);
            }
        }

        public void TakeDamage()
        {
            // Damage plays only when m_isUnlocking is clear, the heart is not empty,
            // CanPlayDamageAnim has allowed it, and no heart's damage animation is running.
            if (m_isUnlocking || m_imageIndex == 0 || !m_canPlayDamageAnim || HeartsPlayingDamageAnimation > 0) return;

            if (m_parentAnimator != null)
            {
                m_parentAnimator.SetTrigger(m_animDamageTakenID);
                m_parentAnimator.ResetTrigger(m_animHeartHealedID);
            }
        }

        public void SetLockedState(bool locked)
        {
            if (!isActiveAndEnabled) return;

            // Locking resets the stored fill to full and clears the unlock flag, so a later full
            // refill of a locked heart plays no heal.
            if (locked)
            {
                m_imageIndex = 4;
                m_isUnlocking = false;
            }
            if (m_parentAnimator != null)
            {
                m_parentAnimator.SetBool(m_animUnlockedID, !locked);
            }
        }

        public void UnlockHeart(bool playUnlockAnim)
        {
            if (!isActiveAndEnabled) return;

            // Set before the animator calls so damage and heal requests are ignored during the
            // unlock; SetLockedState(true) or CanPlayDamageAnim clears it.
            m_isUnlocking = true;
            if (m_parentAnimator != null)
            {
                m_parentAnimator.SetBool(m_animUnlockedID, true);
                if (playUnlockAnim)
                {
                    m_parentAnimator.SetTrigger(m_animNewlyUnlockedID);
                    m_parentAnimator.ResetTrigger(m_animDamageTakenID);
                    m_parentAnimator.ResetTrigger(m_animHeartHealedID);
                }
            }
        }

        /// <summary>
        /// A heal plays only on a change into 4 from a lower fill. Example: 2 then 4 plays it,
        /// while 4 then 4 does not.
        /// </summary>
        public override void SetImage(int index)
        {
            base.SetImage(index);
            if (m_imageIndex != 4 && index == 4) HealHeart(); // Note: m_imageIndex is for the current heart and index is for the new heart
            m_imageIndex = index;
        }

        private void HealHeart() // Fully healed heart
        {
            if (m_isUnlocking) return;
            if (m_parentAnimator != null)
            {
                m_parentAnimator.SetTrigger(m_animHeartHealedID);
                m_parentAnimator.ResetTrigger(m_animDamageTakenID);
            }
        }

        public void CanPlayDamageAnim(bool canPlay)
        {
            // Also ends the unlock phase that was blocking damage and heal triggers.
            m_canPlayDamageAnim = canPlay;
            m_isUnlocking = false;
        }
    }
}
