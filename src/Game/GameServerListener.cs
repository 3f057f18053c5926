using System;
using App.Core;
using LiteNetLib;
using Utilities;

namespace Game
{
    /// <summary>
    /// The lobby's connection to the online server: it connects out to the server and hands the
    /// server's answers, packets and disconnects to the lobby session.
    /// </summary>
    public class GameServerListener : PeerHelper.MultiplayerClientBase
    {
        private readonly MultiplayerSession session;

        public GameServerListener(MultiplayerSession session, string name, int maxConnections, sbyte logLevel, sbyte printLevel, Logger2.LogSink sink) : base(name, (ushort)maxConnections, logLevel, printLevel, sink)
        {
            this.session = session;
            OnConnectionRequest = (address, key) => false;
            OnConnected = (peer, address) => this.session?.OnConnectionResponse(true, peer, address);
            OnDisconnected = OnServerDisconnected;
            OnPacketReceived = OnServerPacket;
        }

        /// <summary>
        /// Starts connecting to the server at the address with the connection key; the answer comes
        /// through OnConnectionResponse.
        /// </summary>
        public bool A(PeerHelper.PeerAddress server, string key, string label)
        {
            if (!IsRunning() || server == null || !server.IsValid(null))
            {
                Log2.LogStep("Cannot connect to " + server + ".");
                return false;
            }

            try
            {
                NetPeer peer = GetNetManager().Connect(server.Ip, server.Port, key);
                if (peer == null)
                {
                    return false;
                }
                peer.Tag = label;
                return true;
            }
            catch (Exception e)
            {
                Log2.LogException(e);
                return false;
            }
        }

        private void OnServerDisconnected(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, byte[] data)
        {
            NetworkMessages.DisconnectInfo2 reason = data != null ? DataHelpers.DeserializeProto<NetworkMessages.DisconnectInfo2>(data, false) : null;
            session?.OnServerDisconnected(peer, address, reason);
        }

        private void OnServerPacket(PeerHelper.PeerRef peer, PeerHelper.PacketBuffer buffer, byte channel)
        {
            NetworkMessages.NetworkPacket packet = NetworkMessages.ParsePacket(buffer);
            if (packet != null)
            {
                session?.OnLobbyServerMessage(peer, packet);
            }
        }
    }
}
