using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Despawns the character as a combat death when the state ends (knock-out, flying off)
    public class DespawnAfterAnimationAFSM : AIStateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            body.Despawn(true);
        }
    }
}
