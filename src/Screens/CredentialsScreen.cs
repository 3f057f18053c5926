/*
 * Drives a username-and-password sign-in form and also hosts the static connection flow used by
 * other sign-in screens. On the form, OnCommand moves step to a validating state when a field is
 * confirmed. OnRedraw then advances step one stage per call: activate the name field, validate it,
 * activate the password field, validate it, then act on the login button. Any failed check drops
 * back to Idle. SignIn logs in through AccountService and then SetupPlayer writes the player
 * through the launch manager's Display. StartConnection keeps its arguments in static fields so
 * the rename dialogs and Register can reach them, and Finish clears them and passes a result code
 * to the stored callback.
 */
using App.Core;
using App.Widgets;
using App.Cameras;
using App.Menus;
using Account;
using Utilities;
using App.Boards;
using System;
using Engine;

namespace Screens
{
    // This scene is for types of network accounts (those with username and password).
    public class CredentialsScreen : LoginScreen
    {
        /// <summary>
        /// OnRedraw moves AwaitingUsername to UsernameEntered, ValidatingUsername to PasswordPrompt
        /// or Idle, PasswordPrompt to AwaitingPassword, ValidatingPassword to Connecting or Idle,
        /// and Connecting to Finished. UsernameEntered and AwaitingPassword wait for OnCommand.
        /// </summary>
        public enum CredentialsStep
        {
            Idle,
            AwaitingUsername,
            UsernameEntered,
            ValidatingUsername,
            PasswordPrompt,
            AwaitingPassword,
            ValidatingPassword,
            Connecting,
            Finished
        }


        /// <summary>
        /// Codes produced by Finish in this file are 0 for failure or cancel, 1 for success, 2 when
        /// registration succeeded but Display.A failed, and 3 when an existing account was found
        /// but SetupPlayer failed.
        /// </summary>
        public delegate void ConnectCallback(sbyte result);


        private LaunchManager launchManager;
        private App.Core.UserScreenHost screenHost;
        private CredentialsStep step;
        private string pendingUserName;
        private string nameOrEmail;
        private string password;
        /// <summary>
        /// Static state for StartConnection's flow, shared by every instance and by static callers.
        /// A second StartConnection overwrites these fields, so only one connection can be tracked
        /// at a time.
        /// </summary>
        private static WindowManager connectWindow;
        private static StringHolder newUserName;
        private static NetworkAccount.AccountType connectAccountType;
        private static LaunchManager connectLaunchManager;
        private static string connectUserName;
        private static string connectRequestedName;
        private static string connectEmail;
        private static string connectExtraId;
        private static string connectExtraData;
        private static ConnectCallback connectCallback;


        public CredentialsScreen(App.Widgets.ScreenHost host, LaunchManager launchManager, App.Core.UserScreenHost screenHost) : base(host)
        {
            this.launchManager = launchManager;
            this.screenHost = screenHost;
            step = CredentialsStep.Idle;

            pendingUserName = null;
            nameOrEmail = null;
            password = null;
        }


        public override void OnEvent(InputEvent inputEvent)
        {
        }


        public override void OnData(object data)
        {
            // A string that StringUtil.a accepts goes to nameOrEmail when
            // AccountProviders.ReadStoredFlag returns true for it, and to pendingUserName
            // otherwise. ValidateNameOrEmail applies the same check to values containing '@'.
            if (data != null && StringUtil.a((string)data))
            {
                if (AccountProviders.ReadStoredFlag((string)data))
                {
                    nameOrEmail = (string)data;
                }
                else
                {
                    pendingUserName = (string)data;
                }
            }

            if (cancelButton?.n() ?? false)
            {
                cancelButton?.aU();
            }
            loginWindow?.Z();
            loginWindow?.Y();

            if (displayProfile.F(DisplayProfile.Layout.Unset))
            {
                loginWindow?.d("Sign in to your Network Account");
            }

            // The name is capped at 100 and the password at 30. The change callbacks keep
            // nameOrEmail and password in step with the fields' text.
            nameOrEmailField.SetMaxLength(100);
            nameOrEmailField.SetTextWithSettings(nameOrEmail, OnNameTextChanged, null);
            nameOrEmailField.SetDisplayOnly();

            passwordField.SetMaxLength(30);
            passwordField.SetTextWithSettings(password, OnPasswordTextChanged, null);
            passwordField.SetFormatted();

            // step stays Idle unless StringUtil.A accepts nameOrEmail at the end. In that case the
            // next OnRedraw activates the name field.
            step = CredentialsStep.Idle;
            TryOpenSignIn();
            UpdateButtons();
            loginWindow.aX();
            loginWindow?.A(screenHost?.GetUserSelectScreen()?.IsAutoLayoutEnabled() == true, 0.1);
            if (screenHost?.GetUserSelectScreen()?.IsAutoLayoutEnabled() == true)
            {
                titlePic?.ClearAnimation();
            }
            if (StringUtil.A(nameOrEmail))
            {
                step = CredentialsStep.AwaitingUsername;
            }
        }


