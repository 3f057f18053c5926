/*
 * Builds and holds the "Blocked Players" screen: a collection named "BlockedPlayers" with one
 * "Main" window, a list and Add and Remove buttons, laid out for desktop, phone or tablet in
 * portrait or landscape. OnHostReady calls CreateBlockedPlayersCollection, which adds the
 * collection to a desktop and sends the parent's layout to exactly one Build*Window method. That
 * method fills the window options, adds the window, then calls the matching Add*Controls method to
 * create the three controls. The public fields always refer to the most recently built collection,
 * window and controls. The input, redraw and command handlers do nothing.
 */
using Utilities;
using App.Core;
using App.Widgets;

namespace App.Menus
{
    /// <summary>
    /// Screen control whose public fields are replaced on every build, so code outside that reads
    /// them sees the last layout built or null after a failure.
    /// </summary>
    public class BlockedPlayersScreen : Control
    {
        #region Class-Defined Variables

        /// <summary>
        /// Taken from the bound window's Profile; stays null while no window is bound, and the
        /// phone builders read it without a check.
        /// </summary>
        public DisplayProfile Device;

        /// <summary>
        /// Set by CreateBlockedPlayersCollection on success and reset to null at the start of each
        /// call, so a failed build leaves it null.
        /// </summary>
        public WindowWorkspace PlayersCollection;
        /// <summary>
        /// Reset to null by every Build*Window method before AddWindow, and left null if AddWindow
        /// fails.
        /// </summary>
        public Window Window;
        /// <summary>
        /// Reset with AddButton and RemoveButton at the start of every Add*Controls call; after a
        /// partial failure, only the controls that were created are non-null.
        /// </summary>
        public ChatSource PlayersList;
        public Button AddButton;
        public Button RemoveButton;

        #endregion

        #region Methods

        /// <summary>
        /// Clears the fields, binds to the manager if one is given, then takes Device from
        /// whichever window is bound.
        /// </summary>
        public BlockedPlayersScreen(WindowManager iparentMWin, ScreenHost iWManager) : base(iparentMWin, iWManager)
        {
            // Device is cleared here because OnLoad resets only the five widget fields, not
            // Device.
            Device = null;

            // Runs before BindContext so the fields start at null before any binding.
            OnLoad();
            if (iWManager != null)
            {
                BindContext(iWManager);
            }

            // Covers the case of a null manager, where BindContext is skipped but the inherited
            // window may already have been set by the base constructor.
            if (window != null)
            {
                Device = window.Profile;
            }
        }
        /// <summary>
        /// Same sequence as the other constructor, for a screen created without a parent
        /// WindowManager.
        /// </summary>
        public BlockedPlayersScreen(ScreenHost iWManager) : base(iWManager)
        {
            Device = null;

            OnLoad();
            if (iWManager != null)
            {
                BindContext(iWManager);
            }

            if (window != null)
            {
                Device = window.Profile;
            }
        }

        /// <summary>
        /// Callers must pass a non-null manager, because the lines after the log call use it
        /// without checking. This sets both window and Device, and Device is what
        /// the phone layouts later read.
        /// </summary>
        public void BindContext(ScreenHost iWinMgr)
        {
            Log2.LogCondition(iWinMgr != null && iWinMgr.GetWindow() != null, "Bad or no winMgr");
            base.BindContext(iWinMgr);

            // Read after base.BindContext so that window and Device match what the manager returns
            // at this moment; with no window, Device becomes null.
            window = iWinMgr.GetWindow();
            Device = window != null ? window.Profile : null;
        }
        /// <summary>
        /// Binds first so window and Device are current, then passes this screen and the back-chat
        /// id to the manager's A call and returns that call's result unchanged.
        /// </summary>
        public bool ShowScreen(ScreenHost iWinMgr, ScreenId iBackChat)
        {
            Log2.LogCondition(iWinMgr != null, "Bad or no winMgr");
            BindContext(iWinMgr);
            return iWinMgr.A(iBackChat, this);
        }

