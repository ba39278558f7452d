/*
 * Singleton input hint bar driven by the game's UI event bus. Start fetches the animator wrapper,
 * subscribes to input-method changes and calls Init, which hides the bar and registers for
 * visibility and current-action events. Showing activates the object and sets Visible; hiding
 * clears Visible and deactivates the object only after the animator's Active parameter turns
 * false. Buttons are instanced from a prefab into the container after its first child, which
 * ClearButtons keeps.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Sellaren.UIEvent;

namespace Sellaren
{
	[RequireComponent(typeof(AnimatorWrapper))]
	public class InputBar : Singleton<InputBar>, IUIEventHandler
	{
		[SerializeField] private Transform m_buttonsContainer = null;
		[SerializeField] private InputBarButton m_buttonPrefab = null;

		private UIEventBus m_uiEventBus;

		private AnimatorWrapper m_animator;
		/// <summary>
		/// Parameter hashes are computed once, when the field initialisers run.
		/// </summary>
		private int m_animHashVisible = Animator.StringToHash("Visible");
		private int m_animHashActive = Animator.StringToHash("Active");

		/// <summary>
		/// Serialized but hidden from the inspector; replaced by each NotifyCurrentInputActions
		/// event.
		/// </summary>
		[SerializeField, HideInInspector]
		private List<InputActionTagIndex> m_buttonTags;

		protected override void Start()
		{
			base.Start();
			m_animator = GetComponent<AnimatorWrapper>();
			GlobalAccessor.InputManager.OnInputMethodChangedEvent += OnInputMethodChanged;
			Init();
		}

		public void Init()
		{
			Game game = GlobalAccessor.Game;

			m_uiEventBus = game.uiEventBus;

			SellarenInputManager inputManager = GlobalAccessor.InputManager;

			// The bar starts hidden until a visibility event shows it.
			gameObject.SetActive(false);

			// HUD Visibility
			m_uiEventBus.RegisterHandler<InputBarVisibilityEvent>(this);
			m_uiEventBus.RegisterHandler<NotifyCurrentInputActionsEvent>(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (GlobalAccessor.InputManager != null)
			{
				GlobalAccessor.InputManager.OnInputMethodChangedEvent -= OnInputMethodChanged;
			}

			if (m_uiEventBus != null)
			{
				m_uiEventBus.UnregisterHandler<InputBarVisibilityEvent>(this);
				m_uiEventBus.UnregisterHandler<NotifyCurrentInputActionsEvent>(this);
				m_uiEventBus = null;
			}
		}

		void IUIEventHandler.HandleEvent(UIEventBase uiEvent)
		{
			// Event types other than these two are ignored.
			switch (uiEvent.eventType)
			{
				case UIEventType.SetInputBarVisibility:
					InputBarVisibilityEvent evt = (InputBarVisibilityEvent) uiEvent;
					SetInputBarVisibility(evt.visible);

					return;

				case UIEventType.NotifyCurrentInputActions:
					m_buttonTags = ((NotifyCurrentInputActionsEvent)uiEvent).buttonTags;
					UpdateButtons();

					return;
			}
		}

		private void OnInputMethodChanged()
		{
			// Refreshes only once a tag list exists.
			if (m_buttonTags != null)
			{
				UpdateButtons();
			}
		}

		#region Buttons
		private void UpdateButtons()
		{
		}

		public void AddButton(MenuActionDef menuDef)
		{
			// The tag list stays free of repeats.
			if (!m_buttonTags.Contains(menuDef.inputActionTagIndex))
			{
				m_buttonTags.Add(menuDef.inputActionTagIndex);
			}

			InputBarButton buttonComponent = Instantiate<InputBarButton>(m_buttonPrefab);
			buttonComponent.transform.SetParent(m_buttonsContainer, false);
			// Sibling index 1 places each new button right after the container's first child, so
			// the newest button comes first among the buttons.
			buttonComponent.transform.SetSiblingIndex(1);

			buttonComponent.SetButtonImageActionID((int)menuDef.inputActionTagIndex);
			buttonComponent.SetText(menuDef.inputActionTagName);
		}

		public void ClearButtons()
		{
			// Child 0 is kept; detaching before Destroy matters because Destroy takes effect at
			// the end of the frame, so without it childCount would not drop and the loop would not
			// end.
			while (m_buttonsContainer.childCount > 1)
			{
				Transform button = m_buttonsContainer.GetChild(1);
				button.SetParent(null, false);
				Destroy(button.gameObject);
			}

			m_buttonTags.Clear();
		}
		#endregion

		public void SetInputBarVisibility(bool visible)
		{
			if (visible)
			{
				if (!gameObject.activeInHierarchy)
				{
					gameObject.SetActive(true);
				}
			}
			else
			{
				// The listener is added on hide and removed once Active reads false, which is when
				// the object is deactivated.
				m_animator.AddParameterListener(m_animHashActive, OnAnimatorActiveParamChanged);
			}

			m_animator.SetBool(m_animHashVisible, visible);
		}

		private void OnAnimatorActiveParamChanged(int paramNameHash)
		{
			// Acts only when the Active parameter itself has just become false.
			if (paramNameHash == m_animHashActive && !m_animator.GetBool(paramNameHash))
			{
				m_animator.RemoveParameterListener(m_animHashActive, OnAnimatorActiveParamChanged);
				gameObject.SetActive(false);
			}
		}
	}
}
