/*
 * Boss version of the enemy dragon. At wake-up it copies one vial-damage setting to every poison
 * vial. Scripted damage can break the first intact vial or knock the boss out. On death it breaks
 * all vials and plays the free and revive animations in place of the enemy self-hit, and a hit it
 * lands plays a separate animation when the struck collider has a companion component.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonBossCombatHandler : EnemyDragonCombatHandler
    {
        [Header("Boss Combat Stats")]
        [SerializeField] bool m_canTakeVialDamage;
        public bool CanTakeVialDamage
        {
            get
            {
                return m_canTakeVialDamage;
            }
            set
            {
                m_canTakeVialDamage = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            for (int i = 0; i < m_poisonVials.Length; i++)
            {
                m_poisonVials[i].CanTakeDamage = CanTakeVialDamage;

            }
        }

        protected override void Initialise()
        {
            base.Initialise();
        }

        public override void ResetKnockOut()
        {
            base.ResetKnockOut();
        }

        public void TakeSpecialBossDamage(int damage, bool breakVial = false, bool isKnockout = false)
        {
            if (breakVial)
            {
                // BreakPoisionVial returns false for a vial that is already broken, so this loop
                // breaks only the first intact vial and then stops. With vials [broken, intact,
                // intact], only index 1 breaks.
                for (int i = 0; i < m_poisonVials.Length; i++)
                {
                    if (BreakPoisionVial(i))
                    {
                        break;
                    }
                }
            }

            if (isKnockout)
            {
                KnockOut();
            }
        }

        public override void KillCharacter()
        {
            // This does not call the base KillCharacter, so the enemy self-hit is skipped. All
            // vials are broken before the free and revive triggers fire.
            for (int i = 0; i < m_poisonVials.Length; i++)
            {
                m_poisonVials[i].BreakIt();
            }

            m_animatorController.triggerFree();
            m_animatorController.TriggerReviveAnimation();
        }

        protected override void TriggerHitGivenEvents(int damage, Collider other)
        {
            if (m_animatorController != null)
            {
                // Only the collider's own GameObject is searched for the companion component. The
                // OnHitGiven event is raised for both animation branches.
                if (other.GetComponent<AIStateMachineBodyCompanion>() != null)
                {
                    m_animatorController.triggerHitPlayer();
                }
                else
                {
                    m_animatorController.TriggerHitGivenAnimation();
                }
            }

            if (OnHitGiven != null)
            {
                OnHitGiven();
            }
        }
    }
}
