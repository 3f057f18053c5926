/*
 * Wraps one networked multiplayer session for the host app and drives its lifetime: creating it,
 * pumping it each frame, routing its screen requests and tearing it down. StartGame checks the
 * user, account, options and player limits, then builds a MultiplayerSession2. It hands the
 * session this object's own methods as callbacks, so the session can ask whether screens may
 * switch, request lobby or game screens, report its end and ask to quit. Quitting arms a countdown
 * that IsGameRunning ticks down, so the session is removed a few calls later. The
 * SessionExtensions helpers read match data without null checks at each call site.
 */
using System;
using Account;
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;

namespace Game
{
    /// <summary>
    /// Null-tolerant readers for NetworkMessages.MatchInfo, so callers can pass a missing match
    /// without checking first.
    /// </summary>
    public static class SessionExtensions
    {
        /// <summary>
        /// Returns false when either side is null and only then defers to Matches, passing strict
        /// through unchanged.
        /// </summary>
        public static bool SafeMatches(this NetworkMessages.MatchInfo info, NetworkMessages.MatchInfo other, bool strict = true)
        {
            if (info == null || other == null)
            {
                return false;
            }
            return info.Matches(other, strict);
        }

        /// <summary>
        /// A null info yields 0, so callers cannot tell a missing match from one whose id really is
        /// 0.
        /// </summary>
        public static ushort GetMatchId(this NetworkMessages.MatchInfo info)
        {
            if (info == null)
            {
                return 0;
            }
            return info.MatchId;
        }

        /// <summary>
        /// Like GetMatchId, this maps a null info to round 0.
        /// </summary>
        public static ushort GetRound(this NetworkMessages.MatchInfo info)
        {
            if (info == null)
            {
                return 0;
            }
            return info.Round;
        }
    }

    public class MultiplayerGame
    {
        private readonly DisplayProfile _displayProfile;
        private readonly LaunchManager _launchMgr;
        private readonly ActionIds _actionIds;
        private readonly NetworkOptionsController _netOptions;
        private readonly WindowManager _windowMgr;
        private readonly TextRenderer _text;
        private readonly string _appVersion;
        private readonly float _timeoutSineBeginning;
        private readonly string _gameId;
        /// <summary>
        /// Passed unchanged into every session StartGame creates.
        /// </summary>
        private readonly int _uniqueID;
        private ScreenId _appSt;
        /// <summary>
        /// The live session, or null when none is running; StartGame, RemoveSession and
        /// ClearSession are the only places that replace it.
        /// </summary>
        private MultiplayerSession2 _mp;
        private readonly string _roomName;
        private readonly float _minNeedVolume;

        /// <summary>
        /// These stay 0 until SetNetworkOptions accepts a range, and StartGame refuses to start
        /// while the minimum is below 1.
        /// </summary>
        private short _minNumPlayers;
        private short _maxNumPlayers;
        /// <summary>
        /// Any value above 0 turns on the trace messages logged through _dbg.g.
        /// </summary>
        private sbyte _dbgLvl;
        private MultiplayerSession2.SessionFlags _sessionFlags;

        private readonly UserProvider _getUserCb;
        private readonly MultiplayerSession2.PreGameProvider _preGameCb;
        private readonly MultiplayerSession2.OptionsProvider _mpOptsCb;
        private readonly MultiplayerSession2.TextCallback _textCb;
        private readonly MultiplayerSession2.LeaveHandler _leaveCb;
        private readonly LoadingStateHandler _loadScreenCb;
        private readonly ChatSession.ChatTextLoader _chatTextLoader;
        private readonly LobbyRequestHandler _goToLobbyCb;
        private readonly MainMenuHandler _goToMainMenuCb;
        private readonly ResetHandler _onResetCb;
        private readonly ReturnHandler _returnToMainScreenCb;
        private readonly MultiplayerSession2.GameValidator _gameValidatorCb;
        private readonly MultiplayerSession2.StartValidator _startValidatorCb;
        private readonly MultiplayerSession2.CanProceedCheck _isInGameCb;

