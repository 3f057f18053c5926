/*
 * Runs a LiteNetLib NetManager as a listening server. It accepts up to maxPlayerCount peers that
 * present connectionKey, sends reliable-ordered data by peer or by id, and forwards connect,
 * disconnect and receive events to public callbacks. The listener is built and subscribed once in
 * the constructor. Start creates the manager on a given port and Stop discards it. Callbacks fire
 * only from PollEvents, and GetDisconnectTimeoutSeconds is also read by NetClient so both ends
 * share one timeout.
 */
using System;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Layers;
using LiteNetLib.Utils;
using Utilities;

namespace Game {
    public class NetServer {
        private string name;
        private uint maxPlayerCount;
        private string connectionKey;
        private EventBasedNetListener listener;
        public Action<NetPeer> PeerConnectedCallback;
        public Action<NetPeer, DisconnectInfo> PeerDisconnectedCallback;
        public Action<NetPeer, NetPacketReader, byte, DeliveryMethod> NetworkReceiveCallback;
        private sbyte logVerbosity;
        private NetManager netManager;
        private readonly Logger2 logger;

        public NetServer(
            string myName, 
            uint maxPlayers, 
            sbyte verbosity = 0, 
            Logger2.LogSink verbosityLevel = null
        ) {
            // The log name is myName + ":LNS", or "LNS" when myName is empty, with the extra
            // prefix passed as the third argument.
            logger = new Logger2(StringUtil.IsNotEmpty(myName) ? myName + ":LNS" : "LNS", verbosityLevel, "LiteNetServer::");
            name = myName;
            maxPlayerCount = maxPlayers;
            logVerbosity = verbosity;

            // Handlers are subscribed once for the listener's lifetime, and every manager that
            // Start builds reuses this listener.
            listener = new EventBasedNetListener();
            listener.ConnectionRequestEvent += OnConnectionRequest;
            listener.PeerConnectedEvent += OnPeerConnected;
            listener.PeerDisconnectedEvent += OnPeerDisconnected;
            listener.NetworkReceiveEvent += OnNetworkReceive;
            listener.NetworkReceiveUnconnectedEvent += OnNetworkReceiveUnconnected;
            listener.NetworkLatencyUpdateEvent += OnNetworkLatencyUpdate;
            listener.NetworkErrorEvent += OnNetworkError;
        }

        public bool IsRunning() {
            if (netManager == null) {
                return false;
            }
            return true;
        }

        public NetManager GetTransport() {
            return netManager;
        }

        /// <summary>
        /// Returned in seconds; callers multiply by 1000 to get 10000 ms.
        /// </summary>
        public static double GetDisconnectTimeoutSeconds() {
            return 10;
        }

        public bool Start(ushort port, string newConnectionKey) {
            // Stored before the start attempt, so OnConnectionRequest checks the key from the
            // latest Start call.
            connectionKey = newConnectionKey;
            try {
                // AutoRecycle recycles each reader after NetworkReceiveCallback returns, so
                // receivers must not keep it.
                netManager = new NetManager(listener) {
                    AutoRecycle = true,
                    IPv6Enabled = false,
                    DisconnectTimeout = (int)(GetDisconnectTimeoutSeconds() * 1000.0),
                    UseNativeSockets = true
                };

                if (!netManager.Start(port)) {
                    logger.LogWarning(string.Format("Start failed (port {0} probably in use).", port));
                    // Cleared so IsRunning reports false and the other null checks treat the
                    // server as not started.
                    netManager = null;
                    return false;
                }

                if (logVerbosity >= 1) {
                    logger.LogInfo(string.Format("Started server on port {0}.", port));
                }
                return true;
            } catch (Exception e) {
                logger.LogException(e);
                Stop();
                return false;
            }
        }

        /// <summary>
        /// Always sends ReliableOrdered. Returns false, with a log entry, when the server is not
        /// running, the peer or data is null, or the send throws.
        /// </summary>
        public bool SendToPeer(NetPeer peer, byte[] data, byte channel = 0) {
            // This can throw InvalidPacketException, TooBigPacketException, and possibly IndexOutOfRangeException exceptions.

            if (netManager == null) {
                logger.LogNotStarted();
                return false;
            }

            if (peer == null) {
                logger.LogWarning("No peer.");
                return false;
            }

            if (data == null) {
                logger.LogMissingData();
                return false;
            }

            try {
                peer.Send(data, channel, DeliveryMethod.ReliableOrdered);
                return true;
            } catch (Exception e) {
                logger.LogException(e);
                return false;
            }
        }

