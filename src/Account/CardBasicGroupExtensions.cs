using System.Runtime.InteropServices;
using CardsCore;
using Utilities;

namespace Account
{
    /// <summary>
    /// Contains our higher level functions for handling card groups.
    /// </summary>
    public static class CardBasicGroupExtensions
    {
        /// <summary>
        /// Get the number of cards, but allow for a null or invalid group.
        /// </summary>
        public static int CountCards(this CardBasicGroup aa, bool logIt = false)
        {
            if (aa == null)
            {
                if (logIt)
                    Log2.LogNoteF(null);
                return 0;
            }

            // A group that fails validation counts as having no cards.
            if (!aa.Validate())
                return 0;

            return aa.NumCards;
        }

        /// <summary>
        /// Get the number of cards, but allow for a null or invalid group with members being
        /// packed in. Will return 0 with errors on [at least] overflow.
        /// </summary>
        public static sbyte CountCardsAsSByte(this CardBasicGroup aa, bool logIt = false)
        {
            int num = CountCards(aa, logIt);
            // Counts above 127 do not fit in an sbyte, so 0 is returned and logged instead.
            if (num <= sbyte.MaxValue)
                return (sbyte)num;

            Log2.LogStep($"{aa.GetNamePrefix()}Too many cards ({num}).");
            return 0;
        }

        /// <summary>
        /// Returns true if empty, and false if there are cards.
        /// </summary>
        public static bool HasNoCards(this CardBasicGroup aa, bool logIt = true)
        {
            return aa.CountCards(logIt) <= 0;
        }

        /// <summary>
        /// Returns true if non-empty (i.e. there are some cards), and false if there
        /// aren't any.
        /// </summary>
        public static bool HasCards(this CardBasicGroup aa, bool logIt = true)
        {
            return aa.CountCards(logIt) > 0;
        }

        /// <summary>
        /// Fill the group with a deck of 52 (or 104) cards, with aces as 14 if aceHigh.
        /// </summary>
        public static bool FillStandardDeck(this CardBasicGroup aa, int numCards, bool aceHigh)
        {
            if (aa == null)
            {
                Log2.LogStep("No group");
                return false;
            }

            switch (numCards)
            {
                case 52:
                case 104: // double deck
                    aa.AllocateCards(numCards);

                    int num = 0;
                    // One pass per suit per deck: 52 gives 4 passes and 104 gives 8, with j % 4
                    // choosing the suit, 13 ranks each.
                    for (int j = 0; j < 4 * (numCards / 52); j++)
                        for (int i = 1; i <= 13; i++)
                        {
                            int ii = i;
                            // With aceHigh the ace uses rank 14 instead of 1.
                            if (aceHigh && i == 1)
                                ii = 14;

                            CardBasic cb = new CardBasic((Cards.Suit)(sbyte)(j % 4), (Cards.Rank)(sbyte)ii);
                            // The duplicate check only covers the first deck. In a double deck
                            // the second copy of each card matches the first by design.
                            if (j < 4 && aa.ContainsCard(cb))
                            {
                                Log2.LogNoteH(null);
                                // Any failure empties the group so that no half-built deck is left
                                // behind.
                                aa.AllocateCards(0);
                                return false;
                            }

                            if (!aa.AddCard(in cb, false))
                            {
                                aa.AllocateCards(0);
                                return false;
                            }
                            num++;
                        }

                    // Catches a fill that added fewer cards than asked for.
                    if (num != numCards)
                    {
                        Log2.LogStep($"Only filled {num} cards not {numCards}.");
                        aa.AllocateCards(0);
                        return false;
                    }
                    return true;
            }

            Log2.LogStep("Invalid num cards to fill for deck: " + numCards);
            aa.AllocateCards(0);
            return false;
        }

        #region Shuffling

        /// <summary>
        /// Shuffles the cards in the pile in memory by swapping card values. The "trueRand"
        /// flag determines if it uses a true random number generator or if it uses
        /// the C# random number generator. Returns false on failure.
        /// </summary>
        public static bool ShuffleCards(this CardBasicGroup aa, bool trueRand = false, uint seed = 0, bool reseed = false) // Fishman-Yates pseudo-random number shuffle
        {
            if (aa == null)
            {
                Log2.LogNoteD(null);
                return false;
            }

            if (!aa.Validate())
                return false;
            // Reseeding happens even for groups too small to shuffle, so the random sequence moves
            // the same way either way.
            if (!reseed)
            {
                if (trueRand)
                    RandomHelper.ReseedWith(seed);
                else
                    RandomHelper.Reseed();
            }

            if (aa.NumCards < 2)
                return true;

            for (int i = aa.NumCards - 1; i >= 1; i--)
            {
                // The modulo puts j in [0, i]; working in uint avoids negative values.
                uint j = (uint)(RandomHelper.NextUInt() % (i + 1));
                aa.SwapCards(i, (int)j);
            }

            return true;
        }

