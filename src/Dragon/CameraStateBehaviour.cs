/*
 * Base for animator state behaviours that fire camera shots; SetCameraHandler must inject the
 * controller before any derived callback uses it.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public abstract class CameraStateBehaviour : StateMachineBehaviour
    {
        [System.NonSerialized]
        protected SpecialCharacterCameraController cameraHandler;

        public void SetCameraHandler(SpecialCharacterCameraController handler)
        {
            cameraHandler = handler;
        }
    }
}
