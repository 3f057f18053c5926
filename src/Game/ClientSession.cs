/*
 * Runs one networked card table in which one seat hosts and relays and the other seats connect to
 * it. The lobby's pending game goes to A(type, pending, ...), which finds the local and host
 * seats. Setup then resets all per-game state under the session lock. The host answers each
 * connecting peer with SendInitialMessages. Incoming packets pass through DispatchMessage to the
 * host handler (HandleServerMessage), the session handler (HandleMessage) or the screen's
 * onMessages filter. Each frame, p and ah poll the network, run the ping and reconnect timers,
 * start the game once GameStartState reaches 2 and hand pending leavers to onTakeOver, while Q
 * expires End Game and Leave votes and ticks the chat.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using ProtoBuf;
using Utilities;
using NetworkPacket = Game.NetworkMessages.NetworkPacket;

namespace Game
{
    public partial class ClientSession
    {
        /// <summary>
        /// Sent by the host to one player in SendInitialMessages, before any other message, so the
        /// player learns its seat and the table size first.
        /// </summary>
        [ProtoContract]
        public class InitialMessage
        {
            /// <summary>
            /// Holds the host's GameId after NetworkMessages.ToNetworkOrder, not the value the host
            /// keeps in its own field.
            /// </summary>
            [ProtoMember(1)]
            public int GameId;

            [ProtoMember(2)]
            public sbyte NumPlayers;

            [ProtoMember(3)]
            public sbyte LocalPlayerNum;
        }

        /// <summary>
        /// The host sends one of these for each seat that has statistics; HandlePlayerData replaces
        /// that seat's Id and stores a new PlayerRankingEntry built from Data.
        /// </summary>
        [ProtoContract]
        public class PlayerDataMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            [ProtoMember(2)]
            public NetworkMessages.PlayerId PlayerId;

            [ProtoMember(3)]
            public PlayerRankingEntry Data;
        }

        /// <summary>
        /// A player's settings blob; the host refuses it unless PlayerNum is the sender's own seat,
        /// then stores a copy and passes it on as PlayerSettingsC.
        /// </summary>
        [ProtoContract]
        public class PlayerSettingsMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            [ProtoMember(2)]
            public uint DataLength;

            [ProtoMember(3)]
            public byte[] Data;
        }

        [ProtoContract]
        public class PlayerPreferencesMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            [ProtoMember(2)]
            public bool IsFromClient;

            [ProtoMember(3)]
            public PlayerPreferences Preferences;
        }

        [ProtoContract]
        public class PlayerExtraDataMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            [ProtoMember(2)]
            public PlayerExtraData ExtraData;
        }

        /// <summary>
        /// The host delivers this message to itself when ToPlayerNum is its own seat or negative,
        /// and otherwise forwards it unchanged to ToPlayerNum.
        /// </summary>
        [ProtoContract]
        public class PlayerInMenusMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            /// <summary>
            /// Target seat: negative or the host's own seat means the host applies the flag itself.
            /// </summary>
            [ProtoMember(2)]
            public sbyte ToPlayerNum;

            [ProtoMember(3)]
            public bool InMenus;
        }

        /// <summary>
        /// StoreResumeGameData accepts this only when Data is present and its length equals Size,
        /// so a truncated transfer is refused as a whole.
        /// </summary>
        [ProtoContract]
        public class ResumeGameDataMessage
        {
            [ProtoMember(1)]
            public sbyte FirstPlayer;

            [ProtoMember(2)]
            public int Size;

            [ProtoMember(3)]
            public byte[] Data;
        }

        [ProtoContract]
        public class ResumeTurnMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            [ProtoMember(2)]
            public sbyte PlayersWanted;
        }

        [ProtoContract]
        public class SettingsVersionMessage
        {
            [ProtoMember(1)]
            public uint DataLength;

            [ProtoMember(2)]
            public byte[] Data;
        }

        /// <summary>
        /// A non-null Cancel stored in ResumeGameState makes ah throw away the whole resume state
        /// on the next frame.
        /// </summary>
        [ProtoContract]
        public class CancelResumeGameMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            [ProtoMember(2)]
            public bool DoesNotWant;

            [ProtoMember(3)]
            public sbyte Error;
        }

        /// <summary>
        /// Sent toward the host while a player asks for the Start button; the fields are protobuf
        /// tags 1 and 2.
        /// </summary>
        [ProtoContract]
        public class WantStartButtonMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            [ProtoMember(2)]
            public sbyte Priority;
        }

        [ProtoContract]
        public class WantPlayerSettingsMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;
        }

        [ProtoContract]
        public class WantPlayerPreferencesMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;
        }

        [ProtoContract]
        public class WantPlayerInMenusMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;

            [ProtoMember(2)]
            public sbyte FromPlayerNum;
        }

        [ProtoContract]
        public class WantPlayerExtraDataMessage
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;
        }

        /// <summary>
        /// One result row from RecordLeave: IDs holds the DisconnectReason cast to sbyte and
        /// IDPlayer holds the seat's PlayerId as a string.
        /// </summary>
        public class PlayerEntry
        {
            public sbyte IDs;

            public string IDPlayer;
        }

        /// <summary>
        /// Carries both raw game messages for onMessages (Sender, Type, body) and ChatLines entries
        /// (Sender and UTF-8 text, Type left 0).
        /// </summary>
        public class MessageArgs
        {
            /// <summary>
            /// -1 (NoPlayerNum) for local status lines added by A(bool, int, int, string).
            /// </summary>
            public sbyte Sender;

            public byte Type;

            public byte[] Data;
        }

        [ProtoContract]
        public class PlayerExtraData
        {
            [ProtoMember(1)]
            public sbyte ShuffleMethod;

            public PlayerExtraData()
            {
            }

            public PlayerExtraData(PlayerExtraData other)
            {
                // A null source gives ShuffleMethod 0, the same as a new instance.
                ShuffleMethod = other?.ShuffleMethod ?? 0;
            }

            public void Normalize()
            {
                // Only negative values are clamped to 0; positive values pass through unchanged,
                // whatever their range.
                if (ShuffleMethod < 0)
                {
                    ShuffleMethod = 0;
                }
            }
        }

        [ProtoContract]
        public class PlayerPreferences
        {
            [ProtoMember(1)]
            public bool IsSet;

            [ProtoMember(2)]
            public bool EnableAssist;

            [ProtoMember(3)]
            public bool AllowSave;

            [ProtoMember(4)]
            public MultiplayerSession2.Options.BlockedPlayer[] BlockedPlayers;

            public bool BZs => IsSet;

            public PlayerPreferences()
            {
            }

            /// <summary>
            /// A null source leaves every field at its default: flags false and no blocked list.
            /// </summary>
            public PlayerPreferences(PlayerPreferences other)
            {
                if (other == null)
                {
                    return;
                }

                IsSet = other.IsSet;
                EnableAssist = other.EnableAssist;
                AllowSave = other.AllowSave;
                BlockedPlayers = ArrayHelper.CloneArray(other.BlockedPlayers, false);
            }

            /// <summary>
            /// Used by HandleChatMessage to drop lines from blocked senders. Only entries with
            /// BlockChat set count, and a null list or a null name never blocks.
            /// </summary>
            public bool IsBlocked(string userName)
            {
                if (BlockedPlayers == null || userName == null)
                {
                    return false;
                }

                foreach (MultiplayerSession2.Options.BlockedPlayer blocked in BlockedPlayers)
                {
                    // Null entries are skipped rather than failing; StringUtil.AreEqual decides
                    // whether two names match.
                    if (blocked != null && blocked.BlockChat && StringUtil.AreEqual(blocked.UserName, userName))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// A seat counts as ready (b(pNum, warn)) once IsSet is true, even if Data is an empty
        /// array.
        /// </summary>
        public class PlayerSettingsData
        {
            public bool IsSet;

            public byte[] Data;

            public bool BZJ => IsSet;

            public byte[] BZj => Data;

            public PlayerSettingsData()
            {
            }

            public PlayerSettingsData(PlayerSettingsData other)
            {
                // A null source gives IsSet false, so the copy does not count as ready.
                IsSet = other?.IsSet ?? false;
                Data = ArrayHelper.CloneArray(other?.Data, false);
            }
        }

        /// <summary>
        /// Sent whole inside PlayerDataMessage. ProtoMember tags 1 to 9 are the wire layout, so
        /// renumbering them breaks exchange with peers that still use the old numbers.
        /// </summary>
        [ProtoContract]
        public class PlayerRankingEntry
        {
            [ProtoMember(1)]
            public string ByY;

            [ProtoMember(2)]
            public string Byy;

            [ProtoMember(3)]
            public string ByZ;

            [ProtoMember(4)]
            public string BZc;

            [ProtoMember(5)]
            public DeviceDetector.DeviceChar Byz;

            /// <summary>
            /// Has no ProtoMember, so serialization leaves it out and a received entry has it null
            /// unless set locally; only the copy constructor carries it across.
            /// </summary>
            public PeerHelper.PeerAddress BZA;

            [ProtoMember(6)]
            public ushort BZa;

            [ProtoMember(7)]
            public NetworkMessages.MatchInfo BZB;

            [ProtoMember(8)]
            public NetworkMessages.MatchInfo BZb;

            [ProtoMember(9)]
            public PlayerExtraData ExtraData;

            /// <summary>
            /// Name and GetName both return ByY; A() treats an entry without text there as
            /// unusable.
            /// </summary>
            public string Name => ByY;

            /// <summary>
            /// Ranking and PreviousRanking wrap BZB and BZb; A(short, MatchInfo[]) moves the
            /// current value into the previous one before storing the new one.
            /// </summary>
            public NetworkMessages.MatchInfo Ranking { get => BZB; set => BZB = value; }

            public NetworkMessages.MatchInfo PreviousRanking { get => BZb; set => BZb = value; }

            public PlayerRankingEntry()
            {
            }

            public PlayerRankingEntry(PlayerRankingEntry other)
            {
                if (other == null)
                {
                    return;
                }

                ByY = other.ByY;
                Byy = other.Byy;
                ByZ = other.ByZ;
                BZc = other.BZc;
                Byz = other.Byz;
                // Each reference member is rebuilt through its own constructor from the source, so
                // the copy does not share the source's objects; value fields are assigned
                // directly.
                BZA = other.BZA != null ? new PeerHelper.PeerAddress(other.BZA, true) : null;
                BZa = other.BZa;
                BZB = other.BZB != null ? new NetworkMessages.MatchInfo(other.BZB) : null;
                BZb = other.BZb != null ? new NetworkMessages.MatchInfo(other.BZb) : null;
                ExtraData = other.ExtraData != null ? new PlayerExtraData(other.ExtraData) : null;
            }

            public string GetName()
            {
                return ByY;
            }

            /// <summary>
            /// A player entry is usable once it has a name.
            /// </summary>
            public bool A()
            {
                return StringUtil.HasText(ByY);
            }
        }

        public class ResumeGameInfo
        {
            /// <summary>
            /// -1 means no turn player has been chosen; Setup replaces the whole object with a
            /// fresh ResumeGameInfo.
            /// </summary>
            public sbyte TurnPlayerNum = -1;

            public sbyte PlayersWanted;

            public bool WantsData;

            public ResumeGameDataMessage GameData;

            /// <summary>
            /// ah sets Stage only when IsReady is true and GameData is also present; IsReady alone
            /// does nothing.
            /// </summary>
            public bool IsReady;

            public CancelResumeGameMessage Cancel;

            public FrameStage Stage;
        }

        /// <summary>
        /// The controls of the pre-game table the session updates: start button, status label and
        /// chat button.
        /// </summary>
        public class TableControls
        {
            public Button Bxs;

            public Button BxT;

            public Button Bxt;
        }

        /// <summary>
        /// Watches the local client's own connectivity: when it last heard from the host, whether it
        /// was inactive (e.g. suspended) recently, and whether the network went away.
        /// </summary>
        public class ConnectivityMonitor
        {
            /// <summary>
            /// The owning session supplies the clock (Now) and the network check (G), so the
            /// monitor has no clock of its own.
            /// </summary>
            private readonly ClientSession session;

            /// <summary>
            /// 0 means no message yet, so Update cannot time out a client that has not heard from
            /// the host at all.
            /// </summary>
            private double lastPingTime;

            /// <summary>
            /// Set by e(); cleared by d(), by Reset, or by Update once G(false) reports a network
            /// again.
            /// </summary>
            public bool BXW;

            /// <summary>
            /// Time of the last E() call, or 0. Update resets it to 0 once InactivityLimitSeconds
            /// have passed.
            /// </summary>
            public double BXX;

            /// <summary>
            /// Update only ever sets this; it is cleared by d(), ClearLocalDisconnected or Reset,
            /// not by a later message.
            /// </summary>
            public bool LocalDisconnected;

            public ConnectivityMonitor(ClientSession session)
            {
                this.session = session;
            }

            /// <summary>
            /// Same effect as ResetTimeout: both restart the ping window from the current session
            /// time.
            /// </summary>
            public void MessageReceived()
            {
                lastPingTime = session.Now();
            }

            public void ResetTimeout()
            {
                lastPingTime = session.Now();
            }

            public bool IsActive()
            {
                // False during the inactivity window that starts with E().
                return !b();
            }

            /// <summary>
            /// True while the local client is within the inactivity window after being inactive.
            /// </summary>
            public bool b()
            {
                // Example: E() at 100 s with the 30 s limit makes this true until 130 s; a BXX of
                // 0 always gives false.
                return BXX > 0 && session.Now() < BXX + session.A(InactivityLimitSeconds);
            }

            public void ClearLocalDisconnected()
            {
                LocalDisconnected = false;
            }

            /// <summary>
            /// The host came back: the local client is connected again.
            /// </summary>
            public void d()
            {
                LocalDisconnected = false;
                BXW = false;
            }

            /// <summary>
            /// The network is gone.
            /// </summary>
            public void e()
            {
                BXW = true;
            }

            /// <summary>
            /// The local client counts as disconnected (and inactive from now on).
            /// </summary>
            public void E()
            {
                LocalDisconnected = true;
                // Stamps the inactivity window's start, so b() turns true at once.
                BXX = session.Now();
            }

            /// <summary>
            /// Called by Setup so a new table starts with no timeout, no inactivity window and no
            /// disconnect.
            /// </summary>
            public void Reset()
            {
                lastPingTime = 0;
                BXW = false;
                BXX = 0;
                LocalDisconnected = false;
            }

            /// <summary>
            /// A client that has not heard a ping from the host for the ping window counts as
            /// disconnected; the network check clears BXW when it comes back.
            /// </summary>
            public void Update()
            {
                double now = session.Now();
                // Example: the last message arrived at 50 s with the 20 s window (aay); at 70.1 s
                // the client counts as disconnected. The guard on lastPingTime keeps a client that
                // has heard nothing from timing out.
                if (lastPingTime > 0 && now > lastPingTime + session.A(aay) && !LocalDisconnected)
                {
                    LocalDisconnected = true;
                }

                // Ends the inactivity window so b() and IsActive agree again; uses >= where b()
                // uses <, so the two never overlap.
                if (BXX > 0 && now >= BXX + session.A(InactivityLimitSeconds))
                {
                    BXX = 0;
                }

                // BXW can only turn false here, once the machine reports a network; nothing in
                // Update sets it.
                BXW = BXW && !session.G(false);
            }
        }

        /// <summary>
        /// Places the session's chat lines over the table in the area the screen gives through its
        /// callback.
        /// </summary>
        public class ChatOverlay
        {
            /// <summary>
            /// The screen writes the overlay's area into bounds; a callback that does nothing
            /// leaves the stored area as it was.
            /// </summary>
            public delegate void TableCardCallback(ref Engine.Dimension bounds);

            private readonly ChatPanel chat;

            private readonly bool showInput;

            private readonly bool rotate;

            private readonly TableCardCallback getArea;

            private bool active;

            private bool visible = true;

            private Engine.Dimension area;

            /// <summary>
            /// Only chat, showInput, rotate and getArea are kept; the overlay starts inactive and
            /// visible, with a default (all-zero) area.
            /// </summary>
            public ChatOverlay(ChatPanel chat, Window window, bool showInput, float scale, float alpha, bool rotate, TableCardCallback getArea, Button anchor)
            {
                this.chat = chat;
                this.showInput = showInput;
                this.rotate = rotate;
                this.getArea = getArea;
                // A null chat is allowed; every later use checks for it.
                chat?.Attach(null, null, null, null, true);
            }

            public ChatPanel GetChat()
            {
                return chat;
            }

            /// <summary>
            /// Turning the overlay on runs Update at once, which lays the chat out only if the area
            /// reported by the callback differs from the stored one.
            /// </summary>
            public void SetActive(bool value)
            {
                active = value;
                if (active)
                {
                    Update();
                }
            }

            public bool IsActive()
            {
                return active;
            }

            /// <summary>
            /// Shows or hides the overlay's lines.
            /// </summary>
            public void A(bool show)
            {
                // Input is allowed only when both show and showInput are true, while the lines
                // follow show alone.
                visible = show;
                chat?.SetInputPermissions(show && showInput, show);
            }

            /// <summary>
            /// Lays the chat out again in the current area.
            /// </summary>
            public void a()
            {
                // The area is refreshed even when there is no chat, so the stored area stays
                // current for the next comparison in Update.
                if (getArea != null)
                {
                    getArea(ref area);
                }

                if (chat == null)
                {
                    return;
                }

                chat.SetRotateSlots(rotate);
                // Example: an area with Y 40 and H 200 gives a top offset of 40 and a baseline of
                // 240.
                chat.SetPosition(area.X);
                chat.SetTopOffset(area.Y);
                chat.SetBaselineY(area.Y + area.H);
                chat.Relayout();
            }

            /// <summary>
            /// Runs every frame from ah; a hidden or inactive overlay neither asks for its area nor
            /// lays anything out.
            /// </summary>
            public void Update()
            {
                if (!active || !visible)
                {
                    return;
                }

                // The previous area is kept so a layout happens only when one of X, Y, W or H
                // actually changed; a() then asks for the area a second time.
                Engine.Dimension previous = area;
                if (getArea != null)
                {
                    getArea(ref area);
                }

                if (previous.X != area.X || previous.Y != area.Y || previous.W != area.W || previous.H != area.H)
                {
                    a();
                }
            }

            /// <summary>
            /// Unlike Update, this lays the chat out whenever the overlay is active, even if hidden
            /// or unchanged.
            /// </summary>
            public void DoPostChecks()
            {
                if (active)
                {
                    a();
                }
            }
        }

        /// <summary>
        /// Seconds a client may go without any message from the host before
        /// ConnectivityMonitor.Update marks it disconnected.
        /// </summary>
        private const double aay = 20.0;

        /// <summary>
        /// Length in seconds of the inactivity window that ConnectivityMonitor.E opens.
        /// </summary>
        private const double InactivityLimitSeconds = 30.0;

        /// <summary>How long a request stands and how long before a player may ask again.</summary>
        private const double RequestSeconds = 30.0;

        /// <summary>
        /// Packet flag values compared against GetMessageType; only ResendFlag is tested here.
        /// </summary>
        private const int PlainFlag = 1;

        /// <summary>
        /// A packet with this flag is meant for the host; a non-host that receives one drops it in
        /// A(PeerRef, NetworkPacket).
        /// </summary>
        private const int ResendFlag = 2;

        /// <summary>
        /// Types 100 to 199 inclusive are session messages for HandleMessage; the host refuses them
        /// from players in its default branch.
        /// </summary>
        private const byte UserMessageMinId = 100;

        private const byte UserMessageMaxId = 199;

        /// <summary>
        /// Stands for "no seat" in votes and routing: a new request rather than an answer, or no
        /// requester to leave out of a count.
        /// </summary>
        private const sbyte NoPlayerNum = -1;

        /// <summary>
        /// Chat prompt spacing per display layout (DisplayProfile.Layout): margin and gap.
        /// </summary>
        public static readonly float[] aaq = new float[] { 8f, 8f, 6f, 6f, 8f };

        /// <summary>
        /// Parallel to aaq, with one entry per display layout, so both arrays must keep the same
        /// length.
        /// </summary>
        public static readonly float[] aaR = new float[] { 12f, 12f, 8f, 8f, 12f };

        /// <summary>
        /// Shared by every session in the process; Setup raises it with Interlocked.Increment, so
        /// the first hosted game gets 1 and each later one a different id.
        /// </summary>
        private static int nextGameId;

        /// <summary>
        /// Guards seat and state fields. Monitor locks are re-entrant, so a thread already holding
        /// it can call Lock again.
        /// </summary>
        private readonly object sessionLock = new object();

        /// <summary>
        /// When set, its Time is the session clock; otherwise Now falls back to the stopwatch
        /// started with the session.
        /// </summary>
        private readonly DisplayProfile GameClock;

        private readonly TextRenderer NetworkTransport;

        private readonly WindowManager menuWindow;

        private readonly MultiplayerSession2 game;

        private readonly Account2 account;

        private readonly MultiplayerSession2.OptionsProvider optionsProvider;

        private readonly MultiplayerSession2.PreGameProvider soundsProvider;

        private readonly ChatSession.ChatTextLoader chatTextLoader;

        private readonly Logger2 Log;

        private readonly DisconnectTracker2 DisconnectTracker;

        private readonly ConnectivityMonitor DisconnectMonitor;

        private readonly TableControls controls = new TableControls();

        /// <summary>
        /// Fallback clock, in seconds since this session was constructed.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// The peer transport; A(type, pending, ...) calls Create on it before Setup, and
        /// A(DisconnectInfo2) stops it.
        /// </summary>
        private ConnectionBridge NetClient;

        private ChatPanel chat;

        private ChatOverlay chatOverlay;

        /// <summary>The table's own chat overlay (A), which a page's overlay (SetChatOverlay) stands in front of.</summary>
        private ChatOverlay tableOverlay;

        /// <summary>The table's chat top offset (its menu sets it below the clocks) when a page's overlay came in front.</summary>
        private float? tableTopOffset;

        /// <summary>
        /// -1 until Setup gives the local player a seat; k, V and SendChatText check it before use.
        /// </summary>
        public sbyte LocalPlayerNum = -1;

        public sbyte PlayerCount;

        /// <summary>
        /// Starts as one empty slot with PlayerCount 0, so X() is false and the per-frame work in
        /// ah is skipped until Setup.
        /// </summary>
        public PlayerSlot[] Players = new PlayerSlot[] { new PlayerSlot() };

        private sbyte LogLevel;

        private sbyte LogLevelExtra;

        private sbyte GameLogLevel;

        /// <summary>
        /// Seat that hosts; D moves hosting to another seat.
        /// </summary>
        private sbyte HostPlayerNum;

        private bool IsServer;

        /// <summary>
        /// For the host this is always true; for a client it follows the host peer's connect and
        /// drop events.
        /// </summary>
        private bool IsHostConnected;

        private PeerHelper.PeerRef HostPeerId;

        private int GameId;

        /// <summary>
        /// Setup sets both flags from isServer: the host has nothing to wait for, while a client's
        /// V does nothing until InitialMessageReceived is true.
        /// </summary>
        private bool AwaitingInitialMessage;

        private bool InitialMessageReceived;

        /// <summary>
        /// Recomputed by V on the host: true only when every other seat has either left or is
        /// frozen (pressed Start); W clears it.
        /// </summary>
        private bool AllStartPressed;

        private bool PreferencesChanged;

        private bool HasLeftPlayers;

        /// <summary>
        /// 0 at the table, 1 once Start is pressed or the host has begun starting, 2 once the
        /// host's start arrived (HandleGameStart). G() needs 2 and a game that has not ended.
        /// </summary>
        private sbyte GameStartState;

        /// <summary>
        /// Makes ah call onStartGame only once per start; Setup, L and m clear it.
        /// </summary>
        private bool gameStartHandled;

        private double LastGameTime;

        private double LastPlayerLeftTime;

        /// <summary>
        /// Seat waiting to be handed to the game through onTakeOver; ah clears it once the callback
        /// agrees.
        /// </summary>
        private sbyte PendingPlayerNum = -1;

        private sbyte LeftPlayerNum = -1;

        private sbyte aaE = -1;

        private DisconnectReason aad;

        private ResumeGameInfo ResumeGameState = new ResumeGameInfo();

        /// <summary>
        /// Written only by SetResumeStage.
        /// </summary>
        private CommandKind ResumeStage = CommandKind.Command10;

        private NetworkMessages.GameType gameType;

        private bool ranked;

        private bool quitAllowed = true;

        /// <summary>
        /// Non-zero means the game is over (IsOver); G() then reports no running game.
        /// </summary>
        private sbyte gameEndedState;

        /// <summary>
        /// Above 0 while the local player is leaving (Y, IsLeaving); at 1, Q stamps localLeaveTime
        /// on its first frame.
        /// </summary>
        public sbyte localLeftState;

        private DisconnectReason localLeaveReason;

        private double localLeaveTime;

        /// <summary>
        /// End Game vote state: the requester, when the request began (session clock) and the
        /// dialog state. ResetRequests clears it, and ExpireRequests ends it after RequestSeconds.
        /// </summary>
        private bool endGameRequested;

        private sbyte endGameRequester = -1;

        private double endGameRequestTime;

        private PlayerRole endGameDialogState;

        /// <summary>
        /// Leave vote state, built the same way as the End Game fields but counted without the
        /// requester's own vote.
        /// </summary>
        private bool leaveRequested;

        private sbyte leaveRequester = -1;

        private double leaveRequestTime;

        private PlayerRole leaveDialogState;

        private WindowManager leaveDialog;

        private SessionDisposedHandler onLeaveConfirmed;

        /// <summary>
        /// Wall-clock time RequestSeconds after this player last sent an End Game or Leave message,
        /// unlike the vote timers, which use Now.
        /// </summary>
        private DateTime? lastRequestTime;

        /// <summary>
        /// Filled by RecordLeave while a game runs; ae replaces the list rather than clearing it,
        /// so a list already returned by aE keeps its rows.
        /// </summary>
        private List<PlayerEntry> results = new List<PlayerEntry>();

        private sbyte listId;

        private PlayerDataHandler onListColumns;

        private PlayerNameProvider onCellText;

        private ChatSource playersList;

        /// <summary>
        /// The players list's columns (percent widths): start pressed, name, ranking, level, host,
        /// state, and one for the screen's own cells.
        /// </summary>
        private static readonly int[] PlayerListWidths = new int[] { 8, 30, 12, 12, 10, 14, 14 };

        /// <summary>
        /// Six titles for the seven columns; the seventh and any later column take their title from
        /// onCellText with row -1.
        /// </summary>
        private static readonly string[] PlayerListTitles = new string[] { "", "Player", "Rank", "Level", "", "" };

        /// <summary>
        /// Screen callbacks, set together by the sixteen-argument A; the calls below check each one
        /// for null before use, so a screen may leave any of them unset.
        /// </summary>
        private SessionStartHandler onEnterPreGame;

        private SessionStopHandler onBindControls;

        private SessionUpdateHandler onUpdateControls;

        private SessionResetHandler onClearChatSource;

        private PauseChangedHandler onChatPlacement;

        private FrameDataProvider onSyncGameState;

        private StateSnapshotProvider onReadyData;

        private SessionReadyPredicate onStartGame;

        private SessionEndedHandler onReturnToScreens;

        private TryGetNameHandler onLowestScorer;

        private ReadyChangedHandler onReadyChanged;

        private ConnectionApprovalHandler onCanAccept;

        private PlayerReasonHandler onGameEnding;

        private PlayerRemovalValidator onTakeOver;

        private DisconnectMessageHandler onDisconnected;

        private SessionClosingHandler onClosing;

        private ParticipantFilter onMessages;

        private GameNameProvider2 GameNameProvider;

        private GameCallback2 GameCallback;

        /// <summary>
        /// GameCallback is bound to HandleRelayedMessage, and the chat is created last with E(-1),
        /// after the options provider is stored, because ApplyChatSettings reads the options.
        /// </summary>
        public ClientSession(DisplayProfile displayProfile, LaunchManager launchManager, TextRenderer textRenderer, WindowManager windowManager, MultiplayerSession2 game, Account2 account,
            MultiplayerSession2.OptionsProvider optionsProvider, MultiplayerSession2.PreGameProvider soundsProvider, ChatSession.ChatTextLoader chatTextLoader, Logger2.LogSink logSink)
        {
            GameClock = displayProfile;
            NetworkTransport = textRenderer;
            menuWindow = windowManager;
            this.game = game;
            this.account = account;
            this.optionsProvider = optionsProvider;
            this.soundsProvider = soundsProvider;
            this.chatTextLoader = chatTextLoader;
            // Log lines carry the "MPG" tag, the same prefix k() uses for the session name.
            Log = new Logger2("MPG", logSink, "Game::", 0, false);
            DisconnectMonitor = new ConnectivityMonitor(this);
            DisconnectTracker = new DisconnectTracker2(displayProfile, this, logSink);
            NetClient = new ConnectionBridge(this, "MPG", 0, 0, logSink);
            GameCallback = HandleRelayedMessage;
            E(-1);
        }

        /// <summary>
        /// A message a player sent to everyone through the host (SendTypedMessageToAll): the packet
        /// it carries is handled as though it had come directly.
        /// </summary>
        private bool HandleRelayedMessage(ClientSession session, bool sentLocally, sbyte fromPlayerNum, byte[] data)
        {
            // Two layers come off here: first the ServerDataMessage wrapper, then the packet
            // inside it. A failure at either layer is logged and the message is refused.
            ServerDataMessage relayed = NetworkMessages.DeserializeObject<ServerDataMessage>(data);
            NetworkPacket packet = relayed?.Data != null ? NetworkMessages.ParsePacket(relayed.Data) : null;
            if (packet == null)
            {
                Log.Error("Bad relayed message.");
                return false;
            }
            // The packet's Priority is used as the message type. A null peer and toServer false
            // make DispatchMessage treat the message as a relayed message for the players, not one
            // for the host.
            return DispatchMessage(null, false, fromPlayerNum, packet.Priority, packet.Body);
        }

        // Time and locking //

        private double Now()
        {
            // The clock choice is fixed for the session because GameClock is readonly; every
            // stored time and timer compares against this value.
            return GameClock?.Time ?? clock.Elapsed.TotalSeconds;
        }

        public void Lock()
        {
            // Blocks until the lock is free. Callers pair it with Unlock and, in most methods
            // here, run screen callbacks only after unlocking.
            Monitor.Enter(sessionLock);
        }

        public void Unlock()
        {
            // Exits only when the calling thread holds the lock, so an unmatched Unlock is ignored
            // instead of throwing.
            if (Monitor.IsEntered(sessionLock))
            {
                Monitor.Exit(sessionLock);
            }
        }

        public void A()
        {
            Lock();
        }

        public void a()
        {
            Unlock();
        }

        /// <summary>
        /// A length of time in seconds as the session uses it.
        /// </summary>
        public double A(double seconds)
        {
            // Returns its argument unchanged; every timer here passes its constant through this
            // overload.
            return seconds;
        }

        public double A(double seconds, double? minimum)
        {
            // Example: A(10, 15) gives 15 and A(20, null) gives 20.
            return minimum.HasValue ? Math.Max(seconds, minimum.Value) : seconds;
        }

        /// <summary>
        /// The clock time the given number of seconds from now.
        /// </summary>
        public double A(double seconds, bool fromNow)
        {
            // Example: at session time 100, A(30, true) gives 130, while A(30, false) returns 30
            // unchanged.
            return fromNow ? Now() + seconds : seconds;
        }

        /// <summary>
        /// A length of time (its one caller adds it to a past time); what the flag chooses is not known.
        /// </summary>
        public double A(double seconds, bool flag, double? minimum)
        {
            // The flag is not read; the result is the same as A(seconds, minimum).
            return A(seconds, minimum);
        }

        // Players //

        public string k()
        {
            // Example: seat 2 gives "MPG2"; before a seat is known the result is "MPG".
            return "MPG" + (LocalPlayerNum >= 0 ? LocalPlayerNum.ToString() : "");
        }

        public bool X()
        {
            // True once Setup has stored a non-empty array with at least PlayerCount slots; ah and
            // FillPlayersList do nothing until then.
            return Players != null && PlayerCount > 0 && Players.Length >= PlayerCount;
        }

        public bool b()
        {
            return IsServer;
        }

        public sbyte c()
        {
            return PlayerCount;
        }

        public sbyte C()
        {
            return HostPlayerNum;
        }

        public sbyte D()
        {
            return LocalPlayerNum;
        }

        public sbyte GetLocalPlayerNum()
        {
            return LocalPlayerNum;
        }

        public sbyte GetPlayerCount()
        {
            return PlayerCount;
        }

        public sbyte GetServerPlayerNum()
        {
            return HostPlayerNum;
        }

        public sbyte GetCurrentPlayerNum()
        {
            // Returns the host seat, the same value as GetServerPlayerNum.
            return HostPlayerNum;
        }

        public bool IsLocalTurn()
        {
            // True only for the host's own seat, and false while the local seat is unknown (-1).
            return LocalPlayerNum >= 0 && LocalPlayerNum == HostPlayerNum;
        }

        public NetworkMessages.GameType GetGameType()
        {
            return gameType;
        }

        public NetworkMessages.GameType E()
        {
            return gameType;
        }

        public bool IsRanked()
        {
            return ranked;
        }

        public bool IsPlayerValid(sbyte pNum, bool warn)
        {
            // Checks the seat against both PlayerCount and the array length and rejects an empty
            // slot; with warn it also logs the bad number.
            if (pNum < 0 || pNum >= PlayerCount || Players == null || pNum >= Players.Length || Players[pNum] == null)
            {
                if (warn)
                {
                    Log.i($"Bad pNum {pNum} ({PlayerCount}).");
                }
                return false;
            }
            return true;
        }

        public PlayerSlot C(sbyte pNum)
        {
            return IsPlayerValid(pNum, true) ? Players[pNum] : null;
        }

        public PlayerSlot N()
        {
            return GetLocalPlayerSlot();
        }

        public PlayerSlot GetLocalPlayerSlot()
        {
            return IsPlayerValid(LocalPlayerNum, false) ? Players[LocalPlayerNum] : null;
        }

        public PlayerRankingEntry GetRankingEntry(sbyte pNum, bool warn)
        {
            return IsPlayerValid(pNum, warn) ? Players[pNum].Statistics : null;
        }

        public PlayerRankingEntry a(sbyte pNum, bool warn)
        {
            return GetRankingEntry(pNum, warn);
        }

        public PlayerPreferences GetPreferences(sbyte pNum, bool warn)
        {
            return IsPlayerValid(pNum, warn) ? Players[pNum].Diagnostics : null;
        }

        public PlayerSettingsData c(sbyte pNum, bool warn)
        {
            return IsPlayerValid(pNum, warn) ? Players[pNum].Transport : null;
        }

        public string GetPlayerName(sbyte pNum)
        {
            return GetRankingEntry(pNum, false)?.GetName();
        }

        public string a(sbyte pNum)
        {
            return GetPlayerName(pNum);
        }

        public NetworkMessages.PlayerId GetPlayerId(sbyte pNum)
        {
            // An invalid seat gives a default PlayerId instead of throwing.
            return IsPlayerValid(pNum, true) ? Players[pNum].Id : default(NetworkMessages.PlayerId);
        }

        public NetworkMessages.PlayerId A(sbyte pNum)
        {
            return GetPlayerId(pNum);
        }

        public NetworkMessages.PlayerId? A(sbyte pNum, bool warn)
        {
            // Also null when the seat exists but its id fails IsValid, which lets callers tell "no
            // id" apart from a default one.
            if (!IsPlayerValid(pNum, warn) || !Players[pNum].Id.IsValid(false))
            {
                return null;
            }
            return Players[pNum].Id;
        }

        public SpeechBubble GetSpeechBubble(sbyte pNum, bool warn)
        {
            return IsPlayerValid(pNum, warn) ? Players[pNum].Connection : null;
        }

        public string DescribePlayer(sbyte pNum, bool withAddress)
        {
            PlayerSlot slot = IsPlayerValid(pNum, false) ? Players[pNum] : null;
            if (slot == null)
            {
                return "none";
            }
            // Gives "<name> #<seat>", with " left" and " suspended" appended as they apply;
            // withAddress adds the peer and endpoint.
            string text = $"{slot.Statistics?.GetName()} #{pNum}{(slot.IsDisconnected ? " left" : "")}{(slot.IsReconnecting ? " suspended" : "")}";
            return withAddress ? $"{text} {slot.Peer} {slot.Endpoint}" : text;
        }

        /// <summary>
        /// A player is ready once it has sent its settings.
        /// </summary>
        public bool b(sbyte pNum, bool warn)
        {
            // A missing Transport counts as not ready.
            return IsPlayerValid(pNum, warn) && (Players[pNum].Transport?.IsSet ?? false);
        }

        public void A(sbyte pNum, PeerHelper.PeerRef peer)
        {
            if (IsPlayerValid(pNum, true))
            {
                Players[pNum].Peer = peer;
            }
        }

        /// <summary>
        /// The NAT-introduction key two players use to reach each other: the same for both ends.
        /// </summary>
        public string A(sbyte from, sbyte to)
        {
            // Sorting the pair makes both ends build the same key: with GameId 7, seats 3 and 1
            // give "7:1:3" in either order.
            sbyte low = Math.Min(from, to);
            sbyte high = Math.Max(from, to);
            return $"{GameId}:{low}:{high}";
        }

        public bool G()
        {
            // Needs both a started game (state 2) and one that has not ended.
            return GameStartState == 2 && gameEndedState == 0;
        }

        /// <summary>
        /// Whether the machine has a network to reach the others with.
        /// </summary>
        public bool G(bool warn)
        {
            // Logs only when the caller asked for a warning and LogLevel is above 0; the check
            // itself runs either way.
            bool available = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            if (!available && warn && LogLevel > 0)
            {
                Log.C("No network.");
            }
            return available;
        }

        public bool f()
        {
            return AnyPlayerLeft();
        }

        public bool g()
        {
            return IsRanked();
        }

        public bool t()
        {
            // The local seat is skipped, so a table whose other seats have all left, or a
            // single-seat table, gives false.
            for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
            {
                if (pNum != LocalPlayerNum && !Players[pNum].IsDisconnected)
                {
                    return true;
                }
            }
            return false;
        }

        public bool S()
        {
            // True when there are no seats yet or the Start button is not pressed (state 1).
            return !X() || GameStartState != 1;
        }

        public bool Y()
        {
            return localLeftState > 0;
        }

        public bool IsOver() => gameEndedState != 0;

        public bool IsLeaving() => Y();

        /// <summary>
        /// Opens the chat settings from the in-game menu (not the lobby's): the table chat follows
        /// them as they change, and takes the chosen placement when they close (as the lobby's does).
        /// </summary>
        public void a(Button button)
        {
            // Both the change callback and the close callback reapply the options, and the close
            // callback also lets the screen place the chat (onChatPlacement with true).
            new Account.ChatSettingsMenu(menuWindow, button, GetOptions(), false, options => ApplyChatSettings(), () => { ApplyChatSettings(); onChatPlacement?.Invoke(this, true); });
        }

        /// <summary>
        /// The table chat's sizes, transparency and time shown from the player's options, as the
        /// lobby applies them to its chat.
        /// </summary>
        private void ApplyChatSettings()
        {
            MultiplayerSession2.Options options = GetOptions();
            if (chat == null || options == null)
            {
                return;
            }
            // Options are stored as percentages: a ListsChatTextsSize_100 of 125 gives a scale of
            // 1.25.
            chat.SetScale(options.ListsChatTextsSize_100 / 100f, options.AvatarChatTextsSize_100 / 100f);
            chat.SetBackdropAlpha(options.ListsChatTextsAlpha_100 / 100f, options.AvatarChatTextsAlpha_100 / 100f);
            chat.SetFadeFactor(options.AvatarChatTextsTimeShown_100 / 100f);
        }

        /// <summary>
        /// Opens the blocked players from the in-game menu.
        /// </summary>
        public void B(Button button) => game?.GetNetworkController()?.OpenBlockedPlayers(button);

        public bool aO()
        {
            return endGameRequested;
        }

        public bool ao()
        {
            return leaveRequested;
        }

        public List<PlayerEntry> aE()
        {
            return results;
        }

        /// <summary>
        /// The results the host submits after the game (aE): each player who left the started game
        /// for a reason that counts as quitting, with that reason and the player's id.
        /// </summary>
        private void RecordLeave(sbyte pNum, DisconnectReason reason)
        {
            // Rows are added only while G() holds, for reasons IsLeaveReasonPlayable accepts; pNum
            // is used as an index without checking, so callers must pass a valid seat.
            if (G() && IsLeaveReasonPlayable(reason))
            {
                results.Add(new PlayerEntry { IDs = (sbyte)reason, IDPlayer = Players[pNum].Id.ToString() });
            }
        }

        public void ae()
        {
            results = new List<PlayerEntry>();
        }

        public MultiplayerSession2.Options GetOptions()
        {
            return optionsProvider?.Invoke();
        }

        public MultiplayerSession2.Options M()
        {
            return GetOptions();
        }

        public ConnectionBridge h()
        {
            return NetClient;
        }

        public ChatPanel i()
        {
            return chat;
        }

        public ChatPanel GetChat()
        {
            return chat;
        }

        public TableControls J()
        {
            return controls;
        }

        public void SetPlayerInMenus(sbyte pNum, bool inMenus, bool notify)
        {
            if (!IsPlayerValid(pNum, true))
            {
                return;
            }

            // IsVerified holds the in-menus flag; GetChatNames reads it for the "players away"
            // canned texts.
            Players[pNum].IsVerified = inMenus;
            if (notify)
            {
                NotifyPlayersChanged(false);
            }
        }

        public void NotifyPlayersChanged(bool force)
        {
            // The list is refilled before the screen's controls update, so the controls read the
            // new rows.
            FillPlayersList();
            onUpdateControls?.Invoke(this);
            if (force)
            {
                // The chat takes its in-game placement once a card can be played (UpdateChatPlacement):
                // at the pre-game table it keeps showing its lines.
                onChatPlacement?.Invoke(this, false);
            }
        }

        public void d(bool force)
        {
            NotifyPlayersChanged(force);
        }

        private void OnPlayerListRebuilt()
        {
            DisconnectTracker.SetLogLevel(LogLevel);
            NotifyPlayersChanged(true);
        }

        private void RefreshLocalSettings(bool force)
        {
            PlayerSlot local = GetLocalPlayerSlot();
            if (local == null)
            {
                return;
            }

            // Only the host has settings of its own; asked without data, a client's sync would wipe
            // the host's settings it holds.
            byte[] data = IsServer ? onSyncGameState?.Invoke(this, true, null) : null;
            // On the host, fresh data always replaces the seat's settings. With force and no
            // settings yet, an empty blob is stored, which still makes the seat count as ready in
            // b.
            if (data != null || force && local.Transport == null)
            {
                local.Transport = new PlayerSettingsData { IsSet = true, Data = data ?? new byte[0] };
            }
        }

        // Setup //

        public void A(SessionStartHandler enterPreGame, SessionStopHandler bindControls, SessionUpdateHandler updateControls, SessionResetHandler clearChatSource,
            PauseChangedHandler chatPlacement, FrameDataProvider syncGameState, StateSnapshotProvider readyData, SessionReadyPredicate startGame,
            SessionEndedHandler returnToScreens, TryGetNameHandler lowestScorer, ReadyChangedHandler readyChanged, ConnectionApprovalHandler canAccept,
            PlayerReasonHandler gameEnding, PlayerRemovalValidator takeOver, DisconnectMessageHandler disconnected, SessionClosingHandler closing)
        {
            // Each call replaces every callback at once; passing null for one clears it.
            onEnterPreGame = enterPreGame;
            onBindControls = bindControls;
            onUpdateControls = updateControls;
            onClearChatSource = clearChatSource;
            onChatPlacement = chatPlacement;
            onSyncGameState = syncGameState;
            onReadyData = readyData;
            onStartGame = startGame;
            onReturnToScreens = returnToScreens;
            onLowestScorer = lowestScorer;
            onReadyChanged = readyChanged;
            onCanAccept = canAccept;
            onGameEnding = gameEnding;
            onTakeOver = takeOver;
            onDisconnected = disconnected;
            onClosing = closing;
        }

        /// <summary>
        /// listId is passed back to both callbacks so the screen can tell its lists apart; set
        /// these before A(ChatSource), which calls onListColumns at once.
        /// </summary>
        public void A(sbyte list, PlayerDataHandler columns, PlayerNameProvider cellText)
        {
            listId = list;
            onListColumns = columns;
            onCellText = cellText;
        }

        /// <summary>
        /// The table's players list: its columns are set (the screen then sets its own) and it is
        /// filled now and whenever the players change.
        /// </summary>
        public void A(ChatSource list)
        {
            playersList = list;
            if (list == null)
            {
                return;
            }
            // The column order matters: widths and header first, then the screen's own column
            // setup, then the first fill.
            list.SetColumnWidths(PlayerListWidths);
            list.ShowHeader(true);
            onListColumns?.Invoke(this, listId, list);
            FillPlayersList();
        }

        /// <summary>
        /// One row a seat: a mark once the player pressed Start, the name, the ranking and level in
        /// rated games, the host and whether the player left; the other columns (and their titles, row
        /// -1) come from the screen.
        /// </summary>
        private void FillPlayersList()
        {
            ChatSource list = playersList;
            if (list == null || !X())
            {
                return;
            }

            // Example: a list with seven columns takes titles 0 to 5 from PlayerListTitles and
            // title 6 from onCellText with row -1.
            int columns = list.GetColumnCount();
            string[] titles = new string[columns];
            for (int column = 0; column < columns; column++)
            {
                titles[column] = column < PlayerListTitles.Length ? PlayerListTitles[column] : onCellText?.Invoke(this, listId, list, -1, column);
            }
            list.SetColumnTitles(titles);
            // Rows are cleared and rebuilt in full on every call, one per seat, in seat order.
            list.ClearRows();
            for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
            {
                PlayerSlot player = Players[pNum];
                string[] cells = new string[columns];
                for (int column = 0; column < columns; column++)
                {
                    switch (column)
                    {
                        case 0:
                            cells[column] = player.IsFrozen() ? "*" : "";
                            break;
                        case 1:
                            cells[column] = a(pNum) ?? "";
                            break;
                        case 2:
                            // The rank and level columns stay empty in unranked games and for
                            // seats without a Ranking.
                            cells[column] = ranked && player.Statistics?.Ranking != null ? player.Statistics.Ranking.GetMatchId().ToString() : "";
                            break;
                        case 3:
                            cells[column] = ranked && player.Statistics?.Ranking != null ? player.Statistics.Ranking.GetRound().ToString() : "";
                            break;
                        case 4:
                            cells[column] = pNum == HostPlayerNum ? "Host" : "";
                            break;
                        case 5:
                            cells[column] = player.IsDisconnected ? "Left" : "";
                            break;
                        default:
                            cells[column] = onCellText?.Invoke(this, listId, list, pNum, column) ?? "";
                            break;
                    }
                }
                list.AddRow(cells, false);
            }
            // A single refresh after all rows are added, rather than one per row.
            list.Refresh(false);
        }

        public void A(ChatOverlay overlay)
        {
            // The given overlay becomes both the current overlay and the table's own, so
            // RestoreChatOverlay returns to it later.
            chatOverlay = overlay;
            tableOverlay = overlay;
        }

        /// <summary>
        /// The paused game menu is left for the table: the table's own overlay comes back in front of the
        /// page's, with its input on, laid out in its area (as the pre-game table's entry does) with the top
        /// offset it had.
        /// </summary>
        public void RestoreChatOverlay()
        {
            // The order matters: a() sets the top offset from the area's Y, so the saved offset is
            // applied only after it to win over that value.
            chatOverlay = tableOverlay;
            chatOverlay?.A(true);
            chatOverlay?.a();
            if (tableTopOffset.HasValue)
            {
                chat?.SetTopOffset(tableTopOffset);
                chat?.Relayout();
            }
        }

        public void SetChatOverlay(ChatOverlay overlay)
        {
            // The offset is saved only when the table's overlay is the one being replaced, so
            // switching between two page overlays keeps the table's value.
            if (chatOverlay == tableOverlay)
                tableTopOffset = chat?.GetTopOffset();
            chatOverlay = overlay;
        }

        public void SetChatButton(Button button)
        {
            chat?.SetBubbleHighlight(button, false);
        }

        public void SetMessageHandlers(ParticipantFilter messages, GameNameProvider2 names)
        {
            onMessages = messages;
            GameNameProvider = names;
        }

        public void A(ParticipantFilter messages, GameNameProvider2 names)
        {
            SetMessageHandlers(messages, names);
        }

        /// <summary>
        /// Whether a seat of the lobby's game is our own. In ranked and casual rooms every player
        /// logs in with the account user id (NetworkMessages.AdminUserId, printed "_A") in place of
        /// the local player's id, so there the seat is told by its player's name (as a replay
        /// finds its local player); elsewhere by the local player's id.
        /// </summary>
        internal static bool IsLocalSeat(NetworkMessages.PlayerId seat, string seatName, ushort localUserId, string localName)
        {
            // Example: for a seat with the admin user id, a seat named the same as the local
            // player in different letter case still matches; an empty local name never matches.
            if (seat.UserId == NetworkMessages.AdminUserId)
            {
                return !string.IsNullOrEmpty(localName) && string.Equals(seatName, localName, StringComparison.OrdinalIgnoreCase);
            }
            return seat.UserId == localUserId;
        }

        /// <summary>
        /// Sets the table up from the lobby's game: the players, who hosts, and our own seat. The
        /// host starts its listener; the others connect to the host.
        /// </summary>
        public bool A(NetworkMessages.GameType type, MultiplayerSession2.PendingGame pending, MultiplayerSession2.ResultHandler onResult, bool startNow)
        {
            // Refuses a game with no players array, no players, or fewer entries than playerCount,
            // and reports false through onResult.
            if (pending?.players == null || pending.playerCount < 1 || pending.players.Length < pending.playerCount)
            {
                Log.Error("Bad pending game.");
                onResult?.Invoke(false);
                return false;
            }

            sbyte local = -1;
            // Only the UserId part of this id is compared; the table part is 0.
            NetworkMessages.PlayerId localId = account != null ? new NetworkMessages.PlayerId(0, account.GetId()) : default(NetworkMessages.PlayerId);
            string localName = game?.GetUserName();
            PlayerSlot[] players = new PlayerSlot[pending.playerCount];
            for (sbyte pNum = 0; pNum < pending.playerCount; pNum++)
            {
                players[pNum] = new PlayerSlot(pending.players[pNum]);
                // If several seats match, the last one becomes the local seat.
                if (IsLocalSeat(players[pNum].Id, pending.players[pNum].playerName, localId.UserId, localName))
                {
                    local = pNum;
                }
            }

            if (local < 0)
            {
                Log.Error("Local player is not in the game.");
                onResult?.Invoke(false);
                return false;
            }

            // The whole id (table and user) tells the host's seat: in ranked and casual rooms every
            // player's user id is the same.
            bool host = players[local].Id.IsSame(pending.hostId);
            sbyte hostNum = 0;
            // If no seat's id matches hostId, hostNum stays 0.
            for (sbyte pNum = 0; pNum < players.Length; pNum++)
            {
                if (players[pNum].Id.IsSame(pending.hostId))
                {
                    hostNum = pNum;
                }
            }
            // The transport is created before Setup resets the table, so peers can connect as soon
            // as seats exist.
            NetClient.Create();
            Setup(type, pending.isRated, players, local, hostNum, host);
            onEnterPreGame?.Invoke(this);
            if (host)
            {
                // The host greets peers that are already connected; peers that connect later are
                // greeted in A(PeerRef, PeerAddress).
                for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
                {
                    if (pNum != LocalPlayerNum && (Players[pNum].Peer?.IsConnected() ?? false))
                    {
                        SendInitialMessages(pNum);
                    }
                }
            }
            else
            {
                // A client takes the host's peer from the host seat and is connected only if that
                // peer already reports a connection.
                HostPeerId = Players[HostPlayerNum].Peer;
                IsHostConnected = HostPeerId?.IsConnected() ?? false;
            }
            onResult?.Invoke(true);
            // startNow presses Start at once through V, after onResult has reported success.
            if (startNow)
            {
                V();
            }
            return true;
        }

        /// <summary>
        /// Resets the table for a new set of players.
        /// </summary>
        public void Setup(NetworkMessages.GameType type, bool isRanked, PlayerSlot[] players, sbyte localPlayerNum, sbyte hostPlayerNum, bool isServer)
        {
            // State is reset under the lock; OnPlayerListRebuilt runs after Unlock, so screen
            // callbacks never run while the lock is held.
            Lock();
            gameType = type;
            ranked = isRanked;
            Players = players;
            PlayerCount = (sbyte)players.Length;
            // Each seat's speech bubble, as the client's initial message makes them.
            foreach (PlayerSlot seat in players)
                seat.Connection ??= new SpeechBubble(GameClock, NetworkTransport, null);
            LocalPlayerNum = localPlayerNum;
            HostPlayerNum = hostPlayerNum;
            IsServer = isServer;
            IsHostConnected = isServer;
            // Only clients wait for an initial message; the host counts it as already received.
            AwaitingInitialMessage = !isServer;
            InitialMessageReceived = isServer;
            // Only the host draws a new id; clients keep 0 here.
            GameId = isServer ? Interlocked.Increment(ref nextGameId) : 0;
            GameStartState = 0;
            gameStartHandled = false;
            gameEndedState = 0;
            localLeftState = 0;
            HasLeftPlayers = false;
            LastPlayerLeftTime = 0;
            PendingPlayerNum = -1;
            LeftPlayerNum = -1;
            aaE = -1;
            ResumeGameState = new ResumeGameInfo();
            // Votes, monitor timers and tracker state start empty for the new table.
            ResetRequests();
            DisconnectMonitor.Reset();
            DisconnectTracker.ResetState();
            Unlock();
            OnPlayerListRebuilt();
        }

        public void L()
        {
            // Returns the table to "not started" and leaves seats, host and votes untouched.
            Lock();
            GameStartState = 0;
            gameStartHandled = false;
            AllStartPressed = false;
            Unlock();
        }

        // Connection //

        /// <summary>
        /// Accepts a player's connection when its key is the one this game's two seats share (A(from,
        /// to): the key the reconnection's NAT introduction carries), the seat has not left, and the
        /// screen agrees.
        /// </summary>
        public bool A(PeerHelper.PeerAddress address, string key)
        {
            sbyte pNum = NoPlayerNum;
            // Only the host searches, and a null key finds nothing. Example: host seat 0 with
            // GameId 7 matches key "7:0:2" to seat 2.
            for (sbyte other = 0; IsServer && key != null && other < PlayerCount; other++)
            {
                if (other != LocalPlayerNum && key == A(LocalPlayerNum, other))
                {
                    pNum = other;
                }
            }

            // A client, an unknown key or a seat that has left gives NoPlayerNum or a disconnected
            // seat, and the connection is refused.
            if (pNum == NoPlayerNum || Players[pNum].IsDisconnected)
            {
                Log.Warn($"Refusing connection from {address} ({key}): not a player of this game or not hosting.");
                return false;
            }

            // A seat that already has a peer is treated as reconnecting; the screen may still
            // refuse through onCanAccept.
            bool reconnecting = Players[pNum].Peer != null;
            if (onCanAccept != null && !onCanAccept(this, reconnecting))
            {
                return false;
            }

            // The endpoint stored here is how A(PeerRef, PeerAddress) matches the new peer to its
            // seat.
            Players[pNum].Endpoint = address;
            return true;
        }

        /// <summary>
        /// A peer connected: on the host it is matched to the seat that connected from that address
        /// and sent the initial message; on a player it is the host.
        /// </summary>
        public void A(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address)
        {
            // On a client, any peer that connects is taken to be the host.
            if (!IsServer)
            {
                Lock();
                HostPeerId = peer;
                IsHostConnected = true;
                if (IsPlayerValid(HostPlayerNum, false))
                {
                    Players[HostPlayerNum].Peer = peer;
                }
                Unlock();
                // The timeout restarts before the reconnect check so the returning host is not
                // timed out at once.
                DisconnectMonitor.ResetTimeout();
                if (DisconnectTracker.HasRecentPing(HostPlayerNum))
                {
                    HandleReconnect(HostPlayerNum);
                }
                return;
            }

            sbyte pNum = -1;
            Lock();
            for (sbyte i = 0; i < PlayerCount; i++)
            {
                // If several seats share the address, the last matching seat takes the peer.
                if (i != LocalPlayerNum && Players[i].Endpoint != null && Players[i].Endpoint == address)
                {
                    pNum = i;
                }
            }
            if (pNum >= 0)
            {
                Players[pNum].Peer = peer;
            }
            Unlock();

            if (pNum < 0)
            {
                Log.Warn($"Unknown peer {peer} ({address}).");
                NetClient.IsPeerConnected(peer);
                return;
            }

            // The reconnect check runs before the initial messages go out, and the reconnect is
            // then handled after them.
            bool reconnect = DisconnectTracker.HasRecentPing(pNum);
            SendInitialMessages(pNum);
            if (reconnect)
            {
                HandleReconnect(pNum);
            }
        }

        /// <summary>
        /// The host tells a player its seat and everyone's details, and asks for its settings.
        /// </summary>
        private void SendInitialMessages(sbyte pNum)
        {
            // The initial message goes first, so the player knows its seat before the per-seat
            // data and the settings request arrive; every seat with statistics is sent, including
            // the player's own.
            SendToPlayer(pNum, (byte)MessageType.InitialMessage, new InitialMessage { GameId = NetworkMessages.ToNetworkOrder(GameId), NumPlayers = PlayerCount, LocalPlayerNum = pNum });
            for (sbyte other = 0; other < PlayerCount; other++)
            {
                PlayerRankingEntry entry = Players[other].Statistics;
                if (entry != null)
                {
                    SendToPlayer(pNum, (byte)MessageType.PlayerDataC, new PlayerDataMessage { PlayerNum = other, PlayerId = Players[other].Id, Data = entry });
                }
            }
            SendToPlayer(pNum, (byte)MessageType.WantPlayerSettingsC, new WantPlayerSettingsMessage { PlayerNum = pNum });
            // Everyone is then told which seat connected, through PlayerConnected.
            SendTypedMessage(MessageType.PlayerConnected, new PingMessage { TargetPlayer = pNum }, true, NetworkMessages.CompressionMethod.Standard);
        }

        /// <summary>
        /// A peer dropped: the host hands it to the tracker for its seat; a player has lost the host.
        /// </summary>
        public void A(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, byte[] data)
        {
            // The seat lookup is only used on the host; a client treats any drop as losing the
            // host.
            sbyte? pNum = FindPlayerNumByPeer(peer);
            if (!IsServer)
            {
                Lock();
                IsHostConnected = false;
                HostPeerId = null;
                Unlock();
                // A client reports the loss only when it is not already leaving and its seats are
                // set, and E() opens its inactivity window.
                if (localLeftState == 0 && X())
                {
                    DisconnectMonitor.E();
                    onDisconnected?.Invoke(this, DisconnectReason.ServerClosed, "Lost connection to the host.");
                }
                return;
            }

            // The host ignores drops from peers that belong to no seat.
            if (pNum.HasValue)
            {
                HandleDisconnect(pNum.Value, peer);
            }
        }

        /// <summary>
        /// A packet arrived from a peer. Packets a player sends to the host carry the resend flag.
        /// </summary>
        public void A(PeerHelper.PeerRef peer, NetworkPacket packet)
        {
            // The host finds the sender by its peer, while a client credits every packet to the
            // host seat.
            sbyte? pNum = IsServer ? FindPlayerNumByPeer(peer) : HostPlayerNum;
            if (!pNum.HasValue)
            {
                Log.Warn($"Packet from unknown peer {peer}.");
                return;
            }

            bool toServer = GetMessageType(packet) == ResendFlag;
            if (toServer && !IsServer)
            {
                Log.Warn("Got a server message but not hosting.");
                return;
            }
            DispatchMessage(peer, toServer, pNum.Value, packet.Priority, packet.Body);
        }

        /// <summary>
        /// Handles a whole packet as though it had arrived from the given player.
        /// </summary>
        private bool A(PeerHelper.PeerRef peer, bool toServer, sbyte fromPlayerNum, byte type, byte[] packetBytes)
        {
            // The type argument replaces the packet's own Priority when dispatching.
            NetworkPacket packet = packetBytes != null ? NetworkMessages.ParsePacket(packetBytes) : null;
            if (packet == null)
            {
                Log.Error($"Bad packet {type}.");
                return false;
            }
            return DispatchMessage(peer, toServer, fromPlayerNum, type, packet.Body);
        }

        private sbyte? FindPlayerNumByPeer(PeerHelper.PeerRef peer)
        {
            // The first seat whose peer matches is returned; a null peer finds nothing.
            if (peer == (PeerHelper.PeerRef)null || Players == null)
            {
                return null;
            }
            for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
            {
                if (Players[pNum].Peer != (PeerHelper.PeerRef)null && Players[pNum].Peer.IsSamePeer(peer))
                {
                    return pNum;
                }
            }
            return null;
        }

        private bool IsServerRunning()
        {
            return IsServer && (NetClient?.IsRunning() ?? false);
        }

        private bool IsClientReady()
        {
            return (NetClient?.IsRunning() ?? false) && IsHostConnected;
        }

        /// <summary>
        /// Messages for the host go to the server handler, session messages for a player to the
        /// client handler, and the game's own messages to the game.
        /// </summary>
        private bool DispatchMessage(PeerHelper.PeerRef fromPid, bool toServer, sbyte fromPlayerNum, byte type, byte[] body)
        {
            // Any message from another seat counts as a sign of life: the host records it for that
            // seat, and a client restarts its host timeout. Relayed copies of the local player's
            // own messages do not count.
            if (fromPlayerNum >= 0 && fromPlayerNum != LocalPlayerNum)
            {
                if (IsServer)
                {
                    OnMessageReceived(fromPlayerNum);
                }
                else
                {
                    DisconnectMonitor.ResetTimeout();
                }
            }

            if (toServer)
            {
                return HandleServerMessage(fromPid, fromPlayerNum, type, body);
            }

            // Types 100 to 199 go to HandleMessage before the screen can see them; other types go
            // to onMessages when it is set, with true as its first argument when no peer is given.
            if (type >= UserMessageMinId && type <= UserMessageMaxId)
            {
                return HandleMessage(fromPid, fromPlayerNum, type, body);
            }

            if (onMessages != null)
            {
                return onMessages(fromPid == (PeerHelper.PeerRef)null, ParticipantMode.SpectatorMode, new MessageArgs { Sender = fromPlayerNum, Type = type, Data = body });
            }

            return HandleMessage(fromPid, fromPlayerNum, type, body);
        }

        /// <summary>
        /// The host's side of the player messages: it answers, stores and relays them.
        /// </summary>
        private bool HandleServerMessage(PeerHelper.PeerRef fromPid, sbyte fromPlayerNum, byte type, byte[] buf)
        {
            // Each case below also checks that the seat named in the message is the sender's own,
            // refusing messages that claim another seat.
            if (!IsServer)
            {
                Log.Error("Not server.");
                return false;
            }
            if (!IsPlayerValid(fromPlayerNum, true))
            {
                return false;
            }

            switch ((MessageType)type)
            {
                case MessageType.PingS:
                {
                    PingMessage pm = NetworkMessages.DeserializeObject<PingMessage>(buf);
                    if (pm == null || pm.TargetPlayer != fromPlayerNum)
                    {
                        Log.Error($"Bad ping reply from player {fromPlayerNum}.");
                        return false;
                    }
                    // The tracker is updated under the session lock, as CheckPings reads it during
                    // the frame.
                    Lock();
                    DisconnectTracker.MarkPongReceived(fromPlayerNum);
                    Unlock();
                    return true;
                }

                case MessageType.PlayerSettingsS:
                {
                    PlayerSettingsMessage ps = NetworkMessages.DeserializeObject<PlayerSettingsMessage>(buf);
                    if (ps == null || ps.PlayerNum != fromPlayerNum)
                    {
                        Log.Error("Bad data (pss).");
                        return false;
                    }
                    Lock();
                    // A copy of the data is stored, so the message object is not shared with the
                    // seat.
                    Players[fromPlayerNum].Transport = new PlayerSettingsData { IsSet = true, Data = ArrayHelper.CloneArray(ps.Data, false) };
                    Unlock();
                    SendByteTypeToPlayer(fromPlayerNum, (byte)MessageType.PlayerSettingsC, ps, true);
                    // The screen first hears the current readiness; when every seat is ready, U
                    // sends the host's table settings to everyone.
                    onReadyChanged?.Invoke(this, AllPlayersReady());
                    // Every seat has its settings: the host's table settings (the rules) go to every player.
                    if (AllPlayersReady())
                        U();
                    NotifyPlayersChanged(false);
                    return true;
                }

                case MessageType.PlayerPreferencesS:
                    return HandlePreferences(fromPlayerNum, buf, true);

                case MessageType.PlayerExtraDataS:
                    return ReceivePlayerExtraData(NetworkMessages.DeserializeObject<PlayerExtraDataMessage>(buf), true);

                case MessageType.PlayerInMenusS:
                {
                    PlayerInMenusMessage pim = NetworkMessages.DeserializeObject<PlayerInMenusMessage>(buf);
                    if (pim == null || pim.PlayerNum != fromPlayerNum)
                    {
                        Log.Error("Bad data (pims).");
                        return false;
                    }
                    // Negative or host-seat targets are applied here and notify the list; any
                    // other target is forwarded to that seat.
                    if (pim.ToPlayerNum == LocalPlayerNum || pim.ToPlayerNum < 0)
                    {
                        SetPlayerInMenus(pim.PlayerNum, pim.InMenus, true);
                    }
                    else
                    {
                        SendToPlayer(pim.ToPlayerNum, (byte)MessageType.PlayerInMenusC, pim);
                    }
                    return true;
                }

                case MessageType.StartButtonS:
                {
                    StartButtonMessage sb = NetworkMessages.DeserializeObject<StartButtonMessage>(buf);
                    // ChannelIndex must be the sender's own seat; the press is then broadcast to
                    // everyone as StartButtonC.
                    if (sb == null || sb.ChannelIndex != fromPlayerNum)
                    {
                        Log.Error("Bad data (sbs).");
                        return false;
                    }
                    SendTypedMessage(MessageType.StartButtonC, sb, true, NetworkMessages.CompressionMethod.Standard);
                    return true;
                }

                case MessageType.ChatMessage:
                    // Chat from a player is passed on to all seats (-1).
                    return SendByteTypeToPlayer(-1, type, NetworkMessages.DeserializeObject<NetworkMessages.PlayerMessage>(buf), true);

                case MessageType.NotInGame:
                {
                    CancelMessage nig = NetworkMessages.DeserializeObject<CancelMessage>(buf);
                    if (nig == null)
                    {
                        return false;
                    }
                    // Only once the game has started does the host reply with StartGame to that
                    // player, carrying the player's seat as CancelCode.
                    if (GameStartState == 2)
                    {
                        SendToPlayer(fromPlayerNum, (byte)MessageType.StartGame, new CancelMessage { CancelCode = fromPlayerNum });
                    }
                    return true;
                }

                // Message 119 carries a GameSuspendedMessage; the host marks the given seat
                // through SetPlayerSuspended with its IsReady flag.
                case (MessageType)119:
                {
                    GameSuspendedMessage gs = NetworkMessages.DeserializeObject<GameSuspendedMessage>(buf);
                    if (gs == null)
                    {
                        return false;
                    }
                    SetPlayerSuspended(gs.PlayerIndex, gs.IsReady, 2, false, null);
                    return true;
                }

                // Message 121 carries an AckMessage, which the host rebroadcasts as
                // GameEatenAnother.
                case (MessageType)121:
                {
                    AckMessage ge = NetworkMessages.DeserializeObject<AckMessage>(buf);
                    if (ge == null)
                    {
                        return false;
                    }
                    return SendTypedMessage(MessageType.GameEatenAnother, ge, true, NetworkMessages.CompressionMethod.Standard);
                }

                case (MessageType)123:
                {
                    PlayerListMessage pl = NetworkMessages.DeserializeObject<PlayerListMessage>(buf);
                    if (pl == null)
                    {
                        return false;
                    }
                    // Message 123 carries a PlayerListMessage, and SendPlayerLeft handles it under
                    // the session lock.
                    Lock();
                    SendPlayerLeft(pl);
                    Unlock();
                    return true;
                }

                // End Game requests and answers from a() arrive here and are rebroadcast unchanged
                // to everyone.
                case MessageType.GameEaten:
                {
                    ConfigMessage request = NetworkMessages.DeserializeObject<ConfigMessage>(buf);
                    if (request == null)
                    {
                        return false;
                    }
                    return SendTypedMessage(MessageType.GameEaten, request, true, NetworkMessages.CompressionMethod.Standard);
                }

                case MessageType.GameMessage:
                {
                    // A wrapper with no Data is refused; otherwise the wrapped packet goes to all
                    // seats, as SendTypedMessageToAll from a client expects.
                    ServerDataMessage relayed = NetworkMessages.DeserializeObject<ServerDataMessage>(buf);
                    return relayed?.Data != null && SendByteTypeToPlayer(-1, type, relayed, true);
                }

                default:
                    // Session types 100 to 199 have no host-side handler; other types go to the
                    // host's game, or are logged and dropped if it has none.
                    if (type >= UserMessageMinId && type <= UserMessageMaxId)
                    {
                        Log.Error($"Server got unknown message {type} from player {fromPlayerNum}.");
                        return false;
                    }
                    // A player's message for the host's game is direct: the game reads its sender's seat.
                    if (onMessages != null)
                    {
                        return onMessages(true, ParticipantMode.SpectatorMode, new MessageArgs { Sender = fromPlayerNum, Type = type, Data = buf });
                    }
                    Log.Warn($"Server ignoring game message {type} from player {fromPlayerNum}.");
                    return false;
            }
        }

        /// <summary>
        /// Wraps raw bytes: a relayed packet (GameMessage) or the host's table settings read by
        /// HandleServerData.
        /// </summary>
        [ProtoContract]
        private class ServerDataMessage
        {
            [ProtoMember(1)]
            public byte[] Data;
        }

        /// <summary>
        /// Seats that left are skipped; the host's own seat also needs settings, which
        /// RefreshLocalSettings provides. With no seats the result is true.
        /// </summary>
        private bool AllPlayersReady()
        {
            for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
            {
                if (!Players[pNum].IsDisconnected && !b(pNum, false))
                {
                    return false;
                }
            }
            return true;
        }

        // Client side //

        private bool HandlePlayerData(PlayerDataMessage ppd)
        {
            // Refuses data without statistics or for a bad seat.
            if (ppd.Data == null || !IsPlayerValid(ppd.PlayerNum, true))
            {
                Log.Error("Bad player data.");
                return false;
            }

            Lock();
            PlayerSlot slot = Players[ppd.PlayerNum];
            slot.Id = ppd.PlayerId;
            // The seat gets a fresh copy of the entry, so the message object is not kept.
            slot.Statistics = new PlayerRankingEntry(ppd.Data);
            // The host's seat takes the known host peer only if it has none yet.
            if (ppd.PlayerNum == HostPlayerNum && slot.Peer == (PeerHelper.PeerRef)null)
            {
                slot.Peer = HostPeerId;
            }
            Unlock();

            OnValidMessageReceived();
            NotifyPlayersChanged(false);
            return true;
        }

        private bool HandlePlayerConnected(byte[] buf)
        {
            PingMessage pc = NetworkMessages.DeserializeObject<PingMessage>(buf);
            if (pc == null || !IsPlayerValid(pc.TargetPlayer, true))
            {
                Log.Error("Bad data (pc).");
                return false;
            }

            if (LogLevel >= 1)
            {
                Log.Info($"Client> Player {pc.TargetPlayer} connected.");
            }

            // The join line is shown only for other seats that already have a name.
            if (pc.TargetPlayer != LocalPlayerNum && StringUtil.HasText(a(pc.TargetPlayer)))
            {
                A(false, -1, -1, a(pc.TargetPlayer) + " has joined.");
            }
            NotifyPlayersChanged(false);
            return true;
        }

        private bool HandleSettingsVersion(byte[] data)
        {
            // The message counts as valid even when no handler takes it.
            OnValidMessageReceived();
            if (onSyncGameState == null)
            {
                Log.Warn("No settings handler.");
                return false;
            }
            // false with data means "apply these settings"; on the host, U calls it with true and
            // no data to read them.
            onSyncGameState(this, false, data);
            NotifyPlayersChanged(false);
            return true;
        }

        public bool HandleGameStart(sbyte sender, byte[] data)
        {
            // Only the host seat can start the game; the data argument is not read.
            if (sender != HostPlayerNum)
            {
                Log.Error($"Start from player {sender} who is not the host.");
                return false;
            }
            Lock();
            // ah notices the new state on its next frame and calls onStartGame once.
            GameStartState = 2;
            Unlock();
            return true;
        }

        public bool HandleServerData(byte[] data)
        {
            ServerDataMessage sd = NetworkMessages.DeserializeObject<ServerDataMessage>(data);
            if (sd == null)
            {
                return false;
            }
            return HandleSettingsVersion(sd.Data);
        }

        public bool HandlePreGameMessage(bool direct, sbyte sender, MessageType type, byte[] data)
        {
            // The direct flag is not read, and the message is handled with no peer.
            return HandleMessage(null, sender, (byte)type, data);
        }

        private bool StoreResumeGameData(ResumeGameDataMessage dataInfo)
        {
            // Example: a Size of 512 with 500 bytes received is refused, and the earlier GameData
            // stays.
            if (dataInfo?.Data == null || dataInfo.Data.Length != dataInfo.Size)
            {
                Log.Error("Bad resume game data.");
                return false;
            }
            ResumeGameState.GameData = dataInfo;
            return true;
        }

        private void SetResumeStage(CommandKind stage)
        {
            ResumeStage = stage;
        }

        private void HandleGameEndRequest(sbyte requester, sbyte response, bool accepted)
        {
            if (!IsPlayerValid(requester, true))
            {
                return;
            }

            Lock();
            // A response of NoPlayerNum starts a new request: every vote is cleared and the
            // requester's own vote counts as agreement.
            if (response == NoPlayerNum)
            {
                endGameRequested = true;
                endGameRequester = requester;
                endGameRequestTime = Now();
                for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
                {
                    Players[pNum].ViewIndex = 0;
                }
                Players[requester].ViewIndex = 1;
            }
            else if (endGameRequested && IsPlayerValid(response, false))
            {
                // Answers are stored only while a request is open: 1 agreed, 2 rejected.
                Players[response].ViewIndex = (sbyte)(accepted ? 1 : 2);
            }

            // The requester is counted among those asked (NoPlayerNum leaves no one out).
            CountVotes(slot => slot.ViewIndex, NoPlayerNum, out int agreed, out int asked, out bool rejected, out bool allAnswered);
            bool hostAgreed = Players[HostPlayerNum].ViewIndex == 1;
            // Ending needs the host's agreement and a strict majority: with 4 connected seats, 3
            // agreeing gives 6 > 4 and ends the game, while 2 give 4 > 4, which does not.
            bool ended = endGameRequested && hostAgreed && agreed * 2 > asked;
            // The vote is decided once the game ends, anyone rejects, or every seat asked has
            // agreed; a single rejection ends it at once.
            bool over = endGameRequested && (ended || rejected || agreed == asked);
            Unlock();

            if (over)
            {
                ResetRequests();
                string winner = null;
                A(false, -1, -1, !ended ? "The End Game request was rejected." : onLowestScorer != null && onLowestScorer(this, out winner, out ushort winnerId) ? "The game was ended by agreement. " + winner + " has won the game." : "The game was ended by agreement.");
                // Only the host ends the game itself; every seat then leaves through
                // onReadyChanged(false).
                if (ended && IsServer)
                {
                    EndGame(HostPlayerNum, false);
                }
                if (ended)
                {
                    // The table's game is over (PreMpGameController.OnReadyChanged): leaving its table
                    // takes every player back to the pre-game table, as at a game's end.
                    onReadyChanged?.Invoke(this, false);
                }
            }
            else
            {
                UpdateRequestDialogs();
            }
        }

        private void OnPlayerQuit(sbyte who, sbyte reason, bool notDisconnect)
        {
            if (!IsPlayerValid(who, true))
            {
                return;
            }

            Lock();
            // As with End Game, NoPlayerNum starts a new request, but the votes go into SlotIndex
            // instead of ViewIndex.
            if (reason == NoPlayerNum)
            {
                leaveRequested = true;
                leaveRequester = who;
                leaveRequestTime = Now();
                for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
                {
                    Players[pNum].SlotIndex = 0;
                }
                Players[who].SlotIndex = 1;
            }
            else if (leaveRequested && IsPlayerValid(reason, false))
            {
                Players[reason].SlotIndex = (sbyte)(notDisconnect ? 1 : 2);
            }

            // The requester is left out of the count. Example: with 4 connected seats, 3 are
            // asked, and 2 agreeing gives 4 > 3.
            CountVotes(slot => slot.SlotIndex, leaveRequester, out int agreed, out int asked, out bool rejected, out bool allAnswered);
            sbyte requester = leaveRequester;
            bool agreedLeave = leaveRequested && agreed * 2 > asked;
            // Unlike End Game, one rejection does not settle the vote; without a majority it ends
            // only when every connected seat, the requester included, has answered.
            bool over = leaveRequested && (agreedLeave || allAnswered);
            Unlock();

            if (!over)
            {
                UpdateRequestDialogs();
                return;
            }

            ResetRequests();
            // The requester leaves either way: as Kicked when others agreed, or as Quit when they
            // rejected.
            if (requester == LocalPlayerNum)
            {
                LeaveLocal(agreedLeave ? DisconnectReason.Kicked : DisconnectReason.Quit, true, null);
            }
            else
            {
                A(false, -1, -1, agreedLeave ? a(requester) + " may leave the game." : a(requester) + "'s leave request was rejected.");
            }
        }

        /// <summary>
        /// An End Game or Leave request not settled within the time a player must wait before asking
        /// again counts as rejected.
        /// </summary>
        private void ExpireRequests()
        {
            // Example: a request made at 100 s runs out at 130 s.
            bool endGameExpired = endGameRequested && Now() >= endGameRequestTime + A(RequestSeconds);
            bool leaveExpired = leaveRequested && Now() >= leaveRequestTime + A(RequestSeconds);
            if (!endGameExpired && !leaveExpired)
            {
                return;
            }
            // If both requests ran out on the same frame, only the End Game message is shown, but
            // ResetRequests clears both.
            string requester = a(endGameExpired ? endGameRequester : leaveRequester);
            ResetRequests();
            A(false, -1, -1, endGameExpired ? "The End Game request was not answered in time." : requester + "'s leave request was not answered in time.");
        }

        /// <summary>
        /// The answers to a request (1 agreed, 2 rejected, 0 not yet) of the connected players, the
        /// requester's own apart (NoPlayerNum: everyone's).
        /// </summary>
        private void CountVotes(Func<PlayerSlot, sbyte> vote, sbyte requester, out int agreed, out int asked, out bool rejected, out bool allAnswered)
        {
            // Seats that left are skipped entirely. The requester counts toward allAnswered but is
            // not among those asked or agreeing.
            agreed = 0;
            asked = 0;
            rejected = false;
            allAnswered = true;
            for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
            {
                if (Players[pNum].IsDisconnected)
                {
                    continue;
                }
                allAnswered &= vote(Players[pNum]) != 0;
                if (pNum == requester)
                {
                    continue;
                }
                asked++;
                agreed += vote(Players[pNum]) == 1 ? 1 : 0;
                rejected |= vote(Players[pNum]) == 2;
            }
        }

        /// <summary>
        /// Asks everyone to end the game (the answer of the local player when someone else asked).
        /// </summary>
        public void a(bool answer, bool accepted)
        {
            // ConfigMessage fields are reused: MaxPlayers holds the requester and TickRate the
            // answering seat, or NoPlayerNum for a new request.
            ConfigMessage request = new ConfigMessage { MaxPlayers = answer ? endGameRequester : LocalPlayerNum, TickRate = answer ? LocalPlayerNum : NoPlayerNum, AllowSpectators = accepted };
            lastRequestTime = DateTime.Now.AddSeconds(RequestSeconds);
            // The request goes to the host as GameEaten, and the host rebroadcasts it to everyone.
            if (!SendTypedToServer(MessageType.GameEaten, request))
            {
                Log.Error("Could not send the End Game request.");
            }
        }

        /// <summary>
        /// Asks everyone to let the local player leave (or answers such a request).
        /// </summary>
        public void B(bool answer, bool accepted)
        {
            // PlayerLeftMessage fields are reused the same way: TurnIndex holds the requester and
            // NextPlayer the answering seat or NoPlayerNum.
            PlayerLeftMessage request = new PlayerLeftMessage { TurnIndex = answer ? leaveRequester : LocalPlayerNum, NextPlayer = answer ? LocalPlayerNum : NoPlayerNum, IsFinal = accepted };
            lastRequestTime = DateTime.Now.AddSeconds(RequestSeconds);
            if (!SendTypedMessageToAll(MessageType.PlayerHasQuit, request))
            {
                Log.Error("Could not send the Leave request.");
            }
        }

        private bool SendTypedMessageToAll<T>(MessageType type, T message) where T : class, new()
        {
            // The host broadcasts directly, while a client wraps the serialized message in a
            // GameMessage for the host to pass on.
            if (IsServer)
            {
                return SendTypedMessage(type, message, true, NetworkMessages.CompressionMethod.Standard);
            }
            return SendTypedToServer(MessageType.GameMessage, new ServerDataMessage { Data = SerializeMessage(type, message, false) });
        }

        /// <summary>
        /// The local player quits outright.
        /// </summary>
        private void aP()
        {
            LeaveLocal(DisconnectReason.Quit, true, null);
        }

        /// <summary>
        /// The dialog's BSO result counts as agreement; any other result is a rejection.
        /// </summary>
        private void C(WindowManager.DialogResult result)
        {
            a(true, result == WindowManager.DialogResult.BSO);
        }

        private void c(WindowManager.DialogResult result)
        {
            B(true, result == WindowManager.DialogResult.BSO);
        }

        private void an()
        {
            if (menuWindow?.aN() == true)
            {
                menuWindow.aS();
            }
        }

        /// <summary>
        /// Hosting passes to the given player.
        /// </summary>
        public void D(sbyte nextServer)
        {
            // nextServer is not checked; the local player becomes host only when its own seat is
            // chosen.
            Lock();
            sbyte oldServer = HostPlayerNum;
            HostPlayerNum = nextServer;
            IsServer = nextServer == LocalPlayerNum;
            IsHostConnected = IsServer;
            // A client takes the new host's peer from its seat and counts as connected only if
            // that peer is already connected.
            if (!IsServer)
            {
                HostPeerId = Players[nextServer].Peer;
                IsHostConnected = HostPeerId != (PeerHelper.PeerRef)null && HostPeerId.IsConnected();
            }
            Unlock();
            // The screen is told after unlocking; the old host seat is passed with ServerClosed as
            // the reason.
            onTakeOver?.Invoke(this, oldServer, DisconnectReason.ServerClosed, true, IsServer, false);
            NotifyPlayersChanged(true);
        }

        /// <summary>
        /// The old host is gone: forget its connection until the new host is reached.
        /// </summary>
        private void f(bool keepPeer)
        {
            Lock();
            if (!keepPeer)
            {
                HostPeerId = null;
            }
            IsHostConnected = false;
            Unlock();
        }

        /// <summary>
        /// The players' new rankings after a game, by seat: each becomes the current ranking and the
        /// old one the previous; the host tells the others.
        /// </summary>
        public void A(short count, NetworkMessages.MatchInfo[] rankings)
        {
            // The loop stops at the smallest of count, PlayerCount and the array length, and null
            // rankings or entries are skipped.
            for (sbyte pNum = 0; pNum < count && pNum < PlayerCount && rankings != null && pNum < rankings.Length; pNum++)
            {
                PlayerRankingEntry entry = GetRankingEntry(pNum, true);
                if (entry == null || rankings[pNum] == null)
                {
                    continue;
                }

                // The change is built before the entry is updated, so SecondaryChannel still holds
                // a copy of the old ranking.
                ChannelPair change = new ChannelPair { Slot = pNum, PrimaryChannel = new NetworkMessages.MatchInfo(rankings[pNum]), SecondaryChannel = entry.Ranking != null ? new NetworkMessages.MatchInfo(entry.Ranking) : null };
                entry.PreviousRanking = entry.Ranking;
                entry.Ranking = new NetworkMessages.MatchInfo(rankings[pNum]);
                if (IsServer)
                {
                    // Only the host sends the change on, after ResetChannels.
                    change.ResetChannels();
                    SendTypedFlaggedToPlayer(LocalPlayerNum, MessageType.PlayerRankingChanged, change, true, NetworkMessages.CompressionMethod.Standard);
                }
            }
            NotifyPlayersChanged(false);
        }

        // Chat //

        /// <summary>
        /// The host sends to player first (-1: all) leaving out second (-1: none), as SendRoutedMessage
        /// does; a client sends to the host, which passes it on to all.
        /// </summary>
        public bool SendChatText(bool highlight, int first, int second, string text, ChatSession.ChatTextSetting? setting)
        {
            // Empty text or an unknown local seat sends nothing.
            if (!StringUtil.HasText(text) || LocalPlayerNum < 0)
            {
                return false;
            }

            NetworkMessages.PlayerMessage message = new NetworkMessages.PlayerMessage
            {
                Player = GetLocalPlayerSlot()?.Id ?? default(NetworkMessages.PlayerId),
                Text = text,
                Status = setting.HasValue ? (sbyte?)setting.Value : null,
                Highlight = highlight
            };
            // first and second are cast to sbyte for routing on the host; a client's text always
            // goes to the host, which passes it to all.
            if (IsServer)
            {
                return SendRoutedMessage((sbyte)first, (sbyte)second, (byte)MessageType.ChatMessage, message, true, NetworkMessages.CompressionMethod.Standard);
            }
            return SendTypedToServer(MessageType.ChatMessage, message);
        }

        private bool HandleChatMessage(byte[] buf)
        {
            NetworkMessages.PlayerMessage message = NetworkMessages.DeserializeObject<NetworkMessages.PlayerMessage>(buf);
            // The sender is found by PlayerId, not by the connection; a line from an unknown id is
            // refused.
            sbyte? sender = message != null ? FindPlayerNumById(message.Player) : null;
            if (!sender.HasValue)
            {
                return false;
            }

            sbyte pNum = sender.Value;
            string name = a(pNum);
            // A line from a blocked sender returns true, so it counts as handled, but it is
            // neither stored nor shown.
            if (pNum != LocalPlayerNum && (GetPreferences(LocalPlayerNum, false)?.IsBlocked(name) ?? false))
            {
                return true;
            }

            ChatSession.ChatTextSetting? setting = message.Status.HasValue ? (ChatSession.ChatTextSetting?)message.Status.Value : null;
            // Text is kept as UTF-8 bytes in ChatLines, with null text stored as empty.
            ChatLines.Add(new MessageArgs { Sender = pNum, Data = System.Text.Encoding.UTF8.GetBytes(message.Text ?? "") });
            // The local player's own lines are always highlighted.
            chat?.AddChatLine(pNum, name, message.Text, setting, message.Highlight || pNum == LocalPlayerNum, false);
            return true;
        }

        /// <summary>
        /// The chat lines received, oldest first.
        /// </summary>
        public readonly List<MessageArgs> ChatLines = new List<MessageArgs>();

        /// <summary>
        /// A status line shown in the local chat only.
        /// </summary>
        public void A(bool highlight, int first, int second, string message)
        {
            // Local status lines go into ChatLines with Sender -1 and show with an empty speaker
            // name.
            ChatLines.Add(new MessageArgs { Sender = NoPlayerNum, Data = System.Text.Encoding.UTF8.GetBytes(message ?? "") });
            chat?.AddChatLine(-1, "", message, null, highlight, false);
        }

        public void A(string message, string speaker, RoomStatus status)
        {
            // Only RoomStatus.Primary lines are highlighted; the speaker argument is not shown.
            A(status == RoomStatus.Primary, -1, -1, message);
        }

        /// <summary>
        /// The chat button: the canned texts open at the button (open: a second press closes them).
        /// </summary>
        public void A(Button button, bool open)
        {
            chat?.SendToTarget(button, open);
        }

        public void ToggleChat(Button button, bool open)
        {
            A(button, open);
        }

        public void b(Button button)
        {
            chat?.ShowBubble(button);
        }

        public void ShowChatFaces(Button button)
        {
            b(button);
        }

        public void C(Button button)
        {
            SetChatButton(button);
        }

        public void A(in SyncIndices levels)
        {
            // The room levels come from SyncIndices: RoomIndex also goes to the tracker, and the
            // player fields go to the transport.
            LogLevel = levels.RoomIndex;
            LogLevelExtra = levels.RoomSlot;
            GameLogLevel = levels.TeamSlot;
            DisconnectTracker.SetLogLevel(LogLevel);
            NetClient?.SetLevels(levels.PlayerIndex, levels.PlayerSlot);
        }

        /// <summary>
        /// The table screen's events (PreMpGameController.OnEvent): when the screen changes size the
        /// chat is laid out again in its area; it is drawn and ticked every frame by q and Q.
        /// </summary>
        public void A(App.Widgets.InputEvent inputEvent)
        {
            if (inputEvent == App.Widgets.InputEvent.Resize)
            {
                chatOverlay?.a();
            }
        }

        public bool A(InputEvents.InputEvent input)
        {
            // Emoticon input gets the first chance; normal chat input is tried only if that
            // returns false.
            return chat != null && (chat.HandleEmoticonInput(in input) || chat.HandleInput(in input));
        }

        // Per-frame work //

        /// <summary>
        /// Network work: reads what has arrived (MultiplayerClientBase.PollEvents), then runs the game start and the timers.
        /// </summary>
        public void p()
        {
            // Arrivals are read before the timers run, so ah sees this frame's messages.
            NetClient?.PollEvents();
            ah();
        }

        private void ah()
        {
            // Nothing runs until Setup has stored the seats.
            if (!X())
            {
                return;
            }

            // Only the host tracks pings and reconnects per seat; a client watches only its own
            // link to the host.
            if (IsServer)
            {
                DisconnectTracker.CheckPings();
                DisconnectTracker.UpdateReconnects();
            }
            else
            {
                DisconnectMonitor.Update();
            }

            if (GameStartState == 2 && !gameStartHandled)
            {
                gameStartHandled = true;
                LastGameTime = Now();
                onStartGame?.Invoke(this);
            }

            // The host's resume steps end in its ready (the saved game then starts like a new one) or its cancel.
            if (ResumeGameState.Cancel != null)
            {
                // A cancel discards the whole resume state, including any data that arrived.
                ResumeGameState = new ResumeGameInfo();
            }
            else if (ResumeGameState.IsReady && ResumeGameState.GameData != null)
            {
                ResumeGameState.Stage = FrameStage.Stage8;
            }

            // A player who left (for the reason aad) is handed to the computer once the game allows it.
            if (PendingPlayerNum >= 0 && onTakeOver != null && onTakeOver(this, PendingPlayerNum, aad, false, IsServer, true))
            {
                sbyte left = PendingPlayerNum;
                PendingPlayerNum = NoPlayerNum;
                onTakeOver(this, left, aad, false, IsServer, false);
            }

            // The overlay relayout comes last, after any state change this frame.
            chatOverlay?.Update();
        }

        /// <summary>
        /// Draw pass (MultiplayerSession2.Tick): network work, then the table chat over the screen.
        /// </summary>
        public void q()
        {
            // Network work runs inside the draw pass, before the chat is drawn.
            p();
            chat?.Draw();
        }

        /// <summary>
        /// Update pass (MultiplayerSession2.ProcessLeave).
        /// </summary>
        public void Q()
        {
            if (localLeftState == 1 && localLeaveTime == 0)
            {
                // Stamped once, on the first update after leaving began.
                localLeaveTime = Now();
            }
            // Votes are expired before the dialogs update, so a request that ran out this frame
            // closes its dialog at once.
            ExpireRequests();
            UpdateRequestDialogs();
            chat?.Tick(true);
            // Every seat's speech bubble advances, including seats that left.
            for (sbyte pn = 0; pn < PlayerCount; pn++)
                GetSpeechBubble(pn, false)?.Update();
        }

        public void s()
        {
            onUpdateControls?.Invoke(this);
        }

        // Table //

        public void O()
        {
            // Opens the chat for the local seat, binds the screen's controls, then does a full
            // refresh with chat placement.
            chat?.OpenChat(a(LocalPlayerNum), LocalPlayerNum, true);
            onBindControls?.Invoke(this);
            NotifyPlayersChanged(true);
        }

        /// <summary>
        /// The host has opened the rules: every player's start button is released.
        /// </summary>
        public void W()
        {
            // Only the host releases the buttons; each seat gets its own StartButtonC with
            // IsActive false.
            if (!IsServer)
            {
                return;
            }
            AllStartPressed = false;
            for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
            {
                SendTypedMessage(MessageType.StartButtonC, new StartButtonMessage { ChannelIndex = pNum, IsActive = false }, true, NetworkMessages.CompressionMethod.Standard);
            }
        }

        /// <summary>
        /// The host's table settings changed: they are sent to every player.
        /// </summary>
        public void U()
        {
            // Nothing is sent without a handler or when the handler returns no data.
            if (!IsServer || onSyncGameState == null)
            {
                return;
            }
            byte[] data = onSyncGameState(this, true, null);
            if (data == null)
            {
                return;
            }
            // DataLength is sent in network byte order, like GameId in the initial message.
            SendTypedMessage(MessageType.ServerVersion, new SettingsVersionMessage { DataLength = NetworkMessages.ToNetworkOrder((uint)data.Length), Data = data }, true, NetworkMessages.CompressionMethod.Standard);
        }

        /// <summary>
        /// The Start button. A seated player presses start and waits for the host's start; the host
        /// starts the game when every player is ready and has pressed start.
        /// </summary>
        public void V()
        {
            if (!IsServer)
            {
                // A client cannot press Start before its initial message has arrived.
                if (!InitialMessageReceived)
                {
                    return;
                }
                Lock();
                GameStartState = 1;
                Unlock();
                SendTypedToServer(MessageType.StartButtonS, new StartButtonMessage { ChannelIndex = LocalPlayerNum, IsActive = true });
                return;
            }
            // The host's own settings are the ones it starts with.
            RefreshLocalSettings(true);
            AllStartPressed = true;
            for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
            {
                // The host's seat counts as pressed. Example: with 3 seats, where seat 1 is frozen
                // and seat 2 has left, AllStartPressed stays true.
                AllStartPressed &= pNum == LocalPlayerNum || Players[pNum].IsDisconnected || Players[pNum].IsFrozen();
            }
            if (!AllPlayersReady() || !AllStartPressed)
            {
                A(false, -1, -1, "Waiting for all players to be ready.");
                return;
            }
            // The table settings the game starts with go to every player (the host's ready request is
            // no settings: sent as them, it wiped the agreed settings on every seat, the host's too).
            U();
            Lock();
            GameStartState = 1;
            Unlock();
            // The start goes to everyone with the host's seat as CancelCode; state 2 follows when
            // HandleGameStart receives it.
            SendTypedMessage(MessageType.StartGame, new CancelMessage { CancelCode = LocalPlayerNum }, true, NetworkMessages.CompressionMethod.Standard);
        }

        /// <summary>
        /// Back at the table after a game.
        /// </summary>
        public void m()
        {
            Lock();
            // Clears the start and end state and the votes so the table can be played again; the
            // seats stay as they are.
            GameStartState = 0;
            gameStartHandled = false;
            gameEndedState = 0;
            ResetRequests();
            Unlock();
            onClearChatSource?.Invoke(this);
        }

        /// <summary>
        /// Makes the table chat (once) and starts loading its canned texts; true when it is there.
        /// </summary>
        public bool E(sbyte debugLevel)
        {
            if (chat == null)
            {
                // The bubble lookup casts the chat's seat index to sbyte; debugLevel is used only
                // when the chat is first created.
                chat = new ChatPanel(GameClock, NetworkTransport, menuWindow, soundsProvider, pNum => GetSpeechBubble((sbyte)pNum, false), debugLevel);
                // Text typed in the chat goes out through SendChatText without highlight, to all
                // seats.
                chat.SetMessageSink((channel, name, text, setting) => SendChatText(false, -1, -1, text, setting), false);
                chat.StartLoad(new[] { Account.NetworkController.CommonChatTextsPath }, Account.NetworkController.ChatTextsEncodingTag, GetChatNames, chatTextLoader, null, null, true, false, true, null);
                ApplyChatSettings();
            }
            return chat != null;
        }

        private List<string> GetChatNames(ChatSession.ChatTextKind kind)
        {
            // None and Custom have no name list and give null.
            if (kind == ChatSession.ChatTextKind.None || kind == ChatSession.ChatTextKind.Custom)
            {
                return null;
            }
            bool away = kind == ChatSession.ChatTextKind.GamePlayersAway;
            List<string> names = new List<string>();
            for (sbyte pNum = 0; pNum < PlayerCount; pNum++)
            {
                // Leaves out the local seat, seats that left and unnamed seats; "players away"
                // lists only seats flagged as in menus.
                if (pNum != LocalPlayerNum && !Players[pNum].IsDisconnected && (!away || Players[pNum].IsVerified) && StringUtil.HasText(a(pNum)))
                {
                    names.Add(a(pNum));
                }
            }
            return names;
        }

        /// <summary>
        /// Releases the table chat (made again by E).
        /// </summary>
        public void e(sbyte debugLevel)
        {
            // The saved top offset is dropped along with both overlays; E builds a new chat when
            // called again.
            chat?.ReleaseResources();
            chat = null;
            chatOverlay = null;
            tableOverlay = null;
            tableTopOffset = null;
        }

        public void A(NetworkMessages.DisconnectInfo2 info)
        {
            // A seated player that is not already leaving leaves first, as Quit for a pre-game
            // quit and LocalQuit otherwise.
            if (info != null && LocalPlayerNum >= 0 && localLeftState == 0)
            {
                LeaveLocal(info.Area == NetworkMessages.DisconnectArea.PreGameLocalPlayerQuitGame ? DisconnectReason.Quit : DisconnectReason.LocalQuit, true, null);
            }
            // Closing runs in this order: the screen callback, then all peers are dropped, then
            // the transport stops.
            onClosing?.Invoke(this);
            NetClient?.DisconnectAllPeers(null);
            NetClient?.Stop();
        }
    }
}
