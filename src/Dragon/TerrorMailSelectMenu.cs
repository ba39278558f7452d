/*
 * Pause-menu page for picking a terror mail from the grid. Each frame it runs the menu action of
 * every active global action whose input was pressed, then updates the pause manager. Select opens
 * the current mail when the grid allows it, and Close unpauses the game. Focus changes are passed
 * to the grid so icons drive the highlight only while this menu is focused.
 */
using UnityEngine;

namespace Sellaren.Dragon {
	public class TerrorMailSelectMenu : FrontendMenu {
		public enum InventoryMenuAction {
			Select,
			Close
		}

		[SerializeField]
		TerrorMailGrid m_selectionGrid;

		[SerializeField]
		PostFabricEvent m_sndHiglight;

		[SerializeField]
		PostFabricEvent m_sndSelect;

		[SerializeField]
		PostFabricEvent m_sndBack;

		DragonInputManager m_inputManager;

		protected override void Awake() {
			base.Awake();

			m_inputManager = DragonGlobalAccessor.DragonInputManager;
		}

		public override void DoUpdate() {
			base.DoUpdate();

			for (int i = 0; i < globalActionDefinitions.Count; ++i) {
				if (globalActionDefinitions[i].active && DragonGlobalAccessor.DragonInputManager.WasActionPressed((int)globalActionDefinitions[i].inputActionTagIndex)) {
					ExecuteMenuAction(globalActionDefinitions[i].menuAction);
				}
			}
			DragonGlobalAccessor.DragonGame.m_pauseManager.DoUpdate();
		}

		protected override void ExecuteMenuAction(MenuActionType actionType) {
			// The action value is cast to the local enum by number, so 0 means Select and 1 means
			// Close.
			switch ((InventoryMenuAction)actionType) {
				case InventoryMenuAction.Select:
					SelectItem();
					break;
				case InventoryMenuAction.Close:
					DragonGlobalAccessor.DragonGame.UnpauseGame(false);
					break;
			}
		}

		void SelectItem() {
			if (m_selectionGrid.CanSelect()) {
				Debug.Log("SND Terror Type Mail Selected.");
				m_sndSelect.PlayEvent();
				m_selectionGrid.OpenTerrorMail();
			}
		}

		/// <summary>
		/// Does not call the base method. It only subscribes the grid and refreshes it.
		/// </summary>
		protected override void OnMenuOpen(bool justOpened) {
			m_selectionGrid.ChangedFocus(true);
			m_selectionGrid.OnMenuOpened();
		}

		void UpdateSelectedItem() {
			m_sndHiglight.PlayEvent();
		}

		public override void OnGotFocus() {
			base.OnGotFocus();
			m_selectionGrid.ChangedFocus(true);
			// Regaining focus closes this menu and, when the pause menu is still on the stack,
			// shows it again.
			CloseMenu();
			if (Singleton<MenuManager>.Instance.IsInMenuStack(typeof(DragonPauseMenu))) {
				(Singleton<MenuManager>.Instance.GetMenu(typeof(DragonPauseMenu)) as DragonPauseMenu).ShowMenu();
			}
		}

		public override void OnLostFocus() {
			// The grid unsubscribes before the base focus handling runs.
			m_selectionGrid.ChangedFocus(false);
			base.OnLostFocus();
		}
	}
}
