using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using App.Menus;
using CardsCore;
using Game;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// Whole games of four computer players, run by the local game's server (ServerGame) and
    /// computer players (HeartsPlayer) as GameContext joins them, under the default rules.
    /// </summary>
    public class GameRulesTests
    {
        // The server reads only its form's clock and log sink; a form that never ran will do.
        private static HeartsForm Form() => (HeartsForm)RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm));

        private static GameContext NewGame()
        {
            GameContext context = new GameContext(null);
            Assert.True(context.CreateLocalServer(Form(), GameContext.SessionType.Quick, 4, -1, null));
            return context;
        }

        private static List<CardBasic> CardList(CardBasicGroup group) => group.ToCardArray().ToList();

        private static int Points(CardBasic c)
        {
            if (c.Suit == Cards.Suit.Hearts)
                return 1;
            return c.HasSuitAndRank(Cards.Suit.Spades, Cards.Rank.Queen) ? 13 : 0;
        }

        /// <summary>Watches a game step by step and checks every rule it can see.</summary>
        private sealed class Referee
        {
            private readonly List<List<CardBasic>> dealt = new List<List<CardBasic>>();
            private readonly List<int> passOffsets = new List<int>();
            private readonly List<(sbyte Seat, CardBasic Card)> trick = new List<(sbyte, CardBasic)>();
            private short[] scoresBefore = new short[4];
            private bool heartsBroken;
            private bool firstCardOfHand;
            private bool passChecked;
            public int Hands;
            public int Tricks;

            public void Watch(GameContext context, ref GameTypes.GameVariables before)
            {
                ref GameTypes.GameVariables v = ref context.getVars();
                if (before.MainState == GameTypes.MainState.Dealing && v.MainState == GameTypes.MainState.Passing)
                    OnDealt(ref v);
                if (before.MainState != GameTypes.MainState.Scoring && v.MainState == GameTypes.MainState.Scoring)
                    OnPassed(ref v);
                if (before.MainState == GameTypes.MainState.Scoring)
                    OnPlay(ref before, ref v);
            }

            private void OnDealt(ref GameTypes.GameVariables v)
            {
                dealt.Clear();
                List<CardBasic> all = new List<CardBasic>();
                for (int p = 0; p < 4; p++)
                {
                    dealt.Add(CardList(v.PlayersCards[p].Hand.Cards));
                    Assert.Equal(13, dealt[p].Count);
                    all.AddRange(dealt[p]);
                }
                Assert.Equal(52, all.Distinct().Count());
                for (int p = 0; p < 4; p++)
                    scoresBefore[p] = v.Players[p].Score;
                heartsBroken = false;
                firstCardOfHand = true;
                passChecked = false;
            }

            private void OnPassed(ref GameTypes.GameVariables v)
            {
                if (passChecked || dealt.Count == 0)
                    return;
                passChecked = true;
                bool hold = v.PassState.PassDirection == GameTypes.PassDirection.Random;
                passOffsets.Add(hold ? 0 : (v.PassState.Players[0].TargetPlayer + 4) % 4);
                for (int p = 0; p < 4; p++)
                {
                    List<CardBasic> expected = new List<CardBasic>(dealt[p]);
                    if (!hold)
                    {
                        Assert.Equal((p + passOffsets[passOffsets.Count - 1]) % 4, (int)v.PassState.Players[p].TargetPlayer);
                        Assert.Equal(3, (int)v.PassState.Players[p].PassedCount);
                        for (int q = 0; q < 4; q++)
                        {
                            for (int c = 0; c < 3; c++)
                            {
                                CardBasic card = v.PassState.Players[q].CardsPassed[c];
                                if (q == p)
                                    Assert.True(expected.Remove(card));
                                if (v.PassState.Players[q].TargetPlayer == p)
                                    expected.Add(card);
                            }
                        }
                    }
                    // The step that ends passing also plays the first card.
                    List<CardBasic> held = CardList(v.PlayersCards[p].Hand.Cards).Concat(CardList(v.PlayersCards[p].PlayPile.Cards)).ToList();
                    Assert.Equal(expected.OrderBy(c => c.Suit).ThenBy(c => c.Rank), held.OrderBy(c => c.Suit).ThenBy(c => c.Rank));
                }
                trick.Clear();
                for (sbyte p = 0; p < 4; p++)
                {
                    foreach (CardBasic card in CardList(v.PlayersCards[p].PlayPile.Cards))
                    {
                        Assert.True(card.HasSuitAndRank(Cards.Suit.Clubs, Cards.Rank.Two), "the two of clubs leads");
                        trick.Add((p, card));
                    }
                }
                Assert.Single(trick);
                firstCardOfHand = false;
            }

            private void OnPlay(ref GameTypes.GameVariables before, ref GameTypes.GameVariables v)
            {
                if (before.RoundState.WaitingForShootType <= 0)
                {
                    sbyte seat = before.RoundState.CurPlayer;
                    List<CardBasic> handBefore = CardList(before.PlayersCards[seat].Hand.Cards);
                    List<CardBasic> handAfter = CardList(v.PlayersCards[seat].Hand.Cards);
                    List<CardBasic> played = handBefore.Where(c => !handAfter.Contains(c)).ToList();
                    if (played.Count == 1 && handAfter.Count == handBefore.Count - 1)
                        OnCard(seat, played[0], handBefore, ref v);
                    else
                        trick.Clear();
                }
                if (v.MainState == GameTypes.MainState.RoundOver || v.MainState == GameTypes.MainState.WaitingForShoot)
                    OnHandScored(ref v);
            }

            private void OnCard(sbyte seat, CardBasic card, List<CardBasic> handBefore, ref GameTypes.GameVariables v)
            {
                if (firstCardOfHand)
                {
                    Assert.True(card.HasSuitAndRank(Cards.Suit.Clubs, Cards.Rank.Two), "the two of clubs leads");
                    firstCardOfHand = false;
                }
                if (trick.Count == 0)
                {
                    if (card.Suit == Cards.Suit.Hearts && !heartsBroken)
                        Assert.True(handBefore.All(c => c.Suit == Cards.Suit.Hearts), "hearts led before broken");
                }
                else
                {
                    Cards.Suit led = trick[0].Card.Suit;
                    if (card.Suit != led)
                        Assert.True(handBefore.All(c => c.Suit != led), "suit not followed");
                }
                if (card.Suit == Cards.Suit.Hearts)
                    heartsBroken = true;
                trick.Add((seat, card));
                if (trick.Count < 4)
                    return;
                (sbyte Seat, CardBasic Card) best = trick[0];
                foreach ((sbyte Seat, CardBasic Card) play in trick)
                {
                    if (play.Card.Suit == best.Card.Suit && play.Card.Rank > best.Card.Rank)
                        best = play;
                }
                List<CardBasic> won = CardList(v.PlayersCards[best.Seat].WinPile.Cards);
                Assert.True(trick.All(play => won.Contains(play.Card)), "the trick goes to the highest card of the led suit");
                Tricks++;
                trick.Clear();
            }

            private void OnHandScored(ref GameTypes.GameVariables v)
            {
                Hands++;
                int[] points = new int[4];
                for (int p = 0; p < 4; p++)
                    points[p] = CardList(v.PlayersCards[p].WinPile.Cards).Sum(Points);
                Assert.Equal(26, points.Sum());
                int shooter = System.Array.IndexOf(points, 26);
                for (int p = 0; p < 4; p++)
                {
                    int delta = v.Players[p].Score - scoresBefore[p];
                    if (shooter < 0)
                        Assert.Equal(points[p], delta);
                    else if (v.RoundState.Players[shooter].ShootType == 1)
                        Assert.Equal(p == shooter ? -26 : 0, delta);
                    else
                        Assert.Equal(p == shooter ? 0 : 26, delta);
                    scoresBefore[p] = v.Players[p].Score;
                }
            }

            public void CheckPassCycle()
            {
                // Passing goes left, right, across, then a hand without passing, and again.
                int[] cycle = { 1, 3, 2, 0 };
                for (int h = 0; h < passOffsets.Count; h++)
                    Assert.Equal(cycle[h % 4], passOffsets[h]);
            }
        }

        private static void Play(GameContext context, Referee referee, int maxSteps = 200000)
        {
            for (int i = 0; i < maxSteps && !context.IsOver(); i++)
            {
                GameTypes.GameVariables before = context.getVars();
                before.CopyFrom(in context.getVars());
                Assert.True(context.Step());
                referee?.Watch(context, ref before);
            }
            Assert.True(context.IsOver(), "the game did not end");
        }

        [Fact]
        public void WholeGameFollowsTheDefaultRules()
        {
            GameContext context = NewGame();
            Referee referee = new Referee();
            Play(context, referee);

            ref GameTypes.GameVariables v = ref context.getVars();
            short[] scores = v.Players.Take(4).Select(p => p.Score).ToArray();
            int limit = context.Options.GetWinScore();
            Assert.Equal(100, limit);
            Assert.True(scores.Max() >= limit);
            Assert.True(v.GameOver);
            Assert.True(v.NumGameWinners >= 1);
            for (int w = 0; w < v.NumGameWinners; w++)
                Assert.Equal(scores.Min(), scores[v.GameWinners[w]]);
            Assert.True(referee.Hands >= 2);
            Assert.True(referee.Tricks > 0);
            referee.CheckPassCycle();
        }

        [Fact]
        public void CardPointsAreTheQueenOfSpadesAndHearts()
        {
            GameOptions rules = new GameContext(null).Options;
            Assert.Equal(13, ServerGame.GetCardPoints(rules, new CardBasic(Cards.Suit.Spades, Cards.Rank.Queen)));
            Assert.Equal(1, ServerGame.GetCardPoints(rules, new CardBasic(Cards.Suit.Hearts, Cards.Rank.AceHigh)));
            Assert.Equal(0, ServerGame.GetCardPoints(rules, new CardBasic(Cards.Suit.Diamonds, Cards.Rank.Jack)));
            Assert.Equal(26, rules.GetTotalPoints());
        }

        /// <summary>
        /// A hand where one player took every point card: the shooter picks (default rules) and
        /// either the three others get 26 each or the shooter loses 26.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void ShootingTheMoonScoresTwentySixForTheOthers(sbyte choice)
        {
            GameContext context = NewGame();
            while (context.getVars().MainState != GameTypes.MainState.Scoring)
                Assert.True(context.Step());
            ref GameTypes.GameVariables v = ref context.getVars();
            List<CardBasic> deck = new List<CardBasic>();
            for (int p = 0; p < 4; p++)
            {
                ref GameTypes.PlayerPiles piles = ref v.PlayersCards[p];
                deck.AddRange(CardList(piles.Hand.Cards).Concat(CardList(piles.PlayPile.Cards)).Concat(CardList(piles.WinPile.Cards)));
                piles.Hand.Cards.Clear();
                piles.PlayPile.Cards.Clear();
                piles.WinPile.Cards.Clear();
            }
            foreach (CardBasic card in deck)
                v.PlayersCards[Points(card) > 0 ? 2 : 1].WinPile.Cards.AddCard(in card);
            short[] before = v.Players.Take(4).Select(p => p.Score).ToArray();

            Assert.True(context.D().EndHand());
            Assert.Equal(3, v.RoundState.WaitingForShootType);
            Assert.True(context.D().HandleShootTypeMessage(2, new ProtocolHelper.ScoreInfo { Id = v.RoundState.NumRounds, Count = 2, Level = choice }));
            int[] gained = new int[4];
            for (int p = 0; p < 4; p++)
                gained[p] = v.Players[p].Score - before[p];
            Assert.Equal(choice == 0 ? new[] { 26, 26, 0, 26 } : new[] { 0, 0, -26, 0 }, gained);
        }

        [Fact]
        public void DamagedSavedGameIsRefused()
        {
            Assert.Null(GameContext.ReadSavedGame(new byte[] { 0xFF, 0xFF, 0xFF }));
            Assert.False(new GameContext(null).LoadGame(null, Form()));
        }

        /// <summary>A tournament round: the computer tables are played out by the simulator, the local table waits.</summary>
        [Fact]
        public void TournamentRoundFillsTheComputerTables()
        {
            GameContext context = new GameContext(null);
            App.Cameras.Tournament tournament = new App.Cameras.Tournament();
            tournament.PlayerCount = 4;
            tournament.Games = App.Cameras.Schedule.CreateLargeSchedule(true);
            tournament.Players = context.d(16);

            Assert.True(context.A(tournament, out bool didFill));
            Assert.True(didFill);
            App.Cameras.Schedule.Round2 round = tournament.GetCurrentGame();
            Assert.Equal(App.Cameras.Schedule.StartSide.Home, round.Matches[0].StartSide);
            for (int m = 1; m < round.Matches.Length; m++)
            {
                Assert.Equal(App.Cameras.Schedule.StartSide.Neutral, round.Matches[m].StartSide);
                Assert.True(round.Matches[m].Seats.Max(seat => seat.Table) > 0);
            }

            Assert.True(context.A(tournament, out didFill));
            Assert.False(didFill);
        }
    }
}
