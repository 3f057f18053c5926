/*
 * Manages a player record's seat arrays, a fixed roster of computer players, and loading those
 * players' images. Validate checks PlayerCount and both cell arrays, and hands the record to
 * Randomize when any check fails. Randomize sets PlayerCount to 4 and rewrites the first five
 * cells of each array. FindPlayer looks up a roster entry by first name, and ConfigureSettings
 * needs that lookup to succeed before it fills HeuristicWeights. LoadPlayerImageByName turns a
 * name into a roster index and passes it to LoadPlayerImage, which builds the file path from the
 * entry's Code.
 */
using System.Collections.Generic;
using System.Linq;
using App.Widgets;

namespace Game
{
   public static class PlayerSetup
   {
      /// <summary>
      /// Used in Randomize as the single argument to TimeUtil.A for cells 0 to 2.
      /// </summary>
      public const int RollCeiling = 17;
      public const int ValueCeiling = 16;
      public const int SlotCeiling = 16;

      /// <summary>
      /// Sets PlayerCount to 4, then fills the three-seat array and then the four-seat array, so
      /// each array needs at least five elements. A null record is logged and left alone; a null
      /// array is logged and skipped while the other array is still filled.
      /// </summary>
      public static void Randomize(ref GameData.PlayerRecord record)
      {
         if (null == record)
         {
            Utilities.Log2.LogNoteD(null);
            return;
         } // end if

         record.PlayerCount = 4;
         for (int seats = 3; seats <= 4; seats++)
         {
            sbyte[] cells;
            if (3 == seats)
               cells = record.ThreePlayerCells;
            else
               cells = record.FourPlayerCells;

            if (null != cells)
            {
               cells[0] = (sbyte)Utilities.TimeUtil.A(RollCeiling, false);
               // Calls again until cell 1 differs from cell 0; for example, if both come back as
               // 5, the call repeats.
               do
               {
                  cells[1] = (sbyte)Utilities.TimeUtil.A(RollCeiling, false);
               }
               while (cells[1] == cells[0]);

               // Cell 2 must differ from both earlier cells, so cells 0 to 2 always end up
               // pairwise distinct.
               do
               {
                  cells[2] = (sbyte)Utilities.TimeUtil.A(RollCeiling, false);
               }
               while (cells[2] == cells[0] || cells[2] == cells[1]);

               // Cells 3 and 4 always get 8 and 9, whatever the draws were, and are not compared
               // with cells 0 to 2.
               cells[3] = 8;
               cells[4] = 9;
            }
            else
               Utilities.Log2.LogNoteR(null);
         } // end for each seat count
      }

      /// <summary>
      /// Hands the record to Randomize when PlayerCount is not 3 or 4, or when either array is all
      /// zeros or holds a negative value. A null record, or a null array, is logged and the record
      /// is left unchanged.
      /// </summary>
      public static void Validate(ref GameData.PlayerRecord record)
      {
         if (null == record)
         {
            Utilities.Log2.LogNoteD(null);
            return;
         } // end if

         if (null == record.ThreePlayerCells || null == record.FourPlayerCells)
         {
            Utilities.Log2.LogNoteR(null);
            return;
         } // end if

         bool reset = false;
         if (3 != record.PlayerCount && 4 != record.PlayerCount)
         {
            Utilities.Log2.LogStep("Bad number players: " + record.PlayerCount.ToString());
            // The array checks are skipped after this, because Randomize regenerates both arrays
            // anyway.
            record.PlayerCount = 4;
            reset = true;
         } // end if

         if (!reset)
         {
            for (int seats = 3; seats <= 4; seats++)
            {
               sbyte[] cells;
               if (3 == seats)
                  cells = record.ThreePlayerCells;
               else
                  cells = record.FourPlayerCells;

               // An array such as {0,0,0,0,0} gives hasNonZero false and triggers the reset.
               bool hasNonZero = cells.Where((u) => 0 != u).Any();
               bool hasNegative = cells.Where((u) => 0 > u).Any();

               if (!hasNonZero)
               {
                  Utilities.Log2.LogStep(string.Format("({0}) Players have zero values.", record.PlayerCount));
                  reset = true;
               } // end if

               if (hasNegative)
               {
                  Utilities.Log2.LogStep(string.Format("({0}) Players have bad values.", record.PlayerCount));
                  reset = true;
               } // end if
            } // end for
         } // end if

         // One failing array is enough to regenerate both arrays.
         if (reset)
            Randomize(ref record);
      }

