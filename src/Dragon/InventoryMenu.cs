/*
 * Runs the equipment and consumables page of the pause menu. Each icon carries its group number,
 * and a highlighted icon reports itself through onIconSelected so the menu can track the current
 * group, restart the delayed description box and rebuild the input bar. The Select action either
 * consumes a usable item or toggles which item of the current group is equipped.
 * m_selectedGroupItem holds those choices while the menu is open. m_prevSelectedGroupItem
 * snapshots them on open, and on losing focus only the slots that differ are written back to the
 * inventory asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon {
    public class InventoryMenu : FrontendMenu {
        [SerializeField]
        private float m_showDescriptionDelayTime = 3f;
        /// <summary>
        /// Animator parameter and state hashes are computed once per instance. They are used by
        /// ShowDescription, HideDescription and ResetDescription.
        /// </summary>
        private int m_toggleDescriptionHash = Animator.StringToHash("Toggle");
        private int m_hideDescriptionHash = Animator.StringToHash("Hide");
        private int m_descriptionHiddenHash = Animator.StringToHash("descriptionbox_hidden");
        [SerializeField]
        private InventoryGroup[] m_inventoryGroups;
        private const int INVENTORY_HEIGHT = 3;
        [SerializeField]
        private MenuActionDef m_equipButtonName;
        [SerializeField]
        private MenuActionDef m_useButtonName;
        [SerializeField]
        private MenuActionDef m_unequipButtonName;
        [SerializeField]
        private InventorySelectedItem[] m_inventorySelections;
        /// <summary>
        /// Equipped item per group as it was when the menu opened. OnLostFocus compares against it
        /// to decide which slots changed.
        /// </summary>
        private LibraryItemDetailsBase[] m_prevSelectedGroupItem;
        /// <summary>
        /// Equipped item per group as chosen in this menu. SelectHighlightedItem updates it, and
        /// OnLostFocus commits it.
        /// </summary>
        private LibraryItemDetailsBase[] m_selectedGroupItem;
        [SerializeField]
        private Animator m_descriptionBox;
        [SerializeField]
        private DisplayBox m_displayBoxScript;
        [SerializeField]
        private RectTransform m_descriptionBoxRect;
        [SerializeField]
        private float m_descriptionBoxLeftOffset;
        [SerializeField]
        private float m_descriptionBoxRightOffset;
        [SerializeField]
        private PlayerInventoryAsset m_inventoryAsset;
        [SerializeField]
        private PostFabricEvent m_sndEquipWpn;
        [SerializeField]
        private PostFabricEvent m_sndEquipShld;
        [SerializeField]
        private PostFabricEvent m_sndEquipEle;
        [SerializeField]
        private PostFabricEvent m_sndEquipItm;
        /// <summary>
        /// Group of the highlighted icon, copied from that icon's index. It picks the slot in
        /// m_selectedGroupItem and the equip sound.
        /// </summary>
        private int m_selectedGroup;
        private GenericUnscaledTimer m_descriptionTimer;
        private LibraryItemDetailsBase m_currentItem;
        /// <summary>
        /// True only while OnMenuOpen builds the initial selection, so UpdateSelectedItem skips the
        /// highlight sound during that time.
        /// </summary>
        private bool m_isSettingUp;

        public InventoryMenu() {
        }

        /// <summary>
        /// Deselects every icon and stamps it with the number of its group. For example, each icon
        /// in the third group gets index 2, which later becomes m_selectedGroup when it is
        /// highlighted. Both per-group arrays get one slot per group.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            this.m_descriptionTimer = new GenericUnscaledTimer();
            for (int i = 0; i < this.m_inventoryGroups.Length; i++) {
                LibraryItemDetailsBase[] allItemInfo = this.m_inventoryGroups[i].GetAllItemInfo();
                for (int j = 0; j < allItemInfo.Length; j++) {
                    allItemInfo[j].Deselect();
                    allItemInfo[j].index = i;
                }
            }
            this.m_selectedGroupItem = new LibraryItemDetailsBase[this.m_inventoryGroups.Length];
            this.m_prevSelectedGroupItem = new LibraryItemDetailsBase[this.m_inventoryGroups.Length];
        }

        /// <summary>
        /// Handler for onIconSelected. It moves the highlight animation from the old icon to the
        /// new one and then refreshes the description timer, the group and the input bar.
        /// </summary>
        private void OnSelectedIconChanged(LibraryItemDetailsBase item) {
            this.m_currentItem.Deselect();
            this.m_currentItem = item;
            this.m_currentItem.Select();
            this.UpdateSelectedItem();
            return;
        }

        /// <summary>
        /// Rebuilds the input bar from scratch: first every global action flagged for display, then
        /// at most one item-specific button for the highlighted icon.
        /// </summary>
        public override void AddActionsToInputBar() {
            Singleton<InputBar>.Instance.ClearButtons();
            for (int i = 0; i < this.globalActionDefinitions.Count; i++) {
                MenuActionDef menuActionDef = this.globalActionDefinitions[i];
                if (menuActionDef.showOnInputBar) {
                    Singleton<InputBar>.Instance.AddButton(menuActionDef);
                }
            }
            // A NoItem entry, for example an item not yet found, gets no item button at all.
            if (this.m_currentItem != null && this.m_currentItem.GetItem().ItemType != LootSystem.LootItem.NoItem) {
                LootSystem.LootItem lootItem = this.m_currentItem.GetItem().ItemType;
                // Loot values 14 to 22, or in the Leggings to Robes range, get no button once they
                // are equipped, so they can't be unequipped from here. This relies on the numeric
                // order of the enum.
                if (((int)lootItem >= 14 && (int)lootItem <= 22)
                    || (lootItem >= LootSystem.LootItem.Leggings && lootItem <= LootSystem.LootItem.Robes)) {
                    if (this.m_currentItem.IsEquipped) {
                        return;
                    }
                }
                // Consumables from SmallHeal through Yaknog show Use. Everything else shows
                // Unequip if equipped and Equip otherwise.
                if (lootItem >= LootSystem.LootItem.SmallHeal && lootItem <= LootSystem.LootItem.Yaknog) {
                    Singleton<InputBar>.Instance.AddButton(this.m_useButtonName);
                }
                else {
                    Singleton<InputBar>.Instance.AddButton(this.m_currentItem.IsEquipped ? this.m_unequipButtonName : this.m_equipButtonName);
                }
            }
        }

        protected override void Start() {
            base.Start();
            this.InitMenuCurrentSelection();
        }

        /// <summary>
        /// Polls each active global action for a press this frame and runs its menu action. The
        /// pause manager is then updated from inside the menu.
        /// </summary>
        public override void DoUpdate() {
            base.DoUpdate();
            for (int i = 0; i < this.globalActionDefinitions.Count; i++) {
                if (this.globalActionDefinitions[i].active && DragonGlobalAccessor.DragonInputManager.WasActionPressed((int)this.globalActionDefinitions[i].inputActionTagIndex)) {
                    this.ExecuteMenuAction(this.globalActionDefinitions[i].menuAction);
                }
            }
            DragonGlobalAccessor.DragonGame.m_pauseManager.DoUpdate();
            return;
        }

        /// <summary>
        /// The generic action value is reinterpreted as InventoryMenuAction, so Select is 0 and
        /// Close is 1.
        /// </summary>
        protected override void ExecuteMenuAction(MenuActionType actionType) {
            switch ((InventoryMenuAction)actionType) {
                case InventoryMenu.InventoryMenuAction.Select:
                    // Only a consumable icon that passes CanUseItem is consumed. Every other icon,
                    // including a heal while nobody is damaged, falls through to the equip toggle.
                    ItemDetails itemDetails = this.m_currentItem as ItemDetails;
                    if (itemDetails != null && itemDetails.CanUseItem()) {
                        this.UseItem(itemDetails);
                    }
                    else {
                        this.SelectHighlightedItem(this.m_currentItem);
                    }
                    break;
                case InventoryMenu.InventoryMenuAction.Close:
                    DragonGlobalAccessor.DragonGame.UnpauseGame(false);
                    break;
            }
            return;
        }

        private void UseItem() {
            ItemType type = LootItemToItemType(this.m_currentItem.GetItem().ItemType);
            if (DragonGlobalAccessor.PlayerProgress.GetNumberOfItems(type) > 0) {
                this.m_inventoryAsset.UseItem(type);
            }
            return;
        }

        /// <summary>
        /// Consumes one of the item only when the player holds at least one. The equip sound is
        /// chosen by the current group.
        /// </summary>
        private void UseItem(ItemDetails item) {
            ItemType itemType = item.GetItemType;
            if (DragonGlobalAccessor.PlayerProgress.GetNumberOfItems(itemType) > 0) {
                this.m_inventoryAsset.UseItem(itemType);
                PlayEquipSound();
            }
            return;
        }

        /// <summary>
        /// Maps the six consumable loot values to their ItemType by name.
        /// </summary>
        private ItemType LootItemToItemType(LootSystem.LootItem item) {
            switch (item) {
                case LootSystem.LootItem.SmallHeal:
                    return ItemType.SmallHeal;
                case LootSystem.LootItem.MediumHeal:
                    return ItemType.MediumHeal;
                case LootSystem.LootItem.BigHeal:
                    return ItemType.BigHeal;
                case LootSystem.LootItem.Beetroot:
                    return ItemType.Beetroot;
                case LootSystem.LootItem.Porridge:
                    return ItemType.Porridge;
                case LootSystem.LootItem.Yaknog:
                    return ItemType.Yaknog;
                default:
                    break;
            }
            // Any other loot value logs an error and falls back to SmallHeal, so callers always
            // get a valid ItemType.
            Debug.LogError("LootItem can't be converted to item type.");
            return ItemType.SmallHeal;
        }

        /// <summary>
        /// A new item in the group is equipped only if its Equip returns true. The previously
        /// equipped item is then unequipped and replaced.
        /// </summary>
        private void SelectHighlightedItem(LibraryItemDetailsBase item) {
            // Highlighting the already-equipped item instead unequips it, but only in groups that
            // allow unselecting, and puts the group's FallbackItem in its place.
            if (item != this.m_selectedGroupItem[this.m_selectedGroup]) {
                if (item.Equip()) {
                    if (this.m_selectedGroupItem[this.m_selectedGroup] != null) {
                        this.m_selectedGroupItem[this.m_selectedGroup].UnEquip();
                    }
                    this.m_selectedGroupItem[this.m_selectedGroup] = item;
                    PlayEquipSound();
                }
            }
            else if (this.m_inventoryGroups[this.m_selectedGroup].m_canUnselect && item.GetItem().ItemType != LootSystem.LootItem.NoItem) {
                this.m_selectedGroupItem[this.m_selectedGroup].UnEquip();
                this.m_selectedGroupItem[this.m_selectedGroup] = this.m_inventoryGroups[this.m_selectedGroup].FallbackItem;
                PlayEquipSound();
            }
            // The input bar is rebuilt because the Equip or Unequip label depends on the new
            // state.
            this.AddActionsToInputBar();
            return;
        }

        /// <summary>
        /// Group 0 plays the weapon sound, 1 the shield sound, 2 and 3 share the element sound, and
        /// 4 plays the item sound. Other groups are silent.
        /// </summary>
        private void PlayEquipSound() {
            switch (this.m_selectedGroup) {
                case 0:
                    Debug.Log("SND Select Item WEAPON");
                    this.m_sndEquipWpn.PlayEvent();
                    break;
                case 1:
                    Debug.Log("SND Select Item SHIELD");
                    this.m_sndEquipShld.PlayEvent();
                    break;
                case 2:
                case 3:
                    Debug.Log("SND Select Item Element");
                    this.m_sndEquipEle.PlayEvent();
                    break;
                case 4:
                    Debug.Log("SND Select Item ITEM");
                    this.m_sndEquipItm.PlayEvent();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides any open description and restarts the delay, so the box reappears for the new icon
        /// only after m_showDescriptionDelayTime.
        /// </summary>
        private void UpdateSelectedItem() {
            this.HideDescription();
            this.StartDescriptionTimer();
            if (!this.m_isSettingUp) {
                UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.Highlight);
            }
            // The group is taken from the icon's index set in Awake, not from its position on
            // screen.
            this.m_selectedGroup = this.m_currentItem.index;
            this.AddActionsToInputBar();
            return;
        }

        /// <summary>
        /// Maps a flat icon number across all groups to its group by summing group sizes. With
        /// sizes 3 and 4, index 5 passes the first total of 3, stops at the total of 7 and returns
        /// 1. An index of 7 or more returns -1.
        /// </summary>
        private int InventoryGroupFromIndex(int index) {
            int num = 0;
            for (int i = 0; i < this.m_inventoryGroups.Length; i++) {
                num += this.m_inventoryGroups[i].GetAllItemInfo().Length;
                if (index < num) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated focus changes leave each icon
        /// with one subscription of this menu. The groups are then notified from last to first.
        /// </summary>
        public override void OnGotFocus() {
            base.OnGotFocus();
            for (int i = 0; i < this.m_inventoryGroups.Length; i++) {
                LibraryItemDetailsBase[] allItemInfo = this.m_inventoryGroups[i].GetAllItemInfo();
                for (int j = 0; j < allItemInfo.Length; j++) {
                    allItemInfo[j].onIconSelected -= new LibraryItemDetailsBase.OnIconSelected(this.OnSelectedIconChanged);
                    allItemInfo[j].onIconSelected += new LibraryItemDetailsBase.OnIconSelected(this.OnSelectedIconChanged);
                }
            }
            this.InitMenuCurrentSelection();
            for (int num = this.m_inventoryGroups.Length - 1; num >= 0; num--) {
                this.m_inventoryGroups[num].OnMenuOpened();
            }
            return;
        }

        protected override void OnMenuOpen(bool justOpened) {
            // Set before base.OnMenuOpen and the initial Select call, so highlight events raised
            // during setup stay silent.
            this.m_isSettingUp = true;
            base.OnMenuOpen(justOpened);
            for (int i = 0; i < this.m_inventoryGroups.Length; i++) {
                LibraryItemDetailsBase[] allItemInfo = this.m_inventoryGroups[i].GetAllItemInfo();
                for (int j = 0; j < allItemInfo.Length; j++) {
                    allItemInfo[j].onIconSelected -= new LibraryItemDetailsBase.OnIconSelected(this.OnSelectedIconChanged);
                    allItemInfo[j].onIconSelected += new LibraryItemDetailsBase.OnIconSelected(this.OnSelectedIconChanged);
                }
            }
            this.InitMenuCurrentSelection();
            for (int num = this.m_inventoryGroups.Length - 1; num >= 0; num--) {
                this.m_inventoryGroups[num].OnMenuOpened();
            }
            // Loads the current equipment into the per-group slots. Weapon and shield types index
            // directly, while headgear and armour types are shifted down by one, so headgear type
            // 1 maps to item 0.
            this.m_selectedGroupItem[0] = this.m_inventoryGroups[0].GetItemFromIndex((int)this.m_inventoryAsset.currentWeaponType);
            this.m_selectedGroupItem[1] = this.m_inventoryGroups[1].GetItemFromIndex((int)this.m_inventoryAsset.currentShieldType);
            this.m_selectedGroupItem[2] = this.m_inventoryGroups[2].GetItemFromIndex((int)this.m_inventoryAsset.currentHeadgearType - 1);
            this.m_selectedGroupItem[3] = this.m_inventoryGroups[3].GetItemFromIndex((int)this.m_inventoryAsset.currentArmourType - 1);
            // Snapshots the four equipment slots for OnLostFocus and replays Equip on each
            // non-null item so the icons show their equipped state.
            for (int k = 0; k < 4; k++) {
                this.m_prevSelectedGroupItem[k] = this.m_selectedGroupItem[k];
                if (this.m_selectedGroupItem[k] != null) {
                    this.m_selectedGroupItem[k].Equip();
                }
            }
            // The highlight always starts on the first icon of the weapon group.
            this.m_currentItem = this.m_inventoryGroups[0].GetFirstItemInfo();
            this.m_currentItem.Select();
            this.m_selectedGroup = this.m_currentItem.index;
            this.AddActionsToInputBar();
            this.m_isSettingUp = false;
            return;
        }

        /// <summary>
        /// Stops listening to icon highlights and hides the description. Then each of the four
        /// equipment slots whose item changed since the menu opened is pushed to the inventory
        /// asset. For slots 1 to 3, the item's EquipmentIndex is cast to the matching enum.
        /// </summary>
        public override void OnLostFocus() {
            for (int i = 0; i < this.m_inventoryGroups.Length; i++) {
                LibraryItemDetailsBase[] allItemInfo = this.m_inventoryGroups[i].GetAllItemInfo();
                for (int j = 0; j < allItemInfo.Length; j++) {
                    allItemInfo[j].onIconSelected -= new LibraryItemDetailsBase.OnIconSelected(this.OnSelectedIconChanged);
                }
            }
            this.HideDescription();
            if (this.m_selectedGroupItem[0] != this.m_prevSelectedGroupItem[0]) {
                this.m_inventoryAsset.ChangeWeapon((this.m_selectedGroupItem[0] as WeaponDetails).weaponType);
            }
            if (this.m_selectedGroupItem[1] != this.m_prevSelectedGroupItem[1]) {
                this.m_inventoryAsset.ChangeShield((ShieldType)(this.m_selectedGroupItem[1] as EquipmentDetails).EquipmentIndex);
            }
            if (this.m_selectedGroupItem[2] != this.m_prevSelectedGroupItem[2]) {
                this.m_inventoryAsset.ChangeHeadgear((HeadgearType)(this.m_selectedGroupItem[2] as EquipmentDetails).EquipmentIndex);
            }
            if (this.m_selectedGroupItem[3] != this.m_prevSelectedGroupItem[3]) {
                this.m_inventoryAsset.ChangeArmour((ArmourType)(this.m_selectedGroupItem[3] as EquipmentDetails).EquipmentIndex);
            }
            return;
        }

        /// <summary>
        /// Linear search returning the position of the first weapon with the same weaponType, or -1
        /// if there is none.
        /// </summary>
        private int GetIndex(List<Weapon> list, Weapon item) {
            int index = 0;
            while (index < list.Count) {
                if (list[index].Stats.weaponType != item.Stats.weaponType) {
                    index++;
                }
                else {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Linear search by name returning the first match's position, or -1.
        /// </summary>
        private int GetIndex(List<DragonAttackStats> list, DragonAttackStats item) {
            int index = 0;
            while (index < list.Count) {
                if (list[index].name != item.name) {
                    index++;
                }
                else {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Runs only in the exploration state. It points each equipment group at the equipped item,
        /// using the same minus-one shift for headgear and armour as OnMenuOpen.
        /// </summary>
        private void InitMenuCurrentSelection() {
            if (DragonGlobalAccessor.DragonGame.IsInExplorationState()) {
                this.m_inventoryGroups[0].SetCurrentItem((int)this.m_inventoryAsset.currentWeaponType);
                this.m_inventoryGroups[1].SetCurrentItem((int)this.m_inventoryAsset.currentShieldType);
                this.m_inventoryGroups[2].SetCurrentItem((int)this.m_inventoryAsset.currentHeadgearType - 1);
                this.m_inventoryGroups[3].SetCurrentItem((int)this.m_inventoryAsset.currentArmourType - 1);
                for (int i = 0; i < this.m_inventoryGroups.Length; i++) {
                    if (!this.m_inventoryGroups[i].IsInitialized()) {
                        this.m_inventoryGroups[i].Init();
                    }
                    // Each group is initialised once if needed, then its marker is moved onto its
                    // equipped object. The marker is shown only when the group has a selection.
                    this.m_inventorySelections[i].SetPosition(this.m_inventoryGroups[i].GetCurrentEquippedObjectPosition(), this.m_inventoryGroups[i].IsAnyItemSelected(), false);
                }
            }
            return;
        }

        /// <summary>
        /// Runs as the timer callback. It is skipped for an out-of-range group or an icon whose
        /// entry is the NoItem entry.
        /// </summary>
        private void ShowDescription() {
            if ((this.m_selectedGroup >= 0) && (this.m_selectedGroup < this.m_inventoryGroups.Length) && this.m_currentItem.CanSelect()) {
                this.m_displayBoxScript.SetText(this.m_currentItem.GetItem(), false);
                RectTransform component = this.m_displayBoxScript.GetComponent<RectTransform>();
                // The box follows the icon horizontally but keeps its own height.
                this.m_descriptionBoxRect.position = new Vector3(this.m_currentItem.transform.position.x, this.m_descriptionBoxRect.position.y);
                // Group 4 uses the left offset and every other group the right one, which shifts
                // the inner box sideways relative to the icon.
                component.localPosition = new Vector3(((this.m_selectedGroup == 4) ? this.m_descriptionBoxLeftOffset : this.m_descriptionBoxRightOffset), component.localPosition.y);
                // Both triggers are cleared before Toggle is set, so a leftover Hide or Toggle
                // that is still queued can't fire an extra transition.
                this.m_descriptionBox.ResetTrigger(this.m_hideDescriptionHash);
                this.m_descriptionBox.ResetTrigger(this.m_toggleDescriptionHash);
                this.m_descriptionBox.SetTrigger(this.m_toggleDescriptionHash);
            }
            return;
        }

        /// <summary>
        /// The Hide trigger is set only while the box is active in the hierarchy.
        /// </summary>
        private void HideDescription() {
            if (this.m_descriptionBox.gameObject.activeInHierarchy) {
                this.m_descriptionBox.ResetTrigger(this.m_hideDescriptionHash);
                this.m_descriptionBox.ResetTrigger(this.m_toggleDescriptionHash);
                this.m_descriptionBox.SetTrigger(this.m_hideDescriptionHash);
            }
            return;
        }

        /// <summary>
        /// Jumps straight to the hidden state without a transition and clears pending triggers, so
        /// the box starts hidden each time the menu is enabled.
        /// </summary>
        private void ResetDescription() {
            this.m_descriptionBox.ResetTrigger(this.m_hideDescriptionHash);
            this.m_descriptionBox.ResetTrigger(this.m_toggleDescriptionHash);
            this.m_descriptionBox.Play(this.m_descriptionHiddenHash);
            return;
        }

        private void StartDescriptionTimer() {
            this.m_descriptionTimer.Stop();
            this.m_descriptionTimer.Start(this.m_showDescriptionDelayTime, new System.Action(this.ShowDescription), null);
            return;
        }

        protected override void OnEnable() {
            base.OnEnable();
            this.ResetDescription();
            this.StartDescriptionTimer();
            return;
        }

        /// <summary>
        /// Stopping the timer keeps ShowDescription from running while the menu is disabled.
        /// </summary>
        protected override void OnDisable() {
            this.m_descriptionTimer.Stop();
            base.OnDisable();
            return;
        }

        public enum InventoryMenuAction {
            Select,
            Close
        }
    }
}
