/*
 * Defines the serialisable state of a five-seat card game with protobuf-net: card groups for the
 * deck and for each player's hand, pass pile, play pile and win pile, plus per-player records,
 * passing and trick state, and the GameVariables aggregate that bundles them. Each struct follows
 * one pattern: Initialize allocates its arrays and card groups, CopyFrom rebuilds only the fields
 * that hold arrays or groups, and IsSameAs compares field by field, logging the first difference
 * through the private CheckEqual overloads. Because CopyFrom leaves value fields alone, callers
 * assign the whole struct first and then call CopyFrom, as GameContext.LoadVariables does.
 * GameHeader adds byte-order conversion of its version and year fields for network use.
 */
using System;
using CardsCore;
using Account;
using App.Core;
using Utilities;
using App.Cameras;
using ProtoBuf;

/// <summary>
/// This includes all the structs for the game.
/// </summary>
namespace Game;

/// <summary>
/// Holds the constants, debug comparison helpers, state structs and enums as nested members, so
/// other code refers to them as GameTypes.X.
/// </summary>
public static class GameTypes
{
    #region Constants

    /// <summary>
    /// Player-indexed arrays in this file (PassRoundState.Players, RoundState.Players,
    /// GameVariables.Players, PlayersCards, GameWinners, GameLosers) and TrickState's card group
    /// are sized with the literal 5 rather than this constant, so changing the seat count means
    /// changing those sizes as well.
    /// </summary>
    public const int PlayerCount = 5;
    /// <summary>
    /// Sets the capacity of the start deck group and of each win pile, so a single player's win
    /// pile can hold every card.
    /// </summary>
    public const int DeckSize = 52;
    /// <summary>
    /// Used both as the capacity of each hand and as the length of RoundState.PrevTricks.
    /// </summary>
    public const int TrickCount = 17;
    /// <summary>
    /// CardPassInfo and PassPileGroupState size their storage with the literal 3, which matches
    /// this value.
    /// </summary>
    public const int PassCardCount = 3;
    public const int SoloCount = 1;
    public const int FullDeckSize = 52;
    public const int ScoreLimit = 15;
    /// <summary>
    /// Sets the length of each PlayerState.ScoreHistory and of GameVariables.PlayerBurned.
    /// </summary>
    public const int ScoreHistoryLength = 50;
    public const int TeamSize = 2;
    public const float ReplayDelaySeconds = 3f;
    #endregion
    // ------------------------------------------------------------------ //
    #region Debug Functions

