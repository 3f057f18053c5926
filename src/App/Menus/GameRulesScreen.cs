/*
 * Builds the game rules screen: once its host is ready, it asks the window manager for a
 * collection named "Rules" on a desktop. It fills that collection with one main window holding
 * labels, value boxes, "?" info buttons and Change, Back and Test buttons, placed for the
 * manager's current display layout. Control runs OnHostReady, then BuildRulesCollection, then one
 * Create...Window method, then the matching Build...Controls method; ApplyLayout calls a Build
 * method directly for a window that already exists. All five Build methods write the same public
 * button fields, so those fields always describe the last window built. DeviceInfo must be bound
 * before any Create method runs.
 */
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus
{
    /// <summary>
    /// Manages the windows and controls of the game rules screen.
    /// </summary>
    public class GameRulesScreen : Control
    {
        /// <summary>
        /// Display profile read from the bound window's Profile. It is null until a constructor or
        /// BindContext finds a non-null window. Every Create...Window method reads
        /// DeviceInfo.prefs.useTutorial with no null check, so a window has to be bound before
        /// OnHostReady or BuildRulesCollection runs. OnLoad does not clear it, so it outlives a
        /// reset of the controls.
        /// </summary>
        public DisplayProfile DeviceInfo;

        /// <summary>
        /// The collection that holds the rules windows
        /// </summary>
        public WindowWorkspace RulesCollection;

        /// <summary>
        /// The main window of the rules screen
        /// </summary>
        public Window MainWindow;

        /// <summary>
        /// Handles to every control of the main window. OnLoad and each Build...Controls method
        /// first set all 35 of them to null. The build then assigns whatever AddButton returns, so
        /// a control that failed to add stays null. All five layout builders write these same
        /// fields, so they always refer to the controls of the most recent build, whichever layout
        /// that was, and never to two layouts at once.
        /// </summary>
        public Button BackgroundPanel;
        /// <summary>
        /// Every layout creates this control with the name "Test" and text "Test", and gives it an
        /// extra SetInstExTrans call whose first three values are 1 and whose fourth differs per
        /// layout. In the desktop layout it is also made the default button; every other layout
        /// makes ChangeButton the default instead and leaves this one non-default.
        /// </summary>
        public Button TestButton;
        public Button GameLengthLabel;
        /// <summary>
        /// Each option row is a triple: a ...Label of Space kind with no texture, a ...Box that
        /// shows the value, and a ...InfoButton with the text "?". The desktop and tablet layouts
        /// put all three side by side at one y. The phone layouts put the label on its own line
        /// above the box and info button. When moving a row, move its three rectangles together.
        /// </summary>
        public Button GameLengthBox;
        public Button GameLengthInfoButton;
        public Button VarLabel;
        /// <summary>
        /// Unlike the other value boxes, which use Star kind, the Variation box and the Game
        /// Starter box use ButtonKind.Dash and start with the text "Row 1". PassingBox is the one
        /// Star box that also starts with "Row 1"; the remaining boxes start empty.
        /// </summary>
        public Button VarBox;
        public Button VarInfoButton;
        /// <summary>
        /// A Space control sized in every layout to enclose the eight rule rows below the Variation
        /// row. On desktop it spans x 90 to 550 and y 110 to 362. The rows inside it run from y 120
        /// down to 330 + 25 = 355, so it extends 10 above the first row and 7 below the last.
        /// </summary>
        public Button VarBackground;
        /// <summary>
        /// The eight rule labels are declared together here, and their boxes and info buttons
        /// follow. Every builder creates them in the same order: all eight labels first, then the
        /// eight box and info pairs in the same row order, and finally the Change and Back buttons.
        /// </summary>
        public Button PipValuesLabel;
        public Button BreakHeartsLabel;
        public Button QSBreaksLabel;
        public Button BonusCardLabel;
        public Button FirstTrickLabel;
        public Button GameStarterLabel;
        public Button PassingLabel;
        public Button ShootMoonLabel;
        public Button PipValuesBox;
        public Button PipValuesInfoButton;
        public Button BreakHeartsBox;
        public Button BreakHeartsInfoButton;
        public Button QSBreaksBox;
        public Button QSBreaksInfoButton;
        public Button BonusCardBox;
        public Button BonusCardInfoButton;
        public Button FirstTrickBox;
        public Button FirstTrickInfoButton;
        public Button GameStarterBox;
        public Button GameStarterInfoButton;
        public Button PassingBox;
        public Button PassingInfoButton;
        public Button ShootMoonBox;
        public Button ShootMoonInfoButton;
        /// <summary>
        /// Change and Back are added with the names "Change" and "Back". These are the same strings
        /// that every Create method passes as s_winOpenMapping and s_winCloseMapping in its window
        /// options, so a rename on either side should be copied to the other.
        /// </summary>
        public Button ChangeButton;
        public Button BackButton;

        #region Constructors
        /// <summary>
        /// The base constructor runs first. OnLoad then clears the collection, window and control
        /// fields, and only after that is the owner bound, which sets the window and DeviceInfo.
        /// With a null owner nothing is bound here, so BindContext or AttachSessionWithInput must
        /// be called with a real owner before OnHostReady, because every window builder reads
        /// DeviceInfo.
        /// </summary>
        public GameRulesScreen(WindowManager i_manager, ScreenHost i_owner) : base(i_manager, i_owner)
        {
            // Set before OnLoad because OnLoad leaves DeviceInfo untouched. Without this step it
            // would only ever be set by the binding below.
            DeviceInfo = null;

            OnLoad();

            // BindContext logs its check and then dereferences its argument, so this guard is what
            // keeps a null owner from reaching it.
            if (i_owner != null)
            {
                BindContext(i_owner);
            }

            //Get the display profile for quick access later.
            if (window != null)
            {
                // When an owner was bound, this reads the same Profile that BindContext has just
                // stored. When the owner was null, this is the only step that can set DeviceInfo,
                // and it uses the inherited window field as the base constructor left it.
                DeviceInfo = window.Profile;
            }
        }

        /// <summary>
        /// Follows the same sequence as the constructor that also takes a WindowManager, but calls
        /// the base overload that takes only the owner. Keep the two constructors in step when
        /// changing either one.
        /// </summary>
        public GameRulesScreen(ScreenHost i_owner) : base(i_owner)
        {
            DeviceInfo = null;

            // OnLoad is a virtual call made from the constructor, so this class's override runs
            // before any host is ready. It only nulls fields, so it needs neither a manager nor a
            // window.
            OnLoad();

            if (i_owner != null)
            {
                BindContext(i_owner);
            }

            //Get the display profile for quick access later.
            if (window != null)
            {
                DeviceInfo = window.Profile;
            }
        }
        #endregion

        /// <summary>
        /// Hides the base method with "new", so it runs only when called through a GameRulesScreen
        /// reference. It refreshes both the window and DeviceInfo from the owner. The owner is
        /// dereferenced after the logged check, so it must be non-null.
        /// </summary>
        public new void BindContext(ScreenHost i_owner)
        {
            // The check also covers a null window from GetWindow(), but it is only logged, with an
            // empty message, and execution continues. A missing window is tolerated below and
            // yields a null DeviceInfo.
            Log2.LogCondition(i_owner != null && i_owner.GetWindow() != null, "");
            // The base binding runs before the window is read. The window field is then set
            // directly from i_owner.GetWindow() rather than from anything the base call returns.
            base.BindContext(i_owner);
            window = i_owner.GetWindow();
            // Rebinding to an owner with no window sets DeviceInfo to null instead of keeping a
            // profile from an earlier owner. The next Create method that runs after such a rebind
            // reads that null value.
            DeviceInfo = window != null ? window.Profile : null;
        }

        /// <summary>
        /// Display this screen
        /// </summary>
        public bool AttachSessionWithInput(ScreenHost i_owner, ScreenId i_screen)
        {
            // Only logged; a null owner still goes on to BindContext and to RunPref.
            Log2.LogCondition(i_owner != null, "");

            // The owner is bound before it runs the screen, so the window and DeviceInfo already
            // reflect i_owner when RunPref receives this control. The result is whatever RunPref
            // returns for the given screen id.
            BindContext(i_owner);

            return i_owner.RunPref(i_screen, this);
        }

        /// <summary>
        /// Messages sent to this screen are ignored.
        /// </summary>
        public override void OnData(object message)
        {
        }

        /// <summary>
        /// An empty override: a redraw request does no work in this class.
        /// </summary>
        public override void OnRedraw()
        {
        }

        /// <summary>
        /// Input events are dropped here without being inspected.
        /// </summary>
        public override void OnEvent(InputEvent e_winEvent)
        {
        }

        /// <summary>
        /// Every command, including Change, Back, Test and the info buttons, gets false without the
        /// button or its snapshot being looked at. Nothing in this class reads or writes a rule
        /// value; the controls are only created and laid out.
        /// </summary>
        public override bool OnCommand(Button i_button, Button.ButtonSnapshot i_snapshot)
        {
            return false;
        }

        /// <summary>
        /// Creates the rules collection with the windows and controls of the screen.
        /// </summary>
        /// <returns>true for success</returns>
        public override bool OnHostReady(WindowManager i_manager)
        {
            // A null manager logs and returns false before any collection is touched.
            // BuildRulesCollection is not called in that case, so RulesCollection keeps whatever
            // value it had before.
            if (i_manager == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }

            // The standard desktop is passed in explicitly. If it is null, BuildRulesCollection
            // asks the manager for it a second time and returns null when that also fails. Success
            // here depends only on the "Rules" collection being created. A failed AddWindow or
            // failed controls are only logged further down and still make this return true.
            if (BuildRulesCollection(i_manager, i_manager.GetStdDesktop()) == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Utility to get the collection and create the main window and buttons for the current layout.
        /// </summary>
        public WindowWorkspace BuildRulesCollection(WindowManager i_manager, PopupCollectionManager i_desktop)
        {
            // Cleared first so that each early return below leaves RulesCollection null rather
            // than pointing at a collection from an earlier build.
            RulesCollection = null;

            if (i_manager == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }

            PopupCollectionManager dt;

            //Get the desktop. If none is given, use the standard one
            if (i_desktop != null)
            {
                dt = i_desktop;
            }
            else
            {
                // This fallback runs only when no desktop was given. Coming from OnHostReady it
                // means GetStdDesktop() already returned null once, and this second call is the
                // last chance before the build is abandoned.
                dt = i_manager.GetStdDesktop();
                if (dt == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }

            // The collection is always named "Rules", whichever desktop was chosen. A null result
            // is logged in the else branch and ends the build with RulesCollection still null and
            // no window created.
            WindowWorkspace rulesCollection = dt.AddCollection("Rules");

            if (rulesCollection != null)
            {
                // layoutOveride records whether a window builder has already run, so the fallback
                // checks after the five exact matches fire only when none of them did. GetLayout()
                // is called again in every check rather than read once.
                bool layoutOveride = false;
                // The collection first gets the manager's layout, and each Create method then
                // calls SetLayout again with its own fixed layout, so the later call wins. For a
                // layout outside the five handled values, the desktop fallback leaves the
                // collection set to Desktop, not to what the manager reported.
                rulesCollection.SetLayout(i_manager.GetLayout());

                // The exact-layout checks are separate if statements rather than an else chain.
                // While GetLayout() returns the same value on each call, at most one of these five
                // matches, because the enum values differ.
                if (i_manager.GetLayout() == DisplayProfile.Layout.Desktop)
                {
                    CreateDesktopWindow(rulesCollection);
                    layoutOveride = true;
                }

                if (i_manager.GetLayout() == DisplayProfile.Layout.PhonePortrait)
                {
                    CreatePhonePortraitWindow(rulesCollection);
                    layoutOveride = true;
                }

                if (i_manager.GetLayout() == DisplayProfile.Layout.PhoneLandscape)
                {
                    CreatePhoneLandscapeWindow(rulesCollection);
                    layoutOveride = true;
                }

                if (i_manager.GetLayout() == DisplayProfile.Layout.TabletPortrait)
                {
                    CreateTabletPortraitWindow(rulesCollection);
                    layoutOveride = true;
                }

                if (i_manager.GetLayout() == DisplayProfile.Layout.TabletLandscape)
                {
                    CreateTabletLandscapeWindow(rulesCollection);
                    layoutOveride = true;
                }

                if (!layoutOveride && i_manager.GetLayout() == DisplayProfile.Layout.TabletPortrait)
                {
                    CreatePhonePortraitWindow(rulesCollection);
                    layoutOveride = true;
                }

                if (!layoutOveride && i_manager.GetLayout() == DisplayProfile.Layout.TabletLandscape)
                {
                    CreatePhoneLandscapeWindow(rulesCollection);
                    layoutOveride = true;
                }

                // Any layout value not matched above falls back to the desktop window and desktop
                // controls.
                if (!layoutOveride)
                {
                    CreateDesktopWindow(rulesCollection);
                    layoutOveride = true;
                }
            }
            else
            {
                Log2.LogStep("Could not create collection 'Rules'");
                return null;
            }

            // Stored once a window builder has been chosen and run. The Create method's return
            // value is not checked, so RulesCollection can be set while MainWindow is null after a
            // failed AddWindow.
            RulesCollection = rulesCollection;

            return rulesCollection;
        }

        /// <summary>
        /// Creates the controls of the given window for a layout.
        /// </summary>
        public bool ApplyLayout(DisplayProfile.Layout i_layout, Window i_window)
        {
            if (i_window == null)
            {
                // A null window is logged through LogNoteF with a null argument and reported as
                // false. No control field is reset on this path, unlike the null-window path
                // inside the Build methods, which nulls every field first.
                Log2.LogNoteF(null);
                return false;
            }

            // This mirrors the dispatch in BuildRulesCollection but only adds controls to the
            // window it is given. It creates no window, does not set MainWindow, and changes no
            // collection's layout. The chosen Build method nulls every control field first, so
            // afterwards the fields refer to the controls just added to i_window.
            bool layoutOveride = false;

            if (i_layout == DisplayProfile.Layout.Desktop)
            {
                BuildDesktopControls(i_window);
                layoutOveride = true;
            }

            if (i_layout == DisplayProfile.Layout.PhonePortrait)
            {
                BuildPhonePortraitControls(i_window);
                layoutOveride = true;
            }

            if (i_layout == DisplayProfile.Layout.PhoneLandscape)
            {
                BuildPhoneLandscapeControls(i_window);
                layoutOveride = true;
            }

            if (i_layout == DisplayProfile.Layout.TabletPortrait)
            {
                BuildTabletPortraitControls(i_window);
                layoutOveride = true;
            }

            if (i_layout == DisplayProfile.Layout.TabletLandscape)
            {
                BuildTabletLandscapeControls(i_window);
                layoutOveride = true;
            }

            if (!layoutOveride && i_layout == DisplayProfile.Layout.TabletPortrait)
            {
                BuildPhonePortraitControls(i_window);
                layoutOveride = true;
            }

            if (!layoutOveride && i_layout == DisplayProfile.Layout.TabletLandscape)
            {
                BuildPhoneLandscapeControls(i_window);
                layoutOveride = true;
            }

            if (!layoutOveride)
            {
                BuildDesktopControls(i_window);
                layoutOveride = true;
            }

            // For a non-null window this is true on every path, because the final fallback sets
            // it. The Build method's own result is discarded, so a control that failed to add
            // still leaves this method returning true.
            return layoutOveride;
        }

        /// <summary>
        /// Utility to create the main window for the rules screen
        /// </summary>
        /// <param name="collection">the collection to add the window to</param>
        /// <returns></returns>
        public Window CreateDesktopWindow(WindowWorkspace collection)
        {
            // Cleared first so that a failed AddWindow leaves MainWindow null instead of holding
            // the previous layout's window.
            MainWindow = null;
            // The desktop options use f_height 30 and a standard size of 640 by 480, and the
            // controls added below fit inside that. For example, Back ends at x 350 + 100 = 450
            // and Test at 500 + 60 = 560, both ending at y 430. The five Create methods differ
            // only in f_height and f_standardH.
            Window.WindowOptions winData = new Window.WindowOptions()
            {
                e_windowType = Window.WindowAnchor2.Standard,
                f_width = 0.0f,
                f_height = 30.0f,
                f_standardW = 640.0f,
                f_standardH = 480.0f,
                e_standardRegistration = Window.WindowAnchor.Top,
                b_register = true,
                b_allowTouch = true,
                b_allowStackDisable = true,
                s_texOpenButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texCloseButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texLogoBlank = "MWIN_TEXBUT_DEFAULT",
                s_logoButtonName = "MWIN_TEXBUT_NONE",
                s_parent = "Main",
                s_title = "Game Rules",
                s_winCloseMapping = "Back",
                s_winOpenMapping = "Change",
                s_helpScreenName = null,
                s_helpTitle = null,
                s_helpText = null
            };
            // The collection's layout is set before the window is added, so the window is created
            // under Desktop even when this method is the fallback for a layout the manager
            // reported differently.
            collection.SetLayout(DisplayProfile.Layout.Desktop);
            // The options struct is passed by in reference, under the fixed name "MainWin". Every
            // layout uses that same window name, so the window added is always found by one name
            // whichever layout built it.
            MainWindow = collection.AddWindow("MainWin", in winData);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetTopLegacyColor(0.0f, 0.0f, 0.0f, 0.8f);
            MainWindow.SetBottomLegacyColor(1.0f, 1.0f);
            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            // The desktop and both tablet windows sit at (0, 0). The phone windows use y offsets
            // of 400 for portrait and 535 for landscape.
            MainWindow.SetPosition(0.0f, 0.0f);

            // A failed control build is only logged. The window is still given its tutorial state
            // and parent and is returned, with some control fields possibly null.
            if (!BuildDesktopControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // Precondition: DeviceInfo must be non-null, which needs an earlier binding that found
            // a window. When the tutorial preference is on, the window gets SetBlinkState(true,
            // false).
            if (DeviceInfo.prefs.useTutorial)
            {
                MainWindow.SetBlinkState(true, false);
            }

            // The window is given this screen object as its parent, while each control inside it
            // names its parent by the string "Main", which matches s_parent in the options above.
            MainWindow.MWin_SetParentWindow(this);
            return MainWindow;
        }

        /// <summary>
        /// Utility to create the controls for the main rules window.
        /// </summary>
        /// <param name="w">the window to add the controls to</param>
        /// <returns></returns>
        public bool BuildDesktopControls(Window w)
        {
            // All 35 control fields are cleared before the null-window check, so even a call that
            // fails at once leaves no handle to a previous layout's controls.
            BackgroundPanel = null;
            TestButton = null;
            GameLengthLabel = null;
            GameLengthBox = null;
            GameLengthInfoButton = null;
            VarLabel = null;
            VarBox = null;
            VarInfoButton = null;
            VarBackground = null;
            PipValuesLabel = null;
            BreakHeartsLabel = null;
            QSBreaksLabel = null;
            BonusCardLabel = null;
            FirstTrickLabel = null;
            GameStarterLabel = null;
            PassingLabel = null;
            ShootMoonLabel = null;
            PipValuesBox = null;
            PipValuesInfoButton = null;
            BreakHeartsBox = null;
            BreakHeartsInfoButton = null;
            QSBreaksBox = null;
            QSBreaksInfoButton = null;
            BonusCardBox = null;
            BonusCardInfoButton = null;
            FirstTrickBox = null;
            FirstTrickInfoButton = null;
            GameStarterBox = null;
            GameStarterInfoButton = null;
            PassingBox = null;
            PassingInfoButton = null;
            ShootMoonBox = null;
            ShootMoonInfoButton = null;
            ChangeButton = null;
            BackButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // success starts true and is only ever lowered. A failed AddButton does not stop the
            // build, so the remaining controls are still added and the result reports whether
            // every one of them was.
            bool success = true;

            //background
            BackgroundPanel = w.GetButtons().AddButton("BgDesktop", Button.ButtonKind.Space, "StdButtonBack", "", 80.0f, 30.0f, 480.0f, 345.0f);
            // In every AddButton call the arguments are the name, kind, texture, text, then x, y,
            // width and height. This desktop panel spans x 80 to 560 and y 30 to 375. That covers
            // every row from Game Length at y 40 to the last rule row, which ends at 355.
            if (BackgroundPanel != null)
            {
                BackgroundPanel.MWin_SetParentWindow("Main");

                BackgroundPanel.SetLegacyColors(1.0f, 1.0f, 1.0f, 0.7f);
                BackgroundPanel.SetScaleText(1.1f, 1.2f);
                BackgroundPanel.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //test button
            TestButton = w.GetButtons().AddButton("Test", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Test", 500.0f, 410.0f, 60.0f, 20.0f);
            if (TestButton != null)
            {
                // Only in the desktop layout is TestButton made the default. It is also the only
                // desktop control that calls Enable(true); the labels, boxes and info buttons here
                // never do.
                TestButton.SetDefault(true);
                TestButton.Enable(true);
                TestButton.MWin_SetParentWindow("Main");

                TestButton.SetLegacyColors(1.0f, 1.0f, 1.0f, 1.0f);
                TestButton.SetScaleText(1.0f, 1.0f);
                TestButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);

                // The first three values are 1 in every layout. The fourth differs per layout:
                // 0.5022217 here, 0.5555567 for phone portrait, 0.4311108 for phone landscape,
                // 0.75 for tablet portrait and 0.5 for tablet landscape.
                TestButton.SetInstExTrans(1.0f, 1.0f, 1.0f, 0.5022217f);
            }
            else
                success = false;

            //Game Length Text
            GameLengthLabel = w.GetButtons().AddButton("GameLengthText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Length", 110.0f, 40.0f, 128.08f, 25.0f);
            // Game Length row geometry: the label runs from x 110 to 110 + 128.08 = 238.08,
            // leaving a 6.92 gap before the box at 245. The box ends at 515 and the "?" button
            // covers 525 to 550, all three at y 40 with height 25. The label is right-aligned so
            // its text sits against the box.
            if (GameLengthLabel != null)
            {
                GameLengthLabel.MWin_SetParentWindow("Main");

                GameLengthLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthLabel.SetScaleText(1.0f, 1.0f);
                GameLengthLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Game Length Button
            GameLengthBox = w.GetButtons().AddButton("GameLength", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 245.0f, 40.0f, 270.0f, 25.0f);
            // The value box starts with empty text and Star kind. The controls here only get
            // colors, text scale and alignment; the phone and tablet layouts also call
            // Enable(true) on every box and info button.
            if (GameLengthBox != null)
            {
                GameLengthBox.MWin_SetParentWindow("Main");

                GameLengthBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthBox.SetScaleText(1.0f, 1.0f);
                GameLengthBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Length Info Button
            GameLengthInfoButton = w.GetButtons().AddButton("GameLengthInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 525.0f, 40.0f, 25.0f, 25.0f);
            if (GameLengthInfoButton != null)
            {
                GameLengthInfoButton.MWin_SetParentWindow("Main");

                GameLengthInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthInfoButton.SetScaleText(1.0f, 1.0f);
                GameLengthInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Variation Text
            VarLabel = w.GetButtons().AddButton("VarText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Variation", 110.0f, 80.0f, 128.08f, 25.0f);
            if (VarLabel != null)
            {
                VarLabel.MWin_SetParentWindow("Main");

                VarLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarLabel.SetScaleText(1.0f, 1.0f);
                VarLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Variation Button
            VarBox = w.GetButtons().AddButton("Var", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 245.0f, 80.0f, 270.0f, 25.0f);
            // The Variation row sits 40 below Game Length, at y 80, with the same x positions. Its
            // box is the Dash kind with starting text "Row 1", and its info button again covers x
            // 525 to 550.
            if (VarBox != null)
            {
                VarBox.MWin_SetParentWindow("Main");

                VarBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBox.SetScaleText(1.0f, 1.0f);
                VarBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Variation Info Button
            VarInfoButton = w.GetButtons().AddButton("VarInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 525.0f, 80.0f, 25.0f, 25.0f);
            if (VarInfoButton != null)
            {
                VarInfoButton.MWin_SetParentWindow("Main");

                VarInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarInfoButton.SetScaleText(1.0f, 1.0f);
                VarInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Variation Background
            VarBackground = w.GetButtons().AddButton("VarBg", Button.ButtonKind.Space, "MWIN_TEXBUT_DEFAULT", "", 90.0f, 110.0f, 460.0f, 252.0f);
            // This background is created after the Variation row and before the rule rows. It uses
            // alignment None and no text, while its texture, "MWIN_TEXBUT_DEFAULT", is the same
            // one used by the value boxes.
            if (VarBackground != null)
            {
                VarBackground.MWin_SetParentWindow("Main");

                VarBackground.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBackground.SetScaleText(1.0f, 1.0f);
                VarBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Pip Values Text
            PipValuesLabel = w.GetButtons().AddButton("PipValuesText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Penalty Points", 95.0f, 120.0f, 190.0f, 25.0f);
            // The eight rule labels share x 95 and width 190 and step down by 30 from y 120 to y
            // 330. Each row is 25 high with a 5 gap, and the matching boxes and info buttons below
            // reuse the same eight y values.
            if (PipValuesLabel != null)
            {
                PipValuesLabel.MWin_SetParentWindow("Main");

                PipValuesLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesLabel.SetScaleText(1.0f, 1.0f);
                PipValuesLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Break Hearts Text
            BreakHeartsLabel = w.GetButtons().AddButton("BreakHeartsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Hearts Must Be Broken", 95.0f, 150.0f, 190.0f, 25.0f);
            if (BreakHeartsLabel != null)
            {
                BreakHeartsLabel.MWin_SetParentWindow("Main");

                BreakHeartsLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsLabel.SetScaleText(1.0f, 1.0f);
                BreakHeartsLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //QS Breaks Hearts Text
            QSBreaksLabel = w.GetButtons().AddButton("QSBreaksText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Queen of Spades Brakes Hearts", 95.0f, 180.0f, 190.0f, 25.0f);
            if (QSBreaksLabel != null)
            {
                QSBreaksLabel.MWin_SetParentWindow("Main");

                QSBreaksLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksLabel.SetScaleText(1.0f, 1.0f);
                QSBreaksLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Bonus Card Text
            BonusCardLabel = w.GetButtons().AddButton("BonusCardText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Bonus Card", 95.0f, 210.0f, 190.0f, 25.0f);
            // The Bonus Card label sits at y 210, the fourth of the eight 30-step rows, right in
            // the middle of the background's 110 to 362 span.
            if (BonusCardLabel != null)
            {
                BonusCardLabel.MWin_SetParentWindow("Main");

                BonusCardLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardLabel.SetScaleText(1.0f, 1.0f);
                BonusCardLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //FirstTrickText
            FirstTrickLabel = w.GetButtons().AddButton("FirstTrickText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Can Play Point Card in First Trick", 95.0f, 240.0f, 190.0f, 25.0f);
            if (FirstTrickLabel != null)
            {
                FirstTrickLabel.MWin_SetParentWindow("Main");

                FirstTrickLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickLabel.SetScaleText(1.0f, 1.0f);
                FirstTrickLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //GameStarterText
            GameStarterLabel = w.GetButtons().AddButton("GameStarterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Starter", 95.0f, 270.0f, 190.0f, 25.0f);
            if (GameStarterLabel != null)
            {
                GameStarterLabel.MWin_SetParentWindow("Main");

                GameStarterLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterLabel.SetScaleText(1.0f, 1.0f);
                GameStarterLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //PassingText
            PassingLabel = w.GetButtons().AddButton("PassingText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Passing", 95.0f, 300.0f, 190.0f, 25.0f);
            if (PassingLabel != null)
            {
                PassingLabel.MWin_SetParentWindow("Main");

                PassingLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingLabel.SetScaleText(1.0f, 1.0f);
                PassingLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //ShootMoonText
            ShootMoonLabel = w.GetButtons().AddButton("ShootMoonText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shoot the Moon", 95.0f, 330.0f, 190.0f, 25.0f);
            // The last label, Shoot the Moon, sits at y 330 and ends at 355, the lowest row edge
            // inside the variation background.
            if (ShootMoonLabel != null)
            {
                ShootMoonLabel.MWin_SetParentWindow("Main");

                ShootMoonLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonLabel.SetScaleText(1.0f, 1.0f);
                ShootMoonLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Pip Values Button
            PipValuesBox = w.GetButtons().AddButton("PipValues", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 290.0f, 120.0f, 215.0f, 25.0f);
            // Rule boxes start at x 290, five past the label edge at 95 + 190 = 285, and are 215
            // wide, ending at 505. They are narrower than the Game Length and Variation boxes,
            // which run from 245 to 515.
            if (PipValuesBox != null)
            {
                PipValuesBox.MWin_SetParentWindow("Main");

                PipValuesBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesBox.SetScaleText(1.0f, 1.0f);
                PipValuesBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Pip Values Info Button
            PipValuesInfoButton = w.GetButtons().AddButton("PipValuesInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 515.0f, 120.0f, 25.0f, 25.0f);
            // Rule info buttons cover x 515 to 540. That is 10 to the left of the Game Length and
            // Variation info buttons at 525 to 550, because the rule boxes end 10 sooner.
            if (PipValuesInfoButton != null)
            {
                PipValuesInfoButton.MWin_SetParentWindow("Main");

                PipValuesInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesInfoButton.SetScaleText(1.0f, 1.0f);
                PipValuesInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Button
            BreakHeartsBox = w.GetButtons().AddButton("BreakHearts", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 290.0f, 150.0f, 215.0f, 25.0f);
            if (BreakHeartsBox != null)
            {
                BreakHeartsBox.MWin_SetParentWindow("Main");

                BreakHeartsBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsBox.SetScaleText(1.0f, 1.0f);
                BreakHeartsBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Info Button
            BreakHeartsInfoButton = w.GetButtons().AddButton("BreakHeartsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 515.0f, 150.0f, 25.0f, 25.0f);
            if (BreakHeartsInfoButton != null)
            {
                BreakHeartsInfoButton.MWin_SetParentWindow("Main");

                BreakHeartsInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsInfoButton.SetScaleText(1.0f, 1.0f);
                BreakHeartsInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Button
            QSBreaksBox = w.GetButtons().AddButton("QSBreaks", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 290.0f, 180.0f, 215.0f, 25.0f);
            if (QSBreaksBox != null)
            {
                QSBreaksBox.MWin_SetParentWindow("Main");

                QSBreaksBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksBox.SetScaleText(1.0f, 1.0f);
                QSBreaksBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Info Button
            QSBreaksInfoButton = w.GetButtons().AddButton("QSBreaksInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 515.0f, 180.0f, 25.0f, 25.0f);
            if (QSBreaksInfoButton != null)
            {
                QSBreaksInfoButton.MWin_SetParentWindow("Main");

                QSBreaksInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksInfoButton.SetScaleText(1.0f, 1.0f);
                QSBreaksInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Button
            BonusCardBox = w.GetButtons().AddButton("BonusCard", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 290.0f, 210.0f, 215.0f, 25.0f);
            if (BonusCardBox != null)
            {
                BonusCardBox.MWin_SetParentWindow("Main");

                BonusCardBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardBox.SetScaleText(1.0f, 1.0f);
                BonusCardBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Info Button
            BonusCardInfoButton = w.GetButtons().AddButton("BonusCardInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 515.0f, 210.0f, 25.0f, 25.0f);
            if (BonusCardInfoButton != null)
            {
                BonusCardInfoButton.MWin_SetParentWindow("Main");

                BonusCardInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardInfoButton.SetScaleText(1.0f, 1.0f);
                BonusCardInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickButton
            FirstTrickBox = w.GetButtons().AddButton("FirstTrick", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                290.0f, 240.0f, 215.0f, 25.0f);
            if (FirstTrickBox != null)
            {
                FirstTrickBox.MWin_SetParentWindow("Main");

                FirstTrickBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickBox.SetScaleText(1.0f, 1.0f);
                FirstTrickBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickInfo
            FirstTrickInfoButton = w.GetButtons().AddButton("FirstTrickInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?",
                515.0f, 240.0f, 25.0f, 25.0f);
            if (FirstTrickInfoButton != null)
            {
                FirstTrickInfoButton.MWin_SetParentWindow("Main");

                FirstTrickInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickInfoButton.SetScaleText(1.0f, 1.0f);
                FirstTrickInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterButton
            GameStarterBox = w.GetButtons().AddButton("GameStarter", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 290.0f, 270.0f, 215.0f, 25.0f);
            // The Game Starter box is Dash kind with starting text "Row 1", like VarBox. All other
            // rule boxes except Passing start empty with Star kind.
            if (GameStarterBox != null)
            {
                GameStarterBox.MWin_SetParentWindow("Main");

                GameStarterBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterBox.SetScaleText(1.0f, 1.0f);
                GameStarterBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterInfo
            GameStarterInfoButton = w.GetButtons().AddButton("GameStarterInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 515.0f, 270.0f, 25.0f, 25.0f);
            if (GameStarterInfoButton != null)
            {
                GameStarterInfoButton.MWin_SetParentWindow("Main");

                GameStarterInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterInfoButton.SetScaleText(1.0f, 1.0f);
                GameStarterInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingButton
            PassingBox = w.GetButtons().AddButton("Passing", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "Row 1", 290.0f, 300.0f, 215.0f, 25.0f);
            // Star kind, but unlike the other Star boxes this one starts with the text "Row 1".
            if (PassingBox != null)
            {
                PassingBox.MWin_SetParentWindow("Main");

                PassingBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingBox.SetScaleText(1.0f, 1.0f);
                PassingBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingInfo
            PassingInfoButton = w.GetButtons().AddButton("PassingInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 515.0f, 300.0f, 25.0f, 25.0f);
            if (PassingInfoButton != null)
            {
                PassingInfoButton.MWin_SetParentWindow("Main");

                PassingInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingInfoButton.SetScaleText(1.0f, 1.0f);
                PassingInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonButton
            ShootMoonBox = w.GetButtons().AddButton("ShootMoon", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 290.0f, 330.0f, 215.0f, 25.0f);
            // The last value box, at y 330. Its bottom edge at 355 and its info button's right
            // edge at 540 both stay inside the variation background, which spans 90 to 550 and 110
            // to 362.
            if (ShootMoonBox != null)
            {
                ShootMoonBox.MWin_SetParentWindow("Main");

                ShootMoonBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonBox.SetScaleText(1.0f, 1.0f);
                ShootMoonBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonInfo
            ShootMoonInfoButton = w.GetButtons().AddButton("ShootMoonInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 515.0f, 330.0f, 25.0f, 25.0f);
            if (ShootMoonInfoButton != null)
            {
                ShootMoonInfoButton.MWin_SetParentWindow("Main");

                ShootMoonInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonInfoButton.SetScaleText(1.0f, 1.0f);
                ShootMoonInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Change
            ChangeButton = w.GetButtons().AddButton("Change", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 190.0f, 395.0f, 100.0f, 35.0f);
            // Change covers x 190 to 290 and Back covers 350 to 450, both at y 395 with height 35,
            // below the main panel that ends at y 375. Test, at x 500 to 560 and y 410, does not
            // share any x range with either of them.
            if (ChangeButton != null)
            {
                ChangeButton.MWin_SetParentWindow("Main");

                ChangeButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ChangeButton.SetScaleText(1.0f, 1.0f);
                ChangeButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //back
            BackButton = w.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 350.0f, 395.0f, 100.0f, 35.0f);
            if (BackButton != null)
            {
                BackButton.MWin_SetParentWindow("Main");

                BackButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BackButton.SetScaleText(1.0f, 1.0f);
                BackButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            // One combined log line covers any number of failed controls. A caller can only tell
            // which control is missing by checking the fields for null.
            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Utility to create the main window for the rules screen
        /// </summary>
        /// <param name="collection">the collection to add the window to</param>
        /// <returns></returns>
        public Window CreatePhonePortraitWindow(WindowWorkspace collection)
        {
            // The options match the desktop window except for f_height 50 and a standard height of
            // 430. The name, textures, mapping strings and parent "Main" are identical.
            MainWindow = null;
            Window.WindowOptions winData = new Window.WindowOptions()
            {
                e_windowType = Window.WindowAnchor2.Standard,
                f_width = 0.0f,
                f_height = 50.0f,
                f_standardW = 640.0f,
                f_standardH = 430.0f,
                e_standardRegistration = Window.WindowAnchor.Top,
                b_register = true,
                b_allowTouch = true,
                b_allowStackDisable = true,
                s_texOpenButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texCloseButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texLogoBlank = "MWIN_TEXBUT_DEFAULT",
                s_logoButtonName = "MWIN_TEXBUT_NONE",
                s_parent = "Main",
                s_title = "Game Rules",
                s_winCloseMapping = "Back",
                s_winOpenMapping = "Change",
                s_helpScreenName = null,
                s_helpTitle = null,
                s_helpText = null
            };

            // The collection's layout is fixed to PhonePortrait before the window is added, as
            // each Create method does for its own layout.
            collection.SetLayout(DisplayProfile.Layout.PhonePortrait);
            MainWindow = collection.AddWindow("MainWin", in winData);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetTopLegacyColor(0.0f, 0.0f, 0.0f, 0.8f);
            MainWindow.SetBottomLegacyColor(1.0f, 1.0f);
            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            // The window is placed at y 400, unlike the (0, 0) used by the desktop and tablet
            // windows.
            MainWindow.SetPosition(0.0f, 400.0f);

            // As in the desktop window, a failed control build is only logged and the window is
            // still returned. The fields then hold whatever phone-portrait controls were added.
            if (!BuildPhonePortraitControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // DeviceInfo is read without a null check here too, so the window has to be bound
            // before this layout is built.
            if (DeviceInfo.prefs.useTutorial)
            {
                MainWindow.SetBlinkState(true, false);
            }

            MainWindow.MWin_SetParentWindow(this);
            return MainWindow;
        }

        /// <summary>
        /// Utility to create the controls for the main rules window.
        /// </summary>
        /// <param name="w">the window to add the controls to</param>
        /// <returns></returns>
        public bool BuildPhonePortraitControls(Window w)
        {
            // The same 35 fields as in the desktop builder are reset. After this call they refer
            // only to phone-portrait controls, or are null where a control failed to add.
            BackgroundPanel = null;
            TestButton = null;
            GameLengthLabel = null;
            GameLengthBox = null;
            GameLengthInfoButton = null;
            VarLabel = null;
            VarBox = null;
            VarInfoButton = null;
            VarBackground = null;
            PipValuesLabel = null;
            BreakHeartsLabel = null;
            QSBreaksLabel = null;
            BonusCardLabel = null;
            FirstTrickLabel = null;
            GameStarterLabel = null;
            PassingLabel = null;
            ShootMoonLabel = null;
            PipValuesBox = null;
            PipValuesInfoButton = null;
            BreakHeartsBox = null;
            BreakHeartsInfoButton = null;
            QSBreaksBox = null;
            QSBreaksInfoButton = null;
            BonusCardBox = null;
            BonusCardInfoButton = null;
            FirstTrickBox = null;
            FirstTrickInfoButton = null;
            GameStarterBox = null;
            GameStarterInfoButton = null;
            PassingBox = null;
            PassingInfoButton = null;
            ShootMoonBox = null;
            ShootMoonInfoButton = null;
            ChangeButton = null;
            BackButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // In this layout each row puts its label on a line of its own above the box. For Game
            // Length the label spans y 15 to 35 and the box and info button start at y 35, so the
            // label and the box touch without overlapping.
            bool success = true;

            //background
            BackgroundPanel = w.GetButtons().AddButton("BgDesktop", Button.ButtonKind.Space, "Back1", "", 130.0f, 55.0f, 65.0f, 30.0f);
            // The panel keeps the name "BgDesktop" in every layout. Here it is a 65 by 30 control
            // at (130, 55) with texture "Back1", not a full-window background.
            if (BackgroundPanel != null)
            {
                BackgroundPanel.MWin_SetParentWindow("Main");

                BackgroundPanel.SetLegacyColors(1.0f, 1.0f, 1.0f, 0.7f);
                BackgroundPanel.SetScaleText(1.1f, 1.2f);
                BackgroundPanel.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                // SetSticky is called on the background panel, Change and Back in the phone and
                // tablet layouts, and on nothing in the desktop layout.
                BackgroundPanel.SetSticky();
            }
            else
                success = false;

            //test button
            TestButton = w.GetButtons().AddButton("Test", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Test", 235.0f, 80.0f, 150.0f, 45.0f);
            // Test is enabled but not made the default in this layout, and it is 150 by 45 at
            // (235, 80). It uses legacy colors (0, 0, 0, 0.8), where the desktop and tablet Test
            // buttons use (1, 1, 1, 1).
            if (TestButton != null)
            {
                TestButton.Enable(true);
                TestButton.MWin_SetParentWindow("Main");

                TestButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                TestButton.SetScaleText(1.0f, 1.0f);
                TestButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);

                TestButton.SetInstExTrans(1.0f, 1.0f, 1.0f, 0.5555567f);
            }
            else
                success = false;

            //Game Length Text
            GameLengthLabel = w.GetButtons().AddButton("GameLengthText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Length", 20.0f, 15.0f, 495.0f, 20.0f);
            if (GameLengthLabel != null)
            {
                GameLengthLabel.MWin_SetParentWindow("Main");

                GameLengthLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthLabel.SetScaleText(1.0f, 1.0f);
                // Labels use alignment None here because they sit above their boxes, while the
                // side-by-side desktop and tablet layouts right-align them against the box.
                GameLengthLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Game Length Button
            GameLengthBox = w.GetButtons().AddButton("GameLength", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 20.0f, 35.0f, 505.0f, 45.0f);
            if (GameLengthBox != null)
            {
                // Enable(true) is called on Test and on every value box and info button in this
                // layout. It is not called on the labels, the backgrounds, Change or Back.
                GameLengthBox.Enable(true);
                GameLengthBox.MWin_SetParentWindow("Main");

                GameLengthBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthBox.SetScaleText(1.0f, 1.0f);
                GameLengthBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Length Info Button
            GameLengthInfoButton = w.GetButtons().AddButton("GameLengthInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 540.0f, 35.0f, 65.0f, 45.0f);
            // The box covers x 20 to 525 and the info button 540 to 605, both at y 35 to 80,
            // leaving a 15 gap between them.
            if (GameLengthInfoButton != null)
            {
                GameLengthInfoButton.Enable(true);
                GameLengthInfoButton.MWin_SetParentWindow("Main");

                GameLengthInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthInfoButton.SetScaleText(1.0f, 1.0f);
                GameLengthInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Text
            VarLabel = w.GetButtons().AddButton("VarText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Variation", 20.0f, 100.0f, 495.0f, 20.0f);
            if (VarLabel != null)
            {
                VarLabel.MWin_SetParentWindow("Main");

                VarLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarLabel.SetScaleText(1.0f, 1.0f);
                VarLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Game Variation Button
            VarBox = w.GetButtons().AddButton("Var", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 20.0f, 120.0f, 505.0f, 45.0f);
            // The Variation row has its label at y 100 to 120 and its box and info button at 120
            // to 165. That is 20 below the bottom of the Game Length box at 80.
            if (VarBox != null)
            {
                VarBox.Enable(true);
                VarBox.MWin_SetParentWindow("Main");

                VarBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBox.SetScaleText(1.0f, 1.0f);
                VarBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Info Button
            VarInfoButton = w.GetButtons().AddButton("VarInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 540.0f, 120.0f, 65.0f, 45.0f);
            if (VarInfoButton != null)
            {
                VarInfoButton.Enable(true);
                VarInfoButton.MWin_SetParentWindow("Main");

                VarInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarInfoButton.SetScaleText(1.0f, 1.0f);
                VarInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Background
            VarBackground = w.GetButtons().AddButton("VarBg", Button.ButtonKind.Space, "Back3", "", 10.0f, 180.0f, 600.0f, 645.0f);
            // This background spans x 10 to 610 and y 180 to 825. The first rule label starts at
            // 190 and the last box ends at 770 + 45 = 815, so all eight rule rows fall inside it.
            // Its texture is "Back3", as in both tablet layouts.
            if (VarBackground != null)
            {
                VarBackground.MWin_SetParentWindow("Main");

                VarBackground.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBackground.SetScaleText(1.0f, 1.0f);
                VarBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Pip Values Text
            PipValuesLabel = w.GetButtons().AddButton("PipValuesText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Penalty Points", 20.0f, 190.0f, 495.0f, 20.0f);
            // Rule labels step by 80 from y 190 to 750, with height 20. Each box sits at label y +
            // 20 with height 45, leaving 15 before the next label. For example, Penalty Points has
            // its label at 190 to 210, its box at 210 to 255, and the next label starts at 270.
            if (PipValuesLabel != null)
            {
                PipValuesLabel.MWin_SetParentWindow("Main");

                PipValuesLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesLabel.SetScaleText(1.0f, 1.0f);
                PipValuesLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Break Hearts Text
            BreakHeartsLabel = w.GetButtons().AddButton("BreakHeartsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Hearts Must Be Broken", 20.0f, 270.0f, 495.0f, 20.0f);
            if (BreakHeartsLabel != null)
            {
                BreakHeartsLabel.MWin_SetParentWindow("Main");

                BreakHeartsLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsLabel.SetScaleText(1.0f, 1.0f);
                BreakHeartsLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //QS Breaks Text
            QSBreaksLabel = w.GetButtons().AddButton("QSBreaksText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Queen of Spades Brakes Hearts", 20.0f, 350.0f, 495.0f, 20.0f);
            if (QSBreaksLabel != null)
            {
                QSBreaksLabel.MWin_SetParentWindow("Main");

                QSBreaksLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksLabel.SetScaleText(1.0f, 1.0f);
                QSBreaksLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Bonus Card Text
            BonusCardLabel = w.GetButtons().AddButton("BonusCardText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Bonus Card", 20.0f, 430.0f, 495.0f, 20.0f);
            // The Bonus Card label is at y 430, and its box follows at 450 to 495, inside the 180
            // to 825 background.
            if (BonusCardLabel != null)
            {
                BonusCardLabel.MWin_SetParentWindow("Main");

                BonusCardLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardLabel.SetScaleText(1.0f, 1.0f);
                BonusCardLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //FirstTrickText
            FirstTrickLabel = w.GetButtons().AddButton("FirstTrickText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Can Play Point Card in First Trick", 20.0f, 510.0f, 495.0f, 20.0f);
            if (FirstTrickLabel != null)
            {
                FirstTrickLabel.MWin_SetParentWindow("Main");

                FirstTrickLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickLabel.SetScaleText(1.0f, 1.0f);
                FirstTrickLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //GameStarterText
            GameStarterLabel = w.GetButtons().AddButton("GameStarterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Starter", 20.0f, 590.0f, 495.0f, 20.0f);
            if (GameStarterLabel != null)
            {
                GameStarterLabel.MWin_SetParentWindow("Main");

                GameStarterLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterLabel.SetScaleText(1.0f, 1.0f);
                GameStarterLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //PassingText
            PassingLabel = w.GetButtons().AddButton("PassingText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Passing", 20.0f, 670.0f, 495.0f, 20.0f);
            if (PassingLabel != null)
            {
                PassingLabel.MWin_SetParentWindow("Main");

                PassingLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingLabel.SetScaleText(1.0f, 1.0f);
                PassingLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //ShootMoonText
            ShootMoonLabel = w.GetButtons().AddButton("ShootMoonText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shoot the Moon", 20.0f, 750.0f, 495.0f, 20.0f);
            // The last label, Shoot the Moon, sits at y 750 to 770, and its box follows from 770
            // to 815.
            if (ShootMoonLabel != null)
            {
                ShootMoonLabel.MWin_SetParentWindow("Main");

                ShootMoonLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonLabel.SetScaleText(1.0f, 1.0f);
                ShootMoonLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Pip Values Button
            PipValuesBox = w.GetButtons().AddButton("PipValues", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 20.0f, 210.0f, 495.0f, 45.0f);
            // Rule boxes are 495 wide from x 20 and end at 515, with info buttons at 530 to 595.
            // The Game Length and Variation boxes above are 505 wide, and their info buttons sit
            // 10 further right, at 540.
            if (PipValuesBox != null)
            {
                PipValuesBox.Enable(true);
                PipValuesBox.MWin_SetParentWindow("Main");

                PipValuesBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesBox.SetScaleText(1.0f, 1.0f);
                PipValuesBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Pip Values Info Button
            PipValuesInfoButton = w.GetButtons().AddButton("PipValuesInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 530.0f, 210.0f, 65.0f, 45.0f);
            if (PipValuesInfoButton != null)
            {
                PipValuesInfoButton.Enable(true);
                PipValuesInfoButton.MWin_SetParentWindow("Main");

                PipValuesInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesInfoButton.SetScaleText(1.0f, 1.0f);
                PipValuesInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Button
            BreakHeartsBox = w.GetButtons().AddButton("BreakHearts", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 20.0f, 290.0f, 495.0f, 45.0f);
            if (BreakHeartsBox != null)
            {
                BreakHeartsBox.Enable(true);
                BreakHeartsBox.MWin_SetParentWindow("Main");

                BreakHeartsBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsBox.SetScaleText(1.0f, 1.0f);
                BreakHeartsBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Info Button
            BreakHeartsInfoButton = w.GetButtons().AddButton("BreakHeartsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 530.0f, 290.0f, 65.0f, 45.0f);
            if (BreakHeartsInfoButton != null)
            {
                BreakHeartsInfoButton.Enable(true);
                BreakHeartsInfoButton.MWin_SetParentWindow("Main");

                BreakHeartsInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsInfoButton.SetScaleText(1.0f, 1.0f);
                BreakHeartsInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Button
            QSBreaksBox = w.GetButtons().AddButton("QSBreaks", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 20.0f, 370.0f, 495.0f, 45.0f);
            if (QSBreaksBox != null)
            {
                QSBreaksBox.Enable(true);
                QSBreaksBox.MWin_SetParentWindow("Main");

                QSBreaksBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksBox.SetScaleText(1.0f, 1.0f);
                QSBreaksBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Info Button
            QSBreaksInfoButton = w.GetButtons().AddButton("QSBreaksInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 530.0f, 370.0f, 65.0f, 45.0f);
            if (QSBreaksInfoButton != null)
            {
                QSBreaksInfoButton.Enable(true);
                QSBreaksInfoButton.MWin_SetParentWindow("Main");

                QSBreaksInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksInfoButton.SetScaleText(1.0f, 1.0f);
                QSBreaksInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Button
            BonusCardBox = w.GetButtons().AddButton("BonusCard", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 20.0f, 450.0f, 495.0f, 45.0f);
            if (BonusCardBox != null)
            {
                BonusCardBox.Enable(true);
                BonusCardBox.MWin_SetParentWindow("Main");

                BonusCardBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardBox.SetScaleText(1.0f, 1.0f);
                BonusCardBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Info Button
            BonusCardInfoButton = w.GetButtons().AddButton("BonusCardInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 530.0f,
                450.0f, 65.0f, 45.0f);
            if (BonusCardInfoButton != null)
            {
                BonusCardInfoButton.Enable(true);
                BonusCardInfoButton.MWin_SetParentWindow("Main");

                BonusCardInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardInfoButton.SetScaleText(1.0f, 1.0f);
                BonusCardInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickButton
            FirstTrickBox = w.GetButtons().AddButton("FirstTrick", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                20.0f, 530.0f, 495.0f, 45.0f);
            if (FirstTrickBox != null)
            {
                FirstTrickBox.Enable(true);
                FirstTrickBox.MWin_SetParentWindow("Main");

                FirstTrickBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickBox.SetScaleText(1.0f, 1.0f);
                FirstTrickBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickInfo
            FirstTrickInfoButton = w.GetButtons().AddButton("FirstTrickInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?",
                530.0f, 530.0f, 65.0f, 45.0f);
            if (FirstTrickInfoButton != null)
            {
                FirstTrickInfoButton.Enable(true);
                FirstTrickInfoButton.MWin_SetParentWindow("Main");

                FirstTrickInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickInfoButton.SetScaleText(1.0f, 1.0f);
                FirstTrickInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterButton
            GameStarterBox = w.GetButtons().AddButton("GameStarter", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 20.0f, 610.0f, 495.0f, 45.0f);
            // The Game Starter box is Dash kind with "Row 1", matching the desktop layout. It
            // covers y 610 to 655, and its label sits at 590 to 610.
            if (GameStarterBox != null)
            {
                GameStarterBox.Enable(true);
                GameStarterBox.MWin_SetParentWindow("Main");

                GameStarterBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterBox.SetScaleText(1.0f, 1.0f);
                GameStarterBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterInfo
            GameStarterInfoButton = w.GetButtons().AddButton("GameStarterInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?",
                530.0f, 610.0f, 65.0f, 45.0f);
            if (GameStarterInfoButton != null)
            {
                GameStarterInfoButton.Enable(true);
                GameStarterInfoButton.MWin_SetParentWindow("Main");

                GameStarterInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterInfoButton.SetScaleText(1.0f, 1.0f);
                GameStarterInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingButton
            PassingBox = w.GetButtons().AddButton("Passing", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "Row 1", 20.0f, 690.0f, 495.0f, 45.0f);
            // The Passing box again starts with "Row 1" while being Star kind, as in every layout.
            if (PassingBox != null)
            {
                PassingBox.Enable(true);
                PassingBox.MWin_SetParentWindow("Main");

                PassingBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingBox.SetScaleText(1.0f, 1.0f);
                PassingBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingInfo
            PassingInfoButton = w.GetButtons().AddButton("PassingInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 530.0f,
                690.0f, 65.0f, 45.0f);
            if (PassingInfoButton != null)
            {
                PassingInfoButton.Enable(true);
                PassingInfoButton.MWin_SetParentWindow("Main");

                PassingInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingInfoButton.SetScaleText(1.0f, 1.0f);
                PassingInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonButton
            ShootMoonBox = w.GetButtons().AddButton("ShootMoon", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 20.0f, 770.0f, 495.0f, 45.0f);
            if (ShootMoonBox != null)
            {
                ShootMoonBox.Enable(true);
                ShootMoonBox.MWin_SetParentWindow("Main");

                ShootMoonBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonBox.SetScaleText(1.0f, 1.0f);
                ShootMoonBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonInfo
            ShootMoonInfoButton = w.GetButtons().AddButton("ShootMoonInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 530.0f,
                770.0f, 65.0f, 45.0f);
            if (ShootMoonInfoButton != null)
            {
                ShootMoonInfoButton.Enable(true);
                ShootMoonInfoButton.MWin_SetParentWindow("Main");

                ShootMoonInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonInfoButton.SetScaleText(1.0f, 1.0f);
                ShootMoonInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Change
            ChangeButton = w.GetButtons().AddButton("Change", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 520.0f, 390.0f, 150.0f, 25.0f);
            // Change is the default and sticky in this layout, at (520, 390) with size 150 by 25.
            // The phone landscape layout uses the same x and y for Change but a width of 120, and
            // the same rectangle for Back.
            if (ChangeButton != null)
            {
                ChangeButton.SetDefault(true);
                ChangeButton.MWin_SetParentWindow("Main");

                ChangeButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ChangeButton.SetScaleText(1.0f, 1.0f);
                ChangeButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                ChangeButton.SetSticky();
            }
            else
                success = false;

            //back
            BackButton = w.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 290.0f, 360.0f, 100.0f, 35.0f);
            // Back uses the rectangle (290, 360, 100, 35) in both phone layouts. Both phone
            // layouts place it at a y value that falls within the span of the stacked rule rows.
            if (BackButton != null)
            {
                BackButton.MWin_SetParentWindow("Main");

                BackButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BackButton.SetScaleText(1.0f, 1.0f);
                BackButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetSticky();
            }
            else
                success = false;

            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Utility to create the main window for the rules screen
        /// </summary>
        /// <param name="collection">the collection to add the window to</param>
        /// <returns></returns>
        public Window CreatePhoneLandscapeWindow(WindowWorkspace collection)
        {
            // The options differ from the phone portrait window only in f_height 55 and a standard
            // height of 425.
            MainWindow = null;
            Window.WindowOptions winData = new Window.WindowOptions()
            {
                e_windowType = Window.WindowAnchor2.Standard,
                f_width = 0.0f,
                f_height = 55.0f,
                f_standardW = 640.0f,
                f_standardH = 425.0f,
                e_standardRegistration = Window.WindowAnchor.Top,
                b_register = true,
                b_allowTouch = true,
                b_allowStackDisable = true,
                s_texOpenButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texCloseButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texLogoBlank = "MWIN_TEXBUT_DEFAULT",
                s_logoButtonName = "MWIN_TEXBUT_NONE",
                s_parent = "Main",
                s_title = "Game Rules",
                s_winCloseMapping = "Back",
                s_winOpenMapping = "Change",
                s_helpScreenName = null,
                s_helpTitle = null,
                s_helpText = null
            };
            // The collection's layout is set to PhoneLandscape before AddWindow, so the window is
            // created under that layout.
            collection.SetLayout(DisplayProfile.Layout.PhoneLandscape);
            MainWindow = collection.AddWindow("MainWin", in winData);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetTopLegacyColor(0.0f, 0.0f, 0.0f, 0.8f);
            MainWindow.SetBottomLegacyColor(1.0f, 1.0f);
            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            // This layout uses the largest y offset of the five windows, 535.
            MainWindow.SetPosition(0.0f, 535.0f);

            if (!BuildPhoneLandscapeControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // DeviceInfo is read without a null check, so the window has to be bound before this
            // layout is built.
            if (DeviceInfo.prefs.useTutorial)
            {
                MainWindow.SetBlinkState(true, false);
            }

            MainWindow.MWin_SetParentWindow(this);
            return MainWindow;
        }

        /// <summary>
        /// Utility to create the controls for the main rules window.
        /// </summary>
        /// <param name="w">the window to add the controls to</param>
        /// <returns></returns>
        public bool BuildPhoneLandscapeControls(Window w)
        {
            // Clearing all fields first keeps handles from a previous layout from surviving a
            // failed or partial landscape build.
            BackgroundPanel = null;
            TestButton = null;
            GameLengthLabel = null;
            GameLengthBox = null;
            GameLengthInfoButton = null;
            VarLabel = null;
            VarBox = null;
            VarInfoButton = null;
            VarBackground = null;
            PipValuesLabel = null;
            BreakHeartsLabel = null;
            QSBreaksLabel = null;
            BonusCardLabel = null;
            FirstTrickLabel = null;
            GameStarterLabel = null;
            PassingLabel = null;
            ShootMoonLabel = null;
            PipValuesBox = null;
            PipValuesInfoButton = null;
            BreakHeartsBox = null;
            BreakHeartsInfoButton = null;
            QSBreaksBox = null;
            QSBreaksInfoButton = null;
            BonusCardBox = null;
            BonusCardInfoButton = null;
            FirstTrickBox = null;
            FirstTrickInfoButton = null;
            GameStarterBox = null;
            GameStarterInfoButton = null;
            PassingBox = null;
            PassingInfoButton = null;
            ShootMoonBox = null;
            ShootMoonInfoButton = null;
            ChangeButton = null;
            BackButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // The controls here use the stacked arrangement of phone portrait, with wider spacing:
            // labels are 30 high and boxes 50 high.
            bool success = true;

            //background
            BackgroundPanel = w.GetButtons().AddButton("BgDesktop", Button.ButtonKind.Space, "Black", "",
                305.0f, 0.0f, 40.0f, 20.0f);
            // Here the panel is a 40 by 20 control at (305, 0) with texture "Black". It is the
            // only layout that gives this panel legacy colors (0, 0, 0, 0.7) and text scale (0.7,
            // 0.6); the other four use (1, 1, 1, 0.7) and (1.1, 1.2).
            if (BackgroundPanel != null)
            {
                BackgroundPanel.MWin_SetParentWindow("Main");

                BackgroundPanel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.7f);
                BackgroundPanel.SetScaleText(0.7f, 0.6f);
                BackgroundPanel.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                BackgroundPanel.SetSticky();
            }
            else
                success = false;

            //test button
            TestButton = w.GetButtons().AddButton("Test", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Test", 45.0f, 90.0f, 120.0f, 50.0f);
            // Test is a 120 by 50 control at (45, 90), enabled and not the default. It uses legacy
            // colors (0, 0, 0, 0.8), as in phone portrait.
            if (TestButton != null)
            {
                TestButton.Enable(true);
                TestButton.MWin_SetParentWindow("Main");

                TestButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                TestButton.SetScaleText(1.0f, 1.0f);
                TestButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                TestButton.SetInstExTrans(1.0f, 1.0f, 1.0f, 0.4311108f);
            }
            else
                success = false;

            //Game Length Text
            GameLengthLabel = w.GetButtons().AddButton("GameLengthText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Length", 40.0f, 15.0f, 240.0f, 30.0f);
            // The Game Length label covers y 15 to 45, and the box and info button start right at
            // 45 with height 50, ending at 95.
            if (GameLengthLabel != null)
            {
                GameLengthLabel.MWin_SetParentWindow("Main");

                GameLengthLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthLabel.SetScaleText(1.0f, 1.0f);
                GameLengthLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Game Length Button
            GameLengthBox = w.GetButtons().AddButton("GameLength", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 40.0f, 45.0f, 485.0f, 50.0f);
            // The box covers x 40 to 525 and the info button 540 to 590. Both 50-high controls
            // line up at y 45.
            if (GameLengthBox != null)
            {
                GameLengthBox.Enable(true);
                GameLengthBox.MWin_SetParentWindow("Main");

                GameLengthBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthBox.SetScaleText(1.0f, 1.0f);
                GameLengthBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Length Info Button
            GameLengthInfoButton = w.GetButtons().AddButton("GameLengthInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 540.0f, 45.0f, 50.0f, 50.0f);
            if (GameLengthInfoButton != null)
            {
                GameLengthInfoButton.Enable(true);
                GameLengthInfoButton.MWin_SetParentWindow("Main");

                GameLengthInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthInfoButton.SetScaleText(1.0f, 1.0f);
                GameLengthInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Text
            VarLabel = w.GetButtons().AddButton("VarText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Variation", 40.0f, 115.0f, 245.0f, 30.0f);
            if (VarLabel != null)
            {
                VarLabel.MWin_SetParentWindow("Main");

                VarLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarLabel.SetScaleText(1.0f, 1.0f);
                VarLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Game Variation Button
            VarBox = w.GetButtons().AddButton("Var", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 40.0f, 145.0f, 485.0f, 50.0f);
            // The Variation row has its label at y 115 to 145 and its box and info button at 145
            // to 195, 20 below the Game Length box.
            if (VarBox != null)
            {
                VarBox.Enable(true);
                VarBox.MWin_SetParentWindow("Main");

                VarBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBox.SetScaleText(1.0f, 1.0f);
                VarBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Info Button
            VarInfoButton = w.GetButtons().AddButton("VarInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 540.0f, 145.0f, 50.0f, 50.0f);
            if (VarInfoButton != null)
            {
                VarInfoButton.Enable(true);
                VarInfoButton.MWin_SetParentWindow("Main");

                VarInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarInfoButton.SetScaleText(1.0f, 1.0f);
                VarInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Background
            VarBackground = w.GetButtons().AddButton("VarBg", Button.ButtonKind.Space, "Back3", "", 40.0f, 210.0f, 550.0f, 740.0f);
            // This background spans x 40 to 590 and y 210 to 950. The rule rows run from the first
            // label at 225 to the last box's bottom at 890 + 50 = 940. Unlike the other four
            // layouts, it is centre-aligned rather than aligned None.
            if (VarBackground != null)
            {
                VarBackground.MWin_SetParentWindow("Main");

                VarBackground.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBackground.SetScaleText(1.0f, 1.0f);
                VarBackground.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Pip Values Text
            PipValuesLabel = w.GetButtons().AddButton("PipValuesText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Penalty Points", 60.0f, 225.0f, 440.0f, 30.0f);
            // Rule labels sit at x 60, width 440, at y 225, 315, 405, 495, 585, 675, 770 and 860.
            // Each box sits 30 below its label, except Game Starter, whose box at 710 is 35 below
            // its label at 675.
            if (PipValuesLabel != null)
            {
                PipValuesLabel.MWin_SetParentWindow("Main");

                PipValuesLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesLabel.SetScaleText(1.0f, 1.0f);
                PipValuesLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Break Hearts Text
            BreakHeartsLabel = w.GetButtons().AddButton("BreakHeartsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Hearts Must Be Broken", 60.0f, 315.0f, 440.0f, 30.0f);
            if (BreakHeartsLabel != null)
            {
                BreakHeartsLabel.MWin_SetParentWindow("Main");

                BreakHeartsLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsLabel.SetScaleText(1.0f, 1.0f);
                BreakHeartsLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //QS Breaks Text
            QSBreaksLabel = w.GetButtons().AddButton("QSBreaksText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Queen of Spades Brakes Hearts", 60.0f, 405.0f, 440.0f, 30.0f);
            if (QSBreaksLabel != null)
            {
                QSBreaksLabel.MWin_SetParentWindow("Main");

                QSBreaksLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksLabel.SetScaleText(1.0f, 1.0f);
                QSBreaksLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Bonus Card Text
            BonusCardLabel = w.GetButtons().AddButton("BonusCardText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Bonus Card", 60.0f, 495.0f, 440.0f, 30.0f);
            if (BonusCardLabel != null)
            {
                BonusCardLabel.MWin_SetParentWindow("Main");

                BonusCardLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardLabel.SetScaleText(1.0f, 1.0f);
                BonusCardLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //FirstTrickText
            FirstTrickLabel = w.GetButtons().AddButton("FirstTrickText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Can Play Point Card in First Trick", 60.0f, 585.0f, 440.0f, 30.0f);
            if (FirstTrickLabel != null)
            {
                FirstTrickLabel.MWin_SetParentWindow("Main");

                FirstTrickLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickLabel.SetScaleText(1.0f, 1.0f);
                FirstTrickLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //GameStarterText
            GameStarterLabel = w.GetButtons().AddButton("GameStarterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Starter", 60.0f, 675.0f, 440.0f, 30.0f);
            // The Game Starter label covers 675 to 705, and its box starts at 710, leaving a 5
            // gap. Every other row has no gap here, because each box starts exactly where its
            // label ends.
            if (GameStarterLabel != null)
            {
                GameStarterLabel.MWin_SetParentWindow("Main");

                GameStarterLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterLabel.SetScaleText(1.0f, 1.0f);
                GameStarterLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //PassingText
            PassingLabel = w.GetButtons().AddButton("PassingText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Passing", 60.0f,
                770.0f, 440.0f, 30.0f);
            // The Passing label starts 95 below Game Starter's, not 90. That keeps the rows after
            // it aligned with the 5 extra used by the Game Starter box.
            if (PassingLabel != null)
            {
                PassingLabel.MWin_SetParentWindow("Main");

                PassingLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingLabel.SetScaleText(1.0f, 1.0f);
                PassingLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //ShootMoonText
            ShootMoonLabel = w.GetButtons().AddButton("ShootMoonText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shoot the Moon", 60.0f,
                860.0f, 440.0f, 30.0f);
            if (ShootMoonLabel != null)
            {
                ShootMoonLabel.MWin_SetParentWindow("Main");

                ShootMoonLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonLabel.SetScaleText(1.0f, 1.0f);
                ShootMoonLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Pip Values Button
            PipValuesBox = w.GetButtons().AddButton("PipValues", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 60.0f, 255.0f, 440.0f, 50.0f);
            // Rule boxes cover x 60 to 500 and info buttons 525 to 575. Both are narrower than the
            // Game Length and Variation pair, which runs from 40 to 590.
            if (PipValuesBox != null)
            {
                PipValuesBox.Enable(true);
                PipValuesBox.MWin_SetParentWindow("Main");

                PipValuesBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesBox.SetScaleText(1.0f, 1.0f);
                PipValuesBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Pip Values Info Button
            PipValuesInfoButton = w.GetButtons().AddButton("PipValuesInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 525.0f, 255.0f, 50.0f, 50.0f);
            if (PipValuesInfoButton != null)
            {
                PipValuesInfoButton.Enable(true);
                PipValuesInfoButton.MWin_SetParentWindow("Main");

                PipValuesInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesInfoButton.SetScaleText(1.0f, 1.0f);
                PipValuesInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Button
            BreakHeartsBox = w.GetButtons().AddButton("BreakHearts", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 60.0f, 345.0f, 440.0f, 50.0f);
            if (BreakHeartsBox != null)
            {
                BreakHeartsBox.Enable(true);
                BreakHeartsBox.MWin_SetParentWindow("Main");

                BreakHeartsBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsBox.SetScaleText(1.0f, 1.0f);
                BreakHeartsBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Info Button
            BreakHeartsInfoButton = w.GetButtons().AddButton("BreakHeartsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?",
                525.0f, 345.0f, 50.0f, 50.0f);
            if (BreakHeartsInfoButton != null)
            {
                BreakHeartsInfoButton.Enable(true);
                BreakHeartsInfoButton.MWin_SetParentWindow("Main");

                BreakHeartsInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsInfoButton.SetScaleText(1.0f, 1.0f);
                BreakHeartsInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Button
            QSBreaksBox = w.GetButtons().AddButton("QSBreaks", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 60.0f, 435.0f, 440.0f, 50.0f);
            if (QSBreaksBox != null)
            {
                QSBreaksBox.Enable(true);
                QSBreaksBox.MWin_SetParentWindow("Main");

                QSBreaksBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksBox.SetScaleText(1.0f, 1.0f);
                QSBreaksBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Info Button
            QSBreaksInfoButton = w.GetButtons().AddButton("QSBreaksInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 525.0f, 435.0f, 50.0f,
                50.0f);
            if (QSBreaksInfoButton != null)
            {
                QSBreaksInfoButton.Enable(true);
                QSBreaksInfoButton.MWin_SetParentWindow("Main");

                QSBreaksInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksInfoButton.SetScaleText(1.0f, 1.0f);
                QSBreaksInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Button
            BonusCardBox = w.GetButtons().AddButton("BonusCard", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 60.0f, 525.0f,
                440.0f, 50.0f);
            if (BonusCardBox != null)
            {
                BonusCardBox.Enable(true);
                BonusCardBox.MWin_SetParentWindow("Main");

                BonusCardBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardBox.SetScaleText(1.0f, 1.0f);
                BonusCardBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Info Button
            BonusCardInfoButton = w.GetButtons().AddButton("BonusCardInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 525.0f,
                525.0f, 50.0f, 50.0f);
            if (BonusCardInfoButton != null)
            {
                BonusCardInfoButton.Enable(true);
                BonusCardInfoButton.MWin_SetParentWindow("Main");

                BonusCardInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardInfoButton.SetScaleText(1.0f, 1.0f);
                BonusCardInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickButton
            FirstTrickBox = w.GetButtons().AddButton("FirstTrick", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                60.0f, 615.0f, 440.0f, 50.0f);
            if (FirstTrickBox != null)
            {
                FirstTrickBox.Enable(true);
                FirstTrickBox.MWin_SetParentWindow("Main");

                FirstTrickBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickBox.SetScaleText(1.0f, 1.0f);
                FirstTrickBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickInfo
            FirstTrickInfoButton = w.GetButtons().AddButton("FirstTrickInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?",
                525.0f, 615.0f, 50.0f, 50.0f);
            if (FirstTrickInfoButton != null)
            {
                FirstTrickInfoButton.Enable(true);
                FirstTrickInfoButton.MWin_SetParentWindow("Main");

                FirstTrickInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickInfoButton.SetScaleText(1.0f, 1.0f);
                FirstTrickInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterButton
            GameStarterBox = w.GetButtons().AddButton("GameStarter", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 60.0f,
                710.0f, 440.0f, 50.0f);
            // The Game Starter box is Dash kind with "Row 1" at y 710 to 760, 5 lower than the
            // 30-below pattern would put it.
            if (GameStarterBox != null)
            {
                GameStarterBox.Enable(true);
                GameStarterBox.MWin_SetParentWindow("Main");

                GameStarterBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterBox.SetScaleText(1.0f, 1.0f);
                GameStarterBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterInfo
            GameStarterInfoButton = w.GetButtons().AddButton("GameStarterInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 525.0f,
                710.0f, 50.0f, 50.0f);
            if (GameStarterInfoButton != null)
            {
                GameStarterInfoButton.Enable(true);
                GameStarterInfoButton.MWin_SetParentWindow("Main");

                GameStarterInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterInfoButton.SetScaleText(1.0f, 1.0f);
                GameStarterInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingButton
            PassingBox = w.GetButtons().AddButton("Passing", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "Row 1", 60.0f, 800.0f, 440.0f, 50.0f);
            // The Passing box is Star kind with starting text "Row 1", at y 800 to 850, 30 below
            // its label at 770.
            if (PassingBox != null)
            {
                PassingBox.Enable(true);
                PassingBox.MWin_SetParentWindow("Main");

                PassingBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingBox.SetScaleText(1.0f, 1.0f);
                PassingBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingInfo
            PassingInfoButton = w.GetButtons().AddButton("PassingInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 525.0f,
                800.0f, 50.0f, 50.0f);
            if (PassingInfoButton != null)
            {
                PassingInfoButton.Enable(true);
                PassingInfoButton.MWin_SetParentWindow("Main");

                PassingInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingInfoButton.SetScaleText(1.0f, 1.0f);
                PassingInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonButton
            ShootMoonBox = w.GetButtons().AddButton("ShootMoon", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 60.0f, 890.0f, 440.0f, 50.0f);
            // The last box, at y 890 to 940, is the lowest control, 10 above the variation
            // background's bottom edge at 950.
            if (ShootMoonBox != null)
            {
                ShootMoonBox.Enable(true);
                ShootMoonBox.MWin_SetParentWindow("Main");

                ShootMoonBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonBox.SetScaleText(1.0f, 1.0f);
                ShootMoonBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonInfo
            ShootMoonInfoButton = w.GetButtons().AddButton("ShootMoonInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 525.0f,
                890.0f, 50.0f, 50.0f);
            if (ShootMoonInfoButton != null)
            {
                ShootMoonInfoButton.Enable(true);
                ShootMoonInfoButton.MWin_SetParentWindow("Main");

                ShootMoonInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonInfoButton.SetScaleText(1.0f, 1.0f);
                ShootMoonInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Change
            ChangeButton = w.GetButtons().AddButton("Change", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 520.0f, 390.0f, 120.0f, 25.0f);
            // Change is the default and sticky, at (520, 390) with width 120, so it covers x 520
            // to 640; phone portrait gives it width 150.
            if (ChangeButton != null)
            {
                ChangeButton.SetDefault(true);
                ChangeButton.MWin_SetParentWindow("Main");

                ChangeButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ChangeButton.SetScaleText(1.0f, 1.0f);
                ChangeButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                ChangeButton.SetSticky();
            }
            else
                success = false;

            //back
            BackButton = w.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 290.0f, 360.0f, 100.0f, 35.0f);
            // Back keeps the same rectangle as in phone portrait and is made sticky, as in every
            // layout except desktop.
            if (BackButton != null)
            {
                BackButton.MWin_SetParentWindow("Main");

                BackButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BackButton.SetScaleText(1.0f, 1.0f);
                BackButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetSticky();
            }
            else
                success = false;

            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Utility to create the main window for the rules screen
        /// </summary>
        /// <param name="collection">the collection to add the window to</param>
        /// <returns></returns>
        public Window CreateTabletPortraitWindow(WindowWorkspace collection)
        {
            // The options differ from the others only in f_height 35 and a standard height of 445.
            MainWindow = null;
            Window.WindowOptions winData = new Window.WindowOptions()
            {
                e_windowType = Window.WindowAnchor2.Standard,
                f_width = 0.0f,
                f_height = 35.0f,
                f_standardW = 640.0f,
                f_standardH = 445.0f,
                e_standardRegistration = Window.WindowAnchor.Top,
                b_register = true,
                b_allowTouch = true,
                b_allowStackDisable = true,
                s_texOpenButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texCloseButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texLogoBlank = "MWIN_TEXBUT_DEFAULT",
                s_logoButtonName = "MWIN_TEXBUT_NONE",
                s_parent = "Main",
                s_title = "Game Rules",
                s_winCloseMapping = "Back",
                s_winOpenMapping = "Change",
                s_helpScreenName = null,
                s_helpTitle = null,
                s_helpText = null
            };
            collection.SetLayout(DisplayProfile.Layout.TabletPortrait);
            MainWindow = collection.AddWindow("MainWin", in winData);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetTopLegacyColor(0.0f, 0.0f, 0.0f, 0.8f);
            MainWindow.SetBottomLegacyColor(1.0f, 1.0f);
            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            // Tablet windows sit at (0, 0), like the desktop window.
            MainWindow.SetPosition(0.0f, 0.0f);

            if (!BuildTabletPortraitControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // DeviceInfo is read without a null check, so the window has to be bound before this
            // layout is built.
            if (DeviceInfo.prefs.useTutorial)
            {
                MainWindow.SetBlinkState(true, false);
            }

            MainWindow.MWin_SetParentWindow(this);
            return MainWindow;
        }

        /// <summary>
        /// Utility to create the controls for the main rules window.
        /// </summary>
        /// <param name="w">the window to add the controls to</param>
        /// <returns></returns>
        public bool BuildTabletPortraitControls(Window w)
        {
            // Every field is cleared so that handles from an earlier build of another layout
            // cannot outlive this one.
            BackgroundPanel = null;
            TestButton = null;
            GameLengthLabel = null;
            GameLengthBox = null;
            GameLengthInfoButton = null;
            VarLabel = null;
            VarBox = null;
            VarInfoButton = null;
            VarBackground = null;
            PipValuesLabel = null;
            BreakHeartsLabel = null;
            QSBreaksLabel = null;
            BonusCardLabel = null;
            FirstTrickLabel = null;
            GameStarterLabel = null;
            PassingLabel = null;
            ShootMoonLabel = null;
            PipValuesBox = null;
            PipValuesInfoButton = null;
            BreakHeartsBox = null;
            BreakHeartsInfoButton = null;
            QSBreaksBox = null;
            QSBreaksInfoButton = null;
            BonusCardBox = null;
            BonusCardInfoButton = null;
            FirstTrickBox = null;
            FirstTrickInfoButton = null;
            GameStarterBox = null;
            GameStarterInfoButton = null;
            PassingBox = null;
            PassingInfoButton = null;
            ShootMoonBox = null;
            ShootMoonInfoButton = null;
            ChangeButton = null;
            BackButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool success = true;

            //background
            BackgroundPanel = w.GetButtons().AddButton("BgDesktop", Button.ButtonKind.Space, "Back1", "", 5.0f, 5.0f, 75.0f, 25.0f);
            // The panel is a 75 by 25 control at (5, 5) with texture "Back1", sticky as in the
            // phone layouts.
            if (BackgroundPanel != null)
            {
                BackgroundPanel.MWin_SetParentWindow("Main");

                BackgroundPanel.SetLegacyColors(1.0f, 1.0f, 1.0f, 0.7f);
                BackgroundPanel.SetScaleText(1.1f, 1.2f);
                BackgroundPanel.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                BackgroundPanel.SetSticky();
            }
            else
                success = false;

            //test button
            TestButton = w.GetButtons().AddButton("Test", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Test", 15.0f, 405.0f, 100.0f, 30.0f);
            // Test is 100 by 30 at (15, 405) and enabled. It uses legacy colors (1, 1, 1, 1), like
            // desktop, and its SetInstExTrans fourth value is 0.75.
            if (TestButton != null)
            {
                TestButton.Enable(true);
                TestButton.MWin_SetParentWindow("Main");

                TestButton.SetLegacyColors(1.0f, 1.0f, 1.0f, 1.0f);
                TestButton.SetScaleText(1.0f, 1.0f);
                TestButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                TestButton.SetInstExTrans(1.0f, 1.0f, 1.0f, 0.75f);
            }
            else
                success = false;

            //Game Length Text
            GameLengthLabel = w.GetButtons().AddButton("GameLengthText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Length", 15.0f, 10.0f, 145.0f, 30.0f);
            // Tablet layouts go back to side-by-side rows with right-aligned labels. They also
            // call Enable(true) on the labels, which neither the desktop nor the phone layouts do.
            // The Game Length label covers x 15 to 160, the box 160 to 560 and the info button 570
            // to 615, all at y 10 to 40.
            if (GameLengthLabel != null)
            {
                GameLengthLabel.Enable(true);
                GameLengthLabel.MWin_SetParentWindow("Main");

                GameLengthLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthLabel.SetScaleText(1.0f, 1.0f);
                GameLengthLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Game Length Button
            GameLengthBox = w.GetButtons().AddButton("GameLength", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 160.0f, 10.0f, 400.0f, 30.0f);
            if (GameLengthBox != null)
            {
                GameLengthBox.Enable(true);
                GameLengthBox.MWin_SetParentWindow("Main");

                GameLengthBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthBox.SetScaleText(1.0f, 1.0f);
                GameLengthBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Length Info Button
            GameLengthInfoButton = w.GetButtons().AddButton("GameLengthInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f, 10.0f, 45.0f, 30.0f);
            if (GameLengthInfoButton != null)
            {
                GameLengthInfoButton.Enable(true);
                GameLengthInfoButton.MWin_SetParentWindow("Main");

                GameLengthInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthInfoButton.SetScaleText(1.0f, 1.0f);
                GameLengthInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Text
            VarLabel = w.GetButtons().AddButton("VarText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Variation", 15.0f, 60.0f, 145.0f, 30.0f);
            if (VarLabel != null)
            {
                VarLabel.Enable(true);
                VarLabel.MWin_SetParentWindow("Main");

                VarLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarLabel.SetScaleText(1.0f, 1.0f);
                VarLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Game Variation Button
            VarBox = w.GetButtons().AddButton("Var", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 160.0f, 60.0f, 400.0f, 30.0f);
            // The Variation row is at y 60 to 90, 20 below the Game Length row, and uses the same
            // three x ranges.
            if (VarBox != null)
            {
                VarBox.Enable(true);
                VarBox.MWin_SetParentWindow("Main");

                VarBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBox.SetScaleText(1.0f, 1.0f);
                VarBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Info Button
            VarInfoButton = w.GetButtons().AddButton("VarInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f, 60.0f, 45.0f, 30.0f);
            if (VarInfoButton != null)
            {
                VarInfoButton.Enable(true);
                VarInfoButton.MWin_SetParentWindow("Main");

                VarInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarInfoButton.SetScaleText(1.0f, 1.0f);
                VarInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Background
            VarBackground = w.GetButtons().AddButton("VarBg", Button.ButtonKind.Space, "Back3", "", 10.0f, 100.0f, 620.0f, 295.0f);
            // This background spans x 10 to 630 and y 100 to 395. The rule rows run from 110 to
            // the last row's bottom at 355 + 30 = 385, 10 inside each end.
            if (VarBackground != null)
            {
                VarBackground.MWin_SetParentWindow("Main");

                VarBackground.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBackground.SetScaleText(1.0f, 1.0f);
                VarBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Pip Values Text
            PipValuesLabel = w.GetButtons().AddButton("PipValuesText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Penalty Points", 15.0f, 110.0f, 270.0f, 30.0f);
            // Rule labels are 270 wide from x 15 and step by 35 from y 110 to 355, with height 30.
            // Each row therefore has a 5 gap before the next.
            if (PipValuesLabel != null)
            {
                PipValuesLabel.Enable(true);
                PipValuesLabel.MWin_SetParentWindow("Main");

                PipValuesLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesLabel.SetScaleText(1.0f, 1.0f);
                PipValuesLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Break Hearts Text
            BreakHeartsLabel = w.GetButtons().AddButton("BreakHeartsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Hearts Must Be Broken", 15.0f, 145.0f, 270.0f, 30.0f);
            if (BreakHeartsLabel != null)
            {
                BreakHeartsLabel.Enable(true);
                BreakHeartsLabel.MWin_SetParentWindow("Main");

                BreakHeartsLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsLabel.SetScaleText(1.0f, 1.0f);
                BreakHeartsLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //QS Breaks Text
            QSBreaksLabel = w.GetButtons().AddButton("QSBreaksText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Queen of Spades Brakes Hearts", 15.0f, 180.0f, 270.0f, 30.0f);
            if (QSBreaksLabel != null)
            {
                QSBreaksLabel.Enable(true);
                QSBreaksLabel.MWin_SetParentWindow("Main");

                QSBreaksLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksLabel.SetScaleText(1.0f, 1.0f);
                QSBreaksLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Bonus Card Text
            BonusCardLabel = w.GetButtons().AddButton("BonusCardText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Bonus Card", 15.0f, 215.0f, 270.0f, 30.0f);
            if (BonusCardLabel != null)
            {
                BonusCardLabel.Enable(true);
                BonusCardLabel.MWin_SetParentWindow("Main");

                BonusCardLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardLabel.SetScaleText(1.0f, 1.0f);
                BonusCardLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //FirstTrickText
            FirstTrickLabel = w.GetButtons().AddButton("FirstTrickText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Can Play Point Card in First Trick", 15.0f, 250.0f, 270.0f, 30.0f);
            if (FirstTrickLabel != null)
            {
                FirstTrickLabel.Enable(true);
                FirstTrickLabel.MWin_SetParentWindow("Main");

                FirstTrickLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickLabel.SetScaleText(1.0f, 1.0f);
                FirstTrickLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //GameStarterText
            GameStarterLabel = w.GetButtons().AddButton("GameStarterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Starter", 15.0f, 285.0f, 270.0f, 30.0f);
            if (GameStarterLabel != null)
            {
                GameStarterLabel.Enable(true);
                GameStarterLabel.MWin_SetParentWindow("Main");

                GameStarterLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterLabel.SetScaleText(1.0f, 1.0f);
                GameStarterLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //PassingText
            PassingLabel = w.GetButtons().AddButton("PassingText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Passing", 15.0f,
                320.0f, 270.0f, 30.0f);
            if (PassingLabel != null)
            {
                PassingLabel.Enable(true);
                PassingLabel.MWin_SetParentWindow("Main");

                PassingLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingLabel.SetScaleText(1.0f, 1.0f);
                PassingLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //ShootMoonText
            ShootMoonLabel = w.GetButtons().AddButton("ShootMoonText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shoot the Moon", 15.0f,
                355.0f, 270.0f, 30.0f);
            if (ShootMoonLabel != null)
            {
                ShootMoonLabel.Enable(true);
                ShootMoonLabel.MWin_SetParentWindow("Main");

                ShootMoonLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonLabel.SetScaleText(1.0f, 1.0f);
                ShootMoonLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Pip Values Button
            PipValuesBox = w.GetButtons().AddButton("PipValues", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 285.0f, 110.0f, 275.0f, 30.0f);
            // Rule boxes cover x 285 to 560, starting right where the labels end at 15 + 270 =
            // 285. Info buttons cover 570 to 615.
            if (PipValuesBox != null)
            {
                PipValuesBox.Enable(true);
                PipValuesBox.MWin_SetParentWindow("Main");

                PipValuesBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesBox.SetScaleText(1.0f, 1.0f);
                PipValuesBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Pip Values Info Button
            PipValuesInfoButton = w.GetButtons().AddButton("PipValuesInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f, 110.0f, 45.0f, 30.0f);
            if (PipValuesInfoButton != null)
            {
                PipValuesInfoButton.Enable(true);
                PipValuesInfoButton.MWin_SetParentWindow("Main");

                PipValuesInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesInfoButton.SetScaleText(1.0f, 1.0f);
                PipValuesInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Button
            BreakHeartsBox = w.GetButtons().AddButton("BreakHearts", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 285.0f, 145.0f, 275.0f, 30.0f);
            if (BreakHeartsBox != null)
            {
                BreakHeartsBox.Enable(true);
                BreakHeartsBox.MWin_SetParentWindow("Main");

                BreakHeartsBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsBox.SetScaleText(1.0f, 1.0f);
                BreakHeartsBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Info Button
            BreakHeartsInfoButton = w.GetButtons().AddButton("BreakHeartsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f, 145.0f, 45.0f, 30.0f);
            if (BreakHeartsInfoButton != null)
            {
                BreakHeartsInfoButton.Enable(true);
                BreakHeartsInfoButton.MWin_SetParentWindow("Main");

                BreakHeartsInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsInfoButton.SetScaleText(1.0f, 1.0f);
                BreakHeartsInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Button
            QSBreaksBox = w.GetButtons().AddButton("QSBreaks", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 285.0f, 180.0f, 275.0f, 30.0f);
            if (QSBreaksBox != null)
            {
                QSBreaksBox.Enable(true);
                QSBreaksBox.MWin_SetParentWindow("Main");

                QSBreaksBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksBox.SetScaleText(1.0f, 1.0f);
                QSBreaksBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Info Button
            QSBreaksInfoButton = w.GetButtons().AddButton("QSBreaksInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f, 180.0f, 45.0f, 30.0f);
            if (QSBreaksInfoButton != null)
            {
                QSBreaksInfoButton.Enable(true);
                QSBreaksInfoButton.MWin_SetParentWindow("Main");

                QSBreaksInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksInfoButton.SetScaleText(1.0f, 1.0f);
                QSBreaksInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Button
            BonusCardBox = w.GetButtons().AddButton("BonusCard", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 285.0f, 215.0f, 275.0f, 30.0f);
            if (BonusCardBox != null)
            {
                BonusCardBox.Enable(true);
                BonusCardBox.MWin_SetParentWindow("Main");

                BonusCardBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardBox.SetScaleText(1.0f, 1.0f);
                BonusCardBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Info Button
            BonusCardInfoButton = w.GetButtons().AddButton("BonusCardInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f, 215.0f, 45.0f, 30.0f);
            if (BonusCardInfoButton != null)
            {
                BonusCardInfoButton.Enable(true);
                BonusCardInfoButton.MWin_SetParentWindow("Main");

                BonusCardInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardInfoButton.SetScaleText(1.0f, 1.0f);
                BonusCardInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickButton
            FirstTrickBox = w.GetButtons().AddButton("FirstTrick", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                285.0f, 250.0f, 275.0f, 30.0f);
            if (FirstTrickBox != null)
            {
                FirstTrickBox.Enable(true);
                FirstTrickBox.MWin_SetParentWindow("Main");

                FirstTrickBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickBox.SetScaleText(1.0f, 1.0f);
                FirstTrickBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickInfo
            FirstTrickInfoButton = w.GetButtons().AddButton("FirstTrickInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?",
                570.0f, 250.0f, 45.0f, 30.0f);
            if (FirstTrickInfoButton != null)
            {
                FirstTrickInfoButton.Enable(true);
                FirstTrickInfoButton.MWin_SetParentWindow("Main");

                FirstTrickInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickInfoButton.SetScaleText(1.0f, 1.0f);
                FirstTrickInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterButton
            GameStarterBox = w.GetButtons().AddButton("GameStarter", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 285.0f,
                285.0f, 275.0f, 30.0f);
            // The Game Starter box is Dash kind with "Row 1" at y 285, the sixth of the 35-step
            // rows.
            if (GameStarterBox != null)
            {
                GameStarterBox.Enable(true);
                GameStarterBox.MWin_SetParentWindow("Main");

                GameStarterBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterBox.SetScaleText(1.0f, 1.0f);
                GameStarterBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterInfo
            GameStarterInfoButton = w.GetButtons().AddButton("GameStarterInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f,
                285.0f, 45.0f, 30.0f);
            if (GameStarterInfoButton != null)
            {
                GameStarterInfoButton.Enable(true);
                GameStarterInfoButton.MWin_SetParentWindow("Main");

                GameStarterInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterInfoButton.SetScaleText(1.0f, 1.0f);
                GameStarterInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingButton
            PassingBox = w.GetButtons().AddButton("Passing", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "Row 1", 285.0f, 320.0f, 275.0f, 30.0f);
            // The Passing box at y 320 is Star kind with "Row 1", as in the other layouts.
            if (PassingBox != null)
            {
                PassingBox.Enable(true);
                PassingBox.MWin_SetParentWindow("Main");

                PassingBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingBox.SetScaleText(1.0f, 1.0f);
                PassingBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingInfo
            PassingInfoButton = w.GetButtons().AddButton("PassingInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f,
                320.0f, 45.0f, 30.0f);
            if (PassingInfoButton != null)
            {
                PassingInfoButton.Enable(true);
                PassingInfoButton.MWin_SetParentWindow("Main");

                PassingInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingInfoButton.SetScaleText(1.0f, 1.0f);
                PassingInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonButton
            ShootMoonBox = w.GetButtons().AddButton("ShootMoon", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 285.0f, 355.0f, 275.0f, 30.0f);
            if (ShootMoonBox != null)
            {
                ShootMoonBox.Enable(true);
                ShootMoonBox.MWin_SetParentWindow("Main");

                ShootMoonBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonBox.SetScaleText(1.0f, 1.0f);
                ShootMoonBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonInfo
            ShootMoonInfoButton = w.GetButtons().AddButton("ShootMoonInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 570.0f,
                355.0f, 45.0f, 30.0f);
            if (ShootMoonInfoButton != null)
            {
                ShootMoonInfoButton.Enable(true);
                ShootMoonInfoButton.MWin_SetParentWindow("Main");

                ShootMoonInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonInfoButton.SetScaleText(1.0f, 1.0f);
                ShootMoonInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Change
            ChangeButton = w.GetButtons().AddButton("Change", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 485.0f, 390.0f, 100.0f, 25.0f);
            // Change spans x 485 to 585 and y 390 to 415, just below the last rule row, which ends
            // at 385. It is the default and is sticky.
            if (ChangeButton != null)
            {
                ChangeButton.SetDefault(true);
                ChangeButton.MWin_SetParentWindow("Main");

                ChangeButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ChangeButton.SetScaleText(1.0f, 1.0f);
                ChangeButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                ChangeButton.SetSticky();
            }
            else
                success = false;

            //back
            BackButton = w.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back",
                290.0f, 400.0f, 100.0f, 35.0f);
            // Back spans x 290 to 390 and y 400 to 435. Tablet landscape uses this same rectangle.
            if (BackButton != null)
            {
                BackButton.MWin_SetParentWindow("Main");

                BackButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BackButton.SetScaleText(1.0f, 1.0f);
                BackButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetSticky();
            }
            else
                success = false;

            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Utility to create the main window for the rules screen
        /// </summary>
        /// <param name="collection">the collection to add the window to</param>
        /// <returns></returns>
        public Window CreateTabletLandscapeWindow(WindowWorkspace collection)
        {
            // The options differ from the others only in f_height 40 and a standard height of 440.
            MainWindow = null;
            Window.WindowOptions winData = new Window.WindowOptions()
            {
                e_windowType = Window.WindowAnchor2.Standard,
                f_width = 0.0f,
                f_height = 40.0f,
                f_standardW = 640.0f,
                f_standardH = 440.0f,
                e_standardRegistration = Window.WindowAnchor.Top,
                b_register = true,
                b_allowTouch = true,
                b_allowStackDisable = true,
                s_texOpenButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texCloseButtonBlank = "MWIN_TEXBUT_DEFAULT",
                s_texLogoBlank = "MWIN_TEXBUT_DEFAULT",
                s_logoButtonName = "MWIN_TEXBUT_NONE",
                s_parent = "Main",
                s_title = "Game Rules",
                s_winCloseMapping = "Back",
                s_winOpenMapping = "Change",
                s_helpScreenName = null,
                s_helpTitle = null,
                s_helpText = null
            };
            collection.SetLayout(DisplayProfile.Layout.TabletLandscape);
            MainWindow = collection.AddWindow("MainWin", in winData);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetTopLegacyColor(0.0f, 0.0f, 0.0f, 0.8f);
            MainWindow.SetBottomLegacyColor(1.0f, 1.0f);
            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            // The window is placed at (0, 0), as are the desktop and tablet portrait windows.
            MainWindow.SetPosition(0.0f, 0.0f);

            if (!BuildTabletLandscapeControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // DeviceInfo is read without a null check, so the window has to be bound before this
            // layout is built.
            if (DeviceInfo.prefs.useTutorial)
            {
                MainWindow.SetBlinkState(true, false);
            }

            MainWindow.MWin_SetParentWindow(this);
            return MainWindow;
        }

        /// <summary>
        /// Utility to create the controls for the main rules window.
        /// </summary>
        /// <param name="w">the window to add the controls to</param>
        /// <returns></returns>
        public bool BuildTabletLandscapeControls(Window w)
        {
            // The same full reset as in every builder, so the fields describe only this tablet
            // landscape build afterwards.
            BackgroundPanel = null;
            TestButton = null;
            GameLengthLabel = null;
            GameLengthBox = null;
            GameLengthInfoButton = null;
            VarLabel = null;
            VarBox = null;
            VarInfoButton = null;
            VarBackground = null;
            PipValuesLabel = null;
            BreakHeartsLabel = null;
            QSBreaksLabel = null;
            BonusCardLabel = null;
            FirstTrickLabel = null;
            GameStarterLabel = null;
            PassingLabel = null;
            ShootMoonLabel = null;
            PipValuesBox = null;
            PipValuesInfoButton = null;
            BreakHeartsBox = null;
            BreakHeartsInfoButton = null;
            QSBreaksBox = null;
            QSBreaksInfoButton = null;
            BonusCardBox = null;
            BonusCardInfoButton = null;
            FirstTrickBox = null;
            FirstTrickInfoButton = null;
            GameStarterBox = null;
            GameStarterInfoButton = null;
            PassingBox = null;
            PassingInfoButton = null;
            ShootMoonBox = null;
            ShootMoonInfoButton = null;
            ChangeButton = null;
            BackButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool success = true;

            //background
            BackgroundPanel = w.GetButtons().AddButton("BgDesktop", Button.ButtonKind.Space, "Back1", "", 10.0f, 385.0f, 65.0f, 40.0f);
            // The panel is a 65 by 40 control at (10, 385) with texture "Back1", made sticky.
            if (BackgroundPanel != null)
            {
                BackgroundPanel.MWin_SetParentWindow("Main");

                BackgroundPanel.SetLegacyColors(1.0f, 1.0f, 1.0f, 0.7f);
                BackgroundPanel.SetScaleText(1.1f, 1.2f);
                BackgroundPanel.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                BackgroundPanel.SetSticky();
            }
            else
                success = false;

            //test button
            TestButton = w.GetButtons().AddButton("Test", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Test", 15.0f, 50.0f, 80.0f, 35.0f);
            // Test is 80 by 35 at (15, 50), enabled, with legacy colors (1, 1, 1, 1) and a fourth
            // SetInstExTrans value of 0.5.
            if (TestButton != null)
            {
                TestButton.Enable(true);
                TestButton.MWin_SetParentWindow("Main");

                TestButton.SetLegacyColors(1.0f, 1.0f, 1.0f, 1.0f);
                TestButton.SetScaleText(1.0f, 1.0f);
                TestButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                TestButton.SetInstExTrans(1.0f, 1.0f, 1.0f, 0.5f);
            }
            else
                success = false;

            //Game Length Text
            GameLengthLabel = w.GetButtons().AddButton("GameLengthText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Length", 35.0f, 10.0f, 135.0f, 35.0f);
            // The Game Length label covers x 35 to 170, the box 170 to 555 and the info button 565
            // to 600, all at y 10 to 45 with height 35.
            if (GameLengthLabel != null)
            {
                GameLengthLabel.Enable(true);
                GameLengthLabel.MWin_SetParentWindow("Main");

                GameLengthLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthLabel.SetScaleText(1.0f, 1.0f);
                GameLengthLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Game Length Button
            GameLengthBox = w.GetButtons().AddButton("GameLength", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 170.0f, 10.0f, 385.0f, 35.0f);
            if (GameLengthBox != null)
            {
                GameLengthBox.Enable(true);
                GameLengthBox.MWin_SetParentWindow("Main");

                GameLengthBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthBox.SetScaleText(1.0f, 1.0f);
                GameLengthBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Length Info Button
            GameLengthInfoButton = w.GetButtons().AddButton("GameLengthInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f, 10.0f, 35.0f, 35.0f);
            if (GameLengthInfoButton != null)
            {
                GameLengthInfoButton.Enable(true);
                GameLengthInfoButton.MWin_SetParentWindow("Main");

                GameLengthInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameLengthInfoButton.SetScaleText(1.0f, 1.0f);
                GameLengthInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Text
            VarLabel = w.GetButtons().AddButton("VarText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Variation", 35.0f, 55.0f, 135.0f, 35.0f);
            if (VarLabel != null)
            {
                VarLabel.Enable(true);
                VarLabel.MWin_SetParentWindow("Main");

                VarLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarLabel.SetScaleText(1.0f, 1.0f);
                VarLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Game Variation Button
            VarBox = w.GetButtons().AddButton("Var", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 170.0f, 55.0f, 385.0f, 35.0f);
            // The Variation row sits at y 55 to 90, only 10 below Game Length, which is a tighter
            // gap than the 20 used by tablet portrait.
            if (VarBox != null)
            {
                VarBox.Enable(true);
                VarBox.MWin_SetParentWindow("Main");

                VarBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBox.SetScaleText(1.0f, 1.0f);
                VarBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Info Button
            VarInfoButton = w.GetButtons().AddButton("VarInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f, 55.0f, 35.0f, 35.0f);
            if (VarInfoButton != null)
            {
                VarInfoButton.Enable(true);
                VarInfoButton.MWin_SetParentWindow("Main");

                VarInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarInfoButton.SetScaleText(1.0f, 1.0f);
                VarInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Game Variation Background
            VarBackground = w.GetButtons().AddButton("VarBg", Button.ButtonKind.Space, "Back3", "", 30.0f, 100.0f, 580.0f, 335.0f);
            // This background spans x 30 to 610 and y 100 to 435. The rule rows run from 110 to
            // the last row's bottom at 390 + 35 = 425.
            if (VarBackground != null)
            {
                VarBackground.MWin_SetParentWindow("Main");

                VarBackground.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                VarBackground.SetScaleText(1.0f, 1.0f);
                VarBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
                success = false;

            //Pip Values Text
            PipValuesLabel = w.GetButtons().AddButton("PipValuesText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Penalty Points", 35.0f, 110.0f, 265.0f, 35.0f);
            // Rule labels are 265 wide from x 35, so they end at 300. They step by 40 from y 110
            // to 390 with height 35, leaving a 5 gap between rows.
            if (PipValuesLabel != null)
            {
                PipValuesLabel.Enable(true);
                PipValuesLabel.MWin_SetParentWindow("Main");

                PipValuesLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesLabel.SetScaleText(1.0f, 1.0f);
                PipValuesLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Break Hearts Text
            BreakHeartsLabel = w.GetButtons().AddButton("BreakHeartsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Hearts Must Be Broken", 35.0f, 150.0f, 265.0f, 35.0f);
            if (BreakHeartsLabel != null)
            {
                BreakHeartsLabel.Enable(true);
                BreakHeartsLabel.MWin_SetParentWindow("Main");

                BreakHeartsLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsLabel.SetScaleText(1.0f, 1.0f);
                BreakHeartsLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //QS Breaks Text
            QSBreaksLabel = w.GetButtons().AddButton("QSBreaksText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Queen of Spades Brakes Hearts", 35.0f, 190.0f, 265.0f, 35.0f);
            if (QSBreaksLabel != null)
            {
                QSBreaksLabel.Enable(true);
                QSBreaksLabel.MWin_SetParentWindow("Main");

                QSBreaksLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksLabel.SetScaleText(1.0f, 1.0f);
                QSBreaksLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Bonus Card Text
            BonusCardLabel = w.GetButtons().AddButton("BonusCardText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Bonus Card", 35.0f, 230.0f, 265.0f, 35.0f);
            if (BonusCardLabel != null)
            {
                BonusCardLabel.Enable(true);
                BonusCardLabel.MWin_SetParentWindow("Main");

                BonusCardLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardLabel.SetScaleText(1.0f, 1.0f);
                BonusCardLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //FirstTrickText
            FirstTrickLabel = w.GetButtons().AddButton("FirstTrickText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Can Play Point Card in First Trick", 35.0f, 270.0f, 265.0f, 35.0f);
            if (FirstTrickLabel != null)
            {
                FirstTrickLabel.Enable(true);
                FirstTrickLabel.MWin_SetParentWindow("Main");

                FirstTrickLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickLabel.SetScaleText(1.0f, 1.0f);
                FirstTrickLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //GameStarterText
            GameStarterLabel = w.GetButtons().AddButton("GameStarterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Game Starter", 35.0f, 310.0f, 265.0f, 35.0f);
            if (GameStarterLabel != null)
            {
                GameStarterLabel.Enable(true);
                GameStarterLabel.MWin_SetParentWindow("Main");

                GameStarterLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterLabel.SetScaleText(1.0f, 1.0f);
                GameStarterLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //PassingText
            PassingLabel = w.GetButtons().AddButton("PassingText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Passing", 35.0f,
                350.0f, 265.0f, 35.0f);
            if (PassingLabel != null)
            {
                PassingLabel.Enable(true);
                PassingLabel.MWin_SetParentWindow("Main");

                PassingLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingLabel.SetScaleText(1.0f, 1.0f);
                PassingLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //ShootMoonText
            ShootMoonLabel = w.GetButtons().AddButton("ShootMoonText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shoot the Moon", 35.0f,
                390.0f, 265.0f, 35.0f);
            if (ShootMoonLabel != null)
            {
                ShootMoonLabel.Enable(true);
                ShootMoonLabel.MWin_SetParentWindow("Main");

                ShootMoonLabel.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonLabel.SetScaleText(1.0f, 1.0f);
                ShootMoonLabel.SetAlignment(TextRenderer.HorizontalAlign.Right);
            }
            else
                success = false;

            //Pip Values Button
            PipValuesBox = w.GetButtons().AddButton("PipValues", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 305.0f, 110.0f, 250.0f, 35.0f);
            // Rule boxes cover x 305 to 555, 5 past the label edge at 300, and info buttons cover
            // 565 to 600, matching the Game Length row's info column.
            if (PipValuesBox != null)
            {
                PipValuesBox.Enable(true);
                PipValuesBox.MWin_SetParentWindow("Main");

                PipValuesBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesBox.SetScaleText(1.0f, 1.0f);
                PipValuesBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Pip Values Info Button
            PipValuesInfoButton = w.GetButtons().AddButton("PipValuesInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f, 110.0f, 35.0f, 35.0f);
            if (PipValuesInfoButton != null)
            {
                PipValuesInfoButton.Enable(true);
                PipValuesInfoButton.MWin_SetParentWindow("Main");

                PipValuesInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PipValuesInfoButton.SetScaleText(1.0f, 1.0f);
                PipValuesInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Button
            BreakHeartsBox = w.GetButtons().AddButton("BreakHearts", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 305.0f, 150.0f, 250.0f, 35.0f);
            if (BreakHeartsBox != null)
            {
                BreakHeartsBox.Enable(true);
                BreakHeartsBox.MWin_SetParentWindow("Main");

                BreakHeartsBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsBox.SetScaleText(1.0f, 1.0f);
                BreakHeartsBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Break Hearts Info Button
            BreakHeartsInfoButton = w.GetButtons().AddButton("BreakHeartsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f, 150.0f, 35.0f, 35.0f);
            if (BreakHeartsInfoButton != null)
            {
                BreakHeartsInfoButton.Enable(true);
                BreakHeartsInfoButton.MWin_SetParentWindow("Main");

                BreakHeartsInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BreakHeartsInfoButton.SetScaleText(1.0f, 1.0f);
                BreakHeartsInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Button
            QSBreaksBox = w.GetButtons().AddButton("QSBreaks", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 305.0f, 190.0f, 250.0f, 35.0f);
            if (QSBreaksBox != null)
            {
                QSBreaksBox.Enable(true);
                QSBreaksBox.MWin_SetParentWindow("Main");

                QSBreaksBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksBox.SetScaleText(1.0f, 1.0f);
                QSBreaksBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //QS Breaks Info Button
            QSBreaksInfoButton = w.GetButtons().AddButton("QSBreaksInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f, 190.0f, 35.0f, 35.0f);
            if (QSBreaksInfoButton != null)
            {
                QSBreaksInfoButton.Enable(true);
                QSBreaksInfoButton.MWin_SetParentWindow("Main");

                QSBreaksInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                QSBreaksInfoButton.SetScaleText(1.0f, 1.0f);
                QSBreaksInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Button
            BonusCardBox = w.GetButtons().AddButton("BonusCard", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 305.0f, 230.0f, 250.0f, 35.0f);
            if (BonusCardBox != null)
            {
                BonusCardBox.Enable(true);
                BonusCardBox.MWin_SetParentWindow("Main");

                BonusCardBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardBox.SetScaleText(1.0f, 1.0f);
                BonusCardBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Bonus Card Info Button
            BonusCardInfoButton = w.GetButtons().AddButton("BonusCardInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f, 230.0f, 35.0f, 35.0f);
            if (BonusCardInfoButton != null)
            {
                BonusCardInfoButton.Enable(true);
                BonusCardInfoButton.MWin_SetParentWindow("Main");

                BonusCardInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BonusCardInfoButton.SetScaleText(1.0f, 1.0f);
                BonusCardInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickButton
            FirstTrickBox = w.GetButtons().AddButton("FirstTrick", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                305.0f, 270.0f, 250.0f, 35.0f);
            if (FirstTrickBox != null)
            {
                FirstTrickBox.Enable(true);
                FirstTrickBox.MWin_SetParentWindow("Main");

                FirstTrickBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickBox.SetScaleText(1.0f, 1.0f);
                FirstTrickBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //FirstTrickInfo
            FirstTrickInfoButton = w.GetButtons().AddButton("FirstTrickInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?",
                565.0f, 270.0f, 35.0f, 35.0f);
            if (FirstTrickInfoButton != null)
            {
                FirstTrickInfoButton.Enable(true);
                FirstTrickInfoButton.MWin_SetParentWindow("Main");

                FirstTrickInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                FirstTrickInfoButton.SetScaleText(1.0f, 1.0f);
                FirstTrickInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterButton
            GameStarterBox = w.GetButtons().AddButton("GameStarter", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 305.0f,
                310.0f, 250.0f, 35.0f);
            // The Game Starter box is Dash kind with "Row 1" at y 310, the sixth of the 40-step
            // rows.
            if (GameStarterBox != null)
            {
                GameStarterBox.Enable(true);
                GameStarterBox.MWin_SetParentWindow("Main");

                GameStarterBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterBox.SetScaleText(1.0f, 1.0f);
                GameStarterBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //GameStarterInfo
            GameStarterInfoButton = w.GetButtons().AddButton("GameStarterInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f,
                310.0f, 35.0f, 35.0f);
            if (GameStarterInfoButton != null)
            {
                GameStarterInfoButton.Enable(true);
                GameStarterInfoButton.MWin_SetParentWindow("Main");

                GameStarterInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                GameStarterInfoButton.SetScaleText(1.0f, 1.0f);
                GameStarterInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingButton
            PassingBox = w.GetButtons().AddButton("Passing", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "Row 1", 305.0f, 350.0f, 250.0f, 35.0f);
            // The Passing box at y 350 is Star kind with "Row 1".
            if (PassingBox != null)
            {
                PassingBox.Enable(true);
                PassingBox.MWin_SetParentWindow("Main");

                PassingBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingBox.SetScaleText(1.0f, 1.0f);
                PassingBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //PassingInfo
            PassingInfoButton = w.GetButtons().AddButton("PassingInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f,
                350.0f, 35.0f, 35.0f);
            if (PassingInfoButton != null)
            {
                PassingInfoButton.Enable(true);
                PassingInfoButton.MWin_SetParentWindow("Main");

                PassingInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                PassingInfoButton.SetScaleText(1.0f, 1.0f);
                PassingInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonButton
            ShootMoonBox = w.GetButtons().AddButton("ShootMoon", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 305.0f, 390.0f, 250.0f, 35.0f);
            if (ShootMoonBox != null)
            {
                ShootMoonBox.Enable(true);
                ShootMoonBox.MWin_SetParentWindow("Main");

                ShootMoonBox.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonBox.SetScaleText(1.0f, 1.0f);
                ShootMoonBox.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //ShootMoonInfo
            ShootMoonInfoButton = w.GetButtons().AddButton("ShootMoonInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 565.0f,
                390.0f, 35.0f, 35.0f);
            if (ShootMoonInfoButton != null)
            {
                ShootMoonInfoButton.Enable(true);
                ShootMoonInfoButton.MWin_SetParentWindow("Main");

                ShootMoonInfoButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ShootMoonInfoButton.SetScaleText(1.0f, 1.0f);
                ShootMoonInfoButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
                success = false;

            //Change
            ChangeButton = w.GetButtons().AddButton("Change", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 520.0f, 390.0f, 80.0f, 25.0f);
            // At 80 wide, Change is narrower here than in any other layout: desktop and tablet
            // portrait use 100, phone landscape 120 and phone portrait 150. It is the default and
            // is sticky.
            if (ChangeButton != null)
            {
                ChangeButton.SetDefault(true);
                ChangeButton.MWin_SetParentWindow("Main");

                ChangeButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                ChangeButton.SetScaleText(1.0f, 1.0f);
                ChangeButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                ChangeButton.SetSticky();
            }
            else
                success = false;

            //back
            BackButton = w.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back",
                290.0f, 400.0f, 100.0f, 35.0f);
            // Back keeps the tablet portrait rectangle (290, 400, 100, 35) and is made sticky.
            if (BackButton != null)
            {
                BackButton.MWin_SetParentWindow("Main");

                BackButton.SetLegacyColors(0.0f, 0.0f, 0.0f, 0.8f);
                BackButton.SetScaleText(1.0f, 1.0f);
                BackButton.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetSticky();
            }
            else
                success = false;

            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the collection, the main window and all controls.
        /// </summary>
        public override void OnLoad()
        {
            // Called from both constructors. Unlike the Build methods it also clears
            // RulesCollection and MainWindow, but it leaves DeviceInfo alone. It only drops
            // references and removes nothing from any window or collection.
            RulesCollection = null;
            MainWindow = null;
            BackgroundPanel = null;
            TestButton = null;
            GameLengthLabel = null;
            GameLengthBox = null;
            GameLengthInfoButton = null;
            VarLabel = null;
            VarBox = null;
            VarInfoButton = null;
            VarBackground = null;
            PipValuesLabel = null;
            BreakHeartsLabel = null;
            QSBreaksLabel = null;
            BonusCardLabel = null;
            FirstTrickLabel = null;
            GameStarterLabel = null;
            PassingLabel = null;
            ShootMoonLabel = null;
            PipValuesBox = null;
            PipValuesInfoButton = null;
            BreakHeartsBox = null;
            BreakHeartsInfoButton = null;
            QSBreaksBox = null;
            QSBreaksInfoButton = null;
            BonusCardBox = null;
            BonusCardInfoButton = null;
            FirstTrickBox = null;
            FirstTrickInfoButton = null;
            GameStarterBox = null;
            GameStarterInfoButton = null;
            PassingBox = null;
            PassingInfoButton = null;
            ShootMoonBox = null;
            ShootMoonInfoButton = null;
            ChangeButton = null;
            BackButton = null;
        }
    }
}
