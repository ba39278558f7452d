/*
 * Starts a controller rumble profile when this animator state is entered or, if m_runOnEnter is
 * false, when it exits. Nothing runs while the profile ID is empty. With m_checkForActivePlayer
 * set, the call passes the inspector's player type to the input manager. Otherwise it uses the
 * overload that takes only the profile ID.
 */
using UnityEngine;

namespace Sellaren
{
    public class StartRumbleStateBehaviour : StateMachineBehaviour
    {
        [SerializeField]
        private Dragon.ExplorationCharacterType m_playerType;

        [Header("Rumble options")]
        [SerializeField, RumbleProfileID]
        private string m_rumbleProfileID;

        [Header("Optional")]
        [SerializeField]
        private bool m_checkForActivePlayer = true;
        [SerializeField]
        private bool m_runOnEnter = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // With m_runOnEnter true only this callback rumbles. With false only the exit callback
            // does, so a state plays the profile at most once per visit.
            if (m_runOnEnter && !string.IsNullOrEmpty(m_rumbleProfileID))
            {
                StartRumble();
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(!m_runOnEnter && !string.IsNullOrEmpty(m_rumbleProfileID))
            {
                StartRumble();
            }
        }

        private void StartRumble()
        {
            // Chooses the overload that takes the player type only when the active-player check is
            // enabled.
            if(m_checkForActivePlayer)
            {
                GlobalAccessor.InputManager.StartRumbleWithProfile(m_rumbleProfileID, m_playerType);
            }
            else
            {
                GlobalAccessor.InputManager.StartRumbleWithProfile(m_rumbleProfileID);
            }
        }
    }
}
