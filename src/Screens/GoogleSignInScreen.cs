/*
 * Runs a Google sign-in as a timed sequence. OnRedraw, limited to once per second, moves step from
 * PleaseWait to SettingUp, where FetchUserInfo starts the asynchronous GoogleLogin sign-in, and
 * then waits for that task to set ConnectionComplete. A valid profile leads to CompleteSetup,
 * which hands the profile to CredentialsScreen.StartConnection, and OnConnectResult maps the
 * returned code to staying, a dialog or Leave. Errors set leaveAfterDialog so Leave runs on the
 * first allowed redraw after window.aN() turns false. Leave and ResetState set step back to
 * PleaseWait for the next visit.
 */
using Utilities;
using Account;
using App.Core;
using App.Cameras;
using App.Menus;
using App.Widgets;
using System;

namespace Screens
{
    public class GoogleSignInScreen : MainWindowController
    {
        private static readonly string ClientId = "YOUR_GOOGLE_CLIENT_ID";
        private static readonly string EncryptedClientSecret = "YOUR_ENCRYPTED_GOOGLE_CLIENT_SECRET";

        private readonly LaunchManager launchManager;
        private readonly App.Core.UserScreenHost screenHost;
        private readonly AccountScreens.AccountProvider accountProvider;
        /// <summary>
        /// Passed unchanged to GoogleLogin.SignInAsync.
        /// </summary>
        private readonly string loginParameter;
        private string pendingUserName;
        private SignInStep step;
        private GoogleLogin.UserProfile userProfile;
        /// <summary>
        /// While set, OnRedraw skips all step handling and leaves once window.aN() is false.
        /// </summary>
        private bool leaveAfterDialog;
        /// <summary>
        /// Starts at DateTime's default value, so the first OnRedraw acts at once.
        /// </summary>
        private DateTime nextUpdate;
        /// <summary>
        /// Starts null, so the first update sets "... ", and later updates alternate between "... "
        /// and " ...".
        /// </summary>
        private string dots;
        /// <summary>
        /// Set only in the SettingUp stage; RestoreDisplay acts only when it is set and then clears
        /// it.
        /// </summary>
        private bool displayAdjusted;


        public enum SignInStep
        {
            PleaseWait,
            SettingUp,
            Connecting,
            ConnectionComplete,
            SettingUpAccount,
            Done
        }


        /// <summary>
        /// With one second between steps, Connecting is reached no sooner than one second after the
        /// first redraw.
        /// </summary>
        private const double RefreshIntervalSeconds = 1.0;


        public GoogleSignInScreen(App.Widgets.ScreenHost host, LaunchManager launchManager, App.Core.UserScreenHost screenHost, AccountScreens.AccountProvider accountProvider, string loginParameter) : base(host)
        {
            this.launchManager = launchManager;
            this.screenHost = screenHost;
            this.accountProvider = accountProvider;
            this.loginParameter = loginParameter;

            pendingUserName = null;
            step = SignInStep.PleaseWait;
        }


        public override void OnData(object data)
        {
            if (data != null && StringUtil.a((string)data))
            {
                pendingUserName = (string)data;
            }
            else if (data != null && StringUtil.A((string)data))
            {
                pendingUserName = null;
            }

            TryOpenScreen();
            MainWindow?.Z();
            MainWindow?.Y();
            BackButton.aU();
            UpdateStatusText();
        }


        public bool TryOpenScreen()
        {
            if (!screenHost.GetUserSelectScreen().ApplyFileBindings())
            {
                return false;
            }
            screenHost.GetUserSelectScreen().LayoutUserPanel(TitlePicture, false);
            return true;
        }


        public void CloseScreen()
        {
            screenHost.GetUserSelectScreen().ResetAssets();
        }


        /// <summary>
        /// Also pushes nextUpdate a second ahead, so the new step is shown before the next redraw
        /// acts on it.
        /// </summary>
        private void SetStep(SignInStep newStep)
        {
            step = newStep;
            UpdateStatusText();
            nextUpdate = DateTime.UtcNow.AddSeconds(RefreshIntervalSeconds);
        }


        private void UpdateStatusText()
        {
            if (dots == "... ")
            {
                dots = " ...";
            }
            else
            {
                dots = "... ";
            }

            switch (step)
            {
            case SignInStep.PleaseWait:
                StatusLabel.B("Please wait" + dots);
                break;

            case SignInStep.SettingUp:
                StatusLabel.B("Settings things up" + dots);
                break;

            case SignInStep.Connecting:
                StatusLabel.B("Connecting to Google" + dots);
                break;

            case SignInStep.ConnectionComplete:
                // ConnectionComplete and Done show fixed text without dots.
                StatusLabel.B(userProfile != null ? "Connection complete." : "An error occurred.");
                break;

            case SignInStep.SettingUpAccount:
                StatusLabel.B("Setting up account" + dots);
                break;

            case SignInStep.Done:
                StatusLabel.B("All done.");
                break;

            default:
                StatusLabel.B("An error occurred.");
                break;
            }
        }


