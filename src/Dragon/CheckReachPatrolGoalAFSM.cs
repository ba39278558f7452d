/*
 * While the state plays, switches the body to Idle once it reports its goal reached, checking in
 * every OnStateMove callback.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Checks if AI Reached the goal. Then go to idle state. 
    public class CheckReachPatrolGoalAFSM : AIStateMachineBehaviour
    {
        public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateMove(animator, stateInfo, layerIndex);

            // A missing body logs an error naming this behaviour on every move callback.
            if (body == null)
            {
                Debug.LogError("This character does not have a brain: " + name);
            }
            else
            {
                if (body.HasReachedGoal())
                {
                    body.Idle();
                }
            }

        }
    }
}
