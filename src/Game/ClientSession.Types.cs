/*
 * Declares the nested types of ClientSession: protobuf message contracts, a per-player slot, a
 * ping and reconnect tracker, a bridge that routes transport events, and the enums and delegates
 * the session uses. DisconnectTracker2 keeps parallel per-player arrays that stay null until
 * ResetState runs; CheckPings and UpdateReconnects then read and write them on each call, and
 * HandleDisconnect, HandleReconnect and MarkPongReceived update them as connection events arrive.
 * ConnectionBridge binds its base client's events to private methods once, and each method
 * forwards either to delegates installed by SetHandlers or, by default, to the owning session.
 * PlayerSlot's copy constructors build new Peer, Endpoint, Statistics, Transport and Diagnostics
 * objects rather than sharing the source's.
 */
using System;
using System.Collections.Generic;
using App.Cameras;
using App.Core;
using App.Menus;
using ProtoBuf;
using Utilities;

namespace Game
{
    public partial class ClientSession
    {
        /// <summary>
        /// The ProtoMember numbers are the protobuf field tags, so renumbering or reusing a tag in
        /// any of these contracts breaks decoding of data encoded with the current tags. Every
        /// sbyte field holds only -128 to 127.
        /// </summary>
        [ProtoContract]
        public class StartButtonMessage
        {
            [ProtoMember(1)]
            public sbyte ChannelIndex;

            [ProtoMember(2)]
            public bool IsActive;

            [ProtoMember(3)]
            public sbyte Priority;
        }

        [ProtoContract]
        public class PingMessage
        {
            [ProtoMember(1)]
            public sbyte TargetPlayer;
        }

        /// <summary>
        /// Pairs a slot with two optional MatchInfo channels; both methods below skip a null
        /// channel rather than failing.
        /// </summary>
        [ProtoContract]
        public class ChannelPair
        {
            [ProtoMember(1)]
            public sbyte Slot;

            [ProtoMember(2)]
            public NetworkMessages.MatchInfo PrimaryChannel;

            [ProtoMember(3)]
            public NetworkMessages.MatchInfo SecondaryChannel;

            public void ResetChannels()
            {
                PrimaryChannel?.ToNetworkOrder();
                SecondaryChannel?.ToNetworkOrder();
            }

            /// <summary>
            /// DeserializeChannelPair calls this on every non-null pair it decodes, before handing
            /// the pair out.
            /// </summary>
            public void FlushChannels()
            {
                PrimaryChannel?.ToHostOrder();
                SecondaryChannel?.ToHostOrder();
            }
        }

        [ProtoContract]
        public class ConfigMessage
        {
            [ProtoMember(1)]
            public sbyte MaxPlayers;

            [ProtoMember(2)]
            public sbyte TickRate;

            [ProtoMember(3)]
            public bool AllowSpectators;
        }

        [ProtoContract]
        public class AckMessage
        {
            [ProtoMember(1)]
            public sbyte AckedIndex;
        }

        [ProtoContract]
        public class PlayerLeftMessage
        {
            [ProtoMember(1)]
            public sbyte TurnIndex;

            [ProtoMember(2)]
            public sbyte NextPlayer;

            [ProtoMember(3)]
            public bool IsFinal;
        }

        [ProtoContract]
        public class PlayerListMessage
        {
            [ProtoMember(1)]
            public sbyte RoomId;

            [ProtoMember(2)]
            public DisconnectReason Reason;
        }

        [ProtoContract]
        public class GameSuspendedMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerIndex;

            [ProtoMember(2)]
            public bool IsReady;
        }

        [ProtoContract]
        public class HeartbeatMessage
        {
            [ProtoMember(1)]
            public sbyte Sequence;
        }

        [ProtoContract]
        public class CancelMessage
        {
            [ProtoMember(1)]
            public sbyte CancelCode;
        }

        /// <summary>
        /// Plain mutable per-player record. CheckPings skips a slot with IsDisconnected set, and
        /// UpdateReconnects stops retrying it.
        /// </summary>
        public class PlayerSlot
        {
            public NetworkMessages.PlayerId Id;

            public PeerHelper.PeerRef Peer;

            public PeerHelper.PeerAddress Endpoint;

            public PlayerRankingEntry Statistics;

            public PlayerSettingsData Transport;

            public PlayerPreferences Diagnostics;

            public bool IsDisconnected;

            public DisconnectReason DisconnectReason;

            public SpeechBubble Connection;

