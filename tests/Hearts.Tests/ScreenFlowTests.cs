using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using Engine;
using Game;
using Microsoft.Xna.Framework;
using Screens;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// Screen flow: screen ids, moving between GameScreen's screens, the options host's pages,
    /// awards, swipe, links.
    /// </summary>
    public class ScreenFlowTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowProfileFixture fixture;

        public ScreenFlowTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ScreenIdPacksFourCharactersIntoUintComparesAndKnowsNone()
        {
            ScreenId game = new ScreenId("GAME");
            Assert.Equal(0x47414D45u, (uint)game);
            Assert.Equal("GAME", ((ScreenId)0x47414D45u).ToString());
            Assert.True(game == new ScreenId((uint)game));
            Assert.True(new ScreenId("GENL") != new ScreenId("GENo"));
            Assert.Equal(game.GetHashCode(), ((ScreenId)(uint)game).GetHashCode());
            Assert.True(game.IsValid());
            Assert.False(ScreenId.None.IsValid());
            Assert.False(default(ScreenId).IsValid());
            Assert.False(new ScreenId(null).IsValid());
            game.A();
            Assert.True(game == ScreenId.None);
        }

        private static T Blank<T>()
        {
            return (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        [Fact]
        public void GameScreenGoesToAScreenAndBackAndRefusesUnknownIds()
        {
            HeartsGame game = Blank<HeartsGame>();
            AchievementManager achievements = Blank<AchievementManager>();
            Set(achievements, "awards", new AwardCatalog(null, null, null, true, null, null));
            Set(game, "achievements", achievements);
            Set(game, "program", Blank<HeartsForm>());
            WindowManager manager = new WindowManager(fixture.Profile);
            manager.a(true);
            ScreenHost screens = new GameScreen(fixture.Profile, Blank<LaunchManager>(), game, manager);
            Assert.True(screens.Initialize());

            screens.GoTo(ActionIds.Credits, null);
            Assert.True(screens.GetCurrentScreen() == ActionIds.Credits);
            screens.GoTo(GameScreen.AwardState, null);
            int awardsCollections = manager.N().collections.Count;
            screens.GoTo(GameScreen.PauseState, null);
            Assert.True(screens.GetCurrentScreen() == GameScreen.PauseState);
            screens.GoTo(new ScreenId("NONE"), null);
            Assert.True(screens.GetCurrentScreen() == GameScreen.PauseState);

            Assert.True(screens.Back());
            Assert.True(screens.GetCurrentScreen() == GameScreen.AwardState);
            Assert.Equal(awardsCollections, manager.N().collections.Count);
            Assert.True(screens.Back());
            Assert.True(screens.GetCurrentScreen() == ActionIds.Credits);
            Assert.False(screens.Back());
        }

        [Fact]
        public void EscapeLeavesTheCreditsAsTheirBackButtonDoes()
        {
            HeartsGame game = Blank<HeartsGame>();
            AchievementManager achievements = Blank<AchievementManager>();
            Set(achievements, "awards", new AwardCatalog(null, null, null, true, null, null));
            Set(game, "achievements", achievements);
            Set(game, "program", Blank<HeartsForm>());
            WindowManager manager = new WindowManager(fixture.Profile);
            manager.a(true);
            ScreenHost screens = new GameScreen(fixture.Profile, Blank<LaunchManager>(), game, manager);
            Assert.True(screens.Initialize());
            screens.GoTo(GameScreen.PauseState, null);
            screens.GoTo(ActionIds.Credits, null);

            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);
            Assert.True(screens.GetCurrentScreen() == GameScreen.PauseState);
        }

        [Fact]
        public void GameScreenIdsAreValidAndDistinct()
        {
            List<ScreenId> ids = typeof(GameScreen).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(ScreenId)).Select(f => (ScreenId)f.GetValue(null)).ToList();
            ids.AddRange(new[] { ActionIds.Options, ActionIds.Logs, ActionIds.Credits, ActionIds.InGame, ActionIds.EnterCode, ActionIds.aWF,
                FileSystem.iA, FileSystem.iB, FileSystem.ia, DeckIds.aUU, DeckIds.aUW, DeckIds.aUu, DeckIds.aUV, UserScreenHost.UserSelectState });
            Assert.True(ids.Count > 20);
            Assert.All(ids, id => Assert.True(id.IsValid()));
            Assert.Equal(ids.Count, ids.Distinct().Count());
        }

        private static EngineConstants.PageDescriptor Page(string id, List<string> log)
        {
            return new EngineConstants.PageDescriptor
            {
                CRg = new ScreenId(id),
                CRH = new EngineConstants.LocalizedText(id, "Test_" + id),
                CRK = () => log.Add("load " + id),
                CRJ = (bool force, out bool allow) => { allow = true; log.Add("confirm " + id); },
                CRk = force => log.Add("close " + id)
            };
        }

        [Fact]
        public void OptionsHostMovesBetweenPagesRefusesUnknownIdsAndReopensTheLastPage()
        {
            List<string> log = new List<string>();
            LaunchManager.Options saved = new LaunchManager.Options();
            ActionIds.OptionsScreen options = new ActionIds.OptionsScreen(null, null, () => true, () => saved);
            Assert.True(options.A(Page("GENo", log)));
            Assert.True(options.A(Page("DISo", log)));
            Assert.False(options.A(Page("GENo", log)));

            Assert.True(options.B(new ScreenId("GENo")));
            Assert.True(options.B(new ScreenId("DISo")));
            Assert.Equal(new[] { "load GENo", "confirm GENo", "close GENo", "load DISo" }, log);
            Assert.False(options.B(new ScreenId("NONE")));
            Assert.True(options.C() == new ScreenId("DISo"));

            Assert.True(saved.OptionsSubScreenId == new ScreenId("DISo"));

            options.f();
            Assert.True(options.C() == new ScreenId("GENo"));

            ActionIds.OptionsScreen later = new ActionIds.OptionsScreen(null, null, () => true, () => saved);
            later.A(Page("GENo", log));
            later.A(Page("SNDo", log));
            later.OnData(null);
            Assert.True(later.C() == new ScreenId("GENo"));
            saved.OptionsSubScreenId = new ScreenId("SNDo");
            later.OnLoad();
            later.OnData(null);
            Assert.True(later.C() == new ScreenId("SNDo"));
        }

        [Fact]
        public void OptionsHostPassesCommandsToTheShownPage()
        {
            List<string> log = new List<string>();
            ActionIds.OptionsScreen options = new ActionIds.OptionsScreen(null, null, () => true, null);
            Assert.False(options.Activate(null, null));
            EngineConstants.PageDescriptor page = Page("MPLo", log);
            page.CRI = (button, snapshot) => { log.Add("command"); return true; };
            Assert.True(options.A(page));
            Assert.True(options.B(new ScreenId("MPLo")));
            Assert.True(options.Activate(null, null));
            Assert.Equal("command", log.Last());
        }

        [Fact]
        public void OptionsHostStaysOnAPageThatRefusesToClose()
        {
            ActionIds.OptionsScreen options = new ActionIds.OptionsScreen(null, null, () => true, null);
            EngineConstants.PageDescriptor keep = Page("KEEP", new List<string>());
            keep.CRJ = (bool force, out bool allow) => allow = false;
            options.A(keep);
            options.A(Page("NEXT", new List<string>()));
            options.B(keep.CRg);
            Assert.False(options.B(new ScreenId("NEXT")));
            Assert.True(options.C() == keep.CRg);
        }

        private sealed class PageControl : Control
        {
            private readonly string collection;

            public PageControl(WindowManager manager, string collection) : base(manager)
            {
                this.collection = collection;
            }

            public override bool OnHostReady(WindowManager e) { return e.N().AddCollection(collection) != null; }
            public override void OnLoad() { }
            public override void OnData(object e) { }
            public override void OnRedraw() { }
            public override void OnEvent(InputEvent e) { }
            public override bool OnCommand(Button e, Button.ButtonSnapshot f) { return false; }
        }

        private ActionIds.OptionsScreen OpenOptions(WindowManager manager, ScreenHost host, List<string> log)
        {
            ActionIds.OptionsScreen options = new ActionIds.OptionsScreen(manager, host, () => true, null);
            foreach (string id in new[] { "GENo", "SNDo" })
            {
                EngineConstants.PageDescriptor page = Page(id, log);
                page.CRI = new PageControl(manager, id == "GENo" ? "General" : "Sounds").OnCommand;
                page.CRj = () => log.Add("update " + id);
                options.A(page);
            }
            host.AddScreen(ActionIds.Options, options);
            host.GoTo(ActionIds.Options, null);
            return options;
        }

        [Fact]
        public void EveryFrameRunsTheShownScreensUpdate()
        {
            WindowManager manager = new WindowManager(fixture.Profile);
            manager.a(true);
            List<string> log = new List<string>();
            OpenOptions(manager, new ScreenHost(fixture.Profile, manager), log);
            int updates = log.Count(entry => entry == "update GENo");

            manager.ac();
            manager.ac();
            Assert.Equal(updates + 2, log.Count(entry => entry == "update GENo"));
        }

        [Fact]
        public void LeavingTheOptionsRemovesThePageATabOpenedButKeepsAnOpenDialog()
        {
            WindowManager manager = new WindowManager(fixture.Profile);
            manager.a(true);
            ScreenHost host = new ScreenHost(fixture.Profile, manager);
            host.AddScreen(ActionIds.Credits, new PageControl(manager, "Credits"));
            host.GoTo(ActionIds.Credits, null);
            ActionIds.OptionsScreen options = OpenOptions(manager, host, new List<string>());
            Assert.True(options.B(new ScreenId("SNDo")));
            manager.ShowMessage("Note", "Saved.", null);

            Assert.True(host.Back());
            Assert.DoesNotContain(manager.N().collections, collection => collection.Name == "Sounds" || collection.Name == "Options");
            Assert.True(manager.IsDialogOpen());
            manager.CloseDialog();

            host.GoTo(ActionIds.Options, null);
            Assert.Single(manager.N().collections, collection => collection.Name == "Sounds");
        }

        [Fact]
        public void ScreenAndStartupPagesBuildTheirControlsTheToggleIsKeptAndEscapeLeavesTheOptions()
        {
            WindowManager manager = new WindowManager(fixture.Profile);
            manager.a(true);
            ScreenHost host = new ScreenHost(fixture.Profile, manager);
            host.AddScreen(ActionIds.Logs, new PageControl(manager, "Logs"));
            host.GoTo(ActionIds.Logs, null);
            LaunchManager launcher = Blank<LaunchManager>();
            launcher.Module = new WindowDefs(fixture.Profile, null, null);
            bool left = false;
            ActionIds actions = new ActionIds(fixture.Profile, launcher, host, manager, null, null, false, false, false, true, true, false, false, false, false,
                false, false, false, false, null, null, () => false, null, () => left = true, null, null, null, null, null, null, null, null, null);
            actions.C();

            host.GoTo(ActionIds.Options, ActionIds.DisplayModePage);
            Assert.NotNull(manager.FindButton("Screen", "MainWin", "Resolution", false));
            Button windowMode = manager.FindButton("Screen", "MainWin", "WindowMode", false);
            Assert.True(windowMode.GetBool());
            Assert.False(manager.FindButton("Screen", "MainWin", "Apply", false).IsEnabled());
            Assert.Equal("Off", manager.FindButton("Screen", "MainWin", "Antialiasing", false).GetDisplayText());

            Assert.True(actions.A(false).B(ActionIds.StartupPage));
            Assert.Null(manager.FindButton("Screen", "MainWin", "WindowMode", false));
            Button always = manager.FindButton("Startup", "MainWin", "AlwaysContinue", false);
            Assert.False(always.GetBool());
            Dimension area = always.GetScreenBounds();
            fixture.Click(manager, area.X + area.W / 2f, area.Y + area.H / 2f);
            Assert.True(always.GetBool());
            Assert.True(launcher.Module.Settings.AlwaysLoadLastUser);

            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);
            Assert.True(left);
            Assert.Null(manager.FindButton("Startup", "MainWin", "AlwaysContinue", false));
        }

        /// <summary>
        /// The Network page's own Back (its title band, moved below the tabs) and Escape in the page
        /// leave the options for the screen they were opened from (the options' own Back goes nowhere here).
        /// </summary>
        [Fact]
        public void NetworkPageBackAndEscapeLeaveTheOptions()
        {
            WindowManager manager = fixture.OpenManager();
            ScreenHost host = new ScreenHost(fixture.Profile, manager);
            host.AddScreen(ActionIds.Logs, new PageControl(manager, "Logs"));
            host.GoTo(ActionIds.Logs, null);
            LaunchManager launcher = Blank<LaunchManager>();
            ActionIds actions = new ActionIds(fixture.Profile, launcher, host, manager, null, null, false, false, false, false, false, false, false, false, false,
                false, false, false, false, null, null, () => false, null, () => false, null, null, null, null, null, null, null, null, null);
            actions.C();
            MultiplayerSession2.Options options = new MultiplayerSession2.Options();
            Assert.True(new Account.NetworkOptionsController(host, launcher, manager, actions, null, () => null, () => options, null).ShowNetworkOptions(actions));

            host.GoTo(ActionIds.Options, Account.NetworkOptionsController.OptionsScreen);
            Dimension back = manager.FindButton("MpOptions", "MainWin", "WIN_BACK", false).GetScreenBounds();
            fixture.Click(manager, back.X + back.W / 2f, back.Y + back.H / 2f);
            Assert.True(host.GetCurrentScreen() == ActionIds.Logs);

            host.GoTo(ActionIds.Options, Account.NetworkOptionsController.OptionsScreen);
            fixture.Click(manager, back.X + 5f, back.Y + 200f);
            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);
            Assert.True(host.GetCurrentScreen() == ActionIds.Logs);
        }

        /// <summary>
        /// A saved board is edited from the boards page as the user does it: Edit opens the editor
        /// in the page, a click on the table's type changes the board drawn, Save writes the file
        /// and brings the boards list back.
        /// </summary>
        [Fact]
        public void BoardEditedOnTheBoardsPageIsSavedToItsFile()
        {
            WindowManager manager = fixture.OpenManager();
            ScreenHost host = new ScreenHost(fixture.Profile, manager);
            LaunchManager launcher = Blank<LaunchManager>();
            ActionIds actions = new ActionIds(fixture.Profile, launcher, host, manager, null, null, false, false, false, false, false, false, false, false, false,
                false, false, false, false, null, null, () => false, null, () => true, null, null, null, null, null, null, null, null, null);
            actions.C();
            Board board = new Board(fixture.Profile, null);
            board.RefreshBoards();
            string name = "Edited" + System.Guid.NewGuid().ToString("N");
            Assert.Equal(1, board.ClassifyBoard(name));
            string file = board.BuildBoardPath(name, false, 1);
            try
            {
                board.RefreshBoards();
                board.Setup2.CurSetDesktop = board.FindBoardIndex(name);
                FileSystem files = new FileSystem(launcher, host, actions, null, true, true, true, () => true, null, null, null, () => board, null);
                files.A();
                files.A(actions.A(false));
                host.GoTo(ActionIds.Options, FileSystem.iB);
                Button edit = manager.FindButton("Sets", "MainWin", "Edit", false);
                Assert.True(edit.IsEnabled());
                Dimension area = edit.GetScreenBounds();
                fixture.Click(manager, area.X + area.W / 2f, area.Y + area.H / 2f);

                Button type = manager.FindButton("Sets", "MainWin", "SeType", false);
                Assert.Equal(1, type.GetSelection());
                area = type.GetScreenBounds();
                fixture.Click(manager, area.X + area.W / 6f, area.Y + area.H / 2f);
                Assert.Equal(0, board.GetCurrentAppearance().TableType);
                // The third tiling choice is the picture mirrored (value 2), and it is named so.
                Button tiling = manager.FindButton("Sets", "MainWin", "XTiling", false);
                area = tiling.GetScreenBounds();
                fixture.Click(manager, area.X + area.W / 2f, area.Y + area.H / 2f);
                Assert.Equal(2, board.GetCurrentAppearance().TableTilingX);
                Assert.Equal("2 Mirrored", tiling.Choice.Segments[2].Value);

                area = manager.FindButton("Sets", "MainWin", "Save", false).GetScreenBounds();
                fixture.Click(manager, area.X + area.W / 2f, area.Y + area.H / 2f);
                Assert.Contains("TABLE_TYPE: 0", System.IO.File.ReadAllLines(file));
                Assert.NotNull(manager.FindButton("Sets", "MainWin", "Set", false));
                Assert.Null(manager.FindButton("Sets", "MainWin", "SeType", false));
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        /// <summary>
        /// The lobby screen shows the status the lobby sets (here with no network controller, as
        /// before the login answers).
        /// </summary>
        [Fact]
        public void TheLobbyScreenShowsTheStatusTheLobbySets()
        {
            WindowManager manager = fixture.OpenManager();
            ScreenHost host = new ScreenHost(fixture.Profile, manager);
            App.Boards.MatchSession lobby = new App.Boards.MatchSession(host, () => null, null);
            host.AddScreen(Account.NetworkOptionsController.StatusScreen, lobby);
            host.GoTo(Account.NetworkOptionsController.StatusScreen, null);
            lobby.SetStatus(false, "More players are needed to start.");
            manager.ac();
            Assert.Equal("More players are needed to start.", lobby.StatusLabel.GetText());
        }

        /// <summary>
        /// The camera page's field-of-view slider moves the current camera: a click on the slider's
        /// track to the right widens the view, and Default brings it back.
        /// </summary>
        [Fact]
        public void CameraPageSliderChangesTheCurrentCamera()
        {
            WindowManager manager = fixture.OpenManager();
            ScreenHost host = new ScreenHost(fixture.Profile, manager);
            CameraController2 camera = new CameraController2(fixture.Profile, null);
            CameraController2.CameraOptions options = new CameraController2.CameraOptions();
            ActionIds actions = new ActionIds(fixture.Profile, Blank<LaunchManager>(), host, manager, null, null, false, false, false, false, false, false, false, false, false,
                false, false, false, false, null, null, () => false, null, () => true, null, () => camera, null, null, null, null, () => options, null, null);
            actions.C();
            host.GoTo(ActionIds.aWF, null);
            Assert.Equal(CameraController2.DefaultFov, camera.GetCurrentCamera().FOV);

            Dimension area = manager.FindButton("Cameras", "MainWin", "Fov", false).GetScreenBounds();
            fixture.Click(manager, area.X + area.W * 0.95f, area.Y + area.H / 2f);
            Assert.True(camera.GetCurrentCamera().FOV > CameraController2.DefaultFov);

            area = manager.FindButton("Cameras", "MainWin", "FovDefault", false).GetScreenBounds();
            fixture.Click(manager, area.X + area.W / 2f, area.Y + area.H / 2f);
            Assert.Equal(CameraController2.DefaultFov, camera.GetCurrentCamera().FOV);

            // The Current chooser shows the camera in use and makes the one clicked current.
            Button current = manager.FindButton("Cameras", "MainWin", "Current", false);
            Assert.Equal(1, current.GetSelection());
            area = current.GetScreenBounds();
            fixture.Click(manager, area.X + area.W * 0.35f, area.Y + area.H / 2f);
            Assert.Equal(3, camera.Options.Current);
        }

        [Fact]
        public void TheWindowShownIsKeptForTheScreenPageToRestore()
        {
            WindowDefs module = new WindowDefs(fixture.Profile, null, null);
            module.KeepDisplay(false);
            Assert.Equal(fixture.Profile.Window.ClientBounds.Width, module.Settings.WW);
            Assert.Equal(fixture.Profile.Window.ClientBounds.Height, module.Settings.WH);
            Assert.Equal(fixture.Profile.Window.Position.X, module.Settings.WX);
            Assert.Equal(0, module.Settings.FSW);
        }

        [Fact]
        public void AwardLevelsFollowTheGoals()
        {
            AwardCatalog.Award award = new AwardCatalog.Award(new ScreenId("GAMS"), 1, 10, 50, 100, true, "Games", "Play %1 [game|games].");
            Assert.Equal(AwardCatalog.Level.None, award.a());
            Assert.Equal("Play 1 game.", award.C());
            award.A(1u);
            Assert.Equal(AwardCatalog.Level.Started, award.a());
            award.A(30u);
            Assert.Equal(AwardCatalog.Level.Bronze, award.a());
            Assert.Equal(50, award.B());
            Assert.Equal("Play 50 games.", award.C());
            award.A(100u);
            Assert.Equal(AwardCatalog.Level.Gold, award.a());
            Assert.Equal(100, award.B());
        }

        /// <summary>
        /// On the Awards screen an award not yet started shows the task that starts it, and a click
        /// on its row opens its details with that task and nothing completed.
        /// </summary>
        [Fact]
        public void AwardRowsShowTheirNextTaskAndAClickedRowOpensItsDetails()
        {
            AwardCatalog catalog = new AwardCatalog(fixture.Profile, null, null, true, null, null);
            catalog.e();
            catalog.A(new ScreenId("CPLG"), 1, 10, 50, 250, true, 0, -1, null, null, "A.I. Experience", null, "Complete %1 [game|games] against the A.I.");
            catalog.A(new ScreenId("CWNG"), 1, 3, 15, 50, true, 0, -1, null, null, "A.I. Master", null, "Win %1 [game|games] against the A.I.");
            catalog.b();
            HeartsGame game = Blank<HeartsGame>();
            AchievementManager achievements = Blank<AchievementManager>();
            Set(achievements, "awards", catalog);
            Set(game, "achievements", achievements);
            Set(game, "program", Blank<HeartsForm>());
            WindowManager manager = fixture.OpenManager();
            GameScreen screens = new GameScreen(fixture.Profile, Blank<LaunchManager>(), game, manager);
            Assert.True(((ScreenHost)screens).Initialize());

            screens.GoTo(GameScreen.AwardState, null);
            ChatSource tasks = screens.Awards.TasksList;
            Assert.Equal("Complete 1 game against the A.I.", tasks.GetCellText(0, 1));
            Assert.True(tasks.GetCellBounds(1, 1, out Dimension cell));
            fixture.Click(manager, cell.X + cell.W / 2f, cell.Y + cell.H / 2f);

            Assert.True(manager.IsDialogOpen());
            string details = manager.GetLastDialog().FindButton("DialogText").GetText();
            Assert.Contains("Win 1 game against the A.I.", details);
            Assert.DoesNotContain("Completed", details);
        }

        [Fact]
        public void SwipeReportsItsShareOfTheRangeOnRelease()
        {
            Highlighter swipe = new Highlighter(null);
            swipe.Start(new Dimension(0f, 0f, 640f, 480f), true, true, 0f, -320, 320, 1, 0, true, false, 0, 0, 0, 0, 0, false, 1);
            Assert.True(swipe.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.PointerButton, BJz = new Vector2(400f, 100f), Bja = true }));
            Assert.True(swipe.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.PointerMove, BJz = new Vector2(240f, 100f) }));
            Assert.Equal(0f, swipe.GetAngle());
            Assert.True(swipe.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.MouseUp, BJz = new Vector2(240f, 100f) }));
            Assert.Equal(0.5f, swipe.GetAngle(), 3);
            Assert.Equal(0f, swipe.GetAngle());
            Assert.False(swipe.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.PointerButton, BJz = new Vector2(700f, 100f), Bja = true }));
        }

        /// <summary>
        /// A swipe on the shown games screen goes to its swipe (it pages the screen), not while a
        /// dialog is over the screens.
        /// </summary>
        [Fact]
        public void ASwipeOnTheShownGamesScreenGoesToItsSwipe()
        {
            WindowManager manager = fixture.OpenManager();
            ScreenHost host = new ScreenHost(fixture.Profile, manager);
            host.AddScreen(ActionIds.Credits, new PageControl(manager, "Credits"));
            host.GoTo(ActionIds.Credits, null);
            Screens.MainMenuScreen games = new Screens.MainMenuScreen(fixture.Profile, null, host, null);
            Highlighter swipe = (Highlighter)typeof(Screens.MainMenuScreen).GetField("swipeHighlighter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(games);
            swipe.Start(new Dimension(0f, 0f, 640f, 480f), true, true, 0f, -320, 320, 1, 0, true, false, 0, 0, 0, 0, 0, false, 1);
            InputEvents.InputEvent press = new InputEvents.InputEvent { BJZ = InputEvents.InputKind.PointerButton, BJz = new Vector2(400f, 100f), Bja = true };

            manager.ShowMessage("Note", "Saved.", null);
            Assert.False(games.HandleInput(press));
            manager.CloseDialog();
            Assert.True(games.HandleInput(press));
        }

        [Fact]
        public void RelativeBrowserPathsGoToTheirSite()
        {
            Assert.Equal(BrowserHelper.SiteUrl + "hearts/forum", BrowserHelper.GetFullUrl("hearts/forum"));
            Assert.Equal(BrowserHelper.NetworkSiteUrl + "network/rankings", BrowserHelper.GetFullUrl("network/rankings"));
            Assert.Equal("https://cardpacks.example/pack1/pack1.html", BrowserHelper.GetFullUrl("https://cardpacks.example/pack1/pack1.html"));
        }
    }
}
