using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace Sellaren
{
	/// <summary>
	/// One entry of a FrontendMenuOptionsList. Its Selectable reports selection changes to the
	/// owning list, and its actions run when the option is confirmed.
	/// </summary>
	public class FrontendMenuOption : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		public delegate void OptionSelectionStateChangedHandler(MenuOptionIndex optionIndex, bool selected);

		public event OptionSelectionStateChangedHandler onOptionSelectionStateChanged;
		public event Action<MenuActionType> onOptionActionExecuted;

		[SerializeField]
		private Selectable m_selectable;
		[SerializeField]
		private TextMeshProUGUI m_text;
		[SerializeField]
		private Animator m_optionAnimator;

		private List<MenuActionDef> m_optionActions;
		private bool m_highlighted;
		private bool m_wasActive;

		private int m_animHashHighlighted = Animator.StringToHash("Highlighted");
		private int m_animHashSelected = Animator.StringToHash("Selected");

		public FrontendMenu Owner { get; set; }
		public MenuOptionIndex MenuIndex { get; set; }

		public List<MenuActionDef> OptionActions
		{
			get { return m_optionActions; }
			set { m_optionActions = value; }
		}

		public Selectable Selectable
		{
			get
			{
				if (m_selectable == null)
				{
					m_selectable = GetComponent<Selectable>();
				}
				return m_selectable;
			}
		}

		protected virtual void Awake()
		{
			if (m_selectable == null)
			{
				m_selectable = GetComponent<Selectable>();
			}

			if (m_optionAnimator == null)
			{
				m_optionAnimator = GetComponent<Animator>();
			}
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
			onOptionSelectionStateChanged = null;
			onOptionActionExecuted = null;
		}

		/// <summary>
		/// A highlighted two-step option that has been activated reads the directional input
		/// itself each frame.
		/// </summary>
		protected virtual void Update()
		{
			ITwoStepMenuOption twoStepOption = this as ITwoStepMenuOption;
			bool active = twoStepOption != null && twoStepOption.IsActive();
			// The press that activated the option is not read again as the one that closes it.
			if (m_highlighted && active && m_wasActive)
			{
				twoStepOption.MoveSelection();
			}
			m_wasActive = active;
		}

		public void SetText(string textId)
		{
			if (m_text != null)
			{
				m_text.text = TextUtils.Translate(textId, LocalizationType.Menu);
			}
		}

		public void SetHighlighted(bool highlighted)
		{
			m_highlighted = highlighted;

			if (m_optionAnimator != null)
			{
				m_optionAnimator.SetBool(m_animHashHighlighted, highlighted);
			}
		}

		/// <summary>
		/// Makes this option the event system's selection, so UI navigation starts from it.
		/// </summary>
		public void SetSelected()
		{
			if (Selectable != null && EventSystem.current != null && EventSystem.current.currentSelectedGameObject != Selectable.gameObject)
			{
				Selectable.Select();
			}
		}

		public void SetSelectedAnim(bool selected)
		{
			if (m_optionAnimator != null)
			{
				m_optionAnimator.SetBool(m_animHashSelected, selected);
			}
		}

		/// <summary>
		/// Runs the first active action bound to the event's input action. Returns whether one
		/// was found, so the menu only handles input the option did not use.
		/// </summary>
		public bool OnInputAction(InputActionEventData inputEvent)
		{
			if (inputEvent == null || m_optionActions == null)
			{
				return false;
			}

			for (int i = 0; i < m_optionActions.Count; i++)
			{
				MenuActionDef actionDef = m_optionActions[i];
				if (actionDef.active && (int)actionDef.inputActionTagIndex == inputEvent.actionId)
				{
					ExecuteAction(actionDef);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Confirms the option: its first active action runs.
		/// </summary>
		public void OnInputAction()
		{
			if (m_optionActions == null)
			{
				return;
			}

			for (int i = 0; i < m_optionActions.Count; i++)
			{
				if (m_optionActions[i].active)
				{
					ExecuteAction(m_optionActions[i]);
					return;
				}
			}
		}

		public void OnSelect(BaseEventData eventData)
		{
			if (onOptionSelectionStateChanged != null)
			{
				onOptionSelectionStateChanged(MenuIndex, true);
			}
		}

		public void OnDeselect(BaseEventData eventData)
		{
			if (onOptionSelectionStateChanged != null)
			{
				onOptionSelectionStateChanged(MenuIndex, false);
			}
		}

		private void ExecuteAction(MenuActionDef actionDef)
		{
			UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.Confirm);

			if (onOptionActionExecuted != null)
			{
				onOptionActionExecuted(actionDef.menuAction);
			}
		}
	}
}
