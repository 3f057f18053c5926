using System.Reflection;
using Account;
using App.Boards;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Microsoft.Xna.Framework;
using Screens;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// Rows and tables the window layer lays out for the screens: the profile's action row, the
    /// network game types above the subscription, the buttons of the recommend screen's rows.
    /// </summary>
    [Collection("Files")]
    public class WidgetLayoutTests
    {
        /// <summary>The player holds a set-up network account (as after signing in) and has Online Play open.</summary>
        private static NetworkAccount SignIn(HeartsForm form, HeartsGame game)
        {
            Account.LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            ProgramRegistry.Register(ProgramRegistry.ProgramId.Hearts, 3.22f);
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            NetworkAccount account = new NetworkAccount(form, modules);
            Assert.True(account.CreateAccount(NetworkAccount.AccountType.Guest, "Ann", "secret1", null, "ann@example.com", "GB", null, 0));
            game.GetUser().iJ = account;
            game.GetStateMachine().GoTo(GameScreen.OnlineState, null);
            return account;
        }

        /// <summary>Online Play, View Profile: the shown action buttons close up 10 apart inside Your Details, and Back lies in the window.</summary>
        [Fact]
        public void TheProfilesActionsCloseUpInItsPanelAndBackStaysInTheWindow() => WebJobsTests.WithWeb(false, (form, game) =>
        {
            SignIn(form, game);
            game.GetStateMachine().GoTo(AccountScreens.ProfileScreenId, null);
            AccountScreen profile = game.GetStateMachine().GetAccountScreens().ProfileScreen;
            Button[] row = { profile.UpdateDetailsButton, profile.EditDetailsButton, profile.VerifyButton, profile.DisconnectButton, profile.DeleteButton };
            for (int index = 1; index < row.Length; index++)
            {
                Assert.Equal(row[index - 1].Bounds2.X + row[index - 1].Bounds2.W + 10f, row[index].Bounds2.X);
            }
            Assert.True(row[4].Bounds2.X + row[4].Bounds2.W <= profile.ProfileBackground.Bounds2.X + profile.ProfileBackground.Bounds2.W);
            Assert.True(profile.BackButton.Bounds2.Y + profile.BackButton.Bounds2.H <= profile.MainWindow.aE());
        });

        /// <summary>Online Play, View Profile, Update: an avatar saved on another computer (which sends the server only its second id) is taken.</summary>
        [Fact]
        public void ProfileUpdateTakesAnAvatarSavedElsewhere() => WebJobsTests.WithWeb(false, (form, game) => AccountTests.WithServer(server =>
        {
            NetworkAccount account = SignIn(form, game);
            Assert.True(AccountService.RegisterAccount(NetworkAccount.AccountType.Guest, "Ann", "secret1", null, "ann@example.com", "GB", account.GetAccountDetails().PrimaryAvatarId, out bool emailInUse, null, false));
            string saved = new AvatarData { HairStyle = 3 }.ToAvatarText(2);
            Assert.NotEqual(saved, account.GetAccountDetails().SecondaryAvatarId);
            Assert.True(AccountService.ResetPassword("Ann", saved));

            game.GetStateMachine().GoTo(AccountScreens.ProfileScreenId, null);
            AccountScreen profile = game.GetStateMachine().GetAccountScreens().ProfileScreen;
            Assert.True(profile.OnCommand(profile.UpdateDetailsButton, null));
            Assert.Equal(saved, account.GetAccountDetails().SecondaryAvatarId);
        }));

        /// <summary>Online Play, Network Game: the game buttons sit below the title and above the subscription frame, and a refresh leaves them there.</summary>
        [Fact]
        public void TheNetworkGameTypesSitAboveTheSubscriptionAndStayThroughARefresh() => WebJobsTests.WithWeb(false, (form, game) =>
        {
            SignIn(form, game);
            game.GetStateMachine().GoTo(NetworkOptionsController.SettingsScreen, null);
            NetworkGameSelectScreen select = game.GetStateMachine().GetNetworkOptions().GetOptionsPage();
            Assert.True(select.SubscriptionFrame.IsVisible());
            float[] places = { select.CompetitiveButton.Bounds2.Y, select.BackButton.Bounds2.Y, select.SubscriptionFrame.Bounds2.Y };
            Assert.True(places[0] >= 0f && places[1] + select.BackButton.Bounds2.H <= places[2]);

            select.OnCommand(select.SubscriptionRefreshButton, null);
            Assert.Equal(places, new[] { select.CompetitiveButton.Bounds2.Y, select.BackButton.Bounds2.Y, select.SubscriptionFrame.Bounds2.Y });
        });

        /// <summary>Tell a Friend: the rows of contacts added on the screen carry their buttons, and a click on the second row's Recommend sends it.</summary>
        [Fact]
        public void ContactsAddedOnTheRecommendScreenHaveButtonsAndAClickedRecommendIsSent() => WebJobsTests.WithWeb(true, (form, game) =>
        {
            GameScreen screens = game.GetStateMachine();
            screens.GoTo(RecommendLauncher.identifier, new RecommendScreen.RecommendData { sender = "Cribbage" });
            RecommendScreen recommend = (RecommendScreen)typeof(RecommendLauncher).GetField("screen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screens.Recommend);
            foreach (string name in new[] { "Bob", "Cat" })
            {
                recommend.HandleClick(recommend.contactsButton, null);
                ScreenSession contact = (ScreenSession)typeof(ScreenController2).GetField("_session", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screens.Contacts);
                contact.FirstNameField.SetText(name, false);
                contact.EmailField.SetText(name + "@example.org", false);
                contact.OnCommand(contact.OkButton, null);
            }
            Button[] buttons = (Button[])typeof(RecommendScreen).GetField("recommendButtons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(recommend);
            Assert.All(new[] { buttons[0], buttons[1] }, button => Assert.True(button.IsVisible() && button.Group?.Buttons.Contains(button) == true));

            Engine.Dimension area = buttons[1].GetScreenBounds();
            Vector2 at = new Vector2((area.X + area.W / 2f) / form.ScreenMetrics.a().W, (area.Y + area.H / 2f) / form.ScreenMetrics.a().H);
            game.GetMenu().A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJt, BJz = at });
            game.GetMenu().A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJU, BJz = at, Bja = true });
            game.GetMenu().A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJU, BJz = at, Bja = false });
            Assert.Contains("Your recommendation was sent successfully.", WebJobsTests.LastDialogText(game.GetMenu()));
        });
    }
}
