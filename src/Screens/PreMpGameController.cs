/*
 * Runs the multiplayer pre-game table for a hearts game. ConfigureTable hands a fixed set of
 * callbacks to the lobby's ClientSession, and the session then calls back to enter the pre-game
 * screen, bind and refresh buttons, swap table state, start or return from a game, give a departed
 * player's seat to the computer, and handle a disconnect. The nested ServerState is the state
 * shared across the table: a set-up flag, settings hash, dealer seat, per-seat win counts and the
 * board and record data. The host serializes it and every other player replaces its own copy with
 * the host's. After a game, ReportGameResult counts wins and SubmitGameResultsAsync posts ranked
 * scores to the lobby host.
 */
using System.Threading.Tasks;
using Engine;
using ProtoBuf;
using Account;
using App.Core;
using App.Menus;
using App.Widgets;
using App.Cameras;
using Game;
using Utilities;
namespace Screens
{
    /// <summary>
    /// Screen controller built on PreGameWindowHost. Its buttons, such as StartButton, PlayersList,
    /// RulesChange and the computer-player controls, are inherited from that host. Most of its work
    /// runs through the session callbacks registered in ConfigureTable, not through direct calls.
    /// </summary>
    public class PreMpGameController : PreGameWindowHost
    {
        /// <summary>
        /// Scale passed to the chat overlay when DeviceDetector.IsHybridDesktopOrOff() is true;
        /// otherwise the overlay gets 1.
        /// </summary>
        internal const float     ButtonScale  = 0.75f;
        /// <summary>
        /// Seat count. It sizes ServerState.Scores and bounds the loops that zero scores and swap
        /// their byte order.
        /// </summary>
        internal const sbyte     MaxSeats     = 4;
        private readonly HeartsGame  game;
        private readonly Logger2     log;
        /// <summary>
        /// Set from game.GetHeartsGame() in ConfigureTable and RefreshHearts and set to null by
        /// ResetState. CanAcceptConnection and TakeOverPlayer test it for null before use.
        /// </summary>
        private        GameContext   context;
        /// <summary>
        /// Only checked for null in ConfigureTable; if it is null there, no session callbacks are
        /// registered.
        /// </summary>
        private        NetworkAccount account;
        /// <summary>
        /// Set to PlayersList by BindSessionControls and set to null by ClearChatSource,
        /// OnEnterPreGame and ResetState. UpdateSessionControls does nothing unless it still equals
        /// PlayersList, so it marks whether the controls are bound.
        /// </summary>
        private        ChatSource    chatSource;
        /// <summary>
        /// Table state exchanged through SyncGameState. It is never null: the constructor path,
        /// ResetState and the bad-rules branch each create a new one, and SyncGameState only swaps
        /// in a deserialized copy that is not null.
        /// </summary>
        private        ServerState   serverState;
        /// <summary>
        /// Zero-based position in the walk through computer-player seats. ChooseComputerPlayers
        /// sets and advances it, and OnComputerPlayerChosen compares it with the computer-player
        /// count.
        /// </summary>
        private        int           compPlayerIndex;
        /// <summary>
        /// Rule grid captured when the host opens the rules screen. ConfirmRules compares against
        /// it and then clears it, and OnEnterPreGame also clears it. No value means no rules edit
        /// is pending.
        /// </summary>
        private        GameData.CellGrid? savedRules;
        private        ClientSession.ChatOverlay chatOverlay;
        /// <summary>
        /// Players-list column that shows each seat's win count; GetListCellText leaves every other
        /// column empty.
        /// </summary>
        private const  int       WinsColumn = 6;
        public ServerState GetServerState() => this.serverState;
        /// <summary>
        /// Re-reads the hearts game handle and leaves every other field alone.
        /// </summary>
        public void RefreshHearts() => this.context = this.game.GetHeartsGame();
        public void Reset() => this.ResetState();
        public void Reopen() => this.ConfirmRules();
        /// <summary>
        /// The one-letter public methods A, B, i and J only forward to ConfigureTable,
        /// ShowWaitScreen, LeaveOnGameOver and OpenMainMenu.
        /// </summary>
        public void A(ClientSession session) => this.ConfigureTable(session);
        public void B(bool suspend) => this.ShowWaitScreen(suspend);
        public void i() => this.LeaveOnGameOver();
        public void J() => this.OpenMainMenu();
        /// <summary>
        /// The logger is built from the game's name prefix and program before the game is stored.
        /// The controller then starts from the same blank state that ResetState produces.
        /// </summary>
        public PreMpGameController(HeartsGame game, ScreenHost host): base(host)
        {
            this.log = new Logger2(game.GetGameNamePrefix() + "PreCC", new Logger2.LogSink(game.GetProgram().A), "PreMpGameCC::", 0, false);
            this.game = game;
            this.log.B(this.game != null, "No game");
            this.ResetState();
        }
        /// <summary>
        /// Drops the session-bound references and starts a fresh ServerState with zeroed scores,
        /// IsSetUp false and DealerIndex -1. savedRules and chatOverlay keep their values.
        /// </summary>
        public void ResetState()
        {
            this.context = null;
            this.account = null;
            this.chatSource = null;
            this.serverState = new ServerState
            {
                DealerIndex = -1
            };
            this.compPlayerIndex = 0;
        }
        /// <summary>
        /// Wires this controller into a session. It returns early, with a log entry, when the
        /// session, the hearts game or the player settings are missing, and in those cases nothing
        /// is registered. ConfigureTable has to run before the session can reach any of the
        /// callbacks below.
        /// </summary>
        public void ConfigureTable(ClientSession session)
        {
            if(this.game.pendingSettings.aLB > 0)
                this.log.g(".");
            if(session == null)
            {
                this.log.N(null);
                return;
            }
            this.context = this.game.GetHeartsGame();
            if(this.context == null)
            {
                this.log.i("No hearts.");
                return;
            }
            this.account = this.game.GetPlayerSettings();
            if(this.account == null)
            {
                this.log.i("No account.");
                return;
            }
            // Sixteen delegate slots, filled by position, with the thirteenth and sixteenth left
            // null. Moving a delegate to another slot would make the session call the wrong
            // handler.
            session.A(this.OnEnterPreGame, this.BindSessionControls, this.UpdateSessionControls, this.ClearChatSource, this.UpdateChatPlacement, this.SyncGameState, this.GetReadyData, this.StartMpGame, this.ReturnToPreGame, this.TryGetLowestScorer, this.OnReadyChanged, this.CanAcceptConnection, null, this.TakeOverPlayer, this.OnDisconnected, null);
            session.A(1, this.ConfigureListColumns, this.GetListCellText);
            // If any one of the four chat text size or alpha options is below 1, all four go back
            // to their defaults, not just the bad one.
            MultiplayerSession2.Options options = this.game.GetGameState(true).bQu;
            if(options.ListsChatTextsSize_100 < 1 || options.ListsChatTextsAlpha_100 < 1 || options.AvatarChatTextsSize_100 < 1 || options.AvatarChatTextsAlpha_100 < 1)
                options.SetDefaultChatTextSizes();
        }
        /// <summary>
        /// Sets the width of the wins column from a five-entry table indexed by the display layout
        /// value, then right-aligns it. For example, layout value 3 gives width 20. A layout value
        /// outside 0 to 4 would make the array lookup throw.
        /// </summary>
        private void ConfigureListColumns(ClientSession session, sbyte list, ChatSource source)
        {
            int[] widths =
            {
                10,
                15,
                15,
                20,
                20
            };
            source.A(PreMpGameController.WinsColumn, widths[(int)this.Display.A(DisplayProfile.Layout.Unset)], true);
            source.A(PreMpGameController.WinsColumn, TextRenderer.HorizontalAlign.Right);
        }
        /// <summary>
        /// Only the wins column has content. A negative row is the header and gives "Wins". Rows
        /// from 0 up to session.c() minus 1 give that seat's Scores entry; for example, Scores[2]
        /// equal to 3 shows "3" on row 2. A row at or past session.c() is logged and gives an empty
        /// string.
        /// </summary>
        private string GetListCellText(ClientSession session, sbyte list, ChatSource source, int row, int column)
        {
            if(row < 0)
            {
                if(column == PreMpGameController.WinsColumn)
                    return "Wins";
                return "";
            }
            if(row >= session.c())
            {
                this.log.i(string.Format("Bad row {0} ({1}).", row, session.c()));
                return "";
            }
            if(column == PreMpGameController.WinsColumn)
                return this.serverState.Scores[row].ToString();
            return "";
        }
        /// <summary>
        /// Called when the session enters the pre-game. It reads the stored board and record,
        /// repairs computer-player counts and rules that fail validation, copies both into
        /// serverState, then applies the lobby indices and switches to the prompt screen.
        /// </summary>
        private void OnEnterPreGame(ClientSession session)
        {
            if(session == null)
            {
                this.log.S(null);
                return;
            }
            if(this.game.pendingSettings.aLB > 0)
                this.log.g(".");
            this.chatSource                  = null;
            GameData.BoardState board = this.game.GetGameState(true).bQV.bNg;
            GameData.PlayerRecord record = this.game.GetGameState(true).bQV.bNH;
            // board.Scores is indexed by human player count (see ApplyCompPlayers). A count of
            // zero or less in slot 1 or 2 resets the ranking data.
            if(board.Scores[1] <= 0 || board.Scores[2] <= 0)
            {
                this.log.i("Game vars num comp players not ok.");
                PlayerSetup.ResetRanking(ref board);
            }
            // A ranked table forces the slot for three humans to zero, so a ranked game starts
            // with no computer player.
            if(this.IsRankedGame(session))
                board.Scores[3] = 0;
            // Rules that fail validation are reset in place before being copied.
            if(!GameOptions.IsValidOptions(in board.Grid))
            {
                this.log.i("Game vars rules not ok.");
                GameOptions.ResetRules(ref board.Grid);
            }
            this.serverState.GameVars = new GameData.BoardState(board);
            this.serverState.RulesSettings = new GameData.PlayerRecord(record);
            // Drops any rules edit still pending from an earlier visit, so ConfirmRules will not
            // compare against an old grid.
            this.savedRules = null;
            this.ApplyTableLayout(session);
            this.game.SetNetworkFlag(true);
            ((ScreenHost)this.game.GetStateMachine()).A(GameScreen.PromptState, (object)null);
        }
        /// <summary>
        /// Copies five index values from pendingSettings into a SyncIndices and passes it to the
        /// session by readonly reference. A null session does nothing.
        /// </summary>
        internal void ApplyTableLayout(ClientSession session)
        {
            if(session == null)
                return;
            ClientSession target = session;
            ClientSession.SyncIndices indices;
            indices             = default;
            indices.RoomIndex   = this.game.pendingSettings.aLb;
            indices.RoomSlot    = this.game.pendingSettings.aLC;
            indices.TeamSlot    = this.game.pendingSettings.aLc;
            indices.PlayerIndex = this.game.pendingSettings.aLD;
            indices.PlayerSlot  = this.game.pendingSettings.aLd;
            target.A(in indices);
        }
        /// <summary>
        /// Needs a session and a hearts game, otherwise it returns. It then calls the hearts game,
        /// main window, session, chat history frame and chat overlay in that order, and lays out
        /// the button row again with refresh on and hide off.
        /// </summary>
        public override void OnData(object data)
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(this.game?.GetHeartsGame() == null)
            {
                this.log.S(null);
                return;
            }
            this.game.GetHeartsGame().o();
            this.MainWindow.aW();
            session.O();
            this.ChatHistoryFrame.at();
            this.chatOverlay?.A(true);
            this.chatOverlay?.a();
            LayoutPanel(this.Display, this.StartButton, this.ChatButton, this.ChatFaceButton, this.LeaveButton, true, false);
        }
        /// <summary>
        /// Positions the start, chat, chat-face and optional leave buttons inside the start
        /// button's parent window. It uses LaunchManager layout metrics plus a face width and gap
        /// taken from per-layout tables. It needs that parent window and the chat button, otherwise
        /// it logs and returns. chatFaceButton is used without a null check, so callers must pass
        /// one.
        /// </summary>
        internal static void LayoutPanel(DisplayProfile profile, Button startButton, Button chatButton, Button chatFaceButton, Button leaveButton, bool refresh, bool hide)
        {
            if(startButton?.T() == null || chatButton == null)
            {
                Log2.LogNoteD(null);
                return;
            }
            Window panel = startButton.T();
            LaunchManager.LayoutMetrics metrics = LaunchManager.GetLayoutMetrics(profile);
            // Both tables are indexed by the display layout value, the same way as the widths
            // table in ConfigureListColumns.
            float faceWidth = ClientSession.aaq[(int)profile.A(DisplayProfile.Layout.Unset)];
            float gap = ClientSession.aaR[(int)profile.A(DisplayProfile.Layout.Unset)];
            float panelWidth = panel.aE();
            // Each button reads values from the one set before it: the chat button's from the
            // start button's and the face button's size, the face button's from the chat button,
            // and the leave button's from both. Reordering these calls changes the results.
            startButton.e(metrics.MenuWidth);
            startButton.F(metrics.ItemHeight);
            startButton.H(panelWidth - metrics.Gap);
            chatButton.e(metrics.TopOffset - chatFaceButton.ad() - gap);
            chatButton.F(metrics.LabelHeight);
            chatButton.I(startButton.aH());
            chatFaceButton.e(faceWidth);
            chatFaceButton.F(chatButton.aE());
            chatFaceButton.I(chatButton.aH());
            chatFaceButton.d(chatButton.af() + gap);
            leaveButton?.j(chatButton.ad() + chatFaceButton.ad() + gap);
            leaveButton?.PlaceAtRightBottom(chatButton, 0f, 0f);
            // With refresh on, hide picks one of two call sequences on every button and on the
            // panel. Without hide, each button is right-aligned before the panel call. With
            // refresh off, neither sequence runs.
            if(refresh)
            {
                if(hide)
                {
                    startButton.at();
                    chatButton.at();
                    chatFaceButton.at();
                    leaveButton?.at();
                    panel.a(true, false);
                    startButton.N();
                    chatButton.N();
                    chatFaceButton.N();
                    leaveButton?.N();
                } else {
                    startButton.AlignRightEdge();
                    chatButton.AlignRightEdge();
                    chatFaceButton.AlignRightEdge();
                    leaveButton?.AlignRightEdge();
                    panel.B(true, false);
                }
            }
            // Runs for every refresh and hide combination: a final right alignment, a 20-unit
            // margin for the chat buttons, and the leave button placed 20 units in from the
            // display's right edge.
            startButton.AlignRightEdge();
            float margin = 20f;
            chatButton.d(margin);
            chatFaceButton.d(chatButton.af() + gap);
            leaveButton?.k(profile.L().Right - margin);
        }
        /// <summary>
        /// Looks the session up from the lobby host on every call instead of caching it. With
        /// logMissing false, a missing session returns null without a log entry, which the redraw,
        /// input, wait and close paths use.
        /// </summary>
        private ClientSession GetSession(bool logMissing = true)
        {
            ClientSession session = this.game.GetLobbyHost()?.GetPreGame();
            if(session == null)
            {
                if(logMissing)
                    this.log.S(null);
                return null;
            }
            return session;
        }
        /// <summary>
        /// Gives the start button, status label and chat button to the session's J() object and
        /// registers PlayersList. It also sets chatSource, which marks the controls as bound, and
        /// creates a new chat overlay whose bounds come from GetChatFrameBounds.
        /// </summary>
        private void BindSessionControls(ClientSession session)
        {
            if(session == null)
                return;
            session.J().Bxs = this.StartButton;
            session.J().BxT = this.StatusLabel;
            session.J().Bxt = this.ChatButton;
            session.A(this.PlayersList);
            this.chatSource  = this.PlayersList;
            this.chatOverlay = new ClientSession.ChatOverlay(session.i(), this.ChatButton.T(), true, DeviceDetector.IsHybridDesktopOrOff() ? ButtonScale : 1f, 1f, false, this.GetChatFrameBounds, null);
            session.A(this.chatOverlay);
        }
        /// <summary>
        /// Needs BindSessionControls to have run and RulesChange to exist. When serverState is set
        /// up, it checks the rules and refreshes the computer-player controls and the rules button.
        /// When it is not set up, the computer-player controls and rules controls are shut off
        /// instead.
        /// </summary>
        private void UpdateSessionControls(ClientSession session)
        {
            if(session == null)
                return;
            if(this.chatSource == null || this.chatSource != this.PlayersList)
            {
                this.log.i("Buttons not setup.");
                return;
            }
            if(this.RulesChange == null)
            {
                this.log.i("Buttons not setup (2).");
                return;
            }
            // Rules that fail validation replace the whole serverState and reset ranking and
            // rules, and the method then calls itself once. The new state has IsSetUp false, so
            // that call takes the other branch and the recursion stops there.
            if(this.serverState.IsSetUp)
            {
                ref GameData.CellGrid rules = ref this.serverState.GameVars.Grid;
                if(!GameOptions.IsValidOptions(in rules))
                {
                    this.log.i("Bad game vars for server.");
                    this.serverState = new ServerState();
                    PlayerSetup.ResetRanking(ref this.serverState.GameVars);
                    GameOptions.ResetRules(ref rules);
                    this.UpdateSessionControls(session);
                    return;
                }
                UpdateScoreboard(this.game, this.serverState.GameVars, this.CompPlayersField, this.CompPlayersText, this.CompPlayersSelect, this.PlayersList);
                if(this.RulesChange != null)
                {
                    this.RulesChange.Activate();
                    // The label follows session.b(): "Change" when it is true and "Info."
                    // otherwise. ChangeRules allows editing only in the same case.
                    if(session.b())
                    {
                        this.RulesChange.B("Change");
                    } else {
                        this.RulesChange.B("Info.");
                    }
                }
                if(this.RulesList != null)
                {
                    this.game.GetStateMachine().Back().A(this.RulesList);
                    return;
                }
            } else {
                this.CompPlayersField?.at();
                this.CompPlayersText?.at();
                this.CompPlayersSelect?.at();
                this.RulesChange?.Deactivate();
                this.RulesList?.K();
            }
        }
        /// <summary>
        /// Shows or hides the computer-player controls based on the human count from the lobby's
        /// pre-game session, then fits the players list against them. With no ready network, no
        /// session or a count of zero or less, nothing changes. Four humans hide all three
        /// controls.
        /// </summary>
        public static void UpdateScoreboard(HeartsGame game, GameData.BoardState board, Button compPlayersField, Button compPlayersText, Button compPlayersSelect, ChatSource playersList)
        {
            if(game == null || board == null)
            {
                Log2.LogNoteD(null);
                return;
            }
            int playerCount = 0;
            bool isServer = false;
            if(game.IsNetworkReady())
                if(game.GetLobbyHost()?.GetPreGame() != null)
                {
                    playerCount = game.GetLobbyHost().GetPreGame().c();
                    isServer = game.GetLobbyHost().GetPreGame().b();
                }
            if(playerCount <= 0)
                return;
            if(playerCount == 4)
            {
                compPlayersField?.at();
                compPlayersText?.at();
                compPlayersSelect?.at();
            } else {
                if(compPlayersField != null)
                {
                    // The choice list always has two entries, and the selected index is the stored
                    // computer count minus (3 - humans). Example: three humans with
                    // board.Scores[3] = 1 select index 1, labelled "1". Two humans with
                    // board.Scores[2] = 2 select 2 - 1 = 1, labelled "2".
                    string[] labels =
                    {
                        PreMpGameController.GetPlayerLabel(game, 0, compPlayersField),
                        PreMpGameController.GetPlayerLabel(game, 1, compPlayersField)
                    };
                    compPlayersField.SetStringArray(labels);
                    compPlayersField.SelectIndex(board.Scores[playerCount] - (3 - playerCount));
                    compPlayersField.A(isServer);
                    compPlayersField.N();
                }
                compPlayersText?.N();
                if(compPlayersSelect != null)
                {
                    // Only the host gets the select button shown. Its flag is whether at least one
                    // computer player is set.
                    if(isServer)
                    {
                        compPlayersSelect.N();
                        compPlayersSelect.A(board.Scores[playerCount] > 0);
                    } else {
                        compPlayersSelect.at();
                    }
                }
            }
            compPlayersField?.A(isServer);
            compPlayersSelect?.A(isServer);
            if(playersList == null || compPlayersField == null)
                return;
            // Sets the players list height. With four humans it reaches down to the bottom of the
            // computer-players field; otherwise it is cut to end 10 units above that field's top.
            // Example: list Y 100 and H 300 with the field at Y 350 gives a limit of 340, so H
            // becomes 240. A list already above the limit keeps its height.
            Engine.Dimension bounds = ((Button)playersList).x();
            if(playerCount == 4)
            {
                float bottom = compPlayersField.x().Y + compPlayersField.x().H;
                bounds.H = bottom - bounds.Y;
            } else {
                float limit = compPlayersField.x().Y - 10;
                if(bounds.Y + bounds.H > limit)
                    bounds.H = limit - bounds.Y;
            }
            playersList.a(bounds);
        }
        /// <summary>
        /// Label for a choice index, matching the mapping in UpdateScoreboard. Three humans give
        /// "0" and "1", two humans give "1" and "2", and any other count, including no session,
        /// gives an empty string.
        /// </summary>
        public static string GetPlayerLabel(HeartsGame game, int index, Button button)
        {
            int playerCount = 0;
            if(game.IsNetworkReady())
                if(game.GetLobbyHost()?.GetPreGame() != null)
                    playerCount = game.GetLobbyHost().GetPreGame().c();
            if(playerCount <= 0)
                return "";
            if(playerCount == 3)
            {
                if(index == 0)
                    return "0";
                return "1";
            }
            if(playerCount == 2)
            {
                if(index == 0)
                    return "1";
                return "2";
            }
            return "";
        }
        private void ClearChatSource(ClientSession session) => this.chatSource = null;
        /// <summary>
        /// Acts only when CanPlayCard() is true or force is set. The non-short-circuit | operator
        /// calls CanPlayCard even when force is true. The ChatPlacePlay option then chooses between
        /// three calls on the session's i() object: the default setting, AvatarsOnly, or any other
        /// value.
        /// </summary>
        public void UpdateChatPlacement(ClientSession session, bool force)
        {
            if(this.game.CanPlayCard() | force)
            {
                if(session.M().ChatPlacePlay == default(MultiplayerSession2.Options.ChatPlaceSetting))
                {
                    session.i()?.A(false, session.D());
                } else if(session.M().ChatPlacePlay == MultiplayerSession2.Options.ChatPlaceSetting.AvatarsOnly)
                    session.i()?.a(false, session.D());
                else
                    session.i()?.A(false);
            }
        }
        /// <summary>
        /// Swaps table state in both directions. On the host it returns serialized state only when
        /// session.b() holds and every player index passes session.b(player, false); the first call
        /// after a reset also zeroes wins and picks a dealer. Off the host it takes the host's
        /// bytes and always returns null.
        /// </summary>
        public byte[] SyncGameState(ClientSession session, bool isServer, byte[] data)
        {
            if(session == null)
            {
                this.log.L(null);
                return null;
            }
            if(isServer)
            {
                if(!session.b())
                {
                    this.log.i("Not server.");
                    return null;
                }
                for(sbyte player = 0; player < session.c(); player++)
                    if(!session.b(player, false))
                    {
                        this.log.i($"Player {player} not ready.");
                        return null;
                    }
                // SettingsHash is reassigned on every host call, including after set-up.
                this.serverState.SettingsHash = session.a(session.C());
                // Runs once until IsSetUp is cleared again, by ReportGameResult off the host or by
                // a new state. One player makes seat 0 the dealer. Otherwise the dealer is
                // RandomHelper.NextInt() modulo the player count; for example, 11 % 3 gives seat
                // 2.
                if(!this.serverState.IsSetUp)
                {
                    for(int seat = 0; seat < PreMpGameController.MaxSeats; seat++)
                        this.serverState.Scores[seat] = 0;
                    if(session.b())
                    {
                        if(session.c() <= 1)
                            this.serverState.DealerIndex = 0;
                        else
                            this.serverState.DealerIndex = (sbyte)(RandomHelper.NextInt() % session.c());
                    } else {
                        this.serverState.DealerIndex = -1;
                    }
                    if(this.game.pendingSettings.aLB > 0)
                        this.log.H($"Set up server vars (dealer: {this.serverState.DealerIndex}  players: {session.c()}).");
                    this.serverState.IsSetUp = true;
                }
                // The outgoing copy is converted to network byte order so that serverState itself
                // stays in host order. The receiving branch converts it back.
                ServerState outgoing = new ServerState(this.serverState);
                for(int seat = 0; seat < PreMpGameController.MaxSeats; seat++)
                    outgoing.Scores[seat] = NetworkMessages.ToNetworkOrder(outgoing.Scores[seat]);
                if(this.game.pendingSettings.aLB > 0)
                    this.log.g("Get SV: " + this.serverState);
                return DataHelpers.SerializeProto(outgoing, true);
            }
            // The incoming state replaces the local one entirely. On a null result the previous
            // state is kept and nothing is sent back.
            ServerState incoming = DataHelpers.DeserializeProto<ServerState>(data, true);
            if(incoming == null)
                return null;
            this.serverState = incoming;
            // Converts each received win count back to host byte order before anything reads it.
            for(int seat = 0; seat < PreMpGameController.MaxSeats; seat++)
                this.serverState.Scores[seat] = NetworkMessages.ToHostOrder(this.serverState.Scores[seat]);
            if(this.game.pendingSettings.aLB > 0)
                this.log.g($"Fill SV: {this.serverState}");
            // Logs when IsSetUp is false or StringUtil.A flags the hash, but keeps the received
            // state either way.
            if(!this.serverState.IsSetUp || StringUtil.A(this.serverState.SettingsHash))
                this.log.i($"Bad incoming vars [{this.serverState.IsSetUp}, {this.serverState.SettingsHash}].");
            return null;
        }
        /// <summary>
        /// Needs a local player index that is not negative. A non-host returns a copy of the BZj
        /// bytes from session.c(0, true), or logs and returns null when they are absent. The host
        /// returns a serialized new ReadyRequest.
        /// </summary>
        private byte[] GetReadyData(ClientSession session)
        {
            if(session == null)
            {
                this.log.L(null);
                return null;
            }
            if(session.D() < 0)
            {
                this.log.i("No local player.");
                return null;
            }
            if(!session.b())
            {
                if(session.c((sbyte)0, true)?.BZj != null)
                    return ArrayHelper.CloneArray(session.c((sbyte)0, true).BZj, true);
                this.log.h("Servers settings not ready yet.");
                return null;
            }
            return DataHelpers.SerializeProto(new ReadyRequest(), true);
        }
        /// <summary>
        /// Matches the pressed button by reference, and the first match wins. Any other button
        /// whose aX() is true also leaves the table. The method returns false only when no case
        /// matched.
        /// </summary>
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            if(button == this.StartButton)
                this.StartGame();
            else if(button == this.PlayersList)
                this.OnPlayersListPressed();
            else if(button == this.RulesChange)
                this.ChangeRules();
            else if(button == this.CompPlayersField)
                this.OnCompPlayersChanged();
            else if(button == this.CompPlayersSelect)
                this.ChooseComputerPlayers(true);
            else if(button == this.ChatButton)
                this.GetSession()?.A(button, false);
            else if(button == this.ChatFaceButton)
                this.GetSession()?.b(button);
            else if(button == this.LeaveButton)
                this.LeaveGame();
            else if(button?.aX() == true)
                this.LeaveGame();
            else
                return false;
            return true;
        }
        /// <summary>
        /// Returns without a log entry when there is no session. Otherwise it calls the session
        /// first, then makes a redraw request on the state machine.
        /// </summary>
        public override void OnRedraw()
        {
            ClientSession session = this.GetSession(false);
            if(session == null)
                return;
            session.p();
            this.game.GetStateMachine().RequestRedraw().f();
        }
        private void OnPlayersListPressed()
        {
        }
        /// <summary>
        /// Host only. It captures the current rule grid into savedRules before opening the rules
        /// screen, so ConfirmRules can later tell whether anything changed. Other players get a
        /// message instead.
        /// </summary>
        private void ChangeRules()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(session.b())
            {
                this.savedRules = this.context.C().A(false);
                session.W();
                ((ScreenHost)this.game.GetStateMachine()).A(GameScreen.RuleState, (object)null);
            } else
                this.window.C("Only the host player can change the game rules.");
        }
        /// <summary>
        /// Reached through Reopen. It needs the session, host status and a captured grid. If the
        /// cells match, it only clears the capture. If they differ, it clears the capture and calls
        /// session.U(), the same call made after computer-player changes.
        /// </summary>
        public void ConfirmRules()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(!session.b())
            {
                this.log.i("Not server.");
                return;
            }
            if(!this.savedRules.HasValue)
            {
                this.log.N(null);
                return;
            }
            if(this.savedRules.Value.MatchesCells(this.context.C().A(false)))
            {
                if(this.game.pendingSettings.aLB > 0)
                    this.log.g("Rules were not changed.");
                this.savedRules = null;
                return;
            }
            this.savedRules = null;
            session.U();
        }
        /// <summary>
        /// In a ranked game with three humans, any choice past index 0, which means one computer
        /// player, first asks for confirmation, since rankings are dropped if a computer player
        /// starts. OnEnableCompPlayersConfirmed then either applies the choice or resets it.
        /// </summary>
        private void OnCompPlayersChanged()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(this.IsRankedGame(session) && session.c() == 3 && this.CompPlayersField.GetSelection() > 0)
            {
                this.window.B("Enable Computer Players", "Rankings will not be used if a computer player starts the game.\n\nContinue?", this.OnEnableCompPlayersConfirmed);
                return;
            }
            this.ApplyCompPlayers();
        }
        /// <summary>
        /// Inverse of the UpdateScoreboard mapping: the count is selection + (3 - humans), stored
        /// at GameVars.Scores indexed by the human count. Example: two humans with selection 0
        /// store 1, and three humans with selection 1 store 1.
        /// </summary>
        private void ApplyCompPlayers()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            this.serverState.GameVars.Scores[(int)session.c()] = (sbyte)(this.CompPlayersField.GetSelection() + (3 - session.c()));
            session.U();
        }
        /// <summary>
        /// Walks computer-player seats one at a time. The first call refuses when the count is
        /// zero, resets compPlayerIndex and creates the chooser sprites; later calls advance the
        /// index. Every call opens the seat chooser with RulesSettings, and OnComputerPlayerChosen
        /// is the callback.
        /// </summary>
        private void ChooseComputerPlayers(bool first = true)
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(first)
            {
                if(this.serverState.GameVars.Scores[(int)session.c()] <= 0)
                {
                    this.log.i("No computer players.");
                    this.window.C("There are no computer players.");
                    return;
                }
                this.compPlayerIndex = 0;
                this.game.GetStateMachine().Update().CreateSprites();
            } else {
                this.compPlayerIndex++;
            }
            this.game.GetStateMachine().Update().ShowSeatChooser(this.compPlayerIndex, this.serverState.RulesSettings, new AiPlayersPage.PlayerChoiceCallback(this.OnComputerPlayerChosen));
        }
        /// <summary>
        /// Keeps asking while compPlayerIndex is below the count minus 1. With two computer
        /// players, index 0 asks for the next one and index 1 finishes, which disposes the chooser
        /// sprites and calls session.U().
        /// </summary>
        private void OnComputerPlayerChosen(WindowManager.DialogResult result, int choice, int seat)
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(this.compPlayerIndex < this.serverState.GameVars.Scores[(int)session.c()] - 1)
            {
                this.window.A("Choose Next Computer Player", 1d, false);
                this.ChooseComputerPlayers(false);
                return;
            }
            this.game.GetStateMachine().Update().DisposeSprites();
            session.U();
        }
        /// <summary>
        /// The start button only calls the session's V(). StartMpGame is the start callback the
        /// session was given.
        /// </summary>
        private void StartGame()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            session.V();
        }
        /// <summary>
        /// On the host, the table's board and record are first written back into the game's stored
        /// state, so the started game uses the table's settings. Returns false when there is no
        /// multiplayer controller or its StartGame fails.
        /// </summary>
        private bool StartMpGame(ClientSession session)
        {
            if(session == null)
            {
                this.log.S(null);
                return false;
            }
            MultiplayerController multiplayer = this.game.GetMultiplayer();
            if(multiplayer == null)
                return false;
            if(session.b())
            {
                this.game.GetGameState(true).bQV.bNg = new GameData.BoardState(this.serverState.GameVars);
                this.game.GetGameState(true).bQV.bNH = new GameData.PlayerRecord(this.serverState.RulesSettings);
            }
            if(!multiplayer.StartGame(session))
                return false;
            return true;
        }
        /// <summary>
        /// When session.t() is false, the leave goes ahead at once as if the dialog had returned
        /// BSO. Otherwise the player is asked to confirm first.
        /// </summary>
        private void LeaveGame()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(!session.t())
            {
                this.OnLeaveConfirmed(WindowManager.DialogResult.BSO);
                return;
            }
            this.window.B(null, "Are you sure you want to leave?", this.OnLeaveConfirmed);
        }
        /// <summary>
        /// Any result other than BSO cancels the leave, and nothing is sent.
        /// </summary>
        private void OnLeaveConfirmed(WindowManager.DialogResult result)
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(result != WindowManager.DialogResult.BSO)
                return;
            session.LeaveLocal(ClientSession.DisconnectReason.Banned, true, this.game.GetMultiplayer().HandlePreGame);
            // The leave is sent (or was, by a quit from the game): the pre-game session closes and
            // the menus open, as when the session is lost.
            this.CloseSession();
            this.game.GetMainMenu().A(false, false);
        }
        /// <summary>
        /// Tears down the finished game and sends the screen back to the prompt state. It does
        /// nothing to the screen when the host already shows the prompt.
        /// </summary>
        private void ReturnToPreGame(ClientSession session)
        {
            if(session == null)
            {
                this.log.L(null);
                return;
            }
            if(this.game.pendingSettings.aLB > 0)
                this.log.g("Returning to mp pmg screen...");
            // Clears the session's participant filter and game-name provider, calls the session's
            // m(), and ends the multiplayer game before the mode goes back to Playing.
            session.A((ClientSession.ParticipantFilter)null, (ClientSession.GameNameProvider2)null);
            session.m();
            this.game.GetMultiplayer().EndGame();
            this.game.A(HeartsGame.GameMode.Playing);
            // If the host is open on another screen, the game screen navigates through its own
            // GoTo and any other screen is switched directly. If no screen is open, the state
            // machine itself is asked for the prompt state.
            if(((ScreenHost)this.game.GetStateMachine()).IsOpen() && ((ScreenHost)this.game.GetStateMachine()).GetCurrentScreen() != GameScreen.PromptState)
            {
                if(((ScreenHost)this.game.GetStateMachine()).GetCurrentScreen() == GameScreen.GameState)
                {
                    ((ScreenBase)this.game.GetStateMachine().C()).GoTo(GameScreen.PromptState, null);
                    return;
                }
                ((ScreenHost)this.game.GetStateMachine()).A(GameScreen.PromptState, (object)null);
                return;
            }
            if(!((ScreenHost)this.game.GetStateMachine()).IsOpen())
                this.game.GetStateMachine().A(GameScreen.PromptState, (bool?)null);
        }
        /// <summary>
        /// Succeeds only outside the prompt screen, when the hearts game's A(false) returns true,
        /// and when exactly one player holds the lowest bHS. A tie or an empty player list returns
        /// false with name null and userId 0. Example: bHS values 40, 12, 12 give two matches and
        /// false; 40, 12, 30 give player 1 and true.
        /// </summary>
        private bool TryGetLowestScorer(ClientSession session, out string name, out ushort userId)
        {
            name = null;
            userId = 0;
            if(((ScreenHost)this.game.GetStateMachine()).IsOpen() && ((ScreenHost)this.game.GetStateMachine()).GetCurrentScreen() == GameScreen.PromptState)
                return false;
            if(!this.game.GetHeartsGame().A(false))
                return false;
            ref GameTypes.GameVariables vars    = ref this.context.e();
            int        lowestScore = -1;
            int        matches;
            // The first pass finds the lowest value, seeded from player 0. The second pass counts
            // the matches and keeps the last match's name and id.
            for(sbyte player = 0; player < vars.NumPlayers; player++)
                if(player == 0 || vars.Players[(int)player].bHS < lowestScore)
                    lowestScore = vars.Players[(int)player].bHS;
            matches = 0;
            for(sbyte player = 0; player < vars.NumPlayers; player++)
                if(vars.Players[(int)player].bHS == lowestScore)
                {
                    name     =  vars.Players[(int)player].A();
                    userId   =  vars.Players[(int)player].bHR;
                    matches += 1;
                }
            if(matches != 1)
            {
                name = null;
                userId = 0;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Ready calls the hearts game's E(true); not ready calls aC().
        /// </summary>
        private void OnReadyChanged(ClientSession session, bool ready)
        {
            if(this.game.pendingSettings.aLB > 0)
                this.log.g($"{ready}.");
            if(ready)
            {
                this.game.GetHeartsGame().E(true);
                return;
            }
            this.game.GetHeartsGame().aC();
        }
        /// <summary>
        /// Refuses when the context or the multiplayer controller is missing, or when no game is
        /// running. Otherwise the hearts game's B(reconnecting) decides.
        /// </summary>
        private bool CanAcceptConnection(ClientSession session, bool reconnecting)
        {
            if(this.context == null || this.game.GetMultiplayer() == null)
            {
                this.log.N(null);
                return false;
            }
            if(this.game.GetMultiplayer().CurrentGame == null)
                return false;
            return this.game.GetHeartsGame().B(reconnecting);
        }
        /// <summary>
        /// Handles a player who has left; with checkOnly set, it only answers whether a takeover
        /// would be allowed. Returns false for the local player or when the context refuses
        /// a(player). Returns true without doing anything when no game has started or the game
        /// already has a saved state.
        /// </summary>
        private bool TakeOverPlayer(ClientSession session, sbyte player, ClientSession.DisconnectReason reason, bool playerWasServer, bool weTakeOver, bool checkOnly)
        {
            if(session == null)
            {
                this.log.L(null);
                return false;
            }
            if(player == session.D())
            {
                this.log.i("We have left.");
                return false;
            }
            if(!session.HasLeft(player))
                this.log.i($"Warning: Player {player} has not left.");
            if(this.context == null || this.game.GetMultiplayer() == null)
            {
                this.log.N(null);
                return false;
            }
            MultiplayerGame2 currentGame = this.game.GetMultiplayer().CurrentGame;
            if(currentGame == null)
            {
                if(this.game.pendingSettings.aLB > 0)
                    this.log.g($"Ignoring take over player {player} as game not started.");
                return true;
            }
            if(this.game.HasSavedState())
            {
                if(this.game.pendingSettings.aLB > 0)
                    this.log.g($"Ignoring take over player {player} as game is over.");
                return true;
            }
            if(!this.context.a(player))
            {
                if(checkOnly)
                {
                    if(this.game.pendingSettings.aLB > 0)
                        this.log.g($"Not allowing player {player} to be taken over yet.");
                } else
                    this.log.i("Player cannot be taken over at this time.");
                return false;
            }
            if(checkOnly)
                return true;
            if(this.game.pendingSettings.aLB > 0)
            {
                this.log.g($"Take over: p:{player}  Reason:{reason}");
                this.log.g($"Take over: ccSP:{session.C()}  ccLP:{session.D()}  mpgSP:{currentGame.GetCurrentPlayer()}");
            }
            // Only logs a mismatch between playerWasServer and whether the player is the game's
            // current player. The code below acts on the current player, not on the flag.
            if((playerWasServer && player != currentGame.GetCurrentPlayer()) || (!playerWasServer && player == currentGame.GetCurrentPlayer()))
                Log2.LogStep($"playerWasServer var problem ({playerWasServer}, {player}, {currentGame.GetCurrentPlayer()}).");
            // If the departed player was the current player, the game's current player moves to
            // session.C(). When weTakeOver is set, the context must also accept A(player), or the
            // takeover fails.
            if(player == currentGame.GetCurrentPlayer())
            {
                if(weTakeOver)
                {
                    if(this.game.pendingSettings.aLB > 0)
                        this.log.g($"We are taking over game server from {player}.");
                    if(!currentGame.SetCurrentPlayer(session.C()))
                        return false;
                    if(!this.context.A((int)player))
                    {
                        this.log.i("Could not take over game server.");
                        return false;
                    }
                } else
                {
                    if(this.game.pendingSettings.aLB > 0)
                        this.log.g($"Game server ({player}) is being taken over by {session.C()}.");
                    if(!currentGame.SetCurrentPlayer(session.C()))
                        return false;
                }
            }
            // The ranking entry's ByY and the player's UserId together locate the seat in the game
            // server, and that seat becomes a computer player. Without a game server this step is
            // skipped, but the room message is still sent.
            ClientSession.PlayerRankingEntry entry = session.a(player, true);
            if(entry == null)
                return false;
            NetworkMessages.PlayerId        playerId = session.A(player);
            if(this.context.D() != null)
            {
                sbyte? seat = this.context.D().LookupPlayerNumber(playerId.UserId, entry.ByY);
                if(!seat.HasValue)
                {
                    this.log.i($"Could not find player {player} ({entry.ByY}:{playerId.UserId}).");
                    return false;
                }
                if(!this.context.D().ConvertToComputerPlayer(seat.Value))
                    return false;
            }
            session.A("The computer will play for " + entry.ByY + ".", null, ClientSession.RoomStatus.Primary);
            return true;
        }
        /// <summary>
        /// Records the disconnect under the PreGame area with the reason cast to sbyte, clears
        /// state and selection, and opens the main menu. The message is shown only when it is not
        /// null and StringUtil.a accepts it.
        /// </summary>
        private void OnDisconnected(ClientSession session, ClientSession.DisconnectReason reason, string message)
        {
            if(session == null)
            {
                this.log.L(null);
                return;
            }
            if(this.game.pendingSettings.aLB > 0)
            {
                if(message != null)
                    this.log.g($"Disconnected [r:{reason}] [{message}]");
                else
                    this.log.g($"Disconnected [r:{reason}]");
            }
            session.A(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.PreGame, (sbyte)reason));
            this.ResetState();
            this.game.ClearSelection();
            this.game.GetMainMenu().A(false, false);
            if(message != null && StringUtil.a(message))
                this.game.GetMenu().C(message);
        }
        public override void OnEvent(InputEvent inputEvent)
        {
            ClientSession session = this.GetSession(false);
            if(session == null)
                return;
            session.A(inputEvent);
        }
        /// <summary>
        /// After a game, the host adds one win per GameWinners entry, moves the dealer on one seat
        /// with wrap-around, and broadcasts who won. A non-host only clears IsSetUp. Without a
        /// session, a local player, a hearts game or set-up variables, it logs and stops.
        /// </summary>
        public void ReportGameResult()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(session.D() < 0)
            {
                this.log.i("Local player not set.");
                return;
            }
            if(this.game.GetHeartsGame() == null)
            {
                this.log.i("No hearts.");
                return;
            }
            ref GameTypes.GameVariables vars = ref this.game.GetHeartsGame().e();
            GameTypes.GameVariables     varsCopy = vars;
            if(!varsCopy.IsSetUp(true))
            {
                this.log.i("No vars.");
                return;
            }
            if(session.b())
            {
                string winners = "";
                int winnerCount = 0;
                // Winner names are joined with " and ": two winners named X and Y give "X and Y",
                // followed by " have won the game."; a single winner gets " has won the game.".
                for(int i = 0; i < vars.NumGameWinners; i++)
                {
                    int    winner = vars.GameWinners[i];
                    string winnerName = vars.Players[winner].A();
                    if(this.game.pendingSettings.aLB > 0)
                        this.log.g($"Player {winner} ({winnerName}) won the game.");
                    if(winners != null)
                    {
                        if(winnerCount == 0)
                            winners = winnerName;
                        else
                        {
                            winners += " and ";
                            winners += winnerName;
                        }
                    }
                    this.serverState.Scores[winner]++;
                    winnerCount++;
                }
                // The dealer wraps at session.c(): with three players, seat 2 becomes seat 0.
                this.serverState.DealerIndex++;
                if(this.serverState.DealerIndex >= session.c())
                    this.serverState.DealerIndex = 0;
                if(this.game.pendingSettings.aLB > 0)
                    this.log.g($"Games won: {this.serverState.Scores[0]} {this.serverState.Scores[1]} {this.serverState.Scores[2]} {this.serverState.Scores[3]}]");
                if(winners != null && vars.NumGameWinners > 0)
                {
                    if(vars.NumGameWinners == 1)
                        winners += " has won the game.";
                    else
                        winners += " have won the game.";
                    this.game.GetMultiplayer().BroadcastText(true, winners);
                }
                return;
            }
            this.serverState.IsSetUp = false;
        }
        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions. Host only. It
        /// needs the lobby host, the game server and a finished game, and stops there for unranked
        /// games. Scores are submitted only when 3 or 4 humans fill every seat of the game.
        /// </summary>
        public async void SubmitGameResultsAsync()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(!session.b())
            {
                this.log.i("Not server.");
                return;
            }
            if(this.game.GetLobbyHost() == null)
            {
                this.log.i("No mp");
                return;
            }
            ServerGame server = this.context.D();
            if(server == null)
            {
                this.log.i("No game server.");
                return;
            }
            if(!server.GetVars().GameOver)
            {
                this.log.i("Game is not over.");
                return;
            }
            if(!this.IsRankedGame(session))
                return;
            bool? lowestScore = server.IsLowestScorePlayer(this.context.LocalPlayerNum);
            this.game.GetLobbyHost().TryPrepareSavedPlayers(1f, lowestScore);
            bool submitting = false;
            if((session.c() == 3 || session.c() == 4) && server.GetVars().NumPlayers == session.c())
            {
                submitting = true;
                this.game.GetLobbyHost().CanJoinRoom(lowestScore);
                // The loop makes one attempt. Success sets attempt to 99 to end it. A failure on
                // attempt 0 logs and shows an error when the window's p() is true and aN() is
                // false.
                for(int attempt = 0; attempt < 1; attempt++)
                {
                    if(await this.SubmitGameAsync())
                    {
                        if(this.game.pendingSettings.aLe > 0)
                            this.log.F("Submitted game to server.");
                        attempt = 99;
                    } else if(attempt == 0)
                    {
                        this.log.i("Could not submit games to server.");
                        if(this.window?.p() == true && !this.window.aN())
                            this.window.A("ERROR", "Could not submit games results.", 2d, false);
                    } else
                    {
                        this.log.i($"Could not submit (try:{attempt}) - retrying...");
                        TimeUtil.A(0.2);
                    }
                }
            } else if(this.game.pendingSettings.aLe > 0)
                this.log.f($"Not submitting as game type {session.E()}, players {session.c()}.");
            // CompleteSubmission runs whenever submission was attempted, whether or not it
            // succeeded.
            if(submitting)
                this.CompleteSubmission();
            // The game's server recorded the replay (the table's own client records none).
            if(server.GetClientNotifier()?.IsGameReady(true) == true)
            {
                ReplayController.ReplaySave save = server.GetClientNotifier().CreateSaveState();
                if(save != null)
                {
                    save.ConvertForwardAll();
                    server.BroadcastMessage<ReplayController.ReplaySave>(ProtocolHelper.MessageType.SaveReplay, save);
                }
            }
        }
        /// <summary>
        /// Ranked means session.g() is true, except when session.f() is true and quitting is not
        /// permitted.
        /// </summary>
        private bool IsRankedGame(ClientSession session)
        {
            if(session == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            if(!session.g())
                return false;
            if(session.f() && !MultiplayerSession2.GetQuitPermitted())
                return false;
            return true;
        }
        /// <summary>
        /// Builds an 11-character rules string from nine grid cells followed by "00", and a
        /// four-entry score array. The first session.c() seats come from bHS and the rest stay
        /// zero. Example: nine cells of 1 give "11111111100". If any cell prints as more than one
        /// character, the length check fails and nothing is submitted.
        /// </summary>
        private async Task<bool> SubmitGameAsync()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return false;
            ServerGame server = this.context.D();
            if(server == null)
            {
                this.log.i("No game server.");
                return false;
            }
            if(!this.serverState.IsSetUp)
            {
                this.log.i("Game vars are not setup.");
                return false;
            }
            if(this.game.GetLobbyHost() == null)
            {
                this.log.i("No mp.");
                return false;
            }
            GameData.CellGrid rules = this.serverState.GameVars.Grid;
            string     rulesText = $"{rules.Cell01}{rules.Cell02}{rules.Cell03}{rules.Cell04}" + $"{rules.Cell05}{rules.Cell06}{rules.Cell07}{rules.Cell08}{rules.Cell09}00";
            if(rulesText.Length != 11)
            {
                this.log.i("Rules problem.");
                return false;
            }
            // Always four entries, whatever the player count, and seats past the human count stay
            // 0.
            short[] scores = new short[4];
            for(int seat = 0; seat < session.c(); seat++)
                scores[seat] = server.GetVars().Players[seat].bHS;
            return await this.game.GetLobbyHost().SubmitScoresAsync(rulesText, scores, null, null, true);
        }
        /// <summary>
        /// Fails with a log entry when there is no lobby host; otherwise it returns the lobby
        /// host's SubmitScores(6) result.
        /// </summary>
        private bool CompleteSubmission()
        {
            if(this.game.GetLobbyHost() == null)
            {
                this.log.i("No Mp.");
                return false;
            }
            return this.game.GetLobbyHost().SubmitScores(6);
        }
        /// <summary>
        /// Logs when the game has no saved state, but returns to the pre-game either way.
        /// </summary>
        public void LeaveOnGameOver()
        {
            ClientSession session = this.GetSession();
            if(session == null)
                return;
            if(!this.game.HasSavedState())
                this.log.i("Game is not over.");
            this.ReturnToPreGame(session);
        }
        public void OpenMainMenu()
        {
            if(this.game.pendingSettings.aLB > 0)
                this.log.g(".");
            ((ScreenHost)this.game.GetStateMachine()).A(GameScreen.PurchaseState, (object)null);
        }
        public void ShowWaitScreen(bool suspend)
        {
            ClientSession session = this.GetSession(false);
            if(session == null)
                return;
            session.SetLocalSuspended(suspend, true, this.game.GetMultiplayer().HandlePreGame);
        }
        /// <summary>
        /// Acts only while a session exists. It resets state and clears the selection only when the
        /// network is ready.
        /// </summary>
        public void CloseSession()
        {
            if(this.GetSession(false) == null)
                return;
            this.ResetState();
            this.log.v(null);
            if(this.game.IsNetworkReady())
                this.game.ClearSelection();
        }
        /// <summary>
        /// Bounds callback for the chat overlay. Each call overwrites the caller's dimension with
        /// the chat history frame's current bounds.
        /// </summary>
        private void GetChatFrameBounds(ref Engine.Dimension bounds)
        {
            ref Engine.Dimension target = ref bounds;
            Engine.Dimension     frame = this.ChatHistoryFrame.x();
            target.CopyFrom(in frame);
        }
        private void OnEnableCompPlayersConfirmed(WindowManager.DialogResult result)
        {
            if(result == WindowManager.DialogResult.BSO)
            {
                this.ApplyCompPlayers();
                return;
            }
            this.CompPlayersField?.SetSelection(0, (sbyte)0);
        }
        /// <summary>
        /// Protobuf contract exchanged between host and clients. The member numbers identify the
        /// fields on the wire, so they must not change, even though the declarations are out of
        /// number order (Scores is 4). Scores holds wins per seat and is sent in network byte
        /// order.
        /// </summary>
        [ProtoContract]
        public class ServerState
        {
            [ProtoMember(1)]
            public bool IsSetUp;
            [ProtoMember(2)]
            public string SettingsHash;
            [ProtoMember(3)]
            public sbyte DealerIndex;
            [ProtoMember(5)]
            public GameData.BoardState GameVars;
            [ProtoMember(6)]
            public GameData.PlayerRecord RulesSettings;
            [ProtoMember(4)]
            public short[] Scores = new short[PreMpGameController.MaxSeats];
            public ServerState()
            {
            }
            /// <summary>
            /// CopyMembers copies all the fields, then Scores, GameVars and RulesSettings are
            /// replaced with new instances. That lets SyncGameState convert the copy's Scores
            /// without touching the source array. A null source is logged and leaves the defaults.
            /// </summary>
            public ServerState(PreMpGameController.ServerState other)
            {
                if(other == null)
                {
                    Log2.LogNoteD(null);
                    return;
                }
                DataHelpers.CopyMembers(this, other);
                this.Scores = ArrayHelper.CloneArray(other.Scores, true);
                this.GameVars = new GameData.BoardState(other.GameVars);
                this.RulesSettings = new GameData.PlayerRecord(other.RulesSettings);
            }
            /// <summary>
            /// Prints all four scores and three grid cells only when Scores has exactly four
            /// entries and GameVars exists; otherwise it prints "not setup".
            /// </summary>
            public override string ToString()
            {
                if(this.Scores?.Length == PreMpGameController.MaxSeats && this.GameVars != null)
                    return $"[{this.IsSetUp}, {this.SettingsHash}] [{this.Scores[0]} {this.Scores[1]} {this.Scores[2]} {this.Scores[3]}] " + $"[{this.GameVars.Grid.Cell01} {this.GameVars.Grid.Cell02} {this.GameVars.Grid.Cell09}]";
                return $"[{this.IsSetUp}, {this.SettingsHash}] [not setup]";
            }
        }
        /// <summary>
        /// Payload the host returns from GetReadyData. Its only field is a bool that is never set,
        /// so it stays false.
        /// </summary>
        [ProtoContract]
        private class ReadyRequest
        {
            [ProtoMember(1)]
            public bool Acknowledged;
            public ReadyRequest()
            {
            }
        }
    }
}
