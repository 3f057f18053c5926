using System.Linq;
using App.Cameras;
using App.Menus;
using App.Widgets;
using CardsCore;
using Game;
using Utilities;
using Xunit;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;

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
            ActionIds.OptionsScreen options = OpenCameraPage(game);
            Assert.Equal(ActionIds.aWF, options.C());
            Assert.NotNull(game.GetMenu().FindButton("Cameras", "MainWin", "Fov", false));

            game.GetMenu().HandleKey(KeyCode.Escape, true);
            game.GetMenu().HandleKey(KeyCode.Escape, false);
            Assert.Equal(GameScreen.MainState, game.GetStateMachine().GetCurrentScreen());
        });

        /// <summary>
        /// A click on the Center beside the Side slider sets the camera's side back to the middle,
        /// and the camera page stays shown (the page lay under the options' tabs, which took the click).
        /// </summary>
        [Fact]
        public void CenterBesideTheSideSliderCentresTheCamera() => FlowTests.WithGame((form, game) =>
        {
            ActionIds.OptionsScreen options = OpenCameraPage(game);
            CameraController2.CameraSetting setting = game.GetTimers().GetCurrentCamera();
            setting.Side = 10f;
            DeckGenPageTests.Click(form, game.GetMenu(), game.GetStateMachine().Actions.a(false).CenterSideButton, 0);
            Assert.Equal(0f, setting.Side);
            Assert.Equal(ActionIds.aWF, options.C());
        });

        /// <summary>
        /// The avatar editor's controller hides its screen by taking it off the screen host, so the
        /// editor can be shown again (the host refuses a screen id it already holds).
        /// </summary>
        [Fact]
        public void TheAvatarEditorHiddenCanBeShownAgain() => FlowTests.WithGame((form, game) =>
        {
            ScreenController editor = new ScreenController(game.GetStateMachine(), null, null, null);
            Assert.True(editor.TryShow());
            editor.Hide();
            Assert.True(editor.TryShow());
        });

        /// <summary>The main menu's Options, then the Cameras tab.</summary>
        private static ActionIds.OptionsScreen OpenCameraPage(HeartsGame game)
        {
            game.GetMenu().a(true);
            game.InitializeGame();
            GameScreen screens = game.GetStateMachine();
            Assert.True(((ScreenHost)screens).Initialize());
            game.SetMode(HeartsGame.GameMode.Playing);
            screens.GoTo(GameScreen.MainState, null);
            screens.GoTo(ActionIds.Options, null);
            ActionIds.OptionsScreen options = screens.Actions.A(false);
            options.CEQ.GetButtons().Buttons.Single(b => b.GetText() == "Cameras").Activate(null);
            return options;
        }
    }

    /// <summary>The number keys' cameras at a laid-out table.</summary>
    [Collection("Files")]
    public class CameraKeyTests : IClassFixture<LaidOutTable>
    {
        private readonly LaidOutTable fixture;

        public CameraKeyTests(LaidOutTable fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A number key at the table lays the hands out again through the camera it chooses, so
        /// they stand where the layout puts them on the screen.
        /// </summary>
        [Fact]
        public void ANumberKeyLaysTheHandsOutThroughItsCamera()
        {
            HeartsGame game = fixture.Game;
            game.SetMode(HeartsGame.GameMode.Menu);
            Assert.NotEqual(0, game.GetTimers().Options.Current);
            game.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, Key = KeyCode.mb });
            Assert.Equal(0, game.GetTimers().Options.Current);

            HeartsGame.LayoutVars lv = game.GetLayoutVars();
            for (int seat = 0; seat < 4; seat++)
            {
                Vector2 pixels = lv.PlayersHandPosFour[seat] * game.GetProgram().RenderState.MP;
                Assert.True(game.GetCards().TryProject(in pixels, 0f, out Vector3 at));
                Vector3 pos = fixture.Table.m_table.Hands[seat].Hand.GroupData.Pos;
                Assert.True(Vector3.Distance(at, pos) < 0.01f, $"{pos} is not at {at}");
            }
        }
    }
}
