/*
 * Builds and keeps the controls of one menu screen, choosing one of five fixed arrangements from a
 * display layout value. A host binds the menu through a constructor, BindContext or Open, which
 * stores the host's window and its Profile in Display. OnHostReady calls BuildCollection. That
 * adds a collection named "Dlc" and hands it to one Create*Window builder, which adds a window
 * named "MainWin" and calls the matching Add*Controls method to fill the nine control fields.
 * ArrangeWindow reruns only the control step on an existing window.
 */
using System.Diagnostics;
using System.Runtime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using App.Widgets;
using App.Menus;
using Utilities;
using App.Core;

namespace App.Boards
{
    // This class represents the downloadable content window
    public class DlcMenu : Control
    {
        /// <summary>
        /// Display is null until a constructor or BindContext finds a window. Each Create*Window
        /// method reads Display.ScreenMetrics after adding its controls, so binding has to come
        /// first.
        /// </summary>
        public DisplayProfile Display;
        
        ///////////////////////////////////////////////////////////////////////

        // Collections
        public WindowWorkspace DlcCollection;

        // Windows
        public Window MainWindow;

        // Background and title
        public Button TitleImage;

        // Details
        public DetailsBox DetailsPanel;

        // Buttons
        public Button BuyButton;
        /// <summary>
        /// These two arrow buttons sit on the top row in every layout: at top 10 on desktop and the
        /// tablets, 8 in phone portrait and 5 in phone landscape.
        /// </summary>
        public Button PrevDlcButton;
        public Button NextDlcButton;

        // Demo graphic/picture, and it's frame
        public Button PicFrame;
        /// <summary>
        /// In the two tablet layouts the frame and the picture get identical rectangles. In the
        /// desktop and phone layouts the picture is placed as an inset of the frame.
        /// </summary>
        public Button PicImage;

        // Demo navigation buttons
        public Button PrevPicButton;
        public Button NextPicButton;
        /// <summary>
        /// EnterCodeButton is built last in each Add*Controls method. It and BuyButton are the only
        /// controls passed to C, each with a key string.
        /// </summary>
        public Button EnterCodeButton;

        ///////////////////////////////////////////////////////////////////////

        public DlcMenu(WindowManager m, ScreenHost p) : base(m, p)
        {
            // Display is cleared here because OnLoad resets every other field but not this one.
            Display = null;

            // Clear all internal data
            OnLoad();

            // A null host skips BindContext, because BindContext calls GetWindow on its argument.
            if (p != null)
            {
                // BindContext takes Display from the host's window, and leaves it null when the
                // host has no window.
                BindContext(p);
            }

            // This reads the inherited window field again. After BindContext ran it repeats that
            // method's assignment. With a null host, Display comes from whatever window the base
            // constructor left, or stays null.
            if (window != null)
            {
                Display = window.Profile;
            }
        }

        /// <summary>
        /// The sequence is the same as in the two-argument constructor, but only the host goes to
        /// the base constructor and no WindowManager is passed.
        /// </summary>
        public DlcMenu(ScreenHost p) : base(p)
        {
            Display = null;

            // Clear all internal data
            OnLoad();

            // Check if we got a valid Game object passed in
            if (p != null)
            {
                // Guarded for the same reason as in the other constructor: BindContext
                // dereferences p.
                BindContext(p);
            }

            // Get the visual helper objects
            if (window != null)
            {
                Display = window.Profile;
            }
        }

        /// <summary>
        /// Binds the menu to a host. The base class receives p first, then window and Display are
        /// refreshed from p.GetWindow(). Callers must pass a non-null host because GetWindow is
        /// called on it. A host without a window is accepted and leaves Display null.
        /// </summary>
        public void BindContext(ScreenHost p)
        {
            Log2.LogCondition(p != null && p.GetWindow() != null, "");           // Debug: error check

            base.BindContext(p);                              // Call base class so it can remember the game object

            window = p.GetWindow();
            // Display is kept in step with window, so rebinding to a host with no window clears a
            // Display left from an earlier host.
            Display = window != null ? window.Profile : null;
        }

        /// <summary>
        /// Binds to p, then passes the screen id and this menu to p.A and returns its result
        /// unchanged. Because binding comes first, Display and window are already set when p.A is
        /// called.
        /// </summary>
        public bool Open(ScreenHost p, ScreenId m)
        {
            Log2.LogCondition(p != null, "");                    // Debug: error check

            BindContext(p);

            return p.A(m, this);
        }

        /// <summary>
        /// Empty override: any data passed in is ignored by this class.
        /// </summary>
        public override void OnData(object p)
        {
        }

        /// <summary>
        /// Empty override: redraw requests do nothing here.
        /// </summary>
        public override void OnRedraw()
        {
        }
        
        /// <summary>
        /// Empty override: input events are not processed by this class.
        /// </summary>
        public override void OnEvent(InputEvent p)
        {
        }

        /// <summary>
        /// Returns false for any button and snapshot, so no command is reported as handled here.
        /// </summary>
        public override bool OnCommand(Button p, Button.ButtonSnapshot m)
        {
            return false;
        }

        /// <summary>
        /// Builds the whole screen once a WindowManager is available and turns BuildCollection's
        /// result into a bool. A null manager is logged and returns false before BuildCollection is
        /// called, so DlcCollection keeps its old value on that path.
        /// </summary>
        public override bool OnHostReady(WindowManager p)
        {
            if (p == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }

            // Get the mwin's available desktop, if possible otherwise force creation of one
            if (BuildCollection(p, p.N()) == null)
            {
                // BuildCollection returns null when no desktop is found or the "Dlc" collection
                // cannot be added. If p.N() gave null, BuildCollection calls win.N() a second time
                // before giving up.
                return false;
            }

            // True once a collection exists, even if its window or controls failed, because
            // BuildCollection checks only the collection.
            return true;
        }

