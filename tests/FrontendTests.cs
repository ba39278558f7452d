/*
 * Tests for the title frontend and the pause options page. Frontend builds a game in the Frontend
 * state with a pad and records each scene requested through OnGameSceneChangeRequested. It adds
 * DragonFrontend with its press-start object, loads progress, and can set a checkpoint. The first
 * test builds this three times, resetting the engine loop between runs, to check what Confirm and
 * Pause request. SliderPrefab builds an option slider that the second test gives to a
 * PauseOptionsMenu, to check the volume sliders and that the music volume is still there after a
 * restart.
 */
using System.Collections.Generic;
using Dragon.Host;
using Rewired;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    public class FrontendTests : EngineTest
    {
        /// <summary>
        /// The slider is built under the boot prefab root, with label, value and fill children for
        /// the references OptionSlider reads and an empty action list. It is internal so that other
        /// test classes can reuse it.
        /// </summary>
        internal static GameObject SliderPrefab()
        {
            GameObject slider = Child(BootScene.PrefabRoot, "OptionSlider");
            slider.AddComponent<Selectable>();
            OptionSlider option = slider.AddComponent<OptionSlider>();
            GameObject label = new GameObject("Label");
            label.transform.SetParent(slider.transform, false);
            Set(option, "m_text", label.AddComponent<TextMeshProUGUI>());
            GameObject value = new GameObject("Value");
            value.transform.SetParent(slider.transform, false);
            Set(option, "m_valueText", value.AddComponent<TextMeshProUGUI>());
            GameObject fill = new GameObject("Fill");
            fill.transform.SetParent(slider.transform, false);
            Set(option, "m_fillImage", fill.AddComponent<Image>());
            Set(option, "m_actionDefinitions", new List<MenuActionDef>());
            return slider;
        }

        /// <summary>
        /// The frontend of the FrontEnd scene, once the title has loaded the progress: the scene each load asks for,
        /// and the pad. A saved checkpoint is set first if given.
        /// </summary>
        private static (DragonFrontend frontend, Joystick pad, List<SceneLoader.Scene> requested) Frontend(SceneLoader.Scene? checkpoint)
        {
            var (_, pad) = GameRig.InputWithPad();
            // The callback sets the Frontend state on the game object before DragonGame wakes.
            DragonGame game = GameRig.Game(go => Set(go.GetComponent<DragonGame>(), "m_gameState", GameState.Frontend));
            var requested = new List<SceneLoader.Scene>();
            game.OnGameSceneChangeRequested += (from, to, scene) => requested.Add(scene);
            var frontendObject = new GameObject("DragonFrontend");
            // The frontend stays inactive until its press-start object is assigned.
            frontendObject.SetActive(false);
            DragonFrontend frontend = frontendObject.AddComponent<DragonFrontend>();
            Set(frontend, "m_pressStart", Child(frontendObject, "PressStartToContinue"));
            frontendObject.SetActive(true);
            // Two frames run before progress loads and two after, so the frontend updates on each
            // side of the load.
            Run(2);
            GameRig.LoadProgress(game);
            if (checkpoint.HasValue)
            {
                // The checkpoint is set only after progress has loaded.
                game.playerProgress.SetCheckpoint(checkpoint.Value, "Checkpoint_Camp");
            }
            Run(2);
            return (frontend, pad, requested);
        }

        [Fact]
        public void OnceProgressHasLoadedConfirmStartsANewGameAndPauseContinuesTheSavedCheckpoint()
        {
            // No saved checkpoint: no continue prompt, and Pause does nothing; Confirm loads the first scene.
            var (frontend, pad, requested) = Frontend(null);
            // Without a checkpoint the continue prompt is hidden, and Pause must request no scene.
            Assert.False(Get<GameObject>(frontend, "m_pressStart").activeSelf);
            Press(pad, RewiredConsts.Action.Pause);
            Assert.Empty(requested);
            Press(pad, RewiredConsts.Action.Confirm);
            Assert.Equal(new[] { SceneLoader.Scene.Havenholm_Dungeon }, requested);
            Assert.Equal(GameState.Loading, DragonGlobalAccessor.DragonGame.GameState);

            // A new game clears the saved checkpoint.
            EngineLoop.Reset();
            (frontend, pad, requested) = Frontend(SceneLoader.Scene.ValkasMountain_Exploration);
            // Even with a saved checkpoint, Confirm requests the first scene and must clear the
            // checkpoint.
            Press(pad, RewiredConsts.Action.Confirm);
            Assert.Equal(new[] { SceneLoader.Scene.Havenholm_Dungeon }, requested);
            Assert.False(DragonGlobalAccessor.PlayerProgress.IsCheckpointSet());

            // Continue asks for the checkpoint's scene and keeps the checkpoint.
            EngineLoop.Reset();
            (frontend, pad, requested) = Frontend(SceneLoader.Scene.ValkasMountain_Exploration);
            // With a checkpoint the prompt is shown, and Pause requests the checkpoint's scene and
            // keeps the checkpoint.
            Assert.True(Get<GameObject>(frontend, "m_pressStart").activeSelf);
            Press(pad, RewiredConsts.Action.Pause);
            Assert.Equal(new[] { SceneLoader.Scene.ValkasMountain_Exploration }, requested);
            Assert.True(DragonGlobalAccessor.PlayerProgress.IsCheckpointSet());
        }

        [Fact]
        public void TheOptionsPageShowsASliderPerVolumeFromTheSettingsAndSavesThemOnClose()
        {
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);
            game.playerConfig.SetAudioVolume(VolumeTypes.Music, 0.3f);

            PauseOptionsMenu page = null;
            MenuManager menus = MenuInputTests.Menus<PauseOptionsMenu>(options =>
            {
                page = options;
                // No option definitions are given, yet three sliders are expected, one per volume.
                // Music set to 0.3 shows as "30" with a 0.3 fill, and the two untouched volumes
                // show "100". The first slider must be selected.
                Set(page, "optionDefinitions", new List<MenuOptionDef>());
                Set(page, "m_sliderPrefab", SliderPrefab().GetComponent<OptionSlider>());
            });
            Assert.Same(page, menus.CurrentMenu);
            OptionSlider[] sliders = page.GetComponentsInChildren<OptionSlider>();
            Assert.Equal(3, sliders.Length);
            Assert.Equal(new[] { "30", "100", "100" }, System.Array.ConvertAll(sliders, s => Get<TextMeshProUGUI>(s, "m_valueText").text));
            Assert.Equal(0.3f, Get<Image>(sliders[0], "m_fillImage").fillAmount, 3);
            Assert.Same(sliders[0].gameObject, EventSystem.current.currentSelectedGameObject);

            // Moving the music slider writes the setting and sets the mixer; closing the page saves it for the next launch.
            float mixerMusic = -1f;
            MixerEvents.OnSetVolume += (type, value) => { if (type == VolumeTypes.Music) mixerMusic = value; };
            // Setting the slider to 0.7 must reach the mixer through MixerEvents as 0.7 for Music.
            sliders[0].SetValue(0.7f);
            Assert.Equal(0.7f, mixerMusic, 3);
            // After the page is closed and 10 frames have run, no menu may be current.
            page.CloseMenu();
            Run(10);
            Assert.Null(menus.CurrentMenu);

            // A fresh game that loads the saved config must read the music volume back as 0.7.
            EngineLoop.Reset();
            DragonGame next = GameRig.Game();
            GameRig.LoadProgress(next);
            Assert.Equal(0.7f, next.playerConfig.GetAudioVolume(VolumeTypes.Music), 3);
        }
    }
}
