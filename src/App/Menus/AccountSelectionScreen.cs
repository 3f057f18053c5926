/*
 * Builds and holds an account choice screen: one window with a title image and seven buttons, for
 * creating an account, signing in, signing in with Facebook, Google or Apple, creating an offline
 * account and going back. OnHostReady, or a direct CreateCollection call, adds a workspace named
 * "AccNewSel", reads the manager's layout from b() and passes the workspace to one Add*Window
 * builder. That builder creates "MainWin" and fills it through its matching Add*Buttons method,
 * while ApplyLayout reruns only the button step on a window that already exists. Builders write
 * the shared public fields and need Display set first by binding a host. The input callbacks are
 * empty, and OnCommand leaves every command unhandled.
 */
using Utilities;


namespace App.Menus
{
public class AccountSelectionScreen : global::App.Widgets.Control
{


/// <summary>
/// Null until a host whose GetWindow() returns a window has been bound. Every Add*Window builder
/// reads Display.ScreenMetrics, so it must be set before CreateCollection or OnHostReady runs.
/// </summary>
public DisplayProfile Display;
/// <summary>
/// Set only at the end of a successful CreateCollection. It is cleared at the start of each call,
/// so after a failed call it is null rather than an older workspace.
/// </summary>
public global::App.Widgets.WindowWorkspace Group;
/// <summary>
/// Each Add*Window builder resets this to null before AddWindow, so it stays null when AddWindow
/// fails.
/// </summary>
public global::App.Widgets.Window MainWindow;
/// <summary>
/// This and the seven button fields below are nulled at the start of every Add*Buttons call.
/// Afterwards a field is null exactly when its widget could not be created, and never holds a
/// widget from an earlier build.
/// </summary>
public global::App.Widgets.Button TitleImage;
public global::App.Widgets.Button CreateButton;
public global::App.Widgets.Button LoginButton;
public global::App.Widgets.Button FacebookButton;
public global::App.Widgets.Button GoogleButton;
public global::App.Widgets.Button AppleButton;
public global::App.Widgets.Button LocalButton;
public global::App.Widgets.Button BackButton;



/// <summary>
/// The order matters. OnLoad clears the widget fields, and only then does BindContext set window
/// and Display. Display stays null when host is null, and every window builder reads Display.ScreenMetrics.IsDesktop,
/// so a host must be bound before any window is built.
/// </summary>
public AccountSelectionScreen(global::App.Widgets.WindowManager manager, global::App.Widgets.ScreenHost host) : base(manager, host)
{
	// Display is cleared by hand because OnLoad leaves it untouched.
	Display = null;
	OnLoad();
	if (host != null) BindContext(host);
	// Repeats what BindContext already set when a host was given. When host is null it reads the
	// window field, which BindContext did not set in this call.
	if (window != null) Display = window.Profile;
}


/// <summary>
/// Same sequence as the constructor above. The only difference is that no WindowManager is passed
/// to the base constructor.
/// </summary>
public AccountSelectionScreen(global::App.Widgets.ScreenHost host) : base(host)
{
	Display = null;
	OnLoad();
	if (host != null) BindContext(host);
	if (window != null) Display = window.Profile;
}


/// <summary>
/// Clears Group, MainWindow and all eight widget fields, but not Display. Both constructors call
/// this before binding, so binding cannot be undone by it.
/// </summary>
public override void OnLoad() 
{
	Group = null;
	MainWindow = null;
	TitleImage = null;
	CreateButton = null;
	LoginButton = null;
	FacebookButton = null;
	GoogleButton = null;
	AppleButton = null;
	LocalButton = null;
	BackButton = null;
}


public void BindContext(global::App.Widgets.ScreenHost host) 
{
	// Only a logged check: host is still dereferenced below, so a null host must be filtered out
	// by the caller, as both constructors do.
	global::Utilities.Log2.LogCondition(host != null && host.GetWindow() != null, "");
	base.BindContext(host);
	window = host.GetWindow();
	// A host without a window leaves Display null. Any builder called afterwards would then fail
	// at Display.ScreenMetrics.
	Display = window != null ? window.Profile : null;
}


/// <summary>
/// Binds first so that window and Display are current before the screen hands itself to host.A. The
/// bool returned is host.A's result, unchanged.
/// </summary>
public bool OpenSession(global::App.Widgets.ScreenHost host, global::App.Core.ScreenId screen) 
{
	// A logged check only; BindContext and host.A both dereference host, so it must not be null.
	global::Utilities.Log2.LogCondition(host != null, "");
	BindContext(host);
	return host.A(screen, this);
}


public override void OnData(object data) 
{
}


public override void OnRedraw()
{
}


public override void OnEvent(global::App.Widgets.InputEvent evt)
{
}


/// <summary>
/// Returns false for every button and snapshot, so this screen handles no command itself. The
/// strings its buttons pass to C are left for other code to act on.
/// </summary>
public override bool OnCommand(global::App.Widgets.Button button, global::App.Widgets.Button.ButtonSnapshot snapshot) 
{
	return false;
}



/// <summary>
/// Passes manager.N() as the collection manager, and CreateCollection falls back to manager.N()
/// again if that is null. The result is false only for a null manager or when no workspace was
/// created. It is true even if the window or its buttons failed, since those failures are only
/// logged.
/// </summary>
public override bool OnHostReady(global::App.Widgets.WindowManager manager) 
{
	if (manager == null) { global::Utilities.Log2.LogStep("No mwin"); return false; }
	if (CreateCollection(manager, manager.N()) == null) return false;
	return true;
}


public global::App.Widgets.WindowWorkspace CreateCollection(global::App.Widgets.WindowManager manager, global::App.Widgets.PopupCollectionManager collections) 
{
	// Cleared before any early return, so each null result leaves Group null.
	Group = null;
	if (manager == null) { global::Utilities.Log2.LogStep("No mwin"); return null; }
	global::App.Widgets.PopupCollectionManager target;
	// A caller-supplied collection manager wins; only a null one falls back to manager.N(), and a
	// null from that ends the call with null.
	if (collections != null) target = collections; else
	{ 
		target = manager.N();
		if (target == null) { global::Utilities.Log2.LogStep("Could not get default desktop"); return null; }
	}
	
	global::App.Widgets.WindowWorkspace workspace = target.AddCollection("AccNewSel");
	if (workspace != null) 
	{
		bool done = false;
		// The workspace first takes the manager's layout, but each builder then calls SetLayout
		// again with its own value. For Portrait, for example, the workspace ends up set to
		// Desktop by AddDesktopWindow.
		workspace.SetLayout(manager.b());
		// manager.b() is called afresh for each comparison. Portrait is served by the desktop
		// builder, not by a portrait one.
		if (manager.b() == DisplayProfile.Layout.Portrait) {
			AddDesktopWindow(workspace);
			done = true;
		}
		if (manager.b() == DisplayProfile.Layout.PhonePortrait) {
			AddPhonePortraitWindow(workspace);
			done = true;
		}
		if (manager.b() == DisplayProfile.Layout.PhoneLandscape) {
			AddPhoneLandscapeWindow(workspace);
			done = true;
		}
		if (manager.b() == DisplayProfile.Layout.TabletPortrait) {
			AddTabletPortraitWindow(workspace);
			done = true;
		}
		if (manager.b() == DisplayProfile.Layout.TabletLandscape) {
			AddTabletLandscapeWindow(workspace);
			done = true;
		}
		
		if (!done && manager.b() == DisplayProfile.Layout.TabletPortrait) {
			AddPhonePortraitWindow(workspace);
			done = true;
		}
		if (!done && manager.b() == DisplayProfile.Layout.TabletLandscape) {
			AddPhoneLandscapeWindow(workspace);
			done = true;
		}
		// Any layout not matched above, such as Desktop, gets the desktop window.
		if (!done) {
			AddDesktopWindow(workspace);
			done = true;
		}
	} else	{
		global::Utilities.Log2.LogStep("Could not create collection 'AccNewSel'");
		return null;
	}
	// The builder's returned window is ignored. Group is set and the workspace returned even when
	// AddWindow or the buttons failed, and only the logs show that.
	Group = workspace;
	return workspace;
}


/// <summary>
/// Uses the same layout-to-builder mapping as CreateCollection, but only recreates the widgets on
/// an existing window. It makes no window and calls no SetLayout. The last branch always sets done,
/// so any non-null target yields true whatever the Add*Buttons call returned.
/// </summary>
public bool ApplyLayout(DisplayProfile.Layout layout, global::App.Widgets.Window target) 
{
	if (target == null) { global::Utilities.Log2.LogNoteF(null); return false; }
	bool done = false;
	if (layout == DisplayProfile.Layout.Portrait) { AddDesktopButtons(target); done = true; }
	if (layout == DisplayProfile.Layout.PhonePortrait) { AddPhonePortraitButtons(target); done = true; }
	if (layout == DisplayProfile.Layout.PhoneLandscape) { AddPhoneLandscapeButtons(target); done = true; }
	if (layout == DisplayProfile.Layout.TabletPortrait) { AddTabletPortraitButtons(target); done = true; }
	if (layout == DisplayProfile.Layout.TabletLandscape) { AddTabletLandscapeButtons(target); done = true; }
	if (!done && layout == DisplayProfile.Layout.TabletPortrait) { AddPhonePortraitButtons(target); done = true; }
	if (!done && layout == DisplayProfile.Layout.TabletLandscape) { AddPhoneLandscapeButtons(target); done = true; }
	if (!done) { AddDesktopButtons(target); done = true; }
	return done;
}


/// <summary>
/// Steps in order: build options, set the workspace layout, add "MainWin", apply four setters, add
/// the buttons, apply the desktop-only setter, then call A(this) last, once the widgets exist. A
/// failed AddWindow returns null before any of the later steps. A failed button build is logged,
/// and the window is still returned.
/// </summary>
public global::App.Widgets.Window AddDesktopWindow(global::App.Widgets.WindowWorkspace workspace) 
{
	MainWindow = null;
	global::App.Widgets.Window.WindowOptions options = new global::App.Widgets.Window.WindowOptions 
	{
		// In every builder BWo plus BWp comes to 480: 0 + 480 here, 50 + 430 for phone portrait,
		// 55 + 425 phone landscape, 35 + 445 tablet portrait, 40 + 440 tablet landscape. BWP is
		// 640 in all five.
		BWn = global::App.Widgets.Window.WindowAnchor2.Standard, BWO = 0f, BWo = 0f, 
		BWP = 640f, BWp = 480f, BWQ = global::App.Widgets.Window.WindowAnchor.BWG, 
		BWq = false, BWR = false, BWr = false, BWs = "MWIN_TEXBUT_NONE", BWv = null, BWw = null,
		BWT = "MWIN_TEXBUT_NONE", BWt = "MWIN_FONT_DEFAULT",
		BWS = null, BWV = null, BWW = null, BWX = null, BWx = null, BWY = null
	};
	workspace.SetLayout(DisplayProfile.Layout.Desktop);
	// workspace is dereferenced without a check, so callers must pass a non-null one;
	// CreateCollection only calls builders after its own null test.
	MainWindow = workspace.AddWindow("MainWin", in options);
	if (MainWindow== null) { global::Utilities.Log2.LogStep("Could not add window"); return null; }
	MainWindow.A(1f, 1f, 1f, 1f);
	MainWindow.A(1f, 1f);
	MainWindow.A(TextRenderer.HorizontalAlign.None);
	MainWindow.B(0f, 0f);
	if (!AddDesktopButtons(MainWindow)) global::Utilities.Log2.LogStep("Could not add buttons to window");
	// Display must be non-null here. This builder passes (true, true) where the other four pass
	// (true, false).
	if (Display.ScreenMetrics.IsDesktop) MainWindow.A(true, true);
	MainWindow.A(this);
	return MainWindow;
}


/// <summary>
/// Builds the eight widgets through target.Bm().A, each with a name, a kind, a style string, a text
/// and four numbers. Every widget then gets a("Main") and the setters B, b and A, and all but the
/// title image get a string for C. A widget that comes back null only clears ok, and the following
/// widgets are still attempted.
/// </summary>
public bool AddDesktopButtons(global::App.Widgets.Window target) 
{
	TitleImage = null;
	CreateButton = null;
	LoginButton = null;
	FacebookButton = null;
	GoogleButton = null;
	AppleButton = null;
	LocalButton = null;
	BackButton = null;
	
	// Returns false with all eight fields already null, so a missing window never leaves stale
	// widgets behind.
	if (target == null) { global::Utilities.Log2.LogStep("No window"); return false; }
	bool ok = true;


	// The title image uses style "Back2" with empty text, and it gets different values for B and b
	// than the buttons. Its first and third numbers give 170 + 300 + 170 = 640, matching BWP.
	TitleImage = target.Bm().A("TitlePic", global::App.Widgets.Button.ButtonKind.Word, "Back2", "", 170f, 10f, 300f, 90f);
	if (TitleImage != null) {
		TitleImage.a("Main");
		TitleImage.B(0f,0f,0f, 0.7f);
		TitleImage.b(0.7f, 1.0f);
		TitleImage.A(TextRenderer.HorizontalAlign.Centre);
	} else ok = false;


	// Create, Login, Facebook, Google and Local use second numbers 170, 220, 270, 320 and 370,
	// stepping by 50. Each uses 220 + 200 + 220 = 640 across.
	CreateButton = target.Bm().A("Create", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create account", 220f, 170f, 200f, 35f);
	if (CreateButton != null) {
		CreateButton.a("Main");
		CreateButton.B(1f, 1f, 1f, 0.8f);
		CreateButton.b(1.0f, 1.0f);
		CreateButton.A(TextRenderer.HorizontalAlign.Centre);
		CreateButton.C("AccNewSel_Create");
	} else ok = false;


	LoginButton = target.Bm().A("Login", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", 220f, 220f, 200f, 35f);
	if (LoginButton != null) {
		LoginButton.a("Main");
		LoginButton.B(1f, 1f, 1f, 0.8f);
		LoginButton.b(1.0f, 1.0f);
		LoginButton.A(TextRenderer.HorizontalAlign.Centre);
		LoginButton.C("Users_SignIn");
	} else ok = false;

	FacebookButton = target.Bm().A("LoginFacebook", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Facebook", 220f, 270f, 200f, 35f);
	if (FacebookButton != null) {
		FacebookButton.a("Main");
		FacebookButton.B(1f, 1f, 1f, 0.8f);
		FacebookButton.b(1.0f, 1.0f);
		FacebookButton.A(TextRenderer.HorizontalAlign.Centre);
		FacebookButton.C("AccNewSel_LoginFacebook");
	} else ok = false;


	GoogleButton = target.Bm().A("LoginGoogle", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Google", 220f, 320f, 200f, 35f);
	if (GoogleButton != null) {
		GoogleButton.a("Main");
		GoogleButton.B(1f, 1f, 1f, 0.8f);
		GoogleButton.b(1.0f, 1.0f);
		GoogleButton.A(TextRenderer.HorizontalAlign.Centre);
		GoogleButton.C("AccNewSel_LoginGoogle");
	} else ok = false;


	AppleButton = target.Bm().A("LoginApple", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Apple", 290f, 290f, 200f, 35f);
	if (AppleButton != null) {
		AppleButton.a("Main");
		AppleButton.B(1f, 1f, 1f, 0.8f);
		AppleButton.b(1.0f, 1.0f);
		AppleButton.A(TextRenderer.HorizontalAlign.Centre);
		AppleButton.C("AccNewSel_LoginApple");
	} else ok = false;


	LocalButton = target.Bm().A("CreateLocal", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create offline account", 220f, 370f, 200f, 35f);
	if (LocalButton != null) {
		LocalButton.a("Main");
		LocalButton.B(1f, 1f, 1f, 0.8f);
		LocalButton.b(1.0f, 1.0f);
		LocalButton.A(TextRenderer.HorizontalAlign.Centre);
		LocalButton.C("AccNewSel_CreateLocal");
	} else ok = false;


	// Back is given 535 and 90, so 535 + 90 = 625, leaving 15 to the 640 edge. Phone portrait
	// reuses exactly these four numbers.
	BackButton = target.Bm().A("Back", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535f, 430f, 90f, 35f);
	if (BackButton != null) {
		BackButton.a("Main");
		BackButton.B(1f, 1f, 1f, 0.8f);
		BackButton.b(1.0f, 1.0f);
		BackButton.A(TextRenderer.HorizontalAlign.Centre);
		BackButton.C("Common_ButtonGoBack");
	} else ok = false;


	// One log line covers any number of failed widgets, and the method returns false. The widgets
	// that were created stay in their fields.
	if (!ok) { global::Utilities.Log2.LogStep("Could not add button(s) to window"); return false; }
	return true;
}


/// <summary>
/// Differs from the desktop builder in its options (BWo 50, BWp 430, BWq and BWr true, and text
/// plus id strings for BWS/BWX and BWV/BWx). It also uses other setter values and passes false as
/// the second argument on desktop screens. BWx holds the same "Common_ButtonGoBack" string that
/// BackButton passes to C.
/// </summary>
public global::App.Widgets.Window AddPhonePortraitWindow(global::App.Widgets.WindowWorkspace workspace) 
{
	MainWindow = null;
	global::App.Widgets.Window.WindowOptions options = new global::App.Widgets.Window.WindowOptions 
	{
		BWn = global::App.Widgets.Window.WindowAnchor2.Standard, BWO = 0f, BWo = 50f, 
		BWP = 640f, BWp = 430f, BWQ = global::App.Widgets.Window.WindowAnchor.BWG, 
		BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null,
		BWT = "MWIN_TEXBUT_DEFAULT", BWt = "Main",
		BWS = "Setup Player", BWV = "Back", BWW = null, BWX = "Users_SetupPlayer", BWx = "Common_ButtonGoBack", BWY = null
	};
	workspace.SetLayout(DisplayProfile.Layout.PhonePortrait);
	MainWindow = workspace.AddWindow("MainWin", in options);
	if (MainWindow== null) { global::Utilities.Log2.LogStep("Could not add window"); return null; }
	MainWindow.A(1f, 1f, 1f, 0.8f);
	MainWindow.A(1f, 1f);
	MainWindow.A(TextRenderer.HorizontalAlign.Centre);
	MainWindow.B(0f, 0f);
	if (!AddPhonePortraitButtons(MainWindow)) global::Utilities.Log2.LogStep("Could not add buttons to window");
	if (Display.ScreenMetrics.IsDesktop) MainWindow.A(true, false);
	MainWindow.A(this);
	return MainWindow;
}


/// <summary>
/// Same widget set and order as the desktop version. The five column buttons additionally get
/// E(true), while the title image and Back do not.
/// </summary>
public bool AddPhonePortraitButtons(global::App.Widgets.Window target) 
{
	TitleImage = null;
	CreateButton = null;
	LoginButton = null;
	FacebookButton = null;
	GoogleButton = null;
	AppleButton = null;
	LocalButton = null;
	BackButton = null;
	
	if (target == null) { global::Utilities.Log2.LogStep("No window"); return false; }
	bool ok = true;


	// The title spans 15 + 610 + 15 = 640, wider than the desktop title.
	TitleImage = target.Bm().A("TitlePic", global::App.Widgets.Button.ButtonKind.Word, "Back2", "", 15f, 10f, 610f, 90f);
	if (TitleImage != null) {
		TitleImage.a("Main");
		TitleImage.B(0f,0f,0f, 0.7f);
		TitleImage.b(0.7f, 1.0f);
		TitleImage.A(TextRenderer.HorizontalAlign.Centre);
	} else ok = false;


	// The column uses second numbers 120, 180, 240, 300 and 360, stepping by 60, and 50 + 540 + 50
	// = 640 across.
	CreateButton = target.Bm().A("Create", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create account", 50f, 120f, 540f, 45f);
	if (CreateButton != null) {
		CreateButton.E(true);
		CreateButton.a("Main");
		CreateButton.B(1f, 1f, 1f, 0.8f);
		CreateButton.b(1.0f, 1.0f);
		CreateButton.A(TextRenderer.HorizontalAlign.Centre);
		CreateButton.C("AccNewSel_Create");
	} else ok = false;


	LoginButton = target.Bm().A("Login", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", 50f, 180f, 540f, 45f);
	if (LoginButton != null) {
		LoginButton.E(true);
		LoginButton.a("Main");
		LoginButton.B(1f, 1f, 1f, 0.8f);
		LoginButton.b(1.0f, 1.0f);
		LoginButton.A(TextRenderer.HorizontalAlign.Centre);
		LoginButton.C("Users_SignIn");
	} else ok = false;

	FacebookButton = target.Bm().A("LoginFacebook", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Facebook", 50f, 240f, 540f, 45f);
	if (FacebookButton != null) {
		FacebookButton.E(true);
		FacebookButton.a("Main");
		FacebookButton.B(1f, 1f, 1f, 0.8f);
		FacebookButton.b(1.0f, 1.0f);
		FacebookButton.A(TextRenderer.HorizontalAlign.Centre);
		FacebookButton.C("AccNewSel_LoginFacebook");
	} else ok = false;


	GoogleButton = target.Bm().A("LoginGoogle", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Google", 50f, 300f, 540f, 45f);
	if (GoogleButton != null) {
		GoogleButton.E(true);
		GoogleButton.a("Main");
		GoogleButton.B(1f, 1f, 1f, 0.8f);
		GoogleButton.b(1.0f, 1.0f);
		GoogleButton.A(TextRenderer.HorizontalAlign.Centre);
		GoogleButton.C("AccNewSel_LoginGoogle");
	} else ok = false;


	AppleButton = target.Bm().A("LoginApple", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Apple", 65f, 265f, 540f, 45f);
	if (AppleButton != null) {
		AppleButton.E(true);
		AppleButton.a("Main");
		AppleButton.B(1f, 1f, 1f, 0.8f);
		AppleButton.b(1.0f, 1.0f);
		AppleButton.A(TextRenderer.HorizontalAlign.Centre);
		AppleButton.C("AccNewSel_LoginApple");
	} else ok = false;


	LocalButton = target.Bm().A("CreateLocal", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create offline account", 50f, 360f, 540f, 45f);
	if (LocalButton != null) {
		LocalButton.E(true);
		LocalButton.a("Main");
		LocalButton.B(1f, 1f, 1f, 0.8f);
		LocalButton.b(1.0f, 1.0f);
		LocalButton.A(TextRenderer.HorizontalAlign.Centre);
		LocalButton.C("AccNewSel_CreateLocal");
	} else ok = false;


	BackButton = target.Bm().A("Back", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535f, 430f, 90f, 35f);
	if (BackButton != null) {
		BackButton.a("Main");
		BackButton.B(1f, 1f, 1f, 0.8f);
		BackButton.b(1.0f, 1.0f);
		BackButton.A(TextRenderer.HorizontalAlign.Centre);
		BackButton.C("Common_ButtonGoBack");
	} else ok = false;


	if (!ok) { global::Utilities.Log2.LogStep("Could not add button(s) to window"); return false; }
	return true;
}


/// <summary>
/// Options match phone portrait except BWo 55 and BWp 425, which still add up to 480. It is filled
/// by AddPhoneLandscapeButtons.
/// </summary>
public global::App.Widgets.Window AddPhoneLandscapeWindow(global::App.Widgets.WindowWorkspace workspace) 
{
	MainWindow = null;
	global::App.Widgets.Window.WindowOptions options = new global::App.Widgets.Window.WindowOptions 
	{
		BWn = global::App.Widgets.Window.WindowAnchor2.Standard, BWO = 0f, BWo = 55f, 
		BWP = 640f, BWp = 425f, BWQ = global::App.Widgets.Window.WindowAnchor.BWG, 
		BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null,
		BWT = "MWIN_TEXBUT_DEFAULT", BWt = "Main",
		BWS = "Setup Player", BWV = "Back", BWW = null, BWX = "Users_SetupPlayer", BWx = "Common_ButtonGoBack", BWY = null
	};
	workspace.SetLayout(DisplayProfile.Layout.PhoneLandscape);
	MainWindow = workspace.AddWindow("MainWin", in options);
	if (MainWindow== null) { global::Utilities.Log2.LogStep("Could not add window"); return null; }
	MainWindow.A(1f, 1f, 1f, 0.8f);
	MainWindow.A(1f, 1f);
	MainWindow.A(TextRenderer.HorizontalAlign.Centre);
	MainWindow.B(0f, 0f);
	if (!AddPhoneLandscapeButtons(MainWindow)) global::Utilities.Log2.LogStep("Could not add buttons to window");
	if (Display.ScreenMetrics.IsDesktop) MainWindow.A(true, false);
	MainWindow.A(this);
	return MainWindow;
}


/// <summary>
/// Here the title image and Back sit apart from the button column, and both get at(). No widget
/// gets E(true) in this layout.
/// </summary>
public bool AddPhoneLandscapeButtons(global::App.Widgets.Window target) 
{
	TitleImage = null;
	CreateButton = null;
	LoginButton = null;
	FacebookButton = null;
	GoogleButton = null;
	AppleButton = null;
	LocalButton = null;
	BackButton = null;
	
	if (target == null) { global::Utilities.Log2.LogStep("No window"); return false; }
	bool ok = true;


	// The title gets 10, 10, 120, 115, and at() is called after its setters.
	TitleImage = target.Bm().A("TitlePic", global::App.Widgets.Button.ButtonKind.Word, "Back2", "", 10f, 10f, 120f, 115f);
	if (TitleImage != null) {
		TitleImage.a("Main");
		TitleImage.B(0f,0f,0f, 0.7f);
		TitleImage.b(0.7f, 1.0f);
		TitleImage.A(TextRenderer.HorizontalAlign.Centre);
		TitleImage.at();
	} else ok = false;


	// The column uses second numbers 20, 100, 180, 260 and 340, stepping by 80. Across it spans
	// 125 + 390 + 125 = 640, and each button gets 65 as its fourth number.
	CreateButton = target.Bm().A("Create", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create account", 125f, 20f, 390f, 65f);
	if (CreateButton != null) {
		CreateButton.a("Main");
		CreateButton.B(1f, 1f, 1f, 0.8f);
		CreateButton.b(1.0f, 1.0f);
		CreateButton.A(TextRenderer.HorizontalAlign.Centre);
		CreateButton.C("AccNewSel_Create");
	} else ok = false;


	LoginButton = target.Bm().A("Login", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", 125f, 100f, 390f, 65f);
	if (LoginButton != null) {
		LoginButton.a("Main");
		LoginButton.B(1f, 1f, 1f, 0.8f);
		LoginButton.b(1.0f, 1.0f);
		LoginButton.A(TextRenderer.HorizontalAlign.Centre);
		LoginButton.C("Users_SignIn");
	} else ok = false;

	FacebookButton = target.Bm().A("LoginFacebook", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Facebook", 125f, 180f, 390f, 65f);
	if (FacebookButton != null) {
		FacebookButton.a("Main");
		FacebookButton.B(1f, 1f, 1f, 0.8f);
		FacebookButton.b(1.0f, 1.0f);
		FacebookButton.A(TextRenderer.HorizontalAlign.Centre);
		FacebookButton.C("AccNewSel_LoginFacebook");
	} else ok = false;


	GoogleButton = target.Bm().A("LoginGoogle", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Google", 125f, 260f, 390f, 65f);
	if (GoogleButton != null) {
		GoogleButton.a("Main");
		GoogleButton.B(1f, 1f, 1f, 0.8f);
		GoogleButton.b(1.0f, 1.0f);
		GoogleButton.A(TextRenderer.HorizontalAlign.Centre);
		GoogleButton.C("AccNewSel_LoginGoogle");
	} else ok = false;


	AppleButton = target.Bm().A("LoginApple", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Apple", 215f, 215f, 390f, 65f);
	if (AppleButton != null) {
		AppleButton.a("Main");
		AppleButton.B(1f, 1f, 1f, 0.8f);
		AppleButton.b(1.0f, 1.0f);
		AppleButton.A(TextRenderer.HorizontalAlign.Centre);
		AppleButton.C("AccNewSel_LoginApple");
	} else ok = false;


	LocalButton = target.Bm().A("CreateLocal", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create offline account", 125f, 340f, 390f, 65f);
	if (LocalButton != null) {
		LocalButton.a("Main");
		LocalButton.B(1f, 1f, 1f, 0.8f);
		LocalButton.b(1.0f, 1.0f);
		LocalButton.A(TextRenderer.HorizontalAlign.Centre);
		LocalButton.C("AccNewSel_CreateLocal");
	} else ok = false;


	// Back gets 15, 135, 90, 65, placing its first number inside the 10 to 130 range given to the
	// title. It is one of only two widgets here that call at().
	BackButton = target.Bm().A("Back", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 15f, 135f, 90f, 65f);
	if (BackButton != null) {
		BackButton.a("Main");
		BackButton.B(1f, 1f, 1f, 0.8f);
		BackButton.b(1.0f, 1.0f);
		BackButton.A(TextRenderer.HorizontalAlign.Centre);
		BackButton.C("Common_ButtonGoBack");
		BackButton.at();
	} else ok = false;


	if (!ok) { global::Utilities.Log2.LogStep("Could not add button(s) to window"); return false; }
	return true;
}


/// <summary>
/// BWo 35 and BWp 445 keep the sum at 480. Unlike the phone builders, BWT is "MWIN_TEXBUT_NONE".
/// </summary>
public global::App.Widgets.Window AddTabletPortraitWindow(global::App.Widgets.WindowWorkspace workspace) 
{
	MainWindow = null;
	global::App.Widgets.Window.WindowOptions options = new global::App.Widgets.Window.WindowOptions 
	{
		BWn = global::App.Widgets.Window.WindowAnchor2.Standard, BWO = 0f, BWo = 35f, 
		BWP = 640f, BWp = 445f, BWQ = global::App.Widgets.Window.WindowAnchor.BWG, 
		BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null,
		BWT = "MWIN_TEXBUT_NONE", BWt = "Main",
		BWS = "Setup Player", BWV = "Back", BWW = null, BWX = "Users_SetupPlayer", BWx = "Common_ButtonGoBack", BWY = null
	};
	workspace.SetLayout(DisplayProfile.Layout.TabletPortrait);
	MainWindow = workspace.AddWindow("MainWin", in options);
	if (MainWindow== null) { global::Utilities.Log2.LogStep("Could not add window"); return null; }
	MainWindow.A(1f, 1f, 1f, 0.8f);
	MainWindow.A(1f, 1f);
	MainWindow.A(TextRenderer.HorizontalAlign.Centre);
	MainWindow.B(0f, 0f);
	if (!AddTabletPortraitButtons(MainWindow)) global::Utilities.Log2.LogStep("Could not add buttons to window");
	if (Display.ScreenMetrics.IsDesktop) MainWindow.A(true, false);
	MainWindow.A(this);
	return MainWindow;
}


/// <summary>
/// The column buttons get E(true) as in phone portrait. The title image and Back also get at(), as
/// in phone landscape.
/// </summary>
public bool AddTabletPortraitButtons(global::App.Widgets.Window target) 
{
	TitleImage = null;
	CreateButton = null;
	LoginButton = null;
	FacebookButton = null;
	GoogleButton = null;
	AppleButton = null;
	LocalButton = null;
	BackButton = null;
	
	if (target == null) { global::Utilities.Log2.LogStep("No window"); return false; }
	bool ok = true;


	// The title keeps the desktop's 170 + 300 + 170 = 640 but gets 45 as its fourth number instead
	// of 90.
	TitleImage = target.Bm().A("TitlePic", global::App.Widgets.Button.ButtonKind.Word, "Back2", "", 170f, 5f, 300f, 45f);
	if (TitleImage != null) {
		TitleImage.a("Main");
		TitleImage.B(0f,0f,0f, 0.7f);
		TitleImage.b(0.7f, 1.0f);
		TitleImage.A(TextRenderer.HorizontalAlign.Centre);
		TitleImage.at();
	} else ok = false;


	// The column uses second numbers 117.5, 162.5, 207.5, 252.5 and 297.5, stepping by 45, and 145
	// + 350 + 145 = 640 across.
	CreateButton = target.Bm().A("Create", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create account", 145f, 117.5f, 350f, 30f);
	if (CreateButton != null) {
		CreateButton.E(true);
		CreateButton.a("Main");
		CreateButton.B(1f, 1f, 1f, 0.8f);
		CreateButton.b(1.0f, 1.0f);
		CreateButton.A(TextRenderer.HorizontalAlign.Centre);
		CreateButton.C("AccNewSel_Create");
	} else ok = false;


	LoginButton = target.Bm().A("Login", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", 145f, 162.5f, 350f, 30f);
	if (LoginButton != null) {
		LoginButton.E(true);
		LoginButton.a("Main");
		LoginButton.B(1f, 1f, 1f, 0.8f);
		LoginButton.b(1.0f, 1.0f);
		LoginButton.A(TextRenderer.HorizontalAlign.Centre);
		LoginButton.C("Users_SignIn");
	} else ok = false;

	FacebookButton = target.Bm().A("LoginFacebook", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Facebook", 145f, 207.5f, 350f, 30f);
	if (FacebookButton != null) {
		FacebookButton.E(true);
		FacebookButton.a("Main");
		FacebookButton.B(1f, 1f, 1f, 0.8f);
		FacebookButton.b(1.0f, 1.0f);
		FacebookButton.A(TextRenderer.HorizontalAlign.Centre);
		FacebookButton.C("AccNewSel_LoginFacebook");
	} else ok = false;


	GoogleButton = target.Bm().A("LoginGoogle", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Google", 145f, 252.5f, 350f, 30f);
	if (GoogleButton != null) {
		GoogleButton.E(true);
		GoogleButton.a("Main");
		GoogleButton.B(1f, 1f, 1f, 0.8f);
		GoogleButton.b(1.0f, 1.0f);
		GoogleButton.A(TextRenderer.HorizontalAlign.Centre);
		GoogleButton.C("AccNewSel_LoginGoogle");
	} else ok = false;


	AppleButton = target.Bm().A("LoginApple", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Apple", 190f, 225f, 350f, 30f);
	if (AppleButton != null) {
		AppleButton.E(true);
		AppleButton.a("Main");
		AppleButton.B(1f, 1f, 1f, 0.8f);
		AppleButton.b(1.0f, 1.0f);
		AppleButton.A(TextRenderer.HorizontalAlign.Centre);
		AppleButton.C("AccNewSel_LoginApple");
	} else ok = false;


	LocalButton = target.Bm().A("CreateLocal", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create offline account", 145f, 297.5f, 350f, 30f);
	if (LocalButton != null) {
		LocalButton.E(true);
		LocalButton.a("Main");
		LocalButton.B(1f, 1f, 1f, 0.8f);
		LocalButton.b(1.0f, 1.0f);
		LocalButton.A(TextRenderer.HorizontalAlign.Centre);
		LocalButton.C("AccNewSel_CreateLocal");
	} else ok = false;


	// Back is given 405 where desktop and phone portrait give 430.
	BackButton = target.Bm().A("Back", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535f, 405f, 90f, 35f);
	if (BackButton != null) {
		BackButton.a("Main");
		BackButton.B(1f, 1f, 1f, 0.8f);
		BackButton.b(1.0f, 1.0f);
		BackButton.A(TextRenderer.HorizontalAlign.Centre);
		BackButton.C("Common_ButtonGoBack");
		BackButton.at();
	} else ok = false;


	if (!ok) { global::Utilities.Log2.LogStep("Could not add button(s) to window"); return false; }
	return true;
}


/// <summary>
/// BWo 40 plus BWp 440 keeps the 480 sum, and BWT is "MWIN_TEXBUT_NONE" as in tablet portrait.
/// </summary>
public global::App.Widgets.Window AddTabletLandscapeWindow(global::App.Widgets.WindowWorkspace workspace) 
{
	MainWindow = null;
	global::App.Widgets.Window.WindowOptions options = new global::App.Widgets.Window.WindowOptions 
	{
		BWn = global::App.Widgets.Window.WindowAnchor2.Standard, BWO = 0f, BWo = 40f, 
		BWP = 640f, BWp = 440f, BWQ = global::App.Widgets.Window.WindowAnchor.BWG, 
		BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null,
		BWT = "MWIN_TEXBUT_NONE", BWt = "Main",
		BWS = "Setup Player", BWV = "Back", BWW = null, BWX = "Users_SetupPlayer", BWx = "Common_ButtonGoBack", BWY = null
	};
	workspace.SetLayout(DisplayProfile.Layout.TabletLandscape);
	MainWindow = workspace.AddWindow("MainWin", in options);
	if (MainWindow== null) { global::Utilities.Log2.LogStep("Could not add window"); return null; }
	MainWindow.A(1f, 1f, 1f, 0.8f);
	MainWindow.A(1f, 1f);
	MainWindow.A(TextRenderer.HorizontalAlign.Centre);
	MainWindow.B(0f, 0f);
	if (!AddTabletLandscapeButtons(MainWindow)) global::Utilities.Log2.LogStep("Could not add buttons to window");
	if (Display.ScreenMetrics.IsDesktop) MainWindow.A(true, false);
	MainWindow.A(this);
	return MainWindow;
}


/// <summary>
/// This is the only layout where Back also gets E(true). The title image and Back both get at().
/// </summary>
public bool AddTabletLandscapeButtons(global::App.Widgets.Window target) 
{
	TitleImage = null;
	CreateButton = null;
	LoginButton = null;
	FacebookButton = null;
	GoogleButton = null;
	AppleButton = null;
	LocalButton = null;
	BackButton = null;
	
	if (target == null) { global::Utilities.Log2.LogStep("No window"); return false; }
	bool ok = true;


	// The title takes non-round numbers, unlike the other layouts, and is not centred on 640.
	TitleImage = target.Bm().A("TitlePic", global::App.Widgets.Button.ButtonKind.Word, "Back2", "", 15.54f, 9.31f, 142.51f, 41.42f);
	if (TitleImage != null) {
		TitleImage.a("Main");
		TitleImage.B(0f,0f,0f, 0.7f);
		TitleImage.b(0.7f, 1.0f);
		TitleImage.A(TextRenderer.HorizontalAlign.Centre);
		TitleImage.at();
	} else ok = false;


	// The column uses second numbers 102.5, 152.5, 202.5, 252.5 and 302.5, stepping by 50. Across
	// it spans 167.5 + 305 + 167.5 = 640.
	CreateButton = target.Bm().A("Create", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create account", 167.5f, 102.5f, 305f, 35f);
	if (CreateButton != null) {
		CreateButton.E(true);
		CreateButton.a("Main");
		CreateButton.B(1f, 1f, 1f, 0.8f);
		CreateButton.b(1.0f, 1.0f);
		CreateButton.A(TextRenderer.HorizontalAlign.Centre);
		CreateButton.C("AccNewSel_Create");
	} else ok = false;


	LoginButton = target.Bm().A("Login", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", 167.5f, 152.5f, 305f, 35f);
	if (LoginButton != null) {
		LoginButton.E(true);
		LoginButton.a("Main");
		LoginButton.B(1f, 1f, 1f, 0.8f);
		LoginButton.b(1.0f, 1.0f);
		LoginButton.A(TextRenderer.HorizontalAlign.Centre);
		LoginButton.C("Users_SignIn");
	} else ok = false;

	FacebookButton = target.Bm().A("LoginFacebook", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Facebook", 167.5f, 202.5f, 305f, 35f);
	if (FacebookButton != null) {
		FacebookButton.E(true);
		FacebookButton.a("Main");
		FacebookButton.B(1f, 1f, 1f, 0.8f);
		FacebookButton.b(1.0f, 1.0f);
		FacebookButton.A(TextRenderer.HorizontalAlign.Centre);
		FacebookButton.C("AccNewSel_LoginFacebook");
	} else ok = false;


	GoogleButton = target.Bm().A("LoginGoogle", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Google", 167.5f, 252.5f, 305f, 35f);
	if (GoogleButton != null) {
		GoogleButton.E(true);
		GoogleButton.a("Main");
		GoogleButton.B(1f, 1f, 1f, 0.8f);
		GoogleButton.b(1.0f, 1.0f);
		GoogleButton.A(TextRenderer.HorizontalAlign.Centre);
		GoogleButton.C("AccNewSel_LoginGoogle");
	} else ok = false;


	AppleButton = target.Bm().A("LoginApple", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign in with Apple", 285f, 225f, 305f, 35f);
	if (AppleButton != null) {
		AppleButton.E(true);
		AppleButton.a("Main");
		AppleButton.B(1f, 1f, 1f, 0.8f);
		AppleButton.b(1.0f, 1.0f);
		AppleButton.A(TextRenderer.HorizontalAlign.Centre);
		AppleButton.C("AccNewSel_LoginApple");
	} else ok = false;


	LocalButton = target.Bm().A("CreateLocal", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create offline account", 167.5f, 302.5f, 305f, 35f);
	if (LocalButton != null) {
		LocalButton.E(true);
		LocalButton.a("Main");
		LocalButton.B(1f, 1f, 1f, 0.8f);
		LocalButton.b(1.0f, 1.0f);
		LocalButton.A(TextRenderer.HorizontalAlign.Centre);
		LocalButton.C("AccNewSel_CreateLocal");
	} else ok = false;


	// Back's second number is 395, and 395 + 35 = 430.
	BackButton = target.Bm().A("Back", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535f, 395f, 90f, 35f);
	if (BackButton != null) {
		BackButton.E(true);
		BackButton.a("Main");
		BackButton.B(1f, 1f, 1f, 0.8f);
		BackButton.b(1.0f, 1.0f);
		BackButton.A(TextRenderer.HorizontalAlign.Centre);
		BackButton.C("Common_ButtonGoBack");
		BackButton.at();
	} else ok = false;


	// The result reaches ApplyLayout or AddTabletLandscapeWindow, and both only log it or ignore
	// it.
	if (!ok) { global::Utilities.Log2.LogStep("Could not add button(s) to window"); return false; }
	return true;
}



}


}
