using App.Cameras;
using App.Core;
using Engine;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    public class NamesTests
    {

        [Fact]
        public void ButtonZoomScalesAroundTheCentre()
        {
            Dimension d = new Dimension(10f, 20f, 100f, 50f);
            Dimension z = DimensionExtensions.ScaleBy(in d, 0.8f);
            Assert.Equal(d.CenterX, z.CenterX, 3);
            Assert.Equal(d.CenterY, z.CenterY, 3);
            Assert.Equal(80f, z.W, 3);
            Assert.Equal(40f, z.H, 3);
        }

        [Fact]
        public void LocalizedTextReadsAsAProperty()
        {
            Assert.Equal("Hello", new LocalizedText("Hello").Text);
            Assert.Null(new LocalizedText().Text);
        }

        [Fact]
        public void TournamentTableColumnsAreTheStatsGamesWinsLossesAndScore()
        {
            Schedule.PlayerStats stats = new Schedule.PlayerStats { Wins = 3, Losses = 1, Draws = 2 };
            Assert.Equal(6u, stats.A());
            Assert.Equal(3u, stats.btE);
            Assert.Equal(1u, stats.btF);
            Assert.Equal(32u, stats.C());
        }
    }
}
