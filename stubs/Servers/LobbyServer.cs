// Stand-in for the lobby server (UDP 2996). Not written yet: it starts nothing.
using System;

namespace Servers
{
    public sealed class LobbyServer : IDisposable
    {
        public bool Start()
        {
            return true;
        }

        public void Dispose()
        {
        }
    }
}
