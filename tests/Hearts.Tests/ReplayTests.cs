using System;
using System.IO;
using System.Reflection;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>The Replays screen and the replay table's controls, on a running form with the shipped Tutorial replay.</summary>
    [Collection("Files")]
    public class ReplayTests
    {
        /// <summary>A whole local game's replay ends on its GameOver step: hands a leader took whole are recorded to their last trick.</summary>
        [Fact]
        public void WholeGameReplayEndsOnItsGameOverStep()
        {
            GameContext table = new GameContext(null);
            Assert.True(table.CreateLocalServer((HeartsForm)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm)), GameContext.SessionType.Quick, 4, -1, null));
            for (int i = 0; i < 200000 && !table.IsOver(); i++)
                Assert.True(table.Step());
            ReplayController replay = new ReplayController();
            Assert.True(replay.LoadSaveState(table.D().GetClientNotifier().CreateSaveState()));
            GameTypes.GameVariables v = new GameTypes.GameVariables();
            v.Initialize();
            Assert.True(replay.GoToEnd(ref v));
            Assert.Equal(ReplayController.StepKind.GameOver, replay.GetCurrentStep().Value.Kind);
        }
    }
}
