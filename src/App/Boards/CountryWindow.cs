/*
 * Builds the country-selection screen. When the host is ready, OnHostReady calls
 * CreateCountryCollection, which adds a "Country" collection to a desktop and picks one
 * Create...Window method from the layout that mwh.b() reports. That method adds a 640 by 480
 * "MainWin" window and fills it through the matching Add...Buttons method. Every Add...Buttons
 * method writes the same four public button fields, so whichever ran last owns them. ApplyLayout
 * reruns only the button step for a chosen layout on an existing window. The data, redraw and
 * event hooks are empty, and OnCommand returns false whatever it receives.
 */
using Utilities;
using App.Core;
using App.Widgets;
namespace App.Boards
{
	/// <summary>
	/// A GUI for choosing the player's country.
	/// </summary>
	public class CountryWindow : Control
	{
		/// <summary>
		/// Caches the display profile we were built against.
		/// </summary>
		public DisplayProfile Profile;
		/// <summary>
		/// Set only when CreateCountryCollection finishes successfully. That method clears it
		/// first, so it stays null after any failed attempt.
		/// </summary>
		public WindowWorkspace CountryCollection;
		/// <summary>
		/// Holds the window from the most recent Create...Window call. Each such call clears it
		/// first, so a failed AddWindow leaves it null rather than pointing at an older window.
		/// </summary>
		public Window MainWindow;
		/// <summary>
		/// These four buttons are reset to null and reassigned by every Add...Buttons call. After a
		/// partial failure, some may be null while others still refer to newly created buttons.
		/// </summary>
		public Button TitleButton;
		public Button ContinueButton;
		public Button CountryButton;
		public Button NoteButton;

		#region Constructors
		/// <summary>
		/// Order matters here. OnLoad clears the widget fields before BindContext runs, so binding
		/// is what fills Profile in. When i is null, BindContext is skipped, and Profile is filled
		/// only if the inherited window field is already non-null.
		/// </summary>
		public CountryWindow (WindowManager pm, ScreenHost i) : base (pm, i)
		{
			Profile = null; this.OnLoad (); if (i != null) { this.BindContext (i); }

			if (window != null) {
				Profile = window.Profile;
			}
		}

		/// <summary>
		/// Same set-up as the two-argument constructor; the only difference is that no window
		/// manager is passed to the base constructor.
		/// </summary>
		public CountryWindow (ScreenHost i) : base (i)
		{
			Profile = null; this.OnLoad (); if (i != null) { this.BindContext (i); }

			if (window != null) {
				Profile = window.Profile;
			}
		}

		/// <summary>
		/// Passes the host to the base class, stores the host's window in the inherited window
		/// field and caches that window's profile. Both i and i.GetWindow() are dereferenced here,
		/// so neither may be null. This is the only place besides the constructors that sets
		/// Profile.
		/// </summary>
		public void BindContext (ScreenHost i)
		{
			Log2.LogCondition (i != null && i.GetWindow () != null, "");
			base.BindContext (i);
			window = i.GetWindow ();
			// We also cache the display profile we were built against.
			Profile = window.Profile;
		}
			
		/// <summary>
		/// Binds first so that Profile matches mwin's window, then returns whatever mwin.A reports
		/// for placing this control on screen pg.
		/// </summary>
		public bool ShowInSession (ScreenHost mwin, ScreenId pg)
		{
			Log2.LogCondition (mwin != null, "");
			this.BindContext (mwin);

			return mwin.A (pg, this);
		}
		#endregion

		public override void OnData (object p)
		{
		}

		// Also unused.
		public override void OnRedraw ()
		{
		}

		// We're only listening to events, but we don't do anything with the events
		// received.
		public override void OnEvent (InputEvent e)
		{
		}
			
		// This GUI has no command Events or events.
		public override bool OnCommand (Button c, Button.ButtonSnapshot eventtype)
		{
			// Returns false for every button and every snapshot type, because no button on this
			// screen is wired to an action here.
			return false;
		}


