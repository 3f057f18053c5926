/*
 * Builds the help screen: one titled, fixed-size window holding a background panel and a details
 * text box, with positions chosen by the display layout. The constructors clear the widget fields
 * through OnLoad and, when given a host, call BindContext, which stores the host's window and that
 * window's player profile in Settings. When OnHostReady receives the window manager,
 * CreateHelpCollection adds a "Help" collection to the default desktop and calls the Create*Window
 * builder that matches mwin.DLayout(), with Desktop as the fallback. Each builder configures and
 * adds the window, then calls its matching Add*Buttons method to fill ScriptBackground and
 * ScriptText. The data, redraw, input and command handlers do no work here.
 */
using Utilities;
using App.Core;
using App.Widgets;

namespace App.Menus
{
    /// <summary>
    /// Control subclass whose public fields hold the collection, window and widgets made by the
    /// most recent build; each builder nulls the fields it owns before recreating them.
    /// </summary>
    public class HelpMenu : Control
    {
        /// <summary>
        /// Player profile taken from the bound window. Every Create*Window builder reads
        /// Settings.Options.UseRenderTargets with no null check, so BindContext must have set this
        /// before any builder runs.
        /// </summary>
        public DisplayProfile Settings = null;
        /// <summary>
        /// Assigned only at the end of a successful CreateHelpCollection; null after OnLoad and
        /// after any early return from that method.
        /// </summary>
        public WindowWorkspace HelpCollection = null;
        /// <summary>
        /// Window from the latest Create*Window call. Each builder resets it to null first, so it
        /// stays null when AddWindow returns null.
        /// </summary>
        public Window MainWindow = null;
        /// <summary>
        /// Set by whichever Add*Buttons method ran last; null if that call received a null window
        /// or its Add call returned null.
        /// </summary>
        public Button ScriptBackground = null;
        /// <summary>
        /// Same lifetime as ScriptBackground: reset at the start of every Add*Buttons call and set
        /// from AddDetailsBox.
        /// </summary>
        public DetailsBox ScriptText = null;

        // constructors
        public HelpMenu(WindowManager mwin, ScreenHost mySS) : base(mwin, mySS)
        {
            // Cleared here because OnLoad resets only the collection, window and widget fields,
            // not Settings.
            Settings = null;
            // Clears every widget reference before the host, if any, is bound.
            this.OnLoad();

            // if we are given a screen host then bind to it
            if (mySS != null)
            {
                this.BindContext(mySS);
            }

            // When mySS is null, BindContext is skipped and this reads whatever window the base
            // constructor left. With a host it repeats the assignment BindContext has already
            // made.
            if (window != null)
            {
                Settings = window.player;
            }
        }
        /// <summary>
        /// Same sequence as the constructor above; only the base constructor call differs, taking
        /// no window manager.
        /// </summary>
        public HelpMenu(ScreenHost mySS) : base(mySS)
        {
            Settings = null;
            this.OnLoad();

            // if we are given a screen host then bind to it
            if (mySS != null)
            {
                this.BindContext(mySS);
            }

            if (window != null)
            {
                Settings = window.player;
            }

        }

        // setup
        public void BindContext(ScreenHost mySS)
        {
            // This only logs the condition and does not return. A null host still reaches the
            // dereferences below.
            Log2.LogCondition(mySS != null && mySS.GetWindow() != null, "");

            // necessary so that handlers know what window to look at in callbacks
            base.BindContext(mySS);
            // Read after base.BindContext so this class's window field is taken from the host once
            // the base binding has run.
            window = mySS.GetWindow();
            // Settings follows the window, so a host with no window leaves Settings null.
            Settings = window != null ? window.player : null;
        }
        /// <summary>
        /// Binds to mySS first, then asks the host to set up screen sco with this menu; the result
        /// is whatever mySS.Setup returns.
        /// </summary>
        public bool Show(ScreenHost mySS, ScreenId sco)
        {
            Log2.LogCondition(mySS != null, "");

            this.BindContext(mySS);
            return mySS.Setup(sco, this);
        }

