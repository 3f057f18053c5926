/*
 * Holds the shared constants and the static helpers that turn typed payloads into framed
 * NetworkPacket bytes and back. On the send side, BuildPacket validates the message id, serializes
 * the payload with protobuf and encodes the body per the chosen CompressionMethod, and Serialize
 * then wraps that packet in protobuf again. On the receive side, ParsePacket checks the byte
 * range, deserializes the frame, repeats the id check and decodes the body with the matching
 * inverse, after which ReadPayload turns the body into a typed message. The byte-order overloads
 * are what the message classes' ToNetworkOrder and ToHostOrder call for each numeric field.
 */
using App.Core;
using Utilities;

namespace Game {
    public partial class NetworkMessages {

        public const string ServerAddress = "203.0.113.10";

        public const string ConnectionKey = "CONNECTION_KEY_PLACEHOLDER";

        public const ushort ServerPort = 50010;

        public const int Timeout45 = 45;

        public const int Timeout54 = 54;

        public const int Count8 = 8;

        public const float UnitScale = 1.0f;

        public const int Retries = 3;
        public const int SlotAlt = 16;


        /// <summary>
        /// The user id that PlayerId prints and parses as the word Monitor.
        /// </summary>
        public const ushort MonitorUserId = 64000;

        /// <summary>
        /// The user id that PlayerId prints and parses as A.
        /// </summary>
        public const ushort AdminUserId = 30090;

        public const sbyte Offset18 = 18;
        public const sbyte Offset12 = 12;

        /// <summary>
        /// The key passed to every PayloadCodec encrypt and decrypt call in BuildPacket and
        /// ParsePacket, so sender and receiver must hold the same value.
        /// </summary>
        public const string MessageKey = "MESSAGE_KEY_PLACEHOLDER";
        public const int ChunkSmall = 32;

        public const int ChunkLarge = 64;

        public const int SlotCount = 16;
        public const int ChunkMedium = 64;
        public const int ChunkAlt = 64;
        public const int ChunkAlt2 = 64;

        public const int WindowAlt = 128;
        public const int WindowSize = 128;
        public const int WindowSmall = 32;

        public const uint MaxFrame = 8 * 1024;

        public const ushort ControlPort = 2996;

        #region Host/Network Order Conversations

        /// <summary>
        /// Swaps TableId and UserId separately, and the two halves keep their positions. For
        /// example, on a little-endian host (1, 2) becomes (256, 512).
        /// </summary>
        public static PlayerId ToNetworkOrder(PlayerId id) {
            return new PlayerId(ToNetworkOrder(id.TableId), ToNetworkOrder(id.UserId));
        }

        public static PlayerId ToHostOrder(PlayerId id) {
            return new PlayerId(ToHostOrder(id.TableId), ToHostOrder(id.UserId));
        }

        /// <summary>
        /// IPAddress.HostToNetworkOrder reverses the bytes on a little-endian host and returns the
        /// value unchanged on a big-endian one. Each overload here is therefore its own inverse on
        /// either kind of host.
        /// </summary>
        public static int ToNetworkOrder(int value) {
            return System.Net.IPAddress.HostToNetworkOrder(value);
        }

        /// <summary>
        /// null stays null, so optional fields remain absent after conversion.
        /// </summary>
        public static int? ToNetworkOrder(int? value) {
            if (!value.HasValue) {
                return null;
            }

            return System.Net.IPAddress.HostToNetworkOrder(value.Value);
        }

        /// <summary>
        /// An unsigned value goes through the signed overload by an unchecked cast and back, which
        /// keeps its bit pattern. For example, 0x01020304 becomes 0x04030201 on a little-endian
        /// host.
        /// </summary>
        public static uint ToNetworkOrder(uint value) {
            return (uint)System.Net.IPAddress.HostToNetworkOrder((int)value);
        }

        public static short ToNetworkOrder(short value) {
            return System.Net.IPAddress.HostToNetworkOrder(value);
        }

