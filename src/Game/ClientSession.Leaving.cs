using System;
using App.Widgets;
using Utilities;
using NetworkPacket = Game.NetworkMessages.NetworkPacket;

namespace Game
{
    public partial class ClientSession
    {
        /// <summary>
        /// Reacts to a transport drop of a remote client. Out-of-range numbers and the host number
        /// are rejected. A drop is acted on only once: a player who has already left, or one with a
        /// recent ping already recorded, is only tidied up in the tracker.
        /// </summary>
        private void HandleDisconnect(sbyte pNum, PeerHelper.PeerRef peer) {
            if (pNum < 0 || pNum >= PlayerCount) {
                Log.i($"Bad pNum {pNum}.");
                return;
            }

            if (pNum == this.C()) {
                // We are the server.
                Log.i($"Should not be called for server ({pNum}).");
                return;
            }

            if (Players[pNum].IsDisconnected) {
                // The player has already left.
                if (LogLevel >= 1) {
                    Log.C($"Ignoring disconnect as player {pNum} has left.");
                }

                // Clearing both timestamps stops the tracker from raising this player again.
                DisconnectTracker.ClearPingSent(pNum);
                DisconnectTracker.ClearLastReceived(pNum);
                return;
            }

            // A recent ping shows this drop was already handled, so only the ping marker is
            // cleared.
            if (DisconnectTracker.HasRecentPing(pNum)) {
                // The player has already been disconnected.
                if (LogLevel >= 1) {
                    Log.C($"Player {pNum} has been disconnected already.");
                }

                DisconnectTracker.ClearPingSent(pNum);
                return;
            }

            // The player has just been disconnected.

            if (DisconnectMonitor.BXW) {
                // We have just lost internet access so can't do anything more.
                if (LogLevel >= 1) {
                    Log.C($"Ignoring disconnect of player {pNum} as we have lost internet access.");
                }
                this.A();
                DisconnectTracker.ClearPingSent(pNum);
                DisconnectTracker.ClearReconnectDeadline(pNum);
                this.a();
                return;
            }

            // Without the G(true) check passing, the reconnect deadline is cleared so no reconnect
            // attempt is scheduled.
            if (!G(true)) {
                // We have no internet access so don't even try a reconnect.
                if (LogLevel >= 1) {
                    Log.E($"Ignoring disconnect of player {pNum} as we have no internet access.");
                }
                this.A();
                DisconnectTracker.ClearPingSent(pNum);
                DisconnectTracker.ClearReconnectDeadline(pNum);
                DisconnectMonitor.e();
                this.a();
                return;
            }

            if (LogLevel >= 1) {
                Log.C($"Player {pNum} has been disconnected.");
            }
            this.A();
            DisconnectTracker.HandleDisconnect(pNum);
            // A dropped player no longer counts as suspended, which may clear HasLeftPlayers.
            ClearSuspended(pNum);
            this.a();

            // The status line is only shown when the player's name passes StringUtil.a. Otherwise
            // only a log entry is written.
            if (StringUtil.a(this.a(pNum))) {
                string message = "Trying to connect to " + this.a(pNum) + "...";
                this.A(true, -1, -1, message);
            } else {
                Log.i($"No name for player {pNum}.");
            }
        }

        /// <summary>
        /// A reconnect is acted on only while the tracker still holds a recent ping for the player
        /// and the player has not left. Otherwise it is ignored.
        /// </summary>
        public void HandleReconnect(sbyte pNum) {
            if (!this.b() || pNum < 0 || pNum >= PlayerCount) {
                Log.N();
                return;
            }

            this.A();
            if (!DisconnectTracker.HasRecentPing(pNum)) {
                // The player has not been disconnected so updates aren't paused so ignore the reconnect.
                if (LogLevel >= 1) {
                    Log.C($"Player {pNum} has been reconnected already.");
                }
                this.a();
                return;
            }
            if (HasLeft(pNum)) {
                // The player has left.
                if (LogLevel >= 1) {
                    Log.C($"Player {pNum} has left already.");
                }
                this.a();
                return;
            }
            DisconnectTracker.HandleReconnect(pNum);
            ClearSuspended(pNum);
            // A returning host is also reported to DisconnectMonitor.
            if (pNum == this.C()) {
                DisconnectMonitor.d();
                if (LogLevel >= 1) {
                    Log.C($"Host player {pNum} is connected again.");
                }
            } else {
                if (LogLevel >= 1) {
                    Log.C($"Player {pNum} is connected again.");
                }
            }
            this.a();

            // b() is checked again because state may have changed while the status was being
            // updated.
            if (this.b() && StringUtil.a(this.a(pNum))) {
                string message = "Connected to " + this.a(pNum) + ".";
                this.A(true, -1, -1, message);
            }
        }

