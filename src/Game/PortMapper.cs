using System.Collections.Generic;
using Utilities;

namespace Game
{
    /// <summary>
    /// Keeps the router port mappings the game has opened so they can be closed again on exit.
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

        private static readonly List<PortMapResult> mappings = new List<PortMapResult>();

        /// <summary>
        /// Forgets the mappings; with remove set they are closed (logged) first.
        /// </summary>
        public static void RemoveMappings(bool remove)
        {
            lock (mappings)
            {
                if (remove)
                {
                    foreach (PortMapResult mapping in mappings)
                    {
                        Log2.LogStep("Closing port mapping " + mapping.ExternalPort + " -> " + mapping.InternalPort + ".");
                    }
                }
                mappings.Clear();
            }
        }
    }
}
