/*
 * Drives a hold-to-confirm button's fill image from the input manager's hold events and plays
 * optional Fabric sounds when a hold starts, is canceled or completes. OnEnable subscribes the
 * three handlers and OnDisable removes them. Each handler acts only when the event's action id
 * matches this button's actionID and the button is active. SetAsActive greys the button out and
 * stops it from responding. Sound events come from SetFabricEvents, and any that are unset are
 * skipped.
 */
using Fabric;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class PlatformButtonFillImage : PlatformButtonImage
    {
        [SerializeField]
        private Image m_fillImage;

        [SerializeField]
        private Image m_fillImageBG;

        [SerializeField]
        private Animator m_animator;

        /// <summary>
        /// The trigger name is hashed once, so SetTrigger does no string lookup.
        /// </summary>
        private int m_animatorFinishID = Animator.StringToHash("Finished");

        /// <summary>
        /// True from the first fill update of a hold until that hold is canceled or completes. It
        /// makes the fill sound start once per hold and tells OnDisable whether there is a sound to
        /// stop.
        /// </summary>
        private bool m_isFilling;

        private PostFabricEvent m_sndHoldFillEvent;
        private PostFabricEvent m_sndHoldCompleteEvent;
        private PostFabricEvent m_sndHoldCancelEvent;

        [SerializeField]
        private TextMeshProUGUI m_buttonImageText;

        [SerializeField]
        private Color m_greyOutColour;
        [SerializeField]
        private Color m_holdColor;

        private Color m_savedHoldColor;

        private bool m_isActive = true;

        private void Awake()
        {
            // Keeps the background colour set in the editor, so SetAsActive can restore it after
            // swapping in m_holdColor.
            m_savedHoldColor = m_fillImageBG.color;
        }

        public void SetFabricEvents(PostFabricEvent fillEvent, PostFabricEvent completeEvent, PostFabricEvent cancelEvent)
        {
            m_sndHoldFillEvent = fillEvent;
            m_sndHoldCompleteEvent = completeEvent;
            m_sndHoldCancelEvent = cancelEvent;
        }

        private void OnButtonFilling(int actionId, float progress)
        {
            if (this.actionID == actionId && m_isActive)
            {
                // The fill sound starts on the first progress update only; later updates in the
                // same hold just move the fill.
                if (!m_isFilling && m_sndHoldFillEvent != null)
                {
                    m_sndHoldFillEvent.PlayEvent();
                }

                m_isFilling = true;
                m_fillImage.fillAmount = progress;
            }
        }

        private void OnButtonFillCanceled(int actionId)
        {
            if (this.actionID == actionId && m_isActive)
            {
                m_isFilling = false;
                m_fillImage.fillAmount = 0;

                if (m_sndHoldFillEvent != null)
                {
                    m_sndHoldFillEvent.StopEvent();
                }

                if (m_sndHoldCancelEvent != null)
                {
                    m_sndHoldCancelEvent.PlayEvent();
                }
            }
        }

        private void OnButtonFillingCompleted(int actionId)
        {
            if (this.actionID == actionId && m_isActive)
            {
                m_isFilling = false;
                m_fillImage.fillAmount = 1;
                m_animator.SetTrigger(m_animatorFinishID);

                if (m_sndHoldFillEvent != null)
                {
                    m_sndHoldFillEvent.StopEvent();
                }

                if (m_sndHoldCompleteEvent != null)
                {
                    m_sndHoldCompleteEvent.PlayEvent();
                }
            }
        }

        public void ResetButtonFillAmount()
        {
            m_fillImage.fillAmount = 0f;
        }

        public override void SetAsActive(bool isActive)
        {
            base.SetAsActive(isActive);
            m_isActive = isActive;
            m_fillImage.enabled = isActive;

            // An inactive button shows the m_holdColor background, grey text and a hidden fill. An
            // active one gets back the saved background and white text.
            m_fillImageBG.color = isActive ? m_savedHoldColor : m_holdColor;
            m_buttonImageText.color = isActive ? Color.white : m_greyOutColour;
        }

        protected override void OnEnable()
        {
            DragonGlobalAccessor.DragonInputManager.OnButtonPressHoldFillingEvent += OnButtonFilling;
            DragonGlobalAccessor.DragonInputManager.OnButtonPressHoldCanceledEvent += OnButtonFillCanceled;
            DragonGlobalAccessor.DragonInputManager.OnButtonPressHoldCompleteEvent += OnButtonFillingCompleted;
            base.OnEnable();
            // The fill is cleared on every enable, so progress from a hold that was interrupted by
            // disabling does not stay on screen.
            m_fillImage.fillAmount = 0;
        }

        protected override void OnDisable()
        {
            // OnEnable has no such check. This guard lets OnDisable run when no input manager
            // exists.
            if (DragonGlobalAccessor.DragonInputManager)
            {
                DragonGlobalAccessor.DragonInputManager.OnButtonPressHoldFillingEvent -= OnButtonFilling;
                DragonGlobalAccessor.DragonInputManager.OnButtonPressHoldCanceledEvent -= OnButtonFillCanceled;
                DragonGlobalAccessor.DragonInputManager.OnButtonPressHoldCompleteEvent -= OnButtonFillingCompleted;
            }

            base.OnDisable();

            // A hold cut short by disabling gets no cancel event, so the fill sound is stopped
            // here directly and no cancel sound plays.
            if (m_isFilling)
            {
                m_isFilling = false;

                if (m_sndHoldFillEvent != null)
                {
                    m_sndHoldFillEvent.StopEvent();
                }
            }
        }
    }
}
