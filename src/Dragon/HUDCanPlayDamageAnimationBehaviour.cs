/*
 * Lets a PlayerHeartIcon play its damage animation only while the animator is in this state. The
 * icon is allowed on enter and disallowed on exit.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Sellaren.Dragon
{
    public class HUDCanPlayDamageAnimationBehaviour : StateMachineBehaviour
    {
        /// <summary>
        /// Stays null until Initialise is called. Before that, both callbacks skip their call.
        /// </summary>
        private PlayerHeartIcon m_reference = null;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (m_reference != null)
            {
                m_reference.CanPlayDamageAnim(true);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (m_reference != null)
            {
                m_reference.CanPlayDamageAnim(false);
            }
        }

        public void Initialise(PlayerHeartIcon playerHeartIcon)
        {
            m_reference = playerHeartIcon;
        }
    }
}
