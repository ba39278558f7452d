using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class MapTests : EngineTest
    {
        private static MapCheckpointUI Checkpoint(string region, GameObject iconPrefab)
        {
            var go = new GameObject("Checkpoint_" + region);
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
            GameRig.Input();
            DragonGame game = GameRig.Game();
            game.InitStorage();
            game.SetCurrentSaveSlot(0);
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;

            var iconPrefab = new GameObject("CheckpointIcon");
            MapCheckpointUI camp = Checkpoint("Camp", iconPrefab);
            MapCheckpointUI bridge = Checkpoint("Bridge", iconPrefab);
            MapCheckpointUI gate = Checkpoint("Gate", iconPrefab);
            Set(camp, "m_next", bridge);
            Set(bridge, "m_prev", camp);
            Set(bridge, "m_next", gate);
            Set(gate, "m_prev", bridge);

            progress.SetRegionVisited(new MapRegionStorage { regionName = "Camp", scene = SceneLoader.Scene.Havenholm_Exploration });
            progress.SetRegionVisited(new MapRegionStorage { regionName = "Gate", scene = SceneLoader.Scene.Havenholm_Exploration });
            // The same region name in another scene is another region.
            progress.SetRegionVisited(new MapRegionStorage { regionName = "Bridge", scene = SceneLoader.Scene.ValkasMountain_Exploration });

            Assert.True(camp.CheckToUnlock());
            Assert.False(bridge.CheckToUnlock());
            Assert.True(gate.CheckToUnlock());
            Assert.Same(gate, camp.GetNext());
            Assert.Same(camp, gate.GetPrev());

            progress.ResetRegionsVisited();
            Assert.False(camp.CheckToUnlock());
        }
    }
}
