/*
 * Builds a controller and cursor settings window with the widget toolkit and keeps a reference to
 * each control it creates. Construction clears every reference through OnLoad and binds to a host
 * when one is given, which sets UiManager from the host's window. OnHostReady then gets a desktop
 * and adds a workspace named Controllers. AddWindow puts one MainWin window in that workspace, and
 * AddControls fills it. The controls are laid out as label and setting pairs, one pair per row,
 * with the labels aligned right and the setting controls centred.
 */
using System;

namespace App.Boards
{	// This class is the menu-based windows interface (MWIN) for game pads
	// and cursors. The user can select whether game pad support is on or off
	// There are numerous settings that fine tune the function of both the
	// controller and the mouse/touch position on screen
	public class ControllerWindow : Widgets.Control
	{	// Reference to device handlers and controls for MWINs
		/// <summary>
		/// Copied from the bound window's Profile. It is null when no host was bound or when the
		/// host had no window.
		/// </summary>
		public Utilities.DisplayProfile UiManager;

		// Parent collection of buttons and other elements
		public Widgets.WindowWorkspace ControllersCollection;

		// Window of MWIN
		public Widgets.Window MainWindow;

		// Background/buttons of window
		public Widgets.Button BackgroundPanel;
		/// <summary>
		/// Each Label field is the right-aligned text of one row, and the field after it is that
		/// row's setting control. All of them are set by AddControls and reset to null by both
		/// AddControls and OnLoad.
		/// </summary>
		public Widgets.Button CursorShowLabel;
		public Widgets.Button CursorShowButton;
		public Widgets.Button CursorTypeLabel;
		public Widgets.Button CursorTypeButton;
		public Widgets.Button CursorSizeLabel;
		public Widgets.Button CursorSizeButton;
		public Widgets.Button CursorAlphaLabel;
		public Menus.SliderControl CursorAlphaBox;
		public Widgets.Button CursorDirLabel;
		public Widgets.Button CursorDirBox;
		public Widgets.Button UseControllersLabel;
		public Widgets.Button UseControllersButton;
		public Widgets.Button SticksEnabledLabel;
		public Widgets.Button SticksEnabledButton;
		public Widgets.Button StickSensitivityLabel;
		public Menus.SliderControl StickSensitivityBox;
		public Widgets.Button RepeatSpeedLabel;
		public Menus.SliderControl RepeatSpeedBox;

		/// <summary>
		/// Clears all references through OnLoad, then binds to f when it is given. Without f,
		/// UiManager is taken only from a window the instance already has.
		/// </summary>
		public ControllerWindow(Widgets.WindowManager e, Widgets.ScreenHost f) : base(e, f)
		{	UiManager = null;
			OnLoad();
			// Binding sets window and UiManager together. The Profile check after it repeats that
			// step, and it is the only step that applies when f is null.
			if (f != null) BindContext(f);
			// Store a reference to device handlers and controls for MWINs
			if (window != null) UiManager = window.Profile;
			return;
		}
		/// <summary>
		/// The single-argument form performs the same reset and binding as above, using e as the
		/// host.
		/// </summary>
		public ControllerWindow(Widgets.ScreenHost e) : base(e)
		{	UiManager = null;
			OnLoad();
			if (e != null) BindContext(e);
			// Store a reference to device handlers and controls for MWINs
			if (window != null) UiManager = window.Profile;
			return;
		}

		// Configure game to use this MWIN
		public void BindContext(Widgets.ScreenHost e)
		{
			// The base binding runs first. Afterwards window always equals the host's window, and
			// UiManager is that window's Profile, or null if the host has no window.
			global::Utilities.Log2.LogCondition(e != null && e.GetWindow() != null, "");
			base.BindContext(e);
			window = e.GetWindow();
			UiManager = window != null ? window.Profile : null;
		}

		// Use this interface
		public bool OpenWith(Widgets.ScreenHost e, Core.ScreenId f)
		{
			global::Utilities.Log2.LogCondition(e != null, "");
			// Binds before handing this control and the screen id to the host, so the host
			// receives a control whose window and UiManager already refer to it. The host's result
			// is returned as is.
			BindContext(e);
			return e.A(f, this);
		}

