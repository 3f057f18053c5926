/*
 * Builds and lays out an account connection menu. OnData records the incoming user name, binds the
 * shared user panel, tints the social buttons and calls at() on buttons chosen by the static
 * phase. It then stacks the buttons whose n() is true from top to bottom. OnCommand maps each
 * button to one navigation method. Every one of those except the Apple handler first calls Leave,
 * which resets the shared user-select screen's assets before window.A receives the target. The
 * static phase is shared by all instances and is set only by ResetPhase and the two SetPhase
 * methods.
 */
using App.Core;
using App.Widgets;
using App.Cameras;
using App.Menus;
using App.Boards;
using Utilities;
using System.Collections.Generic;
using Engine;

namespace Screens
{
    public class ConnectScreen : AccountSelectionScreen
    {
        /// <summary>
        /// Shared by all instances and read only in OnData. 0 or a negative value adds no phase
        /// buttons, 1 calls at() on LoginButton, and any other positive value calls it on
        /// CreateButton and LocalButton.
        /// </summary>
        private static sbyte phase;


        private App.Core.UserScreenHost screenHost;
        private AccountScreens.AccountProvider accountProvider;
        /// <summary>
        /// Set by OnData and passed to every target screen except the local one; GoBack also
        /// branches on it.
        /// </summary>
        private string userName;


        public ConnectScreen(App.Widgets.ScreenHost host, App.Core.UserScreenHost screenHost, AccountScreens.AccountProvider accountProvider) : base(host)
        {
            this.screenHost = screenHost;
            this.accountProvider = accountProvider;

            userName = null;
        }


        public override void OnEvent(InputEvent inputEvent)
        {
        }


        public static void ResetPhase()
        {
            phase = 0;
        }


        public static void SetPhaseFirst()
        {
            phase = 1;
        }


        public static void SetPhaseSecond()
        {
            phase = 2;
        }


        public override void OnData(object data)
        {
            // A string that StringUtil.a accepts becomes the user name, and one that StringUtil.A
            // accepts clears it. Any other data, null included, keeps the previous value. A
            // non-string object throws on the cast.
            if (data != null && StringUtil.a((string)data))
            {
                userName = (string)data;
                Log2.LogSuccess("Connecting [" + userName + "].");
            }
            else if (data != null && StringUtil.A((string)data))
            {
                userName = null;
            }

            // The return value is ignored, so layout goes on even when file bindings fail.
            TryShowConnect();
            MainWindow?.Z();
            MainWindow?.Y();

            // Always true, so only window.g() decides whether the brand colours are applied.
            bool useBrandColours = true;
            Log2.LogNoteV(null);
            if (useBrandColours && !window.g())
            {
                ColourRGBA facebookColour = new ColourRGBA(0.3493421f, 0.52697366f, 0.9f, 1f);
                FacebookButton.a(facebookColour);
                if (!window.g())
                {
                    FacebookButton.B(1f, 1f, 1f, 0.7f);
                }
                // The red component starts above 1 and is clamped on the next lines, so
                // GoogleButton receives (1, 0.0915493, 0.2258216, 1).
                ColourRGBA googleColour = new ColourRGBA(1.3f, 0.0915493f, 0.2258216f, 1f);
                if (googleColour.R > 1f)
                {
                    googleColour.R = 1f;
                }
                GoogleButton.a(googleColour);
                if (!window.g())
                {
                    GoogleButton.B(1f, 1f, 1f, 0.7f);
                }
            }

            FacebookButton?.at();
            AppleButton?.at();
            if (AppleButton?.n() ?? false)
            {
                Log2.LogNoteV(null);
            }

            // Example: phase 1 calls at() on LoginButton only, while phase 2 calls it on
            // CreateButton and LocalButton.
            if (phase > 0)
            {
                if (phase == 1)
                {
                    LoginButton?.at();
                }
                else
                {
                    CreateButton?.at();
                    LocalButton?.at();
                }
            }
            // LocalButton also gets at() whenever StringUtil.a accepts the held user name,
            // whatever the phase.
            if (StringUtil.a(userName))
            {
                LocalButton?.at();
            }
            if (MainWindow != null)
            {
                // Collects, in window order, the buttons whose n() is true, leaving out the title
                // image and back button. Each one's E is then set to a running top that starts at
                // 10 and grows by its aE() plus 15. Two buttons with aE() 40 get 10 and 65.
                List<Button> visibleButtons = new List<Button>();
                foreach (Button button in MainWindow.Bm().xu)
                {
                    if (button != TitleImage && button != BackButton && button?.n() == true)
                    {
                        visibleButtons.Add(button);
                    }
                }
                float top = 10.0f;
                foreach (Button button in visibleButtons)
                {
                    button.E(top);
                    top += button.aE() + 15.0f;
                }
                MainWindow.A(visibleButtons, true, true, 0.0f);
            }

            // Only while the user-select screen reports an active flow, the filtered list is built
            // again after the title and tablet calls and handed to UserSelectScreen.LayoutButtons
            // with the title and back buttons.
            if (screenHost?.GetUserSelectScreen()?.IsFlowActive() == true && MainWindow != null)
            {
                TitleImage?.N();
                if (DeviceDetector.IsHybridTabletActive() && MainWindow.aO())
                {
                    MainWindow.A(false);
                    MainWindow.A(Display.L(), true);
                    BackButton?.N();
                }
                List<Button> layoutButtons = new List<Button>();
                foreach (Button button in MainWindow.Bm().xu)
                {
                    if (button != TitleImage && button != BackButton && button?.n() == true)
                    {
                        layoutButtons.Add(button);
                    }
                }
                UserSelectScreen.LayoutButtons(Display, layoutButtons, TitleImage, BackButton);
            }
            if (BackButton?.n() ?? false)
            {
                BackButton.aU();
            }
            // A missing user-select screen makes both IsAutoLayoutEnabled comparisons false.
            MainWindow?.A(screenHost?.GetUserSelectScreen()?.IsAutoLayoutEnabled() == true, 0.1);
            if (screenHost?.GetUserSelectScreen()?.IsAutoLayoutEnabled() == true)
            {
                TitleImage?.ClearAnimation();
            }
        }


