/*
 * Builds the network game-type selection screen. It is a single window with four mode buttons, '?'
 * buttons beside the first three modes, a subscription panel holding a label and four small
 * buttons, and a Back button. Construction clears the control fields through OnLoad and binds to
 * the host to pick up its window and Profile. OnHostReady, or a direct CreateSelectCollection
 * call, adds a collection named "MpSelect" and picks one of five window builders from the
 * manager's current layout, falling back to the desktop builder. Each builder adds a window named
 * "MainWin", fills it with the matching Add*Buttons method and makes this menu its controller. The
 * data, redraw and event callbacks do nothing, and OnCommand returns false.
 */
using System;
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Boards
{
    /// <summary>
    /// Holds at most one selection window and one set of controls at a time. Every control
    /// reference below is a plain public field that each builder reassigns, so whichever builder or
    /// ApplyLayout call ran last decides what the fields point at.
    /// </summary>
    public class NetworkSelectMenu : Control
    {
        /// <summary>
        /// Display settings copied from the bound window's Profile. Every Create*Window reads
        /// Profile.Options.ShowOutlines without a null check, so this must be set before a window
        /// is built. OnLoad does not clear it; only the constructors and BindContext assign it.
        /// </summary>
        public DisplayProfile Profile;
        /// <summary>
        /// Collection produced by the last CreateSelectCollection call. It is reset to null at the
        /// start of that call, so it stays null whenever the call returns early.
        /// </summary>
        public WindowWorkspace CurrentCollection;
        /// <summary>
        /// Window produced by the last Create*Window call. Each builder nulls it first, so after a
        /// failed AddWindow it is null rather than still pointing at an older window.
        /// </summary>
        public Window MainWindow;
        /// <summary>
        /// One of the four mode buttons (Competitive, Private, Casual, Custom). In every layout
        /// they share one x position and width and are stacked top to bottom as Competitive,
        /// Casual, Private, Custom, although they are created in a different order.
        /// </summary>
        public Button CompetitiveButton;
        public Button PrivateButton;
        public Button CasualButton;
        public Button CustomButton;
        /// <summary>
        /// The three '?' buttons sit to the right of the Competitive, Private and Casual rows, at
        /// the same y and height as those rows; Custom has no matching '?' button. Unlike the mode
        /// buttons, they are given no text key.
        /// </summary>
        public Button CompetitiveInfoButton;
        public Button PrivateInfoButton;
        public Button CasualInfoButton;
        /// <summary>
        /// Panel behind the subscription controls and the only control added with AddPushButton. In
        /// every layout its rectangle encloses the subscription label and the four subscription
        /// buttons.
        /// </summary>
        public PushButton SubscriptionFrame;
        /// <summary>
        /// Added as ButtonKind.Space with the NONE texture, unlike the Word buttons around it. Its
        /// starting text says the subscription is not set up, and nothing in this class changes
        /// that text later.
        /// </summary>
        public Button SubscriptionInfoLabel;
        /// <summary>
        /// Refresh and Help are created with empty text and draw a standard overlay icon instead of
        /// a word.
        /// </summary>
        public Button SubscriptionRefreshButton;
        /// <summary>
        /// Manage and Action carry literal words and no text key in any layout.
        /// </summary>
        public Button SubscriptionManageButton;
        public Button SubscriptionHelpButton;
        public Button SubscriptionActionButton;
        /// <summary>
        /// Back button. Only the two phone layouts call MarkAsBack on it, and only the desktop
        /// layout makes it square.
        /// </summary>
        public Button BackButton;

        /// <summary>
        /// Builds the menu through the manager-aware base constructor, then runs the same setup
        /// steps as the host-only constructor below.
        /// </summary>
        public NetworkSelectMenu(WindowManager manager, ScreenHost host) : base(manager, host)
        {
            // Profile is cleared here because OnLoad resets only the collection, window and
            // control fields.
            Profile = null;
            // Every control field starts null before any binding or building happens.
            OnLoad();
            // A null host skips BindContext, which would otherwise dereference it.
            if (host != null)
            {
                // Inside this class the call binds to the 'new' BindContext, so window and Profile
                // are both refreshed here.
                BindContext(host);
            }
            // After a successful BindContext this repeats the same assignment. It only makes a
            // difference when host was null and the inherited window field is already set.
            if (window != null)
            {
                Profile = window.Profile;
            }
        }

        /// <summary>
        /// Host-only variant. Apart from the base call, its steps and their order match the
        /// constructor above.
        /// </summary>
        public NetworkSelectMenu(ScreenHost host) : base(host)
        {
            Profile = null;
            // Controls are cleared before binding, the same order as the other constructor.
            OnLoad();
            if (host != null)
            {
                BindContext(host);
            }
            if (window != null)
            {
                // As in the other constructor, this matters only when no host was bound and window
                // is already set.
                Profile = window.Profile;
            }
        }

        /// <summary>
        /// This hides the base BindContext with 'new', so only calls made through a
        /// NetworkSelectMenu reference also refresh window and Profile. LogCondition only records
        /// the check and does not stop the method. A null host will therefore fail at
        /// host.GetWindow(), and a host with no window leaves Profile null.
        /// </summary>
        public new void BindContext(ScreenHost host)
        {
            // The && short-circuits, so this line never calls GetWindow on a null host; the null
            // failure happens two lines further down instead.
            Log2.LogCondition((host != null && host.GetWindow() != null), "");
            // Base binding runs first. The window field is then assigned directly from the host,
            // whatever the base call did with it.
            base.BindContext(host);
            window = host.GetWindow();
            // Profile always follows window. Binding to a host that has no window clears a Profile
            // that was set earlier.
            Profile = window != null ? window.Profile : null;
        }

        /// <summary>
        /// Binds to the host and asks it to show the given screen with this menu, returning the
        /// host's answer. A null host passes the logged check and then fails inside BindContext, so
        /// ShowScreen is never reached.
        /// </summary>
        public bool Open(ScreenHost host, ScreenId screen)
        {
            Log2.LogCondition((host != null), "");
            // Binding first means ShowScreen sees this menu with window and Profile already taken
            // from the same host.
            BindContext(host);
            return host.ShowScreen(screen, this);
        }

        /// <summary>
        /// Data pushed to the menu is ignored.
        /// </summary>
        public override void OnData(object data)
        {
            return;
        }

        /// <summary>
        /// Nothing is redrawn by this override.
        /// </summary>
        public override void OnRedraw()
        {
            return;
        }
        /// <summary>
        /// Input events are dropped without being inspected.
        /// </summary>
        public override void OnEvent(InputEvent inputEvent)
        {
            return;
        }

        /// <summary>
        /// Returns false for every button and snapshot; no control on this screen has a handler in
        /// this class.
        /// </summary>
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            return false;
        }

        /// <summary>
        /// Builds the selection collection on the manager's default desktop and reports whether a
        /// collection came back. True does not guarantee a window: CreateSelectCollection ignores
        /// what the layout builder returns, so a failed AddWindow still yields true here.
        /// </summary>
        public override bool OnHostReady(WindowManager manager)
        {
            if (manager == null)
            {
                // A null manager is logged and reported as false before anything is built.
                Log2.LogStep("No mwin");
                return false;
            }
            // GetDefaultDesktop may return null. CreateSelectCollection then asks the manager
            // again, and if that also returns null it returns null, which makes this method return
            // false.
            if (CreateSelectCollection(manager, manager.GetDefaultDesktop()) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a collection named "MpSelect" and fills it with the window for the manager's
        /// current layout. A non-null collections argument is used in place of the manager's
        /// default desktop. Returns the collection, also stored in CurrentCollection, or null when
        /// the manager, the desktop or the new collection is missing.
        /// </summary>
        public WindowWorkspace CreateSelectCollection(WindowManager manager, PopupCollectionManager collections)
        {
            // Cleared first so every early return leaves CurrentCollection null rather than
            // holding a collection from an earlier call.
            CurrentCollection = null;
            if (manager == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }
            PopupCollectionManager collectionManager;
            // A caller-supplied collection manager wins; only a null one falls back to the default
            // desktop.
            if (collections != null)
            {
                collectionManager = collections;
            }
            else
            {
                // This is the only place where the default desktop is looked up when the caller
                // passes none, and a null result ends the method.
                collectionManager = manager.GetDefaultDesktop();
                if (collectionManager == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            // The name is fixed, so a second call asks the same collection manager for another
            // "MpSelect". How a repeated name is handled is decided by AddCollection.
            WindowWorkspace collection = collectionManager.AddCollection("MpSelect");
            if (collection != null)
            {
                // Records whether a layout-specific builder ran, so the desktop fallback below
                // fires only when no layout matched.
                bool handled = false;
                // The collection takes the manager's layout first, and each builder then sets its
                // own layout again. The two values differ only on the fallback path.
                collection.SetLayout(manager.GetLayout());
                // The layout checks are separate ifs rather than else-ifs. Each compares a fresh
                // GetLayout() result with a different value, so only one matches while the manager
                // keeps reporting the same layout.
                if (manager.GetLayout() == DisplayProfile.Layout.Desktop)
                {
                    CreateDesktopWindow(collection);
                    handled = true;
                }
                if (manager.GetLayout() == DisplayProfile.Layout.PhonePortrait)
                {
                    CreatePhonePortraitWindow(collection);
                    handled = true;
                }
                if (manager.GetLayout() == DisplayProfile.Layout.PhoneLandscape)
                {
                    CreatePhoneLandscapeWindow(collection);
                    handled = true;
                }
                if (manager.GetLayout() == DisplayProfile.Layout.TabletPortrait)
                {
                    CreateTabletPortraitWindow(collection);
                    handled = true;
                }
                if (manager.GetLayout() == DisplayProfile.Layout.TabletLandscape)
                {
                    CreateTabletLandscapeWindow(collection);
                    handled = true;
                }
                // Fallback for a layout outside the five listed. For example, an unlisted layout
                // is first set on the collection, then CreateDesktopWindow resets the collection
                // to Desktop and builds the desktop window.
                if (!handled)
                {
                    // The builder's returned window is not checked. A failed AddWindow still leads
                    // to the collection being stored and returned below, with MainWindow left
                    // null.
                    CreateDesktopWindow(collection);
                    handled = true;
                }
            }
            else
            {
                // CurrentCollection is still null from the start of the method.
                Log2.LogStep("Could not create collection 'MpSelect'");
                return null;
            }
            // Set only after a builder has run on the collection, so a non-null CurrentCollection
            // has always gone through one of the five builders.
            CurrentCollection = collection;
            return collection;
        }

        /// <summary>
        /// Adds this menu's controls for the given layout to an existing window, without creating a
        /// window or a collection. All fourteen control fields are repointed at the new buttons.
        /// Returns false only for a null window; for any other input it returns true even if some
        /// buttons failed, because the Add*Buttons result is not used.
        /// </summary>
        public bool ApplyLayout(DisplayProfile.Layout layout, Window targetWindow)
        {
            if (targetWindow == null)
            {
                // The note is logged with no message and no control field is touched, so the
                // fields keep whatever they held before.
                Log2.LogNoteF(null);
                return false;
            }
            // Same matching scheme as CreateSelectCollection: independent checks against one
            // layout value, plus a desktop fallback.
            bool handled = false;
            if (layout == DisplayProfile.Layout.Desktop)
            {
                AddDesktopButtons(targetWindow);
                handled = true;
            }
            if (layout == DisplayProfile.Layout.PhonePortrait)
            {
                AddPhonePortraitButtons(targetWindow);
                handled = true;
            }
            if (layout == DisplayProfile.Layout.PhoneLandscape)
            {
                AddPhoneLandscapeButtons(targetWindow);
                handled = true;
            }
            if (layout == DisplayProfile.Layout.TabletPortrait)
            {
                AddTabletPortraitButtons(targetWindow);
                handled = true;
            }
            if (layout == DisplayProfile.Layout.TabletLandscape)
            {
                AddTabletLandscapeButtons(targetWindow);
                handled = true;
            }
            // Layouts outside the five listed receive the desktop buttons.
            if (!handled)
            {
                AddDesktopButtons(targetWindow);
                handled = true;
            }
            // Always true at this point, because the fallback sets handled whenever nothing else
            // did.
            return handled;
        }

        /// <summary>
        /// Adds the desktop "MainWin" window to collection, styles it, fills it with the desktop
        /// buttons and makes this menu its controller. Returns the window, also stored in
        /// MainWindow, or null if AddWindow failed. Neither collection nor Profile is null-checked,
        /// and either fails on first use if null.
        /// </summary>
        public Window CreateDesktopWindow(WindowWorkspace collection)
        {
            // Cleared first so a failed AddWindow leaves MainWindow null.
            MainWindow = null;
            // Y 30 plus Height 450 ends at 480, with Width 640 starting at X 0. The other four
            // builders keep the 640 width and also end at 480 (50 + 430, 55 + 425, 35 + 445, 40 +
            // 440), trading top offset for height. Title, back label and subtitle each get literal
            // text and a text key.
            Window.WindowOptions options = new Window.WindowOptions
            {
                Frame = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 30f,
                Width = 640f,
                Height = 450f,
                Anchor = Window.WindowAnchor.Default,
                HasTitle = true,
                HasBorder = true,
                HasBackground = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BorderTexture = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                FooterTexture = "MWIN_TEXBUT_NONE",
                Font = "Main",
                Title = "Select Network Game Type",
                BackText = "Back",
                SubtitleText = "Subscription",
                TitleKey = "NetworkSelect_Title",
                BackKey = "Common_ButtonGoBack",
                SubtitleKey = "Subscription_Title"
            };
            // Sets Desktop even when the manager reported some other layout; this is how the
            // fallback path in CreateSelectCollection ends up marked as Desktop.
            collection.SetLayout(DisplayProfile.Layout.Desktop);
            // All five builders use the name "MainWin", so two builders run on one collection
            // would both ask for that name.
            MainWindow = collection.AddWindow("MainWin", options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            // White with alpha 0.8, the same colour the controls use for their text; only the Back
            // text is dimmer, at 0.7.
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0f, 0f);
            // A failed button build is only logged. The window is still kept, outlined if enabled
            // and returned, with the failed controls left as null fields.
            if (!AddDesktopButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Profile is read without a check, so a menu whose host had no window fails here.
            // Desktop passes true for both outline flags, while the other four layouts pass false
            // as the second flag.
            if (Profile.Options.ShowOutlines)
            {
                MainWindow.SetOutline(true, true);
            }
            // The controller is assigned last, after every button has been attempted.
            MainWindow.SetController(this);
            return MainWindow;
        }

        /// <summary>
        /// Creates the fourteen desktop controls on targetWindow and stores each in its field. A
        /// failed add leaves that field null and makes the result false, but the remaining controls
        /// are still attempted, so a partial set is possible. Returns true only when all fourteen
        /// were created.
        /// </summary>
        public bool AddDesktopButtons(Window targetWindow)
        {
            // Every field is nulled before the window check, so even a null targetWindow leaves no
            // references from an earlier build.
            CompetitiveButton = null;
            PrivateButton = null;
            CasualButton = null;
            CustomButton = null;
            CompetitiveInfoButton = null;
            PrivateInfoButton = null;
            CasualInfoButton = null;
            SubscriptionFrame = null;
            SubscriptionInfoLabel = null;
            SubscriptionRefreshButton = null;
            SubscriptionManageButton = null;
            SubscriptionHelpButton = null;
            SubscriptionActionButton = null;
            BackButton = null;
            if (targetWindow == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            // Starts true and is only ever cleared, collecting the outcome of all fourteen adds.
            bool ok = true;
            // Taking the four numbers as x, y, width and height, the mode buttons sit at x 240
            // with width 160, so their centre is 320, half of the 640-wide window. Rows are 50
            // apart (95, 145, 195, 245), with height 35 each.
            CompetitiveButton = targetWindow.GetButtons().AddButton("Competitive", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Competitive", 240f, 95f, 160f, 35f);
            if (CompetitiveButton != null)
            {
                CompetitiveButton.SetFont("Main");
                CompetitiveButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveButton.SetTextScale(1f, 1f);
                CompetitiveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                // The text key is set after the literal text given to AddButton. The three '?'
                // buttons below get no key.
                CompetitiveButton.SetTextKey("NetworkSelect_Competitive");
            }
            else
            {
                ok = false;
            }
            // Created second but placed at y 195, below Casual at 145, so the on-screen order
            // differs from the creation order.
            PrivateButton = targetWindow.GetButtons().AddButton("Private", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Private", 240f, 195f, 160f, 35f);
            if (PrivateButton != null)
            {
                PrivateButton.SetFont("Main");
                PrivateButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateButton.SetTextScale(1f, 1f);
                PrivateButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                PrivateButton.SetTextKey("NetworkSelect_Private");
            }
            else
            {
                ok = false;
            }
            // y 145 puts Casual in the second row, directly under Competitive.
            CasualButton = targetWindow.GetButtons().AddButton("Casual", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Casual", 240f, 145f, 160f, 35f);
            if (CasualButton != null)
            {
                CasualButton.SetFont("Main");
                CasualButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualButton.SetTextScale(1f, 1f);
                CasualButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CasualButton.SetTextKey("NetworkSelect_Casual");
            }
            else
            {
                ok = false;
            }
            // Custom takes the fourth row at y 245 and has no '?' button beside it.
            CustomButton = targetWindow.GetButtons().AddButton("Custom", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Custom", 240f, 245f, 160f, 35f);
            if (CustomButton != null)
            {
                CustomButton.SetFont("Main");
                CustomButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CustomButton.SetTextScale(1f, 1f);
                CustomButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CustomButton.SetTextKey("NetworkSelect_Custom");
            }
            else
            {
                ok = false;
            }
            // x 415 leaves a 15 gap after the mode column, which ends at 240 + 160 = 400; width 25
            // ends the '?' column at 440.
            CompetitiveInfoButton = targetWindow.GetButtons().AddButton("CompetitiveInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 415f, 95f, 25f, 35f);
            if (CompetitiveInfoButton != null)
            {
                CompetitiveInfoButton.SetFont("Main");
                CompetitiveInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveInfoButton.SetTextScale(1f, 1f);
                CompetitiveInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Same '?' column as the others, aligned with the Private row at y 195.
            PrivateInfoButton = targetWindow.GetButtons().AddButton("PrivateInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 415f, 195f, 25f, 35f);
            if (PrivateInfoButton != null)
            {
                PrivateInfoButton.SetFont("Main");
                PrivateInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateInfoButton.SetTextScale(1f, 1f);
                PrivateInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Aligned with the Casual row at y 145.
            CasualInfoButton = targetWindow.GetButtons().AddButton("CasualInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 415f, 145f, 25f, 35f);
            if (CasualInfoButton != null)
            {
                CasualInfoButton.SetFont("Main");
                CasualInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualInfoButton.SetTextScale(1f, 1f);
                CasualInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Spans x 140 to 500 (centre 320) and y 365 to 445, enclosing the label and the button
            // row. Desktop and phone portrait leave the frame's text alignment at None, while the
            // other layouts centre it.
            SubscriptionFrame = targetWindow.GetButtons().AddPushButton("SubscriptionFrame", "MWIN_TEXBUT_DEFAULT", "Subscription", 140f, 365f, 360f, 80f);
            if (SubscriptionFrame != null)
            {
                SubscriptionFrame.SetFont("Main");
                SubscriptionFrame.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionFrame.SetTextScale(1f, 1f);
                SubscriptionFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                ok = false;
            }
            // Inset 5 on each side of the frame (145 to 495), at y 405, below the button row at
            // 372.
            SubscriptionInfoLabel = targetWindow.GetButtons().AddButton("SubscriptionInfo", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your subscription is not setup.", 145f, 405f, 350f, 25f);
            if (SubscriptionInfoLabel != null)
            {
                SubscriptionInfoLabel.SetFont("Main");
                SubscriptionInfoLabel.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionInfoLabel.SetTextScale(1f, 1f);
                SubscriptionInfoLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // The four subscription buttons share y 372 and height 18. Left to right they are
            // Action (276 to 361), Manage (369 to 439), Refresh (447 to 467) and Help (475 to
            // 495), 8 apart, with Help ending at the label's right edge.
            SubscriptionRefreshButton = targetWindow.GetButtons().AddButton("SubscriptionRefresh", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 447f, 372f, 20f, 18f);
            if (SubscriptionRefreshButton != null)
            {
                // The overlay is applied before the text settings. Help gets the Info overlay in
                // the same way.
                SubscriptionRefreshButton.SetStandardOverlay(Renderer.StdOverlay.Refresh);
                SubscriptionRefreshButton.SetFont("Main");
                SubscriptionRefreshButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionRefreshButton.SetTextScale(1f, 1f);
                SubscriptionRefreshButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Manage sits between Action and the two icon buttons. In this layout it gets neither
            // fit-text nor square.
            SubscriptionManageButton = targetWindow.GetButtons().AddButton("SubscriptionManage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Manage", 369f, 372f, 70f, 18f);
            if (SubscriptionManageButton != null)
            {
                SubscriptionManageButton.SetFont("Main");
                SubscriptionManageButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionManageButton.SetTextScale(1f, 1f);
                SubscriptionManageButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Help has the same 20 by 18 size as Refresh, which keeps the two icons a matching
            // pair at the right of the row.
            SubscriptionHelpButton = targetWindow.GetButtons().AddButton("SubscriptionHelp", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 475f, 372f, 20f, 18f);
            if (SubscriptionHelpButton != null)
            {
                SubscriptionHelpButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                SubscriptionHelpButton.SetFont("Main");
                SubscriptionHelpButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionHelpButton.SetTextScale(1f, 1f);
                SubscriptionHelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Action is the leftmost and widest button of the row (85) in this layout.
            SubscriptionActionButton = targetWindow.GetButtons().AddButton("SubscriptionAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Action", 276f, 372f, 85f, 18f);
            if (SubscriptionActionButton != null)
            {
                SubscriptionActionButton.SetFont("Main");
                SubscriptionActionButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionActionButton.SetTextScale(1f, 1f);
                SubscriptionActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Centred at 320 (290 + 60 / 2) and placed at y 300, between the Custom row ending at
            // 280 and the frame starting at 365.
            BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 290f, 300f, 60f, 20f);
            if (BackButton != null)
            {
                // Square and fit-text are set only on the desktop Back. The phone layouts call
                // MarkAsBack instead, and the tablet layouts do neither.
                BackButton.SetSquare(true);
                BackButton.SetFitText(true);
                BackButton.SetFont("Main");
                // The Back text is dimmer (alpha 0.7) and smaller (scale 0.9) than on every other
                // control.
                BackButton.SetTextColour(1f, 1f, 1f, 0.7f);
                BackButton.SetTextScale(0.9f, 0.9f);
                BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetTextKey("Common_ButtonGoBack");
            }
            else
            {
                ok = false;
            }
            // One log line covers any number of failed adds; callers see only false.
            if (!ok)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Phone-portrait counterpart of CreateDesktopWindow, with the same steps and failure
        /// handling. The window sits at Y 50 with height 430, uses the default footer texture
        /// instead of none, shows the shorter title "Select Game Type" with no title key, and draws
        /// outlines with the second flag false.
        /// </summary>
        public Window CreatePhonePortraitWindow(WindowWorkspace collection)
        {
            MainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions
            {
                Frame = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 50f,
                Width = 640f,
                Height = 430f,
                Anchor = Window.WindowAnchor.Default,
                HasTitle = true,
                HasBorder = true,
                HasBackground = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BorderTexture = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                FooterTexture = "MWIN_TEXBUT_DEFAULT",
                Font = "Main",
                Title = "Select Game Type",
                BackText = "Back",
                SubtitleText = "Subscription",
                TitleKey = null,
                BackKey = "Common_ButtonGoBack",
                SubtitleKey = "Subscription_Title"
            };
            // Phone portrait is set on the collection even when this builder is called directly.
            collection.SetLayout(DisplayProfile.Layout.PhonePortrait);
            MainWindow = collection.AddWindow("MainWin", options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0f, 0f);
            // As on desktop, failed controls are logged, and the window is still returned.
            if (!AddPhonePortraitButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Same unchecked Profile read as the desktop builder.
            if (Profile.Options.ShowOutlines)
            {
                MainWindow.SetOutline(true, false);
            }
            MainWindow.SetController(this);
            return MainWindow;
        }

        /// <summary>
        /// Phone-portrait controls, with larger touch targets (mode buttons 310 by 50, subscription
        /// row 45 tall). It fills the same fourteen fields and follows the same partial-failure
        /// rule as AddDesktopButtons.
        /// </summary>
        public bool AddPhonePortraitButtons(Window targetWindow)
        {
            CompetitiveButton = null;
            PrivateButton = null;
            CasualButton = null;
            CustomButton = null;
            CompetitiveInfoButton = null;
            PrivateInfoButton = null;
            CasualInfoButton = null;
            SubscriptionFrame = null;
            SubscriptionInfoLabel = null;
            SubscriptionRefreshButton = null;
            SubscriptionManageButton = null;
            SubscriptionHelpButton = null;
            SubscriptionActionButton = null;
            BackButton = null;
            if (targetWindow == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // 165 + 310 = 475, which centres the column on 320. Rows step by 65 (30, 95, 160,
            // 225), leaving a 15 gap between the 50-high buttons.
            CompetitiveButton = targetWindow.GetButtons().AddButton("Competitive", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Competitive", 165f, 30f, 310f, 50f);
            if (CompetitiveButton != null)
            {
                CompetitiveButton.SetFont("Main");
                CompetitiveButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveButton.SetTextScale(1f, 1f);
                CompetitiveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CompetitiveButton.SetTextKey("NetworkSelect_Competitive");
            }
            else
            {
                ok = false;
            }
            PrivateButton = targetWindow.GetButtons().AddButton("Private", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Private", 165f, 160f, 310f, 50f);
            if (PrivateButton != null)
            {
                PrivateButton.SetFont("Main");
                PrivateButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateButton.SetTextScale(1f, 1f);
                PrivateButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                PrivateButton.SetTextKey("NetworkSelect_Private");
            }
            else
            {
                ok = false;
            }
            CasualButton = targetWindow.GetButtons().AddButton("Casual", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Casual", 165f, 95f, 310f, 50f);
            if (CasualButton != null)
            {
                CasualButton.SetFont("Main");
                CasualButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualButton.SetTextScale(1f, 1f);
                CasualButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CasualButton.SetTextKey("NetworkSelect_Casual");
            }
            else
            {
                ok = false;
            }
            CustomButton = targetWindow.GetButtons().AddButton("Custom", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Custom", 165f, 225f, 310f, 50f);
            if (CustomButton != null)
            {
                CustomButton.SetFont("Main");
                CustomButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CustomButton.SetTextScale(1f, 1f);
                CustomButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CustomButton.SetTextKey("NetworkSelect_Custom");
            }
            else
            {
                ok = false;
            }
            // '?' buttons are 80 wide at x 500, 25 to the right of the mode column's end at 475.
            CompetitiveInfoButton = targetWindow.GetButtons().AddButton("CompetitiveInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 500f, 30f, 80f, 50f);
            if (CompetitiveInfoButton != null)
            {
                CompetitiveInfoButton.SetFont("Main");
                CompetitiveInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveInfoButton.SetTextScale(1f, 1f);
                CompetitiveInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            PrivateInfoButton = targetWindow.GetButtons().AddButton("PrivateInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 500f, 160f, 80f, 50f);
            if (PrivateInfoButton != null)
            {
                PrivateInfoButton.SetFont("Main");
                PrivateInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateInfoButton.SetTextScale(1f, 1f);
                PrivateInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            CasualInfoButton = targetWindow.GetButtons().AddButton("CasualInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 500f, 95f, 80f, 50f);
            if (CasualInfoButton != null)
            {
                CasualInfoButton.SetFont("Main");
                CasualInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualInfoButton.SetTextScale(1f, 1f);
                CasualInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // The frame nearly fills the width (5 to 630) and runs from y 295 to 430, a bottom
            // edge equal to the window's 430 height.
            SubscriptionFrame = targetWindow.GetButtons().AddPushButton("SubscriptionFrame", "MWIN_TEXBUT_DEFAULT", "Subscription", 5f, 295f, 625f, 135f);
            if (SubscriptionFrame != null)
            {
                SubscriptionFrame.SetFont("Main");
                SubscriptionFrame.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionFrame.SetTextScale(1f, 1f);
                SubscriptionFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                ok = false;
            }
            // Inset 5 inside the frame on both sides (10 to 625), at y 330, above the button row.
            SubscriptionInfoLabel = targetWindow.GetButtons().AddButton("SubscriptionInfo", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your subscription is not setup.", 10f, 330f, 615f, 25f);
            if (SubscriptionInfoLabel != null)
            {
                SubscriptionInfoLabel.SetFont("Main");
                SubscriptionInfoLabel.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionInfoLabel.SetTextScale(1f, 1f);
                SubscriptionInfoLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Row at y 370, height 45. Action (20 to 190) and Manage (200 to 370) sit on the left,
            // Refresh (480 to 540) and Help (555 to 615) on the right, leaving an empty middle.
            SubscriptionRefreshButton = targetWindow.GetButtons().AddButton("SubscriptionRefresh", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 480f, 370f, 60f, 45f);
            if (SubscriptionRefreshButton != null)
            {
                SubscriptionRefreshButton.SetStandardOverlay(Renderer.StdOverlay.Refresh);
                // In this layout the icon buttons are both square and fit-text, while Manage and
                // Action get fit-text only.
                SubscriptionRefreshButton.SetSquare(true);
                SubscriptionRefreshButton.SetFitText(true);
                SubscriptionRefreshButton.SetFont("Main");
                SubscriptionRefreshButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionRefreshButton.SetTextScale(1f, 1f);
                SubscriptionRefreshButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionManageButton = targetWindow.GetButtons().AddButton("SubscriptionManage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Manage", 200f, 370f, 170f, 45f);
            if (SubscriptionManageButton != null)
            {
                SubscriptionManageButton.SetFitText(true);
                SubscriptionManageButton.SetFont("Main");
                SubscriptionManageButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionManageButton.SetTextScale(1f, 1f);
                SubscriptionManageButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionHelpButton = targetWindow.GetButtons().AddButton("SubscriptionHelp", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 555f, 370f, 60f, 45f);
            if (SubscriptionHelpButton != null)
            {
                SubscriptionHelpButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                SubscriptionHelpButton.SetSquare(true);
                SubscriptionHelpButton.SetFitText(true);
                SubscriptionHelpButton.SetFont("Main");
                SubscriptionHelpButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionHelpButton.SetTextScale(1f, 1f);
                SubscriptionHelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionActionButton = targetWindow.GetButtons().AddButton("SubscriptionAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Action", 20f, 370f, 170f, 45f);
            if (SubscriptionActionButton != null)
            {
                SubscriptionActionButton.SetFitText(true);
                SubscriptionActionButton.SetFont("Main");
                SubscriptionActionButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionActionButton.SetTextScale(1f, 1f);
                SubscriptionActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Back sits at the left edge (x 15) at y 245, beside the Custom row rather than
            // centred below it, and ends at 290 just above the frame.
            BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 15f, 245f, 60f, 45f);
            if (BackButton != null)
            {
                BackButton.SetFont("Main");
                BackButton.SetTextColour(1f, 1f, 1f, 0.7f);
                BackButton.SetTextScale(0.9f, 0.9f);
                BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetTextKey("Common_ButtonGoBack");
                // Only the two phone layouts call MarkAsBack on the Back button.
                BackButton.MarkAsBack();
            }
            else
            {
                ok = false;
            }
            if (!ok)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Phone-landscape builder with the same steps and failure handling as the others. The
        /// window sits at Y 55 with height 425.
        /// </summary>
        public Window CreatePhoneLandscapeWindow(WindowWorkspace collection)
        {
            MainWindow = null;
            // Unlike phone portrait, this keeps the full title with its text key, while sharing
            // the default footer texture with it.
            Window.WindowOptions options = new Window.WindowOptions
            {
                Frame = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 55f,
                Width = 640f,
                Height = 425f,
                Anchor = Window.WindowAnchor.Default,
                HasTitle = true,
                HasBorder = true,
                HasBackground = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BorderTexture = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                FooterTexture = "MWIN_TEXBUT_DEFAULT",
                Font = "Main",
                Title = "Select Network Game Type",
                BackText = "Back",
                SubtitleText = "Subscription",
                TitleKey = "NetworkSelect_Title",
                BackKey = "Common_ButtonGoBack",
                SubtitleKey = "Subscription_Title"
            };
            collection.SetLayout(DisplayProfile.Layout.PhoneLandscape);
            MainWindow = collection.AddWindow("MainWin", options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0f, 0f);
            // Failures are only logged, as in the other builders.
            if (!AddPhoneLandscapeButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Unchecked Profile read, second outline flag false.
            if (Profile.Options.ShowOutlines)
            {
                MainWindow.SetOutline(true, false);
            }
            MainWindow.SetController(this);
            return MainWindow;
        }

        /// <summary>
        /// Phone-landscape controls. Every mode and '?' button uses fit-text, and the subscription
        /// frame text is centred rather than left at None.
        /// </summary>
        public bool AddPhoneLandscapeButtons(Window targetWindow)
        {
            CompetitiveButton = null;
            PrivateButton = null;
            CasualButton = null;
            CustomButton = null;
            CompetitiveInfoButton = null;
            PrivateInfoButton = null;
            CasualInfoButton = null;
            SubscriptionFrame = null;
            SubscriptionInfoLabel = null;
            SubscriptionRefreshButton = null;
            SubscriptionManageButton = null;
            SubscriptionHelpButton = null;
            SubscriptionActionButton = null;
            BackButton = null;
            if (targetWindow == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // 187.5 + 265 = 452.5, so the column is centred on 320. Rows step by 70 (15, 85, 155,
            // 225) for 50-high buttons, the widest spacing of the five layouts.
            CompetitiveButton = targetWindow.GetButtons().AddButton("Competitive", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Competitive", 187.5f, 15f, 265f, 50f);
            if (CompetitiveButton != null)
            {
                CompetitiveButton.SetFitText(true);
                CompetitiveButton.SetFont("Main");
                CompetitiveButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveButton.SetTextScale(1f, 1f);
                CompetitiveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CompetitiveButton.SetTextKey("NetworkSelect_Competitive");
            }
            else
            {
                ok = false;
            }
            PrivateButton = targetWindow.GetButtons().AddButton("Private", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Private", 187.5f, 155f, 265f, 50f);
            if (PrivateButton != null)
            {
                PrivateButton.SetFitText(true);
                PrivateButton.SetFont("Main");
                PrivateButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateButton.SetTextScale(1f, 1f);
                PrivateButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                PrivateButton.SetTextKey("NetworkSelect_Private");
            }
            else
            {
                ok = false;
            }
            CasualButton = targetWindow.GetButtons().AddButton("Casual", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Casual", 187.5f, 85f, 265f, 50f);
            if (CasualButton != null)
            {
                CasualButton.SetFitText(true);
                CasualButton.SetFont("Main");
                CasualButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualButton.SetTextScale(1f, 1f);
                CasualButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CasualButton.SetTextKey("NetworkSelect_Casual");
            }
            else
            {
                ok = false;
            }
            CustomButton = targetWindow.GetButtons().AddButton("Custom", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Custom", 187.5f, 225f, 265f, 50f);
            if (CustomButton != null)
            {
                CustomButton.SetFitText(true);
                CustomButton.SetFont("Main");
                CustomButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CustomButton.SetTextScale(1f, 1f);
                CustomButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CustomButton.SetTextKey("NetworkSelect_Custom");
            }
            else
            {
                ok = false;
            }
            // '?' column from 475 to 525, 22.5 to the right of the mode column's end.
            CompetitiveInfoButton = targetWindow.GetButtons().AddButton("CompetitiveInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 475f, 15f, 50f, 50f);
            if (CompetitiveInfoButton != null)
            {
                CompetitiveInfoButton.SetFitText(true);
                CompetitiveInfoButton.SetFont("Main");
                CompetitiveInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveInfoButton.SetTextScale(1f, 1f);
                CompetitiveInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            PrivateInfoButton = targetWindow.GetButtons().AddButton("PrivateInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 475f, 155f, 50f, 50f);
            if (PrivateInfoButton != null)
            {
                PrivateInfoButton.SetFitText(true);
                PrivateInfoButton.SetFont("Main");
                PrivateInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateInfoButton.SetTextScale(1f, 1f);
                PrivateInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            CasualInfoButton = targetWindow.GetButtons().AddButton("CasualInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 475f, 85f, 50f, 50f);
            if (CasualInfoButton != null)
            {
                CasualInfoButton.SetFitText(true);
                CasualInfoButton.SetFont("Main");
                CasualInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualInfoButton.SetTextScale(1f, 1f);
                CasualInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Frame from 10 to 630 and y 285 to 425; its bottom edge matches the 425 window
            // height.
            SubscriptionFrame = targetWindow.GetButtons().AddPushButton("SubscriptionFrame", "MWIN_TEXBUT_DEFAULT", "Subscription", 10f, 285f, 620f, 140f);
            if (SubscriptionFrame != null)
            {
                SubscriptionFrame.SetFont("Main");
                SubscriptionFrame.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionFrame.SetTextScale(1f, 1f);
                SubscriptionFrame.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Label from 20 to 620 at y 335, 30 high, the tallest subscription label of the five
            // layouts.
            SubscriptionInfoLabel = targetWindow.GetButtons().AddButton("SubscriptionInfo", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your subscription is not setup.", 20f, 335f, 600f, 30f);
            if (SubscriptionInfoLabel != null)
            {
                SubscriptionInfoLabel.SetFont("Main");
                SubscriptionInfoLabel.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionInfoLabel.SetTextScale(1f, 1f);
                SubscriptionInfoLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Row at y 375, height 40: Action 25 to 205, Manage 215 to 395, Refresh 485 to 545,
            // Help 555 to 615. The icon buttons are square but, unlike phone portrait, not
            // fit-text.
            SubscriptionRefreshButton = targetWindow.GetButtons().AddButton("SubscriptionRefresh", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 485f, 375f, 60f, 40f);
            if (SubscriptionRefreshButton != null)
            {
                SubscriptionRefreshButton.SetStandardOverlay(Renderer.StdOverlay.Refresh);
                SubscriptionRefreshButton.SetSquare(true);
                SubscriptionRefreshButton.SetFont("Main");
                SubscriptionRefreshButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionRefreshButton.SetTextScale(1f, 1f);
                SubscriptionRefreshButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionManageButton = targetWindow.GetButtons().AddButton("SubscriptionManage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Manage", 215f, 375f, 180f, 40f);
            if (SubscriptionManageButton != null)
            {
                SubscriptionManageButton.SetFont("Main");
                SubscriptionManageButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionManageButton.SetTextScale(1f, 1f);
                SubscriptionManageButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionHelpButton = targetWindow.GetButtons().AddButton("SubscriptionHelp", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 555f, 375f, 60f, 40f);
            if (SubscriptionHelpButton != null)
            {
                SubscriptionHelpButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                SubscriptionHelpButton.SetSquare(true);
                SubscriptionHelpButton.SetFont("Main");
                SubscriptionHelpButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionHelpButton.SetTextScale(1f, 1f);
                SubscriptionHelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionActionButton = targetWindow.GetButtons().AddButton("SubscriptionAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Action", 25f, 375f, 180f, 40f);
            if (SubscriptionActionButton != null)
            {
                SubscriptionActionButton.SetFont("Main");
                SubscriptionActionButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionActionButton.SetTextScale(1f, 1f);
                SubscriptionActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Back at x 15, y 230, beside the Custom row again, and marked with MarkAsBack as in
            // phone portrait.
            BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 15f, 230f, 60f, 45f);
            if (BackButton != null)
            {
                BackButton.SetFont("Main");
                BackButton.SetTextColour(1f, 1f, 1f, 0.7f);
                BackButton.SetTextScale(0.9f, 0.9f);
                BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetTextKey("Common_ButtonGoBack");
                BackButton.MarkAsBack();
            }
            else
            {
                ok = false;
            }
            if (!ok)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tablet-portrait builder. The window sits at Y 35 with height 445 and no footer texture,
        /// and outlines use the second flag false.
        /// </summary>
        public Window CreateTabletPortraitWindow(WindowWorkspace collection)
        {
            MainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions
            {
                Frame = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 35f,
                Width = 640f,
                Height = 445f,
                Anchor = Window.WindowAnchor.Default,
                HasTitle = true,
                HasBorder = true,
                HasBackground = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BorderTexture = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                FooterTexture = "MWIN_TEXBUT_NONE",
                Font = "Main",
                Title = "Select Network Game Type",
                BackText = "Back",
                SubtitleText = "Subscription",
                TitleKey = "NetworkSelect_Title",
                BackKey = "Common_ButtonGoBack",
                SubtitleKey = "Subscription_Title"
            };
            collection.SetLayout(DisplayProfile.Layout.TabletPortrait);
            MainWindow = collection.AddWindow("MainWin", options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0f, 0f);
            // Failures are only logged; the window is still returned.
            if (!AddTabletPortraitButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Unchecked Profile read, as in every builder.
            if (Profile.Options.ShowOutlines)
            {
                MainWindow.SetOutline(true, false);
            }
            MainWindow.SetController(this);
            return MainWindow;
        }

        /// <summary>
        /// Tablet-portrait controls, sized like the desktop ones in height (35) but with a wider
        /// centred column. The subscription buttons use fit-text, and Back is wide, centred and not
        /// marked with MarkAsBack.
        /// </summary>
        public bool AddTabletPortraitButtons(Window targetWindow)
        {
            CompetitiveButton = null;
            PrivateButton = null;
            CasualButton = null;
            CustomButton = null;
            CompetitiveInfoButton = null;
            PrivateInfoButton = null;
            CasualInfoButton = null;
            SubscriptionFrame = null;
            SubscriptionInfoLabel = null;
            SubscriptionRefreshButton = null;
            SubscriptionManageButton = null;
            SubscriptionHelpButton = null;
            SubscriptionActionButton = null;
            BackButton = null;
            if (targetWindow == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // 195 + 250 = 445, which centres the column on 320; rows step by 50 (85, 135, 185,
            // 235).
            CompetitiveButton = targetWindow.GetButtons().AddButton("Competitive", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Competitive", 195f, 85f, 250f, 35f);
            if (CompetitiveButton != null)
            {
                CompetitiveButton.SetFont("Main");
                CompetitiveButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveButton.SetTextScale(1f, 1f);
                CompetitiveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CompetitiveButton.SetTextKey("NetworkSelect_Competitive");
            }
            else
            {
                ok = false;
            }
            PrivateButton = targetWindow.GetButtons().AddButton("Private", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Private", 195f, 185f, 250f, 35f);
            if (PrivateButton != null)
            {
                PrivateButton.SetFont("Main");
                PrivateButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateButton.SetTextScale(1f, 1f);
                PrivateButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                PrivateButton.SetTextKey("NetworkSelect_Private");
            }
            else
            {
                ok = false;
            }
            CasualButton = targetWindow.GetButtons().AddButton("Casual", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Casual", 195f, 135f, 250f, 35f);
            if (CasualButton != null)
            {
                CasualButton.SetFont("Main");
                CasualButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualButton.SetTextScale(1f, 1f);
                CasualButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CasualButton.SetTextKey("NetworkSelect_Casual");
            }
            else
            {
                ok = false;
            }
            CustomButton = targetWindow.GetButtons().AddButton("Custom", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Custom", 195f, 235f, 250f, 35f);
            if (CustomButton != null)
            {
                CustomButton.SetFont("Main");
                CustomButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CustomButton.SetTextScale(1f, 1f);
                CustomButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CustomButton.SetTextKey("NetworkSelect_Custom");
            }
            else
            {
                ok = false;
            }
            // '?' column from 465 to 515, 20 to the right of the mode column's end at 445.
            CompetitiveInfoButton = targetWindow.GetButtons().AddButton("CompetitiveInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 465f, 85f, 50f, 35f);
            if (CompetitiveInfoButton != null)
            {
                CompetitiveInfoButton.SetFont("Main");
                CompetitiveInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveInfoButton.SetTextScale(1f, 1f);
                CompetitiveInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            PrivateInfoButton = targetWindow.GetButtons().AddButton("PrivateInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 465f, 185f, 50f, 35f);
            if (PrivateInfoButton != null)
            {
                PrivateInfoButton.SetFont("Main");
                PrivateInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateInfoButton.SetTextScale(1f, 1f);
                PrivateInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            CasualInfoButton = targetWindow.GetButtons().AddButton("CasualInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 465f, 135f, 50f, 35f);
            if (CasualInfoButton != null)
            {
                CasualInfoButton.SetFont("Main");
                CasualInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualInfoButton.SetTextScale(1f, 1f);
                CasualInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Frame from 15 to 625 and y 350 to 445, ending at the window's 445 height.
            SubscriptionFrame = targetWindow.GetButtons().AddPushButton("SubscriptionFrame", "MWIN_TEXBUT_DEFAULT", "Subscription", 15f, 350f, 610f, 95f);
            if (SubscriptionFrame != null)
            {
                SubscriptionFrame.SetFont("Main");
                SubscriptionFrame.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionFrame.SetTextScale(1f, 1f);
                SubscriptionFrame.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // 17.5 + 605 = 622.5, so the label is centred on 320, as the frame is ((15 + 625) /
            // 2).
            SubscriptionInfoLabel = targetWindow.GetButtons().AddButton("SubscriptionInfo", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your subscription is not setup.", 17.5f, 380f, 605f, 20f);
            if (SubscriptionInfoLabel != null)
            {
                SubscriptionInfoLabel.SetFont("Main");
                SubscriptionInfoLabel.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionInfoLabel.SetTextScale(1f, 1f);
                SubscriptionInfoLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Row at y 405, height 30: Action 30 to 145, Manage 160 to 275, Refresh 475 to 535,
            // Help 550 to 610. All four use fit-text, and none are square.
            SubscriptionRefreshButton = targetWindow.GetButtons().AddButton("SubscriptionRefresh", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 475f, 405f, 60f, 30f);
            if (SubscriptionRefreshButton != null)
            {
                SubscriptionRefreshButton.SetStandardOverlay(Renderer.StdOverlay.Refresh);
                SubscriptionRefreshButton.SetFitText(true);
                SubscriptionRefreshButton.SetFont("Main");
                SubscriptionRefreshButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionRefreshButton.SetTextScale(1f, 1f);
                SubscriptionRefreshButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionManageButton = targetWindow.GetButtons().AddButton("SubscriptionManage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Manage", 160f, 405f, 115f, 30f);
            if (SubscriptionManageButton != null)
            {
                SubscriptionManageButton.SetFitText(true);
                SubscriptionManageButton.SetFont("Main");
                SubscriptionManageButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionManageButton.SetTextScale(1f, 1f);
                SubscriptionManageButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionHelpButton = targetWindow.GetButtons().AddButton("SubscriptionHelp", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 550f, 405f, 60f, 30f);
            if (SubscriptionHelpButton != null)
            {
                SubscriptionHelpButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                SubscriptionHelpButton.SetFitText(true);
                SubscriptionHelpButton.SetFont("Main");
                SubscriptionHelpButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionHelpButton.SetTextScale(1f, 1f);
                SubscriptionHelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionActionButton = targetWindow.GetButtons().AddButton("SubscriptionAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Action", 30f, 405f, 115f, 30f);
            if (SubscriptionActionButton != null)
            {
                SubscriptionActionButton.SetFitText(true);
                SubscriptionActionButton.SetFont("Main");
                SubscriptionActionButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionActionButton.SetTextScale(1f, 1f);
                SubscriptionActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // 251.25 + 137.5 / 2 = 320, so Back is centred, at y 295, below the Custom row that
            // ends at 270.
            BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 251.25f, 295f, 137.5f, 30f);
            if (BackButton != null)
            {
                BackButton.SetFont("Main");
                BackButton.SetTextColour(1f, 1f, 1f, 0.7f);
                BackButton.SetTextScale(0.9f, 0.9f);
                BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetTextKey("Common_ButtonGoBack");
            }
            else
            {
                ok = false;
            }
            if (!ok)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tablet-landscape builder. The window sits at Y 40 with height 440 and no footer texture,
        /// with the same failure handling as the others.
        /// </summary>
        public Window CreateTabletLandscapeWindow(WindowWorkspace collection)
        {
            MainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions
            {
                Frame = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 40f,
                Width = 640f,
                Height = 440f,
                Anchor = Window.WindowAnchor.Default,
                HasTitle = true,
                HasBorder = true,
                HasBackground = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BorderTexture = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_DEFAULT",
                FooterTexture = "MWIN_TEXBUT_NONE",
                Font = "Main",
                Title = "Select Network Game Type",
                BackText = "Back",
                SubtitleText = "Subscription",
                TitleKey = "NetworkSelect_Title",
                BackKey = "Common_ButtonGoBack",
                SubtitleKey = "Subscription_Title"
            };
            collection.SetLayout(DisplayProfile.Layout.TabletLandscape);
            MainWindow = collection.AddWindow("MainWin", options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.SetColour(1f, 1f, 1f, 0.8f);
            MainWindow.SetTextScale(1f, 1f);
            MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0f, 0f);
            // Failed controls are logged, and the window is kept.
            if (!AddTabletLandscapeButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Unchecked Profile read, second outline flag false.
            if (Profile.Options.ShowOutlines)
            {
                MainWindow.SetOutline(true, false);
            }
            MainWindow.SetController(this);
            return MainWindow;
        }

        /// <summary>
        /// Tablet-landscape controls: a narrow centred column with fit-text on the mode and '?'
        /// buttons, subscription buttons with neither fit-text nor square, and a centred Back
        /// without MarkAsBack.
        /// </summary>
        public bool AddTabletLandscapeButtons(Window targetWindow)
        {
            CompetitiveButton = null;
            PrivateButton = null;
            CasualButton = null;
            CustomButton = null;
            CompetitiveInfoButton = null;
            PrivateInfoButton = null;
            CasualInfoButton = null;
            SubscriptionFrame = null;
            SubscriptionInfoLabel = null;
            SubscriptionRefreshButton = null;
            SubscriptionManageButton = null;
            SubscriptionHelpButton = null;
            SubscriptionActionButton = null;
            BackButton = null;
            if (targetWindow == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool ok = true;
            // 210 + 220 = 430, centred on 320; rows at 70, 120, 170 and 220, 50 apart.
            CompetitiveButton = targetWindow.GetButtons().AddButton("Competitive", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Competitive", 210f, 70f, 220f, 35f);
            if (CompetitiveButton != null)
            {
                CompetitiveButton.SetFitText(true);
                CompetitiveButton.SetFont("Main");
                CompetitiveButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveButton.SetTextScale(1f, 1f);
                CompetitiveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CompetitiveButton.SetTextKey("NetworkSelect_Competitive");
            }
            else
            {
                ok = false;
            }
            PrivateButton = targetWindow.GetButtons().AddButton("Private", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Private", 210f, 170f, 220f, 35f);
            if (PrivateButton != null)
            {
                PrivateButton.SetFitText(true);
                PrivateButton.SetFont("Main");
                PrivateButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateButton.SetTextScale(1f, 1f);
                PrivateButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                PrivateButton.SetTextKey("NetworkSelect_Private");
            }
            else
            {
                ok = false;
            }
            CasualButton = targetWindow.GetButtons().AddButton("Casual", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Casual", 210f, 120f, 220f, 35f);
            if (CasualButton != null)
            {
                CasualButton.SetFitText(true);
                CasualButton.SetFont("Main");
                CasualButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualButton.SetTextScale(1f, 1f);
                CasualButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CasualButton.SetTextKey("NetworkSelect_Casual");
            }
            else
            {
                ok = false;
            }
            CustomButton = targetWindow.GetButtons().AddButton("Custom", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Custom", 210f, 220f, 220f, 35f);
            if (CustomButton != null)
            {
                CustomButton.SetFitText(true);
                CustomButton.SetFont("Main");
                CustomButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CustomButton.SetTextScale(1f, 1f);
                CustomButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                CustomButton.SetTextKey("NetworkSelect_Custom");
            }
            else
            {
                ok = false;
            }
            // '?' column from 450 to 480, the narrowest of the five layouts.
            CompetitiveInfoButton = targetWindow.GetButtons().AddButton("CompetitiveInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 450f, 70f, 30f, 35f);
            if (CompetitiveInfoButton != null)
            {
                CompetitiveInfoButton.SetFitText(true);
                CompetitiveInfoButton.SetFont("Main");
                CompetitiveInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CompetitiveInfoButton.SetTextScale(1f, 1f);
                CompetitiveInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            PrivateInfoButton = targetWindow.GetButtons().AddButton("PrivateInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 450f, 170f, 30f, 35f);
            if (PrivateInfoButton != null)
            {
                PrivateInfoButton.SetFitText(true);
                PrivateInfoButton.SetFont("Main");
                PrivateInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PrivateInfoButton.SetTextScale(1f, 1f);
                PrivateInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            CasualInfoButton = targetWindow.GetButtons().AddButton("CasualInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 450f, 120f, 30f, 35f);
            if (CasualInfoButton != null)
            {
                CasualInfoButton.SetFitText(true);
                CasualInfoButton.SetFont("Main");
                CasualInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                CasualInfoButton.SetTextScale(1f, 1f);
                CasualInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // 52.5 + 535 = 587.5, centred on 320; it runs from y 310 to 430, 10 short of the 440
            // window height.
            SubscriptionFrame = targetWindow.GetButtons().AddPushButton("SubscriptionFrame", "MWIN_TEXBUT_DEFAULT", "Subscription", 52.5f, 310f, 535f, 120f);
            if (SubscriptionFrame != null)
            {
                SubscriptionFrame.SetFont("Main");
                SubscriptionFrame.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionFrame.SetTextScale(1f, 1f);
                SubscriptionFrame.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Inset 10 inside the frame on both sides (62.5 to 577.5), at y 345.
            SubscriptionInfoLabel = targetWindow.GetButtons().AddButton("SubscriptionInfo", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your subscription is not setup.", 62.5f, 345f, 515f, 20f);
            if (SubscriptionInfoLabel != null)
            {
                SubscriptionInfoLabel.SetFont("Main");
                SubscriptionInfoLabel.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionInfoLabel.SetTextScale(1f, 1f);
                SubscriptionInfoLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // Row at y 385, height 35: Action 65 to 175, Manage 185 to 295, Refresh 475 to 520,
            // Help 530 to 575.
            SubscriptionRefreshButton = targetWindow.GetButtons().AddButton("SubscriptionRefresh", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 475f, 385f, 45f, 35f);
            if (SubscriptionRefreshButton != null)
            {
                SubscriptionRefreshButton.SetStandardOverlay(Renderer.StdOverlay.Refresh);
                SubscriptionRefreshButton.SetFont("Main");
                SubscriptionRefreshButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionRefreshButton.SetTextScale(1f, 1f);
                SubscriptionRefreshButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionManageButton = targetWindow.GetButtons().AddButton("SubscriptionManage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Manage", 185f, 385f, 110f, 35f);
            if (SubscriptionManageButton != null)
            {
                SubscriptionManageButton.SetFont("Main");
                SubscriptionManageButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionManageButton.SetTextScale(1f, 1f);
                SubscriptionManageButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionHelpButton = targetWindow.GetButtons().AddButton("SubscriptionHelp", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 530f, 385f, 45f, 35f);
            if (SubscriptionHelpButton != null)
            {
                SubscriptionHelpButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                SubscriptionHelpButton.SetFont("Main");
                SubscriptionHelpButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionHelpButton.SetTextScale(1f, 1f);
                SubscriptionHelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            SubscriptionActionButton = targetWindow.GetButtons().AddButton("SubscriptionAction", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Action", 65f, 385f, 110f, 35f);
            if (SubscriptionActionButton != null)
            {
                SubscriptionActionButton.SetFont("Main");
                SubscriptionActionButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SubscriptionActionButton.SetTextScale(1f, 1f);
                SubscriptionActionButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }
            // 277.5 + 85 / 2 = 320; y 270 puts Back 15 below the Custom row, which ends at 255,
            // and 5 above the frame.
            BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 277.5f, 270f, 85f, 35f);
            if (BackButton != null)
            {
                BackButton.SetFont("Main");
                BackButton.SetTextColour(1f, 1f, 1f, 0.7f);
                BackButton.SetTextScale(0.9f, 0.9f);
                BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                BackButton.SetTextKey("Common_ButtonGoBack");
            }
            else
            {
                ok = false;
            }
            if (!ok)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the collection, the window and all fourteen control references to null without
        /// touching Profile. The constructors call it before binding, so no field refers to earlier
        /// controls afterwards. Nothing is removed from any window or collection; only the
        /// references are dropped.
        /// </summary>
        public override void OnLoad()
        {
            CurrentCollection = null;
            MainWindow = null;
            CompetitiveButton = null;
            PrivateButton = null;
            CasualButton = null;
            CustomButton = null;
            CompetitiveInfoButton = null;
            PrivateInfoButton = null;
            CasualInfoButton = null;
            SubscriptionFrame = null;
            SubscriptionInfoLabel = null;
            SubscriptionRefreshButton = null;
            SubscriptionManageButton = null;
            SubscriptionHelpButton = null;
            SubscriptionActionButton = null;
            BackButton = null;
        }
    }
}
