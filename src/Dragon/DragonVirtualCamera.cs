/*
 * Cinemachine virtual camera that also defines a listener point m_audioListenerDistance units
 * ahead along its forward axis, drawn as a cyan ray in the Scene view.
 */
using Cinemachine;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonVirtualCamera : CinemachineVirtualCamera
    {
        [SerializeField]
        private float m_audioListenerDistance;

        public float AudioListenerDistance => m_audioListenerDistance;
        public Vector3 GetListenerTargetPosition()
        {
            // For example, a camera at the origin facing +Z with distance 5 gives (0, 0, 5).
            return transform.position + (transform.forward * m_audioListenerDistance);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawRay(transform.position, transform.forward * m_audioListenerDistance);
        }
    }
}
