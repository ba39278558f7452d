/*
 * Runs a shop menu where ore is spent to raise a weapon's level by one step. It follows the same
 * selection and hold-to-buy flow as the crafting shop, but CanBuySelectedItem returns five
 * outcomes, and each one maps to its own status text. A completed purchase raises the weapon level
 * and spends the cost. It then upgrades the icon, passes the weapon to the player inventory asset,
 * refreshes the group and panel, and saves progress. Levels stop at NUMBER_OF_WEAPON_UPGRADES, and
 * the step from level 2 also needs HasSpecialWeaponCraftable to be true.
 */
using static Sellaren.Dragon.LootSystem;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class GobbersShopUpgrades : FrontendMenuOptionsList, IMenuActionDefiner
    {
        /// <summary>
        /// CanBuySelectedItem compares the weapon level to this with ==, so level 3 reports
        /// AtMaxLevel.
        /// </summary>
        private const int NUMBER_OF_WEAPON_UPGRADES = 3;
        public enum GobbersShopUpgradesMenuAction
        {
            Close = 0,
        }

        /// <summary>
        /// The value order here has no effect; CanBuySelectedItem decides which outcome wins by the
        /// order of its checks.
        /// </summary>
        enum PurchaceResult
        {
            CanBuy,
            NotEnoughResources,
            NotGotSpecialItem,
            AtMaxLevel,
            DosentOwn
        }

        [SerializeField] private InventoryGroup m_itemGroup;
        /// <summary>
        /// BuyItem passes the upgraded weapon type to this asset's ChangeWeapon.
        /// </summary>
        [SerializeField] private PlayerInventoryAsset m_inventory;
        [SerializeField] private DisplayBox m_displayBox;
        [SerializeField] private PostFabricEvent m_sndHiglight;
        [SerializeField] private PostFabricEvent m_sndPurchase;
        [SerializeField] private PostFabricEvent m_sndPurchaseConfirm;
        [SerializeField] private PostFabricEvent m_sndPurchaseCancel;
        [SerializeField] private PostFabricEvent m_sndError;
        [SerializeField] private GameObject m_buyButtonObject;
        [SerializeField] private TextMeshProUGUI m_canPurchaceText;
        [SerializeField] private Image m_canPurchaceBanner;
        [SerializeField] private string m_canBuyText;
        [SerializeField] private string m_notEnoughOresText;
        [SerializeField] private string m_notGotSpecialItemText;
        /// <summary>
        /// Text ids for the DosentOwn and AtMaxLevel outcomes; UpdateSelectedItem translates them
        /// before display.
        /// </summary>
        [SerializeField] private string m_dontHaveWeaponText;
        [SerializeField] private string m_atMaxLevelText;
        [SerializeField] private Color m_canPurchaceBannerColour = Color.blue;
        [SerializeField] private Color m_cantPurchaceBannerColour = Color.red;
        /// <summary>
        /// Filled by position from the ore group totals, so it needs at least as many entries as
        /// GetResourcesInGroup(OreType) returns.
        /// </summary>
        [SerializeField] private TextMeshProUGUI[] m_currencyTexts;

        private LibraryItemDetailsBase m_currentItem;
        [SerializeField] private Color m_greyoutIconColour = Color.gray;
        private PlatformButtonFillImage m_buttonFill;

        Type IMenuActionDefiner.GetActionIndexType()
        {
            return typeof(GobbersShopUpgradesMenuAction);
        }

        protected override void Awake()
        {
            base.Awake();

            // Every icon in the group is cast to WeaponUpgradeDetails, gets the grey-out colour,
            // starts deselected and has index set to its position.
            var l_allIcons = m_itemGroup.GetAllItemInfo();

            for (int i = 0; i < l_allIcons.Length; i++)
            {
                ((WeaponUpgradeDetails)l_allIcons[i]).GreyoutIconColour = m_greyoutIconColour;
                l_allIcons[i].Deselect();
                l_allIcons[i].index = i;
            }
        }

        protected override void Start()
        {
            base.Start();
            m_buttonFill = m_buyButtonObject.GetComponentInChildren<PlatformButtonFillImage>();

            // CanBuySelectedItem reads m_currentItem.GetItem(), so this call needs OnMenuOpen to
            // have set m_currentItem first.
            var l_purchaceResult = CanBuySelectedItem();

            if (m_buttonFill != null)
            {
                m_buttonFill.SetAsActive(l_purchaceResult == PurchaceResult.CanBuy);
            }

            var l_resouces = DragonGlobalAccessor.PlayerProgress.GetResourcesInGroup(ResourceGroupType.OreType);
            for (int i = 0; i < l_resouces.Length; i++)
            {
                m_currencyTexts[i].text = l_resouces[i].ToString();
            }
            // Remove-then-add leaves one subscription; OnDestroy removes it.
            DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= UpdateResourceText;
            DragonGlobalAccessor.PlayerProgress.OnResourcesChanged += UpdateResourceText;
        }

        /// <summary>
        /// Only Ore1, Ore2 or Ore3 changes trigger a redraw, and then every counter is rewritten
        /// from current totals.
        /// </summary>
        void UpdateResourceText(ResourceType type, int total, int changed)
        {
            if (type == ResourceType.Ore1 || type == ResourceType.Ore2 || type == ResourceType.Ore3)
            {
                var l_resouces = DragonGlobalAccessor.PlayerProgress.GetResourcesInGroup(ResourceGroupType.OreType);
                for (int i = 0; i < l_resouces.Length; i++)
                {
                    m_currencyTexts[i].text = l_resouces[i].ToString();
                }
            }
        }

        /// <summary>
        /// Invoked by an icon's onIconSelected. It deselects the previous item, selects the new one
        /// and redraws the panel.
        /// </summary>
        void OnSelectedIconChanged(LibraryItemDetailsBase item)
        {
            m_currentItem.Deselect();
            m_currentItem = item;
            m_currentItem.Select();
            UpdateSelectedItem();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            if (DragonGlobalAccessor.DragonInputManager.confirmWasPressed)
            {
                // Uses the same check as the panel, so a confirm press only starts a hold when the
                // panel shows CanBuy. Every other outcome plays the error sound.
                switch (CanBuySelectedItem())
                {
                    case PurchaceResult.CanBuy:
                        // BuyItem and CancelBuyItem are registered only if the input manager
                        // accepts the hold. Navigation is then locked so the selection stays on
                        // this item.
                        if (DragonGlobalAccessor.DragonInputManager.RegisterForButtonHold(DragonUIEvent.ShopBuyButtonHeld))
                        {
                            DragonGlobalAccessor.DragonInputManager.RegisterForDelegates(BuyItem, CancelBuyItem);
                            Debug.Log("Astrid shop buy button held.");
                            var l_nav = m_currentItem.Selectable.navigation;
                            l_nav.mode = Navigation.Mode.None;
                            m_currentItem.Selectable.navigation = l_nav;
                            if (m_sndPurchase != null)
                            {
                                m_sndPurchase.PlayEvent();
                            }
                        }

                        break;
                    case PurchaceResult.NotEnoughResources:
                        if (m_sndError != null)
                        {
                            m_sndError.PlayEvent();
                        }
                        return;
                    case PurchaceResult.NotGotSpecialItem:
                        if (m_sndError != null)
                        {
                            m_sndError.PlayEvent();
                        }
                        return;
                    case PurchaceResult.AtMaxLevel:
                        if (m_sndError != null)
                        {
                            m_sndError.PlayEvent();
                        }
                        return;
                    case PurchaceResult.DosentOwn:
                        if (m_sndError != null)
                        {
                            m_sndError.PlayEvent();
                        }
                        return;
                }
            }
        }

        /// <summary>
        /// Unregisters both hold delegates before changing any state, so one hold produces one
        /// upgrade.
        /// </summary>
        private void BuyItem(int actionID)
        {
            DragonGlobalAccessor.DragonInputManager.UnregisterForDelegates(BuyItem, CancelBuyItem);

            var l_itemInfo = m_currentItem.GetItem();

            var l_weaponType = LootItemToWeaponType(l_itemInfo.ItemType);

            // The new level is the current level plus one: a sword at level 1 becomes level 2, and
            // a later check at 3 reports AtMaxLevel.
            DragonGlobalAccessor.PlayerProgress.SetWeaponLevel(l_weaponType, DragonGlobalAccessor.PlayerProgress.GetWeaponLevel(l_weaponType) + 1);
            DragonGlobalAccessor.PlayerProgress.SpendResources(l_itemInfo.Cost,true,false);

            ((WeaponUpgradeDetails)m_currentItem).Upgrade();

            m_inventory.ChangeWeapon(l_weaponType);

            // The group is refreshed before UpdateSelectedItem, so icons and panel show the new
            // level together.
            m_itemGroup.OnMenuOpened();
            UpdateSelectedItem();

            if (m_sndPurchase != null)
            {
                m_sndPurchase.StopEvent();
            }
            if (m_sndPurchaseConfirm != null)
            {
                m_sndPurchaseConfirm.PlayEvent();
            }

            var l_nav = m_currentItem.Selectable.navigation;
            l_nav.mode = Navigation.Mode.Automatic;
            m_currentItem.Selectable.navigation = l_nav;

            // Saving comes after the level, resources and inventory have all changed, so they
            // persist together.
            DragonGlobalAccessor.PlayerProgress.Save();
        }

        /// <summary>
        /// Ends a hold without buying; level and resources are untouched, and navigation goes back
        /// to Automatic.
        /// </summary>
        private void CancelBuyItem(int actionID)
        {
            DragonGlobalAccessor.DragonInputManager.UnregisterForDelegates(BuyItem, CancelBuyItem);
            if (m_sndPurchase != null)
            {
                m_sndPurchase.StopEvent();
            }
            if (m_sndPurchaseCancel != null)
            {
                m_sndPurchaseCancel.PlayEvent();
            }
            var l_nav = m_currentItem.Selectable.navigation;
            l_nav.mode = Navigation.Mode.Automatic;
            m_currentItem.Selectable.navigation = l_nav;
        }

        /// <summary>
        /// Cancels any running hold first, then plays the highlight sound, fills the display box
        /// and redraws the purchase widgets from one result.
        /// </summary>
        private void UpdateSelectedItem()
        {
            DragonGlobalAccessor.DragonInputManager.CancelAllHoldButtons();

            if (m_sndHiglight != null)
            {
                m_sndHiglight.PlayEvent();
            }

            if (m_displayBox != null)
            {
                m_displayBox.SetText(m_currentItem.GetItem());
            }
            else
            {
                Debug.LogWarning("Gobbers shop upgrade menu m_displayBox is null");
            }

            var l_purchaceResult = CanBuySelectedItem();

            if (m_buttonFill != null)
            {
                m_buttonFill.SetAsActive(l_purchaceResult == PurchaceResult.CanBuy);
            }
            m_canPurchaceBanner.color = l_purchaceResult == PurchaceResult.CanBuy ? m_canPurchaceBannerColour : m_cantPurchaceBannerColour;
            
            // Each of the five results has its own text id, so every outcome sets the status text.
            switch (l_purchaceResult)
            {
                case PurchaceResult.CanBuy:
                    m_canPurchaceText.text = TextUtils.Translate(m_canBuyText);
                    break;
                case PurchaceResult.AtMaxLevel:
                    m_canPurchaceText.text = TextUtils.Translate(m_atMaxLevelText);
                    break;
                case PurchaceResult.DosentOwn:
                    m_canPurchaceText.text = TextUtils.Translate(m_dontHaveWeaponText);
                    break;
                case PurchaceResult.NotEnoughResources:
                    m_canPurchaceText.text = TextUtils.Translate(m_notEnoughOresText);
                    break;
                case PurchaceResult.NotGotSpecialItem:
                    m_canPurchaceText.text = TextUtils.Translate(m_notGotSpecialItemText);
                    break;
            }
 

            // The button is hidden only at max level. Other failures keep it visible, with its
            // fill inactive.
            m_buyButtonObject.SetActive(l_purchaceResult != PurchaceResult.AtMaxLevel);
        }

        /// <summary>
        /// Checks run in order: no item, max level, cost, then special item. Example: a level-2
        /// weapon with no special craftable reports NotEnoughResources when unaffordable and
        /// NotGotSpecialItem when affordable.
        /// </summary>
        private PurchaceResult CanBuySelectedItem()
        {
            var l_itemInfo = m_currentItem.GetItem();

            // Catching NoItem first keeps empty slots from reaching LootItemToWeaponType's error
            // branch.
            if(l_itemInfo.ItemType == LootItem.NoItem)
            {
                return PurchaceResult.DosentOwn;
            }

            if (DragonGlobalAccessor.PlayerProgress.GetWeaponLevel(LootItemToWeaponType(l_itemInfo.ItemType)) == NUMBER_OF_WEAPON_UPGRADES)
            {
                return PurchaceResult.AtMaxLevel;
            }

            if (!DragonGlobalAccessor.PlayerProgress.CanBuyItem(l_itemInfo.Cost))
            {
                return PurchaceResult.NotEnoughResources;
            }

            // Only the step from level 2 needs the special craftable; lower levels skip this
            // check.
            if (DragonGlobalAccessor.PlayerProgress.GetWeaponLevel(LootItemToWeaponType(l_itemInfo.ItemType)) == 2 &&
                !DragonGlobalAccessor.PlayerProgress.HasSpecialWeaponCraftable(LootItemToWeaponType(l_itemInfo.ItemType)))
            {
                return PurchaceResult.NotGotSpecialItem;
            }

            return PurchaceResult.CanBuy;
        }

        /// <summary>
        /// All three level variants of a weapon map to the same weapon type. Any other item logs an
        /// error and returns Axe.
        /// </summary>
        private PlayerWeaponType LootItemToWeaponType(LootItem lootItem)
        {
            switch (lootItem)
            {
                case LootItem.AxeLevel_1:
                case LootItem.AxeLevel_2:
                case LootItem.AxeLevel_3:
                    {
                        return PlayerWeaponType.Axe;
                    }
                case LootItem.HammerLevel_1:
                case LootItem.HammerLevel_2:
                case LootItem.HammerLevel_3:
                    {
                        return PlayerWeaponType.Hammer;
                    }
                case LootItem.SwordLevel_1:
                case LootItem.SwordLevel_2:
                case LootItem.SwordLevel_3:
                    {
                        return PlayerWeaponType.Sword;
                    }
                default:
                    {
                        Debug.LogError("LootItem not able to convert to weapon type.");
                        break;
                    }
            }
            return PlayerWeaponType.Axe;
        }

        /// <summary>
        /// Cancels holds, detaches the icon handlers and drops the buy and cancel delegates, so
        /// nothing fires while another menu has focus.
        /// </summary>
        public override void OnLostFocus()
        {
            DragonGlobalAccessor.DragonInputManager.CancelAllHoldButtons();

            var l_allIcons = m_itemGroup.GetAllItemInfo();

            for (int i = 0; i < l_allIcons.Length; i++)
            {
                l_allIcons[i].onIconSelected -= this.OnSelectedIconChanged;
            }

            DragonGlobalAccessor.DragonInputManager.UnregisterForDelegates(BuyItem, CancelBuyItem);
        }

        /// <summary>
        /// Besides resubscribing the icons, this refreshes the group and panel, so changes made
        /// while unfocused show on return; m_currentItem must already be set.
        /// </summary>
        public override void OnGotFocus()
        {
            base.OnGotFocus();

            var l_allIcons = m_itemGroup.GetAllItemInfo();

            for (int i = 0; i < l_allIcons.Length; i++)
            {
                l_allIcons[i].onIconSelected -= this.OnSelectedIconChanged;
                l_allIcons[i].onIconSelected += this.OnSelectedIconChanged;
            }
            m_itemGroup.OnMenuOpened();
            UpdateSelectedItem();
        }

        /// <summary>
        /// Sets m_currentItem to the first item before UpdateSelectedItem reads it, then notifies
        /// the group and the base class.
        /// </summary>
        protected override void OnMenuOpen(bool justOpened)
        {
            var l_allIcons = m_itemGroup.GetAllItemInfo();

            for (int i = 0; i < l_allIcons.Length; i++)
            {
                l_allIcons[i].onIconSelected -= this.OnSelectedIconChanged;
                l_allIcons[i].onIconSelected += this.OnSelectedIconChanged;
            }

            m_currentItem = m_itemGroup.GetFirstItemInfo();
            m_currentItem.Select();
            UpdateSelectedItem();

            m_itemGroup.OnMenuOpened();
            base.OnMenuOpen(justOpened);
        }

        /// <summary>
        /// Drops the hold delegates so a running hold cannot buy after the menu closes.
        /// </summary>
        protected override void OnClosingMenu()
        {
            DragonGlobalAccessor.DragonInputManager.UnregisterForDelegates(BuyItem, CancelBuyItem);
            base.OnClosingMenu();
        }

        /// <summary>
        /// PlayerProgress may already be null at teardown, so the unsubscribe is guarded.
        /// </summary>
        protected override void OnDestroy()
        {
            if (DragonGlobalAccessor.PlayerProgress != null)
            {
                DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= UpdateResourceText;
            }

            base.OnDestroy();
        }
    }
}