        // events
        public override void OnData(object data)
        {
        }
        /// <summary>
        /// Redraw, input and data callbacks have empty bodies, so nothing in this menu changes
        /// after the window is built.
        /// </summary>
        public override void OnRedraw()
        {
        }
        public override void OnEvent(InputEvent ev)
        {
        }
        /// <summary>
        /// Returns false for every button and snapshot, so this menu handles no commands.
        /// </summary>
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            return false;
        }

        // mwin
        public override bool OnHostReady(WindowManager mwin)
        {
            // With no window manager there is nothing to build on, so this returns false before
            // touching any field.
            if (mwin == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }
            // Passing GetDefaultDesktop() as coll lets CreateHelpCollection try the default
            // desktop again when it is null; if both calls give null the build stops and this
            // returns false. Only a null collection counts as failure here, not a failed window.
            if (this.CreateHelpCollection(mwin, mwin.GetDefaultDesktop()) == null)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Adds a "Help" collection to coll, or to the manager's default desktop when coll is null,
        /// applies mwin.DLayout() to it and builds the window for that layout. Returns the
        /// collection, or null when no manager, no desktop or no collection is available.
        /// </summary>
        public WindowWorkspace CreateHelpCollection(WindowManager mwin, PopupCollectionManager coll)
        {
            // Cleared first so every early return below leaves HelpCollection null.
            HelpCollection = null;
            if (mwin == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }

            PopupCollectionManager useColl;
            if (coll != null)
            {
                useColl = coll;
            }
            else
            {
                // Fallback path, e.g. OnHostReady passed a null default desktop: this asks again,
                // and a second null logs and returns null.
                useColl = mwin.GetDefaultDesktop();
                if (useColl == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }

            // Setup main dialog
            WindowWorkspace myColl = useColl.AddCollection("Help");
            if (myColl != null)
            {
                bool fDone = false;
                // The collection takes the manager's layout here; the chosen builder then sets it
                // again to that builder's own layout constant.
                myColl.SetLayout(mwin.DLayout());

                // Each layout is tested with its own if rather than else-if; fDone records whether
                // any of the five matched.
                if (mwin.DLayout() == DisplayProfile.Layout.Desktop)
                {
                    this.CreateDesktopWindow(myColl);
                    fDone = true;
                }

                if (mwin.DLayout() == DisplayProfile.Layout.PhonePortrait)
                {
                    this.CreatePhonePortraitWindow(myColl);
                    fDone = true;
                }
                if (mwin.DLayout() == DisplayProfile.Layout.PhoneLandscape)
                {
                    this.CreatePhoneLandscapeWindow(myColl);
                    fDone = true;
                }
                if (mwin.DLayout() == DisplayProfile.Layout.TabletPortrait)
                {
                    this.CreateTabletPortraitWindow(myColl);
                    fDone = true;
                }
                if (mwin.DLayout() == DisplayProfile.Layout.TabletLandscape)
                {
                    this.CreateTabletLandscapeWindow(myColl);
                    fDone = true;
                }

                // Any layout not matched above gets the Desktop window.
                if (!fDone)
                {
                    this.CreateDesktopWindow(myColl);
                    fDone = true;
                }

            }
            else
            {
                Log2.LogStep("Could not create collection 'Help'");
                return null;
            }

            // Stored and returned even when the chosen builder returned null, since builder
            // results are not checked.
            HelpCollection = myColl;
            return myColl;
        }
        /// <summary>
        /// Adds the widget set for layout l to an existing window; unlike CreateHelpCollection it
        /// creates no window. Returns false only for a null win, and true otherwise whatever the
        /// Add*Buttons call reports.
        /// </summary>
        public bool ArrangeForLayout(DisplayProfile.Layout l, Window win)
        {
            if (win == null)
            {
                Log2.LogNoteF(null);
                return false;
            }

            bool fDone = false;
            if (l == DisplayProfile.Layout.Desktop)
            {
                this.AddScriptButtons(win);
                fDone = true;
            }

            if (l == DisplayProfile.Layout.PhonePortrait)
            {
                this.AddPhonePortraitButtons(win);
                fDone = true;
            }
            if (l == DisplayProfile.Layout.PhoneLandscape)
            {
                this.AddPhoneLandscapeButtons(win);
                fDone = true;
            }
            if (l == DisplayProfile.Layout.TabletPortrait)
            {
                this.AddTabletPortraitButtons(win);
                fDone = true;
            }
            if (l == DisplayProfile.Layout.TabletLandscape)
            {
                this.AddTabletLandscapeButtons(win);
                fDone = true;
            }

            // Unmatched layouts get the Desktop widget set.
            if (!fDone)
            {
                this.AddScriptButtons(win);
                fDone = true;
            }

            return fDone;
        }

        /// <summary>
        /// Builds the Desktop help window: 640 by 480 from options X = 0, Y = 30, titled, not
        /// resizable, with a Back button and no next, begin, end or help text. Returns null if
        /// AddWindow fails.
        /// </summary>
        public Window CreateDesktopWindow(WindowWorkspace w)
        {
            MainWindow = null;

            Window.WindowOptions wSU = new Window.WindowOptions();

            wSU.AnchorMode = Window.WindowAnchor2.Standard;
            wSU.X = 0;
            wSU.Y = 30;
            wSU.Width = 640;
            wSU.Height = 480;
            wSU.Anchor = Window.WindowAnchor.TopLeft;
            wSU.ShowTitle = true;
            wSU.Resizable = false;
            wSU.ShowBackButton = true;
            wSU.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.TitleTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.BWw = null;
            wSU.BWT = "MWIN_TEXBUT_NONE";
            wSU.Font = "Main";
            wSU.Title = "TelriLia' Hearts - How To Play";
            wSU.BackText = "Back";
            wSU.NextText = null;
            wSU.BeginText = null;
            wSU.EndText = null;
            wSU.HelpText = null;

            // The collection's layout is forced to Desktop before AddWindow, including when this
            // builder runs as the fallback for an unmatched layout.
            w.SetLayout(DisplayProfile.Layout.Desktop);
            MainWindow = w.AddWindow("MainWin", in wSU);
            // On failure MainWindow stays null and no widgets are added.
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetBackgroundColor(0, 0, 0, 0.8f);
            MainWindow.SetAlpha(1, 1);

            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);

            // SetPos(0, 0) is applied after AddWindow, which received X = 0 and Y = 30 in the
            // options.
            MainWindow.SetPos(0, 0);

            // A widget failure is only logged; the window is still finished and returned.
            if (!this.AddScriptButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // Render-target use comes from the player's options, so Settings must be non-null at
            // this point.
            if (Settings.Options.UseRenderTargets)
            {
                MainWindow.SetRenderTarget(true, false);
            }

            // Registers this menu as the window's logic object as the last step, once all widgets
            // exist.
            MainWindow.SetLogic(this);
            return MainWindow;
        }
        /// <summary>
        /// Adds the Desktop widget pair to win and stores them in ScriptBackground and ScriptText.
        /// Returns true only if both were created.
        /// </summary>
        public bool AddScriptButtons(Window win)
        {
            // Cleared before the null check so a failed call never leaves widgets from an earlier
            // window in these fields.
            ScriptBackground = null;
            ScriptText = null;

            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // Both widgets are attempted even when the first fails; fSuccess only collects the
            // outcome.
            bool fSuccess = true;

            // Background
            ScriptBackground = win.GetItems().Add("ScriptBg", Button.ButtonKind.Word, "Back1", "", 15.72f, 5f, 608.56f, 440f);
            // The panel spans x 15.72 to 624.28 (15.72 + 608.56) inside the 640-wide window,
            // leaving 15.72 on each side, and y 5 to 445.
            if (ScriptBackground != null)
            {
                ScriptBackground.SetColl("Main");
                ScriptBackground.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptBackground.SetAlpha(1, 1);
                ScriptBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            // Main Text
            ScriptText = win.GetItems().AddDetailsBox("Script", "MWIN_TEXBUT_NONE", 19.72f, 10f, 600.56f, 430f);
            // The text box spans x 19.72 to 620.28, a 19.72 margin each side, and y 10 to 440, so
            // it sits 4 units inside the panel horizontally and 5 vertically.
            if (ScriptText != null)
            {
                ScriptText.SetColl("Main");
                ScriptText.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptText.SetAlpha(1, 1);
                ScriptText.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            if (!fSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Phone portrait window: same options as the Desktop one except Y = 50, height 430 and a
        /// shorter title.
        /// </summary>
        public Window CreatePhonePortraitWindow(WindowWorkspace w)
        {
            MainWindow = null;

            Window.WindowOptions wSU = new Window.WindowOptions();

            wSU.AnchorMode = Window.WindowAnchor2.Standard;
            wSU.X = 0;
            wSU.Y = 50;
            wSU.Width = 640;
            wSU.Height = 430;
            wSU.Anchor = Window.WindowAnchor.TopLeft;
            wSU.ShowTitle = true;
            wSU.Resizable = false;
            wSU.ShowBackButton = true;
            wSU.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.TitleTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.BWw = null;
            wSU.BWT = "MWIN_TEXBUT_NONE";
            wSU.Font = "Main";
            wSU.Title = "How To Play Hearts";
            wSU.BackText = "Back";
            wSU.NextText = null;
            wSU.BeginText = null;
            wSU.EndText = null;
            wSU.HelpText = null;

            // The layout constant here must match the one this method is chosen for in
            // CreateHelpCollection.
            w.SetLayout(DisplayProfile.Layout.PhonePortrait);
            MainWindow = w.AddWindow("MainWin", in wSU);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetBackgroundColor(0, 0, 0, 0.8f);
            MainWindow.SetAlpha(1, 1);

            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);

            MainWindow.SetPos(0, 0);

            if (!this.AddPhonePortraitButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            if (Settings.Options.UseRenderTargets)
            {
                MainWindow.SetRenderTarget(true, false);
            }

            MainWindow.SetLogic(this);
            return MainWindow;
        }
        /// <summary>
        /// Phone portrait widget set. It differs from the Desktop set in positions and in the
        /// SetTempAlpha call on the panel.
        /// </summary>
        public bool AddPhonePortraitButtons(Window win)
        {
            ScriptBackground = null;
            ScriptText = null;

            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool fSuccess = true;

            // Background
            ScriptBackground = win.GetItems().Add("ScriptBg", Button.ButtonKind.Word, "Back1", "", 15.72f, 38.13f, 608.56f, 389.07f);
            // The panel covers y 38.13 to 427.2 (38.13 + 389.07), within the 430-high phone
            // portrait window.
            if (ScriptBackground != null)
            {
                ScriptBackground.SetColl("Main");
                ScriptBackground.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptBackground.SetAlpha(1, 1);
                ScriptBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
                ScriptBackground.SetTempAlpha();
            }
            else
            {
                fSuccess = false;
            }

            // Main Text
            ScriptText = win.GetItems().AddDetailsBox("Script", "MWIN_TEXBUT_NONE", 10, 5, 620, 420);
            // The text box spans x 10 to 630 and y 5 to 425, so it begins above the panel's top
            // edge at 38.13 and extends past the panel on both sides.
            if (ScriptText != null)
            {
                ScriptText.SetColl("Main");
                ScriptText.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptText.SetAlpha(1, 1);
                ScriptText.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            if (!fSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Phone landscape window: Y = 55 and height 425, otherwise the same options as the phone
        /// portrait one.
        /// </summary>
        public Window CreatePhoneLandscapeWindow(WindowWorkspace w)
        {
            MainWindow = null;

            Window.WindowOptions wSU = new Window.WindowOptions();

            wSU.AnchorMode = Window.WindowAnchor2.Standard;
            wSU.X = 0;
            wSU.Y = 55;
            wSU.Width = 640;
            wSU.Height = 425;
            wSU.Anchor = Window.WindowAnchor.TopLeft;
            wSU.ShowTitle = true;
            wSU.Resizable = false;
            wSU.ShowBackButton = true;
            wSU.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.TitleTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.BWw = null;
            wSU.BWT = "MWIN_TEXBUT_NONE";
            wSU.Font = "Main";
            wSU.Title = "How To Play Hearts";
            wSU.BackText = "Back";
            wSU.NextText = null;
            wSU.BeginText = null;
            wSU.EndText = null;
            wSU.HelpText = null;

            w.SetLayout(DisplayProfile.Layout.PhoneLandscape);
            MainWindow = w.AddWindow("MainWin", in wSU);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetBackgroundColor(0, 0, 0, 0.8f);
            MainWindow.SetAlpha(1, 1);

            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);

            MainWindow.SetPos(0, 0);

            if (!this.AddPhoneLandscapeButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            if (Settings.Options.UseRenderTargets)
            {
                MainWindow.SetRenderTarget(true, false);
            }

            MainWindow.SetLogic(this);
            return MainWindow;
        }
        /// <summary>
        /// Phone landscape widget set, stored in the same two fields as every other layout.
        /// </summary>
        public bool AddPhoneLandscapeButtons(Window win)
        {
            ScriptBackground = null;
            ScriptText = null;


            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool fSuccess = true;

            // Background
            ScriptBackground = win.GetItems().Add("ScriptBg", Button.ButtonKind.Word, "Back1", "", 15.72f, 15f, 74.28f, 55f);
            // Here the panel is 74.28 by 55 at (15.72, 15), so it covers only the upper-left
            // corner of the text box area, which spans x 10 to 630.
            if (ScriptBackground != null)
            {
                ScriptBackground.SetColl("Main");
                ScriptBackground.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptBackground.SetAlpha(1, 1);
                ScriptBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
                ScriptBackground.SetTempAlpha();
            }
            else
            {
                fSuccess = false;
            }

            // Main Text
            ScriptText = win.GetItems().AddDetailsBox("Script", "MWIN_TEXBUT_NONE", 10, 10, 620, 405);
            // The text box spans x 10 to 630 and y 10 to 415, ending 10 units above the bottom of
            // the 425-high window.
            if (ScriptText != null)
            {
                ScriptText.SetColl("Main");
                ScriptText.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptText.SetAlpha(1, 1);
                ScriptText.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            if (!fSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tablet portrait window: Y = 35 and height 445, with the same title as the Desktop
        /// window.
        /// </summary>
        public Window CreateTabletPortraitWindow(WindowWorkspace w)
        {
            MainWindow = null;

            Window.WindowOptions wSU = new Window.WindowOptions();

            wSU.AnchorMode = Window.WindowAnchor2.Standard;
            wSU.X = 0;
            wSU.Y = 35;
            wSU.Width = 640;
            wSU.Height = 445;
            wSU.Anchor = Window.WindowAnchor.TopLeft;
            wSU.ShowTitle = true;
            wSU.Resizable = false;
            wSU.ShowBackButton = true;
            wSU.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.TitleTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.BWw = null;
            wSU.BWT = "MWIN_TEXBUT_NONE";
            wSU.Font = "Main";
            wSU.Title = "TelriLia' Hearts - How To Play";
            wSU.BackText = "Back";
            wSU.NextText = null;
            wSU.BeginText = null;
            wSU.EndText = null;
            wSU.HelpText = null;

            w.SetLayout(DisplayProfile.Layout.TabletPortrait);
            MainWindow = w.AddWindow("MainWin", in wSU);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetBackgroundColor(0, 0, 0, 0.8f);
            MainWindow.SetAlpha(1, 1);

            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);

            MainWindow.SetPos(0, 0);

            if (!this.AddTabletPortraitButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            if (Settings.Options.UseRenderTargets)
            {
                MainWindow.SetRenderTarget(true, false);
            }

            MainWindow.SetLogic(this);
            return MainWindow;
        }
        /// <summary>
        /// Tablet portrait widget set; the panel uses the same rectangle as the phone portrait one.
        /// </summary>
        public bool AddTabletPortraitButtons(Window win)
        {
            ScriptBackground = null;
            ScriptText = null;

            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool fSuccess = true;

            // Background
            ScriptBackground = win.GetItems().Add("ScriptBg", Button.ButtonKind.Word, "Back1", "", 15.72f, 38.13f, 608.56f, 389.07f);
            if (ScriptBackground != null)
            {
                ScriptBackground.SetColl("Main");
                ScriptBackground.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptBackground.SetAlpha(1, 1);
                ScriptBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
                ScriptBackground.SetTempAlpha();
            }
            else
            {
                fSuccess = false;
            }

            // Main Text
            ScriptText = win.GetItems().AddDetailsBox("Script", "MWIN_TEXBUT_NONE", 0, 0, 640, 445);
            // The text box is 640 by 445 at (0, 0), the full size of the tablet portrait window,
            // so its area contains the panel's whole rectangle.
            if (ScriptText != null)
            {
                ScriptText.SetColl("Main");
                ScriptText.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptText.SetAlpha(1, 1);
                ScriptText.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            if (!fSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tablet landscape window: Y = 40 and height 440, with the Desktop title.
        /// </summary>
        public Window CreateTabletLandscapeWindow(WindowWorkspace w)
        {
            MainWindow = null;

            Window.WindowOptions wSU = new Window.WindowOptions();

            wSU.AnchorMode = Window.WindowAnchor2.Standard;
            wSU.X = 0;
            wSU.Y = 40;
            wSU.Width = 640;
            wSU.Height = 440;
            wSU.Anchor = Window.WindowAnchor.TopLeft;
            wSU.ShowTitle = true;
            wSU.Resizable = false;
            wSU.ShowBackButton = true;
            wSU.FrameTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.TitleTexture = "MWIN_TEXBUT_DEFAULT";
            wSU.BWw = null;
            wSU.BWT = "MWIN_TEXBUT_NONE";
            wSU.Font = "Main";
            wSU.Title = "TelriLia' Hearts - How To Play";
            wSU.BackText = "Back";
            wSU.NextText = null;
            wSU.BeginText = null;
            wSU.EndText = null;
            wSU.HelpText = null;

            w.SetLayout(DisplayProfile.Layout.TabletLandscape);
            MainWindow = w.AddWindow("MainWin", in wSU);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.SetBackgroundColor(0, 0, 0, 0.8f);
            MainWindow.SetAlpha(1, 1);

            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.Centre);

            MainWindow.SetPos(0, 0);

            if (!this.AddTabletLandscapeButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            if (Settings.Options.UseRenderTargets)
            {
                MainWindow.SetRenderTarget(true, false);
            }

            MainWindow.SetLogic(this);
            return MainWindow;
        }
        /// <summary>
        /// Tablet landscape widget set; the panel uses the same rectangle as both portrait sets.
        /// </summary>
        public bool AddTabletLandscapeButtons(Window win)
        {
            ScriptBackground = null;
            ScriptText = null;

            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool fSuccess = true;

            // Background
            ScriptBackground = win.GetItems().Add("ScriptBg", Button.ButtonKind.Word, "Back1", "", 15.72f, 38.13f, 608.56f, 389.07f);
            if (ScriptBackground != null)
            {
                ScriptBackground.SetColl("Main");
                ScriptBackground.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptBackground.SetAlpha(1, 1);
                ScriptBackground.SetAlignment(TextRenderer.HorizontalAlign.None);
                ScriptBackground.SetTempAlpha();
            }
            else
            {
                fSuccess = false;
            }

            // Main Text
            ScriptText = win.GetItems().AddDetailsBox("Script", "MWIN_TEXBUT_NONE", 0, 0, 640, 440);
            // The text box is 640 by 440 at (0, 0), matching the tablet landscape window size
            // exactly.
            if (ScriptText != null)
            {
                ScriptText.SetColl("Main");
                ScriptText.SetBackgroundColor(0, 0, 0, 0.8f);
                ScriptText.SetAlpha(1, 1);
                ScriptText.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }



            if (!fSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        // defaults
        public override void OnLoad()
        {
            // Resets the collection, window and both widget references; Settings is left to the
            // constructors and BindContext.
            HelpCollection = null;
            MainWindow = null;

            ScriptBackground = null;
            ScriptText = null;
        }
    }
}
