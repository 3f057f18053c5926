using System;
using System.Collections.Generic;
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
    /// The online lobby's jobs as a player meets them: the chat's input field, a join the host
    /// takes a while to accept.
    /// </summary>
    public class OnlineLobbyJobTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowProfileFixture fixture;

        public OnlineLobbyJobTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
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
