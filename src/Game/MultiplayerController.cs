/*
 * Holds the running online Hearts game and routes its traffic. MultiplayerController.StartGame
 * checks a lobby client session, builds a MultiplayerGame2 from it, flags speech-bubble setup and
 * queues the menu's online transition. Update applies that setup once the session exists and the
 * game is loaded, then returns to the menus when ReturnState reaches 2. MultiplayerGame2 copies
 * seat, ranking and rules data at construction, registers OnParticipantMessage with the session
 * and sorts incoming messages by type: to session handlers, to the controller's return timer, or
 * to the game's user-message handlers. The controller's getters and senders forward to the current
 * MultiplayerGame2 and fall back to defaults when there is none.
 */
using System;

namespace Game
{
	public class MultiplayerController
    {
        /// <summary>
        /// Fetched once from the context in the constructor; all UI, state-machine, lobby and
        /// timing access goes through this reference.
        /// </summary>
        readonly HeartsGame					game;
        readonly GameContext				context;
        readonly Utilities.Logger2			logger;
        /// <summary>
        /// Set by RequestRefresh and cleared only in Update, after the lobby session is found and
        /// the game reports loaded; until then Update retries on every call.
        /// </summary>
        private bool						setupPending;
        /// <summary>
        /// Null if no game is running.
        /// </summary>
        public MultiplayerGame2				CurrentGame;
        /// <summary>
        /// Return-to-menus state: 0 idle, 1 waiting for ReturnDeadline, 2 due. UpdateReturnTimer
        /// advances it, and Update and StartGame reset it to 0.
        /// </summary>
        public sbyte						 ReturnState;
        /// <summary>
        /// Program time at which state 1 turns into 2; only meaningful while ReturnState is 1.
        /// </summary>
        public double						ReturnDeadline;

        /// <summary>
        /// Added to the program's TotalTime, so it uses TotalTime's units; a first timer call at
        /// TotalTime 100.0 gives a deadline of 110.0.
        /// </summary>
        const double ReturnDelay = 10.0;

        /// <summary>
        /// The game reference is taken from the context here and kept for the controller's
        /// lifetime.
        /// </summary>
        public MultiplayerController(GameContext gameContext)
        {
            logger = gameContext.Logger;
            context = gameContext;
            game = context.GetGame();
        }

