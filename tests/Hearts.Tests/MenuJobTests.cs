using System.IO;
using System.Linq;
using System.Reflection;
using Account;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using Engine;
using Game;
using Screens;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// Menu jobs on a started game: the log viewer, the avatar kept in the account file, a player
    /// moved from an older app.
    /// </summary>
    [Collection("Files")]
    public class MenuJobTests
    {
        /// <summary>
        /// The log viewer lists the lines of the log file (not the few kept in memory), and Copy All
        /// puts them on the clipboard.
        /// </summary>
        [Fact]
        public void LogViewerListsTheLogFilesLinesAndCopiesThem() => FlowTests.WithGame((form, game) =>
        {
            Log2.LogStep("Log viewer marker line.");
            LogPanel logs = (LogPanel)typeof(ActionIds).GetField("logPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.GetStateMachine().Actions);
            // The program's other threads may log while the viewer reads (the form's update check), so the count lies between
            // the file's before and after, and the marker need not be the last line.
            int before = File.ReadAllLines(Log2.GetLogFilePath()).Length;
            logs.RebuildEntries();
            Assert.InRange(logs.GetCount(), before, File.ReadAllLines(Log2.GetLogFilePath()).Length);
            Assert.Contains(Enumerable.Range(0, logs.GetCount()), index => logs.GetEntryText(index).Contains("Log viewer marker line."));

            logs.SaveIfConfirmed(false);
            Assert.Contains("Log viewer marker line.", Clipboard.GetText(-1));
        });

        /// <summary>
        /// The avatar saved in the editor is written with the player (as the session's end saves
        /// it), and a later load of the account draws it in its own colours.
        /// </summary>
        [Fact]
        public void SavedAvatarIsKeptInTheAccountFileAndDrawnInItsColoursOnLoad() => FlowTests.WithGame((form, game) =>
        {
            Account.LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Assert.True(modules.Display.TryLoadUser("Bea", null, true, out string error, out bool converted, out bool newUser, out Account2 bea), error);
            bea.C().GetAvatarView().settings.SkinIndex = 5;
            bea.C().SaveAvatarIds();
            // What the session's end does with the player.
            Assert.True(modules.Display.A(bea, true, false));

            NetworkAccount loaded = new NetworkAccount(form, modules);
            Assert.True(loaded.LoadAccountFiles("Bea", modules.Display));
            SpeechBubble avatar = loaded.GetAvatarView();
            Assert.Equal(5, avatar.settings.SkinIndex);
            ColourRGB skin = (ColourRGB)typeof(SpeechBubble).GetField("skinColour", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(avatar);
            ColourRGB expected = AvatarData.SkinColours[5].a(avatar.settings.EyeSize * 0.1f).b(avatar.settings.NoseSize * 0.2f);
            Assert.Equal(expected.R, skin.R, 3);
            Assert.Equal(expected.G, skin.G, 3);
        });

        /// <summary>
        /// A player moved from an older app has only its legacy account file; Load offers it, and
        /// loading it makes its account file.
        /// </summary>
        [Fact]
        public void LoadOffersAPlayerMovedFromAnOlderAppAndLoadsIt() => FlowTests.WithGame((form, game) =>
        {
            Account.LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            string users = form.a("Users", true);
            File.WriteAllBytes(Path.Combine(users, "Bob" + NetworkAccount.LegacyAccountFileSuffix), FilesTests.LegacyRecord(100));

            GameScreen screens = game.GetStateMachine();
            Assert.True(((ScreenHost)screens).Initialize());
            screens.GoTo(UserScreenHost.LoadUserState, null);
            UserListView list = screens.UserScreens.GetUserListScreen();
            Assert.Equal("Bob", list.GetUser(list.GetUserCount() - 1));

            Assert.True(modules.Display.TryLoadUser("Bob", null, true, out string error, out bool converted, out bool newUser, out Account2 bob), error);
            Assert.True(File.Exists(Path.Combine(users, "Bob" + NetworkAccount.AccountFileSuffix)));
        });

        /// <summary>
        /// Menu sounds the player turned off stay off when the Sounds tab of the options opens.
        /// </summary>
        [Fact]
        public void MenuSoundsTurnedOffStayOffWhenTheSoundsPageOpens() => FlowTests.WithGame((form, game) =>
        {
            game.GetGameState(true).Sound.MenuSoundsOn = false;
            GameScreen screens = game.GetStateMachine();
            Assert.True(((ScreenHost)screens).Initialize());
            screens.GoTo(ActionIds.Options, null);
            Assert.True(screens.Actions.A(false).B(GameScreen.SoundsOptionsState));
            Assert.False(game.GetGameState(true).Sound.MenuSoundsOn);
            Assert.False(game.GetResolutionSettings().MenuSoundsOn);
        });
    }
}
