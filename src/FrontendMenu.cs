using System;
using System.Collections.Generic;
using UnityEngine;
using Sellaren.UIEvent;

namespace Sellaren
{
	/// <summary>
	/// Base of every menu that MenuManager stacks. The manager opens a menu when it is pushed, gives
	/// and takes focus as menus go on and off above it, and closing a menu takes it off the stack.
	/// </summary>
	public class FrontendMenu : BaseObject, IUIEventHandler, IInputActionHandler
	{
		/// <summary>
		/// A page that a menu can push on top of itself.
		/// </summary>
		[Serializable]
		public class SubMenuDef
		{
			public FrontendMenu prefab;
		}

		[SerializeField]
		protected List<MenuActionDef> globalActionDefinitions = new List<MenuActionDef>();
		[SerializeField]
		protected List<SubMenuDef> subMenuDefinitions = new List<SubMenuDef>();

		protected AnimatorWrapper m_animator;
		protected Game m_game;
		protected UIEventBus m_UIEventBus;

		protected bool m_isActive = false;
		protected bool m_closing = false;

		public bool IsActive
		{
			get { return m_isActive; }
		}

		/// <summary>
		/// MenuManager updates the current menu; a menu is not updated on its own.
		/// </summary>
		protected override void Update()
		{
		}

		/// <summary>
		/// Called once by MenuManager right after the menu object is created or registered.
		/// </summary>
		public virtual void OnMenuInstantiated()
		{
			m_animator = GetComponent<AnimatorWrapper>();
			m_game = GlobalAccessor.Game;
			if (m_game != null)
			{
				m_UIEventBus = m_game.uiEventBus;
			}
		}

		/// <summary>
		/// Called by MenuManager when the menu is pushed. justOpened is false when the menu was
		/// already in the stack and is only brought back to the top.
		/// </summary>
		public void OpenMenu(bool justOpened)
		{
			m_closing = false;

			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}

			SetMenuActive(true, true);
			OnMenuOpen(justOpened);
			OnAvailableInputActionsUpdated();
		}

		public void CloseMenu()
		{
			if (m_closing)
			{
				return;
			}

			m_closing = true;
			OnClosingMenu();
			CloseMenuInternal();
		}

		protected virtual void OnMenuOpen(bool justOpened)
		{
		}

		protected virtual void OnClosingMenu()
		{
		}

		/// <summary>
		/// Hides the menu and takes it out of the menu stack.
		/// </summary>
		protected virtual void CloseMenuInternal()
		{
			SetMenuActive(false, false);

			if (MenuManager.HasInstance)
			{
				MenuManager.Instance.RemoveMenuFromStack(this);
			}
		}

		/// <summary>
		/// An inactive menu ignores input. keepGameObjectVisible leaves the object shown, so a menu
		/// under another one stays on screen.
		/// </summary>
		protected virtual void SetMenuActive(bool active, bool keepGameObjectVisible)
		{
			m_isActive = active;

			if (!keepGameObjectVisible && gameObject.activeSelf != active)
			{
				gameObject.SetActive(active);
			}
		}

		public virtual void OnLostFocus()
		{
			SetMenuActive(false, true);
		}

		public virtual void OnGotFocus()
		{
			// A hidden menu given the focus, such as the mail a terror mail display shows, is opened.
			if (!gameObject.activeSelf)
			{
				OpenMenu(false);
				return;
			}

			SetMenuActive(true, true);
			OnAvailableInputActionsUpdated();
		}

		/// <summary>
		/// Fills the input bar with the menu's global actions that are flagged for it.
		/// </summary>
		public virtual void AddActionsToInputBar()
		{
			if (!InputBar.HasInstance)
			{
				return;
			}

			InputBar inputBar = InputBar.Instance;
			inputBar.ClearButtons();

			for (int i = 0; i < globalActionDefinitions.Count; i++)
			{
				if (globalActionDefinitions[i].active && globalActionDefinitions[i].showOnInputBar)
				{
					inputBar.AddButton(globalActionDefinitions[i]);
				}
			}
		}

		/// <summary>
		/// Runs each active global action whose input action was pressed this frame.
		/// </summary>
		protected void ExecutePressedGlobalActions()
		{
			for (int i = 0; i < globalActionDefinitions.Count; i++)
			{
				if (globalActionDefinitions[i].active && GlobalAccessor.InputManager.WasActionPressed((int)globalActionDefinitions[i].inputActionTagIndex))
				{
					ExecuteMenuAction(globalActionDefinitions[i].menuAction);
				}
			}
		}

		protected virtual void ExecuteMenuAction(MenuActionType actionType)
		{
			Debug.Log(name + ": menu action " + actionType + " has no handler.");
		}

		protected virtual List<InputActionTagIndex> GetAvailableInputActions()
		{
			List<InputActionTagIndex> availableInputActions = new List<InputActionTagIndex>();

			for (int i = 0; i < globalActionDefinitions.Count; i++)
			{
				if (globalActionDefinitions[i].active && globalActionDefinitions[i].showOnInputBar)
				{
					availableInputActions.Add(globalActionDefinitions[i].inputActionTagIndex);
				}
			}

			return availableInputActions;
		}

		/// <summary>
		/// Input actions the top menu receives. A menu runs its global actions itself from
		/// DoUpdate, as the game's menus do, so the base has nothing to add.
		/// </summary>
		protected virtual void OnInputAction(InputActionEventData inputEvent)
		{
		}

		/// <summary>
		/// The input bar follows the top menu only, so a menu below it does not change the bar.
		/// </summary>
		protected void OnAvailableInputActionsUpdated()
		{
			if (MenuManager.HasInstance && MenuManager.Instance.CurrentMenu == this)
			{
				if (m_UIEventBus != null)
				{
					m_UIEventBus.FireEvent(new NotifyCurrentInputActionsEvent(GetAvailableInputActions()));
				}
				MenuManager.Instance.UpdateInputBar();
			}
		}

		void IInputActionHandler.OnInputAction(InputActionEventData inputEvent)
		{
			OnInputAction(inputEvent);
		}

		void IUIEventHandler.HandleEvent(UIEventBase uiEvent)
		{
			// Menus take their input through OnInputAction; bus events only concern the HUD
			// elements that register for them.
		}
	}
}
