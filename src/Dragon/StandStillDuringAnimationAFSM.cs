/*
 * Holds the body still for as long as this animator state plays, starting the stand-still on entry
 * and ending it on exit so that the two calls stay paired.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Stops all engine movement of the character
    public class StandStillDuringAnimationAFSM : AIStateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // A missing body logs an error with the animator's name instead of making the call.
            if (body)
            {
                body.StartStandStill();
            }
            else
            {
                Debug.LogError("does not have a Brain : " + animator.name + "  Probably not using the correct version of the character for the behaviour intended.");
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            // EndStandStill here undoes the StartStandStill made on entry, so a state left in any
            // way frees the body to move.
            if (body)
            {
                body.EndStandStill();
            }
            else
            {
                Debug.LogError("does not have a Brain: " + animator.name + "  Probably not using the correct version of the character for the behaviour intended.");
            }
        }
    }
}
