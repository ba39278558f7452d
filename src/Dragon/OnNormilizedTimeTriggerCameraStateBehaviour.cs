/*
 * Animator state behaviour that fires its camera shot once per visit to a state. It fires on the
 * first update at which normalized time reaches m_triggerTime, and resets on exit.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class OnNormilizedTimeTriggerCameraStateBehaviour : CameraStateBehaviour
    {
        [Range(0, 1)]
        [SerializeField] private float m_triggerTime = 0.1f;
        [SerializeField]
        private SpecialCharacterCameraController.CameraShot m_cameraToTrigger;

        private bool m_triggered = false;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);
            // normalizedTime counts loops, so 1.3 means 30% into the second loop; the flag stops
            // later loops from firing again. With m_triggerTime at 0 it fires on the first update.
            if (!m_triggered && stateInfo.normalizedTime >= m_triggerTime)
            {
                cameraHandler.triggerCamera(m_cameraToTrigger);
                m_triggered = true;
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            m_triggered = false;
        }
    }
}
