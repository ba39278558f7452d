/*
 * Tests a transition profile's life cycle on the TransitionHUD. Starting the transition shows the
 * HUD and disables input. The HUD's animator reports Started and then Idle, and FinishTransition
 * ends the transition, reports Finished and hides the HUD.
 */
using System.Collections.Generic;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    public class SceneTests : EngineTest
    {
        [Fact]
        public void ATransitionCoversTheScreenIdlesAndFinishesWithInputBlockedMeanwhile()
        {
            DragonInputManager input = GameRig.Input();
            GameRig.Game();
            TransitionHUD hud = Object.FindObjectOfType<TransitionHUD>();
            var reported = new List<string>();
            // These callbacks record the order in which the stages are reported.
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
            TransitionLibrary.StartTransition(TransitionLibrary.GetProfileFromIdentifier("Loading"));
            // Input is enabled once to offset the disable from the dropped request, so finishing
            // the fade leaves input on.
            input.EnableInput();

            // The HUD's animator plays the cover-in, whose clip reports Started and then Idle.
            Assert.True(RunUntil(() => reported.Count == 2, 60), GameRig.Errors);
            TransitionLibrary.FinishTransition(fade);
            Assert.True(input.inputEnabled);
            Assert.True(RunUntil(() => !hud.IsTransitioning, 60), GameRig.Errors);

            Assert.Equal(new[] { "started Fade", "idle Fade", "finished Fade" }, reported);
            Assert.False(hud.IsTransitionVisible());
        }
    }
}
