/*
 * Animator state behaviour that fires its configured camera shot on the injected controller when
 * the state exits.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class OnExitTriggerCameraStateBehaviour : CameraStateBehaviour
    {
        [SerializeField]
        private SpecialCharacterCameraController.CameraShot m_cameraToTrigger;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            cameraHandler.triggerCamera(m_cameraToTrigger);
        }
        
    }
}
