using System.Collections.Generic;
using Dragon.Host;
using Rewired;
using Sellaren;
using Sellaren.Dragon;
using Player = Sellaren.Dragon.Player;
using UnityEngine;
using UnityEngine.AI;
using static Dragon.Tests.EngineTest;

namespace Dragon.Tests
{
    /// <summary>
    /// The two exploration heroes as their prefabs hold them, and an exploration scene to spawn them in: the boot
    /// prefab's game object (in exploration, the hero prefabs set), the input manager with a pad, the scene's floor,
    /// region manager and a checkpoint. The heroes come in through the game's own spawn: DragonGame creates them from
    /// the prefabs and the region manager places them at the checkpoint.
    /// </summary>
    internal static class Heroes
    {
        public const string Checkpoint = "Checkpoint_Camp";

        /// <summary>The boot prefab's game object in exploration, with the input manager (and a pad) and slot 0 loaded.</summary>
        public static (DragonGame game, Joystick pad) Game(PlayerInventoryAsset inventory = null, params ItemLibraryEntry[] items)
        {
            inventory = inventory ?? ScriptableObject.CreateInstance<PlayerInventoryAsset>();

            var (_, pad) = GameRig.InputWithPad();
            Make<TimeScaleController>();
            DragonGame game = GameRig.NewGame(go =>
            {
                DragonGame g = go.GetComponent<DragonGame>();
                Set(g, "m_gameState", GameState.Exploration);
                GameObject human = Prefab(ExplorationCharacterType.Human, inventory);
                GameObject dragon = Prefab(ExplorationCharacterType.Dragon, inventory);
                Set(g, "m_humanPlayerPrefab", human);
                Set(g, "m_babyDragonPlayerPrefab", dragon);
                Set(g, "m_broadWingDragonPlayerPrefab", dragon);
                Set(g, "m_titanWingDragonPlayerPrefab", dragon);
                Set(g, "m_landingAndTakeOffPrefab", LandingPrefab());
            }, items);

            // The HUD: loot pickup popups, which exploration input waits on, and the heroes' hearts.
            GameRig.Hud();
            return (game, pad);
        }

        /// <summary>
        /// The exploration scene's floor, region manager and a checkpoint with a spawn point for each hero; then the
        /// heroes are created and placed at the checkpoint as the game does when it spawns them there.
        /// </summary>
        public static (Player human, Player dragon) Spawn(DragonGame game, Vector3 humanAt, Vector3 dragonAt, GameObject map = null)
        {
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            floor.size = new Vector3(100f, 1f, 100f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);

            var regionsGo = new GameObject("RegionManager");
            regionsGo.SetActive(false);
            Set(regionsGo.AddComponent<RegionLinker>(), "m_regionLinks", new List<RegionLink>());
            Set(regionsGo.AddComponent<RegionManager>(), "m_mapObject", map);
            regionsGo.SetActive(true);

            var checkpointGo = new GameObject(Checkpoint);
            checkpointGo.SetActive(false);
            TriggerCheckPointEvent checkpoint = checkpointGo.AddComponent<TriggerCheckPointEvent>();
            Transform humanSpawn = Child(checkpointGo, "HumanSpawn").transform;
            humanSpawn.position = humanAt;
            Transform dragonSpawn = Child(checkpointGo, "DragonSpawn").transform;
            dragonSpawn.position = dragonAt;
            Set(checkpoint, "m_HumanSpawnCheckpoint", humanSpawn);
            Set(checkpoint, "m_DragonSpawnCheckpoint", dragonSpawn);
            checkpointGo.SetActive(true);

            // The scene loader's wait for the heroes: the region manager spawns them at the checkpoint and takes the map.
            Set(game, "m_destinationSpawnPoint", SceneLoader.SpawnPoint.Checkpoint);
            game.ArePlayersCreated();
            EngineLoop.Frame(1f / 60f);
            return (game.GetExplorationPlayerOfType(ExplorationCharacterType.Human), game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon));
        }

