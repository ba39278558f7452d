/*
 * On entering the state, spawns a trap through the trapper body when the target is inside the
 * configured distance band and the trap count allows it, or when the count check is off.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Checks if the target is within the distances. If so then spawn a trap.
    public class CheckDistanceIFShouldSpawnTrapAFSM : AIStateMachineBehaviour
    {

        [SerializeField] bool m_throwingTrap;
        [SerializeField] bool m_checkAmount;

        [Tooltip("x = min : y = max")]
        [SerializeField] Vector2 m_acceptableDistances = new Vector2(0, 20);

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // The body must be an AIstateMachineBodyTrapper because the cast is used unchecked;
            // CanSpawnTrap is still called with m_checkAmount off, but its answer is then ignored.
            if ((body as AIstateMachineBodyTrapper).CanSpawnTrap(m_throwingTrap) || !m_checkAmount)
            {
                float dist = body.TargetEnemyDistance();
                // A distance of zero or less never spawns; with the default band 0 to 20, a target
                // at 12 spawns and one at 25 does not.
                if (dist > 0)
                {
                    if (dist >= m_acceptableDistances.x && dist <= m_acceptableDistances.y)
                    {
                        (body as AIstateMachineBodyTrapper).StartSpawnTrap();
                    }
                }
            }
        }
    }
}