		#region Main method
		/// <summary>
		/// A null manager fails before anything is created. Otherwise the result depends only on
		/// whether CreateCountryCollection returned a collection.
		/// </summary>
		public override bool OnHostReady (WindowManager mwh)
		{
			if (mwh == null) {
				Log2.LogStep ("No mwinp");
				return false;
			}
			// The Create...Window result is not checked further up, so this returns true whenever
			// the collection was added, even if its window or buttons could not be made.
			if (this.CreateCountryCollection (mwh, mwh.N ()) == null) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds a "Country" collection, tags it with the current layout and builds one window for
		/// that layout. It returns the collection, or null when the manager, the desktop or the
		/// collection is missing. The value returned by the chosen Create...Window call is ignored.
		/// </summary>
		public WindowWorkspace CreateCountryCollection (WindowManager mwh, PopupCollectionManager desktop)
		{
			// Cleared up front so that every early return below leaves the field null.
			CountryCollection = null;
			if (mwh == null) {
				Log2.LogStep ("No mwinp");
				return null;
			}

			// A caller-supplied desktop wins. mwh.N() is consulted only when desktop is null, and
			// a null from it as well ends the method.
			PopupCollectionManager containingDesktop;
			if (desktop != null) {
				containingDesktop = desktop;
			} else {
				containingDesktop = mwh.N ();
				if (containingDesktop == null) {
					Log2.LogStep ("Could not get default desktop");
					return null;
				}
			}
			WindowWorkspace mwin = containingDesktop.AddCollection ("Country");
			if (mwin != null) {
				bool bDone = false;

				// mwh.b() is called again for each comparison below, so the chain relies on it
				// returning the same layout every time. Each Create...Window method then
				// overwrites this layout with its own fixed value.
				mwin.SetLayout (mwh.b ());
				if (mwh.b () == DisplayProfile.Layout.Desktop) {
					this.CreateMainWindow (mwin);
					bDone = true;
				}
				if (mwh.b () == DisplayProfile.Layout.PhonePortrait) {
					this.CreatePhonePortraitWindow (mwin);
					bDone = true;
				}
				if (mwh.b () == DisplayProfile.Layout.PhoneLandscape) {
					this.CreatePhoneLandscapeWindow (mwin);
					bDone = true;
				}
				if (mwh.b () == DisplayProfile.Layout.TabletPortrait) {
					this.CreateTabletPortraitWindow (mwin);
					bDone = true;
				}
				if (mwh.b () == DisplayProfile.Layout.TabletLandscape) {
					this.CreateTabletLandscapeWindow (mwin);
					bDone = true;
				}
				// If we need to scale a portrait layout in landscape, then lets use phone
				// layout, so text is as big as possible.
				if (!bDone && mwh.b () == DisplayProfile.Layout.TabletPortrait) {
					this.CreatePhonePortraitWindow (mwin);
					bDone = true;
				}
				if (!bDone && mwh.b () == DisplayProfile.Layout.TabletLandscape) {
					this.CreatePhoneLandscapeWindow (mwin);
					bDone = true;
				}

				// Any layout value that none of the checks above matched falls back to the desktop
				// window.
				if (!bDone) {
					this.CreateMainWindow (mwin);
					bDone = true;
				}
			} else {
				Log2.LogStep ("Could not create collection 'Country'");
				return null;
			}

			// Reached only after a collection was added; the window inside it may still be
			// missing.
			CountryCollection = mwin;
			return mwin;
		}
		/// <summary>
		/// Refresh this gui with the specified layout and window.
		/// </summary>
		public bool ApplyLayout (DisplayProfile.Layout selected, Window win)
		{
			// Unlike CreateCountryCollection, this neither creates a window nor changes the
			// collection's layout; it only adds buttons to win. The chosen Add...Buttons result is
			// ignored, so any non-null window yields true even if buttons failed. A null window is
			// logged and yields false.
			if (win == null) {
				Log2.LogNoteF (null);
				return false;
			}

			bool bDone = false;
			if (selected == DisplayProfile.Layout.Desktop) {
				this.AddButtons (win);
				bDone = true;
			}
			if (selected == DisplayProfile.Layout.PhonePortrait) {
				this.AddPhonePortraitButtons (win);
				bDone = true;
			}
			if (selected == DisplayProfile.Layout.PhoneLandscape) {
				this.AddPhoneLandscapeButtons (win);
				bDone = true;
			}
			if (selected == DisplayProfile.Layout.TabletPortrait) {
				AddTabletPortraitButtons (win);
				bDone = true;
			}
			if (selected == DisplayProfile.Layout.TabletLandscape) {
				AddTabletLandscapeButtons (win);
				bDone = true;
			}
			// If we need to scale a portrait layout in landscape, then lets use phone
			// layout, so text is as big as possible.
			if (!bDone && selected == DisplayProfile.Layout.TabletPortrait) {
				this.AddPhonePortraitButtons (win);
				bDone = true;
			}
			if (!bDone && selected == DisplayProfile.Layout.TabletLandscape) {
				AddPhoneLandscapeButtons (win);
				bDone = true;
			}

			if (!bDone) {
				this.AddButtons (win);
				bDone = true;
			}

			// bDone is true on every path that reaches this line, because the final fallback sets
			// it.
			return bDone;
		}
		#endregion

		#region Window helpers
		/// <summary>
		/// Given a Window, creates the decoration inside: buttons, widgets, etc.
		/// </summary>
		/// <param name="mwin">The Window to build.</param>
		public Window CreateMainWindow (WindowWorkspace mwin)
		{
			// Clearing first means a failed AddWindow below leaves MainWindow null instead of
			// holding a window from an earlier build.
			MainWindow = null;
			// All five Create...Window methods use these same options for a 640 by 480 window.
			// They differ only in the layout they set and the button method they call.
			Window.WindowOptions copyArgs = new Window.WindowOptions () {
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0, BWo = 0, BWP = 640, BWp = 480,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false, BWR = false, BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null, BWt = "MWIN_FONT_DEFAULT",
				BWw = null, BWT = "MWIN_TEXBUT_NONE", BWS = null,
				BWV = null, BWW = null, BWX = null, BWx = null, BWY = null
			};


			// Forces the collection to Desktop, replacing the layout CreateCountryCollection set.
			// This also happens when this method is reached as the fallback for an unmatched
			// layout.
			mwin.SetLayout (DisplayProfile.Layout.Desktop);
			MainWindow = mwin.AddWindow ("MainWin", copyArgs);
			if (MainWindow == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			MainWindow.A (1, 1, 1, 1);
			MainWindow.A (1, 1);
			MainWindow.A (TextRenderer.HorizontalAlign.None);

			// And then position it within its parent window.
			MainWindow.B (0, 0);

			// A button failure is only logged. The method still finishes the remaining set-up and
			// returns the window.
			if (!this.AddButtons (MainWindow)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			// Profile is set only by BindContext or the constructors. The control must therefore
			// be bound before any Create...Window method runs, or this dereference fails.
			if (Profile.ScreenMetrics.IsDesktop) {
				MainWindow.A (true, true);
			}
			// Handed this control last, once all its buttons exist.
			MainWindow.A (this);
			return MainWindow;
		}

		/// <summary>
		/// Adds the GUI and widgets for people playing on a desktop.
		/// </summary>
		/// <param name="mwin">The Window to add the GUI to.</param>
		public bool AddButtons (Window mwin)
		{
			// All four fields are cleared before the null check. Even a call with a null window
			// therefore discards buttons from an earlier layout.
			TitleButton = null;
			ContinueButton = null;
			CountryButton = null;
			NoteButton = null;

			if (mwin == null) {
				Log2.LogStep ("No window");
				return false;
			}
			// eOk gathers failures instead of returning early. Every button is still attempted,
			// and a single missing button does not prevent the others.
			bool eOk = true;

			// Titles.
			TitleButton = mwin.Bm ().A ("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "SELECT YOUR COUNTRY", 189.0f, 18.0f, 262f, 18.0f);
			if (TitleButton != null) {
				TitleButton.a ("Main");
				TitleButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				TitleButton.b (1.3f, 1.3f);
				TitleButton.A (TextRenderer.HorizontalAlign.Centre);
				TitleButton.C ("Country_Title");
			} else {
				eOk = false;
			}
			// The first and third numbers leave equal margins in the 640-wide window for every
			// desktop element: title 189 + 262 + 189, continue 250 + 140 + 250, country 169.5 +
			// 301 + 169.5 and note 40 + 560 + 40. Each of these sums to 640.
			ContinueButton = mwin.Bm ().A ("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 250f, 425f, 140f, 35f);
			if (ContinueButton != null) {
				ContinueButton.a ("Main");
				ContinueButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				ContinueButton.b (1, 1);
				ContinueButton.A (TextRenderer.HorizontalAlign.Centre);
				ContinueButton.C ("Common_ButtonContinue");
			} else {
				eOk = false;
			}
			// Starts with the text " unset", including the leading space. Unlike the other three
			// buttons, it gets no C(...) call.
			CountryButton = mwin.Bm ().A ("Country", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " unset", 169.5f, 50.0f, 301f, 323.0f);
			if (CountryButton != null) {
				CountryButton.a ("Main");
				CountryButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryButton.b (1, 1);
				CountryButton.A (TextRenderer.HorizontalAlign.Centre);
			} else {
				eOk = false;
			}
			NoteButton = mwin.Bm ().A ("Note", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your country is used for the game's online features.", 40f, 380f, 560f, 33f);
			if (NoteButton != null) {
				NoteButton.a ("Main");
				NoteButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				NoteButton.b (1, 1);
				NoteButton.A (TextRenderer.HorizontalAlign.Centre);
				NoteButton.C ("Country_Note");
			} else {
				eOk = false;
			}

			// Logs once and returns false if any button is missing. The buttons that were created
			// stay in their fields.
			if (!eOk) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}

			return true;
		}


		/// <summary>
		/// Phone Portrait layout.
		/// Adds the GUI and widgets for people playing on a phone in
		/// portrait mode.
		/// </summary>
		/// <param name="mwin">The Window to add the GUI to.</param>
		public Window CreatePhonePortraitWindow (WindowWorkspace mwin)
		{
			// Same steps as CreateMainWindow, except that the collection is set to PhonePortrait
			// and AddPhonePortraitButtons fills the window.
			MainWindow = null;
			Window.WindowOptions copyArgs = new Window.WindowOptions () {
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0, BWo = 0, BWP = 640, BWp = 480,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false, BWR = false, BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null, BWt = "MWIN_FONT_DEFAULT",
				BWw = null, BWT = "MWIN_TEXBUT_NONE", BWS = null,
				BWV = null, BWW = null, BWX = null, BWx = null, BWY = null
			};

			mwin.SetLayout (DisplayProfile.Layout.PhonePortrait);
			MainWindow = mwin.AddWindow ("MainWin", copyArgs);
			if (MainWindow == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			MainWindow.A (1, 1, 1, 1);
			MainWindow.A (1, 1);
			MainWindow.A (TextRenderer.HorizontalAlign.None);

			// And then position it within its parent window.
			MainWindow.B (0, 0);

			if (!this.AddPhonePortraitButtons (MainWindow)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			if (Profile.ScreenMetrics.IsDesktop) {
				MainWindow.A (true, true);
			}
			MainWindow.A (this);
			return MainWindow;
		}

		/// <summary>
		/// Phone Portrait layout.
		/// </summary>
		public bool AddPhonePortraitButtons (Window mwin)
		{
			// Adds the same four buttons as AddButtons with phone-portrait geometry. The continue
			// button also gets E(true), which the desktop version does not call. The note starts
			// at 0 with width 640, so it spans the whole window width.
			TitleButton = null;
			ContinueButton = null;
			CountryButton = null;
			NoteButton = null;

			if (mwin == null) {
				Log2.LogStep ("No window");
				return false;
			}

			bool eOk = true;

			TitleButton = mwin.Bm ().A ("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "SELECT YOUR COUNTRY", 110, 10, 420, 25);
			if (TitleButton != null) {
				TitleButton.a ("Main");
				TitleButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				TitleButton.b (1.3f, 1.3f);
				TitleButton.A (TextRenderer.HorizontalAlign.Centre);
				TitleButton.C ("Country_Title");
			} else {
				eOk = false;
			}
			ContinueButton = mwin.Bm ().A ("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 220, 430, 200, 45);
			if (ContinueButton != null) {
				ContinueButton.E (true);
				ContinueButton.a ("Main");
				ContinueButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				ContinueButton.b (1, 1);
				ContinueButton.A (TextRenderer.HorizontalAlign.Centre);
				ContinueButton.C ("Common_ButtonContinue");
			} else {
				eOk = false;
			}
			CountryButton = mwin.Bm ().A ("Country", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " unset", 115, 40, 505, 350);
			if (CountryButton != null) {
				CountryButton.a ("Main");
				CountryButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryButton.b (1, 1);
				CountryButton.A (TextRenderer.HorizontalAlign.Centre);
			} else {
				eOk = false;
			}
			NoteButton = mwin.Bm ().A ("Note", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your country is used for the game's online features.", 0, 393, 640, 33);
			if (NoteButton != null) {
				NoteButton.a ("Main");
				NoteButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				NoteButton.b (1, 1);
				NoteButton.A (TextRenderer.HorizontalAlign.Centre);
				NoteButton.C ("Country_Note");
			} else {
				eOk = false;
			}

			if (!eOk) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Phone Landscape layout.
		/// Adds the GUI and widgets for people playing on a phone in
		/// landscape mode.
		/// </summary>
		/// <param name="mwin">The Window to add the GUI to.</param>
		public Window CreatePhoneLandscapeWindow (WindowWorkspace mwin)
		{
			// Same steps as CreateMainWindow, except that the collection is set to PhoneLandscape
			// and AddPhoneLandscapeButtons fills the window.
			MainWindow = null;
			Window.WindowOptions copyArgs = new Window.WindowOptions () {
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0, BWo = 0, BWP = 640, BWp = 480,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false, BWR = false, BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null, BWt = "MWIN_FONT_DEFAULT",
				BWw = null, BWT = "MWIN_TEXBUT_NONE", BWS = null,
				BWV = null, BWW = null, BWX = null, BWx = null, BWY = null
			};

			mwin.SetLayout (DisplayProfile.Layout.PhoneLandscape);
			MainWindow = mwin.AddWindow ("MainWin", copyArgs);
			if (MainWindow == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			MainWindow.A (1, 1, 1, 1);
			MainWindow.A (1, 1);
			MainWindow.A (TextRenderer.HorizontalAlign.None);

			// And then position it within its parent window.
			MainWindow.B (0, 0);

			if (!this.AddPhoneLandscapeButtons (MainWindow)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			if (Profile.ScreenMetrics.IsDesktop) {
				MainWindow.A (true, true);
			}
			MainWindow.A (this);
			return MainWindow;
		}

		/// <summary>
		/// Phone Landscape layout.
		/// </summary>
		public bool AddPhoneLandscapeButtons (Window win)
		{
			// The field reset, the null check and the eOk gathering work exactly as in AddButtons,
			// so one failed button does not stop the rest.
			TitleButton = null;
			ContinueButton = null;
			CountryButton = null;
			NoteButton = null;

			if (win == null) {
				Log2.LogStep ("No window");
				return false;
			}

			bool eOk = true;

			TitleButton = win.Bm ().A ("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "SELECT YOUR COUNTRY", 110, 10, 420, 35);
			if (TitleButton != null) {
				TitleButton.a ("Main");
				TitleButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				TitleButton.b (1.3f, 1.3f);
				TitleButton.A (TextRenderer.HorizontalAlign.Centre);
				TitleButton.C ("Country_Title");
			} else {
				eOk = false;
			}
			ContinueButton = win.Bm ().A ("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 220, 423, 200, 50);
			if (ContinueButton != null) {
				ContinueButton.E (true);
				ContinueButton.a ("Main");
				ContinueButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				ContinueButton.b (1, 1);
				ContinueButton.A (TextRenderer.HorizontalAlign.Centre);
				ContinueButton.C ("Common_ButtonContinue");
			} else {
				eOk = false;
			}
			// Fractional values keep this button centred: 107.8 + 424.39 + 107.8 = 639.99, which
			// is effectively the 640 width.
			CountryButton = win.Bm ().A ("Country", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " unset", 107.8f, 50.0f, 424.39f, 330.0f);
			if (CountryButton != null) {
				CountryButton.a ("Main");
				CountryButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryButton.b (1, 1);
				CountryButton.A (TextRenderer.HorizontalAlign.Centre);
			} else {
				eOk = false;
			}

			NoteButton = win.Bm ().A ("Note", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your country is used for the game's online features.", 5, 390, 635, 20);
			if (NoteButton != null) {
				NoteButton.a ("Main");
				NoteButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				NoteButton.b (1, 1);
				NoteButton.A (TextRenderer.HorizontalAlign.Centre);
				NoteButton.C ("Country_Note");
			} else {
				eOk = false;
			}

			if (!eOk) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tablet Portrait layout.
		/// Adds the GUI and widgets for people playing on a tablet in
		/// portrait mode.
		/// </summary>
		/// <param name="mwin">The Window to add the GUI to.</param>
		public Window CreateTabletPortraitWindow (WindowWorkspace mwin)
		{
			// Same steps as CreateMainWindow, except that the collection is set to TabletPortrait
			// and AddTabletPortraitButtons fills the window.
			MainWindow = null;
			Window.WindowOptions copyArgs = new Window.WindowOptions () {
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0, BWo = 0, BWP = 640, BWp = 480,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false, BWR = false, BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null, BWt = "MWIN_FONT_DEFAULT",
				BWw = null, BWT = "MWIN_TEXBUT_NONE", BWS = null,
				BWV = null, BWW = null, BWX = null, BWx = null, BWY = null
			};

			mwin.SetLayout (DisplayProfile.Layout.TabletPortrait);
			MainWindow = mwin.AddWindow ("MainWin", copyArgs);
			if (MainWindow == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			MainWindow.A (1, 1, 1, 1);
			MainWindow.A (1, 1);
			MainWindow.A (TextRenderer.HorizontalAlign.None);

			// And then position it within its parent window.
			MainWindow.B (0, 0);

			if (!this.AddTabletPortraitButtons (MainWindow)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			if (Profile.ScreenMetrics.IsDesktop) {
				MainWindow.A (true, true);
			}
			MainWindow.A (this);
			return MainWindow;
		}

		/// <summary>
		/// Tablet Portrait layout.
		/// </summary>
		public bool AddTabletPortraitButtons (Window win)
		{
			// Like the phone layouts, this calls E(true) on the continue button. The title and
			// note keep the 1.3 and 1 scales used by every layout.
			TitleButton = null;
			ContinueButton = null;
			CountryButton = null;
			NoteButton = null;

			if (win == null) {
				Log2.LogStep ("No window");
				return false;
			}

			bool eOk = true;

			TitleButton = win.Bm ().A ("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "SELECT YOUR COUNTRY", 110, 10, 420, 18);
			if (TitleButton != null) {
				TitleButton.a ("Main");
				TitleButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				TitleButton.b (1.3f, 1.3f);
				TitleButton.A (TextRenderer.HorizontalAlign.Centre);
				TitleButton.C ("Country_Title");
			} else {
				eOk = false;
			}
			ContinueButton = win.Bm ().A ("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 240, 440, 160, 30);
			if (ContinueButton != null) {
				ContinueButton.E (true);
				ContinueButton.a ("Main");
				ContinueButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				ContinueButton.b (1, 1);
				ContinueButton.A (TextRenderer.HorizontalAlign.Centre);
				ContinueButton.C ("Common_ButtonContinue");
			} else {
				eOk = false;
			}
			CountryButton = win.Bm ().A ("Country", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " unset", 140, 40, 400, 350);
			if (CountryButton != null) {
				CountryButton.a ("Main");
				CountryButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryButton.b (1, 1);
				CountryButton.A (TextRenderer.HorizontalAlign.Centre);
			} else {
				eOk = false;
			}
			NoteButton = win.Bm ().A ("Note", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your country is used for the game's online features.", 10, 400, 620, 33);
			if (NoteButton != null) {
				NoteButton.a ("Main");
				NoteButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				NoteButton.b (1, 1);
				NoteButton.A (TextRenderer.HorizontalAlign.Centre);
				NoteButton.C ("Country_Note");
			} else {
				eOk = false;
			}

			if (!eOk) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tablet Landscape layout.
		/// Adds the GUI and widgets for people playing on a tablet in
		/// landscape mode.
		/// </summary>
		/// <param name="mwin">The Window to add the GUI to.</param>
		public Window CreateTabletLandscapeWindow (WindowWorkspace mwin)
		{
			// Same steps as CreateMainWindow, except that the collection is set to TabletLandscape
			// and AddTabletLandscapeButtons fills the window.
			MainWindow = null;
			Window.WindowOptions copyArgs = new Window.WindowOptions () {
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0, BWo = 0, BWP = 640, BWp = 480,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false, BWR = false, BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null, BWt = "MWIN_FONT_DEFAULT",
				BWw = null, BWT = "MWIN_TEXBUT_NONE", BWS = null,
				BWV = null, BWW = null, BWX = null, BWx = null, BWY = null
			};

			mwin.SetLayout (DisplayProfile.Layout.TabletLandscape);
			MainWindow = mwin.AddWindow ("MainWin", copyArgs);
			if (MainWindow == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			MainWindow.A (1, 1, 1, 1);
			MainWindow.A (1, 1);
			MainWindow.A (TextRenderer.HorizontalAlign.None);

			// And then position it within its parent window.
			MainWindow.B (0, 0);

			if (!this.AddTabletLandscapeButtons (MainWindow)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			if (Profile.ScreenMetrics.IsDesktop) {
				MainWindow.A (true, true);
			}
			MainWindow.A (this);
			return MainWindow;
		}

		/// <summary>
		/// Tablet Landscape layout.
		/// </summary>
		public bool AddTabletLandscapeButtons (Window win)
		{
			// Same pattern as the other Add...Buttons methods. Only the positions and sizes
			// differ, for example a 160 by 35 continue button at 240, 435.
			TitleButton = null;
			ContinueButton = null;
			CountryButton = null;
			NoteButton = null;

			if (win == null) {
				Log2.LogStep ("No window");
				return false;
			}
			bool eOk = true;

			TitleButton = win.Bm ().A ("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "SELECT YOUR COUNTRY", 110, 15, 420, 20);
			if (TitleButton != null) {
				TitleButton.a ("Main");
				TitleButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				TitleButton.b (1.3f, 1.3f);
				TitleButton.A (TextRenderer.HorizontalAlign.Centre);
				TitleButton.C ("Country_Title");
			} else {
				eOk = false;
			}
			ContinueButton = win.Bm ().A ("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 240, 435, 160, 35);
			if (ContinueButton != null) {
				ContinueButton.E (true);
				ContinueButton.a ("Main");
				ContinueButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				ContinueButton.b (1, 1);
				ContinueButton.A (TextRenderer.HorizontalAlign.Centre);
				ContinueButton.C ("Common_ButtonContinue");
			} else {
				eOk = false;
			}
			CountryButton = win.Bm ().A ("Country", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " unset", 145.0f, 50.0f, 380.0f, 330.0f);
			if (CountryButton != null) {
				CountryButton.a ("Main");
				CountryButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryButton.b (1, 1);
				CountryButton.A (TextRenderer.HorizontalAlign.Centre);
			} else {
				eOk = false;
			}
			NoteButton = win.Bm ().A ("Note", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Your country is used for the game's online features.", 5.0f, 400, 630, 20);
			if (NoteButton != null) {
				NoteButton.a ("Main");
				NoteButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				NoteButton.b (1, 1);
				NoteButton.A (TextRenderer.HorizontalAlign.Centre);
				NoteButton.C ("Country_Note");
			} else {
				eOk = false;
			}

			if (!eOk) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// The constructors call this before binding, so a new control starts with every
		/// collection, window and button reference null. Profile is not reset here, which is why
		/// the constructors clear it separately.
		/// </summary>
		public override void OnLoad ()
		{
			CountryCollection = null;
			MainWindow = null;
			TitleButton = null;
			ContinueButton = null;
			CountryButton = null;
			NoteButton = null;
		}
		#endregion
			
	}
}
