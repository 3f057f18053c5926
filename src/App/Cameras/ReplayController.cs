using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ProtoBuf;
using CardsCore;
using Utilities;
using Account;
using App.Menus;
using Game;
using App.Widgets;

namespace App.Cameras {
    /// <summary>View Replay.</summary>

    public class ReplayController {
        /// <summary>0/1/2: Normal, Extra, Very Extra message output for testing.</summary>
        public sbyte rTestLevel;

        public sbyte DebugLevel => this.rTestLevel;

        private Round2 _Replay;

        private bool rViewingReplay;

        private ReplayStep[] rSteps;

        private int rStepNum;

        private List<Annotation> rCardPositions;

        /// <summary>Action when a new step is set to action.</summary>
        private StepChangedHandler rOnSetActionNum;

        #region Interface

        public ReplayController() {
            this._Replay = new Round2(this);
        }

        /// <summary>Test the replay is set up.</summary>
        public bool IsGameReady(bool pLogError = true) {
            if (this._Replay?.Validate(pLogError, null, true) != true) {
                Log2.LogNoteP();
                return false;
            }

            return true;
        }

        /// <summary>Test if viewing a replay.</summary>
        public bool IsViewingReplay() {
            return this.rViewingReplay;
        }

        /// <summary>Reset the replay.</summary>
        public void Reset() {
            if (!this.IsGameReady(false)) {
                this._Replay = new Round2(this);
            } else {
                this._Replay.ClearHands();
            }
        }

        internal void ApplyAction(in GameTypes.GameVariables pVars) {
            if (this.ShouldIgnore(in pVars)) {
                Log2.LogCritical("Ignoring as viewing replay.");

                return;
            }

            this.Reset();
            this.InvalidateSteps();
            this._Replay.StartGame(in pVars);
        }

        internal void ApplyActionKeepingView(in GameTypes.GameVariables pVars) {
            if (this.ShouldIgnore(in pVars)) {
                Log2.LogCritical("Ignoring as viewing replay.");

                return;
            }

            if (!this.IsGameReady(true)) {
                return;
            }

            this._Replay.StartHand(in pVars);
            this.InvalidateSteps();
        }

        internal void ApplyToRound(in GameTypes.GameVariables pVars) {
            if (this.ShouldIgnore(in pVars)) {
                Log2.LogCritical("Ignoring as viewing replay.");

                return;
            }

            this.CurrentRound()?.Deal(in pVars);
            this.InvalidateSteps();
        }

        internal void NotifyRound(in GameTypes.GameVariables pVars) {
            if (this.ShouldIgnore(in pVars)) {
                Log2.LogCritical("Ignoring as viewing replay.");

                return;
            }

            this.CurrentRound()?.PassCards(in pVars);
            this.InvalidateSteps();
        }

        /// <summary>Play a card for pPNum in the current round.</summary>
        internal void PlayCard(sbyte pPNum, CardBasic pCard, sbyte pTrump) {
            if (this.rViewingReplay) {
                Log2.LogCritical("Ignoring as viewing replay.");

                return;
            }

            this.CurrentRound()?.PlayCard(pPNum, pCard, pTrump);
            this.InvalidateSteps();
        }

        internal void ApplyWithFlags(in GameTypes.GameVariables pVars, bool pError, bool pReset) {
            if (this.ShouldIgnore(in pVars)) {
                Log2.LogCritical("Ignoring as viewing replay.");

                return;
            }

            this.CurrentRound()?.FinishTrick(in pVars, pError, pReset);
            this.InvalidateSteps();
        }

        internal void ApplyWithLimits(in GameTypes.GameVariables pVars, sbyte? pPNum, sbyte? pTrump, short[] pCardIndexes) {
            if (this.ShouldIgnore(in pVars)) {
                Log2.LogCritical("Ignoring as viewing replay.");

                return;
            }

            this._Replay?.EndHand(in pVars, pPNum, pTrump, pCardIndexes);
            this.InvalidateSteps();
        }

        internal void ApplyToGame(in GameTypes.GameVariables vars) {
            if (this.ShouldIgnore(in vars)) {
                Log2.LogCritical("Ignoring as viewing replay.");

                return;
            }

            this._Replay?.FinishGame(in vars);
            this.InvalidateSteps();
        }

