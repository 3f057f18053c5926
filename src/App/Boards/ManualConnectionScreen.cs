/*
 * Builds a fixed-size screen for choosing or typing an IP address and a port number to connect to.
 * It has five layout variants, and the window manager's current layout picks one. Construction
 * clears every control reference through OnLoad, then binds to the host to get its window and that
 * window's DisplayProfile. When the host reports ready, OnHostReady makes a workspace on the
 * default desktop. CreateCollection then calls one Create...Window method, which adds the main
 * window and calls the matching Add...Controls method to place each control and style it through
 * StyleControl. The data, redraw and event callbacks are empty, and OnCommand returns false for
 * every button.
 */
using App.Core;
using App.Widgets;
using Utilities;
using HorizontalAlign = Utilities.TextRenderer.HorizontalAlign;
using WindowOptions = App.Widgets.Window.WindowOptions;
using WindowAnchor = App.Widgets.Window.WindowAnchor;
using WindowAnchor2 = App.Widgets.Window.WindowAnchor2;

namespace App.Boards
{
    /// <summary>
    /// Keeps one public field per control so the controls of the most recently built layout can be
    /// reached by name. Each Add...Controls method nulls only the fields it is about to fill. A
    /// field that the current layout does not create keeps whatever a previous layout left in it,
    /// so check which builder ran before using one.
    /// </summary>
    public class ManualConnectionScreen : Control
    {
        /// <summary>
        /// Read in every Create...Window method for its Options.ShowOutlines flag, so it must be
        /// non-null before a window is created. BindContext sets it from the bound window; OnLoad
        /// does not reset it.
        /// </summary>
        public DisplayProfile Profile;
        /// <summary>
        /// Set by CreateCollection only after the workspace has been added and a window builder has
        /// run; it stays null if the manager, the desktop or the workspace could not be obtained.
        /// </summary>
        public WindowWorkspace Collection;
        /// <summary>
        /// The single window named "MainWin" in the workspace; each Create...Window method nulls it
        /// first, so a failed AddWindow leaves it null rather than pointing at an older window.
        /// </summary>
        public Window MainWindow;
        public Button SelectLabel;
        public Button SearchButton;
        /// <summary>
        /// Filled only by AddDesktopControls; the other layouts show one entry at a time through
        /// IpListCurrentLabel with Prev and Next buttons instead.
        /// </summary>
        public Button IpList;
        public Button StatusLabel;
        public Button EnterTextLabel;
        public Button IpField;
        public Button IpAddButton;
        public Button IpDelButton;
        /// <summary>
        /// Filled only by AddDesktopControls; no other layout creates a paste button.
        /// </summary>
        public Button PasteButton;
        public Button PortField;
        public Button PortLabel;
        /// <summary>
        /// Filled by the four non-desktop layouts, where it sits between IpListPrevButton and
        /// IpListNextButton to show the current list entry.
        /// </summary>
        public Button IpListCurrentLabel;
        /// <summary>
        /// Filled by the four non-desktop layouts, whose windows have no title bar or close button;
        /// the desktop layout instead uses the window's own close button with the text "Quit".
        /// </summary>
        public Button QuitButton;
        public Button IpListPrevButton;
        public Button IpListNextButton;
        /// <summary>
        /// Filled only by the two tablet layouts. They draw the title as a full-width 640 by 30
        /// control at the top because their windows have no title bar.
        /// </summary>
        public Button TitleLabel;

        /// <summary>
        /// OnLoad runs before BindContext so that clearing the fields cannot wipe what binding
        /// sets. With a null host no binding happens, and Profile comes only from whatever window
        /// the base constructor has already stored.
        /// </summary>
        public ManualConnectionScreen (WindowManager manager, ScreenHost host) : base (manager, host)
        {
            // Set to null explicitly so the window check below is the only way Profile gets a
            // value when no host is given.
            this.Profile = null;
            this.OnLoad ();
            if (host != null)
            {
                this.BindContext (host);
            }
            // Still runs after BindContext has set Profile, and in that case it reads the same
            // window again; it matters only when host is null.
            if (this.window != null)
            {
                this.Profile = this.window.Profile;
            }
        }

        /// <summary>
        /// Same steps as the other constructor, but the base receives only the host, so no
        /// WindowManager is passed through here.
        /// </summary>
        public ManualConnectionScreen (ScreenHost host) : base (host)
        {
            this.Profile = null;
            this.OnLoad ();
            if (host != null)
            {
                this.BindContext (host);
            }
            if (this.window != null)
            {
                this.Profile = this.window.Profile;
            }
        }

        /// <summary>
        /// Calls the base binding first and then copies the host's window and that window's Profile
        /// into this screen. The condition is only passed to Log2, and the lines after it
        /// dereference host and its window. Callers must therefore pass a host whose GetWindow
        /// returns a non-null window.
        /// </summary>
        public void BindContext (ScreenHost host)
        {
            Log2.LogCondition (host != null && host.GetWindow () != null, "");
            base.BindContext (host);
            this.window = host.GetWindow ();
            this.Profile = this.window.Profile;
        }

        /// <summary>
        /// Binds to the host first so the window and Profile are current, then asks the host to
        /// show the given screen with this control. The result is whatever ShowScreen reports.
        /// </summary>
        public bool Show (ScreenHost host, ScreenId screen)
        {
            // Only reported through Log2; BindContext then dereferences host, so a non-null host
            // is a precondition.
            Log2.LogCondition (host != null, "");
            this.BindContext (host);
            return host.ShowScreen (screen, this);
        }

