using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Account
{
    /// <summary>STUN client (RFC 5389 Binding request over UDP) that finds our public address.</summary>
    public static class StunClient
    {
        private const ushort BindingRequest = 0x0001;
        private const ushort BindingResponse = 0x0101;
        private const ushort MappedAddress = 0x0001;
        private const ushort XorMappedAddress = 0x0020;
        private const uint MagicCookie = 0x2112A442;

        /// <summary>Asks the STUN server through socket (already bound); UdpBlocked when no usable answer comes.</summary>
        public static StunResult A(string host, int port, Socket socket)
        {
            byte[] request = new byte[20];
            Put16(request, 0, BindingRequest);
            Put32(request, 4, MagicCookie);
            RandomNumberGenerator.Fill(request.AsSpan(8, 12));
            byte[] answer = new byte[512];
            try
            {
                IPEndPoint server = new IPEndPoint(Dns.GetHostAddresses(host)[0], port);
                socket.ReceiveTimeout = 3000;
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    socket.SendTo(request, server);
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int length = socket.ReceiveFrom(answer, ref from);
                    IPEndPoint mapped = Parse(answer, length, request);
                    if (mapped != null)
                    {
                        bool open = mapped.Equals(socket.LocalEndPoint);
                        return new StunResult(open ? StunResult.NetType.OpenInternet : StunResult.NetType.BehindNat, mapped);
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Utilities.Log2.LogWarn("STUN> " + e.Message);
            }
            return new StunResult(StunResult.NetType.UdpBlocked, null);
        }

        /// <summary>The mapped address of a Binding response to request; null for any other packet.</summary>
        public static IPEndPoint Parse(byte[] data, int length, byte[] request)
        {
            if (length < 20 || Get16(data, 0) != BindingResponse || !data.AsSpan(4, 16).SequenceEqual(request.AsSpan(4, 16))) return null;
            int end = Math.Min(length, 20 + Get16(data, 2));
            for (int at = 20; at + 4 <= end;)
            {
                ushort type = Get16(data, at);
                int size = Get16(data, at + 2);
                if ((type == XorMappedAddress || type == MappedAddress) && size >= 8 && data[at + 5] == 0x01 && at + 12 <= end)
                {
                    int mappedPort = Get16(data, at + 6);
                    byte[] address = data.AsSpan(at + 8, 4).ToArray();
                    if (type == XorMappedAddress)
                    {
                        mappedPort ^= (int)(MagicCookie >> 16);
                        for (int i = 0; i < 4; i++) address[i] ^= data[4 + i];
                    }
                    return new IPEndPoint(new IPAddress(address), mappedPort);
                }
                at += 4 + (size + 3) / 4 * 4;
            }
            return null;
        }

        private static ushort Get16(byte[] data, int at) => (ushort)(data[at] << 8 | data[at + 1]);

        private static void Put16(byte[] data, int at, ushort value)
        {
            data[at] = (byte)(value >> 8);
            data[at + 1] = (byte)value;
        }

        private static void Put32(byte[] data, int at, uint value)
        {
            Put16(data, at, (ushort)(value >> 16));
            Put16(data, at + 2, (ushort)value);
        }
    }
}