        /// <summary>
        /// Runs two independent steps: the pending bubble setup, which only runs while a game
        /// exists, and the return check, which also runs when CurrentGame is null.
        /// </summary>
        public void Update()
        {
            // Handle updates.
            if (CurrentGame != null)
            {
                CurrentGame.Clear();

                // A request made before loading finishes just waits. The flag stays set until both
                // the lobby session and the loaded game are there.
                if (setupPending)
                {
                    var preGame = FindPreGame();
                    if (preGame != null && game.GetHeartsGame().IsLoaded(false))
                    {
                        game.GetStateMachine().GetPreMpGameController().UpdateChatPlacement(preGame, false);

                        ref var vars = ref game.GetHeartsGame().GetVariables();
                        var numPlayers = preGame.GetPlayerCount();

                        // The last seat is anchored Right and the others Left; with 4 players,
                        // seats 0 to 2 are Left and seat 3 is Right. The numPlayers guards skip
                        // seats the session lacks. Any other NumPlayers only logs an error, and
                        // the skin loop below still runs.
                        if(vars.NumPlayers == 3)
                        {
                            if (numPlayers > 0)
                                preGame.GetSpeechBubble(0, true)?.SetAnchorSide(global::App.Cameras.SpeechBubble.BubbleSide.Left);
                            if (numPlayers > 1)
                                preGame.GetSpeechBubble(1, true)?.SetAnchorSide(global::App.Cameras.SpeechBubble.BubbleSide.Left);
                            if (numPlayers > 2)
                                preGame.GetSpeechBubble(2, true)?.SetAnchorSide(global::App.Cameras.SpeechBubble.BubbleSide.Right);
                        }
                        else if(vars.NumPlayers == 4)
                        {
                            if (numPlayers > 0)
                                preGame.GetSpeechBubble(0, true)?.SetAnchorSide(global::App.Cameras.SpeechBubble.BubbleSide.Left);
                            if (numPlayers > 1)
                                preGame.GetSpeechBubble(1, true)?.SetAnchorSide(global::App.Cameras.SpeechBubble.BubbleSide.Left);
                            if (numPlayers > 2)
                                preGame.GetSpeechBubble(2, true)?.SetAnchorSide(global::App.Cameras.SpeechBubble.BubbleSide.Left);
                            if (numPlayers > 3)
                                preGame.GetSpeechBubble(3, true)?.SetAnchorSide(global::App.Cameras.SpeechBubble.BubbleSide.Right);
                        }
                        else
                            logger.Error("Bad num players: " + vars.NumPlayers);

                        // Bounded by both counts: a seat gets its skin only if the game's
                        // NumPlayers and the session's player count both cover it.
                        for(sbyte num = 0; num < vars.NumPlayers; ++num)
                        {
                            if(numPlayers > num)
                            {
                                preGame.GetSpeechBubble(num, true)?.SetSkin(game.GetPlayerSettings()?.GetAvatarManager());
                                // The lambda captures preGame and reads the emoticons each time
                                // the bubble asks, not once here.
                                preGame.GetSpeechBubble(num, true)?.SetSourceProvider(() => preGame.i()?.GetEmoticons());
                                if (num == preGame.GetLocalPlayerNum())
                                    preGame.GetSpeechBubble(num, true)?.SetScaleOverride(1.2f);
                                else
                                    preGame.GetSpeechBubble(num, true)?.SetScaleOverride(1.2f);
                            }
                        }

                        // Cleared only after the layout has been applied, so a failed lookup above
                        // leaves the setup pending for the next Update.
                        setupPending = false;
                    }
                }
            }

            // Look at exiting game state. This is done separately because menu screens may request that
            // the game exits, but the game can't immediately transition.
            if (ReturnState == 2)
            {
                // State 2 is set only by UpdateReturnTimer. Resetting to 0 here means the next
                // pre-game message starts a fresh timer.
                logger.Info(string.Format("Returning to menus [{0}].", ReturnState));

                // With no game, the forwarding methods below log "No mp game." and return their
                // defaults.
                CurrentGame = null;

                ReturnState = 0;
                ReturnDeadline = 0;

                // Transit to start.
                game.GetMainMenu().Show(true, true);
            }
        }

        /// <summary>
        /// The local seat must lie in [0, player count); with 4 players, 0 to 3 pass and -1 or 4
        /// fail. Failing checks return false before any state changes.
        /// </summary>
        public bool StartGame(ClientSession preGame)
        {
            if (preGame == null)
            {
                logger.Error("No preGame.");
                return false;
            }

            if (preGame.GetLocalPlayerNum() < 0 || preGame.GetLocalPlayerNum() >= preGame.GetPlayerCount())
            {
                logger.Error(string.Format("Bad local player num {0}.", preGame.GetLocalPlayerNum()));
                return false;
            }

            // Clearing ReturnState keeps a timer left over from an earlier game from sending the
            // new one back to the menus.
            CurrentGame = null;
            ReturnState = 0;
            // The constructor registers its message handler on preGame and reads seats, rankings
            // and the server state, so the session must already be filled in.
            CurrentGame = new MultiplayerGame2(game, this, preGame);

            // Only arms the bubble setup; the next Update applies it.
            this.RequestRefresh();
            game.GetStateMachine().GetGameScreen().ResetView();

            // The table opens as for Local Play: the menu's transition starts the online session. The
            // game is in loading mode (bMu) while it runs: leaving its table opens the paused game menu.
            game.SetSaveState(GameContext.GameKind.bMu);
            global::App.Menus.MainMenuScreen menu = game.GetStateMachine().GetMenuScreen();
            menu.QueueTransition(GameContext.SessionType.Online, true, null, null);
            // Returns whatever the menu screen's f() reports after the transition is queued.
            return menu.f();
        }

