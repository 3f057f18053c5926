using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Account;
using App.Core;
using CardsCore;
using Game;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// Two table sessions of the game over loopback (127.0.0.1 only): player 0 hosts, player 1 joins.
    /// </summary>
    public class NetworkSessionTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowProfileFixture fixture;

        public NetworkSessionTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
        }

        private sealed class Table : IDisposable
        {
            public readonly ClientSession Host;

            public readonly ClientSession Guest;

            public readonly List<ClientSession.MessageArgs> HostGame = new List<ClientSession.MessageArgs>();

            public readonly List<ClientSession.MessageArgs> GuestGame = new List<ClientSession.MessageArgs>();

            private readonly DisplayProfile clock;

            /// <summary>
            /// The guest dials the host with the key the two seats share (the host's, or its own
            /// before it has heard of the host's game). A display given is the tables' own (its screen
            /// area too); without one only a clock is made.
            /// </summary>
            public Table(bool keyOfThisGame, TextRenderer text = null, DisplayProfile display = null)
            {
                // Only the clock of the display is used; the window itself is never made.
                clock = display ?? (DisplayProfile)RuntimeHelpers.GetUninitializedObject(typeof(App.Menus.HeartsForm));
                GC.SuppressFinalize(clock);
                Host = new ClientSession(clock, null, text, null, null, null, null, null, null, null);
                Guest = new ClientSession(clock, null, text, null, null, null, null, null, null, null);
                Host.Setup(NetworkMessages.GameType.Private, false, Seats(true), 0, 0, true);
                Guest.Setup(NetworkMessages.GameType.Private, false, Seats(false), 1, 0, false);
                Host.SetMessageHandlers((direct, mode, args) => { HostGame.Add(args); return true; }, null);
                Guest.SetMessageHandlers((direct, mode, args) => { GuestGame.Add(args); return true; }, null);
                Assert.True(Host.h().Start(0, false));
                Assert.True(Guest.h().Start(0, false));
                string key = (keyOfThisGame ? Host : Guest).A((sbyte)1, (sbyte)0);
                Guest.h().GetNetManager().Connect("127.0.0.1", Host.h().GetNetManager().LocalPort, key);
            }

            private static ClientSession.PlayerSlot[] Seats(bool named)
            {
                return new[] { "Alice", "Bob" }.Select((name, i) => new ClientSession.PlayerSlot
                {
                    Id = new NetworkMessages.PlayerId(1, (ushort)(i + 10)),
                    Statistics = new ClientSession.PlayerRankingEntry { ByY = named ? name : null }
                }).ToArray();
            }

            public bool Run(Func<bool> done)
            {
                return NetworkTests.PollUntil(done, () => { clock.oj += 0.05; clock.Op = 0.05f; Host.p(); Guest.p(); });
            }

            public static string Text(ClientSession.MessageArgs line)
            {
                return Encoding.UTF8.GetString(line.Data);
            }

            public void Dispose()
            {
                Host.h().Destroy();
                Guest.h().Destroy();
            }
        }

        /// <summary>
        /// In a ranked room every player has the account user id ("_A"), so a table finds its own
        /// seat by the player's name; elsewhere by the local player's id.
        /// </summary>
        [Fact]
        public void ATableFindsItsOwnSeatByNameInARankedRoomAndByIdElsewhere()
        {
            NetworkMessages.PlayerId bob = new NetworkMessages.PlayerId(3, NetworkMessages.AdminUserId);
            Assert.True(ClientSession.IsLocalSeat(bob, "Bob", 1234, "Bob"));
            Assert.False(ClientSession.IsLocalSeat(bob, "Alice", 1234, "Bob"));
            Assert.False(ClientSession.IsLocalSeat(bob, null, 1234, "Bob"));
            Assert.True(ClientSession.IsLocalSeat(new NetworkMessages.PlayerId(1, 1234), "Bob", 1234, "Bob"));
            Assert.False(ClientSession.IsLocalSeat(new NetworkMessages.PlayerId(1, 99), "Bob", 1234, "Bob"));
        }

        [Fact]
        public void TableSessionsSeatThePlayerAndCarryChatAndCardsBothWays()
        {
            using (Table table = new Table(true))
            {
                Assert.True(table.Run(() => table.Guest.a((sbyte)0) == "Alice" && table.Host.b((sbyte)1, false)));
                Assert.Equal("Bob", table.Guest.a((sbyte)1));

                Assert.True(table.Guest.SendChatText(false, -1, -1, "Hello table", null));
                Assert.True(table.Run(() => table.Host.ChatLines.Any(l => l.Sender == 1 && Table.Text(l) == "Hello table")
                    && table.Guest.ChatLines.Any(l => l.Sender == 1 && Table.Text(l) == "Hello table")));

                ProtocolHelper.CardPlay card = new ProtocolHelper.CardPlay { Turn = 1, Seat = 1, Card = new CardBasic(Cards.Suit.Hearts, Cards.Rank.Unset + 3) };
                Assert.True(table.Guest.PostMessage(NetworkMessages.BuildPacket(card, (byte)ProtocolHelper.MessageType.Message11)));
                Assert.True(table.Run(() => table.HostGame.Count > 0));
                Assert.Equal(1, table.HostGame[0].Sender);
                Assert.Equal(1, NetworkMessages.DeserializeObject<ProtocolHelper.CardPlay>(table.HostGame[0].Data).Seat);

                card.Seat = 0;
                Assert.True(table.Host.SendMessageToPlayer(1, NetworkMessages.BuildPacket(card, (byte)ProtocolHelper.MessageType.Message11)));
                Assert.True(table.Run(() => table.GuestGame.Count > 0));
                Assert.Equal(0, table.GuestGame[0].Sender);
                Assert.Equal(Cards.Suit.Hearts, NetworkMessages.DeserializeObject<ProtocolHelper.CardPlay>(table.GuestGame[0].Data).Card.Suit);
            }
        }

        private static void Key(ClientSession session, InputEvents.InputKind kind, KeyCode key, char c = '\0')
        {
            session.A(new InputEvents.InputEvent { BJZ = kind, Key = key, BjC = c });
        }

        /// <summary>
        /// Line i of a table chat: speaker, text and whether it is drawn highlighted.
        /// </summary>
        private static (string, string, bool) Line(ChatPanel chat, int i)
        {
            object line = ((System.Collections.IList)typeof(ChatPanel).GetField("lines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chat))[i];
            return (chat.GetLineName(i), chat.GetLineText(i), (bool)line.GetType().GetField("IsUpdated").GetValue(line));
        }

        [Fact]
        public void ALineTypedIntoTheTableChatIsShownAtTheOtherSeatWithItsSpeakerAndHighlight()
        {
            using (Table table = new Table(true))
            {
                Assert.True(table.Run(() => table.Guest.a((sbyte)0) == "Alice" && table.Host.b((sbyte)1, false)));
                table.Host.O();
                table.Guest.O();

                Key(table.Guest, InputEvents.InputKind.BJv, KeyCode.nM);
                foreach (char c in "Hi all")
                {
                    Key(table.Guest, InputEvents.InputKind.BJy, default(KeyCode), c);
                }
                Key(table.Guest, InputEvents.InputKind.BJv, KeyCode.mJ);
                Assert.True(table.Run(() => table.Host.i().GetLineCount() == 1 && table.Guest.i().GetLineCount() == 1));
                Assert.Equal(("Bob", "Hi all", false), Line(table.Host.i(), 0));
                Assert.Equal(("Bob", "Hi all", true), Line(table.Guest.i(), 0));

                Assert.True(table.Host.SendChatText(true, -1, -1, "Alice has won the game.", null));
                Assert.True(table.Run(() => table.Guest.i().GetLineCount() == 2));
                Assert.Equal(("Alice", "Alice has won the game.", true), Line(table.Guest.i(), 1));

                table.Guest.A(true, -1, -1, "Connected to Alice.");
                Assert.Equal(((string)null, "Connected to Alice.", true), Line(table.Guest.i(), 2));
            }
        }

        /// <summary>
        /// With the chat placed at the avatars (the default), a line from the other seat stands in that
        /// seat's speech bubble until its time is up (the session's update pass ticks the bubbles).
        /// </summary>
        [Fact]
        public void ALineFromTheOtherSeatStandsInItsSpeechBubbleUntilItsTimeIsUp()
        {
            using (GfxFixture gfx = new GfxFixture())
            {
                TextRenderer text = new TextRenderer(gfx.Profile, new TextRenderer.FontSettings("DejaVuSans") { FontSize = 24 });
                Assert.True(text.LoadFont());
                using Table table = new Table(true, text);
                Assert.True(table.Run(() => table.Guest.a((sbyte)0) == "Alice" && table.Host.b((sbyte)1, false)));
                table.Host.O();
                table.Host.i().a(false, table.Host.D());
                App.Cameras.SpeechBubble bob = table.Host.GetSpeechBubble(1, false);
                Assert.True(table.Guest.SendChatText(false, -1, -1, "Hi all", null));
                Assert.True(table.Run(() => bob.HasSegments()));
                Assert.True(table.Run(() => { table.Host.Q(); return !bob.HasSegments(); }));
            }
        }

        [Fact]
        public void TheTablesChatButtonOpensTheCannedTextsAndTheOneChosenReachesTheOtherSeat()
        {
            // The table chats read the shipped canned texts (Assets/) when they are made.
            string root = AppContext.BaseDirectory;
            while (!System.IO.Directory.Exists(System.IO.Path.Combine(root, "Assets"))) root = System.IO.Path.GetDirectoryName(root);
            string previous = System.IO.Directory.GetCurrentDirectory();
            System.IO.Directory.SetCurrentDirectory(root);
            Table made;
            try
            {
                made = new Table(true);
            }
            finally
            {
                System.IO.Directory.SetCurrentDirectory(previous);
            }
            using (Table table = made)
            {
                Assert.True(table.Run(() => table.Guest.a((sbyte)0) == "Alice" && table.Host.b((sbyte)1, false)));
                table.Host.O();
                table.Guest.O();
                System.Threading.Thread.Sleep(1100);
                table.Guest.Q();

                App.Widgets.WindowManager manager = fixture.OpenManager();
                App.Widgets.Window window = manager.N().AddCollection("Main").AddWindow("Win", new App.Widgets.Window.WindowOptions { Placement = App.Widgets.Window.WindowAnchor2.Standard, Width = 400f, Height = 300f });
                App.Widgets.Button chatButton = window.GetFactory().AddButton("Chat", App.Widgets.Button.ButtonKind.Word, "Back4", "Chat", 15f, 250f, 80f, 30f);
                table.Guest.A(chatButton, false);
                Assert.Equal("Hello", manager.GetDialogList().GetEntryText(0));
                Engine.Dimension row = manager.GetDialogList().GetItemBounds(0).Value;
                fixture.Click(manager, row.X + 5f, row.Y + row.H / 2f);

                Assert.True(table.Run(() => table.Host.i().GetLineCount() == 1));
                Assert.Equal(("Bob", "Hello", false), Line(table.Host.i(), 0));
            }
        }

        /// <summary>
        /// The face button opens the table chat's face panel; a face clicked on it (pressed and
        /// released, as the table hands on its input) closes the panel and is sent to both seats.
        /// </summary>
        [Fact]
        public void AFacePickedOnTheTablesFacePanelClosesItAndReachesTheOtherSeat()
        {
            using (Table table = new Table(true, null, fixture.Profile))
            {
                Assert.True(table.Run(() => table.Guest.a((sbyte)0) == "Alice" && table.Host.b((sbyte)1, false)));
                table.Host.O();
                table.Guest.O();

                App.Widgets.WindowManager manager = fixture.OpenManager();
                App.Widgets.Window window = manager.N().AddCollection("Main").AddWindow("Win", new App.Widgets.Window.WindowOptions { Placement = App.Widgets.Window.WindowAnchor2.Standard, Width = 400f, Height = 300f });
                App.Widgets.Button faces = window.GetFactory().AddButton("Faces", App.Widgets.Button.ButtonKind.Word, "Back4", "", 185f, 250f, 30f, 30f);
                table.Guest.b(faces);
                // The panel stands above the button: just over the button's centre is the middle
                // face of its bottom row.
                Engine.Dimension area = fixture.Profile.ScreenArea;
                foreach (bool down in new[] { true, false })
                {
                    table.Guest.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJU, BJz = new Microsoft.Xna.Framework.Vector2(faces.ah() / area.W, (faces.aI() - 20f) / area.H), Bja = down });
                }

                Assert.False(table.Guest.i().GetEmoticons().IsOpen());
                Assert.True(table.Run(() => table.Host.i().GetLineCount() == 1 && table.Guest.i().GetLineCount() == 1));
                Assert.Equal(("Bob", App.Cameras.EmoticonPanel.EmoticonToText((App.Cameras.EmoticonPanel.Emoticon)12), false), Line(table.Host.i(), 0));
            }
        }

        /// <summary>
        /// The host's table starts and greets the guest while the guest's connection is still the
        /// lobby's (which drops the table's messages); once the guest's table takes the connection
        /// the host's next ping brings the initial message again, so the guest is seated.
        /// </summary>
        [Fact]
        public void AGuestWhoseTableStartsAfterTheHostsGreetingIsStillSeated()
        {
            using (Table table = new Table(true))
            {
                List<NetworkMessages.NetworkPacket> lobby = new List<NetworkMessages.NetworkPacket>();
                table.Guest.h().SetHandlers(null, null, (peer, address) => table.Guest.A(peer, address), null, (peer, packet) => lobby.Add(packet));
                Assert.True(table.Run(() => lobby.Count > 0));
                table.Guest.h().Create();
                Assert.True(table.Run(() => table.Guest.a((sbyte)0) == "Alice" && table.Host.b((sbyte)1, false)));
                Assert.False(table.Host.HasLeft(1));
            }
        }

        [Fact]
        public void HostRefusesAGuestWithTheKeyOfAnotherGame()
        {
            using (Table table = new Table(false))
            {
                Assert.False(table.Run(() => table.Host.C((sbyte)1).Peer != null));
                Assert.Equal(0, table.Guest.h().GetPeerCount());
                Assert.Null(table.Guest.a((sbyte)0));
            }
        }

        [Fact]
        public void HostTrackerNoticesAGuestThatDrops()
        {
            using (Table table = new Table(true))
            {
                Assert.True(table.Run(() => table.Host.b((sbyte)1, false)));
                table.Guest.h().Destroy();
                // Without a network the host does not try to reach the dropped guest again.
                bool online = table.Host.G(false);
                Assert.Equal(online, table.Run(() => table.Host.ChatLines.Any(l => Table.Text(l) == "Trying to connect to Bob...")));
                // After its reconnection window the tracker gives the guest up.
                Assert.Equal(online, table.Run(() => table.Host.HasLeft(1)));
            }
        }

        [Fact]
        public void TheTablesPlayersListShowsEverySeatWithTheScreensColumn()
        {
            using (Table table = new Table(true))
            {
                App.Widgets.WindowManager manager = fixture.OpenManager();
                App.Widgets.Window window = manager.N().AddCollection("Main").AddWindow("Win", new App.Widgets.Window.WindowOptions { Placement = App.Widgets.Window.WindowAnchor2.Standard, Width = 400f, Height = 300f });
                App.Menus.ChatSource list = window.GetFactory().AddList("Players", "Back4", 15f, 50f, 355f, 225f);
                table.Host.A((sbyte)1, (session, id, source) => source.A(6, 15, true), (session, id, source, row, column) => row < 0 ? "Wins" : "3");
                table.Host.A(list);
                Assert.True(table.Run(() => table.Host.b((sbyte)1, false)));

                Assert.Equal(2, list.GetRowCount());
                Assert.Equal("Alice", list.GetCellText(0, 1));
                Assert.Equal("Host", list.GetCellText(0, 4));
                Assert.Equal("Bob", list.GetCellText(1, 1));
                Assert.Equal("3", list.GetCellText(1, 6));
            }
        }

        [Fact]
        public void AGuestsLeaveRequestGoesThroughTheHostAndLeavingByAgreementIsNoQuit()
        {
            using (Table table = new Table(true))
            {
                Assert.True(table.Run(() => table.Host.b((sbyte)1, false) && table.Guest.a((sbyte)0) == "Alice"));
                Assert.True(table.Host.HandleGameStart(0, null));
                table.Guest.B(false, true);
                Assert.True(table.Run(() => table.Host.ao()));

                table.Host.B(true, true);
                Assert.True(table.Run(() => table.Host.HasLeft(1)));
                Assert.Contains(table.Host.ChatLines, l => Table.Text(l) == "Bob may leave the game.");
                Assert.Empty(table.Host.aE());
            }
        }

        [Fact]
        public void AGuestQuittingTheStartedGameGoesIntoTheHostsResults()
        {
            using (Table table = new Table(true))
            {
                Assert.True(table.Run(() => table.Host.b((sbyte)1, false) && table.Guest.a((sbyte)0) == "Alice"));
                Assert.True(table.Host.HandleGameStart(0, null));
                table.Guest.LeaveLocal(ClientSession.DisconnectReason.Quit);
                Assert.True(table.Run(() => table.Host.HasLeft(1)));
                ClientSession.PlayerEntry result = Assert.Single(table.Host.aE());
                Assert.Equal((sbyte)ClientSession.DisconnectReason.Quit, result.IDs);
                Assert.Equal("1_11", result.IDPlayer);
            }
        }

        /// <summary>
        /// A ranked game is over at the host (PreMpGameController.SubmitGameResultsAsync): the host's
        /// lobby session sends the table's three scores to the account server, the stand-in keeps the
        /// game with its players best first, and every seat of the table gets its ranking back.
        /// </summary>
        [Fact]
        public void TheHostOfARankedGameSendsItsResultToTheAccountServer()
        {
            string before = Environment.GetEnvironmentVariable("HEARTS_SERVER");
            Environment.SetEnvironmentVariable("HEARTS_SERVER", "127.0.0.1");
            Account.LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            ProgramRegistry.Register(ProgramRegistry.ProgramId.Hearts, 3.22f);
            NetworkMessages.Room room = new NetworkMessages.Room("Hearts", NetworkMessages.GameType.Competitive);
            Servers.AccountServer server = new Servers.AccountServer();
            ClientSession table = null;
            try
            {
                Assert.True(server.Start());
                App.Widgets.WindowManager windows = fixture.OpenManager();
                App.Menus.LaunchManager modules = new App.Menus.LaunchManager(fixture.Profile, "Hearts", 3.22f, null);
                NetworkAccount alice = new NetworkAccount(fixture.Profile, modules);
                Assert.True(alice.CreateAccount(NetworkAccount.AccountType.Guest, "Alice", "secret1", null, "alice@example.com", "GB", null, 1));
                // The lobby's controller only holds the text renderer until it draws (an empty one, never finalised).
                TextRenderer renderer = (TextRenderer)RuntimeHelpers.GetUninitializedObject(typeof(TextRenderer));
                GC.SuppressFinalize(renderer);
                MultiplayerSession2 lobby = new MultiplayerSession2(fixture.Profile, modules, null, new Account2(fixture.Profile, modules, null, "Alice", alice, "Alice", 42, null),
                    null, 0, null, 0, 3.22f, room, 0, "Alice", "GB", null, null, null, true, 
                    renderer,
                    windows, null, null, null, null, null, null, null, null, null, 0, 0, null, null, null, null, null);
                table = lobby.GetPreGame();
                // In a ranked room every player has the account user id.
                table.Setup(NetworkMessages.GameType.Competitive, true, new[] { "Alice", "Bob", "Carol" }.Select((name, i) => new ClientSession.PlayerSlot
                {
                    Id = new NetworkMessages.PlayerId((ushort)(i + 1), NetworkMessages.AdminUserId),
                    Statistics = new ClientSession.PlayerRankingEntry { ByY = name }
                }).ToArray(), 0, 0, true);

                Assert.True(lobby.SubmitScoresAsync("10000000000", new short[] { 30, 5, 17, 0 }, null, null, true).Result);
                NetworkAccount.RoomRanking ranking = new NetworkAccount.RoomRanking { Room = room };
                Assert.True(AccountService.LoadGames("Bob", ranking, out string error), error);
                NetworkAccount.RankingEntry[] game = Assert.Single(ranking.Records).Entries;
                Assert.Equal(new[] { "Bob", "Carol", "Alice" }, Array.ConvertAll(game, entry => entry.Name));
                Assert.All(new sbyte[] { 0, 1, 2 }, seat => Assert.NotNull(table.a(seat, true).Ranking));
            }
            finally
            {
                table?.h().Destroy();
                server.Dispose();
                Environment.SetEnvironmentVariable("HEARTS_SERVER", before);
            }
        }
    }
}
