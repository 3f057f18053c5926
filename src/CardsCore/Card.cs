using System;
using Microsoft.Xna.Framework;
using ProtoBuf;
using Engine;
using Utilities;

namespace CardsCore
{
    /// <summary>
    /// A displayed card: its identity (the CardAtom part) plus where and how it is drawn.
    /// </summary>
    public class Card : CardAtom
    {
        [ProtoContract]
        public struct FacedBasic
        {
            [ProtoMember(1)] public Cards.Suit Suit;
            [ProtoMember(2)] public Cards.Rank Rank;
            [ProtoMember(3)] public bool FaceUp;
        }

        public class Tiny
        {
            public sbyte Suit;
            public sbyte Rank;
            public sbyte DeckNum;
        }

        public sbyte DeckNum;
        /// <summary>Face up.</summary>
        public bool IsFaceUp;
        /// <summary>Both sides are drawn: the card turns in place, or flies (FH).</summary>
        public bool ez { get => turning || FH != 0; set => turning = value; }
        /// <summary>Position.</summary>
        public Vector3 Fa;
        /// <summary>Rotation.</summary>
        public Vector3 FC;
        /// <summary>Scale.</summary>
        public Vector3 Fb = Vector3.One;
        /// <summary>Position the card rests at once its move ends.</summary>
        public Vector3 EndPosition;
        /// <summary>Layer the card is drawn on among the cards of its group.</summary>
        public sbyte FE;
        /// <summary>How far the back's turn animation has run (0..1).</summary>
        public float Fe;
        /// <summary>Set by a move on the card in flight: it is drawn with both sides, its turn showing face or back.</summary>
        public sbyte FH;
        /// <summary>Removed from play; not drawn.</summary>
        public bool Fh;
        /// <summary>The draw callback is run after the card is drawn.</summary>
        public bool FI;
        /// <summary>The card's world matrix, made by m() from position, rotation and scale.</summary>
        public Matrix Fj = Matrix.Identity;
        /// <summary>Face up: the name a move sets the face the card arrives with by.</summary>
        public bool Angle { get => IsFaceUp; set => IsFaceUp = value; }
        public bool IsAnimating;
        public ColourRGBA dwhiteColor;
        public ColourRGBA dclubColor;
        public ColourRGBA dspadeColor;
        public ColourRGBA ddiamondColor;
        public ColourRGBA dtextColor;
        public ColourRGBA dbackColor;
        private static readonly string[] SuitNames = { "Hearts", "Spades", "Diamonds", "Clubs" };
        private static readonly string[] RankNames = { "Zero", "Ace", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Jack", "Queen", "King", "Ace" };
        private bool flipXY;
        private bool turning;
        private Cards.CardData cardData;

        public Card() : base(Cards.Suit.Unset, Cards.Rank.Unset)
        {
        }

        public Card(Cards cards) : base(Cards.Suit.Unset, Cards.Rank.Unset)
        {
        }

        public Card(Cards.Suit suit, Cards.Rank rank, bool faceUp = true) : base(suit, rank)
        {
            IsFaceUp = faceUp;
        }

        public Card(in CardBasic cb, bool faceUp) : base(in cb)
        {
            IsFaceUp = faceUp;
        }

        public Card(Card card, bool keepDeckNum) : base(Cards.Suit.Unset, Cards.Rank.Unset)
        {
            if (card == null)
            {
                Log2.LogNoteD(null);
                return;
            }
            CopyMinimalFields(in card, keepDeckNum, true, false);
            dwhiteColor = card.dwhiteColor;
            dclubColor = card.dclubColor;
            dspadeColor = card.dspadeColor;
            ddiamondColor = card.ddiamondColor;
            dtextColor = card.dtextColor;
            dbackColor = card.dbackColor;
        }

        public Cards.Suit CurSuit => Suit;

        public Cards.Rank CurRank => Rank;

        public Cards.Suit ex => Suit;

        /// <summary>Face picture number of the card in the deck's textures.</summary>
        public short Fg => Cards.GetRenderNumber(Suit, Rank);

        public Vector3 Position => Fa;

        public Vector3 Rotation => FC;

        public Vector3 FA { get => EndPosition; set => EndPosition = value; }

        public void set(Cards.Suit suit, Cards.Rank rank) => Set(suit, rank);

        public bool isSameAs(in CardBasic card) => Matches(in card);

        public bool isSameAs(Card card) => card != null && Matches(card.Suit, card.Rank);

        public Cards.Suit d() => Suit;

        public Cards.Rank E() => Rank;

        public Cards.Suit GetSuit() => Suit;

        public Cards.Rank GetRank() => Rank;

        public bool a(Cards.Suit suit, Cards.Rank rank) => Matches(suit, rank);

        public Vector3 O() => Fa;

        public bool RemoveAfterAnim => Fh;

        /// <summary>
        /// Copies identity, face and placement from another card. keepDeckNum leaves this card's
        /// deck number; changeMeldInfo copies the layer; keepNumAttributes keeps this card's FH.
        /// </summary>
        public void CopyMinimalFields(in Card source, bool keepDeckNum, bool changeMeldInfo, bool keepNumAttributes)
        {
            if (source == null)
            {
                Log2.LogNoteD(null);
                return;
            }
            Suit = source.Suit;
            Rank = source.Rank;
            if (!keepDeckNum)
                DeckNum = source.DeckNum;
            IsFaceUp = source.IsFaceUp;
            turning = source.turning;
            Fa = source.Fa;
            FA = source.FA;
            Fb = source.Fb;
            FC = source.FC;
            Fe = source.Fe;
            Fh = source.Fh;
            FI = source.FI;
            flipXY = source.flipXY;
            if (changeMeldInfo)
                FE = source.FE;
            if (!keepNumAttributes)
                FH = source.FH;
            m();
        }

        public void A(Card source, bool keepDeckNum, bool changeMeldInfo, bool keepNumAttributes)
        {
            CopyMinimalFields(in source, keepDeckNum, changeMeldInfo, keepNumAttributes);
        }

        /// <summary>
        /// Sets position, rotation and scale; a null part is left as it is.
        /// </summary>
        public void A(in Vector3? position, in Vector3? rotation, in Vector3? scale = null)
        {
            if (position.HasValue)
                Fa = position.Value;
            if (rotation.HasValue)
                FC = rotation.Value;
            if (scale.HasValue)
                Fb = scale.Value;
            m();
        }

        /// <summary>
        /// Makes this a card of the given deck, face, suit and rank, at a position and angle (z).
        /// </summary>
        public void A(Cards cards, bool faceUp, Cards.Suit suit, Cards.Rank rank, sbyte deckNum, float x, float y, float angle)
        {
            Set(suit, rank);
            IsFaceUp = faceUp;
            DeckNum = deckNum;
            Fa = new Vector3(x, y, 0f);
            FC = new Vector3(0f, 0f, angle);
            FA = Fa;
            m();
        }

        /// <summary>Moves the card (a raised card keeps its turn: callers offset it along its rotation).</summary>
        public void setPosition(float x, float y, float z, bool asEndPosition, bool resetRotation)
        {
            Fa = new Vector3(x, y, z);
            if (asEndPosition)
                FA = Fa;
            if (resetRotation)
                FC = Vector3.Zero;
            m();
        }

        public void setOnTopIdx(int index)
        {
            FE = (sbyte)index;
        }

        public bool FlipXY()
        {
            return flipXY;
        }

        public void FlipXY(bool flip)
        {
            flipXY = flip;
            m();
        }

        public void ResetBackAnimPercent()
        {
            Fe = 0f;
        }

        /// <summary>
        /// Remakes the world matrix: scale (mirrored when flipped), rotation, then position.
        /// </summary>
        public void m()
        {
            Vector3 scale = flipXY ? new Vector3(-Fb.X, -Fb.Y, Fb.Z) : Fb;
            Fj = Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(FC.Y, FC.X, FC.Z) * Matrix.CreateTranslation(Fa);
        }

        /// <summary>
        /// Builds the card data that the deck draws the face from, with this card's face colours.
        /// </summary>
        public Cards.CardData CreateCardData()
        {
            cardData = new Cards.CardData
            {
                Card = this,
                Position = Fa,
                Rotation = FC,
                Scale = Fb,
                Suit2 = (sbyte)Suit,
                Rank2 = (sbyte)Rank,
                Facing = (sbyte)(IsFaceUp ? 1 : 0),
                IsVisible = !Fh
            };
            return cardData;
        }

        public static bool IsValid(Cards.Suit suit, Cards.Rank rank)
        {
            return CheckValidity(suit, rank, true, false, true);
        }

        /// <summary>
        /// checkValidity: suit and rank must be real values; tryZeroRank: rank zero is refused;
        /// tryAceRank: the low ace is refused (aces count high).
        /// </summary>
        public static bool CheckValidity(Cards.Suit suit, Cards.Rank rank, bool tryZeroRank = true, bool tryAceRank = true, bool checkValidity = true)
        {
            if (checkValidity)
            {
                if (suit < Cards.Suit.Hearts || suit >= Cards.Suit.Number)
                    return false;
                if (rank < Cards.Rank.Zero || rank > Cards.Rank.AceHigh)
                    return false;
            }
            if (tryZeroRank && rank == Cards.Rank.Zero)
                return false;
            if (tryAceRank && rank == Cards.Rank.AceLow)
                return false;
            return true;
        }

        public static bool B(Cards.Suit suit, Cards.Rank rank) => IsValid(suit, rank);

        public static bool A(Cards.Suit suit, Cards.Rank rank, bool tryZeroRank, bool tryAceRank, bool checkValidity)
        {
            return CheckValidity(suit, rank, tryZeroRank, tryAceRank, checkValidity);
        }

        public static char GetSuitChar(Cards.Suit suit)
        {
            switch (suit)
            {
                case Cards.Suit.Hearts: return Cards.HeartSuit;
                case Cards.Suit.Spades: return Cards.SpadeSuit;
                case Cards.Suit.Diamonds: return Cards.DiamondSuit;
                case Cards.Suit.Clubs: return Cards.ClubSuit;
                default: return '?';
            }
        }

        public static char GetRankChar(Cards.Rank rank)
        {
            switch (rank)
            {
                case Cards.Rank.AceLow:
                case Cards.Rank.AceHigh: return 'A';
                case Cards.Rank.Ten: return 'T';
                case Cards.Rank.Jack: return 'J';
                case Cards.Rank.Queen: return 'Q';
                case Cards.Rank.King: return 'K';
                case Cards.Rank.Zero: return '0';
                default:
                    if (rank >= Cards.Rank.Two && rank <= Cards.Rank.Nine)
                        return (char)('0' + (int)rank);
                    return '?';
            }
        }

        public static char a(Cards.Suit suit) => GetSuitChar(suit);

        public static char A(Cards.Rank rank) => GetRankChar(rank);

        /// <summary>Long name, e.g. "Queen of Spades".</summary>
        public static string GetName(Cards.Suit suit, Cards.Rank rank)
        {
            if (!CheckValidity(suit, rank, false, false, true))
                return "(unset)";
            return RankNames[(int)rank] + " of " + SuitNames[(int)suit];
        }

        /// <summary>Short label, e.g. "Q♠".</summary>
        public static string GetLabel(Cards.Suit suit, Cards.Rank rank)
        {
            if (!CheckValidity(suit, rank, false, false, true))
                return "--";
            return GetRankChar(rank).ToString() + GetSuitChar(suit).ToString();
        }

        public static string b(Cards.Suit suit, Cards.Rank rank) => GetName(suit, rank);

        public static string C(Cards.Suit suit, Cards.Rank rank) => GetLabel(suit, rank);
    }
}