        /// <summary>
        /// Only sets the flag; the work happens in Update once the session and game are ready.
        /// </summary>
        internal void RequestRefresh()
        {
            setupPending = true;
        }

        private ClientSession FindPreGame()
        {
            // Looked up through the lobby host on every call, not through CurrentGame. This lets
            // callers such as IsLocalTurn and Leave use it when no game exists. It yields null
            // when there is no lobby host.
            return game.GetLobbyHost()?.GetClientSession();
        }

        public void HandlePreGame(ClientSession preGame)
        {
        }

        public void ShowLobby()
        {
            // Only starts the pre-game controller's result submission; NotifyGameEnded calls it
            // after ReportGameResult.
            game.GetStateMachine().GetPreMpGameController().SubmitGameResultsAsync();
        }

        public void EndGame()
        {
            // ReturnState is left as it is, so a running return timer can still bring Update back
            // to the menus.
            CurrentGame = null;
            // The loading mode the online game ran in (StartGame) ends with it: a local game's table
            // leaves for the menus again, not for the paused network game menu.
            game.SetSaveState(GameContext.GameKind.bMU);
        }

        /// <summary>
        /// The paused game menu's Back and Resume Game: the game leaves its menus for its table, in the
        /// table's mode (the menus run it in Playing, drawing no table), and the table gets its own chat back.
        /// </summary>
        public void Leave()
        {
            game.SetMode(HeartsGame.GameMode.Menu);
            // Skipped without error when there is no lobby host or session.
            FindPreGame()?.RestoreChatOverlay();
        }

        public bool IsGameActive()
        {
            // True from a successful StartGame until EndGame or Update's return to menus.
            return CurrentGame != null ? true : false;
        }

        public void UpdateReturnTimer()
        {
            // The first call arms the timer, and later calls only compare times. Once the state is
            // 2, further calls do nothing until Update resets it. Trace: a call at TotalTime 50
            // gives state 1 and deadline 60; a call at 55 stays at 1; a call at 60 gives 2. The
            // state moves only when this is called, so without further calls it stays at 1.
            if (ReturnState == 0)
            {
                ReturnState = 1;
                ReturnDeadline = game.GetProgram().TotalTime + ReturnDelay;
            }
            else if (ReturnState == 1)
            {
                if (game.GetProgram().TotalTime >= ReturnDeadline)
                {
                    ReturnState = 2;
                }
            }
        }

        public bool BroadcastText(bool highlight, string text)
        {
            // Uses the lobby session directly, so chat can be sent with no CurrentGame; the result
            // is the session's send result.
            ClientSession preGame = null;
            if (game.GetLobbyHost() != null)
            {
                preGame = game.GetLobbyHost().GetClientSession();
            }
            if (preGame == null)
            {
                logger.Error("No preGame.");
                return false;
            }
            return preGame.SendChatText(highlight, -1, -1, text, null);
        }

        public int GetPlayerCount()
        {
            // The getters below return 0, false or null without a game. Seat 0 is a real seat, so
            // callers should check IsGameActive when the default matters.
            if (CurrentGame == null)
            {
                logger.Error("No mp game.");
                return 0;
            }
            return CurrentGame.GetPlayerCount();
        }

        public bool IsHumanPlayer(sbyte player)
        {
            if (CurrentGame == null)
            {
                logger.Error("No mp game.");
                return false;
            }
            return CurrentGame.IsPlayerHuman(player);
        }

        public int GetTrickCount()
        {
            if (CurrentGame == null)
            {
                logger.Error("No mp game.");
                return 0;
            }
            return CurrentGame.GetTrickCount();
        }

