using Sellaren.Dragon;
using UnityEngine;
using Xunit;
using Objective = Sellaren.Dragon.PlayerProgress.ObjectiveCompleted;

namespace Dragon.Tests
{
    public class FlightTests : EngineTest
    {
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
            GameRig.Input();
            DragonGame game = GameRig.Game();
            game.InitStorage();
            game.SetCurrentSaveSlot(0);
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;
            progress.SetLastObjectiveCompleted(Objective.HavenholmeCampsiteFirstReturn);

            // The Valkas Mountain island of the sky hub.
            var island = new GameObject("ValkasMountainIsland");
            island.SetActive(false);
            DragonLandingManager landing = island.AddComponent<DragonLandingManager>();
            Set(landing, "m_safeLandingArea", Area(island, SceneLoader.Scene.ValkasMountain_Exploration, Objective.HavenholmeCampsiteFirstReturn));
            Set(landing, "m_dungeonLandingArea", Area(island, SceneLoader.Scene.ValkasMountain_Dungeon, Objective.ValkasMountainExploration));
            Set(landing, "m_bossLandingArea", Area(island, SceneLoader.Scene.ValkasMountain_Boss, Objective.ValkasMountainExploration));
            Set(landing, "m_startObjectiveToShowBoss", Objective.ValkasMountainDungeon);
            Set(landing, "m_endObjectiveToShowBoss", Objective.ValkasMountainDungeonAndBoss);
            island.SetActive(true);

            Assert.True(landing.IsSafeAreaAvailable());
            Assert.False(landing.IsDungeonBossAvailable());
            Assert.Equal(SceneLoader.Scene.ValkasMountain_Dungeon, landing.GetDungeonOrBossScene());

            // Areas recheck progress each time the island is shown.
            progress.SetLastObjectiveCompleted(Objective.ValkasMountainDungeon);
            island.SetActive(false);
            island.SetActive(true);
            Assert.True(landing.IsDungeonBossAvailable());
            Assert.Equal(SceneLoader.Scene.ValkasMountain_Boss, landing.GetDungeonOrBossScene());

            progress.SetLastObjectiveCompleted(Objective.ValkasMountainDungeonAndBoss);
            Assert.Equal(SceneLoader.Scene.ValkasMountain_Dungeon, landing.GetDungeonOrBossScene());

            // Late in the story only the Havenholme campground takes the dragon.
            progress.SetLastObjectiveCompleted(Objective.BloodBriarDungeonAndBosses);
            Assert.False(landing.IsSafeAreaAvailable());
            Assert.False(landing.IsDungeonBossAvailable());
            Set(landing, "m_isHavenholme", true);
            Assert.True(landing.IsSafeAreaAvailable());
        }
    }
}
