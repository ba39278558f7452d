/*
 * Keeps PlayerHeartIcon.HeartsPlayingDamageAnimation equal to the number of hearts currently in
 * this state. The static counter goes up on enter and down on exit.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HUDPlayingDamageAnimationBehaviour : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The count stays balanced only if every enter is matched by an exit.
            PlayerHeartIcon.HeartsPlayingDamageAnimation++;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            PlayerHeartIcon.HeartsPlayingDamageAnimation--;
        }
    }
}
