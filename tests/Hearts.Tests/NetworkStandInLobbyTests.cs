using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Reflection;
using Account;
using App.Core;
using App.Widgets;
using Game;
using Servers;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// Lobby sessions of the game logged in to the lobby stand-in on 127.0.0.1, as the program's
    /// login worker drives them: login, then one Tick a frame.
    /// </summary>
    public class NetworkStandInLobbyTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowProfileFixture fixture;

        public NetworkStandInLobbyTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
        }

        internal sealed class Client : IDisposable
        {
            public readonly MultiplayerSession Session;

            public readonly List<string> Chat = new List<string>();

            private readonly ClientSession table = new ClientSession(null, null, null, null, null, null, null, null, null, null);

            public Client(string name, ushort userId, MultiplayerSession2.Options options = null, NetworkMessages.Room room = null)
            {
                Session = new MultiplayerSession(name, 0, 0, 0, options == null ? null : () => options);
                Session.SetSocketFactory(() => table.h());
                Session.SetGameStartedHandler((index, speaker, text, group, flag) => Chat.Add(speaker + ": " + text));
                Assert.True(Session.A(new MultiplayerSession2.UserInfo
                {
                    NetProgramName = "Hearts",
                    LoginVersion = 3.22f,
                    Room = room ?? new NetworkMessages.Room("Hearts"),
                    UserName = name,
                    UserCountryCode = "GB",
                    UserId = userId,
                    LocalPortNum = FreePort(),
                    ServerIPHolder = new Engine.StringHolder("127.0.0.1")
                }));
                Assert.True(Session.Login());
            }

            /// <summary>
            /// One frame of the login worker; once in, the lobby screen is open.
            /// </summary>
            public void Poll()
            {
                bool done;
                if (Session.IsLoginFinished())
                {
                    Assert.True(Session.A(out done));
                }
                Session.Tick();
                Session.SetStatusScreenOpen(true);
            }

            public bool Sees(string name)
            {
                return Session.Players.Exists(p => p.Name == name && p.IsInLobby());
            }

            public void Dispose()
            {
                Session.Logout(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.MainExit));
                table.h().Destroy();
            }
        }

        /// <summary>
        /// A port for the session's game socket whose lobby socket, 1000 above it (ToLobbyPort), is free too.
        /// </summary>
        internal static ushort FreePort()
        {
            while (true)
            {
                using (Socket game = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                using (Socket lobby = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    game.Bind(new IPEndPoint(IPAddress.Any, 0));
                    int port = ((IPEndPoint)game.LocalEndPoint).Port;
                    try
                    {
                        lobby.Bind(new IPEndPoint(IPAddress.Any, port + 1000));
                        return (ushort)port;
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
        }

        internal static bool Run(Func<bool> done, params Client[] clients)
        {
            return NetworkTests.PollUntil(done, () => Array.ForEach(clients, c => c.Poll()));
        }

        /// <summary>
        /// Two players log in: each gets the other in its players list, with the status the other
        /// sent; the server's keep-alives hold them in past the client's 35 s limit; one who logs
        /// out leaves the other's list.
        /// </summary>
        [Fact]
        public void PlayersInTheLobbySeeEachOtherStayInAndLeave()
        {
            using (LobbyServer server = new LobbyServer())
            {
                Assert.True(server.Start());
                using (Client alice = new Client("Alice", 5))
                using (Client bob = new Client("Bob", 6))
                {
                    Assert.True(Run(() => alice.Sees("Bob") && bob.Sees("Alice") && alice.Sees("Alice"), alice, bob));
                    Assert.Equal(MultiplayerSession.PlayerStatus.Available, alice.Session.FindPlayer("Bob", 6, 0, false).Status.Status);

                    // The last word from the server was 25 s ago: a keep-alive comes within its
                    // 10 s, so the session is still in at 35 s.
                    FieldInfo heard = typeof(MultiplayerSession).GetField("lastKeepAliveTime", BindingFlags.NonPublic | BindingFlags.Instance);
                    heard.SetValue(alice.Session, (DateTime?)DateTime.UtcNow.AddSeconds(-25));
                    DateTime until = DateTime.UtcNow.AddSeconds(11);
                    while (DateTime.UtcNow < until)
                    {
                        alice.Poll();
                        bob.Poll();
                        System.Threading.Thread.Sleep(20);
                    }
                    Assert.True(alice.Session.IsLoggedIn());

                    bob.Session.Logout(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.MainExit));
                    Assert.True(Run(() => alice.Session.FindPlayer("Bob", 6, 1, false) == null, alice));
                }
            }
        }

        /// <summary>
        /// With the lobby and the NAT introducer stand-ins running (HEARTS_SERVER at this machine), Alice
        /// and Bob log in and see each other, and Alice creates a game that Bob has in his games list;
        /// the test gets them and the client events of Alice, the host.
        /// </summary>
        internal static void WithAliceHosting(Action<Client, Client, List<MultiplayerSession.ClientEvent>> test)
        {
            string before = Environment.GetEnvironmentVariable("HEARTS_SERVER");
            Environment.SetEnvironmentVariable("HEARTS_SERVER", "127.0.0.1");
            List<MultiplayerSession.ClientEvent> hostEvents = new List<MultiplayerSession.ClientEvent>();
            try
            {
                using (LobbyServer server = new LobbyServer())
                using (NatIntroducer introducer = new NatIntroducer())
                {
                    Assert.True(server.Start() && introducer.Start());
                    using (Client alice = new Client("Alice", 5))
                    using (Client bob = new Client("Bob", 6))
                    {
                        alice.Session.SetClientEventHandler(hostEvents.Add);
                        Assert.True(Run(() => alice.Sees("Bob") && bob.Sees("Alice"), alice, bob));
                        alice.Session.GetLobbyStateInfo().WantCreateGame = true;
                        Assert.True(Run(() => bob.Session.GetLobbyGameCountValue() == 1, alice, bob));
                        test(alice, bob, hostEvents);
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("HEARTS_SERVER", before);
            }
        }

        /// <summary>
        /// One player creates a game, the other finds it in the games list and joins: the two are
        /// introduced through the NAT introducer stand-in, the host accepts, and both have the
        /// game with its two players.
        /// </summary>
        [Fact]
        public void APlayerJoinsTheGameAnotherCreatedThroughTheIntroducer() => WithAliceHosting((alice, bob, hostEvents) =>
        {
            Assert.True(bob.Session.GetLobbyGame(0).Players[0].Id.IsSame(alice.Session.GetLoginId()));

            bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
            bob.Session.GetLobbyStateInfo().WantJoinGame = true;
            Assert.True(Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
            Assert.Equal("Bob", alice.Session.GetLobbyState().Name);
            alice.Session.AnswerJoinRequest(true, false);
            Assert.True(Run(() => alice.Session.GetLobbyGameCount() == 2 && bob.Session.GetLobbyGameData()?.Players.Count == 2, alice, bob));
        });

        /// <summary>
        /// A refused join ends on the joiner's side (it is not asked again) and the joiner, listed
        /// waiting in the host's game, leaves it; the host who refused it is not answered busy by
        /// that player later: Bob's join is refused by Alice, then Bob creates a game and Alice's
        /// join reaches him.
        /// </summary>
        [Fact]
        public void APlayerWhoseJoinWasRefusedStillHearsTheJoinOfWhoRefusedIt() => WithAliceHosting((alice, bob, hostEvents) =>
        {
            List<MultiplayerSession.ClientEvent> bobEvents = new List<MultiplayerSession.ClientEvent>();
            bob.Session.SetClientEventHandler(bobEvents.Add);
            bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
            bob.Session.GetLobbyStateInfo().WantJoinGame = true;
            Assert.True(Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent) && bob.Session.GetLobbyGame(0)?.CountPlayers() == 2, alice, bob));
            alice.Session.AnswerJoinRequest(false, false);
            Assert.True(Run(() => bob.Session.GetLobbyStateInfo().JoinClient == null && bob.Session.GetLobbyGameCount() == 0 && bob.Session.GetLobbyGame(0)?.CountPlayers() == 1, alice, bob));

            alice.Session.GetLobbyStateInfo().WantEndGame = true;
            Assert.True(Run(() => alice.Session.GetLobbyGameCount() == 0 && bob.Session.GetLobbyGameCountValue() == 0, alice, bob));
            bob.Session.GetLobbyStateInfo().WantCreateGame = true;
            Assert.True(Run(() => alice.Session.GetLobbyGameCountValue() == 1 && alice.Session.GetLobbyGame(0).Players[0].Id.IsSame(bob.Session.GetLoginId()), alice, bob));
            alice.Session.GetLobbyStateInfo().JoinGameNumber = 0;
            alice.Session.GetLobbyStateInfo().WantJoinGame = true;
            Assert.True(Run(() => bobEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
            Assert.Equal("Alice", bob.Session.GetLobbyState().Name);
        });

        /// <summary>
        /// A join the host refused, then a join the host accepts: the refusal leaves the joiner's
        /// lobby bar (the status the lobby screen shows over the game's details).
        /// </summary>
        [Fact]
        public void AnAcceptedJoinAfterARefusedOneLeavesNoRefusalOnTheBar() => WithAliceHosting((alice, bob, hostEvents) =>
        {
            foreach (bool accept in new[] { false, true })
            {
                hostEvents.Clear();
                bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
                bob.Session.GetLobbyStateInfo().WantJoinGame = true;
                Assert.True(Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
                alice.Session.AnswerJoinRequest(accept, false);
                Assert.True(Run(() => accept ? bob.Session.GetLobbyGameData()?.Players.Count == 2 && bob.Session.GetLobbyStateInfo().JoinClient == null : bob.Session.GetLobbyGameCount() == 0 && bob.Session.GetLobbyGame(0)?.CountPlayers() == 1, alice, bob));
                Assert.Equal(accept ? "" : "The host refused to let you join.", bob.Session.GetJoinClientState().StatusText);
            }
        });

        /// <summary>
        /// A join the host refused at once, asked again a second later, reaches the host (the
        /// refused join's punch requests went on and linked the two again with no join client to
        /// own the link, so the new join's punch never connected).
        /// </summary>
        [Fact]
        public void AJoinASecondAfterAQuickRefusalReachesTheHost() => WithAliceHosting((alice, bob, hostEvents) =>
        {
            bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
            bob.Session.GetLobbyStateInfo().WantJoinGame = true;
            Assert.True(Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
            alice.Session.AnswerJoinRequest(false, false);
            Assert.True(Run(() => !bob.Session.GetLobbyStateInfo().IsJoiningGame, alice, bob));
            DateTime later = DateTime.UtcNow.AddSeconds(1);
            Assert.True(Run(() => DateTime.UtcNow >= later && bob.Session.GetLobbyGame(0)?.CountPlayers() == 1, alice, bob));
            hostEvents.Clear();
            bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
            bob.Session.GetLobbyStateInfo().WantJoinGame = true;
            Assert.True(Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
        });

        /// <summary>
        /// A guest who left the game by End, a leave the host hears as from another machine (on
        /// 127.0.0.1 every peer disconnect is ignored), leaves the host's game and the listed game
        /// once its grace is over, and then joins the same game again and is accepted.
        /// </summary>
        [Fact]
        public void AGuestWhoLeftByEndJoinsTheSameGameAgain() => WithAliceHosting((alice, bob, hostEvents) =>
        {
            for (int join = 0; join < 2; join++)
            {
                hostEvents.Clear();
                bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
                bob.Session.GetLobbyStateInfo().WantJoinGame = true;
                Assert.True(Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
                alice.Session.AnswerJoinRequest(true, false);
                Assert.True(Run(() => alice.Session.GetLobbyGameCount() == 2 && bob.Session.GetLobbyGameData()?.Players.Count == 2, alice, bob));
                if (join == 0)
                {
                    PeerHelper.PeerRef guest = alice.Session.GetLobbyGameData().Players[1].Peer;
                    bob.Session.GetLobbyStateInfo().WantEndGame = true;
                    Assert.True(Run(() => !bob.Session.GetLobbyStateInfo().IsJoiningGame, alice, bob));
                    alice.Session.OnPeerDisconnected(guest, new PeerHelper.PeerAddress("192.0.2.7", 50000), null);
                    Assert.True(Run(() => alice.Session.GetLobbyGameCount() == 1 && bob.Session.GetLobbyGame(0)?.CountPlayers() == 1, alice, bob));
                }
            }
        });

        /// <summary>
        /// An answer to an earlier request on the bar leaves it when a new join begins: while the
        /// new request waits for the host, the bar shows none.
        /// </summary>
        [Fact]
        public void ANewJoinLeavesNoEarlierAnswerOnTheBar() => WithAliceHosting((alice, bob, hostEvents) =>
        {
            bob.Session.SetStatus("The host is busy with another request.", false);
            bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
            bob.Session.GetLobbyStateInfo().WantJoinGame = true;
            Assert.True(Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
            Assert.Equal("", bob.Session.GetJoinClientState().StatusText);
        });

        /// <summary>
        /// A chat line reaches every player of the room, the speaker too; once a player has
        /// blocked the speaker's chat (as the blocked players window reports it), the speaker's
        /// lines no longer reach that player.
        /// </summary>
        [Fact]
        public void ChatReachesTheRoomButNotWhoBlockedTheSpeaker()
        {
            using (LobbyServer server = new LobbyServer())
            {
                Assert.True(server.Start());
                using (Client alice = new Client("Alice", 5))
                using (Client bob = new Client("Bob", 6))
                {
                    Assert.True(Run(() => alice.Sees("Bob") && bob.Sees("Alice"), alice, bob));
                    Assert.True(alice.Session.SendChat("Hello", null, "Alice"));
                    Assert.True(Run(() => bob.Chat.Contains("Alice: Hello") && alice.Chat.Contains("Alice: Hello"), alice, bob));

                    MultiplayerSession.PlayerEntry speaker = bob.Session.FindPlayer("Alice", 5, 0, false);
                    Assert.True(bob.Session.Send(NetworkMessages.MessageId.SetPlayerFlags, new NetworkMessages.PlayerFlags { Player = NetworkMessages.ToNetworkOrder(speaker.Id), IsVip = true }));
                    Assert.True(bob.Session.SendChat("Quiet please", null, "Bob"));
                    Assert.True(Run(() => alice.Chat.Contains("Bob: Quiet please"), alice, bob));
                    Assert.True(alice.Session.SendChat("Again", null, "Alice"));
                    Assert.True(Run(() => alice.Chat.Contains("Alice: Again"), alice, bob));
                    Assert.True(bob.Session.SendChat("Done", null, "Bob"));
                    Assert.True(Run(() => bob.Chat.Contains("Bob: Done"), alice, bob));
                    Assert.DoesNotContain("Alice: Again", bob.Chat);
                }
            }
        }

        private void Tap(WindowManager manager, Button button)
        {
            Engine.Dimension area = button.GetScreenBounds();
            fixture.Click(manager, area.X + area.W / 2f, area.Y + area.H / 2f);
        }

        private void Press(WindowManager manager, string text)
        {
            Tap(manager, manager.GetLastDialog().Bq().Find(button => button.GetText() == text));
        }

        private void ChooseRow(WindowManager manager, int index)
        {
            Engine.Dimension row = manager.GetDialogList().GetItemBounds(index).Value;
            fixture.Click(manager, row.X + 5f, row.Y + row.H / 2f);
        }

        /// <summary>
        /// In the lobby's Blocked Players window a player is blocked from chat for 1 hour (Add,
        /// Chat, the player, the period) and Back closes the window; the block is kept in the
        /// player's options, so the next login reports it and the lobby no longer relays the
        /// blocked player's chat, while one's own lines still go out.
        /// </summary>
        [Fact]
        public void APlayerBlockedForAnHourInTheBlockedPlayersWindowIsNoLongerHeard()
        {
            MultiplayerSession2.Options options = new MultiplayerSession2.Options();
            using (LobbyServer server = new LobbyServer())
            {
                Assert.True(server.Start());
                using (Client bob = new Client("Bob", 6))
                {
                    using (Client alice = new Client("Alice", 5, options))
                    {
                        Assert.True(Run(() => alice.Sees("Bob") && bob.Sees("Alice"), alice, bob));
                        WindowManager manager = fixture.OpenManager();
                        List<BlockedPlayersMenu.BlockedPlayerEntry> players = alice.Session.Players.Where(p => p.IsInLobby() && !p.IsLocal).Select(p => new BlockedPlayersMenu.BlockedPlayerEntry(p.Name, p.Player.UserId)).ToList();
                        bool closed = false;
                        BlockedPlayersMenu menu = new BlockedPlayersMenu(manager, null, options, true, null, players, () => closed = true);
                        App.Menus.BlockedPlayersScreen screen = (App.Menus.BlockedPlayersScreen)typeof(BlockedPlayersMenu).GetField("_menuScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);

                        Tap(manager, screen.AddButton);
                        Press(manager, "Chat");
                        Assert.Equal("Bob", manager.GetDialogList().GetEntryText(0));
                        ChooseRow(manager, 0);
                        Assert.Equal("Block for 1 hour", manager.GetDialogList().GetEntryText(0));
                        ChooseRow(manager, 0);
                        MultiplayerSession2.Options.BlockedPlayer blocked = Assert.Single(options.BlockedPlayers);
                        Assert.True(blocked.Is("Bob", 6) && blocked.BlockChat && !blocked.BlockInvites);
                        Assert.True(blocked.ChatBlockedUntilNew.Value.CompareTo(new BlockExpiry(DateTime.UtcNow.AddMinutes(59))) > 0);
                        Assert.True(blocked.ChatBlockedUntilNew.Value.CompareTo(new BlockExpiry(DateTime.UtcNow.AddMinutes(61))) < 0);

                        Tap(manager, screen.Window.GetBackButton());
                        Assert.True(closed);
                    }
                    using (Client alice = new Client("Alice", 5, options))
                    {
                        Assert.True(Run(() => alice.Sees("Bob") && bob.Sees("Alice"), alice, bob));
                        Assert.True(bob.Session.SendChat("Hi Alice", null, "Bob"));
                        Assert.True(Run(() => bob.Chat.Contains("Bob: Hi Alice"), alice, bob));
                        Assert.True(alice.Session.SendChat("Hi Bob", null, "Alice"));
                        Assert.True(Run(() => alice.Chat.Contains("Alice: Hi Bob") && bob.Chat.Contains("Alice: Hi Bob"), alice, bob));
                        Assert.DoesNotContain("Bob: Hi Alice", alice.Chat);
                    }
                }
            }
        }

        /// <summary>
        /// The host's join request in the status box (MPSI), laid out as the lobby lays it out: the
        /// popup holds its line, and Accept and Reject stand side by side inside it, each wider
        /// than its label, so a click on either label lands on its own button.
        /// </summary>
        [Fact]
        public void TheJoinRequestHoldsItsLineAndItsAcceptAndRejectButtons()
        {
            using (GfxFixture gfx = new GfxFixture())
            {
                WindowManager manager = new WindowManager(gfx.Profile);
                manager.a(true);
                manager.k();
                MessagePanel panel = new MessagePanel(gfx.Profile, null, new MultiplayerSession("Alice"), (NetworkController)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(NetworkController)), null, 0);
                MessagePanel.PanelState state = panel.GetState();
                Utilities.TextRenderer text = new Utilities.TextRenderer(gfx.Profile, new Utilities.TextRenderer.FontSettings("DejaVuSans") { FontSize = 24 });
                Assert.True(text.LoadFont());
                state.textPainter = text;
                state.window = manager;
                state.scaleFactor = 1f;
                state.spacing = gfx.Profile.ScreenMetrics.a().H - 5f;
                panel.UpdateLayout();

                MessagePanel.PanelLayout layout = (MessagePanel.PanelLayout)typeof(MessagePanel).GetField("layout", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                text.SetScale(layout.viewScale.X, layout.viewScale.Y);
                Assert.True(layout.popupBounds.W >= text.MeasureTextWidth("wants to join your game.", true, true));
                Assert.True(layout.acceptButton.W > text.MeasureTextWidth("Accept", true, true));
                Assert.True(layout.rejectButton.W > text.MeasureTextWidth("Reject", true, true));
                Assert.True(layout.popupBounds.X <= layout.acceptButton.X && layout.acceptButton.Right <= layout.rejectButton.X && layout.rejectButton.Right <= layout.popupBounds.Right);
            }
        }
    }
}
