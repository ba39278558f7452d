/*
 * The dialog record is the state every member shares. The show event stores it and translates its
 * texts before the menu is pushed, input is matched against the action list for its type, and
 * closing clears it. While it is null, input is ignored and the input bar lists nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The pop-up menu behind system dialogs and confirmations. It opens on a ShowPopupDialogEvent,
	/// and an action mapped to a result closes it and reports that result to the dialog's owner.
	/// </summary>
	public class PopupDialog : FrontendMenu, IUIEventHandler
	{
		[SerializeField]
		private Localizable m_titleText;

		[SerializeField]
		private Localizable m_bodyText;

		[SerializeField]
		private List<PopUpMenuActionDef> m_okActions = new List<PopUpMenuActionDef>();

		[SerializeField]
		private List<PopUpMenuActionDef> m_yesNoActions = new List<PopUpMenuActionDef>();

		private PopUpDialogData m_dialogData;

		protected override void Awake()
		{
			base.Awake();
			Game game = GlobalAccessor.Game;
			if (game != null)
			{
				// Registering in Awake lets the dialog hear show events before its own menu has
				// been pushed.
				game.uiEventBus.RegisterHandler<DragonUIEvent.ShowPopupDialogEvent>(this);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Game game = GlobalAccessor.Game;
			if (game != null)
			{
				game.uiEventBus.UnregisterHandler<DragonUIEvent.ShowPopupDialogEvent>(this);
			}
		}

		void IUIEventHandler.HandleEvent(UIEventBase uiEvent)
		{
			if (uiEvent.eventType != UIEventType.ShowPopupDialog)
			{
				return;
			}

			// A new show event replaces any earlier dialog data.
			m_dialogData = ((DragonUIEvent.ShowPopupDialogEvent)uiEvent).dialogData;
			if (m_titleText != null)
			{
				m_titleText.Translate(m_dialogData.titleTextId);
			}
			if (m_bodyText != null)
			{
				m_bodyText.Translate(m_dialogData.bodyTextId);
			}

			if (MenuManager.HasInstance)
			{
				MenuManager.Instance.PushMenu(typeof(PopupDialog));
			}
		}

		protected override void OnInputAction(InputActionEventData inputEvent)
		{
			// A null record means no dialog is open or one has just closed, so stray input does
			// nothing.
			if (inputEvent == null || m_closing || !m_isActive || m_dialogData == null)
			{
				return;
			}

			// Every dialog type other than YesNo uses the OK list.
			List<PopUpMenuActionDef> actions = m_dialogData.dialogType == PopUpDialogType.YesNo ? m_yesNoActions : m_okActions;
			for (int i = 0; i < actions.Count; i++)
			{
				// The first active action whose tag matches the pressed action wins; a later
				// duplicate is never reached.
				if (actions[i].active && (int)actions[i].inputActionTagIndex == inputEvent.actionId)
				{
					Close(actions[i].popUpResult);
					return;
				}
			}
		}

		/// <summary>
		/// The menu is closed before the owner hears the result, so the owner may open another
		/// dialog from its handler.
		/// </summary>
		private void Close(PopUpDialogResult result)
		{
			// The field is cleared before closing, so input that arrives during the close finds no
			// dialog.
			PopUpDialogData data = m_dialogData;
			m_dialogData = null;
			CloseMenu();
			data.SendResult(result);
		}

		protected override List<InputActionTagIndex> GetAvailableInputActions()
		{
			List<InputActionTagIndex> availableInputActions = new List<InputActionTagIndex>();
			if (m_dialogData != null)
			{
				List<PopUpMenuActionDef> actions = m_dialogData.dialogType == PopUpDialogType.YesNo ? m_yesNoActions : m_okActions;
				for (int i = 0; i < actions.Count; i++)
				{
					// An inactive action is neither shown on the bar nor accepted as input.
					if (actions[i].active && actions[i].showOnInputBar)
					{
						availableInputActions.Add(actions[i].inputActionTagIndex);
					}
				}
			}
			return availableInputActions;
		}
	}
}