        public void OnMessageReceived(sbyte pNum) {
            // We have received a valid message from player pNum.
            if (!this.b() || pNum < 0 || pNum >= PlayerCount) {
                Log.N();
                return;
            }

            if (LogLevel >= 2) {
                Log.C($"Server got a valid message from client {pNum}.");
            }

            // Any valid message from the player counts as a pong for the disconnect tracker.
            DisconnectTracker.MarkPongReceived(pNum);

            // HasLeftPlayers is true while any slot is marked IsReconnecting. A message from a
            // suspended player, or from anyone while we are suspended, lifts that suspension and
            // tells the others (mode 2).
            if (HasLeftPlayers) {
                // We are suspended.
                if (Players[pNum].IsReconnecting) {
                    // It's from a suspended player.
                    // Unsuspend locally and send unsuspend message to all.
                    this.SetPlayerSuspended(pNum, false, 2, false, null);
                }

                if (LocalPlayerNum >= 0 && pNum != LocalPlayerNum) {
                    // It's not from us.
                    PlayerSlot localSlot = this.N();
                    if (localSlot != null && localSlot.IsReconnecting) {
                        // We are suspended.
                        // Unsuspend locally and send unsuspend message to all.
                        this.SetPlayerSuspended(LocalPlayerNum, false, 2, false);
                    }
                }
            }

            // LastPlayerLeftTime is only reset once no leave is pending and 4 seconds of
            // GameClock.Time have passed. Example: a leave at 100.0 is cleared by the first valid
            // message at or after 104.0. Until then, OnPlayerLeaving treats any further leave as
            // recent.
            if (LastPlayerLeftTime > 0 && PendingPlayerNum < 0 && LeftPlayerNum < 0) {
                if (GameClock.Time >= LastPlayerLeftTime + 4.0) {
                    // We have waited long enough to ensure that all players received the player left message.
                    if (LogLevelExtra > 0) {
                        Log.C($"Resetting last player left flag.");
                    }
                    LastPlayerLeftTime = 0;
                }
            }
        }

        /// <summary>
        /// Suspending always goes through. Resuming is only honoured when every other player has
        /// left. Otherwise the local player stays suspended until a message from another player
        /// lifts it in OnMessageReceived.
        /// </summary>
        public void SetLocalSuspended(bool suspended, bool waitForSend, SessionEndedHandler onEnded) {
            if (!X()) {
                return;
            }

            if (!suspended) {
                // Player is resumed.
                short connectedCount = 0;
                for (sbyte player = 0; player < PlayerCount; player++) {
                    if (player != LocalPlayerNum && !HasLeft(player)) {
                        ++connectedCount;
                    }
                }
                if (connectedCount == 0) {
                    // No other players are connected, this player is alone so resume.
                    if (LogLevelExtra > 0) {
                        Log.C("Local player resumed");
                    }
                    this.SetPlayerSuspended(LocalPlayerNum, false, 0, waitForSend, onEnded);
                } else {
                    if (LogLevelExtra > 0) {
                        Log.C("Ignoring local player resumed");
                    }
                }
            } else {
                if (LogLevelExtra > 0) {
                    Log.C($"Local player suspended");
                }
                this.SetPlayerSuspended(LocalPlayerNum, true, 0, waitForSend, onEnded);
            }
        }

        /// <summary>
        /// Mode 1 changes only local state. Any other mode also sends the change: the host sends it
        /// to the player directly, and a client sends it to the server.
        /// </summary>
        private void SetPlayerSuspended(sbyte pNum, bool suspended, sbyte mode, bool waitForSend, SessionEndedHandler onEnded = null) {
            if (!X()) {
                return;
            }

            PlayerSlot slot = this.C(pNum);
            if (slot == null) {
                return;
            }

            // Repeating the current state is a no-op, so no duplicate message is sent.
            if (slot.IsReconnecting != suspended) {
                // It's a change in the player's suspend status.

                if (LogLevelExtra > 0) {
                    Log.C($"Player suspended (p:{pNum}, s:{suspended}, m:{mode}).");
                }
                this.A();
                if (suspended) {
                    // The player is suspended.
                    slot.IsReconnecting = true;
                    // PingDeviation records when the suspension began. ClearSuspended resets it to
                    // 0.
                    slot.PingDeviation = GameClock.Time;
                    HasLeftPlayers = true;
                } else {
                    // The player is unsuspended.
                    ClearSuspended(pNum);
                }
                this.a();

                if (mode != 1) {
                    // Send suspended/unsuspended message.
                    GameSuspendedMessage message = new GameSuspendedMessage() { PlayerIndex = pNum, IsReady = suspended };
                    if (LogLevel > 0) {
                        Log.C($"Sending game was suspended (p:{pNum}, s:{suspended}) message (hosting:{IsServer}).");
                    }
                    if (IsServer) {
                        // We are the game host.
                        SendTypedFlaggedToPlayer(pNum, (MessageType)161, message, false, (NetworkMessages.CompressionMethod)3);
                    } else {
                        if (!this.SendTypedToServer((MessageType)119, message)) {
                            // Client couldn't send message to host.
                            Log.i("Client could not send suspended message to server. Doing suspend locally.");
                            // If the host can't be reached, the suspend message is serialized with
                            // the resend flag and handled locally as though it had arrived. The
                            // method then returns without the send wait.
                            A((PeerHelper.PeerRef)null, false, LocalPlayerNum, 161, SerializeMessage((MessageType)161, message, true));
                            return;
                        }
                    }

                    bool anyConnected = false;
                    for (int player = 0; player < PlayerCount; player++) {
                        if (!Players[player].IsDisconnected) {
                            // This player isn't marked as having left.
                            anyConnected = true;
                        }
                    }
                    // The wait pumps network work every 0.01 s for up to A(2.0) seconds. It stops
                    // early, without logging, once NetClient is null or its B() turns false. It is
                    // skipped when every player has left.
                    if (waitForSend && anyConnected) {
                        double waitSeconds = A(2.0);
                        if (LogLevel > 0) {
                            Log.C("Waiting 2 seconds to ensure messages sent.");
                        }
                        DateTime waitUntil = DateTime.Now.AddSeconds(waitSeconds);
                        while (DateTime.Now < waitUntil && (NetClient?.B() ?? false)) {
                            p();
                            if (NetClient?.B() == false) {
                                return;
                            }
                            ah();
                            if (NetClient?.B() == false) {
                                return;
                            }
                            this.NotifyStateCallback(onEnded);
                            TimeUtil.A(0.01);
                        }
                        if (LogLevel > 0) {
                            Log.C("Wait over.");
                        }
                    }
                }
            } else {
                if (LogLevelExtra > 0) {
                    Log.C($"Ignoring game suspended (p:{pNum}, s:{suspended}, im:{mode}) as have already.");
                }
            }
        }

