using System;
using System.Collections.Generic;
using System.Reflection;
using Account;
using App.Core;
using ProtoBuf;
using Utilities;

namespace CardsCore
{
    /// <summary>
    /// Serialized with protobuf; field numbers 1 and 2 identify Name and Cards on the wire, so they
    /// must not be renumbered.
    /// </summary>
    [ProtoContract]
    [Obfuscation(ApplyToMembers = false)]
    public class CardAtomGroup
    {
        [Obfuscation]
        [ProtoMember(1)]
        public string Name;

        [Obfuscation]
        [ProtoMember(2)]
        public List<CardAtom> Cards;

        #region Constructors, etc.
        /// <summary>
        /// Cards is always a fresh empty list, so a new group is empty but never null.
        /// </summary>
        private CardAtomGroup() : this((string)null)
        {
        }

        public CardAtomGroup(string n = null)
        {
            Name = n;
            Cards = new List<CardAtom>();
        }

        /// <summary>
        /// Initialize the group (and the name) with the group.
        /// </summary>
        public CardAtomGroup(CardAtomGroup cag)
        {
            Cards = new List<CardAtom>();
            // A null source or a source with a null list leaves this group empty with a null Name,
            // and the two cases log differently.
            if (cag == null || cag.Cards == null)
            {
                if (cag == null)
                {
                    Log2.LogNoteD(null);
                    return;
                }

                Log2.LogNoteR(null);
                return;
            }

            Name = cag.Name;
            // Each card is copied, so changing a card in either group does not affect the other.
            for (int i = 0; i < cag.Cards.Count; i++)
                Cards.Add(new CardAtom(cag.Cards[i]));
        }

        /// <summary>
        /// Initialize the group by setting all cards according to a SimpleCard array.
        /// </summary>
        /// <remarks>We tolerate misstating the number of cards.</remarks>
        public CardAtomGroup(CardBasic[] simple, sbyte cnt)
        {
            Cards = new List<CardAtom>();
            if (simple == null || cnt < 0)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Asking for more cards than the array holds adds nothing at all rather than a partial
            // set.
            if (cnt > simple.Length)
            {
                Log2.LogStep($"Num cards is {cnt} but length is {simple.Length}.");
                return;
            }

            // Only the first cnt entries are used; cnt of 0 gives an empty group.
            for (int i = 0; i < cnt; i++)
                Cards.Add(new CardAtom(simple[i]));
        }