        /// <summary>A hero prefab: body, animator, movement (player and AI), combat, status, inventory, interactions, companion AI.</summary>
        private static GameObject Prefab(ExplorationCharacterType type, PlayerInventoryAsset inventory)
        {
            GameObject go = Child(BootScene.PrefabRoot, type == ExplorationCharacterType.Human ? "Hiccup" : "Toothless");
            go.layer = LayerMask.NameToLayer("Player");
            go.tag = "Player";

            Animator animator = go.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Swap Player");
            animator.AddBehaviour(ScriptableObject.CreateInstance<SwitchPlayerStateBehaviour>(), "Swap Player");
            foreach (string trigger in new[] { "Swap Player", "Open Chest", "Hit", "Knock Out", "Revive", "Attack Deflected" })
            {
                animator.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            }
            foreach (string flag in new[] { "Is Player", "Can Swap Player", "Is Moving", "Open Chest Big" })
            {
                animator.AddParameter(flag, AnimatorControllerParameterType.Bool);
            }
            animator.AddParameter("Move Direction X", AnimatorControllerParameterType.Float);
            animator.AddParameter("Move Direction Z", AnimatorControllerParameterType.Float);
            animator.AddParameter("AI State", AnimatorControllerParameterType.Int);

            go.AddComponent<Rigidbody>();
            CapsuleCollider body = go.AddComponent<CapsuleCollider>();
            body.center = new Vector3(0f, 1f, 0f);
            body.height = 2f;
            body.radius = 0.4f;
            go.AddComponent<NavMeshAgent>().speed = 3f;
            go.AddComponent<CharacterStatus>();
            Set(go.AddComponent<SurfaceTracker>(), "m_groundLayers", (LayerMask)(1 << LayerMask.NameToLayer("Default")));
            go.AddComponent<PlayerAnimatorController>();

            MovementProperties aiMoves = ScriptableObject.CreateInstance<MovementProperties>();
            aiMoves.runSpeed = 3f;
            aiMoves.sprintSpeed = 5f;
            Set(go.AddComponent<AIMovement>(), "m_movementProperties", aiMoves);
            PlayerMovementProperties moves = ScriptableObject.CreateInstance<PlayerMovementProperties>();
            moves.runSpeed = 4f;
            moves.sprintSpeed = 6f;
            Set(go.AddComponent<PlayerMovement>(), "m_movementProperties", moves);

            PlayerCharacterStats stats = ScriptableObject.CreateInstance<PlayerCharacterStats>();
            stats.startingHearts = 3;
            stats.numberOfSegmentsPerHeart = 4;
            stats.invincibilityTimeAfterHit = 0.1f;
            CombatHandler handler = type == ExplorationCharacterType.Human ? go.AddComponent<PlayerHumanCombatHandler>() : (CombatHandler)go.AddComponent<PlayerDragonCombatHandler>();
            Set(handler, "m_stats", stats);

            PlayerInventoryMapper mapper = go.AddComponent<PlayerInventoryMapper>();
            Set(mapper, "m_inventory", inventory);
            Set(mapper, "m_slots", new EquipmentSlot[0]);
            EnvironmentInteractions interactions = go.AddComponent<EnvironmentInteractions>();
            Set(interactions, "m_inventory", inventory);
            Set(go.AddComponent<PlayerInteractionHandler>(), "m_interactionMask", (LayerMask)(1 << LayerMask.NameToLayer("Default")));

            // The companion AI that runs the hero while the player controls the other one.
            var patrol = go.AddComponent<AIPatrolCompanion>();
            GameObject sightGo = Child(go, "Sight");
            sightGo.AddComponent<BoxCollider>().isTrigger = true;
            var sight = sightGo.AddComponent<CompanionAISight>();
            Set(sight, "m_ignoreTags", new[] { "Player" });
            Set(sight, "m_PriorityTags", new string[0]);
            var ai = go.AddComponent<AIStateMachineBodyCompanion>();
            Set(sight, "m_AIBody", ai);
            Set(ai, "m_animator", animator);
            Set(ai, "m_movementSystem", go.GetComponent<AIMovement>());
            Set(ai, "m_patrolSystem", patrol);
            Set(ai, "m_characterAnimatorController", go.GetComponent<PlayerAnimatorController>());
            Set(ai, "m_combatHandler", handler);
            Set(ai, "m_sightSystem", sight);
            Set(ai, "m_characterStatus", go.GetComponent<CharacterStatus>());
            Set(ai, "m_BodyCollider", body);
            Set(ai, "m_ShouldHaveEnemyHealthBar", false);

            Set(go.AddComponent<Player>(), "m_playerType", type);
            return go;
        }

        private static GameObject LandingPrefab()
        {
            GameObject go = Child(BootScene.PrefabRoot, "LandingAndTakeOff");
            DragonLandingAndTakeOffManager landing = go.AddComponent<DragonLandingAndTakeOffManager>();
            foreach (string clip in new[] { "m_landingAnimation", "m_takeOffAnimation", "m_takeOffFirstAnimation" })
            {
                Set(landing, clip, new AnimationClip());
            }
            return go;
        }
    }
}