        /// <summary>
        /// Builds a packet with compression method 3 and returns its bytes, or null if building
        /// fails. The packet's Ticks field carries the resend or plain flag rather than a time.
        /// </summary>
        private static byte[] SerializeMessage<T>(MessageType type, T message, bool resend) where T : class, new() {
            NetworkPacket packet = NetworkMessages.BuildPacket<T>((NetworkMessages.MessageId)120, message, (NetworkMessages.CompressionMethod)3, (byte)type);
            if (packet == null) {
                return null;
            }
            SetMessageType(packet, resend ? (byte)ResendFlag : (byte)PlainFlag);
            return NetworkMessages.ToBytes(packet);
        }

        private static void SetMessageType(NetworkPacket packet, byte type) {
            if (packet == null) {
                Log2.LogNoteD(null);
                return;
            }
            packet.Ticks = type;
        }

        private static byte GetMessageType(NetworkPacket packet) {
            if (packet == null) {
                Log2.LogNoteD(null);
                return 0;
            }
            return packet.Ticks;
        }

        public void ClearSuspended(sbyte pNum) {
            PlayerSlot slot = this.C(pNum);
            if (slot == null) {
                return;
            }

            if (!slot.IsReconnecting) {
                // Already not suspended.
                return;
            }

            slot.IsReconnecting = false;
            slot.PingDeviation = 0;

            // Recalc global suspend option.
            HasLeftPlayers = false;
            // HasLeftPlayers is recomputed over all slots, so it stays true while any other player
            // is still suspended.
            for (sbyte player = 0; player < PlayerCount; player++) {
                if (Players[player].IsReconnecting) {
                    HasLeftPlayers = true;
                }
            }
        }

        /// <summary>
        /// The game is ended once; later calls only log. isMessage true means the end came from the
        /// network, so it is not sent back to the server.
        /// </summary>
        public void EndGame(sbyte pNum, bool isMessage) {
            if (!X()) {
                return;
            }

            // The game's quit handling runs before gameEndedState is set.
            if (gameEndedState == 0) {
                // Game hasn't ended yet.
                if (LogLevelExtra > 0) {
                    Log.C($"Game ended (p:{pNum}, im:{isMessage}).");
                }
                if (this.G() && game != null) {
                    game.HandlePlayerQuit(false, false, false, null, null);
                }
                this.A();
                gameEndedState = 1;
                this.a();

                if (!isMessage) {
                    // Send game ended message.
                    AckMessage message = new AckMessage() { AckedIndex = pNum };
                    if (LogLevel > 0) {
                        Log.C($"Sending game ended (p:{pNum}) message.");
                    }
                    this.SendTypedToServer((MessageType)121, message);
                }
            } else {
                if (LogLevelExtra > 0) {
                    Log.C($"Ignoring game ended (p:{pNum}, im:{isMessage}) as have already (p:{pNum}).");
                }
            }
        }

