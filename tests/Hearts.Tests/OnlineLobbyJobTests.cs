using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using App.Widgets;
using Game;
using Servers;
using Utilities;
using Xunit;
using Client = Hearts.Tests.NetworkStandInLobbyTests.Client;

namespace Hearts.Tests
{
    /// <summary>
    /// The online lobby's jobs as a player meets them: the lobby after an automatic login, the
    /// chat's input field, a join the host takes a while to accept.
    /// </summary>
    public class OnlineLobbyJobTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowProfileFixture fixture;

        public OnlineLobbyJobTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
        }

        private static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>
        /// Logged in at start (the automatic login: its thread in, the lobby not yet open), the
        /// player then opens the lobby (MatchSession attaches to the network controller): within
        /// the controller's next frames the lobby leaves "Connecting..." as after a login made
        /// from it.
        /// </summary>
        [Fact]
        public void ALobbyOpenedAfterTheAutomaticLoginIsSetUpAsAtTheLogin()
        {
            using (LobbyServer server = new LobbyServer())
            {
                Assert.True(server.Start());
                using (Client alice = new Client("Alice", 5))
                {
                    // The login worker's frames, the lobby screen closed.
                    Assert.True(NetworkTests.PollUntil(() => alice.Session.IsLoggedIn(), () => { if (alice.Session.IsLoginFinished()) alice.Session.A(out bool done); alice.Session.Tick(); }));
                    App.Menus.LoginSession thread = (App.Menus.LoginSession)RuntimeHelpers.GetUninitializedObject(typeof(App.Menus.LoginSession));
                    Set(thread, "_mps", alice.Session);
                    Set(thread, "_state", App.Menus.LoginSession.LoginState.LoggedIn);
                    Account.NetworkController network = (Account.NetworkController)RuntimeHelpers.GetUninitializedObject(typeof(Account.NetworkController));
                    MultiplayerSession2.Options options = new MultiplayerSession2.Options();
                    options.SetDefault();
                    Set(network, "sync", new object());
                    Set(network, "log", new Logger2("Alice:NC", null, "NetworkControl::", 0, false));
                    Set(network, "display", fixture.Profile);
                    Set(network, "OptionsProvider", (MultiplayerSession2.OptionsProvider)(() => options));
                    Set(network, "thread", thread);
                    Set(network, "stunChecked", true);

                    WindowManager manager = fixture.OpenManager();
                    Window window = manager.N().AddCollection("Lobby").AddWindow("Lobby", new Window.WindowOptions { Placement = Window.WindowAnchor2.Standard, X = 0f, Y = 0f, Width = 640f, Height = 450f });
                    App.Boards.MatchSession lobby = (App.Boards.MatchSession)RuntimeHelpers.GetUninitializedObject(typeof(App.Boards.MatchSession));
                    lobby.StatusLabel = window.Bm().A("Status", Button.ButtonKind.Space, "Back3", "Status: OK", 80f, 420f, 480f, 25f);
                    Assert.True(network.AttachMatchSession(lobby));
                    lobby.Refresh();
                    Assert.Equal("Connecting...", lobby.StatusLabel.GetText());
                    network.Update();
                    network.Update();
                    Assert.Equal("", lobby.StatusLabel.GetText());
                }
            }
        }

        /// <summary>
        /// The lobby's window: its buttons' clicks go to the chat, as the lobby hands them on
        /// (MatchSession.OnCommand, NetworkController.TryShowChatText).
        /// </summary>
        private sealed class LobbyWindow : Control
        {
            public ChatPanel Chat;

            public LobbyWindow(WindowManager manager) : base(manager)
            {
            }

            public override bool OnHostReady(WindowManager e) { return true; }
            public override void OnLoad() { }
            public override void OnData(object e) { }
            public override void OnRedraw() { }
            public override void OnEvent(InputEvent e) { }
            public override bool OnCommand(Button e, Button.ButtonSnapshot f) { return Chat.RouteBubbleEvent(e, f); }
        }

        /// <summary>
        /// A click on the lobby chat's input field starts typing there: "Hello Bob" typed after
        /// it and Enter send the whole line (the keys before a Space were dropped).
        /// </summary>
        [Fact]
        public void ALineTypedAfterAClickOnTheChatsInputFieldIsSentWhole()
        {
            WindowManager manager = fixture.OpenManager();
            LobbyWindow lobby = new LobbyWindow(manager);
            Window window = manager.N().AddCollection("Lobby").AddWindow("Lobby", new Window.WindowOptions { Placement = Window.WindowAnchor2.Standard, X = 0f, Y = 0f, Width = 640f, Height = 450f });
            window.SetOwner(lobby);
            Button input = window.Bm().A("ChatSend", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 5f, 420f, 35f, 25f);
            List<string> sent = new List<string>();
            lobby.Chat = new ChatPanel(fixture.Profile, null, manager, null, null, 0);
            lobby.Chat.OpenChat("Alice", 0, false, false);
            // The lobby's sink (NetworkController.SendChatMessage) gets the speaker, then the line;
            // channel -1 is the typing notice.
            lobby.Chat.SetMessageSink((channel, speaker, line, setting) => { if (channel >= 0) sent.Add(line); }, false);
            lobby.Chat.Attach(null, null, input, null, false);

            Engine.Dimension field = input.GetScreenBounds();
            Assert.True(fixture.Click(manager, field.X + field.W / 2f, field.Y + field.H / 2f));
            Assert.True(lobby.Chat.IsTypingOrRecent());
            foreach (char c in "Hello Bob")
            {
                lobby.Chat.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJy, BjC = c });
            }
            lobby.Chat.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, BjB = KeyCode.Enter });
            Assert.Equal(new[] { "Hello Bob" }, sent);
        }
        /// <summary>
        /// Bob asks to join Alice's game and Alice accepts only 20 s later, as a host who reads
        /// the request first: Bob is still waiting in her listed game, and both then have the
        /// game with its two players.
        /// </summary>
        [Fact]
        public void AJoinTheHostAcceptsTwentySecondsLaterGetsThePlayer()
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
                        Assert.True(NetworkStandInLobbyTests.Run(() => alice.Sees("Bob") && bob.Sees("Alice"), alice, bob));
                        alice.Session.GetLobbyStateInfo().WantCreateGame = true;
                        Assert.True(NetworkStandInLobbyTests.Run(() => bob.Session.GetLobbyGameCountValue() == 1, alice, bob));
                        bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
                        bob.Session.GetLobbyStateInfo().WantJoinGame = true;
                        DateTime until = DateTime.UtcNow.AddSeconds(20);
                        Assert.True(NetworkStandInLobbyTests.Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
                        while (DateTime.UtcNow < until)
                        {
                            alice.Poll();
                            bob.Poll();
                            Thread.Sleep(20);
                        }
                        Assert.True(bob.Session.GetLobbyStateInfo().IsJoiningGame);
                        alice.Session.AnswerJoinRequest(true, false);
                        Assert.True(NetworkStandInLobbyTests.Run(() => alice.Session.GetLobbyGameCount() == 2 && bob.Session.GetLobbyGameData()?.Players.Count == 2, alice, bob));
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("HEARTS_SERVER", before);
            }
        }
    }
}