        /// <summary>
        /// Written only by SetActive and read only by IsActive.
        /// </summary>
        private bool _flg_GotFatalErr;
        /// <summary>
        /// Countdown in IsGameRunning calls; 0 means no removal is pending, and ScheduleRemoval
        /// arms it at 3.
        /// </summary>
        private sbyte _retDelay;
        private readonly Logger2 _dbg;
        private readonly Logger2.LogSink _logCb;

        /// <summary>
        /// Returns whatever SetActive last stored, false until it is first called.
        /// </summary>
        public bool IsActive()
        {
            return _flg_GotFatalErr;
        }

        public MultiplayerGame(
            DisplayProfile displayProfile,
            LaunchManager launchMgr,
            ActionIds actionIds,
            NetworkOptionsController netOptions,
            WindowManager windowMgr,
            TextRenderer text,
            string appVersion,
            float timeoutSecBegin,
            string gameId,
            int uniqueID,
            ScreenId appSt,
            string roomName,
            float minNeedVolume,
            ChatSession.ChatTextLoader chatTextLoader,
            UserProvider getUserCb,
            MultiplayerSession2.OptionsProvider mpOptsCb,
            MultiplayerSession2.PreGameProvider preGameCb,
            MultiplayerSession2.TextCallback textCb,
            MultiplayerSession2.LeaveHandler leaveCb,
            LoadingStateHandler loadScreenCb,
            LobbyRequestHandler goToLobbyCb,
            MainMenuHandler goToMainMenuCb,
            ResetHandler onResetCb,
            ReturnHandler returnToMainScreenCb,
            MultiplayerSession2.GameValidator gameValidatorCb,
            MultiplayerSession2.StartValidator startValidatorCb,
            MultiplayerSession2.CanProceedCheck isInGameCb,
            Logger2.LogSink logCb
            )
        {
            _displayProfile = displayProfile;
            _launchMgr = launchMgr;
            _actionIds = actionIds;
            _netOptions = netOptions;
            _windowMgr = windowMgr;
            _text = text;
            _appVersion = appVersion;
            _timeoutSineBeginning = timeoutSecBegin;
            _gameId = gameId;
            _uniqueID = uniqueID;
            _appSt = appSt;
            _roomName = roomName;
            _minNeedVolume = minNeedVolume;
            _chatTextLoader = chatTextLoader;
            _getUserCb = getUserCb;
            _mpOptsCb = mpOptsCb;
            _preGameCb = preGameCb;
            _textCb = textCb;
            _leaveCb = leaveCb;
            _loadScreenCb = loadScreenCb;
            _goToLobbyCb = goToLobbyCb;
            _goToMainMenuCb = goToMainMenuCb;
            _onResetCb = onResetCb;
            _returnToMainScreenCb = returnToMainScreenCb;
            _gameValidatorCb = gameValidatorCb;
            _startValidatorCb = startValidatorCb;
            _isInGameCb = isInGameCb;

            // Log lines are tagged with the game id plus ":NG", and the same sink is kept so it
            // can be handed on to each new session.
            _dbg = new Logger2(_gameId + ":NG", logCb, "NetworkGame::", 0, false);
            _logCb = logCb;
        }


        /// <summary>
        /// Rejects a non-positive bound or an inverted range (for example min 3, max 2) and keeps
        /// the earlier values. A valid range is stored, and it is pushed to the current session if
        /// one exists.
        /// </summary>
        public void SetNetworkOptions(short minNumPlayers, short maxNumPlayers, sbyte dbgLvl, MultiplayerSession2.SessionFlags flags)
        {
            if(minNumPlayers <= 0 || maxNumPlayers <= 0 || maxNumPlayers < minNumPlayers)
            {
                _dbg.L(null);
                return;
            }
            _minNumPlayers = minNumPlayers;
            _maxNumPlayers = maxNumPlayers;
            _dbgLvl = dbgLvl;
            _sessionFlags = flags;
            // With no session yet this does nothing, and StartGame applies the stored limits after
            // it builds one.
            ApplyPlayerLimits();
        }

