/*
 * Tests for the map. The first test builds three linked checkpoints and checks that unlocking
 * follows the regions visited, matched by name and scene, and that next and previous skip locked
 * checkpoints. The second test loads the Havenholm scene, builds a HUD page and a checkpoint map
 * with one tile per region, and makes Camp the active region. It then checks that the map button
 * opens the map with Camp lit and Cave dimmed. The third test walks a hero into an objective
 * volume, checks the save, the delayed single showing of the HUD banner, and the map's objective
 * text.
 */
using System.IO;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using EventTrigger = Sellaren.EventTrigger;

namespace Dragon.Tests
{
    public class MapTests : EngineTest
    {
        private static MapCheckpointUI Checkpoint(string region, GameObject iconPrefab)
        {
            var go = new GameObject("Checkpoint_" + region);
            // The object stays inactive while the fields are set. Each checkpoint's region is its
            // name in the Havenholm exploration scene.
            go.SetActive(false);
            MapCheckpointUI checkpoint = go.AddComponent<MapCheckpointUI>();
            Set(checkpoint, "m_checkpointID", region);
            Set(checkpoint, "m_checkpointIconPrefab", iconPrefab);
            Set(checkpoint, "m_regionStorage", new MapRegionStorage { regionName = region, scene = SceneLoader.Scene.Havenholm_Exploration });
            go.SetActive(true);
            return checkpoint;
        }

        [Fact]
        public void CheckpointsUnlockFromVisitedRegionsAndFastTravelStepsOverLockedOnes()
        {
            DragonGame game = GameRig.NewGame();
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;

            var iconPrefab = new GameObject("CheckpointIcon");
            MapCheckpointUI camp = Checkpoint("Camp", iconPrefab);
            MapCheckpointUI bridge = Checkpoint("Bridge", iconPrefab);
            MapCheckpointUI gate = Checkpoint("Gate", iconPrefab);
            // The checkpoints are chained in the order camp, bridge, gate.
            Set(camp, "m_next", bridge);
            Set(bridge, "m_prev", camp);
            Set(bridge, "m_next", gate);
            Set(gate, "m_prev", bridge);

            progress.SetRegionVisited(new MapRegionStorage { regionName = "Camp", scene = SceneLoader.Scene.Havenholm_Exploration });
            progress.SetRegionVisited(new MapRegionStorage { regionName = "Gate", scene = SceneLoader.Scene.Havenholm_Exploration });
            // The same region name in another scene is another region.
            progress.SetRegionVisited(new MapRegionStorage { regionName = "Bridge", scene = SceneLoader.Scene.ValkasMountain_Exploration });

            Assert.True(camp.CheckToUnlock());
            // Bridge stays locked because it was visited only in the other scene. Next from camp
            // therefore skips it to gate, and previous from gate skips it to camp.
            Assert.False(bridge.CheckToUnlock());
            Assert.True(gate.CheckToUnlock());
            Assert.Same(gate, camp.GetNext());
            Assert.Same(camp, gate.GetPrev());

            // Clearing the visits locks Camp again.
            progress.ResetRegionsVisited();
            Assert.False(camp.CheckToUnlock());
        }

