/*
 * A small value type that holds one card's suit and rank, serialized with protobuf-net as fields 1
 * and 2. Constructors, CopyFrom, Set and TrySetFrom fill it from suit and rank values, another
 * CardBasic, a Card (through GetSuit and GetRank) or a CardAtom. The null-input constructors log
 * and fall back to Unset for both fields. Validity, names and labels are all delegated to static
 * Card helpers. As a struct it is copied on assignment, and the in parameters pass it by read-only
 * reference.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using ProtoBuf;

namespace CardsCore
{
    [ProtoContract][Obfuscation(ApplyToMembers = false)]
    public struct CardBasic 
    {
        #region Fields & Properties

        /// <summary>
        /// The ProtoMember numbers are the wire field tags, so renumbering them makes earlier
        /// serialized data read wrongly.
        /// </summary>
        [ProtoMember(1)][Obfuscation]
        public Cards.Suit Suit;

        [ProtoMember(2)][Obfuscation]
        public Cards.Rank Rank;

        #endregion

        #region Constructors

        public CardBasic(Cards.Suit suit, Cards.Rank rank)
        {
            this.Suit = suit;
            this.Rank = rank;
        }

        public CardBasic(in CardBasic cb)
        {
            this.Suit = cb.Suit;
            this.Rank = cb.Rank;
        }

        public CardBasic(Card card)
        {
            if (card == null)
            {
                Utilities.Log2.LogNoteD(null);
                this.Suit = Cards.Suit.Unset;
                this.Rank = Cards.Rank.Unset;
                return;
            }

            this.Suit = card.GetSuit();
            this.Rank = card.GetRank();
        }

        public CardBasic(CardAtom card)
        {
            if (card == null)
            {
                Utilities.Log2.LogNoteD(null);
                this.Suit = Cards.Suit.Unset;
                this.Rank = Cards.Rank.Unset;
                return;
            }

            this.Suit = card.Suit;
            this.Rank = card.Rank;
        }
        #endregion

        #region Methods
        public void CopyFrom(in CardBasic cb)
        {
            this.Suit = cb.Suit;
            this.Rank = cb.Rank;
        }

        public bool TrySetFrom(Card card)
        {
            // When card is null, the method returns false and leaves Suit and Rank as they were.
            if (card == null)
            {
                Utilities.Log2.LogNoteD(null);
                return false;
            }

            this.Suit = card.GetSuit();
            this.Rank = card.GetRank();
            return true;
        }

        public void Set(Cards.Suit suit, Cards.Rank rank)
        {
            this.Suit = suit;
            this.Rank = rank;
        }

        /// <summary>
        /// A simply forwards to Clear, and a simply forwards to IsValid.
        /// </summary>
        public void A() => Clear();

        public bool a() => IsValid();

        public void Clear()
        {
            this.Suit = Cards.Suit.Unset;
            this.Rank = Cards.Rank.Unset;
        }

        public bool IsSameAs(in CardBasic cb)
        {
            if (this.Suit == cb.Suit && this.Rank == cb.Rank)
            {
                return true;
            }
            return false;
        }

        //This will give you the option of treating empty cards as being equal
        public bool MatchesLenient(in CardBasic cb, bool emptyEquals)
        {
            // An exact suit and rank match always counts as equal. Only when that fails does
            // emptyEquals allow two invalid cards to count as equal as well.
            if (this.Suit == cb.Suit && this.Rank == cb.Rank)
            {
                return true;                
            }
            // otherwise check for emptiness.
            if (emptyEquals == true && this.IsInvalid())
            {
                // IsInvalid is called on a local copy of cb. Because it only reads the fields, the
                // result is the same as for cb.
                CardBasic dd = cb;
                if (dd.IsInvalid())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSameCard(Card card)
        {
            if (card == null)
            {
                Utilities.Log2.LogNoteD(null);
                return false;
            }
            if (this.Suit == card.GetSuit() && this.Rank == card.GetRank())
            {
                return true;
            }
            return false;
        }

        public bool HasSuitAndRank(Cards.Suit suit, Cards.Rank rank)
        {
            if (this.Suit == suit && this.Rank == rank)
            {
                return true;
            }
            return false;
        }

        public bool HasSuitWithRank(Cards.Suit suit)
        {
            // Casting to sbyte means any rank with an underlying value of zero or less fails this
            // test, whatever the suit.
            if (this.Suit == suit && (sbyte)this.Rank > 0)
            {
                return true;
            }
            return false;
        }

        public bool HasRank(Cards.Rank rank)
        {
            if (this.Rank == rank)
            {
                return true;
            }
            return false;
        }

        public bool IsValid()
        {
            return Card.IsValid(Suit, Rank);
        }

        public bool IsInvalid()
        {
            return !IsValid();
        }

        // Checks to see if card is real.
        public bool Describe(bool checkEmpty = true, bool checkNULL = true, bool checkAllyAndOpponent = true)
        {
            // Describe returns Card.CheckValidity's verdict for this suit and rank. The three
            // flags are passed through unchanged to choose which checks apply.
            return Card.CheckValidity(Suit, Rank, checkEmpty, checkNULL, checkAllyAndOpponent);
        }

        public string GetName()
        {
            return Card.GetName(Suit, Rank);
        }

        public override string ToString()
        {
            // ToString uses Card.GetLabel, whereas GetName uses Card.GetName, so the two can give
            // different text.
            return Card.GetLabel(Suit, Rank);
        }

        #endregion
    }


}