        /// <summary>
        /// The password field follows whether StringUtil.a accepts the name, and the login button
        /// whether it accepts both name and password. This is called again after each successful
        /// validation.
        /// </summary>
        private void UpdateButtons()
        {
            passwordField?.A(StringUtil.a(nameOrEmail));
            loginButton?.A(StringUtil.a(nameOrEmail) && StringUtil.a(password));
        }


        public override void OnRedraw()
        {
            // No stage advances while window.aN() is true, so the sequence pauses until it clears.
            if (window.aN())
            {
                return;
            }

            switch (step)
            {
            // step moves on before the activation so this stage runs only once. The field is
            // centred and activated only off hybrid phones and tablets.
            case CredentialsStep.AwaitingUsername:
                step = CredentialsStep.UsernameEntered;
                if (!DeviceDetector.IsHybridPhoneOrTablet() && nameOrEmailField != null && !nameOrEmailField.IsActive())
                {
                    nameOrEmailField.CentreAndActivate();
                }
                break;

            case CredentialsStep.ValidatingUsername:
                // A failed check returns to Idle. OnNameEntered only advances from
                // UsernameEntered, so confirming the name again then leaves step at Idle.
                if (StringUtil.A(nameOrEmail) || !ValidateNameOrEmail())
                {
                    step = CredentialsStep.Idle;
                }
                else
                {
                    step = CredentialsStep.PasswordPrompt;
                    UpdateButtons();
                }
                break;

            case CredentialsStep.PasswordPrompt:
                step = CredentialsStep.AwaitingPassword;
                if (!DeviceDetector.IsHybridPhoneOrTablet() && passwordField != null && !passwordField.IsActive())
                {
                    passwordField.CentreAndActivate();
                }
                break;

            case CredentialsStep.ValidatingPassword:
                if (StringUtil.A(password) || !ValidatePassword())
                {
                    step = CredentialsStep.Idle;
                }
                else
                {
                    step = CredentialsStep.Connecting;
                    UpdateButtons();
                }
                break;

            // Off hybrid phones and tablets, the login button is passed to the object returned by
            // loginButton.T(). Elsewhere this stage only sets Finished.
            case CredentialsStep.Connecting:
                step = CredentialsStep.Finished;
                if (!DeviceDetector.IsHybridPhoneOrTablet() && loginButton != null)
                {
                    loginButton.T()?.A(loginButton);
                }
                break;
            }
        }


        /// <summary>
        /// Returns false and skips layout when ApplyFileBindings fails.
        /// </summary>
        public bool TryOpenSignIn()
        {
            if (!screenHost.GetUserSelectScreen().ApplyFileBindings())
            {
                return false;
            }
            screenHost.GetUserSelectScreen().LayoutUserPanel(titlePic, false);
            return true;
        }


        public void CloseScreen()
        {
            screenHost.GetUserSelectScreen().ResetAssets();
        }


        /// <summary>
        /// Buttons with av() or aX() true also cancel. False is returned only when no branch
        /// matches.
        /// </summary>
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            if (button == nameOrEmailField)
            {
                OnNameEntered(snapshot);
            }
            else if (button == passwordField)
            {
                OnPasswordEntered(snapshot);
            }
            else if (button == loginButton)
            {
                SignIn();
            }
            else if (button == forgotButton)
            {
                OnForgotPassword();
            }
            else if (button == cancelButton)
            {
                Cancel();
            }
            else if (button.av())
            {
                Cancel();
            }
            else if (button.aX())
            {
                Cancel();
            }
            else
            {
                return false;
            }
            return true;
        }


