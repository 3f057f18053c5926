namespace App.Widgets
{
    using App.Core;
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using Utilities;

    /// <summary>Utility class for temporary/ephemeral network usage.</summary>
    public class TcpMessenger
    {
        /// <summary>Whether this util will use the newer Sockets/GameServer (V2).</summary>
        private bool protobuf;
        /// <summary>Current hostnames.</summary>
        private string hostname;
        /// <summary>Current port.</summary>
        private int port;
        /// <summary>Current encryption key.</summary>
        private string key;
        /// <summary>Current TCP client for the Server.</summary>
        private System.Net.Sockets.TcpClient tcpClient;
        /// <summary>Whether objects are serialized with Protocol Buffers (as opposed to JSON).</summary>
        private bool binarySerialization;
        /// <summary>The timeout in seconds for requests.</summary>
        private double timeOutSeconds;
        /// <summary>Buffer for expanding the V1 socket call into a loop.</summary>
        private byte[] buffer;

        /// <summary>Initializes a new non-connected network tool instance with the specified settings.</summary>
        public TcpMessenger(bool protobuf, string host, ushort port, string key, bool binarySerialization, double? timeoutSeconds = null)
        {
            this.protobuf = protobuf;
            this.hostname = host;
            this.port = port;
            this.key = key;
            this.binarySerialization = binarySerialization;
            // This applies when no timeout is given. The same value sets both the socket read
            // timeout and the V2 polling deadline.
            this.timeOutSeconds = timeoutSeconds ?? 10.0;
            // Only V1 uses the shared receive buffer. In V2 mode it stays null, and the V1 send
            // paths reject V2 before they reach it.
            if (!this.protobuf)
            {
                this.buffer = new byte[4096];
            }
        }

        /// <summary>
        /// Connects this instance to the server via TCP.
        /// </summary>
        /// <param name="result">The error message if any.</param>
        /// <param name="expectPublicIP">If true, there should be a reported PublicEndpoint (else errors if none exists).</param>
        /// <param name="useCachedIP">If true, expectPublicIP is ignored.</param>
        /// <returns>true on connected, false on not.</returns>
        public bool Connect(out string result, bool expectPublicIP = false, bool useCachedIP = false)
        {
            // A cached IP skips the public endpoint check. This also suppresses the connect log
            // lines below.
            if (useCachedIP)
            {
                expectPublicIP = false;
            }
            try
            {
                // Reconnecting closes any previous client first, so one instance never holds two
                // sockets.
                if (this.tcpClient != null)
                {
                    Log2.LogNoteT(null);
                    this.tcpClient.Close();
                }
                this.tcpClient = null;
                // Only a leading scheme is stripped, because the resolver needs a bare host name.
                // Replace removes every occurrence, not only the prefix.
                if (this.hostname.StartsWith("http://"))
                {
                    this.hostname = this.hostname.Replace("http://", "");
                }
                else if (this.hostname.StartsWith("https://"))
                {
                    this.hostname = this.hostname.Replace("https://", "");
                }
                IPAddress address = HostResolver.ResolveIPv4(this.hostname, out result, expectPublicIP);
                if (address == null)
                {
                    return false;
                }
                IPEndPoint endpoint = new IPEndPoint(address, this.port);
                // The client is IPv4-only, matching ResolveIPv4. NoDelay sends small requests
                // immediately instead of batching them.
                this.tcpClient = new TcpClient(AddressFamily.InterNetwork);
                this.tcpClient.NoDelay = true;
                if (expectPublicIP)
                {
                    Log2.LogInfo(string.Format("Connecting to {0}...", endpoint));
                }
                this.tcpClient.Connect(endpoint);
                if (expectPublicIP)
                {
                    Log2.LogInfo(string.Format("Connected to {0} ok.", endpoint));
                }
                result = null;
                return true;
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, null);
                // On failure the partly created client is closed and cleared, so later sends see a
                // null tcpClient and return null.
                if (this.tcpClient != null)
                {
                    this.tcpClient.Close();
                    this.tcpClient = null;
                }
                result = "Exception: " + Log2.FormatException(ex, false);
                return false;
            }
        }

        /// <summary>
        /// Disconnects this instance from the server (if currently connected).
        /// </summary>
        public void Disconnect()
        {
            if (this.tcpClient != null)
            {
                NetworkStream netStream = null;
                try
                {
                    netStream = this.tcpClient.GetStream();
                    if (netStream != null)
                    {
                        // The server is told the session is ending before the socket closes. V2
                        // sends a container disconnect message, and V1 sends the single byte 255.
                        if (this.protobuf)
                        {
                            byte[] userHeaderBytes = MessageServer.CreateDisconnectMessage();
                            netStream.Write(userHeaderBytes, 0, userHeaderBytes.Length);
                        }
                        else
                        {
                            netStream.WriteByte(255);
                        }
                        netStream.Close();
                    }
                }
                catch (Exception) // Closing anyway
                {
                }
                try
                {
                    this.tcpClient.Close();
                }
                catch (Exception)
                {
                }
                this.tcpClient = null;
                Log2.LogInfo("Disconnected.");
            }
        }

        /// <summary>Whether the currently connected TcpClient is connected.</summary>
        public bool IsConnected()
        {
            if (this.tcpClient == null)
            {
                Log2.LogNoteR(null);
                return false;
            }
            if (!this.tcpClient.Connected)
            {
                return false;
            }
            // Connected only reflects the last operation, so the socket state is probed as well.
            return SocketState.IsConnected(this.tcpClient);
        }

        /// <summary>
        /// Decodes the specified Protocol Buffers payload into the requested type (unless it's an error), which the caller is responsible for validating.
        /// Caller should always validate the code first!
        /// </summary>
        public static T UnpackMessage<T>(MessageServer.Response response) where T : class, new()
        {
            if (response == null)
            {
                Log2.LogNoteD(null);
                return null;
            }
            if (response.Payload == null)
            {
                Log2.LogNoteK(null);
                return null;
            }
            return DataHelpers.DeserializeProto<T>(response.Payload, true);
        }

        /// <summary>
        /// Decodes the specified JSON legacy/basic level container into the requested type (unless it's an error/null), which the caller is responsible for validating.
        /// Caller should always validate the code first!
        /// </summary>
        public static T AttemptDecodeJson<T>(MessageServer.Response response) where T : class
        {
            // One does not simply translate response code into object.
            if (response == null)
            {
                Log2.LogNoteD(null);
                return null;
            }
            // An empty payload is treated the same as a missing one, since empty text cannot hold
            // JSON.
            if (ArrayUtil.IsNullOrEmpty(response.Payload, false))
            {
                Log2.LogNoteK(null);
                return null;
            }
            string json = DataHelpers.Utf8BytesToString(response.Payload, true);
            if (json == null)
            {
                return null;
            }
            return DataHelpers.FromJson<T>(json, false, false);
        }

        /// <summary>
        /// Runs a single connected network operation.
        /// </summary>
        /// <param name="protobuf">True for new Sockets/GameServer "V2", false for old HTTP-like/SocketServer "V1".</param>
        /// <param name="host">The hostname.</param>
        /// <param name="port">The port number.</param>
        /// <param name="key">The serializer+decompressor key.</param>
        /// <param name="code">The V1 MessageCode.</param>
        /// <param name="data">The data to send.</param>
        /// <param name="result">The error message if any.</param>
        /// <param name="timeoutSeconds">The time-out for responses in seconds (default is 10 seconds).</param>
        /// <param name="expectPublicIP">If true, there should be a reported PublicEndpoint.</param>
        /// <returns>The result.</returns>
        public static MessageServer.Response SendBytesOnce(bool protobuf, string host, ushort port, string key, byte code, byte[] data, out string result, double? timeoutSeconds = null, bool expectPublicIP = false)
        {
            // The static helpers are V1-only. Each one opens a fresh connection, does one exchange
            // and disconnects, even when the send fails.
            if (protobuf)
            {
                Log2.LogNoteP(null);
                result = "Not valid for Sockets V2";
                return null;
            }
            // Binary serialization is forced to true here. SendBytesOnce sends raw bytes, and
            // SendObjectOnce serializes with protobuf.
            TcpMessenger networkUtil = new TcpMessenger(protobuf, host, port, key, true, timeoutSeconds);
            if (!networkUtil.Connect(out result, expectPublicIP, false))
            {
                return null;
            }
            MessageServer.Response res = networkUtil.Send(code, data);
            networkUtil.Disconnect();
            return res;
        }

        /// <summary>
        /// Runs a single connected network operation.
        /// </summary>
        /// <typeparam name="T">The object type.</typeparam>
        /// <param name="protobuf">True for new Sockets/GameServer "V2", false for old HTTP-like/SocketServer "V1".</param>
        /// <param name="host">The hostname.</param>
        /// <param name="port">The port number.</param>
        /// <param name="key">The serializer+decompressor key.</param>
        /// <param name="code">The V1 MessageCode.</param>
        /// <param name="data">The object to serialize and send.</param>
        /// <param name="result">The error message if any.</param>
        /// <param name="timeoutSeconds">The time-out for responses in seconds (default is 10 seconds).</param>
        /// <param name="expectPublicIP">If true, there should be a reported PublicEndpoint.</param>
        /// <returns>The result.</returns>
        public static MessageServer.Response SendObjectOnce<T>(bool protobuf, string host, ushort port, string key, byte code, T data, out string result, double? timeoutSeconds = null, bool expectPublicIP = false) where T : new()
        {
            if (protobuf)
            {
                Log2.LogNoteP(null);
                result = "Not valid for Sockets V2";
                return null;
            }
            TcpMessenger networkUtil = new TcpMessenger(protobuf, host, port, key, true, timeoutSeconds);
            if (!networkUtil.Connect(out result, expectPublicIP, false))
            {
                return null;
            }
            MessageServer.Response res = networkUtil.SendObject<T>(code, data);
            networkUtil.Disconnect();
            return res;
        }

        /// <summary>
        /// Sends a basic request (on V1 only) and returns the basic response.
        /// </summary>
        /// <param name="code">The V1 MessageCode.</param>
        /// <param name="data">The data to send (not pre-encrypted -- encryption/encoding is automatic).</param>
        /// <returns>The response.</returns>
        public MessageServer.Response Send(byte code, byte[] data)
        {
            if (this.protobuf)
            {
                Log2.LogNoteP(null);
                return null;
            }
            // Empty data is rejected because a zero-length body would leave only the code byte and
            // the terminator on the wire.
            if (ArrayUtil.IsNullOrEmpty(data, false))
            {
                Log2.LogNoteD(null);
                return null;
            }
            byte[] compressed = this.BuildRequestBytes(data);
            if (compressed == null)
            {
                return null;
            }
            return this.Exchange(code, compressed);
        }

        /// <summary>
        /// Sends a basic request (on V1 only) and returns the basic response.
        /// </summary>
        /// <param name="code">The V1 MessageCode.</param>
        /// <param name="data">The data to send (not pre-encrypted -- encryption/encoding is automatic).</param>
        /// <returns>The response.</returns>
        public MessageServer.Response SendText(byte code, string data)
        {
            if (this.protobuf)
            {
                Log2.LogNoteP(null);
                return null;
            }
            if (StringUtil.IsNullOrEmpty(data))
            {
                Log2.LogNoteD(null);
                return null;
            }
            byte[] compressed = this.BuildRequestBytes(data, true);
            if (compressed == null)
            {
                return null;
            }
            return this.Exchange(code, compressed);
        }

        /// <summary>
        /// Sends a basic object request to the server (on V1 only) and returns the basic response.
        /// </summary>
        /// <typeparam name="T">The object type.</typeparam>
        /// <param name="code">The V1 MessageCode.</param>
        /// <param name="data">The data to send (not pre-encrypted -- encryption/encoding is automatic).</param>
        /// <returns>The response.</returns>
        public MessageServer.Response SendObject<T>(byte code, T data) where T : new()
        {
            if (this.protobuf)
            {
                Log2.LogNoteP(null);
                return null;
            }
            byte[] compressed = this.BuildRequestBytes<T>(data);
            if (compressed == null)
            {
                return null;
            }
            return this.Exchange(code, compressed);
        }

        /// <summary>
        /// Sends a basic object request to the server (on V1 only) and returns the basic response.
        /// </summary>
        /// <typeparam name="T">The object type.</typeparam>
        /// <param name="code">The V1 MessageCode.</param>
        /// <param name="data">The data to send (not pre-encrypted -- encryption/encoding is automatic).</param>
        /// <returns>The response.</returns>
        public async Task<MessageServer.Response> SendObjectAsync<T>(byte code, T data) where T : new()
        {
            if (this.protobuf)
            {
                Log2.LogNoteP(null);
                return null;
            }
            byte[] compressed = this.BuildRequestBytes<T>(data);
            if (compressed == null)
            {
                return null;
            }
            return await this.ExchangeAsync(code, compressed);
        }

        /// <summary>
        /// Creates request bytes from the given object, for V1 only.
        /// </summary>
        private byte[] BuildRequestBytes<T>(T obj) where T : new()
        {
            if (this.binarySerialization)
            {
                byte[] data = DataHelpers.SerializeProto<T>(obj, true);
                if (data == null)
                {
                    return null;
                }
                return this.BuildRequestBytes(data);
            }
            string json = DataHelpers.ToJson<T>(obj);
            if (json == null)
            {
                return null;
            }
            return this.BuildRequestBytes(json, true);
        }

        /// <summary>
        /// Creates request bytes from the given string, for V1 only.
        /// </summary>
        private byte[] BuildRequestBytes(string data, bool encodeOption = true)
        {
            if (StringUtil.IsNullOrEmpty(data))
            {
                Log2.LogNoteD(null);
                return null;
            }
            return this.BuildRequestBytes(DataHelpers.StringToUtf8Bytes(data, encodeOption));
        }

        /// <summary>
        /// Creates request bytes from the given data bytes, for V1 only.
        /// </summary>
        private byte[] BuildRequestBytes(byte[] data)
        {
            if (ArrayUtil.IsNullOrEmpty(data, false))
            {
                Log2.LogNoteD(null);
                return null;
            }
            return PayloadCodec.EncryptAndDeflate(this.key, data, false);
        }

        /// <summary>
        /// Sends the given message to the server and returns the response.
        /// </summary>
        /// <param name="code">The message type enum.</param>
        /// <param name="data">The message data.</param>
        /// <returns>The response.</returns>
        private MessageServer.Response Exchange(byte code, byte[] data)
        {
            if (ArrayUtil.IsNullOrEmpty(data, false))
            {
                Log2.LogNoteD(null);
                return null;
            }
            if (this.tcpClient == null)
            {
                Log2.LogNoteR(null);
                return null;
            }
            // This is never true after the IsNullOrEmpty check above.
            if (data == null)
            {
                return null;
            }
            try
            {
                // Write to server...
                NetworkStream Stream = this.tcpClient.GetStream();
                // WriteFinite
                this.WriteRequest(Stream, code, data);
                // Set after the write, so the timeout applies to waiting for the reply. The value
                // is in milliseconds: the default of 10 seconds gives 10000.
                Stream.ReadTimeout = (int)(this.timeOutSeconds * 1000);
                ReceiveState responseData = new ReceiveState();
                // Reads stop on the first chunk that ends with the terminator or when the peer
                // closes (Read returns 0). A read that exceeds ReadTimeout throws, and the catch
                // below turns that into null.
                while (!responseData.IsComplete && (responseData.BytesRead = Stream.Read(this.buffer, 0, this.buffer.Length)) > 0)
                {
                    // ProcessBytes
                    this.ProcessBytes(responseData);
                }
                // Read from server...
                if (!responseData.MessageType.HasValue)
                {
                    Log2.LogStep("No result received.");
                    return null;
                }
                byte[] resultData = null;
                // A null Data means only the type byte arrived before the stream ended. The
                // response then carries a null payload, not an empty one.
                if (responseData.Data != null)
                {
                    // An empty payload is not passed to DecryptAndInflate. It becomes a
                    // zero-length array instead.
                    if (responseData.Data.Length != 0)
                    {
                        // Decompress
                        resultData = PayloadCodec.DecryptAndInflate(this.key, responseData.Data);
                        if (resultData == null)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        resultData = new byte[0];
                    }
                }
                // Convert to object.
                return new MessageServer.Response(responseData.MessageType.Value, resultData);
            }
            catch (SocketException se)
            {
                Log2.LogException(se, "SocketException");
                return null;
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, null);
                return null;
            }
        }

        /// <summary>
        /// Sends the given message to the server and returns the response.
        /// </summary>
        /// <param name="code">The message type enum.</param>
        /// <param name="data">The message data.</param>
        /// <returns>The response.</returns>
        private async Task<MessageServer.Response> ExchangeAsync(byte code, byte[] data)
        {
            if (ArrayUtil.IsNullOrEmpty(data, false))
            {
                Log2.LogNoteD(null);
                return null;
            }
            if (this.tcpClient == null)
            {
                Log2.LogNoteR(null);
                return null;
            }
            if (data == null)
            {
                return null;
            }
            try
            {
                // Write to server...
                NetworkStream Stream = this.tcpClient.GetStream();
                // WriteFinite
                this.WriteRequest(Stream, code, data);
                Stream.ReadTimeout = (int)(this.timeOutSeconds * 1000);
                ReceiveState responseData = new ReceiveState();
                // ReadTimeout applies to synchronous Read, so each async read is bounded by the
                // same time-out through ReadWithTimeoutAsync instead.
                while (!responseData.IsComplete && (responseData.BytesRead = await this.ReadWithTimeoutAsync(Stream)) > 0)
                {
                    // ProcessBytes
                    this.ProcessBytes(responseData);
                }
                // Read from server...
                if (!responseData.MessageType.HasValue)
                {
                    Log2.LogStep("No result received.");
                    return null;
                }
                byte[] resultData = null;
                // Unlike Exchange, an empty Data is still passed to DecryptAndInflate here.
                if (responseData.Data != null)
                {
                    // Decompress
                    resultData = PayloadCodec.DecryptAndInflate(this.key, responseData.Data);
                    if (resultData == null)
                    {
                        return null;
                    }
                }
                // Convert to object.
                return new MessageServer.Response(responseData.MessageType.Value, resultData);
            }
            catch (SocketException se)
            {
                Log2.LogException(se, "SocketException");
                return null;
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, null);
                return null;
            }
        }

        /// <summary>Reads one chunk into the buffer, cancelling the read if it does not complete within the time-out.</summary>
        private async Task<int> ReadWithTimeoutAsync(NetworkStream stream)
        {
            using (CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(this.timeOutSeconds)))
            {
                return await stream.ReadAsync(this.buffer, 0, this.buffer.Length, cancel.Token);
            }
        }

        /// <summary>
        /// Internally sends a message over the TCP stream.
        /// This is the common path for all V1 communications.
        /// </summary>
        private void WriteRequest(NetworkStream stream, byte code, byte[] data)
        {
            // The wire form for V1 is one code byte, then the encrypted and deflated body, then a
            // single zero byte.
            stream.WriteByte(code);
            stream.Write(data, 0, data.Length);
            // This single zero byte ends the request. Replies end with four zero bytes, which
            // ProcessBytes looks for.
            stream.WriteByte(0);
        }

        /// <summary>
        /// Processes any newly received bytes from the server for V1 messages.
        /// Used by and assumes a common state data object to aggregate received byte chunks.
        /// </summary>
        private void ProcessBytes(ReceiveState data)
        {
            // The type byte only occupies the first chunk: before it is known the payload starts
            // at offset 1, afterwards at 0. The four trailing zero bytes count toward sizeEnd, so
            // a first chunk needs at least 5 bytes to be terminal.
            int sizeStart = data.MessageType.HasValue ? 0 : 1;
            int sizeEnd = 4 + sizeStart;
            // BytesRead is always positive when called from the read loops, so this only guards
            // direct calls with an empty chunk.
            if (data.BytesRead < sizeStart)
            {
                return;
            }
            if (!data.MessageType.HasValue)
            {
                data.MessageType = this.buffer[0];
            }
            // A chunk ends the reply when its own last four bytes are zero. A terminator split
            // across two reads is detected below, once the accumulated Data ends with it.
            if (data.BytesRead >= sizeEnd && this.buffer[data.BytesRead - 1] == 0 && this.buffer[data.BytesRead - 2] == 0
                    && this.buffer[data.BytesRead - 3] == 0 && this.buffer[data.BytesRead - 4] == 0)
            {
                // Final and complete.
                if (data.BytesRead > sizeEnd)
                {
                    if (data.Data == null)
                    {
                        data.Data = ArrayHelper.CopyRange(this.buffer, sizeStart, data.BytesRead - sizeEnd, true, 0);
                    }
                    else
                    {
                        ArrayHelper.AppendRange(ref data.Data, this.buffer, sizeStart, data.BytesRead - sizeEnd);
                    }
                }
                else if (data.Data == null)
                {
                    data.Data = new byte[0];
                }
                data.IsComplete = true;
            }
            else
            {
                // This is a non-terminal chunk. Everything after the optional type byte is payload
                // and is appended in arrival order.
                if (data.BytesRead > sizeStart)
                {
                    if (data.Data == null)
                    {
                        data.Data = ArrayHelper.CopyRange(this.buffer, sizeStart, data.BytesRead - sizeStart, true, 0);
                    }
                    else
                    {
                        ArrayHelper.AppendRange(ref data.Data, this.buffer, sizeStart, data.BytesRead - sizeStart);
                    }
                }
                if (data.Data != null && data.Data.Length >= 4 && data.Data[data.Data.Length - 1] == 0 && data.Data[data.Data.Length - 2] == 0
                        && data.Data[data.Data.Length - 3] == 0 && data.Data[data.Data.Length - 4] == 0)
                {
                    Array.Resize(ref data.Data, data.Data.Length - 4);
                    data.IsComplete = true;
                }
            }
        }

        /// <summary>
        /// Wraps the given object in a container message (on V2 only), sends it and returns the response.
        /// </summary>
        /// <param name="code">The V2 Msg Code.</param>
        /// <param name="obj">The object to send (unencrypted, unwrapped).</param>
        /// <param name="senderEndpointC">True if the sender end point should be sent (client only).</param>
        /// <param name="senderEndpointE">True if the sender end point should be sent (GameServer only).</param>
        /// <param name="send">Whether to wait for a response (else only the write is done).</param>
        /// <returns>The result.</returns>
        public MessageServer.Response SendObjectWithContainer<T>(byte code, T obj, bool senderEndpointC = true, bool senderEndpointE = false, bool senderEndpointR = false, bool send = true) where T : new()
        {
            if (!this.protobuf)
            {
                Log2.LogNoteP(null);
                return null;
            }
            byte[] data = this.SerializeForContainer<T>(obj);
            if (data == null)
            {
                return null;
            }
            // This returns null when the combination of sender endpoint flags has no container
            // type. The send is then abandoned.
            MessageServer.ContainerMessageType? type = MessageServer.GetContainerType(senderEndpointC, senderEndpointE, senderEndpointR);
            if (!type.HasValue)
            {
                return null;
            }
            byte[] requestBytes = MessageServer.BuildMessage(this.key, type.Value, code, data);
            if (requestBytes == null)
            {
                return null;
            }
            return this.SendContainerBytes(requestBytes, send);
        }

        /// <summary>
        /// Generates request bytes from the given object, for V2 only.
        /// </summary>
        private byte[] SerializeForContainer<T>(T data) where T : new()
        {
            if (this.binarySerialization)
            {
                return DataHelpers.SerializeProto<T>(data, true);
            }
            string json = DataHelpers.ToJson<T>(data);
            if (json == null)
            {
                return null;
            }
            return DataHelpers.StringToUtf8Bytes(json, true);
        }

        /// <summary>
        /// Sends the given container bytes and returns the resulting data if available.
        /// </summary>
        /// <param name="data">The data to send (pre-encrypted and prefixed).</param>
        /// <param name="send">Whether to wait for a response.</param>
        /// <returns>The result.</returns>
        private MessageServer.Response SendContainerBytes(byte[] data, bool send = true)
        {
            if (ArrayUtil.IsNullOrEmpty(data, false))
            {
                Log2.LogNoteD(null);
                return null;
            }
            if (this.tcpClient == null)
            {
                Log2.LogNoteR(null);
                return null;
            }
            NetworkStream stream;
            try
            {
                stream = this.tcpClient.GetStream();
                stream.Write(data, 0, data.Length);
            }
            catch (SocketException se)
            {
                Log2.LogException(se, "Write - SocketException");
                return null;
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, "Write");
                return null;
            }
            // Without a wait, a placeholder response of type 0 and no payload signals a successful
            // write only.
            if (!send)
            {
                return new MessageServer.Response(0);
            }
            try
            {
                ResponseHolder fromBytes = new ResponseHolder();
                stream.ReadTimeout = (int)(this.timeOutSeconds * 1000);
                // Reading is polled against a wall-clock deadline instead of blocking. ReadChunk
                // is only called when bytes are already available, so the loop spins until a
                // response arrives or the deadline passes.
                DateTime limit = DateTime.UtcNow.AddSeconds(this.timeOutSeconds);
                MessageServer.ClientConnection container = new MessageServer.ClientConnection {
                    Client = this.tcpClient
                };
                fromBytes.Response = null;
                MessageServer.ReceiveOptions netFormat = new MessageServer.ReceiveOptions {
                    Key = this.key,
                    Callback = new MessageServer.DataHandler(fromBytes.Capture)
                };
                // No size limit is placed on incoming container messages.
                netFormat.MaxSize = null;
                while (DateTime.UtcNow < limit && fromBytes.Response == null)
                {
                    // Only as many bytes as are already buffered are handed to ReadChunk, so it
                    // should not block. A false return stops polling early.
                    if (this.tcpClient.Available > 0 && !MessageServer.ReadChunk(container, this.tcpClient.Available, out _, out _, netFormat))
                    {
                        Log2.LogStep("Could not process response messages.");
                        break;
                    }
                }
                // Both timeout and a parse failure end here with null.
                if (fromBytes.Response == null)
                {
                    Log2.LogStep("No response received.");
                    return null;
                }
                return fromBytes.Response;
            }
            catch (SocketException se)
            {
                Log2.LogException(se, "Read - SocketException");
                return null;
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, "Read");
                return null;
            }
        }

        /// <summary>Aggregated state of a V1 response being received.</summary>
        private class ReceiveState
        {
            public byte[] Data;
            public int BytesRead;
            public bool IsComplete;
            public byte? MessageType;
        }

        /// <summary>Captures the first container response.</summary>
        private sealed class ResponseHolder
        {
            public MessageServer.Response Response;

            /// <summary>
            /// Storing the response stops the polling loop. Setting keep to false tells the reader
            /// not to keep the message.
            /// </summary>
            internal MessageServer.ContainerWithData Capture(byte type, byte[] data, out bool keep)
            {
                this.Response = new MessageServer.Response(type, data);
                keep = false;
                return null;
            }
        }
    }
}
