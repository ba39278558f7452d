/*
 * Sends the inspector's movement state to the player movement, the AI movement, or both, whichever
 * are assigned, when the state is entered.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SetMovementStateStateBehaviour : MovementStateBehaviour
    {
        [SerializeField]
        private MovementState m_movementState;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The base call runs first, before either movement receives the new state.
            base.OnStateEnter(animator, stateInfo, layerIndex);

            if(playerMovement != null)
            {
                playerMovement.SetMovementState(m_movementState);
            }

            if(AIMovement != null)
            {
                AIMovement.SetMovementState(m_movementState);
            }
        }
    }
}