            internal bool IsVerified;

            /// <summary>
            /// Stamped with DateTime.UtcNow by SetFrozen when freezing; unfreezing leaves the last
            /// stamp in place.
            /// </summary>
            internal DateTime LastSeenUtc;

            internal double RoundTripTime;

            internal bool IsReconnecting;

            internal double PingDeviation;

            internal sbyte SlotIndex;

            internal sbyte ViewIndex;

            internal List<int> PendingFrames;

            private bool isFrozen;

            /// <summary>
            /// Only Statistics is pre-created; Peer, Endpoint, Transport and Diagnostics start
            /// null, which HasTimingData and HasDiagnostics report as false.
            /// </summary>
            public PlayerSlot()
            {
                Statistics = new PlayerRankingEntry();
            }

            public PlayerSlot(PlayerSlot other)
            {
                // A null source leaves every field at its default, including a null Statistics,
                // unlike the parameterless constructor; ValidateStatistics creates one later if
                // needed.
                if (other == null)
                {
                    Log2.LogNoteD(null);
                    return;
                }

                // The lines after CopyMembers overwrite Peer, Endpoint, Statistics, Transport,
                // Diagnostics and PendingFrames, so those six end up as built here whatever
                // CopyMembers set.
                DataHelpers.CopyMembers<PlayerSlot>(this, other);
                // Peer is rebuilt only when the source holds a peer object and Endpoint only when
                // IsValid(null) passes; otherwise each becomes null even if the source had a
                // value.
                Peer = (other.Peer?.HasPeerObject() ?? false) ? new PeerHelper.PeerRef(other.Peer, true) : null;
                Endpoint = (other.Endpoint?.IsValid(null) ?? false) ? new PeerHelper.PeerAddress(other.Endpoint, true) : null;
                Statistics = other.Statistics != null ? new PlayerRankingEntry(other.Statistics) : null;
                Transport = other.Transport != null ? new PlayerSettingsData(other.Transport) : null;
                Diagnostics = other.Diagnostics != null ? new PlayerPreferences(other.Diagnostics) : null;
                PendingFrames = ListHelper.CloneList<int>(other.PendingFrames, false);
            }

            /// <summary>
            /// entry is read without a null check, so it must not be null. Transport and
            /// Diagnostics stay null here.
            /// </summary>
            public PlayerSlot(MultiplayerSession2.GamePlayerEntry entry)
            {
                Id = entry.playerId;
                Peer = (entry.playerRules?.HasPeerObject() ?? false) ? new PeerHelper.PeerRef(entry.playerRules, true) : null;
                Endpoint = (entry.statsA?.IsValid(null) ?? false) ? new PeerHelper.PeerAddress(entry.statsA, true) : null;
                // BZB and BZb each get their own MatchInfo built from entry.playerRecord, so they
                // are two distinct instances. BZA follows the same validity rule as Endpoint.
                Statistics = new PlayerRankingEntry
                {
                    ByY = entry.playerName,
                    Byy = entry.avatarText,
                    ByZ = entry.countryCode,
                    BZc = entry.avatarTextV2,
                    Byz = entry.playerInfo,
                    BZA = (entry.statsB?.IsValid(null) ?? false) ? new PeerHelper.PeerAddress(entry.statsB, true) : null,
                    BZa = entry.slotIndex,
                    BZB = new NetworkMessages.MatchInfo(entry.playerRecord),
                    BZb = new NetworkMessages.MatchInfo(entry.playerRecord)
                };
            }

            /// <summary>
            /// An invalid Id returns false before Statistics is touched; otherwise a missing
            /// Statistics is logged and replaced before Statistics.A() decides the result.
            /// </summary>
            public bool ValidateStatistics()
            {
                if (!Id.IsValid(false))
                {
                    return false;
                }

                if (Statistics == null)
                {
                    Log2.LogNoteH(null);
                    Statistics = new PlayerRankingEntry();
                }

                return Statistics.A();
            }

            public bool HasTimingData()
            {
                // True only when Transport exists, its BZJ is true and its BZj is non-null; a null
                // Transport yields false.
                if (Transport?.BZJ ?? false)
                {
                    return Transport?.BZj != null;
                }

                return false;
            }

            public bool HasDiagnostics()
            {
                return Diagnostics?.BZs ?? false;
            }

