/*
 * Extension methods that test single cards. Each one logs through Log2 and returns false when the
 * card is null. Otherwise it checks the card's suit or exact identity. A point card is any heart
 * or the queen of spades.
 */
using CardsCore;
using Utilities;

namespace Game
{
   public static class CardAtomExtensions
   {
      public static bool IsHeart(this CardAtom e)
      {
         if (e == null) { Log2.LogNoteD(null); return false; }
         return e.Suit == Cards.Suit.Hearts;
      }

      public static bool IsSpade(this CardAtom e)
      {
         if (e == null) { Log2.LogNoteD(null); return false; }
         return e.Suit == Cards.Suit.Spades;
      }

      public static bool IsQueenOfSpades(this CardAtom e)
      {
         if (e == null) { Log2.LogNoteD(null); return false; }
         return e.Matches(Cards.Suit.Spades, Cards.Rank.Queen);
      }

      public static bool IsPointCard(this CardAtom e)
      {
         if (e == null) { Log2.LogNoteD(null); return false; }
         return e.IsHeart() || e.IsQueenOfSpades();
      }
   }
}
