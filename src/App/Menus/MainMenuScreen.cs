/*
 * Builds and runs the main menu screen: Attach lays out a header and a column of menu buttons
 * through static grid helpers, and each button's handler sends the state machine to another
 * screen. OnEnter, OnShow, OnHide and OnEvent work on the header buttons and speech bubble kept in
 * the shared buttons and bubble fields, and OnState drops those references. A session switch is
 * first stored by QueueTransition. RunPendingTransition carries it out later: it dims the
 * backdrop, moves to the game screen, prepares the session through EnterScreen, restores the
 * backdrop and then runs the queued callback.
 */
namespace App.Menus
{
    using App.Core;
    using Utilities;
    using App.Widgets;
    using Engine;
    using CardsCore;
    using App.Cameras;
    using Game;
    using System.Collections.Generic;

    public class MainMenuScreen : ScreenBase
    {
        /// <summary>
        /// Layout constants shared by the static helpers below. GetButtonSize uses 300 by 80 for
        /// desktop, tablet landscape and unknown layouts, and 400 by 65 for tablet portrait.
        /// </summary>
        internal const float PanelPadding = 10;
        internal const float ButtonWidth = 300;
        internal const float ButtonHeight = 80;
        internal const float PortraitButtonWidth = 400;
        internal const float PortraitButtonHeight = 65;

        private const double DimSeconds = 0.3f;

        private const double UndimSeconds = 0.3f;

        /// <summary>
        /// Body paddings per layout, picked by BuildButtonPanel through an array indexed by the
        /// layout value.
        /// </summary>
        internal const float DesktopBodyPadding = 20;
        internal const float TabletBodyPadding = 5;
        internal const float NoBodyPadding = 0;

        private HeartsForm form;

        private HeartsGame game;

        private GameScreen screens;

        private WindowManager windows;

        private SpeechBubble bubble;

        private MenuButtons buttons;

        private bool windowRequested;

        private bool introShown;

        /// <summary>
        /// Screen that OnEnter forwards to instead of showing the menu. Relayout, Redraw and
        /// ShowHelpScreen set it, so while it holds one of those screens, coming back to the menu
        /// jumps straight back there.
        /// </summary>
        internal ScreenId? PendingRequest;

        /// <summary>
        /// Screens before which ReturnToScreen keeps the background visible. RegisterRequest keeps
        /// the list free of duplicates.
        /// </summary>
        private List<ScreenId> registeredRequests;

        private LocalizedText versionText;

        /// <summary>
        /// Drives the fade of the version label in OnEvent; it is set to null once finished, so the
        /// label is drawn only during the first run of the timer.
        /// </summary>
        private TimeUtil.Timer2 versionTimer;

        /// <summary>
        /// The single queued session switch; a later QueueTransition call replaces an earlier one
        /// that has not run yet.
        /// </summary>
        private PendingTransition pending;

        /// <summary>
        /// The same colour is passed to both BeginDim and EndDim, so dimming and restoring use one
        /// colour.
        /// </summary>
        static ColourRGBA? BackdropColour = Colour.Black;
        
        public MainMenuScreen(HeartsGame game, GameScreen screens, ScreenId id) : base(screens, id)
        {
            this.game = game;
            this.screens = screens;
            form = this.game.GetProgram();
            windows = this.screens.GetWindow();
            registeredRequests = new List<ScreenId>();
            versionText = new LocalizedText(string.Format("Version {0}", 3.22f));
            // The timer fades with FadeFraction 0.2 over Duration 10, and OnEvent scales the label
            // alpha by the timer's Alpha.
            versionTimer = new TimeUtil.Timer2(form)
                      {
                          FadeFraction = 0.2f,
                          Duration = 10
                      };
        }

        /// <summary>
        /// Adds a screen to registeredRequests; a duplicate is only logged and not added a second
        /// time.
        /// </summary>
        public void RegisterRequest(ScreenId request)
        {
            if (registeredRequests.Contains(request))
            {
                Log2.LogStep("Already present: " + request);
                return;
            }
            registeredRequests.Add(request);
        }