            /// <summary>
            /// With no argument this freezes the slot.
            /// </summary>
            public void SetFrozen(bool value = true)
            {
                isFrozen = value;
                if (isFrozen)
                {
                    LastSeenUtc = DateTime.UtcNow;
                }
            }

            public bool IsFrozen()
            {
                return isFrozen;
            }
        }

        /// <summary>
        /// Tracks per-player ping and reconnect timing. A lastReceivedTimes entry above zero means
        /// that player is flagged as dropped; zero means not tracked. All times are read from
        /// transport.Time.
        /// </summary>
        private class DisconnectTracker2
        {
            private readonly DisplayProfile transport;

            private readonly ClientSession session;

            private readonly Logger2 log;

            /// <summary>
            /// Tracker-wide flag: HandleDisconnect sets it, while HandleReconnect and
            /// UpdateReconnects recompute it from the players still flagged and not disconnected.
            /// UpdateReconnects does nothing while it is false.
            /// </summary>
            private bool disconnectionDetected;

            /// <summary>
            /// HandleDisconnect writes an entry only when it is zero, so it keeps the time of the
            /// first detected drop; UpdateReconnects measures its give-up limit from that time.
            /// </summary>
            private double[] lastReceivedTimes;

            /// <summary>
            /// Time after which UpdateReconnects requests the next NAT introduction for that
            /// player. HandleDisconnect arms it only when it is zero.
            /// </summary>
            private double[] reconnectDeadlines;

            /// <summary>
            /// Time the player reconnected. While it is above zero, UpdateReconnects neither
            /// retries the player nor counts it toward disconnectionDetected.
            /// </summary>
            private double[] reconnectedAt;

            /// <summary>
            /// Zero means the overdue sweep is not armed. CheckPings arms it on one call and runs
            /// the sweep on a later call once transport.Time passes it, then zeroes it again.
            /// </summary>
            private double nextCheckTime;

            private double[] nextPingTimes;

            /// <summary>
            /// Baseline for the overdue test, set when a ping goes out while this entry is zero, or
            /// by MarkPongReceived. Zero keeps the player out of the sweep.
            /// </summary>
            private double[] pingSentTimes;

            /// <summary>
            /// Counts consecutive overdue sweeps; only MarkPongReceived or a new array from
            /// ResetState brings it back to zero for a player still being pinged.
            /// </summary>
            private short[] missedPings;

            /// <summary>
            /// At 1 or more, state changes are logged; at 2 or more, each ping decision is logged
            /// as well.
            /// </summary>
            private sbyte logLevel;

            public DisconnectTracker2(DisplayProfile transport, ClientSession session, Logger2.LogSink sink)
            {
                log = new Logger2(session.k() + ":S", sink, "Server::", 0, false);
                this.transport = transport;
                this.session = session;
            }

            public void SetLogLevel(sbyte level)
            {
                logLevel = level;
            }

            /// <summary>
            /// With PlayerCount zero or less, only the flag and nextCheckTime reset, and the arrays
            /// keep their old size and contents or stay null. Every other method indexes these
            /// arrays by player, so this must run first, and any index used later must be below the
            /// PlayerCount seen here.
            /// </summary>
            public void ResetState()
            {
                disconnectionDetected = false;
                nextCheckTime = 0d;
                if (session.PlayerCount > 0)
                {
                    lastReceivedTimes = new double[session.PlayerCount];
                    reconnectDeadlines = new double[session.PlayerCount];
                    reconnectedAt = new double[session.PlayerCount];
                    nextPingTimes = new double[session.PlayerCount];
                    pingSentTimes = new double[session.PlayerCount];
                    missedPings = new short[session.PlayerCount];
                    for (int i = 0; i < session.PlayerCount; i++)
                    {
                        // Each player's first ping becomes due at the value session.A(1d, true)
                        // returns.
                        nextPingTimes[i] = session.A(1d, true);
                    }
                }
            }

