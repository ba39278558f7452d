/*
 * Drives boss fights through the engine loop, with fighters and rooms built by hand and their
 * serialized fields filled by reflection. The first test checks that sword strikes break a boss's
 * poison vials one at a time until the boss is freed, and that the freed boss then ignores damage.
 * Positions are chosen so that each strike's blade reaches only one target. The second test builds
 * a boss room whose spawner takes two bosses from a pooled prefab when the room is enabled. It
 * then drives the room's interactions through a switch trigger and through direct calls.
 */
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class BossTests : EngineTest
    {
        /// <summary>
        /// A poisoned boss dragon is freed by breaking its vials: a weapon swing breaks one vial and the boss
        /// reacts, the last vial frees it, and a freed boss takes no more damage.
        /// </summary>
        [Fact]
        public void BreakingEveryVialFreesTheBossDragon()
        {
            GameRig.Game();
            // The boss sits at x = 10, between the vials at x = 0 and x = 20, so a blade near
            // either vial stays clear of the boss's unit body box.
            GameObject bossGo = Fighters.Body("BossDragon", new Vector3(10f, 0f, 0f), "Idle");
            Animator bossAnimator = bossGo.GetComponent<Animator>();
            bossAnimator.AddParameter("Vial Destroyed", AnimatorControllerParameterType.Trigger);
            bossAnimator.AddParameter("Free", AnimatorControllerParameterType.Bool);
            var boss = bossGo.AddComponent<DragonBossCombatHandler>();
            Set(boss, "m_stats", Fighters.Stats(hearts: 10));
            Set(boss, "m_canTakeVialDamage", true);
            Set(boss, "m_poisonedVFXs", new GameObject[0]);
            // The vials stand 1.5 ahead on z. The hero's blade is a unit box 1.2 ahead of the
            // hero, so at x = 0 it spans z 0.7 to 1.7 and overlaps only the left vial.
            PoisonVial left = Vial(boss, new Vector3(0f, 0f, 1.5f));
            PoisonVial right = Vial(boss, new Vector3(20f, 0f, 1.5f));
            Set(boss, "m_poisonVials", new[] { left, right });

            GameObject heroGo = Fighters.Body("Hero", Vector3.zero, "Idle");
            var hero = heroGo.AddComponent<HumanCombatHandler>();
            Set(hero, "m_stats", Fighters.Stats());
            bossGo.SetActive(true);
            heroGo.SetActive(true);
            Weapon sword = Fighters.Weapon(heroGo.transform, 2f);
            hero.SetEquipment(EquipmentType.Weapon, sword, true);
            Run(2);

            // The sword's base damage of 2 equals the vial's initial health of 2, so one strike
            // breaks the left vial and leaves the far one whole.
            Fighters.Strike(hero);
            Assert.True(left.IsBroken);
            Assert.False(right.IsBroken);
            Assert.False(boss.IsFree);
            Assert.True(bossAnimator.GetBool("Vial Destroyed"));

            // At x = 20 the blade covers the right vial, and breaking this last vial is what frees
            // the boss.
            heroGo.transform.position = new Vector3(20f, 0f, 0f);
            Run(30);
            Fighters.Strike(hero);
            Assert.True(right.IsBroken);
            Assert.True(boss.IsFree);
            Assert.True(bossAnimator.GetBool("Free"));

            int health = boss.CurrentHealth;
            // Here the blade spans z -0.8 to 0.2 at x = 10, which overlaps the boss's body box.
            // This strike therefore reaches the boss itself, yet its health must stay as read just
            // before.
            heroGo.transform.position = new Vector3(10f, 0f, -1.5f);
            Run(30);
            Fighters.Strike(hero);
            Assert.Equal(health, boss.CurrentHealth);
        }

        /// <summary>
        /// A boss room as it runs: the room's spawner takes two chained boss dragons from the AI pool when enabled and
        /// the room hands them to its interactions; the hero stepping on the room's switch breaks the boss's left chain
        /// (chain hidden, its VFX on, the boss animator told), the right chain holds. The room's generic interaction,
        /// triggered once, tells both bosses' animators true, and triggered again, false.
        /// </summary>
        [Fact]
        public void TheRoomsSwitchBreaksAChainOfTheSpawnedBoss()
        {
            GameRig.Game();
            Make<EventManager>();
            AIStateMachineBodyBossDragon prefab = EnemyAITests.Enemy<AIStateMachineBodyBossDragon, BaseAISight>("Goregutter", Vector3.zero);
            prefab.transform.SetParent(BootScene.PrefabRoot.transform, false);
            Animator prefabAnimator = prefab.GetComponent<Animator>();
            prefabAnimator.AddParameter("Boss Room Interaction 1", AnimatorControllerParameterType.Bool);
            prefabAnimator.AddParameter("Boss Room Interaction 2", AnimatorControllerParameterType.Bool);
            prefabAnimator.AddParameter("Chain Broke", AnimatorControllerParameterType.Trigger);
            Set(prefab, "m_spawnType", AIPool.SpawnableType.CrimsonGoregutterBoss);
            Set(prefab, "m_chainLeft", Child(prefab.gameObject, "ChainLeft"));
            Set(prefab, "m_chainRight", Child(prefab.gameObject, "ChainRight"));
            Set(prefab, "m_specialVFXs", new[] { Child(prefab.gameObject, "VFX_ChainLeft"), Child(prefab.gameObject, "VFX_ChainRight") });
            prefab.gameObject.SetActive(true);
            // The prefab becomes the pool's source for this spawn type; the bosses later taken
            // from it must be other objects, as the NotSame check asserts.
            GameRig.Pool(AIPool.SpawnableType.CrimsonGoregutterBoss, prefab, 2);

            var room = new GameObject("BossRoom");
            // The room stays inactive while it is being wired. Its spawner, set to spawn on
            // enable, fires only once the room is activated below with every reference in place.
            room.SetActive(false);
            AISpawner spawner = Child(room, "BossSpawner").AddComponent<AISpawner>();
            spawner.maxRandomSpawnOffset = Vector3.zero;
            // No offset, a count of two and no delay between spawns let both bosses appear within
            // the five frames run after activation.
            Set(spawner, "m_spawnSettings", new AISpawnSettings { count = 2, delayBetweenSpawns = 0f });
            Set(spawner, "m_spawnType", AIPool.SpawnableType.CrimsonGoregutterBoss);
            Set(spawner, "m_spawnTrigger", AISpawner.SpawnTrigger.OnEnable);
            var breakLeft = Child(room, "BreakChainLeft").AddComponent<BreakChainInteraction>();
            var generic = Child(room, "Generic").AddComponent<GenericBossRoomInteraction>();
            Set(generic, "m_bossRoomInteraction", 1);
            var interactions = room.AddComponent<BossRoomInteractions>();
            Set(interactions, "m_bossSpawner", spawner);
            Set(interactions, "m_interactions", new BossRoomInteraction[] { breakLeft, generic });
            GameObject lever = Child(room, "ChainSwitch");
            lever.transform.position = new Vector3(8f, 0f, 0f);
            lever.AddComponent<BoxCollider>().isTrigger = true;
            var onSwitch = lever.AddComponent<TriggerBossInteractionEvent>();
            Set(onSwitch, "m_interactionHandler", interactions);
            lever.AddComponent<EventTrigger>().handlers.Add(onSwitch);
            // The hero starts 28 units from the switch at x = 8, outside its trigger, so nothing
            // fires until it is moved onto the switch.
            var hero = Walker(new Vector3(-20f, 0f, 0f));
            room.SetActive(true);
            Run(5);

            var bosses = AISpawner.GetLiveSpawnables().ConvertAll(b => (AIStateMachineBodyBossDragon)b);
            Assert.Equal(2, bosses.Count);
            AIStateMachineBodyBossDragon boss = bosses[0];
            Assert.NotSame(prefab, boss);
            Assert.True(boss.gameObject.activeSelf);
            GameObject chainLeft = Get<GameObject>(boss, "m_chainLeft");
            GameObject chainRight = Get<GameObject>(boss, "m_chainRight");
            Assert.True(chainLeft.activeSelf);
            Assert.False(boss.GetBossRoomInteractionBool(0));

            hero.transform.position = lever.transform.position;
            Run(3);
            Assert.False(chainLeft.activeSelf);
            Assert.True(chainRight.activeSelf);
            Assert.True(Get<GameObject[]>(boss, "m_specialVFXs")[0].activeSelf);
            Assert.True(boss.GetBossRoomInteractionBool(0));
            Assert.True(boss.GetComponent<Animator>().GetBool("Chain Broke"));

            interactions.TriggerInteraction(1);
            Assert.All(bosses, b => Assert.True(b.GetBossRoomInteractionBool(1)));
            interactions.TriggerInteraction(1);
            Assert.All(bosses, b => Assert.False(b.GetBossRoomInteractionBool(1)));
        }

        /// <summary>
        /// Builds the vial inactive under the boss so that its health and owning handler are set
        /// before it wakes. The world position is set after parenting, and since the boss is still
        /// inactive, the vial wakes only when the boss is activated.
        /// </summary>
        private static PoisonVial Vial(DragonBossCombatHandler boss, Vector3 position)
        {
            var go = new GameObject("Vial");
            go.SetActive(false);
            go.transform.SetParent(boss.transform, false);
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.size = Vector3.one;
            PoisonVial vial = go.AddComponent<PoisonVial>();
            Set(vial, "m_initialHealth", 2f);
            Set(vial, "m_combatHandler", boss);
            go.SetActive(true);
            return vial;
        }
    }
}
