/*
 * Extension helpers for CardAtomGroup that accept a null group. Counting goes through CountCards,
 * which returns 0 for null, and IsEmpty, HasCards, CountCardsAsSByte and the filters all build on
 * that. Each filter returns a new group and copies in the matching cards with AddCard(card,
 * false). FilterAboveCardAtom chains the suit filter and then the rank filter. The rank queries
 * scan the first NumCards cards and return null when the group is null or no card qualifies.
 */
using CardsCore;

namespace Account
{
    public static class CardGroupExtensions
    {
        // This will count the cards in a CardAtomGroup even if it is null.
        public static int CountCards(this CardAtomGroup aa, bool ab = false)
        {
            if (aa == null)
            {
                // ab only decides whether a null group gets logged. CountCards defaults ab to
                // false, but IsEmpty and HasCards default it to true, so calls through those two
                // log a null group.
                if (ab == true)
                {
                    Utilities.Log2.LogNoteF(null);
                }
                return 0;
            }
            else
            {
                return aa.NumCards;
            }
        }

        // This will count the cards in a CardAtomGroup even if it is null.
        public static sbyte CountCardsAsSByte(this CardAtomGroup aa, bool ab = false)
        {
            var numCards = aa.CountCards(ab);
            // A count above 127 cannot fit in sbyte. For example, 200 cards fail this test, are
            // logged, and come back as 0, the same value as an empty group. A null aa gives 0
            // here, so the else branch never calls GetNamePrefix on null.
            if (numCards <= sbyte.MaxValue)
            {
                return (sbyte)numCards;
            }
            else
            {
                Utilities.Log2.LogStep(aa.GetNamePrefix() + string.Format("Too many cards ({0}).", numCards));
                return 0;
            }
        }
        
        // returns true if empty or null
        public static bool IsEmpty(this CardAtomGroup aa, bool ab = true)
        {
            return aa.CountCards(ab) <= 0;
        }

        // returns true if not empty
        public static bool HasCards(this CardAtomGroup aa, bool ab = true)
        {
            return aa.CountCards(ab) > 0;
        }

        public static CardAtomGroup FilterBySuit(this CardAtomGroup aa, Cards.Suit ab, string ac = null)
        {
            CardAtomGroup result = new CardAtomGroup(ac);
            // IsEmpty logs a null aa and also stops the loop below from reading NumCards on null.
            // The caller still gets a new empty group named by ac.
            if (aa.IsEmpty() == true)
            {
                return result;
            }
            for (int i = 0; i < aa.NumCards; i++)
            {
                if (aa.Cards[i].Suit == ab)
                {
                    result.AddCard(aa.Cards[i], false);
                }
            }
            return result;
        }

        public static CardAtomGroup FilterRankAbove(this CardAtomGroup aa, Cards.Rank ab, string ac = null)
        {
            CardAtomGroup result = new CardAtomGroup(ac);
            if (aa.IsEmpty() == true)
            {
                return result;
            }
            for (int i = 0; i < aa.NumCards; i++)
            {
                // The comparison is strict and uses the enum's ordering, so a card with the same
                // rank as ab is left out.
                if (aa.Cards[i].Rank > ab)
                {
                    result.AddCard(aa.Cards[i], false);
                }
            }
            return result;
        }

        public static CardAtomGroup FilterRankBelow(this CardAtomGroup aa, Cards.Rank ab, string ac = null)
        {
            CardAtomGroup result = new CardAtomGroup(ac);
            if (aa.IsEmpty() == true)
            {
                return result;
            }
            for (int i = 0; i < aa.NumCards; i++)
            {
                // The comparison is strict here too, so a card whose rank equals ab is not
                // included.
                if (aa.Cards[i].Rank < ab)
                {
                    result.AddCard(aa.Cards[i], false);
                }
            }
            return result;
        }

        public static CardAtomGroup FilterAboveCardAtom(this CardAtomGroup aa, CardAtom ab, string ac = null)
        {
            if (aa != null && ab != null)
            {
                // The result keeps cards of ab's suit whose rank is strictly higher. For example,
                // with ab as ten of hearts, a group of nine of hearts, queen of hearts and king of
                // spades gives only the queen of hearts.
                return (FilterRankAbove(FilterBySuit(aa, ab.Suit), ab.Rank));
            }
            else
            {
                Utilities.Log2.LogNoteD(null);
                return new CardAtomGroup(ac);
            }
        }

        // This will find the maximum rank in a group of cards.
        public static Cards.Rank? GetHighestRank(this CardAtomGroup aa)
        {
            if (aa == null)
            {
                Utilities.Log2.LogNoteD(null);
                return null;
            }
            // The value starts as null, so an empty but non-null group also returns null, without
            // the log call. For example, ranks 5, K and 2 go 5, then K, and K stays as the result.
            Cards.Rank? result = null;
            for (int i = 0; i < aa.NumCards; i++)
            {
                if (result == null || aa.Cards[i].Rank > result)
                {
                    result = aa.Cards[i].Rank;
                }
            }
            return result;
        }

        // This will find the minimum rank in a group of cards.
        public static Cards.Rank? GetLowestRank(this CardAtomGroup aa)
        {
            if (aa == null)
            {
                Utilities.Log2.LogNoteD(null);
                return null;
            }
            Cards.Rank? result = null;
            for (int i = 0; i < aa.NumCards; i++)
            {
                // The first card always sets the result through the null test, and later cards
                // replace it only when their rank is lower.
                if (result == null || aa.Cards[i].Rank < result)
                {
                    result = aa.Cards[i].Rank;
                }
            }
            return result;
        }

        public static Cards.Rank? GetHighestRankOfSuit(this CardAtomGroup aa, Cards.Suit ab)
        {
            if (aa == null)
            {
                Utilities.Log2.LogNoteD(null);
                return null;
            }
            Cards.Rank? result = null;
            for (int i = 0; i < aa.NumCards; i++)
            {
                // Cards of other suits are skipped. If the group holds no card of suit ab, the
                // result is null even though the group has cards.
                if (aa.Cards[i].Suit == ab)
                {
                    if (result == null || aa.Cards[i].Rank > result)
                    {
                        result = aa.Cards[i].Rank;
                    }
                }
            }
            return result;
        }


    }
}