        /// <summary>
        /// The local leave is processed once per session; later calls only log. It ends by calling
        /// PlayerLeft as a non-message, which sends the leave out.
        /// </summary>
        public void LeaveLocal(DisconnectReason reason, bool waitForSend = false, SessionEndedHandler onEnded = null) {
            if (!X()) {
                return;
            }

            if (localLeftState == 0) {
                if (LogLevelExtra > 0) {
                    Log.C($"Local player left [msgs - reason:{reason}].");
                }

                if (this.G()) {
                    // The game's quit handling runs only when someone has already left or the
                    // reason does not count as a playable leave.
                    if (AnyPlayerLeft() || !IsLeaveReasonPlayable(reason)) {
                        if (LogLevelExtra > 0) {
                            Log.C("Local player gone (g).");
                        }
                        if (game != null) {
                            game.HandlePlayerQuit(false, false, false, null, null);
                        }
                    } else {
                        if (LogLevelExtra > 0) {
                            Log.C("Local player gone (b).");
                        }
                    }
                }

                this.A();
                localLeftState = 1;
                localLeaveReason = reason;
                localLeaveTime = 0;
                this.a();
                this.PlayerLeft(LocalPlayerNum, reason, false, waitForSend, onEnded);

            } else {
                if (LogLevelExtra > 0) {
                    Log.C($"Ignoring local player left (reason:{reason}) as have already (reason:{localLeaveReason}).");
                }
            }
        }

        private void PlayerLeft(sbyte pNum, DisconnectReason reason, bool isMessage, bool waitForSend, SessionEndedHandler onEnded = null) {
            if (!X()) {
                return;
            }

            if (pNum < 0 || pNum >= PlayerCount) {
                Log.i($"Bad player {pNum} ({PlayerCount}).");
                return;
            }

            // waitFactor scales a 2-second wait. The host broadcasting its own leave overrides it
            // to 2, which passes A(4.0). A client sending its own leave through the server
            // overrides it to 1, which passes A(2.0). In every other case it keeps the value
            // derived from waitForSend.
            sbyte waitFactor = BoolFormatter.A(waitForSend);

            // Return-to-screens runs before the already-left check, so it fires on every local,
            // non-message call, including repeats.
            if (pNum == LocalPlayerNum && !isMessage) {
                // It's our player.
                if (LogLevelExtra > 0) {
                    Log.C($"Player left is local (r:{reason}, im:{isMessage}) so returning to screens.");
                }
                if (onReturnToScreens != null) {
                    onReturnToScreens(this);
                } else {
                    Log.i("No return to screen cb setup.");
                }
            }

            // A player who has already left is never processed twice, whether the call comes from
            // a message or locally.
            if (Players[pNum].IsDisconnected) {
                // Already left.
                if (LogLevelExtra > 0) {
                    Log.C($"Ignoring player {pNum} left (r:{reason}, im:{isMessage}) as have already (r:{Players[pNum].DisconnectReason}).");
                }
                return;
            }
            if (LogLevelExtra > 0) {
                Log.C($"Player {pNum} left (r:{reason}, im:{isMessage}).");
            }

            // Leave state is only stored when the leave arrives as a message. Local calls just
            // send it and wait.
            if (isMessage) {
                // It's a message.

                this.A();
                Players[pNum].IsDisconnected = true;
                Players[pNum].DisconnectReason = reason;
                RecordLeave(pNum, reason);
                ClearSuspended(pNum);
                this.d(false);
                this.a();

                // A Kicked reason for the local player is treated as a leave by agreement, so no
                // takeover or end handling follows.
                if (pNum == LocalPlayerNum && reason == DisconnectReason.Kicked) {
                    if (LogLevelExtra > 0) {
                        Log.C($"Local player has left [r:{reason}].");
                    }
                    // We are leaving normally.
                    return;
                }

                // If the local player was inactive within the limit when another player leaves,
                // the local player quits instead of continuing.
                if (pNum != LocalPlayerNum && DisconnectMonitor.BXX > 0) {
                    if (GameClock.Time < DisconnectMonitor.BXX + A(InactivityLimitSeconds)) {
                        if (LogLevelExtra > 0) {
                            Log.C("Local player inactive recently so making local quit.");
                        }
                        LeaveLocal(DisconnectReason.Quit, waitForSend, onEnded);
                        return;
                    }
                }
                OnPlayerLeaving(pNum, reason);
            } else {
                PlayerListMessage message = new PlayerListMessage() { RoomId = pNum, Reason = reason };
                // There are three routes. The host sending its own leave broadcasts it to every
                // client. A leaving host seen from a session that is not b() is fed straight into
                // the local handler. Any other player's leave goes to the server, and if that send
                // fails it is handled locally as a resend.
                if (this.b() && pNum == this.C()) {
                    if (LogLevel > 0) {
                        Log.C($"Sending player (host) left message to all clients (p:{pNum}, r:{reason}).");
                    }
                    if (pNum != LocalPlayerNum) {
                        Log.i($"pn {pNum} != lpn {LocalPlayerNum}");
                    }
                    this.SendTypedMessage((MessageType)166, message, true, (NetworkMessages.CompressionMethod)3);
                    waitFactor = 2;
                } else if (pNum == this.C()) {
                    if (LogLevel > 0) {
                        Log.C($"Sending player (host) left message to ourself (p:{pNum}, r:{reason}).");
                    }
                    A((PeerHelper.PeerRef)null, false, LocalPlayerNum, 166, SerializeMessage((MessageType)166, message, true));
                } else {
                    if (LogLevel > 0) {
                        Log.C($"Sending player (not host) left message to ourself (p:{pNum}, r:{reason}).");
                    }
                    if (!this.SendTypedToServer((MessageType)123, message)) {
                        Log.i("Client could not send player left message to server. Processing it locally.");
                        A((PeerHelper.PeerRef)null, false, LocalPlayerNum, 166, SerializeMessage((MessageType)166, message, true));
                    }
                    if (pNum == LocalPlayerNum) {
                        waitFactor = 1;
                    }
                }

                bool anyConnected = false;
                for (int player = 0; player < PlayerCount; player++) {
                    if (!Players[player].IsDisconnected) {
                        // This player isn't marked as having left.
                        anyConnected = true;
                    }
                }
                if (waitFactor != 0 && anyConnected) {
                    double waitSeconds = A(2.0 * waitFactor);
                    if (LogLevel > 0) {
                        Log.C($"Waiting {waitSeconds} seconds to ensure messages sent.");
                    }
                    DateTime waitUntil = DateTime.Now.AddSeconds(waitSeconds);
                    while (DateTime.Now < waitUntil && (NetClient?.B() ?? false)) {
                        p();
                        if (NetClient?.B() == false) {
                            return;
                        }
                        ah();
                        if (NetClient?.B() == false) {
                            return;
                        }
                        this.NotifyStateCallback(onEnded);
                        TimeUtil.A(0.01);
                    }
                    if (LogLevel > 0) {
                        Log.C("Wait over.");
                    }
                }
            }
        }

