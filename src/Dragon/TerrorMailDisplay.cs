/*
 * Menu that holds one reused TerrorMail instance and lets the player page between found mails.
 * Awake creates the instance hidden, and ShowTerrorMail fills it from the library by index and
 * hooks its close event. Pressing next or previous queues the neighbouring index from player
 * progress and hides the current mail. When the hide finishes, OnTerrorMailClosed either shows the
 * queued mail or, with nothing queued, reports the last index, closes this menu and restores the
 * pause menu.
 */
using UnityEngine;

namespace Sellaren.Dragon {
	public class TerrorMailDisplay : FrontendMenu {
		public delegate void TerrorMailDisplayClosed(int index);

		public event TerrorMailDisplayClosed OnTerrorMailDisplayClosed;

		[SerializeField]
		TerrorMailLibrary m_terrorMailLibrary;

		[SerializeField]
		TerrorMail m_terrorMailPrefab;

		TerrorMail m_mailInstance;

		int m_terrorMailIndex;

		bool m_openedFromDialogue = false;

		/// <summary>
		/// -1 means no mail is queued. While an index is set, further paging input is ignored.
		/// </summary>
		int m_queuedTerrorMailIndex = -1;

		[SerializeField]
		PostFabricEvent m_sndNextTerrorMail;

		protected override void Awake() {
			base.Awake();

			m_mailInstance = Instantiate(m_terrorMailPrefab, transform);
			m_mailInstance.OnMenuInstantiated();
			m_mailInstance.gameObject.SetActive(false);
		}

		public override void DoUpdate() {
			base.DoUpdate();

			var input = GlobalAccessor.InputManager;

			// Paging is blocked for mails opened from dialogue, while a switch is pending, and
			// while the mail is animating.
			if (!m_openedFromDialogue && m_queuedTerrorMailIndex == -1 && m_mailInstance.IsInputEnabled()) {
				if (input.nextWasPressed || input.previousWasPressed) {
					if (input.nextWasPressed) {
						m_queuedTerrorMailIndex = DragonGlobalAccessor.PlayerProgress.GetNextTerrorMail(m_terrorMailIndex);
						if (m_sndNextTerrorMail != null) {
							m_sndNextTerrorMail.PlayEvent();
						}
					}
					else {
						m_queuedTerrorMailIndex = DragonGlobalAccessor.PlayerProgress.GetPreviousTerrorMail(m_terrorMailIndex);
						if (m_sndNextTerrorMail != null) {
							m_sndNextTerrorMail.PlayEvent();
						}
					}

					// If progress returns the same index, for example when only one mail is found,
					// the queue is cleared and no hide starts.
					if (m_queuedTerrorMailIndex == m_terrorMailIndex) {
						m_queuedTerrorMailIndex = -1;
					}
					else {
						// The Hide coroutine runs on this component rather than on the mail.
						StartCoroutine(m_mailInstance.Hide());
					}
				}
			}

			if (m_mailInstance) {
				m_mailInstance.DoUpdate();
			}
		}

		protected override void CloseMenuInternal() {
			base.CloseMenuInternal();
			if (Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(DragonPauseMenu))) {
				//Open now that the emails menu is closed
				((Singleton<MenuManager>.Instance.CurrentMenu as DragonPauseMenu)).OpenMenuImmediately();
			}
		}

		public void ShowTerrorMail(int index, bool fromDialogue) {
			m_terrorMailIndex = index;
			m_mailInstance.Setup(
				m_terrorMailLibrary.GetMailText(index),
				m_terrorMailLibrary.GetMailSenderData(index),
				m_terrorMailLibrary.GetMailStyleData(index),
				m_terrorMailLibrary.GetMailScrollFillPercent(index),
				fromDialogue
			);
			m_mailInstance.OnGotFocus();
			m_openedFromDialogue = fromDialogue;

			// Removing before adding keeps one subscription when ShowTerrorMail is called again
			// for a queued mail.
			m_mailInstance.OnTerrorMailClosed -= OnTerrorMailClosed;
			m_mailInstance.OnTerrorMailClosed += OnTerrorMailClosed;

			// hide the pause menu if we are in game
			if (!m_openedFromDialogue) {
				Singleton<MenuManager>.Instance.GetMenu(typeof(DragonPauseMenu)).gameObject.SetActive(false);
            }
		}

		private void OnTerrorMailClosed() {
			if (m_queuedTerrorMailIndex != -1) {
				// The queued mail is marked read before it is shown.
				DragonGlobalAccessor.PlayerProgress.TerrorMailRead(m_queuedTerrorMailIndex);
				ShowTerrorMail(m_queuedTerrorMailIndex, false);
				m_queuedTerrorMailIndex = -1;
			}
			else {
				m_mailInstance.OnTerrorMailClosed -= OnTerrorMailClosed;

				if (OnTerrorMailDisplayClosed != null) {
					OnTerrorMailDisplayClosed(m_terrorMailIndex);
				}

				// Listeners are dropped after one notification, so each opener must subscribe
				// again.
				OnTerrorMailDisplayClosed = null;

				CloseMenu();

				// show the pause menu when we are back
				if (!m_openedFromDialogue) {
					Singleton<MenuManager>.Instance.GetMenu(typeof(DragonPauseMenu)).gameObject.SetActive(true);
                }
			}
		}
	}
}
