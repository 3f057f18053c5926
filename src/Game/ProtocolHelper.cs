/*
 * Defines the payload types and helpers for the game's network messages. ToMessageType reads a
 * packet's Priority as a message id, logs null packets and ids outside MinMessageId..MaxMessageId,
 * and casts the id to MessageType. GetMessageName turns a raw id byte into a readable name. The
 * nested ProtoContract classes are protobuf-net payloads, and CardGroupInfo can check its own
 * player number and card group before use.
 */
using ProtoBuf;

using Utilities;

namespace Game
{
    using CardsCore;

    public static class ProtocolHelper
    {
        /// <summary>
        /// Bounds for the ids that ToMessageType accepts without logging. They match Message1
        /// through Message25 in the enum below.
        /// </summary>
        public const int MinMessageId = 1;
        public const int MaxMessageId = 25;

        /// <summary>
        /// Accepts 0 through 4. When maxVal is given it also requires num &lt; maxVal, so num 3
        /// with maxVal 3 fails. A null maxVal skips that second check. Each failure is logged
        /// before false is returned.
        /// </summary>
        private static bool CheckIsPlayerNum(sbyte num, sbyte? maxVal = null)
        {
            if (num < 0 || num >= 5)
            {
                Log2.LogStep("Bad player num " + num);
                return false;
            }
            if (maxVal != null && num >= maxVal)
            {
                Log2.LogStep($"Bad player num {num} (max = {maxVal}).");
                return false;
            }
            return true;
        }

        public static MessageType ToMessageType(NetworkMessages.NetworkPacket msg)
        {
            if (msg == null)
            {
                Log2.LogNoteD(null);
                return MessageType.None;
            }
            // An out-of-range id is only logged. The cast below still runs, so Priority 30 comes
            // back as an unnamed MessageType value with numeric value 30.
            if (msg.Priority < MinMessageId || msg.Priority > MaxMessageId)
            {
                Log2.LogStep("Bad msgId value: " + msg.Priority);
            }
            return (MessageType)msg.Priority;
        }

        /// <summary>
        /// For an id with no named member, Enum.ToString returns the digits, so 30 gives "30". Id
        /// 18 has two names, and which one is returned is not fixed.
        /// </summary>
        public static string GetMessageName(byte msgId)
        {
            return ((MessageType)msgId).ToString();
        }

        [ProtoContract]
        public class SeatInfo
        {
            /// <summary>
            /// ProtoMember numbers are the field tags on the wire, so both sides must use the same
            /// numbers for each field.
            /// </summary>
            [ProtoMember(1)]
            public sbyte PlayerNum;
            [ProtoMember(2)]
            public sbyte Limit;
        }

        [ProtoContract]
        public class PlayerEntry
        {
            [ProtoMember(1)]
            public sbyte State;
            [ProtoMember(2)]
            public GameTypes.PassRoundState Slot;
        }

        [ProtoContract]
        public class CardGroupInfo
        {
            [ProtoMember(1)]
            public sbyte PlayerNum;
            [ProtoMember(2)]
            public CardBasicGroup Group;

            /// <summary>
            /// Replaces any existing Group with a new instance built from fixed arguments.
            /// </summary>
            public void CreateGroup()
            {
                Group = new CardBasicGroup(3, null, false);
            }
            /// <summary>
            /// playerNum is the exclusive upper bound passed to CheckIsPlayerNum. With PlayerNum 2
            /// and playerNum 4 the seat check passes, and the group check then decides. The group
            /// is not examined if the seat check fails.
            /// </summary>
            public bool IsValid(sbyte playerNum)
            {
                if (!CheckIsPlayerNum(this.PlayerNum, playerNum))
                    return false;
                if (!CardBasicGroup.IsValidGroup(Group, (sbyte)3))
                    return false;
                return true;
            }
        }

        [ProtoContract]
        public class PlayerStatus
        {
            [ProtoMember(1)]
            public sbyte Status;
            [ProtoMember(2)]
            public GameTypes.RoundState Player;
        }

        [ProtoContract]
        public class RoundInfo
        {
            [ProtoMember(1)]
            public sbyte Round;
            [ProtoMember(2)]
            public sbyte Score;
        }

        [ProtoContract]
        public class CardPlay
        {
            [ProtoMember(1)]
            public sbyte Turn;
            [ProtoMember(2)]
            public sbyte Seat;
            [ProtoMember(3)]
            public CardBasic Card;
        }

        [ProtoContract]
        public class TurnPair
        {
            [ProtoMember(1)]
            public GameTypes.RoundState Leader;
            [ProtoMember(2)]
            public GameTypes.RoundState Target;
        }

        [ProtoContract]
        public class ResultWrapper
        {
            [ProtoMember(1)]
            public GameTypes.GameVariables Result;
        }

        [ProtoContract]
        public class ScoreInfo
        {
            [ProtoMember(1)]
            public sbyte Id;
            [ProtoMember(2)]
            public sbyte Count;
            [ProtoMember(3)]
            public sbyte Level;
        }

        [ProtoContract]
        public class DealInfo
        {
            [ProtoMember(1)]
            public sbyte Mode;
            [ProtoMember(2)]
            public GameTypes.HandGroupState Hand;
            [ProtoMember(3)]
            public GameTypes.PassPileGroupState Trick;
        }

        [ProtoContract]
        public class ActionInfo
        {
            [ProtoMember(1)]
            public sbyte Kind;
            [ProtoMember(2)]
            public sbyte Flag;
            [ProtoMember(3)]
            public GameTypes.HandGroupState Pile;
        }

        [ProtoContract]
        public class NumberMessage
        {
            [ProtoMember(1)]
            public sbyte Number;

            /// <summary>
            /// protobuf-net needs a parameterless constructor to build instances when reading.
            /// Declaring the sbyte constructor removes the implicit one, so this one has to be
            /// written out.
            /// </summary>
            public NumberMessage()
            {
            }
            public NumberMessage(sbyte number)
            {
                Number = number;
            }
        }

        [ProtoContract]
        public class FlagMessage
        {
            [ProtoMember(1)]
            public bool IsReady;
        }

        [ProtoContract]
        public class StateMessage
        {
            [ProtoMember(1)]
            public sbyte Code;
            [ProtoMember(2)]
            public bool IsOpen;
            [ProtoMember(3)]
            public sbyte Extra;
        }

        /// <summary>
        /// The enum is byte-backed, which matches the byte id taken by GetMessageName. Message2
        /// through Message25 take the consecutive values 2 through 25.
        /// </summary>
        public enum MessageType : byte
        {
            None = 0,
            Message1 = 1,
            Message2,
            Message3,
            Message4,
            Message5,
            Message6,
            Message7,
            Message8,
            Message9,
            Message10,
            Message11,
            Message12,
            Message13,
            Message14,
            Message15,
            Message16,
            Message17,
            Message18,
            Message19,
            Message20,
            Message21,
            Message22,
            Message23,
            Message24,
            Message25,

            /// <summary>
            /// The aliases share values with the numbered members. ResendPassCards and RequestInfo
            /// are both 18, so they compare equal and cannot be told apart at runtime.
            /// </summary>
            SeatInfo = Message1,
            PassCards = Message6,
            CardPlayed = Message11,
            ShootType = Message15,
            ResendPassCards = Message18,
            RequestInfo = Message18,
            SetPlayerType = Message19,
            SaveReplay = Message24
        }
    }
}
