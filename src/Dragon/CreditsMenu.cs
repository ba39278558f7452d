using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Credits roll. The animator plays the roll on open; its last state closes the menu (or
	/// returns to the front end when the game is in its credits state).
	/// </summary>
	public class CreditsMenu : FrontendMenu
	{
		private int m_openHash = Animator.StringToHash("Open");

		protected override void OnMenuOpen(bool justOpened)
		{
			base.OnMenuOpen(justOpened);

			Animator creditsAnimator = GetComponent<Animator>();
			if (creditsAnimator != null && justOpened)
			{
				creditsAnimator.SetTrigger(m_openHash);
			}
		}
	}
}
