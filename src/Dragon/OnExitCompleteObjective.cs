/*
 * Animator state behaviour that, when its state is exited, records the configured objective as the
 * last completed in player progress, and skips this while no player progress exists.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class OnExitCompleteObjective : StateMachineBehaviour
    {
        [SerializeField]
        private PlayerProgress.ObjectiveCompleted m_objective;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            if (DragonGlobalAccessor.PlayerProgress != null)
            {
                DragonGlobalAccessor.PlayerProgress.SetLastObjectiveCompleted(m_objective);
            }
        }
    }
}
