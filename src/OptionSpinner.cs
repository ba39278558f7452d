/*
 * Shows one value from a string list and, while the option is active, steps through the values
 * with left and right input. InitValues copies the list without raising OnValueChanged; SetValue
 * and each step raise it only when the index actually changes. Activate swaps the selectable's
 * navigation for mode None, and Deactivate restores the navigation saved in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Sellaren
{
	/// <summary>
	/// An option that steps through a list of values. Once activated, left and right change the
	/// value, wrapping at both ends; confirm or cancel deactivates it.
	/// </summary>
	public class OptionSpinner : FrontendMenuOption, ITwoStepMenuOption
	{
		public event SpinnerValueChangedHandler OnValueChanged;
		public event TwoStepOptionActiveStatusChangedHandler OnActiveStatusChanged;

		[SerializeField]
		private TextMeshProUGUI m_valueText;

		private List<string> m_values = new List<string>();
		private bool m_localizeValues;
		private int m_index;
		private bool m_active;

		private Navigation m_navigation;
		private Navigation m_nullNavigation = new Navigation();

		protected override void Awake()
		{
			base.Awake();

			if (Selectable != null)
			{
				m_navigation = Selectable.navigation;
			}
			// Mode None stops the event system from moving the selection off this option while it
			// is active.
			m_nullNavigation.mode = Navigation.Mode.None;
		}

		public void InitValues(List<string> values, bool localizeValues, int index)
		{
			m_values = values != null ? new List<string>(values) : new List<string>();
			m_localizeValues = localizeValues;
			// An out-of-range start index is clamped: index 7 with three values becomes 2. An
			// empty list keeps 0.
			m_index = m_values.Count > 0 ? Mathf.Clamp(index, 0, m_values.Count - 1) : 0;
			UpdateValueText();
		}

		public void SetValue(int index)
		{
			if (m_values.Count == 0)
			{
				return;
			}

			int newIndex = Mathf.Clamp(index, 0, m_values.Count - 1);
			bool changed = newIndex != m_index;
			m_index = newIndex;
			UpdateValueText();

			if (changed && OnValueChanged != null)
			{
				OnValueChanged(m_index);
			}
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
		}

		public void Deactivate()
		{
			if (!m_active)
			{
				return;
			}

			UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.Back);

			m_active = false;
			Selectable.navigation = m_navigation;
			SetSelectedAnim(false);

			if (OnActiveStatusChanged != null)
			{
				OnActiveStatusChanged(false);
			}

			if (MenuManager.HasInstance)
			{
				MenuManager.Instance.UpdateInputBar();
			}
		}

		public bool IsActive()
		{
			return m_active;
		}

		public void MoveSelection()
		{
			if (!m_active)
			{
				return;
			}

			SellarenInputManager inputManager = GlobalAccessor.InputManager;

			// Confirm and cancel both deactivate; each step already applied its value, so cancel
			// does not undo any change.
			if (inputManager.cancelWasPressed || inputManager.confirmWasPressed)
			{
				Deactivate();
				return;
			}

			if (inputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Right, false))
			{
				Step(1);
			}
			else if (inputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Left, false))
			{
				Step(-1);
			}
		}

		private void Step(int direction)
		{
			// With zero or one value there is nothing to step to, so only the error sound plays.
			if (m_values.Count <= 1)
			{
				UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.Error);
				return;
			}

			UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.Navigate);
			// Adding Count before the modulo keeps the index non-negative: stepping -1 from index
			// 0 with three values gives (0-1+3)%3 = 2, and stepping +1 from index 2 gives 0.
			SetValue((m_index + direction + m_values.Count) % m_values.Count);
		}

		private void UpdateValueText()
		{
			if (m_valueText == null)
			{
				return;
			}

			string value = m_values.Count > 0 ? m_values[m_index] : string.Empty;
			m_valueText.text = m_localizeValues ? TextUtils.Translate(value, LocalizationType.Menu) : value;
		}
	}
}
