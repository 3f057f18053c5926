using Engine;
using Utilities;
using App.Widgets;
using App.Menus;
using App.Core;
using Account;
using App.Cameras;
using Game;

namespace Screens
{
    /// <summary>
    /// network menu screen
    /// </summary>
    public class NetworkMenuScreen : ButtonScreenBase
    {
        /// <summary>
        /// Null until AcceptInput runs and again after OnRestart, which is why UpdateSignInButton
        /// checks it.
        /// </summary>
        private Button signInButton;
        /// <summary>
        /// Makes ValidateAccount run at most once per screen instance.
        /// </summary>
        private bool accountValidated;
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkMenuScreen"/> class.
        /// </summary>
        /// <param name="game">the game</param>
        /// <param name="screens">the screen manager</param>
        /// <param name="screenId">the screen id</param>
        public NetworkMenuScreen(HeartsGame game, GameScreen screens, ScreenId screenId) : base(game, screens, screenId)
        {
            
        }

        /// <summary>
        /// Gets the screen index.
        /// </summary>
        internal override int GetIndex()
        {
            return 6;
        }

        /// <summary>
        /// screen to present menu items
        /// </summary>
        /// <param name="grid">grid to add the menu items to</param>
        internal override bool AcceptInput(ButtonGrid grid)
        {
            App.Menus.MainMenuScreen.AddMenuButton(Handle, grid, 0, "Network Game", new Button.ListSource2(this.GetPageModel), 0);
            signInButton = App.Menus.MainMenuScreen.AddMenuButton(Handle, grid, 1, "Sign In", new Button.ListSource2(this.TryLoad), 0);
            App.Menus.MainMenuScreen.AddMenuButton(Handle, grid, 2, "Rankings", new Button.ListSource2(this.EnsureLoaded), 0);
            App.Menus.MainMenuScreen.AddMenuButton(Handle, grid, 3, "Replays", new Button.ListSource2(this.ShowReplays), 0);
            // This is the base class EnsureLoaded, not this screen's EnsureLoaded, which handles
            // Rankings.
            App.Menus.MainMenuScreen.AddMenuButton(Handle, grid, 4, "Options", new Button.ListSource2(base.EnsureLoaded), 0);
            App.Menus.MainMenuScreen.AddBackButton(Handle, grid, 5, new Button.ListSource2(this.Unload), 0, "Back");
            // Sets the label as soon as the button exists, before OnShown.
            UpdateSignInButton();
            return true;
        }

        /// <summary>
        /// refreshes any values that may change while in the screen
        /// </summary>
        internal override void OnShown()
        {
            if (NetworkAccount.IsFeatureDisabled() && !accountValidated && Context.GetPlayerSettings() != null)
            {
                accountValidated = true;
                Context.GetPlayerSettings().ValidateAccount();
            }
            UpdateSignInButton();
            if (NetworkAccount.IsFeatureDisabled())
            {
                // UpdateSignInButton is passed as the callback, so the label refreshes once setup
                // reports back. A null seat state passes null.
                Context.GetPlayerSettings()?.SetupNetworkAccount(ViewInfo, Context.GetSeatState(true)?.aOD.A(default(int?)), UpdateSignInButton);
            }
        }

        /// <summary>
        /// updates the login button
        /// </summary>
        private void UpdateSignInButton()
        {
            if (signInButton != null)
            {
                // Missing player settings count as not set up and show "Connect".
                if (Context.GetPlayerSettings()?.IsUserSetup() ?? false)
                {
                    signInButton.SetText("View Profile");
                }
                else
                {
                    signInButton.SetText("Connect");
                }
            }
        }

        /// <summary>
        /// Releases the screen - nothing to do
        /// </summary>
        internal override void OnRelease()
        { }

        /// <summary>
        /// handles the login button
        /// </summary>
        internal void TryLoad()
        {
            if (Context.GetPlayerSettings()?.IsUserSetup() ?? false)
            {
                this.GoTo(AccountScreens.ProfileScreenId, null);
            }
            else if(!NetworkAccount.IsFeatureDisabled())
            {
                // Passes BSO, the one result OnAccountPromptResult treats as going ahead. This
                // skips the prompt.
                this.OnAccountPromptResult(WindowManager.DialogResult.BSO);
            }
        }

        /// <summary>
        /// handles rankings button
        /// </summary>
        internal void EnsureLoaded()
        {
            if (Context.GetPlayerSettings()?.IsUserSetup() ?? false)
            {
                this.GoTo(AccountScreens.RankScreenId, null);
            }
            else
            {
                ShowAccountError();
            }
        }

        /// <summary>
        /// reports error if not logged in
        /// </summary>
        private void ShowAccountError()
        {
            if (NetworkAccount.IsFeatureDisabled())
            {
                ViewInfo.c("Your online account could not be setup.");
            }
            else
            {
                // The dialog's result goes to OnAccountPromptResult.
                ViewInfo.B(null, "You need to connect your player to an online account first.", this.OnAccountPromptResult);
            }
        }

        /// <summary>
        /// Resets the online profile and goes to the network sign in screen
        /// </summary>
        /// <param name="result">dialog result</param>
        private void OnAccountPromptResult(WindowManager.DialogResult result)
        {
            // When the feature check is true, this only logs and never navigates. Any result other
            // than BSO does nothing.
            if (NetworkAccount.IsFeatureDisabled() == true)
            {
                Log2.LogNoteH(null);
            }
            else if (result != WindowManager.DialogResult.BSO)
            {
                return;
            }
            else
            {
                // The user name is read before the window refresh and the phase reset, and is then
                // handed to the sign-in screen.
                string userName = Context.GetUser().B();
                Context.GetStateMachine().c().RefreshWindow();
                ConnectScreen.ResetPhase();

                this.GoTo(AccountScreens.NetworkSignInScreenId, userName);
            }

        }

        /// <summary>
        /// handles the network game button
        /// </summary>
        internal void GetPageModel()
        {
            if (!(Context.GetPlayerSettings()?.IsUserSetup() ?? false))
            {
                this.ShowAccountError();
                return;
            }

            this.OpenNetworkScreen();
        }

        /// <summary>
        /// shows the network status or network settings screen
        /// </summary>
        private void OpenNetworkScreen()
        {
            // With no group, or when H() is false, this opens the settings screen. The status
            // screen path first calls the HUD manager.
            if (Context.GetGroup()?.H() ?? false)
            {
                Context.GetHudManager().e();
                this.GoTo(NetworkOptionsController.StatusScreen, null);
                return;
            }
            this.GoTo(NetworkOptionsController.SettingsScreen, null);
        }

        public bool TrySignIn()
        {
            return Context.GetStateMachine().c().EnterScreen(false, null, false);
        }
        /// <summary>
        /// Frees the screen on navigate off.
        /// </summary>
        internal override void OnRestart()
        {
            signInButton = null;
        }

        /// <summary>
        /// handles the replays button
        /// </summary>
        private void ShowReplays()
        {
            this.FindWindow(false);
        }
    }
}