        public GameData.PlayerRecord GetRules()
        {
            if (CurrentGame == null)
            {
                logger.Error("No mp game.");
                return null;
            }
            return CurrentGame.GetRulesSettings();
        }

        public sbyte GetLocalPlayer()
        {
            if (CurrentGame == null)
            {
                logger.Error("No mp game.");
                return 0;
            }
            return CurrentGame.GetLocalPlayer();
        }

        public bool IsRanked()
        {
            // The ranking accessors return their defaults quietly, without logging, when there is
            // no game.
            if(CurrentGame == null)
                return false;
            return CurrentGame.IsRanked();
        }

        public Utilities.LocalizedText GetRankLabel(bool round, int player)
        {
            if (CurrentGame == null)
                return null;
            return CurrentGame.GetRankLabel(round, player);
        }

        public void SetRanking(int player, NetworkMessages.MatchInfo ranking)
        {
            if (CurrentGame == null)
                return;
            CurrentGame.SetRanking(player, ranking);
        }

        public ClientSession GetPreGame()
        {
            if (CurrentGame == null)
            {
                logger.Error("No mp game.");
                return null;
            }
            return CurrentGame.GetPreGame();
        }

        public bool IsLocalTurn()
        {
            // Before StartGame, for example in the lobby, the turn comes from the lobby session,
            // and is false if there is none.
            if (CurrentGame == null)
            {
                var preGame = FindPreGame();
                if (preGame == null)
                    return false;
                return preGame.IsLocalTurn();
            }
            return CurrentGame.IsLocalTurn();
        }

        public void NotifyGameEnded()
        {
            // The result is reported before the asynchronous submission starts.
            game.GetStateMachine().GetPreMpGameController().ReportGameResult();
            ShowLobby();
        }

        public bool SendMessage(NetworkMessages.NetworkPacket packet)
        {
            if (CurrentGame == null)
            {
                logger.Error("No mp game.");
                return false;
            }
            return CurrentGame.SendMessage(packet);
        }

        public bool SendMessageToPlayer(sbyte player, NetworkMessages.NetworkPacket packet)
        {
            if (CurrentGame == null)
            {
                logger.Error("No mp game.");
                return false;
            }
            return CurrentGame.SendMessageToPlayer(player, packet);
        }

        /// <summary>
        /// Nothing goes out on the network here. MultiplayerGame2.HandleMessage calls this for
        /// direct messages received from a player, and the data goes to the game's
        /// HandleUserMessage.
        /// </summary>
        public bool SendUserMessage(sbyte player, ProtocolHelper.MessageType type, byte[] data)
        {
            return game.GetHeartsGame().HandleUserMessage(player, type, data);
        }

        public bool BroadcastUserMessage(ProtocolHelper.MessageType type, byte[] data)
        {
            // Called by MultiplayerGame2.HandleMessage for non-direct messages; the game's
            // broadcast handler gets no sender.
            return game.GetHeartsGame().HandleBroadcastMessage(type, data);
        }
    }

    /// <summary>
    /// A snapshot of the client session when a game starts, plus routing for the session's incoming
    /// messages. Most getters treat negative or zero fields as "Not setup.".
    /// </summary>
    public class MultiplayerGame2
    {
        /// <summary>
        /// Copies of one seat's id, ranking entry and preferences taken at construction.
        /// </summary>
        private class PlayerSlot
        {
            public NetworkMessages.PlayerId playerId;
            public ClientSession.PlayerRankingEntry ranking;
            public ClientSession.PlayerPreferences seat;
        }