        public override SetupData GetSetup()
        {
            // The menu opens without animation, at grid position PosX 1, PosY 2.
            return new SetupData()
                       {
                           AnimateOpen = false,
                           PosY = 2,
                           PosX = 1,
                           ButtonText = "MWIN_TEXBUT_NONE"
                       };
        }

        public override bool Attach(ButtonGrid grid)
        {
            LaunchManager.GetLayoutMetrics(form);
            // DLC is offered only when the Initial action returns true and the PurchaseStore
            // action returns false.
            var dlcAvailable = game.HandleDlcAction(Cards.DecksPackDlcAction.Initial);
            var showDlc = dlcAvailable && !game.HandleDlcAction(Cards.DecksPackDlcAction.PurchaseStore);

            // Six rows hold online, local, statistics, awards, help and the footer; one more row
            // is added when DLC is shown. The header toggle opens the avatar screen through
            // GetWindowHost.
            var body = BuildButtonPanel(game, this, grid, 6 + (showDlc ? 1 : 0), game.GetUser()?.GetDisplayName(true) ?? "", GetWindowHost, out buttons);
            if (body == null)
            {
                return false;
            }
            int row = 0;
            var onlineButton = AddMenuButton(form, body, row++, "Online Play", Redraw, 0);
            var localButton = AddMenuButton(form, body, row++, "Local Play", Relayout, 0);
            AddMenuButton(form, body, row++, "Statistics", GetHost, 0);
            AddMenuButton(form, body, row++, "Awards", GetManager, 0);
            if (showDlc)
            {
                AddMenuButton(form, body, row++, "DLC", OpenDlcStore, 0);
            }
            AddMenuButton(form, body, row++, "Help & More", ShowHelp, 0);
            // Without a mouse, the footer gets a second column holding an Exit button next to Sign
            // Out.
            var showExit = !DeviceDetector.HasMouse();
            var footer = body.AddSubGrid(0, row++, showExit ? 2 : 1, 1, null);
            if (footer == null)
            {
                return false;
            }
            footer.SetCellPadding(5);
            AddSmallButton(form, footer, 0, "Sign Out", SignOut, 0);
            if (showExit)
            {
                AddSmallButton(form, footer, 0, "Exit", ExitGame, 1);
            }
            // IsReleaseReady(false) returns true only in byte-array mode, so outside that mode
            // both play buttons get red text.
            ColourRGB? warning = default(ColourRGB?);
            if (!IsReleaseReady(false))
            {
                warning = Engine.Colour.Red;
            }
            if (warning.HasValue)
            {
                if (onlineButton != null)
                {
                    onlineButton.SetTextColour(warning);
                }
                if (localButton != null)
                {
                    localButton.SetTextColour(warning);
                }
            }
            return true;
        }