        /// <summary>Test if a change from the game must be ignored.</summary>
        private bool ShouldIgnore(in GameTypes.GameVariables pVars) {
            return this.rViewingReplay || pVars.Header.Mode == 4;
        }

        /// <summary>Get _Replay.</summary>
        internal Round2 GetGame() {
            if (this._Replay == null) {
                Log2.LogNoteR();

                return null;
            }

            return this._Replay;
        }

        /// <summary>Get current round.</summary>
        private Round3 CurrentRound() {
            if (this._Replay == null) {
                Log2.LogNoteR();

                return null;
            }

            return this._Replay.GetCurrentRound(true);
        }

        /// <summary>Get the number of steps.</summary>
        private int GetNumSteps() {
            if (this._Replay == null) {
                Log2.LogNoteR();

                return 0;
            }

            return this._Replay.GetTotalScore();
        }

        /// <summary>Setup rSteps.</summary>
        private bool SetupSteps() {
            if (this.rSteps != null) {
                return true;
            }

            this.rSteps = new ReplayStep[this.GetNumSteps()];

            if (this.rSteps.Length == 0) {
                Log2.LogStep("No steps.");

                this.rSteps = null;

                return false;
            }

            int i = 0, pHandNum = 0;

            StepKind lWhatStep = StepKind.Begin;

            sbyte lNumTricks = 0, lNumCards = 0;

            for (; i < this.rSteps.Length; i++) {
                ref ReplayStep lStep = ref this.rSteps[i];

                lStep.Round = pHandNum;

                lStep.Kind = lWhatStep;

                lStep.Trick = lNumTricks;

                lStep.Card = lNumCards;

                if (this.rTestLevel >= 2) {
                    Log2.LogWarn($"R> Step {i} / {this.rSteps.Length}: {lStep}.");
                }

                Round3 lRound = this._Replay.FindHand(in lStep);

                if (lRound == null) {
                    Log2.LogNoteH();

                    this.rSteps = null;

                    return false;
                }

                if (lWhatStep == StepKind.Begin) {
                    lWhatStep = lRound.Contract == GameTypes.PassDirection.Random ? StepKind.PlayLast : StepKind.PlayFirst;
                } else if (lWhatStep == StepKind.PlayFirst) {
                    lWhatStep = StepKind.PlaySecond;
                } else if (lWhatStep == StepKind.PlaySecond) {
                    lWhatStep = StepKind.PlayThird;
                } else if (lWhatStep == StepKind.PlayThird) {
                    lWhatStep = StepKind.PlayLast;
                } else if (lWhatStep == StepKind.PlayLast) {
                    lNumCards++;

                    if (lNumCards >= this._Replay.NumPlayers || i == this.rSteps.Length - 1) {
                        bool lFinishedTricks = false;

                        if (lNumCards >= this._Replay.NumPlayers) {
                            lNumCards = 0;

                            lNumTricks++;

                            lFinishedTricks = true;
                        }

                        if (lNumTricks >= lRound.Tricks.Count || i == this.rSteps.Length - 1) {
                            if (lFinishedTricks && lNumTricks >= lRound.Tricks.Count) {
                                if (i < this.rSteps.Length - 2) {
                                    i++;

                                    ref ReplayStep lStepNewSP = ref this.rSteps[i];

                                    lStepNewSP.Round = pHandNum;

                                    lStepNewSP.Kind = StepKind.WinPiles;

                                    lStepNewSP.Trick = (sbyte)(lNumTricks - 1);

                                    lStepNewSP.Card = this._Replay.NumPlayers;

                                    if (this.rTestLevel >= 1) {
                                        Log2.LogWarn($"R> Step {i}: {lStepNewSP} (WinPiles).");
                                    }
                                }

                                if (i < this.rSteps.Length - 1) {
                                    i++;

                                    ref ReplayStep lStepNewSP = ref this.rSteps[i];

                                    lStepNewSP.Round = pHandNum;

                                    lStepNewSP.Kind = StepKind.ScorePiles;

                                    lStepNewSP.Trick = (sbyte)(lNumTricks - 1);

                                    lStepNewSP.Card = this._Replay.NumPlayers;

                                    if (this.rTestLevel >= 1) {
                                        Log2.LogWarn($"R> Step {i}: {lStepNewSP} (ScorePiles).");
                                    }
                                }
                            } // if (FinishedTricks && NumTricks >= lRound.Tricks.Count).
                              // else: Nothing needs to be done.

                            lWhatStep = StepKind.Begin;

                            lNumTricks = 0;

                            pHandNum++;

                            if (pHandNum >= this._Replay.Hands.Count || (pHandNum == this._Replay.Hands.Count - 1 && this._Replay.Hands[this._Replay.Hands.Count - 1].StartingHands == null) || i == this.rSteps.Length - 1 || (i == this.rSteps.Length - 2 && this._Replay.IsComplete)) {
                                if (i < this.rSteps.Length - 2 || (!this._Replay.IsComplete && i < this.rSteps.Length - 1)) {
                                    Log2.LogStep($"Step end problem (CS: {i}, SL: {this.rSteps.Length}, GF: {BoolFormatter.ToStr(this._Replay.IsComplete)}).");

                                    this.rSteps = null;

                                    return false;
                                }

                                if (i == this.rSteps.Length - 2 && this._Replay.IsComplete == true) {
                                    i++;

                                    ref ReplayStep lStepNewSP = ref this.rSteps[i];

                                    lStepNewSP.Round = pHandNum - 1;

                                    lStepNewSP.Kind = StepKind.GameOver;

                                    lStepNewSP.Trick = (sbyte)(ListUtil.SafeCount(lRound.Tricks, false) - 1);

                                    lStepNewSP.Card = this._Replay.NumPlayers;

                                    if (this.rTestLevel >= 1) {
                                        Log2.LogWarn($"R> Step {i}: {lStepNewSP} (GameOver).");
                                    }
                                } else {
                                    if (this._Replay.IsComplete == true) {
                                        Log2.LogStep("Not enough steps for GameOver step.");
                                    }
                                }

                                this.rStepNum = this.rSteps.Length - 1;

                                return true;
                            }
                        }
                    } // if (FinishedTricks || i == this.rSteps.Length - 1).
                      // else: Nothing needs to be done.
                } // else if what == Cards.
            }

            Log2.LogStep($"Did not reach end ({this.rSteps.Last()}).");

            this.rSteps = null;

            return false;
        }

