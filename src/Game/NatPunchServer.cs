/*
 * Runs a NAT introduction rendezvous on a LiteNetLib NetManager that has NAT punching enabled. The
 * first introduction request for a parsed token is parked in waitingPeers. A later request with
 * the same key, from a different endpoint pair, is paired with it through NatIntroduce, and the
 * entry is then removed. Start must succeed before requests are handled, and Update must be polled
 * repeatedly: it drives both the manager's and the punch module's events and evicts waiting
 * entries not refreshed within keepOpenTime. Ordinary connection requests are accepted only with
 * ConnectionKey, and Stop discards the manager so Start can be called again.
 */
using System.Net;
using LiteNetLib;
using LiteNetLib.Layers;
using System;
using Utilities;
using System.Collections.Generic;

namespace Game {
    /// <summary>
    /// Registered with the NatPunchModule through Init(this), so the module calls the two explicit
    /// INatPunchListener methods below while its events are polled in Update.
    /// </summary>
    public class NatPunchServer : INatPunchListener {
        private const string ConnectionKey = "test_key";
        /// <summary>
        /// Static, so each constructed instance overwrites the timeout that Update compares against
        /// for every instance.
        /// </summary>
        private static TimeSpan keepOpenTime;
        /// <summary>
        /// At 0 only warnings, exceptions and errors are logged. At 1 and above, pairing, refresh,
        /// kick and connection events are added. At 2 and above, the whole waiting table is also
        /// dumped on every introduction request.
        /// </summary>
        private sbyte logVerbosity;
        /// <summary>
        /// Keyed by the parsed token, so it holds at most one waiting requester per key.
        /// </summary>
        private readonly Dictionary<string, PunchPeerEntry> waitingPeers = new Dictionary<string, PunchPeerEntry>();
        /// <summary>
        /// Scratch list reused by every Update call. Expired entries are collected here and removed
        /// only after the foreach over waitingPeers ends, because removing from a Dictionary while
        /// enumerating it throws.
        /// </summary>
        private readonly List<PunchPeerEntry> peersToKick = new List<PunchPeerEntry>();
        private NetManager server;
        private readonly Logger2 logger;

        /// <summary>
        /// keepOpen is in seconds, so the default 10 becomes a 10-second TimeSpan. The logger sink
        /// is passed through, and no socket is opened until Start.
        /// </summary>
        public NatPunchServer(int keepOpen = 10, sbyte verbosity = 0, Logger2.LogSink verbosityLevel = null) {
            keepOpenTime = new TimeSpan(0, 0, keepOpen);
            logVerbosity = verbosity;
            logger = new Logger2("HPS", verbosityLevel);
        }

        /// <summary>
        /// Runs inside NatPunchModule.PollEvents. The two endpoints are the ones the module reports
        /// for this requester, and they are stored or matched exactly as received.
        /// </summary>
        void INatPunchListener.OnNatIntroductionRequest(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, string token) {
            // With no manager there is no module to introduce through, so the request is dropped
            // without being stored.
            if (server == null) {
                logger.LogNotStarted();
                return;
            }

            // Normalising the token lets requests whose full tokens differ still meet under one
            // key. For example, "a~b~c~d~e" and "a~x~y~d~e" both become "a#d#e".
            string firstToken = ParseToken(token);
            if (logVerbosity >= 2) {
                logger.LogInfo("HPS::NIR> Looking for '" + firstToken + "' in :");
                foreach (var item in waitingPeers) {
                    var peer = item.Value;
                    logger.LogInfo(string.Format("HPS::NIR>   {0} => [ {1} ]", item.Key, peer));
                }
            }
            PunchPeerEntry hostPeerData;
            if (waitingPeers.TryGetValue(firstToken, out hostPeerData)) {
                // The same endpoint pair as the stored entry means the same requester re-sent its
                // request. Only its timestamp is refreshed, which keeps it alive past keepOpenTime
                // instead of introducing it to itself.
                if (hostPeerData.GetHostEndPoint().Equals(localEndPoint) && hostPeerData.GetClientEndPoint().Equals(remoteEndPoint)) {
                    if (logVerbosity >= 1) {
                        logger.LogInfo("HPS::NIR> Wait peer refresh.");
                    }
                    hostPeerData.Refresh();
                    return;
                }

                if (logVerbosity >= 1) {
                    logger.LogInfo(string.Format(
                        "HPS::NIR> Host ({0}, {1}) -> Client ({2}, {3}) ('{4}') ('{5}').",
                        hostPeerData.GetHostEndPoint(), hostPeerData.GetClientEndPoint(), localEndPoint, remoteEndPoint, firstToken, token
                    ));
                }
                // Sends both sides each other's addresses, using the stored entry's pair and the
                // new requester's pair, with the parsed token. The entry is removed afterwards, so
                // a third request with the same key starts a new wait.
                server.NatPunchModule.NatIntroduce(hostPeerData.GetHostEndPoint(), hostPeerData.GetClientEndPoint(), localEndPoint, remoteEndPoint, firstToken);
                waitingPeers.Remove(firstToken);
            } else {
                if (logVerbosity >= 1) {
                    logger.LogInfo(string.Format("HPS::NIR> Wait peer '{0}' created ({1}, {2}) ('{3}').", firstToken, localEndPoint, remoteEndPoint, token));
                }
                // The key is absent on this branch, so the indexer inserts a fresh entry whose
                // lastSeen is now.
                waitingPeers[firstToken] = new PunchPeerEntry(firstToken, localEndPoint, remoteEndPoint);
            }
        }