            /// <summary>
            /// Works in two phases: it sends due pings and catches flagged peers that are not
            /// connected, then on a later call it sweeps for overdue responses. It does nothing
            /// while session.localLeftState is above zero.
            /// </summary>
            public void CheckPings()
            {
                if (session.localLeftState > 0)
                {
                    return;
                }

                for (sbyte i = 0; i < session.PlayerCount; i++)
                {
                    PlayerSlot slot = session.Players[i];
                    // Skips the index that session.C() returns, slots already marked disconnected,
                    // and players whose next ping is not yet due.
                    if (i == session.C() || slot.IsDisconnected || transport.Time < nextPingTimes[i])
                    {
                        continue;
                    }

                    // The reschedule is bracketed by PauseSession and ResumeSession. A flagged
                    // player is next pinged at session.A(1d, true), and an unflagged one at
                    // session.A(10d, true).
                    PauseSession();
                    nextPingTimes[i] = lastReceivedTimes[i] > 0d ? session.A(1d, true) : session.A(10d, true);
                    ResumeSession();
                    // Set only when zero, so repeated pings do not push the baseline forward. It
                    // moves only through MarkPongReceived, or through the methods that zero it.
                    if (pingSentTimes[i] == 0d)
                    {
                        pingSentTimes[i] = transport.Time;
                    }

                    if (slot.IsDisconnected)
                    {
                        continue;
                    }

                    // Unflagged players count as connected without asking the peer. For a flagged
                    // player a missing Peer makes connected null, which takes the else branch just
                    // as false does.
                    bool? connected = true;
                    if (lastReceivedTimes[i] > 0d)
                    {
                        connected = session.Players[i].Peer?.IsConnected();
                    }

                    if (connected == true)
                    {
                        if (logLevel >= 2)
                        {
                            log.C($"Sending ping to player {i}.");
                        }

                        // A player that has not sent its settings may have missed the initial message (its
                        // table took the connection after this table had started): it goes with the ping.
                        if (!session.b(i, false))
                        {
                            session.SendInitialMessages(i);
                        }

                        // The ping carries the receiving player's own index.
                        session.SendTypedToPlayer(i, MessageType.PingC, new PingMessage { TargetPlayer = i }, (NetworkMessages.CompressionMethod)3);
                    }
                    else
                    {
                        if (logLevel >= 2)
                        {
                            log.C($"Not sending ping to disconnected player {i}.");
                        }

                        // This branch is reached only by flagged players, so HandleDisconnect
                        // re-runs whenever the tracker-wide flag is clear. That sets the flag
                        // again and keeps the existing drop time and deadline.
                        if (!disconnectionDetected || lastReceivedTimes[i] <= 0d)
                        {
                            log.E($"Player {i} disconnection was not detected.");
                            HandleDisconnect(i);
                        }
                    }
                }

                // The first call after a reset or a completed sweep only arms the check and
                // returns, so a sweep always happens on a later call.
                if (nextCheckTime == 0d)
                {
                    nextCheckTime = session.A(2d, true);
                    return;
                }

                if (transport.Time < nextCheckTime)
                {
                    return;
                }

                nextCheckTime = 0d;
                for (sbyte i = 0; i < session.PlayerCount; i++)
                {
                    PlayerSlot slot = session.Players[i];
                    if (i == session.C() || pingSentTimes[i] <= 0d || slot.IsDisconnected)
                    {
                        continue;
                    }

                    // A flagged player is overdue once session.A(6d, ...) has passed beyond the
                    // baseline; other players use session.A(aay, ...).
                    bool overdue = lastReceivedTimes[i] > 0d
                        ? transport.Time > pingSentTimes[i] + session.A(6d, default(double?))
                        : transport.Time > pingSentTimes[i] + session.A(aay, default(double?));
                    if (!overdue)
                    {
                        continue;
                    }

                    // With limit 4, sweeps one to three in a row log a warning and call
                    // session.A(i, null), and the fourth falls through to the handling below.
                    // Nothing here lowers the count or moves the baseline, so later sweeps stay at
                    // or above the limit until MarkPongReceived.
                    missedPings[i]++;
                    int limit = 4;
                    if (missedPings[i] < limit)
                    {
                        log.E($"No ping response from player {i} [{missedPings[i]}].");
                        session.A(i, (PeerHelper.PeerRef)null);
                        continue;
                    }

                    if (logLevel >= 1)
                    {
                        log.C($"No pings received for player {i}.");
                    }

                    // When DisconnectMonitor.b() is true, which the branch logs as recent client
                    // inactivity, this player is not removed. The local session quits only if
                    // every other player is flagged; otherwise the player waits for a later sweep.
                    if (session.DisconnectMonitor.b())
                    {
                        if (logLevel >= 1)
                        {
                            log.C("Client was inactive recently.");
                        }

                        bool allDisconnected = true;
                        for (sbyte j = 0; j < session.PlayerCount; j++)
                        {
                            // A zero entry means that player is not flagged, so a single unflagged
                            // remote player keeps the local session from quitting.
                            if (j != session.LocalPlayerNum && lastReceivedTimes[j] == 0d)
                            {
                                allDisconnected = false;
                            }
                        }

                        if (allDisconnected)
                        {
                            if (logLevel >= 1)
                            {
                                log.C("All players are disconnected => local quit.");
                            }

                            session.LeaveLocal(DisconnectReason.LocalQuit, false, null);
                            // The missed counts of the other players are cleared after leaving,
                            // and the return ends the sweep for any players not yet checked.
                            for (sbyte j = 0; j < session.PlayerCount; j++)
                            {
                                if (j != session.LocalPlayerNum)
                                {
                                    missedPings[j] = 0;
                                }
                            }

                            return;
                        }
                    }
                    else
                    {
                        // Outside the inactivity case, session.A(i, null) is called and PlayerLeft
                        // reports ReconnectFailed for the player.
                        session.A(i, (PeerHelper.PeerRef)null);
                        session.PlayerLeft(i, DisconnectReason.ReconnectFailed, false, false, null);
                    }
                }
            }