        public MultiplayerSession2 GetSession()
        {
            return _mp;
        }
        public Account2 GetUser()
        {
            return _getUserCb?.Invoke();
        }
        public NetworkAccount GetAccount()
        {
            return this.GetUser()?.iJ;
        }
        public NetworkController GetGameState()
        {
            return this.GetSession()?.GetNetworkController();
        }

        /// <summary>
        /// Returns false only when the user has iK set and RefreshAvatar fails; the session's
        /// TryFinishConnection is pumped either way, even when there is no account.
        /// </summary>
        public bool Update()
        {
            bool ret = true;

            if(this.GetAccount() != null)
            {
                bool isSig = this.GetUser()?.iK ?? false;

                if (isSig)
                {
                    if (this.GetAccount().RefreshAvatar() == false)
                    {
                        ret = false;
                    }
                }
            }

            _mp?.TryFinishConnection();

            return ret;
        }

        private void ApplyPlayerLimits()
        {
            _mp?.SetPlayerLimits(_minNumPlayers, _maxNumPlayers, _sessionFlags);
        }

        /// <summary>
        /// Stops the account avatar and resets the session's connection, but keeps the session
        /// object itself.
        /// </summary>
        public void Reset()
        {
            this.GetAccount()?.StopAvatar();

            _mp?.ResetConnection();
        }

        public void Suspend()
        {
            _mp?.Pump();
        }

        public void SetActive(bool flg)
        {
            _flg_GotFatalErr = flg;
        }

