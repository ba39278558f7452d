/*
 * Implements a two-step menu option. Activate takes over input, and while active,
 * ITwoStepMenuOption.MoveSelection steps the value with the D-pad until confirm or cancel
 * deactivates the option. While active, the Selectable's navigation is replaced with mode None so
 * the D-pad cannot move focus, and the game's resume event closes the option. The value is kept
 * normalized between 0 and 1, shown as 0–100 on the text and the fill image, and reported through
 * OnSliderValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;

namespace Sellaren
{
    public class OptionSlider : FrontendMenuOption, ITwoStepMenuOption, IMoveHandler
    {

        public delegate void TwoStepOptionActiveStatusChangedHandler(bool newStatus);
        public event TwoStepOptionActiveStatusChangedHandler OnActiveStatusChanged;

        [SerializeField]
        private TextMeshProUGUI m_valueText;
        [SerializeField]
        private Image m_fillImage;

        [SerializeField]
        protected List<MenuActionDef> m_actionDefinitions;

        private Navigation m_navigation;
        private Navigation m_nullNavigation = new Navigation();


        private bool m_active;

        private float m_normalizedValue;
        private float m_step;
        [SerializeField]
        private int m_valueSubdivisions = 10;

        public float Value
        {
            get
            {
                return m_normalizedValue * 100f;
            }
        }

        public float NormalizedValue
        {
            get
            {
                return m_normalizedValue;
            }
        }

        #region Events

        public delegate void SliderValueChangedHandler(float value);
        public event SliderValueChangedHandler OnSliderValueChanged;

        #endregion

        protected override void Awake()
        {
            base.Awake();

            // The original navigation is saved here so Deactivate can restore it after the None
            // navigation is applied.
            m_navigation = Selectable.navigation;
            m_nullNavigation.mode = Navigation.Mode.None;

            // With 10 subdivisions each press moves 0.1, which is 10 points on the displayed 0–100
            // scale.
            m_step = 1f / m_valueSubdivisions;
        }

        protected override void Start()
        {
            base.Start();
            GlobalAccessor.InputManager.OnInputMethodChangedEvent += UpdateInputBarDisplay;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // ForceClose is also removed here, because destruction while active would otherwise
            // leave it subscribed to the game.
            GlobalAccessor.Game.OnGameResumed -= ForceClose;
            GlobalAccessor.InputManager.OnInputMethodChangedEvent -= UpdateInputBarDisplay;
        }

        public void Activate()
        {
            m_active = true;
            Selectable.navigation = m_nullNavigation;
            SetSelectedAnim(true);

            if (OnActiveStatusChanged != null)
            {
                OnActiveStatusChanged(true);
            }

            // This subscription lasts only while the option is active; Deactivate removes it, and
            // ForceClose ignores its bool argument.
            GlobalAccessor.Game.OnGameResumed += ForceClose;
            UpdateInputBarDisplay();
        }

        private void ForceClose(bool n)
        {
            Deactivate();
        }

        private void UpdateInputBarDisplay()
        {
            if (!m_active)
            {
                return;
            }
            // On keyboard, the input bar is rebuilt from this slider's own action definitions
            // marked showOnInputBar; other controllers let MenuManager refresh it. Input-method
            // changes also land here, but do nothing while inactive.
            if (GlobalAccessor.InputManager.currentControllerType == Rewired.ControllerType.Keyboard)
            {
                Singleton<InputBar>.Instance.ClearButtons();

                for (int i = 0; i < m_actionDefinitions.Count; i++)
                {
                    MenuActionDef entry = m_actionDefinitions[i];
                    if (entry.showOnInputBar)
                    {
                        Singleton<InputBar>.Instance.AddButton(entry);
                    }
                }
            }
            else
            {
                Singleton<MenuManager>.Instance.UpdateInputBar();
            }
        }

        public void Deactivate()
        {
            // The Back sound plays on every deactivation, including one forced by the game
            // resuming.
            UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.Back);

            m_active = false;
            Selectable.navigation = m_navigation;
            SetSelectedAnim(false);

            if (OnActiveStatusChanged != null)
            {
                OnActiveStatusChanged(false);
            }

            GlobalAccessor.Game.OnGameResumed -= ForceClose;
            Singleton<MenuManager>.Instance.UpdateInputBar();
        }

        public bool IsActive()
        {
            return m_active;
        }

        void IMoveHandler.OnMove(AxisEventData eventData)
        {
            // Move events have no effect; value changes come only through MoveSelection.
            if (!m_active)
            {
                return;
            }
        }

        void ITwoStepMenuOption.MoveSelection()
        {
            if (!m_active)
            {
                return;
            }

            // Deactivating does not return early, so a D-pad press in the same frame still changes
            // the value.
            if (GlobalAccessor.InputManager.cancelWasPressed || GlobalAccessor.InputManager.confirmWasPressed)
            {
                Deactivate();
            }
            if(GlobalAccessor.InputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Right, false))
            {
                NextValue();
            }
            if (GlobalAccessor.InputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Left, false))
            {
                PrevValue();
            }
        }

        private void PrevValue()
        {
            // Clamping holds the value at 0 or 1 when stepping past either end.
            SetValue(Mathf.Clamp(m_normalizedValue - m_step, 0f, 1f));            
        }

        private void NextValue()
        {
            SetValue(Mathf.Clamp(m_normalizedValue + m_step, 0f, 1f));
        }

        /// <summary>
        /// No clamping is done here, so direct callers must pass a value between 0 and 1.
        /// </summary>
        public void SetValue(float value)
        {
            m_normalizedValue = value;
            
            if(m_active)
            {
                // fillAmount still holds the old value at this point. At 1.0, pressing right
                // leaves the value unchanged, so the Error sound plays; any real change plays
                // Navigate.
                UIAudioEvents.PlayUIAudioEvent(Mathf.Approximately(m_fillImage.fillAmount, m_normalizedValue) ? UIAudioEvent.Error : UIAudioEvent.Navigate);
            }

            // "N0" shows the percentage with no decimals, so 0.7 displays as "70".
            m_valueText.text = (m_normalizedValue * 100).ToString("N0");
            m_fillImage.fillAmount = m_normalizedValue;

            if (OnSliderValueChanged != null)
            {
                OnSliderValueChanged(m_normalizedValue);
            }
        }
    }
}