        private bool ValidateNameOrEmail()
        {
            // Values containing '@' are checked as email with ReadStoredFlag; others go through
            // ReadStoredFlags, whose out flags pick the message, with too long taking priority
            // over too short. Each failure calls window.ap() and then shows its message with 2.0.
            if (nameOrEmail.Contains("@"))
            {
                if (!AccountProviders.ReadStoredFlag(nameOrEmail))
                {
                    window.ap();
                    window.A("The email entered is not valid.", 2.0, false);
                    return false;
                }
            }
            else
            {
                bool tooLong, tooShort;
                if (!AccountProviders.ReadStoredFlags(nameOrEmail, out tooLong, out tooShort))
                {
                    window.ap();
                    if (tooLong)
                    {
                        window.A("Username is too long.", 2.0, false);
                    }
                    else if (tooShort)
                    {
                        window.A("Username is too short.", 2.0, false);
                    }
                    else
                    {
                        window.A("Invalid username.", 2.0, false);
                    }
                    return false;
                }
            }
            return true;
        }


        private bool ValidatePassword()
        {
            bool tooShort;
            // Passes 4 with the password; tooShort chooses between the two messages.
            if (!AccountProviders.ReadStoredFlagsWithMask(password, 4, out tooShort))
            {
                window.ap();
                if (tooShort)
                {
                    window.A("Password too short.", 2.0, false);
                }
                else
                {
                    window.A("Invalid password.", 2.0, false);
                }
                return false;
            }
            return true;
        }


        /// <summary>
        /// Advances only from UsernameEntered, so at any other stage confirming the name only
        /// refreshes the buttons.
        /// </summary>
        private void OnNameEntered(Button.ButtonSnapshot snapshot)
        {
            if (step == CredentialsStep.UsernameEntered)
            {
                step = CredentialsStep.ValidatingUsername;
            }
            UpdateButtons();
        }


        private void OnPasswordEntered(Button.ButtonSnapshot snapshot)
        {
            if (step == CredentialsStep.AwaitingPassword)
            {
                step = CredentialsStep.ValidatingPassword;
            }
            UpdateButtons();
        }


        /// <summary>
        /// Runs in two stages, AccountService.LogIn and then SetupPlayer with the pending user name
        /// and type Guest. The LogIn failure message appears only when window.aN() is false.
        /// </summary>
        private void SignIn()
        {
            window.c(null, "Connecting (1/2) ...");
            if (!AccountService.LogIn(window, nameOrEmail, password, true))
            {
                window.ap();
                if (!window.aN())
                {
                    window.A("Sign in failed.", 2.0, false);
                }
                return;
            }
            window.c(null, "Connecting (2/2) ...");
            if (!SetupPlayer(displayProfile, window, launchManager?.Display, pendingUserName, NetworkAccount.AccountType.Guest, nameOrEmail, password, null))
            {
                return;
            }

            // Fields are cleared only when I() is not open or J() is no longer the login screen
            // id. Otherwise the entered values stay.
            if (window?.I()?.IsOpen() != true || window.J() != AccountScreens.LoginScreenId) // In case this screen was left without anything else changing screens.
            {
                ClearFields();
            }
        }