        /// <summary>
        /// The rendezvous side does not act on success notifications; they are only logged.
        /// </summary>
        void INatPunchListener.OnNatIntroductionSuccess(IPEndPoint targetEndPoint, NatAddressType type, string token) {
            if (logVerbosity >= 1) {
                logger.LogInfo("HPS::NIS> Ignoring.");
            }
        }

        /// <summary>
        /// Null input is logged and returns null. A token with the fixed prefix is returned
        /// unchanged. Exactly five '~'-separated fields yield fields 0, 3 and 4 joined by '#'. Any
        /// other field count, such as "x~y" with two fields, is logged and returned unchanged.
        /// </summary>
        private string ParseToken(string token) {
            if (token == null) {
                logger.LogNullArgument();
                return null;
            }
            if (token.StartsWith("MPPG_")) {
                return token;
            }
            var subTokens = token.Split('~');
            if (subTokens.Length != 5) {
                logger.LogWarning("Bad token: " + token);
                return token;
            }
            return subTokens[0] + "#" + subTokens[3] + "#" + subTokens[4];
        }

        /// <summary>
        /// Returns false if already started, if the socket cannot bind, or on any exception. In
        /// each failure case server ends up null.
        /// </summary>
        public bool Start(ushort port) {
            if (server != null) {
                logger.LogWarning("Already exists.");
                return false;
            }

            try {
                EventBasedNetListener listener = new EventBasedNetListener();

                listener.PeerConnectedEvent += OnPeerConnected;
                listener.ConnectionRequestEvent += OnConnectionRequest;
                listener.PeerDisconnectedEvent += OnPeerDisconnected;

                // IPv6 is disabled, so only an IPv4 socket is opened.
                server = new NetManager(listener) {
                    IPv6Enabled = false,
                    NatPunchEnabled = true
                };

                if (!server.Start(port)) {
                    if (logVerbosity >= 1) {
                        logger.LogWarning(string.Format("Start failed (port {0}).", port));
                    }
                    // Resetting to null lets Start be retried and makes the other null checks
                    // treat the server as not started.
                    server = null;
                    return false;
                }
                // The module is initialised only after the socket started, so failed starts never
                // register this listener.
                server.NatPunchModule.Init(this);

                if (logVerbosity >= 1) {
                    logger.LogImportant(string.Format("Started on port {0}.", port));
                }
                return true;
            } catch (Exception e) {
                logger.LogException(e);
                // Stop clears server, so a half-built manager is not left behind after an
                // exception.
                Stop();
                return false;
            }
        }