        HeartsGame game;
        MultiplayerController controller;
        ClientSession preGame;
        NetworkMessages.GameType gameType;
        bool ranked;
        readonly Utilities.Logger2 logger;
        /// <summary>
        /// localPlayer, currentPlayer and trickCount start at -1 and playerCount at 0. The getters
        /// treat these values as "not set up".
        /// </summary>
        sbyte localPlayer;
        int currentPlayer;
        int playerCount;
        int trickCount;
        /// <summary>
        /// Four fixed slots. A seat without a ranking entry keeps the blank slot made in the
        /// constructor.
        /// </summary>
        readonly PlayerSlot[] players = new PlayerSlot[4];
        readonly Utilities.LocalizedText[] rankLabels = new Utilities.LocalizedText[4];
        readonly Utilities.LocalizedText[] roundLabels = new Utilities.LocalizedText[4];
        /// <summary>
        /// The pre-game controller's server state, taken when the game is built; it supplies the
        /// trick counts and rules settings.
        /// </summary>
        Screens.PreMpGameController.ServerState serverState;

        /// <summary>
        /// The "up-casted" MP system.
        /// </summary>
        public MultiplayerController GetController()
        {
            return controller;
        }
        public NetworkMessages.GameType GetGameType()
        {
            return gameType;
        }
        /// <summary>
        /// True if the game is a ranked game.
        /// </summary>
        public bool IsRanked()
        {
            return ranked;
        }
        /// <summary>
        /// The pre-mpgame object as passed in to setup.
        /// </summary>
        public ClientSession GetPreGame()
        {
            return preGame;
        }
        public Screens.PreMpGameController.ServerState GetRules()
        {
            // Returns the whole server state; the controller's GetRules uses GetRulesSettings
            // instead.
            return serverState;
        }

        public MultiplayerGame2(HeartsGame game_, MultiplayerController controller_, ClientSession preGame_)
        {
            // Log lines from this game are tagged with the game's name and sent to the program's
            // log.
            logger = new Utilities.Logger2(game_.GetGameName() + ":MpGame", new Utilities.Logger2.LogSink(game_.program.Log), "HeartsMpGame::");

            game = game_;
            logger.Assert(game != null, "No game.");

            controller = controller_;
            logger.Assert(controller != null, "No hearts mp.");

            preGame = preGame_;
            logger.Assert(preGame != null, "No preGame.");
            logger.Assert(preGame_.GetLocalPlayerNum() >= 0 && preGame_.GetLocalPlayerNum() < preGame_.GetPlayerCount(), "Bad local player num.");

            // Sentinels are set first and then overwritten from the session below.
            localPlayer = -1;
            currentPlayer = -1;
            playerCount = 0;
            trickCount = -1;

            // Record things from pre game.

            for (int index = 0; index < 4; ++index)
                players[index] = new PlayerSlot();

            // From here on, the session's messages go to OnParticipantMessage.
            preGame_.SetMessageHandlers(OnParticipantMessage, ProtocolHelper.GetMessageName);

            localPlayer = preGame_.GetLocalPlayerNum();
            currentPlayer = preGame_.GetCurrentPlayerNum();
            playerCount = preGame_.GetPlayerCount();
            gameType = preGame_.GetGameType();
            ranked = preGame_.IsRanked();

            // A seat whose ranking entry is null keeps its blank PlayerSlot and null labels.
            for (sbyte slot = 0; slot < preGame_.GetPlayerCount(); ++slot)
            {
                var entry = preGame_.GetRankingEntry(slot, true);
                if (entry != null)
                {
                    // Built with the PlayerRankingEntry and PlayerPreferences constructors from
                    // the session's entries for this seat.
                    players[slot] = new PlayerSlot()
                    {
                        playerId = preGame_.GetPlayerId(slot),
                        ranking = new ClientSession.PlayerRankingEntry(entry),
                        seat = new ClientSession.PlayerPreferences(preGame_.GetPreferences(slot, true))
                    };

                    // Ranked seats show match id and round text from SessionExtensions, and
                    // SetRanking can replace them later. Unranked seats get null, which
                    // GetRankLabel returns as is.
                    if (ranked)
                    {
                        rankLabels[slot] = new Utilities.LocalizedText(SessionExtensions.GetMatchId(entry.Ranking).ToString());
                        roundLabels[slot] = new Utilities.LocalizedText(SessionExtensions.GetRound(entry.Ranking).ToString());
                    }
                    else
                    {
                        rankLabels[slot] = null;
                        roundLabels[slot] = null;
                    }
                }
            }

            serverState = new Screens.PreMpGameController.ServerState(game.GetStateMachine().GetPreMpGameController().GetServerState());
            // Indexed by player count, so TrickCounts needs an entry at playerCount; with 4
            // players this reads TrickCounts[4].
            trickCount = serverState.GameVars.TrickCounts[playerCount];
        }

