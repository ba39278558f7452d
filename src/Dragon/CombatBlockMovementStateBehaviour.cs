/*
 * Movement state behaviour whose per-frame update returns early while the animator's base layer
 * (index 0) is in a transition.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class CombatBlockMovementStateBehaviour : MovementStateBehaviour
    {
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(animator.IsInTransition(0))
            {
                return;
            }
        }
    }
}
