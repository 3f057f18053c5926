/*
 * Builds and holds the modal About window for a screen control, choosing one of five fixed layouts
 * from the window manager's layout value. OnHostReady passes the manager to BuildAboutGroup, which
 * adds an About collection to a desktop and calls one Create*Window method. That method fills in
 * the window options, adds and styles the window, calls the matching Populate*Window method to add
 * sixteen text and box buttons, and makes this object the window's responder. The workspace, the
 * window and every button are kept in fields that each rebuild clears first and then overwrites.
 * The Create methods read the display profile stored by the constructors or BindContext, so
 * binding must come first.
 */
using System;
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus {
    //-------------------------------------------------------------------
    public class AboutScreen : Control {
        //-------------------------------------------------------------------
        public DisplayProfile config;

        /// <summary>
        /// Set only when BuildAboutGroup finishes with a workspace. That method and OnLoad both
        /// clear it first, so after a failed build it is null rather than pointing at the workspace
        /// from an earlier build.
        /// </summary>
        public WindowWorkspace aboutGroup;

        /// <summary>
        /// Cleared at the start of each Create*Window method and then assigned from AddWindow. It
        /// is null when window creation fails, and otherwise refers to the window built most
        /// recently, whichever layout that was.
        /// </summary>
        public Window mainWindow;

        /// <summary>
        /// The sixteen button fields below are filled by whichever Populate*Window method ran last.
        /// Each Populate method first sets all of them to null, so a field stays null when its
        /// AddButton call returned null or when no window was given.
        /// </summary>
        public Button frameButton;   // Background
        public Button titleButton;   // Title
        public Button versionButton;   // Version
        /// <summary>
        /// BoxCreated, BoxRest and BoxExtra have empty text and are added just before the labels
        /// placed over their area. Taking the four AddButton numbers as left, top, width and
        /// height, the desktop box spans 180 to 460 across (180 + 280), and its labels start at
        /// 210.
        /// </summary>
        public Button boxCreatedButton;   // Box Created
        public Button created1Button;   // Created1
        public Button created2Button;   // Created2
        /// <summary>
        /// BoxRest and the four credit labels after it are hidden in both phone layouts. They are
        /// still created there, at small sizes near the left edge, so these fields are non-null
        /// after a successful populate in every layout.
        /// </summary>
        public Button boxRestButton;   // Box Rest
        public Button decks1Button;   // Decks1
        public Button decks2Button;   // Decks2
        public Button card1Button;   // Card1
        public Button card2Button;   // Card2
        /// <summary>
        /// BoxExtra groups Extra1, Extra2 and ExtraAction. Which of these gets SetValueUpdate
        /// depends on the layout: Extra2 in desktop, ExtraAction in phone landscape and both tablet
        /// layouts, and none in phone portrait.
        /// </summary>
        public Button boxExtraButton;   // Box Extra
        public Button extra1Button;   // Extra1
        public Button extra2Button;   // Extra2
        /// <summary>
        /// ExtraAction is the only button created with ButtonKind.Word, in every layout; all the
        /// other buttons use ButtonKind.Space. OnCommand below still returns false when it is
        /// pressed.
        /// </summary>
        public Button extraActionButton;   // ExtraAction
        public Button copyrightButton;   // Copyright

        //-------------------------------------------------------------------
        // Constructors
        public AboutScreen(WindowManager manager, ScreenHost host) : base(manager, host) {
            // config is cleared before anything else, so a constructor that finds no window leaves
            // it null. Every Create*Window method later reads config.Display, so one of the
            // binding paths must set config before a window is built.
            config = null;
            {
                // Runs the override below, which nulls the workspace, the window and all sixteen
                // button fields, so binding starts from a known empty state.
                this.OnLoad();
            }
            // A null host skips binding. The inherited window field then keeps whatever value the
            // base constructor gave it, and the check below decides from that field whether config
            // gets filled.
            if (host != null) {
                this.BindContext(host);
            }
            if (window != null) {
                // For a bound host this repeats the assignment BindContext already made from the
                // same window. Without a host it is the only place where config can come from the
                // window.
                config = window.Profile;
            }
        }

        /// <summary>
        /// Runs the same steps as the constructor above (reset, bind, read the profile), but the
        /// base class receives only the host and no window manager.
        /// </summary>
        public AboutScreen(ScreenHost host) : base(host) {
            config = null;
            {
                this.OnLoad();
            }
            if (host != null) {
                this.BindContext(host);
            }
            if (window != null) {
                // As above, config stays null unless the inherited window field is set by this
                // point.
                config = window.Profile;
            }
        }


        //-------------------------------------------------------------------
        // UI Elements
        public void BindContext(ScreenHost host) {
            // This only logs when the condition fails. The calls below still run and expect a host.
            Log2.LogCondition((host != null) && (host.GetWindow() != null), "");
            base.BindContext(host);
            // Window and config are refreshed on every call, so rebinding to another host replaces
            // both rather than keeping the old values.
            window = host.GetWindow();
            // A missing window makes config null, not stale. The Create*Window methods read
            // config.Display, so a window must be present before one of them runs.
            config = window != null ? window.Profile : null;
        }

        public bool BindAndShow(ScreenHost host, ScreenId screen) {
            // Binds before showing, so window and config are current when the host receives this
            // object. A null host is logged here, but the calls below still run.
            Log2.LogCondition(host != null, "");
            this.BindContext(host);
            // The screen id is passed through unchanged together with this object, and the method
            // returns exactly what ShowScreen reports.
            return host.ShowScreen(screen, this);
        }

        //-------------------------------------------------------------------
        // Core Work
        public override void OnLoad() {
            // Resets every reference this class owns: the workspace, the window and all sixteen
            // buttons. It calls nothing on the window manager or on the workspace, so only this
            // object's references are dropped.
            aboutGroup = null;
            mainWindow = null;
            frameButton = null;
            titleButton = null;
            versionButton = null;
            boxCreatedButton = null;
            created1Button = null;
            created2Button = null;
            boxRestButton = null;
            decks1Button = null;
            decks2Button = null;
            card1Button = null;
            card2Button = null;
            boxExtraButton = null;
            extra1Button = null;
            extra2Button = null;
            extraActionButton = null;
            copyrightButton = null;
        }

        /// <summary>
        /// The data object is ignored and no field changes, so the label texts set by the Populate
        /// methods, including the Extra2 placeholder, are not updated here.
        /// </summary>
        public override void OnData(object data) {
        }

        /// <summary>
        /// Empty: this class does no work of its own on a redraw.
        /// </summary>
        public override void OnRedraw() {
        }

        /// <summary>
        /// Empty: every input event that reaches this method is dropped without changing any field.
        /// </summary>
        public override void OnEvent(InputEvent inputEvent) {
        }

        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot) {
            // Returns false for every button and snapshot, including the Word-kind ExtraAction
            // button, so this class never reports a command as handled.
            return false;
        }

        //-------------------------------------------------------------------
        public override bool OnHostReady(WindowManager manager) {
            // A missing manager is logged and returns false before anything is built, and
            // aboutGroup keeps its previous value.
            if (manager == null) {
                Log2.LogStep("No mwin");
                return false;
            }
            // The default desktop is fetched here and passed in. If it is null, BuildAboutGroup
            // asks the manager again and fails with a log when it is still null. Success means
            // only that the About collection was added: the window from the Create method is not
            // checked, so a failed AddWindow still yields true.
            if (this.BuildAboutGroup(manager, manager.GetDefaultDesktop()) == null) {
                return false;
            }
            return true;
        }

        public WindowWorkspace BuildAboutGroup(WindowManager manager, PopupCollectionManager collections) {
            // Cleared first so that every early return leaves aboutGroup null rather than pointing
            // at a workspace from an earlier build.
            aboutGroup = null;
            if (manager == null) {
                Log2.LogStep("No mwin");
                return null;
            }
            PopupCollectionManager desktop;
            // A collection manager passed in by the caller takes priority; the manager's default
            // desktop is used only as the fallback. A null argument from OnHostReady therefore
            // leads to a second lookup of the default desktop.
            if (collections != null) {
                desktop = collections;
            }
            else {
                desktop = manager.GetDefaultDesktop();
                if (desktop == null) {
                    // Without a desktop no collection can be added, so the method returns null and
                    // aboutGroup stays null.
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            //------------------------------
            WindowWorkspace workspace = desktop.AddCollection("About");
            //------------------------------
            if (workspace != null) {
                // handled records whether a branch below built a window, so the fallback blocks
                // further down run only when none did.
                bool handled = false;
                // The workspace first takes the manager's layout. Each Create method then sets its
                // own fixed layout, which equals this value for the five named layouts but becomes
                // Desktop when the desktop fallback runs.
                workspace.SetLayout(manager.GetLayout());
                // These are separate if statements, not an else-if chain, and each one reads
                // GetLayout again. With one stable layout value only one of the five can match:
                // PhoneLandscape, for example, passes the desktop and phone portrait checks and
                // builds the 640 by 425 phone landscape window.
                if (manager.GetLayout() == DisplayProfile.Layout.Desktop) {
                    this.CreateDesktopWindow(workspace);
                    handled = true;
                }
                if (manager.GetLayout() == DisplayProfile.Layout.PhonePortrait) {
                    this.CreatePhonePortraitWindow(workspace);
                    handled = true;
                }
                if (manager.GetLayout() == DisplayProfile.Layout.PhoneLandscape) {
                    this.CreatePhoneLandscapeWindow(workspace);
                    handled = true;
                }
                if (manager.GetLayout() == DisplayProfile.Layout.TabletPortrait) {
                    this.CreateTabletPortraitWindow(workspace);
                    handled = true;
                }
                if (manager.GetLayout() == DisplayProfile.Layout.TabletLandscape) {
                    this.CreateTabletLandscapeWindow(workspace);
                    handled = true;
                }
                //------------------------------
                // Previously-undefined layout
                if (!handled && (manager.GetLayout() == DisplayProfile.Layout.TabletPortrait)) {
                    this.CreatePhonePortraitWindow(workspace);
                    handled = true;
                }
                if (!handled && (manager.GetLayout() == DisplayProfile.Layout.TabletLandscape)) {
                    this.CreatePhoneLandscapeWindow(workspace);
                    handled = true;
                }
                //-------------------------------
                // Fallback for no layout setting
                if (!handled) {
                    // Any layout value that matched nothing above gets the desktop window.
                    // CreateDesktopWindow then sets the workspace layout to Desktop, replacing the
                    // value set at the top of this block.
                    this.CreateDesktopWindow(workspace);
                    handled = true;
                }
            }
            else {
                // When the collection cannot be added, no window is attempted and the method
                // returns null, with aboutGroup still null.
                Log2.LogStep("Could not create collection 'About'");
                return null;
            }
            // Reached whether or not the chosen Create method produced a window, so a non-null
            // result guarantees only the collection; mainWindow shows whether the window itself
            // exists.
            aboutGroup = workspace;
            return workspace;
        }

        //-------------------------------------------------------------------
        // Select a UI window structure, Create UI for layout, Add Actions
        public bool ArrangeForLayout(DisplayProfile.Layout layout, Window win) {
            // Repopulates a window the caller already holds, using the same layout dispatch as
            // BuildAboutGroup but calling Populate methods instead of Create methods. No window
            // options, styling, full-screen setting, workspace layout or responder are applied
            // here.
            if (win == null) {
                // A null window is reported through the note logger, and the method returns false
                // without touching the button fields.
                Log2.LogNoteF(null);
                return false;
            }
            //------------------------------
            // Fallback
            bool handled = false;
            //------------------------------
            if (layout == DisplayProfile.Layout.Desktop) {
                // Each match sets handled, so the later fallbacks are skipped. The Populate result
                // is not kept, which means a true result says that a Populate method ran, not that
                // all sixteen buttons were added.
                this.PopulateDesktopWindow(win);
                handled = true;
            }
            if (layout == DisplayProfile.Layout.PhonePortrait) {
                this.PopulatePhonePortraitWindow(win);
                handled = true;
            }
            if (layout == DisplayProfile.Layout.PhoneLandscape) {
                this.PopulatePhoneLandscapeWindow(win);
                handled = true;
            }
            if (layout == DisplayProfile.Layout.TabletPortrait) {
                this.PopulateTabletPortraitWindow(win);
                handled = true;
            }
            if (layout == DisplayProfile.Layout.TabletLandscape) {
                this.PopulateTabletLandscapeWindow(win);
                handled = true;
            }
            //------------------------------
            // Previously-undefined layout
            if (!handled && (layout == DisplayProfile.Layout.TabletPortrait)) {
                // As in BuildAboutGroup, these tablet-to-phone fallbacks run only while handled is
                // still false.
                this.PopulatePhonePortraitWindow(win);
                handled = true;
            }
            if (!handled && (layout == DisplayProfile.Layout.TabletLandscape)) {
                this.PopulatePhoneLandscapeWindow(win);
                handled = true;
            }
            //-------------------------------
            // Fallback for no layout setting
            if (!handled) {
                // Any other layout value gets the desktop arrangement, so once the null-window
                // check is passed, every path ends with handled true.
                this.PopulateDesktopWindow(win);
                handled = true;
            }
            //------------------------------
            return handled;
        }

        public Window CreateDesktopWindow(WindowWorkspace workspace) {
            // Cleared first so that a failed AddWindow leaves mainWindow null instead of the
            // window from an earlier build.
            mainWindow = null;
            //------------------------------
            Window.WindowOptions options = new Window.WindowOptions();
            //** Manual Changes Begin: MainWin Const Style **
            options.Placement = Window.WindowAnchor2.Standard;
            options.LayerDepth = 0f;    // Layer-Depth
            // Top plus Height is 480 here (30 + 450) and in each of the other Create methods, for
            // example 50 + 430 in phone portrait. Changing one of the two without the other breaks
            // that shared sum.
            options.Top = 30f;
            // All five layouts use a width of 640, and the button coordinates rely on it. The
            // desktop frame at left 170 and width 300 leaves 170 on each side: 170 + 300 + 170 =
            // 640.
            options.Width = 640f;
            options.Height = 450f;
            options.Anchor = Window.WindowAnchor.Centre;
            // IsModal is true in every layout, and OK and Cancel texts are null in all of them, so
            // BackText is the only dialog text supplied.
            options.IsModal = true;
            options.MultiCollection = false;    // MultiCollection
            options.Visible = true;
            options.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            options.ButtonTexture = "MWIN_TEXBUT_DEFAULT";
            options.FocusTexture = null;
            // MWIN_TEXBUT_NONE is used here and in both tablet windows, while both phone windows
            // use MWIN_TEXBUT_DEFAULT for this option.
            options.BWT = "MWIN_TEXBUT_NONE";
            options.FontName = "Main";
            options.Title = "About";
            options.BackText = "Back";
            options.OkText = null;
            options.CancelText = null;
            options.BWx = null;
            options.Tag = null;
            //** Manual Changes End   **
            workspace.SetLayout(DisplayProfile.Layout.Desktop);
            // The workspace is switched to Desktop just before the window is added, so a window
            // built through the fallback path is still registered under Desktop. All five Create
            // methods add the window under the same name, MainWin.
            mainWindow = workspace.AddWindow("MainWin", options);
            //------------------------------
            if (mainWindow == null) {
                Log2.LogStep("Could not add window");
                return null;
            }
            //------------------------------
            mainWindow.SetBackgroundColour(0f, 0f, 0f, 0.8f);  // Adjust background coloring
            mainWindow.SetScale(1f, 1f);  // Adjust Scale
            // The desktop background set just above is black at 0.8 alpha, while the four other
            // layouts use white at the same alpha.
            mainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            mainWindow.SetPosition(0f, 0f);  // Adjust Position
            //------------------------------
            // Add Buttons.
            if (!this.PopulateDesktopWindow(mainWindow)) {
                // A populate failure is only logged. The window is still made full screen if
                // needed, wired to this responder and returned, carrying whichever buttons were
                // added.
                Log2.LogStep("Could not add buttons to window");
            }
            //------------------------------
            if (config.Display.IsViewportScreen) {
                // Requires config to have been set by a constructor or BindContext. The desktop
                // window passes true for both full-screen arguments, whereas the four other
                // layouts pass true and false.
                mainWindow.SetFullScreen(true, true);  // Show full screen for vp-screen.
            }
            //------------------------------
            mainWindow.SetResponder(this);  // Assign responder
            //------------------------------
            return mainWindow;
        }

        public bool PopulateDesktopWindow(Window win) {
            // Every button field is cleared before the window check. A null window therefore
            // returns false with all sixteen fields null, and a partial failure leaves null only
            // in the fields whose AddButton call failed.
            frameButton = null;
            //------------------------------
            titleButton = null;
            versionButton = null;
            //------------------------------
            boxCreatedButton = null;
            created1Button = null;
            created2Button = null;
            //------------------------------
            boxRestButton = null;
            decks1Button = null;
            decks2Button = null;
            //------------------------------
            card1Button = null;
            card2Button = null;
            boxExtraButton = null;
            //------------------------------
            extra1Button = null;
            extra2Button = null;
            extraActionButton = null;
            //------------------------------
            copyrightButton = null;
            //------------------------------
            if (win == null) {
                // Checked after the reset, so passing null also drops this object's references to
                // buttons from an earlier populate.
                Log2.LogStep("No window");
                return false;
            }
            //------------------------------
            // Fallback
            bool ok = true;
            //------------------------------
            // On Screen Texts/Buttons. Any could Fail ...
            #region On Screen Texts/Buttons.
            {
                frameButton = win.GetButtons().AddButton("Frame1", Button.ButtonKind.Space, "StdButtonBack", "", 170f, 30f, 300f, 390f);
                if (frameButton != null) {
                    frameButton.SetFontName("Main");
                    frameButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    frameButton.SetTextScale(1f, 1f);
                    frameButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    // ok is only ever cleared, never set back to true, so one failed AddButton
                    // makes the whole method return false while the remaining buttons are still
                    // attempted.
                    ok = false;
                }
                //------------------------------
                titleButton = win.GetButtons().AddButton("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TELRILIA\' HEARTS", 195f, 35f, 253f, 37f);
                // Title and Created2 are the two buttons scaled by 1.3 in every layout; all the
                // others use 1 or 0.9.
                if (titleButton != null) {
                    titleButton.SetFontName("Main");
                    titleButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    titleButton.SetTextScale(1.3f, 1.3f);
                    titleButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // Version spans 250 to 395 across, leaving 250 on the left and 245 on the right of
                // the 640 width, so it sits roughly centred under the title.
                versionButton = win.GetButtons().AddButton("Version", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Version", 250f, 65f, 145f, 23f);
                if (versionButton != null) {
                    versionButton.SetFontName("Main");
                    versionButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    versionButton.SetTextScale(0.9f, 0.9f);
                    versionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxCreatedButton = win.GetButtons().AddButton("BoxCreated", Button.ButtonKind.Space, "MWIN_TEXBUT_DEFAULT", "", 180f, 100f, 280f, 65f);
                // BoxCreated runs from 100 to 165 down, BoxRest starts at 180 and BoxExtra at 300,
                // which leaves 15 between consecutive boxes: 100 + 65 + 15 = 180, and 180 + 105 +
                // 15 = 300.
                if (boxCreatedButton != null) {
                    boxCreatedButton.SetFontName("Main");
                    boxCreatedButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxCreatedButton.SetTextScale(1f, 1f);
                    boxCreatedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // The first label of each box gets a 0.9 scale and a partly transparent text
                // colour. Here that colour is black at 0.52 alpha, while the four other layouts
                // give the matching labels white text.
                created1Button = win.GetButtons().AddButton("Created1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "created by", 210f, 105f, 218f, 24f);
                if (created1Button != null) {
                    created1Button.SetFontName("Main");
                    created1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    created1Button.SetTextScale(0.9f, 0.9f);
                    created1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    created1Button.SetTextColour(0f, 0f, 0f, 0.52f);
                }
                else {
                    ok = false;
                }
                // Created2 starts 25 below Created1 (at 130 against 105) and ends at 155, inside
                // the box that ends at 165.
                created2Button = win.GetButtons().AddButton("Created2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TelriLia", 210f, 130f, 218f, 25f);
                if (created2Button != null) {
                    created2Button.SetFontName("Main");
                    created2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    created2Button.SetTextScale(1.3f, 1.3f);
                    created2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxRestButton = win.GetButtons().AddButton("BoxRest", Button.ButtonKind.Space, "MWIN_TEXBUT_DEFAULT", "", 180f, 180f, 280f, 105f);
                // BoxRest is the tallest of the three desktop boxes at 105 high, because it holds
                // two label pairs: Decks1 and Decks2 from 185, and Card1 and Card2 from 235.
                if (boxRestButton != null) {
                    boxRestButton.SetFontName("Main");
                    boxRestButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxRestButton.SetTextScale(1f, 1f);
                    boxRestButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                decks1Button = win.GetButtons().AddButton("Decks1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cassandre and Shakespeare 2 decks", 210f, 185f, 218f, 24f);
                if (decks1Button != null) {
                    decks1Button.SetFontName("Main");
                    decks1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    decks1Button.SetTextScale(0.9f, 0.9f);
                    decks1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    decks1Button.SetTextColour(0f, 0f, 0f, 0.52f);
                }
                else {
                    ok = false;
                }
                // The second label of each pair uses scale 1 and gets no text colour call here,
                // unlike the first label of the pair.
                decks2Button = win.GetButtons().AddButton("Decks2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.dxpo-playingcards.com", 210f, 205f, 218f, 22f);
                if (decks2Button != null) {
                    decks2Button.SetFontName("Main");
                    decks2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    decks2Button.SetTextScale(1f, 1f);
                    decks2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                card1Button = win.GetButtons().AddButton("Card1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "cartoon art", 210f, 235f, 218f, 24f);
                // Card1 and Card2 repeat the Decks pair 50 units lower (185 to 235, and 205 to
                // 255) with the same widths and styles.
                if (card1Button != null) {
                    card1Button.SetFontName("Main");
                    card1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    card1Button.SetTextScale(0.9f, 0.9f);
                    card1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    card1Button.SetTextColour(0f, 0f, 0f, 0.52f);
                }
                else {
                    ok = false;
                }
                card2Button = win.GetButtons().AddButton("Card2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.wpclipart.com", 210f, 255f, 218f, 22f);
                if (card2Button != null) {
                    card2Button.SetFontName("Main");
                    card2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    card2Button.SetTextScale(1f, 1f);
                    card2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxExtraButton = win.GetButtons().AddButton("BoxExtra", Button.ButtonKind.Space, "MWIN_TEXBUT_DEFAULT", "", 180f, 300f, 280f, 60f);
                // BoxExtra spans 300 to 360 down. Its labels are only 130 wide, from 255 to 385,
                // which leaves room on the right for ExtraAction at 415 to 450, inside the box's
                // right edge at 460.
                if (boxExtraButton != null) {
                    boxExtraButton.SetFontName("Main");
                    boxExtraButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxExtraButton.SetTextScale(1f, 1f);
                    boxExtraButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                extra1Button = win.GetButtons().AddButton("Extra1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "extra info", 255f, 305f, 130f, 24f);
                if (extra1Button != null) {
                    extra1Button.SetFontName("Main");
                    extra1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    extra1Button.SetTextScale(0.9f, 0.9f);
                    extra1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    extra1Button.SetTextColour(0f, 0f, 0f, 0.52f);
                }
                else {
                    ok = false;
                }
                extra2Button = win.GetButtons().AddButton("Extra2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(none)", 255f, 330f, 130f, 20f);
                if (extra2Button != null) {
                    // Only the desktop layout enables this on Extra2. Phone landscape and both
                    // tablet layouts enable it on ExtraAction instead, tablet portrait also on
                    // Title, and phone portrait on no button.
                    extra2Button.SetValueUpdate(true);
                    extra2Button.SetFontName("Main");
                    extra2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    extra2Button.SetTextScale(1f, 1f);
                    extra2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // ExtraAction uses ButtonKind.Word and the MWIN_TEXBUT_DEFAULT texture, unlike the
                // labels around it. At 35 by 25 it is the smallest button in this layout, and its
                // 0.74 background alpha matches the first labels rather than the 0.8 boxes.
                extraActionButton = win.GetButtons().AddButton("ExtraAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Info.", 415f, 320f, 35f, 25f);
                if (extraActionButton != null) {
                    extraActionButton.SetFontName("Main");
                    extraActionButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    extraActionButton.SetTextScale(0.9f, 0.9f);
                    extraActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                copyrightButton = win.GetButtons().AddButton("Copyright", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(c) 2021 TelriLia.com", 235f, 390f, 172f, 25f);
                if (copyrightButton != null) {
                    copyrightButton.SetFontName("Main");
                    copyrightButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    copyrightButton.SetTextScale(0.9f, 0.9f);
                    copyrightButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    copyrightButton.SetTextColour(1f, 1f, 1f, 0.786665f);
                }
                else {
                    ok = false;
                }
            }
            //------------------------------
            if (!ok) {
                // After all sixteen attempts a single log line reports the failure. The log does
                // not record which button failed, but the null fields show it.
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            #endregion
            //------------------------------
            return true;
        }

        //-------------------------------------------------------------------
        public Window CreatePhonePortraitWindow(WindowWorkspace workspace) {
            // Same steps as CreateDesktopWindow. The differences are the window's top and height
            // (50 and 430), a white background, MWIN_TEXBUT_DEFAULT for BWT, and false as the
            // second full-screen argument.
            mainWindow = null;
            //------------------------------
            Window.WindowOptions options = new Window.WindowOptions();
            //** Manual Changes Begin: MainWin Const Style Temp **
            options.Placement = Window.WindowAnchor2.Standard;
            options.LayerDepth = 0f;    // Layer-Depth
            options.Top = 50f;
            options.Width = 640f;
            options.Height = 430f;
            options.Anchor = Window.WindowAnchor.Centre;
            options.IsModal = true;
            options.MultiCollection = false;    // MultiCollection
            options.Visible = true;
            options.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            options.ButtonTexture = "MWIN_TEXBUT_DEFAULT";
            options.FocusTexture = null;
            options.BWT = "MWIN_TEXBUT_DEFAULT";
            options.FontName = "Main";
            options.Title = "About";
            options.BackText = "Back";
            options.OkText = null;
            options.CancelText = null;
            options.BWx = null;
            options.Tag = null;
            //** Manual Changes End   **
            workspace.SetLayout(DisplayProfile.Layout.PhonePortrait);
            // Registered under the PhonePortrait layout set on the line above, with the same
            // MainWin name as the other layouts.
            mainWindow = workspace.AddWindow("MainWin", options);
            //------------------------------
            if (mainWindow == null) {
                Log2.LogStep("Could not add window");
                return null;
            }
            //------------------------------
            mainWindow.SetBackgroundColour(1f, 1f, 1f, 0.8f);  // Adjust background coloring
            mainWindow.SetScale(1f, 1f);  // Adjust Scale
            mainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            mainWindow.SetPosition(0f, 0f);  // Adjust Position
            //------------------------------
            // Add Buttons.
            if (!this.PopulatePhonePortraitWindow(mainWindow)) {
                // As with the desktop window, a populate failure does not stop the window from
                // being styled, wired and returned.
                Log2.LogStep("Could not add buttons to window");
            }
            //------------------------------
            if (config.Display.IsViewportScreen) {
                // config must already be set here, as in every Create method.
                mainWindow.SetFullScreen(true, false);  // Show full screen for vp-screen.
            }
            //------------------------------
            mainWindow.SetResponder(this);  // Assign responder
            //------------------------------
            return mainWindow;
        }

        public bool PopulatePhonePortraitWindow(Window win) {
            frameButton = null;
            //------------------------------
            titleButton = null;
            versionButton = null;
            //------------------------------
            boxCreatedButton = null;
            created1Button = null;
            created2Button = null;
            //------------------------------
            boxRestButton = null;
            decks1Button = null;
            decks2Button = null;
            //------------------------------
            card1Button = null;
            card2Button = null;
            boxExtraButton = null;
            //------------------------------
            extra1Button = null;
            extra2Button = null;
            extraActionButton = null;
            //------------------------------
            copyrightButton = null;
            //------------------------------
            if (win == null) {
                Log2.LogStep("No window");
                return false;
            }
            //------------------------------
            // Fallback
            bool ok = true;
            //------------------------------
            // On Screen Texts/Buttons. Any could Fail ...
            #region On Screen Texts/Buttons.
            {
                // The frame is added at a small size and hidden at once, so its field is set and
                // ok stays true. Hiding instead of skipping keeps every field non-null after a
                // successful populate.
                frameButton = win.GetButtons().AddButton("Frame1", Button.ButtonKind.Space, "Back1", "", 15f, 10f, 95f, 30f);
                if (frameButton != null) {
                    frameButton.SetFontName("Main");
                    frameButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    frameButton.SetTextScale(1f, 1f);
                    frameButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    frameButton.Hide();
                }
                else {
                    ok = false;
                }
                //------------------------------
                titleButton = win.GetButtons().AddButton("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TELRILIA\' HEARTS", 15f, 20f, 610f, 35f);
                // The title spans 15 to 625 across, centred with 15 on each side, and uses nearly
                // the full window width.
                if (titleButton != null) {
                    titleButton.SetFontName("Main");
                    titleButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    titleButton.SetTextScale(1.3f, 1.3f);
                    titleButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // 130 + 380 + 130 = 640, so the version line is centred.
                versionButton = win.GetButtons().AddButton("Version", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Version", 130f, 75f, 380f, 25f);
                if (versionButton != null) {
                    versionButton.SetFontName("Main");
                    versionButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    versionButton.SetTextScale(0.9f, 0.9f);
                    versionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxCreatedButton = win.GetButtons().AddButton("BoxCreated", Button.ButtonKind.Space, "Back2", "", 30f, 125f, 580f, 70f);
                // BoxCreated spans 30 to 610 across and 125 to 195 down. Created1 starts at the
                // same top, 125, and Created2 ends at 190, 5 above the box's lower edge.
                if (boxCreatedButton != null) {
                    boxCreatedButton.SetFontName("Main");
                    boxCreatedButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxCreatedButton.SetTextScale(1f, 1f);
                    boxCreatedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                created1Button = win.GetButtons().AddButton("Created1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "created by", 80f, 125f, 480f, 35f);
                if (created1Button != null) {
                    created1Button.SetFontName("Main");
                    created1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    created1Button.SetTextScale(0.9f, 0.9f);
                    created1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    // White label text at about half alpha, as in the other non-desktop layouts.
                    created1Button.SetTextColour(1f, 1f, 1f, 0.4975366f);
                }
                else {
                    ok = false;
                }
                created2Button = win.GetButtons().AddButton("Created2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TelriLia", 80f, 160f, 480f, 30f);
                if (created2Button != null) {
                    created2Button.SetFontName("Main");
                    created2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    created2Button.SetTextScale(1.3f, 1.3f);
                    created2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxRestButton = win.GetButtons().AddButton("BoxRest", Button.ButtonKind.Space, "Back2", "", 20f, 35f, 70f, 109f);
                // BoxRest and the four credit labels after it sit in a strip about 70 wide at left
                // 20, and each is hidden. They still count toward ok, so failing to add one of
                // these hidden buttons makes the method return false.
                if (boxRestButton != null) {
                    boxRestButton.SetFontName("Main");
                    boxRestButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxRestButton.SetTextScale(1f, 1f);
                    boxRestButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    boxRestButton.Hide();
                }
                else {
                    ok = false;
                }
                decks1Button = win.GetButtons().AddButton("Decks1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cassandre and Shakespeare 2 decks", 20f, 45f, 65f, 24f);
                if (decks1Button != null) {
                    decks1Button.SetFontName("Main");
                    decks1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    decks1Button.SetTextScale(0.9f, 0.9f);
                    decks1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    decks1Button.SetTextColour(1f, 1f, 1f, 0.495f);
                    decks1Button.Hide();
                }
                else {
                    ok = false;
                }
                decks2Button = win.GetButtons().AddButton("Decks2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.dxpo-playingcards.com", 20f, 65f, 65f, 22f);
                if (decks2Button != null) {
                    decks2Button.SetFontName("Main");
                    decks2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    decks2Button.SetTextScale(1f, 1f);
                    decks2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    decks2Button.Hide();
                }
                else {
                    ok = false;
                }
                //------------------------------
                card1Button = win.GetButtons().AddButton("Card1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "cartoon art", 20f, 90f, 65f, 24f);
                if (card1Button != null) {
                    card1Button.SetFontName("Main");
                    card1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    card1Button.SetTextScale(0.9f, 0.9f);
                    card1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    card1Button.SetTextColour(1f, 1f, 1f, 0.495f);
                    card1Button.Hide();
                }
                else {
                    ok = false;
                }
                card2Button = win.GetButtons().AddButton("Card2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.wpclipart.com", 20f, 105f, 65f, 22f);
                if (card2Button != null) {
                    card2Button.SetFontName("Main");
                    card2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    card2Button.SetTextScale(1f, 1f);
                    card2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    card2Button.Hide();
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxExtraButton = win.GetButtons().AddButton("BoxExtra", Button.ButtonKind.Space, "Back2", "", 30f, 225f, 580f, 70f);
                // BoxExtra uses the same 580 width as BoxCreated and starts at 225, leaving 30
                // between the two visible boxes (125 + 70 = 195, then 225).
                if (boxExtraButton != null) {
                    boxExtraButton.SetFontName("Main");
                    boxExtraButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxExtraButton.SetTextScale(1f, 1f);
                    boxExtraButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // Extra1 and Extra2 span 150 to 490 across and ExtraAction spans 495 to 600, so
                // the action sits 5 right of the labels and 10 inside the box's right edge at 610.
                extra1Button = win.GetButtons().AddButton("Extra1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "extra info", 150f, 230f, 340f, 25f);
                if (extra1Button != null) {
                    extra1Button.SetFontName("Main");
                    extra1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    extra1Button.SetTextScale(0.9f, 0.9f);
                    extra1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    extra1Button.SetTextColour(1f, 1f, 1f, 0.5127759f);
                }
                else {
                    ok = false;
                }
                // Unlike in the desktop layout, Extra2 gets no SetValueUpdate call here, and
                // neither does any other button in this layout.
                extra2Button = win.GetButtons().AddButton("Extra2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(none)", 150f, 260f, 340f, 30f);
                if (extra2Button != null) {
                    extra2Button.SetFontName("Main");
                    extra2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    extra2Button.SetTextScale(1f, 1f);
                    extra2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // ExtraAction is larger here (105 by 40) and uses a 0.8 background alpha with
                // scale 1, where the desktop button uses 0.74 and 0.9.
                extraActionButton = win.GetButtons().AddButton("ExtraAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Info.", 495f, 240f, 105f, 40f);
                if (extraActionButton != null) {
                    extraActionButton.SetFontName("Main");
                    extraActionButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    extraActionButton.SetTextScale(1f, 1f);
                    extraActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                copyrightButton = win.GetButtons().AddButton("Copyright", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(c) 2021 TelriLia.com", 70f, 400f, 500f, 25f);
                if (copyrightButton != null) {
                    copyrightButton.SetFontName("Main");
                    copyrightButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    copyrightButton.SetTextScale(0.9f, 0.9f);
                    copyrightButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    copyrightButton.SetTextColour(1f, 1f, 1f, 0.786665f);
                }
                else {
                    ok = false;
                }
            }
            //------------------------------
            if (!ok) {
                // Same single log line as in the other layouts when any of the sixteen adds
                // failed, hidden buttons included.
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            #endregion
            //------------------------------
            return true;
        }

        //-------------------------------------------------------------------
        public Window CreatePhoneLandscapeWindow(WindowWorkspace workspace) {
            // Same steps as the phone portrait window, with top 55 and height 425. It keeps the
            // white background, MWIN_TEXBUT_DEFAULT for BWT, and false as the second full-screen
            // argument.
            mainWindow = null;
            //------------------------------
            Window.WindowOptions options = new Window.WindowOptions();
            //** Manual Changes Begin: MainWin Const Style Temp **
            options.Placement = Window.WindowAnchor2.Standard;
            options.LayerDepth = 0f;    // Layer-Depth
            options.Top = 55f;
            options.Width = 640f;
            options.Height = 425f;
            options.Anchor = Window.WindowAnchor.Centre;
            options.IsModal = true;
            options.MultiCollection = false;    // MultiCollection
            options.Visible = true;
            options.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            options.ButtonTexture = "MWIN_TEXBUT_DEFAULT";
            options.FocusTexture = null;
            options.BWT = "MWIN_TEXBUT_DEFAULT";
            options.FontName = "Main";
            options.Title = "About";
            options.BackText = "Back";
            options.OkText = null;
            options.CancelText = null;
            options.BWx = null;
            options.Tag = null;
            //** Manual Changes End   **
            workspace.SetLayout(DisplayProfile.Layout.PhoneLandscape);
            mainWindow = workspace.AddWindow("MainWin", options);
            //------------------------------
            if (mainWindow == null) {
                Log2.LogStep("Could not add window");
                return null;
            }
            //------------------------------
            mainWindow.SetBackgroundColour(1f, 1f, 1f, 0.8f);  // Adjust background coloring
            mainWindow.SetScale(1f, 1f);  // Adjust Scale
            mainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            mainWindow.SetPosition(0f, 0f);  // Adjust Position
            //------------------------------
            // Add Buttons.
            if (!this.PopulatePhoneLandscapeWindow(mainWindow)) {
                Log2.LogStep("Could not add buttons to window");
            }
            //------------------------------
            if (config.Display.IsViewportScreen) {
                mainWindow.SetFullScreen(true, false);  // Show full screen for vp-screen.
            }
            //------------------------------
            mainWindow.SetResponder(this);  // Assign responder
            //------------------------------
            return mainWindow;
        }

        public bool PopulatePhoneLandscapeWindow(Window win) {
            // Hides the same six buttons as phone portrait (the frame, BoxRest and its four
            // labels) but fits the visible ones into a central column about 380 wide, from 130 to
            // 510 across.
            frameButton = null;
            //------------------------------
            titleButton = null;
            versionButton = null;
            //------------------------------
            boxCreatedButton = null;
            created1Button = null;
            created2Button = null;
            //------------------------------
            boxRestButton = null;
            decks1Button = null;
            decks2Button = null;
            //------------------------------
            card1Button = null;
            card2Button = null;
            boxExtraButton = null;
            //------------------------------
            extra1Button = null;
            extra2Button = null;
            extraActionButton = null;
            //------------------------------
            copyrightButton = null;
            //------------------------------
            if (win == null) {
                Log2.LogStep("No window");
                return false;
            }
            //------------------------------
            // Fallback
            bool ok = true;
            //------------------------------
            // On Screen Texts/Buttons. Any could Fail ...
            #region On Screen Texts/Buttons.
            {
                // The hidden frame is a 125 by 365 strip at the left; as in phone portrait, it
                // still counts toward ok.
                frameButton = win.GetButtons().AddButton("Frame1", Button.ButtonKind.Space, "Back1", "", 10f, 10f, 125f, 365f);
                if (frameButton != null) {
                    frameButton.SetFontName("Main");
                    frameButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    frameButton.SetTextScale(1f, 1f);
                    frameButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    frameButton.Hide();
                }
                else {
                    ok = false;
                }
                //------------------------------
                titleButton = win.GetButtons().AddButton("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TELRILIA\' HEARTS", 140f, 10f, 360f, 37f);
                // The title spans 140 to 500 across, centred with 140 on each side.
                if (titleButton != null) {
                    titleButton.SetFontName("Main");
                    titleButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    titleButton.SetTextScale(1.3f, 1.3f);
                    titleButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // The 197.5 left edge centres a 245-wide line: 197.5 + 245 + 197.5 = 640.
                versionButton = win.GetButtons().AddButton("Version", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Version", 197.5f, 65f, 245f, 23f);
                if (versionButton != null) {
                    versionButton.SetFontName("Main");
                    versionButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    versionButton.SetTextScale(0.9f, 0.9f);
                    versionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxCreatedButton = win.GetButtons().AddButton("BoxCreated", Button.ButtonKind.Space, "Back2", "", 130f, 105f, 380f, 95f);
                // BoxCreated is 380 by 95, from 105 to 200 down. The label pair over it runs from
                // 160 to 480 across, 30 in from each side of the box.
                if (boxCreatedButton != null) {
                    boxCreatedButton.SetFontName("Main");
                    boxCreatedButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxCreatedButton.SetTextScale(1f, 1f);
                    boxCreatedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                created1Button = win.GetButtons().AddButton("Created1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "created by", 160f, 115f, 320f, 24f);
                if (created1Button != null) {
                    created1Button.SetFontName("Main");
                    created1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    created1Button.SetTextScale(0.9f, 0.9f);
                    created1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    created1Button.SetTextColour(1f, 1f, 1f, 0.4975366f);
                }
                else {
                    ok = false;
                }
                created2Button = win.GetButtons().AddButton("Created2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TelriLia", 160f, 155f, 320f, 30f);
                if (created2Button != null) {
                    created2Button.SetFontName("Main");
                    created2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    created2Button.SetTextScale(1.3f, 1.3f);
                    created2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxRestButton = win.GetButtons().AddButton("BoxRest", Button.ButtonKind.Space, "Back2", "", 50f, 175f, 50f, 109f);
                // BoxRest and its labels sit in a 50-wide column at left 50 and are hidden, so
                // only the two visible boxes occupy the central column.
                if (boxRestButton != null) {
                    boxRestButton.SetFontName("Main");
                    boxRestButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxRestButton.SetTextScale(1f, 1f);
                    boxRestButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    boxRestButton.Hide();
                }
                else {
                    ok = false;
                }
                decks1Button = win.GetButtons().AddButton("Decks1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cassandre and Shakespeare 2 decks", 50f, 185f, 45f, 24f);
                if (decks1Button != null) {
                    decks1Button.SetFontName("Main");
                    decks1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    decks1Button.SetTextScale(0.9f, 0.9f);
                    decks1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    decks1Button.SetTextColour(1f, 1f, 1f, 0.495f);
                    decks1Button.Hide();
                }
                else {
                    ok = false;
                }
                decks2Button = win.GetButtons().AddButton("Decks2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.dxpo-playingcards.com", 50f, 205f, 45f, 22f);
                if (decks2Button != null) {
                    decks2Button.SetFontName("Main");
                    decks2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    decks2Button.SetTextScale(1f, 1f);
                    decks2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    decks2Button.Hide();
                }
                else {
                    ok = false;
                }
                //------------------------------
                card1Button = win.GetButtons().AddButton("Card1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "cartoon art", 50f, 230f, 45f, 24f);
                if (card1Button != null) {
                    card1Button.SetFontName("Main");
                    card1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    card1Button.SetTextScale(0.9f, 0.9f);
                    card1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    card1Button.SetTextColour(1f, 1f, 1f, 0.495f);
                    card1Button.Hide();
                }
                else {
                    ok = false;
                }
                card2Button = win.GetButtons().AddButton("Card2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.wpclipart.com", 50f, 245f, 45f, 22f);
                if (card2Button != null) {
                    card2Button.SetFontName("Main");
                    card2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    card2Button.SetTextScale(1f, 1f);
                    card2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    card2Button.Hide();
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxExtraButton = win.GetButtons().AddButton("BoxExtra", Button.ButtonKind.Space, "Back2", "", 130f, 220f, 380f, 80f);
                // BoxExtra starts at 220, 20 below BoxCreated's bottom at 200, and is 80 high.
                if (boxExtraButton != null) {
                    boxExtraButton.SetFontName("Main");
                    boxExtraButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxExtraButton.SetTextScale(1f, 1f);
                    boxExtraButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // Extra1 and Extra2 run from 205 to 435 and ExtraAction from 440 to 505, keeping a
                // 5-unit gap and ending 5 inside the box's right edge at 510.
                extra1Button = win.GetButtons().AddButton("Extra1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "extra info", 205f, 230f, 230f, 24f);
                if (extra1Button != null) {
                    extra1Button.SetFontName("Main");
                    extra1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    extra1Button.SetTextScale(0.9f, 0.9f);
                    extra1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    extra1Button.SetTextColour(1f, 1f, 1f, 0.5127759f);
                }
                else {
                    ok = false;
                }
                extra2Button = win.GetButtons().AddButton("Extra2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(none)", 205f, 265f, 230f, 25f);
                if (extra2Button != null) {
                    extra2Button.SetFontName("Main");
                    extra2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    extra2Button.SetTextScale(1f, 1f);
                    extra2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                extraActionButton = win.GetButtons().AddButton("ExtraAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Info.", 440f, 235f, 65f, 50f);
                if (extraActionButton != null) {
                    // In this layout SetValueUpdate goes on ExtraAction, not on Extra2.
                    extraActionButton.SetValueUpdate(true);
                    extraActionButton.SetFontName("Main");
                    extraActionButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    extraActionButton.SetTextScale(0.9f, 0.9f);
                    extraActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                copyrightButton = win.GetButtons().AddButton("Copyright", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(c) 2021 TelriLia.com", 170f, 380f, 300f, 35f);
                if (copyrightButton != null) {
                    copyrightButton.SetFontName("Main");
                    copyrightButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    copyrightButton.SetTextScale(0.9f, 0.9f);
                    copyrightButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    copyrightButton.SetTextColour(1f, 1f, 1f, 0.786665f);
                }
                else {
                    ok = false;
                }
            }
            //------------------------------
            if (!ok) {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            #endregion
            //------------------------------
            return true;
        }

        //-------------------------------------------------------------------
        public Window CreateTabletPortraitWindow(WindowWorkspace workspace) {
            // Same steps as the other Create methods, with top 35 and height 445 (35 + 445 = 480).
            // Like the desktop window it uses MWIN_TEXBUT_NONE for BWT, and like the phone windows
            // it has a white background and false as the second full-screen argument.
            mainWindow = null;
            //------------------------------
            Window.WindowOptions options = new Window.WindowOptions();
            //** Manual Changes Begin: MainWin Const Style Temp **
            options.Placement = Window.WindowAnchor2.Standard;
            options.LayerDepth = 0f;    // Layer-Depth
            options.Top = 35f;
            options.Width = 640f;
            options.Height = 445f;
            options.Anchor = Window.WindowAnchor.Centre;
            options.IsModal = true;
            options.MultiCollection = false;    // MultiCollection
            options.Visible = true;
            options.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            options.ButtonTexture = "MWIN_TEXBUT_DEFAULT";
            options.FocusTexture = null;
            options.BWT = "MWIN_TEXBUT_NONE";
            options.FontName = "Main";
            options.Title = "About";
            options.BackText = "Back";
            options.OkText = null;
            options.CancelText = null;
            options.BWx = null;
            options.Tag = null;
            //** Manual Changes End   **
            workspace.SetLayout(DisplayProfile.Layout.TabletPortrait);
            mainWindow = workspace.AddWindow("MainWin", options);
            //------------------------------
            if (mainWindow == null) {
                Log2.LogStep("Could not add window");
                return null;
            }
            //------------------------------
            mainWindow.SetBackgroundColour(1f, 1f, 1f, 0.8f);  // Adjust background coloring
            mainWindow.SetScale(1f, 1f);  // Adjust Scale
            mainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            mainWindow.SetPosition(0f, 0f);  // Adjust Position
            //------------------------------
            // Add Buttons.
            if (!this.PopulateTabletPortraitWindow(mainWindow)) {
                Log2.LogStep("Could not add buttons to window");
            }
            //------------------------------
            if (config.Display.IsViewportScreen) {
                mainWindow.SetFullScreen(true, false);  // Show full screen for vp-screen.
            }
            //------------------------------
            mainWindow.SetResponder(this);  // Assign responder
            //------------------------------
            return mainWindow;
        }

        public bool PopulateTabletPortraitWindow(Window win) {
            // Shows all sixteen buttons with none hidden. A 500 by 415 frame at left 70 holds
            // three boxes 400 wide, stacked at 85, 165 and 270 down, and the labels of the first
            // two boxes are inset by 10 on each side.
            frameButton = null;
            //------------------------------
            titleButton = null;
            versionButton = null;
            //------------------------------
            boxCreatedButton = null;
            created1Button = null;
            created2Button = null;
            //------------------------------
            boxRestButton = null;
            decks1Button = null;
            decks2Button = null;
            //------------------------------
            card1Button = null;
            card2Button = null;
            boxExtraButton = null;
            //------------------------------
            extra1Button = null;
            extra2Button = null;
            extraActionButton = null;
            //------------------------------
            copyrightButton = null;
            //------------------------------
            if (win == null) {
                Log2.LogStep("No window");
                return false;
            }
            //------------------------------
            // Fallback
            bool ok = true;
            //------------------------------
            // On Screen Texts/Buttons. Any could Fail ...
            #region On Screen Texts/Buttons.
            {
                // The frame runs from 70 to 570 across and from 15 to 430 down, inside the
                // 445-high window, and every other button in this layout lies within it.
                frameButton = win.GetButtons().AddButton("Frame1", Button.ButtonKind.Space, "Back1", "", 70f, 15f, 500f, 415f);
                if (frameButton != null) {
                    frameButton.SetFontName("Main");
                    frameButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    frameButton.SetTextScale(1f, 1f);
                    frameButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                titleButton = win.GetButtons().AddButton("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TELRILIA\' HEARTS", 160f, 20f, 320f, 30f);
                if (titleButton != null) {
                    // Tablet portrait is the only layout that enables SetValueUpdate on the title;
                    // ExtraAction gets the same call further down.
                    titleButton.SetValueUpdate(true);
                    titleButton.SetFontName("Main");
                    titleButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    titleButton.SetTextScale(1.3f, 1.3f);
                    titleButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                versionButton = win.GetButtons().AddButton("Version", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Version", 247.5f, 55f, 145f, 23f);
                if (versionButton != null) {
                    versionButton.SetFontName("Main");
                    versionButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    versionButton.SetTextScale(0.9f, 0.9f);
                    versionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    // Only the two tablet layouts give Version an explicit text colour, white at
                    // about 0.8 alpha.
                    versionButton.SetTextColour(1f, 1f, 1f, 0.8171436f);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxCreatedButton = win.GetButtons().AddButton("BoxCreated", Button.ButtonKind.Space, "Back2", "", 120f, 85f, 400f, 71f);
                // The three boxes leave 9 and 10 units between them: BoxCreated ends at 156 (85 +
                // 71), BoxRest runs from 165 to 260, and BoxExtra starts at 270.
                if (boxCreatedButton != null) {
                    boxCreatedButton.SetFontName("Main");
                    boxCreatedButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxCreatedButton.SetTextScale(1f, 1f);
                    boxCreatedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                created1Button = win.GetButtons().AddButton("Created1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "created by", 130f, 95f, 380f, 24f);
                if (created1Button != null) {
                    created1Button.SetFontName("Main");
                    created1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    created1Button.SetTextScale(0.9f, 0.9f);
                    created1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    created1Button.SetTextColour(1f, 1f, 1f, 0.5127735f);
                }
                else {
                    ok = false;
                }
                created2Button = win.GetButtons().AddButton("Created2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TelriLia", 130f, 120f, 380f, 25f);
                if (created2Button != null) {
                    created2Button.SetFontName("Main");
                    created2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    created2Button.SetTextScale(1.3f, 1.3f);
                    created2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxRestButton = win.GetButtons().AddButton("BoxRest", Button.ButtonKind.Space, "Back2", "", 120f, 165f, 400f, 95f);
                // Unlike in the phone layouts, BoxRest and its four labels are visible here,
                // packed into 95 units of height.
                if (boxRestButton != null) {
                    boxRestButton.SetFontName("Main");
                    boxRestButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxRestButton.SetTextScale(1f, 1f);
                    boxRestButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                decks1Button = win.GetButtons().AddButton("Decks1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cassandre and Shakespeare 2 decks", 130f, 170f, 380f, 24f);
                if (decks1Button != null) {
                    decks1Button.SetFontName("Main");
                    decks1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    decks1Button.SetTextScale(0.9f, 0.9f);
                    decks1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    decks1Button.SetTextColour(1f, 1f, 1f, 0.5127735f);
                }
                else {
                    ok = false;
                }
                decks2Button = win.GetButtons().AddButton("Decks2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.dxpo-playingcards.com", 130f, 190f, 380f, 22f);
                if (decks2Button != null) {
                    decks2Button.SetFontName("Main");
                    decks2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    decks2Button.SetTextScale(1f, 1f);
                    decks2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                card1Button = win.GetButtons().AddButton("Card1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "cartoon art", 130f, 215f, 380f, 24f);
                if (card1Button != null) {
                    card1Button.SetFontName("Main");
                    card1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    card1Button.SetTextScale(0.9f, 0.9f);
                    card1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    card1Button.SetTextColour(1f, 1f, 1f, 0.5127735f);
                }
                else {
                    ok = false;
                }
                card2Button = win.GetButtons().AddButton("Card2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.wpclipart.com", 130f, 230f, 380f, 22f);
                if (card2Button != null) {
                    card2Button.SetFontName("Main");
                    card2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    card2Button.SetTextScale(1f, 1f);
                    card2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxExtraButton = win.GetButtons().AddButton("BoxExtra", Button.ButtonKind.Space, "Back2", "", 120f, 270f, 400f, 60f);
                // BoxExtra is 60 high, from 270 to 330. Its labels start at 205, further in than
                // the other boxes' labels, which leaves 440 to 510 for ExtraAction inside the
                // box's right edge at 520.
                if (boxExtraButton != null) {
                    boxExtraButton.SetFontName("Main");
                    boxExtraButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxExtraButton.SetTextScale(1f, 1f);
                    boxExtraButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                extra1Button = win.GetButtons().AddButton("Extra1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "extra info", 205f, 275f, 230f, 22f);
                if (extra1Button != null) {
                    extra1Button.SetFontName("Main");
                    extra1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    extra1Button.SetTextScale(0.9f, 0.9f);
                    extra1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    extra1Button.SetTextColour(1f, 1f, 1f, 0.4975366f);
                }
                else {
                    ok = false;
                }
                extra2Button = win.GetButtons().AddButton("Extra2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(none)", 205f, 300f, 230f, 22f);
                if (extra2Button != null) {
                    extra2Button.SetFontName("Main");
                    extra2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    extra2Button.SetTextScale(1f, 1f);
                    extra2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                extraActionButton = win.GetButtons().AddButton("ExtraAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Info.", 440f, 285f, 70f, 30f);
                if (extraActionButton != null) {
                    extraActionButton.SetValueUpdate(true);
                    extraActionButton.SetFontName("Main");
                    extraActionButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    extraActionButton.SetTextScale(1f, 1f);
                    extraActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                copyrightButton = win.GetButtons().AddButton("Copyright", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(c) 2021 TelriLia.com", 170f, 400f, 300f, 20f);
                if (copyrightButton != null) {
                    copyrightButton.SetFontName("Main");
                    copyrightButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    copyrightButton.SetTextScale(0.9f, 0.9f);
                    copyrightButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    copyrightButton.SetTextColour(1f, 1f, 1f, 0.786665f);
                }
                else {
                    ok = false;
                }
            }
            //------------------------------
            if (!ok) {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            #endregion
            //------------------------------
            return true;
        }

        //-------------------------------------------------------------------
        public Window CreateTabletLandscapeWindow(WindowWorkspace workspace) {
            // Same steps again, with top 40 and height 440 (again summing to 480),
            // MWIN_TEXBUT_NONE for BWT, a white background and false as the second full-screen
            // argument.
            mainWindow = null;
            //------------------------------
            Window.WindowOptions options = new Window.WindowOptions();
            //** Manual Changes Begin: MainWin Const Style Temp **
            options.Placement = Window.WindowAnchor2.Standard;
            options.LayerDepth = 0f;    // Layer-Depth
            options.Top = 40f;
            options.Width = 640f;
            options.Height = 440f;
            options.Anchor = Window.WindowAnchor.Centre;
            options.IsModal = true;
            options.MultiCollection = false;    // MultiCollection
            options.Visible = true;
            options.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            options.ButtonTexture = "MWIN_TEXBUT_DEFAULT";
            options.FocusTexture = null;
            options.BWT = "MWIN_TEXBUT_NONE";
            options.FontName = "Main";
            options.Title = "About";
            options.BackText = "Back";
            options.OkText = null;
            options.CancelText = null;
            options.BWx = null;
            options.Tag = null;
            //** Manual Changes End   **
            workspace.SetLayout(DisplayProfile.Layout.TabletLandscape);
            mainWindow = workspace.AddWindow("MainWin", options);
            //------------------------------
            if (mainWindow == null) {
                Log2.LogStep("Could not add window");
                return null;
            }
            //------------------------------
            mainWindow.SetBackgroundColour(1f, 1f, 1f, 0.8f);  // Adjust background coloring
            mainWindow.SetScale(1f, 1f);  // Adjust Scale
            mainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            mainWindow.SetPosition(0f, 0f);  // Adjust Position
            //------------------------------
            // Add Buttons.
            if (!this.PopulateTabletLandscapeWindow(mainWindow)) {
                Log2.LogStep("Could not add buttons to window");
            }
            //------------------------------
            if (config.Display.IsViewportScreen) {
                mainWindow.SetFullScreen(true, false);  // Show full screen for vp-screen.
            }
            //------------------------------
            mainWindow.SetResponder(this);  // Assign responder
            //------------------------------
            return mainWindow;
        }

        public bool PopulateTabletLandscapeWindow(Window win) {
            // All sixteen buttons are visible, in a frame narrower than tablet portrait's (395
            // against 500). Half-unit offsets such as 122.5 keep the items centred: 122.5 + 395 +
            // 122.5 = 640.
            frameButton = null;
            //------------------------------
            titleButton = null;
            versionButton = null;
            //------------------------------
            boxCreatedButton = null;
            created1Button = null;
            created2Button = null;
            //------------------------------
            boxRestButton = null;
            decks1Button = null;
            decks2Button = null;
            //------------------------------
            card1Button = null;
            card2Button = null;
            boxExtraButton = null;
            //------------------------------
            extra1Button = null;
            extra2Button = null;
            extraActionButton = null;
            //------------------------------
            copyrightButton = null;
            //------------------------------
            if (win == null) {
                Log2.LogStep("No window");
                return false;
            }
            //------------------------------
            // Fallback
            bool ok = true;
            //------------------------------
            // On Screen Texts/Buttons. Any could Fail ...
            #region On Screen Texts/Buttons.
            {
                // The frame spans 7.5 to 432.5 down inside the 440-high window; at 425 it is the
                // tallest frame of the five layouts.
                frameButton = win.GetButtons().AddButton("Frame1", Button.ButtonKind.Space, "Back1", "", 122.5f, 7.5f, 395f, 425f);
                if (frameButton != null) {
                    frameButton.SetFontName("Main");
                    frameButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    frameButton.SetTextScale(1f, 1f);
                    frameButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                titleButton = win.GetButtons().AddButton("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TELRILIA\' HEARTS", 145f, 12.5f, 350f, 37f);
                // The title runs from 145 to 495 across and from 12.5 to 49.5 down, starting 5
                // below the frame's top.
                if (titleButton != null) {
                    titleButton.SetFontName("Main");
                    titleButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    titleButton.SetTextScale(1.3f, 1.3f);
                    titleButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // 200 + 240 + 200 = 640, so the version line is centred.
                versionButton = win.GetButtons().AddButton("Version", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Version", 200f, 47.5f, 240f, 23f);
                if (versionButton != null) {
                    versionButton.SetFontName("Main");
                    versionButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    versionButton.SetTextScale(0.9f, 0.9f);
                    versionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    versionButton.SetTextColour(1f, 1f, 1f, 0.8019043f);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxCreatedButton = win.GetButtons().AddButton("BoxCreated", Button.ButtonKind.Space, "Back2", "", 150f, 82.5f, 340f, 71f);
                // Boxes are 340 wide, from 150 to 490. Their labels are inset 12.5 on each side
                // (162.5 to 477.5), and the three boxes start at 82.5, 162.5 and 272.5 down.
                if (boxCreatedButton != null) {
                    boxCreatedButton.SetFontName("Main");
                    boxCreatedButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxCreatedButton.SetTextScale(1f, 1f);
                    boxCreatedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                created1Button = win.GetButtons().AddButton("Created1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "created by", 162.5f, 92.5f, 315f, 24f);
                if (created1Button != null) {
                    created1Button.SetFontName("Main");
                    created1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    created1Button.SetTextScale(0.9f, 0.9f);
                    created1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    created1Button.SetTextColour(1f, 1f, 1f, 0.4975366f);
                }
                else {
                    ok = false;
                }
                created2Button = win.GetButtons().AddButton("Created2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "TelriLia", 162.5f, 117.5f, 315f, 25f);
                if (created2Button != null) {
                    created2Button.SetFontName("Main");
                    created2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    created2Button.SetTextScale(1.3f, 1.3f);
                    created2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxRestButton = win.GetButtons().AddButton("BoxRest", Button.ButtonKind.Space, "Back2", "", 150f, 162.5f, 340f, 100f);
                // BoxRest is 100 high, from 162.5 to 262.5, which is enough for the two label
                // pairs starting at 172.5 and 217.5.
                if (boxRestButton != null) {
                    boxRestButton.SetFontName("Main");
                    boxRestButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxRestButton.SetTextScale(1f, 1f);
                    boxRestButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                decks1Button = win.GetButtons().AddButton("Decks1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cassandre and Shakespeare 2 decks", 162.5f, 172.5f, 315f, 24f);
                if (decks1Button != null) {
                    decks1Button.SetFontName("Main");
                    decks1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    decks1Button.SetTextScale(0.9f, 0.9f);
                    decks1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    decks1Button.SetTextColour(1f, 1f, 1f, 0.495f);
                }
                else {
                    ok = false;
                }
                decks2Button = win.GetButtons().AddButton("Decks2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.dxpo-playingcards.com", 162.5f, 192.5f, 315f, 22f);
                if (decks2Button != null) {
                    decks2Button.SetFontName("Main");
                    decks2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    decks2Button.SetTextScale(1f, 1f);
                    decks2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                card1Button = win.GetButtons().AddButton("Card1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "cartoon art", 162.5f, 217.5f, 315f, 24f);
                if (card1Button != null) {
                    card1Button.SetFontName("Main");
                    card1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    card1Button.SetTextScale(0.9f, 0.9f);
                    card1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    card1Button.SetTextColour(1f, 1f, 1f, 0.495f);
                }
                else {
                    ok = false;
                }
                card2Button = win.GetButtons().AddButton("Card2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "www.wpclipart.com", 162.5f, 232.5f, 315f, 22f);
                if (card2Button != null) {
                    card2Button.SetFontName("Main");
                    card2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    card2Button.SetTextScale(1f, 1f);
                    card2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                boxExtraButton = win.GetButtons().AddButton("BoxExtra", Button.ButtonKind.Space, "Back2", "", 150f, 272.5f, 340f, 71f);
                if (boxExtraButton != null) {
                    boxExtraButton.SetFontName("Main");
                    boxExtraButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    boxExtraButton.SetTextScale(1f, 1f);
                    boxExtraButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                // Extra1 and Extra2 run from 210 to 430 and ExtraAction from 435 to 485, ending 5
                // inside the box's right edge at 490.
                extra1Button = win.GetButtons().AddButton("Extra1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "extra info", 210f, 282.5f, 220f, 24f);
                if (extra1Button != null) {
                    extra1Button.SetFontName("Main");
                    extra1Button.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    extra1Button.SetTextScale(0.9f, 0.9f);
                    extra1Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    extra1Button.SetTextColour(1f, 1f, 1f, 0.4975366f);
                }
                else {
                    ok = false;
                }
                extra2Button = win.GetButtons().AddButton("Extra2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(none)", 210f, 307.5f, 220f, 25f);
                if (extra2Button != null) {
                    extra2Button.SetFontName("Main");
                    extra2Button.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    extra2Button.SetTextScale(1f, 1f);
                    extra2Button.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                extraActionButton = win.GetButtons().AddButton("ExtraAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Info.", 435f, 292.5f, 50f, 35f);
                if (extraActionButton != null) {
                    // As in the phone landscape and tablet portrait layouts, SetValueUpdate goes
                    // on ExtraAction.
                    extraActionButton.SetValueUpdate(true);
                    extraActionButton.SetFontName("Main");
                    extraActionButton.SetBackgroundColour(0f, 0f, 0f, 0.8f);
                    extraActionButton.SetTextScale(1f, 1f);
                    extraActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                }
                else {
                    ok = false;
                }
                //------------------------------
                copyrightButton = win.GetButtons().AddButton("Copyright", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "(c) 2021 TelriLia.com", 187.5f, 407.5f, 265f, 20f);
                if (copyrightButton != null) {
                    copyrightButton.SetFontName("Main");
                    copyrightButton.SetBackgroundColour(0f, 0f, 0f, 0.74f);
                    copyrightButton.SetTextScale(0.9f, 0.9f);
                    copyrightButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                    copyrightButton.SetTextColour(1f, 1f, 1f, 0.6952392f);
                }
                else {
                    ok = false;
                }
            }
            //------------------------------
            if (!ok) {
                // Returns false after logging when any add failed. The buttons that were added
                // remain referenced by their fields.
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            #endregion
            //------------------------------
            return true;
        }
        //-------------------------------------------------------------------
    }
    //-------------------------------------------------------------------
}
