using System.Runtime.CompilerServices;
using App.Cameras;
using App.Menus;
using Game;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>A game left and continued keeps its replay; a new player's awards are kept at session close.</summary>
    [Collection("Files")]
    public class ContinueAndAwardsTests
    {
        /// <summary>
        /// A game left mid-hand (its saved file's bytes) and continued in a new table plays to its
        /// end, and its replay holds every hand, the ones before the leaving too, to its GameOver step.
        /// </summary>
        [Fact]
        public void ContinuedGameKeepsItsReplay()
        {
            HeartsForm form = (HeartsForm)RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm));
            GameContext left = new GameContext(null);
            Assert.True(left.CreateLocalServer(form, GameContext.SessionType.Quick, 4, -1, null));
            for (int i = 0; i < 200000 && !(left.getVars().NumHandScoresRecorded == 1 && left.getVars().RoundState.NumRounds == 2); i++)
                Assert.True(left.Step());
            GameContext continued = new GameContext(null);
            Assert.True(continued.LoadGame(GameContext.ReadSavedGame(GameContext.WriteSavedGame(left.SaveGame())), form));
            for (int i = 0; i < 200000 && !continued.IsOver(); i++)
                Assert.True(continued.Step());
            Assert.True(continued.IsOver());

            ReplayController replay = new ReplayController();
            Assert.True(replay.LoadSaveState(continued.D().GetClientNotifier().CreateSaveState()));
            Assert.Equal(continued.getVars().NumHandScoresRecorded, replay.GetGame().Hands.Count);
            GameTypes.GameVariables v = new GameTypes.GameVariables();
            v.Initialize();
            Assert.True(replay.GoToEnd(ref v));
            Assert.Equal(ReplayController.StepKind.GameOver, replay.GetCurrentStep().Value.Kind);
        }

        /// <summary>
        /// A new player's awards (a medal's seen level, which the statistics do not give back) are
        /// written at the session's close and read back when the awards are next loaded.
        /// </summary>
        [Fact]
        public void NewPlayersAwardsAreWrittenAtSessionCloseAndReadBack() => FlowTests.WithGame((form, game) =>
        {
            AchievementManager awards = game.GetHudManager();
            Assert.True(awards.PopulateAwards());
            awards.GetAwardsList().D()[0].seenLevel = AwardCatalog.Level.Bronze;
            game.CloseSession();
            awards.ResetAwards();
            Assert.True(awards.PopulateAwards());
            Assert.Equal(AwardCatalog.Level.Bronze, awards.GetAwardsList().D()[0].seenLevel);
        });
    }
}
