/*
 * An Animator state behaviour that calls Player.HideHornOfDramillion when its state exits. It does
 * this only after Init has supplied the player, and until then exits do nothing.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HideHornOfDramillionStateBehaviour : StateMachineBehaviour
    {
        private Player m_player;

        public void Init(Player player)
        {
            m_player = player;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            if (m_player != null)
            {
                m_player.HideHornOfDramillion();
            }
        }
    }
}