        /// <summary>
        /// Returns false without layout when ApplyFileBindings fails. Requires screenHost and its
        /// user-select screen to be non-null.
        /// </summary>
        public bool TryShowConnect()
        {
            if (!screenHost.GetUserSelectScreen().ApplyFileBindings())
            {
                return false;
            }
            screenHost.GetUserSelectScreen().LayoutUserPanel(TitleImage, false);
            return true;
        }


        public void CloseScreen()
        {
            screenHost.GetUserSelectScreen().ResetAssets();
        }


        public override void OnRedraw()
        {
        }


        /// <summary>
        /// Named buttons are checked in order. Any other button that MainWindow.A accepts also goes
        /// back. False is returned only when nothing matches.
        /// </summary>
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            if (button == CreateButton)
            {
                OpenRegistration();
            }
            else if (button == LoginButton)
            {
                OpenLogin();
            }
            else if (button == FacebookButton)
            {
                OpenFacebook();
            }
            else if (button == GoogleButton)
            {
                OpenGoogle();
            }
            else if (button == AppleButton)
            {
                OnAppleClicked();
            }
            else if (button == LocalButton)
            {
                OpenLocal();
            }
            else if (button == BackButton)
            {
                GoBack();
            }
            else if (MainWindow != null && MainWindow.A(button))
            {
                GoBack();
            }
            else
            {
                return false;
            }
            return true;
        }


        private void OpenRegistration()
        {
            Leave();
            window.A(AccountScreens.RegistrationScreenId, userName);
        }


        private void OpenLogin()
        {
            Leave();
            window.A(AccountScreens.LoginScreenId, userName);
        }


        private void OpenFacebook()
        {
            Leave();
            window.A(AccountScreens.FcbScreenId, userName);
        }


        private void OpenGoogle()
        {
            Leave();
            window.A(AccountScreens.GogScreenId, userName);
        }


        /// <summary>
        /// Only logs; unlike the other handlers it does not leave the screen.
        /// </summary>
        private void OnAppleClicked()
        {
            Log2.LogNoteV(null);
        }


        private void OpenLocal()
        {
            Leave();
            // The local path passes null instead of the user name.
            window.A(App.Core.UserScreenHost.NewUserState, null);
        }


        private void GoBack()
        {
            // window.A() is called with no target only when StringUtil.a rejects the user name and
            // the provider's result has iK true. Every other case, including a missing provider or
            // a null result, targets the user-select state.
            if (!StringUtil.a(userName)
                    && accountProvider?.Invoke()?.iK == true)
            {
                Leave();
                window.A(); // Back.
            }
            else
            {
                Leave();
                window.A(App.Core.UserScreenHost.UserSelectState, null);
            }
        }


        /// <summary>
        /// Every navigation path except the Apple handler goes through here, so the shared panel's
        /// assets are reset before window.A runs.
        /// </summary>
        private void Leave()
        {
            CloseScreen();
        }
    }
}
