// Stand-in for Unity Cinemachine: a pipeline component of a virtual camera (body, aim, noise), on the camera's game object or a child.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public abstract CinemachineCore.Stage Stage { get; }

        public CinemachineVirtualCameraBase VirtualCamera
        {
            get { return GetComponentInParent<CinemachineVirtualCameraBase>(); }
        }

        /// <summary>Moves the state for this stage.</summary>
        public abstract void MutateCameraState(ref CameraState state, float deltaTime);
    }
}
