/*
 * After entering the state, checks on a timer whether the body is aiming at its target, and on the
 * first check that succeeds launches a combo or a charge attack. IsAiming and m_timePassed are
 * reset on entry and together gate the update loop, so at most one attack starts per visit to the
 * state.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Checks if the character is Aiming at the target. Then starts attack
    public class CheckIfAimingAtTargetToAttackAFSM : AIStateMachineBehaviour
    {
        [Header("Combo Attack Settings")]
        [Tooltip("Check if you want the character todo a Combo Attack")]
        [SerializeField] bool m_canDoComboAttack;
        [Tooltip("What Combo Level the attack will have")]
        [Range(0, 2)]
        [SerializeField] int m_comboLevel;

        [Header("Charge Attack Settings")]
        [Tooltip("Check if you want the character todo a Charge Attack")]
        [SerializeField] bool m_canDoChargeAttack;

        [Header("Settings for when both are on")]
        [Tooltip("How Many out of 10 will be Combo attacks")]
        [SerializeField][Range(1, 9)] int m_outcomebetweenComboAndCharge;

        bool IsAiming = false;
        float m_timePassed = 0;

        [Header("Time Settings")]
        [Range(0, 10)]
        [SerializeField] float m_timeBetweenChecks = 1;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            IsAiming = true;
            m_timePassed = 0;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            m_timePassed += Time.deltaTime;

            // A check runs only once more than m_timeBetweenChecks seconds have built up; with the
            // default 1, the first check comes just over a second after entry.
            if (IsAiming && m_timePassed > m_timeBetweenChecks)
            {
                m_timePassed = 0;

                if (body.IsAimingAtTarget())
                {
                    if (m_canDoComboAttack && m_canDoChargeAttack)
                    {
                        if (Random.Range(1, 10) <= m_outcomebetweenComboAndCharge)
                        {
                            body.ComboAttack(m_comboLevel);
                        }
                        else
                        {
                            body.ChargeAttack();
                        }
                    }
                    else if (m_canDoChargeAttack)
                    {
                        body.ChargeAttack();
                    }
                    else if (m_canDoComboAttack)
                    {
                        body.ComboAttack(m_comboLevel);
                    }

                    // Cleared even when neither attack kind is enabled, which stops further checks
                    // until the state is entered again.
                    IsAiming = false;
                }
            }
        }
    }
}