        /// <summary>
        /// Each call ticks a pending removal countdown: after ScheduleRemoval sets 3, the third
        /// call reaches 0 and removes the session. After that _mp is null, so the same call returns
        /// false.
        /// </summary>
        public bool IsGameRunning()
        {
            if (_retDelay > 0)
            {
                _retDelay--;
                if (_retDelay == 0)
                {
                    RemoveSession();
                }
            }

            if (_mp != null)
            {
                if(_mp.ProcessLeave())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any running session is disconnected before any check, so a failed start still leaves no
        /// session. Returns true only when the new session exposes a network controller.
        /// </summary>
        public bool StartGame(NetworkMessages.GameType gType, string roomId, bool flg_enterLobby)
        {
            if (_dbgLvl > 0) _dbg.g(String.Format("Starting [{0}:{1}]...", gType, roomId));
            _loadScreenCb?.Invoke(true);

            if(StringUtil.A(_roomName, "MpSystemTest"))
            {
                for(int i = 0; i < 10; i++)
                {
                    _dbg.F("Dbg> USING MP SYSTEM TEST");
                }
            }

            // A removal countdown armed for the old session is cleared here so it cannot tear down
            // the new one.
            _retDelay = 0;

            if(_mp != null)
            {
                _dbg.K(null);
                _mp.Disconnect();
                _mp = null;
            }


            Account2 usr = this.GetUser();
            if (usr == null)
            {
                _dbg.i("No user.");
                return false;
            }

            if (this.GetAccount() == null)
            {
                _dbg.i("No account.");
                return false;
            }

            var options = _mpOptsCb?.Invoke();
            if (options == null)
            {
                _dbg.i("No mp options.");
                return false;
            }
            // A port below 1024 resets the options object to defaults and fails this attempt, so
            // the caller has to call StartGame again to use them.
            if (options.PortNum < 1024)
            {
                _dbg.i("Local port not ok (" + options.PortNum + "). Setting default options.");
                options.SetDefault();

                return false;
            }

            byte[] appID = new byte[64];
            appID[0] = (byte)'C';

            // The raised minimum is written back to the field, so it remains 2 for later starts.
            if(_minNumPlayers == 1)
            {
                _dbg.E("MP: Changing min num players to 2.");
                _minNumPlayers = 2;
            }
            // With SetNetworkOptions never called the minimum is still 0 and is rejected here; a
            // maximum above 5 is rejected too.
            if(_minNumPlayers < 1 || _maxNumPlayers > 5)
            {
                _dbg.i("Problem [" + _minNumPlayers + ", " + _maxNumPlayers + "].");
                return false;
            }

            var room = new NetworkMessages.Room(_roomName, gType, roomId);

            // The room is registered with the account before the session is built from it.
            this.GetAccount().AddRoomRanking(room);

            // The options object found above is captured by the lambda, so the session always gets
            // that same instance. Several of this object's methods are passed as the session's
            // callbacks.
            _mp = new MultiplayerSession2(_displayProfile,
                          _launchMgr,
                          _actionIds,
                          usr,
                          _appVersion,
                          _timeoutSineBeginning,
                          _gameId,
                          _uniqueID,
                          _minNeedVolume,
                          room,
                          usr.A(),
                          usr.A(true),
                          usr.iI,
                          this.GetAccount().GetAccountDetails().ayn,
                          this.GetAccount().GetAccountDetails().ayP,
                          appID,
                          this.GetAccount().IsVerifiedUser(),
                          _text,
                          _windowMgr,
                          _netOptions,
                          new MultiplayerSession2.OptionsProvider(() => options),
                          _preGameCb,
                          _isInGameCb,
                          _textCb,
                          new MultiplayerSession2.ReadyCheck(CanSwitchScreen),
                          _leaveCb,
                          new MultiplayerSession2.StateChangeHandler(this.RequestScreens),
                          new MultiplayerSession2.ReleaseCallback(OnSessionEnd),
                          (uint)_appSt,
                          (uint)ActionIds.Options,
                          new MultiplayerSession2.QuitCallback(ReturnToMainScreen),
                          _gameValidatorCb,
                          _startValidatorCb,
                          _chatTextLoader,
                          _logCb
                          );

            // If the new session has no network controller, the reference is dropped and start
            // fails.
            if(this.GetGameState() == null)
            {
                _dbg.S(null);
                _mp = null;
                return false;
            }

            // Applies the range stored by SetNetworkOptions, because any earlier call found no
            // session to apply it to.
            ApplyPlayerLimits();
            _retDelay = 0;

            if(_dbgLvl > 0) _dbg.g("Done.");
            _loadScreenCb?.Invoke(false);

            if(flg_enterLobby)
            {
                if (_dbgLvl > 0) _dbg.g("Going to lobby.");
                // When the caller asks to enter the lobby, the window manager is sent to the
                // status screen straight away.
                _windowMgr.A(NetworkOptionsController.StatusScreen, null);
            }

            return true;
        }
        

        /// <summary>
        /// Invoked by the session through its StateChangeHandler. Both flags may be set, in which
        /// case the lobby handler runs before the main menu handler.
        /// </summary>
        public void RequestScreens(bool flg_goToLobby, bool flg_goToGame)
        {
            if(_dbgLvl > 0) _dbg.g("(" + flg_goToLobby + ", " + flg_goToGame + ")");

            if(_windowMgr == null)
            {
                _dbg.S(null);
                return;
            }

            // A request arriving while a game is in progress is only logged; the screen change
            // still goes ahead.
            if(_isInGameCb?.Invoke() ?? false)
            {
                _dbg.i("Got go to screen request during a MP game (" + flg_goToLobby + ", " + flg_goToGame + ")");
            }

            if (flg_goToLobby && _goToLobbyCb != null)
            {
                // Only go to the lobby screen if not already going there.
                if(_windowMgr.i() == false || _windowMgr.J() != NetworkOptionsController.StatusScreen)
                {
                    _goToLobbyCb(NetworkOptionsController.StatusScreen);
                }
            }
            if (flg_goToGame && _goToMainMenuCb != null)
            {
                // Only go to the game screen if not already going there.
                if (_windowMgr.i() == false || _windowMgr.J() != NetworkOptionsController.RootScreen)
                {
                    _goToMainMenuCb(NetworkOptionsController.RootScreen);
                }
            }
        }

        /// <summary>
        /// Passed to the session as its ReadyCheck. Switching is refused while a game is in
        /// progress, and also when the network options controller is missing or CanGoBack is not
        /// true.
        /// </summary>
        public bool CanSwitchScreen()
        {
            if(_dbgLvl > 0) _dbg.g(".");

            if (_isInGameCb?.Invoke() ?? false)
            {
                return false;
            }

            if (_netOptions?.CanGoBack() != true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passed to the session as its release callback and forwards to the reset handler, if one
        /// was given.
        /// </summary>
        public void OnSessionEnd()
        {
            if(_dbgLvl > 0) _dbg.g(".");

            _onResetCb?.Invoke();
        }

        /// <summary>
        /// Passed to the session as its quit callback. The return handler runs only while the
        /// status or root screen is active. Removal is scheduled in every case and happens three
        /// IsGameRunning calls later, not at once.
        /// </summary>
        public void ReturnToMainScreen()
        {
            if(_dbgLvl > 0) _dbg.g(".");

            if(_windowMgr?.i() ?? false)
            {
                if(_windowMgr.J() == NetworkOptionsController.StatusScreen || _windowMgr.J() == NetworkOptionsController.RootScreen)
                {
                    if (_returnToMainScreenCb != null)
                    {
                        if(_dbgLvl > 0) _dbg.g("Going back to main screen");

                        _returnToMainScreenCb();
                    }
                    else
                    {
                        _dbg.h("_returnToMainScreenCb is not set.");
                    }
                }
            }
            
            ScheduleRemoval();
        }

        /// <summary>
        /// Short-named aliases that forward to RemoveSession, StartGame and SetSessionActive with
        /// the same arguments.
        /// </summary>
        public void H() => this.RemoveSession();
        public bool A(NetworkMessages.GameType gType, string roomId, bool flg_enterLobby) => this.StartGame(gType, roomId, flg_enterLobby);
        public void A(bool flg_mute) => this.SetSessionActive(flg_mute);

        /// <summary>
        /// Forwards the flag to the session's SetNetworkControl and does nothing when no session
        /// exists.
        /// </summary>
        public void SetSessionActive(bool flg_mute)
        {
            if(_mp != null)
            {
                _mp.SetNetworkControl(flg_mute);
            }
        }
        
        /// <summary>
        /// Passes both optional values to TryPrepareSavedPlayers only when the user has iK set, a
        /// game is in progress and a session exists. Otherwise it returns quietly, logging only for
        /// the missing user or session.
        /// </summary>
        public void SetLatency(float? muteVol = null, bool? muteOff = null)
        {
            if(this.GetUser()?.iK != true)
            {
                _dbg.i("User not loaded.");
                return;
            }

            if(_isInGameCb?.Invoke() != true)
            {
                return;
            }

            if(this.GetSession() == null)
            {
                _dbg.i("No mp");
                return;
            }

            this.GetSession().TryPrepareSavedPlayers(muteVol, muteOff);
        }

        public void ScheduleRemoval()
        {
            if(_dbgLvl > 0) _dbg.g("");

            _retDelay = 3;
        }

        /// <summary>
        /// Clears any pending countdown first, shows the loading state, then disconnects and drops
        /// the session. Calling it with no session still shows the loading state.
        /// </summary>
        public void RemoveSession()
        {
            if(_dbgLvl > 0) _dbg.g("Removing...");

            _retDelay = 0;
            _loadScreenCb?.Invoke(true);

            _mp?.Disconnect();
            _mp = null;

            if(_dbgLvl > 0) _dbg.g("done.");
        }
        

        /// <summary>
        /// Drops the session reference without calling Disconnect and leaves any pending removal
        /// countdown running.
        /// </summary>
        public void ClearSession()
        {
            _loadScreenCb?.Invoke(true);

            _mp = null;
        }

        /// <summary>
        /// Callback types the host supplies to the constructor; the ScreenId handlers receive the
        /// screen to go to.
        /// </summary>
        public delegate Account2 UserProvider();
        public delegate void LobbyRequestHandler(ScreenId p0);
        public delegate void ResetHandler();
        public delegate void LoadingStateHandler(bool p0);
        public delegate void MainMenuHandler(ScreenId p0);
        public delegate void ReturnHandler();
    }
}