            /// <summary>
            /// Repeated calls keep the first drop time and the first reconnect deadline. Each call
            /// still re-arms the next ping and zeroes pingSentTimes, which keeps the player out of
            /// the overdue sweep until another ping goes out. reconnectedAt is cleared, so the
            /// player is retried rather than treated as settling.
            /// </summary>
            public void HandleDisconnect(sbyte index)
            {
                if (logLevel >= 1)
                {
                    log.C($"Player {index} was disconnected.");
                }

                disconnectionDetected = true;
                if (lastReceivedTimes[index] == 0d)
                {
                    lastReceivedTimes[index] = transport.Time;
                }

                if (reconnectDeadlines[index] == 0d)
                {
                    reconnectDeadlines[index] = session.A(2d, true);
                }

                pingSentTimes[index] = 0d;
                nextPingTimes[index] = session.A(1d, true);
                reconnectedAt[index] = 0d;
            }

            /// <summary>
            /// Unflags the player and recomputes the tracker-wide flag from the players still
            /// flagged and not disconnected. reconnectedAt starts the settling period that
            /// UpdateReconnects checks.
            /// </summary>
            public void HandleReconnect(sbyte index)
            {
                if (logLevel >= 1)
                {
                    log.C($"Player {index} was re-connected.");
                }

                reconnectedAt[index] = transport.Time;
                pingSentTimes[index] = 0d;
                lastReceivedTimes[index] = 0d;
                reconnectDeadlines[index] = 0d;
                disconnectionDetected = false;
                for (int i = 0; i < session.PlayerCount; i++)
                {
                    if (lastReceivedTimes[i] > 0d && !session.Players[i].IsDisconnected)
                    {
                        disconnectionDetected = true;
                    }
                }

                // Sets the ping baseline to now and clears the missed count, so the reconnected
                // player starts the overdue test afresh.
                MarkPongReceived(index);
            }

            public void UpdateReconnects()
            {
                if (!disconnectionDetected)
                {
                    return;
                }

                // This check comes before PauseSession, so the pause is taken only when the loop
                // will run on to ResumeSession.
                if (session.localLeftState > 0)
                {
                    return;
                }

                PauseSession();
                // Cleared here and set again by any player still flagged and not disconnected, so
                // the flag drops once none remain and later calls return early.
                disconnectionDetected = false;
                for (sbyte i = 0; i < session.PlayerCount; i++)
                {
                    if (reconnectedAt[i] > 0d)
                    {
                        // Once session.A(4d, ...) has passed since the reconnect, the settling
                        // mark is cleared. Until then the player is neither retried nor counted.
                        if (transport.Time > reconnectedAt[i] + session.A(4d, default(double?)))
                        {
                            reconnectedAt[i] = 0d;
                            if (logLevel >= 1)
                            {
                                log.C($"Player {i}'s connection has been established.");
                            }
                        }
                    }
                    else if (lastReceivedTimes[i] > 0d && !session.Players[i].IsDisconnected)
                    {
                        disconnectionDetected = true;
                        // The give-up limit is measured from the first drop time, not from the
                        // latest retry.
                        if (transport.Time > lastReceivedTimes[i] + session.A(40d, true, default(double?)))
                        {
                            if (logLevel >= 1)
                            {
                                log.C($"Giving up trying to reconnect to player {i}.");
                            }

                            session.PlayerLeft(i, DisconnectReason.ReconnectFailed, false, false, null);
                        }
                        else if (transport.Time > reconnectDeadlines[i])
                        {
                            string address = session.A(session.LocalPlayerNum, i);
                            if (logLevel >= 1)
                            {
                                log.C($"Trying to connect to client {i} ('{address}').");
                            }

                            session.NetClient?.RequestNatIntroduction(address);
                            reconnectDeadlines[i] = session.A(2d, true);
                        }
                    }
                }

                ResumeSession();
            }

