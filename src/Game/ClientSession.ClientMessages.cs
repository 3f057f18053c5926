/*
 * Handles messages arriving at the client side of a session and provides the send paths that
 * client and server code use to reach the host, one player, or all players. HandleMessage takes
 * the session lock and drops every message except the initial one until that has arrived. After
 * that it deserializes each typed payload, checks player numbers against PlayerCount and
 * LocalPlayerNum, and updates shared state such as Players, ResumeGameState and GameStartState.
 * When a case has to send, forward or call a handler, it releases the lock for that call and takes
 * it again afterwards, so the single Unlock after the switch stays balanced. Outgoing messages are
 * built into packets. A packet aimed at the local player, or any packet sent while acting as
 * server, is dispatched straight back into this session; all others are serialized and handed to
 * NetClient for each peer.
 */
namespace Game
{
    using System;

    using Utilities;
    using App.Core;
    using App.Cameras;


    public partial class ClientSession
    {
        /// <summary>
        /// Returns false for malformed or inconsistent input, and true when the message was handled
        /// or deliberately ignored. Every exit leaves the session lock released. Early returns
        /// unlock before returning. Cases that unlock before calling a handler return false without
        /// locking again, because the lock is already free at that point.
        /// </summary>
        private bool HandleMessage(PeerHelper.PeerRef fromPid, sbyte fromPlayerNum, byte type, byte[] buf)
        {
            // A negative sender number is rejected before the lock is taken, so this exit needs no
            // Unlock.
            if (fromPlayerNum < 0)
            {
                Log.Unexpected(null);
                return false;
            }

            this.Lock();

            // Until the initial message arrives, PlayerCount and LocalPlayerNum have not been set
            // from the server, so every other message type is dropped here. Returning true marks
            // the drop as expected rather than as a protocol error.
            if (AwaitingInitialMessage && type != ((byte)MessageType.InitialMessage))
            {
                if (LogLevel >= 1)
                {
                    Log.Info("Ignoring message " + type + " as still waiting for initial message.");
                }

                this.Unlock();
                return true;
            }


            switch ((MessageType)type)
            {
                case MessageType.InitialMessage:

                    // Only the first initial message is applied. Later copies fall through to the
                    // else branch, which only logs them.
                    if (AwaitingInitialMessage)
                    {
                        var im = NetworkMessages.DeserializeObject<InitialMessage>(buf);

                        if (im == null)
                        {
                            Log.Error("Invalid data (im).");
                            this.Unlock();
                            return false;
                        }

                        // At least one player is required, and the local number must be below the
                        // count. For example, NumPlayers 2 with LocalPlayerNum 2 fails this check,
                        // and the lock is released before returning false.
                        if ((im.NumPlayers < 1) || (im.LocalPlayerNum >= im.NumPlayers))
                        {
                            Log.Error("Bad player count " + im.NumPlayers + " or local player num " + im.LocalPlayerNum + " (im).");
                            this.Unlock();
                            return false;
                        }

                        // The waiting flag is cleared only after validation succeeds, so a
                        // rejected initial message leaves the session still waiting for a good
                        // one.
                        AwaitingInitialMessage = false;

                        // GameId is converted from network byte order; the player count and local
                        // number are used as received.
                        GameId         = NetworkMessages.ToHostOrder(im.GameId);
                        PlayerCount    = im.NumPlayers;
                        LocalPlayerNum = im.LocalPlayerNum;

                        // The slot array is rebuilt only when its size differs from the announced
                        // count. Example: one existing slot and NumPlayers 3 gives a three-slot
                        // array in which slot 0 is a copy of the old slot and slots 1 and 2 are
                        // new. An empty array is left unchanged, because the rebuild needs an old
                        // slot 0 to copy.
                        if (ArrayUtil.Count(Players, false) != PlayerCount)
                        {
                            if (ArrayUtil.Count(Players, false) != 1)
                            {
                                Log.Error("Players length is: " + ArrayUtil.Count(Players, false));
                            }

                            if (ArrayUtil.Count(Players, false) >= 1)
                            {
                                // Slot 0 is copied before Players is replaced, because the new
                                // array is filled from this copy and not from the old array.
                                var oldPlayers = new PlayerSlot(Players[0]);
                                Players = new PlayerSlot[PlayerCount];

                                Players[0] = new PlayerSlot(oldPlayers);

                                if (PlayerCount > 1)
                                {
                                    for (int i=1; i<PlayerCount; i++)
                                    {
                                        Players[i] = new PlayerSlot();
                                    }
                                }

                                // The disconnect tracker's state is reset together with the new
                                // slot layout. The null-conditional call allows the tracker to be
                                // absent.
                                DisconnectTracker?.ResetState();

                                // Every slot, including the copied slot 0, gets a new SpeechBubble
                                // connection built from the shared GameClock and NetworkTransport.
                                for (sbyte pn = 0; pn < PlayerCount; pn++)
                                {
                                    Players[pn].Connection = new SpeechBubble(GameClock, NetworkTransport, null);
                                }

                                // If the old slot 0 had statistics with a non-empty name, that
                                // name is copied into the settings of the new slot 0 connection.
                                if (oldPlayers.Statistics != null && StringUtil.HasText(oldPlayers.Statistics.GetName()))
                                {
                                    Players[0].Connection.settings.SetName(oldPlayers.Statistics.GetName());
                                }

                                // Raised only on the rebuild path, and only after every slot has
                                // been given its connection.
                                OnPlayerListRebuilt();
                            }
                        }

                        InitialMessageReceived = true;

                        // The local player is marked as in the menus as soon as the initial
                        // message is accepted, whether or not the array was rebuilt.
                        SetPlayerInMenus(LocalPlayerNum, true, true);


                        if (LogLevel >= 1)
                        {
                            Log.Info("Client> Got initial message [gid: " + GameId +
                                             ", np:" + PlayerCount + ", lpn: " + LocalPlayerNum + "] from server " + fromPlayerNum + ".");
                        }
                    }
                    else
                    {
                        if (LogLevel >= 1)
                        {
                            Log.Info("Client> Ignoring initial message from server " + fromPlayerNum + ".");
                        }
                    }
                    break;

                case MessageType.PlayerDataC:
                {
                    // The lock is released before HandlePlayerData runs. If that call fails, the
                    // method returns false while already unlocked. Otherwise the lock is taken
                    // again so the Unlock after the switch stays balanced.
                    var ppd = NetworkMessages.DeserializeObject<PlayerDataMessage>(buf);

                    if (ppd == null)
                    {
                        Log.Error("Bad size in message (pd).");
                        this.Unlock();
                        return false;
                    }
                    this.Unlock();

                    if (!HandlePlayerData(ppd))
                    {
                        return false;
                    }

                    this.Lock();
                    break;
                }

                case MessageType.WantPlayerExtraDataC:
                {
                    var wped = NetworkMessages.DeserializeObject<WantPlayerExtraDataMessage>(buf);

                    if (wped == null)
                    {
                        Log.Error("Bad data (wped).");
                        this.Unlock();
                        return false;
                    }
                    // A request addressed to any player other than the local one is treated as a
                    // protocol error. The other Want requests below apply the same check.
                    if (wped.PlayerNum != LocalPlayerNum)
                    {
                        Log.Error("WantPlayerExtraDataC: Num " + wped.PlayerNum + " != " + LocalPlayerNum);
                        this.Unlock();
                        return false;
                    }

                    if (LogLevel >= 1)
                    {
                        Log.Info("Client> Server wants our player's extra data.");
                    }
                    this.Unlock();

                    // Runs while unlocked. The extra data is built from the local options and sent
                    // to the server through SendTypedToServer.
                    SendLocalPlayerExtraData();
                    this.Lock();
                    break;
                }

                case MessageType.WantPlayerInMenusC:
                {
                    var wpim = NetworkMessages.DeserializeObject<WantPlayerInMenusMessage>(buf);

                    if (wpim == null)
                    {
                        Log.Error("Bad data (wpim).");
                        this.Unlock();
                        return false;
                    }
                    if (wpim.PlayerNum != LocalPlayerNum)
                    {
                        Log.Error("WantPlayerInMenusC: Num " + wpim.PlayerNum + " != " + LocalPlayerNum);
                        this.Unlock();
                        return false;
                    }
                    this.Unlock();

                    if (LogLevel >= 1)
                    {
                        Log.Info("Client> Telling server we are " + (this.GetLocalPlayerSlot()?.IsVerified ?? false ? "" : "not ") + "in the menus.");
                    }

                    // The reply goes to the requester, with ToPlayerNum taken from the request's
                    // FromPlayerNum. It reports whether the local slot is verified, and reports
                    // false when there is no local slot. The requester is then also marked as in
                    // the menus.
                    this.SendTypedToServer(MessageType.PlayerInMenusS, new PlayerInMenusMessage()
                    {
                        PlayerNum   = LocalPlayerNum,
                        ToPlayerNum = wpim.FromPlayerNum,
                        InMenus     = this.GetLocalPlayerSlot()?.IsVerified ?? false
                    });
                    this.SetPlayerInMenus(wpim.FromPlayerNum, true, true);

                    this.Lock();
                    break;
                }

                case MessageType.PlayerInMenusC:
                {
                    var pim = NetworkMessages.DeserializeObject<PlayerInMenusMessage>(buf);

                    if (pim == null)
                    {
                        Log.Error("Bad data (pim).");
                        this.Unlock();
                        return false;
                    }
                    // This message is addressed through ToPlayerNum. PlayerNum names the player
                    // whose menu state is being reported, and that is the number SetPlayerInMenus
                    // receives.
                    if (pim.ToPlayerNum != LocalPlayerNum)
                    {
                        Log.Error("PlayerInMenusC: Num " + pim.ToPlayerNum + " != " + LocalPlayerNum);
                        this.Unlock();
                        return false;
                    }
                    this.Unlock();

                    OnValidMessageReceived();

                    if (LogLevel >= 1)
                    {
                        Log.Info("Client> Player " + pim.PlayerNum + " is " + (pim.InMenus ? "" : "not ") + "in the menus.");
                    }

                    this.SetPlayerInMenus(pim.PlayerNum, pim.InMenus, true);
                    this.Lock();
                    break;
                }

                case MessageType.ServerVersion:
                {
                    var sv = NetworkMessages.DeserializeObject<SettingsVersionMessage>(buf);

                    if (sv == null)
                    {
                        Log.Error("Bad data (sv).");
                        this.Unlock();
                        return false;
                    }


                    // A null Data array gives a null length, which never equals the declared
                    // length, so missing data fails the same check as a short array. DataLength is
                    // stored in network byte order and is converted before the comparison.
                    if (sv.Data?.Length != NetworkMessages.ToHostOrder(sv.DataLength))
                    {
                        Log.Error("Bad size in message (sv2).");
                        this.Unlock();
                        return false;
                    }

                    this.Unlock();

                    // Runs while unlocked. The result of HandleSettingsVersion does not affect
                    // this method's return value.
                    this.HandleSettingsVersion(sv.Data);

                    this.Lock();
                    break;
                }

                case MessageType.WantPlayerSettingsC:
                {
                    var wps = NetworkMessages.DeserializeObject<WantPlayerSettingsMessage>(buf);

                    if (wps == null)
                    {
                        Log.Error("Bad data (wps).");
                        this.Unlock();
                        return false;
                    }
                    if (wps.PlayerNum != LocalPlayerNum)
                    {
                        Log.Error("WANT_PLAYER_SETTINGS_C: Num " + wps.PlayerNum + " != " + LocalPlayerNum);
                        this.Unlock();
                        return false;
                    }
                    this.Unlock();

                    OnValidMessageReceived();
                    // The local settings are refreshed first, so that SendPlayerSettings reads the
                    // refreshed Transport data from the local slot.
                    this.RefreshLocalSettings(true);

                    this.SendPlayerSettings();
                    this.Lock();
                    break;
                }

                case MessageType.PlayerSettingsC:
                {
                    var ps = NetworkMessages.DeserializeObject<PlayerSettingsMessage>(buf);

                    if (ps == null)
                    {
                        Log.Error("Bad data (ps).");
                        this.Unlock();
                        return false;
                    }
                    // This is the same length check as for ServerVersion: a null array becomes a
                    // null int?, which never matches. For example, a DataLength that converts to
                    // 16 passes with 16 bytes of Data and fails with 15.
                    if ((ps.Data != null ? ArrayUtil.Count(ps.Data, false) : (int?)null) != NetworkMessages.ToHostOrder(ps.DataLength))
                    {
                        Log.Error("Bad size in message (ps).");
                        this.Unlock();
                        return false;
                    }
                    // PlayerNum is used directly as an index into Players, so it must lie between
                    // 0 and PlayerCount minus 1.
                    if ((ps.PlayerNum < 0) || (ps.PlayerNum >= PlayerCount))
                    {
                        Log.Error("Bad player num " + ps.PlayerNum + " (" + PlayerCount + ").");
                        this.Unlock();
                        return false;
                    }

                    // The data is stored under the lock in a new PlayerSettingsData marked as set.
                    // It passes through ArrayHelper.CloneArray instead of being assigned directly.
                    Players[ps.PlayerNum].Transport = new PlayerSettingsData() { IsSet = true, Data = ArrayHelper.CloneArray(ps.Data, false) };

                    if (LogLevel >= 1)
                    {
                        Log.Info("Client> Got Player Settings for player " + ps.PlayerNum + " (from: " + fromPlayerNum + ")");
                    }
                    break;
                }

                case MessageType.WantPlayerPreferencesC:
                {
                    var wpp = NetworkMessages.DeserializeObject<WantPlayerPreferencesMessage>(buf);

                    if (wpp == null)
                    {
                        Log.Error("Bad data (wpp).");
                        this.Unlock();
                        return false;
                    }
                    if (wpp.PlayerNum != LocalPlayerNum)
                    {
                        Log.Error("'WantPlayerPreferencesC': Num " + wpp.PlayerNum + " != " + LocalPlayerNum);
                        this.Unlock();
                        return false;
                    }
                    this.Unlock();

                    OnValidMessageReceived();
                    this.SendLocalPlayerPreferences();

                    this.Lock();
                    break;
                }

                case MessageType.PlayerPreferencesC:
                {
                    // HandlePreferences is called with fromClient false, so it stores the
                    // preferences instead of forwarding them. If it fails, this method returns
                    // while already unlocked.
                    this.Unlock();

                    if (!HandlePreferences(fromPlayerNum, buf, false))
                    {
                        Log.Error("Bad PlayersPreferencesC message.");
                        return false;
                    }

                    this.Lock();
                    break;
                }


                case MessageType.ResumeSavedGameTurn:
                {
                    // A missing host connection is only logged. The resume message is still
                    // processed, as in the other resume cases below.
                    if (!IsHostConnected)
                    {
                        Log.Unexpected(null);
                    }

                    var rst = NetworkMessages.DeserializeObject<ResumeTurnMessage>(buf);

                    if (rst == null)
                    {
                        this.Unlock();
                        return false;
                    }
                    // The turn is accepted only when it is addressed to the local player. Any
                    // other number is an error, and ResumeGameState is left unchanged.
                    if (rst.PlayerNum == LocalPlayerNum)
                    {
                        if (GameLogLevel > 0)
                        {
                            Log.Info("Client> RESUME_GAME_TURN" +
                                             ": pl: " + rst.PlayerNum + "  pl wants: " + rst.PlayersWanted);
                        }

                        ResumeGameState.TurnPlayerNum = rst.PlayerNum;
                        ResumeGameState.PlayersWanted = rst.PlayersWanted;

                        OnValidMessageReceived();
                    }
                    else
                    {
                        Log.Error("Bad player num in turn message " + rst.PlayerNum +
                                         " (" + LocalPlayerNum + ").");
                        this.Unlock();
                        return false;
                    }
                    break;
                }

                case MessageType.WantLastPlayerFileData:
                {
                    if (!IsHostConnected)
                    {
                        Log.Unexpected(null);
                    }

                    if (GameLogLevel > 0)
                    {
                        Log.Info("Client> WANT_RESUME_GAME_DATA");
                    }

                    ResumeGameState.WantsData = true;

                    break;
                }

                case MessageType.ResumeSavedGameGame:
                {
                    if (!IsHostConnected)
                    {
                        Log.Unexpected(null);
                    }

                    ResumeGameDataMessage dataInfo;
                    // Only the first game data is kept. While ResumeGameState.GameData is
                    // non-null, repeated copies are logged and dropped.
                    if (ResumeGameState.GameData == null)
                    {
                        dataInfo = NetworkMessages.DeserializeObject<ResumeGameDataMessage>(buf);

                        // StoreResumeGameData judges the deserialized data, which may be null. A
                        // false result fails the message, with the lock released before returning.
                        if (StoreResumeGameData(dataInfo))
                        {
                            // The stage is changed only when it currently compares greater than
                            // ReceivedGame. At or below ReceivedGame it is left as it is.
                            if (ResumeStage > CommandKind.ReceivedGame)
                            {
                                SetResumeStage(CommandKind.ReceivedGame);
                            }

                            if (GameLogLevel > 0)
                            {
                                // The size is logged in whole kilobytes using integer division;
                                // for example, 51200 bytes appears as 50k.
                                Log.Info("Client> RESUME_GAME_GAME: " +
                                                 "fpl: " + ResumeGameState.GameData.FirstPlayer +
                                                 " size: " + (ResumeGameState.GameData.Size / 1024) + "k.");
                            }
                        }
                        else
                        {
                            this.Unlock();
                            return false;
                        }
                    }
                    else
                    {
                        if (GameLogLevel > 0)
                        {
                            Log.Info("Client> Ignoring RESUME_GAME_DATA message " +
                                             "(fpl: " + ResumeGameState.GameData.FirstPlayer +
                                             " size: " + (ResumeGameState.GameData.Size / 1024) + "k).");
                        }
                    }
                    break;
                }

                case MessageType.ResumeSavedGameReady:
                {
                    if (!IsHostConnected)
                    {
                        Log.Unexpected(null);
                    }

                    if (GameLogLevel > 0)
                    {
                        Log.Info("Client> RESUME_GAME_READY.");
                    }

                    // This case reads no payload. It only raises the ready flag in the shared
                    // resume state.
                    ResumeGameState.IsReady = true;
                    break;
                }

                case MessageType.ResumeSavedGameCancelled:
                {
                    if (!IsHostConnected)
                    {
                        Log.Unexpected(null);
                    }

                    // The deserialized message is stored directly in the shared state. A bad
                    // payload therefore leaves Cancel null, and the method returns false.
                    ResumeGameState.Cancel = NetworkMessages.DeserializeObject<CancelResumeGameMessage>(buf);

                    if (ResumeGameState.Cancel == null)
                    {
                        this.Unlock();
                        return false;
                    }

                    if (GameLogLevel > 0)
                    {
                        Log.Info("Client> CANCEL_RESUME_GAME" +
                                         ": pl: " + ResumeGameState.Cancel.PlayerNum +
                                         "  doesNotWant: " + ResumeGameState.Cancel.DoesNotWant +
                                         "  error: " + ResumeGameState.Cancel.Error);
                    }
                    break;
                }

                case MessageType.ChatMessage:
                {
                    this.Unlock();

                    // The chat payload is handled while unlocked. On failure the method returns
                    // without taking the lock again, because it is already free.
                    if (!HandleChatMessage(buf))
                    {
                        Log.Error("Bad chat message.");
                        return false;
                    }
                    this.Lock();
                    break;
                }

                case MessageType.WantStartButtonC:
                {
                    var wsb = NetworkMessages.DeserializeObject<WantStartButtonMessage>(buf);

                    if (wsb == null)
                    {
                        Log.Error("Bad data (wsb).");
                        this.Unlock();
                        return false;
                    }
                    if (wsb.PlayerNum != LocalPlayerNum)
                    {
                        Log.Error("WantStartButtonC: Num " + wsb.PlayerNum + " != " + LocalPlayerNum);
                        this.Unlock();
                        return false;
                    }
                    this.Unlock();

                    OnValidMessageReceived();

                    if (LogLevel >= 2)
                    {
                        Log.Info("Client> Sending 'StartButtonS' to server.");
                    }

                    // The reply reports the local slot's frozen state as IsActive and echoes the
                    // request's Priority. ChannelIndex carries the local player number.
                    var ss = new StartButtonMessage()
                    {
                        ChannelIndex = LocalPlayerNum,
                        IsActive     = this.GetLocalPlayerSlot()?.IsFrozen() ?? false,
                        Priority     = wsb.Priority
                    };

                    this.SendTypedToServer(MessageType.StartButtonS, ss);
                    this.Lock();
                    break;
                }

                case MessageType.StartButtonC:
                {
                    var sbc = NetworkMessages.DeserializeObject<StartButtonMessage>(buf);

                    if (sbc == null)
                    {
                        Log.Error("Bad data (sm).");
                        this.Unlock();
                        return false;
                    }
                    // ChannelIndex is used as an index into Players, so it is checked against the
                    // range 0 to PlayerCount minus 1.
                    if ((sbc.ChannelIndex < 0) || (sbc.ChannelIndex >= PlayerCount))
                    {
                        Log.Error("Bad pn " + sbc.ChannelIndex + " (" + PlayerCount + ").");
                        this.Unlock();
                        return false;
                    }
                    // The slot's frozen state follows IsActive. An inactive report also clears
                    // AllStartPressed, while an active report leaves that flag unchanged.
                    Players[sbc.ChannelIndex].SetFrozen(sbc.IsActive);
                    if (!(sbc.IsActive))
                    {
                        AllStartPressed = false;
                    }
                    // Listeners are notified with false, while the lock is still held.
                    this.NotifyPlayersChanged(false);

                    if (LogLevel >= 1)
                    {
                        Log.Info("Client> StartButtonC: pl " + sbc.ChannelIndex + ".");
                    }
                    break;
                }

                case MessageType.StartGame:
                {
                    // && binds tighter than ||, so the game starts when the state is 1, or when
                    // the state is 0 and LastGameTime is positive, or when the resume stage is
                    // Stage8. For example, state 0 with LastGameTime 0 and any other stage is
                    // rejected with false.
                    if (GameStartState == 1 ||
                        (GameStartState == 0 && LastGameTime > 0 ||
                         ResumeGameState.Stage == FrameStage.Stage8))
                    {
                        if (LogLevel >= 1)
                        {
                            Log.Info("Client> START_GAME:");
                        }
                        // State 2 is the started state. The default case below also sets it when
                        // start is pending.
                        GameStartState = 2;
                    }
                    else
                    {
                        Log.Error("Got start game but state is " + GameStartState + ".");
                        this.Unlock();
                        return false;
                    }
                    break;
                }

                case MessageType.PingC:
                {
                    var pm = NetworkMessages.DeserializeObject<PingMessage>(buf);

                    if (pm == null)
                    {
                        Log.Error("Bad msg (pingC).");
                        this.Unlock();
                        return false;
                    }

                    // Pings are ignored entirely while the local player number is negative.
                    if (LocalPlayerNum >= 0)
                    {
                        if (LocalPlayerNum == pm.TargetPlayer)
                        {
                            // The client replies only while the disconnect monitor is active.
                            // Otherwise the ping is dropped with a warning and no reply is sent.
                            if (DisconnectMonitor.IsActive())
                            {
                                // Got a ping from the server (and we're connected)
                                if (LogLevel >= 2)
                                {
                                    Log.Info("Client> Got ping.");
                                }
                                this.Unlock();
                                OnValidMessageReceived();

                                // The same ping object is echoed back to the server unchanged,
                                // while the lock is released.
                                this.SendTypedToServer(MessageType.PingS, pm);

                                this.Lock();

                                // The timeout is reset only when the local player is not the
                                // server's own player number.
                                if (LocalPlayerNum != GetServerPlayerNum())
                                {
                                    DisconnectMonitor.ResetTimeout();
                                }
                                if (DisconnectMonitor.LocalDisconnected)
                                {
                                    if (LogLevel >= 1)
                                    {
                                        Log.Info("Client> Local player not disconnected anymore.");
                                    }
                                    DisconnectMonitor.ClearLocalDisconnected();
                                }
                            }
                            else
                            {
                                if (LogLevel >= 1)
                                {
                                    Log.Warn("Client> Ignoring ping as recently inactive.");
                                }
                            }
                        }
                        else
                        {
                            // On a target mismatch the client answers with a ping whose
                            // TargetPlayer is NoPlayerNum, instead of echoing the received ping.
                            Log.Error("Got ping but local player num " + LocalPlayerNum +
                                             " not " + pm.TargetPlayer + ".");

                            // Tell server it's wrong.
                            var wrong = new PingMessage
                            {
                                TargetPlayer = NoPlayerNum
                            };

                            this.Unlock();

                            this.SendTypedToServer(MessageType.PingS, wrong);

                            this.Lock();
                        }
                        // This break ends the case after either inner branch. The outer else runs
                        // only while LocalPlayerNum is negative.
                        break;
                    }
                    else
                    {
                        if (LogLevel >= 1)
                        {
                            Log.Info("Client> Ignoring ping.");
                        }
                    }
                    break;
                }

                case MessageType.PlayerRankingChanged:
                {
                    this.Unlock();

                    // The ranking payload is handled while unlocked. On failure the method returns
                    // false without taking the lock again.
                    if (!HandleRankingChange(buf))
                    {
                        Log.Error("Bad PlayerRankingChanged message.");
                        return false;
                    }
                    this.Lock();
                    break;
                }

                case MessageType.GameSuspended:
                {
                    var gs = NetworkMessages.DeserializeObject<GameSuspendedMessage>(buf);

                    if (gs == null)
                    {
                        Log.Error("Bad data (gs).");
                        this.Unlock();
                        return false;
                    }

                    // Both values are copied to locals before the lock is released. The call below
                    // passes 1 as its third argument, where OnValidMessageReceived passes 2.
                    sbyte pn = gs.PlayerIndex;
                    bool serverWants = gs.IsReady;

                    if (LogLevel >= 1)
                    {
                        Log.Info("Client> Got game suspended message [" +
                                         "p:" + pn + ", s:" + serverWants + "].");
                    }

                    this.Unlock();

                    this.SetPlayerSuspended(pn, serverWants, (sbyte)1, false /* forwarding */, null);

                    this.Lock();
                    break;
                }

                case MessageType.GameEaten:
                {
                    var ge = NetworkMessages.DeserializeObject<ConfigMessage>(buf);

                    if (ge == null)
                    {
                        Log.Error("Bad data (ger).");
                        this.Unlock();
                        return false;
                    }

                    // The three fields are read by position into the end-request arguments:
                    // MaxPlayers becomes gnr, TickRate becomes reason, and AllowSpectators becomes
                    // acknowledge.
                    var gnr          = ge.MaxPlayers;
                    var reason       = ge.TickRate;
                    var acknowledge  = ge.AllowSpectators;

                    this.Unlock();

                    this.HandleGameEndRequest(gnr, reason, acknowledge);

                    this.Lock();
                    break;
                }

                case MessageType.GameEatenAnother:
                {
                    var ge = NetworkMessages.DeserializeObject<AckMessage>(buf);

                    if (ge == null)
                    {
                        Log.Error("Bad data (ge).");
                        this.Unlock();
                        return false;
                    }

                    var gnr = ge.AckedIndex;

                    this.Unlock();

                    // EndGame receives AckedIndex as its first argument and forward set to true,
                    // while the lock is released.
                    this.EndGame(gnr, true /* forward */);

                    this.Lock();
                    break;
                }

                case MessageType.PlayerHasQuit:
                {
                    var editData = NetworkMessages.DeserializeObject<PlayerLeftMessage>(buf);

                    if (editData == null)
                    {
                        Log.Error("Bad data (plr).");
                        this.Unlock();
                        return false;
                    }

                    // TurnIndex, NextPlayer and IsFinal are passed to OnPlayerQuit, in that order,
                    // as who, reason and notDisconnect.
                    sbyte who           = editData.TurnIndex;
                    sbyte reason        = editData.NextPlayer;
                    bool  notDisconnect = editData.IsFinal;

                    this.Unlock();

                    this.OnPlayerQuit(who, reason, notDisconnect);

                    this.Lock();
                    break;
                }

                case MessageType.PlayerLeftGame:
                {
                    var editData = NetworkMessages.DeserializeObject<PlayerListMessage>(buf);

                    if (editData == null)
                    {
                        Log.Error("Bad data (pl).");
                        this.Unlock();
                        return false;
                    }

                    sbyte pn = editData.RoomId;
                    DisconnectReason reason = editData.Reason;

                    this.Unlock();

                    // RoomId is passed as the player number, together with the message's reason.
                    // The remaining arguments are fixed at true, false and null.
                    this.PlayerLeft(pn, reason, true, false, null);

                    this.Lock();
                    break;
                }

                case MessageType.PlayerConnected:
                {
                    this.Unlock();

                    // HandlePlayerConnected reads the raw buffer itself. On failure the method
                    // returns while unlocked.
                    if (!this.HandlePlayerConnected(buf))
                    {
                        return false;
                    }

                    this.Lock();
                    break;
                }

                case MessageType.NotInGame:
                {
                    var editData = NetworkMessages.DeserializeObject<CancelMessage>(buf);

                    if (editData == null)
                    {
                        Log.Error("Bad data (notInGame).");
                        this.Unlock();
                        return false;
                    }

                    // A NotInGame message is deserialized only to check it and to log its
                    // CancelCode. Nothing else is changed.
                    if (LogLevel >= 1)
                    {
                        Log.Info("Client> Ignoring NOT_IN_GAME message. " +
                                         "pl " + editData.CancelCode + " (" + fromPlayerNum + ").");
                    }

                    break;
                }

                case MessageType.GameMessage:
                {
                    this.Unlock();

                    // Game payloads are passed to GameCallback unchanged, with sentLocally false.
                    // Without a callback the payload is only logged. In both cases the method
                    // returns true while already unlocked.
                    if (GameCallback != null)
                    {
                        GameCallback(this, false /* sentLocally */, fromPlayerNum, buf);
                    }
                    else
                    {
                        Log.Error("Got message from game but no callback specified.");
                    }
                    return true;
                }

                default:
                {
                    // A type in the user range that reaches the default case has no handler here,
                    // so it is treated as an error.
                    if (type >= UserMessageMinId && type <= UserMessageMaxId)
                    {
                        Log.Error("Got unknown user message " + type +
                                         " from player " + fromPlayerNum + ".");
                        this.Unlock();
                        return false;
                    }

                    // An unhandled message from an opponent also starts the game when a start is
                    // pending, meaning state 1, or state 0 with LastGameTime above 0. It sets
                    // state 2 and returns true. The message that triggered the start is not passed
                    // on to GameCallback.
                    if (GameStartState == 1 ||
                        (GameStartState == 0 && LastGameTime > 0))
                    {
                        if (LogLevel >= 1)
                        {
                            Log.Info("Client> Starting game as got game message from opponent.");
                        }

                        GameStartState = 2;
                        this.Unlock();
                        return true;
                    }
                    else if (GameStartState == 0)
                    {
                        // In state 0 with no previous game time, the server is told that the local
                        // player is not in a game, with CancelCode carrying LocalPlayerNum. The
                        // message is then logged as ignored. Other states only log.
                        var nigs = new CancelMessage
                        {
                            CancelCode = LocalPlayerNum
                        };

                        this.Unlock();

                        this.SendTypedToServer(MessageType.NotInGame, nigs);

                        this.Lock();
                    }

                    Log.Warn("Ignoring game msg " + type + " from player " + fromPlayerNum + " (sg: " + GameStartState + ").");
                    break;
                }
            }

            // This is the single Unlock for every case that re-took the lock or never released it.
            this.Unlock();
            return true;
        }