        /// <summary>
        /// The map button in exploration opens the scene's checkpoint map over the HUD: the region the hero has entered
        /// is lit, the one never entered is dimmed.
        /// </summary>
        [Fact]
        public void TheMapButtonOpensTheMapWithTheRegionsNotVisitedDimmed()
        {
            // The scene loads first, and one frame lets the load finish before the game is built.
            SceneManager.LoadScene(SceneLoader.GetSceneNameFromScene(SceneLoader.Scene.Havenholm_Exploration));
            Run(1);
            var (game, pad) = Heroes.Game();
            game.playerProgress.SetLastObjectiveCompleted(PlayerProgress.ObjectiveCompleted.Tutorial);
            GameRig.DialogueExecutor();
            MenuManager menus = MenuInputTests.Menus<HUDManager>(hud =>
            {
                // The HUD page gets the fields it reads when it is pushed. The airstrike icon
                // starts hidden.
                Set(hud, "canvasGroup", hud.gameObject.AddComponent<CanvasGroup>());
                Set(hud, "m_weaponAnimator", hud.gameObject.AddComponent<Animator>());
                Set(hud, "m_playerInventory", ScriptableObject.CreateInstance<PlayerInventoryAsset>());
                GameObject airstrikeIcon = Child(hud.gameObject, "AirstrikeIcon", typeof(AirstrikeHUDIcon));
                airstrikeIcon.SetActive(false);
                Set(hud, "m_airstrikeHUDIcon", airstrikeIcon.GetComponent<AirstrikeHUDIcon>());
                foreach (string field in new[] { "m_dragonstrikeIcon", "m_elementDisplayObject", "m_weaponDisplayObject" })
                {
                    Set(hud, field, Child(hud.gameObject, field));
                }
            });

            // The scene's map: a scroll view holding a tile for each region.
            var mapObject = new GameObject("CheckpointMap");
            mapObject.SetActive(false);
            // The map sits under the menu manager's object, like the HUD page.
            mapObject.transform.SetParent(menus.transform, false);
            CheckpointMapManager map = mapObject.AddComponent<CheckpointMapManager>();
            ScrollRect scroll = Child(mapObject, "Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.content = Child(scroll.gameObject, "Content", typeof(RectTransform)).GetComponent<RectTransform>();
            Set(map, "m_scrollRect", scroll);
            Set(map, "m_backgroundAnimator", Child(mapObject, "Background", typeof(Animator)).GetComponent<Animator>());
            // The map gets no checkpoints, only the two region tiles.
            Set(map, "m_mapCheckpoints", new MapCheckpointUI[0]);
            var tiles = new MapRegionUI[2];
            string[] regions = { "Camp", "Cave" };
            for (int i = 0; i < regions.Length; i++)
            {
                // Each tile has a CanvasGroup, whose alpha shows whether the region is lit or
                // dimmed.
                tiles[i] = Child(scroll.content.gameObject, regions[i], typeof(CanvasGroup)).AddComponent<MapRegionUI>();
                Set(tiles[i], "m_regionStorage", new MapRegionStorage { regionName = regions[i], scene = SceneLoader.Scene.Havenholm_Exploration });
            }
            Set(map, "m_uiRegions", tiles);
            Heroes.Spawn(game, Vector3.zero, new Vector3(3f, 0f, 0f), mapObject);

            // The scene's regions, collected as the region manager collects them; the region linker makes the camp
            // the active one as the hero passes its link.
            Region camp = null;
            foreach (string region in regions)
            {
                Region added = Child(RegionManager.Instance.gameObject, region, typeof(Region)).GetComponent<Region>();
                added.InitializeRegion();
                // Keeps the first region added, which is Camp.
                camp = camp ?? added;
            }
            RegionManager.SetActiveRegion(camp);
            Run(2);

            pad.Press(RewiredConsts.Action.MapMenu);
            Run(2);
            Assert.Same(map, menus.CurrentMenu);
            Assert.Equal(1f, tiles[0].GetComponent<CanvasGroup>().alpha);
            // Camp has been entered, so its alpha is 1. Cave never was, so its alpha is 0.35.
            Assert.Equal(0.35f, tiles[1].GetComponent<CanvasGroup>().alpha);
            // No errors were logged along the way.
            Assert.Equal("", GameRig.Errors);
        }

        /// <summary>
        /// The hero walks into an objective's trigger volume: the objective is saved as completed, and once the HUD
        /// is back (as after the dialogue) the objectives banner names the next objective after its delay, with the
        /// map hint, then hides; the same objective is not announced twice. The map's objective panel names it too.
        /// </summary>
        [Fact]
        public void CompletingAnObjectiveSavesItAndTheHudBannerAndTheMapNameTheNextObjective()
        {
            Make<Sellaren.EventManager>();
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);
            // Slot 0 is the one the completed objective is written to, in storageslot0.dat.
            game.SetCurrentSaveSlot(0);
            Set(game, "m_gameState", GameState.Exploration);
            Make<DragonGameUIManager>("[GameUI]");

            // The dialogue executor (the banner waits for dialogues) with its two dialogue boxes.
            GameRig.DialogueExecutor();

            MenuInputTests.Menus<HUDManager>(hud =>
            {
                foreach (string field in new[] { "m_dragonstrikeIcon", "m_elementDisplayObject", "m_weaponDisplayObject" })
                {
                    Set(hud, field, Child(hud.gameObject, field));
                }
            });

            // The objectives banner the banner manager holds, and the map's objective panel.
            var bannerObject = new GameObject("ObjectivesBanner");
            bannerObject.SetActive(false);
            ObjectiveManager objectives = bannerObject.AddComponent<ObjectiveManager>();
            Animator animator = bannerObject.AddComponent<Animator>();
            Set(objectives, "m_ObjectivesBannerAnimator", animator);
            TextMeshProUGUI bannerText = Child(bannerObject, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            Set(objectives, "m_ObjectivesBannerText", bannerText);
            GameObject mapHint = Child(bannerObject, "MapHint");
            mapHint.SetActive(false);
            Set(objectives, "m_mapHint", mapHint);
            // Sets the banner's display time to 3.
            Set(objectives, "TimeToDisplayObjectivesBanner", 3f);
            bannerObject.SetActive(true);
            var mapPanel = new GameObject("MapObjective");
            mapPanel.SetActive(false);
            MapObjectiveManager mapObjective = mapPanel.AddComponent<MapObjectiveManager>();
            TextMeshProUGUI mapText = mapPanel.AddComponent<TextMeshProUGUI>();
            Set(mapObjective, "m_ObjectivesBannerText", mapText);
            mapPanel.SetActive(true);

            // The tutorial's end: a trigger volume handing the hero to the objective event.
            var volumeObject = new GameObject("TutorialComplete");
            volumeObject.SetActive(false);
            DungeonCompleteEvent complete = volumeObject.AddComponent<DungeonCompleteEvent>();
            Set(complete, "m_DungeonCompleted", PlayerProgress.ObjectiveCompleted.Tutorial);
            // A 4x4x4 trigger volume that hands what enters it to the completion event.
            Volume(volumeObject, new Vector3(4f, 4f, 4f), complete);
            volumeObject.SetActive(true);
            // The hero starts at x = 20, outside the volume.
            GameObject hero = Walker(new Vector3(20f, 0f, 0f));
            // Meanwhile the banner's first showing times out, as it does once the HUD is up.
            Run(200);
            // Moving the hero to the origin puts it inside the volume.
            hero.transform.position = Vector3.zero;
            Run(5);

            Assert.Equal(PlayerProgress.ObjectiveCompleted.Tutorial, DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted());
            // The saved JSON holds the objective as the value 1.
            Assert.Contains("\"m_lastObjectiveCompleted\": 1,", File.ReadAllText(Path.Combine(DataPath, "storageslot0.dat")));

            DragonGlobalAccessor.DragonGameUIManager.ShowObjectives();
            Run(90);
            // After 90 frames the banner is not up yet, and after 130 it is, so the banner waits
            // for its delay.
            Assert.False(animator.GetBool("ShowBanner"));
            Run(40);
            Assert.True(animator.GetBool("ShowBanner"), GameRig.Errors);
            Assert.Equal("Find the way into the dungeon", bannerText.text);
            Assert.True(mapHint.activeSelf);
            Run(200);
            // After 200 more frames the banner has hidden again.
            Assert.False(animator.GetBool("ShowBanner"));

            DragonGlobalAccessor.DragonGameUIManager.ShowObjectives();
            Run(200);
            // Asking again shows nothing, because this objective was already announced.
            Assert.False(animator.GetBool("ShowBanner"));

            mapObjective.SetValues();
            // SetValues fills the map panel with the same next objective.
            Assert.Equal("Find the way into the dungeon", mapText.text);
        }
    }
}
