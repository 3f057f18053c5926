// Stand-in for the game's servers: the four parts together, as the stand-in program and the tests start them.
using System;

namespace Servers
{
    public sealed class StandInServers : IDisposable
    {
        public readonly AccountServer Account = new AccountServer();
        public readonly LobbyServer Lobby = new LobbyServer();
        public readonly NatIntroducer Introducer = new NatIntroducer();
        public readonly WebScripts Web = new WebScripts();

        public bool Start()
        {
            bool started = Account.Start() & Lobby.Start() & Introducer.Start() & Web.Start();
            if (!started)
            {
                Console.Error.WriteLine("A stand-in server could not start (is its port taken?).");
            }
            return started;
        }

        public void Dispose()
        {
            Web.Dispose();
            Introducer.Dispose();
            Lobby.Dispose();
            Account.Dispose();
        }
    }
}
