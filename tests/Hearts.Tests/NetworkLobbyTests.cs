using System.Net;
using System.Net.Sockets;
using Game;
using LiteNetLib;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// The lobby's join protocol rules, checked on one session without any server.
    /// </summary>
    public class NetworkLobbyTests
    {
        private static MultiplayerSession Joining(NetworkMessages.PlayerId host)
        {
            MultiplayerSession session = new MultiplayerSession("Test");
            session.UserInfo = new MultiplayerSession2.UserInfo
            {
                NetProgramName = "Hearts",
                LoginVersion = 1f,
                Room = new NetworkMessages.Room("Hearts")
            };
            session.GetLobbyStateInfo().JoinClient = new MultiplayerSession.JoinClientState
            {
                HostId = host,
                Step = MultiplayerSession.JoinClientStep.WaitingForConnection
            };
            return session;
        }

        // The wire format of a connection text: program~version~room~host~joiner.
        private static string Text(string program, NetworkMessages.PlayerId host, MultiplayerSession session)
        {
            return string.Format("{0}~{1}~{2}~{3}~{4}", program, session.UserInfo.LoginVersion, session.UserInfo.Room, host, session.GetLoginId());
        }

        [Fact]
        public void AJoinerTakesOnlyTheConnectionOfItsOwnHostAndProgram()
        {
            NetworkMessages.PlayerId host = new NetworkMessages.PlayerId(1, 20);
            MultiplayerSession session = Joining(host);
            PeerHelper.PeerAddress from = new PeerHelper.PeerAddress("127.0.0.1", 9050);

            Assert.True(session.OnConnectionRequest(from, Text("Hearts", host, session)));
            Assert.False(session.OnConnectionRequest(from, Text("Spades", host, session)));
            Assert.False(session.OnConnectionRequest(from, Text("Hearts", new NetworkMessages.PlayerId(1, 21), session)));
        }

        /// <summary>
        /// The online server (a stand-in on 127.0.0.1 at the game's server port) answers the login
        /// of this version with "version too old" (LOGIN_REJECTED, Secondary): the session says so.
        /// </summary>
        [Fact]
        public void TheServerRefusingThisVersionIsReportedAsTooOld()
        {
            const ushort userId = 7;
            NetServer server = new NetServer("lobby", 4);
            server.NetworkReceiveCallback = (peer, reader, channel, method) =>
            {
                NetworkMessages.NetworkPacket packet = NetworkMessages.ParsePacket(reader.GetRemainingBytes());
                if (packet.Id == NetworkMessages.MessageId.Id70)
                {
                    server.SendToPeer(peer, NetworkMessages.Serialize(NetworkMessages.MessageId.Id71, new NetworkMessages.TableIndex { TableIndex2 = NetworkMessages.ToNetworkOrder(userId) }, NetworkMessages.CompressionMethod.Unreliable));
                }
                else if (packet.Id == NetworkMessages.MessageId.Id72)
                {
                    server.SendToPeer(peer, NetworkMessages.Serialize(NetworkMessages.MessageId.Id74, new NetworkMessages.UserRoomEntry { UserId2 = NetworkMessages.ToNetworkOrder(userId), Role = NetworkMessages.UserRole.Secondary, RoomCode = "3.30" }, NetworkMessages.CompressionMethod.Unreliable));
                }
            };
            ClientSession table = new ClientSession(null, null, null, null, null, null, null, null, null, null);
            MultiplayerSession session = new MultiplayerSession("Test");
            session.SetSocketFactory(() => table.h());
            session.UserInfo = new MultiplayerSession2.UserInfo
            {
                Setup = true,
                NetProgramName = "Hearts",
                LoginVersion = 3.22f,
                Room = new NetworkMessages.Room("Hearts"),
                UserName = "Alice",
                UserCountryCode = "GB",
                UserId = userId,
                LocalPortNum = NetworkStandInLobbyTests.FreePort(),
                ServerIPHolder = new Engine.StringHolder("127.0.0.1")
            };
            try
            {
                Assert.True(server.Start(2996, NetworkMessages.ConnectionKey));
                session.StartLoginSequence();
                bool done = false;
                bool ok = true;
                Assert.True(NetworkTests.PollUntil(() => done, () => { server.PollEvents(); ok = session.RunLoginStep(out done); }));
                Assert.False(ok);
                Assert.True(session.VersionTooOld);
                Assert.Equal("3.30", session.LatestVersionText);
            }
            finally
            {
                table.h().Destroy();
                server.Stop();
            }
        }
    }
}
