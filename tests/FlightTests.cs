/*
 * Tests for the sky hub's flight. The first builds an island's DragonLandingManager with safe,
 * dungeon and boss landing areas, then checks which landings are offered as the player's last
 * completed objective advances. The second assembles the rider-on-dragon prefab by hand and spawns
 * it from a dock. It then drives it with a pad through spawning, hovering, boosting, gliding,
 * braking at sky enemies, turning and landing, and ends with the game loading the island's
 * exploration scene. Area and Flat are small builders, and SkyPlayerPrefab sets the serialized
 * references the flight components read.
 */
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;
using Objective = Sellaren.Dragon.PlayerProgress.ObjectiveCompleted;

namespace Dragon.Tests
{
    public class FlightTests : EngineTest
    {
        /// <summary>
        /// Adds a landing area as a child of the island, named after its scene, and sets the scene
        /// it loads and the objective that unlocks it. SetParent with false keeps the child at the
        /// island's origin.
        /// </summary>
        private static DragonLandingArea Area(GameObject island, SceneLoader.Scene scene, Objective unlock)
        {
            var go = new GameObject(scene.ToString());
            go.transform.SetParent(island.transform, false);
            DragonLandingArea area = go.AddComponent<DragonLandingArea>();
            Set(area, "m_sceneToLoad", scene);
            Set(area, "m_dungeonCompletedToUnlock", unlock);
            return area;
        }

        [Fact]
        public void AnIslandOffersItsBossLandingOnlyInTheBossObjectiveRangeAndOnlyUnlockedAreas()
        {
            DragonGame game = GameRig.NewGame();
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;
            // HavenholmeCampsiteFirstReturn matches the safe area's unlock objective, but the
            // dungeon and boss areas need ValkasMountainExploration.
            progress.SetLastObjectiveCompleted(Objective.HavenholmeCampsiteFirstReturn);

            // The Valkas Mountain island of the sky hub.
            var island = new GameObject("ValkasMountainIsland");
            // The island stays inactive while the manager's fields are set, so the manager reads
            // them when it is enabled.
            island.SetActive(false);
            DragonLandingManager landing = island.AddComponent<DragonLandingManager>();
            Set(landing, "m_safeLandingArea", Area(island, SceneLoader.Scene.ValkasMountain_Exploration, Objective.HavenholmeCampsiteFirstReturn));
            Set(landing, "m_dungeonLandingArea", Area(island, SceneLoader.Scene.ValkasMountain_Dungeon, Objective.ValkasMountainExploration));
            Set(landing, "m_bossLandingArea", Area(island, SceneLoader.Scene.ValkasMountain_Boss, Objective.ValkasMountainExploration));
            // The boss range runs from ValkasMountainDungeon to ValkasMountainDungeonAndBoss. The
            // test expects the boss scene at the start objective and the dungeon scene again once
            // the end objective is reached.
            Set(landing, "m_startObjectiveToShowBoss", Objective.ValkasMountainDungeon);
            Set(landing, "m_endObjectiveToShowBoss", Objective.ValkasMountainDungeonAndBoss);
            island.SetActive(true);

            Assert.True(landing.IsSafeAreaAvailable());
            Assert.False(landing.IsDungeonBossAvailable());
            // The boss is not offered yet, so the combined query falls back to the dungeon scene.
            Assert.Equal(SceneLoader.Scene.ValkasMountain_Dungeon, landing.GetDungeonOrBossScene());

            // Areas recheck progress each time the island is shown.
            progress.SetLastObjectiveCompleted(Objective.ValkasMountainDungeon);
            // Both calls are needed: the island has to go inactive for the next activation to
            // count as being shown again.
            island.SetActive(false);
            island.SetActive(true);
            Assert.True(landing.IsDungeonBossAvailable());
            Assert.Equal(SceneLoader.Scene.ValkasMountain_Boss, landing.GetDungeonOrBossScene());

            progress.SetLastObjectiveCompleted(Objective.ValkasMountainDungeonAndBoss);
            // No toggle is needed here: at the range's end objective the query answers the dungeon
            // scene again.
            Assert.Equal(SceneLoader.Scene.ValkasMountain_Dungeon, landing.GetDungeonOrBossScene());

            // Late in the story only the Havenholme campground takes the dragon.
            progress.SetLastObjectiveCompleted(Objective.BloodBriarDungeonAndBosses);
            Assert.False(landing.IsSafeAreaAvailable());
            Assert.False(landing.IsDungeonBossAvailable());
            // Only the Havenholme flag changes, and the safe area must become available with it.
            Set(landing, "m_isHavenholme", true);
            Assert.True(landing.IsSafeAreaAvailable());
        }