        public bool IsLocalTurn()
        {
            if (localPlayer < 0)
            {
                logger.Error("Not setup.");
                return false;
            }

            // currentPlayer changes after construction only through SetCurrentPlayer.
            return localPlayer == currentPlayer;
        }

        public int GetPlayerCount()
        {
            if (playerCount <= 0)
            {
                logger.Error("Not setup.");
                return 0;
            }
            return playerCount;
        }

        public bool IsPlayerHuman(sbyte player)
        {
            // The seat is checked against the snapshot playerCount and then against the live
            // session count. With playerCount 4, seat 2 is human if the session has at least 3
            // players and seat 2 has not left.
            if (preGame == null || playerCount <= 0)
            {
                logger.Error("Not setup.");
                return false;
            }

            if (player < 0 || player >= playerCount)
            {
                logger.Error(string.Format("Bad pnum {0} ({1}).", player, playerCount));
                return false;
            }

            if (player >= preGame.GetPlayerCount())
            {
                logger.Error(string.Format("Player {0} is not human.", player));
                return false;
            }

            return !preGame.HasLeft(player);
        }

        public int GetTrickCount()
        {
            if (trickCount < 0)
            {
                logger.Error("Not setup.");
                return 0;
            }
            return trickCount;
        }

        public GameData.PlayerRecord GetRulesSettings()
        {
            return serverState.RulesSettings;
        }

        public sbyte GetLocalPlayer()
        {
            if (localPlayer < 0)
            {
                logger.Error("Not setup.");
                return 0;
            }
            return localPlayer;
        }

        public int GetCurrentPlayer()
        {
            if (currentPlayer < 0)
            {
                logger.Error("Not setup.");
                return 0;
            }
            return currentPlayer;
        }

        public bool SetCurrentPlayer(int player)
        {
            if (preGame == null)
            {
                logger.ReportNotSetUp();
                return false;
            }
            if (currentPlayer < 0)
            {
                logger.Error("Not already setup.");
                return false;
            }
            // Bounded by the live session count, not the snapshot playerCount.
            if (player < 0 || player >= preGame.GetPlayerCount())
            {
                logger.Error(string.Format("Bad pl {0} ({1})", player, preGame.GetPlayerCount()));
                return false;
            }

            currentPlayer = player;

            return true;
        }

        public string GetPlayerName(int player)
        {
            // Reads the seat through ArrayUtil.SafeGet; a blank slot has no ranking, so the name
            // is null.
            return Utilities.ArrayUtil.SafeGet(players, player, true, true).ranking?.Name;
        }

        public Utilities.LocalizedText GetRankLabel(bool round, int player)
        {
            if (playerCount <= 0)
            {
                logger.Error("Not setup.");
                return null;
            }
            if (player < 0)
            {
                logger.Error(string.Format("Bad player num {0}.", player));
                return null;
            }

            // Seats at or past playerCount yield null without logging; only negative seats are
            // logged.
            if (player >= playerCount)
                return null;

            if (!round)
                return rankLabels[player];
            else
                return roundLabels[player];
        }