        public override void OnRedraw()
        {
            if (DateTime.UtcNow < nextUpdate)
            {
                return;
            }
            nextUpdate = DateTime.UtcNow.AddSeconds(RefreshIntervalSeconds);
            UpdateStatusText();

            // Checked before the switch, so no step advances while a leave is pending.
            if (leaveAfterDialog)
            {
                if (!window.aN())
                {
                    leaveAfterDialog = false;
                    Leave();
                }
                return;
            }

            switch (step)
            {
            case SignInStep.PleaseWait:
                SetStep(SignInStep.SettingUp);
                break;

            case SignInStep.SettingUp:
                if (DeviceDetector.IsHybridDesktopOrOff() && ScreenInfo.am() && ScreenInfo.aN())
                {
                    displayAdjusted = true;
                }
                SetStep(SignInStep.Connecting);
                FetchUserInfo();
                break;

            // Reached only after FetchUserInfo sets the step. Connecting has no case and simply
            // waits.
            case SignInStep.ConnectionComplete:
                if (userProfile?.IsValid(true) ?? false)
                {
                    SetStep(SignInStep.SettingUpAccount);
                }
                else
                {
                    Log2.LogStep("Could not get user info.");
                    window.ap();
                    window.A(Localization.B("Common_Error", "Error", false), "Could not get your user information from Google.", 2.0, false);
                    leaveAfterDialog = true;
                }
                break;

            // SetStep runs first because CompleteSetup refuses to act unless step is Done.
            case SignInStep.SettingUpAccount:
                SetStep(SignInStep.Done);
                CompleteSetup();
                break;
            }
        }


        private async void FetchUserInfo()
        {
            // The secret is decrypted just before the call, and the sign-in receives 120.0 as its
            // last argument.
            string clientSecret = PayloadCodec.DecryptNullTerminated("GoogleEnc10", EncryptedClientSecret);
            GoogleLogin.UserProfile profile = await GoogleLogin.SignInAsync(ClientId, clientSecret, loginParameter, 120.0);
            // The profile is applied only if the screen is still open on the Google screen id and
            // step is still Connecting. Otherwise it is logged and dropped, and step is left
            // unchanged.
            if (screen?.IsOpen() == true && screen.GetCurrentScreen() == AccountScreens.GogScreenId)
            {
                if (step != SignInStep.Connecting)
                {
                    Log2.LogCritical((profile != null ? "Got" : "Did not get") + string.Format(" user info, but state is {0}.", step));
                }
                else
                {
                    userProfile = profile;
                    step = SignInStep.ConnectionComplete;
                    UpdateStatusText();
                    return;
                }
            }
            else
            {
                Log2.LogCritical((profile != null ? "Got" : "Did not get") + " user info, but have left screen.");
            }
        }

        
        private void CompleteSetup()
        {
            // Any other step or an invalid profile leaves the screen instead of connecting.
            if (step != SignInStep.Done || userProfile?.IsValid(true) != true)
            {
                Log2.LogNoteH(null);
                Leave();
                return;
            }
            string extraId = AccountProviders.BuildExtraId(NetworkAccount.AccountType.Facebook, userProfile.UserId);
            if (extraId == null)
            {
                Leave();
                return;
            }
            CredentialsScreen.StartConnection(NetworkAccount.AccountType.Facebook, ScreenInfo, window, launchManager, pendingUserName, userProfile.Name, userProfile.Email, extraId, null, OnConnectResult);
        }


        public void OnConnectResult(sbyte result)
        {
            if (result == 0) // Failed - already displayed.
            {
                Leave();
                return;
            }
            // Success restores the display and resets step without resetting the shared assets.
            if (result == 1)
            {
                RestoreDisplay();
                ResetState(false);
                return;
            }
            // OnData(null) keeps pendingUserName; the screen is left when the error dialog closes.
            if (result == 2)
            {
                OnData(null);
                window.a(null, "Your registration was successfull, but your player could not be setup for the game.", new WindowManager.DialogCallback(OnErrorDialogClosed));
                return;
            }
            // No new message is shown here; the screen is left once window.aN() turns false.
            if (result == 3)
            {
                OnData(null);
                leaveAfterDialog = true;
                return;
            }

            Log2.LogNoteH(null);
            Leave();
        }


        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            if (button == BackButton)
            {
                Leave(); // Cancel.
            }
            else
            {
                return false;
            }
            return true;
        }


        private void Leave()
        {
            RestoreDisplay();
            // With a pending name that StringUtil.a accepts, a null provider result or iK false,
            // the target is the user-select state. Otherwise window.A() is called with no target.
            if (StringUtil.a(pendingUserName) || (accountProvider?.Invoke() == null || !accountProvider().iK))
            {
                ResetState(true);
                window.A(App.Core.UserScreenHost.UserSelectState, null);
            }
            else
            {
                ResetState(true);
                window.A();
            }
        }


        private void RestoreDisplay()
        {
            if (displayAdjusted)
            {
                if (ScreenInfo.aM())
                {
                    ScreenInfo.aN();
                }
                displayAdjusted = false;
            }
        }


        /// <summary>
        /// Passing false keeps the shared assets, as after a successful connection.
        /// </summary>
        private void ResetState(bool close = true)
        {
            if (close)
            {
                CloseScreen();
            }

            userProfile = null;
            step = SignInStep.PleaseWait;
        }


        private void OnErrorDialogClosed(WindowManager.DialogResult result)
        {
            Leave();
        }
    }
}
