/*
 * Runs a login state machine around a MultiplayerSession on behalf of a NetworkController, as a
 * worker that is ticked repeatedly. The constructor builds the session and routes its callbacks to
 * small methods that pass each call on to the controller, doing nothing when the controller is
 * null. Tick advances the session, notices a dropped login, starts a scheduled auto-login, and
 * moves NeedLogin through LoggingIn to LoggedIn or LoginFailed. Ticks do no work until Initialize
 * has run. After StopTicking, Tick returns true without working; after ReleaseMps, it returns
 * false. Every state change goes through SetState, which also marks the controller dirty.
 */
namespace App.Menus
{
    using System;
    using Utilities;
    using App.Widgets;
    using Account;
    using Game;

    public
    class
    LoginSession
    :
    IWorker
    {
        private
        DisplayProfile
        _profile;
        NetworkController _network;
        MultiplayerSession
        _mps;
        bool _initialized;
        LoginState
        _state = LoginState.LoggedOut;
        /// <summary>
        /// Logs the new state only when _logLevel is nonzero. An unknown value is still stored. The
        /// controller is marked dirty after the write, so it reads the new state.
        /// </summary>
        public void SetState(LoginState state)
        {
            if (_logLevel != 0)
            switch (state)
            {
                case LoginState.LoggedOut: Log2.LogWarn("NCT> State: LOGGED OUT"); break;
                case LoginState.NeedLogin: Log2.LogWarn("NCT> State: NEED LOGIN"); break;
                case LoginState.LoggingIn: Log2.LogWarn("NCT> State: LOGGING IN"); break;
                case LoginState.LoggedIn: Log2.LogWarn("NCT> State: LOGGED IN"); break;
                case LoginState.LoginFailed: Log2.LogWarn("NCT> State: LOGIN FAILED"); break;
                case LoginState.AwaitExit: Log2.LogWarn("NCT> State: AWAIT EXIT"); break;
                default: Log2.LogStep("Unknown state: " + state); break;
            }
            _state = state;
            _network?.MarkStateDirty();
        }
        public MultiplayerSession GetMps() => _mps;
        public LoginState GetState() => _state;
        MultiplayerSession2.UserInfo
        _user;
        public MultiplayerSession2.UserInfo GetUserInfo() => _user;
        /// <summary>
        /// Copies into the existing _user object instead of replacing it, so GetUserInfo keeps
        /// returning the same reference.
        /// </summary>
        internal void UpdateUserInfo(MultiplayerSession2.UserInfo user) => _user.CopyFrom(user, false);
        /// <summary>
        /// Pending auto-login time. ScheduleLogin sets it one second ahead, and Tick clears it once
        /// TryPrepareLogin succeeds. Null means no auto-login is pending.
        /// </summary>
        System.Nullable<System.DateTime>
        _nextLoginAt;
        /// <summary>
        /// Earliest time the NeedLogin branch of Tick may call Login. It is set half a second ahead
        /// on the first NeedLogin tick, or two seconds ahead after a dropped login.
        /// </summary>
        System.Nullable<System.DateTime>
        _loginRetryAt;
        public delegate
        void
        StatusCallback();
        public enum LoginState { LoggedOut, NeedLogin, LoggingIn, LoggedIn, LoginFailed, AwaitExit, }
        /// <summary>
        /// A null network is reported through LogCondition but still stored, which is why each
        /// forwarding method below checks _network for null.
        /// </summary>
        public
        LoginSession(DisplayProfile profile, NetworkController network, string name, sbyte logLevel, sbyte workerLevel, sbyte mpsLevel, sbyte mpsNetLevel, sbyte mpsDebugLevel, bool unused, MultiplayerSession2.OptionsProvider optionsProvider, MultiplayerSession2.ActionCallback actionCallback, MultiplayerSession2.CanStartCheck canStartCheck, Logger2.LogSink logSink) : base(name, workerLevel)
        {
            _profile = profile;
            Log2.LogCondition(network != null, "No nc");
            _network = network;
            _user = new MultiplayerSession2.UserInfo();
            _logLevel = logLevel;
            _mps = new MultiplayerSession(name, mpsLevel, mpsNetLevel, mpsDebugLevel, optionsProvider, actionCallback, logSink);
            // Each session callback is bound to a method of this class, and each of those forwards
            // to _network.
            _mps.SetLoginResultHandler(new MultiplayerSession.LoginResultHandler(SetEnabled));
            _mps.SetStateChangedHandler(new MultiplayerSession.StateChangedHandler(ResetConnection));
            _mps.SetGameStartedHandler(new MultiplayerSession.GameStartedHandler(ForwardRequest));
            _mps.SetClientEventHandler(new MultiplayerSession.ClientEventHandler(ProcessUpdate));
            _mps.SetValidateJoinHandler(new MultiplayerSession.ValidateJoinHandler(TryQuery));
            _mps.SetGameConnectionProvider(new MultiplayerSession.GameConnectionProvider(ResolveRequest));
            _mps.SetConnectionCompleteHandler(new MultiplayerSession.ConnectionCompleteHandler(Refresh));
            _mps.SetSocketFactory(new MultiplayerSession.SocketFactory(GetBridge));
        }
        Nullable<DateTime>
        _lastTickLog;
        sbyte
        _logLevel;
        public override
        bool
        Initialize()
        {
            if (_logLevel != 0) Log2.LogWarn("NCT> Init");
            _initialized = true;
            return true;
        }
        /// <summary>
        /// True only while _mps.A(info) runs inside Logout. A Tick running during that call returns
        /// false instead of treating the session failure as a dropped login.
        /// </summary>
        bool
        _ignoreDisconnect;
        public
        bool
        SetupMps()
        {
            // Setup fails when the session rejects the current _user.
            if (! _mps.A(_user))
            { Log2.LogStep("MpSystemControlSetup() failed"); return false; }
            if (_logLevel != 0) Log2.LogWarn("NCT> Setup MPS");
            return true;
        }
        public
        override
        void
        OnExit
        (
            bool
            force
        )
        {
            if (_logLevel != 0) Log2.LogWarn("NCT> Exit(" + force + ")");
        }
        public
        void
        ScheduleLogin()
        {
            _nextLoginAt = DateTime.Now.AddSeconds(1);
            if (_logLevel != 0) Log2.LogWarn("NCT> Starting login shortly...");
        }
        public
        bool
        TryPrepareLogin()
        {
            // A null controller does not block the login; only a controller whose CanExit returns
            // false does.
            if (_network != null) { if (_network.CanExit() == false) return false; }
            SetState(LoginState.NeedLogin);
            return true;
        }

        /// <summary>
        /// Asks the session directly rather than reading _state, so it can differ from GetState
        /// during a pending login.
        /// </summary>
        public
        bool
        IsLoggedIn() => _mps.CanLogout();
        public
        void
        Logout
        (
            NetworkMessages.DisconnectInfo2
            info
        )
        {
            // Pending or failed logins drop straight to LoggedOut. SetState at the end still logs
            // the change and marks the controller dirty.
            if (
                _state == LoginState.NeedLogin
                ||
                _state == LoginState.LoggingIn
                ||
                _state == LoginState.LoginFailed
            )
            {
                _state = LoginState.LoggedOut;
            }
            // The warning only appears when logging is on, a session exists and no user is logged
            // in. The logout itself runs regardless.
            if (_logLevel != 0)
            if (_mps != null)
            if (_mps.CanLogout() == false)
            Log2.LogWarn("NCT> Logout: User not logged in.");
            _ignoreDisconnect = true; _mps?.A(info); _ignoreDisconnect = false;
            SetState(LoginState.LoggedOut);
        }
        public
        void
        SetEnabled
        (
            bool
            enabled
        )
        => _network?.SetPendingLogin(enabled);
        public
        void
        ResetConnection() => _network?.RequestConnect();
        public
        void
        ForwardRequest
        (
            int
            id,
            String
            title,
            String
            text,
            Nullable<sbyte>
            player,
            bool
            flag
        )
        => _network?.EnqueueChat(id, title, text, player, flag);
        public
        void
        ProcessUpdate
        (
            MultiplayerSession.ClientEvent
            clientEvent
        )
        => _network?.AddPendingMessage(clientEvent);
        public
        bool
        TryQuery
        (
            MultiplayerSession.JoinRequestKind
            kind,
            String
            first,
            String
            second,
            out
            NetworkMessages.JoinFailure
            failure
        )
        {
            // Without a controller every join is refused with Code2.
            if (_network == null)
            { failure = NetworkMessages.JoinFailure.Code2; return false; }
            return _network.FilterMessage(kind, first, second, out failure);
        }
        public
        MultiplayerSession2.PendingGame
        ResolveRequest
        (
            MultiplayerSession.GameConnectionKind
            kind
        )
        {
            // Without a controller no pending game can be provided, so the result is null.
            if (_network == null)
            { Log2.LogNoteR(null); return null; }
            return _network.GetLobbyData(kind);
        }
        public
        void
        Refresh()
        => _network?.Connected();
        ClientSession.ConnectionBridge
        GetBridge
        (
        )
        => _network?.GetMultiplayer()?.GetPreGameInfo();
        public
        void
        StopTicking()
        => _initialized = false;
        public
        void
        ReleaseMps()
        {
            _mps?.ForceReset();
            _mps = null;
        }
        public
        override
        bool
        Tick()
        {
            // Returns true here, so the worker skips this tick rather than reporting failure.
            if (_initialized == false || base.E())
            { if (_logLevel != 0) Log2.LogCritical("NCT> Not processing tick [" + _initialized + "]."); return true; }
            if (_logLevel >= 2) { Log2.IsDueDebug(ref _lastTickLog, 5, String.Format("NCT> [{0}] Tick", _state)); }
            // Reached after ReleaseMps; from then on every tick returns false.
            if (_mps == null)
            {
                Log2.LogStep("");
                return false;
            }
            if (_ignoreDisconnect)
            {
                return false;
            }
            // A session tick failure only changes state when the user was LoggedIn. That case goes
            // back to NeedLogin with a two-second delay; other states fall through.
            if (_mps.Tick() == false)
            {
                if (_ignoreDisconnect) return false;
                if (_state == LoginState.LoggedIn)
                { if (_logLevel != 0) Log2.LogCritical("NCT> Not logged in anymore."); _loginRetryAt = DateTime.Now.AddSeconds(2); SetState(LoginState.NeedLogin); return true; }
            }
            // In AwaitExit no login work is done at all.
            if (_state == LoginState.AwaitExit) return true;
            // Auto-login runs only when the scheduled time has passed, the options report
            // AutoLogin, and the session has no user logged in. If the controller cannot exit yet,
            // the attempt is pushed back another second. Example: ScheduleLogin at t=0, a tick at
            // t=1.2 with CanExit false reschedules to t=2.2.
            if (_nextLoginAt != null) if (System.DateTime.Now >= _nextLoginAt) if ((_network.OptionsProvider != null && _network.OptionsProvider()?.AutoLogin == true))
            if (_mps.CanLogout() == false)
            {
                if (TryPrepareLogin() == false)
                { ScheduleLogin(); return true; }
                else
                { _nextLoginAt = null; return true; }
            }
            switch (_state)
            {
                case LoginState.NeedLogin:
                {
                    // Login needs at least two ticks in NeedLogin. Example: the state is entered
                    // at t=0 and that tick sets the time to t=0.5. A tick at t=0.3 waits, and a
                    // tick at t=0.6 clears the time and tries to log in.
                    if (_loginRetryAt == null)
                    _loginRetryAt = DateTime.Now.AddSeconds(0.5);
                    else
                    if (System.DateTime.Now >= _loginRetryAt)
                    {
                        _loginRetryAt = null;
                        if (_mps != null)
                        {
                            // If the session already has a user, the state jumps to LoggedIn
                            // without calling Login.
                            if (_mps.CanLogout())
                            {
                                if (_logLevel != 0) Log2.LogWarn("NCT> User logged in so do not need to.");
                                SetState(LoginState.LoggedIn);
                            }
                            else
                            {
                                // When Login fails, the state is set to LoginFailed, the session
                                // is disconnected with a Client-area reason, and the tick returns
                                // false.
                                if (_mps.Login() == false)
                                { SetState(LoginState.LoginFailed); if (_mps != null) _mps?.A(false, new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.Client)); else Log2.LogStep("No _mps (NL1)"); return false; }
                                else
                                {
                                    SetState(LoginState.LoggingIn);
                                }
                            }
                        }
                        else Log2.LogStep("No _mps (NL2)");
                    }
                    break;
                }
                case LoginState.LoggingIn:
                {
                    if (_mps != null)
                    {
                        bool logIn;
                        // Polls the pending login. False means it failed and is handled like a
                        // Login failure. True with logIn false means the login is still in
                        // progress, so the state stays LoggingIn.
                        if (_mps.A(out logIn) == false)
                        { SetState(LoginState.LoginFailed); if (_mps != null) _mps?.A(false, new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.Client)); else Log2.LogStep("No _mps (LI1)"); return false; }
                        else
                        if (logIn)
                        {
                            SetState(LoginState.LoggedIn);
                        }
                    }
                    else Log2.LogStep("No _mps (LI2)");
                    break;
                }
            }
            // Every path that reaches here, including LoggedIn and LoginFailed, keeps the worker
            // running.
            return true;
        }
    }
}
