/*
 * Tests for chest loot. Shown lists the active pickup popups as "sprite xN" strings. The test
 * starts a new game with loot item entries, fills a chest with a package and hits it open. It then
 * checks resources, weapon level, items, the popups, and that a chest of the same name starts
 * opened.
 */
using System.Collections.Generic;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    public class LootTests : EngineTest
    {
        /// <summary>What the loot pickup popups on screen show, each item's sprite name and quantity, sorted.</summary>
        internal static List<string> Shown(LootPickupIndicatorManager indicators)
        {
            var shown = new List<string>();
            foreach (LootPickupIndicatorElementNormal element in indicators.GetComponentsInChildren<LootPickupIndicatorElementNormal>())
            {
                // Inactive popups are skipped. The list is sorted so the assert does not depend on
                // the order the popups were made in.
                if (element.gameObject.activeInHierarchy)
                {
                    shown.Add(Get<Image>(element, "m_image").sprite.name + " x" + Get<TextMeshProUGUI>(element, "m_quantity").text);
                }
            }
            shown.Sort();
            return shown;
        }

        [Fact]
        public void OpeningAChestAwardsItsLootOnceShowsThePickupAndSavesItOpened()
        {
            DragonGame game = GameRig.NewGame(GameRig.Item(LootSystem.LootItem.Ore1), GameRig.Item(LootSystem.LootItem.Ore2), GameRig.Item(LootSystem.LootItem.HammerLevel_2),
                GameRig.Item(LootSystem.LootItem.SmallHeal, 3), GameRig.Item(LootSystem.LootItem.MediumHeal, 0, 2, 1, -1));
            Make<LootSystem>();
            LootPickupIndicatorManager indicators = GameRig.Hud();

            var loot = new LootPackage(LootSystem.PickupType.Normal);
            loot.AddLoot(LootSystem.LootItem.Ore1, 3);
            loot.AddLoot(LootSystem.LootItem.HammerLevel_2, 1);
            loot.AddLoot(LootSystem.LootItem.SmallHeal, 2);
            loot.AddLoot(LootSystem.LootItem.MediumHeal, 1);
            var chestGo = new GameObject("Chest_01");
            // The chest stays inactive until its loot package is set.
            chestGo.SetActive(false);
            LootChest chest = chestGo.AddComponent<LootChest>();
            Set(chest, "m_loot", loot);
            chestGo.SetActive(true);
            Run(2);

            Assert.True(chest.CanInteractWith(ExplorationCharacterType.Human));
            // After these two hits the chest reports opened and gives out its loot.
            chest.Hurt(1f, null);
            chest.Hurt(1f, null);
            Run(2);

            PlayerProgress progress = game.playerProgress;
            // 3 ore from the chest plus 2 ore and 1 copper ore in place of the medium heal the player has no room for.
            Assert.Equal(5, progress.GetResource(LootSystem.ResourceType.Ore1));
            Assert.Equal(1, progress.GetResource(LootSystem.ResourceType.Ore2));
            Assert.Equal(2, progress.GetWeaponLevel(PlayerWeaponType.Hammer));
            // Two small heals come from the chest.
            Assert.Equal(2, progress.GetNumberOfItems(ItemType.SmallHeal));
            Assert.Equal(0, progress.GetNumberOfItems(ItemType.MediumHeal));
            Assert.True(chest.IsOpened);
            Assert.False(chest.CanInteractWith(ExplorationCharacterType.Human));

            // SmallHeal's value also names DustItem.
            Assert.Equal(new[] { LootSystem.LootItem.SmallHeal + " x2", "HammerLevel_2 x1", "Ore1 x5", "Ore2 x1" }, Shown(indicators));

            // A chest of the same ID in a later visit starts opened.
            var againGo = new GameObject("Chest_01");
            // No loot is set on this chest. Its opened state comes only from sharing the first
            // chest's name.
            LootChest again = againGo.AddComponent<LootChest>();
            Run(1);
            Assert.True(again.IsOpened);
        }
    }
}
