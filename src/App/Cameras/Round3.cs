/*
 * Records one hand of a trick-taking card game for its parent Round2: the seats dealt in, the
 * dealer, each hand as dealt and after passing, the pass direction, the kitty, every trick in
 * order, and the final results. The calls are meant to come in order. Deal stores the dealt hands,
 * PassCards stores the starting hands and opens the first trick, and PlayCard fills the current
 * trick. FinishTrick closes a trick and either opens the next one or, when one player takes all or
 * no points remain, plays out every remaining card automatically. SetResult then stores the
 * scores. Remaining and passed cards are never stored; they are derived by intersecting stored
 * hands with cards collected from the tricks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ProtoBuf;

using Utilities;
using Account;
using App.Core;

using CardsCore;

using Game;

namespace App.Cameras
{
    [ProtoContract]
    public class Round3
    {
        /// <summary>
        /// Parent round, which supplies NumPlayers, Variant and the game's DebugLevel. It has no
        /// ProtoMember, so a deserialized instance has it null, and every method that calls
        /// ValidateTricks with its default argument does nothing until it is set.
        /// </summary>
        internal Round2 Owner;

        /// <summary>
        /// One Code per seat, copied from vars.Players in Deal. PackCodes and UnpackCodes convert
        /// it in place between host and network byte order.
        /// </summary>
        [ProtoMember(1)] public        short[]              DealtCodes          ; // @Nullable
        /// <summary>
        /// -1 means no deal has been recorded; the owner constructor and Reset both set it.
        /// </summary>
        [ProtoMember(2)] public        sbyte                Dealer              ;
        /// <summary>
        /// Hands per seat exactly as dealt, before any passing; GetPassedCards compares them with
        /// StartingHands.
        /// </summary>
        [ProtoMember(3)] public        CardBasicGroup[]     DealtHands          ; // @Nullable
        /// <summary>
        /// Hands per seat after passing; the base from which GetRemainingCards subtracts played
        /// cards. It stays null until PassCards runs, and Deal sets it back to null.
        /// </summary>
        [ProtoMember(4)] public        CardBasicGroup[]     StartingHands       ;
        [ProtoMember(5)] public GameTypes.PassDirection Contract            ;
        [ProtoMember(6)] public        sbyte[]              Kitty               ; // @Nullable
        /// <summary>
        /// Tricks in play order; the last entry is always the one CurrentTrick returns.
        /// </summary>
        [ProtoMember(7)] public  List<Trick> Tricks              ;
        [ProtoMember(8)] public        sbyte?               PrimaryResult       ;
        [ProtoMember(9)] public        sbyte?               SecondaryResult     ;
        /// <summary>
        /// Converted between byte orders together with DealtCodes by PackCodes and UnpackCodes.
        /// </summary>
        [ProtoMember(10)]public        short[]              FinalScores         ; // @Nullable

        /// <summary>
        /// Leaves Owner and Tricks null, so ValidateTricks fails until both are assigned.
        /// </summary>
        public Round3()
        { }

        public Round3(Round2 owner)
        {
            // Without an owner that has a game, the constructor only logs, leaving Tricks null so
            // that later operations fail validation instead of running half-initialized.
            if (owner?.OwningGame == null)
            { Log2.LogNoteD(); return; }
            Owner  = owner;
            Tricks = new List<Trick>();
            Dealer = -1;
        }

        /// <summary>
        /// Deep copy attached to a new owner: hands are copied element by element, arrays are
        /// cloned, and tricks are rebuilt. A null source or owner leaves every field at its
        /// default.
        /// </summary>
        public Round3(Round3 src, Round2 owner)
        {
            if (src == null || owner == null)
            { Log2.LogNoteD(); return; }
            Owner = owner;

            Dealer               = src.Dealer              ;
            if (src.DealtHands != null)
            {
                DealtHands = new CardBasicGroup[src.DealtHands.Length];
                for (int i01 = 0; i01 < DealtHands.Length; ++i01)
                {
                    DealtHands[i01] = new CardBasicGroup(src.DealtHands[i01]);
                }
            }
            if (src.StartingHands != null)
            {
                StartingHands = new CardBasicGroup[src.StartingHands.Length];
                for (int i01 = 0; i01 < StartingHands.Length; ++i01)
                {
                    StartingHands[i01] = new CardBasicGroup(src.StartingHands[i01]);
                }
            }
            Contract             = src.Contract            ;
            Kitty                = ArrayHelper.CloneArray(src.Kitty, false);
            // Tricks is non-null after a copy even when the source list was null, so the copy
            // passes the null check in ValidateTricks.
            Tricks = new List<Trick>();
            if (src.Tricks != null)
            {
                // Each trick is rebuilt with this instance as its parent, so the copy does not
                // refer back to the source round.
                foreach (Trick trick in src.Tricks) { Tricks.Add(new Trick(trick, this)); }
            }
            DealtCodes           = ArrayHelper.CloneArray(src.DealtCodes, false);
            PrimaryResult        = src.PrimaryResult       ;
            SecondaryResult      = src.SecondaryResult     ;
            FinalScores          = ArrayHelper.CloneArray(src.FinalScores, false);
        }

        /// <summary>
        /// Passes an empty list. It fails on a null list, on a missing owner when one is required,
        /// or on any trick that is null or rejects Validate. When Owner is null and not required,
        /// Validate receives a null player count and false, because a lifted comparison of null
        /// with 0 is false.
        /// </summary>
        internal Boolean ValidateTricks(Boolean requireOwner = true)
        {
            if (Tricks == null) { Log2.LogNoteR(); return false; }
            if (requireOwner && Owner == null) { Log2.LogStep("No parent."); return false; }
            foreach (Trick trick in Tricks)
            {
                if (trick?.Validate(Owner?.NumPlayers,
                                    Owner?.NumPlayers > 0,
                                    requireOwner) != true)
                { Log2.LogStep("Trick is not ok."); return false; }
            }
            return true;
        }

        /// <summary>
        /// Empties the existing Tricks list rather than replacing it, and keeps Owner. Every other
        /// field goes back to its "nothing dealt" value, which includes the Dealer value of -1.
        /// </summary>
        internal void Reset()
        {
            Tricks?.Clear();

            DealtCodes            = null;
            Dealer                = -1;
            DealtHands            = null;
            StartingHands         = null;
            Contract              = GameTypes.PassDirection.None;
            Kitty                 = null;
            PrimaryResult         = null;
            SecondaryResult       = null;
            FinalScores           = null;
        }

        /// <summary>
        /// With keepFirst, the list is trimmed from the end down to one trick, which is then
        /// cleared with false; otherwise the list is emptied. Either way the results are dropped
        /// while the hands, dealer and contract stay.
        /// </summary>
        internal void ClearTricks(Boolean keepFirst)
        {
            if (ListUtil.HasItems(Tricks))
            {
                if (keepFirst)
                {
                    while (Tricks.Count > 1) { Tricks.RemoveAt(Tricks.Count - 1); }
                    Tricks[0].Clear(false);
                }
                else
                { Tricks?.Clear(); }
            }

            PrimaryResult    = null;
            SecondaryResult  = null;
            FinalScores      = null;
        }

        /// <summary>
        /// Returns the last trick, or null with a log when the list is null or empty. Callers such
        /// as PlayCard and FinishTrick return early on null.
        /// </summary>
        internal Trick CurrentTrick()
        {
            if (Tricks == null)            { Log2.LogNoteR(); return null; }
            if (Tricks.Count == 0)         { Log2.LogNoteF(); return null; } // Expected non-empty Tricks!

            return Tricks[Tricks.Count - 1];
        }

        /// <summary>
        /// Snapshots the seating and the dealt hands from vars. The loops assume vars.Players and
        /// vars.PlayersCards hold at least NumPlayers entries.
        /// </summary>
        internal void Deal(in GameTypes.GameVariables vars)
        {
            if (!this.ValidateTricks())
            { return; }

            DealtCodes = new short[vars.NumPlayers];
            for (sbyte i01 = 0; i01 < vars.NumPlayers; ++i01)
            { DealtCodes[i01] = vars.Players[i01].Code; }

            Dealer = vars.Dealer;

            DealtHands = new CardBasicGroup[vars.NumPlayers];
            for (sbyte i01 = 0; i01 < vars.NumPlayers; ++i01)
            { DealtHands[i01] = new CardBasicGroup(vars.PlayersCards[i01].Hand.Cards); } // Dealt Cards Only

            // Clearing StartingHands makes GetPassedCards and GetRemainingCards return null until
            // PassCards records the post-pass hands.
            StartingHands = null;

            if (Owner?.OwningGame?.DebugLevel >= 1)
            {
                Log2.LogWarn($"R> Deal finished (Dealer: {Dealer}).");
                for (sbyte i01 = 0; i01 < vars.NumPlayers; ++i01)
                {
                    Log2.LogWarn($"R>    Dealt  {i01}: {DealtHands[i01].ToSortedString(true)}");
                }
            }
        }

        /// <summary>
        /// Must follow Deal and the actual exchange of cards: it records each seat's current hand
        /// as its starting hand, then replaces any existing tricks with one fresh, cleared trick.
        /// </summary>
        internal void PassCards(in GameTypes.GameVariables vars)
        {
            if (!this.ValidateTricks()) { return; }

            StartingHands = new CardBasicGroup[vars.NumPlayers];
            for (int i01 = 0; i01 < vars.NumPlayers; ++i01)
            { StartingHands[i01] = new CardBasicGroup(vars.PlayersCards[i01].Hand.Cards); }

            if (Owner?.OwningGame?.DebugLevel >= 1)
            {
                Log2.LogWarn("R> Passing finished.");
                for (sbyte i01 = 0; i01 < vars.NumPlayers; ++i01)
                {
                    // GetPassedCards needs both DealtHands and StartingHands, so this logging only
                    // works after the assignment above.
                    Log2.LogWarn($"R>    Passed {i01}: {GetPassedCards(i01).FormatBySuit()}");
                }
                for (sbyte i01 = 0; i01 < vars.NumPlayers; ++i01)
                {
                    Log2.LogWarn($"R>    Start  {i01}: {StartingHands[i01].ToSortedString(true)}");
                }
            }

            // Tricks cannot be null here because ValidateTricks already passed; any leftover
            // tricks from an earlier pass are discarded with a log.
            if (ListUtil.SafeCount(Tricks, false) > 0) { Log2.LogStep("Tricks were not empty."); Tricks.Clear(); }

            Tricks.Add(new Trick(this));
            CurrentTrick().Clear(true);
        }

        /// <summary>
        /// Adds one card to the current trick. It rejects a lead into a trick that already has
        /// cards and any card beyond NumPlayers. Owner is non-null here because ValidateTricks ran
        /// with requireOwner true.
        /// </summary>
        internal void PlayCard(sbyte player, CardBasic card, sbyte leader)
        {
            if (!this.ValidateTricks())
            { return; }

            var curTrick = CurrentTrick(); if (curTrick == null) { return; }
            if (player == leader && curTrick.CardCount() != 0) { Log2.LogStep("Trick is not empty."); return; }
            if (curTrick.CardCount() >= Owner.NumPlayers) { Log2.LogStep("Trick is full already."); return; }

            if (Owner?.OwningGame?.DebugLevel >= 2)
            {
                Log2.LogWarn($"R> Trick {Tricks.Count - 1}> P: {player} (L: {leader}) > {card}.");
            }
            curTrick.AddCard(player, card, leader);
        }

        /// <summary>
        /// Closes the current trick. In the normal case it records the winner from vars and opens
        /// the next trick. When takesAll or noPoints is set, it instead simulates every remaining
        /// trick from each player's leftover cards so that the record is complete.
        /// </summary>
        internal void FinishTrick(in GameTypes.GameVariables vars, bool takesAll, bool noPoints) // player takes all || no points
        {
            if (!this.ValidateTricks())
            { return; }

            var curTrick = CurrentTrick(); if (curTrick == null) { return; }

            if (Owner?.OwningGame?.DebugLevel >= 1)
            {
                Log2.LogWarn($"R> Round {Tricks.Count - 1,2}> W: {vars.RoundState.Winner}, L: {vars.RoundState.Leader}, {curTrick.Cards?.ToCardListString()}" + (takesAll ? ", Takes All" : "") + (noPoints ? ", No Points" : "") + ".");
            }
            if (Owner?.OwningGame?.DebugLevel >= 2)
            {
                for (int i01 = 0; i01 < Tricks.Count; i01++) { Log2.LogWarn($"R>     T{i01}: {Tricks[i01]}."); }
            }

            if (takesAll || noPoints)
            {
                if (Owner?.OwningGame?.DebugLevel >= 1)
                {
                    if (takesAll) { Log2.LogWarn($"R> Player {vars.RoundState.Winner} takes all tricks."); }
                    else          { Log2.LogWarn("R> No point cards left.");                              }
                }
                // For takes-all, the current trick must still be empty (opened but unplayed) and
                // is removed, so Tricks then holds only completed tricks.
                if (takesAll)
                {
                    if (curTrick.Cards.NumCards > 0) // curTrick is expected to be empty
                    {
                        Log2.LogStep("Not expecting cards in current trick.");
                        return;
                    }
                    // remove it
                    Tricks.RemoveAt(Tricks.Count - 1);
                    curTrick = null;
                }
                else
                {
                    // For no-points, the current trick must be full and gets its winner
                    // determined; it stays in the list as a completed trick.
                    if (curTrick.Cards.NumCards != Owner.NumPlayers)
                    {
                        Log2.LogStep("Current trick is not complete.");
                        return;
                    }

                    if (!curTrick.DetermineWinner()) { return; }
                }

                // create a copy of current remaining cards for each player
                var remCardsList = true;
                // Works out each seat's unplayed cards. GetRemainingCards returns the whole
                // starting hand if any trick lacks that seat's card, which is why the trick was
                // removed or required to be full above.
                var remCards = new CardBasicGroup[Owner.NumPlayers];
                for (sbyte i01 = 0; i01 < Owner.NumPlayers; ++i01)
                {
                    remCards[i01] = GetRemainingCards(i01);
                    if (remCards[i01] == null)
                    {
                        remCardsList = false;
                        continue;
                    }
                    // Each seat must hold the starting hand size of seat 0 minus the completed
                    // trick count; for example, 13 cards with 5 tricks in the list leaves 8 cards
                    // per seat. A mismatch abandons the simulation.
                    if (CardBasicGroupExtensions.CountCards(remCards[i01], false) != CardBasicGroupExtensions.CountCards(StartingHands[0], false) - Tricks.Count)
                    {
                        Log2.LogStep("Bad num cards left: " + CardBasicGroupExtensions.CountCards(remCards[i01], false));
                        remCardsList = false;
                        continue;
                    }
                }
                if (remCardsList)
                {
                    // sort now to save time later
                    for (sbyte i01 = 0; i01 < Owner.NumPlayers; ++i01)
                    {
                        remCards[i01].SortBySuitThenRank(false);
                    }

                    // for each remaining card (each suit in order)
                    // do the action for everyone
                    Int32 numCardsLeftToPlay = remCards[0].NumCards;
                    // The first simulated trick is led by the round winner from vars for
                    // takes-all, or by the winner just determined for the full current trick.
                    sbyte currentWinner;
                    if (takesAll)
                    {
                        if (vars.RoundState.Winner < 0)
                        {
                            Log2.LogStep("No round winner.");
                            return;
                        }
                        else { currentWinner = vars.RoundState.Winner; }
                    }
                    else
                    {
                        if (curTrick.Leader < 0)
                        {
                            Log2.LogStep("Current round not ok.");
                            return;
                        }
                        else { currentWinner = curTrick.Winner; }
                    }
                    // One simulated trick per remaining card. Seats play clockwise from the leader
                    // modulo NumPlayers; with 4 players and leader 2, the order is 2, 3, 0, 1.
                    for (int roundI = 0; roundI < numCardsLeftToPlay; ++roundI)
                    {
                        var newFinalTrick = new Trick(this) { Leader = currentWinner };
                        for (sbyte j01 = 0; j01 < Owner.NumPlayers; ++j01)
                        {
                            sbyte          player   = (sbyte)((currentWinner + j01) % Owner.NumPlayers);
                            CardBasicGroup remCard  = remCards[player];
                            if (j01 == 0)
                            {
                                // leader follows nothing
                                CardBasic card01 = remCard.GetFirstCard();
                                newFinalTrick.Cards.AddCard(in card01, true);
                                remCard.Remove(card01, true);
                            }
                            else
                            {
                                // not leader, follows whatever he must
                                CardBasic leadCard = newFinalTrick.Cards.GetFirstCard();

                                // A follower plays its first sorted card that matches the led suit
                                // by HasSuitWithRank; with no match, it discards its first sorted
                                // card.
                                if (remCard.AllCards.Count(card => card.HasSuitWithRank(leadCard.Suit)) > 0)
                                {
                                    // follow suit
                                    CardBasic card02 = remCard.AllCards.Where(card => card.HasSuitWithRank(leadCard.Suit)).FirstOrDefault();
                                    newFinalTrick.Cards.AddCard(in card02, true);
                                    remCard.Remove(card02, true);
                                }
                                else
                                {
                                    // discard anything
                                    CardBasic discarded = remCard.GetFirstCard();
                                    newFinalTrick.Cards.AddCard(in discarded, true);
                                    remCard.Remove(discarded, true);
                                }
                            }
                        }
                        // The winner of each simulated trick leads the next one. For takes-all,
                        // the same player is expected to win every trick, and any other result is
                        // only noted.
                        newFinalTrick.DetermineWinner();
                        if (takesAll)
                        {
                            if (newFinalTrick.Leader != newFinalTrick.Winner)
                            {
                                Log2.LogNoteH();
                            }
                        }
                        Tricks.Add(newFinalTrick);
                        currentWinner = newFinalTrick.Winner;
                        if (Owner?.OwningGame?.DebugLevel >= 1)
                        {
                            Log2.LogWarn($"R>    Added WTA trick {Tricks.Count - 1}: {newFinalTrick}.");
                        }
                    }
                }
                else
                {
                    Log2.LogStep("Could not get cards played in previous tricks.");
                }
            }
            else
            {
                // Normal close: it stores the winner from vars, then opens a new trick only while
                // fewer tricks exist than each player started with, so no trick is added after the
                // last one.
                curTrick.SetWinner(vars.RoundState.Winner, takesAll);

                // new trick
                if (Tricks.Count < vars.StartNumCardsPerPlayer)
                {
                    // The new trick is built from the finished one and then cleared with true, the
                    // same open-and-clear step PassCards uses.
                    Tricks.Add(new Trick(curTrick, this));

                    CurrentTrick().Clear(true);

                    if (Owner?.OwningGame?.DebugLevel >= 3)
                    {
                        Log2.LogWarn($"R>    Added trick {Tricks.Count - 1}.");
                    }
                }
            }
        }

        /// <summary>
        /// Stores the hand's results. An incomplete trick count is logged but does not stop the
        /// results from being written.
        /// </summary>
        internal void SetResult(in GameTypes.GameVariables vars, sbyte? primaryResult, sbyte? secondaryResult, short[] scores)
        {
            if (!this.ValidateTricks())
            { return; }

            if (Tricks.Count != vars.StartNumCardsPerPlayer)
            { Log2.LogStep($"Hand is not complete ({Tricks.Count} != {vars.StartNumCardsPerPlayer})."); }

            PrimaryResult    = primaryResult;
            SecondaryResult  = secondaryResult;
            FinalScores      = ArrayHelper.CloneArray(scores, true);
        }

        /// <summary>
        /// Returns, for one seat, CardBasicGroup.Intersect of its dealt hand and its starting hand
        /// with both flags false. It returns null before PassCards. The seat range is checked
        /// against StartingHands only.
        /// </summary>
        public CardBasicGroup GetPassedCards(sbyte player)
        {
            if (StartingHands == null || DealtHands == null) { return null; }
            if (player < 0 || player >= StartingHands.Length)
            { Log2.LogNoteD(); return null; }

            return CardBasicGroup.Intersect(DealtHands[player], StartingHands[player], false, false);
        }

        // returns remaining cards player has left
        public CardBasicGroup GetRemainingCards(sbyte player)
        {
            // Before PassCards there is no base hand, so no remaining cards can be derived.
            if (StartingHands == null)
            {
                return null;
            }
            if (player < 0 || player >= StartingHands.Length)
            { Log2.LogNoteD(); return null; }

            // With no tricks, or when any trick lacks this seat's card (such as a partly played
            // current trick), this returns a copy of the whole starting hand. Otherwise it
            // intersects the starting hand with the played cards, with both flags true.
            var played2 = CollectPlayerCards(player);
            if (played2 == null) { return new CardBasicGroup(StartingHands[player]); }
            return CardBasicGroup.Intersect(StartingHands[player], played2, true, true);
        }

        /// <summary>
        /// Gathers the seat's card from every trick in order, one per trick. It returns null when
        /// there are no tricks, or as soon as any trick has no card for the seat.
        /// </summary>
        public CardBasicGroup CollectPlayerCards(sbyte player)
        {
            if (ListUtil.IsNullOrEmpty(Tricks))
            {
                return null;
            }
            if (player < 0 || player >= StartingHands.Length)
            { Log2.LogNoteD(); return null; }
            var ret = new CardBasicGroup(Tricks.Count);
            for (Int32 i01 = 0; i01 < Tricks.Count; ++i01)
            {
                CardBasic? card = Tricks[i01].GetCardFor(player);
                if (card == null)
                { Log2.LogStep($"No card for player {player} in trick {i01}."); return null; }
                CardBasic cardValue = card.Value; ret.AddCard(in cardValue, false);
            }

            return ret;
        }

        /// <summary>
        /// Despite its name, this counts the actions expected to reach the current state. It
        /// returns 0 before the deal and 1 after the deal but before passing. After that it adds 1
        /// for the deal, 1 for the starting hands, 3 for a non-random pass, every card played, and
        /// 1 once the last trick is full. For example, with a left pass and tricks holding 4 and 1
        /// cards, it returns 2 + 3 + 5 + 0 = 10.
        /// </summary>
        internal Int32 ComputeScore()
        {
            if (!this.ValidateTricks()) { return 0; }

            if (Owner.Variant <= 0) { Log2.LogNoteR(); return 0; }

            // For now, estimate how many actions we expect to require to reach this point

            if (DealtHands == null)
            { return 0; }

            if (StartingHands == null)
            { return 1; }

            Int32 numTrickActions = Tricks.Sum(trick => trick.SafeCardCount());
            // The hand counts as finished only when the trick count equals Owner.Variant and the
            // last trick holds one card per player.
            Boolean lastTrickDone = (Tricks.Count == Owner.Variant)
                                    && (Tricks.Last().CardCount() == Owner.NumPlayers);
            Int32 numPassActions = Contract == GameTypes.PassDirection.Random
                                       ? 0
                                       : 3;
            return
                1 // deal
                + 1 // starting hands
                + numPassActions
                + numTrickActions
                + BoolFormatter.ToInt(lastTrickDone);
        }

        /// <summary>
        /// Converts DealtCodes and FinalScores in place to network order; the other fields are
        /// untouched. Because the conversion is in place, each call should be matched by exactly
        /// one UnpackCodes.
        /// </summary>
        internal void PackCodes()
        {
            if (this.DealtCodes != null)
            {
                for (int i01 = 0; i01 < this.DealtCodes.Length; ++i01)
                { this.DealtCodes[i01] = NetworkMessages.ToNetworkOrder(this.DealtCodes[i01]); }
            }
            if (this.FinalScores != null)
            {
                for (int i01 = 0; i01 < this.FinalScores.Length; ++i01)
                { this.FinalScores[i01] = NetworkMessages.ToNetworkOrder(this.FinalScores[i01]); }
            }
        }

        /// <summary>
        /// Reverses PackCodes on the same two arrays, converting them back to host order in place.
        /// </summary>
        internal void UnpackCodes()
        {
            if (this.DealtCodes != null)
            {
                for (int i01 = 0; i01 < this.DealtCodes.Length; ++i01)
                { this.DealtCodes[i01] = NetworkMessages.ToHostOrder(this.DealtCodes[i01]); }
            }
            if (FinalScores != null)
            {
                for (int i01 = 0; i01 < FinalScores.Length; ++i01)
                { this.FinalScores[i01] = NetworkMessages.ToHostOrder(this.FinalScores[i01]); }
            }
        }
    }
}
