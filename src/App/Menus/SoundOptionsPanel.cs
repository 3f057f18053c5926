/*
 * Builds a sound-settings screen: one collection named "Sounds" that holds a single window
 * "MainWin", with five labelled sliders, one labelled Star-kind button and a background button.
 * Construction or BindContext ties the panel to a host and caches the host window's
 * DisplayOptions. OnHostReady then calls CreateSoundsCollection, which reads the manager's current
 * layout and passes the new collection to one of five Create*Window builders, with desktop as the
 * fallback. Each builder sets the collection's layout, adds and styles the window, places the
 * controls at fixed coordinates through the matching Add*Controls method, and registers the panel
 * as the window's handler. ApplyLayout reuses the same Add*Controls methods on a window that
 * already exists. The control fields are shared by all five layouts and cleared at the start of
 * every Add*Controls call, so after a call they hold only that call's controls or null.
 */
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus
{
	// Sounds page
    public class SoundOptionsPanel : Control
    {
        /// <summary>
        /// Profile of the bound window. Every Create*Window builder reads its
        /// Settings.KeyboardNavigation flag without a null check, so it must be set by a
        /// constructor or BindContext before any builder runs. OnLoad does not reset it.
        /// </summary>
        public DisplayProfile DisplayOptions = null;
        /// <summary>
        /// Cleared to null at the start of CreateSoundsCollection and by OnLoad. It is assigned
        /// only once AddCollection has returned a collection, so it stays null on any early return
        /// from that method.
        /// </summary>
        public WindowWorkspace SoundsCollection = null;
        /// <summary>
        /// The window built by the most recent Create*Window call. Each builder nulls it first, so
        /// a failed AddWindow leaves it null rather than pointing at a window from an earlier
        /// build.
        /// </summary>
        public Window MainWindow = null;
        /// <summary>
        /// Space-kind button with texture "Back1" and empty text. It is the first control created
        /// in every Add*Controls method. In the desktop and both tablet layouts its rectangle
        /// encloses all the rows. In the phone layouts it is a small rectangle of its own.
        /// </summary>
        public Button BackgroundPanel = null;
        /// <summary>
        /// Each *Label is a Space-kind button with texture MWIN_TEXBUT_NONE and right-aligned text.
        /// It is created just before its partner control and placed on the same y coordinate,
        /// immediately to the left of it.
        /// </summary>
        public Button CardSoundsLabel = null;
        /// <summary>
        /// The five *Toggle fields of type SliderControl are created through AddSlider with texture
        /// MWIN_TEXBUT_DEFAULT and centred text. Each sits 5 units to the right of its label's
        /// right edge in every layout.
        /// </summary>
        public SliderControl CardSoundsToggle = null;
        public Button GameSoundsLabel = null;
        public SliderControl GameSoundsToggle = null;
        public Button MenuSoundsLabel = null;
        public SliderControl MenuSoundsToggle = null;
        public Button MenuMusicLabel = null;
        public SliderControl MenuMusicToggle = null;
        public Button GameMusicLabel = null;
        public SliderControl GameMusicToggle = null;
        public Button MusicInactiveLabel = null;
        /// <summary>
        /// Unlike the five sliders, this control is made with AddButton and ButtonKind.Star, which
        /// is why its type is Button and not SliderControl.
        /// </summary>
        public Button MusicInactiveToggle = null;
        
        /// <summary>
        /// Both constructors follow the same order: clear DisplayOptions, reset every window and
        /// control reference through OnLoad, bind to desk if one is given, and then read the
        /// profile from window.
        /// </summary>
        public SoundOptionsPanel(WindowManager mwin, ScreenHost desk) : base(mwin, desk)
        {
            DisplayOptions = null;
            OnLoad();
            // BindContext dereferences its argument, so it is skipped when desk is null.
            if (desk != null)
            {
                BindContext(desk);
            }
            // Picks up the profile even when BindContext was skipped, as long as window is already
            // non-null at this point. If both are missing, DisplayOptions stays null and a later
            // Create*Window call would fail on DisplayOptions.Settings.
            if (window != null)
            {
                DisplayOptions = window.Profile;
            }
        }
        
        /// <summary>
        /// Same sequence as the two-argument constructor, but the base is given only the host and
        /// no window manager.
        /// </summary>
        public SoundOptionsPanel(ScreenHost desk) : base(desk)
        {
            DisplayOptions = null;
            OnLoad();
            if (desk != null)
            {
                BindContext(desk);
            }
            if (window != null)
            {
                DisplayOptions = window.Profile;
            }
        }
		
        /// <summary>
        /// Binds the panel to a host and caches that host's window and its display profile. The
        /// logged condition expects both the host and its window to be non-null. The lines after it
        /// dereference the host without further checks.
        /// </summary>
        public void BindContext(ScreenHost desk)
        {
            Log2.LogCondition((desk != null) && (desk.GetWindow() != null), "");
            // Host binding is delegated to the base first. The two lines after it then replace
            // window and DisplayOptions with values taken from this host.
            base.BindContext(desk);
            window = desk.GetWindow();
            // The profile is refreshed on every bind, so rebinding to another host also changes
            // which Settings the builders read. A host that returns no window leaves
            // DisplayOptions null.
            DisplayOptions = window != null ? window.Profile : null;
        }
        
        /// <summary>
        /// Binds first, so window and DisplayOptions are current before the host activates this
        /// panel for the given screen id. Returns the host's ActivateScreen result unchanged.
        /// </summary>
        public bool BindAndActivate(ScreenHost desk, ScreenId desktopParams)
        {
            // The check only logs. A null desk still goes on to BindContext and then to
            // desk.ActivateScreen.
            Log2.LogCondition(desk != null, "");
            BindContext(desk);
            return desk.ActivateScreen(desktopParams, this);
        }
        
        /// <summary>
        /// Empty override. No data passed to the panel is used, and the base implementation is not
        /// called.
        /// </summary>
        public override void OnData(System.Object param)
        {
        }
        
        /// <summary>
        /// Empty override. Nothing is drawn here beyond what the window and its controls draw for
        /// themselves.
        /// </summary>
        public override void OnRedraw()
        {
        }
		
        /// <summary>
        /// Empty override. Input events delivered to the panel are ignored here.
        /// </summary>
        public override void OnEvent(InputEvent evt)
        {
        }
		
        /// <summary>
        /// Returns false for every button and snapshot, so no command from the sliders or buttons
        /// is acted on in this class.
        /// </summary>
        public override bool OnCommand(Button tex, Button.ButtonSnapshot params_)
        {
            return false;
        }
        
        /// <summary>
        /// Builds the whole screen once a manager is available and reports success only if the
        /// Sounds collection was created. Failures inside a window builder are only logged, so true
        /// can come back while MainWindow or some control fields are null.
        /// </summary>
        public override bool OnHostReady(WindowManager mwin)
        {
            if (mwin == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }
            // The manager's own popup manager is passed in explicitly. If that is null,
            // CreateSoundsCollection asks the manager for it again and gives up with a log if it
            // is still null.
            if (CreateSoundsCollection(mwin, mwin.GetPopupManager()) == null)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Adds a collection named "Sounds" to the given popup manager, or to the manager's default
        /// one when desk is null. It then builds the window for the manager's current layout.
        /// Returns the collection, or null when mwin is null, no popup manager can be found, or
        /// AddCollection fails.
        /// </summary>
        public WindowWorkspace CreateSoundsCollection(WindowManager mwin, PopupCollectionManager desk)
        {
            // Cleared first, so every early return below leaves SoundsCollection null instead of
            // keeping a collection from an earlier call.
            SoundsCollection = null;
            if (mwin == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }
            PopupCollectionManager desk_;
            // A caller-supplied popup manager wins. Only a null argument triggers the lookup
            // through mwin.
            if (desk != null)
            {
                desk_ = desk;
            }
            else
            {
                desk_ = mwin.GetPopupManager();
                if (desk_ == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            // On a null result the method logs and returns null below, leaving SoundsCollection
            // null.
            WindowWorkspace topCol = desk_.AddCollection("Sounds");
            if (topCol != null)
            {
                bool done = false;
                // The collection first takes the manager's layout. Each builder then sets it again
                // to the layout it actually builds, so when desktop is used as the fallback the
                // collection ends up marked Desktop.
                topCol.SetLayout(mwin.GetLayout());
                // The checks are separate ifs, not else-ifs, and the layout is fetched again for
                // each one. The done flag records whether any builder has run, so the final
                // fallback fires only when none did.
                if (mwin.GetLayout() == DisplayProfile.Layout.Desktop)
                {
                    // Desktop gives a full 640 by 480 window at the origin with no title bar or
                    // back button.
                    CreateDesktopWindow(topCol);
                    done = true;
                }
                if (mwin.GetLayout() == DisplayProfile.Layout.PhonePortrait)
                {
                    // Phone portrait gives a titled window with a back button, starting at y 50.
                    CreatePhonePortraitWindow(topCol);
                    done = true;
                }
                if (mwin.GetLayout() == DisplayProfile.Layout.PhoneLandscape)
                {
                    // Phone landscape gives a titled window with a back button, starting at y 55.
                    CreatePhoneLandscapeWindow(topCol);
                    done = true;
                }
                if (mwin.GetLayout() == DisplayProfile.Layout.TabletPortrait)
                {
                    // Tablet portrait gives a titled window with a back button, starting at y 35.
                    CreateTabletPortraitWindow(topCol);
                    done = true;
                }
                if (mwin.GetLayout() == DisplayProfile.Layout.TabletLandscape)
                {
                    // Tablet landscape gives a titled window with a back button, starting at y 40.
                    CreateTabletLandscapeWindow(topCol);
                    done = true;
                }
                if (!done && mwin.GetLayout() == DisplayProfile.Layout.TabletPortrait)
                {
                    CreatePhonePortraitWindow(topCol);
                    done = true;
                }
                if (!done && mwin.GetLayout() == DisplayProfile.Layout.TabletLandscape)
                {
                    CreatePhoneLandscapeWindow(topCol);
                    done = true;
                }
                // Any layout value outside the five handled above falls back to the desktop
                // window. For example, an unrecognised value produces the 640 by 480 window at the
                // origin.
                if (!done)
                {
                    CreateDesktopWindow(topCol);
                    done = true;
                }
            }
            else
            {
                Log2.LogStep("Could not create collection 'Sounds'");
                return null;
            }
            // Stored and returned whenever the collection exists, even if the builder returned
            // null or logged that it could not add all controls.
            SoundsCollection = topCol;
            return topCol;
        }
        
        /// <summary>
        /// Repopulates an existing window for the given layout by calling the matching Add*Controls
        /// method, with the same desktop fallback as CreateSoundsCollection. It does not create a
        /// window, set the collection's layout, restyle the window, enable keyboard navigation or
        /// set the handler.
        /// </summary>
        public bool ApplyLayout(DisplayProfile.Layout ipOrientation, Window win)
        {
            // A null window is logged and reported as false before any control field is cleared,
            // so the current fields are kept.
            if (win == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            bool done = false;
            if (ipOrientation == DisplayProfile.Layout.Desktop)
            {
                // The Add*Controls result is not kept. A layout in which some controls failed
                // still sets done.
                AddDesktopControls(win);
                done = true;
            }
            if (ipOrientation == DisplayProfile.Layout.PhonePortrait)
            {
                AddPhonePortraitControls(win);
                done = true;
            }
            if (ipOrientation == DisplayProfile.Layout.PhoneLandscape)
            {
                AddPhoneLandscapeControls(win);
                done = true;
            }
            if (ipOrientation == DisplayProfile.Layout.TabletPortrait)
            {
                AddTabletPortraitControls(win);
                done = true;
            }
            if (ipOrientation == DisplayProfile.Layout.TabletLandscape)
            {
                AddTabletLandscapeControls(win);
                done = true;
            }
            if (!done && ipOrientation == DisplayProfile.Layout.TabletPortrait)
            {
                AddPhonePortraitControls(win);
                done = true;
            }
            if (!done && ipOrientation == DisplayProfile.Layout.TabletLandscape)
            {
                AddPhoneLandscapeControls(win);
                done = true;
            }
            // Covers any layout value outside the five matched above by using the desktop
            // coordinates.
            if (!done)
            {
                AddDesktopControls(win);
                done = true;
            }
            // done is true whenever win is non-null, because either a layout branch or the final
            // fallback sets it. True therefore means only that some Add*Controls method ran, not
            // that every control was created.
            return done;
        }
        
        /// Use desktop layout
        /// Row 1: 101, 127.5, 438, 225
        /// Row 2: 110, 140, 95, 27
        ///        210, 140, 310, 27
        /// Row 3: 110, 175, 95, 27
        ///        210, 175, 310, 27
        /// Row 4: 110, 210, 95, 27
        ///        210, 210, 310, 27
        /// Row 5: 110, 245, 95, 27
        ///        210, 245, 310, 27
        /// Row 6: 110, 280, 95, 27
        ///        210, 280, 310, 27
        /// Row 7: 115, 315, 270, 27
        ///        390, 315, 130, 27
        public Window CreateDesktopWindow(WindowWorkspace topCol)
        {
            // Cleared first, so if AddWindow fails the method returns null with MainWindow null.
            MainWindow = null;
            // Desktop placement is X 0, Y 0, 640 by 480, with no title bar or back button. The
            // other four layouts start lower and add both. In every layout Y plus Height comes to
            // 480, e.g. 0 + 480 here and 50 + 430 for phone portrait.
            Window.WindowOptions topWinParams = new Window.WindowOptions()
            {
                Placement = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 0f,
                Width = 640f,
                Height = 480f,
                HasTitleBar = false,
                BWR = false,
                HasBackButton = false,
                Anchor = Window.WindowAnchor.TopLeft,
                TextureName = "MWIN_TEXBUT_DEFAULT",
                FrameTextureName = "MWIN_TEXBUT_DEFAULT",
                BWw = null,
                TextStyle = "Main",
                Title = "General Options",
                TitleTextureName = "MWIN_TEXBUT_NONE",
                BackText = "Back",
                BackAction = null,
                CloseAction = null,
                IconName = null,
                UserData = null
            };
            // Overrides the layout CreateSoundsCollection set from the manager. This matters when
            // desktop was picked as the fallback for an unmatched layout.
            topCol.SetLayout(DisplayProfile.Layout.Desktop);
            MainWindow = topCol.AddWindow("MainWin", in topWinParams);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            // The window colour is black at alpha 0.8, the same RGBA values every control uses for
            // its text colour.
            MainWindow.SetColour(0f, 0f, 0f, 0.8f);
            MainWindow.SetScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetOffset(0f, 0f);
            // A false result is only logged. The window is still configured and returned with
            // whatever controls were created.
            if (!AddDesktopControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Reads DisplayOptions.Settings without a null check, so DisplayOptions must already
            // be set. The desktop layout passes true as the second argument here, while the other
            // four layouts pass false.
            if (DisplayOptions.Settings.KeyboardNavigation)
            {
                MainWindow.EnableKeyboardNavigation(true, true);
            }
            // Registers this panel with the window as its handler. This is the last step, after
            // the window is styled and its controls exist.
            MainWindow.SetHandler(this);
            return MainWindow;
        }
        
        /// <summary>
        /// Places the desktop controls in a label/slider grid with a 35-unit row pitch: rows at y
        /// 140, 175, 210, 245 and 280, then the Star-kind row at 315. Every control is attempted
        /// even after an earlier one fails. allOk gathers the results, and the method returns false
        /// if any AddButton or AddSlider returned null.
        /// </summary>
        public bool AddDesktopControls(Window win)
        {
            // All thirteen control fields are cleared before the null-window check. After an early
            // return every field is null, and after a partial failure only the controls that were
            // created are non-null.
            BackgroundPanel = null;
            CardSoundsLabel = null;
            CardSoundsToggle = null;
            GameSoundsLabel = null;
            GameSoundsToggle = null;
            MenuSoundsLabel = null;
            MenuSoundsToggle = null;
            MenuMusicLabel = null;
            MenuMusicToggle = null;
            GameMusicLabel = null;
            GameMusicToggle = null;
            MusicInactiveLabel = null;
            MusicInactiveToggle = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool allOk = true;
            // The background spans x 101 to 539 and y 127.5 to 352.5. It encloses every row, since
            // the last row ends at 315 + 27 = 342 and the widest controls end at x 520.
            BackgroundPanel = win.GetControlFactory().AddButton("Bg", Button.ButtonKind.Space, "Back1", "", 101f, 127.5f, 438f, 225f);
            if (BackgroundPanel != null)
            {
                BackgroundPanel.SetFont("Main");
                BackgroundPanel.SetTextColour(0f, 0f, 0f, 0.8f);
                BackgroundPanel.SetTextScale(1f, 1f);
                BackgroundPanel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // The label runs from x 110 with width 95 and so ends at 205, leaving a 5-unit gap
            // before the slider at 210. Right alignment puts its text against that gap.
            CardSoundsLabel = win.GetControlFactory().AddButton("CardSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Sounds", 110f, 140f, 95f, 27f);
            if (CardSoundsLabel != null)
            {
                CardSoundsLabel.SetFont("Main");
                CardSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsLabel.SetTextScale(1f, 1f);
                CardSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            // The slider spans x 210 to 520 and carries a single-space text, centred. All five
            // desktop sliders share these x values and the 27-unit height.
            CardSoundsToggle = win.GetControlFactory().AddSlider("CardSounds", "MWIN_TEXBUT_DEFAULT", " ", 210f, 140f, 310f, 27f);
            if (CardSoundsToggle != null)
            {
                CardSoundsToggle.SetFont("Main");
                CardSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsToggle.SetTextScale(1f, 1f);
                CardSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // The next pair repeats the same columns 35 units lower: 140 + 35 = 175.
            GameSoundsLabel = win.GetControlFactory().AddButton("GameSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Sounds", 110f, 175f, 95f, 27f);
            if (GameSoundsLabel != null)
            {
                GameSoundsLabel.SetFont("Main");
                GameSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsLabel.SetTextScale(1f, 1f);
                GameSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameSoundsToggle = win.GetControlFactory().AddSlider("GameSounds", "MWIN_TEXBUT_DEFAULT", " ", 210f, 175f, 310f, 27f);
            if (GameSoundsToggle != null)
            {
                GameSoundsToggle.SetFont("Main");
                GameSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsToggle.SetTextScale(1f, 1f);
                GameSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Third pair, at y 175 + 35 = 210.
            MenuSoundsLabel = win.GetControlFactory().AddButton("MenuSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Menu Sounds", 110f, 210f, 95f, 27f);
            if (MenuSoundsLabel != null)
            {
                MenuSoundsLabel.SetFont("Main");
                MenuSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsLabel.SetTextScale(1f, 1f);
                MenuSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuSoundsToggle = win.GetControlFactory().AddSlider("MenuSounds", "MWIN_TEXBUT_DEFAULT", " ", 210f, 210f, 310f, 27f);
            if (MenuSoundsToggle != null)
            {
                MenuSoundsToggle.SetFont("Main");
                MenuSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsToggle.SetTextScale(1f, 1f);
                MenuSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Fourth pair, at y 245.
            MenuMusicLabel = win.GetControlFactory().AddButton("MenuMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Menus", 110f, 245f, 95f, 27f);
            if (MenuMusicLabel != null)
            {
                MenuMusicLabel.SetFont("Main");
                MenuMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicLabel.SetTextScale(1f, 1f);
                MenuMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuMusicToggle = win.GetControlFactory().AddSlider("MenuMusic", "MWIN_TEXBUT_DEFAULT", " ", 210f, 245f, 310f, 27f);
            if (MenuMusicToggle != null)
            {
                MenuMusicToggle.SetFont("Main");
                MenuMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicToggle.SetTextScale(1f, 1f);
                MenuMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Fifth pair, at y 280. It ends at 307, leaving an 8-unit gap before the last row.
            GameMusicLabel = win.GetControlFactory().AddButton("GameMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Game", 110f, 280f, 95f, 27f);
            if (GameMusicLabel != null)
            {
                GameMusicLabel.SetFont("Main");
                GameMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicLabel.SetTextScale(1f, 1f);
                GameMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameMusicToggle = win.GetControlFactory().AddSlider("GameMusic", "MWIN_TEXBUT_DEFAULT", " ", 210f, 280f, 310f, 27f);
            if (GameMusicToggle != null)
            {
                GameMusicToggle.SetFont("Main");
                GameMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicToggle.SetTextScale(1f, 1f);
                GameMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // The last row uses a wider label, 270 units from x 115 and ending at 385, for the
            // longer caption. Its control starts at 390 and is 130 wide, so its right edge at 520
            // lines up with the sliders.
            MusicInactiveLabel = win.GetControlFactory().AddButton("MusicWhenInactiveText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music on When App In Background", 115f, 315f, 270f, 27f);
            if (MusicInactiveLabel != null)
            {
                MusicInactiveLabel.SetFont("Main");
                MusicInactiveLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveLabel.SetTextScale(1f, 1f);
                MusicInactiveLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            // Made with AddButton and ButtonKind.Star instead of AddSlider, with texture
            // MWIN_TEXBUT_DEFAULT and a single-space caption.
            MusicInactiveToggle = win.GetControlFactory().AddButton("MusicWhenInactive", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 390f, 315f, 130f, 27f);
            if (MusicInactiveToggle != null)
            {
                MusicInactiveToggle.SetFont("Main");
                MusicInactiveToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveToggle.SetTextScale(1f, 1f);
                MusicInactiveToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // One log entry covers any number of failed controls. The failed ones can be
            // identified by which fields are null.
            if (!allOk)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        
        /// Phone Portrait
        /// Row 1: 35, 275, 105, 45
        /// Row 2: 15, 20, 220, 45
        ///        240, 20, 385, 45
        /// Row 3: 15, 70, 220, 45
        ///        240, 70, 385, 45
        /// Row 4: 15, 120, 220, 45
        ///        240, 120, 385, 45
        /// Row 5: 15, 175, 220, 45
        ///        240, 175, 385, 45
        /// Row 6: 15, 225, 220, 45
        ///        240, 225, 385, 45
        /// Row 7: 135, 285, 105, 27
        ///        245, 285, 295, 27
        public Window CreatePhonePortraitWindow(WindowWorkspace topCol)
        {
            // Cleared first, so a failed AddWindow leaves MainWindow null.
            MainWindow = null;
            // Starts at Y 50 with height 430, ending at 480. It has a title bar using the
            // MWIN_TEXBUT_DEFAULT title texture and a back button labelled Back.
            Window.WindowOptions topWinParams = new Window.WindowOptions()
            {
                Placement = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 50f,
                Width = 640f,
                Height = 430f,
                HasTitleBar = true,
                BWR = false,
                HasBackButton = true,
                Anchor = Window.WindowAnchor.TopLeft,
                TextureName = "MWIN_TEXBUT_DEFAULT",
                FrameTextureName = "MWIN_TEXBUT_DEFAULT",
                BWw = null,
                TextStyle = "Main",
                Title = "General Options",
                TitleTextureName = "MWIN_TEXBUT_DEFAULT",
                BackText = "Back",
                BackAction = null,
                CloseAction = null,
                IconName = null,
                UserData = null
            };
            // Sets the collection to phone portrait before adding the window, matching the
            // coordinates used by AddPhonePortraitControls.
            topCol.SetLayout(DisplayProfile.Layout.PhonePortrait);
            MainWindow = topCol.AddWindow("MainWin", in topWinParams);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(0f, 0f, 0f, 0.8f);
            MainWindow.SetScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetOffset(0f, 0f);
            // A false result is only logged, and the partly filled window is still returned.
            if (!AddPhonePortraitControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Same null requirement on DisplayOptions as the other builders. The second argument
            // is false here.
            if (DisplayOptions.Settings.KeyboardNavigation)
            {
                MainWindow.EnableKeyboardNavigation(true, false);
            }
            MainWindow.SetHandler(this);
            return MainWindow;
        }
        
        /// <summary>
        /// Phone portrait rows are 45 units tall. Labels are 220 wide at x 15, ending at 235, and
        /// sliders are 385 wide at x 240, ending at 625 inside the 640-wide window. The five pairs
        /// sit at y 20, 70, 120, 175 and 225, and the Star-kind row at 285 is 27 tall. Failure
        /// handling and field clearing match AddDesktopControls.
        /// </summary>
        public bool AddPhonePortraitControls(Window win)
        {
            // Cleared before the null check so a failed or partial build never leaves controls
            // from another layout in the fields.
            BackgroundPanel = null;
            CardSoundsLabel = null;
            CardSoundsToggle = null;
            GameSoundsLabel = null;
            GameSoundsToggle = null;
            MenuSoundsLabel = null;
            MenuSoundsToggle = null;
            MenuMusicLabel = null;
            MenuMusicToggle = null;
            GameMusicLabel = null;
            GameMusicToggle = null;
            MusicInactiveLabel = null;
            MusicInactiveToggle = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool allOk = true;
            // Here the background is a small 105 by 45 rectangle at (35, 275), not an enclosing
            // panel. Word wrap and ShrinkToFit are applied to it.
            BackgroundPanel = win.GetControlFactory().AddButton("Bg", Button.ButtonKind.Space, "Back1", "", 35f, 275f, 105f, 45f);
            if (BackgroundPanel != null)
            {
                BackgroundPanel.SetWordWrap(true);
                BackgroundPanel.SetFont("Main");
                BackgroundPanel.SetTextColour(0f, 0f, 0f, 0.8f);
                BackgroundPanel.SetTextScale(1f, 1f);
                BackgroundPanel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                BackgroundPanel.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            // Word wrap is enabled on the first two labels and sliders. Label right edge 15 + 220
            // = 235 leaves a 5-unit gap before the slider at 240.
            CardSoundsLabel = win.GetControlFactory().AddButton("CardSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Sounds", 15f, 20f, 220f, 45f);
            if (CardSoundsLabel != null)
            {
                CardSoundsLabel.SetWordWrap(true);
                CardSoundsLabel.SetFont("Main");
                CardSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsLabel.SetTextScale(1f, 1f);
                CardSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            CardSoundsToggle = win.GetControlFactory().AddSlider("CardSounds", "MWIN_TEXBUT_DEFAULT", "", 240f, 20f, 385f, 45f);
            if (CardSoundsToggle != null)
            {
                CardSoundsToggle.SetWordWrap(true);
                CardSoundsToggle.SetFont("Main");
                CardSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsToggle.SetTextScale(1f, 1f);
                CardSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Second pair, 50 units below the first, at y 70.
            GameSoundsLabel = win.GetControlFactory().AddButton("GameSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Sounds", 15f, 70f, 220f, 45f);
            if (GameSoundsLabel != null)
            {
                GameSoundsLabel.SetWordWrap(true);
                GameSoundsLabel.SetFont("Main");
                GameSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsLabel.SetTextScale(1f, 1f);
                GameSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameSoundsToggle = win.GetControlFactory().AddSlider("GameSounds", "MWIN_TEXBUT_DEFAULT", " ", 240f, 70f, 385f, 45f);
            if (GameSoundsToggle != null)
            {
                GameSoundsToggle.SetWordWrap(true);
                GameSoundsToggle.SetFont("Main");
                GameSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsToggle.SetTextScale(1f, 1f);
                GameSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // From this row on SetWordWrap is not called. In this layout only the background and
            // the first two rows have word wrap enabled.
            MenuSoundsLabel = win.GetControlFactory().AddButton("MenuSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Menu Sounds", 15f, 120f, 220f, 45f);
            if (MenuSoundsLabel != null)
            {
                MenuSoundsLabel.SetFont("Main");
                MenuSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsLabel.SetTextScale(1f, 1f);
                MenuSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuSoundsToggle = win.GetControlFactory().AddSlider("MenuSounds", "MWIN_TEXBUT_DEFAULT", " ", 240f, 120f, 385f, 45f);
            if (MenuSoundsToggle != null)
            {
                MenuSoundsToggle.SetFont("Main");
                MenuSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsToggle.SetTextScale(1f, 1f);
                MenuSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // This pair is placed at y 225, while the GameMusic pair created after it is placed at
            // y 175.
            MenuMusicLabel = win.GetControlFactory().AddButton("MenuMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Menus", 15f, 225f, 220f, 45f);
            if (MenuMusicLabel != null)
            {
                MenuMusicLabel.SetFont("Main");
                MenuMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicLabel.SetTextScale(1f, 1f);
                MenuMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuMusicToggle = win.GetControlFactory().AddSlider("MenuMusic", "MWIN_TEXBUT_DEFAULT", " ", 240f, 225f, 385f, 45f);
            if (MenuMusicToggle != null)
            {
                MenuMusicToggle.SetFont("Main");
                MenuMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicToggle.SetTextScale(1f, 1f);
                MenuMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Placed at y 175, between the MenuSounds row at 120 and the MenuMusic row at 225.
            GameMusicLabel = win.GetControlFactory().AddButton("GameMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Game", 15f, 175f, 220f, 45f);
            if (GameMusicLabel != null)
            {
                GameMusicLabel.SetFont("Main");
                GameMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicLabel.SetTextScale(1f, 1f);
                GameMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameMusicToggle = win.GetControlFactory().AddSlider("GameMusic", "MWIN_TEXBUT_DEFAULT", " ", 240f, 175f, 385f, 45f);
            if (GameMusicToggle != null)
            {
                GameMusicToggle.SetFont("Main");
                GameMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicToggle.SetTextScale(1f, 1f);
                GameMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // The last row is 27 tall at y 285. The label is only 105 wide, from 135 to 240, for
            // the longest caption, and ShrinkToFit is applied to it and to its button.
            MusicInactiveLabel = win.GetControlFactory().AddButton("MusicWhenInactiveText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music on When App In Background", 135f, 285f, 105f, 27f);
            if (MusicInactiveLabel != null)
            {
                MusicInactiveLabel.SetFont("Main");
                MusicInactiveLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveLabel.SetTextScale(1f, 1f);
                MusicInactiveLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                MusicInactiveLabel.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            // Spans x 245 to 540, starting 5 units after the label's right edge at 240.
            MusicInactiveToggle = win.GetControlFactory().AddButton("MusicWhenInactive", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 245f, 285f, 295f, 27f);
            if (MusicInactiveToggle != null)
            {
                MusicInactiveToggle.SetFont("Main");
                MusicInactiveToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveToggle.SetTextScale(1f, 1f);
                MusicInactiveToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                MusicInactiveToggle.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            if (!allOk)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        
        /// Phone Landscape
        /// Row 1: 0, 180, 40, 30
        /// Row 2: 5, 35, 155, 50
        ///        165, 35, 460, 50
        /// Row 3: 5, 90, 155, 50
        ///        165, 90, 460, 50
        /// Row 4: 5, 145, 155, 50
        ///        165, 145, 460, 50
        /// Row 5: 5, 200, 155, 50
        ///        165, 200, 460, 50
        /// Row 6: 5, 255, 155, 50
        ///        165, 255, 460, 50
        /// Row 7: 135, 345, 105, 27
        ///        245, 345, 295, 27
        public Window CreatePhoneLandscapeWindow(WindowWorkspace topCol)
        {
            // Cleared first, so a failed AddWindow leaves MainWindow null.
            MainWindow = null;
            // Starts at Y 55 with height 425, ending at 480, with a title bar and back button like
            // phone portrait.
            Window.WindowOptions topWinParams = new Window.WindowOptions()
            {
                Placement = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 55f,
                Width = 640f,
                Height = 425f,
                HasTitleBar = true,
                BWR = false,
                HasBackButton = true,
                Anchor = Window.WindowAnchor.TopLeft,
                TextureName = "MWIN_TEXBUT_DEFAULT",
                FrameTextureName = "MWIN_TEXBUT_DEFAULT",
                BWw = null,
                TextStyle = "Main",
                Title = "General Options",
                TitleTextureName = "MWIN_TEXBUT_DEFAULT",
                BackText = "Back",
                BackAction = null,
                CloseAction = null,
                IconName = null,
                UserData = null
            };
            // Sets the collection to phone landscape before adding the window.
            topCol.SetLayout(DisplayProfile.Layout.PhoneLandscape);
            MainWindow = topCol.AddWindow("MainWin", in topWinParams);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(0f, 0f, 0f, 0.8f);
            MainWindow.SetScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetOffset(0f, 0f);
            if (!AddPhoneLandscapeControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Same DisplayOptions requirement as the other builders, with false as the second
            // argument.
            if (DisplayOptions.Settings.KeyboardNavigation)
            {
                MainWindow.EnableKeyboardNavigation(true, false);
            }
            MainWindow.SetHandler(this);
            return MainWindow;
        }
        
        /// <summary>
        /// Phone landscape rows are 50 tall with a 55-unit pitch at y 35, 90, 145, 200 and 255.
        /// Labels span x 5 to 160 and sliders 165 to 625. The Star-kind row sits at y 345 using the
        /// same x values as phone portrait. Failure handling matches the other Add*Controls
        /// methods.
        /// </summary>
        public bool AddPhoneLandscapeControls(Window win)
        {
            BackgroundPanel = null;
            CardSoundsLabel = null;
            CardSoundsToggle = null;
            GameSoundsLabel = null;
            GameSoundsToggle = null;
            MenuSoundsLabel = null;
            MenuSoundsToggle = null;
            MenuMusicLabel = null;
            MenuMusicToggle = null;
            GameMusicLabel = null;
            GameMusicToggle = null;
            MusicInactiveLabel = null;
            MusicInactiveToggle = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool allOk = true;
            // The background is a 40 by 30 rectangle at (0, 180) with ShrinkToFit, and unlike
            // phone portrait no word wrap.
            BackgroundPanel = win.GetControlFactory().AddButton("Bg", Button.ButtonKind.Space, "Back1", "", 0f, 180f, 40f, 30f);
            if (BackgroundPanel != null)
            {
                BackgroundPanel.SetFont("Main");
                BackgroundPanel.SetTextColour(0f, 0f, 0f, 0.8f);
                BackgroundPanel.SetTextScale(1f, 1f);
                BackgroundPanel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                BackgroundPanel.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            // Word wrap applies to the first two labels and sliders only. The label ends at 5 +
            // 155 = 160, 5 units before the slider.
            CardSoundsLabel = win.GetControlFactory().AddButton("CardSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Sounds", 5f, 35f, 155f, 50f);
            if (CardSoundsLabel != null)
            {
                CardSoundsLabel.SetWordWrap(true);
                CardSoundsLabel.SetFont("Main");
                CardSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsLabel.SetTextScale(1f, 1f);
                CardSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            CardSoundsToggle = win.GetControlFactory().AddSlider("CardSounds", "MWIN_TEXBUT_DEFAULT", " ", 165f, 35f, 460f, 50f);
            if (CardSoundsToggle != null)
            {
                CardSoundsToggle.SetWordWrap(true);
                CardSoundsToggle.SetFont("Main");
                CardSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsToggle.SetTextScale(1f, 1f);
                CardSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Second pair at y 90, 55 below the first.
            GameSoundsLabel = win.GetControlFactory().AddButton("GameSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Sounds", 5f, 90f, 155f, 50f);
            if (GameSoundsLabel != null)
            {
                GameSoundsLabel.SetWordWrap(true);
                GameSoundsLabel.SetFont("Main");
                GameSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsLabel.SetTextScale(1f, 1f);
                GameSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameSoundsToggle = win.GetControlFactory().AddSlider("GameSounds", "MWIN_TEXBUT_DEFAULT", " ", 165f, 90f, 460f, 50f);
            if (GameSoundsToggle != null)
            {
                GameSoundsToggle.SetWordWrap(true);
                GameSoundsToggle.SetFont("Main");
                GameSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsToggle.SetTextScale(1f, 1f);
                GameSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // From here on word wrap is not set. Pairs continue at y 145, 200 and 255.
            MenuSoundsLabel = win.GetControlFactory().AddButton("MenuSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Menu Sounds", 5f, 145f, 155f, 50f);
            if (MenuSoundsLabel != null)
            {
                MenuSoundsLabel.SetFont("Main");
                MenuSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsLabel.SetTextScale(1f, 1f);
                MenuSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuSoundsToggle = win.GetControlFactory().AddSlider("MenuSounds", "MWIN_TEXBUT_DEFAULT", " ", 165f, 145f, 460f, 50f);
            if (MenuSoundsToggle != null)
            {
                MenuSoundsToggle.SetFont("Main");
                MenuSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsToggle.SetTextScale(1f, 1f);
                MenuSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            MenuMusicLabel = win.GetControlFactory().AddButton("MenuMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Menus", 5f, 200f, 155f, 50f);
            if (MenuMusicLabel != null)
            {
                MenuMusicLabel.SetFont("Main");
                MenuMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicLabel.SetTextScale(1f, 1f);
                MenuMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuMusicToggle = win.GetControlFactory().AddSlider("MenuMusic", "MWIN_TEXBUT_DEFAULT", " ", 165f, 200f, 460f, 50f);
            if (MenuMusicToggle != null)
            {
                MenuMusicToggle.SetFont("Main");
                MenuMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicToggle.SetTextScale(1f, 1f);
                MenuMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            GameMusicLabel = win.GetControlFactory().AddButton("GameMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Game", 5f, 255f, 155f, 50f);
            if (GameMusicLabel != null)
            {
                GameMusicLabel.SetFont("Main");
                GameMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicLabel.SetTextScale(1f, 1f);
                GameMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameMusicToggle = win.GetControlFactory().AddSlider("GameMusic", "MWIN_TEXBUT_DEFAULT", " ", 165f, 255f, 460f, 50f);
            if (GameMusicToggle != null)
            {
                GameMusicToggle.SetFont("Main");
                GameMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicToggle.SetTextScale(1f, 1f);
                GameMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // The last row is 27 tall at y 345, from 345 to 372. Label x 135 to 240 and button x
            // 245 to 540 repeat the phone portrait columns, and both get ShrinkToFit.
            MusicInactiveLabel = win.GetControlFactory().AddButton("MusicWhenInactiveText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music on When App In Background", 135f, 345f, 105f, 27f);
            if (MusicInactiveLabel != null)
            {
                MusicInactiveLabel.SetFont("Main");
                MusicInactiveLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveLabel.SetTextScale(1f, 1f);
                MusicInactiveLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                MusicInactiveLabel.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            MusicInactiveToggle = win.GetControlFactory().AddButton("MusicWhenInactive", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 245f, 345f, 295f, 27f);
            if (MusicInactiveToggle != null)
            {
                MusicInactiveToggle.SetFont("Main");
                MusicInactiveToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveToggle.SetTextScale(1f, 1f);
                MusicInactiveToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                MusicInactiveToggle.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            if (!allOk)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        
        /// Tablet Portrait
        /// Row 1: 20, 5, 600, 200
        /// Row 2: 25, 20, 155, 30
        ///        185, 20, 415, 30
        /// Row 3: 25, 55, 155, 30
        ///        185, 55, 415, 30
        /// Row 4: 25, 90, 155, 30
        ///        185, 90, 415, 30
        /// Row 5: 25, 125, 155, 30
        ///        185, 125, 415, 30
        /// Row 6: 25, 160, 155, 30
        ///        185, 160, 415, 30
        /// Row 7: 120, 190, 30, 10
        ///        195, 190, 350, 10
        public Window CreateTabletPortraitWindow(WindowWorkspace topCol)
        {
            // Cleared first, so a failed AddWindow leaves MainWindow null.
            MainWindow = null;
            // Starts at Y 35 with height 445, ending at 480. Unlike the other four layouts the
            // title text here reads Sound Options, and it uses the MWIN_TEXBUT_NONE title texture.
            Window.WindowOptions topWinParams = new Window.WindowOptions()
            {
                Placement = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 35f,
                Width = 640f,
                Height = 445f,
                HasTitleBar = true,
                BWR = false,
                HasBackButton = true,
                Anchor = Window.WindowAnchor.TopLeft,
                TextureName = "MWIN_TEXBUT_DEFAULT",
                FrameTextureName = "MWIN_TEXBUT_DEFAULT",
                BWw = null,
                TextStyle = "Main",
                Title = "Sound Options",
                TitleTextureName = "MWIN_TEXBUT_NONE",
                BackText = "Back",
                BackAction = null,
                CloseAction = null,
                IconName = null,
                UserData = null
            };
            // Sets the collection to tablet portrait before adding the window.
            topCol.SetLayout(DisplayProfile.Layout.TabletPortrait);
            MainWindow = topCol.AddWindow("MainWin", in topWinParams);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(0f, 0f, 0f, 0.8f);
            MainWindow.SetScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetOffset(0f, 0f);
            if (!AddTabletPortraitControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Same DisplayOptions requirement as the other builders, with false as the second
            // argument.
            if (DisplayOptions.Settings.KeyboardNavigation)
            {
                MainWindow.EnableKeyboardNavigation(true, false);
            }
            MainWindow.SetHandler(this);
            return MainWindow;
        }
        
        /// <summary>
        /// Tablet portrait rows are 30 tall with a 35-unit pitch at y 20, 55, 90, 125 and 160.
        /// Labels span x 25 to 180 and sliders 185 to 600. The Star-kind row at y 190 is only 10
        /// tall and ends at 200, inside the background. Failure handling matches the other
        /// Add*Controls methods.
        /// </summary>
        public bool AddTabletPortraitControls(Window win)
        {
            BackgroundPanel = null;
            CardSoundsLabel = null;
            CardSoundsToggle = null;
            GameSoundsLabel = null;
            GameSoundsToggle = null;
            MenuSoundsLabel = null;
            MenuSoundsToggle = null;
            MenuMusicLabel = null;
            MenuMusicToggle = null;
            GameMusicLabel = null;
            GameMusicToggle = null;
            MusicInactiveLabel = null;
            MusicInactiveToggle = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool allOk = true;
            // The background spans x 20 to 620 and y 5 to 205, enclosing every row, including the
            // last one ending at 190 + 10 = 200.
            BackgroundPanel = win.GetControlFactory().AddButton("Bg", Button.ButtonKind.Space, "Back1", "", 20f, 5f, 600f, 200f);
            if (BackgroundPanel != null)
            {
                BackgroundPanel.SetFont("Main");
                BackgroundPanel.SetTextColour(0f, 0f, 0f, 0.8f);
                BackgroundPanel.SetTextScale(1f, 1f);
                BackgroundPanel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Word wrap is set on the first two labels and sliders only. The label ends at 25 +
            // 155 = 180, 5 units before the slider at 185.
            CardSoundsLabel = win.GetControlFactory().AddButton("CardSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Sounds", 25f, 20f, 155f, 30f);
            if (CardSoundsLabel != null)
            {
                CardSoundsLabel.SetWordWrap(true);
                CardSoundsLabel.SetFont("Main");
                CardSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsLabel.SetTextScale(1f, 1f);
                CardSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            CardSoundsToggle = win.GetControlFactory().AddSlider("CardSounds", "MWIN_TEXBUT_DEFAULT", " ", 185f, 20f, 415f, 30f);
            if (CardSoundsToggle != null)
            {
                CardSoundsToggle.SetWordWrap(true);
                CardSoundsToggle.SetFont("Main");
                CardSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsToggle.SetTextScale(1f, 1f);
                CardSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            GameSoundsLabel = win.GetControlFactory().AddButton("GameSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Sounds", 25f, 55f, 155f, 30f);
            if (GameSoundsLabel != null)
            {
                GameSoundsLabel.SetWordWrap(true);
                GameSoundsLabel.SetFont("Main");
                GameSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsLabel.SetTextScale(1f, 1f);
                GameSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameSoundsToggle = win.GetControlFactory().AddSlider("GameSounds", "MWIN_TEXBUT_DEFAULT", " ", 185f, 55f, 415f, 30f);
            if (GameSoundsToggle != null)
            {
                GameSoundsToggle.SetWordWrap(true);
                GameSoundsToggle.SetFont("Main");
                GameSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsToggle.SetTextScale(1f, 1f);
                GameSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Third pair at y 90. From here on no word wrap is set.
            MenuSoundsLabel = win.GetControlFactory().AddButton("MenuSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Menu Sounds", 25f, 90f, 155f, 30f);
            if (MenuSoundsLabel != null)
            {
                MenuSoundsLabel.SetFont("Main");
                MenuSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsLabel.SetTextScale(1f, 1f);
                MenuSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuSoundsToggle = win.GetControlFactory().AddSlider("MenuSounds", "MWIN_TEXBUT_DEFAULT", " ", 185f, 90f, 415f, 30f);
            if (MenuSoundsToggle != null)
            {
                MenuSoundsToggle.SetFont("Main");
                MenuSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsToggle.SetTextScale(1f, 1f);
                MenuSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            MenuMusicLabel = win.GetControlFactory().AddButton("MenuMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Menus", 25f, 125f, 155f, 30f);
            if (MenuMusicLabel != null)
            {
                MenuMusicLabel.SetFont("Main");
                MenuMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicLabel.SetTextScale(1f, 1f);
                MenuMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuMusicToggle = win.GetControlFactory().AddSlider("MenuMusic", "MWIN_TEXBUT_DEFAULT", " ", 185f, 125f, 415f, 30f);
            if (MenuMusicToggle != null)
            {
                MenuMusicToggle.SetFont("Main");
                MenuMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicToggle.SetTextScale(1f, 1f);
                MenuMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Fifth pair at y 160, ending at 190 where the last row begins.
            GameMusicLabel = win.GetControlFactory().AddButton("GameMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Game", 25f, 160f, 155f, 30f);
            if (GameMusicLabel != null)
            {
                GameMusicLabel.SetFont("Main");
                GameMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicLabel.SetTextScale(1f, 1f);
                GameMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameMusicToggle = win.GetControlFactory().AddSlider("GameMusic", "MWIN_TEXBUT_DEFAULT", " ", 185f, 160f, 415f, 30f);
            if (GameMusicToggle != null)
            {
                GameMusicToggle.SetFont("Main");
                GameMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicToggle.SetTextScale(1f, 1f);
                GameMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // The label is 30 by 10 at (120, 190) with ShrinkToFit. Its right edge at 150 leaves
            // 45 units before the Star-kind button at 195.
            MusicInactiveLabel = win.GetControlFactory().AddButton("MusicWhenInactiveText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music on When App In Background", 120f, 190f, 30f, 10f);
            if (MusicInactiveLabel != null)
            {
                MusicInactiveLabel.SetFont("Main");
                MusicInactiveLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveLabel.SetTextScale(1f, 1f);
                MusicInactiveLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                MusicInactiveLabel.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            // Spans x 195 to 545 at the same 10-unit height, with ShrinkToFit.
            MusicInactiveToggle = win.GetControlFactory().AddButton("MusicWhenInactive", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 195f, 190f, 350f, 10f);
            if (MusicInactiveToggle != null)
            {
                MusicInactiveToggle.SetFont("Main");
                MusicInactiveToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveToggle.SetTextScale(1f, 1f);
                MusicInactiveToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                MusicInactiveToggle.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            if (!allOk)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        
        /// Tablet Landscape
        /// Row 1: 85, 5, 470, 220
        /// Row 2: 90, 15, 130, 35
        ///        225, 15, 315, 35
        /// Row 3: 90, 55, 130, 35
        ///        225, 55, 315, 35
        /// Row 4: 90, 95, 130, 35
        ///        225, 95, 315, 35
        /// Row 5: 90, 135, 130, 35
        ///        225, 135, 315, 35
        /// Row 6: 90, 175, 130, 35
        ///        225, 175, 315, 35
        /// Row 7: 135, 210, 35, 15
        ///        225, 210, 315, 15
        public Window CreateTabletLandscapeWindow(WindowWorkspace topCol)
        {
            // Cleared first, so a failed AddWindow leaves MainWindow null.
            MainWindow = null;
            // Starts at Y 40 with height 440, ending at 480, with a title bar using the
            // MWIN_TEXBUT_NONE title texture and a back button.
            Window.WindowOptions topWinParams = new Window.WindowOptions()
            {
                Placement = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 40f,
                Width = 640f,
                Height = 440f,
                HasTitleBar = true,
                BWR = false,
                HasBackButton = true,
                Anchor = Window.WindowAnchor.TopLeft,
                TextureName = "MWIN_TEXBUT_DEFAULT",
                FrameTextureName = "MWIN_TEXBUT_DEFAULT",
                BWw = null,
                TextStyle = "Main",
                Title = "General Options",
                TitleTextureName = "MWIN_TEXBUT_NONE",
                BackText = "Back",
                BackAction = null,
                CloseAction = null,
                IconName = null,
                UserData = null
            };
            // Sets the collection to tablet landscape before adding the window.
            topCol.SetLayout(DisplayProfile.Layout.TabletLandscape);
            MainWindow = topCol.AddWindow("MainWin", in topWinParams);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(0f, 0f, 0f, 0.8f);
            MainWindow.SetScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetOffset(0f, 0f);
            if (!AddTabletLandscapeControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Same DisplayOptions requirement as the other builders, with false as the second
            // argument.
            if (DisplayOptions.Settings.KeyboardNavigation)
            {
                MainWindow.EnableKeyboardNavigation(true, false);
            }
            MainWindow.SetHandler(this);
            return MainWindow;
        }
        
        /// <summary>
        /// Tablet landscape rows are 35 tall with a 40-unit pitch at y 15, 55, 95, 135 and 175.
        /// Labels span x 90 to 220 and sliders 225 to 540. The Star-kind row at y 210 is 15 tall
        /// and ends at 225, exactly the background's bottom edge of 5 + 220. Failure handling
        /// matches the other Add*Controls methods.
        /// </summary>
        public bool AddTabletLandscapeControls(Window win)
        {
            BackgroundPanel = null;
            CardSoundsLabel = null;
            CardSoundsToggle = null;
            GameSoundsLabel = null;
            GameSoundsToggle = null;
            MenuSoundsLabel = null;
            MenuSoundsToggle = null;
            MenuMusicLabel = null;
            MenuMusicToggle = null;
            GameMusicLabel = null;
            GameMusicToggle = null;
            MusicInactiveLabel = null;
            MusicInactiveToggle = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool allOk = true;
            // The background spans x 85 to 555 and y 5 to 225, enclosing the label and slider
            // columns with 5 units to spare on the left and 15 on the right.
            BackgroundPanel = win.GetControlFactory().AddButton("Bg", Button.ButtonKind.Space, "Back1", "", 85f, 5f, 470f, 220f);
            if (BackgroundPanel != null)
            {
                BackgroundPanel.SetFont("Main");
                BackgroundPanel.SetTextColour(0f, 0f, 0f, 0.8f);
                BackgroundPanel.SetTextScale(1f, 1f);
                BackgroundPanel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Word wrap is set on the first two labels and sliders only. The label ends at 90 +
            // 130 = 220, 5 units before the slider at 225.
            CardSoundsLabel = win.GetControlFactory().AddButton("CardSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Card Sounds", 90f, 15f, 130f, 35f);
            if (CardSoundsLabel != null)
            {
                CardSoundsLabel.SetWordWrap(true);
                CardSoundsLabel.SetFont("Main");
                CardSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsLabel.SetTextScale(1f, 1f);
                CardSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            CardSoundsToggle = win.GetControlFactory().AddSlider("CardSounds", "MWIN_TEXBUT_DEFAULT", " ", 225f, 15f, 315f, 35f);
            if (CardSoundsToggle != null)
            {
                CardSoundsToggle.SetWordWrap(true);
                CardSoundsToggle.SetFont("Main");
                CardSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                CardSoundsToggle.SetTextScale(1f, 1f);
                CardSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            GameSoundsLabel = win.GetControlFactory().AddButton("GameSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Sounds", 90f, 55f, 130f, 35f);
            if (GameSoundsLabel != null)
            {
                GameSoundsLabel.SetWordWrap(true);
                GameSoundsLabel.SetFont("Main");
                GameSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsLabel.SetTextScale(1f, 1f);
                GameSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameSoundsToggle = win.GetControlFactory().AddSlider("GameSounds", "MWIN_TEXBUT_DEFAULT", " ", 225f, 55f, 315f, 35f);
            if (GameSoundsToggle != null)
            {
                GameSoundsToggle.SetWordWrap(true);
                GameSoundsToggle.SetFont("Main");
                GameSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameSoundsToggle.SetTextScale(1f, 1f);
                GameSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // Third pair at y 95. From here on no word wrap is set.
            MenuSoundsLabel = win.GetControlFactory().AddButton("MenuSoundsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Menu Sounds", 90f, 95f, 130f, 35f);
            if (MenuSoundsLabel != null)
            {
                MenuSoundsLabel.SetFont("Main");
                MenuSoundsLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsLabel.SetTextScale(1f, 1f);
                MenuSoundsLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuSoundsToggle = win.GetControlFactory().AddSlider("MenuSounds", "MWIN_TEXBUT_DEFAULT", " ", 225f, 95f, 315f, 35f);
            if (MenuSoundsToggle != null)
            {
                MenuSoundsToggle.SetFont("Main");
                MenuSoundsToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuSoundsToggle.SetTextScale(1f, 1f);
                MenuSoundsToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            MenuMusicLabel = win.GetControlFactory().AddButton("MenuMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Menus", 90f, 135f, 130f, 35f);
            if (MenuMusicLabel != null)
            {
                MenuMusicLabel.SetFont("Main");
                MenuMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicLabel.SetTextScale(1f, 1f);
                MenuMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            MenuMusicToggle = win.GetControlFactory().AddSlider("MenuMusic", "MWIN_TEXBUT_DEFAULT", " ", 225f, 135f, 315f, 35f);
            if (MenuMusicToggle != null)
            {
                MenuMusicToggle.SetFont("Main");
                MenuMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MenuMusicToggle.SetTextScale(1f, 1f);
                MenuMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            GameMusicLabel = win.GetControlFactory().AddButton("GameMusicText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music in Game", 90f, 175f, 130f, 35f);
            if (GameMusicLabel != null)
            {
                GameMusicLabel.SetFont("Main");
                GameMusicLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicLabel.SetTextScale(1f, 1f);
                GameMusicLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
            {
                allOk = false;
            }
            GameMusicToggle = win.GetControlFactory().AddSlider("GameMusic", "MWIN_TEXBUT_DEFAULT", " ", 225f, 175f, 315f, 35f);
            if (GameMusicToggle != null)
            {
                GameMusicToggle.SetFont("Main");
                GameMusicToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                GameMusicToggle.SetTextScale(1f, 1f);
                GameMusicToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                allOk = false;
            }
            // The label is 35 by 15 at (135, 210) with ShrinkToFit, ending at x 170.
            MusicInactiveLabel = win.GetControlFactory().AddButton("MusicWhenInactiveText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Music on When App In Background", 135f, 210f, 35f, 15f);
            if (MusicInactiveLabel != null)
            {
                MusicInactiveLabel.SetFont("Main");
                MusicInactiveLabel.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveLabel.SetTextScale(1f, 1f);
                MusicInactiveLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                MusicInactiveLabel.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            // Spans x 225 to 540, the same columns as the sliders above, at 15 units tall with
            // ShrinkToFit.
            MusicInactiveToggle = win.GetControlFactory().AddButton("MusicWhenInactive", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 225f, 210f, 315f, 15f);
            if (MusicInactiveToggle != null)
            {
                MusicInactiveToggle.SetFont("Main");
                MusicInactiveToggle.SetTextColour(0f, 0f, 0f, 0.8f);
                MusicInactiveToggle.SetTextScale(1f, 1f);
                MusicInactiveToggle.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                MusicInactiveToggle.ShrinkToFit();
            }
            else
            {
                allOk = false;
            }
            if (!allOk)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Resets the collection, the window and all thirteen control references, but not
        /// DisplayOptions, which the constructors clear themselves before calling this. Only the
        /// panel's references are dropped. Nothing is removed from any collection or window.
        /// </summary>
        public override void OnLoad()
        {
            SoundsCollection = null;
            MainWindow = null;
            BackgroundPanel = null;
            CardSoundsLabel = null;
            CardSoundsToggle = null;
            GameSoundsLabel = null;
            GameSoundsToggle = null;
            MenuSoundsLabel = null;
            MenuSoundsToggle = null;
            MenuMusicLabel = null;
            MenuMusicToggle = null;
            GameMusicLabel = null;
            GameMusicToggle = null;
            MusicInactiveLabel = null;
            MusicInactiveToggle = null;
        }
    }
}
