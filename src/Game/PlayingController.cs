/*
 * Runs the client side of trick play in one hearts round. Tick moves through three nested state
 * enums kept in the playing variables obtained from the game context, and while playing or ending
 * a round it hands control to UpdateRound or UpdateRoundEnd. Local input goes through
 * UpdateStateMachine and PlayHoveredCard, which check each card with IsLegalPlay; PlaySelectedCard
 * then records the card, sends it to the server and starts its move to the play pile.
 * HandlePlayCardRequest compares server play requests with local round counts and hands, then
 * resyncs, rolls back or re-prompts. Card animations chain by passing a callback to the card
 * animator, as CollectTrick, CollectPlayerCard and DealNextCard do.
 */
using System;
using System.Collections.Generic;
using CardsCore;
using Utilities;
using App.Widgets;

namespace Game
{
    /// <summary>
    /// Class that handles a round of play of hearts.
    /// </summary>
    public partial class PlayingController
    {
        #region Types
        
        /// <summary>
        /// Top-level phase of play. HandleShootTypeRequest compares these values with &lt; and ==,
        /// so the numeric order matters: Init leads to Playing, then RoundEnding, then Finished.
        /// </summary>
        public enum PlayingPhase
        {
            Unset = 0,
            Init = 1,
            StartingRound = 2,
            Playing = 3,
            RoundEnding = 4,
            Finished = 5,
        }
        
        /// <summary>
        /// Sub-phase within a trick. HandlePlayCardRequest tests RoundState &gt; AwaitingCard, so
        /// the numeric values must stay in this order; for example CardPlayed (10) counts as past
        /// AwaitingCard (9).
        /// </summary>
        public enum RoundPhase
        {
            Unset = 0,
            Starting = 1,
            Idle = 2,
            Dealing = 3,
            Passing = 4,
            Trick = 5,
            Sweeping = 6,
            Scoring = 7,
            Finishing = 8,
            AwaitingCard = 9,
            CardPlayed = 10,
            Resolving = 11,
            Waiting = 12,
            Settling = 13,
            AwaitingHumanCard = 14,
            Ended = 15,
        }
        
        /// <summary>
        /// Sub-phase of round ending. HandleShootTypeRequest accepts a shoot-type request only at
        /// ShootTypeSent (11) or later, so this order also matters.
        /// </summary>
        public enum EndRoundPhase
        {
            None = 0,
            Scoring = 1,
            Tallying = 2,
            Settled = 3,
            Waiting = 4,
            Summary = 5,
            Bidding = 6,
            Reveal = 7,
            Collect = 8,
            Sweep = 9,
            Pause = 10,
            ShootTypeSent = 11,
            Dealing = 12,
            Continue = 13,
            AwaitingNext = 14,
            Confirmed = 15,
            Ready = 16,
            Finish = 17,
            GameOver = 18,
        }
        #endregion
        
        /// <summary>
        /// Seconds a local player may hold the turn before CheckPlayTimeout reports that they must
        /// play; which limit applies depends on whether the lobby host is competitive or casual.
        /// </summary>
        private const double CompetitivePlayTimeoutSec = 20d;
        private const double CasualPlayTimeoutSec = 50d;
        
        private readonly GameOptions gameOptions;
        private readonly HeartsGame game;
        private readonly DisplayProfile displayProfile;
        /// <summary>
        /// Card animator. G(seat) tells whether a seat is busy animating, and every call that moves
        /// cards first goes through A(seat).
        /// </summary>
        private readonly Cards cards;
        private readonly GameContext context;
        private readonly Logger2 log;
        
        //Round State Vars
        private GameContext.PlayingVars playingVars;
        /// <summary>
        /// Holds the local hovered card index in HoverCard, which is -1 when nothing is hovered.
        /// Playing code reads and clears it.
        /// </summary>
        private GameContext.PassingVars passingVars;
        private GameTypes.RoundState lastRoundState;
        
        // Animation times
        private float winningToCenterMinSec;
        /// <summary>
        /// Min/max pairs in seconds, each passed together to TimeUtil.A whenever a duration is
        /// needed. ResetTimings sets them only when a user is present.
        /// </summary>
        private float winningToCenterMaxSec;
        private float restartAfterWinMinSec;
        private float restartAfterWinMaxSec;
        private float selectCardMinSec;
        private float selectCardMaxSec;
        private double scoreMoveMsPerUnitMax;
        private float scoreMoveMinSec;
        private double showWinner1Sec;
        private double showWinner2Sec;
        private float flipFirstCardSec;
        private float flipNextCardMinSec;
        private float flipNextCardMaxSec;
        private float postCardMinWaitSec;
        private float postCardMaxWaitSec;
        private float dealerCardMovementMinSec;
        private float dealerCardMovementMaxSec;
        private float collectCardMovementMinSec;
        private float collectCardMovementMaxSec;
        private float scoreCardMovementSec;
        private float playAgainMovementSec;
        
        /// <summary>
        /// Timers for each seat, indexed by player number. ResetDelays writes indexes up to
        /// LocalNumPlayers - 1, so a round can have at most five players.
        /// </summary>
        private readonly double[] lookingDelay = new double[5];
        private readonly double[] lookingDuration = new double[5];
        private readonly double[] scanningStart = new double[5];
        private readonly double[] scanningStop = new double[5];
        /// <summary>
        /// splitHandInstant and collectScanning hold durations, while postEndHandDelay and
        /// postRoundDelay hold absolute times on the displayProfile.Time clock. ResetDelays(-1)
        /// sets all four.
        /// </summary>
        private double splitHandInstant;
        private double collectScanning;
        private double postEndHandDelay;
        private double postRoundDelay;
        /// <summary>
        /// Time the current turn clock started. A value of 0 means the clock was reset, and the
        /// next unforced CheckPlayTimeout call restarts it from the current time.
        /// </summary>
        private double lastPlayedTime;
        /// <summary>
        /// Index of a hand card queued for a delayed touch play, or -1 when none is queued.
        /// delayedPlayTime is the absolute time at which it becomes due.
        /// </summary>
        private sbyte delayedPlayCard;
        private double delayedPlayTime;     //For delayed play
        /// <summary>
        /// Counts play requests for the local seat that arrive while another seat is the current
        /// player. The second such request triggers a resync and sets the counter back to 0.
        /// </summary>
        private sbyte handSyncWarnings;      //For hand sync issues time
        private DateTime? lastLogTime;  //Last time log message sent
        private readonly DateTime?[] lookingLogTimes = new DateTime?[5];    //Looking Log

        /// <summary>
        /// Needs a context whose main variables already hold PlayingVars and PassingVars, because
        /// LoadPlayingVars reads both before any round state is set.
        /// </summary>
        public PlayingController(GameContext g)
        {
            log = new Logger2(g.agY.e() + "H:Play", new Logger2.LogSink(g.agY.A().A), "Playing::", 0, false);
            
            //Link to game mode
            context = g;

            game = context.B();
            cards = game.GetCards();
            displayProfile = game.GetProgram();
            
            gameOptions = context.aHB;
            log.B(gameOptions!=null, "");
            
            this.LoadPlayingVars();
            this.ResetTimings();
            
            //Init delay vars
            for (int i=0; i < 5; i++)
            {
                // A zero time lies in the past, so no seat starts with a pending look or scan.
                lookingDelay[i] = 0; //No delay
                lookingDuration[i] = 0; //Past
                scanningStart[i] = 0; //Past
                scanningStop[i] = 0; //Past
            }
            splitHandInstant = 0;  //No delay
            collectScanning = 0;  //No delay
            postEndHandDelay = 0;
            postRoundDelay = 0;
            lastPlayedTime = 0;
            // -1 means no delayed touch play is queued.
            delayedPlayCard = -1;
            delayedPlayTime = 0;
            handSyncWarnings = 0;
        }

