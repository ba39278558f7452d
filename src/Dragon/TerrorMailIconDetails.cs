/*
 * One icon in the terror mail grid, bound to a fixed mail index. Both UI selection and pointer
 * hover raise onIconSelected with this icon, leaving the grid to move the highlight. Losing
 * selection hides the highlight directly. SetSprite shows the sender's small portrait and a read
 * or unread marker only for mails the player has received.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sellaren.Dragon {
	public class TerrorMailIconDetails : BaseObject, ISelectHandler, IDeselectHandler, IPointerEnterHandler {
		public delegate void OnIconSelected(TerrorMailIconDetails index);

		[SerializeField]
		TerrorMailLibrary m_terrorMailLibrary;

		[SerializeField]
		Image m_senderImage;

		[SerializeField]
		GameObject m_UnreadImage;

		[SerializeField]
		GameObject m_ReadImage;

		[SerializeField]
		GameObject m_nextTerrormailArrow;

		[SerializeField]
		int m_terrorMailIndex;

		[SerializeField]
		GameObject m_selectionImage;

		[SerializeField]
		Selectable m_selectable;
		public Selectable Selectable {
			get { return m_selectable; }
		}

		public event OnIconSelected onIconSelected;

		public int TerrorMailIndex {
			get { return m_terrorMailIndex; }
		}
		
		void ISelectHandler.OnSelect(BaseEventData eventData) {
			if (onIconSelected != null) {
				onIconSelected(this);
			}
		}

		void IDeselectHandler.OnDeselect(BaseEventData eventData) {
			Deselect();
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
			if (onIconSelected != null) {
				onIconSelected(this);
			}
		}

		public void SetSprite() {
			var playerProgress = DragonGlobalAccessor.PlayerProgress;
			if (playerProgress.HasPlayerGotTerrorMail(m_terrorMailIndex)) {
				m_senderImage.sprite = m_terrorMailLibrary.GetMailSenderData(m_terrorMailIndex).SmallPortrait;
				m_senderImage.enabled = true;

				// The arrow shows when the mail at the next index has also been received.
				m_nextTerrormailArrow.SetActive(playerProgress.HasPlayerGotTerrorMail(m_terrorMailIndex + 1));

				var isRead = playerProgress.HasPlayerReadTerrorMail(m_terrorMailIndex);

				m_ReadImage.SetActive(isRead);
				m_UnreadImage.SetActive(!isRead);
			}
			else {
				// Mails not yet received clear the portrait and hide every marker.
				m_senderImage.sprite = null;
				m_senderImage.enabled = false;
				m_ReadImage.SetActive(false);
				m_UnreadImage.SetActive(false);
				m_nextTerrormailArrow.SetActive(false);
			}
		}

		public void Select() {
			if (m_selectionImage != null) {
				m_selectionImage.SetActive(true);
			}

			// Also gives the Selectable UI focus when one is assigned.
			if (m_selectable != null) {
				m_selectable.Select();
			}
		}

		public void Deselect() {
			if (m_selectionImage != null) {
				m_selectionImage.SetActive(false);
			}
		}

		/// <summary>
		/// Only received mails can be opened.
		/// </summary>
		public bool CanSelect() {
			return DragonGlobalAccessor.PlayerProgress.HasPlayerGotTerrorMail(m_terrorMailIndex);
		}

		/// <summary>
		/// Only records the mail as read. The grid opens the display.
		/// </summary>
		public void OpenTerrorMail() {
			DragonGlobalAccessor.PlayerProgress.TerrorMailRead(m_terrorMailIndex);
		}
	}
}