		// Set new data
		public override void OnData(object e)
		{	return;
		}

		// Update interface
		public override void OnRedraw()
		{	return;
		}

		// Handle events
		public override void OnEvent(Widgets.InputEvent e)
		{	return;
		}

		// Handle input
		public override bool OnCommand(Widgets.Button e, Widgets.Button.ButtonSnapshot f)
		{	return false;
		}

		/// <summary>
		/// Succeeds only when the manager is non-null and CreateControllersCollection returns a
		/// workspace. Both failure paths return false, and the first one also writes a log entry.
		/// </summary>
		public override bool OnHostReady(Widgets.WindowManager e)
		{	if (e == null)
			{	global::Utilities.Log2.LogStep("No mwinp");
				return false;
			}
			if (CreateControllersCollection(e, e.N()) == null) return false;
			return true;
		}

		// mwinp is the menu-based window interface pipe, desktop is a
		// management construct for MWIN
		public Widgets.WindowWorkspace CreateControllersCollection(Widgets.WindowManager e, Widgets.PopupCollectionManager f)
		{	ControllersCollection = null;
			// ControllersCollection was just cleared, so on this failure and on every later one it
			// is left null.
			if (e == null)
			{	global::Utilities.Log2.LogStep("No mwinp");
				return null;
			}

			// Get the currently active desktop
			Widgets.PopupCollectionManager desktop;
			// An explicit desktop is used as given. Otherwise the result of e.N() is the fallback,
			// and a null there ends the call.
			if (f != null) desktop = f;
			else
			{	desktop = e.N();
				if (desktop == null)
				{	global::Utilities.Log2.LogStep("Could not get default desktop");
					return null;
				}
			}

			// Add this MWIN to the collection
			Widgets.WindowWorkspace collection = desktop.AddCollection("Controllers");
			// A null return from AddCollection is the last failure point. From here on a workspace
			// always exists and is returned.
			if (collection != null)
			{	// Add the MWIN to the layout for the current device type
				bool done = false;
				// AddWindow later replaces this layout with Desktop on the same workspace.
				collection.SetLayout(e.b());
				// AddWindow is called exactly once for any value of e.b(). The first branch sets
				// done so the second is skipped, while a value other than Desktop falls through to
				// the second.
				if (e.b() == Utilities.DisplayProfile.Layout.Desktop)
				{	AddWindow(collection);
					done = true;
				}
				// Else, interpret as touch. Start by adding window support
				if (!done)
				{	AddWindow(collection);
					done = true;
				}
			}
			else
			{	global::Utilities.Log2.LogStep("Could not create collection 'Controllers'");
				return null;
			}
			// Assigned only on success, so the field is non-null exactly when this method last
			// returned a workspace.
			ControllersCollection = collection;
			return collection;
		}

		// Configure elements based on device layout
		public bool PlaceWindow(Utilities.DisplayProfile.Layout e, Widgets.Window f)
		{	if (f == null) 
			{	global::Utilities.Log2.LogNoteF(null);
				return false;
			}

			// The result is false for a null window and true for every layout value otherwise.
			// done is set in whichever branch runs, and the return value of AddControls is not
			// used.
			bool done = false;
			if (e == Utilities.DisplayProfile.Layout.Desktop)
			{	AddControls(f);
				done = true;
			}
			if (!done) 
			{	AddControls(f);
				done = true;
			}
			return done;
		}

