using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using App.Widgets;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// The online chat's canned-text pop-up in the window toolkit, fed with the shipped texts.
    /// </summary>
    public class NetworkChatTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowProfileFixture fixture;

        private readonly List<string> sent = new List<string>();

        public NetworkChatTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The game's chat text loader (the main menu's) reading Assets/ from the repository root.
        /// </summary>
        private static string[] ShippedTexts(string name)
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Assets", "Common", "ChatTexts"))) root = Path.GetDirectoryName(root);
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(root);
            try
            {
                Screens.MainMenu menu = (Screens.MainMenu)RuntimeHelpers.GetUninitializedObject(typeof(Screens.MainMenu));
                return menu.i().a(name);
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        private WindowManager Open(ChatSession chat)
        {
            WindowManager manager = fixture.OpenManager();
            chat.A(kind => new List<string> { "Bob" }, ShippedTexts, null, item => { sent.Add(item.Bnr); return true; }, null);
            chat.A(true, false);
            Assert.True(chat.A(manager, ChatSession.PopupPlacement.Bnt, null, null, false, false));
            return manager;
        }

        private Button ChatButton(WindowManager manager, float x)
        {
            Engine.Size screen = fixture.Profile.ScreenMetrics.a();
            Window window = manager.N().AddCollection("Table" + x).AddWindow("Table", new Window.WindowOptions { Placement = Window.WindowAnchor2.Standard, X = 0f, Y = 0f, Width = screen.W, Height = screen.H });
            return window.Bm().A("Chat", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", x, screen.H - 40f, 80f, 30f);
        }

        private static Engine.Dimension Popup(WindowManager manager)
        {
            return manager.GetLastDialog().GetDimension();
        }

        [Fact]
        public void ThePopUpOpensScaledJustAboveItsButton()
        {
            ChatSession chat = new ChatSession();
            WindowManager manager = fixture.OpenManager();
            chat.A(kind => null, ShippedTexts, null, item => true, null);
            Button right = ChatButton(manager, fixture.Profile.ScreenMetrics.a().W - 100f);
            Assert.True(chat.A(right, ChatSession.PopupPlacement.Bnt, new Microsoft.Xna.Framework.Vector2(.7f), null, false, false));
            Assert.Equal(right.GetScreenBounds().Right, Popup(manager).Right, 2);
            Assert.Equal(right.GetScreenBounds().Y - 5f, Popup(manager).Bottom, 2);
            Assert.Equal(.7f, manager.GetDialogList().TextScaleY);

            chat.A();
            Button left = ChatButton(manager, 20f);
            Assert.True(chat.A(left, ChatSession.PopupPlacement.Bnt, null, null, false, false));
            Assert.Equal(5f, Popup(manager).X, 2);
            Assert.Equal(1f, manager.GetDialogList().TextScaleY);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void KeepHoldsTheButtonsAreaForTheNextPages(bool keep)
        {
            ChatSession chat = new ChatSession();
            WindowManager manager = fixture.OpenManager();
            chat.A(kind => null, ShippedTexts, null, item => true, null);
            Button button = ChatButton(manager, fixture.Profile.ScreenMetrics.a().W - 100f);
            float right = button.GetScreenBounds().Right;
            Assert.True(chat.A(button, ChatSession.PopupPlacement.Bnt, null, null, false, keep));
            button.SetBounds(button.x().X - 50f, button.x().Y, 80f, 30f);

            Click(manager, 5);
            Assert.Equal("Yes", Item(manager, 0));
            Assert.Equal(keep ? right : right - 50f, Popup(manager).Right, 2);
        }

        private static string Item(WindowManager manager, int index)
        {
            return manager.GetDialogList().GetEntryText(index);
        }

        private void Click(WindowManager manager, int index)
        {
            Engine.Dimension row = manager.GetDialogList().GetItemBounds(index).Value;
            fixture.Click(manager, row.X + 5f, row.Y + row.H / 2f);
        }

        [Fact]
        public void ThePopUpShowsTheCannedTextsAndHandsOnTheOneChosen()
        {
            ChatSession chat = new ChatSession();
            WindowManager manager = Open(chat);
            Assert.Equal("Hi!", Item(manager, 0));
            Assert.Equal("Replies >", Item(manager, 5));

            Click(manager, 5);
            Assert.Equal("Yes", Item(manager, 0));
            Click(manager, 0);

            Assert.Equal(new[] { "Yes" }, sent);
            Assert.False(chat.a());
            Assert.False(manager.IsDialogOpen());
        }

        [Fact]
        public void EscapeGoesBackAPageThenCloses()
        {
            ChatSession chat = new ChatSession();
            WindowManager manager = Open(chat);
            Click(manager, 6);
            Assert.Equal("Hi Bob!", Item(manager, 0));

            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);
            Assert.Equal("Hi!", Item(manager, 0));

            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);
            Assert.False(chat.a());
            Assert.False(manager.IsDialogOpen());
            Assert.Empty(sent);
        }

        private void Tap(WindowManager manager, Button button)
        {
            Engine.Dimension area = button.GetScreenBounds();
            fixture.Click(manager, area.X + area.W / 2f, area.Y + area.H / 2f);
        }

        /// <summary>
        /// The in-game Chat Settings window: a placement chosen goes into the player's options at
        /// once, Info. shows the help, and Back closes the window and hands the settings on.
        /// </summary>
        [Fact]
        public void ChatSettingsChangeThePlayersOptionsAndBackClosesThem()
        {
            WindowManager manager = fixture.OpenManager();
            Game.MultiplayerSession2.Options options = new Game.MultiplayerSession2.Options();
            options.SetDefault();
            int closed = 0;
            Account.ChatSettingsMenu menu = new Account.ChatSettingsMenu(manager, null, options, false, changed => { }, () => closed++);
            App.Boards.ChatSettingsPanel panel = (App.Boards.ChatSettingsPanel)typeof(Account.ChatSettingsMenu).GetField("_menuScreen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(menu);

            Tap(manager, panel.PlaceLabel);
            Assert.Equal(Game.MultiplayerSession2.Options.ChatPlaceSetting.ListsOnly, options.ChatPlacePlay);

            Tap(manager, panel.ChatSettingsWindow.HelpButton());
            Assert.True(manager.IsDialogOpen());
            manager.CloseDialog();
            Tap(manager, panel.ChatSettingsWindow.GetBackButton());
            Assert.Equal(1, closed);
        }

        /// <summary>
        /// The table's Chat Settings (the in-game menu's, ClientSession.a): closing them places the
        /// table chat again for play, as the lobby's place its chat, so a placement chosen shows at once.
        /// </summary>
        [Fact]
        public void TheTablesChatSettingsPlaceItsChatWhenTheyClose()
        {
            WindowManager manager = fixture.OpenManager();
            Game.MultiplayerSession2.Options options = new Game.MultiplayerSession2.Options();
            options.SetDefault();
            // Where the window's Back stands (the same window the table opens).
            Account.ChatSettingsMenu probe = new Account.ChatSettingsMenu(manager, null, options, false, changed => { }, () => { });
            Button back = ((App.Boards.ChatSettingsPanel)typeof(Account.ChatSettingsMenu).GetField("_menuScreen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(probe)).ChatSettingsWindow.GetBackButton();
            Engine.Dimension area = back.GetScreenBounds();
            Tap(manager, back);

            bool? placed = null;
            Game.ClientSession session = new Game.ClientSession(fixture.Profile, null, null, manager, null, null, () => options, null, null, null);
            session.A(null, null, null, null, (s, forced) => placed = forced, null, null, null, null, null, null, null, null, null, null, null);
            session.a((Button)null);
            Assert.Null(placed);
            fixture.Click(manager, area.X + area.W / 2f, area.Y + area.H / 2f);
            Assert.True(placed);
        }

        /// <summary>
        /// The online status box, once ready, fades away frame by frame when asked to hide.
        /// </summary>
        [Fact]
        public void TheReadyStatusBoxFadesOutWhenAskedToHide()
        {
            Game.MessagePanel panel = new Game.MessagePanel(fixture.Profile, null, new Game.MultiplayerSession("Alice"), (Account.NetworkController)RuntimeHelpers.GetUninitializedObject(typeof(Account.NetworkController)), null, 0);
            Game.MessagePanel.PanelState state = panel.GetState();
            state.window = fixture.OpenManager();
            state.isReady = true;
            float frameTime = fixture.Profile.Op;
            fixture.Profile.Op = 0.5f;
            try
            {
                panel.SetShowing(false, false);
                Assert.True(panel.IsShowing());
                for (int frame = 0; frame < 4; frame++)
                {
                    panel.ProcessPendingActions(out _);
                }
                Assert.False(panel.IsShowing());
            }
            finally
            {
                fixture.Profile.Op = frameTime;
            }
        }
    }
}
