/*
 * On entering the state, tries to retarget the body to its closest enemy, and only when that fails
 * sends the body into the state chosen in the inspector.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Changes the target to one of the closer encounters if he has any. Else just switches to a new state
    public class ChangeToClosestEnemyAFSM : AIStateMachineBehaviour
    {
        [Header("State Settings")]
        [Tooltip("What State you want to enter when this is true")]
        [SerializeField] AIStateMachineBody.AIState m_stateChangeWhenNoValidTarget;

        [Header("Combat")]
        [SerializeField] bool m_broadCastCombat;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // ChangeTargetToClosest returning true means a new target was taken, and the current
            // animator state then keeps running.
            if (!body.ChangeTargetToClosest())
            {
                // Maps the chosen state onto a body call; any other value, such as Follow or
                // Puzzle, has no branch and does nothing here.
                if (m_stateChangeWhenNoValidTarget == AIStateMachineBody.AIState.Idle)
                {
                    body.Idle();
                }
                else if (m_stateChangeWhenNoValidTarget == AIStateMachineBody.AIState.Combat)
                {
                    // The broadcast flag is passed on only when the fallback is Combat.
                    body.Combat(m_broadCastCombat);
                }
                else if (m_stateChangeWhenNoValidTarget == AIStateMachineBody.AIState.Flee)
                {
                    body.Flee();
                }
                else if (m_stateChangeWhenNoValidTarget == AIStateMachineBody.AIState.Patrol)
                {
                    body.Patrol();
                }
            }
        }
    }
}
