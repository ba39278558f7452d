/*
 * Tests for items and traps in play. The first test builds an inventory asset over a library of
 * item data, starts the game with both heroes and a pad, then drives quick-heal holds and a buff
 * through to health, item counts and speed modifiers. The second test builds a caltrop prefab by
 * hand (a Mine with a damage trigger and a MineReaction), puts one copy in the AI pool, and has a
 * trap spawner place it. The hero then walks onto it, and the test checks the damage, the return
 * to the pool and the reuse of the same object.
 */
using Dragon.Host;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class InventoryTests : EngineTest
    {
        /// <summary>The player's inventory asset and its library of item data, in ItemType order.</summary>
        private static PlayerInventoryAsset Inventory(BuffItem porridge)
        {
            // Six slots, indexed by ItemType value. The first three are heal items and the last
            // three are buff items.
            var items = new Object[6];
            for (int i = 0; i < 3; i++)
            {
                HealItem heal = ScriptableObject.CreateInstance<HealItem>();
                // Heal amounts are 4, 8 and 12 for i = 0, 1 and 2. The asserts below expect the 4
                // to be the small heal, which takes the hero from 5 to 9.
                heal.healAmount = 4 * (i + 1);
                items[i] = heal;
            }
            // These buffs get empty bonus arrays, so each one carries no effect unless it is
            // replaced.
            for (int i = 3; i < 6; i++)
            {
                items[i] = ScriptableObject.CreateInstance<BuffItem>();
                ((BuffItem)items[i]).bonusEffects = new ItemBonusEffect[0];
            }
            // The given buff overwrites the slot at Porridge's ItemType value, so it is the only
            // buff in the library with an effect.
            items[(int)ItemType.Porridge] = porridge;
            PlayerInventoryLibrary library = ScriptableObject.CreateInstance<PlayerInventoryLibrary>();
            // Set writes private serialized fields by their names.
            Set(library, "m_items", items);
            PlayerInventoryAsset inventory = ScriptableObject.CreateInstance<PlayerInventoryAsset>();
            Set(inventory, "m_assetLibrary", library);
            return inventory;
        }

        /// <summary>
        /// A hurt hero holds the quick-heal button: the smallest heal held heals both heroes and is used up, the next
        /// hold takes the next size. A buff item used from the inventory speeds both heroes for its time, then wears off.
        /// </summary>
        [Fact]
        public void QuickHealUsesTheSmallestHealAndABuffSpeedsTheHeroesForItsTime()
        {
            BuffItem porridge = ScriptableObject.CreateInstance<BuffItem>();
            // A 1.5 movement-speed modifier that lasts for an effectTime of 2.
            porridge.bonusEffects = new[] { new ItemBonusEffect { effect = ItemBonusStat.MovementSpeed, modifier = 1.5f } };
            porridge.effectTime = 2f;
            PlayerInventoryAsset inventory = Inventory(porridge);
            var (game, pad) = Heroes.Game(inventory, GameRig.Item(LootSystem.LootItem.SmallHeal), GameRig.Item(LootSystem.LootItem.MediumHeal), GameRig.Item(LootSystem.LootItem.Porridge));
            PlayerProgress progress = game.playerProgress;
            progress.SetLastObjectiveCompleted(PlayerProgress.ObjectiveCompleted.HavenholmeDungeonAndBoss);
            // The player holds one of each: one small heal, one medium heal and one porridge.
            progress.AddItem(ItemType.SmallHeal, 1, true);
            progress.AddItem(ItemType.MediumHeal, 1, true);
            progress.AddItem(ItemType.Porridge, 1, true);
            var (human, dragon) = Heroes.Spawn(game, Vector3.zero, new Vector3(3f, 0f, 0f));
            Run(2);
            CombatHandler humanHealth = human.GetCombatHandler();
            CombatHandler dragonHealth = dragon.GetCombatHandler();
            // The hero starts at 12 health. After the damage below the human is at 12 - 7 = 5 and
            // the dragon at 12 - 2 = 10.
            Assert.Equal(12, humanHealth.CurrentHealth);

            humanHealth.TakeEffectDamage(7);
            dragonHealth.TakeEffectDamage(2);
            Assert.True(game.IsAnyPlayerDamaged());

            pad.Press(RewiredConsts.Action.QuickHeal);
            Run(30);
            // After 30 frames of holding, nothing has healed yet, so the heal waits for the hold
            // to finish.
            Assert.Equal(5, humanHealth.CurrentHealth);
            Run(40);
            pad.Release(RewiredConsts.Action.QuickHeal);
            Run(2);
            // The small heal adds 4 to each hero. The human goes from 5 to 9, and the dragon goes
            // from 10 to 14, which is held at its 12.
            Assert.Equal(9, humanHealth.CurrentHealth);
            Assert.Equal(12, dragonHealth.CurrentHealth);
            Assert.Equal(0, progress.GetNumberOfItems(ItemType.SmallHeal));
            Assert.Equal(1, progress.GetNumberOfItems(ItemType.MediumHeal));

            pad.Press(RewiredConsts.Action.QuickHeal);
            Run(70);
            pad.Release(RewiredConsts.Action.QuickHeal);
            Run(2);
            // The second hold uses the medium heal because the small one is gone. The human goes
            // from 9 to 17, which is held at 12, so no hero is damaged any more.
            Assert.Equal(12, humanHealth.CurrentHealth);
            Assert.Equal(0, progress.GetNumberOfItems(ItemType.MediumHeal));
            Assert.False(game.IsAnyPlayerDamaged());

            // The inventory menu uses a buff: both heroes run half as fast again until it wears off.
            inventory.UseItem(ItemType.Porridge);
            Assert.Equal(0, progress.GetNumberOfItems(ItemType.Porridge));
            Assert.Equal(1.5f, dragon.GetComponent<CharacterStatus>().GetModifier(ItemBonusStat.MovementSpeed));
            Vector3 from = human.transform.position;
            // A vertical axis of -1 moves the hero toward +z, as the range below expects.
            pad.SetAxis(RewiredConsts.Action.MoveVertical, -1f);
            Run(30);
            pad.SetAxis(RewiredConsts.Action.MoveVertical, 0f);
            Assert.InRange(human.transform.position.z - from.z, 2.6f, 3.4f);
            // After 100 more frames the 2-unit effect time has passed, and both modifiers are back
            // to 1.
            Run(100);
            Assert.Equal(1f, human.GetComponent<CharacterStatus>().GetModifier(ItemBonusStat.MovementSpeed));
            Assert.Equal(1f, dragon.GetComponent<CharacterStatus>().GetModifier(ItemBonusStat.MovementSpeed));
        }

        /// <summary>
        /// A trapper's spawner places a caltrop from the AI pool at its spot; it arms after a moment, and the hero who
        /// walks onto it takes its damage once. The caltrop goes back to the pool (the trapper hears of it a frame
        /// later), and the next trap placed is that same caltrop.
        /// </summary>
        [Fact]
        public void ACaltropFromThePoolHurtsTheHeroWhoStepsOnItOnceAndGoesBackToThePool()
        {
            var (game, pad) = Heroes.Game();
            var (human, _) = Heroes.Spawn(game, Vector3.zero, new Vector3(-4f, 0f, 0f));

            // The prefab sits under the boot prefab root. Its child trigger, radius 0.5, is what
            // deals the damage.
            GameObject prefab = Child(BootScene.PrefabRoot, "Caltrop", typeof(Rigidbody), typeof(SphereCollider));
            Mine mine = prefab.AddComponent<Mine>();
            GameObject trigger = Child(prefab, "Damage", typeof(SphereCollider));
            SphereCollider dmgCollider = trigger.GetComponent<SphereCollider>();
            dmgCollider.isTrigger = true;
            dmgCollider.radius = 0.5f;
            MineReaction reaction = trigger.AddComponent<MineReaction>();
            MineStats stats = ScriptableObject.CreateInstance<MineStats>();
            // Damage of 3 takes the hero from 12 to 9.
            stats.baseDamage = 3;
            Fighters.NewField(stats, "m_triggerInfo");
            Set(reaction, "m_stats", stats);
            Set(reaction, "m_mine", mine);
            // The mine and its reaction hold references to each other.
            Set(mine, "m_reaction", reaction);
            Set(mine, "dmgCollider", dmgCollider);
            Set(mine, "m_spawnType", AIPool.SpawnableType.Caltrop);

            // The pool holds a single caltrop, so the Single assert at the end proves that the
            // caltrop was reused.
            AIPool pool = GameRig.Pool(AIPool.SpawnableType.Caltrop, mine, 1);

            var trapperGo = new GameObject("Trapper");
            // The trapper stands at (6, 0, 3) and its spot at (0, 0, 3). The caltrop lands at the
            // spot, not at the trapper.
            trapperGo.transform.position = new Vector3(6f, 0f, 3f);
            TrapSpawner spawner = trapperGo.AddComponent<TrapSpawner>();
            GameObject spot = Child(trapperGo, "TrapSpot");
            spot.transform.position = new Vector3(0f, 0f, 3f);
            Set(spawner, "m_endPos", spot.transform);
            spawner.SpawnType = AIPool.SpawnableType.Caltrop;
            ISpawnable relayed = null;
            // Captures whatever spawnable the spawner passes on when it may respawn.
            spawner.OnCanRespawn += (spawnable, type) => relayed = spawnable;

            spawner.SpawnTrap(null);
            Mine caltrop = pool.GetComponentInChildren<Mine>();
            Assert.True(caltrop.gameObject.activeSelf);
            Assert.Equal(new Vector3(0f, 0f, 3f), caltrop.transform.position);
            // The hero stands at the origin, 3 units from the caltrop, so 30 frames of arming
            // leave its health untouched.
            Run(30);
            CombatHandler health = human.GetCombatHandler();
            Assert.Equal(12, health.CurrentHealth);

            pad.SetAxis(RewiredConsts.Action.MoveVertical, -1f);
            Assert.True(RunUntil(() => health.CurrentHealth < 12, 60), GameRig.Errors);
            pad.SetAxis(RewiredConsts.Action.MoveVertical, 0f);
            Assert.Equal(9, health.CurrentHealth);
            // On the hit, the caltrop is deactivated and put back under the pool at once. The
            // spawner only hears of it one frame later.
            Assert.False(caltrop.gameObject.activeSelf);
            Assert.Same(pool.transform, caltrop.transform.parent);
            Assert.Null(relayed);
            Run(1);
            Assert.Same(caltrop, relayed);
            Run(30);
            // Thirty more frames bring no second hit, so the caltrop damages the hero once.
            Assert.Equal(9, health.CurrentHealth);

            spawner.SpawnTrap(null);
            Assert.True(caltrop.gameObject.activeSelf);
            // The pool still holds one Mine when inactive ones are counted, so no new caltrop was
            // made.
            Assert.Single(pool.GetComponentsInChildren<Mine>(true));
        }
    }
}
