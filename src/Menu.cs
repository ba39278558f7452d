/*
 * Defines a serializable entry that ties an input action to a pop-up dialog result, and a menu
 * that creates option objects from prefabs and keeps at most one of them selected. CreateOption
 * instantiates each option and wires its selection and action events back to this list. AddOption
 * appends it, so an option's MenuIndex matches its list slot when each one is added before the
 * next is created. Selection changes go through OnOptionSelectionStateChanged, which moves the
 * highlight, plays the highlight sound and refreshes the input bar. Confirm activates the selected
 * option; sliders and spinners are two-step options that stay active until deactivated, and
 * m_activeIndex records which one that is.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Rewired;
using Sellaren;

namespace Sellaren
{
	/// <summary>
	/// Serializable so each entry can be edited in the Unity inspector.
	/// </summary>
	[Serializable]
	public class PopUpMenuActionDef
	{
		public string inputActionTagName;
		public InputActionTagIndex inputActionTagIndex;
		public PopUpDialogResult popUpResult;			// Which result will this action correspond to
		public bool showOnInputBar = true;
		public bool active = true;
	}

	// List of options
	// The list controls which option is currently selected
	// Only one option can be selected at any given time
	// The rest of the options will be unselected
	public class FrontendMenuOptionsList : FrontendMenu, IUIEventHandler, IInputActionHandler
	{
		[SerializeField]
		protected List<MenuOptionDef> optionDefinitions;
		[SerializeField]
		protected FrontendMenuOption optionPrefab;
		[SerializeField]
		protected Transform optionsContainer;
		/// <summary>
		/// Created options in list order; each option's MenuIndex is the Count at the moment it was
		/// created.
		/// </summary>
		protected List<FrontendMenuOption> m_optionsList = new List<FrontendMenuOption>();
		/// <summary>
		/// Currently highlighted option; set to Invalid when an option reports that it was
		/// deselected.
		/// </summary>
		protected MenuOptionIndex m_selectedIndex = new MenuOptionIndex(0);
		/// <summary>
		/// Last option activated as a two-step option, so SelectCurrentOption can deactivate it
		/// before another one takes over.
		/// </summary>
		protected MenuOptionIndex m_activeIndex = new MenuOptionIndex(0);
		/// <summary>
		/// Records the selection at the moment focus is lost.
		/// </summary>
		protected MenuOptionIndex m_onLostFocusSelectedIndex = MenuOptionIndex.Invalid;
		/// <summary>
		/// Selection restored on close and applied on a fresh open; ClearOptions sets it back to 0.
		/// </summary>
		protected MenuOptionIndex m_defaultIndex = new MenuOptionIndex(0);

		protected override void SetMenuActive(bool active, bool keepGameObjectVisible)
		{
			base.SetMenuActive(active, keepGameObjectVisible);

			// Option components and their Selectables follow the menu's active state, so options
			// are disabled whenever the menu is inactive.
			SetOptionsEnabled(active);
		}

		public override void OnMenuInstantiated()
		{
			base.OnMenuInstantiated();

        	BuildOptionsList();
		}

		protected override void OnMenuOpen(bool justOpened)
		{
			base.OnMenuOpen(justOpened);
			// When justOpened is false, the current selection is kept instead of being reset.
			if (justOpened)
			{
				ResetSelectedOption();
			}
		}

		protected override void OnClosingMenu()
		{
			base.OnClosingMenu();

			FrontendMenuOption selectedOption = GetSelectedOption();
			if (selectedOption != null)
			{
				// Only sliders and spinners need deactivating, so an option that is still open
				// does not carry its active state into the next opening.
				OptionSlider sliderOption = selectedOption as OptionSlider;
				if (sliderOption != null)
				{
					sliderOption.Deactivate();
				}

				OptionSpinner spinnerOption = selectedOption as OptionSpinner;
				if (spinnerOption != null)
				{
					spinnerOption.Deactivate();
				}
			}

			// if we are closing the menu, we need to restore the default selected index
			m_selectedIndex = m_defaultIndex;
		}

		public override void OnLostFocus()
		{
			base.OnLostFocus();
			m_onLostFocusSelectedIndex = m_selectedIndex;
		}

		public override void OnGotFocus()
		{
			base.OnGotFocus();
			// Reapplies SetSelected and SetHighlighted to the current option when focus returns.
			ResetCurrentSelectedOptionAnimation();
		}

		protected override List<InputActionTagIndex> GetAvailableInputActions()
		{
			// Each child will return the available input actions based on the status
			List<InputActionTagIndex> availableInputActions = base.GetAvailableInputActions();
			// With no valid selection or no options, only the base actions are returned; otherwise
			// the selected option's actions flagged showOnInputBar are appended.
			if (m_selectedIndex.IsValid() && m_optionsList.Count > 0)
			{
				List<MenuActionDef> availableActions = m_optionsList[ m_selectedIndex ].OptionActions;

				if (availableActions != null)
				{
					for (int index = 0; index < availableActions.Count; ++index)
					{
						if (availableActions[index].showOnInputBar)
						{
							availableInputActions.Add( availableActions[ index ].inputActionTagIndex );
						}
					}
				}
			}
			return availableInputActions;
		}

		protected override void OnInputAction(InputActionEventData inputEvent)
		{
			// Ignore input actions while closing
			if (m_closing || m_isActive == false)
			{
				return;
			}

			// The selected option gets the first chance at the input and returns true when it
			// handles the event, which ends processing here.
			if (m_selectedIndex.IsValid() && m_optionsList[m_selectedIndex].OnInputAction(inputEvent))
			{
				// Input action was consumed by the selected menu option
				return;
			}

			// Confirm activates the selected option; an active slider or spinner closes itself on it.
			if (inputEvent != null && m_selectedIndex.IsValid() && inputEvent.actionId == RewiredConsts.Action.Confirm)
			{
				// Confirm is consumed here in both branches, so the base menu never receives it
				// while an option is selected.
				ITwoStepMenuOption twoStepOption = m_optionsList[m_selectedIndex] as ITwoStepMenuOption;
				if (twoStepOption == null || !twoStepOption.IsActive())
				{
					SelectCurrentOption();
				}
				return;
			}
			
			// Base menu also checks input actions
			base.OnInputAction( inputEvent );
		}

		/// <summary>
		/// Forwards to the selected option after a bounds check, and returns false whatever the
		/// option does.
		/// </summary>
		public bool OnInputAction()
		{
			if (m_optionsList != null && m_selectedIndex.IsValid() && (int)m_selectedIndex < m_optionsList.Count)
			{
				m_optionsList[m_selectedIndex].OnInputAction();
			}

			return false;
		}

		protected virtual Transform GetOptionsContainer(FrontendMenuOption option)
		{
			// Options go under this menu's own transform when no container is assigned.
			return optionsContainer != null ? optionsContainer : this.transform;
		}

		protected virtual void BuildOptionsList()
		{
			// Definitions are turned into options in order, each one added before the next is
			// created, so definition i gets MenuIndex i when the list starts empty.
			for (int index = 0; index < optionDefinitions.Count; ++index)
			{
				MenuOptionDef optionDef = optionDefinitions[index];
				FrontendMenuOption option = CreateOption(optionPrefab, optionDef.actions, optionDef.textId);
				AddOption(option);
			}
		}

		protected virtual FrontendMenuOption CreateOption(FrontendMenuOption prefab, List<MenuActionDef> actions, string textId)
		{
			if (prefab == null)
			{
				Debug.LogError("Prefab menu option was null.");
				return null;
			}

			FrontendMenuOption option = Instantiate(prefab);

			option.Owner = this;
			// The index comes from Count before the option is added; for example, with 3 options
			// already listed the new one gets index 3.
			option.MenuIndex = new MenuOptionIndex(m_optionsList.Count);
			option.OptionActions = actions;
			option.SetText(textId);
			// The Selectable stays off until SetOptionsEnabled runs as the menu becomes active.
			option.Selectable.enabled = false;

			// Passing false for worldPositionStays keeps the prefab's local layout under the new
			// parent.
			option.transform.SetParent(GetOptionsContainer( option ), false );

			option.onOptionSelectionStateChanged += OnOptionSelectionStateChanged;
			option.onOptionActionExecuted += ExecuteMenuAction;
			return option;
		}

		/// <summary>
		/// Same as the other overload, except that it parents the option to the given container
		/// instead of the one from GetOptionsContainer.
		/// </summary>
		protected virtual FrontendMenuOption CreateOption(FrontendMenuOption prefab, List<MenuActionDef> actions, string textId, Transform optionContainer)
		{
			if (prefab == null)
			{
				Debug.LogError("Prefab menu option was null.");
				return null;
			}

			FrontendMenuOption option = Instantiate(prefab);

			option.Owner = this;
			option.MenuIndex = new MenuOptionIndex(m_optionsList.Count);
			option.OptionActions = actions;
			option.SetText(textId);
			option.Selectable.enabled = false;

			option.transform.SetParent(optionContainer, false );

			option.onOptionSelectionStateChanged += OnOptionSelectionStateChanged;
			option.onOptionActionExecuted += ExecuteMenuAction;
			return option;
		}

		protected OptionSlider AddSliderOption(FrontendMenuOption sliderOptionPrefab, string textId, OptionSlider.SliderValueChangedHandler OnSliderValueChanged, OptionSlider.TwoStepOptionActiveStatusChangedHandler OnSliderActiveStatusChanged, float defaultValue)
		{			
			// The prefab must carry an OptionSlider, because the result of the cast is used
			// without a check.
			OptionSlider optionSlider = CreateOption(sliderOptionPrefab, null, textId) as OptionSlider;
			// The default is set before the handlers are attached, so the caller's
			// OnSliderValueChanged is not invoked for the initial value.
			optionSlider.SetValue( defaultValue );
			optionSlider.OnSliderValueChanged += OnSliderValueChanged;
			optionSlider.OnActiveStatusChanged += OnSliderActiveStatusChanged;
			AddOption(optionSlider);

			return optionSlider;
		}
		
		protected OptionSlider AddSliderOption(FrontendMenuOption sliderOptionPrefab, string textId, OptionSlider.SliderValueChangedHandler OnSliderValueChanged, OptionSlider.TwoStepOptionActiveStatusChangedHandler OnSliderActiveStatusChanged, float defaultValue, Transform optionContainer)
		{
			OptionSlider optionSlider = CreateOption(sliderOptionPrefab, null, textId, optionContainer) as OptionSlider;
			optionSlider.SetValue( defaultValue );
			optionSlider.OnSliderValueChanged += OnSliderValueChanged;
			optionSlider.OnActiveStatusChanged += OnSliderActiveStatusChanged;
			AddOption(optionSlider);

			return optionSlider;
		}

		protected OptionSpinner AddSpinnerOption(FrontendMenuOption spinnerOptionPrefab, string textId, List<string> spinnerValuesList, bool localizeValues, SpinnerValueChangedHandler OnSpinnerValueChanged, TwoStepOptionActiveStatusChangedHandler OnSpinnerActiveStatusChanged, int defaultIndex)
		{			
			OptionSpinner optionSpinner = CreateOption(spinnerOptionPrefab, null, textId) as OptionSpinner;
			// Values load starting at index 0, then defaultIndex is applied before the handlers
			// are attached, so the caller's handler does not fire for the initial value.
			optionSpinner.InitValues(spinnerValuesList, localizeValues, 0);
			optionSpinner.SetValue( defaultIndex );
			optionSpinner.OnValueChanged += OnSpinnerValueChanged;
			optionSpinner.OnActiveStatusChanged += OnSpinnerActiveStatusChanged;
			AddOption(optionSpinner);

			return optionSpinner;
		}

		protected OptionSpinner AddSpinnerOption(FrontendMenuOption spinnerOptionPrefab, string textId, List<string> spinnerValuesList, bool localizeValues, SpinnerValueChangedHandler OnSpinnerValueChanged, TwoStepOptionActiveStatusChangedHandler OnSpinnerActiveStatusChanged, int defaultIndex, Transform optionContainer)
		{			
			OptionSpinner optionSpinner = CreateOption(spinnerOptionPrefab, null, textId, optionContainer) as OptionSpinner;
			optionSpinner.InitValues(spinnerValuesList, localizeValues, 0);
			optionSpinner.SetValue( defaultIndex );
			optionSpinner.OnValueChanged += OnSpinnerValueChanged;
			optionSpinner.OnActiveStatusChanged += OnSpinnerActiveStatusChanged;
			AddOption(optionSpinner);

			return optionSpinner;
		}

		protected void ClearOptions()
		{
			// Removes options from the front, detaching each one first; Unity defers Destroy to
			// the end of the frame, and detaching removes the option from the container's children
			// at once.
			while (m_optionsList.Count > 0)
			{
				FrontendMenuOption option = m_optionsList[0];
				option.transform.SetParent(null);
				GameObject.Destroy(option.gameObject);
				m_optionsList.RemoveAt(0);
			}

			// All indices return to 0 even though the list is now empty; ResetSelectedOption turns
			// an empty list into Invalid.
			m_defaultIndex = new MenuOptionIndex(0);
			m_selectedIndex = m_defaultIndex;
			m_activeIndex = m_defaultIndex;
		}

		protected void SetOptionsEnabled(bool enabled)
		{
			for (int index = 0; index < m_optionsList.Count; ++index)
			{
				// Sets both the option component and its Selectable.
				m_optionsList[index].enabled = m_optionsList[index].Selectable.enabled = enabled;
			}
		}

		protected void AddOption(FrontendMenuOption newOption)
		{
			m_optionsList.Add(newOption);
		}

		protected void OnOptionSelectionStateChanged(MenuOptionIndex optionIndex, bool selected)
		{
			// Ignore selections when the menu is not active
			if (m_isActive == false)
			{
				return;
			}

			MenuOptionIndex prevIndex = m_selectedIndex;

			// A deselect report clears the selection to Invalid no matter which option sent it.
			m_selectedIndex = selected ? optionIndex : MenuOptionIndex.Invalid;

			OnSelectedOptionIndexChangedInternal(prevIndex, m_selectedIndex);

			// The input bar is rebuilt from GetAvailableInputActions, which depends on the new
			// selection.
			OnAvailableInputActionsUpdated();
		}

		protected void ResetSelectedOption()
		{
			SetSelectedOptionIndex(m_optionsList.Count > 0 ? m_defaultIndex : MenuOptionIndex.Invalid);
		}

		protected void SetDefaultOptionIndex(int optionIndex)
		{
			m_defaultIndex = new MenuOptionIndex(optionIndex);
		}

		protected void SetSelectedOptionIndex(int optionIndex)
		{
			// Uses the same path as an option reporting itself selected, so the call is ignored
			// while the menu is inactive.
			OnOptionSelectionStateChanged(new MenuOptionIndex(optionIndex), true);
		}

		protected FrontendMenuOption GetSelectedOption()
		{
			// Returns null when nothing is selected or the list is empty.
			if (m_selectedIndex.IsValid() && m_optionsList.Count > 0)
			{
				return m_optionsList[m_selectedIndex];
			}

			return null;
		}

		protected MenuOptionIndex GetSelectedOptionIndex()
		{
			return m_selectedIndex;
		}

		protected void SelectCurrentOption()
		{
			if (m_optionsList.Count <= 0)
			{
				Debug.LogError("Big error");
			}

			FrontendMenuOption newOption = GetSelectedOption();
        
			// The previously activated option is looked up by m_activeIndex, which must still fall
			// inside the list.
			var previousOption = (m_optionsList[m_activeIndex] as ITwoStepMenuOption);
			// The option that was active before is only deactivated when it reports it is still
			// active.
			if (previousOption != null && previousOption.IsActive())
			{
				previousOption.Deactivate();
			}
			
			if (newOption != null)
			{
				// Every selected option receives OnInputAction; only two-step options also become
				// the active index and get activated.
				newOption.OnInputAction();

				ITwoStepMenuOption twoStepMenuOption = newOption as ITwoStepMenuOption;
				if (twoStepMenuOption != null)
				{
					m_activeIndex = m_selectedIndex;
					twoStepMenuOption.Activate();
				}
			}
		}

		private void OnSelectedOptionIndexChangedInternal(MenuOptionIndex prevIndex, MenuOptionIndex newIndex)
		{
			if (prevIndex.IsValid() && m_optionsList.Count > 0)
			{
				// Removes the highlight from the previous option before the new one is
				// highlighted.
				m_optionsList[prevIndex].SetHighlighted(false);
			}

			if (newIndex.IsValid() && m_optionsList.Count > 0)
			{
				m_optionsList[newIndex].SetSelected();
				m_optionsList[newIndex].SetHighlighted( true );


				// The sound plays only when the index actually changes; reselecting index 2 while
				// it is already selected re-highlights the option silently.
				if ((int)prevIndex != (int)newIndex)
				{
					// Play an audio event
					UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.Highlight);
				}
			}
			// Subclasses are notified even when the list is empty or either index is Invalid.
			OnSelectedOptionIndexChanged(prevIndex, newIndex);
		}

		public void ResetCurrentSelectedOptionAnimation()
		{
			// The bounds check keeps a stale index from throwing after the list has shrunk.
			if (m_optionsList != null && m_selectedIndex.IsValid() && (int)m_selectedIndex < m_optionsList.Count)
			{
				m_optionsList[m_selectedIndex].SetSelected();
				m_optionsList[m_selectedIndex].SetHighlighted( true );
			}
		}
		
		/// <summary>
		/// Empty hook that subclasses can override to react to selection changes.
		/// </summary>
		protected virtual void OnSelectedOptionIndexChanged(MenuOptionIndex prevIndex, MenuOptionIndex newIndex)
		{
		}
	}
}
