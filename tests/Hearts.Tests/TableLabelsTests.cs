using System;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Core;
using App.Menus;
using Game;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>What the table shows beside the cards: the hints and each seat's score with the standings.</summary>
    [Collection("Files")]
    public class TableLabelsTests
    {
        /// <summary>The hint follows the hand's phase (hand 2's pass shows how to pass) until the second play start.</summary>
        [Fact]
        public void HintsFollowThePhaseAndClose()
        {
            GameContext.HintPanel hints = new GameContext(null).Hints;
            Assert.Null(hints.Lines(true));
            hints.Show();
            Assert.Same(GameContext.HintPanel.Texts[0], hints.Lines(true));
            hints.B();
            Assert.Same(GameContext.HintPanel.Texts[1], hints.Lines(false));
            Assert.Same(GameContext.HintPanel.Texts[0], hints.Lines(true));
            hints.B();
            Assert.Null(hints.Lines(true));
            hints.Show();
            hints.A();
            Assert.Null(hints.Lines(true));
            hints.B();
            Assert.Null(hints.Lines(false));
        }

        /// <summary>With no game the table's vars are there but not set up (the statistics check them before recording).</summary>
        [Fact]
        public void NoGameGivesVarsThatAreNotSetUp()
        {
            Assert.False(new GameContext(null).e().IsSetUp(false));
        }

        /// <summary>After a hand each seat's score label holds its score and the standings rank the seats; cleared standings are set again.</summary>
        [Fact]
        public void SeatScoresFollowTheGame() => FlowTests.WithGame((form, game) =>
        {
            GameContext table = game.GetHeartsGame();
            Assert.True(table.CreateLocalServer(form, GameContext.SessionType.Quick, 4, -1, null));
            for (int step = 0; step < 20000 && table.getVars().NumHandScoresCounter < 1; step++)
                table.ai();
            Assert.Equal(1, table.getVars().NumHandScoresCounter);
            short[] scores = table.getVars().Players.Take(4).Select(player => player.Score).ToArray();
            Assert.Equal(scores, table.ScoreLabels.Take(4).Select(label => label.Score));
            // A player who shoots the moon may take the points off his own score (the others then score none).
            Assert.Contains(scores, s => s != 0);
            Assert.Equal(scores.Min(), scores[table.Scores.GetEntry(0).Slot]);
            Assert.Equal(scores.Max(), scores[table.Scores.GetEntry(3).Slot]);

            table.Scores.Clear();
            Assert.Null(table.Scores.GetEntry(0).Name);
            table.ai();
            Assert.Equal(scores.Min(), table.Scores.GetEntry(0).Score);
        });
    }
}
