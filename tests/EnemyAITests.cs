using System.Collections.Generic;
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Dragon.Tests
{
    public class EnemyAITests : EngineTest
    {
        /// <summary>An enemy as its prefab holds it: body, combat handler, random-walk patrol and a sight box child.</summary>
        internal static AIStateMachineBodyEnemy Enemy(string name, Vector3 position)
        {
            return Enemy<AIStateMachineBodyEnemy, BaseAISight>(name, position);
        }

        internal static TBody Enemy<TBody, TSight>(string name, Vector3 position) where TBody : AIStateMachineBodyEnemy where TSight : BaseAISight
        {
            GameObject go = Fighters.Body(name, position, "Idle");
            go.GetComponent<Animator>().AddParameter("Attack", AnimatorControllerParameterType.Trigger);
            var handler = go.AddComponent<HumanCombatHandler>();
            Set(handler, "m_stats", Fighters.Stats());
            var patrol = go.AddComponent<AIPatrolRandomWalk>();
            patrol.m_walkAreaFromStartPosition = 6f;
            patrol.m_minRangeFromCharacter = 1f;

            var sightGo = new GameObject(name + " Sight");
            sightGo.transform.SetParent(go.transform, false);
            var box = sightGo.AddComponent<BoxCollider>();
            box.isTrigger = true;
            var sight = sightGo.AddComponent<TSight>();
            Set(sight, "m_ignoreTags", new string[0]);
            Set(sight, "m_PriorityTags", new string[0]);

            var body = go.AddComponent<TBody>();
            Set(sight, "m_AIBody", body);
            Set(body, "m_animator", go.GetComponent<Animator>());
            Set(body, "m_movementSystem", go.GetComponent<AIMovement>());
            Set(body, "m_patrolSystem", patrol);
            Set(body, "m_characterAnimatorController", go.GetComponent<CharacterAnimatorController>());
            Set(body, "m_combatHandler", handler);
            Set(body, "m_sightSystem", sight);
            Set(body, "m_characterStatus", go.GetComponent<CharacterStatus>());
            Set(body, "m_BodyCollider", go.GetComponent<BoxCollider>());
            Set(body, "m_ShouldHaveEnemyHealthBar", false);
            go.GetComponent<NavMeshAgent>().speed = 3f;
            return body;
        }

        /// <summary>The boar prefab, under an inactive root so it never runs itself.</summary>
        private static AIStateMachineBodyEnemy Boar()
        {
            AIStateMachineBodyEnemy boar = Enemy("Boar", Vector3.zero);
            Set(boar, "m_spawnType", AIPool.SpawnableType.BoarVariantA);
            boar.transform.SetParent(BootScene.PrefabRoot.transform, false);
            boar.gameObject.SetActive(true);
            return boar;
        }

        /// <summary>
        /// The AI pool holding two of the boar prefab, and an inactive spawner at (10, 0, 0) of count boars from it,
        /// started by the trigger and set to respawn, with the event manager it reports to.
        /// </summary>
        private static (AIPool pool, AISpawner spawner) BoarSpawner(AIStateMachineBodyEnemy boar, int count, AISpawner.SpawnTrigger trigger)
        {
            Make<EventManager>();
            AIPool pool = GameRig.Pool(AIPool.SpawnableType.BoarVariantA, boar, 2);

            var spawnerObject = new GameObject("Spawner_Boars");
            spawnerObject.SetActive(false);
            spawnerObject.transform.position = new Vector3(10f, 0f, 0f);
            AISpawner spawner = spawnerObject.AddComponent<AISpawner>();
            spawner.snapToGround = false;
            spawner.maxRandomSpawnOffset = Vector3.zero;
            Set(spawner, "m_spawnSettings", new AISpawnSettings { count = count, delayBetweenSpawns = 0.5f });
            Set(spawner, "m_spawnType", AIPool.SpawnableType.BoarVariantA);
            Set(spawner, "m_spawnTrigger", trigger);
            Set(spawner, "m_respawn", true);
            Set(spawner, "m_spawnProfile", new SpawnProfileEntry[0]);
            return (pool, spawner);
        }

        /// <summary>
        /// An enemy spawns and patrols; a body that comes within its sight box becomes its target, it turns to
        /// combat, its sight widens to combat size, and it closes in on the target.
        /// </summary>
        [Fact]
        public void EnemySeesABodyTargetsItAndCloses()
        {
            GameRig.Game();
            AIStateMachineBodyEnemy hunter = Enemy("Hunter", Vector3.zero);
            hunter.gameObject.SetActive(true);
            Run(70);
            Assert.Equal(AIStateMachineBody.AIState.Patrol, hunter.GetCurrentState());

            AIStateMachineBodyEnemy prey = Enemy("Prey", hunter.transform.position + hunter.transform.forward * 3f);
            Set(prey.GetComponentInChildren<BaseAISight>(true), "m_ignoreTags", new[] { "Untagged" });
            prey.gameObject.SetActive(true);
            Run(5);

            Assert.Same(prey, hunter.GetEnemyTarget());
            Assert.Equal(AIStateMachineBody.AIState.Combat, hunter.GetCurrentState());
            Run(90);
            BoxCollider sightBox = hunter.GetComponentInChildren<BaseAISight>().GetComponent<BoxCollider>();
            Assert.Equal(20f, sightBox.size.x);
            Assert.True(Vector3.Distance(hunter.transform.position, prey.transform.position) < 2.5f);
        }

        /// <summary>
        /// The hero walks into a spawner's trigger volume: the spawner takes its count of boars from the AI pool one by
        /// one at its spot, and they are live; one that despawns goes back to the pool, and the spawner (set to
        /// respawn) takes it out again after its delay.
        /// </summary>
        [Fact]
        public void ASpawnerOnItsTriggerSpawnsFromThePoolAndRespawnsADespawnedOne()
        {
            GameRig.Game();
            var (pool, spawner) = BoarSpawner(Boar(), 2, AISpawner.SpawnTrigger.OnTriggerEvent);
            Assert.Equal(2, pool.transform.childCount);
            GameObject spawnerObject = spawner.gameObject;
            Volume(spawnerObject, new Vector3(6f, 4f, 6f), spawner);
            spawnerObject.SetActive(true);

            var hero = Walker(new Vector3(-20f, 0f, 0f));
            Run(10);
            Assert.Empty(AISpawner.GetLiveSpawnables());

            hero.transform.position = new Vector3(10f, 0f, 2f);
            Run(5);
            Assert.Single(AISpawner.GetLiveSpawnables());
            Run(40);
            var live = AISpawner.GetLiveSpawnables();
            Assert.Equal(2, live.Count);
            Assert.Equal(2, spawner.NumberOfLivingEnemies);
            foreach (AIStateMachineBody spawned in live)
            {
                Assert.True(spawned.gameObject.activeSelf);
                Assert.StartsWith("Boar #", spawned.name);
                Assert.Same(pool.transform, spawned.transform.parent);
            }
            Assert.Equal(spawnerObject.transform.position, live[0].transform.position);

            AIStateMachineBodyEnemy first = (AIStateMachineBodyEnemy)live[0];
            first.Despawn(false);
            Assert.False(first.gameObject.activeSelf);
            Assert.Single(live);
            Run(40);
            Assert.Equal(2, live.Count);
            Assert.Contains(first, live);
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal(2, pool.transform.childCount);
        }

        /// <summary>
        /// An enemy from a spawner is beaten by the hero and knocked out; when its knock-out state ends, the state's
        /// behaviour despawns it as a combat death: it drops its loot library's items, goes back to the AI pool, and
        /// its spawner, set to respawn, spawns a new one after its delay.
        /// </summary>
        [Fact]
        public void ABeatenEnemyDropsItsLootAndGoesBackToThePoolWhenItsKnockOutEnds()
        {
            DragonGame game = GameRig.NewGame(GameRig.Item(LootSystem.LootItem.Ore1));
            LootLibrary library = ScriptableObject.CreateInstance<LootLibrary>();
            Set(library, "m_lootItems", new List<LootLibraryEntry> { new LootLibraryEntry { item = LootSystem.LootItem.Ore1, dropChance = 100f, minQuantity = 3, maxQuantity = 3 } });
            Set(Make<LootSystem>(), "m_aiLootLibraries", new List<AILootPackage> { new AILootPackage { key = LootSystem.AILootLibrary.HunterA, library = library } });
            LootPickupIndicatorManager indicators = GameRig.Hud();

            AIStateMachineBodyEnemy boar = Boar();
            Set(boar, "m_lootLibrary", LootSystem.AILootLibrary.HunterA);
            boar.GetComponent<Animator>().AddState("Knock Out");
            boar.GetComponent<Animator>().AddBehaviour(ScriptableObject.CreateInstance<DespawnAfterAnimationAFSM>(), "Knock Out");
            var (pool, spawner) = BoarSpawner(boar, 1, AISpawner.SpawnTrigger.OnEnable);
            spawner.gameObject.SetActive(true);
            Run(2);
            var live = AISpawner.GetLiveSpawnables();
            AIStateMachineBodyEnemy enemy = (AIStateMachineBodyEnemy)Assert.Single(live);

            GameObject hero = Fighters.Body("Hero", new Vector3(10f, 0f, -1.2f), "Idle");
            var heroHandler = hero.AddComponent<HumanCombatHandler>();
            Set(heroHandler, "m_stats", Fighters.Stats());
            hero.SetActive(true);
            heroHandler.SetEquipment(EquipmentType.Weapon, Fighters.Weapon(hero.transform, 5f), true);
            Run(2);
            Fighters.Strike(heroHandler);
            Assert.True(enemy.IsKnockedOut());

            // The controller's knock-out transition, then the end of the knock-out state.
            Animator animator = enemy.GetComponent<Animator>();
            animator.Play("Knock Out");
            Run(1);
            Assert.True(enemy.gameObject.activeSelf);
            animator.Play("Idle");
            Run(1);

            Assert.Equal(3, game.playerProgress.GetResource(LootSystem.ResourceType.Ore1));
            Assert.Equal(new[] { "Ore1 x3" }, LootTests.Shown(indicators));
            Assert.False(enemy.gameObject.activeSelf);
            Assert.Same(pool.transform, enemy.transform.parent);
            Assert.Empty(live);
            Run(40);
            AIStateMachineBody respawned = Assert.Single(live);
            Assert.True(respawned.gameObject.activeSelf);
            Assert.False(respawned.IsKnockedOut());
        }
    }
}