        public void SetRanking(int player, NetworkMessages.MatchInfo ranking)
        {
            if (playerCount <= 0)
            {
                logger.Error("Not setup.");
                return;
            }
            if (player < 0)
            {
                logger.Error(string.Format("Bad player num {0}.", player));
                return;
            }
            if (ranking == null)
            {
                logger.Error("No ranking.");
                return;
            }
            if (player >= playerCount)
                return;

            // Both labels are replaced together from the MatchInfo; out-of-range seats are ignored
            // above.
            rankLabels[player] = new Utilities.LocalizedText(ranking.MatchId.ToString());
            roundLabels[player] = new Utilities.LocalizedText(ranking.Round.ToString());
        }

        public void Clear()
        {
        }

        public bool SendMessage(NetworkMessages.NetworkPacket packet)
        {
            // Checks run in order: setup, then a null packet, then the send. Debug logging happens
            // only after a successful send and only at log level 2 or higher.
            if (preGame == null || localPlayer < 0)
            {
                logger.ReportNotSetUp();
                return false;
            }

            if (packet == null)
            {
                logger.ReportNullArgument();
                return false;
            }

            if (!preGame.PostMessage(packet))
            {
                logger.Error(string.Format("Could not send msg {0} to server.", ProtocolHelper.ToMessageType(packet)));
                return false;
            }
            if (game.pendingSettings.LogLevel >= 2)
            {
                logger.Debug(string.Format("Sent msg {0} to server.", ProtocolHelper.ToMessageType(packet)));
            }

            return true;
        }

        public bool SendMessageToPlayer(sbyte player, NetworkMessages.NetworkPacket packet)
        {
            if (preGame == null || localPlayer < 0)
            {
                logger.ReportNotSetUp();
                return false;
            }

            if (packet == null)
            {
                logger.ReportNullArgument();
                return false;
            }

            // A seat with no ranking entry returns false without logging; the entry's name is used
            // in both log lines below.
            var entry = preGame?.GetRankingEntry(player, true);
            if (entry == null)
                return false;

            if (!preGame.SendMessageToPlayer(player, packet))
            {
                logger.Error(string.Format("Could not send msg {0} to player {1} ({2}, {3}).", ProtocolHelper.ToMessageType(packet), player, entry.Name, preGame.DescribePlayer(player, true)));
                return false;
            }
            if (game.pendingSettings.LogLevel >= 2)
            {
                logger.Debug(string.Format("Sent msg {0} to {1} ({2}).", ProtocolHelper.ToMessageType(packet), entry.Name, preGame.DescribePlayer(player, true)));
            }

            return true;
        }

        private bool OnParticipantMessage(bool direct, ClientSession.ParticipantMode mode, ClientSession.MessageArgs args)
        {
            // Only SpectatorMode messages are unpacked and routed; any other mode is logged and
            // refused.
            switch (mode)
            {
                case ClientSession.ParticipantMode.SpectatorMode: return HandleMessage(direct, args.Sender, args.Type, args.Data);
                default:
                    logger.Error(string.Format("Unexpected message type {0}.", mode));
                    return false;
            }
        }