            public void MarkPongReceived(sbyte index)
            {
                pingSentTimes[index] = transport.Time;
                missedPings[index] = 0;
            }

            public bool IsDisconnectionDetected()
            {
                return disconnectionDetected;
            }

            /// <summary>
            /// For an in-range index this is the same test as HasRecentPing, but the value is read
            /// through ArrayUtil.a instead of by indexing the array directly.
            /// </summary>
            public bool IsConnected(sbyte index)
            {
                return ArrayUtil.a<double>(lastReceivedTimes, index, true, true) > 0d;
            }

            /// <summary>
            /// A zeroed pingSentTimes keeps the player out of the overdue sweep until its next
            /// ping. A zeroed reconnect deadline lets the next UpdateReconnects retry a still
            /// flagged player at once, and lets HandleDisconnect arm a new one.
            /// </summary>
            public void ClearPingSent(sbyte index)
            {
                pingSentTimes[index] = 0d;
            }

            public void ClearLastReceived(sbyte index)
            {
                lastReceivedTimes[index] = 0d;
            }

            public void ClearReconnectDeadline(sbyte index)
            {
                reconnectDeadlines[index] = 0d;
            }

            public bool HasRecentPing(sbyte index)
            {
                return lastReceivedTimes[index] > 0d;
            }

            private void PauseSession()
            {
                session.A();
            }

            private void ResumeSession()
            {
                session.a();
            }
        }

        /// <summary>
        /// Sends each base-client event to one of two places: the delegates installed by
        /// SetHandlers, or, when none are installed, the owning session, with logging while
        /// LogLevel is above zero.
        /// </summary>
        public class ConnectionBridge : PeerHelper.MultiplayerClientBase
        {
            private Func<PeerHelper.PeerAddress, string, bool> acceptFilter;

            private Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, string> connectionAcceptedHandler;

            private Action<PeerHelper.PeerRef, PeerHelper.PeerAddress> peerConnectedHandler;

            private Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, byte[]> peerDisconnectedHandler;

            private Action<PeerHelper.PeerRef, NetworkMessages.NetworkPacket> dataReceivedHandler;

            private ClientSession session;

            private bool handlersSet;

            /// <summary>
            /// The base events are bound once here. Switching between routing modes only changes
            /// handlersSet and the stored delegates.
            /// </summary>
            public ConnectionBridge(ClientSession session, string name, sbyte logLevel, sbyte netLogLevel, Logger2.LogSink sink) : base(name, 16, logLevel, netLogLevel, sink)
            {
                this.session = session;
                OnConnectionRequest = new Func<PeerHelper.PeerAddress, string, bool>(ShouldAcceptConnection);
                OnRejected = new Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, string>(OnConnectionAccepted);
                OnConnected = new Action<PeerHelper.PeerRef, PeerHelper.PeerAddress>(OnPeerConnected);
                OnPacketReceived = new Action<PeerHelper.PeerRef, PeerHelper.PacketBuffer, byte>(OnDataReceived);
                OnDisconnected = new Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, byte[]>(OnPeerDisconnected);
            }

            /// <summary>
            /// handlersSet becomes true even if every argument is null. A null accept filter then
            /// accepts every connection, and a null event delegate drops its event without reaching
            /// the session.
            /// </summary>
            internal void SetHandlers(Func<PeerHelper.PeerAddress, string, bool> accept, Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, string> accepted, Action<PeerHelper.PeerRef, PeerHelper.PeerAddress>
                connected, Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, byte[]> disconnected, Action<PeerHelper.PeerRef, NetworkMessages.NetworkPacket> received)
            {
                acceptFilter = accept;
                connectionAcceptedHandler = accepted;
                peerConnectedHandler = connected;
                peerDisconnectedHandler = disconnected;
                dataReceivedHandler = received;
                handlersSet = true;
            }

            /// <summary>
            /// Clears every installed delegate and handlersSet, so all events go back to the
            /// session-based default path.
            /// </summary>
            internal void Create()
            {
                acceptFilter = null;
                connectionAcceptedHandler = null;
                peerConnectedHandler = null;
                peerDisconnectedHandler = null;
                dataReceivedHandler = null;
                handlersSet = false;
            }

