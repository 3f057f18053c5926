/*
 * Records a card game as a protobuf-serializable history and can rebuild the live game state from
 * it for replay. Round2 holds the game-level setup, one PlayerState snapshot per seat and an
 * ordered list of Round3 hands. While a game runs, StartGame must come before StartHand, because
 * StartHand's Validate needs NumPlayers and a matching Players array, and StartGame sets both;
 * EndHand then records results on the hand StartHand added last, and FinishGame marks the game
 * complete. ApplyStep works in the other direction, writing one ReplayStep's position back into
 * GameVariables. Bind and Unbind convert the header, player flags and hand codes between encoded
 * and decoded forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Account;
using App.Core;
using CardsCore;
using Game;
using static Game.GameTypes;
using ProtoBuf;
using Utilities;

namespace App.Cameras
{
    /// <summary>
    /// Game-level replay record: setup values copied from GameVariables, per-seat snapshots and the
    /// list of hands, which is what ApplyStep reads from.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.None)]
    public class Round2
    {
        /// <summary>
        /// Copied from vars.Setup by StartGame; ApplyStep writes it back to vars.Setup but then
        /// sets Setup to 1 at its end.
        /// </summary>
        [ProtoMember(1)] public           sbyte          Stage;
        [ProtoMember(2)] public           GameHeader     Rules;
        /// <summary>
        /// Validate requires this to equal the length of Players, and ApplyStep uses it as the
        /// bound of every per-seat loop.
        /// </summary>
        [ProtoMember(3)] public           sbyte          NumPlayers;
        [ProtoMember(4)] public           PlayerState[]  Players;
        [ProtoMember(5)] public           sbyte          Variant;
        [ProtoMember(6)] public           sbyte          PassCount;
        /// <summary>
        /// One Round3 per hand in play order; a ReplayStep's Round value is an index into this
        /// list.
        /// </summary>
        [ProtoMember(7)] public           List<Round3>   Hands;
        /// <summary>
        /// Set by FinishGame, cleared by ClearHands, and adds one to GetTotalScore when true.
        /// </summary>
        [ProtoMember(8)] public           bool           IsComplete;
        /// <summary>
        /// Has no ProtoMember attribute, so it is not serialized and stays null after
        /// deserialization until assigned; meanwhile any Validate call with requireOwner set fails.
        /// </summary>
        internal               ReplayController             OwningGame;

        /// <summary>
        /// Returns the same list instance as Hands, so changes made through it show up in Hands.
        /// </summary>
        public List<Round3> aMn => Hands;

        /// <summary>
        /// With a null owner it logs and returns before Hands and Players are created, so Validate
        /// later fails on the null Hands.
        /// </summary>
        public                                   Round2(ReplayController owner)
        {
            if ( owner == null )
            {
                Log2.LogNoteD();
                return;
            }

            OwningGame  = owner;
            Hands = new List<Round3>();
            Players = new PlayerState[0];
        }


        /// <summary>
        /// Deep copy that re-parents the copied hands to this instance. OwningGame is assigned
        /// before the check, so it is set even when the copy is abandoned. A null owner is accepted
        /// only when allowNoOwner is true.
        /// </summary>
        public                                   Round2(Round2 other, ReplayController owner, bool allowNoOwner = false)
        {
            OwningGame  = owner;
            if ( other == null || owner == null && ! allowNoOwner )
            {
                Log2.LogNoteD();
                return;
            }

            Stage       = other.Stage;
            Rules       = other.Rules;
            NumPlayers  = other.NumPlayers;
            if ( other.Players != null )
            {
                // Each PlayerState is copied through its copy constructor, so editing this
                // record's players does not touch the source's.
                Players = new PlayerState[other.Players.Length];
                for ( int h = 0 ; h < other.Players.Length ; h++ )
                    Players[h] = new PlayerState(other.Players[h]);
            }
            else
                Players = new PlayerState[0];
            Variant = other.Variant;
            PassCount = other.PassCount;
            Hands = new List<Round3>();
            if ( other.Hands != null )
            {
                // Each hand is rebuilt with this instance as its parent rather than sharing the
                // source's Round3 objects.
                for ( int i = 0 ; i < other.Hands.Count ; i++ )
                    Hands.Add(new Round3(other.Hands[i], this));
            }
            IsComplete = other.IsComplete;
        }

        /// <summary>
        /// Leaves every field at its default, so Hands is null and Validate fails until the fields
        /// are filled in, for example by the serializer.
        /// </summary>
        public                                   Round2() {}

        /// <summary>
        /// Checks run in a fixed order and the first failure logs and returns false. Each hand must
        /// pass its own ValidateTricks with the same requireOwner flag, and a null hand counts as a
        /// failure because the null-conditional result is not true.
        /// </summary>
        internal bool                              Validate(bool requirePlayers, sbyte? expectedPlayers = null, bool requireOwner = true)
        {
            if ( Hands == null )
            {
                Log2.LogNoteR();
                return false;
            }

            if ( requireOwner && OwningGame == null )
            {
                Log2.LogStep("No parent.");

                return false;
            }

            if ( requirePlayers && NumPlayers <= 0 )
            {
                Log2.LogStep("NumPlayers is not set.");

                return false;
            }

            // expectedPlayers lets callers such as StartHand reject a record whose player count
            // differs from the live game's, for example 3 recorded against 4 in vars.
            if ( expectedPlayers != null && NumPlayers != (int?) expectedPlayers )
            {
                Log2.LogStep($"NumPlayers problem {NumPlayers} != {expectedPlayers}.");

                return false;
            }

            if ( ArrayUtil.SafeLength(Players, false) != NumPlayers )
            {
                Log2.LogStep($"Players problem ({ArrayUtil.SafeLength(Players, false)} != {NumPlayers}).");

                return false;
            }

            foreach ( Round3 hand in Hands )
            {
                if ( hand?.ValidateTricks(requireOwner) != true )
                {
                    Log2.LogStep("Hand is not ok.");

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks only the first hand's dealt cards; later hands are not inspected.
        /// </summary>
        internal bool                              HasValidHands()
        {
            if ( Hands == null )
            {
                Log2.LogNoteR();

                return false;
            }

            if ( ! Hands.Any() )
            {
                Log2.LogStep("No hands.");

                return false;
            }

            if ( ! ArrayUtil.HasItems(Hands[0].DealtHands, false) )
            {
                Log2.LogStep("First hand has no dealt cards.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// The null-conditional keeps this usable on an instance whose Hands were never created.
        /// </summary>
        internal void                              ClearHands()
        {
            Hands?.Clear();
            IsComplete = false;
        }

        /// <summary>
        /// Copies the game setup and one snapshot per seat from vars, then empties the hand list,
        /// so a record reused for a new game keeps no hands from the previous one.
        /// </summary>
        internal void                              StartGame(in GameVariables vars)
        {
            Stage       = vars.Setup;
            Rules       = vars.Header;
            NumPlayers  = vars.NumPlayers;
            Variant = vars.StartNumCardsPerPlayer;
            PassCount = vars.StartNumCardsToPass;

            if ( OwningGame?.DebugLevel >= 1 )
                Log2.LogWarn($"R> New game of {NumPlayers} players.");

            // Sized from vars.NumPlayers, which keeps the Players length equal to NumPlayers as
            // Validate requires.
            Players = new PlayerState[NumPlayers];
            for ( int j = 0 ; j < NumPlayers ; j ++ )
                Players[j] = new PlayerState(vars.Players[j]);

            ClearHands();
        }

        /// <summary>
        /// Appends a new hand even when the previous one lacks starting hands, dealt hands or final
        /// scores; that case is only logged.
        /// </summary>
        internal void                              StartHand(in GameVariables vars)
        {
            if ( ! Validate(true, vars.NumPlayers) )
                return;

            if ( OwningGame?.DebugLevel >= 1 )
                Log2.LogWarn($"R> New hand (PT: {Hands.Count}).");

            if ( Hands.Count == 0 )
            {
                if ( OwningGame?.DebugLevel >= 1 )
                    Log2.LogWarn("R> Creating first hand.");
            }
            else
            {
                // A hand counts as finished here only when StartingHands, DealtHands and
                // FinalScores are all present.
                Round3 last = Hands.Last();
                if ( last.StartingHands != null && last.DealtHands != null && last.FinalScores != null )
                {
                    if ( OwningGame?.DebugLevel >= 1 )
                        Log2.LogWarn($"R> Creating hand {Hands.Count}.");
                }
                else
                    Log2.LogStep("Last hand was not finished.");
            }

            Hands.Add(new Round3(this));
            Round3 hand = GetLastHand();
            if ( hand == null )
                return;

            // The new hand is reset before the pass direction is stored in Contract and one pass
            // target per seat is stored in Kitty; ApplyStep later restores both into PassState.
            hand.Reset();
            hand.Contract = vars.PassState.Direction;

            hand.Kitty = new sbyte[vars.NumPlayers];
            for ( sbyte j = 0 ; j < vars.NumPlayers ; j ++ )
                hand.Kitty[j] = vars.PassState.PlayerPasses[j].Target;
        }

        /// <summary>
        /// Returns null both when Hands is null and when it is empty; logIfNone only suppresses the
        /// log for the empty case.
        /// </summary>
        internal Round3                            GetLastHand(bool logIfNone = true)
        {
            if ( Hands == null )
            {
                Log2.LogNoteR();
                return null;
            }

            if ( Hands.Count == 0 )
            {
                if ( logIfNone )
                    Log2.LogNoteF();

                return null;
            }

            return Hands[Hands.Count - 1];
        }

        internal Round3                            GetCurrentRound(bool logIfNone = true) => GetLastHand(logIfNone);

        /// <summary>
        /// Writes results only when the record validates against vars and scores holds exactly one
        /// entry per player; otherwise it returns without changing anything.
        /// </summary>
        internal void                              EndHand(in GameVariables vars, sbyte? burner, sbyte? shootType, short[] scores)
        {
            if ( ! Validate(true, vars.NumPlayers) )
                return;

            if ( ArrayUtil.SafeLength(scores, false) != NumPlayers )
            {
                Log2.LogNoteD();

                return;
            }

            if ( OwningGame?.DebugLevel >= 1 )
                Log2.LogWarn($"R> Hand {Hands.Count - 1} Done. " +
                              ( burner != null
                                    ? $"Burner: {burner}, ST: {shootType}. "
                                    : "")                                           +
                              $"Scores [ {ArrayHelper.ArrayToString(scores)} ]."
                );

            Round3 hnd = GetLastHand();
            if ( hnd == null )
                return;

            // The results always go to the last hand in the list, so StartHand must have added
            // that hand first.
            hnd.SetResult(vars, burner, shootType, scores);
        }

        /// <summary>
        /// Of all the player fields, only the final Score is refreshed from vars. These stored
        /// scores are what ApplyStep restores for a GameOver step.
        /// </summary>
        internal void                              FinishGame(in GameVariables vars)
        {
            if ( ! Validate(true, vars.NumPlayers) )
                return;

            IsComplete = true;
            for ( sbyte j = 0 ; j < NumPlayers ; j ++ )
            {
                Players[j].Score = vars.Players[j].Score;
            }

            if ( OwningGame?.DebugLevel >= 1 )
                Log2.LogWarn("R> Game Finished.");
        }

        /// <summary>
        /// Sums ComputeScore over all hands and adds one for a completed game. For example, two
        /// hands scoring 3 and 4 give 7, or 8 once IsComplete is set. An invalid record gives 0.
        /// Owner and player checks are skipped here.
        /// </summary>
        internal int                               GetTotalScore()
        {
            if ( ! Validate(false) )
                return 0;

            int i = Hands.Sum(hand => hand.ComputeScore());
            
            if ( IsComplete )
                return i + 1;
            
            return i;
        }


        /// <summary>
        /// Rebuilds vars for one replay position: the common setup and dealt cards first, then
        /// state specific to the step kind. vars is passed by ref, so an early false return leaves
        /// it partly rewritten. Exceptions are logged and turned into false.
        /// </summary>
        internal bool                              ApplyStep(ref GameVariables vars, in ReplayController.ReplayStep step)
        {
            try
            {
                Round3 hand = FindHand(step);
                if ( hand == null )
                    return false;

                vars.Setup = Stage;
                vars.Header = Rules;
                vars.NumPlayers = NumPlayers;
                // Restores each seat's player fields from the recorded snapshot before the cards
                // are set.
                for ( sbyte j = 0 ; j < NumPlayers ; j ++ )
                    Players[j].CopyTo(ref vars.Players[j]);

                // Every seat starts from that hand's dealt cards; later branches add passed cards
                // or replace the cards with StartingHands.
                for ( sbyte j = 0 ; j < NumPlayers ; j ++ )
                    vars.PlayersCards[j].Hand.Cards.CopyFrom(hand.DealtHands[j], false);

                // When DealtCodes exists, it overrides each player's Score with the per-seat value
                // stored on the hand.
                if ( hand.DealtCodes != null )
                {
                    for ( sbyte j = 0 ; j < NumPlayers ; j ++ )
                        vars.Players[j].Score = hand.DealtCodes[j];
                }

                // Rebuilds the score history from hands 0 through step.Round, skipping any without
                // FinalScores. For example, with step.Round 2 where hands 0 and 1 are finished and
                // hand 2 is not, NumHandScoresRecorded ends at 2. For Round 0 the history is left
                // untouched.
                if ( step.Round > 0 )
                {
                    vars.NumHandScoresRecorded = 0;
                    for ( int j = 0 ; j <= step.Round ; j ++ )
                    {
                        if ( j < Hands.Count )
                        {
                            Round3 prevHand = Hands[j];
                            if ( prevHand.FinalScores != null )
                            {
                                ServerGame.TrimTrickHistory(ref vars);
                                // A hand without a primary result is recorded as -1.
                                vars.PlayerBurned[vars.NumHandScoresRecorded] = prevHand.PrimaryResult ?? -1;
                                for ( sbyte k = 0 ; k < NumPlayers ; k ++ )
                                {
                                    vars.Players[k].ScoreHistory[vars.NumHandScoresRecorded] = prevHand.FinalScores[k];
                                }

                                vars.NumHandScoresRecorded++;
                            }
                        }
                    }
                }

                vars.GameOver        = false;
                vars.PassState.Direction    = hand.Contract;
                // Pass targets are restored only when Kitty has exactly one entry per current
                // player; otherwise the existing targets in vars stay.
                if ( hand.Kitty != null && ArrayUtil.SafeLength(hand.Kitty, false) == vars.NumPlayers )
                    for ( sbyte q = 0 ; q < vars.NumPlayers ; q ++ )
                    {
                        vars.PassState.PlayerPasses[q].Target = hand.Kitty[q];
                    }

                // Step kind 0 restores the position before any cards have been passed: passing
                // state, with no player marked as passed.
                if ( (sbyte) step.Kind == 0 )
                {
                    vars.MainState = MainState.Passing;
                    for ( sbyte j = 0 ; j < vars.NumPlayers ; j ++ )
                    {
                        vars.Players[j].Rounds = 2;
                        vars.Players[j].HasPassed = false;
                    }
                }
                else if ( step.Kind == ReplayController.StepKind.PlayFirst || step.Kind == ReplayController.StepKind.PlaySecond )
                {
                    // Each seat must have exactly PassCount passed cards recorded, or the whole
                    // step fails. The cards go to the pass pile and the pass state and are also
                    // added to the player's hand.
                    for ( sbyte j = 0 ; j < NumPlayers ; j ++ )
                    {
                        CardBasicGroup  passed  = hand.GetPassedCards(j);
                        if ( CardBasicGroupExtensions.CountCards(passed, false) != PassCount )
                        {
                            Log2.LogStep($"No passed cards for player {j}.");

                            return false;
                        }

                        vars.PlayersCards[j].PassPile.Cards = new CardBasicGroup(passed.ToCardArray());
                        vars.PlayersCards[j].Hand.Cards.AddAll(passed, true);
                        for ( int k = 0 ; k < PassCount ; k ++ )
                        {
                            vars.PassState.PlayerPasses[j].Cards[k] = passed[k];
                        }

                        vars.PassState.PlayerPasses[j].NumCards = PassCount;
                    }

                    for ( sbyte j = 0 ; j < vars.NumPlayers ; j ++ )
                    {
                        vars.Players[j].Rounds = 2;
                        vars.Players[j].HasPassed = true;
                    }

                    // The two pass-related kinds differ only in this ReplayPosition value; both
                    // leave MainState at Passing.
                    if ( step.Kind == ReplayController.StepKind.PlaySecond )
                        vars.ReplayPosition = 1;

                    vars.MainState = MainState.Passing;
                }
                else if ( step.Kind != ReplayController.StepKind.GameOver )
                {
                    // Any other kind except GameOver is a trick-play position, replayed from the
                    // hand's starting cards after the round state is reset.
                    ServerGame.ResetRoundState(ref vars);
                    vars.RoundState.NoPointCardsLeftInHand = false;
                    vars.IsReadyToPlay   = true;

                    if ( hand.StartingHands == null )
                    {
                        Log2.LogStep("Hand has no start cards.");

                        return false;
                    }

                    for ( sbyte j = 0 ; j < NumPlayers ; j ++ )
                        vars.PlayersCards[j].Hand.Cards.CopyFrom(hand.StartingHands[j], false);

                    // PlayThird positions the game before the first trick: no previous tricks, no
                    // winner, and the leader of trick 0 as both leader and current player.
                    if ( step.Kind == ReplayController.StepKind.PlayThird )
                    {
                        vars.RoundState.NumPrevTricks = 0;
                        vars.MainState     = MainState.Scoring;
                        ref RoundState tmp = ref vars.RoundState;
                        tmp.NumRounds = 0;
                        tmp.RoundWinner = -1;

                        Trick start = GetTrick(0, hand);
                        if ( start != null )
                            if ( start.Leader >= 0 )
                            {
                                tmp.Leader = start.Leader;
                                tmp.CurPlayer = start.Leader;
                                tmp.Players[start.Leader].Step = 0;
                            }
                    }
                    else
                    {
                        // Replays tricks 0 through step.Trick card by card, removing each card
                        // from the hand of the seat that played it. Seats rotate from the trick
                        // leader and wrap, so with 4 players and leader 2 the cards belong to
                        // seats 2, 3, 0 and 1.
                        for ( sbyte j = 0 ; j <= step.Trick ; j ++ )
                        {
                            Trick trick = GetTrick(j, hand);
                            if ( trick != null )
                            {
                                int? count = trick.Cards?.NumCards;
                                if ( count > 0 )
                                    if ( trick.Leader >= 0 )
                                    {
                                        sbyte seat = trick.Leader, last;
                                        // In the target trick, when the kind is not WinPiles and
                                        // its numeric value is below 6, only cards 0 through
                                        // step.Card are replayed. Every other trick replays all
                                        // NumPlayers cards.
                                        if ( j == step.Trick && step.Kind != ReplayController.StepKind.WinPiles &&
                                             (sbyte) step.Kind < 6 )
                                            last = step.Card;
                                        else
                                            last = (sbyte) (NumPlayers - 1);

                                        for ( sbyte l = 0 ; l <= last ; l ++ )
                                            if ( l < trick.Cards.NumCards )
                                            {
                                                ref PlayerPiles player = ref vars.PlayersCards[seat];
                                                CardBasic card = trick.Cards[l];
                                                // A card missing from the expected player's hand
                                                // means the record and the starting hands disagree,
                                                // and the step fails.
                                                if ( ! player.Hand.Cards.Remove(card, true) )
                                                    return false;

                                                // Cards in the partly replayed target trick stay on
                                                // the table in the player's PlayPile; cards of
                                                // completed tricks move to the winner's WinPile,
                                                // which needs a recorded winner.
                                                if ( j == step.Trick && step.Kind != ReplayController.StepKind.WinPiles &&
                                                     (sbyte) step.Kind < 6 )
                                                {
                                                    if ( ! player.PlayPile.Cards.AddCard(in card, false) )
                                                        return false;
                                                }
                                                else
                                                {
                                                    if ( trick.Winner < 0 )
                                                    {
                                                        Log2.LogStep("Trick has no winner: " + trick);

                                                        return false;
                                                    }

                                                    if ( ! vars.PlayersCards[trick.Winner].WinPile.Cards.AddCard(in card, false) )
                                                        return false;
                                                }

                                                seat++;
                                                if ( seat >= NumPlayers )
                                                    seat = 0;
                                            }
                                            else
                                                Log2.LogStep("Not enough cards in trick.");
                                    }
                            }
                        }

                        // Kinds with a numeric value of 5 or more count the target trick as
                        // finished. For step.Trick 3 that gives 4 previous tricks, against 3 for
                        // lower kinds. The count is then capped at the number of recorded tricks.
                        if ( (sbyte) step.Kind >= 5 )
                            vars.RoundState.NumPrevTricks = (sbyte) (step.Trick + 1);
                        else
                            vars.RoundState.NumPrevTricks = step.Trick;

                        if ( vars.RoundState.NumPrevTricks > hand.Tricks.Count )
                            vars.RoundState.NumPrevTricks = (sbyte) hand.Tricks.Count;

                        for ( sbyte j = 0 ; j < vars.RoundState.NumPrevTricks ; j ++ )
                        {
                            // Previous tricks are copied into new CardBasicGroup instances, so the
                            // round state does not share card groups with the recorded hand.
                            if ( j < vars.RoundState.PrevTricks.Length )
                            {
                                vars.RoundState.PrevTricks[j].Leader = hand.Tricks[j].Leader;
                                vars.RoundState.PrevTricks[j].Winner = hand.Tricks[j].Winner;
                                vars.RoundState.PrevTricks[j].Cards = new CardsCore.CardBasicGroup(hand.Tricks[j].Cards);
                            }
                            else if ( j == vars.RoundState.PrevTricks.Length )
                            {
                                Trick prev = hand.CurrentTrick();
                                if ( prev != null )
                                {
                                    vars.RoundState.PrevTricks[j].Leader = prev.Leader;
                                    vars.RoundState.PrevTricks[j].Winner = prev.Winner;
                                    vars.RoundState.PrevTricks[j].Cards = new CardsCore.CardBasicGroup(prev.Cards);
                                }
                            }
                            else
                                Log2.LogNoteH();
                        }

                        vars.MainState = MainState.Scoring;

                        ref RoundState tmp = ref vars.RoundState;
                        tmp.NumRounds = 0;
                        // NumRounds equals the index of the target trick, so 0 for the first
                        // trick.
                        if ( step.Trick > 0 )
                            tmp.NumRounds = step.Trick;

                        tmp.RoundWinner = -1;

                        Trick cur = GetTrick(step.Trick, hand);
                        if ( cur != null )
                        {
                            // The card index is capped at NumPlayers - 1, since step.Card may
                            // equal NumPlayers to mean the trick is complete. The next player is
                            // the seat after the one that played that card, wrapping to 0.
                            sbyte j = step.Card < NumPlayers ? step.Card : (sbyte) (NumPlayers - 1);
                            tmp.Leader =  cur.Leader;
                            tmp.CurPlayer = cur.GetSeatForCard(j);
                            tmp.CurPlayer++;
                            if ( tmp.CurPlayer >= NumPlayers )
                                tmp.CurPlayer = 0;

                            // Marks every card played so far in the current trick, through index
                            // j, on the seat that played it.
                            for ( sbyte k = 0 ; k <= j ; k ++ )
                            {
                                CardBasic? card = cur.GetCard(k);
                                if ( card != null )
                                {
                                    sbyte seat = cur.GetSeatForCard(k);
                                    tmp.Players[seat].CardPlayed = card.Value;
                                    tmp.Players[seat].HasPlayed = true;
                                    tmp.Players[seat].Step = 0;
                                }
                            }

                            // A step.Card of NumPlayers shows the trick's winner; from the last
                            // card onward, the round-done check is also flagged.
                            if ( step.Card == NumPlayers )
                                tmp.RoundWinner = cur.Winner;

                            if ( step.Card >= NumPlayers - 1 )
                                tmp.CheckForRoundDone = true;

                            if ( OwningGame?.DebugLevel >= 1 )
                                Log2.LogWarn($"CT> L: {tmp.Leader}, CP: {tmp.CurPlayer}, W: {tmp.RoundWinner} ({ cur}).");
                        }
                        if ( step.Kind == ReplayController.StepKind.ScorePiles )
                            vars.RoundState.InternalReplayFlag = 6;
                    }
                }
                else
                {
                    // GameOver clears the round state and all hands and restores the final scores
                    // that FinishGame stored in Players.
                    ServerGame.ResetRoundState(ref vars);
                    vars.RoundState.InternalReplayFlag = 7;
                    for ( sbyte j = 0 ; j < NumPlayers ; j ++ )
                    {
                        vars.Players[j].Score = Players[j].Score;
                        vars.PlayersCards[j].Hand.Cards.Clear(true);
                    }

                    vars.MainState    = MainState.WaitingForShoot;
                }

                // These setup values are written back for every kind, and Setup is forced to 1,
                // replacing the Stage value copied at the start.
                vars.StartNumCardsPerPlayer       = Variant;
                vars.StartNumCardsToPass = PassCount;
                vars.Setup       = 1;
            }
            catch ( Exception ex )
            {
                Log2.LogException(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the hand for step.Round only when its tricks validate with an owner required and
        /// it has exactly one dealt hand per player. Otherwise it logs the reason and returns null.
        /// </summary>
        internal Round3                            FindHand(in ReplayController.ReplayStep step)
        {
            if ( step.Round < 0 )
            {
                Log2.LogNoteD();

                return null;
            }

            if ( ! Hands.Any() )
            {
                Log2.LogStep("No hands.");

                return null;
            }

            if ( step.Round >= Hands.Count )
            {
                Log2.LogStep($"Not enough hands ({step.Round} >= {Hands.Count}).");

                return null;
            }

            Round3 hnd = Hands[step.Round];
            if ( hnd?.ValidateTricks(true) != true )
            {
                Log2.LogStep($"Hand {step.Round} is not ok.");

                return null;
            }

            if ( hnd.DealtHands == null )
            {
                Log2.LogStep($"Hand {step.Round} has no dealt cards.");

                return null;
            }

            if ( hnd.DealtHands.Length != NumPlayers )
            {
                Log2.LogStep($"Hand {step.Round} dealt cards problem.");

                return null;
            }

            return hnd;
        }

        /// <summary>
        /// Converts the header, each player's Flags and each hand's codes into their encoded form.
        /// Unbind below undoes the same members in the same order.
        /// </summary>
        internal void                              Bind()
        {
            Rules = GameHeader.EncodeHeader(Rules);
            // Null Players or Hands are skipped rather than treated as errors.
            if ( Players != null )
                foreach ( PlayerState t in Players )
                    t.Encode();

            if ( Hands != null )
                foreach ( Round3 h in Hands )
                    h.PackCodes();
        }

        internal void                              Unbind()
        {
            Rules = GameHeader.DecodeHeader(Rules);
            if ( Players != null )
                foreach ( PlayerState t in Players )
                    t.Decode();

            if ( Hands != null )
                foreach ( Round3 h in Hands )
                    h.UnpackCodes();
        }

        /// <summary>
        /// Returns the trick at index, or null with a log when the index is negative, the hand has
        /// no tricks, or the index is past the last recorded trick.
        /// </summary>
        private static Trick GetTrick(int index, Round3 hand)
        {
            if ( index < 0 )
            {
                Log2.LogNoteD();

                return null;
            }

            if ( ! hand.Tricks.Any() )
            {
                Log2.LogStep("No tricks in hand.");

                return null;
            }

            if ( index >= hand.Tricks.Count )
            {
                Log2.LogStep($"Not enough tricks in hand ({index} >= {hand.Tricks.Count}).");

                return null;
            }

            return hand.Tricks[index];
        }
    }

    /// <summary>
    /// Serializable per-seat snapshot of a game player's fields. The field names do not match their
    /// sources: Seat holds the game player's Wins, Bid its Losses, Flags its Id, IsReady its
    /// IsConnected and Wins its Level, and CopyTo writes each back to the same source field.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.None)] public class PlayerState
    {
        [ProtoMember(1)] public              SlotKind          Position;
        [ProtoMember(2)] public              sbyte             Seat;
        [ProtoMember(3)] public              sbyte             Bid;
        [ProtoMember(4)] public              string            Name;
        [ProtoMember(5)] public              ushort            Flags;
        [ProtoMember(6)] public              bool              IsReady;
        [ProtoMember(7)] public              sbyte             Wins;
        [ProtoMember(8)] public              short             Score;
        [ProtoMember(9)] public              HeuristicWeights  Counters;

        /// <summary>
        /// Takes the name through GetName, so the snapshot stores it as a plain string.
        /// </summary>
        public                                   PlayerState(global::Game.GameTypes.PlayerState player)
        {
            Position = player.Kind;
            Seat  = player.Wins;
            Bid = player.Losses;
            Name = player.GetName();
            Flags = player.Id;
            IsReady  = player.IsConnected;
            Wins = player.Level;
            Score = player.Score;
            Counters = player.Details;
        }

        /// <summary>
        /// Copies the fields one by one; Counters is assigned directly, not rebuilt.
        /// </summary>
        public                                   PlayerState(PlayerState other)
        {
            Position = other.Position;
            Seat  = other.Seat;
            Bid = other.Bid;
            Name = other.Name;
            Flags = other.Flags;
            IsReady  = other.IsReady;
            Wins = other.Wins;
            Score = other.Score;
            Counters = other.Counters;
        }

        public                                   PlayerState() {}

        /// <summary>
        /// Writes back every field except Score, which ApplyStep and its GameOver branch set
        /// separately.
        /// </summary>
        internal void                              CopyTo(ref global::Game.GameTypes.PlayerState player)
        {
            player.Kind = Position;
            player.Wins  = Seat;
            player.Losses = Bid;
            player.Id = Flags;
            player.IsConnected  = IsReady;
            player.Level = Wins;
            player.Details = Counters;
            player.SetName(Name);
        }

        /// <summary>
        /// Only Flags changes byte order; Decode applies the matching conversion back to host
        /// order.
        /// </summary>
        internal void                              Encode()
        {
            Flags = NetworkMessages.ToNetworkOrder(Flags);
        }

        internal void                              Decode()
        {
            Flags = NetworkMessages.ToHostOrder(Flags);
        }
    }
}
