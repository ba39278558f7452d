/*
 * Checks how regions, region links and a scene's main spawn point place the heroes and record
 * progress, using regions built by hand under one RegionManager object. Each test builds that
 * object inactive, adds its regions, anchors and linker, fills private fields through Set, then
 * activates it so everything wakes with the wiring in place. The first test loads a real region
 * scene and checks the visited record. The other two spawn the heroes through ArePlayersCreated
 * and check where they land and which region is active.
 */
using System.Collections.Generic;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dragon.Tests
{
    public class RegionTests : EngineTest
    {
        [Fact]
        public void EnteringARegionRecordsItVisitedInItsScene()
        {
            // The scene is loaded by the name SceneLoader gives for Havenholm_Exploration, and one
            // frame lets Unity finish the load before the new game starts.
            SceneManager.LoadScene(SceneLoader.GetSceneNameFromScene(SceneLoader.Scene.Havenholm_Exploration));
            Run(1);
            DragonGame game = GameRig.NewGame();
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;

            // The manager object stays inactive until the linker with its empty link list and the
            // Camp child region are all present.
            GameObject managerObject = new GameObject("RegionManager");
            managerObject.SetActive(false);
            Set(managerObject.AddComponent<RegionLinker>(), "m_regionLinks", new List<RegionLink>());
            GameObject campObject = new GameObject("Camp");
            campObject.transform.SetParent(managerObject.transform, false);
            Region camp = campObject.AddComponent<Region>();
            managerObject.AddComponent<RegionManager>();
            managerObject.SetActive(true);
            // The visited record is keyed by region name and scene; "Camp" matches the name of the
            // Region's GameObject.
            MapRegionStorage campStorage = new MapRegionStorage { regionName = "Camp", scene = SceneLoader.Scene.Havenholm_Exploration };
            Assert.False(progress.CheckRegionVisited(campStorage));

            // The region linker makes the region of a link or checkpoint the active one.
            RegionManager.SetActiveRegion(camp, true);
            Assert.True(progress.CheckRegionVisited(campStorage), GameRig.Errors);
            Assert.True(progress.CheckIfAnyRegionVisited(SceneLoader.Scene.Havenholm_Exploration));
        }

        /// <summary>
        /// A scene entered through its main anchor, with no default link anchor and no saved link, spawns the heroes
        /// at the anchor; a link's transition without auto traversal then walks the leader to the far anchor's spawn
        /// and makes that anchor the game's current region link.
        /// </summary>
        [Fact]
        public void TheHeroesSpawnAtTheSceneAnchorAndALinkTransitionTakesThemToTheNextRegion()
        {
            var (game, _) = Heroes.Game();
            CameraTests.CameraRig();
            Make<Sellaren.EventManager>();
            // A 100 by 100 collider with no height serves as the floor the heroes stand on.
            new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(100f, 0f, 100f);
            GameObject managerObject = new GameObject("RegionManager");
            managerObject.SetActive(false);
            // Camp and Cove are sibling regions under the manager. The link sits beside them and
            // stays inactive until both anchors refer to it.
            Region camp = Child(managerObject, "Camp", typeof(Region)).GetComponent<Region>();
            Region cove = Child(managerObject, "Cove", typeof(Region)).GetComponent<Region>();
            GameObject linkObject = Child(managerObject, "Link");
            linkObject.SetActive(false);
            RegionLink link = linkObject.AddComponent<RegionLink>();
            var anchors = new List<TriggerRegionLinkEvent>();
            // Camp's anchor is at x = 2 and Cove's at x = 8. Each leader spawn is at z = 0 and
            // each follower spawn at z = 2, so Camp gives (2, 0, 0) and (2, 0, 2).
            foreach (var (region, x) in new[] { (camp, 2f), (cove, 8f) })
            {
                GameObject anchorObject = Child(region.gameObject, region.name + "Anchor");
                anchorObject.SetActive(false);
                TriggerRegionLinkEvent anchor = anchorObject.AddComponent<TriggerRegionLinkEvent>();
                foreach (var (field, z) in new[] { ("m_leaderSpawn", 0f), ("m_followerSpawn", 2f) })
                {
                    GameObject spot = Child(anchorObject, field);
                    spot.transform.position = new Vector3(x, 0f, z);
                    Set(anchor, field, spot.transform);
                }
                Set(anchor, "m_regionLink", link);
                anchors.Add(anchor);
            }
            // Anchor A is the camp side and anchor B the cove side; the transition below sits on
            // the camp anchor.
            Set(link, "m_anchorA", anchors[0]);
            Set(link, "m_anchorB", anchors[1]);
            Set(managerObject.AddComponent<RegionLinker>(), "m_regionLinks", new List<RegionLink> { link });
            SceneSpawnPoint main = Child(camp.gameObject, "Main", typeof(SceneSpawnPoint)).GetComponent<SceneSpawnPoint>();
            Set(main, "m_region", camp);
            // The main spawn point reuses the camp anchor's spawn transforms, so entering through
            // Main puts the heroes at the camp anchor's positions.
            main.LeaderSpawn = anchors[0].LeaderSpawn;
            main.FollowerSpawn = anchors[0].FollowerSpawn;
            RegionManager manager = managerObject.AddComponent<RegionManager>();
            // An empty default-anchor array and a single main anchor leave Main as the only spawn
            // the manager is given.
            Set(manager, "m_defaultAnchor", new TriggerRegionLinkEvent[0]);
            Set(manager, "m_mainAnchor", new[] { main });
            TriggerRegionTransitionEvent transition = anchors[0].gameObject.AddComponent<TriggerRegionTransitionEvent>();
            // Without auto traversal, the leader is expected to walk after the trigger; the test
            // gives him 600 frames to get within 0.5 of (8, 0, 0).
            Set(transition, "m_autoTraversal", false);
            // The anchors and the link are activated first, but as descendants of the inactive
            // manager object they all wake only when it is activated last.
            foreach (TriggerRegionLinkEvent anchor in anchors) { anchor.gameObject.SetActive(true); }
            linkObject.SetActive(true);
            managerObject.SetActive(true);

            // The destination spawn point is written straight into the game, as though the scene
            // had been entered through its main spawn.
            Set(game, "m_destinationSpawnPoint", SceneLoader.SpawnPoint.Main);
            Assert.True(game.ArePlayersCreated(), GameRig.Errors);
            Player leader = game.GetCurrentExplorationPlayer();
            Assert.Equal(new Vector3(2f, 0f, 0f), leader.transform.position);
            Assert.Equal(new Vector3(2f, 0f, 2f), game.GetNonCurrentExplorationPlayer().transform.position);
            Assert.Same(camp, manager.ActiveRegion);

            transition.Trigger();
            Assert.True(RunUntil(() => Vector3.Distance(leader.transform.position, new Vector3(8f, 0f, 0f)) < 0.5f, 600), GameRig.Errors);
            // After the walk, the game's current region link event is the far anchor, Cove's, not
            // the camp anchor the transition sat on.
            Assert.Same(anchors[1], Get<TriggerRegionLinkEvent>(game, "m_currentRegionLinkEvent"));
        }

        /// <summary>
        /// A region scene entered before any progress is loaded still spawns the heroes at its main anchor and makes
        /// the anchor's region the active one.
        /// </summary>
        [Fact]
        public void TheHeroesSpawnInARegionSceneBeforeAnyProgressIsLoaded()
        {
            var (game, _) = Heroes.Game();
            // Progress is cleared on the game object so the spawn runs with none loaded.
            game.playerProgress = null;
            new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(100f, 0f, 100f);
            GameObject managerObject = new GameObject("RegionManager");
            managerObject.SetActive(false);
            Region camp = Child(managerObject, "Camp", typeof(Region)).GetComponent<Region>();
            Set(managerObject.AddComponent<RegionLinker>(), "m_regionLinks", new List<RegionLink>());
            SceneSpawnPoint main = Child(camp.gameObject, "Main", typeof(SceneSpawnPoint)).GetComponent<SceneSpawnPoint>();
            Set(main, "m_region", camp);
            // Only the follower spawn is given a position, (0, 0, 2), which the follower is then
            // expected to stand on.
            main.LeaderSpawn = Child(main.gameObject, "Leader").transform;
            main.FollowerSpawn = Child(main.gameObject, "Follower").transform;
            main.FollowerSpawn.position = new Vector3(0f, 0f, 2f);
            RegionManager manager = managerObject.AddComponent<RegionManager>();
            Set(manager, "m_defaultAnchor", new TriggerRegionLinkEvent[0]);
            Set(manager, "m_mainAnchor", new[] { main });
            managerObject.SetActive(true);

            Set(game, "m_destinationSpawnPoint", SceneLoader.SpawnPoint.Main);
            Assert.True(game.ArePlayersCreated(), GameRig.Errors);
            Assert.Equal(new Vector3(0f, 0f, 2f), game.GetNonCurrentExplorationPlayer().transform.position);
            Assert.Same(camp, manager.ActiveRegion);
        }
    }
}