		// Create the main window of this interface
		public Widgets.Window AddWindow(Widgets.WindowWorkspace e)
		{	MainWindow = null;
			// MainWindow was cleared just above and stays null if the add fails. The options name
			// every field explicitly, including the null ones.
			Widgets.Window.WindowOptions options = new Widgets.Window.WindowOptions {BWn = Widgets.Window.WindowAnchor2.Standard, BWO = 0.0f, BWo = 0.0f, BWP = 640.0f, BWp = 480.0f, BWQ = Widgets.Window.WindowAnchor.BWG, BWq = false, BWR = false, BWr = false, BWs = "MWIN_TEXBUT_NONE", BWv = null, BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "MWIN_FONT_DEFAULT", BWS = null, BWV = null, BWW = null, BWX = null, BWx = null, BWY = null};

			// The workspace is put into the Desktop layout before the window is added to it.
			e.SetLayout(Utilities.DisplayProfile.Layout.Desktop);
			Widgets.Window w = e.AddWindow("MainWin", options);
			if (w == null)
			{	global::Utilities.Log2.LogStep("Could not add window");
				return null;
			}
			w.A(1.0f, 1.0f, 1.0f, 1.0f);
			w.A(1.0f, 1.0f);
			w.A(global::Utilities.TextRenderer.HorizontalAlign.None);
			w.B(0.0f, 0.0f);
			// If some controls fail, the failure is logged and the window is still completed.
			// Fields of the controls that were created remain set.
			if (!this.AddControls(w))
			{	global::Utilities.Log2.LogStep("Could not add buttons to window");
			}

			// Reads UiManager.ScreenMetrics, so UiManager must already hold a Profile. The extra
			// w.A(true, true) call is made only when IsDesktop is true.
			if (UiManager.ScreenMetrics.IsDesktop)
			{	w.A(true, true);
			}
			w.A(this);
			// Set only after the window was created and configured, so a non-null MainWindow marks
			// a finished window.
			MainWindow = w;
			return w;
		}
		