        /// <summary>
        /// Only the server relays leaves. Out-of-range player numbers are dropped before anything
        /// is sent.
        /// </summary>
        private void SendPlayerLeft(PlayerListMessage msg) {
            if (!b()) {
                Log.N();
                return;
            }

            if (msg.RoomId < 0 || msg.RoomId >= PlayerCount) {
                Log.i($"Bad pNum {msg.RoomId}.");
                return;
            }

            if (LogLevel > 0) {
                Log.C($"Server> Sending player left message [p:{msg.RoomId}, r:{msg.Reason}] to all players...");
            }
            this.a();
            this.SendTypedMessage((MessageType)166, msg, false, (NetworkMessages.CompressionMethod)3);
            this.A();
        }

        public bool AnyPlayerLeft() {
            // Return true if at least one player has a PlayerLeftReason set.
            for (int player = 0; player < PlayerCount; player++) {
                if (Players[player].IsDisconnected) {
                    return true;
                }
            }
            return false;
        }

        public bool MultiplePlayersLeft() {
            // Return true if more than one player has a PlayerLeftReason set.
            int leftCount = 0;
            for (int player = 0; player < PlayerCount; player++) {
                if (Players[player].IsDisconnected) {
                    ++leftCount;
                }
            }
            return leftCount > 1;
        }

        public bool HasLeft(sbyte pNum) {
            // Return whether player has left.
            if (pNum < 0 || pNum >= PlayerCount) {
                Log.i($"Bad pNum {pNum} ({PlayerCount})");
                return false;
            }
            return Players[pNum].IsDisconnected;
        }

        /// <summary>
        /// Returns true when the local player is marked disconnected or has started leaving
        /// locally. It returns false for an unset or out-of-range local number.
        /// </summary>
        public bool HasLocalPlayerLeft(bool warn = true) {
            // Return whether local player has left.
            if (LocalPlayerNum < 0) {
                if (warn) {
                    Log.S();
                }
                return false;
            }
            if (LocalPlayerNum >= PlayerCount) {
                Log.N();
                return false;
            }
            if (Players[LocalPlayerNum].IsDisconnected) {
                return true;
            }
            if (localLeftState > 0) {
                return true;
            }
            return false;
        }

        public bool HasLeftByAgreement(sbyte pNum) {
            // Return whether player has left due to agreement.
            if (pNum < 0 || pNum >= PlayerCount) {
                Log.i($"Bad pNum {pNum} ({PlayerCount})");
                return false;
            }
            if (!HasLeft(pNum)) {
                Log.i($"Player {pNum} has not left.");
                return false;
            }
            // Kicked is the reason used for a leave by agreement. ChangeLeftReasonToAgreement
            // writes the same value.
            if (Players[pNum].DisconnectReason == DisconnectReason.Kicked) {
                return true;
            }
            return false;
        }

        public DisconnectReason GetLeftReason(sbyte pNum) {
            // Return the PlayerLeftReason of the player that left.
            if (pNum < 0 || pNum >= PlayerCount) {
                Log.i($"Bad pNum {pNum} ({PlayerCount})");
                return DisconnectReason.None;
            }
            if (!HasLeft(pNum)) {
                Log.i($"Player {pNum} has not left.");
                return DisconnectReason.None;
            }
            return Players[pNum].DisconnectReason;
        }