        /// <summary>
        /// Creates the "Dlc" collection on dt, or on win.N() when dt is null, then builds the
        /// single window for layout win.b(). Returns the collection and stores it in DlcCollection.
        /// Returns null, with DlcCollection null, when neither a desktop nor a collection can be
        /// had.
        /// </summary>
        public WindowWorkspace BuildCollection(WindowManager win, PopupCollectionManager dt)
        {
            // Cleared first so every failure path leaves the field null rather than a collection
            // from an earlier call.
            DlcCollection = null;

            if (win == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }

            // Get the mwin's main desktop
            PopupCollectionManager desk;

            // Get the parameter desktop, or if none given the default
            if (dt != null)
            {
                desk = dt;
            }
            else
            {
                // Get the mwin's main desktop (collection)
                desk = win.N();

                // Only the fallback desktop is null-checked. A non-null dt is used as given.
                if (desk == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }

            // Create a collection (that all elements will be in)
            WindowWorkspace coll = desk.AddCollection("Dlc");

            // Make sure we get a collection
            if (coll != null)
            {
                // This tracks whether one of the five exact layout tests ran, so the later blocks
                // run only when none matched. For example, a layout value outside the five leaves
                // handled false through every test and reaches the desktop builder. Because
                // CreateDesktopWindow calls coll.SetLayout(Desktop), the collection then ends with
                // the Desktop layout rather than the value from win.b().
                bool handled = false;

                // Determine the layout (tablet/phone and orientation)
                coll.SetLayout(win.b());

                // This is desktop
                if (win.b() == DisplayProfile.Layout.Desktop)
                {
                    // Create the controls
                    CreateDesktopWindow(coll);

                    // Process was handled
                    handled = true;
                }

                // This is phone portrait
                if (win.b() == DisplayProfile.Layout.PhonePortrait)
                {
                    // Create the controls
                    CreatePhonePortraitWindow(coll);

                    // Process was handled
                    handled = true;
                }

                // This is phone landscape
                if (win.b() == DisplayProfile.Layout.PhoneLandscape)
                {
                    // Create the controls
                    CreatePhoneLandscapeWindow(coll);

                    // Process was handled
                    handled = true;
                }

                // This is tablet portrait
                if (win.b() == DisplayProfile.Layout.TabletPortrait)
                {
                    // Create the controls
                    CreateTabletPortraitWindow(coll);

                    // Process was handled
                    handled = true;
                }

                // This is tablet landscape
                if (win.b() == DisplayProfile.Layout.TabletLandscape)
                {
                    // Create the controls
                    CreateTabletLandscapeWindow(coll);

                    // Process was handled
                    handled = true;
                }

                // Was this not handled yet?
                if (handled == false)
                {
                    // See if we can switch to portrait and try again
                    if (win.b() == DisplayProfile.Layout.TabletPortrait)
                    {
                        // Create the controls
                        CreatePhonePortraitWindow(coll);

                        // Process was handled
                        handled = true;
                    }

                    // See if we can switch to landscape and try again
                    if (handled == false && win.b() == DisplayProfile.Layout.TabletLandscape)
                    {
                        // Create the controls
                        CreatePhoneLandscapeWindow(coll);

                        // Process was handled
                        handled = true;
                    }
                }

                // Was this not handled yet?
                if (handled == false)
                {
                    // Assume desktop
                    CreateDesktopWindow(coll);

                    // Process was handled
                    handled = true;
                }
            }
            else
            {
                // This is the only failure after a desktop was found. DlcCollection is still null
                // from the reset at the start.
                Log2.LogStep("Could not create collection 'Dlc'");
                return null;
            }

            // Successfully created
            DlcCollection = coll;
            // Returned even when the chosen Create*Window returned null, because that result is
            // discarded. In that case MainWindow is null, and callers who need the window must
            // read it there.
            return coll;
        }
        
        /// <summary>
        /// Rebuilds the nine controls on an existing window for layout l. It uses the same
        /// layout-to-method mapping and desktop fallback as BuildCollection, but creates no window
        /// or collection. Returns false only for a null w; otherwise it returns true whatever the
        /// Add*Controls call reported.
        /// </summary>
        public bool ArrangeWindow(DisplayProfile.Layout l, Window w)
        {
            if (w == null)
            {
                // LogNoteF gets a null argument rather than a message. No Add*Controls call runs
                // on this path, so the control fields keep their previous values.
                Log2.LogNoteF(null);
                return false;
            }

            // This process was handled
            bool handled = false;

            // This is desktop
            if (l == DisplayProfile.Layout.Desktop)
            {
                // Update the controls
                AddDesktopControls(w);

                // Process was handled
                handled = true;
            }

            // This is phone portrait
            if (l == DisplayProfile.Layout.PhonePortrait)
            {
                // Update the controls
                AddPhonePortraitControls(w);

                // Process was handled
                handled = true;
            }

            // This is phone landscape
            if (l == DisplayProfile.Layout.PhoneLandscape)
            {
                // Update the controls
                AddPhoneLandscapeControls(w);

                // Process was handled
                handled = true;
            }

            // This is tablet portrait
            if (l == DisplayProfile.Layout.TabletPortrait)
            {
                // Update the controls
                AddTabletPortraitControls(w);

                // Process was handled
                handled = true;
            }

            // This is tablet landscape
            if (l == DisplayProfile.Layout.TabletLandscape)
            {
                // Update the controls
                AddTabletLandscapeControls(w);

                // Process was handled
                handled = true;
            }

            // Was this not handled yet?
            if (handled == false)
            {
                // See if we can switch to portrait and try again
                if (l == DisplayProfile.Layout.TabletPortrait)
                {
                    // Update the controls
                    AddPhonePortraitControls(w);

                    // Process was handled
                    handled = true;
                }

                // See if we can switch to landscape and try again
                if (handled == false && l == DisplayProfile.Layout.TabletLandscape)
                {
                    // Update the controls
                    AddPhoneLandscapeControls(w);

                    // Process was handled
                    handled = true;
                }
            }

            // Was this not handled yet?
            if (handled == false)
            {
                // Assume desktop
                AddDesktopControls(w);

                // Process was handled
                handled = true;
            }

            // Successfully update
            return handled;
        }

        /// <summary>
        /// Builds the desktop variant in this order: fill the window options, set the collection
        /// layout, add "MainWin", apply four window settings, add the desktop controls, then apply
        /// the IsDesktop step and register this menu. Returns null only when AddWindow fails. A
        /// control failure is logged and the window is still returned.
        /// </summary>
        public Window CreateDesktopWindow(WindowWorkspace coll)
        {
            // Reset first so MainWindow is null whenever this method returns null.
            MainWindow = null;

            // Create a window
            Window.WindowOptions ps = new Window.WindowOptions()
            {
                BWn = Window.WindowAnchor2.Standard,
                BWQ = Window.WindowAnchor.BWG,
                BWo = 30f,
                BWP = 640f,
                BWp = 450f,
                BWV = "Back",
                BWx = "Common_ButtonGoBack",
                BWR = false,
                BWW = null,
                BWq = true,
                BWO = 0f,
                BWr = true,
                BWw = null,
                BWY = null,
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWt = "Main",
                BWS = "Downloadable Content",
                BWT = "MWIN_TEXBUT_NONE",
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWX = "Dlc_Title"
            };

            // Compared with the four other builders, these desktop options leave BWW, BWY and BWw
            // null, set BWR false and set BWT to MWIN_TEXBUT_NONE. In all five builders BWP is 640
            // and BWo plus BWp is 480, here 30 + 450. When BuildCollection's final fallback lands
            // here, this call replaces the layout it set from win.b().
            coll.SetLayout(DisplayProfile.Layout.Desktop);

            MainWindow = coll.AddWindow("MainWin", ps);

            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                // AddDesktopControls has not run yet, so the control fields keep whatever an
                // earlier build left in them.
                return null;
            }

            // These four window calls are identical in all five builders. Only the A(bool, bool)
            // call after the controls differs.
            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 0f);

