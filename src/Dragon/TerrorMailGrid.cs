/*
 * Grid of terror mail icons that tracks the current icon and opens the display for it. Icons
 * report selection through onIconSelected, and the grid moves the highlight to the reported icon,
 * subscribing only while focused. Opening a mail marks it read, refreshes the sprites and pushes
 * TerrorMailDisplay. When the display closes, the grid maps the returned mail index back to an
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon {
	[RequireComponent(typeof(GridLayoutGroup))]
	public class TerrorMailGrid : MonoBehaviour {
		[SerializeField]
		protected Sellaren.Dragon.TerrorMailIconDetails[] m_terrormailInfo;

		[SerializeField]
		protected int m_gridItemHeight = 4;
		/// <summary>
		/// Number of columns. For example, 12 children at height 4 give 3.
		/// </summary>
		protected int gridWidth { get { return transform.childCount / m_gridItemHeight; } }

		private GridLayoutGroup m_gridLayoutGroup;

		private TerrorMailIconDetails m_currentItem;

		private void Awake() {
			m_gridLayoutGroup = GetComponent<GridLayoutGroup>();
			for (int i = 0; i < m_terrormailInfo.Length; ++i) {
				m_terrormailInfo[i].onIconSelected -= OnSelectedIconChanged;
				m_terrormailInfo[i].onIconSelected += OnSelectedIconChanged;
				m_terrormailInfo[i].Deselect();
			}
			// At least one icon must be assigned. The first one starts as current.
			m_currentItem = m_terrormailInfo[0];
			m_currentItem.Select();
		}

		public void ChangedFocus(bool hasFocus) {
			if (hasFocus) {
				for (int i = 0; i < m_terrormailInfo.Length; ++i) {
					m_terrormailInfo[i].onIconSelected -= OnSelectedIconChanged;
					m_terrormailInfo[i].onIconSelected += OnSelectedIconChanged;
				}
			}
			else {
				for (int i = 0; i < m_terrormailInfo.Length; ++i) {
					m_terrormailInfo[i].onIconSelected -= OnSelectedIconChanged;
				}
			}
		}

		void OnSelectedIconChanged(TerrorMailIconDetails item) {
			// Reporting the icon that is already current does nothing, so no highlight sound
			// plays.
			if (item != m_currentItem) {
				m_currentItem.Deselect();
				m_currentItem = item;
				m_currentItem.Select();
				UpdateSelectedItem();
            }
        }

		void UpdateSelectedItem() {
			UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.Highlight);
		}

		public void OnMenuOpened() {
			UpdateSprites();
			if (m_gridLayoutGroup != null) {
				LayoutRebuilder.ForceRebuildLayoutImmediate(m_gridLayoutGroup.transform as RectTransform);
			}
			// UpdateSprites deselects every icon, so the current one is selected again afterwards.
			m_currentItem.Deselect();
			m_currentItem.Select();
		}

		void UpdateSprites() {
			for (int i = 0; i < m_terrormailInfo.Length; ++i) {
				m_terrormailInfo[i].SetSprite();
				m_terrormailInfo[i].Deselect();
			}
		}

		public bool CanSelect() {
			return m_currentItem != null && m_currentItem.CanSelect();
		}

		public void OpenTerrorMail() {
			m_currentItem.OpenTerrorMail();
			UpdateSprites();
			Singleton<MenuManager>.Instance.PushMenu(typeof(TerrorMailDisplay));
			var displayMenu = Singleton<MenuManager>.Instance.GetMenu(typeof(TerrorMailDisplay)) as TerrorMailDisplay;
			displayMenu.ShowTerrorMail(m_currentItem.TerrorMailIndex, false);
			// Subscribes on every open. The display clears its listeners after notifying them
			// once.
			displayMenu.OnTerrorMailDisplayClosed += SetSelectedItemFromIndex;
		}

		void SetSelectedItemFromIndex(int index) {
			// Mail indices run row by row across gridWidth, while the icon array runs column by
			// column. With width 3 and height 4, index 5 gives x 2 and y 1, so element 1 + 2*4 =
			// 9. The icon becomes current without Select being called.
			int x = (index % gridWidth);
			int y = (index / gridWidth);
			m_currentItem = m_terrormailInfo[y + x * m_gridItemHeight];
		}
	}
}
