/*
 * Animator state behaviour that makes the body attack once it reaches its movement goal, using a
 * combo attack, a charge attack or a random pick between them according to the inspector flags. An
 * entry roll against m_chanceOfTriggering decides whether the visit takes part at all. With
 * m_onUpdate set, entering arms m_moving, and the first interval check that finds the goal reached
 * tries one attack and disarms it. The enter and exit hooks can also attack, but only while
 * m_moving is still armed.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class CheckReachCombatTargetToAttackAFSM : AIStateMachineBehaviour
    {

        [Header("State Settings")]
        [SerializeField]
        private bool m_onEnter;
        [SerializeField]
        private bool m_onExit;

        [Header("Time Settings")]
        [Range(0, 10)]
        [SerializeField]
        private float m_timeBetweenChecks = 1;

        [Header("Chance Settings")]
        [Range(0, 10)]
        [SerializeField]
        private int m_chanceOfTriggering = 10;

        [SerializeField]
        private bool m_onUpdate = true;


        [Header("Combo Attack Settings")]
        [Tooltip("Check if you want the character todo a Combo Attack")]
        [SerializeField]
        private bool m_canDoComboAttack;

        [Tooltip("What Combo Level the attack will have")]
        [Range(0, 3)]
        [SerializeField]
        private int m_comboLevel;


        [Header("Charge Attack Settings")]
        [Tooltip("Check if you want the character todo a Charge Attack")]
        [SerializeField]
        private bool m_canDoChargeAttack;

        [Header("Settings for when both are on")]
        [Tooltip("How Many out of 10 will be Combo attacks")]
        [Range(1, 9)]
        [SerializeField]
        private int m_outcomebetweenComboAndCharge;



        /// <summary>
        /// Armed on entry when the roll passes with m_onUpdate set, and cleared once an attack has
        /// been tried at the goal; it keeps its value between visits, which is what the entry check
        /// reads.
        /// </summary>
        private bool m_moving;


        private float m_timePassed;

        private bool m_outcome;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);


            // The draw is 1 to 9, so the default 10, and also 9, always pass, while 5 passes on 5
            // of 9 entries.
            m_outcome = Random.Range(1, 10) <= m_chanceOfTriggering;

            // This runs before m_moving is armed below, so it only fires when an earlier visit
            // left m_moving true, for example one that exited before reaching the goal.
            if (m_onEnter && m_outcome && m_moving)
            {
                if (body.HasReachedGoal())
                {
                    if (m_canDoChargeAttack && m_canDoComboAttack)
                    {
                        // The entry path reuses the entry roll instead of rolling again; with
                        // m_outcomebetweenComboAndCharge at 3, draws 1 to 3 pick the combo and 4
                        // to 9 the charge.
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
                    m_moving = false;
                }
            }

            // A failed entry roll leaves m_moving as it was and skips every update and exit attack
            // of this visit.
            if(m_onUpdate && m_outcome)
            {
                m_moving = true;
                m_timePassed = 0;
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);
            if (m_onUpdate && m_outcome)
            {
                m_timePassed += Time.deltaTime;
                if (m_timePassed > m_timeBetweenChecks)
                {
                    m_timePassed = 0;
                    // Once disarmed, checks do nothing until the next entry arms m_moving again.
                    if (m_moving)
                    {
                        if (body.HasReachedGoal())
                        {
                            if (m_canDoChargeAttack && m_canDoComboAttack)
                            {
                                // The update path rolls m_chanceOfTriggering a second time, so
                                // with 5 both rolls together pass on 25 of 81 visits.
                                if (Random.Range(1, 10) <= m_chanceOfTriggering)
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
                            }
                            else if (m_canDoChargeAttack)
                            {
                                if (Random.Range(1, 10) <= m_chanceOfTriggering)
                                {
                                    body.ChargeAttack();
                                }
                            }
                            else if (m_canDoComboAttack)
                            {
                                if (Random.Range(1, 10) <= m_chanceOfTriggering)
                                {
                                    body.ComboAttack(m_comboLevel);
                                }
                            }
                            // Cleared even when the second roll fails, so each arming gets a
                            // single attempt at the goal.
                            m_moving = false;
                        }
                    }
                }
            }

        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            // Acts only when no update check has yet found the goal reached, and rolls the chance
            // again as the update path does.
            if (m_onExit && m_outcome && m_moving)
            {
                if (body.HasReachedGoal())
                {
                    if (m_canDoChargeAttack && m_canDoComboAttack)
                    {
                        if (Random.Range(1, 10) <= m_chanceOfTriggering)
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
                    }
                    else if (m_canDoChargeAttack)
                    {
                        if (Random.Range(1, 10) <= m_chanceOfTriggering)
                        {
                            body.ChargeAttack();
                        }
                    }
                    else if (m_canDoComboAttack)
                    {
                        if (Random.Range(1, 10) <= m_chanceOfTriggering)
                        {
                            body.ComboAttack(m_comboLevel);
                        }
                    }
                    m_moving = false;
                }
            }
        }

    }
}
