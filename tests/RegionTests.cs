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
            SceneManager.LoadScene(SceneLoader.GetSceneNameFromScene(SceneLoader.Scene.Havenholm_Exploration));
            Run(1);
            DragonGame game = GameRig.NewGame();
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;

            GameObject managerObject = new GameObject("RegionManager");
            managerObject.SetActive(false);
            Set(managerObject.AddComponent<RegionLinker>(), "m_regionLinks", new List<RegionLink>());
            GameObject campObject = new GameObject("Camp");
            campObject.transform.SetParent(managerObject.transform, false);
            Region camp = campObject.AddComponent<Region>();
            managerObject.AddComponent<RegionManager>();
            managerObject.SetActive(true);
            MapRegionStorage campStorage = new MapRegionStorage { regionName = "Camp", scene = SceneLoader.Scene.Havenholm_Exploration };
            Assert.False(progress.CheckRegionVisited(campStorage));

            // The region linker makes the region of a link or checkpoint the active one.
            RegionManager.SetActiveRegion(camp, true);
            Assert.True(progress.CheckRegionVisited(campStorage), GameRig.Errors);
            Assert.True(progress.CheckIfAnyRegionVisited(SceneLoader.Scene.Havenholm_Exploration));
        }
    }
}