        /// <summary>
        /// Link to overall game vars
        /// </summary>
        internal void LoadPlayingVars()
        {
            // Keeps references to the context's current objects. It must run again whenever the
            // context replaces them; otherwise this controller would go on writing to the old
            // objects.
            playingVars = context.c().PlayingVars;
            passingVars = context.c().PassingVars;
        }
        
        /// <summary>
        /// Init the animation times from settings
        /// </summary>
        public void ResetTimings()
        {
            // With no user, all timings keep their earlier values, which are 0 on first
            // construction.
            if(!game.HasUser())
                return;
            
            winningToCenterMinSec = 0.2f;
            winningToCenterMaxSec = 1.5f;
            restartAfterWinMinSec = 0.7f;
            restartAfterWinMaxSec = 1.2f;
            selectCardMinSec = 0.1f;
            selectCardMaxSec = 0.3f;
            // Named in milliseconds, unlike the other timings, which are in seconds.
            scoreMoveMsPerUnitMax =  10f;
            scoreMoveMinSec = 0.5f;
            showWinner1Sec = 2f;
            showWinner2Sec = 3f;
            flipFirstCardSec = 0.3f;
            flipNextCardMinSec = 2f;
            flipNextCardMaxSec = 3f;
            postCardMinWaitSec = 1.0f;
            postCardMaxWaitSec = 1.5f;
            dealerCardMovementMinSec = 0.8f;
            dealerCardMovementMaxSec = 1.8f;
            collectCardMovementMinSec = 0.6f;
            collectCardMovementMaxSec = 1.2f;
            scoreCardMovementSec = 2.2f;
            playAgainMovementSec = 2f;
        }

        /// <summary>
        /// Called once the server has set up all the cards.
        /// </summary>
        /// <param name="g">Whether to use the animation at all</param>
        public void InitializePlaying(bool g)
        {
            // Taken by ref so the checks and copies below read the context's live game variables.
            ref GameTypes.GameVariables h = ref context.e();
            
            // Stops early when the game variables report they are not set up; the playing state is
            // then left untouched.
            if (!h.IsSetUp(true))
                return;
            
            this.LogDebug("Init.", 1);
            
            //INIT
            context.c().PlayingVars = new GameContext.PlayingVars();
            // The line above replaces the context's PlayingVars with a fresh object, so the cached
            // reference has to be fetched again before it is filled.
            this.LoadPlayingVars();
            this.ResetTimings();
            
            // Copies the round position from the server-fed game variables into the local copies
            // that Tick and the legality checks read.
            playingVars.LocalNumPlayers = h.NumPlayers;
            playingVars.LocalNumRounds = h.RoundState.NumRounds;
            playingVars.LocalCurPlayer = h.RoundState.CurPlayer;
            playingVars.LocalLeader = h.RoundState.Leader;
            playingVars.LocalRoundWinner = h.RoundState.RoundWinner;
            
            // The leader is the current player at the start of a round.
            if (h.RoundState.Leader >= 0 && playingVars.LocalCurPlayer != h.RoundState.Leader)
            {
                // Example: with Leader 2 and CurPlayer 0, CurPlayer becomes 2. A Leader of -1
                // leaves CurPlayer as the server sent it.
                playingVars.LocalCurPlayer = h.RoundState.Leader;
            }
            
            for (int i=0; i < playingVars.LocalNumPlayers; i++)
            {
                //Copy into game class
                GameContext.PlayingPlayerVars x = playingVars.Players[i];
                
                x.NameNew = h.Players[i].A();
                x.Type = h.Players[i].bHO;
                x.CardToPlay.A();
                // -1 means not yet known. SetLocalShootType later sets the local seat's ShootType
                // to 0 or 1.
                x.CanTakeAllTricks = -1;
                x.ShootType = -1;
            }
            
            // Starting at Init means the next Tick moves straight to Playing.
            playingVars.State = PlayingPhase.Init;
            playingVars.RoundState = RoundPhase.Starting;
            playingVars.EndRoundState = EndRoundPhase.None;
            passingVars.HoverCard = -1;
            
            // -1 resets the timers for every seat, along with the shared post-hand and post-round
            // times.
            ResetDelays(-1);
            
            //Clear any delayed card play
            delayedPlayCard = -1;
            delayedPlayTime = 0;
            
            // Forcing sets lastPlayedTime to 0, so the turn clock starts again at the next
            // unforced check.
            CheckPlayTimeout(true);
            
            handSyncWarnings = 0;
            
            context.A(-1, 0);
            
            game.GetHeartsGame().b().B();

            //Disable GUI
            context.A(false, false, false);
        }

        /// <summary>
        /// Called to start the round play
        /// </summary>
        /// <param name="g">-1 for all players</param>
        public void ResetDelays(int g)
        {
            //Initial delays
            for (int i=0; i < playingVars.LocalNumPlayers; i++)
            {
                // A negative g selects every seat; otherwise only seat g is reset. Example: g = 2
                // with four players resets index 2 alone and leaves the shared delays below as
                // they were.
                if (g < 0 || g == i)
                {
                    // The look starts now and lasts a duration from the winning-to-center range;
                    // scanStop set to now has already passed.
                    lookingDelay[i] = displayProfile.Time; //Now
                    lookingDuration[i] = TimeUtil.A(winningToCenterMinSec, winningToCenterMaxSec, false);
                    scanningStart[i] = 0;        //Not yet
                    scanningStop[i] = displayProfile.Time; //Now
                }
            }
            
            // The shared delays are recomputed only on a full reset. The two post delays are
            // absolute: for example, at Time 40 postEndHandDelay lands between 42 and 43.
            if (g < 0)
            {
                splitHandInstant = TimeUtil.A(restartAfterWinMinSec, restartAfterWinMaxSec, false);
                collectScanning = TimeUtil.A(selectCardMinSec, selectCardMaxSec, false);
                postEndHandDelay = displayProfile.Time + TimeUtil.A(flipNextCardMinSec, flipNextCardMaxSec, false);
                postRoundDelay = displayProfile.Time + TimeUtil.A(postCardMinWaitSec, postCardMaxWaitSec, false);
            }
        }
        
        /// <summary>
        /// Have we passed the end time yet?
        /// </summary>
        /// <param name="g">Time in seconds (from start of game)</param>
        /// <returns></returns>
        private bool HasTimePassed(double g)
        {
            // Inclusive test against the display clock. Example: with g = 12.0 and Time = 12.0 the
            // result is true.
            if (displayProfile.Time >= g)
                return true;
            return false;
        }

