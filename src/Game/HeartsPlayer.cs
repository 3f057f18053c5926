/*
 * Declares the request and option types a caller fills in for HeartsPlayer, the standing and
 * shooter records, the card filters, and every field the strategy routines share. The constructor
 * runs Setup on the given snapshot and keeps no result, so a failed setup leaves later fields at
 * their defaults. The requested action is stored once, and each public entry point checks it
 * before working.
 */
using System;
using System.Collections.Generic;
using CardsCore;
using Utilities;

namespace Game {
  public partial class HeartsPlayer {
    /// <summary>
    /// Order matters: the strategy code compares with &gt;= PlayCard and &gt; PassCards, so later
    /// values count as play-stage actions.
    /// </summary>
    public enum PlayerAction : sbyte {
      Unset       = 0,
      PassCards   = 1,
      PlayCard    = 2,
      ChooseShoot = 3
    }
    /// <summary>
    /// Standard makes ShouldShoot and ShouldStopShooter weigh whether a shoot would push other
    /// players toward gameLength.
    /// </summary>
    public enum ShootRule : sbyte {
      Unset      = 0,
      Standard   = 1,
      Alternate  = 2
    }

    /// <summary>
    /// Snapshot for one decision. The per-seat arrays are indexed by seat, and playerInfos must
    /// have playerCount entries for Setup to accept it.
    /// </summary>
    public class GameInput
    {
      public sbyte             playerCount;
      public sbyte             leaderIndex;
      public sbyte             startingPlayer;
      public PassRules         passRules;
      public PlayerOptions     options;
      public PlayerInfo[]      playerInfos;
      public CardAtomGroup     deck;
      public CardAtomGroup[]   hands;
      public CardAtomGroup[]   passedCards;
      public CardAtomGroup[]   playedCards;
      public CardAtomGroup[]   wonCards;
      public CardAtomGroup[]   scoreCards;
      public List<TrickRecord> trickHistory;
      public bool              debugMode;
      public sbyte?            debugPlayer;
      public bool              verboseLog;
      public bool              resetPassing;
      public bool              resetHands;
      public bool              resetOwnHand;
    }

    public class PassRules
    {
      public sbyte            passCount  = 3;
    }

    public class PlayerOptions
    {
      /// <summary>
      /// The target score; several thresholds in the strategy are fractions of it, such as a
      /// quarter, two fifths, three fifths and nine tenths.
      /// </summary>
      public short            gameLength        = 100;
      public bool             extendedScoring;
      public bool             strictHeartsLead;
      public bool             queenIsPoint;
      public bool             pointsOnFirstTrick;
      public CardAtom         bonusCard;
      public bool             twoOfClubsStarts  = true;
      public ShootRule        shootRule         = ShootRule.Standard;
    }

    public class PlayerInfo
    {
      public string           name;
      public short            score;
      public sbyte?           passTarget;
      public HeuristicWeights stats;

      public override string ToString()
      {
        return name;
      }
    }

    /// <summary>
    /// One recorded trick; Setup copies each history entry through the copy constructor.
    /// </summary>
    public class TrickRecord
    {
      public sbyte            leader;
      public sbyte            winner;
      public CardAtomGroup    cards;

      public TrickRecord()
      {
      }

      /// <summary>
      /// A null source logs and leaves every field at its default, so cards stays null.
      /// </summary>
      public TrickRecord(TrickRecord pEntry) {
        if (pEntry == null) {
          Log2.LogNoteD(null);
          return;
        }

        this.leader = pEntry.leader;
        this.winner = pEntry.winner;
        this.cards = new CardAtomGroup(pEntry.cards);
      }
    }

    /// <summary>
    /// Setup sets these flags from all scores: isWinning and isLosing at the minimum and maximum,
    /// and isLow and isHigh only when the spread is at least a quarter of gameLength.
    /// </summary>
    public class PlayerStanding
    {
      public sbyte? passTarget  = null;
      public short score;
      public bool isWinning  = false;   // Winning
      public bool isHigh     = false;   // High
      public bool isLosing   = false;   // Losing
      public bool isLow      = false;   // Low

      public override string ToString()
      {
        return string.Format("Sc: {0}, Wn: {1}, Ls: {2}, Hi: {3}, Lo: {4}", 
          score, BoolFormatter.b(isWinning), BoolFormatter.b(isLosing), BoolFormatter.b(isHigh), BoolFormatter.b(isLow));
      }
    }

    /// <summary>
    /// A suspected shooter's seat and the points credited to that entry by FindShooters.
    /// </summary>
    private class ShooterEntry
    {
      public sbyte player;
      public short points;

      public ShooterEntry(sbyte pPlayerNumber, short pNumPoints)
      {
        this.player = pPlayerNumber;
        this.points = pNumPoints;
      }
    }

    /// <summary>
    /// Rank bands and card sets tested by MatchesFilter.
    /// </summary>
    private enum CardFilter
    {
      Low,
      Midrange,
      High,
      BelowQueen,
      BelowKing,
      AceOrKing,
      QueenOrAbove,
      NonSpades,
      Minors,
      PointCards
    }