        /// <summary>
        /// For example, on a little-endian host 64000 (0xFA00) casts to the short -1536, swaps to
        /// 0x00FA and comes back as 250.
        /// </summary>
        public static ushort ToNetworkOrder(ushort value) {
            return (ushort)System.Net.IPAddress.HostToNetworkOrder((short)value);
        }

        public static ushort? ToNetworkOrder(ushort? value) {
            if (!value.HasValue) {
                return null;
            }

            return ToNetworkOrder(value.Value);
        }

        /// <summary>
        /// Only Year is swapped; Month and Day are copied unchanged.
        /// </summary>
        public static CalendarDate ToNetworkOrder(CalendarDate value) {
            return new CalendarDate(ToNetworkOrder(value.Year), value.Month, value.Day);
        }

        /// <summary>
        /// Converts Date through the CalendarDate overload and copies Time unchanged.
        /// </summary>
        public static BlockExpiry ToNetworkOrder(BlockExpiry value) {
            return new BlockExpiry(ToNetworkOrder(value.Date), value.Time);
        }

        /// <summary>
        /// Inverse family of the overloads above, built on IPAddress.NetworkToHostOrder. It
        /// performs the same swap, so ToHostOrder(ToNetworkOrder(x)) gives x back.
        /// </summary>
        public static int ToHostOrder(int value) {
            return System.Net.IPAddress.NetworkToHostOrder(value);
        }

        public static int? ToHostOrder(int? value) {
            if (!value.HasValue) {
                return null;
            }

            return System.Net.IPAddress.NetworkToHostOrder(value.Value);
        }

        public static uint ToHostOrder(uint value) {
            return (uint)System.Net.IPAddress.NetworkToHostOrder((int)value);
        }

        public static short ToHostOrder(short value) {
            return System.Net.IPAddress.NetworkToHostOrder(value);
        }

        public static ushort ToHostOrder(ushort value) {
            return (ushort)System.Net.IPAddress.NetworkToHostOrder((short)value);
        }

        public static ushort? ToHostOrder(ushort? value) {
            if (!value.HasValue) {
                return null;
            }

            return ToHostOrder(value.Value);
        }

        public static CalendarDate ToHostOrder(CalendarDate value) {
            return new CalendarDate(ToHostOrder(value.Year), value.Month, value.Day);
        }

        public static BlockExpiry ToHostOrder(BlockExpiry value) {
            return new BlockExpiry(ToHostOrder(value.Date), value.Time);
        }

        #endregion

        #region ToBytes/FromBytes

        /// <summary>
        /// Builds the packet and serializes the whole frame. It returns null whenever BuildPacket
        /// refuses the id or compression or fails to encode.
        /// </summary>
        public static byte[] Serialize<T>(MessageId id, T payload, CompressionMethod compression = CompressionMethod.Encrypted, byte priority = 0) where T : new() {
            NetworkPacket packet = BuildPacket(id, payload, compression, priority);

            if (packet == null) {
                return null;
            }

            return DataHelpers.SerializeProto(packet, true);
        }

        /// <summary>
        /// Always uses Id120, and takes priority before compression, which is the reverse of the
        /// parameter order in the id overload.
        /// </summary>
        public static byte[] Serialize<T>(T payload, byte priority, CompressionMethod compression = CompressionMethod.Encrypted) where T : new() {
            return Serialize(MessageId.Id120, payload, compression, priority);
        }

        public static NetworkPacket BuildPacket<T>(T payload, byte priority, CompressionMethod compression = CompressionMethod.Encrypted) where T : new() {
            return BuildPacket(MessageId.Id120, payload, compression, priority);
        }