      /// <summary>
      /// Name and Country are read-only aliases for FirstName and CountryCode.
      /// </summary>
      public class PlayerInfo
      {
         public string FirstName, LastName, CountryCode;
         /// <summary>
         /// Becomes the image file name in LoadPlayerImage.
         /// </summary>
         public char Code;
         public sbyte Rank, Tier, Weight;
         public string Name => FirstName;
         public string Country => CountryCode;

         public PlayerInfo(char code, string firstName, string lastName, string countryCode, sbyte rank, sbyte tier, sbyte weight)
         {
            Code = code;
            FirstName = firstName;
            LastName = lastName;
            CountryCode = countryCode;
            Rank = rank;
            Tier = tier;
            Weight = weight;
         }
      }

      /// <summary>
      /// Holds seventeen entries, listed by Rank from 5 down to 3, all with Tier 1; an entry's
      /// position is the index LoadPlayerImage expects.
      /// </summary>
      public static readonly PlayerInfo[] PlayerRoster = new PlayerInfo[]
      {
         new PlayerInfo ('q', "David", "McLean", "AU", 5, 1, 5),
         new PlayerInfo ('c', "Gabriela", "Pereira", "BR", 5, 1, 6),
         new PlayerInfo ('a', "Judy", "Smith", "GB", 5, 1, 4),
         new PlayerInfo ('v', "Pierre", "LaCroix", "FR", 5, 1, 5),
         new PlayerInfo ('x', "Scott", "Wright", "US", 5, 1, 3),
         new PlayerInfo ('k', "Aishling", "Flannigan", "IE", 4, 1, 6),
         new PlayerInfo ('i', "Hunter", "Johnson", "CA", 4, 1, 3),
         new PlayerInfo ('b', "Klaus", "Lindner", "DE", 4, 1, 2),
         new PlayerInfo ('g', "Knut", "Fijal", "SE", 4, 1, 3),
         new PlayerInfo ('t', "Luc", "Bosteels", "BE", 4, 1, 4),
         new PlayerInfo ('y', "Miguel", "Costa", "PT", 4, 1, 7),
         new PlayerInfo ('h', "Susan", "Jordan", "US", 4, 1, 5),
         new PlayerInfo ('e', "Charlie", "Cooper", "GB", 3, 1, 4),
         new PlayerInfo ('n', "Fumiko", "Takehiko", "JP", 3, 1, 2),
         new PlayerInfo ('s', "Maria", "Rodriguez", "CO", 3, 1, 6),
         new PlayerInfo ('f', "Stefani", "Palloni", "IT", 3, 1, 7),
         new PlayerInfo ('l', "Terry", "Fergusson", "G3", 3, 1, 5)
      };

      /// <summary>
      /// Returns null when StringUtil.A(name) is true, or when ListUtil.B on the first-name matches
      /// gives anything other than 1; otherwise returns the first match.
      /// </summary>
      public static PlayerInfo FindPlayer(string name)
      {
         if (Utilities.StringUtil.A(name))
         {
            Utilities.Log2.LogNoteD(null);
            return null;
         } // end if

         List<PlayerInfo> matches = PlayerRoster.Where((o) => Utilities.StringUtil.A(o.FirstName, name)).ToList();

         if (Utilities.ListUtil.B(matches, false) != 1)
         {
            Utilities.Log2.LogStep("Cannot find comp player: " + name);
            return null;
         } // end if

         return matches[0];
      }

