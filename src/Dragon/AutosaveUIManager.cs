using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Shows the saving indicator for a while after each save.
	/// </summary>
	public class AutosaveUIManager : Singleton<AutosaveUIManager>
	{
		[SerializeField]
		private GameObject m_autosaveIcon;

		[SerializeField]
		private float m_displayTime = 2.0f;

		private float m_timeLeft;

		protected override void Awake()
		{
			base.Awake();
			DontDestroyOnLoad(gameObject);
			if (m_autosaveIcon != null)
			{
				m_autosaveIcon.SetActive(false);
			}
		}

		public void ActivateAutosaveAnim()
		{
			m_timeLeft = m_displayTime;
			if (m_autosaveIcon != null)
			{
				m_autosaveIcon.SetActive(true);
			}
		}

		public override void DoUpdate()
		{
			base.DoUpdate();

			if (m_timeLeft <= 0.0f)
			{
				return;
			}

			// Real time, so the indicator also goes away while the game is paused.
			m_timeLeft -= Time.unscaledDeltaTime;
			if (m_timeLeft <= 0.0f && m_autosaveIcon != null)
			{
				m_autosaveIcon.SetActive(false);
			}
		}
	}
}