    /// <summary>
    /// Runs Setup immediately; its true or false result is not kept.
    /// </summary>
    public HeartsPlayer(GameInput pGameData, PlayerAction pRequested, sbyte pCurrentPlayer) {
      Setup(pGameData, pRequested, pCurrentPlayer);
    }


    // Player state.
    private CardAtomGroup    validCards;
    /// <summary>
    /// Shooter facts that ChooseCard sets before any play routine runs.
    /// </summary>
    private bool             shootPossible;
    private bool             shooterWinningTrick;
    private bool             shooterPlayedBehind;
    private List<ShooterEntry> shooters;
    /// <summary>
    /// First card of the current trick, set by GetPlayCard only when following.
    /// </summary>
    private CardAtom         leadCard;
    private sbyte            numPlayers;
    private PlayerStanding[] standings;
    private sbyte            startingPlayer;
    private sbyte            leader;
    private sbyte            passCount;
    private short            gameLength;
    private bool             extendedScoring;
    private bool             strictHeartsLead;
    private bool             queenIsPoint;
    /// <summary>
    /// True means point cards may be played on the first trick; while false they are restricted
    /// there.
    /// </summary>
    private bool             pointsOnFirstTrick;
    private bool             twoOfClubsStarts;
    private ShootRule        shootRule;
    private short            minScore;
    private short            maxScore;
    /// <summary>
    /// Value of all thirteen hearts plus the queen under the current scoring.
    /// </summary>
    private short            shootPoints;
    private CardAtom         bonusCard;

    // Cards.
    private CardAtomGroup    deck;
    private CardAtomGroup[]  hands;
    private CardAtomGroup[]  passedCards;
    private CardAtomGroup[]  playedCards;
    private CardAtomGroup[]  wonCards;
    private CardAtomGroup[]  scoreCards;
    /// <summary>
    /// Cards in the other players' hands as given in the input.
    /// </summary>
    private CardAtomGroup    unseen;
    private CardAtomGroup[]  unseenBySuit;
    private CardAtomGroup    unseenHearts;
    private CardAtomGroup    unseenSpades;
    private CardAtomGroup    unseenDiamonds;
    private CardAtomGroup    unseenClubs;
    /// <summary>
    /// Our hand by suit. Routines re-sort and trim these groups, and UpdateSuitLists rebuilds them.
    /// </summary>
    private CardAtomGroup[]  mySuits;
    private CardAtomGroup    myHearts;
    private CardAtomGroup    mySpades;
    private CardAtomGroup    myDiamonds;
    private CardAtomGroup    myClubs;
    private TrickRecord[]    tricks;

    // Current trick.
    private short            cardsInTrick;
    private short            trickPoints;
    private short[]          trickPointsByPlayer;
    private CardAtomGroup    currentTrick;
    /// <summary>
    /// Unset while the trick is empty.
    /// </summary>
    private Cards.Suit       leadSuit;
    private bool             onlyMyPoints;
    private short[]          pointsTaken;
    private short            tricksPerHand;
    private short            tricksPlayed;
    private bool             heartsBroken;
    private bool             queenPlayed;
    /// <summary>
    /// Indexed [seat, suit]. mayHaveSuitExt keeps only what the trick history shows.
    /// </summary>
    private bool[,]          mayHaveSuit;
    private bool[,]          mayHaveSuitExt;

    // Player tendencies.
    private bool             passHearts;
    private bool             passAceOfHearts;
    private bool             passOneHeart;
    private bool             dumpPoints;
    private bool             dumpSecondHeart;
    private bool             shootNeedsAceOfHearts;
    private bool             dumpQueenWhenLow;
    private bool             dumpQueenWhenWinning;
    /// <summary>
    /// Copied from the player's stats; OpenTrickShooting treats 0, 1 and other values differently.
    /// </summary>
    private sbyte            runStyle;

    // Suit subsets.
    private CardAtomGroup    highHearts;
    /// <summary>
    /// These subsets are built by UpdateSuitLists only for play-stage actions.
    /// </summary>
    private CardAtomGroup    midHearts;
    private CardAtomGroup    lowHearts;
    private CardAtomGroup    highSpades;
    private CardAtomGroup    midSpades;
    private CardAtomGroup    lowSpades;
    private CardAtomGroup    highDiamonds;
    private CardAtomGroup    midDiamonds;
    private CardAtomGroup    lowDiamonds;
    private CardAtomGroup    highClubs;
    private CardAtomGroup    midClubs;
    private CardAtomGroup    lowClubs;

    // Generic
    private PlayerAction     action;
    private sbyte            player;
    private bool             logging;
    private sbyte?           debugPlayer;
    private bool             verbose;
    /// <summary>
    /// 0 means random, 1 means lowest or false, and 2 means highest or true in the Random helpers;
    /// Setup sets 0.
    /// </summary>
    private sbyte            randomMode;

    // Internal
    private DateTime?        trickWarningTime;    // Last time logged "Too Many Tricks" error.
    /// <summary>
    /// Paired with trickWarningTime so that throttling restarts when the warning text changes.
    /// </summary>
    private string           lastTrickWarning;
    /// <summary>
    /// Cards chosen so far for passing; AddPassCard fills this group.
    /// </summary>
    private CardAtomGroup    passCards;
  }
}
