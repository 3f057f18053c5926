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
        private static string RepoRoot()
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Assets", "Hearts"))) root = Path.GetDirectoryName(root);
            return root;
        }

        private static void Run(HeartsForm form, int frames)
        {
            for (int i = 0; i < frames; i++)
                form.RunOneFrame();
        }

        /// <summary>A form as the program starts it, a player signed in, and the Tutorial saved as that player's replay.</summary>
        private static HeartsGame Start(out HeartsForm form)
        {
            string home = Path.Combine(Path.GetTempPath(), "HeartsReplay_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            // Games other classes left undisposed are finalized first: their finalizer quits SDL, which closes the
            // display under this form if it runs once this form has taken over the statics that still hold them.
            Type xna = typeof(Microsoft.Xna.Framework.Game);
            xna.Assembly.GetType("Microsoft.Xna.Framework.SdlGameWindow").GetField("Instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            xna.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Microsoft.Xna.Framework.Input.Mouse).GetField("PrimaryWindow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Microsoft.Xna.Framework.Input.Touch.TouchPanel).GetField("PrimaryWindow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Utilities.DisplayProfile).GetField("watchedWindow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            WindowManager.Active = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            Environment.CurrentDirectory = RepoRoot();
            form = new HeartsForm(new string[0], true, null, null, "ReplayTests", true, null, null, false);
            form.IsFixedTimeStep = false;
            Run(form, 10);
            HeartsGame game = (HeartsGame)typeof(HeartsForm).GetField("game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            game.StartSession(new Account2(form, modules, null, "Ann", null, "Ann", 42, null) { iK = true }, false, false);
            Run(form, 10);
            ReplayController.ReplaySave save = form.GetPrimaryKey().Deserialize_FromFile<ReplayController.ReplaySave>(ResourcePaths.TutorialReplayPath);
            Directory.CreateDirectory(game.GetHeartsGame().GetReplaysDirectory());
            Assert.True(form.GetPrimaryKey().SaveObjectFile(game.GetHeartsGame().GetReplayFilePath(game.GetUser().GetReplayPrefix() + "20260101_120000.rep"), save));
            return game;
        }

        /// <summary>The Replays screen is entered and its only replay viewed (its View button).</summary>
        private static ReplayController ViewFromReplaysScreen(HeartsForm form, HeartsGame game)
        {
            game.GetStateMachine().GoTo(GameScreen.ReplayState, null);
            Run(form, 10);
            typeof(ReplayScreen).GetMethod("_handler_Selection_View_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game.GetStateMachine().GetReplayPlayer(), null);
            Run(form, 10);
            return game.GetHeartsGame().D().GetClientNotifier();
        }

        private static Button StepButton(HeartsGame game, int slot)
        {
            Button[] buttons = (Button[])typeof(InGameMenu).GetField("networkButtons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.GetStateMachine().GetGameScreen());
            return buttons[slot];
        }

        /// <summary>The step buttons move the replay, and a replay left at a step is reopened there. One form: a second game window in the same test process is not started.</summary>
        [Fact]
        public void StepButtonsMoveTheReplayAndItReopensAtTheStepItWasLeftAt()
        {
            HeartsGame game = Start(out HeartsForm form);
            try
            {
                ReplayController replay = ViewFromReplaysScreen(form, game);
                Assert.True(replay.IsViewingReplay());
                Assert.True(game.IsBiddingState());
                StepButton(game, 4).Activate(null);
                StepButton(game, 4).Activate(null);
                Assert.Equal(2, replay.CurrentStepIndex());
                StepButton(game, 2).Activate(null);
                Assert.Equal(1, replay.CurrentStepIndex());
                StepButton(game, 5).Activate(null);
                Assert.Equal(ReplayController.StepKind.ScorePiles, replay.GetCurrentStep().Value.Kind);
                Assert.Equal(0, replay.GetCurrentStep().Value.Round);
                StepButton(game, 6).Activate(null);
                Assert.Equal(replay.StepCount() - 1, replay.CurrentStepIndex());
                StepButton(game, 0).Activate(null);
                Assert.Equal(0, replay.CurrentStepIndex());

                for (int i = 0; i < 7; i++)
                    game.GetHeartsGame().A(GameContext.ReplayCommand.bmP, null);
                Assert.Equal(7, replay.CurrentStepIndex());
                replay = ViewFromReplaysScreen(form, game);
                Assert.Equal(7, replay.CurrentStepIndex());
            }
            finally
            {
                form.Dispose();
            }
        }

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

        /// <summary>
        /// Viewing one's own game: Replays finds the player's seat by the name and the id the replay
        /// gives it, so a game the table started carries the player's own id at the player's seat.
        /// </summary>
        [Fact]
        public void OwnGamesReplayNamesThePlayersSeatByNameAndId() => FlowTests.WithGame((form, game) =>
        {
            GameContext table = game.GetHeartsGame();
            Assert.True(table.PrepareSession(GameContext.SessionType.Quick));
            Assert.True(table.StartSession(false, null, false));
            table.BeginSession();
            for (int step = 0; step < 100 && table.getVars().MainState != GameTypes.MainState.Passing; step++)
                table.ai();
            var seat = table.D().GetClientNotifier().GetGame().Players[table.LocalPlayerNum];
            Assert.Equal(game.GetUser().GetName(true), seat.Name);
            Assert.Equal(game.GetUser().GetId(), seat.Flags);
        });

        /// <summary>
        /// Replays: a finished local game's replay is listed, and Delete with "Selected" removes
        /// the selected replay's file.
        /// </summary>
        [Fact]
        public void DeleteRemovesTheSelectedReplay() => FlowTests.WithGame((form, game) =>
        {
            GameContext played = new GameContext(null);
            Assert.True(played.CreateLocalServer(form, GameContext.SessionType.Quick, 4, -1, null));
            for (int i = 0; i < 200000 && !played.IsOver(); i++)
                Assert.True(played.Step());
            string folder = game.GetHeartsGame().GetReplaysDirectory();
            Directory.CreateDirectory(folder);
            Assert.True(form.GetPrimaryKey().SaveObjectFile(game.GetHeartsGame().GetReplayFilePath(game.GetUser().GetReplayPrefix() + "20260101_120000.rep"), played.D().GetClientNotifier().CreateSaveState()));

            ((ScreenHost)game.GetStateMachine()).Initialize();
            game.GetStateMachine().GoTo(GameScreen.ReplayState, null);
            ReplayScreen screen = game.GetStateMachine().GetReplayPlayer();
            GridControl list = (GridControl)typeof(ReplayScreen).GetField("ShownReplays_Table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
            Assert.Equal(1, list.GetRowCount());
            list.SelectRow(0, 0, false, 0);
            typeof(ReplayScreen).GetMethod("_handler_ShowReplays_Table_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null);
            typeof(ReplayScreen).GetMethod("_handler_Selection_Delete_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null);
            Button selected = game.GetMenu().GetLastDialog().FindButton("DialogButton0");
            Assert.Equal("Selected", selected.GetText());
            // The dialog takes the press of its button as its window hands it on.
            Assert.True(selected.Controller.e(false).A(selected, null));
            Assert.Empty(Directory.GetFiles(folder));
            Assert.Null(game.GetMenu().GetLastDialog());
        });
    }
}