        /// <summary>Go to first step, if needed.</summary>
        public bool GoToStart(ref GameTypes.GameVariables pVars) {
            return this.MoveStep(ref pVars, -3);
        }

        /// <summary>Go to previous round, if needed.</summary>
        public bool StepBackward(ref GameTypes.GameVariables pVars) {
            return this.MoveStep(ref pVars, -2);
        }

        /// <summary>Go to previous step, if needed.</summary>
        public bool PreviousStep(ref GameTypes.GameVariables pVars) {
            return this.MoveStep(ref pVars, -1);
        }

        /// <summary>Go to next step, if needed.</summary>
        public bool NextStep(ref GameTypes.GameVariables pVars) {
            return this.MoveStep(ref pVars, 1);
        }

        /// <summary>Go to next round, if needed.</summary>
        public bool NextRound(ref GameTypes.GameVariables pVars) {
            return this.MoveStep(ref pVars, 2);
        }

        /// <summary>Go to last step, if needed.</summary>
        public bool GoToEnd(ref GameTypes.GameVariables pVars) {
            return this.MoveStep(ref pVars, 3);
        }

        /// <summary>Re-do current step, if needed.</summary>
        public bool Refresh(ref GameTypes.GameVariables pVars) {
            return this.MoveStep(ref pVars, 0);
        }

        /// <summary>Get number of steps.</summary>
        public int StepCount() {
            if (this.rSteps == null) {
                return 0;
            }

            return this.rSteps.Length;
        }

        /// <summary>Get step num.</summary>
        public int CurrentStepIndex() {
            if (this.rSteps == null) {
                return 0;
            }

            return this.rStepNum;
        }

        /// <summary>Move to pStepNum, if needed.</summary>
        public bool GoToStep(ref GameTypes.GameVariables pVars, int pStepNum) {
            if (this.rSteps == null) {
                Log2.LogNoteR();

                return false;
            }

            if (pStepNum < 0) {
                Log2.LogNoteD();

                return false;
            }

            if (pStepNum >= this.rSteps.Length) {
                Log2.LogStep($"Bad value {pStepNum} ({this.rSteps.Length}).");

                return false;
            }

            this.rStepNum = pStepNum;

            return this.MoveStep(ref pVars, 0);
        }

