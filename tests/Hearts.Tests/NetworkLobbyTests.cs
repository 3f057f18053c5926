using Game;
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
    }
}
