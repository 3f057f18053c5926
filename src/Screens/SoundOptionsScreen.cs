/*
 * Shows the sound options, loading volume sliders from the game's stored sound state and writing
 * slider changes back into it. OnData builds the screen: it sets up each slider, shows or hides
 * the music-when-inactive toggle, deactivates the sound sliders when sound is off, syncs menu
 * sounds without playback, then arranges and opens the window. OnCommand sends each slider press
 * through ReadVolumeSlider, which treats a value of 0 or less as off and updates the slider
 * caption. Menu sounds then also go through ApplyMenuSounds, and the music sliders refresh popups.
 * Leaving by the back button or OnConfirm calls SaveIfConfirmed, and only the back-button path
 * returns to the main menu.
 */
namespace Screens
{
    public class SoundOptionsScreen : App.Menus.SoundOptionsPanel
    {
        /// <summary>
        /// Set once in the constructor. Every handler reads and writes sound state through it.
        /// </summary>
        private Game.HeartsGame game;

        #region Constructors
        public SoundOptionsScreen(Game.HeartsGame agD, App.Widgets.ScreenHost abV) :
            base(abV)
        {
            this.game = agD;
        }

        ~SoundOptionsScreen()
        {
        }
        #endregion

        #region Methods

        #region Overrides

        public override void OnRedraw()
        {
        }

        public override void OnEvent(App.Widgets.InputEvent abS)
        {
        }

        public override void OnData(object sender)
        {
            // MainWindow must be set here before Arrange and Open below, and before OnCommand
            // compares against its back button.
            this.MainWindow = this.CardSoundsLabel.GetParent();
            // Sliders with an on flag start at 0 when the flag is off. For example, CardSoundsOn
            // false with a stored volume of 0.6 shows "Off", while 0.6 stays in the game state.
            this.InitVolumeSlider(this.CardSoundsToggle, true, this.game.GetGameState(true).Sound.CardSoundsOn, this.game.GetGameState(true).Sound.CardSoundsVolume);
            this.InitVolumeSlider(this.GameSoundsToggle, true, this.game.GetGameState(true).Sound.GameSoundsOn, this.game.GetGameState(true).Sound.GameSoundsVolume);
            this.InitVolumeSlider(this.MenuSoundsToggle, true, this.game.GetGameState(true).Sound.MenuSoundsOn, this.game.GetGameState(true).Sound.MenuSoundsVolume);
            // Music sliders have no on flag, so the stored volume is used directly.
            this.InitVolumeSlider(this.MenuMusicToggle, true, this.game.GetGameState(true).Sound.MenuMusicVolume);
            this.InitVolumeSlider(this.GameMusicToggle, true, this.game.GetGameState(true).Sound.GameMusicVolume);
            // The toggle is offered only when the device check passes. Otherwise both the label
            // and the toggle are hidden.
            if (Utilities.DeviceDetector.IsHybridDesktopOrOff())
            {
                this.MusicInactiveToggle.SetToken(2, "Common_OffOnList");
                // Registers OnMusicInactiveChanged as the callback, so later changes to the toggle
                // are written back to the game state.
                this.MusicInactiveToggle.SetValueWithFlag<bool>(this.game.GetGameState(true).Sound.MusicWhenInactive, new App.Widgets.Button.ButtonCallback(this.OnMusicInactiveChanged), false);
            }
            else
            {
                this.MusicInactiveLabel?.Hide();
                this.MusicInactiveToggle?.Hide();
            }
            // In case the sound's off, the sound scrollbars are meaningless.
            if (!this.game.GetResolutionSettings().SoundOn)
            {
                this.CardSoundsToggle?.Deactivate();
                this.GameSoundsToggle?.Deactivate();
                this.MenuSoundsToggle?.Deactivate();
            }
            // A null snapshot makes ApplyMenuSounds sync the settings but return before any
            // playback starts or stops.
            this.ApplyMenuSounds(null);
            this.MainWindow.Arrange();
            this.game.GetStateMachine().GetFocus().GetTracker(false).SetTarget(this.BackgroundPanel);
            // The window opens animated only when the modules' State reports Animated as true. A
            // null module or state counts as not animated.
            this.MainWindow.Open(this.game.GetModules()?.State?.Animated == true, 0.1, false, 1f, false);
        }
        #endregion