        public ReplayStep? GetCurrentStep() {
            if (ArrayUtil.IsEmpty(this.rSteps, false)) {
                return null;
            }

            if (this.rStepNum < 0) {
                return this.rSteps[0];
            }

            if (this.rStepNum >= this.rSteps.Length) {
                return this.rSteps[this.rSteps.Length - 1];
            }

            return this.rSteps[this.rStepNum];
        }

        /// <summary>Set the annotation for the current step.  Empty name and text remove it.</summary>
        public bool SetAnnotation(string pName, string pPos = null) {
            CurrentStepMatcher lStep = new CurrentStepMatcher() {
                Current = this.GetCurrentStep(),
            };

            if (lStep.Current == null) {
                return false;
            }

            if (this.rCardPositions == null) {
                this.rCardPositions = new List<Annotation>();
            }

            Annotation lCardPos = this.rCardPositions.Where(lStep.MatchesCurrent).FirstOrDefault();

            if (lCardPos == null) {
                if (StringUtil.IsEmpty(pName) && StringUtil.IsEmpty(pPos)) {
                    return true;
                }

                this.rCardPositions.Add(new Annotation { Step = lStep.Current.Value, Title = pName, Text = pPos });

                this.rCardPositions.Sort((pFirst, pSecond) => {
                    if (pFirst.Step.Round == pSecond.Step.Round) {
                        if (pFirst.Step.Trick == pSecond.Step.Trick) {
                            return pFirst.Step.Card.CompareTo(pSecond.Step.Card);
                        }

                        return pFirst.Step.Trick.CompareTo(pSecond.Step.Trick);
                    }

                    return pFirst.Step.Round.CompareTo(pSecond.Step.Round);
                });
            } else {
                if (StringUtil.IsEmpty(pName) && StringUtil.IsEmpty(pPos)) {
                    this.rCardPositions.Remove(lCardPos);

                    if (ListUtil.IsEmpty(this.rCardPositions)) {
                        this.rCardPositions = null;
                    }

                    return true;
                }

                lCardPos.Title = pName;

                lCardPos.Text = pPos;
            }

            return true;
        }

        public Annotation FindAnnotation() {
            PositionMatcher lStep = new PositionMatcher();

            if (this.rCardPositions == null) {
                return null;
            }

            lStep.Position = this.GetCurrentStep();

            if (lStep.Position == null) {
                return null;
            }

            return this.rCardPositions.Where(lStep.MatchesPosition).FirstOrDefault();
        }

        public Annotation FindAnnotationAt(int pStepNum) {
            IndexMatcher lStep = new IndexMatcher {
                Owner = this,
                Index = pStepNum
            };

            if (this.rCardPositions == null) {
                return null;
            }

            if (!ArrayUtil.IsValidIndex(this.rSteps, lStep.Index, true, true)) {
                return null;
            }

            return this.rCardPositions.Where(lStep.MatchesIndex).FirstOrDefault();
        }

        #endregion

        #region Implementation Of Interface

