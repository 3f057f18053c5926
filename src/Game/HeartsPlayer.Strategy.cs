/*
 * Picks a card to play, the cards to pass and a score direction for one Hearts seat, working from
 * the snapshot Setup copied into fields. A play request goes through ChooseCardToPlay, which
 * rebuilds the per-suit groups. GetPlayCard then refreshes trick state through UpdateTrickState,
 * fills validCards from the follow and first-trick rules, and hands over to ChooseCard. ChooseCard
 * asks ShouldShoot whether this seat is running all the points, records shooter facts in fields,
 * and dispatches to one lead, follow or discard routine for the chosen plan. Those routines share
 * mySuits, unseenBySuit, validCards and currentTrick and often re-sort or trim them in place, so
 * which card sits at Cards[0] depends on the last sort made. Passing runs through GetPassCards and
 * the shoot score choice through ChooseScoreDirection, on the same fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Account;
using App.Core;
using CardsCore;
using Utilities;
using static CardsCore.Cards;

namespace Game {
  public partial class HeartsPlayer {
    #region Play Card Getters

    public CardAtom ChooseCardToPlay() {
      // Entry point for a play request. It returns null when the requested action was not
      // PlayCard, when the hand is empty, or when no card could be chosen, so callers must be
      // ready for null.
      if (action != PlayerAction.PlayCard) {
        Log2.LogStep("Bad action.");
        return null;
      }

      // Builds mySuits first. UpdateTrickState inside GetPlayCard refuses to run while mySuits is
      // null, and every strategy routine reads these groups.
      UpdateSuitLists();

      if (hands[player].IsEmpty()) {
        Log2.LogStep("No cards in hand");
        return null;
      }

      CardAtom lPlayCard = GetPlayCard();
      if (DebugSettings.A()) {
        // The fallback below only runs when validCards has cards; a missing card is then
        // replaced by a random valid one.
        if (validCards?.HasCards() ?? false) {
          if ((lPlayCard == null) || !validCards.ContainsCard(lPlayCard)) {
            if (lPlayCard == null) {
              Log2.LogStep("No play card");
            } else {
              // An illegal card is not swapped for another: the method gives up and returns null.
              // Only a null card falls through to the random substitute below.
              Log2.LogStep("Trying to play an invalid card: " + lPlayCard);
              return null;
            }

            // Sorted low-first before the random index is taken, so RandomIndex in mode 1 yields
            // the lowest valid card and in mode 2 the highest.
            validCards.SortByRank(false);
            int lToUse = RandomIndex(validCards.NumCards);
            Log2.LogStep("Playing a valid card instead: " + validCards.Cards[lToUse]);
            lPlayCard = validCards.Cards[lToUse];
          }
        }
      }

      if (lPlayCard == null) {
        Log2.LogStep("Could not get card to play.");
        return null;
      }

      if (logging) {
        Log2.LogVerbose("-------------------------------------------------------------");
      }

      return lPlayCard;
    }

    private CardAtom GetPlayCard()
    {
      // Refreshes trick state, fills a fresh validCards group with every legal card, then returns
      // ChooseCard's pick. Returns null when trick state cannot be built or a follower finds no
      // usable leader card. validCards stays in a field, and later routines read it and sometimes
      // trim it.
      if (!UpdateTrickState()) {
        return null;
      }

      validCards = new CardAtomGroup("Valid");
      CardAtomGroup lMyHand = hands[player];

      // Leading: each card starts legal and is rejected only by one of the two rules below.
      if (player == leader) {
        if (verbose) {
          Log2.LogWarn("Leading");
        }

        for (int v = 0; v < lMyHand.NumCards; v++) {
          bool lValid = true;

          // Before hearts are broken, a penalty card is legal only when the whole hand is penalty
          // cards. A penalty card is any heart, or the queen of spades when queenIsPoint is set. A
          // single non-penalty card anywhere in hand makes it illegal.
          if (!heartsBroken && IsPenaltyCard(lMyHand.Cards[v])) {
            for (int w = 0; w < lMyHand.NumCards; w++) {
              if (!IsPenaltyCard(lMyHand.Cards[w])) {
                lValid = false;
                break;
              }
            }
          }

          // On the first trick, when points are barred there, a point card (per IsPointCard) is
          // legal only if every card in hand is a point card.
          if (lValid && !pointsOnFirstTrick && (tricksPlayed == 0) && CardAtomExtensions.IsPointCard(lMyHand.Cards[v])) {
            lValid = true;
            for (int w = 0; w < lMyHand.NumCards; w++) {
              if (!CardAtomExtensions.IsPointCard(lMyHand.Cards[w])) {
                if (verbose) {
                  Log2.LogWarn("   Cannot play point card " + lMyHand.Cards[v]);
                }
                lValid = false;
                break;
              }
            }
          }

          if (lValid) {
            validCards.AddCard(lMyHand.Cards[v], false);
          }
        }
      } else {
        // Following needs a leader seat in range and a card played by that seat. If either is
        // missing, the whole request returns null.
        if ((leader < 0) || (leader >= numPlayers)) {
          Log2.LogStep("No leader (" + leader + "," + numPlayers + ")");
          return null;
        }

        if (playedCards[leader].NumCards < 1) {
          Log2.LogStep("No leaders card (" + leader + "," + playedCards[leader].NumCards + ")");
          return null;
        }

        // The leader's first played card is copied into the leadCard field, which DiscardOffSuit
        // reads later.
        leadCard = new CardAtom(playedCards[leader].Cards[0]);

        if (verbose) {
          Log2.LogWarn($"Not leading [{leadCard} lead by player {leader}]");
        }

        // Holding the led suit limits the legal cards to that suit alone.
        if (mySuits[(int)leadCard.Suit].NumCards > 0) {
          if (verbose) {
            Log2.LogWarn("   Must play suit card as have " + mySuits[(int)leadCard.Suit].NumCards + " "
                           + leadCard.Suit);
          }
          for (int v = 0; v < lMyHand.NumCards; v++) {
            if (lMyHand.Cards[v].Suit == leadCard.Suit) {
              validCards.AddCard(lMyHand.Cards[v], false);
            }
          }
        } else {
          // Void in the led suit, any card may be thrown. The one exception is the first trick
          // with points barred: a heart or the queen of spades is illegal while the hand holds any
          // other card. This test checks hearts and the queen directly rather than calling
          // IsPointCard as the leading branch does.
          for (int v = 0; v < lMyHand.NumCards; v++) {
            bool lValid = true;

            if (!pointsOnFirstTrick && (tricksPlayed == 0)) {
              if (CardAtomExtensions.IsHeart(lMyHand.Cards[v]) || CardAtomExtensions.IsQueenOfSpades(lMyHand.Cards[v])) {
                lValid = true;
                for (int w = 0; w < lMyHand.NumCards; w++) {
                  if ((lMyHand.Cards[w].Suit != Suit.Hearts) 
                        && (!CardAtomExtensions.IsQueenOfSpades(lMyHand.Cards[w]))) {
                    if (verbose) {
                      Log2.LogWarn("   Cannot play point card " + lMyHand.Cards[v]);
                    }
                    lValid = false;
                    break;
                  }
                }
              }
            }

            if (lValid) {
              validCards.AddCard(lMyHand.Cards[v], false);
            }
          }
        }
      }

      // Club Twos.
      if (twoOfClubsStarts && lMyHand.ContainsCard(Suit.Clubs, Rank.Two)) {
        // Whenever twoOfClubsStarts is set and the hand holds the two of clubs, that card is
        // returned here. This skips ChooseCard and does not consult validCards.
        if (verbose) {
          Log2.LogWarn("   Playing " + Card.C(Suit.Clubs, Rank.Two));
        }
        return new CardAtom(Suit.Clubs, Rank.Two);
      }

      return ChooseCard();
    }

    private CardAtom ChooseCard()
    {
      // Rebuilds mySuits from the hand, so groups that earlier steps re-sorted or trimmed start
      // fresh.
      UpdateSuitLists();

      bool lShooting = false;
      sbyte lShootType = -1;
      // A shoot is only considered while no other player has taken a point. Any positive
      // ShouldShoot code turns it on, and that code goes on to FollowSuitShooting, which treats 7
      // specially.
      if (onlyMyPoints) {
        lShootType = ShouldShoot();
        if (lShootType > 0) {
          lShooting = true;
        }
      }
      shooters = FindShooters(true);

      shootPossible = ShootStillPossible();

      sbyte? lWinner = TrickWinner();
      shooterWinningTrick = false;
      // shooterWinningTrick is true when the first listed shooter currently holds the highest card
      // of the led suit.
      if ((shooters?.Count > 0) && (lWinner == shooters[0].player)) {
        shooterWinningTrick = true;
      }

      shooterPlayedBehind = false;
      // shooterPlayedBehind is true when the shooter has already played to this trick and is not
      // winning it. A card thrown now therefore cannot be taken by the shooter's card.
      if ((shooters?.Count > 0) && HasPlayed(shooters[0].player) && (TrickWinner() != shooters[0].player)) {
        shooterPlayedBehind = true;
      }

      // This stop answer only feeds the log line. The routines call ShouldStopShooter again
      // themselves. The fields set above must be in place before any routine below runs, since
      // FollowSuit and DiscardOffSuit read them.
      bool lStopShoot = ShouldStopShooter(out bool _);
      if (logging && (shooters?.Count >= 1)) {
        Log2.LogWarn("Shooter: " + shooters[0].player + "   Points: " + shooters[0].points + "   Stop:" + BoolFormatter.B(lStopShoot));
      }

      // A lone legal card is returned before either the shooting or the normal routines are tried.
      if (validCards.NumCards == 1) {
        if (verbose) {
          Log2.LogWarn("   Playing only valid card: " + validCards.Cards[0]);
        }
        return validCards.Cards[0];
      }

      // Shooting.
      if (lShooting) {
        // Opening Trick.
        if (cardsInTrick == 0) {
          return OpenTrickShooting();
        }

        // Followers.
        if (mySuits[(int)currentTrick.Cards[0].Suit].NumCards > 0) {
          // Following is decided by whether mySuits holds the suit of the trick's first card. A
          // void hand goes to the discard routine instead.
          return FollowSuitShooting(lShootType);
        }

        return DiscardShooting();
      }

      // Not shooting.

      // Opening Trick.
      if (cardsInTrick == 0) {
        return OpenTrick();
      }

      // Followers.
      if (mySuits[(int)currentTrick.Cards[0].Suit].NumCards > 0) {
        return FollowSuit();
      }

      return DiscardOffSuit();
    }

    // Should we try to shoot?
    private sbyte ShouldShoot()
    {
      // Returns 0 to decline a shoot, or a positive code that names the reason. 2 means this seat
      // already holds 13 points (64 with extended scoring). 3 means queen with short spades but
      // longer minors. 7 means leading a hand with no middling or low cards. 4 means no check
      // objected. The checks run in a fixed order and the first match returns.
      if (verbose) {
        Log2.LogWarn("Should try to shoot?");
      }

      // Under the standard rule, and unless this seat is low, a shoot is refused if it would push
      // any other player to gameLength. Example: gameLength 100 and shootPoints 26 with an
      // opponent on 80 gives 106, so 0 is returned.
      if ((shootRule == ShootRule.Standard) && !standings[player].isLow) {
        for (int v = 0; v < numPlayers; v++) {
          if ((v != player) && ((standings[v].score + shootPoints) >= gameLength)) {
            if (verbose) {
              Log2.LogWarn("Not shooting as not would cause the game to end.");
            }
            return 0;
          }
        }
      }

      // When the trick already carries points, this seat must be able to beat the trick's best
      // card of the led suit. Our led-suit group is sorted high-first, so Cards[0] is our best;
      // being void in the suit also refuses.
      if ((currentTrick.NumCards >= 1) && (TrickPoints(currentTrick) > 0)) {
        CardAtom lCheck = currentTrick.GetHighestOfSuit(leadSuit);
        CardAtomGroup lSuit = mySuits[(int)leadSuit];
        lSuit.SortByRank(true);

        if ((lSuit.NumCards <= 0) || (lSuit.Cards[0].Rank < lCheck.Rank)) {
          if (verbose) {
            Log2.LogWarn("Not shooting as cannot win current trick");
          }

          return 0;
        }
      }

      // Counts the suits IsRunnable accepts. With none of them, the shoot is refused a few checks
      // later.
      int lNumRunnableSuits = 0;
      int lEntries = 0;
      for (sbyte v = 0; v < 4; v++) {
        if (IsRunnable((Suit)v)) {
          lNumRunnableSuits++;
        }

        lEntries += WinnableTricks((Suit)v);
      }

      // Ace of Hearts
      if (shootNeedsAceOfHearts && (myHearts.NumCards > 1) && !myHearts.ContainsCard(Suit.Hearts, Rank.AceHigh)
           && unseenHearts.ContainsCard(Suit.Hearts, Rank.AceHigh)) {
        // Reached when the shootNeedsAceOfHearts tendency is on, more than one heart is held, none
        // of them is the ace, and the ace sits in another hand.
        if (verbose) {
          Log2.LogWarn("Not shooting as have hearts but not the Ace");
        }

        return 0;
      }

      if (lNumRunnableSuits == 0) {
        if (verbose) {
          Log2.LogWarn("Not shooting as have no runnable suits");
        }

        return 0;
      }

      // Once this seat, as the only point taker so far, holds 13 points (64 with extended
      // scoring), code 2 skips all remaining checks.
      if (!extendedScoring && (pointsTaken[player] >= 13)) {
        if (verbose) {
          Log2.LogWarn("Shooting(2) as have " + pointsTaken[player] + " points");
        }

        return 2;
      }

      if (extendedScoring && (pointsTaken[player] >= 64)) {
        if (verbose) {
          Log2.LogWarn("Shooting(2) as have " + pointsTaken[player] + " points");
        }

        return 2;
      }

      // This needs spades in hand but not the queen of spades.
      if (mySpades.HasCards() && !CardAtomGroupExtensions.HasQueenOfSpades(mySpades)) {
        // FilterRankAbove picks the unseen spades over the jack and our spades over the queen.
        // When the unseen ones exceed ours by more than one, the shoot is refused. Example: queen,
        // king and ace all unseen against no king or ace of ours gives 3 > 1.
        int lHighUnseenSpades = CardGroupExtensions.FilterRankAbove(unseenSpades, Rank.Jack, null).NumCards; 
        int lHighSpades = CardGroupExtensions.FilterRankAbove(mySpades, Rank.Queen, null).NumCards;
        if (lHighUnseenSpades > (lHighSpades + 1)) {
          if (verbose) {
            Log2.LogWarn("Not shooting as probably will not win QS.");
          }
          return 0;
        }
      }

      // Holding the queen with fewer than four spades but more than two clubs and more than two
      // diamonds gives code 3.
      if (CardAtomGroupExtensions.HasQueenOfSpades(mySpades) && (mySpades.NumCards < 4) && (myClubs.NumCards > 2) && (myDiamonds.NumCards > 2)) {
        if (verbose) {
          Log2.LogWarn("Shooting(3) as have QS, few spades and enough diamonds and clubs");
        }

        return 3;
      }

      // Code 7 is only possible when leading an empty trick and IsShootable accepts the hand.
      if ((currentTrick.NumCards == 0) && IsShootable()) {
        if (verbose) {
          Log2.LogWarn("Shooting(7) as have exit problem");
        }

        return 7;
      }

      // Hearts that can be neither ducked nor run stop the shoot.
      if ((myHearts.NumCards > 0) && !IsDuckable(Suit.Hearts) && !IsRunnable(Suit.Hearts)) {
        if (verbose) {
          Log2.LogWarn("Not shooting as hearts are not duckable and not runnable.");
        }

        return 0;
      }

      // When following, every held club or diamond suit needs an entry per HasEntry. A held suit
      // without one refuses the shoot.
      if (currentTrick.NumCards > 0) {
        if ((myClubs.NumCards > 0) && !HasEntry(myClubs)) {
          if (verbose) {
            Log2.LogWarn("Not shooting as no entry card in clubs");
          }

          return 0;
        }

        if ((myDiamonds.NumCards > 0) && !HasEntry(myDiamonds)) {
          if (verbose) {
            Log2.LogWarn("Not shooting as no entry card in diamonds");
          }

          return 0;
        }
      }

      int lPossNotAreDuckable = 0;
      for (int v = 1; v < 4; v++) {
        if (!IsDuckable((Suit)v)) {
          lPossNotAreDuckable++;
        }
      }
      if (verbose) {
        Log2.LogWarn(lPossNotAreDuckable + " suit(s) (not hearts) are not duckable");
      }

      if (verbose) {
        Log2.LogWarn("Shooting(4) as seems like a good idea");
      }

      return 4;
    }

    private CardAtom OpenTrick()
    {
      // Chooses a lead when not shooting by trying a fixed list of plans and returning the first
      // that fits. The plans are: a hearts-only hand, leading the queen into higher spades, the
      // bonus card, flushing the queen, a safe high spade, a low minor, a low heart, then exit,
      // one-below and safe suits. After those come fallbacks that favour the most beatable card.
      // Several steps sort or trim mySuits, unseenBySuit and their aliases in place, and later
      // steps see those orders and removals.
      if (verbose) {
        Log2.LogWarn("OpenTrickAdvanced");
      }

      CardAtomGroup lMyHand = hands[player];

      // A hand of only hearts. The top heart is led when nothing beats it, only this seat has
      // points and hearts are runnable; otherwise the lowest heart is led. Both sorts act on the
      // hand group itself.
      if (lMyHand.NumCards == myHearts.NumCards) {
        if (verbose) {
          Log2.LogWarn("   Only have hearts");
        }

        lMyHand.SortByRank(true);
        CardAtom lHighest = lMyHand.Cards[0];

        if (IsWinner(lHighest) && onlyMyPoints && IsRunnable(Suit.Hearts)) {
          if (verbose) {
            Log2.LogWarn("   Playing a winning heart: " + lMyHand.Cards[0]);
          }

          return lMyHand.Cards[0];
        }

        lMyHand.SortByRank(false);
        if (verbose) {
          Log2.LogWarn("   Playing our lowest heart: " + lMyHand.Cards[0]);
        }

        return lMyHand.Cards[0];
      }

      // Leads the queen of spades when at least one spade is unseen and every unseen spade
      // outranks it. Anyone following in spades must then play the king or ace.
      if (CardAtomGroupExtensions.HasQueenOfSpades(validCards) && (unseenSpades.NumCards > 0)
           && (unseenSpades.NumCards == CountUnseenHigher(Suit.Spades, Rank.Queen))) {
        if (verbose) {
          Log2.LogWarn("   Playing the queen of spades");
        }

        return new CardAtom(Suit.Spades, Rank.Queen);
      }

      // The bonus card is led once no unseen card of its suit is higher.
      if ((bonusCard != null) && lMyHand.ContainsCard(bonusCard) && CountUnseenHigher(bonusCard) == 0) {
        if (verbose) {
          Log2.LogWarn("   Playing the bonus card");
        }

        return bonusCard;
      }

      // On a RandomBool, with the queen still unseen, tries to flush it with our highest spade
      // below the queen. This goes ahead when we hold no king or ace, when one spade is unseen, or
      // when our low spades at least match unseen spades per possible holder. That last test uses
      // integer division: 6 unseen over 3 holders needs 2. A single low spade is not led by this
      // step.
      if (RandomBool() && (mySpades.NumCards > 0) && CardAtomGroupExtensions.HasQueenOfSpades(unseenSpades)) {
        CardAtomGroup lWins = Filter(mySpades, CardFilter.BelowQueen);

        if (lWins.NumCards > 0) {
          CardAtomGroup lTopSpades = Filter(mySpades, CardFilter.AceOrKing);

          sbyte lSpadePlayers = CountPlayersWithSuit(Suit.Spades);
          int lOtherSpades = unseenSpades.NumCards;

          if (lTopSpades.NumCards == 0 || lOtherSpades == 1 
               || (lWins.NumCards >= (lOtherSpades / lSpadePlayers))) {
            if (lWins.NumCards > 1) {
              lWins.SortByRank(true);

              if (verbose) {
                Log2.LogWarn("   Flushing out the queen of spades with: " + lWins.Cards[0]);
              }

              return lWins.Cards[0];
            }
          }
        }
      }

      // After the queen has fallen, the highest of highSpades (spades above ten) is led, but only
      // when every other player may still hold spades.
      if (queenPlayed && (mySpades.NumCards > 0) && (unseenSpades.NumCards > 0) && highSpades.NumCards > 0
           && (CountPlayersWithSuit(Suit.Spades) == (numPlayers - 1))) {
        highSpades.SortByRank(true);

        if (verbose) {
          Log2.LogWarn("   Playing a safe spade: " + highSpades.Cards[0]);
        }

        return highSpades.Cards[0];
      }

      // Picks the lower minor by SuitLowness: clubs when its value is positive and above diamonds,
      // else diamonds when its value is positive. A tie where neither is positive leaves no suit.
      Suit? lLowestMinorSuit = null;
      int lCluLen = SuitLowness(Suit.Clubs);
      int lDiaLen = SuitLowness(Suit.Diamonds);

      if ((lCluLen > 0) && (lCluLen > lDiaLen)) {
        lLowestMinorSuit = Suit.Clubs;
      } else if (lDiaLen > 0) {
        lLowestMinorSuit = Suit.Diamonds;
      }
      if (lLowestMinorSuit != null) {
        CardAtomGroup lSuitCards = mySuits[(int)lLowestMinorSuit.Value];
        lSuitCards.SortByRank(true);

        CardAtomGroup lPossCards = unseenBySuit[(int)lLowestMinorSuit.Value];
        // The minor is led when some points are already outside the unseen pool. It is also led
        // when our queen is not poorly protected, more than numPlayers + 2 of the suit are unseen,
        // and every other player may follow. lSuitCards is high-first, so index 0 is our top card
        // of the suit.
        if (!AllPointsUnseen() || (!QueenPoorlyProtected() && (lPossCards.NumCards > (numPlayers + 2))
                      && (CountPlayersWithSuit(lLowestMinorSuit.Value) == (numPlayers - 1)))) {
          int index = 0;

          // Get best card to play for this suit...
          if (bonusCard != null && IsHighDiamond(lSuitCards.Cards[0])) {
            // With a bonus card in play and our top card a diamond of jack or higher, index starts
            // at -1, meaning play nothing. It becomes 0 when the bonus card is ours and
            // unbeatable, is unseen but unbeatable, or is neither ours nor unseen while our top
            // card differs. Otherwise it becomes the first card below the jack, and stays -1 if
            // every card is a high diamond.
            index = -1;
            if (lSuitCards.Cards[0].Matches(bonusCard) && CountUnseenHigher(bonusCard) == 0) {
              index = 0;

            } else if (unseen.ContainsCard(bonusCard) && CountUnseenHigher(bonusCard) == 0) {
              index = 0;

            } else if (!unseen.ContainsCard(bonusCard) && !lSuitCards.Cards[0].Matches(bonusCard)) {
              index = 0;

            } else {
              for (int i = 0; i < lSuitCards.NumCards; i++) {
                if (!IsHighDiamond(lSuitCards.Cards[i])) {
                  index = i;
                  break;
                }
              }
            }
          }

          // Play the card.
          if (index >= 0 && CountPlayersWithSuit(lSuitCards.Cards[index].Suit) == (numPlayers - 1)) {
            if (verbose) {
              Log2.LogWarn("   Leading most unprotected minor card: " 
                              + lSuitCards.Cards[index]);
            }

            return lSuitCards.Cards[index];
          }
        }
      }

      // Once hearts are broken, our lowest heart is led if it sits below every unseen heart, so
      // any heart played on it beats it.
      if (heartsBroken && (myHearts.NumCards > 0) && (unseenHearts.NumCards > 0)) {
        myHearts.SortByRank(false);
        unseenHearts.SortByRank(false);
        if (myHearts.Cards[0].Rank < unseenHearts.Cards[0].Rank) {
          if (verbose) {
            Log2.LogWarn("   Spreading some hearts around: " + myHearts.Cards[0]);
          }
          return myHearts.Cards[0];
        }
      }

      // (a) Exit Cards
      CardAtomGroup lExitSuits = new CardAtomGroup("ExitSuits");
      // Each qualifying suit becomes one marker card (the suit plus an ace) in lExitSuits; only
      // the marker's suit is read later. A suit qualifies when we hold a card below every unseen
      // card of it. Calling ExitCards here also sorts each suit's mySuits group low-first whenever
      // that suit has unseen cards.
      for (sbyte v = 0; v < 4; v++) {
        if (ExitCards((Suit)v).NumCards > 0) {
          bool lSafe = true;

          // If can't do much with hearts until end, don't play them here.
          if (v == 0 && !heartsBroken) {
            lSafe = false;
          }

          // Don't play spades if can't make use of them later.
          if (v == 1 && !CanLeadSpades()) {
            lSafe = false;
          }

          if (lSafe) {
            lExitSuits.AddCard((Suit)v, Rank.AceHigh, false);
          }
        }
      }

      // (b) Below Cards
      CardAtomGroup lBelowSuits = new CardAtomGroup("OneBelowSuits");
      // OneBelowCards keeps the hand cards that have exactly one unseen lower card and at least
      // one unseen higher card of the same suit.
      CardAtomGroup lOneBelowCards = OneBelowCards(lMyHand);
      for (sbyte v = 0; v < 4; v++) {
        if (OfSuit(lOneBelowCards, (Suit)v).NumCards > 0) {
          bool lSafe = true;

          if (v == 0 && !heartsBroken) {
            lSafe = false;
          }

          if (v == 1 && !CanLeadSpades()) {
            lSafe = false;
          }

          // With 4 players this rejects a suit when at most one other player may still hold it,
          // because 3 minus the number of holders is then at least 2.
          if ((numPlayers - 1 - CountPlayersWithSuit((Suit)v)) >= (numPlayers - 2)) {
            lSafe = false;
          }

          if (lSafe) {
            lBelowSuits.AddCard((Suit)v, Rank.AceHigh, false);
          }
        }
      }

      // (c) Safe Cards
      CardAtomGroup lSafeSuits = new CardAtomGroup("SafeSuits");
      // Safe suits are those in which SafeCards finds at least one card, under the same heart and
      // spade limits.
      for (sbyte v = 0; v < 4; v++) {
        if (SafeCards((Suit)v).NumCards > 0) {
          bool lSafe = true;

          if (v == 0 && !heartsBroken) {
            lSafe = false;
          }

          if (v == 1 && !CanLeadSpades()) {
            lSafe = false;
          }

          if (lSafe) {
            lSafeSuits.AddCard((Suit)v, Rank.AceHigh, false);
          }
        }
      }

      // Exit suits are preferred only while the queen of spades is unseen. Each marker group is
      // ordered by configured rank in randomMode 0. Otherwise it is ordered by rank, high-first in
      // mode 2 and low-first in mode 1.
      if (CardAtomGroupExtensions.HasQueenOfSpades(unseen) && (lExitSuits.NumCards > 0)) {
        if (randomMode == 0) {
          lExitSuits.SortByConfiguredRank();
        } else {
          lExitSuits.SortByRank(randomMode == 2);
        }

        // mySuits[suit].Cards[0] is that suit's lowest card. ExitCards sorted every suit with
        // unseen cards low-first, and each suit chosen in these three loops has unseen cards.
        for (int v = 0; v < lExitSuits.NumCards; v++) {
          if (lExitSuits.Cards[v].Suit != Suit.Spades || CanLeadSpades()) {
            if (verbose) {
              Log2.LogWarn("   Playing an exit card: " 
                              + mySuits[(int)lExitSuits.Cards[v].Suit].Cards[0]);
            }
            return mySuits[(int)lExitSuits.Cards[v].Suit].Cards[0];
          }
        }
      }

      // One-below suits come next, then safe suits, with the same ordering rule. In each case the
      // lowest card of the first leadable suit is led.
      if (lBelowSuits.NumCards > 0) {
        if (randomMode == 0) {
          lBelowSuits.SortByConfiguredRank();
        } else {
          lBelowSuits.SortByRank(randomMode == 2);
        }
        for (int v = 0; v < lBelowSuits.NumCards; v++) {
          Suit lSuit = lBelowSuits.Cards[v].Suit;
          if (lSuit != Suit.Spades || CanLeadSpades()) {
            if (verbose) {
              Log2.LogWarn("   Playing a below card: " 
                              + mySuits[(int)lSuit].Cards[0]);
            }

            return mySuits[(int)lSuit].Cards[0];
          }
        }
      }

      if (lSafeSuits.NumCards > 0) {
        if (randomMode == 0) {
          lSafeSuits.SortByConfiguredRank();
        } else {
          lSafeSuits.SortByRank(randomMode == 2);
        }
        for (int v = 0; v < lSafeSuits.NumCards; v++) {
          Suit lSuit = lSafeSuits.Cards[v].Suit;
          if (lSuit != Suit.Spades || CanLeadSpades()) {
            if (verbose) {
              Log2.LogWarn("   Playing a safe card: " 
                              + mySuits[(int)lSuit].Cards[0]);
            }

            return mySuits[(int)lSuit].Cards[0];
          }
        }
      }

      // Easily beaten card.
      int lMostHigher = 0;
      // Among leadable suits, finds the lowest card with the most unseen higher cards, skipping
      // the bonus card when the suit holds another card. Ties keep the earlier suit, and a card
      // with no unseen higher card is never chosen. RemoveCard trims the shared mySuits group for
      // the rest of this call.
      CardAtom lLCard = null;
      for (sbyte v = 0; v < 4; v++) {
        if (mySuits[v].NumCards > 0) {
          bool lHFlag = true;
          if ((v == 0) && !heartsBroken) {
            lHFlag = false;
          }
          if ((v == 1) && !CanLeadSpades()) {
            lHFlag = false;
          }
          if (lHFlag) {
            CardAtom lCard = mySuits[v].Cards[0];
            if (bonusCard != null && mySuits[v].ContainsCard(bonusCard) && mySuits[v].NumCards > 1) {
              mySuits[v].RemoveCard(bonusCard);
              lCard = mySuits[v].Cards[0];
            }
            int lNewHigher = CountUnseenHigher(lCard);
            if (lNewHigher > lMostHigher) {
              lMostHigher = lNewHigher;
              lLCard = lCard;
            }
          }
        }
      }
      if (lLCard != null) {
        if (verbose) {
          Log2.LogWarn("   Playing an easily beaten card: " + lLCard);
        }

        return lLCard;
      }

      // Reasonably high card.
      int lBestRank = 0;
      // Picks, across suits, the highest card of rank six or above that has more than three unseen
      // higher cards; unbroken hearts are skipped. The bonus card is again taken out of its
      // mySuits group when the suit holds another card.
      lLCard = null;
      for (sbyte v = 0; v < 4; v++) {
        if ((bonusCard != null) && mySuits[v].ContainsCard(bonusCard) && (mySuits[v].NumCards > 1)) {
          mySuits[v].RemoveCard(bonusCard);
        }
        if (mySuits[v].NumCards <= 0) {
          continue;
        }
        if (v == 0 && !heartsBroken) {
          continue;
        }

        CardAtomGroup lLows = Filter(mySuits[v], CardFilter.Low);
        for (int u = 0; u < mySuits[v].NumCards; u++) {
          CardAtom lNewCard = mySuits[v].Cards[u];
          if (!lLows.ContainsCard(lNewCard) && (CountUnseenHigher(lNewCard) > 3)
               && ((int)lNewCard.Rank > lBestRank)) {
            lBestRank = (int)lNewCard.Rank;
            lLCard = lNewCard;
          }
        }
      }
      if (lLCard != null) {
        if (verbose) {
          Log2.LogWarn("   No queen so playing a reasonably high card: " + lLCard);
        }

        return lLCard;
      }

      // Suit fallbacks follow in turn: diamonds, clubs, broken hearts, then spades. Each leads our
      // lowest card of the suit when it ranks below the highest unseen card. The spade step never
      // leads the king or the queen.
      if (myDiamonds.NumCards > 0 && unseenDiamonds.NumCards > 0) {
        if ((bonusCard != null) && myDiamonds.ContainsCard(bonusCard) && (myDiamonds.NumCards > 1)) {
          myDiamonds.RemoveCard(bonusCard);
        }

        myDiamonds.SortByRank(false);
        unseenDiamonds.SortByRank(true);
        if (myDiamonds.Cards[0].Rank < unseenDiamonds.Cards[0].Rank) {
          if (verbose) {
            Log2.LogWarn("   Playing a diamond that can be beaten: " + myDiamonds.Cards[0]);
          }

          return myDiamonds.Cards[0];
        }
      }

      if (myClubs.NumCards > 0 && unseenClubs.NumCards > 0) {
        myClubs.SortByRank(false);
        unseenClubs.SortByRank(true);
        if (myClubs.Cards[0].Rank < unseenClubs.Cards[0].Rank) {
          if (verbose) {
            Log2.LogWarn("   Playing a club that can be beaten: " + myClubs.Cards[0]);
          }

          return myClubs.Cards[0];
        }
      }

      if (heartsBroken && myHearts.NumCards > 0 && unseenHearts.NumCards > 0) {
        myHearts.SortByRank(false);
        unseenHearts.SortByRank(true);
        if (myHearts.Cards[0].Rank < unseenHearts.Cards[0].Rank) {
          if (verbose) {
            Log2.LogWarn("   Playing a heart that can be beaten: " + myHearts.Cards[0]);
          }

          return myHearts.Cards[0];
        }
      }

      if (mySpades.NumCards > 0 && unseenSpades.NumCards > 0) {
        mySpades.SortByRank(false);
        unseenSpades.SortByRank(true);
        if (mySpades.Cards[0].Rank < unseenSpades.Cards[0].Rank && 
              !mySpades.Cards[0].Matches(Suit.Spades, Rank.King) && 
              !CardAtomExtensions.IsQueenOfSpades(mySpades.Cards[0])) {
          if (verbose) {
            Log2.LogWarn("   Playing a spade that can be beaten: " + mySpades.Cards[0]);
          }

          return mySpades.Cards[0];
        }
      }

      if (myHearts.NumCards > 0) {
        // With hearts in hand, leads a club or diamond that every other player may follow and that
        // some unseen card beats. Filter keeps the hand's order, so the first such card in hand
        // order is led. The unseenBySuit groups are re-sorted high-first here.
        CardAtomGroup lCandidateCards = Filter(lMyHand, CardFilter.Minors);
        if (lCandidateCards.NumCards > 0) {
          for (int u = 0; u < lCandidateCards.NumCards; u++) {
            if (CountPlayersWithSuit(lCandidateCards.Cards[u].Suit) == (numPlayers - 1)) {
              CardAtomGroup lOthers = unseenBySuit[(int)lCandidateCards.Cards[u].Suit];
              lOthers.SortByRank(true);

              bool lSafe = true;
              if (lOthers.NumCards == 0) {
                lSafe = false;
              }
              if (lSafe && lOthers.Cards[0].Rank < lCandidateCards.Cards[u].Rank) {
                lSafe = false;
              }

              if (lSafe) {
                if (verbose) {
                  Log2.LogWarn("   Have hearts - playing a minor card: " 
                                  + lCandidateCards.Cards[u]);
                }

                return lCandidateCards.Cards[u];
              }
            }
          }
        }
      }

      // Holding the queen along with other spades, leads the first spade in mySpades' current
      // order, or the second one when the first is the queen.
      if (CardAtomGroupExtensions.HasQueenOfSpades(lMyHand) && mySpades.NumCards > 1) {
        CardAtom lCandCard = mySpades.Cards[0];
        if (mySpades.Cards[0].Rank == Rank.Queen) {
          lCandCard = mySpades.Cards[1];
        }

        if (verbose) {
          Log2.LogWarn("   Have QS - playing a different spade: " + lCandCard);
        }
        return lCandCard;
      }

      // Last scored choice over validCards. Each card scores 10 × (unseen higher − unseen lower)
      // in its suit, and the queen loses 50 more when any lower spade is unseen. The first card
      // with the top score wins. Example: 4 higher and 1 lower give 30.
      int lBestIndex = -1;
      int lBestScore = 0;

      for (int t = 0; t < validCards.NumCards; t++) {
        CardAtom lCard = validCards.A(t);
        int lHighs = CardGroupExtensions.FilterRankAbove(unseenBySuit[(int)lCard.Suit], lCard.Rank, null).NumCards;
        int lLows = CardGroupExtensions.FilterRankBelow(unseenBySuit[(int)lCard.Suit], lCard.Rank, null).NumCards;
        int lScore = lHighs * 10 - lLows * 10;
        if (CardAtomExtensions.IsQueenOfSpades(lCard) && (lLows > 0)) {
          lScore -= 50;
        }
        if (verbose) {
          Log2.LogWarn($"      [ losing card {lCard}: {lScore} ]");
        }

        if ((lBestIndex < 0) || (lScore > lBestScore)) {
          lBestIndex = t;
          lBestScore = lScore;
        }
      }

      if (lBestIndex >= 0) {
        if (verbose) {
          Log2.LogWarn($"   Playing best losing card: {validCards.Cards[lBestIndex]}");
        }
        return validCards.Cards[lBestIndex];
      }

      validCards.SortByRank(false);

      int lRndIdx = RandomBetween(0, validCards.NumCards - 1);
      if (verbose) {
        Log2.LogWarn($"   Playing a valid card: {validCards.Cards[lRndIdx]} ({validCards.CardsToString()})");
      }
      return validCards.Cards[lRndIdx];
    }

    private CardAtom FollowSuit()
    {
      // Chooses a card when following suit without a shoot. The first matching plan returns. In
      // order, the plans are: win an already-won trick cheaply, spade plays around the queen, take
      // the queen away from a shooter, heart rules, a first-trick grab, bonus-card takes, ducking
      // a safe suit, closing a trick, a high card in a long suit, then the highest or lowest
      // losing card. lLeadSuit is the shared mySuits group, so its sorts and RemoveCard calls
      // carry into later steps.
      if (logging) {
        Log2.LogWarn("FollowSuitAdvanced");
      }

      CardAtomGroup lMyHand = hands[player];
      CardAtomGroup lLeadSuit = mySuits[(int)leadSuit];
      // Low-first, so Cards[0] is our lowest and Cards[NumCards - 1] our highest card of the led
      // suit.
      lLeadSuit.SortByRank(false);
      CardAtom lHighestPlayed = currentTrick.GetHighestOfSuit(leadSuit);
      OfSuit(currentTrick, leadSuit).SortByRank(true);

      // The unseen cards of the led suit, sorted high-first.
      CardAtomGroup lLeadSuitU = OfSuit(unseen, leadSuit);
      lLeadSuitU.SortByRank(true);

      // Complete a Trick
      if (lLeadSuit.Cards[0].Rank > lHighestPlayed.Rank) {
        // Our lowest card already tops the trick, so any card we play beats what is down. The
        // trick is certain when no card of the suit is unseen, when our lowest beats the best
        // unseen card, or when we are last to play.
        if ((lLeadSuitU.NumCards == 0) || 
             (lLeadSuit.Cards[0].Rank > lLeadSuitU.Cards[0].Rank) || 
             (currentTrick.NumCards == (numPlayers - 1))) {

          if (verbose) {
            Log2.LogWarn("   I am going to win this trick in any event");
          }

          // The queen is taken out of the candidates when other cards remain. If it is our only
          // card, or the trick already holds it, this plan is dropped and later plans decide.
          bool lCanPassQueen = true;
          if (CardAtomGroupExtensions.HasQueenOfSpades(lLeadSuit)) {
            if (lLeadSuit.NumCards > 1) {
              lLeadSuit.RemoveCard(Suit.Spades, Rank.Queen);
            } else {
              lCanPassQueen = false;
            }
          }

          if (CardAtomGroupExtensions.HasQueenOfSpades(currentTrick)) {
            lCanPassQueen = false;
          }

          if (lCanPassQueen) {
            // Wins with the bonus card when we hold it. Under extended scoring on a heart lead it
            // wins with our lowest heart; otherwise with our highest card of the suit.
            if ((bonusCard != null) && lLeadSuit.ContainsCard(bonusCard)) {
              if (verbose) {
                Log2.LogWarn("   Winning the trick with the bonus card");
              }

              return bonusCard;
            } else if (extendedScoring && leadSuit == Suit.Hearts) {
              if (verbose) {
                Log2.LogWarn("   Winning the trick with my lowest heart, the " + lLeadSuit.Cards[0]);
              }

              return lLeadSuit.Cards[0];
            } else {
              if (verbose) {
                Log2.LogWarn("   Winning the trick with the " + lLeadSuit.Cards[lLeadSuit.NumCards - 1]);
              }

              return lLeadSuit.Cards[lLeadSuit.NumCards - 1];
            }
          }
        }
      }

      // Dump Queen.
      if (leadSuit == Suit.Spades && (CardAtomGroupExtensions.HasQueenOfSpades(unseen) || CardAtomGroupExtensions.HasQueenOfSpades(mySpades))) {
        // Spade lead while the queen is unseen or ours; this block returns in every path. Holding
        // the queen, it tries in order: our lowest spade when a shooter we should stop will take
        // the trick; the queen onto a king or ace already down; a king or ace when we are
        // predicted to win and are not stopping a shooter; our top spade when the queen is our
        // lowest spade; finally our highest spade below the queen.
        if (CardAtomGroupExtensions.HasQueenOfSpades(mySpades) && CardAtomGroupExtensions.HasQueenOfSpades(validCards)) {
          if (ShooterWillTakeTrick() && ShouldStopShooter(out bool _)) {
            mySpades.SortByRank(false);

            if (verbose) {
              Log2.LogWarn($"   Dumping the lowest spade (as someone shooting): {mySpades.Cards[0]}");
            }
            return mySpades.Cards[0];
          }

          if (CardAtomGroupExtensions.HasKingOrAceOfSpades(currentTrick)) {
            // A null answer from ShouldDumpQueen dumps the queen as well. Only an explicit false
            // keeps it.
            if (ShouldDumpQueen(out bool _) != false) {
              if (verbose) {
                Log2.LogWarn("   Dumping the queen of spades");
              }
              return new CardAtom(Suit.Spades, Rank.Queen);
            }
          }

          if (PredictTrickWinner(out bool _) == player && CardAtomGroupExtensions.HasKingOrAceOfSpades(validCards) && !ShouldStopShooter(out bool _)) {
            CardAtom lInterest = CardAtomGroupExtensions.PickCard(
                CardGroupExtensions.FilterRankAbove(CardGroupExtensions.FilterBySuit(validCards, Suit.Spades, null), Rank.Queen, null),
                randomMode);
            if (verbose) {
              Log2.LogWarn($"   Playing the AS or KS as going to win anyways: {lInterest}");
            }
            return lInterest;
          }

          mySpades.SortByRank(false);

          // mySpades is low-first, so a queen at Cards[0] means no lower spade is held. The top
          // spade is then played, unless it is the queen itself and ShouldDumpQueen answers false.
          if (CardAtomExtensions.IsQueenOfSpades(mySpades.Cards[0]) && validCards.ContainsCard(mySpades.Cards[mySpades.NumCards - 1])) {
            CardAtom lHighSpade = mySpades.Cards[mySpades.NumCards - 1];

            // Otherwise will fall to the spade below the queen.
            if (!CardAtomExtensions.IsQueenOfSpades(lHighSpade) || (ShouldDumpQueen(out bool _) != false)) {
              if (verbose) {
                Log2.LogWarn("   Dumping the higest spade (could be Queen): " + lHighSpade);
              }
              return lHighSpade;
            }
          }

          CardAtomGroup lLowSpades = Filter(mySpades, CardFilter.BelowQueen);
          lLowSpades.SortByRank(true);
          if (verbose) {
            Log2.LogWarn($"   Dumping a high spade under the queen: {lLowSpades.Cards[0]}");
          }
          return lLowSpades.Cards[0];
        }

        // Without the queen but holding the king or ace, the high card is kept against a shooter
        // while the queen is unseen and fewer than 8 hearts are unseen. Otherwise, when we play
        // last and the trick has no queen, our highest spade is played.
        if (lMyHand.ContainsCard(Suit.Spades, Rank.King) || lMyHand.ContainsCard(Suit.Spades, Rank.AceHigh)) {
          mySpades.SortByRank(true);
          if ((FindShooters(true) != null) && ShouldStopShooter(out bool _) && 
               CardAtomGroupExtensions.HasQueenOfSpades(unseen) && (unseenHearts.NumCards < 8)) {
            if (verbose) {
              Log2.LogWarn("Keeping KS/AS to stop shooter");
            }
          } else if ((currentTrick.NumCards == (numPlayers - 1)) && !CardAtomGroupExtensions.HasQueenOfSpades(currentTrick)) {
            if (verbose) {
              Log2.LogWarn($"   Playing a safe King or Ace of spades: {mySpades.Cards[0]}");
            }
            return mySpades.Cards[0];
          }

          if (QueenIsGone()) {
            if (verbose) {
              Log2.LogWarn(
                  $"   Queen played so playing a low spade: {mySpades.Cards[mySpades.NumCards - 1]}");
            }

            return mySpades.Cards[mySpades.NumCards - 1];
          }

          // Low-first again. If even our lowest spade is king or higher, we hold only kings and
          // aces and the highest goes; otherwise our highest spade below the king goes.
          mySpades.SortByRank(false);

          if (mySpades.Cards[0].Rank >= Rank.King) {
            if (verbose) {
              Log2.LogWarn(
                  $"   We are forced to play a high spade: {mySpades.Cards[mySpades.NumCards - 1]}");
            }

            return mySpades.Cards[mySpades.NumCards - 1];
          }

          CardAtomGroup lSpades = Filter(mySpades, CardFilter.BelowKing);
          lSpades.SortByRank(true);
          if (verbose) {
            Log2.LogWarn($"   Playing a high card under king of spades: {lSpades.Cards[0]}");
          }

          return lSpades.Cards[0];
        }

        // No queen, king or ace of spades in hand, so our highest spade is played.
        mySpades.SortByRank(true);

        if (verbose) {
          Log2.LogWarn($"   Playing a high spade: {mySpades.Cards[0]}");
        }
        return mySpades.Cards[0];
      }

      // Dump Ace/King
      if (leadSuit == Suit.Spades && CardAtomGroupExtensions.HasQueenOfSpades(currentTrick)
           && (lMyHand.ContainsCard(Suit.Spades, Rank.King) || lMyHand.ContainsCard(Suit.Spades, Rank.AceHigh))) {
        // The queen is already in a spade trick. With fewer than six hearts unseen and a shooter
        // we should stop about to take it, our ace, or else our king, wins the trick instead.
        if ((unseenHearts.NumCards < 6) && ShooterWillTakeTrick() && ShouldStopShooter(out bool _)) {
          Log2.LogWarn("   Stopping shooter from getting the Queen of Spades.");
          if (lMyHand.ContainsCard(Suit.Spades, Rank.AceHigh)) {
            return new CardAtom(Suit.Spades, Rank.AceHigh);
          } else {
            return new CardAtom(Suit.Spades, Rank.King);
          }
        }
      }

      // Hearts.
      if (leadSuit == Suit.Hearts) {
        // myHearts is low-first. When even our lowest heart beats the trick, our highest heart
        // goes if we are last or nothing unseen beats our lowest; otherwise our lowest heart goes.
        myHearts.SortByRank(false);
        if (myHearts.Cards[0].Rank > lHighestPlayed.Rank) {
          if ((currentTrick.NumCards == (numPlayers - 1)) || (CountUnseenHigher(myHearts.Cards[0]) == 0)) {
            if (verbose) {
              Log2.LogWarn($"   Going to get trick anyway so playing highest heart: {myHearts.Cards[myHearts.NumCards - 1]}");
            }

            return myHearts.Cards[myHearts.NumCards - 1];
          } else if (verbose) {
            Log2.LogWarn($"   Playing lowest heart: {myHearts.Cards[0]}");
          }

          return myHearts.Cards[0];
        }

        // Defend against a shooter!
        if (shooterWinningTrick && ShouldStopShooter(out bool lDoubleStop) 
            && myHearts.Cards[myHearts.NumCards - 1].Rank > lHighestPlayed.Rank) {
          // Our top heart can beat a shooter who is winning the trick. It is played when
          // ShouldStopShooter set its flag, when the shooter's won cards hold the queen, when the
          // shooter has more than 13 points (64 extended), or when fewer than five hearts are
          // unseen. Otherwise, with several hearts and more than five unseen, the second-highest
          // heart goes.
          if (lDoubleStop || CardAtomGroupExtensions.HasQueenOfSpades(wonCards[shooters[0].player]) || 
              ((extendedScoring && (shooters[0].points > 64)) ||
                (!extendedScoring && (shooters[0].points > 13)) ||
               (unseenHearts.NumCards < 5))) {
            if (verbose) {
              Log2.LogWarn("   Stopping a shooter:" + myHearts.Cards[myHearts.NumCards - 1]);
            }
            return myHearts.Cards[myHearts.NumCards - 1];
          } else if ((myHearts.NumCards > 1) && (unseenHearts.NumCards > 5)) {
            if (verbose) {
              Log2.LogWarn(
                  $"   Playing second highest heart as someone is shooting: {myHearts.Cards[myHearts.NumCards - 2]}");
            }
            return myHearts.Cards[myHearts.NumCards - 2];
          }
        }

        // HighestBelow gives our highest heart under the trick's best heart. When stopping a
        // winning shooter with two or more hearts, the high-first group's second card is used if
        // it also stays under. Otherwise the closest losing heart is played.
        CardAtom lCloseCard = HighestBelow(lHighestPlayed);
        if (lCloseCard != null) {
          myHearts.SortByRank(true);
          if (shooterWinningTrick && ShouldStopShooter(out bool _) && (myHearts.NumCards > 1) && (myHearts.Cards[1].Rank < lHighestPlayed.Rank)) {

            if (verbose) {
              Log2.LogWarn($"   Playing second highest heart that won't win: {myHearts.Cards[1]}");
            }
            return myHearts.Cards[1];
          }

          if (verbose) {
            Log2.LogWarn("   Playing highest heart that won't win: " + lCloseCard);
          }
          return lCloseCard;
        }

        // No heart of ours stays under the trick's best, so our lowest heart goes.
        myHearts.SortByRank(false);
        if (verbose) {
          Log2.LogWarn($"   Playing lowest heart: {myHearts.Cards[0]}");
        }
        return myHearts.Cards[0];
      }

      // Desperate times...
      if ((tricks.Length == 0) && (lLeadSuit.NumCards > 0) && !pointsOnFirstTrick) {
        // With no recorded tricks and points barred from the first trick, our highest card of the
        // led suit is played.
        lLeadSuit.SortByRank(true);
        if (verbose) {
          Log2.LogWarn($"   Taking first trick if we can: {lLeadSuit.Cards[0]}");
        }

        return lLeadSuit.Cards[0];
      }

      // "Safe" bonus card diamonds.
      if (bonusCard != null && lLeadSuit.ContainsCard(bonusCard) && CountUnseenHigher(bonusCard) == 0
           && (leadSuit == Suit.Diamonds) && (currentTrick.GetHighestOfSuit(leadSuit).Rank < Rank.Jack)) {
        // Plays the unbeatable bonus card on a diamond lead while the trick's best diamond is
        // below the jack.
        if (verbose) {
          Log2.LogWarn("   Taking trick if we can with the bonus card");
        }
        return bonusCard;
      }

      // "Safe" bonus card.
      if (bonusCard != null && currentTrick.ContainsCard(bonusCard) && !CardAtomGroupExtensions.HasQueenOfSpades(currentTrick) && lLeadSuit.NumCards > 0) {
        // The trick holds the bonus card and no queen. Above keeps lLeadSuit's low-first order, so
        // Cards[0] is our lowest winning card, used unless it is a spade of queen or higher.
        CardAtomGroup lWinningCards = Above(lLeadSuit, lHighestPlayed);
        if (lWinningCards.NumCards > 0) {
          if ((lWinningCards.Cards[0].Suit != Suit.Spades) ||
              (lWinningCards.Cards[0].Rank < Rank.Queen)) {
            if (verbose) {
              Log2.LogWarn($"   Taking trick that has the bonus card if (we can with the {lWinningCards.Cards[0]}");
            }
            return lWinningCards.Cards[0];
          }
        }
      }

      // Safe suits...
      CardAtomGroup lSafeSuits = SafeCards(leadSuit);
      // Ducks with our highest card under the trick's best card. This applies when no card of the
      // led suit is unseen, or when SafeCards calls every card we hold in the suit safe.
      if (lLeadSuitU.IsEmpty() || (lSafeSuits.NumCards == lLeadSuit.NumCards)) {
        CardAtomGroup lLosingCards = Below(lLeadSuit, lHighestPlayed);
        if (lLosingCards.NumCards > 0) {
          lLosingCards.SortByRank(true);
          if (verbose) {
            Log2.LogWarn($"   Ducking this suit with: {lLosingCards.Cards[0]}");
          }
          return lLosingCards.Cards[0];
        }
      }

      // Play high card
      if ((currentTrick.NumCards == (numPlayers - 1)) && (TrickPoints(currentTrick) <= 10)) {
        // Last to play, with the trick carrying at most 10 points, lLeadSuit goes high-first. An
        // owned bonus card wins if it beats the trick; otherwise it is removed from the group when
        // other cards remain.
        lLeadSuit.SortByRank(true);

        if (bonusCard != null && lLeadSuit.ContainsCard(bonusCard)) {
          if (bonusCard.Rank > lHighestPlayed.Rank) {
            if (verbose) {
              Log2.LogWarn("   Taking trick with the bonus card");
            }
            return bonusCard;
          } else if (lLeadSuit.NumCards > 1) {
            lLeadSuit.RemoveCard(bonusCard);
          }
        }

        // With two or more cards and a top card that wins, the first card FilterRankBelow keeps
        // under the trick's best may be played instead. That happens when HasStoppers is false, or
        // when that card and our top card have the same number of unseen higher cards. Failing
        // both, our top card ends the trick.
        if ((lLeadSuit.NumCards >= 2) && 
            (lLeadSuit.Cards[0].Rank > lHighestPlayed.Rank)) {
          CardAtomGroup lLowWinningCards = CardGroupExtensions.FilterRankBelow(lLeadSuit, lHighestPlayed.Rank, null);
          // Only runs when that group has cards, and then reads its first card.
          if (lLowWinningCards.HasCards()) {
            if (!HasStoppers(leadSuit) || 
                (CountUnseenHigher(lLeadSuit.Cards[0]) == 
                 CountUnseenHigher(lLowWinningCards.Cards[0]))) {
              if (verbose) {
                Log2.LogWarn($"   Not winning trick with: {lLowWinningCards.Cards[0]}");
              }
              return lLowWinningCards.Cards[0];
            }
          }
        }

        if (verbose) {
          Log2.LogWarn($"   Ending trick with: {lLeadSuit.Cards[0]}");
        }
        return lLeadSuit.Cards[0];

      } else if ((mySuits[(int)leadSuit].NumCards > 4)
          && (!CardAtomGroupExtensions.HasQueenOfSpades(unseen) || QueenIsGone())
          && !CardAtomGroupExtensions.HasQueenOfSpades(currentTrick)) {
        // Not last, holding more than four of the led suit, with no queen unseen or in the trick,
        // the cards go high-first. An unbeatable bonus card is played first, unless this is a
        // diamond lead with a jack or higher already down.
        lLeadSuit.SortByRank(true);

        if (bonusCard != null && lLeadSuit.ContainsCard(bonusCard)) {
          if (CountUnseenHigher(bonusCard) == 0) {
            if ((leadSuit != Suit.Diamonds) || (currentTrick.GetHighestOfSuit(leadSuit).Rank < Rank.Jack)) {
              if (verbose) {
                Log2.LogWarn("   Taking trick with the bonus card (no QS threat)");
              }
              return bonusCard;
            }
          }

          if (lLeadSuit.NumCards > 1) {
            lLeadSuit.RemoveCard(bonusCard);
          }
        }

        // lMy is the index to play. 0 is our top card; 1 skips a top queen when stopping a
        // shooter. 12 is used on a spade lead under the queen with our queen on top, and it
        // exceeds any group of 12 or fewer cards, so the plan then falls through.
        int lMy = 0;
        if (leadSuit == Suit.Spades && currentTrick.GetHighestOfSuit(leadSuit).Rank < Rank.Queen 
              && CardAtomExtensions.IsQueenOfSpades(lLeadSuit.Cards[0])) {
          if (verbose) {
            Log2.LogWarn("   Don't take QS as going to get it");
          }
          lMy = 12;
        } else if (CardAtomExtensions.IsQueenOfSpades(lLeadSuit.Cards[0]) && (shooters != null) && ShouldStopShooter(out bool _)) {
          if (verbose) {
            Log2.LogWarn("   Don't play QS as someone is shooting");
          }
          lMy = 1;
        }

        if (lMy < lLeadSuit.NumCards) {
          if (verbose) {
            Log2.LogWarn($"   Playing high card (no QS threat): {lLeadSuit.Cards[lMy]}");
          }
          return lLeadSuit.Cards[lMy];
        }
      }

      // Our highest card under the trick's best. When stopping a winning shooter and that card is
      // the queen or a heart, the first two places of our high-first cards under it are searched
      // for a non-point card. If none is found, this card is not used.
      CardAtom lLCard = HighestBelow(lHighestPlayed);
      if (lLCard != null) {
        bool lUseCard = true;
        if (shooterWinningTrick && ShouldStopShooter(out bool _)) {
          if (CardAtomExtensions.IsQueenOfSpades(lLCard) || CardAtomExtensions.IsHeart(lLCard)) {
            Log2.LogHint("Not verified ok (was a bug).");
            CardAtomGroup lNonPts = Below(lLeadSuit, lLCard);
            lNonPts.SortByRank(true);

            if (lNonPts.NumCards >= 2) {
              int tgt = -1;
              if (!CardAtomExtensions.IsQueenOfSpades(lNonPts.Cards[0]) && (lNonPts.Cards[0].Suit != Suit.Hearts)) {
                tgt = 0;
              }
              if ((tgt == -1) && !CardAtomExtensions.IsQueenOfSpades(lNonPts.Cards[1])
                      && (lNonPts.Cards[1].Suit != Suit.Hearts)) {
                tgt = 1;
              }
              if (tgt >= 0) {
                if (verbose) {
                  Log2.LogWarn($"   Playing non point card that doesn't win: {lNonPts.Cards[tgt]}");
                }
                return lNonPts.Cards[tgt];
              }
            }

            lUseCard = false;
          }
        }

        if (lUseCard) {
          if (verbose) {
            Log2.LogWarn("   Playing highest card that doesn't win: " + lLCard);
          }
          return lLCard;
        }
      }

      // Last resort: our lowest card of the led suit, with the bonus card removed when other cards
      // remain.
      if ((bonusCard != null) && lLeadSuit.ContainsCard(bonusCard) && (lLeadSuit.NumCards > 1)) {
        lLeadSuit.RemoveCard(bonusCard);
      }

      lLeadSuit.SortByRank(false);
      if (verbose) {
        Log2.LogWarn($"   Playing lowest card: {lLeadSuit.Cards[0]}");
      }
      return lLeadSuit.Cards[0];
    }

    private CardAtom DiscardOffSuit()
    {
      // Chooses a card to throw when void in the led suit. It first handles a shooter who is
      // taking the trick, then throws a high heart for another player to stop a shooter, then
      // dumps a weak queen. Otherwise it scores up to three candidates per suit and plays a best
      // one. An override prefers throwing hearts or the queen when dumping points is allowed.
      if (logging) {
        Log2.LogWarn("DontFollowSuitAdvanced");
      }

      // A shooter must hold more than this many points (5, or 32 with extended scoring) before the
      // shooter-specific throws apply.
      int lDontTakeMin = 5;
      if (extendedScoring) {
        lDontTakeMin = 32;
      }
      if (logging && ListUtil.a<ShooterEntry>(shooters)) {
        Log2.LogWarn("Shooter: " + shooters[0].player + "  points: " + shooters[0].points);
      }

      bool lShooterTakes = ShooterWillTakeTrick();
      bool lStop = ShouldStopShooter(out bool _);

      // Someone is shooting.
      if ((shooters?.Count == 1) && (shooters[0].points > lDontTakeMin) && lShooterTakes && lStop) {
        // Finds the longer of diamonds and clubs, suits 2 and 3. Its lowest card is thrown when
        // more than two are held, or two whose lowest has more than two unseen higher cards, or
        // one with more than one unseen higher card. With neither minor held, a spade below the
        // queen is tried, or the second spade when the queen is lowest and no hearts remain, then
        // the lowest heart.
        Suit lMaxSuit = Suit.Unset;
        int lMaxNum = 0;
        for (sbyte v = 0; v < 4; v++) {
          if ((v != 0) && (v != 1) && (mySuits[v].NumCards > lMaxNum)) {
            lMaxSuit = (Suit)v;
            lMaxNum = mySuits[v].NumCards;
          }
        }

        if ((lMaxSuit != Suit.Unset) && (mySuits[(int)lMaxSuit].NumCards > 0)) {
          mySuits[(int)lMaxSuit].SortByRank(false);
          if ((lMaxNum > 2) || ((lMaxNum == 2) && (CountUnseenHigher(mySuits[(int)lMaxSuit].Cards[0]) > 2))
               || ((lMaxNum == 1) && (CountUnseenHigher(mySuits[(int)lMaxSuit].Cards[0]) > 1))) {
            if (verbose) {
              Log2.LogWarn($"   Playing a worthless card as someone is shooting: {mySuits[(int)lMaxSuit].Cards[0]}");
            }

            return mySuits[(int)lMaxSuit].Cards[0];
          }
        } else {
          if (mySpades.NumCards > 0) {
            mySpades.SortByRank(false);
            if (CardAtomExtensions.IsQueenOfSpades(mySpades.Cards[0])) {
              if (myHearts.NumCards == 0) {
                mySpades.SortByRank(false);
                if (mySpades.NumCards > 1 && validCards.ContainsCard(mySpades.Cards[1])) {
                  if (verbose) {
                    Log2.LogWarn($"   Playing a high spade (nothing else) as someone is shooting: {mySpades.Cards[1]}");
                  }

                  return mySpades.Cards[1];
                }
              }
            } else if (validCards.ContainsCard(mySpades.Cards[0]) && mySpades.Cards[0].Rank < Rank.Queen) {
              if (verbose) {
                Log2.LogWarn($"   Playing a low spade (nothing else except hearts) as someone is shooting: {mySpades.Cards[0]}");
              }

              return mySpades.Cards[0];
            }
          }

          if (myHearts.NumCards > 0) {
            myHearts.SortByRank(false);
            if (validCards.ContainsCard(myHearts.Cards[0])) {
              if (verbose) {
                Log2.LogWarn($"   Playing a low heart as someone is shooting: {myHearts.Cards[0]}");
              }

              return myHearts.Cards[0];
            }
          }
        }
      }

      // Stop shooter
      CardAtom lTrickHeart = currentTrick.GetHighestOfSuit(Suit.Hearts);
      // Another player can still beat the shooter, we should stop, and the queen is not in the
      // trick. On a heart lead, or while no heart is in the trick, we throw our second-highest
      // heart, or our only heart if it is below the king.
      if (OtherCanStopShooter(false) && lStop && !CardAtomGroupExtensions.HasQueenOfSpades(currentTrick)) {
        if (CardAtomExtensions.IsHeart(leadCard) || (lTrickHeart == null)) {
          myHearts.SortByRank(true);
          int lPlayed = -1;
          if ((myHearts.NumCards == 1) && (myHearts.Cards[0].Rank < Rank.King)) {
            lPlayed = 0;
          } else if (myHearts.NumCards > 1) {
            lPlayed = 1;
          }
          if ((lPlayed >= 0) && validCards.ContainsCard(myHearts.Cards[lPlayed])) {
            if (verbose) {
              Log2.LogWarn($"   Playing a high heart - hopefully other player will take it to stop someone shooting:{myHearts.Cards[lPlayed]}");
            }
            return myHearts.Cards[lPlayed];
          }
        }
      }

      // Other Options...
      if (verbose) {
        Log2.LogWarn("Stop shooter: " + lStop + "  Can other non shooter win: " + OtherCanStopShooter(false));
      }

      // When not stopping a shooter, or the shooter will not take this trick, a legal queen is
      // thrown if it is poorly protected or the hand passes IsShootable.
      if (!lStop || !lShooterTakes) {
        if (CardAtomGroupExtensions.HasQueenOfSpades(validCards)) {
          if (QueenPoorlyProtected() || IsShootable()) {
            if (verbose) {
              Log2.LogWarn("   Dumping a poorly protected Queen of Spades");
            }
            return new CardAtom(Suit.Spades, Rank.Queen);
          }
        }
      }

      // The best score and every card tied at it are collected in lBPCards; lBPCard ends as the
      // last card that reached the best score.
      int lBestScore = -1000;
      CardAtom lBPCard = null;
      CardAtomGroup lBPCards = new CardAtomGroup("BestCards");

      bool lDebugFlag = false;
      if (logging) {
        lDebugFlag = true;
      }

      CardAtomGroup lMyHand = hands[player];
      for (sbyte v = 0; v < 4; v++) {
        CardAtomGroup lPossible = OfSuit(validCards, (Suit)v);
        lPossible.SortByRank(true);
        if (lPossible.NumCards <= 0) {
          continue;
        }

        // Up to three candidates per suit are taken from the high-first lPossible. u=0 is the top
        // card, or the queen when it is in the suit. u=1 is the lowest card. u=2 is a middle card,
        // only with more than three cards, at index NumCards / 2 - 1 (6 cards give index 2),
        // moving one place lower past the queen when room remains.
        for (int u = 0; u < 3; u++) {
          CardAtom lPlayedCard = null;
          if (u == 0) {
            if (CardAtomGroupExtensions.HasQueenOfSpades(lPossible)) {
              lPlayedCard = new CardAtom(Suit.Spades, Rank.Queen);
            } else {
              lPlayedCard = lPossible.GetFirstCard();
            }
          } else if (u == 1) {
            lPlayedCard = lPossible.GetLastCard();
          } else if ((u == 2) && (lPossible.NumCards > 3)) {
            int lIndex = lPossible.NumCards / 2 - 1;
            lPlayedCard = lPossible.Cards[lIndex];
            if (CardAtomExtensions.IsQueenOfSpades(lPlayedCard) && (lIndex < lPossible.NumCards - 2)) {
              lPlayedCard = lPossible.Cards[lIndex + 1];
            }
          }

          if (lPlayedCard == null) {
            continue;
          }

          // Each candidate starts at 100 and every block below adjusts the score. lHigherCap
          // limits the count of unseen higher cards to 3.
          int lLower = CountUnseenLower(lPlayedCard);
          int lHigher = CountUnseenHigher(lPlayedCard);
          int lHigherCap = Math.Min(lHigher, 3);
          int lScore = 100;

          if (lDebugFlag) {
            Log2.LogWarn($"   Scores for card: {lPlayedCard} (st: {lScore}):");
          }

          // Keeping winners.
          if (lStop) {
            // When stopping a shooter, keeping winners costs: -5 for an unbeatable card, otherwise
            // minus the capped higher count. When not stopping, a card with lower unseen cards, or
            // with none higher, gains lower + 1. A card with only higher unseen cards loses 10.
            if (lHigher == 0) {
              lScore -= 5;
            } else {
              lScore -= lHigherCap;
            }

            if (lDebugFlag) {
              Log2.LogWarn("      [ keep winners     => " + lScore + " ]");
            }
          } else if (lLower > 0 || (lHigher == 0)) {
            lScore += (lLower + 1);
            if (lDebugFlag) {
              Log2.LogWarn("      [ cards below      => " + lScore + " ]");
            }
          } else {
            lScore -= 10;
            if (lDebugFlag) {
              Log2.LogWarn("      [ won't win        => " + lScore + " ]");
            }
          }

          // High Spade
          if ((v == 1) && CardAtomGroupExtensions.HasQueenOfSpades(unseen) && (lPlayedCard.Rank > Rank.Queen) && 
               (lPossible.NumCards - CountTopSpades(lMyHand)) < 4) {
            // A spade above the queen, with the queen unseen and few other spades besides our king
            // and ace, gets -10 when a shooter must be stopped and +5 otherwise.
            if ((shooters != null) && lStop) {
              lScore -= 10;
              if (lDebugFlag) {
                Log2.LogWarn("      [ keep high spade  => " + lScore + " ]");
              }
            } else {
              lScore += 5;
              if (lDebugFlag) {
                Log2.LogWarn("      [ play high spade  => " + lScore + " ]");
              }
            }
          }

          // Need a Spade
          if (!shooterWinningTrick || !lStop) {
            // While we hold the queen, any other spade loses 5, unless we are stopping a winning
            // shooter.
            if (CardAtomGroupExtensions.HasQueenOfSpades(mySpades) && (v == 1) && !CardAtomExtensions.IsQueenOfSpades(lPlayedCard)) {
              lScore -= 5;
              if (lDebugFlag) {
                Log2.LogWarn("      [ need spades      => " + lScore + " ]");
              }
            }
          }

          // Keep QS
          if (CardAtomExtensions.IsQueenOfSpades(lPlayedCard) && lStop && !shooterPlayedBehind) {
            // Keeping the queen against a shooter who has not played behind us costs it 20.
            lScore -= 20;
            if (lDebugFlag) {
              Log2.LogWarn("      [ keep QS          => " + lScore + " ]");
            }
          }

          // Keep Low spade
          if (lStop && CardAtomExtensions.IsSpade(lPlayedCard) && (lPlayedCard.Rank < Rank.Queen)
               && !CardAtomGroupExtensions.HasQueenOfSpades(mySpades) && CardAtomGroupExtensions.HasKingOrAceOfSpades(mySpades)) {
            // A spade below the queen that guards our king or ace, when we lack the queen, loses
            // 20 while stopping.
            lScore -= 20;
            if (lDebugFlag) {
              Log2.LogWarn("      [ keep low spade   => " + lScore + " ]");
            }
          }

          // Keep stopper
          if (lStop && CardGroupExtensions.FilterRankBelow(unseenBySuit[(int)lPlayedCard.Suit], lPlayedCard.Rank, null).HasCards()) {
            // While stopping, a card with lower unseen cards loses 5 when CountCards reports it as
            // the last of its suit, and 2 otherwise.
            if (CardGroupExtensions.CountCards(mySuits[(int)lPlayedCard.Suit], false) == 1) {
              lScore -= 5;
              if (lDebugFlag) {
                Log2.LogWarn("      [ last suit card   => " + lScore + " ]");
              }
            } else {
              lScore -= 2;
              if (lDebugFlag) {
                Log2.LogWarn("      [ strong card      => " + lScore + " ]");
              }
            }
          }

          // Keep Hearts
          if (lStop && CardAtomExtensions.IsHeart(lPlayedCard) && !shooterPlayedBehind) {
            // A heart, while stopping and the shooter is not behind, loses 5 if it ranks below
            // unseenHearts.Cards[0] in that group's current order; otherwise it loses its rank
            // plus 5.
            if ((unseenHearts.NumCards >= 1) && (lPlayedCard.Rank < unseenHearts.Cards[0].Rank)) {
              lScore -= 5;
            } else {
              lScore -= (int)lPlayedCard.Rank + 5;
            }
            if (lDebugFlag) {
              Log2.LogWarn("      [ keep high hearts => " + lScore + " ]");
            }
          }

          // Keep AS and KS
          if (lStop && CardAtomExtensions.IsSpade(lPlayedCard) && (lPlayedCard.Rank >= Rank.King)) {
            // The king or ace of spades, while stopping, loses its rank plus 5.
            lScore -= (int)lPlayedCard.Rank + 5;
            if (lDebugFlag) {
              Log2.LogWarn("      [ keep AS & KS     => " + lScore + " ]");
            }
          }

          // Play point cards
          if (lStop && shooterPlayedBehind && CardAtomExtensions.IsPointCard(lPlayedCard)) {
            // Once the shooter has played and is losing the trick, point cards gain their rank
            // plus 15.
            lScore += (int)lPlayedCard.Rank + 15;
            if (lDebugFlag) {
              Log2.LogWarn("      [ play point card  => " + lScore + " ]");
            }
          }

          // QS
          if (!lStop || shooterPlayedBehind) {
            if (!CardAtomExtensions.IsSpade(leadCard) && CardAtomExtensions.IsQueenOfSpades(lPlayedCard)) {
              // The queen's score moves by 10, plus 10 more when ShouldDumpQueen set its near-end
              // flag. It moves up when the answer is not false, or when stopping with the shooter
              // already behind; otherwise it moves down.
              if (TrickWinner().HasValue) {
                bool? lDump = ShouldDumpQueen(out bool lDumpFlag);
                if ((lDump != false) || (lStop && shooterPlayedBehind)) {
                  lScore += 10 + (lDumpFlag ? 10 : 0);
                  if (lDebugFlag) {
                    Log2.LogWarn("      [ dump QS          => " + lScore + " ]");
                  }
                } else {
                  lScore -= 10 + (lDumpFlag ? 10 : 0);
                  if (lDebugFlag) {
                    Log2.LogWarn("      [ Don't dump QS    => " + lScore + " ]");
                  }
                }
              }
            }
          }

          // Bonus card.
          if ((bonusCard != null) && (lPlayedCard.Matches(bonusCard))) {
            // The bonus card itself loses 20.
            lScore -= 20;
            if (lDebugFlag) {
              Log2.LogWarn("      [ bonus card       => " + lScore + " ]");
            }
          }

          // Many cards.
          if (!shooterWinningTrick || !lStop) {
            // Each card we hold in the suit costs 6, unless we are stopping a winning shooter.
            lScore -= mySuits[(int)lPlayedCard.Suit].NumCards * 6;
            if (lDebugFlag) {
              Log2.LogWarn("      [ many cards       => " + lScore + " ]");
            }
          }

          // Bonus card
          if ((bonusCard != null) && (v == 2) && (lPlayedCard.Rank > Rank.Jack)) {
            // With a bonus card in play, diamonds above the jack lose 10 while the jack of
            // diamonds is unseen or ours.
            if (unseen.ContainsCard(Suit.Diamonds, Rank.Jack) 
                 || lMyHand.ContainsCard(Suit.Diamonds, Rank.Jack)) {
              lScore -= 10;
              if (lDebugFlag) {
                Log2.LogWarn("      [ get bonus card   => " + lScore + " ]");
              }
            }
          }

          // Short suits.
          if (!shooterWinningTrick || !lStop) {
            // Unbeatable cards and singleton suits each gain 5, unless we are stopping a winning
            // shooter.
            int lOld = lScore;
            if (lHigher == 0) {
              lScore += 5;
            }

            if (lPossible.NumCards == 1) {
              lScore += 5;
            }
            if (lDebugFlag && (lScore != lOld)) {
              Log2.LogWarn("      [ short suits      => " + lScore + " ]");
            }
          }

          // Cards above.
          if (lHigher > 0) {
            // Cards with unseen higher cards gain 2 per capped higher card normally, and lose 2
            // each when stopping a winning shooter.
            if (!shooterWinningTrick || !lStop) {
              lScore += lHigherCap * 2;
              if (lDebugFlag) {
                Log2.LogWarn("      [ less above       => " + lScore + " ]");
              }
            } else {
              lScore -= lHigherCap * 2;
              if (lDebugFlag) {
                Log2.LogWarn("      [ few above        => " + lScore + " ]");
              }
            }
          }

          // Extended scoring adds a heart's rank, or subtracts it when stopping a winning shooter.
          if (extendedScoring && (v == 0)) {
            if (!shooterWinningTrick || !lStop) {
              lScore += (int)lPlayedCard.Rank;
            } else {
              lScore -= (int)lPlayedCard.Rank;
            }
            if (lDebugFlag) {
              Log2.LogWarn("      [ high heart       => " + lScore + " ]");
            }
          }

          // QS Target
          if (v == 0 && !CardAtomGroupExtensions.HasQueenOfSpades(unseen)) {
            // Hearts gain 1 once the queen is no longer unseen, plus 4 with a heart problem or
            // unbroken hearts. When stopping, they get +10 if the shooter will not take the trick
            // and -5 if he will.
            lScore += 1;
            if (lDebugFlag) {
              Log2.LogWarn("      [ no unseen QS     => " + lScore + " ]");
            }

            if (HasHeartProblem() || !heartsBroken) {
              lScore += 4;
              if (lDebugFlag) {
                Log2.LogWarn("      [ heart problem    => " + lScore + " ]");
              }
            }

            if (lStop) {
              if (!lShooterTakes) {
                lScore += 10;
              } else {
                lScore -= 5;
              }

              if (lDebugFlag) {
                Log2.LogWarn("      [ stop shooter     => " + lScore + " ]");
              }
            }
          }

          // Only legal cards compete; a strictly higher score clears the tied group first.
          if ((lScore >= lBestScore) && validCards.ContainsCard(lPlayedCard)) {
            if (lScore > lBestScore) {
              lBPCards.ClearCards();
            }
            lBPCards.AddCard(lPlayedCard, false);
            lBestScore = lScore;
            lBPCard = lPlayedCard;

            if (lDebugFlag) {
              Log2.LogWarn($"      [ Best: {lPlayedCard} ({lBestScore})]");
            }
          }
        }
      }

      // Point dumping is switched off in three cases: a shoot is possible, nobody else can stop it
      // and we are stopping; the dumpPoints tendency is off; or a shooter exists and we are
      // stopping.
      bool lDumpPointFlag = true;
      if (shootPossible && !OtherCanStopShooter(false) && lStop) {
        lDumpPointFlag = false;
      }
      if (lDumpPointFlag && !dumpPoints) {
        lDumpPointFlag = false;
      }
      if ((shooters != null) && lStop) {
        lDumpPointFlag = false;
      }

      // Without point dumping, or holding no hearts and no queen, picks a random tied best card
      // and widens the choice to its Peers. The tied group is kept instead when widening would
      // bring the queen into a queen-free set, or when the first best card is a heart; && binds
      // before || in that test.
      if (!lDumpPointFlag || (myHearts.NumCards == 0 && !CardAtomGroupExtensions.HasQueenOfSpades(mySpades))) {
        // Normal: Don't override.
        if (lBPCard != null) {
          int lIndex = RandomIndex(lBPCards.NumCards);
          CardAtomGroup lPeers = Peers(validCards, lBPCards.Cards[lIndex]);

          if (!CardAtomGroupExtensions.HasQueenOfSpades(lBPCards) && CardAtomGroupExtensions.HasQueenOfSpades(lPeers) 
                || CardAtomExtensions.IsHeart(lBPCards.Cards[0])) {
            lPeers = lBPCards;
          }

          CardAtom lChoice = CardAtomGroupExtensions.PickCard(lPeers, randomMode);

          if (validCards.ContainsCard(lChoice)) {
            if (verbose) {
              if (lPeers.NumCards > 1) {
                Log2.LogWarn($"   Discarding one of our best cards: {lChoice} ({lPeers.CardsToString()}).");
              } else {
                Log2.LogWarn("   Discarding best card: " + lChoice);
              }
            }

            return lChoice;
          }
        }
      } else {
        if (verbose) {
          Log2.LogWarn("Want to dump a point card");
        }

        // Hearts or queen? Random when both are held, hearts when only hearts are held, spades
        // otherwise. A definite ShouldDumpQueen answer then overrides the choice.
        bool lChooseHearts = false;
        bool lChooseSpades = false;

        if ((myHearts.NumCards > 0) && CardAtomGroupExtensions.HasQueenOfSpades(mySpades)) {
          if (RandomBool()) {
            lChooseHearts = true;
            lChooseSpades = false;
          } else {
            lChooseHearts = false;
            lChooseSpades = true;
          }
        }
        else if (myHearts.NumCards > 0) {
          lChooseHearts = true;
        } else {
          lChooseSpades = true;
        }

        if (CardAtomGroupExtensions.HasQueenOfSpades(mySpades)) {
          bool? lDumpChoice = ShouldDumpQueen(out bool _);
          if (lDumpChoice.HasValue) {
            lChooseSpades = lDumpChoice.Value;
            lChooseHearts = !lChooseSpades;
          }
        }

        if (lChooseHearts && myHearts.IsEmpty()) {
          lChooseHearts = false;
        }

        if (lChooseSpades && CardAtomGroupExtensions.HasQueenOfSpades(validCards)) {
          if (verbose) {
            Log2.LogWarn("   Dumping the QS(1): Qs");
          }
          return new CardAtom(Suit.Spades, Rank.Queen);
        }

        // Throws our highest heart. The second-highest goes instead when a shoot is possible and
        // either we are stopping or SafeCards finds safe hearts, provided we hold more than one
        // heart and the dumpSecondHeart tendency is on.
        if (lChooseHearts) {
          myHearts.SortByRank(true);
          bool lExtraFlag = false;

          if (shootPossible && lStop) {
            lExtraFlag = true;
          } else if (shootPossible && SafeCards(Suit.Hearts).HasCards()) {
            lExtraFlag = true;
          }

          CardAtom lChoice = myHearts.Cards[0];

          if (lExtraFlag && (myHearts.NumCards > 1)) {
            if (dumpSecondHeart) {
              lChoice = myHearts.Cards[1];
              if (verbose) {
                Log2.LogWarn("   Prefer to dump our second highest heart: " + lChoice);
              }
            } else if (verbose) {
              Log2.LogWarn("   Player does not like to dump second highest heart.");
            }
          }

          if (validCards.ContainsCard(lChoice)) {
            if (verbose) {
              Log2.LogWarn("   Dumping a high heart: " + lChoice);
            }
            return lChoice;
          }
        }
      }

      // The scored best card is used when no override returned a card.
      if (lBPCard != null) {
        if (verbose) {
          Log2.LogWarn("   Playing best card: " + lBPCard);
        }
        return lBPCard;
      }

      // So, Dump QS if not totally protected.
      if ((shooters == null) || !lStop) {
        if (CardAtomGroupExtensions.HasQueenOfSpades(validCards)) {
          // The queen is thrown unless the current trick winner is marked high; a discard only
          // happens after a lead, so TrickWinner has a value.
          if (!standings[TrickWinner().Value].isHigh) {
            if (verbose) {
              Log2.LogWarn("   Discarding our well protected Queen of Spades");
            }
            return new CardAtom(Suit.Spades, Rank.Queen);
          }
        }
      }

      // Don't play the bonus card or high diamonds.
      if ((bonusCard != null) && validCards.ContainsCard(bonusCard) && (validCards.NumCards > 1)) {
        // validCards itself is trimmed here, always leaving at least one card: the bonus card
        // goes, and while the jack of diamonds is unseen or ours the ace, king and queen of
        // diamonds go too.
        validCards.RemoveCard(bonusCard);
      }
      if (bonusCard != null) {
        if (unseen.ContainsCard(Suit.Diamonds, Rank.Jack) 
               || lMyHand.ContainsCard(Suit.Diamonds, Rank.Jack)) {
          if (validCards.ContainsCard(Suit.Diamonds, Rank.AceHigh) && (validCards.NumCards > 1)) {
            validCards.RemoveCard(Suit.Diamonds, Rank.AceHigh);
          }
          if (validCards.ContainsCard(Suit.Diamonds, Rank.King) && (validCards.NumCards > 1)) {
            validCards.RemoveCard(Suit.Diamonds, Rank.King);
          }
          if (validCards.ContainsCard(Suit.Diamonds, Rank.Queen) && (validCards.NumCards > 1)) {
            validCards.RemoveCard(Suit.Diamonds, Rank.Queen);
          }
        }
      }

      // Final fallback: our highest legal card. When stopping a winning shooter it is instead the
      // first non-heart, non-queen card in high-first order.
      validCards.SortByRank(true);
      CardAtom lHighest = validCards.Cards[0];
      if (shooterWinningTrick && lStop) {
        if (CardAtomExtensions.IsHeart(lHighest) || CardAtomExtensions.IsQueenOfSpades(lHighest)) {
          for (int u = 0; u < validCards.NumCards; u++) {
            if (validCards.Cards[u].Suit != Suit.Hearts
                 && !CardAtomExtensions.IsQueenOfSpades(validCards.Cards[u])) {
              if (verbose) {
                Log2.LogWarn("   Discarding a non-point card: " + validCards.Cards[u]);
              }
              return validCards.Cards[u];
            }
          }
        }
      }

      if (verbose) {
        Log2.LogWarn("   Discarding our highest card: " + lHighest);
      }
      return lHighest;
    }

    private bool? ShouldDumpQueen(out bool pNearEndFlag)
    {
      // Answers whether to throw the queen now: true, false, or null for no decision. Null is also
      // returned when the queen is not legal. pNearEndFlag is set only when the refusal comes from
      // a score close to ending the game. The player judged to take the trick is the predicted
      // winner if PredictTrickWinner names one, else the current winner.
      pNearEndFlag = false;

      // Invalid State
      if (!CardAtomGroupExtensions.HasQueenOfSpades(validCards)) {
        return null;
      }

      sbyte? lShootingPlayer = PredictTrickWinner(out bool lCantWinFlag);
      sbyte? lLeader = TrickWinner();

      if (!lShootingPlayer.HasValue) {
        lShootingPlayer = lLeader;
      }

      string lLeaderType = lShootingPlayer == lLeader ? "current leader" : "probably leader";

      // Refuses when we are not winning and the taker has at least gameLength × 0.9 − shootPoints;
      // with 100 and 26 that threshold is 64.
      if (lShootingPlayer.HasValue && !standings[player].isWinning &&
           (standings[lShootingPlayer.Value].score >= (gameLength * 0.9f - shootPoints))) {
        if (verbose) {
          Log2.LogWarn("   Not dumping QS as it will cause the game to (near) end.");
        }
        pNearEndFlag = true;
        return false;
      }

      // Our own standing comes next. Winning and low follows dumpQueenWhenWinning, and low alone
      // follows dumpQueenWhenLow. A false tendency only logs and falls through.
      if (standings[player].isWinning && standings[player].isLow) {
        if (dumpQueenWhenWinning) {
          if (verbose) {
            Log2.LogWarn("   Dumping QS as we are winning.");
          }
          return true;
        }
        if (verbose) {
          Log2.LogWarn("   Don't want to dump QS even though we are winning.");
        }
      } else if (standings[player].isLow) {
        if (dumpQueenWhenLow) {
          if (verbose) {
            Log2.LogWarn("   Dumping QS as we are high.");
          }
          return true;
        }
        if (verbose) {
          Log2.LogWarn("   Don't want to dump QS even though we are high.");
        }
      }

      // While PredictTrickWinner left the trick open, the players still to play decide first. Any
      // of them near the end, when we are not winning, refuses; any high player refuses; any low
      // player accepts.
      if (!lCantWinFlag) {
        List<sbyte> lRem = PlayersYetToPlay();
        if (ListUtil.a<sbyte>(lRem)) {
          if (!standings[player].isWinning && lRem.Any(IsNearEnd)) {
            if (verbose) {
              Log2.LogWarn("   Not dumping QS as it may cause the game to (near) end.");
            }
            pNearEndFlag = true;
            return false;
          }

          if (lRem.Any(IsHigh)) {
            if (verbose) {
              Log2.LogWarn("   Not dumping QS as a player to play is high.");
            }
            return false;
          }

          if (lRem.Any(IsLow)) {
            if (verbose) {
              Log2.LogWarn("   Dumping QS as a player to play is low.");
            }
            return true;
          }
        }
      }

      // Finally the taker's standing decides: low means dump, high means keep, and neither gives
      // null.
      if (standings[lShootingPlayer.Value].isLow) {
        if (verbose) {
          Log2.LogWarn($"   Dumping QS as {lLeaderType} ({lShootingPlayer}) is low.");
        }
        return true;
      }
      if (standings[lShootingPlayer.Value].isHigh) {
        if (verbose) {
          Log2.LogWarn($"   Not dumping QS as {lLeaderType} ({lShootingPlayer}) is high.");
        }
        return false;
      }

      if (verbose) {
        Log2.LogWarn("   No decision on dumping the QS.");
      }
      return null;
    }

    private CardAtom OpenTrickShooting()
    {
      // Chooses a lead while shooting. After the first trick, with hearts legal and held, it runs
      // hearts, plays a lower heart when many unseen hearts sit under it, or leads low hearts when
      // hearts cannot be run. It holds back when running hearts looks premature. Otherwise it
      // sorts the other suits into runnable, winner-topped, entry and no-entry groups and leads
      // from them, then tries the longest winning suit, the queen, the longest suit, and finally
      // the lowest legal card.
      if (logging) {
        Log2.LogWarn("OpenTrickShootAdvanced");
      }

      CardAtomGroup lRunnableSuits = new CardAtomGroup("RunnableSuits");
      CardAtomGroup lWinnableSuits = new CardAtomGroup("WinSuits");
      CardAtomGroup lEntrySuits = new CardAtomGroup("EntrySuits");
      CardAtomGroup lNonEntrySuits = new CardAtomGroup("NoEntrySuits");
      CardAtomGroup lVoidSuits = new CardAtomGroup("VoidSuits");

      Suit lLongestSuit = Suit.Unset;
      int lMaxLength = 0;

      Suit lLongestWinningSuit = Suit.Unset;
      int lMaxWinningLength = 0;

      int lPointsByRunnables = 0;
      int lPointsByWinnables = 0;

      // lUnknown starts as the number of unseen point cards. It later grows by the unseen cards
      // above the top card of each suit whose top card is beatable.
      int lUnknown = Filter(unseen, CardFilter.PointCards).NumCards;
      CardAtomGroup lMyHand = hands[player];

      bool lOpenTrickFlag = true;
      // Hearts are considered only when more than one trick is recorded and hearts are both legal
      // and held.
      if ((tricks.Length > 1) && CardAtomGroupExtensions.HasHeart(validCards) && myHearts.NumCards > 0) {
        // Run Runnable Hearts
        if (IsRunnable(Suit.Hearts)) {
          // LowestWinner gives our lowest heart above every unseen heart. The branch continues
          // only when that card is also our highest heart.
          CardAtom lNextOpen = LowestWinner(Suit.Hearts);
          myHearts.SortByRank(true);

          if ((lNextOpen != null) && lNextOpen.Matches(myHearts.Cards[0])) {
            if (verbose) {
              Log2.LogWarn("   Thinking of playing highest heart");
            }

            CardAtomGroup lWonHearts = new CardAtomGroup("Already Won Hearts");
            if (wonCards[player].NumCards > 0) {
              for (int v = 0; v < wonCards[player].NumCards; v++) {
                if (CardAtomExtensions.IsHeart(wonCards[player].Cards[v])) {
                  lWonHearts.AddCard(wonCards[player].Cards[v], false);
                }
              }
            }

            // Hearts already won are sorted high-first. Our next heart counts as higher than those
            // won when none were won, or when it is more than three ranks above the best won
            // heart.
            lWonHearts.SortByRank(true);
            if ((lWonHearts.NumCards == 0) ||
                ((int)lNextOpen.Rank > (int)lWonHearts.Cards[0].Rank + 3)) {
              if (verbose) {
                Log2.LogWarn("   Thinking of playing higher heart than already won");
              }

              // Counts unseen hearts below our second-highest heart, which is Cards[1] since
              // myHearts is high-first. More than 2 × (numPlayers − 1), or more than numPlayers −
              // 1, leads that heart; with 4 players that means more than 6 or more than 3.
              if (myHearts.NumCards >= 2) {
                unseenHearts.SortByRank(true);

                int lBeaters = 0;
                for (int v = 0; v < unseenHearts.NumCards; v++) {
                  if (unseenHearts.Cards[v].Rank < myHearts.Cards[1].Rank) {
                    lBeaters++;
                  }
                }

                if (lBeaters > (numPlayers - 1) * 2) {
                  if (verbose) {
                    Log2.LogWarn("   A lot of cards lower than second highest: " + lBeaters);
                  }

                  if (verbose) {
                    Log2.LogWarn("   Playing our second lowest heart: " + myHearts.Cards[1]);
                  }

                  return myHearts.Cards[1];
                } else if (lBeaters > (numPlayers - 1)) {
                  if (verbose) {
                    Log2.LogWarn("   A fair amount of cards lower than second highest: " + lBeaters);
                  }

                  if (verbose) {
                    Log2.LogWarn("   Playing a risky second lowest heart: " + myHearts.Cards[1]);
                  }

                  return myHearts.Cards[1];
                } else if (verbose) {
                  Log2.LogWarn("   Too few cards lower than second highest: " + lBeaters);
                }
              }
            }

            // Don't run if would lead to shoot!
            if ((myHearts.NumCards < lMyHand.NumCards) && (lWonHearts.NumCards == 0)) {
              // With non-hearts in hand, no hearts won yet, and the queen held or unseen, any
              // duckable spade, diamond or club suit postpones running hearts.
              if (CardAtomGroupExtensions.HasQueenOfSpades(mySpades) || CardAtomGroupExtensions.HasQueenOfSpades(unseenSpades)) {
                if (verbose) {
                  Log2.LogWarn("   Thinking of starting shoot with highest heart");
                }

                int lOtherDuckables = 0;
                for (sbyte v = 1; v < 4; v++) {
                  if (IsDuckable((Suit)v)) {
                    lOtherDuckables++;
                  }
                }

                if (lOtherDuckables > 0) {
                  if (verbose) {
                    Log2.LogWarn("   Might not be a good idea yet.");
                  }

                  lOpenTrickFlag = false;
                }
              }
            }
          }

          // A heart run chooses among the winner's Peers in our hearts by runStyle: 0 takes the
          // group's first card, 1 its last, and other values PickCard with randomMode.
          if ((lNextOpen != null) && lOpenTrickFlag) {
            CardAtomGroup lHeartsGroup = Peers(mySuits[0], lNextOpen);

            if (lHeartsGroup.NumCards > 1) {
              if (runStyle == 0) {
                lNextOpen = lHeartsGroup.GetFirstCard();
              } else if (runStyle == 1) {
                lNextOpen = lHeartsGroup.GetLastCard();
              } else {
                lNextOpen = CardAtomGroupExtensions.PickCard(lHeartsGroup, randomMode);
              }

              if (verbose) {
                Log2.LogWarn(
                    $"   Running (runnable) Hearts: {lNextOpen} ({lHeartsGroup.CardsToString()}, SRS: {runStyle})");
              }

              return lNextOpen;
            }
            
            if (verbose) {
              Log2.LogWarn($"   Running (runnable) Hearts: {lNextOpen}");
            }
            return lNextOpen;
          }
        }

        // Hearts are runnable but LowestWinner found nothing, so our top heart is led while
        // running is still allowed.
        if (IsRunnable(Suit.Hearts) && lOpenTrickFlag) {
          myHearts.SortByRank(true);

          if (verbose) {
            Log2.LogWarn("   Running (duckable) hearts: " + myHearts.Cards[0]);
          }
          return myHearts.Cards[0];
        }

        // Run Safe Hearts if can't win a run.
        if (!IsRunnable(Suit.Hearts)) {
          // Hearts that cannot be run: the lowest heart's Peers among the legal cards, picked by
          // randomMode.
          myHearts.SortByRank(false);

          CardAtomGroup lBeatable = Peers(validCards, myHearts.Cards[0]);
          CardAtom lCorrectHeart = CardAtomGroupExtensions.PickCard(lBeatable, randomMode);

          if (verbose) {
            Log2.LogWarn(
                $"   Playing beatable heart first: {lCorrectHeart} ({lBeatable.CardsToString()})");
          }
          return lCorrectHeart;
        }
      }

      // Discover suit properties.
      for (sbyte v = 0; v < 4; v++) {
        if (v == 0) {
          continue;
        }

        // Each non-heart suit lands in exactly one group as a marker card whose rank holds the
        // suit's card count, so sorting a group by rank orders suits by length. Runnable suits add
        // WinnableTricks to lPointsByRunnables; winner-topped and entry suits add unseen higher
        // counts to lPointsByWinnables. Empty suits go to lVoidSuits.
        int lNumCardsInSuit = mySuits[v].NumCards;
        if (lNumCardsInSuit > 0) {
          mySuits[v].SortByRank(true);

          if (IsRunnable((Suit)v)) {
            lRunnableSuits.AddCard((Suit)v, (Rank)lNumCardsInSuit, false);
            lPointsByRunnables += WinnableTricks((Suit)v);
          } else if (IsWinner(mySuits[v].Cards[0])) {
            lWinnableSuits.AddCard((Suit)v, (Rank)lNumCardsInSuit, false);
            lPointsByWinnables += CountUnseenHigher(mySuits[v].Cards[0]);
          } else if (HasEntry(mySuits[v])) {
            lEntrySuits.AddCard((Suit)v, (Rank)lNumCardsInSuit, false);
            lPointsByWinnables += CountUnseenHigher(mySuits[v].Cards[0]);
          } else {
            lNonEntrySuits.AddCard((Suit)v, (Rank)lNumCardsInSuit, false);
          }

          // Tracks the longest suit overall and the longest suit whose top card has nothing unseen
          // above it.
          if (lNumCardsInSuit > lMaxLength) {
            lLongestSuit = (Suit)v;
            lMaxLength = lNumCardsInSuit;
          }

          if (CountUnseenHigher(mySuits[v].Cards[0]) == 0) {
            if (lNumCardsInSuit > lMaxWinningLength) {
              lLongestWinningSuit = (Suit)v;
              lMaxWinningLength = lNumCardsInSuit;
            }
          } else {
            lUnknown += CountUnseenHigher(mySuits[v].Cards[0]);
          }
        } else {
          lVoidSuits.AddCard((Suit)v, (Rank)lNumCardsInSuit, false);
        }
      }

      // Run runnable suit
      if ((lRunnableSuits.NumCards > 0) && (lPointsByRunnables >= lUnknown)) {
        // Runnable suits are led only when their winnable tricks reach lUnknown. The first marker
        // after both sorts names the suit, and LowestWinner gives the card.
        lRunnableSuits.SortByRank(true);
        lRunnableSuits.SortBySuit(true);

        CardAtomGroup lMyRunnableSuitCards = OfSuit(validCards, lRunnableSuits.Cards[0].Suit);

        // Only runs when the runnable suit has a valid card.
        if (lMyRunnableSuitCards.HasCards()) {
          lMyRunnableSuitCards.SortByRank(true);
          CardAtom lRunnableCard = LowestWinner(lRunnableSuits.Cards[0].Suit);

          if (lRunnableCard != null) {
            if (verbose) {
              Log2.LogWarn("   Playing high card from runnable suit: " + lRunnableCard);
            }

            return lRunnableCard;
          } else if (verbose) {
            Log2.LogWarn("   No runnable suit card.");
          }
        }
      }

      // Play low card from suit with entry.
      if (lEntrySuits.NumCards > 0) {
        // Entry suits are tried longest first by marker rank. A suit qualifies when every other
        // player may still follow and more than three of it are unseen. Its lowest legal card is
        // led unless that card is the queen.
        lEntrySuits.SortByRank(true);

        foreach (CardAtom lEntryCard in lEntrySuits.Cards) {
          Suit lEntrySuit = lEntryCard.Suit;
          bool lPlayFlag = true;

          if (CountPlayersWithSuit(lEntrySuit) != (numPlayers - 1)) {
            lPlayFlag = false;
          }

          if (lPlayFlag && (unseenBySuit[(int)lEntrySuit].NumCards <= 3)) {
            lPlayFlag = false;
          }

          if (lPlayFlag) {
            CardAtomGroup lMyEntrySuit = OfSuit(validCards, lEntrySuit);
            lMyEntrySuit.SortByRank(false);

            // Only runs when the group has cards, and then reads its first card.
            if (lMyEntrySuit.HasCards() && !CardAtomExtensions.IsQueenOfSpades(lMyEntrySuit.Cards[0])) {
              if (verbose) {
                Log2.LogWarn("   Playing low card from suit with entry but no winner: " + lMyEntrySuit.Cards[0]);
              }

              return lMyEntrySuit.Cards[0];
            }
          }
        }
      }

      // Play low card from suit without entry.
      if (lNonEntrySuits.NumCards > 0) {
        // No-entry suits are tried shortest first, under the same two conditions and the same
        // queen exception.
        lNonEntrySuits.SortByRank(false);

        foreach (CardAtom lNonEntryCard in lNonEntrySuits.Cards) {
          Suit lNonEntrySuit = lNonEntryCard.Suit;
          bool lPlayFlag = true;

          if (CountPlayersWithSuit(lNonEntrySuit) != (numPlayers - 1)) {
            lPlayFlag = false;
          }

          if (lPlayFlag && (unseenBySuit[(int)lNonEntrySuit].NumCards <= 3)) {
            lPlayFlag = false;
          }

          if (lPlayFlag) {
            CardAtomGroup lMyNonEntrySuit = OfSuit(validCards, lNonEntrySuit);
            lMyNonEntrySuit.SortByRank(false);

            if (lMyNonEntrySuit.NumCards > 0 && !CardAtomExtensions.IsQueenOfSpades(lMyNonEntrySuit.Cards[0])) {
              if (verbose) {
                Log2.LogWarn("   Playing low card from suit with with no entry: " + lMyNonEntrySuit.Cards[0]);
              }

              return lMyNonEntrySuit.Cards[0];
            }
          }
        }
      }

      // Play runnable suit out of order. 
      if (lRunnableSuits.NumCards > 0) {
        // Runnable suits are tried again without the lUnknown test. Each pass leads LowestWinner
        // of the first marker's suit when that card is legal and not the queen. An iterated spade
        // marker is only allowed when it is the sole runnable suit.
        lRunnableSuits.SortByRank(true);

        foreach (CardAtom lMostSuitCard in lRunnableSuits.Cards) {
          Suit lRunnableSuit = lMostSuitCard.Suit;
          CardAtomGroup lMyRunnableSuitCards = OfSuit(validCards, lRunnableSuits.Cards[0].Suit);

          if ((lRunnableSuit != Suit.Spades) || (lRunnableSuits.NumCards <= 1)) {
            lMyRunnableSuitCards.SortByRank(true);
            CardAtom lRunnableCard = LowestWinner(lRunnableSuits.Cards[0].Suit);

            if ((lRunnableCard != null) && !CardAtomExtensions.IsQueenOfSpades(lRunnableCard) 
                                        && validCards.ContainsCard(lRunnableCard)) {
              if (verbose) {
                Log2.LogWarn("   Playing high card from runnable suit disregarding discards: " + lRunnableCard);
              }

              return lRunnableCard;
            }
          }
        }
      }

      // Play winner from longest valid suit.
      if (lLongestWinningSuit != Suit.Unset) {
        // From the longest suit topped by an unbeatable card, with the queen excluded, picks among
        // the Peers of our highest legal card there.
        CardAtomGroup lMyValidSuit = OfSuit(validCards, lLongestWinningSuit);
        lMyValidSuit.RemoveExistingCard(Suit.Spades, Rank.Queen);

        if (lMyValidSuit.NumCards > 0) {
          lMyValidSuit.SortByRank(true);
          CardAtom lValidSuitCard = 
            CardAtomGroupExtensions.PickCard(Peers(validCards, lMyValidSuit.Cards[0]), randomMode);

          if (verbose) {
            Log2.LogWarn("   Playing a winner from the longest valid suit which has one: " + lValidSuitCard);
          }
          return lValidSuitCard;
        }
      }

      if ((cardsInTrick > 1) && heartsBroken) {
        CardAtomGroup lHearts = OfSuit(validCards, Suit.Hearts);
        if (lHearts.NumCards > 0) {
          lHearts.SortByRank(true);
          if (CountUnseenHigher(lHearts.Cards[0]) == 0) {
            CardAtom lCandidate = LowestWinner(Suit.Hearts);
            if (verbose) {
              Log2.LogWarn("   Playing a winning heart: " + lCandidate);
            }
            return lCandidate;
          }
        }
      }

      // Play Queen of Spades (as can win)
      if (CardAtomGroupExtensions.HasQueenOfSpades(validCards)) {
        // The queen is led when it is legal and the lowest unseen spade is below it.
        unseenSpades.SortByRank(false);
        // Only runs when a spade is still unseen, and then reads the first unseen spade.
        if (unseenSpades.HasCards() && (unseenSpades.Cards[0].Rank < Rank.Queen)) {
          if (verbose) {
            Log2.LogWarn("   Playing the winning Queen of Spades: ");
          }

          return new CardAtom(Suit.Spades, Rank.Queen);
        }
      }
      // Play Longest Suit (even if can't win).
      else if ((lLongestSuit != Suit.Unset) && (CountPlayersWithSuit(lLongestSuit) == (numPlayers - 1))) {
        // Otherwise the lowest legal card of our longest suit is led, if every other player may
        // still hold that suit.
        CardAtomGroup lMyValidSuit = OfSuit(validCards, lLongestSuit);

        if (lMyValidSuit.NumCards > 0) {
          lMyValidSuit.SortByRank(false);
          if (verbose) {
            Log2.LogWarn("   Playing a low card from the longest suit: " + lMyValidSuit.Cards[0]);
          }
          return lMyValidSuit.Cards[0];
        }
      }

      // The last choice is the lowest legal card; an empty validCards returns null.
      validCards.SortByRank(false);

      if (validCards.IsEmpty()) {
        Log2.LogStep("No valid cards.");
        return null;
      }

      if (verbose) {
        Log2.LogWarn("   Playing the lowest valid card: " + validCards.Cards[0]);
      }
      return validCards.Cards[0];
    }

    private CardAtom FollowSuitShooting(sbyte pShootType)
    {
      // Chooses a card while shooting and able to follow. It takes the trick when the trick
      // carries points or the hand can dominate, using the cheapest winning card when effectively
      // last, else a lowest winner or the highest card. Otherwise it plays low and avoids the
      // queen.
      if (logging) {
        Log2.LogWarn("FollowSuitShootAdvanced");
      }

      CardAtomGroup lMyHand = hands[player];

      // Play QS
      if (pShootType == 7 && CardAtomGroupExtensions.HasQueenOfSpades(mySpades)) {
        // Shoot code 7 throws our queen onto a king or ace of spades already in the trick.
        if (currentTrick.ContainsCard(Suit.Spades, Rank.King) || currentTrick.ContainsCard(Suit.Spades, Rank.AceHigh)) {
          if (verbose) {
            Log2.LogWarn("   Dumping the queen of spades");
          }
          return new CardAtom(Suit.Spades, Rank.Queen);
        }
      }

      // validCards holds only the led suit here and goes low-first. The loops and the Cards[0] and
      // Cards[NumCards - 1] reads below rely on that order.
      validCards.SortByRank(false);

      CardAtom lHighestPlayed = currentTrick.GetHighestOfSuit(leadSuit);
      bool lPointsInTrick = false;
      bool lEasyToDominate = false;

      if (Filter(currentTrick, CardFilter.PointCards).NumCards > 0) {
        lPointsInTrick = true;
      }

      if (heartsBroken && IsRunnable(Suit.Hearts)) {
        lEasyToDominate = true;
      }

      // Without runnable broken hearts, the hand still counts as dominant when runnable non-heart
      // suits among the legal cards offer at least as many winnable tricks as there are unseen
      // point cards.
      if (!lEasyToDominate) {
        int lCanBeat = 0;
        int lTricks = 0;
        CardAtomGroup lPossHighs = Filter(unseen, CardFilter.PointCards);
        for (Suit v = Suit.Hearts; v <= Suit.Clubs; v++) {
          if (v == Suit.Hearts) {
            continue;
          }

          CardAtomGroup lMinor = OfSuit(validCards, v);
          if (lMinor.NumCards > 0) {
            lMinor.SortByRank(true);
            if (IsRunnable(v)) {
              lCanBeat++;
              lTricks += WinnableTricks(v);
            }
          }
        }

        if ((lTricks >= lPossHighs.NumCards) && (lCanBeat != 0)) {
          lEasyToDominate = true;
        }
      }

      // A pointless trick led in diamonds or clubs clears the dominant flag during the first three
      // tricks.
      if (!lPointsInTrick && lEasyToDominate 
           && (tricks.Length < 3) && (leadSuit != Suit.Spades) && (leadSuit != Suit.Hearts)) {
        lEasyToDominate = false;
      }

      // Win with the Queen of Spades if possible.
      if ((currentTrick.NumCards == (numPlayers - 1)) && CardAtomGroupExtensions.HasQueenOfSpades(validCards) && 
            (leadSuit == Suit.Spades) && (lHighestPlayed.Rank < Rank.Queen)) {
        // As last player on a spade lead below the queen, the queen is played to take the trick
        // when the king or ace is still unseen, every held suit is runnable, and more than three
        // tricks are recorded.
        if (unseenSpades.ContainsCard(Suit.Spades, Rank.King) || unseenSpades.ContainsCard(Suit.Spades, Rank.AceHigh)) {
          bool lDumpQS = true;

          for (sbyte v = 0; v < 4; v++) {
            if (mySuits[v].NumCards > 0 && !IsRunnable((Suit)v)) {
              lDumpQS = false;
            }
          }

          if (lDumpQS && (tricks.Length > 3)) {
            if (verbose) {
              Log2.LogWarn("   Using this chance to win with the Queen of Spades");
            }

            return new CardAtom(Suit.Spades, Rank.Queen);
          }
        }
      }

      if (lPointsInTrick || lEasyToDominate) {
        // Effectively last, or last with no points down: plays the lowest legal card that beats
        // the trick, skipping the queen while we also hold the king or ace.
        if (IsEffectivelyLast() || (!lPointsInTrick && (currentTrick.NumCards == (numPlayers - 1)))) {
          foreach (CardAtom lCard in validCards.Cards) {
            if (lCard.Rank > lHighestPlayed.Rank) {
              if (!CardAtomExtensions.IsQueenOfSpades(lCard) || !CardAtomGroupExtensions.HasKingOrAceOfSpades(lMyHand)) {
                if (verbose) {
                  Log2.LogWarn("   In good pos, so playing lowest card that will take the trick");
                }
                return lCard;
              }
            }
          }
        }

        // Run a low winner.
        CardAtom lLowWinner = LowestWinner(lHighestPlayed.Suit);
        if ((lLowWinner != null) && (lLowWinner.Rank > lHighestPlayed.Rank)) {
          if (verbose) {
            Log2.LogWarn("   Taking trick with a low winner");
          }
          return lLowWinner;
        }

        // With no points in the trick, our highest card is played if it wins. With points and no
        // winning card, the queen is played if legal, else our highest card.
        if (!lPointsInTrick) {
          if (validCards.Cards[validCards.NumCards - 1].Rank > lHighestPlayed.Rank) {
            if (verbose) {
              Log2.LogWarn("   Trying to take the trick with out highest card");
            }
            return validCards.Cards[validCards.NumCards - 1];
          }
        } else {
          if (CardAtomGroupExtensions.HasQueenOfSpades(validCards)) {
            if (verbose) {
              Log2.LogWarn("   Can't win so abandoning shoot");
            }
            return new CardAtom(Suit.Spades, Rank.Queen);
          }

          if (verbose) {
            Log2.LogWarn("   Playing out highest card");
          }
          return validCards.Cards[validCards.NumCards - 1];
        }
      }

      // Avoid QS.
      if (CardAtomGroupExtensions.HasQueenOfSpades(validCards) && (validCards.NumCards > 1)) {
        // The queen is removed from validCards when other cards remain, then the lowest card goes.
        validCards.RemoveCard(Suit.Spades, Rank.Queen);
      }

      if (verbose) {
        Log2.LogWarn("   Playing !to take the trick");
      }

      return validCards.Cards[0];
    }

    private CardAtom DiscardShooting()
    {
      // Void while shooting: throws the lowest legal card of the shortest non-heart suit. Only
      // when just hearts remain does it throw the highest legal card.
      if (logging) {
        Log2.LogWarn("DontFollowSuitShootAdvanced");
      }

      Suit lShortestSuit = Suit.Unset;
      // 14 exceeds any suit's length, so the first held non-heart suit replaces it.
      int lShortestLength = 14;

      for (Suit v = Suit.Hearts; v <= Suit.Clubs; v++) {
        if (v == Suit.Hearts) {
          continue;
        }

        int lLength = OfSuit(validCards, v).NumCards;
        if ((lLength > 0) && (lLength < lShortestLength)) {
          lShortestSuit = v;
          lShortestLength = lLength;
        }
      }

      if (lShortestSuit != Suit.Unset) {
        CardAtomGroup lMySuit = OfSuit(validCards, lShortestSuit);
        lMySuit.SortByRank(false);
        if (verbose) {
          Log2.LogWarn("   Playing lowest non-point card in shortest suit: " + lMySuit.Cards[0]);
        }

        return lMySuit.Cards[0];
      }

      // Just in case...
      validCards.SortByRank(true);
      if (verbose) {
        Log2.LogWarn("   Only hearts left: " + validCards.Cards[0]);
      }
      return validCards.Cards[0];
    }

    private CardAtomGroup Filter(CardAtomGroup pAtomGroup, CardFilter pFlag)
    {
      // Returns a new group with the matching cards in source order; the source group is left as
      // it was.
      CardAtomGroup lAtomGroupReturn = 
        new CardAtomGroup(string.Format("{0}_[{1}]", pAtomGroup.Name, pFlag));

      for (int v = 0; v < pAtomGroup.NumCards; v++) {
        if (MatchesFilter(pFlag, pAtomGroup.Cards[v])) {
          lAtomGroupReturn.AddCard(pAtomGroup.Cards[v], false);
        }
      }

      return lAtomGroupReturn;
    }

    private bool MatchesFilter(CardFilter pFlag, CardAtom pCard)
    {
      // Rank bands: Low is below six, Midrange six to ten, and High above ten. PointCards means
      // every heart plus the queen of spades, whatever queenIsPoint says. An unknown filter logs
      // and matches nothing.
      switch (pFlag) {
      case CardFilter.Low:
        return pCard.Rank < Rank.Six;

      case CardFilter.Midrange:
        return (pCard.Rank >= Rank.Six) && (pCard.Rank <= Rank.Ten);

      case CardFilter.High:
        return (pCard.Rank > Rank.Ten);

      case CardFilter.BelowQueen:
        return (pCard.Rank < Rank.Queen);

      case CardFilter.BelowKing:
        return (pCard.Rank < Rank.King);

      case CardFilter.AceOrKing:
        return (pCard.Rank >= Rank.King);

      case CardFilter.QueenOrAbove:
        return (pCard.Rank >= Rank.Queen);

      case CardFilter.NonSpades:
        return (pCard.Suit != Suit.Spades);

      case CardFilter.Minors:
        return (pCard.Suit == Suit.Clubs) || (pCard.Suit == Suit.Diamonds);

      case CardFilter.PointCards:
        return (pCard.Suit == Suit.Hearts) || (pCard.Suit == Suit.Spades && pCard.Rank == Rank.Queen);

      default:
        Log2.LogNoteS(null);
        return false;
      }
    }

    private bool Setup(GameInput pStateInfo, PlayerAction pRequested, sbyte pCurrentPlayer)
    {
      // Setup Primary Data.
      if ((pStateInfo == null) || (pStateInfo.passRules == null) || (pStateInfo.options == null)
           || (pStateInfo.playerInfos?.Length != pStateInfo.playerCount)) {
        // Input must carry pass rules, options and exactly playerCount player infos; otherwise
        // setup stops and returns false.
        Log2.LogNoteD(null);
        return false;
      }

      // Copies options, seats and player index into fields. It then builds standings, card groups,
      // trick history, the unseen pool and the tendencies drawn for this decision. The hand check
      // below also returns false when the current player's hand is missing.
      numPlayers = pStateInfo.playerCount;
      leader = pStateInfo.leaderIndex;
      startingPlayer = pStateInfo.startingPlayer;
      passCount = pStateInfo.passRules.passCount;
      gameLength = pStateInfo.options.gameLength;
      extendedScoring = pStateInfo.options.extendedScoring;
      strictHeartsLead = pStateInfo.options.strictHeartsLead;
      queenIsPoint = pStateInfo.options.queenIsPoint;
      pointsOnFirstTrick = pStateInfo.options.pointsOnFirstTrick;
      bonusCard = (pStateInfo.options.bonusCard != null) ? (new CardAtom(pStateInfo.options.bonusCard)) : null;
      twoOfClubsStarts = pStateInfo.options.twoOfClubsStarts;
      shootRule = pStateInfo.options.shootRule;
      player = pCurrentPlayer;
      action = pRequested;

      standings = new PlayerStanding[numPlayers];
      for (sbyte v = 0; v < numPlayers; v++) {
        standings[v] = new PlayerStanding() {
            score = pStateInfo.playerInfos[v].score,
            passTarget = pStateInfo.playerInfos[v].passTarget
        };
      }

      // Logging is limited to debugPlayer when one is named, and verbose output requires logging.
      logging = pStateInfo.debugMode;
      debugPlayer = pStateInfo.debugPlayer;
      verbose = pStateInfo.verboseLog;
      if (logging && debugPlayer.HasValue && (debugPlayer != player)) {
        logging = false;
      }

      if (verbose && !logging) {
        verbose = false;
      }

      // randomMode is fixed at 0, so the Random helpers draw real random values rather than the
      // fixed minimum of mode 1 or the fixed maximum of mode 2.
      randomMode = 0;

      if (!ArrayUtil.A<CardAtomGroup>(pStateInfo.hands, pCurrentPlayer, true, true)) {
        Log2.LogStep("Hand not found: " + player);
        return false;
      }

      // Debug.
      if (logging) {
        if (pRequested == PlayerAction.PassCards) {
          Log2.LogVerbose("-------------------------------------------------------------");
          Log2.LogVerbose("GETTING PASS CARDS FOR PLAYER " + player);
          Log2.LogVerbose("-------------------------------------------------------------");
        } else if (pRequested == PlayerAction.PlayCard) {
          Log2.LogVerbose("-------------------------------------------------------------");
          Log2.LogVerbose("GET PLAY CARD FOR PLAYER " + player);
          Log2.LogVerbose("-------------------------------------------------------------");
        } else if (pRequested == PlayerAction.ChooseShoot) {
          Log2.LogVerbose("-------------------------------------------------------------");
          Log2.LogVerbose("GET COMP SHOOT TYPE FOR PLAYER " + player);
          Log2.LogVerbose("-------------------------------------------------------------");
        } else {
          Log2.LogNoteM(null);
        }

        if (pRequested != PlayerAction.PassCards) {
          Log2.LogWarn($"Hand: {player}, NumP: {numPlayers},  " + 
                         $"CurP: {startingPlayer}, Ldr: {leader}, Ntp: {passCount},  Rnd: {randomMode}.");
        }
      }

      // Under the debug check with logging on, the scores are replaced by a fixed list of four
      // values.
      if (DebugSettings.a() && logging) {
        short[] lScores = new short[]{5, 10, 0, 10};
        for (sbyte v = 0; v < numPlayers; v++) {
          standings[v].score = lScores[v];
        }
        
        for (int v = 0; v < 10; v++) {
          Log2.LogVerbose("!!!!!!!!!!!!!!!!!");
        }
        for (sbyte v = 0; v < numPlayers; v++) {
          Log2.LogVerbose("*** Setting Score of P" + v + " to " 
                                + standings[v].score + " ***");
        }
        for (int v = 0; v < 10; v++) {
          Log2.LogVerbose("!!!!!!!!!!!!!!!!!");
        }
      }

      // Copy Hands and Trick Data.
      hands = new CardAtomGroup[numPlayers];
      passedCards = new CardAtomGroup[numPlayers];
      playedCards = new CardAtomGroup[numPlayers];
      wonCards = new CardAtomGroup[numPlayers];
      scoreCards = new CardAtomGroup[numPlayers];

      deck = new CardAtomGroup(pStateInfo.deck);

      for (sbyte v = 0; v < numPlayers; v++) {
        // Each seat's groups are wrapped in new CardAtomGroup objects and renamed below.
        hands[v] = new CardAtomGroup(ArrayUtil.a<CardAtomGroup>(pStateInfo.hands, v, true, true));
        passedCards[v] = new CardAtomGroup(ArrayUtil.a<CardAtomGroup>(pStateInfo.passedCards, v, true, true));
        playedCards[v] = new CardAtomGroup(ArrayUtil.a<CardAtomGroup>(pStateInfo.playedCards, v, true, true));
        wonCards[v] = new CardAtomGroup(ArrayUtil.a<CardAtomGroup>(pStateInfo.wonCards, v, true, true));
        scoreCards[v] = new CardAtomGroup(ArrayUtil.a<CardAtomGroup>(pStateInfo.scoreCards, v, true, true));
      }

      deck.Name = "Deck";

      // Naming
      for (sbyte v = 0; v < numPlayers; v++) {
        hands[v].Name = "Hand" + v;
        passedCards[v].Name = "Pass" + v;
        playedCards[v].Name = "Play" + v;
        wonCards[v].Name = "Win" + v;
        scoreCards[v].Name = "Scr" + v;
      }

      // Copy Tricks Played.
      tricks = new TrickRecord[ListUtil.B<TrickRecord>(pStateInfo.trickHistory, false)];
      for (int v = 0; v < tricks.Length; v++) {
        tricks[v] = new TrickRecord(pStateInfo.trickHistory[v]);
      }

      // Get Unseen by Current Player Cards.
      unseen = new CardAtomGroup("Unseen");
      // The unseen pool is every card currently in the other players' hands, as given in the
      // input. unseenBySuit splits it by suit index: 0 hearts, 1 spades, 2 diamonds, 3 clubs.
      for (sbyte v = 0; v < numPlayers; v++) {
        if (v == player) {
          continue;
        }

        for (int u = 0; u < hands[v].NumCards; u++) {
          unseen.AddCard(hands[v].Cards[u], false);
        }
      }
      unseenBySuit = new CardAtomGroup[4];
      for (sbyte b = 0; b < 4; b++) {
        string lName = string.Format("Unseen_{0}", ((Suit)b).ToString()[0]);
          
        unseenBySuit[b] = new CardAtomGroup(lName);

        for (int u = 0; u < unseen.NumCards; u++) {
          CardAtom lCard = unseen.Cards[u];
          if ((sbyte)lCard.Suit == b) {
            unseenBySuit[b].AddCard(lCard, false);
          }
        }
      }
      // These aliases are the same group objects as the unseenBySuit entries, so sorting through
      // one name also reorders the other.
      unseenHearts = unseenBySuit[(int)Suit.Hearts];
      unseenSpades = unseenBySuit[(int)Suit.Spades];
      unseenDiamonds = unseenBySuit[(int)Suit.Diamonds];
      unseenClubs = unseenBySuit[(int)Suit.Clubs];

      if (pStateInfo.resetPassing) {
        deck.Print("");
        unseen.PrintSorted("");
        unseenHearts.PrintSorted("");
        unseenSpades.PrintSorted("");
        unseenDiamonds.PrintSorted("");
        unseenClubs.PrintSorted("");
      }

      if (pStateInfo.resetHands) {
        for (sbyte v = 0; v < numPlayers; v++) {
          hands[v].PrintSorted("");
        }
      }

      if (pStateInfo.resetOwnHand && logging) {
        if (!debugPlayer.HasValue || (player == debugPlayer)) {
          hands[player].PrintSorted("");
        }
      }

      // Standings.
      minScore = standings.Min(s => s.score);
      maxScore = standings.Max(s => s.score);
      // minScore and maxScore hold the extreme scores. isWinning marks every seat on the minimum
      // and isLosing every seat on the maximum, so ties mark several seats.
      for (sbyte v = 0; v < numPlayers; v++) {
        PlayerStanding lStanding = standings[v];
        lStanding.isWinning = lStanding.score == minScore;
        lStanding.isLosing = lStanding.score == maxScore;
      }

      // isLow and isHigh are set only when the spread reaches a quarter of gameLength. Low means
      // within a third of the spread above the minimum, and high means within a third below the
      // maximum. Example: scores 10, 40, 55, 70 with gameLength 100 give spread 60; low is at most
      // 30 (10) and high at least 50 (55 and 70).
      if (minScore != maxScore) {
        short lSpread = (short)(maxScore - minScore);
        if (lSpread >= gameLength / 4) {
          int lLowLimit = minScore + lSpread / 3;
          int lHighLimit = maxScore - lSpread / 3;
          for (sbyte v = 0; v < numPlayers; v++) {
            PlayerStanding lStanding = standings[v];
            if (lStanding.score <= lLowLimit) {
              lStanding.isLow = true;
            }
            if (lStanding.score >= lHighLimit) {
              lStanding.isHigh = true;
            }
          }
        }
      }

      if (logging) {
        for (sbyte v = 0; v < numPlayers; v++) {
          Log2.LogProgress(string.Format("Player {0}: {1}.", v, standings[v]));
        }
      }

      // shootPoints is the value of the queen plus all 13 hearts under the current scoring;
      // standard scoring gives 13 + 13 = 26.
      shootPoints = PointValue(Suit.Spades, Rank.Queen);
      for (sbyte r = 2; r <= 14; r++) {
        shootPoints += PointValue(Suit.Hearts, (Rank)r);
      }

      // Player tendencies.
      int lPlayHigh = pStateInfo.playerInfos[player].stats.PlayHigh;
      int lPassAllHigh = pStateInfo.playerInfos[player].stats.PassAllHigh;
      int lPlayFirstHigh = pStateInfo.playerInfos[player].stats.PlayFirstHigh;
      int lDumpPointCards = pStateInfo.playerInfos[player].stats.DumpPointCards;
      int lShootHeartsHigh = pStateInfo.playerInfos[player].stats.ShootHeartsHigh;
      int lAvoidHeartSuit = pStateInfo.playerInfos[player].stats.AvoidHeartSuit;
      int lDumpQueenHigh = pStateInfo.playerInfos[player].stats.DumpQueenHigh;
      int lDumpQueenWeight = pStateInfo.playerInfos[player].stats.DumpQueenWeight;

      // Each tendency compares RandomUpTo(10) with the player's stat, so a higher stat makes the
      // tendency more likely. runStyle is copied straight from the stats.
      passHearts = RandomUpTo(10) <= lPlayHigh;
      passAceOfHearts = RandomUpTo(10) <= lPassAllHigh;
      passOneHeart = RandomUpTo(10) <= lPlayFirstHigh;
      dumpPoints = RandomUpTo(10) <= lDumpPointCards;
      dumpSecondHeart = RandomUpTo(10) <= lShootHeartsHigh;
      shootNeedsAceOfHearts = RandomUpTo(10) <= lAvoidHeartSuit;
      dumpQueenWhenLow = RandomUpTo(10) <= lDumpQueenHigh;
      dumpQueenWhenWinning = RandomUpTo(10) <= lDumpQueenWeight;
      runStyle = pStateInfo.playerInfos[player].stats.StartRoundSafe;

      if (logging && (action > PlayerAction.PassCards)) {
        Log2.LogProgress(string.Format("[Player {0}]  ", startingPlayer));
        Log2.LogProgress("[ " 
            + string.Format("PHS: {0} ({1}) ", BoolFormatter.b(passHearts), lPlayHigh)
            + string.Format("PAH: {0} ({1}) ", BoolFormatter.b(passAceOfHearts), lPassAllHigh)
            + string.Format("DPC: {0} ({1}) ", BoolFormatter.b(dumpPoints), lDumpPointCards)
            + string.Format("D2H: {0} ({1}) ", BoolFormatter.b(dumpSecondHeart), lShootHeartsHigh)
            + string.Format("SAH: {0} ({1}) ", BoolFormatter.b(shootNeedsAceOfHearts), lAvoidHeartSuit)
            + string.Format("DQL: {0} ({1}) ", BoolFormatter.b(dumpQueenWhenLow), lDumpQueenHigh)
            + string.Format("DQW: {0} ({1}) ", BoolFormatter.b(dumpQueenWhenWinning), lDumpQueenWeight)
            + string.Format("SRS: {0} ]", runStyle));
      }

      return true;
    }

    private int RandomUpTo(int pN)
    {
      // Mode 1 returns the lowest value and mode 2 the highest; mode 0 calls
      // DataHelpers.RandomRange(1, pN + 1).
      if (randomMode == 1) {
        return 1;
      }

      if (randomMode == 2) {
        return pN;
      }

      return DataHelpers.RandomRange(1, pN + 1);
    }

    private int RandomIndex(int pN)
    {
      // Mode 1 returns index 0 and mode 2 the last index, or 0 for an empty range.
      if (randomMode == 1) {
        return 0;
      }

      if (randomMode == 2) {
        return (pN > 0) ? pN - 1 : 0;
      }

      return DataHelpers.RandomRange(0, pN);
    }

    private int RandomBetween(int pN, int pM)
    {
      // pM is inclusive, so it is passed to RandomRange as pM + 1.
      if (randomMode == 1) {
        return pN;
      }

      if (randomMode == 2) {
        return pM;
      }

      return DataHelpers.RandomRange(pN, pM + 1);
    }

    private bool RandomBool()
    {
      if (randomMode == 1) {
        return false;
      }

      if (randomMode == 2) {
        return true;
      }

      return DataHelpers.RandomBool();
    }

    private bool RandomChance(int pN)
    {
      // True when RandomIndex does not return 0. In mode 1 that is never; in mode 2 it happens
      // whenever pN > 1.
      return RandomIndex(pN) > 0;
    }

    private bool UpdateTrickState()
    {
      // Rebuilds the trick-level state: tricks played, broken hearts, whether the queen fell,
      // points per player, the current trick in seat order from the leader, and which players may
      // still hold each suit. Fails when mySuits is unset, when the player count is not 3 or 4, or
      // when a needed trick record is missing.
      if (mySuits == null) {
        Log2.LogStep("UpdateSuitLists() was not called.");
        return false;
      }

      // A 3-player deal has 17 tricks and a 4-player deal has 13.
      tricksPerHand = 0;
      if (numPlayers == 3) {
        tricksPerHand = 17;
      } else if (numPlayers == 4) {
        tricksPerHand = 13;
      } else {
        Log2.LogStep(string.Format("Not supported for {0} players.", numPlayers));
        return false;
      }

      heartsBroken = false;
      queenPlayed = false;
      // Without strict hearts lead, hearts count as broken from the start.
      if (!strictHeartsLead) {
        heartsBroken = true;
      }

      CardAtomGroup lMyHand = hands[player];
      // Cross-checks tricks played: cards gone from our hand, minus our card in the current trick,
      // should equal the recorded tricks plus that card. Example: 13 tricks, 5 in hand and 1
      // played give 7, against 6 records + 1. On a mismatch a throttled warning is logged, with
      // throttling reset when the message changes, and the recorded count is used.
      tricksPlayed = (short)(tricksPerHand - lMyHand.NumCards - playedCards[player].NumCards);
      int lExpected = tricks.Length + playedCards[player].NumCards;
      if (tricksPlayed != lExpected) {
        string lMessage = string.Format("Number of tricks played {0} is not ({1} + {2}).", 
                                        tricksPlayed, tricks.Length, playedCards[player].NumCards);
        if (!StringUtil.A(lMessage, lastTrickWarning)) {
          trickWarningTime = null;
        }
        Log2.IsDueNotice(ref trickWarningTime, 0.5, lMessage);
        lastTrickWarning = lMessage;
        tricksPlayed = (short)lExpected;
      }

      if (logging) {
        Log2.LogWarn("Tricks played: " + tricksPlayed);
      }

      // onlyMyPoints stays true only while every trick with points went to this seat; pointsTaken
      // sums trick points per winner.
      onlyMyPoints = true;
      pointsTaken = new short[numPlayers];
      for (int v = 0; v < tricksPlayed; v++) {
        TrickRecord lTrick = ArrayUtil.a<TrickRecord>(tricks, v, true, true);
        if (lTrick == null) {
          return false;
        }

        for (int u = 0; u < lTrick.cards.NumCards; u++) {
          CardAtom lCard = lTrick.cards.A(u);
          if (lCard.Suit == Suit.Hearts) {
            heartsBroken = true;
          }
          if (lCard.Matches(Suit.Spades, Rank.Queen)) {
            queenPlayed = true;
          }
        }

        short lPoints = TrickPoints(tricks[v].cards);
        if ((lPoints > 0) && (tricks[v].winner != player)) {
          onlyMyPoints = false;
        }
        pointsTaken[tricks[v].winner] += lPoints;
      }

      // Collects the current trick in play order, starting at the leader and wrapping modulo
      // numPlayers. The k-th card is then seat (leader + k) % numPlayers, which TrickWinner relies
      // on.
      cardsInTrick = 0;
      trickPoints = 0;
      trickPointsByPlayer = new short[numPlayers];
      currentTrick = new CardAtomGroup("CurTrick");
      for (int v = leader; v < leader + numPlayers; v++) {
        int lIdx = v % numPlayers;
        if (playedCards[lIdx].NumCards == 1) {
          cardsInTrick++;
          trickPointsByPlayer[lIdx] = PointValue(playedCards[lIdx].Cards[0]);
          trickPoints += trickPointsByPlayer[lIdx];
          currentTrick.AddCard(playedCards[lIdx].Cards[0], false);
        } else {
          trickPointsByPlayer[lIdx] = 0;
        }
      }

      leadSuit = Suit.Unset;
      if (cardsInTrick > 0) {
        leadSuit = currentTrick.Cards[0].Suit;
      }

      for (int v = 0; v < currentTrick.NumCards; v++) {
        CardAtom lCard = currentTrick.Cards[v];
        if (lCard.Matches(Suit.Spades, Rank.Queen)) {
          queenPlayed = true;
        }
        if (lCard.Suit == Suit.Hearts) {
          heartsBroken = true;
        }
      }

      // mayHaveSuit starts all true. A player who did not follow a trick's lead suit loses that
      // suit in both tables. Only mayHaveSuit also drops our own empty suits and, for other
      // players, any suit with no unseen cards left.
      mayHaveSuit = new bool[numPlayers, 4];
      mayHaveSuitExt = new bool[numPlayers, 4];
      for (int v = 0; v < numPlayers; v++) {
        for (sbyte s = 0; s < 4; s++) {
          mayHaveSuit[v, s] = true;
          mayHaveSuitExt[v, s] = true;
        }
      }

      for (int v = 0; v < tricksPlayed; v++) {
        TrickRecord lTrick = tricks[v];
        for (int u = 0; u < numPlayers; u++) {
          if ((u != lTrick.leader) && (lTrick.cards.A(u).Suit != lTrick.cards.A(lTrick.leader).Suit)) {
            mayHaveSuit[u, (int)lTrick.cards.A(lTrick.leader).Suit] = false;
            mayHaveSuitExt[u, (int)lTrick.cards.A(lTrick.leader).Suit] = false;
          }
        }
      }

      for (sbyte s = 0; s < 4; s++) {
        if (mySuits[s].NumCards == 0) {
          mayHaveSuit[player, s] = false;
        }
      }

      for (sbyte s = 0; s < 4; s++) {
        if (unseenBySuit[s].NumCards == 0) {
          for (int v = 0; v < numPlayers; v++) {
            if (v != player) {
              mayHaveSuit[v, s] = false;
            }
          }
        }
      }

      if (logging) {
        Log2.LogWarn(currentTrick.ToString());
      }

      if (DebugSettings.a() && logging) {
        for (int v = 0; v < numPlayers; v++) {
          for (sbyte s = 0; s < 4; s++) {
            if (!mayHaveSuit[v, s]) {
              Log2.LogWarn("Player " + v + " has no " + ((Suit)s));
            }
            if (!mayHaveSuitExt[v, s]) {
              Log2.LogWarn("Player " + v + " has no " + ((Suit)s) + " (ext)");
            }
          }
        }
      }

      return true;
    }

    private void UpdateSuitLists()
    {
      // Splits our hand into four suit groups indexed by Suit (0 hearts through 3 clubs) and
      // points myHearts through myClubs at them. This replaces any groups earlier steps sorted or
      // trimmed. The high, mid and low subsets are built only for play-stage actions.
      CardAtomGroup lMyHand = hands[player];
      mySuits = new CardAtomGroup[4];
      for (int v = 0; v < 4; v++) {
        mySuits[v] = new CardAtomGroup(((Suit)v).ToString());
        for (int u = 0; u < lMyHand.NumCards; u++) {
          if ((int)lMyHand.Cards[u].Suit == v) {
            mySuits[v].AddCard(lMyHand.Cards[u], false);
          }
        }
      }

      myHearts = mySuits[0];
      mySpades = mySuits[1];
      myDiamonds = mySuits[2];
      myClubs = mySuits[3];

      if (action >= PlayerAction.PlayCard) {
        highHearts = Filter(myHearts, CardFilter.High);
        midHearts = Filter(myHearts, CardFilter.Midrange);
        lowHearts = Filter(myHearts, CardFilter.Low);
        highSpades = Filter(mySpades, CardFilter.High);
        midSpades = Filter(mySpades, CardFilter.Midrange);
        lowSpades = Filter(mySpades, CardFilter.Low);
        highDiamonds = Filter(myDiamonds, CardFilter.High);
        midDiamonds = Filter(myDiamonds, CardFilter.Midrange);
        lowDiamonds = Filter(myDiamonds, CardFilter.Low);
        highClubs = Filter(myClubs, CardFilter.High);
        midClubs = Filter(myClubs, CardFilter.Midrange);
        lowClubs = Filter(myClubs, CardFilter.Low);
      }
    }

    private static CardAtomGroup OfSuit(CardAtomGroup pCards, Suit pSuit)
    {
      // Filters by suit into a new group named after the source group and the suit.
      return CardGroupExtensions.FilterBySuit(pCards, pSuit, string.Format("{0}_{1}", pCards.Name, pSuit));
    }

    #endregion

    #region Suit Related Private Members

    internal static short CardPointValue(CardAtom pCard, bool pExtendedScoring)
    {
      // Standard scoring: 1 per heart and 13 for the queen of spades. Extended: a heart is worth
      // its rank value, with either ace worth 14, and the queen is worth 25. Any other card, or a
      // null card, is worth 0.
      if (pCard == null) {
        Log2.LogNoteD(null);
        return 0;
      }

      if (!pExtendedScoring) {
        if (pCard.Suit == Suit.Hearts) {
          return 1;
        }
        if (pCard.Matches(Suit.Spades, Rank.Queen)) {
          return 13;
        }
      } else {
        if (pCard.Suit == Suit.Hearts) {
          if (pCard.Rank == Rank.AceHigh || pCard.Rank == Rank.AceLow) {
            return 14;
          }
          return (short)pCard.Rank;
        }
        if (pCard.Matches(Suit.Spades, Rank.Queen)) {
          return 25;
        }
      }

      return 0;
    }

    private short PointValue(CardAtom pCard)
    {
      return CardPointValue(pCard, extendedScoring);
    }

    private short PointValue(Suit pSuit, Rank pRank)
    {
      return CardPointValue(new CardAtom(pSuit, pRank), extendedScoring);
    }

    private short PointValue(CardAtomGroup pCards)
    {
      if (pCards == null) {
        Log2.LogNoteD(null);
        return 0;
      }

      short lTotal = 0;

      for (int v = 0; v < pCards.NumCards; v++) {
        lTotal += PointValue(pCards.Cards[v]);
      }

      return lTotal;
    }

    private bool IsPenaltyCard(CardAtom pCard)
    {
      // Every heart is a penalty card; the queen of spades is one only when queenIsPoint is set. A
      // null card logs and gives false.
      if (pCard == null) {
        Log2.LogNoteD(null);
        return false;
      }

      if (pCard.Suit == Suit.Hearts) {
        return true;
      }
      if (queenIsPoint && pCard.Matches(Suit.Spades, Rank.Queen)) {
        return true;
      }

      return false;
    }

    // Number of other players who may still hold the suit.
    private sbyte CountPlayersWithSuit(Suit pSuit)
    {
      // Counts only other players, and gives 0 with a log entry while the table is not yet built.
      if (mayHaveSuit == null) {
        Log2.LogNoteR(null);
        return 0;
      }

      sbyte lCount = 0;

      for (sbyte v = 0; v < numPlayers; v++) {
        if ((v != player) && mayHaveSuit[v, (int)pSuit]) {
          lCount++;
        }
      }

      return lCount;
    }

    // How many unseen cards of the suit are higher than it.
    private int CountUnseenHigher(CardAtom pCard)
    {
      // Counts strictly higher unseen cards of the same suit; equal ranks are not counted. An
      // invalid or null card gives 0.
      if (pCard?.IsValid() != true) {
        Log2.LogStep("Invalid card");
        return 0;
      }

      int lHigher = 0;

      CardAtomGroup lPoss = OfSuit(unseen, pCard.Suit);
      if (lPoss.NumCards <= 0) {
        return 0;
      }

      lPoss.SortByRank(false);

      for (int v = 0; v < lPoss.NumCards; v++) {
        if (pCard.Rank < lPoss.Cards[v].Rank) {
          lHigher++;
        }
      }

      return lHigher;
    }

    private int CountUnseenHigher(Suit pSuit, Rank pRank)
    {
      return CountUnseenHigher(new CardAtom(pSuit, pRank));
    }

    // How many unseen cards of the suit are lower than it.
    private int CountUnseenLower(CardAtom pCard)
    {
      // Mirror of CountUnseenHigher: strictly lower unseen cards of the same suit, and 0 for an
      // invalid card.
      if (pCard?.IsValid() != true) {
        Log2.LogStep("Invalid card");
        return 0;
      }

      int lLower = 0;

      CardAtomGroup lPoss = OfSuit(unseen, pCard.Suit);
      if (lPoss.NumCards <= 0) {
        return 0;
      }

      lPoss.SortByRank(false);

      for (int v = 0; v < lPoss.NumCards; v++) {
        if (pCard.Rank > lPoss.Cards[v].Rank) {
          lLower++;
        }
      }

      return lLower;
    }

    private int CountUnseenLower(Suit pSuit, Rank pRank)
    {
      return CountUnseenLower(new CardAtom(pSuit, pRank));
    }

    private int WinnableTricks(Suit pSuit)
    {
      // Our count times numPlayers, minus the smaller of (other holders × our count) and the
      // unseen cards of the suit. Example: 4 players, 3 of ours, 3 holders and 5 unseen give 12 −
      // min(9, 5) = 7.
      int lMinEntries = Math.Min(CountPlayersWithSuit(pSuit) * mySuits[(int)pSuit].NumCards, 
                                 unseenBySuit[(int)pSuit].NumCards);
      return mySuits[(int)pSuit].NumCards * numPlayers - lMinEntries;
    }

    private bool IsRunnable(Suit pSuit)
    {
      // Pairs our cards against the unseen ones, both high-first. It fails as soon as one of ours
      // ranks below its unseen partner, and succeeds once our cards outlast the unseen count,
      // which drops by one per step while another player may hold the suit. Example: our A, K, 5
      // against unseen Q, J, 10, 2: A beats Q, K beats J, the count falls to 2, and the third card
      // succeeds. Both groups are re-sorted in place.
      if (mySuits[(int)pSuit].NumCards <= 0) {
        return false;
      }

      // Nobody has this suit.
      if (unseenBySuit[(int)pSuit].NumCards <= 0) {
        return true;
      }

      if (WinnableTricks(pSuit) <= 0) {
        return false;
      }

      unseenBySuit[(int)pSuit].SortByRank(true);
      mySuits[(int)pSuit].SortByRank(true);

      int lPoss = unseenBySuit[(int)pSuit].NumCards;

      for (int v = 0; v < mySuits[(int)pSuit].NumCards; v++) {
        if (v >= lPoss) {
          return true;
        }

        if (mySuits[(int)pSuit].Cards[v].Rank < unseenBySuit[(int)pSuit].Cards[v].Rank) {
          return false;
        }

        if (CountPlayersWithSuit(pSuit) > 0) {
          lPoss--;
        }
      }

      return true;
    }
     
    private bool IsDuckable(Suit pSuit)
    {
      // Walks our cards high-first against the unseen cards high-first using idx. A card below the
      // unseen card at idx moves idx on by one plus lShouldLose (other holders when playing,
      // numPlayers otherwise). It fails when either side has no cards of the suit, when idx
      // reaches the second-last unseen card, or when fewer than five unseen cards lie past idx;
      // otherwise it returns true.
      CardAtomGroup lMyHand = hands[player];
      
      // Nobody has this suit.
      CardAtomGroup lOpponents = OfSuit(unseen, pSuit);
      if (lOpponents.NumCards <= 0) {
        return false;
      }

      // We don't have that suit.
      CardAtomGroup lThisSuit = OfSuit(lMyHand, pSuit);
      if (lThisSuit.NumCards <= 0) {
        return false;
      }

      lThisSuit.SortByRank(true);
      lOpponents.SortByRank(true);

      sbyte lShouldLose = numPlayers;
      if (action == PlayerAction.PlayCard) {
        lShouldLose = CountPlayersWithSuit(pSuit);
      }

      int idx = 0;

      for (int v = 0; v < lThisSuit.NumCards; v++) {
        CardAtom lCard = lThisSuit.Cards[v];

        if (idx >= lOpponents.NumCards - 1) {
          return false;
        }

        while (lCard.Rank < lOpponents.Cards[idx].Rank) {
          idx++;
          if (idx >= lOpponents.NumCards) {
            return false;
          }

          if (lOpponents.NumCards - idx - 1 < 5) {
            return false;
          }

          idx += lShouldLose;
          if (idx > lOpponents.NumCards) {
            return false;
          }
        }
      }

      return true;
    }

    private bool HasEntry(CardAtomGroup pCards)
    {
      // Sorts the given group high-first in place. True when fewer unseen cards beat our top card
      // than we hold in the suit. Example: three clubs with two unseen above our top club make an
      // entry.
      if (pCards.NumCards > 0) {
        pCards.SortByRank(true);

        if (CountUnseenHigher(pCards.Cards[0]) < pCards.NumCards) {
          return true;
        }
      }

      return false;
    }

    private CardAtomGroup SafeCards(Suit pSuit)
    {
      // Pairs our cards low-first with the unseen cards low-first. A card below the next unseen
      // card is safe and uses up that unseen card, and pairing stops once the second-last unseen
      // card is reached. Example: our 2, 5 and 9 against unseen 3, 4, 8 and 10 make only the 2
      // safe. The result is empty when nothing of the suit is unseen.
      CardAtomGroup lSafeGp = new CardAtomGroup(mySuits[(int)pSuit].Name + "_Safe");

      CardAtomGroup lOpponents = OfSuit(unseen, pSuit);
      if (lOpponents.IsEmpty()) {
        return lSafeGp;
      }
      lOpponents.SortByRank(false);

      CardAtomGroup lThisSuit = OfSuit(hands[player], pSuit);
      lThisSuit.SortByRank(false);

      int lOpponentsChecked = 0;
      for (int v = 0; v < lThisSuit.NumCards; v++) {
        CardAtom lPlayedCard = lThisSuit.Cards[v];

        // Compare against leftover cards.
        if (lPlayedCard.Rank < lOpponents.Cards[lOpponentsChecked].Rank) {
          lSafeGp.AddCard(lPlayedCard, false);
          lOpponentsChecked++;

          if (lOpponentsChecked >= lOpponents.NumCards - 1) {
            break;
          }
        }  
      }

      return lSafeGp;
    }

    // -ve = low
    private short SuitLowness(Suit pSuit)
    {
      // Unseen cards below our top card, minus twice our count, plus one; 0 when either side is
      // empty. Example: our 3 and 9 with five unseen below the 9 give 5 − 4 + 1 = 2.
      if (mySuits[(int)pSuit].NumCards > 0 && unseenBySuit[(int)pSuit].NumCards > 0) {
        mySuits[(int)pSuit].SortByRank(true);
        return (short)(CountUnseenLower(mySuits[(int)pSuit].Cards[0]) 
                  - 2 * mySuits[(int)pSuit].NumCards + 1);
      }

      return 0;
    }

    // All cards lower than given card...
    private CardAtomGroup Below(CardAtomGroup pCards, CardAtom pComp)
    {
      CardAtomGroup lSafe = new CardAtomGroup(pCards.Name + "[lower than " + 
                                              pComp.Rank.ToString() + "]");

      // Only rank is compared, never suit. Equal ranks are left out and the source order is kept.
      for (int u = 0; u < pCards.NumCards; u++) {
        if (pCards.Cards[u].Rank < pComp.Rank) {
          lSafe.AddCard(pCards.Cards[u], false);
        }
      }

      return lSafe;
    }

    // All cards higher than given card...
    private CardAtomGroup Above(CardAtomGroup pCards, CardAtom pBenchMark)
    {
      CardAtomGroup lSafe = new CardAtomGroup(pCards.Name + "[higher than " + 
                                              pBenchMark.Rank.ToString() + "]");

      for (int u = 0; u < pCards.NumCards; u++) {
        if (pCards.Cards[u].Rank > pBenchMark.Rank) {
          lSafe.AddCard(pCards.Cards[u], false);
        }
      }

      return lSafe;
    }

    private CardAtomGroup ExitCards(Suit pSuit)
    {
      // Our cards below the lowest unseen card of the suit. This also sorts mySuits for the suit
      // low-first, which OpenTrick relies on, but only when some card of the suit is unseen.
      CardAtomGroup lExit = new CardAtomGroup("Exit_" + pSuit);

      CardAtomGroup lOpponents = OfSuit(unseen, pSuit);
      if (lOpponents.NumCards <= 0) {
        return lExit;
      }
      lOpponents.SortByRank(false);

      mySuits[(int)pSuit].SortByRank(false);

      for (int v = 0; v < mySuits[(int)pSuit].NumCards; v++) {
        CardAtom lPlayedCard = mySuits[(int)pSuit].Cards[v];
        if (lPlayedCard.Rank < lOpponents.Cards[0].Rank) {
          lExit.AddCard(lPlayedCard, false);
        }
      }

      return lExit;
    }

    private CardAtomGroup OneBelowCards(CardAtomGroup pCards)
    {
      CardAtomGroup lValidCards = new CardAtomGroup("1Below_" + pCards.Name);

      for (int v = 0; v < pCards.NumCards; v++) {
        CardAtom lPlayCard = pCards.Cards[v];

        // Keeps cards with exactly one unseen lower card and at least one unseen higher card in
        // their suit.
        if (CountUnseenLower(lPlayCard) == 1 && CountUnseenHigher(lPlayCard) > 0) {
          lValidCards.AddCard(lPlayCard, false);
        }
      }
      return lValidCards;
    }

    private bool IsWinner(CardAtom pCard)
    {
      // True when nothing of the suit is unseen or the card beats every unseen card. A card not in
      // our hand also counts when we are effectively last, it is of the led suit, and our best
      // card of that suit does not reach it.
      if (pCard == null) {
        Log2.LogNoteD(null);
        return false;
      }

      CardAtomGroup lMyHand = hands[player];
      CardAtomGroup lOthers = unseenBySuit[(int)pCard.Suit];

      if (lOthers.NumCards < 1) {
        return true;
      }

      lOthers.SortByRank(true);
      if (pCard.Rank > lOthers.Cards[0].Rank) {
        return true;
      }

      CardAtomGroup lMySuit = OfSuit(lMyHand, pCard.Suit);
      lMySuit.SortByRank(true);

      if (IsEffectivelyLast() && (pCard.Suit == leadSuit) && !lMySuit.ContainsCard(pCard)) {
        if (lMySuit.NumCards == 0 || lMySuit.Cards[0].Rank < pCard.Rank) {
          return true;
        }
      }

      return false;
    }
 
    // Lowest card of the suit that beats all unseen cards.
    private CardAtom LowestWinner(Suit pSuit)
    {
      int lInt = (int)pSuit;

      if (mySuits[lInt].NumCards == 0) {
        return null;
      }

      // The queen is removed from the shared mySuits group when the suit holds other cards, and it
      // stays out until UpdateSuitLists runs again. With nothing unseen, our lowest card counts as
      // a winner.
      if (CardAtomGroupExtensions.HasQueenOfSpades(mySuits[lInt]) && (mySuits[lInt].NumCards > 1)) {
        mySuits[lInt].RemoveCard(Suit.Spades, Rank.Queen);
      }

      mySuits[lInt].SortByRank(false);

      if (unseenBySuit[lInt].NumCards == 0) {
        return mySuits[lInt].Cards[0];
      }

      unseenBySuit[lInt].SortByRank(true);

      CardAtomGroup lMySafeCards = new CardAtomGroup("LowWinG");
      for (int v = 0; v < mySuits[lInt].NumCards; v++) {
        if (mySuits[lInt].Cards[v].Rank > unseenBySuit[lInt].Cards[0].Rank) {
          lMySafeCards.AddCard(mySuits[lInt].Cards[v], false);
        }
      }

      if (lMySafeCards.NumCards == 0) {
        return null;
      }

      lMySafeCards.SortByRank(false);
      return lMySafeCards.Cards[0];
    }

    // Cards of our hand between the same unseen neighbours as the given card.
    private CardAtomGroup Peers(CardAtomGroup pCards, CardAtom pCard)
    {
      CardAtomGroup lValidCards = 
        new CardAtomGroup(pCards.Name + string.Format(" [ peers of {0} ]", pCard));

      // The queen and the bonus card are never grouped with other cards. Candidates always come
      // from mySuits for the card's suit, and pCards only names the result. A card is a peer when
      // its rank lies strictly between the nearest unseen cards above and below, or 15 and 0 when
      // there is none. Example: our hearts 5, 6 and 9 with unseen 4 and 7 make 5 and 6 peers.
      if (pCard.Matches(Suit.Spades, Rank.Queen)) {
        lValidCards.AddCard(pCard, false);
        return lValidCards;
      }

      if ((bonusCard != null) && (pCard.Matches(bonusCard))) {
        lValidCards.AddCard(pCard, false);
        return lValidCards;
      }

      CardAtomGroup lSuitCards = mySuits[(int)pCard.Suit];
      if (lSuitCards.NumCards < 1) {
        return lValidCards;
      }

      FindNeighbours(pCard, out CardAtom lAbove, out CardAtom lBelow);

      int lUpper = 15;
      int lLower = 0;
      if (lAbove != null) {
        lUpper = (int)lAbove.Rank;
      }

      if (lBelow != null) {
        lLower = (int)lBelow.Rank;
      }

      foreach (CardAtom lCard in lSuitCards.Cards) {
        if ((int)lCard.Rank > lLower && (int)lCard.Rank < lUpper
             && !lCard.Matches(Suit.Spades, Rank.Queen)) {
          if ((bonusCard == null) || (!lCard.Matches(bonusCard))) {
            lValidCards.AddCard(lCard, false);
          }
        }
      }

      return lValidCards;
    }

    private void FindNeighbours(CardAtom pCard, out CardAtom pAbove, out CardAtom pBelow)
    {
      // Finds the nearest unseen card above and the nearest below by rank, each null when absent;
      // unseenBySuit is re-sorted in place.
      pAbove = null;
      pBelow = null;

      CardAtomGroup lOthers = unseenBySuit[(int)pCard.Suit];
      if (lOthers.NumCards < 1) {
        return;
      }

      lOthers.SortByRank(false);
      for (int i = 0; i < lOthers.NumCards; i++) {
        if (lOthers.Cards[i].Rank > pCard.Rank) {
          pAbove = lOthers.Cards[i];
          break;
        }
      }

      lOthers.SortByRank(true);
      for (int i = 0; i < lOthers.NumCards; i++) {
        if (lOthers.Cards[i].Rank < pCard.Rank) {
          pBelow = lOthers.Cards[i];
          return;
        }
      }
    }

    private short TrickPoints(CardAtomGroup pCards)
    {
      if (pCards == null) {
        Log2.LogNoteD(null);
        return 0;
      }

      // Adds 25 or 13 for the queen. Each heart adds its rank value under extended scoring, or 1
      // otherwise.
      short lTotal = 0;

      for (int v = 0; v < pCards.NumCards; v++) {
        CardAtom lCard = pCards.Cards[v];
        if (extendedScoring) {
          if (lCard.Matches(Suit.Spades, Rank.Queen)) {
            lTotal += 25;
          }
          if (lCard.Suit == Suit.Hearts) {
            lTotal += (short)lCard.Rank;
          }
        } else {
          if (lCard.Matches(Suit.Spades, Rank.Queen)) {
            lTotal += 13;
          }
          if (lCard.Suit == Suit.Hearts) {
            lTotal += 1;
          }
        }
      }

      return lTotal;
    }

    private bool AllPointsUnseen()
    {
      // True when the unseen cards still carry at least 13 points, or 65 with extended scoring.
      int lAbove;

      if (extendedScoring) {
        lAbove = 65;
      } else {
        lAbove = 13;
      }

      if (TrickPoints(unseen) >= lAbove) {
        return true;
      }

      return false;
    }

    // Highest card of our suit below the given card.
    private CardAtom HighestBelow(CardAtom pCard)
    {
      if (pCard == null) {
        Log2.LogNoteD(null);
        return null;
      }

      CardAtomGroup lCards = mySuits[(int)pCard.Suit];

      if (lCards.IsEmpty()) {
        return null;
      }

      CardAtomGroup lLowerCards = Below(lCards, pCard);

      // Only runs when the group has cards, and then reads its first card.
      if (lLowerCards.HasCards()) {
        lLowerCards.SortByRank(true);
        // Skips the bonus card in favour of the next lower card when there is one.
        if (bonusCard != null && bonusCard.Matches(lLowerCards.Cards[0]) && lLowerCards.NumCards > 1) {
          return lLowerCards.Cards[1];
        }

        return lLowerCards.Cards[0];
      }

      return null;
    }

    private bool QueenIsGone()
    {
      return false;
    }

    private bool CanLeadSpades()
    {
      // False when we hold no spades or the queen is our lowest spade. Otherwise true when the
      // queen is not unseen, we hold no king or ace, one spade is unseen, or we hold at least two
      // spades below the queen.
      if (mySpades.NumCards == 0) {
        return false;
      }

      // Low comes first.
      mySpades.SortByRank(false);
      if (mySpades.Cards[0].Rank == Rank.Queen) {
        return false;
      }

      if (!CardAtomGroupExtensions.HasQueenOfSpades(unseen)) {
        return true;
      }

      if (Filter(mySpades, CardFilter.AceOrKing).NumCards == 0) {
        return true;
      }

      if (unseenSpades.NumCards == 1) {
        return true;
      }

      CardAtomGroup lHigh = Filter(mySpades, CardFilter.QueenOrAbove);
      if (mySpades.NumCards > (lHigh.NumCards + 1)) {
        return true;
      }

      return false;
    }

    private bool HasSafeSpades(out bool pNearlySafe)
    {
      // True with more than four spades, or more than two spades below the queen. pNearlySafe
      // marks exactly four spades or exactly two below the queen.
      pNearlySafe = false;
      if (mySpades.NumCards > 4) {
        return true;
      }
      if (mySpades.NumCards == 4) {
        pNearlySafe = true;
      }

      CardAtomGroup lLowSpades = Filter(mySpades, CardFilter.BelowQueen);
      if (lLowSpades.NumCards > 2) {
        return true;
      }
      if (lLowSpades.NumCards == 2) {
        pNearlySafe = true;
      }

      return false;
    }

    private bool QueenPoorlyProtected()
    {
      // True only when the queen has not fallen, we hold a spade of queen or higher, and our spade
      // count is at most the unseen spades below the queen minus the other possible spade holders.
      // Example: 2 spades against 6 unseen low spades and 3 holders gives 2 ≤ 3, so true.
      if (queenPlayed) {
        return false;
      }

      if (mySpades.NumCards <= 0) {
        return false;
      }

      if (CountHighSpades(mySpades) == 0) {
        return false;
      }

      if (mySpades.NumCards > CountUnseenLower(Suit.Spades, Rank.Queen) - CountPlayersWithSuit(Suit.Spades)) {
        return false;
      }

      return true;
    }

    private short CountHighSpades(CardAtomGroup pCards)
    {
      // Counts spades of queen or higher in the group; CountTopSpades below counts only kings and
      // aces.
      if (pCards == null) {
        Log2.LogStep("No group");
        return 0;
      }

      CardAtomGroup lSpades = new CardAtomGroup("g_spades");

      for (int v = 0; v < pCards.NumCards; v++) {
        if (pCards.Cards[v].Suit == Suit.Spades) {
          lSpades.AddCard(pCards.Cards[v], false);
        }
      }

      return (short)(Filter(lSpades, CardFilter.QueenOrAbove).NumCards);
    }

    private short CountTopSpades(CardAtomGroup pCards)
    {
      if (pCards == null) {
        Log2.LogStep("No group");
        return 0;
      }

      CardAtomGroup lSpades = new CardAtomGroup("g_spades");

      for (int v = 0; v < pCards.NumCards; v++) {
        if (pCards.Cards[v].Suit == Suit.Spades) {
          lSpades.AddCard(pCards.Cards[v], false);
        }
      }

      return (short)(Filter(lSpades, CardFilter.AceOrKing).NumCards);
    }

    private bool HasHeartProblem()
    {
      // True when high hearts (jack and up) outnumber low ones (below six). Also true when our
      // lowest low heart is above unseenHearts.Cards[0] in that group's current order.
      if (myHearts.NumCards <= 0) {
        return false;
      }

      CardAtomGroup lHighs = Filter(myHearts, CardFilter.High);
      CardAtomGroup lLows = Filter(myHearts, CardFilter.Low);

      if (lHighs.NumCards > lLows.NumCards) {
        return true;
      }

      lLows.SortByRank(false);
      if (lLows.NumCards > 0 && unseenHearts.NumCards > 0
           && (lLows.Cards[0].Rank > unseenHearts.Cards[0].Rank)) {
        return true;
      }

      return false;
    }

    private bool HasStoppers(Suit pSuit)
    {
      // True when no card in our whole hand has unseen cards only above it, and the given suit
      // holds no card below six.
      int lWinners = 0;
      int lMiddles = 0;
      int lOthers = 0;
      int lHigherTotal = 0;
      int lLowerTotal = 0;
      int lLowCards = 0;

      CardAtomGroup lLows = Filter(mySuits[(int)pSuit], CardFilter.Low);
      lLowCards += lLows.NumCards;

      foreach (CardAtom lCard in hands[player].Cards) {
        lHigherTotal += CountUnseenHigher(lCard);
        lLowerTotal += CountUnseenLower(lCard);

        if (CountUnseenHigher(lCard) == 0) {
          lWinners++;
        } else if ((CountUnseenHigher(lCard) > 0) && (CountUnseenLower(lCard) == 0)) {
          lMiddles++;
        } else if (CountUnseenHigher(lCard) > 0) {
          lOthers++;
        }
      }

      if ((lMiddles == 0) && (lLowCards == 0)) {
        return true;
      }

      return false;
    }

    private bool IsShootable()
    {
      // Same test as HasStoppers, but counting low cards in every suit: true when no card has only
      // higher unseen cards and no card ranks below six.
      int lWinners = 0;
      int lMiddles = 0;
      int lOthers = 0;
      int lHigherTotal = 0;
      int lLowerTotal = 0;
      int lHighCards = 0;
      int lLowCards = 0;

      for (sbyte u = 0; u < 4; u++) {
        CardAtomGroup lHighs = Filter(mySuits[u], CardFilter.High);
        lHighCards += lHighs.NumCards;

        CardAtomGroup lLows = Filter(mySuits[u], CardFilter.Low);
        lLowCards += lLows.NumCards;
      }

      foreach (CardAtom lCard in hands[player].Cards) {
        lHigherTotal += CountUnseenHigher(lCard);
        lLowerTotal += CountUnseenLower(lCard);

        if (CountUnseenHigher(lCard) == 0) {
          lWinners++;
        } else if ((CountUnseenHigher(lCard) > 0) && (CountUnseenLower(lCard) == 0)) {
          lMiddles++;
        } else if (CountUnseenHigher(lCard) > 0) {
          lOthers++;
        }
      }

      if ((lMiddles == 0) && (lLowCards == 0)) {
        return true;
      }

      return false;
    }

    private bool HasHighDiamond()
    {
      CardAtomGroup lMyHand = hands[player];
      for (int v = 0; v < lMyHand.NumCards; v++) {
        if (lMyHand.Cards[v].Suit == Suit.Diamonds
             && lMyHand.Cards[v].Rank >= Rank.Jack) {
          return true;
        }
      }

      return false;
    }

    private bool IsHighDiamond(CardAtom pCard)
    {
      if (pCard == null) {
        Log2.LogNoteD(null);
        return false;
      }

      if (pCard.Suit == Suit.Diamonds && pCard.Rank >= Rank.Jack) {
        return true;
      }

      return false;
    }

    // True if no remaining player can still follow the lead suit.
    private bool IsEffectivelyLast()
    {
      // Also true when every seat still to play has shown a void in the led suit.
      if (leadSuit == Suit.Unset) {
        return false;
      }

      if (currentTrick.NumCards == numPlayers - 1) {
        return true;
      }

      foreach (sbyte v in PlayersYetToPlay()) {
        if (mayHaveSuit[v, (int)leadSuit]) {
          return false;
        }
      }

      return true;
    }

    // Returns players who have not played in this trick.
    private List<sbyte> PlayersYetToPlay()
    {
      // Seats with no card in this trick, excluding our own seat.
      List<sbyte> lPlayers = new List<sbyte>();

      for (sbyte v = 0; v < numPlayers; v++) {
        if (playedCards[v].NumCards == 0 && (v != player)) {
          lPlayers.Add(v);
        }
      }

      return lPlayers;
    }

    // Gets current trick leading player.
    private sbyte? TrickWinner()
    {
      if (currentTrick.NumCards == 0) {
        return null;
      }

      Rank lCurrentWinningRank = Rank.Unset;
      sbyte? lCurrentWinningPlayer = null;

      // currentTrick is in seat order from the leader, so index v is seat (v + leader) %
      // numPlayers, and only led-suit cards count. Example: with leader 3 of 4 seats, a winning
      // card at index 2 is seat 1.
      for (sbyte v = 0; v < currentTrick.NumCards; v++) {
        if (currentTrick.Cards[v].Rank > lCurrentWinningRank
             && currentTrick.Cards[v].Suit == leadSuit) {
          lCurrentWinningRank = currentTrick.Cards[v].Rank;
          lCurrentWinningPlayer = (sbyte)((v + leader) % numPlayers);
        }
      }

      return lCurrentWinningPlayer;
    }

    private sbyte? PredictTrickWinner(out bool pCantWinFlag)
    {
      // pCantWinFlag starts true and is cleared only in the last step. Seats BuildVoidTable shows
      // void in the led suit are dropped from those still to play. When the check on that list
      // passes and we hold the led suit, we are named if any of our cards beats the trick, else
      // the current winner. Otherwise the current winner is returned when no unseen card outranks
      // it, and null when one might. In that null case the flag clears when CountCards of the
      // unseen cards under the winning rank is below the cards still to come.
      pCantWinFlag = true;

      if (currentTrick.NumCards == 0) {
        return null;
      }

      Rank lWinningRank = CardGroupExtensions.GetHighestRankOfSuit(currentTrick, leadSuit).Value;
      sbyte lWinningPlayer = TrickWinner().Value;

      int lHowManyCardsAreLeftToPlay = numPlayers - currentTrick.NumCards;
      List<sbyte> lPlayersStillToPlay = PlayersYetToPlay();

      if (ListUtil.a<sbyte>(lPlayersStillToPlay)) {
        for (int v = 0; v < lPlayersStillToPlay.Count; v++) {
          if (ShowedVoid(lPlayersStillToPlay[v], leadSuit)) {
            lPlayersStillToPlay.RemoveAt(v);
            v--;
          }
        }
      }

      if (ListUtil.A<sbyte>(lPlayersStillToPlay)) {
        bool lIAmGreat = false;
        bool lIAmGood = false;

        CardAtomGroup lMySuitCards = mySuits[(int)leadSuit];
        // Only runs when our lead-suit group has cards, then compares its ranks.
        if (lMySuitCards.HasCards()) {
          Rank? lMyHigh = CardGroupExtensions.GetHighestRank(lMySuitCards);
          Rank? lMyLow = CardGroupExtensions.GetLowestRank(lMySuitCards);
          if (lMyLow > lWinningRank) {
            lIAmGreat = true;
          } else if (lMyHigh > lWinningRank) {
            lIAmGood = true;
          }

          if (lIAmGreat || lIAmGood) {
            return player;
          }
          return lWinningPlayer;
        }
      }

      CardAtomGroup lUnseenSuit = unseenBySuit[(int)leadSuit];
      if (CardGroupExtensions.FilterRankAbove(lUnseenSuit, lWinningRank, null).IsEmpty()) {
        return lWinningPlayer;
      }

      if (CardGroupExtensions.CountCards(CardGroupExtensions.FilterRankBelow(lUnseenSuit, lWinningRank, null), true) 
              < lHowManyCardsAreLeftToPlay) {
        pCantWinFlag = false;
      }
      return null;
    }

    private bool[,] BuildVoidTable()
    {
      if (!ArrayUtil.a<TrickRecord>(tricks, false)) {
        return null;
      }

      // Built afresh on each call from the full trick records only, indexed [suit, seat]; null
      // when there are no trick records.
      bool[,] lVoids = new bool[4, numPlayers];

      foreach (TrickRecord lTrick in tricks) {
        if (CardGroupExtensions.CountCards(lTrick.cards, false) == numPlayers) {
          for (sbyte v = 1; v < numPlayers; v++) {
            if (lTrick.cards.A(v).Suit != lTrick.cards.A(0).Suit) {
              lVoids[(int)lTrick.cards.A(0).Suit, v] = true;
            }
          }
        }
      }

      return lVoids;
    }

    private bool ShowedVoid(sbyte pPlayer, Suit pSuit)
    {
      bool[,] lVoids = BuildVoidTable();
      if (lVoids == null) {
        return false;
      }

      // An index error is logged and read as no void.
      try {
        return lVoids[(int)pSuit, pPlayer];
      } catch (Exception lException) {
        Log2.LogException(lException, null);
        return false;
      }
    }

    private List<ShooterEntry> FindShooters(bool pOthersOnly)
    {
      // Guesses who is shooting and returns a one-entry list, or null. A sole point taker other
      // than us, or us when pOthersOnly is false, is returned at once. Two or more takers mean
      // nobody. With no taker, or only us, the leader is named for an aggressive lead, for others'
      // voids while the leader wins, or late in the hand, with the points the leader has taken.
      bool lLogFlag = false;
      if (verbose) {
        lLogFlag = true;
      }

      List<ShooterEntry> lShooters = new List<ShooterEntry>();

      short lLeaderPoints = 0;
      for (sbyte v = 0; v < numPlayers; v++) {
        if (pointsTaken[v] > 0) {
          lShooters.Add(new ShooterEntry(v, pointsTaken[v]));
          if (v == leader) {
            lLeaderPoints += pointsTaken[v];
          }
        }
      }

      if (lShooters.Count == 1) {
        if (!pOthersOnly || lShooters[0].player != player) {
          if (lLogFlag) {
            Log2.LogWarn("Player shooting (OPO: " + BoolFormatter.b(pOthersOnly) + " - A).");
          }
          return lShooters;
        }
      }

      if (lShooters.Count > 1) {
        if (lLogFlag) {
          Log2.LogWarn("Nobody shooting (OPO: " + BoolFormatter.b(pOthersOnly) + " - B).");
        }
        return null;
      }

      if (lShooters.Count == 1) {
        if ((lShooters[0].player != TrickWinner()) && (TrickPoints(currentTrick) > 0)) {
          if (lLogFlag) {
            Log2.LogWarn("Nobody shooting (OPO: " + BoolFormatter.b(pOthersOnly) + " - C).");
          }
          return null;
        }
      }

      if ((lShooters.Count == 0) || ((lShooters[0].player == leader) && (TrickWinner() == leader))) {
        if (currentTrick.NumCards > 0) {
          CardAtom lLeadCard = currentTrick.Cards[0];
          // Aggressive leads are the queen, a king or ace of spades before the queen fell, or a
          // heart of eight or higher. A queen-or-higher card also counts when fewer than six cards
          // of its suit remain between the unseen pool and our hand.
          if (lLeadCard.Matches(Suit.Spades, Rank.Queen)
               || (!queenPlayed && (lLeadCard.Suit == Suit.Spades) && (lLeadCard.Rank >= Rank.King))
               || ((lLeadCard.Suit == Suit.Hearts) && (lLeadCard.Rank >= Rank.Eight))) {
            if (lLogFlag) {
              Log2.LogWarn("Shooting card lead:" + lLeadCard);
            }

            List<ShooterEntry> lP = new List<ShooterEntry>();
            lP.Add(new ShooterEntry(leader, lLeaderPoints));
            return lP;
          }

          if (unseenBySuit[(int)lLeadCard.Suit].NumCards
                + mySuits[(int)lLeadCard.Suit].NumCards < 6
               && lLeadCard.Rank >= Rank.Queen) {
            if (lLogFlag) {
              Log2.LogWarn("Possible shooting card lead:" + lLeadCard);
            }

            List<ShooterEntry> lP = new List<ShooterEntry>();
            lP.Add(new ShooterEntry(leader, lLeaderPoints));
            return lP;
          }
        }
      }

      if (TrickWinner() == leader) {
        // lVoids starts at -1 and gains one for each other seat that showed a void in the led suit
        // in mayHaveSuitExt. The leader is named once the count is at least 1, meaning two or more
        // such seats.
        int lVoids = -1;
        for (sbyte v = 0; v < numPlayers; v++) {
          if ((v != leader) && !mayHaveSuitExt[v, (int)leadSuit]) {
            lVoids++;
          }
        }
        if ((numPlayers == 3 && lVoids == numPlayers - 2) || lVoids >= 1) {
          if (lLogFlag) {
            Log2.LogWarn("Leader is shooting...");
          }

          List<ShooterEntry> lP = new List<ShooterEntry>();
          lP.Add(new ShooterEntry(leader, lLeaderPoints));
          return lP;
        }

        if (lShooters.Count == 1 && lShooters[0].points > 0) {
          if (lVoids >= 0 || IsWinner(currentTrick.Cards[0])) {
            if (lLogFlag) {
              Log2.LogWarn("Leader is probably shooting...");
            }

            List<ShooterEntry> lP = new List<ShooterEntry>();
            lP.Add(new ShooterEntry(leader, lLeaderPoints));
            return lP;
          }
        }
      }

      // Late in the hand means at least two thirds of the tricks, with integer maths: 8 of 13, or
      // 11 of 17. A sole taker who is winning, or a pointless trick, then yields an entry naming
      // the leader and the leader's points.
      if (lShooters.Count == 1 && tricksPlayed >= tricksPerHand * 2 / 3) {
        if ((TrickWinner() == lShooters[0].player) || (TrickPoints(currentTrick) == 0)) {
          if (lLogFlag) {
            Log2.LogWarn("Shooter late in the game...");
          }

          List<ShooterEntry> lP = new List<ShooterEntry>();
          lP.Add(new ShooterEntry(leader, lLeaderPoints));
          return lP;
        }
      }

      if (lLogFlag) {
        Log2.LogWarn("Nobody shooting (OPO: " + BoolFormatter.b(pOthersOnly) + " - E).");
      }

      return null;
    }

    private bool ShootStillPossible()
    {
      // False once two different seats have won tricks containing a heart or the queen; otherwise
      // true.
      int lFirstTaker = -1;
      int lSecondTaker = -1;

      for (int v = 0; v < tricksPlayed; v++) {
        TrickRecord lTrick = tricks[v];

        for (int u = 0; u < numPlayers; u++) {
          if ((lTrick.cards.A(u).Suit == Suit.Hearts) || lTrick.cards.A(u).Matches(Suit.Spades, Rank.Queen)) {
            if (lFirstTaker < 0) {
              lFirstTaker = lTrick.winner;
            } else if (lTrick.winner != lFirstTaker) {
              lSecondTaker = lTrick.winner;
            }
          }
        }
      }

      if ((lFirstTaker >= 0) && (lSecondTaker >= 0)) {
        if (verbose) {
          Log2.LogWarn("Shooting is not possible.");
        }
        return false;
      }

      if (verbose) {
        Log2.LogWarn("Shooting is still possible.");
      }
      return true;
    }

    private bool ShooterWillTakeTrick()
    {
      // Considers every player, ourselves included, as a shooter. True when the shooter wins the
      // trick now, or has not played yet and some unseen card beats the trick's best.
      List<ShooterEntry> lKnownShooters = FindShooters(false);
      if (ListUtil.A<ShooterEntry>(lKnownShooters)) {
        return false;
      }

      sbyte lShooter = lKnownShooters[0].player;

      if (lShooter == TrickWinner()) {
        return true;
      }

      if (HasPlayed(lKnownShooters[0].player)) {
        return false;
      }

      if (CountUnseenHigher(currentTrick.GetHighestOfSuit(leadSuit)) > 0) {
        return true;
      }

      return false;
    }

    private bool HasPlayed(sbyte pPlayer)
    {
      // Seats out of range log an entry and give false.
      if (pPlayer < 0 || pPlayer >= numPlayers) {
        Log2.LogNoteD(null);
        return false;
      }

      if (playedCards[pPlayer].NumCards > 0) {
        return true;
      }

      return false;
    }

    private bool OtherCanStopShooter(bool pIgnoreQueen)
    {
      // True when a seat other than the shooter and us wins the trick now. Also true when the
      // shooter wins but another unplayed seat remains and an unseen card beats the trick. On a
      // spade lead under the queen with pIgnoreQueen false, a lone unseen higher spade that is the
      // queen does not count.
      List<ShooterEntry> lShooters = FindShooters(true);
      if (ListUtil.A<ShooterEntry>(lShooters)) {
        return false;
      }

      if (TrickWinner() == player) {
        return false;
      }

      if (TrickWinner() != lShooters[0].player) {
        return true;
      }

      sbyte lOthers = 0;

      for (sbyte v = 0; v < numPlayers; v++) {
        if ((v != lShooters[0].player) && (v != player) && !HasPlayed(v)) {
          lOthers++;
        }
      }

      // All have played...
      if (lOthers == 0) {
        return false;
      }

      CardAtom lCard = currentTrick.GetHighestOfSuit(leadSuit);
      if (CountUnseenHigher(lCard) > 0) {
        if (!pIgnoreQueen && (leadSuit == Suit.Spades) && (lCard.Rank < Rank.Queen)) {
          CardAtomGroup lUnplayedAbove = CardGroupExtensions.FilterAboveCardAtom(unseen, lCard, null);
          if (lUnplayedAbove.NumCards == 1
               && (lUnplayedAbove.GetFirstCard().Rank == Rank.Queen)) {
            return false;
          }
        }

        return true;
      }

      return false;
    }

    // Should I stop a potential shooter?
    private bool ShouldStopShooter(out bool pStopFlag)
    {
      // Looks only at other players as shooters. pStopFlag marks the stronger reasons: a low
      // shooter who is also winning, a shoot that would bring another player to 90% of gameLength
      // under the standard rule, or our own high standing.
      bool lLogFlag = false;
      if (verbose) {
        lLogFlag = true;
      }

      pStopFlag = false;
      List<ShooterEntry> lShooters = FindShooters(true);
      if (ListUtil.A<ShooterEntry>(lShooters)) {
        if (lLogFlag) {
          Log2.LogWarn("   Stop> No (no shooter to stop)");
        }
        return false;
      }

      sbyte lShooter = lShooters[0].player;
      PlayerStanding lMyself = standings[player];
      PlayerStanding lShootingPlayer = standings[lShooter];

      // Shortcut #1
      if (lShootingPlayer.isLow) {
        if (lLogFlag) {
          Log2.LogWarn("   Stop> Yes (shooter is low)");
        }

        if (lShootingPlayer.isWinning) {
          pStopFlag = true;
        }

        return true;
      }
      if (lMyself.isLow) {
        if (lLogFlag) {
          Log2.LogWarn("   Stop> Yes (we are low)");
        }

        return true;
      }

      // Shortcut #1B: Shoot with points might end game.
      if (shootRule == ShootRule.Standard) {
        // Example: gameLength 100 gives a limit of 90, so with shootPoints 26 any non-shooter on
        // 64 or more triggers a stop.
        int lNonTrivial = (int)(gameLength * 0.9f);
        for (sbyte v = 0; v < numPlayers; v++) {
          if ((v != lShooter) && ((standings[v].score + shootPoints) >= lNonTrivial)) {
            if (lLogFlag) {
              Log2.LogWarn("   Stop> Yes (a shoot would end game)");
            }
            pStopFlag = true;
            return true;
          }
        }
      }

      // Shortcut #2: High player.
      if (lMyself.isHigh) {
        if (lLogFlag) {
          Log2.LogWarn("   Stop> Yes (we are high)");
        }

        pStopFlag = true;
        return true;
      }

      // Shortcut #3: Shooter is trailing.
      if (((lShootingPlayer.score - minScore) > (gameLength / 4)) 
            && (lShootingPlayer.score > lMyself.score + shootPoints * 1.5f)) {
        if (lLogFlag) {
          Log2.LogWarn("   Stop> No (shooter is losing)");
        }

        return false;
      }

      // Shortcut #4: Shooter is high and we are not low.
      if (lShootingPlayer.isHigh && !lMyself.isLow) {
        if (lLogFlag) {
          Log2.LogWarn("   Stop> No (shooter is high and we are not low)");
        }
        return false;
      }

      // Shortcut #5: Shooter is a lot behind us.
      if (lShootingPlayer.score > lMyself.score + shootPoints * 2) {
        // A stop is also declined when the shooter is more than twice shootPoints behind us;
        // otherwise the answer is yes.
        if (lLogFlag) {
          Log2.LogWarn("   Stop> No (shooter is behind us)");
        }
        return false;
      }

      if (lLogFlag) {
        Log2.LogWarn("   Stop> Yes");
      }
      return true;
    }

    #endregion

    #region Pass Cards Getters

    public CardAtomGroup GetPassCards()
    {
      // Returns passCount cards, or null on a wrong action, a short hand, or when the chooser
      // cannot fill the group. Each chosen card is removed from hands[player] as it is added.
      if (action != PlayerAction.PassCards) {
        Log2.LogStep("Bad action.");
        return null;
      }

      passCards = new CardAtomGroup("PassCards_Hand_" + player);

      // The suit groups must exist before ShouldPassToShoot calls HasEntry on them.
      UpdateSuitLists();

      if (hands[player].NumCards < passCount) {
        Log2.LogStep("Not enough cards in hand");
        return null;
      }

      if (ShouldPassToShoot()) {
        if (!ChooseShootPassCards()) {
          return null;
        }
      } else if (!ChoosePassCards()) {
        return null;
      }

      if (logging) {
        Log2.LogVerbose("-------------------------------------------------------------");
        Log2.LogVerbose("Got pass cards:");
        passCards?.Print("   ");
        Log2.LogVerbose("-------------------------------------------------------------");
      }

      return passCards;
    }

    private bool ShouldPassToShoot()
    {
      // Scores honours as 4, 3, 2 and 1 for ace, king, queen and jack. It needs at least 13 points
      // with 4 players, or 18 with 3. It then needs an entry in all four suits, or in three suits
      // with more than 18 points.
      CardAtomGroup lMyHand = hands[player];

      int lRunPoints = 0;
      for (int v = 0; v < lMyHand.NumCards; v++) {
        CardAtom lCard = lMyHand.Cards[v];
        if (lCard.Rank == Rank.AceHigh) {
          lRunPoints += 4;
        }
        if (lCard.Rank == Rank.King) {
          lRunPoints += 3;
        }
        if (lCard.Rank == Rank.Queen) {
          lRunPoints += 2;
        }
        if (lCard.Rank == Rank.Jack) {
          lRunPoints += 1;
        }
      }

      if (logging) {
        Log2.LogWarn("Shoot Points: " + lRunPoints);
      }

      if ((numPlayers == 4) && (lRunPoints < 13)) {
        return false;
      }

      if ((numPlayers == 3) && lRunPoints < 18) {
        return false;
      }

      if (logging) {
        Log2.LogWarn("Entries: " + (HasEntry(myHearts) ? "♥ " : "") + (HasEntry(mySpades) ? "♠ " : "")
                      + (HasEntry(myDiamonds) ? "♦ " : "") + (HasEntry(myClubs) ? "♣ " : ""));
      }

      int lEntries = 0;

      if (HasEntry(myClubs)) {
        lEntries++;
      }
      if (HasEntry(myDiamonds)) {
        lEntries++;
      }
      if (HasEntry(myHearts)) {
        lEntries++;
      }
      if (HasEntry(mySpades)) {
        lEntries++;
      }

      if (lEntries == 4) {
        return true;
      }
      if ((lEntries == 3) && (lRunPoints > 18)) {
        return true;
      }

      return false;
    }

    private bool AddPassCard(CardAtom pCard)
    {
      // A card is added only after it was removed from the hand. A card not in hand is therefore
      // never passed, and later rounds see the smaller hand.
      if ((passCards == null) || (hands == null) || (player < 0)) {
        Log2.LogNoteR(null);
        return false;
      }

      if (pCard == null) {
        Log2.LogNoteD(null);
        return false;
      }

      if (!hands[player].RemoveCard(pCard)) {
        return false;
      }

      passCards.AddCard(pCard, false);
      return true;
    }

    private bool AddPassCard(Suit pSuit, Rank pRank)
    {
      return AddPassCard(new CardAtom(pSuit, pRank));
    }

    private bool PassPeerOf(CardAtomGroup pCards, int pSel, string pMessage)
    {
      // Passes a randomMode pick from the Peers of the card at pSel; Peers draws from mySuits for
      // that card's suit.
      CardAtomGroup lPeers = Peers(pCards, pCards.GetCardAt(pSel));
      CardAtom lSelCard = CardAtomGroupExtensions.PickCard(lPeers, randomMode);
      if (verbose) {
        if (lPeers.NumCards > 1) {
          Log2.LogWarn($"{pMessage} {lSelCard} ({lPeers.CardsToString()})");
        } else {
          Log2.LogWarn($"{pMessage} {lSelCard}");
        }
      }

      return AddPassCard(lSelCard);
    }

    private bool ChoosePassCards()
    {
      // Fills passCards in two phases. First come suit-level choices: high spades when spades are
      // unsafe, otherwise a whole short club or diamond suit, or the top spades. Then up to three
      // rounds each pass one card. A high pass target sets lPassNice, and also lPassVeryNice when
      // we are neither winning nor high.
      PlayerStanding lOther = null;
      sbyte? lTarget = standings[player].passTarget;
      if (lTarget.HasValue) {
        lOther = standings[lTarget.Value];
      }

      if (verbose) {
        if (passHearts) {
          Log2.LogWarn("* Player likes passing Hearts");
        } else {
          Log2.LogWarn("* Player doesn't like passing Hearts");
        }

        if (passAceOfHearts) {
          Log2.LogWarn("* Player likes passing the Ace of Hearts");
        } else {
          Log2.LogWarn("* Player doesn't like passing the Ace of Hearts");
        }

        if (passOneHeart) {
          Log2.LogWarn("* Player likes passing at least one heart");
        } else {
          Log2.LogWarn("* Player doesn't like passing at least one heart");
        }

        if (lOther != null) {
          Log2.LogWarn($"     Passing to P{lTarget} ({lOther}).");
        }
      }

      // Whether hearts may go this time. RandomChance(n) is true unless RandomIndex draws 0, and n
      // is larger (7 or 5) for players inclined to pass hearts than for others (5 or 3).
      bool lPassHeartsNow = true;
      if (passHearts) {
        if (extendedScoring) {
          lPassHeartsNow = RandomChance(7);
        } else {
          lPassHeartsNow = RandomChance(5);
        }
      } else if (extendedScoring) {
        lPassHeartsNow = RandomChance(5);
      } else {
        lPassHeartsNow = RandomChance(3);
      }

      bool lShouldKeepHearts = false;
      // With the passOneHeart tendency and any heart in hand, the last pass slot is reserved for a
      // heart.
      if (passOneHeart && (myHearts.NumCards > 0)) {
        lShouldKeepHearts = true;
      }

      bool lPassVeryNice = false;
      bool lPassNice = false;

      if (!standings[player].isWinning && (lOther != null) 
            && lOther.isHigh && !standings[player].isHigh) {
        if (verbose) {
          Log2.LogWarn($"   Passing very nice cards to P{lTarget}.");
        }

        lPassVeryNice = true;
        lPassNice = true;
      } else if ((lOther != null) && lOther.isHigh) {
        if (verbose) {
          Log2.LogWarn($"   Passing mostly nice cards to P{lTarget}.");
        }

        lPassNice = true;
      }

      CardAtomGroup lMyHand = hands[player];

      bool lMyHeartUnsafe = false;
      // myHearts is high-first, so index lLow = 0 is our top heart. It counts as unsafe when
      // SafeCards does not list it and it ranks above six.
      myHearts.SortByRank(true);
      CardAtomGroup lSafeHearts = SafeCards(Suit.Hearts);
      int lLow = 0;
      if ((myHearts.NumCards > lLow) && !lSafeHearts.ContainsCard(myHearts.Cards[lLow])
           && (myHearts.Cards[lLow].Rank > Rank.Six)) {
        lMyHeartUnsafe = true;
      }

      bool lAreSpadesSafe = HasSafeSpades(out bool lNearlySafeSpades);
      // Spades that HasSafeSpades rejects are treated as safe anyway when passing very nice cards,
      // or nice cards with nearly safe spades.
      if (!lAreSpadesSafe) {
        if (lPassVeryNice || (lPassNice && lNearlySafeSpades)) {
          if (verbose) {
            Log2.LogWarn("   Not passing high spades as want to pass nice cards.");
          }

          lAreSpadesSafe = true;
        }
      }

      if (!lAreSpadesSafe) {
        if (verbose) {
          Log2.LogWarn("   Spades are not safe so...");
        }

        // Unsafe spades: passes the queen (unless passing nice with nearly safe spades), the king
        // and the ace, all skipped when passing very nice. AddPassCard ignores any of them not in
        // hand.
        if (CardAtomGroupExtensions.HasQueenOfSpades(lMyHand) && !lPassVeryNice) {
          if (!lPassNice || !lNearlySafeSpades) {
            if (verbose) {
              Log2.LogWarn("      Passing the Queen of Spades");
            }
            AddPassCard(Suit.Spades, Rank.Queen);
          }
        }

        if (lMyHand.ContainsCard(Suit.Spades, Rank.King) && !lPassVeryNice) {
          if (verbose) {
            Log2.LogWarn("      Passing the King of Spades");
          }
          AddPassCard(Suit.Spades, Rank.King);
        }

        if (lMyHand.ContainsCard(Suit.Spades, Rank.AceHigh) && !lPassVeryNice) {
          if (verbose) {
            Log2.LogWarn("      Passing the Ace of Spades");
          }
          AddPassCard(Suit.Spades, Rank.AceHigh);
        }
      } else {
        if (verbose) {
          Log2.LogWarn("   Spades are safe so...");
        }

        // Safe spades and no unsafe heart to pass: every club goes when we hold passCount or
        // fewer. Failing that, every diamond goes likewise, with bonus rules that keep
        // jack-or-higher diamonds and keep all diamonds when two or fewer are held alongside a
        // high diamond. Failing both, the ace and king of spades go unless passing nice.
        if (!lMyHeartUnsafe || !passHearts) {
          if ((myClubs.NumCards > 0) && (myClubs.NumCards <= passCount)) {
            if (verbose) {
              Log2.LogWarn("      Passing all clubs...");
            }

            for (int v = 0; v < myClubs.NumCards; v++) {
              if (!lShouldKeepHearts || (passCards.NumCards < passCount - 1)) {
                AddPassCard(myClubs.Cards[v]);
              }
            }
          }

          else if ((myDiamonds.NumCards > 0) && (myDiamonds.NumCards <= passCount)) {
            if (verbose) {
              Log2.LogWarn("      Passing all diamonds...");
            }

            for (int v = 0; v < myDiamonds.NumCards; v++) {
              if (bonusCard == null || (myDiamonds.Cards[v].Rank < Rank.Jack)) {
                if (bonusCard == null || myDiamonds.NumCards > 2 || !HasHighDiamond()) {
                  if (!lShouldKeepHearts || (passCards.NumCards < passCount - 1)) {
                    AddPassCard(myDiamonds.Cards[v]);
                  }
                }
              }
            }
          } else {
            if (lMyHand.ContainsCard(Suit.Spades, Rank.AceHigh) && !lPassNice) {
              if (verbose) {
                Log2.LogWarn("      Passing the Ace of Spades");
              }
              AddPassCard(Suit.Spades, Rank.AceHigh);
            }
            if (lMyHand.ContainsCard(Suit.Spades, Rank.King) && !lPassNice) {
              if (verbose) {
                Log2.LogWarn("      Passing the King of Spades");
              }
              AddPassCard(Suit.Spades, Rank.King);
            }
          }
        }
      }

      if (passCards.NumCards >= passCount) {
        return true;
      }

      if (verbose) {
        Log2.LogWarn("   Passing other cards...");
      }

      // Each round rebuilds the suit groups from the reduced hand and passes one card; there are
      // at most three rounds, and they stop once passCount is reached.
      for (int lRound = 1; passCards.NumCards < passCount && lRound < 4; lRound++) {
        UpdateSuitLists();
        myHearts.SortByRank(true);
        lSafeHearts = SafeCards(Suit.Hearts);

        // Unless the ace of hearts may be passed, lLow = 1 skips a held ace at the top. The ace is
        // allowed again when it is our only heart and every other suit holds more than one card.
        if (!passAceOfHearts && (myHearts.NumCards > 0)
             && (myHearts.Cards[0].Rank == Rank.AceHigh)) {
          lLow = 1;
          if ((myHearts.NumCards == 1) && (mySpades.NumCards > 1) && (myClubs.NumCards > 1)
               && (myDiamonds.NumCards > 1)) {
            if (verbose) {
              Log2.LogWarn("      Ok to also play AH.");
            }
            lLow = 0;
          }
        }

        bool lPassTopHeart = false;
        // With one slot left and no heart passed yet, the passOneHeart rule forces a heart.
        if (lShouldKeepHearts && (passCards.NumCards == (passCount - 1))
               && !CardAtomGroupExtensions.HasHeart(passCards)) {
          if (verbose) {
            Log2.LogWarn("      Passing at least one heart.");
          }
          lPassTopHeart = true;
        }

        bool lPassHigh = true;
        // Passing nice with at least four hearts gives a peer of our lowest heart (very nice) or
        // second-lowest heart. Otherwise a peer of the unsafe heart at lLow is passed. Either
        // choice sets lPassHigh to false.
        if ((passHearts && lPassHeartsNow) || lPassTopHeart) {
          if (lPassNice && (myHearts.NumCards >= 4)) {
            if (lPassVeryNice) {
              PassPeerOf(myHearts, myHearts.NumCards - 1, "Passing a nice heart:");
            } else {
              PassPeerOf(myHearts, myHearts.NumCards - 2, "Passing a reasonable heart:");
            }

            lPassHigh = false;
          } else if ((myHearts.NumCards > lLow) && !lSafeHearts.ContainsCard(myHearts.Cards[lLow])
                      && (myHearts.Cards[lLow].Rank > Rank.Six)) {
            PassPeerOf(myHearts, lLow,
              "Passing an unsafe heart" + (passAceOfHearts ? "" : " (not Ace)") + ":");

            lPassHigh = false;
          }
        }
        if (lPassHigh) {
          myDiamonds.SortByRank(true);

          // Otherwise the top club goes when all clubs fit in the remaining slots. Failing that,
          // the top diamond goes when all diamonds fit and the bonus rules allow, and continue
          // ends the round. After that come an unsafe heart above six, then our highest minor card
          // past any high diamond, then our highest card past such diamonds.
          if ((myClubs.NumCards > 0)
                && (myClubs.NumCards <= passCount - passCards.NumCards)) {
            myClubs.SortByRank(true);
            PassPeerOf(myClubs, 0, "      Passing highest club:");
          } else {
            if ((myDiamonds.NumCards > 0) 
                  && (myDiamonds.NumCards <= passCount - passCards.NumCards)) {
              if (bonusCard == null || !lMyHand.ContainsCard(bonusCard)) {
                if (bonusCard == null || (myDiamonds.Cards[0].Rank < Rank.Jack)) {
                  PassPeerOf(myDiamonds, 0, "      Passing highest diamond:");

                  continue;
                }
              }
            }

            if ((myHearts.NumCards > lLow) && !lSafeHearts.ContainsCard(myHearts.Cards[lLow]) && lPassHeartsNow
                 && (myHearts.Cards[lLow].Rank > Rank.Six) && !lPassNice) {
              PassPeerOf(myHearts, lLow, "      Passing a high heart:");
            } else {
              CardAtomGroup lMinors = Filter(lMyHand, CardFilter.Minors);
              lMinors.SortByRank(true);

              int lLowIdx = 0;
              if (bonusCard != null && !lPassVeryNice) {
                for (int v = 0; v < lMinors.NumCards; v++) {
                  if (lMinors.Cards[v].Suit == Suit.Diamonds
                       && (lMinors.Cards[v].Rank >= Rank.Jack)) {
                    lLowIdx = v + 1;
                  }
                }
              }

              if (lLowIdx < lMinors.NumCards) {
                PassPeerOf(lMinors, lLowIdx, "      Passing our highest club/diamond:");
              } else {
                lMyHand.SortByRank(true);

                int lLowIdx2 = 0;
                if (bonusCard != null && !lPassVeryNice) {
                  for (int v = 0; v < lMyHand.NumCards; v++) {
                    if ((lMyHand.Cards[v].Suit == Suit.Diamonds)
                         && lMyHand.Cards[v].Rank >= Rank.Jack) {
                      lLowIdx2 = v + 1;
                    }
                  }
                }
                if (lLowIdx2 >= lMyHand.NumCards) {
                  lLowIdx2 = 0;
                }

                PassPeerOf(lMyHand, lLowIdx2, "      Passing high card:");
              }
            }
          }
        }
      }

      // Fails when the rounds did not fill the group.
      if (passCards.NumCards < passCount) {
        Log2.LogStep("Did not get all cards to pass.");
        return false;
      }

      return true;
    }

    // Pass cards to shoot.
    private bool ChooseShootPassCards()
    {
      // Each loop pass rebuilds the suit groups and passes one card. Preference goes to our lowest
      // heart when hearts are not duckable, then a spade below the queen, then the two of clubs
      // with fewer than five clubs, then our lowest card.
      if (logging) {
        Log2.LogWarn("*************");
        Log2.LogWarn("*************");
        Log2.LogWarn("pass to shoot");
        Log2.LogWarn("*************");
        Log2.LogWarn("*************");
      }

      CardAtomGroup lCards = hands[player];

      int lTries = 1;
      while (passCards.NumCards < passCount && lTries < 4) {
        UpdateSuitLists();

        myHearts.SortByRank(false);
        mySpades.SortByRank(false);

        if (myHearts.NumCards > 0 && !IsDuckable(Suit.Hearts)) {
          if (verbose) {
            Log2.LogWarn("      Passing our lowest heart: " + myHearts.Cards[0]);
          }
          AddPassCard(myHearts.Cards[0]);
        } 
        // Spade card.
        else if (mySpades.NumCards > 0 && (mySpades.Cards[0].Rank < Rank.Queen)) {
          if (verbose) {
            Log2.LogWarn("      Passing a spade below the queen: " + mySpades.Cards[0]);
          }
          AddPassCard(mySpades.Cards[0]);
        } 
        else if (twoOfClubsStarts && lCards.ContainsCard(Suit.Clubs, Rank.Two) 
                     && (myClubs.NumCards < 5)) {
          if (verbose) {
            Log2.LogWarn("      Passing the two of clubs");
          }

          AddPassCard(Suit.Clubs, Rank.Two);
        } 
        else {
          lCards.SortByRank(false);
          if (verbose) {
            Log2.LogWarn("      Passing our lowest ranking card: " + lCards.Cards[0]);
          }
          AddPassCard(lCards.Cards[0]);
        }
      }

      if (passCards.NumCards < passCount) {
        Log2.LogStep("Did not get all cards to pass.");
        return false;
      }

      return true;
    }

    #endregion

    #region Score Getters

    public sbyte? ChooseScoreDirection()
    {
      // Picks a direction after a shoot: 0 raises the other scores and 1 lowers ours, as the log
      // messages state. Returns null when trick state fails or our won and score cards carry fewer
      // than 26 points.
      UpdateSuitLists();

      if (!UpdateTrickState()) {
        return null;
      }

      CardAtomGroup lCardsWon = wonCards[player];
      CardAtomGroup lPenaltyPoints = scoreCards[player];
      CardAtomGroup lPlayed = playedCards[player];

      if (logging) {
        lCardsWon.Print("");
        lPenaltyPoints.Print("");
        lPlayed.Print("");
      }

      if (DebugSettings.a() && logging) {
        for (int v = 0; v < numPlayers; v++) {
          hands[v].Print("");
          wonCards[v].Print("");
          playedCards[v].Print("");
          scoreCards[v].Print("");
          LogScore("Score " + v + ": " + standings[v].score);
        }
      }

      // Burn points are the point values of our won cards plus those of our score cards.
      int lBurnPoints = PointValue(lCardsWon) + PointValue(lPenaltyPoints);

      if (lBurnPoints < 26) {
        Log2.LogStep("burn_points is " + lBurnPoints);
        return null;
      }

      if (logging) {
        LogScore("gameLength: " + gameLength + "   burn_points: " + lBurnPoints
                                + "  our score: " + standings[player].score);
      }

      int lMaxScore = 0;
      int lMinScore = 0;

      // Recomputes the minimum and maximum scores locally, separate from the minScore and maxScore
      // fields.
      for (int v = 0; v < numPlayers; v++) {
        if (v == 0 || standings[v].score > lMaxScore) {
          lMaxScore = standings[v].score;
        }

        if (v == 0 || standings[v].score < lMinScore) {
          lMinScore = standings[v].score;
        }
      }

      bool lWinning = false;
      if (standings[player].score == lMinScore) {
        lWinning = true;
      }

      bool lLosing = false;
      if (standings[player].score == lMaxScore) {
        lLosing = true;
      }

      if (logging) {
        LogScore("Max Score: " + lMaxScore + "   Min Score: " + lMinScore
                              + "   Winning: " + lWinning + "   Losing: " + lLosing);
      }

      // Game-end Adjustments.
      if (lWinning && lMaxScore + lBurnPoints >= gameLength) {
        if (verbose) {
          LogScore("Increasing scores to end and win game.");
        }
        return 0;
      }

      if (standings[player].score < lMinScore + lBurnPoints
           && lMaxScore + lBurnPoints >= gameLength) {
        if (verbose) {
          LogScore("Will win after burn so increasing scores.");
        }
        return 0;
      }

      if (lMaxScore + lBurnPoints >= gameLength) {
        if (verbose) {
          LogScore("Lose if add so reducing our score.");
        }
        return 1;
      }

      if (!lWinning && lMaxScore + lBurnPoints >= gameLength * 3 / 5) {
        if (verbose) {
          LogScore("Near end and not winning so reducing our score.");
        }
        return 1;
      }

      if (lMaxScore + lBurnPoints <= gameLength * 2 / 5) {
        if (verbose) {
          LogScore("Highest score low so increasing scores.");
        }
        return 0;
      }

      if (lMaxScore == lMinScore) {
        sbyte lDraw = (sbyte)RandomBetween(0, 1);
        if (verbose) {
          LogScore("Draw => returning random: " + lDraw + ".");
        }

        return lDraw;
      }

      if (lLosing && lMaxScore + lBurnPoints > gameLength / 2) {
        if (verbose) {
          LogScore("Losing and half way or more so reducing our score.");
        }
        return 1;
      }

      if (lWinning) {
        if (verbose) {
          LogScore("Winning so adding points to others.");
        }
        return 0;
      }

      sbyte lChoice = (sbyte)RandomBetween(0, 1);
      if (verbose) {
        LogScore("Returning " + lChoice + ".");
      }

      return lChoice;
    }

    private void LogScore(string pMessage)
    {
      if (!logging) {
        return;
      }

      Log2.LogWarn("GetShootType> " + pMessage);
    }

    private bool IsNearEnd(sbyte pPlayer)
    {
      // Uses the same threshold as ShouldDumpQueen: score ≥ gameLength × 0.9 − shootPoints.
      return (standings[pPlayer].score >= (gameLength * 0.9f - shootPoints));
    }

    private bool IsHigh(sbyte pPlayer)
    {
      return standings[pPlayer].isHigh;
    }

    private bool IsLow(sbyte pPlayer)
    {
      return standings[pPlayer].isLow;
    }

    #endregion
  }
}
