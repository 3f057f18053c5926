/*
 * Binds the display option controls to the game's main options, lays the page out and reacts to
 * changes. OnData builds one PendingSettings around the main options and gives its setters to the
 * controls as change callbacks, so edits are stored in PendingSettings.Settings. OnCommand then
 * runs the follow-up work, such as a relayout, a new scoreboard placement or a restart of the help
 * overlay. ApplyBrightness turns the stored MasterVolume percentage into the factor kept in
 * cfrBright, which tints table and card textures and is read back by GetBrightness, ScaleColour
 * and ScaleValue. The back button returns to the main menu.
 */
namespace App.Boards
{
    /// <summary>
    /// Options "Corners and Layout" page.
    /// </summary>
    public class DisplayOptionsPage : App.Menus.DisplayOptionsMenu
    {
        /// <summary>
        /// Two-entry list shared by the on/off controls ShowTimeValue, ShowClockValue and
        /// HideMenuValue; index 0 is "Off" and index 1 is "On".
        /// </summary>
        private readonly string[] coptVisSettings = new string[] { "Off", "On" };
        private readonly string[] coptDurationSettings = new string[] { "Seconds", "Minutes" };
        /// <summary>
        /// Six labels for ShowBatteryValue, whose selected index is stored in TrickDelay through
        /// SetDrainingMode.
        /// </summary>
        private readonly string[] coptRestart = new string[] { "When Draining", "When Draining and Less Than 50%", "When Draining and Less Than 25%", "Always", "Never (Flash Only)", "Never" };
        /// <summary>
        /// Index order matches ApplyLayout: TurnDelay 0 places the scoreboard for "Bottom", 1 for
        /// "Top", 2 for "Left", and any other value for "Right".
        /// </summary>
        private readonly string[] coptMove = new string[] { "Bottom", "Top", "Left", "Right" };
        private readonly global::Game.HeartsGame CardCore;
        private sbyte caoBatterySaving = -1;
        /// <summary>
        /// Brightness factor set by ApplyBrightness, 1 by default; at exactly 1, ScaleColour and
        /// ScaleValue return without touching their input.
        /// </summary>
        private float cfrBright = 1;
        /// <summary>
        /// Set to true once the corner-button toast has been shown, so Action_TogBack shows it at
        /// most once per page instance.
        /// </summary>
        private bool cfrAutoHideShown;

        /// <summary>
        /// The float slider bound to FontScale is reached through this alias.
        /// </summary>
        private App.Menus.SliderControl MgrAutoHideTable => this.ScoresBlendValue;

        public DisplayOptionsPage(global::Game.HeartsGame h, App.Widgets.ScreenHost i)
            : base(i)
        {
            this.CardCore = h;
        }