        /// <summary>
        /// Non-blocking, poll as often as possible.
        /// </summary>
        public void Update() {
            // Before Start, or after Stop, polling does nothing.
            if (server == null) {
                return;
            }

            try {
                server.PollEvents();
                // Introduction callbacks, including OnNatIntroductionRequest, run only from this
                // call, so they execute on the thread that calls Update.
                server.NatPunchModule.PollEvents();

                DateTime now = DateTime.UtcNow;
                foreach (var item in waitingPeers) {
                    // The comparison is strict. With keepOpen 10, an entry last seen 11 seconds
                    // ago is kicked, while one seen exactly 10 seconds ago stays.
                    if (now - item.Value.GetLastSeen() > keepOpenTime) {
                        peersToKick.Add(item.Value);
                    }
                }

                for (int i = 0; i < peersToKick.Count; i++) {
                    if (logVerbosity >= 1) {
                        logger.LogImportant("Kicking peer: " + peersToKick[i]);
                    }
                    // Removal happens by each entry's own key, after enumeration has finished.
                    waitingPeers.Remove(peersToKick[i].GetKey());
                }

                // Emptied so the next Update does not remove already-kicked entries again.
                peersToKick.Clear();
            } catch (Exception e) {
                logger.LogException(e);
            }
        }

        /// <summary>
        /// Calling it repeatedly has no effect. An exception from the manager is logged, and server
        /// is still cleared.
        /// </summary>
        public void Stop() {
            if (server != null) {
                try {
                    server.Stop();
                } catch (Exception e) {
                    logger.LogException(e);
                }
                server = null;
            }
        }

        private void OnPeerConnected(NetPeer peer) {
            if (logVerbosity >= 1) {
                logger.LogInfo(string.Format("HPS::CRE> PeerConnected: {0}.", peer));
            }
        }

        private void OnConnectionRequest(ConnectionRequest request) {
            // Accepts only when the request's key equals ConnectionKey, and returns null
            // otherwise.
            if (request.AcceptIfKey(ConnectionKey) != null) {
                if (logVerbosity >= 1) {
                    logger.LogInfo(string.Format("HPS::CRE> Accepting request from {0}.", request.RemoteEndPoint));
                }
            } else {
                if (logVerbosity >= 1) {
                    logger.LogWarning(string.Format("Rejecting request from {0}.", request.RemoteEndPoint));
                }
            }
        }

        private void OnPeerDisconnected(NetPeer peer, DisconnectInfo info) {
            if (logVerbosity >= 1) {
                logger.LogInfo("HPS::PDE> PeerDisconnected: " + info.Reason);
            }
            // The payload is read only when bytes remain, and only its first int is logged.
            if (info.AdditionalData.AvailableBytes > 0 && logVerbosity >= 1) {
                logger.LogInfo("HPS::PDE> Disconnect data: " + info.AdditionalData.GetInt());
            }
        }

        /// <summary>
        /// One parked requester. The key and both endpoints are fixed at construction, and only
        /// lastSeen changes, through Refresh.
        /// </summary>
        private class PunchPeerEntry {
            private readonly string key;
            private readonly IPEndPoint hostEndPoint;
            private DateTime lastSeen;
            private readonly IPEndPoint clientEndPoint;

            public string GetKey() {
                return key;
            }

            public IPEndPoint GetHostEndPoint() {
                return hostEndPoint;
            }

            public IPEndPoint GetClientEndPoint() {
                return clientEndPoint;
            }

            public DateTime GetLastSeen() {
                return lastSeen;
            }

            private void SetLastSeen(DateTime time) {
                lastSeen = time;
            }

            /// <summary>
            /// Uses UtcNow so it matches the UtcNow clock that Update subtracts from.
            /// </summary>
            public void Refresh() {
                SetLastSeen(DateTime.UtcNow);
            }

            public PunchPeerEntry(
                string token, 
                IPEndPoint host, 
                IPEndPoint inquirer
            ) {
                // Setting lastSeen first gives a new entry the full keepOpenTime window.
                Refresh();
                key = token;
                hostEndPoint = host;
                clientEndPoint = inquirer;
            }

            /// <summary>
            /// Used by the verbose waiting-table dump and by the kick log line.
            /// </summary>
            public override string ToString() {
                return string.Format("{0} {1} {2}", GetKey(), GetHostEndPoint(), GetClientEndPoint());
            }
        }
    }
}
