/*
 * Builds the account-registration screen: email, username, password, password-verify and country
 * rows, Change buttons, Create and Cancel buttons, a background control and a title picture, in
 * one of five screen layouts. OnHostReady passes the window manager to CreateAccountContainer,
 * which adds an "AccReg" workspace, matches mwin.b() against the DisplayProfile layouts and calls
 * the matching Create...Window method, with desktop as the fallback. Each window method fills a
 * WindowOptions, adds "MainWin" and calls its paired Create...Controls method, which rebuilds
 * every control field from scratch. ApplyLayout reaches the same controls builders for a window
 * that already exists. Since all builders share the public control fields, those fields hold the
 * controls of whichever layout was built last.
 */
using App.Widgets;
using Utilities;

namespace App.Menus
{
	/// <summary>
	/// Keeps every control of the registration form in a public field that other code can read once
	/// a layout is built, and overrides the Control handlers; the builders below fill those fields,
	/// and OnLoad and each controls builder reset them.
	/// </summary>
	public class AccountWindowBuilder : Control
	{
		/// <summary>
		/// Copied from the bound window's Profile and null until a window is bound; every window
		/// builder reads Display.ScreenMetrics, so binding has to happen before any of them runs.
		/// </summary>
		public DisplayProfile Display;
		/// <summary>
		/// Workspace from the last CreateAccountContainer call; that call nulls it first, so a run
		/// that returns early leaves it null rather than pointing at an older workspace.
		/// </summary>
		public WindowWorkspace AccountRegContainer;
		/// <summary>
		/// Window from the last Create...Window call; it is assigned only after the window and its
		/// controls are set up, so it is null during building and after a failed AddWindow.
		/// </summary>
		public Window MainWindow;
		/// <summary>
		/// This and the control fields below it are nulled by OnLoad and at the start of each
		/// controls builder, then filled one by one; a control that fails to be created stays null
		/// while the rest are still built.
		/// </summary>
		public PushButton LoginBackground;
		public Button EmailLabel;
		public Button EmailInput;
		public Button EmailChangeButton;
		public Button UserNameLabel;
		public Button UserNameInput;
		public Button UserNameChangeButton;
		public Button PasswordLabel;
		public Button PasswordInput;
		public Button PasswordVerifyLabel;
		public Button PasswordVerifyInput;
		public Button PasswordChangeButton;
		public Button CountryLabel;
		public Button CountryInput;
		public Button CreateButton;
		public Button BackButton;
		public Button TitleImage;

		// Constructors
		public AccountWindowBuilder(WindowManager e, ScreenHost f) : base(e, f){
			// Display is cleared and OnLoad nulls the other fields declared here before any
			// binding, so the builder starts with no workspace, window or controls whatever host
			// is passed.
			Display = null;
			this.OnLoad();
			// BindContext dereferences its argument to fetch the window, so it is called only for
			// a non-null host.
			if( f != null )
				this.BindContext( f );
			// After a successful BindContext this repeats the assignment BindContext already made;
			// with a null host it reads whatever is already in the inherited window field, and
			// Display stays null when that is null too.
			if( window != null )
				Display = window.Profile;
		}
		public AccountWindowBuilder(ScreenHost e) : base(e){
			// Same order as the two-argument constructor: clear Display, run OnLoad, bind only for
			// a non-null host, then copy the profile from window; only the base call differs.
			Display = null;
			this.OnLoad();
			if( e != null )
				this.BindContext( e );
			if( window != null )
				Display = window.Profile;
		}

		/// <summary>
		/// Declared with new rather than override, so a call made through a Control-typed reference
		/// runs the base method and skips the window and Display updates here. The logged condition
		/// asks for a non-null host that has a window; the code goes on regardless, so e must be
		/// non-null, and a host without a window leaves both window and Display null.
		/// </summary>
		public new void BindContext( ScreenHost e )
		{
			// Requires
			Log2.LogCondition(e != null && e.GetWindow() != null, "");

			// Update anchor data
			base.BindContext( e );

			// Keep track of mwin
			window = e.GetWindow();

			// Keep track of layout
			Display = window != null ? window.Profile : null;
		}

		/// <summary>
		/// Binds to the host first so window and Display are current, then passes the screen id and
		/// this builder to e.A and returns that call's bool unchanged. The null check is only
		/// logged before e is dereferenced, so callers must pass a host.
		/// </summary>
		public bool Open( ScreenHost e, App.Core.ScreenId f )
		{
			// Requires
			Log2.LogCondition(e != null, "");

			// Keep track of mwin
			this.BindContext( e );

			// Forward message
			return e.A( f, this );
		}

		// Virtual methods

		public override void OnData( object arg1 )
		{
		}

		/// <summary>
		/// This method, OnData above and OnEvent below all have empty bodies, so data, redraw and
		/// input notifications cause no work in this builder.
		/// </summary>
		public override void OnRedraw()
		{

		}

		public override void OnEvent( InputEvent arg1 )
		{
		}

		/// <summary>
		/// Returns false for every button and snapshot, so no command is consumed here; the Create,
		/// Cancel and Change buttons get no handling in this class.
		/// </summary>
		public override bool OnCommand( Button element, Button.ButtonSnapshot reason )
		{
			return false;
		}
		
		/// <summary>
		/// Builds the screen for a window manager: a null mwin is logged and gives false, otherwise
		/// CreateAccountContainer runs with mwin.N() as its desktop argument and the result is true
		/// only when a workspace came back.
		/// </summary>
		public override bool OnHostReady( WindowManager mwin )
		{
			// Need mwin
			if( mwin == null )
			{
				Log2.LogStep ("No mwin");
				return false;
			}

			// Create window
			if( this.CreateAccountContainer( mwin, mwin.N() ) == null )
				return false;

			// A workspace alone is enough for true, because CreateAccountContainer returns it even
			// when the window inside could not be added, so true does not prove that MainWindow is
			// set.
			return true;
		}
		
		/// <summary>
		/// Picks the desktop (desk, or mwin.N() when desk is null), adds the "AccReg" workspace and
		/// builds one window in it for the layout that mwin.b() matches. Stores the workspace in
		/// AccountRegContainer and returns it, or logs and returns null when mwin, the desktop or
		/// the workspace is missing.
		/// </summary>
		public WindowWorkspace CreateAccountContainer(WindowManager mwin, PopupCollectionManager desk)
		{
			// Cleared first so every early return below leaves the field null instead of holding a
			// workspace from an earlier call.
			AccountRegContainer = null;

			// Need mwin
			if( mwin == null )
			{
				Log2.LogStep ("No mwin");
				return null;
			}

			// Parse through desktops to get default

			PopupCollectionManager d;
			// When called from OnHostReady, desk is already mwin.N(), so a null desk makes the
			// else branch ask mwin.N() a second time and give up only if that is still null.
			if( desk != null )
				d = desk;
			else
			{
				d = mwin.N();
				if( d == null )
				{
					Log2.LogStep ("Could not get default desktop");
					return null;
				}
			}

			// Create collection

			WindowWorkspace c = d.AddCollection( "AccReg" );
			if( c != null )
			{
				bool done = false;
				// The workspace layout is set from mwin.b() before any window is built; mwin.b()
				// is called again for each comparison below, six calls in all, so the chain relies
				// on it giving the same value each time.
				c.SetLayout( mwin.b() );
				// These are separate ifs rather than else-ifs; one value can equal only one
				// layout, so at most one window builder runs here, and done records whether one
				// did.
				if (mwin.b() == DisplayProfile.Layout.Desktop)
				{
					CreateDesktopWindow (c);
					done = true;
				}
				if (mwin.b() == DisplayProfile.Layout.PhonePortrait)
				{
					CreatePhonePortraitWindow (c);
					done = true;
				}
				if (mwin.b() == DisplayProfile.Layout.PhoneLandscape)
				{
					CreatePhoneLandscapeWindow (c);
					done = true;
				}
				if (mwin.b() == DisplayProfile.Layout.TabletPortrait)
				{
					CreateTabletPortraitWindow (c);
					done = true;
				}
				if (mwin.b() == DisplayProfile.Layout.TabletLandscape)
				{
					CreateTabletLandscapeWindow (c);
					done = true;
				}
				// Any DisplayProfile.Layout value other than the five above gets the desktop
				// window; for example, with an unmatched value all five tests fail, done stays
				// false and CreateDesktopWindow runs.
				if( !done ){
					CreateDesktopWindow (c);
					done = true;
				}
			} else
			{
				Log2.LogStep ("Could not create collection 'AccReg'");
				return null;
			}

			// Return it
			AccountRegContainer = c;
			return c;


		}
		