        /// <summary>
        /// This succeeds only for a player who has already left, and it overwrites whatever reason
        /// was stored.
        /// </summary>
        public bool ChangeLeftReasonToAgreement(sbyte pNum) {
            // Change the reason the player left to an agreement.
            if (pNum < 0 || pNum >= PlayerCount) {
                Log.i($"Bad pNum {pNum} ({PlayerCount})");
                return false;
            }
            if (!HasLeft(pNum)) {
                Log.i($"Player {pNum} has not left.");
                return false;
            }

            if (LogLevelExtra > 0) {
                Log.C(string.Format("Changing player left reason to agreement (was {0}) for player {1}.", Players[pNum].DisconnectReason, pNum));
            }
            Players[pNum].DisconnectReason = DisconnectReason.Kicked;
            return true;
        }

        public bool OnPlayerLeaving(sbyte pNum, DisconnectReason reason) {
            // Handle a player leaving the game.

            if (pNum < 0 || pNum >= PlayerCount) {
                Log.i($"Bad pNum {pNum} ({PlayerCount})");
                return false;
            }

            // If a different player left less than A(30.0) seconds ago, no recovery is attempted
            // and the local player is taken out of the game instead. The same player leaving twice
            // (pNum == aaE) does not trigger this.
            if (LastPlayerLeftTime > 0) {
                // Another player left very recently.
                if (GameClock.Time < LastPlayerLeftTime + A(30.0) && pNum != aaE) {
                    if (LogLevelExtra > 0) {
                        Log.C(string.Format("Another player left recently - not recovering ({0}, {1}).", pNum, aaE));
                    }
                    // The two checks are made one after the other, so the return-to-screens
                    // callback runs before the local leave.
                    if (N()?.IsVerified != true) {
                        onReturnToScreens?.Invoke(this);
                    }
                    if (N()?.IsVerified != true) {
                        this.LeaveLocal(DisconnectReason.ReconnectFailed, false);
                    } else {
                        if (LogLevelExtra > 0) {
                            Log.C("Not doing a local disconnect as in menus.");
                        }
                        DisconnectMonitor.E();
                    }
                    return false;
                }
            }

            // Without a takeover callback, any leave ends the game. onGameEnding is preferred,
            // with return-to-screens as the fallback.
            if (onTakeOver == null) {
                if (LogLevelExtra > 0) {
                    Log.C($"Not taking over players => ending game [P{pNum} left with reason {reason}].");
                }
                if (onGameEnding != null) {
                    onGameEnding(this, pNum, reason);
                } else {
                    if (onReturnToScreens != null) {
                        onReturnToScreens(this);
                    } else {
                        Log.i("Callbacks are not setup.");
                    }
                }
                if (onMessages != null) {
                    Log.i("Messages cb still setup.");
                }
                return true;
            }

            // When the departing player is the current host and this session is not b(), hosting
            // passes to the first later index whose player has not left. For example, if host 1
            // leaves while player 2 has already left, player 3 takes over. When no later player
            // remains, the method returns false and no leave message is shown.
            if (!b() &&
                this.C() == pNum) {
                // The server has left - find a new server to take over.
                sbyte nextServer = (sbyte)(this.C() + 1);
                while (nextServer < PlayerCount && ArrayUtil.a(Players, nextServer).IsDisconnected) {
                    if (LogLevelExtra > 0) {
                        Log.C($"Player [{nextServer}] already left. Next server: {nextServer + 1}.");
                    }
                    ++nextServer;
                }
                if (nextServer < PlayerCount) {
                    if (LogLevelExtra > 0) {
                        Log.C($"Server left. Moving to next server {nextServer}.");
                    }
                    if (nextServer != LocalPlayerNum) {
                        f(false);
                    }
                    this.D(nextServer);
                } else {
                    Log.i("No more players left to be server");
                    return false;
                }
            }

            // The status is 1 when the local player left and 2 for anyone else.
            if (this.a(pNum, true) != null) {
                this.A(this.a(pNum) + " has left.", null, (RoomStatus)(pNum == LocalPlayerNum ? 1 : 2));
            }

            // Only remote leaves become pending. aaE and the time are recorded for every leave and
            // feed the recent-leave check above.
            if (pNum != LocalPlayerNum) {
                PendingPlayerNum = pNum;
                aad = reason;
            }
            aaE = pNum;
            LastPlayerLeftTime = GameClock.Time;

            return true;
        }

