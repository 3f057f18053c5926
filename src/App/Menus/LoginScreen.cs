/*
 * Builds the sign-in screen as a controller. It adds a popup collection named "AccLogin" and fills
 * it with one window whose size and controls depend on the display layout. The constructors reset
 * state through OnLoad, then bind to the host, which captures the host's window and its display
 * profile; that profile must be set before any Create*Window call. OnHostReady calls
 * BuildLoginCollection, which picks one Create*Window method, and each of those calls its matching
 * Build*Controls method, which stores the new controls in the shared public fields. ApplyLayout
 * rebuilds the controls on an existing window for a chosen layout. The input handlers are empty,
 * and OnCommand reports every command as unhandled.
 */
using Utilities;
using App.Widgets;
using App.Core;

namespace App.Menus {
/// <summary>
/// Every window and Build method writes the same public fields, so those fields describe whichever
/// window or control set was built last, not one per layout.
/// </summary>
public class LoginScreen : Control {


	// -------------------------------------------------------------
	// Public - Methods


	public LoginScreen(WindowManager mwin, ScreenHost user) : base(mwin, user) {

		// OnLoad does not reset displayProfile, so this assignment is the only place construction
		// clears it before binding.
		displayProfile = null;

		// OnLoad runs before binding so that the eleven window and control fields start null even
		// when no host is given.
		OnLoad();
		if (user != null) {
			BindContext(user);
		}
		// This reads the same value BindContext just set; without a host it leaves displayProfile
		// null, and the Create*Window methods then fail when they read displayProfile.ScreenMetrics.
		if (window != null) {
			displayProfile = window.Profile;
		}
	}


	/// <summary>
	/// Follows the same reset-then-bind order as the other constructor, but passes only the host to
	/// the base class.
	/// </summary>
	public LoginScreen(ScreenHost user) : base(user) {

		displayProfile = null;

		OnLoad();
		if (user != null) {
			BindContext(user);
		}
		if (window != null) {
			displayProfile = window.Profile;
		}
	}


	/// <summary>
	/// Precondition: the host must not be null. The check only logs, so a null host
	/// still fails on the next lines. This must run before any Create*Window call, because those
	/// read displayProfile without a null check.
	/// </summary>
	public void BindContext(ScreenHost user) {

		// The condition needs both a host and its window; a host whose window is null passes on
		// and leaves displayProfile null at the last line.
		Log2.LogCondition(user != null && user.GetWindow() != null, "");

		// The base class is bound first, and only then is the window read from the host and stored
		// in the inherited window field.
		base.BindContext(user);
		window = user.GetWindow();

		// The profile is taken from the window just stored, so the window field and displayProfile
		// always come from the same host call.
		displayProfile = window != null ? window.Profile : null;
	}


	/// <summary>
	/// Rebinds on every call, so showing the screen on a different host replaces both window and
	/// displayProfile before the host is asked to show it. The result is whatever the host's call
	/// returns.
	/// </summary>
	public bool ShowLogin(ScreenHost user, ScreenId mwinDesktop) {

		Log2.LogCondition(user != null, "");

		BindContext(user);

		return user.A(mwinDesktop, this);
	}


	/// <summary>
	/// Empty override: data passed to this screen is ignored. Redraw and input events below are
	/// likewise ignored.
	/// </summary>
	public override void OnData(object layoutObject) {
	}



	public override void OnRedraw() {
	}
	

	public override void OnEvent(InputEvent source) {
	}


	/// <summary>
	/// Returns false for every button and snapshot, so commands from the sign-in, forgot and cancel
	/// buttons are left to other handlers.
	/// </summary>
	public override bool OnCommand(Button what, Button.ButtonSnapshot reason) {

		return false;	// That we didn't handle
	}


	/// <summary>
	/// Succeeds only if a window manager is given and a collection can be built from it. Building
	/// the collection is the only setup step this screen takes when the host becomes ready.
	/// </summary>
	public override bool OnHostReady(WindowManager mwin) {

		if (mwin == null) {
			Log2.LogStep("No mwin");
			return false;

		} else {
			// The desktop comes from mwin.N(). If that is null, BuildLoginCollection asks mwin.N()
			// again, gets null, logs and returns null, so this method returns false.
			if (BuildLoginCollection(mwin, mwin.N()) == null) {
				return false;
			}
		}

		return true;
	}


	/// <summary>
	/// Returns the new collection, or null when the manager, the desktop or the collection is
	/// missing. The result of the chosen Create*Window call is not checked, so a collection is
	/// returned even when its window could not be added.
	/// </summary>
	public WindowWorkspace BuildLoginCollection(WindowManager mwin, PopupCollectionManager desktop) {

		// Check parameters
		//
		loginCollection = null;
		if (mwin == null) {
			Log2.LogStep("No mwin");
			return null;
		}

		PopupCollectionManager theDesktop;
		// A desktop passed in by the caller takes priority over the manager's default.
		if (desktop != null) {
			theDesktop = desktop;

		} else {
			theDesktop = mwin.N();
			if (theDesktop == null) {
				Log2.LogStep("Could not get default desktop");
				return null;
			}
		}

		// Create collection
		//
		WindowWorkspace c = theDesktop.AddCollection("AccLogin");
		if (c != null) {

			bool layoutDone = false;

			// The collection is first given the manager's layout. Each Create*Window then sets its
			// own fixed layout, so a layout that matches none of the five values ends up as
			// Desktop through the last fallback.
			c.SetLayout(mwin.b());

			// Each of the five layout values has its own Create method. layoutDone records that
			// one of them ran, so the final fallback is skipped.
			if (mwin.b() == DisplayProfile.Layout.Desktop) {
				CreateDesktopWindow(c);
				layoutDone = true;
			}

			if (mwin.b() == DisplayProfile.Layout.PhonePortrait) {
				CreatePhonePortraitWindow(c);
				layoutDone = true;
			}

			if (mwin.b() == DisplayProfile.Layout.PhoneLandscape) {
				CreatePhoneLandscapeWindow(c);
				layoutDone = true;
			}

			if (mwin.b() == DisplayProfile.Layout.TabletPortrait) {
				CreateTabletPortraitWindow(c);
				layoutDone = true;
			}

			if (mwin.b() == DisplayProfile.Layout.TabletLandscape) {
				CreateTabletLandscapeWindow(c);
				layoutDone = true;
			}

			// Cover other cases
			if (!layoutDone && mwin.b() == DisplayProfile.Layout.TabletPortrait) {
				CreatePhonePortraitWindow(c);
				layoutDone = true;
			}

			if (!layoutDone && mwin.b() == DisplayProfile.Layout.TabletLandscape) {
				CreatePhoneLandscapeWindow(c);
				layoutDone = true;
			}

			// Any layout value other than the five named ones gets the desktop window.
			if (!layoutDone) {
				CreateDesktopWindow(c);
				layoutDone = true;
			}

		} else {
			Log2.LogStep("Could not create collection 'AccLogin'");
			return null;
		}

		// Only reached when AddCollection succeeded, so loginCollection is non-null exactly when
		// the last build got that far.
		loginCollection = c;

		return c;
	}


