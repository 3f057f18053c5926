using System.Net;

namespace Account
{
    /// <summary>The answer of a STUN server: what kind of network we are on and our public address.</summary>
    public class StunResult
    {
        public enum NetType
        {
            UdpBlocked,
            OpenInternet,
            BehindNat
        }

        private readonly NetType netType;
        private readonly IPEndPoint publicEndPoint;

        public StunResult(NetType netType, IPEndPoint publicEndPoint)
        {
            this.netType = netType;
            this.publicEndPoint = publicEndPoint;
        }

        public NetType A() => netType;

        public IPEndPoint a() => publicEndPoint;
    }
}
