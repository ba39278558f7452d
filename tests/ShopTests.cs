/*
 * Builds the shop UI by hand, as an inactive root holding an event system, the shop menu and a
 * crafting page with one tile per helmet, with fields filled through Set and activated last. The
 * test opens the shop through a DisplayMenu, pushes the crafting page, then drives purchases by
 * holding confirm on a pad. It checks owned equipment, ore amounts, the banner text and the shop
 * sounds posted to Fabric's event log, which it clears before the purchase steps.
 */
using System;
using System.Collections.Generic;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    /// <summary>
    /// The shop: Gobber's shop opened by its dialogue, the armour crafting page, and a purchase made by holding
    /// confirm on the pad.
    /// </summary>
    public class ShopTests : EngineTest
    {
        /// <summary>
        /// Creates count children named name plus their index, such as Ore0 to Ore2, each with a
        /// text component, returned in index order.
        /// </summary>
        private static TextMeshProUGUI[] Texts(GameObject parent, string name, int count)
        {
            TextMeshProUGUI[] texts = new TextMeshProUGUI[count];
            for (int i = 0; i < count; i++)
            {
                texts[i] = Child(parent, name + i).AddComponent<TextMeshProUGUI>();
            }
            return texts;
        }

        /// <summary>A crafting tile of the shop prefab: icon, its three ore costs and the owned mark.</summary>
        private static CraftEquipmentDetails Tile(GameObject group, LootSystem.LootItem item, int equipmentIndex)
        {
            // The tile object carries an Animator and a Selectable, which are wired into the tile
            // below and let the test select it.
            GameObject go = Child(group, item.ToString(), typeof(Animator), typeof(Selectable));
            CraftEquipmentDetails tile = go.AddComponent<CraftEquipmentDetails>();
            Set(tile, "m_lootItem", item);
            // Every tile is headgear, which is why the test asks IsEquipmentUnlocked for Headgear
            // with the tile's index.
            Set(tile, "m_equipmentType", EquipmentType.Headgear);
            Set(tile, "m_equipmentIndex", equipmentIndex);
            Set(tile, "m_image", Child(go, "Icon").AddComponent<Image>());
            Set(tile, "m_backgroundImage", Child(go, "Background").AddComponent<Image>());
            Set(tile, "m_animator", go.GetComponent<Animator>());
            Set(tile, "m_selectable", go.GetComponent<Selectable>());
            Image[] costImages = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                costImages[i] = Child(go, "Cost" + i).AddComponent<Image>();
            }
            Set(tile, "m_currencyImages", costImages);
            Set(tile, "m_currencyTexts", Texts(go, "CostText", 3));
            Set(tile, "m_enoughResourcesColour", Color.green);
            Set(tile, "m_notEnoughResourcesColour", Color.red);
            Set(tile, "m_isUnlockedIcon", Child(go, "Owned"));
            return tile;
        }

        private static (GobbersShopCrafting crafting, MenuManager menus, CraftEquipmentDetails[] tiles) ShopMenus(params LootSystem.LootItem[] helmets)
        {
            GameObject root = new GameObject("[ShopUI]");
            // The root stays inactive while it is built, so Unity holds back Awake and OnEnable of
            // the added components until every field is set and the root is activated.
            root.SetActive(false);
            root.AddComponent<EventSystem>();
            Child(root, "GobbersShop").AddComponent<GobbersShop>().gameObject.SetActive(false);

            GameObject page = Child(root, "GobbersShopCrafting");
            page.SetActive(false);
            GameObject group = Child(page, "Items");
            // The equipment index is the helmet's position plus one, so VikingHelmet gets 1 and
            // WingedHelmet gets 2, as checked later. Array.IndexOf returns the first match, so a
            // helmet listed twice would give both tiles the same index.
            CraftEquipmentDetails[] tiles = Array.ConvertAll(helmets, helmet => Tile(group, helmet, Array.IndexOf(helmets, helmet) + 1));
            InventoryGroup items = group.AddComponent<InventoryGroup>();
            // The tiles are cast to the base array type the group field holds.
            Set(items, "m_childItemInfo", (LibraryItemDetailsBase[])tiles);
            GobbersShopCrafting crafting = page.AddComponent<GobbersShopCrafting>();
            Set(crafting, "optionDefinitions", new List<MenuOptionDef>());
            Set(crafting, "m_itemGroup", items);
            // The sound event names set here are the ones Posted counts later.
            Set(crafting, "m_sndPurchase", Sound(page, "UI/Shop/Hold"));
            Set(crafting, "m_sndPurchaseConfirm", Sound(page, "UI/Shop/Purchase"));
            Set(crafting, "m_sndPurchaseCancel", Sound(page, "UI/Shop/Cancel"));
            Set(crafting, "m_sndError", Sound(page, "UI/Shop/Error"));
            Set(crafting, "m_buyButtonObject", Child(page, "BuyButton"));
            Set(crafting, "m_canPurchaceText", Child(page, "Banner").AddComponent<TextMeshProUGUI>());
            Set(crafting, "m_canPurchaceBanner", Child(page, "BannerImage").AddComponent<Image>());
            // The banner texts are stored as plain IDs, and the test compares the banner against
            // these strings.
            Set(crafting, "m_canBuyText", "TID_SHOP_CAN_BUY");
            Set(crafting, "m_notEnoughOresText", "TID_SHOP_NOT_ENOUGH_ORES");
            Set(crafting, "m_alreadyOwnText", "TID_SHOP_ALREADY_OWN");
            Set(crafting, "m_currencyTexts", Texts(page, "Ore", 3));

            MenuManager menus = root.AddComponent<MenuManager>();
            root.SetActive(true);
            return (crafting, menus, tiles);
        }

        /// <summary>
        /// Counts entries in Fabric's posted event log with this name. The log is cleared once the
        /// page is open, so counts cover only the purchase steps.
        /// </summary>
        private static int Posted(string eventName)
        {
            return Fabric.EventManager.PostedEvents.FindAll(e => e.EventName == eventName).Count;
        }

        [Fact]
        public void HoldingConfirmOnAnAffordableHelmetCraftsItWithOresAndAnEarlyReleaseOrTooFewOresBuyNothing()
        {
            var (_, pad) = GameRig.InputWithPad();
            // Traced against the checks below, the last three numbers of each item match its ore
            // cost. Holding 5, 2 and 0 ore and spending 3, 1 and 0 on the viking helmet leaves 2,
            // 1 and 0, while 9 of the first ore is more than the 5 held, so the winged tile's
            // first cost shows red.
            GameRig.NewGame(GameRig.Item(LootSystem.LootItem.VikingHelmet, 1, 3, 1, 0), GameRig.Item(LootSystem.LootItem.WingedHelmet, 1, 9, 0, 0));
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;
            // Ore group slots 0 and 1 get 5 and 2, and the third slot stays at 0.
            progress.AddResource(LootSystem.ResourceGroupType.OreType, 0, 5);
            progress.AddResource(LootSystem.ResourceGroupType.OreType, 1, 2);
            var (crafting, menus, tiles) = ShopMenus(LootSystem.LootItem.VikingHelmet, LootSystem.LootItem.WingedHelmet);
            CraftEquipmentDetails viking = tiles[0], winged = tiles[1];
            Run(2);

            // Gobber's dialogue ends by showing his shop; its crafting page opens on the first helmet.
            GameObject dialogue = new GameObject("GobberDialogue");
            DisplayMenu showShop = dialogue.AddComponent<DisplayMenu>();
            // The enum type is read from the field's current value at runtime, and "Gobbers_Shop"
            // is then parsed into that type.
            Set(showShop, "m_menuToShow", Enum.Parse(Get<object>(showShop, "m_menuToShow").GetType(), "Gobbers_Shop"));
            showShop.Trigger(null, dialogue);
            Assert.IsType<GobbersShop>(menus.CurrentMenu);
            // The crafting page is pushed on top of the shop menu and becomes the current menu.
            menus.PushMenu(typeof(GobbersShopCrafting));
            Run(2);
            Assert.Same(crafting, menus.CurrentMenu);
            Assert.Equal("TID_SHOP_CAN_BUY", Get<TextMeshProUGUI>(crafting, "m_canPurchaceText").text);
            Assert.Equal(new[] { "5", "2", "0" }, Array.ConvertAll(Get<TextMeshProUGUI[]>(crafting, "m_currencyTexts"), t => t.text));
            Assert.Equal(Color.red, Get<Image[]>(winged, "m_currencyImages")[0].color);
            Fabric.EventManager.PostedEvents.Clear();

            // Released before the hold completes: nothing is bought.
            pad.Press(RewiredConsts.Action.Confirm);
            // 20 runs is shorter than the hold, so releasing plays the cancel sound and leaves the
            // helmet locked and the ore at 5.
            Run(20);
            pad.Release(RewiredConsts.Action.Confirm);
            Run(3);
            Assert.Equal(1, Posted("UI/Shop/Cancel"));
            Assert.False(progress.IsEquipmentUnlocked(EquipmentType.Headgear, 1));
            Assert.Equal(5, progress.GetResource(LootSystem.ResourceType.Ore1));

            // Held to the end: the helmet is crafted, its ores are spent and the buy button goes.
            pad.Press(RewiredConsts.Action.Confirm);
            // Waits up to 120 runs for the unlock, reporting GameRig.Errors if it does not come.
            Assert.True(RunUntil(() => progress.IsEquipmentUnlocked(EquipmentType.Headgear, 1), 120), GameRig.Errors);
            pad.Release(RewiredConsts.Action.Confirm);
            Run(2);
            Assert.Equal(new[] { 2, 1, 0 }, progress.GetResourcesInGroup(LootSystem.ResourceGroupType.OreType));
            Assert.Equal(new[] { "2", "1", "0" }, Array.ConvertAll(Get<TextMeshProUGUI[]>(crafting, "m_currencyTexts"), t => t.text));
            Assert.Equal(1, Posted("UI/Shop/Purchase"));
            Assert.Equal("TID_SHOP_ALREADY_OWN", Get<TextMeshProUGUI>(crafting, "m_canPurchaceText").text);
            Assert.False(Get<GameObject>(crafting, "m_buyButtonObject").activeSelf);
            Assert.True(Get<GameObject>(viking, "m_isUnlockedIcon").activeSelf);

            // Confirm on the owned helmet, then on one the ores do not cover, only sounds the error.
            Press(pad, RewiredConsts.Action.Confirm);
            // Selecting the winged tile changes the banner to not enough ores and shows the buy
            // button again.
            winged.Selectable.Select();
            Assert.Equal("TID_SHOP_NOT_ENOUGH_ORES", Get<TextMeshProUGUI>(crafting, "m_canPurchaceText").text);
            Assert.True(Get<GameObject>(crafting, "m_buyButtonObject").activeSelf);
            pad.Press(RewiredConsts.Action.Confirm);
            Run(90);
            // Two errors are expected: one from the owned helmet and one from the winged helmet
            // the ore does not cover. The unlock and ore checks show that nothing was bought.
            Assert.Equal(2, Posted("UI/Shop/Error"));
            Assert.False(progress.IsEquipmentUnlocked(EquipmentType.Headgear, 2));
            Assert.Equal(2, progress.GetResource(LootSystem.ResourceType.Ore1));
        }
    }
}
