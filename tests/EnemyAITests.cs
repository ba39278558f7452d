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
            Make<EventManager>();
            var prefabRoot = new GameObject("[Prefabs]");
            prefabRoot.SetActive(false);
            AIStateMachineBodyEnemy boar = Enemy("Boar", Vector3.zero);
            Set(boar, "m_spawnType", AIPool.SpawnableType.BoarVariantA);
            boar.transform.SetParent(prefabRoot.transform, false);
            boar.gameObject.SetActive(true);
            AIPool pool = Make<AIPool>("[AIPool]");
            var collectionObject = new GameObject("AIPoolCollection");
            collectionObject.SetActive(false);
            collectionObject.AddComponent<AIPoolCollection>().Entries = new[]
            {
                new AIPoolObject { type = AIPool.SpawnableType.BoarVariantA, defaultPrefab = boar, startingPoolSize = 2 },
            };
            collectionObject.SetActive(true);
            Assert.Equal(2, pool.transform.childCount);

            var spawnerObject = new GameObject("Spawner_Boars");
            spawnerObject.SetActive(false);
            spawnerObject.transform.position = new Vector3(10f, 0f, 0f);
            AISpawner spawner = spawnerObject.AddComponent<AISpawner>();
            spawner.snapToGround = false;
            spawner.maxRandomSpawnOffset = Vector3.zero;
            Set(spawner, "m_spawnSettings", new AISpawnSettings { count = 2, delayBetweenSpawns = 0.5f });
            Set(spawner, "m_spawnType", AIPool.SpawnableType.BoarVariantA);
            Set(spawner, "m_spawnTrigger", AISpawner.SpawnTrigger.OnTriggerEvent);
            Set(spawner, "m_respawn", true);
            Set(spawner, "m_spawnProfile", new SpawnProfileEntry[0]);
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
    }
}
