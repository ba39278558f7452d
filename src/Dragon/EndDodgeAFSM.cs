/*
 * When the animator leaves this state, tells the body the dodge has ended, so the end is signalled
 * however the state is exited.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Tells the AI that dodge is done
    public class EndDodgeAFSM : AIStateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller)
        {
            base.OnStateExit(animator, stateInfo, layerIndex, controller);

            body.EndDodge();
        }
    }
}