        /// <summary>
        /// Advances the round according to the current state.
        /// </summary>
        /// <returns>True if play has finished.</returns>
        public bool Tick()
        {
            // A current player outside 0..LocalNumPlayers-1 stops Tick from advancing anything; it
            // returns false, so play is not reported as finished.
            if (playingVars.LocalCurPlayer < 0 || playingVars.LocalCurPlayer >= playingVars.LocalNumPlayers)
            {
                log.i("Bad cur player " + playingVars.LocalCurPlayer + " (" + playingVars.LocalNumPlayers + ").");
                return false;
            }
            
            // At debug level 2 or above, logs the three phases and the current seat, throttled
            // through the first looking log time.
            if (context.aHi.ahp >= 2)
            {
                //Extra debug
                log.a(ref lookingLogTimes[0], 1,
                      $" PLS: {playingVars.State}   RS: {playingVars.RoundState}   ERS: {playingVars.EndRoundState}  CP: {playingVars.LocalCurPlayer}  CPT: {playingVars.Players[playingVars.LocalCurPlayer].Type} R:{playingVars.LocalNumRounds}");
            }

            // Init goes straight to Playing without going through StartingRound. Only Finished
            // returns true; Unset and any other value fall through to false.
            switch (playingVars.State)
            {
                case PlayingPhase.Init:
                {
                    SetState(PlayingPhase.Playing);
                    break;
                }
                
                case PlayingPhase.StartingRound:
                {
                    LogDebug("Starting round", 1);
                    // Passes the current player to the context before play resumes.
                    context.c(playingVars.LocalCurPlayer);
                    SetState(PlayingPhase.Playing);
                    break;
                }
                
                case PlayingPhase.Playing:
                {
                    UpdateRound();
                    
                    return false;
                }
                
                case PlayingPhase.RoundEnding:
                {
                    // Animating round end.
                    UpdateRoundEnd();
                    return false;
                }
                
                case PlayingPhase.Finished:
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Sends the shoot type of the only player who took points to the server.
        /// </summary>
        /// <returns>True if sent.</returns>
        private bool SendShootType()
        {
            // GetBurner returns -1 when no seat, or more than one seat, holds scoring cards, so a
            // shoot type is sent only when a single seat took them.
            sbyte burner = GetBurner();
            if (burner < 0)
            {
                log.i("No burner.");
                return false;
            }
            
            // Also checks that the burner index falls inside the Players array before it is used
            // as an index.
            if (playingVars?.Players == null || !ArrayUtil.A(playingVars.Players, (int)burner, false, true))
            {
                log.N(null);
                return false;
            }
            
            // Sends only for a seat that the context accepts through b; the same check guards
            // every send made through context.C.
            if (!context.b(burner))
            {
                log.i($"Cannot send shoot type as not client for burner {burner}.");
                return false;
            }
            
            // Id carries the round count, Count the burner seat, and Level that seat's ShootType,
            // which stays -1 if never set.
            ProtocolHelper.ScoreInfo msg = new ProtocolHelper.ScoreInfo()
            {
                Id = playingVars.LocalNumRounds,
                Count = burner,
                Level = playingVars.Players[burner].ShootType
            };
            // The send is null-conditional, so true is returned even when context.C yields no
            // client.
            context.C(burner)?.A<ProtocolHelper.ScoreInfo>(ProtocolHelper.MessageType.ShootType, msg);
            return true;
        }

        /// <summary>
        /// Handles an incoming message; it is always accepted.
        /// </summary>
        /// <param name="g">Sender</param>
        /// <param name="h">Message name</param>
        public bool OnMessage(sbyte g, string h, in ProtocolHelper.TurnPair msg)
        {
            return true;
        }

        /// <summary>
        /// Handle a shoot type out of the control (local player).
        /// </summary>
        /// <param name="g">The dialog result.</param>
        private void SetLocalShootType(WindowManager.DialogResult g)
        {
            // Rejects a local seat number outside the current player count before indexing
            // Players.
            if (context.LocalPlayerNum < 0 || context.LocalPlayerNum >= playingVars.LocalNumPlayers)
            {
                log.i($"Bad local player {context.LocalPlayerNum}.");
                return;
            }
            
            // The BSO dialog result maps to shoot type 0; any other result maps to 1.
            if (g == WindowManager.DialogResult.BSO)
            {
                playingVars.Players[context.LocalPlayerNum].ShootType = 0;
            }
            else
            {
                playingVars.Players[context.LocalPlayerNum].ShootType = 1;
            }
            LogDebug("Local P" + context.LocalPlayerNum + " shoot type: " + playingVars.Players[context.LocalPlayerNum].ShootType, 1);
        }

        /// <summary>
        /// Handles a play card message from the server. Reverts to server state if
        /// we had previously registered a different card play or the card is not in
        /// the player's hands.
        /// </summary>
        /// <param name="msg">A message of play instruction from server.</param>
        /// <returns>False when there is an unrecoverable error or state.</returns>
        public bool HandlePlayCardRequest(ProtocolHelper.ActionInfo msg)
        {
            // msg.Flag is the seat the server wants to play, msg.Kind the server's trick count,
            // and msg.Pile that seat's hand as the server sees it.
            ref GameTypes.GameVariables gv = ref context.e();

            if (!gv.IsSetUp(true))
                return false;

            if (msg.Flag < 0 || msg.Flag >= playingVars.LocalNumPlayers)
            {
                log.i("Bad player " + msg.Flag + ".");
                return false;
            }
            
            // Returning true marks the message as handled for now; the SetPlayerType request lets
            // the server send the request again later.
            if (!gv.IsReadyToPlay)
            {
                if (context.aHi.aho >= 1)
                    log.E("Not ready to play yet.");
                
                //Ask for this player type again, as we may have updated it
                if (context.b(context.LocalPlayerNum))
                    context.C(context.LocalPlayerNum).A(ProtocolHelper.MessageType.SetPlayerType);
                
                return true;
            }
            
            // A main state below 4 is treated like not being ready, with the same re-request and
            // the same true result.
            if ((sbyte)gv.MainState < 4)
            {
                if (context.aHi.aho >= 1)
                    log.E($"GV not in playing state yet ({gv.MainState}).");
                
                //Ask for this player type again, as we may have updated it
                if (context.b(context.LocalPlayerNum))
                    context.C(context.LocalPlayerNum).A(ProtocolHelper.MessageType.SetPlayerType);
                
                return true;
            }

            // Local play has not reached phase bMD. When the local phase is bMC, info is requested
            // and true returned; any earlier phase returns false.
            if ((int)context.c().State < (int)GameContext.GamePhase.bMD)
            {
                if (context.c().State == GameContext.GamePhase.bMC)
                {
                    //If this message is for us - we know the server wants us to pass
                    if (msg.Flag == context.LocalPlayerNum)
                    {
                        GameContext.PassingVars pv = context.c().PassingVars;
                        GameContext.PassingPlayerVars ppv = pv.Players[context.LocalPlayerNum];
                        
                        if (context.aHi.aho >= 1)
                            log.E($"We are still in passing state ({pv.State}, {ppv.PassState}).");
                        
                        // A message for the local seat that has no game client is the one case
                        // here that fails.
                        if (context.b(msg.Flag))
                            context.C(msg.Flag).A(ProtocolHelper.MessageType.RequestInfo);
                        else
                        {
                            log.i("No game client for player " + msg.Flag + ".");
                            return false;
                        }
                    }
                    else
                    {
                        //Try to sync our state as actual server is other player
                        if (context.b(context.LocalPlayerNum))
                            context.C(context.LocalPlayerNum).A(ProtocolHelper.MessageType.RequestInfo);
                    }

                    return true;
                }
                else
                {
                    if (context.aHi.aho >= 1)
                        log.E($"We are not in playing state yet ({context.c().State}).");
                
                    return false;
                }
            }

            //We know the game is in the playing state at this point on local machine.
            
            if (msg.Kind == playingVars.LocalNumRounds)
            {
                //We are on same round as server so should be same card, etc.
                GameContext.PlayingPlayerVars pv = playingVars.Players[msg.Flag];
                // Runs when local and server agree on the trick count. cg is the seat's hand group
                // bMo, which is compared card for card with the server pile below.
                CardsCore.CardGroup cg = context.Board.Hands[msg.Flag].bMo;
                var isBehind = false;
                
                if (msg.Flag == context.LocalPlayerNum)
                {
                    // Only the local seat's server pile is sorted before the comparison.
                    ServerGame.SortCardGroup(msg.Pile.bHK);
                }

                //Test hand contains card of msg
                if (!cg.A(msg.Pile.bHK))
                {
                    // The local hand lacks cards the server lists for this seat.
                    log.E($"Warning: P{msg.Flag}'s hand is not the same as that from server.");
                    isBehind = true;
                }

                // A recorded card to play that the context already counts as won also means local
                // state is behind.
                if (pv.CardToPlay.a() && context.A(in pv.CardToPlay))
                {
                    log.E("Warning: Card to play has already been won.");
                    isBehind = true;
                }
                
                // On a first mismatch, context.J is called and both tests run again. Only a
                // mismatch that survives that step reverts the hand, so state that J corrects is
                // kept.
                if (isBehind)
                {
                    //Request the server has a look at our game state - maybe we did not receive correct game state correctly
                    context.J();
                    
                    //Test any behind again
                    isBehind = false;
                    
                    if (!cg.A(msg.Pile.bHK))
                    {
                        isBehind = true;
                    }

                    if (pv.CardToPlay.a() && context.A(in pv.CardToPlay))
                    {
                        isBehind = true;
                    }
                }

                if (isBehind)
                {
                    // Overwrites the hand with the server's cards, clears the recorded card and
                    // clears the seat's bMQ group.
                    log.c($"Reverting to servers hand for P{msg.Flag}");
                    //Revert a deal we did not receive
                    GameContext.A(cg, in msg.Pile.Cards, context.E(msg.Flag));
                    pv.CardToPlay.A();
                    context.Board.Hands[msg.Flag].bMQ.t();

                    // If we were at the end of a round then goto back - doing round
                    if (playingVars.State == PlayingPhase.RoundEnding && msg.Flag == context.LocalPlayerNum)
                    {
                        // Returning to Playing here lets the block below re-prompt in this same
                        // call.
                        log.c("Going back from round end to doing round.");
                        SetState(PlayingPhase.Playing);
                    }
                    
                    // If we have status of game as start of round - go ahead and prompt for a card to play.
                    if (playingVars.State == PlayingPhase.Playing)
                    {
                        // For the local seat the delays reset are those of LocalCurPlayer, not
                        // msg.Flag. For another seat, only the current player is re-prompted.
                        if (msg.Flag == context.LocalPlayerNum)
                        {
                            log.c($"Local player {context.LocalPlayerNum} needs to play.");
                            ResetDelays(playingVars.LocalCurPlayer);
                            SetRoundState(RoundPhase.AwaitingCard);
                        }
                        else if (msg.Flag == playingVars.LocalCurPlayer)
                        {
                            log.c($"Current player {msg.Flag} needs to play.");
                            ResetDelays(msg.Flag);
                            SetRoundState(RoundPhase.AwaitingCard);
                        }
                    }
                    
                    return true;
                }
                
                // Need to ask server which card we played (sync).
                if ((sbyte)pv.CardToPlay.Suit >= 0 && (sbyte)pv.CardToPlay.Rank >= 1)
                {
                    // A recorded card (suit at least 0, rank at least 1) is sent again as
                    // CardPlayed so the server matches it. With no client, flow falls to the final
                    // else and false is returned.
                    ProtocolHelper.CardPlay msgTx = new ProtocolHelper.CardPlay()
                    {
                        Seat = (sbyte) msg.Flag,
                        Turn = playingVars.LocalNumRounds,
                        Card = new CardsCore.CardBasic(pv.CardToPlay)
                    };
                    LogDebug($"Sending card played message for P{context.LocalPlayerNum} ({msgTx.Card})", 1);
                    
                    //Tell player they played a card (sync only)
                    if (context.b(msg.Flag))
                    {
                        context.C(msg.Flag).A<ProtocolHelper.CardPlay>(ProtocolHelper.MessageType.CardPlayed, msgTx);
                        return true;
                    }
                    else
                    {
                        log.i($"No game client for player {msg.Flag}.");
                    }
                }
                else
                {
                    // Example: RoundState CardPlayed (10) is past AwaitingCard (9), so the seat
                    // returns to AwaitingCard. AwaitingHumanCard (14) is left alone because it is
                    // already waiting for input.
                    if (msg.Flag == playingVars.LocalCurPlayer && playingVars.State == PlayingPhase.Playing && playingVars.RoundState > RoundPhase.AwaitingCard &&
                        playingVars.RoundState != RoundPhase.AwaitingHumanCard)
                    {
                        //We need to roll back so we can play a card again.
                        log.E($"Going back to selecting card to play state for player {msg.Flag}.");
                        SetRoundState(RoundPhase.AwaitingCard);

                        return true;
                    }
                    
                    //We need to request the server to sync us again as we won a trick and we are now losing agian for some reason
                    if (msg.Flag == context.LocalPlayerNum && playingVars.LocalCurPlayer != context.LocalPlayerNum)
                    {
                        // The first mismatch only logs. The second calls context.i and resets the
                        // counter, and both cases return false.
                        log.i($"[W{handSyncWarnings}] Server saying we need to play but current player is {playingVars.LocalCurPlayer}.");
                        handSyncWarnings++;
                        if (handSyncWarnings >= 2)
                        {
                            handSyncWarnings = 0;
                            
                            //Request the server has a look at our game state - maybe we won a trick and we did not receive correctly
                            context.i();
                        }

                        return false;
                    }

                    if (context.aHi.ahp > 0)
                        log.e($"P{msg.Flag} has not played yet.");

                    return false;
                }
            }

            // Runs when the server is one trick ahead. The one card in the local hand that is
            // missing from the server pile is taken as the card already played.
            if (playingVars.LocalNumRounds == msg.Kind - 1)
            {
                //We are on a round behind server so get card played and play
                CardsCore.CardGroup cg = context.Board.Hands[msg.Flag].bMo;
                // Example: a local hand of 5 cards matches when msg.Pile.A() gives 4. If several
                // cards are missing, the last index found is kept.
                if (cg.f() == (msg.Pile.A() + 1))
                {
                    short? cardnum = null;
                    for (short n = 0; n < cg.f(); n++)
                    {
                        if (!msg.Pile.bHK.A(cg.B(n)))
                            cardnum = n;
                    }

                    if (cardnum != null)
                    {
                        // Only while awaiting the human card does the hover move to that card; in
                        // any other state the message is only logged.
                        if (playingVars.State == PlayingPhase.Playing && playingVars.RoundState == RoundPhase.AwaitingHumanCard)
                        {
                            log.E($"Server says we already played {cardnum}.");
                            passingVars.HoverCard = (sbyte) cardnum;
                        }
                        else
                        {
                            log.i(
                                $"Not handling as local states are {playingVars.State}, {playingVars.RoundState}, {playingVars.EndRoundState}.");
                        }
                    }
                    else
                    {
                        log.i($"Could not get card played.");
                    }
                }
                else
                {
                    log.i($"We are a round behind server, but hand cards are not.");
                }
            }
            else
            {
                // Any other gap between local and server trick counts is logged and ignored.
                log.E(
                    $"Not handled as playing in round {playingVars.LocalNumRounds} not {msg.Kind}.");
            }

            return false;
        }

        /// <summary>
        /// Handle a request for shoot type
        /// </summary>
        /// <returns>False if invalid</returns>
        public bool HandleShootTypeRequest(sbyte g)
        {
            // Returns false when the context has no main variables.
            GameContext.MainVars mv = context.c();
            if (mv == null)
            {
                return false;
            }
            
            // Example: RoundEnding with Collect (8) is rejected, while RoundEnding with Ready (16)
            // is accepted and moved back to ShootTypeSent (11) so the shoot type is handled again.
            // Finished is also accepted.
            if (mv.State != GameContext.GamePhase.bMD || playingVars.State < PlayingPhase.RoundEnding ||
                (playingVars.State == PlayingPhase.RoundEnding && playingVars.EndRoundState < EndRoundPhase.ShootTypeSent))
            {
                if (context.aHi.ahp > 0)
                {
                    log.E($"Not sending shoot type as states ({mv.State}, {playingVars.State}, {playingVars.EndRoundState}).");
                }
                return false;
            }
            
            LogDebug("Server wants shoot type again.", 1);
            SetEndRoundState(EndRoundPhase.ShootTypeSent);
            
            return true;
        }

        /// <summary>
        /// Animates a card moving from the hand to the play pile.
        /// </summary>
        /// <param name="g">Player playing the card.</param>
        /// <returns>True if animation is started</returns>
        private bool AnimatePlayCard(sbyte g)
        {
            // A seat that is already animating is skipped and false returned, so a card is never
            // moved twice.
            if (cards.G((int)g))
            {
                log.i("Animation already on");
                return false;
            }
            
            GameContext.PlayingPlayerVars pv = playingVars.Players[g];
            GameContext.PlayerCardSet jg = context.Board.Hands[g];
            
            // Looks up the recorded CardToPlay in the hand. If it is missing, the code checks
            // whether bMQ already holds it, calls context.i and gives up.
            short? n = jg.bMo.A(in pv.CardToPlay, true);
            if (n == null)
            {
                log.i($"Could not find card {pv.CardToPlay} in P{g} hand");
                if (jg.bMQ.A(pv.CardToPlay))
                {
                    log.E($"Card {pv.CardToPlay} already played by player {g}.");
                }
                
                context.i();
                return false;
            }
            
            // Stores the card's hand index so that the seat's hand can be split at that point
            // during the animation.
            context.c().Players[g].SplitHandForAnimCardNum = (sbyte)n;

            jg.bMo.GroupData.Align = CardGroup.AlignType.None;
            passingVars.Players[g].RearrageHandNum = g;

            cards.A(g);
            
            float h = TimeUtil.A(dealerCardMovementMinSec, dealerCardMovementMaxSec, false);
            // Moves card n from the hand bMo to the seat's bMQ group over a time from the dealer
            // movement range.
            cards.A(jg.bMo, jg.bMQ, (sbyte)n, true, h, context.agz.a, true);
            
            context.b(false);
            
            return true;
        }

        /// <summary>
        /// Checks is a card is a point card.
        /// </summary>
        /// <param name="g">Card to test.</param>
        /// <returns>True if a point card.</returns>
        private bool IsPointCard(Card g)
        {
            // A null card logs and counts as no points.
            if (g == null)
            {
                log.i("No card.");
                return false;
            }

            //All hearts are points
            if (g.ex == Cards.Suit.Hearts)
            {
                return true;
            }
            
            // The queen of spades counts only when GetFlagX() is above 0. Example: with the flag
            // at 0 it returns false.
            if (gameOptions.GetFlagX() > 0 && g.a(Cards.Suit.Spades, Cards.Rank.Queen))
                return true;
            
            return false;
        }
        
        /// <summary>
        /// Checks is a card is a point card.
        /// </summary>
        /// <param name="tc">Card to test.</param>
        /// <returns>True if a point card.</returns>
        public bool IsHarmlessBasicCard(in CardBasic tc)
        {
            // Applies the same point test as IsPointCard to a CardBasic: true for any heart, and
            // for the queen of spades when GetFlagX() is above 0. An invalid card logs and returns
            // false.
            CardBasic g = tc;
            
            if (!g.IsValid())
            {
                log.i("Card is not set.");
                return false;
            }

            //All hearts are points
            if (tc.Suit == Cards.Suit.Hearts)
            {
                return true;
            }
            
            //Check Queen of spades
            if (gameOptions.GetFlagX() > 0)
            {
                g = tc;
                if (g.HasSuitAndRank(Cards.Suit.Spades, Cards.Rank.Queen))
                    return true;
            }
            
            return false;
        }

        /// <summary>
        /// Animates show of card(s) on play pile - just for fun
        /// </summary>
        /// <param name="g">Player playing card.</param>
        public void TriggerPlayEffects(int g)
        {
            // Needs exactly one card in the seat's bMQ group; any other count calls context.i and
            // shows no effect.
            if (context.Board.Hands[g].bMQ.GroupData.NumCards != 1)
            {
                log.i("No play pile card");
                context.i();
                return;
            }

            Card cr = context.Board.Hands[g].bMQ.Cards[0];
            
            //Hearts
            if (IsPointCard(cr))
            {
                // With GetFlagW() above 0, a point card first tries AnimatePlayCard and plays a
                // flash only when that returns false.
                if (gameOptions.GetFlagW() > 0)
                {
                    if (!AnimatePlayCard((sbyte)g))
                    {
                        context.aHC.PlayFlash(cr.O());
                    }
                }
            }
            
            //Queen of Spades
            if (cr.a(Cards.Suit.Spades, Cards.Rank.Queen))
            {
                // The queen of spades check is separate from the point check, so that card can
                // trigger both effects; the timed flash uses the pile's angle.
                context.aHC.PlayFlashTimed(cr.O(), context.Board.Hands[g].bMQ.GroupData.Angle);
            }
            
            //Jack Diamonds
            if (cr.a(Cards.Suit.Diamonds, Cards.Rank.Jack) && gameOptions.GetFlagZ() == 1)
            {
                context.aHC.PlayPulse(cr.O());
            }

            // GetFlagZ() chooses which diamond pulses: the jack at 1, the ten at 2.
            if (cr.a(Cards.Suit.Diamonds, Cards.Rank.Ten) && gameOptions.GetFlagZ() == 2)
            {
                context.aHC.PlayPulse(cr.O());
            }
        }

        /// <summary>
        /// Collect a completed trick with animation.
        /// </summary>
        private bool CollectTrick(int g)
        {
            // Without a valid round winner nothing is collected and false is returned.
            if (playingVars.LocalRoundWinner < 0 || playingVars.LocalRoundWinner >= playingVars.LocalNumPlayers)
            {
                log.i("Bad round winner: " + playingVars.LocalRoundWinner);
                return false;
            }
            
            // Walks the seats starting after the winner and wrapping round, looking for the first
            // bMQ group that holds one card. Example: with four players and winner 2 it checks 3,
            // 0, 1, 2. Setting i to the player count ends the loop.
            sbyte n = playingVars.LocalRoundWinner;
            int fromPlayer = -1;
            
            for (int i=0; i < playingVars.LocalNumPlayers; i++)
            {
                n++;
                if (n >= playingVars.LocalNumPlayers) n = 0;
                
                if (context.Board.Hands[n].bMQ.GroupData.NumCards == 1)
                {
                    fromPlayer = n;
                    i = playingVars.LocalNumPlayers;
                }
            }

            if (fromPlayer >= 0)
            {
                cards.A((sbyte)0);
                
                float h = TimeUtil.A(collectCardMovementMinSec, collectCardMovementMaxSec, false);

                // Registers SetWaitingState to run when the collection finishes. Then, in the same
                // seat order, each seat's pile card is queued to move to the winner's bMq group.
                cards.A(playingVars.LocalNumPlayers, 1, h, SetWaitingState);
                
                n = playingVars.LocalRoundWinner;
                for (sbyte i=0; i < playingVars.LocalNumPlayers; i++)
                {
                    n++;
                    if (n >= playingVars.LocalNumPlayers)
                        n = 0;
                    
                    cards.A(context.Board.Hands[n].bMQ, 0, context.Board.Hands[playingVars.LocalRoundWinner].bMq, -1, false, false);
                }
                
                cards.b(true);
                
                context.b(true);
            }
            else
            {
                // With no cards on the table, the waiting state is set straight away, without
                // animation.
                SetWaitingState(g);
            }

            return true;
        }

        /// <summary>
        /// Round has ended so do scoring, etc.
        /// </summary>
        public void SetWaitingState(int g)
        {
            // Used as the finish callback of the trick collection. It restarts every seat's delays
            // before the round end moves to Waiting.
            ResetDelays(-1);

            SetEndRoundState(EndRoundPhase.Waiting);
        }
        
        /// <summary>
        /// Animate the scores of all players.
        /// </summary>
        private void AnimateScores()
        {
            context.A(false, false, false);
            // Starts one scoring chain per seat; each chain moves that seat's scoring cards one at
            // a time.
            for (int i=0; i < playingVars.LocalNumPlayers; i++)
            {
                CollectPlayerCard(i);
            }
        }
        
        /// <summary>
        /// Animate a players score moving to their seat.
        /// </summary>
        /// <param name="player"></param>
        public void CollectPlayerCard(int player)
        {
            // Moves the first scoring card from the seat's bMq group to bMR and passes itself as
            // the finish callback, so each call moves one card. Example: a seat holding three
            // hearts takes three moves, and the fourth call finds nothing and stops.
            CardGroup cg = context.Board.Hands[player].bMq;
            for (int i=0; i < cg.GroupData.NumCards; i++)
            {
                if (ScoreCard(cg.Cards[i]) != 0)
                {
                    //Move this card to the score pile (show at player board)
                    CardGroup scoreCG = context.Board.Hands[player].bMR;
                    scoreCG.A((short)(scoreCG.GroupData.NumCards + 1));

                    cards.A(player);
                    cards.A(cg, scoreCG, i, true, scoreCardMovementSec, CollectPlayerCard, true);
                    
                    context.b(false);
                    
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the only player who has scoring cards.
        /// </summary>
        /// <returns>The player, or -1 if none or more than one.</returns>
        private sbyte GetBurner()
        {
            // Counts seats with cards in their score group bMR. When GetFlagZ() is not 0, a seat
            // whose bMR holds only one special card is not counted.
            int numPlayersWithScore = 0;
            sbyte lastPlayerWithScore = -1;
            
            for (sbyte i=0; i < playingVars.LocalNumPlayers; i++)
            {
                if (context.Board.Hands[i].bMR.GroupData.NumCards > 0)
                {
                    if (gameOptions.GetFlagZ() == 0 || context.Board.Hands[i].bMR.GroupData.NumCards > 1 || !gameOptions.IsSpecialCard(context.Board.Hands[i].bMR.Cards[0]))
                    {
                        numPlayersWithScore++;
                        lastPlayerWithScore = i;
                    }
                }
            }
            
            //If more than 1 player has score
            if (numPlayersWithScore > 1)
                return -1;
            else
                return lastPlayerWithScore;
        }
        
        /// <summary>
        /// Tests if a card scores in round.
        /// </summary>
        /// <param name="g">Card to test for score</param>
        /// <returns>The points of the card, 0 if none.</returns>
        public int ScoreCard(Card g)
        {
            if (g == null)
            {
                return 0;
            }
            
            // Points come from the same ServerGame rule the server uses, applied with the current
            // options.
            return ServerGame.GetCardPoints(gameOptions, new CardBasic(g));
        }

        /// <summary>
        /// Animates a deal.
        /// </summary>
        public void DealNextCard(int g)
        {
            ref GameTypes.GameVariables h = ref context.e();
            
            if (!h.IsSetUp(true))
                return;
            
            sbyte ng;
            
            // The dealer is stepped forward with wrap-around around the call to context.s and then
            // set back to the saved value. Example: with four players, dealer 3 becomes 0 and is
            // then restored to 3.
            ng = h.Dealer;
            
            context.A((sbyte)((h.Dealer + 1)));
            if (h.Dealer >= playingVars.LocalNumPlayers)
                context.A((sbyte)(h.Dealer - playingVars.LocalNumPlayers));

            context.s();

            context.A(ng);
            
            // Returns every seat's score pile to the board group bMr first, one seat per call,
            // with DealNextCard as the callback. Each callback repeats the whole method, including
            // the dealer step.
            for (sbyte i=0; i < playingVars.LocalNumPlayers; i++)
            {
                CardGroup cg = context.Board.Hands[i].bMR;
                if (cg.GroupData.NumCards > 0)
                {
                    cards.A(i);

                    cards.A(cg.GroupData.NumCards, cg.GroupData.NumCards, false, 0, cg, context.Board.bMr, -1, context.d(i),
                        playAgainMovementSec, DealNextCard, true);
                    
                    context.b(false);
                    
                    return;
                }
            }

            // Runs only once no score pile holds cards; it then returns the taken-trick groups bMq
            // the same way. The chain ends when both kinds of group are empty.
            for (sbyte i=0; i < playingVars.LocalNumPlayers; i++)
            {
                CardGroup cg = context.Board.Hands[i].bMq;
                if (cg.GroupData.NumCards > 0)
                {
                    cards.A(i);

                    cards.A(cg.GroupData.NumCards, cg.GroupData.NumCards, false, 0, cg, context.Board.bMr, -1, context.d(i),
                        playAgainMovementSec, DealNextCard, true);
                    
                    context.b(false);
                    
                    return;
                }
            }
        }
        
        /// <summary>
        /// Handles lead or follow suit above when hoving a card.
        /// </summary>
        /// <param name="hoverCard">Card (index) to test</param>
        /// <param name="showSounds">Show a message</param>
        /// <param name="player">Optional player override</param>
        /// <returns>True if card can be played else false.</returns>
        public bool IsLegalPlay(int hoverCard, bool showSounds, int player = -1)
        {
            // A non-negative player selects that seat's hand; any other value uses the local seat.
            CardGroup hand;
            if (player >= 0 && player <= playingVars.LocalNumPlayers)
            {
                hand = context.Board.Hands[player].bMo;
            }
            else
            {
                hand = context.Board.Hands[context.LocalPlayerNum].bMo;
            }

            if (hand == null)
            {
                return false;
            }
            
            // The hover index is checked against the hand's card array, and a null result rejects
            // the play.
            Card t = global::Utilities.ArrayUtil.a(hand.Cards, hoverCard, true, true);
            if (t == null)
            {
                return false;
            }
            
            //Test the 2C if its the first trick
            if (gameOptions.IsZeroFlag())
            {
                // When IsZeroFlag is set, the two of clubs is always legal, and a hand that still
                // holds it may play nothing else.
                if (t.a(Cards.Suit.Clubs, Cards.Rank.Two))
                    return true;
            
                if (hand.A(Cards.Suit.Clubs, Cards.Rank.Two))
                {
                    if (showSounds)
                        context.C("You must lead with the two of clubs");

                    return false;
                }
            }
            
            //Check lead or following suit rules
            if (playingVars.LocalLeader != context.LocalPlayerNum && hand.A(context.Board.Hands[playingVars.LocalLeader].bMQ.Cards[0].ex))
            {
                // A seat other than the leader that holds the suit of the leader's pile card must
                // play that suit. This reads card 0 of the leader's bMQ group, so the leader's
                // card must already be on the pile.
                if (t.ex != context.Board.Hands[playingVars.LocalLeader].bMQ.Cards[0].ex)
                {
                    //Show a warning as we cannot play and do not have to
                    if (showSounds)
                        context.C("You must follow suit.");
                    return false;
                }
            }

            //Completely disallow QoS, etc. on first trick
            if (playingVars.LocalNumRounds == 0 && gameOptions.GetFlagY() == 0)
            {
                // On the first trick with GetFlagY() at 0, a card of suit value 0 or the queen of
                // spades is refused unless every card in the hand is one of those.
                if ((sbyte) t.ex == 0 || t.a(Cards.Suit.Spades, Cards.Rank.Queen))
                {
                    bool allBad = true;
                    for (int i = 0; i < hand.GroupData.NumCards; i++)
                    {
                        if ((sbyte) hand.Cards[i].ex != 0 && !hand.Cards[i].a(Cards.Suit.Spades, Cards.Rank.Queen))
                        {
                            allBad = false;
                        }
                    }

                    if (!allBad)
                    {
                        if (showSounds)
                            context.C("Cannot lead a point card on the first trick.");
                        return false;
                    }
                }
            }
            
            //Cannot lead hearts until they are broken
            if (gameOptions.GetFlagW() > 0 && playingVars.LocalLeader == context.LocalPlayerNum && IsPointCard(t))
            {
                // Leading a point card when GetFlagW() is above 0 is allowed if the whole hand is
                // point cards, or once any seat's bMq group holds a point card. Setting j and i to
                // their limits ends both loops at the first one found.
                bool allHearts = true;
                for (int i=0; i < hand.GroupData.NumCards; i++)
                {
                    if (!IsPointCard(hand.Cards[i]))
                    {
                        allHearts = false;
                    }
                }

                if (allHearts)
                {
                    return true;
                }

                bool heartBroken = false;
                for (int i=0; i < playingVars.LocalNumPlayers; i++)
                {
                    CardGroup hcg = context.Board.Hands[i].bMq;
                    for (int j=0; j < hcg.GroupData.NumCards; j++)
                    {
                        if (IsPointCard(hcg.Cards[j]))
                        {
                            heartBroken = true;
                            j = hcg.GroupData.NumCards;
                            i = playingVars.LocalNumPlayers;
                        }
                    }
                }	
                
                if (!heartBroken)
                {
                    if (showSounds)
                        context.C("Hearts are not broken yet.");
                    
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the hovered card of the local player when it is their turn.
        /// </summary>
        /// <param name="force">True to check also on touch devices.</param>
        public void PlayHoveredCard(bool force = false)
        {
            // Does nothing while the local seat's card animation runs.
            if (cards.G((int)context.LocalPlayerNum))
                return;

            // On hybrid phones and tablets this runs only when forced, as the drag handling in
            // UpdateStateMachine does.
            if (!force && global::Utilities.DeviceDetector.IsHybridPhoneOrTablet())
                return;

            if (playingVars.State == PlayingPhase.Playing && playingVars.LocalCurPlayer == context.LocalPlayerNum &&
                playingVars.RoundState == RoundPhase.AwaitingHumanCard)
            {
                // Only checks legality; it never plays the card. A legal hover calls
                // context.C(null), and an illegal one ends with context.agz.E().
                context.agz.D();
                if (passingVars.HoverCard >= 0)
                {
                    if (this.IsLegalPlay((int) passingVars.HoverCard, true))
                    {
                        context.C(null);
                        return;
                    }
                    
                    context.agz.E();
                }
            }
        }

        // Called from input methods
        // Returns true if actioned
        public bool UpdateStateMachine(sbyte g, bool h, bool i = false)
        {
            // Only input code 0 with h true is handled; i marks presses that skip touch drag
            // handling and delayed play.
            if (!h || (int)g != 0)
            {
                return false;
            }
            
            switch (playingVars.State)
            {
                // In interactive play state
                case PlayingController.PlayingPhase.Playing:
                {
                    // On touch devices, a press while a play is queued cancels that queued card
                    // and consumes the press.
                    if (global::Utilities.DeviceDetector.IsHybridPhoneOrTablet() && delayedPlayCard >= 0)
                    {
                        //For touch screen - speed up delayed playing
                        game.RecordTime();
                            
                        delayedPlayCard = -1;
                        delayedPlayTime = 0;
                        
                        if (passingVars.HoverCard >= 0)
                        {
                            context.agz.E();
                        }

                        return true;
                    }
                    
                    if (playingVars.LocalCurPlayer == context.LocalPlayerNum)
                    {
                        game.RecordTime();

                        //Drag and drop
                        if (global::Utilities.DeviceDetector.IsHybridPhoneOrTablet() && playingVars.RoundState == RoundPhase.AwaitingHumanCard && !i)
                        {
                            // For drag input, PlayHoveredCard runs first; when gameplay mode bpP
                            // is 2 and the hover changed, the press ends there.
                            sbyte oldHC = passingVars.HoverCard;
                            this.PlayHoveredCard(true);
                            if (game.GetGameState(true).Gameplay.bpP == 2)
                            {
                                if (passingVars.HoverCard != oldHC)
                                {
                                    return true;
                                }
                            }
                        }

                        // Selecting a card that was pressed
                        if (playingVars.RoundState == RoundPhase.AwaitingHumanCard)
                        {
                            // The press is consumed even when the card is illegal. A legal card is
                            // queued to play 0.7 s later on touch devices in bpP mode 1, and
                            // played at once otherwise.
                            if (passingVars.HoverCard >= 0 && !cards.G((int) context.LocalPlayerNum))
                            {
                                bool can = this.IsLegalPlay((int) passingVars.HoverCard, true);
                                if (can)
                                {
                                    if (global::Utilities.DeviceDetector.IsHybridPhoneOrTablet() && game.GetGameState(true).Gameplay.bpP == 1 && !i)
                                    {
                                        //Delayed play card
                                        delayedPlayCard = passingVars.HoverCard;
                                        delayedPlayTime = displayProfile.Time + 0.7;
                                    }
                                    else
                                    {
                                        PlaySelectedCard();
                                    }
                                    
                                }
                                return true;
                            }
                        }
                    }

                    break;
                }
                
                case PlayingController.PlayingPhase.RoundEnding:
                {
                    // On final scoreboard animation allow player to start next round or quit.
                    if (!context.c().GameOver)
                    {
                        // Before game over, AwaitingNext or Confirmed moves to Confirmed, unless
                        // the game is loading; the press is consumed either way.
                        if (playingVars.EndRoundState == PlayingController.EndRoundPhase.AwaitingNext || playingVars.EndRoundState == PlayingController.EndRoundPhase.Confirmed)
                        {
                            if (!game.IsLoadingMode())
                            {
                                game.GetAnimator().e();
                                SetEndRoundState(PlayingController.EndRoundPhase.Confirmed);
                            }

                            return true;
                        }
                    }
                    
                    // At game over on touch devices, the same phases move to GameOver and open the
                    // main menu.
                    if (global::Utilities.DeviceDetector.IsHybridPhoneOrTablet() && context.c().GameOver)
                    {
                        if (playingVars.EndRoundState == PlayingController.EndRoundPhase.AwaitingNext || playingVars.EndRoundState == PlayingController.EndRoundPhase.Confirmed)
                        {
                            //Display scoreboard
                            SetEndRoundState(PlayingController.EndRoundPhase.GameOver);
                            game.GetMainMenu().A(true, true);
                            return true;
                        }
                    }

                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Plays the current player's hand card and sends it to the server.
        /// </summary>
        private bool PlaySelectedCard()
        {
            // Rechecks seat, phase and legality so that a delayed or repeated press cannot play
            // out of turn.
            if (context.LocalPlayerNum < 0 || playingVars.State != PlayingPhase.Playing || playingVars.LocalCurPlayer!=context.LocalPlayerNum || !this.IsLegalPlay((int)passingVars.HoverCard, true))
            {
                return false;
            }

            GameContext.PlayingPlayerVars pv = playingVars.Players[context.LocalPlayerNum];
            CardGroup xH = context.Board.Hands[context.LocalPlayerNum].bMo;
            
            if (playingVars.RoundState != RoundPhase.AwaitingHumanCard)
            {
                return false;
            }
            
            if (passingVars.HoverCard < 0)
            {
                return false;
            }
            
            if (cards.G((int)context.LocalPlayerNum))
            {
                return false;
            }

            context.C(null);
            
            //Send card played to server
            pv.CardToPlay.TrySetFrom(xH.Cards[(int) passingVars.HoverCard]);
            // CardToPlay is set before the message, which lets HandlePlayCardRequest send it again
            // later. Turn carries the local trick count.
            ProtocolHelper.CardPlay msg = new ProtocolHelper.CardPlay()
            {
                Seat = playingVars.LocalCurPlayer,
                Turn = playingVars.LocalNumRounds,
                Card = new CardsCore.CardBasic(xH.Cards[(int) passingVars.HoverCard]),
            };

            // Only the send depends on a client; the animation and state change below happen
            // either way.
            if (context.b(playingVars.LocalCurPlayer))
                context.C(playingVars.LocalCurPlayer).A<ProtocolHelper.CardPlay>(ProtocolHelper.MessageType.CardPlayed, msg);
            
            //Animate
            AnimatePlayCard(context.LocalPlayerNum);

            // CardPlayed moves RoundState past AwaitingHumanCard, so later presses fail the guard
            // above until the state returns.
            SetRoundState(RoundPhase.CardPlayed);
            context.D(context.LocalPlayerNum);
            passingVars.HoverCard = -1;

            return true;
        }
        
        /// <summary>
        /// Gets a list of players that played in the current trick before the current player.
        /// </summary>
        /// <returns>A list of players by index</returns>
        public System.Collections.Generic.List<sbyte> GetPlayersToAct()
        {
            // Null is returned when the lists are missing, the local seat is unset or there are no
            // players.
            if (playingVars == null || context.LocalPlayerNum < 0 || playingVars.LocalNumPlayers <= 0)
            {
                log.N(null);
                return null;
            }

            System.Collections.Generic.List<sbyte> list = new List<sbyte>();

            // Walks from the leader with wrap-around and stops at the current player or on
            // returning to the leader. Example: with four players, leader 1 and current 3, the
            // result is [1, 2]; when the leader is current the list is empty and null is returned.
            for (sbyte i = 0; i < playingVars.LocalNumPlayers; i++)
            {
                sbyte n = (sbyte) ((playingVars.LocalLeader + i) % playingVars.LocalNumPlayers);
                if (n == playingVars.LocalCurPlayer || (i > 0 && n == playingVars.LocalLeader))
                    break;
                list.Add(n);
            }
            if (list.Count == 0)
                return null;
            
            return list;
        }

        /// <summary>
        /// Whether a player's play is delayed.
        /// </summary>
        /// <param name="g"></param>
        /// <returns>Always false.</returns>
        public bool IsPlayerDelayed(int g)
        {
            return false;
        }

        /// <summary>
        /// Call to test if must play now. If forcing it will reset last played time.
        /// </summary>
        /// <param name="force">True to reset last played time</param>
        /// <returns>True: must play now</returns>
        public bool CheckPlayTimeout(bool force)
        {
            // Forcing zeroes the clock and reports no timeout.
            if (force)
            {
                LogDebug("Resetting last played time.", 2);
                lastPlayedTime = (sbyte) 0;
                return false;
            }

            // The first unforced call after a reset starts the clock, so time counts from this
            // call, not from the reset.
            if ((double) lastPlayedTime == 0)
            {
                LogDebug("Last played time was reset.", 2);
                lastPlayedTime = displayProfile.Time;
                return false;
            }
            //Okay to call this when get to end game, we will test state
            if (context.c().GameOver)
                return false;
            
            // Timing applies only while the local seat is being asked for a card during play.
            if (playingVars.State != PlayingPhase.Playing)
                return false;
            
            if (playingVars.LocalCurPlayer != context.LocalPlayerNum)
                return false;
            
            if (playingVars.RoundState != RoundPhase.AwaitingHumanCard)
                return false;

            // Example: in a competitive lobby with the clock started at 100 and Time at 121, 21 ≥
            // 20 gives true; a casual lobby needs 50. Without a lobby host the result is false.
            // The clock is not reset here.
            double n = displayProfile.Time - lastPlayedTime;
            LogDebug($"Time playing card: {n:N1}", 1);
            
            MultiplayerSession2 cd = game.GetLobbyHost();
            
            if (cd != null)
            {
                if (cd.IsCompetitive() && n >= CompetitivePlayTimeoutSec) return true;
                if (cd.IsCasual() && n >= CasualPlayTimeoutSec) return true;
            }

            return false;
        }
        
        //#########################################
        // Set states
        internal void SetState(PlayingController.PlayingPhase g)
        {
            // Transitions are logged only when the debug level is above 0; the two setters below
            // follow the same rule.
            if (context.aHi.ahp > 0)
                LogDebug($"S: {g} (was {playingVars.State})");
            
            playingVars.State = g;
        }                
        internal void SetRoundState(PlayingController.RoundPhase g)
        {
            if (context.aHi.ahp > 0)
                LogDebug($"RS: {g} (was {playingVars.RoundState})");
            
            playingVars.RoundState = g;
        }                
        internal void SetEndRoundState(PlayingController.EndRoundPhase g)
        {
            if (context.aHi.ahp > 0)
                LogDebug($"ERS: {g} (was {playingVars.EndRoundState})");
            
            playingVars.EndRoundState = g;
        }

        //Log a debug message
        public void LogDebug(string g, int h=1)
        {
            // A message is written only when the context's debug level is at least h, which
            // defaults to 1.
            if (context.aHi.ahp >= h)
            {
                log.c(g);
            }
        }

    }
}
