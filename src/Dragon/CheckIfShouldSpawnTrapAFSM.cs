/*
 * On entering the state, spawns a trap with a configured chance whenever the trapper body still
 * allows one of the chosen kind.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Gives the chance of spawning a trap. XX out of 10
    public class CheckIfShouldSpawnTrapAFSM : AIStateMachineBehaviour
    {
        [SerializeField] bool m_throwingTrap;
        
        [Tooltip("How Many out of 10 will trigger trap spawn")]
        [SerializeField][Range(1, 10)] int m_trapSpawnOutcome = 1;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            if ((body as AIstateMachineBodyTrapper).CanSpawnTrap(m_throwingTrap))
            {
                // The body must be an AIstateMachineBodyTrapper; the integer roll is 1 to 9, so a
                // setting of 3 spawns on 3 of 9 entries and 9 or 10 spawns every time.
                if (Random.Range(1, 10) <= m_trapSpawnOutcome)
                {
                    (body as AIstateMachineBodyTrapper).StartSpawnTrap();
                }
            }
        }
    }
}
