/*
 * Runs a pause-menu page that shows inventory groups and has one action, Close, which unpauses the
 * game. Its groups are told the menu opened both on open and on regaining focus.
 */
using UnityEngine;

namespace Sellaren.Dragon {

    public class ResourcesMenu : FrontendMenu {
        [SerializeField]
        private InventoryGroup[] m_inventoryGroups;

        public ResourcesMenu() {
        }

        public override void DoUpdate() {
            for (int i = 0; i < this.globalActionDefinitions.Count; i++) {
                if (this.globalActionDefinitions[i].active && DragonGlobalAccessor.DragonInputManager.WasActionPressed((int)this.globalActionDefinitions[i].inputActionTagIndex)) {
                    this.ExecuteMenuAction(this.globalActionDefinitions[i].menuAction);
                }
            }
            // Checks every active global action for a press this frame before updating the pause
            // manager.
            DragonGlobalAccessor.DragonGame.m_pauseManager.DoUpdate();
            return;
        }

        protected override void ExecuteMenuAction(MenuActionType actionType) {
            switch ((ResourcesMenuAction)actionType) {
                case ResourcesMenu.ResourcesMenuAction.Close:
                    DragonGlobalAccessor.DragonGame.UnpauseGame(false);
                    break;
            }
            return;
        }

        /// <summary>
        /// Unlike the inventory menu, this notifies groups from first to last and sets no
        /// selection.
        /// </summary>
        public override void OnGotFocus() {
            base.OnGotFocus();
            for (int i = 0; i < this.m_inventoryGroups.Length; i++) {
                this.m_inventoryGroups[i].OnMenuOpened();
            }
            return;
        }

        protected override void OnMenuOpen(bool justOpened) {
            base.OnMenuOpen(justOpened);
            for (int i = 0; i < this.m_inventoryGroups.Length; i++) {
                this.m_inventoryGroups[i].OnMenuOpened();
            }
            return;
        }

        public enum ResourcesMenuAction {
            Close
        }
    }
}
