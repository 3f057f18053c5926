using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using App.Boards;
using App.Cameras;
using App.Core;
using LiteNetLib;
using ProtoBuf;
using Utilities;

namespace Game
{
    public partial class MultiplayerSession
    {
        /// <summary>
        /// Label used in every log line and in ToString. The constructor falls back to "MpS" when
        /// it is given a null name.
        /// </summary>
        private string sessionName;
        /// <summary>
        /// Above zero, this turns on trace logging of login and network steps. At 2 or more it also
        /// logs every incoming server message. The value is also passed to both network clients.
        /// </summary>
        private sbyte debugLevel;
        /// <summary>
        /// Controls logging for the lobby, joins and game starts. Above zero it enables most of
        /// these traces; at 2 or more it also logs each external message sent to a peer.
        /// </summary>
        private sbyte sessionVerbosity;
        /// <summary>
        /// Only handed to the lobby client's constructor in CreateClients; nothing else in this
        /// class reads it.
        /// </summary>
        private sbyte gameVerbosity;
        /// <summary>
        /// Called with false when UpdateLogin completes a login, and with true from Logout and
        /// LogoutLocal. Each call site checks it for null first.
        /// </summary>
        private LoginResultHandler loginResultHandler;
        private StateChangedHandler stateChangedHandler;
        private GameStartedHandler gameStartedHandler;
        /// <summary>
        /// Receives the ClientEvent values raised through RaiseClientEvent. When it is null, those
        /// events are simply dropped.
        /// </summary>
        private ClientEventHandler clientEventHandler;
        private ValidateJoinHandler validateJoinHandler;
        /// <summary>
        /// Hands out and takes back the connected game during a start. Acquire returns a
        /// PendingGame, and each Acquire here is meant to be matched by a Release. StartFailed and
        /// StartFailedWithPeer report an aborted start.
        /// </summary>
        private GameConnectionProvider gameConnectionProvider;
        private ConnectionCompleteHandler connectionCompleteHandler;
        /// <summary>
        /// GetGameClient calls this factory on every call and does not cache the bridge it returns.
        /// Every game-client operation in this class therefore goes through a fresh factory call.
        /// </summary>
        private SocketFactory socketFactory;
        /// <summary>
        /// Built with a one-second value. TryLock and Unlock bracket Disconnect, DisconnectPeers,
        /// DestroyJoinClient, the login send and the login-rejection update.
        /// </summary>
        private MutexLock sendLock;
        /// <summary>
        /// The id the server assigned in LOGIN_ACCEPTED, converted to host order. It is the default
        /// value whenever no login is in progress or done. It is sent as our player id in chat,
        /// logout, join and external messages.
        /// </summary>
        private NetworkMessages.PlayerId loginId;
        /// <summary>
        /// Set only by LoginStepFinish. IsLoggedIn needs this flag and a running lobby client.
        /// SendLogout, ForceReset and ProcessLogin (when the lobby client has stopped) clear it.
        /// </summary>
        private bool loginComplete;
        /// <summary>
        /// Set through SetStatusScreenOpen. It is sent to the server as PlayerStatusInfo.Available,
        /// together with the negation of inGame.
        /// </summary>
        private bool lookingForGame;
        /// <summary>
        /// Null until LoginStepFinish starts the clock. Each accepted KEEP_ALIVE refreshes it. Tick
        /// logs out once more than KeepAliveTimeoutSeconds pass without an update.
        /// </summary>
        private DateTime? lastKeepAliveTime;
        /// <summary>
        /// The next five fields are filled from LOGIN_ACCEPTED after ResetServerInfo clears them.
        /// news is always taken from the profile; the other four are only taken when the profile
        /// state is not Level0.
        /// </summary>
        private string news;
        private NetworkMessages.ProfileState profileState;
        private string serverMessage;
        private string serverVersion;
        private string serverDetails;
        private NetworkMessages.ProfileBundle profileBundle;
        /// <summary>
        /// While true, Tick returns true at once and runs no lobby, network or keep-alive work.
        /// </summary>
        private bool isSuspended;
        /// <summary>
        /// The UI change set. The setters below raise individual flags plus Changed. The
        /// constructor and ResetLoginState replace the whole object with one whose ResetAll is set.
        /// </summary>
        private PendingUiUpdates pendingUiUpdates;
        /// <summary>
        /// The lobby-server connection, created in LoginStepCreateClients. IsServerSetup reports
        /// whether it is running. Disconnect, RemoveClient and OnLobbyGameStarted destroy it and
        /// set it to null.
        /// </summary>
        private GameServerListener lobbyClient;
        /// <summary>
        /// The connected lobby-server peer. It is written under the static serverPeerLock and set
        /// by the first accepted OnConnectionResponse. SendToServer fails while it is null.
        /// </summary>
        private PeerHelper.PeerRef serverPeer;
        private LobbyPhase lobbyPhase;
        /// <summary>
        /// Copied from loginId when UpdateLogin sees the login finish. Lobby requests need it
        /// valid, and several also need its UserId to equal UserInfo.UserId.
        /// </summary>
        private NetworkMessages.PlayerId sessionId;
        private bool inGame;
        /// <summary>
        /// playersReceived and gamesReceived must both be true before UpdatePlayerDetails starts
        /// per-player polling. Until then it re-requests the missing list every 3 seconds.
        /// </summary>
        private bool playersReceived;
        private bool gamesReceived;
        /// <summary>
        /// Earliest time for the next per-player details pass. It moves 0.5 seconds ahead after
        /// each pass.
        /// </summary>
        private DateTime nextDetailsCheck;
        private DateTime nextInitialDataRequest;
        /// <summary>
        /// Event for the current tick. ProcessLogin resets it to None before polling, and message
        /// callbacks may then set it through SetSessionEvent.
        /// </summary>
        private SessionEvent sessionEvent;
        /// <summary>
        /// Players we invited (invited) and players inviting us (inviting). Both lists change under
        /// playersLock.
        /// </summary>
        private List<NetworkMessages.PlayerId> invitedPlayerIds;
        private List<NetworkMessages.PlayerId> invitingPlayerIds;
        /// <summary>
        /// The pending incoming join or invite. Kind None means no request is pending. Any other
        /// kind makes our status Busy and blocks both joining and accepting joins.
        /// </summary>
        private JoinRequest joinRequest;
        /// <summary>
        /// When set, the next UpdateJoinClient sends a refusal (not accepted, not busy) to this
        /// player over this peer, then clears both fields.
        /// </summary>
        private NetworkMessages.PlayerId? pendingJoinResponseTo;
        private PeerHelper.PeerRef pendingJoinResponsePeer;
        private LobbyState lobby;
        /// <summary>
        /// Supplies the options whose BlockedPlayers list is read by JoinLobbyGame and
        /// SendBlockStatus. It may be null.
        /// </summary>
        private MultiplayerSession2.OptionsProvider optionsProvider;
        private MultiplayerSession2.ActionCallback actionCallback;
        private Logger2 logger;
        private Logger2.LogSink logSink;
        internal NetworkMessages.ScheduleEntry[] schedule;
        /// <summary>
        /// Null means the session is not set up. Most public methods return early or fail on null,
        /// and the flag setters do nothing.
        /// </summary>
        internal MultiplayerSession2.UserInfo UserInfo;
        internal UserState userState;
        internal string errorMessage;
        /// <summary>
        /// versionTooOld and requiredVersion are set when LOGIN_REJECTED comes with the Secondary
        /// role. The required version is taken from the rejection's RoomCode.
        /// </summary>
        internal bool versionTooOld;
        internal string requiredVersion;

        public const int MaxProgramNameLength = 32;
        public const int MaxRoomNameLength = 64;
        public const double LockTimeoutSeconds = 1d;
        public const int MaxPlayerNameLength = 128;
        public const int MaxUserNameLength = 64;
        public const int MaxLobbyConnections = 64;
        public const int MaxCountryCodeLength = 3;
        public const int MaxAvatarTextLength = 64;
        public const int InitRequestMessageId = 70;
        public const int MaxExtraInfoLength = 126;
        public const int MaxClientAttempts = 2;
        public const int MinPortNumber = 1024;
        /// <summary>
        /// The window for each server reply during login: connection, INIT and LOGIN each get 6
        /// seconds.
        /// </summary>
        public const double ResponseTimeoutSeconds = 6d;
        public const double GameLookupTimeoutSeconds = 10d;
        public const double GameMismatchSeconds = 5d;
        public const double PlayerDetailsTimeoutSeconds = 5d;
        public const double StrayGameTimeoutSeconds = 5d;
        /// <summary>
        /// Tick logs out once the last keep-alive is more than this many seconds old. For example,
        /// a last time of 12:00:00 and a tick at 12:00:36 triggers the logout.
        /// </summary>
        public const double KeepAliveTimeoutSeconds = 35d;
        public const double RetryDelaySeconds = 4d;
        public const double JoinConnectTimeoutSeconds = 7d;
        public const double JoinResponseTimeoutSeconds = 7d;
        public const double StartGameTimeoutSeconds = 15d;
        public const double StartGameRetrySeconds = 15d;
        public const double DisconnectGraceSeconds = 2d;
        public const int PollIntervalMilliseconds = 500;
        public const double InviteTimeoutSeconds = 7d;
        public const double InviteExpirySeconds = 20d;
        public const int MaxChatTextLength = 20;
        public const int MaxMessageSize = 512;
        /// <summary>
        /// AddChatEntry keeps at most this many entries and removes the oldest before adding a new
        /// one.
        /// </summary>
        public const int MaxChatEntries = 10;
        public const int MaxNameDisplayLength = 20;
        public const int HttpTimeoutSeconds = 30;
        public const int DefaultRejectWaitMinutes = 5;
        public const int EndGameExtraCode = 11;
        public const int NoExtraCode = 0;
        public const byte FirstExternalMessageId = 200;
        public const byte LastExternalMessageId = 214;
        public const int DefaultDeliveryMethod = 3;
        public const string GetServerIpUrl = "http://www.lobby.example/cgi-bin/mpsystem/V2/GetServerIP.cgi";
        public const string ServerScriptUrl = "http://www.lobby.example/cgi-bin/mpsystem/V2/GgServer.cgi";
        /// <summary>
        /// Current login step. RunLoginStep runs it and advances it by one enum value on success.
        /// </summary>
        private LoginStep loginStep;
        /// <summary>
        /// Compared against 2 at the start of LoginStepCreateClients, and reset to 0 by
        /// LoginStepReset.
        /// </summary>
        private int clientAttempts;
        private DateTime connectDeadline;
        /// <summary>
        /// Counts expired connection windows in LoginStepWaitForConnection. The third expiry fails
        /// the login, and the second one triggers the server-address refresh.
        /// </summary>
        private int connectAttempts;
        private DateTime initDeadline;
        private bool initReceived;
        /// <summary>
        /// Set when LOGIN is sent. LoginStepWaitForLogin fails if no answer has arrived by then.
        /// </summary>
        private DateTime loginDeadline;
        /// <summary>
        /// Null while waiting for a reply. true or false records LOGIN_ACCEPTED or a rejection,
        /// which LoginStepWaitForLogin then acts on.
        /// </summary>
        private bool? loginAccepted;
        /// <summary>
        /// Set by OnServerDisconnected for the server peer. LoginStepWaitForInit fails the login as
        /// soon as it sees it.
        /// </summary>
        private bool serverDisconnected;
        public const ushort DefaultServerPortOffset = 1000;
        public const double NatPunchIntervalSeconds = 5d;
        /// <summary>
        /// At most one NAT introduction sequence runs at a time. UpdateJoinClient advances it each
        /// call and drops it when it reports it is finished; a new request replaces the current
        /// one.
        /// </summary>
        private NatPunchRequest natPunchRequest;
        /// <summary>
        /// Players who refused our invite (inviteRefusals) or our join request (joinRefusals). Each
        /// player has one entry, and it expires after the time given by GetRefusalExpiry.
        /// </summary>
        private List<TimedPlayerEntry> inviteRefusals;
        private List<TimedPlayerEntry> joinRefusals;
        /// <summary>
        /// Static, so one record is shared by all sessions. It is written under startedGameLock by
        /// MarkGameStarting and cleared by ClearStartedGame.
        /// </summary>
        private static StartedGameInfo startedGameInfo;
        /// <summary>
        /// The lobby client listens on LocalPortNum plus this offset, and the game client on
        /// LocalPortNum itself. For example, port 5000 gives the lobby 6000.
        /// </summary>
        private const int PortOffset = 1000;
        /// <summary>
        /// Scratch buffer that StripName builds its result in; it holds the last stripped name.
        /// </summary>
        private string strippedName;
        private const int StunServerPort = 3478;
        /// <summary>
        /// Filled on a background task by RequestStunAddress. stunDone marks that attempt as
        /// finished, and GetStunAddress returns null until then.
        /// </summary>
        private PeerHelper.PeerAddress stunAddress;
        private bool stunDone;
        private Task stunTask;
        private DateTime? stunLogTime;
        /// <summary>
        /// Captured at the start of each Tick. The timers in UpdateLobby, CheckOurGameInList,
        /// UpdatePlayerDetails and HandleKeepAlive compare against this value rather than the live
        /// clock.
        /// </summary>
        private DateTime now;

        /// <summary>
        /// Throttle slots for repeated "waiting" log lines. Slot 0 is shared by the connection,
        /// INIT, login and initial-data waits.
        /// </summary>
        private DateTime?[] logTimes = new DateTime?[5];
        /// <summary>
        /// Players known in the lobby. ClearPlayerData empties it, and OnPlayerStatusChanged and
        /// ClearPlayerData change it under playersLock.
        /// </summary>
        internal List<PlayerEntry> players = new List<PlayerEntry>();
        internal readonly object playersLock = new object();
        internal readonly object otherLock = new object();
        internal readonly object gamesLock = new object();

        /// <summary>
        /// These setters replace the stored callback. For the callbacks this class calls, passing
        /// null turns the callback off, because each call site checks for null or uses ?.Invoke.
        /// </summary>
        public void SetLoginResultHandler(LoginResultHandler handler) {
            this.loginResultHandler = handler;
        }

        public void SetStateChangedHandler(StateChangedHandler handler) {
            this.stateChangedHandler = handler;
        }

        public void SetGameStartedHandler(GameStartedHandler handler) {
            this.gameStartedHandler = handler;
        }

        public void SetClientEventHandler(ClientEventHandler handler) {
            this.clientEventHandler = handler;
        }

        public void SetValidateJoinHandler(ValidateJoinHandler handler) {
            this.validateJoinHandler = handler;
        }

        public void SetGameConnectionProvider(GameConnectionProvider provider) {
            this.gameConnectionProvider = provider;
        }

        public void SetConnectionCompleteHandler(ConnectionCompleteHandler handler) {
            this.connectionCompleteHandler = handler;
        }

        public void SetSocketFactory(SocketFactory factory) {
            this.socketFactory = factory;
        }

        public UserState GetUserState() {
            return this.userState;
        }

        public NetworkMessages.PlayerId GetLoginId() {
            return this.loginId;
        }

        public SessionEvent GetSessionEvent() {
            return this.sessionEvent;
        }

        /// <summary>
        /// Despite the name, this returns the pending join or invite request. When nothing is
        /// pending, it is an empty JoinRequest whose Kind is None.
        /// </summary>
        public JoinRequest GetLobbyState() {
            return this.joinRequest;
        }

        /// <summary>
        /// Returns errorMessage, the last login or lobby error text, which is null after a reset.
        /// </summary>
        public string GetSystemNewsText() {
            return this.errorMessage;
        }

        public LobbyState GetLobbyStateInfo() {
            return this.lobby;
        }

        public LobbyGame GetLobbyGameData() {
            return this.lobby.CurrentGame;
        }

        /// <summary>
        /// Returns the player count of the current game, or 0 when we neither host nor are joining
        /// one. For example, a host with one joiner gets 2.
        /// </summary>
        public int GetLobbyGameCount() {
            if (!this.lobby.IsJoiningGame && !this.lobby.HasCreatedGame) {
                return 0;
            }
            return this.lobby.CurrentGame.CountPlayers();
        }

        public PendingUiUpdates GetJoinClientState() {
            return this.pendingUiUpdates;
        }

        /// <summary>
        /// Returns null when no factory is set or the factory returns null, logging in both cases.
        /// That is why callers chain ?. on the result.
        /// </summary>
        public ClientSession.ConnectionBridge GetGameClient() {
            if (this.socketFactory == null) {
                this.logger.S(null);
                return null;
            }
            ClientSession.ConnectionBridge bridge = this.socketFactory();
            if (bridge == null) {
                this.logger.i("No socket.");
                return null;
            }
            return bridge;
        }

        public bool HasNews() {
            return this.news != null;
        }

        public string GetNews() {
            return this.news;
        }

        public bool HasServerInfo() {
            // Both parts must hold. The LOGIN_ACCEPTED handler only stores the message when the
            // profile state is not Level0, so a Level0 profile reports no server info.
            return this.serverMessage != null && this.profileState != NetworkMessages.ProfileState.Level0;
        }

        public NetworkMessages.ProfileState GetServerInfo() {
            return this.profileState;
        }

        public string GetServerMessage() {
            return this.serverMessage;
        }

        public string GetServerVersion() {
            // Returns an empty string instead of null so callers can print or compare it directly.
            if (this.serverVersion == null) {
                return "";
            }
            return this.serverVersion;
        }

        public string GetServerDetails() {
            return this.serverDetails;
        }

        public void ClearNews() {
            this.news = null;
        }

        /// <summary>
        /// Login and the LOGIN_ACCEPTED handler call this before filling the fields, so text from
        /// an earlier login cannot survive into the new one.
        /// </summary>
        public void ResetServerInfo() {
            this.news = null;
            this.profileState = NetworkMessages.ProfileState.Level0;
            this.serverMessage = null;
            this.serverVersion = null;
            this.serverDetails = null;
        }

        public override string ToString() {
            return this.sessionName + ":MPS";
        }

        /// <summary>
        /// The logger is created first because later steps such as ResetVars log. UserInfo is still
        /// null here, so the ResetState call inside ResetVars returns at once. The construction
        /// ends logged out, Idle, with a ResetAll UI update pending.
        /// </summary>
        public MultiplayerSession(string name, sbyte debugLevel = 0, sbyte sessionVerbosity = 0, sbyte gameVerbosity = 0, MultiplayerSession2.OptionsProvider optionsProvider = null, MultiplayerSession2.ActionCallback actionCallback = null, Logger2.LogSink logSink = null) {
            if (name != null) {
                this.sessionName = name;
            } else {
                this.sessionName = "MpS";
            }

            this.logger = new Logger2(this.sessionName, logSink, "MpSystem::", 0, false);
            this.logSink = logSink;
            this.sendLock = new MutexLock(1d, null);
            this.optionsProvider = optionsProvider;
            this.debugLevel = debugLevel;
            this.sessionVerbosity = sessionVerbosity;
            this.gameVerbosity = gameVerbosity;
            this.actionCallback = actionCallback;
            // The lock is static and shared by every session instance, even though serverPeer
            // belongs to this instance.
            lock (serverPeerLock) {
                this.serverPeer = null;
            }

            this.profileState = NetworkMessages.ProfileState.Level0;
            this.pendingUiUpdates = new PendingUiUpdates();
            this.lobbyPhase = LobbyPhase.Uninitialized;
            this.sessionEvent = SessionEvent.None;
            this.joinRequest = new JoinRequest();
            this.lobby = new LobbyState();
            this.userState = UserState.LoggedOutState;
            this.invitedPlayerIds = new List<NetworkMessages.PlayerId>();
            this.invitingPlayerIds = new List<NetworkMessages.PlayerId>();
            this.ResetVars();

            this.sessionVerbosity = sessionVerbosity;
            this.isSuspended = false;
            // This replaces the PendingUiUpdates created a few steps earlier, and ResetLoginState
            // replaces it again with the same ResetAll content.
            this.pendingUiUpdates = new PendingUiUpdates {
                ResetAll = true
            };

            this.ResetLoginState();
            this.ResetLobby();
        }

        private void RaiseClientEvent(ClientEvent clientEvent) {
            this.clientEventHandler?.Invoke(clientEvent);
        }

        /// <summary>
        /// Returns the session to logged out and Idle and clears UserInfo, the error state and the
        /// data timers. It does not touch the network clients or peers; Disconnect handles those.
        /// </summary>
        private void ResetLoginState() {
            this.UserInfo = null;
            this.lobbyPhase = LobbyPhase.Idle;
            this.userState = UserState.LoggedOutState;
            this.joinRequest = new JoinRequest();
            this.errorMessage = null;
            this.versionTooOld = false;
            this.sessionId = default(NetworkMessages.PlayerId);
            this.inGame = false;
            this.playersReceived = false;
            this.gamesReceived = false;
            this.nextDetailsCheck = DateTime.MinValue;
            this.nextInitialDataRequest = DateTime.MinValue;
            this.sessionEvent = SessionEvent.None;
            this.pendingUiUpdates = new PendingUiUpdates {
                ResetAll = true
            };
        }

        /// <summary>
        /// Validates every required field before storing the info; each failure logs and returns
        /// false. Player counts of 0 and 0 default to 2 and 2. Otherwise the minimum must be 1 to
        /// 16, the maximum 2 to 16, and the maximum at least the minimum. For example, 2 and 4 is
        /// accepted, while 3 and 2 or 2 and 17 is rejected.
        /// </summary>
        public bool SetUserInfo(MultiplayerSession2.UserInfo info) {
            if (info == null) {
                this.logger.L(null);
                return false;
            }
            // The null-conditional call treats a missing Room the same as a room that is not set
            // up.
            if (info.Room?.IsSetup(true) != true) {
                this.logger.i("No room");
                return false;
            }

            if (info.LoginVersion <= 0f) {
                this.logger.i("No login version");
                return false;
            }

            if (!StringUtil.a(info.NetProgramName)) {
                this.logger.i("No net program name");
                return false;
            }

            if (!StringUtil.a(info.UserName)) {
                this.logger.i("No user name");
                return false;
            }

            if (info.UserId == 0) {
                this.logger.i("No user id");
                return false;
            }

            if (!StringUtil.a(info.UserCountryCode)) {
                this.logger.i("No user country code");
                return false;
            }

            if (info.LocalPortNum == 0) {
                this.logger.i("No login port num");
                return false;
            }

            this.UserInfo = info;
            if (this.UserInfo.MinNumPlayers == 0 && this.UserInfo.MaxNumPlayers == 0) {
                this.UserInfo.MinNumPlayers = 2;
                this.UserInfo.MaxNumPlayers = 2;
            } else if (this.UserInfo.MinNumPlayers < 1 || this.UserInfo.MinNumPlayers > 16 || this.UserInfo.MaxNumPlayers < 2 || this.UserInfo.MaxNumPlayers > 16 || this.UserInfo.MaxNumPlayers < this.UserInfo.MinNumPlayers) {
                this.logger.i("Bad num players specified: [" + this.UserInfo.MinNumPlayers + ", " + this.UserInfo.MaxNumPlayers + "]");
                return false;
            }
            // Setup is read again by LoginStepCheckParameters, so login only proceeds for info
            // that passed this method.
            this.UserInfo.Setup = true;

            this.pendingUiUpdates.SetupChanged = true;
            return true;
        }

        /// <summary>
        /// Does nothing without UserInfo. With resetLogin, the user drops to logged out and Idle.
        /// Otherwise any state at or above LoggedInState, including JoinPending, is pulled back to
        /// LoggedInState and Ready. For example, JoinPending with resetLogin false ends as
        /// LoggedInState with the phase Ready.
        /// </summary>
        public void ResetState(bool resetLogin, bool resetData) {
            if (this.UserInfo == null) {
                return;
            }

            if (resetLogin) {
                this.userState = UserState.LoggedOutState;
                this.lobbyPhase = LobbyPhase.Idle;
            }

            if (resetData) {
                this.ResetDataTimers();
            }

            // UserState is compared by its numeric order, so this test also catches JoinPending.
            if (this.userState >= UserState.LoggedInState) {
                this.userState = UserState.LoggedInState;
                this.lobbyPhase = LobbyPhase.Ready;
            }

            this.ResetDataFlags();

            if (resetLogin) {
                this.joinRequest = new JoinRequest();
                this.nextDetailsCheck = DateTime.MinValue;
                this.nextInitialDataRequest = DateTime.MinValue;
            }
        }

        private void ResetDataTimers() {
            this.playersReceived = false;
            this.gamesReceived = false;
            this.nextDetailsCheck = DateTime.MinValue;
            this.nextInitialDataRequest = DateTime.MinValue;
        }

        /// <summary>
        /// Clears the player data, the join request, the login id and the keep-alive clock, then
        /// resets the data timers and the lobby state.
        /// </summary>
        private void ResetVars() {
            this.ClearPlayerData();
            this.joinRequest = new JoinRequest();
            this.loginId = default(NetworkMessages.PlayerId);
            this.loginComplete = false;
            this.lookingForGame = false;
            this.lastKeepAliveTime = null;
            this.ResetState(false, true);
            this.ResetLobbyState();
            if (this.debugLevel > 0) {
                this.logger.C("Reset vars");
            }
        }

        /// <summary>
        /// Only acts while properly logged in, and only sends when the value actually changes.
        /// Calling it with true twice sends one update.
        /// </summary>
        public void SetStatusScreenOpen(bool looking) {
            if (!this.IsLoggedIn() || this.UserInfo == null || !this.sessionId.IsValid(false) || this.UserInfo.UserId == 0) {
                return;
            }
            if (looking == this.lookingForGame) {
                return;
            }
            this.lookingForGame = looking;
            this.SendPlayerDetailsUpdate();
        }

        public MultiplayerSession2.UserInfo GetUserInfo(bool verbose = true) {
            if (this.UserInfo == null) {
                if (verbose) {
                    this.logger.S(null);
                }
                return null;
            }
            return this.UserInfo;
        }

        /// <summary>
        /// True when UserInfo is missing or its room is missing or not set up. The room-type
        /// queries below then log and return false.
        /// </summary>
        private bool IsRoomNotSetup() {
            MultiplayerSession2.UserInfo info = this.UserInfo;
            return info == null || info.Room?.IsSetup(true) != true;
        }

        public bool IsCompetitiveRoom() {
            if (this.IsRoomNotSetup()) {
                this.logger.S(null);
                return false;
            }
            return this.UserInfo.Room.GameType == NetworkMessages.GameType.Competitive;
        }

        public bool IsCasualRoom() {
            if (this.IsRoomNotSetup()) {
                this.logger.S(null);
                return false;
            }
            return this.UserInfo.Room.GameType == NetworkMessages.GameType.Casual;
        }

        /// <summary>
        /// Counts both Competitive and Casual rooms as ranked.
        /// </summary>
        public bool IsRankedRoom() {
            if (this.IsRoomNotSetup()) {
                this.logger.S(null);
                return false;
            }
            return this.UserInfo.Room.GameType == NetworkMessages.GameType.Competitive || this.UserInfo.Room.GameType == NetworkMessages.GameType.Casual;
        }

        public bool IsCompetitiveOrTestRoom() {
            if (this.IsRoomNotSetup()) {
                this.logger.S(null);
                return false;
            }
            return this.UserInfo.Room.GameType == NetworkMessages.GameType.Competitive || this.UserInfo.Room.GameType == NetworkMessages.GameType.TestCustomGame;
        }

        /// <summary>
        /// Competitive, Casual and TestCustomGame are supported; every other game type gives false.
        /// </summary>
        public bool IsSupportedGameType() {
            if (this.IsRoomNotSetup()) {
                this.logger.S(null);
                return false;
            }

            switch (this.UserInfo.Room.GameType) {
                case NetworkMessages.GameType.Competitive:
                case NetworkMessages.GameType.Casual:
                case NetworkMessages.GameType.TestCustomGame:
                    return true;
                default:
                    return false;
            }
        }

        private void UpdateKeepAliveTime() {
            this.lastKeepAliveTime = DateTime.UtcNow;
            if (this.debugLevel > 0) {
                this.logger.H(this.sessionName + string.Format(":MpS > Updated last keep alive time ({0}).", this.lastKeepAliveTime));
            }
        }

        /// <summary>
        /// Returns true only when it replaced the port with defaultPort. It returns false both when
        /// nothing changed and on bad input. For example, port 80 with default 5000 becomes 5000
        /// and returns true, port 6000 is left alone with false, and port 0 logs and returns false.
        /// </summary>
        public bool FixPortNumber(ref ushort port, ushort defaultPort) {
            if (defaultPort < MinPortNumber) {
                this.logger.i("(" + this.sessionName + ") Default port num not ok: " + defaultPort);
                return false;
            }

            if (port == 0) {
                this.logger.i("(" + this.sessionName + ") Parameters Error");
                return false;
            }

            bool changed = false;
            if (port < MinPortNumber) {
                port = defaultPort;
                changed = true;
            }

            return changed;
        }

        public bool IsServerSetup() {
            return this.lobbyClient?.IsRunning() ?? false;
        }

        /// <summary>
        /// Logs out from the server only when CanLogout allows it, then drops UserInfo and resets
        /// the state. With finish, it also raises the Finished UI flag.
        /// </summary>
        public void Exit(bool finish, NetworkMessages.DisconnectInfo2 reason) {
            if (this.CanLogout()) {
                this.Logout(reason);
            }

            this.UserInfo = null;
            this.ResetState(true, true);

            if (finish) {
                this.SetFinishedFlag();
            }

            if (this.debugLevel > 0) {
                this.logger.C("Exit() Done.");
            }
        }