	/// <summary>
	/// Rebuilds the controls of an existing window for the given layout, with the same choice and
	/// fallback as BuildLoginCollection. It returns false only for a null window. The Build
	/// method's own result is discarded, so a partly built window still returns true. For example,
	/// ApplyLayout(PhoneLandscape, win) calls BuildPhoneLandscapeControls(win) and returns true.
	/// </summary>
	public bool ApplyLayout(DisplayProfile.Layout layout, Window win) {

		if (win == null) {
			Log2.LogNoteF(null);
			return false;
		}

		bool layoutDone = false;

		if (layout == DisplayProfile.Layout.Desktop) {
			BuildDesktopControls(win);
			layoutDone = true;
		}

		if (layout == DisplayProfile.Layout.PhonePortrait) {
			BuildPhonePortraitControls(win);
			layoutDone = true;
		}

		if (layout == DisplayProfile.Layout.PhoneLandscape) {
			BuildPhoneLandscapeControls(win);
			layoutDone = true;
		}

		if (layout == DisplayProfile.Layout.TabletPortrait) {
			BuildTabletPortraitControls(win);
			layoutDone = true;
		}

		if (layout == DisplayProfile.Layout.TabletLandscape) {
			BuildTabletLandscapeControls(win);
			layoutDone = true;
		}

		// Cover other cases
		if (!layoutDone && layout == DisplayProfile.Layout.TabletPortrait) {
			BuildPhonePortraitControls(win);
			layoutDone = true;
		}

		if (!layoutDone && layout == DisplayProfile.Layout.TabletLandscape) {
			BuildPhoneLandscapeControls(win);
			layoutDone = true;
		}

		if (!layoutDone) {
			BuildDesktopControls(win);
			layoutDone = true;
		}

		return layoutDone;
	}


	/// <summary>
	/// Adds "MainWin" to the collection with desktop options, builds the desktop controls and
	/// attaches the window to this controller. It returns null only when the window itself cannot
	/// be added.
	/// </summary>
	public Window CreateDesktopWindow(WindowWorkspace c) {

		// Cleared before AddWindow so that a failed add leaves loginWindow null rather than
		// pointing at an older window.
		loginWindow = null;

		// 680F - 170F gives 510. That is the same height BuildDesktopControls uses to centre the
		// login panel, and 640 is the width it centres on.
		Window.WindowOptions param = new Window.WindowOptions() {

			BWn = Window.WindowAnchor2.Standard,
			BWO = 0, BWo = 0,			// X and Y
			BWP = 640F, BWp = 680F - 170F,
			BWQ = Window.WindowAnchor.Previous,
			BWq = false,
			BWR = false,
			BWr = false,
			BWs = "MWIN_TEXBUT_DEFAULT",
			BWT = "MWIN_TEXBUT_NONE",
			BWt = "Main",
			BWS = "Sign in to your TelriLia' Network Account",
			BWv = "MWIN_TEXBUT_DEFAULT",
			BWV = "Back",
			BWW = null,
			BWX = "AccLogin_Title",
			BWY = null,
			BWx = null,
			BWw = null
		};

		// Sets the collection's layout again to Desktop. This also covers the fallback case, where
		// the collection was first given some other layout value.
		c.SetLayout(DisplayProfile.Layout.Desktop);
		loginWindow = c.AddWindow("MainWin", param);
		if (loginWindow == null) {
			Log2.LogStep("Could not add window");
			return null;
		}

		loginWindow.A(1, 1, 1, 0.8F);
		loginWindow.A(1, 1);
		loginWindow.A(TextRenderer.HorizontalAlign.Centre);
		loginWindow.B(0, 0);

		// Add buttons
		if (!BuildDesktopControls(loginWindow)) {
			// A missing control is only logged; the window is still set up, attached and returned
			// with whatever controls were created.
			Log2.LogStep("Could not add buttons to window");
		}

		// This tests the screen metrics of the profile captured by BindContext, not the layout
		// chosen for this window. Any layout shown on a screen whose metrics report IsDesktop
		// takes this branch.
		if (displayProfile.ScreenMetrics.IsDesktop) {
			loginWindow.A(true, false);
		}

		// Attach window to this controller
		loginWindow.A((Control)this);

		return loginWindow;
	}


