/*
 * Extension methods that query a card group. Each one logs through Log2 when the group is null,
 * then returns false, or null in the case of PickCard. The suit and point-card checks scan the
 * cards up to NumCards and stop at the first match. HasPointCard reuses the single-card
 * IsPointCard test.
 */
using CardsCore;
using Utilities;

namespace Game
{
   public static class CardAtomGroupExtensions
   {
      public static bool HasQueenOfSpades(this CardAtomGroup e)
      {
         if (e == null) { Log2.LogNoteD(null); return false; }
         return e.ContainsCard(Cards.Suit.Spades, Cards.Rank.Queen);
      }

      public static bool HasKingOrAceOfSpades(this CardAtomGroup e)
      {
         if (e == null) { Log2.LogNoteD(null); return false; }
         if (e.ContainsCard(Cards.Suit.Spades, Cards.Rank.King)) { return true; }
         if (e.ContainsCard(Cards.Suit.Spades, Cards.Rank.AceHigh)) { return true; }
         return false;
      }

      public static bool HasHeart(this CardAtomGroup e)
      {
         if (e == null) { Log2.LogNoteD(null); return false; }
         for (int i = 0; i < e.NumCards; i++)
         {
            if (e.Cards[i].Suit == Cards.Suit.Hearts) { return true; }
         }
         return false;
      }

      public static bool HasPointCard(this CardAtomGroup e)
      {
         if (e == null) { Log2.LogNoteD(null); return false; }
         for (int i = 0; i < e.NumCards; i++)
         {
            var card = e.Cards[i];
            if (card.IsPointCard()) { return true; }
         }
         return false;
      }

      public static CardAtom PickCard(this CardAtomGroup e, sbyte firstSortIndex)
      {
         if (e == null) { Log2.LogNoteD(null); return null; }

         // firstSortIndex selects which card is picked: 0 draws a random one, 1 takes the first,
         // and any other value, including negatives, takes the last.
         if (firstSortIndex == 0) return e.DrawRandomCard();
         if (firstSortIndex == 1) return e.GetFirstCard();
         return e.GetLastCard();
      }
   }
}
