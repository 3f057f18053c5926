/*
 * Builds a 640 by 480 screen of labelled controls: a background, a title, an optional message, a
 * text area, a key panel and Done, Shift and Delete buttons, each placed differently for five
 * display layouts. A host binds a context first, which gives the screen its window and display
 * profile. It then calls OnHostReady or CreateKeyInput, which adds a "KeyInput" collection to a
 * desktop, picks a Create...Window method from the manager's layout, and that method adds
 * "MainWin" and fills it through the matching Build...Controls. ApplyKeyLayout runs only a
 * builder, on a window the caller already has. Every builder writes the same shared control
 * fields, and the data, redraw, event and command handlers do no work.
 */
namespace App.Menus
{
/// <summary>
/// A control whose state is only references to the collection, the window and the controls it
/// creates. The constructors clear those references and then bind the host context when one is
/// given.
/// </summary>
public class MessageWindowScreen : App.Widgets.Control
{
#region Variables
	/// <summary>
	/// Display profile of the bound window, or null while no window is bound. Every Create...Window
	/// method reads Device.ScreenMetrics without a null check, so a context with a window must be
	/// bound before any of them runs.
	/// </summary>
	public global::Utilities.DisplayProfile
		Device;

	/// <summary>
	/// Set only when CreateKeyInput succeeds. That method clears it on entry, so a failed call
	/// leaves it null rather than pointing at an earlier collection.
	/// </summary>
	public App.Widgets.WindowWorkspace
		KeyInputCollection;
	/// <summary>
	/// The window added by the latest Create...Window call. It is null when that call's AddWindow
	/// failed.
	/// </summary>
	public App.Widgets.Window
		MainWindow;
	/// <summary>
	/// Shared by all five builders. Each builder nulls all eight fields and then reassigns them, so
	/// after any build they hold only that build's controls. A control that failed to be created
	/// stays null.
	/// </summary>
	public App.Widgets.Button
		BackgroundControl, TitleControl,MessageControl,TextControl,KeysBackground,DoneButton,ShiftButton,DeleteButton;
#endregion Variables
#region MainWinMethods
	/// <summary>
	/// The manager argument is not used in this body. It is passed only to the base constructor.
	/// </summary>
	public MessageWindowScreen(App.Widgets.WindowManager pMWin, App.Widgets.ScreenHost pMCol) : base(pMWin, pMCol)
	{
		// Clear all references before binding, so a null host leaves the screen fully unbound with
		// Device null.
		Device = null;
		OnLoad();
		// BindContext dereferences the host, so it is called only for a non-null host.
		if (pMCol != null)
		{
			BindContext(pMCol);
		}
		// Sets Device again from the window field when it is non-null. This covers a window
		// already present without a bound host, for example one set by the base constructor.
		if (window != null)
		{
			Device = window.Profile;
		}
	}
	/// <summary>
	/// Same sequence as the other constructor, without a window manager argument.
	/// </summary>
	public MessageWindowScreen(App.Widgets.ScreenHost pMCol) : base(pMCol)
	{
		Device = null;
		OnLoad();
		if (pMCol != null)
		{
			BindContext(pMCol);
		}
		if (window != null)
		{
			Device = window.Profile;
		}
	}
	/// <summary>
	/// LogCondition logs the check but does not stop execution. pMCol must be non-null, because
	/// it is dereferenced on the following lines. Device is set only when its window is available.
	/// </summary>
	public void BindContext(App.Widgets.ScreenHost pMCol)
	{
		global::Utilities.Log2.LogCondition(pMCol != null && pMCol.GetWindow() != null, "");
		base.BindContext(pMCol);
		// The window field is replaced by the host's window and may become null. Device follows it
		// on the next line, so both stay in step.
		window = pMCol.GetWindow();
		Device = window != null ? window.Profile : null;
	}
	/// <summary>
	/// Binds the host and then hands this control to the host together with the given desktop id.
	/// The result is whatever the host's call returns. A null host is only logged and then throws
	/// in BindContext.
	/// </summary>
	public bool AttachAndRun(App.Widgets.ScreenHost pMCol, App.Core.ScreenId pDesktop)
	{
		global::Utilities.Log2.LogCondition(pMCol != null, "");
		BindContext(pMCol);
		// The cast selects the Control-typed parameter of the host's A method.
		return pMCol.A(pDesktop, (App.Widgets.Control)this);
	}
	/// <summary>
	/// The data, redraw and event handlers have empty bodies, so these calls change nothing on this
	/// screen.
	/// </summary>
	public override void OnData(object pWin)
	{
	}
	public override void OnRedraw()
	{
	}
	public override void OnEvent(App.Widgets.InputEvent pWin)
	{
	}
	/// <summary>
	/// Returns false for every button and snapshot, including Done, Shift and Delete.
	/// </summary>
	public override bool OnCommand(App.Widgets.Button pButArg, App.Widgets.Button.ButtonSnapshot pButPushArg)
	{
		return false;
	}
#endregion MainWinMethods
#region Methods
	/// <summary>
	/// Returns true only when the full chain succeeds: a manager is present, it has a default
	/// desktop, and the "KeyInput" collection can be added. A window or control failure inside the
	/// chain does not turn the result false.
	/// </summary>
	public override bool OnHostReady(App.Widgets.WindowManager pMWin)
	{
		if (pMWin == null)
		{
			global::Utilities.Log2.LogStep("No mwin");
			return false;
		}
		// Passes the manager's default desktop explicitly. If that is null, CreateKeyInput asks
		// the manager for it again and fails if it is still missing.
		if (CreateKeyInput(pMWin, pMWin.N()) == null)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Returns the new collection, or null when there is no manager, no desktop or AddCollection
	/// fails. The layout comes from the manager, not from Device.
	/// </summary>
	public App.Widgets.WindowWorkspace CreateKeyInput(App.Widgets.WindowManager pMWin, App.Widgets.PopupCollectionManager pCurrentDesktop)
	{
		// Cleared first so that any early return leaves no stale collection behind.
		KeyInputCollection = null;
		if(pMWin == null)
		{
			global::Utilities.Log2.LogStep("No mwin");
			return null;
		}
		App.Widgets.PopupCollectionManager
			Desktop;
		// A caller-supplied desktop takes priority. Otherwise the manager's default desktop is
		// used, and null from that ends the call.
		if(pCurrentDesktop != null)
		{
			Desktop = pCurrentDesktop;
		} else
		{
			Desktop = pMWin.N();
			if(Desktop == null)
			{
				global::Utilities.Log2.LogStep("Could not get default desktop");
				return null;
			}
		}
		App.Widgets.WindowWorkspace
			theCol;
		// Adds a collection named "KeyInput" to the chosen desktop. The collection receives the
		// single window built below.
		theCol = Desktop.AddCollection("KeyInput");
		if(theCol != null)
		{
			bool
				isOK = false;
			// Sets the collection to the manager's layout. Each Create...Window method then calls
			// SetLayout again with its own layout value.
			theCol.SetLayout(pMWin.b());
			// The five checks are independent ifs, not else-ifs. A layout matches at most one of
			// them, so exactly one window builder runs for those five values.
			if (pMWin.b() == global::Utilities.DisplayProfile.Layout.Desktop)
			{
				CreateDesktopWindow(theCol);
				isOK = true;
			}
			if (pMWin.b() == global::Utilities.DisplayProfile.Layout.PhonePortrait)
			{
				CreatePhonePortraitWindow(theCol);
				isOK = true;
			}
			if (pMWin.b() == global::Utilities.DisplayProfile.Layout.PhoneLandscape)
			{
				CreatePhoneLandscapeWindow(theCol);
				isOK = true;
			}
			if (pMWin.b() == global::Utilities.DisplayProfile.Layout.TabletPortrait)
			{
				CreateTabletPortraitWindow(theCol);
				isOK = true;
			}
			if (pMWin.b() == global::Utilities.DisplayProfile.Layout.TabletLandscape)
			{
				CreateTabletLandscapeWindow(theCol);
				isOK = true;
			}
			if (!isOK && pMWin.b() == global::Utilities.DisplayProfile.Layout.TabletPortrait)
			{
				CreatePhonePortraitWindow(theCol);
				isOK = true;
			}
			if (!isOK && pMWin.b() == global::Utilities.DisplayProfile.Layout.TabletLandscape)
			{
				CreatePhoneLandscapeWindow(theCol);
				isOK = true;
			}
			// Reached only for a layout other than the five handled ones. For such a value the
			// collection first gets that layout, and CreateDesktopWindow then overwrites it with
			// Desktop.
			if(!isOK)
			{
				CreateDesktopWindow(theCol);
				isOK = true;
			}
		} else
		{
			global::Utilities.Log2.LogStep("Could not create collection 'KeyInput'");
			return null;
		}
		// The builder's returned window is not checked. The collection is stored and returned even
		// when AddWindow failed, so a non-null result means only that the collection exists.
		KeyInputCollection = theCol;
		return theCol;
	}
	/// <summary>
	/// Rebuilds the controls of an existing window for the given layout, without adding a window or
	/// touching the collection layout. Unhandled layouts get the desktop controls.
	/// </summary>
	public bool ApplyKeyLayout(global::Utilities.DisplayProfile.Layout pLayout, App.Widgets.Window pWin)
	{
		if (pWin == null)
		{
			global::Utilities.Log2.LogNoteF(null);
			return false;
		}
		bool
			isOK = false;
		// Same independent dispatch as in CreateKeyInput. For example, TabletLandscape runs
		// BuildTabletLandscapeControls, sets isOK, and skips the later checks.
		if (pLayout == global::Utilities.DisplayProfile.Layout.Desktop)
		{
			BuildDesktopControls(pWin);
			isOK = true;
		}
		if (pLayout == global::Utilities.DisplayProfile.Layout.PhonePortrait)
		{
			BuildPhonePortraitControls(pWin);
			isOK = true;
		}
		if (pLayout == global::Utilities.DisplayProfile.Layout.PhoneLandscape)
		{
			BuildPhoneLandscapeControls(pWin);
			isOK = true;
		}
		if (pLayout == global::Utilities.DisplayProfile.Layout.TabletPortrait)
		{
			BuildTabletPortraitControls(pWin);
			isOK = true;
		}
		if (pLayout == global::Utilities.DisplayProfile.Layout.TabletLandscape)
		{
			BuildTabletLandscapeControls(pWin);
			isOK = true;
		}
		if (!isOK && pLayout == global::Utilities.DisplayProfile.Layout.TabletPortrait)
		{
			BuildPhonePortraitControls(pWin);
			isOK = true;
		}
		if (!isOK && pLayout == global::Utilities.DisplayProfile.Layout.TabletLandscape)
		{
			BuildPhoneLandscapeControls(pWin);
			isOK = true;
		}
		if (!isOK)
		{
			BuildDesktopControls(pWin);
			isOK = true;
		}
		// The builders' own results are ignored. The method therefore returns true whenever pWin
		// is non-null, even if some controls could not be created.
		return isOK;
	}
	/// <summary>
	/// Adds "MainWin" to the given collection with the Desktop layout and builds its controls. The
	/// caller's collection must be non-null, because it is dereferenced without a check.
	/// </summary>
	public App.Widgets.Window CreateDesktopWindow(App.Widgets.WindowWorkspace pDesk)
	{
		// Cleared first so that a failed AddWindow leaves MainWindow null instead of pointing at
		// an earlier window.
		MainWindow = null;
		App.Widgets.Window.WindowOptions
			WinSet = new App.Widgets.Window.WindowOptions
				{
					_Anchor = App.Widgets.Window.WindowAnchor2.Standard, _XAdd = 0f, _YAdd = 0f, _WidthAdd = 640f, _HeightAdd = 480f, _BackOpt = App.Widgets.Window.WindowAnchor.BWG, _HasBackSides = false,
					_HasBackTop = false, _HasBackBottom = false, _TextBack = "MWIN_TEXBUT_NONE", _BackColor = null, _OutlineColor = null, _TextBackOn = "MWIN_TEXBUT_NONE",
					_Font = "MWIN_FONT_DEFAULT", _OverlayBackColor = null, _OverlayBackOutlineColor = null, _OverlayBackOnColor = null, _TextColor = null, _TextOutlineColor = null,
					_BackTypeOverride = null
				};
		// Sets the collection's layout before the window is added. When CreateKeyInput falls back
		// to this method, this overrides the layout it set earlier.
		pDesk.SetLayout(global::Utilities.DisplayProfile.Layout.Desktop);
		MainWindow = pDesk.AddWindow("MainWin", WinSet);
		if(MainWindow == null)
		{
			global::Utilities.Log2.LogStep("Could not add window");
			return null;
		}
		// The four values passed here are all zero on desktop, all one for phones, and 0, 0, 0, 1
		// for tablets. The two-value, alignment and B calls are the same in all five window
		// methods.
		MainWindow.A(0f, 0f, 0f, 0f);
		MainWindow.A(1f, 1f);
		MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.None);
		MainWindow.B(0f, 0f);
		// A failed control build is only logged. The window stays added and is still returned to
		// the caller.
		if (!BuildDesktopControls(MainWindow))
		{
			global::Utilities.Log2.LogStep("Could not add buttons to window");
		}
		// Depends on Device being bound; see the Device field.
		if (Device.ScreenMetrics.IsDesktop)
		{
			MainWindow.A(true, true);
		}
		// Hands this screen to the window after its controls exist, in the same way in all five
		// window methods.
		MainWindow.A((App.Widgets.Control)this);
		return MainWindow;
	}
	/// <summary>
	/// Adds the eight controls in a fixed order and returns false if any one could not be created.
	/// Creation continues after a failure, so the controls that did succeed stay in the window and
	/// in the fields.
	/// </summary>
	public bool BuildDesktopControls(App.Widgets.Window pWin)
	{
		// Reset before the null check, so a null window also leaves every control field null.
		BackgroundControl = null;
		TitleControl = null;
		MessageControl = null;
		TextControl = null;
		KeysBackground = null;
		DoneButton = null;
		ShiftButton = null;
		DeleteButton = null;
		if(pWin == null)
		{
			global::Utilities.Log2.LogStep("No window");
			return false;
		}
		// Starts as true and only ever moves to false, so a single failed control is enough to
		// fail the whole build.
		bool
			isOK = true;
		// The last four numbers give position and size. The background starts at 0, 0 and covers
		// 640 by 480, the same size as the window options.
		BackgroundControl = pWin.Bm().A("Bg", App.Widgets.Button.ButtonKind.Space, "Back1", "", 0f, 0f, 640f, 480f);
		if(BackgroundControl != null)
		{
			BackgroundControl.a("Main");
			BackgroundControl.B(1f, 1f, 1f, 1f);
			BackgroundControl.b(1f, 1f);
			BackgroundControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The content column starts at 100 and is 440 wide, so it ends at 540 and is centred in
		// 640. The title covers 10 to 50, the message 50 to 90 and the text 90 to 130.
		TitleControl = pWin.Bm().A("Title", App.Widgets.Button.ButtonKind.Space, "Back2", "Title", 100f, 10f, 440f, 40f);
		if(TitleControl != null)
		{
			TitleControl.a("Main");
			TitleControl.B(1f, 1f, 1f, .8f);
			TitleControl.b(1f, 1f);
			TitleControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		MessageControl = pWin.Bm().A("Message", App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Optional Message", 100f, 50f, 440f, 40f);
		if(MessageControl != null)
		{
			MessageControl.a("Main");
			MessageControl.B(1f, 1f, 1f, .8f);
			MessageControl.b(1f, 1f);
			MessageControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The text control is the only one given 1.6, 1.6 in its lowercase b call. The other
		// desktop controls get 1, 1.
		TextControl = pWin.Bm().A("Text", App.Widgets.Button.ButtonKind.Space, "Back1", "Text", 100f, 90f, 440f, 40f);
		if(TextControl != null)
		{
			TextControl.a("Main");
			TextControl.B(1f, 1f, 1f, .8f);
			TextControl.b(1.6f, 1.6f);
			TextControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The key panel covers 137.5 to 342.5 (137.5 + 205), which leaves gaps of 7.5 above it and
		// 22.5 before the buttons at 365.
		KeysBackground = pWin.Bm().A("KeysBack", App.Widgets.Button.ButtonKind.Space, "Back1", "", 100f, 137.5f, 440f, 205f);
		if(KeysBackground != null)
		{
			KeysBackground.a("Main");
			KeysBackground.B(1f, 1f, 1f, .8f);
			KeysBackground.b(1f, 1f);
			KeysBackground.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// Done covers 275 to 365, so its centre of 320 is half of 640. Unlike the phone and tablet
		// builders, the desktop buttons get no E(true) call.
		DoneButton = pWin.Bm().A("Done", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Done", 275f, 365f, 90f, 30f);
		if(DoneButton != null)
		{
			DoneButton.a("Main");
			DoneButton.B(1f, 1f, 1f, .8f);
			DoneButton.b(1f, 1f);
			DoneButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		// Shift sits at the left edge of the column, at 100 to 160.
		ShiftButton = pWin.Bm().A("Shift", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Shift", 100f, 365f, 60f, 30f);
		if(ShiftButton != null)
		{
			ShiftButton.a("Main");
			ShiftButton.B(1f, 1f, 1f, .8f);
			ShiftButton.b(1f, 1f);
			ShiftButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		// Delete covers 480 to 540, so it ends flush with the column's right edge at 540.
		DeleteButton = pWin.Bm().A("Del", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 480f, 365f, 60f, 30f);
		if(DeleteButton != null)
		{
			DeleteButton.a("Main");
			DeleteButton.B(1f, 1f, 1f, .8f);
			DeleteButton.b(1f, 1f);
			DeleteButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		// Only one summary line is logged, whichever controls failed.
		if(!isOK)
		{
			global::Utilities.Log2.LogStep("Could not add button(s) to window");
			return false;
		}
		return true;
	}
	/// <summary>
	/// Uses the same window options and flow as the desktop method, but with the PhonePortrait
	/// layout, all-ones window values and the phone-portrait control builder.
	/// </summary>
	public App.Widgets.Window CreatePhonePortraitWindow(App.Widgets.WindowWorkspace pDesk)
	{
		MainWindow = null;
		App.Widgets.Window.WindowOptions
			WinSet = new App.Widgets.Window.WindowOptions
				{
					_Anchor = App.Widgets.Window.WindowAnchor2.Standard, _XAdd = 0f, _YAdd = 0f, _WidthAdd = 640f, _HeightAdd = 480f, _BackOpt = App.Widgets.Window.WindowAnchor.BWG, _HasBackSides = false,
					_HasBackTop = false, _HasBackBottom = false, _TextBack = "MWIN_TEXBUT_NONE", _BackColor = null, _OutlineColor = null, _TextBackOn = "MWIN_TEXBUT_NONE",
					_Font = "MWIN_FONT_DEFAULT", _OverlayBackColor = null, _OverlayBackOutlineColor = null, _OverlayBackOnColor = null, _TextColor = null, _TextOutlineColor = null,
					_BackTypeOverride = null
				};
		pDesk.SetLayout(global::Utilities.DisplayProfile.Layout.PhonePortrait);
		MainWindow = pDesk.AddWindow("MainWin", WinSet);
		if(MainWindow == null)
		{
			global::Utilities.Log2.LogStep("Could not add window");
			return null;
		}
		MainWindow.A(1f, 1f, 1f, 1f);
		MainWindow.A(1f, 1f);
		MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.None);
		MainWindow.B(0f, 0f);
		if (!BuildPhonePortraitControls(MainWindow))
		{
			global::Utilities.Log2.LogStep("Could not add buttons to window");
		}
		if (Device.ScreenMetrics.IsDesktop)
		{
			MainWindow.A(true, true);
		}
		MainWindow.A((App.Widgets.Control)this);
		return MainWindow;
	}
	/// <summary>
	/// Same creation and failure rules as the desktop builder, with a wider 560 column and taller
	/// buttons.
	/// </summary>
	public bool BuildPhonePortraitControls(App.Widgets.Window pWin)
	{
		BackgroundControl = null;
		TitleControl = null;
		MessageControl = null;
		TextControl = null;
		KeysBackground = null;
		DoneButton = null;
		ShiftButton = null;
		DeleteButton = null;
		if(pWin == null)
		{
			global::Utilities.Log2.LogStep("No window");
			return false;
		}
		bool
			isOK = true;
		BackgroundControl = pWin.Bm().A("Bg", App.Widgets.Button.ButtonKind.Space, "Back1", "", 0f, 0f, 640f, 480f);
		if(BackgroundControl != null)
		{
			BackgroundControl.a("Main");
			BackgroundControl.B(1f, 1f, 1f, 1f);
			// In both phone layouts the background gets 2.5, 1.5 here. The desktop and tablet
			// backgrounds get 1, 1.
			BackgroundControl.b(2.5f, 1.5f);
			BackgroundControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The column runs from 40 to 600, leaving a 40 margin on each side of the 640 width.
		TitleControl = pWin.Bm().A("Title", App.Widgets.Button.ButtonKind.Space, "Back2", "Title", 40f, 10f, 560f, 40f);
		if(TitleControl != null)
		{
			TitleControl.a("Main");
			TitleControl.B(1f, 1f, 1f, .8f);
			TitleControl.b(1f, 1f);
			TitleControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		MessageControl = pWin.Bm().A("Message", App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Optional Message", 40f, 50f, 560f, 40f);
		if(MessageControl != null)
		{
			MessageControl.a("Main");
			MessageControl.B(1f, 1f, 1f, .8f);
			MessageControl.b(1f, 1f);
			MessageControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		TextControl = pWin.Bm().A("Text", App.Widgets.Button.ButtonKind.Space, "Back1", "Text", 40f, 90f, 560f, 40f);
		if(TextControl != null)
		{
			TextControl.a("Main");
			TextControl.B(1f, 1f, 1f, .8f);
			TextControl.b(1.3f, 1.3f);
			TextControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The key panel covers 140 to 420, so it is 280 tall, the largest panel of the five
		// layouts.
		KeysBackground = pWin.Bm().A("KeysBack", App.Widgets.Button.ButtonKind.Space, "Back1", "", 40f, 140f, 560f, 280f);
		if(KeysBackground != null)
		{
			KeysBackground.a("Main");
			KeysBackground.B(1f, 1f, 1f, .8f);
			KeysBackground.b(1f, 1f);
			KeysBackground.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The buttons cover 430 to 475, which still fits inside the 480 height. Done covers 220 to
		// 420 and is centred on 320.
		DoneButton = pWin.Bm().A("Done", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Done", 220f, 430f, 200f, 45f);
		if(DoneButton != null)
		{
			// E(true) is applied before the other settings on every phone and tablet button.
			DoneButton.E(true);
			DoneButton.a("Main");
			DoneButton.B(1f, 1f, 1f, .8f);
			DoneButton.b(1f, 1f);
			DoneButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		// Shift covers 50 to 150 and Delete covers 490 to 590, each 10 inside the 40 to 600
		// column.
		ShiftButton = pWin.Bm().A("Shift", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Shift", 50f, 430f, 100f, 45f);
		if(ShiftButton != null)
		{
			ShiftButton.E(true);
			ShiftButton.a("Main");
			ShiftButton.B(1f, 1f, 1f, .8f);
			ShiftButton.b(1f, 1f);
			ShiftButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		DeleteButton = pWin.Bm().A("Del", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 490f, 430f, 100f, 45f);
		if(DeleteButton != null)
		{
			DeleteButton.E(true);
			DeleteButton.a("Main");
			DeleteButton.B(1f, 1f, 1f, .8f);
			DeleteButton.b(1f, 1f);
			DeleteButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		if(!isOK)
		{
			global::Utilities.Log2.LogStep("Could not add button(s) to window");
			return false;
		}
		return true;
	}
	/// <summary>
	/// Same flow as the phone portrait method, with the PhoneLandscape layout and the
	/// phone-landscape builder.
	/// </summary>
	public App.Widgets.Window CreatePhoneLandscapeWindow(App.Widgets.WindowWorkspace pDesk)
	{
		MainWindow = null;
		App.Widgets.Window.WindowOptions
			WinSet = new App.Widgets.Window.WindowOptions
				{
					_Anchor = App.Widgets.Window.WindowAnchor2.Standard, _XAdd = 0f, _YAdd = 0f, _WidthAdd = 640f, _HeightAdd = 480f, _BackOpt = App.Widgets.Window.WindowAnchor.BWG, _HasBackSides = false,
					_HasBackTop = false, _HasBackBottom = false, _TextBack = "MWIN_TEXBUT_NONE", _BackColor = null, _OutlineColor = null, _TextBackOn = "MWIN_TEXBUT_NONE",
					_Font = "MWIN_FONT_DEFAULT", _OverlayBackColor = null, _OverlayBackOutlineColor = null, _OverlayBackOnColor = null, _TextColor = null, _TextOutlineColor = null,
					_BackTypeOverride = null
				};
		pDesk.SetLayout(global::Utilities.DisplayProfile.Layout.PhoneLandscape);
		MainWindow = pDesk.AddWindow("MainWin", WinSet);
		if(MainWindow == null)
		{
			global::Utilities.Log2.LogStep("Could not add window");
			return null;
		}
		MainWindow.A(1f, 1f, 1f, 1f);
		MainWindow.A(1f, 1f);
		MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.None);
		MainWindow.B(0f, 0f);
		if (!BuildPhoneLandscapeControls(MainWindow))
		{
			global::Utilities.Log2.LogStep("Could not add buttons to window");
		}
		if (Device.ScreenMetrics.IsDesktop)
		{
			MainWindow.A(true, true);
		}
		MainWindow.A((App.Widgets.Control)this);
		return MainWindow;
	}
	/// <summary>
	/// A wider variant of the phone portrait builder, with 10 margins and the same scale values.
	/// </summary>
	public bool BuildPhoneLandscapeControls(App.Widgets.Window pWin)
	{
		BackgroundControl = null;
		TitleControl = null;
		MessageControl = null;
		TextControl = null;
		KeysBackground = null;
		DoneButton = null;
		ShiftButton = null;
		DeleteButton = null;
		if(pWin == null)
		{
			global::Utilities.Log2.LogStep("No window");
			return false;
		}
		bool
			isOK = true;
		BackgroundControl = pWin.Bm().A("Bg", App.Widgets.Button.ButtonKind.Space, "Back1", "", 0f, 0f, 640f, 480f);
		if(BackgroundControl != null)
		{
			BackgroundControl.a("Main");
			BackgroundControl.B(1f, 1f, 1f, 1f);
			BackgroundControl.b(2.5f, 1.5f);
			BackgroundControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The column runs from 10 to 630, leaving a 10 margin on each side.
		TitleControl = pWin.Bm().A("Title", App.Widgets.Button.ButtonKind.Space, "Back2", "Title", 10f, 10f, 620f, 40f);
		if(TitleControl != null)
		{
			TitleControl.a("Main");
			TitleControl.B(1f, 1f, 1f, .8f);
			TitleControl.b(1f, 1f);
			TitleControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		MessageControl = pWin.Bm().A("Message", App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Optional Message", 10f, 50f, 620f, 40f);
		if(MessageControl != null)
		{
			MessageControl.a("Main");
			MessageControl.B(1f, 1f, 1f, .8f);
			MessageControl.b(1f, 1f);
			MessageControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		TextControl = pWin.Bm().A("Text", App.Widgets.Button.ButtonKind.Space, "Back1", "Text", 10f, 90f, 620f, 40f);
		if(TextControl != null)
		{
			TextControl.a("Main");
			TextControl.B(1f, 1f, 1f, .8f);
			TextControl.b(1.3f, 1.3f);
			TextControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The key panel covers 140 to 390, which leaves a 10 gap before the buttons at 400.
		KeysBackground = pWin.Bm().A("KeysBack", App.Widgets.Button.ButtonKind.Space, "Back1", "", 10f, 140f, 620f, 250f);
		if(KeysBackground != null)
		{
			KeysBackground.a("Main");
			KeysBackground.B(1f, 1f, 1f, .8f);
			KeysBackground.b(1f, 1f);
			KeysBackground.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The buttons are 50 tall and cover 400 to 450. Shift covers 20 to 120, Done 220 to 420,
		// and Delete 520 to 620.
		DoneButton = pWin.Bm().A("Done", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Done", 220f, 400f, 200f, 50f);
		if(DoneButton != null)
		{
			DoneButton.E(true);
			DoneButton.a("Main");
			DoneButton.B(1f, 1f, 1f, .8f);
			DoneButton.b(1f, 1f);
			DoneButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		ShiftButton = pWin.Bm().A("Shift", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Shift", 20f, 400f, 100f, 50f);
		if(ShiftButton != null)
		{
			ShiftButton.E(true);
			ShiftButton.a("Main");
			ShiftButton.B(1f, 1f, 1f, .8f);
			ShiftButton.b(1f, 1f);
			ShiftButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		DeleteButton = pWin.Bm().A("Del", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 520f, 400f, 100f, 50f);
		if(DeleteButton != null)
		{
			DeleteButton.E(true);
			DeleteButton.a("Main");
			DeleteButton.B(1f, 1f, 1f, .8f);
			DeleteButton.b(1f, 1f);
			DeleteButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		if(!isOK)
		{
			global::Utilities.Log2.LogStep("Could not add button(s) to window");
			return false;
		}
		return true;
	}
	/// <summary>
	/// Same flow as the desktop method, with the TabletPortrait layout, window values 0, 0, 0, 1
	/// and the tablet-portrait builder.
	/// </summary>
	public App.Widgets.Window CreateTabletPortraitWindow(App.Widgets.WindowWorkspace pDesk)
	{
		MainWindow = null;
		App.Widgets.Window.WindowOptions
			WinSet = new App.Widgets.Window.WindowOptions
				{
					_Anchor = App.Widgets.Window.WindowAnchor2.Standard, _XAdd = 0f, _YAdd = 0f, _WidthAdd = 640f, _HeightAdd = 480f, _BackOpt = App.Widgets.Window.WindowAnchor.BWG, _HasBackSides = false,
					_HasBackTop = false, _HasBackBottom = false, _TextBack = "MWIN_TEXBUT_NONE", _BackColor = null, _OutlineColor = null, _TextBackOn = "MWIN_TEXBUT_NONE",
					_Font = "MWIN_FONT_DEFAULT", _OverlayBackColor = null, _OverlayBackOutlineColor = null, _OverlayBackOnColor = null, _TextColor = null, _TextOutlineColor = null,
					_BackTypeOverride = null
				};
		pDesk.SetLayout(global::Utilities.DisplayProfile.Layout.TabletPortrait);
		MainWindow = pDesk.AddWindow("MainWin", WinSet);
		if(MainWindow == null)
		{
			global::Utilities.Log2.LogStep("Could not add window");
			return null;
		}
		MainWindow.A(0f, 0f, 0f, 1f);
		MainWindow.A(1f, 1f);
		MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.None);
		MainWindow.B(0f, 0f);
		if (!BuildTabletPortraitControls(MainWindow))
		{
			global::Utilities.Log2.LogStep("Could not add buttons to window");
		}
		if (Device.ScreenMetrics.IsDesktop)
		{
			MainWindow.A(true, true);
		}
		MainWindow.A((App.Widgets.Control)this);
		return MainWindow;
	}
	/// <summary>
	/// Unlike the desktop and phone builders, the tablet portrait background does not fill the
	/// window. It is a panel in the lower part of the window.
	/// </summary>
	public bool BuildTabletPortraitControls(App.Widgets.Window pWin)
	{
		BackgroundControl = null;
		TitleControl = null;
		MessageControl = null;
		TextControl = null;
		KeysBackground = null;
		DoneButton = null;
		ShiftButton = null;
		DeleteButton = null;
		if(pWin == null)
		{
			global::Utilities.Log2.LogStep("No window");
			return false;
		}
		bool
			isOK = true;
		// The panel covers 20 to 620 across and 180 to 475 down (180 + 295), and every other
		// control lies inside it.
		BackgroundControl = pWin.Bm().A("Bg", App.Widgets.Button.ButtonKind.Space, "Back1", "", 20f, 180f, 600f, 295f);
		if(BackgroundControl != null)
		{
			BackgroundControl.a("Main");
			BackgroundControl.B(1f, 1f, 1f, 1f);
			BackgroundControl.b(1f, 1f);
			BackgroundControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The title, message and text rows are 25 tall, at 190, 220 and 250, so each row starts 5
		// below the one before it ends.
		TitleControl = pWin.Bm().A("Title", App.Widgets.Button.ButtonKind.Space, "Back2", "Title", 40f, 190f, 560f, 25f);
		if(TitleControl != null)
		{
			TitleControl.a("Main");
			TitleControl.B(1f, 1f, 1f, .8f);
			TitleControl.b(1f, 1f);
			TitleControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		MessageControl = pWin.Bm().A("Message", App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Optional Message", 40f, 220f, 560f, 25f);
		if(MessageControl != null)
		{
			MessageControl.a("Main");
			MessageControl.B(1f, 1f, 1f, .8f);
			MessageControl.b(1f, 1f);
			MessageControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		TextControl = pWin.Bm().A("Text", App.Widgets.Button.ButtonKind.Space, "Back1", "Text", 40f, 250f, 560f, 25f);
		if(TextControl != null)
		{
			TextControl.a("Main");
			TextControl.B(1f, 1f, 1f, .8f);
			TextControl.b(1.6f, 1.6f);
			TextControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The key panel covers 285 to 425, and the buttons start 10 below it at 435.
		KeysBackground = pWin.Bm().A("KeysBack", App.Widgets.Button.ButtonKind.Space, "Back1", "", 40f, 285f, 560f, 140f);
		if(KeysBackground != null)
		{
			KeysBackground.a("Main");
			KeysBackground.B(1f, 1f, 1f, .8f);
			KeysBackground.b(1f, 1f);
			KeysBackground.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The buttons cover 435 to 465, which ends 10 above the panel's bottom edge at 475.
		DoneButton = pWin.Bm().A("Done", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Done", 220f, 435f, 200f, 30f);
		if(DoneButton != null)
		{
			DoneButton.E(true);
			DoneButton.a("Main");
			DoneButton.B(1f, 1f, 1f, .8f);
			DoneButton.b(1f, 1f);
			DoneButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		ShiftButton = pWin.Bm().A("Shift", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Shift", 50f, 435f, 100f, 30f);
		if(ShiftButton != null)
		{
			ShiftButton.E(true);
			ShiftButton.a("Main");
			ShiftButton.B(1f, 1f, 1f, .8f);
			ShiftButton.b(1f, 1f);
			ShiftButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		DeleteButton = pWin.Bm().A("Del", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 490f, 435f, 100f, 30f);
		if(DeleteButton != null)
		{
			DeleteButton.E(true);
			DeleteButton.a("Main");
			DeleteButton.B(1f, 1f, 1f, .8f);
			DeleteButton.b(1f, 1f);
			DeleteButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		if(!isOK)
		{
			global::Utilities.Log2.LogStep("Could not add button(s) to window");
			return false;
		}
		return true;
	}
	/// <summary>
	/// Same flow as the tablet portrait method, with the TabletLandscape layout and the
	/// tablet-landscape builder.
	/// </summary>
	public App.Widgets.Window CreateTabletLandscapeWindow(App.Widgets.WindowWorkspace pDesk)
	{
		MainWindow = null;
		App.Widgets.Window.WindowOptions
			WinSet = new App.Widgets.Window.WindowOptions
				{
					_Anchor = App.Widgets.Window.WindowAnchor2.Standard, _XAdd = 0f, _YAdd = 0f, _WidthAdd = 640f, _HeightAdd = 480f, _BackOpt = App.Widgets.Window.WindowAnchor.BWG, _HasBackSides = false,
					_HasBackTop = false, _HasBackBottom = false, _TextBack = "MWIN_TEXBUT_NONE", _BackColor = null, _OutlineColor = null, _TextBackOn = "MWIN_TEXBUT_NONE",
					_Font = "MWIN_FONT_DEFAULT", _OverlayBackColor = null, _OverlayBackOutlineColor = null, _OverlayBackOnColor = null, _TextColor = null, _TextOutlineColor = null,
					_BackTypeOverride = null
				};
		pDesk.SetLayout(global::Utilities.DisplayProfile.Layout.TabletLandscape);
		MainWindow = pDesk.AddWindow("MainWin", WinSet);
		if(MainWindow == null)
		{
			global::Utilities.Log2.LogStep("Could not add window");
			return null;
		}
		MainWindow.A(0f, 0f, 0f, 1f);
		MainWindow.A(1f, 1f);
		MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.None);
		MainWindow.B(0f, 0f);
		if (!BuildTabletLandscapeControls(MainWindow))
		{
			global::Utilities.Log2.LogStep("Could not add buttons to window");
		}
		if (Device.ScreenMetrics.IsDesktop)
		{
			MainWindow.A(true, true);
		}
		MainWindow.A((App.Widgets.Control)this);
		return MainWindow;
	}
	/// <summary>
	/// Like the tablet portrait builder, this lays out a panel smaller than the window, with
	/// 40-tall rows.
	/// </summary>
	public bool BuildTabletLandscapeControls(App.Widgets.Window pWin)
	{
		BackgroundControl = null;
		TitleControl = null;
		MessageControl = null;
		TextControl = null;
		KeysBackground = null;
		DoneButton = null;
		ShiftButton = null;
		DeleteButton = null;
		if(pWin == null)
		{
			global::Utilities.Log2.LogStep("No window");
			return false;
		}
		bool
			isOK = true;
		// The panel covers 50 to 590 across and 140 to 475 down (140 + 335).
		BackgroundControl = pWin.Bm().A("Bg", App.Widgets.Button.ButtonKind.Space, "Back1", "", 50f, 140f, 540f, 335f);
		if(BackgroundControl != null)
		{
			BackgroundControl.a("Main");
			BackgroundControl.B(1f, 1f, 1f, 1f);
			BackgroundControl.b(1f, 1f);
			BackgroundControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The content column covers 60 to 580, 10 inside each side of the panel. The rows are at
		// 150, 190 and 230.
		TitleControl = pWin.Bm().A("Title", App.Widgets.Button.ButtonKind.Space, "Back2", "Title", 60f, 150f, 520f, 40f);
		if(TitleControl != null)
		{
			TitleControl.a("Main");
			TitleControl.B(1f, 1f, 1f, .8f);
			TitleControl.b(1f, 1f);
			TitleControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		MessageControl = pWin.Bm().A("Message", App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Optional Message", 60f, 190f, 520f, 40f);
		if(MessageControl != null)
		{
			MessageControl.a("Main");
			MessageControl.B(1f, 1f, 1f, .8f);
			MessageControl.b(1f, 1f);
			MessageControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		TextControl = pWin.Bm().A("Text", App.Widgets.Button.ButtonKind.Space, "Back1", "Text", 60f, 230f, 520f, 40f);
		if(TextControl != null)
		{
			TextControl.a("Main");
			TextControl.B(1f, 1f, 1f, .8f);
			TextControl.b(1.6f, 1.6f);
			TextControl.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		// The key panel covers 280 to 420, and the buttons start 10 below it at 430.
		KeysBackground = pWin.Bm().A("KeysBack", App.Widgets.Button.ButtonKind.Space, "Back1", "", 60f, 280f, 520f, 140f);
		if(KeysBackground != null)
		{
			KeysBackground.a("Main");
			KeysBackground.B(1f, 1f, 1f, .8f);
			KeysBackground.b(1f, 1f);
			KeysBackground.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		} else
		{
			isOK = false;
		}
		// The buttons cover 430 to 465. Shift covers 60 to 160 and Delete 480 to 580, matching the
		// column's edges.
		DoneButton = pWin.Bm().A("Done", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Done", 220f, 430f, 200f, 35f);
		if(DoneButton != null)
		{
			DoneButton.E(true);
			DoneButton.a("Main");
			DoneButton.B(1f, 1f, 1f, .8f);
			DoneButton.b(1f, 1f);
			DoneButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		ShiftButton = pWin.Bm().A("Shift", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Shift", 60f, 430f, 100f, 35f);
		if(ShiftButton != null)
		{
			ShiftButton.E(true);
			ShiftButton.a("Main");
			ShiftButton.B(1f, 1f, 1f, .8f);
			ShiftButton.b(1f, 1f);
			ShiftButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		DeleteButton = pWin.Bm().A("Del", App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 480f, 430f, 100f, 35f);
		if(DeleteButton != null)
		{
			DeleteButton.E(true);
			DeleteButton.a("Main");
			DeleteButton.B(1f, 1f, 1f, .8f);
			DeleteButton.b(1f, 1f);
			DeleteButton.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
		}
		else
		{
			isOK = false;
		}
		if(!isOK)
		{
			global::Utilities.Log2.LogStep("Could not add button(s) to window");
			return false;
		}
		return true;
	}
#endregion Methods
#region CleanUp
	/// <summary>
	/// Clears every reference this screen holds. It does not remove the collection, window or
	/// controls from their owners. The constructors call it before binding, so no field is read
	/// before it has been cleared.
	/// </summary>
	public override void OnLoad()
	{
		KeyInputCollection = null;
		MainWindow = null;
		BackgroundControl = null;
		TitleControl = null;
		MessageControl = null;
		TextControl = null;
		KeysBackground = null;
		DoneButton = null;
		ShiftButton = null;
		DeleteButton = null;
	}
#endregion CleanUp
}
}
