using System.Collections.Generic;
using App.Core;
using App.Widgets;
using Engine;
using Microsoft.Xna.Framework;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// One display profile (a MonoGame Game, never run) shared by the window tests.
    /// </summary>
    public sealed class WindowProfileFixture
    {
        public sealed class TestProfile : DisplayProfile
        {
            public TestProfile(string name = "HeartsWindowTests") : base(true, null, null, name, false, null, null)
            {
            }

            protected override bool a() { return true; }
            protected override bool B() { return true; }
            protected override bool C() { return true; }
            protected override void b() { }
            protected override void c() { }
            protected override void D() { }
            protected override void E() { }
            protected override void e() { }
            protected override void F() { }
            protected override void f() { }
            protected override void A(bool doUpdateAppTime) { }
            protected override bool A(in InputEvents.InputEvent ev) { return false; }
            protected override App.Menus.StartupSettings GetStartupSettings() { return null; }
            protected override bool d() { return true; }
        }

        public readonly TestProfile Profile = new TestProfile();

        /// <summary>A window manager opened as the game opens it (graphics created, open).</summary>
        public WindowManager OpenManager()
        {
            WindowManager manager = new WindowManager(Profile);
            manager.a(true);
            manager.k();
            return manager;
        }

        /// <summary>
        /// A mouse click at a point in layout units (the events carry fractions of the window).
        /// </summary>
        public bool Click(WindowManager manager, float x, float y)
        {
            float px = x / Profile.ScreenMetrics.a().W;
            float py = y / Profile.ScreenMetrics.a().H;
            manager.A(Pointer(InputEvents.InputKind.BJt, px, py));
            manager.A(Pointer(InputEvents.InputKind.BJU, px, py, true));
            return manager.A(Pointer(InputEvents.InputKind.BJU, px, py, false));
        }

        private static InputEvents.InputEvent Pointer(InputEvents.InputKind kind, float x, float y, bool down = false)
        {
            return new InputEvents.InputEvent { BJZ = kind, BJz = new Vector2(x, y), Bja = down };
        }
    }

    public class WindowTests : IClassFixture<WindowProfileFixture>
    {
        private sealed class RecordingScreen : Control
        {
            public readonly List<Button> Commands = new List<Button>();
            public readonly List<InputEvent> Events = new List<InputEvent>();
            public int Builds;

            public RecordingScreen(WindowManager manager) : base(manager)
            {
            }

            public override bool OnHostReady(WindowManager e)
            {
                Builds++;
                e.N().AddCollection("Screen" + Builds);
                return true;
            }
            public override void OnLoad() { }
            public override void OnData(object e) { }
            public override void OnRedraw() { }
            public override void OnEvent(InputEvent e) { Events.Add(e); }
            public override bool OnCommand(Button e, Button.ButtonSnapshot f)
            {
                Commands.Add(e);
                return true;
            }
        }

        private readonly WindowProfileFixture fixture;

        public WindowTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
        }

        private WindowManager OpenManager() => fixture.OpenManager();

        private Window OpenWindow(WindowManager manager, RecordingScreen screen, Window.WindowAnchor anchor = Window.WindowAnchor.TopLeft)
        {
            WindowWorkspace workspace = manager.N().AddCollection("Main");
            Window window = workspace.AddWindow("MainWin", new Window.WindowOptions
            {
                Placement = Window.WindowAnchor2.Standard,
                X = 100f,
                Y = 50f,
                Width = 200f,
                Height = 100f,
                Anchor = anchor
            });
            window.SetOwner(screen);
            return window;
        }

        private bool Click(WindowManager manager, float x, float y) => fixture.Click(manager, x, y);

        [Fact]
        public void ClickOnAButtonGivesItsCommandToTheWindowOwner()
        {
            WindowManager manager = OpenManager();
            RecordingScreen screen = new RecordingScreen(manager);
            Window window = OpenWindow(manager, screen);
            Button ok = window.Bm().A("Ok", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 10f, 20f, 80f, 30f);
            Button other = window.Bm().A("Other", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Other", 100f, 20f, 80f, 30f);

            Assert.Equal(110f, ok.Bounds.X);
            Assert.Equal(70f, ok.Bounds.Y);

            Assert.True(Click(manager, 130f, 80f));
            Assert.Equal(new[] { ok }, screen.Commands);
            Assert.False(manager.Input.IsDown);

            Click(manager, 5f, 5f);
            Assert.Equal(new[] { ok }, screen.Commands);
            Assert.NotSame(other, screen.Commands[0]);
        }

        [Fact]
        public void OptionsMakeTheTitleAndABackButtonThatCallsTheCloseHandler()
        {
            WindowManager manager = OpenManager();
            Window window = manager.N().AddCollection("Framed").AddWindow("Framed", new Window.WindowOptions
            {
                Width = 300f,
                Height = 200f,
                Anchor = Window.WindowAnchor.TopLeft,
                BWr = true,
                BWS = "Options",
                BWq = true,
                BWV = "Back"
            });
            Window closed = null;
            window.A(new Button.ContextHandler(w => closed = w));

            Assert.Equal("Options", window.FindButton("WIN_TITLE").GetText());
            Assert.Equal("Back", window.F().GetText());
            Assert.Null(window.H());

            Click(manager, window.F().Extent.X + 2f, window.F().Extent.Y + 2f);
            Assert.Same(window, closed);
        }

        [Fact]
        public void TheFramesBackButtonLiesOverTheWindowsContent()
        {
            WindowManager manager = OpenManager();
            Window window = manager.N().AddCollection("Listed").AddWindow("Listed", new Window.WindowOptions
            {
                Width = 300f,
                Height = 200f,
                Anchor = Window.WindowAnchor.TopLeft,
                BWq = true,
                BWV = "Back"
            });
            Window closed = null;
            window.A(new Button.ContextHandler(w => closed = w));
            window.Bm().A("List", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "List", 0f, 0f, 300f, 200f);

            Click(manager, window.F().Extent.X + 2f, window.F().Extent.Y + 2f);
            Assert.Same(window, closed);
        }

        [Fact]
        public void CentredWindowIsPlacedInTheMiddleOfTheScreenPastItsOffset()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager), Window.WindowAnchor.Centre);
            Size screen = fixture.Profile.ScreenMetrics.a();

            Assert.Equal(100f + (screen.W - 100f - 200f) / 2f, window.Bounds.X);
            Assert.Equal(50f + (screen.H - 50f - 100f) / 2f, window.Bounds.Y);
            Assert.Equal(200f, window.ad());
        }

        [Fact]
        public void EscapeClosesAQuestionWithItsNoAnswer()
        {
            WindowManager manager = OpenManager();
            List<WindowManager.DialogResult> results = new List<WindowManager.DialogResult>();
            manager.ShowQuestion(null, "Leave the game?", result => results.Add(result));
            Assert.True(manager.IsDialogOpen());

            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);

            Assert.False(manager.IsDialogOpen());
            Assert.Equal(new[] { WindowManager.DialogResult.No }, results);
        }

        [Fact]
        public void EscapeClosesAMessageWithOk()
        {
            WindowManager manager = OpenManager();
            WindowManager.DialogResult? got = null;
            manager.ShowMessage("Note", "Saved.", result => got = result);

            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);

            Assert.Equal(WindowManager.DialogResult.OK, got);
            Assert.False(manager.aN());
        }

        [Fact]
        public void ClickOnTheFirstDialogButtonAnswersYes()
        {
            WindowManager manager = OpenManager();
            WindowManager.DialogResult? got = null;
            manager.SetDialogButtons("Delete", "Keep");
            manager.ShowConfirm(null, "Delete the deck?", result => got = result);
            Button delete = manager.GetLastDialog().FindButton("DialogButton0");
            Assert.Equal("Delete", delete.GetText());

            Click(manager, delete.Extent.X + 2f, delete.Extent.Y + 2f);

            Assert.Equal(WindowManager.DialogResult.Yes, got);
            Assert.False(manager.IsDialogOpen());
        }

        /// <summary>Main menu links, blocked players, replay delete: the second answers Button2, Cancel and Escape None.</summary>
        [Fact]
        public void AThirdButtonTextAddsACancelThatLikeEscapeAnswersNone()
        {
            WindowManager manager = OpenManager();
            List<WindowManager.DialogResult> results = new List<WindowManager.DialogResult>();
            manager.SetButtonTexts("Home Page", "Forums", "Cancel");
            manager.ShowChoice("Visit", "Press a button:", result => results.Add(result));
            Assert.Equal("Cancel", manager.GetLastDialog().FindButton("DialogButton2").GetText());
            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);

            manager.SetDialogButtonTexts("Chat", "Invites", "Cancel");
            manager.ShowQuestion("Block Player", "Block a player?", result => results.Add(result));
            Button invites = manager.GetLastDialog().FindButton("DialogButton1");
            Click(manager, invites.Extent.X + 2f, invites.Extent.Y + 2f);

            Assert.Equal(new[] { WindowManager.DialogResult.None, WindowManager.DialogResult.Alternative }, results);
            Assert.Equal(WindowManager.DialogResult.Button2, results[1]);
        }

        /// <summary>A pressed drop-down list holds the pad but reads its own row until Confirm starts the pad's browsing.</summary>
        [Fact]
        public void APressedListReadsItsRowUntilThePadBrowses()
        {
            WindowManager manager = OpenManager();
            Button list = new Button(manager, "List", null, Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 0f, 0f, 100f, 100f);
            list.A(3, -1, new string[] { "a", "b", "c" });
            list.SetFocusable(true, true);
            list.SetValue<short>(2, button => { });
            list.Press();
            Assert.Same(list, manager.GetCaptureTarget());
            list.SetValue<short>(0, button => { });
            Assert.Equal(0, list.GetValueIndex());

            list.HandleEvent(new WindowManager.GamepadInput { Button = WindowManager.GamepadButton.Confirm, IsDown = false });
            Assert.True(manager.IsCapturing());
            Assert.Equal(manager.HighlightIndex, list.GetValueIndex());
        }

        /// <summary>Rules, tips, update notice: the texture names the text box; the last button closes (None).</summary>
        [Fact]
        public void ATextWindowTakesItsBoxTextureAndButtonsFromItsCounts()
        {
            WindowManager manager = OpenManager();
            manager.OpenDialog("Game Rules", null, "Rules.", "StdButtonBack2", 300f, 210f, 1, 0, false, null);
            Assert.Equal("OK", manager.GetLastDialog().FindButton("DialogButton0").GetText());
            Assert.NotNull(manager.GetDetailsBox());
            manager.CloseDialog();

            WindowManager.DialogResult? got = null;
            manager.SetDialogButtons("Go Online", "Ok");
            manager.ShowTextDialog("New Version Available", null, "Notes.", "MWIN_TEXBUT_DEFAULT", 550f, 200f, 1, 1, false, result => got = result);
            Assert.Null(manager.GetLastDialog().FindButton("DialogButton2", false));
            Button ok = manager.GetLastDialog().FindButton("DialogButton1");
            Click(manager, ok.Extent.X + 2f, ok.Extent.Y + 2f);

            Assert.Equal(WindowManager.DialogResult.None, got);
        }

        [Fact]
        public void TabMovesTheKeyboardFocusAndEnterPressesIt()
        {
            WindowManager manager = OpenManager();
            RecordingScreen screen = new RecordingScreen(manager);
            Window window = OpenWindow(manager, screen);
            Button first = window.Bm().A("First", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "1", 10f, 10f, 50f, 20f);
            Button second = window.Bm().A("Second", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "2", 70f, 10f, 50f, 20f);

            manager.HandleKey(KeyCode.Tab, true);
            Assert.Same(first, window.GetFocusedButton(false));
            manager.HandleKey(KeyCode.Tab, true);
            Assert.Same(second, window.GetFocusedButton(false));

            manager.HandleKey(KeyCode.Enter, true);
            manager.HandleKey(KeyCode.Enter, false);
            Assert.Equal(new[] { second }, screen.Commands);
        }

        [Fact]
        public void AClickedTextFieldKeepsTheTypedCharacters()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button name = window.Bm().A("Name", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 10f, 10f, 120f, 30f);

            Click(manager, name.Extent.X + 2f, name.Extent.Y + 2f);
            manager.HandleChar('A');
            manager.HandleChar('n');

            Assert.Equal("An", name.GetText());
        }

        /// <summary>Sign-up: the field the screen opens after checking the one left (a box shown between took the focus) takes the typed keys.</summary>
        [Fact]
        public void AFieldTheScreenOpensTakesTheTypedKeys()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button mail = window.Bm().A("Mail", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 10f, 10f, 120f, 30f);
            Button name = window.Bm().A("Name", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 10f, 50f, 120f, 30f);

            Click(manager, mail.Extent.X + 2f, mail.Extent.Y + 2f);
            manager.HandleChar('a');
            manager.ShowProgress(null, "Checking email...");
            manager.ap();
            name.CentreAndActivate();
            manager.HandleChar('b');

            Assert.Equal("a", mail.GetText());
            Assert.Equal("b", name.GetText());
        }

        [Fact]
        public void PadDownMovesTheFocusAndConfirmPressesIt()
        {
            WindowManager manager = OpenManager();
            RecordingScreen screen = new RecordingScreen(manager);
            Window window = OpenWindow(manager, screen);
            Button first = window.Bm().A("First", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "1", 10f, 10f, 50f, 20f);

            manager.HandleGamepad(new WindowManager.GamepadInput { Button = WindowManager.GamepadButton.DPadDown, IsDown = true });
            Assert.Same(first, window.GetFocusedButton(false));

            manager.HandleGamepad(new WindowManager.GamepadInput { Button = WindowManager.GamepadButton.A, IsDown = true });
            manager.HandleGamepad(new WindowManager.GamepadInput { Button = WindowManager.GamepadButton.A, IsDown = false });
            Assert.Equal(new[] { first }, screen.Commands);
        }

        [Fact]
        public void SwitchingScreensBuildsTheNewScreenAndRemovesTheOldOnesWorkspaces()
        {
            WindowManager manager = OpenManager();
            ScreenManager screens = new ScreenManager(fixture.Profile, manager);
            RecordingScreen menu = new RecordingScreen(manager);
            RecordingScreen options = new RecordingScreen(manager);
            Assert.True(screens.A(new ScreenId("MAIN"), menu));
            Assert.False(screens.A(new ScreenId("MAIN"), options));
            Assert.True(screens.A(new ScreenId("OPTS"), options));

            screens.A(new ScreenId("MAIN"), (object) null);
            Assert.True(screens.E());
            Assert.Equal(1, manager.N().collections.Count);

            screens.A(new ScreenId("OPTS"), (object) null);
            Assert.Equal(new ScreenId("OPTS"), screens.F());
            Assert.Equal(1, manager.N().collections.Count);
            Assert.Equal("Screen1", manager.N().collections[0].Name);

            Assert.True(screens.C());
            Assert.Equal(new ScreenId("MAIN"), screens.F());
            Assert.Equal(2, menu.Builds);
            Assert.False(screens.C());
        }

        [Fact]
        public void AClosedManagerTakesNoInputUntilReopened()
        {
            WindowManager manager = OpenManager();
            RecordingScreen screen = new RecordingScreen(manager);
            Window window = OpenWindow(manager, screen);
            Button ok = window.Bm().A("Ok", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 10f, 20f, 80f, 30f);
            manager.ShowMessage("Note", "Saved.", null);

            manager.P();
            Assert.False(manager.p());
            Assert.False(manager.IsDialogOpen());
            Assert.False(Click(manager, 130f, 80f));
            Assert.Empty(screen.Commands);

            manager.C(true);
            Click(manager, 130f, 80f);
            Assert.Equal(new[] { ok }, screen.Commands);
        }

        [Fact]
        public void ClipboardCutsTextToTheAskedLength()
        {
            Assert.False(Clipboard.A(""));
            Assert.True(Clipboard.A("Hearts log"));
            Assert.True(Clipboard.HasText());
            Assert.Equal("Heart", Clipboard.GetText(5));
            Assert.Equal("Hearts log", Clipboard.GetText(-1));
        }

        [Fact]
        public void ResettingAPanelKeepsItsButtonsForTheNextEntry()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button ok = window.GetPanel().A("Ok", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 10f, 10f, 80f, 30f);
            int count = window.GetPanel().Buttons.Count;

            window.GetPanel().Reset();
            window.GetPanel().Reset();

            Assert.Equal(count, window.GetPanel().Buttons.Count);
            Assert.Same(ok, window.FindButton("Ok"));
        }

        [Fact]
        public void OnlyAWindowWithABackgroundTextureGetsABackground()
        {
            WindowManager manager = OpenManager();
            Window overTable = manager.N().AddCollection("Table").AddWindow("SB_MainWin", new Window.WindowOptions { Width = 640f, Height = 480f, BWs = "MWIN_TEXBUT_DEFAULT", BWT = "MWIN_TEXBUT_NONE" });
            Window menu = manager.N().AddCollection("Menu").AddWindow("MainWin", new Window.WindowOptions { Width = 640f, Height = 480f, BWs = "MWIN_TEXBUT_DEFAULT", BWT = "MWIN_TEXBUT_DEFAULT" });

            Assert.Null(overTable.FindButton("WIN_BG", false));
            Assert.NotNull(menu.FindButton("WIN_BG", false));
        }

        [Fact]
        public void ALongSelectionStartsOnTheHoldersItemAndAClickedRowAnswersIt()
        {
            WindowManager manager = OpenManager();
            IntHolder chosen = new IntHolder(12);
            List<int> selected = new List<int>();
            WindowManager.DialogResult? got = null;
            manager.ShowChooser("CHOOSE PLAYER", null, 17, 4, 230f, 300f, (index, button) => "Player " + index, true, true, chosen,
                index => selected.Add(index), null, result => got = result);
            Button list = manager.GetDialogList();

            Assert.Equal(17, list.bx());
            Assert.Equal(12, list.GetSelectedIndex());
            Assert.Null(list.GetItemBounds(0));
            Dimension row = list.GetItemBounds(11).Value;

            Click(manager, row.X + 5f, row.Y + row.H / 2f);

            Assert.Equal(11, chosen.GetValue());
            Assert.Equal(new[] { 11 }, selected);
            Assert.Equal(WindowManager.DialogResult.Accept, got);
        }

        [Fact]
        public void AChosenRowsCallbackFindsTheListStillOpenAndMayDismissIt()
        {
            WindowManager manager = OpenManager();
            IntHolder language = new IntHolder(0);
            int applied = -1;
            // As the player screen's language list: its row handler closes the list at once only with a game pad in use.
            manager.ShowListDialog("Select a language", null, 5, -1, 200f, 150f, (index, button) => "Language " + index, true, true, language,
                index => { language.Set(index); if (manager.IsControllerActive()) manager.CloseDialog(); }, null,
                result => { if (result == WindowManager.DialogResult.Ok && manager.HasDialog()) { manager.DismissDialog(); applied = language.Get(); } });
            Dimension row = manager.GetDialogList().GetItemBounds(1).Value;

            Click(manager, row.X + 5f, row.Y + row.H / 2f);

            Assert.Equal(1, applied);
            Assert.False(manager.HasDialog());
        }

        [Fact]
        public void OpeningWithAnimationOffShowsTheWindowAtOnce()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            window.A(false, 0.1, false, 1f, false);
            Assert.True(window.IsVisible());
            Assert.Equal(1f, window.O());
        }

        [Fact]
        public void OpeningWithAnimationOnStartsClearAndFadesIn()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            window.A(true, 0.1);
            Assert.True(window.IsVisible());
            Assert.Equal(0f, window.O());
            Assert.True(window.IsBusy());
        }

        [Fact]
        public void LayingOutAgainKeepsTheWindowShown()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            window.Z();
            window.Y();
            window.aT();
            Assert.True(window.IsVisible());
        }

        private static Window OpenTitled(WindowManager manager, float y)
        {
            return manager.N().AddCollection("Titled").AddWindow("MainWin", new Window.WindowOptions
            {
                X = 0f,
                Y = y,
                Width = 640f,
                Height = 480f - y,
                Anchor = Window.WindowAnchor.TopLeft,
                ShowTitleBar = true,
                ShowBackButton = true,
                Title = "Log Entries",
                BackText = "Back",
                BWR = true,
                BWW = "Next"
            });
        }

        [Fact]
        public void TheTitleBandLiesAboveTheAreaAndTheContentStartsBelowIt()
        {
            WindowManager manager = OpenManager();
            float band = manager.M().BSw;
            Assert.True(band > 0f);
            Window window = OpenTitled(manager, band);
            window.B(0f, 0f);
            Button row = window.Bm().A("Row", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Row", 10f, 5f, 620f, 20f);
            Button title = window.FindButton("WIN_TITLE");

            Assert.Equal(0f, title.Extent.Y);
            Assert.Equal(band, title.Extent.H);
            Assert.Equal(band + 5f, row.Extent.Y);
            window.SetScrollOffset(0f, 0f);
            Assert.Equal(band + 5f, row.Extent.Y);
            Assert.True(window.F().Extent.Y + window.F().Extent.H <= band);
            Assert.True(window.H().Extent.X > window.F().Extent.X + window.F().Extent.W);
            Assert.Same(row, window.GetButtonAt(new Vector2(15f, band + 10f)));

            Window closed = null;
            window.A(new Button.ContextHandler(w => closed = w));
            Click(manager, window.F().Extent.X + 2f, window.F().Extent.Y + 2f);
            Assert.Same(window, closed);
        }

        [Fact]
        public void MaximisingKeepsTheBandOnScreen()
        {
            WindowManager manager = OpenManager();
            float band = manager.M().BSw;
            Window window = OpenTitled(manager, 100f);
            Button row = window.Bm().A("Row", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Row", 0f, 0f, 100f, 20f);

            window.Maximise();

            Assert.Equal(band, window.Area.Y);
            Assert.Equal(0f, window.yp.Y);
            Assert.Equal(0f, window.FindButton("WIN_TITLE").Extent.Y);
            Assert.Equal(band, row.Extent.Y);
        }

        /// <summary>Replay screen, sign-up checks, chat hint: a notice not modal leaves the window beneath its clicks.</summary>
        [Fact]
        public void ANoticeNotModalLetsAClickReachTheWindowBeneath()
        {
            WindowManager manager = OpenManager();
            RecordingScreen screen = new RecordingScreen(manager);
            Window window = OpenWindow(manager, screen);
            Button ok = window.Bm().A("Ok", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 10f, 20f, 80f, 30f);
            manager.TimedAlert("", "Please select a replay first.", 2d, false);

            Click(manager, 130f, 80f);

            Assert.Equal(new[] { ok }, screen.Commands);
            Assert.False(manager.IsModalOpen());
            fixture.Profile.Op = 0.5f;
            for (int frame = 0; frame < 8; frame++) manager.Update();
            fixture.Profile.Op = 0f;
            Assert.False(manager.IsDialogOpen());
        }

        /// <summary>Lobby chat hint, sign-up checks: a notice that fades out while a click on it made its workspace the active one closes.</summary>
        [Fact]
        public void ANoticeFadingOutWhileItsWorkspaceIsActiveCloses()
        {
            WindowManager manager = OpenManager();
            OpenWindow(manager, new RecordingScreen(manager));
            manager.TimedAlert("", "Press the Spacebar to start typing a chat message.", 1d, false);
            Click(manager, 320f, 200f);

            fixture.Profile.Op = 0.5f;
            for (int frame = 0; frame < 8; frame++) manager.Update();
            fixture.Profile.Op = 0f;
            Assert.False(manager.IsDialogOpen());
        }

        /// <summary>Options pages: a click on a segment of a choice selects that segment (the pointer's moves are no stick).</summary>
        [Fact]
        public void AClickOnASegmentSelectsThatSegment()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button layout = window.Bm().A("Layout", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 10f, 20f, 180f, 30f);
            layout.SetStrings(3, new[] { "Relaxed", "Neat", "Perfect" });

            foreach (int segment in new[] { 0, 2, 1 })
            {
                Click(manager, layout.Extent.X + 60f * segment + 30f, layout.Extent.Y + 15f);
                Assert.Equal(segment, layout.GetSelection());
            }
        }

        /// <summary>Statistics, avatar editor: the chosen tab is drawn twice as wide, and a click takes the tab drawn under it.</summary>
        [Fact]
        public void AClickOnATabSelectsTheTabDrawnUnderThePointer()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button tabs = window.Bm().A("Tabs", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 0f, 20f, 200f, 30f);
            tabs.SetStrings(4, new[] { "Range", "Month", "Year", "Games" });
            tabs.SetBorder(2f);

            Click(manager, tabs.Extent.X + 110f, tabs.Extent.Y + 15f);
            Assert.Equal(1, tabs.GetSelection());
            Click(manager, tabs.Extent.X + 130f, tabs.Extent.Y + 15f);
            Assert.Equal(2, tabs.GetSelection());
        }

        /// <summary>Shuffle method, country: the open list stays open under the pointer and its row follows it, also once the keys have scrolled it.</summary>
        [Fact]
        public void AClickOnARowOfAnOpenListPicksThatRow()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button list = window.Bm().A("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", " ", 10f, 10f, 180f, 20f);
            list.SetListStrings(new[] { "Afghanistan", "Albania", "Algeria", "American Samoa", "Andorra", "Angola", "Anguilla", "Antarctica" });
            list.SetValue<sbyte>(0, button => { });

            Click(manager, list.Extent.X + 20f, list.Extent.Y + 10f);
            manager.MovePointer(list.Extent.X + 20f, list.Extent.Y + 20f * 2 + 10f);
            manager.Update();
            Assert.True(list.IsListOpen());
            Click(manager, list.Extent.X + 20f, list.Extent.Y + 20f * 2 + 10f);
            Assert.Equal(2, list.GetSelectedIndex2());

            Click(manager, list.Extent.X + 20f, list.Extent.Y + 10f);
            manager.HandleKey(KeyCode.Down, true);
            manager.HandleKey(KeyCode.Down, false);
            Click(manager, list.Extent.X + 20f, list.Extent.Y + 20f * 2 + 10f);
            Assert.Equal(5, list.GetSelectedIndex2());
        }

        /// <summary>Update notice: the upgrade message (2nd argument) stands above the notes.</summary>
        [Fact]
        public void TheUpdateWindowShowsTheUpgradeMessageAboveTheNotes()
        {
            WindowManager manager = OpenManager();
            manager.ShowTextDialog("New Version Available", "Use the Customer Login page.", "Notes.", "MWIN_TEXBUT_DEFAULT", 550f, 200f, 1, 0, false, null);
            Assert.Equal("Use the Customer Login page.\n\nNotes.", manager.GetDetailsBox().GetText());
        }

        /// <summary>Boards: the scroll-bar list under the pointer scrolls by the wheel, not pressed, and the first click then picks the row drawn under the pointer.</summary>
        [Fact]
        public void TheWheelScrollsTheListUnderThePointer()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button list = window.Bm().A("Set", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 10f, 10f, 150f, 80f);
            list.A(20, -1, new WindowManager.DialogSelectHandler((index, button) => "Board " + index));
            list.SetFocusable(true, true);
            list.CE();
            manager.Update();
            float px = (list.Extent.X + 20f) / fixture.Profile.ScreenMetrics.a().W, py = (list.Extent.Y + 20f) / fixture.Profile.ScreenMetrics.a().H;
            manager.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJt, BJz = new Vector2(px, py) });
            manager.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.MouseWheel, BJz = new Vector2(px, py), BjA = -2 });
            Assert.Equal(2f, list.GetScrollOffset());
            Click(manager, list.Extent.X + 20f, list.Extent.Y + 2f);
            Assert.Equal(2, list.GetValueIndex());
        }

        /// <summary>Table bar (replay): without an offset the row is spread between its first and last button, which stay.</summary>
        [Fact]
        public void ARowWithoutOffsetSpreadsBetweenItsEnds()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button clock = window.Bm().A("Clock", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "1", 10f, 10f, 20f, 20f);
            Button chat = window.Bm().A("Chat", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "2", 10f, 10f, 40f, 20f);
            Button menu = window.Bm().A("Menu", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "3", 150f, 10f, 40f, 20f);
            window.A(new List<Button> { clock, chat, menu }, true, false, null);
            Assert.Equal(new[] { 10f, 70f, 150f }, new[] { clock.Bounds2.X, chat.Bounds2.X, menu.Bounds2.X });
        }

        /// <summary>Table bar (replay): the hand buttons, handed on as an array, are centred as one block on their centred panel.</summary>
        [Fact]
        public void AnArrayOfButtonsIsCentredAsOneBlock()
        {
            WindowManager manager = OpenManager();
            Window window = OpenWindow(manager, new RecordingScreen(manager));
            Button first = window.Bm().A("First", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<<<", 30f, 10f, 40f, 20f);
            Button last = window.Bm().A("Last", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">>>", 90f, 10f, 40f, 20f);
            window.A(new[] { first, last }, true, false);
            float left = (window.Size.W - 100f) / 2f;
            Assert.Equal(new[] { left, left + 60f }, new[] { first.Bounds2.X, last.Bounds2.X });
        }

        /// <summary>A question dialog takes Enter on its first button; a chooser, after the release of the click that opened it, on its list's row.</summary>
        [Fact]
        public void EnterAnswersAnOpenDialog()
        {
            WindowManager manager = OpenManager();
            WindowManager.DialogResult? got = null;
            manager.ShowQuestion(null, "This will end the current game. Continue?", result => got = result);
            manager.HandleKey(KeyCode.Enter, true);
            manager.HandleKey(KeyCode.Enter, false);
            Assert.Equal(WindowManager.DialogResult.BSO, got);

            List<int> selected = new List<int>();
            manager.ShowChooser("Menu", null, 5, -1, 200f, 150f, (index, button) => "Item " + index, true, true, new IntHolder(2), index => selected.Add(index), null, result => got = result);
            manager.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJU, BJz = new Vector2(0.99f, 0.99f), Bja = false });
            manager.HandleKey(KeyCode.Enter, true);
            manager.HandleKey(KeyCode.Enter, false);
            Assert.Equal(new[] { 2 }, selected);
            Assert.False(manager.IsDialogOpen());
        }
    }
}
