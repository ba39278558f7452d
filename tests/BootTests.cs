using System;
using System.Collections.Generic;
using System.IO;
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dragon.Tests
{
    /// <summary>
    /// The boot: the launch as the host does it (the Intro scene, the boot prefab from the asset bundle and the
    /// core manager prefabs), run through the player loop with a key pressed at the title.
    /// </summary>
    public class BootTests : EngineTest
    {
        /// <summary>
        /// The first launch writes the config and the save slots; the next launch loads them, and the music volume
        /// saved in the config reaches the mixer.
        /// </summary>
        [Fact]
        public void TheIntroRunsToTheFrontendAndTheFirstLaunchWritesConfigAndSaveSlotsThatTheNextLaunchLoads()
        {
            List<string> errors = Boot(() => { });
            AssertBooted(errors);

            string settings = Path.Combine(DataPath, "settings.dat");
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"musicAudioVolume\": 1,", "\"musicAudioVolume\": 0.25,"));
            EngineLoop.Reset();
            ClearStaticEvents();
            errors = Boot(() => { });
            AssertBooted(errors);
            float music;
            Assert.True(Get<UnityEngine.Audio.AudioMixer>(AudioMixerManager.Instance, "m_audioMixer").GetFloat("m_musicVolume", out music));
            Assert.Equal(-30f, music, 3);
        }

        /// <summary>
        /// Another program holds the settings file, so the game cannot read it: the corrupted-data dialog shows at the
        /// title, and the key the player presses there confirms it; the settings and slots are written afresh.
        /// </summary>
        [Fact]
        public void AnUnreadableSettingsFileShowsTheCorruptedDataDialogAndTheLaunchGoesOnOnceConfirmed()
        {
            string settings = Path.Combine(DataPath, "settings.dat");
            File.WriteAllText(settings, "{}");
            var shown = new List<string>();
            List<string> errors;
            using (new FileStream(settings, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                errors = Boot(() =>
                {
                    PopupDialog popup = MenuManager.HasInstance ? MenuManager.Instance.CurrentMenu as PopupDialog : null;
                    if (popup != null && shown.Count == 0)
                    {
                        shown.Add(Get<TextMeshProUGUI>(Get<Localizable>(popup, "m_titleText"), "m_text").text);
                        shown.Add(Get<TextMeshProUGUI>(Get<Localizable>(popup, "m_bodyText"), "m_text").text);
                    }
                });
            }
            Assert.Equal(new[] { "Warning", "The save data is corrupted and will be deleted." }, shown);
            Assert.StartsWith("{", File.ReadAllText(settings));
            AssertBooted(errors);
        }

        /// <summary>
        /// Another program holds the save slot index at the next launch: the slots are reset and the launch still
        /// reaches the frontend with progress loaded.
        /// </summary>
        [Fact]
        public void AnUnreadableSaveSlotIndexIsResetAndTheLaunchGoesOn()
        {
            AssertBooted(Boot(() => { }));
            EngineLoop.Reset();
            ClearStaticEvents();
            List<string> errors;
            using (new FileStream(Path.Combine(DataPath, "progressmanager.dat"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                errors = Boot(() => { });
            }
            Assert.Equal(1, errors.RemoveAll(e => e.StartsWith("LoadAllSlots PlayerProgressManager load failed with result: LoadError")));
            AssertBooted(errors);
        }

        private static List<string> Boot(Action eachFrame)
        {
            List<string> errors = new List<string>();
            Application.logMessageReceived += (condition, stackTrace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                {
                    errors.Add(condition);
                }
            };

            BootScene.Build();
            int frame = 0;
            while (frame < 3000 && !(DragonGlobalAccessor.DragonGame != null && DragonGlobalAccessor.DragonGame.GameState == GameState.Frontend && DragonGlobalAccessor.PlayerProgress != null))
            {
                BootScene.PressKeyAtTitle();
                EngineLoop.Frame(1f / 60f);
                eachFrame();
                frame++;
            }
            return errors;
        }

        private void AssertBooted(List<string> errors)
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            Assert.NotNull(game);
            Assert.Equal(GameState.Frontend, game.GameState);
            Assert.Equal("FrontEnd", SceneManager.GetActiveScene().name);
            Assert.True(game.HasInitializedPlatform);
            Assert.NotNull(DragonGlobalAccessor.PlayerProgress);

            // The config, the slot index and every slot are on disk: a first launch finds none and writes them.
            Assert.True(File.Exists(Path.Combine(DataPath, "settings.dat")));
            Assert.True(File.Exists(Path.Combine(DataPath, "progressmanager.dat")));
            for (int slot = 0; slot < 3; slot++)
            {
                Assert.True(File.Exists(Path.Combine(DataPath, "storageslot" + slot + ".dat")));
            }
            Assert.Empty(errors);
        }
    }
}