            private bool ShouldAcceptConnection(PeerHelper.PeerAddress address, string text)
            {
                if (handlersSet)
                {
                    return acceptFilter == null || acceptFilter(address, text);
                }

                if (LogLevel > 0)
                {
                    logger.C($"Accept connection from {address} ({text})?");
                }

                // On the default path a null session rejects the connection.
                return session?.A(address, text) ?? false;
            }

            private void OnConnectionAccepted(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, string text)
            {
                if (handlersSet)
                {
                    connectionAcceptedHandler?.Invoke(peer, address, text);
                    return;
                }

                // On the default path this only logs; the session is not told.
                if (LogLevel > 0)
                {
                    logger.C($"Connection was accepted for peer {peer} ({address}, {text}).");
                }
            }

            private void OnPeerConnected(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address)
            {
                if (handlersSet)
                {
                    peerConnectedHandler?.Invoke(peer, address);
                    return;
                }

                if (LogLevel > 0)
                {
                    logger.C($"Peer {peer} connected ({address}).");
                }

                session?.A(peer, address);
            }

            public void OnDataReceived(PeerHelper.PeerRef peer, PeerHelper.PacketBuffer buffer, byte channel)
            {
                // Parsing happens before the mode check, so a buffer for which ParsePacket returns
                // null is dropped in both modes.
                NetworkMessages.NetworkPacket packet = NetworkMessages.ParsePacket(buffer);
                if (packet == null)
                {
                    return;
                }

                if (handlersSet)
                {
                    dataReceivedHandler?.Invoke(peer, packet);
                    return;
                }

                session.A(peer, packet);
            }

            private void OnPeerDisconnected(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, byte[] data)
            {
                if (handlersSet)
                {
                    peerDisconnectedHandler?.Invoke(peer, address, data);
                    return;
                }

                if (LogLevel > 0)
                {
                    logger.C($"Peer {peer} disconnected ({address}).");
                }

                // On the default path a null session makes the disconnect a no-op after logging.
                session?.A(peer, address, data);
            }

            public bool B() => IsRunning();
        }

        public enum ConnectionState : int
        {
            Unknown = 0,
            Connecting = 1,
            Connected = 2,
            Disconnecting = 3,
            Disconnected = 4,
            Failed = 5,
        }

        public enum FrameStage : sbyte
        {
            Stage0 = 0,
            Stage1 = 1,
            Stage2 = 2,
            Stage3 = 3,
            Stage4 = 4,
            Stage5 = 5,
            Stage6 = 6,
            Stage7 = 7,
            Stage8 = 8,
            Stage9 = 9,
        }

        /// <summary>
        /// Mutable struct: a copy read from an array or collection is independent, so changes to it
        /// must be written back to the stored element.
        /// </summary>
        public struct ChannelState
        {
            public sbyte ResendCount;

            public sbyte Priority;

            public sbyte Retries;

            public bool IsAcknowledged;

            public double FirstSentTime;

            public double LastSentTime;

            public int SequenceNumber;

            public double TimeoutSeconds;

            public double Deadline;

            public int WindowSize;

            public byte[] Payload;

            public sbyte ChannelIndex;

            public sbyte Category;
        }

        public delegate void SessionStartHandler(ClientSession session);

        public delegate void SessionStopHandler(ClientSession session);

        public delegate byte[] FrameDataProvider(ClientSession session, bool flag, byte[] data);

        public delegate bool SessionReadyPredicate(ClientSession session);

        public delegate bool TryGetNameHandler(ClientSession session, out string name, out ushort port);

        public delegate bool ConnectionApprovalHandler(ClientSession session, bool approved);

        public delegate bool PlayerRemovalValidator(ClientSession session, sbyte player, DisconnectReason reason, bool first, bool second, bool third);

        public delegate bool GameCallback2(ClientSession session, bool flag, sbyte player, byte[] data);

        public delegate void PlayerDataHandler(ClientSession session, sbyte player, ChatSource source);

        public delegate byte[] OutgoingDataProvider(ClientSession session, bool flag);

        public delegate bool IncomingPayloadValidator(ClientSession session, byte[] data, bool flag);

        public delegate bool ParticipantFilter(bool flag, ParticipantMode mode, MessageArgs args);

