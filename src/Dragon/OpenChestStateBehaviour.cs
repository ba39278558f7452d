/*
 * Brackets chest opening with the animation state. BeginOpeningChest runs on enter and
 * FinishOpeningChest on exit. Each call is skipped when no player movement is assigned, so an
 * unassigned reference skips both halves.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class OpenChestStateBehaviour : MovementStateBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(playerMovement != null)
            {
                playerMovement.BeginOpeningChest();
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(playerMovement != null)
            {
                playerMovement.FinishOpeningChest();
            }
        }
    }
}