        /// <summary>
        /// Validation comes before any work: id 0 and ids outside 70..126 return null. A null
        /// payload gives a packet with Id, Priority and Compression set but no Body, and the
        /// compression switch is skipped for it. Each encoding step returns null on failure rather
        /// than a partial packet.
        /// </summary>
        public static NetworkPacket BuildPacket<T>(MessageId id, T payload, CompressionMethod compression = CompressionMethod.Encrypted, byte priority = 0) where T : new() {
            if (id == 0) {
                Log2.LogStep("Message Id is not set.");
                return null;
            }

            if (id < MessageId.Id70 || id > MessageId.Id126) {
                Log2.LogStep("Bad message id: " + id);
                return null;
            }

            NetworkPacket packet = new NetworkPacket();

            packet.Id = id;
            packet.Priority = priority;

            packet.Compression = compression;

            if (payload == null) {
                return packet;
            }

            switch (compression) {
                case CompressionMethod.None:
                    packet.Body = DataHelpers.SerializeProto(payload, true);

                    if (packet.Body == null) {
                        return null;
                    }

                    break;

                // Serializes the payload, then encrypts that same array in place with MessageKey.
                // An empty serialization is sent without encryption.
                case CompressionMethod.Encrypted:
                    packet.Body = DataHelpers.SerializeProto(payload, true);

                    if (packet.Body == null) {
                        return null;
                    }

                    if (packet.Body.Length > 0) {
                        if (!PayloadCodec.EncryptInPlace(MessageKey, packet.Body, 0)) {
                            return null;
                        }
                    }

                    break;

                // Deflates through PayloadCodec.Deflate, which ParsePacket undoes with Inflate. An
                // empty serialization is sent without deflating.
                case CompressionMethod.Compressed:
                    byte[] rawBody = DataHelpers.SerializeProto(payload, true);

                    if (rawBody == null) {
                        return null;
                    }

                    if (rawBody.Length > 0) {
                        packet.Body = PayloadCodec.Deflate(rawBody, false);

                        if (packet.Body == null) {
                            return null;
                        }
                    }
                    else {
                        packet.Body = rawBody;
                    }

                    break;

                // Uses EncryptAndDeflate, whose inverse in ParsePacket is DecryptAndInflate, so
                // the two must change together.
                case CompressionMethod.CompressedEncrypted:
                    byte[] plainBody = DataHelpers.SerializeProto(payload, true);

                    if (plainBody == null) {
                        return null;
                    }

                    if (plainBody.Length > 0) {
                        packet.Body = PayloadCodec.EncryptAndDeflate(MessageKey, plainBody, false);

                        if (packet.Body == null) {
                            return null;
                        }
                    }
                    else {
                        packet.Body = plainBody;
                    }

                    break;


                // NotSet and any value outside the four methods return null. The aliases resolve
                // to None or Encrypted and take those cases.
                case CompressionMethod.NotSet:
                    Log2.LogStep("The compression method was not set.");
                    return null;

                default:
                    Log2.LogStep("Unsupported compression method: " + compression);
                    return null;
            }

            return packet;
        }

        public static byte[] ToBytes(NetworkPacket packet) {
            return DataHelpers.SerializeProto(packet, true);
        }

        /// <summary>
        /// Checks the source range, deserializes the slice into a NetworkPacket, repeats
        /// BuildPacket's id checks and then decodes Body in place with the inverse of its
        /// Compression. Any failed step returns null. For example, 20 bytes of data with offset 15
        /// and count 10 are refused, because 25 exceeds 20.
        /// </summary>
        public static NetworkPacket ParsePacket(byte[] data, int offset, int count) {
            if (ArrayUtil.A(data)) {
                Log2.LogNoteK();
                return null;
            }

            if (offset < 0 || count <= 0) {
                Log2.LogNoteD();
                return null;
            }

            if (offset + count > data.Length) {
                Log2.LogStep("Not enough data.");
                return null;
            }

            NetworkPacket packet = DataHelpers.DeserializeProtoRange<NetworkPacket>(data, offset, count, true);

            if (packet == null) {
                return null;
            }

            if (packet.Id == 0) {
                Log2.LogStep("Message Id is not set.");
                return null;
            }

            if (packet.Id < MessageId.Id70 || packet.Id > MessageId.Id126) {
                Log2.LogStep("Bad message id: " + (byte)packet.Id);
                return null;
            }

            // Decoding runs only when ArrayUtil.B of the body is above zero. A packet that fails
            // that gate is returned whatever its Compression says, NotSet included.
            if (ArrayUtil.B(packet.Body) > 0) {
                switch (packet.Compression) {
                    case CompressionMethod.None:
                        break;

                    case CompressionMethod.Encrypted:
                        byte[] decrypted = PayloadCodec.DecryptBytes(MessageKey, packet.Body);

                        if (decrypted == null) {
                            return null;
                        }

                        packet.Body = decrypted;

                        break;

                    case CompressionMethod.Compressed:
                        byte[] inflated = PayloadCodec.Inflate(packet.Body);

                        if (inflated == null) {
                            return null;
                        }

                        packet.Body = inflated;

                        break;

                    case CompressionMethod.CompressedEncrypted:
                        byte[] decoded = PayloadCodec.DecryptAndInflate(MessageKey, packet.Body);

                        if (decoded == null) {
                            return null;
                        }

                        packet.Body = decoded;

                        break;

                    case CompressionMethod.NotSet:
                        Log2.LogStep("The compression method was not set.");
                        return null;

                    default:
                        Log2.LogStep("Unsupported compression method: " + (byte)packet.Compression);
                        return null;
                }
            }

            return packet;
        }

