/*
 * Animator state behaviour that fires its configured camera shot on the injected controller as
 * soon as the state is entered.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class OnStartTriggerCameraStateBehaviour : CameraStateBehaviour
    {
        [SerializeField]
        private SpecialCharacterCameraController.CameraShot m_cameraToTrigger;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            cameraHandler.triggerCamera(m_cameraToTrigger);
        }
    }
}