        /// <summary>Builds a menu, populating only its buttons. Size is adjusted, not returned.</summary>
        /// <param name="game">Required for Input.</param>
        /// <param name="owner">Likely for back-buttons.</param>
        /// <param name="menu">The menu to adjust (it must exist already).</param>
        /// <param name="countButtons">The number of buttons required (must be &gt;0).</param>
        /// <param name="title">The title of the menu.</param>
        /// <param name="buttonOnClick">Used for each button.</param>
        internal static ButtonGrid BuildButtonPanel(HeartsGame game, ScreenBase owner, ButtonGrid menu, int countButtons, string title, Button.ListSource2 buttonOnClick, out MenuButtons o)
        {
            // The out value is assigned before validation so callers always receive a MenuButtons,
            // even when the method returns null.
            o = new MenuButtons(game);

            // Validate.
            if (countButtons <= 0)
            {
                Log2.LogNoteD(null);
                return null;
            }

            var layout = LaunchManager.GetLayoutMetrics(game.GetProgram());
            var s = GetButtonSize(game.GetProgram());
            var m = GetPanelPadding(game.GetProgram());

            // Set columns.
            var rowH = 2f; // The height of the row.
            // The header row is the button height plus 2 above and below; on desktop 80 + 2 × 2 =
            // 84 pixels. The outer padding becomes 10 − 2 = 8, and the header's own padding of 2
            // adds the rest back.
            var height = s.H + rowH * 2;
            menu.SetPadding(m - rowH);
            menu.SetColumnStars(0, 1);
            menu.SetRowPixels(0, height);
            menu.SetRowStars(1, 1);

            // Header.
            var headerMenu = menu.AddSubGrid(0, 0, 3, 1, null);
            if (headerMenu == null)
            {
                return null;
            }
            headerMenu.SetPadding(rowH);
            // The loop visits i = 0 and i = 2, fixing both side columns at 75 pixels and leaving
            // column 1 star-sized for the centred primary button.
            for (var i = 0; i < 3; i += 2)
            {
                headerMenu.SetColumnPixels(i, 75);
            }
            headerMenu.SetColumnStars(1, 1);
            headerMenu.SetRowStars(0, 1);
            o.PrimaryButton = headerMenu.AddTextButton(1, 0, null, "MWIN_TEXBUT_NONE", "Main", "Buttons", null, null, ButtonGrid.FixedWidth(s.W))?.Button;

            // Header buttons.
            var headerButtons = headerMenu.AddSubGrid(0, 0, 1, 4, null);
            if (headerButtons != null)
            {
                float buttonMargin;
                float buttonsW;
                float buttonsH;
                // Each layout sets its own margin and toggle size; an unknown layout is logged and
                // falls back to desktop-like values with PanelPadding as the margin.
                switch (game.GetProgram().GetLayout(DisplayProfile.Layout.Unset))
                {
                    case DisplayProfile.Layout.Desktop:
                        buttonMargin = 10;
                        buttonsW = 55;
                        buttonsH = 50;
                        break;
                    case DisplayProfile.Layout.TabletLandscape:
                        buttonMargin = 10;
                        buttonsW = 50;
                        buttonsH = 50;
                        break;
                    case DisplayProfile.Layout.TabletPortrait:
                        buttonMargin = 5;
                        buttonsW = 70;
                        buttonsH = 40;
                        break;
                    default:
                        Log2.LogNoteV(null);
                        buttonMargin = PanelPadding;
                        buttonsW = 55;
                        buttonsH = 50;
                        break;
                }
                headerButtons.SetRowPixels(0, buttonMargin);
                headerButtons.SetRowPixels(1, buttonsH);
                headerButtons.SetRowPixels(2, 0);
                o.SecondaryButton = headerButtons.AddToggleButton(0, 1, null, buttonOnClick, "MWIN_TEXBUT_DEFAULT", "Main", "Buttons", null, false, false, ButtonGrid.FixedWidth(buttonsW))?.Button;
                o.TertiaryButton = headerButtons.AddTextButton(0, 3, title, "MWIN_TEXBUT_NONE", "Main", "Small2", null, null, null)?.Button;
                o.TertiaryButton?.MakeLabel();
            }

            // Body.
            var bodyMenu = menu.AddSubGrid(0, 1, 1, countButtons, null);
            if (bodyMenu == null)
            {
                return null;
            }

            // Body buttons.
            var v = new[]
                        {
                            DesktopBodyPadding,
                            TabletBodyPadding,
                            TabletBodyPadding,
                            NoBodyPadding,
                            NoBodyPadding
                        };
            // The array is indexed by the layout's numeric value, so its entries must follow the
            // enum's order. Index 0 gives 20, indices 1 and 2 give 5, and indices 3 and 4 give 0.
            // A value of 5 or more throws IndexOutOfRangeException.
            bodyMenu.SetPadding(v[(int) game.GetProgram().GetLayout(DisplayProfile.Layout.Unset)]);
            bodyMenu.SetCellPadding(layout.Gap / 2);
            bodyMenu.SetColumnStars(0, 1);

            // Fit or scroll?
            var scrollSpotHeight = layout.ItemHeight + layout.Gap / 2; // Margin + single button height
            // The height left under the header, after all paddings, divided evenly per button. For
            // example, 420 spare pixels over 7 buttons gives 60 per row.
            var spaceAvailable = (480 - height - menu.Padding.Vertical - menu.CellPadding.Vertical - bodyMenu.Padding.Vertical) / countButtons;
            // When the even share is smaller than a fixed row, all rows become star-sized and
            // split the space equally. Otherwise each row gets a fixed pixel height plus half the
            // vertical cell padding.
            if (spaceAvailable < scrollSpotHeight)
            {
                for (var i = 0; i < bodyMenu.RowCount(); i++)
                {
                    bodyMenu.SetRowStars(i, 1);
                }
            }
            else
            {
                for (var i = 0; i < bodyMenu.RowCount(); i++)
                {
                    bodyMenu.SetRowPixels(i, scrollSpotHeight + bodyMenu.CellPadding.Vertical / 2);
                }
            }

            return bodyMenu;
        }