		// Add buttons to the window
		public bool AddControls(Widgets.Window e)
		{	BackgroundPanel = null;
			// Like BackgroundPanel above, every control field is cleared before anything is added.
			// A failed run therefore leaves no references to controls of an earlier window.
			CursorShowLabel = null;
			CursorShowButton = null;
			CursorTypeLabel = null;
			CursorTypeButton = null;
			CursorSizeLabel = null;
			CursorSizeButton = null;
			CursorAlphaLabel = null;
			CursorAlphaBox = null;
			CursorDirLabel = null;
			CursorDirBox = null;
			UseControllersLabel = null;
			UseControllersButton = null;
			SticksEnabledLabel = null;
			SticksEnabledButton = null;
			StickSensitivityLabel = null;
			StickSensitivityBox = null;
			RepeatSpeedLabel = null;
			RepeatSpeedBox = null;

			// A null window fails before any control is created, leaving every field null.
			if (e == null)
			{	global::Utilities.Log2.LogStep("No window");
				return false;
			}

			// Add buttons
			bool ok = true;

			// Background panel
			BackgroundPanel = e.Bm().A("Bg", Widgets.Button.ButtonKind.Space, "Back1", "", 92.5f, 90.0f, 455.0f, 300.0f);
			// Each control is checked on its own. A null result sets ok to false without stopping
			// the rest, so later rows are still created.
			if (BackgroundPanel != null)
			{	BackgroundPanel.a("Main");
				BackgroundPanel.B(1.0f, 1.0f, 1.0f, 0.8f);
				BackgroundPanel.b(1.0f, 1.0f);
				BackgroundPanel.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Show cursor label
			CursorShowLabel = e.Bm().A("CursorShowText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Cursor", 100.0f, 100.0f, 220.0f, 22.0f);
			// Every label uses ButtonKind.Space with MWIN_TEXBUT_NONE, right alignment and a C
			// string. The paired setting controls get no C string.
			if (CursorShowLabel != null)
			{	CursorShowLabel.a("Main");
				CursorShowLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorShowLabel.b(1.0f, 1.0f);
				CursorShowLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				CursorShowLabel.C("Controllers_CursorShow");
			}
			else ok = false;

			// Show cursor button
			CursorShowButton = e.Bm().A("CursorShow", Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "Row 1", 325.0f, 100.0f, 210.0f, 22.0f);
			// Rows step by 30 in the second placement value: 100, 130, 160, 190 and 220 for the
			// cursor rows, then 270 through 360 for the game pad rows. Each label sits at 100 and
			// its control at 325 in the first value.
			if (CursorShowButton != null)
			{	CursorShowButton.a("Main");
				CursorShowButton.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorShowButton.b(1.0f, 1.0f);
				CursorShowButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Cursor type label
			CursorTypeLabel = e.Bm().A("CursorTypeText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cursor Type", 100.0f, 130.0f, 220.0f, 22.0f);
			if (CursorTypeLabel != null)
			{	CursorTypeLabel.a("Main");
				CursorTypeLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorTypeLabel.b(1.0f, 1.0f);
				CursorTypeLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				CursorTypeLabel.C("Startup_CursorType");
			}
			else ok = false;

			// Cursor type button
			CursorTypeButton = e.Bm().A("CursorType", Widgets.Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 325.0f, 130.0f, 210.0f, 22.0f);
			// CursorTypeButton is the only control here built with ButtonKind.Dash. The other
			// setting buttons use ButtonKind.Star.
			if (CursorTypeButton != null)
			{	CursorTypeButton.a("Main");
				CursorTypeButton.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorTypeButton.b(1.0f, 1.0f);
				CursorTypeButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Cursor size label
			CursorSizeLabel = e.Bm().A("CursorSizeText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cursor Size", 100.0f, 160.0f, 220.0f, 22.0f);
			if (CursorSizeLabel != null)
			{	CursorSizeLabel.a("Main");
				CursorSizeLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorSizeLabel.b(1.0f, 1.0f);
				CursorSizeLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				CursorSizeLabel.C("Controllers_CursorSize");
			}
			else ok = false;

			// Cursor size button
			CursorSizeButton = e.Bm().A("CursorSize", Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "Row 1", 325.0f, 160.0f, 210.0f, 22.0f);
			if (CursorSizeButton != null)
			{	CursorSizeButton.a("Main");
				CursorSizeButton.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorSizeButton.b(1.0f, 1.0f);
				CursorSizeButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Cursor transparency label
			CursorAlphaLabel = e.Bm().A("CursorAlphaText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cursor Transparency", 100.0f, 190.0f, 220.0f, 22.0f);
			if (CursorAlphaLabel != null)
			{	CursorAlphaLabel.a("Main");
				CursorAlphaLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorAlphaLabel.b(1.0f, 1.0f);
				CursorAlphaLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				CursorAlphaLabel.C("Controllers_CursorAlpha");
			}
			else ok = false;

			// Cursor transparency slider
			CursorAlphaBox = e.Bm().A("CursorAlpha", "MWIN_TEXBUT_DEFAULT", "", 325.0f, 190.0f, 210.0f, 22.0f);
			// Sliders come from the overload of A that takes no ButtonKind and are stored as
			// SliderControl. Their alignment call goes through a Widgets.Button cast.
			if (CursorAlphaBox != null)
			{	CursorAlphaBox.a("Main");
				CursorAlphaBox.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorAlphaBox.b(1.0f, 1.0f);
				((Widgets.Button)CursorAlphaBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Cursor direction label
			CursorDirLabel = e.Bm().A("CursorDirText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Cursor Direction", 100.0f, 220.0f, 220.0f, 22.0f);
			if (CursorDirLabel != null)
			{	CursorDirLabel.a("Main");
				CursorDirLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorDirLabel.b(1.0f, 1.0f);
				CursorDirLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				CursorDirLabel.C("Controllers_CursorDir");
			}
			else ok = false;

			// Cursor direction button
			CursorDirBox = e.Bm().A("CursorDir", Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 325.0f, 220.0f, 210.0f, 22.0f);
			if (CursorDirBox != null)
			{	CursorDirBox.a("Main");
				CursorDirBox.B(1.0f, 1.0f, 1.0f, 0.8f);
				CursorDirBox.b(1.0f, 1.0f);
				CursorDirBox.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Game pad label
			UseControllersLabel = e.Bm().A("UseControllersText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Enable Game Pad", 100.0f, 270.0f, 220.0f, 22.0f);
			// The game pad rows start at 270, which leaves a gap of 50 after the cursor direction
			// row at 220, where the other rows are 30 apart.
			if (UseControllersLabel != null)
			{	UseControllersLabel.a("Main");
				UseControllersLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				UseControllersLabel.b(1.0f, 1.0f);
				UseControllersLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				UseControllersLabel.C("Controllers_UseControllers");
			}
			else ok = false;

			// Game pad button
			UseControllersButton = e.Bm().A("UseControllers", Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 325.0f, 270.0f, 210.0f, 22.0f);
			if (UseControllersButton != null)
			{	UseControllersButton.a("Main");
				UseControllersButton.B(1.0f, 1.0f, 1.0f, 0.8f);
				UseControllersButton.b(1.0f, 1.0f);
				UseControllersButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Left stick cursor label
			SticksEnabledLabel = e.Bm().A("SticksEnabledText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Move Cursor with Left Stick", 100.0f, 300.0f, 220.0f, 22.0f);
			if (SticksEnabledLabel != null)
			{	SticksEnabledLabel.a("Main");
				SticksEnabledLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				SticksEnabledLabel.b(1.0f, 1.0f);
				SticksEnabledLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				SticksEnabledLabel.C("Controllers_SticksEnabled");
			}
			else ok = false;

			// Left stick cursor button
			SticksEnabledButton = e.Bm().A("SticksEnabled", Widgets.Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 325.0f, 300.0f, 210.0f, 22.0f);
			if (SticksEnabledButton != null)
			{	SticksEnabledButton.a("Main");
				SticksEnabledButton.B(1.0f, 1.0f, 1.0f, 0.8f);
				SticksEnabledButton.b(1.0f, 1.0f);
				SticksEnabledButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Stick sensitivity label
			StickSensitivityLabel = e.Bm().A("StickSensitivityText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Stick Movement Sensitivity", 100.0f, 330.0f, 220.0f, 22.0f);
			if (StickSensitivityLabel != null)
			{	StickSensitivityLabel.a("Main");
				StickSensitivityLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				StickSensitivityLabel.b(1.0f, 1.0f);
				StickSensitivityLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				StickSensitivityLabel.C("Controllers_StickSensitivity");
			}
			else ok = false;

			// Stick sensitivity slider
			StickSensitivityBox = e.Bm().A("StickSensitivity", "MWIN_TEXBUT_DEFAULT", "", 325.0f, 330.0f, 210.0f, 22.0f);
			if (StickSensitivityBox != null)
			{	StickSensitivityBox.a("Main");
				StickSensitivityBox.B(1.0f, 1.0f, 1.0f, 0.8f);
				StickSensitivityBox.b(1.0f, 1.0f);
				((Widgets.Button)StickSensitivityBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Repeat speed label
			RepeatSpeedLabel = e.Bm().A("RepeatSpeedText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Button Repeat Speed", 100.0f, 360.0f, 220.0f, 22.0f);
			if (RepeatSpeedLabel != null)
			{	RepeatSpeedLabel.a("Main");
				RepeatSpeedLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				RepeatSpeedLabel.b(1.0f, 1.0f);
				RepeatSpeedLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Right);
				RepeatSpeedLabel.C("Controllers_RepeatSpeed");
			}
			else ok = false;

			// Repeat speed slider
			RepeatSpeedBox = e.Bm().A("RepeatSpeed", "MWIN_TEXBUT_DEFAULT", "", 325.0f, 360.0f, 210.0f, 22.0f);
			if (RepeatSpeedBox != null)
			{	RepeatSpeedBox.a("Main");
				RepeatSpeedBox.B(1.0f, 1.0f, 1.0f, 0.8f);
				RepeatSpeedBox.b(1.0f, 1.0f);
				((Widgets.Button)RepeatSpeedBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// ok reflects every control above. A single null result makes the whole call log and
			// return false.
			if (!ok)
			{	global::Utilities.Log2.LogStep("Could not add button(s) to window");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Clears the workspace, the window and every control reference. Both constructors call it
		/// before any binding takes place.
		/// </summary>
		public override void OnLoad()
		{	ControllersCollection = null;
			MainWindow = null;
			BackgroundPanel = null;
			CursorShowLabel = null;
			CursorShowButton = null;
			CursorTypeLabel = null;
			CursorTypeButton = null;
			CursorSizeLabel = null;
			CursorSizeButton = null;
			CursorAlphaLabel = null;
			CursorAlphaBox = null;
			CursorDirLabel = null;
			CursorDirBox = null;
			UseControllersLabel = null;
			UseControllersButton = null;
			SticksEnabledLabel = null;
			SticksEnabledButton = null;
			StickSensitivityLabel = null;
			StickSensitivityBox = null;
			RepeatSpeedLabel = null;
			RepeatSpeedBox = null;
		}
	}
}
