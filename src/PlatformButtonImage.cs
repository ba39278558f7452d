using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// A button prompt showing the glyph of its action on the current controller; inactive
	/// prompts are shown faded.
	/// </summary>
	public class PlatformButtonImage : InputBarButton
	{
		[SerializeField]
		private float m_inactiveAlpha = 0.5f;

		public virtual void SetAsActive(bool isActive)
		{
			if (buttonImageText != null)
			{
				Color color = buttonImageText.color;
				color.a = isActive ? 1.0f : m_inactiveAlpha;
				buttonImageText.color = color;
			}
		}
	}
}
