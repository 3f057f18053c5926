/*
 * Converts ushort values between host and big-endian network order by passing them through short
 * for IPAddress's conversions; on a little-endian host, 0x1234 becomes 0x3412.
 */
namespace Game {
    public static class NetworkOrderExtensions {
        public static ushort ToNetworkOrder(this ushort value) {
            return (ushort)System.Net.IPAddress.HostToNetworkOrder((short)value);
        }

        public static ushort ToHostOrder(this ushort value) {
            return (ushort)System.Net.IPAddress.NetworkToHostOrder((short)value);
        }
    }
}
