/*
 * Runs a shop menu where the player buys equipment pieces with ore resources. Awake prepares every
 * icon in the inventory group. OnMenuOpen and OnGotFocus subscribe to each icon's selection event,
 * and OnMenuOpen selects the first item. UpdateSelectedItem then redraws the display box, banner,
 * status text and buy button from one CanBuySelectedItem result. A confirm press in DoUpdate
 * either plays an error sound or starts a hold-to-buy, during which the item's navigation is
 * switched off until BuyItem or CancelBuyItem runs and restores it. The ore counters follow
 * PlayerProgress.OnResourcesChanged from Start until OnDestroy.
 */
using static Sellaren.Dragon.LootSystem;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class GobbersShopCrafting : FrontendMenuOptionsList, IMenuActionDefiner
    {
        /// <summary>
        /// Action enum handed to the menu system through IMenuActionDefiner; its only action is
        /// Close with value 0.
        /// </summary>
        public enum GobbersShopCraftingMenuAction
        {
            Close = 0,
        }

        /// <summary>
        /// Outcome of CanBuySelectedItem, which checks ownership before cost, so an owned item
        /// reports AlreadyOwn whether or not it is affordable.
        /// </summary>
        enum PurchaceResult
        {
            AlreadyOwn,
            NotEnoughResources,
            CanBuy,
        }

        /// <summary>
        /// Every entry this group returns is cast to CraftEquipmentDetails here, so any other icon
        /// type would throw InvalidCastException.
        /// </summary>
        [SerializeField] private InventoryGroup m_itemGroup;
        [SerializeField] private PostFabricEvent m_sndHiglight;
        [SerializeField] private PostFabricEvent m_sndPurchase;
        [SerializeField] private PostFabricEvent m_sndPurchaseConfirm;
        [SerializeField] private PostFabricEvent m_sndPurchaseCancel;
        [SerializeField] private PostFabricEvent m_sndError;
        [SerializeField] private DisplayBox m_displayBox;
        [SerializeField] private GameObject m_buyButtonObject;
        [SerializeField] private TextMeshProUGUI m_canPurchaceText;
        [SerializeField] private Image m_canPurchaceBanner;
        /// <summary>
        /// These three strings are text ids; UpdateSelectedItem passes the chosen one through
        /// TextUtils.Translate before showing it.
        /// </summary>
        [SerializeField] private string m_canBuyText;
        [SerializeField] private string m_notEnoughOresText;
        [SerializeField] private string m_alreadyOwnText;
        [SerializeField] private Color m_canPurchaceBannerColour = Color.blue;
        [SerializeField] private Color m_cantPurchaceBannerColour = Color.red;
        /// <summary>
        /// Filled by position from GetResourcesInGroup(OreType), so it must have at least as many
        /// entries as that call returns, or indexing throws.
        /// </summary>
        [SerializeField] private TextMeshProUGUI[] m_currencyTexts;

        /// <summary>
        /// Selected icon. It is null until OnMenuOpen assigns the first item, and DoUpdate,
        /// BuyItem, CancelBuyItem and UpdateSelectedItem all dereference it.
        /// </summary>
        private LibraryItemDetailsBase m_currentItem;
        [SerializeField] private Color m_greyoutIconColour = Color.gray;
        /// <summary>
        /// Found under the buy button in Start and may be null, so every use is guarded.
        /// </summary>
        private PlatformButtonFillImage m_buttonFill;

        Type IMenuActionDefiner.GetActionIndexType()
        {
            return typeof(GobbersShopCraftingMenuAction);
        }

        protected override void Awake()
        {
            base.Awake();

            // Each icon gets the grey-out colour, starts deselected, and has index set to its
            // position in the group, so icon i reports index i.
            var l_allIcons = m_itemGroup.GetAllItemInfo();

            for (int i = 0; i < l_allIcons.Length; i++)
            {
                ((CraftEquipmentDetails)l_allIcons[i]).GreyoutIconColour = m_greyoutIconColour;
                l_allIcons[i].Deselect();
                l_allIcons[i].index = i;
            }
        }

        protected override void Start()
        {
            base.Start();
            // GetComponentInChildren searches the button object and its children and returns null
            // when none is found.
            m_buttonFill = m_buyButtonObject.GetComponentInChildren<PlatformButtonFillImage>();
            var l_resouces = DragonGlobalAccessor.PlayerProgress.GetResourcesInGroup(ResourceGroupType.OreType);
            for (int i = 0; i < l_resouces.Length; i++)
            {
                m_currencyTexts[i].text = l_resouces[i].ToString();
            }
            // Removing before adding keeps exactly one subscription even if Start runs again;
            // removing a handler that was never added does nothing.
            DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= UpdateResourceText;
            DragonGlobalAccessor.PlayerProgress.OnResourcesChanged += UpdateResourceText;
        }

        /// <summary>
        /// Ignores resource types other than the three ores. It rereads all ore totals instead of
        /// using the total and changed arguments, so every counter stays in step.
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
        /// Invoked by an icon's onIconSelected. It deselects the old item before selecting the new
        /// one, so only one icon shows as selected.
        /// </summary>
        private void OnSelectedIconChanged(LibraryItemDetailsBase item)
        {
            m_currentItem.Deselect();
            m_currentItem = item;
            m_currentItem.Select();
            UpdateSelectedItem();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            // A confirm press only begins a purchase; the actual spend happens later in BuyItem.
            if (DragonGlobalAccessor.DragonInputManager.confirmWasPressed)
            {
                var l_iteminfo = m_currentItem.GetItem();

                // The first branch handles an already-unlocked piece: it plays the error sound and
                // stops.
                if (DragonGlobalAccessor.PlayerProgress.IsEquipmentUnlocked(LootItemToEquipmentType(l_iteminfo.ItemType), ((CraftEquipmentDetails)m_currentItem).GetEquipmentIndex()))
                {
                    Debug.Log("Player has the maximum ammount of: " + l_iteminfo.NameTID);
                    if (m_sndError != null)
                    {
                        m_sndError.PlayEvent();
                    }
                    return;
                }
                else if (DragonGlobalAccessor.PlayerProgress.CanBuyItem(l_iteminfo.Cost, true))
                {
                    // Nothing else happens unless the input manager accepts the hold. Then BuyItem
                    // and CancelBuyItem are registered as the pair that ends it, and both
                    // unregister themselves.
                    if (DragonGlobalAccessor.DragonInputManager.RegisterForButtonHold(DragonUIEvent.ShopBuyButtonHeld))
                    {
                        DragonGlobalAccessor.DragonInputManager.RegisterForDelegates(BuyItem, CancelBuyItem);
                        Debug.Log("Astrid shop buy button held.");
                        // Navigation is a struct, so it is copied, changed and assigned back. Mode
                        // None keeps the selection from moving off this item while the hold runs.
                        var l_nav = m_currentItem.Selectable.navigation;
                        l_nav.mode = Navigation.Mode.None;
                        m_currentItem.Selectable.navigation = l_nav;
                        if (m_sndPurchase != null)
                        {
                            m_sndPurchase.PlayEvent();
                        }
                    }
                }
                else
                {
                    Debug.Log("Player dosen't have enough ores to buy: " + l_iteminfo.NameTID);
                    if (m_sndError != null)
                    {
                        m_sndError.PlayEvent();
                    }
                    return;
                }

            }
        }

        /// <summary>
        /// Cancelling held buttons first drops any hold still running on the previously shown item.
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

            // One result drives the button fill, banner colour, status text and button visibility,
            // so they always agree.
            var l_purchaceResult = CanBuySelectedItem();

            if (m_buttonFill != null)
            {
                m_buttonFill.SetAsActive(l_purchaceResult == PurchaceResult.CanBuy);
            }
            m_canPurchaceBanner.color = l_purchaceResult == PurchaceResult.CanBuy ? m_canPurchaceBannerColour : m_cantPurchaceBannerColour;

            // Text is chosen as follows: CanBuy uses m_canBuyText, AlreadyOwn uses
            // m_alreadyOwnText, and the remaining NotEnoughResources case uses
            // m_notEnoughOresText.
            m_canPurchaceText.text = TextUtils.Translate(l_purchaceResult == PurchaceResult.CanBuy ? m_canBuyText : l_purchaceResult == PurchaceResult.AlreadyOwn ? m_alreadyOwnText : m_notEnoughOresText);

            // The button is hidden only for owned items. An unaffordable item still shows the
            // button, with its fill inactive.
            m_buyButtonObject.SetActive(l_purchaceResult != PurchaceResult.AlreadyOwn);
        }

        /// <summary>
        /// Unregistering first means the hold pair fires only once. Unlocking comes before
        /// spending, and the refresh after both makes the panel read AlreadyOwn.
        /// </summary>
        private void BuyItem(int actionID)
        {
            DragonGlobalAccessor.DragonInputManager.UnregisterForDelegates(BuyItem, CancelBuyItem);

            var l_itemInfo = m_currentItem.GetItem();

            DragonGlobalAccessor.PlayerProgress.UnlockEquipment(LootItemToEquipmentType(l_itemInfo.ItemType), ((CraftEquipmentDetails)m_currentItem).GetEquipmentIndex());
            DragonGlobalAccessor.PlayerProgress.SpendResources(l_itemInfo.Cost);

            // UpdateSelectedItem also cancels all hold buttons, which closes out the finished
            // hold.
            UpdateSelectedItem();

            if (m_sndPurchase != null)
            {
                m_sndPurchase.StopEvent();
            }
            if (m_sndPurchaseConfirm != null)
            {
                m_sndPurchaseConfirm.PlayEvent();
            }
            // Restores the Automatic navigation mode that DoUpdate set to None when the hold
            // began.
            var l_nav = m_currentItem.Selectable.navigation;
            l_nav.mode = Navigation.Mode.Automatic;
            m_currentItem.Selectable.navigation = l_nav;
        }

        /// <summary>
        /// Ends a hold without buying. Nothing is unlocked or spent; only sounds change and
        /// navigation is restored.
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
        /// Example: an unlocked piece the player can no longer afford returns AlreadyOwn, because
        /// ownership is checked first.
        /// </summary>
        private PurchaceResult CanBuySelectedItem()
        {
            var l_itemInfo = m_currentItem.GetItem();

            if (DragonGlobalAccessor.PlayerProgress.IsEquipmentUnlocked(LootItemToEquipmentType(l_itemInfo.ItemType), ((CraftEquipmentDetails)m_currentItem).GetEquipmentIndex()))
            {
                return PurchaceResult.AlreadyOwn;
            }

            if (!DragonGlobalAccessor.PlayerProgress.CanBuyItem(l_itemInfo.Cost))
            {
                return PurchaceResult.NotEnoughResources;
            }

            return PurchaceResult.CanBuy;
        }

        /// <summary>
        /// The four headgear, four armour and three shield items map to their slot. Any other item
        /// logs an error and falls through to Headgear.
        /// </summary>
        private EquipmentType LootItemToEquipmentType(LootItem lootItem)
        {
            switch (lootItem)
            {
                case LootItem.ScholarHood:
                case LootItem.VikingHelmet:
                case LootItem.WingedHelmet:
                case LootItem.PatchGreatHelm:
                    {
                        return EquipmentType.Headgear;
                    }
                case LootItem.ScholarTunic:
                case LootItem.LeatherCuirass:
                case LootItem.MetalCuirass:
                case LootItem.PatchScaleCuirass:
                    {
                        return EquipmentType.Armour;
                    }
                case LootItem.WoodenBuckler:
                case LootItem.IronParma:
                case LootItem.KiteScale:
                    {
                        return EquipmentType.Shield;
                    }
                default:
                    {
                        Debug.LogError("LootItem not able to convert to weapon type.");
                        break;
                    }
            }
            return EquipmentType.Headgear;
        }

        /// <summary>
        /// Leaves no purchase pending while unfocused: it cancels holds, stops listening to icons
        /// and drops the buy and cancel delegates.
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
        /// Resubscribes with remove-then-add so an icon never holds two copies of the handler.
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
        }

        /// <summary>
        /// Subscribes the icons, then sets m_currentItem to the first item before
        /// UpdateSelectedItem, which reads it. The group and base class are notified last.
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
        /// Unregistering on close keeps a still-running hold from completing a purchase after the
        /// menu has gone.
        /// </summary>
        protected override void OnClosingMenu()
        {
            DragonGlobalAccessor.DragonInputManager.UnregisterForDelegates(BuyItem, CancelBuyItem);
            base.OnClosingMenu();
        }

        /// <summary>
        /// PlayerProgress is checked for null because it may already be gone when this object is
        /// destroyed.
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
