/*
 * Builds a camera-settings window with the widget toolkit and keeps a reference to every control
 * it creates. Each constructor clears all fields through OnLoad and, when given a host, binds to
 * it so that UiManager comes from the host's window. When the window manager reports ready,
 * OnHostReady gets a desktop and asks it for a workspace named CamerasAlt. AddWindow then puts one
 * MainWin window in that workspace, and AddControls fills the window with labels, sliders and
 * buttons. UiManager must be set before AddWindow runs, because AddWindow reads its ScreenMetrics.
 */
namespace App.Boards
{	// This class is the menu-based windows interface (MWIN) for the cameras menu
	// This window is used for setting camera properties
	public class CameraWindow : Widgets.Control
	{	// Reference to device handlers and controls for MWINs
		/// <summary>
		/// Copied from the bound window's Profile by BindContext and the constructors. AddWindow
		/// reads its ScreenMetrics, so a window must be bound before AddWindow runs.
		/// </summary>
		public Utilities.DisplayProfile UiManager;

		// Parent collection of buttons and other elements
		public Widgets.WindowWorkspace CameraCollection;

		// Window of MWIN
		public Widgets.Window MainWindow;

		// Background/buttons of window
		public Widgets.Button BackgroundPanel;
		/// <summary>
		/// Every control field below is set only by AddControls and is cleared to null by both
		/// AddControls and OnLoad. A null field therefore means that control has not been created
		/// for the current window.
		/// </summary>
		public Widgets.Button CameraLabel;
		public Menus.SliderControl XPosBox;
		public Widgets.Button CenterXButton;
		public Menus.SliderControl YPosBox;
		public Widgets.Button CenterYButton;
		public Menus.SliderControl ZoomBox;
		public Menus.SliderControl AngleBox;
		public Menus.SliderControl FovBox;
		public Widgets.Button FovDefaultButton;
		public Menus.SliderControl AspectBox;
		public Widgets.Button AspectDefaultButton;
		public Widgets.Button ControlsButton;
		public Widgets.Button RenderBackground;

		/// <summary>
		/// Runs OnLoad before binding, so every reference starts out null. When f is null nothing
		/// is bound here, and UiManager is filled only if the instance already has a window.
		/// </summary>
		public CameraWindow(Widgets.WindowManager e, Widgets.ScreenHost f) : base(e, f)
		{	UiManager = null;
			OnLoad();
			// BindContext already copies the Profile. The check right after it also covers the
			// case where f was null and BindContext was skipped.
			if (f != null) BindContext(f);
			// Store a reference to device handlers and controls for MWINs
			if (window != null) UiManager = window.Profile;
			return;
		}
		/// <summary>
		/// Takes the same steps as the two-argument constructor, for callers that have only a host.
		/// </summary>
		public CameraWindow(Widgets.ScreenHost e) : base(e)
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
			// The base binding runs first. Then window is replaced by the host's window and
			// UiManager follows it, so UiManager is null exactly when the host has no window.
			global::Utilities.Log2.LogCondition(e != null && e.GetWindow() != null, "");
			base.BindContext(e);
			window = e.GetWindow();
			UiManager = window != null ? window.Profile : null;
		}

