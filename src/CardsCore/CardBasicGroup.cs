/*
 * Keeps an ordered, fixed-capacity collection of CardBasic values. Only the first NumCards slots
 * of AllCards are in use; the rest of the array is spare capacity. Constructors, CopyFrom and
 * AllocateCards set up the backing array, and AddCard appends into it. RemoveAt shifts later cards
 * left, and most operations first call Validate to check that 0 <= NumCards <= AllCards.Length.
 * Reads by index either return null from the nullable getters or return a reference to a shared
 * scratch card that is cleared on each error. For protobuf, only Name and a compact byte array are
 * members; the byte property runs ToBinary and FromBinary, which pack each card into one byte.
 */
using System;
using Account;
using App.Core;
using Utilities;
using System.Collections.Generic;
using System.Text;

namespace CardsCore
{
    [ProtoBuf.ProtoContract]
    [System.Reflection.Obfuscation(ApplyToMembers = false)]
    public partial class CardBasicGroup
    {
        /// <summary>
        /// Optional label for the group. It is the first protobuf member, and GetNamePrefix puts it
        /// in front of log messages as "(Name) ".
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        [System.Reflection.Obfuscation]
        public string Name;

        /// <summary>
        /// Backing store whose length is the capacity (MaxCards). Slots at NumCards and beyond are
        /// spare and may hold leftover or cleared cards. Neither JSON nor protobuf stores this
        /// field directly; protobuf goes through CardsAsBinaryArray.
        /// </summary>
        [System.Reflection.Obfuscation]
        [Newtonsoft.Json.JsonIgnore]
        public CardBasic[] AllCards;

        /// <summary>
        /// Count of used slots at the front of AllCards. Validate requires it to stay between 0 and
        /// AllCards.Length. It is skipped by JSON and reaches protobuf only through
        /// CardsAsBinaryArray.
        /// </summary>
        [System.Reflection.Obfuscation]
        [Newtonsoft.Json.JsonIgnore]
        public int NumCards;

        /// <summary>
        /// Protobuf member 2 carries the whole card list as bytes, so serializing reads it through
        /// ToBinary and deserializing writes it through FromBinary.
        /// </summary>
        [ProtoBuf.ProtoMember(2, OverwriteList = true)]
        [System.Reflection.Obfuscation]
        [System.Diagnostics.DebuggerHidden]
        public byte[] CardsAsBinaryArray
        {
            // Returns null when AllCards is null, and ToBinary then writes nothing for this
            // member.
            get => this.ToBinary();
            // FromBinary's bool result is dropped here. Bad data leaves the group empty with
            // capacity 0 instead of throwing.
            set => this.FromBinary(value);
        }

        /// <summary>
        /// Picks the binary layout: true stores every capacity slot plus NumCards, false stores
        /// only the used cards plus MaxCards. Copies and FromBinary carry it over.
        /// </summary>
        private bool storeMaxCards;

        /// <summary>
        /// Creates an empty group with room for maxCards cards. A negative maxCards would make the
        /// array allocation throw.
        /// </summary>
        public CardBasicGroup(int maxCards, string name = null, bool storeMax = false)
        {
            this.Name = name;
            this.storeMaxCards = storeMax;
            this.AllocateCards(maxCards);
        }

        /// <summary>
        /// Parameterless form leaves Name null and storeMaxCards false, and gives a valid empty
        /// group with capacity 0.
        /// </summary>
        public CardBasicGroup()
        {
            this.AllocateCards(0);
        }

        /// <summary>
        /// One scratch card shared by every group. EmptyCardWithError clears it and hands out a
        /// reference to it, so a bad-index read never touches a group's own array.
        /// </summary>
        private static CardBasic emptyCard;

        /// <summary>
        /// Copy constructor. A non-null name or storeMax overrides the source's value; otherwise
        /// the value is taken from the source. A null or invalid source gives an empty group with
        /// capacity 0, but any override passed in is still applied.
        /// </summary>
        public CardBasicGroup(CardBasicGroup source, string name = null, bool? storeMax = null)
        {
            if (name != null)
            {
                this.Name = name;
            }
            if (storeMax.HasValue)
            {
                this.storeMaxCards = storeMax.Value;
            }
            if (source == null)
            {
                Log2.LogNoteD(null);
                this.AllocateCards(0);
            }
            else if (!source.Validate())
            {
                this.AllocateCards(0);
            }
            else
            {
                // Copies the full capacity, spare slots included, so the new group has the same
                // MaxCards and binary image. CardBasic is a struct, so each element is copied by
                // value and later changes to either group do not affect the other.
                this.AllCards = new CardBasic[source.AllCards.Length];
                for (int i = 0; i < this.AllCards.Length; i++)
                {
                    this.AllCards[i] = source.AllCards[i];
                }
                this.NumCards = source.NumCards;
                if (name == null)
                {
                    this.Name = source.Name;
                }
                if (!storeMax.HasValue)
                {
                    this.storeMaxCards = source.storeMaxCards;
                }
                else
                {
                    this.storeMaxCards = storeMax.Value;
                }
            }
        }

        /// <summary>
        /// Builds a group from the front of an array. numCards says how many entries to take, and
        /// maxCards sets the capacity. Example: numCards 5 and maxCards 13 give a group of 5 cards
        /// with room for 13; numCards 5 and maxCards 3 log a problem and give an empty group with
        /// capacity 0.
        /// </summary>
        public CardBasicGroup(CardBasic[] cards, int? numCards = null, int? maxCards = null, string name = null, bool storeMax = false)
        {
            this.Name = name;
            this.storeMaxCards = storeMax;
            // When numCards asks for more entries than ArrayUtil.B reports for the array, no cards
            // are added and the group is left empty with the requested capacity.
            if (numCards.HasValue && ArrayUtil.B<CardBasic>(cards, false) < numCards.Value)
            {
                Log2.LogStep(string.Format("Not enough cards in array ({0} < {1}).", (object)ArrayUtil.B<CardBasic>(cards, false), (object)numCards));
                this.AllocateCards(maxCards.HasValue ? maxCards.Value : 0);
            }
            else
            {
                // Without numCards, the value ArrayUtil.B reports for the array decides how many
                // leading entries are copied.
                int num = (numCards.HasValue) ? numCards.Value : ArrayUtil.B<CardBasic>(cards, false);
                if (maxCards.HasValue && maxCards.Value < num)
                {
                    Log2.LogStep(string.Format("Max cards problem ({0} < {1}).", (object)maxCards, (object)num));
                    this.AllocateCards(0);
                }
                else
                {
                    // Capacity defaults to the number of cards copied, so a group made only from
                    // an array starts full.
                    this.AllocateCards((maxCards.HasValue) ? maxCards.Value : num);
                    for (int k = 0; k < num; k++)
                    {
                        // Each card goes through AddCard without the set-check, so unset cards are
                        // copied as they are.
                        this.AddCard(in cards[k], false);
                    }
                }
            }
        }

