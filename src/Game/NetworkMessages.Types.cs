/*
 * Declares the protobuf message contracts and enums that clients and servers exchange, nested in
 * the partial NetworkMessages class whose other part holds the constants and byte-order helpers
 * these types call. Many message classes pair ToNetworkOrder and ToHostOrder methods. These mutate
 * their own multi-byte numeric fields in place and recurse into nested messages, so one call on
 * the root converts a whole message tree. Copy constructors rebuild nested message objects through
 * those objects' own copy constructors, so a copy can be converted without touching its source.
 * Room and PlayerId also carry validation, comparison and text forms that the rest of the code
 * uses for matching and logging.
 */
using System.Collections.Generic;
using System.Reflection;
using App.Core;
using ProtoBuf;
using Utilities;

namespace Game {
    public partial class NetworkMessages {

        /// <summary>
        /// Recorded in NetworkPacket.Compression to say how Body was encoded, and both BuildPacket
        /// and ParsePacket switch on it. The alias members share numeric values with None or
        /// Encrypted, so on the wire they cannot be told apart from those, and ToString of such a
        /// value may print any name that shares it. BuildPacket rejects NotSet (0) when a payload
        /// is given, and ParsePacket rejects it when the body passes its length gate.
        /// </summary>
        public enum CompressionMethod : byte {
            NotSet = 0,
            None = 1,
            Compressed = 2,
            Encrypted = 3,
            CompressedEncrypted = 4,
            Default = Encrypted,
            Auto = Encrypted,
            Standard = Encrypted,
            Unreliable = None,
            ReliableOrdered = None,
        }

        /// <summary>
        /// Numbering starts at 1, so a default-initialized UserRoomEntry.Role of 0 matches no
        /// member and prints as the number 0.
        /// </summary>
        public enum UserRole : byte {
            Primary = 1,
            Secondary = 2,
            Tertiary = 3,
            Quaternary = 4,
        }

        public enum ServerKind : byte {
            Kind0 = 0,
            Kind1 = 1,
        }

        public enum SlotState : byte {
            State0 = 0,
            State1 = 1,
            State2 = 2,
            State3 = 3,
            State4 = 4,
            State5 = 5,
            State6 = 6,
            State7 = 7,
            State8 = 8,
        }

        /// <summary>
        /// Backed by sbyte because NamedValue.Kind is serialized through it; Tier0 (0) is the value
        /// a default NamedValue carries.
        /// </summary>
        public enum EntryKind : sbyte {
            Tier0 = 0,
            Tier1 = 1,
            Tier2 = 2,
            Tier3 = 3,
            Tier4 = 4,
            Tier5 = 5,
            Tier6 = 6,
            Tier7 = 7,
        }

        /// <summary>
        /// Backed by sbyte and used as MessageEnvelope.Kind; Phase0 (0) is what the parameterless
        /// envelope constructor leaves.
        /// </summary>
        public enum LinkState : sbyte {
            Phase0 = 0,
            Phase1 = 1,
            Phase2 = 2,
            Phase3 = 3,
        }

        public enum ProfileState : byte {
            Level0 = 0,
            Level1 = 1,
            Level2 = 2,
            Level3 = 3,
            Level4 = 4,
            Level5 = 5,
        }

        /// <summary>
        /// Backed by byte, so the GameType &gt; 0 and GameType &lt;= 0 tests in Room amount to
        /// testing against Unset (0). Normal is an alias of NormalGameOld, so either name
        /// serializes as 1 and may print as either.
        /// </summary>
        [Obfuscation]
        public enum GameType : byte {
            Unset = 0,
            NormalGameOld = 1,
            Competitive = 2,
            Casual = 3,
            TestCustomGame = 4,
            UnusedGameType2 = 5,
            UnusedGameType3 = 6,
            UnusedGameType4 = 7,
            UnusedGameType5 = 8,
            UnusedGameType6 = 9,
            Private = 10,
            Local = 11,
            Normal = NormalGameOld,
        }

        /// <summary>
        /// The members at the end are aliases that share values with earlier members, so a value
        /// such as 1 may print as LobbyLoginFailed or as LoginFailed. DisconnectInfo2.ToString
        /// reads Reason as a JoinFailure only when the area is LobbyJoinFailed.
        /// </summary>
        [Obfuscation]
        public enum DisconnectArea : sbyte {
            Unknown = 0,
            LobbyLoginFailed = 1,
            LobbyCreateFailed = 2,
            LobbyJoinFailed = 3,
            LobbyStartGame = 4,
            LobbyCancelStartGame = 5,
            LobbyOther = 6,
            PreGameDisconnectedFromGame = 7,
            PreGameLocalPlayerQuitGame = 8,
            LogoutFromServer = 9,
            LobbyConnectionLost = 10,
            NetworkControlExit = 11,
            MpSystemExit = 12,
            DuplicateGame = 13,
            ContactUnknown = 14,
            GamePlayExit = 15,
            NewGameStartFailed = 16,
            Client = 17,
            Testing = 99,
            LoginFailed = LobbyLoginFailed,
            NewGame = LobbyStartGame,
            PreGame = PreGameDisconnectedFromGame,
            LeftGame = PreGameLocalPlayerQuitGame,
            LoggedOutByServer = LogoutFromServer,
            NoServerMessages = LobbyConnectionLost,
            ThreadShutdown = NetworkControlExit,
            MainExit = MpSystemExit,
        }

        /// <summary>
        /// Identifies a room by program name, game type and an optional room name. Each ProtoMember
        /// number is the field's tag in the serialized form, here and in every contract below, so
        /// renumbering or reusing a tag changes what peers decode.
        /// </summary>
        [ProtoContract]
        [Obfuscation]
        public class Room {
            [ProtoMember(1)]
            public string ProgramName;

            [ProtoMember(2)]
            public GameType GameType;

            [ProtoMember(3)]
            public string RoomName;

            /// <summary>
            /// Leaves every field at its default, GameType Unset with null strings, which is
            /// exactly the state IsSetup reports as not set up.
            /// </summary>
            public Room() {
            }
            /// <summary>
            /// GameType defaults to Competitive. RoomName is kept only when StringUtil.a accepts it
            /// and is otherwise stored as null, and the null checks in ToString rely on that. A
            /// missing program name is only logged, not refused: new Room(null) logs and still
            /// yields a Competitive room whose ProgramName is null.
            /// </summary>
            public Room(string programName, GameType gameType = NetworkMessages.GameType.Competitive, string roomName = null) {
                ProgramName = programName;
                GameType = gameType;
                RoomName = StringUtil.a(roomName) ? roomName : null;

                if (GameType > 0 && ProgramName == null) {
                    Log2.LogStep("No program name.");
                }
            }