        /// <summary>Move game.  0/-2/2/-1/1/-3/3: Current/Previous Round/Next Round/Previous Action/Next Action/First/Last Action.</summary>
        private bool MoveStep(ref GameTypes.GameVariables pVars, sbyte pStepNum) {
            if (this.IsGameReady(true) == false) {
                return false;
            }

            if (this.SetupSteps() == false) {
                return false;
            }

            if (pStepNum == -3) { // return start.
                if (this.rStepNum > 0) {
                    this.rStepNum = 0;
                } else {
                    Log2.LogCritical("Already at start.");
                }
            } else if (pStepNum == -2) { // previous round.
                if (ArrayUtil.IsValidIndex(this.rSteps, this.rStepNum, false, true)) {
                    ReplayStep cs = this.rSteps[this.rStepNum];

                    int? PrevRound;

                    bool found;

                    if (cs.Kind >= StepKind.PlayLast) {
                        PrevRound = cs.Round;

                        found = false;
                    } else {
                        PrevRound = cs.Round - 1;

                        found = true;
                    }

                    if (PrevRound < 0) {
                        return this.MoveStep(ref pVars, -3);
                    }

                    while (this.rStepNum > 0) { // <, not <=.
                        cs = this.rSteps[this.rStepNum];

                        if (cs.Round == PrevRound && ((found == true && cs.Kind == StepKind.ScorePiles) || (found == false && cs.Kind <= StepKind.PlaySecond))) {
                            break;
                        }

                        this.rStepNum--;
                    }
                }
            } else if (pStepNum == -1) { // prev step.
                if (this.rStepNum > 0) {
                    this.rStepNum--;
                } else {
                    Log2.LogCritical("Already at first step.");
                }
            } else if (pStepNum == 1) { // next step.
                if (this.rStepNum < this.rSteps.Length - 1) {
                    this.rStepNum++;
                } else {
                    Log2.LogCritical("Already at last step.");
                }
            } else if (pStepNum == 2) { // next round.
                if (ArrayUtil.IsValidIndex(this.rSteps, this.rStepNum, false, true)) {
                    ReplayStep cs = this.rSteps[this.rStepNum];

                    int? NextRound;

                    bool found;

                    if (cs.Kind < StepKind.ScorePiles) {
                        NextRound = cs.Round;

                        found = true;
                    } else {
                        NextRound = cs.Round + 1;

                        found = false;
                    }

                    if (NextRound >= ListUtil.SafeCount(this._Replay.Hands, false)) {
                        return this.MoveStep(ref pVars, 3);
                    }

                    while (this.rStepNum < this.rSteps.Length - 1) { // <, not <=.
                        cs = this.rSteps[this.rStepNum];

                        if (cs.Round == NextRound && ((found == true && cs.Kind == StepKind.ScorePiles) || (found == false && cs.Kind <= StepKind.PlaySecond))) {
                            break;
                        }

                        this.rStepNum++;
                    }
                }
            } else if (pStepNum == 3) // skip to end.
              {
                if (this.rStepNum < this.rSteps.Length - 1) {
                    this.rStepNum = this.rSteps.Length - 1;
                } else {
                    Log2.LogCritical("Already at end");
                }
            }

            if (this.ApplyCurrentStep(ref pVars) == false) {
                return false;
            }

            return true;
        }

        /// <summary>Set rOnSetActionNum.</summary>
        public void SetStepChanged(StepChangedHandler onSetActNum) {
            this.rOnSetActionNum = onSetActNum;
        }

        /// <summary>Replay: State needs updated.</summary>
        private void InvalidateSteps() {
            if (this.rViewingReplay) {
                Log2.LogNoteH();

                return;
            }

            this.rSteps = null;
        }

        /// <summary>Fill pVars from this.rStepNum.  Have a playing replay, and a normal game.</summary>
        private bool ApplyCurrentStep(ref GameTypes.GameVariables pVars) {
            if (!this.IsGameReady(true)) {
                return false;
            }

            if (this.rSteps == null) {
                Log2.LogNoteH();

                return false;
            }

            ref ReplayStep CurStep = ref this.rSteps[this.rStepNum];

            if (this.rTestLevel > 0) {
                Log2.LogWarn($"R: Step {this.rStepNum} of {this.rSteps.Length}: {CurStep}.");
            }

            this.rViewingReplay = true;

            sbyte br = pVars.Header.Mode;

            GameTypes.GameVariables lNewVars = new();

            lNewVars.Initialize();

            if (!this._Replay.ApplyStep(ref lNewVars, in CurStep)) {
                return false;
            }

            pVars = lNewVars; // Use new;

            pVars.CopyFrom(in lNewVars); // But update Camt, etc.;

            pVars.ReplayCount = 1; // Force first window.

            pVars.Header.Mode = br;

            this.rOnSetActionNum?.Invoke(CurStep.Round, ListUtil.SafeCount(this._Replay.Hands, false));

            return true;
        }

