using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Cameras;
using App.Core;
using App.Menus;
using Engine;
using Game;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>The local game's client and server keep in step.</summary>
    [Collection("Files")]
    public class FlowTests
    {
        /// <summary>A form and a game with Ann's session started, in a home folder of its own.</summary>
        internal static void WithGame(Action<HeartsForm, HeartsGame> test)
        {
            string home = Path.Combine(Path.GetTempPath(), "HeartsFlow_" + Guid.NewGuid().ToString("N"));
            string oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Directory.CreateDirectory(home);
            // Windows other tests left are finalized before this form's graphics start, and this
            // form's when they end: a window finalized while another draws crashes the test host.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            HeartsForm form = null;
            try
            {
                form = new HeartsForm(new string[0], true, null, null, "FlowTests", true, null, null, false);
                LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                HeartsGame game = new HeartsGame(form, modules, "Game", 0);
                game.StartSession(new Account2(form, modules, null, "Ann", null, "Ann", 42, null) { iK = true }, false, false);
                test(form, game);
            }
            finally
            {
                form?.Dispose();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldHome);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }

        /// <summary>
        /// When passing starts the local player's client asks the server for the dealt hands: the
        /// answer is taken at once (it is not a repeat of the deal's vars), so the client holds its
        /// hand well within the four seconds after which it would ask again.
        /// </summary>
        [Fact]
        public void ClientHoldsItsDealtHandAsSoonAsPassingStarts() => WithGame((form, game) =>
        {
            GameContext table = game.GetHeartsGame();
            Assert.True(table.PrepareSession(GameContext.SessionType.Quick));
            Assert.True(table.StartSession(false, null, false));
            table.BeginSession();
            for (int step = 0; step < 100 && table.getVars().MainState != GameTypes.MainState.Passing; step++)
            {
                form.oj += 0.05;
                table.ai();
            }
            Assert.Equal(GameTypes.MainState.Passing, table.getVars().MainState);
            PlayerClient client = table.getClient(0);
            for (int step = 0; step < 20; step++)
            {
                form.oj += 0.05;
                table.ai();
            }
            Assert.True(client.HasValidVars());
            Assert.Equal(table.getVars().StartNumCardsPerPlayer, client.GetVarsRef().PlayersCards[0].Hand.CountCards());
        });

        /// <summary>
        /// Statistics, Transfer: closing the notice leads on to the Export / Import choice, as a
        /// dialog's callback finds it closed (the language list's callback still finds its own).
        /// </summary>
        [Fact]
        public void TransferOffersExportAndImportOnceItsNoticeIsClosed() => WithGame((form, game) =>
        {
            App.Widgets.WindowManager menu = game.GetMenu();
            menu.a(true);
            game.GetHudManager().StartTransfer();
            menu.CloseDialog();
            Assert.Equal("Export", menu.GetLastDialog().FindButton("DialogButton0").GetText());
        });

        /// <summary>
        /// A finished tournament's trophy (as the tournament screen builds it for the player's
        /// place) goes into the player's cabinet, which keeps it on disk, and only once.
        /// </summary>
        [Fact]
        public void TournamentTrophyGoesIntoThePlayersCabinetOnce() => WithGame((form, game) =>
        {
            Tournament tournament = game.GetSavedGameStore();
            tournament.PlayerCount = 4;
            Assert.True(tournament.BuildGames());
            Assert.True(tournament.CreatePlayers());
            UserCabinet.Trophy trophy = new UserCabinet.Trophy { Title = tournament.Players[0].Name, Kind = TrophyRenderer.TrophyKind.Gold, Label = "Sprint", Date = DateTime.Now, Tier = TrophyRenderer.TrophyTier.Tier2 };

            Assert.True(tournament.AddTrophy(trophy));
            Assert.True(tournament.Added);
            Assert.False(tournament.AddTrophy(trophy));
            UserCabinet saved = new UserCabinet(game.GetProgram(), game.GetProgram().GetPrimaryKey(), game.GetProgram().a("Users", false), "Ann");
            Assert.True(saved.Load());
            UserCabinet.Trophy kept = Assert.Single(saved.GetData().Trophies);
            Assert.Equal(TrophyRenderer.TrophyKind.Gold, kept.Kind);
            Assert.Equal(tournament.Players[0].Name, kept.Title);
        });

        /// <summary>A saved tournament that the player closes is gone: it does not load again.</summary>
        [Fact]
        public void AClosedTournamentIsNotLoadedAgain() => WithGame((form, game) =>
        {
            Tournament tournament = game.GetSavedGameStore();
            tournament.PlayerCount = 4;
            Assert.True(tournament.BuildGames());
            Assert.True(tournament.CreatePlayers());
            Assert.True(tournament.Save());

            tournament.Close();
            Assert.False(tournament.Load());
        });

        /// <summary>
        /// Statistics: a game played today is charted, its Games Played bar standing on the
        /// range's last (today's) point and every earlier point empty, plotted inside its panel.
        /// </summary>
        [Fact]
        public void StatisticsChartsTodaysGameOnTheRangesLastPoint() => WithGame((form, game) =>
        {
            GameStatistics statistics = game.GetPlayMode();
            GameStatistics.PlayerRecord[] players = new GameStatistics.PlayerRecord[4];
            for (sbyte seat = 0; seat < 4; seat++)
                players[seat] = new GameStatistics.PlayerRecord { Seat = seat, Name = seat == 0 ? "Ann" : "AI" + seat, PlayerId = (ushort)seat, Score = (short)(seat * 10) };
            statistics.GetGames().Add(new GameStatistics.GameRecord { Date = CalendarDate.Today(), GameMode = GameStatistics.GameType.Comp, UserPlayerIndex = 0, Players = players });
            Assert.True(statistics.TrySaveGames());
            statistics.Clear();

            // The screens are registered as the program does once its window is up.
            ((App.Widgets.ScreenHost)game.GetStateMachine()).Initialize();
            game.GetStateMachine().GoTo(GameScreen.StatState, null);
            ChartView chart = (ChartView)typeof(StatisticsScreen).GetField("BarStatsChart", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.GetStateMachine().Statistics);
            ChartView.ChartSeries bars = Assert.Single(chart.Series);
            Assert.Equal(chart.GetHorzMarkCount(), bars.Points.Count);
            Assert.Equal(1m, bars.Points[bars.Points.Count - 1].Value);
            Assert.All(bars.Points.Take(bars.Points.Count - 1), point => Assert.Equal(0m, point.Value));

            // Shown, the chart takes its place in the screen's chart panel and plots inside it.
            game.GetStateMachine().Statistics.OnShow();
            Dimension box = chart.Bounds;
            Dimension plot = (Dimension)typeof(ChartView).GetField("plotArea", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
            Assert.True(plot.W > 0f && plot.H > 0f && plot.X >= box.X && plot.Y >= box.Y && plot.X + plot.W <= box.X + box.W && plot.Y + plot.H <= box.Y + box.H, $"plot {plot.X},{plot.Y} {plot.W}x{plot.H} outside {box.X},{box.Y} {box.W}x{box.H}");
        });

        /// <summary>
        /// Local Play, Trophies: the cabinet screen opens on the player's cabinet and holds the
        /// trophy a finished tournament put there.
        /// </summary>
        [Fact]
        public void TrophiesShowsTheTrophyInThePlayersCabinet() => WithGame((form, game) =>
        {
            Tournament tournament = game.GetSavedGameStore();
            tournament.PlayerCount = 4;
            Assert.True(tournament.BuildGames());
            Assert.True(tournament.CreatePlayers());
            Assert.True(tournament.AddTrophy(new UserCabinet.Trophy { Title = tournament.Players[0].Name, Kind = TrophyRenderer.TrophyKind.Silver, Label = "Sprint", Date = DateTime.Now, Tier = TrophyRenderer.TrophyTier.Tier1 }));

            ((App.Widgets.ScreenHost)game.GetStateMachine()).Initialize();
            game.GetStateMachine().GoTo(GameScreen.LocalState, null);
            game.GetStateMachine().OptionsMenu.ShowTrophies();
            Assert.Equal(ReplayViewer.Key, game.GetStateMachine().GetCurrentScreen());
            UserCabinet.Trophy[] shown = (UserCabinet.Trophy[])typeof(CabinetScreen).GetField("mSortedSheet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.GetStateMachine().GetReplayViewer().GetReplay());
            UserCabinet.Trophy trophy = Assert.Single(shown);
            Assert.Equal(TrophyRenderer.TrophyKind.Silver, trophy.Kind);
            Assert.Equal(tournament.Players[0].Name, trophy.Title);
        });
    }
}