        /// <summary>
        /// Clears the server peer under its lock before destroying the lobby client, so nothing
        /// sends to a peer whose client is gone.
        /// </summary>
        private void RemoveClient() {
            if (this.debugLevel > 0) {
                this.logger.C("Removing client.");
            }

            lock (serverPeerLock) {
                this.serverPeer = null;
            }

            if (this.lobbyClient != null) {
                this.lobbyClient.Destroy();
                this.lobbyClient = null;
            }

            if (this.debugLevel > 0) {
                this.logger.C("Removed client.");
            }
        }

        /// <summary>
        /// Exits with the DuplicateGame reason, empties the lobby, clears the server info and
        /// forces loginComplete off, so IsLoggedIn reports false afterwards.
        /// </summary>
        public void ForceReset() {
            this.Exit(true, new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.DuplicateGame));
            this.ClearLobby(null);
            this.ResetServerInfo();
            this.loginComplete = false;
        }

        /// <summary>
        /// Maps a game type to its display name; bracketed adds a leading space and parentheses.
        /// TestCustomGame and any other type not listed return null, with an optional log.
        /// </summary>
        public static string GetGameTypeName(NetworkMessages.GameType gameType, bool bracketed, bool verbose) {
            switch (gameType) {
                case NetworkMessages.GameType.NormalGameOld:
                    if (bracketed) {
                        return " (Old)";
                    }
                    return "Old";
                case NetworkMessages.GameType.Competitive:
                    if (bracketed) {
                        return " (Competitive)";
                    }
                    return "Competitive";
                case NetworkMessages.GameType.Casual:
                    if (bracketed) {
                        return " (Casual)";
                    }
                    return "Casual";
                case NetworkMessages.GameType.Private:
                    if (bracketed) {
                        return " (Private)";
                    }
                    return "Private";
                case NetworkMessages.GameType.Local:
                    if (bracketed) {
                        return " (Local)";
                    }
                    return "Local";
                default:
                    if (verbose) {
                        Log2.LogStep(string.Format("MPS: Invalid game type {0}.", gameType));
                    }
                    return null;
            }
        }

        /// <summary>
        /// Casting a byte to an enum does not check the value, and enum ToString prints an
        /// undefined value as its number.
        /// </summary>
        public static string GetMessageName(byte messageId) {
            try {
                NetworkMessages.MessageId id = (NetworkMessages.MessageId)messageId;
                return id.ToString();
            } catch {
                return "Unknown message: " + messageId;
            }
        }