        /// <summary>Stop viewing replay.</summary>
        public void StopViewing(bool pKeepChanges) {
            if (!this.rViewingReplay) {
                Log2.LogCritical("Not viewing replay.");

                return;
            }

            if (this.rTestLevel > 0) {
                Log2.LogWarn("R: Stopping viewing.");
            }

            if (pKeepChanges) {
                if (this._Replay != null && this.rSteps != null && this.rStepNum >= 0 && this.rStepNum < this.rSteps.Length) {
                    ReplayStep CurStep = this.rSteps[this.rStepNum];

                    Round3 lRound;

                    Trick lTrick;

                    if (ListUtil.HasItems(this._Replay.Hands) && CurStep.Round >= 0 && CurStep.Round < this._Replay.Hands.Count - 1) {
                        for (int i = this._Replay.Hands.Count - 1; i >= CurStep.Round + 1; i--) {
                            this._Replay.Hands.RemoveAt(i);
                        }

                        if (this.rTestLevel > 0) {
                            Log2.LogWarn($"R: Removing hands after {CurStep.Round}.");
                        }
                    }

                    lRound = this._Replay.GetCurrentRound(true);

                    if (lRound != null && ListUtil.HasItems(lRound.Tricks) && CurStep.Trick >= 0 && CurStep.Trick < lRound.Tricks.Count - 1) {
                        for (int j = lRound.Tricks.Count - 1; j >= CurStep.Trick + 1; j--) {
                            lRound.Tricks.RemoveAt(j);
                        }

                        if (this.rTestLevel > 0) {
                            Log2.LogWarn($"R: Removing tricks after {CurStep.Trick}.");
                        }
                    }

                    lTrick = lRound?.CurrentTrick();

                    if (lTrick != null) {
                        int lNumCards = lTrick.CardCount();

                        if (lNumCards > 0 && CurStep.Card >= 0 && CurStep.Card < lNumCards - 1) {
                            for (int i = lNumCards - 1; i >= CurStep.Card + 1; i--) {
                                lTrick.Cards.RemoveAt(i, true);
                            }

                            if (this.rTestLevel > 0) {
                                Log2.LogWarn($"R: Removing cards after {CurStep.Card}.");
                            }
                        } // else: set manually.

                        if (CurStep.Card < this._Replay.NumPlayers) {
                            lTrick.Winner = -1;
                        } // else: All.
                    } // else: Nothing is needed.

                    if (CurStep.Kind == StepKind.PlayFirst || CurStep.Kind == StepKind.PlaySecond || CurStep.Kind == StepKind.PlayThird) {
                        lRound?.ClearTricks(CurStep.Kind == StepKind.PlayThird);
                    }
                } // else: Nothing is needed.

                if (this.rStepNum < ArrayUtil.SafeLength(this.rSteps, false) - 1) // We don't do this for the last step.
                {
                    this._Replay.IsComplete = false;
                }
            } // else: Nothing needs to be done.

            this.rViewingReplay = false;

            this.rSteps = null;
        }
        #endregion // Implementation Of Interface

        #region IO

        /// <summary>Create the data to save.</summary>
        public ReplaySave CreateSaveState() {
            return new ReplaySave {
                Version = ReplaySave.cVersion,

                Game = new Round2(this._Replay, this, false),

                Annotations = this.rCardPositions // May be null.
            };
        }

        /// <summary>Load saved data.</summary>
        public bool LoadSaveState(ReplaySave pIn) {
            if (pIn == null) {
                Log2.LogNoteD();

                return false;
            }

            if (pIn.Version != ReplaySave.cVersion) {
                Log2.LogStep("Bad version: " + pIn.Version);

                return false;
            }

            if (pIn.Game == null) {
                Log2.LogNoteC();

                return false;
            }

            try {
                this._Replay = new Round2(pIn.Game, this, false);
            } catch (Exception lEx) {
                Log2.LogException(lEx, null);

                return false;
            }

            this.rCardPositions = null;

            if (pIn.Annotations != null) {
                this.rCardPositions = new List<Annotation>();

                foreach (Annotation lCardPos in pIn.Annotations) {
                    this.rCardPositions.Add(lCardPos);
                }
            } // else: Nothing needs to be done.

            return true;
        }

        /// <summary>A step in the current hand's replay.</summary>
        [ProtoContract]
        public struct ReplayStep {
            /// <summary>Current round.</summary>
            [ProtoMember(1)]
            public int Round;

            /// <summary>What step is this?</summary>
            [ProtoMember(2)]
            public StepKind Kind;

            /// <summary>Current Trick.</summary>
            [ProtoMember(3)]
            public sbyte Trick;

