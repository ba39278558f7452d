using System.Collections.Generic;
using System.IO;
using Rewired;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using EventTrigger = Sellaren.EventTrigger;

namespace Dragon.Tests
{
    /// <summary>
    /// The core objects of the boot prefab that the save, menu and platform jobs stand on, built as the prefab holds
    /// them: Rewired's input manager with the game's input manager beside it, and the game object.
    /// </summary>
    internal static class Rig
    {
        private static readonly List<string> errors = new List<string>();

        /// <summary>The errors and exceptions logged since the game was built, for failure messages.</summary>
        public static string Errors { get { return string.Join("\n", errors); } }

        public static DragonInputManager Input(RumbleLibrary rumble = null, params ControllerButtonsDatabase[] buttons)
        {
            ReInput.mapping.AddActions(typeof(RewiredConsts.Action));
            ReInput.mapping.AddMapCategories(typeof(RewiredConsts.Category));

            GameObject noController = new GameObject("NoControllerConnected");
            noController.SetActive(false);
            new GameObject("Label").transform.SetParent(noController.transform, false);
            noController.transform.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();

            GameObject go = new GameObject("[InputManager]");
            go.SetActive(false);
            Rewired.InputManager rewired = go.AddComponent<Rewired.InputManager>();
            DragonInputManager input = go.AddComponent<DragonInputManager>();
            Set(input, "m_inputManager", rewired);
            Set(input, "m_rumbleLibrary", rumble ?? Library());
            Set(input, "buttonsDB", buttons);
            Set(input, "m_noControllerConnectedPrefab", noController);
            go.SetActive(true);
            return input;
        }

        public static RumbleLibrary Library(params RumbleProfile[] profiles)
        {
            RumbleLibrary library = ScriptableObject.CreateInstance<RumbleLibrary>();
            Set(library, "m_profiles", new List<RumbleProfile>(profiles));
            return library;
        }

        /// <summary>The game object of the boot prefab, woken and run until the platform is up.</summary>
        public static DragonGame Game()
        {
            // Each run of the game reads its data folder once, as a fresh process does.
            typeof(StandaloneStorage).GetField("dataFolderPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, Application.persistentDataPath);
            errors.Clear();
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(message + "\n" + stack); };
            if (!Singleton<TimerExecutor>.HasInstance)
            {
                new GameObject("[TimerExecutor]").AddComponent<TimerExecutor>();
            }
            GameObject go = new GameObject("[DragonGame]");
            go.SetActive(false);
            DragonGame game = go.AddComponent<DragonGame>();
            Set(game, "m_attackSlowdownCurve", new AnimationCurve(new Keyframe(0f, 0.2f), new Keyframe(0.35f, 1f)));
            go.SetActive(true);
            for (int i = 0; i < 10 && !game.HasInitializedPlatform; i++)
            {
                EngineLoop.Frame(1f / 60f);
            }
            Assert.True(game.HasInitializedPlatform, string.Join("\n", errors));
            return game;
        }

        /// <summary>Loads progress and config as the title screen does, and waits for it.</summary>
        public static void LoadProgress(DragonGame game)
        {
            bool loaded = false;
            game.InitAndLoadProgressAndConfig(() => loaded = true);
            for (int i = 0; i < 60 && !loaded; i++)
            {
                EngineLoop.Frame(1f / 60f);
            }
            Assert.True(loaded, Errors);
        }

        public static void Set(object target, string field, object value)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo info = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }
    }

    public class SaveTests : EngineTest
    {
        [Fact]
        public void ACheckpointReachedAutosavesTheSlotAndANewSessionLoadsIt()
        {
            SceneManager.RegisterBuildScenes("HH_ExplorationZone");
            Rig.Input();
            Make<Sellaren.EventManager>();
            DragonGame game = Rig.Game();
            Rig.LoadProgress(game);
            game.SetCurrentSaveSlot(1);
            Assert.True(DragonGlobalAccessor.PlayerProgress.newGame);

            // A checkpoint torch in the scene: the trigger volume hands the hero to the checkpoint event.
            GameObject checkpointObject = new GameObject("Checkpoint_Bridge");
            checkpointObject.SetActive(false);
            GameObject fire = new GameObject("VFX_G_D_TorchFire");
            fire.transform.SetParent(checkpointObject.transform, false);
            fire.SetActive(false);
            TriggerCheckPointEvent checkpoint = checkpointObject.AddComponent<TriggerCheckPointEvent>();
            BoxCollider volume = checkpointObject.AddComponent<BoxCollider>();
            volume.isTrigger = true;
            volume.size = new Vector3(4f, 4f, 4f);
            EventTrigger trigger = checkpointObject.AddComponent<EventTrigger>();
            trigger.handlers.Add(checkpoint);
            checkpointObject.SetActive(true);

            GameObject hero = new GameObject("Hero");
            hero.AddComponent<BoxCollider>();
            hero.AddComponent<Rigidbody>().isKinematic = true;
            hero.transform.position = new Vector3(20f, 0f, 0f);
            Run(3);
            hero.transform.position = Vector3.zero;
            Run(10);

            Assert.True(fire.activeSelf);
            PlayerProgressInfo info = game.playerProgressManager.GetSlotInfo(1);
            Assert.False(info.isNew);
            Assert.Equal(SceneLoader.Scene.Havenholm_Exploration, info.currentScene);
            Assert.True(game.playerProgressManager.GetSlotInfo(0).isNew);

            // The next launch reads the slot back from storage.
            Assert.Contains("Checkpoint_Bridge", File.ReadAllText(Path.Combine(DataPath, "storageslot1.dat")));
            EngineLoop.Reset();

            Rig.Input();
            DragonGame next = Rig.Game();
            Rig.LoadProgress(next);
            PlayerProgressInfo reloaded = next.playerProgressManager.GetSlotInfo(1);
            Assert.False(reloaded.isNew);
            Assert.Equal(SceneLoader.Scene.Havenholm_Exploration, reloaded.currentScene);
            next.SetCurrentSaveSlot(1);
            Assert.Equal("Checkpoint_Bridge", DragonGlobalAccessor.PlayerProgress.GetLastCheckpointID());
        }
    }
}