        #region Unique

        /// <summary>
        /// Skips a null slider and fixes its range to 0 to 1. ReadVolumeSlider receives refs to
        /// this method's own parameters, so only the caption is set here and the game state is left
        /// untouched.
        /// </summary>
        private void InitVolumeSlider(App.Menus.SliderControl thE, bool thF, bool thG, float thH)
        {
            if (thE == null)
            {
                return;
            }
            if (thF)
            {
                thE.SetChoiceLayout(true, null);
            }
            thE.SetFloatRange(0f, 1f, 0f, 0f);
            thE.SetFloatValue(thG ? thH : 0f, false, 0);
            this.ReadVolumeSlider(thE, ref thG, ref thH);
        }

        private void InitVolumeSlider(App.Menus.SliderControl thE, bool thF, float thG)
        {
            if (thE == null)
            {
                return;
            }
            if (thF)
            {
                thE.SetChoiceLayout(true, null);
            }
            thE.SetFloatRange(0f, 1f, 0f, 0f);
            thE.SetFloatValue(thG, false, 0);
            this.ReadVolumeSlider(thE, ref thG);
        }
        #endregion

        // Methods below are grouped by parameter list.

        #region Item Pressed (App.Widgets.Button, App.Widgets.Button.ButtonSnapshot)

        public override bool OnCommand(App.Widgets.Button abE, App.Widgets.Button.ButtonSnapshot abF)
        {
            // Return to main options screen.
            if (this.MainWindow != null && abE == this.MainWindow.GetBackButton())
            {
                // Passing true makes SaveIfConfirmed continue on to the main menu.
                this.SaveIfConfirmed(true);
            }
            else if (abE == this.CardSoundsToggle)
            {
                // The refs point straight into the stored sound state, so the slider value is
                // written into the game state with no separate save step.
                this.ReadVolumeSlider(this.CardSoundsToggle, ref this.game.GetGameState(true).Sound.CardSoundsOn, ref this.game.GetGameState(true).Sound.CardSoundsVolume);
            }
            else if (abE == this.GameSoundsToggle)
            {
                this.ReadVolumeSlider(this.GameSoundsToggle, ref this.game.GetGameState(true).Sound.GameSoundsOn, ref this.game.GetGameState(true).Sound.GameSoundsVolume);
            }
            else if (abE == this.MenuSoundsToggle)
            {
                this.ReadVolumeSlider(this.MenuSoundsToggle, ref this.game.GetGameState(true).Sound.MenuSoundsOn, ref this.game.GetGameState(true).Sound.MenuSoundsVolume);
                // The button's snapshot is passed on, which lets ApplyMenuSounds start or stop
                // menu playback.
                this.ApplyMenuSounds(abF);
            }
            else if (abE == this.MenuMusicToggle)
            {
                this.ReadVolumeSlider(this.MenuMusicToggle, ref this.game.GetGameState(true).Sound.MenuMusicVolume);
                this.game.GetPopups().Refresh(true);
            }
            else if (abE == this.GameMusicToggle)
            {
                this.ReadVolumeSlider(this.GameMusicToggle, ref this.game.GetGameState(true).Sound.GameMusicVolume);
                this.game.GetPopups().Refresh(true);
            }
            else
            {
                // Returning false reports that this screen did not handle the button.
                return false;
            }
            return true;
        }

        #region Unique

