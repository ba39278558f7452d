/*
 * On entering the state, keeps the current target if it is valid, otherwise tries to switch to
 * another valid one, and when none exists sends the body into the inspector-chosen state unless it
 * is in the Puzzle state.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Checks if the target is alive and valid to be fought. If not then switched target and enter the new state
    public class CheckForValidTargetAFSM : AIStateMachineBehaviour
    {
        [Header("State Settings")]
        [Tooltip("What State you want to enter when this is true")]
        [SerializeField] AIStateMachineBody.AIState m_stateChangeWhenNoValidTarget;
        
        [Header("Combat")]
        [SerializeField] bool m_broadCastCombat;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // A missing body ends the check without logging anything.
            if (body == null)
            {
                return;
            }

            if (!body.HasValidEnemyTarget())
            {
                // A state change is made only when retargeting also fails; the Follow setting
                // casts the body to AIStateMachineBodyCompanion, so it needs a companion body.
                if (!body.ChangeToValidEnemyTarget())
                {
                    // While the body is in the Puzzle state, its state is left untouched whatever
                    // the setting.
                    if (body.GetCurrentState() == AIStateMachineBody.AIState.Puzzle)
                    {
                        // Do nothing
                    }
                    else if (m_stateChangeWhenNoValidTarget == AIStateMachineBody.AIState.Idle)
                    {
                        body.Idle();
                    }
                    else if (m_stateChangeWhenNoValidTarget == AIStateMachineBody.AIState.Combat)
                    {
                        // The broadcast flag is forwarded only on the Combat path.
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
                    else if (m_stateChangeWhenNoValidTarget == AIStateMachineBody.AIState.Follow)
                    {
                        (body as AIStateMachineBodyCompanion).Follow();
                    }
                }
            }
        }
    }
}