        /// <summary>
        /// Cause a shuffling of the deck in a variety of ways. shuffleMethod is different
        /// than straightSeed (which is used to indicate how random the random seed is).
        /// </summary>
        public static bool ShuffleWithMethod(this CardBasicGroup lc, Cards.ShuffleMethod method, out Cards.ShuffleMethod actMethod, bool doSort = false, int minRiffle = 1, int maxRiffle = 4, int numOverhand = 3, bool trueRand = false, uint straightSeed = 0, bool reseed = false)
        {
            actMethod = method;

            if (lc == null)
            {
                Log2.LogNoteD(null);
                return false;
            }

            if (!lc.Validate())
                return false;

            // Values outside the known human methods fall back to a plain random shuffle.
            if (method <= 0 || method > Cards.ShuffleMethod.RandomHuman)
                return ShuffleCards(lc, trueRand, straightSeed, reseed);

            if (!reseed)
            {
                // We seed before the N passes, and all N passes behave the same way.
                if (trueRand)
                    RandomHelper.ReseedWith(straightSeed);
                else
                    RandomHelper.Reseed();
            }

            if (lc.NumCards < 2)
                return true;

            // With doSort, a random shuffle runs first, continuing the current random sequence.
            if (doSort)
                ShuffleCards(lc, false, 0, true);

            // RandomAll may pick 0, and RandomHuman picks 1 to 6. A value with no case below logs
            // and leaves the counts at 0, so only a plain random shuffle takes effect.
            if (method == Cards.ShuffleMethod.RandomAll)
                method = (Cards.ShuffleMethod)(sbyte)RandomHelper.NextIntBelow(7);
            else if (method == Cards.ShuffleMethod.RandomHuman)
                method = (Cards.ShuffleMethod)(sbyte)RandomHelper.NextIntInRange(1, 7);

            if (method <= 0 && !doSort)
                ShuffleCards(lc, false, 0, true);

            actMethod = method;
            int minOverhand = 0;
            int maxOverhand = 0;
            switch (method)
            {
                case Cards.ShuffleMethod.ManyOverhandsAndManyRiffles:
                    minOverhand = 20;
                    maxOverhand = 50;
                    break;
                case Cards.ShuffleMethod.ManyOverhandsAndSomeRiffles:
                    minOverhand = 30;
                    maxOverhand = 60;
                    break;
                case Cards.ShuffleMethod.ManyOverhands:
                    minOverhand = 40;
                    maxOverhand = 90;
                    break;

                case Cards.ShuffleMethod.SomeOverhandsAndManyRiffles:
                    minOverhand = 10;
                    maxOverhand = 20;
                    break;
                case Cards.ShuffleMethod.SomeOverhandsAndSomeRiffles:
                    minOverhand = 12;
                    maxOverhand = 25;
                    break;
                case Cards.ShuffleMethod.SomeOverhands:
                    minOverhand = 14;
                    maxOverhand = 30;
                    break;
                default:
                    Log2.LogNoteH(null);
                    break;
            }

            int minRiff = 0;
            int maxRiff = 0;
            switch (method)
            {
                case Cards.ShuffleMethod.ManyOverhandsAndManyRiffles:
                    minRiff = 4;
                    maxRiff = 8;
                    break;
                case Cards.ShuffleMethod.SomeOverhandsAndManyRiffles:
                    minRiff = 5;
                    maxRiff = 9;
                    break;
                case Cards.ShuffleMethod.ManyOverhandsAndSomeRiffles:
                    minRiff = 3;
                    maxRiff = 5;
                    break;
                case Cards.ShuffleMethod.SomeOverhandsAndSomeRiffles:
                    minRiff = 2;
                    maxRiff = 6;
                    break;

                case Cards.ShuffleMethod.ManyOverhands:
                    minRiff = 0;
                    maxRiff = 0;
                    break;
                case Cards.ShuffleMethod.SomeOverhands:
                    minRiff = 0;
                    maxRiff = 0;
                    break;
                default:
                    Log2.LogNoteH(null);
                    break;
            }

            // The range maximum is passed as max + 1, so the maximum is included, assuming
            // NextIntInRange excludes its upper bound.
            int numToDo = RandomHelper.NextIntInRange(minOverhand, maxOverhand + 1);
            int numRiffle = RandomHelper.NextIntInRange(minRiff, maxRiff + 1);
            if ((numToDo + numRiffle) > 0)
            {
                sbyte[] swap = new sbyte[numToDo + numRiffle];
                for (int i = 0; i < swap.Length; i++)
                {
                    // Steps are interleaved at random; once one kind runs out, only the other is
                    // used, so the array holds exactly numToDo overhands and numRiffle riffles.
                    if ((numToDo > 0) && (numRiffle > 0))
                        swap[i] = RandomHelper.NextChance(5) ? (sbyte)1 : (sbyte)2;
                    else if (numToDo > 0)
                        swap[i] = 1;
                    else if (numRiffle > 0)
                        swap[i] = 2;

                    if (swap[i] == 1)
                        numToDo--;
                    else if (swap[i] == 2)
                        numRiffle--;
                }

                if (numToDo != 0 || numRiffle != 0)
                    Log2.LogNoteH(null);

                foreach (sbyte s in swap)
                {
                    if (s == 1)
                    {
                        // The parameters are crossed over: minRiffle and maxRiffle set the
                        // overhand depth, and numOverhand sets the riffle spread.
                        int num = RandomHelper.NextIntInRange(minRiffle, maxRiffle + 1);
                        OverhandShuffle(lc, num);
                    }
                    else if (s == 2)
                    {
                        RiffleShuffle(lc, numOverhand);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Do one overhand shuffle, recursively minus 1 each time. This gets repeated
        /// about 50 to 60 times in a real shuffle.
        /// </summary>
        static void OverhandShuffle(this CardBasicGroup lc, int numOH = 3)
        {
            // Gets a random number of cards at random.
            int liftLen;
            // Decks of 10 or more cards lift at least a third, so the packets that move are not
            // too small.
            if (lc.NumCards >= 10)
                liftLen = RandomHelper.NextIntInRange(lc.NumCards / 3, lc.NumCards);
            else
                liftLen = RandomHelper.NextIntInRange(1, lc.NumCards);

            CardBasicGroup lifted = new CardBasicGroup(lc.NumCards, "Lifted", false);
            for (int i = liftLen; i < lc.NumCards; i++)
                lifted.AddCard(in lc.AllCards[i], false);
            for (int i = lc.NumCards - 1; i >= liftLen; i--)
                lc.RemoveAt(i, true);

            // Each level recurses on the lifted packet with one less depth, so numOH of 3 gives
            // four nested lifts.
            if (numOH > 0)
                OverhandShuffle(lifted, numOH - 1);

            // Moves the remaining cards under the lifted packet, then puts the combined pile back
            // into lc, reversing the order of the packets.
            lifted.TryAddAll(lc);
            lc.Clear(true);
            lc.TryAddAll(lifted);
        }

        /// <summary>
        /// Do one riffle shuffle.
        /// </summary>
        static void RiffleShuffle(this CardBasicGroup lc, int maxChange = 3)
        {
            RiffleSpread rp;
            rp.Spread = maxChange;

            int len = lc.NumCards;

            // Cut near the middle. Gets better results.
            int cutPt = RandomHelper.NextIntInRange(lc.NumCards / 2 - rp.Spread - 1, lc.NumCards / 2 + rp.Spread + 1);
            // Keeps at least one card on each side. With 2 cards the clamp range is [1, 0], so the
            // result depends on MathUtil.Clamp.
            MathUtil.Clamp(ref cutPt, 1, lc.NumCards - 2);

            CardBasicGroup rightGrp = new CardBasicGroup(lc.NumCards, "Right", false);
            for (int i = cutPt; i < lc.NumCards; i++)
                rightGrp.AddCard(in lc.AllCards[i], false);
            for (int i = lc.NumCards - 1; i >= cutPt; i--)
                lc.RemoveAt(i, true);

            // leftGrp is built from lc before lc is cleared, so it must hold its own copy.
            CardBasicGroup leftGrp = new CardBasicGroup(lc, "Left", null);
            lc.Clear(true); // Clear it, as we're refilling it.

            // Randomness to which portion to pull out of.
            bool pullLeft = RandomHelper.NextCoinFlip();
            int lft = 0;
            int rgt = 0;

            // Min is the preferred number of cards to remove in a turn.
            if (rp.Spread < 1)
                rp.Spread = 1;

            // Arbitrary rule to have hands take turns, and on increment the number we'll take?
            int settleNum = GetSettleCount(ref rp);
            int settleCnt = 0;

            // Add the cards back onto the original group.
            for (int i = 0; i < len; i++)
            {
                // Plus randomness of both sides having incrementing "settle" counts to insure how many cards to take.

                if ((lft < leftGrp.NumCards) && (rgt < rightGrp.NumCards))
                {
                    if (settleCnt >= settleNum - 1)
                    {
                        pullLeft = !pullLeft;

                        int wasSettleNum = settleNum;
                        settleNum = GetSettleCount(ref rp);

                        settleCnt = 0;

                        int leftLeft = leftGrp.NumCards - lft;
                        int rightLeft = rightGrp.NumCards - rgt;

                        // When one half gets ahead by Spread or more cards, the turn either
                        // switches sides late in the pass or is cut to a single card.
                        if ((!pullLeft && (leftLeft >= (rightLeft + rp.Spread))) || (pullLeft && (rightLeft >= (leftLeft + rp.Spread))))
                        {
                            // If settlement gets out of whack make this it's turn.
                            if ((i >= len / 2) && (wasSettleNum < rp.Spread - 1))
                                pullLeft = !pullLeft;
                            else
                                settleNum = 1;
                        }
                    }
                    else
                        settleCnt++;
                }
                else if (lft < leftGrp.NumCards)
                    pullLeft = true;
                else
                    pullLeft = false;

                if (pullLeft)
                {
                    lc.AddCard(leftGrp.CardAt(lft), false);
                    lft++;
                }
                else
                {
                    lc.AddCard(rightGrp.CardAt(rgt), false);
                    rgt++;
                }
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Ensure all cards of a standard deck are present, logging if not.
        /// </summary>
        public static bool IsStandardDeck(this CardBasicGroup aa, bool logError = true, int? length = null)
        {
            if (aa == null)
            {
                Log2.LogNoteD(null);
                return false;
            }

            if (aa.HasNoCards())
            {
                if (logError)
                    Log2.LogStep("Group " + aa.Name + " has no cards.");
                return false;
            }

            // 51 cards are accepted only when length is 3, and then only the missing card at suit
            // 2, rank 2 is allowed.
            if (aa.NumCards != 52 && ((length == null) || length != 3 || aa.NumCards != 51))
            {
                if (logError)
                    Log2.LogStep($"Group {aa.Name} has {aa.NumCards} card(s).");
                return false;
            }

            for (sbyte suit = 0; suit <= 3; suit++)
                for (sbyte num = 1; num <= 13; num++)
                {
                    bool hasCard;
                    if (num == 1)
                        hasCard = aa.ContainsCard((Cards.Suit)suit, (Cards.Rank)1) || aa.ContainsCard((Cards.Suit)suit, (Cards.Rank)14);
                    else
                        hasCard = aa.ContainsCard((Cards.Suit)suit, (Cards.Rank)num);

                    if (!hasCard)
                    {
                        if (length == 3 && suit == 2 && num == 2)
                            continue;

                        if (logError)
                            Log2.LogStep($"Group {aa.Name} does not have {new CardBasic((Cards.Suit)suit, (Cards.Rank)num)}.");
                        return false;
                    }
                }

            return true;
        }

        /// <summary>
        /// Write out local group with a name.
        /// </summary>
        public static bool PrintWithLabel(this CardBasicGroup aa, string start, bool emptyNotFull = false)
        {
            if (aa == null)
            {
                Log2.LogNoteD(null);
                return false;
            }

            if (!aa.Validate())
                return false;

            if (emptyNotFull && aa.NumCards == 0)
                return true;

            string str;

            if (StringUtil.GotSomething(start) && StringUtil.GotSomething(aa.Name))
                str = $"{start}: {aa.Name} ({aa.NumCards}): ";
            else if (StringUtil.GotSomething(start))
                str = $"{start}: ({aa.NumCards}): ";
            else if (StringUtil.GotSomething(aa.Name))
                str = $"{aa.Name} ({aa.NumCards}): ";
            else
                str = $"({aa.NumCards}): ";

            for (int i = 0; i < aa.NumCards; i++)
            {
                str += aa.AllCards[i].ToString();
                if (i < aa.NumCards - 1)
                    str += " ";
            }

            Log2.LogProgress(str);
            return true;
        }

        #endregion
        #region Internal helpers

        // Returns how many cards to take in a turn.

        static int GetSettleCount(ref RiffleSpread conRP)
        {
            // Returns 1 to Spread cards per turn, and is forced to 1 with the NextChance(3) odds.
            int ret = RandomHelper.NextIntInRange(1, conRP.Spread + 1);

            // Mix it up, and sometimes blow out at 1
            if (RandomHelper.NextChance(3))
                ret = 1;

            return ret;
        }

        /// <summary>
        /// Held in a struct and passed by ref so GetSettleCount reads the current Spread without
        /// copying it.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct RiffleSpread
        {
            public int Spread;
        }

        #endregion
    }
}
