using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Account;
using App.Boards;
using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Servers;
using Utilities;
using Xunit;
using Client = Hearts.Tests.NetworkStandInLobbyTests.Client;

namespace Hearts.Tests
{
    /// <summary>
    /// The online lobby's jobs as a player meets them: the lobby after a login at start, its chat,
    /// a join the host takes a while to accept.
    /// </summary>
    [Collection("Files")]
    public class OnlineLobbyJobTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowProfileFixture fixture;

        public OnlineLobbyJobTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The stand-in servers on this machine (HEARTS_SERVER=127.0.0.1), Ann subscribed for a month.</summary>
        private static void WithAnnSubscribed(Action body)
        {
            string before = Environment.GetEnvironmentVariable("HEARTS_SERVER");
            Environment.SetEnvironmentVariable("HEARTS_SERVER", "127.0.0.1");
            try
            {
                using (StandInServers servers = new StandInServers())
                {
                    Assert.True(servers.Start());
                    servers.Account.Subscribe("Ann", CalendarDate.Today().AddMonths(1));
                    body();
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("HEARTS_SERVER", before);
            }
        }

        /// <summary>
        /// The program's start with its game the form's and the new player Ann loaded into it, on a
        /// free port of this machine's (Options -> Network); returns one frame of the program.
        /// </summary>
        private static Action StartedWithAnn(HeartsForm form, HeartsGame game)
        {
            typeof(HeartsForm).GetField("game", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, game);
            game.GetMenu().a(true);
            Assert.True(game.StartGame());
            Assert.True(game.GetModules().Display.A("Ann", null, NetworkAccount.AccountType.Guest, "secret1", null, "ann@example.com", "GB", null, 1, null));
            game.GetGameState(true).MultiplayerOptions.PortNum = NetworkStandInLobbyTests.FreePort();
            return () => { game.RequestBack(); game.GetLobbyHost()?.Tick(); };
        }

        /// <summary>
        /// With "Log in automatically" on, a subscribed player's start logs in by itself; Network
        /// Game then opens a lobby set up as at a login made from it (it leaves "Connecting..."),
        /// and another player in the lobby sees the player.
        /// </summary>
        [Fact]
        public void TheLobbyOpenedAfterALoginAtStartIsSetUpAndTheOthersSeeThePlayer() => DeckJobTests.WithDecks((form, game) => WithAnnSubscribed(() =>
        {
            Account.LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            ProgramRegistry.Register(ProgramRegistry.ProgramId.Hearts, 3.22f);
            // The form starts its game's sessions (its player loads hand the player to it).
            FieldInfo formGame = typeof(HeartsForm).GetField("game", BindingFlags.NonPublic | BindingFlags.Instance);
            formGame.SetValue(form, game);
            LaunchManager modules = game.GetModules();
            game.GetMenu().a(true);
            Assert.True(modules.Display.A("Ann", null, NetworkAccount.AccountType.Guest, "secret1", null, "ann@example.com", "GB", null, 1, null));
            // Options -> Network: "Log in automatically"; the session's close saves it.
            game.GetGameState(true).MultiplayerOptions.AutoLogin = true;
            game.CloseSession();
            // The next start: the program's game, its screens set up, and the player loaded again.
            game = new HeartsGame(form, modules, "Game", 0);
            formGame.SetValue(form, game);
            game.ResetCards();
            game.GetMenu().a(true);
            Assert.True(game.StartGame());
            Assert.True(modules.Display.TryLoadUser("Ann", null, false, out string error, out bool converted, out bool newUser, out Account2 ann), error);
            Assert.True(ann.Handlers.LoadHandler(ann, newUser, false));
            // The start's update notice is closed, as the player does.
            game.GetMenu().CloseDialog();
            Action frame = () => { game.RequestBack(); game.GetLobbyHost()?.Tick(); };
            Assert.True(NetworkTests.PollUntil(() => game.GetGroup()?.IsThreadLoggedIn() == true, frame));
            // The player stays a while in the menus before opening the lobby.
            for (DateTime until = DateTime.UtcNow.AddSeconds(1); DateTime.UtcNow < until; Thread.Sleep(20))
            {
                frame();
            }
            using (Client bob = new Client("Bob", 6, null, game.GetGroup().GetLobbySession().GetUserInfo().Room))
            {
                game.GetStateMachine().GoTo(NetworkOptionsController.StatusScreen, null);
                MatchSession lobby = game.GetGroup().GetMatchSession();
                Assert.True(NetworkTests.PollUntil(() => lobby.StatusLabel.GetText() == "" && bob.Sees("Ann"), () => { frame(); bob.Poll(); }));
            }
        }));

        /// <summary>
        /// A player who created a game that then started opens the lobby again after it, with a
        /// new login (Network Game): the bar shows no details of that game, and a game created
        /// then shows its own.
        /// </summary>
        [Fact]
        public void TheLobbyOpenedAgainAfterAGameShowsNoDetailsOfThatGame() => DeckJobTests.WithDecks((form, game) => WithAnnSubscribed(() =>
        {
            Action frame = StartedWithAnn(form, game);
            Func<bool> inLobby = () => game.GetGroup()?.IsThreadLoggedIn() == true && game.GetGroup().GetMatchSession()?.StatusLabel.GetText() == "";
            for (int login = 0; login < 2; login++)
            {
                // Network Game in a private room: a new login, and the lobby opens.
                game.GetNetwork().H();
                Assert.True(game.GetNetwork().A(NetworkMessages.GameType.Private, "room1", true));
                Assert.True(NetworkTests.PollUntil(inLobby, frame));
                MatchSession lobby = game.GetGroup().GetMatchSession();
                Assert.Equal("", lobby.InfoLabel.GetText());
                game.GetGroup().GetLobbySession().GetLobbyStateInfo().WantCreateGame = true;
                Assert.True(NetworkTests.PollUntil(() => lobby.InfoLabel.GetText().EndsWith("\nAnn"), frame));
                // The game starts (once its connection is made the controller lets the lobby screen
                // go) and is left for the menus.
                game.GetGroup().ClearMatch();
                game.GetStateMachine().GoTo(GameScreen.MainState, null);
            }
        }));

        /// <summary>
        /// The status panel's entries during an online session: Options (RequestDisconnect) opens
        /// the options on their Network page and Lobby (OnConnectRequest) the lobby again.
        /// </summary>
        [Fact]
        public void TheStatusPanelsOptionsAndLobbyEntriesOpenTheirScreens() => DeckJobTests.WithDecks((form, game) => WithAnnSubscribed(() =>
        {
            Action frame = StartedWithAnn(form, game);
            game.GetNetwork().H();
            Assert.True(game.GetNetwork().A(NetworkMessages.GameType.Private, "room1", true));
            Assert.True(NetworkTests.PollUntil(() => game.GetGroup()?.IsThreadLoggedIn() == true && game.GetGroup().GetMatchSession()?.StatusLabel.GetText() == "", frame));
            game.GetGroup().RequestDisconnect();
            Assert.True(NetworkTests.PollUntil(() => game.GetStateMachine().GetCurrentScreen() == ActionIds.Options, frame));
            game.GetGroup().OnConnectRequest();
            Assert.True(NetworkTests.PollUntil(() => game.GetStateMachine().GetCurrentScreen() == NetworkOptionsController.StatusScreen, frame));
        }));

        /// <summary>
        /// The lobby's chat, attached to the lobby screen as the network controller attaches it:
        /// the Chat button keeps naming the chat, the Spacebar starts a line and "Hello Bob" typed
        /// after it is sent whole with Enter.
        /// </summary>
        [Fact]
        public void TheLobbyChatKeepsItsChatButtonAndTheSpacebarStartsALineSentWhole()
        {
            WindowManager manager = fixture.OpenManager();
            ScreenHost host = new ScreenHost(fixture.Profile, manager);
            MatchSession lobby = new MatchSession(host, () => null, null);
            host.AddScreen(NetworkOptionsController.StatusScreen, lobby);
            host.GoTo(NetworkOptionsController.StatusScreen, null);
            List<string> sent = new List<string>();
            ChatPanel chat = new ChatPanel(fixture.Profile, null, manager, null, null, 0);
            chat.OpenChat("Alice", 0, false, false);
            // The lobby's sink (NetworkController.SendChatMessage); channel -1 is the typing notice.
            chat.SetMessageSink((channel, speaker, line, setting) => { if (channel >= 0) sent.Add(line); }, false);
            chat.Attach(lobby.ChatSource, lobby.ChatInputButton, null, lobby.ChatOutputButton, false);
            lobby.SetChatVisible(false, true);
            chat.Tick(false);

            chat.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, Key = KeyCode.Space });
            foreach (char c in " Hello Bob")
            {
                chat.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJy, BjC = c });
            }
            chat.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, Key = KeyCode.Enter });
            Assert.Equal(new[] { "Hello Bob" }, sent);
            Assert.Equal("Chat", lobby.ChatSendButton.GetText());
            Assert.True(lobby.ChatSendButton.IsVisible());
        }

        /// <summary>
        /// Bob asks to join Alice's game and Alice accepts only 20 s later, as a host who reads
        /// the request first: Bob is still waiting in her listed game, and both then have the
        /// game with its two players.
        /// </summary>
        [Fact]
        public void AJoinTheHostAcceptsTwentySecondsLaterGetsThePlayer() => NetworkStandInLobbyTests.WithAliceHosting((alice, bob, hostEvents) =>
        {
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
        });
    }
}