      /// <summary>
      /// Returns false, leaving weights untouched, when FindPlayer fails; the values written do not
      /// depend on which player was found.
      /// </summary>
      public static bool ConfigureSettings(string name, ref HeuristicWeights weights)
      {
         if (null == FindPlayer(name))
            return false;

         // Every field except ShootHeartsHigh is taken from TimeUtil.A with a pair of bounds;
         // ShootHeartsHigh is fixed at 10.
         weights.PlayHigh = (sbyte)Utilities.TimeUtil.A(4, 7, false);
         weights.PassAllHigh = (sbyte)Utilities.TimeUtil.A(1, 5, false);
         weights.PlayFirstHigh = (sbyte)Utilities.TimeUtil.A(7, 11, false);
         weights.DumpPointCards = (sbyte)Utilities.TimeUtil.A(7, 11, false);
         weights.ShootHeartsHigh = 10;
         weights.DumpQueenHigh = (sbyte)Utilities.TimeUtil.A(3, 7, false);
         weights.DumpQueenWeight = (sbyte)Utilities.TimeUtil.A(7, 11, false);
         weights.StartRoundSafe = (sbyte)Utilities.TimeUtil.A(0, 3, false);
         // The second call is made only when the first result is 2 and TimeUtil.A(2) is true.
         if (2 == weights.StartRoundSafe && Utilities.TimeUtil.A(2))
            weights.StartRoundSafe = (sbyte)Utilities.TimeUtil.A(0, 2, false);

         return true;
      }

      /// <summary>
      /// Writes 3, 2, 1, 0, 0 into the first five Scores, so Scores needs at least five elements; a
      /// null board is logged and skipped.
      /// </summary>
      public static void ResetRanking(ref GameData.BoardState board)
      {
         if (null == board)
         {
            Utilities.Log2.LogNoteD(null);
            return;
         } // end if

         board.Scores[0] = 3;
         board.Scores[1] = 2;
         board.Scores[2] = 1;
         board.Scores[3] = 0;
         board.Scores[4] = 0;
      }

      /// <summary>
      /// index must be a valid PlayerRoster position, because it is used without a range check.
      /// </summary>
      public static bool LoadPlayerImage(int index, Texture texture)
      {
         if (null == texture)
         {
            Utilities.Log2.LogStep("No tex.");
            return false;
         } // end if

         // If G() is true, the call is logged and E() runs before the new load.
         if (texture.G())
         {
            Utilities.Log2.LogCritical("Warning: Texture was already loaded.");
            texture.E();
         } // end if

         // For index 0, whose Code is 'q', the path is PeopleFolderPath followed by "/q.png".
         string path = ResourcePaths.PeopleFolderPath + "/" + PlayerSetup.PlayerRoster[index].Code.ToString() + ".png";

         // On failure this returns false at once, and the coordinate step below is skipped.
         if (!texture.A(path, true, Texture.RenderPass.BMS))
            return false;

         texture.A(Utilities.FileTexCoords.a(new Engine.TexCoords(true)), false);

         return true;
      }

      /// <summary>
      /// Takes the first roster entry whose first name matches; unlike FindPlayer, it does not
      /// require the match to be the only one.
      /// </summary>
      public static bool LoadPlayerImageByName(string name, Texture texture)
      {
         int found = -1;
         for (int i = 0; i < PlayerSetup.PlayerRoster.Length; i++)
            if (Utilities.StringUtil.A(PlayerSetup.PlayerRoster[i].FirstName, name))
            {
               found = i;
               break;
            } // end if

         if (0 > found)
         {
            Utilities.Log2.LogStep("Player not found: " + name);
            return false;
         } // end if

         // Load that thing.
         return LoadPlayerImage(found, texture);
      }
   }
}