        /// <summary>
        /// The order of checks matters. Types 115, 155 and 160 lie inside 100 to 199, so they must
        /// be tested before that range. The 200 to 214 range is refused next, then 100 to 199, then
        /// user types 1 to 25. Everything else, such as 0, 26 to 99 or 215 and up, is logged and
        /// refused. Trace: a direct type 12 reaches controller.SendUserMessage.
        /// </summary>
        public bool HandleMessage(bool direct, sbyte sender, byte type, byte[] data)
        {
            if (preGame == null)
            {
                logger.ReportNotSetUp();
                return false;
            }

            // *** We could check if msg is for multi-player during a single player game but I think most of those messages are ones
            // we would want to continue to process, even in a single player game. ***

            // Special case: game start.
            if (type == 115)
                return preGame.HandleGameStart(sender, data);
            // Only the data is passed on; the sender is dropped for this type.
            if(type == 155)
                return preGame.HandleServerData(data);

            // Special case: Player's ranking has changed.
            if (type == 160)
            {
                // Data that fails to deserialize returns false without logging.
                var channels = ChannelExtensions.DeserializeChannelPair(data);
                if (channels == null)
                    return false;

                if (game.pendingSettings.LogLevel > 0)
                {
                    logger.Info(string.Format("Got ranking change for player {0} ({1} -> {2}).", channels.Slot, channels.SecondaryChannel, channels.PrimaryChannel));
                }

                // The game-side ranking update is limited to valid seats that have not left. The
                // session's HandleRankingChange still gets the data in every case that
                // deserialized.
                if (preGame.IsPlayerValid(channels.Slot, false) && !preGame.HasLeft(channels.Slot))
                {
                    game.GetHeartsGame().UpdatePlayerRanking(preGame.GetPlayerId(channels.Slot).UserId, preGame.GetPlayerName(channels.Slot), channels.PrimaryChannel, channels.SecondaryChannel);
                }

                return preGame.HandleRankingChange(data);
            }

            // External messages are ignored because these can be used across many apps.
            // Many of them are not handled by MPS anyway.
            if (type >= 200 && type <= 214)
            {
                logger.Warn(string.Format("Ingoring MPS external message {0} from player {1}.", (MultiplayerSession.ExternalMessageKind)type, sender));
                return false;
            }

            // PreGame specific message.
            if (type >= 100 && type <= 199)
            {
                // While the game has a saved state, every remaining 100 to 199 type only advances
                // the return timer and reports itself handled; its content is not processed. The
                // first such message arms the timer, and one arriving after the deadline sets
                // state 2.
                if (game.HasSavedState() && controller != null)
                {
                    if (game.pendingSettings.LogLevel > 0)
                    {
                        logger.Debug(string.Format("Got Pre game message {0} from player {1} - returning to pre game screen soon.", type, sender));
                    }
                    controller.UpdateReturnTimer();
                    return true;
                }
                // Only 110 and 149 return the handler's result. Other types still reach
                // HandlePreGameMessage below but always return false.
                if (type == 110 || type == 149)
                    return preGame.HandlePreGameMessage(direct, sender, (ClientSession.MessageType)type, data);
                else
                {
                    var phase = game.GetHeartsGame().GetContext().State;
                    logger.Warn(game.GetGameName() + string.Format(": Unexpected PreMpGame message {0} from player {1} in state {2}.", (ClientSession.MessageType)type, sender, phase));
                    if (type == 117)
                    {
                        // The extra warning for 117 applies only while dealing, playing, or
                        // passing in StartPassing.
                        if (phase == GameContext.GamePhase.Dealing || phase == GameContext.GamePhase.Playing || (phase == GameContext.GamePhase.Passing && game.GetHeartsGame().GetContext().PassingVars.State == PassingController.PassingState.StartPassing))
                        {
                            logger.Warn(game.GetGameName() + string.Format(": Player {0} is trying to start and we have already started.", sender));
                        }
                    }
                    // Attempt to process the message anyway.
                    preGame.HandlePreGameMessage(direct, sender, (ClientSession.MessageType)type, data);
                    return false;
                }
            }

            if (type < 1 || type > 25)
            {
                logger.Error(string.Format("Unexpected user msg {0} from player {1}.", type, sender));
                return false;
            }
            // The cast comes after the range check, so messageType always holds 1 to 25.
            var messageType = (ProtocolHelper.MessageType)type;

            if (game.pendingSettings.LogLevel >= 2)
            {
                logger.Debug(string.Format("Got user msg {0} from player {1}.", messageType, sender));
            }

            if (controller == null)
            {
                logger.ReportMissingObject();
                return false;
            }

            // Direct messages reach the per-player handler with their sender; others go to the
            // broadcast handler without one.
            if (direct)
            {
                return controller.SendUserMessage(sender, messageType, data);
            }
            else
            {
                return controller.BroadcastUserMessage(messageType, data);
            }
        }
    }
}