        /// <summary>
        /// Desktop, tablet landscape and unknown layouts share one size; only tablet portrait is
        /// wider and shorter. The unknown case is also logged.
        /// </summary>
        internal static Size GetButtonSize(DisplayProfile profile)
        {
            switch (profile.GetLayout(DisplayProfile.Layout.Unset))
            {
                case DisplayProfile.Layout.Desktop:
                    return new Size(ButtonWidth, (float)((double)ButtonHeight * 1f));
                case DisplayProfile.Layout.TabletLandscape:
                    return new Size(ButtonWidth, (float)((double)ButtonHeight * 1f));
                case DisplayProfile.Layout.TabletPortrait:
                    return new Size(PortraitButtonWidth, (float)((double)PortraitButtonHeight * 1f));
                default:
                    Log2.LogNoteV(null);
                    return new Size(ButtonWidth, (float)((double)ButtonHeight * 1f));
            }
        }

        /// <summary>
        /// Every layout, including an unknown one, returns PanelPadding, which is 10; only the
        /// unknown case logs.
        /// </summary>
        internal static float GetPanelPadding(DisplayProfile profile)
        {
            switch (profile.GetLayout(DisplayProfile.Layout.Unset))
            {
                case DisplayProfile.Layout.Desktop:
                    return PanelPadding * 1f;
                case DisplayProfile.Layout.TabletLandscape:
                    return PanelPadding * 1f;
                case DisplayProfile.Layout.TabletPortrait:
                    return PanelPadding * 1f;
                default:
                    Log2.LogNoteV(null);
                    return PanelPadding * 1f;
            }
        }

        /// <summary>Get for a set of buttons.</summary>
        internal static ButtonGrid.CellOptions GetButtonLayout(DisplayProfile profile)
        {
            var layout = LaunchManager.GetLayoutMetrics(profile);
            return new ButtonGrid.CellOptions
                       {
                           FixedWidth = layout.MenuWidth,
                           FixedHeight = layout.ItemHeight
                       };
        }

        /// <summary>Get for sub-menus.</summary>
        internal static ButtonGrid.CellOptions GetTextLayout(DisplayProfile profile)
        {
            return LaunchManager.CreateLayoutOptions(profile);
        }

        /// <summary>Easy way to set a button.</summary>
        internal static Button AddMenuButton(DisplayProfile profile, ButtonGrid grid, int row, string text, Button.ListSource2 onClick, int column = 0)
        {
            // Returns null when the grid is null and logs the case, so callers such as Attach must
            // check the result before use.
            if (grid == null)
            {
                Log2.LogNoteD(null);
                return null;
            }
            return grid.AddToggleButton(column, row, text, onClick, "MWIN_TEXBUT_DEFAULT", "Main", "Buttons", null, false, false, GetButtonLayout(profile))?.Button;
        }

