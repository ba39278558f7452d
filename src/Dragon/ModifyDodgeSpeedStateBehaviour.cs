/*
 * Scales the whole animator's playback speed by the character's DodgeSpeed modifier while this
 * state plays, and restores the saved speed on exit.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ModifyDodgeSpeedStateBehaviour : StatusStateBehaviour
    {
        private float originalSpeed;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (status != null)
            {
                // The speed is saved per behaviour instance, so the exit restores the value from
                // this state's entry.
                originalSpeed = animator.speed;

                // For example, a speed of 1.0 with a modifier of 1.25 plays at 1.25 until exit.
                animator.speed *= status.GetModifier(ItemBonusStat.DodgeSpeed);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(status != null)
            {
                animator.speed = originalSpeed;
            }
        }
    }
}
