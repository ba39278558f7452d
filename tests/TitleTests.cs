using Dragon.Host;
using Rewired;
using Sellaren;
using Sellaren.Dragon;
using Xunit;

namespace Dragon.Tests
{
    /// <summary>
    /// The title screen of the FrontEnd scene as the launch reaches it: "press any button" loads the player's
    /// progress under a fade and makes way for the game.
    /// </summary>
    public class TitleTests : EngineTest
    {
        [Fact]
        public void ThePressAtTheTitleIsIgnoredAtFirstThenLoadsProgressUnderAFadeAndClosesTheTitle()
        {
            BootScene.Build();
            Assert.True(RunUntil(() => MenuManager.HasInstance && MenuManager.Instance.CurrentMenu is PressButtonToStart, 3000));
            PressButtonToStart title = (PressButtonToStart)MenuManager.Instance.CurrentMenu;
            DragonGame game = DragonGlobalAccessor.DragonGame;
            Assert.Equal(GameState.Frontend, game.GameState);
            Keyboard keyboard = ReInput.controllers.Keyboard;

            // A press held over from the intro does nothing: the title waits a moment before it listens.
            Press(keyboard, RewiredConsts.Action.Confirm);
            Assert.Null(DragonGlobalAccessor.PlayerProgress);
            Assert.Same(title, MenuManager.Instance.CurrentMenu);

            // A press once it listens: input is off while the fade covers the screen and progress loads, then
            // the title closes and input comes back when the fade is gone.
            Run(90);
            Press(keyboard, RewiredConsts.Action.Confirm);
            Assert.False(GlobalAccessor.InputManager.inputEnabled);
            Assert.True(RunUntil(() => MenuManager.Instance.CurrentMenu == null, 600));
            Assert.NotNull(DragonGlobalAccessor.PlayerProgress);
            Assert.True(DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady());
            Assert.False(title.IsActive);
            Assert.True(RunUntil(() => GlobalAccessor.InputManager.inputEnabled, 300));
            Assert.Equal(GameState.Frontend, game.GameState);
        }
    }
}
