// Stand-in for Unity Cinemachine: an extension on a virtual camera's game object, called after each pipeline stage.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Joins its game object's virtual camera in Awake and leaves it in OnDestroy; callbacks run
    /// only while enabled.
    /// </summary>
    public abstract class CinemachineExtension : MonoBehaviour
    {
        private CinemachineVirtualCameraBase m_vcamOwner;

        public CinemachineVirtualCameraBase VirtualCamera
        {
            get
            {
                if (m_vcamOwner == null)
                {
                    m_vcamOwner = GetComponent<CinemachineVirtualCameraBase>();
                }
                return m_vcamOwner;
            }
        }

        protected virtual void Awake()
        {
            if (VirtualCamera != null)
            {
                VirtualCamera.AddExtension(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (VirtualCamera != null)
            {
                VirtualCamera.RemoveExtension(this);
            }
        }

        internal void InvokePostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (enabled)
            {
                PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
            }
        }

        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);
    }
}
