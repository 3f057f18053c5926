/*
 * Builds and holds the account profile screen: one window with a details panel, a rankings panel,
 * a recent-games panel and a set of action and back buttons, arranged differently for the Desktop,
 * PhonePortrait, PhoneLandscape, TabletPortrait and TabletLandscape layouts. A host is bound
 * through BindContext, which also captures ScreenInfo. OnHostReady or CreateLayout then creates
 * the "AccProfile" collection and picks one Build*Window method from the manager's layout value.
 * Each Build*Window creates "MainWin", fills it through the matching Add*Controls method, and
 * passes this control to the window. All five Add*Controls methods write the same fifteen control
 * fields, so those fields hold the controls of the most recent build or ApplyLayout call. OnData,
 * OnRedraw and OnEvent do nothing, and OnCommand returns false for every button.
 */
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus
{
    /// <summary>
    /// Screen control whose public fields give other code the workspace, the window and every
    /// control created for it. The fields start null, because OnLoad clears them in both
    /// constructors, and only the Build*Window and Add*Controls methods fill them. Any field may
    /// still be null after a build if the call that creates it returned null.
    /// </summary>
    public class AccountProfileWindow : Control
    {
        /// <summary>
        /// Display profile taken from the bound window's Profile. It stays null when the
        /// constructor gets a null host and the inherited window is also null, and BindContext sets
        /// it to null when the host's GetWindow() returns null.
        /// </summary>
        public DisplayProfile ScreenInfo;

        /// <summary>
        /// Workspace from the last CreateLayout call that got a collection. CreateLayout clears it
        /// on entry, so a call that returns null leaves it null and never leaves an older
        /// collection here.
        /// </summary>
        public WindowWorkspace ProfileLayout;
		/// <summary>
		/// Window named "MainWin" from the most recent Build*Window call. Each build sets it to
		/// null before AddWindow, so after a failed AddWindow it is null. ApplyLayout does not
		/// change it, even though it replaces the control fields.
		/// </summary>
		public Window MainWindow;
        /// <summary>
        /// First of fifteen control fields, ProfileBackground through BackButton. Every
        /// Add*Controls method sets all fifteen to null before creating anything, then assigns them
        /// in this same order. A field whose creation call returned null stays null, and the fields
        /// after it are still set.
        /// </summary>
        public PushButton ProfileBackground;
        public ChatSource InfoButton;
        public Button AvatarButton;
        public Button UpdateDetailsButton;
        public Button EditDetailsButton;
        public Button VerifyButton;
        public Button DisconnectButton;
        public Button DeleteButton;
        /// <summary>
        /// The rankings group: a background, the ChatSource, an info button and an update button.
        /// RankingsInfoButton and RankingsUpdateButton are the only controls that get E(true) in
        /// all five layouts.
        /// </summary>
        public PushButton RankingsBackground;
        public ChatSource RankingsButton;
        public Button RankingsInfoButton;
        public Button RankingsUpdateButton;
        /// <summary>
        /// The games group: a background with the "Recent Games Played" caption and the ChatSource
        /// made from the shorter A overload. Only the desktop layout calls
        /// C("AccProfile_GamesPlayed") on the background.
        /// </summary>
        public PushButton GamesBackground;
        public ChatSource GamesButton;
        public Button BackButton;
        
		/// <summary>
		/// The order of steps matters. After the base constructor, OnLoad clears every field.
		/// BindContext then runs only when host is non-null, and it binds the host and sets
		/// ScreenInfo. The last check reads the inherited window field: BindContext has just set it
		/// from host.GetWindow(), and when host is null it holds whatever the base constructor left
		/// there. No layout is built here. That waits for OnHostReady or CreateLayout.
		/// </summary>
		public AccountProfileWindow(WindowManager manager, ScreenHost host) : base(manager, host)
		{
			ScreenInfo = null;
			this.OnLoad();
			if (host != null) {
				this.BindContext(host);
			}
			if (window != null) {
				ScreenInfo = window.Profile;
			}
		}
		
		/// <summary>
		/// Same steps as the two-argument constructor, but with base(host) instead of base(manager,
		/// host). This constructor takes no manager, so CreateLayout and OnHostReady get one later
		/// as an argument.
		/// </summary>
		public AccountProfileWindow(ScreenHost host) : base(host)
		{
			ScreenInfo = null;
			this.OnLoad();
			if (host != null) {
				this.BindContext(host);
			}
			if (window != null) {
				ScreenInfo = window.Profile;
			}
		}
		
		/// <summary>
		/// Binds the screen to a host and takes ScreenInfo from the host's window. Every
		/// Build*Window method reads ScreenInfo.ScreenMetrics.IsDesktop, so this must run before any layout is built.
		/// </summary>
		public void BindContext(ScreenHost host)
		{
			// The condition is only logged. Execution continues and the next lines use host
			// directly.
			Log2.LogCondition(host != null && host.GetWindow() != null, "");
			base.BindContext(host);
			// window is read from the host on every call. Rebinding to another host therefore also
			// replaces ScreenInfo, and it never keeps the profile of an earlier host.
			window = host.GetWindow();
			// Example: a host whose GetWindow() returns null leaves ScreenInfo null. Every
			// Build*Window reads ScreenInfo.ScreenMetrics without a null check, so a later build
			// in that state fails at that read.
			ScreenInfo = window != null ? window.Profile : null;
		}
		
		/// <summary>
		/// Binds to host, then passes screen and this control to host.A and returns that result
		/// unchanged. Binding comes first so that window and ScreenInfo are current when host.A is
		/// called. The logged check does not stop a null host from reaching BindContext.
		/// </summary>
		public bool Open(ScreenHost host, ScreenId screen)
		{
			Log2.LogCondition(host != null, "");
			this.BindContext(host);
			return host.A(screen, (Control)this);
		}
		
		/// <summary>
		/// Empty override. Any data passed here is ignored, and no field changes.
		/// </summary>
		public override void OnData(object data)
		{
		}

		/// <summary>
		/// Empty override. This screen adds no drawing of its own on redraw.
		/// </summary>
		public override void OnRedraw()
		{
		}

		/// <summary>
		/// Empty override. Input events reach this control and are dropped without any field
		/// changing.
		/// </summary>
		public override void OnEvent(InputEvent inputEvent)
		{
		}

		/// <summary>
		/// Returns false for every button and snapshot, including the buttons this class creates.
		/// This screen therefore reports no command as handled, whichever button is pressed.
		/// </summary>
		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}
		
		/// <summary>
		/// Builds the layout, with manager.N() as the collection manager. A null manager is logged
		/// and returns false. Otherwise the result is false only when CreateLayout returns null,
		/// which happens when no collection manager is available or AddCollection returns null.
		/// CreateLayout still returns the workspace when the window build inside it fails, so true
		/// here means the "AccProfile" collection exists, not that MainWin or its controls were
		/// created.
		/// </summary>
		public override bool OnHostReady(WindowManager manager)
		{
			if (manager == null) {
				Log2.LogStep("No mwin");
				return false;
			}
			// manager.N() is passed in as collections. If it is null, CreateLayout falls back to
			// calling manager.N() again and returns null when that is null too.
			if (this.CreateLayout(manager, manager.N()) == null) {
				return false;
			}
			return true;
		}

        /// <summary>
        /// Creates the "AccProfile" collection and builds one window into it. A non-null
        /// collections argument is used as given; otherwise manager.N() supplies the collection
        /// manager. ProfileLayout is cleared first and set only once a collection exists, so every
        /// null return leaves ProfileLayout null. Each of the three null returns is preceded by its
        /// own log line.
        /// </summary>
        public WindowWorkspace CreateLayout(WindowManager manager, PopupCollectionManager collections)
        {
            ProfileLayout = null;
            if (manager == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }
            PopupCollectionManager collectionManager;
            if (collections != null)
            {
                collectionManager = collections;
            }
            else
            {
                collectionManager = manager.N();
                if (collectionManager == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            // A collection is requested on every call. Calling CreateLayout twice asks
            // AddCollection for "AccProfile" again, and ProfileLayout then refers to whatever the
            // second call returned.
            WindowWorkspace workspace = collectionManager.AddCollection("AccProfile");
            if (workspace != null)
            {
                // built makes the chain below run exactly one Build*Window. Each of the five named
                // layout values has its own branch, and the last block takes every value that none
                // of them matched.
                bool built = false;
                // The workspace layout is first set from manager.b(), and each Build*Window then
                // sets it again to its own layout. Example: a value outside the five named layouts
                // reaches the desktop fallback, and BuildDesktopWindow then sets the workspace
                // layout to Desktop.
                workspace.SetLayout(manager.b());
                if (manager.b() == DisplayProfile.Layout.Desktop)
                {
                    this.BuildDesktopWindow(workspace);
                    built = true;
                }
                if (manager.b() == DisplayProfile.Layout.PhonePortrait)
                {
                    this.BuildPhonePortraitWindow(workspace);
                    built = true;
                }
                if (manager.b() == DisplayProfile.Layout.PhoneLandscape)
                {
                    this.BuildPhoneLandscapeWindow(workspace);
                    built = true;
                }
                if (manager.b() == DisplayProfile.Layout.TabletPortrait)
                {
                    this.BuildTabletPortraitWindow(workspace);
                    built = true;
                }
                if (manager.b() == DisplayProfile.Layout.TabletLandscape)
                {
                    this.BuildTabletLandscapeWindow(workspace);
                    built = true;
                }
                if (!built && manager.b() == DisplayProfile.Layout.TabletPortrait)
                {
                    this.BuildPhonePortraitWindow(workspace);
                    built = true;
                }
                if (!built && manager.b() == DisplayProfile.Layout.TabletLandscape)
                {
                    this.BuildPhoneLandscapeWindow(workspace);
                    built = true;
                }
                // Fallback for any layout value not matched above. It builds the desktop window,
                // so an unrecognised layout still produces a full window instead of an empty
                // collection.
                if (!built)
                {
                    this.BuildDesktopWindow(workspace);
                    built = true;
                }
            }
            else
            {
                // No window is built on this path, and ProfileLayout stays null from the clear at
                // the top.
                Log2.LogStep("Could not create collection 'AccProfile'");
                return null;
            }
            // Reached after any build, including one where Build*Window returned null or its
            // controls failed. Those failures are only logged, and the workspace is still stored
            // and returned.
            ProfileLayout = workspace;
            return workspace;
        }

        /// <summary>
        /// Adds the control set for layout to an existing window. It creates no window and does not
        /// touch ProfileLayout, MainWindow or the workspace layout. Branches are chosen the same
        /// way as in CreateLayout: the five named layouts map to their own Add*Controls, and any
        /// other value gets the desktop controls. The return value reports only that a branch ran.
        /// It is true for every non-null window, even when the Add*Controls call returned false.
        /// </summary>
        public bool ApplyLayout(DisplayProfile.Layout layout, Window targetWindow)
        {
            // A null window returns false before any Add*Controls runs. Unlike a null target
            // inside Add*Controls, this path leaves the existing control fields as they were.
            if (targetWindow == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            bool applied = false;
            if (layout == DisplayProfile.Layout.Desktop)
            {
                this.AddDesktopControls(targetWindow);
                applied = true;
            }
            if (layout == DisplayProfile.Layout.PhonePortrait)
            {
                this.AddPhonePortraitControls(targetWindow);
                applied = true;
            }
            if (layout == DisplayProfile.Layout.PhoneLandscape)
            {
                this.AddPhoneLandscapeControls(targetWindow);
                applied = true;
            }
            if (layout == DisplayProfile.Layout.TabletPortrait)
            {
                this.AddTabletPortraitControls(targetWindow);
                applied = true;
            }
            if (layout == DisplayProfile.Layout.TabletLandscape)
            {
                this.AddTabletLandscapeControls(targetWindow);
                applied = true;
            }
            if (!applied && layout == DisplayProfile.Layout.TabletPortrait)
            {
                this.AddPhonePortraitControls(targetWindow);
                applied = true;
            }
            if (!applied && layout == DisplayProfile.Layout.TabletLandscape)
            {
                this.AddPhoneLandscapeControls(targetWindow);
                applied = true;
            }
            // Fallback for any layout value not matched above, the same mapping CreateLayout uses.
            // An unrecognised layout therefore gets the desktop controls on the given window.
            if (!applied)
            {
                this.AddDesktopControls(targetWindow);
                applied = true;
            }
            return applied;
        }
        
        /// <summary>
        /// Creates "MainWin" in workspace for the Desktop layout, styles it, fills it with the
        /// desktop controls and then passes this control to it. A null from AddWindow returns null,
        /// with MainWindow left null. A failure inside AddDesktopControls is logged, but the window
        /// is still finished and returned.
        /// </summary>
        public Window BuildDesktopWindow(WindowWorkspace workspace)
        {
            // Cleared before AddWindow, so an early return never leaves the window from an earlier
            // build in MainWindow.
            MainWindow = null;
            // All five builds share BWP 640 and the same anchors, flags, "Main" and captions. They
            // differ in BWo, BWp, BWT, BWX and BWY. Desktop uses BWo 30, BWp 480, BWT
            // "MWIN_TEXBUT_NONE" and BWX "AccProfile_Title", and it is the only build that sets
            // BWY, to "Common_Info". When changing one build's options, compare them with the
            // other four.
            Window.WindowOptions options = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard, 
                BWO = 0f, 
                BWo = 30f, 
                BWP = 640f, 
                BWp = 480f, 
                BWQ = Window.WindowAnchor.BWG, 
                BWq = true, 
                BWR = false, 
                BWr = true, 
                BWs = "MWIN_TEXBUT_DEFAULT", 
                BWv = "MWIN_TEXBUT_DEFAULT", 
                BWw = null, 
                BWT = "MWIN_TEXBUT_NONE", 
                BWt = "Main", 
                BWS = "Account Profile", 
                BWV = "Back", 
                BWW = "Info.", 
                BWX = "AccProfile_Title", 
                BWx = "Common_ButtonGoBack", 
                BWY = "Common_Info"
            };
            // SetLayout runs before AddWindow, so the window is added with the workspace already
            // set to Desktop. This also holds when CreateLayout reached this method through its
            // fallback with some other layout value.
            workspace.SetLayout(DisplayProfile.Layout.Desktop);
            // Every build uses the name "MainWin" and adds one window with that name to the
            // workspace it is given.
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            // The four styling calls on the window match across all five builds except B. B gets
            // (0, 0) here and in both tablet builds, (0, 560) in phone portrait and (0, 795) in
            // phone landscape.
            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 0f);
            // Controls are added after the window is styled. Their failure does not abort the
            // build: MainWindow is still returned, and the control fields that failed stay null.
            if (!this.AddDesktopControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Only applied when the display profile has IsDesktop set. It must follow control creation in
            // the same way in every layout.
            if (ScreenInfo.ScreenMetrics.IsDesktop)
            {
                MainWindow.A(true, false);
            }
            // The window receives this control last, after its controls exist and the IsDesktop
            // step has run. All five builds end in this same order.
            MainWindow.A((Control)this);
            return MainWindow;
        }
        
        /// <summary>
        /// Creates the fifteen desktop controls on target in a fixed order and styles each one. A
        /// failed creation makes the result false but does not stop the remaining creations, so one
        /// failure still leaves the other controls on the window and in their fields.
        /// </summary>
        public bool AddDesktopControls(Window target)
        {
            ProfileBackground = null;
            InfoButton = null;
            AvatarButton = null;
            UpdateDetailsButton = null;
            EditDetailsButton = null;
            VerifyButton = null;
            DisconnectButton = null;
            DeleteButton = null;
            RankingsBackground = null;
            RankingsButton = null;
            RankingsInfoButton = null;
            RankingsUpdateButton = null;
            GamesBackground = null;
            GamesButton = null;
            BackButton = null;
            // Checked only after the fields are cleared, so even a null target wipes the
            // references from an earlier layout. All five Add*Controls methods do the same.
            if (target == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            // success starts true and can only turn false. Each failed creation sets it to false,
            // and nothing sets it back.
            bool success = true;
            // In this method, "numbers" means the four numeric arguments of each creation call, in
            // order. The panel numbers are chained: RankingBg's first number 340 is ProfileBg's 5
            // + 325 + 10, and GamesBg's second number 185 is ProfileBg's 10 + 165 + 10. Changing
            // one panel's numbers means adjusting the panels chained to it.
            ProfileBackground = target.Bm().C("ProfileBg", "MWIN_TEXBUT_DEFAULT", "Your Details", 5f, 10f, 325f, 165f);
            if (ProfileBackground != null)
            {
                // Every control gets a("Main"), B(1, 1, 1, 0.7) and b(0.9, 0.9) in all layouts.
                // The exceptions are DisconnectButton and DeleteButton, which get b(0.71, 0.71).
                // The three backgrounds get HorizontalAlign.None, and every other control gets
                // Centre.
                ProfileBackground.a("Main");
                ProfileBackground.B(1f, 1f, 1f, 0.7f);
                ProfileBackground.b(0.9f, 0.9f);
                (ProfileBackground as Button).A(TextRenderer.HorizontalAlign.None);
                // ProfileBackground gets C("AccProfile_YourDetails") in all five layouts.
                // RankingsBackground never gets a C call.
                ProfileBackground.C("AccProfile_YourDetails");
            }
            else
            {
                success = false;
            }
            // InfoButton, RankingsButton and GamesButton come from the shorter A overload, which
            // has no ButtonKind and no caption. b and A are then applied to them through a cast to
            // Button, unlike the Word buttons, which are typed as Button already.
            InfoButton = target.Bm().A("Info", "MWIN_TEXBUT_DEFAULT", 15f, 45f, 210f, 85f);
            if (InfoButton != null)
            {
                InfoButton.a("Main");
                InfoButton.B(1f, 1f, 1f, 0.7f);
                (InfoButton as Button).b(0.9f, 0.9f);
                (InfoButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // AvatarButton is a Word button with an empty caption in every layout, and it gets no
            // C call.
            AvatarButton = target.Bm().A("Avatar", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 235f, 45f, 85f, 85f);
            if (AvatarButton != null)
            {
                AvatarButton.a("Main");
                AvatarButton.B(1f, 1f, 1f, 0.7f);
                AvatarButton.b(0.9f, 0.9f);
                AvatarButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // The detail row is chained: each button's first number is the previous button's first
            // number plus its third number plus 8.75. Example: Update 20 + 55 + 8.75 = 83.75 for
            // Edit, then 147.5 for Verify, 211.25 for Disconnect and 275 for Delete, whose third
            // number drops to 45. All five share 140 and 25.
            UpdateDetailsButton = target.Bm().A("UpdateDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 20f, 140f, 55f, 25f);
            if (UpdateDetailsButton != null)
            {
                UpdateDetailsButton.a("Main");
                UpdateDetailsButton.B(1f, 1f, 1f, 0.7f);
                UpdateDetailsButton.b(0.9f, 0.9f);
                UpdateDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
                // UpdateDetailsButton and RankingsUpdateButton both get C("Scores_Update") in
                // every layout.
                UpdateDetailsButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            // On desktop none of the five detail buttons gets E(true). Phone portrait sets it on
            // Edit and Verify, both tablet layouts on Update, Edit, Verify and Disconnect, and
            // phone landscape on none. Delete never gets it.
            EditDetailsButton = target.Bm().A("EditDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Edit", 83.75f, 140f, 55f, 25f);
            if (EditDetailsButton != null)
            {
                EditDetailsButton.a("Main");
                EditDetailsButton.B(1f, 1f, 1f, 0.7f);
                EditDetailsButton.b(0.9f, 0.9f);
                EditDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // VerifyButton gets C("Recommend_Verify") and DisconnectButton gets
            // C("Common_ButtonDisconnect") in every layout. EditDetailsButton and DeleteButton
            // never get a C call.
            VerifyButton = target.Bm().A("Verify", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Verify", 147.5f, 140f, 55f, 25f);
            if (VerifyButton != null)
            {
                VerifyButton.a("Main");
                VerifyButton.B(1f, 1f, 1f, 0.7f);
                VerifyButton.b(0.9f, 0.9f);
                VerifyButton.A(TextRenderer.HorizontalAlign.Centre);
                VerifyButton.C("Recommend_Verify");
            }
            else
            {
                success = false;
            }
            DisconnectButton = target.Bm().A("Disconnect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Disconnect", 211.25f, 140f, 55f, 25f);
            if (DisconnectButton != null)
            {
                DisconnectButton.a("Main");
                DisconnectButton.B(1f, 1f, 1f, 0.7f);
                DisconnectButton.b(0.71f, 0.71f);
                DisconnectButton.A(TextRenderer.HorizontalAlign.Centre);
                DisconnectButton.C("Common_ButtonDisconnect");
            }
            else
            {
                success = false;
            }
            DeleteButton = target.Bm().A("Delete", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 275f, 140f, 45f, 25f);
            if (DeleteButton != null)
            {
                DeleteButton.a("Main");
                DeleteButton.B(1f, 1f, 1f, 0.7f);
                DeleteButton.b(0.71f, 0.71f);
                DeleteButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsBackground = target.Bm().C("RankingBg", "MWIN_TEXBUT_DEFAULT", "Your Rankings", 340f, 10f, 290f, 165f);
            if (RankingsBackground != null)
            {
                RankingsBackground.a("Main");
                RankingsBackground.B(1f, 1f, 1f, 0.7f);
                RankingsBackground.b(0.9f, 0.9f);
                (RankingsBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            RankingsButton = target.Bm().A("Rankings", "MWIN_TEXBUT_DEFAULT", 350f, 50f, 270f, 115f);
            if (RankingsButton != null)
            {
                RankingsButton.a("Main");
                RankingsButton.B(1f, 1f, 1f, 0.7f);
                (RankingsButton as Button).b(0.9f, 0.9f);
                (RankingsButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // Has an empty caption. Its look comes from the Info standard overlay, set before the
            // common styling. Its numbers follow on from RankingsUpdate: 530 + 65 + 10 = 605.
            RankingsInfoButton = target.Bm().A("RankingsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 605f, 15f, 20f, 20f);
            if (RankingsInfoButton != null)
            {
                RankingsInfoButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                RankingsInfoButton.E(true);
                RankingsInfoButton.a("Main");
                RankingsInfoButton.B(1f, 1f, 1f, 0.7f);
                RankingsInfoButton.b(0.9f, 0.9f);
                RankingsInfoButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // RankingsUpdate shares the second number 15 and fourth number 20 with RankingsInfo.
            // It is created after RankingsInfo even though its first number is smaller.
            RankingsUpdateButton = target.Bm().A("RankingsUpdate", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 530f, 15f, 65f, 20f);
            if (RankingsUpdateButton != null)
            {
                RankingsUpdateButton.E(true);
                RankingsUpdateButton.a("Main");
                RankingsUpdateButton.B(1f, 1f, 1f, 0.7f);
                RankingsUpdateButton.b(0.9f, 0.9f);
                RankingsUpdateButton.A(TextRenderer.HorizontalAlign.Centre);
                RankingsUpdateButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            // Only the desktop layout calls C("AccProfile_GamesPlayed") on GamesBackground. In the
            // other four layouts the games background keeps only its caption.
            GamesBackground = target.Bm().C("GamesBg", "MWIN_TEXBUT_DEFAULT", "Recent Games Played", 5f, 185f, 630f, 265f);
            if (GamesBackground != null)
            {
                GamesBackground.a("Main");
                GamesBackground.B(1f, 1f, 1f, 0.7f);
                GamesBackground.b(0.9f, 0.9f);
                (GamesBackground as Button).A(TextRenderer.HorizontalAlign.None);
                GamesBackground.C("AccProfile_GamesPlayed");
            }
            else
            {
                success = false;
            }
            GamesButton = target.Bm().A("Games", "MWIN_TEXBUT_DEFAULT", 15f, 220f, 610f, 220f);
            if (GamesButton != null)
            {
                GamesButton.a("Main");
                GamesButton.B(1f, 1f, 1f, 0.7f);
                (GamesButton as Button).b(0.9f, 0.9f);
                (GamesButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // The desktop Back button uses 280 and 170 and does not call at(). The four other
            // layouts all use 195, 160, 80 and 25 and call at() after C("Common_ButtonGoBack").
            BackButton = target.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 280f, 170f, 80f, 25f);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1f, 1f, 1f, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
            }
            else
            {
                success = false;
            }
            // One log line covers any number of failed controls. The caller learns only true or
            // false and has to check the fields to see which ones are null.
            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as BuildDesktopWindow, but with PhonePortrait, AddPhonePortraitControls and
        /// B(0, 560). Its options use BWo 50, BWp 480, BWT "MWIN_TEXBUT_DEFAULT" and BWX
        /// "AccProfile_TitleShort", and BWY is null.
        /// </summary>
        public Window BuildPhonePortraitWindow(WindowWorkspace workspace)
        {
            MainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard, 
                BWO = 0f, 
                BWo = 50f, 
                BWP = 640f, 
                BWp = 480f, 
                BWQ = Window.WindowAnchor.BWG, 
                BWq = true, 
                BWR = false, 
                BWr = true, 
                BWs = "MWIN_TEXBUT_DEFAULT", 
                BWv = "MWIN_TEXBUT_DEFAULT", 
                BWw = null, 
                BWT = "MWIN_TEXBUT_DEFAULT", 
                BWt = "Main", 
                BWS = "Account Profile", 
                BWV = "Back", 
                BWW = "Info.", 
                BWX = "AccProfile_TitleShort", 
                BWx = "Common_ButtonGoBack", 
                BWY = null
            };
            workspace.SetLayout(DisplayProfile.Layout.PhonePortrait);
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 560f);
            if (!this.AddPhonePortraitControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // The same IsDesktop step as in every build, placed after the controls and before the
            // window receives this control. ScreenInfo has to be set before this point.
            if (ScreenInfo.ScreenMetrics.IsDesktop)
            {
                MainWindow.A(true, false);
            }
            MainWindow.A((Control)this);
            return MainWindow;
        }
        
        /// <summary>
        /// Same clearing, creation order, styling and failure handling as AddDesktopControls. Here
        /// the three panels are chained down the second number instead of across the first.
        /// Example: ProfileBg 10 + 235 + 10 = 255 for RankingBg, then 255 + 275 + 10 = 540 for
        /// GamesBg.
        /// </summary>
        public bool AddPhonePortraitControls(Window target)
        {
            ProfileBackground = null;
            InfoButton = null;
            AvatarButton = null;
            UpdateDetailsButton = null;
            EditDetailsButton = null;
            VerifyButton = null;
            DisconnectButton = null;
            DeleteButton = null;
            RankingsBackground = null;
            RankingsButton = null;
            RankingsInfoButton = null;
            RankingsUpdateButton = null;
            GamesBackground = null;
            GamesButton = null;
            BackButton = null;
            if (target == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool success = true;
            ProfileBackground = target.Bm().C("ProfileBg", "MWIN_TEXBUT_DEFAULT", "Your Details", 10f, 10f, 600f, 235f);
            if (ProfileBackground != null)
            {
                ProfileBackground.a("Main");
                ProfileBackground.B(1f, 1f, 1f, 0.7f);
                ProfileBackground.b(0.9f, 0.9f);
                (ProfileBackground as Button).A(TextRenderer.HorizontalAlign.None);
                ProfileBackground.C("AccProfile_YourDetails");
            }
            else
            {
                success = false;
            }
            InfoButton = target.Bm().A("Info", "MWIN_TEXBUT_DEFAULT", 20f, 45f, 405f, 130f);
            if (InfoButton != null)
            {
                InfoButton.a("Main");
                InfoButton.B(1f, 1f, 1f, 0.7f);
                (InfoButton as Button).b(0.9f, 0.9f);
                (InfoButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // The Avatar numbers follow on from Info: 20 + 405 + 10 = 435. Both share the second
            // number 45 and the fourth number 130.
            AvatarButton = target.Bm().A("Avatar", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 435f, 45f, 160f, 130f);
            if (AvatarButton != null)
            {
                AvatarButton.a("Main");
                AvatarButton.B(1f, 1f, 1f, 0.7f);
                AvatarButton.b(0.9f, 0.9f);
                AvatarButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // The detail row uses a gap of 12.5: 20 + 105 + 12.5 = 137.5 for Edit, 255 for Verify
            // and 372.5 for Disconnect. Disconnect's larger third number, 130, gives 372.5 + 130 +
            // 12.5 = 515 for Delete.
            UpdateDetailsButton = target.Bm().A("UpdateDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 20f, 190f, 105f, 45f);
            if (UpdateDetailsButton != null)
            {
                UpdateDetailsButton.a("Main");
                UpdateDetailsButton.B(1f, 1f, 1f, 0.7f);
                UpdateDetailsButton.b(0.9f, 0.9f);
                UpdateDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
                UpdateDetailsButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            EditDetailsButton = target.Bm().A("EditDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Edit", 137.5f, 190f, 105f, 45f);
            if (EditDetailsButton != null)
            {
                // Unlike desktop, Edit and Verify get E(true) here, while Update, Disconnect and
                // Delete do not.
                EditDetailsButton.E(true);
                EditDetailsButton.a("Main");
                EditDetailsButton.B(1f, 1f, 1f, 0.7f);
                EditDetailsButton.b(0.9f, 0.9f);
                EditDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            VerifyButton = target.Bm().A("Verify", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Verify", 255f, 190f, 105f, 45f);
            if (VerifyButton != null)
            {
                VerifyButton.E(true);
                VerifyButton.a("Main");
                VerifyButton.B(1f, 1f, 1f, 0.7f);
                VerifyButton.b(0.9f, 0.9f);
                VerifyButton.A(TextRenderer.HorizontalAlign.Centre);
                VerifyButton.C("Recommend_Verify");
            }
            else
            {
                success = false;
            }
            DisconnectButton = target.Bm().A("Disconnect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Disconnect", 372.5f, 190f, 130f, 45f);
            if (DisconnectButton != null)
            {
                DisconnectButton.a("Main");
                DisconnectButton.B(1f, 1f, 1f, 0.7f);
                DisconnectButton.b(0.71f, 0.71f);
                DisconnectButton.A(TextRenderer.HorizontalAlign.Centre);
                DisconnectButton.C("Common_ButtonDisconnect");
            }
            else
            {
                success = false;
            }
            DeleteButton = target.Bm().A("Delete", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 515f, 190f, 80f, 45f);
            if (DeleteButton != null)
            {
                DeleteButton.a("Main");
                DeleteButton.B(1f, 1f, 1f, 0.7f);
                DeleteButton.b(0.71f, 0.71f);
                DeleteButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsBackground = target.Bm().C("RankingBg", "MWIN_TEXBUT_DEFAULT", "Your Rankings", 10f, 255f, 600f, 275f);
            if (RankingsBackground != null)
            {
                RankingsBackground.a("Main");
                RankingsBackground.B(1f, 1f, 1f, 0.7f);
                RankingsBackground.b(0.9f, 0.9f);
                (RankingsBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            // The rankings controls chain downward: RankingsButton's 290 + 175 + 10 gives 475, the
            // second number shared by RankingsInfo and RankingsUpdate.
            RankingsButton = target.Bm().A("Rankings", "MWIN_TEXBUT_DEFAULT", 20f, 290f, 580f, 175f);
            if (RankingsButton != null)
            {
                RankingsButton.a("Main");
                RankingsButton.B(1f, 1f, 1f, 0.7f);
                (RankingsButton as Button).b(0.9f, 0.9f);
                (RankingsButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // RankingsInfo is much larger here than on desktop, with 110 and 45. It still has an
            // empty caption and relies on the Info overlay.
            RankingsInfoButton = target.Bm().A("RankingsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 485f, 475f, 110f, 45f);
            if (RankingsInfoButton != null)
            {
                RankingsInfoButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                RankingsInfoButton.E(true);
                RankingsInfoButton.a("Main");
                RankingsInfoButton.B(1f, 1f, 1f, 0.7f);
                RankingsInfoButton.b(0.9f, 0.9f);
                RankingsInfoButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsUpdateButton = target.Bm().A("RankingsUpdate", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 222.5f, 475f, 195f, 45f);
            if (RankingsUpdateButton != null)
            {
                RankingsUpdateButton.E(true);
                RankingsUpdateButton.a("Main");
                RankingsUpdateButton.B(1f, 1f, 1f, 0.7f);
                RankingsUpdateButton.b(0.9f, 0.9f);
                RankingsUpdateButton.A(TextRenderer.HorizontalAlign.Centre);
                RankingsUpdateButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            // GamesBackground gets no C call in this layout. Its 540 comes from RankingBg 255 +
            // 275 + 10.
            GamesBackground = target.Bm().C("GamesBg", "MWIN_TEXBUT_DEFAULT", "Recent Games Played", 10f, 540f, 600f, 450f);
            if (GamesBackground != null)
            {
                GamesBackground.a("Main");
                GamesBackground.B(1f, 1f, 1f, 0.7f);
                GamesBackground.b(0.9f, 0.9f);
                (GamesBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            GamesButton = target.Bm().A("Games", "MWIN_TEXBUT_DEFAULT", 20f, 575f, 580f, 405f);
            if (GamesButton != null)
            {
                GamesButton.a("Main");
                GamesButton.B(1f, 1f, 1f, 0.7f);
                (GamesButton as Button).b(0.9f, 0.9f);
                (GamesButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // Back uses the numbers shared by all non-desktop layouts, then calls at(), which only
            // these four layouts do.
            BackButton = target.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 195f, 160f, 80f, 25f);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1f, 1f, 1f, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
                BackButton.at();
            }
            else
            {
                success = false;
            }
            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as BuildDesktopWindow, but with PhoneLandscape, AddPhoneLandscapeControls and
        /// B(0, 795). Its options are the only ones with BWo 55 and BWp 425, and they share BWT
        /// "MWIN_TEXBUT_DEFAULT" and BWX "AccProfile_TitleShort" with phone portrait.
        /// </summary>
        public Window BuildPhoneLandscapeWindow(WindowWorkspace workspace)
        {
            MainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard, 
                BWO = 0f, 
                BWo = 55f, 
                BWP = 640f, 
                BWp = 425f, 
                BWQ = Window.WindowAnchor.BWG, 
                BWq = true, 
                BWR = false, 
                BWr = true, 
                BWs = "MWIN_TEXBUT_DEFAULT", 
                BWv = "MWIN_TEXBUT_DEFAULT", 
                BWw = null, 
                BWT = "MWIN_TEXBUT_DEFAULT", 
                BWt = "Main", 
                BWS = "Account Profile", 
                BWV = "Back", 
                BWW = "Info.", 
                BWX = "AccProfile_TitleShort", 
                BWx = "Common_ButtonGoBack", 
                BWY = null
            };
            workspace.SetLayout(DisplayProfile.Layout.PhoneLandscape);
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 795f);
            if (!this.AddPhoneLandscapeControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            if (ScreenInfo.ScreenMetrics.IsDesktop)
            {
                MainWindow.A(true, false);
            }
            MainWindow.A((Control)this);
            return MainWindow;
        }
        
        /// <summary>
        /// Same clearing, order, styling and failure handling as the other Add*Controls. Here the
        /// detail buttons form a column: they share first number 490 and fourth number 40, and
        /// their second number steps by about 46.67 (40 plus a gap of about 6.67) through 65,
        /// 111.67, 158.33 and 205.
        /// </summary>
        public bool AddPhoneLandscapeControls(Window target)
        {
            ProfileBackground = null;
            InfoButton = null;
            AvatarButton = null;
            UpdateDetailsButton = null;
            EditDetailsButton = null;
            VerifyButton = null;
            DisconnectButton = null;
            DeleteButton = null;
            RankingsBackground = null;
            RankingsButton = null;
            RankingsInfoButton = null;
            RankingsUpdateButton = null;
            GamesBackground = null;
            GamesButton = null;
            BackButton = null;
            if (target == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool success = true;
            // The panels chain down the second number with uneven gaps: ProfileBg 10 + 245 = 255
            // against RankingBg's 270, and RankingBg 270 + 305 = 575 against GamesBg's 595.
            ProfileBackground = target.Bm().C("ProfileBg", "MWIN_TEXBUT_DEFAULT", "Your Details", 15f, 10f, 600f, 245f);
            if (ProfileBackground != null)
            {
                ProfileBackground.a("Main");
                ProfileBackground.B(1f, 1f, 1f, 0.7f);
                ProfileBackground.b(0.9f, 0.9f);
                (ProfileBackground as Button).A(TextRenderer.HorizontalAlign.None);
                ProfileBackground.C("AccProfile_YourDetails");
            }
            else
            {
                success = false;
            }
            InfoButton = target.Bm().A("Info", "MWIN_TEXBUT_DEFAULT", 25f, 60f, 335f, 180f);
            if (InfoButton != null)
            {
                InfoButton.a("Main");
                InfoButton.B(1f, 1f, 1f, 0.7f);
                (InfoButton as Button).b(0.9f, 0.9f);
                (InfoButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // Avatar's first number follows on from Info: 25 + 335 + 15 = 375.
            AvatarButton = target.Bm().A("Avatar", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 375f, 75f, 100f, 150f);
            if (AvatarButton != null)
            {
                AvatarButton.a("Main");
                AvatarButton.B(1f, 1f, 1f, 0.7f);
                AvatarButton.b(0.9f, 0.9f);
                AvatarButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // None of the detail buttons gets E(true) in this layout. Only RankingsInfo and
            // RankingsUpdate do.
            UpdateDetailsButton = target.Bm().A("UpdateDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 490f, 65f, 115f, 40f);
            if (UpdateDetailsButton != null)
            {
                UpdateDetailsButton.a("Main");
                UpdateDetailsButton.B(1f, 1f, 1f, 0.7f);
                UpdateDetailsButton.b(0.9f, 0.9f);
                UpdateDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
                UpdateDetailsButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            EditDetailsButton = target.Bm().A("EditDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Edit", 490f, 111.67f, 115f, 40f);
            if (EditDetailsButton != null)
            {
                EditDetailsButton.a("Main");
                EditDetailsButton.B(1f, 1f, 1f, 0.7f);
                EditDetailsButton.b(0.9f, 0.9f);
                EditDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            VerifyButton = target.Bm().A("Verify", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Verify", 490f, 158.33f, 115f, 40f);
            if (VerifyButton != null)
            {
                VerifyButton.a("Main");
                VerifyButton.B(1f, 1f, 1f, 0.7f);
                VerifyButton.b(0.9f, 0.9f);
                VerifyButton.A(TextRenderer.HorizontalAlign.Centre);
                VerifyButton.C("Recommend_Verify");
            }
            else
            {
                success = false;
            }
            // Disconnect and Delete share the last second number, 205. Delete's 560 is 490 + 65 +
            // 5, and its third number 45 brings the pair to 605, the same end as the buttons above
            // (490 + 115).
            DisconnectButton = target.Bm().A("Disconnect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Disconnect", 490f, 205f, 65f, 40f);
            if (DisconnectButton != null)
            {
                DisconnectButton.a("Main");
                DisconnectButton.B(1f, 1f, 1f, 0.7f);
                DisconnectButton.b(0.71f, 0.71f);
                DisconnectButton.A(TextRenderer.HorizontalAlign.Centre);
                DisconnectButton.C("Common_ButtonDisconnect");
            }
            else
            {
                success = false;
            }
            DeleteButton = target.Bm().A("Delete", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 560f, 205f, 45f, 40f);
            if (DeleteButton != null)
            {
                DeleteButton.a("Main");
                DeleteButton.B(1f, 1f, 1f, 0.7f);
                DeleteButton.b(0.71f, 0.71f);
                DeleteButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsBackground = target.Bm().C("RankingBg", "MWIN_TEXBUT_DEFAULT", "Your Rankings", 15f, 270f, 600f, 305f);
            if (RankingsBackground != null)
            {
                RankingsBackground.a("Main");
                RankingsBackground.B(1f, 1f, 1f, 0.7f);
                RankingsBackground.b(0.9f, 0.9f);
                (RankingsBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            RankingsButton = target.Bm().A("Rankings", "MWIN_TEXBUT_DEFAULT", 25f, 325f, 480f, 240f);
            if (RankingsButton != null)
            {
                RankingsButton.a("Main");
                RankingsButton.B(1f, 1f, 1f, 0.7f);
                (RankingsButton as Button).b(0.9f, 0.9f);
                (RankingsButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // RankingsInfo and RankingsUpdate share 520, 85 and 50 and differ only in their second
            // numbers, 325 and 445. 520 is RankingsButton's 25 + 480 + 15.
            RankingsInfoButton = target.Bm().A("RankingsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 520f, 325f, 85f, 50f);
            if (RankingsInfoButton != null)
            {
                RankingsInfoButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                RankingsInfoButton.E(true);
                RankingsInfoButton.a("Main");
                RankingsInfoButton.B(1f, 1f, 1f, 0.7f);
                RankingsInfoButton.b(0.9f, 0.9f);
                RankingsInfoButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsUpdateButton = target.Bm().A("RankingsUpdate", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 520f, 445f, 85f, 50f);
            if (RankingsUpdateButton != null)
            {
                RankingsUpdateButton.E(true);
                RankingsUpdateButton.a("Main");
                RankingsUpdateButton.B(1f, 1f, 1f, 0.7f);
                RankingsUpdateButton.b(0.9f, 0.9f);
                RankingsUpdateButton.A(TextRenderer.HorizontalAlign.Centre);
                RankingsUpdateButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            GamesBackground = target.Bm().C("GamesBg", "MWIN_TEXBUT_DEFAULT", "Recent Games Played", 15f, 595f, 600f, 620f);
            if (GamesBackground != null)
            {
                GamesBackground.a("Main");
                GamesBackground.B(1f, 1f, 1f, 0.7f);
                GamesBackground.b(0.9f, 0.9f);
                (GamesBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            GamesButton = target.Bm().A("Games", "MWIN_TEXBUT_DEFAULT", 20f, 650f, 580f, 555f);
            if (GamesButton != null)
            {
                GamesButton.a("Main");
                GamesButton.B(1f, 1f, 1f, 0.7f);
                (GamesButton as Button).b(0.9f, 0.9f);
                (GamesButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            BackButton = target.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 195f, 160f, 80f, 25f);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1f, 1f, 1f, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
                BackButton.at();
            }
            else
            {
                success = false;
            }
            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as BuildDesktopWindow, but with TabletPortrait and AddTabletPortraitControls.
        /// It shares B(0, 0), BWT "MWIN_TEXBUT_NONE" and BWX "AccProfile_Title" with desktop and
        /// tablet landscape, and differs in BWo 35, BWp 445 and a null BWY.
        /// </summary>
        public Window BuildTabletPortraitWindow(WindowWorkspace workspace)
        {
            MainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard, 
                BWO = 0f, 
                BWo = 35f, 
                BWP = 640f, 
                BWp = 445f, 
                BWQ = Window.WindowAnchor.BWG, 
                BWq = true, 
                BWR = false, 
                BWr = true, 
                BWs = "MWIN_TEXBUT_DEFAULT", 
                BWv = "MWIN_TEXBUT_DEFAULT", 
                BWw = null, 
                BWT = "MWIN_TEXBUT_NONE", 
                BWt = "Main", 
                BWS = "Account Profile", 
                BWV = "Back", 
                BWW = "Info.", 
                BWX = "AccProfile_Title", 
                BWx = "Common_ButtonGoBack", 
                BWY = null
            };
            workspace.SetLayout(DisplayProfile.Layout.TabletPortrait);
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 0f);
            if (!this.AddTabletPortraitControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            if (ScreenInfo.ScreenMetrics.IsDesktop)
            {
                MainWindow.A(true, false);
            }
            MainWindow.A((Control)this);
            return MainWindow;
        }
        
        /// <summary>
        /// Same clearing, order, styling and failure handling as the other Add*Controls. As on
        /// desktop, the panels sit side by side across the first number: RankingBg 360 = 5 + 345 +
        /// 10, and GamesBg's second number 180 = 5 + 170 + 5.
        /// </summary>
        public bool AddTabletPortraitControls(Window target)
        {
            ProfileBackground = null;
            InfoButton = null;
            AvatarButton = null;
            UpdateDetailsButton = null;
            EditDetailsButton = null;
            VerifyButton = null;
            DisconnectButton = null;
            DeleteButton = null;
            RankingsBackground = null;
            RankingsButton = null;
            RankingsInfoButton = null;
            RankingsUpdateButton = null;
            GamesBackground = null;
            GamesButton = null;
            BackButton = null;
            if (target == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool success = true;
            ProfileBackground = target.Bm().C("ProfileBg", "MWIN_TEXBUT_DEFAULT", "Your Details", 5f, 5f, 345f, 170f);
            if (ProfileBackground != null)
            {
                ProfileBackground.a("Main");
                ProfileBackground.B(1f, 1f, 1f, 0.7f);
                ProfileBackground.b(0.9f, 0.9f);
                (ProfileBackground as Button).A(TextRenderer.HorizontalAlign.None);
                ProfileBackground.C("AccProfile_YourDetails");
            }
            else
            {
                success = false;
            }
            InfoButton = target.Bm().A("Info", "MWIN_TEXBUT_DEFAULT", 15f, 30f, 225f, 95f);
            if (InfoButton != null)
            {
                InfoButton.a("Main");
                InfoButton.B(1f, 1f, 1f, 0.7f);
                (InfoButton as Button).b(0.9f, 0.9f);
                (InfoButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // Avatar's first number is Info's 15 + 225 + 10 = 250.
            AvatarButton = target.Bm().A("Avatar", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 250f, 43f, 85f, 60f);
            if (AvatarButton != null)
            {
                AvatarButton.a("Main");
                AvatarButton.B(1f, 1f, 1f, 0.7f);
                AvatarButton.b(0.9f, 0.9f);
                AvatarButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // The detail row uses a gap of 7.5: 15 + 60 + 7.5 = 82.5 for Edit, 82.5 + 50 + 7.5 =
            // 140 for Verify, 140 + 60 + 7.5 = 207.5 for Disconnect and 207.5 + 75 + 7.5 = 290 for
            // Delete. Update through Disconnect get E(true); Delete does not.
            UpdateDetailsButton = target.Bm().A("UpdateDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 15f, 135f, 60f, 30f);
            if (UpdateDetailsButton != null)
            {
                UpdateDetailsButton.E(true);
                UpdateDetailsButton.a("Main");
                UpdateDetailsButton.B(1f, 1f, 1f, 0.7f);
                UpdateDetailsButton.b(0.9f, 0.9f);
                UpdateDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
                UpdateDetailsButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            EditDetailsButton = target.Bm().A("EditDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Edit", 82.5f, 135f, 50f, 30f);
            if (EditDetailsButton != null)
            {
                EditDetailsButton.E(true);
                EditDetailsButton.a("Main");
                EditDetailsButton.B(1f, 1f, 1f, 0.7f);
                EditDetailsButton.b(0.9f, 0.9f);
                EditDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            VerifyButton = target.Bm().A("Verify", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Verify", 140f, 135f, 60f, 30f);
            if (VerifyButton != null)
            {
                VerifyButton.E(true);
                VerifyButton.a("Main");
                VerifyButton.B(1f, 1f, 1f, 0.7f);
                VerifyButton.b(0.9f, 0.9f);
                VerifyButton.A(TextRenderer.HorizontalAlign.Centre);
                VerifyButton.C("Recommend_Verify");
            }
            else
            {
                success = false;
            }
            DisconnectButton = target.Bm().A("Disconnect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Disconnect", 207.5f, 135f, 75f, 30f);
            if (DisconnectButton != null)
            {
                DisconnectButton.E(true);
                DisconnectButton.a("Main");
                DisconnectButton.B(1f, 1f, 1f, 0.7f);
                DisconnectButton.b(0.71f, 0.71f);
                DisconnectButton.A(TextRenderer.HorizontalAlign.Centre);
                DisconnectButton.C("Common_ButtonDisconnect");
            }
            else
            {
                success = false;
            }
            DeleteButton = target.Bm().A("Delete", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 290f, 135f, 50f, 30f);
            if (DeleteButton != null)
            {
                DeleteButton.a("Main");
                DeleteButton.B(1f, 1f, 1f, 0.7f);
                DeleteButton.b(0.71f, 0.71f);
                DeleteButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsBackground = target.Bm().C("RankingBg", "MWIN_TEXBUT_DEFAULT", "Your Rankings", 360f, 5f, 275f, 170f);
            if (RankingsBackground != null)
            {
                RankingsBackground.a("Main");
                RankingsBackground.B(1f, 1f, 1f, 0.7f);
                RankingsBackground.b(0.9f, 0.9f);
                (RankingsBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            RankingsButton = target.Bm().A("Rankings", "MWIN_TEXBUT_DEFAULT", 370f, 30f, 255f, 95f);
            if (RankingsButton != null)
            {
                RankingsButton.a("Main");
                RankingsButton.B(1f, 1f, 1f, 0.7f);
                (RankingsButton as Button).b(0.9f, 0.9f);
                (RankingsButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // RankingsInfo and RankingsUpdate share the second number 135 and fourth number 30
            // with the detail row. RankingsUpdate's 375 + 95 = 470 is below RankingsInfo's 565.
            RankingsInfoButton = target.Bm().A("RankingsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 565f, 135f, 60f, 30f);
            if (RankingsInfoButton != null)
            {
                RankingsInfoButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                RankingsInfoButton.E(true);
                RankingsInfoButton.a("Main");
                RankingsInfoButton.B(1f, 1f, 1f, 0.7f);
                RankingsInfoButton.b(0.9f, 0.9f);
                RankingsInfoButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsUpdateButton = target.Bm().A("RankingsUpdate", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 375f, 135f, 95f, 30f);
            if (RankingsUpdateButton != null)
            {
                RankingsUpdateButton.E(true);
                RankingsUpdateButton.a("Main");
                RankingsUpdateButton.B(1f, 1f, 1f, 0.7f);
                RankingsUpdateButton.b(0.9f, 0.9f);
                RankingsUpdateButton.A(TextRenderer.HorizontalAlign.Centre);
                RankingsUpdateButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            GamesBackground = target.Bm().C("GamesBg", "MWIN_TEXBUT_DEFAULT", "Recent Games Played", 5f, 180f, 630f, 265f);
            if (GamesBackground != null)
            {
                GamesBackground.a("Main");
                GamesBackground.B(1f, 1f, 1f, 0.7f);
                GamesBackground.b(0.9f, 0.9f);
                (GamesBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            GamesButton = target.Bm().A("Games", "MWIN_TEXBUT_DEFAULT", 15f, 210f, 610f, 230f);
            if (GamesButton != null)
            {
                GamesButton.a("Main");
                GamesButton.B(1f, 1f, 1f, 0.7f);
                (GamesButton as Button).b(0.9f, 0.9f);
                (GamesButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            BackButton = target.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 195f, 160f, 80f, 25f);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1f, 1f, 1f, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
                BackButton.at();
            }
            else
            {
                success = false;
            }
            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as BuildDesktopWindow, but with TabletLandscape and
        /// AddTabletLandscapeControls. It shares B(0, 0), BWT "MWIN_TEXBUT_NONE" and BWX
        /// "AccProfile_Title" with the desktop and tablet portrait builds, and differs in BWo 40,
        /// BWp 440 and a null BWY.
        /// </summary>
        public Window BuildTabletLandscapeWindow(WindowWorkspace workspace)
        {
            MainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard, 
                BWO = 0f, 
                BWo = 40f, 
                BWP = 640f, 
                BWp = 440f, 
                BWQ = Window.WindowAnchor.BWG, 
                BWq = true, 
                BWR = false, 
                BWr = true, 
                BWs = "MWIN_TEXBUT_DEFAULT", 
                BWv = "MWIN_TEXBUT_DEFAULT", 
                BWw = null, 
                BWT = "MWIN_TEXBUT_NONE", 
                BWt = "Main", 
                BWS = "Account Profile", 
                BWV = "Back", 
                BWW = "Info.", 
                BWX = "AccProfile_Title", 
                BWx = "Common_ButtonGoBack", 
                BWY = null
            };
            workspace.SetLayout(DisplayProfile.Layout.TabletLandscape);
            MainWindow = workspace.AddWindow("MainWin", in options);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1f, 1f, 1f, 0.8f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0f, 0f);
            if (!this.AddTabletLandscapeControls(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            if (ScreenInfo.ScreenMetrics.IsDesktop)
            {
                MainWindow.A(true, false);
            }
            MainWindow.A((Control)this);
            return MainWindow;
        }
        
        /// <summary>
        /// Same clearing, order, styling and failure handling as the other Add*Controls. The two
        /// upper panels both start at second number 0 and share 310 and 185: RankingBg 325 = 5 +
        /// 310 + 10, and GamesBg's 185 = 0 + 185 with no gap.
        /// </summary>
        public bool AddTabletLandscapeControls(Window target)
        {
            ProfileBackground = null;
            InfoButton = null;
            AvatarButton = null;
            UpdateDetailsButton = null;
            EditDetailsButton = null;
            VerifyButton = null;
            DisconnectButton = null;
            DeleteButton = null;
            RankingsBackground = null;
            RankingsButton = null;
            RankingsInfoButton = null;
            RankingsUpdateButton = null;
            GamesBackground = null;
            GamesButton = null;
            BackButton = null;
            if (target == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool success = true;
            ProfileBackground = target.Bm().C("ProfileBg", "MWIN_TEXBUT_DEFAULT", "Your Details", 5f, 0f, 310f, 185f);
            if (ProfileBackground != null)
            {
                ProfileBackground.a("Main");
                ProfileBackground.B(1f, 1f, 1f, 0.7f);
                ProfileBackground.b(0.9f, 0.9f);
                (ProfileBackground as Button).A(TextRenderer.HorizontalAlign.None);
                ProfileBackground.C("AccProfile_YourDetails");
            }
            else
            {
                success = false;
            }
            InfoButton = target.Bm().A("Info", "MWIN_TEXBUT_DEFAULT", 10f, 35f, 215f, 95f);
            if (InfoButton != null)
            {
                InfoButton.a("Main");
                InfoButton.B(1f, 1f, 1f, 0.7f);
                (InfoButton as Button).b(0.9f, 0.9f);
                (InfoButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // Avatar's first number is Info's 10 + 215 + 10 = 235.
            AvatarButton = target.Bm().A("Avatar", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 235f, 38f, 70f, 90f);
            if (AvatarButton != null)
            {
                AvatarButton.a("Main");
                AvatarButton.B(1f, 1f, 1f, 0.7f);
                AvatarButton.b(0.9f, 0.9f);
                AvatarButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // The detail row uses a gap of 5: 15 + 65 + 5 = 85 for Edit, 85 + 40 + 5 = 130 for
            // Verify, 130 + 50 + 5 = 185 for Disconnect and 185 + 65 + 5 = 255 for Delete. As in
            // tablet portrait, Update through Disconnect get E(true).
            UpdateDetailsButton = target.Bm().A("UpdateDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 15f, 140f, 65f, 35f);
            if (UpdateDetailsButton != null)
            {
                UpdateDetailsButton.E(true);
                UpdateDetailsButton.a("Main");
                UpdateDetailsButton.B(1f, 1f, 1f, 0.7f);
                UpdateDetailsButton.b(0.9f, 0.9f);
                UpdateDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
                UpdateDetailsButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            EditDetailsButton = target.Bm().A("EditDetails", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Edit", 85f, 140f, 40f, 35f);
            if (EditDetailsButton != null)
            {
                EditDetailsButton.E(true);
                EditDetailsButton.a("Main");
                EditDetailsButton.B(1f, 1f, 1f, 0.7f);
                EditDetailsButton.b(0.9f, 0.9f);
                EditDetailsButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            VerifyButton = target.Bm().A("Verify", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Verify", 130f, 140f, 50f, 35f);
            if (VerifyButton != null)
            {
                VerifyButton.E(true);
                VerifyButton.a("Main");
                VerifyButton.B(1f, 1f, 1f, 0.7f);
                VerifyButton.b(0.9f, 0.9f);
                VerifyButton.A(TextRenderer.HorizontalAlign.Centre);
                VerifyButton.C("Recommend_Verify");
            }
            else
            {
                success = false;
            }
            DisconnectButton = target.Bm().A("Disconnect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Disconnect", 185f, 140f, 65f, 35f);
            if (DisconnectButton != null)
            {
                DisconnectButton.E(true);
                DisconnectButton.a("Main");
                DisconnectButton.B(1f, 1f, 1f, 0.7f);
                DisconnectButton.b(0.71f, 0.71f);
                DisconnectButton.A(TextRenderer.HorizontalAlign.Centre);
                DisconnectButton.C("Common_ButtonDisconnect");
            }
            else
            {
                success = false;
            }
            DeleteButton = target.Bm().A("Delete", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 255f, 140f, 50f, 35f);
            if (DeleteButton != null)
            {
                DeleteButton.a("Main");
                DeleteButton.B(1f, 1f, 1f, 0.7f);
                DeleteButton.b(0.71f, 0.71f);
                DeleteButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsBackground = target.Bm().C("RankingBg", "MWIN_TEXBUT_DEFAULT", "Your Rankings", 325f, 0f, 310f, 185f);
            if (RankingsBackground != null)
            {
                RankingsBackground.a("Main");
                RankingsBackground.B(1f, 1f, 1f, 0.7f);
                RankingsBackground.b(0.9f, 0.9f);
                (RankingsBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            RankingsButton = target.Bm().A("Rankings", "MWIN_TEXBUT_DEFAULT", 330f, 35f, 230f, 140f);
            if (RankingsButton != null)
            {
                RankingsButton.a("Main");
                RankingsButton.B(1f, 1f, 1f, 0.7f);
                (RankingsButton as Button).b(0.9f, 0.9f);
                (RankingsButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            // RankingsInfo's 590 + 35 and RankingsUpdate's 565 + 60 both come to 625, the same end
            // that RankingsButton's 330 + 230 + 35 reaches for RankingsInfo.
            RankingsInfoButton = target.Bm().A("RankingsInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 590f, 35f, 35f, 35f);
            if (RankingsInfoButton != null)
            {
                RankingsInfoButton.SetStandardOverlay(Renderer.StdOverlay.Info);
                RankingsInfoButton.E(true);
                RankingsInfoButton.a("Main");
                RankingsInfoButton.B(1f, 1f, 1f, 0.7f);
                RankingsInfoButton.b(0.9f, 0.9f);
                RankingsInfoButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            RankingsUpdateButton = target.Bm().A("RankingsUpdate", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Update", 565f, 140f, 60f, 35f);
            if (RankingsUpdateButton != null)
            {
                RankingsUpdateButton.E(true);
                RankingsUpdateButton.a("Main");
                RankingsUpdateButton.B(1f, 1f, 1f, 0.7f);
                RankingsUpdateButton.b(0.9f, 0.9f);
                RankingsUpdateButton.A(TextRenderer.HorizontalAlign.Centre);
                RankingsUpdateButton.C("Scores_Update");
            }
            else
            {
                success = false;
            }
            GamesBackground = target.Bm().C("GamesBg", "MWIN_TEXBUT_DEFAULT", "Recent Games Played", 5f, 185f, 630f, 260f);
            if (GamesBackground != null)
            {
                GamesBackground.a("Main");
                GamesBackground.B(1f, 1f, 1f, 0.7f);
                GamesBackground.b(0.9f, 0.9f);
                (GamesBackground as Button).A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                success = false;
            }
            // GamesButton's 10 + 620 also comes to 630, the value the three panels reach (5 + 630
            // for GamesBg).
            GamesButton = target.Bm().A("Games", "MWIN_TEXBUT_DEFAULT", 10f, 220f, 620f, 215f);
            if (GamesButton != null)
            {
                GamesButton.a("Main");
                GamesButton.B(1f, 1f, 1f, 0.7f);
                (GamesButton as Button).b(0.9f, 0.9f);
                (GamesButton as Button).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                success = false;
            }
            BackButton = target.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 195f, 160f, 80f, 25f);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1f, 1f, 1f, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
                BackButton.at();
            }
            else
            {
                success = false;
            }
            if (!success)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

		/// <summary>
		/// Clears seventeen reference fields: ProfileLayout, MainWindow and the fifteen controls.
		/// ScreenInfo is not touched here, because the constructors set it to null themselves
		/// before calling OnLoad. Calling OnLoad after a build only drops these references; nothing
		/// here removes the collection, the window or the controls from the objects they were added
		/// to.
		/// </summary>
		public override void OnLoad()
		{
            ProfileLayout = null;
            MainWindow = null;
            ProfileBackground = null;
            InfoButton = null;
            AvatarButton = null;
            UpdateDetailsButton = null;
            EditDetailsButton = null;
            VerifyButton = null;
            DisconnectButton = null;
            DeleteButton = null;
            RankingsBackground = null;
            RankingsButton = null;
            RankingsInfoButton = null;
            RankingsUpdateButton = null;
            GamesBackground = null;
            GamesButton = null;
            BackButton = null;
        }
	}
}
