using System.Collections.Generic;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    /// <summary>
    /// Tests that need the boot prefab's DragonGame with save slot 0 loaded and selected, as the
    /// frontend leaves it when a game starts.
    /// </summary>
    public abstract class DragonGameTest : EngineTest
    {
        protected static DragonGame MakeGame(params ItemLibraryEntry[] items)
        {
            Make<TimerExecutor>();
            var go = new GameObject("DragonGame");
            go.SetActive(false);
            DragonGame game = go.AddComponent<DragonGame>();
            Set(game, "m_attackSlowdownCurve", new AnimationCurve());
            var library = ScriptableObject.CreateInstance<ItemLibrary>();
            Set(library, "m_items", new List<ItemLibraryEntry>(items));
            Set(game, "m_itemLibrary", library);
            go.SetActive(true);
            game.InitStorage();
            game.SetCurrentSaveSlot(0);
            return game;
        }

        protected static ItemLibraryEntry Item(LootSystem.LootItem item, int maxCapacity = 3, params int[] cost)
        {
            var entry = new ItemLibraryEntry();
            Set(entry, "itemType", item);
            Set(entry, "itemSprite", new Sprite { name = item.ToString() });
            Set(entry, "maxCapacity", maxCapacity);
            Set(entry, "currency1Cost", cost.Length > 0 ? cost[0] : 0);
            Set(entry, "currency2Cost", cost.Length > 1 ? cost[1] : 0);
            Set(entry, "currency3Cost", cost.Length > 2 ? cost[2] : 0);
            return entry;
        }
    }

    public class LootTests : DragonGameTest
    {
        private static LootPickupIndicatorManager MakeIndicatorManager()
        {
            Make<DragonGameUIManager>();
            new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";

            var prefab = new GameObject("LootPickupIndicator");
            prefab.SetActive(false);
            LootPickupIndicator indicator = prefab.AddComponent<LootPickupIndicator>();
            foreach (string field in new[] { "m_specialIndicator", "m_specialForceIndicator", "m_heartIndicator", "m_specialNooptIndicator" })
            {
                var element = new GameObject(field);
                element.transform.SetParent(prefab.transform, false);
                element.AddComponent<Animator>();
                Set(indicator, field, element.AddComponent<LootPickupIndicatorElement>());
            }
            var normal = new GameObject("Normal");
            normal.transform.SetParent(prefab.transform, false);
            normal.AddComponent<Animator>();
            LootPickupIndicatorElementNormal normalElement = normal.AddComponent<LootPickupIndicatorElementNormal>();
            Set(normalElement, "m_image", normal.AddComponent<Image>());
            Set(normalElement, "m_quantity", normal.AddComponent<TextMeshProUGUI>());
            Set(normalElement, "m_quantityAnimator", normal.AddComponent<Animator>());
            Set(indicator, "m_normalIndicator", normalElement);

            var managerGo = new GameObject("LootPickupIndicatorManager");
            managerGo.SetActive(false);
            LootPickupIndicatorManager manager = managerGo.AddComponent<LootPickupIndicatorManager>();
            Set(manager, "m_indicatorPrefab", indicator);
            Set(manager, "m_canvasGroup", managerGo.AddComponent<CanvasGroup>());
            managerGo.SetActive(true);
            return manager;
        }

        [Fact]
        public void OpeningAChestAwardsItsLootOnceShowsThePickupAndSavesItOpened()
        {
            DragonGame game = MakeGame(Item(LootSystem.LootItem.Ore1), Item(LootSystem.LootItem.Ore2), Item(LootSystem.LootItem.HammerLevel_2),
                Item(LootSystem.LootItem.SmallHeal, 3), Item(LootSystem.LootItem.MediumHeal, 0, 2, 1, -1));
            Make<LootSystem>();
            LootPickupIndicatorManager indicators = MakeIndicatorManager();

            var loot = new LootPackage(LootSystem.PickupType.Normal);
            loot.AddLoot(LootSystem.LootItem.Ore1, 3);
            loot.AddLoot(LootSystem.LootItem.HammerLevel_2, 1);
            loot.AddLoot(LootSystem.LootItem.SmallHeal, 2);
            loot.AddLoot(LootSystem.LootItem.MediumHeal, 1);
            var chestGo = new GameObject("Chest_01");
            chestGo.SetActive(false);
            LootChest chest = chestGo.AddComponent<LootChest>();
            Set(chest, "m_loot", loot);
            chestGo.SetActive(true);
            Run(2);

            Assert.True(chest.CanInteractWith(ExplorationCharacterType.Human));
            chest.Hurt(1f, null);
            chest.Hurt(1f, null);
            Run(2);

            PlayerProgress progress = game.playerProgress;
            // 3 ore from the chest plus 2 ore and 1 copper ore in place of the medium heal the player has no room for.
            Assert.Equal(5, progress.GetResource(LootSystem.ResourceType.Ore1));
            Assert.Equal(1, progress.GetResource(LootSystem.ResourceType.Ore2));
            Assert.Equal(2, progress.GetWeaponLevel(PlayerWeaponType.Hammer));
            Assert.Equal(2, progress.GetNumberOfItems(ItemType.SmallHeal));
            Assert.Equal(0, progress.GetNumberOfItems(ItemType.MediumHeal));
            Assert.True(chest.IsOpened);
            Assert.False(chest.CanInteractWith(ExplorationCharacterType.Human));

            var shown = new List<string>();
            foreach (LootPickupIndicatorElementNormal element in indicators.GetComponentsInChildren<LootPickupIndicatorElementNormal>())
            {
                if (element.gameObject.activeInHierarchy)
                {
                    shown.Add(Get<Image>(element, "m_image").sprite.name + " x" + Get<TextMeshProUGUI>(element, "m_quantity").text);
                }
            }
            shown.Sort();
            // SmallHeal's value also names DustItem.
            Assert.Equal(new[] { LootSystem.LootItem.SmallHeal + " x2", "HammerLevel_2 x1", "Ore1 x5", "Ore2 x1" }, shown);

            // A chest of the same ID in a later visit starts opened.
            var againGo = new GameObject("Chest_01");
            LootChest again = againGo.AddComponent<LootChest>();
            Run(1);
            Assert.True(again.IsOpened);
        }
    }
}