        /// <summary>
        /// Empty: data delivered to this screen is ignored.
        /// </summary>
        public override void OnData (object data)
        {
        }

        /// <summary>
        /// Empty: this screen adds no drawing of its own.
        /// </summary>
        public override void OnRedraw ()
        {
        }

        /// <summary>
        /// Empty: input events are not handled here.
        /// </summary>
        public override void OnEvent (InputEvent inputEvent)
        {
        }

        /// <summary>
        /// Returns false for every button and snapshot, including the ones this screen creates.
        /// </summary>
        public override bool OnCommand (Button button, Button.ButtonSnapshot snapshot)
        {
            return false;
        }

        /// <summary>
        /// Returns false when there is no manager or when CreateCollection returns null. Otherwise
        /// the workspace and its window have been built, and true is returned.
        /// </summary>
        public override bool OnHostReady (WindowManager manager)
        {
            if (manager == null)
            {
                Log2.LogStep ("No mwinp");
                return false;
            }
            // Passes the manager's default desktop. If that is null, CreateCollection asks the
            // manager for it a second time and logs the failure itself.
            if (this.CreateCollection (manager, manager.GetDefaultDesktop ()) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets its result in four steps: choose the desktop, add a workspace named "DirectClient"
        /// to it, create the window for the manager's current layout, and store the workspace in
        /// Collection. A null desktop argument means "use the manager's default desktop". The
        /// window builder's return value is not checked, so a workspace can be stored and returned
        /// even when its window could not be added.
        /// </summary>
        public WindowWorkspace CreateCollection (WindowManager manager, PopupCollectionManager desktop)
        {
            // Cleared up front so every early return leaves Collection null rather than holding a
            // previous workspace.
            this.Collection = null;
            if (manager == null)
            {
                Log2.LogStep ("No mwinp");
                return null;
            }
            PopupCollectionManager target;
            if (desktop != null)
            {
                target = desktop;
            }
            else
            {
                target = manager.GetDefaultDesktop ();
                if (target == null)
                {
                    Log2.LogStep ("Could not get default desktop");
                    return null;
                }
            }
            // The workspace name is fixed, so every call adds another collection under the same
            // name to the chosen desktop.
            WindowWorkspace workspace = target.AddCollection ("DirectClient");
            if (workspace == null)
            {
                Log2.LogStep ("Could not create collection 'DirectClient'");
                return null;
            }
            // Records whether any builder ran; when none of the layout checks match, the last
            // branch falls back to the desktop window.
            bool created = false;
            // Seeds the workspace with the manager's layout. Each Create...Window method then sets
            // the layout again; CreateDesktopWindow sets Desktop even when the manager reports
            // Other.
            workspace.SetLayout (manager.GetLayout ());
            // GetLayout is called again for each comparison rather than cached, so every check
            // sees whatever the manager reports at that moment. Example: a manager reporting
            // PhoneLandscape matches only this third check and builds the phone landscape window.
            if (manager.GetLayout () == DisplayProfile.Layout.Other)
            {
                this.CreateDesktopWindow (workspace);
                created = true;
            }
            if (manager.GetLayout () == DisplayProfile.Layout.PhonePortrait)
            {
                this.CreatePhonePortraitWindow (workspace);
                created = true;
            }
            if (manager.GetLayout () == DisplayProfile.Layout.PhoneLandscape)
            {
                this.CreatePhoneLandscapeWindow (workspace);
                created = true;
            }
            if (manager.GetLayout () == DisplayProfile.Layout.TabletPortrait)
            {
                this.CreateTabletPortraitWindow (workspace);
                created = true;
            }
            if (manager.GetLayout () == DisplayProfile.Layout.TabletLandscape)
            {
                this.CreateTabletLandscapeWindow (workspace);
                created = true;
            }
            if (!created && manager.GetLayout () == DisplayProfile.Layout.TabletPortrait)
            {
                this.CreatePhonePortraitWindow (workspace);
                created = true;
            }
            if (!created && manager.GetLayout () == DisplayProfile.Layout.TabletLandscape)
            {
                this.CreatePhoneLandscapeWindow (workspace);
                created = true;
            }
            // Any layout not tested above, such as a value outside the five checked ones, gets the
            // desktop window.
            if (!created)
            {
                this.CreateDesktopWindow (workspace);
                created = true;
            }
            this.Collection = workspace;
            return workspace;
        }

        /// <summary>
        /// Adds the controls for the given layout to an existing parent window, using the same
        /// layout-to-builder mapping as CreateCollection but without creating a window. Returns
        /// false only for a null parent. Every other path sets applied to true, and the
        /// Add...Controls results are not passed on, so true does not mean every control was
        /// created.
        /// </summary>
        public bool ApplyLayout (DisplayProfile.Layout layout, Window parent)
        {
            if (parent == null)
            {
                // Passes null as the note, so nothing is logged about which argument was missing.
                Log2.LogNoteF (null);
                return false;
            }
            bool applied = false;
            if (layout == DisplayProfile.Layout.Other)
            {
                this.AddDesktopControls (parent);
                applied = true;
            }
            if (layout == DisplayProfile.Layout.PhonePortrait)
            {
                this.AddPhonePortraitControls (parent);
                applied = true;
            }
            if (layout == DisplayProfile.Layout.PhoneLandscape)
            {
                this.AddPhoneLandscapeControls (parent);
                applied = true;
            }
            if (layout == DisplayProfile.Layout.TabletPortrait)
            {
                this.AddTabletPortraitControls (parent);
                applied = true;
            }
            if (layout == DisplayProfile.Layout.TabletLandscape)
            {
                this.AddTabletLandscapeControls (parent);
                applied = true;
            }
            if (!applied && layout == DisplayProfile.Layout.TabletPortrait)
            {
                this.AddPhonePortraitControls (parent);
                applied = true;
            }
            if (!applied && layout == DisplayProfile.Layout.TabletLandscape)
            {
                this.AddPhoneLandscapeControls (parent);
                applied = true;
            }
            // A layout value outside the five checked ones falls back to the desktop controls, as
            // CreateCollection does.
            if (!applied)
            {
                this.AddDesktopControls (parent);
                applied = true;
            }
            return applied;
        }

        /// <summary>
        /// Gives a control the font "Main", a white colour with the given alpha, the given text
        /// scale and alignment. When shrinkToFit is true it also turns on shrink-to-fit. A false
        /// value leaves that setting as it was rather than turning it off. Returns false only when
        /// button is null. The Add...Controls methods use that result to find controls that Add
        /// failed to create.
        /// </summary>
        private static bool StyleControl (Button button, bool shrinkToFit, float alpha, float scaleX, float scaleY, HorizontalAlign align)
        {
            if (button == null)
            {
                return false;
            }
            if (shrinkToFit)
            {
                button.SetShrinkToFit (true);
            }
            button.SetFont ("Main");
            button.SetColour (1f, 1f, 1f, alpha);
            button.SetTextScale (scaleX, scaleY);
            button.SetAlign (align);
            return true;
        }

        /// <summary>
        /// The desktop variant is a 640 by 450 window placed 30 units down from the top-left, with
        /// a title bar, the window title, and a close button reading "Quit". Failure to add
        /// controls is logged but the window is still returned. Profile must already be set because
        /// its ShowOutlines option is read before the window is handed this screen.
        /// </summary>
        public Window CreateDesktopWindow (WindowWorkspace workspace)
        {
            this.MainWindow = null;
            WindowOptions options = new WindowOptions ()
            {
                Placement = WindowAnchor2.Standard,
                X = 0f,
                Y = 30f,
                Width = 640f,
                Height = 450f,
                Anchor = WindowAnchor.TopLeft,
                ShowTitleBar = true,
                Resizable = false,
                ShowCloseButton = true,
                BackgroundTexture = "MWIN_TEXBUT_DEFAULT",
                TitleTexture = "MWIN_TEXBUT_DEFAULT",
                TitleOverlayTexture = null,
                CloseTexture = "MWIN_TEXBUT_DEFAULT",
                FontName = "Main",
                Title = "Manual Connection - Search for Game",
                CloseText = "Quit",
                CloseOverlayTexture = null,
                BWX = null,
                IconTexture = null,
                Tag = null
            };
            // Sets Desktop even when CreateCollection reached this method through the Other
            // layout, so the workspace reports Desktop from here on.
            workspace.SetLayout (DisplayProfile.Layout.Desktop);
            // The options struct is passed with in, as a read-only reference, so AddWindow cannot
            // change this local copy.
            this.MainWindow = workspace.AddWindow ("MainWin", in options);
            if (this.MainWindow == null)
            {
                Log2.LogStep ("Could not add window");
                return null;
            }
            // Alpha 0.8 makes the desktop window slightly see-through; the phone and tablet
            // windows use 1.
            this.MainWindow.SetColour (1f, 1f, 1f, 0.8f);
            this.MainWindow.SetTextScale (1f, 1f);
            this.MainWindow.SetTitleAlign (HorizontalAlign.Centre);
            this.MainWindow.SetScrollOffset (0f, 0f);
            // A false return is only logged; the window stays in the workspace with whatever
            // controls were added.
            if (!this.AddDesktopControls (this.MainWindow))
            {
                Log2.LogStep ("Could not add buttons to window");
            }
            // When the profile's ShowOutlines option is on, both flags are set so the window and
            // its controls show debug outlines.
            if (this.Profile.Options.ShowOutlines)
            {
                this.MainWindow.SetDebugOutline (true, true);
            }
            // Done last, after the controls exist, so this screen is handed a fully built window.
            this.MainWindow.SetControl (this);
            return this.MainWindow;
        }

        /// <summary>
        /// Places eleven controls in the desktop window. The last four numbers of each Add call act
        /// as left, top, width and height. The list column is 320 wide starting at 160, so it is
        /// centred in the 640-wide window: 160 + 320 / 2 = 320. Every control is added even after
        /// one fails, because the result is combined with &amp;=. Returns false if any control came
        /// back null.
        /// </summary>
        public bool AddDesktopControls (Window parent)
        {
            // Only the eleven desktop fields are cleared here. IpListCurrentLabel, QuitButton, the
            // Prev and Next buttons and TitleLabel keep any value from an earlier layout.
            this.SelectLabel = null;
            this.SearchButton = null;
            this.IpList = null;
            this.StatusLabel = null;
            this.EnterTextLabel = null;
            this.IpField = null;
            this.IpAddButton = null;
            this.IpDelButton = null;
            this.PasteButton = null;
            this.PortField = null;
            this.PortLabel = null;
            if (parent == null)
            {
                Log2.LogStep ("No window");
                return false;
            }
            // &= on bool evaluates its right side every time, so a failed control does not stop
            // the remaining controls from being added and styled.
            bool allAdded = true;
            this.SelectLabel = parent.GetButtons ().Add ("SelectText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Select an IP from the list below:", 160f, 10f, 320f, 30f);
            allAdded &= StyleControl (this.SelectLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.SearchButton = parent.GetButtons ().Add ("Search", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Search for game", 230f, 270f, 180f, 40f);
            allAdded &= StyleControl (this.SearchButton, false, 0.8f, 1.3f, 1.3f, HorizontalAlign.Centre);
            // Created as a single row showing "Row 1", 320 wide and directly below the select
            // label: 10 + 30 = 40.
            this.IpList = parent.GetButtons ().Add ("IpList", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 160f, 40f, 320f, 30f);
            allAdded &= StyleControl (this.IpList, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // The status line is 591.61 wide from left 25, which puts its centre at about 320.8,
            // close to the window's middle.
            this.StatusLabel = parent.GetButtons ().Add ("Status", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Unset", 25f, 325f, 591.61f, 27.13f);
            allAdded &= StyleControl (this.StatusLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.EnterTextLabel = parent.GetButtons ().Add ("EnterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "or type an ip address here:", 160f, 105f, 320f, 30f);
            allAdded &= StyleControl (this.EnterTextLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpField = parent.GetButtons ().Add ("Ip", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "unset", 160f, 135f, 320f, 30f);
            allAdded &= StyleControl (this.IpField, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // The small action buttons (Add, Remove, Paste) use alpha 0.7 and a narrower text
            // scale of 0.75 by 0.9 so that longer captions fit in 80 units. Add To List sits
            // beside the IP field at 495, which is 15 past the field's right edge at 480.
            this.IpAddButton = parent.GetButtons ().Add ("IpAdd", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add To List", 495f, 135f, 80f, 30f);
            allAdded &= StyleControl (this.IpAddButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            // Placed at top 40 so it lines up with the list row it removes from, rather than with
            // the IP field.
            this.IpDelButton = parent.GetButtons ().Add ("IpDel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove From List", 495f, 40f, 80f, 30f);
            allAdded &= StyleControl (this.IpDelButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.PasteButton = parent.GetButtons ().Add ("Paste", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Paste", 65f, 135f, 80f, 30f);
            allAdded &= StyleControl (this.PasteButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            // Starts with the text "0"; 285 + 70 / 2 = 320, so the port field is centred under its
            // label.
            this.PortField = parent.GetButtons ().Add ("Port", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "0", 285f, 215f, 70f, 35f);
            allAdded &= StyleControl (this.PortField, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.PortLabel = parent.GetButtons ().Add ("PortText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port number to use", 250f, 185f, 140f, 25f);
            allAdded &= StyleControl (this.PortLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            if (!allAdded)
            {
                Log2.LogStep ("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a borderless 640 by 480 window at the origin, with no title bar and no close
        /// button, so closing relies on the QuitButton created by AddPhonePortraitControls. The
        /// remaining steps match CreateDesktopWindow: set layout, add window, style it, add
        /// controls, apply outlines and hand the window this screen. A failure to add controls is
        /// only logged.
        /// </summary>
        public Window CreatePhonePortraitWindow (WindowWorkspace workspace)
        {
            this.MainWindow = null;
            WindowOptions options = new WindowOptions ()
            {
                Placement = WindowAnchor2.Standard,
                X = 0f,
                Y = 0f,
                Width = 640f,
                Height = 480f,
                Anchor = WindowAnchor.TopLeft,
                ShowTitleBar = false,
                Resizable = false,
                ShowCloseButton = false,
                BackgroundTexture = "MWIN_TEXBUT_NONE",
                TitleTexture = null,
                TitleOverlayTexture = null,
                CloseTexture = "MWIN_TEXBUT_NONE",
                FontName = "MWIN_FONT_DEFAULT",
                Title = null,
                CloseText = null,
                CloseOverlayTexture = null,
                BWX = null,
                IconTexture = null,
                Tag = null
            };
            workspace.SetLayout (DisplayProfile.Layout.PhonePortrait);
            this.MainWindow = workspace.AddWindow ("MainWin", in options);
            if (this.MainWindow == null)
            {
                Log2.LogStep ("Could not add window");
                return null;
            }
            this.MainWindow.SetColour (1f, 1f, 1f, 1f);
            this.MainWindow.SetTextScale (1f, 1f);
            // Alignment None because this window has no title bar to align.
            this.MainWindow.SetTitleAlign (HorizontalAlign.None);
            this.MainWindow.SetScrollOffset (0f, 0f);
            if (!this.AddPhonePortraitControls (this.MainWindow))
            {
                Log2.LogStep ("Could not add buttons to window");
            }
            if (this.Profile.Options.ShowOutlines)
            {
                this.MainWindow.SetDebugOutline (true, true);
            }
            this.MainWindow.SetControl (this);
            return this.MainWindow;
        }

        /// <summary>
        /// Places thirteen controls for a phone held upright. The list is shown one entry at a
        /// time: Prev at 10 to 105, the current-entry label at 115 to 525 and Next at 535 to 630,
        /// each 10 apart across the 640 width. Status and Quit share the bottom row at top 435. As
        /// in the desktop layout, every control is attempted and any null result makes the method
        /// return false.
        /// </summary>
        public bool AddPhonePortraitControls (Window parent)
        {
            // Clears the thirteen fields this layout fills; IpList, PasteButton and TitleLabel are
            // not touched and may still hold controls from another layout.
            this.SelectLabel = null;
            this.SearchButton = null;
            this.IpListCurrentLabel = null;
            this.QuitButton = null;
            this.StatusLabel = null;
            this.EnterTextLabel = null;
            this.IpField = null;
            this.IpAddButton = null;
            this.IpDelButton = null;
            this.PortField = null;
            this.PortLabel = null;
            this.IpListPrevButton = null;
            this.IpListNextButton = null;
            if (parent == null)
            {
                Log2.LogStep ("No window");
                return false;
            }
            bool allAdded = true;
            this.SelectLabel = parent.GetButtons ().Add ("SelectText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Select an IP:", 10f, 20f, 620f, 30f);
            allAdded &= StyleControl (this.SelectLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // The Search button is centred: 220 + 200 / 2 = 320. Its text scale of 1.3 makes its
            // caption larger than the labels around it.
            this.SearchButton = parent.GetButtons ().Add ("Search", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Search", 220f, 375f, 200f, 50f);
            allAdded &= StyleControl (this.SearchButton, false, 0.8f, 1.3f, 1.3f, HorizontalAlign.Centre);
            // Uses the "Back3" texture rather than the default button texture, and starts with the
            // text "Unset".
            this.IpListCurrentLabel = parent.GetButtons ().Add ("IpListCurrent", Button.ButtonKind.Word, "Back3", "Unset", 115f, 55f, 410f, 40f);
            allAdded &= StyleControl (this.IpListCurrentLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.QuitButton = parent.GetButtons ().Add ("Quit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Quit", 10f, 435f, 120f, 40f);
            allAdded &= StyleControl (this.QuitButton, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // Right-aligned and running from 160 to 630, so status text ends at the window's right
            // margin next to the Quit button, which ends at 130.
            this.StatusLabel = parent.GetButtons ().Add ("Status", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Unset", 160f, 435f, 470f, 40f);
            allAdded &= StyleControl (this.StatusLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Right);
            this.EnterTextLabel = parent.GetButtons ().Add ("EnterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "or enter an ip address:", 90f, 160f, 460f, 30f);
            allAdded &= StyleControl (this.EnterTextLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpField = parent.GetButtons ().Add ("Ip", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "unset", 115f, 190f, 410f, 40f);
            allAdded &= StyleControl (this.IpField, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpAddButton = parent.GetButtons ().Add ("IpAdd", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 535f, 190f, 95f, 40f);
            allAdded &= StyleControl (this.IpAddButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            // Sits at top 15 in the same column as the Add and Next buttons (535), above the list
            // row.
            this.IpDelButton = parent.GetButtons ().Add ("IpDel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 535f, 15f, 95f, 30f);
            allAdded &= StyleControl (this.IpDelButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.PortField = parent.GetButtons ().Add ("Port", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "0", 230f, 305f, 180f, 40f);
            allAdded &= StyleControl (this.PortField, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.PortLabel = parent.GetButtons ().Add ("PortText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port number to use:", 140f, 275f, 360f, 25f);
            allAdded &= StyleControl (this.PortLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpListPrevButton = parent.GetButtons ().Add ("IpListPrev", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Prev", 10f, 55f, 95f, 40f);
            allAdded &= StyleControl (this.IpListPrevButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.IpListNextButton = parent.GetButtons ().Add ("IpListNext", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Next", 535f, 55f, 95f, 40f);
            allAdded &= StyleControl (this.IpListNextButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            if (!allAdded)
            {
                Log2.LogStep ("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        public Window CreatePhoneLandscapeWindow (WindowWorkspace workspace)
        {
            this.MainWindow = null;
            WindowOptions options = new WindowOptions ()
            {
                Placement = WindowAnchor2.Standard,
                X = 0f,
                Y = 0f,
                Width = 640f,
                Height = 480f,
                Anchor = WindowAnchor.TopLeft,
                ShowTitleBar = false,
                Resizable = false,
                ShowCloseButton = false,
                BackgroundTexture = "MWIN_TEXBUT_NONE",
                TitleTexture = null,
                TitleOverlayTexture = null,
                CloseTexture = "MWIN_TEXBUT_NONE",
                FontName = "MWIN_FONT_DEFAULT",
                Title = null,
                CloseText = null,
                CloseOverlayTexture = null,
                BWX = null,
                IconTexture = null,
                Tag = null
            };
            workspace.SetLayout (DisplayProfile.Layout.PhoneLandscape);
            this.MainWindow = workspace.AddWindow ("MainWin", in options);
            if (this.MainWindow == null)
            {
                Log2.LogStep ("Could not add window");
                return null;
            }
            this.MainWindow.SetColour (1f, 1f, 1f, 1f);
            this.MainWindow.SetTextScale (1f, 1f);
            this.MainWindow.SetTitleAlign (HorizontalAlign.None);
            this.MainWindow.SetScrollOffset (0f, 0f);
            if (!this.AddPhoneLandscapeControls (this.MainWindow))
            {
                Log2.LogStep ("Could not add buttons to window");
            }
            if (this.Profile.Options.ShowOutlines)
            {
                this.MainWindow.SetDebugOutline (true, true);
            }
            this.MainWindow.SetControl (this);
            return this.MainWindow;
        }

        /// <summary>
        /// Same thirteen controls as the portrait phone layout, in a narrower centred column from
        /// 150 to 490 (150 + 340 / 2 = 320). This layout turns on shrink-to-fit for the
        /// current-entry label and the Prev and Next buttons. Those three are 50 tall here,
        /// compared with 40 in portrait.
        /// </summary>
        public bool AddPhoneLandscapeControls (Window parent)
        {
            // Clears only the fields this layout fills, the same set as the portrait phone layout.
            this.SelectLabel = null;
            this.SearchButton = null;
            this.IpListCurrentLabel = null;
            this.QuitButton = null;
            this.StatusLabel = null;
            this.EnterTextLabel = null;
            this.IpField = null;
            this.IpAddButton = null;
            this.IpDelButton = null;
            this.PortField = null;
            this.PortLabel = null;
            this.IpListPrevButton = null;
            this.IpListNextButton = null;
            if (parent == null)
            {
                Log2.LogStep ("No window");
                return false;
            }
            bool allAdded = true;
            this.SelectLabel = parent.GetButtons ().Add ("SelectText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Select an IP:", 150f, 20f, 340f, 30f);
            allAdded &= StyleControl (this.SelectLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.SearchButton = parent.GetButtons ().Add ("Search", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Search", 245f, 375f, 150f, 55f);
            allAdded &= StyleControl (this.SearchButton, false, 0.8f, 1.3f, 1.3f, HorizontalAlign.Centre);
            // Shrink-to-fit is on for this label only in this phone layout, so long entries shrink
            // to fit the 340-wide box rather than being clipped or overflowing.
            this.IpListCurrentLabel = parent.GetButtons ().Add ("IpListCurrent", Button.ButtonKind.Word, "Back3", "Unset", 150f, 55f, 340f, 50f);
            allAdded &= StyleControl (this.IpListCurrentLabel, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.QuitButton = parent.GetButtons ().Add ("Quit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Quit", 10f, 435f, 120f, 40f);
            allAdded &= StyleControl (this.QuitButton, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.StatusLabel = parent.GetButtons ().Add ("Status", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Unset", 160f, 435f, 470f, 40f);
            allAdded &= StyleControl (this.StatusLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Right);
            this.EnterTextLabel = parent.GetButtons ().Add ("EnterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "or enter an ip address:", 150f, 160f, 340f, 30f);
            allAdded &= StyleControl (this.EnterTextLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpField = parent.GetButtons ().Add ("Ip", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "unset", 150f, 190f, 340f, 40f);
            allAdded &= StyleControl (this.IpField, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // The Add button starts at 495, five units past the IP field's right edge at 490, and
            // is 75 wide.
            this.IpAddButton = parent.GetButtons ().Add ("IpAdd", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 495f, 190f, 75f, 40f);
            allAdded &= StyleControl (this.IpAddButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.IpDelButton = parent.GetButtons ().Add ("IpDel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 495f, 15f, 75f, 30f);
            allAdded &= StyleControl (this.IpDelButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.PortField = parent.GetButtons ().Add ("Port", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "0", 255f, 305f, 130f, 40f);
            allAdded &= StyleControl (this.PortField, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.PortLabel = parent.GetButtons ().Add ("PortText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port number to use:", 140f, 275f, 360f, 25f);
            allAdded &= StyleControl (this.PortLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // Prev runs from 70 to 145 and Next from 495 to 570, each five units from the 150 to
            // 490 current-entry label between them.
            this.IpListPrevButton = parent.GetButtons ().Add ("IpListPrev", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Prev", 70f, 55f, 75f, 50f);
            allAdded &= StyleControl (this.IpListPrevButton, true, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.IpListNextButton = parent.GetButtons ().Add ("IpListNext", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Next", 495f, 55f, 75f, 50f);
            allAdded &= StyleControl (this.IpListNextButton, true, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            if (!allAdded)
            {
                Log2.LogStep ("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the same borderless 640 by 480 window as the phone variants but sets the
        /// workspace layout to TabletPortrait and fills it through AddTabletPortraitControls. The
        /// window has no title bar, so that method adds its own title control.
        /// </summary>
        public Window CreateTabletPortraitWindow (WindowWorkspace workspace)
        {
            this.MainWindow = null;
            WindowOptions options = new WindowOptions ()
            {
                Placement = WindowAnchor2.Standard,
                X = 0f,
                Y = 0f,
                Width = 640f,
                Height = 480f,
                Anchor = WindowAnchor.TopLeft,
                ShowTitleBar = false,
                Resizable = false,
                ShowCloseButton = false,
                BackgroundTexture = "MWIN_TEXBUT_NONE",
                TitleTexture = null,
                TitleOverlayTexture = null,
                CloseTexture = "MWIN_TEXBUT_NONE",
                FontName = "MWIN_FONT_DEFAULT",
                Title = null,
                CloseText = null,
                CloseOverlayTexture = null,
                BWX = null,
                IconTexture = null,
                Tag = null
            };
            workspace.SetLayout (DisplayProfile.Layout.TabletPortrait);
            this.MainWindow = workspace.AddWindow ("MainWin", in options);
            if (this.MainWindow == null)
            {
                Log2.LogStep ("Could not add window");
                return null;
            }
            this.MainWindow.SetColour (1f, 1f, 1f, 1f);
            this.MainWindow.SetTextScale (1f, 1f);
            this.MainWindow.SetTitleAlign (HorizontalAlign.None);
            this.MainWindow.SetScrollOffset (0f, 0f);
            if (!this.AddTabletPortraitControls (this.MainWindow))
            {
                Log2.LogStep ("Could not add buttons to window");
            }
            if (this.Profile.Options.ShowOutlines)
            {
                this.MainWindow.SetDebugOutline (true, true);
            }
            this.MainWindow.SetControl (this);
            return this.MainWindow;
        }

        /// <summary>
        /// Places fourteen controls: the thirteen of the phone portrait layout plus a full-width
        /// title across the top at 0 to 30. Because of the title, the select label and list row sit
        /// lower than in the phone layout (50 and 80 instead of 20 and 55). Most controls have
        /// shrink-to-fit on; the Remove button and the port label do not.
        /// </summary>
        public bool AddTabletPortraitControls (Window parent)
        {
            this.SelectLabel = null;
            this.SearchButton = null;
            this.IpListCurrentLabel = null;
            this.QuitButton = null;
            this.StatusLabel = null;
            this.EnterTextLabel = null;
            this.IpField = null;
            this.IpAddButton = null;
            this.IpDelButton = null;
            this.PortField = null;
            this.PortLabel = null;
            this.IpListPrevButton = null;
            this.IpListNextButton = null;
            // TitleLabel is cleared here along with the other thirteen, because the tablet layouts
            // are the only ones that fill it.
            this.TitleLabel = null;
            if (parent == null)
            {
                Log2.LogStep ("No window");
                return false;
            }
            bool allAdded = true;
            this.SelectLabel = parent.GetButtons ().Add ("SelectText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Select an IP:", 10f, 50f, 620f, 30f);
            allAdded &= StyleControl (this.SelectLabel, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // 30 tall instead of the phone's 50, and 395 from the top, leaving room for the bottom
            // row at 445.
            this.SearchButton = parent.GetButtons ().Add ("Search", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Search", 220f, 395f, 200f, 30f);
            allAdded &= StyleControl (this.SearchButton, true, 0.8f, 1.3f, 1.3f, HorizontalAlign.Centre);
            this.IpListCurrentLabel = parent.GetButtons ().Add ("IpListCurrent", Button.ButtonKind.Word, "Back3", "Unset", 115f, 80f, 410f, 30f);
            allAdded &= StyleControl (this.IpListCurrentLabel, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.QuitButton = parent.GetButtons ().Add ("Quit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Quit", 10f, 445f, 120f, 30f);
            allAdded &= StyleControl (this.QuitButton, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.StatusLabel = parent.GetButtons ().Add ("Status", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Unset", 160f, 445f, 470f, 30f);
            allAdded &= StyleControl (this.StatusLabel, true, 0.8f, 1f, 1f, HorizontalAlign.Right);
            this.EnterTextLabel = parent.GetButtons ().Add ("EnterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "or enter an ip address:", 90f, 160f, 460f, 30f);
            allAdded &= StyleControl (this.EnterTextLabel, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpField = parent.GetButtons ().Add ("Ip", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "unset", 115f, 190f, 410f, 30f);
            allAdded &= StyleControl (this.IpField, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpAddButton = parent.GetButtons ().Add ("IpAdd", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 535f, 190f, 95f, 30f);
            allAdded &= StyleControl (this.IpAddButton, true, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            // Only 20 tall and placed at top 55, between the title bar area and the list row at
            // 80.
            this.IpDelButton = parent.GetButtons ().Add ("IpDel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 535f, 55f, 95f, 20f);
            allAdded &= StyleControl (this.IpDelButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.PortField = parent.GetButtons ().Add ("Port", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "0", 230f, 305f, 180f, 30f);
            allAdded &= StyleControl (this.PortField, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.PortLabel = parent.GetButtons ().Add ("PortText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port number to use:", 140f, 275f, 360f, 25f);
            allAdded &= StyleControl (this.PortLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpListPrevButton = parent.GetButtons ().Add ("IpListPrev", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Prev", 10f, 80f, 95f, 30f);
            allAdded &= StyleControl (this.IpListPrevButton, true, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.IpListNextButton = parent.GetButtons ().Add ("IpListNext", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Next", 535f, 80f, 95f, 30f);
            allAdded &= StyleControl (this.IpListNextButton, true, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            // Uses the "Back1" texture and the same text as the desktop window's title, standing
            // in for the title bar this window lacks.
            this.TitleLabel = parent.GetButtons ().Add ("Title", Button.ButtonKind.Word, "Back1", "Manual Connection - Search for Game", 0f, 0f, 640f, 30f);
            allAdded &= StyleControl (this.TitleLabel, true, 0.8f, 1.3f, 1.3f, HorizontalAlign.Centre);
            if (!allAdded)
            {
                Log2.LogStep ("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the borderless 640 by 480 window for tablets held sideways, sets the workspace
        /// layout to TabletLandscape, and fills it through AddTabletLandscapeControls. As in the
        /// other builders, a controls failure is logged and the window is still returned.
        /// </summary>
        public Window CreateTabletLandscapeWindow (WindowWorkspace workspace)
        {
            this.MainWindow = null;
            WindowOptions options = new WindowOptions ()
            {
                Placement = WindowAnchor2.Standard,
                X = 0f,
                Y = 0f,
                Width = 640f,
                Height = 480f,
                Anchor = WindowAnchor.TopLeft,
                ShowTitleBar = false,
                Resizable = false,
                ShowCloseButton = false,
                BackgroundTexture = "MWIN_TEXBUT_NONE",
                TitleTexture = null,
                TitleOverlayTexture = null,
                CloseTexture = "MWIN_TEXBUT_NONE",
                FontName = "MWIN_FONT_DEFAULT",
                Title = null,
                CloseText = null,
                CloseOverlayTexture = null,
                BWX = null,
                IconTexture = null,
                Tag = null
            };
            workspace.SetLayout (DisplayProfile.Layout.TabletLandscape);
            this.MainWindow = workspace.AddWindow ("MainWin", in options);
            if (this.MainWindow == null)
            {
                Log2.LogStep ("Could not add window");
                return null;
            }
            this.MainWindow.SetColour (1f, 1f, 1f, 1f);
            this.MainWindow.SetTextScale (1f, 1f);
            this.MainWindow.SetTitleAlign (HorizontalAlign.None);
            this.MainWindow.SetScrollOffset (0f, 0f);
            if (!this.AddTabletLandscapeControls (this.MainWindow))
            {
                Log2.LogStep ("Could not add buttons to window");
            }
            if (this.Profile.Options.ShowOutlines)
            {
                this.MainWindow.SetDebugOutline (true, true);
            }
            this.MainWindow.SetControl (this);
            return this.MainWindow;
        }

        /// <summary>
        /// Fourteen controls as in the tablet portrait layout, laid out in a centred column from
        /// 170 to 470 (170 + 300 / 2 = 320) with 35-tall rows. Shrink-to-fit is on for the
        /// interactive controls and status. The select and enter-text labels, the Remove button,
        /// the port label and the title do not have it.
        /// </summary>
        public bool AddTabletLandscapeControls (Window parent)
        {
            this.SelectLabel = null;
            this.SearchButton = null;
            this.IpListCurrentLabel = null;
            this.QuitButton = null;
            this.StatusLabel = null;
            this.EnterTextLabel = null;
            this.IpField = null;
            this.IpAddButton = null;
            this.IpDelButton = null;
            this.PortField = null;
            this.PortLabel = null;
            this.IpListPrevButton = null;
            this.IpListNextButton = null;
            this.TitleLabel = null;
            if (parent == null)
            {
                Log2.LogStep ("No window");
                return false;
            }
            bool allAdded = true;
            this.SelectLabel = parent.GetButtons ().Add ("SelectText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Select an IP:", 170f, 60f, 300f, 30f);
            allAdded &= StyleControl (this.SelectLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // Centred: 240 + 160 / 2 = 320, at top 390 above the bottom row at 440.
            this.SearchButton = parent.GetButtons ().Add ("Search", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Search", 240f, 390f, 160f, 35f);
            allAdded &= StyleControl (this.SearchButton, true, 0.8f, 1.3f, 1.3f, HorizontalAlign.Centre);
            this.IpListCurrentLabel = parent.GetButtons ().Add ("IpListCurrent", Button.ButtonKind.Word, "Back3", "Unset", 170f, 95f, 300f, 35f);
            allAdded &= StyleControl (this.IpListCurrentLabel, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.QuitButton = parent.GetButtons ().Add ("Quit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Quit", 10f, 440f, 100f, 35f);
            allAdded &= StyleControl (this.QuitButton, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.StatusLabel = parent.GetButtons ().Add ("Status", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Unset", 160f, 440f, 470f, 35f);
            allAdded &= StyleControl (this.StatusLabel, true, 0.8f, 1f, 1f, HorizontalAlign.Right);
            this.EnterTextLabel = parent.GetButtons ().Add ("EnterText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "or enter an ip address:", 170f, 175f, 300f, 30f);
            allAdded &= StyleControl (this.EnterTextLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpField = parent.GetButtons ().Add ("Ip", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "unset", 170f, 210f, 300f, 35f);
            allAdded &= StyleControl (this.IpField, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.IpAddButton = parent.GetButtons ().Add ("IpAdd", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 475f, 210f, 80f, 35f);
            allAdded &= StyleControl (this.IpAddButton, true, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            // Sits at top 65 with a height of 20, just above the list row at 95, in the same
            // column as the Add and Next buttons (475).
            this.IpDelButton = parent.GetButtons ().Add ("IpDel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 475f, 65f, 80f, 20f);
            allAdded &= StyleControl (this.IpDelButton, false, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.PortField = parent.GetButtons ().Add ("Port", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "0", 260f, 310f, 120f, 35f);
            allAdded &= StyleControl (this.PortField, true, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            this.PortLabel = parent.GetButtons ().Add ("PortText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port number to use:", 140f, 280f, 360f, 25f);
            allAdded &= StyleControl (this.PortLabel, false, 0.8f, 1f, 1f, HorizontalAlign.Centre);
            // Prev runs from 85 to 165 and Next from 475 to 555, each five units from the
            // current-entry label between them.
            this.IpListPrevButton = parent.GetButtons ().Add ("IpListPrev", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Prev", 85f, 95f, 80f, 35f);
            allAdded &= StyleControl (this.IpListPrevButton, true, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.IpListNextButton = parent.GetButtons ().Add ("IpListNext", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Next", 475f, 95f, 80f, 35f);
            allAdded &= StyleControl (this.IpListNextButton, true, 0.7f, 0.75f, 0.9f, HorizontalAlign.Centre);
            this.TitleLabel = parent.GetButtons ().Add ("Title", Button.ButtonKind.Word, "Back1", "Manual Connection - Search for Game", 0f, 0f, 640f, 30f);
            allAdded &= StyleControl (this.TitleLabel, false, 0.8f, 1.3f, 1.3f, HorizontalAlign.Centre);
            if (!allAdded)
            {
                Log2.LogStep ("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the workspace, the window and all sixteen control fields so that no reference
        /// from an earlier build remains. Profile is not touched. The constructors call this before
        /// binding so a bound Profile is never wiped by it.
        /// </summary>
        public override void OnLoad ()
        {
            this.Collection = null;
            this.MainWindow = null;
            this.SelectLabel = null;
            this.SearchButton = null;
            this.IpList = null;
            this.StatusLabel = null;
            this.EnterTextLabel = null;
            this.IpField = null;
            this.IpAddButton = null;
            this.IpDelButton = null;
            this.PasteButton = null;
            this.PortField = null;
            this.PortLabel = null;
            this.IpListCurrentLabel = null;
            this.QuitButton = null;
            this.IpListPrevButton = null;
            this.IpListNextButton = null;
            this.TitleLabel = null;
        }
    }
}