            /// <summary>Current Card.</summary>
            [ProtoMember(4)]
            public sbyte Card;

            internal string Label;

            /// <summary>Convert to network order.</summary>
            internal void ConvertForward() {
                this.Round = NetworkMessages.ToNetworkOrder(this.Round);
            }

            /// <summary>Convert to host order.</summary>
            internal void ConvertBack() {
                this.Round = NetworkMessages.ToHostOrder(this.Round);
            }

            /// <summary>Test same.  Not used for .Equals(,);</summary>
            public bool Matches(ReplayStep pStep) {
                if (this.Round == pStep.Round && this.Kind == pStep.Kind && this.Trick == pStep.Trick && this.Card == pStep.Card) {
                    return true;
                }

                return false;
            }

            /// <summary>.ToString().</summary>
            public override string ToString() {
                return $"H: {this.Round}, S: {this.Kind}, T: {this.Trick}, C: {this.Card}";
            }
        } // public struct ReplayStep.

        /// <summary>Data for IO.</summary>
        [ProtoContract]
        public class ReplaySave {
            /// <summary>Current version of this class.</summary>
            public const int cVersion = 1000;

            /// <summary>Version of this class.</summary>
            [ProtoMember(1)]
            public int Version;

            /// <summary>Our replay.</summary>
            [ProtoMember(2)]
            public Round2 Game;

            [ProtoMember(3)]
            public string[] Names;

            [ProtoMember(4)]
            public GameData.CellGrid Options;

            [ProtoMember(5)]
            public List<Annotation> Annotations;

            /// <summary>Convert to network order.</summary>
            public void ConvertForwardAll() {
                this.Version = NetworkMessages.ToNetworkOrder(this.Version);

                this.Game?.Bind();

                if (this.Annotations != null) {
                    for (int i = 0; i < this.Annotations.Count; i++) {
                        this.Annotations[i].Step.ConvertForward();
                    }
                }
            }

            /// <summary>Convert to host order.</summary>
            public void ConvertBackAll() {
                this.Version = NetworkMessages.ToHostOrder(this.Version);

                this.Game?.Unbind();

                if (this.Annotations != null) {
                    for (int i = 0; i < this.Annotations.Count; i++) {
                        this.Annotations[i].Step.ConvertBack();
                    }
                }
            }
        } // public class ReplaySave.

        /// <summary>Card position.</summary>
        [ProtoContract]
        public class Annotation {
            /// <summary>Current step.</summary>
            [ProtoMember(1)]
            public ReplayStep Step;

            /// <summary>Name.  null for reset/out of use.</summary>
            [ProtoMember(2)]
            public string Title;

            /// <summary>Position text for display.</summary>
            [ProtoMember(3)]
            public string Text;
        } // public class Annotation.
        #endregion // IO.
        #region Implementation

        private struct CurrentStepMatcher {
            /// <summary>Current step.</summary>
            public ReplayStep? Current;

            /// <summary>.Where().</summary>
            public bool MatchesCurrent(Annotation pCardPos) {
                if (pCardPos == null) {
                    return false;
                }

                return pCardPos.Step.Matches(this.Current.Value);
            }
        }

        private struct PositionMatcher {
            /// <summary>Current step.</summary>
            public ReplayStep? Position;

            /// <summary>.Where().</summary>
            public bool MatchesPosition(Annotation pCardPos) {
                return pCardPos.Step.Matches(this.Position.Value);
            }
        }

        private struct IndexMatcher {
            public ReplayController Owner;

            public int Index;

            /// <summary>.Where().</summary>
            public bool MatchesIndex(Annotation pCardPos) {
                return pCardPos.Step.Matches(this.Owner.rSteps[this.Index]);
            }
        }

        /// <summary>What action is this step?</summary>
        public enum StepKind : sbyte
        {
            Begin = 0,

            PlayFirst = 1,

            PlaySecond = 2,

            PlayThird = 3,

            PlayLast = 4,

            WinPiles = 5,

            ScorePiles = 6,

            GameOver = 7,
        } // public enum StepKind.

        /// <summary>Define.</summary>
        public delegate void StepChangedHandler(int pCurHand, int pHandCount);
        #endregion // Implementation.
    } // public class ReplayController.
} // namespace App.Cameras.