        /// <summary>
        /// Tries, in order, an existing account by extra id, then by email for social account
        /// types, then registers a new user name. Every path ends in one callback call, except an
        /// early Register return.
        /// </summary>
        public static void StartConnection(NetworkAccount.AccountType accountType, DisplayProfile displayProfile, WindowManager windowManager, LaunchManager launchManager, string userName, string requestedName, string email, string extraId, string extraData, ConnectCallback callback)
        {
            // With no window manager, or when p() is false, the callback gets 0 before any static
            // field is set.
            if (windowManager == null || !windowManager.p())
            {
                Log2.LogNoteH(null);
                callback?.Invoke(0);
                return;
            }

            connectAccountType = accountType;
            connectLaunchManager = launchManager;
            connectUserName = userName;
            connectRequestedName = requestedName;
            connectEmail = email;
            connectExtraId = extraId;
            connectExtraData = extraData;
            connectCallback = callback;

            windowManager.c(null, "Connecting to server...");

            // Ids longer than 50 characters end with result 0. The fields are already stored at
            // this point, so Finish clears them.
            if (extraId != null && extraId.Length > 50)
            {
                Log2.LogStep("Extra id is too long: " + extraId + " (at: " + accountType.ToString() + ")");
                windowManager.ap();
                windowManager.A("Sorry", "An internal error occurred (Extra ID too long).", 2.0, false);
                Finish(0);
                return;
            }

            // Only a false result from CheckAccountByKey takes this branch and sets up the
            // existing account by extra id. Finish then reports 1 or 3 according to SetupPlayer's
            // result.
            if (StringUtil.a(extraId))
            {
                if (AccountService.CheckAccountByKey(extraId, out string keyMessage) == false)
                {
                    if (SetupPlayer(displayProfile, windowManager, launchManager?.Display, userName, accountType, null, null, extraId))
                    {
                        Finish(1);
                    }
                    else
                    {
                        Finish(3);
                    }
                    return;
                }
            }

            if (StringUtil.a(email))
            {
                // For Facebook, Discord and Google types, a false CheckAccountByEmail result calls
                // ChangePassword with the email and extra id before SetupPlayer. If ChangePassword
                // fails, the flow ends with 0.
                if (accountType == NetworkAccount.AccountType.Facebook || accountType == NetworkAccount.AccountType.Discord || accountType == NetworkAccount.AccountType.Google)
                {
                    if (AccountService.CheckAccountByEmail(email, out string emailMessage) == false)
                    {
                        if (!AccountService.ChangePassword(email, extraId))
                        {
                            windowManager.ap();
                            windowManager.A(Localization.B("Common_Error", "Error", false), "Could not update data on server (extra id)", 2.0, false);
                            Finish(0);
                        }
                        else
                        {
                            if (SetupPlayer(displayProfile, windowManager, launchManager?.Display, userName, accountType, email, null, extraId))
                            {
                                Finish(1);
                            }
                            else
                            {
                                Finish(3);
                            }
                        }
                        return;
                    }
                }
            }

            windowManager.c(null, "Checking with server...");
            // A non-null rejection text or a false availability result opens the rename dialog
            // instead of registering. Those paths reach Finish only later, through the dialog
            // callbacks.
            string rejection = AccountService.ValidateUserName(requestedName);
            if (rejection != null)
            {
                ShowNameRejected(windowManager, requestedName, rejection);
                return;
            }
            if (AccountService.CheckAccountByName(requestedName, out string nameMessage) == false)
            {
                ShowNameRejected(windowManager, requestedName, "Username is not avaliable.");
                return;
            }

            connectWindow = windowManager;
            newUserName = new StringHolder(requestedName);
            Register(windowManager);
        }


        /// <summary>
        /// Keeps the rejected name in newUserName so the next input dialog receives it, and stores
        /// the window manager for the static callbacks.
        /// </summary>
        private static void ShowNameRejected(WindowManager windowManager, string name, string reason)
        {
            string message = "The username '" + name + "' cannot be used:\n\n" + reason + "\n\n\nPlease provide a new one.";
            newUserName = new StringHolder(name);
            connectWindow = windowManager;
            windowManager.B(null, message, OnNameRejectedClosed);
        }


        private static void OnNameRejectedClosed(WindowManager.DialogResult result)
        {
            // Any result other than BSO ends the flow with 0. BSO opens a name input bound to
            // newUserName, passing the value 20.
            if (result != WindowManager.DialogResult.BSO)
            {
                Finish(0);
                return;
            }

            connectWindow.A(null, "Enter a new username:", newUserName, OnNewNameEntered, 20, null, null, null);
        }


        private static void OnNewNameEntered(WindowManager.DialogResult result)
        {
            if (result != WindowManager.DialogResult.BSO)
            {
                Finish(0);
                return;
            }

            // Returns without calling Finish when newUserName is null.
            if (newUserName == null)
            {
                Log2.LogNoteH(null);
                return;
            }
            string rejection = AccountService.ValidateUserName(newUserName.Value);
            if (rejection != null)
            {
                ShowNameRejected(connectWindow, newUserName.Value, rejection);
                return;
            }

            // A null result ends the connection with result 0.
            bool? available = AccountService.CheckAccountByName(newUserName.Value, out string message);
            if (!available.HasValue)
            {
                Finish(0);
                return;
            }
            // False leads back to the rejection dialog, so names can be tried until one passes or
            // the dialog is dismissed.
            if (!available.Value)
            {
                ShowNameRejected(connectWindow, newUserName.Value, "Username is not avaliable.");
                return;
            }

            Register(connectWindow);
        }


        private static void Register(WindowManager windowManager)
        {
            // These early returns log and leave without a result code.
            if (connectLaunchManager?.Display == null)
            {
                Log2.LogStep("No UserManager.");
                return;
            }
            if (newUserName == null || StringUtil.A(newUserName.Value))
            {
                Log2.LogNoteH(null);
                return;
            }

            string overlayData = connectLaunchManager.Overlay?.c();
            // On a failed registration a message appears only when windowManager.aN() is false,
            // and then 0 is reported.
            if (!AccountService.RegisterAccount(connectAccountType, newUserName.Value, null, connectExtraId, connectEmail, overlayData, connectExtraData, out bool exists, windowManager, true))
            {
                if (windowManager != null && !windowManager.aN())
                {
                    windowManager.ap();
                    windowManager.A("Sorry", "Could not complete registration.", 2.0, false);
                }
                Finish(0);
                return;
            }

            sbyte playerKind;
            // Guest accounts pass 0 to Display.A; every other type passes 1.
            if (connectAccountType == NetworkAccount.AccountType.Guest)
            {
                playerKind = 0;
            }
            else
            {
                playerKind = 1;
            }

            if (connectLaunchManager.Display.A(newUserName.Value, connectUserName, connectAccountType, null, connectExtraId, connectEmail, overlayData, connectExtraData, playerKind, connectWindow))
            {
                Finish(1);
            }
            else
            {
                Finish(2);
            }
        }


