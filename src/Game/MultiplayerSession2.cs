/*
 * Holds one player's multiplayer session. It keeps the room, the identity and the account, and
 * owns a NetworkController and a ClientSession (the pregame), both built in the constructor and
 * driven each frame through ProcessLeave, Tick, Pump and TryHandleInput. In ranked and casual
 * rooms it records who is still present in a SavedPlayers snapshot. HandlePlayerQuit turns that
 * snapshot into a PlayerQuittingGameData record stored in Options, and ValidateQuitData later
 * submits that record's score and clears it. SubmitScoresAsync and SubmitScores send finished
 * results, Disconnect tears everything down, and static flags shared by all instances gate retries
 * and casual play.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using ProtoBuf;
using Account;
using Utilities;
using App.Core;
using App.Menus;
using App.Widgets;
using Room = Game.NetworkMessages.Room;
using GameType = Game.NetworkMessages.GameType;

namespace Game
{
	
	/// <summary>
	/// Multiplayer.
	/// </summary>
	public class MultiplayerSession2
	{
        /// <summary>
        /// Set by CreatePendingGame, cleared by ResetPendingGame and Disconnect, and read by
        /// TryStartGame, which fails while it is null.
        /// </summary>
        private PendingGame pendingGame;

        /// <summary>
        /// Written into Options.PortNum by SetDefault.
        /// </summary>
        private const int DefaultPort = 43410;
        /// <summary>
        /// Bounds the slot loop in TryPrepareSavedPlayers and equals the 16-element
        /// savedPlayerSlots array in SavedPlayers.
        /// </summary>
        public const int MaxPlayerSlots = 16;
        public const int MaxPlayerSlotsLimit = 16;


        public PendingGame GetPendingGame() => this.pendingGame;
        public bool HasPendingGame() => this.pendingGame != null;


        public string GetUserName() => this.userName;
        /// <summary>
        /// Returns the same value as GetGameType.
        /// </summary>
        public GameType b() => this.GetGameType();
        /// <summary>
        /// Unset when no room is held, so every type check below then answers false.
        /// </summary>
        public GameType GetGameType() => this.room == null
                                    ? GameType.Unset 
                                    : this.room.GameType;
        /// <summary>
        /// Competitive and Casual are the types that get the account checks in the constructor,
        /// saved-player tracking and quit records.
        /// </summary>
        public bool IsRankedOrCasual()
        {
            if(this.GetGameType() == GameType.Competitive || 
               this.GetGameType() == GameType.Casual) return true;
            return false;
        }
        /// <summary>
        /// Adds TestCustomGame to the previous set; CanJoinRoom and SubmitScoresAsync accept this
        /// wider set.
        /// </summary>
        public bool IsRankedOrCasualOrTest()
        {
            if(this.GetGameType() == GameType.Competitive || 
               this.GetGameType() == GameType.Casual || 
               this.GetGameType() == GameType.TestCustomGame) return true;
            return false;
        }
        public bool IsCompetitiveOrTest()
        {
            if(this.GetGameType() == GameType.Competitive || 
               this.GetGameType() == GameType.TestCustomGame) return true;
            return false;
        }
        public bool IsCompetitive()
        {
            if(this.GetGameType() == GameType.Competitive) return true;
            return false;
        }
        public bool IsCasual()
        {
            if(this.GetGameType() == GameType.Casual) return true;
            return false;
        }
        public bool IsPrivate()
        {
            if(this.GetGameType() == GameType.Private) return true;
            return false;
        }
        /// <summary>
        /// Null when no room is held; SubmitScores passes this name to SubmitGameResult.
        /// </summary>
        public string GetRoomName() => this.room == null ? null : this.room.RoomName;

        public Logger2 GetLogger() => this.log;
        /// <summary>
        /// Same text as the logger name built in the constructor.
        /// </summary>
        public override string ToString() => this.userName + ":MP";

        /// <summary>
        /// For Competitive or Casual rooms the account checks on account.iJ must pass. If they
        /// fail, the constructor logs and returns before the network controller and pregame are
        /// created, so both stay null; the null-conditional calls throughout the class tolerate
        /// such a session.
        /// </summary>
        public MultiplayerSession2(DisplayProfile displayProfile, LaunchManager launchManager, ActionIds actionIds, Account2 account,
                    string controllerName, float controllerValue, string controllerLabel, int reserved, float loginVersion, Room room, ushort userId,
                    string userName, string userCountryCode, string userAvatarText, string userAvatarTextV2, byte[] userExtraInfo, bool accountVerified,
                    TextRenderer textRenderer, WindowManager windowManager, NetworkOptionsController optionsController,
                    OptionsProvider optionsProvider, PreGameProvider soundsProvider,
                    CanProceedCheck canProceedCheck, TextCallback textCallback, ReadyCheck readyCheck, LeaveHandler leaveHandler,
                    StateChangeHandler stateChangeHandler, ReleaseCallback releaseCallback, uint firstScreen, uint secondScreen,
                    QuitCallback quitCallback, GameValidator gameValidator, StartValidator startValidator,
                    ChatSession.ChatTextLoader chatTextLoader, Logger2.LogSink logSink)
		{
			// The logger is created first so the early return below can report.
			this.log = new Logger2(userName + ":MP", logSink, "Mp::", 0, false);
			this.displayProfile = displayProfile;
			this.account = account;
			this.launchManager = launchManager;
			this.actionIds = actionIds;
			this.textRenderer = textRenderer;
			this.windowManager = windowManager;
			this.loginVersion = loginVersion;
			// The room must be set before the type checks below, because IsRankedOrCasual reads
			// it.
			this.room = new Room(room);
			this.userId = userId;
			this.userName = userName;
			this.userCountryCode = userCountryCode;
			this.userAvatarText = userAvatarText;
			this.userAvatarTextV2 = userAvatarTextV2;
			this.userExtraInfo = ArrayHelper.CloneArray(userExtraInfo, true);
			this.accountVerified = accountVerified;
			this.optionsProvider = optionsProvider;
			this.soundsProvider = soundsProvider;
			this.canProceedCheck = canProceedCheck;
			this.quitCallback = quitCallback;
			this.gameValidator = gameValidator;
			this.startValidator = startValidator;
			this.chatTextLoader = chatTextLoader;


            // Ranked and casual sessions replace the caller's identity with the account's name,
            // country and avatar texts and a constant user id, so BuildUserInfo and the
            // saved-player snapshot use the account identity.
            if(this.IsRankedOrCasual())
            {
                if(this.account == null || this.account.iJ?.e() != true || !this.account.iJ.g())
                {
                    this.log.S(null);
                    return;
                }

                this.userId = 30090;
                this.userName = this.account.iJ.a().ayg;
                this.userCountryCode = this.account.iJ.B().ayM;
                this.userAvatarText = this.account.iJ.B().ayn;
                this.userAvatarTextV2 = this.account.iJ.B().ayP;
            }


            // The controller is built before the pregame, and both read the session fields
            // assigned above, so these calls must stay after every assignment.
            this.CreateNetworkController(textRenderer, windowManager, optionsController, controllerName, controllerValue, controllerLabel,
                    optionsProvider, soundsProvider, stateChangeHandler, textCallback, readyCheck,
                    leaveHandler, releaseCallback, firstScreen, secondScreen, chatTextLoader, logSink);

            this.CreatePreGame(logSink);
        }



        /// <summary>
        /// Call this after construction: CreateNetworkController has already pushed the still-zero
        /// tuning values to the controller, and the ApplyNetworkSettings call at the end pushes the
        /// real ones.
        /// </summary>
        public void SetPlayerLimits(short minNumPlayers, short maxNumPlayers, SessionFlags flags)
        {
            this.minNumPlayers = minNumPlayers;
            this.maxNumPlayers = maxNumPlayers;
            // debugLevel and quitDebugLevel gate the extra logging in the leave, start and
            // saved-player methods. RequestLeave and LeavePreGame log only at 1 or more; the other
            // checks fire on any nonzero value.
            this.debugLevel = flags.connectRetries;
            this.quitDebugLevel = flags.connectRetriesAlt;
            this.stateTimeoutSetting = flags.stateTimeoutSetting;
            this.stateTimeoutSettingAlt = flags.stateTimeoutSettingAlt;
            this.retryLimitSetting = flags.retryLimitSetting;
            this.retryLimitSettingAlt = flags.retryLimitSettingAlt;
            this.heartbeatSetting = flags.heartbeatSetting;
            this.heartbeatSettingAlt = flags.heartbeatSettingAlt;
            this.reconnectSetting = flags.reconnectSetting;
            this.reconnectSettingAlt = flags.reconnectSettingAlt;
            this.maxRetriesSetting = flags.maxRetriesSetting;

            this.ApplyNetworkSettings();
        }
        /// <summary>
        /// Logs and drops any existing controller before building a new one. It passes this session
        /// to the new controller and casts the two screen numbers to ScreenId.
        /// </summary>
        private void CreateNetworkController(TextRenderer textRenderer, WindowManager windowManager, NetworkOptionsController optionsController,
                        string controllerName, float controllerValue, string controllerLabel,
                        OptionsProvider optionsProvider, PreGameProvider soundsProvider, StateChangeHandler stateChangeHandler,
                        TextCallback textCallback, ReadyCheck readyCheck,
                        LeaveHandler leaveHandler, ReleaseCallback releaseCallback,
                        uint firstScreen, uint secondScreen, ChatSession.ChatTextLoader chatTextLoader, Logger2.LogSink logSink)
        {
            if (this.networkController != null)
            {
                this.log.K(null);
                this.networkController = null;
            }


            // A null account or a null C() result reaches the controller as a null argument
            // instead of throwing here.
            this.networkController = new NetworkController(this.displayProfile, this.launchManager, this.actionIds,
                             this.account?.C()?.i(),
                            controllerName, controllerValue, controllerLabel,
                            this,
                            textRenderer, windowManager, optionsController,
                            optionsProvider, soundsProvider, stateChangeHandler, textCallback, readyCheck, leaveHandler, releaseCallback,
                            (ScreenId)firstScreen, (ScreenId)secondScreen,
                            chatTextLoader, null, null, logSink);

            this.ApplyNetworkSettings();
        }


        /// <summary>
        /// Does nothing while no controller exists, so values set earlier take effect only through
        /// CreateNetworkController or a later call.
        /// </summary>
        public void ApplyNetworkSettings() => this.networkController?.SetThreadOptions(this.stateTimeoutSetting, this.stateTimeoutSettingAlt,
                                    this.retryLimitSetting, this.retryLimitSettingAlt,
                                    this.heartbeatSetting, this.heartbeatSettingAlt,
                                    this.reconnectSetting, this.reconnectSettingAlt,
                                    this.maxRetriesSetting);
        public NetworkController GetNetworkController() => this.networkController;
        /// <summary>
        /// Does nothing without a window manager.
        /// </summary>
        public void BackSelection() => this.windowManager?.GoBack();
		
		
        /// <summary>
        /// Like CreateNetworkController, logs and discards any earlier pregame, then builds a
        /// ClientSession that shares this session's renderer, window manager, account and
        /// providers.
        /// </summary>
        private void CreatePreGame(Logger2.LogSink logSink)
        {
            if (this.preGame != null)
            {
                this.log.K(null);
                this.preGame = null;
            }


            this.preGame = new ClientSession(this.displayProfile, this.launchManager, this.textRenderer, this.windowManager,
                              this, this.account,
                              this.optionsProvider, this.soundsProvider, this.chatTextLoader, logSink);
        }
        /// <summary>
        /// GetClientSession, GetSession and H all return this same object.
        /// </summary>
        [DebuggerStepThrough]
        public ClientSession GetPreGame() => this.preGame;
        public ClientSession GetClientSession() => this.GetPreGame();
        public ClientSession GetSession() => this.GetPreGame();
        public ClientSession H() => this.GetPreGame();
        /// <summary>
        /// Null when there is no pregame; h returns the same value.
        /// </summary>
        public ChatPanel GetPreGameState() => this.preGame?.i();
        public ChatPanel h() => this.GetPreGameState();

        /// <summary>
        /// Evaluates as (controller present and able to send chat) or (chat panel typing check), so
        /// the chat panel alone can make it true.
        /// </summary>
        public bool IsInGameOrWaiting() => this.networkController != null && this.networkController.CanSendChat() || this.GetPreGameState()?.IsTypingOrRecent(true) == true;
        public ClientSession.ConnectionBridge GetPreGameInfo() => this.preGame?.h();
		 


        /// <summary>
        /// Only sets a flag; the teardown waits for the next ProcessLeave call. Without a
        /// controller the request is dropped, so the flag never stays set on a session with nothing
        /// to tear down.
        /// </summary>
        public void RequestLeave()
        {
            if(this.networkController == null)
                return;

            if(this.debugLevel >= 1)
                this.log.g(".");

            this.leaveRequested = true;
        }
        /// <summary>
        /// Per-frame step that returns true when the controller's Update does. A pending leave
        /// resets the controller, clears its port state, drops it, fires quitCallback and returns
        /// false for that frame. Otherwise the pregame's Q step runs only when there is no
        /// controller or its Update returned false.
        /// </summary>
        public bool ProcessLeave()
        {
            if(this.leaveRequested)
            {
                this.leaveRequested = false;

                if(this.networkController != null)
                {
                    if(this.debugLevel != 0)
                        this.log.g("Removing network control");

                    this.networkController.Reset();
                    this.networkController.ClearPortState();
                    this.networkController = null;


                    // Without a callback only a warning is logged; the controller has been torn
                    // down either way.
                    if(this.quitCallback != null) this.quitCallback.Invoke();
                    else this.log.i("Warning: no callback setup (ncd).");

                    return false;
                }
            }

            if(this.networkController?.Update() ?? false) return true;

            this.preGame?.Q();
            return false;
        }
        /// <summary>
        /// Runs the controller before the pregame; either one may be null.
        /// </summary>
        public void Tick()
        {
            this.networkController?.OnFrame();
            this.preGame?.q();
        }

        /// <summary>
        /// While the window manager's W check is true, neither part sees input. Otherwise the
        /// controller gets the event first, and the pregame sees it only if the controller did not
        /// consume it.
        /// </summary>
        public bool TryHandleInput(InputEvents.InputEvent input)
        {
            if(this.windowManager?.W() ?? false) return false;

            if(this.networkController != null && this.networkController.HandleInputEvent(input)) return true;
            if(this.preGame != null && this.preGame.A(input)) return true;

            return false;
        }
        /// <summary>
        /// Also true when there is no pregame at all.
        /// </summary>
        public bool IsPreGameReady() => this.preGame == null || this.preGame.S();
        /// <summary>
        /// Reports the pregame's E(-1) result, but loads the sounds whatever that result is.
        /// </summary>
        public bool TryFinishConnection()
        {
            bool ready = true;

            if(this.preGame != null && !this.preGame.E(-1)) ready = false;

            this.soundsProvider?.Invoke()?.LoadSounds((SoundEngine) null, false);

            return ready;
        }
        /// <summary>
        /// Counterpart of TryFinishConnection: unloads the sounds, then calls the pregame's e(-1).
        /// </summary>
        public void ResetConnection()
        {
            this.soundsProvider?.Invoke()?.UnloadSounds();

            if(this.preGame != null) this.preGame.e(-1);
        }

        /// <summary>
        /// Forwarded to the controller's SetGameFlag; ignored when there is no controller.
        /// </summary>
        public void SetNetworkControl(bool enabled) => this.networkController?.SetGameFlag(enabled);

        /// <summary>
        /// Same as Pump.
        /// </summary>
        public void Refresh() => this.Pump();
        public void Pump()
        {
            this.networkController?.RefreshUi();

            this.preGame?.s();
        }


        /// <summary>
        /// Every reader of options goes through here, so a null provider or a null result is logged
        /// and returns null. BuildUserInfo, HandlePlayerQuit and ValidateQuitData all stop on that
        /// null.
        /// </summary>
        public Options GetOptions()
        {
            Options options = this.optionsProvider?.Invoke();

            if(options == null) {this.log.S(null); return null;}

            return options;
        }

        /// <summary>
        /// Returns null when the user id is 0, the name check fails, the room is not set up, the
        /// account program name check fails or no options exist. TryPrepareSavedPlayers and
        /// GetSavedPlayers use the result to key the saved-player snapshot.
        /// </summary>
        public UserInfo BuildUserInfo()
        {
            if(this.userId <= 0 || StringUtil.A(this.userName))
            {
                this.log.S(null);
                return null;
            }
            if(this.room?.IsSetup(true) != true)
            {
                this.log.S(null);
                return null;
            }
            if(this.account?.iJ == null || StringUtil.A(this.account.iJ.A()))
            {
                this.log.S(null);
                return null;
            }

            // The four option-derived members below each call GetOptions again, so each one asks
            // optionsProvider afresh.
            if(this.GetOptions() == null) return null;

            // Room and PlayerQuittingGameData are constructed as new objects from the session's
            // own, so a holder of the UserInfo does not share those instances with the session.
            var userInfo = new UserInfo()
            {
                LoginVersion = this.loginVersion,
                NetProgramName = this.account.iJ.A(),
                Room = new Room(this.room),
                UserId = this.userId,
                UserName = this.userName,
                UserCountryCode = this.userCountryCode,
                UserAvatarText = this.userAvatarText,
                UserAvatarTextV2 = this.userAvatarTextV2,
                UserExtraInfo = ArrayHelper.CloneArray(this.userExtraInfo, true),
                AccountVerified = this.accountVerified,
                ServerIPHolder = this.GetOptions().ServerIPHolder,
                PlayerQuittingGameData = new PlayerQuittingGameData(
                                            this.GetOptions().PlayerQuittingGameData),
                MinNumPlayers = this.minNumPlayers,
                MaxNumPlayers = this.maxNumPlayers,
                ShowUsersGoingOnline = this.GetOptions().ShowComingOnline,
                ShowUsersGoingOffline = this.GetOptions().ShowGoingOffline
            };


            // A missing ServerIPHolder is only logged; the UserInfo is still returned.
            if(userInfo.ServerIPHolder == null)
                Log2.LogStep("No ServerIPHolder.");


            if(this.account != null)
            {
                // Values above 10000 are capped before the ushort cast: 12000 is stored as 10000,
                // while 750 stays 750.
                var tmp = this.account.ii;
                
                // 10,000
                if(tmp > 10000) tmp = 10000;

                userInfo.RunCounter_16 = (ushort)tmp;
            }
            else userInfo.RunCounter_16 = 0;


            return userInfo;
        }


        /// <summary>
        /// Replaces any earlier pending game with a fresh empty one and returns it, so the caller
        /// can fill it before TryStartGame.
        /// </summary>
        public PendingGame CreatePendingGame()
        {
            if(this.debugLevel != 0)
                this.log.g(".");

            if(this.pendingGame != null)
            {
                this.log.K(null);
                this.pendingGame = null;
            }

            this.pendingGame = new PendingGame();
            return this.pendingGame;
        }
		/// <summary>
		/// The pregame must exist, and its L() runs before the pending game and validator are
		/// checked; L() runs again after a validator or start refusal. startMode is only tested for
		/// being above zero, so 1 sets the start flag and 0 or -1 do not. On success the
		/// saved-player snapshot is dropped.
		/// </summary>
		public bool TryStartGame(ResultHandler resultHandler, sbyte startMode)
        {
            if(this.debugLevel != 0)
                this.log.g(".");

            if (this.preGame  == null) {this.log.S(null); return false;}
            this.preGame.L();
            
            if (this.pendingGame  == null) {this.log.S(null); return false;}
            if (this.gameValidator  == null) {this.log.S(null); return false;}

            if(!this.gameValidator.Invoke(this.preGame))   {this.preGame.L(); return false;}
            if(!this.preGame.A(this.GetGameType(), this.pendingGame, resultHandler, startMode > 0))   {this.preGame.L(); return false;}

            this.ClearSavedPlayers();

            return true;
        }

        /// <summary>
        /// Needs both a window manager and a start validator. A refusal from the validator returns
        /// false without logging. On success it plays GameStarting and drops the saved-player
        /// snapshot.
        /// </summary>
        public bool TrySubmitStart()
        {
            if(this.windowManager == null) {this.log.S(null); return false;}

            if(this.debugLevel != 0)
                this.log.g(".");

            if(this.startValidator == null) {this.log.S(null); return false;}
            if(!this.startValidator()) return false;


            this.soundsProvider?.Invoke()?.PlayEvent(MultiplayerSession.ClientEvent.GameStarting);

            this.ClearSavedPlayers();

            return true;
        }
        /// <summary>
        /// Drops only the snapshot; the pending game is kept.
        /// </summary>
        public void ClearPendingGameState()
        {
            if(this.debugLevel != 0)
                this.log.g(".");
            
            this.ClearSavedPlayers();
        }

	        
        /// <summary>
        /// First refreshes the snapshot with completion 1, so TryPrepareSavedPlayers treats the
        /// game as finished. Casual rooms are then refused while the static quitPermitted flag is
        /// false, its starting value; otherwise the account's check on the current room decides.
        /// </summary>
        public bool CanJoinRoom(bool? winning)
        {
            if(this.account?.iJ == null) {this.log.S(null); return false;}

            if(!this.IsRankedOrCasualOrTest()) return false;
            
            this.TryPrepareSavedPlayers(1f, winning);


            if(this.IsCasual() && !MultiplayerSession2.GetQuitPermitted()) return false;


            return this.account.iJ.a(this.room);
        }
        /// <summary>
        /// Acts only while the pregame's X() check is true; quit selects DisconnectReason.Quit,
        /// otherwise Left.
        /// </summary>
        public void LeavePreGame(bool quit)
        {
            var session = this.GetPreGame();

            if(session?.X() == true)
            {
                ClientSession.DisconnectReason reason = quit ? ClientSession.DisconnectReason.Quit : ClientSession.DisconnectReason.Left;

                if(this.debugLevel >= 1)
                    Log2.LogSuccess("Local player leaving [r:" + reason.ToString() + "].");
                
                session.LeaveLocal(reason, false, null);
            }
        }
        /// <summary>
        /// Writes or empties the quit record in Options.PlayerQuittingGameData. Outside ranked and
        /// casual rooms nothing happens unless force is set. With removeGame, the record is emptied
        /// when at most one player remains or someone has left, and left untouched when no pregame
        /// is active. With saveQuit false the record is emptied; with saveQuit true a new record is
        /// built from the snapshot.
        /// </summary>
        public void HandlePlayerQuit(bool saveQuit, bool removeGame, bool force, bool? winning = null, float? completed = null)
        {
            if(this.account == null) {this.log.S(null); return;}

            var sc = this.GetOptions();

            if(sc == null) {this.log.S(null); return;}


            if(!this.IsRankedOrCasual() && !force) return;
            
            var sqDate = CalendarDate.k();

            #region "Set Player Quitting Game Data"

            if(removeGame) // If remove game too
            {
                ClientSession	preGame1 = this.GetPreGame();

                if(preGame1?.X() != true)
                {
                    Log2.LogBanner("MPQ: No PreGame present.");
                    return;
                }
                else if(preGame1.c() <= 1)
                {
                    // No more players besides local, don't save it.
                    sc.PlayerQuittingGameData = new PlayerQuittingGameData();
                    return;
                }
                else if(preGame1.AnyPlayerLeft() && removeGame)
                {
                    sc.PlayerQuittingGameData = new PlayerQuittingGameData();
                    return;
                }
            }

            // With an active pregame the snapshot is refreshed with the given completion and
            // winning values. Without one, a save request stops here with the record untouched,
            // while a non-saving call drops the snapshot first.
            if(this.GetPreGame()?.X() ?? false) this.TryPrepareSavedPlayers(completed, winning);
            else
            {
                if(saveQuit)
                {
                    this.log.J("MPQ: No PreGame.");
                    return;
                }

                this.ClearSavedPlayers();
            }

            if(!saveQuit)
            {
                sc.PlayerQuittingGameData = new PlayerQuittingGameData();
                return;
            }


            // The snapshot is null here if none was ever built or it was cleared, for example when
            // TryPrepareSavedPlayers refused an unloaded account; the old record then stays as it
            // was.
            var ui = this.savedPlayers;

            if(ui == null) 
            {
                this.log.J("MPQ: No saved players.");
                return;
            }


            // Started 1 and ExtraVar 99 are exactly the values ValidateQuitData requires before it
            // submits a record.
            sc.PlayerQuittingGameData = new PlayerQuittingGameData()
            {
                Started = 1,
                Room = new Room(this.room),
                ExtraVar = 99,
                StartedDate = sqDate,
                GameCompletedAmount = ui.gameCompletedAmount,
                LocalPlayerWinning = ui.localPlayerWinning
            };

            #endregion

            // Reached only after a new record is written; every path that empties the record
            // returns before this call.
            this.account.iG.A(this.account, true, false);
        }



        /// <summary>
        /// Replays a stored quit record. It rejects the record unless Started is 1, ExtraVar is 99,
        /// the stored room is set up and Competitive or Casual, and the date is valid and not later
        /// than now. A record whose day difference reaches 4 is discarded through HandlePlayerQuit;
        /// a newer one is sent with AccountService.SubmitScore and then cleared. Returns true only
        /// after a successful submit.
        /// </summary>
        public bool ValidateQuitData()
        {
            var tmpCD = this.account;

            if(tmpCD?.iJ == null) 
            {
                this.log.J("MP_PLPQ: Internal Error."); 
                return false;
            }

            if(StringUtil.A(tmpCD.iJ.b()) || StringUtil.A(tmpCD.iJ.A())) 
            {
                this.log.J("MP_PLPQ: Internal Error (alt).");
                return false;
            }


            #region "Setup Saved Data"

            var sc = this.GetOptions();

            if(sc == null) return false;

            // Checks the current session's room type; the stored room's type is checked separately
            // below.
            if(!this.IsRankedOrCasual())
            {
                this.log.J("MP_PLPQ: BGT: " + this.room);
                return false;
            }

            var d = sc.PlayerQuittingGameData;
            
            if(d == null) {this.log.S(null); return false;}
            
            // Started 0 is what the default PlayerQuittingGameData constructor leaves, that is an
            // empty record, so this return is silent.
            if(d.Started == 0)
                return false;

            if(d.Room?.IsSetup(true) != true)
                return false;

            if(d.Started != 1)
            {
                this.log.J(string.Format("MP_PLPQ: Started: {0}.", d.Started));
                return false;
            }

            if(d.ExtraVar != 99)
            {
                this.log.J(string.Format("MP_PLPQ: Extra: {0}.", d.ExtraVar));
                return false;
            }

            if(d.Room.GameType != GameType.Competitive && 
               d.Room.GameType != GameType.Casual)
            {
                this.log.i(string.Format("MP_PLPQ: GameType: {0}.", d.Room.GameType));
                return false;
            }


            var sqDate = CalendarDate.k();
            var sDate  = d.StartedDate;

            if(!sDate.A(2000, false))
            {
                this.log.J("MP_PLPQ: Date invalid.");
                return false;
            }

            if(sDate > sqDate)
            {
                this.log.J(string.Format("MP_PLPQ: Quit date [{0}] later than [{1}].", sDate, sqDate));
                return false;
            }

            var sdt = sqDate.C();
            var edt = sDate.C();

            // Each date becomes its C() value plus 366 times its year, and dt is the difference.
            // For example, C() values 40 and 37 in the same year give dt 3, which is submitted,
            // while 40 and 36 give 4, which is discarded.
            var idt = sdt + (sqDate.Year * 366);
            var fdt = edt + (sDate.Year * 366);

            var dt = (idt - fdt);

            if(dt < 0)
            {
                this.log.J(string.Format("MP_PLPQ: DSQ: {0}.", dt));
                return false;
            }


            // Empties the record with saveQuit and force false. The current room was already
            // checked as ranked or casual, so HandlePlayerQuit passes its type check and reaches
            // the code that empties the record.
            if(dt >= 4)
            {
                this.HandlePlayerQuit(false, false, false);

                return false;
            }

            #endregion

            #region "Submit Scores"

            if(!AccountService.SubmitScore(tmpCD.iJ.b(), d.Room, d.GameCompletedAmount, d.LocalPlayerWinning)) 
            {
                this.log.J("MP_PLPQ: Failed.");
                return false;
            }

            #endregion 

            // force is true here, so the record is emptied even if the room type no longer
            // qualifies.
            this.HandlePlayerQuit(false, false, true);

            return true;
        }




        /// <summary>
        /// Returns false early when gameId or scores is null, the account or pregame is missing,
        /// the room is not set up, there are no players, scores has fewer entries than players, the
        /// room type is not Competitive, Casual or TestCustomGame, or a casual room meets a false
        /// quitPermitted. Otherwise the player slots become SortableScore entries, which are sorted
        /// and sent for rankings; the returned rankings are mapped back to slot order and handed to
        /// the pregame.
        /// </summary>
        public async Task<bool> SubmitScoresAsync(string gameId, short[] scores, sbyte[] flagsA, sbyte[] flagsB, bool descending)
        {
            if (
					gameId == null || 
					scores == null
				) {this.log.L(null); return false;}


            if(this.account?.iJ == null) {this.log.S(null); return false;}


            #region "Setup"

            if(this.preGame == null || this.room?.IsSetup(true) != true) 
            {
                this.log.S(null); 
                return false;
            }


            var pc = this.preGame.c();

            if(pc < 1)
            {
                this.log.N(null);
                return false;
            }

            if(scores.Length < pc)
            {
                this.log.i("Not enough scores.");
                return false;
            }

            if(!this.IsRankedOrCasualOrTest()) return false;
            if(this.IsCasual() && !MultiplayerSession2.GetQuitPermitted()) return false;


			// One entry per pregame slot. result 1 marks a player still present, 2 one who left by
			// agreement, and 0 one who left otherwise.
			var ui = new MultiplayerSession2.SortableScore[pc];

            for(sbyte i1 = 0; i1 < pc; i1++)
            {
                var id = this.preGame.A(i1, true);

                // A slot with no player id or no record aborts the whole upload before anything is
                // sent.
                if(id == null) return false;

                var od = this.preGame.a(i1, true);

                if(od == null) return false;


                var vv = new MultiplayerSession2.SortableScore()
                {
                    isDescending = descending,
                    playerName = od.ByY,
                    userId = id.Value.UserId,
                    score = scores[i1],

                    scoreFlagA = ArrayUtil.a(flagsA, i1, false, false),
                    scoreFlagB = ArrayUtil.a(flagsB, i1, false, false),

                    result = 1
                };
                if(this.preGame.HasLeft(i1))
                {
                    if(this.preGame.HasLeftByAgreement(i1))
                         vv.result = 2;
                    else vv.result = 0;
                }

                ui[i1] = vv;
            }

            #endregion


            #region "Sort"

            // The entries are sorted before the upload, so Rankings[i] in the reply belongs to
            // ui[i] in sorted order, not to slot i.
            Array.Sort(ui, CompareScores);

            #endregion


            #region "Submit Scores"

            var tmpV = await AccountService.GetRankingsAsync(this.room, gameId, ui, false, false);

            if(tmpV?.Rankings == null)
            {
                this.log.i("Could not submit game: " + tmpV?.Error);
                return false;
            }

            #endregion


            // The pregame is read again after the await because Disconnect can drop it while
            // waiting. In that case the upload has already gone through, so the method returns
            // true.
            var tmpPreGame = this.preGame;

			if (tmpPreGame == null) {this.log.i("No PreGame anymore."); return true;}


			#region "Start Ranking Changes"

			// rcs is indexed by slot. For each sorted entry the inner loop finds the slot whose
			// name and user id match, and that slot receives the ranking: if slot 2 scored highest
			// and sorts first, Rankings[0] goes to rcs[2].
			var rcs = new NetworkMessages.MatchInfo[pc];

			for (sbyte i2 = 0; i2 < pc; i2++)
			{
				sbyte jk = -1;

				for (sbyte i3 = 0; i3 < pc; i3++)
				{
                    var oo = tmpPreGame.a(i3, true);

                    if(oo == null) return false;

					if (StringUtil.A(oo.ByY))
					{
	                    Log2.LogStep("No user name for player " + i3 + ".");
	                    return false;
					}

					if (StringUtil.A(ui[i2].playerName, oo.ByY))
					{
						ushort id = ui[i2].userId;

						// The lookup yields a nullable id, and a missing id never matches, so jk
						// can stay at -1.
						if (id == (tmpPreGame.A(i3, true)?.UserId ?? null))
							jk = i3;
					}
				}
				// An entry that matches no slot aborts before any ranking reaches the pregame.
				if (jk < 0)
				{
                    this.log.N(null);
					return false;
				}

				rcs[jk] = new NetworkMessages.MatchInfo(tmpV.Rankings[i2]);
			}

			// Hands the slot-ordered rankings and the player count to the pregame.
			tmpPreGame.A((short)pc, rcs);

			#endregion

            return true;
        }

        /// <summary>
        /// Orders by score, with playerName.CompareTo breaking ties. Only first's isDescending is
        /// read, and SubmitScoresAsync gives every entry the same value. With isDescending false,
        /// scores 9 and 5 give 5 - 9 = -4, so 9 sorts first; with it true, 9 - 5 = 4, so 5 sorts
        /// first. The short scores are subtracted as int, so the difference cannot overflow.
        /// </summary>
        private static int CompareScores(SortableScore first, SortableScore second)
        {
            if(first.score != second.score)
            {
                if(first.isDescending) 
                     return first.score - second.score;
                else return second.score - first.score;
            }
            else return first.playerName.CompareTo(second.playerName);
        }

        /// <summary>
        /// Sends the pregame's aE() list together with every slot name from a(i). A null or empty
        /// list means there is nothing to send and returns true. The pregame's ae() runs only after
        /// a successful send; a failed send returns false and leaves the list in place.
        /// </summary>
        public bool SubmitScores(int mode)
        {
            if(this.account?.iJ == null) {this.log.S(null); return false;}


            if(this.preGame == null || this.room?.IsSetup(true) != true)
            {
                this.log.S(null);
                return false;
            }


            var ia = this.preGame.aE();

            if (ia == null || ia.Count < 1) return true;


            var ne = new string[this.preGame.c()];

            for (sbyte i3 = 0; i3 < ne.Length; i3++)
                ne[i3] = this.preGame.a(i3);


            if(!AccountService.SubmitGameResult(this.GetRoomName(), this.GetGameType(), ne, ia, mode)) return false;

            this.preGame.ae();


            return true;
        }



        /// <summary>
        /// Drops the pending game without touching the pregame or the controller.
        /// </summary>
        public void ResetPendingGame() => this.pendingGame = null;


        /// <summary>
        /// Tears down the controller (reset and port cleanup), then the pending game, then the
        /// pregame. The pregame receives LeftGame disconnect info carrying its D() value when X()
        /// is true, and null otherwise. Each part is skipped when already null, so a second call
        /// does nothing.
        /// </summary>
        public void Disconnect()
        {
            if(this.networkController != null)
            {
                this.networkController.Reset();
                this.networkController.ClearPortState();
                this.networkController = null;
            }

            if(this.pendingGame != null)
            {
                this.pendingGame = null;
            }

            if(this.preGame != null)
            {
                if(this.preGame.X())
                     this.preGame.A(new NetworkMessages.DisconnectInfo2(NetworkMessages.DisconnectArea.LeftGame, this.preGame.D()));
                else this.preGame.A((NetworkMessages.DisconnectInfo2) null);

                this.preGame = null;
            }
        }



        /// <summary>
        /// Passes the flag straight to PortMapper.RemoveMappings.
        /// </summary>
        public static void SetDebugMode(bool remove) => PortMapper.RemoveMappings(remove);

        /// <summary>
        /// Shows an address as its HashAddress value in uppercase hex plus the port: "12.34" with
        /// port 80 becomes "[7C:80]", because the hash is 124.
        /// </summary>
        public static string FormatAddressWithPort(string address, ushort port)
            => string.Format("[{0:X}:{1}]", HashAddress(address), port);

        /// <summary>
        /// A null address gives "[none]".
        /// </summary>
        public static string A(PeerHelper.PeerAddress address)
            => address == null ? "[none]" : FormatAddressWithPort(address.Ip, address.Port);
        
        /// <summary>
        /// Splits at the last '|' before the final character and, when the remainder parses as a
        /// ushort, formats the host and port: "1.2.3|80" gives "[186A6:80]". Any other input,
        /// including one whose port fails to parse, is formatted from the hash of the whole string.
        /// </summary>
        public string FormatAddress(string address)
        {
            if(address != null)
            {
                if(address.Contains("|"))
                {
                    var pos = -1;

                    // The loop stops one character short of the end, so a '|' in the last position
                    // is ignored and no empty port text is parsed.
                    for(var i = 0; i < address.Length - 1; i++)
                        if(address[i] == '|') pos = i;

                    if(pos >= 0)
                    {
                        try
                        {	
                            ushort sp2;

                            if(ushort.TryParse(address.Substring(pos + 1), out sp2))
	                            return FormatAddressWithPort(address.Substring(0, pos), sp2);
                        }
	                    catch {}
                    }
                }
            }
            
            return string.Format("[{0:X}]", HashAddress(address));
        }
        /// <summary>
        /// Folds an address into a uint. Within each segment the hex digits are weighted 1, 20, 400
        /// and 8000 by position, and each '.' or ':' adds the finished segment plus 100000 times
        /// the number of separators already seen. For "1.2.3": the first segment gives 1 and its
        /// dot adds 0; the second gives 2 and its dot adds 100000; the third gives 3; the total is
        /// 100006. Null input returns 0.
        /// </summary>
        private static uint HashAddress(string address)
        {
            if(address == null || StringUtil.A(address)) return 0;


            uint sp1 = 0;
            uint sp2 = 0;
            int sp3 = 0;
            int sp4 = 0;

            for(int sp5 = 0; sp5 < address.Length; sp5++)
            {
                 if(address[sp5] == '.' || address[sp5] == ':')
                {
                    sp1 += sp2;
                    sp2 = 0;

                    sp1 += (uint)(100000 * sp3);
                    sp3++;
                    sp4 = 0;
                }
                else if((address[sp5] >= '0' && address[sp5] <= '9') ||
                        (address[sp5] >= 'A' && address[sp5] <= 'F') || 
                        (address[sp5] >= 'a' && address[sp5] <= 'f'))
                {
                    uint sp6;

                    if(address[sp5] >= '0' && address[sp5] <= '9') 
                        sp6 = (uint)address[sp5] - 48;

                    else if(address[sp5] >= 'A' && address[sp5] <= 'F') 
                        sp6 = (uint)address[sp5] - 65 + 10;

                    else
                        sp6 = (uint)address[sp5] - 97 + 10;



                    // A fifth or later digit in one segment adds nothing and is only logged,
                    // although the position counter keeps rising.
                    if(sp4 == 3)
                        sp2 += sp6 * 8000;
                    else if(sp4 == 2)
                        sp2 += sp6 * 400;
                    else if(sp4 == 1)
                        sp2 += sp6 * 20;
                    else if(sp4 == 0)
                        sp2 += sp6;
                    else Log2.LogStep("Bad divI: " + sp4);


                    sp4++;
                }
                else 
                {
                    if(StringUtil.A(address))
                        return 0;
                    
                    Log2.LogStep(string.Format("Bad char '{0}' in IP.", address[sp5]));
                }
            }
            
            // The last segment has no trailing separator, so it is added here.
            sp1 += sp2;
            return sp1;
        }

        /// <summary>
        /// These static flags are shared by every session in the process.
        /// </summary>
        private static bool networkEnabled = true;
        private static bool quitPermitted = false;
        private static bool autoRetry = true;
        private static bool shutdownRequested = false;
        /// <summary>
        /// Only enabled is stored.
        /// </summary>
        public static void SetFlags(bool enabled, bool other)
        {
            networkEnabled = enabled;
        }
        public static bool GetNetworkEnabled()
        {
            return networkEnabled;
        }

        public static bool GetQuitPermitted() => quitPermitted;
        /// <summary>
        /// With the starting values (network enabled, quitting not permitted, no shutdown) this
        /// returns true. It returns false only when a shutdown is requested, or when the network is
        /// enabled and quitting is permitted.
        /// </summary>
        public static bool CanAutoRetry()
        {
            if(shutdownRequested)    return false;
            if(!networkEnabled)   return true;
            if(!quitPermitted) return true;

            return false;
        }


        /// <summary>
        /// SetAutoRetry, DisableDebugOutput and IsDebugOutputEnabled all read or write the single
        /// autoRetry field.
        /// </summary>
        public static void SetAutoRetry(bool enabled = true) => autoRetry = enabled;
        public static void DisableDebugOutput() => autoRetry = false;
        public static bool IsDebugOutputEnabled() => autoRetry;


        public static bool IsShutdownRequested() => shutdownRequested;

        #region "Saved Players"

        /// <summary>
        /// Creates or refreshes the SavedPlayers snapshot for ranked and casual rooms. An existing
        /// snapshot is first checked again by GetSavedPlayers and dropped if the player count or
        /// any slot name no longer matches the pregame; a new one is built when none remains.
        /// Completion and winning are stored when given. Only the checks before the snapshot step
        /// return false; every later path returns true.
        /// </summary>
        public bool TryPrepareSavedPlayers(float? completed = null, bool? winning = null)
        {
            if(this.quitDebugLevel != 0)
                this.log.g("");

            if(this.account?.iK != true)
            {
                this.log.i("User not loaded.");
                return false;
            }

            // Only an explicit false stops here; a null delegate or a null result lets the call
            // continue.
            if(this.canProceedCheck?.Invoke() == false) return false;

            if(this.IsPrivate()) return false;

            if(!this.IsRankedOrCasual())
            {
                this.log.i("Game type: " + this.GetGameType() + ".");
                return false;
            }

            var session = this.GetPreGame();

            if(session == null)
            {
                this.log.i("No preGame");
                return false;
            }

            var count = session.c();

            if(count <= 0)
            {
                this.log.N(null);
                return false;
            }

            var userInfo = this.BuildUserInfo();

            if(userInfo == null) return false;


            // Called for its side effect: GetSavedPlayers may set savedPlayers to null.
            if(this.savedPlayers != null)
                this.GetSavedPlayers();

            // A snapshot made with 4 players, for example, is dropped when the pregame now reports
            // 3.
            if(this.savedPlayers != null && this.savedPlayers.savedPlayerCount != count)
            {
                this.log.i("NP " + this.savedPlayers.savedPlayerCount + " != " + count);
                this.ClearSavedPlayers();
            }

            if(this.savedPlayers != null)
            {
                bool same = true;

                // Every slot is compared before deciding, so each mismatch gets its own log line.
                for(sbyte i = 0; i < count; i++)
                {
                    var slot = this.savedPlayers.savedPlayerSlots[i];
                    var name = session.a(i);

                    if(name == null || !StringUtil.A(name, slot.slotName))
                    {
                        this.log.i(string.Format("Player name {0} [{1}] != [{2}]", i, slot.slotName, name));
                        same = false;
                    }
                }

                if(!same) this.ClearSavedPlayers();
            }

            if(this.savedPlayers == null)
            {
                this.savedPlayers = new SavedPlayers()
                {
                    savedUserId = userInfo.UserId,
                    savedUserName = userInfo.UserName,
                    savedNetProgramName = userInfo.NetProgramName,
                    savedRoom = new Room(userInfo.Room),
                    savedPlayerCount = count
                };

                // All 16 slots get an entry with leftReason -1, meaning not left; only the first
                // count slots receive names.
                for(sbyte i = 0; i < MaxPlayerSlots; i++)
                    this.savedPlayers.savedPlayerSlots[i] = new SavedPlayer() { leftReason = -1 };

                for(sbyte i = 0; i < count; i++)
                    if(this.savedPlayers.savedPlayerSlots[i] != null)
                        this.savedPlayers.savedPlayerSlots[i].slotName = session.a(i);

                // GetSavedPlayers keeps a snapshot only while savedAtTime is positive.
                this.savedPlayers.savedAtTime = this.displayProfile.Time;

                if(this.quitDebugLevel != 0)
                {
                    this.log.C(string.Format("Created: [{0}:{1}] [{2}:{3}].",
                                this.savedPlayers.savedUserName, this.savedPlayers.savedUserId,
                                this.savedPlayers.savedNetProgramName, this.savedPlayers.savedRoom));

                    for(int i = 0; i < count; i++)
                    {
                        var slot = this.savedPlayers.savedPlayerSlots[i];

                        if(slot != null)
                            this.log.g(string.Format("   P{0}:  [{1}:{2}]", i, slot.slotName, slot.slotUserId));
                    }
                }
            }

            if(completed.HasValue) this.savedPlayers.gameCompletedAmount = completed.Value;
            if(winning.HasValue)   this.savedPlayers.localPlayerWinning  = winning.Value;

            // Once completion reaches 1, departures are no longer recorded.
            if(this.savedPlayers.gameCompletedAmount >= 1f)
            {
                if(this.quitDebugLevel != 0)
                    this.log.g("Game is finished.");

                return true;
            }

            // When someone has left and a slot already holds a reason, only the timestamp is
            // refreshed, so the first recorded departure is kept. Otherwise a reason is stored for
            // each player who left without agreement, and savedAtTime is not refreshed on that
            // path.
            if(this.GetPreGame()?.AnyPlayerLeft() ?? false)
            {
                for(sbyte i = 0; i < count; i++)
                {
                    var slot = this.savedPlayers.savedPlayerSlots[i];

                    if(slot != null && slot.leftReason >= 0)
                    {
                        if(this.quitDebugLevel != 0)
                            this.log.g("Player " + i + " has already left (r:" + slot.leftReason + ").");

                        this.savedPlayers.savedAtTime = this.displayProfile.Time;
                        return true;
                    }
                }

                for(sbyte i = 0; i < count; i++)
                {
                    var slot = this.savedPlayers.savedPlayerSlots[i];

                    if(slot != null && session.HasLeft(i) && !session.HasLeftByAgreement(i))
                    {
                        slot.leftReason = (sbyte)session.GetLeftReason(i);

                        if(this.quitDebugLevel != 0)
                            this.log.g("Player " + i + " has left, reason: " + slot.leftReason + ".");
                    }
                }
            }
            else
            {
                if(this.quitDebugLevel != 0)
                    this.log.g("All players present.");

                this.savedPlayers.savedAtTime = this.displayProfile.Time;
                return true;
            }

            return true;
        }

        /// <summary>
        /// Keeps the snapshot only while it belongs to the current user. That means a positive
        /// savedAtTime, plus a user name, user id, program name and room that match BuildUserInfo.
        /// Any mismatch, or a null UserInfo, clears the snapshot and returns null.
        /// </summary>
        public SavedPlayers GetSavedPlayers()
        {
            if(this.savedPlayers == null)
            {
                Log2.LogNoteF(null);
                return null;
            }

            var userInfo = this.BuildUserInfo();

            if(userInfo == null)
            {
                this.ClearSavedPlayers();
                return null;
            }

            if(this.savedPlayers.savedAtTime <= 0d ||
               !StringUtil.A(this.savedPlayers.savedUserName, userInfo.UserName) ||
               this.savedPlayers.savedUserId != userInfo.UserId ||
               !StringUtil.A(this.savedPlayers.savedNetProgramName, userInfo.NetProgramName) ||
               this.savedPlayers.savedRoom?.Is(userInfo.Room) != true)
            {
                this.log.i("Removing old saved players.");
                this.ClearSavedPlayers();
            }

            return this.savedPlayers;
        }

        public void ClearSavedPlayers()
        {
            if(this.savedPlayers != null)
                this.savedPlayers = null;
        }

        #endregion

        #region "Data"

        private SavedPlayers savedPlayers;

        /// <summary>
        /// Set by SetPlayerLimits and copied into each UserInfo.
        /// </summary>
        private short   maxNumPlayers,   minNumPlayers;
        private sbyte   quitDebugLevel,   debugLevel;
        /// <summary>
        /// Pushed to the controller by ApplyNetworkSettings.
        /// </summary>
        private sbyte   stateTimeoutSettingAlt,   stateTimeoutSetting;
        private sbyte   retryLimitSettingAlt,   retryLimitSetting;
        private sbyte   heartbeatSettingAlt,   heartbeatSetting;
        private sbyte   reconnectSettingAlt,   reconnectSetting;
        private sbyte   maxRetriesSetting;

        private NetworkController networkController;
        private ClientSession preGame;
        private TextRenderer textRenderer;
        private WindowManager windowManager;

        /// <summary>
        /// leaveRequested is set by RequestLeave and consumed by ProcessLeave.
        /// </summary>
        private bool accountVerified, leaveRequested;

        /// <summary>
        /// The constructor can replace it for ranked and casual rooms; BuildUserInfo refuses 0.
        /// </summary>
        private ushort  userId;

        private Logger2 log;

        private string  userAvatarText, userAvatarTextV2,
                        userName, userCountryCode;
        private byte[] userExtraInfo;

        private float loginVersion;
        /// <summary>
        /// BuildUserInfo, HandlePlayerQuit and the snapshot each build their own Room objects from
        /// this one.
        /// </summary>
        private Room room;
        private Account2 account;

        private OptionsProvider optionsProvider;
        /// <summary>
        /// Invoked to get the MultiplayerSounds object that loads, unloads and plays the session's
        /// sounds.
        /// </summary>
        private PreGameProvider soundsProvider;
        /// <summary>
        /// Consulted by TryPrepareSavedPlayers.
        /// </summary>
        private CanProceedCheck canProceedCheck;
        private QuitCallback quitCallback;
        private GameValidator gameValidator;
        private StartValidator startValidator;
        private ChatSession.ChatTextLoader chatTextLoader;
        private DisplayProfile displayProfile;
        private LaunchManager launchManager;
        private ActionIds actionIds;

        #endregion



        #region "Get Options"

        public delegate Options OptionsProvider();

        #endregion

        public delegate bool CanProceedCheck();

        public delegate void TextCallback(string text);

        public delegate void LeaveHandler(bool flag, MessagePanel panel, bool option);

        public delegate void ReleaseCallback();

        public delegate bool GameValidator(ClientSession session);

        public delegate void ActionCallback();

        public delegate bool CanStartCheck();

        /// <summary>
        /// Carried into the session by SetPlayerLimits, which reads every field except debugFlag.
        /// </summary>
        public struct SessionFlags
        {
            public sbyte   connectRetries;
            public sbyte   connectRetriesAlt,   stateTimeoutSetting;
            public sbyte   stateTimeoutSettingAlt,   retryLimitSetting;
            public sbyte   retryLimitSettingAlt,   heartbeatSetting;
            public sbyte   heartbeatSettingAlt,   reconnectSetting;
            public sbyte   reconnectSettingAlt,   maxRetriesSetting;
            public sbyte   debugFlag;
        }

        public delegate MultiplayerSounds PreGameProvider();
        public delegate void StateChangeHandler(bool first, bool second);
        public delegate bool ReadyCheck();

        public delegate void ResultHandler(bool success);
        public delegate void QuitCallback();
        public delegate bool StartValidator();


        #region "UserInfo"

        /// <summary>
        /// Snapshot of the local identity, room, options and limits built by BuildUserInfo. The
        /// saved-player code matches snapshots on UserName, UserId, NetProgramName and Room.
        /// </summary>
        [Obfuscation]
        public class UserInfo
        {
            public bool       Setup,   AccountVerified;
            public ushort     LocalPortNum,   UserId,   RunCounter_16;
            public short      MinNumPlayers,
                              MaxNumPlayers;
            public string     NetProgramName,
                              UserName,      UserCountryCode,
                              UserAvatarText,     UserAvatarTextV2;

            public byte[] UserExtraInfo;

            public float     LoginVersion;

            public bool   ShowUsersGoingOnline,
                          ShowUsersGoingOffline;
            
            public Engine.StringHolder ServerIPHolder;

            public PlayerQuittingGameData PlayerQuittingGameData;

            public Room Room;


            /// <summary>
            /// Copies every member from ui, then sets ServerIPHolder to ui's holder and
            /// PlayerQuittingGameData to a new object built from ui's. This object's own Setup
            /// value is restored unless copySetupFlagAlso is true. A null ui is logged and leaves
            /// this object unchanged.
            /// </summary>
            public void CopyFrom(UserInfo ui, bool copySetupFlagAlso)
            {
                if(ui == null)
                {
                    Log2.LogNoteD(null);
                    return;
                }


                var setup = this.Setup;

                DataHelpers.CopyMembers(this, ui);


                this.ServerIPHolder = ui.ServerIPHolder;
                this.PlayerQuittingGameData = new PlayerQuittingGameData(ui.PlayerQuittingGameData);


                if(!copySetupFlagAlso)
                    this.Setup = setup;
            }
        }

        #endregion


        #region "PlayerQuittingGameData"

        /// <summary>
        /// The quit record stored inside Options and checked by ValidateQuitData. The ProtoMember
        /// numbers identify the fields in saved data, so changing or reusing them breaks reading
        /// records saved earlier.
        /// </summary>
        [ProtoContract]
        [Obfuscation]
        public class PlayerQuittingGameData
        {
            [ProtoMember(1)]
            [Obfuscation]
            public Room Room;

            /// <summary>
            /// 0: No data.
            /// 1: New quit save.
            /// </summary>
            [ProtoMember(2)]
            [Obfuscation]
            public sbyte Started;

            /// <summary>
            /// Normally 99.
            /// </summary>
            [ProtoMember(3)]
            [Obfuscation]
            public sbyte ExtraVar;

            [ProtoMember(4)]
            [Obfuscation]
            public CalendarDate StartedDate;

            /// <summary>
            /// How much game was completed (percent) [0...1].
            /// </summary>
            [ProtoMember(5)]
            [Obfuscation]
            public float GameCompletedAmount;

            /// <summary>
            /// If winning.
            /// </summary>
            [ProtoMember(6)]
            [Obfuscation]
            public bool LocalPlayerWinning;

            public PlayerQuittingGameData() {}

            /// <summary>
            /// Copies every member and gives the copy a new Room built from d's. A null d is logged
            /// and leaves an empty record with Started 0.
            /// </summary>
            public PlayerQuittingGameData(PlayerQuittingGameData d)
            {
                if(d == null)
                {
                    Log2.LogNoteD(null);
                    return;
                }

                DataHelpers.CopyMembers(this, d);

                this.Room = new Room(d.Room);
            }

            public override string ToString()
                => string.Format("R: {0}, S: {1}, EV: {2}, SD: {3}, GC: {4}, PW: {5}",
                                this.Room, this.Started, this.ExtraVar, this.StartedDate,
                                this.GameCompletedAmount, this.LocalPlayerWinning);
        }

        #endregion


        #region "Options"

        /// <summary>
        /// Persisted multiplayer settings. Field numbers 1 to 26 must keep their meaning for
        /// earlier saves to load, so any new field needs a new number.
        /// </summary>
        [ProtoContract]
        [Obfuscation]
        public class Options
	    {
            public Options()
            {
                this.SetDefault();
            }



            /// <summary>
            /// Resets every setting it lists, including a fresh empty quit record and null block
            /// lists.
            /// </summary>
            public void SetDefault()
            {
                this.ServerIPHolder = new Engine.StringHolder();
                this.PortNum = DefaultPort;
                this.AutoLogin = false;

                this.ShowComingOnline = true;
                this.ShowGoingOffline = true;
                this.ShowNumberOnline = true;
                this.ConnSounds = 2;
                this.ConnSoundsVolume = 1;
                this.ChatSoundsOn = true;
                this.ChatSoundsVolume = 1;

                this.OpenPortsAtLogin = true;
                this.ClosePortsOnExit = false;

                this.PlayerQuittingGameData = new PlayerQuittingGameData();
                this.TypeChatPreference = TypeChatSetting.On;
                this.TypeChatBlockedPlayers = null;

                this.RankingsSet = 0;

                this.ShuffleMethod = 0;

                this.BlockedPlayers = null;

                this.SetDefaultChatTextSizes();
            }
            /// <summary>
            /// Called by SetDefault, and can also be called alone to reset only the chat text size,
            /// alpha, display time and placement settings.
            /// </summary>
            public void SetDefaultChatTextSizes()
            {
                this.AvatarChatTextsSize_100  =   75;
                this.AvatarChatTextsAlpha_100 =  100;
                this.AvatarChatTextsTimeShown_100 = 75;

                this.ListsChatTextsSize_100   =   50;
                this.ListsChatTextsAlpha_100  =   50;

                this.ChatPlaceLobby           = ChatPlaceSetting.ListsAndAvatars;
                this.ChatPlacePlay            = ChatPlaceSetting.AvatarsOnly;
            }

            public enum ChatPlaceSetting : sbyte
            {
                ListsAndAvatars = 0, ListsOnly, AvatarsOnly
            }
            public enum TypeChatSetting
            {
                Off = 0, Filtered, On
            }


            #region "Update Timespans"

            /// <summary>
            /// Moves each old CalendarDate expiry into its BlockExpiry field and clears the old
            /// one. It then lifts a chat or invite block once BlockExpiry.d() is at or past its
            /// expiry, and removes entries with neither block left. The list may end up null, so
            /// readers must handle null.
            /// </summary>
            public void UpdateBlockedPlayers()
            {
                if(this.BlockedPlayers == null) return;


                foreach(var blockedPlayer in this.BlockedPlayers)
                {
                    // An old value is converted only when no new one exists, so a stored
                    // BlockExpiry is never overwritten.
                    if(blockedPlayer.ChatBlockedUntil.HasValue && !blockedPlayer.ChatBlockedUntilNew.HasValue)
                    {
                        blockedPlayer.ChatBlockedUntilNew = new BlockExpiry(
                                                blockedPlayer.ChatBlockedUntil.Value.A(true));

                        blockedPlayer.ChatBlockedUntil = null;
                    }
                    if(blockedPlayer.InvitesBlockedUntil.HasValue && !blockedPlayer.InvitesBlockedUntilNew.HasValue)
                    {
                        blockedPlayer.InvitesBlockedUntilNew = new BlockExpiry(
                                                    blockedPlayer.InvitesBlockedUntil.Value.A(true));

                        blockedPlayer.InvitesBlockedUntil = null;
                    }


                    if(blockedPlayer.BlockChat && blockedPlayer.ChatBlockedUntilNew.HasValue 
                        && BlockExpiry.d() >= blockedPlayer.ChatBlockedUntilNew.Value) 
                    {
                        blockedPlayer.BlockChat = false;
                    }
                    if(blockedPlayer.BlockInvites && blockedPlayer.InvitesBlockedUntilNew.HasValue 
                        && BlockExpiry.d() >= blockedPlayer.InvitesBlockedUntilNew.Value) 
                    {
                        blockedPlayer.BlockInvites = false;
                    }
                }


                this.BlockedPlayers.RemoveAll(player => !player.BlockChat && !player.BlockInvites);

                if(ListUtil.A(this.BlockedPlayers)) this.BlockedPlayers = null;
            }

            #endregion


            [ProtoMember(1)]
            public Engine.StringHolder ServerIPHolder;

            [ProtoMember(2)]
            public ushort PortNum;

            [ProtoMember(3)]
            public bool ShowComingOnline;

            [ProtoMember(4)]
            public bool ShowGoingOffline;

            [ProtoMember(5)]
            public bool ShowNumberOnline;

            [ProtoMember(6)]
            public bool ShowAllPlayers_Unused;

            [ProtoMember(7)]
            public sbyte ConnSounds;

            [ProtoMember(8)]
            public float ConnSoundsVolume;

            [ProtoMember(9)]
            public bool AutoLogin;



            [ProtoMember(10)]
            public bool ChatSoundsOn;

            [ProtoMember(11)]
            public float ChatSoundsVolume;

            [ProtoMember(12)]
            public bool OpenPortsAtLogin;

            [ProtoMember(13)]
            public bool ClosePortsOnExit;



            [ProtoMember(14)]
            public sbyte AvatarChatTextsSize_100;

            [ProtoMember(15)]
            public sbyte AvatarChatTextsAlpha_100;




            [ProtoMember(16)]
            public PlayerQuittingGameData PlayerQuittingGameData;

            [ProtoMember(17)]
            public TypeChatSetting TypeChatPreference;

            [ProtoMember(18)]
            public List<TypeChatBlockedPlayer> TypeChatBlockedPlayers;



            [ProtoMember(19)]
            public sbyte RankingsSet;



            [ProtoMember(20)]
            public sbyte ShuffleMethod;


            [ProtoMember(21)]
            public sbyte AvatarChatTextsTimeShown_100;



            [ProtoMember(22)]
            public ChatPlaceSetting ChatPlaceLobby;

            [ProtoMember(23)]
            public ChatPlaceSetting ChatPlacePlay;



            [ProtoMember(24)]
            public sbyte ListsChatTextsSize_100;

            [ProtoMember(25)]
            public sbyte ListsChatTextsAlpha_100;



            [ProtoMember(26)]
            public List<BlockedPlayer> BlockedPlayers;




            [ProtoContract]
            public class TypeChatBlockedPlayer
            {
                [ProtoMember(1)]
                public string UserName;

                [ProtoMember(2)]
                public ushort UserId;
            }


            /// <summary>
            /// One entry per blocked user; Is matches on both user id and name.
            /// </summary>
            [ProtoContract]
            public class BlockedPlayer
            {
                public BlockedPlayer() {}
                /// <summary>
                /// A failing name check or a zero id is only logged; the entry is still created
                /// with the given values.
                /// </summary>
                public BlockedPlayer(string userName, ushort userId, bool blockChat, bool blockInvites, 
                                        BlockExpiry? chatBlockedUntil = null, BlockExpiry? invitesBlockedUntil = null)
                {
                    if(StringUtil.A(userName))
                        Log2.LogStep("No user name.");
                    if(userId == 0)
                        Log2.LogStep("No user id.");

                    this.UserName = userName;
                    this.UserId   = userId;
                    this.BlockChat = blockChat;
                    this.BlockInvites = blockInvites;
                    this.ChatBlockedUntilNew = chatBlockedUntil;
                    this.InvitesBlockedUntilNew = invitesBlockedUntil;
                }
                /// <summary>
                /// Copies every member from p; a null p is logged and leaves an empty entry.
                /// </summary>
                public BlockedPlayer(BlockedPlayer p)
                {
                    if(p == null)
                    {
                        Log2.LogNoteD(null);
                        return;
                    }

                    DataHelpers.CopyMembers(this, p);
                }

                public bool Is(BlockedPlayer p)
                {
                    if(p == null)
                    {
                        Log2.LogNoteD(null);
                        return false;
                    }

                    return this.Is(p.UserName, p.UserId);
                }
                /// <summary>
                /// Compares the id first and then the name through StringUtil.A; a null name is
                /// logged and never matches.
                /// </summary>
                public bool Is(string userName, ushort userId)
                {
                    if(userName == null)
                    {
                        Log2.LogNoteD(null);
                        return false;
                    }


                    if(this.UserId != userId)     return false;
                    if(!StringUtil.A(this.UserName, userName)) return false;


                    return true;
                }


                public override string ToString()
                    => this.UserName + " (" + this.UserId + ") " 
                        + "(CB: " + BoolFormatter.b(this.BlockChat) + ", IB: " + BoolFormatter.b(this.BlockInvites) + ")";


                [ProtoMember(1)]
                public string   UserName;

                [ProtoMember(2)]
                public ushort   UserId;

                [ProtoMember(3)]
                public bool BlockChat;

                [ProtoMember(4)]
                public bool BlockInvites;


                /// <summary>
                /// Older expiry fields; UpdateBlockedPlayers moves their values into the
                /// BlockExpiry fields below and clears them.
                /// </summary>
                [ProtoMember(5)]
                public CalendarDate? ChatBlockedUntil;

                [ProtoMember(6)]
                public CalendarDate? InvitesBlockedUntil;

                [ProtoMember(7)]
                public BlockExpiry? ChatBlockedUntilNew;

                [ProtoMember(8)]
                public BlockExpiry? InvitesBlockedUntilNew;
            }
        }

        #endregion


        #region "Ranking Upload"

        /// <summary>
        /// One row of the ranking upload built by SubmitScoresAsync. result holds 1, 2 or 0 as set
        /// there, and isDescending selects the ordering in CompareScores.
        /// </summary>
        public class SortableScore
        {
            public short       score;
            public sbyte       result,     scoreFlagA;
            public string      playerName;
            public ushort      userId;
            public NetworkMessages.MatchInfo       playerRecord;
            public bool        isDescending;
            public sbyte       scoreFlagB;
        }

        #endregion


        #region "MultiRPs"

        /// <summary>
        /// Filled by the caller after CreatePendingGame and passed to the pregame by TryStartGame.
        /// </summary>
        public class PendingGame 
        {
            public string gameTitle,    hostAddress,    roomCode,
                          hostName,    gameId;
            public NetworkMessages.PlayerId hostId;
            public NetworkMessages.DeviceConfig        gameMode;
            public NetworkMessages.ByteSettings        gameFormat;
            public bool        isRated;
            public PeerHelper.PeerRef        gameRules;
            public DeviceDetector.DeviceChar    mapInfo;
            public sbyte       playerCount;
            public GamePlayerEntry[]       players;
        }

        public class GamePlayerEntry
        {
            public string      playerName,  countryCode,  avatarText,
                               avatarTextV2;
            public PeerHelper.PeerRef        playerRules;
            public DeviceDetector.DeviceChar    playerInfo;
            public NetworkMessages.MatchInfo       playerRecord;
            public NetworkMessages.PlayerId playerId;
            public PeerHelper.PeerAddress      statsA,  statsB,  statsC;
            public ushort      slotIndex;

            public override string ToString()
                => string.Format("{0} ({1})", this.playerName, this.playerId);
        }

        #endregion


        #region "AC_SRP2"

        /// <summary>
        /// Snapshot built by TryPrepareSavedPlayers. The first five fields name the user, program,
        /// room and player count it belongs to, and GetSavedPlayers or TryPrepareSavedPlayers
        /// discard it when they stop matching.
        /// </summary>
        public class SavedPlayers
        {
            public ushort      savedUserId;
            public string      savedUserName,  savedNetProgramName;
            public Room     savedRoom;
            public sbyte       savedPlayerCount;
            public float       gameCompletedAmount;
            public bool        localPlayerWinning;
            public double      savedAtTime;

            /// <summary>
            /// 16 entries, equal to MaxPlayerSlots; only the first savedPlayerCount slots receive
            /// names.
            /// </summary>
            public SavedPlayer[] savedPlayerSlots = new SavedPlayer[16];
        }

        public class SavedPlayer
        {
            public ushort      slotUserId;
            public string      slotName;
            /// <summary>
            /// Stays -1 until TryPrepareSavedPlayers stores why this player left.
            /// </summary>
            public sbyte       leftReason;
            public bool        slotFlag;
        }

        #endregion
    }
}
