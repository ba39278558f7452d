using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Base of the animator state behaviours that drive an AI body. The body links itself when it
    /// sets up its animator; a behaviour entered before that finds the body on the animator's object.
    /// </summary>
    public class AIStateMachineBehaviour : StateMachineBehaviour
    {
        [HideInInspector]
        public AIStateMachineBody body;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            if (body == null)
            {
                body = animator.GetComponent<AIStateMachineBody>();
            }
        }
    }
}