        /// <summary>
        /// Called when a message passes validation, and also before some sends. It feeds the
        /// disconnect monitor, lifts suspensions of the local and host players while they are
        /// reconnecting, and clears the last-player-left marker once it has expired.
        /// </summary>
        public void OnValidMessageReceived()
        {
            if (LogLevel >= 2)
            {
                Log.Info("Client got a valid message.");
            }
            DisconnectMonitor.MessageReceived();

            if (HasLeftPlayers)
            {
                // The local player is checked only when it is not the host, so the host slot is
                // not handled twice by the two checks.
                if (LocalPlayerNum != HostPlayerNum)
                {
                    // A slot that is missing or not reconnecting leaves the suspension untouched;
                    // the ?? false turns a null slot into no action.
                    if (ArrayUtil.GetOrNull(Players, LocalPlayerNum, true, true)?.IsReconnecting ?? false)
                    {
                        this.SetPlayerSuspended(LocalPlayerNum, false, (sbyte)2, false, null);
                    }
                }

                if (ArrayUtil.GetOrNull(Players, HostPlayerNum, true, true)?.IsReconnecting ?? false)
                {
                    this.SetPlayerSuspended(HostPlayerNum, false, (sbyte)2, false, null);
                }
            }

            // The marker is cleared only when no player is pending or leaving and at least 4 clock
            // units have passed since it was set. For example, LastPlayerLeftTime 10 is reset at
            // time 14 but not at time 13.
            if ((LastPlayerLeftTime > 0) && (PendingPlayerNum < 0) && (LeftPlayerNum < 0) &&
                (GameClock.Time >= LastPlayerLeftTime + 4))
            {
                if (LogLevelExtra > 0)
                {
                    Log.Info("Resetting last player left flag.");
                }
                LastPlayerLeftTime = 0;
            }
        }
        /// <summary>
        /// Sends the local player's extra data to the server in answer to WantPlayerExtraDataC. It
        /// returns false when there is no local player or the send fails.
        /// </summary>
        private bool SendLocalPlayerExtraData()
        {
            if (LocalPlayerNum < 0)
            {
                Log.InvalidState(null);
                return false;
            }

            // ShuffleMethod is taken from the options, and is 0 when GetOptions returns null.
            var playerExtraData = new PlayerExtraDataMessage()
            {
                PlayerNum = LocalPlayerNum,
                ExtraData = new PlayerExtraData() { ShuffleMethod = GetOptions() != null ? GetOptions().ShuffleMethod : (sbyte)0 }
            };

            // The triggering request is counted as a valid message before the reply is sent.
            OnValidMessageReceived();

            if (LogLevel > 0)
            {
                Log.Info("Sending local player's extra data message " +
                                 "[p:" + LocalPlayerNum + "] to server.");
            }


            if (!SendTypedToServer(MessageType.PlayerExtraDataS, playerExtraData))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Stores extra data received for one player. All checks run before the lock is taken, and
        /// the lock is held only around the write.
        /// </summary>
        public bool ReceivePlayerExtraData(PlayerExtraDataMessage ped, bool fromClient)
        {
            if (ped?.ExtraData == null)
            {
                Log.NullArgument(null);
                return false;
            }


            if (LogLevel > 0)
            {
                Log.Info("Incoming 'PlayerExtraData' message for player " + ped.PlayerNum + ".");
            }
            // The player number must lie between 0 and PlayerCount minus 1 before it is used to
            // look up a slot.
            if ((ped.PlayerNum < 0) || (ped.PlayerNum >= PlayerCount))
            {
                Log.Error("Bad player num " + ped.PlayerNum + " (" + PlayerCount + ").");
                return false;
            }
            if (ped.ExtraData == null)
            {
                Log.Error("No player extra data for player " + ped.PlayerNum + ".");
                return false;
            }

            var recp = ArrayUtil.GetOrNull(Players, ped.PlayerNum, true, true);
            if (recp == null)
            {
                return false;
            }
            // A slot without statistics has nowhere to keep the data, so the message fails.
            if (recp.Statistics == null)
            {
                Log2.LogNoteH(null);
                return false;
            }

            this.Lock();

            if (LogLevel > 0)
            {
                Log.Info("Server got extra data for player " + ped.PlayerNum + ".");
            }

            // A new PlayerExtraData is built from the received one and normalized before the lock
            // is released, so code holding the lock only sees the normalized value.
            recp.Statistics.ExtraData = new PlayerExtraData(ped.ExtraData);

            recp.Statistics.ExtraData.Normalize();

            this.Unlock();
            return true;
        }
        /// <summary>
        /// Sends the local player's preferences to the server. IsSet, EnableAssist and AllowSave
        /// are always true, and the blocked players list comes from the options when there is one.
        /// </summary>
        private bool SendLocalPlayerPreferences()
        {
            if (LocalPlayerNum < 0)
            {
                Log.InvalidState(null);
                return false;
            }

            var pm = new PlayerPreferencesMessage()
            {
                IsFromClient = true,
                PlayerNum = LocalPlayerNum,
                Preferences = new PlayerPreferences()
                {
                    IsSet = true,
                    EnableAssist = true,
                    AllowSave = true,
                }
            };

            var blockedPlayers = GetOptions()?.BlockedPlayers;
            // Each blocked player is copied into a new array of the same length. For example, 2
            // entries in the options produce a 2-element array of new BlockedPlayer objects.
            if (ListUtil.HasItems(blockedPlayers))
            {
                pm.Preferences.BlockedPlayers = new MultiplayerSession2.Options.BlockedPlayer[blockedPlayers.Count];

                for (int i = 0; i < pm.Preferences.BlockedPlayers.Length; i++)
                {
                    pm.Preferences.BlockedPlayers[i] = new MultiplayerSession2.Options.BlockedPlayer(blockedPlayers[i]);
                }
            }

            if (LogLevel > 0)
            {
                Log.Info("Client> Sending local player's preferences message " +
                                 "[p:" + LocalPlayerNum + "] to server.");
            }

            return SendTypedToServer(MessageType.PlayerPreferencesS, pm);
        }
        /// <summary>
        /// Handles a preferences payload in two ways. When it came from a client it is forwarded to
        /// every player. When it came from the server it is checked and stored in the player's
        /// slot. HandleMessage always uses the storing path.
        /// </summary>
        private bool HandlePreferences(sbyte senderPlayerNum, byte[] buf, bool fromClient)
        {
            var pm = NetworkMessages.DeserializeObject<PlayerPreferencesMessage>(buf);

            if (pm == null)
            {
                Log.Error("Bad data.");
                return false;
            }

            if (fromClient)
            {
                // Send to clients as it came from a player...
                if (LogLevel > 0)
                {
                    Log.Info("Server> Fowarding preferences of player " + pm.PlayerNum + " message " +
                                     "from player " + senderPlayerNum + " to all players.");
                }

                // IsFromClient is cleared before forwarding. The message goes to all players (dest
                // -1) with nobody excluded, including the original sender, using Standard
                // compression.
                pm.IsFromClient = false;

                SendTypedMessage(MessageType.PlayerPreferencesC, pm, false, NetworkMessages.CompressionMethod.Standard);
            }
            else
            {
                if (LogLevel > 0)
                {
                    Log.Info("Client> Incoming preferences of player " + pm.PlayerNum + " message.");
                }

                // Store locally as it came from server...
                if ((pm.PlayerNum < 0) || (pm.PlayerNum >= PlayerCount))
                {
                    Log.Error("Bad pNum: " + pm.PlayerNum);
                    return false;
                }

                // Preferences must be present and marked as set, because an unset record would
                // overwrite the slot with empty preferences.
                if ((pm.Preferences == null) || !pm.Preferences.IsSet)
                {
                    Log.Error("No Preferences.");
                    return false;
                }

                // A copy of the preferences is stored in the slot's Diagnostics field, and
                // PreferencesChanged is raised so the change can be noticed.
                Players[pm.PlayerNum].Diagnostics = new PlayerPreferences(pm.Preferences);
                PreferencesChanged = true;
            }
            return true;
        }


        /// <summary>
        /// Applies a ranking change to one player's ranking entry. It returns false only when the
        /// payload cannot be deserialized.
        /// </summary>
        public bool HandleRankingChange(byte[] buf)
        {
            var x = ChannelExtensions.DeserializeChannelPair(buf);

            if (x == null)
            {
                return false;
            }

            // We know the ranking of a remote player has changed.
            if (LogLevel >= 1)
            {
                Log.Info("Client> Got ranking change for player " + x.Slot +
                                 " (" + x.SecondaryChannel + " -> " + x.PrimaryChannel + ").");
            }

            PlayerRankingEntry rpl = this.GetRankingEntry(x.Slot, true);

            // A slot without a ranking entry is not an error. The change is dropped and true is
            // returned.
            if (rpl == null)
            {
                return true;
            }

            // PrimaryChannel becomes the current ranking and SecondaryChannel the previous one,
            // which matches the old-to-new order in the log line above.
            rpl.Ranking = new NetworkMessages.MatchInfo(x.PrimaryChannel);

            rpl.PreviousRanking = new NetworkMessages.MatchInfo(x.SecondaryChannel);

            this.NotifyPlayersChanged(false);

            return true;
        }


        /// <summary>
        /// Sends the local slot's stored settings data to the server. It reads the slot under the
        /// lock and sends after releasing it.
        /// </summary>
        public void SendPlayerSettings()
        {
            if (LocalPlayerNum < 0)
            {
                Log.Error("No local player.");
                return;
            }

            this.Lock();

            var settings = Players[LocalPlayerNum].Transport;

            // A missing settings object and missing data are logged separately, and each releases
            // the lock before returning.
            if (settings == null)
            {
                Log.Error("No settings.");
                this.Unlock();
                return;
            }

            if (settings.Data == null)
            {
                Log.Error("No settings data.");
                this.Unlock();
                return;
            }

            // DataLength is written in network byte order, matching the ToHostOrder conversion
            // that PlayerSettingsC applies on receipt. The message refers to the slot's own data
            // array.
            var ps = new PlayerSettingsMessage()
            {
                PlayerNum  = LocalPlayerNum,
                DataLength = NetworkMessages.ToNetworkOrder((uint)settings.Data.Length),
                Data       = settings.Data
            };

            this.Unlock();

            if (LogLevel > 0)
            {
                Log.Info("Sending settings message " +
                                 "[p:" + ps.PlayerNum + "] to server.");
            }

            this.SendTypedToServer(MessageType.PlayerSettingsS, ps);
        }

        // Send message to server //

        public bool SendToServer<T>(byte type, T msg) where T : class, new()
        {
            // Takes a raw type byte instead of a MessageType, but otherwise follows the same
            // build-and-send path as SendTypedToServer, with Standard compression.
            return this.BuildAndSendMessage(type, msg, NetworkMessages.CompressionMethod.Standard);
        }
        public bool PostMessage(NetworkMessages.NetworkPacket msg)
        {
            // Sends a packet that is already built, without building it again.
            return this.SendClientMessage(msg);
        }


        // Send to player(s)

        public bool SendToPlayer<T>(sbyte dest, byte type, T data) where T : class, new()
        {
            // Only a running server may send to players. A negative dest, which SendRoutedMessage
            // would treat as a multicast, is refused here, so this method reaches at most one
            // player.
            if (!this.IsServerRunning())
            {
                Log.Error("Not server.");
                return false;
            }

            if (dest < 0)
            {
                Log.NullArgument(null);
                return false;
            }
            return this.SendRoutedMessage(dest, -1 /* dontSendTo*/, type, data, false, NetworkMessages.CompressionMethod.Standard);
        }
        public bool SendMessageToPlayer(sbyte dest, NetworkMessages.NetworkPacket msgA)
        {
            if (!this.IsServerRunning())
            {
                Log.Error("Not server.");
                return false;
            }

            if (dest < 0)
            {
                Log.NullArgument(null);
                return false;
            }
            // Same checks as SendToPlayer, for a packet that is already built.
            return this.SendRoutedMessageChecked(dest, -1 /* dontSendTo*/, msgA, false);
        }

        public bool SendFromServerToPlayer<T>(sbyte dontSendTo, byte type, T data) where T : class, new()
        {
            if (!this.IsServerRunning())
            {
                Log.Error("Not server.");
                return false;
            }
            // With dest -1 this becomes a multicast to every eligible player except dontSendTo.
            return this.SendRoutedMessage(-1, dontSendTo, type, data, false, NetworkMessages.CompressionMethod.Standard);
        }

        public bool SendFromServerToSelf<T>(byte type, T data) where T : class, new()
        {
            if (!this.IsServerRunning())
            {
                Log.Error("Not server.");
                return false;
            }
            // With dest -1 and the local number excluded, the multicast reaches every other
            // eligible player and skips the local one.
            return this.SendRoutedMessage(-1, LocalPlayerNum, type, data, false, NetworkMessages.CompressionMethod.Standard);
        }


        private bool SendTypedToServer<T>(MessageType type, T data) where T : class, new()
        {
            return this.BuildAndSendMessage((byte)type, data, NetworkMessages.CompressionMethod.Standard);
        }
        private bool SendEmptyToServer(MessageType type)
        {
            // The payload is null and the type argument is object, so BuildPacket produces a
            // packet that carries only the type.
            return this.BuildAndSendMessage<object>((byte)type, null, NetworkMessages.CompressionMethod.Standard);
        }
        /// <summary>
        /// The default compression is Encrypted, but all three callers above pass Standard. If
        /// BuildPacket returns null, the send fails here without any log entry.
        /// </summary>
        private bool BuildAndSendMessage<T>(byte type, T data, NetworkMessages.CompressionMethod sendStrat = NetworkMessages.CompressionMethod.Encrypted) where T : class, new()
        {
            var    sendMsg = NetworkMessages.BuildPacket<T>(data, type, sendStrat);
            if (sendMsg == null)
            {
                return false;
            }
            return this.SendClientMessage(sendMsg);
        }

        /// <summary>
        /// Sends a packet toward the host. When this session is the server, it is its own host, so
        /// the packet is dispatched locally. Otherwise the client must be ready and must know the
        /// host peer.
        /// </summary>
        private bool SendClientMessage(NetworkMessages.NetworkPacket msg)
        {
            if (msg == null)
            {
                Log.NullArgument(null);
                return false;
            }
            if (!IsServer && !IsClientReady())
            {
                Log.Error("Not setup [" + msg.Priority + "]");
                return false;
            }
            if (IsServer)
            {
                // The packet is copied before local dispatch, and the copy's Priority is passed as
                // the message type together with its Body.
                var msgCopy = NetworkMessages.CopyPacket(msg);

                if (!this.DispatchMessage(null, true, LocalPlayerNum, msgCopy.Priority, msgCopy.Body))
                {
                    Log.Error("Could not send msg " + msg.Priority + " to ourself.");
                    return false;
                }
                else
                {
                    if (LogLevel >= 2)
                    {
                        Log.Info("Client sent message " + msg.Priority + " to ourself.");
                    }
                }
                return true;
            }
            else
            {
                if (!NetClient.IsRunning())
                {
                    Log.Error("No client");
                    return false;
                }
                // Without a host peer ID there is no destination, so the send fails before the
                // packet is marked or serialized.
                if (HostPeerId == (PeerHelper.PeerRef)null)
                {
                    Log.Error("No host peer ID for sending message to server [" +
                                     GetMessageName(msg.Priority) + "].");
                    return false;
                }

                // The resend flag is set on the packet before serialization, so the flag is part
                // of the sent bytes.
                SetMessageType(msg, (byte)ResendFlag);

                var buf = NetworkMessages.ToBytes(msg);

                // NetClient.SendToPeer is called with its last argument set to true. A false
                // result is logged with the readable message name.
                if (!NetClient.SendToPeer(HostPeerId, buf, true))
                {
                    Log.Error("Could not send message to server [" +
                                     GetMessageName(msg.Priority) + "].");
                    return false;
                }
                if (LogLevel >= 2)
                {
                    Log.Info("Client sent message " + GetMessageName(msg.Priority) + " to server.");
                }
                return true;
            }
        }

        private bool SendTypedToPlayer<T>(sbyte dest, MessageType type, T data, NetworkMessages.CompressionMethod sendStrat = NetworkMessages.CompressionMethod.Encrypted) where T : class, new()
        {
            return SendRoutedMessage(dest, -1 /* dontSend to */, (byte)type, data, false /* noLogErrors */, sendStrat);
        }
        private bool SendEmptyToPlayer(sbyte dest, MessageType type, NetworkMessages.CompressionMethod sendStrat = NetworkMessages.CompressionMethod.Encrypted)
        {
            return SendRoutedMessage<object>(dest, -1 /* dontSend to */, (byte)type, null /* data */, false /* noLogErrors */, sendStrat);
        }
        /// <summary>
        /// Multicasts to all players with nobody excluded, passing noLogErrors and the chosen
        /// compression through.
        /// </summary>
        private bool SendTypedMessage<T>(MessageType type, T data, bool noLogErrors = false, NetworkMessages.CompressionMethod sendStrat = NetworkMessages.CompressionMethod.Encrypted) where T : class, new()
        {
            return SendRoutedMessage(-1 /*all players */, -1 /* dontSend to */, (byte)type, data, noLogErrors, sendStrat);
        }
        private bool SendTypedFlaggedToPlayer<T>(sbyte dontSend, MessageType type, T data, bool noLogErrors = false, NetworkMessages.CompressionMethod sendStrat = NetworkMessages.CompressionMethod.Encrypted) where T : class, new()
        {
            // Multicasts to all players except dontSend, using Standard compression.
            return SendRoutedMessage(-1 /*all players */, dontSend, (byte)type, data, noLogErrors, NetworkMessages.CompressionMethod.Standard);
        }
        private bool SendByteTypeToPlayer<T>(sbyte dontSend, byte type, T data, bool noLogErrors = false, NetworkMessages.CompressionMethod sendStrat = NetworkMessages.CompressionMethod.Encrypted) where T : class, new()
        {
            return SendRoutedMessage(-1 /*all players */, dontSend, type, data, noLogErrors, NetworkMessages.CompressionMethod.Standard);
        }

        private bool SendTypedEmptyToPlayer(sbyte dontSend, MessageType type, bool noLogErrors = false, NetworkMessages.CompressionMethod sendStrat = NetworkMessages.CompressionMethod.Encrypted)
        {
            return SendRoutedMessage<object>(-1 /*all players */, dontSend, (byte)type, null /* data */, noLogErrors, NetworkMessages.CompressionMethod.Standard);
        }

        /// <summary>
        /// Builds the packet and hands it to SendRoutedMessageChecked. A dest of -1 means every
        /// player, and dontSend names one player to skip.
        /// </summary>
        private bool SendRoutedMessage<T>(sbyte dest, sbyte dontSend, byte type, T data, bool noLogErrors = false, NetworkMessages.CompressionMethod sendStrat = NetworkMessages.CompressionMethod.Encrypted) where T : class, new()
        {
            var     sendMsg = NetworkMessages.BuildPacket<T>(data, type, sendStrat);
            if (sendMsg == null)
            {
                return false;
            }
            return SendRoutedMessageChecked(dest, dontSend, sendMsg, noLogErrors);
        }
        /// <summary>
        /// Routes a built packet for the server. A packet for the local player is dispatched
        /// in-process. A dest below 0 goes to all eligible players. Any other dest goes to that
        /// single remote peer.
        /// </summary>
        private bool SendRoutedMessageChecked(sbyte dest, sbyte dontSend, NetworkMessages.NetworkPacket sendMsg, bool noLogErrors = false)
        {
            if (sendMsg == null)
            {
                Log.NullValue(null);
                return false;
            }

            if (sendMsg.Priority < 0)
            {
                Log.Unexpected(null);
                return false;
            }

            // Routing is allowed only when this session is the server; clients send through
            // SendClientMessage instead.
            if (!IsServer)
            {
                Log.Error("Not setup  [" + sendMsg.Priority + "].");
                return false;
            }
            byte msgNum = sendMsg.Priority;
            // A unicast to the local player never touches the network. It is dispatched as a copy,
            // or, if the local player has left, skipped while still reporting success.
            if (LocalPlayerNum >= 0 && dest == LocalPlayerNum)
            {
                if (this.HasLocalPlayerLeft(true /* checkDone */))
                {
                    Log.Warn("Not sending message " + GetMessageName(msgNum) +
                                     " to ourself as we have left the game.");
                    return true;
                }

                var msgCopy = NetworkMessages.CopyPacket(sendMsg);
                if (!this.DispatchMessage(null, false, LocalPlayerNum, msgNum, msgCopy.Body))
                {
                    Log.Error("Did not process msg " + GetMessageName(msgNum) + " to ourself.");
                    return false;
                }
                if (LogLevel >= 2)
                {
                    Log.Info("Server sent message " + GetMessageName(msgNum) + " to its own player");
                }
                return true;
            }


            // NetClient must be running for both multicasts and unicasts to remote players.
            if (!NetClient.IsRunning())
            {
                Log.Error("No client");
                return false;
            }
            if (dest < 0)
            {
                // Multicast
                SetMessageType(sendMsg, (byte)PlainFlag);

                byte[] buf = null;
                bool result = true;
                for (sbyte pn = 0; pn < PlayerCount; pn++)
                {
                    PlayerSlot p = Players[pn];

                    // The excluded player and disconnected remote players are skipped. The local
                    // player is never skipped for being disconnected.
                    if (pn == dontSend || (p.IsDisconnected && pn != LocalPlayerNum))
                    {
                        continue;
                    }

                    if (pn == LocalPlayerNum)
                    {
                        // The local player receives its own copy through DispatchMessage instead
                        // of the network. A failure here only marks the overall result as false.
                        var msgCopy = NetworkMessages.CopyPacket(sendMsg);
                        if (!this.DispatchMessage(null, false, LocalPlayerNum, msgNum, msgCopy.Body))
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        // The packet is serialized at most once, the first time a remote player is
                        // reached, and all remote players share that buffer.
                        if (buf == null)
                        {
                            buf = NetworkMessages.ToBytes(sendMsg);
                        }

                        // A send is attempted only when the peer has a peer object and reports
                        // itself connected.
                        if ((p.Peer?.HasPeerObject() ?? false) && p.Peer.IsConnected())
                        {
                            if (!NetClient.SendToPeer(p.Peer, buf, true))
                            {
                                Log.Error("Failed to send msg " + GetMessageName(msgNum) +
                                                 " to player " + pn + " (" + p.Peer + ").");
                                result = false;
                            }
                        }
                        else
                        {
                            // With noLogErrors, an unconnected player is neither logged as an
                            // error nor counted as a failure; at log level 2 it is reported as a
                            // warning.
                            if (!noLogErrors)
                            {
                                Log.Error("Cannot send msg " + GetMessageName(msgNum) +
                                                 " to player " + pn + " as not connected.");
                                result = false;
                            }
                            else
                            {
                                if (LogLevel >= 2)
                                {
                                    Log.Warn("Did not send message " + GetMessageName(msgNum) +
                                                     " to player " + pn + " as not connected.");
                                }
                            }
                        }
                    }
                }

                if (LogLevel >= 2)
                {
                    Log.Info("Server sent message " + GetMessageName(msgNum) + " to all other players");
                }
                // The result is false if any single recipient failed, but every other recipient is
                // still tried.
                return result;
            }
            if ((LocalPlayerNum >= 0) && dest == LocalPlayerNum)
            {
                Log.Error("Not sending message " + msgNum + " to ourself.");
            }
            else
            {
                // A player who has left is not sent to, and this counts as a failure for a
                // unicast.
                if (HasLeft(dest))
                {
                    Log.Warn("Not sending message " + GetMessageName(msgNum) +
                                     " to player " + dest + " as player has left.");
                    return false;
                }
                SetMessageType(sendMsg, (byte)PlainFlag);
                byte[] buf = NetworkMessages.ToBytes(sendMsg);
                // The player number indexes Players directly and is not checked against
                // PlayerCount on this path.
                if (!NetClient.SendToPeer(Players[dest].Peer, buf, true))
                {
                    // Without a recent ping from dest, the failure is logged as an error; with
                    // one, it is logged as a warning. Both return false.
                    if (!DisconnectTracker.HasRecentPing(dest))
                    {
                        Log.Error("Could not send message " + GetMessageName(msgNum) +
                                         " to player " + dest);
                    }
                    else
                    {
                        Log.Warn("Could not send message " + GetMessageName(msgNum) +
                                         " to disconnected player " + dest);
                    }
                    return false;
                }
                if (LogLevel >= 2)
                {
                    Log.Info("Server sent message " + GetMessageName(msgNum) +
                                     " to player " + dest);
                }
            }
            return true;
        }


        // Messages //

        private void NotifyStateCallback(SessionEndedHandler callback)
        {
            // Invokes the callback with this session, and does nothing when the callback is null.
            callback?.Invoke(this);
        }
        private string GetMessageName(byte type)
        {
            // User-range types are shown as their number. Other types go to GameNameProvider when
            // one is set, and otherwise are shown as Game_ followed by the number. For example,
            // type 5 outside the user range with no provider gives Game_5.
            if (type >= UserMessageMinId && type <= UserMessageMaxId)
            {
                return type.ToString();
            }
            else if (GameNameProvider != null)
            {
                return GameNameProvider(type);
            }
            return "Game_" + type;
        }

        private sbyte? FindPlayerNumById(NetworkMessages.PlayerId id)
        {
            // An invalid ID returns null at once, without searching.
            if (!id.IsValid(true))
            {
                return null;
            }
            // Returns the index of the first slot whose Id matches. If none matches, the miss is
            // logged and null is returned.
            for (sbyte pn = 0; pn < PlayerCount; pn++)
            {
                if (Players[pn].Id.IsSame(id))
                {
                    return pn;
                }
            }
            Log2.LogStep("Id not found: " + id);
            return null;
        }
    }
}
