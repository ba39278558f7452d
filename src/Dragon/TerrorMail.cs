/*
 * Popup that shows one terror mail as an unrolling scroll. Setup fills the text, portraits and
 * scroll sprites and resets scrolling. OnMenuOpen plays the show animation and sounds. LateUpdate
 * moves the scroll by player input each frame, and Hide plays the close animation, deactivates the
 * object and raises OnTerrorMailClosed. Input counts only while the animator sits in its idle
 * state and no close is running, so presses during the show or hide animations are ignored. The
 * scroll position eases toward a clamped target, and the bottom fold follows the visible end of
 * the fully open image.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon {
	public class TerrorMail : FrontendMenu {
		public delegate void TerrorMailClose();

		public event TerrorMailClose OnTerrorMailClosed;

		[SerializeField]
		Animator m_mailAnimator;

		[SerializeField]
		AnimationClip m_closeAnim;

		/// <summary>
		/// Hashes are computed once so animator calls and state checks compare ints instead of
		/// strings.
		/// </summary>
		int m_animTriggerShow = Animator.StringToHash("Show");
		int m_animTriggerHide = Animator.StringToHash("Hide");

		int m_animStateIdle = Animator.StringToHash("TerrorMailScroll_idle");

		[SerializeField]
		Image m_fullPortraitCentred;

		[SerializeField]
		Image m_fullPortraitLeft;

		[SerializeField]
		Image m_fullPortraitRight;

		[SerializeField]
		Image m_scrollClosed;

		[SerializeField]
		Image m_scrollOpening;

		[SerializeField]
		Image m_scrollFullyOpen;

		[SerializeField]
		Image m_scrollTopFold;

		[SerializeField]
		Image m_scrollBottomFold;

		/// <summary>
		/// Multiplier on the fill of the fully open image. Setup resets it to 0, and LateUpdate
		/// applies it times m_scrollFillTarget.
		/// </summary>
		[SerializeField, HideInInspector]
		float m_scrollFillPercent	= 1f;

		[SerializeField]
		float m_textYOffsetRegular = -560;

		[SerializeField]
		float m_textYOffsetGrimmel = -200;

		[SerializeField]
		Image m_eirDiagrams;

		[SerializeField]
		TextMeshProUGUI m_text;

		[Header("Scrolling")]
		[SerializeField]
		float m_controllerScrollSpeed = 20;

		[SerializeField]
		float m_mouseWheelScrollSpeed = 60;

		[SerializeField]
		float m_scrollAcceleration = 10;

		/// <summary>
		/// Fill fraction for the current mail, taken from the library in Setup. It also scales the
		/// maximum scroll.
		/// </summary>
		float m_scrollFillTarget = 1;

		/// <summary>
		/// Current eased vertical position of the scroll. m_scrollTargetY is where input wants it,
		/// and m_minScrollY and m_maxScrollY clamp that target.
		/// </summary>
		float m_scrollY;

		float m_scrollTargetY;

		float m_minScrollY;

		float m_maxScrollY;

		[Header("Audio")]
		[SerializeField]
		PostFabricEvent m_sndOpenMail;

		[SerializeField]
		PostFabricEvent m_sndCloseMail;

		[SerializeField]
		PostFabricEvent m_voxTerrorMailGreeting;

		bool m_isClosing;

		DragonInputManager m_inputManager;

		protected override void Awake() {
			base.Awake();

			m_inputManager = DragonGlobalAccessor.DragonInputManager;
		}

		public bool IsInputEnabled() {
			// Only animator layer 0 is checked.
			return m_mailAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == m_animStateIdle && !m_isClosing;
		}

		public void LateUpdate() {
			if (IsInputEnabled()) {
				if (m_inputManager.confirmWasPressed || m_inputManager.cancelWasPressed) {
					// Stops any coroutine already running on this component before starting the
					// close.
					StopAllCoroutines();
					StartCoroutine(Hide());
				}
				else {
					// Keyboard and mouse use the wheel speed and every other controller uses the
					// controller speed. The input value is added per frame, not scaled by delta
					// time.
					if (m_inputManager.currentControllerType == Rewired.ControllerType.Keyboard || m_inputManager.currentControllerType == Rewired.ControllerType.Mouse) {
						m_scrollTargetY += m_inputManager.scrollTerrorMail * m_mouseWheelScrollSpeed;
					}
					else {
						m_scrollTargetY += m_inputManager.scrollTerrorMail * m_controllerScrollSpeed;
					}

					// With Setup's range, a fill of 0.5 on a scroll sprite 2000 units tall clamps
					// the target between 250 and 1000.
					m_scrollTargetY = Mathf.Clamp(m_scrollTargetY, m_minScrollY, m_maxScrollY);
				}
			}

			// Unscaled delta time keeps the easing running while game time is paused. At
			// acceleration 10 and 60 frames per second, each frame closes about a sixth of the
			// remaining gap.
			m_scrollY = Mathf.Lerp(m_scrollY, m_scrollTargetY, Time.unscaledDeltaTime * m_scrollAcceleration);

			SetScrolledPositions();

			// SetScrolledPositions runs before this line, so the bottom fold is placed from the
			// previous frame's fillAmount.
			m_scrollFullyOpen.fillAmount = m_scrollFillPercent * m_scrollFillTarget;
		}

		void SetScrolledPositions() {
			float topFoldOffset = 32;
			float bottomFoldOffset = 24;

			m_scrollFullyOpen.rectTransform.anchoredPosition = new Vector2(0, m_scrollY);
			m_scrollTopFold.rectTransform.anchoredPosition = new Vector2(m_scrollTopFold.rectTransform.anchoredPosition.x, m_scrollY + topFoldOffset);
			// Bottom fold y is the scroll top minus the filled height plus 24. For example, scroll
			// y 540, height 1000 and fill 0.5 give 540 - 500 + 24 = 64.
			m_scrollBottomFold.rectTransform.anchoredPosition = new Vector2(m_scrollBottomFold.rectTransform.anchoredPosition.x, m_scrollFullyOpen.rectTransform.anchoredPosition.y - m_scrollFullyOpen.rectTransform.sizeDelta.y * m_scrollFullyOpen.fillAmount + bottomFoldOffset);
		}

		public void Setup(string text, TerrorMailSenderData sender, TerrorMailStyleData style, float scrollFillPercent, bool fromDialogue) {
			// The literal "{blank}" marker shows as empty text.
			m_text.text = text == "{blank}" ? string.Empty : text;

			// Grimmel-style mails use their own vertical text offset and all other styles share
			// the regular one.
			var textOffset = style.Style == TerrorMailData.TerrorMailStyle.Grimmel ? m_textYOffsetGrimmel : m_textYOffsetRegular;
			m_text.rectTransform.anchoredPosition = new Vector2(m_text.rectTransform.anchoredPosition.x, textOffset);

			m_fullPortraitCentred.sprite = sender.LargePortrait;
			// Each portrait image is hidden when the sender has no sprite for that position.
			m_fullPortraitCentred.enabled = sender.LargePortrait != null;

			m_fullPortraitLeft.sprite = sender.LargeLeftPortrait;
			m_fullPortraitLeft.enabled = sender.LargeLeftPortrait != null;

			m_fullPortraitRight.sprite = sender.LargeRightPortrait;
			m_fullPortraitRight.enabled = sender.LargeRightPortrait != null;

			m_scrollClosed.sprite = style.ScrollClosed;
			m_scrollOpening.sprite = style.ScrollOpening;
			m_scrollFullyOpen.sprite = style.ScrollFullyOpen;

			m_scrollTopFold.sprite = style.TopFold;
			m_scrollBottomFold.sprite = style.BottomFold;

			// Only the bottom fold is hidden when the style lacks it. The top fold stays enabled
			// either way.
			m_scrollBottomFold.enabled = style.BottomFold != null;

			m_eirDiagrams.gameObject.SetActive(sender.Sender == TerrorMailData.TerrorMailSender.Eir);

			// Only the event name is set here. The greeting plays in OnMenuOpen.
			m_voxTerrorMailGreeting.SetEventName(sender.VoxGreeting);

			// The input bar is rebuilt from globalActionDefinitions for each mail.
			Singleton<InputBar>.Instance.ClearButtons();

			// True when player progress exists and more than one mail has been found.
			var anyMailUnread = DragonGlobalAccessor.PlayerProgress != null && DragonGlobalAccessor.PlayerProgress.NumTerrorMailsFound() > 1;

			var buttonVisible = true;

			for (int i = 0; i < globalActionDefinitions.Count; i++) {
				buttonVisible = true;
				// check if the prev/ next input buttons should be visible
				if (globalActionDefinitions[i].inputActionTagName == "TID_UI_TERROR_MAIL_OPEN_PREVIOUS" || globalActionDefinitions[i].inputActionTagName == "TID_UI_TERROR_MAIL_OPEN_NEXT" ) {
					// Previous and next buttons are hidden for mails opened from dialogue or when
					// fewer than two mails have been found.
					buttonVisible = !fromDialogue && anyMailUnread;
				}
				
				if (buttonVisible) {
					Singleton<InputBar>.Instance.AddButton(globalActionDefinitions[i]);
                }
			}

			// Current and target are set together, so the new mail starts at 540 without easing
			// from the old position.
			m_scrollY = m_scrollTargetY = 540;

			m_scrollFillTarget = scrollFillPercent;
			m_scrollFillPercent = 0;
			m_scrollFullyOpen.fillAmount = 0;
			m_minScrollY = 250;
			// The maximum scroll grows with the mail's fill fraction and the fully open sprite's
			// height.
			m_maxScrollY = m_scrollFillTarget * style.ScrollFullyOpen.rect.height;

			// Positions are applied at once so the first visible frame already matches the reset
			// scroll.
			SetScrolledPositions();
		}

		public IEnumerator Hide() {
			// Setting this first makes IsInputEnabled false, so no further close or scroll input
			// is taken during the animation.
			m_isClosing = true;

			m_mailAnimator.SetTrigger(m_animTriggerHide);
			m_sndCloseMail.PlayEvent();
			// Waits the close clip's length, or 1 second when no clip is set, in real time so a
			// zero time scale does not stall it.
			yield return new WaitForSecondsRealtime(m_closeAnim == null ? 1 : m_closeAnim.length);

			// Deactivating the object stops LateUpdate before listeners are told the mail closed.
			gameObject.SetActive(false);

			if (OnTerrorMailClosed != null) {
				OnTerrorMailClosed();
			}
		}

		protected override void OnMenuOpen(bool justOpened) {
			base.OnMenuOpen(justOpened);

			m_mailAnimator.SetTrigger(m_animTriggerShow);
			m_isClosing = false;
			m_sndOpenMail.PlayEvent();

			m_voxTerrorMailGreeting.PlayEvent();

			// Removing before adding keeps a single subscription across repeated openings.
			GlobalAccessor.Game.OnGameResumed -= OnGameResumed;
			GlobalAccessor.Game.OnGameResumed += OnGameResumed;
		}

		protected override void CloseMenuInternal() {
			// Does not call the base method. It hides the menu and pops it directly.
			SetMenuActive(false, false);
			Singleton<MenuManager>.Instance.PopMenu();
			GlobalAccessor.Game.OnGameResumed -= OnGameResumed;
		}

		/// <summary>
		/// When the game resumes, an active mail closes through the normal Hide path.
		/// </summary>
		public void OnGameResumed(bool changePauseMenu) {
			if (gameObject.activeInHierarchy) {
				StopAllCoroutines();
				StartCoroutine(Hide());
			}
		}

		protected override void OnDestroy() {
			// The null check covers teardown when the game object may already be gone.
			if (GlobalAccessor.Game != null) {
				GlobalAccessor.Game.OnGameResumed -= OnGameResumed;
			}

			base.OnDestroy();
		}
	}
}