        public bool SendToPeerById(int peerId, byte[] data, byte channel = 0) {
            // This can throw InvalidPacketException, TooBigPacketException, and possibly IndexOutOfRangeException exceptions.

            if (netManager == null) {
                logger.LogNotStarted();
                return false;
            }

            if (data == null) {
                logger.LogNullArgument();
                return false;
            }

            try {
                // The id lookup runs inside the try, so lookup exceptions are logged and reported
                // as false.
                NetPeer peer = (NetPeer)netManager.GetPeerById(peerId);
                if (peer == null) {
                    logger.LogWarning(string.Format("Peer {0} not found.", peerId));
                    return false;
                }

                // Reuses SendToPeer, which repeats the running check and sends ReliableOrdered.
                return SendToPeer(peer, data, channel);
            } catch (Exception e) {
                logger.LogException(e);
                return false;
            }
        }

        public bool SendTextToPeerById(int peerId, string data, byte channel = 0) {
            // This can throw InvalidPacketException, TooBigPacketException, and possibly IndexOutOfRangeException exceptions.

            if (netManager == null) {
                logger.LogNotStarted();
                return false;
            }

            // Null and empty strings are both rejected before the peer lookup.
            if (StringUtil.IsNullOrEmpty(data)) {
                logger.LogNullArgument();
                return false;
            }

            try {
                NetPeer peer = (NetPeer)netManager.GetPeerById(peerId);
                if (peer == null) {
                    logger.LogWarning(string.Format("Peer {0} not found.", peerId));
                    return false;
                }

                NetDataWriter writer = new NetDataWriter();
                // Writes the string in LiteNetLib's length-prefixed form, so the receiver reads it
                // with GetString.
                writer.Put(data);

                peer.Send(writer, channel, DeliveryMethod.ReliableOrdered);
                return true;
            } catch (Exception e) {
                logger.LogException(e);
                return false;
            }
        }

        /// <summary> 
        /// Non-blocking, poll as often as possible.
        /// </summary> 
        public void PollEvents() {
            // All listener callbacks run here, on the calling thread; before Start this does
            // nothing.
            if (netManager != null) {
                netManager.PollEvents();
            }
        }

        /// <summary>
        /// Calling it repeatedly has no effect. An exception from the manager is logged, and
        /// netManager is still cleared.
        /// </summary>
        public void Stop() {
            if (netManager == null) {
                return;
            }

            try {
                netManager.Stop();
            } catch (Exception e) {
                logger.LogException(e);
            }
            netManager = null;
        }

        private void OnConnectionRequest(ConnectionRequest request) {
            if (netManager == null) {
                logger.LogNotReady();
                request.Reject();
                return;
            }

            // A request is considered only while fewer than maxPlayerCount peers are connected.
            // With maxPlayerCount 4, a fourth peer is still considered, and a fifth request is
            // rejected here.
            if (netManager.ConnectedPeersCount < maxPlayerCount) {
                // Returns null when the request's key does not equal connectionKey.
                if (request.AcceptIfKey(connectionKey) != null) {
                    if (logVerbosity >= 1) {
                        logger.LogInfo(string.Format("Accepted request from {0}.", request.RemoteEndPoint));
                    }
                    return;
                }

                logger.LogError(string.Format("Rejected request from {0}.", request.RemoteEndPoint));
            } else {
                logger.LogWarning(string.Format("No room for more connections {0}.", request.RemoteEndPoint));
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
            // Unconnected messages and network errors are only logged as unhandled.
            logger.LogUnhandled();
        }

        private void OnNetworkLatencyUpdate(NetPeer peer, int latency) {
            // Do nothing with it.
        }

        private void OnNetworkError(IPEndPoint endPoint, SocketError socketError) {
            logger.LogUnhandled();
        }
    }
}
