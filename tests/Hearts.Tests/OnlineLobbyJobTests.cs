using System;
using System.Collections.Generic;
using System.Threading;
using Game;
using Servers;
using Xunit;
using Client = Hearts.Tests.NetworkStandInLobbyTests.Client;

namespace Hearts.Tests
{
    /// <summary>
    /// The online lobby's jobs as a player meets them: a join the host takes a while to accept.
    /// </summary>
    public class OnlineLobbyJobTests
    {
        /// <summary>
        /// Bob asks to join Alice's game and Alice accepts only 20 s later, as a host who reads
        /// the request first: Bob is still waiting in her listed game, and both then have the
        /// game with its two players.
        /// </summary>
        [Fact]
        public void AJoinTheHostAcceptsTwentySecondsLaterGetsThePlayer()
        {
            string before = Environment.GetEnvironmentVariable("HEARTS_SERVER");
            Environment.SetEnvironmentVariable("HEARTS_SERVER", "127.0.0.1");
            List<MultiplayerSession.ClientEvent> hostEvents = new List<MultiplayerSession.ClientEvent>();
            try
            {
                using (LobbyServer server = new LobbyServer())
                using (NatIntroducer introducer = new NatIntroducer())
                {
                    Assert.True(server.Start() && introducer.Start());
                    using (Client alice = new Client("Alice", 5))
                    using (Client bob = new Client("Bob", 6))
                    {
                        alice.Session.SetClientEventHandler(hostEvents.Add);
                        Assert.True(NetworkStandInLobbyTests.Run(() => alice.Sees("Bob") && bob.Sees("Alice"), alice, bob));
                        alice.Session.GetLobbyStateInfo().WantCreateGame = true;
                        Assert.True(NetworkStandInLobbyTests.Run(() => bob.Session.GetLobbyGameCountValue() == 1, alice, bob));
                        bob.Session.GetLobbyStateInfo().JoinGameNumber = 0;
                        bob.Session.GetLobbyStateInfo().WantJoinGame = true;
                        DateTime until = DateTime.UtcNow.AddSeconds(20);
                        Assert.True(NetworkStandInLobbyTests.Run(() => hostEvents.Contains(MultiplayerSession.ClientEvent.JoinRequestSent), alice, bob));
                        while (DateTime.UtcNow < until)
                        {
                            alice.Poll();
                            bob.Poll();
                            Thread.Sleep(20);
                        }
                        Assert.True(bob.Session.GetLobbyStateInfo().IsJoiningGame);
                        alice.Session.AnswerJoinRequest(true, false);
                        Assert.True(NetworkStandInLobbyTests.Run(() => alice.Session.GetLobbyGameCount() == 2 && bob.Session.GetLobbyGameData()?.Players.Count == 2, alice, bob));
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("HEARTS_SERVER", before);
            }
        }
    }
}