    /// <summary>
    /// Compare 2 ints.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <param name="original">The orig.</param>
    /// <param name="description">Description of the compared value, used in the log.</param>
    private static bool CheckEqual(int value, int original, string description) {
        // This int overload also serves sbyte and short fields, which widen to int implicitly.
        // Callers pass the other struct's value first. For example, TrickState.IsSameAs with
        // another Leader of 2 and this Leader of 3 logs "(Leader): 2 != 3." and returns false.
        if (value != original) {
            Log2.LogStep($"({description}): {value} != {original}.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Compare 2 bools.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <param name="original">The orig.</param>
    /// <param name="description">Description of the compared value, used in the log.</param>
    private static bool CheckEqual(bool value, bool original, string description) {
        // Used for the bool flags of RoundState and GameVariables; it returns true and logs
        // nothing when the values match.
        if (value != original) {
            Log2.LogStep($"({description}): {value} != {original}.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Compare 2 main states.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <param name="original">The orig.</param>
    /// <param name="description">Description of the compared value, used in the log.</param>
    private static bool CheckEqual(GameTypes.MainState value, GameTypes.MainState original, string description) {
        // Enum interpolation prints names, so Playing compared against Scoring logs "(MainState):
        // Playing != Scoring.".
        if (value != original) {
            Log2.LogStep($"({description}): {value} != {original}.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Compare 2 block expiries.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <param name="original">The orig.</param>
    /// <param name="description">Description of the compared value, used in the log.</param>
    private static bool CheckEqual(BlockExpiry value, BlockExpiry original, string description) {
        // Relies on the != operator defined for BlockExpiry; only GameHeader's start time is
        // compared through it.
        if (value != original) {
            Log2.LogStep($"({description}): {value} != {original}.");
            return false;
        }
        return true;
    }
    #endregion
    // ------------------------------------------------------------------ //
    #region Decks

    /// <summary>
    /// Full setup at the start of the game. Contains all the cards.
    /// </summary>
    [ProtoContract]
    public struct DeckGroupState
    {
        /// <summary>
        /// ProtoMember numbers are the protobuf field tags, so keeping each number unchanged keeps
        /// earlier serialised data readable; the same holds for every struct below.
        /// </summary>
        [ProtoMember(1)]
        public CardBasicGroup Cards;

        /// <summary>
        /// Allocates a group with room for DeckSize (52) cards under the name "GsDeck". Until this
        /// runs Cards is null and ToString reports "not setup".
        /// </summary>
        public void Initialize() {
            this.Cards = new CardBasicGroup(DeckSize, "GsDeck", false);
        }

        /// <summary>
        /// Builds a new CardBasicGroup from the source's group, so the two structs no longer point
        /// at the same group object.
        /// </summary>
        public void CopyFrom(in GameTypes.DeckGroupState d) {
            this.Cards = new CardBasicGroup(d.Cards, null, null);
        }

        /// <summary>
        /// Passes the other deck's cards first, with the same flags that every single-pile
        /// comparison in this file uses.
        /// </summary>
        public bool IsSameAs(in GameTypes.DeckGroupState d) {
            return CardBasicGroup.AreEqual(d.Cards, this.Cards, false, true, false, true, null);
        }

        /// <summary>
        /// Number of cards left in deck right now.  
        /// </summary>
        public sbyte CountCards() {
			// Returns an sbyte; group capacities in this file top out at DeckSize (52), within
			// sbyte's maximum of 127.
			return CardBasicGroupExtensions.CountCardsAsSByte(this.Cards, false);
        }

        public override string ToString() {
            // The null check lets a struct be printed before Initialize without throwing.
            return Cards == null ? "GsDeck (not setup)" : Cards.ToString();
        }
    }

    [ProtoContract]
    public struct HandGroupState
    {
        [ProtoMember(1)]
        public CardBasicGroup Cards;

        /// <summary>
        /// Alias that returns the same group reference as Cards.
        /// </summary>
        public CardBasicGroup bHK => this.Cards;

        public void Initialize(string name) {
            // Capacity is TrickCount (17) cards. The name comes from PlayerPiles.Initialize, for
            // example "S_Hand_0".
            this.Cards = new CardBasicGroup(TrickCount, name, false);
        }

        public void CopyFrom(in GameTypes.HandGroupState h) {
            this.Cards = new CardBasicGroup(h.Cards, null, null);
        }

        public bool IsSameAs(in GameTypes.HandGroupState h) {
            return CardBasicGroup.AreEqual(h.Cards, this.Cards, false, true, false, true, null);
        }

        public sbyte CountCards() {
			return CardBasicGroupExtensions.CountCardsAsSByte(this.Cards, false);
        }

        /// <summary>
        /// A and GetCount both return CountCards unchanged.
        /// </summary>
        public sbyte A() => this.CountCards();

        public sbyte GetCount() => this.CountCards();

        public override string ToString() {
            return Cards == null ? "GsHand (not setup)" : Cards.ToString();
        }
    }

    /// <summary>
    /// This contains the cards a player passed.
    /// </summary>
    [ProtoContract]
    public struct PassPileGroupState
    {
        [ProtoMember(1)]
        public CardBasicGroup Cards;

        public void Initialize(string name) {
            // Room for 3 cards, matching PassCardCount.
            this.Cards = new CardBasicGroup(3, name, false);
        }

        public void CopyFrom(in GameTypes.PassPileGroupState pp) {
            this.Cards = new CardBasicGroup(pp.Cards, null, null);
        }

        public bool IsSameAs(in GameTypes.PassPileGroupState pp) {
            return CardBasicGroup.AreEqual(pp.Cards, this.Cards, false, true, false, true, null);
        }

        public sbyte CountCards() {
			return CardBasicGroupExtensions.CountCardsAsSByte(this.Cards, false);
        }

        public sbyte GetCount() => this.CountCards();

        public override string ToString() {
            return Cards == null ? "GsPassPile (not setup)" : Cards.ToString();
        }
    }

    /// <summary>
    /// This holds the card a player has played in the current trick.
    /// </summary>
    [ProtoContract]
    public struct PlayPileGroupState
    {
        [ProtoMember(1)]
        public CardBasicGroup Cards;

        public CardBasicGroup bHL => this.Cards;

        public void Initialize(string name) {
            // Capacity 1, because the pile holds only the card played in the current trick.
            this.Cards = new CardBasicGroup(1, name, false);
        }

        public void CopyFrom(in GameTypes.PlayPileGroupState pp) {
            this.Cards = new CardBasicGroup(pp.Cards, null, null);
        }

        public bool IsSameAs(in GameTypes.PlayPileGroupState pp) {
            return CardBasicGroup.AreEqual(pp.Cards, this.Cards, false, true, false, true, null);
        }

        public sbyte CountCards() {
			return CardBasicGroupExtensions.CountCardsAsSByte(this.Cards, false);
        }

        /// <summary>
        /// True if exactly one card is in the play pile.
        /// </summary>
        public bool HasSingleCard() {
            // Zero cards gives false and one card gives true. Two or more logs a note and also
            // gives false, so false covers both an empty pile and an overfull one.
            int count = this.CountCards();
            if (count > 1) {
                Log2.LogNoteH(null); // we should NEVER have more than 1 card in play pile
                return false;
            }
            return count == 1;
        }

        /// <summary>
        /// Same result as CountCards.
        /// </summary>
        public sbyte A() => this.CountCards();

        public override string ToString() {
            return Cards == null ? "GsPlayPile (not setup)" : Cards.ToString();
        }
    }

    /// <summary>
    /// This will have all the cards the player has taken in a round.
    /// </summary>
    [ProtoContract]
    public struct WinPileGroupState
    {
        [ProtoMember(1)]
        public CardBasicGroup Cards;
        public CardBasicGroup bHl => this.Cards;
        public void Initialize(string name) {
            // Capacity DeckSize, so one player can collect every card in the round.
            this.Cards = new CardBasicGroup(DeckSize, name, false);
        }
        public void CopyFrom(in GameTypes.WinPileGroupState wp) {
            this.Cards = new CardBasicGroup(wp.Cards, null, null);
        }
        public bool IsSameAs(in GameTypes.WinPileGroupState wp) {
            return CardBasicGroup.AreEqual(wp.Cards, this.Cards, false, true, false, true, null);
        }
        public sbyte CountCards() {
			return CardBasicGroupExtensions.CountCardsAsSByte(this.Cards, false);
        }
        public sbyte A() => this.CountCards();
        public override string ToString() {
            return Cards == null ? "GsWinPile (not setup)" : Cards.ToString();
        }
    }

    /// <summary>
    /// This is 'all the stuff' a player has, ex: Hand + Cards they passed + Cards they play in the trick + Cards they've won.<br />
    /// </summary>
    [ProtoContract]
    public struct PlayerPiles
    {
        [ProtoMember(1)] public GameTypes.HandGroupState Hand;
        [ProtoMember(2)] public GameTypes.PassPileGroupState PassPile;
        [ProtoMember(3)] public GameTypes.PlayPileGroupState PlayPile;
        [ProtoMember(4)] public GameTypes.WinPileGroupState WinPile;

        /// <summary>
        /// Builds each pile's group name from a prefix and the seat index; index 2 gives
        /// "S_Hand_2", "S_PassPile_2", "S_PlayPile_2" and "S_WinPile_2".
        /// </summary>
        public void Initialize(int index) {
            this.Hand.Initialize("S_Hand_" + index.ToString());
            this.PassPile.Initialize("S_PassPile_" + index.ToString());
            this.PlayPile.Initialize("S_PlayPile_" + index.ToString());
            this.WinPile.Initialize("S_WinPile_" + index.ToString());
        }
        
        /// <summary>
        /// The piles are struct fields, so each CopyFrom call updates this struct's own pile in
        /// place rather than a copy.
        /// </summary>
        public void CopyFrom(in GameTypes.PlayerPiles pc) {
            this.Hand.CopyFrom(pc.Hand);
            this.PassPile.CopyFrom(pc.PassPile);
            this.PlayPile.CopyFrom(pc.PlayPile);
            this.WinPile.CopyFrom(pc.WinPile);
        }
        
        /// <summary>
        /// Checks the piles in the order hand, pass, play, win and stops at the first mismatch.
        /// Unlike the single-pile IsSameAs methods, it passes the pile's name as AreEqual's last
        /// argument.
        /// </summary>
        public bool IsSameAs(in GameTypes.PlayerPiles pc) {
            if (!CardBasicGroup.AreEqual(pc.Hand.Cards, this.Hand.Cards, false, true, false, true, "Hand"))
                return false;
            if (!CardBasicGroup.AreEqual(pc.PassPile.Cards, this.PassPile.Cards, false, true, false, true, "PassPile"))
                return false;
            if (!CardBasicGroup.AreEqual(pc.PlayPile.Cards, this.PlayPile.Cards, false, true, false, true, "PlayPile"))
                return false;
            return CardBasicGroup.AreEqual(pc.WinPile.Cards, this.WinPile.Cards, false, true, false, true, "WinPile");
        }
    }
    #endregion
    // ------------------------------------------------------------------ //
    #region Players

    /// <summary>
    /// Information on a player in the game.<br />
    /// </summary>
    [ProtoContract]
    public struct PlayerState
    {
        [ProtoMember(1)]
        public GameTypes.SlotKind Kind;
        [ProtoMember(2)]
        public GameTypes.SlotKind PreviousKind;
        [ProtoMember(3)]
        public sbyte Wins;
        [ProtoMember(4)]
        public sbyte Losses;
        [ProtoMember(5)]
        public sbyte Ties;
        /// <summary>
        /// Fixed 20-byte buffer, allocated by AllocateBuffers, written by SetName and read back
        /// through DataHelpers in GetName.
        /// </summary>
        [ProtoMember(6)]
        public byte[] NameBytes;
        [ProtoMember(7)]
        public ushort Id;
        [ProtoMember(8)]
        public HeuristicWeights Details;
        [ProtoMember(9)]
        public short Score;
        /// <summary>
        /// Holds ScoreHistoryLength (50) entries once allocated.
        /// </summary>
        [ProtoMember(10)]
        public short[] ScoreHistory;
        [ProtoMember(11)]
        public sbyte Rounds;
        [ProtoMember(12)]
        public bool HasPassed;
        [ProtoMember(13)]
        public bool IsConnected;
        [ProtoMember(14)]
        public sbyte Level;
        [ProtoMember(15)]
        public sbyte Rank;
        [ProtoMember(16)]
        public sbyte Team;
        [ProtoMember(17)]
        public sbyte Seat;

        /// <summary>
        /// Read-only aliases; bHS and Code both return Score.
        /// </summary>
        public GameTypes.SlotKind bHO => this.Kind;
        public ushort bHR => this.Id;
        public short bHS => this.Score;
        public short Code => this.Score;

        /// <summary>
        /// Get player name.
        /// </summary>
        public string GetName() {
            return DataHelpers.FixedBytesToString(this.NameBytes);
        }

        /// <summary>
        /// Same result as GetName.
        /// </summary>
        public string A() => this.GetName();

        public void SetName(string name) {
            // The length 20 matches the buffer that AllocateBuffers creates.
            this.NameBytes = DataHelpers.StringToFixedBytes(name, 20, true);
        }

        /// <summary>
        /// Must run before Reset, which writes NameBytes[0] and would throw on a null buffer.
        /// </summary>
        public void AllocateBuffers() {
            this.NameBytes = new byte[20];
            this.ScoreHistory = new short[ScoreHistoryLength];  // auto zero's for us
        }

        public void CopyFrom(in GameTypes.PlayerState p) {
            // Only the two arrays are rebuilt. Value fields such as Kind and Score must come from
            // assigning the struct first, as GameVariables.CopyFrom does before calling this.
            this.NameBytes = ArrayHelper.CloneArray(p.NameBytes, true);
            this.ScoreHistory = ArrayHelper.CloneArray(p.ScoreHistory, true);
        }

        /// <summary>
        /// Clears out player info.<br />
        /// </summary>
        public void Reset() {
            // Returns every field to its zero or Empty value while keeping the name buffer
            // allocated.
            this.Kind = SlotKind.Empty;
            this.PreviousKind = SlotKind.Empty;
            this.Wins = 0;
            this.Losses = 0;
            this.Ties = 0;
            // Only the first byte of the name buffer is zeroed; the buffer keeps its length and
            // its other bytes.
            this.NameBytes[0] = 0;
            this.Id = 0;
            this.Details = default(HeuristicWeights);
            this.Score = 0;
            // ScoreHistory gets a fresh zeroed array rather than being cleared in place, so an
            // array reference taken earlier keeps its old values.
            this.ScoreHistory = new short[ScoreHistoryLength];
            this.Rounds = 0;
            this.HasPassed = false;
            this.IsConnected = false;
            this.Level = 0;
            this.Rank = 0;
            this.Team = 0;
            this.Seat = 0;
        }

        public bool IsSameAs(in GameTypes.PlayerState p) {
            // Compares by serialising both structs with protobuf and comparing the bytes, which
            // covers every ProtoMember field in one step instead of checking field by field.
            byte[] mine = DataHelpers.SerializeProto(this, true);
            byte[] theirs = DataHelpers.SerializeProto(p, true);
            return ArrayHelper.AssertByteArrayEqual(mine, theirs, null, false, false);
        }

        public override string ToString() {
            // A player named X with score 12 prints "X (12)".
            return $"{this.GetName()} ({this.Score})";
        }
    }
    #endregion
    // ------------------------------------------------------------------ //
    #region Variables

    /// <summary>
    /// This is what cards that a player wants to pass is stored in.
    /// </summary>
    [ProtoContract]
    public struct CardPassInfo
    {
        [ProtoMember(1)]
        public sbyte TargetPlayer;
        [ProtoMember(2)]
        public sbyte PassedCount;
        [ProtoMember(3)]
        public CardBasic[] CardsPassed;

        /// <summary>
        /// Target, NumCards and Cards are aliases over the three stored fields, and the setters
        /// write straight through.
        /// </summary>
        public sbyte Target { get => this.TargetPlayer; set => this.TargetPlayer = value; }
        public sbyte NumCards { get => this.PassedCount; set => this.PassedCount = value; }
        public CardBasic[] Cards => this.CardsPassed;

        public void Initialize() {
            // Three slots, matching PassCardCount; PassedCount tracks how many of them are in use.
            this.CardsPassed = new CardBasic[3];
        }
        
        public void CopyFrom(in GameTypes.CardPassInfo ppv) {
            this.CardsPassed = ArrayHelper.CloneArray(ppv.CardsPassed, true);
        }
        
        public bool IsSameAs(in GameTypes.CardPassInfo ppv) {
            // Checks and logs the target first. It then compares the counts reported by
            // ArrayUtil.B and each card by position, and returns false on those without logging.
            if (ppv.TargetPlayer != this.TargetPlayer) { Log2.LogStep($"(PlayerToGetCards): {ppv.TargetPlayer} != {this.TargetPlayer}."); return false; }
            if (ArrayUtil.B(ppv.CardsPassed, false) != ArrayUtil.B(this.CardsPassed, false)) {
                return false;
            }
            for (int i = 0; i < ArrayUtil.B(ppv.CardsPassed, false); i++) {
                if (!ppv.CardsPassed[i].IsSameAs(this.CardsPassed[i])) return false;
            }
            return true;
        }

        public void ClearCards() {
            // Keeps the array and clears each slot in place. A null array is tolerated, and then
            // only the count is reset.
            this.PassedCount = 0;
            if (this.CardsPassed != null) {
                for (int i = 0; i < this.CardsPassed.Length; i++) {
                    this.CardsPassed[i].Clear();
                }
            }
        }

        /// <summary>
        /// So we can add to a concat message...
        /// </summary>
        public string DescribeCards() {
            if (ArrayUtil.A(this.CardsPassed, false)) {
                return "Nothing";
            }
            string result = "";
            // Walks only the first PassedCount slots, appending each entry followed by a space,
            // then trims the last space; two entries produce "first second".
            for (sbyte i = 0; i < this.PassedCount; i++) {
                result += $"{ArrayUtil.a(this.CardsPassed, i, true, true)} ";
            }
            return result.TrimEnd(' ');
        }
        
        public override string ToString() {
            // Prefixes the target seat, so target 2 gives "PTGC: 2, Passed: " followed by the
            // DescribeCards text.
            return $"PTGC: {this.TargetPlayer}, Passed: {this.DescribeCards()}";
        }
    }
    
    /// <summary>
    /// Stuff like which way to pass and what each player passes.<br />
    /// </summary>
    [ProtoContract]
    public struct PassRoundState
    {
        /// <summary>
        /// One pass record per seat, indexed by seat number.
        /// </summary>
        [ProtoMember(1)]
        public GameTypes.CardPassInfo[] Players;
        [ProtoMember(2)]
        public GameTypes.PassDirection PassDirection;

        /// <summary>
        /// Passes and PlayerPasses both return the same Players array reference.
        /// </summary>
        public GameTypes.CardPassInfo[] Passes => this.Players;
        public GameTypes.CardPassInfo[] PlayerPasses => this.Players;
        public GameTypes.PassDirection Direction { get => this.PassDirection; set => this.PassDirection = value; }

        public void Initialize() {
            // Each element is initialised through the array, so the call acts on the stored
            // element rather than on a copy.
            this.Players = new GameTypes.CardPassInfo[5];
            for (int i = 0; i < 5; i++) {
                this.Players[i] = new CardPassInfo();
                this.Players[i].Initialize();
            }
        }
        
        public void CopyFrom(in GameTypes.PassRoundState pv) {
            // Each element is first assigned from the source to take its value fields (target and
            // count), then CopyFrom rebuilds its card array. pv.Players needs at least five
            // entries, and PassDirection is taken from the caller's earlier struct assignment.
            this.Players = new GameTypes.CardPassInfo[5];
            for (int i = 0; i < 5; i++) {
                this.Players[i] = pv.Players[i];
                this.Players[i].CopyFrom(pv.Players[i]);
            }
        }
        
        public bool IsSameAs(in GameTypes.PassRoundState pv) {
            // The shape check guards the loop below, which indexes pv.Players using this.Players'
            // length.
            if (!ArrayHelper.CheckSameShape(pv.Players, this.Players, "Players", false, true)) return false;
            for (int i = 0; i < this.Players.Length; i++) {
                if (!pv.Players[i].IsSameAs(this.Players[i])) { Log2.LogStep($"Player[{i}] different."); return false; }
            }
            // Direction is compared only after every player record has matched.
            if (pv.PassDirection != this.PassDirection) { Log2.LogStep($"(PassDir): {pv.PassDirection} != {this.PassDirection}."); return false; }
            return true;
        }
    }

    /// <summary>
    /// A trick of a round.
    /// </summary>
    [ProtoContract]
    public struct TrickState
    {
        [ProtoMember(1)]
        public sbyte Leader;
        [ProtoMember(2)]
        public sbyte Winner;
        [ProtoMember(3)]
        public CardBasicGroup Cards;

        public void Initialize() {
            // Five slots, one per seat, with no group name.
            this.Cards = new CardBasicGroup(5, null, false);
        }

        public void CopyFrom(in GameTypes.TrickState t) {
            // Only Cards is rebuilt. Leader and Winner must already be in place, as they are when
            // RoundState.CopyFrom clones the array before calling this.
            this.Cards = new CardBasicGroup(t.Cards, null, null);
        }

        public bool IsSameAs(in GameTypes.TrickState t) {
            // Leader and Winner are checked before the cards, and each logs on mismatch.
            if (!CheckEqual(t.Leader, this.Leader, "Leader")) return false;
            if (!CheckEqual(t.Winner, this.Winner, "Winner")) return false;
            return CardBasicGroup.AreEqual(t.Cards, this.Cards, false, true, false, true, "Cards");
        }
    }
    [ProtoContract]
    public struct PlayedCard
    {
        [ProtoMember(1)]
        public bool HasPlayed;
        [ProtoMember(2)]
        public CardBasic CardPlayed;
        [ProtoMember(3)]
        public sbyte CanTakeAllTricks;
        [ProtoMember(4)]
        public sbyte ShootType;

        /// <summary>
        /// Step reads and writes the same field as CanTakeAllTricks.
        /// </summary>
        public sbyte Step { get => this.CanTakeAllTricks; set => this.CanTakeAllTricks = value; }

        public bool IsSameAs(in GameTypes.PlayedCard ppv) {
            // Checks HasPlayed, then the card, then the two sbyte fields, stopping at the first
            // difference.
            if (ppv.HasPlayed != this.HasPlayed) { Log2.LogStep($"(HasPlayed): {ppv.HasPlayed} != {this.HasPlayed}."); return false; }
            CardBasic card = ppv.CardPlayed;
            if (!card.IsSameAs(CardPlayed)) { Log2.LogStep($"(CardPlayed): {ppv.CardPlayed} != {this.CardPlayed}."); return false; }
            if (!CheckEqual(ppv.CanTakeAllTricks, this.CanTakeAllTricks, "CanTakeAllTricks")) return false;
            return CheckEqual(ppv.ShootType, this.ShootType, "ShootType");
        }
    }

    [ProtoContract]
    public struct RoundState
    {   
        [ProtoMember(1)] public GameTypes.PlayedCard[] Players;
        [ProtoMember(2)] public sbyte NumRounds;
        [ProtoMember(3)] public sbyte Leader;
        [ProtoMember(4)] public sbyte CurPlayer;
        [ProtoMember(5)] public sbyte NumPrevTricks;
        [ProtoMember(6)] public GameTypes.TrickState[] PrevTricks;
        [ProtoMember(7)] public sbyte RoundWinner;
        [ProtoMember(8)] public sbyte WaitingForShootType;
        [ProtoMember(9)] public bool NoPointCardsLeftInHand;
        [ProtoMember(10)] public bool CheckForRoundDone;
        [ProtoMember(11)] public sbyte InternalReplayFlag;

        /// <summary>
        /// Read-only aliases; note that StartingPlayer returns CurPlayer, not Leader.
        /// </summary>
        public sbyte Winner => this.RoundWinner;
        public sbyte LeaderIndex => this.Leader;
        public sbyte StartingPlayer => this.CurPlayer;
        public sbyte NumTricks => this.NumPrevTricks;
        public GameTypes.TrickState[] Tricks => this.PrevTricks;

        public void Initialize() {
            // Players keeps default-valued elements. Only the TrickCount trick slots need card
            // groups, and each Initialize call acts on the array element in place.
            this.Players = new GameTypes.PlayedCard[5];
            this.PrevTricks = new GameTypes.TrickState[TrickCount];

            for (int i = 0; i < TrickCount; i++) {
                this.PrevTricks[i].Initialize();
            }
        }

        public void CopyFrom(in GameTypes.RoundState pv) {
            // After the arrays are cloned, each trick's card group is rebuilt through
            // TrickState.CopyFrom. The loop assumes both trick arrays have TrickCount entries.
            // Value fields such as Leader and CurPlayer come from the caller's struct assignment.
            this.Players = ArrayHelper.CloneArray(pv.Players, true);
            this.PrevTricks = ArrayHelper.CloneArray(pv.PrevTricks, true);
            for (int i = 0; i < TrickCount; i++) {
                this.PrevTricks[i].CopyFrom(pv.PrevTricks[i]);
            }
        }

        public bool HasPlayers(bool logError = true) {
            // Returns true when Players is non-null and ArrayUtil.B reports more than zero;
            // otherwise it logs a note unless logError is false.
            if (this.Players != null && ArrayUtil.B(this.Players, false) > 0) {
                return true;
            }
            if (logError) Log2.LogNoteR(null);
            return false;
        }

        public bool IsSameAs(in GameTypes.RoundState pv) {
            // Order of checks: the Players shape check guards the per-seat loop, then the scalars,
            // the tricks and the flags follow, and the first difference ends the comparison.
            if (!ArrayHelper.CheckSameShape(pv.Players, this.Players, "Players", false, true)) return false;
            for (int i = 0; i < this.Players.Length; i++) {
                if (!pv.Players[i].IsSameAs(this.Players[i])) { Log2.LogStep($"Player[{i}] different."); return false; }
            }
            if (!CheckEqual(pv.NumRounds, this.NumRounds, "NumRounds")) return false;
            if (!CheckEqual(pv.Leader, this.Leader, "Leader")) return false;
            if (!CheckEqual(pv.CurPlayer, this.CurPlayer, "CurPlayer")) return false;
            if (!CheckEqual(pv.NumPrevTricks, this.NumPrevTricks, "NumPrevTricks")) return false;
            if (!ArrayHelper.CheckSameShape(pv.PrevTricks, this.PrevTricks, "PrevTricks", false, true)) return false;
            for (int i = 0; i < this.PrevTricks.Length; i++) {
                if (!pv.PrevTricks[i].IsSameAs(this.PrevTricks[i])) { Log2.LogStep($"PrevTricks[{i}] different."); return false; }
            }
            if (!CheckEqual(pv.RoundWinner, this.RoundWinner, "RoundWinner")) return false;
            if (!CheckEqual(pv.WaitingForShootType, this.WaitingForShootType, "WaitingForShootType")) return false;
            if (!CheckEqual(pv.NoPointCardsLeftInHand, this.NoPointCardsLeftInHand, "NoPointCardsLeftInHand")) return false;
            if (!CheckEqual(pv.CheckForRoundDone, this.CheckForRoundDone, "CheckForRoundDone")) return false;
            return CheckEqual(pv.InternalReplayFlag, this.InternalReplayFlag, "InternalReplayFlag");
        }
    }

    /// <summary>
    /// This is everything in the game variables. It is what gets sent to clients for the most part.<br />
    /// </summary>
    [ProtoContract]
    public struct GameVariables
    {
        /// <summary>
        /// IsSetUp reports true only when this equals 1, and Initialize leaves it at 0.
        /// </summary>
        [ProtoMember(1)] public sbyte Setup;
        [ProtoMember(2)] public GameTypes.GameHeader Header;
        [ProtoMember(3)] public sbyte NumPlayers;
        [ProtoMember(4)] public GameTypes.PlayerState[] Players;
        [ProtoMember(5)] public sbyte StartNumCardsPerPlayer;
        [ProtoMember(6)] public sbyte StartNumCardsToPass;
        [ProtoMember(7)] public GameTypes.DeckGroupState StartDeck;
        [ProtoMember(8)] public GameTypes.PlayerPiles[] PlayersCards;
        [ProtoMember(9)] public sbyte Dealer;
        [ProtoMember(10)] public GameTypes.MainState MainState;
        [ProtoMember(11)] public GameTypes.PassRoundState PassState;
        [ProtoMember(12)] public bool IsReadyToPlay;
        [ProtoMember(13)] public GameTypes.RoundState RoundState;
        [ProtoMember(14)] public GameTypes.RoundState PreviousRound;
        [ProtoMember(15)] public bool GameOver;
        [ProtoMember(16)] public sbyte NumGameWinners;
        [ProtoMember(17)] public sbyte NumGameLosers;
        [ProtoMember(18)] public sbyte[] GameWinners;
        [ProtoMember(19)] public sbyte[] GameLosers;
        [ProtoMember(20)] public short NumHandScoresRecorded;
        [ProtoMember(21)] public sbyte[] PlayerBurned;
        [ProtoMember(22)] public short NumHandScoresCounter;
        [ProtoMember(23)] public bool GameQuit;
        [ProtoMember(24)] public sbyte PlayerThatQuit;
        [ProtoMember(25)] public sbyte QuitReason;
        [ProtoMember(26)] public sbyte ReplayStep;
        [ProtoMember(27)] public sbyte ReplayCount;
        [ProtoMember(28)] public sbyte ReplayPosition;
        /// <summary>
        /// Allocates every array and group. Setup stays 0, so IsSetUp keeps returning false until a
        /// caller sets it to 1.
        /// </summary>
        public void Initialize() {
            this.Players = new GameTypes.PlayerState[5];
            for (int i = 0; i < 5; i++) {
                this.Players[i] = new PlayerState();
                // Allocates each seat's name and score-history buffers, which Reset and SetName's
                // readers rely on.
                this.Players[i].AllocateBuffers();
            }
            this.StartDeck = new GameTypes.DeckGroupState();
            this.StartDeck.Initialize();
            this.PlayersCards = new GameTypes.PlayerPiles[5];
            for (int k = 0; k < 5; k++) {
                this.PlayersCards[k] = new PlayerPiles();
                // Seat index k becomes the suffix of each pile name.
                this.PlayersCards[k].Initialize(k);
            }
            this.PassState = new GameTypes.PassRoundState();
            this.PassState.Initialize();
            this.RoundState = new GameTypes.RoundState();
            this.RoundState.Initialize();
            this.PreviousRound = new GameTypes.RoundState();
            this.PreviousRound.Initialize();
            this.GameWinners = new sbyte[5];
            this.GameLosers = new sbyte[5];
            // PlayerBurned is sized by ScoreHistoryLength (50), not by the seat count.
            this.PlayerBurned = new sbyte[ScoreHistoryLength];
        }

        public void CopyFrom(in GameTypes.GameVariables v) {
            // Seats are assigned first to take their value fields, then their buffers are rebuilt.
            // Top-level value fields such as Setup, Dealer and MainState come from the caller's
            // earlier struct assignment.
            this.Players = new GameTypes.PlayerState[5];
            for (int i = 0; i < 5; i++) {
                this.Players[i] = v.Players[i];
                this.Players[i].CopyFrom(v.Players[i]);
            }
            this.StartDeck = new GameTypes.DeckGroupState();
            this.StartDeck.CopyFrom(v.StartDeck);
            this.PlayersCards = new GameTypes.PlayerPiles[5];
            // PlayersCards needs no prior assignment, because PlayerPiles.CopyFrom rebuilds all
            // four piles.
            for (int k = 0; k < 5; k++) {
                this.PlayersCards[k].CopyFrom(v.PlayersCards[k]);
            }
            // These calls act on this struct's own fields in place, replacing their arrays and
            // groups with ones built from v.
            this.PassState.CopyFrom(v.PassState);
            this.RoundState.CopyFrom(v.RoundState);
            this.PreviousRound.CopyFrom(v.PreviousRound);
            this.GameWinners = ArrayHelper.CloneArray(v.GameWinners, true);
            this.GameLosers = ArrayHelper.CloneArray(v.GameLosers, true);
            this.PlayerBurned = ArrayHelper.CloneArray(v.PlayerBurned, true);
        }

        public bool IsSameAs(in GameTypes.GameVariables v) {
            if (!CheckEqual(v.Setup, this.Setup, "Setup")) return false;
            GameTypes.GameHeader header = v.Header;
            if (!header.IsSameAs(this.Header)) return false;
            if (!CheckEqual(v.NumPlayers, this.NumPlayers, "NumPlayers")) return false;
            // Each shape check runs before the loop that indexes both arrays, so a length mismatch
            // returns false instead of throwing.
            if (!ArrayHelper.CheckSameShape(v.Players, this.Players, "Players", false, true)) return false;
            for (int i = 0; i < v.Players.Length; i++) {
                if (!v.Players[i].IsSameAs(Players[i])) { Log2.LogStep($"Player {i} not ok."); return false; }
            }
            if (!CheckEqual(v.StartNumCardsPerPlayer, this.StartNumCardsPerPlayer, "StartNumCardsPerPlayer")) return false;
            if (!CheckEqual(v.StartNumCardsToPass, this.StartNumCardsToPass, "StartNumCardsToPass")) return false;
            GameTypes.DeckGroupState deck = v.StartDeck;
            if (!deck.IsSameAs(this.StartDeck)) return false;
            if (!ArrayHelper.CheckSameShape(v.PlayersCards, this.PlayersCards, "PlayersCards", true, true)) return false;
            for (int i = 0; i < v.PlayersCards.Length; i++) {
                if (!v.PlayersCards[i].IsSameAs(this.PlayersCards[i])) { Log2.LogStep($"PlayersCards {i} not ok."); return false; }
            }
            if (!CheckEqual(v.Dealer, this.Dealer, "Dealer")) return false;
            if (!CheckEqual(v.MainState, this.MainState, "MainState")) return false;
            GameTypes.PassRoundState passState = v.PassState;
            if (!passState.IsSameAs(PassState)) return false;
            GameTypes.RoundState roundState = v.RoundState;
            if (!roundState.IsSameAs(RoundState)) return false;
            GameTypes.RoundState previousRound = v.PreviousRound;
            if (!previousRound.IsSameAs(PreviousRound)) return false;
            if (!CheckEqual(v.GameOver, this.GameOver, "GameOver")) return false;
            if (!CheckEqual(v.NumGameWinners, this.NumGameWinners, "NumGameWinners")) return false;
            if (!CheckEqual(v.NumGameLosers, this.NumGameLosers, "NumGameLosers")) return false;
            if (!ArrayHelper.AssertSbyteArrayEqual(v.GameWinners, this.GameWinners, "GameWinners", false, true)) return false;
            if (!ArrayHelper.AssertSbyteArrayEqual(v.GameLosers, this.GameLosers, "GameLosers", false, true)) return false;
            if (!CheckEqual(v.NumHandScoresRecorded, this.NumHandScoresRecorded, "NumHandScoresRecorded")) return false;
            if (!ArrayHelper.AssertSbyteArrayEqual(v.PlayerBurned, this.PlayerBurned, "PlayerBurned", false, true)) return false;
            if (!CheckEqual(v.NumHandScoresCounter, this.NumHandScoresCounter, "NumHandScoresCounter")) return false;
            if (!CheckEqual(v.GameQuit, this.GameQuit, "GameQuit")) return false;
            if (!CheckEqual(v.PlayerThatQuit, this.PlayerThatQuit, "PlayerThatQuit")) return false;
            return CheckEqual(v.QuitReason, this.QuitReason, "QuitReason");
        }

        public bool IsSetUp(bool logError = true) {
            // Checked before Setup, so a default struct, whose Players is null, fails with a note.
            if (this.Players == null) {
                if (logError) Log2.LogNoteR(null);
                return false;
            }
            if (this.Setup != 1) {
                if (logError) Log2.LogStep($"Vars are not setup ({this.Setup}).");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Index of a player, based on unique id + name string...
        /// </summary>
        public sbyte? FindPlayer(ushort id, string name) {
            // Returns null when NumPlayers is zero or negative.
            if (this.NumPlayers <= 0) {
                Log2.LogStep("No players.");
                return null;
            }
            // Scans only the first NumPlayers seats, so NumPlayers must not exceed Players.Length
            // (5). A seat matches only when both the name check and the id agree, and the first
            // match wins.
            for (sbyte m = 0; m < this.NumPlayers; m++) {
                ref PlayerState player = ref Players[m];
                if (StringUtil.A(player.GetName(), name) && player.Id == id) return m;
            }
            // On a miss, every scanned seat's name and id is logged before null is returned.
            Log2.LogStep($"Could not find player ({name}:{id}) in players...");
            for (int m = 0; m < this.NumPlayers; m++) {
                ref PlayerState player = ref Players[m];
                Log2.LogSuccess($"   Player {m}: [{player.GetName()}] [{player.Id}]");
            }
            return null;
        }
    }

    /// <summary>
    /// Game details header.
    /// </summary>
    [ProtoContract]
    public struct GameHeader
    {
        [ProtoMember(1)]
        public sbyte FormatVersion;
        [ProtoMember(2)]
        public int GameVersion;
        [ProtoMember(3)]
        public int NetworkVersion;
        [ProtoMember(4)]
        public BlockExpiry GameStartTimeUtc;
        [ProtoMember(5)]
        public sbyte GameType;
        [ProtoMember(6)]
        public sbyte LocalPlayerNum;

        /// <summary>
        /// Mode aliases GameType, and SavedAt returns GameStartTimeUtc.
        /// </summary>
        public sbyte Mode { get => this.GameType; set => this.GameType = value; }
        public BlockExpiry SavedAt => this.GameStartTimeUtc;

        public bool IsSameAs(in GameTypes.GameHeader gd) {
            // Compares the versions, start time, game type and local player number in that order,
            // stopping at the first difference.
            if (!CheckEqual(gd.GameVersion, this.GameVersion, "GameVersion_1000")) return false;
            if (!CheckEqual(gd.NetworkVersion, this.NetworkVersion, "NetworkVersion_1000")) return false;
            if (!CheckEqual(gd.GameStartTimeUtc, this.GameStartTimeUtc, "GameStartTimeUTC")) return false;
            if (!CheckEqual(gd.GameType, this.GameType, "GameType")) return false;
            return CheckEqual(gd.LocalPlayerNum, this.LocalPlayerNum, "LocalPlayerNum");
        }

        /// <summary>
        /// Create network safe, use for converting a local header into one that is network safe for sending over network...
        /// </summary>
        /// <param name="gd"></param>
        /// <returns></returns>
        public static GameTypes.GameHeader EncodeHeader(in GameTypes.GameHeader gd) {
            // Struct assignment copies every field, then the two version ints and the start year
            // go through ToNetworkOrder. The sbyte fields are single bytes, so byte order does not
            // apply to them.
            GameTypes.GameHeader result = gd;
            result.GameVersion = NetworkMessages.ToNetworkOrder(gd.GameVersion);
            result.NetworkVersion = NetworkMessages.ToNetworkOrder(gd.NetworkVersion);
            result.GameStartTimeUtc.Date.Year = NetworkMessages.ToNetworkOrder(gd.GameStartTimeUtc.Date.Year);
            return result;
        }

        /// <summary>
        /// Create non-network safe, opposite of EncodeHeader()...
        /// </summary>
        public static GameTypes.GameHeader DecodeHeader(in GameTypes.GameHeader gd) {
            // Mirrors EncodeHeader field for field, using ToHostOrder on the same three values and
            // leaving the rest as copied.
            GameTypes.GameHeader result = gd;
            result.GameVersion = NetworkMessages.ToHostOrder(gd.GameVersion);
            result.NetworkVersion = NetworkMessages.ToHostOrder(gd.NetworkVersion);
            result.GameStartTimeUtc.Date.Year = NetworkMessages.ToHostOrder(gd.GameStartTimeUtc.Date.Year);
            return result;
        }
    }

    /// <summary>
    /// A copy of the vars class. Used locally and on netter.
    /// </summary>
    public class GameContext
    {
        /// <summary>
        /// Debug - not needed.
        /// </summary>
        private readonly string debugName;
        /// <summary>
        /// Variables is a public field, not a property, so callers can change its members in place,
        /// as in ctx.Variables.Setup = 1; through a property they would change a returned copy
        /// instead.
        /// </summary>
        public GameVariables Variables;
        public ReplayController Sink;

        /// <summary>
        /// Leaves the context fully allocated but not set up, because Initialize keeps Setup at 0.
        /// </summary>
        public GameContext(string name) {
            this.debugName = name;
            this.Variables = new GameVariables();
            this.Variables.Initialize();
            this.Sink = new ReplayController();
        }

        public bool CheckSetup(bool logError = true) {
            // Pass-through to GameVariables.IsSetUp with the same logging switch.
            return this.Variables.IsSetUp(logError);
        }

        public void LoadVariables(in GameTypes.GameVariables vars) {
            // The whole-struct assignment takes every value field from vars, including those
            // CopyFrom skips, but it leaves the context's array and group fields pointing at the
            // same objects as vars. CopyFrom then replaces those fields with ones rebuilt from
            // vars. Dropping either step leaves stale values or shared references.
            this.Variables = vars;
            this.Variables.CopyFrom(vars);
        }

        public override string ToString() {
            // Reads only seat index 1. The null-conditional guards a null Players array, and the
            // five seats made by Initialize keep index 1 in range.
            return $"{this.debugName}: [{this.Variables.Setup}, {this.Variables.NumPlayers}, {this.Variables.Players?[1].GetName()}, {this.Variables.Players?[1].Kind}]";
        }
    }
    #endregion
    // ------------------------------------------------------------------ //
    #region Enums

    public enum SlotKind : sbyte
    {
        Unknown = -1,
        Empty = 0,
        Primary = 1,
        Secondary = 2,
        /// <summary>
        /// Human has the same underlying value 0 as Empty, so a slot stored as one compares equal
        /// to the other, and Reset's Empty also matches Human.
        /// </summary>
        Human = Empty
    }
    /// <summary>
    /// Current state of the game.<br />
    /// </summary>
    public enum MainState : sbyte {
        /// <summary>
        /// States 0 to 8 are consecutive, while Quit and Error sit apart at 98 and 99. TakenOver
        /// shares Error's value, so the two cannot be told apart once stored.
        /// </summary>
        NotStarted = 0, Dealing = 1,
        Passing = 2, Playing = 3,
        Scoring = 4, RoundOver = 5,
        WaitingForShoot = 6, Replaying = 7,
        GameOver = 8, Quit = 98,
        Error = 99,
        TakenOver = Error
    }
    /// <summary>
    /// Stored as an sbyte in PassRoundState. None is 0, so a new PassRoundState starts with None
    /// until a direction is set.
    /// </summary>
    public enum PassDirection : sbyte {
        None = 0,
        Left = 1,
        Right = 2,
        Across = 3,
        Keep = 4,
        Random = 5
    }
    #endregion
    // ------------------------------------------------------------------ //
}
