using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Cameras;
using App.Core;
using App.Menus;
using CardsCore;
using Game;
using Utilities;
using Xunit;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace Hearts.Tests
{
    /// <summary>
    /// The local game as the player at the screen plays it, online seat takeover, connection rules
    /// and the card table's animation settings.
    /// </summary>
    [Collection("Files")]
    public class LocalGameTests
    {
        private static HeartsForm Form() => (HeartsForm)RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm));

        [Fact]
        public void NewPlayersJoinOnlyBeforeTheGameStarts()
        {
            GameContext context = new GameContext(null);
            Assert.True(context.B(false));
            Assert.True(context.CreateLocalServer(Form(), GameContext.SessionType.Quick, 4, -1, null));
            Assert.False(context.B(false));
            Assert.True(context.B(true));
            context.aC();
            Assert.False(context.B(true));
            context.E(true);
            Assert.True(context.B(true));
        }

        [Fact]
        public void TakeoverNeedsASeatAndTheLocalPlayersGame()
        {
            GameContext context = new GameContext(null);
            Assert.True(context.CreateLocalServer(Form(), GameContext.SessionType.Quick, 4, -1, null));
            Assert.True(context.a((sbyte)2));
            Assert.False(context.a((sbyte)-1));
            Assert.False(context.a((sbyte)GameTypes.PlayerCount));
            Assert.False(context.A(1));
            // A card move asked for and over (no animation runs) holds no takeover back.
            context.requestAllCardsInMotion(false, false);
            Assert.True(context.a((sbyte)2));
        }

        [Fact]
        public void DefaultScaleSetsTheLaunchSpeed()
        {
            Cards cards = new Cards(Form());
            cards.ApplyScale(4f);
            Assert.Equal(4f, cards.GetAnimationSpeed());
            cards.C();
            Assert.Equal(3f, cards.GetAnimationSpeed());
            Assert.False(cards.h());
        }

        /// <summary>Moves the key pointer to the card in the hand and presses Enter (keys HeartsGame hands the table).</summary>
        private static bool PressCard(HeartsGame game, CardBasic card)
        {
            CardGroup hand = game.GetHeartsGame().m_table.Hands[0].Hand;
            int at = Enumerable.Range(0, hand.GetNumCards()).First(i => hand.Cards[i].Matches(in card));
            for (int i = 0; i < GameTypes.TrickCount; i++)
                Key(game, KeyCode.Left);
            for (int i = 0; i < at; i++)
                Key(game, KeyCode.Right);
            return Key(game, KeyCode.Enter);
        }

        private static bool Key(HeartsGame game, KeyCode key) => game.GetHeartsGame().A(key);

        private static void Click(HeartsGame game) => game.GetHeartsGame().A((sbyte)0, true);

        /// <summary>
        /// Local Play: the player at the screen passes and plays with the keys and clicks HeartsGame
        /// hands the table (GameContext), each hand's scores are clicked away, the game is left and
        /// continued from its saved file, and when it ends it goes into the statistics and awards.
        /// </summary>
        [Fact]
        public void PlayerAtTheScreenPlaysAGameThatIsSavedAndRecorded() => FlowTests.WithGame((form, game) =>
        {
            // The deck art is not found from the tests' folder, so the session stops before its
            // awards step; that step is run here.
            Assert.True(game.HasUser());
            Assert.True(game.GetHudManager().PopulateAwards());
            Assert.Equal(App.Cameras.AwardCatalog.Level.None, game.GetHudManager().GetAwardsList().D()[0].a());

            // What MainMenuScreen.EnterScreen does for Local Play.
            GameContext table = game.GetHeartsGame();
            Assert.True(table.PrepareSession(GameContext.SessionType.Quick));
            Assert.True(table.StartSession(false, null, false));
            table.BeginSession();
            game.SetMode(HeartsGame.GameMode.Menu);
            // The computer players are the roster players the AI players page sets up.
            for (int seat = 1; seat < 4; seat++)
                Assert.Equal(PlayerSetup.PlayerRoster[game.GetDisplayOptions().GetCell(seat - 1)].Name, table.getVars().Players[seat].GetName());

            List<CardBasic> passing = new List<CardBasic>();
            CardAtomGroup chosen = null;
            int passes = 0, plays = 0, clicks = 0;
            bool continued = false;
            for (int step = 0; step < 50000 && !table.IsOver(); step++)
            {
                form.oj += 0.05;
                form.Op = 0.05f;
                table.ai();
                ref GameTypes.GameVariables v = ref table.getVars();
                GameContext.MainVars seat = table.getState();
                if (v.MainState == GameTypes.MainState.Passing && seat.PassingVars.State == PassingController.PassingState.SelectCards)
                {
                    chosen ??= new HeartsPlayer(table.BuildMoveData(), HeartsPlayer.PlayerAction.PassCards, 0).GetPassCards();
                    int n = seat.PassingVars.Players[0].NumCardsPassed;
                    if (n == passing.Count && n < chosen.NumCards && table.m_table.Hands[0].PassPile.GetNumCards() == n && PressCard(game, new CardBasic(chosen.CardAt(n))))
                    {
                        passing.Add(new CardBasic(chosen.CardAt(n)));
                        passes++;
                    }
                }
                else if (passing.Count > 0)
                {
                    // The server has the three cards the player picked.
                    Assert.Equal(3, passing.Count);
                    Assert.Equal(passing.OrderBy(c => c.Suit).ThenBy(c => c.Rank), v.PassState.Players[0].CardsPassed.Take(3).OrderBy(c => c.Suit).ThenBy(c => c.Rank));
                    passing.Clear();
                    chosen = null;
                }
                if (v.MainState == GameTypes.MainState.Scoring && seat.PlayingVars.RoundState == PlayingController.RoundPhase.AwaitingHumanCard)
                {
                    if (!continued && v.NumHandScoresCounter == 1)
                    {
                        // Leaving the table saves the game; Continue Game loads it back.
                        GameTypes.GameVariables saved = v;
                        saved.CopyFrom(in v);
                        table.A(false, null);
                        table.ResetSession();
                        Assert.True(table.PrepareSession(GameContext.SessionType.Quick));
                        Assert.True(table.StartSession(false, null, false));
                        table.BeginSession();
                        Assert.True(table.getVars().IsSameAs(in saved));
                        continued = true;
                        continue;
                    }
                    CardBasic card = new CardBasic(new HeartsPlayer(table.BuildMoveData(), HeartsPlayer.PlayerAction.PlayCard, 0).ChooseCardToPlay());
                    // While the last card still moves the press is refused; the player presses again.
                    if (PressCard(game, card))
                    {
                        Assert.False(table.getVars().PlayersCards[0].Hand.Cards.ContainsCard(card));
                        plays++;
                    }
                }
                if (seat.PlayingVars.State == PlayingController.PlayingPhase.RoundEnding && seat.PlayingVars.EndRoundState == PlayingController.EndRoundPhase.AwaitingNext)
                {
                    // Each seat's point cards have moved to its score pile.
                    for (int p = 0; p < 4; p++)
                        Assert.Equal(v.PlayersCards[p].WinPile.Cards.ToCardArray().Count(c => ServerGame.GetCardPoints(table.Options, in c) != 0), table.m_table.Hands[p].ScoreCards.GetNumCards());
                    Click(game);
                    Assert.Equal(PlayingController.EndRoundPhase.Confirmed, table.getState().PlayingVars.EndRoundState);
                    clicks++;
                }
            }

            Assert.True(table.IsOver());
            Assert.True(continued);
            Assert.True(passes >= 6);
            Assert.True(plays >= GameTypes.TrickCount);
            Assert.True(clicks >= 1);
            Assert.False(table.DoesGameExist(null, false, false));

            GameStatistics statistics = game.GetPlayMode();
            statistics.Clear();
            Assert.True(statistics.LoadGamesOfType(GameStatistics.GameType.Unset));
            GameStatistics.GameRecord record = Assert.Single(statistics.GetGames());
            Assert.Equal(GameStatistics.GameType.Comp, record.GameMode);
            Assert.Equal(table.getVars().Players[0].Score, record.Players[record.UserPlayerIndex].Score);
            Assert.NotEqual(App.Cameras.AwardCatalog.Level.None, game.GetHudManager().GetAwardsList().D()[0].a());
        });

        /// <summary>
        /// Each card played, the player's at the screen and the computer players', moves from the
        /// hand to a free trick spot: the table follows the server only once the moving cards have landed.
        /// </summary>
        [Fact]
        public void PlayedCardsMoveToAFreeTrickSpot() => FlowTests.WithGame((form, game) =>
        {
            GameContext table = game.GetHeartsGame();
            Assert.True(table.PrepareSession(GameContext.SessionType.Quick));
            Assert.True(table.StartSession(false, null, false));
            table.BeginSession();
            game.SetMode(HeartsGame.GameMode.Menu);
            CardAtomGroup chosen = null;
            int plays = 0;
            bool[] moved = new bool[4];
            for (int step = 0; step < 5000 && plays < 6; step++)
            {
                form.oj += 0.05;
                form.Op = 0.05f;
                table.ai();
                GameContext.MainVars seat = table.getState();
                for (int p = 1; p < 4 && table.getVars().MainState == GameTypes.MainState.Scoring; p++)
                    moved[p] |= game.GetCards().isAnimGoingOn(p);
                if (table.getVars().MainState == GameTypes.MainState.Passing && seat.PassingVars.State == PassingController.PassingState.SelectCards)
                {
                    chosen ??= new HeartsPlayer(table.BuildMoveData(), HeartsPlayer.PlayerAction.PassCards, 0).GetPassCards();
                    int n = seat.PassingVars.Players[0].NumCardsPassed;
                    if (n < chosen.NumCards && table.m_table.Hands[0].PassPile.GetNumCards() == n && !game.GetCards().isAnyAnimGoingOn())
                        PressCard(game, new CardBasic(chosen.CardAt(n)));
                }
                if (table.getVars().MainState == GameTypes.MainState.Scoring && seat.PlayingVars.RoundState == PlayingController.RoundPhase.AwaitingHumanCard)
                {
                    Assert.Equal(0, table.m_table.Hands[0].TrickPile.GetNumCards());
                    Assert.True(PressCard(game, new CardBasic(new HeartsPlayer(table.BuildMoveData(), HeartsPlayer.PlayerAction.PlayCard, 0).ChooseCardToPlay())));
                    Assert.True(game.GetCards().isAnyAnimGoingOn());
                    plays++;
                }
            }
            Assert.Equal(6, plays);
            Assert.Equal(new[] { false, true, true, true }, moved);
        });
        /// <summary>Starts a local game as Local Play does; the passing is done by keys with the cards a computer player would pass.</summary>
        private static GameContext StartByKeys(HeartsGame game)
        {
            GameContext table = game.GetHeartsGame();
            Assert.True(table.PrepareSession(GameContext.SessionType.Quick));
            Assert.True(table.StartSession(false, null, false));
            table.BeginSession();
            game.SetMode(HeartsGame.GameMode.Menu);
            return table;
        }

        private static void Step(HeartsForm form, GameContext table, HeartsGame game, ref CardAtomGroup chosen)
        {
            form.oj += 0.05;
            form.Op = 0.05f;
            table.ai();
            GameContext.MainVars seat = table.getState();
            if (table.getVars().MainState != GameTypes.MainState.Passing || seat.PassingVars.State != PassingController.PassingState.SelectCards)
            {
                chosen = null;
                return;
            }
            chosen ??= new HeartsPlayer(table.BuildMoveData(), HeartsPlayer.PlayerAction.PassCards, 0).GetPassCards();
            int n = seat.PassingVars.Players[0].NumCardsPassed;
            if (n < chosen.NumCards && table.m_table.Hands[0].PassPile.GetNumCards() == n && !game.GetCards().isAnyAnimGoingOn())
                PressCard(game, new CardBasic(chosen.CardAt(n)));
        }

        /// <summary>Starts a game by keys and passes the first of the cards a computer player would pass, until the server counts it.</summary>
        private static CardAtomGroup PassOne(HeartsForm form, HeartsGame game, out GameContext table)
        {
            GameContext started = table = StartByKeys(game);
            TableTests.Run(form, started, 2000, () => started.getState().PassingVars.State == PassingController.PassingState.SelectCards);
            CardAtomGroup chosen = new HeartsPlayer(table.BuildMoveData(), HeartsPlayer.PlayerAction.PassCards, 0).GetPassCards();
            Assert.True(PressCard(game, new CardBasic(chosen.CardAt(0))));
            TableTests.Run(form, started, 2000, () => started.getVars().PassState.Players[0].PassedCount != 0 && !game.GetCards().isAnyAnimGoingOn());
            return chosen;
        }

        /// <summary>
        /// The card passed stays in the pass pile and counts as passed, the other two are passed by
        /// keys and none is refused (a refused pass undoes all the player's passing on the server,
        /// whose vars then take the computer players' pass piles back), and the three cards reach
        /// the seat passed to.
        /// </summary>
        private static void PassTheRest(HeartsForm form, GameContext table, HeartsGame game, CardAtomGroup chosen)
        {
            CardAtomGroup kept = chosen;
            Assert.True(table.m_table.Hands[0].PassPile.Cards[0].Matches(kept.CardAt(0)));
            Assert.Equal(1, table.getState().PassingVars.Players[0].NumCardsPassed);
            sbyte passed = 1;
            bool[] full = new bool[4];
            for (int step = 0; step < 2000 && table.getVars().MainState != GameTypes.MainState.Scoring; step++)
            {
                Step(form, table, game, ref chosen);
                ref GameTypes.GameVariables v = ref table.getVars();
                if (v.MainState != GameTypes.MainState.Passing)
                    continue;
                Assert.True(v.PassState.Players[0].PassedCount >= passed);
                passed = v.PassState.Players[0].PassedCount;
                for (int p = 1; p < 4 && table.getState().PassingVars.State == PassingController.PassingState.SelectCards; p++)
                {
                    Assert.False(full[p] && table.m_table.Hands[p].PassPile.GetNumCards() < 3);
                    full[p] |= table.m_table.Hands[p].PassPile.GetNumCards() == 3;
                }
            }
            ref GameTypes.GameVariables end = ref table.getVars();
            Assert.Equal(GameTypes.MainState.Scoring, end.MainState);
            // The seat passed to holds the three cards (or has led the 2 of clubs among them).
            ref GameTypes.PlayerPiles target = ref end.PlayersCards[end.PassState.Players[0].TargetPlayer];
            for (int i = 0; i < 3; i++)
                Assert.True(target.Hand.Cards.ContainsCard(new CardBasic(kept.CardAt(i))) || target.PlayPile.Cards.ContainsCard(new CardBasic(kept.CardAt(i))));
        }

        /// <summary>Continue Game for a game left with one of the player's cards passed goes on from there.</summary>
        [Fact]
        public void PassingLeftHalfDoneGoesOnFromThePassedCardWhenContinued() => FlowTests.WithGame((form, game) =>
        {
            CardAtomGroup chosen = PassOne(form, game, out GameContext table);
            // Leaving the table saves the game; Continue Game loads it back.
            table.z();
            table.ResetSession();
            table = StartByKeys(game);
            table.ai();
            PassTheRest(form, table, game, chosen);
        });

        /// <summary>
        /// Vars the server sends again while the player passes (as an internal error asks it to),
        /// which hold the cards passed so far in the pass pile, leave the passing going on from there.
        /// </summary>
        [Fact]
        public void PassingGoesOnWhenTheServerSendsItsVarsAgain() => FlowTests.WithGame((form, game) =>
        {
            CardAtomGroup chosen = PassOne(form, game, out GameContext table);
            // The client takes vars again once those it last got are a few seconds old.
            form.oj += 5;
            table.internalError();
            table.ai();
            PassTheRest(form, table, game, chosen);
        });

        /// <summary>
        /// Passing by the pointer: a click passes the card under it, a second click with the pointer
        /// left where it was passes the card the hand has since brought under it rather than taking
        /// the first one back, and a click on the pass spot takes the last card passed back.
        /// </summary>
        [Fact]
        public void ASecondClickOnTheHandPassesTheCardNowUnderThePointer()
        {
            using LaidOutTable laid = new LaidOutTable();
            GameContext table = laid.Table;
            HeartsForm form = laid.Game.GetProgram();
            HeartsGame.LayoutVars lv = laid.Game.GetLayoutVars();
            Vector2[] at = { lv.PlayersHandPosFour[0], lv.PlayersHandPosFour[0], lv.PassPilePosLeftFour[0] };
            for (int click = 0; click < 4; click++)
            {
                int step = 0;
                TableTests.Run(form, table, 2000, () => step++ >= 60 && table.getState().PassingVars.State == PassingController.PassingState.SelectCards && !laid.Game.GetCards().isAnyAnimGoingOn());
                Assert.Equal(click < 3 ? click : 1, table.m_table.Hands[0].PassPile.GetNumCards());
                if (click == 3)
                    break;
                if (click != 1)
                    table.A(new Vector2(at[click].X / Metrics.LayoutWidth * 2f - 1f, 1f - at[click].Y / Metrics.LayoutHeight * 2f));
                table.A((sbyte)0, true);
            }
        }

        /// <summary>
        /// Passing by the pointer low on a card: the card raised under it stays raised while the
        /// pointer moves a pixel to and fro (the raise leaves that part of its place uncovered), and a
        /// click there passes it.
        /// </summary>
        [Fact]
        public void APointerLowOnARaisedCardKeepsItRaisedAndAClickPassesIt()
        {
            using LaidOutTable laid = new LaidOutTable();
            GameContext table = laid.Table;
            HeartsForm form = laid.Game.GetProgram();
            Vector2 hand = laid.Game.GetLayoutVars().PlayersHandPosFour[0];
            void Point(float x, float y)
            {
                table.A(new Vector2(x / Metrics.LayoutWidth * 2f - 1f, 1f - y / Metrics.LayoutHeight * 2f));
                int frames = 0;
                TableTests.Run(form, table, 2000, () => frames++ >= 5 && !laid.Game.GetCards().isAnyAnimGoingOn());
            }
            int wait = 0;
            TableTests.Run(form, table, 2000, () => wait++ >= 60 && table.getState().PassingVars.State == PassingController.PassingState.SelectCards);
            // The hand's lower edge under its middle, found from below.
            float low = hand.Y + Metrics.LayoutHeight / 2f;
            while (low > hand.Y && table.getState().PassingVars.HoverCard < 0)
                Point(hand.X, --low);
            Point(hand.X, low -= 2f);
            sbyte raised = table.getState().PassingVars.HoverCard;
            Card chosen = table.m_table.Hands[0].Hand.Cards[raised];
            var card = (chosen.Suit, chosen.Rank);
            for (int move = 1; move <= 6; move++)
            {
                Point(hand.X + move % 2, low);
                Assert.Equal(raised, table.getState().PassingVars.HoverCard);
            }
            table.A((sbyte)0, true);
            TableTests.Run(form, table, 2000, () => table.m_table.Hands[0].PassPile.GetNumCards() == 1 && !laid.Game.GetCards().isAnyAnimGoingOn());
            Assert.Equal(card, (table.m_table.Hands[0].PassPile.Cards[0].Suit, table.m_table.Hands[0].PassPile.Cards[0].Rank));
        }

        /// <summary>
        /// A passed card clicked in the pass spot comes back to the hand once (the hand holds its
        /// thirteen cards, none twice, as the server does), and the three cards then passed reach
        /// the seat passed to.
        /// </summary>
        [Fact]
        public void APassedCardTakenBackComesBackOnce() => FlowTests.WithGame((form, game) =>
        {
            GameContext table = StartByKeys(game);
            CardGroup hand = table.m_table.Hands[0].Hand, pile = table.m_table.Hands[0].PassPile;
            void Run(Func<bool> until) => TableTests.Run(form, table, 2000, until);
            // A second into the passing, once the client holds the dealt hand it asked for.
            int frames = 0;
            Run(() => table.getState().PassingVars.State == PassingController.PassingState.SelectCards && frames++ == 20);
            CardAtomGroup chosen = new HeartsPlayer(table.BuildMoveData(), HeartsPlayer.PlayerAction.PassCards, 0).GetPassCards(), kept = chosen;
            Assert.True(PressCard(game, new CardBasic(chosen.CardAt(0))));
            Run(() => pile.GetNumCards() == 1 && !game.GetCards().isAnyAnimGoingOn());
            Assert.Equal(12, hand.GetNumCards());
            // The pointer over the passed card, then a click.
            for (int i = 0; i < 1600 && table.cardClickedIdx(pile) < 0; i++)
                table.A(new Vector2(i % 40 / 20f - 0.975f, i / 40 / 20f - 0.975f));
            Click(game);
            Run(() => pile.GetNumCards() == 0 && !game.GetCards().isAnyAnimGoingOn());
            Assert.Equal(13, hand.GetNumCards());
            Assert.Equal(13, hand.Cards.Take(13).Select(c => (c.Suit, c.Rank)).Distinct().Count());
            for (int step = 0; step < 4000 && table.getVars().MainState == GameTypes.MainState.Passing; step++)
                Step(form, table, game, ref chosen);
            Assert.Equal(Enumerable.Range(0, 3).Select(i => new CardBasic(kept.CardAt(i))).OrderBy(c => c.Suit).ThenBy(c => c.Rank), table.getVars().PassState.Players[0].CardsPassed.Take(3).OrderBy(c => c.Suit).ThenBy(c => c.Rank));
            // The hand plays with thirteen cards.
            Run(() => table.getState().PlayingVars.RoundState == PlayingController.RoundPhase.AwaitingHumanCard);
            Assert.Equal(13, hand.GetNumCards());
        });

        /// <summary>
        /// The server asks for the pass again (the player made no progress for its wait) while the
        /// card passed flies to the pass spot: the card lands there once, and the hand is not mended
        /// from the server's cards. A request that finds a card missing while no card moves mends it.
        /// </summary>
        [Fact]
        public void APassRequestWhileThePassedCardFliesLeavesItToLandOnce() => FlowTests.WithGame((form, game) =>
        {
            GameContext table = StartByKeys(game);
            CardGroup hand = table.m_table.Hands[0].Hand, pile = table.m_table.Hands[0].PassPile;
            int frames = 0;
            TableTests.Run(form, table, 2000, () => table.getState().PassingVars.State == PassingController.PassingState.SelectCards && frames++ == 20);
            // The hand's last card leaves it as its flight starts (the others only when they land).
            Assert.True(PressCard(game, new CardBasic(hand.GetCard(12))));
            // The server's wait for progress (15 s) ends while the card flies.
            form.oj += 15;
            TableTests.Run(form, table, 2000, () => !game.GetCards().isAnyAnimGoingOn());
            Assert.Equal((12, 1), (hand.GetNumCards(), pile.GetNumCards()));
            // A card gone from the hand while no card moves: the next request mends the hand from the server's.
            hand.RemoveCard(0, false);
            form.oj += 15;
            TableTests.Run(form, table, 2000, () => hand.GetNumCards() == 12 && !game.GetCards().isAnyAnimGoingOn());
            Assert.Equal((12, 1), (hand.GetNumCards(), pile.GetNumCards()));
        });

        private static CardBasic ComputersCard(GameContext table) => new CardBasic(new HeartsPlayer(table.BuildMoveData(), HeartsPlayer.PlayerAction.PlayCard, 0).ChooseCardToPlay());

        /// <summary>
        /// By keys alone: a player who thinks past the server's wait (after which it asks for the card
        /// again) is still asked for a card, no card of a taken trick waiting as one the server has
        /// not seen, and Enter at the hand's scores goes on as a click does.
        /// </summary>
        [Fact]
        public void KeysAloneGoOnPastALongThinkAndTheHandsScores() => FlowTests.WithGame((form, game) =>
        {
            GameContext table = StartByKeys(game);
            CardAtomGroup chosen = null;
            bool thought = false, scores = false;
            for (int step = 0; step < 20000 && !scores; step++)
            {
                Step(form, table, game, ref chosen);
                GameContext.MainVars seat = table.getState();
                if (table.getVars().MainState == GameTypes.MainState.Scoring && seat.PlayingVars.RoundState == PlayingController.RoundPhase.AwaitingHumanCard)
                {
                    if (!thought && table.getVars().RoundState.NumRounds > 0)
                    {
                        // The server asks for the card again (HandlePlayCardRequest), which takes a
                        // waiting card of a taken trick for a play it has missed and reverts the hand.
                        Assert.False(table.A(in seat.PlayingVars.Players[0].CardToPlay));
                        for (int i = 0; i < 400; i++)
                            Step(form, table, game, ref chosen);
                        Assert.Equal(PlayingController.RoundPhase.AwaitingHumanCard, seat.PlayingVars.RoundState);
                        thought = true;
                    }
                    PressCard(game, ComputersCard(table));
                }
                if (seat.PlayingVars.State == PlayingController.PlayingPhase.RoundEnding && seat.PlayingVars.EndRoundState == PlayingController.EndRoundPhase.AwaitingNext)
                {
                    Assert.True(Key(game, KeyCode.Enter));
                    Assert.Equal(PlayingController.EndRoundPhase.Confirmed, seat.PlayingVars.EndRoundState);
                    scores = true;
                }
            }
            Assert.True(thought);
            Assert.True(scores);
        });

        /// <summary>
        /// A leader at the screen who can take every trick left (the server's flag, as CheckShootTheMoon
        /// sets it) claims them before a card is led, as the server waits for: the hand ends there, and
        /// its replay holds every trick of the hand.
        /// </summary>
        [Fact]
        public void LeaderWhoCanTakeEveryTrickLeftClaimsThemAndTheReplayHoldsTheHand() => FlowTests.WithGame((form, game) =>
        {
            GameContext table = StartByKeys(game);
            CardAtomGroup chosen = null;
            bool flagged = false;
            for (int step = 0; step < 50000 && !(flagged && table.getVars().MainState == GameTypes.MainState.RoundOver); step++)
            {
                Step(form, table, game, ref chosen);
                ref GameTypes.GameVariables v = ref table.getVars();
                GameContext.MainVars seat = table.getState();
                if (!flagged && v.MainState == GameTypes.MainState.Scoring && v.RoundState.NumRounds > 0 && v.RoundState.Leader == 0 && v.RoundState.CurPlayer == 0
                    && seat.PlayingVars.RoundState == PlayingController.RoundPhase.Resolving)
                {
                    v.RoundState.Players[0].CanTakeAllTricks = 1;
                    flagged = true;
                }
                if (v.MainState == GameTypes.MainState.Scoring && seat.PlayingVars.RoundState == PlayingController.RoundPhase.AwaitingHumanCard)
                    PressCard(game, ComputersCard(table));
                if (seat.PlayingVars.State == PlayingController.PlayingPhase.RoundEnding && seat.PlayingVars.EndRoundState == PlayingController.EndRoundPhase.AwaitingNext)
                    Click(game);
            }
            Assert.True(flagged);
            Assert.Equal(GameTypes.MainState.RoundOver, table.getVars().MainState);
            var replay = table.D().GetClientNotifier().GetGame();
            Assert.Equal(table.getVars().StartNumCardsPerPlayer, replay.Hands[replay.Hands.Count - 1].Tricks.Count);
        });
    }

    /// <summary>
    /// A local game with graphics, its table laid out from the layout values as the program does
    /// when its window changes, the cards dealt (one form for the class: a second form's first
    /// frame in the same process does not start).
    /// </summary>
    public sealed class LaidOutTable : IDisposable
    {
        public readonly HeartsGame Game;
        public readonly GameContext Table;
        private readonly HeartsForm form;
        private readonly string home = Path.Combine(Path.GetTempPath(), "HeartsLayout_" + Guid.NewGuid().ToString("N"));
        private readonly string oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string folder = Directory.GetCurrentDirectory();

        public LaidOutTable()
        {
            Directory.CreateDirectory(home);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            string root = folder;
            while (!File.Exists(Path.Combine(root, "Assets", "Hearts", "Main", "PVars.json"))) root = Path.GetDirectoryName(root);
            Directory.SetCurrentDirectory(root);
            form = new HeartsForm(new string[0], true, null, null, "LocalGameTests", true, null, null, false);
            // One frame starts the graphics the table is projected through.
            form.RunOneFrame();
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Game = new HeartsGame(form, modules, "Game", 0);
            Game.StartSession(new Account2(form, modules, null, "Ann", null, "Ann", 42, null) { iK = true }, false, false);
            Table = Game.GetHeartsGame();
            Table.PrepareSession(GameContext.SessionType.Quick);
            Table.StartSession(false, null, false);
            Table.BeginSession();
            for (int step = 0; step < 100 && Table.getVars().MainState != GameTypes.MainState.Passing; step++)
                Table.ai();
            Game.UpdateGame();
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(folder);
            form.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldHome);
            if (Directory.Exists(home))
                Directory.Delete(home, true);
        }
    }

    [Collection("Files")]
    public class TableLayoutTests : IClassFixture<LaidOutTable>
    {
        private readonly HeartsGame game;
        private readonly GameContext table;

        public TableLayoutTests(LaidOutTable fixture)
        {
            game = fixture.Game;
            table = fixture.Table;
        }

        /// <summary>
        /// The table's groups stand where the layout values put them: the four hands on their four
        /// sides (the player at the screen at the bottom), the trick spots between them, and the
        /// hand's cards spread across it from left to right.
        /// </summary>
        [Fact]
        public void TableGroupsStandWhereTheLayoutPutsThem()
        {
            HeartsGame.LayoutVars lv = game.GetLayoutVars();
            Vector3[] hands = new Vector3[4];
            Vector3 middle = Vector3.Zero;
            for (int seat = 0; seat < 4; seat++)
            {
                GameContext.PlayerCardSet cards = table.m_table.Hands[seat];
                hands[seat] = cards.Hand.GroupData.Pos;
                middle += cards.TrickPile.GroupData.Pos / 4f;
                AssertAt(lv.PlayersHandPosFour[seat], hands[seat]);
                AssertAt(lv.PlayPilePosFour[seat], cards.TrickPile.GroupData.Pos);
            }
            Assert.True(hands[0].Y < middle.Y && hands[2].Y > middle.Y && hands[1].X < middle.X && hands[3].X > middle.X);
            for (int seat = 0; seat < 4; seat++)
                Assert.True(Vector3.Distance(table.m_table.Hands[seat].TrickPile.GroupData.Pos, middle) < Vector3.Distance(hands[seat], middle));
            CardGroup hand = table.m_table.Hands[0].Hand;
            Assert.Equal(table.getVars().StartNumCardsPerPlayer, hand.GetNumCards());
            Assert.True(hand.Cards[0].Position.X < 0f && hand.Cards[hand.GetNumCards() - 1].Position.X > 0f);
        }

        /// <summary>
        /// A card moving from a hand to its trick spot (the move a played card makes) is drawn, frame
        /// after frame, flat on the table part way between the two, and lands in the trick face up.
        /// </summary>
        [Fact]
        public void AMovingCardIsDrawnBetweenHandAndTrick()
        {
            Cards cards = game.GetCards();
            GameContext.PlayerCardSet seat = table.m_table.Hands[1];
            cards.A((sbyte)1);
            Assert.True(cards.A(seat.Hand, seat.TrickPile, 0, true, 1f, null, true));
            game.GetProgram().Op = 0.5f;
            cards.UpdateAll();
            cards.UpdateAll();
            table.ad();
            table.ad();
            Cards.CardPile pile = cards.Piles[1];
            Assert.Equal(0f, pile.Cards[0].PrevCard.Rotation.X, 3);
            Vector3 at = Vector3.Transform(pile.Cards[0].PrevCard.Position, pile.Group.FN);
            Vector3 from = seat.Hand.GroupData.Pos, to = seat.TrickPile.GroupData.Pos;
            Assert.True(Vector3.Distance(at, from) < Vector3.Distance(to, from) && Vector3.Distance(at, to) < Vector3.Distance(to, from), $"{at} is not between {from} and {to}");
            cards.UpdateAll();
            cards.UpdateAll();
            Assert.False(cards.isAnyAnimGoingOn());
            Assert.Equal(1, seat.TrickPile.GetNumCards());
            Assert.True(seat.TrickPile.Cards[0].IsFaceUp);
        }

        /// <summary>
        /// A card moving face down (hand to pass pile) flies turned over, so it is drawn with both
        /// sides and its back, not its face seen from behind, is the side turned up.
        /// </summary>
        [Fact]
        public void AMovingFaceDownCardShowsItsBack()
        {
            Cards cards = game.GetCards();
            GameContext.PlayerCardSet seat = table.m_table.Hands[3];
            Assert.False(seat.Hand.Cards[0].IsFaceUp);
            cards.A((sbyte)2);
            Assert.True(cards.A(seat.Hand, seat.PassPile, 0, false, 1f, null, true));
            game.GetProgram().Op = 0.5f;
            cards.UpdateAll();
            table.ad();
            Cards.CardData flying = cards.Piles[2].Cards[0];
            cards.GetCardMatrix(cards.Piles[2].Group, flying.PrevCard, out Microsoft.Xna.Framework.Matrix m);
            Assert.True(flying.PrevCard.ez);
            Assert.True(m.M33 < 0f);
            cards.UpdateAll();
            cards.UpdateAll();
            Assert.False(cards.isAnyAnimGoingOn());
            Assert.False(seat.PassPile.Cards[seat.PassPile.GetNumCards() - 1].IsFaceUp);
        }

        /// <summary>A card of the fanned hand raised as passing raises it (along its turn) keeps its turn.</summary>
        [Fact]
        public void ARaisedHandCardKeepsItsTurn()
        {
            Card card = new Card(table.m_table.Hands[0].Hand.Cards[0], false);
            float turn = card.Rotation.Z;
            Assert.NotEqual(0f, turn);
            card.setPosition(card.Position.X - (float)Math.Sin(turn), card.Position.Y + (float)Math.Cos(turn), card.Position.Z, true, false);
            Assert.Equal(turn, card.Rotation.Z);
            Assert.Equal(card.Position, card.FA);
        }

        /// <summary>
        /// A new hand's deal first gathers the last hand's score piles into the deck, one pile after
        /// the other, then the won-trick piles (the server has already emptied its own): the piles
        /// leave their seats and the deck holds their cards once.
        /// </summary>
        [Fact]
        public void TheDealGathersTheScorePilesIntoTheDeck()
        {
            PlayingController playing = (PlayingController)typeof(GameContext).GetField("playing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(table);
            playing.InitializePlaying(false);
            ref GameTypes.GameVariables v = ref table.getVars();
            GameTypes.MainState state = v.MainState;
            v.MainState = GameTypes.MainState.Dealing;
            for (int seat = 1; seat < 3; seat++)
                for (int i = 0; i < 3; i++)
                    table.m_table.Hands[seat].ScoreCards.A(true, Cards.Suit.Hearts, (Cards.Rank)(2 + 3 * seat + i), 0, true);
            for (int i = 0; i < 4; i++)
                table.m_table.Hands[3].WonPile.A(false, Cards.Suit.Clubs, (Cards.Rank)(2 + i), 0, true);
            playing.DealNextCard(0);
            game.GetProgram().Op = 0.5f;
            for (int frame = 0; frame < 100 && game.GetCards().isAnyAnimGoingOn(); frame++)
                game.GetCards().UpdateAll();
            v.MainState = state;
            Assert.Equal(0, table.m_table.Hands[1].ScoreCards.GetNumCards() + table.m_table.Hands[2].ScoreCards.GetNumCards() + table.m_table.Hands[3].WonPile.GetNumCards());
            Assert.Equal(10, table.m_table.Deck.GetNumCards());
            table.m_table.Deck.t();
        }

        /// <summary>A layout position (layout units) projected onto the table is where the group stands.</summary>
        private void AssertAt(Vector2 layout, Vector3 pos)
        {
            Vector2 pixels = layout * game.GetProgram().RenderState.MP;
            Assert.True(game.GetCards().TryProject(in pixels, 0f, out Vector3 at));
            Assert.True(Vector3.Distance(at, pos) < 0.01f, $"{pos} is not at {at}");
        }
    }
}
