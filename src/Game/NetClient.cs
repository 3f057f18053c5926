/*
 * Wraps a LiteNetLib NetManager as a peer that can connect out, accept up to peerLimit incoming
 * connections, and optionally use NAT punch-through. The constructor creates one listener and
 * subscribes the handlers once. Each Start builds a fresh NetManager around that listener, with or
 * without the punch module, and Stop discards it, so subscriptions survive restarts. Incoming
 * requests pass the optional ConnectionFilter, and connect, disconnect and receive events are
 * forwarded to the public callbacks; all of these run only inside PollEvents2. With punching,
 * RequestNatIntroduction asks a rendezvous server, and success leads to a connection to the
 * introduced endpoint using the token as key.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Layers;
using LiteNetLib.Utils;
using Utilities;

namespace Game {
    public class NetClient {
        private string name;
        private ushort peerLimit;
        private NetManager netManager;
        /// <summary>
        /// Receives the string read from the request data, or null if it could not be read, plus
        /// the remote endpoint. Returning true accepts the request. When left null, every request
        /// under peerLimit is accepted.
        /// </summary>
        public Func<string, IPEndPoint, bool> ConnectionFilter;
        /// <summary>
        /// Invoked right after a successful accept, with the new peer and the same string the
        /// filter saw.
        /// </summary>
        public Action<NetPeer, string> RequestAccepted;
        public Action<NetPeer> PeerConnectedCallback;
        public Action<NetPeer, DisconnectInfo> PeerDisconnectedCallback;
        /// <summary>
        /// AutoRecycle is set in Start, so the reader is recycled once this callback returns and
        /// must not be kept.
        /// </summary>
        public Action<NetPeer, NetPacketReader, byte, DeliveryMethod> NetworkReceiveCallback;
        private sbyte logVerbosity;
        private Logger2 logger = null;
        private EventBasedNetListener listener;
        private EventBasedNatPunchListener natPunchListener;

        /// <summary>
        /// maxConnections caps only incoming accepts in OnConnectionRequest. The logger prefix is
        /// name + ":LNC", or "LNC" when name is empty.
        /// </summary>
        public NetClient(string myName, ushort maxConnections, sbyte verbosity = 0, Logger2.LogSink verbosityLevel = null) {
            name = myName;
            peerLimit = maxConnections;
            logVerbosity = verbosity;
            logger = new Logger2((StringUtil.IsNullOrEmpty(name) ? "LNC" : name + ":LNC"), verbosityLevel);

            // Prepare to listen for incoming messages.
            listener = new EventBasedNetListener();
            // Subscribed exactly once here. Calling SubscribeEvents again without
            // UnsubscribeEvents would add duplicate delegates, and each handler would then run
            // twice per event.
            SubscribeEvents();
        }

        /// <summary>
        /// Takes effect at the next verbosity check, including inside callbacks.
        /// </summary>
        public void SetLogLevel(sbyte newVerbosity) {
            logVerbosity = newVerbosity;
        }

        internal void SubscribeEvents() {
            // Prepare to listen for incoming messages.
            listener.PeerConnectedEvent += OnPeerConnected;
            listener.PeerDisconnectedEvent += OnPeerDisconnected;
            listener.NetworkErrorEvent += OnNetworkError;
            listener.NetworkReceiveEvent += OnNetworkReceive;
            listener.NetworkReceiveUnconnectedEvent += OnNetworkReceiveUnconnected;
            listener.NetworkLatencyUpdateEvent += OnNetworkLatencyUpdate;
            listener.ConnectionRequestEvent += OnConnectionRequest;
            listener.DeliveryEvent += OnDelivery;
            listener.NtpResponseEvent += OnNtpResponse;
        }

        /// <summary>
        /// Each -= removes one subscription, so this balances one SubscribeEvents call. The
        /// listener object itself is kept.
        /// </summary>
        internal void UnsubscribeEvents() {
            // Stop listening for incoming messages.
            listener.PeerConnectedEvent -= OnPeerConnected;
            listener.PeerDisconnectedEvent -= OnPeerDisconnected;
            listener.NetworkErrorEvent -= OnNetworkError;
            listener.NetworkReceiveEvent -= OnNetworkReceive;
            listener.NetworkReceiveUnconnectedEvent -= OnNetworkReceiveUnconnected;
            listener.NetworkLatencyUpdateEvent -= OnNetworkLatencyUpdate;
            listener.ConnectionRequestEvent -= OnConnectionRequest;
            listener.DeliveryEvent -= OnDelivery;
            listener.NtpResponseEvent -= OnNtpResponse;
        }

        public bool IsStarted() {
            if (netManager == null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null before Start or after Stop.
        /// </summary>
        public NetManager GetTransport() {
            return netManager;
        }

        /// <summary>
        /// portOpt null lets the library choose the port. netPunchEnabled decides whether the punch
        /// module is enabled and wired to natPunchListener. Returns false, after Stop, when the
        /// socket cannot start or on any exception.
        /// </summary>
        public bool Start(ushort? portOpt, bool netPunchEnabled) {
            try {
                if (netManager != null) {
                    logger.LogWarning("Already exists.");
                }

                bool iPv6Mode = false;
                if (netPunchEnabled) {
                    natPunchListener = new EventBasedNatPunchListener();
                    natPunchListener.NatIntroductionSuccess += OnNatIntroductionSuccess;
                    natPunchListener.NatIntroductionRequest += OnNatIntroductionRequest;

                    // The disconnect timeout is shared with NetServer: 10 seconds × 1000 gives
                    // 10000 ms, so both ends time out alike.
                    netManager = new NetManager(listener) {
                        NatPunchEnabled = true,
                        IPv6Enabled = iPv6Mode,
                        DisconnectTimeout = (int)(NetServer.GetDisconnectTimeoutSeconds() * 1000.0),
                        AutoRecycle = true
                    };

                    // Routes introduction success and request events to this class's handlers
                    // during PollEvents2.
                    netManager.NatPunchModule.Init(natPunchListener);
                } else {
                    // Cleared so a non-punch start does not keep a listener from an earlier punch
                    // start.
                    natPunchListener = null;

                    netManager = new NetManager(listener) {
                        IPv6Enabled = iPv6Mode,
                        DisconnectTimeout = (int)(NetServer.GetDisconnectTimeoutSeconds() * 1000.0),
                        AutoRecycle = true
                    };
                }

                if (logVerbosity >= 1) {
                    logger.LogInfo("Starting client" + (portOpt.HasValue ? string.Format(" on port {0}", portOpt) : "") + "...");
                }
                bool started;
                if (portOpt.HasValue) {
                    // The ushort is widened to int for NetManager.Start; 0 to 65535 fits without
                    // loss.
                    started = netManager.Start((int)(portOpt.Value));
                } else {
                    started = netManager.Start();
                }
                if (!started) {
                    logger.LogWarning("Could not start client.");
                    // Stop clears netManager, so IsStarted reports false after a failed start.
                    Stop();
                    return false;
                }
                if (logVerbosity >= 1) {
                    logger.LogInfo("Client started OK.");
                }
                return true;
            } catch (Exception e) {
                Log2.LogException(e);
                Stop();
                return false;
            }
        }

        /// <summary>
        /// connectionRequestKey is the key the remote side checks, for example NetServer's
        /// AcceptIfKey. A non-null netPunchToken is stored in the peer's Tag for the caller to read
        /// later. Returns null when not started, when the library gives no peer, or on exception.
        /// </summary>
        public NetPeer Connect(string serverIP, ushort serverPort, string connectionRequestKey, string netPunchToken = null) {
            if (netManager == null) {
                logger.LogNotStarted();
                return null;
            }

            try {
                if (logVerbosity >= 1) {
                    logger.LogInfo(string.Format("Trying to connect to {0}:{1} using key '{2}' ({3}).",
                        serverIP, serverPort, connectionRequestKey, StringUtil.ToDisplayString(netPunchToken)));
                }

                NetPeer p = netManager.Connect(serverIP, serverPort, connectionRequestKey);
                if (p == null) {
                    Log2.LogStep("No peer.");
                    return null;
                }
                if (netPunchToken != null) {
                    p.Tag = netPunchToken;
                }
                return p;
            } catch (Exception e) {
                Log2.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// The rendezvous server pairs two clients whose tokens parse to the same key. The answer
        /// arrives later through the punch module's PollEvents as OnNatIntroductionSuccess.
        /// </summary>
        public void RequestNatIntroduction(string serverNetPunchIP, ushort serverNetPunchPort, string netPunchToken) {
            if (netManager == null) {
                logger.LogNotStarted();
                return;
            }

            try {
                if (logVerbosity >= 1) {
                    logger.LogInfo("Sending request using key '" + netPunchToken + "'.");
                }

                netManager.NatPunchModule.SendNatIntroduceRequest(
                    serverNetPunchIP, serverNetPunchPort, netPunchToken);
            } catch (Exception e) {
                Log2.LogException(e);
            }
        }

        public int CountConnectedPeers() {
            if (netManager == null) {
                logger.LogNotStarted();
                return 0;
            }
            // Returns 0, with a log entry, when not started.
            return netManager.ConnectedPeersCount;
        }

        public NetPeer GetPeerAt(int index) {
            if (netManager == null) {
                logger.LogNotStarted();
                return null;
            }

            // ConnectedPeerList builds a new list on every access, so the index refers to a
            // snapshot taken by this call.
            return ListUtil.GetAtOrDefault(netManager.ConnectedPeerList, index, true);
        }

        public List<NetPeer> GetConnectedPeers() {
            if (netManager == null) {
                logger.LogNotStarted();
                return null;
            }
            // The result is a fresh copy; changing it does not affect the manager's peers.
            return netManager.ConnectedPeerList;
        }

        public bool IsPeerConnected(NetPeer peer) {
            if (netManager == null) {
                logger.LogNotStarted();
                return false;
            }
            if (peer == null) {
                logger.LogNullArgument();
                return false;
            }

            // Connecting or disconnecting peers count as not connected, so only the fully
            // Connected state returns true.
            if (peer.ConnectionState != ConnectionState.Connected) {
                return false;
            }

            return true;
        }

        /// <param name="sequenceChannel"> Can be a value between 0 and 63.</param>
        public bool SendData(NetPeer peer, byte[] data, byte sequenceChannel = 0, bool reliable = true) {
            // This can throw InvalidPacketException, TooBigPacketException, and possibly IndexOutOfRangeException exceptions.

            if (peer == null || data == null) {
                logger.LogNullArgument();
                return false;
            }

            // Empty arrays are rejected before any send.
            if (data.Length == 0) {
                logger.LogWarning("No data.");
                return false;
            }

            // reliable true gives ReliableOrdered. false gives Unreliable, where packets may be
            // lost or reordered.
            DeliveryMethod deliveryMethod = (reliable ? DeliveryMethod.ReliableOrdered : DeliveryMethod.Unreliable);
            try {
                peer.Send(data, sequenceChannel, deliveryMethod);
                return true;
            } catch (Exception e) {
                logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// All listener and punch events fire here, on the calling thread.
        /// </summary>
        public void PollEvents2() {
            if (netManager != null) {
                try {
                    netManager.PollEvents();
                    // The null-conditional is needed because a handler run by the first poll may
                    // call Stop and set netManager to null.
                    netManager?.NatPunchModule?.PollEvents();
                } catch (Exception e) {
                    logger.LogException(e);
                }
            }
        }

        /// <summary>
        /// A null or empty payload disconnects everyone without data. Otherwise the whole array is
        /// sent as disconnect data, which the receiver sees in DisconnectInfo.AdditionalData. The
        /// manager stays started.
        /// </summary>
        public bool Disconnect(byte[] disconnectData = null) {
            if (netManager == null) {
                logger.LogNotStarted();
                return false;
            }

            try {
                if (ArrayUtil.IsNullOrEmpty(disconnectData, false)) {
                    netManager.DisconnectAll();
                } else {
                    netManager.DisconnectAll(disconnectData, 0, disconnectData.Length);
                }
                return true;
            } catch (Exception e) {
                Log2.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Calling it repeatedly has no effect. An exception from the manager is logged, and
        /// netManager is still cleared.
        /// </summary>
        public void Stop() {
            if (netManager != null) {
                try {
                    netManager.Stop();
                } catch (Exception e) {
                    Log2.LogException(e);
                }
                netManager = null;
            }
        }

        /// <summary>
        /// The order of steps is: capacity check, read the request string, run the filter, accept,
        /// then the RequestAccepted callback. For example, with peerLimit 4 and 4 peers connected,
        /// the request is rejected before its data is read.
        /// </summary>
        private void OnConnectionRequest(ConnectionRequest request) {
            if (netManager == null) {
                logger.LogNotStarted();
                request.Reject();
                return;
            }

            if (netManager.ConnectedPeersCount < peerLimit) {
                if (logVerbosity >= 2) {
                    logger.LogInfo(string.Format("Connection request from {0}.", request.RemoteEndPoint));
                }

                string arg = null;
                try {
                    // Data that is not a readable string throws here, and arg stays null for the
                    // filter and the callback.
                    arg = request.Data.GetString();
                } catch (Exception e) {
                    Log2.LogException(e);
                }

                if (ConnectionFilter == null || ConnectionFilter(arg, request.RemoteEndPoint)) {
                    var newPeer = request.Accept();

                    if (newPeer != null) {
                        if (logVerbosity >= 1) {
                            if (ConnectionFilter != null) {
                                logger.LogInfo(string.Format("Request from {0} was accepted.", request.RemoteEndPoint));
                            } else {
                                logger.LogInfo(string.Format("Automatically accepting request from {0}.", request.RemoteEndPoint));
                            }
                        }
                        // Fires when accept returns a peer, before the later PeerConnected event.
                        RequestAccepted?.Invoke(newPeer, arg);
                    } else {
                        logger.LogError(string.Format("Could not accept request from {0}.", request.RemoteEndPoint));
                    }
                } else {
                    if (logVerbosity >= 1) {
                        logger.LogNotice(string.Format("Not accepting request from {0}.", request.RemoteEndPoint));
                    }
                    request.Reject();
                }
            } else {
                logger.LogWarning(string.Format("No room for more connections ({0}).", request.RemoteEndPoint));
                request.Reject();
            }
        }

        private void OnPeerConnected(NetPeer peer) {
            PeerConnectedCallback?.Invoke(peer);
        }

        private void OnPeerDisconnected(NetPeer peer, DisconnectInfo info) {
            PeerDisconnectedCallback?.Invoke(peer, info);
        }

        private void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod) {
            NetworkReceiveCallback?.Invoke(peer, reader, channel, deliveryMethod);
        }

        private void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType) {
            // Unconnected messages, delivery and NTP events are only noted and otherwise ignored.
            Log2.LogNoteM();
        }

        private void OnNetworkLatencyUpdate(NetPeer peer, int latency) {
            // Latency updates are logged only at verbosity 4 and above.
            if (logVerbosity >= 4) {
                logger.LogInfo("Latency: " + latency);
            }
        }

        private void OnDelivery(NetPeer peer, object userData) {
            Log2.LogNoteM();
        }

        private void OnNtpResponse(NtpPacket packet) {
            Log2.LogNoteM();
        }

        private void OnNetworkError(IPEndPoint endPoint, SocketError socketError) {
            logger.LogError(string.Format("Received a network error ({0} @ {1}).", socketError, endPoint));
        }

        private void OnNatIntroductionSuccess(IPEndPoint serverExternalIPEndPoint, NatAddressType type, string token) {
            // Connects to the endpoint the rendezvous reported, sending the token as the
            // connection key, so the other side must accept that key.
            NetPeer p = netManager.Connect(serverExternalIPEndPoint, token);
            if (logVerbosity >= 2) {
                logger.LogInfo(string.Format("NatIntroductionSuccess C1. Connecting to C2: {0}, type: {1}, connection created: {2}", serverExternalIPEndPoint, type, p != null));
            }
            Thread.Sleep(1);
        }

        private void OnNatIntroductionRequest(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, string token) {
            if (logVerbosity >= 2) {
                logger.LogInfo(string.Format("NatIntroductionRequest {0} -> {1}.", localEndPoint, remoteEndPoint));
            }
        }
    }

    // LiteNetLib 2.x dropped NetManager.ConnectedPeerList; this gives the connected peers as a list.
    internal static class NetManagerExtensions {
        /// <summary>
        /// C# extension block: it adds a ConnectedPeerList property to NetManager, and each get
        /// allocates and fills a new list.
        /// </summary>
        extension(NetManager netManager) {
            public List<NetPeer> ConnectedPeerList {
                get {
                    List<NetPeer> peers = new List<NetPeer>();
                    netManager.GetConnectedPeers(peers);
                    return peers;
                }
            }
        }
    }
}
