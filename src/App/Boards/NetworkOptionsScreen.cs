/*
 * Builds the network options screen: a window of option rows (auto-login, port, port opening and
 * closing, player online/offline notices, connection and chat sounds with volume sliders), laid
 * out separately for desktop, phone portrait, phone landscape, tablet portrait and tablet
 * landscape. The constructors clear every widget reference through OnLoad, then bind to the host,
 * which records the host's window and its DisplayProfile. OnHostReady calls
 * CreateOptionsCollection, which adds the "MpOptions" workspace and picks one Create*Window method
 * from the manager's layout. That method adds "MainWin", fills it through the matching
 * Build*Controls method and attaches this screen as the window's controller. ApplyLayout reruns
 * only a Build*Controls step on an existing window.
 */
namespace App.Boards {
    /// <summary>
    /// Every widget field below is public and is overwritten by whichever Build*Controls method ran
    /// last. A reference that other code read before a rebuild is not updated by it. The data,
    /// redraw, event and command hooks have empty bodies or a constant result, so this class only
    /// builds and holds widgets.
    /// </summary>
    public class NetworkOptionsScreen : App.Widgets.Control {
        /// <summary>
        /// Taken from the bound window's Profile in BindContext and the constructors, and null
        /// until a host with a window is bound. Every Create*Window method reads
        /// DisplayProfile.Options.EnableEditing without a null check, so a window may only be built
        /// after a bind that found a window.
        /// </summary>
        public Utilities.DisplayProfile DisplayProfile;
        /// <summary>
        /// Workspace produced by CreateOptionsCollection. That method clears it first and assigns
        /// it only on its success path, so after a failed call this is null rather than the
        /// previous workspace.
        /// </summary>
        public App.Widgets.WindowWorkspace WindowHost;
        /// <summary>
        /// Window named "MainWin" from the most recent Create*Window call. Each of those methods
        /// nulls it before calling AddWindow, so if AddWindow fails this stays null.
        /// </summary>
        public App.Widgets.Window MainWindow;
        /// <summary>
        /// Panel drawn with the "Back1" texture behind the option rows. It is visible on desktop
        /// and both tablet layouts, but in both phone layouts it is added at a small size and then
        /// hidden at once.
        /// </summary>
        public App.Widgets.Button BackgroundControl;
        /// <summary>
        /// Each option row pairs a label field (texture "MWIN_TEXBUT_NONE") with a toggle or input
        /// field (texture "MWIN_TEXBUT_DEFAULT"), and some rows add a "?" info button.
        /// AutoLoginInfoButton belongs to this first row but is declared and created last, after
        /// the sound controls.
        /// </summary>
        public App.Widgets.Button AutoLoginLabel;
        public App.Widgets.Button AutoLoginToggle;
        public App.Widgets.Button PortLabel;
        /// <summary>
        /// Port field; it is the only widget created with ButtonKind.Comma. Toggles use Star, the
        /// "?" buttons use Word, and labels, text lines, dividers and the background use Space.
        /// </summary>
        public App.Widgets.Button PortInput;
        public App.Widgets.Button PortInfoButton;
        public App.Widgets.Button PortsOpenLabel;
        public App.Widgets.Button PortsOpenToggle;
        public App.Widgets.Button PortsOpenInfoButton;
        public App.Widgets.Button PortsCloseLabel;
        public App.Widgets.Button PortsCloseToggle;
        public App.Widgets.Button PortsCloseInfoButton;
        /// <summary>
        /// PortsUsageText and PortsNumbersText form one line of text split across two widgets. On
        /// desktop the first is right-aligned and ends at x=370 (140+230), and the second starts at
        /// x=375.
        /// </summary>
        public App.Widgets.Button PortsUsageText;
        public App.Widgets.Button PortsNumbersText;
        /// <summary>
        /// Dividers are thin strips (2 or 5 units tall) drawn with the "HorzLine" texture. Each one
        /// is placed in the gap between two sections: on desktop Div1 is at y=42, Div2 at y=167 and
        /// Div3 at y=262.
        /// </summary>
        public App.Widgets.Button Divider1;
        public App.Widgets.Button ShowOnlineLabel;
        public App.Widgets.Button ShowOnlineToggle;
        public App.Widgets.Button ShowOfflineLabel;
        public App.Widgets.Button ShowOfflineToggle;
        public App.Widgets.Button ShowInfoButton;
        public App.Widgets.Button ShowNumOnlineLabel;
        public App.Widgets.Button ShowNumOnlineToggle;
        public App.Widgets.Button Divider2;
        public App.Widgets.Button ConnSoundsLabel;
        public App.Widgets.Button ConnSoundsToggle;
        public App.Widgets.Button ConnSoundsVolLabel;
        /// <summary>
        /// The two volume controls are the only App.Menus.SliderControl widgets. They come from
        /// AddSlider, which takes no ButtonKind argument.
        /// </summary>
        public App.Menus.SliderControl ConnSoundsVolInput;
        public App.Widgets.Button ChatSoundsLabel;
        public App.Widgets.Button ChatSoundsToggle;
        public App.Widgets.Button ChatSoundsVolLabel;
        public App.Menus.SliderControl ChatSoundsVolInput;
        /// <summary>
        /// Declared after the sound controls, but every layout places it on the auto-login row, for
        /// example at x=480, y=15 on desktop.
        /// </summary>
        public App.Widgets.Button AutoLoginInfoButton;
        public App.Widgets.Button Divider3;
        /// <summary>
        /// The order matters. OnLoad first nulls the window references and every widget field.
        /// BindContext then records the host's window and profile. A null host skips binding,
        /// because BindContext would dereference it.
        /// </summary>
        public NetworkOptionsScreen(App.Widgets.WindowManager manager, App.Widgets.ScreenHost host) : base(manager, host) {
            // Set here before OnLoad runs, because OnLoad clears the workspace, window and widget
            // fields but not DisplayProfile.
            DisplayProfile = null;
            this.OnLoad();
            // BindContext reads host.GetWindow() with no null guard, so the host is tested here
            // first.
            if (host != null) {
                this.BindContext(host);
            }
            // window is the base-class field that BindContext assigns. Reading it again here sets
            // DisplayProfile even when host was null, using whatever the base constructor left in
            // it. Otherwise it repeats the value BindContext already stored.
            if (window != null) {
                DisplayProfile = window.Profile;
            }
        }
        /// <summary>
        /// Same clear, bind and profile sequence as the other constructor. Only the base call
        /// differs: no window manager is passed.
        /// </summary>
        public NetworkOptionsScreen(App.Widgets.ScreenHost host) : base(host) {
            DisplayProfile = null;
            this.OnLoad();
            if (host != null) {
                this.BindContext(host);
            }
            if (window != null) {
                DisplayProfile = window.Profile;
            }
        }
        /// <summary>
        /// Precondition: host must be non-null. LogCondition only reports the
        /// failure; it does not stop the method. With a null host, the following dereference
        /// throws.
        /// </summary>
        public void BindContext(App.Widgets.ScreenHost host) {
            // The condition also covers host.GetWindow() returning null. That case is tolerated
            // below: window and DisplayProfile both end up null, and any later Create*Window call
            // would then fail on DisplayProfile.Options.
            global::Utilities.Log2.LogCondition(host != null && host.GetWindow() != null, "");
            // The base class binds first. This class then replaces window with host.GetWindow(),
            // whatever the base call left in it.
            base.BindContext(host);
            window = host.GetWindow();
            // A host without a window clears DisplayProfile instead of keeping a profile from an
            // earlier bind, so a rebind never mixes the new window with an old profile.
            DisplayProfile = window != null ? window.Profile : null;
        }
        /// <summary>
        /// Rebinds to host, then asks it to display screen with this control. The result is the
        /// host's ShowScreen value, passed back unchanged. A null host is only reported by
        /// LogCondition and then reaches the unguarded dereference in BindContext.
        /// </summary>
        public bool Open(App.Widgets.ScreenHost host, App.Core.ScreenId screen) {
            global::Utilities.Log2.LogCondition(host != null, "");
            this.BindContext(host);
            return host.ShowScreen(screen, this);
        }
        /// <summary>
        /// Empty override. Delivered data is ignored, and the base implementation is not invoked
        /// because the body does not call it.
        /// </summary>
        public override void OnData(object data) {
        }
        /// <summary>
        /// Empty override. Nothing extra is drawn, and the base redraw is not called.
        /// </summary>
        public override void OnRedraw() {
        }
        /// <summary>
        /// Empty override. Input events reach this screen and are ignored without being passed to
        /// the base class.
        /// </summary>
        public override void OnEvent(App.Widgets.InputEvent inputEvent) {
        }
        /// <summary>
        /// Returns false for every button and snapshot, whichever control raised the command, so
        /// this screen never reports a command as handled.
        /// </summary>
        public override bool OnCommand(App.Widgets.Button button, App.Widgets.Button.ButtonSnapshot snapshot) {
            return false;
        }
        /// <summary>
        /// Runs once a window manager exists. It builds the options workspace on the manager's
        /// default desktop and returns true only when CreateOptionsCollection produced a workspace.
        /// A null manager is logged and returns false before anything is built.
        /// </summary>
        public override bool OnHostReady(App.Widgets.WindowManager manager) {
            if (manager == null) {
                global::Utilities.Log2.LogStep("No mwin");
                return false;
            }
            // If GetDefaultDesktop returns null here, CreateOptionsCollection falls back to
            // calling GetDefaultDesktop itself. When that also gives null it logs "Could not get
            // default desktop" and returns null, so this method returns false in either case.
            if (this.CreateOptionsCollection(manager, manager.GetDefaultDesktop()) == null) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Chooses a collection manager (the given one, otherwise the manager's default desktop),
        /// adds the "MpOptions" workspace and builds the window that matches the manager's layout.
        /// The Create*Window results are not checked, because those methods only log their own
        /// failures. A workspace is therefore returned and stored even if its window could not be
        /// added.
        /// </summary>
        public App.Widgets.WindowWorkspace CreateOptionsCollection(App.Widgets.WindowManager manager, App.Widgets.PopupCollectionManager collections) {
            // Cleared first, so every early return leaves WindowHost null instead of pointing at
            // an earlier workspace.
            WindowHost = null;
            if (manager == null) {
                global::Utilities.Log2.LogStep("No mwin");
                return null;
            }
            App.Widgets.PopupCollectionManager target;
            // A caller-supplied collection manager takes priority. The manager's default desktop
            // is used only when none is given.
            if (collections != null) {
                target = collections;
            } else {
                target = manager.GetDefaultDesktop();
                if (target == null) {
                    global::Utilities.Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            // After a target is found, a null result from AddCollection is the only failure that
            // makes this method give up.
            App.Widgets.WindowWorkspace workspace = target.AddCollection("MpOptions");
            if (workspace != null) {
                bool built = false;
                // The workspace takes the manager's layout before any window is built. Each
                // Create*Window method then sets the layout again explicitly for its own variant.
                workspace.SetLayout(manager.GetLayout());
                // Five separate ifs are used rather than else-if. Each one compares a fresh
                // GetLayout() call, and built records whether any of them matched, so the final
                // check can fall back to desktop.
                if (manager.GetLayout() == global::Utilities.DisplayProfile.Layout.Desktop) {
                    this.CreateDesktopWindow(workspace);
                    built = true;
                }
                if (manager.GetLayout() == global::Utilities.DisplayProfile.Layout.PhonePortrait) {
                    this.CreatePhonePortraitWindow(workspace);
                    built = true;
                }
                if (manager.GetLayout() == global::Utilities.DisplayProfile.Layout.PhoneLandscape) {
                    this.CreatePhoneLandscapeWindow(workspace);
                    built = true;
                }
                if (manager.GetLayout() == global::Utilities.DisplayProfile.Layout.TabletPortrait) {
                    this.CreateTabletPortraitWindow(workspace);
                    built = true;
                }
                if (manager.GetLayout() == global::Utilities.DisplayProfile.Layout.TabletLandscape) {
                    this.CreateTabletLandscapeWindow(workspace);
                    built = true;
                }
                // Any layout value other than the five handled above gets the desktop window. For
                // example, a new Layout member with no builder of its own would be shown with
                // desktop geometry.
                if (!built) {
                    this.CreateDesktopWindow(workspace);
                    built = true;
                }
            } else {
                global::Utilities.Log2.LogStep("Could not create collection 'MpOptions'");
                return null;
            }
            // Reached only when a workspace exists. The same object is stored in WindowHost and
            // returned.
            WindowHost = workspace;
            return workspace;
        }
        /// <summary>
        /// Rebuilds the widgets for layout on an existing window, without creating a window or a
        /// workspace. The Build*Controls results are discarded, so for any non-null target this
        /// returns true even if some controls could not be added. Those failures appear only in the
        /// Build method's log line.
        /// </summary>
        public bool ApplyLayout(Utilities.DisplayProfile.Layout layout, App.Widgets.Window target) {
            if (target == null) {
                // A null target is logged through LogNoteF with a null argument and reports false.
                // No Build method runs, so the widget fields are left untouched.
                global::Utilities.Log2.LogNoteF(null);
                return false;
            }
            bool built = false;
            if (layout == global::Utilities.DisplayProfile.Layout.Desktop) {
                this.BuildDesktopControls(target);
                built = true;
            }
            if (layout == global::Utilities.DisplayProfile.Layout.PhonePortrait) {
                this.BuildPhonePortraitControls(target);
                built = true;
            }
            if (layout == global::Utilities.DisplayProfile.Layout.PhoneLandscape) {
                this.BuildPhoneLandscapeControls(target);
                built = true;
            }
            if (layout == global::Utilities.DisplayProfile.Layout.TabletPortrait) {
                this.BuildTabletPortraitControls(target);
                built = true;
            }
            if (layout == global::Utilities.DisplayProfile.Layout.TabletLandscape) {
                this.BuildTabletLandscapeControls(target);
                built = true;
            }
            // Same fallback as CreateOptionsCollection: an unrecognised layout value builds the
            // desktop controls.
            if (!built) {
                this.BuildDesktopControls(target);
                built = true;
            }
            return built;
        }
        /// <summary>
        /// Adds "MainWin" to workspace with the desktop geometry (640 by 450 at y=30, anchored to
        /// the top), tints it, fills it through BuildDesktopControls and attaches this screen as
        /// controller. workspace and DisplayProfile must both be non-null, and neither is checked.
        /// A failed control build is logged, but the window is still returned.
        /// </summary>
        public App.Widgets.Window CreateDesktopWindow(App.Widgets.WindowWorkspace workspace) {
            MainWindow = null;
            // The five layouts share this option set except for Y, Height and Anchor: title and
            // back button on, close button off, with TitleKey and BackButtonKey alongside the
            // literal "Network Options" and "Back". Y plus Height is 480 in every layout; here
            // 30+450.
            App.Widgets.Window.WindowOptions options = new App.Widgets.Window.WindowOptions(){Frame = global::App.Widgets.Window.WindowAnchor2.Standard, X = 0f, Y = 30f, Width = 640f, Height = 450f, Anchor = global::App.Widgets.Window.WindowAnchor.Top, HasTitle = true, HasCloseButton = false, HasBackButton = true, BWs = "MWIN_TEXBUT_DEFAULT", BackButtonTexture = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Network Options", BackButtonText = "Back", CloseButtonText = null, TitleKey = "Options_NetworkTitle", BackButtonKey = "Common_ButtonGoBack", CloseButtonKey = null};
            // The layout is set on the workspace before AddWindow. Every Create*Window method
            // follows this same order.
            workspace.SetLayout(global::Utilities.DisplayProfile.Layout.Desktop);
            // options is passed as an in-reference. A null result is the only failure that stops
            // this method before any control is built.
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null) {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }
            // The window is tinted white at alpha 0.8, a little more opaque than the 0.7 used for
            // most row widgets.
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            // Desktop and both tablet layouts pass 0 for both scroll sizes. Only the two phone
            // layouts pass a vertical value, and their controls extend well past their window
            // heights.
            MainWindow.SetScrollSize(0f, 0f);
            // A control failure does not abort window creation. The window is kept, possibly with
            // only some widgets, and is still configured and returned.
            if (!this.BuildDesktopControls(MainWindow)) {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }
            // DisplayProfile must be non-null here. Desktop is the only layout that passes true as
            // the second SetEditable argument; the other four pass false.
            if (DisplayProfile.Options.EnableEditing) {
                MainWindow.SetEditable(true, true);
            }
            // The controller is attached last, after every widget has been added.
            MainWindow.SetController(this);
            return MainWindow;
        }
        /// <summary>
        /// Adds the 33 desktop widgets to target's control list and stores each one in its field.
        /// Every add is attempted even after one fails, because ok only remembers that some add
        /// failed. The result is false when one or more widgets are missing, while the ones that
        /// were added stay in the window and stay referenced.
        /// </summary>
        public bool BuildDesktopControls(App.Widgets.Window target) {
            // All widget fields are nulled first, so neither a null target nor a failed add leaves
            // a reference from an earlier build in any field.
            BackgroundControl = null;
            AutoLoginLabel = null;
            AutoLoginToggle = null;
            PortLabel = null;
            PortInput = null;
            PortInfoButton = null;
            PortsOpenLabel = null;
            PortsOpenToggle = null;
            PortsOpenInfoButton = null;
            PortsCloseLabel = null;
            PortsCloseToggle = null;
            PortsCloseInfoButton = null;
            PortsUsageText = null;
            PortsNumbersText = null;
            Divider1 = null;
            ShowOnlineLabel = null;
            ShowOnlineToggle = null;
            ShowOfflineLabel = null;
            ShowOfflineToggle = null;
            ShowInfoButton = null;
            ShowNumOnlineLabel = null;
            ShowNumOnlineToggle = null;
            Divider2 = null;
            ConnSoundsLabel = null;
            ConnSoundsToggle = null;
            ConnSoundsVolLabel = null;
            ConnSoundsVolInput = null;
            ChatSoundsLabel = null;
            ChatSoundsToggle = null;
            ChatSoundsVolLabel = null;
            ChatSoundsVolInput = null;
            AutoLoginInfoButton = null;
            Divider3 = null;
            // On a null target the method returns false after the fields were cleared, so every
            // widget field is left null.
            if (target == null) {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // AddButton takes name, kind, texture, text, then x, y, width and height. The
            // background spans x 90 to 550 and y 10 to 385, enclosing every desktop row: the "?"
            // buttons end at x=505 (480+25) and the last slider ends at y=375 (355+20).
            BackgroundControl = target.GetControls().AddButton("Bg", global::App.Widgets.Button.ButtonKind.Space, "Back1", "", 90f, 10f, 460f, 375f);
            if (BackgroundControl != null) {
                BackgroundControl.SetFont("Main");
                BackgroundControl.SetColour(1f, 1f, 1f, 0.7f);
                BackgroundControl.SetTextScale(1.1f, 1.2f);
                BackgroundControl.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The upper desktop rows share one grid. The label starts at x=100 and is 250 wide,
            // right-aligned so its text ends at x=350, where the 120-wide control begins. The
            // control ends at 470, and the 25-wide "?" button sits at 480.
            AutoLoginLabel = target.GetControls().AddButton("AutoLoginText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Login Automatically:", 100f, 15f, 250f, 20f);
            if (AutoLoginLabel != null) {
                // On desktop, every label, control, text line and slider sets ShrinkToFit. Only
                // the background and the three dividers do not.
                AutoLoginLabel.SetShrinkToFit(true);
                AutoLoginLabel.SetFont("Main");
                AutoLoginLabel.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginLabel.SetTextScale(0.9f, 0.9f);
                AutoLoginLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                AutoLoginLabel.SetTextKey("NetworkOptions_AutoLogin");
            } else {
                ok = false;
            }
            // Toggles are created with a single space as their text, and this method gives them no
            // other text or key.
            AutoLoginToggle = target.GetControls().AddButton("AutoLogin", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 350f, 15f, 120f, 20f);
            if (AutoLoginToggle != null) {
                AutoLoginToggle.SetShrinkToFit(true);
                AutoLoginToggle.SetFont("Main");
                AutoLoginToggle.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginToggle.SetTextScale(0.9f, 0.9f);
                AutoLoginToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Below the auto-login row the rows step by 30 (port at 50, open at 80, close at 110,
            // ports text at 140). The 35-unit gap after the auto-login row at 15 leaves room for
            // Div1 at y=42.
            PortLabel = target.GetControls().AddButton("PortText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port Number to use for Connections:", 100f, 50f, 250f, 20f);
            if (PortLabel != null) {
                PortLabel.SetShrinkToFit(true);
                PortLabel.SetFont("Main");
                PortLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortLabel.SetTextScale(0.9f, 0.9f);
                PortLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortLabel.SetTextKey("NetworkOptions_PortNumToUse");
            } else {
                ok = false;
            }
            // The port field uses the same 120-wide slot as the toggles and also starts with
            // single-space text.
            PortInput = target.GetControls().AddButton("Port", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", " ", 350f, 50f, 120f, 20f);
            if (PortInput != null) {
                PortInput.SetShrinkToFit(true);
                PortInput.SetFont("Main");
                PortInput.SetColour(1f, 1f, 1f, 0.7f);
                PortInput.SetTextScale(0.9f, 0.9f);
                PortInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortInfoButton = target.GetControls().AddButton("PortInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 480f, 50f, 25f, 20f);
            if (PortInfoButton != null) {
                PortInfoButton.SetShrinkToFit(true);
                PortInfoButton.SetFont("Main");
                PortInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortInfoButton.SetTextScale(0.9f, 0.9f);
                PortInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // This label gets no SetTextKey call, here or in any other layout, unlike the other
            // row labels. Only its literal text is supplied.
            PortsOpenLabel = target.GetControls().AddButton("PortsOpenText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Open ports when logging in:", 100f, 80f, 250f, 20f);
            if (PortsOpenLabel != null) {
                PortsOpenLabel.SetShrinkToFit(true);
                PortsOpenLabel.SetFont("Main");
                PortsOpenLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenLabel.SetTextScale(0.9f, 0.9f);
                PortsOpenLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
            } else {
                ok = false;
            }
            PortsOpenToggle = target.GetControls().AddButton("PortsOpen", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 350f, 80f, 120f, 20f);
            if (PortsOpenToggle != null) {
                PortsOpenToggle.SetShrinkToFit(true);
                PortsOpenToggle.SetFont("Main");
                PortsOpenToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenToggle.SetTextScale(0.9f, 0.9f);
                PortsOpenToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenInfoButton = target.GetControls().AddButton("PortsOpenInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 480f, 80f, 25f, 20f);
            if (PortsOpenInfoButton != null) {
                PortsOpenInfoButton.SetShrinkToFit(true);
                PortsOpenInfoButton.SetFont("Main");
                PortsOpenInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenInfoButton.SetTextScale(0.9f, 0.9f);
                PortsOpenInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseLabel = target.GetControls().AddButton("PortsCloseText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Close ports on exit:", 100f, 110f, 250f, 20f);
            if (PortsCloseLabel != null) {
                PortsCloseLabel.SetShrinkToFit(true);
                PortsCloseLabel.SetFont("Main");
                PortsCloseLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseLabel.SetTextScale(0.9f, 0.9f);
                PortsCloseLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortsCloseLabel.SetTextKey("NetworkOptions_ClosePortsOnExit");
            } else {
                ok = false;
            }
            PortsCloseToggle = target.GetControls().AddButton("PortsClose", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 350f, 110f, 120f, 20f);
            if (PortsCloseToggle != null) {
                PortsCloseToggle.SetShrinkToFit(true);
                PortsCloseToggle.SetFont("Main");
                PortsCloseToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseToggle.SetTextScale(0.9f, 0.9f);
                PortsCloseToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseInfoButton = target.GetControls().AddButton("PortsCloseInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 480f, 110f, 25f, 20f);
            if (PortsCloseInfoButton != null) {
                PortsCloseInfoButton.SetShrinkToFit(true);
                PortsCloseInfoButton.SetFont("Main");
                PortsCloseInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseInfoButton.SetTextScale(0.9f, 0.9f);
                PortsCloseInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Indented to x=140 and 230 wide, so its right-aligned text ends at 370, just before
            // PortsNumbersText at 375. Both widgets get white text at alpha 0.61, dimmer than the
            // 0.7 widget tint.
            PortsUsageText = target.GetControls().AddButton("PortsText1", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "The game will use the following ports:", 140f, 140f, 230f, 20f);
            if (PortsUsageText != null) {
                PortsUsageText.SetShrinkToFit(true);
                PortsUsageText.SetFont("Main");
                PortsUsageText.SetColour(1f, 1f, 1f, 0.7f);
                PortsUsageText.SetTextScale(0.9f, 0.9f);
                PortsUsageText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortsUsageText.SetTextKey("NetworkOptions_GameUsesPorts");
                PortsUsageText.SetTextColour(1f, 1f, 1f, 0.61f);
            } else {
                ok = false;
            }
            // Uses HorizontalAlign.None, unlike the right-aligned text it follows on the same
            // line.
            PortsNumbersText = target.GetControls().AddButton("PortsText2", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "NNN and NNN.", 375f, 140f, 100f, 20f);
            if (PortsNumbersText != null) {
                PortsNumbersText.SetShrinkToFit(true);
                PortsNumbersText.SetFont("Main");
                PortsNumbersText.SetColour(1f, 1f, 1f, 0.7f);
                PortsNumbersText.SetTextScale(0.9f, 0.9f);
                PortsNumbersText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                PortsNumbersText.SetTextColour(1f, 1f, 1f, 0.61f);
            } else {
                ok = false;
            }
            // Div1 is 2 units tall at y=42, between the auto-login row (y 15 to 35) and the port
            // row at 50. It spans the background's full 460 width from x=90.
            Divider1 = target.GetControls().AddButton("Div1", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 90f, 42f, 460f, 2f);
            if (Divider1 != null) {
                Divider1.SetFont("Main");
                // Dividers use alpha 0.8 and text scale 1, the same as the window, rather than the
                // 0.7 tint and 0.9 scale of the row widgets.
                Divider1.SetColour(1f, 1f, 1f, 0.8f);
                Divider1.SetTextScale(1f, 1f);
                Divider1.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The three visibility rows are indented to x=105 with 245-wide labels, so their text
            // still ends at x=350 (105+245), in line with the rows above.
            ShowOnlineLabel = target.GetControls().AddButton("ShowOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players coming Online:", 105f, 175f, 245f, 20f);
            if (ShowOnlineLabel != null) {
                ShowOnlineLabel.SetShrinkToFit(true);
                ShowOnlineLabel.SetFont("Main");
                ShowOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowOnlineLabel.SetTextKey("NetworkOptions_ShowPlayersComingOnline");
            } else {
                ok = false;
            }
            ShowOnlineToggle = target.GetControls().AddButton("ShowOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 350f, 175f, 120f, 20f);
            if (ShowOnlineToggle != null) {
                ShowOnlineToggle.SetShrinkToFit(true);
                ShowOnlineToggle.SetFont("Main");
                ShowOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowOfflineLabel = target.GetControls().AddButton("ShowOfflineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players going Offline:", 105f, 205f, 245f, 20f);
            if (ShowOfflineLabel != null) {
                ShowOfflineLabel.SetShrinkToFit(true);
                ShowOfflineLabel.SetFont("Main");
                ShowOfflineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineLabel.SetTextScale(0.9f, 0.9f);
                ShowOfflineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowOfflineLabel.SetTextKey("NetworkOptions_ShowPlayersGoingOffline");
            } else {
                ok = false;
            }
            ShowOfflineToggle = target.GetControls().AddButton("ShowOffline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 350f, 205f, 120f, 20f);
            if (ShowOfflineToggle != null) {
                ShowOfflineToggle.SetShrinkToFit(true);
                ShowOfflineToggle.SetFont("Main");
                ShowOfflineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineToggle.SetTextScale(0.9f, 0.9f);
                ShowOfflineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // One "?" button serves the online and offline pair. It sits on the offline row
            // (y=205), not the online row at 175; every other layout does the same.
            ShowInfoButton = target.GetControls().AddButton("ShowInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 480f, 205f, 25f, 20f);
            if (ShowInfoButton != null) {
                ShowInfoButton.SetShrinkToFit(true);
                ShowInfoButton.SetFont("Main");
                ShowInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                ShowInfoButton.SetTextScale(0.9f, 0.9f);
                ShowInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowNumOnlineLabel = target.GetControls().AddButton("ShowNumOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Number of Players Online:", 105f, 235f, 245f, 20f);
            if (ShowNumOnlineLabel != null) {
                ShowNumOnlineLabel.SetShrinkToFit(true);
                ShowNumOnlineLabel.SetFont("Main");
                ShowNumOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowNumOnlineLabel.SetTextKey("NetworkOptions_ShowNumPlayersOnline");
            } else {
                ok = false;
            }
            ShowNumOnlineToggle = target.GetControls().AddButton("ShowNumOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 350f, 235f, 120f, 20f);
            if (ShowNumOnlineToggle != null) {
                ShowNumOnlineToggle.SetShrinkToFit(true);
                ShowNumOnlineToggle.SetFont("Main");
                ShowNumOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Div2 at y=167 sits between the ports text line (140 to 160) and the first visibility
            // row at 175.
            Divider2 = target.GetControls().AddButton("Div2", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 90f, 167f, 460f, 2f);
            if (Divider2 != null) {
                Divider2.SetFont("Main");
                Divider2.SetColour(1f, 1f, 1f, 0.8f);
                Divider2.SetTextScale(1f, 1f);
                Divider2.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The sound section uses a narrower label column, 185 wide from x=105 and ending at
            // 290, where the 210-wide toggle or slider starts. The controls here end at x=500, and
            // this section has no "?" buttons.
            ConnSoundsLabel = target.GetControls().AddButton("ConnSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Connection Sounds:", 105f, 275f, 185f, 20f);
            if (ConnSoundsLabel != null) {
                ConnSoundsLabel.SetShrinkToFit(true);
                ConnSoundsLabel.SetFont("Main");
                ConnSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ConnSoundsLabel.SetTextKey("NetworkOptions_ConnectionSounds");
            } else {
                ok = false;
            }
            ConnSoundsToggle = target.GetControls().AddButton("ConnSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 290f, 275f, 210f, 20f);
            if (ConnSoundsToggle != null) {
                ConnSoundsToggle.SetShrinkToFit(true);
                ConnSoundsToggle.SetFont("Main");
                ConnSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsToggle.SetTextScale(0.9f, 0.9f);
                ConnSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The volume labels get no text key in any layout. On desktop they stay visible beside
            // their sliders.
            ConnSoundsVolLabel = target.GetControls().AddButton("ConnSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 105f, 300f, 185f, 20f);
            if (ConnSoundsVolLabel != null) {
                ConnSoundsVolLabel.SetShrinkToFit(true);
                ConnSoundsVolLabel.SetFont("Main");
                ConnSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
            } else {
                ok = false;
            }
            // AddSlider takes name, texture, text and the rectangle. On desktop the sliders start
            // with single-space text and rely on the visible "Volume:" label to their left.
            ConnSoundsVolInput = target.GetControls().AddSlider("ConnSoundsVol", "MWIN_TEXBUT_DEFAULT", " ", 290f, 300f, 210f, 20f);
            if (ConnSoundsVolInput != null) {
                ConnSoundsVolInput.SetShrinkToFit(true);
                ConnSoundsVolInput.SetFont("Main");
                ConnSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ChatSoundsLabel = target.GetControls().AddButton("ChatSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Chat Sounds:", 105f, 330f, 185f, 20f);
            if (ChatSoundsLabel != null) {
                ChatSoundsLabel.SetShrinkToFit(true);
                ChatSoundsLabel.SetFont("Main");
                ChatSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ChatSoundsLabel.SetTextKey("NetworkOptions_ChatSounds");
            } else {
                ok = false;
            }
            ChatSoundsToggle = target.GetControls().AddButton("ChatSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 290f, 330f, 210f, 20f);
            if (ChatSoundsToggle != null) {
                ChatSoundsToggle.SetShrinkToFit(true);
                ChatSoundsToggle.SetFont("Main");
                ChatSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsToggle.SetTextScale(0.9f, 0.9f);
                ChatSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ChatSoundsVolLabel = target.GetControls().AddButton("ChatSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 105f, 355f, 185f, 20f);
            if (ChatSoundsVolLabel != null) {
                ChatSoundsVolLabel.SetShrinkToFit(true);
                ChatSoundsVolLabel.SetFont("Main");
                ChatSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
            } else {
                ok = false;
            }
            ChatSoundsVolInput = target.GetControls().AddSlider("ChatSoundsVol", "MWIN_TEXBUT_DEFAULT", " ", 290f, 355f, 210f, 20f);
            if (ChatSoundsVolInput != null) {
                ChatSoundsVolInput.SetShrinkToFit(true);
                ChatSoundsVolInput.SetFont("Main");
                ChatSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Created after the sound section but placed at x=480, y=15, on the auto-login row
            // beside AutoLoginToggle. Creation order does not follow screen position.
            AutoLoginInfoButton = target.GetControls().AddButton("AutoLoginInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 480f, 15f, 25f, 20f);
            if (AutoLoginInfoButton != null) {
                AutoLoginInfoButton.SetShrinkToFit(true);
                AutoLoginInfoButton.SetFont("Main");
                AutoLoginInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginInfoButton.SetTextScale(0.9f, 0.9f);
                AutoLoginInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Div3 at y=262 separates the last visibility row (235 to 255) from the connection
            // sounds row at 275.
            Divider3 = target.GetControls().AddButton("Div3", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 90f, 262f, 460f, 2f);
            if (Divider3 != null) {
                Divider3.SetFont("Main");
                Divider3.SetColour(1f, 1f, 1f, 0.8f);
                Divider3.SetTextScale(1f, 1f);
                Divider3.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // One log line covers any number of failed adds. The caller sees only false and has to
            // check individual fields for null to know which widgets are missing.
            if (!ok) {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same steps as CreateDesktopWindow, with phone-portrait geometry: y=50 and height 430
        /// (sum 480), still anchored to the top.
        /// </summary>
        public App.Widgets.Window CreatePhonePortraitWindow(App.Widgets.WindowWorkspace workspace) {
            MainWindow = null;
            App.Widgets.Window.WindowOptions options = new App.Widgets.Window.WindowOptions(){Frame = global::App.Widgets.Window.WindowAnchor2.Standard, X = 0f, Y = 50f, Width = 640f, Height = 430f, Anchor = global::App.Widgets.Window.WindowAnchor.Top, HasTitle = true, HasCloseButton = false, HasBackButton = true, BWs = "MWIN_TEXBUT_DEFAULT", BackButtonTexture = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Network Options", BackButtonText = "Back", CloseButtonText = null, TitleKey = "Options_NetworkTitle", BackButtonKey = "Common_ButtonGoBack", CloseButtonKey = null};
            workspace.SetLayout(global::Utilities.DisplayProfile.Layout.PhonePortrait);
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null) {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            // The portrait controls run far below the window. The chat volume slider ends at y=970
            // (925+45), against a window height of 430, and this layout passes 555 as the vertical
            // scroll size.
            MainWindow.SetScrollSize(0f, 555f);
            if (!this.BuildPhonePortraitControls(MainWindow)) {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }
            if (DisplayProfile.Options.EnableEditing) {
                // False is passed as the second SetEditable argument here, where desktop passes
                // true.
                MainWindow.SetEditable(true, false);
            }
            MainWindow.SetController(this);
            return MainWindow;
        }
        /// <summary>
        /// Single-column layout. Each label takes its own line at x=15, and its control sits 25
        /// units lower at x=115, 355 wide, with a 60-wide "?" at x=490. For example, the auto-login
        /// label is at y=10 and its toggle at y=35. The clear-then-add-all pattern is the same as
        /// BuildDesktopControls.
        /// </summary>
        public bool BuildPhonePortraitControls(App.Widgets.Window target) {
            BackgroundControl = null;
            AutoLoginLabel = null;
            AutoLoginToggle = null;
            PortLabel = null;
            PortInput = null;
            PortInfoButton = null;
            PortsOpenLabel = null;
            PortsOpenToggle = null;
            PortsOpenInfoButton = null;
            PortsCloseLabel = null;
            PortsCloseToggle = null;
            PortsCloseInfoButton = null;
            PortsUsageText = null;
            PortsNumbersText = null;
            Divider1 = null;
            ShowOnlineLabel = null;
            ShowOnlineToggle = null;
            ShowOfflineLabel = null;
            ShowOfflineToggle = null;
            ShowInfoButton = null;
            ShowNumOnlineLabel = null;
            ShowNumOnlineToggle = null;
            Divider2 = null;
            ConnSoundsLabel = null;
            ConnSoundsToggle = null;
            ConnSoundsVolLabel = null;
            ConnSoundsVolInput = null;
            ChatSoundsLabel = null;
            ChatSoundsToggle = null;
            ChatSoundsVolLabel = null;
            ChatSoundsVolInput = null;
            AutoLoginInfoButton = null;
            Divider3 = null;
            if (target == null) {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // Unlike desktop, the background is small (90 by 45 at x=20, y=530) and is hidden
            // straight after creation. It still counts toward ok, so a failed add here still fails
            // the build.
            BackgroundControl = target.GetControls().AddButton("Bg", global::App.Widgets.Button.ButtonKind.Space, "Back1", "", 20f, 530f, 90f, 45f);
            if (BackgroundControl != null) {
                BackgroundControl.SetShrinkToFit(true);
                BackgroundControl.SetFont("Main");
                BackgroundControl.SetColour(1f, 1f, 1f, 0.7f);
                BackgroundControl.SetTextScale(1.1f, 1.2f);
                BackgroundControl.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
                BackgroundControl.Hide();
            } else {
                ok = false;
            }
            // Portrait labels span 530 or 505 units from x=15, use HorizontalAlign.None, and
            // mostly skip ShrinkToFit. The hidden connection volume label is the one label here
            // that sets it.
            AutoLoginLabel = target.GetControls().AddButton("AutoLoginText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Login Automatically:", 15f, 10f, 530f, 20f);
            if (AutoLoginLabel != null) {
                AutoLoginLabel.SetFont("Main");
                AutoLoginLabel.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginLabel.SetTextScale(0.9f, 0.9f);
                AutoLoginLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                AutoLoginLabel.SetTextKey("NetworkOptions_AutoLogin");
            } else {
                ok = false;
            }
            AutoLoginToggle = target.GetControls().AddButton("AutoLogin", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 115f, 35f, 355f, 45f);
            if (AutoLoginToggle != null) {
                AutoLoginToggle.SetShrinkToFit(true);
                AutoLoginToggle.SetFont("Main");
                AutoLoginToggle.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginToggle.SetTextScale(0.9f, 0.9f);
                AutoLoginToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortLabel = target.GetControls().AddButton("PortText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port Number to use for Connections:", 15f, 115f, 530f, 20f);
            if (PortLabel != null) {
                PortLabel.SetFont("Main");
                PortLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortLabel.SetTextScale(0.9f, 0.9f);
                PortLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                PortLabel.SetTextKey("NetworkOptions_PortNumToUse");
            } else {
                ok = false;
            }
            PortInput = target.GetControls().AddButton("Port", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", " ", 115f, 140f, 355f, 45f);
            if (PortInput != null) {
                PortInput.SetShrinkToFit(true);
                PortInput.SetFont("Main");
                PortInput.SetColour(1f, 1f, 1f, 0.7f);
                PortInput.SetTextScale(0.9f, 0.9f);
                PortInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // SetRound(true) is applied to the port, close-ports, show and auto-login "?" buttons
            // in this layout. It is not applied to PortsOpenInfoButton, and no other layout calls
            // SetRound.
            PortInfoButton = target.GetControls().AddButton("PortInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 490f, 140f, 60f, 45f);
            if (PortInfoButton != null) {
                PortInfoButton.SetRound(true);
                PortInfoButton.SetShrinkToFit(true);
                PortInfoButton.SetFont("Main");
                PortInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortInfoButton.SetTextScale(0.9f, 0.9f);
                PortInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenLabel = target.GetControls().AddButton("PortsOpenText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Open ports when logging in:", 15f, 195f, 505f, 20f);
            if (PortsOpenLabel != null) {
                PortsOpenLabel.SetFont("Main");
                PortsOpenLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenLabel.SetTextScale(0.9f, 0.9f);
                PortsOpenLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
            } else {
                ok = false;
            }
            // This toggle and PortsOpenInfoButton skip SetShrinkToFit. Every other portrait
            // toggle, input, slider and "?" button sets it.
            PortsOpenToggle = target.GetControls().AddButton("PortsOpen", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 115f, 220f, 355f, 45f);
            if (PortsOpenToggle != null) {
                PortsOpenToggle.SetFont("Main");
                PortsOpenToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenToggle.SetTextScale(0.9f, 0.9f);
                PortsOpenToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenInfoButton = target.GetControls().AddButton("PortsOpenInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 490f, 220f, 60f, 45f);
            if (PortsOpenInfoButton != null) {
                PortsOpenInfoButton.SetFont("Main");
                PortsOpenInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenInfoButton.SetTextScale(0.9f, 0.9f);
                PortsOpenInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseLabel = target.GetControls().AddButton("PortsCloseText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Close ports on exit:", 15f, 275f, 505f, 20f);
            if (PortsCloseLabel != null) {
                PortsCloseLabel.SetFont("Main");
                PortsCloseLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseLabel.SetTextScale(0.9f, 0.9f);
                PortsCloseLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                PortsCloseLabel.SetTextKey("NetworkOptions_ClosePortsOnExit");
            } else {
                ok = false;
            }
            PortsCloseToggle = target.GetControls().AddButton("PortsClose", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 115f, 300f, 355f, 45f);
            if (PortsCloseToggle != null) {
                PortsCloseToggle.SetShrinkToFit(true);
                PortsCloseToggle.SetFont("Main");
                PortsCloseToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseToggle.SetTextScale(0.9f, 0.9f);
                PortsCloseToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseInfoButton = target.GetControls().AddButton("PortsCloseInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 490f, 300f, 60f, 45f);
            if (PortsCloseInfoButton != null) {
                PortsCloseInfoButton.SetRound(true);
                PortsCloseInfoButton.SetShrinkToFit(true);
                PortsCloseInfoButton.SetFont("Main");
                PortsCloseInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseInfoButton.SetTextScale(0.9f, 0.9f);
                PortsCloseInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsUsageText = target.GetControls().AddButton("PortsText1", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "The game will use the following ports:", 15f, 360f, 505f, 20f);
            if (PortsUsageText != null) {
                PortsUsageText.SetFont("Main");
                PortsUsageText.SetColour(1f, 1f, 1f, 0.7f);
                PortsUsageText.SetTextScale(0.9f, 0.9f);
                PortsUsageText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                PortsUsageText.SetTextKey("NetworkOptions_GameUsesPorts");
                // Text colour here is a grey (0.618 on each channel) at full alpha, where desktop
                // used white at alpha 0.61.
                PortsUsageText.SetTextColour(0.618f, 0.618f, 0.618f, 1f);
            } else {
                ok = false;
            }
            // In portrait the port numbers get their own control-sized line (x=115, 355 wide, at
            // y=370) and centred alignment, instead of continuing the usage text on its line.
            PortsNumbersText = target.GetControls().AddButton("PortsText2", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "NNN and NNN.", 115f, 370f, 355f, 45f);
            if (PortsNumbersText != null) {
                PortsNumbersText.SetShrinkToFit(true);
                PortsNumbersText.SetFont("Main");
                PortsNumbersText.SetColour(1f, 1f, 1f, 0.7f);
                PortsNumbersText.SetTextScale(0.9f, 0.9f);
                PortsNumbersText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
                PortsNumbersText.SetTextColour(0.618f, 0.618f, 0.618f, 0.9085718f);
            } else {
                ok = false;
            }
            // Portrait dividers span 590 units from x=15. Div1 at y=95 falls between the
            // auto-login toggle (y 35 to 80) and the port label at 115.
            Divider1 = target.GetControls().AddButton("Div1", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 15f, 95f, 590f, 2f);
            if (Divider1 != null) {
                Divider1.SetFont("Main");
                Divider1.SetColour(1f, 1f, 1f, 0.8f);
                Divider1.SetTextScale(1f, 1f);
                Divider1.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The visibility section starts at y=445, after Div2 at 420. Each row keeps the same
            // rhythm: label at y, toggle at y+25, next label 80 below.
            ShowOnlineLabel = target.GetControls().AddButton("ShowOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players coming Online:", 15f, 445f, 505f, 20f);
            if (ShowOnlineLabel != null) {
                ShowOnlineLabel.SetFont("Main");
                ShowOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                ShowOnlineLabel.SetTextKey("NetworkOptions_ShowPlayersComingOnline");
            } else {
                ok = false;
            }
            ShowOnlineToggle = target.GetControls().AddButton("ShowOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 115f, 470f, 355f, 45f);
            if (ShowOnlineToggle != null) {
                ShowOnlineToggle.SetShrinkToFit(true);
                ShowOnlineToggle.SetFont("Main");
                ShowOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowOfflineLabel = target.GetControls().AddButton("ShowOfflineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players going Offline:", 15f, 525f, 505f, 20f);
            if (ShowOfflineLabel != null) {
                ShowOfflineLabel.SetFont("Main");
                ShowOfflineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineLabel.SetTextScale(0.9f, 0.9f);
                ShowOfflineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                ShowOfflineLabel.SetTextKey("NetworkOptions_ShowPlayersGoingOffline");
            } else {
                ok = false;
            }
            ShowOfflineToggle = target.GetControls().AddButton("ShowOffline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 115f, 550f, 355f, 45f);
            if (ShowOfflineToggle != null) {
                ShowOfflineToggle.SetShrinkToFit(true);
                ShowOfflineToggle.SetFont("Main");
                ShowOfflineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineToggle.SetTextScale(0.9f, 0.9f);
                ShowOfflineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowInfoButton = target.GetControls().AddButton("ShowInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 490f, 550f, 60f, 45f);
            if (ShowInfoButton != null) {
                ShowInfoButton.SetRound(true);
                ShowInfoButton.SetShrinkToFit(true);
                ShowInfoButton.SetFont("Main");
                ShowInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                ShowInfoButton.SetTextScale(0.9f, 0.9f);
                ShowInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowNumOnlineLabel = target.GetControls().AddButton("ShowNumOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Number of Players Online:", 15f, 605f, 505f, 20f);
            if (ShowNumOnlineLabel != null) {
                ShowNumOnlineLabel.SetFont("Main");
                ShowNumOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                ShowNumOnlineLabel.SetTextKey("NetworkOptions_ShowNumPlayersOnline");
            } else {
                ok = false;
            }
            ShowNumOnlineToggle = target.GetControls().AddButton("ShowNumOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 115f, 630f, 355f, 45f);
            if (ShowNumOnlineToggle != null) {
                ShowNumOnlineToggle.SetShrinkToFit(true);
                ShowNumOnlineToggle.SetFont("Main");
                ShowNumOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Div2 at y=420 sits just below the port numbers line, which ends at 415 (370+45).
            Divider2 = target.GetControls().AddButton("Div2", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 15f, 420f, 590f, 2f);
            if (Divider2 != null) {
                Divider2.SetFont("Main");
                Divider2.SetColour(1f, 1f, 1f, 0.8f);
                Divider2.SetTextScale(1f, 1f);
                Divider2.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The sound section begins at y=720, below Div3 at 695, which in turn follows the last
            // visibility toggle ending at 675 (630+45).
            ConnSoundsLabel = target.GetControls().AddButton("ConnSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Connection Sounds:", 15f, 720f, 505f, 20f);
            if (ConnSoundsLabel != null) {
                ConnSoundsLabel.SetFont("Main");
                ConnSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                ConnSoundsLabel.SetTextKey("NetworkOptions_ConnectionSounds");
            } else {
                ok = false;
            }
            ConnSoundsToggle = target.GetControls().AddButton("ConnSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 115f, 745f, 355f, 45f);
            if (ConnSoundsToggle != null) {
                ConnSoundsToggle.SetShrinkToFit(true);
                ConnSoundsToggle.SetFont("Main");
                ConnSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsToggle.SetTextScale(0.9f, 0.9f);
                ConnSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Hidden after creation. In this layout the slider carries "Volume" as its own text,
            // so the label's 95-wide slot to the left of the slider stays empty.
            ConnSoundsVolLabel = target.GetControls().AddButton("ConnSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 15f, 795f, 95f, 45f);
            if (ConnSoundsVolLabel != null) {
                ConnSoundsVolLabel.SetShrinkToFit(true);
                ConnSoundsVolLabel.SetFont("Main");
                ConnSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ConnSoundsVolLabel.Hide();
            } else {
                ok = false;
            }
            // Portrait sliders are created with the text "Volume", where desktop and phone
            // landscape use a single space.
            ConnSoundsVolInput = target.GetControls().AddSlider("ConnSoundsVol", "MWIN_TEXBUT_DEFAULT", "Volume", 115f, 795f, 355f, 45f);
            if (ConnSoundsVolInput != null) {
                ConnSoundsVolInput.SetShrinkToFit(true);
                ConnSoundsVolInput.SetFont("Main");
                ConnSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ChatSoundsLabel = target.GetControls().AddButton("ChatSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Chat Sounds:", 15f, 850f, 505f, 20f);
            if (ChatSoundsLabel != null) {
                ChatSoundsLabel.SetFont("Main");
                ChatSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                ChatSoundsLabel.SetTextKey("NetworkOptions_ChatSounds");
            } else {
                ok = false;
            }
            ChatSoundsToggle = target.GetControls().AddButton("ChatSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 115f, 875f, 355f, 45f);
            if (ChatSoundsToggle != null) {
                ChatSoundsToggle.SetShrinkToFit(true);
                ChatSoundsToggle.SetFont("Main");
                ChatSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsToggle.SetTextScale(0.9f, 0.9f);
                ChatSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Hidden right after creation, like the connection volume label. This is the only
            // portrait volume widget placed at x=10.
            ChatSoundsVolLabel = target.GetControls().AddButton("ChatSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 10f, 935f, 90f, 55f);
            if (ChatSoundsVolLabel != null) {
                ChatSoundsVolLabel.SetFont("Main");
                ChatSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ChatSoundsVolLabel.Hide();
            } else {
                ok = false;
            }
            // Lowest widget in the portrait layout, ending at y=970. This is what makes the
            // content far taller than the 430-high window.
            ChatSoundsVolInput = target.GetControls().AddSlider("ChatSoundsVol", "MWIN_TEXBUT_DEFAULT", "Volume", 115f, 925f, 355f, 45f);
            if (ChatSoundsVolInput != null) {
                ChatSoundsVolInput.SetShrinkToFit(true);
                ChatSoundsVolInput.SetFont("Main");
                ChatSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Rounded and placed at y=35, level with the auto-login toggle rather than its label
            // at y=10.
            AutoLoginInfoButton = target.GetControls().AddButton("AutoLoginInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 490f, 35f, 60f, 45f);
            if (AutoLoginInfoButton != null) {
                AutoLoginInfoButton.SetRound(true);
                AutoLoginInfoButton.SetShrinkToFit(true);
                AutoLoginInfoButton.SetFont("Main");
                AutoLoginInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginInfoButton.SetTextScale(0.9f, 0.9f);
                AutoLoginInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            Divider3 = target.GetControls().AddButton("Div3", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 15f, 695f, 590f, 2f);
            if (Divider3 != null) {
                Divider3.SetFont("Main");
                Divider3.SetColour(1f, 1f, 1f, 0.8f);
                Divider3.SetTextScale(1f, 1f);
                Divider3.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            if (!ok) {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        /// <summary>
        /// The only layout whose window is anchored at Centre rather than Top. Its y=55 and height
        /// 425 still sum to 480.
        /// </summary>
        public App.Widgets.Window CreatePhoneLandscapeWindow(App.Widgets.WindowWorkspace workspace) {
            MainWindow = null;
            App.Widgets.Window.WindowOptions options = new App.Widgets.Window.WindowOptions(){Frame = global::App.Widgets.Window.WindowAnchor2.Standard, X = 0f, Y = 55f, Width = 640f, Height = 425f, Anchor = global::App.Widgets.Window.WindowAnchor.Centre, HasTitle = true, HasCloseButton = false, HasBackButton = true, BWs = "MWIN_TEXBUT_DEFAULT", BackButtonTexture = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Network Options", BackButtonText = "Back", CloseButtonText = null, TitleKey = "Options_NetworkTitle", BackButtonKey = "Common_ButtonGoBack", CloseButtonKey = null};
            workspace.SetLayout(global::Utilities.DisplayProfile.Layout.PhoneLandscape);
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null) {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            // The vertical scroll size here is 460. The chat volume slider ends at y=800 (750+50),
            // below the 425-high window.
            MainWindow.SetScrollSize(0f, 460f);
            if (!this.BuildPhoneLandscapeControls(MainWindow)) {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }
            if (DisplayProfile.Options.EnableEditing) {
                MainWindow.SetEditable(true, false);
            }
            MainWindow.SetController(this);
            return MainWindow;
        }
        /// <summary>
        /// Two-column layout with tall 55-unit rows: a right-aligned label from x=15 to 360, the
        /// control from 370 to 550 and a 45-wide "?" from 560 to 605. Only the two ports text
        /// widgets, the two volume labels and the two sliders set ShrinkToFit here.
        /// </summary>
        public bool BuildPhoneLandscapeControls(App.Widgets.Window target) {
            BackgroundControl = null;
            AutoLoginLabel = null;
            AutoLoginToggle = null;
            PortLabel = null;
            PortInput = null;
            PortInfoButton = null;
            PortsOpenLabel = null;
            PortsOpenToggle = null;
            PortsOpenInfoButton = null;
            PortsCloseLabel = null;
            PortsCloseToggle = null;
            PortsCloseInfoButton = null;
            PortsUsageText = null;
            PortsNumbersText = null;
            Divider1 = null;
            ShowOnlineLabel = null;
            ShowOnlineToggle = null;
            ShowOfflineLabel = null;
            ShowOfflineToggle = null;
            ShowInfoButton = null;
            ShowNumOnlineLabel = null;
            ShowNumOnlineToggle = null;
            Divider2 = null;
            ConnSoundsLabel = null;
            ConnSoundsToggle = null;
            ConnSoundsVolLabel = null;
            ConnSoundsVolInput = null;
            ChatSoundsLabel = null;
            ChatSoundsToggle = null;
            ChatSoundsVolLabel = null;
            ChatSoundsVolInput = null;
            AutoLoginInfoButton = null;
            Divider3 = null;
            if (target == null) {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // The background is 50 by 30 at x=10, y=230 and is hidden straight after creation, as
            // in phone portrait.
            BackgroundControl = target.GetControls().AddButton("Bg", global::App.Widgets.Button.ButtonKind.Space, "Back1", "", 10f, 230f, 50f, 30f);
            if (BackgroundControl != null) {
                BackgroundControl.SetFont("Main");
                BackgroundControl.SetColour(1f, 1f, 1f, 0.7f);
                BackgroundControl.SetTextScale(1.1f, 1.2f);
                BackgroundControl.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
                BackgroundControl.Hide();
            } else {
                ok = false;
            }
            // Rows begin at y=15, then 105, 165 and 225, a 60-unit step after the first gap. The
            // gap between 70 (15+55) and 105 holds Div1 at y=85.
            AutoLoginLabel = target.GetControls().AddButton("AutoLoginText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Login Automatically:", 15f, 15f, 345f, 55f);
            if (AutoLoginLabel != null) {
                AutoLoginLabel.SetFont("Main");
                AutoLoginLabel.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginLabel.SetTextScale(0.9f, 0.9f);
                AutoLoginLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                AutoLoginLabel.SetTextKey("NetworkOptions_AutoLogin");
            } else {
                ok = false;
            }
            AutoLoginToggle = target.GetControls().AddButton("AutoLogin", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 15f, 180f, 55f);
            if (AutoLoginToggle != null) {
                AutoLoginToggle.SetFont("Main");
                AutoLoginToggle.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginToggle.SetTextScale(0.9f, 0.9f);
                AutoLoginToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortLabel = target.GetControls().AddButton("PortText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port Number to use for Connections:", 15f, 105f, 345f, 55f);
            if (PortLabel != null) {
                PortLabel.SetFont("Main");
                PortLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortLabel.SetTextScale(0.9f, 0.9f);
                PortLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortLabel.SetTextKey("NetworkOptions_PortNumToUse");
            } else {
                ok = false;
            }
            PortInput = target.GetControls().AddButton("Port", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", " ", 370f, 105f, 180f, 55f);
            if (PortInput != null) {
                PortInput.SetFont("Main");
                PortInput.SetColour(1f, 1f, 1f, 0.7f);
                PortInput.SetTextScale(0.9f, 0.9f);
                PortInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortInfoButton = target.GetControls().AddButton("PortInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 560f, 105f, 45f, 55f);
            if (PortInfoButton != null) {
                PortInfoButton.SetFont("Main");
                PortInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortInfoButton.SetTextScale(0.9f, 0.9f);
                PortInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenLabel = target.GetControls().AddButton("PortsOpenText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Open ports when logging in:", 15f, 165f, 345f, 55f);
            if (PortsOpenLabel != null) {
                PortsOpenLabel.SetFont("Main");
                PortsOpenLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenLabel.SetTextScale(0.9f, 0.9f);
                PortsOpenLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
            } else {
                ok = false;
            }
            PortsOpenToggle = target.GetControls().AddButton("PortsOpen", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 165f, 180f, 55f);
            if (PortsOpenToggle != null) {
                PortsOpenToggle.SetFont("Main");
                PortsOpenToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenToggle.SetTextScale(0.9f, 0.9f);
                PortsOpenToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenInfoButton = target.GetControls().AddButton("PortsOpenInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 560f, 165f, 45f, 55f);
            if (PortsOpenInfoButton != null) {
                PortsOpenInfoButton.SetFont("Main");
                PortsOpenInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenInfoButton.SetTextScale(0.9f, 0.9f);
                PortsOpenInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Starts at x=120 with width 240, so its right-aligned text still ends at x=360 like
            // the other labels in this column.
            PortsCloseLabel = target.GetControls().AddButton("PortsCloseText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Close ports on exit:", 120f, 225f, 240f, 55f);
            if (PortsCloseLabel != null) {
                PortsCloseLabel.SetFont("Main");
                PortsCloseLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseLabel.SetTextScale(0.9f, 0.9f);
                PortsCloseLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortsCloseLabel.SetTextKey("NetworkOptions_ClosePortsOnExit");
            } else {
                ok = false;
            }
            PortsCloseToggle = target.GetControls().AddButton("PortsClose", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 225f, 180f, 55f);
            if (PortsCloseToggle != null) {
                PortsCloseToggle.SetFont("Main");
                PortsCloseToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseToggle.SetTextScale(0.9f, 0.9f);
                PortsCloseToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseInfoButton = target.GetControls().AddButton("PortsCloseInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 560f, 225f, 45f, 55f);
            if (PortsCloseInfoButton != null) {
                PortsCloseInfoButton.SetFont("Main");
                PortsCloseInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseInfoButton.SetTextScale(0.9f, 0.9f);
                PortsCloseInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The usage text spans x 40 to 395 and the port numbers 395 to 590 on the same line at
            // y=285. Both are grey at slightly different alphas.
            PortsUsageText = target.GetControls().AddButton("PortsText1", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "The game will use the following ports:", 40f, 285f, 355f, 50f);
            if (PortsUsageText != null) {
                PortsUsageText.SetShrinkToFit(true);
                PortsUsageText.SetFont("Main");
                PortsUsageText.SetColour(1f, 1f, 1f, 0.7f);
                PortsUsageText.SetTextScale(0.9f, 0.9f);
                PortsUsageText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortsUsageText.SetTextKey("NetworkOptions_GameUsesPorts");
                PortsUsageText.SetTextColour(0.618f, 0.618f, 0.618f, 0.7866675f);
            } else {
                ok = false;
            }
            PortsNumbersText = target.GetControls().AddButton("PortsText2", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "NNN and NNN.", 395f, 285f, 195f, 50f);
            if (PortsNumbersText != null) {
                PortsNumbersText.SetShrinkToFit(true);
                PortsNumbersText.SetFont("Main");
                PortsNumbersText.SetColour(1f, 1f, 1f, 0.7f);
                PortsNumbersText.SetTextScale(0.9f, 0.9f);
                PortsNumbersText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                PortsNumbersText.SetTextColour(0.618f, 0.618f, 0.618f, 0.8780932f);
            } else {
                ok = false;
            }
            // Landscape dividers are 5 units tall and 615 wide from x=5, wider than the 605-unit
            // extent of the row widgets.
            Divider1 = target.GetControls().AddButton("Div1", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 5f, 85f, 615f, 5f);
            if (Divider1 != null) {
                Divider1.SetFont("Main");
                Divider1.SetColour(1f, 1f, 1f, 0.8f);
                Divider1.SetTextScale(1f, 1f);
                Divider1.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Visibility labels start at x=60 and are 300 wide, ending at 360 in line with the
            // rows above. The rows at 360, 420 and 480 sit below Div2 at 340.
            ShowOnlineLabel = target.GetControls().AddButton("ShowOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players coming Online:", 60f, 360f, 300f, 55f);
            if (ShowOnlineLabel != null) {
                ShowOnlineLabel.SetFont("Main");
                ShowOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowOnlineLabel.SetTextKey("NetworkOptions_ShowPlayersComingOnline");
            } else {
                ok = false;
            }
            ShowOnlineToggle = target.GetControls().AddButton("ShowOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 360f, 180f, 55f);
            if (ShowOnlineToggle != null) {
                ShowOnlineToggle.SetFont("Main");
                ShowOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowOfflineLabel = target.GetControls().AddButton("ShowOfflineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players going Offline:", 60f, 420f, 300f, 55f);
            if (ShowOfflineLabel != null) {
                ShowOfflineLabel.SetFont("Main");
                ShowOfflineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineLabel.SetTextScale(0.9f, 0.9f);
                ShowOfflineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowOfflineLabel.SetTextKey("NetworkOptions_ShowPlayersGoingOffline");
            } else {
                ok = false;
            }
            ShowOfflineToggle = target.GetControls().AddButton("ShowOffline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 420f, 180f, 55f);
            if (ShowOfflineToggle != null) {
                ShowOfflineToggle.SetFont("Main");
                ShowOfflineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineToggle.SetTextScale(0.9f, 0.9f);
                ShowOfflineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowInfoButton = target.GetControls().AddButton("ShowInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 560f, 420f, 45f, 55f);
            if (ShowInfoButton != null) {
                ShowInfoButton.SetFont("Main");
                ShowInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                ShowInfoButton.SetTextScale(0.9f, 0.9f);
                ShowInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowNumOnlineLabel = target.GetControls().AddButton("ShowNumOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Number of Players Online:", 60f, 480f, 300f, 55f);
            if (ShowNumOnlineLabel != null) {
                ShowNumOnlineLabel.SetFont("Main");
                ShowNumOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowNumOnlineLabel.SetTextKey("NetworkOptions_ShowNumPlayersOnline");
            } else {
                ok = false;
            }
            ShowNumOnlineToggle = target.GetControls().AddButton("ShowNumOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 480f, 180f, 55f);
            if (ShowNumOnlineToggle != null) {
                ShowNumOnlineToggle.SetFont("Main");
                ShowNumOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Div2 at y=340 sits between the ports text line (285 to 335) and the first visibility
            // row at 360.
            Divider2 = target.GetControls().AddButton("Div2", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 5f, 340f, 615f, 5f);
            if (Divider2 != null) {
                Divider2.SetFont("Main");
                Divider2.SetColour(1f, 1f, 1f, 0.8f);
                Divider2.SetTextScale(1f, 1f);
                Divider2.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The sound section uses a label from x=110 to 310 and a control from 320 to 600. Its
            // rows at 570, 630, 690 and 750 follow Div3 at 550.
            ConnSoundsLabel = target.GetControls().AddButton("ConnSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Connection Sounds:", 110f, 570f, 200f, 55f);
            if (ConnSoundsLabel != null) {
                ConnSoundsLabel.SetFont("Main");
                ConnSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ConnSoundsLabel.SetTextKey("NetworkOptions_ConnectionSounds");
            } else {
                ok = false;
            }
            ConnSoundsToggle = target.GetControls().AddButton("ConnSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 320f, 570f, 280f, 55f);
            if (ConnSoundsToggle != null) {
                ConnSoundsToggle.SetFont("Main");
                ConnSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsToggle.SetTextScale(0.9f, 0.9f);
                ConnSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // In this layout, as on desktop, the volume labels stay visible and the sliders keep
            // single-space text. Phone portrait and both tablet layouts hide the label and put the
            // caption on the slider instead.
            ConnSoundsVolLabel = target.GetControls().AddButton("ConnSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 110f, 630f, 200f, 50f);
            if (ConnSoundsVolLabel != null) {
                ConnSoundsVolLabel.SetShrinkToFit(true);
                ConnSoundsVolLabel.SetFont("Main");
                ConnSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
            } else {
                ok = false;
            }
            ConnSoundsVolInput = target.GetControls().AddSlider("ConnSoundsVol", "MWIN_TEXBUT_DEFAULT", " ", 320f, 630f, 280f, 50f);
            if (ConnSoundsVolInput != null) {
                ConnSoundsVolInput.SetShrinkToFit(true);
                ConnSoundsVolInput.SetFont("Main");
                ConnSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ChatSoundsLabel = target.GetControls().AddButton("ChatSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Chat Sounds:", 110f, 690f, 200f, 55f);
            if (ChatSoundsLabel != null) {
                ChatSoundsLabel.SetFont("Main");
                ChatSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ChatSoundsLabel.SetTextKey("NetworkOptions_ChatSounds");
            } else {
                ok = false;
            }
            ChatSoundsToggle = target.GetControls().AddButton("ChatSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 320f, 690f, 280f, 55f);
            if (ChatSoundsToggle != null) {
                ChatSoundsToggle.SetFont("Main");
                ChatSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsToggle.SetTextScale(0.9f, 0.9f);
                ChatSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ChatSoundsVolLabel = target.GetControls().AddButton("ChatSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 110f, 750f, 200f, 50f);
            if (ChatSoundsVolLabel != null) {
                ChatSoundsVolLabel.SetShrinkToFit(true);
                ChatSoundsVolLabel.SetFont("Main");
                ChatSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
            } else {
                ok = false;
            }
            ChatSoundsVolInput = target.GetControls().AddSlider("ChatSoundsVol", "MWIN_TEXBUT_DEFAULT", " ", 320f, 750f, 280f, 50f);
            if (ChatSoundsVolInput != null) {
                ChatSoundsVolInput.SetShrinkToFit(true);
                ChatSoundsVolInput.SetFont("Main");
                ChatSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // At x=560, y=15, level with the auto-login toggle in the "?" column.
            AutoLoginInfoButton = target.GetControls().AddButton("AutoLoginInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 560f, 15f, 45f, 55f);
            if (AutoLoginInfoButton != null) {
                AutoLoginInfoButton.SetFont("Main");
                AutoLoginInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginInfoButton.SetTextScale(0.9f, 0.9f);
                AutoLoginInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Div3 at y=550 separates the last visibility row, which ends at 535 (480+55), from
            // the sound section at 570.
            Divider3 = target.GetControls().AddButton("Div3", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 5f, 550f, 615f, 5f);
            if (Divider3 != null) {
                Divider3.SetFont("Main");
                Divider3.SetColour(1f, 1f, 1f, 0.8f);
                Divider3.SetTextScale(1f, 1f);
                Divider3.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            if (!ok) {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Tablet-portrait geometry: y=35, height 445 (sum 480), top anchor, and a scroll size of
        /// 0. All content fits inside the background, which ends at y=375.
        /// </summary>
        public App.Widgets.Window CreateTabletPortraitWindow(App.Widgets.WindowWorkspace workspace) {
            MainWindow = null;
            App.Widgets.Window.WindowOptions options = new App.Widgets.Window.WindowOptions(){Frame = global::App.Widgets.Window.WindowAnchor2.Standard, X = 0f, Y = 35f, Width = 640f, Height = 445f, Anchor = global::App.Widgets.Window.WindowAnchor.Top, HasTitle = true, HasCloseButton = false, HasBackButton = true, BWs = "MWIN_TEXBUT_DEFAULT", BackButtonTexture = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Network Options", BackButtonText = "Back", CloseButtonText = null, TitleKey = "Options_NetworkTitle", BackButtonKey = "Common_ButtonGoBack", CloseButtonKey = null};
            workspace.SetLayout(global::Utilities.DisplayProfile.Layout.TabletPortrait);
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null) {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetScrollSize(0f, 0f);
            if (!this.BuildTabletPortraitControls(MainWindow)) {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }
            if (DisplayProfile.Options.EnableEditing) {
                MainWindow.SetEditable(true, false);
            }
            MainWindow.SetController(this);
            return MainWindow;
        }
        /// <summary>
        /// Two-column layout with compact 25-unit rows: labels from x=15 to 365 right-aligned,
        /// controls from 370 to 565 and "?" buttons from 575 to 620, inside a visible background.
        /// No widget in this layout sets ShrinkToFit.
        /// </summary>
        public bool BuildTabletPortraitControls(App.Widgets.Window target) {
            BackgroundControl = null;
            AutoLoginLabel = null;
            AutoLoginToggle = null;
            PortLabel = null;
            PortInput = null;
            PortInfoButton = null;
            PortsOpenLabel = null;
            PortsOpenToggle = null;
            PortsOpenInfoButton = null;
            PortsCloseLabel = null;
            PortsCloseToggle = null;
            PortsCloseInfoButton = null;
            PortsUsageText = null;
            PortsNumbersText = null;
            Divider1 = null;
            ShowOnlineLabel = null;
            ShowOnlineToggle = null;
            ShowOfflineLabel = null;
            ShowOfflineToggle = null;
            ShowInfoButton = null;
            ShowNumOnlineLabel = null;
            ShowNumOnlineToggle = null;
            Divider2 = null;
            ConnSoundsLabel = null;
            ConnSoundsToggle = null;
            ConnSoundsVolLabel = null;
            ConnSoundsVolInput = null;
            ChatSoundsLabel = null;
            ChatSoundsToggle = null;
            ChatSoundsVolLabel = null;
            ChatSoundsVolInput = null;
            AutoLoginInfoButton = null;
            Divider3 = null;
            if (target == null) {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // The background spans x 10 to 630 and y 5 to 375. The lowest widgets, the chat row,
            // end at y=365 (340+25).
            BackgroundControl = target.GetControls().AddButton("Bg", global::App.Widgets.Button.ButtonKind.Space, "Back1", "", 10f, 5f, 620f, 370f);
            if (BackgroundControl != null) {
                BackgroundControl.SetFont("Main");
                BackgroundControl.SetColour(1f, 1f, 1f, 0.7f);
                BackgroundControl.SetTextScale(1.1f, 1.2f);
                BackgroundControl.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Rows are at y=15, 60, 90 and 120. The 45-unit gap after the first row leaves room
            // for Div1 at y=50.
            AutoLoginLabel = target.GetControls().AddButton("AutoLoginText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Login Automatically:", 15f, 15f, 350f, 25f);
            if (AutoLoginLabel != null) {
                AutoLoginLabel.SetFont("Main");
                AutoLoginLabel.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginLabel.SetTextScale(0.9f, 0.9f);
                AutoLoginLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                AutoLoginLabel.SetTextKey("NetworkOptions_AutoLogin");
            } else {
                ok = false;
            }
            AutoLoginToggle = target.GetControls().AddButton("AutoLogin", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 15f, 195f, 25f);
            if (AutoLoginToggle != null) {
                AutoLoginToggle.SetFont("Main");
                AutoLoginToggle.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginToggle.SetTextScale(0.9f, 0.9f);
                AutoLoginToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortLabel = target.GetControls().AddButton("PortText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port Number to use for Connections:", 15f, 60f, 350f, 25f);
            if (PortLabel != null) {
                PortLabel.SetFont("Main");
                PortLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortLabel.SetTextScale(0.9f, 0.9f);
                PortLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortLabel.SetTextKey("NetworkOptions_PortNumToUse");
            } else {
                ok = false;
            }
            PortInput = target.GetControls().AddButton("Port", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", " ", 370f, 60f, 195f, 25f);
            if (PortInput != null) {
                PortInput.SetFont("Main");
                PortInput.SetColour(1f, 1f, 1f, 0.7f);
                PortInput.SetTextScale(0.9f, 0.9f);
                PortInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortInfoButton = target.GetControls().AddButton("PortInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 575f, 60f, 45f, 25f);
            if (PortInfoButton != null) {
                PortInfoButton.SetFont("Main");
                PortInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortInfoButton.SetTextScale(0.9f, 0.9f);
                PortInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenLabel = target.GetControls().AddButton("PortsOpenText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Open ports when logging in:", 15f, 90f, 350f, 25f);
            if (PortsOpenLabel != null) {
                PortsOpenLabel.SetFont("Main");
                PortsOpenLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenLabel.SetTextScale(0.9f, 0.9f);
                PortsOpenLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
            } else {
                ok = false;
            }
            PortsOpenToggle = target.GetControls().AddButton("PortsOpen", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 90f, 195f, 25f);
            if (PortsOpenToggle != null) {
                PortsOpenToggle.SetFont("Main");
                PortsOpenToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenToggle.SetTextScale(0.9f, 0.9f);
                PortsOpenToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenInfoButton = target.GetControls().AddButton("PortsOpenInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 575f, 90f, 45f, 25f);
            if (PortsOpenInfoButton != null) {
                PortsOpenInfoButton.SetFont("Main");
                PortsOpenInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenInfoButton.SetTextScale(0.9f, 0.9f);
                PortsOpenInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseLabel = target.GetControls().AddButton("PortsCloseText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Close ports on exit:", 15f, 120f, 350f, 25f);
            if (PortsCloseLabel != null) {
                PortsCloseLabel.SetFont("Main");
                PortsCloseLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseLabel.SetTextScale(0.9f, 0.9f);
                PortsCloseLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortsCloseLabel.SetTextKey("NetworkOptions_ClosePortsOnExit");
            } else {
                ok = false;
            }
            PortsCloseToggle = target.GetControls().AddButton("PortsClose", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 370f, 120f, 195f, 25f);
            if (PortsCloseToggle != null) {
                PortsCloseToggle.SetFont("Main");
                PortsCloseToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseToggle.SetTextScale(0.9f, 0.9f);
                PortsCloseToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseInfoButton = target.GetControls().AddButton("PortsCloseInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 575f, 120f, 45f, 25f);
            if (PortsCloseInfoButton != null) {
                PortsCloseInfoButton.SetFont("Main");
                PortsCloseInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseInfoButton.SetTextScale(0.9f, 0.9f);
                PortsCloseInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The usage text spans x 45 to 410, and the numbers x 415 to 605, on one line at y=155
            // in full-alpha grey.
            PortsUsageText = target.GetControls().AddButton("PortsText1", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "The game will use the following ports:", 45f, 155f, 365f, 25f);
            if (PortsUsageText != null) {
                PortsUsageText.SetFont("Main");
                PortsUsageText.SetColour(1f, 1f, 1f, 0.7f);
                PortsUsageText.SetTextScale(0.9f, 0.9f);
                PortsUsageText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortsUsageText.SetTextKey("NetworkOptions_GameUsesPorts");
                PortsUsageText.SetTextColour(0.618f, 0.618f, 0.618f, 1f);
            } else {
                ok = false;
            }
            PortsNumbersText = target.GetControls().AddButton("PortsText2", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "NNN and NNN.", 415f, 155f, 190f, 25f);
            if (PortsNumbersText != null) {
                PortsNumbersText.SetFont("Main");
                PortsNumbersText.SetColour(1f, 1f, 1f, 0.7f);
                PortsNumbersText.SetTextScale(0.9f, 0.9f);
                PortsNumbersText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                PortsNumbersText.SetTextColour(0.618f, 0.618f, 0.618f, 1f);
            } else {
                ok = false;
            }
            // Div1 is 620 wide from x=10, matching the background width. It sits at y=50, between
            // the auto-login row (15 to 40) and the port row at 60.
            Divider1 = target.GetControls().AddButton("Div1", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 10f, 50f, 620f, 2f);
            if (Divider1 != null) {
                Divider1.SetFont("Main");
                Divider1.SetColour(1f, 1f, 1f, 0.8f);
                Divider1.SetTextScale(1f, 1f);
                Divider1.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Visibility labels span x 30 to 340 and toggles x 345 to 540, with the shared "?"
            // from 550 to 595 on the offline row. The rows are at 200, 230 and 260, below Div2 at
            // 185.
            ShowOnlineLabel = target.GetControls().AddButton("ShowOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players coming Online:", 30f, 200f, 310f, 25f);
            if (ShowOnlineLabel != null) {
                ShowOnlineLabel.SetFont("Main");
                ShowOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowOnlineLabel.SetTextKey("NetworkOptions_ShowPlayersComingOnline");
            } else {
                ok = false;
            }
            ShowOnlineToggle = target.GetControls().AddButton("ShowOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 345f, 200f, 195f, 25f);
            if (ShowOnlineToggle != null) {
                ShowOnlineToggle.SetFont("Main");
                ShowOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowOfflineLabel = target.GetControls().AddButton("ShowOfflineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players going Offline:", 30f, 230f, 310f, 25f);
            if (ShowOfflineLabel != null) {
                ShowOfflineLabel.SetFont("Main");
                ShowOfflineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineLabel.SetTextScale(0.9f, 0.9f);
                ShowOfflineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowOfflineLabel.SetTextKey("NetworkOptions_ShowPlayersGoingOffline");
            } else {
                ok = false;
            }
            ShowOfflineToggle = target.GetControls().AddButton("ShowOffline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 345f, 230f, 195f, 25f);
            if (ShowOfflineToggle != null) {
                ShowOfflineToggle.SetFont("Main");
                ShowOfflineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineToggle.SetTextScale(0.9f, 0.9f);
                ShowOfflineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowInfoButton = target.GetControls().AddButton("ShowInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 550f, 230f, 45f, 25f);
            if (ShowInfoButton != null) {
                ShowInfoButton.SetFont("Main");
                ShowInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                ShowInfoButton.SetTextScale(0.9f, 0.9f);
                ShowInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowNumOnlineLabel = target.GetControls().AddButton("ShowNumOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Number of Players Online:", 30f, 260f, 310f, 25f);
            if (ShowNumOnlineLabel != null) {
                ShowNumOnlineLabel.SetFont("Main");
                ShowNumOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowNumOnlineLabel.SetTextKey("NetworkOptions_ShowNumPlayersOnline");
            } else {
                ok = false;
            }
            ShowNumOnlineToggle = target.GetControls().AddButton("ShowNumOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 345f, 260f, 195f, 25f);
            if (ShowNumOnlineToggle != null) {
                ShowNumOnlineToggle.SetFont("Main");
                ShowNumOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Div2 at y=185 sits between the ports text line (155 to 180) and the visibility rows
            // starting at 200.
            Divider2 = target.GetControls().AddButton("Div2", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 10f, 185f, 620f, 2f);
            if (Divider2 != null) {
                Divider2.SetFont("Main");
                Divider2.SetColour(1f, 1f, 1f, 0.8f);
                Divider2.SetTextScale(1f, 1f);
                Divider2.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Each sound row holds three widgets side by side: label from x=20 to 185, toggle 185
            // to 425, slider 435 to 620. The connection row is at y=310 and the chat row at 340,
            // below Div3 at 295.
            ConnSoundsLabel = target.GetControls().AddButton("ConnSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Connection Sounds:", 20f, 310f, 165f, 25f);
            if (ConnSoundsLabel != null) {
                ConnSoundsLabel.SetFont("Main");
                ConnSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ConnSoundsLabel.SetTextKey("NetworkOptions_ConnectionSounds");
            } else {
                ok = false;
            }
            ConnSoundsToggle = target.GetControls().AddButton("ConnSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 185f, 310f, 240f, 25f);
            if (ConnSoundsToggle != null) {
                ConnSoundsToggle.SetFont("Main");
                ConnSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsToggle.SetTextScale(0.9f, 0.9f);
                ConnSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Placed on top of the connection sounds label (x=20, y=310) and hidden at once. The
            // slider's own text, " Volume" with a leading space, carries the caption instead.
            ConnSoundsVolLabel = target.GetControls().AddButton("ConnSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 20f, 310f, 85f, 25f);
            if (ConnSoundsVolLabel != null) {
                ConnSoundsVolLabel.SetFont("Main");
                ConnSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ConnSoundsVolLabel.Hide();
            } else {
                ok = false;
            }
            // Tablet sliders use " Volume" as their text. This differs from phone portrait's
            // "Volume" and from the single space used on desktop and phone landscape.
            ConnSoundsVolInput = target.GetControls().AddSlider("ConnSoundsVol", "MWIN_TEXBUT_DEFAULT", " Volume", 435f, 310f, 185f, 25f);
            if (ConnSoundsVolInput != null) {
                ConnSoundsVolInput.SetFont("Main");
                ConnSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ChatSoundsLabel = target.GetControls().AddButton("ChatSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Chat Sounds:", 20f, 340f, 165f, 25f);
            if (ChatSoundsLabel != null) {
                ChatSoundsLabel.SetFont("Main");
                ChatSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ChatSoundsLabel.SetTextKey("NetworkOptions_ChatSounds");
            } else {
                ok = false;
            }
            ChatSoundsToggle = target.GetControls().AddButton("ChatSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 185f, 340f, 240f, 25f);
            if (ChatSoundsToggle != null) {
                ChatSoundsToggle.SetFont("Main");
                ChatSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsToggle.SetTextScale(0.9f, 0.9f);
                ChatSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Hidden at once. It shares the chat sounds label's position (x=20, y=340), just as
            // the connection volume label shares its row's label position.
            ChatSoundsVolLabel = target.GetControls().AddButton("ChatSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 20f, 340f, 85f, 25f);
            if (ChatSoundsVolLabel != null) {
                ChatSoundsVolLabel.SetFont("Main");
                ChatSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ChatSoundsVolLabel.Hide();
            } else {
                ok = false;
            }
            ChatSoundsVolInput = target.GetControls().AddSlider("ChatSoundsVol", "MWIN_TEXBUT_DEFAULT", " Volume", 435f, 340f, 185f, 25f);
            if (ChatSoundsVolInput != null) {
                ChatSoundsVolInput.SetFont("Main");
                ChatSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            AutoLoginInfoButton = target.GetControls().AddButton("AutoLoginInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 575f, 15f, 45f, 25f);
            if (AutoLoginInfoButton != null) {
                AutoLoginInfoButton.SetFont("Main");
                AutoLoginInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginInfoButton.SetTextScale(0.9f, 0.9f);
                AutoLoginInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Div3 at y=295 separates the last visibility row, which ends at 285, from the sound
            // rows at 310.
            Divider3 = target.GetControls().AddButton("Div3", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 10f, 295f, 620f, 2f);
            if (Divider3 != null) {
                Divider3.SetFont("Main");
                Divider3.SetColour(1f, 1f, 1f, 0.8f);
                Divider3.SetTextScale(1f, 1f);
                Divider3.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            if (!ok) {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Tablet-landscape geometry: y=40, height 440 (sum 480), top anchor, and a scroll size of
        /// 0.
        /// </summary>
        public App.Widgets.Window CreateTabletLandscapeWindow(App.Widgets.WindowWorkspace workspace) {
            MainWindow = null;
            App.Widgets.Window.WindowOptions options = new App.Widgets.Window.WindowOptions(){Frame = global::App.Widgets.Window.WindowAnchor2.Standard, X = 0f, Y = 40f, Width = 640f, Height = 440f, Anchor = global::App.Widgets.Window.WindowAnchor.Top, HasTitle = true, HasCloseButton = false, HasBackButton = true, BWs = "MWIN_TEXBUT_DEFAULT", BackButtonTexture = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Network Options", BackButtonText = "Back", CloseButtonText = null, TitleKey = "Options_NetworkTitle", BackButtonKey = "Common_ButtonGoBack", CloseButtonKey = null};
            workspace.SetLayout(global::Utilities.DisplayProfile.Layout.TabletLandscape);
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null) {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetScrollSize(0f, 0f);
            if (!this.BuildTabletLandscapeControls(MainWindow)) {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }
            if (DisplayProfile.Options.EnableEditing) {
                MainWindow.SetEditable(true, false);
            }
            MainWindow.SetController(this);
            return MainWindow;
        }
        /// <summary>
        /// Two-column layout with 28-unit rows inside a background from x=50 to 590: labels from 55
        /// to 325 right-aligned, controls 330 to 525, and 30-wide "?" buttons 535 to 565. Like
        /// tablet portrait, no widget here sets ShrinkToFit.
        /// </summary>
        public bool BuildTabletLandscapeControls(App.Widgets.Window target) {
            BackgroundControl = null;
            AutoLoginLabel = null;
            AutoLoginToggle = null;
            PortLabel = null;
            PortInput = null;
            PortInfoButton = null;
            PortsOpenLabel = null;
            PortsOpenToggle = null;
            PortsOpenInfoButton = null;
            PortsCloseLabel = null;
            PortsCloseToggle = null;
            PortsCloseInfoButton = null;
            PortsUsageText = null;
            PortsNumbersText = null;
            Divider1 = null;
            ShowOnlineLabel = null;
            ShowOnlineToggle = null;
            ShowOfflineLabel = null;
            ShowOfflineToggle = null;
            ShowInfoButton = null;
            ShowNumOnlineLabel = null;
            ShowNumOnlineToggle = null;
            Divider2 = null;
            ConnSoundsLabel = null;
            ConnSoundsToggle = null;
            ConnSoundsVolLabel = null;
            ConnSoundsVolInput = null;
            ChatSoundsLabel = null;
            ChatSoundsToggle = null;
            ChatSoundsVolLabel = null;
            ChatSoundsVolInput = null;
            AutoLoginInfoButton = null;
            Divider3 = null;
            if (target == null) {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // The background spans x 50 to 590 and y 5 to 380. The chat row, the lowest, ends at
            // y=372 (344+28).
            BackgroundControl = target.GetControls().AddButton("Bg", global::App.Widgets.Button.ButtonKind.Space, "Back1", "", 50f, 5f, 540f, 375f);
            if (BackgroundControl != null) {
                BackgroundControl.SetFont("Main");
                BackgroundControl.SetColour(1f, 1f, 1f, 0.7f);
                BackgroundControl.SetTextScale(1.1f, 1.2f);
                BackgroundControl.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Rows are at y=15, 63, 93 and 123, a 30-unit step after the first gap. That gap holds
            // Div1 at y=53, below the auto-login row ending at 43.
            AutoLoginLabel = target.GetControls().AddButton("AutoLoginText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Login Automatically:", 55f, 15f, 270f, 28f);
            if (AutoLoginLabel != null) {
                AutoLoginLabel.SetFont("Main");
                AutoLoginLabel.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginLabel.SetTextScale(0.9f, 0.9f);
                AutoLoginLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                AutoLoginLabel.SetTextKey("NetworkOptions_AutoLogin");
            } else {
                ok = false;
            }
            AutoLoginToggle = target.GetControls().AddButton("AutoLogin", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 330f, 15f, 195f, 28f);
            if (AutoLoginToggle != null) {
                AutoLoginToggle.SetFont("Main");
                AutoLoginToggle.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginToggle.SetTextScale(0.9f, 0.9f);
                AutoLoginToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortLabel = target.GetControls().AddButton("PortText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Port Number to use for Connections:", 55f, 63f, 270f, 28f);
            if (PortLabel != null) {
                PortLabel.SetFont("Main");
                PortLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortLabel.SetTextScale(0.9f, 0.9f);
                PortLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortLabel.SetTextKey("NetworkOptions_PortNumToUse");
            } else {
                ok = false;
            }
            PortInput = target.GetControls().AddButton("Port", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", " ", 330f, 63f, 195f, 28f);
            if (PortInput != null) {
                PortInput.SetFont("Main");
                PortInput.SetColour(1f, 1f, 1f, 0.7f);
                PortInput.SetTextScale(0.9f, 0.9f);
                PortInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortInfoButton = target.GetControls().AddButton("PortInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 535f, 63f, 30f, 28f);
            if (PortInfoButton != null) {
                PortInfoButton.SetFont("Main");
                PortInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortInfoButton.SetTextScale(0.9f, 0.9f);
                PortInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenLabel = target.GetControls().AddButton("PortsOpenText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Open ports when logging in:", 55f, 93f, 270f, 28f);
            if (PortsOpenLabel != null) {
                PortsOpenLabel.SetFont("Main");
                PortsOpenLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenLabel.SetTextScale(0.9f, 0.9f);
                PortsOpenLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
            } else {
                ok = false;
            }
            PortsOpenToggle = target.GetControls().AddButton("PortsOpen", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 330f, 93f, 195f, 28f);
            if (PortsOpenToggle != null) {
                PortsOpenToggle.SetFont("Main");
                PortsOpenToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenToggle.SetTextScale(0.9f, 0.9f);
                PortsOpenToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsOpenInfoButton = target.GetControls().AddButton("PortsOpenInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 535f, 93f, 30f, 28f);
            if (PortsOpenInfoButton != null) {
                PortsOpenInfoButton.SetFont("Main");
                PortsOpenInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsOpenInfoButton.SetTextScale(0.9f, 0.9f);
                PortsOpenInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseLabel = target.GetControls().AddButton("PortsCloseText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Close ports on exit:", 55f, 123f, 270f, 28f);
            if (PortsCloseLabel != null) {
                PortsCloseLabel.SetFont("Main");
                PortsCloseLabel.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseLabel.SetTextScale(0.9f, 0.9f);
                PortsCloseLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortsCloseLabel.SetTextKey("NetworkOptions_ClosePortsOnExit");
            } else {
                ok = false;
            }
            PortsCloseToggle = target.GetControls().AddButton("PortsClose", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 330f, 123f, 195f, 28f);
            if (PortsCloseToggle != null) {
                PortsCloseToggle.SetFont("Main");
                PortsCloseToggle.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseToggle.SetTextScale(0.9f, 0.9f);
                PortsCloseToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            PortsCloseInfoButton = target.GetControls().AddButton("PortsCloseInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 535f, 123f, 30f, 28f);
            if (PortsCloseInfoButton != null) {
                PortsCloseInfoButton.SetFont("Main");
                PortsCloseInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                PortsCloseInfoButton.SetTextScale(0.9f, 0.9f);
                PortsCloseInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // The only widgets in any layout that use a text scale of 0.7 by 0.6 instead of 0.9 by
            // 0.9. The usage text spans x 40 to 405, and the numbers 410 to 545, at y=158.
            PortsUsageText = target.GetControls().AddButton("PortsText1", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "The game will use the following ports:", 40f, 158f, 365f, 30f);
            if (PortsUsageText != null) {
                PortsUsageText.SetFont("Main");
                PortsUsageText.SetColour(1f, 1f, 1f, 0.7f);
                PortsUsageText.SetTextScale(0.7f, 0.6f);
                PortsUsageText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                PortsUsageText.SetTextKey("NetworkOptions_GameUsesPorts");
                PortsUsageText.SetTextColour(0.618f, 0.618f, 0.618f, 1f);
            } else {
                ok = false;
            }
            PortsNumbersText = target.GetControls().AddButton("PortsText2", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "NNN and NNN.", 410f, 158f, 135f, 30f);
            if (PortsNumbersText != null) {
                PortsNumbersText.SetFont("Main");
                PortsNumbersText.SetColour(1f, 1f, 1f, 0.7f);
                PortsNumbersText.SetTextScale(0.7f, 0.6f);
                PortsNumbersText.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.None);
                PortsNumbersText.SetTextColour(0.618f, 0.618f, 0.618f, 1f);
            } else {
                ok = false;
            }
            // Div1 is 530 wide from x=55 and 2 units tall. Div2 and Div3 in this layout are 5
            // units tall.
            Divider1 = target.GetControls().AddButton("Div1", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 55f, 53f, 530f, 2f);
            if (Divider1 != null) {
                Divider1.SetFont("Main");
                Divider1.SetColour(1f, 1f, 1f, 0.8f);
                Divider1.SetTextScale(1f, 1f);
                Divider1.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Visibility labels span x 60 to 325 and end in line with the upper rows. The rows are
            // at 201, 231 and 261, with the shared "?" at 535 on the offline row.
            ShowOnlineLabel = target.GetControls().AddButton("ShowOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players coming Online:", 60f, 201f, 265f, 28f);
            if (ShowOnlineLabel != null) {
                ShowOnlineLabel.SetFont("Main");
                ShowOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowOnlineLabel.SetTextKey("NetworkOptions_ShowPlayersComingOnline");
            } else {
                ok = false;
            }
            ShowOnlineToggle = target.GetControls().AddButton("ShowOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 330f, 201f, 195f, 28f);
            if (ShowOnlineToggle != null) {
                ShowOnlineToggle.SetFont("Main");
                ShowOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowOfflineLabel = target.GetControls().AddButton("ShowOfflineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Players going Offline:", 60f, 231f, 265f, 28f);
            if (ShowOfflineLabel != null) {
                ShowOfflineLabel.SetFont("Main");
                ShowOfflineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineLabel.SetTextScale(0.9f, 0.9f);
                ShowOfflineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowOfflineLabel.SetTextKey("NetworkOptions_ShowPlayersGoingOffline");
            } else {
                ok = false;
            }
            ShowOfflineToggle = target.GetControls().AddButton("ShowOffline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 330f, 231f, 195f, 28f);
            if (ShowOfflineToggle != null) {
                ShowOfflineToggle.SetFont("Main");
                ShowOfflineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowOfflineToggle.SetTextScale(0.9f, 0.9f);
                ShowOfflineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowInfoButton = target.GetControls().AddButton("ShowInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 535f, 231f, 30f, 28f);
            if (ShowInfoButton != null) {
                ShowInfoButton.SetFont("Main");
                ShowInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                ShowInfoButton.SetTextScale(0.9f, 0.9f);
                ShowInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ShowNumOnlineLabel = target.GetControls().AddButton("ShowNumOnlineText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Number of Players Online:", 60f, 261f, 265f, 28f);
            if (ShowNumOnlineLabel != null) {
                ShowNumOnlineLabel.SetFont("Main");
                ShowNumOnlineLabel.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineLabel.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ShowNumOnlineLabel.SetTextKey("NetworkOptions_ShowNumPlayersOnline");
            } else {
                ok = false;
            }
            ShowNumOnlineToggle = target.GetControls().AddButton("ShowNumOnline", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 330f, 261f, 195f, 28f);
            if (ShowNumOnlineToggle != null) {
                ShowNumOnlineToggle.SetFont("Main");
                ShowNumOnlineToggle.SetColour(1f, 1f, 1f, 0.7f);
                ShowNumOnlineToggle.SetTextScale(0.9f, 0.9f);
                ShowNumOnlineToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            Divider2 = target.GetControls().AddButton("Div2", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 55f, 186f, 530f, 5f);
            if (Divider2 != null) {
                Divider2.SetFont("Main");
                Divider2.SetColour(1f, 1f, 1f, 0.8f);
                Divider2.SetTextScale(1f, 1f);
                Divider2.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Each sound row holds the label from x=55 to 215, the toggle 220 to 375 and the
            // slider 380 to 580. The rows are at y=314 and 344, below Div3 at 299.
            ConnSoundsLabel = target.GetControls().AddButton("ConnSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Connection Sounds:", 55f, 314f, 160f, 28f);
            if (ConnSoundsLabel != null) {
                ConnSoundsLabel.SetFont("Main");
                ConnSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ConnSoundsLabel.SetTextKey("NetworkOptions_ConnectionSounds");
            } else {
                ok = false;
            }
            ConnSoundsToggle = target.GetControls().AddButton("ConnSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 220f, 314f, 155f, 28f);
            if (ConnSoundsToggle != null) {
                ConnSoundsToggle.SetFont("Main");
                ConnSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsToggle.SetTextScale(0.9f, 0.9f);
                ConnSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // A 20-wide label at x=20, y=333, hidden straight after creation. Only the slider's "
            // Volume" text labels this control.
            ConnSoundsVolLabel = target.GetControls().AddButton("ConnSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 20f, 333f, 20f, 30f);
            if (ConnSoundsVolLabel != null) {
                ConnSoundsVolLabel.SetFont("Main");
                ConnSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ConnSoundsVolLabel.Hide();
            } else {
                ok = false;
            }
            // The slider sits on the same row as the connection toggle, so connection sounds take
            // one line: label, toggle, slider.
            ConnSoundsVolInput = target.GetControls().AddSlider("ConnSoundsVol", "MWIN_TEXBUT_DEFAULT", " Volume", 380f, 314f, 200f, 28f);
            if (ConnSoundsVolInput != null) {
                ConnSoundsVolInput.SetFont("Main");
                ConnSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ConnSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ConnSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            ChatSoundsLabel = target.GetControls().AddButton("ChatSoundsText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Chat Sounds:", 55f, 344f, 160f, 28f);
            if (ChatSoundsLabel != null) {
                ChatSoundsLabel.SetFont("Main");
                ChatSoundsLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ChatSoundsLabel.SetTextKey("NetworkOptions_ChatSounds");
            } else {
                ok = false;
            }
            ChatSoundsToggle = target.GetControls().AddButton("ChatSounds", global::App.Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 220f, 344f, 155f, 28f);
            if (ChatSoundsToggle != null) {
                ChatSoundsToggle.SetFont("Main");
                ChatSoundsToggle.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsToggle.SetTextScale(0.9f, 0.9f);
                ChatSoundsToggle.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // A 30-wide label at x=15, y=350, hidden at once, like the connection volume label.
            ChatSoundsVolLabel = target.GetControls().AddButton("ChatSoundsVolText", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Volume:", 15f, 350f, 30f, 30f);
            if (ChatSoundsVolLabel != null) {
                ChatSoundsVolLabel.SetFont("Main");
                ChatSoundsVolLabel.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolLabel.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolLabel.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Right);
                ChatSoundsVolLabel.Hide();
            } else {
                ok = false;
            }
            ChatSoundsVolInput = target.GetControls().AddSlider("ChatSoundsVol", "MWIN_TEXBUT_DEFAULT", " Volume", 380f, 344f, 200f, 28f);
            if (ChatSoundsVolInput != null) {
                ChatSoundsVolInput.SetFont("Main");
                ChatSoundsVolInput.SetColour(1f, 1f, 1f, 0.7f);
                ChatSoundsVolInput.SetTextScale(0.9f, 0.9f);
                ChatSoundsVolInput.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // At x=535, y=15 in the "?" column, level with the auto-login toggle.
            AutoLoginInfoButton = target.GetControls().AddButton("AutoLoginInfo", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 535f, 15f, 30f, 28f);
            if (AutoLoginInfoButton != null) {
                AutoLoginInfoButton.SetFont("Main");
                AutoLoginInfoButton.SetColour(1f, 1f, 1f, 0.7f);
                AutoLoginInfoButton.SetTextScale(0.9f, 0.9f);
                AutoLoginInfoButton.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // Div3 at y=299 sits between the last visibility row, which ends at 289, and the sound
            // rows at 314.
            Divider3 = target.GetControls().AddButton("Div3", global::App.Widgets.Button.ButtonKind.Space, "HorzLine", "", 55f, 299f, 530f, 5f);
            if (Divider3 != null) {
                Divider3.SetFont("Main");
                Divider3.SetColour(1f, 1f, 1f, 0.8f);
                Divider3.SetTextScale(1f, 1f);
                Divider3.SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            } else {
                ok = false;
            }
            // As in the other builders, one log line covers every failed add, and the partially
            // built window keeps the widgets that were added.
            if (!ok) {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Resets the screen to having no workspace, window or widgets by nulling all 35 reference
        /// fields. DisplayProfile is left alone, which is why the constructors clear it themselves
        /// before calling this. Both constructors run it before BindContext, and it does not call
        /// base.OnLoad.
        /// </summary>
        public override void OnLoad() {
            WindowHost = null;
            MainWindow = null;
            BackgroundControl = null;
            AutoLoginLabel = null;
            AutoLoginToggle = null;
            PortLabel = null;
            PortInput = null;
            PortInfoButton = null;
            PortsOpenLabel = null;
            PortsOpenToggle = null;
            PortsOpenInfoButton = null;
            PortsCloseLabel = null;
            PortsCloseToggle = null;
            PortsCloseInfoButton = null;
            PortsUsageText = null;
            PortsNumbersText = null;
            Divider1 = null;
            ShowOnlineLabel = null;
            ShowOnlineToggle = null;
            ShowOfflineLabel = null;
            ShowOfflineToggle = null;
            ShowInfoButton = null;
            ShowNumOnlineLabel = null;
            ShowNumOnlineToggle = null;
            Divider2 = null;
            ConnSoundsLabel = null;
            ConnSoundsToggle = null;
            ConnSoundsVolLabel = null;
            ConnSoundsVolInput = null;
            ChatSoundsLabel = null;
            ChatSoundsToggle = null;
            ChatSoundsVolLabel = null;
            ChatSoundsVolInput = null;
            AutoLoginInfoButton = null;
            Divider3 = null;
        }
    }
}
