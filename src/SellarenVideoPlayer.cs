using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Plays a splash video clip each time its object is enabled and raises loopPointReached when
	/// the clip reaches its end. No video is decoded here, so playback lasts the clip's set length
	/// in real time, whatever the time scale.
	/// </summary>
	public class SellarenVideoPlayer : MonoBehaviour
	{
		public delegate void EventHandler(SellarenVideoPlayer source);

		public event EventHandler loopPointReached;

		[SerializeField]
		private float m_clipLength = 5.0f;

		private float m_startTime;
		private bool m_isPlaying = false;

		private void OnEnable()
		{
			m_startTime = Time.unscaledTime;
			m_isPlaying = true;
		}

		private void OnDisable()
		{
			// A disabled screen stops; enabling it again plays the clip from the start.
			m_isPlaying = false;
		}

		private void Update()
		{
			if (m_isPlaying && Time.unscaledTime - m_startTime >= m_clipLength)
			{
				// Raised once per play; the clip does not loop.
				m_isPlaying = false;

				if (loopPointReached != null)
				{
					loopPointReached(this);
				}
			}
		}
	}
}