            /// <summary>
            /// Copies r field by field with the same RoomName normalization and logging as the main
            /// constructor. A null r leaves the default room, which IsSetup rejects.
            /// </summary>
            public Room(Room r) {
                if (r == null) {
                    return;
                }

                ProgramName = r.ProgramName;
                GameType = r.GameType;
                RoomName = StringUtil.a(r.RoomName) ? r.RoomName : null;

                if (GameType > 0 && ProgramName == null) {
                    Log2.LogStep("No program name.");
                }
            }

            /// <summary>
            /// Rejects, in this order: a fully default room, a ProgramName that StringUtil.A flags,
            /// GameType Unset, and a Casual or Competitive room whose RoomName StringUtil.a
            /// accepts. Only the first case honours showErrorIfNot; the others always log. A room
            /// name accepted by StringUtil.a can therefore pass only with another game type, for
            /// example Private or Local.
            /// </summary>
            public bool IsSetup(bool showErrorIfNot = true) {
                if (GameType == 0 && ProgramName == null && RoomName == null) {
                    if (showErrorIfNot) {
                        Log2.LogNoteR();
                    }
                    return false;
                }

                if (StringUtil.A(ProgramName)) {
                    Log2.LogStep("No program name.");
                    return false;
                }

                // GameType is a byte enum, so this only catches Unset (0).
                if (GameType <= 0) {
                    Log2.LogStep(string.Format("Bad game type: {0}.", GameType));
                    return false;
                }

                if (GameType == NetworkMessages.GameType.Casual || GameType == NetworkMessages.GameType.Competitive) {
                    if (StringUtil.a(RoomName)) {
                        Log2.LogStep(string.Format("Game type is {0} but room name is not empty ({1}) ({2}).",
                            GameType, RoomName, ProgramName));

                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// True only for a Competitive room whose RoomName StringUtil.A flags. ToString prints
            /// such a room as nothing but its ProgramName.
            /// </summary>
            public bool IsStandard() {
                if (GameType == NetworkMessages.GameType.Competitive 
                 && StringUtil.A(RoomName)) {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Match test used in place of equality. The ProgramName pair must satisfy StringUtil.A
            /// and the game types must be equal. Room names decide the result only when both sides
            /// pass StringUtil.a, so a named room matches an unnamed room of the same program and
            /// type. A null argument logs and returns false.
            /// </summary>
            public bool Is(NetworkMessages.Room r) {
                if (r == null) {
                    Log2.LogNoteD();
                    return false;
                }

                if (!StringUtil.A(ProgramName, r.ProgramName)) {
                    return false;
                }

                if (GameType != r.GameType) {
                    return false;
                }

                if (StringUtil.a(RoomName) && StringUtil.a(r.RoomName)
                 && !StringUtil.A(RoomName, r.RoomName)) {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// For example, a room IsStandard accepts with ProgramName "Chess" prints "Chess".
            /// ProgramName "Chess" with GameType Private and RoomName "club" prints
            /// "Chess:Private:club", and the same room with RoomName null prints "Chess:Private". A
            /// null ProgramName prints as "(unset)" in its place.
            /// </summary>
            public override string ToString() {
                if (IsStandard()) {
                    if (ProgramName == null) {
                        return "(unset)";
                    }
                    else {
                        return string.Format("{0}", ProgramName);
                    }
                }
                
                if (ProgramName == null) {
                    if (RoomName == null) {
                        return string.Format("(unset):{0}", GameType);
                    }

                    return string.Format("(unset):{0}:{1}", GameType, RoomName);
                }
                else if (RoomName == null) {
                    return string.Format("{0}:{1}", ProgramName, GameType);
                }

                return string.Format("{0}:{1}:{2}", 
                    ProgramName, GameType, RoomName);
            }
        }

        [Obfuscation]
        public enum BanType : byte {
            /// <summary>
            /// NotBanned is 0, so a BanType field that was never set reads as not banned.
            /// </summary>
            NotBanned = 0,
            Custom = 1,
            Language = 2,
            Abusive = 3,
            Quitting = 4,
            Cheating = 5,
            Behaviour = 6,
            Disconnecting = 7,
        }

        #region UseMsg Messages

        [ProtoContract]
        public class TableIndex {
            [ProtoMember(1)]
            public ushort TableIndex2;
        }

        /// <summary>
        /// Wraps a LinkState tag, a label and an opaque byte payload. It has no byte-order methods,
        /// so the payload bytes are sent exactly as given.
        /// </summary>
        [ProtoContract]
        public class MessageEnvelope {
            [ProtoMember(1)]
            public LinkState Kind;

            [ProtoMember(2)]
            public string Label;

            [ProtoMember(3)]
            public byte[] Payload;

            public MessageEnvelope() {
            }

            public MessageEnvelope(LinkState kind) {
                Kind = kind;
            }
        }

        /// <summary>
        /// Has no byte-order methods, so its ushort and uint members (Level, Capacity, Port,
        /// Timeout, Revision) are serialized with whatever values the caller set. RoomInfo nests a
        /// full Room.
        /// </summary>
        [ProtoContract]
        public class RoomDetails {
            [ProtoMember(1)]
            public string Title;

            [ProtoMember(2)]
            public char Grade;

            [ProtoMember(3)]
            public ushort Level;

            [ProtoMember(4)]
            public Room RoomInfo;

            [ProtoMember(5)]
            public ushort Capacity;

            [ProtoMember(6)]
            public string Host;

            [ProtoMember(7)]
            public bool IsPrivate;

            [ProtoMember(8)]
            public string Password;

            [ProtoMember(9)]
            public string Region;

            [ProtoMember(10)]
            public ushort Port;

            [ProtoMember(11)]
            public string Version;

            [ProtoMember(12)]
            public ushort Timeout;

            [ProtoMember(13)]
            public byte[] Token;

            [ProtoMember(14)]
            public bool IsReady;

            [ProtoMember(15)]
            public string Motd;

            [ProtoMember(16)]
            public uint Revision;

            [ProtoMember(17)]
            public string Tag;
        }

        /// <summary>
        /// Has no ToNetworkOrder of its own. Converting a profile therefore means converting Owner
        /// through the static PlayerId overload and calling Preferences.ToNetworkOrder directly.
        /// </summary>
        [ProtoContract]
        public class PlayerProfile {
            [ProtoMember(1)]
            public PlayerId Owner;

            [ProtoMember(2)]
            public ProfileState State;

            [ProtoMember(3)]
            public string DisplayName;

            [ProtoMember(4)]
            public string Alias;

            [ProtoMember(5)]
            public string Email;

            [ProtoMember(6)]
            public string Nickname;

            [ProtoMember(7)]
            public ProfileBundle Preferences;
        }

        [ProtoContract]
        public class UserRoomEntry {
            [ProtoMember(1)]
            public ushort UserId2;

            [ProtoMember(2)]
            public UserRole Role;

            [ProtoMember(3)]
            public string RoomCode;

            /// <summary>
            /// For example, UserId2 4, Role Secondary and RoomCode "r1" give "U: 4, R: Secondary,
            /// CR: r1".
            /// </summary>
            public override string ToString() {
                return string.Format("U: {0}, R: {1}, CR: {2}", UserId2, Role, RoomCode);
            }
        }

        [ProtoContract]
        public class PlayerRequest {
            [ProtoMember(1)]
            public PlayerId Player;
        }

        [ProtoContract]
        public class PlayerTarget {
            [ProtoMember(1)]
            public PlayerId Target;
        }

        [ProtoContract]
        public class RoomRequest {
            [ProtoMember(1)]
            public Room Room2;
        }

        /// <summary>
        /// Converting the batch converts Checksum and then each entry in place. Entries may be
        /// null, but every element in it is dereferenced and must be non-null. On a little-endian
        /// host each call swaps bytes, so a second call in the same direction undoes the first;
        /// apply each direction once per trip.
        /// </summary>
        [ProtoContract]
        public class ByteOrderedBatch {
            [ProtoMember(1)]
            public uint Checksum;

            [ProtoMember(2)]
            public PlayerEntry[] Entries;

            public void ToNetworkOrder() {
                Checksum = NetworkMessages.ToNetworkOrder(Checksum);

                if (Entries != null) {
                    foreach (var entry in Entries) {
                        entry.ToNetworkOrder();
                    }
                }
            }

            public void ToHostOrder() {
                Checksum = NetworkMessages.ToHostOrder(Checksum);

                if (Entries != null) {
                    foreach (var entry in Entries) {
                        entry.ToHostOrder();
                    }
                }
            }

        }

        [ProtoContract]
        public class PlayerEntry {
            [ProtoMember(1)]
            public PlayerId Player;

            [ProtoMember(2)]
            public string Name;

            [ProtoMember(3)]
            public string Title;

            [ProtoMember(4)]
            public string Description;

            [ProtoMember(5)]
            public byte[] Data;

            [ProtoMember(6)]
            public char Grade;

            [ProtoMember(7)]
            public string Token;

            [ProtoMember(8)]
            public ushort Limit;

            [ProtoMember(9)]
            public ushort Count;

            [ProtoMember(10)]
            public string Address;

            [ProtoMember(11)]
            public ushort Index;

            [ProtoMember(12)]
            public bool IsActive;

            [ProtoMember(13)]
            public string Notes;

            [ProtoMember(14)]
            public MatchInfo Options;

            /// <summary>
            /// Nullable, so an absent bound stays null through conversion, because the int?
            /// overloads pass null through unchanged.
            /// </summary>
            [ProtoMember(15)]
            public int? MinScore;

            [ProtoMember(16)]
            public int? MaxScore;

            [ProtoMember(17)]
            public NamedValueList Details;

            [ProtoMember(18)]
            public string Label;

            public PlayerEntry() {
            }

            /// <summary>
            /// A null other logs and leaves a default entry. Otherwise DataHelpers.CopyMembers
            /// fills this entry first. After that, Data is reassigned from ArrayHelper.CloneArray,
            /// and Options and Details are rebuilt through their own copy constructors. The copy
            /// therefore holds its own MatchInfo and NamedValueList, and converting its Options
            /// leaves other's Options untouched.
            /// </summary>
            public PlayerEntry(PlayerEntry other) {
                if (other == null) {
                    Log2.LogNoteD();
                    return;
                }

                DataHelpers.CopyMembers(this, other);

                Data = ArrayHelper.CloneArray(other.Data, false);

                Options = null;
                if (other.Options != null) {
                    Options = new MatchInfo(other.Options);
                }

                Details = null;
                if (other.Details != null) {
                    Details = new NamedValueList(other.Details);
                }
            }

            /// <summary>
            /// Converts only the multi-byte numeric members: both halves of Player, Limit, Count,
            /// Index, the nested Options and the nullable score bounds. Strings, Data, Grade,
            /// IsActive and Details are left as they are.
            /// </summary>
            public void ToNetworkOrder() {
                Player = NetworkMessages.ToNetworkOrder(Player);
                Limit = NetworkMessages.ToNetworkOrder(Limit);
                Count = NetworkMessages.ToNetworkOrder(Count);

                Index = NetworkMessages.ToNetworkOrder(Index);

                if (Options != null) {
                    Options.ToNetworkOrder();
                }

                MinScore = NetworkMessages.ToNetworkOrder(MinScore);
                MaxScore = NetworkMessages.ToNetworkOrder(MaxScore);
            }

            public void ToHostOrder() {
                Player = NetworkMessages.ToHostOrder(Player);
                Limit = NetworkMessages.ToHostOrder(Limit);
                Count = NetworkMessages.ToHostOrder(Count);
                Index = NetworkMessages.ToHostOrder(Index);

                if (Options != null) {
                    Options.ToHostOrder();
                }

                MinScore = NetworkMessages.ToHostOrder(MinScore);
                MaxScore = NetworkMessages.ToHostOrder(MaxScore);
            }

            /// <summary>
            /// For example, Player 3_7, Name "p1", Title "Pro" and Grade 'B' give "3_7: p1 (Pro,
            /// B)".
            /// </summary>
            public override string ToString() {
                return string.Format("{0}: {1} ({2}, {3})", Player, Name, Title, Grade);
            }
        }

        [ProtoContract]
        public class NamedValueList {
            [ProtoMember(1)]
            public NamedValue[] Items;

            public NamedValueList() {
            }

            /// <summary>
            /// Returns with Items still null when other is null or its HasItems is not true.
            /// Otherwise each item becomes a new NamedValue, so the copy shares no item objects
            /// with other. A null element in other.Items becomes a default NamedValue, because that
            /// copy constructor returns early on null.
            /// </summary>
            public NamedValueList(NamedValueList other) {
                if (other?.HasItems() != true) {
                    return;
                }

                Items = new NamedValue[other.Items.Length];
                for (int index = 0; index < Items.Length; index++) {
                    Items[index] = new NamedValue(other.Items[index]);
                }
            }

            /// <summary>
            /// ListUtil.A decides the early exit that leaves Items null. Otherwise each list
            /// element is copied into a new NamedValue, as in the array copy constructor.
            /// </summary>
            public NamedValueList(List<NamedValue> values) {
                if (ListUtil.A(values)) {
                    return;
                }

                Items = new NamedValue[values.Count];
                for (int index = 0; index < Items.Length; index++) {
                    Items[index] = new NamedValue(values[index]);
                }
            }

            public bool HasItems() {
                return ArrayUtil.a(Items);
            }
        }

        [ProtoContract]
        public class NamedValue {
            [ProtoMember(1)]
            public EntryKind Kind;

            [ProtoMember(2)]
            public string Text;

            public NamedValue() {
            }

            public NamedValue(string text, EntryKind kind) {
                Kind = kind;
                Text = text;
            }

            /// <summary>
            /// A null other leaves Kind at Tier0 and Text null.
            /// </summary>
            public NamedValue(NamedValue other) {
                if (other == null) {
                    return;
                }

                Kind = other.Kind;
                Text = other.Text;
            }

            /// <summary>
            /// For example, Text "p" with Kind Tier2 prints "p (Tier2)".
            /// </summary>
            public override string ToString() {
                return string.Format("{0} ({1})", Text, Kind);
            }
        }

        [ProtoContract]
        public class PlayerQuery {
            [ProtoMember(1)]
            public PlayerId Sender;
        }

        [ProtoContract]
        public class ConnectionInfo {
            [ProtoMember(1)]
            public string Headline;

            [ProtoMember(2)]
            public string Summary;

            [ProtoMember(3)]
            public string Footer;

            [ProtoMember(4)]
            public bool IsEnabled;

            [ProtoMember(5)]
            public bool IsLocked;

            public ConnectionInfo() {
            }

            public ConnectionInfo(string headline) {
                Headline = headline;
            }
        }

        [ProtoContract]
        public class PlayerPair {
            [ProtoMember(1)]
            public PlayerId First;

            [ProtoMember(2)]
            public PlayerId Second;
        }

        [ProtoContract]
        public class PlayerMessage {
            [ProtoMember(1)]
            public PlayerId Player;

            [ProtoMember(2)]
            public string Text;

            /// <summary>
            /// Nullable, so a message can leave Status out entirely instead of sending 0.
            /// </summary>
            [ProtoMember(3)]
            public sbyte? Status;

            [ProtoMember(4)]
            public string Context;

            [ProtoMember(5)]
            public bool Highlight;

            public void ToNetworkOrder() {
                Player = NetworkMessages.ToHostOrder(Player);
            }

            public void ToHostOrder() {
                Player = NetworkMessages.ToNetworkOrder(Player);
            }

            /// <summary>
            /// Context appears only when StringUtil.a accepts it. For example, Player 3_7, Context
            /// "team" and Text "hi" give "3_7 (team): hi". With an invalid Player such as 0_0, the
            /// same fields give "team: hi". Without an accepted Context the result is "3_7: hi".
            /// </summary>
            public override string ToString() {
                if (StringUtil.a(Context)) {
                    if (!Player.IsValid()) {
                        return Context + ": " + Text;
                    }

                    return string.Format("{0} ({1}): {2}", Player, Context, Text);
                }

                return string.Format("{0}: {1}", Player, Text);
            }
        }

        [ProtoContract]
        public class PlayerLink {
            [ProtoMember(1)]
            public PlayerId Source;

            [ProtoMember(2)]
            public PlayerId Destination;
        }

        /// <summary>
        /// Amount is an int, but this class has no byte-order methods, so Amount is serialized as
        /// the caller set it.
        /// </summary>
        [ProtoContract]
        public class PlayerTransfer {
            [ProtoMember(1)]
            public PlayerId From;

            [ProtoMember(2)]
            public PlayerId To;

            [ProtoMember(3)]
            public int Amount;

            [ProtoMember(4)]
            public byte[] Payload;

            [ProtoMember(5)]
            public bool Flag;

            [ProtoMember(6)]
            public bool IsConfirmed;
        }

        [ProtoContract]
        public class PlayerSession {
            [ProtoMember(1)]
            public PlayerId Player;
        }

        [ProtoContract]
        public class PlayerMessageList {
            [ProtoMember(1)]
            public PlayerMessage[] Messages;
        }

        [ProtoContract]
        public class PlayerStatus {
            [ProtoMember(1)]
            public PlayerId Player;
        }

        /// <summary>
        /// Returns at once when ArrayUtil.A(Schedule) holds. Otherwise each entry converts its When
        /// in place, and every element must be non-null.
        /// </summary>
        [ProtoContract]
        public class ScheduleList {
            [ProtoMember(1)]
            public ScheduleEntry[] Schedule;

            public void ToNetworkOrder() {
                if (ArrayUtil.A(Schedule)) {
                    return;
                }

                foreach (var entry in Schedule) {
                    entry.ToNetworkOrder();
                }
            }

            public void ToHostOrder() {
                if (ArrayUtil.A(Schedule)) {
                    return;
                }

                foreach (var entry in Schedule) {
                    entry.ToHostOrder();
                }
            }
        }

        /// <summary>
        /// Only When carries byte order, and Lines are strings that stay as they are. The static
        /// BlockExpiry overloads convert When.Date, whose CalendarDate conversion swaps only Year,
        /// and copy When.Time unchanged.
        /// </summary>
        [ProtoContract]
        public class ScheduleEntry {
            [ProtoMember(1)]
            public BlockExpiry When;

            [ProtoMember(2)]
            public string[] Lines;

            public void ToNetworkOrder() {
                When = NetworkMessages.ToNetworkOrder(When);
            }

            public void ToHostOrder() {
                When = NetworkMessages.ToHostOrder(When);
            }

            public override string ToString() {
                return string.Format("{0}: {1}", When.A().ToShortTimeString(),
                    ArrayHelper.ArrayToString(Lines));
            }
        }

        [ProtoContract]
        public class PlayerKick {
            [ProtoMember(1)]
            public PlayerId Player;
        }

        /// <summary>
        /// Count is a ushort, but the group has no byte-order methods; each ServerInfo in Servers
        /// converts itself.
        /// </summary>
        [ProtoContract]
        public class ServerGroup {
            [ProtoMember(1)]
            public ushort Count;

            [ProtoMember(2)]
            public ServerInfo[] Servers;

        }

        [ProtoContract]
        public class ServerInfo {
            [ProtoMember(1)]
            public string Name;

            [ProtoMember(2)]
            public ServerKind Kind;

            [ProtoMember(3)]
            public ushort Count;

            [ProtoMember(4)]
            public PlayerSlot[] Slots;

            public ServerInfo() {
            }

            /// <summary>
            /// A null other logs and leaves defaults. Otherwise the scalar fields are copied and a
            /// new PlayerSlot is built for each slot, so converting the copy leaves other's slots
            /// unchanged. A null slot in other becomes a default PlayerSlot whose Player is 0_0 and
            /// invalid.
            /// </summary>
            public ServerInfo(ServerInfo other) {
                if (other == null) {
                    Log2.LogNoteD();
                    return;
                }

                Name = other.Name;
                Kind = other.Kind;
                Count = other.Count;
                if (other.Slots != null) {
                    Slots = new PlayerSlot[other.Slots.Length];
                    for (int index = 0; index < other.Slots.Length; index++) {
                        Slots[index] = new PlayerSlot(other.Slots[index]);
                    }
                }
            }

            /// <summary>
            /// Converts Count and each slot's Player in place. Name is a string and Kind a byte
            /// enum, so neither has byte order. Every slot element must be non-null.
            /// </summary>
            public void ToNetworkOrder() {
                Count = NetworkMessages.ToNetworkOrder(Count);

                if (Slots != null) {
                    for (int index = 0; index < Slots.Length; index++) {
                        Slots[index].ToNetworkOrder();
                    }
                }
            }

            public void ToHostOrder() {
                Count = NetworkMessages.ToHostOrder(Count);

                if (Slots != null) {
                    for (int index = 0; index < Slots.Length; index++) {
                        Slots[index].ToHostOrder();
                    }
                }
            }

            /// <summary>
            /// Lists each slot's Player as stored, with no byte-order conversion. Each entry is
            /// joined with ", ", and the last two characters are cut to drop the trailing
            /// separator. For example, with Slots accepted by ArrayUtil.a, Name "Lobby", Kind Kind1
            /// and players 3_7 and 3_9, the result is "Lobby (Kind1) (3_7, 3_9).".
            /// </summary>
            public override string ToString() {
                string players;

                if (ArrayUtil.a(Slots)) {
                    players = "";
                    foreach (PlayerSlot player in Slots) {
                        players += string.Format("{0}, ", player.Player);
                    }

                    players = players.Substring(0, players.Length - 2);
                }
                else {
                    players = "no players";
                }

                return string.Format("{0} ({1}) ({2}).",
                    Name, Kind, players);
            }

            /// <summary>
            /// Uses the same layout as ToString without the final period, but each Player goes
            /// through ToHostOrder before printing. That yields readable ids while the slots still
            /// hold network-order values. For example, on a little-endian host a stored TableId of
            /// 0x0300 prints as 3.
            /// </summary>
            public string DescribeWithNames() {
                string players;

                if (ArrayUtil.a(Slots)) {
                    players = "";
                    foreach (PlayerSlot player in Slots) {
                        players += string.Format("{0}, ", NetworkMessages.ToHostOrder(player.Player));
                    }

                    players = players.Substring(0, players.Length - 2);
                }
                else {
                    players = "no players";
                }

                return string.Format("{0} ({1}) ({2})",
                    Name, Kind, players);
            }

        }

        [ProtoContract]
        public class PlayerSlot {
            [ProtoMember(1)]
            public PlayerId Player;

            [ProtoMember(2)]
            public SlotState Slot;

            public PlayerSlot() {
            }

            /// <summary>
            /// A null other logs and leaves Player at 0_0 and Slot at State0.
            /// </summary>
            public PlayerSlot(PlayerSlot other) {
                if (other == null) {
                    Log2.LogNoteD();
                    return;
                }

                Player = other.Player;
                Slot = other.Slot;
            }

            public void ToNetworkOrder() {
                Player = NetworkMessages.ToNetworkOrder(Player);
            }

            public void ToHostOrder() {
                Player = NetworkMessages.ToHostOrder(Player);
            }
        }

        [ProtoContract]
        public class PlayerNote {
            [ProtoMember(1)]
            public PlayerId Player;

            [ProtoMember(2)]
            public string Note;
        }

        [ProtoContract]
        public class ProtocolVersion {
            [ProtoMember(1)]
            public byte Version;
        }

        [ProtoContract]
        public class PlayerChat {
            [ProtoMember(1)]
            public PlayerId Player;

            [ProtoMember(2)]
            public string Text;
        }

        [ProtoContract]
        public class PlayerSwap {
            [ProtoMember(1)]
            public byte Code;

            [ProtoMember(2)]
            public PlayerId Left;

            [ProtoMember(3)]
            public PlayerId Right;

        }

        [ProtoContract]
        public class PlayerAction {
            [ProtoMember(1)]
            public PlayerId Player;

            [ProtoMember(2)]
            public PlayerId Target;

            [ProtoMember(3)]
            public JoinFailure Reason2;

            [ProtoMember(4)]
            public bool IsHandled;

        }

        [ProtoContract]
        public class PlayerFlags {
            [ProtoMember(1)]
            public PlayerId Player;

            [ProtoMember(2)]
            public bool IsVip;

            [ProtoMember(3)]
            public bool IsBlocked;
        }

        /// <summary>
        /// Describes where a disconnect happened (Area) plus up to three small codes. Reason is
        /// interpreted as a JoinFailure only for LobbyJoinFailed.
        /// </summary>
        [ProtoContract]
        public class DisconnectInfo2 {
            [ProtoMember(1)]
            [Obfuscation]
            public DisconnectArea Area;

            [ProtoMember(2)]
            [Obfuscation]
            public sbyte Reason;

            [ProtoMember(3)]
            [Obfuscation]
            public sbyte ExtraData1;

            [ProtoMember(4)]
            [Obfuscation]
            public sbyte ExtraData2;

            public DisconnectInfo2() {
            }
            public DisconnectInfo2(DisconnectArea area) {
                Area = area;
            }
            public DisconnectInfo2(DisconnectArea area, sbyte reason) {
                Area = area;
                Reason = reason;
            }

            /// <summary>
            /// Trailing zero fields are dropped from the text, but a zero that precedes a nonzero
            /// field is kept. Reason is cast to byte and named as a JoinFailure only when Area is
            /// LobbyJoinFailed. A Reason of -1 becomes 255, which no JoinFailure member carries, so
            /// it prints as 255. For example, Area LobbyJoinFailed, Reason 3, ExtraData1 0 and
            /// ExtraData2 5 give "LobbyJoinFailed, Code3, 0, 5".
            /// </summary>
            public override string ToString() {
                if (Reason == 0 && ExtraData1 == 0 && ExtraData2 == 0) {
                    return string.Format("{0}", Area);
                }

                string reasonText;

                if (Area == DisconnectArea.LobbyJoinFailed) {
                    reasonText = ((JoinFailure)(byte)Reason).ToString();
                }
                else {
                    reasonText = Reason.ToString();
                }

                if (ExtraData1 == 0 && ExtraData2 == 0) {
                    return string.Format("{0}, {1}", Area, reasonText);
                }

                if (ExtraData2 == 0) {
                    return string.Format("{0}, {1}, {2}", Area, reasonText, ExtraData1);
                }

                return string.Format("{0}, {1}, {2}, {3}", Area, reasonText, ExtraData1, ExtraData2);
            }
        }

        [ProtoContract]
        public class ProfileBundle {
            [ProtoMember(1)]
            public RoomSettings Display;

            [ProtoMember(2)]
            public DeviceConfig Network;

            [ProtoMember(3)]
            public ByteSettings Audio;

            public ProfileBundle() {
            }
            /// <summary>
            /// A null other logs and leaves all three parts null. Otherwise each part goes through
            /// its own copy constructor even when that part is null. Those constructors log on null
            /// and still yield a default object, so a copied bundle always has three non-null
            /// parts.
            /// </summary>
            public ProfileBundle(ProfileBundle other) {
                if (other == null) {
                    Log2.LogNoteD();
                    return;
                }

                Display = new RoomSettings(other.Display);
                Network = new DeviceConfig(other.Network);
                Audio = new ByteSettings(other.Audio);
            }

            /// <summary>
            /// Null parts are skipped. Only Display holds multi-byte fields, because the Network
            /// and Audio conversions have empty bodies.
            /// </summary>
            public void ToNetworkOrder() {
                if (Display != null) {
                    Display.ToNetworkOrder();
                }

                if (Network != null) {
                    Network.ToNetworkOrder();
                }

                if (Audio != null) {
                    Audio.ToNetworkOrder();
                }
            }

            public void ToHostOrder() {
                if (Display != null) {
                    Display.ToHostOrder();
                }

                if (Network != null) {
                    Network.ToHostOrder();
                }

                if (Audio != null) {
                    Audio.ToHostOrder();
                }
            }
        }

        #endregion

        #region UseMsg Lobby Login

        public enum MessageLane : byte {
            First = 1,
            Second = 2,
            Third = 3,
            Fourth = 4,
        }

        /// <summary>
        /// Backed by byte. DisconnectInfo2.ToString names Reason with it when Area is
        /// LobbyJoinFailed, and PlayerAction carries it as Reason2.
        /// </summary>
        public enum JoinFailure : byte {
            Code0 = 0,
            Code1 = 1,
            Code2 = 2,
            Code3 = 3,
            Code4 = 4,
            Code5 = 5,
            Code6 = 6,
            Code7 = 7,
            Code8 = 8,
            Code9 = 9,
        }

        #endregion

        #region Online Match Making

        public enum SettingMode : sbyte {
            Mode0 = 0,
            Mode1 = 1,
            Mode2 = 2,
            Mode3 = 3,
        }

        /// <summary>
        /// All three members are sbyte, one byte each, so there is no byte order to change and the
        /// conversion methods are empty.
        /// </summary>
        [ProtoContract]
        public class DeviceConfig {
            [ProtoMember(1)]
            public sbyte Horizontal;

            [ProtoMember(2)]
            public sbyte Vertical;

            [ProtoMember(3)]
            public sbyte Depth;

            public DeviceConfig() {
            }

            /// <summary>
            /// A null other logs and leaves all three fields at 0. Otherwise
            /// DataHelpers.CopyMembers fills this object from other.
            /// </summary>
            public DeviceConfig(DeviceConfig other) {
                if (other == null) {
                    Log2.LogNoteD();
                    return;
                }

                DataHelpers.CopyMembers(this, other);
            }

            public void ToNetworkOrder() {
            }

            public void ToHostOrder() {
            }
        }

        /// <summary>
        /// Screen and sound settings nested in ProfileBundle as Display. The nullable ushort
        /// members let each limit be absent.
        /// </summary>
        [ProtoContract]
        public class RoomSettings {
            [ProtoMember(1)]
            public bool IsFullscreen;

            [ProtoMember(2)]
            public bool IsVsync;

            [ProtoMember(3)]
            public ushort? WidthMin;

            [ProtoMember(4)]
            public ushort? WidthMax;

            [ProtoMember(5)]
            public ushort? HeightMin;

            [ProtoMember(6)]
            public bool ShowHud;

            [ProtoMember(7)]
            public ushort? HeightMax;

            [ProtoMember(8)]
            public ushort? RefreshRate;

            [ProtoMember(9)]
            public ushort? Quality;

            [ProtoMember(10)]
            public bool UseSound;

            [ProtoMember(11)]
            public SettingMode Mode;

            [ProtoMember(12)]
            public ushort? Volume;

            public RoomSettings() {
            }

            public RoomSettings(RoomSettings other) {
                if (other == null) {
                    Log2.LogNoteD();
                    return;
                }

                DataHelpers.CopyMembers(this, other);
            }

            /// <summary>
            /// Swaps only the nullable ushort members, and null ones stay null. The bools and the
            /// sbyte Mode have no byte order and are left as they are.
            /// </summary>
            public void ToNetworkOrder() {
                WidthMin = NetworkMessages.ToNetworkOrder(WidthMin);
                WidthMax = NetworkMessages.ToNetworkOrder(WidthMax);
                HeightMin = NetworkMessages.ToNetworkOrder(HeightMin);
                HeightMax = NetworkMessages.ToNetworkOrder(HeightMax);
                RefreshRate = NetworkMessages.ToNetworkOrder(RefreshRate);
                Quality = NetworkMessages.ToNetworkOrder(Quality);
                Volume = NetworkMessages.ToNetworkOrder(Volume);
            }

            public void ToHostOrder() {
                WidthMin = NetworkMessages.ToHostOrder(WidthMin);
                WidthMax = NetworkMessages.ToHostOrder(WidthMax);
                HeightMin = NetworkMessages.ToHostOrder(HeightMin);
                HeightMax = NetworkMessages.ToHostOrder(HeightMax);
                RefreshRate = NetworkMessages.ToHostOrder(RefreshRate);
                Quality = NetworkMessages.ToHostOrder(Quality);
                Volume = NetworkMessages.ToHostOrder(Volume);
            }
        }

        /// <summary>
        /// Both members are single bytes, so its conversion methods are empty. A null other in the
        /// copy constructor logs and leaves both null.
        /// </summary>
        [ProtoContract]
        public class ByteSettings {
            [ProtoMember(1)]
            public byte? MinFrame;

            [ProtoMember(2)]
            public byte? MaxFrame;

            public ByteSettings() {
            }

            public ByteSettings(ByteSettings other) {
                if (other == null) {
                    Log2.LogNoteD();
                    return;
                }

                DataHelpers.CopyMembers(this, other);
            }

            public void ToNetworkOrder() {
            }

            public void ToHostOrder() {
            }

        }

        #endregion

        /// <summary>
        /// A two-part player identity made of a table id and a user id, compared field by field.
        /// Its text form is "table_user", with MonitorUserId written as Monitor and AdminUserId
        /// written as A, and the text constructor reads that same form back. An id with either part
        /// 0 is invalid.
        /// </summary>
        [ProtoContract]
        [Obfuscation(ApplyToMembers = false)]
        public struct PlayerId {
            [ProtoMember(1)]
            [Obfuscation]
            public ushort TableId;

            [ProtoMember(2)]
            [Obfuscation]
            public ushort UserId;

            public PlayerId(ushort tableId, ushort userId) {
                TableId = tableId;
                UserId = userId;
            }

            /// <summary>
            /// Starts from 0_0, so any rejected input yields an id that IsValid refuses. For
            /// example, "12_5" gives 12_5, "12_Monitor" gives table 12 with MonitorUserId, "12_x"
            /// gives 0_0, and "1_2_3" is refused for having three parts. ushort.TryParse writes 0
            /// when it fails, and a bad user part also resets TableId, so a half-parsed id is never
            /// left behind.
            /// </summary>
            public PlayerId(string text) {
                TableId = 0;
                UserId = 0;

                if (text == null) {
                    Log2.LogNoteD();
                    return;
                }

                string[] array = text.Split('_');

                if (array?.Length != 2) {
                    Log2.LogStep("Bad text: " + text);
                    return;
                }

                if (!ushort.TryParse(array[0], out TableId)) {
                    Log2.LogStep("Bad table id: " + text);
                    return;
                }

                // The keyword checks run before numeric parsing and use the same words that
                // ToString emits.
                if (StringUtil.A(array[1], "Monitor")) {
                    UserId = MonitorUserId;
                    return;
                }
                else if (StringUtil.A(array[1], "A")) {
                    UserId = AdminUserId;
                    return;
                }

                if (!ushort.TryParse(array[1], out UserId)) {
                    Log2.LogStep("Bad user id: " + text);
                    TableId = 0;
                    return;
                }
            }

            /// <summary>
            /// Zero in either part means invalid. The id is logged only when showError is set.
            /// </summary>
            public bool IsValid(bool showError = false) {
                if (TableId == 0 || UserId == 0) {
                    if (showError) {
                        Log2.LogStep(string.Format("Id is not ok: {0}", this));
                    }

                    return false;
                }

                return true;
            }

            public bool IsSame(PlayerId other) {
                return TableId == other.TableId && UserId == other.UserId;
            }

            public bool IsExact(ushort tableId, ushort userId) {
                return TableId == tableId && UserId == userId;
            }

            public bool SameTable(PlayerId other) {
                return TableId == other.TableId;
            }

            public bool IsTable(ushort tableId) {
                return TableId == tableId;
            }

            public bool SameUser(PlayerId other) {
                return UserId == other.UserId;
            }

            public bool IsUser(ushort userId) {
                return UserId == userId;
            }

            /// <summary>
            /// For example, TableId 12 with UserId 64000 prints "12_Monitor", with 30090 prints
            /// "12_A", and with 5 prints "12_5".
            /// </summary>
            public override string ToString() {
                if (UserId == MonitorUserId) {
                    return string.Format("{0}_Monitor", TableId);
                }
                else if (UserId == AdminUserId) {
                    return string.Format("{0}_A", TableId);
                }

                return string.Format("{0}_{1}", TableId, UserId);
            }

            #region Operators
            /// <summary>
            /// == and != both defer to IsSame, as Equals does, so all three equality forms agree.
            /// </summary>
            public static bool operator ==(in PlayerId id1, in PlayerId id2) {
                PlayerId left = id1;
                return left.IsSame(id2);
            }

            public static bool operator !=(in PlayerId id1, in PlayerId id2) {
                PlayerId left = id1;
                return !left.IsSame(id2);
            }
            #endregion

            /// <summary>
            /// Requires the runtime type to be exactly PlayerId, so a boxed PlayerId compares by
            /// its fields, while null or any other object gives false.
            /// </summary>
            public override bool Equals(object other) {
                return other != null && other.GetType() == GetType() && IsSame((PlayerId)other);
            }

            /// <summary>
            /// For example, TableId 2 and UserId 5 give 2 * 65535 + 5 = 131075. Large table ids
            /// overflow int and wrap in the default unchecked context. The result stays
            /// deterministic, so equal ids always hash alike.
            /// </summary>
            public override int GetHashCode() {
                return TableId * ushort.MaxValue + UserId;
            }
        }

        #region Body

        [ProtoContract]
        public class MatchInfo {

            [ProtoMember(1)]
            public ushort MatchId;

            [ProtoMember(2)]
            public ushort Round;

            [ProtoMember(3)]
            public ushort? Best;

            [ProtoMember(4)]
            public ushort? Worst;

            [ProtoMember(5)]
            public ushort[] Scores;

            [ProtoMember(6)]
            public byte[] Blob;

            public MatchInfo() {
            }

            public MatchInfo(ushort matchId, ushort round) {
                MatchId = matchId;
                Round = round;
            }

            /// <summary>
            /// A null other leaves every member zero or null. Otherwise Best and Worst are copied
            /// and Scores and Blob are reassigned from ArrayHelper.CloneArray.
            /// </summary>
            public MatchInfo(MatchInfo other) {
                if (other == null) {
                    return;
                }

                MatchId = other.MatchId;
                Round = other.Round;
                Best = other.Best;
                Worst = other.Worst;
                Scores = ArrayHelper.CloneArray(other.Scores, false);
                Blob = ArrayHelper.CloneArray(other.Blob, false);
            }

            /// <summary>
            /// Always compares MatchId and Round, and compares the Scores and Blob arrays only when
            /// compareArrays is true. Best and Worst never take part, so two infos that differ only
            /// there still match. A null other gives false.
            /// </summary>
            internal bool Matches(MatchInfo other, bool compareArrays) {
                if (other == null) {
                    return false;
                }

                if (MatchId != other.MatchId) {
                    return false;
                }

                if (Round != other.Round) {
                    return false;
                }

                if (compareArrays && !ArrayHelper.AssertUshortArrayEqual(Scores, other.Scores, null, true, false)) {
                    return false;
                }

                if (compareArrays && !ArrayHelper.AssertByteArrayEqual(Blob, other.Blob, null, true, false)) {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Converts MatchId, Round, the nullable Best and Worst, and each Scores element in
            /// place. Blob is bytes and stays as it is.
            /// </summary>
            public void ToNetworkOrder() {
                MatchId = NetworkMessages.ToNetworkOrder(MatchId);
                Round = NetworkMessages.ToNetworkOrder(Round);

                Best = NetworkMessages.ToNetworkOrder(Best);
                Worst = NetworkMessages.ToNetworkOrder(Worst);

                if (Scores != null) {
                    for (int index = 0; index < Scores.Length; index++) {
                        Scores[index] = NetworkMessages.ToNetworkOrder(Scores[index]);
                    }
                }
            }

            public void ToHostOrder() {
                MatchId = NetworkMessages.ToHostOrder(MatchId);
                Round = NetworkMessages.ToHostOrder(Round);

                Best = NetworkMessages.ToHostOrder(Best);
                Worst = NetworkMessages.ToHostOrder(Worst);

                if (Scores != null) {
                    for (int index = 0; index < Scores.Length; index++) {
                        Scores[index] = NetworkMessages.ToHostOrder(Scores[index]);
                    }
                }
            }

            /// <summary>
            /// For example, MatchId 5, Best 7, Round 2, Worst null, Scores null and no Blob give
            /// "A: 5 (7), M: 2 ()", because string.Format prints null as empty. When shown, the
            /// blob part gives only Blob.Length, and Scores is appended inside " ( ... )".
            /// </summary>
            public override string ToString() {
                string EloModifiers = null;

                if (Scores != null) {
                    EloModifiers = " ( " + ArrayHelper.ArrayToString(Scores) + " )";
                }

				if (ArrayUtil.B(Blob) > 0) {
                    return string.Format("A: {0} ({1}), M: {2} ({3}), B: {4}{5}",
                        MatchId, Best, Round, Worst, Blob.Length, EloModifiers);
                }

                return string.Format("A: {0} ({1}), M: {2} ({3}){4}",
                    MatchId, Best, Round, Worst, EloModifiers);
            }
        }

        #endregion

        #region Messages Below

        /// <summary>
        /// The ids carried in NetworkPacket.Id. BuildPacket and ParsePacket accept only 70 through
        /// 126 inclusive, so None and Id127 are refused, while an unnamed byte such as 110 still
        /// passes. Id70Alias, Id126Alias and SetPlayerFlags share values with Id70, Id126 and Id100
        /// and cannot be told apart on the wire.
        /// </summary>
        public enum MessageId : byte {
            None = 0,

            Id70 = 70,
            Id70Alias = 70,

            Id71 = 71,
            Id72 = 72,

            Id73 = 73,
            Id74 = 74,

            Id75 = 75,
            Id76 = 76,

            Id77 = 77,
            Id78 = 78,

            Id79 = 79,
            Id80 = 80,

            Id81 = 81,
            Id82 = 82,

            Id83 = 83,
            Id84 = 84,

            Id85 = 85,
            Id86 = 86,

            Id87 = 87,

            Id88 = 88,

            Id89 = 89,
            Id90 = 90,

            Id91 = 91,
            Id92 = 92,

            Id93 = 93,
            Id94 = 94,

            Id95 = 95,
            Id96 = 96,

            Id97 = 97,
            Id98 = 98,

            Id99 = 99,
            Id100 = 100,

            /// <summary>
            /// The id used by the Serialize and BuildPacket overloads that take no id.
            /// </summary>
            Id120 = 120,

            Id126 = 126,

            Id127 = 127,

            Id126Alias = Id126,
            SetPlayerFlags = Id100,
        }

        /// <summary>
        /// The outer frame that BuildPacket fills and ParsePacket reads back. ParsePacket replaces
        /// Body with the decoded bytes but leaves Compression as received.
        /// </summary>
        [ProtoContract]
        public class NetworkPacket {
            [ProtoMember(1)]
            public MessageId Id;

            [ProtoMember(2)]
            public CompressionMethod Compression;

            [ProtoMember(3)]
            public byte Priority;

            [ProtoMember(4)]
            public byte Sequence;

            [ProtoMember(5)]
            public byte Attempts;

            [ProtoMember(6)]
            public byte Category;

            [ProtoMember(7)]
            public byte Ticks;

            [ProtoMember(8)]
            public byte Checksum;

            /// <summary>
            /// Null when the payload was null. Otherwise it holds the serialized payload, encoded
            /// per Compression until ParsePacket decodes it.
            /// </summary>
            [ProtoMember(9)]
            public byte[] Body;
        }

        #endregion
    }
}
