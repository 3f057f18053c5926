using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Cameras;
using App.Menus;
using CardsCore;
using Game;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// An online game started from the pre-game table over loopback (127.0.0.1): player 0 hosts and
    /// runs the game, player 1 joins; and the table's End Game vote.
    /// </summary>
    [Collection("Files")]
    public class NetworkOnlineGameTests
    {
        private static ClientSession.PlayerSlot[] Seats()
        {
            return new[] { "Alice", "Bob" }.Select((name, i) => new ClientSession.PlayerSlot
            {
                Id = new NetworkMessages.PlayerId(1, (ushort)(i + 10)),
                Statistics = new ClientSession.PlayerRankingEntry { ByY = name }
            }).ToArray();
        }

        private static ClientSession Seat(DisplayProfile clock, bool host, bool ranked = false)
        {
            ClientSession session = new ClientSession(clock, null, null, null, null, null, null, null, null, null);
            session.Setup(ranked ? NetworkMessages.GameType.Competitive : NetworkMessages.GameType.Private, ranked, Seats(), (sbyte)(host ? 0 : 1), 0, host);
            Assert.True(session.h().Start(0, false));
            return session;
        }

        private static void Connect(ClientSession host, ClientSession guest)
        {
            guest.h().GetNetManager().Connect("127.0.0.1", host.h().GetNetManager().LocalPort, host.A((sbyte)1, (sbyte)0));
        }

        /// <summary>
        /// The pre-game table's start (PreMpGameController.StartMpGame): the match is made as
        /// MultiplayerController.StartGame makes it, then the table's session is opened as the menu's
        /// transition opens it (MainMenuScreen.EnterScreen; its screen change needs the window).
        /// </summary>
        private static bool Start(HeartsGame game, ClientSession session)
        {
            MultiplayerController online = game.GetMultiplayer();
            online.CurrentGame = new MultiplayerGame2(game, online, session);
            GameContext table = game.GetHeartsGame();
            game.SetMode(HeartsGame.GameMode.Menu);
            bool started = table.PrepareSession(GameContext.SessionType.Online) && table.StartSession(false, null, true);
            table.BeginSession();
            return started;
        }

        /// <summary>
        /// Both seats press Start at the pre-game table (the host cannot start before the guest has)
        /// and the game opens on both machines (two players and two computer players, in a private room
        /// or a ranked one): the test gets the host's and the guest's tables and a poll that runs both.
        /// </summary>
        internal static void WithHostAndGuest(Action<GameContext, GameContext, HeartsGame[], Func<Func<bool>, bool>> test, Action<HeartsGame[]> preGame = null, bool ranked = false)
        {
            string home = Path.Combine(Path.GetTempPath(), "HeartsOnline_" + Guid.NewGuid().ToString("N"));
            string oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Directory.CreateDirectory(home);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            HeartsForm form = null;
            ClientSession host = null, guest = null;
            try
            {
                form = new HeartsForm(new string[0], true, null, null, "NetworkOnlineGameTests", true, null, null, false);
                LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                HeartsGame[] games = { new HeartsGame(form, modules, "Host", 0), new HeartsGame(form, modules, "Guest", 1) };
                host = Seat(form, true, ranked);
                guest = Seat(form, false, ranked);
                ClientSession[] sessions = { host, guest };
                for (int i = 0; i < 2; i++)
                {
                    HeartsGame game = games[i];
                    // The table's settings as the host's pre-game screen agrees them: two computer players.
                    game.GetStateMachine().GetPreMpGameController().GetServerState().GameVars = new GameData.BoardState { Scores = new sbyte[] { 0, 0, 2, 0, 0 } };
                    // The pre-game table hears when every seat is ready and when the game has ended (OnReadyChanged).
                    Screens.PreMpGameController table = game.GetStateMachine().GetPreMpGameController();
                    ClientSession.ReadyChangedHandler readyChanged = (ClientSession.ReadyChangedHandler)Delegate.CreateDelegate(typeof(ClientSession.ReadyChangedHandler), table, "OnReadyChanged");
                    sessions[i].A(null, null, null, null, null, table.SyncGameState, null, s => Start(game, s), null, null, readyChanged, null, null, null, null, null);
                }
                // What the host does at its pre-game table before Start (whose settings then go to every seat).
                preGame?.Invoke(games);
                Connect(host, guest);
                Func<Func<bool>, bool> run = done => NetworkTests.PollUntil(done, () =>
                {
                    form.oj += 0.05;
                    host.p();
                    guest.p();
                    games[0].GetHeartsGame().ai();
                    games[1].GetHeartsGame().ai();
                });
                Assert.True(run(() => host.b((sbyte)1, false) && guest.a((sbyte)0) == "Alice"));

                host.V();
                Assert.Contains(host.ChatLines, l => System.Text.Encoding.UTF8.GetString(l.Data) == "Waiting for all players to be ready.");
                guest.V();
                Assert.True(run(() => host.C((sbyte)1).IsFrozen()));
                host.V();
                Assert.True(run(() => games[0].GetMultiplayer().IsGameActive() && games[1].GetMultiplayer().IsGameActive()));
                test(games[0].GetHeartsGame(), games[1].GetHeartsGame(), games, run);
            }
            finally
            {
                host?.h().Destroy();
                guest?.h().Destroy();
                form?.Dispose();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldHome);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }

        /// <summary>
        /// The guest passes three cards through its table's client, and the host's game has them;
        /// the cards the host's game reports played move on the guest's table, into the trick and
        /// then to the trick's winner.
        /// </summary>
        [Fact]
        public void HostAndGuestStartAnOnlineGameTheGuestsPassReachesTheHostAndTheGuestFollowsTheTrick() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.Equal(GameContext.SessionType.Online, guestTable.GetSessionType());
            Assert.Equal(1, guestTable.LocalPlayerNum);
            // The guest's table shows the deal the host's server made.
            Assert.True(run(() => guestTable.getVars().MainState == GameTypes.MainState.Passing && guestTable.getVars().PlayersCards[1].Hand.Cards.NumCards == 13));
            Assert.Equal(4, hostTable.getVars().NumPlayers);
            Assert.Equal("Bob", hostTable.getVars().Players[1].GetName());
            Assert.True(hostTable.getVars().PlayersCards[1].Hand.Cards.ContainsAll(guestTable.getVars().PlayersCards[1].Hand.Cards));

            ProtocolHelper.CardGroupInfo pass = new ProtocolHelper.CardGroupInfo { PlayerNum = 1, Group = new CardBasicGroup(3, null, false) };
            for (int i = 0; i < 3; i++)
                pass.Group.AddCard(guestTable.getVars().PlayersCards[1].Hand.Cards.GetCard(i), false);
            Assert.True(guestTable.aHP.A(ProtocolHelper.MessageType.PassCards, pass));
            Assert.True(run(() => hostTable.getVars().PassState.Players[1].PassedCount == 3));
            Assert.True(run(() => guestTable.getVars().PassState.Players[1].PassedCount == 3));

            // The host's game sends the turn state after each card played (Message12) and the
            // guest's table, whose copy gets only that state, follows the trick: the host's card
            // leaves its hand for its play pile, and the trick taken goes to the winner's won pile.
            ref GameTypes.GameVariables guestVars = ref guestTable.getVars();
            CardBasic hostCard = guestVars.PlayersCards[0].Hand.Cards.GetCard(0);
            CardBasic guestCard = guestVars.PlayersCards[1].Hand.Cards.GetCard(guestVars.PlayersCards[1].Hand.Cards.NumCards - 1);
            ProtocolHelper.TurnPair turn = new ProtocolHelper.TurnPair { Leader = guestVars.RoundState, Target = guestVars.PreviousRound };
            turn.Leader.CopyFrom(in guestVars.RoundState);
            turn.Target.CopyFrom(in guestVars.PreviousRound);
            turn.Leader.Leader = 0;
            turn.Leader.CurPlayer = 1;
            turn.Leader.Players[0].HasPlayed = true;
            turn.Leader.Players[0].CardPlayed = hostCard;
            Assert.True(games[0].GetMultiplayer().SendMessageToPlayer(1, NetworkMessages.BuildPacket(turn, (byte)ProtocolHelper.MessageType.Message12, NetworkMessages.CompressionMethod.Default)));
            Assert.True(run(() => guestTable.getVars().PlayersCards[0].PlayPile.bHL.ContainsCard(hostCard)));
            Assert.False(guestTable.getVars().PlayersCards[0].Hand.Cards.ContainsCard(hostCard));

            turn.Target.CopyFrom(in turn.Leader);
            turn.Target.Players[1].HasPlayed = true;
            turn.Target.Players[1].CardPlayed = guestCard;
            turn.Target.RoundWinner = 1;
            turn.Leader.NumRounds = 1;
            turn.Leader.Leader = turn.Leader.CurPlayer = 1;
            turn.Leader.Players[0].HasPlayed = false;
            Assert.True(games[0].GetMultiplayer().SendMessageToPlayer(1, NetworkMessages.BuildPacket(turn, (byte)ProtocolHelper.MessageType.Message12, NetworkMessages.CompressionMethod.Default)));
            Assert.True(run(() => guestTable.getVars().RoundState.NumRounds == 1));
            Assert.True(guestTable.getVars().PlayersCards[1].WinPile.bHl.ContainsCard(hostCard) && guestTable.getVars().PlayersCards[1].WinPile.bHl.ContainsCard(guestCard));
            Assert.Equal(0, guestTable.getVars().PlayersCards[0].PlayPile.bHL.NumCards);
            Assert.False(guestTable.getVars().PlayersCards[1].Hand.Cards.ContainsCard(guestCard));
        });

        /// <summary>
        /// The table's own player passes the first three cards of its hand.
        /// </summary>
        private static void PassFirstThree(GameContext table)
        {
            ProtocolHelper.CardGroupInfo pass = new ProtocolHelper.CardGroupInfo { PlayerNum = table.LocalPlayerNum, Group = new CardBasicGroup(3, null, false) };
            for (int i = 0; i < 3; i++)
                pass.Group.AddCard(table.getVars().PlayersCards[table.LocalPlayerNum].Hand.Cards.GetCard(i), false);
            Assert.True(table.aHP.A(ProtocolHelper.MessageType.PassCards, pass));
        }

        /// <summary>
        /// Each table's own player passes the first three cards of its hand and tells its server it is ready.
        /// </summary>
        private static void EachPassesFirstThree(params GameContext[] tables)
        {
            foreach (GameContext table in tables)
            {
                PassFirstThree(table);
                Assert.True(table.aHP.sendReady());
            }
        }

        /// <summary>
        /// Both players pass and the play starts: on the guest's table every seat's passed cards have
        /// reached the seat they were passed to, the computer players' too, which the host's server
        /// sent the guest in their pass piles (they had passed before it sent its vars).
        /// </summary>
        [Fact]
        public void BothPlayersPassAndTheGuestsTableGetsEverySeatsPassedCards() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.True(run(() => hostTable.getVars().MainState == GameTypes.MainState.Passing && guestTable.getVars().MainState == GameTypes.MainState.Passing));
            EachPassesFirstThree(hostTable, guestTable);
            Assert.True(run(() => guestTable.getVars().MainState == GameTypes.MainState.Scoring));
            // Neither table asks for a pass any more (the host's server starts the play at the last pass).
            Assert.DoesNotContain("Pass 3 cards", hostTable.getStatusText() + guestTable.getStatusText());
            ref GameTypes.GameVariables v = ref guestTable.getVars();
            for (int p = 0; p < 4; p++)
            {
                Assert.Equal(0, v.PlayersCards[p].PassPile.CountCards());
                GameTypes.CardPassInfo passed = hostTable.getVars().PassState.Players[p];
                ref GameTypes.PlayerPiles to = ref v.PlayersCards[passed.TargetPlayer];
                for (int i = 0; i < 3; i++)
                    Assert.True(to.Hand.Cards.ContainsCard(passed.CardsPassed[i]) || to.PlayPile.bHL.ContainsCard(passed.CardsPassed[i]));
            }
        });

        /// <summary>
        /// At the host's online table (the pre-game table set its network flag) Right and Enter pass
        /// cards, as in Local Play: the table screen hands them to the hand, not to the menu bar's
        /// buttons, and the three passed cards reach the host's server, which the guest's table hears.
        /// </summary>
        [Fact]
        public void TheHostsKeysAtTheOnlineTablePassThreeCards() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            games[0].SetNetworkFlag(true);
            // Each poll a frame's time, by which the cards move.
            games[0].GetProgram().Op = 0.05f;
            games[0].GetStateMachine().GoTo(GameScreen.GameState, null);
            Assert.True(run(() => hostTable.getState().PassingVars.State == PassingController.PassingState.SelectCards));
            // A key pressed and released, as the game's input hands it to the screen shown.
            Func<KeyCode, bool> key = k =>
            {
                bool taken = ((App.Widgets.ScreenHost)games[0].GetStateMachine()).HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, Key = k });
                games[0].HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJV, Key = k });
                return taken;
            };
            for (int i = 1; i <= 3; i++)
            {
                Assert.True(key(KeyCode.Right) && key(KeyCode.Enter));
                Assert.True(run(() => hostTable.getState().PassingVars.Players[0].NumCardsPassed == i));
            }
            Assert.True(run(() => hostTable.D().GetVars().PassState.Players[0].PassedCount == 3 && guestTable.getVars().PassState.Players[0].PassedCount == 3));
        }, games =>
        {
            // Alice at the host's program, and its screens as the game sets them up when it starts.
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(games[0].GetProgram());
            games[0].StartSession(new App.Core.Account2(games[0].GetProgram(), modules, null, "Alice", null, "Alice", 42, null) { iK = true }, false, false);
            games[0].GetMenu().a(true);
            games[0].InitializeGame();
            Assert.True(((App.Widgets.ScreenHost)games[0].GetStateMachine()).Initialize());
        });

        /// <summary>
        /// The two players play as the computer players do until over holds (a game to 50 ends within
        /// the polls); the host's lobby holds the pre-game session and each seat its player's account,
        /// as Online Play made them, and the host's table does not wait for its cards to be drawn moving.
        /// </summary>
        internal static bool PlayUntil(GameContext hostTable, HeartsGame[] games, Func<Func<bool>, bool> run, Func<bool> over)
        {
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(games[0].GetProgram());
            string[] names = { "Alice", "Bob" };
            for (int i = 0; i < 2; i++)
                typeof(HeartsGame).GetField("account", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(games[i], new App.Core.Account2(games[i].GetProgram(), modules, null, names[i], null, names[i], (uint)(42 + i), null));
            MultiplayerSession2 lobby = (MultiplayerSession2)RuntimeHelpers.GetUninitializedObject(typeof(MultiplayerSession2));
            typeof(MultiplayerSession2).GetField("preGame", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lobby, games[0].GetMultiplayer().CurrentGame.GetPreGame());
            typeof(MultiplayerSession2).GetField("log", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lobby, new Logger2("Lobby", null));
            typeof(HeartsGame).GetField("multiplayerSession", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(games[0], lobby);
            typeof(GameContext).GetField("playing", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hostTable, null);
            ServerGame server = hostTable.D();
            Action<string, sbyte> move = (name, seat) => typeof(GameContext).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hostTable, new object[] { seat });
            Func<bool> play = () =>
            {
                ref GameTypes.GameVariables v = ref server.GetVars();
                for (sbyte p = 0; p < 2; p++)
                {
                    if (v.MainState == GameTypes.MainState.Passing && v.PassState.Players[p].PassedCount < v.StartNumCardsToPass)
                        move("PassComputerCards", p);
                    else if (v.MainState == GameTypes.MainState.Playing && !v.Players[p].HasPassed)
                        server.HandleReadyToStart(p);
                    else if (v.MainState == GameTypes.MainState.Scoring && v.RoundState.WaitingForShootType == p + 1)
                        move("ChooseComputerShootType", p);
                    else if (v.MainState == GameTypes.MainState.Scoring && v.RoundState.WaitingForShootType == 0 && v.RoundState.CurPlayer == p && !v.RoundState.Players[p].HasPlayed)
                        move("PlayComputerCard", p);
                }
                return over();
            };
            return Enumerable.Range(0, 12).Any(_ => run(play));
        }

        /// <summary>
        /// Passing, the computer players' passes are in the host's game when its table asks the
        /// server for the whole game again (as an internal error does): each seat's pass pile on the
        /// table holds the passes its passing controller counts (the server's 3 cards laid against a
        /// count of 0 logged 'NCP:0 != PP:3', an internal error and so another ask, every frame).
        /// </summary>
        [Fact]
        public void AResyncWhilePassingKeepsEachSeatsPassPileAsItsPassingCounts() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.True(run(() => hostTable.getVars().MainState == GameTypes.MainState.Passing && hostTable.getVars().PassState.Players[3].PassedCount == 3));
            // The client drops vars that come within 4 s of the last.
            games[0].GetProgram().oj += 5;
            hostTable.J();
            int frames = 0;
            run(() => ++frames > 5);
            for (int seat = 2; seat < 4; seat++)
                Assert.Equal(hostTable.getState().PassingVars.Players[seat].NumCardsPassed, hostTable.m_table.Hands[seat].PassPile.GetNumCards());
        });

        /// <summary>
        /// The play of an online game has begun when the host's game ends and sends its whole vars
        /// (at game over, WaitingForShoot with GameOver): the guest's table is at game over (its menu
        /// offers no End Game, leaving it goes back to the pre-game table) and tallies the last hand
        /// with its scores line, no card left in a hand or on the table; a replay opened next at that
        /// table, as the Replays screen opens one, shows no score pile of the game nor its scores line.
        /// </summary>
        [Fact]
        public void TheHostsGameOverEndsTheGuestsTableWithNoCardLeft() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.True(run(() => hostTable.getVars().MainState == GameTypes.MainState.Passing && guestTable.getVars().MainState == GameTypes.MainState.Passing));
            EachPassesFirstThree(hostTable, guestTable);
            Assert.True(run(() => guestTable.getState().PlayingVars.State == PlayingController.PlayingPhase.Playing));

            // The game's end as the host's server sends it (ServerGame.ScoreHand): every card taken.
            ProtocolHelper.ResultWrapper end = new ProtocolHelper.ResultWrapper { Result = hostTable.getVars() };
            end.Result.CopyFrom(in hostTable.getVars());
            for (int p = 0; p < 4; p++)
            {
                foreach (CardBasic card in end.Result.PlayersCards[p].Hand.Cards.ToCardArray().Concat(end.Result.PlayersCards[p].PlayPile.bHL.ToCardArray()))
                    end.Result.PlayersCards[p].WinPile.bHl.AddCard(in card, false);
                end.Result.PlayersCards[p].Hand.Cards.Clear(true);
                end.Result.PlayersCards[p].PlayPile.bHL.Clear(true);
            }
            ServerGame.ResetRoundState(ref end.Result);
            end.Result.GameOver = true;
            end.Result.MainState = GameTypes.MainState.WaitingForShoot;
            ServerGame.ConvertVarsForNetwork(ref end.Result, true);
            Assert.True(games[0].GetMultiplayer().SendMessageToPlayer(1, NetworkMessages.BuildPacket(end, (byte)ProtocolHelper.MessageType.Message14, NetworkMessages.CompressionMethod.Default)));
            Assert.True(run(() => games[1].HasSavedState() && guestTable.getState().PlayingVars.EndRoundState == PlayingController.EndRoundPhase.GameOver));
            Assert.All(guestTable.m_table.Hands, seat => Assert.Equal(0, seat.Hand.GetNumCards() + seat.TrickPile.GetNumCards()));
            Assert.StartsWith("Scores:", guestTable.getStatusText());
            // A point card in a score pile, as the tally moves them (these tables' cards have no speed).
            guestTable.m_table.Hands[0].ScoreCards.A(true, Cards.Suit.Hearts, Cards.Rank.Unset + 5, 0, true);

            ReplayController.ReplaySave save = games[1].GetProgram().GetPrimaryKey().Deserialize_FromFile<ReplayController.ReplaySave>(Path.Combine(FilesTests.RepoRoot(), ResourcePaths.TutorialReplayPath));
            Assert.True(guestTable.SetupWithReplayData(save, 0));
            guestTable.ClearScreensAndLoadProperBoardSetup();
            Assert.All(guestTable.m_table.Hands, seat => Assert.Equal(0, seat.ScoreCards.GetNumCards()));
            Assert.Equal("", guestTable.getStatusText());
        });

        /// <summary>
        /// A hand dealt without passing, whose short passing state the guest's table never got (the host's
        /// server moved on between two of the vars it sent): once the play starts no card of the deal's
        /// deck is left in the middle of the guest's table (where it stayed to the game's end, and in the
        /// replays opened after it).
        /// </summary>
        [Fact]
        public void AHandWhosePassingTheGuestMissedLeavesNoDeckCardMidTable() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.True(run(() => guestTable.getVars().MainState == GameTypes.MainState.Passing));
            // The host's server sends its whole vars at a state (the client drops vars that come within 4 s of the last).
            Func<GameTypes.MainState, bool> send = state =>
            {
                GameTypes.GameVariables vars = hostTable.getVars();
                vars.CopyFrom(in hostTable.getVars());
                vars.MainState = state;
                ServerGame.ConvertVarsForNetwork(ref vars, true);
                games[0].GetProgram().oj += 5;
                return games[0].GetMultiplayer().SendMessageToPlayer(1, NetworkMessages.BuildPacket(vars, (byte)ProtocolHelper.MessageType.Message2, NetworkMessages.CompressionMethod.Default))
                    && run(() => guestTable.getVars().MainState == state);
            };
            Assert.True(send(GameTypes.MainState.Dealing));
            // The deal gathers the last hand's cards into the deck (these tables' cards have no speed).
            guestTable.m_table.Deck.A(true, Cards.Suit.Hearts, Cards.Rank.Unset + 5, 0, true);
            Assert.True(send(GameTypes.MainState.Scoring));
            Assert.Equal(0, guestTable.m_table.Deck.GetNumCards());
        });

        /// <summary>
        /// An online game in a private room played to its end: both tables are at game over, and as
        /// a private game is not ranked no replay is sent to the seats (the ranked check comes first).
        /// </summary>
        [Fact]
        public void APrivateRoomsGamePlayedToItsEndIsNotRanked() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.True(PlayUntil(hostTable, games, run, () => games[0].HasSavedState() && games[1].HasSavedState()));
            int frames = 0;
            run(() => ++frames > 20);
            Assert.All(new[] { hostTable, guestTable }, t => Assert.False(Directory.Exists(t.GetReplaysDirectory())));
        });

        /// <summary>
        /// An End Game the host asks for while passing, which the guest accepts, ends both tables
        /// (leaving them goes back to the pre-game table), and the host's game stops: the guest, gone
        /// back to its pre-game table, is not taken back into the game by the host's next message
        /// once its wait for the passes (15 s) has run out.
        /// </summary>
        [Fact]
        public void AnEndAgreedWhilePassingEndsBothTablesAndTheGuestStaysAtThePreGame() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.True(run(() => hostTable.getVars().MainState == GameTypes.MainState.Passing && guestTable.getVars().MainState == GameTypes.MainState.Passing));
            // The host has passed, so its game waits for the guest's pass.
            PassFirstThree(hostTable);
            ClientSession host = games[0].GetMultiplayer().GetPreGame(), guest = games[1].GetMultiplayer().GetPreGame();
            host.a(false, false);
            Assert.True(run(() => guest.aO()));
            guest.a(true, true);
            Assert.True(run(() => games[0].HasSavedState() && games[1].HasSavedState()));

            // The guest's leaving for the pre-game table (PreMpGameController.ReturnToPreGame; its screen change needs the window).
            guest.A((ClientSession.ParticipantFilter)null, (ClientSession.GameNameProvider2)null);
            guest.m();
            games[1].GetMultiplayer().EndGame();
            games[0].GetProgram().oj += 16;
            int frames = 0;
            run(() => ++frames > 40);
            Assert.False(games[1].GetMultiplayer().IsGameActive());
            Assert.True(games[0].HasSavedState());
        });

        /// <summary>
        /// An End agreed in the middle of a hand while the host is to play: the host's table asks
        /// for no card any more, and its keys play no card of its hand; neither table shows the hint to play one.
        /// </summary>
        [Fact]
        public void AnEndAgreedOnTheHostsTurnLeavesATableThatAsksForNoCardAndTakesNone() => WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            // The table hints show, as once the main menu has been passed through (MainMenuScreen.Unload).
            hostTable.Hints.Show();
            guestTable.Hints.Show();
            Assert.True(run(() => hostTable.getVars().MainState == GameTypes.MainState.Passing && guestTable.getVars().MainState == GameTypes.MainState.Passing));
            EachPassesFirstThree(hostTable, guestTable);
            // The cards played before the host's turn are laid where the server has them, as their moves
            // would lay them (these tables' cards have no speed), and the guest's seat plays as a computer
            // player does when its turn comes first.
            MethodInfo play = typeof(GameContext).GetMethod("PlayComputerCard", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(run(() =>
            {
                hostTable.s();
                GameTypes.RoundState round = hostTable.getVars().RoundState;
                if (hostTable.getVars().MainState == GameTypes.MainState.Scoring && round.CurPlayer == 1 && !round.Players[1].HasPlayed)
                    play.Invoke(hostTable, new object[] { (sbyte)1 });
                return hostTable.getStatusText() == "Your turn: play a card.";
            }));
            ClientSession host = games[0].GetMultiplayer().GetPreGame(), guest = games[1].GetMultiplayer().GetPreGame();
            host.a(false, false);
            Assert.True(run(() => guest.aO()));
            guest.a(true, true);
            Assert.True(run(() => games[0].HasSavedState() && games[1].HasSavedState()));

            Assert.Null(hostTable.getStatusText());
            Assert.Null(hostTable.Hints.Lines(false));
            Assert.Null(guestTable.Hints.Lines(false));
            int held = hostTable.getVars().PlayersCards[0].Hand.Cards.NumCards;
            for (int i = 0; i < held; i++)
            {
                hostTable.A(KeyCode.Right);
                hostTable.A(KeyCode.Enter);
            }
            Assert.Equal(held, hostTable.getVars().PlayersCards[0].Hand.Cards.NumCards);
        });

        /// <summary>
        /// A game with the host's seat of an online table, in a data folder of its own.
        /// </summary>
        private static void WithHostSeat(Action<HeartsGame, ClientSession> test)
        {
            string home = Path.Combine(Path.GetTempPath(), "HeartsOnline_" + Guid.NewGuid().ToString("N"));
            string oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            HeartsForm form = null;
            ClientSession host = null;
            try
            {
                form = new HeartsForm(new string[0], true, null, null, "NetworkOnlineGameTests", true, null, null, false);
                LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                HeartsGame game = new HeartsGame(form, modules, "Host", 0);
                host = Seat(form, true);
                test(game, host);
            }
            finally
            {
                host?.h().Destroy();
                form?.Dispose();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldHome);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }

        /// <summary>
        /// An online game started from the pre-game table (MultiplayerController.StartGame) runs in
        /// loading mode, so leaving its table for the menus (Escape, the table menu's Menus) takes
        /// the way to the paused network game menu (PSMP), whose Resume Game returns to the game's table.
        /// </summary>
        [Fact]
        public void LeavingAnOnlineGamesTableOpensThePausedNetworkGameMenuAndResumeReturns() => WithHostSeat((game, host) =>
        {
            // The table opens; only its cursor, at the end of the menu's transition, needs the window.
            Record.Exception(() => game.GetMultiplayer().StartGame(host));
            Assert.Equal(GameContext.SessionType.Online, game.GetHeartsGame().GetSessionType());
            Assert.True(game.IsLoadingMode());

            // Leaving the table takes the loading-mode branch (PreMpGameController.OpenMainMenu; its
            // screen change needs the window): the game stays in loading mode, where a local
            // game's leave would set bMU.
            game.SetMode(HeartsGame.GameMode.Menu);
            game.SetMenuVisible(true, false);
            Assert.Equal(HeartsGame.GameMode.Playing, game.GetMode());
            Assert.True(game.IsLoadingMode());

            // Its Resume Game (LayoutOptionsPage's Back) leaves the menus for the same game's table,
            // whose reset leaves the pre-game table's state to the game (its end vote reads it).
            Screens.PreMpGameController.ServerState rules = game.GetStateMachine().GetPreMpGameController().GetServerState();
            game.GetMultiplayer().Leave();
            game.GetStateMachine().GetTable().Reset();
            Assert.Same(rules, game.GetStateMachine().GetPreMpGameController().GetServerState());
            Assert.Equal(HeartsGame.GameMode.Menu, game.GetMode());
            Assert.True(game.GetMultiplayer().IsGameActive());

            // Leaving the online game (back to the pre-game table) ends its loading mode, so a local
            // game started next leaves its table for the menus.
            game.GetMultiplayer().EndGame();
            Assert.False(game.IsLoadingMode());
        });

        /// <summary>The lobby host holding the pre-game session, as Online Play made it.</summary>
        private static void Lobby(HeartsGame game, ClientSession session)
        {
            MultiplayerSession2 lobby = (MultiplayerSession2)RuntimeHelpers.GetUninitializedObject(typeof(MultiplayerSession2));
            typeof(MultiplayerSession2).GetField("preGame", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lobby, session);
            typeof(HeartsGame).GetField("multiplayerSession", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, lobby);
            typeof(MultiplayerGame).GetField("_mp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game.GetNetwork(), lobby);
        }

        /// <summary>
        /// The seat's table chat as the pre-game table gives it (PreMpGameController: its overlay on its chat
        /// frame, input on; atTheTable runs there), then Escape's paused network game menu in front of it
        /// (LayoutOptionsPage.OnData: the page's overlay on its own frame, input off).
        /// </summary>
        private static void PauseTheTablesChat(HeartsGame game, ClientSession seat, Action atTheTable = null)
        {
            game.InitializeGame();
            Lobby(game, seat);
            seat.O();
            ClientSession.ChatOverlay table = new ClientSession.ChatOverlay(seat.i(), null, true, 1f, 1f, false, (ref Engine.Dimension area) => area = new Engine.Dimension(20f, 10f, 300f, 100f), null);
            seat.A(table);
            table.A(true);
            table.a();
            atTheTable?.Invoke();
            ClientSession.ChatOverlay page = new ClientSession.ChatOverlay(seat.GetChat(), null, true, 1f, 1f, false, (ref Engine.Dimension area) => area = new Engine.Dimension(300f, 250f, 200f, 100f), null);
            seat.SetChatOverlay(page);
            seat.GetChat()?.Enable(false);
            page.SetActive(true);
            page.DoPostChecks();
        }

        /// <summary>
        /// After the paused game menu's Resume Game the table takes typed lines again: Space opens the prompt
        /// and the line typed reaches the other seat.
        /// </summary>
        [Fact]
        public void AfterResumeGameTheTablesChatTakesATypedLineToTheOtherSeat() => WithHostSeat((game, host) =>
        {
            ClientSession guest = Seat(game.GetProgram(), false);
            try
            {
                Connect(host, guest);
                Assert.True(NetworkTests.PollUntil(() => host.b((sbyte)1, false) && guest.a((sbyte)0) == "Alice", () => { game.GetProgram().oj += 0.05; host.p(); guest.p(); }));
                guest.O();
                PauseTheTablesChat(game, host);
                game.GetMultiplayer().Leave();

                host.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, Key = KeyCode.nM });
                foreach (char c in "Hi all")
                    host.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJy, BjC = c });
                host.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, Key = KeyCode.mJ });
                Assert.True(NetworkTests.PollUntil(() => guest.i().GetLineCount() == 1, () => { game.GetProgram().oj += 0.05; host.p(); guest.p(); }));
                Assert.Equal(("Alice", "Hi all"), (guest.i().GetLineName(0), guest.i().GetLineText(0)));
            }
            finally
            {
                guest.h().Destroy();
            }
        });

        /// <summary>
        /// With the chat on the screen (Chat Settings: Screen), the table's lines stand after Resume Game
        /// where they stood before the pause (the table's menu sets their top below its clocks), not in the
        /// paused game menu's place.
        /// </summary>
        [Fact]
        public void AfterResumeGameTheTablesScreenLinesStandWhereTheyStoodBeforeThePause() => WithHostSeat((game, host) =>
        {
            FieldInfo x = typeof(ChatPanel).GetField("originX", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo lines = typeof(ChatPanel).GetField("visibleLines", BindingFlags.NonPublic | BindingFlags.Instance);
            object First() => ((System.Collections.IList)lines.GetValue(host.i()))[0];
            (object, float) Stand() => (x.GetValue(host.i()), ((ChatPanel.LineLayout)First().GetType().GetField("Layout").GetValue(First())).Y);
            (object, float) stood = default;
            PauseTheTablesChat(game, host, () =>
            {
                // The table's menu sets the lines' top below its clocks (InGameMenu), then a line comes.
                host.i().A(false);
                host.i().SetTopOffset(null);
                host.i().AddChatLine(0, "Bob", "Hello", null, false, true);
                stood = Stand();
            });
            Assert.NotEqual(stood, Stand());
            game.GetMultiplayer().Leave();
            Assert.Equal(stood, Stand());
        });

        /// <summary>
        /// The pre-game table's Leave -> Yes after the player quit the game (its leave already sent):
        /// the pre-game session is closed, so the lobby host is gone and Online Play logs in anew.
        /// </summary>
        [Fact]
        public void LeavingThePreGameTableAfterAQuitClosesItsSession() => WithHostSeat((game, host) =>
        {
            game.InitializeGame();
            Lobby(game, host);
            game.SetNetworkFlag(true);
            Screens.PreMpGameController table = game.GetStateMachine().GetPreMpGameController();
            table.A(host);
            host.LeaveLocal(ClientSession.DisconnectReason.Quit);

            // Its screen change (the menus) needs the window.
            Record.Exception(() => typeof(Screens.PreMpGameController).GetMethod("OnLeaveConfirmed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(table, new object[] { App.Widgets.WindowManager.DialogResult.BSO }));
            Assert.Null(game.GetLobbyHost());
            Assert.Null(game.GetNetwork().GetSession());
        });

        /// <summary>
        /// An End Game request the host agrees to ends the game on every seat, and each seat's table is
        /// told its game is over (the pre-game table's ready handler with false), so leaving the table
        /// goes back to the pre-game table.
        /// </summary>
        [Fact]
        public void AnAgreedEndGameRequestEndsEverySeatsTable()
        {
            DisplayProfile clock = (DisplayProfile)RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm));
            GC.SuppressFinalize(clock);
            ClientSession host = Seat(clock, true);
            ClientSession guest = Seat(clock, false);
            int over = 0;
            foreach (ClientSession seat in new[] { host, guest })
                seat.A(null, null, null, null, null, null, null, null, null, null, (s, ready) => over += ready ? 0 : 1, null, null, null, null, null);
            try
            {
                Connect(host, guest);
                Func<Func<bool>, bool> run = done => NetworkTests.PollUntil(done, () => { clock.oj += 0.05; host.p(); guest.p(); host.Q(); guest.Q(); });
                Assert.True(run(() => host.b((sbyte)1, false) && guest.a((sbyte)0) == "Alice"));
                Assert.True(host.HandleGameStart(0, null));
                Assert.True(guest.HandleGameStart(0, null));
                over = 0;
                guest.a(false, false);
                Assert.True(run(() => host.aO() && guest.aO()));

                host.a(true, true);
                Assert.True(run(() => host.IsOver() && guest.IsOver() && over == 2));
                Assert.Contains(guest.ChatLines, l => System.Text.Encoding.UTF8.GetString(l.Data) == "The game was ended by agreement.");
            }
            finally
            {
                host.h().Destroy();
                guest.h().Destroy();
            }
        }

        /// <summary>
        /// An End Game request nobody answers lapses after the request time (30 s) on every seat.
        /// </summary>
        [Fact]
        public void AnUnansweredEndGameRequestLapses()
        {
            DisplayProfile clock = (DisplayProfile)RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm));
            GC.SuppressFinalize(clock);
            ClientSession host = Seat(clock, true);
            ClientSession guest = Seat(clock, false);
            try
            {
                Connect(host, guest);
                Func<Func<bool>, bool> run = done => NetworkTests.PollUntil(done, () => { clock.oj += 0.05; host.p(); guest.p(); host.Q(); guest.Q(); });
                Assert.True(run(() => host.b((sbyte)1, false) && guest.a((sbyte)0) == "Alice"));
                Assert.True(host.HandleGameStart(0, null));
                guest.a(false, false);
                Assert.True(run(() => host.aO() && guest.aO()));

                clock.oj += 29;
                host.Q();
                Assert.True(host.aO());
                clock.oj += 2;
                Assert.True(run(() => !host.aO() && !guest.aO()));
                Assert.Contains(host.ChatLines, l => System.Text.Encoding.UTF8.GetString(l.Data) == "The End Game request was not answered in time.");
            }
            finally
            {
                host.h().Destroy();
                guest.h().Destroy();
            }
        }
    }
}
