using System;
using System.IO;
using System.Reflection;
using App.Cameras;
using App.Menus;
using App.Widgets;
using CardsCore;
using Game;
using Screens;
using Servers;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// The DLC store and its code, Titles, Recommend by mail and the update: each job as the program
    /// joins it, the web jobs against the stand-in for the web scripts (HEARTS_SERVER=127.0.0.1).
    /// </summary>
    [Collection("Files")]
    public class WebJobsTests
    {
        /// <summary>A game with its session (FlowTests.WithGame) and, when web is set, the web scripts' stand-in.</summary>
        internal static void WithWeb(bool web, Action<HeartsForm, HeartsGame> test)
        {
            string before = Environment.GetEnvironmentVariable("HEARTS_SERVER");
            string folder = Directory.GetCurrentDirectory();
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Assets", "Hearts", "Texts"))) root = Path.GetDirectoryName(root);
            Environment.SetEnvironmentVariable("HEARTS_SERVER", "127.0.0.1");
            WebScripts scripts = new WebScripts();
            try
            {
                // The program's texts and pictures are read from Assets in the working folder.
                Directory.SetCurrentDirectory(root);
                Assert.True(!web || scripts.Start());
                FlowTests.WithGame((form, game) =>
                {
                    // Opened and set up as the game does when it starts.
                    game.GetMenu().a(true);
                    Assert.True(((ScreenHost)game.GetStateMachine()).Initialize());
                    test(form, game);
                });
            }
            finally
            {
                scripts.Dispose();
                Directory.SetCurrentDirectory(folder);
                Environment.SetEnvironmentVariable("HEARTS_SERVER", before);
            }
        }

        internal static string LastDialogText(WindowManager windows)
        {
            return windows.IsDialogOpen() ? string.Join("\n", windows.GetLastDialog().Bq().FindAll(b => b.Kind != Button.ButtonKind.Word && StringUtil.HasText(b.GetText())).ConvertAll(b => b.GetText())) : null;
        }

        [Fact]
        public void EnterCodeAsksForTheNameWhenEmptyAndRefusesAWrongCode() => WithWeb(false, (form, game) =>
        {
            GameScreen screens = game.GetStateMachine();
            CodeEntryScreen entry = (CodeEntryScreen)typeof(ActionIds).GetField("codeEntryScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screens.Actions);
            screens.GoTo(ActionIds.DlcStore, Cards.DlcPack);
            screens.GoTo(ActionIds.EnterCode, null);

            entry.ActivateItem();
            Assert.Equal("Please enter your first name.", LastDialogText(game.GetMenu()));
            game.GetMenu().CloseDialog();

            // What the boxes write into their holders when typed in.
            foreach ((string field, string typed) in new[] { ("firstName", "Ann"), ("lastName", "Smith"), ("code", "ABCDEFGHJKLMNPQRSTUV") })
            {
                ((Engine.StringHolder)typeof(CodeEntryScreen).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(entry)).Value = typed;
            }
            entry.ActivateItem();
            Assert.Equal("The code entered is not correct.", LastDialogText(game.GetMenu()));
        });

        [Fact]
        public void TheDlcStorePagesThroughItsDecks() => WithWeb(false, (form, game) =>
        {
            game.GetStateMachine().GoTo(ActionIds.DlcStore, Cards.DlcPack);
            ItemPurchaseScreen store = (ItemPurchaseScreen)typeof(ActionIds).GetField("purchaseScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.GetStateMachine().Actions);
            ItemPurchaseScreen.ShopItem pack = store.GetCurrentItem();
            Assert.Equal(Cards.DeckNames.Length, pack.GetPageCount());
            Assert.Contains("French Wine", pack.Description);
            for (int page = 1; page <= pack.GetPageCount(); page++)
            {
                store.ChangePage(1);
                Assert.Equal(page % pack.GetPageCount(), pack.PageIndex);
                Assert.True(File.Exists(pack.Pages[pack.PageIndex]));
            }
        });

        [Fact]
        public void TitlesOpensWithTheFeedsOtherGamesAndTellAFriendOpensTheRecommendScreen() => WithWeb(true, (form, game) =>
        {
            GameScreen screens = game.GetStateMachine();
            screens.SoundMenu.GetPageModel();
            Assert.True(screens.GetCurrentScreen() == GameScreen.AdsState);
            ContactOptions feed = screens.SoundMenu.GetAdBanner();
            Assert.Equal(2, feed.GetAdCount());
            Assert.Equal("Cribbage", feed.GetAdText().Title);
            Assert.Equal("http://www.gamevendor.example/downloads/Cribbage.zip", feed.GetDownloadUrl());

            feed.TellAFriend(game.GetMenu());
            Assert.True(screens.GetCurrentScreen() == RecommendLauncher.identifier);
            Assert.Equal("Cribbage", typeof(RecommendationMailer).GetField("textId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        });

        [Fact]
        public void ARecommendationToANewContactIsSentAndAnswered() => WithWeb(true, (form, game) =>
        {
            GameScreen screens = game.GetStateMachine();
            screens.GoTo(RecommendLauncher.identifier, new RecommendScreen.RecommendData { sender = "Cribbage" });
            RecommendScreen recommend = (RecommendScreen)typeof(RecommendLauncher).GetField("screen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screens.Recommend);
            recommend.HandleClick(recommend.contactsButton, null);
            ScreenSession contact = (ScreenSession)typeof(ScreenController2).GetField("_session", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screens.Contacts);
            contact.FirstNameField.SetText("Bob", false);
            contact.EmailField.SetText("bob@example.org", false);
            contact.OnCommand(contact.OkButton, null);
            Assert.True(screens.GetCurrentScreen() == RecommendLauncher.identifier);

            recommend.SendRecommendation(game.GetMenu(), null, 0, -1);
            Assert.Contains("Your recommendation was sent successfully.", LastDialogText(game.GetMenu()));
        });

        [Fact]
        public void BackLeavesCreateNewContactWithoutAddingOne() => WithWeb(false, (form, game) =>
        {
            GameScreen screens = game.GetStateMachine();
            screens.GoTo(RecommendLauncher.identifier, new RecommendScreen.RecommendData { sender = "Cribbage" });
            RecommendScreen recommend = (RecommendScreen)typeof(RecommendLauncher).GetField("screen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screens.Recommend);
            ContactList contacts = (ContactList)typeof(RecommendScreen).GetField("contacts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(recommend);
            int count = contacts.Count();
            recommend.HandleClick(recommend.contactsButton, null);
            ScreenSession contact = (ScreenSession)typeof(ScreenController2).GetField("_session", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screens.Contacts);
            contact.FirstNameField.SetText("Bob", false);
            contact.EmailField.SetText("bob@example.org", false);
            // Escape presses the window's Back, as a click on it does.
            Assert.True(contact.MainWindow.HandleBack(true));
            Assert.True(screens.GetCurrentScreen() == RecommendLauncher.identifier);
            Assert.Equal(count, contacts.Count());
        });

        [Fact]
        public void TheUpdateCheckFindsANewerVersionWhoseDownloadLandsInDownloads() => WithWeb(true, (form, game) =>
        {
            string home = "/tmp/HeartsUpdate_" + Guid.NewGuid().ToString("N");
            string oldHome = Environment.GetEnvironmentVariable("HOME");
            Directory.CreateDirectory(Path.Combine(home, "Downloads"));
            try
            {
                Environment.SetEnvironmentVariable("HOME", home);
                AppUpdater.UpdateInfo info;
                Assert.True(AppUpdater.CheckForUpdate(AppUpdater.ProgramKind.Hearts, GameInfo.GetVersionMajor(), AppUpdater.EditionKind.Full, out info));
                Assert.True(info.IsOutdated);
                Assert.Contains("Version 3.23", info.UpdateMessage);
                Assert.True(AppUpdater.BeginDownload(null, false));
                Assert.True(File.Exists(Path.Combine(home, "Downloads", "Hearts.zip")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", oldHome);
                Directory.Delete(home, true);
            }
        });
    }
}
