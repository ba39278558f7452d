// Stand-in for Unity Cinemachine: the brain on the real camera. Each LateUpdate the highest-priority live virtual camera (the latest to go live on a tie) is the active one; a change of active camera blends by the default blend; the brain's transform takes the (blended) camera state.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Picks and blends cameras each LateUpdate, but only by the default blend and only for
    /// position and rotation, unlike Cinemachine, which also offers custom blends and blends the
    /// lens.
    /// </summary>
    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        private CinemachineVirtualCameraBase m_activeCamera;
        private CinemachineBlend m_activeBlend;

        public CinemachineBlend ActiveBlend
        {
            get { return m_activeBlend; }
        }

        public bool IsBlending
        {
            get { return m_activeBlend != null; }
        }

        private void LateUpdate()
        {
            float deltaTime = Time.deltaTime;

            if (m_activeBlend != null)
            {
                m_activeBlend.TimeInBlend += deltaTime;
                if (m_activeBlend.IsComplete)
                {
                    m_activeBlend = null;
                }
            }

            CinemachineVirtualCameraBase best = FindHighestPriorityCamera();
            if (best != m_activeCamera)
            {
                CinemachineVirtualCameraBase previous = m_activeCamera;
                m_activeCamera = best;
                if (previous != null && best != null && !m_DefaultBlend.IsCut)
                {
                    // A camera change during a blend starts the new blend from the previous
                    // camera's own state, where Cinemachine blends from the current mixed view.
                    m_activeBlend = new CinemachineBlend(previous, m_DefaultBlend);
                }
                else
                {
                    m_activeBlend = null;
                }
            }

            if (m_activeCamera == null)
            {
                return;
            }

            m_activeCamera.UpdateCameraState(deltaTime);
            CameraState state = m_activeCamera.State;
            Vector3 position = state.FinalPosition;
            Quaternion rotation = state.RawOrientation;
            if (m_activeBlend != null && m_activeBlend.CamA != null)
            {
                // A camera that has gone out of play is blended from its last state.
                if (m_activeBlend.CamA.isActiveAndEnabled)
                {
                    m_activeBlend.CamA.UpdateCameraState(deltaTime);
                }
                CameraState from = m_activeBlend.CamA.State;
                float weight = m_activeBlend.BlendWeight;
                position = Vector3.Lerp(from.FinalPosition, position, weight);
                rotation = Quaternion.Slerp(from.RawOrientation, rotation, weight);
            }
            transform.position = position;
            transform.rotation = rotation;
        }

        private static CinemachineVirtualCameraBase FindHighestPriorityCamera()
        {
            CinemachineVirtualCameraBase best = null;
            var cameras = CinemachineCore.ActiveCameras;
            for (int i = 0; i < cameras.Count; i++)
            {
                CinemachineVirtualCameraBase vcam = cameras[i];
                if (vcam == null || !vcam.isActiveAndEnabled)
                {
                    continue;
                }
                if (best == null || vcam.Priority >= best.Priority)
                {
                    best = vcam;
                }
            }
            return best;
        }
    }
}
