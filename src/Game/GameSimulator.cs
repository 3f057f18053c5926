/*
 * Runs whole games of Hearts by asking HeartsPlayer for each pass and play decision. SimulateGame
 * loops over hands, rotates the pass direction, and adds each hand's scores to running totals
 * until a seat reaches the game length. SimulateHand deals, passes, plays every trick and scores
 * one hand. Both methods share one GameInput object, which carries the leader between hands, and
 * the static logging flags, which SimulateGame sets before any hand runs. A null result from any
 * step aborts the game, and SimulateGame then returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardsCore;
using Utilities;

namespace Game
{
   internal class GameSimulator
   {
      // Simulation data.
      private static bool _verboseLogging;
      /// <summary>
      /// Copied into simData.debugPlayer before each card choice during trick play.
      /// </summary>
      private static sbyte? _verboseLoggingCulpritIndex;

      /// <summary>
      /// Pass-phase counterparts of the two fields above, copied into simData before pass cards are
      /// chosen.
      /// </summary>
      private static bool _verboseLoggingPass;
      private static sbyte? _verboseLoggingPassCulpritIndex;

      // Plays a game with the given number of players (passed in numPlayers parameter).
      public static short[] SimulateGame(
         sbyte                         numPlayers, 
         HeartsPlayer.PassRules        rulesData, 
         HeartsPlayer.PlayerOptions    matchData, 
         HeartsPlayer.PlayerInfo[]     playerData, 
         bool                          justStressGame = false, 
         bool                          completeAfterOneHand = false, 
         bool                          verboseLoggingOnPass = false,
         sbyte?                        verboseLoggingCulpritIndexOnPass = null,
         bool                          verboseLoggingOnPlay = false,
         sbyte?                        verboseLoggingCulpritIndexOnPlay = null)
      {
         // Only 3 or 4 seats are accepted; the pass-direction rotation below has a case for each
         // count.
         if (numPlayers < 3 || numPlayers > 4) { Log2.LogStep("Bad num players: " + numPlayers); return null; }
         if (rulesData == null || matchData == null) { Log2.LogNoteD(null); return null; }
         // A null playerData is allowed and filled in below, but a non-null array must have a slot
         // for every seat.
         if (playerData != null && playerData.Length < numPlayers)
         {
            Log2.LogStep("Not enough players: " + playerData?.Length);
            return null;
         }

         // These static flags are overwritten on every call, so they hold the settings of the most
         // recent game.
         _verboseLoggingPass = verboseLoggingOnPass;
         _verboseLoggingPassCulpritIndex = verboseLoggingCulpritIndexOnPass;

         _verboseLogging = verboseLoggingOnPlay;
         _verboseLoggingCulpritIndex = verboseLoggingCulpritIndexOnPlay;

         Log2.PerformanceTimer slowGoSimCtx = new Log2.PerformanceTimer(null);

         // If no player data, fake it with a name and a zero score.
         if (playerData == null)
         {
            playerData = new HeartsPlayer.PlayerInfo[numPlayers];
            for (int i = 0; i < numPlayers; i++)
            {
               playerData[i] = new HeartsPlayer.PlayerInfo() { name = "Player " + i, score = 0 };
            }
         }

         // One GameInput is reused for the whole game. SimulateHand replaces its deck, card groups
         // and trick history each hand but keeps leaderIndex, so the lead rotation carries over
         // between hands.
         var simData = new HeartsPlayer.GameInput
         {
            playerCount                      = numPlayers,
            leaderIndex                      = 0,
            startingPlayer                   = 0,
            passRules                        = rulesData,
            options                          = matchData,
            playerInfos                      = playerData,
            deck                             = null,
            hands                            = new CardAtomGroup[numPlayers],
            passedCards                      = new CardAtomGroup[numPlayers],
            playedCards                      = new CardAtomGroup[numPlayers],
            wonCards                         = new CardAtomGroup[numPlayers],
            scoreCards                       = new CardAtomGroup[numPlayers],
            trickHistory                     = new List<HeartsPlayer.TrickRecord>(),
            debugMode                        = true
         };
         // SimulateHand overwrites debugPlayer, verboseLog and debugMode before each pass and each
         // play, so these values only stand until then.
         simData.debugPlayer                 = null;
         simData.verboseLog                  = true;
         simData.resetPassing                = false;
         simData.resetHands                  = false;
         simData.resetOwnHand                = true;

         int handNum = 0;
         bool gameIsOver = false;
         short[] iGameScores = new short[numPlayers];
         PassDirection passDirection = PassDirection.Left;
         while (!gameIsOver)
         {
            // Simulate the hand.
            var iResultScores = SimulateHand(simData, numPlayers, handNum, justStressGame, passDirection);
            // A failed hand ends the game with null, and the scores already added from earlier
            // hands are discarded.
            if (iResultScores == null) { return null; }

            handNum++;

            // Update the game scores.
            for (sbyte i = 0; i < numPlayers; i++)
            {
               iGameScores[i] += iResultScores[i];
               if (!completeAfterOneHand && !justStressGame)
               {
                  LOG($"Game score for player {i} is {iGameScores[i]}.");
               }
               // Every seat's total is updated before the loop decides to stop. Example: with
               // gameLength 100 and totals of 98 and 104, both totals are recorded and the game
               // ends after this hand.
               if (iGameScores[i] >= simData.options.gameLength) { gameIsOver = true; }
            }

            #region Next pass direction
            //---------------------------------------
            switch (passDirection)
            {
               // With 4 seats the rotation is Left, Right, Across, Hold, then Left again; with 3
               // seats Across is skipped, giving Left, Right, Hold. Left and Across advance
               // through the default branch, which relies on the enum's numeric order (Left 0
               // becomes Right 1, Across 2 becomes Hold 3).
               case PassDirection.Hold:
                  passDirection = PassDirection.Left;
                  break;

               case PassDirection.Right:
                  passDirection = (numPlayers == 3 ? PassDirection.Hold : PassDirection.Across);
                  break;

               default:
                  passDirection++;
                  break;
            }
            //---------------------------------------
            #endregion

            // Decide if we loop.
            if (completeAfterOneHand | justStressGame) { gameIsOver = true; }
         }

         // Single-hand and stress runs skip the per-game log lines.
         if (!completeAfterOneHand && !justStressGame)
         {
            LOG("Game is over.");
         }

         slowGoSimCtx.ReportEnd(null);
         return iGameScores;
      }

      // Plays a single hand with the given number of players (passed in numPlayers parameter).
      private static short[] SimulateHand(
         HeartsPlayer.GameInput simData, 
         sbyte                  numPlayers, 
         int                    handNum, 
         bool                   justStressGame, 
         PassDirection          passDirection)
      {
         if (_verboseLoggingPass || _verboseLogging)
         {
            for (int i = 0; i < 3; i++) { LOG(""); }
            LOG($"Playing hand {handNum}...");
            LOG("");
         }

         #region Init history and clear cards
         //----------------------------------------------
         simData.deck = new CardAtomGroup((string)null);
         // A fresh deck is built and shuffled for every hand, so nothing from the previous deal
         // carries over.
         simData.deck.FillWithDeck(52, true);
         simData.deck.Shuffle(false, 0, false);

         // Integer division: if the deck holds 52 cards, 4 seats get 13 each, while 3 seats get 17
         // each and one card stays undealt in the deck.
         int numCards = simData.deck.NumCards / numPlayers;

         for (sbyte i = 0; i < numPlayers; i++)
         {
            simData.hands[i] = new CardAtomGroup("Hand" + i);
            simData.passedCards[i] = new CardAtomGroup("Pass" + i);
            simData.playedCards[i] = new CardAtomGroup("Play" + i);
            simData.wonCards[i] = new CardAtomGroup("Win" + i);
            simData.scoreCards[i] = new CardAtomGroup("Score" + i);
         }

         // Cards are dealt one at a time, round-robin from the end of the deck with seat 0 first;
         // running out of cards aborts the hand.
         for (int j = 0; j < numCards; j++)
         {
            for (sbyte i = 0; i < numPlayers; i++)
            {
               CardAtom card = simData.deck.RemoveLastCard(true);
               if (card == null)
               {
                  return null;
               }
               simData.hands[i].AddCard(card, false);
            }
         }
         //----------------------------------------------
         #endregion

         #region Pass cards if direction isn't hold
         //----------------------------------------------
         if (passDirection != PassDirection.Hold)
         {
            if (_verboseLoggingPass)
            {
               for (int i = 0; i < 3; i++) { LogPass(""); }
               LogPass($"Getting cards to pass ({passDirection})...");
               LogPass("");
            }

            // These are set on the shared simData before any HeartsPlayer is built from it for
            // passing, and the play loop sets them again later.
            simData.verboseLog = _verboseLoggingPass;
            simData.debugMode = _verboseLoggingPass;
            simData.debugPlayer = _verboseLoggingPassCulpritIndex;

            #region Set pass targets
            // Example with 4 seats: Left sends seat 3 to 0, Right sends seat 0 to 3, and Across
            // sends seat 3 to 5 - 4 = 1. On Hold this whole block is skipped, so the targets keep
            // their previous values.
            for (sbyte i = 0; i < numPlayers; i++)
            {
               var player = simData.playerInfos[i];
               if (passDirection == PassDirection.Left)
               {
                  player.passTarget = (sbyte)(i + 1);
                  if (player.passTarget >= numPlayers)
                  {
                     player.passTarget = 0;
                  }
               }
               else if (passDirection == PassDirection.Right)
               {
                  player.passTarget = (sbyte)(i - 1);
                  if (player.passTarget < 0)
                  {
                     player.passTarget = (sbyte)(numPlayers - 1);
                  }
               }
               else if (passDirection == PassDirection.Across)
               {
                  player.passTarget = (sbyte)(i + 2);
                  if (player.passTarget >= numPlayers)
                  {
                     player.passTarget -= numPlayers;
                  }
               }
            }
            #endregion

            #region Get cards to pass
            // All seats choose their pass cards before any card moves, so each player picks from
            // the hand as dealt and never sees the cards it will receive.
            for (sbyte i = 0; i < numPlayers; i++)
            {
               var passingPlayer = new HeartsPlayer(simData, HeartsPlayer.PlayerAction.PassCards, i);
               simData.passedCards[i] = passingPlayer.GetPassCards();
               if (simData.passedCards[i] == null) { return null; }
               if (_verboseLoggingPass)
               {
                  LogPass($"{simData.passedCards[i]}.");
               }
            }
            #endregion

            #region Remove passed cards from hands
            // Every passed card must still be in its owner's hand; a failed removal aborts the
            // hand.
            for (sbyte i = 0; i < numPlayers; i++)
            {
               foreach (var passCard in simData.passedCards[i].Cards)
               {
                  if (!simData.hands[i].RemoveCard(passCard))
                  {
                     return null;
                  }
               }
            }
            #endregion

            #region Add passed cards to target player
            // All removals finish before any cards are added, so a seat's incoming cards never mix
            // with its outgoing ones.
            for (sbyte i = 0; i < numPlayers; i++)
            {
               var target = simData.playerInfos[i].passTarget;
               if (target.HasValue)
               {
                  foreach (var passCard in simData.passedCards[i].Cards)
                  {
                     if (!simData.hands[target.Value].AddCard(passCard, true))
                     {
                        return null;
                     }
                  }
               }
               simData.passedCards[i].ClearCards();
            }
            if (_verboseLoggingPass)
            {
               LogPass("Hands after passing:");
               for (sbyte i = 0; i < numPlayers; i++)
               {
                  LogPass(simData.hands[i].ToSortedFacedString() ?? "");
               }
            }
            #endregion
         }
         //----------------------------------------------
         #endregion

         #region Init leader index
         //----------------------------------------------
         simData.trickHistory = new List<HeartsPlayer.TrickRecord>();

         // See who got the 2 of clubs after passing.
         if (simData.options.twoOfClubsStarts)
         {
            // The first seat holding the two of clubs leads. If no seat holds it, as can happen
            // with 3 seats where one card stays undealt, leaderIndex keeps its value from the
            // previous hand.
            for (sbyte i = 0; i < simData.playerCount; i++)
            {
               if (simData.hands[i].ContainsCard(Cards.Suit.Clubs, Cards.Rank.Two))
               {
                  simData.leaderIndex = i;
                  break;
               }
            }
         }
         else
         {
            // leaderIndex still holds the winner of the previous hand's last trick (0 on the first
            // hand), so the lead passes to the seat after that winner. Example: last winner 3 with
            // 4 seats gives 0.
            simData.leaderIndex = (sbyte)((simData.leaderIndex + 1) % simData.playerCount);
         }
         // startingPlayer is the seat whose turn it is; it begins at the leader and advances
         // through the trick.
         simData.startingPlayer = simData.leaderIndex;

         if (_verboseLogging)
         {
            LogPlay("Leader is: " + simData.leaderIndex);
            LogPlay("");
         }
         //----------------------------------------------
         #endregion

         #region Loop until the round is over
         var roundNum = 0;
         bool isRoundOver = false;
         while (!isRoundOver)
         {
            if (_verboseLogging)
            {
               LogPlay($"Playing round {roundNum}...");
            }

            #region All players play a card for the round
            // Each seat plays once in turn order from the leader. startingPlayer wraps modulo
            // playerCount, so after numPlayers steps it is back at the leader.
            for (sbyte i = 0; i < numPlayers; i++)
            {
               if (_verboseLogging)
               {
                  LogPlay($"    [{simData.startingPlayer}] Getting card to play...");
               }

               // These are reset before every card because the pass phase may have left them with
               // the pass-logging settings.
               simData.verboseLog = _verboseLogging;
               simData.debugMode = _verboseLogging;
               simData.debugPlayer = _verboseLoggingCulpritIndex;

               var playCard = new HeartsPlayer(simData, HeartsPlayer.PlayerAction.PlayCard, simData.startingPlayer).ChooseCardToPlay();
               if (playCard == null) { return null; }

               if (_verboseLogging)
               {
                  LogPlay($"    [{simData.startingPlayer}] Got card to play: {playCard}.");
               }

               // The card goes into the seat's played group before it leaves the hand; a false
               // from either call aborts the hand.
               if (!simData.playedCards[simData.startingPlayer].AddCard(playCard, true))
               {
                  return null;
               }
               if (!simData.hands[simData.startingPlayer].RemoveCard(playCard))
               {
                  return null;
               }
               simData.startingPlayer = (sbyte)((simData.startingPlayer + 1) % simData.playerCount);
            }
            #endregion

            #region Get round info
            // Get trump suit to verify winning card.
            Cards.Suit? trumpSuit = simData.playedCards[simData.leaderIndex]?.GetCardAt(0)?.Suit;
            // trumpSuit is the suit of the card the leader played, and only that suit can win the
            // trick. If the leader played nothing, the hand is aborted.
            if (!trumpSuit.HasValue)
            {
               Log2.LogStep("No trump suit.");
               return null;
            }

            // Starting from Unset, the loop keeps the highest rank in the led suit, and cards of
            // other suits never win. Example: the leader plays the 5 of clubs and the others play
            // the king of clubs, the ace of hearts and the 9 of clubs; the king wins.
            Cards.Rank roundRank = Cards.Rank.Unset;

            // Go through each play card to find the winning card.
            sbyte? winnerCardIndex = null;
            for (sbyte i = 0; i < numPlayers; i++)
            {
               var playCard = simData.playedCards[i].GetCardAt(0);
               if (playCard != null && playCard.Suit == trumpSuit && playCard.Rank > roundRank)
               {
                  winnerCardIndex = i;
                  roundRank = playCard.Rank;
               }
            }
            if (_verboseLogging)
            {
               LogPlay($"    Round winner: {winnerCardIndex} ({new CardAtom(trumpSuit.Value, roundRank)}).");
            }

            // Add round info based on winning card index.
            var roundInfo = new HeartsPlayer.TrickRecord()
            {
               leader = simData.leaderIndex,
               winner = winnerCardIndex.Value,
               cards = new CardAtomGroup((string)null),
            };
            // The trick record stores the cards in seat order starting at seat 0, not in play
            // order, and uses leader to say who started the trick.
            for (int i = 0; i < numPlayers; i++)
            {
               roundInfo.cards.AddCard(simData.playedCards[i].Cards[0], false);
            }
            simData.trickHistory.Add(roundInfo);

            // Move all play cards to the winnings card group for the given player.
            for (int i = 0; i < numPlayers; i++)
            {
               // Each seat's played group is emptied into the winner's won group, so the played
               // groups are clear for the next trick.
               var card = simData.playedCards[i].RemoveFirstCard(true);
               if (card == null)
               {
                  return null;
               }
               simData.wonCards[winnerCardIndex.Value].AddCard(card, false);
            }

            roundNum++;
            // The trick winner leads the next trick.
            simData.leaderIndex = winnerCardIndex.Value;
            simData.startingPlayer = simData.leaderIndex;
            // Every hand loses one card per trick, so when seat 0 has no cards left, every hand is
            // empty.
            if (!simData.hands[0].HasCards())
            {
               isRoundOver = true;
            }
            // Stress runs end the hand after a single trick.
            if (justStressGame) { isRoundOver = true; }
            #endregion
         }
         #endregion

         #region Get individual scores
         //----------------------------------------------
         var scores = new short[numPlayers];
         for (sbyte i = 0; i < numPlayers; i++)
         {
            var wonCards = simData.wonCards[i];
            var scoreCards = simData.scoreCards[i];

            // Get through all won cards.
            if (wonCards.NumCards > 0)
            {
               // Walks backward because RemoveCardAt shifts the later cards down. Only cards with
               // a positive point value move to scoreCards; the rest stay in wonCards.
               for (int j = wonCards.NumCards - 1; j >= 0; j--)
               {
                  short cardScore = HeartsPlayer.CardPointValue(wonCards.Cards[j], simData.options.extendedScoring);
                  if (cardScore > 0)
                  {
                     var card = wonCards.RemoveCardAt(j, true);
                     scoreCards.AddCard(card, false);
                     scores[i] += cardScore;
                  }
               }

               // Do this to sort the score cards for debugging.
               scoreCards.SortBySuit(false);

               if (_verboseLogging && scoreCards.HasCards())
               {
                  LogPlay(scoreCards.ToString());
               }
            }
         }
         //---------------------------------------------- 
         #endregion

         #region Check for the moon 
         //---------------------------------------------- 
         sbyte? gotTheMoon = null;
         // Exactly one seat with a positive total counts as shooting the moon. Every other seat is
         // given that total and the shooter drops to 0. Example: seat 2 takes 26 while the others
         // take 0, so seats 0, 1 and 3 get 26 each.
         if (scores.Count((i) => i > 0) == 1)
         {
            for (sbyte i = 0; i < numPlayers; i++)
            {
               if (scores[i] > 0) { gotTheMoon = i; break; }
            }
         }
         if (gotTheMoon != null)
         {
            if (_verboseLogging)
            {
               LogPlay($"Player {gotTheMoon} got the moon.");
            }
            for (sbyte i = 0; i < numPlayers; i++)
            {
               if (i != gotTheMoon) { scores[i] = scores[gotTheMoon.Value]; }
            }
            scores[gotTheMoon.Value] = 0;
         }
         //---------------------------------------------- 
         #endregion

         if (_verboseLogging)
         {
            for (sbyte i = 0; i < numPlayers; i++)
            {
               if (scores[i] > 0)
               {
                  LogPlay($"Score for player {i}: {scores[i]}.");
               }
            }
         }

         if (_verboseLogging)
         {
            if (justStressGame)
            {
               LogPlay("Round complete.");
            }
            else
            {
               LogPlay($"Hand {handNum} complete.");
            }
         }

         // The returned scores are this hand's points after the moon adjustment; SimulateGame adds
         // them to the running totals.
         return scores;
      }

      /// <summary>
      /// LOG prints when either flag is set, while LogPass and LogPlay each print only under their
      /// own phase's flag.
      /// </summary>
      private static void LOG(string text) { if (_verboseLoggingPass || _verboseLogging) { Log2.LogWarn("SIM> " + text); } }
      private static void LogPass(string text) { if (_verboseLoggingPass) { Log2.LogWarn("SIM> " + text); } }
      private static void LogPlay(string text) { if (_verboseLogging) { Log2.LogWarn("SIM> " + text); } }

      /// <summary>
      /// The numeric order matters because SimulateGame advances Left and Across with ++.
      /// </summary>
      private enum PassDirection : sbyte
      {
         Left = 0,
         Right = 1,
         Across = 2,
         Hold = 3,
      }
   }
}
