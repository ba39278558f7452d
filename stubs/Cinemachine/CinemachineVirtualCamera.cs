// Stand-in for Unity Cinemachine: the virtual camera with follow and look-at targets and pipeline components.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        [SerializeField]
        private Transform m_LookAt;

        [SerializeField]
        private Transform m_Follow;

        public override Transform LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }

        public override Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }

        /// <summary>The pipeline component of this type on the camera or its children, or null.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponentInChildren<T>();
        }
    }
}
