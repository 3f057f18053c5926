/*
 * Runs the card-passing phase of a round as a frame-driven state machine: Update moves m_pv.State
 * from StartPassing through SelectCards, VerifyCards and SortingHands to Finished. During
 * selection, local Primary seats step through CompState with the AI and the server, the human
 * picks cards via HandleInput and PassHoverCard, and other seats copy the server's PassState. Each
 * card move is an animation whose completion calls RearrangeHand and then OnRearrangeDone, which
 * raises NumCardsPassed or advances a seat's PlayerPassState. CheckPlayerAccept and
 * GiveCardsToTarget then hand pass piles over, and SortAllHands merges and orders hands.
 * ResetPassing must run first so m_pv is fresh.
 */
namespace Game
 {
 using System;
 using Microsoft.Xna.Framework;
 using CardsCore;
 using Utilities;
 using App.Core;

/// <summary>
/// Keeps only timers and delays itself; the round's passing data sits in m_pv, taken from the game
/// state's PassingVars, and is written both by the per-frame Update path and by animation
/// callbacks, so changes here and in OnRearrangeDone must stay consistent with each other.
/// </summary>
public class PassingController
   {
    /// <summary>
    /// Phases of the whole passing step, advanced by Update. Declaration order matters:
    /// ProcessPassMessage tests State &gt;= SortingHands, so inserting a phase changes which phases
    /// that check covers.
    /// </summary>
    public enum PassingState
       {
        Idle , 
        StartPassing , 
        SelectCards , 
        VerifyCards , 
        SortingHands , 
        Finished
       } ;
    
    /// <summary>
    /// Steps each seat goes through during VerifyCards in CheckPlayerAccept. OnRearrangeDone
    /// advances a seat with PassState + 1, so the declaration order defines which step follows a
    /// finished animation, e.g. AwaitingHandUpdate becomes CheckingPassPile.
    /// </summary>
    public enum PlayerPassState
       {
        Idle , 
        SendingCards , 
        ReadyToSend , 
        AwaitingServerAck , 
        AwaitingAcceptance , 
        AcceptingCards , 
        AwaitingHandUpdate , 
        CheckingPassPile , 
        AwaitingAllCards , 
        CardsAccepted , 
        AllPlayersPassed
       } ;
    
    /// <summary>
    /// Set to 2.0 by ResetTimings.
    /// </summary>
    public double MinPassDelay ;
    /// <summary>
    /// Source of m_now, the clock that every double deadline here (m_lastActionTm,
    /// m_nextPassAllowedTm, m_passStartTm, m_undoHoverCardTm) is measured on; m_resendTimer and
    /// m_logTimer use DateTime.Now instead.
    /// </summary>
    readonly DisplayProfile m_timeU ;
    readonly HeartsGame m_game ;
    readonly Cards m_cards ;
    /// <summary>
    /// Context that owns the table hands, game variables, options, clients and the logging sink;
    /// nearly every method reads through it.
    /// </summary>
    readonly GameContext m_cm ;
    readonly Logger2 m_logBase ;
    /// <summary>
    /// Passing data for this round, with per-seat entries in Players; replaced by ResetPassing and
    /// reloaded by LoadPassingData.
    /// </summary>
    GameContext.PassingVars m_pv ;
    /// <summary>
    /// Animation durations and random-delay bounds filled by ResetTimings; each Min/Max pair is
    /// handed to TimeUtil.RandomRange, and if ResetTimings returned early they keep their previous
    /// values.
    /// </summary>
    float m_tmeSortHand ;
    float m_tmeSortSwap ;
    float m_tmeCompCalcMin ;
    float m_tmeCompCalcMax ;
    float m_tmeCompPassMin ;
    float m_tmeCompPassMax ;
    float m_tmePassCardMin ;
    float m_tmePassCardMax ;
    float m_tmeGiveCardsMin ;
    float m_tmeGiveCardsMax ;
    float m_tmeArrange ;
    float m_tmeResetPassMin ;
    float m_tmeResetPassMax ;
    float m_tmeAcceptMin ;
    float m_tmeAcceptMax ;
    /// <summary>
    /// Start of the local player's passing clock for ShouldForcePass; zero means it was reset and
    /// the next check starts it.
    /// </summary>
    double m_passStartTm ;
    /// <summary>
    /// Earliest m_now at which SelectCards may hand over to VerifyCards; PassHoverCard sets it
    /// m_passCardDelay seconds after each human pass.
    /// </summary>
    double m_nextPassAllowedTm ;
    /// <summary>
    /// Card index of a delayed tap-pass on hybrid phone or tablet devices, or -1 when none is
    /// pending; paired with m_undoHoverCardTm, the m_now deadline at which CheckPlayerPassing
    /// passes that card.
    /// </summary>
    sbyte m_undoHoverCardVal ;
    double m_undoHoverCardTm ;
    /// <summary>
    /// Counts hand mismatches found by ProcessPassMessage; on reaching 2 it is zeroed and
    /// internalError is raised.
    /// </summary>
    sbyte m_handMismatchCount ;
    
    /// <summary>
    /// Sizes every per-seat array; loops run to vars.NumPlayers, which must not exceed this.
    /// </summary>
    const int MaxPlayers = 5 ;
    /// <summary>
    /// Capacity of the group sent to the server and the number of CardsToPass slots cleared per
    /// seat by ResetPassing.
    /// </summary>
    const int MaxCardsToPass = 3 ;
    /// <summary>
    /// Seconds of DateTime.Now to wait before resending passed cards when the server's count for a
    /// local human differs from ours.
    /// </summary>
    const double m_tmrSendCheck = 5.0d ;
    /// <summary>
    /// Seconds added to m_now after each human pass before VerifyCards may start.
    /// </summary>
    const double m_passCardDelay = 2.0d ;
    /// <summary>
    /// ShouldForcePass limits in seconds: competitive sessions force after 60, casual ones after
    /// 120.
    /// </summary>
    const double m_whMinPassCTimer = 60.0d ;
    const double m_maxWaitTimeForInactive = 120.0d ;
    /// <summary>
    /// In loading mode the local player's cards are accepted anyway once this many seconds have
    /// passed in AwaitingAcceptance.
    /// </summary>
    const double m_minPassTimeoutBeforeNextDealAnyway = 10.0d ;
    /// <summary>
    /// Distance a hovered or incoming card is shifted along its own up direction by RaiseCard.
    /// </summary>
    const float m_passCardHoverDist = 3.0f ;
    
    /// <summary>
    /// Per-seat m_now at which the current wait began; the delay arrays below are added to it, e.g.
    /// 10.0 plus a calc delay of 0.8 lets a computer seat pick its cards at 10.8 or later.
    /// </summary>
    double[] m_lastActionTm = new double[MaxPlayers] ;
    /// <summary>
    /// Random per-seat delays drawn by ScheduleDelays from the Min/Max bounds.
    /// </summary>
    double[] m_compCalcDelay = new double[MaxPlayers] ;
    double[] m_compPassDelay = new double[MaxPlayers] ;
    double[] m_resetPassDelay = new double[MaxPlayers] ;
    double[] m_acceptDelay = new double[MaxPlayers] ;
    /// <summary>
    /// Per-seat DateTime deadline for resending passed cards; null means not armed, and
    /// SendPassedCards disarms it on every call.
    /// </summary>
    DateTime? [] m_resendTimer = new DateTime?[MaxPlayers] ;
    /// <summary>
    /// Throttle deadlines for LogEvery, indexed by seat and a slot 0 to 3; several checks share a
    /// slot, e.g. slot 2 serves both the computer sync message and the waiting-players dump.
    /// </summary>
    DateTime? [ , ] m_logTimer = new DateTime?[MaxPlayers, 4] ;
   
    public PassingController (GameContext cm)
       {
        // The passing logger takes the context logger's name plus "H:Pass" and writes to the same
        // sink.
        m_logBase = new Logger2(cm.m_logBase.getName() + "H:Pass" , new Logger2.LogSink(cm.m_logBase.getSink().write) , "Passing::" , 0 , false ) ;
        m_cm = cm ;
        m_game = m_cm.getGame () ;
        m_cards = m_game.GetCards () ;
        m_timeU = m_game.GetProgram () ;
        // m_pv must be loaded before its State is written on the next line.
        LoadPassingData () ;
        m_pv.State = PassingState.Idle ;
        // ResetTimings returns without setting anything when the game has no user.
        ResetTimings () ;
        for (int i = 0 ; i < MaxPlayers ; i ++ )
           {
            this.m_lastActionTm[i] = 0 ;
            this.m_compCalcDelay[i] = 0 ;
            this.m_compPassDelay[i] = 0 ;
            this.m_resetPassDelay[i] = 0 ;
            this.m_acceptDelay[i] = 0 ;
           }
        this.m_passStartTm = 0 ;
        // -1 marks that no delayed tap-pass is pending.
        this.m_undoHoverCardVal = - 1 ;
        this.m_undoHoverCardTm = 0 ;
        this.m_handMismatchCount = 0 ;
       }
    
    /// <summary>
    /// Load the passing vars from the game state.
    /// </summary>
    internal void LoadPassingData ()
       {
        // Re-reads m_pv from the game state; ResetPassing calls this right after replacing
        // PassingVars so m_pv is taken from the new value.
        this.m_pv = m_cm.getState().PassingVars ;
       }
    
    /// <summary>
    /// Init timings.
    /// </summary>
    public void ResetTimings ()
       {
        // Without a user none of the timing values are set and they keep whatever they held
        // before.
        if (! m_game.HasUser ()) {return ;}
        // Durations handed to the sort animations: moving a received card into the hand and
        // swapping two cards.
        this.m_tmeSortHand = 2.0f ;
        this.m_tmeSortSwap = 4.0f ;
        // Random-delay bounds for computer picking, computer passing, moving a card to the pass
        // pile, giving cards, resetting and accepting; e.g. a computer seat waits between 0.5 and
        // 1.5 before choosing its cards.
        this.m_tmeCompCalcMin = 0.5f ;
        this.m_tmeCompCalcMax = 1.5f ;
        this.m_tmeCompPassMin = 0.1f ;
        this.m_tmeCompPassMax = 1.2f ;
        this.m_tmePassCardMin = 1.0f ;
        this.m_tmePassCardMax = 2.0f ;
        this.m_tmeGiveCardsMin = 0.4f ;
        this.m_tmeGiveCardsMax = 1.2f ;
        this.m_tmeArrange = 2.0f ;
        this.m_tmeResetPassMin = 0.0f ;
        this.m_tmeResetPassMax = 0.1f ;
        this.m_tmeAcceptMin = 0.1f ;
        this.m_tmeAcceptMax = 0.1f ;
        this.MinPassDelay = 2.0 ;
       }
    
    /// <summary>
    /// Reset passing vars for next passing cards state.
    /// </summary>
    public void ResetPassing ()
       {
        // The state's PassingVars is replaced first and then reloaded, so every later write in
        // this method goes to the new data.
        m_cm.getState().PassingVars = new GameContext.PassingVars() ;
        LoadPassingData () ;
        ResetTimings () ;
        
        // StartPassing makes the next Update show the pass prompt and move to SelectCards.
        m_pv.State = PassingState.StartPassing ;
        m_pv.HoverCard = - 1 ;
        m_pv.SaveHoverCardPos = new Vector3(0f, 0f, 0f) ;
        // Clears all MaxPlayers slots, not only seated players, so no stale count or card remains
        // in an unused seat.
        for (sbyte i = 0 ; i < MaxPlayers ; i ++ )
           {
            GameContext.PassingPlayerVars player = m_pv.Players[i] ;
            player.PassState = PlayerPassState.Idle ;
            player.SortingHandsState = 0 ;
            player.NumCardsPassed = 0 ;
            // Restarts the computer pipeline in CheckPlayerPassing from card selection.
            player.CompState = GameContext.CompPassState.CalcCards ;
            player.UndoLastPassedCard = 0 ;
            // Emptied slots make ArrayUtil.CountValid return 0, so SendPassedCards refuses to send
            // more cards than are stored again.
            for (int j = 0 ; j < MaxCardsToPass ; j ++ ) {player.CardsToPass[j].Clear () ;}
           }
        // Disarms every resend deadline so a pending retry from the last round cannot fire.
        for (sbyte i = 0 ; i < MaxPlayers ; i ++ ) {m_resendTimer[i] = null ;}
        this.m_nextPassAllowedTm = 0 ;
        m_pv.HoverCard = - 1 ;
        m_cm.setPlayerDone (- 1) ;
        // Fresh start times and random delays for every seated player.
        ScheduleDelays (- 1) ;
        // With true, ShouldForcePass only zeroes m_passStartTm; the first later call without reset
        // starts the clock.
        ShouldForcePass (true) ;
        m_undoHoverCardVal = - 1 ;
        this.m_undoHoverCardTm = 0 ;
        this.m_handMismatchCount = 0 ;
        this.LogPassing ("Init'd vars." , - 1) ;
       }
    
    /// <summary>
    /// Reset the delays for the specified player (or all players if negative).
    /// </summary>
    /// <param name="playerNum"></param>
    public void ScheduleDelays (int playerNum)
       {
        // A negative playerNum refreshes every seated player; otherwise only that seat. Each
        // chosen seat gets m_lastActionTm = now and new random delays, so any wait measured from
        // m_lastActionTm starts over.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return ;}
        for (sbyte i = 0 ; i < vars.NumPlayers ; i ++ )
           {
            if ((playerNum >= 0) && (i != playerNum)) {continue ;}
            this.m_lastActionTm[i] = m_timeU.m_now ;
            this.m_compCalcDelay[i] = TimeUtil.RandomRange (this.m_tmeCompCalcMin , this.m_tmeCompCalcMax , false) ;
            this.m_compPassDelay[i] = TimeUtil.RandomRange (this.m_tmeCompPassMin , this.m_tmeCompPassMax , false) ;
            this.m_resetPassDelay[i] = TimeUtil.RandomRange (this.m_tmeResetPassMin , this.m_tmeResetPassMax , false) ;
            this.m_acceptDelay[i] = TimeUtil.RandomRange (this.m_tmeAcceptMin , this.m_tmeAcceptMax , false) ;
           }
       }
    
    /// <summary>
    /// Return true if the specified time has been reached.
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    bool IsTimeReached (double dt)
       {
        // Inclusive: a deadline equal to m_now counts as reached.
        if (m_timeU.m_now >= dt) {return true ;}
        return false ;
       }
    
    /// <summary>
    /// Update passing state.
    /// </summary>
    /// <returns></returns>
    public bool Update ()
       {
        // Called every frame; returns true once passing is over (Finished, or a Random direction
        // that skips passing), and false while work remains or when setup or the local seat number
        // is invalid.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        // The local seat number indexes Players below, so a negative value stops the update.
        if (m_cm.m_localPlayerNum < 0)
           {
            m_logBase.Error("Bad local player num.") ;
            return false ;
           }
        if (m_cm.m_options.m_sdpuLevel >= 2)
           {
            m_logBase.LogEvery(ref this.m_logTimer[0 , 0] , 5.0 , String.Format("[P:{0}] PCS: {1}  ps:{2}" , m_cm.m_localPlayerNum , this.m_pv.State , this.m_pv.Players[m_cm.m_localPlayerNum].PassState)) ;
           }
        switch (m_pv.State)
           {
            case PassingState.StartPassing:
               {
                // A Random pass direction means this round has no passing, so the phase ends at
                // once.
                if (vars.PassState.Direction == GameTypes.PassDirection.Random)
                   {
                    LogPassing("No passing to be done.", - 1) ;
                    m_pv.State = PassingState.Finished ;
                    return true ;
                   }
                // The prompt names the local player's target, read from TargetPlayer in the local
                // seat's pass info.
                m_cm.setStatusText(String.Format("Pass {0} cards to {1}", vars.StartNumCardsToPass, vars.Players[vars.PassState.PlayerPasses[m_cm.m_localPlayerNum].TargetPlayer].GetName()), null) ;
                m_cm.resetPromptTimer(- 1) ;
                m_pv.State = PassingState.SelectCards ;
                break ;
               }
            case PassingState.SelectCards:
               {
                // Each seat is checked every frame; the move to VerifyCards is made inside
                // CheckPlayerPassing once every seat has passed all its cards.
                for (sbyte i = 0 ; i < vars.NumPlayers ; i ++ ) {this.CheckPlayerPassing(i) ;}
                break ;
               }
            case PassingState.VerifyCards:
               {
                // Received cards are processed only once the vars are ready to play. Otherwise any
                // difference from the server sends the round back to SelectCards.
                if (vars.IsReadyToPlay) 
                   {
                    // Each seat advances through PlayerPassState; CheckPlayerAccept itself
                    // switches to SortingHands when all seats are done.
                    for (sbyte i = 0 ; i < vars.NumPlayers ; i ++ ) {this.CheckPlayerAccept(i) ;}
                   }
                else 
                   {
                    for (sbyte i = 0 ; i < vars.NumPlayers ; i ++ ) 
                       {
                        // The first seat whose local pass cards differ from the server's is
                        // reverted and the whole phase returns to SelectCards; the method returns
                        // at once, so later seats are not checked this frame.
                        if (this.RevertPassedCards(i)) 
                           {
                            this.LogPassing(String.Format("Going back to selecting cards state as pass cards different for P{0}.", i), - 1) ;
                            m_pv.State = PassingState.SelectCards ;
                            return false ;
                           }
                       }
                   }
                break ;
               }
            case PassingState.SortingHands:
               {
                // SortAllHands returns true only when every seat has reached sorting state 4.
                if (this.SortAllHands()) {m_pv.State = PassingState.Finished ;}
                break ;
               }
            case PassingState.Finished:
               {
                return true ;
               }
           }
        return false ;
       }
    
    /// <summary>
    /// Check a player's card-selecting state.
    /// </summary>
    /// <param name="playerNum"></param>
    bool CheckPlayerPassing (sbyte playerNum)
       {
        // Handles a delayed tap-pass: if the hover card is still the tapped one and its 0.7 second
        // deadline has passed, it is passed; if the hover card changed, the pending pass is
        // dropped and the hover cleared.
        if (DeviceDetector.IsHybridPhoneOrTablet() && (m_undoHoverCardVal >= 0))
           {
            if ((m_undoHoverCardVal == m_pv.HoverCard) && (this.m_undoHoverCardTm > 0))
               {
                if (m_timeU.m_now >= this.m_undoHoverCardTm)
                   {
                    this.m_undoHoverCardVal = - 1 ;
                    this.m_undoHoverCardTm = 0 ;
                    this.PassHoverCard() ;
                   }
               }
            else
               {
                this.m_undoHoverCardVal = - 1 ;
                this.m_undoHoverCardTm = 0 ;
                if (m_pv.HoverCard >= 0) {m_cm.m_hover.clearHoverCard() ;}
               }
           }
        // Dispatches one seat by kind: a local human whose count disagrees with the server, a
        // local Primary seat, any Human seat, and the remaining Secondary or non-local Primary
        // seats. Returns false on a setup failure or an error it reported, true otherwise.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        ref GameTypes.PlayerState pl = ref vars.Players[playerNum] ;
        // Sync with the number of pass cards the server has.
        if ((pl.Kind == GameTypes.SlotKind.Human) && (vars.PassState.PlayerPasses[playerNum].PassedCount != pp.NumCardsPassed) && m_cm.isLocalPlayerNum(playerNum))
           {
            if (m_cm.m_options.m_sdpuLevel >= 1) {m_logBase.LogEvery(ref m_logTimer[playerNum, 0], 1.0, String.Format("Waiting for server to align num cards passed ({0} vs {1}).", vars.PassState.PlayerPasses[playerNum].PassedCount, pp.NumCardsPassed)) ;}
            // Unsent local changes go out at once; otherwise a 5 second resend deadline is armed
            // and the cards are sent again when it expires. Because SendPassedCards disarms the
            // timer, a lasting mismatch repeats this cycle, and the early return keeps the rest of
            // the selection logic waiting until the counts agree.
            if ((bool) pp.NeedToSendCardsToServer)
               {
                LogPassing("Sending passed cards for alignment." , playerNum) ;
                this.SendPassedCards(playerNum) ;
               }
            else if (! this.m_resendTimer[playerNum].HasValue)
               {
                this.m_resendTimer[playerNum] = DateTime.Now.AddSeconds(m_tmrSendCheck) ;
               }
            else if (DateTime.Now >= this.m_resendTimer[playerNum])
               {
                this.LogPassing("Sending passed cards again.", playerNum) ;
                this.SendPassedCards(playerNum) ;
               }
            return true ;
           }
            
        // Local computer seat: CalcCards, SendCard, AwaitingServer, Animate, Animating, CheckDone
        // and Done, each step gated by its random delay or by the seat's animation being finished;
        // WaitingForSync holds the seat after an empty-hand error.
        if ((pl.Kind == GameTypes.SlotKind.Primary) && m_cm.isLocalPlayerNum(playerNum))
           {
            if (m_cm.m_options.m_sdpuLevel >= 2) {m_logBase.LogEvery(ref this.m_logTimer[playerNum , 1] , 5.0 , String.Format("Comp ({0})   PCS: {1}" , playerNum , pp.CompState)) ;}
            // A seat that already has the full count but is still in a state declared before
            // Animating (other than WaitingForSync) jumps to CheckDone so it does not send again;
            // this relies on CompPassState's declaration order.
            if ((pp.NumCardsPassed >= vars.StartNumCardsToPass) && (pp.CompState < GameContext.CompPassState.Animating) && (pp.CompState != GameContext.CompPassState.WaitingForSync))
               {
                m_logBase.Warning("Warning: Computer " + playerNum + " has already passed cards.") ;
                pp.CompState = GameContext.CompPassState.CheckDone ;
               }
            if (pp.CompState == GameContext.CompPassState.CalcCards)
               {
                if (IsTimeReached(this.m_lastActionTm[playerNum] + this.m_compCalcDelay[playerNum]) && ! m_cards.isAnimGoingOn (playerNum))
                   {
                    // When the AI cannot build a list and the hand is not empty, the state stays
                    // CalcCards and is tried again on a later frame.
                    if (m_cm.m_compAI.constructCardPassingList (playerNum , false))
                       {
                        pp.CompState = GameContext.CompPassState.SendCard ;
                        this.LogPassing(String.Format("Comp {0} has calc'd cards to pass ({1}).", playerNum, ArrayHelper.ArrayToString<CardBasic>(pp.CardsToPass)), playerNum) ;
                       }
                    else if (m_cm.m_table.Hands[playerNum].Hand.isEmpty())
                       {
                        m_logBase.Error(String.Format("Comp {0} has no cards in hand.", playerNum)) ;
                        m_cm.internalError() ;
                        pp.CompState = GameContext.CompPassState.WaitingForSync ;
                        return false ;
                       }
                   }
               }
            else if (pp.CompState == GameContext.CompPassState.WaitingForSync)
               {
                if (m_cm.m_options.m_sdpuLevel >= 1) {m_logBase.LogEvery(ref m_logTimer[playerNum, 2], 2.0, String.Format("Comp {0} is waiting for sync...", playerNum)) ;}
               }
            else if (pp.CompState == GameContext.CompPassState.SendCard)
               {
                // Sends the cards passed so far plus the next one; with one card already passed it
                // sends two. If they cannot be sent the seat goes back to choosing cards.
                if (! this.SendPassedCards(playerNum , (sbyte)(pp.NumCardsPassed + 1)))
                   {
                    pp.CompState = GameContext.CompPassState.CalcCards ;
                    return false ;
                   }
                pp.CompState = GameContext.CompPassState.AwaitingServer ;
                // Restarts this seat's clock, so the 3 second server timeout and the Animate delay
                // count from the send.
                this.ScheduleDelays(playerNum) ;
                LogPassing(String.Format("Sent comp {0} pass card {1} to server.", playerNum, pp.NumCardsPassed), playerNum, 2) ;
               }
            else if (pp.CompState == GameContext.CompPassState.AwaitingServer)
               {
                // A server count above ours means the new card was accepted.
                if (vars.PassState.PlayerPasses[playerNum].PassedCount > pp.NumCardsPassed)
                   {
                    LogPassing("Server got " + vars.PassState.PlayerPasses[playerNum].PassedCount + " pass cards for player " + playerNum + ".", playerNum) ;
                    pp.CompState = GameContext.CompPassState.Animate ;
                   }
                else if (m_timeU.m_now >= this.m_lastActionTm[playerNum] + 3.0)
                   {
                    LogPassing("No response from server for comp " + playerNum + " - resending...", playerNum) ;
                    pp.CompState = GameContext.CompPassState.SendCard ;
                    m_cm.getClient(playerNum)?.send(ProtocolHelper.MessageType.ResendPassCards) ;
                   }
               }
            else if (pp.CompState == GameContext.CompPassState.Animate)
               {
                // MoveCardToPassPile animates CardsToPass[NumCardsPassed]; when the animation
                // chain ends, OnRearrangeDone raises NumCardsPassed and sets CheckDone.
                if (IsTimeReached(this.m_lastActionTm[playerNum] + this.m_compPassDelay[playerNum]) && ! m_cards.isAnimGoingOn (playerNum))
                   {
                    this.MoveCardToPassPile(playerNum) ;
                    pp.CompState = GameContext.CompPassState.Animating ;
                   }
               }
            else if (pp.CompState == GameContext.CompPassState.Animating)
               {
                // Keeps moving the seat's clock while the animation runs, so the next delay is
                // measured from its end.
                this.m_lastActionTm[playerNum] = m_timeU.m_now ;
               }
            else if (pp.CompState == GameContext.CompPassState.CheckDone)
               {
                // After the animation, fewer cards than required starts the send step again with
                // fresh delays; a full count marks the seat done and, for local seats, tells the
                // server it is ready.
                if (! m_cards.isAnimGoingOn(playerNum))
                   {
                    if (pp.NumCardsPassed < vars.StartNumCardsToPass)
                       {
                        this.ScheduleDelays(playerNum) ;
                        pp.CompState = GameContext.CompPassState.SendCard ;
                       }
                    else 
                       {
                        // Only the local seat number resets the force-pass clock.
                        if (playerNum == m_cm.m_localPlayerNum) {this.ShouldForcePass(true) ;}
                        m_cm.setPlayerDone(playerNum) ;
                        pp.CompState = GameContext.CompPassState.Done ;
                        if (m_cm.isLocalPlayerNum(playerNum)) {m_cm.getClient(playerNum)?.sendReady() ;}
                       }
                    m_game.OnSceneReady () ;
                   }
               }
           }
        else if (pl.Kind == GameTypes.SlotKind.Human)
           {
            // Human seats wait while any card on the table is animating, not only their own.
            if (! m_cards.isAnyAnimGoingOn())
               {
                // UndoLastPassedCard is 1 when HandleInput asked to undo; it is cleared here, and
                // MoveLastPassedCardBack sets it to 2 so OnRearrangeDone lowers the count once the
                // card is back.
                if (pp.UndoLastPassedCard != 0)
                   {
                    // Player is trying to undo their last passed card => move the card back to their hand.
                    if (pp.UndoLastPassedCard == 1)
                       {
                        pp.UndoLastPassedCard = 0 ;
                        // The count will drop, so the server must get the shorter list.
                        if (this.MoveLastPassedCardBack(m_cm.m_localPlayerNum)) {pp.NeedToSendCardsToServer = (Engine.BoolOneByte) true ;}
                        else {m_logBase.Error("Could not undo passed card.") ;}
                       }
                   }
                else if ((bool) pp.NeedToSendCardsToServer)
                   {
                    // Check we have the correct number of pass cards.
                    for (sbyte i = 0 ; i < pp.NumCardsPassed ; i ++ ) 
                       {
                        // A gap in the first NumCardsPassed slots aborts the send and returns
                        // false.
                        if (pp.CardsToPass[i].IsInvalid ())
                           {
                            m_logBase.Error("No card to pass (" + i + ").") ;
                            pp.CompState = GameContext.CompPassState.CalcCards ;
                            return false ;
                           }
                       }
                    this.SendPassedCards(m_cm.m_localPlayerNum) ;
                    // With the full count the status text is cleared; in loading mode it instead
                    // says the player is waiting while any other seat's pass pile is still short.
                    if (pp.NumCardsPassed >= vars.StartNumCardsToPass)
                       {
                        if (m_game.IsLoadingMode ())
                           {
                            this.ShouldForcePass(true) ;
                            bool allp = true ;
                            for (int i = 0 ; i < vars.NumPlayers ; i ++ ) 
                               {
                                if ((i != m_cm.m_localPlayerNum) && (m_cm.m_table.Hands[i].PassPile.GroupData.NumCards < vars.StartNumCardsToPass))
                                   {
                                    allp = false ;
                                   }
                               }
                            if (! allp)
                               {
                                m_cm.setStatusText("Waiting for other players to pass cards", null) ;
                               }
                            else {m_cm.setStatusText("", null) ;}
                           }
                        else {m_cm.setStatusText("", null) ;}
                        m_cm.setPlayerDone(m_cm.m_localPlayerNum) ;
                        // A Human seat that is local but not the main local seat number sends its
                        // own ready message.
                        if ((playerNum != m_cm.m_localPlayerNum) && (m_cm.isLocalPlayerNum(playerNum))) {m_cm.getClient(playerNum)?.sendReady() ;}
                       }
                   }
                else
                   {
                    // Nothing to send: when every seat has the full count and m_nextPassAllowedTm
                    // is reached, all seats reset to Idle and the phase moves to VerifyCards. E.g.
                    // a last pass at m_now 20 gives VerifyCards no earlier than 22.
                    bool al = true ;
                    for (int i = 0 ; i < vars.NumPlayers ; i ++ ) {if (m_pv.Players[i].NumCardsPassed < vars.StartNumCardsToPass) {al = false ;}}
                    if (al == true)
                       {
                        if (this.IsTimeReached(this.m_nextPassAllowedTm))
                           {
                            for (int i = 0 ; i < vars.NumPlayers ; i ++ ) {m_pv.Players[i].PassState = PlayerPassState.Idle ;}
                            this.ScheduleDelays(- 1) ;
                            m_cm.setStatusText("", null) ;
                            m_pv.State = PassingState.VerifyCards ;
                            if (m_cm.isLocalPlayerNum(m_cm.m_localPlayerNum)) {m_cm.getClient(m_cm.m_localPlayerNum)?.sendReady() ;}
                            LogPassing("All cards passed.", playerNum) ;
                           }
                        else if (m_cm.m_options.m_sdpuLevel >= 2) {m_logBase.LogEvery(ref this.m_logTimer[playerNum , 3] , 0.2f , "Waiting to finish...") ;}
                       }
                    else 
                       {
                        // Some player is idle.
                        if ((m_cm.m_options.m_sdpuLevel > 0) && ((! m_logTimer[playerNum , 2].HasValue) || (DateTime.Now >= m_logTimer[playerNum , 2])))
                           {
                            // Dumps each seat's kind and count at most every 5 seconds while seats
                            // are still passing.
                            m_logTimer[playerNum , 2] = DateTime.Now.AddSeconds(5.0) ;
                            LogPassing("Waiting for players to pass:" , playerNum) ;
                            for (int i = 0 ; i < vars.NumPlayers ; i ++ ) 
                               {
                                LogPassing("   P " + i + "  T" + vars.Players[i].Kind + "  NPC:" + m_pv.Players[i].NumCardsPassed , playerNum) ;
                               }
                           }
                        // With no animation on this seat, its pass pile size must equal
                        // NumCardsPassed; any difference is treated as an internal error.
                        if (pp.NumCardsPassed < vars.StartNumCardsToPass)
                           {
                            if (m_cm.m_options.m_sdpuLevel > 0) {m_logBase.LogEvery(ref m_logTimer[playerNum , 3], 5.0, String.Format("We (P{0}) have not passed all cards yet.", playerNum)) ;}
                            GameContext.PlayerCardSet hand = m_cm.m_table.Hands[playerNum] ;
                            if ((! m_cards.isAnimGoingOn(playerNum)) && (hand.PassPile.getNumCards() != pp.NumCardsPassed))
                               {
                                m_logBase.Error("Problem in our number of passed cards.") ;
                                m_cm.internalError() ;
                                return false ;
                               }
                           }
                       }
                   }
               }
           }
        else if ((pl.Kind == GameTypes.SlotKind.Secondary) || ((pl.Kind == GameTypes.SlotKind.Primary) && ! m_cm.isLocalPlayerNum(playerNum)))
           {
            // Remote seats copy the server's CardPassInfo through MpOppState: 0 moves the next
            // reported card, 1 waits for that animation, 2 waits for the server's cards to settle,
            // and 3 is not handled further.
            ref GameTypes.CardPassInfo passInfo = ref vars.PassState.PlayerPasses[playerNum] ;
            GameContext.PlayerCardSet hand = m_cm.m_table.Hands[playerNum] ;
            if (pp.MpOppState == 0)
               {
                if (! m_cards.isAnimGoingOn(playerNum))
                   {
                    // Local count and pass pile size must agree before another card is moved.
                    if (pp.NumCardsPassed != hand.PassPile.getNumCards())
                       {
                        m_logBase.Error("NCP:" + pp.NumCardsPassed + " != PP:" + hand.PassPile.getNumCards() + " for P" + playerNum) ;
                        m_cm.internalError() ;
                        return false ;
                       }
                    if (pp.NumCardsPassed < passInfo.PassedCount)
                       {
                        LogPassing(String.Format("Moving pass card {0} ({1}) for P{2}.", pp.NumCardsPassed, passInfo.CardsPassed[pp.NumCardsPassed], playerNum) , playerNum) ;
                        // The server's card is copied into the next slot first, since
                        // MoveCardToPassPile reads CardsToPass[NumCardsPassed].
                        pp.CardsToPass[pp.NumCardsPassed].Suit = passInfo.CardsPassed[pp.NumCardsPassed].Suit ;
                        pp.CardsToPass[pp.NumCardsPassed].Rank = passInfo.CardsPassed[pp.NumCardsPassed].Rank ;
                        this.MoveCardToPassPile(playerNum) ;
                        pp.MpOppState ++ ;
                       }
                    // We have all the cards in server so revert our version to reflect this.
                    else if (this.RevertPassedCards(playerNum))
                       {
                        LogPassing(String.Format("Updating pass cards for P{0}.", playerNum), playerNum) ;
                       }
                    else if (m_cm.m_options.m_sdpuLevel >= 2) {m_logBase.LogEvery(ref this.m_logTimer[playerNum , 3] , 5.0 , String.Format("MpOpp ({0}) LNP:{1}  SNP: {2}", playerNum, pp.NumCardsPassed, passInfo.PassedCount)) ;}
                   }
               }
            else if (pp.MpOppState == 1)
               {
                if (! m_cards.isAnimGoingOn(playerNum))
                   {
                    // Once the animation ends, a full count marks the seat done; otherwise state 0
                    // picks up the next server card.
                    if (pp.NumCardsPassed >= vars.StartNumCardsToPass)
                       {
                        LogPassing(String.Format("MP player {0} has passed all cards.", playerNum) , playerNum) ;
                        m_cm.setPlayerDone(playerNum) ;
                        pp.MpOppState ++ ;
                       }
                    else {pp.MpOppState = 0 ;}
                   }
               }
            else if (pp.MpOppState == 2)
               {
                if (! m_cards.isAnimGoingOn(playerNum))
                   {
                    // A later difference from the server reverts the cards and starts the seat
                    // over at state 0.
                    if (this.RevertPassedCards(playerNum))
                       {
                        LogPassing(String.Format("Reverted pass cards of MP player {0}.", playerNum), playerNum) ;
                        pp.MpOppState = 0 ;
                       }
                   }
                else if (vars.Players[playerNum].HasPassed)
                   {
                    LogPassing(String.Format("MP player {0} is ready to start playing.", playerNum), playerNum) ;
                    m_cm.setPlayerDone(playerNum) ;
                    pp.MpOppState ++ ;
                   }
               }
           }
        return true ;
       }
    
    /// <summary>
    /// Send the player's pass cards to the server.
    /// </summary>
    /// <param name="playerNum"></param>
    /// <param name="numCards"></param>
    /// <returns></returns>
    bool SendPassedCards (sbyte playerNum , sbyte? numCards = null)
       {
        // Builds a group from the first numToSend entries of CardsToPass, defaulting to
        // NumCardsPassed, checks each card is in the seat's hand or pass pile, and sends it as a
        // PassCards message. Returns false on any check or send failure, leaving
        // NeedToSendCardsToServer set so callers try again.
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        sbyte numToSend = numCards.HasValue ? numCards.Value : pp.NumCardsPassed ;
        // The resend deadline is disarmed on every call, whatever the outcome.
        this.m_resendTimer[playerNum] = null ;
        // numToSend may not exceed the number of valid CardsToPass entries: with 2 stored, 2 is
        // accepted and 3 is refused.
        if (numToSend >= ArrayUtil.CountValid<CardBasic>(pp.CardsToPass, false) + 1)
           {
            m_logBase.Error(String.Format("Not enough pass cards ({0} >= {1} + 1).", numToSend, ArrayUtil.CountValid<CardBasic>(pp.CardsToPass, false))) ;
            return false ;
           }
        ProtocolHelper.CardGroupInfo info = new ProtocolHelper.CardGroupInfo() ;
        info.CreateGroup() ;
        info.PlayerNum = playerNum ;
        info.Group = new CardBasicGroup(MaxCardsToPass, "PassCardsForServer", false) ;
        // A zero count sends an empty group.
        if (numToSend > 0)
           {
            for (sbyte i = 0 ; i < numToSend ; i ++ )
               {
                CardBasic card = ArrayUtil.GetAt<CardBasic>(pp.CardsToPass, i, true, true) ;
                if (card.IsInvalid())
                   {
                    m_logBase.Error(String.Format("Bad pass card ({0}).", i)) ;
                    return false ;
                   }
                if (! info.Group.AddCard(in card, false)) 
                   {
                    return false ;
                   }
               }
           }
        GameContext.PlayerCardSet hand = m_cm.m_table.Hands[playerNum] ;
        for (int i = 0 ; i < hand.Hand.getNumCards() ; i ++ )
           {
            for (sbyte j = 0 ; j < info.Group.NumCards ; j ++ )
               {
                // Cards already moved to the pass pile are still part of the list, so either
                // location is accepted.
                if ((! hand.Hand.contains(info.Group[j])) && (! hand.PassPile.contains(info.Group[j]))) 
                   {
                    m_logBase.Error(String.Format("Pass card {0} ({1}) is not in P{2}'s hand {3} or pass pile {4}.", j, info.Group[j], playerNum, hand.Hand, hand.PassPile)) ;
                    return false ;
                   }
               }
           }
        // A missing client makes the null-conditional call yield null, which is not true, so this
        // returns false.
        if (m_cm.getClient(playerNum)?.send<ProtocolHelper.CardGroupInfo>(ProtocolHelper.MessageType.PassCards, info) != true) {return false ;}
        pp.NeedToSendCardsToServer = (Engine.BoolOneByte) false ;
        LogPassing(String.Format("Sent player {0}'s pass cards ({1}) ({2}) to server.", playerNum, info.Group.ToCardListString(), pp.NumCardsPassed), playerNum) ;
        return true ;
       }
    
    /// <summary>
    /// Move the passed cards back to the hand if they differ from the server's.
    /// </summary>
    /// <param name="playerNum"></param>
    /// <returns></returns>
    bool RevertPassedCards (sbyte playerNum)
       {
        // Returns false when the local list matches the server's (same count, each card a lenient
        // match). Otherwise every locally passed card goes back into the hand and out of the pass
        // pile, the slots are cleared, the count becomes 0 and it returns true. E.g. local 2 cards
        // against server 1: both return and the seat starts again from zero passed cards.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        ref GameTypes.CardPassInfo passInfo = ref vars.PassState.PlayerPasses[playerNum] ;
        GameContext.PlayerCardSet hand = m_cm.m_table.Hands[playerNum] ;
        if (pp.NumCardsPassed == passInfo.PassedCount)
           {
            bool b = true ;
            for (sbyte j = 0 ; j < pp.NumCardsPassed ; j ++ ) {if (! pp.CardsToPass[j].MatchesLenient(in passInfo.CardsPassed[j], true)) {b = false ;}}
            if (b) {return false ;}
           }
        for (int i = 0 ; i < pp.NumCardsPassed ; i ++ )
           {
            if (! hand.Hand.contains(pp.CardsToPass[i]))
               {
                // The card is recreated with the hand's own visibility before the pass pile copy
                // is removed.
                hand.Hand.add(new Card(pp.CardsToPass[i] , m_cm.isHandVisible(playerNum)) , false , false , true ) ;
               }
            else {this.m_logBase.Error(String.Format("Hand {0} already has pass card {1}.", hand.Hand, pp.CardsToPass[i])) ;}
            hand.PassPile.remove(in pp.CardsToPass[i] , 0 , true) ;
            pp.CardsToPass[i].Clear () ;
           }
        pp.NumCardsPassed = 0 ;
        return true ;
       }
    
    /// <summary>
    /// Set player's pass state.
    /// </summary>
    /// <param name="playerNum"></param>
    /// <param name="state"></param>
    void SetPlayerPassState (sbyte playerNum, PlayerPassState state)
       {
        // Logs each change at debug level 2 before writing it.
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        if (m_cm.m_options.m_sdpuLevel >= 2)
           {
            LogPassing("P" + playerNum + " state is now " + state + " (was " + pp.PassState + ").", playerNum, 2) ;
           }
        pp.PassState = state ;
       }
    
    /// <summary>
    /// Check a player's cards-accepting state.
    /// </summary>
    /// <param name="aid"></param>
    /// <returns></returns>
    bool CheckPlayerAccept (sbyte aid)
       {
        // Runs one VerifyCards step for a seat and returns true only when it switches the whole
        // phase to SortingHands.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        
        GameContext.PassingPlayerVars pp = m_pv.Players[aid] ;
        ref GameTypes.PlayerState pl = ref vars.Players[aid] ;
        GameContext.PlayerCardSet hand = m_cm.m_table.Hands[aid] ;
        
        switch (pp.PassState)
           {
            case PlayerPassState.Idle:
               {
                // Idle seats start with fresh delays measured from now.
                this.SetPlayerPassState(aid, PlayerPassState.SendingCards) ;
                ScheduleDelays((int) aid) ;
                break ;
               }
            case PlayerPassState.SendingCards:
               {
                // Waits out the short reset delay (0 to 0.1) and the seat's own animation.
                if (IsTimeReached(this.m_lastActionTm[aid] + this.m_resetPassDelay[aid]) && ! m_cards.isAnimGoingOn (aid))
                   {
                    this.SetPlayerPassState(aid, PlayerPassState.ReadyToSend) ;
                   }
                break ;
               }
            case PlayerPassState.ReadyToSend:
               {
                if (! m_cards.isAnimGoingOn(aid))
                   {
                    // The pass pile is animated to the target; the state then moves on.
                    this.GiveCardsToTarget(aid) ;
                    this.SetPlayerPassState(aid, PlayerPassState.AwaitingServerAck) ;
                   }
                break ;
               }
            case PlayerPassState.AwaitingServerAck:
               {
                // This step waits only for the giving animation to end, then restarts the seat's
                // clock for the acceptance wait.
                if (! m_cards.isAnimGoingOn (aid))
                   {
                    this.ScheduleDelays((int) aid) ;
                    this.SetPlayerPassState(aid, PlayerPassState.AwaitingAcceptance) ;
                    if (aid == m_cm.m_localPlayerNum) {m_cm.resetPromptTimer(aid) ;}
                   }
                break ;
               }
            case PlayerPassState.AwaitingAcceptance:
               {
                // Other seats accept at once; the local seat waits for a click in HandleInput, or
                // in loading mode accepts by itself 10 seconds after its clock was restarted.
                if (aid != m_cm.m_localPlayerNum)
                   {
                    SetPlayerPassState(aid, PlayerPassState.AcceptingCards) ;
                   }
                else if (m_game.IsLoadingMode() && (m_timeU.m_now >= this.m_lastActionTm[m_cm.m_localPlayerNum] + m_minPassTimeoutBeforeNextDealAnyway))
                   {
                    if (m_cm.m_options.m_sdpuLevel > 0) {m_logBase.Info("Accepting cards as local player has not responded.") ;}
                    this.ScheduleDelays((int) aid) ;
                    m_cm.setPlayerDone(m_cm.m_localPlayerNum) ;
                    this.SetPlayerPassState(m_cm.m_localPlayerNum, PlayerPassState.AcceptingCards) ;
                   }
                break ;
               }
            case PlayerPassState.AcceptingCards:
               {
                // Moves straight on; the seat then waits in AwaitingHandUpdate for its animations.
                this.SetPlayerPassState(aid, PlayerPassState.AwaitingHandUpdate) ;
                break ;
               }
            case PlayerPassState.AwaitingHandUpdate:
               {
                if (! m_cards.isAnimGoingOn (aid))
                   {
                    this.ScheduleDelays((int) aid) ;
                    this.SetPlayerPassState(aid, PlayerPassState.CheckingPassPile) ;
                   }
                break ;
               }
            case PlayerPassState.CheckingPassPile:
               {
                if (! m_cards.isAnimGoingOn(aid))
                   {
                    // Cards still in the pass pile start another giving step; an empty pile means
                    // this seat has given everything.
                    if (hand.PassPile.GroupData.NumCards > 0) {this.SetPlayerPassState(aid, PlayerPassState.SendingCards) ;}
                    // Done passing for this player.
                    else 
                       {
                        this.SetPlayerPassState(aid, PlayerPassState.AwaitingAllCards) ;
                       }
                   }
                break ;
               }
            case PlayerPassState.AwaitingAllCards:
               {
                // A human seat is complete when its received pile holds the pass count; any other
                // seat when its hand is back to the dealt size. E.g. 13 dealt and 3 passed: a
                // human needs 3 received cards, a computer 13 in hand.
                if (((pl.Kind == GameTypes.SlotKind.Human) && (hand.ReceivedPile.getNumCards() == vars.StartNumCardsToPass)) || ((pl.Kind != GameTypes.SlotKind.Human) && (hand.Hand.getNumCards() == vars.StartNumCardsPerPlayer)))
                   {
                    this.SetPlayerPassState(aid , PlayerPassState.CardsAccepted) ;
                   }
                else 
                   {
                    if (m_cm.m_options.m_sdpuLevel >= 2) {m_logBase.LogEvery(ref m_logTimer[aid , 1], 5.0, String.Format("We don't have all pass cards yet ({0}, {1}, {2}).", pl.Kind, hand.ReceivedPile.getNumCards(), hand.Hand.getNumCards())) ;}
                    // A local human with a full hand and an empty received pile has already merged
                    // the cards, so it is treated as accepted.
                    if ((aid == m_cm.m_localPlayerNum) && (pl.Kind == GameTypes.SlotKind.Human) && (hand.Hand.getNumCards() == vars.StartNumCardsPerPlayer) && (hand.ReceivedPile.getNumCards() == 0))
                       {
                        m_logBase.Warning("Looks like we have accepted the passed cards already.") ;
                        this.SetPlayerPassState(aid , PlayerPassState.CardsAccepted) ;
                       }
                   }
                break ;
               }
            case PlayerPassState.CardsAccepted:
               {
                // Waits out the accept delay from the seat's last restart.
                if (IsTimeReached(this.m_lastActionTm[aid] + this.m_acceptDelay[aid]))
                   {
                    this.SetPlayerPassState(aid , PlayerPassState.AllPlayersPassed) ;
                   }
                break ;
               }
            case PlayerPassState.AllPlayersPassed:
               {
                bool allp = true ;
                // The phase only ends when the local seat has reached AllPlayersPassed and every
                // seat is in AllPlayersPassed or AwaitingAcceptance.
                if (m_pv.Players[m_cm.m_localPlayerNum].PassState != PlayerPassState.AllPlayersPassed) {allp = false ;}
                else 
                   {
                    for (int i = 0 ; i < vars.NumPlayers ; i ++ )
                       {
                        if ((m_pv.Players[i].PassState != PlayerPassState.AllPlayersPassed) && (m_pv.Players[i].PassState != PlayerPassState.AwaitingAcceptance))
                           {
                            allp = false ;
                           }
                       }
                   }
                if (allp == true)
                   {
                    m_pv.State = PassingState.SortingHands ;
                    // Each seat's sorting restarts at state 0 with fresh delays.
                    for (int i = 0 ; i < vars.NumPlayers ; i ++ )
                       {
                        m_pv.Players[i].SortingHandsState = 0 ;
                        this.ScheduleDelays(i) ;
                       }
                    return true ;
                   }
                if (m_cm.m_options.m_sdpuLevel >= 2)
                   {
                    m_logBase.LogEvery(ref m_logTimer[aid , 1], 5.0, "all players have not passed cards yet.") ;
                   }
                break ;
               }
            default:
               {
                // Any state not handled above, e.g. a value cast from outside the enum, is only
                // logged.
                m_logBase.Error("Unexpected state: " + pp.PassState) ;
                break ;
               }
           }
        return false ;
       }
    
    /// <summary>
    /// Move the received cards into the hands and sort them.
    /// Return true when all hands are sorted.
    /// </summary>
    /// <returns></returns>
    public bool SortAllHands ()
       {
        // One sorting step for the table. Seat states: 0 starts work, 1 compares against
        // SortedHand and swaps, 2 waits for a move or swap animation then rearranges and returns
        // to 0, 3 waits for the last animation, 4 is done. Each started action returns false at
        // once, so at most one seat acts per call; true only when all seats are at 4.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        int numDone = 0 ;
        for (sbyte i = 0 ; i < vars.NumPlayers ; i ++ )
           {
            GameContext.PassingPlayerVars pp = m_pv.Players[i] ;
            ref GameTypes.PlayerState pl = ref vars.Players[i] ;
            GameContext.PlayerCardSet hand = m_cm.m_table.Hands[i] ;
            if (pp.SortingHandsState == 0)
               {
                if (! m_cards.isAnimGoingOn(i))
                   {
                    if (pl.Kind == GameTypes.SlotKind.Human)
                       {
                        // Finds where the top received card goes: before the first hand card with
                        // a higher suit, or the same suit and a lower rank. E.g. received suit 1
                        // rank 10 against hand [suit 0, suit 1 rank 8] gives index 1.
                        if (hand.ReceivedPile.getNumCards() > 0)
                           {
                            int insertIdx = - 1 ;
                            bool faceUp ;
                            for (int n = 0 ; n < hand.Hand.GroupData.NumCards ; n ++ )
                               {
                                Card card = hand.Hand.getCard(n) ;
                                Card received = hand.ReceivedPile.getTopCard(true) ;
                                if ((card != null) && (received != null))
                                   {
                                    if ((received.Suit < card.Suit) || ((received.Suit == card.Suit) && (received.Rank > card.Rank)))
                                       {
                                        insertIdx = n ;
                                        break ;
                                       }
                                   }
                               }
                            // No such card means it goes at the end.
                            if (insertIdx < 0) {insertIdx = hand.Hand.getNumCards() ;}
                            pp.RearrageHandNum = i ;
                            m_cards.prepareAnimation(i) ;
                            faceUp = m_cm.isHandVisible(i) ;
                            // A human seat sees its cards face up unless the game is Spectate.
                            if ((pl.Kind == GameTypes.SlotKind.Human) && (m_cm.getState().GameType != GameContext.GameKind.Spectate)) {faceUp = true ;}
                            // Moves the last card of the received pile; state 2 then rearranges
                            // and returns to 0, so this repeats until the pile is empty, after
                            // which the seat goes straight to 4.
                            m_cards.moveCard(hand.ReceivedPile, hand.ReceivedPile.getNumCards() - 1, hand.Hand, insertIdx, faceUp, this.m_tmeSortHand, null) ;
                            m_cm.requestAllCardsInMotion(false, true) ;
                            pp.SortingHandsState = 2 ;
                            return false ;
                           }
                        pp.SortingHandsState = 4 ;
                        return false ;
                       }
                    // Other seats get a target order in SortedHand and then swap towards it in
                    // state 1.
                    this.BubbleSortHand(i) ;
                    pp.SortingHandsState = 1 ;
                    return false ;
                   }
               }
            else if (pp.SortingHandsState == 1)
               {
                // For seats other than the local one the hand's card values are set straight from
                // SortedHand on every frame of this state.
                if (i != m_cm.m_localPlayerNum) {this.ApplySortedHand(i) ;}
                if (! m_cards.isAnimGoingOn(i))
                   {
                    for (short k = 0 ; k < hand.Hand.GroupData.NumCards ; k ++ )
                       {
                        // At the first position k whose card differs from SortedHand[k], the card
                        // that belongs there is found and swapped in. E.g. hand [A, B] and
                        // SortedHand [B, A]: k = 0, B is at 1, swap 0 and 1.
                        if (! hand.Hand.Cards[k].isSameAs(pp.SortedHand[k]))
                           {
                            short? cardIdx = hand.Hand.indexOf(in pp.SortedHand[k], false) ;
                            if (cardIdx.HasValue)
                               {
                                m_logBase.Message(String.Format("Swapping {0} ({1}) and {2} ({3}).", k, hand.Hand.Cards[k], cardIdx, hand.Hand.Cards[cardIdx.Value])) ;
                                m_cards.prepareAnimation(i) ;
                                m_cards.swapCards(hand.Hand, k, cardIdx.Value, this.m_tmeSortSwap, null, false) ;
                                m_cm.requestAllCardsInMotion(false, true) ;
                                pp.SortingHandsState = 2 ;
                                return false ;
                               }
                           }
                       }
                    pp.SortingHandsState = 3 ;
                    return false ;
                   }
               }
            else if (pp.SortingHandsState == 2)
               {
                // After the animation the hand is laid out again, and state 0 runs once more to
                // pick the next card or swap.
                if (! m_cards.isAnimGoingOn(i))
                   {
                    this.RearrangeHand((int) i) ;
                    pp.SortingHandsState = 0 ;
                    return false ;
                   }
               }
            else if (pp.SortingHandsState == 3)
               {
                if (! m_cards.isAnimGoingOn(i))
                   {
                    pp.SortingHandsState = 4 ;
                    return false ;
                   }
               }
            else if (pp.SortingHandsState == 4)
               {
                numDone ++ ;
               }
           }
        if (numDone == vars.NumPlayers) {return true ;}
        return false ;
       }
    
    /// <summary>
    /// Compute the sorted order of a player's hand.
    /// </summary>
    /// <param name="playerNum"></param>
    public void BubbleSortHand (sbyte playerNum)
       {
        // Fills SortedHand with the target order without touching the hand itself.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return ;}
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        GameContext.PlayerCardSet hand = m_cm.m_table.Hands[playerNum] ;
        
        // The current hand is copied for every player. Only non-human hands are reordered below,
        // so for human hands SortedHand equals the dealt order.
        for (int i = 0 ; i < hand.Hand.GroupData.NumCards ; i ++ ) 
           {
            pp.SortedHand[i].TrySetFrom(hand.Hand.Cards[i]) ;
           }
        if (vars.Players[playerNum].Kind == GameTypes.SlotKind.Human) {return ;}
      
        // Scans for the first card out of order with a neighbour, swaps the pair and restarts the
        // scan, until a full pass swaps nothing. Order is ascending suit, descending rank within a
        // suit. E.g. [(suit 1, rank 5), (suit 0, rank 9)]: suit 1 > 0, so swap to [(0, 9), (1,
        // 5)]; the next scan finds nothing.
        bool sorted = false ;
        while (! sorted) 
           {
            sorted = true ;
            for (int i = 0 ; i < hand.Hand.GroupData.NumCards ; i ++ ) 
               {
                Cards.Suit suit0 = pp.SortedHand[i].Suit ;
                Cards.Rank rank0 = pp.SortedHand[i].Rank ;
                // At either end the missing neighbour stays Unset, and the checks below need a
                // neighbour suit of at least 0 before comparing.
                Cards.Suit suitPrev = Cards.Suit.Unset ;
                Cards.Rank rankPrev = Cards.Rank.Unset ;
                Cards.Suit suitNext = Cards.Suit.Unset ;
                Cards.Rank rankNext = Cards.Rank.Unset ;
                if (i > 0)
                   {
                    suitPrev = pp.SortedHand[i - 1].Suit ;
                    rankPrev = pp.SortedHand[i - 1].Rank ;
                   }
                if (i < hand.Hand.GroupData.NumCards - 1)
                   {
                    suitNext = pp.SortedHand[i + 1].Suit ;
                    rankNext = pp.SortedHand[i + 1].Rank ;
                   }
                int swapIndex = - 1 ;
                if ((suitNext >= 0) && (suit0 > suitNext)) {swapIndex = i + 1 ;}
                else if ((suitNext >= 0) && (suit0 == suitNext) && (rank0 < rankNext)) {swapIndex = i + 1 ;}
                else if ((suitPrev >= 0) && (suit0 < suitPrev)) {swapIndex = i - 1 ;}
                else if ((suitPrev >= 0) && (suit0 == suitPrev) && (rank0 > rankPrev)) {swapIndex = i - 1 ;}
                if (swapIndex >= 0)
                   {
                    pp.SortedHand[i].Suit = pp.SortedHand[swapIndex].Suit ;
                    pp.SortedHand[i].Rank = pp.SortedHand[swapIndex].Rank ;
                    pp.SortedHand[swapIndex].Suit = suit0 ;
                    pp.SortedHand[swapIndex].Rank = rank0 ;
                    sorted = false ;
                    break ;
                   }
               }
           }
       }
    
    /// <summary>
    /// Order the player's cards (eg. after reset/no animation).
    /// </summary>
    /// <param name="playerNum"></param>
    public void ApplySortedHand (sbyte playerNum)
       {
        // Overwrites suit and rank of each card in place from SortedHand, with no animation; the
        // cards keep their positions and only their values change.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return ;}
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        GameContext.PlayerCardSet hand = m_cm.m_table.Hands[playerNum] ;
        for (int i = 0 ; i < hand.Hand.GroupData.NumCards ; i ++ ) 
           {
            hand.Hand.Cards[i].set(pp.SortedHand[i].Suit , pp.SortedHand[i].Rank) ;
           }
       }
       
    /// <summary>
    /// Move the next pass card from the player's hand to their pass pile.
    /// </summary>
    /// <param name="playerNum"></param>
    /// <returns></returns>
    bool MoveCardToPassPile (sbyte playerNum)
       {
        // Starts the animation of CardsToPass[NumCardsPassed] from the hand into the pass pile. It
        // does not change the count; OnRearrangeDone does that when the layout animation ends.
        // Returns false if the seat is already animating, the slot is empty or the card is not in
        // the hand.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        if (m_cards.isAnimGoingOn (playerNum))
           {
            m_logBase.Error("Animation already on") ;
            return false ;
           }
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        GameContext.PlayerCardSet hand = m_cm.m_table.Hands[playerNum] ;
        CardBasic card = ArrayUtil.GetAt<CardBasic> (pp.CardsToPass , pp.NumCardsPassed , true , true) ;
        if (card.IsInvalid ()) {return false ;}
        short? cardIdx = hand.Hand.indexOf(in card, true) ;
        if (! cardIdx.HasValue)
           {
            this.m_logBase.Error(String.Format("Could not find card {0} in hand (nc:{1}) of P{2} ({3})", card, hand.Hand, playerNum, hand.Hand)) ;
            m_cm.internalError() ;
            return false ;
           }
        // Records the hand index the card leaves from; RearrangeHand sets it back to -1.
        m_cm.getState().Players[playerNum].SplitHandForAnimCardNum = (sbyte) cardIdx.Value ;
        // Alignment is switched off during the move and restored by RearrangeHand.
        hand.Hand.GroupData.Align = CardGroup.AlignType.None ;
        // Tells RearrangeHand and OnRearrangeDone which hand to lay out and count.
        pp.RearrageHandNum = playerNum ;
        m_cards.prepareAnimation(playerNum) ;
        // Each move takes a random duration between 1 and 2.
        float timeInterval = TimeUtil.RandomRange (this.m_tmePassCardMin , this.m_tmePassCardMax , false) ;
        bool faceUp = m_cm.isHandVisible(playerNum) ;
        if ((playerNum == m_cm.m_localPlayerNum) && (m_cm.getState().GameType != GameContext.GameKind.Spectate)) {faceUp = true ;}
        m_cards.moveCardAt(hand.Hand , hand.PassPile , cardIdx.Value , faceUp , timeInterval , new Cards.CountAction(RearrangeHand) , true) ;
        m_cm.requestAllCardsInMotion(false , true) ;
        return true ;
       }
    
    /// <summary>
    /// Move the last passed card from the pass pile back to the player's hand.
    /// </summary>
    /// <param name="playerNum"></param>
    /// <returns></returns>
    bool MoveLastPassedCardBack (sbyte playerNum)
       {
        // Animates the most recently passed card, CardsToPass[NumCardsPassed - 1], from the pass
        // pile back into the hand. The count is not lowered here: UndoLastPassedCard = 2 makes
        // OnRearrangeDone lower it when the animation chain ends.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        if (m_cards.isAnimGoingOn (playerNum))
           {
            this.m_logBase.Error("Animation already on") ;
            return false ;
           }
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        GameContext.PlayerCardSet hand = m_cm.m_table.Hands[playerNum] ;
        if (pp.NumCardsPassed <= 0) 
           {
            m_logBase.Error("No cards passed") ;
            m_cm.internalError() ;
            return false ;
           }
        CardBasic card = ArrayUtil.GetAt<CardBasic> (pp.CardsToPass , pp.NumCardsPassed - 1 , true , true) ;
        if (card.IsInvalid ()) {return false ;}
        short? cardIdx = hand.PassPile.indexOf(in card, true) ;
        if (! cardIdx.HasValue)
           {
            this.m_logBase.Error(String.Format("Could not find card {0} in passPile ({1}) of P{2} ({3})", card, hand.PassPile, playerNum, hand.PassPile)) ;
            m_cm.internalError() ;
            return false ;
           }
        pp.UndoLastPassedCard = 2 ;
        hand.Hand.GroupData.Align = CardGroup.AlignType.None ;
        pp.RearrageHandNum = playerNum ;
        int insertIdx = - 1 ;
        // Same insertion rule as SortAllHands: before the first hand card with a higher suit, or
        // the same suit and a lower rank; otherwise at the end.
        for (int i = 0 ; i < hand.Hand.GroupData.NumCards ; i ++ )
           {
            Card handCard = hand.Hand.getCard(i) ;
            Card passCard = hand.PassPile.getTopCard(true) ;
            if ((handCard != null) && (passCard != null))
               {
                if ((passCard.Suit < handCard.Suit) || ((passCard.Suit == handCard.Suit) && (passCard.Rank > handCard.Rank)))
                   {
                    insertIdx = i ;
                    break ;
                   }
               }
           }
        if (insertIdx < 0) {insertIdx = hand.Hand.getNumCards() ;}
        m_cards.prepareAnimation(playerNum) ;
        TimeUtil.RandomRange(this.m_tmePassCardMin , this.m_tmePassCardMax , false) ;
        // The top card of the pass pile is the one moved back, shown face up.
        m_cards.moveCard(hand.PassPile , hand.PassPile.getNumCards() - 1 , hand.Hand , insertIdx , true , this.m_tmeSortHand , new Cards.CountAction(RearrangeHand)) ;
        this.m_cm.requestAllCardsInMotion(false , true) ;
        return true ;
       }
    
    /// <summary>
    /// Animation done callback: rearrange the hand that received a card.
    /// </summary>
    /// <param name="playerNum"></param>
    internal void RearrangeHand (int playerNum)
       {
        // Animation callback: looks up pp by the playerNum handed in and lays out the hand of
        // pp.RearrageHandNum, which GiveCardsToTarget sets to the receiving seat.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return ;}
        if ((playerNum < 0) || (playerNum >= vars.NumPlayers)) {m_logBase.Error("Invalid anim num " + playerNum) ; return ;}
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        if ((pp.RearrageHandNum < 0) || (pp.RearrageHandNum >= vars.NumPlayers)) {m_logBase.Error("Invalid hand num: " + pp.RearrageHandNum) ; return ;}
        
        this.LogPassing(String.Format("RearrageHand [{0}]", playerNum), pp.RearrageHandNum, 2) ;
        CardGroup grp = m_cm.m_table.Hands[pp.RearrageHandNum].Hand ;
        // Ends the split started by MoveCardToPassPile.
        m_cm.getState().Players[pp.RearrageHandNum].SplitHandForAnimCardNum = - 1 ;
        // Reset all cards to non-anim state.
        for (int i = 0 ; i < vars.NumPlayers ; i ++ ) 
           {
            foreach (Card card in m_cm.m_table.Hands[i].Hand.Cards) {card.setOnTopIdx(0) ;}
            foreach (Card card in m_cm.m_table.Hands[i].PassPile.Cards) {card.setOnTopIdx(0) ;}
            foreach (Card card in m_cm.m_table.Hands[i].TrickPile.Cards) {card.setOnTopIdx(0) ;}
            foreach (Card card in m_cm.m_table.Hands[i].WonPile.Cards) {card.setOnTopIdx(0) ;}
           }
        // The local hand, unless isThreeCards, is centred; other hands fan from the edge when
        // m_bSortHandsFromEdge is set, else they are centred too.
        if ((pp.RearrageHandNum == m_cm.m_localPlayerNum) && (! m_cm.isThreeCards()))
           {
            grp.GroupData.Align = CardGroup.AlignType.HorzFromCenter ;
           } 
        else if (m_cm.m_bSortHandsFromEdge) 
           {
            grp.GroupData.Align = CardGroup.AlignType.HorzSpreadFan2 ;
           } 
        else 
           {
            grp.GroupData.Align = CardGroup.AlignType.HorzFromCenter ;
           }
        
        m_cards.prepareAnimation(playerNum) ;
        // Only the local hand passes per-card timing from avgTimerForAnims; other hands pass
        // zeros.
        if ((pp.RearrageHandNum == m_cm.m_localPlayerNum) && ! m_cm.isThreeCards())
           {
            LogPassing("REARRANGE", pp.RearrageHandNum , 2) ;
            float tme = m_cm.avgTimerForAnims(m_cm.m_table.Hands[pp.RearrageHandNum].Hand.GroupData.NumCards) ;
            m_cards.arrangeGroup(grp, this.m_tmeArrange, 0, new Cards.CountAction(OnRearrangeDone), false, true, tme, 0f, tme, 0f) ;
           }
        else 
           {
            m_cards.arrangeGroup(grp, this.m_tmeArrange, 0, new Cards.CountAction(OnRearrangeDone), false, false, 0f, 0f, 0f, 0f) ;
           }
        // Requests motion updates only when the layout actually started an animation.
        if (m_cards.isAnimGoingOn(playerNum))
           {
            m_cm.requestAllCardsInMotion(false, false) ;
           }
        if (m_cm.getState().State == GameContext.GamePhase.Playing) {m_cm.m_idle.stopAnimationIdle(playerNum) ;}
       }
       
    /// <summary>
    /// Animation done callback: the hand has been rearranged.
    /// </summary>
    /// <param name="playerNum"></param>
    void OnRearrangeDone (int playerNum)
       {
        // Final animation callback. In the Passing phase it updates the count during SelectCards
        // or advances a seat's PlayerPassState during VerifyCards; outside Passing only Playing is
        // accepted without an error log.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return ;}
        if ((playerNum < 0) || (playerNum >= vars.NumPlayers)) 
           {
            m_logBase.Error("Invalid anim num " + playerNum) ;
            return ;
           }
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        if ((pp.RearrageHandNum < 0) || (pp.RearrageHandNum >= vars.NumPlayers)) 
           {
            m_logBase.Error("Invalid hand num: " + pp.RearrageHandNum) ;
            return ;
           }
        
        LogPassing(String.Format("DoneRearragingHand [{0}]", pp.RearrageHandNum) , pp.RearrageHandNum , 2) ;
        if (m_cm.getState().State == GameContext.GamePhase.Passing)
           {
            GameContext.PassingPlayerVars pp2 = m_pv.Players[pp.RearrageHandNum] ;
            ref GameTypes.PlayerState pl = ref vars.Players[pp.RearrageHandNum] ;
            if (m_pv.State == PassingState.SelectCards)
               {
                // Undo finished: the count drops by one and the shorter list is marked for
                // sending.
                if ((pp2.UndoLastPassedCard == 2) && (pp2.NumCardsPassed > 0))
                   {
                    pp2.NumCardsPassed -- ;
                    pp2.UndoLastPassedCard = 0 ;
                    pp2.NeedToSendCardsToServer = (Engine.BoolOneByte) true ;
                    LogPassing("Num cards passed for " + pp.RearrageHandNum + " back to " + pp2.NumCardsPassed + ".", pp.RearrageHandNum , 2) ;
                   }
                else if ((pp2.UndoLastPassedCard == 0) && (pp2.NumCardsPassed < vars.StartNumCardsToPass))
                   {
                    // Normal pass: the count rises by one, capped at the required number. E.g.
                    // with 3 required, the third animation takes it from 2 to 3.
                    pp2.NumCardsPassed ++ ;
                    LogPassing("Num cards passed for " + pp.RearrageHandNum + " now " + pp2.NumCardsPassed + ".", pp.RearrageHandNum , 2) ;
                   }
                else {m_logBase.Error("Internal error [" + pp2.UndoLastPassedCard + ", " + pp2.NumCardsPassed + "].") ;}
                // The prompt timer is reset while cards are missing, and for the local seat even
                // when complete; other seats with a full count are marked done.
                if (pp2.NumCardsPassed < vars.StartNumCardsToPass) 
                   {
                    m_cm.resetPromptTimer(pp.RearrageHandNum) ;
                   } 
                else if (pp.RearrageHandNum == m_cm.m_localPlayerNum) 
                   {
                    m_cm.resetPromptTimer(pp.RearrageHandNum) ;
                   } 
                else 
                   {
                    m_cm.setPlayerDone(pp.RearrageHandNum) ;
                   }
                // Lets the computer pipeline in CheckPlayerPassing continue from CheckDone.
                if ((pl.Kind == GameTypes.SlotKind.Primary) && (pp2.CompState == GameContext.CompPassState.Animating)) {pp2.CompState = GameContext.CompPassState.CheckDone ;}
               }
            else if (m_pv.State == PassingState.VerifyCards)
               {
                LogPassing("Done passing cards.", pp.RearrageHandNum , 1) ;
                // Advances the seat given to the callback (playerNum, not RearrageHandNum) to the
                // next declared PlayerPassState.
                this.SetPlayerPassState((sbyte) playerNum , pp.PassState + 1) ;
               }
            else if (m_pv.State != PassingState.SortingHands) {m_logBase.Error("Unexpected pc state " + m_pv.State) ;}
           }
        else if (m_cm.getState().State != GameContext.GamePhase.Playing) {m_logBase.Error("Unexpected play state " + m_cm.getState().State) ;}
        // On hybrid phone or tablet devices, endMeldingOfCardsManually is called once the local
        // received pile holds at most one card.
        if (DeviceDetector.IsHybridPhoneOrTablet() && (pp.RearrageHandNum == m_cm.m_localPlayerNum) && (m_cm.m_table.Hands[m_cm.m_localPlayerNum].ReceivedPile.getNumCards() <= 1))
           {
            m_cm.endMeldingOfCardsManually() ;
           }
        m_game.OnSceneReady() ;
       }
       
    /// <summary>
    /// Give the player's pass pile to the player they pass to.
    /// </summary>
    /// <param name="playerNum"></param>
    /// <returns></returns>
    bool GiveCardsToTarget (sbyte playerNum)
       {
        // Animates the seat's whole pass pile to its TargetPlayer. A human target receives into
        // its ReceivedPile for later merging by SortAllHands; any other target takes the cards
        // straight into its hand. Returns false on setup failure, a running animation, a target
        // outside the seats or an empty pass pile.
        bool toReceivedPile ;
        bool faceUp ;
        CardGroup toGroup, fromGroup ;
        float timeInterval ;
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        if (m_cards.isAnimGoingOn (playerNum))
           {
            this.m_logBase.Error("Animation already on") ;
            return false ;
           }
        GameContext.PassingPlayerVars pp = m_pv.Players[playerNum] ;
        ref GameTypes.CardPassInfo passInfo = ref vars.PassState.PlayerPasses[playerNum] ;
        fromGroup = m_cm.m_table.Hands[playerNum].PassPile ;
        if ((passInfo.TargetPlayer < 0) || (passInfo.TargetPlayer >= vars.NumPlayers)) {this.m_logBase.Error("Invalid to pass player: " + passInfo.TargetPlayer) ; return false ;}
        if (vars.Players[passInfo.TargetPlayer].Kind == GameTypes.SlotKind.Human)
           {
            toGroup = m_cm.m_table.Hands[passInfo.TargetPlayer].ReceivedPile ;
            toReceivedPile = true ;
           }
        else
           {
            toGroup = m_cm.m_table.Hands[passInfo.TargetPlayer].Hand ;
            toReceivedPile = false ;
           }
        if (fromGroup.GroupData.NumCards <= 0) {m_logBase.Error("No cards to move") ; return false ;}
        if (! toReceivedPile)
           {
            // The target hand is grown to hold both sets before the move, and its alignment stays
            // off until RearrangeHand.
            toGroup.allocate(toGroup.GroupData.NumCards + fromGroup.GroupData.NumCards) ;
            toGroup.GroupData.Align = CardGroup.AlignType.None ;
           }
        // The callback lays out the target's hand rather than the giver's.
        pp.RearrageHandNum = passInfo.TargetPlayer ;
        m_cards.prepareAnimation(playerNum) ;
        // Face up when the debug flag is set; otherwise by the giver's visibility, and face up
        // whenever the local seat is the target.
        if (m_cm.m_debugSortPassedCardsFromCenter) {faceUp = true ;}
        else 
           {
            faceUp = m_cm.isHandVisible(playerNum) ;
            if (passInfo.TargetPlayer == m_cm.m_localPlayerNum) {faceUp = true ;}
           }
        timeInterval = TimeUtil.RandomRange (this.m_tmeGiveCardsMin , this.m_tmeGiveCardsMax , false) ;
        fromGroup.setFocusCard(- 1 , false , 0f , 0f , 0f , 0f , false) ;
        m_cards.moveCards(fromGroup.GroupData.NumCards , fromGroup.GroupData.NumCards , 2 , fromGroup , toGroup , faceUp , timeInterval , new Cards.CountAction(RearrangeHand) , true) ;
        if (passInfo.TargetPlayer == m_cm.m_localPlayerNum)
           {
            // Each card in the giver's animation pile that moves to the local player is raised at
            // its end position, the same offset a hover card gets.
            Cards.CardPile pile = m_cards.Piles[playerNum] ;
            for (int i = 0 ; i < pile.GetCount() ; i ++ )
               {
                Cards.CardData data = pile.Cards[i] ;
                this.RaiseCard(data.NextCard, in data.NextCard.EndPosition) ;
               }
           }
        m_cm.requestAllCardsInMotion(false , true) ;
        return true ;
       }
    
    /// <summary>
    /// Double-click a card to pass.
    /// </summary>
    public void CheckHoverPass ()
       {
        // Double-click route for devices other than hybrid phone or tablet: it only runs during
        // SelectCards while the pass pile and count are below the required number and no undo is
        // pending.
        if (! m_cm.areAllPlayersSet(true)) {return ;}
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (m_cm.m_localPlayerNum < 0) {return ;}
        if (m_cards.isAnimGoingOn(m_cm.m_localPlayerNum)) {return ;}
        if (m_pv.State == PassingState.SelectCards)
           {
            if (m_cm.m_table.Hands[m_cm.m_localPlayerNum].PassPile.GroupData.NumCards >= vars.StartNumCardsToPass) {return ;}
            if (! DeviceDetector.IsHybridPhoneOrTablet() && (m_pv.Players[m_cm.m_localPlayerNum].UndoLastPassedCard == 0) && (m_pv.Players[m_cm.m_localPlayerNum].NumCardsPassed < vars.StartNumCardsToPass))
               {
                this.UpdateHoverCard() ;
               }
           }
       }
       
    /// <summary>
    /// Update the hover card from the clicked card.
    /// </summary>
    public void UpdateHoverCard ()
       {
        CardGroup g ;
        sbyte oldHover ;
        bool clickedHover ;
        sbyte b ;
        // Handles a click in the local hand. The current hover card is first lowered; a click on
        // it, or a click that misses while the last clicked card was the hover card, raises it
        // again; any other miss clears the hover; a new card becomes the hover card with its
        // position saved before it is raised.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return ;}
        g = m_cm.m_table.Hands[m_cm.m_localPlayerNum].Hand ;
        oldHover = m_pv.HoverCard ;
        clickedHover = false ;
        if ((m_pv.HoverCard >= 0) && (g.Cards[m_pv.HoverCard].isSameAs(m_cm.m_lastClickedCard))) {clickedHover = true ;}
        if (m_pv.HoverCard >= 0) {this.LowerCard(g.Cards[m_pv.HoverCard], in m_pv.SaveHoverCardPos) ;}
        b = m_cm.cardClickedIdx(g) ;
        if (((b >= 0) && (b == m_pv.HoverCard)) || ((b < 0) && clickedHover))
           {
            this.RaiseCard(g.Cards[m_pv.HoverCard], in m_pv.SaveHoverCardPos) ;
           }
        else if (b < 0) {m_pv.HoverCard = - 1 ;}
        else
           {
            m_pv.HoverCard = b ;
            Card pass = g.Cards[m_pv.HoverCard] ;
            m_pv.SaveHoverCardPos = pass.Position ;
            this.RaiseCard(g.Cards[m_pv.HoverCard], in m_pv.SaveHoverCardPos) ;
           }
        // A change of hover card counts as player activity.
        if (m_pv.HoverCard != oldHover) {m_game.RecordTime() ;}
       }
    
    /// <summary>
    /// Shifts the card m_passCardHoverDist along its own up direction from savedPos. At rotation 0
    /// the offset is (0, +3); at rotation π/2 it is (-3, 0).
    /// </summary>
    void RaiseCard (Card card, in Vector3 savedPos)
       {
        if (card == null) {return ;}
        float fd = - (float)Math.Sin((double) card.Rotation.Z) * m_passCardHoverDist ;
        float fd2 = (float)Math.Cos((double) card.Rotation.Z) * m_passCardHoverDist ;
        card.setPosition (savedPos.X + fd, savedPos.Y + fd2, savedPos.Z, true, false) ;
       }
    
    /// <summary>
    /// Puts the card back exactly at the saved position.
    /// </summary>
    void LowerCard (Card card, in Vector3 savedPos)
       {
        if (card == null) {return ;}
        card.setPosition (savedPos.X , savedPos.Y , savedPos.Z , true , false) ;
       }
    
    /// <summary>
    /// Called by mouse press.
    /// </summary>
    /// <param name="button"></param>
    /// <param name="buttonClicked"></param>
    /// <param name="noDelay"></param>
    /// <returns></returns>
    public bool HandleInput (sbyte button , bool buttonClicked , bool noDelay = false)
       {
        // Only a completed click of button 0 is handled; returns true when the click was used.
        if ((! buttonClicked) || (button != 0)) {return false ;}
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        if (! m_cm.isLocalPlayerNum(m_cm.m_localPlayerNum))
           {
            m_logBase.Error("No client.") ;
            return false ;
           }
        GameContext.PassingPlayerVars passingPlayer = m_pv.Players[m_cm.m_localPlayerNum] ;
        if (m_pv.State == PassingState.SelectCards)
           {
            m_game.RecordTime() ;
            // On hybrid phone or tablet devices any click while a delayed pass is pending cancels
            // it and clears the hover.
            if (DeviceDetector.IsHybridPhoneOrTablet() && (m_undoHoverCardVal >= 0))
               {
                m_undoHoverCardVal = - 1 ;
                this.m_undoHoverCardTm = 0 ;
                if (m_pv.HoverCard >= 0) {m_cm.m_hover.clearHoverCard() ;}
                return true ;
               }
            if (DeviceDetector.IsHybridPhoneOrTablet() && ! noDelay)
               {
                sbyte oldHover = m_pv.HoverCard ;
                if ((passingPlayer.UndoLastPassedCard == 0) && (m_pv.Players[m_cm.m_localPlayerNum].NumCardsPassed < vars.StartNumCardsToPass))
                   {
                    this.UpdateHoverCard() ;
                   }
                // In ClickMode 2 a click that changes the hover card only selects it; a further
                // click on the same card then passes it.
                if ((m_game.GetGameState(true).Input.ClickMode == 2) && (m_pv.HoverCard != oldHover)) {return true ;}
               }
            // Picked up a card to select.
            if (m_pv.HoverCard >= 0)
               {
                // In ClickMode 1 on hybrid phone or tablet devices the pass waits 0.7 seconds,
                // checked in CheckPlayerPassing, so another click can still cancel it; noDelay or
                // other devices pass at once.
                if (DeviceDetector.IsHybridPhoneOrTablet() && (m_game.GetGameState(true).Input.ClickMode == 1) && ! noDelay)
                   {
                    m_undoHoverCardVal = m_pv.HoverCard ;
                    this.m_undoHoverCardTm = m_timeU.m_now + 0.7 ;
                   }
                else {this.PassHoverCard() ;}
                return true ;
               }
            // Check if we can undo the last passed card.
            if ((passingPlayer.UndoLastPassedCard == 0) && (passingPlayer.NumCardsPassed > 0))
               {
                // A click on the pass pile sets UndoLastPassedCard to 1; CheckPlayerPassing moves
                // the card back once no animation runs.
                CardGroup cardGroup = m_cm.m_table.Hands[m_cm.m_localPlayerNum].PassPile ;
                if (m_cm.cardClickedIdx(cardGroup) >= 0) 
                   {
                    LogPassing("Undoing last passed card.", m_cm.m_localPlayerNum) ;
                    passingPlayer.UndoLastPassedCard = 1 ;
                   }
               }
           }
        else if (m_pv.State == PassingState.VerifyCards)
           {
            GameContext.PassingPlayerVars passingPlayer2 = m_pv.Players[m_cm.m_localPlayerNum] ;
            // During VerifyCards a click accepts the received cards once the local seat is in
            // AwaitingAcceptance and not animating.
            if ((! m_cards.isAnimGoingOn(m_cm.m_localPlayerNum)) && (passingPlayer2.PassState == PlayerPassState.AwaitingAcceptance))
               {
                m_game.RecordTime() ;
                m_cm.setPlayerDone(m_cm.m_localPlayerNum) ;
                this.SetPlayerPassState(m_cm.m_localPlayerNum , PlayerPassState.AcceptingCards) ;
                return true ;
               }
           }
        return false ;
       }
    
    /// <summary>
    /// Pass the hover card.
    /// </summary>
    /// <returns></returns>
    bool PassHoverCard ()
       {
        // Passes the local hover card: stores it in the next CardsToPass slot, marks it for
        // sending, starts the pass-pile animation and holds off VerifyCards for m_passCardDelay
        // seconds. Returns false when not in SelectCards, an undo is pending, the seat is
        // animating or the pass pile is full.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        if (m_pv.HoverCard < 0) {return false ;}
        if (m_pv.State != PassingState.SelectCards) {return false ;}
        if (m_cm.m_localPlayerNum < 0) {return false ;}
        GameContext.PassingPlayerVars pp = m_pv.Players[m_cm.m_localPlayerNum] ;
        CardGroup cardGroup = m_cm.m_table.Hands[m_cm.m_localPlayerNum].Hand ;
        if (pp.UndoLastPassedCard != 0) {return false ;}
        if (m_cards.isAnimGoingOn (m_cm.m_localPlayerNum)) {return false ;}
        if (m_cm.m_table.Hands[m_cm.m_localPlayerNum].PassPile.GroupData.NumCards >= vars.StartNumCardsToPass) {return false ;}
        if (! ArrayUtil.IsValidIndex<CardBasic>(pp.CardsToPass, pp.NumCardsPassed , true , true))
           {
            m_logBase.Error("Pass card not found.") ;
            return false ;
           }
        if (! pp.CardsToPass[pp.NumCardsPassed].TrySetFrom(ArrayUtil.GetAt<Card> (cardGroup.Cards , m_pv.HoverCard , true , true)))
           {
            m_logBase.Error("Could not set pass card.") ;
            return false ;
           }
        pp.NeedToSendCardsToServer = (Engine.BoolOneByte) true ;
        pp.CompState ++ ;
        this.MoveCardToPassPile(m_cm.m_localPlayerNum) ;
        m_cm.setPlayerDone(m_cm.m_localPlayerNum) ;
        this.m_nextPassAllowedTm = m_timeU.m_now + m_passCardDelay ;
        m_pv.HoverCard = - 1 ;
        // NumCardsPassed only rises when the animation ends, so 0 here means the first card; local
        // Primary seats whose clock is before now plus 0.5 get half a second added.
        if (pp.NumCardsPassed == 0)
           {
            for (sbyte i = 0 ; i < vars.NumPlayers ; i ++ )
               {
                if ((vars.Players[i].Kind == GameTypes.SlotKind.Primary) && (this.m_cm.isLocalPlayerNum(i)) && (this.m_lastActionTm[i] < m_timeU.m_now + 0.5)) 
                   {
                    this.m_lastActionTm[i] += 0.5 ;
                   }
               }
           }
        return true ;
       }
    
    public bool IsReady (int playerNum)
       {
        return false ;
       }

    /// <summary>
    /// Clear any potential hover card.
    /// </summary>
    public void ClearHover ()
       {
        // Lowers the hover card back to its saved position and clears the selection; nothing
        // happens when none is set.
        if (m_pv.HoverCard < 0) {return ;}
        CardGroup grp = m_cm.m_table.Hands[m_cm.m_localPlayerNum].Hand ;
        this.LowerCard(grp.Cards[m_pv.HoverCard] , in m_pv.SaveHoverCardPos) ;
        m_pv.HoverCard = - 1 ;
       }
    
    /// <summary>
    /// Got a "pass cards set" message from the server.
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public bool ProcessPassMessage (in ProtocolHelper.DealInfo msg)
       {
        // Checks a server message about one seat, whose number is in msg.Mode: its hand plus pass
        // pile must hold the same cards as msg.Hand plus msg.Trick. On a mismatch the server
        // groups replace ours and false is returned; on a match the seat's passed cards are
        // resent, or false is returned when none are passed.
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if (! vars.IsSetUp(true)) {return false ;}
        if ((msg.Mode < 0) || (msg.Mode >= vars.NumPlayers)) {m_logBase.Error("Bad player " + msg.Mode + ".") ; return false ;}
        // While the vars are in an earlier MainState the message is dropped after sending seat
        // info.
        if ((sbyte) vars.MainState < 2)
           {
            m_logBase.Warning("Vars state is " + vars.MainState + ".") ;
            ProtocolHelper.SeatInfo seat = new ProtocolHelper.SeatInfo() ;
            seat.PlayerNum = 2 ;
            if (m_cm.isLocalPlayerNum(m_cm.m_localPlayerNum))
               {
                m_cm.getClient(m_cm.m_localPlayerNum)?.send<ProtocolHelper.SeatInfo>(ProtocolHelper.MessageType.SeatInfo, seat) ;
               }
            return false ;
           }
        // A message before the Passing phase is dropped; during Dealing it also raises
        // internalError.
        if (m_cm.getState().State < GameContext.GamePhase.Passing)
           {
            m_logBase.Warning("Not in passing state yet (" + m_cm.getState().State + ").") ;
            if (m_cm.getState().State == GameContext.GamePhase.Dealing)
               {
                m_logBase.Warning("Still waiting to deal => need sync.") ;
                m_cm.internalError() ;
               }
            return false ;
           }
        GameContext.PassingPlayerVars pp = m_pv.Players[msg.Mode] ;
        // Runs the same comparison twice: the first pass is silent, the second dumps the state and
        // logs each difference. Only a difference found on the second pass changes anything.
        for (sbyte j = 0 ; j < 2 ; j ++ ) 
           {
            if (j == 1) {m_cm.dumpState() ;}
            CardBasicGroup msgCards = new CardBasicGroup(msg.Hand.GetCount() + msg.Trick.GetCount() , null , false) ;
            for (int i = 0 ; i < msg.Hand.GetCount() ; i ++ ) {msgCards.AddCard(in msg.Hand.Cards[i] , false) ;}
            for (int i = 0 ; i < msg.Trick.GetCount() ; i ++ ) {msgCards.AddCard(in msg.Trick.Cards[i] , false) ;}
            CardGroup grp = m_cm.m_table.Hands[msg.Mode].Hand ;
            CardGroup grp3 = m_cm.m_table.Hands[msg.Mode].PassPile ;
            CardBasicGroup ourCards = new CardBasicGroup(grp.getNumCards() + grp3.getNumCards() , null , false) ;
            for (int i = 0 ; i < grp.getNumCards() ; i ++ ) {ourCards.AddCard(grp.getCard(i)) ;}
            for (int i = 0 ; i < grp3.getNumCards() ; i ++ ) {ourCards.AddCard(grp3.getCard(i)) ;}
            bool b = true ;
            // The two card sets are compared by count and then by containment in both directions.
            if (ourCards.NumCards != msgCards.NumCards)
               {
                if (j == 1) {m_logBase.Error("Num cards not ok (" + ourCards.NumCards + " != " + msgCards.NumCards + ")") ;}
                b = false ;
               }
            else 
               {
                for (int i = 0 ; i < ourCards.NumCards ; i ++ )
                   {
                    if (! msgCards.ContainsCard(ourCards[i])) 
                       {
                        if ((j == 1) && b) {m_logBase.Error(String.Format("Card {0} [{1}] is not in msg card groups.", i, ourCards[i])) ;}
                        b = false ;
                       }
                   }
                for (int i = 0 ; i < msgCards.NumCards ; i ++ )
                   {
                    if (! ourCards.ContainsCard(msgCards[i])) 
                       {
                        if ((j == 1) && ! b) {m_logBase.Error(String.Format("Card {0} [{1}] is not in our card groups.", i, msgCards[i])) ;}
                        b = false ;
                       }
                   }
               }
            if ((! b) && (j == 1))
               {
                bool al ;
                if (msg.Mode == m_cm.m_localPlayerNum)
                   {
                    al = true ;
                   }
                else {al = false ;}
                // The hand and pass pile are replaced from msg.Hand and msg.Trick; the third
                // argument is true only for the local seat.
                GameContext.CopyGroup(grp , in msg.Hand.Cards , al) ;
                GameContext.CopyGroup(grp3 , in msg.Trick.Cards , false) ;
                for (int i = 0 ; i < msg.Trick.Cards.NumCards ; i ++ ) 
                   {
                    // The server's pass-pile cards also become the seat's CardsToPass entries, as
                    // far as slots exist; NumCardsPassed is left unchanged.
                    if (ArrayUtil.IsValidIndex<CardBasic>(pp.CardsToPass, i, true, true)) {pp.CardsToPass[i] = msg.Trick.Cards[i] ;}
                   }
                m_logBase.Error("[W" + this.m_handMismatchCount + "] Hand not ok.") ;
                this.m_handMismatchCount ++ ;
                // The second mismatch raises internalError and restarts the count.
                if (this.m_handMismatchCount >= 2)
                   {
                    this.m_handMismatchCount = 0 ;
                    m_cm.internalError() ;
                   }
                return false ;
               }
           }
        // Matching sets: a seat with passed cards sends them to the server again.
        if (pp.NumCardsPassed > 0)
           {
            if (! this.SendPassedCards(msg.Mode)) {return false ;}
           }
        else 
           {
            if (msg.Mode == m_cm.m_localPlayerNum)
               {
                if (m_cm.getState().State == GameContext.GamePhase.Passing)
                   {
                    m_logBase.Warning("We (P" + msg.Mode + ") have not passed any cards yet.") ;
                    // For the local seat during Passing with nothing passed, a phase at
                    // SortingHands or later is pulled back to VerifyCards.
                    if (m_pv.State >= PassingState.SortingHands)
                       {
                        m_logBase.Warning("Reverting to previous passing state.") ;
                        m_pv.State = PassingState.VerifyCards ;
                       }
                   }
               }
            else {m_logBase.Warning("P" + msg.Mode + " has not passed any cards yet.") ;}
            return false ;
           }
        return true ;
       }
    
    /// <summary>
    /// Reset or check the timer for waiting for the local player to pass cards.
    /// Return true if passing should be forced.
    /// </summary>
    /// <param name="resetT"></param>
    /// <returns></returns>
    public bool ShouldForcePass (bool resetT)
       {
        // resetT only zeroes the start time. The first call after that stamps m_now as the start;
        // later calls report whether the local player has taken too long.
        if (resetT)
           {
            this.LogPassing("Resetting last played time.", m_cm.m_localPlayerNum , 2) ;
            this.m_passStartTm = 0 ;
            return false ;
           }
        if (this.m_passStartTm == 0)
           {
            this.LogPassing("Last played time was reset.", m_cm.m_localPlayerNum , 2) ;
            this.m_passStartTm = m_timeU.m_now ;
            return false ;
           }
        ref GameTypes.GameVariables vars = ref m_cm.getVars() ;
        if ((! vars.IsSetUp(true)) || (m_cm.m_localPlayerNum < 0)) 
           {
            m_logBase.LogCallStack(null) ;
            return false ;
           }
        // Based on the server's count, a local player with all cards passed is not forced.
        if (vars.PassState.PlayerPasses[m_cm.m_localPlayerNum].PassedCount >= vars.StartNumCardsToPass)
           {
            this.LogPassing("Local player has passed all cards.", m_cm.m_localPlayerNum , 2) ;
            return false ;
           }
        // Elapsed time is checked against the session rules: e.g. start 100 and now 165 is 65
        // seconds, which forces in a competitive session (60) but not in a casual one (120).
        // Without a lobby host nothing is forced.
        double tm = m_timeU.m_now - this.m_passStartTm ;
        this.LogPassing(String.Format("Time passing cards: {0}.", tm), m_cm.m_localPlayerNum , 2) ;
        MultiplayerSession2 ab = m_game.GetLobbyHost() ;
        if (ab != null)
           {
            if (ab.IsCompetitive() && (tm >= m_whMinPassCTimer)) {return true ;}
            if (ab.IsCasual() && (tm >= m_maxWaitTimeForInactive)) {return true ;}
           }
        return false ;
       }
       
    /// <summary>
    /// Log a message.
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="playerNum"></param>
    /// <param name="level"></param>
    public void LogPassing (string msg , sbyte playerNum , int level = 1)
       {
        // Writes msg only when the debug level is at least level, which defaults to 1.
        if (m_cm.m_options.m_sdpuLevel >= level) {m_logBase.Message(msg) ;}
       }
   }
  }
