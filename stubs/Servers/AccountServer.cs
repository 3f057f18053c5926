// Stand-in for the account server (TCP 8120). Not written yet: it starts nothing.
using System;

namespace Servers
{
    public sealed class AccountServer : IDisposable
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
