using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Change the target to the last attacker with the chance of changing.
    public class ChangeEnemyToLastAttackedByAFSM : AIStateMachineBehaviour
    {
        [Tooltip("How Many out of 10 times will it change target")]
        [SerializeField][Range(1, 10)] int m_outcomeForChangingTarget = 1;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // The roll is 1 to 9 because the max is excluded. A setting of 1 gives 1 out of 9, and
            // 9 or 10 always changes target.
            if (Random.Range(1, 10) <= m_outcomeForChangingTarget)
            {
                body.ChangeTargetToLastAttackedFrom();
            }
        }
    }
}
