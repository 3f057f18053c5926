/*
 * Binds the multiplayer network options to on-screen controls and applies port and auto-login
 * changes to the live network controller. OnData gets the main window and runs SaveIfConfirmed,
 * which binds every toggle and input to the options object returned by the OptionsProvider
 * delegate; OnData then positions and shows the window. Each binding gives the control a lambda
 * that writes the player's later choice straight back into that options object. Button presses
 * arrive in OnCommand, which opens info dialogs, asks the controller to refresh its indicator
 * view, or applies a new port. The controller and the options are fetched through their delegates
 * on every use, so either may be null on any call, and each path checks for that.
 */
using Account;
using Utilities;
using Game;
using Engine;
using App.Menus;
using App.Core;
using App.Widgets;
using App.Cameras;

namespace App.Boards
{
    // Multiplayer network options.
    public class MultiplayerOptionsScreen : NetworkOptionsScreen
    {

        /// <summary>
        /// Read for State.CCv, which is passed to the window's show call, and for
        /// Module.aWd.SoundOn, which decides the flag given to both sound toggles.
        /// </summary>
        private readonly LaunchManager _engineSettings;
        /// <summary>
        /// Used only when non-null. With a null map, SaveIfConfirmed accepts only the options root
        /// screen, and OnData never hands the background control over.
        /// </summary>
        private readonly ActionIds _map;
        /// <summary>
        /// Invoked afresh on each use instead of being cached. A null delegate or a null result
        /// skips every controller call.
        /// </summary>
        private readonly NetworkOptionsController.SessionProvider _coreF;
        /// <summary>
        /// Also invoked afresh on each use. Every caller treats a null options object as a reason
        /// to log a note and stop.
        /// </summary>
        private readonly NetworkOptionsController.OptionsProvider _getOptions;

        public MultiplayerOptionsScreen(ScreenHost c, LaunchManager engineSettings, ActionIds map, NetworkOptionsController.SessionProvider coreF, NetworkOptionsController.OptionsProvider getOptions)
            : base(c)
        {
            _engineSettings = engineSettings;
            _map = map;
            _coreF = coreF;
            _getOptions = getOptions;
        }

        public override void OnEvent(InputEvent k)
        {
            // Virtual functions must be overridden, but do not have to do anything.
        }

        public override void OnData(object k)
        {
            // With no PortsOpenToggle the window is null, so the method logs and returns before
            // binding anything.
            this.MainWindow = PortsOpenToggle?.T();

            if (this.MainWindow == null)
            {
                Log2.LogNoteH(null);
                return;
            }

            // Reset it to nothing.
            this.SaveIfConfirmed(false);

            this.MainWindow.Z();
            this.MainWindow.Y();

            // The background control goes to the object from _map.A(false) only when a background
            // and a map exist and the screen is off the options root. In every other case the
            // window's own aX() runs instead.
            if (this.BackgroundControl != null && this._map != null && this.screen.GetCurrentScreen() != NetworkOptionsController.RootScreen)
            {
                this._map.A(false).a(this.BackgroundControl);
            }
            else
            {
                this.MainWindow.aX();
            }

            // The first argument is true only when the settings, State and CCv are all present and
            // CCv is true.
            this.MainWindow.A
                (
                    _engineSettings?.State?.CCv == true,
                    0.1, false, 2f, false
                );
        }

        /// <summary>
        /// The login thread came or went: the controls are bound again and the screen redrawn.
        /// </summary>
        public void Invalidate(bool verbose)
        {
            // Passing true stops the guard in SaveIfConfirmed from logging "Not in mp options
            // screen" when the options page is not showing. The redraw still happens either way.
            this.SaveIfConfirmed(verbose);
            this.window?.Invalidate();
        }

        private NetworkController GetController()
        {
            return _coreF?.Invoke();
        }

        private MultiplayerSession GetSession()
        {
            return _coreF?.Invoke()?.GetLobbySession();
        }

