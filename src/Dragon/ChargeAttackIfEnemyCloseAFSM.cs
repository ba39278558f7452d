/*
 * While its state plays, checks once per m_timeBetweenChecks whether a target enemy is closer than
 * m_minDistance and, if so, starts a charge and immediately releases a charged attack. Entering
 * restarts the timer, so the first check comes a full interval after entry.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ChargeAttackIfEnemyCloseAFSM : AIStateMachineBehaviour, UsesAIMovement
    {
        [Header("Distance Settings")]
        [Range(0, 10)]
        [SerializeField]
        private float m_minDistance = 4;
        
        [Header("Time Settings")]
        [Range(0, 1)]
        [SerializeField]
        private float m_timeBetweenChecks = 1;

        private float m_timePassed;

        private AIMovement aiMovement;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            m_timePassed = 0;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);
            m_timePassed += Time.deltaTime;
            // While body tests false the timer is not reset and keeps growing, so the check runs
            // on the first frame body tests true.
            if (m_timePassed > m_timeBetweenChecks && body)
            {
                m_timePassed = 0;

                if (body.HasTargetEnemyCloserThanDistance(m_minDistance))
                {
                    body.ChargeAttack();
                    body.AttackCharged();
                }
            }
        }

        public void SetAiMovement(AIMovement aiMovement)
        {
            this.aiMovement = aiMovement;
        }
    }
}
