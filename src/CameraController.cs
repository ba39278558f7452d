using System.Collections;
using UnityEngine;
using Sellaren.Dragon;

namespace Sellaren
{
	/// <summary>
	/// The scene's camera controller. Shakes are passed to the camera rigs and stopped once their
	/// duration has passed.
	/// </summary>
	public class CameraController : Singleton<CameraController>
	{
		private Coroutine m_shakeCoroutine;

		public void Shake(float magnitude, float speed, float duration)
		{
			if (m_shakeCoroutine != null)
			{
				StopCoroutine(m_shakeCoroutine);
			}

			m_shakeCoroutine = StartCoroutine(ShakeRoutine(magnitude, speed, duration));
		}

		private IEnumerator ShakeRoutine(float magnitude, float speed, float duration)
		{
			DragonCameraEvents.SetCameraShake(magnitude, speed);
			yield return new WaitForSeconds(duration);
			DragonCameraEvents.SetCameraShake(0.0f, 0.0f);
			m_shakeCoroutine = null;
		}
	}
}
