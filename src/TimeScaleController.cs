using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Owns the game's time scale. While the game is paused the engine clock stays stopped, and
	/// the scale set meanwhile is applied when the game resumes.
	/// </summary>
	public class TimeScaleController : Singleton<TimeScaleController>
	{
		private float m_timeScale = 1.0f;

		public float TimeScale
		{
			get { return m_timeScale; }
			set
			{
				m_timeScale = Mathf.Max(0.0f, value);
				if (GlobalAccessor.Game == null || !GlobalAccessor.Game.IsPaused)
				{
					Time.timeScale = m_timeScale;
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();
			m_timeScale = Time.timeScale;
		}
	}
}
