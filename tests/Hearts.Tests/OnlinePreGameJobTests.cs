using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Cameras;
using App.Core;
using App.Menus;
using Game;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// What the host sets at an online game's pre-game table reaches the guest's table (the rules, the
    /// computer players), and the game's replay is kept by every seat.
    /// </summary>
    [Collection("Files")]
    public class OnlinePreGameJobTests
    {
        /// <summary>
        /// The host's rules page changes the rules (length 75, passing Left) before Start sends the
        /// table's settings: the guest's rules (its Rules box and paused-menu Rules) are the host's.
        /// </summary>
        [Fact]
        public void TheHostsRulesChangeIsTheGuestsRules() => NetworkOnlineGameTests.WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            string shown = games[1].GetStateMachine().GetRulesPanel().GameRulesString(false);
            Assert.Contains("Game length: 75", shown);
            Assert.Contains("Passing: Left", shown);
        }, games =>
        {
            ref GameData.CellGrid rules = ref games[0].GetHeartsGame().Options.GetRules(false);
            rules.Cell01 = 1;
            rules.Cell08 = 1;
        });

        /// <summary>
        /// The host's seat chooser picks Maria, then Charlie (its OK writes them into the pre-game's
        /// rules settings): both tables seat them.
        /// </summary>
        [Fact]
        public void TheComputerPlayersTheHostChoseSitAtBothTables() => NetworkOnlineGameTests.WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.Equal("Maria", hostTable.getVars().Players[2].GetName());
            Assert.Equal("Charlie", hostTable.getVars().Players[3].GetName());
            Assert.True(run(() => guestTable.getVars().Players[2].GetName() == "Maria" && guestTable.getVars().Players[3].GetName() == "Charlie"));
        }, games =>
        {
            GameData.PlayerRecord chosen = games[0].GetStateMachine().GetPreMpGameController().GetServerState().RulesSettings = new GameData.PlayerRecord();
            PlayerSetup.Randomize(ref chosen);
            chosen.SetCell(0, (sbyte)Array.FindIndex(PlayerSetup.PlayerRoster, p => p.Name == "Maria"));
            chosen.SetCell(1, (sbyte)Array.FindIndex(PlayerSetup.PlayerRoster, p => p.Name == "Charlie"));
        });

        /// <summary>
        /// An online game (not ranked) played to its end: the host's and the guest's players each
        /// have its replay among their replays (Replays -> Online Games lists a network game's).
        /// </summary>
        [Fact]
        public void AnOnlineGamesReplayIsKeptByTheHostAndTheGuest() => NetworkOnlineGameTests.WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(games[0].GetProgram());
            string[] names = { "Alice", "Bob" };
            for (int i = 0; i < 2; i++)
                typeof(HeartsGame).GetField("account", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(games[i], new Account2(games[i].GetProgram(), modules, null, names[i], null, names[i], (uint)(42 + i), null));
            // The host's lobby holds the pre-game session, as Online Play made it.
            MultiplayerSession2 lobby = (MultiplayerSession2)RuntimeHelpers.GetUninitializedObject(typeof(MultiplayerSession2));
            typeof(MultiplayerSession2).GetField("preGame", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lobby, games[0].GetMultiplayer().CurrentGame.GetPreGame());
            typeof(MultiplayerSession2).GetField("log", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lobby, new Utilities.Logger2("Lobby", null));
            typeof(HeartsGame).GetField("multiplayerSession", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(games[0], lobby);

            // The two players play as the computer players do, until the game (to 50) is over; the
            // host's table does not wait for its cards to be drawn moving.
            typeof(GameContext).GetField("playing", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hostTable, null);
            ServerGame server = hostTable.D();
            Action<string, sbyte> move = (name, seat) => typeof(GameContext).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hostTable, new object[] { seat });
            Func<bool> play = () =>
            {
                ref GameTypes.GameVariables v = ref server.GetVars();
                for (sbyte p = 0; p < 2; p++)
                {
                    if (v.MainState == GameTypes.MainState.Passing && v.PassState.Players[p].PassedCount < v.StartNumCardsToPass)
                        move("PassComputerCards", p);
                    else if (v.MainState == GameTypes.MainState.Playing && !v.Players[p].HasPassed)
                        server.HandleReadyToStart(p);
                    else if (v.MainState == GameTypes.MainState.Scoring && v.RoundState.WaitingForShootType == p + 1)
                        move("ChooseComputerShootType", p);
                    else if (v.MainState == GameTypes.MainState.Scoring && v.RoundState.WaitingForShootType == 0 && v.RoundState.CurPlayer == p && !v.RoundState.Players[p].HasPlayed)
                        move("PlayComputerCard", p);
                }
                return Array.TrueForAll(new[] { hostTable, guestTable }, t => Directory.Exists(t.GetReplaysDirectory()) && Directory.GetFiles(t.GetReplaysDirectory()).Length > 0);
            };
            Assert.True(Enumerable.Range(0, 12).Any(_ => run(play)));
            foreach (GameContext table in new[] { hostTable, guestTable })
            {
                string[] saved = Directory.GetFiles(table.GetReplaysDirectory(), "*.rep");
                Assert.Single(saved);
                ReplayController.ReplaySave replay = games[0].GetProgram().GetPrimaryKey().Deserialize_FromFile<ReplayController.ReplaySave>(saved[0]);
                Assert.Equal(GameContext.PlayMode.Network, (GameContext.PlayMode)replay.Game.Rules.Mode);
                Assert.True(replay.Game.Validate(true, null, false));
            }
        });
    }
}
