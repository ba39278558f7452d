/*
 * Moves the audio listener to a point on the line from the parent camera to its look-at point, and
 * copies the camera's listener orientation each LateUpdate. If PositionHandledExternally is set,
 * the position is left alone but the rotation is still applied.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class DragonAudioListener : MonoBehaviour
	{
		private DragonCameraController m_camera;
		/// <summary>
		/// 0 places the listener at the camera, 1 at the look-at point. For example, 0.25 is a
		/// quarter of the way toward the target.
		/// </summary>
		[SerializeField, Range(0.0f, 1.0f)]
		private float m_normalisedDistanceToTarget;
		private bool m_positionHandledExternally;

		public bool PositionHandledExternally
		{
			get
			{
				return m_positionHandledExternally;
			}
			set
			{
				m_positionHandledExternally = value;
			}
		}

		public Vector3 TargetPosition
		{
			get
			{
				return Vector3.Lerp(m_camera.CameraPosition, m_camera.LookAtPoint, m_normalisedDistanceToTarget);
			}
		}

		protected void Start()
		{
			m_camera = GetComponentInParent<DragonCameraController>();
		}

        private void LateUpdate()
        {
            // Does nothing until a DragonCameraController is found among the parents and reports
            // that it is initialised.
            if (m_camera == null || !m_camera.IsInitialized())
            {
                return;
            }

            if (!m_positionHandledExternally)
            {
                transform.position = TargetPosition;
            }
            transform.localRotation = m_camera.AudioListenerOrientation;
        }
    }
}
