/*
 * On entering the state, spawns a trap when the trapper body allows one and the body's life
 * fraction is below m_healthLimit.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Checks when to set a trap based on health. 
    public class HealthToSetTrapAFSM : AIStateMachineBehaviour
    {
        [SerializeField][Range(0, 1)] float m_healthLimit;
        
        [SerializeField] bool m_throwingTrap;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex, controller);

            // The body must be an AIstateMachineBodyTrapper; the trap check comes first, so the
            // life ratio is read only when a trap is allowed.
            if ((body as AIstateMachineBodyTrapper).CanSpawnTrap(m_throwingTrap) && (body.GetCurrentLife() / body.GetMaxLife()) < m_healthLimit)
            {
                (body as AIstateMachineBodyTrapper).StartSpawnTrap();
            }

        }
    }
}
