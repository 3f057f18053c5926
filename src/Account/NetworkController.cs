/*
 * Runs the client side of a multiplayer lobby login and hand-off to a game. It owns one
 * LoginSession worker together with a message panel and a chat panel, builds all three on demand
 * and tears them down together. Session and UI callbacks mostly just set flags, queue chat lines
 * or client events, or record a pending action, often under the sync lock. Update is called
 * repeatedly and consumes that state in a fixed priority order; most steps return straight away,
 * so later steps wait for a later call. The thread reference and threadCreated are kept in step by
 * CreateThread and DestroyThread, and several paths log an internal error when the two disagree.
 */
namespace Account
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Boards;
    using App.Cameras;
    using App.Core;
    using App.Menus;
    using App.Widgets;
    using Engine;
    using Game;
    using Utilities;

    public partial class NetworkController
    {
        private readonly DisplayProfile display;
        internal readonly LaunchManager Modules;
        internal readonly AvatarTextures Resources;
        private readonly MultiplayerSession2 session;
        private readonly TextRenderer textRenderer;
        private readonly WindowManager windows;
        private readonly NetworkOptionsController networkOptions;
        private readonly string gameName;
        private readonly float gameVersion;
        private readonly string logName;
        private readonly ActionIds actionIds;
        /// <summary>
        /// Kept as a uint and cast back to ScreenId in OnLobbyResult, where it is compared with the
        /// active screen.
        /// </summary>
        private readonly uint lobbyScreenId;
        /// <summary>
        /// Client events added by AddPendingMessage under the sync lock and drained oldest first by
        /// FlushPendingMessages near the start of every Update.
        /// </summary>
        private readonly List<MultiplayerSession.ClientEvent> pendingEvents;
        /// <summary>
        /// Index 0 records that a Level3 server notice was shown and index 1 that a Level5 notice
        /// was. Nothing here clears them, so each of those notices appears at most once per
        /// controller.
        /// </summary>
        private readonly bool[] noticesShown;
        private readonly MultiplayerSession2.PreGameProvider preGameProvider;
        private readonly MultiplayerSession2.StateChangeHandler stateChangeHandler;
        private readonly MultiplayerSession2.TextCallback versionTooOldCallback;
        private readonly MultiplayerSession2.ReadyCheck readyCheck;
        private readonly MultiplayerSession2.LeaveHandler leaveHandler;
        private readonly MultiplayerSession2.ReleaseCallback releaseCallback;
        private readonly ChatSession.ChatTextLoader chatTextLoader;
        private readonly MultiplayerSession2.ActionCallback actionCallback;
        private readonly MultiplayerSession2.CanStartCheck canStartCheck;
        internal readonly MultiplayerSession2.OptionsProvider OptionsProvider;
        private readonly Logger2 log;
        private readonly Logger2.LogSink logSink;
        /// <summary>
        /// Set by MarkStateDirty. Update's state-change block runs while this is true and both a
        /// thread and a lobby session exist, then clears it.
        /// </summary>
        private bool stateChanged;
        /// <summary>
        /// Set together with lastErrorText under the sync lock when MarkStateDirty finds the thread
        /// in LoginFailed. Update then shows the Login Failed dialog and clears it.
        /// </summary>
        private bool loginFailed;
        private bool connectionClosed;
        /// <summary>
        /// 0 after any reset; 1 once OnConnectionComplete runs, which makes Update try to start the
        /// game; 2 after TryStartGame accepts; 3 after NotifyGameStarted(true). All writes take the
        /// sync lock.
        /// </summary>
        private sbyte connectionState;
        private bool autoLoginPending;
        /// <summary>
        /// Local-clock time (DateTime.Now) after which a pending auto-login may run. Update pushes
        /// it back by 0.5 s while a dialog is open.
        /// </summary>
        private DateTime? autoLoginTime;
        private bool loginRequested;
        private bool logoutRequested;
        /// <summary>
        /// 1 from RequestConnect and 2 from RequestDisconnect. Update runs the matching handler
        /// under the lock and resets the field to 0, so a newer request overwrites one that has not
        /// yet been handled.
        /// </summary>
        private sbyte pendingLobbyAction;
        /// <summary>
        /// Must agree with whether thread is non-null. CreateThread sets it after building the
        /// worker, and DestroyThread clears it before shutting the worker down.
        /// </summary>
        private bool threadCreated;
        private DateTime? portRetryTime;
        private bool portRetryPending;
        private bool portMapped;
        private bool portMappingStarted;
        /// <summary>
        /// UTC deadlines set by OnLobbyResult to one and two seconds ahead. Update sends the
        /// session request and the lobby request once each deadline passes, then clears it so each
        /// is sent only once.
        /// </summary>
        private DateTime? sessionRequestTime;
        private DateTime? lobbyRequestTime;
        private ScreenId homeScreen;
        /// <summary>
        /// Taken from the lobby session's system news text when a login fails or the thread is
        /// destroyed, and used as the body of the Login Failed dialog.
        /// </summary>
        private string lastErrorText;
        /// <summary>
        /// Lobby news lines rotated on a button by UpdateChatAnimation. ChatStep 0 means the
        /// current line still has to be put on the button, ChatIndex selects the line, and
        /// ChatTimer drives the fade in and out.
        /// </summary>
        internal List<string> ChatTexts;
        internal int ChatStep;
        internal int ChatIndex;
        internal float ChatTimer;
        /// <summary>
        /// Set when the thread reaches LoggedIn. Update opens the chat once the session knows the
        /// local player's index, then clears it.
        /// </summary>
        private bool chatSetupPending;
        /// <summary>
        /// Gates login in Update: while false and a login is wanted, the STUN step runs and returns
        /// before any login can start. Reset clears it, so the next login checks again.
        /// </summary>
        private bool stunChecked;
        /// <summary>
        /// Written by UpdateLobbyFlags from the display's background state and by SetGameFlag.
        /// FilterMessage reads it to decide whether attention should be requested.
        /// </summary>
        private bool inBackground;
        private bool attentionPending;
        private PortMapper.PortMapResult? portMapResult;
        /// <summary>
        /// Set by SetPendingLogin. Update hands it to OnLobbyResult once and then clears it;
        /// starting a game clears it without using it.
        /// </summary>
        private bool? pendingLobbyResult;
        private MatchSession match;
        private ChatPanel chat;
        private sbyte loginOption1;
        private sbyte loginOption2;
        private sbyte loginOption3;
        private sbyte panelLogLevel;
        private sbyte chatLogLevel;
        private sbyte reservedLogLevel;
        private sbyte loginOption4;
        private sbyte loginOption5;
        private sbyte debugLevel;
        private MessagePanel messagePanel;
        internal App.Menus.LoginSession thread;
        /// <summary>
        /// Tick interval in seconds passed to the worker in CreateThread.
        /// </summary>
        private const double ThreadInterval = 0.01;
        private const double ConnectTimeout = 30d;
        /// <summary>
        /// Created lazily by EnqueueChat and set back to null by FlushChatQueue when it empties, so
        /// null means no chat line is waiting.
        /// </summary>
        private Queue<PendingChatMessage> pendingChat;
        public const string ChatTextsEncodingTag = "GG_CHAT_TEXTS_ENC_V100";
        /// <summary>
        /// Copy of the blocked-player list taken by OpenBlockedPlayers; OnBlockedPlayersClosed
        /// compares against it to find what the menu changed.
        /// </summary>
        private MultiplayerSession2.Options.BlockedPlayer[] blockedPlayersSnapshot;
        internal ChatPanel GetChatWindow()
        {
            return this.chat;
        }
        internal WindowManager GetMenu()
        {
            return this.windows;
        }
        public DisplayProfile GetDisplay() => this.display;
        public bool H() => this.ThreadExists();
        private readonly DateTime?[] timers = new DateTime?[3];
        /// <summary>
        /// Guards the fields written by callbacks (connection state, pending lobby action and
        /// result, queued chat and events, login-failure details) against Update reading them at
        /// the same time.
        /// </summary>
        private readonly object sync = new object();
        public NetworkController(DisplayProfile display, LaunchManager modules, ActionIds actionIds, AvatarTextures resources, string gameName, float gameVersion, string logName, MultiplayerSession2 session, TextRenderer textRenderer, WindowManager windows, NetworkOptionsController networkOptions, MultiplayerSession2.OptionsProvider optionsProvider, MultiplayerSession2.PreGameProvider preGameProvider, MultiplayerSession2.StateChangeHandler stateChangeHandler, MultiplayerSession2.TextCallback versionTooOldCallback, MultiplayerSession2.ReadyCheck readyCheck, MultiplayerSession2.LeaveHandler leaveHandler, MultiplayerSession2.ReleaseCallback releaseCallback, ScreenId homeScreen, ScreenId lobbyScreen, ChatSession.ChatTextLoader chatTextLoader, MultiplayerSession2.ActionCallback actionCallback, MultiplayerSession2.CanStartCheck canStartCheck, Logger2.LogSink logSink)
        {
            // Created first so the asserts below can report through it. Only display, modules,
            // textRenderer and windows are asserted; the other references and callbacks may be
            // null and are checked where they are used.
            this.log = new Logger2(logName + ":NC", logSink, "NetworkControl::", 0, false);
            this.logSink = logSink;
            this.display = display;
            this.log.Assert(this.display != null, "No program");
            this.Modules = modules;
            this.log.Assert(this.Modules != null, "No modules");
            this.actionIds = actionIds;
            this.Resources = resources;
            this.session = session;
            this.textRenderer = textRenderer;
            this.log.Assert(this.textRenderer != null, "No font");
            this.windows = windows;
            this.log.Assert(this.windows != null, "No mwin");
            this.networkOptions = networkOptions;
            this.gameName = gameName;
            this.gameVersion = gameVersion;
            this.logName = logName;
            this.ChatTexts = new List<string>();
            this.stunChecked = false;
            this.pendingEvents = new List<MultiplayerSession.ClientEvent>();
            this.noticesShown = new bool[2];
            this.homeScreen = homeScreen;
            this.lobbyScreenId = (uint) lobbyScreen;
            this.OptionsProvider = optionsProvider;
            this.preGameProvider = preGameProvider;
            this.stateChangeHandler = stateChangeHandler;
            this.versionTooOldCallback = versionTooOldCallback;
            this.readyCheck = readyCheck;
            this.leaveHandler = leaveHandler;
            this.releaseCallback = releaseCallback;
            this.chatTextLoader = chatTextLoader;
            this.actionCallback = actionCallback;
            this.canStartCheck = canStartCheck;
        }

        /// <summary>
        /// Values are stored and read only when a thread, message panel or chat panel is built, so
        /// a change takes effect at the next CreateThread, not on objects that already exist.
        /// </summary>
        public void SetThreadOptions(sbyte option1, sbyte option2, sbyte option3, sbyte panelLevel, sbyte chatLevel, sbyte reservedLevel, sbyte option4, sbyte option5, sbyte debug)
        {
            this.loginOption1 = option1;
            this.loginOption2 = option2;
            this.loginOption3 = option3;
            this.panelLogLevel = panelLevel;
            this.chatLogLevel = chatLevel;
            this.reservedLogLevel = reservedLevel;
            this.loginOption4 = option4;
            this.loginOption5 = option5;
            this.debugLevel = debug;
        }

        /// <summary>
        /// Returns true when a usable thread exists afterwards, reusing the current one or building
        /// a new one through CreateThread.
        /// </summary>
        private bool EnsureThread(string caller)
        {
            // A thread object whose worker reports it was never created is discarded here, so the
            // line below builds a fresh one instead of keeping a dead worker.
            if (this.thread != null && !((IWorker) this.thread).IsCreated())
            {
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug("Deleting thread as not created");
                }

                this.DestroyThread(caller, false);
            }

            return this.thread != null || this.CreateThread(caller);
        }

        /// <summary>
        /// Builds the login worker, then the message panel bound to its lobby session, then the
        /// chat panel, so after a true result all three exist together.
        /// </summary>
        private bool CreateThread(string caller)
        {
            // Either guard makes a second call fail without touching the existing thread;
            // EnsureThread only calls this when thread is null.
            if (this.threadCreated)
            {
                this.log.LogError("Thread already created (" + caller + ")");
                return false;
            }

            if (this.thread != null)
            {
                this.log.LogError("Thread already exists (" + caller + ")");
                return false;
            }

            // A panel or chat left from an earlier thread is released first, since the new ones
            // are bound to the new thread's session.
            if (this.messagePanel != null)
            {
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug("Deleting MPSI pre create thread. (" + caller + ")");
                }

                this.messagePanel.Close();
                this.messagePanel = null;
            }

            if (this.chat != null)
            {
                this.chat.ReleaseResources();
                this.chat = null;
            }

            this.lastErrorText = null;
            // The worker receives this controller as its owner, the values from SetThreadOptions,
            // and the options, action and can-start callbacks.
            this.thread = new App.Menus.LoginSession(this.display, this, this.logName + ":NCT", this.loginOption5, this.loginOption4, this.loginOption1, this.loginOption2, this.loginOption3, true, this.OptionsProvider, this.actionCallback, this.canStartCheck, this.logSink);
            if (this.thread == null)
            {
                this.log.LogError("Create thread failed (" + caller + ")");
                return false;
            }

            this.threadCreated = true;
            this.thread.SetLabel(null);
            ((IWorker) this.thread).SetInterval(NetworkController.ThreadInterval);
            if (this.debugLevel > 0)
            {
                this.log.LogDebug("Thread created by (" + caller + ")");
            }

            if (this.debugLevel > 0)
            {
                this.log.LogDebug("Creating MPSI (" + caller + ")");
            }

            // Bound to the session the new worker returns from GetMps; if this fails, the
            // half-built thread is destroyed without a logout.
            this.messagePanel = new MessagePanel(this.display, this.Modules, this.thread.GetMps(), this, this.logName + ":MPSI", this.panelLogLevel);
            if (this.messagePanel == null)
            {
                this.log.LogError("MPSI created failed (" + caller + ")");
                this.DestroyThread(caller, false);
                return false;
            }

            this.CreateChat();
            return true;
        }

        /// <summary>
        /// Tears down the worker, message panel and chat, optionally logging out first. The two
        /// guards make a second call a logged no-op, so callers may call it whenever they are
        /// unsure.
        /// </summary>
        private void DestroyThread(string caller, bool logout)
        {
            if (!this.threadCreated)
            {
                this.log.LogError("Thread not created (" + caller + ")");
                return;
            }

            if (this.thread == null)
            {
                this.log.LogError("Thread does not exist (" + caller + ")");
                return;
            }

            // Read while the thread and its session are still in place, so the text survives the
            // teardown below and can be shown after a failed login.
            if (this.GetLobbySession() != null)
            {
                this.lastErrorText = this.GetLobbySession().GetSystemNewsText();
            }

            if (logout)
            {
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug("Logging out as destroying thread.");
                }

                // The logout goes out before the session is released and ticking stops, because
                // both need the running worker.
                this.thread.Logout(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.ThreadShutdown));
            }

            this.thread.ReleaseMps();
            this.thread.StopTicking();
            if (this.messagePanel != null)
            {
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug("Deleting MPSI pre destroy thread. (" + caller + ")");
                }

                this.messagePanel.Close();
                this.messagePanel = null;
            }

            if (this.chat != null)
            {
                this.chat.ReleaseResources();
                this.chat = null;
            }

            // threadCreated is cleared before Shutdown and thread is set to null after it, leaving
            // the pair in the agreed null/false state.
            this.threadCreated = false;
            ((IWorker) this.thread).Shutdown();
            this.thread = null;
            if (this.debugLevel > 0)
            {
                this.log.LogDebug("Thread destroyed by (" + caller + ")");
            }

            // The network page is redrawn, the multiplayer session is asked to leave only on a
            // logout, and the leave handler is told the user is not logged in and there is no
            // panel.
            this.networkOptions?.GetNetworkPage()?.Invalidate(true);
            if (this.session != null && logout)
            {
                this.session.RequestLeave();
            }

            this.leaveHandler?.Invoke(false, null, false);
        }

        internal MultiplayerSession2 GetMultiplayer()
        {
            if (this.session == null)
            {
                this.log.LogMissing(null);
                return null;
            }

            return this.session;
        }

        public MultiplayerSession GetLobbySession()
        {
            if (this.thread != null)
            {
                return this.thread.GetMps();
            }

            return null;
        }

        public MessagePanel GetMpsiUi()
        {
            return this.messagePanel;
        }

        internal MatchSession GetMatchSession()
        {
            return this.match;
        }

        /// <summary>
        /// Called when the login worker's state moves on; the flag is handled on the next Update. A
        /// LoginFailed state also captures the error text for the failure dialog.
        /// </summary>
        internal void MarkStateDirty()
        {
            this.stateChanged = true;
            if (this.thread != null && this.thread.GetState() == App.Menus.LoginSession.LoginState.LoginFailed)
            {
                lock (this.sync)
                {
                    if (this.GetLobbySession() != null)
                    {
                        this.lastErrorText = this.GetLobbySession().GetSystemNewsText();
                    }

                    this.loginFailed = true;
                }
            }
        }

        /// <summary>
        /// Only sets a flag. On its next call Update destroys the thread with a logout, resets the
        /// connection state and schedules an auto-login if the options ask for one.
        /// </summary>
        public void OnConnectionClosed()
        {
            if (this.debugLevel > 0)
            {
                this.log.LogDebug("ConnectionWasClosed");
            }

            this.connectionClosed = true;
        }

        /// <summary>
        /// Moves the connection state to 1 under the lock; Update then tries to start the pending
        /// game.
        /// </summary>
        public void OnConnectionComplete()
        {
            lock (this.sync)
            {
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug("Connection Complete.");
                }

                this.connectionState = 1;
            }
        }

        internal bool HasChatTexts()
        {
            return ListUtil.Count<string>(this.ChatTexts, false) > 0;
        }

        /// <summary>
        /// Runs each frame for the news button. A line is put on the button when ChatStep is 0,
        /// then, with more than one line, the timer fades it in and out and moves on to the next
        /// line.
        /// </summary>
        internal void UpdateChatAnimation(Button button)
        {
            if (this.ChatTexts.Count > 0 && button != null)
            {
                if (this.ChatStep == 0)
                {
                    if (this.windows?.IsDarkTheme() == false)
                    {
                        button.SetTextureName("Black2");
                    }

                    button.SetTextScale(0.6f);
                    if (this.ChatTexts.Count > 1)
                    {
                        button.SetTextAlpha(1f);
                    }
                    else
                    {
                        button.SetTextAlpha(0f);
                    }

                    button.SetCaption(this.ChatTexts[this.ChatIndex]);
                    this.ChatStep = 1;
                }

                if (this.ChatTexts.Count > 1)
                {
                    // The timer grows by 1.6 times the frame time, so it reaches the 8 that ends a
                    // line after frame times summing to 5. Below 1.5 the text is hidden; from 1.5
                    // to 2 alpha ramps as (t - 1.5) * 2, so t = 1.75 gives 0.5; it then holds at 1
                    // until 7.5.
                    this.ChatTimer += 1.6f * this.display.FrameTime;
                    var alpha = 0f;
                    if (this.ChatTimer < 1.5)
                    {
                        alpha = 0f;
                    }
                    else if (this.ChatTimer >= 1.5f && this.ChatTimer < 2f)
                    {
                        alpha = (this.ChatTimer - 1.5f) * 2f;
                    }
                    else if (this.ChatTimer < 7.5f)
                    {
                        alpha = 1f;
                    }
                    else if (this.ChatTimer < 8f)
                    {
                        alpha = (8f - this.ChatTimer) * 0.5f;
                    }

                    // The dark theme shows text at up to 0.9 alpha and the light theme at up to
                    // 0.6, so a fade value of 0.5 becomes 0.45 or 0.3.
                    if (this.windows?.IsDarkTheme() == true)
                    {
                        button.SetTextAlpha(0.9f * alpha);
                    }
                    else
                    {
                        button.SetTextAlpha(0.6f * alpha);
                    }

                    // Moving past the last line wraps the index to 0. If DebugSettings.Pass()
                    // returns true at that point, the texts are cleared, the button's caption and
                    // styling are reset and the match's chat is hidden, which ends the rotation.
                    if (this.ChatTimer >= 8f)
                    {
                        this.ChatIndex++;
                        if (this.ChatIndex >= this.ChatTexts.Count)
                        {
                            this.ChatIndex = 0;
                            if (DebugSettings.Pass())
                            {
                                this.ChatTexts.Clear();
                                button.SetCaption(string.Empty);
                                button.SetTextScale(0.7f);
                                button.SetTextAlpha(0.8f);
                                this.match?.SetChatVisible(false, false);
                            }
                        }

                        this.ChatTimer = 0f;
                        this.ChatStep = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when a chat panel exists and it takes the bubble event; otherwise the
        /// caller handles the button itself.
        /// </summary>
        public bool TryShowChatText(Button button, Button.ButtonSnapshot snapshot)
        {
            if (this.chat != null && this.chat.RouteBubbleEvent(button, snapshot))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// With no ready check supplied, exit is allowed and the missing callback is logged.
        /// </summary>
        public bool CanExit()
        {
            if (this.readyCheck == null)
            {
                this.log.LogMissing(null);
                return true;
            }

            return this.readyCheck();
        }

        /// <summary>
        /// A login waits while a logout is pending, and needs options with a usable port.
        /// </summary>
        private bool CanLogin()
        {
            if (this.logoutRequested)
            {
                return false;
            }

            var options = this.GetOptions(true);
            if (options == null)
            {
                return false;
            }

            // MinPortNumber itself is rejected as well; the port must be strictly above it.
            if (options.PortNum <= MultiplayerSession.MinPortNumber)
            {
                this.log.LogError("Bad port num: " + options.PortNum.ToString());
                return false;
            }

            return true;
        }

        public void InvokeShutdown()
        {
            if (this.releaseCallback == null)
            {
                this.log.LogMissing(null);
                return;
            }

            this.releaseCallback();
        }

        /// <summary>
        /// Always returns true. The login itself starts in a later Update that sees loginRequested.
        /// </summary>
        private bool PrepareLogin()
        {
            this.RefreshMpsiView();
            this.RequestLogin();
            return true;
        }

        /// <summary>
        /// Clears any earlier connection state and flags a manual login. Update starts it only
        /// after the STUN step and CanLogin pass, and always returns true.
        /// </summary>
        public bool RequestLogin()
        {
            lock (this.sync)
            {
                this.connectionState = 0;
            }

            this.loginRequested = true;
            return true;
        }

        public bool IsThreadLoggedIn()
        {
            if (this.thread == null)
            {
                return false;
            }

            return this.thread.IsLoggedIn();
        }

        public bool ThreadExists()
        {
            if (this.thread == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the next Update to log out and cancels any login or auto-login that has not started
        /// yet, so the logout is not followed by a fresh login.
        /// </summary>
        public void ResetSession()
        {
            this.logoutRequested = true;
            this.loginRequested = false;
            this.autoLoginPending = false;
            lock (this.sync)
            {
                this.connectionState = 0;
            }

            this.match?.Reset();
        }

        /// <summary>
        /// Writes the port into the current options object when there is one, and resets the
        /// port-mapping fields in either case.
        /// </summary>
        public void SetPort(ushort port)
        {
            if (this.OptionsProvider?.Invoke() != null)
            {
                this.OptionsProvider.Invoke().PortNum = port;
            }

            this.portMapped = false;
            this.portRetryTime = null;
            this.portMappingStarted = false;
            this.portRetryPending = false;
            if (this.debugLevel > 0)
            {
                this.log.LogDebug("Using port " + port.ToString() + ".");
            }
        }

        /// <summary>
        /// Stores the match, lets RefreshMpsiView hide the message panel in its favour, and queues
        /// a login for the next Update.
        /// </summary>
        internal bool AttachMatchSession(MatchSession matchSession)
        {
            this.match = matchSession;
            this.RefreshMpsiView();
            if (!this.PrepareLogin())
            {
                this.LeaveLobby(WindowManager.DialogResult.No);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the renderer, window manager and join-request flag into the message panel state,
        /// lays the panel out, and shows it only when no match is attached. The leave handler hears
        /// whether the user is logged in and whether the panel is hidden.
        /// </summary>
        public void RefreshMpsiView()
        {
            MessagePanel.PanelState state = this.messagePanel?.GetState();
            if (state == null)
            {
                return;
            }

            state.textPainter = this.textRenderer;
            state.window = this.windows;
            state.IsJoinRequest = this.OptionsProvider?.Invoke() != null ? this.OptionsProvider.Invoke().ShowNumberOnline : false;
            if (this.match != null)
            {
                this.LayoutMessagePanel();
                this.messagePanel.SetVisible(false);
                this.leaveHandler?.Invoke(this.thread?.GetState() == App.Menus.LoginSession.LoginState.LoggedIn, this.messagePanel, true);
            }
            else
            {
                this.LayoutMessagePanel();
                this.messagePanel.SetVisible(true);
                this.messagePanel.SetShowing(true, false);
                this.leaveHandler?.Invoke(this.thread?.GetState() == App.Menus.LoginSession.LoginState.LoggedIn, this.messagePanel, false);
            }

            // Only with a thread, because ApplyUserInfo logs an error and fails without one.
            if (this.thread != null)
            {
                this.ApplyUserInfo();
            }

            this.messagePanel.UpdateLayout();
            this.match?.SetChatVisible(false, false);
        }

        /// <summary>
        /// Sizes and places the message panel for the current device layout and theme. The panel
        /// sits 5 units from the left edge, and its spacing is the screen height less a 5-unit
        /// margin.
        /// </summary>
        private void LayoutMessagePanel()
        {
            MessagePanel.PanelState state = this.messagePanel?.GetState();
            if (state == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            WindowManager menu = this.GetMenu();
            if (menu == null)
            {
                Log2.LogNoteH(null);
                return;
            }

            WindowManager.DialogListItem size = this.GetMenu().GetMessagePanelSize();
            var width = size.Width;
            var height = size.Height;
            this.display.ScaleWidth(ref width);
            var left = 5f;
            var bottomMargin = 5f;
            // Phone and tablet checks run independently, so if both report true their factors
            // multiply. Example: a width of 400 after ScaleWidth on a tablet becomes 320, giving
            // LeftEdge 5 and RightEdge 325.
            if (this.display.IsPhoneLayout(DisplayProfile.Layout.Unset))
            {
                width *= 0.8f;
                height *= 0.8f;
            }

            if (this.display.IsTabletLayout(DisplayProfile.Layout.Unset))
            {
                width *= 0.8f;
                height *= 0.85f;
            }

            state.PanelSize = new Size(width, height);
            state.LeftEdge = left;
            state.RightEdge = state.LeftEdge + width;
            state.spacing = this.display.Screen.GetBounds().Height - bottomMargin;
            state.IsInvite = false;
            state.maxHeight = 1f;
            if (menu.IsDarkTheme())
            {
                state.baseColour = new ColourRGBA(0.1f, 0.1f, 0.1f, 1f);
            }
            else if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                state.baseColour = new ColourRGBA(0.9f, 0.9f, 0.9f, 1f);
            }
            else
            {
                state.baseColour = new ColourRGBA(0.7f, 0.6f, 0.4f, 1f);
            }

            var offsetScales = new[] { 1f, 1f, 1f, 1f, 1f };
            state.screenOffset = new Microsoft.Xna.Framework.Vector2(menu.GetOffset() * offsetScales[(int) this.display.GetLayout(DisplayProfile.Layout.Unset)]);
            Microsoft.Xna.Framework.Vector2 styleOffset;
            ColourRGBA styleColour;
            // A "Main"/"Buttons" style, when the menu defines one, replaces both the offset and
            // the colour chosen above.
            if (menu.TryGetStyle("Main", "Buttons", out styleOffset, out styleColour))
            {
                state.screenOffset = styleOffset;
                state.baseColour = styleColour;
            }

            state.isReady = false;
            // The layout value indexes this table: layout 0 scales the panel by 0.7 and every
            // other entry by 1.
            var scaleFactors = new[] { 0.7f, 1f, 1f, 1f, 1f };
            state.scaleFactor = scaleFactors[(int) this.display.GetLayout(DisplayProfile.Layout.Unset)];
            this.messagePanel.SetShowing(true, true);
        }

        /// <summary>
        /// reportMissing only controls the log entry; callers get null either way.
        /// </summary>
        internal MultiplayerSession2.Options GetOptions(bool reportMissing = true)
        {
            var options = this.OptionsProvider?.Invoke();
            if (options == null)
            {
                if (reportMissing)
                {
                    this.log.LogMissing(null);
                }

                return null;
            }

            return options;
        }

        public void RefreshUi()
        {
            this.RefreshMpsiView();
            this.messagePanel?.UpdateLayout();
            this.chat?.Relayout();
        }

        /// <summary>
        /// Used as the chat panel's message sink. Messages go out only while the lobby session
        /// reports logged in; otherwise they are dropped.
        /// </summary>
        private void SendChatMessage(int category, string message, string target, ChatSession.ChatTextSetting? setting)
        {
            if (this.GetLobbySession()?.IsLoggedIn() ?? false)
            {
                sbyte? settingValue;
                if (!setting.HasValue)
                {
                    settingValue = null;
                }
                else
                {
                    settingValue = (sbyte) setting.GetValueOrDefault();
                }

                this.GetLobbySession().SendChat(target, settingValue, message);
            }
        }

        /// <summary>
        /// Does nothing unless options exist with AutoLogin set. The login waits at least half a
        /// second and runs from Update.
        /// </summary>
        public void ScheduleAutoLogin()
        {
            if (this.GetOptions(true) == null)
            {
                return;
            }

            if (!this.GetOptions(true).AutoLogin)
            {
                return;
            }

            this.autoLoginPending = true;
            this.autoLoginTime = DateTime.Now.AddSeconds(0.5);
        }

        private void SchedulePortRetry(WindowManager.DialogResult result)
        {
            this.portRetryTime = DateTime.Now;
            this.portRetryPending = true;
        }

        /// <summary>
        /// Any result other than No opens the forums page in a new browser window.
        /// </summary>
        public void ShowForumsUrl(WindowManager.DialogResult result)
        {
            if (result == WindowManager.DialogResult.No)
            {
                return;
            }

            BrowserHelper.OpenUrl(this.display, this.windows, null, "https://www.gamesite.example/forums", BrowserHelper.BrowserMode.Standard, BrowserHelper.BrowserTarget.NewWindow);
        }

        /// <summary>
        /// Called repeatedly. Each call processes queued work and then at most one of the major
        /// steps below, because most of them return straight away. It returns true only from the
        /// STUN step while a login is waiting on it.
        /// </summary>
        public bool Update()
        {
            // Read once here and reused by every step below, so a screen change during this call
            // is only seen on the next call.
            var statusOpen = this.windows?.IsShowing(NetworkOptionsController.StatusScreen) ?? false;
            // Queued chat and client events are delivered first, and the panels tick on every
            // call, even when a later step returns early.
            this.FlushChatQueue();
            this.FlushPendingMessages();
            var actionsPending = false;
            if (this.messagePanel != null)
            {
                this.messagePanel.ProcessPendingActions(out actionsPending);
            }

            if (this.chat != null)
            {
                if (actionsPending)
                {
                    this.chat.ScheduleLoad();
                }

                this.chat.Tick(statusOpen);
            }

            // A closed connection outranks every other step: the thread is torn down with a
            // logout, the state is reset and an auto-login may be scheduled.
            if (this.connectionClosed)
            {
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug("EXIT ALL");
                }

                // The thread reference and threadCreated are expected to agree; a mismatch is only
                // logged, and teardown still follows threadCreated.
                if (this.thread != null && !this.threadCreated || this.thread == null && this.threadCreated)
                {
                    this.log.LogError("Internal Error on connection closed (" + this.threadCreated.ToString() + ")");
                }

                if (this.threadCreated)
                {
                    this.DestroyThread("NC:ConnectionClosed", true);
                }

                this.chat = null;
                lock (this.sync)
                {
                    this.connectionState = 0;
                }

                this.connectionClosed = false;
                this.ScheduleAutoLogin();
                return false;
            }

            // Connect and disconnect requests recorded by other callers run here under the lock,
            // then the slot is cleared.
            if (this.pendingLobbyAction != 0)
            {
                lock (this.sync)
                {
                    if (this.pendingLobbyAction == 1)
                    {
                        this.OnConnectRequest();
                    }
                    else if (this.pendingLobbyAction == 2)
                    {
                        this.OnDisconnectRequest();
                    }

                    this.pendingLobbyAction = 0;
                }
            }

            // Before any login, the session's STUN address is requested once from the worker's
            // local port. The thread is created here if needed, so the later login steps find it
            // in place.
            if (!this.stunChecked)
            {
                if (this.loginRequested || this.autoLoginPending)
                {
                    if (!this.EnsureMps("GetStunAddress"))
                    {
                        return false;
                    }

                    // While the worker is not initialised, this returns true on every call without
                    // checking, so the login waits.
                    if (((IWorker) this.thread)?.IsInitialised() ?? false)
                    {
                        lock (this.sync)
                        {
                            var mps = this.thread.GetMps();
                            if (mps == null)
                            {
                                this.log.LogError("");
                                return false;
                            }

                            var userInfo = this.thread.GetUserInfo();
                            if (userInfo == null)
                            {
                                this.log.LogError("No si");
                                return false;
                            }

                            // Ports up to 1024 count as bad. A failed request still marks the
                            // check done so the login is not held back; a missing session or user
                            // info returns without marking it, so the step is retried on the next
                            // call.
                            if (userInfo.LocalPortNum > 1024)
                            {
                                if (!mps.RequestStunAddress(userInfo.LocalPortNum, out this.stunChecked))
                                {
                                    this.stunChecked = true;
                                }
                            }
                            else
                            {
                                this.log.LogError("Bad port num: " + userInfo.LocalPortNum.ToString());
                                this.stunChecked = true;
                            }
                        }
                    }

                    return true;
                }
            }

            // Deferred auto-login: a visible dialog postpones it another 0.5 s; otherwise it
            // proceeds once CanLogin and EnsureMps succeed, and both login flags are cleared.
            if (this.autoLoginPending)
            {
                if (DateTime.Now >= this.autoLoginTime)
                {
                    if (this.windows != null && this.windows.IsDialogOpen())
                    {
                        this.autoLoginTime = DateTime.Now.AddSeconds(0.5);
                        return false;
                    }

                    if (!this.CanLogin())
                    {
                        return false;
                    }

                    if (!this.EnsureMps("Login"))
                    {
                        return false;
                    }

                    this.StartLogin("ALogin", true);
                    this.autoLoginPending = false;
                    this.autoLoginTime = null;
                    this.loginRequested = false;
                    return false;
                }
            }

            // A manual login takes the same path but without the delay, and StartLogin prepares it
            // at once rather than scheduling it.
            if (this.loginRequested)
            {
                if (!this.CanLogin())
                {
                    return false;
                }

                if (!this.EnsureMps("Login"))
                {
                    return false;
                }

                this.StartLogin("Login", false);
                this.loginRequested = false;
                this.autoLoginPending = false;
                return false;
            }

            // State 1 means the connection completed; the pending game is started through the
            // multiplayer session with NotifyGameStarted as the result handler.
            if (this.connectionState == 1)
            {
                this.pendingLobbyResult = null;
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug("CONNECTION MADE => DESTROYING THREAD");
                }

                // If any of these is missing, the state stays 1, so the same check runs again on
                // every later Update.
                if (this.GetLobbySession() == null || this.session == null || !this.session.HasPendingGame())
                {
                    this.log.LogMissing(null);
                    return false;
                }

                this.ClearMatch();
                lock (this.sync)
                {
                    if (!this.session.TryStartGame(new MultiplayerSession2.ResultHandler(this.NotifyGameStarted), this.debugLevel))
                    {
                        // A refused start goes through NotifyGameStarted(false), which resets the
                        // state to 0 and destroys the thread without a logout.
                        this.NotifyGameStarted(false);
                        return false;
                    }
                }

                // Reached only when TryStartGame accepted. State 2 keeps this block from starting
                // the game a second time.
                lock (this.sync)
                {
                    this.connectionState = 2;
                }

                this.ClearMatch();
                this.session.TrySubmitStart();
                return false;
            }

            // A requested logout resets the state, destroys any thread with a logout and returns
            // to the home screen if the status screen is showing.
            if (this.logoutRequested)
            {
                if (this.thread != null && !this.threadCreated || this.thread == null && this.threadCreated)
                {
                    this.log.LogError("Internal Error on logout (" + this.threadCreated.ToString() + ")");
                }

                lock (this.sync)
                {
                    this.connectionState = 0;
                }

                this.logoutRequested = false;
                if (this.thread != null)
                {
                    this.DestroyThread("NC:Logout", true);
                }

                this.ReturnToHome();
                return false;
            }

            // The lobby result is handled once, even if OnLobbyResult returns early because a
            // dialog is open.
            if (this.pendingLobbyResult.HasValue)
            {
                lock (this.sync)
                {
                    this.OnLobbyResult(this.pendingLobbyResult.Value);
                    this.pendingLobbyResult = null;
                }

                return false;
            }

            if (this.thread != null)
            {
                // Health check on the worker: an uninitialised worker in NeedLogin or LoggedIn
                // only logs a warning. A stopped worker is asked to log out, and is destroyed once
                // it reports LoggedOut.
                if (!((IWorker) this.thread).IsInitialised() && (this.thread.GetState() == App.Menus.LoginSession.LoginState.NeedLogin || this.thread.GetState() == App.Menus.LoginSession.LoginState.LoggedIn))
                {
                    this.log.LogWarning("[" + this.logName + ":NC] Thread not initialised yet.");
                }
                else if (!((IWorker) this.thread).IsRunning())
                {
                    if (this.thread.GetState() != App.Menus.LoginSession.LoginState.LoggedOut)
                    {
                        this.thread.Logout(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.ThreadShutdown));
                    }
                    else
                    {
                        this.DestroyThread("NC: Not logged in", false);
                    }
                }
            }

            // Runs after MarkStateDirty. It refreshes the panel, handles a failed login, then
            // updates the lobby flags, the chat, the network page, the news texts and the server
            // notices for the new worker state.
            if (this.GetLobbySession() != null && this.stateChanged && this.thread != null)
            {
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug($"State: {this.thread.GetState()}");
                }

                this.RefreshMpsiView();
                // The failure is reported once: a too-old version is passed to its callback, the
                // lobby is left if its status screen is open, and the error dialog appears only
                // when the windows are active with no dialog already open.
                if (this.loginFailed)
                {
                    if (this.threadCreated && this.thread != null && this.thread.GetMps() != null && this.thread.GetMps().VersionTooOld)
                    {
                        this.log.LogWarning("[" + this.logName + ":NC] Version too old.");
                        this.versionTooOldCallback?.Invoke(this.thread.GetMps().LatestVersionText);
                    }

                    if (this.windows != null && this.windows.IsActive() && !this.windows.IsDialogOpen())
                    {
                        if (statusOpen)
                        {
                            this.LeaveLobby(WindowManager.DialogResult.No);
                        }

                        this.windows?.ShowMessage("Login Failed", this.lastErrorText);
                    }

                    this.loginFailed = false;
                    this.stateChanged = false;
                    return false;
                }

                if (this.messagePanel != null)
                {
                    if (this.thread.GetState() == App.Menus.LoginSession.LoginState.LoggedIn)
                    {
                        this.UpdateLobbyFlags();
                        this.match?.SetChatVisible(false, true);
                        this.match?.Refresh();
                    }
                }

                // Logging in only marks chat setup as pending, since the chat needs the local
                // player's index, which the session may not know yet. A failed login or AwaitExit
                // detaches the chat and removes its sink.
                if (this.chat != null)
                {
                    if (this.thread.GetState() == App.Menus.LoginSession.LoginState.LoggedIn)
                    {
                        this.chatSetupPending = true;
                    }
                    else if (this.thread.GetState() == App.Menus.LoginSession.LoginState.LoginFailed || this.thread.GetState() == App.Menus.LoginSession.LoginState.AwaitExit)
                    {
                        this.chat.ClearPlayerName();
                        this.chat.SetMessageSink(null, false);
                        this.chat.Detach();
                    }
                }

                if (this.windows != null && this.windows.HasActiveScreen() && this.networkOptions != null && this.networkOptions.GetNetworkPage() != null)
                {
                    this.networkOptions.GetNetworkPage().Invalidate(true);
                }

                if (this.thread != null && this.thread.GetState() == App.Menus.LoginSession.LoginState.LoggedIn && this.GetLobbySession() != null)
                {
                    this.GetOptions(true)?.UpdateBlockedPlayers();
                    if (this.GetLobbySession().HasNews())
                    {
                        this.ChatTexts.Clear();
                        this.ChatStep = 0;
                        this.ChatIndex = 0;
                        this.ChatTimer = 0f;
                        var reader = default(TimeUtil.ChatTextReaderState);
                        reader.Text = this.GetLobbySession().GetNews();
                        reader.Position = 0;
                        string line = null;
                        // Each line read becomes one rotating text. With two or more lines an
                        // empty entry is appended, so news of "A" and "B" becomes "A", "B", "" and
                        // the cycle ends on a blank line.
                        while ((line = TimeUtil.ReadLine(ref reader)) != null)
                        {
                            this.ChatTexts.Add(line);
                        }

                        if (this.ChatTexts.Count > 1)
                        {
                            this.ChatTexts.Add(string.Empty);
                        }

                        this.GetLobbySession().ClearNews();
                    }

                    // Server notices are shown only while the status screen is open with no
                    // dialog. Otherwise the info stays pending and is tried again the next time
                    // the state changes.
                    if (this.GetLobbySession().HasServerInfo())
                    {
                        if (statusOpen && !this.windows.IsDialogOpen())
                        {
                            var text = this.GetLobbySession().GetServerMessage();
                            var title = this.GetLobbySession().GetServerVersion();
                            var link = this.GetLobbySession().GetServerDetails();
                            // A Level1 notice cannot carry a link, so the link is dropped and the
                            // notice is shown as plain text.
                            if (link != null && this.GetLobbySession().GetServerInfo() == NetworkMessages.ProfileState.Level1)
                            {
                                this.log.LogError("Notice and link not supported.");
                                link = null;
                            }

                            if (link != null)
                            {
                                this.windows.SetButtonLabels("Ok", "Go Online");
                            }

                            // Level1 is a timed notice cleared at once. Level2 to Level5 close
                            // through OnNoticeClosed, which clears the info or opens the link;
                            // Level4 and Level5 use the warning style, and Level3 and Level5
                            // appear only once per controller.
                            switch (this.GetLobbySession().GetServerInfo())
                            {
                                case NetworkMessages.ProfileState.Level1:
                                    this.windows.ShowTimedNotice(title, text, 5d, false);
                                    this.GetLobbySession().ResetServerInfo();
                                    break;
                                case NetworkMessages.ProfileState.Level2:
                                    if (link != null)
                                    {
                                        this.windows.ShowConfirm(title, text, new WindowManager.DialogCallback(this.OnNoticeClosed));
                                    }
                                    else
                                    {
                                        this.windows.ShowNotice(title, text, new WindowManager.DialogCallback(this.OnNoticeClosed));
                                    }

                                    break;
                                case NetworkMessages.ProfileState.Level3:
                                    if (!this.noticesShown[0])
                                    {
                                        if (link != null)
                                        {
                                            this.windows.ShowConfirm(title, text, new WindowManager.DialogCallback(this.OnNoticeClosed));
                                        }
                                        else
                                        {
                                            this.windows.ShowNotice(title, text, new WindowManager.DialogCallback(this.OnNoticeClosed));
                                        }

                                        this.noticesShown[0] = true;
                                    }

                                    break;
                                case NetworkMessages.ProfileState.Level4:
                                    if (link != null)
                                    {
                                        this.windows.ShowConfirm(title, text, new WindowManager.DialogCallback(this.OnNoticeClosed));
                                    }
                                    else
                                    {
                                        this.windows.ShowWarning(title, text, new WindowManager.DialogCallback(this.OnNoticeClosed));
                                    }

                                    break;
                                case NetworkMessages.ProfileState.Level5:
                                    if (!this.noticesShown[1])
                                    {
                                        if (link != null)
                                        {
                                            this.windows.ShowConfirm(title, text, new WindowManager.DialogCallback(this.OnNoticeClosed));
                                        }
                                        else
                                        {
                                            this.windows.ShowWarning(title, text, new WindowManager.DialogCallback(this.OnNoticeClosed));
                                        }

                                        this.noticesShown[1] = true;
                                    }

                                    break;
                            }
                        }
                    }
                }

                this.UpdateLobbyFlags();
                this.stateChanged = false;
            }

            // Waits until the session finds the local player. The chat then opens under the user's
            // name, and is attached to the match's controls only when the status screen is open
            // and a match exists.
            if (this.chatSetupPending && this.chat != null)
            {
                if (this.GetLobbySession()?.FindOwnPlayerIndex(false) >= 0)
                {
                    if (this.GetLobbySession().GetOwnUser(true) != null)
                    {
                        this.chat.OpenChat(this.GetLobbySession().GetOwnUser(true).UserName, this.GetLobbySession().FindOwnPlayerIndex(true), false, false);
                        this.chat.SetMessageSink(new ChatPanel.MessageSink(this.SendChatMessage), false);
                        if (statusOpen && this.match != null)
                        {
                            this.chat.Attach(this.match.ChatSource, this.match.ChatInputButton, null, this.match.ChatOutputButton, false);
                            this.ShowChatTexts(this.GetLobbySession().HasInvitedPlayers());
                        }
                        else
                        {
                            this.chat.Detach();
                        }
                    }
                    else
                    {
                        this.chat.SetMessageSink(null, false);
                        this.chat.Detach();
                    }

                    this.chatSetupPending = false;
                }
            }

            // Deadlines set by OnLobbyResult are compared against UtcNow, the clock they were set
            // with.
            if (this.sessionRequestTime.HasValue && DateTime.UtcNow >= this.sessionRequestTime.Value)
            {
                this.sessionRequestTime = null;
                this.GetLobbySession()?.SendSessionRequest();
            }

            if (this.lobbyRequestTime.HasValue && DateTime.UtcNow >= this.lobbyRequestTime.Value)
            {
                this.lobbyRequestTime = null;
                this.GetLobbySession()?.SendLobbyRequest();
            }

            // Requested by FilterMessage; the display asks for attention only if it is still in
            // the background when this runs.
            if (this.attentionPending)
            {
                if (this.display.IsInBackground())
                {
                    this.display.RequestAttention();
                }

                this.attentionPending = false;
            }

            return false;
        }

        /// <summary>
        /// Returns true at once when a thread already exists. Otherwise it builds the thread,
        /// pushes user info, sets up the session and tells the match, and destroys the thread with
        /// a logout if any step fails.
        /// </summary>
        private bool EnsureMps(string caller)
        {
            if (this.thread != null)
            {
                return true;
            }

            if (!this.EnsureThread(caller))
            {
                return false;
            }

            if (this.messagePanel != null)
            {
                this.RefreshMpsiView();
            }

            if (!this.ApplyUserInfo())
            {
                this.DestroyThread(caller, true);
                return false;
            }

            if (!this.thread.SetupMps())
            {
                this.log.LogError("Could not setup mps (" + caller + ")");
                this.DestroyThread(caller, true);
                return false;
            }

            this.RefreshMpsiView();
            this.match?.OnLoggedIn();
            return true;
        }

        /// <summary>
        /// Starts the actual login on a worker whose session is set up. An automatic login is only
        /// scheduled on the worker; a manual one is prepared now, and a failure destroys the
        /// thread.
        /// </summary>
        private bool StartLogin(string caller, bool automatic)
        {
            if (this.thread?.IsLoggedIn() ?? false)
            {
                if (this.debugLevel > 0)
                {
                    this.log.LogDebug("Already logged in.");
                }

                // A lobby opened after an earlier login (automatic, or a lobby left) is set up as at the login.
                this.match?.OnLoggedIn();
                // Marking state dirty makes the next Update rerun its state-change block, as if
                // the login had just completed.
                this.MarkStateDirty();
                return true;
            }

            if (this.thread?.GetMps() == null)
            {
                this.log.LogError("No mps (" + caller + ")");
                this.DestroyThread(caller, true);
                return false;
            }

            // Quit data is validated only for ranked or casual play.
            if (this.GetMultiplayer()?.IsRankedOrCasual() ?? false)
            {
                this.GetMultiplayer().ValidateQuitData();
            }

            if (automatic)
            {
                this.thread.ScheduleLogin();
            }
            else
            {
                if (!this.thread.TryPrepareLogin())
                {
                    this.log.LogError("Could not login (" + caller + ")");
                    this.DestroyThread(caller, true);
                    return false;
                }

                this.RefreshMpsiView();
            }

            return true;
        }

        /// <summary>
        /// Does nothing once the lobby session is gone or logged out. Any result except No clears
        /// the server info; No opens the server's link, or clears the info when there is no link.
        /// </summary>
        private void OnNoticeClosed(WindowManager.DialogResult result)
        {
            if (this.GetLobbySession() == null || !this.IsThreadLoggedIn())
            {
                return;
            }

            if (result != WindowManager.DialogResult.No)
            {
                this.GetLobbySession().ResetServerInfo();
                return;
            }

            string link = this.GetLobbySession().GetServerDetails();
            if (link == null)
            {
                this.log.LogError("No link.");
                this.GetLobbySession().ResetServerInfo();
                return;
            }

            BrowserHelper.OpenUrl(this.display, this.windows, null, link, BrowserHelper.BrowserMode.Direct, BrowserHelper.BrowserTarget.SameWindow);
        }

        /// <summary>
        /// Result handler for TryStartGame, also called directly with false when the start is
        /// refused. Either way the login thread is destroyed without a logout and the chat is
        /// dropped; the state ends at 3 on success and 0 otherwise.
        /// </summary>
        public void NotifyGameStarted(bool started)
        {
            if (this.debugLevel > 0)
            {
                this.log.LogDebug("Game has started.");
            }

            if (this.GetLobbySession() != null)
            {
                this.GetLobbySession().SetGameStarted(started);
            }
            else
            {
                this.log.LogError("No mpsystem.");
            }

            lock (this.sync)
            {
                if (started)
                {
                    this.connectionState = 3;
                }
                else
                {
                    this.connectionState = 0;
                }
            }

            if (this.thread != null && !this.threadCreated || this.thread == null && this.threadCreated)
            {
                this.log.LogError("Internal Error on connection made (" + this.threadCreated.ToString() + ")");
            }

            if (this.thread != null)
            {
                this.DestroyThread("NC:ConnectionMade", false);
            }

            this.chat = null;
            this.chatSetupPending = false;
        }

        /// <summary>
        /// Returns false when the thread, the multiplayer session or the options are missing;
        /// EnsureMps then destroys the thread. On success the worker gets fresh user info, and the
        /// port from the options is set as the local port.
        /// </summary>
        private bool ApplyUserInfo()
        {
            if (this.thread == null)
            {
                this.log.LogError("No thread");
                return false;
            }

            var userInfo = this.thread.GetUserInfo();
            if (this.session == null)
            {
                this.log.LogError("No mp.");
                return false;
            }

            if (this.GetOptions(true) == null)
            {
                return false;
            }

            this.thread.UpdateUserInfo(this.session.BuildUserInfo());
            userInfo.LocalPortNum = this.GetOptions(true).PortNum;
            return true;
        }

        /// <summary>
        /// The message panel is drawn whenever it exists; the chat is drawn only while the status
        /// screen is active.
        /// </summary>
        public void OnFrame()
        {
            if (this.messagePanel != null)
            {
                this.messagePanel.Draw();
            }

            if (this.chat != null && this.IsInChatLobby())
            {
                this.chat.Draw();
            }
        }

        /// <summary>
        /// The scale is forwarded as the message panel's maximum height.
        /// </summary>
        public void SetUiScale(float scale)
        {
            if (this.messagePanel != null)
            {
                this.messagePanel.SetMaxHeight(scale);
            }
        }

        /// <summary>
        /// Records the result under the lock; the next Update passes it to OnLobbyResult.
        /// </summary>
        public void SetPendingLogin(bool result)
        {
            lock (this.sync)
            {
                this.pendingLobbyResult = result;
            }
        }

        /// <summary>
        /// Only records the request; Update runs OnConnectRequest on its next call.
        /// </summary>
        public void RequestConnect()
        {
            lock (this.sync)
            {
                this.pendingLobbyAction = 1;
            }
        }

        /// <summary>
        /// The arguments are stored as a PendingChatMessage under the lock, and FlushChatQueue
        /// later adds them to the chat panel.
        /// </summary>
        public void EnqueueChat(int category, string message, string target, sbyte? setting, bool persistent)
        {
            lock (this.sync)
            {
                if (this.pendingChat == null)
                {
                    this.pendingChat = new Queue<PendingChatMessage>();
                }

                this.pendingChat.Enqueue(new PendingChatMessage(category, message, target, setting, persistent));
            }
        }

        /// <summary>
        /// Takes one queued message per call, so a burst of n lines reaches the chat over n Update
        /// calls. A message dequeued while no chat panel exists is dropped.
        /// </summary>
        private void FlushChatQueue()
        {
            if (this.pendingChat == null)
            {
                return;
            }

            PendingChatMessage pending = null;
            lock (this.sync)
            {
                pending = this.pendingChat.Dequeue();
                if (this.pendingChat.Count == 0)
                {
                    this.pendingChat = null;
                }
            }

            if (pending != null)
            {
                ChatPanel panel = this.chat;
                if (panel == null)
                {
                    return;
                }

                int category = pending.Category;
                string message = pending.Message;
                string target = pending.Target;
                sbyte? settingValue = pending.Setting;
                ChatSession.ChatTextSetting? setting;
                if (!settingValue.HasValue)
                {
                    setting = null;
                }
                else
                {
                    // The stored sbyte is cast back to the setting enum; null stays null.
                    setting = (ChatSession.ChatTextSetting) settingValue.GetValueOrDefault();
                }

                panel.AddChatLine(category, message, target, setting, false, pending.Persistent);
            }
        }

        public void AddPendingMessage(MultiplayerSession.ClientEvent clientEvent)
        {
            lock (this.sync)
            {
                this.pendingEvents?.Add(clientEvent);
            }
        }

        /// <summary>
        /// Always accepts, with failure code Code0. Its only side effect is to request attention
        /// when the app is in the background.
        /// </summary>
        public bool FilterMessage(MultiplayerSession.JoinRequestKind kind, string name, string text, out NetworkMessages.JoinFailure failure)
        {
            lock (this.sync)
            {
                if (this.inBackground)
                {
                    this.attentionPending = true;
                }
            }

            failure = NetworkMessages.JoinFailure.Code0;
            return true;
        }

        /// <summary>
        /// Answers a game-connection request by kind: Create builds a new pending game and Existing
        /// returns the current one, both under the lock. Cancel and Abort reset the pending game
        /// and return null, None returns null, and any other kind is logged as unexpected.
        /// </summary>
        public MultiplayerSession2.PendingGame GetLobbyData(MultiplayerSession.GameConnectionKind kind)
        {
            if (kind == MultiplayerSession.GameConnectionKind.Create)
            {
                if (this.session == null)
                {
                    this.log.LogMissing(null);
                    return null;
                }

                lock (this.sync)
                {
                    return this.session.CreatePendingGame();
                }
            }
            else if (kind == MultiplayerSession.GameConnectionKind.Existing)
            {
                if (this.session == null)
                {
                    this.log.LogMissing(null);
                    return null;
                }

                lock (this.sync)
                {
                    return this.session.GetPendingGame();
                }
            }
            else if (kind == MultiplayerSession.GameConnectionKind.Cancel)
            {
                if (this.session != null)
                {
                    this.session.ResetPendingGame();
                }
                else
                {
                    this.log.LogNoTarget(null);
                }

                return null;
            }
            else if (kind == MultiplayerSession.GameConnectionKind.Abort)
            {
                if (this.session != null)
                {
                    this.session.ResetPendingGame();
                }
                else
                {
                    this.log.LogNoTarget(null);
                }

                return null;
            }
            else if (kind == MultiplayerSession.GameConnectionKind.None)
            {
                return null;
            }

            this.log.LogUnexpected(null);
            return null;
        }

        public void Connected()
        {
            this.OnConnectionComplete();
        }

        /// <summary>
        /// Skipped entirely while a dialog is open. On the lobby screen the action button is
        /// activated; with returnHome the status screen is left. The session and lobby requests are
        /// then scheduled one and two seconds ahead.
        /// </summary>
        private void OnLobbyResult(bool returnHome)
        {
            if (this.windows != null && this.windows.IsDialogOpen())
            {
                return;
            }

            if (this.windows != null && this.windows.HasActiveScreen() && this.windows.GetActiveScreen() == (ScreenId) this.lobbyScreenId)
            {
                this.actionIds?.GetButton(false)?.Activate(null, null);
            }

            if (returnHome)
            {
                this.ReturnToHome();
            }

            this.UpdateLobbyFlags();
            this.sessionRequestTime = DateTime.UtcNow.AddSeconds(1d);
            this.lobbyRequestTime = DateTime.UtcNow.AddSeconds(2d);
        }

        /// <summary>
        /// Leaves only from the status screen, clearing the match first so the chat is detached
        /// before the screen changes.
        /// </summary>
        private void ReturnToHome()
        {
            if (this.windows?.IsShowing(NetworkOptionsController.StatusScreen) ?? false)
            {
                this.ClearMatch();
                this.windows.ShowScreen(this.homeScreen, null);
            }
        }

        /// <summary>
        /// Ignored while the status screen is showing. Otherwise the match is cleared, and the
        /// state-change handler is called with true, false unless a dialog is open.
        /// </summary>
        public void OnConnectRequest()
        {
            if (this.windows?.IsShowing(NetworkOptionsController.StatusScreen) ?? false)
            {
                return;
            }

            this.ClearMatch();
            if (this.windows != null && this.windows.IsDialogOpen())
            {
                return;
            }

            this.stateChangeHandler?.Invoke(true, false);
            this.UpdateLobbyFlags();
        }

        /// <summary>
        /// Only records the request; Update runs OnDisconnectRequest on its next call.
        /// </summary>
        public void RequestDisconnect()
        {
            lock (this.sync)
            {
                this.pendingLobbyAction = 2;
            }
        }

        /// <summary>
        /// Blocked while a dialog is open; otherwise it clears the match and calls the state-change
        /// handler with false, true.
        /// </summary>
        private void OnDisconnectRequest()
        {
            if (this.windows != null && this.windows.IsDialogOpen())
            {
                return;
            }

            this.ClearMatch();
            this.stateChangeHandler?.Invoke(false, true);
            this.UpdateLobbyFlags();
        }

        /// <summary>
        /// Tells the lobby session whether its status screen is showing and refreshes inBackground
        /// from the display. Without a session it changes nothing, including inBackground.
        /// </summary>
        internal void UpdateLobbyFlags()
        {
            var lobby = this.GetLobbySession();
            if (lobby == null)
            {
                return;
            }

            if (this.windows?.IsShowing(NetworkOptionsController.StatusScreen) ?? false)
            {
                lobby.SetStatusScreenOpen(true);
            }
            else
            {
                lobby.SetStatusScreenOpen(false);
            }

            this.inBackground = this.display.IsInBackground();
        }

        /// <summary>
        /// Drains every queued event oldest first into the pre-game object. If the provider or its
        /// result is null, the events are removed anyway.
        /// </summary>
        public void FlushPendingMessages()
        {
            if (this.pendingEvents == null || this.pendingEvents.Count <= 0)
            {
                return;
            }

            lock (this.sync)
            {
                while (this.pendingEvents.Count > 0)
                {
                    var clientEvent = this.pendingEvents[0];
                    this.pendingEvents.RemoveAt(0);
                    this.preGameProvider?.Invoke()?.ProcessEvent(clientEvent);
                }
            }
        }

        /// <summary>
        /// Refuses to leave while a join is in progress, or while hosting or playing a game that
        /// still has lobby game data; the last two show a two-second toast when no dialog is open
        /// and a toast is allowed. Otherwise it closes any dialog, leaves and returns true.
        /// </summary>
        internal bool CanLeaveLobby()
        {
            var lobbyState = this.GetLobbySession()?.GetLobbyStateInfo();
            if (lobbyState != null)
            {
                string message = "Please end the current game before leaving the lobby.";
                if (lobbyState.JoinState != 0)
                {
                    return false;
                }

                if (lobbyState.IsHosting && this.GetLobbySession().GetLobbyGameData() != null)
                {
                    if (this.windows?.IsDialogOpen() ?? false)
                    {
                        return false;
                    }

                    if (this.windows?.CanShowToast(false) ?? false)
                    {
                        this.windows.ShowToast(message, 2d, false);
                    }

                    return false;
                }
                else if (lobbyState.IsPlaying && this.GetLobbySession().GetLobbyGameData() != null)
                {
                    if (this.windows?.IsDialogOpen() ?? false)
                    {
                        return false;
                    }

                    if (this.windows?.CanShowToast(false) ?? false)
                    {
                        this.windows.ShowToast(message, 2d, false);
                    }

                    return false;
                }
            }

            if (this.windows != null && this.windows.IsDialogOpen())
            {
                this.windows.CloseDialog();
            }

            this.LeaveLobby(WindowManager.DialogResult.No);
            return true;
        }

        /// <summary>
        /// Any result other than No also resets the connection state and requests a logout. The
        /// match is cleared, and from the root, settings or status screens the view goes to the
        /// home screen; from any other screen it goes home through the window manager.
        /// </summary>
        public void LeaveLobby(WindowManager.DialogResult result)
        {
            if (result != WindowManager.DialogResult.No)
            {
                lock (this.sync)
                {
                    this.connectionState = 0;
                }

                this.logoutRequested = true;
            }

            this.ClearMatch();
            if (this.windows?.IsActive() ?? false)
            {
                ScreenId? target = null;
                if (this.windows.GetCurrentScreen() == NetworkOptionsController.RootScreen || this.windows.GetCurrentScreen() == NetworkOptionsController.SettingsScreen || this.windows.GetCurrentScreen() == NetworkOptionsController.StatusScreen)
                {
                    target = this.homeScreen;
                }

                if (target.HasValue)
                {
                    this.windows.ShowScreen(target.Value, null);
                }
                else
                {
                    this.windows.GoHome();
                }
            }

            this.UpdateLobbyFlags();
        }

        /// <summary>
        /// The chat gets the event first, then the message panel; true means one of them consumed
        /// it.
        /// </summary>
        public bool HandleInputEvent(in InputEvents.InputEvent e)
        {
            if (this.HandleChatInput(in e))
            {
                return true;
            }

            if (this.messagePanel == null)
            {
                return false;
            }

            return this.messagePanel.HandleInput(in e);
        }

        /// <summary>
        /// Emoticon input goes to the chat whenever a chat exists; other input only while the
        /// status screen is active.
        /// </summary>
        private bool HandleChatInput(in InputEvents.InputEvent e)
        {
            if (this.chat?.HandleEmoticonInput(in e) ?? false)
            {
                return true;
            }

            if (!this.IsInChatLobby())
            {
                return false;
            }

            if (!this.chat.HandleInput(in e))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only when a chat exists and the active screen is the status screen.
        /// </summary>
        public bool IsInChatLobby()
        {
            if (this.chat == null)
            {
                return false;
            }

            if (this.windows != null && this.windows.HasActiveScreen())
            {
                if (this.windows.GetActiveScreen() != NetworkOptionsController.StatusScreen)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        public bool HasChatWindow()
        {
            if (this.chat == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only when a chat exists and reports typing or recent typing.
        /// </summary>
        public bool CanSendChat()
        {
            if (this.chat == null)
            {
                return false;
            }

            if (!this.chat.IsTypingOrRecent(false))
            {
                return false;
            }

            return true;
        }

        public void SetMpsiFlags(bool visible, bool showing)
        {
            if (this.messagePanel == null)
            {
                return;
            }

            this.messagePanel.SetShowing(visible, showing);
        }

        /// <summary>
        /// Being in a game also counts as being in the background for FilterMessage, and the flag
        /// is passed on to the lobby session.
        /// </summary>
        public void SetGameFlag(bool inGame)
        {
            this.inBackground = inGame;
            this.GetLobbySession()?.SetInGameFlag(inGame);
        }

        /// <summary>
        /// Only asks when the windows are active and no dialog is open; the help page opens from
        /// OnHelpConfirmed.
        /// </summary>
        internal void OpenOnlineHelp()
        {
            if (this.windows == null || !this.windows.IsActive() || this.windows.IsDialogOpen())
            {
                return;
            }

            this.windows.ShowConfirm(null, "Go online to the network help page?", new WindowManager.DialogCallback(this.OnHelpConfirmed));
        }

        /// <summary>
        /// Confirming logs out and leaves the lobby before opening the help page in a new browser
        /// window.
        /// </summary>
        private void OnHelpConfirmed(WindowManager.DialogResult result)
        {
            if (result == WindowManager.DialogResult.No)
            {
                return;
            }

            this.ResetSession();
            this.LeaveLobby(WindowManager.DialogResult.No);
            NetworkMessages.GameType gameType = NetworkMessages.GameType.Unset;
            if (this.session != null)
            {
                gameType = this.session.GetGameType();
            }

            // The version is sent as thousandths truncated to an integer, so 1.25 becomes 1250,
            // and the game type is sent as the enum value one above the session's type.
            string url = "https://www.gamesite.example/cgi-bin/network/HelpIG.cgi?game=" + this.gameName + "&version=" + ((int) (this.gameVersion * 1000f)).ToString() + "&platform=" + DeviceDetector.GetDeviceCharString(false, false, true, true) + "&gt1=" + ((NetworkMessages.GameType) (byte) ((byte) gameType + 1)).ToString();
            BrowserHelper.OpenUrl(this.display, this.windows, null, url, BrowserHelper.BrowserMode.Direct, BrowserHelper.BrowserTarget.NewWindow);
        }

        /// <summary>
        /// Detaches the chat, reloads the match control when its confirmed screen is the status
        /// screen, and forgets the match.
        /// </summary>
        public void ClearMatch()
        {
            this.chat?.Detach();
            if (this.match != null)
            {
                if (((Control) this.match).SaveIfConfirmed(false).GetScreen() == NetworkOptionsController.StatusScreen)
                {
                    ((Control) this.match).OnLoad();
                }

                this.match = null;
            }
        }

        internal void ClearMatchSession()
        {
            this.match = null;
        }

        /// <summary>
        /// Full teardown on exit: clears the match, queued events and news rotation, resets the
        /// connection state and pending action, destroys any thread with a logout, and clears the
        /// STUN flag so the next login checks again.
        /// </summary>
        public void Reset()
        {
            this.ClearMatch();
            this.pendingEvents?.Clear();
            this.ChatTexts.Clear();
            this.ChatStep = 0;
            this.ChatIndex = 0;
            this.ChatTimer = 0f;
            if (this.thread != null && !this.threadCreated || this.thread == null && this.threadCreated)
            {
                this.log.LogError("Internal Error (" + this.threadCreated.ToString() + ")");
            }

            lock (this.sync)
            {
                this.connectionState = 0;
                this.pendingLobbyAction = 0;
            }

            this.autoLoginPending = false;
            if (this.thread != null)
            {
                this.DestroyThread("NC:Exit", true);
            }

            this.stunChecked = false;
            this.chat = null;
            this.chatSetupPending = false;
        }

        public void ClearPortState()
        {
            this.portMapped = false;
            this.portRetryTime = null;
            this.portMappingStarted = false;
        }

        /// <summary>
        /// The chat looks up speech bubbles through GetSpeechBubble and starts with the sizes and
        /// fades from the current options.
        /// </summary>
        private void CreateChat()
        {
            this.chat = new ChatPanel(this.display, this.textRenderer, this.windows, this.preGameProvider, new ChatPanel.SpeakerLookup(this.GetSpeechBubble), this.chatLogLevel);
            this.ApplyChatSettings();
        }

        /// <summary>
        /// With input, the bubble button is attached and highlighted and the second permission is
        /// granted. Without input, no bubble button is attached and only the first permission is
        /// granted.
        /// </summary>
        internal void ShowPanel(bool withInput, ChatSource source, Button inputButton, Button bubbleButton)
        {
            ChatPanel panel = this.GetChatWindow();
            if (panel == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            if (withInput)
            {
                panel.Attach(source, inputButton, null, bubbleButton, false);
                panel.SetInputPermissions(false, true);
            }
            else
            {
                panel.Attach(source, inputButton, null, null, false);
                panel.SetInputPermissions(true, false);
            }

            panel.SetBubbleHighlight(bubbleButton, withInput);
        }

        /// <summary>
        /// Returns false while the lobby has invited players. On hybrid desktop devices it shows a
        /// typing hint instead of opening the chat window.
        /// </summary>
        internal bool TryStartChat()
        {
            if (this.GetLobbySession()?.HasInvitedPlayers() ?? false)
            {
                return false;
            }

            if (DeviceDetector.IsHybridDesktopOrOff())
            {
                this.windows.ShowToast("Press the Spacebar to start typing a chat message.", 1.5, false);
            }
            else
            {
                this.chat?.OpenChatWindow();
            }

            return true;
        }

        internal void SetChatSurface(Button button)
        {
            this.chat?.ShowBubble(button);
        }

        /// <summary>
        /// Loads the common and lobby chat-text files with the encoding tag, and fills player-name
        /// placeholders through GetChatTextPlayers.
        /// </summary>
        internal void ShowChatTexts(bool show)
        {
            if (!show)
            {
                return;
            }

            if (this.chat == null)
            {
                this.log.LogMissing(null);
                return;
            }

            this.chat.StartLoad(new[] { NetworkController.CommonChatTextsPath, NetworkController.LobbyChatTextsPath }, NetworkController.ChatTextsEncodingTag, new ChatSession.ChatTextCallback(this.GetChatTextPlayers), this.chatTextLoader, null, null, true, false, true, null);
        }

        /// <summary>
        /// Supplies player names for chat-text placeholders, leaving out the local player; null
        /// means there are no names for that kind.
        /// </summary>
        private List<string> GetChatTextPlayers(ChatSession.ChatTextKind kind)
        {
            switch (kind)
            {
                case ChatSession.ChatTextKind.None:
                    return null;
                case ChatSession.ChatTextKind.LobbyPlayers:
                    lock (this.sync)
                    {
                        MultiplayerSession lobby = this.GetLobbySession();
                        if (lobby == null)
                        {
                            return null;
                        }

                        if (lobby.Players == null || lobby.Players.Count <= 1)
                        {
                            return null;
                        }

                        lock (lobby.PlayersLock)
                        {
                            // More than six other players in the lobby gives null instead of a
                            // list, so with seven others no names are offered. A lobby of one or
                            // no players also gives null.
                            var limit = 6;
                            var inLobby = lobby.Players.Count(player => !player.IsLocal && player.IsInLobby());
                            if (inLobby > limit)
                            {
                                return null;
                            }

                            var names = new List<string>();
                            for (int i = 0; i < ListUtil.Count<MultiplayerSession.PlayerEntry>(lobby.Players, false); i++)
                            {
                                MultiplayerSession.PlayerEntry player = ListUtil.GetAt<MultiplayerSession.PlayerEntry>(lobby.Players, i, true);
                                if (player != null && !player.IsLocal && player.IsInLobby())
                                {
                                    names.Add(player.Name);
                                }
                            }

                            return names;
                        }
                    }

                case ChatSession.ChatTextKind.Custom:
                    return null;
                // Names come from the started game's list; each one is matched to a lobby player
                // and kept if it is in the lobby (InLobby kind) or away from it (Away kind).
                case ChatSession.ChatTextKind.GamePlayersInLobby:
                case ChatSession.ChatTextKind.GamePlayersAway:
                    lock (MultiplayerSession.StartedGameLock())
                    {
                        MultiplayerSession.StartedGameInfo started = MultiplayerSession.GetStartedGameInfo();
                        if (started != null && ListUtil.HasItems<string>(started.PlayerNames))
                        {
                            lock (this.sync)
                            {
                                var lobby = this.GetLobbySession();
                                if (lobby == null)
                                {
                                    return null;
                                }

                                var names = new List<string>();
                                for (int i = 0; i < started.PlayerNames.Count; i++)
                                {
                                    MultiplayerSession.PlayerEntry player = lobby.FindPlayer(started.PlayerNames[i], started.PlayerIds[i], 0, false);
                                    if (player != null && !player.IsLocal)
                                    {
                                        if (kind == ChatSession.ChatTextKind.GamePlayersInLobby && player.IsInLobby() || kind == ChatSession.ChatTextKind.GamePlayersAway && !player.IsInLobby())
                                        {
                                            names.Add(started.PlayerNames[i]);
                                        }
                                    }
                                }

                                return names;
                            }
                        }
                    }

                    return null;
                default:
                    this.log.LogUnknown(null);
                    return null;
            }
        }

        /// <summary>
        /// The menu gets the current options and calls back into ApplyChatSettings on each change
        /// and on close.
        /// </summary>
        public void OpenBlockList(Button button)
        {
            new ChatSettingsMenu(this.windows, button, this.GetOptions(true), true, new ChatSettingsMenu.ChatSettingsChangedHandler(this.OnChatSettingsChanged), new ChatSettingsMenu.ChatSettingsClosedCallback(this.OnChatSettingsClosed));
        }

        private void OnChatSettingsChanged(MultiplayerSession2.Options options)
        {
            this.ApplyChatSettings();
        }

        /// <summary>
        /// Option values are stored as hundredths, so a size of 150 becomes a scale of 1.5 and an
        /// alpha of 80 becomes 0.8.
        /// </summary>
        private void ApplyChatSettings()
        {
            if (this.chat == null)
            {
                this.log.LogMissing(null);
                return;
            }

            MultiplayerSession2.Options options = this.GetOptions(true);
            if (options != null)
            {
                this.chat.SetScale(options.ListsChatTextsSize_100 / 100f, options.AvatarChatTextsSize_100 / 100f);
                this.chat.SetBackdropAlpha(options.ListsChatTextsAlpha_100 / 100f, options.AvatarChatTextsAlpha_100 / 100f);
                this.chat.SetFadeFactor(options.AvatarChatTextsTimeShown_100 / 100f);
            }
            else
            {
                this.log.LogNote("No options.");
            }
        }

        /// <summary>
        /// ListsOnly puts the chat in standard mode; any other placement, or missing options,
        /// selects direct mode.
        /// </summary>
        private void OnChatSettingsClosed()
        {
            this.ApplyChatSettings();
            var place = this.GetOptions(true)?.ChatPlaceLobby;
            if (place == MultiplayerSession2.Options.ChatPlaceSetting.ListsOnly)
            {
                this.chat.SetModeStandard(false);
            }
            else
            {
                this.chat.SetModeDirect(false, null);
            }
        }

        /// <summary>
        /// Copies the current blocked list before the menu edits it, then offers every other player
        /// currently in the lobby as a menu entry.
        /// </summary>
        public void OpenBlockedPlayers(Button button)
        {
            this.blockedPlayersSnapshot = null;
            var blocked = this.GetOptions(true)?.BlockedPlayers;
            if (blocked != null && ListUtil.HasItems<MultiplayerSession2.Options.BlockedPlayer>(blocked))
            {
                this.blockedPlayersSnapshot = new MultiplayerSession2.Options.BlockedPlayer[blocked.Count];
                for (int i = 0; i < this.blockedPlayersSnapshot.Length; i++)
                {
                    this.blockedPlayersSnapshot[i] = new MultiplayerSession2.Options.BlockedPlayer(blocked[i]);
                }
            }

            var entries = new List<BlockedPlayersMenu.BlockedPlayerEntry>();
            var lobby = this.GetLobbySession();
            if (lobby?.Players != null)
            {
                lock (lobby.PlayersLock)
                {
                    foreach (MultiplayerSession.PlayerEntry player in lobby.Players)
                    {
                        if (player?.IsInLobby() == true && !player.IsLocal)
                        {
                            entries.Add(new BlockedPlayersMenu.BlockedPlayerEntry(player.Name, player.Player.UserId));
                        }
                    }
                }
            }

            new BlockedPlayersMenu(this.windows, button, this.GetOptions(true), true, this.GetLobbySession()?.GetPlayerDetailsInfo(), entries, new BlockedPlayersMenu.BlockedPlayersClosedCallback(this.OnBlockedPlayersClosed));
        }

        /// <summary>
        /// Works out which blocked players the menu changed and sends one SetPlayerFlags message
        /// per changed player the lobby can find, with IsVip taken from BlockChat and IsBlocked
        /// from BlockInvites. The snapshot is cleared afterwards.
        /// </summary>
        private void OnBlockedPlayersClosed()
        {
            if (this.GetLobbySession() == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            var current = this.GetOptions(true)?.BlockedPlayers;
            var changes = new List<MultiplayerSession2.Options.BlockedPlayer>();
            if (ListUtil.HasItems<MultiplayerSession2.Options.BlockedPlayer>(current))
            {
                // First pass: entries that are new since the snapshot, or whose chat or invite
                // blocking changed, are changed.
                foreach (MultiplayerSession2.Options.BlockedPlayer player in current)
                {
                    var previous = this.blockedPlayersSnapshot?.Where(p => p.Is(player)).FirstOrDefault();
                    if (previous == null || previous.BlockChat != player.BlockChat || previous.BlockInvites != player.BlockInvites)
                    {
                        changes.Add(player);
                    }
                }
            }

            // Second pass: a snapshot entry that is gone is added with both blocks off. Example:
            // snapshot {A blocks chat} and current {B blocks invites} give changes B (as set) and
            // A (both false).
            if (ArrayUtil.HasItems<MultiplayerSession2.Options.BlockedPlayer>(this.blockedPlayersSnapshot, false))
            {
                var snapshot = this.blockedPlayersSnapshot;
                for (int i = 0; i < snapshot.Length; i++)
                {
                    var previous = snapshot[i];
                    var now = current?.Where(p => p.Is(previous)).FirstOrDefault();
                    if (now == null || previous.BlockChat != now.BlockChat || previous.BlockInvites != now.BlockInvites)
                    {
                        var change = changes?.Where(p => p.Is(previous)).FirstOrDefault();
                        if (change == null)
                        {
                            if (now == null)
                            {
                                changes.Add(new MultiplayerSession2.Options.BlockedPlayer(previous.UserName, previous.UserId, false, false, null, null));
                            }
                            else
                            {
                                changes.Add(new MultiplayerSession2.Options.BlockedPlayer(previous.UserName, previous.UserId, now.BlockChat, now.BlockInvites, now.ChatBlockedUntilNew, now.InvitesBlockedUntilNew));
                            }
                        }
                        else if (now == null)
                        {
                            change.BlockChat = false;
                            change.BlockInvites = false;
                        }
                        else
                        {
                            change.BlockChat = now.BlockChat;
                            change.BlockInvites = now.BlockInvites;
                        }
                    }
                }
            }

            if (ListUtil.IsEmpty<MultiplayerSession2.Options.BlockedPlayer>(changes))
            {
                Log2.LogInfo("No changes.");
                return;
            }

            // Players not found in the lobby are skipped, so their flags are not sent.
            foreach (MultiplayerSession2.Options.BlockedPlayer changed in changes)
            {
                Log2.LogInfo("Player changed: " + changed);
                var entry = this.GetLobbySession().FindPlayer(changed.UserName, changed.UserId, 0, true);
                if (entry != null)
                {
                    NetworkMessages.PlayerFlags flags = new NetworkMessages.PlayerFlags
                    {
                        Player = NetworkMessages.ToNetworkOrder(entry.Player),
                        IsVip = changed.BlockChat,
                        IsBlocked = changed.BlockInvites
                    };
                    this.GetLobbySession().Send(NetworkMessages.MessageId.SetPlayerFlags, flags);
                }
            }

            this.blockedPlayersSnapshot = null;
        }

        /// <summary>
        /// Files loaded by ShowChatTexts, located under the device's assets folder.
        /// </summary>
        public static readonly string CommonChatTextsPath = DeviceDetector.AssetsFolder + "/Common/ChatTexts/CommonChatTexts.dat";
        public static readonly string LobbyChatTextsPath = DeviceDetector.AssetsFolder + "/Common/ChatTexts/LobbyChatTexts.dat";
        /// <summary>
        /// Speech bubble of the lobby player with the given id, or null when there is no session or
        /// no such player.
        /// </summary>
        private SpeechBubble GetSpeechBubble(int playerId)
        {
            return this.GetLobbySession()?.FindPlayer(playerId, 1, false)?.Bubble;
        }

        /// <summary>
        /// Holds one EnqueueChat call's arguments until FlushChatQueue hands them to the chat
        /// panel.
        /// </summary>
        private class PendingChatMessage
        {
            public int Category;
            public string Message;
            public string Target;
            public sbyte? Setting;
            public bool Persistent;

            public PendingChatMessage(int category, string message, string target, sbyte? setting, bool persistent)
            {
                this.Category = category;
                this.Message = message;
                this.Target = target;
                this.Setting = setting;
                this.Persistent = persistent;
            }
        }
    }
}
