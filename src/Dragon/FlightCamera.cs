using System;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The virtual cameras of the flight game, one per flight state. The camera of the current
	/// state has the highest priority; while flying the follow distance grows with speed and boost.
	/// </summary>
	public class FlightCamera : MonoBehaviour, IDragonCamera
	{
		[Serializable]
		private class StateCamera
		{
			public DragonFlightController.States state;
			public CinemachineVirtualCamera camera;
		}

		[SerializeField]
		private List<StateCamera> m_stateCameras = new List<StateCamera>();
		[SerializeField]
		private CinemachineVirtualCamera m_flyingCamera = null;
		[SerializeField]
		private CinemachineVirtualCamera m_returnCamera = null;
		[SerializeField]
		private int m_activePriority = 20;

		[SerializeField]
		private float m_slowDistance = 8.0f;
		[SerializeField]
		private float m_maxSpeedDistance = 12.0f;
		[SerializeField]
		private float m_boostDistance = 16.0f;
		[SerializeField]
		private float m_distanceChangeSpeed = 2.0f;

		private CinemachineTransposer m_flyingTransposer;
		private DragonFlightController.States m_currentState = DragonFlightController.States.None;
		private float m_targetDistance;
		private float m_currentDistance;
		private float m_sensitivity = 0.5f;
		private bool m_invertY;
		private Transform m_target;

		public void Initialize()
		{
			if (m_flyingCamera != null)
			{
				m_flyingTransposer = m_flyingCamera.GetCinemachineComponent<CinemachineTransposer>();
				if (m_flyingTransposer != null)
				{
					m_currentDistance = m_targetDistance = m_flyingTransposer.m_FollowOffset.magnitude;
				}
			}

			UpdateCameraCameraSensitivity();
			UpdateCameraInvertAxis();
			UpdateFollowAndLookAts();
			SetCameraState(m_currentState);
		}

		public void DisableCameras()
		{
			for (int i = 0; i < m_stateCameras.Count; i++)
			{
				if (m_stateCameras[i].camera != null)
				{
					m_stateCameras[i].camera.enabled = false;
				}
			}

			if (m_flyingCamera != null)
			{
				m_flyingCamera.enabled = false;
			}

			if (m_returnCamera != null)
			{
				m_returnCamera.enabled = false;
			}
		}

		/// <summary>
		/// Enables the camera of the state; a state without its own camera uses the flying camera.
		/// </summary>
		public void SetCameraState(DragonFlightController.States state)
		{
			m_currentState = state;

			CinemachineVirtualCamera stateCamera = m_flyingCamera;
			for (int i = 0; i < m_stateCameras.Count; i++)
			{
				if (m_stateCameras[i].state == state && m_stateCameras[i].camera != null)
				{
					stateCamera = m_stateCameras[i].camera;
				}
			}

			DisableCameras();

			if (stateCamera != null)
			{
				stateCamera.enabled = true;
				stateCamera.Priority = m_activePriority;
			}
		}

		/// <summary>
		/// The return camera looks back at the dragon while it hovers or gets no steering input.
		/// </summary>
		public void SetReturnCameraActive(bool active)
		{
			if (m_returnCamera == null || m_currentState != DragonFlightController.States.Flying)
			{
				return;
			}

			m_returnCamera.enabled = active;
			m_returnCamera.Priority = active ? m_activePriority + 1 : 0;
		}

		public void UpdateCameraCameraSensitivity()
		{
			if (GlobalAccessor.InputManager != null)
			{
				m_sensitivity = GlobalAccessor.InputManager.lookXSensitivity;
			}
		}

		public void UpdateCameraInvertAxis()
		{
			if (GlobalAccessor.InputManager != null)
			{
				m_invertY = GlobalAccessor.InputManager.invertLookY;
			}
		}

		/// <summary>
		/// Slow flight pulls the camera in, boosting or diving pushes it out, and in between the
		/// distance follows the speed factor (0 to 1).
		/// </summary>
		public void UpdateCameraDistance(bool isSlow, bool isBoosting, float speedFactor)
		{
			if (isBoosting)
			{
				m_targetDistance = m_boostDistance;
			}
			else if (isSlow)
			{
				m_targetDistance = m_slowDistance;
			}
			else
			{
				m_targetDistance = Mathf.Lerp(m_slowDistance, m_maxSpeedDistance, Mathf.Clamp01(speedFactor));
			}
		}

		/// <summary>
		/// Points every camera at the flying dragon.
		/// </summary>
		public void UpdateFollowAndLookAts()
		{
			DragonFlightController flightController = FindObjectOfType<DragonFlightController>();
			m_target = flightController != null ? flightController.transform : null;

			if (m_target == null)
			{
				return;
			}

			for (int i = 0; i < m_stateCameras.Count; i++)
			{
				if (m_stateCameras[i].camera != null)
				{
					m_stateCameras[i].camera.Follow = m_target;
					m_stateCameras[i].camera.LookAt = m_target;
				}
			}

			if (m_flyingCamera != null)
			{
				m_flyingCamera.Follow = m_target;
				m_flyingCamera.LookAt = m_target;
			}

			if (m_returnCamera != null)
			{
				m_returnCamera.Follow = m_target;
				m_returnCamera.LookAt = m_target;
			}
		}

		public void CameraUpdate(float deltaTime)
		{
			if (m_flyingTransposer == null)
			{
				return;
			}

			m_currentDistance = Mathf.MoveTowards(m_currentDistance, m_targetDistance, m_distanceChangeSpeed * deltaTime);

			Vector3 offset = m_flyingTransposer.m_FollowOffset;
			if (offset.sqrMagnitude > 0.0f)
			{
				// A higher look sensitivity lifts the camera a little, inverted controls lower it.
				offset = offset.normalized * m_currentDistance;
				offset.y += (m_invertY ? -1.0f : 1.0f) * (m_sensitivity - 0.5f);
				m_flyingTransposer.m_FollowOffset = offset;
			}
		}

		public Vector3 GetCameraPosition()
		{
			return m_flyingCamera != null ? m_flyingCamera.transform.position : transform.position;
		}

		public Vector3 GetLookAtPoint()
		{
			return m_target != null ? m_target.position : transform.position + transform.forward;
		}

		public Quaternion GetAudioListenerOrientation()
		{
			return m_flyingCamera != null ? m_flyingCamera.transform.rotation : transform.rotation;
		}
	}
}
