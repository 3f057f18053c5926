using System;
using System.IO;
using App.Cameras;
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
        /// An online game in a ranked room played to its end: the host's and the guest's players each
        /// have its replay among their replays (Replays -> Online Games lists a network game's).
        /// </summary>
        [Fact]
        public void AnOnlineGamesReplayIsKeptByTheHostAndTheGuest() => NetworkOnlineGameTests.WithHostAndGuest((hostTable, guestTable, games, run) =>
        {
            Assert.True(NetworkOnlineGameTests.PlayUntil(hostTable, games, run, () => Array.TrueForAll(new[] { hostTable, guestTable }, t => Directory.Exists(t.GetReplaysDirectory()) && Directory.GetFiles(t.GetReplaysDirectory()).Length > 0)));
            foreach (GameContext table in new[] { hostTable, guestTable })
            {
                string[] saved = Directory.GetFiles(table.GetReplaysDirectory(), "*.rep");
                Assert.Single(saved);
                ReplayController.ReplaySave replay = games[0].GetProgram().GetPrimaryKey().Deserialize_FromFile<ReplayController.ReplaySave>(saved[0]);
                Assert.Equal(GameContext.PlayMode.Network, (GameContext.PlayMode)replay.Game.Rules.Mode);
                Assert.True(replay.Game.Validate(true, null, false));
            }
        }, null, true);
    }
}
