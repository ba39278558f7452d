using System;
using System.Collections.Generic;
using Rewired;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class InputTests : EngineTest
    {
        internal static readonly Guid PadGuid = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");

        /// <summary>
        /// The input manager with the pad's button database, the player's pad maps (gameplay and menu) and a pad
        /// plugged in, initialised as the game does on start.
        /// </summary>
        internal static (DragonInputManager input, Joystick pad) InputWithPad(RumbleLibrary rumble = null)
        {
            TMP_SpriteAsset sprites = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
            sprites.name = "PadSprites";
            sprites.spriteNames = new List<string> { "ButtonA", "ButtonB", "ButtonX", "ButtonY" };
            ControllerButtonsDatabase padButtons = ScriptableObject.CreateInstance<ControllerButtonsDatabase>();
            padButtons.name = "XboxOne Buttons";
            padButtons.controllerType = ControllerType.Joystick;
            padButtons.spriteAsset = sprites;
            padButtons.mainControllerID = new HardwareControllerID { ControllerGUID = PadGuid };
            padButtons.buttons = new List<ControllerButtonEntry>
            {
                new ControllerButtonEntry { buttonId = 0, buttonName = "A", spriteName = "ButtonA" },
                new ControllerButtonEntry { buttonId = 2, buttonName = "X", spriteName = "ButtonX" },
                new ControllerButtonEntry { buttonId = 3, buttonName = "Y", spriteName = "ButtonY" },
            };

            DragonInputManager input = Rig.Input(rumble, padButtons);
            Rewired.Player player = ReInput.players.GetPlayers(false)[0];
            ControllerMap gameplay = new ControllerMap(ControllerType.Joystick, -1, RewiredConsts.Category.Default);
            gameplay.CreateElementMap(RewiredConsts.Action.Interact, 2);
            gameplay.CreateElementMap(RewiredConsts.Action.TakeOff, 3);
            player.controllers.maps.AddMap(gameplay);
            ControllerMap menu = new ControllerMap(ControllerType.Joystick, -1, RewiredConsts.Category.Menu);
            menu.CreateElementMap(RewiredConsts.Action.Confirm, 0);
            player.controllers.maps.AddMap(menu);
            Joystick pad = ReInput.controllers.ConnectJoystick("Xbox One Controller", PadGuid, true);

            input.Init();
            Assert.True(input.IsReady);
            return (input, pad);
        }

        [Fact]
        public void APadsActionsAreReadThroughTheStateMapsAndPromptsShowItsButtons()
        {
            var (input, pad) = InputWithPad();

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
            var (input, pad) = InputWithPad();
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
    }
}
