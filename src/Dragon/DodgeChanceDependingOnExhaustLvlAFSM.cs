/*
 * On entering the state, starts a dodge in a random configured direction with a chance that grows
 * with the body's current exhaust level relative to its maximum.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: This Dodge chance is based on how close it is to be exhausted.
    public class DodgeChanceDependingOnExhaustLvlAFSM : AIStateMachineBehaviour
    {
        [Header("Dodge Direction Settings")]
        [Tooltip("Add the directions you want the character to be able to dodge toward. Add multiple of the same to change how often a direction will happen")]
        [SerializeField] AIStateMachineBody.DodgeDirection[] Directions;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // A roll starting at 1 and bounded by the maximum level is compared with the current
            // level, so a higher current level passes more rolls.
            if (Random.Range(1, body.MaxExhaustLevel()) <= body.CurrentExhaustLevel())
            {
                StartDodge();
            }
        }

        void StartDodge()
        {
            // The direction index comes from the integer Random.Range, which excludes
            // Directions.Length, so the array needs at least one entry.
            AIStateMachineBody.DodgeDirection newDirection = Directions[(Random.Range(0, Directions.Length))];
            body.StartDodge((int)newDirection);
        }
    }
}
