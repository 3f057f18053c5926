// Stand-in for the NAT introducer (UDP 50010). Not written yet: it starts nothing.
using System;

namespace Servers
{
    public sealed class NatIntroducer : IDisposable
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