        /// <summary>
        /// The callback is copied before the static fields are cleared. If it starts a new
        /// connection, the fields it sets are therefore not wiped afterwards.
        /// </summary>
        private static void Finish(sbyte result)
        {
            ConnectCallback callback = connectCallback;
            connectAccountType = NetworkAccount.AccountType.None;
            connectLaunchManager = null; connectUserName = null; connectRequestedName = null; connectEmail = null; connectExtraId = null;
            connectCallback = null;

            callback?.Invoke(result);
        }


        private static bool SetupPlayer(DisplayProfile displayProfile, WindowManager windowManager, FileSystem2 fileSystem, string userName, NetworkAccount.AccountType accountType, string nameOrEmail, string password, string extraId)
        {
            // Returns false with only a log when a dependency is missing, or when StringUtil.A
            // accepts both nameOrEmail and extraId. No dialog is shown for these failures.
            if (displayProfile == null || windowManager == null || fileSystem == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            if (StringUtil.A(nameOrEmail) && StringUtil.A(extraId))
            {
                Log2.LogNoteD(null);
                return false;
            }

            AccountService.UserInfo2 info;
            bool notFound;
            // Looks up by name or email when one is given and by extra id otherwise. notFound is
            // tested before a null info, so the two cases get different messages.
            if (nameOrEmail != null && StringUtil.a(nameOrEmail))
            {
                info = AccountService.GetUserInfo(nameOrEmail, null, out notFound, true);
            }
            else
            {
                info = AccountService.GetUserInfo(null, extraId, out notFound, true);
            }
            if (notFound)
            {
                windowManager.ap();
                windowManager.A("That user does not exist.", 2.0, false);
                return false;
            }
            if (info == null)
            {
                windowManager.ap();
                windowManager.A("Problem getting information from server.", 2.0, false);
                return false;
            }

            bool success = true;
            string passwordHash = null;
            // Only a non-null password is hashed. Social sign-ins pass null, so no hash is stored
            // for them.
            if (password != null)
            {
                passwordHash = AccountProviders.BuildPasswordHash(password);
            }
            // Bio is passed when StringUtil.a accepts it, and RankIndex otherwise. On failure a
            // message is shown through windowManager.b and the method returns false.
            if (!fileSystem.A(info.Nickname, userName, accountType, passwordHash, extraId, info.CountryCode, info.AvatarUrl, (StringUtil.a(info.Bio) ? info.Bio : info.RankIndex), info.Tier, windowManager))
            {
                windowManager.b(null, "You signed in ok, but your player could not be setup.");
                success = false;
            }
            return success;
        }


        /// <summary>
        /// Passes BSO directly, so the page opens without a confirmation dialog.
        /// </summary>
        private void OnForgotPassword()
        {
            OpenForgotPage(WindowManager.DialogResult.BSO);
        }


        private void OpenForgotPage(WindowManager.DialogResult result)
        {
            if (result != WindowManager.DialogResult.BSO)
            {
                return;
            }
            BrowserHelper.A(displayProfile, window, null, "network/forgot.html", BrowserHelper.BrowserMode.bVO, BrowserHelper.BrowserTarget.bVP);
        }


        /// <summary>
        /// Resets the shared assets, clears the entered values, then calls window.A() with no
        /// target.
        /// </summary>
        private void Cancel()
        {
            CloseScreen();
            ClearFields();
            window.A();
        }


        private void ClearFields()
        {
            pendingUserName = null;
            nameOrEmail = null;
            password = null;
        }


        /// <summary>
        /// These text-change callbacks are registered in OnData and update the stored values as the
        /// text changes.
        /// </summary>
        private void OnNameTextChanged(Button button)
        {
            nameOrEmail = button.GetText();
        }


        private void OnPasswordTextChanged(Button button)
        {
            password = button.GetText();
        }
    }
}