		// Use this interface
		public bool OpenWith(Widgets.ScreenHost e, Core.ScreenId f)
		{
			global::Utilities.Log2.LogCondition(e != null, "");
			// Binding comes first so that window and UiManager already describe host e when this
			// control is handed to it. The result of the call is returned unchanged.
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
		/// Builds the interface once the window manager is ready, and reports success only if the
		/// workspace was created. The result of e.N() is passed as the desktop; if it is null,
		/// CreateCameraCollection calls e.N() again as its own fallback and fails with a log entry.
		/// </summary>
		public override bool OnHostReady(Widgets.WindowManager e)
		{	if (e == null)
			{	global::Utilities.Log2.LogStep("No mwinp");
				return false;
			}
			if (CreateCameraCollection(e, e.N()) == null) return false;
			return true;
		}

		// mwinp is the menu-based window interface pipe, desktop is a
		// management construct for MWIN
		public Widgets.WindowWorkspace CreateCameraCollection(Widgets.WindowManager e, Widgets.PopupCollectionManager f)
		{	CameraCollection = null;
			// With no window manager there is nothing to query, and CameraCollection stays at the
			// null it was just given. It is cleared first so that after any failed call it is null
			// rather than pointing at an earlier workspace.
			if (e == null)
			{	global::Utilities.Log2.LogStep("No mwinp");
				return null;
			}

			// Get the currently active desktop
			Widgets.PopupCollectionManager desktop;
			// A desktop passed in by the caller is used as given. The manager is asked for its
			// default desktop only when f is null.
			if (f != null) desktop = f;
			else
			{	desktop = e.N();
				if (desktop == null)
				{	global::Utilities.Log2.LogStep("Could not get default desktop");
					return null;
				}
			}

			// Add this MWIN to the collection
			Widgets.WindowWorkspace collection = desktop.AddCollection("CamerasAlt");
			// A null result from AddCollection ends the call with null and leaves CameraCollection
			// null.
			if (collection != null)
			{
				// Add the MWIN to the layout for the current device type
				bool done = false;
				// The layout comes from e.b() here, but AddWindow sets the same workspace to
				// Desktop afterwards. After this block the workspace is therefore on Desktop,
				// whatever e.b() returned.
				collection.SetLayout(e.b());
				// AddWindow runs exactly once for any value of e.b(). The Desktop branch sets
				// done, which skips the second block, and any other value falls through to the
				// second block.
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
			{	global::Utilities.Log2.LogStep("Could not create collection 'CamerasAlt'");
				return null;
			}
			// Stored only after the window step, so a non-null CameraCollection means the whole
			// creation path was taken.
			CameraCollection = collection;
			return collection;
		}

		// Configure elements based on device layout
		public bool PlaceWindow(Utilities.DisplayProfile.Layout e, Widgets.Window f)
		{	if (f == null) 
			{	global::Utilities.Log2.LogNoteF(null);
				return false;
			}

			// For any non-null f the result is true, whichever layout e names; the result of
			// AddControls is not part of it. AddControls also resets every control field before
			// adding, so the fields end up pointing at the controls made in f.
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
			// MainWindow was cleared just above and stays null if the window cannot be added.
			// Every WindowOptions field is given a value here, the null ones included.
			Widgets.Window.WindowOptions options = new Widgets.Window.WindowOptions {BWn = Widgets.Window.WindowAnchor2.Standard, BWO = 0.0f, BWo = 0.0f, BWP = 640.0f, BWp = 480.0f, BWQ = Widgets.Window.WindowAnchor.BWG, BWq = false, BWR = false, BWr = false, BWs = "MWIN_TEXBUT_NONE", BWv = null, BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "MWIN_FONT_DEFAULT", BWS = null, BWV = null, BWW = null, BWX = null, BWx = null, BWY = null};

			// Puts the workspace into the Desktop layout before the window is added. This
			// overrides any layout set earlier on the same workspace, including the one from
			// CreateCameraCollection.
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
			// A false result is logged, but the window is still finished and returned. Controls
			// created before a failure stay referenced, and the rest are null.
			if (!this.AddControls(w))
			{	global::Utilities.Log2.LogStep("Could not add buttons to window");
			}

			// Dereferences UiManager, so BindContext must already have set it from a window that
			// has a Profile.
			if (UiManager.ScreenMetrics.IsDesktop)
			{	w.A(true, true);
			}

			// MainWindow is assigned last, so it is non-null only for a window that got through
			// every step above.
			w.A(this);
			MainWindow = w;
			return w;
		}
		
		// Add buttons to the window
		public bool AddControls(Widgets.Window e)
		{	BackgroundPanel = null;
			// All fields are cleared first, so a partial or failed run never leaves references to
			// controls of a previous window.
			CameraLabel = null;
			XPosBox = null;
			CenterXButton = null;
			YPosBox = null;
			CenterYButton = null;
			ZoomBox = null;
			AngleBox = null;
			FovBox = null;
			FovDefaultButton = null;
			AspectBox = null;
			AspectDefaultButton = null;
			ControlsButton = null;
			RenderBackground = null;

			// With no window, every field stays null and the method fails at once.
			if (e == null)
			{	global::Utilities.Log2.LogStep("No window");
				return false;
			}

			// Add buttons
			bool ok = true;

			// Background panel
			BackgroundPanel = e.Bm().A("Bg", Widgets.Button.ButtonKind.Space, "Back1", " ", 15.0f, 125.0f, 300.0f, 230.0f);
			// Every control follows the same pattern. On a null result ok becomes false but
			// creation goes on, so one missing control does not stop the rest, and the method
			// still reports failure at the end.
			if (BackgroundPanel != null)
			{	BackgroundPanel.a("Main");
				BackgroundPanel.B(1.0f, 1.0f, 1.0f, 0.8f);
				BackgroundPanel.b(1.0f, 1.0f);
				BackgroundPanel.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Camera Selection Text Button
			CameraLabel = e.Bm().A("CameraText", Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Camera", 20.0f, 130.0f, 78.0f, 20.0f);
			// CameraLabel is the only control here that also gets the E(true) call.
			if (CameraLabel != null)
			{	CameraLabel.E(true);
				CameraLabel.a("Main");
				CameraLabel.B(1.0f, 1.0f, 1.0f, 0.8f);
				CameraLabel.b(1.3f, 1.3f);
				CameraLabel.A(global::Utilities.TextRenderer.HorizontalAlign.None);
				CameraLabel.C("Cameras_CameraText");
			}
			else ok = false;
		
			// X-position
			XPosBox = e.Bm().A("XPos", "MWIN_TEXBUT_DEFAULT", "X Position", 25.0f, 165.0f, 220.0f, 25.0f);
			// Sliders come from the overload of A that takes no ButtonKind and are stored as
			// SliderControl. The cast on the alignment call makes it resolve against the members
			// of Widgets.Button.
			if (XPosBox != null)
			{	XPosBox.a("Main");
				XPosBox.B(1.0f, 1.0f, 1.0f, 0.7f);
				XPosBox.b(0.9f, 0.9f);
				((Widgets.Button)XPosBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Text button to center in X
			CenterXButton = e.Bm().A("CenterXPos", Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Center", 255.0f, 165.0f, 50.0f, 25.0f);
			// Its second placement value, 165, matches that of XPosBox, just as the 200 of
			// CenterYButton matches that of YPosBox.
			if (CenterXButton != null)
			{	CenterXButton.a("Main");
				CenterXButton.B(1.0f, 1.0f, 1.0f, 0.7f);
				CenterXButton.b(0.9f, 0.9f);
				CenterXButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
				CenterXButton.C("Cameras_CenterFromX");
			}
			else ok = false;

			// Y-position
			YPosBox = e.Bm().A("YPos", "MWIN_TEXBUT_DEFAULT", "Y Postion", 25.0f, 200.0f, 220.0f, 25.0f);
			if (YPosBox != null)
			{	YPosBox.a("Main");
				YPosBox.B(1.0f, 1.0f, 1.0f, 0.7f);
				YPosBox.b(0.9f, 0.9f);
				((Widgets.Button)YPosBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Text button to center in Y
			CenterYButton = e.Bm().A("CenterYPos", Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Center", 255.0f, 200.0f, 50.0f, 25.0f);
			if (CenterYButton != null)
			{	CenterYButton.a("Main");
				CenterYButton.B(1.0f, 1.0f, 1.0f, 0.7f);
				CenterYButton.b(0.9f, 0.9f);
				CenterYButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
				CenterYButton.C("Cameras_CenterFromX");
			}
			else ok = false;

			// Zoom factor
			ZoomBox = e.Bm().A("Zoom", "MWIN_TEXBUT_DEFAULT", "Zoom", 25.0f, 235.0f, 280.0f, 25.0f);
			if (ZoomBox != null)
			{	ZoomBox.a("Main");
				ZoomBox.B(1.0f, 1.0f, 1.0f, 0.7f);
				ZoomBox.b(0.9f, 0.9f);
				((Widgets.Button)ZoomBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Rotation angle
			AngleBox = e.Bm().A("Angle", "MWIN_TEXBUT_DEFAULT", "Angle", 25.0f, 270.0f, 280.0f, 25.0f);
			if (AngleBox != null)
			{	AngleBox.a("Main");
				AngleBox.B(1.0f, 1.0f, 1.0f, 0.7f);
				AngleBox.b(0.9f, 0.9f);
				((Widgets.Button)AngleBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Field of View
			FovBox = e.Bm().A("Fov", "MWIN_TEXBUT_DEFAULT", "Field of View", 25.0f, 370.0f, 210.0f, 25.0f);
			// FovBox, AspectBox and their two Default buttons are the only controls that also get
			// the four-argument b call, each with 0.3 as its last value.
			if (FovBox != null)
			{	FovBox.a("Main");
				FovBox.B(1.0f, 1.0f, 1.0f, 0.7f);
				FovBox.b(0.9f, 0.9f);
				((Widgets.Button)FovBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
				FovBox.C("Cameras_Fov");
				FovBox.b(1.0f, 1.0f, 1.0f, 0.3f);
			}
			else ok = false;

			// Default Fov button
			FovDefaultButton = e.Bm().A("FovDefault", Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Default", 240.0f, 370.0f, 50.0f, 25.0f);
			if (FovDefaultButton != null)
			{	FovDefaultButton.a("Main");
				FovDefaultButton.B(1.0f, 1.0f, 1.0f, 0.7f);
				FovDefaultButton.b(0.9f, 0.9f);
				FovDefaultButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
				FovDefaultButton.b(1.0f, 1.0f, 1.0f, 0.3f);
			}
			else ok = false;
			
			// Aspect
			AspectBox = e.Bm().A("Aspect", "MWIN_TEXBUT_DEFAULT", "Aspect", 25.0f, 400.0f, 210.0f, 25.0f);
			if (AspectBox != null)
			{	AspectBox.a("Main");
				AspectBox.B(1.0f, 1.0f, 1.0f, 0.7f);
				AspectBox.b(0.9f, 0.9f);
				((Widgets.Button)AspectBox).A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
				AspectBox.C("Cameras_Aspect");
				AspectBox.b(1.0f, 1.0f, 1.0f, 0.3f);
			}
			else ok = false;

			// Default Aspect button
			AspectDefaultButton = e.Bm().A("AspectDefault", Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Default", 240.0f, 400.0f, 50.0f, 25.0f);
			if (AspectDefaultButton != null)
			{	AspectDefaultButton.a("Main");
				AspectDefaultButton.B(1.0f, 1.0f, 1.0f, 0.7f);
				AspectDefaultButton.b(0.9f, 0.9f);
				AspectDefaultButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
				AspectDefaultButton.b(1.0f, 1.0f, 1.0f, 0.3f);
			}
			else ok = false;
			
			// Controls button (access another interface)
			ControlsButton = e.Bm().A("Controls", Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Controls", 112.0f, 320.0f, 106.0f, 25.0f);
			if (ControlsButton != null)
			{	ControlsButton.a("Main");
				ControlsButton.B(1.0f, 1.0f, 1.0f, 0.7f);
				ControlsButton.b(0.9f, 0.9f);
				ControlsButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// Backgrounds
			RenderBackground = e.Bm().A("RenderBg", Widgets.Button.ButtonKind.Space, "Back3", "", 330.0f, 150.0f, 290.0f, 180.0f);
			if (RenderBackground != null)
			{	RenderBackground.a("Main");
				RenderBackground.B(1.0f, 1.0f, 1.0f, 0.8f);
				RenderBackground.b(1.0f, 1.0f);
				RenderBackground.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
			}
			else ok = false;

			// ok is false if any single control came back null. Even then, the fields still hold
			// whatever was created.
			if (!ok)
			{	global::Utilities.Log2.LogStep("Could not add button(s) to window");
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Resets the collection, the window and every control reference to null. Both constructors
		/// call it before any binding.
		/// </summary>
		public override void OnLoad()
		{	CameraCollection = null;
			MainWindow = null;
			BackgroundPanel = null;
			CameraLabel = null;
			XPosBox = null;
			CenterXButton = null;
			YPosBox = null;
			CenterYButton = null;
			ZoomBox = null;
			AngleBox = null;
			FovBox = null;
			FovDefaultButton = null;
			AspectBox = null;
			AspectDefaultButton = null;
			ControlsButton = null;
			RenderBackground = null;
		}
	}
}