        /// <summary>
        /// Fills a group from a CardGroup. Capacity comes from group.R(), and group.A(i) is
        /// appended for each i below group.f(). When group.J() is false or the group is null, the
        /// result is empty with capacity 0, and Name and storeMax are not applied.
        /// </summary>
        public CardBasicGroup(CardGroup group, string name = null, bool storeMax = false)
        {
            if (group == null)
            {
                Log2.LogNoteD(null);
                this.AllocateCards(0);
            }
            else if (!group.J())
            {
                this.AllocateCards(0);
            }
            else
            {
                this.AllocateCards((int)group.R());
                for (int i = 0; i < group.f(); i++)
                {
                    this.AddCard(group.A(i));
                }
                if (name == null)
                {
                    // Without an explicit name, the group takes the value of group.G().
                    this.Name = group.G();
                }
                else
                {
                    this.Name = name;
                }
                this.storeMaxCards = storeMax;
            }
        }

        /// <summary>
        /// Overwrites this group with a copy of source and returns true. A null or invalid source
        /// empties this group to capacity 0 and returns false.
        /// </summary>
        public bool CopyFrom(CardBasicGroup source, bool copyName)
        {
            bool result;
            if (source == null)
            {
                Log2.LogNoteD(null);
                this.AllocateCards(0);
                result = false;
            }
            else if (!source.Validate())
            {
                this.AllocateCards(0);
                result = false;
            }
            else
            {
                // The array is reallocated only when the capacities differ. Otherwise the existing
                // array is reused and every slot is overwritten below.
                if (this.AllCards.Length != source.AllCards.Length)
                {
                    this.AllocateCards(source.AllCards.Length);
                }
                for (int i = 0; i < this.AllCards.Length; i++)
                {
                    this.AllCards[i] = source.AllCards[i];
                }
                this.NumCards = source.NumCards;
                if (copyName)
                {
                    this.Name = source.Name;
                }
                // storeMaxCards is always taken from the source, even when copyName is false.
                this.storeMaxCards = source.storeMaxCards;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Changes the layout later ToBinary calls will use; the current contents are not touched.
        /// </summary>
        public void SetStoreMaxCards(bool storeMax = true)
        {
            this.storeMaxCards = storeMax;
        }

        /// <summary>
        /// Replaces the backing array with a fresh one of the given size and sets NumCards to 0,
        /// discarding all cards. Many failure paths call this with 0 to leave the group in a valid
        /// empty state.
        /// </summary>
        public void AllocateCards(int maxCards)
        {
            this.AllCards = new CardBasic[maxCards];
            this.NumCards = 0;
        }

        /// <summary>
        /// Capacity, taken as AllCards.Length. It is 0 when the array is null, and a note is logged
        /// in that case.
        /// </summary>
        [System.Reflection.Obfuscation]
        [Newtonsoft.Json.JsonIgnore]
        public int MaxCards
        {
            get
            {
                int result;
                if (this.AllCards == null)
                {
                    Log2.LogNoteR(null);
                    result = 0;
                }
                else
                {
                    result = this.AllCards.Length;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns a reference through GetCardRef, so assigning through it changes the stored card.
        /// On a bad index it returns the shared scratch card instead.
        /// </summary>
        [System.Reflection.Obfuscation]
        [Newtonsoft.Json.JsonIgnore]
        public ref CardBasic this[int index]
        {
            get
            {
                return ref this.GetCardRef(index);
            }
        }

        /// <summary>
        /// Checks the core rule that AllCards exists and 0 &lt;= NumCards &lt;= MaxCards, and logs
        /// which part failed. It does not look at the cards themselves.
        /// </summary>
        public bool Validate()
        {
            bool result;
            if (this.AllCards == null)
            {
                Log2.LogStep(this.GetNamePrefix() + "No cards.");
                result = false;
            }
            else if (this.NumCards < 0)
            {
                Log2.LogStep(this.GetNamePrefix() + string.Format("Bad num cards value ({0}).", (object)this.NumCards));
                result = false;
            }
            else if (this.NumCards > this.MaxCards)
            {
                Log2.LogStep(this.GetNamePrefix() + string.Format("Num cards problem ({0} > {1}).", (object)this.NumCards, (object)this.MaxCards));
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Adds to Validate a check that every used card passes IsValid, and stops at the first one
        /// that fails.
        /// </summary>
        public bool ValidateAllCardsSet()
        {
            bool result;
            if (!this.Validate())
            {
                result = false;
            }
            else
            {
                for (int i = 0; i < this.NumCards; i++)
                {
                    if (!this.AllCards[i].IsValid())
                    {
                        Log2.LogStep(this.GetNamePrefix() + string.Format("Card {0} is not set.", (object)i));
                        return false;
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns a new array holding only the used cards. It returns an empty array, never null,
        /// when the group is unset, empty or the copy throws.
        /// </summary>
        public CardBasic[] ToCardArray()
        {
            CardBasic[] result;
            if (this.AllCards == null)
            {
                Log2.LogNoteR(null);
                result = new CardBasic[0];
            }
            else if (this.NumCards <= 0)
            {
                result = new CardBasic[0];
            }
            else
            {
                try
                {
                    CardBasic[] array = new CardBasic[this.NumCards];
                    for (int i = 0; i < this.NumCards; i++)
                    {
                        array[i] = this.AllCards[i];
                    }
                    result = array;
                }
                catch (Exception e)
                {
                    Log2.LogException(e, null);
                    result = new CardBasic[0];
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a copy of the card at index. It returns null for an unset group or an index
        /// outside 0..NumCards-1, so spare slots cannot be read through this method.
        /// </summary>
        public CardBasic? GetCardAt(int index)
        {
            CardBasic? result;
            if (this.AllCards == null)
            {
                Log2.LogNoteR(null);
                result = null;
            }
            else if (index < 0)
            {
                Log2.LogStep("Bad index:  " + index.ToString());
                result = null;
            }
            else if (index >= this.NumCards)
            {
                Log2.LogStep(string.Format("Not enough cards ({0}, {1}).", (object)index, (object)this.NumCards));
                result = null;
            }
            else
            {
                try
                {
                    result = new CardBasic? (this.AllCards[index]);
                }
                catch
                {
                    Log2.LogStep(string.Format("Cannot get only card ({0}, {1}).", (object)this.MaxCards, (object)this.NumCards));
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the card only when the group holds exactly one. Zero or several cards give null,
        /// with logging that each flag can switch off.
        /// </summary>
        public CardBasic? GetOnlyCard(bool reportNone = true, bool reportMany = true)
        {
            CardBasic? result;
            if (this.AllCards == null)
            {
                Log2.LogNoteR(null);
                result = null;
            }
            else if (this.NumCards <= 0)
            {
                if (reportNone)
                {
                    Log2.LogStep("No cards.");
                }
                result = null;
            }
            else if (this.NumCards > 1)
            {
                if (reportMany)
                {
                    Log2.LogStep("More than one card.");
                }
                result = null;
            }
            else
            {
                try
                {
                    result = new CardBasic? (this.AllCards[0]);
                }
                catch
                {
                    Log2.LogStep(string.Format("Cannot get only card ({0}, {1}).", (object)this.MaxCards, (object)this.NumCards));
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Shared fallback for the ref getters. It logs the message, clears the static scratch card
        /// and returns a reference to it.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private ref CardBasic EmptyCardWithError(string message)
        {
            Log2.LogStep(this.GetNamePrefix() + message);
            // Clearing on every error means earlier writes through a bad-index reference never
            // leak into the next error read.
            CardsCore.CardBasicGroup.emptyCard.Clear();
            return ref CardsCore.CardBasicGroup.emptyCard;
        }

        /// <summary>
        /// Returns a reference into AllCards for indices 0..NumCards-1. An unset group or any other
        /// index gets the shared cleared scratch card, so callers never see an exception but can
        /// get a blank card.
        /// </summary>
        public ref CardBasic GetCardRef(int index)
        {
            if (this.AllCards == null)
            {
                return ref this.EmptyCardWithError("No cards.");
            }
            if (index < 0 || index >= this.NumCards)
            {
                return ref this.EmptyCardWithError(string.Format("Bad index ({0}, {1}).", (object)index, (object)this.NumCards));
            }
            return ref this.AllCards[index];
        }

        /// <summary>
        /// These three return copies of what GetCardRef yields, so a bad index gives a cleared card
        /// rather than null.
        /// </summary>
        public CardBasic GetCard(int index) => this.GetCardRef(index);

        public CardBasic CardAt(int index) => this.GetCardRef(index);

        public CardBasic GetFirstCard() => this.GetCardRef(0);

        /// <summary>
        /// Short overloads that pass straight to ContainsCard.
        /// </summary>
        public bool A(in CardBasic card) => this.ContainsCard(card);

        public bool A(Card card) => this.ContainsCard(card);

        /// <summary>
        /// Linear scan of the used cards that matches on suit and rank alone. If the scan throws,
        /// Validate runs only to log the group's state, and the answer is false.
        /// </summary>
        public bool ContainsCard(Cards.Suit suit, Cards.Rank rank)
        {
            bool result;
            try
            {
                for (int i = 0; i < this.NumCards; i++)
                {
                    if (this.AllCards[i].HasSuitAndRank(suit, rank))
                    {
                        return true;
                    }
                }
                result = false;
            }
            catch
            {
                this.Validate();
                result = false;
            }
            return result;
        }

        public bool ContainsCard(CardBasic card)
        {
            return this.ContainsCard(card.Suit, card.Rank);
        }

        /// <summary>
        /// A null Card gives false. Otherwise the values of card.d() and card.E() are passed to the
        /// suit-and-rank overload.
        /// </summary>
        public bool ContainsCard(Card card)
        {
            bool result;
            if (card == null)
            {
                Log2.LogNoteD(null);
                result = false;
            }
            else
            {
                result = this.ContainsCard(card.d(), card.E());
            }
            return result;
        }

        /// <summary>
        /// True when every used card of other is present in this group. Duplicates are not counted:
        /// a card that appears twice in other needs only one match here. An empty other gives true.
        /// </summary>
        public bool ContainsAll(CardBasicGroup other, bool report = false)
        {
            bool result;
            if (other == null)
            {
                Log2.LogNoteD(null);
                result = false;
            }
            else
            {
                int num = 0;
                while (num < other.NumCards)
                {
                    if (!this.ContainsCard(other.GetCardRef(num)))
                    {
                        if (report)
                        {
                            Log2.LogStep(string.Format("Group {0} does not have card {1}.", (object)other, (object)other.GetCardRef(num)));
                        }
                        return false;
                    }
                    num++;
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Appends a copy of card at slot NumCards and increments NumCards. It fails without
        /// changing anything when the group is invalid or full.
        /// </summary>
        public bool AddCard(in CardBasic card, bool checkSet = false)
        {
            bool result;
            if (!this.Validate())
            {
                result = false;
            }
            else if (this.NumCards >= this.MaxCards)
            {
                Log2.LogStep(string.Format("No space for more cards ({0}).", (object)this.NumCards));
                result = false;
            }
            else
            {
                // With checkSet, a card for which IsInvalid returns true is rejected.
                if (checkSet)
                {
                    CardBasic cardBasic = card;
                    if (cardBasic.IsInvalid())
                    {
                        Log2.LogStep("Card is not set.");
                        return false;
                    }
                }
                CardBasic[] allCards = this.AllCards;
                int numCards;
                // NumCards is read before it is incremented, so the card lands in the old
                // last-free slot. Example: with NumCards 2 the card goes to slot 2 and NumCards
                // becomes 3.
                this.NumCards = (numCards = this.NumCards) + 1;
                allCards[numCards] = card;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Converts the atom to a CardBasic and appends it without the set-check. A null atom gives
        /// false.
        /// </summary>
        public bool AddCard(CardAtom atom)
        {
            bool result;
            if (atom == null)
            {
                Log2.LogNoteD(null);
                result = false;
            }
            else
            {
                CardBasic card = new CardBasic(atom);
                result = this.AddCard(in card, false);
            }
            return result;
        }

        /// <summary>
        /// Same as the atom overload, but builds the CardBasic from a Card.
        /// </summary>
        public bool AddCard(Card source)
        {
            bool result;
            if (source == null)
            {
                Log2.LogNoteD(null);
                result = false;
            }
            else
            {
                CardBasic card = new CardBasic(source);
                result = this.AddCard(in card, false);
            }
            return result;
        }

        /// <summary>
        /// Builds a card from suit and rank and appends it.
        /// </summary>
        public bool AddCard(Cards.Suit suit, Cards.Rank rank)
        {
            CardBasic card = new CardBasic(suit, rank);
            return this.AddCard(in card, false);
        }

        /// <summary>
        /// Appends all of other's used cards. An empty other counts as success.
        /// </summary>
        public bool TryAddAll(CardBasicGroup other)
        {
            bool result;
            if (other == null)
            {
                Log2.LogNoteD(null);
                result = false;
            }
            else if (other.NumCards <= 0)
            {
                result = true;
            }
            else
            {
                bool flag = true;
                for (int i = 0; i < other.NumCards; i++)
                {
                    // A failed add, for example when the group is full, does not stop the loop.
                    // Later cards are still tried, and the final result is false if any add
                    // failed.
                    if (!this.AddCard(in other[i], false))
                    {
                        flag = false;
                    }
                }
                result = flag;
            }
            return result;
        }

        /// <summary>
        /// Removes the card at index and returns a copy of it, or null on an invalid group or bad
        /// index. Later cards shift down one slot so order is kept. Example: [A,B,C,D] with
        /// RemoveAt(1) becomes [A,C,D] and returns B.
        /// </summary>
        public CardBasic? RemoveAt(int index, bool clear = true)
        {
            CardBasic? result;
            if (!this.Validate())
            {
                result = null;
            }
            else if (this.NumCards <= 0)
            {
                Log2.LogStep(this.GetNamePrefix() + "No cards in group.");
                result = null;
            }
            else if (index < 0 || index >= this.NumCards)
            {
                Log2.LogStep(this.GetNamePrefix() + string.Format("Card num invalid ({0} [{1}]).", (object)index, (object)this.NumCards));
                result = null;
            }
            else
            {
                CardBasic cardBasic = this.AllCards[index];
                // Removing the last used card needs no shift.
                if (index < this.NumCards - 1)
                {
                    for (int i = index + 1; i < this.NumCards; i++)
                    {
                        this.AllCards[i - 1] = this.AllCards[i];
                    }
                }
                // After the shift, the old last used slot still holds a duplicate of the last
                // card. Clearing it keeps spare slots blank, which ToBinary with storeMaxCards and
                // AreEqual over all slots would otherwise pick up.
                if (clear)
                {
                    this.AllCards[this.NumCards - 1].Clear();
                }
                this.NumCards--;
                result = new CardBasic? (cardBasic);
            }
            return result;
        }

        /// <summary>
        /// Removes a card that matches through IsSameAs. It refuses, with nothing removed, when the
        /// card is missing or appears more than once.
        /// </summary>
        public bool Remove(CardBasic card, bool clear = true)
        {
            bool result;
            if (!this.Validate())
            {
                result = false;
            }
            else
            {
                int? num = null;
                for (int i = 0; i < this.NumCards; i++)
                {
                    if (this.AllCards[i].IsSameAs(in card))
                    {
                        // The whole list is scanned before anything is removed, so a duplicate
                        // found later still cancels the removal.
                        if (num != null)
                        {
                            Log2.LogStep(string.Format("Card {0} occurs more than once.", (object)card));
                            return false;
                        }
                        num = new int?(i);
                    }
                }
                if (num == null)
                {
                    Log2.LogStep(this.GetNamePrefix() + string.Format("Card {0} not in group", (object)card));
                    result = false;
                }
                else
                {
                    // Delegates to RemoveAt, so order is kept and the freed slot is cleared when
                    // clear is true.
                    result = (this.RemoveAt(num.Value, clear) != null);
                }
            }
            return result;
        }

        public bool Remove(Cards.Suit suit, Cards.Rank rank, bool clear = true)
        {
            return this.Remove(new CardBasic(suit, rank), clear);
        }

        /// <summary>
        /// Removes the final used card, which needs no shift. An empty group gives null.
        /// </summary>
        public CardBasic? RemoveLast(bool clear = true)
        {
            CardBasic? result;
            if (this.NumCards == 0)
            {
                Log2.LogStep("No cards.");
                result = null;
            }
            else
            {
                result = this.RemoveAt(this.NumCards - 1, clear);
            }
            return result;
        }

        /// <summary>
        /// For each used card of other, calls Remove on this group, so matching cards are taken out
        /// rather than added. An unset group is reset to capacity 0 instead.
        /// </summary>
        public void AddAll(CardBasicGroup other, bool clear = true)
        {
            if (this.AllCards == null)
            {
                Log2.LogNoteR(null);
                this.AllocateCards(0);
            }
            else if (other == null)
            {
                Log2.LogNoteD(null);
            }
            else
            {
                if (CardBasicGroupExtensions.CountCards(other, false) == 0)
                {
                    return;
                }
                // Each Remove fails quietly, returning false that is ignored, when the card is
                // absent or duplicated here.
                for (int i = 0; i < other.NumCards; i++)
                {
                    this.Remove(other.AllCards[i], clear);
                }
            }
        }

        /// <summary>
        /// Empties the group but keeps its capacity.
        /// </summary>
        public void Clear(bool clearCards = true)
        {
            if (this.AllCards == null)
            {
                Log2.LogNoteR(null);
                this.AllocateCards(0);
            }
            else
            {
                this.NumCards = 0;
                if (clearCards)
                {
                    // With clearCards, every capacity slot is cleared, not just the used ones, so
                    // no old card stays in spare space.
                    for (int i = 0; i < this.MaxCards; i++)
                    {
                        this.AllCards[i].Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the slot index of the one card matching through IsSameAs. It returns null when
        /// the group is unset or empty, when no card matches, or when more than one matches.
        /// </summary>
        public int? IndexOf(in CardBasic cb, bool report = true)
        {
            int? result;
            if (this.AllCards == null)
            {
                Log2.LogNoteR(null);
                result = null;
            }
            else if (this.NumCards <= 0)
            {
                Log2.LogNoteF(null);
                result = null;
            }
            else
            {
                int? num = null;
                for (int i = 0; i < this.NumCards; i++)
                {
                    if (this.AllCards[i].IsSameAs(in cb))
                    {
                        if (num == null)
                        {
                            num = new int?(i);
                        }
                        else
                        {
                            // A second match ends the search with null, so a duplicated card
                            // counts as not found.
                            Log2.LogStep(string.Format("Multiple occurences of card {0} found.", (object)cb));
                            result = null;
                            return result;
                        }
                    }
                }
                if (num == null)
                {
                    if (report)
                    {
                        Log2.LogStep(string.Format("Card {0} not found.", (object)cb));
                    }
                    result = null;
                }
                else
                {
                    result = num;
                }
            }
            return result;
        }

        /// <summary>
        /// Because it relies on IndexOf, a card present twice reports false.
        /// </summary>
        public bool Contains(in CardBasic cb, bool report = false)
        {
            return this.IndexOf(in cb, report) != null;
        }

        /// <summary>
        /// Swaps two used slots in place. Both indices must lie in 0..NumCards-1.
        /// </summary>
        public bool SwapCards(int indexA, int indexB)
        {
            bool result;
            if (this.AllCards == null)
            {
                Log2.LogNoteR(null);
                result = false;
            }
            else if (indexA < 0 || indexB < 0)
            {
                Log2.LogNoteD(null);
                result = false;
            }
            else if (indexA >= this.NumCards)
            {
                Log2.LogStep("Bad card num A: " + indexA.ToString());
                result = false;
            }
            else if (indexB >= this.NumCards)
            {
                Log2.LogStep("Bad card num B: " + indexB.ToString());
                result = false;
            }
            else
            {
                try
                {
                    CardBasic cardBasic = this.AllCards[indexA];
                    this.AllCards[indexA] = this.AllCards[indexB];
                    this.AllCards[indexB] = cardBasic;
                    result = true;
                }
                catch (Exception e)
                {
                    Log2.LogException(e, null);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Sorts the used cards by rank, ascending unless descending is set. Array.Sort is not
        /// stable, so cards of equal rank may change their relative order.
        /// </summary>
        public void SortByRank(bool descending = false)
        {
            if (this.AllCards != null && this.NumCards >= 2)
            {
                CardBasic[] array = this.GetUsedCards();
                // GetUsedCards returns null when the array is full. The whole array is then
                // exactly the used cards and is sorted in place.
                if (array == null)
                {
                    if (descending)
                    {
                        Array.Sort<CardBasic>(this.AllCards, (CardBasic first, CardBasic second) => second.Rank.CompareTo(first.Rank));
                    }
                    else
                    {
                        Array.Sort<CardBasic>(this.AllCards, (CardBasic first, CardBasic second) => first.Rank.CompareTo(second.Rank));
                    }
                }
                else
                {
                    if (descending)
                    {
                        Array.Sort<CardBasic>(array, (CardBasic first, CardBasic second) => second.Rank.CompareTo(first.Rank));
                    }
                    else
                    {
                        Array.Sort<CardBasic>(array, (CardBasic first, CardBasic second) => first.Rank.CompareTo(second.Rank));
                    }
                    // Copies the sorted prefix back into the first slots, leaving the spare slots
                    // after NumCards untouched.
                    for (int i = 0; i < array.Length; i++)
                    {
                        this.AllCards[i].CopyFrom(in array[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts used cards by suit and then by rank within each suit, using the same full-array or
        /// copied-prefix path as SortByRank.
        /// </summary>
        public void SortBySuitThenRank(bool descending = false)
        {
            if (this.AllCards != null && this.NumCards >= 2)
            {
                CardBasic[] array = this.GetUsedCards();
                if (array == null)
                {
                    if (descending)
                    {
                        // Only the rank order flips with descending; suits are always ordered
                        // ascending.
                        Array.Sort<CardBasic>(this.AllCards, (CardBasic first, CardBasic second) => (first.Suit == second.Suit) ? second.Rank.CompareTo(first.Rank) : first.Suit.CompareTo(second.Suit));
                    }
                    else
                    {
                        Array.Sort<CardBasic>(this.AllCards, (CardBasic first, CardBasic second) => (first.Suit == second.Suit) ? first.Rank.CompareTo(second.Rank) : first.Suit.CompareTo(second.Suit));
                    }
                }
                else
                {
                    if (descending)
                    {
                        Array.Sort<CardBasic>(array, (CardBasic first, CardBasic second) => (first.Suit == second.Suit) ? second.Rank.CompareTo(first.Rank) : first.Suit.CompareTo(second.Suit));
                    }
                    else
                    {
                        Array.Sort<CardBasic>(array, (CardBasic first, CardBasic second) => (first.Suit == second.Suit) ? first.Rank.CompareTo(second.Rank) : first.Suit.CompareTo(second.Suit));
                    }
                    for (int i = 0; i < array.Length; i++)
                    {
                        this.AllCards[i].CopyFrom(in array[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a sorted copy and leaves this group's order unchanged.
        /// </summary>
        public CardBasicGroup CloneSorted(bool descending = false)
        {
            CardBasicGroup cardBasicGroup = new CardBasicGroup(this, null, null);
            cardBasicGroup.SortBySuitThenRank(descending);
            return cardBasicGroup;
        }

        /// <summary>
        /// Sorting first puts each suit's cards together, so FormatBySuit writes each suit once.
        /// </summary>
        public string ToSortedString(bool descending = false)
        {
            return this.CloneSorted(descending).FormatBySuit();
        }

        /// <summary>
        /// Returns a copy of the used prefix when there are spare slots. It returns null when the
        /// group is full, or unset, so callers can sort AllCards directly.
        /// </summary>
        private CardBasic[] GetUsedCards()
        {
            CardBasic[] result;
            if (this.AllCards == null)
            {
                Log2.LogNoteR(null);
                result = null;
            }
            else if (this.NumCards >= this.AllCards.Length)
            {
                result = null;
            }
            else
            {
                result = ArrayHelper.CopyRange<CardBasic>(this.AllCards, 0, this.NumCards, true, 0);
            }
            return result;
        }

        /// <summary>
        /// Builds the byte form: byte 0 is the layout flag (2 when storeMaxCards, else 1), bytes
        /// 1-4 hold an int from DataHelpers.IntToBytes, and then one byte per card from EncodeCard.
        /// Example: flag 1 with MaxCards 13 and 3 cards gives 8 bytes.
        /// </summary>
        private byte[] ToBinary()
        {
            byte[] result;
            if (this.AllCards == null)
            {
                result = null;
            }
            else
            {
                byte[] array;
                if (this.storeMaxCards)
                {
                    // Layout 2 keeps every slot, so the array length carries the capacity and the
                    // int field carries NumCards.
                    array = new byte[5 + this.MaxCards];
                }
                else
                {
                    array = new byte[5 + this.NumCards];
                }
                array[0] = (this.storeMaxCards ? (byte)2 : (byte)1);
                if (this.storeMaxCards)
                {
                    byte[] array2 = DataHelpers.IntToBytes(this.NumCards);
                    ArrayHelper.CopyInto<byte>(ref array, 1, array2, 0, 4);
                    for (int i = 0; i < this.MaxCards; i++)
                    {
                        array[5 + i] = CardBasicGroup.EncodeCard(this.AllCards[i]);
                    }
                }
                else
                {
                    // Layout 1 keeps only used cards, so the array length carries NumCards and the
                    // int field carries the capacity.
                    byte[] array3 = DataHelpers.IntToBytes(this.MaxCards);
                    ArrayHelper.CopyInto<byte>(ref array, 1, array3, 0, 4);
                    for (int j = 0; j < this.NumCards; j++)
                    {
                        array[5 + j] = CardBasicGroup.EncodeCard(this.AllCards[j]);
                    }
                }
                result = array;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the group from ToBinary's output and returns false on any problem. Every
        /// failure path leaves a valid empty group with capacity 0.
        /// </summary>
        private bool FromBinary(byte[] data)
        {
            bool result;
            if (data == null)
            {
                Log2.LogNoteD(null);
                this.AllocateCards(0);
                result = false;
            }
            else if (data.Length < 5)
            {
                Log2.LogStep("Array is too short: " + data.Length.ToString());
                this.AllocateCards(0);
                result = false;
            }
            else if (data[0] != 2 && data[0] != 1)
            {
                Log2.LogStep("Bad flag: " + data[0].ToString());
                this.AllocateCards(0);
                result = false;
            }
            else
            {
                // The layout flag read from the data replaces this group's own setting, so a later
                // ToBinary writes the same layout.
                this.storeMaxCards = (data[0] == 2);
                if (this.storeMaxCards)
                {
                    byte[] array = new byte[4];
                    ArrayHelper.CopyInto<byte>(ref array, 0, data, 1, 4);
                    int numCards = DataHelpers.BytesToInt(array);
                    if (numCards < 0)
                    {
                        Log2.LogStep("Bad num cards value: " + numCards.ToString());
                        this.AllocateCards(0);
                        result = false;
                    }
                    else
                    {
                        // In layout 2 the capacity is the number of trailing bytes, and the stored
                        // NumCards must not exceed it. Example: 10 bytes with NumCards 3 gives
                        // capacity 5 holding 3 used cards.
                        int allCount = data.Length - 5;
                        if (allCount < 0 || numCards > allCount)
                        {
                            Log2.LogStep(string.Format("Problem with all cards: {0}, {1}.", (object)allCount, (object)numCards));
                            this.AllocateCards(0);
                            result = false;
                        }
                        else
                        {
                            // All slots are decoded, spare ones included, so cleared spare cards
                            // come back as they were stored.
                            this.AllocateCards(allCount);
                            this.NumCards = numCards;
                            for (int i = 0; i < allCount; i++)
                            {
                                if (!CardBasicGroup.DecodeCard(data[5 + i], ref this.AllCards[i]))
                                {
                                    this.AllocateCards(0);
                                    return false;
                                }
                            }
                            result = true;
                        }
                    }
                }
                else
                {
                    byte[] array2 = new byte[4];
                    ArrayHelper.CopyInto<byte>(ref array2, 0, data, 1, 4);
                    int maxCards = DataHelpers.BytesToInt(array2);
                    if (maxCards < 0)
                    {
                        Log2.LogStep("Bad max cards value: " + maxCards.ToString());
                        this.AllocateCards(0);
                        result = false;
                    }
                    else
                    {
                        // In layout 1 the trailing bytes are the used cards, and their count must
                        // not exceed the stored capacity. Example: 8 bytes with capacity 13 gives
                        // 3 cards with room for 13.
                        int usedCount = data.Length - 5;
                        if (usedCount < 0 || usedCount > maxCards)
                        {
                            Log2.LogStep(string.Format("Problem with used cards: {0}, {1}.", (object)maxCards, (object)usedCount));
                            this.AllocateCards(0);
                            result = false;
                        }
                        else
                        {
                            // Spare slots after the used cards keep the default CardBasic value of
                            // a fresh array.
                            this.AllocateCards(maxCards);
                            this.NumCards = usedCount;
                            for (int j = 0; j < usedCount; j++)
                            {
                                if (!CardBasicGroup.DecodeCard(data[5 + j], ref this.AllCards[j]))
                                {
                                    this.AllocateCards(0);
                                    return false;
                                }
                            }
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Packs a card into one byte. A card with suit and rank both 0 gives 0, both Unset gives
        /// 255, and a card for which Describe fails also gives 0. Any other card gives suit * 15 +
        /// rank.
        /// </summary>
        private static byte EncodeCard(CardBasic card)
        {
            byte result;
            if ((sbyte)card.Suit == 0 && (sbyte)card.Rank == 0)
            {
                result = 0;
            }
            else if (card.Suit == Cards.Suit.Unset && card.Rank == Cards.Rank.Unset)
            {
                result = byte.MaxValue;
            }
            else if (!card.Describe(true, true, true))
            {
                result = 0;
            }
            else
            {
                // Example: suit 2 and rank 10 give 2 * 15 + 10 = 40.
                result = (byte)((byte)((sbyte)card.Suit * 15) + (byte)(sbyte)card.Rank);
            }
            return result;
        }

        /// <summary>
        /// Reverses EncodeCard into card. It returns false when the byte does not give a suit from
        /// 0 to 4 and a rank from 1 to 14.
        /// </summary>
        private static bool DecodeCard(byte value, ref CardBasic card)
        {
            bool result;
            if (value == 0)
            {
                card.Set((Cards.Suit)0, (Cards.Rank)0);
                result = true;
            }
            else if (value == 255)
            {
                card.Set((Cards.Suit)(-1), (Cards.Rank)(-1));
                result = true;
            }
            else
            {
                // Integer division recovers the suit. Example: 40 / 15 = 2.
                int suit = (int)((int)value / 15);
                if (suit < 0 || suit > 4)
                {
                    Log2.LogStep(string.Format("Bad suit in value: {0}.", (object)value));
                    result = false;
                }
                else
                {
                    // The remainder is the rank. Example: 40 - 2 * 15 = 10, which is in range
                    // 1..14, so the card becomes suit 2, rank 10.
                    int rank = (int)((int)value - suit * 15);
                    if (rank < 1 || rank > 14)
                    {
                        Log2.LogStep(string.Format("Bad rank in value: {0}.", (object)value));
                        result = false;
                    }
                    else
                    {
                        card.Set((Cards.Suit)suit, (Cards.Rank)rank);
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gives "(Name) " for log messages, or an empty string when StringUtil.A(Name) is true.
        /// </summary>
        internal string GetNamePrefix()
        {
            string result;
            if (StringUtil.A(this.Name))
            {
                result = "";
            }
            else
            {
                result = "(" + this.Name + ") ";
            }
            return result;
        }

        /// <summary>
        /// Writes the name, or "CardBasicGroup", followed by "(used/capacity)" and then the used
        /// cards separated by spaces. Example: "Hand (2/5): c1 c2". An unset group shows "(unset)".
        /// </summary>
        public override string ToString()
        {
            // The StringBuilder capacity is only a starting size estimate, about three characters
            // per card plus the name and punctuation; the builder grows as needed.
            StringBuilder stringBuilder = new StringBuilder((StringUtil.a(this.Name) ? this.Name.Length : 16) + this.NumCards * 3 + 8);
            if (StringUtil.a(this.Name))
            {
                stringBuilder.Append(this.Name);
            }
            else
            {
                stringBuilder.Append("CardBasicGroup");
            }
            stringBuilder.Append(" ");
            string result;
            if (this.AllCards == null)
            {
                stringBuilder.Append("(unset)");
                result = stringBuilder.ToString();
            }
            else
            {
                stringBuilder.Append("(");
                stringBuilder.Append(this.NumCards.ToString());
                stringBuilder.Append("/");
                stringBuilder.Append(this.MaxCards.ToString());
                stringBuilder.Append(")");
                if (this.NumCards > 0)
                {
                    stringBuilder.Append(": ");
                    short num = 0;
                    while ((int)num < this.NumCards)
                    {
                        stringBuilder.Append(this.AllCards[(int)num].ToString());
                        if ((int)num < this.NumCards - 1)
                        {
                            stringBuilder.Append(" ");
                        }
                        num += 1;
                    }
                }
                result = stringBuilder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Lists only the used cards separated by spaces. It gives an empty string for an empty
        /// group and "(unset)" when there is no array.
        /// </summary>
        public string ToCardListString()
        {
            string result;
            if (this.AllCards == null)
            {
                result = "(unset)";
            }
            else if (this.NumCards == 0)
            {
                result = "";
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder(this.NumCards * 3 + 8);
                short num = 0;
                while ((int)num < this.NumCards)
                {
                    stringBuilder.Append(this.AllCards[(int)num].ToString());
                    if ((int)num < this.NumCards - 1)
                    {
                        stringBuilder.Append(" ");
                    }
                    num += 1;
                }
                result = stringBuilder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Walks the used cards in their current order and starts a new space-separated run
        /// whenever the suit changes. Each run appends Card.a of the suit once, then Card.A of each
        /// card's rank, so unsorted input can repeat a suit.
        /// </summary>
        public string FormatBySuit()
        {
            string result;
            if (this.AllCards == null)
            {
                result = "(unset)";
            }
            else if (this.NumCards == 0)
            {
                result = "";
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder(this.NumCards * 3 + 8);
                Cards.Suit? suit = null;
                for (short num = 0; (int)num < this.NumCards; num++)
                {
                    // suit starts as null, so the first card always opens a run.
                    if (this.AllCards[(int)num].Suit != suit)
                    {
                        if (stringBuilder.Length > 0)
                        {
                            stringBuilder.Append(" ");
                        }
                        stringBuilder.Append(Card.a(this.AllCards[(int)num].Suit));
                        suit = new Cards.Suit?(this.AllCards[(int)num].Suit);
                    }
                    stringBuilder.Append(Card.A(this.AllCards[(int)num].Rank));
                }
                result = stringBuilder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Static check of a group: non-null, passes Validate, has exactly maxCards capacity when
        /// that is given, and every used card passes IsValid.
        /// </summary>
        public static bool IsValidGroup(CardBasicGroup group, sbyte? maxCards = null)
        {
            bool result;
            if (group == null)
            {
                Log2.LogNoteF(null);
                result = false;
            }
            else if (!group.Validate())
            {
                result = false;
            }
            else if (maxCards != null && group.MaxCards != maxCards.Value)
            {
                Log2.LogStep(group.GetNamePrefix() + string.Format("Max cards problem ({0} != {1}).", (object)group.MaxCards, (object)maxCards));
                result = false;
            }
            else
            {
                for (int i = 0; i < group.NumCards; i++)
                {
                    if (!group.AllCards[i].IsValid())
                    {
                        Log2.LogStep(group.GetNamePrefix() + string.Format("Card {0} ({1}) is not set.", (object)i, (object)group.AllCards[i]));
                        return false;
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Compares two groups. allowNull decides whether two nulls are equal, while one null
        /// always gives false. usedOnly compares only the used prefixes with IsSameAs; otherwise
        /// capacities must match and every slot, spare ones included, is compared with
        /// MatchesLenient.
        /// </summary>
        public static bool AreEqual(CardBasicGroup groupA, CardBasicGroup groupB, bool allowNull = true, bool report = false, bool usedOnly = false, bool lenient = true, string label = null)
        {
            string text = StringUtil.a(label) ? "(" + label + ") " : "";
            
			bool result;
            // When allowNull is false, even two null groups are unequal and the missing ones are
            // always logged, whatever report says.
            if (groupA == null || groupB == null)
            {
                if (allowNull)
                {
                    if (groupA == null && groupB == null)
                    {
                        return true;
                    }
                    if (report)
                    {
                        if (groupA == null)
                        {
                            Log2.LogStep(text + "Group A is not set.");
                        }
                        if (groupB == null)
                        {
                            Log2.LogStep(text + "Group B is not set.");
                        }
                    }
                    return false;
                }
                if (groupA == null)
                {
                    Log2.LogStep(text + "Group A does not exist.");
                }
                if (groupB == null)
                {
                    Log2.LogStep(text + "Group B does not exist.");
                }
                result = false;
            }
            else
            {
                // A group that fails Validate makes the result false, logged by Validate and not
                // by this method.
                if (!groupA.Validate())
                {
                    return false;
                }
                if (!groupB.Validate())
                {
                    return false;
                }
                if (groupA.NumCards != groupB.NumCards)
                {
                    if (report)
                    {
                        Log2.LogStep(text + string.Format("NumCards not the same ({0} != {1}).", (object)groupA.NumCards, (object)groupB.NumCards));
                    }
                    result = false;
                }
                else if (usedOnly)
                {
                    for (int k2 = 0; k2 < groupA.NumCards; k2++)
                    {
                        if (!groupA.AllCards[k2].IsSameAs(in groupB.AllCards[k2]))
                        {
                            // A card that differs only matters when either side has a rank above
                            // 0, so two different cards that both have rank 0 or below count as
                            // equal.
                            if (groupA.AllCards[k2].Rank > (Cards.Rank)0 || groupB.AllCards[k2].Rank > (Cards.Rank)0)
                            {
                                if (report)
                                {
                                    Log2.LogStep(text + string.Format("Card {0} is not the same ({1} != {2}).", (object)k2, (object)groupA.AllCards[k2], (object)groupB.AllCards[k2]));
                                }
                                return false;
                            }
                        }
                    }
                    result = true;
                }
                else
                {
                    if (groupA.MaxCards != groupB.MaxCards)
                    {
                        if (report)
                        {
                            Log2.LogStep(text + string.Format("MaxCards are not the same ({0} != {1}).", (object)groupA.MaxCards, (object)groupB.MaxCards));
                        }
                        result = false;
                    }
                    else
                    {
                        // The loop runs to MaxCards, so leftover data in spare slots can make
                        // otherwise equal groups differ unless they were cleared.
                        for (int k2 = 0; k2 < groupA.MaxCards; k2++)
                        {
                            if (!groupA.AllCards[k2].MatchesLenient(in groupB.AllCards[k2], lenient))
                            {
                                if (report)
                                {
                                    Log2.LogStep(text + string.Format("Card {0} is not the same ({1} != {2}).", (object)k2, (object)groupA.AllCards[k2], (object)groupB.AllCards[k2]));
                                }
                                return false;
                            }
                        }
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces dest's contents with source's used cards and keeps dest's own array. dest must
        /// have room for source.NumCards and, unless allowDifferentMax, the same capacity.
        /// </summary>
        public static bool CopyInto(CardBasicGroup dest, CardBasicGroup source, bool allowDifferentMax = false)
        {
            bool result;
            if (dest == null || source == null)
            {
                Log2.LogNoteD(null);
                result = false;
            }
            else if (!source.Validate())
            {
                result = false;
            }
            else if (!dest.Validate())
            {
                result = false;
            }
            else if (dest.MaxCards < source.NumCards)
            {
                Log2.LogStep(string.Format("Desc group can only hold {0} cards, not {1}.", (object)dest.MaxCards, (object)source.NumCards));
                result = false;
            }
            else if (!allowDifferentMax && dest.MaxCards != source.MaxCards)
            {
                Log2.LogStep(string.Format("Desc group max cards {0} != source groups max cards {1}.", (object)dest.MaxCards, (object)source.MaxCards));
                result = false;
            }
            else
            {
                // Clearing every slot first means that dest's spare slots end up blank after the
                // copy.
                dest.Clear(true);
                for (int i = 0; i < source.NumCards; i++)
                {
                    dest.AddCard(in source[i], false);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns a copy of source with other's cards taken out. It returns null only when
        /// checkContained and failIfMissing are both set and a card of other cannot be found. A
        /// null source gives an empty group with capacity 0.
        /// </summary>
        public static CardBasicGroup Intersect(CardBasicGroup source, CardBasicGroup other, bool checkContained = false, bool failIfMissing = false)
        {
            CardBasicGroup result;
            if (source == null || other == null)
            {
                Log2.LogNoteD(null);
                // A null other, or an empty one, returns an unchanged copy of source.
                result = new CardBasicGroup(source, null, null);
            }
            else if (other.NumCards <= 0)
            {
                result = new CardBasicGroup(source, null, null);
            }
            else
            {
                CardBasicGroup cardBasicGroup = new CardBasicGroup(source, null, null);
                // This mode removes at most one copy of each of other's cards. A card present more
                // than once in source is treated as missing, because Contains relies on IndexOf.
                if (checkContained)
                {
                    for (int j = 0; j < other.NumCards; j++)
                    {
                        if (source.Contains(in other.AllCards[j], false))
                        {
                            cardBasicGroup.Remove(other.AllCards[j], true);
                        }
                        else if (failIfMissing)
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    // Without checkContained, every copy that matches on suit and rank is removed.
                    // Cards of other that source lacks are simply skipped.
                    for (int j = 0; j < other.NumCards; j++)
                    {
                        while (cardBasicGroup.ContainsCard(other[j]))
                        {
                            for (int k = 0; k < cardBasicGroup.NumCards; k++)
                            {
                                if (cardBasicGroup.AllCards[k].HasSuitAndRank(other[j].Suit, other[j].Rank))
                                {
                                    cardBasicGroup.RemoveAt(k, true);
                                    break;
                                }
                            }
                        }
                    }
                }
                result = cardBasicGroup;
            }
            return result;
        }
    }
}
