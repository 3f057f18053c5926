using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using App.Core;
using static App.Core.ByteArrays;
using Utilities;
using LiteNetLib;
using LiteNetLib.Utils;
using ProtoBuf;

namespace Game
{
    /// <summary>
    /// General multiplayer utilities.
    /// </summary>
    public static partial class PeerHelper
    {
    /////////////////////////////////////////////////////////
    // Helper methods
    /////////////////////////////////////////////////////////

        /// <summary>
        /// Clear the peer reference.
        /// </summary>
        /// <param name="peerRef">The peer reference to clear.</param>
        public static void ClearPeer(PeerHelper.PeerRef peerRef, bool inPrint = false) {
            if (peerRef == null) {
                Log2.LogNoteD();
                return;
            }

            peerRef.Clear();
        }

        /// <summary>
        /// Whether the peer slot holds a peer that is set up.
        /// </summary>
        /// <param name="slot">The peer slot.</param>
        /// <param name="inPrint">True if we're printing text.</param>
        public static bool IsPeerReady(PeerHelper.PeerSlot slot, bool inPrint = true) {
            if (slot == null) {
                if (inPrint)
                    Log2.LogNoteD();
                return false;
            }

            // IsReady logs its own reason, so no extra message is written here.
            if (!slot.IsReady())
                return false;

            // Peer ids of 0 or less are treated as not set up, even when the slot itself reports
            // ready.
            if (slot.GetPeer().Id <= 0) {
                Log2.LogCritical("Peer is not setup.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Whether the peer reference holds a peer.
        /// </summary>
        /// <param name="peerRef">The peer reference.</param>
        public static bool HasPeer(PeerHelper.PeerRef peerRef) {
            // A null reference counts as having no peer.
            return peerRef?.HasPeerObject() ?? false;
        }

        public static void A(PeerHelper.PeerAddress address, string ip) {
            address.Ip = ip;
        }

        public static void A(PeerHelper.PeerAddress address, ushort port, bool inPrint) {
            address.Port = port;
        }

        /// <summary>
        /// Whether the IP is empty.
        /// </summary>
        /// <param name="ip">The IP to check.</param>
        /// <param name="inPrint">True if we're printing text.</param>
        public static bool IsEmptyIp(string ip, bool inPrint = false) {
            if (StringUtil.IsEmpty(ip)) {
                if (inPrint)
                    Log2.LogStep("IP is empty.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the address of the peer in the peer slot.
        /// </summary>
        /// <param name="slot">The peer slot.</param>
        /// <returns>The address (empty on failure).</returns>
        public static PeerHelper.PeerAddress GetPeerAddress(PeerHelper.PeerSlot slot) {
            if (slot == null) {
                Log2.LogNoteD();
                return new PeerHelper.PeerAddress();
            }

            // A slot that is not ready yields an empty address with a null Ip and port 0, never
            // null.
            if (!slot.IsReady()) {
                Log2.LogStep("Peer is not ok.");
                return new PeerHelper.PeerAddress();
            }

            IPEndPoint endPoint = slot.GetPeer();
            if (endPoint == null) {
                Log2.LogStep("No endpoint.");
                return new PeerHelper.PeerAddress();
            }

            return new PeerHelper.PeerAddress(endPoint);
        }

    /////////////////////////////////////////////////////////
    // PeerAddress
    /////////////////////////////////////////////////////////

        /// <summary>
        /// A serializable address containing an IP-address and a port.
        /// </summary>
        [ProtoContract]
        public partial class PeerAddress
        {
        /////////////////////////////////////////////////////////
        // Constants
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Fixed expected size of serialized IPAndPort instances.
            /// </summary>
            public const int SerializedSize = 66;

        /////////////////////////////////////////////////////////
        // Member data
        /////////////////////////////////////////////////////////

            /// <summary>
            /// The IP-address. This should be in the form 'aaa.bbb.ccc.ddd'.
            /// </summary>
            [ProtoMember(1)]
            public string Ip;

            /// <summary>
            /// The port number.
            /// </summary>
            [ProtoMember(2)]
            public ushort Port;


        /////////////////////////////////////////////////////////
        // Constructor methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Construct a default (empty) Add class.
            /// </summary>
            public PeerAddress() {
            }

            /// <summary>
            /// Construct an Add class from separate IPAddress and Port variables.
            /// </summary>
            /// <param name="address">The IP-address.</param>
            /// <param name="port">The port.</param>
            public PeerAddress(string address, ushort port) {
                this.Ip = address;
                this.Port = port;
            }

            /// <summary>
            /// Construct an Add class from a string representation containing an
            /// IPAndPort string such as "127.0.0.1:12345".
            /// </summary>
            /// <param name="address">The string containing the IP and port.</param>
            /// <param name="inPrint">True if we're printing text.</param>
            public PeerAddress(string address, bool inPrint = true) {
                if (StringUtil.IsEmpty(address)) {
                    if (inPrint)
                        Log2.LogStep("No IP.");
                    return;
                }

                // On a parse failure Ip stays null and Port stays 0, so the result fails IsValid
                // and IsWellFormed.
                if (!TryParseEndpoint(address, out this.Ip, out this.Port))
                    return;
            }

            /// <summary>
            /// Construct an Add class from a peer reference.
            /// </summary>
            /// <param name="netPeerId">The peer reference.</param>
            public PeerAddress(PeerHelper.PeerRef netPeerId, bool inPrint = true) {
                if (netPeerId == null) {
                    if (inPrint)
                        Log2.LogNoteD();
                    return;
                }

                if (!netPeerId.HasPeerObject()) {
                    Log2.LogStep("Bad peer id.");
                    return;
                }

                NetPeer netPeer = netPeerId.GetNetPeer();
                if (netPeer == null) {
                    Log2.LogStep("No peer.");
                    return;
                }

                // Ip and Port are only filled through SetFromEndPoint, which resets them before
                // checking the endpoint.
                this.SetFromEndPoint(netPeer);
            }

            /// <summary>
            /// Construct an Add class from a peer reference connected to the multiplayer base.
            /// </summary>
            /// <param name="mpBase">The multiplayer base.</param>
            /// <param name="netPeerId">The peer reference.</param>
            public PeerAddress(PeerHelper.MultiplayerClientBase mpBase, PeerHelper.PeerRef netPeerId) {
                if (mpBase == null) {
                    Log2.LogStep("No peer.");
                    return;
                }

                if (netPeerId == null) {
                    Log2.LogStep("No peer id.");
                    return;
                }

                // The peer is found by scanning the connected list, so a peer that is set but not
                // connected produces an empty address.
                List<NetPeer> netPeerList = mpBase.GetNetManager().ConnectedPeerList;
                if (netPeerList == null || netPeerList.Count == 0) {
                    Log2.LogStep("No connected peers");
                    return;
                }

                foreach (NetPeer netPeer in netPeerList) {
                    // The match is by NetPeer reference identity, not by peer id.
                    if (!netPeerId.IsSameNetPeer(netPeer))
                        continue;


                    this.SetFromEndPoint(netPeer);
                    return;
                }

                Log2.LogStep(string.Format("Peer id {0} is not connected.", netPeerId));
            }

            /// <summary>
            /// Split an IP and port string into its IP and port.
            /// </summary>
            /// <param name="sourceStr">The IP and port string.</param>
            public static bool TryParseEndpoint(
                string sourceStr,
                out string ip,
                out ushort port) {

                // Both outputs are reset first, so the caller sees null and 0 on every failure
                // path.
                ip = null;
                port = 0;

                try {
                    // A null source string throws here. The catch turns that into a logged false.
                    string[] addAndPortTokens = sourceStr.Split(':');

                    if (addAndPortTokens == null || addAndPortTokens.Length == 0) {
                        Log2.LogNoteH();
                        return false;
                    }

                    // More than one colon is rejected, so IPv6 text cannot be parsed here. Use
                    // ParseEndpoint for that.
                    if (addAndPortTokens.Length > 2) {
                        Log2.LogStep("Bad ip and port string:  " + sourceStr);
                        return false;
                    }

                    if (addAndPortTokens.Length == 2) {
                        if (!ushort.TryParse(addAndPortTokens[1], out port)) {
                            Log2.LogStep("Bad port in ip and port string: " + sourceStr);
                            port = 0;
                            return false;
                        }
                    }

                    // The IP token is not validated here. IsWellFormed performs that check.
                    ip = addAndPortTokens[0];
                    return true;
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                    ip = null;
                    port = 0;
                    return false;
                }
            }

            /// <summary>
            /// Construct an Add class from an EndPoint item.
            /// </summary>
            /// <param name="endPoint">The EndPoint item.</param>
            public PeerAddress(PeerHelper.PeerAddress other, bool inPrint = true) {
                this.Ip = other?.Ip;
                this.Port = other?.Port ?? 0;
            }

            public PeerAddress(IPEndPoint endPoint) {
                this.SetFromEndPoint(endPoint);
            }

            /// <summary>
            /// Construct an Add class from a peer slot.
            /// </summary>
            /// <param name="request">The peer slot.</param>
            public PeerAddress(PeerHelper.PeerSlot request) {
                if (request == null) {
                    Log2.LogNoteD();
                    return;
                }

                if (!request.IsReady()) {
                    Log2.LogNoteR();
                    return;
                }

                this.SetFromEndPoint(request.GetPeer());
            }

            /// <summary>
            /// Construct an Add class from a normal NetPeer item.
            /// </summary>
            /// <param name="peer">The NetPeer item.</param>
            public PeerAddress(NetPeer peer) {
                if (peer == null) {
                    Log2.LogNoteD();
                    return;
                }

                this.SetFromEndPoint(peer);
            }

            /// <summary>
            /// Initialize an Address class to have the same content as in the endpoint instance.
            /// </summary>
            private bool SetFromEndPoint(IPEndPoint endPoint) {
                // The fields are reset first, so a failed conversion never leaves values from an
                // earlier address behind.
                this.Ip = null;
                this.Port = 0;

                if (endPoint == null) {
                    Log2.LogNoteD();
                    return false;
                }

                if (endPoint.Address == null) {
                    Log2.LogStep("No address in endpoint.");
                    return false;
                }

                // IPv6 and other address families are still accepted. They are only logged as
                // hints.
                if (endPoint.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                    Log2.LogHint("IPV6 address.");
                else if (endPoint.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                    Log2.LogHint("Address family is: " + endPoint.Address.AddressFamily.ToString());

                // The IP is stored before the port checks, so a rejected port still leaves Ip set
                // and Port at 0.
                this.Ip = endPoint.Address.ToString();

                if (endPoint.Port < 0) {
                    Log2.LogStep("Bad port: " + endPoint.Port.ToString());
                    return false;
                }

                if (endPoint.Port > 65535) {
                    Log2.LogStep("Port too large: " + endPoint.Port.ToString());
                    return false;
                }

                // The range checks above make this cast lossless. A valid port is 0 to 65535.
                this.Port = (ushort)endPoint.Port;
                return true;
            }

        /////////////////////////////////////////////////////////
        // Get methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Whether the IP and port values are ok.
            /// </summary>
            public bool IsValid(int? maxIPLength = null) {
                // Port 0 counts as invalid, so addresses parsed without a port fail this check.
                if (this.Port <= 0)
                    return false;
                if (StringUtil.IsEmpty(this.Ip))
                    return false;

                if (maxIPLength.HasValue) {
                    if (Ip.Length > maxIPLength) {
                        Log2.LogStep("IP too long: " + Ip);
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Whether the IP is a private, non-external IP-address.
            /// </summary>
            public bool IsValidAddress(bool inPrint = true) {
                return IsPrivateIp(this.Ip, inPrint);
            }

            /// <summary>
            /// Whether the IP is a private, non-external IP-address.
            /// </summary>
            /// <param name="ip">The IP to check.</param>
            public static bool IsPrivateIp(string ip, bool inPrint = true) {
                if (ip == null || StringUtil.IsEmpty(ip))
                    return false;

                if (StringUtil.AreEqual(ip, "127.0.0.1") || StringUtil.AreEqual(ip, "127.0.1.1")) {
                    if (!inPrint)
                        return false;

                    return true;
                }

                if (ip.StartsWith("10."))
                    return true;

                for (int i = 16; i <= 31; i++) {
                    string startStr = "172." + i.ToString() + ".";
                    if (ip.StartsWith(startStr))
                        return true;
                }

                if (ip.StartsWith("192.168."))
                    return true;

                return false;
            }

            /// <summary>
            /// Whether the IP and port values are ok.
            /// </summary>
            public bool IsWellFormed() {
                if (StringUtil.IsEmpty(this.Ip))
                    return false;
                if (this.Port <= 0)
                    return false;
                if (StringUtil.AreEqual(this.Ip, "0.0.0.0"))
                    return false;

                int len = this.Ip.Length;

                if (len < 7)
                    return false;

                // A leading or trailing dot would otherwise produce an empty part that
                // int.TryParse rejects only later.
                if (this.Ip[0] == '.' || this.Ip[len - 1] == '.')
                    return false;

                // Check if we have anything other than '.' and digits.
                for (int i = 0; i < len; i++) {
                    if (this.Ip[i] == '.')
                        continue;

                    if (this.Ip[i] < '0' || this.Ip[i] > '9')
                        return false;
                }

                // The count starts at index 1 because index 0 was already checked not to be a dot.
                int dotCount = 0;
                for (int i = 1; i < len; i++) {
                    if (this.Ip[i] == '.')
                        dotCount++;
                }

                if (dotCount != 3)
                    return false;

                string[] ipParts = this.Ip.Split('.');
                if (ipParts == null || ipParts.Length != 4)
                    return false;

                // Each part must be 0 to 255. Leading zeros such as "010" still pass as 10.
                for (int i = 0; i < 4; i++) {
                    int ipValue;

                    if (!int.TryParse(ipParts[i], out ipValue))
                        return false;

                    if (ipValue < 0 || ipValue > 255)
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Whether the IP is the local IP.
            /// </summary>
            public bool IsLocalhost() {
                if (StringUtil.AreEqual(this.Ip, "127.0.0.1"))
                    return true;
                
                return false;
            }

            /// <summary>
            /// Set the port.
            /// </summary>
            /// <param name="port">Port to set.</param>
            public void SetPort(ushort port) {
                this.Port = port;
            }

            /// <summary>
            /// Get the port.
            /// </summary>
            /// <return>Port.</return>
            public ushort GetPort() {
                return this.Port;
            }

            /// <summary>
            /// Get the IP address.
            /// </summary>
            public string GetIp(int? maxLen = null) {
                // A null IP is returned as null without the length check.
                if (this.Ip == null)
                    return null;

                if (maxLen.HasValue) {
                    if (Ip.Length > maxLen.Value) {
                        Log2.LogStep("IP too long: " + Ip);
                        return null;
                    }
                }
                
                return this.Ip;
            }

            /// <summary>
            /// Does the address equal the Address instance?
            /// </summary>
            /// <param name="ip">IP to check..</param>
            /// <param name="port">Port to check.</param>
            public bool Matches(string ip, ushort port) {
                if (this.Port != port)
                    return false;

                return StringUtil.AreEqual(this.Ip, ip);
            }

            public bool EqualsAddress(PeerHelper.PeerAddress address) => this.Matches(address.Ip, address.Port);

            /// <summary>
            /// Whether the address equals the endpoint.
            /// </summary>
            /// <param name="address">Address to check..</param>
            public bool MatchesEndPoint(IPEndPoint address) {
                if (address == null)
                    return false;

                // The endpoint is converted the same way as in the constructor, so the comparison
                // uses the same string form of the IP.
                return this.EqualsAddress(new PeerHelper.PeerAddress(address));
            }

        /////////////////////////////////////////////////////////
        // Serialization
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Serialize the Add class into a array of bytes.
            /// </summary>
            /// <return>The array of bytes containg the serialized add class.</return>
            public byte[] Serialize() {
                // The writer's capacity is fixed at SerializedSize, so every serialized address
                // has the same length, whatever the IP text is.
                BinaryRecordWriter e = new BinaryRecordWriter(SerializedSize);
                // The IP is written into a 64-character field. This must match ReadString(64) in
                // Deserialize, and the two sizes must add up to SerializedSize.
                e.WriteString(this.Ip, 64);
                // The port follows the IP field. Changing this order breaks compatibility with
                // Deserialize.
                e.WriteUShort(this.Port);
                return e.ToArray();
            }

            /// <summary>
            /// Deserialize an Address class from an array of bytes.
            /// </summary>
            /// <param name="data">The serialized data.</param>
            public static PeerAddress Deserialize(byte[] data) {
                // Only buffers of exactly 66 bytes are accepted, so truncated or padded data
                // returns null before any read.
                if (data == null || data?.Length != SerializedSize) {
                    Log2.LogStep(string.Format("Bad data size ({0} not {1}.", data?.Length, SerializedSize));
                    return null;
                }

                BinaryRecordReader r = new BinaryRecordReader(data);
                // The fields are read in the same order they were written, IP first and then port.
                PeerAddress add = new PeerAddress() {
                    Ip = r.ReadString(64),
                    Port = r.ReadUShort()
                };

                // A reader error makes the whole result null, never a partly filled address.
                if (!r.IsOk())
                    return null;

                return add;
            }

        /////////////////////////////////////////////////////////
        // Get methods
        /////////////////////////////////////////////////////////

            public override string ToString() {
                // A missing IP prints as "|port", so the log still shows the port.
                if (this.Ip == null)
                    return string.Format("|{0}", Port);

                return string.Format("{0}|{1}", Ip, Port);
            }

        /////////////////////////////////////////////////////////
        // Operator methods
        /////////////////////////////////////////////////////////

            public static bool operator==(PeerAddress add1, PeerAddress add2) {
                // The casts to object avoid calling this operator recursively when checking for
                // null.
                if ((object)add1 == null && (object)add2 == null)
                    return true;
                if ((object)add1 == null || (object)add2 == null)
                    return false;

                return add1.EqualsAddress(add2);
            }

            public static bool operator!=(PeerAddress add1, PeerAddress add2) {
                if ((object)add1 == null && (object)add2 == null)
                    return false;
                if ((object)add1 == null || (object)add2 == null)
                    return true;

                return !add1.EqualsAddress(add2);
            }

            public override bool Equals(object rhsObj) {
                // The rhs must be non-null here, and the exact runtime type must match, so
                // subclasses never compare equal.
                if (rhsObj.GetType() != GetType())
                    return false;

                return this.EqualsAddress((PeerHelper.PeerAddress)rhsObj);
            }

            public override int GetHashCode() {
                // The hash combines the IP hash and the port. It requires Ip to be non-null, so
                // empty addresses should not be used as dictionary keys.
                return Ip.GetHashCode() * 10000 + Port;
            }
        }

/////////////////////////////////////////////////////////
// Multiplayer classes
/////////////////////////////////////////////////////////

        /// <summary>
        /// Multiplayer base for client and host.
        /// </summary>
        public abstract class MultiplayerClientBase
        {
        /////////////////////////////////////////////////////////
        // Member data
        /////////////////////////////////////////////////////////

            private string label;
            private ushort port;
            internal sbyte LogLevel;
            private bool useNat;

            private NetClient client;
            private sbyte printLevel;
            private Logger2.LogSink logSink;

            public Action<PeerHelper.PeerRef, PeerHelper.PeerAddress> OnConnected;
            public Action<PeerHelper.PeerRef, PeerHelper.PacketBuffer, byte> OnPacketReceived;
            public Func<PeerHelper.PeerAddress, string, bool> OnConnectionRequest;
            public Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, string> OnRejected;
            public Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, byte[]> OnBytesReceived;
            public Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, byte[]> OnDisconnected;

            internal Logger2 logger;

        /////////////////////////////////////////////////////////
        // Constructor methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Contruct a MPBase instance.
            /// </summary>
            /// <param name="preLogStr">The prepend string to use during log entries.</param>
            /// <param name="port">The port number.</param>
            /// <param name="logLevel">The log level.</param>
            /// <param name="printLevel">The print level of the client.</param>
            /// <param name="bhLogLevel">The log sink.</param>
            public MultiplayerClientBase(string preLogStr, ushort port, sbyte logLevel, sbyte printLevel, Logger2.LogSink bhLogLevel) {
                this.port = port;

                this.LogLevel = logLevel;
                this.printLevel = printLevel;
                this.logSink = bhLogLevel;

                this.logger = new Logger2(null, bhLogLevel, null, 0, false);

                // The logger must exist before SetLabel, because SetLabel sets the logger's
                // prefix.
                this.SetLabel(preLogStr);
                // Create uses the label, port, print level and sink stored above, so it has to
                // come after them.
                this.Create();
            }

        /////////////////////////////////////////////////////////
        // Methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Create the master message handler.
            /// </summary>
            public void Create() {
                // Create can be called again. It stops and releases the existing client first, so
                // there is never more than one NetClient per base.
                if (this.client != null) {
                    this.logger.LogWarning("Was already created.");
                    this.Destroy();
                }

                this.client = new NetClient(this.label, this.port, this.printLevel, this.logSink);

                // Callbacks are wired straight after construction, so events raised by Start
                // already reach the handlers below.
                this.SubscribeCallbacks();
            }

            /// <summary>
            /// Set the log prepend string.
            /// </summary>
            /// <param name="logPreStr">The prepend string to use during log entries.</param>
            public void SetLabel(string logPreStr) {
                this.label = logPreStr;
                // An unset label falls back to a default prefix. The label field itself still
                // keeps the value that was passed in.
                this.logger.SetPrefix(StringUtil.IsSet(label) ? logPreStr : "MPB_C");
            }

            /// <summary>
            /// Set the log level.
            /// </summary>
            /// <param name="logLevel"></param>
            /// <param name="printLevel"></param>
            public void SetLevels(sbyte logLevel, sbyte printLevel) {
                this.LogLevel = logLevel;
                // Unlike SetLogLevel, the print level here is passed through unchanged.
                this.client?.SetLogLevel(printLevel);
            }


            /// <summary>
            /// Set the log level.
            /// </summary>
            /// <param name="logLevel"></param>
            public void SetLogLevel(sbyte logLevel) {
                this.LogLevel = logLevel;

                // The client is given a level one lower than the base log level, and never less
                // than 0. For example, 3 gives 2, while 1 or 0 give 0.
                this.client?.SetLogLevel(logLevel > 1 ? (sbyte)(logLevel - 1) : (sbyte)0);
            }

            /// <summary>
            /// Set the delay between reconnect attempts.
            /// </summary>
            /// <param name="delay">Delay between reconnect attempts.</param>
            public void SetReconnectTimeout(double delay) {
                // The transport settings are only applied once the client has started. Calls made
                // before Start are logged and ignored.
                if (this.client?.IsStarted() != true)
                {
                    Log2.LogNoteR();
                    return;
                }

                try {
                    // The retry interval is fixed at 500 ms, whatever delay is passed in. Only the
                    // number of attempts follows the delay argument.
                    this.client.GetTransport().ReconnectDelay = 500;
                    // The attempt count is derived from the total delay and the fixed 500 ms retry
                    // step. For example, a delay of 3.0 s gives 3000 / 500 = 6 attempts, and a
                    // delay under 0.5 s gives 0 attempts.
                    this.client.GetTransport().MaxConnectAttempts = (int)(delay * 1000) / 500;
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                }
            }

            /// <summary>
            /// Set the minimum time in milliseconds for a peer to be disconnected after no new data has been receiving.
            /// </summary>
            /// <param name="delay">Delay after a disconnect message or after not having received a packet.</param>
            public void SetDisconnectTimeout(double delay) {
                // As with the reconnect timeout, this has no effect until the client is running.
                if (this.client?.IsStarted() != true) {
                    Log2.LogNoteR();
                    return;
                }

                try {
                    // The delay is taken in seconds and stored in milliseconds. For example, 2.5
                    // becomes 2500, and any fraction of a millisecond is truncated by the int
                    // cast.
                    this.client.GetTransport().DisconnectTimeout = (int)(delay * 1000);
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                }
            }


            /// <summary>
            /// Whether the peer communications class has been initialized/setup.
            /// </summary>
            /// <returns>True if the peer communcations class has been setup.</returns>
            public bool IsCreated() {
                return client != null;
            }

            /// <summary>
            /// Whether the peer communications class has been started.
            /// </summary>
            /// <returns>False on failure, true on success.</returns>
            public bool IsRunning() {
                return client?.IsStarted() ?? false;
            }

            /// <summary>
            /// Get the network manager.
            /// </summary>
            public NetManager GetNetManager() {
                return client?.GetTransport();
            }

        /////////////////////////////////////////////////////////
        // Connect methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Start the host listening for connection request.
            /// </summary>
            /// <param name="port">The port number to use.</param>
            /// <param name="useNAT">Allow for P2P connections using NAT hole punching.</param>
            /// <returns>False on failure, true on success.</returns>
            public bool Start(ushort port, bool useNAT = true) {
                if (this.client == null)
                {
                    Log2.LogNoteR();
                    return false;
                }

                // The NAT flag is recorded here so that RequestNatIntroduction can refuse requests
                // when the client was started without hole punching.
                this.useNat = useNAT;
                return this.client.Start(port, useNAT);
            }

            /// <summary>
            /// Send NAT request for accelerated hole punching by another client.
            /// </summary>
            /// <param name="key">Key string.</param>
            /// <returns>False on failure, true on success.</returns>
            public bool RequestNatIntroduction(string key) {
                if (!this.IsRunning())
                {
                    Log2.LogNoteR();
                    return false;
                }

                if (key == null)
                {
                    Log2.LogNoteD();
                    return false;
                }

                // Introduction requests only make sense when Start was called with NAT enabled.
                if (!this.useNat)
                {
                    this.logger.LogWarning("Not using hole-punching.");
                    return false;
                }

                string ip = Http.ServerHost("203.0.113.10");

                // Attempt hole-punching using the peer on the P2P server side which is
                //    registered with key 'key'.
                this.client.RequestNatIntroduction(ip, 50010, key);

                if (this.LogLevel > 0)
                    this.logger.LogInfo("Sent NAT introduce request for key '" + key + "'.");

                return true;
            }

            /// <summary>
            /// Gets the number of active peers.
            /// </summary>
            /// <returns>The number of active peers.</returns>
            public int GetPeerCount() {
                if (!this.IsRunning())
                {
                    Log2.LogNoteR();
                    return 0;
                }

                return this.client.CountConnectedPeers();
            }

            /// <summary>
            /// Get the peer at the specified index.
            /// </summary>
            /// <param name="index">The index value.</param>
            /// <returns>A peer instance (or null on failure).</returns>
            public NetPeer GetPeer(int index) {
                if (!this.IsRunning())
                {
                    Log2.LogNoteR();
                    return null;
                }

                return this.client.GetPeerAt(index);
            }

            /// <summary>
            /// Get the list of connected peers.
            /// </summary>
            /// <returns>A list of connected peer instances.</returns>
            public List<NetPeer> GetPeers() {
                if (!this.IsRunning()) {
                    Log2.LogNoteR();
                    return null;
                }

                return this.client.GetConnectedPeers();
            }

            /// <summary>
            /// Whether the peer is connected.
            /// </summary>
            /// <param name="peerId">The peer id to check.</param>
            /// <returns>True if the peer is connected.</returns>
            public bool IsPeerConnected(PeerHelper.PeerRef peerId) {
                if (!this.IsRunning()) {
                    Log2.LogNoteR();
                    return false;
                }

                if (peerId == null) {
                    Log2.LogNoteD();
                    return false;
                }

                return this.client.IsPeerConnected(peerId.GetNetPeer());
            }


            /// <summary>
            /// Whether the peer is connected.
            /// </summary>
            /// <param name="peer">The peer.</param>
            /// <returns>True if the peer is connected.</returns>
            public bool IsNetPeerConnected(NetPeer peer) {
                if (!this.IsRunning()) {
                    Log2.LogNoteR();
                    return false;
                }

                if (peer == null) {
                    Log2.LogNoteD();
                    return false;
                }

                return this.client.IsPeerConnected(peer);
            }

            /// <summary>
            /// Send data to the peer.
            /// </summary>
            /// <param name="peerId">The peer id to send the data to.</param>
            /// <param name="data">The data array to send.</param>
            /// <returns>False on failure, true on success.</returns>
            public bool SendToPeer(PeerHelper.PeerRef peerId, byte[] data, bool reliable = true) {
                if (this.client == null)
                {
                    Log2.LogNoteR();
                    return false;
                }

                if (peerId == null || data == null)
                {
                    Log2.LogNoteD();
                    return false;
                }

                return this.SendToNetPeer(peerId.GetNetPeer(), data, reliable);
            }

            /// <summary>
            /// Send data to the peer.
            /// </summary>
            /// <param name="peer">The peer to send the data to.</param>
            /// <param name="data">The data array to send.</param>
            /// <returns>False on failure, true on success.</returns>
            public bool SendToNetPeer(NetPeer peer, byte[] data, bool reliable = true) {
                if (this.client == null)
                {
                    Log2.LogNoteR();
                    return false;
                }

                if (peer == null || data == null) {
                    Log2.LogNoteD();
                    return false;
                }

                // Sending is only tried for peers in the Connected state. Peers that are still
                // connecting or are disconnecting are refused with a warning, not queued.
                if (peer.ConnectionState != ConnectionState.Connected) {
                    this.logger.LogWarning(string.Format("Peer (id: {0}) is not connected.", peer.Id));
                    return false;
                }

                try {
                    // Reliable sends use ordered delivery on the default channel, while unreliable
                    // sends may be dropped or arrive out of order.
                    if (reliable)
                        peer.Send(data, DeliveryMethod.ReliableOrdered);
                    else
                        peer.Send(data, DeliveryMethod.Unreliable);

                    return true;
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                    return false;
                }
            }

            /// <summary>
            /// Get an endpoint using a string.
            /// </summary>
            /// <param name="endPoint">The endpoint string.</param>
            /// <returns>An endpoint (or null on failure).</returns>
            public static IPEndPoint ParseEndPoint(string endPoint) {
                try {
                    // The last colon separates the port, so IPv6 forms such as "::1:8080" are
                    // rejoined before being parsed as an address.
                    string[] components = endPoint.Split(':');

                    // A string without a colon has no port and is rejected. This is unlike
                    // TryParseEndpoint, which accepts an IP on its own.
                    if (components.Length < 2) {
                        Log2.LogStep("Invalid endpoint format");
                        return null;
                    }

                    IPAddress ip;

                    if (components.Length > 2) {
                        // All tokens except the last are joined back with ':' to rebuild an IPv6
                        // address. For example, "fe80::1:9000" gives the address "fe80::1" and the
                        // port 9000.
                        if (!IPAddress.TryParse(string.Join(":", components, 0, components.Length - 1), out ip)) {
                            Log2.LogStep("Invalid ip-adress");
                            return null;
                        }
                    }
                    else if (!IPAddress.TryParse(components[0], out ip)) {
                        Log2.LogStep("Invalid ip-adress");
                        return null;
                    }

                    int port;
                    // NumberStyles.None rejects a sign, whitespace and separators. The port range
                    // itself is not checked here, so an out-of-range value makes the IPEndPoint
                    // constructor throw, and that is caught below.
                    if (!Int32.TryParse(components[components.Length - 1], global::System.Globalization.NumberStyles.None, System.Globalization.NumberFormatInfo.CurrentInfo, out port)) {
                        Log2.LogStep("Invalid port");
                        return null;
                    }

                    return new IPEndPoint(ip, port);
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                    return null;
                }
            }

            /// <summary>
            /// Poll the client's network events.
            /// </summary>
            public void PollEvents() {
                this.client?.PollEvents2();
            }

        /////////////////////////////////////////////////////////
        // Kill methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Disconnect the peer.
            /// </summary>
            /// <param name="peerId">The peer to disconnect.</param>
            /// <param name="reason">Data to send during the disconnection.</param>
            /// <returns>False on failure, true on success.</returns>
            public bool DisconnectPeerWithData(PeerHelper.PeerRef peerId, byte[] reason) {
                if (!this.IsRunning()) {
                    Log2.LogNoteR();
                    return false;
                }

                // The peer reference must hold a NetPeer object. Whether it is still connected is
                // left to the transport.
                if (peerId?.HasPeerObject() != true) {
                    Log2.LogNoteD();
                    return false;
                }

                return this.DisconnectNetPeerWithData(peerId.GetNetPeer(), reason);
            }

            /// <summary>
            /// Kill the peer.
            /// </summary>
            /// <param name="peer">The peer to disconnect.</param>
            /// <param name="reason">Data to send during the disconnection.</param>
            public bool DisconnectNetPeerWithData(NetPeer peer, byte[] reason) {
                if (!this.IsRunning()) {
                    Log2.LogNoteR();
                    return false;
                }

                if (peer == null) {
                    Log2.LogNoteD();
                    return false;
                }

                try {
                    // A null reason uses the overload without payload, so the remote side then
                    // receives no additional data.
                    if (reason == null)
                        this.client.GetTransport().DisconnectPeer(peer);
                    else
                        this.client.GetTransport().DisconnectPeer(peer, reason);
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Kill all peers.
            /// </summary>
            public bool DisconnectAllPeers(byte[] reason) {
                if (!this.IsRunning()) {
                    Log2.LogNoteR();
                    return false;
                }

                try {
                    // The library's connected-peer list is walked directly. Every peer is sent the
                    // same reason payload.
                    List<NetPeer> peerList = this.client.GetTransport().ConnectedPeerList;
                    if (peerList != null) {
                        foreach (NetPeer peer in peerList) {
                            if (reason == null)
                                this.client.GetTransport().DisconnectPeer(peer);
                            else
                                this.client.GetTransport().DisconnectPeer(peer, reason);
                        }
                    }
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                    return false;
                }

                return true;
            }

        /////////////////////////////////////////////////////////
        // Stop methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Stop service a client.
            /// </summary>
            public void Stop() {
                client?.Stop();
            }

            /// <summary>
            /// Stop and release the client.
            /// </summary>
            public void Destroy() {
                // The client is stopped before the reference is dropped, so its socket and threads
                // are released. Calling this twice is harmless.
                if (client != null) {
                    client.Stop();
                    client = null;
                }
            }

        /////////////////////////////////////////////////////////
        // Get methods
        /////////////////////////////////////////////////////////

            public override string ToString() {
                return "MPBC_" + this.label;
            }

        /////////////////////////////////////////////////////////
        // Helper methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Send all callback implementations to the multiplayer communications client.
            /// </summary>
            private void SubscribeCallbacks() {
                // Each library hook is bound to a private handler, which wraps the raw NetPeer
                // before the public delegates see it.
                this.client.ConnectionFilter = new Func<string, IPEndPoint, bool>(this.HandleConnectionFilter);
                this.client.RequestAccepted = new Action<NetPeer, string>(this.HandleRequestAccepted);
                this.client.PeerConnectedCallback = new Action<NetPeer>(this.HandlePeerConnected);
                this.client.PeerDisconnectedCallback = new Action<NetPeer, DisconnectInfo>(this.HandlePeerDisconnected);
                this.client.NetworkReceiveCallback = new Action<NetPeer, NetPacketReader, byte, DeliveryMethod>(this.HandleNetworkReceive);
            }

            /// <summary>
            /// Check a remote request to connect to ourselves to see if we should accept.
            /// </summary>
            /// <param name="requestStr">Request data.</param>
            /// <param name="sourceIPEndPoint">IP and port of sender.</param>
            /// <returns>True to allow connection request.</returns>
            private bool HandleConnectionFilter(string requestStr, IPEndPoint sourceIPEndPoint) {
                // With no request handler assigned, every incoming connection request is accepted.
                if (this.OnConnectionRequest == null)
                    return true;

                // The sender's endpoint is converted to a PeerAddress, so the handler sees the IP
                // as a string and the port as a ushort.
                return this.OnConnectionRequest.Invoke(new PeerHelper.PeerAddress(sourceIPEndPoint), requestStr);
            }

            /// <summary>
            /// Called when a peer has successfully connects to the host.
            /// </summary>
            /// <param name="peer">The peer.</param>
            /// <param name="requestKey">The request key.</param>
            private void HandleRequestAccepted(NetPeer peer, string requestKey) {
                // The accepted peer's endpoint and request key are forwarded to the handler
                // assigned here.
                this.OnRejected?.Invoke(new PeerHelper.PeerRef(peer), new PeerHelper.PeerAddress(peer), requestKey);
            }

            /// <summary>
            /// Called when a peer has successfully connected.
            /// </summary>
            /// <param name="peer">The peer.</param>
            private void HandlePeerConnected(NetPeer peer) {
                // A new PeerRef and PeerAddress are built for each event. Compare peers with
                // IsSamePeer or ==, not by reference identity of the wrappers.
                this.OnConnected?.Invoke(new PeerHelper.PeerRef(peer), new PeerHelper.PeerAddress(peer));
            }

            /// <summary>
            /// Called when a peer explicitly or implicitly disconnects.
            /// </summary>
            /// <param name="peer">The peer.</param>
            /// <param name="disconnectInfo">The disconnection info/reason.</param>
            private void HandlePeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo) {
                // The disconnect reason is logged only at log level 1 or higher. The callback
                // below fires at every level.
                if (this.LogLevel >= 1)
                    this.logger.LogNotice(string.Format("Reason: {0}.", disconnectInfo.Reason));

                byte[] data = null;

                // Disconnect data is optional. When there is no reader or raw array, the handler
                // receives null instead of an empty array.
                if (disconnectInfo.AdditionalData?.RawData != null) {
                    // Only the user-data window is copied. For example, offset 4 and size 10 copy
                    // bytes 4 to 13 of the raw array into a new 10-byte array.
                    data = ArrayHelper.CopyRange(
                        disconnectInfo.AdditionalData.RawData,
                        disconnectInfo.AdditionalData.UserDataOffset,
                        disconnectInfo.AdditionalData.UserDataSize, true);
                }

                // The callback is skipped when the library reports no peer, so handlers never
                // receive a null PeerRef from here.
                if (peer != null)
                    this.OnDisconnected?.Invoke(new PeerHelper.PeerRef(peer), new PeerHelper.PeerAddress(peer), data);
                else
                    this.logger.LogWarning("No peer.");
            }

            /// <summary>
            /// Called when we receive a packet from a peer.
            /// </summary>
            /// <param name="peer">The peer.</param>
            /// <param name="netReader">The reader.</param>
            /// <param name="channelNumber">The channel number.</param>
            /// <param name="deliveryMethod">The delivery method.</param>
            private void HandleNetworkReceive(NetPeer peer, NetPacketReader netReader, byte channelNumber, DeliveryMethod deliveryMethod) {
                // Exceptions thrown by the packet handler are caught and logged here, so one bad
                // packet does not stop event processing for later packets.
                try {
                    // The PacketBuffer wraps the reader's raw array with its offset and size,
                    // without copying. Use GetData or CopySegment to keep the bytes after the
                    // handler returns.
                    this.OnPacketReceived?.Invoke(new PeerHelper.PeerRef(peer), new PeerHelper.PacketBuffer(netReader), channelNumber);
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                }
            }
        }

        /// <summary>
        /// Simple class for containing a chunk of data buffer.
        /// </summary>
        public class PacketBuffer
        {
        /////////////////////////////////////////////////////////
        // Member data
        /////////////////////////////////////////////////////////

            /// <summary>
            /// The data buffer.
            /// </summary>
            public byte[] Data;

            /// <summary>
            /// The start position in the buffer.
            /// </summary>
            public int Offset;

            /// <summary>
            /// The number of bytes after the start position in the buffer.
            /// </summary>
            public int Length;

        /////////////////////////////////////////////////////////
        // Constructor methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Construct a DataBuffer container class instance
            /// </summary>
            public PacketBuffer(byte[] data) {
                this.Data = data;
                this.Offset = 0;
                // A null array gives a buffer of length 0, so GetByte and SetByte reject every
                // position.
                this.Length = data != null ? data.Length : 0;
            }

            /// <summary>
            /// Construct a DataBuffer container class instance
            /// </summary>
            public PacketBuffer(byte[] data, int startPos, int numBytes) {
                this.Data = data;
                this.Offset = startPos;
                this.Length = numBytes;

                // A negative count means "the whole array", but only when the array exists.
                // Otherwise the length is 0.
                if (numBytes < 0 && data != null)
                    this.Length = data.Length;
                else if (numBytes < 0)
                    this.Length = 0;
            }

            /// <summary>
            /// Construct a DataBuffer container class instance from a NetDataReader
            /// </summary>
            public PacketBuffer(NetPacketReader reader) {
                if (reader == null) {
                    Log2.LogNoteD();
                    return;
                }

                try {
                    // The buffer views the reader's array in place. The library may reuse that
                    // array after the receive callback returns.
                    Data = reader.RawData;
                    Offset = reader.UserDataOffset;
                    Length = reader.UserDataSize;
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                }
            }

        /////////////////////////////////////////////////////////
        // Get/Set methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Get the buffer data.
            /// </summary>
            public byte[] GetData() {
                if (this.Data == null)
                    return null;    

                // When the view covers the whole array, that same array is returned without
                // copying, so writes to it change this buffer.
                if (this.Offset == 0 && this.Length == this.Data.Length)
                    return this.Data;

                // Any partial view is returned as a new array of exactly Length bytes.
                return ArrayHelper.CopyRange(this.Data, this.Offset, this.Length);
            }

            /// <summary>
            /// Get a copy of the buffer data.
            /// </summary>
            public byte[] CopySegment() {
                if (this.Data == null)
                    return null;

                return ArrayHelper.CopyRange(this.Data, this.Offset, this.Length);
            }

            /// <summary>
            /// Get the value of one of the data buffer bytes.
            /// </summary>
            /// <param name="pos">The position of the byte.</param>
            /// <returns></returns>
            public byte GetByte(int pos) {
                // Positions are relative to Offset. For example, with Offset 4, GetByte(0) reads
                // Data[4].
                if (pos < 0 || pos >= Length) {
                    Log2.LogStep(string.Format("Bad pos {0} ({1}).", pos, Length));
                    return 0;
                }

                try {
                    // An Offset and Length that run past the array end throw here, and the catch
                    // turns that into a logged 0.
                    return Data[Offset + pos];
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                    return 0;
                }
            }

            /// <summary>
            /// Set the value of one of the bytes in the buffer.
            /// </summary>
            /// <param name="pos">The position of the byte.</param>
            /// <param name="val">The new byte value.</param>
            public bool SetByte(int pos, byte val) {
                if (pos < 0 || pos >= Length) {
                    Log2.LogStep(string.Format("Bad pos {0} ({1}).", pos, Length));
                    return false;
                }

                try {
                    Data[Offset + pos] = val;
                    return true;
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                    return false;
                }
            }

            /// <summary>
            /// Whether the byte array data is ok, and convert to null if not.
            /// </summary>
            private bool Validate() {
                // Every failure path clears the buffer, so an invalid buffer always ends up with
                // null data and zero offset and length.
                if (Data == null) {
                    Log2.LogStep("No data.");
                    this.ClearData();
                    return false;
                }

                if (Data.Length == 0) {
                    Log2.LogStep("Data is empty.");
                    this.ClearData();
                    return false;
                }

                if (Offset < 0) {
                    Log2.LogStep("Invalid start value: " + Offset.ToString());
                    this.ClearData();
                    return false;
                }

                if (Length < 0) {
                    Log2.LogStep("Invalid length value: " + Length.ToString());
                    this.ClearData();
                    return false;
                }

                // The view must lie inside the array. For example, offset 8 with length 4 needs at
                // least 12 bytes.
                if (Offset + Length > Data.Length) {
                    Log2.LogStep(string.Format("Invalid start or length values: {0} + {1} > {2}", Offset, Length, Data.Length));
                    this.ClearData();
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Convert the data to nothing.
            /// </summary>
            private void ClearData() {
                Data = null;
                Offset = 0;
                Length = 0;
            }

        /////////////////////////////////////////////////////////
        // Convertion methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Get a string representation.
            /// </summary>
            /// <returns>String representation.</returns>
            public override string ToString() {
                if (Data == null)
                    return "(no data)";

                // Sizes above 10 KB are shown in whole kilobytes with truncation. For example,
                // 20,000 bytes shows as "19 Kb".
                if (Data.Length > 10 * 1024)
                    return (Data.Length / 1024).ToString() + " Kb";

                return Data.Length.ToString() + " bytes";
            }
        }

        /// <summary>
        /// Server or client setup value.
        /// </summary>
        public enum PeerState
        {
            /// <summary>
            /// The numeric values are explicit, so they keep their meaning if they are stored or
            /// sent.
            /// </summary>
            Unset = 0,
            Active = 1,
            Pending = 2,
            Failed = 3
        }


        /////////////////////////////////////////////////////////
        // MPCommPeer classes
        /////////////////////////////////////////////////////////

        /// <summary>
        /// Client and host peer values.
        /// </summary>
        public class PeerSlot
        {
            public string Name;
            public NetPeer Peer;
            public sbyte Status;
            public PeerState State;

            public PeerSlot(string strRemovePeerId) {
                Name = strRemovePeerId;
                Peer = null;
                State = PeerState.Unset;
                Status = 0;
            }

            /// <summary>
            /// Get the value.
            /// </summary>
            /// <returns>The peer, or null if not set up.</returns>
            public NetPeer GetPeer() {
                // The peer is hidden unless the slot is fully ready, so callers never get a peer
                // whose Status is not 1.
                if (!this.IsReady())
                    return null;
                return this.Peer;
            }

            /// <summary>
            /// Whether the value has been setup and initialized correctly.
            /// </summary>
            /// <returns>Whether the value has been set.</returns>
            public bool IsReady() {
                // A slot is ready only when Peer is set and Status is exactly 1. A Status left set
                // on an empty slot is logged as inconsistent.
                if (this.Peer == null) {
                    if (this.Status != 0) {
                        Log2.LogStep("(" + this.Name + ") Peer setup value should not be set.");
                        return false;
                    }

                    return false;
                }

                if (this.Status != 1) {
                    Log2.LogStep("(" + this.Name + ") Peer is not setup correctly.");
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Clear the value.
            /// </summary>
            public void Reset() {
                // A slot that is not ready is left unchanged.
                if (!this.IsReady())
                    return;

                this.Peer = null;
                this.Status = 0;
            }

            /// <summary>
            /// Convert to a string.
            /// </summary>
            public override string ToString() {
                // A slot prints as unset when either the peer or the status is missing.
                if (this.Peer == null || this.Status == 0)
                    return "[" + this.Name + " - unset]";
                else
                    return string.Format("[{0} - {1}]", this.Name, Peer);
            }
        }

        /// <summary>
        /// A pointer class for storing network peer values.
        /// </summary>
        public class PeerRef
        {
            private NetPeer peer;

            public PeerRef() {

            }

            /// <summary>
            /// Construct a network peer id instance.
            /// </summary>
            /// <param name="netPeerId">The peer reference to copy.</param>
            public PeerRef(PeerHelper.PeerRef netPeerId, bool inPrint = true) {
                if (netPeerId == null) {
                    if (inPrint)
                        Log2.LogNoteD();
                    return;
                }

                // The copy shares the same NetPeer object, so tags set through either reference
                // are visible through both.
                this.peer = netPeerId.peer;
            }

            /// <summary>
            /// Construct a network peer id instance.
            /// </summary>
            /// <param name="peer">The LiteNetLib peer.</param>
            public PeerRef(NetPeer peer) {
                if (peer == null) {
                    Log2.LogNoteD();
                    this.peer = null;
                    return;
                }

                this.SetPeer(peer);
            }

            /// <summary>
            /// Set the LiteNetLib peer value.
            /// </summary>
            /// <param name="peer">The netpeer value.</param>
            public void SetPeer(NetPeer peer) {
                this.peer = peer;
            }

            public void SetTag(object value) {
                if (this.peer == null) {
                    Log2.LogNoteR();
                    return;
                }

                // An existing tag is overwritten. The log only notes that it happened.
                if (this.peer.Tag != null)
                    Log2.LogNoteA();

                // The tag lives on the NetPeer itself, so every PeerRef for that peer sees it.
                this.peer.Tag = value;
            }

            public object GetTag() {
                if (this.peer == null) {
                    Log2.LogNoteR();
                    return null;
                }

                return this.peer.Tag;
            }

            /// <summary>
            /// Clear the LiteNetLib peer value.
            /// </summary>
            public void Clear() {
                this.peer = null;
            }

            /// <summary>
            /// Determine whether we have an LiteNetLib peer value (Could be disconnected but still set).
            /// </summary>
            /// <returns>Whether the LiteNetLib peer has been set.</returns>
            public bool HasPeerObject() {
                // A peer that is set but disconnected still counts here. Use IsConnected to check
                // its live state.
                if (this.peer == null)
                    return false;
                return true;
            }

            /// <summary>
            /// Determine if the LiteNetLib peer value exists and is in a connected state.
            /// </summary>
            public bool IsConnected() {
                if (this.peer == null) {
                    Log2.LogNoteF();
                    return false;
                }

                return this.peer.ConnectionState == ConnectionState.Connected;
            }

            /// <summary>
            /// Get the LiteNetLib peer object.
            /// </summary>
            public NetPeer GetNetPeer() {
                if (this.peer == null) {
                    Log2.LogNoteF();
                    return null;
                }

                return this.peer;
            }

            /// <summary>
            /// Get the peer id.
            /// </summary>
            public int? GetPeerId() {
                if (this.peer == null) {
                    Log2.LogNoteF();
                    return null;
                }

                return this.peer.Id;
            }

            /// <summary>
            /// Determine if the input is equal to this.
            /// </summary>
            public bool IsSamePeer(PeerHelper.PeerRef netPeerId) {
                if (netPeerId == null)
                    return false;

                // The comparison is by NetPeer reference. Two empty references compare equal.
                return netPeerId.peer == this.peer;
            }

            /// <summary>
            /// Determine if the input is equal to this.
            /// </summary>
            public bool IsSameNetPeer(NetPeer peer) {
                if (peer == null)
                    return false;

                return peer == this.peer;
            }

            /// <summary>
            /// Determine if the input has the same peer id as this.
            /// </summary>
            public bool IsSameId(PeerHelper.PeerRef netPeerId) {
                // The comparison is by library id, and both sides must hold a peer. Two empty
                // references are never the same id.
                return netPeerId?.peer != null &&
                    this.peer != null &&
                    netPeerId.peer.Id == this.peer.Id;
            }

            public static bool operator ==(PeerRef lhs, PeerRef rhs) {
                if ((object)lhs == null && (object)rhs == null)
                    return true;
                if ((object)lhs == null || (object)rhs == null)
                    return false;

                // Equality means the same NetPeer instance, which matches IsSamePeer and
                // GetHashCode.
                return lhs.peer == rhs.peer;
            }

            public static bool operator !=(PeerRef lhs, PeerRef rhs) {
                if ((object)lhs == null && (object)rhs == null)
                    return false;
                if ((object)lhs == null || (object)rhs == null)
                    return true;

                return lhs.peer != rhs.peer;
            }

            public override bool Equals(object rhsNetPeerObj) {
                // The rhs must be non-null, and only exact PeerRef instances can be equal.
                if (rhsNetPeerObj.GetType() != GetType())
                    return false;

                return this.IsSamePeer((PeerRef)rhsNetPeerObj);
            }

            public override int GetHashCode() {
                // Every empty reference hashes to 0, which matches the rule that they all compare
                // equal.
                if (this.peer == null)
                    return 0;

                return this.peer.GetHashCode();
            }

            public override string ToString() {
                if (this.peer == null)
                    return "(no peer)";

                // The text is the library peer id, so it can repeat after that peer disconnects.
                return "LNP_" + this.peer.Id.ToString();
            }
        }

/////////////////////////////////////////////////////////
// Multiplayer classes
/////////////////////////////////////////////////////////

        /// <summary>
        /// Multiplayer peer-to-peer and client-server communication.
        /// </summary>
        public class NetworkSession
        {
        /////////////////////////////////////////////////////////
        // Member data
        /////////////////////////////////////////////////////////

            internal uint Port;
            internal sbyte LogLevel;
            internal string Name;
            internal string LogPrefix;

            private NetServer server;

            public Action<PeerHelper.PeerRef, PeerHelper.PeerAddress> OnPeerConnected;
            public Action<PeerHelper.PeerRef, byte, PeerHelper.PacketBuffer, byte> OnPeerPacket;
            public Action<PeerHelper.PeerRef, PeerHelper.PeerAddress, byte[]> OnPeerDisconnected;

        /////////////////////////////////////////////////////////
        // Constructor methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Contruct a MultiplayerPolling instance.
            /// </summary>
            /// <param name="logPreStr">The name used in log entries.</param>
            /// <param name="handshakeNum">The number passed to the server.</param>
            /// <param name="logLevel">The log level.</param>
            public NetworkSession(string logPreStr, uint handshakeNum, sbyte logLevel) {
                // The handshake number is stored in Port and later passed to the NetServer
                // constructor.
                this.Name = logPreStr;
                this.Port = handshakeNum;
                this.LogLevel = logLevel;

                this.SetLogPrefix();
            }

        /////////////////////////////////////////////////////////
        // Methods
        /////////////////////////////////////////////////////////

            /// <summary>
            /// Set the prefix used in log entries.
            /// </summary>
            private void SetLogPrefix() {
                // An empty name gives the generic prefix. Otherwise the name appears in every log
                // line from this session.
                if (StringUtil.IsEmpty(Name)) {
                    this.LogPrefix = "[Client] ";
                }
                else {
                    this.LogPrefix = "[C: " + Name + "] ";
                }
            }

            /// <summary>
            /// Determine if the server is ok.
            /// </summary>
            /// <returns>False if we've quit.</returns>
            public bool IsRunning() {
                return server?.IsRunning() ?? false;
            }

            /// <summary>
            /// Start the server and begin listening for requests.
            /// </summary>
            /// <param name="port">The port to use.</param>
            /// <param name="key">The key to use.</param>
            /// <returns>False on failure, true on success.</returns>
            public bool Start(ushort port, string key) {
                // Each Start builds a fresh server that uses the stored handshake number as its
                // port argument. The port parameter is only used for Start below.
                this.server = new NetServer(this.Name, this.Port, this.LogLevel);

                // Send event to us when a new peer has connected.
                this.server.PeerConnectedCallback += this.HandlePeerConnected;

                // Send event to us when a peer has explicitly disconnected.
                this.server.PeerDisconnectedCallback += this.HandlePeerDisconnected;

                // Send event to us when we have received data from a peer.
                this.server.NetworkReceiveCallback += this.HandleNetworkReceive;

                // Initialize and attempt to set to listen status at the specified port and using the specified port.
                if (!this.server.Start(port, key)) {
                    this.LogWarning("Server did not start.");
                    // The failed server is dropped, so IsRunning reports false and Dispose does
                    // nothing for it.
                    this.server = null;
                    return false;
                }

                if (!this.IsRunning()) {
                    this.LogWarning("Server is not ok.");
                    this.server = null;
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Poll the server's network events.
            /// </summary>
            public void PollEvents() {
                this.UpdateServer();
            }

            /// <summary>
            /// Run the server's update step if it has a transport.
            /// </summary>
            private bool UpdateServer() {
                // Nothing is polled before Start has created a server with a transport.
                if (this.server?.GetTransport() == null)
                    return false;

                this.server.PollEvents();
                return true;
            }

            /// <summary>
            /// Destroy the server.
            /// </summary>
            public void Dispose() {
                // Dispose is idempotent. A second call finds no server and returns.
                if (this.server == null)
                    return;

                this.server?.Stop();
                this.server = null;
            }

        /////////////////////////////////////////////////////////
        // Callback handler methods
        /////////////////////////////////////////////////////////

            private void HandlePeerConnected(NetPeer peer) {
                // The address comes from the NetPeer constructor, which leaves Ip null and Port 0
                // when the peer is null.
                this.OnPeerConnected?.Invoke(new PeerHelper.PeerRef(peer), new PeerHelper.PeerAddress(peer));
            }

            /// <summary>
            /// Called when we receive a packet from a peer.
            /// </summary>
            /// <param name="peer">The peer.</param>
            /// <param name="netReader">The reader.</param>
            /// <param name="channelNumber">The channel number.</param>
            /// <param name="deliveryMethod">The delivery method.</param>
            private void HandleNetworkReceive(NetPeer peer, NetPacketReader netReader, byte channelNumber, DeliveryMethod deliveryMethod) {
                // The first byte of the user data is passed out separately as well as inside the
                // buffer. An empty packet makes this index throw, and the catch below logs it, so
                // the callback is not invoked for that packet.
                try {
                    // The buffer points into the reader's own array rather than a copy, so
                    // handlers that keep the data past this call should copy it with CopySegment.
                    this.OnPeerPacket?.Invoke(new PeerHelper.PeerRef(peer), netReader.RawData[netReader.UserDataOffset], new PeerHelper.PacketBuffer(netReader),  channelNumber);
                }
                catch (Exception exc) {
                    Log2.LogException(exc);
                }
            }

            /// <summary>
            /// Called when a peer explicitly or implicitly disconnects.
            /// </summary>
            /// <param name="peer">The peer.</param>
            /// <param name="disconnectInfo">The disconnection info/reason.</param>
            private void HandlePeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo) {
                // Every disconnect is logged at warning level, whatever LogLevel is set to.
                Log2.LogWarn(LogPrefix + "Reason: " + disconnectInfo.Reason.ToString());
                byte[] dataRet = null;

                // As in the client base, null means no disconnect payload was supplied. A copy is
                // made so the array outlives the library's reader.
                if (disconnectInfo.AdditionalData?.RawData != null) {
                    dataRet = ArrayHelper.CopyRange(
                        disconnectInfo.AdditionalData.RawData,
                        disconnectInfo.AdditionalData.UserDataOffset,
                        disconnectInfo.AdditionalData.UserDataSize, true);
                }

                // The peer is wrapped without a null check. PeerRef and PeerAddress both log and
                // stay empty when the peer is null.
                this.OnPeerDisconnected?.Invoke(new PeerHelper.PeerRef(peer), new PeerHelper.PeerAddress(peer), dataRet);
            }

            /// <summary>
            /// Called when we have written a message.
            /// </summary>
            [DebuggerStepThrough]
            public void LogInfo(string str) {
                // Each log helper adds the session prefix, so log lines from several sessions can
                // be told apart.
                Log2.LogWarn(this.LogPrefix + str);
            }

            /// <summary>
            /// Called when we have written a message.
            /// </summary>
            [DebuggerStepThrough]
            public void LogNotice(string str) {
                Log2.LogSuccess(this.LogPrefix + str);
            }

            /// <summary>
            /// Called when we have written a message.
            /// </summary>
            [DebuggerStepThrough]
            public void LogTrace(string str) {
                Log2.LogProgress(this.LogPrefix + str);
            }

            /// <summary>
            /// Called when we have written a message.
            /// </summary>
            [DebuggerStepThrough]
            public void LogWarning(string str) {
                Log2.LogStep(this.LogPrefix + str);
            }

            /// <summary>
            /// Called when we have written a message.
            /// </summary>
            [DebuggerStepThrough]
            public void LogError(string str) {
                Log2.LogCritical(this.LogPrefix + str);
            }

            /// <summary>
            /// Called when we have written a message.
            /// </summary>
            [DebuggerStepThrough]
            public void LogDebug(string str) {
                Log2.LogCriticalTrace(this.LogPrefix + str);
            }
        }
    }
}