        /// <summary>
        /// True means the reason should be reported as a quit so any quitting penalty applies.
        /// Unknown values log and return false.
        /// </summary>
        public bool IsLeaveReasonPlayable(DisconnectReason reason) {
            // Return whether the player should declare that they have left the game
            // so as to capture the quitting punishment.
            switch (reason) {
            case DisconnectReason.None:
                return false;
            case DisconnectReason.Timeout:
                return true;
            case DisconnectReason.Kicked:
                return false;
            case DisconnectReason.Quit:
                // Local quit forced because of inactivity over several turns.
                return true;
            case DisconnectReason.Error:
                return true;
            case DisconnectReason.Banned:
                return false;
            case DisconnectReason.ReconnectFailed:
                return false;
            // A LocalQuit counts as a quit only when G(true) fails.
            case DisconnectReason.LocalQuit:
                // Local quit forced because of a 30s timeout.
                if (!G(true)) {
                    // Normal quit
                    return true;
                } else {
                    // It's suspicious.
                    return false;
                }
            case DisconnectReason.ServerClosed:
                return false;
            default:
                Log.i($"Unknown reason {reason}.");
                return false;
            }
        }

        /// <summary>
        /// PlayerRole.Host stands for "no dialog shown". an() is called only when a dialog state
        /// was recorded. Per-player responses (ViewIndex, SlotIndex) are reset to 0.
        /// </summary>
        private void ResetRequests() {
            leaveDialog = null;
            onLeaveConfirmed = null;

            endGameRequested = false;
            endGameRequester = -1;
            for (sbyte player = 0; player < PlayerCount; player++) {
                Players[player].ViewIndex = 0;
            }
            endGameRequestTime = 0;
            if (endGameDialogState != PlayerRole.Host) {
                an();
            }
            endGameDialogState = PlayerRole.Host;

            leaveRequested = false;
            leaveRequester = -1;
            for (sbyte player = 0; player < PlayerCount; player++) {
                Players[player].SlotIndex = 0;
            }
            if (leaveDialogState != PlayerRole.Host) {
                an();
            }
            leaveDialogState = PlayerRole.Host;
            leaveRequestTime = 0;
        }

        /// <summary>
        /// onLeaveConfirmed is cleared first so no early return leaves an old callback behind.
        /// </summary>
        public void RequestEndGame(WindowManager window, SessionDisposedHandler onLeave) {

            onLeaveConfirmed = null;

            if (!X()) {
                Log.S();
                return;
            }

            if (window == null) {
                Log.L();
                return;
            }

            if (aO()) {
                Log.i("An end game request is already on.");
                return;
            }

            if (ao()) {
                Log.i("An player leave request is already on.");
                return;
            }

            // When t() fails, a(false, false) is called instead of showing the dialog, and the
            // request cooldown is cleared.
            if (!t()) {
                a(false, false);
                this.lastRequestTime = null;

                return;
            }

            // A request is refused until lastRequestTime has passed.
            if (this.lastRequestTime != null && DateTime.Now < this.lastRequestTime) {
                window.A("Please wait a while before requesting again.", 2.0, false);
                return;
            }
            this.lastRequestTime = null;

            onLeaveConfirmed = onLeave;

            leaveDialog = window;

            window.a("End", "Leave", "Cancel");
            window.C("End or Leave Game?", "End: Request to end the current game.\n(some others and the game leader must agree)\n\nLeave: Request to leave, or quit.", OnEndGameChoice);
        }

        private void OnEndGameChoice(WindowManager.DialogResult result) {
            // Result 0 means the dialog was dismissed without a choice, so the pending callback
            // and window are dropped.
            if (result == 0) {
                onLeaveConfirmed = null;
                leaveDialog = null;
                return;
            }
            if (result == WindowManager.DialogResult.BSO) {
                this.a(false, false);
                return;
            }

            if (!X()) {
                Log.S();
                return;
            }

            if (onLeaveConfirmed == null || leaveDialog == null) {
                Log.N();
                return;
            }

            leaveDialog.a("Leave", "Quit", "Cancel");
            // The quit text mentions punishments only when nobody has left, G() passes and
            // quitting is allowed.
            if (!AnyPlayerLeft() && G() && quitAllowed) {
                // There are no other players not connected so can't vote - can quit.
                leaveDialog.C("Leave or Quit Game?", "Leave: Get the other players to agree to your leaving the game.\n(some others must agree)\n\nQuit: Quit the game\n(quitting punishments may be applied)", OnLeaveChoice);
            } else {
                leaveDialog.C("Leave or Quit Game?", "Leave: Get the other players to agree to your leaving the game.\n(some others must agree)\n\nQuit: Quit the game.", OnLeaveChoice);
            }
        }

        private void OnLeaveChoice(WindowManager.DialogResult result) {
            // Called when the user presses the Leave, Quit or Cancel button on the confirm leave dialog.

            // This is the callback for when the user chooses Leave, Quit or Cancel.
            // It's called even if the user say the dialog without making a choice.

            if (result == 0) {
                // User didn't make a choice.
                onLeaveConfirmed = null;
                leaveDialog = null;
                return;
            }
            if (result == WindowManager.DialogResult.BSO) {
                this.B(false, false);
            } else {
                aP();
            }
            // Prevents future taps calling this callback if there were multiple overlapping taps.

            if (onLeaveConfirmed != null) {
                // The callback only runs when Y() passes. It has already been cleared either way.
                SessionDisposedHandler callback = onLeaveConfirmed;
                onLeaveConfirmed = null;
                if (Y()) {
                    callback(this);
                }
            }
        }

