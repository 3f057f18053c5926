using System.Linq;
using App.Menus;
using App.Widgets;
using Game;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>The camera page as the options offer it.</summary>
    [Collection("Files")]
    public class CameraJobTests
    {
        /// <summary>
        /// The options offer the camera page on a tab of their own, and Escape on it leaves the
        /// options for the screen they were opened from.
        /// </summary>
        [Fact]
        public void TheOptionsOfferTheCameraPageOnATabAndEscapeLeavesIt() => FlowTests.WithGame((form, game) =>
        {
            game.GetMenu().a(true);
            game.InitializeGame();
            GameScreen screens = game.GetStateMachine();
            Assert.True(((ScreenHost)screens).Initialize());
            game.SetMode(HeartsGame.GameMode.Playing);
            screens.GoTo(GameScreen.MainState, null);
            screens.GoTo(ActionIds.aWe, null);
            ActionIds.OptionsScreen options = screens.Actions.A(false);

            options.CEQ.GetButtons().Buttons.Single(b => b.GetText() == "Cameras").Activate(null);
            Assert.Equal(ActionIds.aWF, options.C());
            Assert.NotNull(game.GetMenu().FindButton("Cameras", "MainWin", "Fov", false));

            game.GetMenu().HandleKey(KeyCode.Escape, true);
            game.GetMenu().HandleKey(KeyCode.Escape, false);
            Assert.Equal(GameScreen.MainState, screens.GetCurrentScreen());
        });
    }
}