        /// <summary>
        /// data must be non-null, since its Length is read before the main overload's checks run.
        /// </summary>
        public static NetworkPacket ParsePacket(byte[] data) {
            return ParsePacket(data, 0, data.Length);
        }

        /// <summary>
        /// A null buffer becomes null data with offset and count 0, which the main overload refuses
        /// at its first or second check.
        /// </summary>
        public static NetworkPacket ParsePacket(PeerHelper.PacketBuffer buffer) {
            return ParsePacket(buffer?.Data, buffer?.Offset ?? 0, buffer?.Length ?? 0);
        }

        /// <summary>
        /// Round-trips the packet through protobuf and ParsePacket, so the copy is a separate
        /// object. Its Body still goes through the decode step for its Compression, so a packet
        /// whose body is encoded, as BuildPacket returns it, comes back with a decoded body.
        /// </summary>
        public static NetworkPacket CopyPacket(NetworkPacket packet) {
            if (packet == null) {
                Log2.LogNoteD();
                return null;
            }

            byte[] bytes = DataHelpers.SerializeProto(packet, true);

            if (bytes == null) {
                return null;
            }

            return ParsePacket(bytes);
        }

        /// <summary>
        /// Deserializes Body as T and does no decoding of its own, so Body must already be decoded,
        /// as ParsePacket leaves it. A null packet or body logs and returns null.
        /// </summary>
        internal static T ReadPayload<T>(NetworkPacket packet) where T : class, new() {
            if (packet == null) {
                Log2.LogNoteD();
                return null;
            }
            else if (packet.Body == null) {
                Log2.LogNoteK();
                return null;
            }

            return DataHelpers.DeserializeProto<T>(packet.Body, true);
        }

        public static byte[] SerializeObject<T>(T value) where T : new() {
            return DataHelpers.SerializeProto(value, true);
        }

        public static T DeserializeObject<T>(byte[] data) where T : class, new() {
            return DataHelpers.DeserializeProto<T>(data, true);
        }

        /// <summary>
        /// A struct cannot signal failure with null, so success is reported through ok.
        /// </summary>
        public static T DeserializeStruct<T>(byte[] data, out bool ok) where T : struct {
            return DataHelpers.TryDeserializeProto<T>(data, out ok, true);
        }

        public static bool HasData(byte[] data) {
            return ArrayUtil.B(data) > 0;
        }

        /// <summary>
        /// A null packet logs and returns false. Otherwise the ArrayUtil.B value of Body decides
        /// the result.
        /// </summary>
        public static bool HasPayload(NetworkPacket packet) {
            if (packet == null) {
                Log2.LogNoteD();
                return false;
            }

            if (ArrayUtil.B(packet.Body) == 0) {
                return false;
            }

            return true;
        }

        #endregion

    }
}
