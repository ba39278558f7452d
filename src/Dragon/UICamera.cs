using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Fixed camera used by the intro, loading and front-end screens.
	/// </summary>
	public class UICamera : MonoBehaviour, IDragonCamera
	{
		[SerializeField]
		private Camera m_camera = null;
		[SerializeField]
		private float m_lookAtDistance = 10.0f;

		public void Initialize()
		{
			if (m_camera == null)
			{
				m_camera = GetComponentInChildren<Camera>(true);
			}

			if (m_camera != null)
			{
				m_camera.enabled = true;
			}
		}

		public void CameraUpdate(float deltaTime)
		{
			// The UI camera does not move; only the listener follows it through the accessors.
		}

		public Vector3 GetCameraPosition()
		{
			return transform.position;
		}

		public Vector3 GetLookAtPoint()
		{
			return transform.position + transform.forward * m_lookAtDistance;
		}

		public Quaternion GetAudioListenerOrientation()
		{
			return transform.rotation;
		}
	}
}