        /// <summary>
        /// Incoming messages are ignored.
        /// </summary>
        public override void OnData(object message)
        {

        }
        /// <summary>
        /// Nothing is drawn here beyond what the window and its controls draw.
        /// </summary>
        public override void OnRedraw()
        {

        }
        /// <summary>
        /// Input events are ignored.
        /// </summary>
        public override void OnEvent(InputEvent synEvent)
        {

        }
        /// <summary>
        /// Returns false for every sender, so no button press, including Add and Remove, is
        /// reported as handled here.
        /// </summary>
        public override bool OnCommand(Button sender, Button.ButtonSnapshot evt)
        {
            return false;
        }

        /// <summary>
        /// Returns true when the collection was created. A window or control failure inside the
        /// builders is only logged and does not change the result.
        /// </summary>
        public override bool OnHostReady(WindowManager parentMWin)
        {
            if (parentMWin == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }

            // The parent's default desktop from N() is passed in; if it is null,
            // CreateBlockedPlayersCollection calls N() again and returns null after logging.
            WindowWorkspace collection = CreateBlockedPlayersCollection(parentMWin, parentMWin.N());
            if (collection == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null, with PlayersCollection left null, when there is no manager, no desktop or
        /// AddCollection fails. Otherwise it returns the collection even if its window could not be
        /// built.
        /// </summary>
        public WindowWorkspace CreateBlockedPlayersCollection(WindowManager parentMWin, PopupCollectionManager parentDesktop)
        {
            // Cleared first so that every early return leaves no stale collection.
            PlayersCollection = null;

            if (parentMWin == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }

            PopupCollectionManager desktop;

            // A caller-supplied desktop takes priority; the parent's default is used only when
            // none is supplied.
            if (parentDesktop != null)
            {
                desktop = parentDesktop;
            }
            else
            {
                desktop = parentMWin.N();

                if (desktop == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }

            // Create the collection
            WindowWorkspace collection = desktop.AddCollection("BlockedPlayers");
            if (collection != null)
            {
                bool bCreated = false;

                // The collection gets the parent's layout here, and each builder sets it again to
                // its own layout before adding the window.
                collection.SetLayout(parentMWin.b());

                // The five layout values are distinct, so at most one of these five branches runs.
                // For example, PhoneLandscape goes only to BuildPhoneLandscapeWindow, and bCreated
                // blocks the fallbacks below.
                if (parentMWin.b() == DisplayProfile.Layout.Desktop)
                {
                    BuildDesktopWindow(collection);
                    bCreated = true;
                }
                if (parentMWin.b() == DisplayProfile.Layout.PhonePortrait)
                {
                    BuildPhonePortraitWindow(collection);
                    bCreated = true;
                }
                if (parentMWin.b() == DisplayProfile.Layout.PhoneLandscape)
                {
                    BuildPhoneLandscapeWindow(collection);
                    bCreated = true;
                }
                if (parentMWin.b() == DisplayProfile.Layout.TabletPortrait)
                {
                    BuildTabletPortraitWindow(collection);
                    bCreated = true;
                }
                if (parentMWin.b() == DisplayProfile.Layout.TabletLandscape)
                {
                    BuildTabletLandscapeWindow(collection);
                    bCreated = true;
                }

                if (!bCreated && parentMWin.b() == DisplayProfile.Layout.TabletPortrait)
                {
                    BuildPhonePortraitWindow(collection);
                    bCreated = true;
                }
                if (!bCreated && parentMWin.b() == DisplayProfile.Layout.TabletLandscape)
                {
                    BuildPhoneLandscapeWindow(collection);
                    bCreated = true;
                }

                // Any layout value outside the five checked above gets the desktop window.
                if (!bCreated)
                {
                    BuildDesktopWindow(collection);
                    bCreated = true;
                }
            }
            else
            {
                Log2.LogStep("Could not create collection 'BlockedPlayers'");
                return null;
            }

            // Stored only on success, after one of the builders has run.
            PlayersCollection = collection;
            return collection;
        }
        /// <summary>
        /// Adds layout-specific controls to an existing window without creating a window or a
        /// collection. It returns false only for a null window; for a non-null window it returns
        /// true even when the chosen Add*Controls call reports failure.
        /// </summary>
        public bool ApplyLayoutControls(DisplayProfile.Layout inLayout, Window parentWin)
        {
            if (parentWin == null)
            {
                Log2.LogNoteF(null);
                return false;
            }

            bool bCreated = false;

            // Uses the same order of choices as CreateBlockedPlayersCollection, with unmatched
            // layouts falling back to the desktop controls.
            if (inLayout == DisplayProfile.Layout.Desktop)
            {
                AddDesktopControls(parentWin);
                bCreated = true;
            }
            if (inLayout == DisplayProfile.Layout.PhonePortrait)
            {
                AddPhonePortraitControls(parentWin);
                bCreated = true;
            }
            if (inLayout == DisplayProfile.Layout.PhoneLandscape)
            {
                AddPhoneLandscapeControls(parentWin);
                bCreated = true;
            }
            if (inLayout == DisplayProfile.Layout.TabletPortrait)
            {
                AddTabletPortraitControls(parentWin);
                bCreated = true;
            }
            if (inLayout == DisplayProfile.Layout.TabletLandscape)
            {
                AddTabletLandscapeControls(parentWin);
                bCreated = true;
            }

            if (!bCreated && inLayout == DisplayProfile.Layout.TabletPortrait)
            {
                AddPhonePortraitControls(parentWin);
                bCreated = true;
            }
            if (!bCreated && inLayout == DisplayProfile.Layout.TabletLandscape)
            {
                AddPhoneLandscapeControls(parentWin);
                bCreated = true;
            }

            if (!bCreated)
            {
                AddDesktopControls(parentWin);
                bCreated = true;
            }

            return bCreated;
        }

        /// <summary>
        /// Clears Window, fills the desktop options, sets the collection layout, adds the "Main"
        /// window, then adds the controls and finally passes this screen to the window. If adding
        /// controls fails, the failure is only logged and the window is still returned.
        /// </summary>
        public Window BuildDesktopWindow(WindowWorkspace parentCollection)
        {
            Window = null;

            // The string "Main" appears in BWt, as the window name given to AddWindow, and in each
            // control's a call.
            Window.WindowOptions options = new Window.WindowOptions();

            options.BWo = 102.5f;
            options.BWp = 275.0f;
            options.BWO = 180f;
            options.BWP = 280f;
            options.BWn = Window.WindowAnchor2.Standard;
            options.BWq = true;
            options.BWQ = Window.WindowAnchor.Plain;
            options.BWR = true;
            options.BWr = true;
            options.BWs = "MWIN_TEXBUT_DEFAULT";
            options.BWv = "MWIN_TEXBUT_DEFAULT";
            options.BWw = "MWIN_TEXBUT_DEFAULT";
            options.BWx = "Common_ButtonGoBack";
            options.BWt = "Main";
            options.BWS = "Blocked Players";
            options.BWT = "MWIN_TEXBUT_DEFAULT";
            options.BWV = "Back";
            options.BWW = "Info.";
            options.BWX = null;
            options.BWY = null;

            // Set before AddWindow so that the window is added under the desktop layout.
            parentCollection.SetLayout(DisplayProfile.Layout.Desktop);

            Window = parentCollection.AddWindow("Main", options);

            // Returns before any further window call, so a null Window is never dereferenced here.
            if (Window == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            Window.A(1.0f, 1.0f, 1.0f, 0.8f);
            Window.A(1.0f, 1.0f);
            Window.A(TextRenderer.HorizontalAlign.Centre);

            Window.B(0.0f, 0.0f);

            // Controls are added before the final A(this) call, so this screen is passed to a
            // window that already holds its list and buttons.
            if (!AddDesktopControls(Window))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            Window.A(this);

            return Window;
        }

        /// <summary>
        /// Clears the three control fields, then tries to create every control even if an earlier
        /// one fails. It logs once and returns false if any is missing, and the fields keep the
        /// controls that were created.
        /// </summary>
        public bool AddDesktopControls(Window parentWin)
        {
            PlayersList = null;
            AddButton = null;
            RemoveButton = null;

            if (parentWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool bSuccess = true;

            // The list is created with one string fewer than the buttons and no ButtonKind, and it
            // is cast to Button for two of its follow-up calls.
            PlayersList = parentWin.Bm().A("Players", "MWIN_TEXBUT_DEFAULT", 10.0f, 10.0f, 260.0f, 225.0f);
            if (PlayersList != null)
            {
                PlayersList.a("Main");
                PlayersList.B(1.0f, 1.0f, 1.0f, 0.8f);
                ((Button)PlayersList).b(1.0f, 1.0f);
                ((Button)PlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            // The numbers mirror the two buttons in the window: Add's 57.5 plus Remove's 152.5 and
            // 70 gives 280, the BWP value in BuildDesktopWindow. Changing one of these numbers
            // alone breaks that balance.
            AddButton = parentWin.Bm().A("Add", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 57.5f, 245.0f, 70.0f, 20.0f);
            if (AddButton != null)
            {
                AddButton.E(true);
                AddButton.a("Main");
                AddButton.B(1.0f, 1.0f, 1.0f, 0.8f);
                AddButton.b(1.0f, 1.0f);
                AddButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            RemoveButton = parentWin.Bm().A("Remove", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 152.5f, 245.0f, 70.0f, 20.0f);
            if (RemoveButton != null)
            {
                RemoveButton.E(true);
                RemoveButton.a("Main");
                RemoveButton.B(1.0f, 1.0f, 1.0f, 0.8f);
                RemoveButton.b(1.0f, 1.0f);
                RemoveButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            // A single log line covers any mix of failed controls.
            if (!bSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }


            return true;
        }

        /// <summary>
        /// Same sequence as the desktop builder with the phone-portrait options. It also sets BWx
        /// to "Common_ButtonGoBack", which the landscape and tablet builders leave null.
        /// </summary>
        public Window BuildPhonePortraitWindow(WindowWorkspace parentCollection)
        {
            Window = null;

            Window.WindowOptions options = new Window.WindowOptions();

            options.BWo = 50.0f;
            options.BWp = 460.0f;
            options.BWO = 0.0f;
            options.BWP = 640.0f;
            options.BWn = Window.WindowAnchor2.Standard;
            options.BWq = true;
            options.BWQ = Window.WindowAnchor.Plain;
            options.BWR = true;
            options.BWr = true;
            options.BWs = "MWIN_TEXBUT_DEFAULT";
            options.BWv = "MWIN_TEXBUT_DEFAULT";
            options.BWw = "MWIN_TEXBUT_DEFAULT";
            options.BWx = "Common_ButtonGoBack";
            options.BWt = "Main";
            options.BWS = "Blocked Players";
            options.BWT = "MWIN_TEXBUT_DEFAULT";
            options.BWV = "Back";
            options.BWW = "Info.";
            options.BWX = null;
            options.BWY = null;

            // Set before AddWindow, matching the layout whose options were just filled.
            parentCollection.SetLayout(DisplayProfile.Layout.PhonePortrait);

            Window = parentCollection.AddWindow("Main", options);

            if (Window == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            Window.A(1.0f, 1.0f, 1.0f, 0.8f);
            Window.A(1.0f, 1.0f);
            Window.A(TextRenderer.HorizontalAlign.Centre);

            Window.B(0.0f, 0.0f);

            if (!AddPhonePortraitControls(Window))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // Device must be non-null here. It is set only from a bound window, so this builder
            // needs a prior BindContext or constructor binding with a window; otherwise the read
            // throws NullReferenceException.
            if (Device.ScreenMetrics.IsDesktop)
            {
                Window.A(true, false);
            }

            Window.A(this);

            return Window;
        }

        /// <summary>
        /// Same create-all-then-report pattern as AddDesktopControls, with phone-portrait numbers
        /// and 0.7 and 0.9 in the follow-up calls instead of 0.8 and 1.0.
        /// </summary>
        public bool AddPhonePortraitControls(Window parentWin)
        {
            PlayersList = null;
            AddButton = null;
            RemoveButton = null;

            if (parentWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool bSuccess = true;

            PlayersList = parentWin.Bm().A("Players", "MWIN_TEXBUT_DEFAULT", 15.0f, 10.0f, 605.0f, 350.0f);
            if (PlayersList != null)
            {
                PlayersList.a("Main");
                PlayersList.B(1.0f, 1.0f, 1.0f, 0.7f);
                ((Button)PlayersList).b(0.9f, 0.9f);
                ((Button)PlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            // Mirrored like the desktop buttons: 153.75 plus 341.25 and 145 gives 640, the BWP
            // value in BuildPhonePortraitWindow.
            AddButton = parentWin.Bm().A("Add", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 153.75f, 375.0f, 145.0f, 45.0f);
            if (AddButton != null)
            {
                AddButton.E(true);
                AddButton.a("Main");
                AddButton.B(1.0f, 1.0f, 1.0f, 0.7f);
                AddButton.b(0.9f, 0.9f);
                AddButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            RemoveButton = parentWin.Bm().A("Remove", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 341.25f, 375.0f, 145.0f, 45.0f);
            if (RemoveButton != null)
            {
                RemoveButton.E(true);
                RemoveButton.a("Main");
                RemoveButton.B(1.0f, 1.0f, 1.0f, 0.7f);
                RemoveButton.b(0.9f, 0.9f);
                RemoveButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            if (!bSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }


            return true;
        }

        /// <summary>
        /// Phone-landscape counterpart of BuildPhonePortraitWindow; it differs in the options and
        /// in leaving BWx null.
        /// </summary>
        public Window BuildPhoneLandscapeWindow(WindowWorkspace parentCollection)
        {
            Window = null;

            Window.WindowOptions options = new Window.WindowOptions();

            options.BWo = 55.0f;
            options.BWp = 425.0f;
            options.BWO = 0.0f;
            options.BWP = 640.0f;
            options.BWn = Window.WindowAnchor2.Standard;
            options.BWq = true;
            options.BWQ = Window.WindowAnchor.Plain;
            options.BWR = true;
            options.BWr = true;
            options.BWs = "MWIN_TEXBUT_DEFAULT";
            options.BWv = "MWIN_TEXBUT_DEFAULT";
            options.BWw = "MWIN_TEXBUT_DEFAULT";
            options.BWx = null;
            options.BWt = "Main";
            options.BWS = "Blocked Players";
            options.BWT = "MWIN_TEXBUT_DEFAULT";
            options.BWV = "Back";
            options.BWW = "Info.";
            options.BWX = null;
            options.BWY = null;

            parentCollection.SetLayout(DisplayProfile.Layout.PhoneLandscape);

            Window = parentCollection.AddWindow("Main", options);

            if (Window == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            Window.A(1.0f, 1.0f, 1.0f, 0.8f);
            Window.A(1.0f, 1.0f);
            Window.A(TextRenderer.HorizontalAlign.Centre);

            Window.B(0.0f, 0.0f);

            if (!AddPhoneLandscapeControls(Window))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // Like the portrait builder, this reads Device without a check, so a window must
            // already be bound.
            if (Device.ScreenMetrics.IsDesktop)
            {
                Window.A(true, false);
            }

            Window.A(this);

            return Window;
        }

        /// <summary>
        /// Same pattern as the other Add*Controls methods with phone-landscape numbers.
        /// </summary>
        public bool AddPhoneLandscapeControls(Window parentWin)
        {
            PlayersList = null;
            AddButton = null;
            RemoveButton = null;

            if (parentWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool bSuccess = true;

            PlayersList = parentWin.Bm().A("Players", "MWIN_TEXBUT_DEFAULT", 10.0f, 10.0f, 615.0f, 340.0f);
            if (PlayersList != null)
            {
                PlayersList.a("Main");
                PlayersList.B(1.0f, 1.0f, 1.0f, 0.7f);
                ((Button)PlayersList).b(0.9f, 0.9f);
                ((Button)PlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            // 207.5 plus 332.5 and 100 gives 640, the BWP value in BuildPhoneLandscapeWindow.
            // These two buttons omit the E(true) call that the other four layouts make.
            AddButton = parentWin.Bm().A("Add", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 207.5f, 365.0f, 100.0f, 45.0f);
            if (AddButton != null)
            {
                AddButton.a("Main");
                AddButton.B(1.0f, 1.0f, 1.0f, 0.7f);
                AddButton.b(0.9f, 0.9f);
                AddButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            RemoveButton = parentWin.Bm().A("Remove", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 332.5f, 365.0f, 100.0f, 45.0f);
            if (RemoveButton != null)
            {
                RemoveButton.a("Main");
                RemoveButton.B(1.0f, 1.0f, 1.0f, 0.7f);
                RemoveButton.b(0.9f, 0.9f);
                RemoveButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            if (!bSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }


            return true;
        }

        /// <summary>
        /// Tablet-portrait builder; unlike the phone builders, it does not read Device, so it works
        /// with no profile bound.
        /// </summary>
        public Window BuildTabletPortraitWindow(WindowWorkspace parentCollection)
        {
            Window = null;

            Window.WindowOptions options = new Window.WindowOptions();

            options.BWo = 70.0f;
            options.BWp = 380.0f;
            options.BWO = 27.5f;
            options.BWP = 585.0f;
            options.BWn = Window.WindowAnchor2.Standard;
            options.BWq = true;
            options.BWQ = Window.WindowAnchor.Plain;
            options.BWR = true;
            options.BWr = true;
            options.BWs = "MWIN_TEXBUT_DEFAULT";
            options.BWv = "MWIN_TEXBUT_DEFAULT";
            options.BWw = "MWIN_TEXBUT_DEFAULT";
            options.BWx = null;
            options.BWt = "Main";
            options.BWS = "Blocked Players";
            options.BWT = "MWIN_TEXBUT_DEFAULT";
            options.BWV = "Back";
            options.BWW = "Info.";
            options.BWX = null;
            options.BWY = null;

            // Set before AddWindow so that the window is added under the tablet-portrait layout.
            parentCollection.SetLayout(DisplayProfile.Layout.TabletPortrait);

            Window = parentCollection.AddWindow("Main", options);

            if (Window == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            Window.A(1.0f, 1.0f, 1.0f, 0.8f);
            Window.A(1.0f, 1.0f);
            Window.A(TextRenderer.HorizontalAlign.Centre);

            Window.B(0.0f, 0.0f);

            if (!AddTabletPortraitControls(Window))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            Window.A(this);

            return Window;
        }

        /// <summary>
        /// Same pattern as the other Add*Controls methods with tablet-portrait numbers.
        /// </summary>
        public bool AddTabletPortraitControls(Window parentWin)
        {
            PlayersList = null;
            AddButton = null;
            RemoveButton = null;

            if (parentWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool bSuccess = true;

            PlayersList = parentWin.Bm().A("Players", "MWIN_TEXBUT_DEFAULT", 15.0f, 10.0f, 555.0f, 320.0f);
            if (PlayersList != null)
            {
                PlayersList.a("Main");
                PlayersList.B(1.0f, 1.0f, 1.0f, 0.7f);
                ((Button)PlayersList).b(0.9f, 0.9f);
                ((Button)PlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            // 152.5 plus 327.5 and 105 gives 585, the BWP value in BuildTabletPortraitWindow. Here
            // Add's third number is 110 against Remove's 105, so the two buttons are not the same
            // size.
            AddButton = parentWin.Bm().A("Add", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 152.5f, 340.0f, 110.0f, 30.0f);
            if (AddButton != null)
            {
                AddButton.E(true);
                AddButton.a("Main");
                AddButton.B(1.0f, 1.0f, 1.0f, 0.7f);
                AddButton.b(0.9f, 0.9f);
                AddButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            RemoveButton = parentWin.Bm().A("Remove", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 327.5f, 340.0f, 105.0f, 30.0f);
            if (RemoveButton != null)
            {
                RemoveButton.E(true);
                RemoveButton.a("Main");
                RemoveButton.B(1.0f, 1.0f, 1.0f, 0.7f);
                RemoveButton.b(0.9f, 0.9f);
                RemoveButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            if (!bSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }


            return true;
        }

        /// <summary>
        /// Tablet-landscape builder; like the tablet-portrait one, it never reads Device.
        /// </summary>
        public Window BuildTabletLandscapeWindow(WindowWorkspace parentCollection)
        {
            Window = null;

            Window.WindowOptions options = new Window.WindowOptions();

            options.BWo = 55.0f;
            options.BWp = 410.0f;
            options.BWO = 97.5f;
            options.BWP = 445.0f;
            options.BWn = Window.WindowAnchor2.Standard;
            options.BWq = true;
            options.BWQ = Window.WindowAnchor.Plain;
            options.BWR = true;
            options.BWr = true;
            options.BWs = "MWIN_TEXBUT_DEFAULT";
            options.BWv = "MWIN_TEXBUT_DEFAULT";
            options.BWw = "MWIN_TEXBUT_DEFAULT";
            options.BWx = null;
            options.BWt = "Main";
            options.BWS = "Blocked Players";
            options.BWT = "MWIN_TEXBUT_DEFAULT";
            options.BWV = "Back";
            options.BWW = "Info.";
            options.BWX = null;
            options.BWY = null;

            // Set before AddWindow so that the window is added under the tablet-landscape layout.
            parentCollection.SetLayout(DisplayProfile.Layout.TabletLandscape);

            Window = parentCollection.AddWindow("Main", options);

            if (Window == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            Window.A(1.0f, 1.0f, 1.0f, 0.8f);
            Window.A(1.0f, 1.0f);
            Window.A(TextRenderer.HorizontalAlign.Centre);

            Window.B(0.0f, 0.0f);

            if (!AddTabletLandscapeControls(Window))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            Window.A(this);

            return Window;
        }

        /// <summary>
        /// Same pattern as the other Add*Controls methods with tablet-landscape numbers.
        /// </summary>
        public bool AddTabletLandscapeControls(Window parentWin)
        {
            PlayersList = null;
            AddButton = null;
            RemoveButton = null;

            if (parentWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool bSuccess = true;

            PlayersList = parentWin.Bm().A("Players", "MWIN_TEXBUT_DEFAULT", 10.0f, 15.0f, 420.0f, 340.0f);
            if (PlayersList != null)
            {
                PlayersList.a("Main");
                PlayersList.B(1.0f, 1.0f, 1.0f, 0.7f);
                ((Button)PlayersList).b(0.9f, 0.9f);
                ((Button)PlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            // 115 plus 240 and 90 gives 445, the BWP value in BuildTabletLandscapeWindow.
            AddButton = parentWin.Bm().A("Add", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Add", 115.0f, 365.0f, 90.0f, 35.0f);
            if (AddButton != null)
            {
                AddButton.E(true);
                AddButton.a("Main");
                AddButton.B(1.0f, 1.0f, 1.0f, 0.7f);
                AddButton.b(0.9f, 0.9f);
                AddButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            RemoveButton = parentWin.Bm().A("Remove", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Remove", 240.0f, 365.0f, 90.0f, 35.0f);
            if (RemoveButton != null)
            {
                RemoveButton.E(true);
                RemoveButton.a("Main");
                RemoveButton.B(1.0f, 1.0f, 1.0f, 0.7f);
                RemoveButton.b(0.9f, 0.9f);
                RemoveButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else { bSuccess = false; }

            if (!bSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }


            return true;
        }

        /// <summary>
        /// Clears the collection, window and control references. Both constructors call it before
        /// binding; it leaves Device unchanged.
        /// </summary>
        public override void OnLoad()
        {
            PlayersCollection = null;
            Window = null;
            PlayersList = null;
            AddButton = null;
            RemoveButton = null;
        }
        #endregion
    }
}
