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
            Assert.True(chat.A(manager, ChatSession.cln.Bnt, null, null, false, false));
            return manager;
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
    }
}
