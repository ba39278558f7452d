/*
 * Stops controller rumble when this animator state is entered or, if m_runOnEnter is false, when
 * it exits. Unlike the start behaviour, it needs no profile ID.
 */
using UnityEngine;

namespace Sellaren
{
    public class StopRumbleStateBehaviour : StateMachineBehaviour
    {
        [SerializeField]
        private Dragon.ExplorationCharacterType m_playerType;

        [Header("Optional")]
        [SerializeField]
        private bool m_checkForActivePlayer = true;

        [Header("Run type")]
        [SerializeField]
        private bool m_runOnEnter = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The enter and exit callbacks test opposite values of m_runOnEnter, so only one of
            // them stops rumble per visit.
            if (m_runOnEnter)
            {
                StopRumble();
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(!m_runOnEnter)
            {
                StopRumble();
            }
        }

        private void StopRumble()
        {
            // With the check enabled, rumble stops only through StopRumbleIfActivePlayer for the
            // chosen player type. Otherwise the plain StopRumble call is used.
            if (m_checkForActivePlayer)
            {
                GlobalAccessor.InputManager.StopRumbleIfActivePlayer(m_playerType);
            }
            else
            {
                GlobalAccessor.InputManager.StopRumble();
            }
        }
    }
}