        public override void OnData(object InitInfo)
        {
            // Every change callback below is a method of this one object, so all controls write
            // into the same Settings it holds.
            PendingSettings A = new PendingSettings();

            // Options page.
            this.MainWindow = this.ShowTimeValue.GetWindow();
            // Without a window there is nothing to populate, so the page logs and stops before
            // filling in any control.
            if (this.MainWindow == null)
            {
                global::Utilities.Log2.LogNoteH((string)null);
                return;
            }
            this.MainWindow.GetPanel().Reset();

            // GetGameState(true) supplies the main options that seed every control value below.
            A.Settings = this.CardCore.GetGameState(true).mainopts;

            if (this.caoBatterySaving == -1)
            {
                this.caoBatterySaving = A.Settings.TrickDelay;
            }

            if (this.ShowBatteryValue != null)
            {
                // List-style control: it is paired with SetValue, and its callback reads the
                // choice back with GetSelectedSByte rather than GetSByte.
                this.ShowBatteryValue.SetListStringsLimited(6, this.coptRestart);
                this.ShowBatteryValue.SetValue<sbyte>(A.Settings.TrickDelay, new App.Widgets.Button.ButtonCallback(A.SetDrainingMode), false);
            }

            if (this.BatteryPosValue != null)
            {
                this.BatteryPosValue.SetStrings(4, this.coptMove);
                this.BatteryPosValue.SetValueWithFlag<sbyte>(A.Settings.TurnDelay, new App.Widgets.Button.ButtonCallback(A.SetEdge), false);
            }

            if (this.FlashBatteryValue != null)
            {
                // Integer slider from 1 to 95 bound to AnimationSpeed; Control_Bat later shows the
                // chosen value as a label, so 40 becomes "40 %".
                this.FlashBatteryValue.SetIntRange(1, 95, 0, 0);
                this.FlashBatteryValue.SetValueWithHandler<sbyte>(A.Settings.AnimationSpeed, new App.Menus.SliderControl.ValueChangedHandler(A.SetSize), true);
            }
            if (this.BatteryTransValue != null)
            {
                // Integer slider from 0 to 100 bound to Timeout; ApplyLayout divides it by 100 for
                // the scoreboard opacity, so 75 gives 0.75.
                this.BatteryTransValue.SetIntRange(0, 100, 0, 0);
                this.BatteryTransValue.SetValueWithHandler<sbyte>(A.Settings.Timeout, new App.Menus.SliderControl.ValueChangedHandler(A.SetOpacity), true);
            }

            if (this.ShowTimeValue != null)
            {
                this.ShowTimeValue.SetStrings(2, this.coptVisSettings);
                // ShowTimeValue writes EnableSound, and TimeFormatValue is enabled only while
                // EnableSound is true, both below and in Action_TogAutoHide.
                this.ShowTimeValue.SetValueWithFlag<bool>(A.Settings.EnableSound, new App.Widgets.Button.ButtonCallback(A.SetShowTimer), false);
            }
            if (this.TimeFormatValue != null)
            {
                this.TimeFormatValue.SetStrings(2, this.coptDurationSettings);
                // The two TimeFormatValue labels select a bool that is stored in ShowTimer.
                this.TimeFormatValue.SetValueWithFlag<bool>(A.Settings.ShowTimer, new App.Widgets.Button.ButtonCallback(A.SetTimeUnit), false);
            }

            if (this.ShowClockValue != null)
            {
                this.ShowClockValue.SetStrings(2, this.coptVisSettings);
                // Handicap is bound through the on/off list, so the stored value is the index 0 or
                // 1.
                this.ShowClockValue.SetValueWithFlag<sbyte>(A.Settings.Handicap, new App.Widgets.Button.ButtonCallback(A.SetBoardShadow), false);
            }

            if (this.HideMenuValue != null)
            {
                this.HideMenuValue.SetStrings(2, this.coptVisSettings);
                // HideMenuValue writes Vibrate, which also decides whether the FontScale slider is
                // enabled.
                this.HideMenuValue.SetValueWithFlag<bool>(A.Settings.Vibrate, new App.Widgets.Button.ButtonCallback(A.SetCornerButtons), false);
            }

            if (this.MgrAutoHideTable != null)
            {
                // Float slider from 0.3 to 1 whose value is stored in FontScale by SetDimAmount.
                this.MgrAutoHideTable.SetFloatRange(0.3f, 1f, 0, 0);

                this.MgrAutoHideTable.SetValueWithHandler<float>(A.Settings.FontScale, new App.Menus.SliderControl.ValueChangedHandler(A.SetDimAmount), true);
                // The slider can be used only while Vibrate is false; Action_TogBack keeps this
                // rule in step when the toggle changes.
                this.MgrAutoHideTable.SetEnabled(A.Settings.Vibrate == false);
            }

            // Enable settings for parent.
            if (this.TimeFormatValue != null)
            {
                // Applies the same rule as Action_TogAutoHide once, when the page opens.
                this.TimeFormatValue.SetEnabled(A.Settings.EnableSound);
            }

            if (!CompactSetupPositions())
            {
                this.HideMenuLabel?.Hide();
                this.HideMenuValue?.Hide();
                this.ScoresBlendLabel?.Hide();
                this.MgrAutoHideTable?.Hide();

                float gap = this.ShowClockLabel.GetTop() - this.TimeFormatLabel.GetBottom();
                float adjustby = this.ShowBatteryLabel.GetTop() - (this.ShowClockLabel.GetBottom() + gap);
                float h;
                if (adjustby != 0)
                {
                    for (App.Widgets.Button BU = this.ShowBatteryLabel;
                         BU != this.BrightnessLabel;
                         BU = BU.GetNext())
                    {
                        BU.SetY(BU.GetY() - adjustby);
                    }
                }

                h = this.ShowTimeLabel.GetTop() - this.BackgroundControl.GetTop();
                this.BackgroundControl.SetHeightTo(this.BatteryTransValue.GetBottom() + h);
            }

            // The background is animated before the window transition starts; the transition's
            // first argument is false whenever the modules, their State or its IsReady flag is
            // missing or false.
            this.CardCore.GetStateMachine().GetLayout().GetAnimator(false).Animate(this.BackgroundControl);
            App.Menus.LaunchManager modules = this.CardCore.GetModules();
            this.MainWindow.StartTransition(modules?.State?.IsReady == true,
                                           0.1,
                                           false,
                                           2f,
                                           false);
        }

