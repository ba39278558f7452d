/*
 * Clears the player's auto-target each time this state is entered. Nothing happens if no player
 * movement is assigned.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ResetAutoTargetStateBehaviour : MovementStateBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(playerMovement != null)
            {
                playerMovement.ResetAutoTarget();
            }
        }
    }
}
