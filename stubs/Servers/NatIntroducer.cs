// Stand-in for the NAT introducer (UDP 50010): the game's own NatPunchServer pairs the host and the
// joiner of a lobby game by the connection text both send, and introduces each to the other.
using System;
using System.Threading;
using Game;

namespace Servers
{
    public sealed class NatIntroducer : IDisposable
    {
        private readonly NatPunchServer server = new NatPunchServer();

        private Thread thread;

        private volatile bool stopping;

        public bool Start()
        {
            if (!server.Start(NetworkMessages.ServerPort))
            {
                return false;
            }
            thread = new Thread(Run) { IsBackground = true, Name = "NatIntroducer" };
            thread.Start();
            return true;
        }

        private void Run()
        {
            while (!stopping)
            {
                server.Update();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            stopping = true;
            thread?.Join();
            server.Stop();
        }
    }
}
