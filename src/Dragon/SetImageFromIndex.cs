using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Shows one sprite of a list on an Image, picked by index; out-of-range indices are clamped.
	/// </summary>
	public class SetImageFromIndex : MonoBehaviour
	{
		[SerializeField]
		private Image m_image = null;
		[SerializeField]
		private Sprite[] m_sprites = null;

		public virtual void SetImage(int index)
		{
			if (m_image == null)
			{
				m_image = GetComponent<Image>();
			}

			if (m_image == null || m_sprites == null || m_sprites.Length == 0)
			{
				return;
			}

			m_image.sprite = m_sprites[Mathf.Clamp(index, 0, m_sprites.Length - 1)];
		}
	}
}