        /// <summary>
        /// Byte-sized codes with explicit values and gaps (124 to 129, 131 to 139 and 167 to 169
        /// are unused). CheckPings sends its pings as PingC.
        /// </summary>
        public enum MessageType : byte
        {
            None = 0,
            InitialMessage = 100,
            Code101 = 101,
            PlayerDataC = 102,
            PlayerSettingsS = 103,
            PlayerSettingsC = 104,
            WantPlayerSettingsC = 105,
            PlayerPreferencesS = 106,
            PlayerPreferencesC = 107,
            WantPlayerPreferencesC = 108,
            PlayerExtraDataS = 109,
            ChatMessage = 110,
            WantPlayerExtraDataC = 111,
            PlayerInMenusS = 112,
            PlayerInMenusC = 113,
            WantPlayerInMenusC = 114,
            StartGame = 115,
            StartButtonC = 116,
            StartButtonS = 117,
            WantStartButtonC = 118,
            Code119 = 119,
            ServerVersion = 120,
            Code121 = 121,
            PingS = 122,
            Code123 = 123,
            PlayerConnected = 130,
            ResumeSavedGameTurn = 140,
            WantLastPlayerFileData = 141,
            ResumeSavedGameGame = 142,
            ResumeSavedGameReady = 143,
            ResumeSavedGameCancelled = 144,
            GameEatenAnother = 145,
            PlayerHasQuit = 146,
            NotInGame = 147,
            GameEaten = 148,
            GameMessage = 149,
            Code150 = 150,
            Code151 = 151,
            Code152 = 152,
            Code153 = 153,
            Code154 = 154,
            Code155 = 155,
            Code156 = 156,
            Code157 = 157,
            Code158 = 158,
            PingC = 159,
            PlayerRankingChanged = 160,
            GameSuspended = 161,
            Code162 = 162,
            Code163 = 163,
            Code164 = 164,
            Code165 = 165,
            PlayerLeftGame = 166,
            Code170 = 170,
            Code171 = 171,
        }

        public enum DisconnectReason : int
        {
            None = 0,
            Timeout = 1,
            Kicked = 2,
            Quit = 3,
            Error = 4,
            Banned = 5,
            ReconnectFailed = 6,
            LocalQuit = 7,
            ServerClosed = 8,
            /// <summary>
            /// Left shares value 2 with Kicked, so the two cannot be told apart once stored or
            /// compared as numbers.
            /// </summary>
            Left = Kicked,
        }

        public enum RoomStatus : int
        {
            Default = 0,
            Primary = 1,
            Secondary = 2,
        }

        public enum PlayerRole : int
        {
            Host = 0,
            Guest = 1,
            Spectator = 2,
            Observer = 3,
        }

        public delegate void SessionDisposedHandler(ClientSession session);

        public enum ParticipantMode : int
        {
            Player = 0,
            SpectatorMode = 1,
        }

        public enum CommandKind : sbyte
        {
            Command0 = 0,
            Command1 = 1,
            Command2 = 2,
            ReceivedGame = 3,
            Command4 = 4,
            Command5 = 5,
            Command6 = 6,
            Command7 = 7,
            Command8 = 8,
            Command9 = 9,
            Command10 = 10,
        }

        public struct SyncIndices
        {
            public sbyte RoomIndex;

            public sbyte RoomSlot;

            public sbyte TeamIndex;

            public sbyte TeamSlot;

            public sbyte PlayerIndex;

            public sbyte PlayerSlot;
        }

        public delegate void SessionUpdateHandler(ClientSession session);

        public delegate void SessionTickHandler(ClientSession session);

        public delegate void PauseChangedHandler(ClientSession session, bool paused);

        public delegate byte[] StateSnapshotProvider(ClientSession session);

        public delegate void SessionResetHandler(ClientSession session);

        public delegate void ReadyChangedHandler(ClientSession session, bool ready);

        public delegate void PlayerReasonHandler(ClientSession session, sbyte player, DisconnectReason reason);

        public delegate void DisconnectMessageHandler(ClientSession session, DisconnectReason reason, string message);

        public delegate void SessionEndedHandler(ClientSession session);

        public delegate string PlayerNameProvider(ClientSession session, sbyte player, ChatSource source, int first, int second);

        public delegate bool ChecksumValidator(ClientSession session, byte[] data, bool flag);

        public delegate void SessionClosingHandler(ClientSession session);

        public delegate string GameNameProvider2(byte code);
    }
}
