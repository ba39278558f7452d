/*
 * Tests the checkpoint autosave. A hero walks into a checkpoint's trigger volume, the checkpoint
 * event lights its torch and saves into the current slot, and the slot file is written to
 * DataPath. After the engine loop is reset, a new game reads that slot back with its scene and
 * checkpoint id.
 */
using System.IO;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using EventTrigger = Sellaren.EventTrigger;

namespace Dragon.Tests
{
    public class SaveTests : EngineTest
    {
        [Fact]
        public void ACheckpointReachedAutosavesTheSlotAndANewSessionLoadsIt()
        {
            SceneManager.RegisterBuildScenes("HH_ExplorationZone");
            Make<Sellaren.EventManager>();
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);
            game.SetCurrentSaveSlot(1);
            // Slot 1 starts as a new game, so the later asserts show the checkpoint caused the
            // save.
            Assert.True(DragonGlobalAccessor.PlayerProgress.newGame);

            // A checkpoint torch in the scene: the trigger volume hands the hero to the checkpoint event.
            GameObject checkpointObject = new GameObject("Checkpoint_Bridge");
            checkpointObject.SetActive(false);
            GameObject fire = new GameObject("VFX_G_D_TorchFire");
            fire.transform.SetParent(checkpointObject.transform, false);
            fire.SetActive(false);
            TriggerCheckPointEvent checkpoint = checkpointObject.AddComponent<TriggerCheckPointEvent>();
            Volume(checkpointObject, new Vector3(4f, 4f, 4f), checkpoint);
            checkpointObject.SetActive(true);

            // The hero starts 20 units away, outside the 4-unit volume. It is moved inside only
            // after the scene has settled, so the volume sees it enter.
            GameObject hero = Walker(new Vector3(20f, 0f, 0f));
            Run(3);
            hero.transform.position = Vector3.zero;
            Run(10);

            Assert.True(fire.activeSelf);
            PlayerProgressInfo info = game.playerProgressManager.GetSlotInfo(1);
            Assert.False(info.isNew);
            Assert.Equal(SceneLoader.Scene.Havenholm_Exploration, info.currentScene);
            // Only the current slot is written, so slot 0 stays new.
            Assert.True(game.playerProgressManager.GetSlotInfo(0).isNew);

            // The next launch reads the slot back from storage.
            Assert.Contains("Checkpoint_Bridge", File.ReadAllText(Path.Combine(DataPath, "storageslot1.dat")));
            EngineLoop.Reset();

            DragonGame next = GameRig.Game();
            GameRig.LoadProgress(next);
            PlayerProgressInfo reloaded = next.playerProgressManager.GetSlotInfo(1);
            Assert.False(reloaded.isNew);
            Assert.Equal(SceneLoader.Scene.Havenholm_Exploration, reloaded.currentScene);
            next.SetCurrentSaveSlot(1);
            Assert.Equal("Checkpoint_Bridge", DragonGlobalAccessor.PlayerProgress.GetLastCheckpointID());
        }
    }
}
