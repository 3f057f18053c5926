// Stand-in for the web scripts (HTTP 8080). Not written yet: it starts nothing.
using System;

namespace Servers
{
    public sealed class WebScripts : IDisposable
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
