using System;
using System.Collections.Generic;
using System.Threading;
using CardsCore;
using Game;
using LiteNetLib;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// Two peers of the game's own network code over loopback (127.0.0.1 only).
    /// </summary>
    public class NetworkTests
    {
        private const string Key = "HeartsTestKey";

        internal static bool PollUntil(Func<bool> done, Action poll)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(5);
            while (DateTime.UtcNow < until)
            {
                poll();
                if (done())
                {
                    return true;
                }
                Thread.Sleep(5);
            }
            return false;
        }

        private static byte[] Packet<T>(T message, byte type) where T : new()
        {
            return NetworkMessages.ToBytes(NetworkMessages.BuildPacket(message, type, NetworkMessages.CompressionMethod.Encrypted));
        }

        private static T Read<T>(byte[] bytes) where T : class, new()
        {
            return NetworkMessages.DeserializeObject<T>(NetworkMessages.ParsePacket(bytes).Body);
        }

        [Fact]
        public void ClientAndServerCarryAChatLineAndACardPlayedBothWays()
        {
            NetServer server = new NetServer("host", 4);
            NetClient client = new NetClient("player", 4);
            List<byte[]> atServer = new List<byte[]>();
            List<byte[]> atClient = new List<byte[]>();
            NetPeer serverSide = null;
            server.PeerConnectedCallback = peer => serverSide = peer;
            server.NetworkReceiveCallback = (peer, reader, channel, method) => atServer.Add(reader.GetRemainingBytes());
            client.NetworkReceiveCallback = (peer, reader, channel, method) => atClient.Add(reader.GetRemainingBytes());
            try
            {
                Assert.True(server.Start(0, Key));
                Assert.True(client.Start(null, false));
                NetPeer clientSide = client.Connect("127.0.0.1", (ushort)server.GetTransport().LocalPort, Key);
                Assert.True(PollUntil(() => serverSide != null && client.IsPeerConnected(clientSide), () => { server.PollEvents(); client.PollEvents2(); }));

                NetworkMessages.PlayerMessage chat = new NetworkMessages.PlayerMessage { Text = "Good game!", Status = 1 };
                Assert.True(client.SendData(clientSide, Packet(chat, 110)));
                ProtocolHelper.CardPlay card = new ProtocolHelper.CardPlay { Turn = 3, Seat = 2, Card = new CardBasic(Cards.Suit.Hearts, Cards.Rank.Unset + 5) };
                Assert.True(server.SendToPeer(serverSide, Packet(card, (byte)ProtocolHelper.MessageType.Message11)));
                Assert.True(PollUntil(() => atServer.Count > 0 && atClient.Count > 0, () => { server.PollEvents(); client.PollEvents2(); }));

                Assert.Equal("Good game!", Read<NetworkMessages.PlayerMessage>(atServer[0]).Text);
                Assert.Equal(110, NetworkMessages.ParsePacket(atServer[0]).Priority);
                ProtocolHelper.CardPlay got = Read<ProtocolHelper.CardPlay>(atClient[0]);
                Assert.Equal(2, got.Seat);
                Assert.Equal(Cards.Suit.Hearts, got.Card.Suit);
                Assert.Equal(card.Card.Rank, got.Card.Rank);
            }
            finally
            {
                client.Stop();
                server.Stop();
            }
        }

        [Fact]
        public void ServerRefusesAPlayerWithAnotherProtocolKey()
        {
            NetServer server = new NetServer("host", 4);
            NetClient client = new NetClient("player", 4);
            DisconnectReason? reason = null;
            bool connected = false;
            server.PeerConnectedCallback = peer => connected = true;
            client.PeerDisconnectedCallback = (peer, info) => reason = info.Reason;
            try
            {
                Assert.True(server.Start(0, Key));
                Assert.True(client.Start(null, false));
                client.Connect("127.0.0.1", (ushort)server.GetTransport().LocalPort, Key + "-old");
                Assert.True(PollUntil(() => reason.HasValue, () => { server.PollEvents(); client.PollEvents2(); }));
                Assert.Equal(DisconnectReason.ConnectionRejected, reason);
                Assert.False(connected);
            }
            finally
            {
                client.Stop();
                server.Stop();
            }
        }

        [Fact]
        public void ServerNoticesAPlayerThatGoesAway()
        {
            NetServer server = new NetServer("host", 4);
            NetClient client = new NetClient("player", 4);
            NetPeer serverSide = null;
            bool gone = false;
            server.PeerConnectedCallback = peer => serverSide = peer;
            server.PeerDisconnectedCallback = (peer, info) => gone = peer == serverSide;
            try
            {
                Assert.True(server.Start(0, Key));
                Assert.True(client.Start(null, false));
                client.Connect("127.0.0.1", (ushort)server.GetTransport().LocalPort, Key);
                Assert.True(PollUntil(() => serverSide != null, () => { server.PollEvents(); client.PollEvents2(); }));
                Assert.True(client.Disconnect());
                Assert.True(PollUntil(() => gone, () => { server.PollEvents(); client.PollEvents2(); }));
            }
            finally
            {
                client.Stop();
                server.Stop();
            }
        }
    }
}