	/// <summary>
	/// Clears all nine control fields first, so a null window leaves them all null. A control that
	/// fails to be created only sets allCreated to false, and the rest are still created. The
	/// result is false if any control is missing.
	/// </summary>
	public bool BuildDesktopControls(Window win) {


		titlePic = null;
		loginBackground = null;
		nameOrEmailLabel = null;
		nameOrEmailField = null;
		passwordLabel = null;
		passwordField = null;
		loginButton = null;
		forgotButton = null;
		cancelButton = null;

		if (win == null) {
			Log2.LogStep("No window");
			return false;
		}

		bool allCreated = true;

		// (640 - 300) / 2 = 170, so the 300-wide title spans x 170 to 470 on the 640-wide window.
		titlePic = win.Bm().A("TitlePic",
			Button.ButtonKind.Word,
			"Back2",
			"",
			(float)(640 - 300) / 2,			// Center on a 640 wide window
			20, 
			300, 
			90);
		if (titlePic != null) {
			titlePic.a("Main");
			titlePic.B(1, 1, 1, 1.0f);
			titlePic.b(1.00f, 1.00f);
			titlePic.A(TextRenderer.HorizontalAlign.Centre);
		} else {
			allCreated = false;
		}

		// The cast applies to 325 before the division, so y is 162.5 rather than 162. x is (640 -
		// 400) / 2 = 120. The panel spans x 120 to 520 and y 162.5 to 347.5, which encloses both
		// input rows and the buttons at y 305.
		loginBackground = win.Bm().C("LoginBg",
			"MWIN_TEXBUT_NONE",
			"Sign in to your TelriLia' Network Account",
			(float)(640 - 400) / 2,
			(float)(510 - 185) / 2, 
			400,
			185);
		if (loginBackground != null) {
			loginBackground.a("Main");
			loginBackground.B(1, 1, 1, 0.8F);
			loginBackground.b(1.00f, 1.00f);
			loginBackground.A(TextRenderer.HorizontalAlign.None);
			loginBackground.C("AccLogin_Title");
		} else {
			allCreated = false;
		}

		// Labels span x 150 to 270 and are right-aligned, leaving a 5-unit gap before the fields
		// that start at 275.
		nameOrEmailLabel = win.Bm().A("NameOrEmailText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Username or Email:",
			150,
			210,
			120,
			30);
		if (nameOrEmailLabel != null) {
			nameOrEmailLabel.a("Main");
			nameOrEmailLabel.B(1, 1, 1, 0.8F);
			nameOrEmailLabel.b(1.00f, 1.00f);
			nameOrEmailLabel.A(TextRenderer.HorizontalAlign.Right);
			nameOrEmailLabel.C("AccLogin_NameOrEmail");
		} else {
			allCreated = false;
		}

		// The width is 340 - 125 = 215, so the field ends at x 490. The sign-in and cancel buttons
		// are placed against that edge.
		nameOrEmailField = win.Bm().A("NameOrEmail",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			275,
			210,
			340 - 125,
			30);
		if (nameOrEmailField != null) {
			nameOrEmailField.a("Main");
			nameOrEmailField.B(1, 1, 1, 0.8F);
			nameOrEmailField.b(1.00f, 1.00f);
			nameOrEmailField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		passwordLabel = win.Bm().A("PasswordText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Password:",
			150,
			250,
			120,
			30);
		if (passwordLabel != null) {
			passwordLabel.a("Main");
			passwordLabel.B(1, 1, 1, 0.8F);
			passwordLabel.b(1.00f, 1.00f);
			passwordLabel.A(TextRenderer.HorizontalAlign.Right);
			passwordLabel.C("AccLogin_Password");
		} else {
			allCreated = false;
		}

		// The width is 340 - 180 = 160, so the password field ends at x 435. That leaves room for
		// the forgot button on the same row.
		passwordField = win.Bm().A("Password",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			275,
			250,
			340 - 180,
			30);
		if (passwordField != null) {
			passwordField.a("Main");
			passwordField.B(1, 1, 1, 0.8F);
			passwordField.b(1.00f, 1.00f);
			passwordField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		// The button spans x 270 to 370 on the row at y 305, starting at the labels' right edge.
		loginButton = win.Bm().A("Login",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Sign In",
			270,
			305,
			100,
			30);
		if (loginButton != null) {
			loginButton.a("Main");
			loginButton.B(1, 1, 1, 0.8F);
			loginButton.b(1.00f, 1.00f);
			loginButton.A(TextRenderer.HorizontalAlign.Centre);
			loginButton.C("Users_SignIn");
		} else {
			allCreated = false;
		}

		// y = 510 - 225 - 30 = 255 and x runs from 445 to 490. The small button sits just below
		// the password row and ends at the name field's right edge.
		forgotButton = win.Bm().A("Forgot",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Forgot?",
			445,
			510 - 225 - 30,
			45,
			22);
		if (forgotButton != null) {
			forgotButton.a("Main");
			forgotButton.B(1, 1, 1, 0.7F);
			forgotButton.b(0.75f, 0.9f);
			forgotButton.A(TextRenderer.HorizontalAlign.Centre);
			forgotButton.C("AccLogin_Forgot");
		} else {
			allCreated = false;
		}

		// The width is 210 - 150 = 60, so cancel spans x 430 to 490 and ends at the same 490 edge
		// as the name field.
		cancelButton = win.Bm().A("Back",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Cancel",
			430,
			305,
			210 - 150, 
			30);
		if (cancelButton != null) {
			cancelButton.a("Main");
			cancelButton.B(1, 1, 1, 0.8F);
			cancelButton.b(1.00f, 1.00f);
			cancelButton.A(TextRenderer.HorizontalAlign.Centre);
			cancelButton.C("Popup_Cancel");
		} else {
			allCreated = false;
		}

		if (!allCreated) {
			Log2.LogStep("Could not add button(s) to window");
			return false;
		}

		return true;
	}


	/// <summary>
	/// Same steps as the desktop window with phone portrait options. The window's vertical value is
	/// 380 + 50 = 430, beside an offset of 50.
	/// </summary>
	public Window CreatePhonePortraitWindow(WindowWorkspace c) {

		loginWindow = null;

		Window.WindowOptions param = new Window.WindowOptions() {

			BWn = Window.WindowAnchor2.Standard,
			BWO = 0, BWo = 50,		// X and Y
			BWP = 640, BWp = 380 + 50,
			BWQ = Window.WindowAnchor.Previous,
			BWq = true,
			BWR = false,
			BWr = true,
			BWs = "MWIN_TEXBUT_DEFAULT",
			BWT = "MWIN_TEXBUT_DEFAULT",
			BWt = "Main",
			BWS = "Sign In",
			BWv = "MWIN_TEXBUT_DEFAULT",
			BWV = "Back",
			BWW = null,
			BWX = "Users_SignIn",
			BWY = null,
			BWx = "Common_ButtonGoBack",
			BWw = null
		};

		c.SetLayout(DisplayProfile.Layout.PhonePortrait);
		loginWindow = c.AddWindow("MainWin", param);
		if (loginWindow == null) {
			Log2.LogStep("Could not add window");
			return null;
		}

		loginWindow.A(1, 1, 1, 0.8F);
		loginWindow.A(1, 1);
		loginWindow.A(TextRenderer.HorizontalAlign.Centre);
		loginWindow.B(0, 0);

		// Add buttons
		if (!BuildPhonePortraitControls(loginWindow)) {
			Log2.LogStep("Could not add buttons to window");
		}

		if (displayProfile.ScreenMetrics.IsDesktop) {
			loginWindow.A(true, false);
		}

		// Attach window to this controller
		loginWindow.A((Control)this);

		return loginWindow;
	}


	/// <summary>
	/// Keeps the same reset, per-control failure and result rules as BuildDesktopControls. The rows
	/// are taller (45) and most controls also receive E(true).
	/// </summary>
	public bool BuildPhonePortraitControls(Window win) {

		titlePic = null;
		loginBackground = null;
		nameOrEmailLabel = null;
		nameOrEmailField = null;
		passwordLabel = null;
		passwordField = null;
		loginButton = null;
		forgotButton = null;
		cancelButton = null;

		if (win == null) {
			Log2.LogStep("No window");
			return false;
		}

		bool allCreated = true;

		// Uses a fixed x of 190 rather than a computed centre, so the title spans x 190 to 490.
		titlePic = win.Bm().A("TitlePic",
			Button.ButtonKind.Word,
			"Back2",
			"",
			190,
			30, 
			300, 
			90);
		if (titlePic != null) {
			titlePic.a("Main");
			titlePic.B(1, 1, 1, 1.0f);
			titlePic.b(1.00f, 1.00f);
			titlePic.A(TextRenderer.HorizontalAlign.Centre);
		} else {
			allCreated = false;
		}

		loginBackground = win.Bm().C("LoginBg",
			"MWIN_TEXBUT_NONE",
			"Your info",
			30,
			335, 
			125,
			65);
		if (loginBackground != null) {
			loginBackground.a("Main");
			loginBackground.B(1, 1, 1, 0.8F);
			loginBackground.b(1.00f, 1.00f);
			loginBackground.A(TextRenderer.HorizontalAlign.None);
			loginBackground.at();
		} else {
			allCreated = false;
		}

		// The label spans x 20 to 320 and the field starts exactly at 320 with no gap. The field
		// ends at 625.
		nameOrEmailLabel = win.Bm().A("NameOrEmailText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Username or Email:",
			20,
			20,
			300,
			45);
		if (nameOrEmailLabel != null) {
			nameOrEmailLabel.E(true);
			nameOrEmailLabel.a("Main");
			nameOrEmailLabel.B(1, 1, 1, 0.8F);
			nameOrEmailLabel.b(1.00f, 1.00f);
			nameOrEmailLabel.A(TextRenderer.HorizontalAlign.Right);
			nameOrEmailLabel.C("AccLogin_NameOrEmail");
		} else {
			allCreated = false;
		}

		nameOrEmailField = win.Bm().A("NameOrEmail",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			320,
			20,
			305,
			45);
		if (nameOrEmailField != null) {
			nameOrEmailField.E(true);
			nameOrEmailField.a("Main");
			nameOrEmailField.B(1, 1, 1, 0.8F);
			nameOrEmailField.b(1.00f, 1.00f);
			nameOrEmailField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		passwordLabel = win.Bm().A("PasswordText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Password:",
			20,
			80,
			300,
			45);
		if (passwordLabel != null) {
			passwordLabel.E(true);
			passwordLabel.a("Main");
			passwordLabel.B(1, 1, 1, 0.8F);
			passwordLabel.b(1.00f, 1.00f);
			passwordLabel.A(TextRenderer.HorizontalAlign.Right);
			passwordLabel.C("AccLogin_Password");
		} else {
			allCreated = false;
		}

		passwordField = win.Bm().A("Password",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			320,
			80,
			305,
			45);
		if (passwordField != null) {
			passwordField.E(true);
			passwordField.a("Main");
			passwordField.B(1, 1, 1, 0.8F);
			passwordField.b(1.00f, 1.00f);
			passwordField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		// The button spans x 220 to 420, centred on 320, on the row at y 375.
		loginButton = win.Bm().A("Login",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Sign In",
			220,
			375,
			200,
			45);
		if (loginButton != null) {
			loginButton.E(true);
			loginButton.a("Main");
			loginButton.B(1, 1, 1, 0.8F);
			loginButton.b(1.00f, 1.00f);
			loginButton.A(TextRenderer.HorizontalAlign.Centre);
			loginButton.C("Users_SignIn");
		} else {
			allCreated = false;
		}

		// Placed at y 130, just under the password row that ends at 80 + 45 = 125. Its right edge
		// 520 + 105 = 625 matches the fields.
		forgotButton = win.Bm().A("Forgot",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Forgot?",
			520,
			130,
			105,
			45);
		if (forgotButton != null) {
			forgotButton.E(true);
			forgotButton.a("Main");
			forgotButton.B(1, 1, 1, 0.7F);
			forgotButton.b(0.75f, 0.9f);
			forgotButton.A(TextRenderer.HorizontalAlign.Centre);
			forgotButton.C("AccLogin_Forgot");
		} else {
			allCreated = false;
		}

		// Cancel spans x 535 to 595 on the sign-in row at y 375, and is only 20 high against the
		// 45 of the other buttons.
		cancelButton = win.Bm().A("Back",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Cancel",
			535,
			375,
			60,
			20);
		if (cancelButton != null) {
			cancelButton.a("Main");
			cancelButton.B(1, 1, 1, 0.8F);
			cancelButton.b(1.00f, 1.00f);
			cancelButton.A(TextRenderer.HorizontalAlign.Centre);
			cancelButton.C("Popup_Cancel");
			cancelButton.at();
		} else {
			allCreated = false;
		}

		if (!allCreated) {
			Log2.LogStep("Could not add button(s) to window");
			return false;
		}

		return true;
	}


	/// <summary>
	/// Same steps with phone landscape options. The vertical value is 380 + 45 = 425, beside an
	/// offset of 55.
	/// </summary>
	public Window CreatePhoneLandscapeWindow(WindowWorkspace c) {

		loginWindow = null;

		Window.WindowOptions param = new Window.WindowOptions() {

			BWn = Window.WindowAnchor2.Standard,
			BWO = 0, BWo = 55,		// X and Y
			BWP = 640, BWp = 380 + 45,
			BWQ = Window.WindowAnchor.Previous,
			BWq = true,
			BWR = false,
			BWr = true,
			BWs = "MWIN_TEXBUT_DEFAULT",
			BWT = "MWIN_TEXBUT_DEFAULT",
			BWt = "Main",
			BWS = "Sign in to your Network Account",
			BWv = "MWIN_TEXBUT_DEFAULT",
			BWV = "Back",
			BWW = null,
			BWX = "Users_SignIn",
			BWY = null,
			BWx = "Common_ButtonGoBack",
			BWw = null
		};

		c.SetLayout(DisplayProfile.Layout.PhoneLandscape);
		loginWindow = c.AddWindow("MainWin", param);
		if (loginWindow == null) {
			Log2.LogStep("Could not add window");
			return null;
		}

		loginWindow.A(1, 1, 1, 0.8F);
		loginWindow.A(1, 1);
		loginWindow.A(TextRenderer.HorizontalAlign.Centre);
		loginWindow.B(0, 0);

		// Add buttons
		if (!BuildPhoneLandscapeControls(loginWindow)) {
			Log2.LogStep("Could not add buttons to window");
		}

		if (displayProfile.ScreenMetrics.IsDesktop) {
			loginWindow.A(true, false);
		}

		// Attach window to this controller
		loginWindow.A((Control)this);

		return loginWindow;
	}


	/// <summary>
	/// Same reset and failure rules as the other Build methods. The rows are 65 high at y 45 and
	/// 120.
	/// </summary>
	public bool BuildPhoneLandscapeControls(Window win) {

		titlePic = null;
		loginBackground = null;
		nameOrEmailLabel = null;
		nameOrEmailField = null;
		passwordLabel = null;
		passwordField = null;
		loginButton = null;
		forgotButton = null;
		cancelButton = null;

		if (win == null) {
			Log2.LogStep("No window");
			return false;
		}

		bool allCreated = true;

		titlePic = win.Bm().A("TitlePic",
			Button.ButtonKind.Word,
			"Back2",
			"",
			190,
			30, 
			300, 
			90);
		if (titlePic != null) {
			titlePic.a("Main");
			titlePic.B(1, 1, 1, 1.0f);
			titlePic.b(1.00f, 1.00f);
			titlePic.A(TextRenderer.HorizontalAlign.Centre);
		} else {
			allCreated = false;
		}

		loginBackground = win.Bm().C("LoginBg",
			"MWIN_TEXBUT_NONE",
			"Your info",
			15,
			15, 
			120,
			75);
		if (loginBackground != null) {
			loginBackground.a("Main");
			loginBackground.B(1, 1, 1, 0.8F);
			loginBackground.b(1.00f, 1.00f);
			loginBackground.A(TextRenderer.HorizontalAlign.None);
			loginBackground.at();
		} else {
			allCreated = false;
		}

		nameOrEmailLabel = win.Bm().A("NameOrEmailText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Username or Email:",
			15,
			45,
			215,
			65);
		if (nameOrEmailLabel != null) {
			nameOrEmailLabel.a("Main");
			nameOrEmailLabel.B(1, 1, 1, 0.8F);
			nameOrEmailLabel.b(1.00f, 1.00f);
			nameOrEmailLabel.A(TextRenderer.HorizontalAlign.Right);
			nameOrEmailLabel.C("AccLogin_NameOrEmail");
		} else {
			allCreated = false;
		}

		// The label spans x 15 to 230 and the field spans x 240 to 610.
		nameOrEmailField = win.Bm().A("NameOrEmail",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			240,
			45,
			370,
			65);
		if (nameOrEmailField != null) {
			nameOrEmailField.a("Main");
			nameOrEmailField.B(1, 1, 1, 0.8F);
			nameOrEmailField.b(1.00f, 1.00f);
			nameOrEmailField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		passwordLabel = win.Bm().A("PasswordText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Password:",
			15,
			120,
			215,
			65);
		if (passwordLabel != null) {
			passwordLabel.a("Main");
			passwordLabel.B(1, 1, 1, 0.8F);
			passwordLabel.b(1.00f, 1.00f);
			passwordLabel.A(TextRenderer.HorizontalAlign.Right);
			passwordLabel.C("AccLogin_Password");
		} else {
			allCreated = false;
		}

		// The password field ends at 240 + 270 = 510. The forgot button uses the remaining space
		// on this row, x 525 to 605.
		passwordField = win.Bm().A("Password",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			240,
			120,
			270,
			65);
		if (passwordField != null) {
			passwordField.a("Main");
			passwordField.B(1, 1, 1, 0.8F);
			passwordField.b(1.00f, 1.00f);
			passwordField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		// The width is 325 - 210 = 115. With x 262.5 the button spans 262.5 to 377.5, centred on
		// 320 of the 640-wide window.
		loginButton = win.Bm().A("Login",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Sign In",
			262.5F,
			255,
			325 - 210,
			65);
		if (loginButton != null) {
			loginButton.a("Main");
			loginButton.B(1, 1, 1, 0.8F);
			loginButton.b(1.00f, 1.00f);
			loginButton.A(TextRenderer.HorizontalAlign.Centre);
			loginButton.C("Users_SignIn");
		} else {
			allCreated = false;
		}

		forgotButton = win.Bm().A("Forgot",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Forgot?",
			525,
			120,
			80,
			65);
		if (forgotButton != null) {
			forgotButton.a("Main");
			forgotButton.B(1, 1, 1, 0.7F);
			forgotButton.b(0.75f, 0.9f);
			forgotButton.A(TextRenderer.HorizontalAlign.Centre);
		} else {
			allCreated = false;
		}

		// Cancel sits at y 380 and ends at 400, inside the 425 window value set in
		// CreatePhoneLandscapeWindow.
		cancelButton = win.Bm().A("Back",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Cancel",
			435,
			380,
			60,
			20);
		if (cancelButton != null) {
			cancelButton.a("Main");
			cancelButton.B(1, 1, 1, 0.8F);
			cancelButton.b(1.00f, 1.00f);
			cancelButton.A(TextRenderer.HorizontalAlign.Centre);
			cancelButton.C("Popup_Cancel");
			cancelButton.at();
		} else {
			allCreated = false;
		}

		if (!allCreated) {
			Log2.LogStep("Could not add button(s) to window");
			return false;
		}

		return true;
	}


	/// <summary>
	/// Same steps with tablet portrait options. The vertical value is 410 + 35 = 445, beside an
	/// offset of 35.
	/// </summary>
	public Window CreateTabletPortraitWindow(WindowWorkspace c) {

		loginWindow = null;

		Window.WindowOptions param = new Window.WindowOptions() {

			BWn = Window.WindowAnchor2.Standard,
			BWO = 0, BWo = 35,		// X and Y
			BWP = 640, BWp = 410 + 35,
			BWQ = Window.WindowAnchor.Previous,
			BWq = true,
			BWR = false,
			BWr = true,
			BWs = "MWIN_TEXBUT_DEFAULT",
			BWT = "MWIN_TEXBUT_NONE",
			BWt = "Main",
			BWS = "Sign in to your TelriLia' Network Account",
			BWv = "MWIN_TEXBUT_DEFAULT",
			BWV = "Back",
			BWW = null,
			BWX = "AccLogin_Title",
			BWY = null,
			BWx = null,
			BWw = null
		};

		c.SetLayout(DisplayProfile.Layout.TabletPortrait);
		loginWindow = c.AddWindow("MainWin", param);
		if (loginWindow == null) {
			Log2.LogStep("Could not add window");
			return null;
		}

		loginWindow.A(1, 1, 1, 0.8F);
		loginWindow.A(1, 1);
		loginWindow.A(TextRenderer.HorizontalAlign.Centre);
		loginWindow.B(0, 0);

		// Add buttons
		if (!BuildTabletPortraitControls(loginWindow)) {
			Log2.LogStep("Could not add buttons to window");
		}

		if (displayProfile.ScreenMetrics.IsDesktop) {
			loginWindow.A(true, false);
		}

		// Attach window to this controller
		loginWindow.A((Control)this);

		return loginWindow;
	}


	/// <summary>
	/// Same reset and failure rules as the other Build methods, with 30-high rows inside a centred
	/// panel.
	/// </summary>
	public bool BuildTabletPortraitControls(Window win) {

		titlePic = null;
		loginBackground = null;
		nameOrEmailLabel = null;
		nameOrEmailField = null;
		passwordLabel = null;
		passwordField = null;
		loginButton = null;
		forgotButton = null;
		cancelButton = null;

		if (win == null) {
			Log2.LogStep("No window");
			return false;
		}

		bool allCreated = true;

		titlePic = win.Bm().A("TitlePic",
			Button.ButtonKind.Word,
			"Back2",
			"",
			190,
			30, 
			300, 
			90);
		if (titlePic != null) {
			titlePic.a("Main");
			titlePic.B(1, 1, 1, 1.0f);
			titlePic.b(1.00f, 1.00f);
			titlePic.A(TextRenderer.HorizontalAlign.Centre);
		} else {
			allCreated = false;
		}

		// The panel spans x 70 to 570, symmetric about 320. Its y range 135 to 310 encloses both
		// rows and the sign-in button, which ends at 297.5.
		loginBackground = win.Bm().C("LoginBg",
			"MWIN_TEXBUT_NONE",
			"Your info",
			70,
			135, 
			500,
			175);
		if (loginBackground != null) {
			loginBackground.a("Main");
			loginBackground.B(1, 1, 1, 0.8F);
			loginBackground.b(1.00f, 1.00f);
			loginBackground.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		// The label spans x 90 to 295 and the field spans x 295 to 540. The password label below
		// also ends at 295, so both labels share one right edge.
		nameOrEmailLabel = win.Bm().A("NameOrEmailText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Username or Email:",
			90,
			175,
			205,
			30);
		if (nameOrEmailLabel != null) {
			nameOrEmailLabel.E(true);
			nameOrEmailLabel.a("Main");
			nameOrEmailLabel.B(1, 1, 1, 0.8F);
			nameOrEmailLabel.b(1.00f, 1.00f);
			nameOrEmailLabel.A(TextRenderer.HorizontalAlign.Right);
			nameOrEmailLabel.C("AccLogin_NameOrEmail");
		} else {
			allCreated = false;
		}

		nameOrEmailField = win.Bm().A("NameOrEmail",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			295,
			175,
			245,
			30);
		if (nameOrEmailField != null) {
			nameOrEmailField.E(true);
			nameOrEmailField.a("Main");
			nameOrEmailField.B(1, 1, 1, 0.8F);
			nameOrEmailField.b(1.00f, 1.00f);
			nameOrEmailField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		passwordLabel = win.Bm().A("PasswordText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Password:",
			175,
			215,
			120,
			30);
		if (passwordLabel != null) {
			passwordLabel.E(true);
			passwordLabel.a("Main");
			passwordLabel.B(1, 1, 1, 0.8F);
			passwordLabel.b(1.00f, 1.00f);
			passwordLabel.A(TextRenderer.HorizontalAlign.Right);
			passwordLabel.C("AccLogin_Password");
		} else {
			allCreated = false;
		}

		passwordField = win.Bm().A("Password",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			295,
			215,
			160,
			30);
		if (passwordField != null) {
			passwordField.E(true);
			passwordField.a("Main");
			passwordField.B(1, 1, 1, 0.8F);
			passwordField.b(1.00f, 1.00f);
			passwordField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		// The button spans x 255 to 385, centred on 320. y is 270 - 2.5 = 267.5.
		loginButton = win.Bm().A("Login",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Sign In",
			255,
			270 - 2.5F,
			130,
			30);
		if (loginButton != null) {
			loginButton.E(true);
			loginButton.a("Main");
			loginButton.B(1, 1, 1, 0.8F);
			loginButton.b(1.00f, 1.00f);
			loginButton.A(TextRenderer.HorizontalAlign.Centre);
			loginButton.C("Users_SignIn");
		} else {
			allCreated = false;
		}

		// Placed at y 217.5 beside the password field, which ends at 455. Its right edge 465 + 75
		// = 540 matches the name field.
		forgotButton = win.Bm().A("Forgot",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Forgot?",
			465,
			220 - 2.5F,
			75,
			25);
		if (forgotButton != null) {
			forgotButton.a("Main");
			forgotButton.B(1, 1, 1, 0.7F);
			forgotButton.b(0.75f, 0.9f);
			forgotButton.A(TextRenderer.HorizontalAlign.Centre);
		} else {
			allCreated = false;
		}

		cancelButton = win.Bm().A("Back",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Cancel",
			435,
			380,
			60,
			20);
		if (cancelButton != null) {
			cancelButton.a("Main");
			cancelButton.B(1, 1, 1, 0.8F);
			cancelButton.b(1.00f, 1.00f);
			cancelButton.A(TextRenderer.HorizontalAlign.Centre);
			cancelButton.C("Popup_Cancel");
			cancelButton.at();
		} else {
			allCreated = false;
		}

		if (!allCreated) {
			Log2.LogStep("Could not add button(s) to window");
			return false;
		}

		return true;
	}


	/// <summary>
	/// Same steps with tablet landscape options. The vertical value is 400 + 40 = 440, beside an
	/// offset of 40.
	/// </summary>
	public Window CreateTabletLandscapeWindow(WindowWorkspace c) {

		loginWindow = null;

		Window.WindowOptions param = new Window.WindowOptions() {

			BWn = Window.WindowAnchor2.Standard,
			BWO = 0, BWo = 40,		// X and Y
			BWP = 640, BWp = 400 + 40,
			BWQ = Window.WindowAnchor.Previous,
			BWq = true,
			BWR = false,
			BWr = true,
			BWs = "MWIN_TEXBUT_DEFAULT",
			BWT = "MWIN_TEXBUT_NONE",
			BWt = "Main",
			BWS = "Sign in to your TelriLia' Network Account",
			BWv = "MWIN_TEXBUT_DEFAULT",
			BWV = "Back",
			BWW = null,
			BWX = "AccLogin_Title",
			BWY = null,
			BWx = null,
			BWw = null
		};

		c.SetLayout(DisplayProfile.Layout.TabletLandscape);
		loginWindow = c.AddWindow("MainWin", param);
		if (loginWindow == null) {
			Log2.LogStep("Could not add window");
			return null;
		}

		loginWindow.A(1, 1, 1, 0.8F);
		loginWindow.A(1, 1);
		loginWindow.A(TextRenderer.HorizontalAlign.Centre);
		loginWindow.B(0, 0);

		// Add buttons
		if (!BuildTabletLandscapeControls(loginWindow)) {
			Log2.LogStep("Could not add buttons to window");
		}

		if (displayProfile.ScreenMetrics.IsDesktop) {
			loginWindow.A(true, false);
		}

		// Attach window to this controller
		loginWindow.A((Control)this);

		return loginWindow;
	}


	/// <summary>
	/// Same reset and failure rules as the other Build methods, with 35-high rows.
	/// </summary>
	public bool BuildTabletLandscapeControls(Window win) {

		titlePic = null;
		loginBackground = null;
		nameOrEmailLabel = null;
		nameOrEmailField = null;
		passwordLabel = null;
		passwordField = null;
		loginButton = null;
		forgotButton = null;
		cancelButton = null;

		if (win == null) {
			Log2.LogStep("No window");
			return false;
		}

		bool allCreated = true;

		titlePic = win.Bm().A("TitlePic",
			Button.ButtonKind.Word,
			"Back2",
			"",
			190,
			30, 
			300, 
			90);
		if (titlePic != null) {
			titlePic.a("Main");
			titlePic.B(1, 1, 1, 1.0f);
			titlePic.b(1.00f, 1.00f);
			titlePic.A(TextRenderer.HorizontalAlign.Centre);
		} else {
			allCreated = false;
		}

		// The panel spans x 97.5 to 542.5, centred on 320, and y 120 to 320.
		loginBackground = win.Bm().C("LoginBg",
			"MWIN_TEXBUT_NONE",
			"Your info",
			97.5F,
			120, 
			445,
			200);
		if (loginBackground != null) {
			loginBackground.a("Main");
			loginBackground.B(1, 1, 1, 0.8F);
			loginBackground.b(1.00f, 1.00f);
			loginBackground.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		// The label spans x 100 to 280 and the field spans x 285 to 525. The password label runs
		// from 160 to 280, giving both labels the same right edge.
		nameOrEmailLabel = win.Bm().A("NameOrEmailText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Username or Email:",
			100,
			170,
			180,
			35);
		if (nameOrEmailLabel != null) {
			nameOrEmailLabel.E(true);
			nameOrEmailLabel.a("Main");
			nameOrEmailLabel.B(1, 1, 1, 0.8F);
			nameOrEmailLabel.b(1.00f, 1.00f);
			nameOrEmailLabel.A(TextRenderer.HorizontalAlign.Right);
			nameOrEmailLabel.C("AccLogin_NameOrEmail");
		} else {
			allCreated = false;
		}

		nameOrEmailField = win.Bm().A("NameOrEmail",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			285,
			170,
			240,
			35);
		if (nameOrEmailField != null) {
			nameOrEmailField.E(true);
			nameOrEmailField.a("Main");
			nameOrEmailField.B(1, 1, 1, 0.8F);
			nameOrEmailField.b(1.00f, 1.00f);
			nameOrEmailField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		passwordLabel = win.Bm().A("PasswordText",
			Button.ButtonKind.Space,
			"MWIN_TEXBUT_NONE",
			"Password:",
			160,
			215,
			120,
			35);
		if (passwordLabel != null) {
			passwordLabel.E(true);
			passwordLabel.a("Main");
			passwordLabel.B(1, 1, 1, 0.8F);
			passwordLabel.b(1.00f, 1.00f);
			passwordLabel.A(TextRenderer.HorizontalAlign.Right);
			passwordLabel.C("AccLogin_Password");
		} else {
			allCreated = false;
		}

		passwordField = win.Bm().A("Password",
			Button.ButtonKind.Comma,
			"MWIN_TEXBUT_DEFAULT",
			"",
			285,
			215,
			165,
			35);
		if (passwordField != null) {
			passwordField.E(true);
			passwordField.a("Main");
			passwordField.B(1, 1, 1, 0.8F);
			passwordField.b(1.00f, 1.00f);
			passwordField.A(TextRenderer.HorizontalAlign.None);
		} else {
			allCreated = false;
		}

		// The width is 270 - 170 = 100, so the button spans x 270 to 370, centred on 320.
		loginButton = win.Bm().A("Login",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Sign In",
			270,
			270,
			270 - 170,
			35);
		if (loginButton != null) {
			loginButton.E(true);
			loginButton.a("Main");
			loginButton.B(1, 1, 1, 0.8F);
			loginButton.b(1.00f, 1.00f);
			loginButton.A(TextRenderer.HorizontalAlign.Centre);
			loginButton.C("Users_SignIn");
		} else {
			allCreated = false;
		}

		// x = 640 - 180 = 460 and y = 230 - 11 = 219. The button spans x 460 to 520, to the right
		// of the password field, which ends at 450.
		forgotButton = win.Bm().A("Forgot",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Forgot?",
			640 - 180,
			230 - 11,
			60,
			30);
		if (forgotButton != null) {
			forgotButton.d(true);
			forgotButton.a("Main");
			forgotButton.B(1, 1, 1, 0.7F);
			forgotButton.b(0.75f, 0.9f);
			forgotButton.A(TextRenderer.HorizontalAlign.Centre);
		} else {
			allCreated = false;
		}

		// Same position and size as the cancel button in the phone landscape and tablet portrait
		// layouts: x 435, y 380, 60 by 20.
		cancelButton = win.Bm().A("Back",
			Button.ButtonKind.Word,
			"MWIN_TEXBUT_DEFAULT",
			"Cancel",
			435,
			380,
			60,
			20);
		if (cancelButton != null) {
			cancelButton.a("Main");
			cancelButton.B(1, 1, 1, 0.8F);
			cancelButton.b(1.00f, 1.00f);
			cancelButton.A(TextRenderer.HorizontalAlign.Centre);
			cancelButton.C("Popup_Cancel");
			cancelButton.at();
		} else {
			allCreated = false;
		}

		if (!allCreated) {
			Log2.LogStep("Could not add button(s) to window");
			return false;
		}

		return true;
	}


	/// <summary>
	/// Clears all eleven window and control fields but leaves displayProfile as it is. The
	/// constructors therefore clear displayProfile themselves before calling this.
	/// </summary>
	public override void OnLoad() {

		loginCollection = null;
		loginWindow = null;
		titlePic = null;
		loginBackground = null;
		nameOrEmailLabel = null;
		nameOrEmailField = null;
		passwordLabel = null;
		passwordField = null;
		loginButton = null;
		forgotButton = null;
		cancelButton = null;
	}



	/// <summary>
	/// Set by BindContext from the host's window. It is read when a window is created, to check
	/// ScreenMetrics.IsDesktop.
	/// </summary>
	public DisplayProfile displayProfile;
	/// <summary>
	/// Set only when BuildLoginCollection succeeds, and cleared at the start of every call to it.
	/// </summary>
	public WindowWorkspace loginCollection;
	/// <summary>
	/// The window from the most recent Create*Window call. It is null when that call's AddWindow
	/// failed.
	/// </summary>
	public Window loginWindow;
	/// <summary>
	/// This and the control fields below hold the controls from the most recent Build*Controls or
	/// ApplyLayout call. A rebuild replaces all nine references, and any control that failed is
	/// null.
	/// </summary>
	public Button titlePic;
	/// <summary>
	/// Unlike the other controls, the login panel is a PushButton created through Bm().C rather
	/// than Bm().A.
	/// </summary>
	public PushButton loginBackground;
	public Button nameOrEmailLabel;
	public Button nameOrEmailField;
	public Button passwordLabel;
	public Button passwordField;
	public Button loginButton;
	public Button forgotButton;
	public Button cancelButton;

}	// eoc



}	// eons