            // Add the control(s)
            if (!AddDesktopControls(MainWindow))
            {
                // Logged only. The window stays in MainWindow and is returned with whichever
                // controls were created.
                Log2.LogStep("Could not add buttons to window");
            }

            // This reads Display.ScreenMetrics, so Display must be set, by a constructor or BindContext,
            // before any window is built.
            if (Display.ScreenMetrics.IsDesktop == true)
            {
                // Desktop passes (true, true). The other four builders pass (true, false) under
                // the same IsDesktop test.
                MainWindow.A(true, true);
            }

            // Called last in every builder, after the controls and the IsDesktop step.
            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Creates the nine desktop controls on w and stores each in its field. Every control is
        /// attempted even after an earlier one fails. Any null result clears success, so the method
        /// returns false if at least one is missing, and the fields for the missing ones stay null.
        /// </summary>
        public bool AddDesktopControls(Window w)
        {
            // Clear the control(s)
            TitleImage = null;
            // All nine fields are cleared before the null check, so a null w also leaves no
            // controls from an earlier layout.
            DetailsPanel = null;
            BuyButton = null;
            PrevDlcButton = null;
            NextDlcButton = null;
            PicFrame = null;
            PicImage = null;
            PrevPicButton = null;
            NextPicButton = null;
            EnterCodeButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // Assume success and look for reasons to fail
            bool success = true;

            // Create the screen background and title (all in one graphic)
            TitleImage = w.Bm().A("PicTitle", Button.ButtonKind.Space, "Back3", "Heading", 164.45f, 10.0f, 310.55f, 35.0f);
            // The desktop title passes 1.15 to b where the four other layouts pass 1.3. It runs
            // from 164.45 to 475 (164.45 + 310.55), which is the same right edge that
            // NextDlcButton reaches.
            if (TitleImage != null)
            {
                TitleImage.a("Main");
                TitleImage.B(1, 1, 1, 0.8f);
                TitleImage.b(1.15f, 1.15f);
                TitleImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the details
            DetailsPanel = w.Bm().B("Details", "Box", 80.25f, 61.12f, 479.38f, 108.74f);
            // The details box spans 80.25 to 559.63 (80.25 + 479.38), which leaves about 80 units
            // on each side of 640.
            if (DetailsPanel != null)
            {
                DetailsPanel.a("Main");
                DetailsPanel.B(1, 1, 1, 0.8f);
                DetailsPanel.b(1f, 1f);
                DetailsPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to Buy the selected upgrade
            BuyButton = w.Bm().A("Buy", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Purchase!", 485.0f, 10.0f, 70f, 35.0f);
            // Buy occupies 485 to 555 on the same row as the title, with the row's top of 10 and
            // height of 35.
            if (BuyButton != null)
            {
                BuyButton.a("Main");
                BuyButton.B(1, 1, 1, 0.8f);
                BuyButton.b(1f, 1f);
                BuyButton.A(TextRenderer.HorizontalAlign.Centre);
                BuyButton.C("Upgrades_PurchaseButton");
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through the various upgrades
            PrevDlcButton = w.Bm().A("PrevDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 164.45f, 10.0f, 35f, 35.0f);
            // PrevDlc starts at the title's own left edge, 164.45, at the same top of 10, so its
            // 35 width lies on top of the title's first 35 units.
            if (PrevDlcButton != null)
            {
                PrevDlcButton.a("Main");
                PrevDlcButton.B(1, 1, 1, 0.8f);
                PrevDlcButton.b(1f, 1f);
                PrevDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextDlcButton = w.Bm().A("NextDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 445.0f, 10.0f, 30f, 35.0f);
            // NextDlc is 30 wide, where PrevDlc is 35, so 445 + 30 ends exactly at the title's
            // right edge of 475.
            if (NextDlcButton != null)
            {
                NextDlcButton.a("Main");
                NextDlcButton.B(1, 1, 1, 0.8f);
                NextDlcButton.b(1f, 1f);
                NextDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture frame
            PicFrame = w.Bm().A("PicFrame", Button.ButtonKind.Space, "Box", "", 101f, 178f, 438f, 268f);
            // The picture is this frame inset by 6 horizontally (107 = 101 + 6, 426 = 438 − 12)
            // and by 5 vertically (183 = 178 + 5, 258 = 268 − 10).
            if (PicFrame != null)
            {
                PicFrame.a("Main");
                PicFrame.B(1, 1, 1, 0.8f);
                PicFrame.b(1f, 1f);
                PicFrame.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture
            PicImage = w.Bm().A("Pic", Button.ButtonKind.Space, "HorzLine", "", 107f, 183f, 426f, 258f);
            if (PicImage != null)
            {
                PicImage.a("Main");
                PicImage.B(1, 1, 1, 0.8f);
                PicImage.b(1f, 1f);
                PicImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through pictures
            PrevPicButton = w.Bm().A("PrevPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 40.0f, 297.0f, 35f, 30.0f);
            // The picture arrows sit at 40 to 75 and 565 to 600, which is 40 units in from 0 and
            // 640, both at top 297.
            if (PrevPicButton != null)
            {
                PrevPicButton.a("Main");
                PrevPicButton.B(1, 1, 1, 0.8f);
                PrevPicButton.b(1f, 1f);
                PrevPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextPicButton = w.Bm().A("NextPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 565.0f, 297.0f, 35f, 30.0f);
            if (NextPicButton != null)
            {
                // aV is called only on NextPicButton, and only in this desktop layout.
                NextPicButton.aV();
                NextPicButton.a("Main");
                NextPicButton.B(1, 1, 1, 0.8f);
                NextPicButton.b(1f, 1f);
                NextPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to bring up dialog for entering in a promo code or gift code
            EnterCodeButton = w.Bm().A("EnterCode", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Enter Code", 79.63f, 10.0f, 70f, 35.0f);
            // EnterCode passes 0.7 to B and 0.9 to b, where every other desktop control passes 0.8
            // and 1. It spans 79.63 to 149.63, left of the title's 164.45.
            if (EnterCodeButton != null)
            {
                EnterCodeButton.a("Main");
                EnterCodeButton.B(1, 1, 1, 0.7f);
                EnterCodeButton.b(0.9f, 0.9f);
                EnterCodeButton.A(TextRenderer.HorizontalAlign.Centre);
                EnterCodeButton.C("Upgrades_EnterCode");
            }
            else
            {
                success = false;
            }

            // Check for failure
            if (success == false)
            {
                // One log entry covers any number of failed controls. Which ones failed shows only
                // as null fields.
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            // Success
            return true;
        }

        /// <summary>
        /// Phone portrait builder, with the same step order and failure handling as
        /// CreateDesktopWindow. Unlike the desktop options, these set BWW, BWY and BWw, set BWR
        /// true and set BWT to MWIN_TEXBUT_DEFAULT. BWo 50 plus BWp 430 gives the same 480.
        /// </summary>
        public Window CreatePhonePortraitWindow(WindowWorkspace coll)
        {
            MainWindow = null;

            //
            // Add the window
            //

            // Setup the window preferences
            Window.WindowOptions ps = new Window.WindowOptions()
            {
                BWn = Window.WindowAnchor2.Standard,
                BWQ = Window.WindowAnchor.BWG,
                BWV = "Back",
                BWx = "Common_ButtonGoBack",
                BWW = "Restore",
                BWY = "Upgrades_Restore",
                BWo = 50f,
                BWP = 640f,
                BWp = 430f,
                BWq = true,
                BWO = 0f,
                BWr = true,
                BWR = true,
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWt = "Main",
                BWS = "Downloadable Content",
                BWX = "Dlc_Title"
            };

            // When BuildCollection picks this builder, win.b() was PhonePortrait, so this repeats
            // the layout it already set on the collection.
            coll.SetLayout(DisplayProfile.Layout.PhonePortrait);

            MainWindow = coll.AddWindow("MainWin", ps);

            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                // This returns before AddPhonePortraitControls runs, so the control fields keep
                // values from an earlier build.
                return null;
            }

            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 0f);

            // Add the control(s)
            if (!AddPhonePortraitControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // This reads Display just as the desktop builder does, but passes false as the second
            // argument.
            if (Display.ScreenMetrics.IsDesktop == true)
            {
                MainWindow.A(true, false);
            }

            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Phone portrait controls. E(true) goes to the title and to each Word button, and not to
        /// the details, frame or picture. Every control passes 0.8 to B and 1 to b, except the
        /// title, which passes 1.3 to b.
        /// </summary>
        public bool AddPhonePortraitControls(Window w)
        {
            // Clear the control(s)
            TitleImage = null;
            // Cleared before the null check, as in every Add*Controls method.
            DetailsPanel = null;
            BuyButton = null;
            PrevDlcButton = null;
            NextDlcButton = null;
            PicFrame = null;
            PicImage = null;
            PrevPicButton = null;
            NextPicButton = null;
            EnterCodeButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // Assume success and look for reasons to fail
            bool success = true;

            // Create the screen background and title (all in one graphic)
            TitleImage = w.Bm().A("PicTitle", Button.ButtonKind.Space, "Back3", "Heading", 100f, 8f, 440f, 45f);
            // The title spans 100 to 540, leaving 100 on each side of 640. The arrows at 10 to 90
            // and 550 to 630 fill those gaps with 10 units to spare either way, all at top 8 with
            // height 45.
            if (TitleImage != null)
            {
                TitleImage.E(true);            // Center the text
                TitleImage.a("Main");
                TitleImage.B(1, 1, 1, 0.8f);
                TitleImage.b(1.3f, 1.3f);
                TitleImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the details
            DetailsPanel = w.Bm().B("Details", "Box", 10f, 65f, 620f, 135f);
            // The details span 10 to 630, the same 10-unit margin the arrows keep. They begin at
            // 65, below the 8 + 45 = 53 bottom of the top row.
            if (DetailsPanel != null)
            {
                DetailsPanel.a("Main");
                DetailsPanel.B(1, 1, 1, 0.8f);
                DetailsPanel.b(1f, 1f);
                DetailsPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to Buy the selected upgrade
            BuyButton = w.Bm().A("Buy", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Purchase!", 205f, 375f, 230f, 45f);
            // Buy is centred: 205 + 230 = 435, leaving 205 on each side. It shares top 375 and
            // height 45 with EnterCode at 15 to 85.
            if (BuyButton != null)
            {
                BuyButton.E(true);            // Center the text
                BuyButton.a("Main");
                BuyButton.B(1, 1, 1, 0.8f);
                BuyButton.b(1f, 1f);
                BuyButton.A(TextRenderer.HorizontalAlign.Centre);
                BuyButton.C("Upgrades_PurchaseButton");
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through the various upgrades
            PrevDlcButton = w.Bm().A("PrevDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 10f, 8f, 80f, 45f);
            if (PrevDlcButton != null)
            {
                PrevDlcButton.E(true);            // Center the text
                PrevDlcButton.a("Main");
                PrevDlcButton.B(1, 1, 1, 0.8f);
                PrevDlcButton.b(1f, 1f);
                PrevDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextDlcButton = w.Bm().A("NextDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 550f, 8f, 80f, 45f);
            if (NextDlcButton != null)
            {
                NextDlcButton.E(true);            // Center the text
                NextDlcButton.a("Main");
                NextDlcButton.B(1, 1, 1, 0.8f);
                NextDlcButton.b(1f, 1f);
                NextDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture frame
            PicFrame = w.Bm().A("PicFrame", Button.ButtonKind.Space, "Back3", "", 100f, 205f, 440f, 165f);
            // The frame spans 100 to 540 and 205 to 370. The picture is inset by 5 at the sides
            // (105, ending at 535), by 3 at the top (208) and by 2 at the bottom (208 + 160 =
            // 368).
            if (PicFrame != null)
            {
                PicFrame.a("Main");
                PicFrame.B(1, 1, 1, 0.8f);
                PicFrame.b(1f, 1f);
                PicFrame.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture
            PicImage = w.Bm().A("Pic", Button.ButtonKind.Space, "HorzLine", "", 105f, 208f, 430f, 160f);
            if (PicImage != null)
            {
                PicImage.a("Main");
                PicImage.B(1, 1, 1, 0.8f);
                PicImage.b(1f, 1f);
                PicImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through pictures
            PrevPicButton = w.Bm().A("PrevPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 15f, 266f, 80f, 45f);
            // The picture arrows sit at 15 to 95 and 545 to 625. Their band from 266 to 311 lies
            // within the frame's 205 to 370.
            if (PrevPicButton != null)
            {
                PrevPicButton.E(true);            // Center the text
                PrevPicButton.a("Main");
                PrevPicButton.B(1, 1, 1, 0.8f);
                PrevPicButton.b(1f, 1f);
                PrevPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextPicButton = w.Bm().A("NextPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 545f, 266f, 80f, 45f);
            if (NextPicButton != null)
            {
                NextPicButton.E(true);            // Center the text
                NextPicButton.a("Main");
                NextPicButton.B(1, 1, 1, 0.8f);
                NextPicButton.b(1f, 1f);
                NextPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to bring up dialog for entering in a promo code or gift code
            EnterCodeButton = w.Bm().A("EnterCode", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Enter Code", 15f, 375f, 70f, 45f);
            if (EnterCodeButton != null)
            {
                EnterCodeButton.E(true);            // Center the text
                EnterCodeButton.a("Main");
                EnterCodeButton.B(1, 1, 1, 0.8f);
                EnterCodeButton.b(1f, 1f);
                EnterCodeButton.A(TextRenderer.HorizontalAlign.Centre);
                EnterCodeButton.C("Upgrades_EnterCode");
            }
            else
            {
                success = false;
            }

            // Check for failure
            if (success == false)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            // Success
            return true;
        }

        /// <summary>
        /// Phone landscape builder with the same options as phone portrait except BWo 55 and BWp
        /// 425, again summing to 480.
        /// </summary>
        public Window CreatePhoneLandscapeWindow(WindowWorkspace coll)
        {
            MainWindow = null;

            //
            // Add the window
            //

            // Setup the window preferences
            Window.WindowOptions ps = new Window.WindowOptions()
            {
                BWn = Window.WindowAnchor2.Standard,
                BWQ = Window.WindowAnchor.BWG,
                BWV = "Back",
                BWx = "Common_ButtonGoBack",
                BWW = "Restore",
                BWY = "Upgrades_Restore",
                BWo = 55f,
                BWP = 640f,
                BWp = 425f,
                BWq = true,
                BWO = 0f,
                BWr = true,
                BWR = true,
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWt = "Main",
                BWS = "Downloadable Content",
                BWX = "Dlc_Title"
            };

            coll.SetLayout(DisplayProfile.Layout.PhoneLandscape);

            MainWindow = coll.AddWindow("MainWin", ps);

            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 0f);

            // Add the control(s)
            if (!AddPhoneLandscapeControls(MainWindow))
            {
                // Logged only, as in the other builders. The window is still returned.
                Log2.LogStep("Could not add buttons to window");
            }

            // This reads Display like the other builders and passes (true, false).
            if (Display.ScreenMetrics.IsDesktop == true)
            {
                MainWindow.A(true, false);
            }

            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Phone landscape controls. The four arrow buttons get d(true) instead of E(true), and no
        /// control here is passed to E. The title still passes 1.3 to b.
        /// </summary>
        public bool AddPhoneLandscapeControls(Window w)
        {
            // Clear the control(s)
            TitleImage = null;
            DetailsPanel = null;
            BuyButton = null;
            PrevDlcButton = null;
            NextDlcButton = null;
            PicFrame = null;
            PicImage = null;
            PrevPicButton = null;
            NextPicButton = null;
            EnterCodeButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // Assume success and look for reasons to fail
            bool success = true;

            // Create the screen background and title (all in one graphic)
            TitleImage = w.Bm().A("PicTitle", Button.ButtonKind.Space, "Back3", "Heading", 75f, 5f, 490f, 55f);
            // The title spans 75 to 565 (75 + 490), leaving 75 on each side. The arrows at 10 to
            // 70 and 570 to 630 sit 5 units outside it, all at top 5 with height 55.
            if (TitleImage != null)
            {
                TitleImage.a("Main");
                TitleImage.B(1, 1, 1, 0.8f);
                TitleImage.b(1.3f, 1.3f);
                TitleImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the details
            DetailsPanel = w.Bm().B("Details", "Box", 10f, 70f, 620f, 135f);
            // The details span 10 to 630 from top 70, below the 5 + 55 = 60 bottom of the title
            // row.
            if (DetailsPanel != null)
            {
                DetailsPanel.a("Main");
                DetailsPanel.B(1, 1, 1, 0.8f);
                DetailsPanel.b(1f, 1f);
                DetailsPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to Buy the selected upgrade
            BuyButton = w.Bm().A("Buy", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Purchase!", 505f, 215f, 120f, 65f);
            // Buy (505 to 625) and EnterCode (15 to 135) share top 215 and height 65, on either
            // side of the frame's 165 to 475.
            if (BuyButton != null)
            {
                BuyButton.a("Main");
                BuyButton.B(1, 1, 1, 0.8f);
                BuyButton.b(1f, 1f);
                BuyButton.A(TextRenderer.HorizontalAlign.Centre);
                BuyButton.C("Upgrades_PurchaseButton");
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through the various upgrades
            PrevDlcButton = w.Bm().A("PrevDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 10f, 5f, 60f, 55f);
            if (PrevDlcButton != null)
            {
                PrevDlcButton.d(true);
                PrevDlcButton.a("Main");
                PrevDlcButton.B(1, 1, 1, 0.8f);
                PrevDlcButton.b(1f, 1f);
                PrevDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextDlcButton = w.Bm().A("NextDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 570f, 5f, 60f, 55f);
            if (NextDlcButton != null)
            {
                NextDlcButton.d(true);
                NextDlcButton.a("Main");
                NextDlcButton.B(1, 1, 1, 0.8f);
                NextDlcButton.b(1f, 1f);
                NextDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture frame
            PicFrame = w.Bm().A("PicFrame", Button.ButtonKind.Space, "Back3", "", 165f, 215f, 310f, 200f);
            // The frame is centred: 165 + 310 = 475, leaving 165 on each side. The picture is
            // inset by 4 on every side: 169 = 165 + 4, 302 = 310 − 8, 219 = 215 + 4 and 192 = 200
            // − 8.
            if (PicFrame != null)
            {
                PicFrame.a("Main");
                PicFrame.B(1, 1, 1, 0.8f);
                PicFrame.b(1f, 1f);
                PicFrame.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture
            PicImage = w.Bm().A("Pic", Button.ButtonKind.Space, "HorzLine", "", 169f, 219f, 302f, 192f);
            if (PicImage != null)
            {
                PicImage.a("Main");
                PicImage.B(1, 1, 1, 0.8f);
                PicImage.b(1f, 1f);
                PicImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through pictures
            PrevPicButton = w.Bm().A("PrevPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 95f, 360f, 60f, 55f);
            // The picture arrows sit at 95 to 155 and 485 to 545, each 10 from the frame's edges.
            // Their bottom, 360 + 55 = 415, matches the frame's 215 + 200.
            if (PrevPicButton != null)
            {
                PrevPicButton.d(true);
                PrevPicButton.a("Main");
                PrevPicButton.B(1, 1, 1, 0.8f);
                PrevPicButton.b(1f, 1f);
                PrevPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextPicButton = w.Bm().A("NextPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 485f, 360f, 60f, 55f);
            if (NextPicButton != null)
            {
                NextPicButton.d(true);
                NextPicButton.a("Main");
                NextPicButton.B(1, 1, 1, 0.8f);
                NextPicButton.b(1f, 1f);
                NextPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to bring up dialog for entering in a promo code or gift code
            EnterCodeButton = w.Bm().A("EnterCode", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Enter Code", 15f, 215f, 120f, 65f);
            if (EnterCodeButton != null)
            {
                EnterCodeButton.a("Main");
                EnterCodeButton.B(1, 1, 1, 0.8f);
                EnterCodeButton.b(1f, 1f);
                EnterCodeButton.A(TextRenderer.HorizontalAlign.Centre);
                EnterCodeButton.C("Upgrades_EnterCode");
            }
            else
            {
                success = false;
            }

            // Check for failure
            if (success == false)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            // Success
            return true;
        }

        /// <summary>
        /// Tablet portrait builder with the same step order. BWo 35 plus BWp 445 gives 480, and the
        /// other options match the phone builders.
        /// </summary>
        public Window CreateTabletPortraitWindow(WindowWorkspace coll)
        {
            MainWindow = null;

            //
            // Add the window
            //

            // Setup the window preferences
            Window.WindowOptions ps = new Window.WindowOptions()
            {
                BWn = Window.WindowAnchor2.Standard,
                BWQ = Window.WindowAnchor.BWG,
                BWV = "Back",
                BWx = "Common_ButtonGoBack",
                BWW = "Restore",
                BWY = "Upgrades_Restore",
                BWo = 35f,
                BWP = 640f,
                BWp = 445f,
                BWq = true,
                BWO = 0f,
                BWr = true,
                BWR = true,
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWt = "Main",
                BWS = "Downloadable Content",
                BWX = "Dlc_Title"
            };

            coll.SetLayout(DisplayProfile.Layout.TabletPortrait);

            MainWindow = coll.AddWindow("MainWin", ps);

            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 0f);

            // Add the control(s)
            if (!AddTabletPortraitControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // The same Display read and (true, false) argument as the phone builders.
            if (Display.ScreenMetrics.IsDesktop == true)
            {
                MainWindow.A(true, false);
            }

            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Tablet portrait controls. E(true) goes to the title and the Word buttons, as in phone
        /// portrait. The title's B call writes 1.0 explicitly, but the values match the other
        /// controls.
        /// </summary>
        public bool AddTabletPortraitControls(Window w)
        {
            // Clear the control(s)
            TitleImage = null;
            DetailsPanel = null;
            BuyButton = null;
            PrevDlcButton = null;
            NextDlcButton = null;
            PicFrame = null;
            PicImage = null;
            PrevPicButton = null;
            NextPicButton = null;
            EnterCodeButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // Assume success and look for reasons to fail
            bool success = true;

            // Create the screen background and title (all in one graphic)
            TitleImage = w.Bm().A("PicTitle", Button.ButtonKind.Space, "Back3", "Heading", 115f, 10f, 410f, 30f);
            // The title spans 115 to 525, leaving 115 on each side. The arrows sit at 20 to 105
            // and 535 to 620, all at top 10 with height 30.
            if (TitleImage != null)
            {
                TitleImage.E(true);            // Center the text
                TitleImage.a("Main");
                TitleImage.B(1.0f, 1.0f, 1.0f, 0.8f);
                TitleImage.b(1.3f, 1.3f);
                TitleImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the details
            DetailsPanel = w.Bm().B("Details", "Box", 20f, 45f, 600.0f, 125f);
            // The details span 20 to 620, matching the arrows' 20-unit outer margin.
            if (DetailsPanel != null)
            {
                DetailsPanel.a("Main");
                DetailsPanel.B(1, 1, 1, 0.8f);
                DetailsPanel.b(1f, 1f);
                DetailsPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to Buy the selected upgrade
            BuyButton = w.Bm().A("Buy", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Purchase!", 230f, 400f, 180f, 30f);
            // Buy is centred: 230 + 180 = 410, leaving 230 on each side. It sits at top 400, below
            // the frame's bottom of 180 + 210 = 390.
            if (BuyButton != null)
            {
                BuyButton.E(true);            // Center the text
                BuyButton.a("Main");
                BuyButton.B(1, 1, 1, 0.8f);
                BuyButton.b(1f, 1f);
                BuyButton.A(TextRenderer.HorizontalAlign.Centre);
                BuyButton.C("Upgrades_PurchaseButton");
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through the various upgrades
            PrevDlcButton = w.Bm().A("PrevDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 20f, 10f, 85f, 30f);
            if (PrevDlcButton != null)
            {
                PrevDlcButton.E(true);            // Center the text
                PrevDlcButton.a("Main");
                PrevDlcButton.B(1, 1, 1, 0.8f);
                PrevDlcButton.b(1f, 1f);
                PrevDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextDlcButton = w.Bm().A("NextDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 535f, 10f, 85f, 30f);
            if (NextDlcButton != null)
            {
                NextDlcButton.E(true);            // Center the text
                NextDlcButton.a("Main");
                NextDlcButton.B(1, 1, 1, 0.8f);
                NextDlcButton.b(1f, 1f);
                NextDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture frame
            PicFrame = w.Bm().A("PicFrame", Button.ButtonKind.Space, "Back3", "", 145f, 180f, 350f, 210f);
            // The frame and the picture get the identical rectangle 145 to 495 by 180 to 390, so
            // there is no inset in this layout.
            if (PicFrame != null)
            {
                PicFrame.a("Main");
                PicFrame.B(1, 1, 1, 0.8f);
                PicFrame.b(1f, 1f);
                PicFrame.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture
            PicImage = w.Bm().A("Pic", Button.ButtonKind.Space, "HorzLine", "", 145f, 180f, 350f, 210f);
            if (PicImage != null)
            {
                PicImage.a("Main");
                PicImage.B(1, 1, 1, 0.8f);
                PicImage.b(1f, 1f);
                PicImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through pictures
            PrevPicButton = w.Bm().A("PrevPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 25f, 270f, 85f, 30f);
            // The picture arrows sit at 25 to 110 and 530 to 615, at top 270, on either side of
            // the frame's 145 to 495.
            if (PrevPicButton != null)
            {
                PrevPicButton.E(true);            // Center the text
                PrevPicButton.a("Main");
                PrevPicButton.B(1, 1, 1, 0.8f);
                PrevPicButton.b(1f, 1f);
                PrevPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextPicButton = w.Bm().A("NextPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 530f, 270f, 85f, 30f);
            if (NextPicButton != null)
            {
                NextPicButton.E(true);            // Center the text
                NextPicButton.a("Main");
                NextPicButton.B(1, 1, 1, 0.8f);
                NextPicButton.b(1f, 1f);
                NextPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to bring up dialog for entering in a promo code or gift code
            EnterCodeButton = w.Bm().A("EnterCode", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Enter Code", 10f, 195f, 120f, 30f);
            // EnterCode spans 10 to 130 at top 195, to the left of the frame's 145.
            if (EnterCodeButton != null)
            {
                EnterCodeButton.E(true);            // Center the text
                EnterCodeButton.a("Main");
                EnterCodeButton.B(1, 1, 1, 0.8f);
                EnterCodeButton.b(1f, 1f);
                EnterCodeButton.A(TextRenderer.HorizontalAlign.Centre);
                EnterCodeButton.C("Upgrades_EnterCode");
            }
            else
            {
                success = false;
            }

            // Check for failure
            if (success == false)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            // Success
            return true;
        }

        /// <summary>
        /// Tablet landscape builder. BWo 40 plus BWp 440 gives 480, and the other options match the
        /// phone and tablet portrait builders.
        /// </summary>
        public Window CreateTabletLandscapeWindow(WindowWorkspace coll)
        {
            MainWindow = null;

            //
            // Add the window
            //

            // Setup the window preferences
            Window.WindowOptions ps = new Window.WindowOptions()
            {
                BWn = Window.WindowAnchor2.Standard,
                BWQ = Window.WindowAnchor.BWG,
                BWV = "Back",
                BWx = "Common_ButtonGoBack",
                BWW = "Restore",
                BWY = "Upgrades_Restore",
                BWo = 40f,
                BWP = 640f,
                BWp = 440f,
                BWq = true,
                BWO = 0f,
                BWr = true,
                BWR = true,
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWt = "Main",
                BWS = "Downloadable Content",
                BWX = "Dlc_Title"
            };

            coll.SetLayout(DisplayProfile.Layout.TabletLandscape);

            MainWindow = coll.AddWindow("MainWin", ps);

            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 0f);

            // Add the control(s)
            if (!AddTabletLandscapeControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // The same Display read and (true, false) argument as the other non-desktop builders.
            if (Display.ScreenMetrics.IsDesktop == true)
            {
                MainWindow.A(true, false);
            }

            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Tablet landscape controls. There is a top row of arrows, title and Buy, a left column
        /// for the details and a right column for the frame and picture. E(true) goes to the title
        /// and the Word buttons.
        /// </summary>
        public bool AddTabletLandscapeControls(Window w)
        {
            // Clear the control(s)
            TitleImage = null;
            DetailsPanel = null;
            BuyButton = null;
            PrevDlcButton = null;
            NextDlcButton = null;
            PicFrame = null;
            PicImage = null;
            PrevPicButton = null;
            NextPicButton = null;
            EnterCodeButton = null;

            if (w == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // Assume success and look for reasons to fail
            bool success = true;

            // Create the screen background and title (all in one graphic)
            TitleImage = w.Bm().A("PicTitle", Button.ButtonKind.Space, "Back3", "Heading", 75f, 10f, 380f, 35f);
            // The title spans 75 to 455. It sits between PrevDlc (20 to 70) and NextDlc (460 to
            // 510), 5 units from each.
            if (TitleImage != null)
            {
                TitleImage.E(true);            // Center the text
                TitleImage.a("Main");
                TitleImage.B(1, 1, 1, 0.8f);
                TitleImage.b(1.3f, 1.3f);
                TitleImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the details
            DetailsPanel = w.Bm().B("Details", "Box", 15f, 60f, 250f, 370f);
            // The details form the left column, 15 to 265 across and 60 to 430 down.
            if (DetailsPanel != null)
            {
                DetailsPanel.a("Main");
                DetailsPanel.B(1, 1, 1, 0.8f);
                DetailsPanel.b(1f, 1f);
                DetailsPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to Buy the selected upgrade
            BuyButton = w.Bm().A("Buy", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Purchase!", 530f, 10f, 95f, 35f);
            // Buy closes the top row at 530 to 625, 20 units after NextDlc. The whole row is at
            // top 10 with height 35.
            if (BuyButton != null)
            {
                BuyButton.E(true);            // Center the text
                BuyButton.a("Main");
                BuyButton.B(1, 1, 1, 0.8f);
                BuyButton.b(1f, 1f);
                BuyButton.A(TextRenderer.HorizontalAlign.Centre);
                BuyButton.C("Upgrades_PurchaseButton");
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through the various upgrades
            PrevDlcButton = w.Bm().A("PrevDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 20f, 10f, 50f, 35f);
            if (PrevDlcButton != null)
            {
                PrevDlcButton.E(true);            // Center the text
                PrevDlcButton.a("Main");
                PrevDlcButton.B(1, 1, 1, 0.8f);
                PrevDlcButton.b(1f, 1f);
                PrevDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextDlcButton = w.Bm().A("NextDlc", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 460.0f, 10f, 50f, 35.0f);
            if (NextDlcButton != null)
            {
                NextDlcButton.E(true);            // Center the text
                NextDlcButton.a("Main");
                NextDlcButton.B(1, 1, 1, 0.8f);
                NextDlcButton.b(1f, 1f);
                NextDlcButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture frame
            PicFrame = w.Bm().A("PicFrame", Button.ButtonKind.Space, "Back3", "", 280f, 60f, 345f, 330f);
            // The frame and the picture share 280 to 625 by 60 to 390, the right column beside the
            // details' right edge at 265.
            if (PicFrame != null)
            {
                PicFrame.a("Main");
                PicFrame.B(1, 1, 1, 0.8f);
                PicFrame.b(1f, 1f);
                PicFrame.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create the picture
            PicImage = w.Bm().A("Pic", Button.ButtonKind.Space, "HorzLine", "", 280f, 60f, 345f, 330f);
            if (PicImage != null)
            {
                PicImage.a("Main");
                PicImage.B(1, 1, 1, 0.8f);
                PicImage.b(1f, 1f);
                PicImage.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create buttons to cycle through pictures
            PrevPicButton = w.Bm().A("PrevPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 280f, 395f, 50f, 35f);
            // PrevPic starts at the frame's left edge, 280. NextPic ends at its right edge, 575 +
            // 50 = 625. Both sit at top 395, 5 below the frame's 390.
            if (PrevPicButton != null)
            {
                PrevPicButton.E(true);            // Center the text
                PrevPicButton.a("Main");
                PrevPicButton.B(1, 1, 1, 0.8f);
                PrevPicButton.b(1f, 1f);
                PrevPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            NextPicButton = w.Bm().A("NextPic", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 575.0f, 395f, 50f, 35.0f);
            if (NextPicButton != null)
            {
                NextPicButton.E(true);            // Center the text
                NextPicButton.a("Main");
                NextPicButton.B(1, 1, 1, 0.8f);
                NextPicButton.b(1f, 1f);
                NextPicButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }

            // Create a button to bring up dialog for entering in a promo code or gift code
            EnterCodeButton = w.Bm().A("EnterCode", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Enter Code", 305f, 265f, 70f, 35f);
            // EnterCode is 70 wide here, as in the desktop and phone portrait layouts. Phone
            // landscape and tablet portrait use 120.
            if (EnterCodeButton != null)
            {
                EnterCodeButton.E(true);            // Center the text
                EnterCodeButton.a("Main");
                EnterCodeButton.B(1, 1, 1, 0.8f);
                EnterCodeButton.b(1f, 1f);
                EnterCodeButton.A(TextRenderer.HorizontalAlign.Centre);
                EnterCodeButton.C("Upgrades_EnterCode");
            }
            else
            {
                success = false;
            }

            // Check for failure
            if (success == false)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            // Success
            return true;
        }

        // Clear all internal data
        public override void OnLoad()
        {
            // OnLoad resets the collection, the window and the nine controls, and leaves Display
            // alone, which is why each constructor clears Display separately before calling this.
            DlcCollection = null;

            // Windows
            MainWindow = null;

            // Background and title
            TitleImage = null;

            // Details
            DetailsPanel = null;

            // Buttons
            BuyButton = null;
            PrevDlcButton = null;
            NextDlcButton = null;

            // Demo graphic/picture, and it's frame
            PicFrame = null;
            PicImage = null;

            // Demo navigation buttons
            PrevPicButton = null;
            NextPicButton = null;
            EnterCodeButton = null;
        }
    }
}
