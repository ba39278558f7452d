using System.Collections.Generic;
using Rewired;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class InputTests : EngineTest
    {
        [Fact]
        public void APadsActionsAreReadThroughTheStateMapsAndPromptsShowItsButtons()
        {
            var (input, pad) = GameRig.InputWithPad();

            // Prompts in text show the button bound to the action on the pad in use.
            Assert.Equal("Press <sprite=\"PadSprites\" index=2> to talk to the people you meet.", "TID_LOADING_TIP_07".TranslateWithSprites());

            pad.Press(RewiredConsts.Action.Interact);
            Assert.True(RunUntil(() => input.interactWasPressed, 3));
            pad.Release(RewiredConsts.Action.Interact);
            Run(2);

            // Menus read only the menu maps: gameplay actions are off, confirm still reads.
            input.SetGameStateMapsActive(GameState.Frontend, true);
            pad.Press(RewiredConsts.Action.Interact);
            pad.Press(RewiredConsts.Action.Confirm);
            Assert.True(RunUntil(() => input.confirmWasPressed, 3));
            Assert.False(input.interactWasPressed);
            pad.Release(RewiredConsts.Action.Confirm);
            Run(2);

            // Disabled input reads nothing until it is enabled again.
            input.DisableInput();
            pad.Press(RewiredConsts.Action.Confirm);
            Assert.False(RunUntil(() => input.confirmWasPressed || input.confirmIsPressed, 3));
            input.EnableInput();
            Assert.True(input.confirmIsPressed);
        }

        [Fact]
        public void AHeldButtonCompletesAfterTheHoldTimeAndAnEarlyReleaseCancels()
        {
            var (input, pad) = GameRig.InputWithPad();
            // The hold runs on the game's timers, whose executor sits on the boot prefab's game object.
            new GameObject("[TimerExecutor]").AddComponent<TimerExecutor>();
            List<string> heard = new List<string>();
            input.RegisterForDelegates(id => heard.Add("complete " + id), id => heard.Add("cancel " + id));

            pad.Press(RewiredConsts.Action.TakeOff);
            Run(2);
            Assert.True(input.RegisterForButtonHold(RewiredConsts.Action.TakeOff));
            Assert.False(input.RegisterForButtonHold(RewiredConsts.Action.TakeOff));
            Run(30);
            Assert.Empty(heard);
            Run(35);
            Assert.Equal(new[] { "complete " + RewiredConsts.Action.TakeOff }, heard);

            heard.Clear();
            Assert.True(input.RegisterForButtonHold(RewiredConsts.Action.TakeOff));
            Run(20);
            pad.Release(RewiredConsts.Action.TakeOff);
            Run(3);
            Assert.Equal(new[] { "cancel " + RewiredConsts.Action.TakeOff }, heard);
            Assert.False(input.RegisterForButtonHold(RewiredConsts.Action.TakeOff));
        }

        [Fact]
        public void UnpluggingTheOnlyPadPausesBehindTheNoControllerScreenAndPluggingItBackInResumes()
        {
            var (input, pad) = GameRig.InputWithPad();
            // A console player: Rewired gives it no keyboard or mouse, so its pads are its only controllers.
            ReInput.players.GetPlayers(false)[0].controllers.hasKeyboard = false;
            ReInput.players.GetPlayers(false)[0].controllers.hasMouse = false;
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);
            Make<MenuManager>();
            Run(2);

            ReInput.controllers.DisconnectJoystick(pad);
            Run(2);
            Assert.True(game.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(input.IsNoControllerShowing());
            Assert.False(input.inputEnabled);
            Assert.False(input.IsAnyControllerConnected());

            // Plugged back in, the screen stays until the pad is used; then it closes and the game runs again.
            Joystick again = ReInput.controllers.ConnectJoystick(pad.name, pad.hardwareTypeGuid, true);
            Assert.True(input.IsNoControllerShowing());
            again.Press(RewiredConsts.Action.Confirm);
            Assert.True(RunUntil(() => !input.IsNoControllerShowing(), 5), GameRig.Errors);
            Assert.False(game.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(input.inputEnabled);
        }
    }
}