        /// <summary>
        /// Needs a valid loginId and a running lobby client. It sends the text, the group as Status
        /// and the extra text as Context in one Id80 message, and returns false if the send fails.
        /// </summary>
        public bool SendChatText(string message, sbyte? group, string userText) {
            if (!this.loginId.IsValid(false) || this.UserInfo == null || this.UserInfo.UserId == 0) {
                this.logger.i("(" + this.sessionName + ") Not logged in");
                return false;
            }

            if (!this.IsServerSetup()) {
                this.logger.i("(" + this.sessionName + ") Server not setup");
                return false;
            }

            NetworkMessages.PlayerMessage msg = new NetworkMessages.PlayerMessage {
                Player = NetworkMessages.ToNetworkOrder(this.loginId),
                Text = message,
                Status = group,
                Context = userText
            };

            if (this.debugLevel > 0) {
                this.logger.H(this.sessionName + ":MpS > Sending CHAT_TEXT message (" + StringUtil.b(msg.Text) + " (" + StringUtil.b(userText) + ")");
            }

            if (!this.SendToServer(NetworkMessages.MessageId.Id80, msg)) {
                this.logger.i("(" + this.sessionName + ") Could not send CHAT_TEXT message (" + msg.Text + ").");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the log names of the external message kinds 200 to 214. 206 and 207 map as
        /// ExternalMessageKind defines them. 211 and any other value log a step and return
        /// "(unknown)".
        /// </summary>
        public static string GetExternalMessageName(byte messageId) {
            switch (messageId) {
                case 200:
                    return "'JoinConnect1ForJoin'";
                case 201:
                    return "'JoinConnect1ForInvite'";
                case 202:
                    return "'JoinConnect2ForJoin'";
                case 203:
                    return "'JoinConnect2ForInvite'";
                case 204:
                    return "'JoinConnect3ForJoin'";
                case 205:
                    return "'JoinConnect3ForInvite'";
                case 207:
                    return "'JoinConnectInviteForJoin'";
                case 206:
                    return "'JoinConnectInviteForInvite'";
                case 208:
                    return "'JoinConnectBusy'";
                case 209:
                    return "'WantGameDetails'";
                case 210:
                    return "'GameDetails'";
                case 212:
                    return "'StartGame'";
                case 213:
                    return "'StartingGameInfo'";
                case 214:
                    return "'MpGameMsg'";
                default:
                    Log2.LogStep("Unknown External Message: " + messageId.ToString());
                    return "(unknown)";
            }
        }

        /// <summary>
        /// Returns true at once when already logged in, and false when a login is already running
        /// (the phase is not Idle). Otherwise it queues "logging in" UI text, resets the error and
        /// server info, and arms the step machine. The caller must then call UpdateLogin until it
        /// reports done.
        /// </summary>
        public bool Login() {
            if (this.UserInfo == null) {
                this.logger.i("MPSC is not setup");
                return false;
            }

            if (this.userState >= UserState.LoggedInState) {
                this.logger.i("The user is already logged in");
                return true;
            }

            if (this.lobbyPhase != LobbyPhase.Idle) {
                this.logger.i("State is: " + this.lobbyPhase);
                return false;
            }

            // The user state is set to LoggingIn only around the status call and goes back to
            // LoggedOutState right after. Only lobbyPhase records that a login is running.
            this.ShowMessage(Localization.B("Network_LoggingIn", "Logging in...", false)?.CRz, (string)null);
            this.userState = UserState.LoggingIn;
            this.SetStatus(Localization.B("Network_LoggingInToServer", "Logging in to the server...", false)?.CRz, false);
            this.userState = UserState.LoggedOutState;
            this.lobbyPhase = LobbyPhase.LoggingIn;
            this.errorMessage = null;
            this.versionTooOld = false;
            this.ResetServerInfo();
            if (this.UserInfo == null) {
                this.logger.i("Not setup pre login attempt.");
                return false;
            }

            this.StartLoginSequence();
            return true;
        }

        /// <summary>
        /// Runs one login step. On failure it returns false with done true, clears the session id,
        /// returns the phase to Idle and queues "Login Failed" text with errorMessage. On success,
        /// done tells whether the whole sequence has finished.
        /// </summary>
        public bool UpdateLogin(out bool done) {
            if (!this.RunLoginStep(out done)) {
                this.sessionId = default(NetworkMessages.PlayerId);
                this.lobbyPhase = LobbyPhase.Idle;
                this.SetUserDirtyFlag();
                this.SetLobbyDirtyFlag();
                this.ShowMessage("Login Failed", this.errorMessage);
                this.SetStatus("Login Failed", false);
                return false;
            }

            if (!done) {
                return true;
            }

            // sessionId is only taken from loginId here, once the whole sequence has succeeded.
            // Lobby requests made before this point fail their sessionId check.
            this.sessionId = this.loginId;
            this.RaiseClientEvent(ClientEvent.LoggedIn);

            if (this.loginResultHandler != null) {
                this.loginResultHandler(false);
            }

            this.SetStatus("Login Successful.", false);
            // ResetState with resetData clears the received flags, so the next Tick's
            // UpdatePlayerDetails fetches the player list and then the games list.
            this.ResetState(false, true);
            this.lobbyPhase = LobbyPhase.Ready;
            this.userState = UserState.LoggedInState;
            this.SetUserDirtyFlag();
            this.SetLobbyDirtyFlag();
            return true;
        }

        /// <summary>
        /// Logs out fully and tells the server. The LOGOUT message itself is skipped because
        /// SendLogout is called with both flags true, so the server only gets the disconnect with
        /// its reason. A session that is not set up or already logged out just resets.
        /// </summary>
        public void Logout(NetworkMessages.DisconnectInfo2 reason) {
            if (this.UserInfo == null) {
                this.ResetState(true, true);
                this.UserInfo = null;
                return;
            }

            if (this.userState == UserState.LoggedOutState) {
                this.ResetState(true, true);
                this.UserInfo = null;
                return;
            }

            this.userState = UserState.LoggedOutState;
            this.SendLogout(true, true, reason);
            this.lobbyPhase = LobbyPhase.Idle;
            this.RaiseClientEvent(ClientEvent.LoggedOut);

            if (this.loginResultHandler != null) {
                this.loginResultHandler(true);
            }

            this.ResetServerInfo();
            this.ResetState(true, true);
            this.UserInfo = null;
        }

        /// <summary>
        /// Like Logout, but the caller decides whether game peers are dropped, and silent
        /// suppresses the LoggedOut event. It does not clear the server info. OnLobbyGameStarted
        /// uses it with disconnect false so the game connections survive.
        /// </summary>
        public void LogoutLocal(bool disconnect, bool silent) {
            if (this.UserInfo == null) {
                this.ResetState(true, true);
                this.UserInfo = null;
                return;
            }

            if (this.userState == UserState.LoggedOutState) {
                this.ResetState(true, true);
                this.UserInfo = null;
                return;
            }

            this.userState = UserState.LoggedOutState;
            this.SendLogout(true, disconnect, new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.MainExit));
            this.lobbyPhase = LobbyPhase.Idle;

            if (!silent) {
                this.RaiseClientEvent(ClientEvent.LoggedOut);
            }

            if (this.loginResultHandler != null) {
                this.loginResultHandler(true);
            }

            this.ResetState(true, true);
            this.UserInfo = null;
        }

        /// <summary>
        /// True only with UserInfo, a user state at or above LoggedInState, and IsLoggedIn also
        /// true.
        /// </summary>
        public bool CanLogout() {
            if (this.UserInfo == null) {
                return false;
            }

            if (this.userState >= UserState.LoggedInState) {
                if (!this.IsLoggedIn()) {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles a logout started by the server side: empties the lobby and leaves the session
        /// logged out and Idle while keeping UserInfo, then queues a "Logged out" message and
        /// status.
        /// </summary>
        public void Logout2() {
            if (this.UserInfo == null) {
                return;
            }

            this.ClearLobby(null);
            this.userState = UserState.LoggedInState;
            this.SetUserDirtyFlag();
            this.SetLobbyDirtyFlag();
            this.ResetState(true, true);
            this.ShowMessage("Logged out", "You were logged out from the server.");
            this.SetStatus("You are not logged in.", false);
        }

        /// <summary>
        /// Always clears the join request, loginComplete and the connect attempts, and always ends
        /// in Disconnect. The LOGOUT message (Id75) is sent unless disconnecting and disconnect are
        /// both true. For example, (true, false) sends it and keeps the game peers, while (true,
        /// true) skips it and drops everything.
        /// </summary>
        public bool SendLogout(bool disconnecting, bool disconnect, NetworkMessages.DisconnectInfo2 reason) {
            this.joinRequest = new JoinRequest();
            this.loginComplete = false;
            this.connectAttempts = 0;

            if (this.UserInfo == null || !this.loginId.IsValid(false) || this.UserInfo.UserId == 0) {
                this.logger.i(string.Format("Invalid Parameters [{0}].", this.loginId));
                this.loginId = default(NetworkMessages.PlayerId);
                this.Disconnect(disconnecting, disconnect, reason);
                return false;
            }

            if (!this.IsServerSetup()) {
                this.logger.i("Server not created");
                this.loginId = default(NetworkMessages.PlayerId);
                this.Disconnect(disconnecting, disconnect, reason);
                return false;
            }

            if (disconnect) {
                // The shared started-game record is cleared only for a full disconnect. A
                // lobby-only logout after a start keeps it for the game.
                ClearStartedGame();
            }

            if (!disconnecting || !disconnect) {
                // The request captures loginId before the field is cleared, so the message still
                // names us even though the session no longer holds the id.
                NetworkMessages.PlayerRequest request = new NetworkMessages.PlayerRequest {
                    Player = NetworkMessages.ToNetworkOrder(this.loginId)
                };
                this.loginId = default(NetworkMessages.PlayerId);

                if (!this.SendToServer(NetworkMessages.MessageId.Id75, request)) {
                    this.logger.i("Could not send LOGOUT message (S)");
                    this.Disconnect(disconnecting, disconnect, reason);
                    return false;
                }

                if (this.debugLevel > 0) {
                    this.logger.H("LOGOUT sent");
                }
            } else if (this.debugLevel > 0) {
                this.logger.H("Not sending LOGOUT as disconnecting.");
            }

            this.Disconnect(disconnecting, disconnect, reason);
            return true;
        }

        /// <summary>
        /// Returns true without sending when already logged out. A zero user id is an error.
        /// Otherwise it does a full SendLogout with the given reason.
        /// </summary>
        public bool LogoutFromServer(NetworkMessages.DisconnectInfo2 reason) {
            if (this.UserInfo == null || !this.loginId.IsValid(false)) {
                if (this.debugLevel > 0) {
                    this.logger.H("Logout(): Already logged out.");
                }
                return true;
            }

            if (this.UserInfo.UserId == 0) {
                this.logger.i("Invalid used ID");
                return false;
            }

            return this.SendLogout(true, true, reason);
        }

        public bool IsLoggedIn() {
            if (this.loginComplete) {
                if (this.IsServerSetup()) {
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Runs in this order: game peers are dropped first (when disconnect is set), then the
        /// server peer gets the serialized reason and is cleared, then the lobby client is
        /// destroyed. The game client is destroyed last, and only when disconnect is set.
        /// </summary>
        public void Disconnect(bool disconnecting, bool disconnect, NetworkMessages.DisconnectInfo2 reason) {
            if (disconnect) {
                this.DisconnectPeers(reason);
            }

            this.sendLock.TryLock();
            if (this.serverPeer != null) {
                if (this.lobbyClient?.IsRunning() ?? false) {
                    if (this.debugLevel > 0) {
                        this.logger.g("Disconnecting from GgServer");
                    }
                    ((PeerHelper.MultiplayerClientBase)this.lobbyClient)?.DisconnectPeerWithData(this.serverPeer, DataHelpers.SerializeProto(reason, false));
                }
                lock (serverPeerLock) {
                    this.serverPeer = null;
                }
            }

            if (this.lobbyClient?.IsRunning() ?? false) {
                if (this.debugLevel > 0) {
                    this.logger.g("Destroying peer.");
                }
                this.lobbyClient.Destroy();
                this.lobbyClient = null;
            }

            if (disconnect) {
                this.GetGameClient()?.Destroy();
            }

            this.sendLock.Unlock();
        }

        /// <summary>
        /// Fails without a lobby client or server peer. Otherwise it serializes the packet with the
        /// message id and returns whatever the lobby client's SendToPeer returns.
        /// </summary>
        public bool SendToServer<T>(NetworkMessages.MessageId messageId, T packet) where T : class, new() {
            if (this.lobbyClient == null) {
                this.logger.S(null);
                return false;
            }

            if (this.serverPeer == null) {
                this.logger.M(null);
                return false;
            }

            byte[] data = NetworkMessages.Serialize<T>(messageId, packet, NetworkMessages.CompressionMethod.Unreliable, (byte)0);
            return ((PeerHelper.MultiplayerClientBase)this.lobbyClient).SendToPeer(this.serverPeer, data, true);
        }

        /// <summary>
        /// Shows the server's info text: enabled info uses the info-message slot with its locked
        /// flag, anything else uses the plain message slot. It never changes the session event.
        /// </summary>
        public SessionEvent HandleInfoMessage(NetworkMessages.NetworkPacket packet) {
            NetworkMessages.ConnectionInfo info = NetworkMessages.ReadPayload<NetworkMessages.ConnectionInfo>(packet);
            if (info == null) {
                this.logger.i("Got bad info message.");
                return SessionEvent.None;
            }

            if (info.IsEnabled) {
                this.ShowInfoMessage(info.Summary, info.Footer, info.IsLocked);
            } else {
                this.ShowMessage(info.Summary, info.Footer);
            }
            return SessionEvent.None;
        }

        /// <summary>
        /// Ignored while a game start is running. An Id75 that names our user id logs us out, with
        /// a server-side logout first when logoutFromServer is set. Any other user id or message id
        /// is only logged.
        /// </summary>
        public SessionEvent HandleLogoutMessage(bool logoutFromServer, NetworkMessages.NetworkPacket packet) {
            if (this.UserInfo == null) {
                this.logger.i("Not setup");
                return SessionEvent.None;
            }

            if (this.lobby.StartingStage > 0) {
                this.logger.h("Ignoring logout message as starting a game.");
                return SessionEvent.None;
            }

            if (packet.Id == NetworkMessages.MessageId.Id75) {
                NetworkMessages.PlayerRequest request = NetworkMessages.ReadPayload<NetworkMessages.PlayerRequest>(packet);
                if (request == null) {
                    this.logger.i("Got bad Logout message.");
                    return SessionEvent.None;
                }

                if (this.debugLevel > 0) {
                    this.logger.g("Received LOGOUT from GgServer.");
                }

                if (NetworkMessages.ToHostOrder(request.Player.UserId) == this.UserInfo.UserId) {
                    if (logoutFromServer) {
                        this.LogoutFromServer(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.LoggedOutByServer));
                    }
                    this.Logout2();
                    return SessionEvent.LoggedOut;
                }

                this.logger.i(string.Format("Got LOGOUT for Player {0}.", NetworkMessages.ToHostOrder(request.Player)));
                return SessionEvent.None;
            }

            this.logger.i("Got bad message [" + packet.Id + "]");
            return SessionEvent.None;
        }

        /// <summary>
        /// Resets the per-login fields and points the step machine at Reset; RunLoginStep starts
        /// from there.
        /// </summary>
        public void StartLoginSequence() {
            this.LoginStepReset();
            this.loginStep = LoginStep.Reset;
        }

        public bool IsLoginFinished() {
            switch (this.loginStep) {
                case LoginStep.Unset:
                case LoginStep.Done:
                case LoginStep.Error:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs exactly one step. A waiting step reports stepDone false and is run again on the
        /// next call. A finished step advances loginStep by one enum value, for example
        /// WaitForConnection to SendInitRequest. Any failure, or UserInfo vanishing, sets Error and
        /// fully disconnects with the LoginFailed reason.
        /// </summary>
        public bool RunLoginStep(out bool done) {
            bool result = false;
            if (this.UserInfo == null) {
                this.logger.i("No info anymore (LGGS_A)");
                this.loginStep = LoginStep.Error;
                this.Disconnect(true, true, new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.LoginFailed));
                done = true;
                return false;
            }

            bool stepDone = true;

            switch (this.loginStep) {
                case LoginStep.Reset:
                    result = this.LoginStepReset();
                    break;
                case LoginStep.CheckParameters:
                    result = this.LoginStepCheckParameters();
                    break;
                case LoginStep.CreateClients:
                    result = this.LoginStepCreateClients();
                    break;
                case LoginStep.StartConnecting:
                    result = this.LoginStepStartConnecting();
                    break;
                case LoginStep.WaitForConnection:
                    result = this.LoginStepWaitForConnection(out stepDone);
                    break;
                case LoginStep.SendInitRequest:
                    result = this.LoginStepSendInit();
                    break;
                case LoginStep.WaitForInitResponse:
                    result = this.LoginStepWaitForInit(out stepDone);
                    break;
                case LoginStep.SendLogin:
                    result = this.LoginStepSendLogin();
                    break;
                case LoginStep.WaitForLogin:
                    result = this.LoginStepWaitForLogin(out stepDone);
                    break;
                case LoginStep.Finish:
                    result = this.LoginStepFinish();
                    break;
                // Done, Unset and Error are final for this machine: calling again reports done
                // with failure, and StartLoginSequence must be called before a new attempt.
                case LoginStep.Done:
                    this.logger.E("State is 'Done'.");
                    done = true;
                    return false;
                case LoginStep.Unset:
                    this.logger.i("State is 'Unset'.");
                    done = true;
                    return false;
                case LoginStep.Error:
                    this.logger.i("State is 'Error'.");
                    done = true;
                    return false;
            }

            if (!result) {
                this.logger.E(string.Format("Login failed (state: {0}): {1}", this.loginStep, this.errorMessage));
                this.loginStep = LoginStep.Error;
                this.Disconnect(true, true, new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.LoginFailed));
                done = true;
                return false;
            }
            if (this.UserInfo == null) {
                this.logger.i("No info anymore (LGGS_B)");
                this.loginStep = LoginStep.Error;
                this.Disconnect(true, true, new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.LoginFailed));
                done = true;
                return false;
            }

            if (!stepDone) {
                done = false;
                return true;
            }

            // The increment relies on LoginStep values from Reset to Done being consecutive. When
            // LoginStepWaitForConnection resets loginStep to StartConnecting, it also reports
            // stepDone false, so no increment happens and StartConnecting runs on the next call.
            this.loginStep++;
            if (this.debugLevel > 0 && !this.loginStep.ToString().Contains("Dummy")) {
                this.logger.c(string.Format("LS: {0}", this.loginStep));
            }

            if (this.loginStep == LoginStep.Done) {
                done = true;
                return true;
            }

            done = false;
            return true;
        }

        /// <summary>
        /// Clears every per-attempt result. errorMessage starts as "Unknown Error" so that a
        /// failure which does not set its own text still shows a message.
        /// </summary>
        private bool LoginStepReset() {
            this.errorMessage = "Unknown Error";
            this.loginId = default(NetworkMessages.PlayerId);
            this.versionTooOld = false;
            this.joinRequest = new JoinRequest();
            this.clientAttempts = 0;
            this.connectAttempts = 0;
            this.initReceived = false;
            this.loginAccepted = null;
            this.serverDisconnected = false;
            return true;
        }

        /// <summary>
        /// Rejects user info that is not set up or that breaks the length limits. The net program
        /// name must be under 32 characters, the user name under 64 and the country code under 3,
        /// so a three-letter code fails. The port must be at least 1024.
        /// </summary>
        private bool LoginStepCheckParameters() {
            if (this.UserInfo == null || !this.UserInfo.Setup || this.UserInfo.Room?.IsSetup(true) != true || StringUtil.B(this.UserInfo.Room.ProgramName) >= MaxProgramNameLength || StringUtil.B(this.UserInfo.Room.RoomName) >= 64 || StringUtil.A(this.UserInfo.NetProgramName) || this.UserInfo.NetProgramName.Length >= MaxProgramNameLength || StringUtil.A(this.UserInfo.UserName) || this.UserInfo.UserName.Length >= 64 || StringUtil.A(this.UserInfo.UserCountryCode) || this.UserInfo.UserCountryCode.Length >= 3 || this.UserInfo.UserId == 0 || this.UserInfo.LocalPortNum < MinPortNumber) {
                this.logger.i("Invalid Parameters");
                this.errorMessage = "Internal Error (BP)";
                return false;
            }
            if (this.debugLevel > 0) {
                this.logger.c(string.Format("Server IP: [{0}].", this.UserInfo.ServerIPHolder));
            }

            // When a server-address holder exists and either its value fails the check or
            // Http.ServerOverride() returns a value, the address is reset to the result of
            // Http.ServerHost for the built-in host.
            if (this.UserInfo?.ServerIPHolder != null && (StringUtil.A(this.UserInfo.ServerIPHolder.Value) || Http.ServerOverride() != null)) {
                this.UserInfo.ServerIPHolder.Value = Http.ServerHost("203.0.113.10");
            }

            // Refuses to start while either client is running or a server peer is still held, so a
            // second login cannot reuse sockets or ports that are still in use.
            if ((this.lobbyClient?.IsRunning() ?? false) || (this.GetGameClient()?.IsRunning() ?? false) || PeerHelper.HasPeer(this.serverPeer)) {
                this.logger.i("MpSystem already setup");
                this.errorMessage = "Internal Error (AS)";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps a game port to the lobby port: 5000 becomes 6000. Ports below 1024 are returned
        /// unchanged after a log.
        /// </summary>
        private ushort ToLobbyPort(ushort port) {
            if (port < MinPortNumber) {
                this.logger.L(null);
                return port;
            }
            return (ushort)(port + PortOffset);
        }

        /// <summary>
        /// The reverse of ToLobbyPort. The threshold 2024 is 1024 plus the 1000 offset, the
        /// smallest value ToLobbyPort can produce from a valid port. For example, 6000 gives back
        /// 5000.
        /// </summary>
        private ushort FromLobbyPort(ushort port) {
            if (port < 2024) {
                this.logger.L(null);
                return port;
            }
            return (ushort)(port - PortOffset);
        }

        /// <summary>
        /// Creates two endpoints: a new lobby listener on LocalPortNum plus 1000, and the
        /// factory-supplied game client on LocalPortNum itself. The game client's callbacks are
        /// wired to this session, and both must be running at the end, or the step fails.
        /// </summary>
        private bool LoginStepCreateClients() {
            if (this.debugLevel > 0) {
                this.logger.c("Creating client.");
            }

            if (this.clientAttempts >= 2) {
                this.logger.i("Client is not ok.");
                this.errorMessage = "Could not create local client.\n\nTry disabling your firewall and/or changing the network port number.";
                return false;
            }

            // A lobby client left over from an earlier attempt is destroyed so its port is free
            // before the new one starts.
            if (this.lobbyClient != null) {
                this.logger.i("Lobby client already exists.");
                this.lobbyClient.Destroy();
                this.lobbyClient = null;
            }

            this.lobbyClient = new GameServerListener(this, this.sessionName + "_Lobby", MaxLobbyConnections, this.debugLevel, this.gameVerbosity, this.logSink);

            if (this.UserInfo == null) {
                this.logger.i("No _info (A).");
                return false;
            }
            this.lobbyClient.Start(this.ToLobbyPort(this.UserInfo.LocalPortNum), false);

            if (this.GetGameClient() == null) {
                this.logger.i("Game client is not setup.");
                return false;
            }
            // A game client from a previous run is stopped first, as Start would replace its
            // manager without stopping it.
            this.GetGameClient().Stop();
            if (!this.GetGameClient().IsCreated()) {
                ((PeerHelper.MultiplayerClientBase)this.GetGameClient()).Create();
            }

            this.GetGameClient().SetLabel(this.sessionName + "_Game");
            this.GetGameClient().SetLogLevel(this.debugLevel);

            if (this.UserInfo == null) {
                this.logger.i("No _info (B).");
                return false;
            }
            if (!this.GetGameClient().Start(this.UserInfo.LocalPortNum, true)) {
                this.errorMessage = string.Format("Could not create local server on port {0}.\n\nYou could try using a different port number.", this.UserInfo.LocalPortNum);
                return false;
            }

            // Registers, in order, the handlers for an incoming connection request, a connected
            // peer, an accepted peer, a disconnect (with its data) and an incoming packet.
            this.GetGameClient().SetHandlers(new Func<PeerHelper.PeerAddress, string, bool>(this.OnConnectionRequest), new Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, string>(this.OnPeerConnected), new Action<PeerHelper.PeerRef, PeerHelper.PeerAddress>(this.OnPeerAccepted), new Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, byte[]>(this.OnPeerDisconnected), new Action<PeerHelper.PeerRef, NetworkMessages.NetworkPacket>(this.OnServerMessage));
            if (this.lobbyClient?.IsRunning() != true || this.GetGameClient()?.IsRunning() != true) {
                this.logger.i(string.Format("Could not create host on attempt {0}.", this.clientAttempts));
                this.lobbyClient = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses port 2996 unless one is given; the callers here pass null. The IP comes from
        /// UserInfo.ServerIPHolder and may have been replaced earlier by the address refresh.
        /// </summary>
        private PeerHelper.PeerAddress GetServerAddress(ushort? port) {
            ushort serverPort = 2996;
            if (port.HasValue) {
                serverPort = port.Value;
            }

            if (this.debugLevel > 0) {
                this.logger.c(string.Format("Using normal server address [{0}:{1}]", this.UserInfo.ServerIPHolder, serverPort));
            }

            PeerHelper.PeerAddress serverAddress = new PeerHelper.PeerAddress();
            PeerHelper.A(serverAddress, this.UserInfo.ServerIPHolder?.Value);
            PeerHelper.A(serverAddress, serverPort, false);
            return serverAddress;
        }

        /// <summary>
        /// Clears any old server peer and starts a fresh 6-second connection window under
        /// serverPeerLock. OnConnectionResponse then fills serverPeer from the network callback. A
        /// failed or missing lobby client fails the login.
        /// </summary>
        private bool LoginStepStartConnecting() {
            PeerHelper.PeerAddress serverAddress = this.GetServerAddress(null);

            if (this.debugLevel > 0) {
                this.logger.c(string.Format("Starting the connecting to the online server at {0}...", serverAddress));
            }

            lock (serverPeerLock) {
                this.serverPeer = null;
                this.connectDeadline = DateTime.UtcNow.AddSeconds(ResponseTimeoutSeconds);
                if (this.lobbyClient?.A(serverAddress, "CONNECTION_KEY_PLACEHOLDER", "lobby_client") != true) {
                    this.logger.i("StartConnecting() failed..");
                    this.errorMessage = "Could not start the connection to the online server.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only honoured while waiting for the connection, so late or stray replies are logged and
        /// ignored. A refused reply leaves serverPeer null and the wait simply times out. The first
        /// accepted peer becomes the server peer; a different peer afterwards is only logged.
        /// </summary>
        internal void OnConnectionResponse(bool accepted, PeerHelper.PeerRef peer, PeerHelper.PeerAddress address) {
            if (this.loginStep != LoginStep.WaitForConnection) {
                this.logger.h(string.Format("Ignoring connection response ({0}) from {1} ({2}) in state {3}.", new object[]
                {
                    accepted,
                    peer,
                    MultiplayerSession2.A(address),
                    this.loginStep
                }));
                return;
            }

            if (this.debugLevel > 0) {
                this.logger.c(string.Format("Got connection response ({0}) from {1} ({2}).", accepted, peer, MultiplayerSession2.A(address)));
            }

            if (!accepted) {
                return;
            }

            lock (serverPeerLock) {
                if (this.serverPeer == null) {
                    this.serverPeer = peer;
                } else if (!peer.IsSamePeer(this.serverPeer)) {
                    this.logger.i(string.Format("_ggServerPeerIwas {0} and not {1}.", this.serverPeer, peer));
                } else {
                    this.logger.h("_ggServerPeerId was set already.");
                }
            }
        }

        /// <summary>
        /// Only a disconnect from the current server peer counts. It sets serverDisconnected, which
        /// LoginStepWaitForInit turns into a login failure. Any disconnect data is logged as
        /// present but ignored.
        /// </summary>
        internal void OnServerDisconnected(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, NetworkMessages.DisconnectInfo2 reason) {
            if (peer?.IsSamePeer(this.serverPeer) == true) {
                this.serverDisconnected = true;
                this.logger.i(string.Format("Got a disconnect from the server in state {0}.", this.loginStep));
                if (reason != null) {
                    this.logger.i("Disconnect data is present but not used.");
                }
                return;
            }
            this.logger.i(string.Format("Ignoring disconnect (from {0} at {1}) in state {2}.", peer, MultiplayerSession2.A(address), this.loginStep));
        }

        /// <summary>
        /// Succeeds as soon as the server peer is connected. Otherwise it polls the lobby client
        /// and waits until the window closes. Each closed window counts an attempt and restarts the
        /// connection. The third closed window fails, so a silent server takes about three 6-second
        /// windows.
        /// </summary>
        private bool LoginStepWaitForConnection(out bool done) {
            done = true;

            if (this.debugLevel > 0) {
                this.logger.A(ref this.logTimes[0], 1d, "Waiting for a response from the GGServer...");
            }

            lock (serverPeerLock) {
                if (this.serverPeer?.IsConnected() ?? false) {
                    if (this.debugLevel > 0) {
                        this.logger.c(string.Format("GG Server Peer Connected ({0}).", this.serverPeer));
                    }
                    return true;
                }
            }

            ((PeerHelper.MultiplayerClientBase)this.lobbyClient)?.PollEvents();
            if (DateTime.UtcNow < this.connectDeadline) {
                done = false;
                return true;
            }

            this.connectAttempts++;
            if (this.connectAttempts > 2) {
                this.logger.i("Timeout connecting to the online server.");
                this.errorMessage = "No response was received from the server.";
                done = true;
                return false;
            }
            bool restart = true;
            // The second closed window tries a different address. If the holder's value passes the
            // check against the built-in host, a fresh address is fetched from GetServerIpUrl with
            // a 30-second timeout. Otherwise the address is reset to the built-in host. Without a
            // holder, it does not restart.
            if (this.connectAttempts == 2) {
                if (this.UserInfo?.ServerIPHolder != null && StringUtil.A(this.UserInfo.ServerIPHolder.Value, Http.ServerHost("203.0.113.10"))) {
                    Http.HttpResult result = TaskRunner.A<Http.HttpResult>(() => Http.A(GetServerIpUrl, 30d));
                    if (result == null || !result.BfF || result.Bff == null) {
                        if (result != null && !result.BfF) {
                            this.logger.i("Error connecting to Get IP script: " + result.BfG);
                        } else if (result != null) {
                            this.logger.i("No data returned from Get IP script.");
                        } else {
                            this.logger.i("Could not connect to Get IP script.");
                        }
                        this.errorMessage = "Could not get server's address";
                        return false;
                    }

                    if (result.Bff.Length < 7 || result.Bff.Length > 16) {
                        this.errorMessage = "Unexpected error trying to get server's address.";
                        this.logger.i(string.Format("Unexpected error returned from get IP script: [{0}] [{1}]", result.Bff.Length, result));
                        return false;
                    }

                    string text = result.Bff.Trim('\n');

                    for (int i = 0; i < text.Length; i++) {
                        if (text[i] != '.' && (text[i] < '0' || text[i] > '9')) {
                            this.errorMessage = "Invalid server address received.";
                            this.logger.i("Invalid server address returned: [" + text + "]");
                            return false;
                        }
                    }

                    if (this.UserInfo == null) {
                        this.logger.i("No info anymore.");
                        return false;
                    }
                    if (!StringUtil.A(text, this.UserInfo.ServerIPHolder.Value)) {
                        this.UserInfo.ServerIPHolder.Value = text;
                        if (this.debugLevel > 0) {
                            this.logger.c(string.Format("Got new server ip: {0}", this.UserInfo.ServerIPHolder));
                        }
                    } else {
                        if (this.debugLevel > 0) {
                            this.logger.c(string.Format("Server ip is still: {0}", this.UserInfo.ServerIPHolder));
                        }

                        // With the same address, loginStep stays at WaitForConnection with an
                        // already expired window. The next call therefore counts the third attempt
                        // and fails instead of retrying the same host.
                        restart = false;
                    }
                } else if (this.UserInfo?.ServerIPHolder != null) {
                    this.UserInfo.ServerIPHolder.Value = Http.ServerHost("203.0.113.10");
                    if (this.debugLevel > 0) {
                        this.logger.c(string.Format("Using hardcoded server ip instead: {0}", this.UserInfo.ServerIPHolder));
                    }
                } else {
                    Log2.LogNoteR(null);
                    restart = false;
                }
            }

            if (restart) {
                this.loginStep = LoginStep.StartConnecting;
            }

            done = false;
            return true;
        }

        /// <summary>
        /// Sends our user id in network order as Id70 and starts a 6-second INIT window. The server
        /// must echo the same id in Id71 before the login message is sent.
        /// </summary>
        private bool LoginStepSendInit() {
            if (this.debugLevel > 0) {
                this.logger.c(string.Format("Sending INIT_REQUEST request message to GGServer (id: {0})", this.UserInfo.UserId));
            }

            NetworkMessages.TableIndex init = new NetworkMessages.TableIndex {
                TableIndex2 = NetworkMessages.ToNetworkOrder(this.UserInfo.UserId)
            };

            this.initReceived = false;
            this.initDeadline = DateTime.UtcNow.AddSeconds(ResponseTimeoutSeconds);
            lock (serverPeerLock) {
                if (((PeerHelper.MultiplayerClientBase)this.lobbyClient)?.SendToPeer(this.serverPeer, NetworkMessages.Serialize<NetworkMessages.TableIndex>(NetworkMessages.MessageId.Id70, init, NetworkMessages.CompressionMethod.Unreliable, (byte)0), true) != true) {
                    this.errorMessage = "Problem communicating with the TelriLia Server (IR).";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks a server disconnect first, so a dropped link fails at once instead of waiting out
        /// the 6-second window. It then succeeds only after HandleLoginMessage sets initReceived.
        /// </summary>
        private bool LoginStepWaitForInit(out bool done) {
            done = true;
            ((PeerHelper.MultiplayerClientBase)this.lobbyClient)?.PollEvents();
            if (this.serverDisconnected) {
                this.logger.i("Got disconnected waiting for INIT response from the online server.");
                this.errorMessage = "The connection to the server was disconnected.";
                return false;
            }
            if (!this.initReceived && DateTime.UtcNow >= this.initDeadline) {
                this.logger.i("Timeout getting INIT response from the online server.");
                this.errorMessage = "No initial response was received from the server.";
                return false;
            }

            if (!this.initReceived) {
                if (this.debugLevel > 0) {
                    this.logger.A(ref this.logTimes[0], 1d, "Waiting for an INIT response...");
                }
                done = false;
                return true;
            }

            if (this.debugLevel > 0) {
                this.logger.c("Init response received OK.");
            }
            return true;
        }

        /// <summary>
        /// Entry point for server packets during login. A packet from any peer other than the
        /// server peer is rejected. What is accepted depends on the step: Id71 while waiting for
        /// INIT, and Id73, Id74, Id82 or Id78 while waiting for LOGIN. true means the packet was
        /// consumed.
        /// </summary>
        internal bool HandleLoginMessage(PeerHelper.PeerRef peer, NetworkMessages.NetworkPacket packet) {
            if (peer?.IsSamePeer(this.serverPeer) != true) {
                this.logger.i(string.Format("Received INIT_RESPONSE from peer {0} not {1}.", peer, this.serverPeer));
                return false;
            }

            if (this.loginStep == LoginStep.WaitForInitResponse) {
                if (packet.Id != NetworkMessages.MessageId.Id71) {
                    return false;
                }
                NetworkMessages.TableIndex init = NetworkMessages.ReadPayload<NetworkMessages.TableIndex>(packet);
                if (init == null) {
                    this.logger.i("Received invalid INIT_RESPONSE.");
                    return false;
                }
                // A reply for another user id is refused, so initReceived stays false and the wait
                // times out.
                if (NetworkMessages.ToHostOrder(init.TableIndex2) != this.UserInfo.UserId) {
                    this.logger.i("Received unexpected INIT_RESPONSE to: " + NetworkMessages.ToHostOrder(init.TableIndex2));
                    return false;
                }
                if (this.debugLevel > 0) {
                    this.logger.c("Received INIT_RESPONSE from GgServer [id: " + NetworkMessages.ToHostOrder(init.TableIndex2) + "]");
                }
                this.initReceived = true;
                return true;
            }

            if (this.loginStep == LoginStep.WaitForLogin) {
                if (packet.Id == NetworkMessages.MessageId.Id73) {
                    NetworkMessages.PlayerProfile profile = NetworkMessages.ReadPayload<NetworkMessages.PlayerProfile>(packet);
                    if (profile == null) {
                        this.logger.i("Received invalid LOGIN_ACCEPTED.");
                        return false;
                    }

                    // Server info is cleared before this profile fills it. The fields map as
                    // Nickname to news, Alias to server version, DisplayName to server message and
                    // Email to server details.
                    this.ResetServerInfo();
                    this.news = profile.Nickname;

                    if (profile.State != NetworkMessages.ProfileState.Level0) {
                        this.profileState = profile.State;
                        this.serverVersion = profile.Alias;
                        this.serverMessage = profile.DisplayName;
                        this.serverDetails = profile.Email;
                    }

                    // The profile preferences become the bundle read by GetLoginAcceptedInfo and
                    // its siblings, converted to host order in place.
                    this.profileBundle = new NetworkMessages.ProfileBundle(profile.Preferences);
                    this.profileBundle.ToHostOrder();

                    if (NetworkMessages.ToHostOrder(profile.Owner.UserId) != this.UserInfo.UserId) {
                        this.logger.i(string.Format("Received unexpected LOGIN_ACCEPTED to {0}.", NetworkMessages.ToHostOrder(profile.Owner.UserId)));
                        return false;
                    }

                    if (this.debugLevel > 0) {
                        this.logger.c(string.Format("Got LOGIN_ACCEPTED from GgServer [we are {0}].", NetworkMessages.ToHostOrder(profile.Owner)));

                        if (this.HasNews()) {
                            this.logger.c("   News : [" + this.GetNews() + "]");
                        }

                        if (this.HasServerInfo()) {
                            this.logger.c(string.Format("   CM {0} : [{1}] [{2}] [{3}]", new object[]
                            {
                                this.profileState,
                                this.serverMessage,
                                this.serverVersion,
                                this.serverDetails
                            }));
                        }
                    }
                    this.loginId = NetworkMessages.ToHostOrder(profile.Owner);
                    // An invalid id still counts as handled (true) but records a refusal, so
                    // LoginStepWaitForLogin fails on its next poll with "Invalid result returned
                    // from the server".
                    if (!this.loginId.IsValid(false)) {
                        this.logger.i("Got a bad login id");
                        this.errorMessage = "Invalid result returned from the server";
                        this.loginAccepted = false;
                        return true;
                    }

                    this.loginAccepted = true;
                    return true;
                }
                if (packet.Id == NetworkMessages.MessageId.Id74) {
                    NetworkMessages.UserRoomEntry rejected = NetworkMessages.ReadPayload<NetworkMessages.UserRoomEntry>(packet);
                    if (rejected == null) {
                        this.logger.i("Received invalid LOGIN_REJECTED.");
                        return false;
                    }

                    if (NetworkMessages.ToHostOrder(rejected.UserId2) != this.UserInfo.UserId) {
                        this.logger.i(string.Format("Received unexpected LOGIN_REJECTED to {0}.", NetworkMessages.ToHostOrder(rejected.UserId2)));
                        return false;
                    }

                    if (this.debugLevel > 0) {
                        this.logger.c("Received LOGIN_REJECTED ");
                    }

                    // A rejection resets connectAttempts and records loginAccepted as false under
                    // the send lock. The role then picks the message: Primary is an unknown game,
                    // Secondary a version that is too old (RoomCode holds the required version),
                    // Quaternary already logged in, Tertiary the server's own text in RoomCode,
                    // and anything else a general refusal.
                    this.sendLock.TryLock();
                    this.connectAttempts = 0;
                    this.loginAccepted = false;
                    this.sendLock.Unlock();

                    if (rejected.Role == NetworkMessages.UserRole.Primary) {
                        this.errorMessage = "Unknown game specified.";
                        if (this.debugLevel > 0) {
                            this.logger.c("Unknown game specified.");
                        }
                        return true;
                    }
                    if (rejected.Role == NetworkMessages.UserRole.Secondary) {
                        this.errorMessage = "Your version of the game is too old.";
                        if (this.debugLevel > 0) {
                            this.logger.c("Version too old (" + rejected.RoomCode + ").");
                        }
                        this.versionTooOld = true;
                        this.requiredVersion = rejected.RoomCode;
                        return true;
                    }
                    if (rejected.Role == NetworkMessages.UserRole.Quaternary) {
                        this.errorMessage = "You are already logged in.";
                        if (this.debugLevel > 0) {
                            this.logger.c("Already logged in.");
                        }
                        return true;
                    }
                    if (rejected.Role == NetworkMessages.UserRole.Tertiary) {
                        this.errorMessage = rejected.RoomCode;
                        if (this.debugLevel > 0) {
                            this.logger.c("[" + rejected.RoomCode + "]");
                        }
                        return true;
                    }

                    this.errorMessage = "The server refused your login request.";
                    return true;
                }
                // Player details (Id82) or player-joined (Id78) messages that arrive before the
                // login completes are consumed and ignored; the lists are requested again after
                // login.
                if (packet.Id == NetworkMessages.MessageId.Id82) {
                    NetworkMessages.PlayerTransfer details = NetworkMessages.ReadPayload<NetworkMessages.PlayerTransfer>(packet);
                    if (details != null) {
                        this.logger.E(string.Format("Ignoring 'PlayerDetails' message ({0}).", NetworkMessages.ToHostOrder(details.To)));
                    }
                    return true;
                }
                if (packet.Id == NetworkMessages.MessageId.Id78) {
                    NetworkMessages.PlayerEntry joined = NetworkMessages.ReadPayload<NetworkMessages.PlayerEntry>(packet);
                    if (joined != null) {
                        this.logger.E(string.Format("Ignoring 'PlayerJoined' message ({0}).", NetworkMessages.ToHostOrder(joined.Player)));
                    }
                    return true;
                }
                this.logger.i(string.Format("Got unexpected message (LI): {0}.", packet.Id));
                return false;
            }
            this.logger.i(string.Format("Unexpected message {0} while in state {1}.", packet.Id, this.loginStep));
            return false;
        }

        /// <summary>
        /// Builds the LOGIN message. LoginVersion is scaled by 1000 (1.25 gives 1250 before
        /// MathUtil.a is applied). The room, program name, user name, country code (in Password),
        /// avatar texts, user id (in Capacity), extra info, verified flag, run counter and local
        /// port are carried in RoomDetails fields under the names shown.
        /// </summary>
        private bool LoginStepSendLogin() {
            ushort version = (ushort)MathUtil.a(this.UserInfo.LoginVersion * 1000f);
            NetworkMessages.RoomDetails loginMessage = new NetworkMessages.RoomDetails {
                Grade = (char)DeviceDetector.GetDeviceChar(false, false, false, true),
                Level = NetworkMessages.ToNetworkOrder(version),
                RoomInfo = new NetworkMessages.Room(this.UserInfo.Room),
                Title = this.UserInfo.NetProgramName,
                Host = this.UserInfo.UserName,
                IsPrivate = this.IsSupportedGameType(),
                Password = this.UserInfo.UserCountryCode,
                Region = ResourceNames.GetPrimaryNameOrFallback(this.UserInfo.UserAvatarText, this.UserInfo.UserAvatarTextV2),
                Tag = ResourceNames.GetSecondaryNameOrFallback(this.UserInfo.UserAvatarText, this.UserInfo.UserAvatarTextV2),
                Capacity = NetworkMessages.ToNetworkOrder(this.UserInfo.UserId),
                Token = ArrayHelper.CloneArray<byte>(this.UserInfo.UserExtraInfo, false),
                IsReady = this.UserInfo.AccountVerified,
                Motd = "",
                Revision = NetworkMessages.ToNetworkOrder(this.UserInfo.RunCounter_16)
            };

            if (this.UserInfo == null) {
                this.logger.i("No info anymore (7)");
                return false;
            }
            loginMessage.Port = NetworkMessages.ToNetworkOrder(this.UserInfo.LocalPortNum);
            // The STUN endpoint is only sent when RequestStunAddress has finished earlier with a
            // valid address. Otherwise Version is null and Timeout is 0.
            PeerHelper.PeerAddress stun = this.GetStunAddress();
            if (stun != null && stun.IsValid(null)) {
                loginMessage.Version = stun.Ip;
                loginMessage.Timeout = NetworkMessages.ToNetworkOrder(stun.Port);
            } else {
                loginMessage.Version = null;
                loginMessage.Timeout = 0;
            }

            if (this.debugLevel > 0) {
                this.logger.c("Sending LOGIN request message to GGServer: ");
                this.logger.c(string.Format("   Room: {0} ({1})", loginMessage.RoomInfo, loginMessage.Title));
                this.logger.c(string.Format("   User: {0}:{1}", loginMessage.Host, NetworkMessages.ToHostOrder(loginMessage.Capacity)));
                this.logger.c(string.Format("   Port: {0}", NetworkMessages.ToHostOrder(loginMessage.Port)));
                this.logger.c(string.Format("   Stun: {0}:{1}", loginMessage.Version, NetworkMessages.ToHostOrder(loginMessage.Timeout)));
            }

            this.sendLock.TryLock();
            // loginAccepted is cleared before the send and the deadline starts with it, so only a
            // reply to this send can end the wait.
            this.loginAccepted = null;
            this.loginDeadline = DateTime.UtcNow.AddSeconds(ResponseTimeoutSeconds);

            if (((PeerHelper.MultiplayerClientBase)this.lobbyClient)?.SendToPeer(this.serverPeer, NetworkMessages.Serialize<NetworkMessages.RoomDetails>(NetworkMessages.MessageId.Id72, loginMessage, NetworkMessages.CompressionMethod.Unreliable, (byte)0), true) != true) {
                this.sendLock.Unlock();
                this.logger.i("Could not send LOGIN message");
                this.errorMessage = "Problem communicating with the TelriLia Server (LI).";
                return false;
            }
            this.sendLock.Unlock();
            return true;
        }

        /// <summary>
        /// Polls the lobby client. Fails on a timeout or on a recorded refusal, waits while no
        /// answer has arrived, and succeeds once loginAccepted is true.
        /// </summary>
        private bool LoginStepWaitForLogin(out bool done) {
            done = true;
            ((PeerHelper.MultiplayerClientBase)this.lobbyClient)?.PollEvents();

            if (!this.loginAccepted.HasValue && DateTime.UtcNow >= this.loginDeadline) {
                this.logger.i("Timeout getting login response from the online server.");
                this.errorMessage = "No login response was received from the server.";
                return false;
            }
            if (!this.loginAccepted.HasValue) {
                if (this.debugLevel > 0) {
                    this.logger.A(ref this.logTimes[0], 1d, "Waiting for login response...");
                }

                done = false;
                return true;
            }
            if (this.loginAccepted == false) {
                this.logger.E("Login was not accepted.");
                return false;
            }

            if (this.debugLevel > 0) {
                this.logger.c("Login response received OK.");
            }
            return true;
        }

        /// <summary>
        /// Marks the session logged in and starts the keep-alive clock. From here, Tick logs out if
        /// the server stays silent for more than 35 seconds.
        /// </summary>
        private bool LoginStepFinish() {
            this.connectAttempts = 0;
            this.loginComplete = true;
            this.UpdateKeepAliveTime();
            return true;
        }

        /// <summary>
        /// These three getters return parts of the profile bundle stored at login, or null with a
        /// log before login. GetRefusalExpiry reads Volume from the Display part as a number of
        /// minutes.
        /// </summary>
        public NetworkMessages.RoomSettings GetLoginAcceptedInfo() {
            if (this.profileBundle?.Display == null) {
                this.logger.M(null);
                return null;
            }
            return this.profileBundle.Display;
        }

        public NetworkMessages.DeviceConfig GetLoginRejectedInfo() {
            if (this.profileBundle?.Network == null) {
                this.logger.M(null);
                return null;
            }
            return this.profileBundle.Network;
        }

        public NetworkMessages.ByteSettings GetPlayerDetailsInfo() {
            if (this.profileBundle?.Audio == null) {
                this.logger.M(null);
                return null;
            }
            return this.profileBundle.Audio;
        }

        /// <summary>
        /// The flag setters below mark one kind of change and set Changed as the summary flag. The
        /// lobby-related ones do nothing without UserInfo; ResetDataFlags, SetRefreshFlag,
        /// SetConnectionFlags, ShowMessage, ShowInfoMessage and SetFinishedFlag work without it.
        /// </summary>
        public void ResetDataFlags() {
            this.pendingUiUpdates.DataReset = true;
            this.pendingUiUpdates.Changed = true;
        }

        public void SetRefreshFlag() {
            this.pendingUiUpdates.RefreshRequested = true;
            this.pendingUiUpdates.Changed = true;
        }

        public void SetGameListChanged(bool delayed) {
            if (this.UserInfo == null) {
                return;
            }
            this.pendingUiUpdates.GamesChanged = true;
            this.pendingUiUpdates.GamesChangedDelayed = delayed;
            this.pendingUiUpdates.Changed = true;
        }

        public void SetPlayersDirtyFlag() {
            if (this.UserInfo == null) {
                return;
            }
            this.pendingUiUpdates.PlayersDirty = true;
            this.pendingUiUpdates.Changed = true;
        }

        /// <summary>
        /// Without UserInfo the status is dropped. This is why status text queued after Exit or
        /// Logout clears UserInfo never reaches the UI.
        /// </summary>
        public void SetStatus(string status, bool important = false) {
            if (this.UserInfo == null) {
                return;
            }
            this.pendingUiUpdates.StatusText = status;
            this.pendingUiUpdates.StatusChanged = true;
            this.pendingUiUpdates.StatusIsImportant = important;
            this.pendingUiUpdates.Changed = true;
            if (this.debugLevel > 0) {
                this.logger.H("Status: " + status);
            }
        }

        public void SetUserDirtyFlag() {
            if (this.UserInfo == null) {
                return;
            }
            this.pendingUiUpdates.UserDirty = true;
            this.pendingUiUpdates.Changed = true;
        }

        public void SetLobbyDirtyFlag() {
            if (this.UserInfo == null) {
                return;
            }
            this.pendingUiUpdates.LobbyDirty = true;
            this.pendingUiUpdates.Changed = true;
        }

        public void SetGameDirtyFlag() {
            if (this.UserInfo == null) {
                return;
            }
            this.pendingUiUpdates.GameDirty = true;
            this.pendingUiUpdates.Changed = true;
        }

        public void SetGameChangedFlag() {
            if (this.UserInfo == null) {
                return;
            }
            this.pendingUiUpdates.GameChanged = true;
            this.pendingUiUpdates.Changed = true;
        }

        /// <summary>
        /// Keeps at most ten entries, removing the oldest first. Names of 20 or more characters are
        /// cut to 17 characters plus "...", keeping them at 20; a null name becomes an empty
        /// string.
        /// </summary>
        public void AddChatEntry(string name, string text, DeviceDetector.DeviceChar device, bool isLocal) {
            if (this.UserInfo == null) {
                return;
            }
            if (this.pendingUiUpdates.ChatEntries.Count >= MaxChatEntries) {
                this.pendingUiUpdates.ChatEntries.RemoveAt(0);
            }
            ChatEntry entry = new ChatEntry {
                Text = text,
                Device = device,
                IsLocal = isLocal
            };
            if (name != null && name.Length >= 20) {
                entry.Name = name.Substring(0, 17) + "...";
            } else if (name != null) {
                entry.Name = name;
            } else {
                entry.Name = "";
            }
            this.pendingUiUpdates.ChatEntries.Add(entry);
            this.pendingUiUpdates.Changed = true;
        }

        public void SetConnectionFlags(bool state, bool showDialog) {
            this.pendingUiUpdates.ConnectionChanged = true;
            this.pendingUiUpdates.ConnectionState = state;
            this.pendingUiUpdates.ConnectionShowDialog = showDialog;
            this.pendingUiUpdates.Changed = true;
        }

        /// <summary>
        /// With a null title, the text moves into the first slot and the second slot is cleared, so
        /// the UI always finds the main line in slot 0.
        /// </summary>
        public void ShowMessage(string title, string text = null) {
            if (title != null) {
                this.pendingUiUpdates.Message[0] = title;
                this.pendingUiUpdates.Message[1] = text;
            } else {
                this.pendingUiUpdates.Message[0] = text;
                this.pendingUiUpdates.Message[1] = null;
            }
            this.pendingUiUpdates.MessageChanged = true;
            this.pendingUiUpdates.Changed = true;
        }

        public void ShowInfoMessage(string title, string text, bool locked) {
            if (title != null) {
                this.pendingUiUpdates.InfoMessage[0] = title;
                this.pendingUiUpdates.InfoMessage[1] = text;
            } else {
                this.pendingUiUpdates.InfoMessage[0] = text;
                this.pendingUiUpdates.InfoMessage[1] = null;
            }
            this.pendingUiUpdates.InfoIsLocked = locked;
            this.pendingUiUpdates.InfoChanged = true;
            this.pendingUiUpdates.Changed = true;
        }

        public void SetFinishedFlag() {
            this.pendingUiUpdates.Finished = true;
            this.pendingUiUpdates.Changed = true;
        }

        /// <summary>
        /// Both reset methods start a new LobbyState and drop any running NAT introduction
        /// sequence.
        /// </summary>
        public void ResetLobby() {
            this.ResetLobbyState();
        }

        public void ResetLobbyState() {
            this.lobby = new LobbyState();
            this.natPunchRequest = null;
            if (this.sessionVerbosity > 0) {
                this.logger.C("Vars reset.");
            }
        }

        /// <summary>
        /// Sends an Id90 request for the lobby's games; the list itself arrives later as Id91. The
        /// NeedGamesList flag is cleared only for a missing setup or login. A wrong phase leaves it
        /// set so UpdateLobby can retry.
        /// </summary>
        public bool RequestGamesList() {
            if (this.UserInfo == null) {
                this.logger.i("Not setup ok");
                this.lobby.NeedGamesList = false;
                return false;
            }
            if (!this.IsLoggedIn() || !this.sessionId.IsValid(false)) {
                this.logger.i("Not logged in");
                this.lobby.NeedGamesList = false;
                return false;
            }
            if (this.lobbyPhase != LobbyPhase.Ready) {
                this.logger.i("State is " + this.lobbyPhase);
                return false;
            }
            NetworkMessages.PlayerKick request = new NetworkMessages.PlayerKick {
                Player = NetworkMessages.ToNetworkOrder(this.sessionId)
            };

            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Sending LOBBY_GET_GAMES_LIST message to GGS ({0}).", this.sessionId));
            }
            if (!this.SendToServer(NetworkMessages.MessageId.Id90, request)) {
                this.logger.i("Could not send message to GGS.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only sends the create request (Id92). The game is created locally when the Id93 reply
        /// reaches HandleCreateGameResponse, and PendingGameName carries the name across. A null
        /// name becomes "Standard".
        /// </summary>
        public bool CreateLobbyGame(string gameName) {
            if (this.UserInfo == null) {
                this.logger.i("Not setup ok");
                return false;
            }
            if (!this.IsLoggedIn() || !this.sessionId.IsValid(false)) {
                this.logger.i("Not logged in");
                return false;
            }
            if (this.lobbyPhase != LobbyPhase.Ready) {
                this.logger.i("State is " + this.lobbyPhase);
                return false;
            }
            if (this.lobby.IsJoiningGame) {
                this.logger.i("Already joining a game");
                return false;
            }
            if (this.lobby.HasCreatedGame) {
                this.logger.i("Already created a game");
                return false;
            }
            if (this.lobby.StartingStage != 0) {
                this.logger.i("Already starting a game");
                return false;
            }

            if (this.UserInfo.UserId != this.sessionId.UserId) {
                this.logger.i(string.Format("Warning: UserID Problem ({0} != {1}).", this.UserInfo.UserId, this.sessionId.UserId));
            }
            // The player id combines the session's table id with UserInfo.UserId, even when the
            // UserId check above only logged a mismatch.
            NetworkMessages.PlayerNote request = new NetworkMessages.PlayerNote {
                Player = NetworkMessages.ToNetworkOrder(new NetworkMessages.PlayerId(this.sessionId.TableId, this.UserInfo.UserId))
            };
            if (gameName != null) {
                request.Note = gameName;
            } else {
                request.Note = "Standard";
            }
            this.lobby.PendingGameName = request.Note;
            if (this.sessionVerbosity > 0) {
                this.logger.C("Sending LOBBY_CREATE_GAME message to GGS (game: " + request.Note + ")");
            }
            if (!this.SendToServer(NetworkMessages.MessageId.Id92, request)) {
                this.logger.i("Could not send message to GGS.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the server's reply: Version 1 is success, 4 an error, anything else a refusal.
        /// Outside the Ready phase the reply is ignored and reported as handled. On success, any
        /// previous game is left first, then we become host in slot 0 with State1 and the game
        /// list, game view and our status are updated.
        /// </summary>
        public bool HandleCreateGameResponse(NetworkMessages.ProtocolVersion response) {
            if (response == null) {
                this.logger.i("No message");
                return false;
            }
            if (this.lobbyPhase != LobbyPhase.Ready) {
                this.logger.i("State is " + this.lobbyPhase);
                return true;
            }
            if (response.Version == 4) {
                this.SetStatus("Error creating game", false);
                this.logger.i("Error returned trying to create the game.");
                return false;
            }
            if (response.Version != 1) {
                this.SetStatus("Could not create a new game", false);
                this.logger.i("Got return value " + response.Version + " trying to create the game.");
                return false;
            }
            if (this.UserInfo == null || !this.IsLoggedIn() || !this.sessionId.IsValid(false)) {
                this.logger.i("Not logged in");
                return false;
            }
            if (this.lobby.IsJoiningGame) {
                this.logger.i("Already joining a game");
                return false;
            }
            if (this.lobby.HasCreatedGame) {
                this.logger.i("Already created a game");
                return false;
            }
            if (this.lobby.StartingStage != 0) {
                this.logger.i("Already starting a game");
                return false;
            }
            this.LeaveLobbyGame(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.NewGame));
            this.lobby.HasCreatedGame = true;
            this.lobby.GameStartTime = DateTime.UtcNow;
            LobbyGame game = this.lobby.CurrentGame;
            game.Name = this.lobby.PendingGameName;
            game.IsHost = true;
            game.Players.Clear();
            game.Players.Add(new GamePlayer {
                Id = this.loginId,
                State = NetworkMessages.SlotState.State1
            });
            this.SetGameListChanged(false);
            this.SetGameChangedFlag();
            this.SendPlayerDetailsUpdate();

            if (this.sessionVerbosity > 0) {
                this.logger.C("Created game ok.");
            }

            this.AlwaysAvailable();
            return true;
        }

        /// <summary>
        /// Ends our part in the current game in one of three ways. A host tells the server with
        /// Id96 and clears the lobby. A joiner drops its peers and leaves. Otherwise only the peers
        /// are dropped and the game left. Any join client is destroyed first. The extra codes 10 to
        /// 15 mark which path built each disconnect reason.
        /// </summary>
        public bool EndGame() {
            if (this.UserInfo == null || !this.IsLoggedIn() || !this.sessionId.IsValid(false)) {
                this.logger.i("Not logged in");
                return false;
            }
            if (this.lobbyPhase != LobbyPhase.Ready) {
                this.logger.i("State is " + this.lobbyPhase);
                return false;
            }
            if (!this.lobby.HasCreatedGame && !this.lobby.IsJoiningGame) {
                this.logger.h("We had not created or joined a game.");
            }
            if (this.UserInfo.UserId != this.loginId.UserId) {
                this.logger.i("User id problem.");
                return false;
            }

            if (this.sessionVerbosity > 0) {
                this.logger.C("Ending game.");
            }

            NetworkMessages.DisconnectInfo2 reason = this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code9, (sbyte)10);
            if (this.lobby.JoinClient != null) {
                this.DestroyJoinClient(reason);
            }

            if (this.lobby.HasCreatedGame) {
                NetworkMessages.PlayerChat request = new NetworkMessages.PlayerChat {
                    Player = NetworkMessages.ToNetworkOrder(this.loginId),
                    Text = this.lobby.CurrentGame.Name
                };

                if (this.sessionVerbosity > 0) {
                    this.logger.C("Sending LOBBY_END_GAME message to GGS (game: " + request.Text + ")");
                }

                this.SendToServer(NetworkMessages.MessageId.Id96, request);
                this.ClearLobby(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code9, (sbyte)EndGameExtraCode));
            } else if (this.lobby.IsJoiningGame) {
                this.DisconnectPeers(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code9, (sbyte)12));
                this.LeaveLobbyGame(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code9, (sbyte)13));
                this.lobby.IsJoiningGame = false;
            } else {
                this.DisconnectPeers(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code9, (sbyte)14));
                this.LeaveLobbyGame(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code9, (sbyte)15));
            }

            this.SetGameListChanged(false);
            this.SetGameChangedFlag();
            this.SetLobbyDirtyFlag();
            this.SendPlayerDetailsUpdate();
            return true;
        }

        /// <summary>
        /// Checks the published games list against our own state. In a game, a listed copy with a
        /// different player count asks for a new list once the MismatchTime check with 3 allows it,
        /// and a game still missing after 10 seconds is ended. Outside any game, a listed game with
        /// us in it asks for a new list once the 5-second check allows it.
        /// </summary>
        private void CheckOurGameInList() {
            LobbyGame ourGame = this.lobby.Games?.Where(g => g.Players.Any(this.IsOwnGamePlayer)).FirstOrDefault();
            if (this.lobby.HasCreatedGame || this.lobby.IsJoiningGame) {
                if (ourGame != null) {
                    if (this.lobby.JoinClient == null) {
                        int? currentCount = this.lobby.CurrentGame?.CountPlayers();
                        if (ourGame.CountPlayers() != currentCount) {
                            if (!DisplayProfile.A(this.now, ref this.lobby.MismatchTime, 3d)) {
                                return;
                            }
                            this.logger.h("Players in game mismatch.");
                            this.RequestGamesList();
                            return;
                        }
                    }
                    if (this.lobby.MismatchTime.HasValue) {
                        this.lobby.MismatchTime = null;
                    }
                } else if (DisplayProfile.A(this.lobby.GameStartTime.AddSeconds(GameLookupTimeoutSeconds))) {
                    this.logger.i("Cannot find our game.");
                    this.EndGame();
                }
            } else if (ourGame != null) {
                if (DisplayProfile.A(this.now, ref this.lobby.MismatchTime, 5d)) {
                    this.logger.i("Should not be in any game.");
                    this.RequestGamesList();
                }
            } else if (this.lobby.MismatchTime.HasValue) {
                this.lobby.MismatchTime = null;
            }
        }

        /// <summary>
        /// Sorts lobby-server packets: game-created packets, then logout, keep-alive, info and
        /// player messages, then games-list notices and lists, create replies and game messages.
        /// Messages that are not handled are logged. While a start is running they are quietly
        /// ignored.
        /// </summary>
        public SessionEvent HandleLobbyMessage(PeerHelper.PeerRef peer, NetworkMessages.NetworkPacket packet) {
            if (packet.Id == NetworkMessages.MessageId.Id120) {
                this.HandleLobbyGameCreated(peer, packet);
                return SessionEvent.None;
            }
            switch (packet.Id) {
                case NetworkMessages.MessageId.Id75:
                    return this.HandleLogoutMessage(true, packet);
                case NetworkMessages.MessageId.Id83:
                    this.HandleKeepAlive(packet);
                    return SessionEvent.None;
                case NetworkMessages.MessageId.Id84:
                    return this.HandleInfoMessage(packet);
                case NetworkMessages.MessageId.Id77:
                case NetworkMessages.MessageId.Id78:
                case NetworkMessages.MessageId.Id79:
                case NetworkMessages.MessageId.Id80:
                case NetworkMessages.MessageId.Id82:
                    this.HandleLobbyPlayersMessage(packet);
                    return SessionEvent.None;
            }
            // Id95 carries no payload; it only marks the list stale. UpdateLobby requests the
            // actual list about 0.1 seconds later.
            if (packet.Id == NetworkMessages.MessageId.Id95) {
                if (!NetworkMessages.HasPayload(packet)) {
                    if (this.sessionVerbosity > 0) {
                        this.logger.C("Need to update games list.");
                    }
                    this.lobby.NeedGamesList = true;
                    this.lobby.GamesListTime = DateTime.UtcNow.AddSeconds(0.1);
                } else {
                    this.logger.i("LobbyGamesUpdated should not have any data.");
                }
                return SessionEvent.None;
            }
            // Rebuilds the games list under gamesLock. An entry is skipped when its count is below
            // 1 or at least 16, or when it has fewer slots than its count. A slot naming an
            // unknown player also drops the entry, clears all player data and re-requests the
            // players. Only the first count slots are copied; for example, a count of 3 with 2
            // slots is rejected.
            if (packet.Id == NetworkMessages.MessageId.Id91) {
                NetworkMessages.ServerGroup gamesList = NetworkMessages.ReadPayload<NetworkMessages.ServerGroup>(packet);
                if (gamesList == null) {
                    this.logger.i("Received invalid LOBBY_GAMES_LIST message.");
                    return SessionEvent.None;
                }
                lock (this.gamesLock) {
                    if (ListUtil.a<LobbyGame>(this.lobby.Games)) {
                        this.lobby.Games.Clear();
                    }
                    if (gamesList.Servers != null) {
                        foreach (NetworkMessages.ServerInfo gameInfo in gamesList.Servers) {
                            bool ok = true;
                            if (NetworkMessages.ToHostOrder(gameInfo.Count) < 1 || NetworkMessages.ToHostOrder(gameInfo.Count) >= 16) {
                                this.logger.i(string.Format("Invalid num players in games list entry [{0}]", NetworkMessages.ToHostOrder(gameInfo.Count)));
                                ok = false;
                            } else if (gameInfo.Slots == null || gameInfo.Slots.Count() < NetworkMessages.ToHostOrder(gameInfo.Count)) {
                                this.logger.i(string.Format("Missing player slots in games list entry [{0}]", NetworkMessages.ToHostOrder(gameInfo.Count)));
                                ok = false;
                            }
                            if (!ok) {
                                continue;
                            }
                            if (this.lobby.Games == null) {
                                this.logger.i("_lobby.Games did not exist.");
                                this.lobby.Games = new List<LobbyGame>();
                            }
                            int numPlayers = NetworkMessages.ToHostOrder(gameInfo.Count);
                            LobbyGame game = new LobbyGame {
                                Name = gameInfo.Name,
                                Kind = gameInfo.Kind
                            };
                            if (this.sessionVerbosity > 0) {
                                this.logger.C(string.Format("Lobby game {0} [{1}, {2}, {3}]:", new object[]
                                {
                                    this.lobby.Games.Count,
                                    game.Name,
                                    game.Kind,
                                    numPlayers
                                }));
                            }
                            foreach (NetworkMessages.PlayerSlot slot in gameInfo.Slots) {
                                NetworkMessages.PlayerId id = NetworkMessages.ToHostOrder(slot.Player);
                                if (this.FindPlayer(id, (sbyte)1, false) == null) {
                                    this.logger.E(string.Format("Game {0} has unknown player {1}", this.lobby.Games.Count, id));
                                    this.ClearPlayerData();
                                    this.SendPlayersListRequest();
                                    ok = false;
                                    break;
                                }
                            }
                            if (ok) {
                                for (int i = 0; i < numPlayers; i++) {
                                    NetworkMessages.PlayerSlot slot = gameInfo.Slots[i];
                                    GamePlayer player = new GamePlayer {
                                        Id = NetworkMessages.ToHostOrder(slot.Player),
                                        State = slot.Slot
                                    };
                                    if (this.debugLevel >= 1) {
                                        this.logger.C(string.Format("   Player {0}: {1} {2}", i, player.Id, player.State));
                                    }
                                    game.Players.Add(player);
                                }
                            }
                            if (ok) {
                                this.lobby.Games.Add(game);
                            }
                        }
                        if (this.sessionVerbosity > 0) {
                            this.logger.C(string.Format("Got {0} (of {1}) games in games list.", this.lobby.Games.Count, NetworkMessages.ToHostOrder(gamesList.Count)));
                        }
                    } else {
                        ushort expected = NetworkMessages.ToHostOrder(gamesList.Count);
                        if (expected > 0) {
                            this.logger.i(string.Format("Was supposed to get {0} game(s).", expected));
                        }
                    }
                }
                this.gamesReceived = true;
                // The FetchingPlayers phase ends only once both lists have arrived. Either reply
                // can be the second.
                if (this.lobbyPhase == LobbyPhase.FetchingPlayers && this.playersReceived) {
                    if (this.debugLevel > 0) {
                        this.logger.C("Got initial game data.");
                    }
                    this.lobbyPhase = LobbyPhase.Ready;
                }
                this.SetLobbyDirtyFlag();
                this.ValidateCurrentGame();
                return SessionEvent.None;
            }
            if (packet.Id == NetworkMessages.MessageId.Id93) {
                this.HandleCreateGameResponse(NetworkMessages.ReadPayload<NetworkMessages.ProtocolVersion>(packet));
                return SessionEvent.None;
            }

            SessionEvent result;
            if (this.TryHandleGameMessage(peer, packet, out result)) {
                return result;
            }
            if (this.lobby.StartingStage != 0) {
                this.logger.E(string.Format("Ignoring external message {0}.", packet.Id));
                return SessionEvent.None;
            }

            this.logger.i("Did not process event (" + packet.Id + ", " + this.lobbyPhase + ")");
            return SessionEvent.None;
        }

        /// <summary>
        /// True when a listed game has our game's name and a host that is still a known player. The
        /// loop ends early by setting the index past the end. With no such game, we leave it with
        /// code 90 and publish our status again.
        /// </summary>
        public bool ValidateCurrentGame() {
            if (!this.lobby.HasCreatedGame && !this.lobby.IsJoiningGame) {
                return false;
            }
            bool found = false;
            for (int i = 0; i < this.lobby.Games.Count; i++) {
                LobbyGame game = this.lobby.Games[i];
                if (StringUtil.A(game.Name, this.lobby.CurrentGame.Name) && game.Players.Count >= 1) {
                    GamePlayer host = game.Players[0];
                    if (this.FindPlayer(host.Id, (sbyte)1, false) != null) {
                        found = true;
                        i = this.lobby.Games.Count;
                    } else {
                        this.logger.i(string.Format("Current game host [{0}] is not in player list.", host.Id));
                    }
                }
            }
            if (!found) {
                this.logger.E("Current game is not ok anymore");
                this.LeaveLobbyGame(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.ContactUnknown, (sbyte)90));
                this.SendPlayerDetailsUpdate();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Host only: publishes the game's name, kind and every slot's player and state to the
        /// server as Id94. It does nothing with no players or no UserInfo.
        /// </summary>
        public void SendLobbyGameUpdate() {
            LobbyGame game = this.lobby.CurrentGame;
            if (!this.lobby.HasCreatedGame) {
                this.logger.i("We have not created a game.");
                return;
            }
            if (game.Players.Count < 1) {
                this.logger.i("No players.");
                return;
            }
            if (this.UserInfo == null) {
                this.logger.i("No info.");
                return;
            }

            NetworkMessages.ServerInfo update = new NetworkMessages.ServerInfo {
                Name = game.Name,
                Kind = game.Kind,
                Count = NetworkMessages.ToNetworkOrder((ushort)game.Players.Count)
            };
            update.Slots = new NetworkMessages.PlayerSlot[game.Players.Count];

            for (int i = 0; i < game.Players.Count; i++) {
                GamePlayer player = game.Players[i];
                update.Slots[i] = new NetworkMessages.PlayerSlot {
                    Player = NetworkMessages.ToNetworkOrder(player.Id),
                    Slot = player.State
                };
            }

            this.SendToServer(NetworkMessages.MessageId.Id94, update);
        }

        /// <summary>
        /// Sends a bare message carrying only our loginId to a peer, with the kind byte used as the
        /// message id. This one goes through the lobby client; the variant below uses the game
        /// client.
        /// </summary>
        public bool SendExternalMessage(PeerHelper.PeerRef peer, ExternalMessageKind kind) {
            if (!PeerHelper.HasPeer(peer)) {
                this.logger.i("No peer.");
                return false;
            }

            ExternalMessage message = new ExternalMessage {
                PlayerId = NetworkMessages.ToNetworkOrder(this.loginId)
            };

            if (((PeerHelper.MultiplayerClientBase)this.lobbyClient)?.SendToPeer(peer, NetworkMessages.Serialize<ExternalMessage>(message, (byte)kind, NetworkMessages.CompressionMethod.Unreliable), true) != true) {
                this.logger.i("Could not send message " + GetExternalMessageName((byte)kind));
                return false;
            }

            if (this.sessionVerbosity >= 2) {
                this.logger.C("Sent external message " + GetExternalMessageName((byte)kind) + ".");
            }

            return true;
        }

        public bool SendExternalMessageFromGameClient(PeerHelper.PeerRef peer, ExternalMessageKind kind) {
            if (!PeerHelper.HasPeer(peer)) {
                this.logger.i("No peer.");
                return false;
            }

            ExternalMessage message = new ExternalMessage {
                PlayerId = NetworkMessages.ToNetworkOrder(this.loginId)
            };

            if (((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.SendToPeer(peer, NetworkMessages.Serialize<ExternalMessage>(message, (byte)kind, NetworkMessages.CompressionMethod.Unreliable), true) != true) {
                this.logger.i("Could not send message from game client: " + GetExternalMessageName((byte)kind));
                return false;
            }

            if (this.sessionVerbosity >= 2) {
                this.logger.C("Sent external message from game client: " + GetExternalMessageName((byte)kind));
            }

            return true;
        }

        /// <summary>
        /// Players whose connection check is negative are dropped, the players list is refreshed
        /// and the lobby's game updated. A game left with no players is ended.
        /// </summary>
        public bool ValidateHostedGame() {
            if (this.lobby.CurrentGame == null) {
                this.logger.N(null);
                return false;
            }
            if (!this.lobby.CurrentGame.IsHost) {
                this.logger.i("Not hosting");
                return false;
            }

            bool removed = false;
            // Stepping the index back after RemoveAt keeps the next player from being skipped.
            for (int i = 0; i < this.lobby.CurrentGame.Players.Count; i++) {
                if (this.CheckGamePlayerConnection(i) < 0) {
                    this.lobby.CurrentGame.Players.RemoveAt(i);
                    removed = true;
                    i--;
                }
            }

            if (removed) {
                this.SendPlayersListRequest();
                this.SendLobbyGameUpdate();
                this.SetGameChangedFlag();
            }

            if (!ListUtil.a<GamePlayer>(this.lobby.CurrentGame?.Players)) {
                this.logger.i("No game players anymore.");
                this.EndGame();
                return false;
            }

            bool allOk = true;
            // The host in slot 0 is skipped. Only players in State8 get the game details, and a
            // failed send only makes the result false.
            for (int i = 1; i < this.lobby.CurrentGame.Players.Count; i++) {
                if (this.lobby.CurrentGame.Players[i].State == NetworkMessages.SlotState.State8 && !this.SendGameDetails(i)) {
                    allOk = false;
                }

                if (!ListUtil.a<GamePlayer>(this.lobby.CurrentGame?.Players)) {
                    this.logger.i("No game players anymore.");
                    this.EndGame();
                    return false;
                }
            }
            return allOk;
        }

        /// <summary>
        /// Host only: slot 0 must be ours in State1, and the target must still have a peer. The
        /// message carries the name, kind, count and every slot's id, state and reason. It is
        /// checked by IsGameDetailsValid before a reliable send through the lobby client.
        /// </summary>
        public bool SendGameDetails(int playerNumber) {
            if (this.UserInfo == null || !this.IsLoggedIn()) {
                this.logger.i("Not logged in");
                return false;
            }
            if (!this.lobby.HasCreatedGame || this.lobby.CurrentGame.Players.Count < 1 || this.lobby.CurrentGame.Players[0].State != NetworkMessages.SlotState.State1) {
                this.logger.i("Not hosting game");
                return false;
            }
            if (playerNumber < 0 || playerNumber >= this.lobby.CurrentGame.Players.Count) {
                this.logger.L(null);
                return false;
            }

            GamePlayer target = this.lobby.CurrentGame.Players[playerNumber];
            if (!PeerHelper.HasPeer(target.Peer)) {
                this.logger.E("Game player " + playerNumber + " not connected anymore");
                return false;
            }
            // Players is a fixed 16-slot array; only the first Count entries are filled, and the
            // receiver reads only that many.
            GameDetailsMessage details = new GameDetailsMessage(this.lobby.CurrentGame.Name) {
                Kind = (sbyte)this.lobby.CurrentGame.Kind,
                Count = NetworkMessages.ToNetworkOrder((ushort)this.lobby.CurrentGame.Players.Count)
            };

            for (int i = 0; i < this.lobby.CurrentGame.Players.Count; i++) {
                GamePlayer player = this.lobby.CurrentGame.Players[i];
                details.Players[i] = new GamePlayerData {
                    Id = NetworkMessages.ToNetworkOrder(player.Id),
                    State = (sbyte)player.State,
                    Reason = (sbyte)player.Reason
                };
                if (this.sessionVerbosity > 0) {
                    this.logger.C(string.Format("Send GAME_DETAILS: Player {0} [ {1}, {2}, {3}]", new object[]
                    {
                        i,
                        player.Id,
                        player.State,
                        player.Reason
                    }));
                }
            }
            if (!this.IsGameDetailsValid(details, true)) {
                this.logger.i("Game compact message to be sent is not ok.");
                return false;
            }
            byte[] data = NetworkMessages.Serialize<GameDetailsMessage>(details, (byte)ExternalMessageKind.GameDetails, NetworkMessages.CompressionMethod.ReliableOrdered);
            if (((PeerHelper.MultiplayerClientBase)this.lobbyClient)?.SendToPeer(target.Peer, data, true) != true) {
                return false;
            }
            if (this.sessionVerbosity > 0) {
                this.logger.C("Sent game details to client");
            }
            return true;
        }

        /// <summary>
        /// Joiner side: replaces our copy of the game with the host's version. The host's peer is
        /// saved before the list is replaced and put back into slot 0 afterwards, because the
        /// received slots carry no peers. Invalid details make us leave the game with code 91.
        /// </summary>
        private void HandleGameDetails(NetworkMessages.NetworkPacket packet) {
            if (this.UserInfo == null || !this.IsLoggedIn()) {
                this.logger.i("Not logged in");
                return;
            }
            if (!this.lobby.IsJoiningGame || this.lobby.CurrentGame.Players.Count < 1 || this.lobby.CurrentGame.Players[0].State != NetworkMessages.SlotState.State1) {
                this.logger.i("Problem in lobby game.");
                return;
            }
            GameDetailsMessage details = NetworkMessages.ReadPayload<GameDetailsMessage>(packet);
            if (details == null) {
                return;
            }

            int count = NetworkMessages.ToHostOrder(details.Count);
            if (!this.IsGameDetailsValid(details, false) || details.Players == null || count < 1 || count > details.Players.Length) {
                this.logger.i("Game compact message received is not ok.");
                this.LeaveLobbyGame(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.ContactUnknown, (sbyte)91));
                this.SendPlayerDetailsUpdate();
                return;
            }
            PeerHelper.PeerRef hostPeer = new PeerHelper.PeerRef(this.lobby.CurrentGame.Players[0].Peer, true);
            this.lobby.CurrentGame.Name = details.Name;
            this.lobby.CurrentGame.Players = new List<GamePlayer>();
            this.lobby.CurrentGame.Kind = (NetworkMessages.ServerKind)details.Kind;
            for (int i = 0; i < count; i++) {
                GamePlayerData data = details.Players[i];
                this.lobby.CurrentGame.Players.Add(new GamePlayer {
                    Id = NetworkMessages.ToHostOrder(data.Id),
                    State = (NetworkMessages.SlotState)data.State,
                    Reason = (NetworkMessages.JoinFailure)data.Reason
                });
            }
            if (this.lobby.CurrentGame.Players[0].Peer != null) {
                this.logger.i(string.Format("Hosts peer id was set ({0}).", this.lobby.CurrentGame.Players[0].Peer));
            }
            this.lobby.CurrentGame.Players[0].Peer = new PeerHelper.PeerRef(hostPeer, true);
            this.SetGameChangedFlag();
            if (this.sessionVerbosity > 0) {
                this.logger.C("Received GAME_DETAILS from host.");
            }
        }

        /// <summary>
        /// Runs at most one lobby task per call, and returns true when something was done. First
        /// the speech bubbles update. A running start then takes over the call. Next come the join
        /// client and, only in the Ready phase, the list check, the games list, the queued
        /// requests, the player checks and a game-details request.
        /// </summary>
        private bool UpdateLobby() {
            if (this.UserInfo == null) {
                return false;
            }

            for (int i = 0; i < this.players.Count; i++) {
                this.players[i]?.Bubble?.Update();
            }

            if (this.lobby.StartingStage != 0) {
                this.UpdateGameStart();
                return true;
            }

            bool joinClientDone;
            if (this.UpdateJoinClient(out joinClientDone)) {
                return joinClientDone;
            }

            if (this.lobbyPhase != LobbyPhase.Ready) {
                return false;
            }

            // Every 5 seconds, as allowed by the CheckTime check, the player list is checked and
            // our place in the published games list is verified.
            if (DisplayProfile.A(this.now, ref this.lobby.CheckTime, 5d)) {
                this.UpdatePlayerOrRefresh(null, true, true);
                this.CheckOurGameInList();
            }

            if (this.lobby.NeedGamesList && DisplayProfile.A(this.now, this.lobby.GamesListTime)) {
                if (this.sessionVerbosity > 0) {
                    this.logger.C("Updating games list...");
                }
                if (this.RequestGamesList()) {
                    this.lobby.NeedGamesList = false;
                    this.SetLobbyDirtyFlag();
                } else {
                    // A failed request moves the next try about one second ahead instead of
                    // retrying on every tick.
                    this.lobby.GamesListTime = DisplayProfile.A(this.now, 1d);
                }
                return true;
            }

            // Each queued request flag is cleared before its action runs, so a failed action shows
            // a status but is not retried unless the caller queues it again.
            if (this.lobby.WantCreateGame) {
                this.lobby.WantCreateGame = false;
                if (!this.CreateLobbyGame(null)) {
                    this.SetStatus("Could not create new game.", false);
                }
                return true;
            }

            if (this.lobby.WantJoinGame) {
                this.lobby.WantJoinGame = false;
                // JoinLobbyGame returns false when blocked by a pending request. The status only
                // complains when no request is in the way.
                if (!this.JoinLobbyGame() && this.joinRequest.Kind == JoinRequestKind.None) {
                    this.SetStatus("Could not join game.", false);
                }
                return true;
            }

            if (this.lobby.WantInvite) {
                this.lobby.WantInvite = false;
                if (!this.InvitePlayers()) {
                    this.SetStatus("Could not invite players.", false);
                }
                return true;
            }

            if (this.lobby.WantStartGame) {
                this.lobby.WantStartGame = false;
                if (!this.StartLobbyGame()) {
                    this.SetStatus("Could not start game.", false);
                }
                return true;
            }

            if (this.lobby.WantEndGame) {
                this.lobby.WantEndGame = false;
                if (!this.EndGame()) {
                    this.SetStatus("Could not end game.", false);
                }
                return true;
            }

            if (this.lobby.WantRespond) {
                this.lobby.WantRespond = false;
                this.ProcessRequestResponse();
                return true;
            }

            sbyte flags;
            if (this.CheckGamePlayers(out flags)) {
                return flags > 0;
            }

            // A joiner without a host role asks the host once for the game details, when the time
            // set by SetTimeoutMode is reached. The flag is cleared even when the send fails.
            if (!this.lobby.HasCreatedGame && this.lobby.IsJoiningGame && this.lobby.WantGameDetails && DisplayProfile.A(this.now, this.lobby.GameDetailsTime)) {
                if (this.sessionVerbosity > 0) {
                    this.logger.C("Requesting game details.");
                }
                this.lobby.WantGameDetails = false;
                if (this.lobby.CurrentGame.Players.Count > 0 && PeerHelper.HasPeer(this.lobby.CurrentGame.Players[0].Peer)) {
                    if (!this.SendExternalMessage(this.lobby.CurrentGame.Players[0].Peer, ExternalMessageKind.WantGameDetails)) {
                        this.logger.i("Could not send WANT_GAME_DETAILS message to host.");
                    }
                } else {
                    this.logger.i(string.Format("Problem sending WANT_GAME_DETAILS [{0}]", this.lobby.CurrentGame.Players.Count));
                }
                return true;
            }

            if (flags == 10) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requests game details from the host either on the next lobby update or one second later.
        /// Both accept paths use the delayed form.
        /// </summary>
        public void SetTimeoutMode(bool delayed) {
            this.lobby.WantGameDetails = true;
            if (delayed) {
                this.lobby.GameDetailsTime = DateTime.UtcNow.AddSeconds(1d);
                return;
            }
            this.lobby.GameDetailsTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Drops the pending request. When it had put us in JoinPending, we return to LoggedInState
        /// and the server gets our new status.
        /// </summary>
        public void ClearJoinRequest() {
            this.joinRequest = new JoinRequest();
            if (this.userState == UserState.JoinPending) {
                this.userState = UserState.LoggedInState;
                this.SendPlayerDetailsUpdate();
            }
        }

        /// <summary>
        /// Clears our pending request once the requester's status no longer fits it. While hosting,
        /// the requester should stay Busy or Joining; otherwise Busy or Hosting. For example, an
        /// invite from a host who then shows Available is dropped. Status changes of joined players
        /// are only logged.
        /// </summary>
        private void OnPlayerStatusChanged(NetworkMessages.PlayerId id) {
            bool clearRequest = false;
            lock (this.playersLock) {
                PlayerEntry player = this.FindPlayer(id, (sbyte)1, true);
                if (player?.Status == null) {
                    return;
                }
                PlayerStatus status = player.Status.Status;
                if (this.sessionVerbosity >= 1) {
                    Log2.LogInfo(string.Format("Pl {0} status is now {1}.", player, status));
                }
                if (this.joinRequest != null && StringUtil.A(this.joinRequest.Name, player.Name) && StringUtil.A(this.joinRequest.CountryCode, player.CountryCode)) {
                    if (this.IsHostingGame()) {
                        if (status != PlayerStatus.Busy && status != PlayerStatus.Joining) {
                            Log2.LogCritical(string.Format("Requesting joining player ({0}) is now {1}.", player, status));
                            clearRequest = true;
                        }
                    } else if (status != PlayerStatus.Busy && status != PlayerStatus.Hosting) {
                        Log2.LogCritical(string.Format("Requesting player ({0}) is now {1}.", player, status));
                        clearRequest = true;
                    }
                }
                if (!clearRequest && this.IsHostingGame()) {
                    LobbyGame game = this.lobby.CurrentGame;
                    bool hasJoiners = game != null && ListUtil.B<GamePlayer>(game.Players, false) > 1;
                    if (hasJoiners && status != PlayerStatus.Busy && status != PlayerStatus.Joining) {
                        for (int i = 1; i < this.lobby.CurrentGame.Players.Count; i++) {
                            GamePlayer gamePlayer = this.lobby.CurrentGame.Players[i];
                            if (gamePlayer != null && gamePlayer.Id.IsSame(id)) {
                                Log2.LogCritical(string.Format("Joined player {0} is now {1}.", player, status));
                            }
                        }
                    }
                }
            }
            // The request is cleared after playersLock is released, since clearing it can send a
            // status update.
            if (clearRequest) {
                this.ClearJoinRequest();
            }
        }

        public int GetLobbyGameCountValue() {
            if (this.lobby.Games == null) {
                this.logger.N(null);
                return 0;
            }
            return this.lobby.Games.Count;
        }

        public LobbyGame GetLobbyGame(int index) {
            if (this.lobby.Games == null) {
                this.logger.N(null);
                return null;
            }
            if (index < 0 || index >= this.lobby.Games.Count) {
                this.logger.i("Bad game number: " + index);
                return null;
            }
            return this.lobby.Games[index];
        }

        /// <summary>
        /// Hosting and joining both also require UserInfo and IsLoggedIn, so a stale lobby flag
        /// after a lost login reports false.
        /// </summary>
        public bool IsHostingGame() {
            return this.UserInfo != null && this.IsLoggedIn() && this.lobby.HasCreatedGame;
        }

        public bool IsJoiningGame() {
            return this.UserInfo != null && this.IsLoggedIn() && this.lobby.IsJoiningGame;
        }

        public bool IsInGame() {
            return this.IsHostingGame() || this.IsJoiningGame();
        }

        public int CountActivePlayers(LobbyGame game) {
            if (game == null || this.UserInfo == null || !this.IsLoggedIn()) {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < game.Players.Count; i++) {
                if (game.Players[i].State == NetworkMessages.SlotState.State8 || game.Players[i].State == NetworkMessages.SlotState.State1) {
                    count++;
                }
            }
            return count;
        }

        public bool IsStartingGame() {
            return this.IsHostingGame() && this.lobby.StartingStage != 0;
        }

        /// <summary>
        /// Drops the game's peers, then starts an empty game record and clears the host, joiner and
        /// start flags.
        /// </summary>
        public void LeaveLobbyGame(NetworkMessages.DisconnectInfo2 reason) {
            this.DisconnectPeers(reason);
            this.lobby.CurrentGame = new LobbyGame();
            this.lobby.IsJoiningGame = false;
            this.lobby.HasCreatedGame = false;
            this.lobby.WantStartGame = false;
            this.lobby.StartingStage = 0;
            this.lobby.StartingGame = null;
        }

        /// <summary>
        /// Finds our slot under the role rules: a host must be in slot 0, and a joiner must not be.
        /// A violation returns -1 with a log, as does not being in a game.
        /// </summary>
        private int FindOwnGamePlayerIndex(bool verbose = true) {
            if (this.lobby.CurrentGame == null) {
                this.logger.i("No game.");
                return -1;
            }
            for (int i = 0; i < this.lobby.CurrentGame.Players.Count; i++) {
                GamePlayer player = this.lobby.CurrentGame.Players[i];
                if (this.UserInfo != null && player.Id.IsSame(this.loginId)) {
                    if (!this.lobby.HasCreatedGame && !this.lobby.IsJoiningGame) {
                        this.logger.i("Did not join or create a game");
                        return -1;
                    }
                    if (i == 0 && this.lobby.IsJoiningGame) {
                        this.logger.i("Found ourself as host");
                        return -1;
                    }
                    if (i != 0 && this.lobby.HasCreatedGame) {
                        this.logger.i("Found ourself not as host");
                        return -1;
                    }
                    return i;
                }
            }
            if (verbose) {
                this.logger.i("Could not find ourself in game");
            }
            return -1;
        }

        /// <summary>
        /// Despite its name, this returns our own GamePlayer from the current game, or null under
        /// the same rules as FindOwnGamePlayerIndex.
        /// </summary>
        public GamePlayer SetLobbyDebug(bool verbose = true) {
            int index = this.FindOwnGamePlayerIndex(verbose);
            if (index < 0) {
                return null;
            }
            return this.lobby.CurrentGame.Players[index];
        }

        public GamePlayer FindGamePlayer(NetworkMessages.PlayerId id, bool verbose = true) {
            if (!id.IsValid(false)) {
                this.logger.i(string.Format("Invalid id [{0}]", id));
                return null;
            }
            int index = this.FindGamePlayerIndex(id, false);
            if (index < 0) {
                if (verbose) {
                    this.logger.i(string.Format("Could not find player [{0}] in game.", id));
                }
                return null;
            }
            return this.lobby.CurrentGame.Players[index];
        }

        /// <summary>
        /// Like FindOwnGamePlayerIndex but without the slot-position rules: it returns the first
        /// slot holding our loginId.
        /// </summary>
        public int GetOwnGamePlayerNumber(bool verbose) {
            if (this.UserInfo == null) {
                this.logger.i("No info.");
                return -1;
            }
            if (this.lobby.CurrentGame == null) {
                if (verbose) {
                    this.logger.i("No lobby game.");
                }
                return -1;
            }
            if (!this.lobby.HasCreatedGame && !this.lobby.IsJoiningGame) {
                if (verbose) {
                    this.logger.i("Have not created or joined a game.");
                }
                return -1;
            }
            for (int i = 0; i < this.lobby.CurrentGame.Players.Count; i++) {
                if (this.lobby.CurrentGame.Players[i].Id.IsSame(this.loginId)) {
                    return i;
                }
            }
            if (verbose) {
                this.logger.i(string.Format("Our player [{0}] was not found in lobby game.", this.loginId));
            }
            return -1;
        }

        public bool AlwaysAvailable() {
            return true;
        }

        /// <summary>
        /// Returns true for any input.
        /// </summary>
        public bool CheckConnection(string ipAddress, string name, ushort port, bool verbose) {
            return true;
        }

        public void OnLobbyCleared() {
        }

        /// <summary>
        /// The connection-request check gives a yes, a no or no opinion. No opinion is still
        /// accepted, with a log.
        /// </summary>
        internal bool OnConnectionRequest(PeerHelper.PeerAddress address, string key) {
            bool? result = this.CheckConnectionRequest(address, key);
            if (result.HasValue) {
                return result.Value;
            }
            this.logger.E(string.Format("Unexpected connection request from {0} ('{1}').", address, key));
            return true;
        }

        internal void OnPeerConnected(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, string key) {
            if (this.HandlePeerConnected(peer, address, key)) {
                return;
            }

            this.logger.E(string.Format("Unexpected peer connection accepted ({0}, {1}, {2}).", peer, address, key));
        }

        internal void OnPeerAccepted(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address) {
            if (this.HandlePeerAccepted(peer, address)) {
                return;
            }

            this.logger.C(string.Format("Ignoring peer connection ({0} from {1}).", peer, address));
        }

        /// <summary>
        /// Disconnects seen from localhost are ignored. Otherwise the join client gets the first
        /// chance to claim the disconnect, and only an unclaimed one goes to the game-peer
        /// handling.
        /// </summary>
        internal void OnPeerDisconnected(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, byte[] data) {
            NetworkMessages.DisconnectInfo2 reason = DataHelpers.DeserializeProto<NetworkMessages.DisconnectInfo2>(data, false);

            if (address?.IsLocalhost() == true) {
                this.logger.E(string.Format("Ignoring localhost disconnect ({0}, {1}, {2}).", peer, address, reason));
                return;
            }

            if (this.debugLevel > 0) {
                this.logger.C(string.Format("Peer {0} disconnected (from: {1}, data: {2}).", peer, address, reason));
            }

            if (this.HandleJoinClientDisconnect(peer, address, data)) {
                return;
            }

            this.HandleGamePeerDisconnect(false, peer, reason);
        }

        /// <summary>
        /// During a start, HandleStartingGameMessage may consume the packet first. Only Id98 and
        /// Id120 go on to the lobby handler; any other id is logged and dropped without changing
        /// the session event.
        /// </summary>
        internal void OnServerMessage(PeerHelper.PeerRef peer, NetworkMessages.NetworkPacket packet) {
            if (this.debugLevel >= 2) {
                this.logger.c("Incoming GG Server message: " + packet.Id);
            }

            if (this.IsStartingOrStarted() && this.HandleStartingGameMessage(peer, packet)) {
                return;
            }

            SessionEvent? nextEvent;
            NetworkMessages.MessageId id = packet.Id;
            if (id == NetworkMessages.MessageId.Id98 || id == NetworkMessages.MessageId.Id120) {
                nextEvent = this.HandleLobbyMessage(peer, packet);
            } else {
                this.logger.i("Unexpected user message: " + packet.Id);
                return;
            }
            if (nextEvent.HasValue) {
                this.SetSessionEvent(nextEvent.Value);
            }
        }

        /// <summary>
        /// Drops the peers and the games list, then resets the lobby state. The default null reason
        /// is what gets serialized to the peers.
        /// </summary>
        public void ClearLobby(NetworkMessages.DisconnectInfo2 reason = null) {
            this.DisconnectPeers(reason);

            lock (this.gamesLock) {
                this.lobby.Games.Clear();
            }
            this.OnLobbyCleared();
            this.ResetLobbyState();
        }

        /// <summary>
        /// Joins the game at JoinGameNumber. Refusals decided locally (game full, host busy, host
        /// blocked) set a status and return true, so UpdateLobby does not add its own "Could not
        /// join" text. On success, our copy of the game gains our own slot in State2, and our
        /// status is published.
        /// </summary>
        public bool JoinLobbyGame() {
            if (!this.CanJoinGame(true)) {
                if (this.joinRequest.Kind == JoinRequestKind.None) {
                    this.logger.i("Not available to join");
                }
                return false;
            }

            if (this.lobby.JoinGameNumber < 0 || this.lobby.JoinGameNumber >= this.lobby.Games.Count) {
                this.logger.i(string.Concat(new string[]
                {
                    "Invalid game num ",
                    this.lobby.JoinGameNumber.ToString(),
                    " (",
                    this.lobby.Games.Count.ToString(),
                    ")"
                }));
                return false;
            }

            LobbyGame gameToJoin = this.lobby.Games[this.lobby.JoinGameNumber];
            if (gameToJoin.Players.Count < 1) {
                this.logger.i("Game has no players");
                return false;
            }

            // Full means the listed players already reach MaxNumPlayers. For example, with a
            // maximum of 2, a game holding only the host can be joined, and one holding 2 players
            // cannot.
            if (gameToJoin.Players.Count >= this.UserInfo.MaxNumPlayers) {
                this.SetStatus("No more players can join this game.", false);
                return true;
            }
            PlayerEntry host = this.players.Where(p => p.Id.IsSame(gameToJoin.Players[0].Id)).FirstOrDefault();

            if (host == null) {
                this.logger.i(string.Format("Cannot find host {0} in player list", gameToJoin.Players[0]));
                return false;
            }

            if (host.Status != null && host.Status.Status == PlayerStatus.Busy) {
                this.SetStatus("The host is busy with another request.", false);
                return true;
            }

            MultiplayerSession2.Options options = this.optionsProvider?.Invoke();
            if (options != null && ListUtil.a<MultiplayerSession2.Options.BlockedPlayer>(options.BlockedPlayers) && options.BlockedPlayers.Any(b => b.BlockInvites && b.Is(host.Name, host.Id.UserId))) {
                this.SetStatus("You have blocked '" + host.Name + "'.", true);
                return true;
            }

            // Finding ourselves already listed in the game ends our current game and asks for a
            // fresh list instead of joining twice.
            if (this.lobby.CurrentGame != null && gameToJoin.Players.Where(p => p.Id.IsSame(this.loginId)).FirstOrDefault() != null) {
                this.logger.i("We are already in the game.");
                this.EndGame();
                this.RequestGamesList();
                return false;
            }

            if (this.lobby.JoinClient != null) {
                this.logger.i("Join client already exists.");
                this.EndGame();
                return false;
            }
            this.lobby.IsJoiningGame = true;
            this.lobby.GameStartTime = DateTime.UtcNow;
            this.lobby.CurrentGame = new LobbyGame(gameToJoin);
            this.lobby.CurrentGame.IsHost = false;

            this.lobby.CurrentGame.Players.Add(new GamePlayer {
                Id = this.loginId,
                State = NetworkMessages.SlotState.State2
            });

            // The bar keeps no answer to an earlier request while this one waits for its own.
            this.SetStatus("", false);
            this.SendPlayerDetailsUpdate();
            this.SetGameListChanged(false);
            this.SetGameChangedFlag();
            this.AlwaysAvailable();
            return true;
        }

        /// <summary>
        /// Keeps the slot but marks it State7 with the reason and the time, so the player still
        /// shows as having left.
        /// </summary>
        public bool MarkGamePlayerLeft(int playerNumber, NetworkMessages.JoinFailure reason) {
            if (playerNumber < 0 || playerNumber >= this.lobby.CurrentGame.Players.Count) {
                this.logger.i("Invalid gp num " + playerNumber);
                return false;
            }

            GamePlayer player = this.lobby.CurrentGame.Players[playerNumber];
            player.State = NetworkMessages.SlotState.State7;
            player.Reason = reason;
            player.LeftTime = DateTime.UtcNow;
            return true;
        }

        /// <summary>
        /// Routes Id97, Id99 and Id98 to their handlers and reports whether one of them took the
        /// packet.
        /// </summary>
        private bool TryHandleGameMessage(PeerHelper.PeerRef peer, NetworkMessages.NetworkPacket packet, out SessionEvent result) {
            result = SessionEvent.None;
            if (packet.Id == NetworkMessages.MessageId.Id97) {
                this.HandlePlayerSwap(NetworkMessages.ReadPayload<NetworkMessages.PlayerSwap>(packet), (sbyte)0);
                return true;
            }
            if (packet.Id == NetworkMessages.MessageId.Id99) {
                this.HandleJoinForward(NetworkMessages.ReadPayload<NetworkMessages.PlayerPair>(packet));
                return true;
            }
            if (packet.Id == NetworkMessages.MessageId.Id98) {
                this.HandlePlayerAction(peer, NetworkMessages.ReadPayload<NetworkMessages.PlayerAction>(packet));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Free to join only when logged in, not hosting, joining or starting, with no pending
        /// request, and exactly in LoggedInState. The first failed condition is logged when verbose
        /// is set.
        /// </summary>
        public bool CanJoinGame(bool verbose = true) {
            if (this.UserInfo == null || !this.IsLoggedIn()) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to join as not logged in.");
                }
                return false;
            }
            if (this.lobby.HasCreatedGame) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to join as has created a game.");
                }
                return false;
            }
            if (this.lobby.IsJoiningGame) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to join as already joining a game.");
                }
                return false;
            }
            if (this.lobby.StartingStage != 0) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to join as already starting a game.");
                }
                return false;
            }
            if (this.joinRequest.Kind > JoinRequestKind.None) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to join as a request is on.");
                }
                return false;
            }
            if (this.userState != UserState.LoggedInState) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to join as user state is " + this.userState.ToString() + ".");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same conditions as CanJoinGame, except that we must be hosting. The game must also have
        /// room, unless the player is already in it. For example, with a maximum of 4 and 4 slots,
        /// a listed player asking again still passes.
        /// </summary>
        public bool CanAcceptJoin(NetworkMessages.PlayerId playerToAccept, bool verbose = true) {
            if (this.UserInfo == null || !this.IsLoggedIn()) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to accept join as not logged in.");
                }
                return false;
            }
            if (!this.lobby.HasCreatedGame) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to accept join as has not created a game.");
                }
                return false;
            }
            if (this.lobby.IsJoiningGame) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to accept join as already joining a game.");
                }
                return false;
            }
            if (this.lobby.StartingStage != 0) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to accept join as already starting a game.");
                }
                return false;
            }
            if (this.joinRequest.Kind > JoinRequestKind.None) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to accept join as a request is on.");
                }
                return false;
            }
            if (this.userState != UserState.LoggedInState) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C("Not free to accept join as user state is " + this.userState.ToString() + ".");
                }
                return false;
            }
            if (this.lobby.CurrentGame.Players.Count >= this.UserInfo.MaxNumPlayers && this.FindGamePlayer(playerToAccept, false) == null) {
                if (this.sessionVerbosity > 0 & verbose) {
                    this.logger.C(string.Format("Not free to accept join as game is full ({0} >= {1}).", this.lobby.CurrentGame.Players.Count, this.UserInfo.MaxNumPlayers));
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when there is no join client, letting the game-peer handler process
        /// the disconnect. During the connect steps, from Start up to Done, the disconnect is
        /// claimed and ignored.
        /// </summary>
        private bool HandleJoinClientDisconnect(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, byte[] data) {
            NetworkMessages.DisconnectInfo2 reason = DataHelpers.DeserializeProto<NetworkMessages.DisconnectInfo2>(data, false);
            if (this.lobby.JoinClient == null) {
                this.logger.E(string.Format("Ignoring peer disconnection as not joining ({0}, {1}, {2}).", peer, MultiplayerSession2.A(address), reason));
                return false;
            }
            if (this.lobby.JoinClient.Step >= JoinClientStep.Start && this.lobby.JoinClient.Step < JoinClientStep.Done) {
                this.logger.E(string.Format("Ignoring peer disconnection as state is {0} ({1}, {2}, {3}).", new object[]
                {
                    this.lobby.JoinClient.Step,
                    peer,
                    MultiplayerSession2.A(address),
                    reason
                }));
                return true;
            }
            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("JoinClient > Peer {0} disconnected from {1} (data: {2}).", peer, MultiplayerSession2.A(address), reason));
            }

            return true;
        }

        /// <summary>
        /// A join request forwarded by the server. It must name us as host and someone else as
        /// joiner, and we must be able to accept it (or be free to join when not hosting). It then
        /// starts a NAT introduction with the host~joiner connection text.
        /// </summary>
        private bool HandleJoinForward(NetworkMessages.PlayerPair message) {
            if (message == null) {
                this.logger.i("No message");
                return false;
            }
            if (this.UserInfo == null) {
                this.logger.i("No info.");
                return false;
            }

            NetworkMessages.PlayerId joinerId = NetworkMessages.ToNetworkOrder(message.First);
            NetworkMessages.PlayerId hostId = NetworkMessages.ToNetworkOrder(message.Second);
            if (!hostId.IsSame(this.loginId)) {
                this.logger.i(string.Format("Message is for {0} not us ({1}).", hostId, this.loginId));
                return false;
            }
            if (joinerId.IsSame(this.loginId)) {
                this.logger.i(string.Format("Message is apparently from ourself ({0}).", this.loginId));
                return false;
            }

            if (!this.lobby.HasCreatedGame && !this.CanJoinGame(true)) {
                this.logger.i("Cannot accept join forward message for joining.");
                return false;
            }

            if (this.lobby.HasCreatedGame && !this.CanAcceptJoin(joinerId, true)) {
                this.logger.i(string.Format("Cannot accept join forward message now from joiner {0}.", joinerId));
                return false;
            }

            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Sending NAT PT request for player {0}.", joinerId));
            }

            this.natPunchRequest = new NatPunchRequest(this.BuildConnectionText(hostId, joinerId), 0d);
            return true;
        }

        /// <summary>
        /// Any earlier refusal from the same player is replaced, so each player has at most one
        /// entry with the latest expiry.
        /// </summary>
        private void AddInviteRefusal(NetworkMessages.PlayerId playerId) {
            if (this.inviteRefusals == null) {
                this.inviteRefusals = new List<TimedPlayerEntry>();
            }
            this.inviteRefusals.RemoveAll(r => r.PlayerId.IsSame(playerId));
            this.inviteRefusals.Add(new TimedPlayerEntry(playerId, this.GetRefusalExpiry()));
            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Player {0} refused an invite.", playerId));
            }
        }

        private void AddJoinRefusal(NetworkMessages.PlayerId playerId) {
            if (this.joinRefusals == null) {
                this.joinRefusals = new List<TimedPlayerEntry>();
            }
            this.joinRefusals.RemoveAll(r => r.PlayerId.IsSame(playerId));
            this.joinRefusals.Add(new TimedPlayerEntry(playerId, this.GetRefusalExpiry()));
            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Player {0} refused a join request.", playerId));
            }
        }

        /// <summary>
        /// The wait comes from the server's Volume value in minutes, or 5 when it is missing. For
        /// example, 10 at 12:00 expires at 12:10.
        /// </summary>
        private DateTime GetRefusalExpiry() {
            ushort? minutes = this.GetLoginAcceptedInfo()?.Volume;
            if (!minutes.HasValue) {
                Log2.LogHint("No wait time set.");
                minutes = 5;
            }

            return DateTime.UtcNow.AddMinutes(minutes.Value);
        }

        /// <summary>
        /// Returns true only while an unexpired refusal for the player is on record. No record, or
        /// an expired one, gives false.
        /// </summary>
        internal bool CanInviteAgain(NetworkMessages.PlayerId playerId) {
            if (this.inviteRefusals == null) {
                return false;
            }

            TimedPlayerEntry refusal = this.inviteRefusals.Where(r => r.PlayerId.IsSame(playerId)).FirstOrDefault();
            if (refusal == null) {
                return false;
            }

            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Can invite player {0} again: {1}.", playerId, BoolFormatter.B(refusal.IsExpired())));
            }

            return !refusal.IsExpired();
        }

        internal bool CanJoinAgain(NetworkMessages.PlayerId playerId) {
            if (this.joinRefusals == null) {
                return false;
            }

            TimedPlayerEntry refusal = this.joinRefusals.Where(r => r.PlayerId.IsSame(playerId)).FirstOrDefault();
            if (refusal == null) {
                return false;
            }

            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Can join game of player {0} again: {1}.", playerId, BoolFormatter.B(refusal.IsExpired())));
            }

            return !refusal.IsExpired();
        }

        /// <summary>
        /// Both refusal lists are cleared for a player once a join with them succeeds.
        /// </summary>
        private void ClearRefusals(NetworkMessages.PlayerId playerId) {
            this.RemoveInviteRefusal(playerId);
            this.RemoveJoinRefusal(playerId);
        }

        private void RemoveInviteRefusal(NetworkMessages.PlayerId playerId) {
            if (this.inviteRefusals == null) {
                return;
            }

            if (this.inviteRefusals.Where(r => r.PlayerId.IsSame(playerId)).FirstOrDefault() == null) {
                return;
            }

            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Removing player {0} from rejected invite list.", playerId));
            }

            this.inviteRefusals.RemoveAll(r => r.PlayerId.IsSame(playerId));
        }

        private void RemoveJoinRefusal(NetworkMessages.PlayerId playerId) {
            if (this.joinRefusals == null) {
                return;
            }

            if (this.joinRefusals.Where(r => r.PlayerId.IsSame(playerId)).FirstOrDefault() == null) {
                return;
            }

            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Removing player {0} from rejected join request list.", playerId));
            }

            this.joinRefusals.RemoveAll(r => r.PlayerId.IsSame(playerId));
        }

        /// <summary>
        /// Returns true with done true only when it took a final action. Otherwise it advances the
        /// NAT introduction and the join-client steps: Start sends Id99 and starts the introduction
        /// with a 7-second window, WaitingForConnection times out into ConnectFailed, and
        /// ConnectFailed through SearchFinished marks our slot as left with Code7 and destroys the
        /// client.
        /// </summary>
        public bool UpdateJoinClient(out bool done) {
            // A refusal queued for a host is sent before anything else runs, and it ends this
            // call.
            if (this.pendingJoinResponseTo.HasValue) {
                this.SendJoinResponseToHost(this.pendingJoinResponseTo.Value, this.pendingJoinResponsePeer, false, false);
                this.pendingJoinResponseTo = null;
                this.pendingJoinResponsePeer = null;
                done = true;
                return true;
            }

            if (this.natPunchRequest != null && !this.natPunchRequest.Update(this)) {
                this.natPunchRequest = null;
            }

            if (this.lobby.JoinClient == null) {
                done = false;
                return false;
            }

            JoinClientState joinClient = this.lobby.JoinClient;
            switch (joinClient.Step) {
                case JoinClientStep.Unset:
                    this.logger.i("Unset.");
                    joinClient.Step = JoinClientStep.Done;
                    break;
                case JoinClientStep.Start:
                    if (this.sessionVerbosity > 0) {
                        this.logger.F("JoinClient > Starting the connection.");
                    }
                    NetworkMessages.PlayerPair request = new NetworkMessages.PlayerPair {
                        First = NetworkMessages.ToNetworkOrder(this.loginId),
                        Second = NetworkMessages.ToNetworkOrder(this.lobby.JoinClient.HostId)
                    };
                    // A host id equal to our own is logged, but the request is still sent.
                    if (request.Second.IsSame(NetworkMessages.ToHostOrder(this.loginId))) {
                        this.logger.N(null);
                    }

                    if (!this.SendToServer(NetworkMessages.MessageId.Id99, request)) {
                        this.DestroyJoinClient(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code7, -1));
                        done = true;
                        return true;
                    }
                    if (this.sessionVerbosity > 0) {
                        this.logger.C(string.Format("JoinClient > Sent NatPT request for {0}.", joinClient.HostId));
                    }
                    this.natPunchRequest = new NatPunchRequest(this.BuildConnectionText(joinClient.HostId, this.loginId), 0d);
                    joinClient.Deadline = DateTime.UtcNow.AddSeconds(JoinConnectTimeoutSeconds);
                    joinClient.Step = JoinClientStep.WaitingForConnection;
                    break;
                case JoinClientStep.WaitingForConnection:
                    if (this.sessionVerbosity > 0) {
                        this.logger.A(ref this.lobby.JoinLogTimes[3], 1d, "JoinClient > Waiting for connection...");
                    }
                    if (DateTime.UtcNow >= joinClient.Deadline) {
                        if (this.sessionVerbosity > 0) {
                            this.logger.C("JoinClient > Timeout.");
                        }
                        joinClient.Step = JoinClientStep.ConnectFailed;
                    }
                    break;
                // Connected is set outside this method when the peer link succeeds. From here the
                // client goes straight to Done and only its liveness is watched.
                case JoinClientStep.Connected:
                    if (this.sessionVerbosity > 0) {
                        this.logger.C("JoinClient > Connected OK!");
                    }
                    joinClient.Step = JoinClientStep.Done;
                    break;
                case JoinClientStep.ConnectFailed:
                    if (this.sessionVerbosity > 0) {
                        this.logger.C("JoinClient > Could not connect.");
                    }
                    joinClient.Step = JoinClientStep.SearchFinished;
                    break;
                case JoinClientStep.SearchFinished:
                    joinClient.Step = JoinClientStep.Done;
                    if (this.lobby.IsJoiningGame) {
                        GamePlayer ownPlayer = this.SetLobbyDebug(true);
                        if (ownPlayer != null) {
                            if (this.sessionVerbosity > 0) {
                                this.logger.C("JoinClient > Search finished.");
                            }
                            ownPlayer.State = NetworkMessages.SlotState.State7;
                            ownPlayer.Reason = NetworkMessages.JoinFailure.Code7;
                            ownPlayer.LeftTime = DateTime.UtcNow;
                            this.RaiseClientEvent(ClientEvent.ConnectFailed);
                        }
                        this.DestroyJoinClient(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code7, -1));
                    } else {
                        this.DestroyJoinClient(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code7, -1));
                    }
                    done = true;
                    return true;
                case JoinClientStep.Done:
                    // If the join client's peer is not connected, it is treated as gone. After a 2
                    // s grace period the join client is destroyed and the game ended.
                    if (this.lobby.IsJoiningGame) {
                        if (!(this.GetGameClient()?.IsPeerConnected(this.lobby.JoinClient.Peer) ?? false)) {
                            if (!this.lobby.JoinClient.DisconnectDeadline.HasValue) {
                                this.logger.i(string.Format("Join client peer ({0}) is not connected anymore.", this.lobby.JoinClient.Peer));
                                this.lobby.JoinClient.DisconnectDeadline = DateTime.UtcNow.AddSeconds(2d);
                            } else if (DateTime.UtcNow >= this.lobby.JoinClient.DisconnectDeadline.Value) {
                                this.logger.i(string.Format("Ending disconnected join client peer ({0}) now.", this.lobby.JoinClient.Peer));
                                this.DestroyJoinClient(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code7, -1));
                                this.EndGame();
                            }
                        }
                    }
                    break;
            }
            done = false;
            return false;
        }

        /// <summary>
        /// Joins program name, login version, room, host and joiner with '~'. Both sides build the
        /// same text so the introduction can pair them, and the host and joiner are always the last
        /// two fields.
        /// </summary>
        private string BuildConnectionText(NetworkMessages.PlayerId host, NetworkMessages.PlayerId joiner) {
            return string.Format("{0}~{1}~{2}~{3}~{4}", new object[]
            {
                this.UserInfo.NetProgramName,
                this.UserInfo.LoginVersion,
                this.UserInfo.Room,
                host,
                joiner
            });
        }

        /// <summary>
        /// Splits each text on '~', or on '#' when it has no '~'. Each text needs at least three
        /// parts whose first three pass the check. The first field must match or be a prefix of the
        /// other in either direction ("Chess" and "ChessPro" count), and the last two fields (host
        /// and joiner) must pass the same match.
        /// </summary>
        private static bool ConnectionTextsMatch(string first, string second) {
            if (first == null || second == null) {
                Log2.LogNoteD(null);
                return false;
            }

            string[] firstParts;
            if (first.Contains("~")) {
                firstParts = first.Split('~', StringSplitOptions.None);
            } else if (first.Contains("#")) {
                firstParts = first.Split('#', StringSplitOptions.None);
            } else {
                Log2.LogStep("c1 bad format: " + first);
                return false;
            }

            string[] secondParts;
            if (second.Contains("~")) {
                secondParts = second.Split('~', StringSplitOptions.None);
            } else if (second.Contains("#")) {
                secondParts = second.Split('#', StringSplitOptions.None);
            } else {
                Log2.LogStep("c2 bad format: " + second);
                return false;
            }

            if (firstParts.Length < 3 || StringUtil.A(firstParts[0]) || StringUtil.A(firstParts[1]) || StringUtil.A(firstParts[2])) {
                Log2.LogStep("c1 not ok: " + first);
                return false;
            }

            if (secondParts.Length < 3 || StringUtil.A(secondParts[0]) || StringUtil.A(secondParts[1]) || StringUtil.A(secondParts[2])) {
                Log2.LogStep("c2 not ok: " + second);
                return false;
            }

            string game1 = firstParts[0];
            string game2 = secondParts[0];
            string host1 = firstParts[firstParts.Length - 2];
            string host2 = secondParts[secondParts.Length - 2];
            string client1 = firstParts[firstParts.Length - 1];
            string client2 = secondParts[secondParts.Length - 1];
            bool gameMatches = false;

            if (StringUtil.A(game1, game2)) {
                gameMatches = true;
            } else if (game1.StartsWith(game2)) {
                Log2.LogStep("Only starts match (" + game1 + ", " + game2 + ").");
                gameMatches = true;
            } else if (game2.StartsWith(game1)) {
                Log2.LogStep("Only starts match (" + game1 + ", " + game2 + ").");
                gameMatches = true;
            }

            if (!gameMatches) {
                Log2.LogStep("Game does not match.");
                return false;
            }

            if (!StringUtil.A(host1, host2)) {
                Log2.LogStep("Hosts not the same.");
                return false;
            }

            if (!StringUtil.A(client1, client2)) {
                Log2.LogStep("Clients not the same.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the id between the last two separators. For example, "P~1~R~H~J" yields "H". The
        /// last separator must not be at the start or end, and the one before it must leave at
        /// least one character between them.
        /// </summary>
        private NetworkMessages.PlayerId? GetHostFromConnectionText(string text) {
            if (StringUtil.A(text)) {
                this.logger.L(null);
                return null;
            }
            char separator = '~';
            if (!text.Contains("~") && text.Contains("#")) {
                separator = '#';
            }

            int last = text.LastIndexOf(separator);

            if (last <= 0 || last >= text.Length - 1) {
                this.logger.i("Bad connection text (2): " + text);
                return null;
            }

            int previous = text.LastIndexOf(separator, last - 1);
            if (previous <= 0 || previous >= last - 1) {
                this.logger.i("Bad connection text (1): " + text);
                return null;
            }

            string idText = "";

            try {
                idText = text.Substring(previous + 1, last - previous - 1);
            } catch {
            }

            NetworkMessages.PlayerId playerId = new NetworkMessages.PlayerId(idText);
            if (!playerId.IsValid(false)) {
                this.logger.i("Bad id text: " + idText + ".");
                return null;
            }

            return playerId;
        }

        /// <summary>
        /// Returns the id after the last separator. For example, "P~1~R~H~J" yields "J". A
        /// separator at the start or end is rejected.
        /// </summary>
        private NetworkMessages.PlayerId? GetJoinerFromConnectionText(string text) {
            if (StringUtil.A(text)) {
                this.logger.L(null);
                return null;
            }

            char separator = '~';
            if (!text.Contains("~") && text.Contains("#")) {
                separator = '#';
            }

            int last = text.LastIndexOf(separator);
            if (last <= 0 || last >= text.Length - 1) {
                this.logger.i("Bad connection text: " + text);
                return null;
            }

            string idText = "";
            try {
                idText = text.Substring(last + 1);
            } catch {
            }

            NetworkMessages.PlayerId playerId = new NetworkMessages.PlayerId(idText);
            if (!playerId.IsValid(false)) {
                this.logger.i("Bad id text: " + idText + ".");
                return null;
            }

            return playerId;
        }

        /// <summary>
        /// The first player whose check gives a definite answer decides the result and the flags.
        /// Otherwise flags is 0 and the result is false.
        /// </summary>
        public bool CheckGamePlayers(out sbyte flags) {
            LobbyGame game = this.lobby.CurrentGame;
            if (game == null) {
                flags = 0;
                return false;
            }

            for (int i = 0; i < game.Players.Count; i++) {
                bool? result = this.CheckGamePlayer(i, out flags);
                if (result.HasValue) {
                    return result.Value;
                }
            }

            flags = 0;
            return false;
        }

        /// <summary>
        /// Game-side disconnect reasons carry the failure code as their reason, and the caller's
        /// tag in ExtraData1 (-1 when not given).
        /// </summary>
        [DebuggerStepThrough]
        private NetworkMessages.DisconnectInfo2 MakeDisconnectInfo(NetworkMessages.JoinFailure failure, sbyte extra = -1) {
            return new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.GamePlayExit, (sbyte)failure) {
                ExtraData1 = extra
            };
        }

        [DebuggerStepThrough]
        private NetworkMessages.JoinFailure GetJoinFailure(NetworkMessages.DisconnectInfo2 reason) {
            if (reason == null) {
                return NetworkMessages.JoinFailure.Code0;
            }
            if (reason.Area == NetworkMessages.DisconnectArea.LobbyJoinFailed) {
                return (NetworkMessages.JoinFailure)reason.Reason;
            }
            if (reason.Area == NetworkMessages.DisconnectArea.NetworkControlExit) {
                if (this.sessionVerbosity > 0) {
                    this.logger.c(string.Format("Disconnect from {0}.", reason.Area));
                }
            } else if (reason.Area == NetworkMessages.DisconnectArea.Testing) {
                this.logger.E("Disconnected due to testing.");
            } else {
                this.logger.i("Disconnect was from : " + reason.Area);
            }
            return NetworkMessages.JoinFailure.Code0;
        }

        /// <summary>
        /// Only queues the answer. UpdateLobby applies it through ProcessRequestResponse, and
        /// HandleSessionEvent queues a busy refusal once a pending request passes its deadline.
        /// </summary>
        public void RespondToRequest(bool accept, bool busy) {
            this.lobby.WantRespond = true;
            this.lobby.RespondAccept = accept;
            this.lobby.RespondBusy = busy;
        }

        /// <summary>
        /// Answers the pending request. When the request came with a peer, we are the host
        /// answering a joiner, or a player answering an invite. Otherwise, the answer goes to the
        /// host through our join client and completes the join. Codes: Code2 for a problem, Code3
        /// for full, Code1 for accept, Code6 for busy and Code4 for refuse.
        /// </summary>
        private bool ProcessRequestResponse() {
            bool accept = this.lobby.RespondAccept;
            bool busy = this.lobby.RespondBusy;

            if (this.UserInfo == null) {
                this.logger.S(null);
                return false;
            }
            if (this.joinRequest.Kind == JoinRequestKind.None) {
                this.logger.E("Request is not on anymore.");
                return false;
            }

            if (PeerHelper.HasPeer(this.joinRequest.Peer)) {
                if (this.UserInfo == null || !this.lobby.HasCreatedGame || this.lobby.CurrentGame.Players.Count < 1) {
                    this.logger.i("Problem [" + this.lobby.HasCreatedGame + "][" + this.lobby.CurrentGame.Players.Count + "]");
                    return false;
                }

                NetworkMessages.PlayerAction response = new NetworkMessages.PlayerAction();
                if (this.joinRequest.Kind == JoinRequestKind.Join) {
                    if (!this.lobby.HasCreatedGame) {
                        this.logger.i("Join request but did not create a game.");
                        return false;
                    }
                    if (this.lobby.IsJoiningGame) {
                        this.logger.i("Join request but joined game.");
                        return false;
                    }

                    response.Player = NetworkMessages.ToNetworkOrder(this.joinRequest.PlayerId);
                    response.Target = NetworkMessages.ToNetworkOrder(this.loginId);
                } else if (this.joinRequest.Kind == JoinRequestKind.Invite) {
                    if (this.lobby.HasCreatedGame) {
                        this.logger.i("Invite request but did created game.");
                        return false;
                    }
                    if (this.lobby.IsJoiningGame) {
                        this.logger.i("Invite request but joined game.");
                        return false;
                    }
                    response.Player = NetworkMessages.ToNetworkOrder(this.joinRequest.PlayerId);
                    response.Target = NetworkMessages.ToNetworkOrder(this.loginId);
                } else {
                    this.logger.i("Invalid request type [" + this.joinRequest.Kind + "]");
                    return false;
                }

                int gamePlayerNumber = this.FindGamePlayerIndex(this.joinRequest.PlayerId, false);
                bool decided = false;
                if (accept && (this.UserInfo == null || !this.lobby.HasCreatedGame || this.lobby.CurrentGame.Players.Count < 1)) {
                    this.logger.i("Problem with accept [" + this.lobby.HasCreatedGame + "][" + this.lobby.CurrentGame.Players.Count + "]");
                    accept = false;
                    busy = false;
                    response.Reason2 = NetworkMessages.JoinFailure.Code2;
                    decided = true;
                }
                if (!decided && accept) {
                    // A new player is refused when the slots already reach the maximum. An
                    // existing player is refused only when they exceed it. For example, with a
                    // maximum of 4, a new joiner with 4 slots gets Code3.
                    if (gamePlayerNumber < 0 && this.lobby.CurrentGame.Players.Count >= this.UserInfo.MaxNumPlayers || gamePlayerNumber >= 0 && this.lobby.CurrentGame.Players.Count > this.UserInfo.MaxNumPlayers) {
                        accept = false;
                        busy = false;
                        response.Reason2 = NetworkMessages.JoinFailure.Code3;
                        decided = true;
                    }
                }
                if (!decided) {
                    if (accept) {
                        response.Reason2 = NetworkMessages.JoinFailure.Code1;
                    } else if (busy) {
                        response.Reason2 = NetworkMessages.JoinFailure.Code6;
                    } else {
                        response.Reason2 = NetworkMessages.JoinFailure.Code4;
                    }
                }

                // Even an accepted request is turned into Code2 when it comes from ourselves, from
                // a player not in the list, or from a player already in the game in a state other
                // than State2, State3 or State5.
                if (accept && this.lobby.CurrentGame.Players.Count > 0) {
                    int playerIndex = this.FindPlayerIndex(this.joinRequest.PlayerId, (sbyte)1, false);
                    if (this.IsOwnPlayer(this.joinRequest.PlayerId)) {
                        this.logger.i("Got a join accept from ourself.");
                        accept = false;
                        busy = false;
                        response.Reason2 = NetworkMessages.JoinFailure.Code2;
                    } else if (playerIndex < 0) {
                        this.logger.i(string.Format("Got a join accept from an unknown player [{0}].", this.joinRequest.PlayerId));
                        accept = false;
                        busy = false;
                        response.Reason2 = NetworkMessages.JoinFailure.Code2;
                    } else if (gamePlayerNumber >= 0) {
                        GamePlayer existing = this.lobby.CurrentGame.Players[gamePlayerNumber];
                        if (existing.State != NetworkMessages.SlotState.State2 && existing.State != NetworkMessages.SlotState.State3 && existing.State != NetworkMessages.SlotState.State5) {
                            this.logger.i(string.Format("Player [{0}] already in lobby game with status [{1}].", this.joinRequest.PlayerId, existing.State));
                            accept = false;
                            busy = false;
                            response.Reason2 = NetworkMessages.JoinFailure.Code2;
                        }
                    }
                }

                // The joiner reuses their slot or gets a new one. They are marked State8 and
                // accepted, with a copy of the request's peer, and their refusals are cleared. The
                // game update is then published and the details are scheduled for one second
                // later.
                if (accept) {
                    GamePlayer joiner;
                    if (gamePlayerNumber < 0) {
                        this.lobby.CurrentGame.Players.Add(new GamePlayer());
                        joiner = this.lobby.CurrentGame.Players[this.lobby.CurrentGame.Players.Count - 1];
                    } else {
                        joiner = this.lobby.CurrentGame.Players[gamePlayerNumber];
                    }

                    joiner.Id = this.joinRequest.PlayerId;
                    joiner.State = NetworkMessages.SlotState.State8;
                    joiner.Reason = NetworkMessages.JoinFailure.Code1;
                    joiner.Accepted = true;
                    joiner.Peer = new PeerHelper.PeerRef(this.joinRequest.Peer, true);
                    this.logger.E(string.Format("Not setting connection type for GP:{0} ({1}).", (gamePlayerNumber >= 0) ? gamePlayerNumber : this.lobby.CurrentGame.Players.Count, gamePlayerNumber));
                    this.ClearRefusals(joiner.Id);
                    this.RaiseClientEvent(ClientEvent.PlayerJoined);

                    if (this.stateChangedHandler != null) {
                        this.stateChangedHandler();
                    }
                    this.SetGameChangedFlag();
                    if (this.lobby.HasCreatedGame) {
                        this.SendLobbyGameUpdate();
                    }
                    this.SetTimeoutMode(true);
                }

                if (this.sessionVerbosity > 0) {
                    this.logger.C(string.Format("(Join1) Sending accept/reject [{0}] join message back to joining player", accept));
                }

                ((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.SendToPeer(this.joinRequest.Peer, NetworkMessages.Serialize<NetworkMessages.PlayerAction>(NetworkMessages.MessageId.Id98, response, NetworkMessages.CompressionMethod.Unreliable, (byte)0), true);
                this.ClearJoinRequest();
                return true;
            }

            // Without a peer, the request came to us as the invited side, so the answer goes back
            // over our join client's peer.
            if (!this.joinRequest.ClientId.IsValid(false)) {
                this.logger.i(string.Format("Bad join client [{0}]", this.joinRequest.ClientId));
                this.ClearJoinRequest();
                return false;
            }

            if (this.lobby.JoinClient == null || !PeerHelper.HasPeer(this.lobby.JoinClient.Peer)) {
                this.logger.i("Join client is not setup.");
                this.ClearJoinRequest();
                return false;
            }

            this.SendJoinResponseToHost(this.lobby.JoinClient.HostId, this.lobby.JoinClient.Peer, accept, busy);
            this.ClearJoinRequest();
            return this.CompleteJoin(accept, busy, null);
        }

        /// <summary>
        /// Sends our answer to a host over the game client as Id98. The code is Code1 to accept,
        /// Code6 for busy and Code4 to refuse. The send result is ignored.
        /// </summary>
        private void SendJoinResponseToHost(NetworkMessages.PlayerId host, PeerHelper.PeerRef peer, bool accept, bool busy) {
            NetworkMessages.PlayerAction response = new NetworkMessages.PlayerAction {
                Player = NetworkMessages.ToHostOrder(host),
                Target = NetworkMessages.ToHostOrder(this.loginId)
            };
            if (accept) {
                response.Reason2 = NetworkMessages.JoinFailure.Code1;
            } else if (busy) {
                response.Reason2 = NetworkMessages.JoinFailure.Code6;
            } else {
                response.Reason2 = NetworkMessages.JoinFailure.Code4;
            }

            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("(Join1) Sending accept/reject [{0}] join message back to host [{1}]", accept, host));
            }

            ((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.SendToPeer(peer, NetworkMessages.Serialize<NetworkMessages.PlayerAction>(NetworkMessages.MessageId.Id98, response, NetworkMessages.CompressionMethod.Unreliable, (byte)0), true);
        }

        /// <summary>
        /// Finishes a join that the host answered. When joining, our slot must exist and not be
        /// slot 0; it becomes State8. When invited, a new game is started with an empty host slot.
        /// The host slot then takes the host id, State1 and the join client's peer, and the join
        /// client is released. A refusal destroys the join client with Code6 (busy) or Code4.
        /// </summary>
        private bool CompleteJoin(bool accept, bool busy, PeerHelper.PeerRef fromPeer) {
            if (this.lobby.JoinClient == null) {
                this.logger.i("No join client.");
                return false;
            }

            if (!PeerHelper.HasPeer(this.lobby.JoinClient.Peer)) {
                this.logger.i("Join client is not setup");
                return false;
            }

            if (fromPeer != null && !this.lobby.JoinClient.Peer.IsSamePeer(fromPeer)) {
                this.logger.i(string.Format("JC Peer id is {0} but from peer id is {1}.", this.lobby.JoinClient.Peer, fromPeer));
            }

            if (this.lobby.HasCreatedGame) {
                this.logger.i("Should not get here.");
                return false;
            }

            if (accept) {
                int ownNumber = -1;
                if (this.lobby.IsJoiningGame) {
                    ownNumber = this.GetOwnGamePlayerNumber(false);
                    if (ownNumber < 0) {
                        if (this.sessionVerbosity > 0) {
                            this.logger.C("Could not find ourself in player list.");
                        }
                        this.DestroyJoinClient(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code2, -1));
                        return false;
                    }
                    if (ownNumber == 0) {
                        if (this.sessionVerbosity > 0) {
                            this.logger.C("Found ourself as the host in player list.");
                        }
                        this.DestroyJoinClient(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code2, -1));
                        return false;
                    }

                    GamePlayer ownPlayer = this.lobby.CurrentGame.Players[ownNumber];
                    ownPlayer.State = NetworkMessages.SlotState.State8;
                    ownPlayer.Reason = NetworkMessages.JoinFailure.Code1;
                    this.ClearRefusals(this.lobby.CurrentGame.Players[0].Id);
                    this.RaiseClientEvent(ClientEvent.PlayerJoined);
                    if (this.sessionVerbosity > 0) {
                        this.logger.C(string.Format("Joined host's game (requested) [GPN:{0}, JCP:{1}].", ownNumber, this.lobby.JoinClient.Peer));
                    }
                } else {
                    this.lobby.CurrentGame = new LobbyGame {
                        IsHost = false
                    };

                    this.lobby.IsJoiningGame = true;
                    this.lobby.GameStartTime = DateTime.UtcNow;
                    this.lobby.CurrentGame.Players.Add(new GamePlayer());

                    if (this.sessionVerbosity > 0) {
                        this.logger.C(string.Format("Joined host's game (invited) [GPN:{0}, JCP:{1}].", ownNumber, this.lobby.JoinClient.Peer));
                    }
                }

                GamePlayer host = this.lobby.CurrentGame.Players[0];

                if (!PeerHelper.HasPeer(this.lobby.JoinClient.Peer)) {
                    this.logger.i("No peer for join client.");
                    return false;
                }

                host.Id = this.lobby.JoinClient.HostId;
                host.State = NetworkMessages.SlotState.State1;
                host.Reason = NetworkMessages.JoinFailure.Code1;
                host.Peer = new PeerHelper.PeerRef(this.lobby.JoinClient.Peer, true);
                if (this.sessionVerbosity > 0) {
                    this.logger.C("Client joined.");
                }
                // The join client record is dropped without disconnecting, because its peer now
                // belongs to the host slot.
                this.lobby.JoinClient = null;
                if (this.stateChangedHandler != null) {
                    this.stateChangedHandler();
                }
                this.SetStatus("", false);
                this.SetGameChangedFlag();
                this.SetTimeoutMode(true);
                this.SendPlayerDetailsUpdate();
            } else if (busy) {
                this.DestroyJoinClient(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code6, -1));
            } else {
                this.DestroyJoinClient(this.MakeDisconnectInfo(NetworkMessages.JoinFailure.Code4, -1));
            }
            return true;
        }

        /// <summary>
        /// Clears any pending request first. Once the start has reached stage 2, the peers belong
        /// to the running game and are left alone. Otherwise, in order: the join client, each
        /// player (as host) or the host peer (as joiner), and finally every peer still on the game
        /// client.
        /// </summary>
        private void DisconnectPeers(NetworkMessages.DisconnectInfo2 reason) {
            this.ClearJoinRequest();
            if (this.lobby.StartingStage >= 2) {
                if (this.sessionVerbosity > 0) {
                    this.logger.C("Not disconnecting peers as starting a game.");
                }
                return;
            }
            this.sendLock.TryLock();
            if (this.lobby.JoinClient != null) {
                this.DestroyJoinClient(reason);
            }

            if (this.lobby.CurrentGame != null && this.lobby.CurrentGame.Players.Count > 0) {
                if (this.lobby.CurrentGame.IsHost) {
                    for (int i = 0; i < this.lobby.CurrentGame.Players.Count; i++) {
                        this.DisconnectGamePlayer(i, reason);
                    }
                } else {
                    GamePlayer host = this.lobby.CurrentGame.Players[0];
                    if (host.State == NetworkMessages.SlotState.State1 && PeerHelper.HasPeer(host.Peer)) {
                        if (this.sessionVerbosity > 0) {
                            this.logger.C("Disconnecting host peer");
                        }
                        ((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.DisconnectPeerWithData(host.Peer, DataHelpers.SerializeProto(reason, false));
                        PeerHelper.ClearPeer(host.Peer, false);
                    }
                }
            }

            if (this.GetGameClient()?.IsRunning() ?? false) {
                this.GetGameClient().DisconnectAllPeers(DataHelpers.SerializeProto(reason, false));
            }
            this.sendLock.Unlock();
        }

        /// <summary>
        /// Silently skips missing slots and slots without a peer. Otherwise it sends the serialized
        /// reason and clears the slot's peer.
        /// </summary>
        private void DisconnectGamePlayer(int playerNumber, NetworkMessages.DisconnectInfo2 reason) {
            LobbyGame game = this.lobby.CurrentGame;
            GamePlayer player = game == null ? null : ListUtil.A<GamePlayer>(game.Players, playerNumber, true);
            if (player == null) {
                return;
            }

            if (!PeerHelper.HasPeer(player.Peer)) {
                return;
            }

            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Disconnecting peer for game player {0}.", player));
            }
            ((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.DisconnectPeerWithData(player.Peer, DataHelpers.SerializeProto(reason, false));
            PeerHelper.ClearPeer(player.Peer, false);
        }

        /// <summary>
        /// Disconnects the join client's peer with the reason (listing the remaining game peers
        /// when verbose), clears it and drops the record.
        /// </summary>
        private void DestroyJoinClient(NetworkMessages.DisconnectInfo2 reason) {
            if (this.lobby.JoinClient == null) {
                this.logger.i("No join client.");
                return;
            }
            this.sendLock.TryLock();

            if (PeerHelper.HasPeer(this.lobby.JoinClient.Peer)) {
                if (this.sessionVerbosity > 0) {
                    this.logger.C("Destroying join client.");
                }

                ((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.DisconnectPeerWithData(this.lobby.JoinClient.Peer, DataHelpers.SerializeProto(reason, false));
                if (this.sessionVerbosity > 0) {
                    List<NetPeer> peers = this.GetGameClient()?.GetNetManager()?.ConnectedPeerList;
                    this.logger.C("Game peers now:");
                    if (peers != null) {
                        foreach (NetPeer netPeer in peers) {
                            this.logger.C(string.Format("    {0} at {1}.", new PeerHelper.PeerRef(netPeer), new PeerHelper.PeerAddress(netPeer)));
                        }
                    }
                }
                PeerHelper.ClearPeer(this.lobby.JoinClient.Peer, false);
            }

            this.lobby.JoinClient = null;
            // The join's punch requests end with it: a later one would link the two again, with
            // no join client to own the link.
            this.natPunchRequest = null;
            this.sendLock.Unlock();
        }

        /// <summary>
        /// True from the moment a start begins (stage 1) through the running game (stage 2), while
        /// logged in.
        /// </summary>
        public bool IsStartingOrStarted() {
            return this.UserInfo != null && this.IsLoggedIn() && this.lobby.StartingStage > 0;
        }

        /// <summary>
        /// Tells the connection provider why the start failed, ends the game, and optionally
        /// reports it to the user. It then resets the lobby game and the data timers so both lists
        /// are fetched again.
        /// </summary>
        private void AbortGameStart(bool peerProblem, bool notify) {
            if (peerProblem) {
                this.gameConnectionProvider?.Invoke(GameConnectionKind.StartFailedWithPeer);
            } else {
                this.gameConnectionProvider?.Invoke(GameConnectionKind.StartFailed);
            }
            this.EndGame();
            this.SetGameListChanged(true);
            if (notify) {
                this.SetStatus("Could not start the game.", false);
                this.RaiseClientEvent(ClientEvent.ConnectFailed);
            }

            this.LeaveLobbyGame(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.NewGameStartFailed));
            this.ResetDataTimers();
        }

        /// <summary>
        /// Only stage 1 is handled here; a stage of 0 or below aborts. A start already marked
        /// Started, or stage 2, returns without work. The host then drives the handshake while a
        /// joiner only watches the deadline.
        /// </summary>
        private void UpdateGameStart() {
            if (this.lobby.StartingStage <= 0) {
                this.logger.N(null);
                this.AbortGameStart(false, true);
                return;
            }
            if (this.lobby.StartingGame?.Started ?? false) {
                this.logger.E("Game is starting.");
                return;
            }
            if (this.lobby.StartingStage > 1) {
                this.logger.E("Game has completed starting.");
                return;
            }
            if (this.lobby.HasCreatedGame) {
                this.UpdateHostGameStart();
                return;
            }
            this.UpdateClientGameStart();
        }

        /// <summary>
        /// The host collects ready peers, which HandleStartingGameMessage queues under ReadyLock,
        /// and maps each one to a player number through the provider's PendingGame. Every second it
        /// resends StartGame to players who are not ready and a ready count to all. The game starts
        /// when every slot from 1 up is ready, and aborts after 15 seconds.
        /// </summary>
        private void UpdateHostGameStart() {
            StartingGameInfo starting = this.lobby.StartingGame;
            if (starting.AllReady) {
                starting.Started = true;
                this.MarkGameStarting();
                return;
            }
            if (DateTime.UtcNow >= starting.Deadline) {
                this.logger.i("All players are not ready.");
                this.AbortGameStart(false, true);
                return;
            }

            lock (StartingGameInfo.ReadyLock) {
                if (ListUtil.a<PeerHelper.PeerRef>(starting.ReadyPeers)) {
                    foreach (PeerHelper.PeerRef peer in starting.ReadyPeers) {
                        int playerNumber = -1;
                        int playerCount = 0;
                        MultiplayerSession2.PendingGame game = this.gameConnectionProvider?.Invoke(GameConnectionKind.Acquire);
                        if (game == null) {
                            this.logger.i("Could not get connected game.");
                            this.AbortGameStart(false, true);
                            return;
                        }
                        for (int i = 0; i < game.players.Length; i++) {
                            if (peer.IsSamePeer(game.players[i].playerRules)) {
                                playerNumber = i;
                                break;
                            }
                        }
                        playerCount = game.players.Length;
                        this.gameConnectionProvider?.Invoke(GameConnectionKind.Release);
                        if (playerNumber >= 1 && playerNumber < playerCount) {
                            if (!starting.PlayerReady[playerNumber]) {
                                starting.PlayerReady[playerNumber] = true;
                                starting.AllReady = true;
                                // AllReady is recomputed over every slot from 1 to the game's
                                // player count, so it only turns true when the last slot reports
                                // ready.
                                for (int j = 1; j < playerCount; j++) {
                                    if (!starting.PlayerReady[j]) {
                                        starting.AllReady = false;
                                    }
                                }
                                if (this.sessionVerbosity > 0) {
                                    this.logger.c(string.Format("{0}: Start > Player {1} ready (all:{2}).", this.sessionName, playerNumber, starting.AllReady));
                                }
                            }
                        } else {
                            this.logger.i(string.Format("Received ready message from unexpected player {0} (PeerId: {1}).", playerNumber, peer));
                        }
                    }
                    starting.ReadyPeers.Clear();
                }
            }
            if (!starting.AllReady && DateTime.UtcNow >= starting.NextSendTime) {
                MultiplayerSession2.PendingGame game = this.gameConnectionProvider?.Invoke(GameConnectionKind.Acquire);
                if (game == null) {
                    this.logger.S(null);
                    this.AbortGameStart(true, true);
                    return;
                }
                starting.NextSendTime = DateTime.UtcNow.AddSeconds(1d);
                // The host counts itself as ready. For example, with 3 players and one joiner
                // ready, the others are told 2 of 3.
                int readyCount = 1;
                if (this.lobby.CurrentGame.Players.Count > 1) {
                    for (int k = 1; k < this.lobby.CurrentGame.Players.Count; k++) {
                        MultiplayerSession2.GamePlayerEntry entry = game.players[k];
                        if (!PeerHelper.HasPeer(entry.playerRules)) {
                            this.logger.i("Player " + k + " has no peer");
                            this.AbortGameStart(false, true);
                            return;
                        }
                        if (!starting.PlayerReady[k]) {
                            StartGameMessage startMessage = new StartGameMessage {
                                HostId = this.loginId
                            };
                            if (startMessage != null) {
                                if (((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.SendToPeer(entry.playerRules, NetworkMessages.Serialize<StartGameMessage>(startMessage, (byte)ExternalMessageKind.StartGame, NetworkMessages.CompressionMethod.Unreliable), true) != true) {
                                    this.logger.i("Could not send message to peer " + k);
                                    this.AbortGameStart(true, true);
                                    return;
                                }
                                if (this.sessionVerbosity > 0) {
                                    this.logger.g("Send start message to player " + k + ".");
                                }
                            }
                        } else {
                            readyCount++;
                        }
                    }
                } else {
                    // A host alone in the game has no one to wait for and counts as all ready.
                    starting.AllReady = true;
                }
                // The counts travel as ushort, so 65535 or more players is treated as an error.
                if (readyCount >= 65535 || this.lobby.CurrentGame.Players.Count >= 65535) {
                    this.logger.i("Too many players.");
                    this.AbortGameStart(true, true);
                    return;
                }
                for (int l = 1; l < this.lobby.CurrentGame.Players.Count; l++) {
                    MultiplayerSession2.GamePlayerEntry entry = game.players[l];
                    StartingGameMessage info = new StartingGameMessage {
                        ReadyCount = (ushort)readyCount,
                        PlayerCount = (ushort)this.lobby.CurrentGame.Players.Count
                    };
                    ((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.SendToPeer(entry.playerRules, NetworkMessages.Serialize<StartingGameMessage>(info, (byte)ExternalMessageKind.StartingGameInfo, NetworkMessages.CompressionMethod.Unreliable), true);
                }
                this.gameConnectionProvider?.Invoke(GameConnectionKind.Release);
            }
            if (starting.AllReady) {
                starting.Started = true;
                this.MarkGameStarting();
                return;
            }
            DateTime? deadline = this.lobby.StartingGame?.Deadline;
            if (deadline.HasValue && DateTime.UtcNow >= deadline.Value) {
                this.logger.i("The game did not start on time.");
                this.AbortGameStart(false, true);
            }
        }

        /// <summary>
        /// A joiner has no steps to drive here; it only aborts when the start deadline passes.
        /// </summary>
        private void UpdateClientGameStart() {
            DateTime utcNow = DateTime.UtcNow;
            DateTime? deadline = this.lobby.StartingGame?.Deadline;
            if (deadline.HasValue && utcNow >= deadline.Value) {
                this.logger.i("The game did not start on time.");
                this.AbortGameStart(false, true);
            }
        }

        /// <summary>
        /// Moves to stage 2 (IsPlaying), which also stops DisconnectPeers. Under the lock, it
        /// records the opponents' names and user ids as the shared started-game info, or leaves it
        /// null when no opponent has a name. It then calls the connection-complete callback.
        /// </summary>
        public void MarkGameStarting() {
            if (this.sessionVerbosity > 0) {
                this.logger.g("Ready to start the game.");
            }
            this.lobby.StartingStage = 2;
            lock (startedGameLock) {
                startedGameInfo = null;
                MultiplayerSession2.UserInfo info = this.UserInfo;
                if (info != null && info.Room?.IsSetup(true) == true) {
                    LobbyGame game = this.lobby.CurrentGame;
                    if (game != null && ListUtil.B<GamePlayer>(game.Players, false) > 1) {
                        startedGameInfo = new StartedGameInfo {
                            Room = new NetworkMessages.Room(this.UserInfo.Room),
                            Names = new List<string>(),
                            UserIds = new List<ushort>()
                        };
                        for (int i = 0; i < this.lobby.CurrentGame.Players.Count; i++) {
                            GamePlayer gamePlayer = this.lobby.CurrentGame.Players[i];
                            if (!this.IsOwnPlayer(gamePlayer.Id)) {
                                PlayerEntry player = this.FindPlayer(gamePlayer.Id, (sbyte)0, true);
                                if (player != null && StringUtil.a(player.Name)) {
                                    startedGameInfo.Names.Add(player.Name);
                                    startedGameInfo.UserIds.Add(player.Id.UserId);
                                }
                            }
                        }

                        if (ListUtil.A<string>(startedGameInfo.Names)) {
                            this.logger.i("No players names.");
                            startedGameInfo = null;
                        }
                    }
                }
            }
            if (this.connectionCompleteHandler != null) {
                this.connectionCompleteHandler();
                return;
            }

            this.logger.i("No connection complete CB");
        }

        public static object GetStartedGameLock() {
            return startedGameLock;
        }

        public static StartedGameInfo GetStartedGameInfo() {
            return startedGameInfo;
        }

        public static void ClearStartedGame() {
            lock (startedGameLock) {
                startedGameInfo = null;
            }
        }

        /// <summary>
        /// For the host, a disconnect from any player in slot 1 or above during the handshake
        /// aborts the start. A joiner ignores it, and an unmatched peer is logged.
        /// </summary>
        private void OnStartingPeerDisconnected(PeerHelper.PeerRef peer) {
            if (!this.lobby.HasCreatedGame) {
                this.logger.i(string.Format("Ignoring disconnect of peer {0} (waiting for game to start).", peer));
                return;
            }
            MultiplayerSession2.PendingGame game = this.gameConnectionProvider?.Invoke(GameConnectionKind.Acquire);
            if (game == null) {
                this.logger.i("Could not get connected game.");
                return;
            }
            int playerNumber = -1;
            for (int i = 0; i < game.players.Length; i++) {
                if (peer?.IsSamePeer(game.players[i].playerRules) == true) {
                    playerNumber = i;
                    break;
                }
            }
            if (playerNumber >= 1 && playerNumber < game.players.Length) {
                this.logger.i(string.Format("Got disconnect from player {0} while waiting players to be ready.", playerNumber));
                this.AbortGameStart(true, true);
                return;
            }
            this.logger.i(string.Format("Received disconnect for unexpected player {0}.", playerNumber));
            this.gameConnectionProvider?.Invoke(GameConnectionKind.Release);
        }

        /// <summary>
        /// During a start, only Id120 packets are inspected, and Priority holds the external id.
        /// Ids 1 to 99 are left for normal handling. 100 queues the peer as ready, and 214 and the
        /// listed game ids are swallowed. Every other id falls through (false).
        /// </summary>
        public bool HandleStartingGameMessage(PeerHelper.PeerRef peer, NetworkMessages.NetworkPacket packet) {
            if (packet == null || packet.Id != NetworkMessages.MessageId.Id120) {
                return false;
            }
            byte externalId = packet.Priority;
            if (externalId == 0) {
                return false;
            }
            if (externalId < 100) {
                if (this.sessionVerbosity > 0) {
                    this.logger.e(string.Format("{0}: Start > Ignoring external program message {1} as starting the game.", this.sessionName, externalId));
                }
                return false;
            }
            switch (externalId) {
                case 100:
                    if (this.lobby.StartingGame == null) {
                        this.logger.i("No StartingGameInfo.");
                        return false;
                    }
                    lock (StartingGameInfo.ReadyLock) {
                        this.lobby.StartingGame.ReadyPeers.Add(peer);
                    }
                    return true;
                case 214:
                    if (this.sessionVerbosity > 0) {
                        this.logger.c(this.sessionName + ": Start > Ignoring MpGameMsg message as starting the game.");
                    }
                    return true;
                case 101:
                case 105:
                case 106:
                case 140:
                case 141:
                case 159:
                    if (this.sessionVerbosity > 0) {
                        this.logger.c(string.Format("{0}: Start > Ignoring PMG message ({1}) as starting the game.", this.sessionName, (ClientSession.MessageType)externalId));
                    }
                    return true;
                default:
                    if (this.sessionVerbosity > 0) {
                        this.logger.c(this.sessionName + ": Start > Got external message " + GetExternalMessageName(externalId) + " while starting the game.");
                    }
                    return false;
            }
        }

        /// <summary>
        /// A failed start destroys the lobby client and ends the game. On success, both roles leave
        /// the lobby server quietly: LogoutLocal with disconnect false sends LOGOUT and destroys
        /// the lobby client but keeps the game client and its peers for the game.
        /// </summary>
        public void OnLobbyGameStarted(bool ok) {
            if (this.sessionVerbosity > 0) {
                this.logger.g("Lobby game has started (ok:" + ok + ")...");
            }
            if (!ok) {
                if (this.lobbyClient != null) {
                    this.lobbyClient.Destroy();
                    this.lobbyClient = null;
                }
                this.EndGame();
                return;
            }
            if (this.lobby.HasCreatedGame) {
                this.LogoutLocal(false, true);
                if (this.lobbyClient != null) {
                    this.lobbyClient.Destroy();
                    this.lobbyClient = null;
                }
            } else {
                this.LogoutLocal(false, true);
                if (this.lobbyClient != null) {
                    this.lobbyClient.Destroy();
                    this.lobbyClient = null;
                }
            }
            if (this.sessionVerbosity > 0) {
                this.logger.g("Game has started [" + ok + "].");
            }
        }

        /// <summary>
        /// Forces the player list to be fetched again once the wait ends; zero or negative waits
        /// become 2 seconds.
        /// </summary>
        public void ScheduleRefresh(double numSecondsToWait) {
            this.playersReceived = false;
            if (numSecondsToWait <= 0d) {
                numSecondsToWait = 2d;
            }
            this.nextInitialDataRequest = DateTime.UtcNow.AddSeconds(numSecondsToWait);
        }

        /// <summary>
        /// Empties the players, the schedule and both invite lists, each under playersLock.
        /// </summary>
        public void ClearPlayerData() {
            lock (this.playersLock) {
                this.players.Clear();
            }
            lock (this.playersLock) {
                if (this.schedule != null) {
                    this.schedule = null;
                }
            }
            lock (this.playersLock) {
                this.invitedPlayerIds.Clear();
                this.invitingPlayerIds.Clear();
            }
        }

        /// <summary>
        /// Asks for the player list only when set up, connected and Ready. Each refusal leaves a
        /// distinct internal error code in errorMessage.
        /// </summary>
        public bool RefreshLobby() {
            if (this.UserInfo == null) {
                this.logger.i("No info");
                this.errorMessage = "Internal Error (NI)";
                return false;
            }
            if (!this.IsServerSetup()) {
                this.logger.i("Server not setup");
                this.errorMessage = "Internal Error (NS)";
                return false;
            }
            if (this.lobbyPhase != LobbyPhase.Ready) {
                this.logger.i(string.Format("State is {0}.", this.lobbyPhase));
                this.errorMessage = "Internal Error (BS)";
                return false;
            }
            return this.SendPlayersListRequest();
        }

        /// <summary>
        /// Sends Id76 for our room and switches the phase to FetchingPlayers. The games-list
        /// handler returns it to Ready once both lists have arrived.
        /// </summary>
        private bool SendPlayersListRequest() {
            if (this.debugLevel > 0) {
                this.logger.C(" Sending LIST request message to GGServer");
            }

            if (this.UserInfo == null) {
                this.logger.i("No info");
                this.errorMessage = "Internal Error (NI)";
                return false;
            }
            NetworkMessages.RoomRequest request = new NetworkMessages.RoomRequest {
                Room2 = new NetworkMessages.Room(this.UserInfo.Room)
            };

            if (!this.SendToServer(NetworkMessages.MessageId.Id76, request)) {
                this.logger.i("Could not send LIST message");
                this.errorMessage = "Error communicating with server";
                return false;
            }

            this.SetStatus("Getting list of players online...", false);

            if (this.debugLevel > 0) {
                this.logger.C("Getting player list from GGServer");
            }

            this.lobbyPhase = LobbyPhase.FetchingPlayers;
            return true;
        }

        public int GetPlayerCount() {
            return this.players.Count;
        }

        /// <summary>
        /// The which argument selects the players: 2 means only our own entry, 0 only others, and
        /// any other value any player. A mismatch returns null with a log.
        /// </summary>
        public PlayerEntry GetPlayer(int index, sbyte which = 1, bool verbose = true) {
            if (!ListUtil.A<PlayerEntry>(this.players, index, true, verbose)) {
                return null;
            }
            if (which == 2 && !this.players[index].IsOurs) {
                this.logger.i("Not our player.");
                return null;
            }
            if (which == 0 && this.players[index].IsOurs) {
                this.logger.i("Our player.");
                return null;
            }
            return this.players[index];
        }

        public int FindOwnPlayerIndex(bool verbose = true) {
            for (int i = 0; i < this.players.Count; i++) {
                if (ListUtil.A<PlayerEntry>(this.players, i, false, true) && this.players[i].IsOurs) {
                    return i;
                }
            }
            if (verbose) {
                this.logger.i("Could not find our player.");
            }
            return -1;
        }

        /// <summary>
        /// Counts players whose details are known and who are marked available. includeOurs also
        /// counts our own entry even when it is not available.
        /// </summary>
        public int CountAvailablePlayers(bool includeOurs = false) {
            if (ListUtil.A<PlayerEntry>(this.players)) {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < this.players.Count; i++) {
                if (ListUtil.A<PlayerEntry>(this.players, i, false, true) && (this.players[i].IsAvailable() || (includeOurs && this.players[i].IsOurs))) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// After recording the flag, a logged-in session publishes its status and ends any lobby
        /// game, since the player is now in a game.
        /// </summary>
        public void SetInGameFlag(bool inGame) {
            this.inGame = inGame;

            if (this.IsLoggedIn()) {
                this.SendPlayerDetailsUpdate();
                if (this.IsInGame()) {
                    this.EndGame();
                }
            }
        }

        /// <summary>
        /// Our status is Busy when a request is pending, otherwise Hosting, Joining or Available in
        /// that order. Available also needs lookingForGame with inGame false. The status is
        /// serialized and sent with From and To set to our own id.
        /// </summary>
        public bool SendPlayerDetailsUpdate() {
            if (!this.IsLoggedIn() || this.UserInfo == null || !this.sessionId.IsValid(false) || this.sessionId.UserId != this.UserInfo.UserId) {
                this.logger.i("Not logged in ok");
                return false;
            }
            PlayerStatusInfo status = new PlayerStatusInfo();

            if (this.joinRequest.Kind > JoinRequestKind.None) {
                status.Status = PlayerStatus.Busy;
            } else if (this.lobby.HasCreatedGame) {
                status.Status = PlayerStatus.Hosting;
            } else if (this.lobby.IsJoiningGame) {
                status.Status = PlayerStatus.Joining;
            } else {
                status.Status = PlayerStatus.Available;
            }

            status.Available = this.lookingForGame && !this.inGame;
            if (this.debugLevel > 0) {
                this.logger.C(string.Format(" Sending players details (status = {0})", status.Status));
            }

            if (this.UserInfo == null) {
                this.logger.i("No info anymore");
                return false;
            }

            if (!this.SendPlayerDetails(this.sessionId, DataHelpers.SerializeProto<PlayerStatusInfo>(status, true))) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps the bytes with their length in network order and sends them as Id82. It needs a
        /// valid id, a non-empty buffer and a running lobby client.
        /// </summary>
        private bool SendPlayerDetails(NetworkMessages.PlayerId playerId, byte[] buffer) {
            if (!playerId.IsValid(false) || buffer == null || buffer.Length == 0) {
                this.logger.i("Invalid Parameters");
                return false;
            }
            if (!this.IsServerSetup()) {
                this.logger.i("Server not setup");
                return false;
            }

            NetworkMessages.PlayerTransfer details = new NetworkMessages.PlayerTransfer {
                From = NetworkMessages.ToNetworkOrder(playerId),
                To = NetworkMessages.ToNetworkOrder(playerId),
                Amount = NetworkMessages.ToNetworkOrder(buffer.Length),
                Payload = buffer
            };

            if (this.debugLevel > 0) {
                this.logger.C(string.Format(" Sending PLAYERS_DETAILS message (size: {0}).", buffer?.Length));
            }

            if (!this.SendToServer(NetworkMessages.MessageId.Id82, details)) {
                this.logger.i("Could not send message.");
                return false;
            }

            return true;
        }

        public bool SendSessionRequest() {
            if (!this.IsLoggedIn() || this.UserInfo == null || !this.sessionId.IsValid(false) || this.sessionId.UserId != this.UserInfo.UserId) {
                this.logger.i("Not logged in ok");
                return false;
            }

            NetworkMessages.PlayerSession request = new NetworkMessages.PlayerSession {
                Player = NetworkMessages.ToNetworkOrder(this.sessionId)
            };
            if (!this.SendToServer(NetworkMessages.MessageId.Id86, request)) {
                this.logger.i("Could not send message.");
                return false;
            }
            return true;
        }

        public bool SendLobbyRequest() {
            if (!this.IsLoggedIn() || this.UserInfo == null || !this.sessionId.IsValid(false) || this.sessionId.UserId != this.UserInfo.UserId) {
                this.logger.i("Not logged in ok");
                return false;
            }

            NetworkMessages.PlayerStatus request = new NetworkMessages.PlayerStatus {
                Player = NetworkMessages.ToNetworkOrder(this.sessionId)
            };
            if (!this.SendToServer(NetworkMessages.MessageId.Id88, request)) {
                this.logger.i("Could not send message.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// When the entry check fails, the players can be cleared and re-requested. UpdateLobby
        /// passes a null entry with both options every 5 seconds.
        /// </summary>
        private bool UpdatePlayerOrRefresh(NetworkMessages.PlayerEntry entry, bool clearList, bool requestList) {
            if (this.CheckPlayerEntry(entry)) {
                return true;
            }

            if (clearList) {
                this.ClearPlayerData();
            }
            if (requestList) {
                this.SendPlayersListRequest();
            }
            return false;
        }

        /// <summary>
        /// The level comes from the first extra-info byte minus 65. For example, 67 gives 2. A
        /// negative result or missing bytes gives level 1.
        /// </summary>
        private void UpdatePlayerLevel(PlayerEntry player) {
            if (player == null) {
                this.logger.L(null);
                return;
            }
            player.Level = 1;
            if (ArrayUtil.B<byte>(player.ExtraInfo, false) > 0) {
                player.Level = (sbyte)(player.ExtraInfo[0] - 65);
                if (player.Level < 0) {
                    player.Level = 1;
                }
            }
        }

        /// <summary>
        /// Tells the server about a player we block, as Id100: IsVip carries BlockChat and
        /// IsBlocked carries BlockInvites. Nothing is sent when neither block is set or the player
        /// is not in the blocked list.
        /// </summary>
        private void SendBlockStatus(PlayerEntry player) {
            MultiplayerSession2.Options options = this.optionsProvider?.Invoke();
            if (options == null) {
                this.logger.S(null);
                return;
            }
            if (ListUtil.A<MultiplayerSession2.Options.BlockedPlayer>(options.BlockedPlayers)) {
                return;
            }

            MultiplayerSession2.Options.BlockedPlayer blockedPlayer = options.BlockedPlayers.Where(b => b.Is(player.Name, player.Id.UserId)).FirstOrDefault();
            if (blockedPlayer == null) {
                return;
            }

            if (!blockedPlayer.BlockChat && !blockedPlayer.BlockInvites) {
                return;
            }

            NetworkMessages.PlayerFlags flags = new NetworkMessages.PlayerFlags {
                Player = NetworkMessages.ToNetworkOrder(player.Id),
                IsVip = blockedPlayer.BlockChat,
                IsBlocked = blockedPlayer.BlockInvites
            };
            this.SendToServer(NetworkMessages.MessageId.Id100, flags);
        }

        /// <summary>
        /// The players view is only flagged when the invited list goes from empty to non-empty or
        /// back, not on every change.
        /// </summary>
        private void UpdateInvitedPlayer(NetworkMessages.PlayerId id, bool add) {
            bool hadAny;
            bool hasAny;
            lock (this.playersLock) {
                hadAny = ListUtil.a<NetworkMessages.PlayerId>(this.invitedPlayerIds);
                if (add) {
                    if (!this.invitedPlayerIds.Contains(id)) {
                        this.invitedPlayerIds.Add(id);
                    }
                } else {
                    this.invitedPlayerIds.RemoveAll(p => p.IsSame(id));
                }
                hasAny = ListUtil.a<NetworkMessages.PlayerId>(this.invitedPlayerIds);
            }
            if (hasAny != hadAny) {
                this.SetPlayersDirtyFlag();
            }
        }

        private void UpdateInvitingPlayer(NetworkMessages.PlayerId id, bool add) {
            lock (this.playersLock) {
                if (add) {
                    if (!this.invitingPlayerIds.Contains(id)) {
                        this.invitingPlayerIds.Add(id);
                        return;
                    }
                } else {
                    this.invitingPlayerIds.RemoveAll(p => p.IsSame(id));
                }
            }
        }

        /// <summary>
        /// Resolves invitedPlayerIds to players that are still known, dropping ids no longer in the
        /// list. It returns null when there are no ids.
        /// </summary>
        public List<PlayerEntry> GetInvitedPlayerList() {
            if (ListUtil.A<NetworkMessages.PlayerId>(this.invitedPlayerIds)) {
                return null;
            }
            List<PlayerEntry> list = new List<PlayerEntry>();
            foreach (NetworkMessages.PlayerId id in this.invitedPlayerIds) {
                PlayerEntry player = this.FindPlayer(id, (sbyte)0, true);
                if (player != null) {
                    list.Add(player);
                }
            }
            return list;
        }

        /// <summary>
        /// Resolves invitingPlayerIds in the same way as GetInvitedPlayerList.
        /// </summary>
        public List<PlayerEntry> GetInvitedPlayers() {
            if (ListUtil.A<NetworkMessages.PlayerId>(this.invitingPlayerIds)) {
                return null;
            }
            List<PlayerEntry> list = new List<PlayerEntry>();
            foreach (NetworkMessages.PlayerId id in this.invitingPlayerIds) {
                PlayerEntry player = this.FindPlayer(id, (sbyte)0, true);
                if (player != null) {
                    list.Add(player);
                }
            }
            return list;
        }

        public bool HasInvitedPlayers() {
            return ListUtil.a<PlayerEntry>(this.GetInvitedPlayerList());
        }

        public bool IsInvitedPlayer(NetworkMessages.PlayerId playerId) {
            List<PlayerEntry> invited = this.GetInvitedPlayers();
            if (ListUtil.A<PlayerEntry>(invited)) {
                return false;
            }

            return invited.Any(p => p.Id.IsSame(playerId));
        }

        /// <summary>
        /// Writes letters as themselves and other bytes as numbers, separated by spaces, then drops
        /// trailing zero bytes. For example, {72, 105, 0, 0} becomes "H i".
        /// </summary>
        private static string BytesToText(byte[] data) {
            if (data == null || data.Length == 0) {
                return "";
            }

            string text = "";
            foreach (byte b in data) {
                if (b >= 65 && b <= 90 || b >= 97 && b <= 122) {
                    text = text + ((char)b).ToString() + " ";
                } else {
                    text = text + b.ToString() + " ";
                }
            }

            try {
                while (text.EndsWith("0 ")) {
                    text = text.Substring(0, text.Length - 2);
                }
            } catch {
            }

            text = text.TrimEnd(' ');
            return text;
        }

        /// <summary>
        /// Returns bracketed placeholder text instead of null for bad numbers, a missing login or a
        /// wrong owner. The which argument works as in GetPlayer.
        /// </summary>
        public string GetPlayerName(int playerNumber, sbyte which) {
            if (playerNumber < 0) {
                return "(invalid player number)";
            }

            if (this.UserInfo == null || !this.IsLoggedIn()) {
                return "(logged out)";
            }

            if (playerNumber >= this.players.Count) {
                return "(bad player number)";
            }

            if (which == 2 && !this.players[playerNumber].IsOurs) {
                this.logger.i("Not our player.");
                return "(error-Nop)";
            }

            if (which == 0 && this.players[playerNumber].IsOurs) {
                this.logger.i("Our player.");
                return "(error-Op)";
            }

            return this.players[playerNumber].Name;
        }

        /// <summary>
        /// Needs both the user id and the name to match. The which argument works as in GetPlayer.
        /// </summary>
        public PlayerEntry FindPlayerByName(string name, ushort userId, sbyte which, bool verbose) {
            if (StringUtil.A(name)) {
                this.logger.L(null);
                return null;
            }
            for (int i = 0; i < this.players.Count; i++) {
                if (userId == this.players[i].Id.UserId && StringUtil.A(name, this.players[i].Name)) {
                    if (which == 2 && !this.players[i].IsOurs) {
                        this.logger.i("Not our player.");
                        return null;
                    }

                    if (which == 0 && this.players[i].IsOurs) {
                        this.logger.i("Our player.");
                        return null;
                    }
                    return this.players[i];
                }
            }

            if (verbose) {
                this.logger.i(string.Format("Player {0} ({1}) not found.", name, userId));
            }
            return null;
        }

        /// <summary>
        /// Finds the one player behind a network address. A local address matches players on our IP
        /// whose local or public port equals it. Otherwise the public IP or the STUN IP must match.
        /// Two matches are treated as ambiguous and give -1.
        /// </summary>
        public int FindPlayerIndexByAddress(PeerHelper.PeerAddress address, sbyte which, bool verbose = true) {
            if (address?.IsValid(null) != true) {
                this.logger.L(null);
                return -1;
            }
            int ownIndex = this.FindPlayerIndex(this.loginId, (sbyte)1, true);
            if (ownIndex < 0) {
                return -1;
            }

            PlayerEntry ownPlayer = this.players[ownIndex];
            if (ownPlayer.Address?.Ip == null) {
                this.logger.i("No net address for our player.");
                return -1;
            }

            int found = -1;
            for (int i = 0; i < this.players.Count; i++) {
                PlayerEntry player = this.players[i];
                if (player.Address?.Ip == null) {
                    this.logger.i(string.Format("Player {0} has no net address.", i));
                    continue;
                }

                sbyte match = 0;
                if (address.IsValidAddress(true)) {
                    if (StringUtil.A(player.Address.Ip, ownPlayer.Address.Ip) && (player.LocalPort == address.Port || player.Address.Port == address.Port)) {
                        match = 1;
                    }
                } else if (StringUtil.A(address.Ip, this.players[i].Address.Ip)) {
                    match = 2;
                } else if (StringUtil.A(address.Ip, this.players[i].StunAddress.Ip)) {
                    match = 3;
                }

                if (match <= 0) {
                    continue;
                }

                if (found >= 0) {
                    this.logger.i("Multiple players for address: " + address);
                    return -1;
                }
                found = i;
            }
            if (found < 0) {
                if (verbose) {
                    this.logger.i("Player not found for address: " + address);
                }

                return -1;
            }

            if (which == 2 && found != ownIndex) {
                this.logger.i("Not our player.");
                return -1;
            }

            if (which == 0 && found == ownIndex) {
                this.logger.i("Our player.");
                return -1;
            }
            return found;
        }

        public void ClearPlayerGameFlags() {
            foreach (PlayerEntry player in this.players) {
                player.Bubble = null;
            }
        }

        /// <summary>
        /// Removes every character in the forbidden set. For example, "Bob (x)!" becomes "Bob x".
        /// Null names, names failing the check and names of 128 or more characters are returned
        /// unchanged.
        /// </summary>
        private string StripName(string name) {
            if (name == null || StringUtil.A(name) || name.Length >= MaxPlayerNameLength) {
                this.logger.i("Invalid name");
                return name;
            }

            this.strippedName = "";
            int length = name.Length;
            string forbidden = "\"'(){}[]\\/<>,:;!@#$%^&*~`|";
            int forbiddenLength = forbidden.Length;

            for (int i = 0; i < length; i++) {
                bool skip = false;
                for (int j = 0; j < forbiddenLength; j++) {
                    if (name[i] == forbidden[j]) {
                        skip = true;
                        j = forbiddenLength;
                    }
                }

                if (!skip) {
                    this.strippedName += name[i].ToString();
                }
            }
            return this.strippedName;
        }

        /// <summary>
        /// Static switches shared by all sessions. Turning STUN off makes RequestStunAddress finish
        /// at once with no address.
        /// </summary>
        public static void SetStunEnabled(bool enabled, bool verbose = true) {
            stunEnabled = enabled;
            if (!stunEnabled & verbose) {
                Log2.LogProgress("");
                Log2.LogNotice("MPS> *** Not using STUN ***");
                Log2.LogProgress("");
            }
        }

        public static bool IsStunAllowed() {
            return stunEnabled;
        }

        public static void SetStunVerbosity(sbyte verbosity) {
            stunVerbose = verbosity > 0;
        }

        /// <summary>
        /// Despite its name, this reports the STUN verbosity flag, which gates the STUN progress
        /// logs.
        /// </summary>
        public static bool IsStunEnabled() {
            return stunVerbose;
        }

        /// <summary>
        /// Polled like the login steps. The first call starts the lookup on a background task and
        /// reports not done. Later calls report not done while it runs, false if it faulted or was
        /// cancelled, and done once it completes. After that, GetStunAddress returns the address it
        /// found.
        /// </summary>
        public bool RequestStunAddress(ushort localPort, out bool done) {
            done = true;

            if (this.stunDone) {
                return true;
            }

            if (!IsStunAllowed()) {
                this.stunDone = true;
                return true;
            }

            if (this.stunTask != null) {
                if (this.stunTask.IsFaulted || this.stunTask.IsCanceled) {
                    this.logger.i("Stun task did not completed: " + this.stunTask.Status);
                    this.stunAddress = null;
                    return false;
                }

                if (!this.stunTask.IsCompleted) {
                    if (IsStunEnabled()) {
                        this.logger.A(ref this.stunLogTime, 1d, "Still getting STUN public address...");
                    }

                    done = false;
                    return true;
                }

                this.stunTask = null;
                if (IsStunEnabled()) {
                    this.logger.C(string.Format("Finished getting STUN public address ({0}).", this.stunAddress));
                }

                this.stunDone = true;
                return true;
            }

            if (IsStunEnabled()) {
                this.logger.C("Start getting STUN public address...");
            }

            this.stunTask = Task.Run<PeerHelper.PeerAddress>(() => this.stunAddress = GetStunAddressForPort(localPort));
            done = false;
            return true;
        }

        public PeerHelper.PeerAddress GetStunAddress() {
            if (!IsStunAllowed()) {
                return null;
            }

            if (!this.stunDone) {
                this.logger.i("Did not try to get the stun address.");
                return null;
            }

            return this.stunAddress;
        }

        /// <summary>
        /// Resolves a public address for the local port and rejects invalid results, returning null
        /// when STUN is off or every server fails.
        /// </summary>
        private static PeerHelper.PeerAddress GetStunAddressForPort(ushort localPort) {
            if (!stunEnabled) {
                return null;
            }

            if (IsStunEnabled()) {
                Log2.LogInfo(string.Format("Getting STUN address for port {0}...", localPort));
            }

            string ipAddress;
            ushort port;
            if (!TryGetStunAddress(localPort, out ipAddress, out port)) {
                Log2.LogStep("Could not get STUN address");
                return null;
            }

            PeerHelper.PeerAddress address = new PeerHelper.PeerAddress(ipAddress, port);
            if (!address.IsValid(null)) {
                Log2.LogStep("STUN address is not ok: " + address);
                return null;
            }

            if (IsStunEnabled()) {
                Log2.LogWarn(string.Format("STUN address is {0}.", address));
            }
            return address;
        }

        /// <summary>
        /// Tries the STUN servers in order; the first success wins.
        /// </summary>
        private static bool TryGetStunAddress(ushort localPort, out string ipAddress, out ushort port) {
            for (int i = 0; i < stunServers.Length; i++) {
                if (TryStunServer(stunServers[i], localPort, i, out ipAddress, out port)) {
                    return true;
                }
            }

            ipAddress = null;
            port = 0;
            return false;
        }

        /// <summary>
        /// Binds a UDP socket to the given local port so the public endpoint reported is the
        /// mapping for that port. The socket is disposed on return, freeing the port again. A bind
        /// or lookup exception is logged and counts as a failure.
        /// </summary>
        private static bool TryStunServer(string stunServerAddress, ushort localPortNum, int stunServerNum, out string resultIpAddress, out ushort resultPort) {
            try {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)) {
                    socket.Bind(new IPEndPoint(IPAddress.Any, (int)localPortNum));
                    if (stunVerbose) {
                        Log2.LogWarn(string.Format("STUN> Trying to connect to STUN server ({0}:{1})...", stunServerNum, localPortNum));
                    }

                    global::Account.StunResult result = global::Account.StunClient.A(stunServerAddress, StunServerPort, socket);
                    if ((int)result.A() == 0) {
                        if (stunVerbose) {
                            Log2.LogWarn("STUN> Blocked or bad STUN server.");
                        }

                        resultIpAddress = null;
                        resultPort = 0;
                        return false;
                    }

                    IPEndPoint publicEndPoint = result.a();
                    resultIpAddress = publicEndPoint.Address.ToString();
                    resultPort = (ushort)publicEndPoint.Port;
                    if (stunVerbose) {
                        Log2.LogWarn(string.Format("STUN> Got {0} {1} ({2}).", resultIpAddress, resultPort, result?.A()));
                    }

                    return true;
                }
            } catch (Exception ex) {
                Log2.LogException(ex, null);
                resultIpAddress = null;
                resultPort = 0;
                return false;
            }
        }

        /// <summary>
        /// Returns false without UserInfo, after a logged-out or disconnected event, or after a
        /// keep-alive logout. ProcessLogin marks any session whose login has not completed as
        /// Disconnected, so Tick returns false until then. The lobby work runs before polling, so
        /// it acts on events from the previous tick.
        /// </summary>
        public bool Tick() {
            this.now = DateTime.UtcNow;
            if (this.UserInfo == null) {
                return false;
            }
            if (this.isSuspended) {
                return true;
            }
            this.UpdateLobby();
            this.ProcessLogin();
            if (this.sessionEvent == SessionEvent.LoggedOut || this.sessionEvent == SessionEvent.Disconnected) {
                return false;
            }
            if (this.lastKeepAliveTime.HasValue && this.now > this.lastKeepAliveTime.Value.AddSeconds(KeepAliveTimeoutSeconds)) {
                if (this.debugLevel > 0) {
                    if (this.lastKeepAliveTime.HasValue && this.lastKeepAliveTime.Value > DateTime.MinValue) {
                        this.logger.H(string.Format("{0}:MpS > Logging out as no messages from server in {1} seconds.", this.sessionName, (this.now - this.lastKeepAliveTime.Value).TotalSeconds));
                    } else {
                        this.logger.H(this.sessionName + ":MpS > Logging out as was disconnected.");
                    }
                }

                this.LogoutFromServer(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.NoServerMessages));
                this.Logout2();
                this.sessionEvent = SessionEvent.LoggedOut;
                return false;
            }
            this.UpdatePlayerDetails();
            this.HandleSessionEvent(this.sessionEvent);
            return true;
        }

        /// <summary>
        /// Polls both network clients, letting their callbacks run on this thread. The session
        /// event is reset to None just before, so only events raised during this poll remain.
        /// </summary>
        public void ProcessLogin() {
            if (!this.loginComplete) {
                this.SetSessionEvent(SessionEvent.Disconnected);
                return;
            }
            if (!this.IsServerSetup()) {
                this.loginComplete = false;
                this.SetSessionEvent(SessionEvent.Disconnected);
                return;
            }
            this.sessionEvent = SessionEvent.None;
            if (this.lobbyClient?.IsRunning() ?? false) {
                this.lobbyClient.PollEvents();
            }
            if (this.GetGameClient()?.IsRunning() ?? false) {
                this.GetGameClient().PollEvents();
            }
        }

        /// <summary>
        /// Until both lists arrive, it requests the missing one every 3 seconds. After that, every
        /// 0.5 seconds, each player whose details are unknown (DetailsState 0) gets an Id81 request
        /// and moves to state 1 for 5 seconds. When that time runs out without an answer, the
        /// player goes back to 0 to be asked again.
        /// </summary>
        public void UpdatePlayerDetails() {
            if (this.UserInfo == null) {
                return;
            }
            if (this.userState == UserState.LoggedOutState) {
                return;
            }
            if (!this.playersReceived || !this.gamesReceived) {
                if (this.lobbyPhase == LobbyPhase.Ready && this.now >= this.nextInitialDataRequest) {
                    if (!this.playersReceived) {
                        this.RefreshLobby();
                    } else if (!this.gamesReceived) {
                        this.RequestGamesList();
                    }
                    this.nextInitialDataRequest = this.now.AddSeconds(3d);
                    return;
                }
                if (this.debugLevel > 0) {
                    this.logger.A(ref this.logTimes[0], 1d, "Waiting to get initial data.");
                }
                return;
            }
            if (this.now < this.nextDetailsCheck) {
                return;
            }
            if (this.UserInfo == null) {
                return;
            }
            for (int i = 0; i < this.players.Count; i++) {
                PlayerEntry player = this.players[i];
                if (player.DetailsState == 0) {
                    if (this.debugLevel > 0) {
                        this.logger.H(this.sessionName + ":MpS > Need details for player " + this.GetPlayerName(i, (sbyte)1));
                    }
                    NetworkMessages.PlayerLink request = new NetworkMessages.PlayerLink {
                        Source = NetworkMessages.ToNetworkOrder(this.loginId),
                        Destination = NetworkMessages.ToNetworkOrder(player.Id)
                    };
                    if (this.SendToServer(NetworkMessages.MessageId.Id81, request)) {
                        player.DetailsState = 1;
                        player.DetailsDeadline = this.now.AddSeconds(5d);
                    }
                } else if (player.DetailsState == 1 && this.now >= player.DetailsDeadline) {
                    if (this.debugLevel > 0) {
                        this.logger.H(this.sessionName + ":MpS > No details recevied for player " + this.GetPlayerName(i, (sbyte)1));
                    }
                    player.DetailsState = 0;
                }
            }
            this.nextDetailsCheck = this.now.AddSeconds(0.5);
        }

        /// <summary>
        /// With no event, a pending request past its deadline is answered as busy. ReloadList
        /// resets the data timers so both lists are fetched again. The other events only log.
        /// </summary>
        public void HandleSessionEvent(SessionEvent newEvent) {
            if (this.UserInfo == null) {
                return;
            }
            if (newEvent == SessionEvent.Disconnected) {
                return;
            }
            if (newEvent == SessionEvent.None) {
                if (this.userState == UserState.JoinPending && this.now > this.joinRequest.Deadline) {
                    this.RespondToRequest(false, true);
                }
                return;
            }
            if (newEvent != SessionEvent.Refreshing && newEvent != SessionEvent.Connected) {
                if (newEvent == SessionEvent.ReloadList) {
                    this.logger.H("Need to reload list");
                    this.ResetDataTimers();
                    return;
                }
                if (newEvent == SessionEvent.LoggedOut && this.debugLevel > 0) {
                    this.logger.H(this.sessionName + ":MpS > LOGGED OUT");
                }
            }
        }

        internal void SetSessionEvent(SessionEvent newValue) {
            this.sessionEvent = newValue;
        }

        /// <summary>
        /// Echoes a keep-alive that names our user back as Id83 and refreshes the keep-alive time.
        /// One for another user is only logged and does not count.
        /// </summary>
        public bool HandleKeepAlive(NetworkMessages.NetworkPacket packet) {
            NetworkMessages.PlayerQuery query = NetworkMessages.ReadPayload<NetworkMessages.PlayerQuery>(packet);
            if (query == null) {
                return false;
            }
            if (this.UserInfo == null) {
                this.logger.i("Not setup");
                return false;
            }
            if (NetworkMessages.ToHostOrder(query.Sender).IsUser(this.UserInfo.UserId)) {
                NetworkMessages.PlayerQuery reply = new NetworkMessages.PlayerQuery {
                    Sender = query.Sender
                };
                if (!this.SendToServer(NetworkMessages.MessageId.Id83, reply)) {
                    this.logger.i("(" + this.sessionName + ") Could not send KEEP_ALIVE message");
                }
                this.lastKeepAliveTime = this.now;
                if (this.debugLevel >= 2) {
                    this.logger.H(string.Format("{0}:MpS > Received KEEP_ALIVE from GgServer ({1}).", this.sessionName, this.lastKeepAliveTime));
                }
                return true;
            }

            this.logger.i(string.Format("({0}) Got KEEP_ALIVE for Player {1} ({2}) ({3}).", new object[]
            {
                this.sessionName,
                NetworkMessages.ToHostOrder(query.Sender),
                query.Sender,
                this.UserInfo.UserId
            }));
            return false;
        }

        /// <summary>
        /// Static, so every session shares this lock around its serverPeer writes.
        /// </summary>
        private static readonly object serverPeerLock = new object();

        public static readonly ScreenId ScreenKey = new ScreenId("mOAV");

        private static readonly object startedGameLock = new object();

        /// <summary>
        /// Tried in this order on the standard STUN port 3478.
        /// </summary>
        private static readonly string[] stunServers = new string[]
        {
            "stun.sipgate.net",
            "stun.xten.com",
            "stun.wtfismyip.com",
            "stun.ekiga.net"
        };

        private static bool stunEnabled = true;

        private static bool stunVerbose = false;

        /// <summary>
        /// A lobby player. DetailsState 0 means the details are needed, 1 that they were requested,
        /// and 2 or more that they are known. IsAvailable and IsUnavailable both report false until
        /// the details are known.
        /// </summary>
        public class PlayerEntry {
            public NetworkMessages.PlayerId Id;
            public string Name;
            public string CountryCode;
            public string AvatarText;
            public string AvatarText2;
            public byte[] ExtraInfo;
            public bool Verified;
            public string Extra;
            public NetworkMessages.MatchInfo Match;
            public sbyte Level;
            public NetworkMessages.NamedValueList Values;
            public DeviceDetector.DeviceChar Device;
            public bool IsOurs;
            public PeerHelper.PeerAddress Address;
            public ushort LocalPort;
            public PeerHelper.PeerAddress StunAddress;
            public sbyte DetailsState;
            public DateTime DetailsDeadline;
            public SpeechBubble Bubble;
            public PlayerStatusInfo Status = new PlayerStatusInfo();

            public string Describe() {
                if (StringUtil.A(this.Name)) {
                    return "(no user name) " + this.Id.ToString();
                }
                return this.Name + " " + this.Id.ToString();
            }

            public bool IsAvailable() {
                if (this.DetailsState >= 2) {
                    return this.Status?.Available ?? false;
                }
                return false;
            }

            /// <summary>
            /// Not simply the negation of IsAvailable: both are false while the details are
            /// unknown.
            /// </summary>
            public bool IsUnavailable() {
                return this.DetailsState >= 2 && this.Status?.Available == false;
            }

            public bool IsLocal => this.IsOurs;

            public NetworkMessages.PlayerId Player => this.Id;

            /// <summary>
            /// In the lobby: known details and not away in a game.
            /// </summary>
            public bool IsInLobby() {
                return this.DetailsState >= 2 && this.Status != null && this.Status.Status != PlayerStatus.Unknown && this.Status.Status != PlayerStatus.Busy;
            }

            /// <summary>
            /// The second avatar text is preferred when it passes the check.
            /// </summary>
            public string GetAvatarText() {
                if (StringUtil.a(this.AvatarText2)) {
                    return this.AvatarText2;
                }
                return this.AvatarText;
            }

            public override string ToString() {
                return this.Describe();
            }
        }

        /// <summary>
        /// Serialized into the Id82 player-details payload; the member numbers fix the wire layout
        /// on both ends.
        /// </summary>
        [ProtoContract]
        public class PlayerStatusInfo {
            [ProtoMember(1)]
            public PlayerStatus Status;
            [ProtoMember(2)]
            public bool Available;
        }

        /// <summary>
        /// The pending join or invite. Kind None means none. Deadline drives the automatic busy
        /// refusal, and Peer is present when the request came to us directly.
        /// </summary>
        public class JoinRequest {
            public JoinRequestKind Kind;
            public string Name;
            public string CountryCode;
            public string Text;
            public DeviceDetector.DeviceChar Device;
            public NetworkMessages.PlayerId ClientId;
            public PeerHelper.PeerRef Peer;
            public NetworkMessages.PlayerId PlayerId;
            public DateTime Deadline;
        }

        /// <summary>
        /// One slot in a lobby game: slot 0 is the host. State and Reason follow the join progress,
        /// and Peer is the live connection when one exists.
        /// </summary>
        public class GamePlayer {
            public NetworkMessages.PlayerId Id;
            public NetworkMessages.SlotState State;
            public NetworkMessages.JoinFailure Reason;
            public bool Accepted;
            public DateTime? JoinedTime;
            public DateTime? LeftTime;
            public PeerHelper.PeerRef Peer;

            public GamePlayer() {
            }

            /// <summary>
            /// Copies the fields of another slot; a null source leaves the new slot empty after a
            /// log.
            /// </summary>
            public GamePlayer(GamePlayer other) {
                if (other == null) {
                    Log2.LogNoteD(null);
                    return;
                }
                DataHelpers.CopyMembers<GamePlayer>(this, other);
                this.Id = other.Id;
            }

            public override string ToString() {
                return string.Format("{0} ({1}) {2}", this.Id, this.Peer, this.State);
            }
        }

        /// <summary>
        /// The wire form of one slot inside GameDetailsMessage; State and Reason hold the enum
        /// values as sbyte.
        /// </summary>
        [ProtoContract]
        public class GamePlayerData {
            [ProtoMember(1)]
            public NetworkMessages.PlayerId Id;
            [ProtoMember(2)]
            public ushort Extra;
            [ProtoMember(3)]
            public sbyte State;
            [ProtoMember(4)]
            public sbyte Reason;
        }

        /// <summary>
        /// A game as listed or as our own copy. IsHost marks our own hosted copy, and Players keeps
        /// the host in slot 0.
        /// </summary>
        public class LobbyGame {
            public bool IsHost;
            public string Name;
            public NetworkMessages.ServerKind Kind;
            public List<GamePlayer> Players = new List<GamePlayer>();

            public LobbyGame() {
            }

            /// <summary>
            /// Creates a new list with a new GamePlayer for each slot, so JoinLobbyGame can change
            /// its copy without touching the listed game.
            /// </summary>
            public LobbyGame(LobbyGame other) {
                if (other == null) {
                    Log2.LogNoteD(null);
                    return;
                }
                this.IsHost = other.IsHost;
                this.Name = other.Name;
                this.Kind = other.Kind;
                if (other.Players != null) {
                    this.Players = new List<GamePlayer>();
                    foreach (GamePlayer player in other.Players) {
                        this.Players.Add(new GamePlayer(player));
                    }
                }
            }

            /// <summary>
            /// Returns null with a log for a negative number, a missing list or a number past the
            /// end.
            /// </summary>
            public GamePlayer GetPlayer(int playerNumber) {
                if (playerNumber < 0) {
                    Log2.LogStep("Bad player num: " + playerNumber);
                    return null;
                }
                if (this.Players == null) {
                    Log2.LogNoteR(null);
                    return null;
                }
                if (playerNumber >= this.Players.Count) {
                    Log2.LogStep(string.Format("Only {0} players (wanted: {1}).", this.Players.Count, playerNumber));
                    return null;
                }
                return this.Players[playerNumber];
            }

            public GamePlayer GetHost() {
                return this.GetPlayer(0);
            }

            public int CountPlayers() {
                if (this.Players == null) {
                    Log2.LogNoteR(null);
                    return 0;
                }
                return this.Players.Count;
            }

            public override string ToString() {
                string players = EnumNameHelper.a("Player", ListUtil.B<GamePlayer>(this.Players, false));
                return string.Format("{0} {1} {2}{3}", new object[] { this.Name, this.Kind, players, this.IsHost ? " (H)" : "" });
            }
        }

        /// <summary>
        /// The details a host sends to joiners. Players always has 16 slots, and Count in network
        /// order says how many of them are filled.
        /// </summary>
        [ProtoContract]
        public class GameDetailsMessage {
            [ProtoMember(1)]
            public string Name;
            [ProtoMember(2)]
            public sbyte Kind;
            [ProtoMember(3)]
            public ushort Count;
            [ProtoMember(4)]
            public GamePlayerData[] Players = new GamePlayerData[16];

            public GameDetailsMessage(string name) {
                this.Name = name;
            }

            public GameDetailsMessage() {
            }
        }

        /// <summary>
        /// The joiner-side connection attempt. HostId is the target, Step follows JoinClientStep,
        /// and Deadline bounds the wait for the connection. DisconnectDeadline holds the 2-second
        /// grace time once the peer is lost.
        /// </summary>
        public class JoinClientState {
            public NetworkMessages.PlayerId HostId;
            public bool Flag;
            public JoinClientStep Step;
            public DateTime Deadline;
            public PeerHelper.PeerRef Peer;
            public DateTime? DisconnectDeadline;
        }

        /// <summary>
        /// Everything the lobby is doing for this session: our game and its role flags, the start
        /// stage (0 none, 1 handshake, 2 playing), the games list and its timers, the join client,
        /// and the queued requests that UpdateLobby applies one per call.
        /// </summary>
        public class LobbyState {
            public string PendingGameName;
            public bool HasCreatedGame;
            public bool IsJoiningGame;
            public DateTime GameStartTime;
            public DateTime? MismatchTime;
            public sbyte StartingStage;
            public StartingGameInfo StartingGame;
            public bool WantGameDetails;
            public DateTime GameDetailsTime;
            public LobbyGame CurrentGame;
            public JoinClientState JoinClient;
            public bool NeedGamesList;
            public DateTime GamesListTime;
            public bool WantCreateGame;
            public bool WantJoinGame;
            public int JoinGameNumber;
            public bool WantInvite;
            public bool WantRespond;
            public bool RespondAccept;
            public bool RespondBusy;
            public bool WantStartGame;
            public bool WantEndGame;
            public DateTime? CheckTime;
            public List<LobbyGame> Games = new List<LobbyGame>();
            public List<NetworkMessages.PlayerId> SelectedPlayers = new List<NetworkMessages.PlayerId>();
            public sbyte JoinState => (sbyte)(this.IsJoiningGame ? 1 : 0);
            public bool IsHosting => this.HasCreatedGame;
            public bool IsPlaying => this.StartingStage >= 2;
            public DateTime?[] LogTimes = new DateTime?[5];
            public DateTime?[] JoinLogTimes = new DateTime?[11];
        }

        /// <summary>
        /// Created when a start begins. The deadline is 15 seconds away and the first StartGame
        /// goes out after 0.1 seconds. PlayerReady is indexed by player number for up to 16
        /// players.
        /// </summary>
        public class StartingGameInfo {
            public DateTime Deadline;
            public List<PeerHelper.PeerRef> ReadyPeers;
            public bool AllReady;
            public bool[] PlayerReady;
            public DateTime NextSendTime;
            public bool Started;

            public StartingGameInfo() {
                this.Deadline = DateTime.UtcNow.AddSeconds(15d);
                this.ReadyPeers = new List<PeerHelper.PeerRef>();
                this.AllReady = false;
                this.PlayerReady = new bool[16];
                this.NextSendTime = DateTime.UtcNow.AddSeconds(0.1);
                this.Started = false;
            }

            /// <summary>
            /// Static, so it guards the ready peers of every start, for all sessions, with one
            /// lock.
            /// </summary>
            public static readonly object ReadyLock = new object();
        }

        public class ChatEntry {
            public string Name;
            public string Text;
            public string Extra;
            public DeviceDetector.DeviceChar Device;
            public bool IsLocal;
        }

        /// <summary>
        /// Collected changes for the UI to read. Changed summarizes them, and Message and
        /// InfoMessage each hold a title and a text.
        /// </summary>
        public class PendingUiUpdates {
            public bool Changed;
            public bool ResetAll;
            public bool DataReset;
            public bool SetupChanged;
            public bool RefreshRequested;
            public bool GamesChanged;
            public bool GamesChangedDelayed;
            public bool PlayersDirty;
            public string StatusText;
            public bool StatusChanged;
            public bool StatusIsImportant;
            public bool UserDirty;
            public bool LobbyDirty;
            public bool GameChanged;
            public bool GameDirty;
            public bool ConnectionChanged;
            public bool ConnectionState;
            public bool ConnectionShowDialog;
            public bool MessageChanged;
            public bool InfoIsLocked;
            public bool InfoChanged;
            public bool Finished;
            public List<ChatEntry> ChatEntries = new List<ChatEntry>();
            public string[] Message = new string[2];
            public string[] InfoMessage = new string[2];
        }

        /// <summary>
        /// The payload of the bare external messages: just the sender's player id.
        /// </summary>
        [ProtoContract]
        public class ExternalMessage {
            [ProtoMember(1)]
            public NetworkMessages.PlayerId PlayerId;
        }

        /// <summary>
        /// Asks the game client for a NAT introduction every 0.75 seconds. Calls after the seventh
        /// request report it as finished. With updates on every tick, requests go out at about 0,
        /// 0.75, 1.5, 2.25, 3, 3.75 and 4.5 seconds. If Update is not called for more than 3
        /// seconds past the next due time, the request ends without sending.
        /// </summary>
        private class NatPunchRequest {
            private readonly string connectionText;
            private int count;
            private DateTime nextTime;

            public NatPunchRequest(string connectionText, double delay = 0d) {
                this.connectionText = connectionText;
                this.nextTime = DateTime.UtcNow;
            }

            public bool Update(MultiplayerSession session) {
                DateTime utcNow = DateTime.UtcNow;
                if (utcNow > this.nextTime.AddSeconds(3d)) {
                    return false;
                }
                if (utcNow < this.nextTime) {
                    return true;
                }
                this.nextTime = utcNow.AddSeconds(0.75);
                session.GetGameClient()?.RequestNatIntroduction(this.connectionText);
                this.count++;
                if (this.count > 6) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// A refusal record that expires when the current UTC time reaches Expiry.
        /// </summary>
        private class TimedPlayerEntry {
            public NetworkMessages.PlayerId PlayerId;
            public DateTime Expiry;

            public TimedPlayerEntry(NetworkMessages.PlayerId playerId, DateTime expiry) {
                this.PlayerId = playerId;
                this.Expiry = expiry;
            }

            public bool IsExpired() {
                return DateTime.UtcNow >= this.Expiry;
            }
        }

        /// <summary>
        /// Sent by the host to each joiner that is not ready yet; it names the host.
        /// </summary>
        [ProtoContract]
        public class StartGameMessage {
            [ProtoMember(1)]
            public NetworkMessages.PlayerId HostId;
        }

        /// <summary>
        /// Progress sent to every joiner during the start: the ready count (host included) out of
        /// the game's player count.
        /// </summary>
        [ProtoContract]
        public class StartingGameMessage {
            [ProtoMember(1)]
            public ushort ReadyCount;
            [ProtoMember(2)]
            public ushort PlayerCount;
        }

        /// <summary>
        /// Opponents of the started game, taken from the lobby player list; it excludes our own
        /// entry.
        /// </summary>
        public class StartedGameInfo {
            public NetworkMessages.Room Room;
            public List<string> Names;
            public List<ushort> UserIds;
            public List<string> PlayerNames => this.Names;
            public List<ushort> PlayerIds => this.UserIds;
        }

        public enum ReadyStatus : sbyte {
            Unknown = 0,
            Waiting = 1,
            Ready = 2,
            Started = 3,
            Failed = 4,
        }

        public enum LobbyStatus : sbyte {
            Closed = 0,
            Open = 1,
            Full = 2,
        }

        /// <summary>
        /// Negative values make Tick return false, and None means nothing happened this tick.
        /// </summary>
        public enum SessionEvent : sbyte {
            LoggedOut = -2,
            Disconnected = -1,
            None = 0,
            Refreshing = 1,
            Connected = 2,
            ReloadList = 3,
        }

        /// <summary>
        /// Ordered on purpose: comparisons at or above LoggedInState also include JoinPending.
        /// </summary>
        public enum UserState : sbyte {
            LoggedOutState = 0,
            LoggingIn = 1,
            LoggedInState = 2,
            JoinPending = 3,
        }

        public enum PlayerStatus : sbyte {
            Unknown = 0,
            Available = 1,
            Hosting = 2,
            Joining = 3,
            Busy = 4,
        }

        public delegate void StateChangedHandler();

        public delegate void ClientEventHandler(ClientEvent clientEvent);

        public delegate ClientSession.ConnectionBridge SocketFactory();

        /// <summary>
        /// The numeric order matters: HandleJoinClientDisconnect treats the steps from Start up to,
        /// but not including, Done as connecting.
        /// </summary>
        public enum JoinClientStep : int {
            Unset = 0,
            Start = 1,
            WaitingForConnection = 2,
            ConnectFailed = 3,
            Connected = 4,
            SearchFinished = 5,
            Done = 6,
        }

        public delegate bool ValidateJoinHandler(JoinRequestKind kind, string name, string countryCode, out NetworkMessages.JoinFailure failure);

        public delegate MultiplayerSession2.PendingGame GameConnectionProvider(GameConnectionKind kind);

        /// <summary>
        /// The values travel as message ids on the wire: external messages use 200 to 214 with 211
        /// not used, and 206 is the invite-for-invite kind.
        /// </summary>
        public enum ExternalMessageKind : byte {
            None = 0,
            JoinConnect1ForJoin = 200,
            JoinConnect1ForInvite = 201,
            JoinConnect2ForJoin = 202,
            JoinConnect2ForInvite = 203,
            JoinConnect3ForJoin = 204,
            JoinConnect3ForInvite = 205,
            JoinConnectInviteForInvite = 206,
            JoinConnectInviteForJoin = 207,
            JoinConnectBusy = 208,
            WantGameDetails = 209,
            GameDetails = 210,
            StartGame = 212,
            StartingGameInfo = 213,
            MpGameMsg = 214,
        }

        /// <summary>
        /// Tests of "greater than None" treat any kind of request as pending.
        /// </summary>
        public enum JoinRequestKind : sbyte {
            None = 0,
            Invite = 1,
            Join = 2,
        }

        /// <summary>
        /// The aliases share their values, so a handler cannot tell, for example, PlayerJoined from
        /// AllConnected.
        /// </summary>
        public enum ClientEvent : sbyte {
            LoggedIn = 0,
            LoggedOut = 1,
            PlayerConnected = 2,
            PlayerDisconnected = 3,
            JoinRequestSent = 4,
            PlayerJoined = 5,
            ConnectFailed = 6,
            GameStarted = 7,
            ForceLogout = 8,
            ChatIn = 9,
            JustLoggedOut = LoggedOut,
            AllConnected = PlayerJoined,
            GameAborted = ConnectFailed,
            GameStarting = GameStarted,
        }

        /// <summary>
        /// Only Ready allows lobby requests. FetchingPlayers is entered by the players-list request
        /// and left once both lists have arrived.
        /// </summary>
        public enum LobbyPhase : sbyte {
            Uninitialized = 0,
            Idle = 1,
            LoggingIn = 2,
            FetchingPlayers = 3,
            Ready = 4,
        }

        public delegate void LoginResultHandler(bool loggedOut);

        public delegate void GameStartedHandler(int playerNumber, string name, string text, sbyte? group, bool flag);

        public delegate void ConnectionCompleteHandler();

        /// <summary>
        /// The aliases share values: Existing is Acquire, Cancel is StartFailed and Abort is
        /// StartFailedWithPeer.
        /// </summary>
        public enum GameConnectionKind : sbyte {
            None = 0,
            Acquire = 1,
            StartFailed = 2,
            StartFailedWithPeer = 3,
            Release = 4,
            Create = 5,
            Existing = Acquire,
            Cancel = StartFailed,
            Abort = StartFailedWithPeer,
        }

        /// <summary>
        /// The values from Reset to Done must stay consecutive, because RunLoginStep advances with
        /// ++. Error sits outside that range so it cannot be reached by advancing.
        /// </summary>
        private enum LoginStep : int {
            Unset = 0,
            Reset = 1,
            CheckParameters = 2,
            CreateClients = 3,
            StartConnecting = 4,
            WaitForConnection = 5,
            SendInitRequest = 6,
            WaitForInitResponse = 7,
            SendLogin = 8,
            WaitForLogin = 9,
            Finish = 10,
            Done = 11,
            Error = 99,
        }
    }
}
