// Stand-in for Unity Cinemachine: the body component that keeps the camera at a fixed world offset from its follow target.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);

        public override CinemachineCore.Stage Stage
        {
            get { return CinemachineCore.Stage.Body; }
        }

        public override void MutateCameraState(ref CameraState state, float deltaTime)
        {
            CinemachineVirtualCameraBase vcam = VirtualCamera;
            if (vcam != null && vcam.Follow != null)
            {
                state.RawPosition = vcam.Follow.position + m_FollowOffset;
            }
        }
    }
}
