/*
 * Builds the accumulated rankings screen. The control binds to a screen host. When its host is
 * ready, it adds an "AccRankings" collection to a popup collection manager and fills it with one
 * main window laid out for the window manager's current display layout. CreateRankings picks one
 * of five Create*Window methods by that layout. Each of those adds "MainWin", styles it and calls
 * its matching Add*Controls method, which places the same five controls at positions specific to
 * that layout. The control references live in public fields that OnLoad and every Add*Controls
 * call reset to null first, so after a failed build they hold only what was actually created. The
 * input hooks are empty, and ApplyLayout reruns just the control placement on an existing window.
 */
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus
{
	/// <summary>
	/// Accumulated Rankings window
	/// </summary>
	public class RankingsScreen : Control
	{
		/// <summary>
		/// Stays null until BindContext succeeds; every CreateXxxWindow reads DisplayInfo.ScreenMetrics.IsDesktop
		/// with no null check, so a window can only be built after a host with a window has been
		/// bound.
		/// </summary>
		public DisplayProfile DisplayInfo;

        /// <summary>
        /// Set only by a CreateRankings call that got a collection. It is reset to null at the
        /// start of that method and by OnLoad, so null means the last attempt built no collection.
        /// </summary>
        public WindowWorkspace RankingsCollection;
		/// <summary>
		/// Holds the "MainWin" window of whichever layout was built last. Each Create*Window clears
		/// it first, so it stays null if AddWindow fails.
		/// </summary>
		public Window MainWindow;
		/// <summary>
		/// These five control fields are overwritten by whichever Add*Controls ran last, including
		/// one reached through ApplyLayout. A control that failed to be created stays null while
		/// the others keep their new references.
		/// </summary>
		public Button WhichButton;
		public Button WhichPanel;
		public Button FilterButton;
		/// <summary>
		/// Unlike the other four controls, this one is typed ChatSource. It is created through a
		/// Bm().A overload that takes a name, a style string and four numbers but no kind or
		/// caption.
		/// </summary>
		public ChatSource RankingsList;
		public Button BackButton;


		/// <summary>
		/// Both constructors run the same sequence. OnLoad clears the references, BindContext runs
		/// only for a non-null host, and then DisplayInfo is refreshed from the inherited window if
		/// that is set. With a null ssm, BindContext is skipped, so DisplayInfo stays null unless
		/// window is already non-null, and any Create*Window would then fail on DisplayInfo. This
		/// overload also hands MWIN to the base constructor.
		/// </summary>
		public RankingsScreen(WindowManager MWIN, ScreenHost ssm) : base(MWIN, ssm)
		{
			// OnLoad does not touch DisplayInfo, so the constructors clear it explicitly before
			// anything else runs.
			DisplayInfo = null;
			OnLoad();
			if (ssm != null)
				BindContext(ssm);
			// Whether window was set by BindContext or was already non-null for some other reason,
			// its Profile becomes DisplayInfo. When window is null, DisplayInfo keeps whatever the
			// earlier steps left.
			if (window != null)
				DisplayInfo = window.Profile;
		}

		/// <summary>
		/// Identical to the other constructor, except that the base is given only the host and no
		/// window manager.
		/// </summary>
		public RankingsScreen(ScreenHost ssm) : base(ssm)
		{
			DisplayInfo = null;
			OnLoad();
			if (ssm != null)
				BindContext(ssm);
			if (window != null)
				DisplayInfo = window.Profile;
		}

		/// <summary>
		/// Hides rather than overrides the base BindContext. The LogCondition call only logs, so a
		/// null host still reaches ssm.GetWindow() and throws.
		/// </summary>
		public void BindContext (ScreenHost ssm)
		{
			Log2.LogCondition((ssm != null && ssm.GetWindow() != null), "invalid state state manager");
			base.BindContext(ssm);
			// Here window is the inherited field. It is read back from the host after
			// base.BindContext so that DisplayInfo follows the host's current window, and both
			// become null if the host has no window.
			window = ssm.GetWindow();
			DisplayInfo = window != null ? window.Profile : null;
		}

		/// <summary>
		/// Binds this screen to ssm first, so window and DisplayInfo come from that host. It then
		/// returns whatever ssm.A reports for the given ScreenId and this screen.
		/// </summary>
		public bool TryShow (ScreenHost ssm, ScreenId _eProfile)
		{
			Log2.LogCondition((ssm != null), "invalid state manager");
			// this.BindContext resolves to the hiding method in this class, which also sets window
			// and DisplayInfo, both of which the Create*Window methods read later.
			this.BindContext(ssm);
			return ssm.A(_eProfile, this);
		}

		/// <summary>
		/// The data, redraw and input hooks are empty, so this screen does no work when data is
		/// pushed to it, on redraw or on input events.
		/// </summary>
		public override void OnData (object x)
		{
		}

		public override void OnRedraw ()
		{
		}

		public override void OnEvent (InputEvent EVENT)
		{
		}

		/// <summary>
		/// Returns false for every button and snapshot, including BackButton, so this screen
		/// reports no command as handled.
		/// </summary>
		public override bool OnCommand (Button sender, Button.ButtonSnapshot eEvent)
		{
			return false;
		}
		/// <summary>
		/// Returns true whenever a collection was built. Its window may still have failed, because
		/// CreateRankings returns the collection even when its Create*Window call returned null.
		/// </summary>
		public override bool OnHostReady (WindowManager MWIN)
		{
			if (MWIN == null)
			{
				Log2.LogStep("No mwin");
				return false;
			}
			// MWIN.N() is passed as the desktop. If it returns null, CreateRankings calls N()
			// again itself and fails with a log if the result is still null.
			if (CreateRankings(MWIN, MWIN.N()) == null)
				return false;
			return true;
		}

		/// <summary>
		/// Resolves a popup collection manager, adds the "AccRankings" collection to it and builds
		/// the layout-specific main window inside. It returns the collection, or null when MWIN is
		/// null, no manager can be found or AddCollection fails.
		/// </summary>
		public WindowWorkspace CreateRankings (WindowManager MWIN, PopupCollectionManager mDesktop)
		{
			// Cleared first so that every early return leaves RankingsCollection null rather than
			// pointing at a collection from an earlier call.
			RankingsCollection = null;
			if (MWIN == null)
			{
				Log2.LogStep("No mwin");
				return null;
			}
			PopupCollectionManager desk;
			// A caller-supplied manager wins; only a null argument falls back to MWIN.N().
			if (mDesktop != null)
				desk = mDesktop;
			else
			{
				desk = MWIN.N();
				if (desk == null)
				{
					Log2.LogStep("Could not get default desktop");
					return null;
				}
			}
			WindowWorkspace mAR = desk.AddCollection("AccRankings");
			if (mAR != null)
			{
				bool done = false;

				// The layout read from MWIN.b() is set on the collection here, but each
				// Create*Window then sets its own fixed layout again. For a layout value outside
				// the five below, the collection is first set to that value and then overwritten
				// with Desktop by CreateDesktopWindow.
				mAR.SetLayout(MWIN.b());
				// These are independent ifs, and b() is read again for each comparison. As long as
				// b() returns the same value throughout, at most one branch runs, because the five
				// compared values are distinct.
				if (MWIN.b() == DisplayProfile.Layout.Desktop)
				{
					CreateDesktopWindow(mAR);
					done = true;
				}
				if (MWIN.b() == DisplayProfile.Layout.PhonePortrait)
				{
					CreatePhonePortraitWindow(mAR);
					done = true;
				}
				if (MWIN.b() == DisplayProfile.Layout.PhoneLandscape)
				{
					CreatePhoneLandscapeWindow(mAR);
					done = true;
				}
				if (MWIN.b() == DisplayProfile.Layout.TabletPortrait)
				{
					CreateTabletPortraitWindow(mAR);
					done = true;
				}
				if (MWIN.b() == DisplayProfile.Layout.TabletLandscape)
				{
					CreateTabletLandscapeWindow(mAR);
					done = true;
				}
				// Any layout not matched above gets the desktop window.
				if (!done)
				{
					CreateDesktopWindow(mAR);
					done = true;
				}
			}
			else
			{
				Log2.LogStep("Could not create collection 'AccRankings'");
				return null;
			}
			// The collection is stored and returned whether or not the chosen Create*Window
			// succeeded, because its Window result is discarded.
			RankingsCollection = mAR;
			return mAR;
		}

		/// <summary>
		/// Places the five controls on an existing window for layout l without creating a window or
		/// touching any collection. The parameter named window shadows the inherited field of that
		/// name, so the base window is not used here. It returns false only for a null window.
		/// Otherwise done is true at the end and the Add*Controls result is dropped, so true does
		/// not mean all controls were created.
		/// </summary>
		public bool ApplyLayout (DisplayProfile.Layout l, Window window)
		{
			if (window == null)
			{
				Log2.LogNoteF(null);
				return false;
			}
			bool done = false;
			if (l == DisplayProfile.Layout.Desktop)
			{
				AddDesktopControls(window);
				done = true;
			}
			if (l == DisplayProfile.Layout.PhonePortrait)
			{
				AddPhonePortraitControls(window);
				done = true;
			}
			if (l == DisplayProfile.Layout.PhoneLandscape)
			{
				AddPhoneLandscapeControls(window);
				done = true;
			}
			if (l == DisplayProfile.Layout.TabletPortrait)
			{
				AddTabletPortraitControls(window);
				done = true;
			}
			if (l == DisplayProfile.Layout.TabletLandscape)
			{
				AddTabletLandscapeControls(window);
				done = true;
			}
			// Same fallback as in CreateRankings: an unmatched layout gets the desktop controls.
			if (!done)
			{
				AddDesktopControls(window);
				done = true;
			}
			return done;
		}

        /// <summary>
        /// Adds "MainWin" to coll under the desktop layout, styles it, adds the desktop controls
        /// and finally passes this screen to the window. coll is used without a null check. It
        /// returns null only if AddWindow fails. A control failure is only logged, and the window
        /// is still returned and kept in MainWindow.
        /// </summary>
        public Window CreateDesktopWindow(WindowWorkspace coll)
        {
            MainWindow = null;
            // The five Create*Window methods use the same options except BWo and BWp. Their sum is
            // 480 in each case: 30 + 450 here, and 50 + 430, 55 + 425, 35 + 445 and 40 + 440 in
            // the others.
            Window.WindowOptions NewWin = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0,
                BWo = 30,
                BWP = 640,
                BWp = 450,
                BWQ = Window.WindowAnchor.BWG,
                BWq = true,
                BWR = true,
                BWr = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",

                BWt = "Main",
                BWS = "Online Rankings",
                BWV = "Back",
                BWW = "Info",
                BWX = "AccRankings_Title",
                BWx = "Common_ButtonGoBack",
                BWY = "Common_InfoShort"
            };

            // Design for desktop
            coll.SetLayout(DisplayProfile.Layout.Desktop);
            // Every layout adds its window under the same name "MainWin".
            MainWindow = coll.AddWindow("MainWin", NewWin);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1, 1, 1, 0.8f);
            MainWindow.A(1.0f, 1.0f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);

            MainWindow.B(0, 0);

            // Failure is only logged, so the window stays in the collection with whatever controls
            // were created.
            if (!AddDesktopControls(MainWindow))
                Log2.LogStep("Could not add buttons to window");

            // Desktop is the only layout that passes true as the second argument here; the other
            // four pass false. A null DisplayInfo fails at this point, after the window and its
            // controls already exist.
            if (DisplayInfo.ScreenMetrics.IsDesktop)
                MainWindow.A(true, true);

            // Runs after the controls are placed and after the DisplayInfo check, so it is skipped
            // if that check throws.
            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Populate the window
        /// </summary>
        public bool AddDesktopControls(Window win)
        {
            WhichButton = null;
            WhichPanel = null;
            FilterButton = null;
            RankingsList = null;
            BackButton = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // allout turns false on any failed control, but creation continues, so a partial set
            // can end up in the fields.
            bool allout = true;

            // Desktop is the only layout that calls at() on WhichButton. The other four call it on
            // WhichPanel and BackButton instead.
            WhichButton = win.Bm().A("Which",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    0,
                    200,
                    95,
                    30);
            if (WhichButton != null)
            {
                WhichButton.a("Main");
                WhichButton.B(1, 1, 1, 0.8f);
                WhichButton.b(1.0f, 1.0f);
                WhichButton.A(TextRenderer.HorizontalAlign.Centre);
                WhichButton.at();
            }
            else
                allout = false;

            // Here WhichPanel gets the style "MWIN_TEXBUT_DEFAULT", while the four other layouts
            // give it "Back2".
            WhichPanel = win.Bm().A(
                "WhichPanel",
                    Button.ButtonKind.Slash,
                    "MWIN_TEXBUT_DEFAULT",
                    "",
                    10,
                    5,
                    115,
                    70);
            if (WhichPanel != null)
            {
                WhichPanel.a("Main");
                WhichPanel.B(1, 1, 1, 0.8f);
                WhichPanel.b(1.0f, 1.0f);
                WhichPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // The filter and the list share the first number, 135. The filter's second and fourth
            // numbers, 5 + 25 = 30, stay below the list's second number, 35.
            FilterButton = win.Bm().A("Filter",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    135,
                    5,
                    495,
                    25);
            if (FilterButton != null)
            {
                FilterButton.a("Main");
                FilterButton.B(1, 1, 1, 0.8f);
                FilterButton.b(1.0f, 1.0f);
                FilterButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // In this layout the list's numbers are 135, 35, 500 and 410. Its second and fourth
            // numbers add to 445, not to this window's BWp of 450 as they do in the two tablet
            // layouts.
            RankingsList = win.Bm().A("Rankings", "Back2",
                135,
                35,
                500,
                410);
            if (RankingsList != null)
            {
                RankingsList.a("Main");
                RankingsList.B(1, 1, 1, 0.8f);
                ((Button)RankingsList).b(1.0f, 1.0f);
                ((Button)RankingsList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // This is the only control given the caption "Back". C receives "Common_ButtonGoBack",
            // the same string as BWx in the window options. It is styled with 0.7 and 0.9 where
            // the other controls use 0.8 and 1.0.
            BackButton = win.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back",
                    20,
                    325,
                    80,
                    25);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1, 1, 1, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
            }
            else
                allout = false;

            // A single log line covers any number of failed controls.
            if (!allout)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same sequence and failure rules as CreateDesktopWindow, with the phone
        /// portrait layout, BWo 50 and BWp 430, and false as the second argument to MainWindow.A.
        /// </summary>
        public Window CreatePhonePortraitWindow(WindowWorkspace coll)
        {
            MainWindow = null;
            Window.WindowOptions NewWin = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0,
                BWo = 50,
                BWP = 640,
                BWp = 430,
                BWQ = Window.WindowAnchor.BWG,
                BWq = true,
                BWR = true,
                BWr = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",

                BWt = "Main",
                BWS = "Online Rankings",
                BWV = "Back",
                BWW = "Info",
                BWX = "AccRankings_Title",
                BWx = "Common_ButtonGoBack",
                BWY = "Common_InfoShort"
            };

            // Design for phone portrait
            coll.SetLayout(DisplayProfile.Layout.PhonePortrait);
            MainWindow = coll.AddWindow("MainWin", NewWin);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1, 1, 1, 0.8f);
            MainWindow.A(1.0f, 1.0f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);

            MainWindow.B(0, 0);

            if (!AddPhonePortraitControls(MainWindow))
                Log2.LogStep("Could not add buttons to window");

            if (DisplayInfo.ScreenMetrics.IsDesktop)
                MainWindow.A(true, false);

            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Keeps the same structure and return rule as AddDesktopControls. Here Which and Filter
        /// both use first number 5 and third number 630, with second numbers 5 and 50; since 5 + 40
        /// = 45, Which ends before Filter begins.
        /// </summary>
        public bool AddPhonePortraitControls(Window win)
        {
            WhichButton = null;
            WhichPanel = null;
            FilterButton = null;
            RankingsList = null;
            BackButton = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool allout = true;

            WhichButton = win.Bm().A("Which",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    5,
                    5,
                    630,
                    40);
            if (WhichButton != null)
            {
                WhichButton.a("Main");
                WhichButton.B(1, 1, 1, 0.8f);
                WhichButton.b(1.0f, 1.0f);
                WhichButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // Uses the "Back2" style here, and at() is called on this panel rather than on
            // WhichButton.
            WhichPanel = win.Bm().A(
                "WhichPanel",
                    Button.ButtonKind.Slash,
                    "Back2",
                    "",
                    250,
                    250,
                    235,
                    120);
            if (WhichPanel != null)
            {
                WhichPanel.a("Main");
                WhichPanel.B(1, 1, 1, 0.8f);
                WhichPanel.b(1.0f, 1.0f);
                WhichPanel.A(TextRenderer.HorizontalAlign.Centre);
                WhichPanel.at();
            }
            else
                allout = false;

            FilterButton = win.Bm().A("Filter",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    5,
                    50,
                    630,
                    40);
            if (FilterButton != null)
            {
                FilterButton.a("Main");
                FilterButton.B(1, 1, 1, 0.8f);
                FilterButton.b(1.0f, 1.0f);
                FilterButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // The second and fourth numbers, 95 + 335 = 430, equal this window's BWp.
            RankingsList = win.Bm().A("Rankings", "Back2",
                0,
                95,
                640,
                335);
            if (RankingsList != null)
            {
                RankingsList.a("Main");
                RankingsList.B(1, 1, 1, 0.8f);
                ((Button)RankingsList).b(1.0f, 1.0f);
                ((Button)RankingsList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // The four non-desktop layouts all give BackButton the same numbers: 300, 190, 80 and
            // 25.
            BackButton = win.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back",
                    300,
                    190,
                    80,
                    25);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1, 1, 1, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
                // As in the other non-desktop layouts, at() is called on BackButton.
                BackButton.at();
            }
            else
                allout = false;

            if (!allout)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same sequence as the other Create*Window methods, with the phone landscape
        /// layout, BWo 55 and BWp 425.
        /// </summary>
        public Window CreatePhoneLandscapeWindow(WindowWorkspace coll)
        {
            MainWindow = null;
            Window.WindowOptions NewWin = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0,
                BWo = 55,
                BWP = 640,
                BWp = 425,
                BWQ = Window.WindowAnchor.BWG,
                BWq = true,
                BWR = true,
                BWr = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",

                BWt = "Main",
                BWS = "Online Rankings",
                BWV = "Back",
                BWW = "Info",
                BWX = "AccRankings_Title",
                BWx = "Common_ButtonGoBack",
                BWY = "Common_InfoShort"
            };

            // Design for phone landscape
            coll.SetLayout(DisplayProfile.Layout.PhoneLandscape);
            MainWindow = coll.AddWindow("MainWin", NewWin);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1, 1, 1, 0.8f);
            MainWindow.A(1.0f, 1.0f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);

            MainWindow.B(0, 0);

            if (!AddPhoneLandscapeControls(MainWindow))
                Log2.LogStep("Could not add buttons to window");

            if (DisplayInfo.ScreenMetrics.IsDesktop)
                MainWindow.A(true, false);

            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Keeps the same structure as AddDesktopControls. Which and Filter sit at second numbers 0
        /// and 55, with a fourth number of 50 each, so 0 + 50 = 50 ends before 55.
        /// </summary>
        public bool AddPhoneLandscapeControls(Window win)
        {
            WhichButton = null;
            WhichPanel = null;
            FilterButton = null;
            RankingsList = null;
            BackButton = null;

            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool allout = true;

            WhichButton = win.Bm().A("Which",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    5,
                    0,
                    630,
                    50);
            if (WhichButton != null)
            {
                // E(true) is called on WhichButton in this layout and in both tablet layouts, but
                // not in the desktop or phone portrait layouts.
                WhichButton.E(true);
                WhichButton.a("Main");
                WhichButton.B(1, 1, 1, 0.8f);
                WhichButton.b(1.0f, 1.0f);
                WhichButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            WhichPanel = win.Bm().A(
                "WhichPanel",
                    Button.ButtonKind.Slash,
                    "Back2",
                    "",
                    70,
                    140,
                    155,
                    170);
            if (WhichPanel != null)
            {
                WhichPanel.a("Main");
                WhichPanel.B(1, 1, 1, 0.8f);
                WhichPanel.b(1.0f, 1.0f);
                WhichPanel.A(TextRenderer.HorizontalAlign.Centre);
                WhichPanel.at();
            }
            else
                allout = false;

            FilterButton = win.Bm().A("Filter",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    5,
                    55,
                    630,
                    50);
            if (FilterButton != null)
            {
                FilterButton.a("Main");
                FilterButton.B(1, 1, 1, 0.8f);
                FilterButton.b(1.0f, 1.0f);
                FilterButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // Here 110 + 310 = 420, five short of this window's BWp of 425.
            RankingsList = win.Bm().A("Rankings", "Back2",
                0,
                110,
                640,
                310);
            if (RankingsList != null)
            {
                RankingsList.a("Main");
                RankingsList.B(1, 1, 1, 0.8f);
                ((Button)RankingsList).b(1.0f, 1.0f);
                ((Button)RankingsList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            BackButton = win.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back",
                    300,
                    190,
                    80,
                    25);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1, 1, 1, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
                BackButton.at();
            }
            else
                allout = false;

            if (!allout)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same sequence as the other Create*Window methods, with the tablet portrait
        /// layout, BWo 35 and BWp 445.
        /// </summary>
        public Window CreateTabletPortraitWindow(WindowWorkspace coll)
        {
            MainWindow = null;
            Window.WindowOptions NewWin = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0,
                BWo = 35,
                BWP = 640,
                BWp = 445,
                BWQ = Window.WindowAnchor.BWG,
                BWq = true,
                BWR = true,
                BWr = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",

                BWt = "Main",
                BWS = "Online Rankings",
                BWV = "Back",
                BWW = "Info",
                BWX = "AccRankings_Title",
                BWx = "Common_ButtonGoBack",
                BWY = "Common_InfoShort"
            };

            // Design for tablet portrait
            coll.SetLayout(DisplayProfile.Layout.TabletPortrait);
            MainWindow = coll.AddWindow("MainWin", NewWin);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1, 1, 1, 0.8f);
            MainWindow.A(1.0f, 1.0f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);

            MainWindow.B(0, 0);

            if (!AddTabletPortraitControls(MainWindow))
                Log2.LogStep("Could not add buttons to window");

            if (DisplayInfo.ScreenMetrics.IsDesktop)
                MainWindow.A(true, false);

            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Keeps the same structure as AddDesktopControls. Which and Filter are each 30 high at
        /// second numbers 5 and 40, so 5 + 30 = 35 ends before 40.
        /// </summary>
        public bool AddTabletPortraitControls(Window win)
        {
            WhichButton = null;
            WhichPanel = null;
            FilterButton = null;
            RankingsList = null;
            BackButton = null;

            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool allout = true;

            WhichButton = win.Bm().A("Which",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    5,
                    5,
                    630,
                    30);
            if (WhichButton != null)
            {
                WhichButton.E(true);
                WhichButton.a("Main");
                WhichButton.B(1, 1, 1, 0.8f);
                WhichButton.b(1.0f, 1.0f);
                WhichButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            WhichPanel = win.Bm().A(
                "WhichPanel",
                    Button.ButtonKind.Slash,
                    "Back2",
                    "",
                    25,
                    25,
                    95,
                    125);
            if (WhichPanel != null)
            {
                WhichPanel.a("Main");
                WhichPanel.B(1, 1, 1, 0.8f);
                WhichPanel.b(1.0f, 1.0f);
                WhichPanel.A(TextRenderer.HorizontalAlign.Centre);
                WhichPanel.at();
            }
            else
                allout = false;

            FilterButton = win.Bm().A("Filter",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    5,
                    40,
                    630,
                    30);
            if (FilterButton != null)
            {
                FilterButton.a("Main");
                FilterButton.B(1, 1, 1, 0.8f);
                FilterButton.b(1.0f, 1.0f);
                FilterButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // The list's second and fourth numbers, 80 + 365 = 445, equal this window's BWp.
            RankingsList = win.Bm().A("Rankings", "Back2",
                0,
                80,
                640,
                365);
            if (RankingsList != null)
            {
                RankingsList.a("Main");
                RankingsList.B(1, 1, 1, 0.8f);
                ((Button)RankingsList).b(1.0f, 1.0f);
                ((Button)RankingsList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            BackButton = win.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back",
                    300,
                    190,
                    80,
                    25);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1, 1, 1, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
                BackButton.at();
            }
            else
                allout = false;

            if (!allout)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Follows the same sequence as the other Create*Window methods, with the tablet landscape
        /// layout, BWo 40 and BWp 440.
        /// </summary>
        public Window CreateTabletLandscapeWindow(WindowWorkspace coll)
        {
            MainWindow = null;
            Window.WindowOptions NewWin = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0,
                BWo = 40,
                BWP = 640,
                BWp = 440,
                BWQ = Window.WindowAnchor.BWG,
                BWq = true,
                BWR = true,
                BWr = true,
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",

                BWt = "Main",
                BWS = "Online Rankings",
                BWV = "Back",
                BWW = "Info",
                BWX = "AccRankings_Title",
                BWx = "Common_ButtonGoBack",
                BWY = "Common_InfoShort"
            };

            // Design for tablet landscape
            coll.SetLayout(DisplayProfile.Layout.TabletLandscape);
            MainWindow = coll.AddWindow("MainWin", NewWin);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            MainWindow.A(1, 1, 1, 0.8f);
            MainWindow.A(1.0f, 1.0f);
            MainWindow.A(TextRenderer.HorizontalAlign.Centre);

            MainWindow.B(0, 0);

            if (!AddTabletLandscapeControls(MainWindow))
                Log2.LogStep("Could not add buttons to window");

            if (DisplayInfo.ScreenMetrics.IsDesktop)
                MainWindow.A(true, false);

            MainWindow.A(this);

            return MainWindow;
        }

        /// <summary>
        /// Keeps the same structure as AddDesktopControls. Which and Filter have a fourth number of
        /// 35 at second numbers 5 and 45, so 5 + 35 = 40 ends before 45.
        /// </summary>
        public bool AddTabletLandscapeControls(Window win)
        {
            WhichButton = null;
            WhichPanel = null;
            FilterButton = null;
            RankingsList = null;
            BackButton = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool allout = true;

            WhichButton = win.Bm().A("Which",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    5,
                    5,
                    630,
                    35);
            if (WhichButton != null)
            {
                WhichButton.E(true);
                WhichButton.a("Main");
                WhichButton.B(1, 1, 1, 0.8f);
                WhichButton.b(1.0f, 1.0f);
                WhichButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            WhichPanel = win.Bm().A(
                "WhichPanel",
                    Button.ButtonKind.Slash,
                    "Back2",
                    "",
                    25,
                    20,
                    125,
                    140);
            if (WhichPanel != null)
            {
                WhichPanel.a("Main");
                WhichPanel.B(1, 1, 1, 0.8f);
                WhichPanel.b(1.0f, 1.0f);
                WhichPanel.A(TextRenderer.HorizontalAlign.Centre);
                WhichPanel.at();
            }
            else
                allout = false;

            FilterButton = win.Bm().A("Filter",
                    Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "",
                    5,
                    45,
                    630,
                    35);
            if (FilterButton != null)
            {
                FilterButton.a("Main");
                FilterButton.B(1, 1, 1, 0.8f);
                FilterButton.b(1.0f, 1.0f);
                FilterButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            // The list's second and fourth numbers, 85 + 355 = 440, equal this window's BWp.
            RankingsList = win.Bm().A("Rankings", "Back2",
                0,
                85,
                640,
                355);
            if (RankingsList != null)
            {
                RankingsList.a("Main");
                RankingsList.B(1, 1, 1, 0.8f);
                ((Button)RankingsList).b(1.0f, 1.0f);
                ((Button)RankingsList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
                allout = false;

            BackButton = win.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back",
                    300,
                    190,
                    80,
                    25);
            if (BackButton != null)
            {
                BackButton.a("Main");
                BackButton.B(1, 1, 1, 0.7f);
                BackButton.b(0.9f, 0.9f);
                BackButton.A(TextRenderer.HorizontalAlign.Centre);
                BackButton.C("Common_ButtonGoBack");
                BackButton.at();
            }
            else
                allout = false;

            if (!allout)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Assigns null to the collection, window and control references and does nothing else. It
        /// leaves DisplayInfo and the inherited window alone and removes nothing from any
        /// collection. The constructors call it before binding, so a new screen starts with no
        /// built UI references.
        /// </summary>
        public override void OnLoad ()
		{
			RankingsCollection = null;
			MainWindow = null;
			WhichButton = null;
			WhichPanel = null;
			FilterButton = null;
			RankingsList = null;
			BackButton = null;
		}
	}
}
