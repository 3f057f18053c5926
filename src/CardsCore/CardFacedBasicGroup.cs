using System.Reflection;
using CardsCore;
using ProtoBuf;

namespace CardsCore
{
    /// <summary>
    /// A publicly writable group of cards.
    /// </summary>
    [ProtoContract]
    [Obfuscation(ApplyToMembers = false)]
    public class CardFacedBasicGroup
    {
        #region Initializations

        /// <summary>
        /// The cards.
        /// </summary>
        [ProtoMember(1)]
        [Obfuscation]
        public Card.FacedBasic[] Cards;

        /// <summary>
        /// Initialize our list a different way.
        /// </summary>
        public CardFacedBasicGroup(int len)
        {
            // Elements start as default values, not real cards.
            Cards = new Card.FacedBasic[len];
        }

        /// <summary>
        /// Copy the group.
        /// </summary>
        public CardFacedBasicGroup(CardFacedBasicGroup sc)
        {
            if (sc == null || sc.Cards == null)
                Cards = new Card.FacedBasic[0];
            else
            {
                Cards = new Card.FacedBasic[sc.Cards.Length];
                for (int i = 0; i < sc.Cards.Length; i++)
                    Cards[i] = sc.Cards[i];
            }
        }

        /// <summary>
        /// Initialize our list to empty.
        /// </summary>
        public CardFacedBasicGroup()
        {
            Cards = new Card.FacedBasic[0];
        }

        /// <summary>
        /// Copy.
        /// </summary>
        public void AssignFrom(CardFacedBasicGroup sc)
        {
            if (sc == null || sc.Cards == null)
                Cards = new Card.FacedBasic[0];
            else
            {
                // The existing array is reused when the length already matches, so anyone holding
                // it sees the new values.
                if (Cards.Length != sc.Cards.Length)
                    Cards = new Card.FacedBasic[sc.Cards.Length];

                for (int i = 0; i < sc.Cards.Length; i++)
                    Cards[i] = sc.Cards[i];
            }
        }

        #endregion

        [Obfuscation]
        public int Length => Cards.Length;

        /// <summary>
        /// Return a reference to a basic card.
        /// </summary>
        public ref Card.FacedBasic this[int i]
        {
            // Returns a ref, so callers can change the card stored in the array. An out-of-range
            // index throws.
            get { return ref Cards[i]; }
        }

        /// <summary>
        /// Remake our cards at a different length.
        /// </summary>
        public void Resize(int len)
        {
            // Existing cards are dropped, not kept.
            Cards = new Card.FacedBasic[len];
        }

        /// <summary>
        /// Empty ourselves.
        /// </summary>
        public void Clear()
        {
            Cards = new Card.FacedBasic[0];
        }
    }
}
