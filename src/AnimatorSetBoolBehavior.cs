/*
 * Sets one animator boolean, named in the inspector, to a fixed value when its animator state is
 * entered or when it is exited, depending on the serialized phase. The write goes through an
 * AnimatorWrapper component. That component is fetched from the animator's object the first time
 * either callback runs, and then cached.
 */
using UnityEngine;

namespace Sellaren {
    public class AnimatorSetBoolBehavior : StateMachineBehaviour 
    {
        [SerializeField]
        AnimatorStatePhase phase;

        [SerializeField]
        string variableName;

        [SerializeField]
        bool value;

        AnimatorWrapper animatorWrapper;	

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            // The lookup is repeated in OnStateExit because either callback may run first, and
            // whichever does must fill the cache.
            if (animatorWrapper == null)
            {
                animatorWrapper = animator.GetComponent<AnimatorWrapper>();
            }
            if (phase == AnimatorStatePhase.Enter) 
            {
                
                // The parameter name is hashed on every call and handed to the wrapper as an int.
                animatorWrapper.SetBool(Animator.StringToHash(variableName), value);
            }
        }
        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (animatorWrapper == null)
            {
                animatorWrapper = animator.GetComponent<AnimatorWrapper>();
            }
            if (phase == AnimatorStatePhase.Exit)
            {
                animatorWrapper.SetBool(Animator.StringToHash(variableName), value);
            }
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
}
