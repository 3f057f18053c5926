using CardsCore;
using Utilities;

namespace Game
{
    public partial class PlayingController
    {
        /// <summary>
        /// Plays the round: the local view follows the server's tricks, and on the local player's
        /// turn a card is waited for (clicked, delayed on touch screens, or played when time is up).
        /// </summary>
        private void UpdateRound()
        {
            ref GameTypes.GameVariables v = ref context.e();
            // The server is followed once the moving cards have landed: a card landing after the
            // table was re-synced would stay on the trick spot of a trick already taken.
            if (!v.IsSetUp(false) || cards.isAnyAnimGoingOn())
                return;

            if (v.MainState == GameTypes.MainState.RoundOver || v.MainState == GameTypes.MainState.GameOver || v.GameOver)
            {
                if (AnimateServerPlays(v.RoundState.Players))
                    return;
                context.s();
                ResetDelays(-1);
                SetState(PlayingPhase.RoundEnding);
                SetEndRoundState(EndRoundPhase.Scoring);
                return;
            }
            if (v.MainState != GameTypes.MainState.Scoring)
                return;

            ref GameTypes.RoundState rs = ref v.RoundState;
            if (rs.NumRounds != playingVars.LocalNumRounds || rs.CurPlayer != playingVars.LocalCurPlayer)
            {
                // The server has moved on: a card has been played, or a trick has been won.
                bool trickWon = rs.NumRounds != playingVars.LocalNumRounds;
                if ((trickWon && AnimateServerPlays(v.PreviousRound.Players)) || AnimateServerPlays(rs.Players))
                    return;
                playingVars.LocalNumRounds = rs.NumRounds;
                playingVars.LocalCurPlayer = rs.CurPlayer;
                playingVars.LocalLeader = rs.Leader;
                playingVars.LocalRoundWinner = rs.RoundWinner;
                if (trickWon)
                {
                    // The full trick stays on the table while the winner is shown.
                    postRoundDelay = displayProfile.Time + showWinner1Sec;
                    SetRoundState(RoundPhase.Resolving);
                }
                else
                {
                    context.s();
                    context.q();
                    SetRoundState(RoundPhase.AwaitingCard);
                }
                return;
            }

            switch (playingVars.RoundState)
            {
                case RoundPhase.Starting:
                case RoundPhase.AwaitingCard:
                {
                    if (playingVars.LocalCurPlayer == context.LocalPlayerNum && !rs.Players[context.LocalPlayerNum].HasPlayed)
                    {
                        // A leader who can take every trick left claims them before a card is led, as the
                        // server waits for (Message13; it asks again with Message21 when frozen).
                        if (rs.Leader == context.LocalPlayerNum && rs.Players[context.LocalPlayerNum].CanTakeAllTricks == 1)
                        {
                            context.C(context.LocalPlayerNum)?.A(ProtocolHelper.MessageType.Message13);
                            SetRoundState(RoundPhase.CardPlayed);
                            break;
                        }
                        context.c(context.LocalPlayerNum);
                        context.A(true, false, false);
                        context.C("Your turn: play a card.");
                        CheckPlayTimeout(true);
                        SetRoundState(RoundPhase.AwaitingHumanCard);
                    }
                    break;
                }

                case RoundPhase.AwaitingHumanCard:
                {
                    if (delayedPlayCard >= 0 && HasTimePassed(delayedPlayTime))
                    {
                        passingVars.HoverCard = delayedPlayCard;
                        delayedPlayCard = -1;
                        delayedPlayTime = 0;
                        PlaySelectedCard();
                    }
                    else if (CheckPlayTimeout(false))
                    {
                        // Out of time: the first card that may be played goes.
                        CardGroup hand = context.Board.Hands[context.LocalPlayerNum].bMo;
                        for (int i = 0; i < hand.GroupData.NumCards; i++)
                        {
                            if (IsLegalPlay(i, false))
                            {
                                passingVars.HoverCard = (sbyte)i;
                                PlaySelectedCard();
                                break;
                            }
                        }
                    }
                    break;
                }

                case RoundPhase.CardPlayed:
                {
                    // A server on this machine takes the card at once; still the same turn means it
                    // was refused. A guest's card goes to the host: the host's next turn state, or its
                    // request to play (HandlePlayCardRequest), moves the round on.
                    if (!context.IsOnlineGuest())
                        SetRoundState(RoundPhase.AwaitingCard);
                    break;
                }

                case RoundPhase.Resolving:
                {
                    if (HasTimePassed(postRoundDelay))
                    {
                        // The trick is taken: no seat's card is waiting to be played (a request to play
                        // took a card kept from the last trick for one the server has not seen).
                        foreach (GameContext.PlayingPlayerVars seat in playingVars.Players)
                            seat.CardToPlay.A();
                        context.s();
                        context.q();
                        SetRoundState(RoundPhase.AwaitingCard);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The cards the server has from the seats that still lie in their hands here (the
        /// computer players' plays) start their moves from the hand to the trick.
        /// </summary>
        private bool AnimateServerPlays(GameTypes.PlayedCard[] played)
        {
            bool moving = false;
            for (sbyte i = 0; played != null && i < playingVars.LocalNumPlayers; i++)
            {
                if (!played[i].HasPlayed || !context.Board.Hands[i].bMo.A(in played[i].CardPlayed))
                    continue;
                playingVars.Players[i].CardToPlay = played[i].CardPlayed;
                moving |= AnimatePlayCard(i);
            }
            return moving;
        }

        /// <summary>The table shows the server's trick: no card moves and the last play has been followed.</summary>
        public bool IsFollowing()
        {
            ref GameTypes.RoundState rs = ref context.e().RoundState;
            return !cards.isAnyAnimGoingOn() && playingVars.State == PlayingPhase.Playing && playingVars.RoundState != RoundPhase.Resolving
                && rs.NumRounds == playingVars.LocalNumRounds && rs.CurPlayer == playingVars.LocalCurPlayer;
        }

        /// <summary>
        /// Ends the hand: the point cards go to their takers' score piles, the scores are shown,
        /// and a click (UpdateStateMachine; in a network game a short wait) starts the next hand unless the game is over.
        /// </summary>
        private void UpdateRoundEnd()
        {
            ref GameTypes.GameVariables v = ref context.e();
            switch (playingVars.EndRoundState)
            {
                case EndRoundPhase.None:
                case EndRoundPhase.Scoring:
                {
                    context.s();
                    AnimateScores();
                    string text = "Scores:";
                    for (int i = 0; i < v.NumPlayers; i++)
                        text += " " + v.Players[i].GetName() + " " + v.Players[i].Score + (i < v.NumPlayers - 1 ? "," : "");
                    context.C(text);
                    postEndHandDelay = displayProfile.Time + TimeUtil.A(flipNextCardMinSec, flipNextCardMaxSec, false);
                    SetEndRoundState(EndRoundPhase.Tallying);
                    break;
                }

                case EndRoundPhase.Tallying:
                {
                    // The scores show once the point cards have reached their score piles.
                    if (!HasTimePassed(postEndHandDelay) || cards.isAnyAnimGoingOn())
                        break;
                    context.A(true, false, false);
                    game.GetAnimator().C();
                    if (context.c().GameOver || v.GameOver)
                    {
                        SetEndRoundState(EndRoundPhase.GameOver);
                    }
                    else
                    {
                        postEndHandDelay = displayProfile.Time + TimeUtil.A(flipNextCardMinSec, flipNextCardMaxSec, false);
                        SetEndRoundState(EndRoundPhase.AwaitingNext);
                    }
                    break;
                }

                case EndRoundPhase.AwaitingNext:
                {
                    // A network game's table takes no click for the next hand (UpdateStateMachine): it
                    // moves on once the scores have shown a while.
                    if (game.IsLoadingMode() && HasTimePassed(postEndHandDelay))
                        SetEndRoundState(EndRoundPhase.Confirmed);
                    break;
                }

                case EndRoundPhase.Confirmed:
                {
                    context.C(null);
                    SetState(PlayingPhase.Finished);
                    break;
                }
            }
        }
    }
}