        /// <summary>
        /// Gives the same value at times 0 and 1, so every time in between evaluates to it. This
        /// keeps the speed-change curves at a constant factor of 1.
        /// </summary>
        private static AnimationCurve Flat(float value)
        {
            return new AnimationCurve(new Keyframe(0f, value), new Keyframe(1f, value));
        }

        /// <summary>
        /// The sky hub's rider-on-dragon prefab: the root with its kinematic body, capsule, SkyPlayer, flight controller and
        /// collision handle;
        /// the dragon model (broadwing and titanwing, each with a seat and animator) under it, the rider, the camera mount,
        /// the cloud effects, the flight sounds and the wing trail and map prefabs.
        /// </summary>
        private static DragonFlightController SkyPlayerPrefab()
        {
            // The root stays inactive until the test enables it, so every reference below is set
            // before its components wake. Its body is kinematic, so physics forces do not move it.
            var root = new GameObject("SkyPlayer");
            root.SetActive(false);
            root.AddComponent<Rigidbody>().isKinematic = true;
            root.AddComponent<CapsuleCollider>();
            SkyPlayer sky = root.AddComponent<SkyPlayer>();
            DragonFlightController flight = root.AddComponent<DragonFlightController>();
            SkyPlayerCollisionHandle collisions = root.AddComponent<SkyPlayerCollisionHandle>();
            Set(collisions, "m_controller", flight);
            Set(collisions, "m_collider", root.GetComponent<CapsuleCollider>());

            GameObject dragon = Child(root, "Dragon");
            GameObject body = Child(dragon, "DragonBody");
            GameObject broadwing = Child(body, "Broadwing", typeof(Animator));
            GameObject titanwing = Child(body, "Titanwing", typeof(Animator));
            GameObject human = Child(root, "Human", typeof(Animator));
            Child(Child(human, "Rig"), "prop_l_jnt");
            GameObject mount = Child(root, "CameraMount");
            GameObject anchor = Child(Child(mount, "CameraPivot"), "CameraAnchor");
            // The wing trail and map are built under the boot prefab root as prefabs, not as parts
            // of the sky player.
            GameObject trail = Child(BootScene.PrefabRoot, "WingTrail", typeof(TrailRenderer));

            Set(sky, "m_dragonObject", dragon);
            Set(sky, "m_dragonBodyObject", body);
            Set(sky, "m_broadwing", broadwing);
            Set(sky, "m_titanwing", titanwing);
            Set(sky, "m_humanTransform", human.transform);
            Set(sky, "m_dragonSeatAnchor", Child(broadwing, "Seat").transform);
            Set(sky, "m_dragonSeatTitanwingAnchor", Child(titanwing, "Seat").transform);
            Set(sky, "m_dragonLookAtTransform", Child(dragon, "LookAt").transform);
            Set(sky, "m_dragonCameraAnchorTransform", anchor.transform);
            Set(sky, "m_mapPrefab", Child(BootScene.PrefabRoot, "SkyMap"));
            Set(sky, "m_lightCloudsVFX", Child(root, "LightClouds", typeof(ParticleSystem), typeof(VFXObject)).GetComponent<VFXObject>());
            Set(sky, "m_darkCloudsVFX", Child(root, "DarkClouds", typeof(ParticleSystem), typeof(VFXObject)).GetComponent<VFXObject>());
            GameObject flightSound = Child(root, "SndFlight");
            // The sound object is kept inactive while its event name and the three parameter names
            // are set, then reactivated.
            flightSound.SetActive(false);
            PostFabricMultiParamEvent flightEvent = flightSound.AddComponent<PostFabricMultiParamEvent>();
            Set(flightEvent, "m_event", "Dragon/Flight");
            Set(flightEvent, "m_parametersName", new[] { "Velocity", "Leaning", "Height" });
            flightSound.SetActive(true);
            Set(sky, "m_sndDragonFlightEvent", flightEvent);
            Set(sky, "m_sndDragonBoostEvent", Sound(root, "Dragon/Boost"));
            Set(sky, "m_sndDragonBrakeEvent", Sound(root, "Dragon/Brake"));
            Set(sky, "m_sndDragonDiveEvent", Sound(root, "Dragon/Dive"));
            Set(sky, "m_sndDragonTouchingSurfaceEvent", Sound(root, "Dragon/Touch"));

            Set(flight, "m_dragonBroadwingAnimator", broadwing.GetComponent<Animator>());
            Set(flight, "m_dragonTitanwingAnimator", titanwing.GetComponent<Animator>());
            Set(flight, "m_humanAnimator", human.GetComponent<Animator>());
            HumanGestureController gestures = Child(human, "Gestures").AddComponent<HumanGestureController>();
            Set(gestures, "m_humanAnimator", human.GetComponent<Animator>());
            Set(flight, "m_humanGestureController", gestures);
            Set(flight, "m_wingTrailPrefab", trail);
            Set(flight, "m_wingTrailLeft", Child(broadwing, "WingL").transform);
            Set(flight, "m_wingTrailRight", Child(broadwing, "WingR").transform);
            Set(flight, "m_wingTrailTitanwingLeft", Child(titanwing, "WingL").transform);
            Set(flight, "m_wingTrailTitanwingRight", Child(titanwing, "WingR").transform);
            Set(flight, "m_boostingAccelerationCurve", Flat(1f));
            Set(flight, "m_boostingToGlidingDeaccelerationCurve", Flat(1f));
            Set(flight, "m_brakingDeaccelerationCurve", Flat(1f));
            Set(flight, "m_returnToStopDeaccelerationCurve", Flat(1f));
            // This curve rises linearly from 0 to 1 rather than staying flat like the speed-change
            // curves above it.
            Set(flight, "m_animationBoostingCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));

            // The model's animation clips call back the controller (spawning and landing ends).
            SkyDragonAnimationEvents events = broadwing.AddComponent<SkyDragonAnimationEvents>();
            // The events component points back at both the SkyPlayer and its controller.
            Set(events, "m_skyPlayer", sky);
            Set(events, "m_skyPlayerController", flight);
            return flight;
        }

        [Fact]
        public void TheDragonSpawnsAtTheDockTurnsWithTheStickBoostsAndLandsOnTheIslandItHoldsTheLandButtonOver()
        {
            Rewired.Joystick pad = GameRig.InputWithPad().pad;
            DragonGame game = GameRig.NewGame();
            GameRig.Hud();
            Make<MenuManager>();
            CameraTests.CameraRig();
            DragonGlobalAccessor.PlayerProgress.SetLastObjectiveCompleted(Objective.HavenholmeCampsiteFirstReturn);
            // The game is put straight into the Flying state through its private field.
            Set(game, "m_gameState", GameState.Flying);

            // The sky hub scene: the Havenholme dock (a landing area holding the spawner) and the dock manager.
            var dock = new GameObject("HavenholmeDock");
            // The dock stays inactive while its landing scene is set and its spawner child is
            // placed at (0, 300, 0).
            dock.SetActive(false);
            DragonLandingArea dockArea = dock.AddComponent<DragonLandingArea>();
            Set(dockArea, "m_sceneToLoad", SceneLoader.Scene.Havenholm_Exploration);
            GameObject spawnerObject = Child(dock, "Spawner", typeof(DragonFlightPlayerSpawner));
            spawnerObject.transform.position = new Vector3(0f, 300f, 0f);
            dock.SetActive(true);
            DragonAerialDockManager docks = Make<DragonAerialDockManager>("DockManager", false);
            Set(docks, "m_spawners", new[] { spawnerObject.GetComponent<DragonFlightPlayerSpawner>() });
            Set(docks, "m_starterSpawner", spawnerObject.GetComponent<DragonFlightPlayerSpawner>());
            // The dock manager is activated only after its spawner list and starter spawner are
            // set.
            docks.gameObject.SetActive(true);

            // The sky player is activated only after the dock manager exists. The test then
            // expects the players to be created, the dragon at the starter spawner's (0, 300, 0),
            // and the state to be Spawning.
            DragonFlightController flight = SkyPlayerPrefab();
            flight.gameObject.SetActive(true);
            Transform player = flight.transform;

            // The scene loader waits for the players once the scene is active: the dock manager spawns the dragon.
            Assert.True(game.ArePlayersCreated(), GameRig.Errors);
            Assert.Equal(new Vector3(0f, 300f, 0f), player.position);
            Assert.Equal(DragonFlightController.States.Spawning, (DragonFlightController.States)flight.currentState);
            // The spawn clip plays, then its end event hands the controls over; the dragon hovers until boosted.
            Run(30);
            // EndSpawning is called directly, as the clip's end event would call it, and must
            // switch the state to Flying.
            flight.GetComponentInChildren<SkyDragonAnimationEvents>().EndSpawning();
            Assert.Equal(DragonFlightController.States.Flying, (DragonFlightController.States)flight.currentState);
            Run(30);
            // After 30 more frames with no input the position is unchanged, so the dragon hovers.
            Assert.Equal(new Vector3(0f, 300f, 0f), player.position);

            // Boost: the dragon speeds off along its heading towards its top speed; let go, it glides at its cruising speed.
            pad.Press(RewiredConsts.Action.Boost);
            // Boost is held for 180 frames to reach top speed before the distance over the next 10
            // frames is measured. The test expects 21 to 23.4 units per 10 frames when boosted and
            // 14.9 to 15.1 when gliding.
            Run(180);
            float z = player.position.z;
            Run(10);
            float boosted = player.position.z - z;
            // The Fabric event log must show the boost sound being played.
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "Dragon/Boost" && e.Action == Fabric.EventAction.PlaySound);
            pad.Release(RewiredConsts.Action.Boost);
            Run(300);
            z = player.position.z;
            Run(10);
            float gliding = player.position.z - z;
            Assert.InRange(boosted, 21f, 23.4f);
            Assert.InRange(gliding, 14.9f, 15.1f);

            // A sky enemy in its path brakes the dragon to a hover; the enemy goes back to its pool (or is destroyed) while
            // the dragon is inside it, with no exit event, and the dragon boosts off again.
            foreach (bool pooled in new[] { true, false })
            {
                // The enemy is 40 units ahead on the Enemy layer with a 10-unit trigger box.
                // RunUntil allows the dragon up to 60 frames to fall below a front speed of 1.
                var enemy = new GameObject("SkyEnemy");
                enemy.layer = LayerMask.NameToLayer("Enemy");
                enemy.transform.position = player.position + player.forward * 40f;
                BoxCollider hitBox = enemy.AddComponent<BoxCollider>();
                hitBox.isTrigger = true;
                hitBox.size = new Vector3(10f, 10f, 10f);
                Assert.True(RunUntil(() => Get<float>(flight, "m_frontSpeed") < 1f, 60), GameRig.Errors);
                // The first pass deactivates the enemy and the second destroys it, covering both
                // ways it can vanish.
                if (pooled)
                {
                    enemy.SetActive(false);
                }
                else
                {
                    Object.Destroy(enemy);
                }
                pad.Press(RewiredConsts.Action.Boost);
                Run(60);
                z = player.position.z;
                Run(10);
                // The range runs from just under the gliding distance up to the boosted one, so
                // the check only needs the dragon to be moving at speed again after 60 frames.
                Assert.InRange(player.position.z - z, 14f, 23.4f);
                pad.Release(RewiredConsts.Action.Boost);
                // The 300 released frames let the dragon settle back to gliding before the next
                // pass or the turn.
                Run(300);
            }

            // Stick right: the dragon banks round to the right.
            pad.SetAxis(RewiredConsts.Action.MoveHorizontal, 1f);
            Run(60);
            pad.SetAxis(RewiredConsts.Action.MoveHorizontal, 0f);
            // After 60 frames of full right stick the heading must lie between 20 and 90 degrees,
            // and x must have grown past 1.
            Assert.InRange(player.eulerAngles.y, 20f, 90f);
            Assert.True(player.position.x > 1f);

            // The Havenholme island ahead: holding the safe-area land button over it brakes the dragon and lands it,
            // and the game loads the island's exploration scene.
            var island = new GameObject("HavenholmeIsland");
            island.SetActive(false);
            // The island goes on the Player Trigger layer, 160 units ahead, with a 300 by 100 by
            // 300 trigger box so the dragon's path runs into it. Only a safe area is set.
            island.layer = LayerMask.NameToLayer("Player Trigger");
            island.transform.position = player.position + player.forward * 160f;
            BoxCollider trigger = island.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(300f, 100f, 300f);
            DragonLandingManager landing = island.AddComponent<DragonLandingManager>();
            Set(landing, "m_safeLandingArea", Area(island, SceneLoader.Scene.Havenholm_Exploration, Objective.HavenholmeCampsiteFirstReturn));
            island.SetActive(true);
            // The 30 frames let the dragon enter the trigger before the land button is pressed.
            Run(30);
            pad.Press(RewiredConsts.Action.LandDragonSafeArea);
            Assert.True(RunUntil(() => (DragonFlightController.States)flight.currentState == DragonFlightController.States.Landing, 180), GameRig.Errors);
            pad.Release(RewiredConsts.Action.LandDragonSafeArea);
            Vector3 landed = player.position;
            // Over 10 frames after entering Landing, the position must not change.
            Run(10);
            Assert.Equal(landed, player.position);
            // EndLanding ends the landing as the clip's event would. The game must then be
            // loading, with Exploration as the next state and FromSkyhub as the spawn point.
            flight.GetComponentInChildren<SkyDragonAnimationEvents>().EndLanding();
            Assert.Equal(GameState.Loading, game.GameState);
            Assert.Equal(GameState.Exploration, game.GameStateNextScene);
            Assert.Equal(SceneLoader.SpawnPoint.FromSkyhub, game.SpawnPoint);
        }
    }
}