        /// <summary>
        /// Initialize the group by (copying) the group's cards.
        /// </summary>
        public CardAtomGroup(CardGroup cg)
        {
            Cards = new List<CardAtom>();
            if (cg == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            for (int i = 0; i < cg.GetNumCards(); i++)
                Cards.Add(new CardAtom(cg.Cards[i]));
        }

        /// <summary>
        /// Make the first group be equal to the second group.
        /// </summary>
        public void CopyFrom(CardAtomGroup cag)
        {
            // The list is replaced before the null checks, so a null source empties this group.
            // Name is not copied, unlike the copy constructor.
            Cards = new List<CardAtom>();
            if (cag == null || cag.Cards == null)
            {
                if (cag == null)
                {
                    Log2.LogNoteD(null);
                    return;
                }

                Log2.LogNoteR(null);
                return;
            }

            for (int i = 0; i < cag.Cards.Count; i++)
                Cards.Add(new CardAtom(cag.Cards[i]));
        }

        #endregion

        /// <summary>
        /// Whether the group has no cards.
        /// </summary>
        public bool IsEmpty()
        {
            return ListUtil.IsEmpty(Cards);
        }

        /// <summary>
        /// Whether the group has a list with cards in it.
        /// </summary>
        public bool HasCards()
        {
            return ListUtil.HasAny(Cards);
        }

        [Obfuscation]
        public int NumCards
        {
            // Throws if Cards is null, as it may be after deserializing an empty group.
            get { return Cards.Count; }
        }

        /// <summary>
        /// Get the ith card.
        /// </summary>
        public CardAtom this[int i]
        {
            get
            {
                // Out-of-range indexes return null instead of throwing, so callers must check for
                // null.
                if (i < 0)
                {
                    Log2.LogNoteD(null);
                    return null;
                }

                if (i >= Cards.Count)
                {
                    Log2.LogStep($"Not enough cards ({i}, {Cards.Count}).");
                    return null;
                }

                return Cards[i];
            }
        }

        /// <summary>
        /// Get the ith card.
        /// </summary>
        public CardAtom GetCardAt(int i)
        {
            if (i < 0)
            {
                Log2.LogNoteD(null);
                return null;
            }

            if (i >= Cards.Count)
            {
                Log2.LogStep($"Not enough cards ({i}, {Cards.Count}).");
                return null;
            }

            return Cards[i];
        }

        public CardAtom A(int i) => GetCardAt(i);

        public CardAtom CardAt(int i) => GetCardAt(i);

        /// <summary>
        /// Return the first card, if any.
        /// </summary>
        public CardAtom GetFirstCard()
        {
            // An empty group returns null rather than throwing.
            if (Cards.Count == 0)
            {
                Log2.LogStep("No cards.");
                return null;
            }

            return Cards[0];
        }

        /// <summary>
        /// Return the last card, if any.
        /// </summary>
        public CardAtom GetLastCard()
        {
            if (Cards.Count == 0)
            {
                Log2.LogStep("No cards.");
                return null;
            }

            return Cards[Cards.Count - 1];
        }

        /// <summary>
        /// Whether the group has a particular card.
        /// </summary>
        public bool ContainsCard(CardAtom c)
        {
            foreach (CardAtom c1 in Cards)
            {
                // Matching uses CardAtom.Matches rather than reference equality, so a copy of a
                // card is found.
                if (c1.Matches(c))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Whether this card group has a card equal to this value.
        /// </summary>
        /// <param name="suit"></param>
        /// <param name="rank"></param>
        public bool ContainsCard(Cards.Suit suit, Cards.Rank rank)
        {
            foreach (CardAtom c in Cards)
            {
                if (c.Matches(suit, rank))
                    return true;
            }

            return false;
        }

        #region Add cards

        /// <summary>
        /// Adds a card to the group at the end.
        /// </summary>
        public bool AddCard(CardAtom c, bool testPresence = false)
        {
            if (c == null)
            {
                Log2.LogNoteD(null);
                return false;
            }

            // The duplicate check is opt-in; by default duplicates are allowed.
            if (testPresence && ContainsCard(c))
            {
                Log2.LogStep($"Card {c} is already present.");
                return false;
            }

            // A copy is stored, so the caller's card can be changed later without affecting the
            // group.
            Cards.Add(new CardAtom(c));
            return true;
        }

        /// <summary>
        /// Adds a card to the group at the end.
        /// </summary>
        public bool AddCard(in CardBasic cb, bool testPresence = false)
        {
            CardAtom atom = new CardAtom(in cb);
            if (testPresence && ContainsCard(atom))
            {
                Log2.LogStep($"Card {cb} is already present.");
                return false;
            }

            Cards.Add(atom);
            return true;
        }

        /// <summary>
        /// Adds a card to the group at the end, making a new one.
        /// </summary>
        public bool AddCard(Cards.Suit s, Cards.Rank r, bool testPresence = false)
        {
            CardAtom c = new CardAtom(s, r);
            if (testPresence && ContainsCard(c))
            {
                Log2.LogStep($"Card {c} is already present.");
                return false;
            }

            Cards.Add(c);
            return true;
        }

        /// <summary>
        /// Adds all cards in the group.
        /// </summary>
        public bool AddAll(CardAtomGroup c)
        {
            if (c == null)
            {
                Log2.LogNoteD(null);
                return false;
            }

            // An empty source counts as success.
            if (c.NumCards <= 0)
                return true;

            bool ok = true;
            // Reads through the indexer, so c[i] is never null here while i is in range.
            for (int i = 0, n = c.NumCards; i < n; i++)
            {
                // Duplicates are not checked, and a failed card does not stop the rest from being
                // added.
                if (!AddCard(c[i]))
                    ok = false;
            }

            return ok;
        }

        #endregion

        #region Removing cards

        /// <summary>
        /// Remove a card from a card group, assume there's only one. Returns
        /// false if the card wasn't in the group.
        /// </summary>
        public bool RemoveCard(CardAtom gone)
        {
            if (gone == null)
            {
                Log2.LogNoteD(null);
                return false;
            }

            // Every matching card is removed, not just the first, even though only one is
            // expected.
            int numRemoved = Cards.RemoveAll(e => e.Matches(gone));

            if (numRemoved <= 0)
            {
                Log2.LogStep($"Card {gone} not in group.");
                return false;
            }

            // Still reports success when duplicates were removed, but logs the count.
            if (numRemoved > 1)
                Log2.LogStep($"Card {gone} was in the group {numRemoved} times.");
            return true;
        }

        /// <summary>
        /// Remove a card from a card group, assume there's only one. Returns
        /// false if the card wasn't in the group.
        /// </summary>
        public bool RemoveCard(CardBasic gone)
        {
            return RemoveCard(new CardAtom(in gone));
        }

        /// <summary>
        /// Remove a card from a card group, assume there's only one. Returns
        /// false if the card wasn't in the group.
        /// </summary>
        public bool RemoveCard(Cards.Suit suit, Cards.Rank rank)
        {
            return RemoveCard(new CardAtom(suit, rank));
        }

        /// <summary>
        /// Remove a card from a card group only if it is present. Returns false
        /// without logging if the card isn't in the group.
        /// </summary>
        public bool RemoveExistingCard(CardAtom gone)
        {
            // The presence check keeps RemoveCard from logging a missing card.
            if (!ContainsCard(gone))
                return false;

            return RemoveCard(gone);
        }

        /// <summary>
        /// Remove a card from a card group only if it is present. Returns false
        /// without logging if the card isn't in the group.
        /// </summary>
        public bool RemoveExistingCard(Cards.Suit suit, Cards.Rank rank)
        {
            return RemoveExistingCard(new CardAtom(suit, rank));
        }

        /// <summary>
        /// Remove and return numbered card from group (i.e. 0th to remove the first
        /// card, etc.). This always returns a clone of the card.
        /// </summary>
        public CardAtom RemoveCardAt(int number, bool logEmpty = true)
        {
            // logEmpty only quiets the empty and out-of-range cases; a negative index still logs.
            if (NumCards == 0)
            {
                if (logEmpty)
                    Log2.LogStep("No cards.");
                return null;
            }

            if (number < 0)
            {
                Log2.LogNoteD(null);
                return null;
            }

            if (number >= NumCards)
            {
                if (logEmpty)
                    Log2.LogStep($"Not enough cards ({number} >= {NumCards}).");
                return null;
            }

            // The card is copied before removal so the caller gets an independent object.
            CardAtom ret = new CardAtom(Cards[number]);
            try
            {
                Cards.RemoveAt(number);
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }

            return ret;
        }

        /// <summary>
        /// Remove and return the first card from the group (deleting it here) and
        /// return it as the return value. This always returns a clone of the card.
        /// </summary>
        public CardAtom RemoveFirstCard(bool logEmpty = true)
        {
            return RemoveCardAt(0, logEmpty);
        }

        /// <summary>
        /// Remove and return the last card from the group (deleting it here) and
        /// return it as the return value. This always returns a clone of the card.
        /// </summary>
        public CardAtom RemoveLastCard(bool logEmpty = true)
        {
            // On an empty group this passes -1, but the empty check comes first, so it returns
            // null with no negative-index log.
            return RemoveCardAt(NumCards - 1, logEmpty);
        }

        /// <summary>
        /// Clear all cards from a group.
        /// </summary>
        public void ClearCards()
        {
            Cards.Clear();
        }

        #endregion

        /// <summary>
        /// Create a deck of 52 (or 104) cards. If makeAceHigh is true then the deck
        /// will have aces set to 14 instead of 1.
        /// </summary>
        public bool FillWithDeck(int num = 52, bool makeAceHigh = true)
        {
            // Filling happens in a temporary group first, so this group is cleared only when
            // filling succeeds.
            CardBasicGroup cbg = new CardBasicGroup(0, null, false);
            if (!CardBasicGroupExtensions.FillStandardDeck(cbg, num, makeAceHigh))
                return false;

            ClearCards();
            for (int i = 0; i < cbg.NumCards; i++)
                AddCard(cbg[i], false);
            return true;
        }

        #region Shuffling

        /// <summary>
        /// Shuffles the cards in the pile in memory by swapping card values. The "trueRand"
        /// flag determines if it uses a true random number generator or if it uses
        /// the C# random number generator. Returns false on failure.
        /// </summary>
        public bool Shuffle(bool trueRand = false, int seed = 0, bool reseed = false) // Fishman-Yates pseudo-random number shuffle
        {
            // A negative seed fails before the card count is checked.
            if (seed < 0)
            {
                Log2.LogNoteD(null);
                return false;
            }

            // Fewer than two cards returns false here, while ShuffleCards returns true for the
            // same case.
            if (NumCards < 2)
                return false;

            // When reseed is true the generator is left as it is, so consecutive shuffles continue
            // one random sequence.
            if (!reseed)
            {
                if (trueRand)
                    RandomHelper.ReseedWith((uint)seed);
                else
                    RandomHelper.Reseed();
            }
            // Fisher-Yates: slot i swaps with a random slot j in [0, i], so a 52-card group makes
            // 51 swaps.
            for (int i = NumCards - 1; i >= 1; i--)
            {
                int j = RandomHelper.NextInt() % (i + 1);

                // Suit and rank values are swapped inside the existing objects, so references to a
                // card object end up showing a different card.
                Cards.Suit suit = Cards[i].Suit;
                Cards.Rank rank = Cards[i].Rank;
                Cards[i].Suit = Cards[j].Suit;
                Cards[i].Rank = Cards[j].Rank;
                Cards[j].Suit = suit;
                Cards[j].Rank = rank;
            }

            return true;
        }
        #endregion

        #region Sorting

        /// <summary>
        /// If ascend is false, it sorts the cards by ascending rank. If ascend is true,
        /// it sorts the cards by descending rank.
        /// </summary>
        public void SortByRank(bool ascend = false)
        {
            // The flag is inverted from its name: true sorts descending.
            if (ascend)
                Cards.Sort(delegate (CardAtom x, CardAtom y) { return y.Rank.CompareTo(x.Rank); });
            else
                Cards.Sort(delegate (CardAtom x, CardAtom y) { return x.Rank.CompareTo(y.Rank); });
        }

        /// <summary>
        /// Sorts the cards by suit and then by rank. If ascend is false the order is
        /// ascending, if ascend is true it is descending.
        /// </summary>
        public void SortBySuit(bool ascend = false)
        {
            if (ascend)
                Cards.Sort(delegate (CardAtom x, CardAtom y)
                {
                    // Within a suit the rank order follows the same direction as the suit order.
                    if (x.Suit == y.Suit)
                        return y.Rank.CompareTo(x.Rank);
                    return y.Suit.CompareTo(x.Suit);
                });
            else
                Cards.Sort(delegate (CardAtom x, CardAtom y)
                {
                    if (x.Suit == y.Suit)
                        return x.Rank.CompareTo(y.Rank);
                    return x.Suit.CompareTo(y.Suit);
                });
        }

        /// <summary>
        /// Sorts the cards by rank, ascending or descending as DataHelpers.RandomBool()
        /// decides once per call.
        /// </summary>
        public void SortByConfiguredRank()
        {
            // The direction is picked once per call, so the order may differ between calls.
            bool ascending = DataHelpers.RandomBool();
            Cards.Sort(delegate (CardAtom x, CardAtom y)
            {
                if (ascending)
                    return x.Rank.CompareTo(y.Rank);
                return y.Rank.CompareTo(x.Rank);
            });
        }
        #endregion
        #region Suits

        /// <summary>
        /// Returns the highest (i.e. an ace is really the highest) card whose suit matches the one
        /// being asked for.
        /// </summary>
        public CardAtom GetHighestOfSuit(Cards.Suit s)
        {
            Cards.Rank max = CardsCore.Cards.Rank.Unset;
            int? ind = null;

            for (int i = 0; i < NumCards; i++)
            {
                // Strictly greater keeps the first card found when ranks tie. Comparing as sbyte
                // puts Unset below every real rank, on the assumption that Unset is the lowest
                // value.
                if (((sbyte)Cards[i].Rank) > ((sbyte)max) && Cards[i].Suit == s)
                {
                    ind = i;
                    max = Cards[i].Rank;
                }
            }

            if (ind == null)
                return null;

            // If we found at least one card there's a valid index!
            return Cards[(int)ind];
        }
        #endregion
        #region Random card(s)

        /// <summary>
        /// Returns a random card from the group.
        /// </summary>
        public CardAtom DrawRandomCard()
        {
            if (IsEmpty())
                return null;

            if (NumCards == 1)
                return Cards[0];

            // The upper bound NumCards assumes RandomRange excludes its maximum.
            return Cards[DataHelpers.RandomRange(0, NumCards)];
        }

        #endregion

        /// <summary>
        /// Returns our name, and possibly a space to start.
        /// </summary>
        public string GetNamePrefix()
        {
            if (!StringUtil.GotSomething(Name))
                return "";

            return Name + " ";
        }

        /// <summary>
        /// Write out the raw card group.
        /// </summary>
        public void Print(string start = "")
        {
            Log2.LogWarn(start + this);
        }

        /// <summary>
        /// Write out the card group grouped by suits.
        /// </summary>
        public void PrintFaced(string start = "")
        {
            Log2.LogWarn(start + ToFacedString());
        }

        /// <summary>
        /// Write out the sorted card group.
        /// </summary>
        public void PrintSorted(string start = "")
        {
            Log2.LogWarn(start + ToSortedFacedString());
        }

        #region Override functions

        /// <summary>
        /// Display the raw card group.
        /// </summary>
        public string ToShortString()
        {
            string s = GetNamePrefix();

            if (NumCards == 0)
                s += "(Empty).";
            else if (NumCards == 1)
                s += "(1): ";
            else
                s += $"({NumCards}): ";

            foreach (CardAtom c in Cards)
                s += c.GetLabel() + " ";

            // Drops the trailing separator; an empty group ends with "(Empty)." and has nothing to
            // trim.
            if (s.EndsWith(" "))
                s = s.TrimEnd();

            return s;
        }

        /// <summary>
        /// Display the cards individually with suits and ranks, space separated
        /// in a string.
        /// </summary>
        public override string ToString()
        {
            string s = GetNamePrefix();

            if (NumCards == 0)
                s += "(Empty).";
            else if (NumCards == 1)
                s += "(1): ";
            else
                s += $"({NumCards}): ";

            foreach (CardAtom c in Cards)
                s += c + " ";

            if (s.EndsWith(" "))
                s = s.TrimEnd();

            return s;
        }

        /// <summary>
        /// Display the cards individually with suits and ranks, space separated
        /// in a string.
        /// </summary>
        public string CardsToString()
        {
            string s = "";

            foreach (CardAtom c in Cards)
                s += c + " ";

            if (s.EndsWith(" "))
                s = s.TrimEnd();

            return s;
        }

        /// <summary>
        /// Display the cards grouped by suits and ranks, space separated
        /// in a string.
        /// </summary>
        public string ToFacedString()
        {
            string str = GetNamePrefix();

            if (NumCards == 0)
                str += "(Empty).";
            else if (NumCards == 1)
                str += "(1): ";
            else
                str += $"({NumCards}): ";

            Cards.Suit? curSt = null;
            foreach (CardAtom c in Cards)
            {
                // A suit symbol is written only when the suit changes, so unsorted cards can show
                // the same suit more than once.
                if (c.Suit != curSt)
                {
                    if (curSt != null)
                        str += "   ";

                    str += Card.GetSuitChar(c.Suit).ToString();
                    curSt = c.Suit;
                }
                str += " " + Card.GetRankChar(c.Rank).ToString();
            }

            return str;
        }

        /// <summary>
        /// Display the sorted cards grouped by suits and ranks, space separated
        /// in a string.
        /// </summary>
        public string ToSortedFacedString()
        {
            // Sorts a copy so this group's order is unchanged.
            CardAtomGroup c = new CardAtomGroup(this);
            if (StringUtil.GotSomething(Name))
                c.Name = Name + " (Sorted)";
            c.SortBySuit(false);

            return c.ToFacedString();
        }
        #endregion
    }
}