        /// <summary>
        /// Binding goes ahead only when the screen is open and the window's J() is the options
        /// root, or when J() is ActionIds.Options and _map.A(false).C() is the options screen. k
        /// only silences the log for that first guard. Binding reads a fresh options object and
        /// gives each control its stored value plus a setter lambda. It ends with UpdatePort(false)
        /// and an indicator refresh, so it can be rerun at any time to bring the controls back in
        /// line with the stored options.
        /// </summary>
        public void SaveIfConfirmed(bool k)
        {
            // This check prevents a crash that was occurring.
            if (!this.screen.IsOpen() || (this.window.J() != NetworkOptionsController.RootScreen && (this.window.J() != ActionIds.Options || _map == null || _map.A(false).C() != NetworkOptionsController.OptionsScreen)))
            {
                if (!k)
                {
                    Log2.LogStep("Not in mp options screen.");
                }

                return;
            }

            if (this.PortInput == null)
            {
                Log2.LogStep("Buttons not setup.");
                return;
            }


            // The port field takes at most six characters. Whatever is typed is still clamped by
            // UpdatePort before it is used.
            this.PortInput.SetMaxLength(6);
            this.PortInput.SetInputMode(Button.ClickMode.Word);

            this.GetSession();

            OptionsBinding bVar = new OptionsBinding();
            bVar.Options = _getOptions?.Invoke();

            if (bVar.Options == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            if (PortsOpenToggle != null)
            {
                this.PortsOpenToggle.SetToken(2, "Common_NoYesList");
                // The lambda runs later, whenever the choice changes, and stores p.GetBool() in
                // the options. The stored value supplies the initial selection.
                this.PortsOpenToggle.SetValueWithFlag(bVar.Options.OpenPortsAtLogin, p => bVar.Options.OpenPortsAtLogin = p.GetBool(), false);
            }
            if (PortsCloseToggle != null)
            {
                this.PortsCloseToggle.SetToken(2, "Common_NoYesList");
                this.PortsCloseToggle.SetValueWithFlag(bVar.Options.ClosePortsOnExit, p => bVar.Options.ClosePortsOnExit = p.GetBool(), false);
            }

            this.AutoLoginToggle.SetToken(2, "Common_NoYesList");
            this.AutoLoginToggle.SetValueWithFlag(bVar.Options.AutoLogin, p => bVar.Options.AutoLogin = p.GetBool(), false);

            this.ShowOnlineToggle.SetToken(2, "Common_NoYesList");
            this.ShowOnlineToggle.SetValueWithFlag(bVar.Options.ShowComingOnline, p => bVar.Options.ShowComingOnline = p.GetBool(), false);

            this.ShowOfflineToggle.SetToken(2, "Common_NoYesList");
            this.ShowOfflineToggle.SetValueWithFlag(bVar.Options.ShowGoingOffline, p => bVar.Options.ShowGoingOffline = p.GetBool(), false);

            this.ShowNumOnlineToggle.SetToken(2, "Common_NoYesList");
            this.ShowNumOnlineToggle.SetValueWithFlag(bVar.Options.ShowNumberOnline, p => bVar.Options.ShowNumberOnline = p.GetBool(), false);

            this.ConnSoundsToggle.SetToken(3, "NetworkOptions_SoundsList");
            this.ConnSoundsToggle.SetSegmentsEnabled(true);
            // Unlike the yes/no toggles, this choice is read with GetSByte, so the option holds
            // the selected entry's number rather than a bool.
            this.ConnSoundsToggle.SetValueWithFlag(bVar.Options.ConnSounds, p => bVar.Options.ConnSounds = p.GetSByte(), false);

            // Receives true only when Module exists and its SoundOn is false. A missing settings
            // object or module yields false.
            this.ConnSoundsToggle.a(this._engineSettings?.Module?.aWd.SoundOn == false);

            // Both volume inputs accept values from 0.1 to 1.0 and write p.k() back into the
            // options as the value changes.
            this.ConnSoundsVolInput.SetFloatRange(0.1f, 1.0f, 0, 0);
            this.ConnSoundsVolInput.SetValueWithHandler(bVar.Options.ConnSoundsVolume, p => bVar.Options.ConnSoundsVolume = p.k(), false);

            this.ChatSoundsToggle.SetToken(2, "Common_OffOnList");
            this.ChatSoundsToggle.SetValueWithFlag(bVar.Options.ChatSoundsOn, p => bVar.Options.ChatSoundsOn = p.GetBool(), false);

            this.ChatSoundsToggle.a(this._engineSettings?.Module?.aWd.SoundOn == false);

            this.ChatSoundsVolInput.SetFloatRange(0.1f, 1.0f, 0, 0);
            this.ChatSoundsVolInput.SetValueWithHandler(bVar.Options.ChatSoundsVolume, p => bVar.Options.ChatSoundsVolume = p.k(), false);

            if (ChatSoundsToggle != null)
            {
                this.ChatSoundsToggle.SetToken(2, "Common_OffOnList");
                this.ChatSoundsToggle.SetValueWithFlag(bVar.Options.ChatSoundsOn, p => bVar.Options.ChatSoundsOn = p.GetBool(), false);
            }
            else
            {
                Log2.LogStep("No _mainWinChatSoundsChoice button");
            }

            // With false, UpdatePort only redisplays the stored port and the port pair text. The
            // session is not reset.
            this.UpdatePort(false);

            this.GetController()?.RefreshMpsiView();
        }
        public override void OnRedraw()
        {
            // Virtual functions must be overridden, but do not have to do anything.
        }

        /// <summary>
        /// Returns true when one of the branches handled the button and false for any other button.
        /// The indicator toggles only trigger a view refresh; the values they store come from the
        /// setter lambdas bound in SaveIfConfirmed.
        /// </summary>
        public override bool OnCommand(Button p, Button.ButtonSnapshot m)
        {
            if (p == this.PortsOpenInfoButton)
            {
                this.ShowPortsOpenInfo(this.window);
            }
            else if (p == this.PortsCloseInfoButton)
            {
                this.ShowPortsCloseInfo(this.window);
            }
            else if (p == this.PortInfoButton)
            {
                this.ShowPortInfo(this.window);
            }
            else if (p == this.ShowInfoButton)
            {
                this.ShowIndicatorInfo(this.window);
            }
            else if (p == this.AutoLoginInfoButton)
            {
                this.ShowAutoLoginInfo(this.window);
            }
            else if (p == this.AutoLoginToggle)
            {
                this.OnAutoLoginToggled();
            }
            else if (p == this.ShowOnlineToggle)
            {
                this.GetController()?.RefreshMpsiView();
            }
            else if (p == this.ShowOfflineToggle)
            {
                this.GetController()?.RefreshMpsiView();
            }
            else if (p == this.ShowNumOnlineToggle)
            {
                this.GetController()?.RefreshMpsiView();
            }
            else if (p == this.ConnSoundsToggle)
            {
                this.GetController()?.RefreshMpsiView();
            }
            else if (p == this.ChatSoundsToggle)
            {
                this.GetController()?.RefreshMpsiView();
            }
            else if (p == this.PortInput)
            {
                this.UpdatePort(true);
            }
            else if (p != null && p.T() != null && p == p.T().F())
            {
                this.HandleBack();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With k false this only shows the stored port. With k true the typed value is clamped
        /// into 1024..64535, stored as a ushort (the clamp keeps the value unchanged by the cast),
        /// and pushed to the controller. For example, 80 becomes 1024, 70000 becomes 64535, and an
        /// empty field reads as 0 and becomes 1024.
        /// </summary>
        private void UpdatePort(bool k = false)
        {
            MultiplayerSession2.Options m = this._getOptions?.Invoke();

            if (m == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            if (k)
            {
                // Set the port number.
                int v = this.PortInput.GetIntOrZero();

                // This should already be in range, but we'll do another check ourselves.
                if (v < 1024)
                {
                    v = 1024;
                }
                if (v > 64535)
                {
                    v = 64535;
                }

                // Check whether it is currently logged in.
                bool za = false;

                // Login state is captured before ResetSession. That way a session that was logged
                // in gets an auto-login scheduled again on the new port.
                if (this.GetController() != null)
                {
                    za = this.GetController().IsThreadLoggedIn();
                }

                // Shut it down and use the new ports.
                m.PortNum = (ushort)v;

                if (this.GetController() != null)
                {
                    this.GetController().ResetSession();
                    this.GetController().SetPort(m.PortNum);

                    // Run it again.
                    if (za)
                    {
                        this.GetController().ScheduleAutoLogin();
                    }
                }

            }

            // The field is rewritten from the stored value, so a clamped entry shows the number
            // actually in use.
            this.PortInput.SetIntegerText(m.PortNum);
            // The game port and the lobby's, 1000 above it. For port 5000 the text reads "5000 and 6000.".
            this.PortsNumbersText.B(string.Format("{0} and {1}.", m.PortNum, m.PortNum + MultiplayerSession.DefaultServerPortOffset));
        }

        private void ShowPortsOpenInfo(WindowManager k)
        {
            k.C("Opening network ports can help with network connections and it is recommended that you leave this option turned on.");
        }

        private void ShowPortsCloseInfo(WindowManager k)
        {
            k.C("Turning this option on closes any ports opened by the game when the game exits.\n\nOpening and closing ports can cause delays when logging in and when exiting.\n\nThis is turned off by default.");
        }

        /// <summary>
        /// Dialog callback for the auto-login prompt. The stored flag and the toggle's selection
        /// both follow the dialog result.
        /// </summary>
        public void OnAutoLoginChanged(WindowManager.DialogResult k)
        {
            // Only DialogResult.BSO turns auto-login on and selects entry 1; any other result
            // turns it off and selects entry 0. In both cases the indicator view is refreshed when
            // a controller exists.
            MultiplayerSession2.Options settings = this._getOptions?.Invoke();

            if (settings == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            if (k != WindowManager.DialogResult.BSO)
            {
                settings.AutoLogin = false;

                if (this.AutoLoginToggle != null)
                {
                    this.AutoLoginToggle.SetSelection(0, (sbyte)0);
                }

                this.GetController()?.RefreshMpsiView();
            }
            else
            {
                settings.AutoLogin = true;
                this.AutoLoginToggle.SetSelection(1, (sbyte)0);
                this.GetController()?.RefreshMpsiView();
            }
        }

        /// <summary>
        /// Turning the toggle on stores the flag and schedules a login at once when a controller
        /// exists. Turning it off only stores the flag and refreshes the view, leaving any current
        /// login in place.
        /// </summary>
        private void OnAutoLoginToggled()
        {
            MultiplayerSession2.Options settings = this._getOptions?.Invoke();

            if (settings == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            settings.AutoLogin = this.AutoLoginToggle.GetBool();

            if (this.GetController() != null)
            {
                this.GetController().RefreshMpsiView();

                if (this.AutoLoginToggle.GetBool())
                {
                    this.GetController().ScheduleAutoLogin();
                }
            }
        }

        private void ShowAutoLoginInfo(WindowManager k)
        {
            k.C("Turning this option logs you in to the network games system on startup, enabling you to receive network game requests at any time.");
        }

        private void ShowPortInfo(WindowManager k)
        {
            k.C("This is the port number used for network games connections, and normally does not need to be changed.");
        }

        private void ShowIndicatorInfo(WindowManager k)
        {
            k.C("These options control what is shown in the network games indicator box when you are logged in to the network games system.");
        }

        /// <summary>
        /// Always allows the close; k is ignored.
        /// </summary>
        public void QueryClose(bool k, out bool vB)
        {
            vB = true;
        }

        /// <summary>
        /// When a controller exists, shutdown goes through InvokeShutdown and this method returns
        /// without closing the window itself.
        /// </summary>
        private void HandleBack()
        {
            if (this.GetController() != null)
            {
                this.GetController().InvokeShutdown();

                return;
            }

            // The window is closed only when it reports i() and is on the options root, or in the
            // options host (its page, as SaveIfConfirmed counts it): back to where it was opened from.
            if (this.window != null && this.window.i() && (this.window.J() == NetworkOptionsController.RootScreen || this.window.J() == ActionIds.Options))
            {
                this.window.A();
            }
        }

        /// <summary>
        /// Carries the options reference that every setter lambda in SaveIfConfirmed captures. Each
        /// bind makes a new holder, so lambdas from an earlier bind keep writing into the options
        /// object fetched at that time.
        /// </summary>
        private sealed class OptionsBinding
        {
            public MultiplayerSession2.Options Options;
        }
    }
}
