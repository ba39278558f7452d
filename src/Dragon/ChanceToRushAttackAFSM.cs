/*
 * On entering its state, ends the trapper body's trap spawning when a draw of 0 to 9 falls below
 * ChanceToRush, so 3 means 3 in 10.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ChanceToRushAttackAFSM : AIStateMachineBehaviour
    {
        [Header("Rush Settings")]

        [Range(0, 10)]
        [SerializeField]
        private int ChanceToRush;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // On a pass, the cast requires body to be an AIstateMachineBodyTrapper, and any other
            // body type throws.
            if (Random.Range(0, 10) < ChanceToRush)
            {
                ((AIstateMachineBodyTrapper)body).EndSpawnTrap();
            }
        }


    }
}
