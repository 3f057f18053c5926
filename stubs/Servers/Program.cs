// Stand-in for the game's servers, which are not on this machine: starts the account server (TCP 8120),
// the lobby (UDP 2996), the NAT introducer (UDP 50010) and the web scripts (HTTP 8080) on this machine,
// and runs until it is stopped (Ctrl+C). The program reaches them when HEARTS_SERVER names this machine.
using System;
using System.Threading;

namespace Servers
{
    static class Program
    {
        static int Main(string[] args)
        {
            using (StandInServers servers = new StandInServers())
            {
                if (!servers.Start())
                {
                    return 1;
                }
                Console.WriteLine("Stand-in servers running: account TCP 8120, lobby UDP 2996, NAT introduction UDP 50010, web scripts HTTP 8080. Ctrl+C stops them.");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
                stop.WaitOne();
            }
            return 0;
        }
    }
}
