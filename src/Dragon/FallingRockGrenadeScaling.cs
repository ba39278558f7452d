/*
 * Sets an object to m_startSize when it is enabled, then scales it up as a fraction of m_endSize
 * over m_timeToScale seconds. Both disable paths clear m_alive, reset the elapsed time and restore
 * m_startSize, and the cleared flag stops the scaling coroutine early.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class FallingRockGrenadeScaling : BaseObject
	{
		[SerializeField]
		private Vector3 m_startSize = Vector3.zero;

		[SerializeField]
		private Vector3 m_endSize = Vector3.one;

		[SerializeField]
		private float m_timeToScale = 2f;

		private float m_currentTime;
		private bool m_alive;

		protected override void OnEnable()
		{
			base.OnEnable();
			transform.localScale = m_startSize;
			m_alive = true;
			StartCoroutine(ScaleUp());
		}

		protected override void Disable()
		{
			base.Disable();
			m_alive = false;
			transform.localScale = m_startSize;
			m_currentTime = 0;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			m_alive = false;
			transform.localScale = m_startSize;
			m_currentTime = 0;
		}

		private IEnumerator ScaleUp()
		{
			while (m_alive && m_currentTime < m_timeToScale)
			{
				m_currentTime += Time.deltaTime;
				// The scale is m_endSize times the elapsed fraction: with m_timeToScale 2 and an
				// m_endSize of one, 0.5 s in gives 0.25.
				transform.localScale = m_endSize * (m_currentTime / m_timeToScale);
				yield return null;
			}

			// The last step can overshoot, for example 2.01 s gives 1.005 of m_endSize, so a live
			// object is snapped to exactly m_endSize.
			if (m_alive)
			{
				transform.localScale = m_endSize;
			}
			else
			{
				transform.localScale = m_startSize;
			}
		}
	}
}