        /// <summary>
        /// Logs and ignores a null button or a non-Colon kind. A value of 0 or less clears the on
        /// flag but keeps the previous volume, so turning the sound back on resumes it. For
        /// example, 0.5 sets the flag, stores 0.5 and shows "Volume: " followed by the rounded 50.
        /// </summary>
        private void ReadVolumeSlider(App.Widgets.Button abE, ref bool thF, ref float thG)
        {
            if (abE == null)
            {
                Utilities.Log2.LogNoteF(null);
                return;
            }
            if (abE.Kind != App.Widgets.Button.ButtonKind.Colon)
            {
                Utilities.Log2.LogStep("Not a horz scrollbar.");
                return;
            }
            App.Menus.SliderControl n = (App.Menus.SliderControl)abE;
            float f = n.GetFloat();
            // Interpret the value (because the low end is off).
            if (f <= 0)
            {
                thF = false;
            }
            else
            {
                thF = true;
                thG = n.GetFloat();
            }
            if (f <= 0)
            {
                n.SetText("Off");
            }
            else
            {
                n.SetText("Volume: " + Utilities.MathUtil.Round(f * 100.0f).ToString());
            }
        }
        /// <summary>
        /// Unlike the flagged version, this one always stores the value, so 0 is both the saved
        /// volume and the "Off" state.
        /// </summary>
        private void ReadVolumeSlider(App.Widgets.Button abE, ref float thF)
        {
            if (abE == null)
            {
                Utilities.Log2.LogNoteF(null);
                return;
            }
            if (abE.Kind != App.Widgets.Button.ButtonKind.Colon)
            {
                Utilities.Log2.LogStep("Not a horz scrollbar.");
                return;
            }
            App.Menus.SliderControl n = (App.Menus.SliderControl)abE;
            thF = n.GetFloat();
            if (thF <= 0)
            {
                n.SetText("Off");
            }
            else
            {
                n.SetText("Volume: " + Utilities.MathUtil.Round(thF * 100.0f).ToString());
            }
        }

        /// <summary>
        /// Copies the menu-sound flag and volume into the resolution settings. It starts or stops
        /// menu playback only when a snapshot is given.
        /// </summary>
        private void ApplyMenuSounds(App.Widgets.Button.ButtonSnapshot abF)
        {
            // The on flag stays off once cleared, and a stored volume of 0 also counts as off.
            this.game.GetGameState(true).Sound.MenuSoundsOn = this.game.GetGameState(true).Sound.MenuSoundsOn && this.game.GetGameState(true).Sound.MenuSoundsVolume > 0;
            // Turning menu sounds on while the module's sound is off first turns sound on
            // globally, applies the required settings and restarts popups.
            if (this.game.GetGameState(true).Sound.MenuSoundsOn && !this.game.GetModules().Module.Settings.SoundOn)
            {
                this.game.GetResolutionSettings().SoundOn = true;
                this.game.GetResolutionSettings().MenuSoundsOn = true;
                this.game.GetResolutionSettings().MenuSoundsVolume = this.game.GetGameState(true).Sound.MenuSoundsVolume;
                this.game.GetRequiredSettings(true).Apply(false);
                this.game.GetPopups().Restart();
            }
            // Runs on every call, so the resolution settings always end up matching the game
            // state.
            this.game.GetResolutionSettings().MenuSoundsOn = this.game.GetGameState(true).Sound.MenuSoundsOn;
            this.game.GetResolutionSettings().MenuSoundsVolume = this.game.GetGameState(true).Sound.MenuSoundsVolume;
            if (abF == null)
            {
                return;
            }
            if (this.game.GetGameState(true).Sound.MenuSoundsOn)
            {
                // Not playing, so kick it off.
                if (!this.game.GetMenu().IsPlaying())
                {
                    this.game.GetPopups().Restart();
                }
                // Plays even if already playing, so the new volume is heard at once.
                this.game.GetMenu().Play(this.game.GetGameState(true).Sound.MenuSoundsVolume, null);
            }
            else
            {
                // Is playing, so stop it.
                if (this.game.GetMenu().IsPlaying())
                {
                    this.game.GetMenu().Stop();
                }
            }
        }
        #endregion

        #endregion

        #region Exit (bool, out bool)

        /// <summary>
        /// Always sets abE to true, then saves without leaving for the main menu.
        /// </summary>
        public void OnConfirm(bool abD, out bool abE)
        {
            abE = true;
            this.SaveIfConfirmed(false);
        }
        #endregion

        #region Other

        /// <summary>
        /// Applies the card handler and dismisses popups every time. The main menu is shown only
        /// when thF is true.
        /// </summary>
        public new void SaveIfConfirmed(bool thF)
        {
            this.game.ApplyCardHandler();
            this.game.GetPopups().Dismiss();

            if (!thF)
            {
                return;
            }
            this.game.ShowMainMenu();
        }

        private void OnMusicInactiveChanged(App.Widgets.Button thE)
        {
            // Copies the toggle's bool into the game state, then refreshes popups with false.
            this.game.GetGameState(true).Sound.MusicWhenInactive = thE.GetBool();
            this.game.GetPopups().Refresh(false);
        }
        #endregion

        #endregion
    }
}
