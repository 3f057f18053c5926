using Utilities;

namespace Game
{
    /// <summary>
    /// Stand-in for the router port mapping (UPnP) that the network options open at login and close
    /// on exit: no UPnP package is served here, so the game never maps a port and there is no
    /// mapping to close. The game still runs through it on exit (MultiplayerSession2.SetDebugMode).
    /// </summary>
    public static class PortMapper
    {
        public struct PortMapResult
        {
            public ushort InternalPort;

            public ushort ExternalPort;

            public bool IsUdp;

            public bool Success;
        }

        /// <summary>
        /// Closes the game's port mappings when remove is set: with no UPnP there are none, which is
        /// logged.
        /// </summary>
        public static void RemoveMappings(bool remove)
        {
            if (remove)
            {
                Log2.LogStep("No router port mappings to close (no UPnP).");
            }
        }
    }
}