		/// <summary>
		/// Rebuilds the controls for a given layout on an existing window, without a new window or
		/// workspace, using the same five-way match and desktop fallback as CreateAccountContainer.
		/// </summary>
		public bool ApplyLayout( DisplayProfile.Layout type, Window w )
		{
			// Requires
			if( w == null )
			{
				// A null window is reported through Log2.LogNoteF and returns false before any
				// control field is touched.
				Log2.LogNoteF(null);
				return false;
			}
			// done becomes true in every branch, fallback included, so with a non-null window the
			// method returns true even if the chosen controls builder returned false; that
			// builder's own log line is then the only trace of the failure.
			bool done = false;
			if (type == DisplayProfile.Layout.Desktop)
			{
				CreateDesktopControls (w);
				done = true;
			}
			if (type == DisplayProfile.Layout.PhonePortrait)
			{
				CreatePhonePortraitControls (w);
				done = true;
			}
			if (type == DisplayProfile.Layout.PhoneLandscape)
			{
				CreatePhoneLandscapeControls (w);
				done = true;
			}
			if (type == DisplayProfile.Layout.TabletPortrait)
			{
				CreateTabletPortraitControls (w);
				done = true;
			}
			if (type == DisplayProfile.Layout.TabletLandscape)
			{
				CreateTabletLandscapeControls (w);
				done = true;
			}
			if( !done ){
				CreateDesktopControls (w);
				done = true;
			}
			return done;
		}
		/// <summary>
		/// Fills a WindowOptions, sets the workspace layout to Desktop, adds "MainWin", styles it
		/// and adds the desktop controls. Returns null only when AddWindow fails; collection is
		/// dereferenced without a check, so it must be non-null.
		/// </summary>
		public Window CreateDesktopWindow(WindowWorkspace collection)
		{
			// Cleared first so MainWindow is null while building and stays null if AddWindow
			// fails.
			MainWindow = null;

			Window.WindowOptions p = new Window.WindowOptions ();
			p.BWn = Window.WindowAnchor2.Standard;
			// BWO is 0 in all five window builders, while BWo is 0 here and 50, 55, 35 and 40 in
			// the others; in each of them BWo plus BWp totals 480, for example 0 + 480 here and 50
			// + 430 for phone portrait, and BWP is 640 in all five.
			p.BWO = 0f;
			p.BWo = 0f;
			p.BWP = 640f;
			p.BWp = 480f;
			p.BWQ = Window.WindowAnchor.BWG;
			// BWq and BWr are false only in this desktop window; the four other window builders
			// set both to true, and BWR is false in all five.
			p.BWq = false;
			p.BWR = false;
			p.BWr = false;
			// Desktop and both tablet windows use the long title with "AccReg_Title" and
			// "MWIN_TEXBUT_NONE" for BWT, while the two phone windows use a shorter title with
			// "AccReg_TitleShort" and "MWIN_TEXBUT_DEFAULT".
			p.BWs = "MWIN_TEXBUT_DEFAULT";
			p.BWv = "MWIN_TEXBUT_DEFAULT";
			p.BWw = null;
			p.BWT = "MWIN_TEXBUT_NONE";
			p.BWt = "Main";
			p.BWS = "Create a TelriLia' Network Account";
			p.BWV = "Back";
			p.BWW = null;
			p.BWX = "AccReg_Title";
			p.BWx = "Common_ButtonGoBack";
			p.BWY = null;
			// Sets the Desktop layout even when this builder was reached as the fallback for an
			// unmatched layout, replacing the value CreateAccountContainer took from mwin.b().
			collection.SetLayout(DisplayProfile.Layout.Desktop);
			// Every window builder adds a window named "MainWin" and passes the options by
			// read-only reference with in.
			var tempWin = collection.AddWindow( "MainWin", in p );
			if (tempWin == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			tempWin.A (1.0f, 1.0f, 1.0f, 0.8f);
			tempWin.A (1.0f, 1.0f);
			tempWin.A (TextRenderer.HorizontalAlign.Centre);
			tempWin.B (0.0f, 0.0f);
			// A failure to build the controls is only logged: the window is still styled, stored
			// and returned, with the failed controls left null.
			if (!CreateDesktopControls (tempWin)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			// Add resize for desktop
			if (Display.ScreenMetrics.IsDesktop) {
				tempWin.A (true, true);
			}
			// tempWin.A(this) comes after the controls exist and MainWindow is assigned last, so
			// MainWindow only ever holds a window that has reached this point.
			tempWin.A (this);
			MainWindow = tempWin;

			// Return it
			return tempWin;
		}
		
		/// <summary>
		/// Lays out the desktop form on a 640 by 480 window. Form rows are 40 apart at 185, 225,
		/// 265, 305 and 345. Labels are right-aligned and end at 260, inputs run from 265 to 410,
		/// and the Change buttons start at 420.
		/// </summary>
		public bool CreateDesktopControls(Window w)
		{
			// Clear values
			LoginBackground = null;
			EmailLabel = null;
			EmailInput = null;
			EmailChangeButton = null;
			UserNameLabel = null;
			UserNameInput = null;
			UserNameChangeButton = null;
			PasswordLabel = null;
			PasswordInput = null;
			PasswordVerifyLabel = null;
			PasswordVerifyInput = null;
			PasswordChangeButton = null;
			CountryLabel = null;
			CountryInput = null;
			CreateButton = null;
			BackButton = null;
			TitleImage = null;

			// Every control field is nulled before this check, so a null window, or a control that
			// fails to build, never leaves a reference from a previously built layout.
			if( w == null ) {
				Log2.LogStep("No window");
				return false;
			}

			// Success tracker
			bool success = true;

			// LoginBg
			LoginBackground = w.Bm().C("LoginBg", "MWIN_TEXBUT_DEFAULT", "Create a TelriLia' Network Account", 135f, 145f, 370f, 290f);
			// LoginBg is the only control made through w.Bm().C rather than w.Bm().A; its
			// rectangle spans x 135 to 505 and y 145 to 435, centred in the 640 width because (640
			// - 370) / 2 = 135.
			if( LoginBackground != null ) {
				
				LoginBackground.a("Main");
				LoginBackground.B(1.0f,1.0f,1.0f,0.8f);
				LoginBackground.b(1.0f,1.0f);
				LoginBackground.A(TextRenderer.HorizontalAlign.None);
				
				LoginBackground.C( "AccReg_Title" );
				
			} else {
				success = false;
			}


			// Labels use ButtonKind.Space, "MWIN_TEXBUT_NONE" and right alignment; the four
			// numbers are x, y, width and height, so 145 + 115 gives the right edge of 260.
			EmailLabel = w.Bm ().A ("EmailText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Email:", 145.0f, 185.0f, 115.0f, 30.0f);
			if (EmailLabel != null) {
				EmailLabel.a ("Main");
				EmailLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailLabel.b (1.0f, 1.0f);
				EmailLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}


			// Text inputs use ButtonKind.Comma with an empty starting text and no text alignment;
			// the gap from 260 to 265 separates them from their labels.
			EmailInput = w.Bm ().A ("Email", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 265.0f, 185.0f, 145.0f, 30.0f);
			if (EmailInput != null) {
				EmailInput.a ("Main");
				EmailInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailInput.b (1.0f, 1.0f);
				EmailInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}

			// Change buttons are 25 high against the 30-high rows, so they start 5 lower, at 190
			// rather than 185; in this layout only they get d(true) and the 0.7 and (0.75, 0.9)
			// arguments.
			EmailChangeButton = w.Bm ().A ("EmailChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 420.0f, 190.0f, 60.0f, 25.0f);
			if (EmailChangeButton != null) {
				EmailChangeButton.d(true);
				EmailChangeButton.a ("Main");
				EmailChangeButton.B (1.0f, 1.0f, 1.0f, 0.7f);
				EmailChangeButton.b (0.75f, 0.9f);
				EmailChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				EmailChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			UserNameLabel = w.Bm ().A ("UserNameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Username:", 145.0f, 225.0f, 115.0f, 30.0f);
			if (UserNameLabel != null) {
				UserNameLabel.a ("Main");
				UserNameLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameLabel.b (1.0f, 1.0f);
				UserNameLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			UserNameInput = w.Bm ().A ("UserName", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 265.0f, 225.0f, 145.0f, 30.0f);
			if (UserNameInput != null) {
				UserNameInput.a ("Main");
				UserNameInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameInput.b (1.0f, 1.0f);
				UserNameInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			UserNameChangeButton = w.Bm ().A ("UserNameChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 420.0f, 230.0f, 60.0f, 25.0f);
			if (UserNameChangeButton != null) {
				UserNameChangeButton.d(true);
				UserNameChangeButton.a ("Main");
				UserNameChangeButton.B (1.0f, 1.0f, 1.0f, 0.7f);
				UserNameChangeButton.b (0.75f, 0.9f);
				UserNameChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				UserNameChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			PasswordLabel = w.Bm ().A ("PasswordText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Password:", 145.0f, 265.0f, 115.0f, 30.0f);
			if (PasswordLabel != null) {
				PasswordLabel.a ("Main");
				PasswordLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordLabel.b (1.0f, 1.0f);
				PasswordLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordLabel.C( "AccLogin_Password" );
			} else {
				success = false;
			}
			
			
			PasswordInput = w.Bm ().A ("Password", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 265.0f, 265.0f, 145.0f, 30.0f);
			if (PasswordInput != null) {
				PasswordInput.a ("Main");
				PasswordInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordInput.b (1.0f, 1.0f);
				PasswordInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			PasswordVerifyLabel = w.Bm ().A ("PasswordVerifyText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Verify Password:", 145.0f, 305.0f, 115.0f, 30.0f);
			if (PasswordVerifyLabel != null) {
				PasswordVerifyLabel.a ("Main");
				PasswordVerifyLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyLabel.b (1.0f, 1.0f);
				PasswordVerifyLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordVerifyLabel.C( "AccLogin_VerifyPassword" );
			} else {
				success = false;
			}
			
			
			PasswordVerifyInput = w.Bm ().A ("PasswordVerify", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 265.0f, 305.0f, 145.0f, 30.0f);
			if (PasswordVerifyInput != null) {
				PasswordVerifyInput.a ("Main");
				PasswordVerifyInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyInput.b (1.0f, 1.0f);
				PasswordVerifyInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			// A single password Change button at 287.5 sits between the password row (265) and the
			// verify row (305), so it serves both.
			PasswordChangeButton = w.Bm ().A ("PasswordChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 420.0f, 287.5f, 60.0f, 25.0f);
			if (PasswordChangeButton != null) {
				PasswordChangeButton.d(true);
				PasswordChangeButton.a ("Main");
				PasswordChangeButton.B (1.0f, 1.0f, 1.0f, 0.7f);
				PasswordChangeButton.b (0.75f, 0.9f);
				PasswordChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				PasswordChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			CountryLabel = w.Bm ().A ("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country:", 145.0f, 345.0f, 115.0f, 30.0f);
			if (CountryLabel != null) {
				CountryLabel.a ("Main");
				CountryLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryLabel.b (1.0f, 1.0f);
				CountryLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			// Country is the only field made with ButtonKind.Dash and starting text "Row 1"
			// instead of an empty string; in every layout it has the same x and width as the text
			// inputs above it.
			CountryInput = w.Bm ().A ("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 265.0f, 345.0f, 145.0f, 30.0f);
			if (CountryInput != null) {
				CountryInput.a ("Main");
				CountryInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryInput.b (1.0f, 1.0f);
				CountryInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			
			// Create spans x 270 to 370, centred on 320 (half of 640), at y 390, below the country
			// row that ends at 375 and above the background's bottom edge at 435.
			CreateButton = w.Bm ().A ("Create", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create", 270.0f, 390.0f, 100.0f, 30.0f);
			if( CreateButton != null ) {
				CreateButton.a( "Main" );
				CreateButton.B(1.0f,1.0f,1.0f,0.8f);
				CreateButton.b(1.0f,1.0f);
				CreateButton.A(TextRenderer.HorizontalAlign.Centre);
				CreateButton.C( "Common_Create" );
			} else {
				success = false;
			}
			
			
			// Cancel starts at 420 with width 60, the same column as the Change buttons, and
			// shares Create's row at 390.
			BackButton = w.Bm ().A ("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Cancel", 420.0f, 390.0f, 60.0f, 30.0f);
			if (BackButton != null) {
				BackButton.a ("Main");
				BackButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				BackButton.b (1.0f, 1.0f);
				BackButton.A (TextRenderer.HorizontalAlign.Centre);
				BackButton.C( "Popup_Cancel" );
			} else {
				success = false;
			}
			
			
			// TitlePic spans x 170 to 470, again centred on 320, and y 15 to 105, above the
			// background that starts at 145; its style string is "Back2" rather than a MWIN_TEXBUT
			// value.
			TitleImage = w.Bm ().A ("TitlePic", Button.ButtonKind.Word, "Back2", "", 170.0f, 15.0f, 300.0f, 90.0f);
			if (TitleImage != null) {
				TitleImage.a ("Main");
				TitleImage.B (1.0f, 1.0f, 1.0f, 1.0f);
				TitleImage.b (1.0f, 1.0f);
				TitleImage.A (TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}
			
			
			
			
			// success only gathers the per-control results, so every control is still attempted
			// after one fails; the method then logs once and returns false.
			if (!success) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same sequence as CreateDesktopWindow with phone portrait options and controls, including
		/// the reset of MainWindow, log-only control failure and late assignment.
		/// </summary>
		public Window CreatePhonePortraitWindow(WindowWorkspace collection)
		{
			MainWindow = null;

			Window.WindowOptions p = new Window.WindowOptions();
			p.BWn = Window.WindowAnchor2.Standard;
			p.BWO = 0f;
			// BWo 50 and BWp 430 total 480, matching the 0 and 480 of the desktop window.
			p.BWo = 50f;
			p.BWP = 640f;
			p.BWp = 430f;
			p.BWQ = Window.WindowAnchor.BWG;
			p.BWq = true;
			p.BWR = false;
			p.BWr = true;
			p.BWs = "MWIN_TEXBUT_DEFAULT";
			p.BWv = "MWIN_TEXBUT_DEFAULT";
			p.BWw = null;
			p.BWT = "MWIN_TEXBUT_DEFAULT";
			p.BWt = "Main";
			// The phone windows use a shorter title than the desktop and tablet ones.
			p.BWS = "Create a Network Account";
			p.BWV = "Back";
			p.BWW = null;
			p.BWX = "AccReg_TitleShort";
			p.BWx = "Common_ButtonGoBack";
			p.BWY = null;
			collection.SetLayout(DisplayProfile.Layout.PhonePortrait);
			var tempWin = collection.AddWindow( "MainWin", in p );
			if (tempWin == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			tempWin.A (1.0f, 1.0f, 1.0f, 0.8f);
			tempWin.A (1.0f, 1.0f);
			tempWin.A (TextRenderer.HorizontalAlign.Centre);
			tempWin.B (0.0f, 0.0f);
			if (!CreatePhonePortraitControls (tempWin)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			// Add resize
			if (Display.ScreenMetrics.IsDesktop) {
				// Passes (true, false) here, where the desktop window passes (true, true).
				tempWin.A (true, false);
			}
			tempWin.A (this);
			MainWindow = tempWin;

			// Return it
			return tempWin;
		}
		
		/// <summary>
		/// Lays out the form in 45-high rows at y 20, 80, 140, 190 and 255, with labels from 15 to
		/// 200, inputs from 200 to 505 and Change buttons from 515 to 625.
		/// </summary>
		public bool CreatePhonePortraitControls(Window w)
		{
			// Clear values
			LoginBackground = null;
			EmailLabel = null;
			EmailInput = null;
			EmailChangeButton = null;
			UserNameLabel = null;
			UserNameInput = null;
			UserNameChangeButton = null;
			PasswordLabel = null;
			PasswordInput = null;
			PasswordVerifyLabel = null;
			PasswordVerifyInput = null;
			PasswordChangeButton = null;
			CountryLabel = null;
			CountryInput = null;
			CreateButton = null;
			BackButton = null;
			TitleImage = null;
			
			if( w == null ) {
				Log2.LogStep("No window");
				return false;
			}
			
			// Success tracker
			bool success = true;
			
			// LoginBg
			LoginBackground = w.Bm().C("LoginBg", "MWIN_TEXBUT_NONE", "Your info", 25f, 340f, 82.5f, 45f);
			// In this layout LoginBg is a small 82.5 by 45 box at 25, 340, spanning x 25 to 107.5,
			// with "Your info" text and "AccLogin_YourInfo", instead of the 370 by 290 rectangle
			// of the desktop form; it also gets E(true) and at().
			if( LoginBackground != null ) {
				
				LoginBackground.E(true);
				LoginBackground.a("Main");
				LoginBackground.B(1.0f,1.0f,1.0f,0.8f);
				LoginBackground.b(1.0f,1.0f);
				LoginBackground.A(TextRenderer.HorizontalAlign.None);
				
				LoginBackground.C( "AccLogin_YourInfo" );
				LoginBackground.at ();
				
			} else {
				success = false;
			}
			
			
			// Labels end at 15 + 185 = 200, exactly where the inputs begin, so unlike the desktop
			// form there is no gap between label and field.
			EmailLabel = w.Bm ().A ("EmailText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Email:", 15f, 20f, 185f, 45f);
			if (EmailLabel != null) {
				EmailLabel.E(true);
				EmailLabel.a ("Main");
				EmailLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailLabel.b (1.0f, 1.0f);
				EmailLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			EmailInput = w.Bm ().A ("Email", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 200f, 20f, 305f, 45f);
			if (EmailInput != null) {
				EmailInput.E(true);
				EmailInput.a ("Main");
				EmailInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailInput.b (1.0f, 1.0f);
				EmailInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			// Change buttons are 39 high against 45-high rows; the email one starts on its row top
			// at 20 and the username one 5 below its row, at 85.
			EmailChangeButton = w.Bm ().A ("EmailChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 515f, 20f, 110f, 39f);
			if (EmailChangeButton != null) {
				
				EmailChangeButton.a ("Main");
				EmailChangeButton.B (1.0f, 1.0f, 1.0f, 0.7f);
				EmailChangeButton.b (0.75f, 0.9f);
				EmailChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				EmailChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			UserNameLabel = w.Bm ().A ("UserNameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Username:", 15f, 80f, 185f, 45f);
			if (UserNameLabel != null) {
				UserNameLabel.E(true);
				UserNameLabel.a ("Main");
				UserNameLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameLabel.b (1.0f, 1.0f);
				UserNameLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			UserNameInput = w.Bm ().A ("UserName", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 200f, 80f, 305f, 45f);
			if (UserNameInput != null) {
				UserNameInput.E(true);
				UserNameInput.a ("Main");
				UserNameInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameInput.b (1.0f, 1.0f);
				UserNameInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			UserNameChangeButton = w.Bm ().A ("UserNameChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 515f, 85f, 110f, 39f);
			if (UserNameChangeButton != null) {
				UserNameChangeButton.a ("Main");
				UserNameChangeButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameChangeButton.b (1.0f, 1.0f);
				UserNameChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				UserNameChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			PasswordLabel = w.Bm ().A ("PasswordText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Password:", 15f, 140f, 185f, 45f);
			if (PasswordLabel != null) {
				PasswordLabel.E(true);
				PasswordLabel.a ("Main");
				PasswordLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordLabel.b (1.0f, 1.0f);
				PasswordLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordLabel.C( "AccLogin_Password" );
			} else {
				success = false;
			}
			
			
			PasswordInput = w.Bm ().A ("Password", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 200f, 140f, 305f, 45f);
			if (PasswordInput != null) {
				PasswordInput.E(true);
				PasswordInput.a ("Main");
				PasswordInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordInput.b (1.0f, 1.0f);
				PasswordInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			// The verify row starts 50 below the password row instead of the 60 between earlier
			// rows, and the country row starts 65 below the verify row.
			PasswordVerifyLabel = w.Bm ().A ("PasswordVerifyText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Verify Password:", 15f, 190f, 185f, 45f);
			if (PasswordVerifyLabel != null) {
				PasswordVerifyLabel.a ("Main");
				PasswordVerifyLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyLabel.b (1.0f, 1.0f);
				PasswordVerifyLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordVerifyLabel.C( "AccLogin_VerifyPassword" );
			} else {
				success = false;
			}
			
			
			PasswordVerifyInput = w.Bm ().A ("PasswordVerify", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 200f, 190f, 305f, 45f);
			if (PasswordVerifyInput != null) {
				PasswordVerifyInput.a ("Main");
				PasswordVerifyInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyInput.b (1.0f, 1.0f);
				PasswordVerifyInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			// One Change button from 169 to 208 serves both password rows; its centre, 188.5, is
			// within a point of 187.5, the middle of the 140 to 235 span those two rows cover.
			PasswordChangeButton = w.Bm ().A ("PasswordChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 515f, 169f, 110f, 39f);
			if (PasswordChangeButton != null) {
				PasswordChangeButton.a ("Main");
				PasswordChangeButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordChangeButton.b (1.0f, 1.0f);
				PasswordChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				PasswordChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			CountryLabel = w.Bm ().A ("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country:", 15f, 255f, 185f, 45f);
			if (CountryLabel != null) {
				CountryLabel.E(true);
				CountryLabel.a ("Main");
				CountryLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryLabel.b (1.0f, 1.0f);
				CountryLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			CountryInput = w.Bm ().A ("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 200f, 255f, 305f, 45f);
			if (CountryInput != null) {
				CountryInput.E(true);
				CountryInput.a ("Main");
				CountryInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryInput.b (1.0f, 1.0f);
				CountryInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			
			// Create spans x 220 to 420, centred on 320, at y 375, below the country row that ends
			// at 300.
			CreateButton = w.Bm ().A ("Create", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create", 220f, 375f, 200f, 45f);
			if( CreateButton != null ) {
				CreateButton.E(true);
				CreateButton.a( "Main" );
				CreateButton.B(1.0f,1.0f,1.0f,0.8f);
				CreateButton.b(1.0f,1.0f);
				CreateButton.A(TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}
			
			
			// Cancel spans 525 to 625, so its right edge is flush with the Change buttons.
			BackButton = w.Bm ().A ("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Cancel", 525f, 375f, 100f, 45f);
			if (BackButton != null) {
				BackButton.a ("Main");
				BackButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				BackButton.b (1.0f, 1.0f);
				BackButton.A (TextRenderer.HorizontalAlign.Centre);
				BackButton.C( "Popup_Cancel" );
				BackButton.at ();
			} else {
				success = false;
			}
			
			
			// TitlePic spans x 325 to 620 and y 195 to 285 in this layout, with "Back2" as its
			// style string like the other layouts.
			TitleImage = w.Bm ().A ("TitlePic", Button.ButtonKind.Word, "Back2", "", 325f, 195f, 295f, 90f);
			if (TitleImage != null) {
				TitleImage.a ("Main");
				TitleImage.B (1.0f, 1.0f, 1.0f, 1.0f);
				TitleImage.b (1.0f, 1.0f);
				TitleImage.A (TextRenderer.HorizontalAlign.Centre);
				TitleImage.at ();
			} else {
				success = false;
			}
			
			
			
			
			// As in the other builders, every control is attempted first and a single log line
			// plus false reports that any of them failed.
			if (!success) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same sequence as CreateDesktopWindow with phone landscape options; BWo 55 and BWp 425
		/// again total 480.
		/// </summary>
		public Window CreatePhoneLandscapeWindow(WindowWorkspace collection)
		{
			MainWindow = null;
			
			Window.WindowOptions p = new Window.WindowOptions();
			p.BWn = Window.WindowAnchor2.Standard;
			p.BWO = 0f;
			p.BWo = 55f;
			p.BWP = 640f;
			p.BWp = 425f;
			p.BWQ = Window.WindowAnchor.BWG;
			p.BWq = true;
			p.BWR = false;
			p.BWr = true;
			p.BWs = "MWIN_TEXBUT_DEFAULT";
			p.BWv = "MWIN_TEXBUT_DEFAULT";
			p.BWw = null;
			p.BWT = "MWIN_TEXBUT_DEFAULT";
			p.BWt = "Main";
			p.BWS = "Create a Network Account";
			p.BWV = "Back";
			p.BWW = null;
			p.BWX = "AccReg_TitleShort";
			p.BWx = "Common_ButtonGoBack";
			p.BWY = null;
			collection.SetLayout(DisplayProfile.Layout.PhoneLandscape);
			var tempWin = collection.AddWindow( "MainWin", in p );
			if (tempWin == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			tempWin.A (1.0f, 1.0f, 1.0f, 0.8f);
			tempWin.A (1.0f, 1.0f);
			tempWin.A (TextRenderer.HorizontalAlign.Centre);
			tempWin.B (0.0f, 0.0f);
			if (!CreatePhoneLandscapeControls (tempWin)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			// Add resize
			if (Display.ScreenMetrics.IsDesktop) {
				tempWin.A (true, false);
			}
			tempWin.A (this);
			MainWindow = tempWin;

			// Return it
			return tempWin;
		}
		
		/// <summary>
		/// Lays out the form in 50-high rows at y 20, 90, 160, 215 and 290, with labels from 5 to
		/// 175, inputs from 180 to 500 and Change buttons from 525 to 615.
		/// </summary>
		public bool CreatePhoneLandscapeControls(Window w)
		{
			// Clear values
			LoginBackground = null;
			EmailLabel = null;
			EmailInput = null;
			EmailChangeButton = null;
			UserNameLabel = null;
			UserNameInput = null;
			UserNameChangeButton = null;
			PasswordLabel = null;
			PasswordInput = null;
			PasswordVerifyLabel = null;
			PasswordVerifyInput = null;
			PasswordChangeButton = null;
			CountryLabel = null;
			CountryInput = null;
			CreateButton = null;
			BackButton = null;
			TitleImage = null;
			
			if( w == null ) {
				Log2.LogStep("No window");
				return false;
			}
			
			// Success tracker
			bool success = true;
			
			// LoginBg
			LoginBackground = w.Bm().C("LoginBg", "MWIN_TEXBUT_NONE", "Your info", 20f, 360f, 117.5f, 50f);
			// LoginBg is a 117.5 by 50 box spanning x 20 to 137.5 on the same y of 360 as Create
			// and Cancel.
			if( LoginBackground != null ) {
				
				LoginBackground.E(true);
				LoginBackground.a("Main");
				LoginBackground.B(1.0f,1.0f,1.0f,0.8f);
				LoginBackground.b(1.0f,1.0f);
				LoginBackground.A(TextRenderer.HorizontalAlign.None);
				
				LoginBackground.C( "AccLogin_YourInfo" );
				LoginBackground.at ();
				
			} else {
				success = false;
			}
			
			
			// Labels end at 5 + 170 = 175, leaving a 5-point gap before the inputs at 180.
			EmailLabel = w.Bm ().A ("EmailText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Email:", 5f, 20f, 170f, 50f);
			if (EmailLabel != null) {
				EmailLabel.E(true);
				EmailLabel.a ("Main");
				EmailLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailLabel.b (1.0f, 1.0f);
				EmailLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			EmailInput = w.Bm ().A ("Email", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 180f, 20f, 320f, 50f);
			if (EmailInput != null) {
				EmailInput.E(true);
				EmailInput.a ("Main");
				EmailInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailInput.b (1.0f, 1.0f);
				EmailInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			// Change buttons are 40 high and start 5 below their 50-high row, so both centres
			// agree: 25 + 20 = 45 and 20 + 25 = 45.
			EmailChangeButton = w.Bm ().A ("EmailChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 525f, 25f, 90f, 40f);
			if (EmailChangeButton != null) {
				EmailChangeButton.a ("Main");
				EmailChangeButton.B (1.0f, 1.0f, 1.0f, 0.7f);
				EmailChangeButton.b (0.75f, 0.9f);
				EmailChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				EmailChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			UserNameLabel = w.Bm ().A ("UserNameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Username:", 5f, 90f, 170f, 50f);
			if (UserNameLabel != null) {
				UserNameLabel.E(true);
				UserNameLabel.a ("Main");
				UserNameLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameLabel.b (1.0f, 1.0f);
				UserNameLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			UserNameInput = w.Bm ().A ("UserName", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 180f, 90f, 320f, 50f);
			if (UserNameInput != null) {
				UserNameInput.E(true);
				UserNameInput.a ("Main");
				UserNameInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameInput.b (1.0f, 1.0f);
				UserNameInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			UserNameChangeButton = w.Bm ().A ("UserNameChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 525f, 95f, 90f, 40f);
			if (UserNameChangeButton != null) {
				
				UserNameChangeButton.a ("Main");
				UserNameChangeButton.B (1.0f, 1.0f, 1.0f, 0.7f);
				UserNameChangeButton.b (0.75f, 0.9f);
				UserNameChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				UserNameChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			PasswordLabel = w.Bm ().A ("PasswordText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Password:", 5f, 160f, 170f, 50f);
			if (PasswordLabel != null) {
				PasswordLabel.E(true);
				PasswordLabel.a ("Main");
				PasswordLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordLabel.b (1.0f, 1.0f);
				PasswordLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordLabel.C( "AccLogin_Password" );
			} else {
				success = false;
			}
			
			
			PasswordInput = w.Bm ().A ("Password", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 180f, 160f, 320f, 50f);
			if (PasswordInput != null) {
				PasswordInput.E(true);
				PasswordInput.a ("Main");
				PasswordInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordInput.b (1.0f, 1.0f);
				PasswordInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			// The verify row starts 55 below the password row instead of 70, and the country row
			// 75 below the verify row.
			PasswordVerifyLabel = w.Bm ().A ("PasswordVerifyText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Verify Password:", 5f, 215f, 170f, 50f);
			if (PasswordVerifyLabel != null) {
				PasswordVerifyLabel.a ("Main");
				PasswordVerifyLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyLabel.b (1.0f, 1.0f);
				PasswordVerifyLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordVerifyLabel.C( "AccLogin_VerifyPassword" );
			} else {
				success = false;
			}
			
			
			PasswordVerifyInput = w.Bm ().A ("PasswordVerify", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 180f, 215f, 320f, 50f);
			if (PasswordVerifyInput != null) {
				PasswordVerifyInput.a ("Main");
				PasswordVerifyInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyInput.b (1.0f, 1.0f);
				PasswordVerifyInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			// The shared password Change button spans 195 to 235, centre 215, close to 212.5, the
			// middle of the 160 to 265 span of the two password rows.
			PasswordChangeButton = w.Bm ().A ("PasswordChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 525f, 195f, 90f, 40f);
			if (PasswordChangeButton != null) {
				PasswordChangeButton.a ("Main");
				PasswordChangeButton.B (1.0f, 1.0f, 1.0f, 0.7f);
				PasswordChangeButton.b (0.75f, 0.9f);
				PasswordChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				PasswordChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			CountryLabel = w.Bm ().A ("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country:", 5f, 290f, 170f, 50f);
			if (CountryLabel != null) {
				CountryLabel.E(true);
				CountryLabel.a ("Main");
				CountryLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryLabel.b (1.0f, 1.0f);
				CountryLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			CountryInput = w.Bm ().A ("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 180f, 290f, 320f, 50f);
			if (CountryInput != null) {
				CountryInput.E(true);
				CountryInput.a ("Main");
				CountryInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryInput.b (1.0f, 1.0f);
				CountryInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			
			// Create spans x 242.5 to 397.5; 242.5 is (640 - 155) / 2, so the button is centred on
			// 320.
			CreateButton = w.Bm ().A ("Create", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create", 242.5f, 360f, 155f, 50f);
			if( CreateButton != null ) {
				CreateButton.E(true);
				CreateButton.a( "Main" );
				CreateButton.B(1.0f,1.0f,1.0f,0.8f);
				CreateButton.b(1.0f,1.0f);
				CreateButton.A(TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}
			
			
			// Cancel spans x 510 to 610 on the same y of 360 as Create.
			BackButton = w.Bm ().A ("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Cancel", 510f, 360f, 100f, 50f);
			if (BackButton != null) {
				BackButton.a ("Main");
				BackButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				BackButton.b (1.0f, 1.0f);
				BackButton.A (TextRenderer.HorizontalAlign.Centre);
				BackButton.C( "Popup_Cancel" );
				BackButton.at ();
			} else {
				success = false;
			}
			
			
			// TitlePic is a 75 by 75 square spanning x 545 to 620 and y 300 to 375.
			TitleImage = w.Bm ().A ("TitlePic", Button.ButtonKind.Word, "Back2", "", 545f, 300f, 75f, 75f);
			if (TitleImage != null) {
				TitleImage.a ("Main");
				TitleImage.B (1.0f, 1.0f, 1.0f, 1.0f);
				TitleImage.b (1.0f, 1.0f);
				TitleImage.A (TextRenderer.HorizontalAlign.Centre);
				TitleImage.at ();
			} else {
				success = false;
			}
			
			
			
			
			if (!success) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same sequence as CreateDesktopWindow with tablet portrait options; BWo 35 and BWp 445
		/// total 480, and it uses the same long title as the desktop window.
		/// </summary>
		public Window CreateTabletPortraitWindow(WindowWorkspace collection)
		{
			MainWindow = null;
			
			Window.WindowOptions p = new Window.WindowOptions();
			p.BWn = Window.WindowAnchor2.Standard;
			p.BWO = 0f;
			p.BWo = 35f;
			p.BWP = 640f;
			p.BWp = 445f;
			p.BWQ = Window.WindowAnchor.BWG;
			p.BWq = true;
			p.BWR = false;
			p.BWr = true;
			p.BWs = "MWIN_TEXBUT_DEFAULT";
			p.BWv = "MWIN_TEXBUT_DEFAULT";
			p.BWw = null;
			p.BWT = "MWIN_TEXBUT_NONE";
			p.BWt = "Main";
			p.BWS = "Create a TelriLia' Network Account";
			p.BWV = "Back";
			p.BWW = null;
			p.BWX = "AccReg_Title";
			p.BWx = "Common_ButtonGoBack";
			p.BWY = null;
			collection.SetLayout(DisplayProfile.Layout.TabletPortrait);
			var tempWin = collection.AddWindow( "MainWin", in p );
			if (tempWin == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			tempWin.A (1.0f, 1.0f, 1.0f, 0.8f);
			tempWin.A (1.0f, 1.0f);
			tempWin.A (TextRenderer.HorizontalAlign.Centre);
			tempWin.B (0.0f, 0.0f);
			if (!CreateTabletPortraitControls (tempWin)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			// Add resize
			if (Display.ScreenMetrics.IsDesktop) {
				tempWin.A (true, false);
			}
			tempWin.A (this);
			MainWindow = tempWin;
			
			// Return it
			return tempWin;
		}
		
		/// <summary>
		/// Lays out the form in 30-high rows at y 110, 155, 200, 235 and 280 inside a 510 by 300
		/// background, with labels from 80 to 245, inputs from 245 to 460 and Change buttons from
		/// 470 to 555.
		/// </summary>
		public bool CreateTabletPortraitControls(Window w)
		{
			// Clear values
			LoginBackground = null;
			EmailLabel = null;
			EmailInput = null;
			EmailChangeButton = null;
			UserNameLabel = null;
			UserNameInput = null;
			UserNameChangeButton = null;
			PasswordLabel = null;
			PasswordInput = null;
			PasswordVerifyLabel = null;
			PasswordVerifyInput = null;
			PasswordChangeButton = null;
			CountryLabel = null;
			CountryInput = null;
			CreateButton = null;
			BackButton = null;
			TitleImage = null;
			
			if( w == null ) {
				Log2.LogStep("No window");
				return false;
			}
			
			// Success tracker
			bool success = true;
			
			// LoginBg
			LoginBackground = w.Bm().C("LoginBg", "MWIN_TEXBUT_NONE", "Your info", 65f, 72.5f, 510f, 300f);
			// LoginBg spans x 65 to 575, centred because (640 - 510) / 2 = 65, and y 72.5 to
			// 372.5, which encloses all five rows and the Create button at 330 to 360.
			if( LoginBackground != null ) {
				
				LoginBackground.a("Main");
				LoginBackground.B(1.0f,1.0f,1.0f,0.8f);
				LoginBackground.b(1.0f,1.0f);
				LoginBackground.A(TextRenderer.HorizontalAlign.None);
				
				LoginBackground.C( "AccLogin_YourInfo" );
				
			} else {
				success = false;
			}


			EmailLabel = w.Bm ().A ("EmailText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Email:", 80.0f, 110.0f, 165.0f, 30.0f);
			if (EmailLabel != null) {
				EmailLabel.E(true);
				EmailLabel.a ("Main");
				EmailLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailLabel.b (1.0f, 1.0f);
				EmailLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}


			EmailInput = w.Bm ().A ("Email", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 245.0f, 110.0f, 215.0f, 30.0f);
			if (EmailInput != null) {
				EmailInput.E(true);
				EmailInput.a ("Main");
				EmailInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailInput.b (1.0f, 1.0f);
				EmailInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}

			// Change buttons here are as high as the rows and start on the row top, and all three
			// also get E(true) and the same 0.8 and (1, 1) arguments as the inputs.
			EmailChangeButton = w.Bm ().A ("EmailChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 470.0f, 110.0f, 85.0f, 30.0f);
			if (EmailChangeButton != null) {
				EmailChangeButton.E(true);
				EmailChangeButton.a ("Main");
				EmailChangeButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailChangeButton.b (1.0f, 1.0f);
				EmailChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				EmailChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			UserNameLabel = w.Bm ().A ("UserNameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Username:", 80.0f, 155.0f, 165.0f, 30.0f);
			if (UserNameLabel != null) {
				UserNameLabel.E(true);
				UserNameLabel.a ("Main");
				UserNameLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameLabel.b (1.0f, 1.0f);
				UserNameLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			UserNameInput = w.Bm ().A ("UserName", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 245.0f, 155.0f, 215.0f, 30.0f);
			if (UserNameInput != null) {
				UserNameInput.E(true);
				UserNameInput.a ("Main");
				UserNameInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameInput.b (1.0f, 1.0f);
				UserNameInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			UserNameChangeButton = w.Bm ().A ("UserNameChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 470.0f, 155.0f, 85.0f, 30.0f);
			if (UserNameChangeButton != null) {
				UserNameChangeButton.E(true);
				UserNameChangeButton.a ("Main");
				UserNameChangeButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameChangeButton.b (1.0f, 1.0f);
				UserNameChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				UserNameChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			PasswordLabel = w.Bm ().A ("PasswordText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Password:", 80.0f, 200.0f, 165.0f, 30.0f);
			if (PasswordLabel != null) {
				PasswordLabel.E(true);
				PasswordLabel.a ("Main");
				PasswordLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordLabel.b (1.0f, 1.0f);
				PasswordLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordLabel.C( "AccLogin_Password" );
			} else {
				success = false;
			}
			
			
			PasswordInput = w.Bm ().A ("Password", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 245.0f, 200.0f, 215.0f, 30.0f);
			if (PasswordInput != null) {
				PasswordInput.E(true);
				PasswordInput.a ("Main");
				PasswordInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordInput.b (1.0f, 1.0f);
				PasswordInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			// The verify row starts 35 below the password row, where the other row steps are 45.
			PasswordVerifyLabel = w.Bm ().A ("PasswordVerifyText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Verify Password:", 80.0f, 235.0f, 165.0f, 30.0f);
			if (PasswordVerifyLabel != null) {
				PasswordVerifyLabel.a ("Main");
				PasswordVerifyLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyLabel.b (1.0f, 1.0f);
				PasswordVerifyLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordVerifyLabel.C( "AccLogin_VerifyPassword" );
			} else {
				success = false;
			}
			
			
			PasswordVerifyInput = w.Bm ().A ("PasswordVerify", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 245.0f, 235.0f, 215.0f, 30.0f);
			if (PasswordVerifyInput != null) {
				PasswordVerifyInput.a ("Main");
				PasswordVerifyInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyInput.b (1.0f, 1.0f);
				PasswordVerifyInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			// The shared password Change button spans 220 to 250, centre 235, near 232.5, the
			// middle of the 200 to 265 span of the two password rows.
			PasswordChangeButton = w.Bm ().A ("PasswordChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 470.0f, 220.0f, 85.0f, 30.0f);
			if (PasswordChangeButton != null) {
				PasswordChangeButton.E(true);
				PasswordChangeButton.a ("Main");
				PasswordChangeButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordChangeButton.b (1.0f, 1.0f);
				PasswordChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				PasswordChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			CountryLabel = w.Bm ().A ("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country:", 80.0f, 280.0f, 165.0f, 30.0f);
			if (CountryLabel != null) {
				CountryLabel.E(true);
				CountryLabel.a ("Main");
				CountryLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryLabel.b (1.0f, 1.0f);
				CountryLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			CountryInput = w.Bm ().A ("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 245.0f, 280.0f, 215.0f, 30.0f);
			if (CountryInput != null) {
				CountryInput.E(true);
				CountryInput.a ("Main");
				CountryInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryInput.b (1.0f, 1.0f);
				CountryInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			
			// Create spans x 260 to 380, centred on 320, at y 330.
			CreateButton = w.Bm ().A ("Create", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create", 260.0f, 330.0f, 120.0f, 30.0f);
			if( CreateButton != null ) {
				CreateButton.E(true);
				CreateButton.a( "Main" );
				CreateButton.B(1.0f,1.0f,1.0f,0.8f);
				CreateButton.b(1.0f,1.0f);
				CreateButton.A(TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}
			
			
			// Cancel spans x 445 to 530, so it ends 25 short of the Change buttons' right edge at
			// 555.
			BackButton = w.Bm ().A ("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Cancel", 445.0f, 330.0f, 85.0f, 30.0f);
			if (BackButton != null) {
				BackButton.a ("Main");
				BackButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				BackButton.b (1.0f, 1.0f);
				BackButton.A (TextRenderer.HorizontalAlign.Centre);
				BackButton.C( "Popup_Cancel" );
				BackButton.at ();
			} else {
				success = false;
			}
			
			
			// TitlePic spans x 495 to 620 and y 10 to 40, above the background that starts at
			// 72.5.
			TitleImage = w.Bm ().A ("TitlePic", Button.ButtonKind.Word, "Back2", "", 495.0f, 10.0f, 125.0f, 30.0f);
			if (TitleImage != null) {
				TitleImage.a ("Main");
				TitleImage.B (1.0f, 1.0f, 1.0f, 1.0f);
				TitleImage.b (1.0f, 1.0f);
				TitleImage.A (TextRenderer.HorizontalAlign.Centre);
				TitleImage.at ();
			} else {
				success = false;
			}
			
			
			
			
			if (!success) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same sequence as CreateDesktopWindow with tablet landscape options; BWo 40 and BWp 440
		/// total 480.
		/// </summary>
		public Window CreateTabletLandscapeWindow(WindowWorkspace collection)
		{
			MainWindow = null;
			
			Window.WindowOptions p = new Window.WindowOptions();
			p.BWn = Window.WindowAnchor2.Standard;
			p.BWO = 0f;
			p.BWo = 40f;
			p.BWP = 640f;
			p.BWp = 440f;
			p.BWQ = Window.WindowAnchor.BWG;
			p.BWq = true;
			p.BWR = false;
			p.BWr = true;
			p.BWs = "MWIN_TEXBUT_DEFAULT";
			p.BWv = "MWIN_TEXBUT_DEFAULT";
			p.BWw = null;
			p.BWT = "MWIN_TEXBUT_NONE";
			p.BWt = "Main";
			p.BWS = "Create a TelriLia' Network Account";
			p.BWV = "Back";
			p.BWW = null;
			p.BWX = "AccReg_Title";
			p.BWx = "Common_ButtonGoBack";
			p.BWY = null;
			collection.SetLayout(DisplayProfile.Layout.TabletLandscape);
			var tempWin = collection.AddWindow( "MainWin", in p );
			if (tempWin == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			tempWin.A (1.0f, 1.0f, 1.0f, 0.8f);
			tempWin.A (1.0f, 1.0f);
			tempWin.A (TextRenderer.HorizontalAlign.Centre);
			tempWin.B (0.0f, 0.0f);
			if (!CreateTabletLandscapeControls (tempWin)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			// Add resize
			if (Display.ScreenMetrics.IsDesktop) {
				tempWin.A (true, false);
			}
			tempWin.A (this);
			MainWindow = tempWin;

			// Return it
			return tempWin;
		}
		
		/// <summary>
		/// Lays out the form in 35-high rows at y 85, 135, 185, 225 and 280 inside a 490 by 360
		/// background, with labels from 85 to 215, inputs from 215 to 430 and Change buttons from
		/// 440 to 525.
		/// </summary>
		public bool CreateTabletLandscapeControls(Window w)
		{
			// Clear values
			LoginBackground = null;
			EmailLabel = null;
			EmailInput = null;
			EmailChangeButton = null;
			UserNameLabel = null;
			UserNameInput = null;
			UserNameChangeButton = null;
			PasswordLabel = null;
			PasswordInput = null;
			PasswordVerifyLabel = null;
			PasswordVerifyInput = null;
			PasswordChangeButton = null;
			CountryLabel = null;
			CountryInput = null;
			CreateButton = null;
			BackButton = null;
			TitleImage = null;
			
			if( w == null ) {
				Log2.LogStep("No window");
				return false;
			}
			
			// Success tracker
			bool success = true;
			
			// LoginBg
			LoginBackground = w.Bm().C("LoginBg", "MWIN_TEXBUT_NONE", "Your info", 75f, 40f, 490f, 360f);
			// LoginBg spans x 75 to 565, centred because (640 - 490) / 2 = 75, and y 40 to 400,
			// enclosing the rows and the Create button at 350 to 385.
			if( LoginBackground != null ) {
				
				LoginBackground.a("Main");
				LoginBackground.B(1.0f,1.0f,1.0f,0.8f);
				LoginBackground.b(1.0f,1.0f);
				LoginBackground.A(TextRenderer.HorizontalAlign.None);
				
				LoginBackground.C( "AccLogin_YourInfo" );
				
			} else {
				success = false;
			}
			
			
			EmailLabel = w.Bm ().A ("EmailText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Email:", 85f, 85f, 130f, 35f);
			if (EmailLabel != null) {
				EmailLabel.E(true);
				EmailLabel.a ("Main");
				EmailLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailLabel.b (1.0f, 1.0f);
				EmailLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			EmailInput = w.Bm ().A ("Email", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 215f, 85f, 215f, 35f);
			if (EmailInput != null) {
				EmailInput.E(true);
				EmailInput.a ("Main");
				EmailInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailInput.b (1.0f, 1.0f);
				EmailInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			// Change buttons are 29 high and start 5 below their 35-high row, for example 90
			// against 85.
			EmailChangeButton = w.Bm ().A ("EmailChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 440f, 90f, 85f, 29f);
			if (EmailChangeButton != null) {
				EmailChangeButton.a ("Main");
				EmailChangeButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				EmailChangeButton.b (1.0f, 1.0f);
				EmailChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				EmailChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			UserNameLabel = w.Bm ().A ("UserNameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Username:", 85f, 135f, 130f, 35f);
			if (UserNameLabel != null) {
				UserNameLabel.E(true);
				UserNameLabel.a ("Main");
				UserNameLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameLabel.b (1.0f, 1.0f);
				UserNameLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			UserNameInput = w.Bm ().A ("UserName", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 215f, 135f, 215f, 35f);
			if (UserNameInput != null) {
				UserNameInput.E(true);
				UserNameInput.a ("Main");
				UserNameInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameInput.b (1.0f, 1.0f);
				UserNameInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			UserNameChangeButton = w.Bm ().A ("UserNameChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 440f, 140f, 85f, 29f);
			if (UserNameChangeButton != null) {
				UserNameChangeButton.a ("Main");
				UserNameChangeButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				UserNameChangeButton.b (1.0f, 1.0f);
				UserNameChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				UserNameChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			PasswordLabel = w.Bm ().A ("PasswordText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Password:", 85f, 185f, 130f, 35f);
			if (PasswordLabel != null) {
				PasswordLabel.E(true);
				PasswordLabel.a ("Main");
				PasswordLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordLabel.b (1.0f, 1.0f);
				PasswordLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordLabel.C( "AccLogin_Password" );
			} else {
				success = false;
			}
			
			
			PasswordInput = w.Bm ().A ("Password", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 215f, 185f, 215f, 35f);
			if (PasswordInput != null) {
				PasswordInput.E(true);
				PasswordInput.a ("Main");
				PasswordInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordInput.b (1.0f, 1.0f);
				PasswordInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			// The verify row starts 40 below the password row instead of 50, and the country row
			// 55 below the verify row.
			PasswordVerifyLabel = w.Bm ().A ("PasswordVerifyText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Verify Password:", 85f, 225f, 130f, 35f);
			if (PasswordVerifyLabel != null) {
				PasswordVerifyLabel.a ("Main");
				PasswordVerifyLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyLabel.b (1.0f, 1.0f);
				PasswordVerifyLabel.A (TextRenderer.HorizontalAlign.Right);
				PasswordVerifyLabel.C( "AccLogin_VerifyPassword" );
			} else {
				success = false;
			}
			
			
			PasswordVerifyInput = w.Bm ().A ("PasswordVerify", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 215f, 225f, 215f, 35f);
			if (PasswordVerifyInput != null) {
				PasswordVerifyInput.a ("Main");
				PasswordVerifyInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordVerifyInput.b (1.0f, 1.0f);
				PasswordVerifyInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			// The shared password Change button spans 210 to 239, centre 224.5, near 222.5, the
			// middle of the 185 to 260 span of the two password rows.
			PasswordChangeButton = w.Bm ().A ("PasswordChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 440f, 210f, 85f, 29f);
			if (PasswordChangeButton != null) {
				PasswordChangeButton.a ("Main");
				PasswordChangeButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				PasswordChangeButton.b (1.0f, 1.0f);
				PasswordChangeButton.A (TextRenderer.HorizontalAlign.Centre);
				PasswordChangeButton.C( "System_Change" );
			} else {
				success = false;
			}
			
			
			CountryLabel = w.Bm ().A ("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country:", 85f, 280f, 130f, 35f);
			if (CountryLabel != null) {
				CountryLabel.E(true);
				CountryLabel.a ("Main");
				CountryLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryLabel.b (1.0f, 1.0f);
				CountryLabel.A (TextRenderer.HorizontalAlign.Right);
			} else {
				success = false;
			}
			
			
			CountryInput = w.Bm ().A ("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 215f, 280f, 215f, 35f);
			if (CountryInput != null) {
				CountryInput.E(true);
				CountryInput.a ("Main");
				CountryInput.B (1.0f, 1.0f, 1.0f, 0.8f);
				CountryInput.b (1.0f, 1.0f);
				CountryInput.A (TextRenderer.HorizontalAlign.None);
			} else {
				success = false;
			}
			
			
			
			// Create spans x 260 to 380, centred on 320, at y 350.
			CreateButton = w.Bm ().A ("Create", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create", 260f, 350f, 120f, 35f);
			if( CreateButton != null ) {
				CreateButton.E(true);
				CreateButton.a( "Main" );
				CreateButton.B(1.0f,1.0f,1.0f,0.8f);
				CreateButton.b(1.0f,1.0f);
				CreateButton.A(TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}
			
			
			// Cancel spans x 425 to 525, so its right edge lines up with the Change buttons.
			BackButton = w.Bm ().A ("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Cancel", 425f, 350f, 100f, 35f);
			if (BackButton != null) {
				BackButton.a ("Main");
				BackButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				BackButton.b (1.0f, 1.0f);
				BackButton.A (TextRenderer.HorizontalAlign.Centre);
				BackButton.C( "Popup_Cancel" );
				BackButton.at ();
			} else {
				success = false;
			}
			
			
			// TitlePic spans x 565 to 635 and y 10 to 65, starting where the background's right
			// edge at 565 ends.
			TitleImage = w.Bm ().A ("TitlePic", Button.ButtonKind.Word, "Back2", "", 565f, 10f, 70f, 55f);
			if (TitleImage != null) {
				TitleImage.a ("Main");
				TitleImage.B (1.0f, 1.0f, 1.0f, 1.0f);
				TitleImage.b (1.0f, 1.0f);
				TitleImage.A (TextRenderer.HorizontalAlign.Centre);
				TitleImage.at ();
			} else {
				success = false;
			}
			
			
			
			
			if (!success) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Both constructors call this before any binding; Display is left alone here because the
		/// constructors clear it themselves just before.
		/// </summary>
		public override void OnLoad()
		{
			// Set all variables that are not from base to NULL. Not anything from base
			AccountRegContainer = null;
			MainWindow = null;
			
			LoginBackground = null;
			EmailLabel = null;
			EmailInput = null;
			EmailChangeButton = null;
			UserNameLabel = null;
			UserNameInput = null;
			UserNameChangeButton = null;
			PasswordLabel = null;
			PasswordInput = null;
			PasswordVerifyLabel = null;
			PasswordVerifyInput = null;
			PasswordChangeButton = null;
			CountryLabel = null;
			CountryInput = null;
			CreateButton = null;
			BackButton = null;
			TitleImage = null;
			
		}
	}
}