        /// <summary>
        /// Role mapping for each request: Host means no dialog, Guest means the request is ours,
        /// Spectator means we have answered, and Observer means we still have to answer and are
        /// shown Accept/Reject.
        /// </summary>
        private void UpdateRequestDialogs() {
            if (endGameRequested) {
                // Someone (maybe us) has requested that the game end.
                PlayerRole endGameState = PlayerRole.Host;

                if (endGameRequester == LocalPlayerNum) {
                    // This is our request to end the game.
                    endGameState = PlayerRole.Guest;
                } else if (LocalPlayerNum >= 0 && Players[LocalPlayerNum].ViewIndex > 0) {
                    // We have responded to the request to end the game.
                    endGameState = PlayerRole.Spectator;
                } else {
                    // The other player has responded but we haven't.
                    endGameState = PlayerRole.Observer;
                }

                // Ask for a dialog and wait for a response.
                if (menuWindow?.p() != true) {
                    Log.i("MWin is needed.");
                }
                // A dialog made for an earlier role is removed so the next step can show the one
                // for the current role.
                if (menuWindow?.p() == true && menuWindow.aN() && endGameDialogState != PlayerRole.Host && endGameState != endGameDialogState) {
                    // The status has changed since we asked for a dialog so remove it.
                    menuWindow.aS();
                    endGameDialogState = PlayerRole.Host;
                }
                // The state is recorded only when a menu window is present and has no dialog, so a
                // missing window leaves the state unchanged and a later call can try again.
                if (menuWindow?.p() == true && !menuWindow.aN()) {
                    // We don't have a dialog so request one.
                    if (endGameState == PlayerRole.Guest) {
                        menuWindow.C(null, "Waiting for response to your End Game request...");
                    } else if (endGameState == PlayerRole.Spectator) {
                        menuWindow.C(null, "Waiting for others to respond to the End Game request...");
                    } else if (endGameState == PlayerRole.Observer) {
                        string requesterName = this.a(endGameRequester);
                        menuWindow.a("Accept", "Reject");
                        menuWindow.b("END GAME REQUEST FROM " + requesterName.ToUpper(),
                                   requesterName + " wants to end the current game.\n\nIf most players and the leader agree the current game will be ended.",
                                   C);
                    }
                    endGameDialogState = endGameState;
                }
            } else {
                // Once the request has ended, any dialog that was shown for it is removed.
                if (endGameDialogState != PlayerRole.Host) {
                    // We can remove the dialog.
                    an();
                    endGameDialogState = PlayerRole.Host;
                }
            }

            if (leaveRequested) {
                PlayerRole leaveState = PlayerRole.Host;
                if (leaveRequester == LocalPlayerNum) {
                    leaveState = PlayerRole.Guest;
                } else if (LocalPlayerNum >= 0 && Players[LocalPlayerNum].SlotIndex > 0) {
                    leaveState = PlayerRole.Spectator;
                } else {
                    leaveState = PlayerRole.Observer;
                }

                // Ask for a dialog and wait for a response.
                if (menuWindow?.p() != true) {
                    Log.i("MWin is needed.");
                }
                // Same role-change handling as the end-game dialog, using each player's SlotIndex
                // as their response.
                if (menuWindow?.p() == true && menuWindow.aN() && leaveDialogState != PlayerRole.Host && leaveState != leaveDialogState) {
                    // The status has changed since we asked for a dialog so remove it.
                    menuWindow.aS();
                    leaveDialogState = PlayerRole.Host;
                }
                if (menuWindow?.p() == true && !menuWindow.aN()) {
                    // We don't have a dialog so request one.
                    if (leaveState == PlayerRole.Guest) {
                        menuWindow.C(null, "Waiting for response to your Leave Game request...");
                    } else if (leaveState == PlayerRole.Spectator) {
                        menuWindow.C(null, "Waiting for others to respond to the Leave Game request...");
                    } else if (leaveState == PlayerRole.Observer) {
                        string requesterName = this.a(leaveRequester);
                        menuWindow.a("Accept", "Reject");
                        menuWindow.b("LEAVE REQUEST FROM " + requesterName.ToUpper(),
                                   requesterName + " wants to leave the game.\n\nIf most players agree, " + requesterName + " will be able to leave the current game without being penalised for quitting.\n\nIt is recommended to accept this unless you suspect the player of being a quitter.",
                                   c);
                    }
                    leaveDialogState = leaveState;
                }
            } else {
                if (leaveDialogState != PlayerRole.Host) {
                    // We can remove the dialog.
                    an();
                    leaveDialogState = PlayerRole.Host;
                }
            }
        }
    }
}