        /// <summary>Easy way to set a button.</summary>
        internal static Button AddSmallButton(DisplayProfile profile, ButtonGrid grid, int row, string text, Button.ListSource2 onClick, int column = 0)
        {
            if (grid == null)
            {
                Log2.LogNoteD(null);
                return null;
            }
            return grid.AddToggleButton(column, row, text, onClick, "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, false, false, GetTextLayout(profile))?.Button;
        }

        /// <summary>
        /// Builds a small button through AddSmallButton and marks it as a back button; returns null
        /// when the grid was null.
        /// </summary>
        internal static Button AddBackButton(DisplayProfile profile, ButtonGrid grid, int row, Button.ListSource2 onClick, int column = 0, string text = "Back")
        {
            var s = AddSmallButton(profile, grid, row, text, onClick, column);
            if (s == null)
            {
                return null;
            }
            s.MarkAsBack();
            return s;
        }

        public void FindWindow(bool requested)
        {
            windowRequested = requested;
        }

        public override void OnEnter(object data)
        {
            // A valid pending request other than the main menu redirects at once, and the rest of
            // the entry work is skipped.
            if (PendingRequest.HasValue && PendingRequest.Value.IsValid() && (PendingRequest != GameScreen.MainState))
            {
                GoTo(PendingRequest.Value, null);
                return;
            }
            bubble = game.GetSeatState(false);
            ResetMenu(buttons, bubble);
            // The intro animation plays only while introShown is false, which means the first
            // entry since construction or since SignOut.
            buttons?.PrimaryButton?.GetAnimator().Start(game.GetModules().State.IntroDuration, 0d, !introShown, 1f, false);
            buttons?.RefreshButtons();
            introShown = true;
            windowRequested = false;

            game.GetRequiredSettings(true).SelectUser(game.GetUser().B(), true, false);
            var online = game.GetMenu()?.IsOnline(false) ?? false;
            // The message of the day is considered only when online and when update checks are
            // allowed.
            if ((online) && AppUpdater.CanCheckForUpdates())
            {
                // Show message of the day.
                if (game.GetRequiredSettings(true).MessageOfTheDay?.Enabled ?? false)
                {
                    var options = game.GetGameState(true).Options;
                    
                    // Options.Region holds the date of the last display. When it is empty or more
                    // than 7 days old, the dialog is shown and the date is reset to today.
                    if (!options.Region.HasValue || (CalendarDate.Today() - options.Region.Value).TotalDays > 7) // Update once a week
                    {
                        AppUpdater.ShowUpdateDialog(form, windows, game.GetRequiredSettings(true).MessageOfTheDay);
                        options.Region = CalendarDate.Today();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the background, then applies the logo state to the primary header button.
        /// </summary>
        internal void ResetMenu(MenuButtons menuButtons, SpeechBubble speechBubble)
        {
            GetResources();
            menuButtons.ApplyButtonState();
        }

        public override void OnShow()
        {
            TearDownMenu(buttons, bubble);
        }

        /// <summary>
        /// With a bubble present, applies and refreshes the player settings before resetting and
        /// hiding the bubble. Button state is reapplied either way.
        /// </summary>
        internal void TearDownMenu(MenuButtons menuButtons, SpeechBubble speechBubble)
        {
            if (speechBubble != null)
            {
                game.GetPlayerSettings().Apply();
                game.GetPlayerSettings().Refresh();
                speechBubble.ResetTilt();
                speechBubble.Present(false);
            }
            menuButtons?.ApplyButtonState();
        }

        internal void QueueTransition(GameContext.SessionType mode, bool keepSession, BeforeCallback before, AfterCallback after)
        {
            pending = new PendingTransition
                      {
                          TargetMode = mode,
                          KeepSession = keepSession,
                          PreAction = before,
                          PostAction = after
                      };
        }

        /// <summary>
        /// Forwards to RunPendingTransition.
        /// </summary>
        internal bool f() => RunPendingTransition();

        /// <summary>
        /// Returns false at once when nothing is queued. Otherwise it dims, hides the background (a
        /// null target always hides it), sets the session type and then moves to the game screen.
        /// </summary>
        internal bool RunPendingTransition()
        {
            if (pending == null)
            {
                return false;
            }
            ApplyBackdrop(form);
            ReturnToScreen(null);
            game.GetHeartsGame().SetSessionType(pending.TargetMode);
            // Without a pre-action, each known current screen is reached through its own
            // state-machine accessor before going to the game screen, and any other screen goes
            // there directly. A pre-action replaces this navigation entirely.
            if (pending.PreAction == null)
            {
                if (game.GetStateMachine().GetCurrentScreen() == GameScreen.LocalState)
                {
                    game.GetStateMachine().RequestLayout().GoTo(GameScreen.GameState, null);
                }
                else if (game.GetStateMachine().GetCurrentScreen() == GameScreen.NewGameState)
                {
                    game.GetStateMachine().IsActive().GoTo(GameScreen.GameState, null);
                }
                else if (game.GetStateMachine().GetCurrentScreen() == GameScreen.OnlineState)
                {
                    game.GetStateMachine().Initialize().GoTo(GameScreen.GameState, null);
                }
                else if (game.GetStateMachine().GetCurrentScreen() == GameScreen.ReplayState)
                {
                    game.GetStateMachine().Clear().GoTo(GameScreen.GameState, null);
                }
                else if (game.GetStateMachine().GetCurrentScreen() == GameScreen.MenuState)
                {
                    game.GetStateMachine().GetSoundMenu().GoTo(GameScreen.GameState, null);
                }
                else
                {
                    game.GetStateMachine().GoTo(GameScreen.GameState, null);
                }
            }
            else
            {
                pending.PreAction();
            }

            // On failure the transition is cleared so it cannot run again, and the method returns
            // before the rules, cursor and backdrop steps.
            if (!NavigateTo(pending.TargetMode, pending.KeepSession))
            {
                pending = null;
                return false;
            }
            game.GetGameRules().Apply();
            game.GetStateMachine().GetWindow().SetDirty(true);
            game.ApplyCursor(false);
            RestoreBackdrop(form);
            // The callback is copied and pending is cleared before the call, so a callback that
            // queues a new transition is not wiped out afterwards.
            var p = pending.PostAction;
            pending = null;
            if (p == null)
            {
                return true;
            }
            p();
            return true;
        }

        internal bool NavigateTo(GameContext.SessionType mode, bool keepSession)
        {
            // keepSession becomes EnterScreen's start flag, so the session is started only when
            // keepSession is true.
            return EnterScreen(true, mode, keepSession);
        }

        /// <summary>
        /// Switches to menu mode and cancels all timers first. With prepare set, mode must have a
        /// value, because mode.Value throws InvalidOperationException on null. A failed prepare or
        /// start returns false before BeginSession runs.
        /// </summary>
        internal bool EnterScreen(bool prepare, GameContext.SessionType? mode, bool start)
        {
            game.SetMode(HeartsGame.GameMode.Menu);
            game.GetTimers().Cancel(-1);
            game.ResetTimers(false);
            if (prepare)
            {
                if (!game.GetHeartsGame().PrepareSession(mode.Value))
                {
                    return false;
                }
                // Only the Online session type starts with the online flag set.
                if (start && !game.GetHeartsGame().StartSession(false, null, mode == GameContext.SessionType.Online))
                {
                    return false;
                }
            }
            else
            {
                game.GetHeartsGame().ResumeSession(true);
            }
            game.GetHeartsGame().BeginSession();
            game.RecordNextCheck();
            return true;
        }

        /// <summary>
        /// Resets the session and queues a Quick transition with no pre-action. OnTransitionDone is
        /// its post-action, and it runs when RunPendingTransition is next called, for example from
        /// OnHide.
        /// </summary>
        public void TryLoad()
        {
            game.GetHeartsGame().ResetSession();
            game.GetStateMachine().RequestRedraw().QueueTransition(GameContext.SessionType.Quick, false, (BeforeCallback) null, OnTransitionDone);
        }

        private void OnTransitionDone()
        {
            Unload();
        }

        /// <summary>
        /// Shows the help overlay and hints, then updates the layout.
        /// </summary>
        internal void Unload()
        {
            game.GetHelpOverlay().Show();
            game.GetHeartsGame().Hints.Show();
            game.GetLayoutManager().Update();
        }

        public static void ApplyBackdrop(DisplayProfile profile)
        {
            profile.BeginDim(DimSeconds, BackdropColour);
        }

        public static void RestoreBackdrop(DisplayProfile profile)
        {
            profile.EndDim(UndimSeconds, BackdropColour);
        }

        public bool GetResources()
        {
            game.GetStateMachine().Restart().GetBackground().Show();
            return true;
        }

        public void ReturnToScreen(ScreenId? target = null)
        {
            // The background stays visible only for a target that is the main menu, a registered
            // request or the splash screen. A null target, as used by RunPendingTransition and
            // OnState(null), always hides it.
            if (!((target.HasValue) && ((target.Value == GameScreen.MainState) || (registeredRequests.Contains(target.Value)) || (target.Value == ActionIds.Splash))))
            {
                game.GetStateMachine().Restart().GetBackground().Hide();
            }
        }

        public override void OnHide()
        {
            FinishDeactivation(buttons, bubble);
        }

        /// <summary>
        /// Updates the bubble only while the secondary header button exists and has focus, then
        /// runs any queued transition.
        /// </summary>
        internal void FinishDeactivation(MenuButtons menuButtons, SpeechBubble speechBubble)
        {
            if (menuButtons != null)
            {
                bool? focused = menuButtons.SecondaryButton?.IsFocused();
                bool flag = true;
                // This test holds only when IsFocused returned true; a missing button gives null
                // and fails it.
                if (focused.GetValueOrDefault() == flag & focused.HasValue)
                {
                    speechBubble?.Update();
                }
            }
            RunPendingTransition();
        }

        /// <summary>
        /// Applies the focus bubble on draw events, then draws the version label until its timer
        /// finishes.
        /// </summary>
        public override void OnEvent(InputEvent inputEvent)
        {
            ApplyFocusScale(inputEvent, buttons, bubble);
            if (versionTimer != null)
            {
                if (versionTimer.IsFinished())
                {
                    versionTimer = null;
                }
                else
                {
                    var renderer = game.GetWindowInfo();
                    if (renderer != null)
                    {
                        // Alpha peaks at 0.15 and follows the timer's fade, so the label stays
                        // faint.
                        renderer.SetColourWithAlpha(Colour.White, 0.15f * versionTimer.Alpha);
                        renderer.SetUniformScaleInUnits(0.7f);
                        // Anchored to the bottom-right corner of the bounds, inset 5 from the
                        // right and 3 from the bottom.
                        renderer.DrawTextAligned(((DisplayProfile)form).GetBounds().Right - 5f, ((DisplayProfile)form).GetBounds().Bottom - 3f, TextRenderer.HorizontalAlign.Right, TextRenderer.VerticalAlign.Bottom, versionText, true);
                    }
                }
            }
        }

        internal void ApplyFocusScale(InputEvent inputEvent, MenuButtons menuButtons, SpeechBubble speechBubble)
        {
            if ((inputEvent == InputEvent.Draw) && menuButtons != null)
            {
                bool? focused = menuButtons.SecondaryButton?.IsFocused();
                var flag = true;
                // The bubble is drawn only on Draw events when the secondary button is focused and
                // a bubble exists.
                if ((focused.GetValueOrDefault() == flag) & focused.HasValue && (speechBubble != null))
                {
                    var progress = menuButtons.SecondaryButton.GetFocusProgress();
                    if (progress > 0f)
                    {
                        var bounds = menuButtons.SecondaryButton.GetBounds();
                        // Each side shrinks by the half extent times 1 − p² plus 2. At p = 0.5 a
                        // half width of 50 gives 50 × 0.75 + 2 = 39.5. At p = 1 only the 2 is
                        // removed, so the bubble rectangle grows toward the button as focus
                        // progresses.
                        bounds = DimensionExtensions.Deflate(in bounds, bounds.HalfWidth * (1f - (progress * progress)) + 2, bounds.HalfHeight * (1f - (progress * progress)) + 2);
                        speechBubble.ShowBubble(in bounds, false, true, true, false);
                    }
                }
            }
        }

        internal void GetHost()
        {
            GoTo(GameScreen.StatState, null);
        }

        internal void GetManager()
        {
            GoTo(GameScreen.AwardState, null);
        }

        internal void GetWindowHost()
        {
            GoTo(AccountScreens.AvatarScreenId, null);
        }

        /// <summary>
        /// RefreshWindow clears the screen references and resets the user before logout. introShown
        /// is reset so the intro plays again on the next entry, and navigation goes to user
        /// selection.
        /// </summary>
        private void SignOut()
        {
            RefreshWindow();
            game.GetModules().Module.Logout(null, false, false);
            introShown = false;
            GoTo(App.Core.UserScreenHost.UserSelectState, null);
        }

        internal void RefreshWindow()
        {
            // OnState(null) runs before the null check, so references are dropped and the
            // background is hidden even when there is no game.
            OnState(null);
            if ((game == null) || (game.GetGameState(true) == null))
            {
                Log2.LogStep("No game.");
                return;
            }
            game.GetRequiredSettings(true).UserSettings.AlwaysLoadLastUser = false;
            game.GetGameState(true).Options.Fullscreen = false;
            game.ResetUser();
            game.SetMode(HeartsGame.GameMode.Ended);
        }

        /// <summary>
        /// Local play: when the release check passes, it records the local screen as the pending
        /// request and navigates there.
        /// </summary>
        internal void Relayout()
        {
            if (!IsReleaseReady(true))
            {
                return;
            }
            PendingRequest = GameScreen.LocalState;
            GoTo(GameScreen.LocalState, null);
        }

        /// <summary>
        /// Online play: same flow as Relayout, using the online screen.
        /// </summary>
        internal void Redraw()
        {
            if (!IsReleaseReady(true))
            {
                return;
            }
            PendingRequest = GameScreen.OnlineState;
            GoTo(GameScreen.OnlineState, null);
        }

        /// <summary>
        /// Byte-array mode always passes. Otherwise, with showMessage set, it passes only for a
        /// licensed release build and shows a message on failure. With showMessage false it returns
        /// false outside byte-array mode.
        /// </summary>
        private bool IsReleaseReady(bool showMessage)
        {
            if (DataHelpers.IsByteArrayMode(false))
            {
                return true;
            }
            if (showMessage)
            {
                if (form.IsReleaseBuild() && form.IsLicensed())
                {
                    return true;
                }
                windows.ShowMessage("This game is not configured for release.\n\nPlease contact the developer.");
            }
            return false;
        }

        /// <summary>
        /// Opens the DLC store screen and passes the DLC pack as navigation data.
        /// </summary>
        internal void OpenDlcStore()
        {
            GoTo(ActionIds.DlcStore, Cards.DlcPack);
        }

        /// <summary>
        /// With remember false, the help screen opens without becoming the pending request, so the
        /// next OnEnter shows the menu itself.
        /// </summary>
        internal void ShowHelpScreen(bool remember = true)
        {
            if (remember)
            {
                PendingRequest = GameScreen.MenuState;
            }
            GoTo(GameScreen.MenuState, null);
        }

        /// <summary>
        /// Reports every input as unhandled.
        /// </summary>
        public override bool HandleInput(in InputEvents.InputEvent inputEvent)
        {
            return false;
        }

        /// <summary>
        /// Drops the button and bubble references until Attach and OnEnter assign new ones, then
        /// applies the background rule for the target.
        /// </summary>
        public override void OnState(ScreenId? target)
        {
            buttons = null;
            bubble = null;
            ReturnToScreen(target);
        }

        private void ExitGame()
        {
            MacSystemServices.ExitWithCallback(form, 0, null);
        }

        private void ShowHelp()
        {
            ShowHelpScreen(true);
        }


        /// <summary>
        /// Holds the three header buttons that BuildButtonPanel creates; any of them can be null
        /// when its grid could not be built.
        /// </summary>
        internal class MenuButtons
        {
            private HeartsGame game;
            public Button PrimaryButton;
            public Button SecondaryButton;
            public Button TertiaryButton;

            public MenuButtons(HeartsGame game)
            {
                this.game = game;
            }

            public void RefreshButtons()
            {
                PrimaryButton?.ClearAnimation();
                SecondaryButton?.ClearAnimation();
                TertiaryButton?.ClearAnimation();
            }

            /// <summary>
            /// Does nothing without a primary button. Otherwise it sets the logo texture from the
            /// background and sets full alpha before clearing the texture.
            /// </summary>
            public void ApplyButtonState()
            {
                if (PrimaryButton == null)
                {
                    return;
                }
                PrimaryButton.SetTexture(game.GetStateMachine().Restart().GetBackground().GetLogoTexture(), 0);
                PrimaryButton.SetAlpha(1f);
                PrimaryButton.ClearTexture();
            }
        }

        internal delegate void BeforeCallback();
        internal delegate void AfterCallback();
        
        /// <summary>
        /// Queued arguments for RunPendingTransition. PreAction replaces the default navigation,
        /// and PostAction runs after a successful switch.
        /// </summary>
        private class PendingTransition
        {
            public GameContext.SessionType TargetMode;

            public bool KeepSession;

            public BeforeCallback PreAction;

            public AfterCallback PostAction;
        }
    }
}
