/*
 * Polls every frame while the state plays and, once the body reports its goal reached, switches it
 * to the state chosen in the inspector.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Check if the AI has reached the flee point. if so then flee to a new point
    public class CheckForFleePointReachedAFSM : AIStateMachineBehaviour
    {
        [Header("State Settings")]
        [Tooltip("What State you want to enter when this is true")]
        [SerializeField] AIStateMachineBody.AIState m_stateChange;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            // Because this runs in OnStateUpdate, the switch call repeats each frame for as long
            // as HasReachedGoal stays true and the state is still playing.
            if (body.HasReachedGoal())
            {
                if (m_stateChange == AIStateMachineBody.AIState.Idle)
                {
                    body.Idle();
                }
                else if (m_stateChange == AIStateMachineBody.AIState.Combat)
                {
                    // Combat is called without a broadcast argument here; Follow and Puzzle
                    // settings have no branch and do nothing.
                    body.Combat();
                }
                else if (m_stateChange == AIStateMachineBody.AIState.Flee)
                {
                    body.Flee();
                }
                else if (m_stateChange == AIStateMachineBody.AIState.Patrol)
                {
                    body.Patrol();
                }
            }
        }
    }
}