        private static bool CompactSetupPositions()
        {
            return true;
        }

        /// <summary>
        /// Routes a click to its handler by comparing the sender with each control in turn; returns
        /// true when a branch handled it and false so the caller can deal with any other button.
        /// </summary>
        public override bool OnCommand(App.Widgets.Button InputMgr,
                                       App.Widgets.Button.ButtonSnapshot InputItem)
        {
            if (InputMgr == this.ShowTimeValue)
            {
                this.Action_TogAutoHide();
            }
            else if (InputMgr == this.TimeFormatValue)
            {
                this.Action_TogHideDur();
            }
            else if (InputMgr == this.ShowClockValue)
            {
                this.Action_TogCorners();
            }
            else if (InputMgr == this.HideMenuValue)
            {
                this.Action_TogBack();
            }
            else if (InputMgr == this.ShowBatteryValue)
            {
                // ShowBatteryValue re-applies the scoreboard layout, passing the click data
                // through with Force false.
                this.ApplyLayout(InputItem, false);
            }
            else if (InputMgr == this.BatteryPosValue)
            {
                // BatteryPosValue changes TurnDelay, so the scoreboard placement is recomputed.
                this.Action_BackBat();
            }
            else if (InputMgr == this.FlashBatteryValue)
            {
                this.Control_Bat();
            }
            else if (InputMgr == this.BatteryTransValue)
            {
                // BatteryTransValue changes Timeout, which ApplyLayout turns into the scoreboard
                // opacity.
                this.Control_Sleep();
            }
            else if (this.MainWindow != null &&
                     InputMgr == this.MainWindow.GetBackButton())
            {
                // The back button leaves for the main menu.
                this.SaveSettings();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts MasterVolume from a percentage into cfrBright and tints the table and card
        /// textures with it; it does nothing unless IsHybridPhoneOrTablet reports true.
        /// </summary>
        public void ApplyBrightness(App.Widgets.Button.ButtonSnapshot InputItem)
        {
            if (!global::Utilities.DeviceDetector.IsHybridPhoneOrTablet())
            {
                return;
            }

            // With a user, MasterVolume 80 gives a factor of 0.8; without a user the factor is 1,
            // so textures keep full colour.
            if (this.CardCore.HasUser())
            {
                this.cfrBright = (float) this.CardCore.GetGameState(true).mainopts.MasterVolume / 100;
            }
            else
            {
                this.cfrBright = 1;
            }

            // Factors under 0.1 (MasterVolume 0 to 9) are logged, MasterVolume is set to 100, and
            // the method calls itself so the value is read again and applied.
            if (this.cfrBright < 0.1f)
            {
                global::Utilities.Log2.LogStep("Brightness: " + this.cfrBright.ToString());
                this.CardCore.GetGameState(true).mainopts.MasterVolume = 100;

                this.ApplyBrightness(InputItem);
                return;
            }

            // Update table background.
            App.Core.Board ABackDraw = this.CardCore.GetUiPanels();
            CardsCore.Cards CardSet = this.CardCore.GetCards();

            // Each texture gets equal red, green and blue set to the factor and alpha 1, so 0.5
            // halves the colour without changing transparency.
            if (ABackDraw?.MobileTexture != null)
            {
                ABackDraw.MobileTexture.SetColourRGBA(this.cfrBright,
                                                      this.cfrBright,
                                                      this.cfrBright,
                                                      1);
            }

            // Update cards
            if (CardSet != null)
            {
                // Card textures are tinted only once TopTexture reports loaded; SpaceTexture is
                // checked on its own and skipped if it is not loaded.
                if (CardSet.TopTexture?.IsLoaded() == true)
                {
                    CardSet.CardBackTexture.SetColourRGBA(this.cfrBright, this.cfrBright, this.cfrBright, 1);
                    CardSet.ShadowTexture.SetColourRGBA(this.cfrBright, this.cfrBright, this.cfrBright, 1);
                    CardSet.TopTexture.SetColourRGBA(this.cfrBright, this.cfrBright, this.cfrBright, 1);

                    if (CardSet.SpaceTexture?.IsLoaded() == true)
                    {
                        CardSet.SpaceTexture.SetColourRGBA(this.cfrBright, this.cfrBright, this.cfrBright, 1);
                    }
                }
            }

            // A render is requested so the new tint shows on screen.
            this.CardCore.GetHeartsGame().RequestScreenRender();
        }

        /// <summary>
        /// Returns the same factor as GetBrightness.
        /// </summary>
        public float C() => GetBrightness();

        public float GetBrightness()
        {
            return this.cfrBright;
        }

        /// <summary>
        /// Multiplies red, green and blue by the factor and leaves alpha unchanged; at factor 0.5,
        /// R 0.8 becomes 0.4.
        /// </summary>
        public void ScaleColour(ref Engine.ColourRGBA RGB)
        {
            if (this.cfrBright == 1)
            {
                return;
            }

            RGB.R *= this.cfrBright;
            RGB.G *= this.cfrBright;
            RGB.B *= this.cfrBright;
        }

        /// <summary>
        /// Applies the same factor to a single float, so 200 at 0.75 becomes 150.
        /// </summary>
        public void ScaleValue(ref float A)
        {
            if (this.cfrBright == 1)
            {
                return;
            }

            A = A * this.cfrBright;
        }

        public override void OnRedraw()
        {
        }

        public override void OnEvent(App.Widgets.InputEvent Batch)
        {
        }

        /// <summary>
        /// Runs after the HideMenuValue toggle has changed Vibrate.
        /// </summary>
        private void Action_TogBack()
        {
            if (!CompactSetupPositions())
            {
                global::Utilities.Log2.LogNoteH((string)null);
                return;
            }

            App.Cameras.OptionsManager.GameplayOptions A = this.CardCore.GetGameState(true).mainopts;
            // When Vibrate is false, the corner buttons are made visible again.
            if (!A.Vibrate)
            {
                this.CardCore.GetStateMachine().GetCornerButtons().SetVisible(true);
            }

            // The layout is invalidated so the change takes effect.
            this.Action_HideDur();

            this.MgrAutoHideTable.SetEnabled(!A.Vibrate);

            // The first time Vibrate is seen as true on this page, a toast explains how to bring
            // the corner buttons back; cfrAutoHideShown keeps it from repeating.
            if (A.Vibrate == true &&
                this.cfrAutoHideShown != true)
            {
                this.cfrAutoHideShown = true;
                this.window.ShowToast("Click anywhere while playing to show the corner buttons.");
            }
        }

        /// <summary>
        /// Makes the duration control follow EnableSound again and invalidates the layout.
        /// </summary>
        private void Action_TogAutoHide()
        {
            TimeFormatValue.SetEnabled(CardCore.GetGameState(true).mainopts.EnableSound);
            CardCore.GetLayoutManager().Invalidate();
        }

        /// <summary>
        /// Stops, resets and starts the help overlay in that order, so it restarts from its reset
        /// state after ShowTimer changes.
        /// </summary>
        private void Action_TogHideDur()
        {
            CardCore.GetHelpOverlay().Stop();
            CardCore.GetHelpOverlay().Reset(true);
            CardCore.GetHelpOverlay().Start();
        }

        private void Action_HideDur()
        {
            CardCore.GetLayoutManager().Invalidate();
        }

        private void Action_TogCorners()
        {
            CardCore.GetLayoutManager().Invalidate();
        }

        /// <summary>
        /// Places the scoreboard from TurnDelay and sets its opacity from Timeout, then sets the
        /// layout manager's IdleTime to 0. Top and bottom placements use a 40 by 14 box, and side
        /// placements use 14 by 40.
        /// </summary>
        public void ApplyLayout(App.Widgets.Button.ButtonSnapshot InputItem, bool Force)
        {
            App.Cameras.OptionsManager.GameplayOptions main = this.CardCore.GetGameState(true).mainopts;
            App.Cameras.PanelLayout Overlay = this.CardCore.GetScoreBoard();
            if (Overlay != null)
            {
                // TurnDelay 0 ("Bottom") puts the box at (300, 463) and 1 ("Top") at (300, 2),
                // both with true as the first argument.
                if (main.TurnDelay == 0)
                {
                    Overlay.SetPlacement(true,
                                         new Engine.Dimension(300,
                                                              463,
                                                              40,
                                                              14));
                }
                else if (main.TurnDelay == 1)
                {
                    Overlay.SetPlacement(true,
                                         new Engine.Dimension(300,
                                                              2,
                                                              40,
                                                              14));
                }
                else if (main.TurnDelay == 2)
                {
                    // 2 ("Left") uses x 4, and every other value ("Right", or anything outside 0
                    // to 3) uses x 622, both at y 220 with false as the first argument.
                    Overlay.SetPlacement(false,
                                         new Engine.Dimension(4,
                                                              220,
                                                              14,
                                                              40));
                }
                else
                {
                    Overlay.SetPlacement(false,
                                         new Engine.Dimension(622,
                                                              220,
                                                              14,
                                                              40));
                }

                // Timeout is a percentage from 0 to 100, so 60 gives opacity 0.6.
                Overlay.SetOpacity(main.Timeout / 100f);
            }
            // IdleTime is cleared even when there is no scoreboard.
            this.CardCore.GetLayoutManager().IdleTime = (double) 0;
        }

        private void Action_BackBat()
        {
            this.ApplyLayout((App.Widgets.Button.ButtonSnapshot)null, false);
        }

        /// <summary>
        /// Shows the current AnimationSpeed followed by " %" on the slider.
        /// </summary>
        private void Control_Bat()
        {
            this.FlashBatteryValue.SetLabel(this.CardCore.GetGameState(true).mainopts.AnimationSpeed.ToString() + " %");
        }

        private void Control_Sleep()
        {
            this.ApplyLayout((App.Widgets.Button.ButtonSnapshot)null, false);
        }

        /// <summary>
        /// Sets hh to true and does nothing else.
        /// </summary>
        public void OnConfirm(bool force,
                              out bool hh)
        {
            hh = true;
        }

        /// <summary>
        /// Returns to the main menu; nothing else is written here.
        /// </summary>
        internal void SaveSettings()
        {
            this.CardCore.ShowMainMenu();
        }

        /// <summary>
        /// Only a forcing call leaves the page.
        /// </summary>
        public new void SaveIfConfirmed(bool forcing)
        {
            if (forcing)
            {
                this.SaveSettings();
            }
        }

        /// <summary>
        /// Holds the options object the controls edit. Each method is a control callback that reads
        /// the control's current value and stores it in one field of Settings; SetShowTimer, for
        /// example, stores into EnableSound, and SetTimeUnit stores into ShowTimer.
        /// </summary>
        private sealed class PendingSettings
        {
            public App.Cameras.OptionsManager.GameplayOptions Settings;

            /// <summary>
            /// Reads with GetSelectedSByte, matching the list control filled by
            /// SetListStringsLimited.
            /// </summary>
            internal void SetDrainingMode(App.Widgets.Button h)
            {
                this.Settings.TrickDelay = h.GetSelectedSByte();
            }

            internal void SetEdge(App.Widgets.Button h)
            {
                this.Settings.TurnDelay = h.GetSByte();
            }

            /// <summary>
            /// SetSize and SetOpacity both read slider values with GetSByte2.
            /// </summary>
            internal void SetSize(App.Menus.SliderControl h)
            {
                this.Settings.AnimationSpeed = h.GetSByte2();
            }

            internal void SetOpacity(App.Menus.SliderControl h)
            {
                this.Settings.Timeout = h.GetSByte2();
            }

            internal void SetShowTimer(App.Widgets.Button h)
            {
                this.Settings.EnableSound = h.GetBool();
            }

            internal void SetTimeUnit(App.Widgets.Button h)
            {
                this.Settings.ShowTimer = h.GetBool();
            }

            internal void SetBoardShadow(App.Widgets.Button h)
            {
                this.Settings.Handicap = h.GetSByte();
            }

            internal void SetCornerButtons(App.Widgets.Button h)
            {
                this.Settings.Vibrate = h.GetBool();
            }

            /// <summary>
            /// FontScale takes the slider's float value, within the 0.3 to 1 range set in OnData.
            /// </summary>
            internal void SetDimAmount(App.Menus.SliderControl h)
            {
                this.Settings.FontScale = h.GetFloat();
            }
        }
    }
}
