using System.Collections.Generic;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    public class SceneTests : EngineTest
    {
        internal static TransitionProfile Profile(string identifier)
        {
            var profile = new TransitionProfile();
            Set(profile, "m_identifier", identifier);
            Set(profile, "m_shader", new Shader { name = "Dragon/Transition" + identifier });
            return profile;
        }

        /// <summary>The boot prefab's transition HUD, with the loading UI prefab it instantiates.</summary>
        internal static TransitionHUD MakeHUD(params TransitionProfile[] profiles)
        {
            var loadingUI = new GameObject("LoadingUI");
            loadingUI.SetActive(false);
            var tips = new GameObject("Tips");
            tips.transform.SetParent(loadingUI.transform, false);
            DragonLoadingUI ui = loadingUI.AddComponent<DragonLoadingUI>();
            Set(ui, "m_loadingImages", new List<Sprite> { new Sprite { name = "Loading" } });
            Set(ui, "m_backgroundImage", loadingUI.AddComponent<Image>());
            Set(ui, "m_tipsAnimator", tips.AddComponent<Animator>());
            Set(ui, "m_tipText", tips.AddComponent<TextMeshProUGUI>());

            var go = new GameObject("[TransitionHUD]");
            go.SetActive(false);
            go.AddComponent<Animator>();
            go.AddComponent<AnimatorWrapper>();
            var holder = new GameObject("TransitionHolder");
            holder.transform.SetParent(go.transform, false);
            Image image = holder.AddComponent<Image>();
            image.material = new Material(new Shader { name = "UI/Default" });
            var library = ScriptableObject.CreateInstance<TransitionLibrary>();
            Set(library, "m_profiles", new List<TransitionProfile>(profiles));
            TransitionHUD hud = go.AddComponent<TransitionHUD>();
            Set(hud, "m_image", image);
            Set(hud, "m_transitionHolder", holder);
            Set(hud, "m_loadingUIPrefab", loadingUI);
            Set(hud, "m_transitionLibrary", library);
            go.SetActive(true);
            return hud;
        }

        [Fact]
        public void ATransitionCoversTheScreenIdlesAndFinishesWithInputBlockedMeanwhile()
        {
            TransitionHUD hud = MakeHUD(Profile("Fade"), Profile("Wipe"));
            DragonInputManager input = GameRig.Input();
            GameRig.Game();
            var reported = new List<string>();
            TransitionLibrary.OnTransitionStarted = p => reported.Add("started " + p.Identifier);
            TransitionLibrary.OnTransitionIdle = p => reported.Add("idle " + p.Identifier);
            TransitionLibrary.OnTransitionFinished = p => reported.Add("finished " + p.Identifier);
            Run(1);
            Assert.False(hud.IsTransitionVisible());

            TransitionProfile fade = TransitionLibrary.GetProfileFromIdentifier("Fade");
            TransitionLibrary.StartTransition(fade);
            Assert.True(hud.IsTransitioning);
            Assert.True(hud.IsTransitionVisible());
            Assert.False(input.inputEnabled);
            Assert.Equal("Dragon/TransitionFade", hud.GetComponentInChildren<Image>().material.shader.name);

            // A second request while the fade runs is dropped by the HUD (its input disable still counts).
            TransitionLibrary.StartTransition(TransitionLibrary.GetProfileFromIdentifier("Wipe"));
            input.EnableInput();

            // The HUD animation's clip events, as the animator sends them.
            hud.SendMessage("HandleAnimationEvent", "Started");
            hud.SendMessage("HandleAnimationEvent", "Idle");
            Run(1);
            TransitionLibrary.FinishTransition(fade);
            Assert.True(input.inputEnabled);
            hud.SendMessage("HandleAnimationEvent", "Finished");

            Assert.Equal(new[] { "started Fade", "idle Fade", "finished Fade" }, reported);
            Assert.False(hud.IsTransitioning);
            Assert.False(hud.IsTransitionVisible());
        }
    }
}
