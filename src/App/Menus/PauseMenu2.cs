/*
 * Builds and keeps the pause window of a networked game: a workspace collection named
 * "PausedMpGame" holding one "MainWin" window, filled with resume, options, logs, quit and chat
 * buttons, a face icon, and rules and chat-history panels. Control runs from OnHostReady into
 * CreatePausedCollection, which reads the window manager's layout and picks one window builder.
 * Each window builder sets the workspace layout, adds the window, then calls its matching button
 * builder, which replaces every widget field. MainWindow and the widget fields are shared state
 * that the latest build overwrites and OnLoad clears. Screen must be set by binding to a host
 * before any window is built, because every window builder reads its border setting.
 */
using System.Runtime.CompilerServices;

using Utilities;
using App.Core;
using App.Widgets;
using App.Menus;

namespace App.Menus
{
	// Paused multiplayer game window class
	public class PauseMenu2 : Control
	{
		// Display profile this window uses
		public DisplayProfile Screen;

		// window layout / customizer
		public WindowWorkspace PausedCollection;

		/// <summary>
		///  "MainWin" window of the collection
		/// </summary>
		public Window MainWindow;

		// Resume button
		public Button ResumeButton;

		// Options button
		public Button OptionsButton;

		// Rules frame
		public PushButton RulesFrame;

		// Rules details box
		public DetailsBox RulesButton;

		// Buttons
		public Button LogsButton;
		/// <summary>
		/// Like the widget fields above, QuitButton and the fields below hold the widgets of the
		/// most recent Add*Buttons call. Each such call first sets all ten to null, so a field is
		/// null when its widget failed to add or when the window passed in was null.
		/// </summary>
		public Button QuitButton;
		public Button ChatButton;

		/// <summary>
		/// A push button used as a panel, showing placeholder text over a white fill at 0.75 alpha,
		/// with text alignment set to None.
		/// </summary>
		public PushButton ChatHistoryFrame;

		/// <summary>
		/// Built in all five layouts but hidden in the desktop and both tablet layouts. Only the
		/// phone layouts leave it visible, and they hide the rules frame and details box instead.
		/// </summary>
		public Button ShowRulesButton;
		/// <summary>
		/// Carries empty text and shows the standard face overlay, and sits beside ChatButton on
		/// the bottom row in every layout.
		/// </summary>
		public Button ChatFaceButton;

		/// <summary>
		/// Runs OnLoad before binding so all widget fields start out null, then binds to the host
		/// when one is given. Screen is read from window afterwards, so with a null host it stays
		/// null unless window already holds a window.
		/// </summary>
		public PauseMenu2( WindowManager mw, ScreenHost parentWin ) : base( mw, parentWin )
		{
			Screen = null;
			// OnLoad clears the collection, window and widget fields but not Screen, which is why
			// Screen is cleared on its own just above.
			OnLoad();

			if ( parentWin != null ) BindContext( parentWin );
			// When parentWin was given, BindContext has already set Screen the same way, so this
			// line only changes anything when parentWin is null.
			if ( window != null ) Screen = window.Profile;
		}

		/// <summary>
		/// Runs the same sequence as the other constructor, for callers that have no window manager
		/// to hand to the base class.
		/// </summary>
		public PauseMenu2( ScreenHost parentWin ) : base( parentWin )
		{
			Screen = null;
			OnLoad();

			if ( parentWin != null ) BindContext( parentWin );
			if ( window != null ) Screen = window.Profile;
		}

		/// <summary>
		/// Set the parent window to use for any other window.
		/// </summary>
		public void BindContext( ScreenHost wr )
		{
			// The check is logged and nothing returns early, so the line after
			// base.BindContext still dereferences wr. Callers must pass a host.
			Log2.LogCondition( ( wr != null && wr.GetWindow() != null ), "" );
			// BindContext carries no override modifier, so it hides the base method. A call made
			// through a Control-typed reference runs only the base binding and skips the window
			// and Screen updates below. The constructors and BindAndOpen call this version
			// directly.
			base.BindContext( wr );

			window = wr.GetWindow();
			// Screen follows the host's window and becomes null when the host returns no window.
			// Building a window later therefore needs a host whose window exists and carries a
			// profile.
			Screen = window != null ? window.Profile : null;
		}

		public bool BindAndOpen( ScreenHost wr, ScreenId opt )
		{
			Log2.LogCondition( wr != null, "" );
			// Binds first, so window and Screen come from wr before the host is asked to open this
			// control under opt.
			BindContext( wr );
			// Returns whatever wr.Open reports, unchanged. The control is passed as a Control, so
			// the host receives it through the base type.
			return wr.Open( opt, (Control)this );
		}

		/// <summary>
		/// The data, redraw and input handlers do nothing. OnCommand below returns false for every
		/// button, so presses on the widgets built here are not acted on by this class.
		/// </summary>
		public override void OnData( object sender ) {  }

		public override void OnRedraw()	{ }

		public override void OnEvent( InputEvent ev ) { }

		/// <summary>
		/// Returns false whatever button and snapshot are passed, including nulls.
		/// </summary>
		public override bool OnCommand( Button ctrlObj, Button.ButtonSnapshot snapshot ) => false;

		public override bool OnHostReady( WindowManager mw )
		{
			// A null manager is logged and reported as false before any collection or window is
			// built.
			if ( mw == null )
			{
				Log2.LogStep( "No mwin" );
				return false;
			}
			// Passes the manager's own popup collection manager as dk. If that is null,
			// CreatePausedCollection asks mw for the same manager again, gets null, logs and
			// returns null, so this method returns false.
			if ( CreatePausedCollection( mw, mw.GetPopupCollections() ) == null ) return false;
			// True only means the collection was added. A window or widget that failed to build
			// inside it is only logged, and the result is still true.
			return true;
		}

		/// <summary>
		/// Add collection containing window buttons
		/// </summary>
		/// <param name="mw">Need valid window for button collection.</param>
		/// <param name="dk">Collection manager to use. If null, the window manager's default is used.</param>
		/// <returns></returns>
		public WindowWorkspace CreatePausedCollection( WindowManager mw, PopupCollectionManager dk )
		{
			// Cleared first so that on every failure path below, PausedCollection is null rather
			// than a collection from an earlier call.
			PausedCollection = null;

			if ( mw == null )
			{
				Log2.LogStep( "No mwin" );
				return ( null );
			}

			PopupCollectionManager manager = null;
			// A non-null dk is used as given. Only a null dk falls back to the window manager's
			// popup collection manager.
			if ( dk != null ) manager = dk;
			else
			{
				// default
				manager = mw.GetPopupCollections();
				// With neither a dk nor a default manager there is nowhere to add the collection,
				// so the call ends with null.
				if ( manager == null ) // sanity
				{
					Log2.LogStep( "Could not get default desktop" );
					return ( null );
				}
			}

			WindowWorkspace collection = manager.AddCollection( "PausedMpGame" );
			// A null collection goes to the else branch, which logs and returns null.
			// PausedCollection stays null, as cleared at the start.
			if ( collection != null )
			{
				// From lowest to highest layout, lay out all of the window windows that we find defined that we need

				bool created = false;
				// Tags the collection with the manager's layout. The window builder chosen below
				// then calls SetLayout again with its own fixed layout before adding the window.
				collection.SetLayout( mw.GetLayout() );

				// Each of these five equality checks matches a different layout value, so for a
				// given value one builder runs. For PhoneLandscape only the third check matches,
				// and CreatePhoneLandscapeWindow builds the window. GetLayout is called afresh for
				// each check.
				if ( mw.GetLayout() == DisplayProfile.Layout.Desktop )      // always first
				{
					CreateDesktopWindow( collection );
					created = true;
				}
				if ( mw.GetLayout() == DisplayProfile.Layout.PhonePortrait )
				{
					CreatePhonePortraitWindow( collection );
					created = true;
				}
				if ( mw.GetLayout() == DisplayProfile.Layout.PhoneLandscape )
				{
					CreatePhoneLandscapeWindow( collection );
					created = true;
				}
				if ( mw.GetLayout() == DisplayProfile.Layout.TabletPortrait )
				{
					CreateTabletPortraitWindow( collection );
					created = true;
				}
				if ( mw.GetLayout() == DisplayProfile.Layout.TabletLandscape )
				{
					CreateTabletLandscapeWindow( collection );
					created = true;
				}
				// And the 'in between' ones...
				if ( created == false && mw.GetLayout() == DisplayProfile.Layout.TabletPortrait )
				{
					CreatePhonePortraitWindow( collection );
					created = true;
				}
				if ( created == false && mw.GetLayout() == DisplayProfile.Layout.TabletLandscape )
				{
					CreatePhoneLandscapeWindow( collection );
					created = true;
				}

				// if still nothing, default to desktop
				if ( created == false )
				{
					CreateDesktopWindow( collection );
					created = true;
				}
			}
			else
			{
				Log2.LogStep( "Could not create collection 'PausedMpGame'" );
				return ( null );
			}

			// Stored and returned even when the chosen builder returned null, so a non-null result
			// does not prove MainWindow exists. Check MainWindow itself for that.
			PausedCollection = collection;
			return ( collection );
		}

		// Lay out a custom window as defined by this windows objects based on custom window size and UI layouts for common portrait and landscape
		public bool BuildButtonsForLayout( DisplayProfile.Layout vg, Window win )
		{
			if ( win == null )
			{
				// A null window is noted through LogNoteF and gives false without touching any
				// widget field.
				Log2.LogNoteF( null );
				return ( false );
			}

			// Uses the same layout selection as CreatePausedCollection, but takes the layout from
			// vg and only fills an existing window. It adds no window and sets no border or owner.
			bool created = false;

			// Lay out the window
			if ( vg == DisplayProfile.Layout.Desktop )
			{
				AddDesktopButtons( win );
				created = true;
			}
			if ( vg == DisplayProfile.Layout.PhonePortrait )
			{
				AddPhonePortraitButtons( win );
				created = true;
			}
			if ( vg == DisplayProfile.Layout.PhoneLandscape )
			{
				AddPhoneLandscapeButtons( win );
				created = true;
			}
			if ( vg == DisplayProfile.Layout.TabletPortrait )
			{
				AddTabletPortraitButtons( win );
				created = true;
			}
			if ( vg == DisplayProfile.Layout.TabletLandscape )
			{
				AddTabletLandscapeButtons( win );
				created = true;
			}
			// And the 'in between' ones...
			if ( created == false && vg == DisplayProfile.Layout.TabletPortrait )
			{
				AddPhonePortraitButtons( win );
				created = true;
			}
			if ( created == false && vg == DisplayProfile.Layout.TabletLandscape )
			{
				AddPhoneLandscapeButtons( win );
				created = true;
			}

			// if still nothing, default to desktop
			if ( created == false )
			{
				AddDesktopButtons( win );
				created = true;
			}

			// Always true once win is non-null, because every path sets created. A false from the
			// chosen Add*Buttons call is not passed on, so failed widgets show only in the log and
			// as null fields.
			return ( created );
		}

		// Add buttons for a window
		public Window CreateDesktopWindow( WindowWorkspace dk )
		{
			// Cleared first so that if AddWindow fails, MainWindow is null rather than the window
			// of an earlier build.
			MainWindow = null;

			// Every layout's window uses X 0 and width 640, and its Y plus height totals 480: here
			// 30 + 450, phone portrait 50 + 430, phone landscape 55 + 425, tablet portrait 35 +
			// 445, tablet landscape 40 + 440. Only this desktop window hides the tray and leaves
			// the second button text null.
			var wiInfo = new Window.WindowOptions()
			{
				AnchorStyle = global::App.Widgets.Window.WindowAnchor2.Standard,

				// Positional area of this window will be in, and for general window sizing
				X = 0,
				Y = 30,
				Width = 640,
				Height = 450,

				Anchor = global::App.Widgets.Window.WindowAnchor.Default,

				// Show the lower tray or not...?
				ShowTray = false,

				// NOT A PARENT PANEL...
				IsParentPanel = false,

				// Show window title
				BWr = true,
				// Close [ X ] button loading texture
				CloseButtonTexture = "MWIN_TEXBUT_DEFAULT",

				// Color overlay ( default )
				OverlayTexture = "MWIN_TEXBUT_DEFAULT",

				// Window title / (caption / banner)
				Title = "Network Game -  Game Paused",

				// bottom right button loading texture ("MWIN_TEXBUT_NONE" for no bottom right button)
				CornerButtonTexture = "MWIN_TEXBUT_NONE",

				// Back button
				BackButtonText = "Back",
				SecondButtonText = null,
				ThirdButtonText = null,

				FontName = "Main",

				BWX = null,
				BorderOverlay = null,
				BorderCorners = null
			};

			// Sets the workspace to Desktop before AddWindow, replacing the layout
			// CreatePausedCollection set. This builder always uses Desktop, also when it is
			// reached as the fallback for an unmatched layout.
			dk.SetLayout( global::Utilities.DisplayProfile.Layout.Desktop );                                    // For this windows object, desktop
			// The in modifier passes wiInfo by read-only reference. On failure the method returns
			// null before any text, button, border or owner setup.
			MainWindow = dk.AddWindow( "MainWin", in wiInfo );
			if ( MainWindow == null )
			{
				Log2.LogStep( "Could not add window" );
				return ( null );
			}

			// The window text is black at 0.8 alpha, unscaled, centred and not offset. Most
			// widgets in the button builders use the same colour and scale.
			MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
			MainWindow.SetTextScale( 1f, 1f );
			MainWindow.SetTextAlign( TextRenderer.HorizontalAlign.Centre );
			MainWindow.SetTextOffset( 0, 0 );

			// Add buttons
			if ( AddDesktopButtons( MainWindow ) == false )
			{
				// A widget failure is only logged. The window still gets its border and owner and
				// is returned.
				Log2.LogStep( "Could not add buttons to window" );
			}

			// Screen must be non-null here, which needs an earlier bind to a host whose window has
			// a profile. Only the desktop window passes true as the second SetBorder argument; the
			// other four builders pass false.
			if ( Screen.Settings.ShowWindowBorder == true ) // show windows border?
			{
				MainWindow.SetBorder( true, true );
			}

			// Reached only after AddWindow succeeded, so the owner is set once every widget has
			// been attempted.
			MainWindow.SetOwner( (Control)this );
			return ( MainWindow );
		}
		// Add buttons for window if window exists - - this method defines all of the right buttons for this window
		public bool AddDesktopButtons( Window win )
		{
			// All ten fields are cleared before the null check, so even a call with a null window
			// drops the widgets of an earlier build.
			ResumeButton = null;         // Resume button
			OptionsButton = null;         // Options button
			RulesFrame = null;         // Rules frame
			RulesButton = null;         // Rules details box
			LogsButton = null;                 // Logs button
			QuitButton = null;           // Quit game button
			ChatButton = null;           // Chat button
			ChatHistoryFrame = null;          // Chat panel
			ShowRulesButton = null;          // Rules button
			ChatFaceButton = null;       // Chat face icon

			if ( win == null )
			{
				Log2.LogStep( "No window" );
				return ( false );
			}

			// ok collects failures without stopping. Each widget is still tried after an earlier
			// one fails, so a false result can leave some fields set and others null.
			bool ok = true;

			/*
			*		MAIN PANEL 
			*/

			// Resume button
			ResumeButton = win.GetControls().AddButton( "Resume", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Resume Game", 220, 410, 200, 30 );
			// Taking the last four arguments as x, y, width and height, Resume is centred in the
			// 640-wide window: 220 + 200 / 2 = 320.
			if ( ResumeButton != null )
			{
				ResumeButton.SetFont( "Main" );
				ResumeButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ResumeButton.SetTextScale( 1, 1 );
				ResumeButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Options button
			OptionsButton = win.GetControls().AddButton( "Options", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Options", 10, 15, 90, 25 );
			// Options, Logs, the rules details box and the Rules button here use smaller text, at
			// 0.74 alpha and 0.9 scale, against 0.8 and 1 for Resume, Quit and Chat.
			if ( OptionsButton != null )
			{
				OptionsButton.SetFont( "Main" );
				OptionsButton.SetTextColour( 0f, 0f, 0f, 0.74f );
				OptionsButton.SetTextScale( 0.9f, 0.9f );
				OptionsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Rules frame
			RulesFrame = win.GetControls().AddPushButton( "RulesFrame", "MWIN_TEXBUT_DEFAULT", "RULES", 170, 10, 300, 235 );
			// The rules frame spans x 170 to 470 and is centred on 320 like Resume. Its alignment
			// is set through a Button cast, so the Button version of SetTextAlign is called even
			// if PushButton declares its own.
			if ( RulesFrame != null )
			{
				RulesFrame.SetFont( "Main" );
				RulesFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesFrame.SetTextScale( 1f, 1f );
				( (Button)RulesFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				RulesFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
			}
			else ok = false;

			// Rules details box
			RulesButton = win.GetControls().AddDetailsBox( "Rules", "Back4", 175, 45, 290, 195 );
			if ( RulesButton != null )
			{
				RulesButton.SetFont( "Main" );
				RulesButton.SetTextColour( 0f, 0f, 0f, 0.74f );
				RulesButton.SetTextScale( 0.9f, 0.9f );
				( (Button)RulesButton ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Logs button
			LogsButton = win.GetControls().AddButton( "Logs", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Logs", 10, 50, 90, 25 );
			if ( LogsButton != null )
			{
				LogsButton.SetFont( "Main" );
				LogsButton.SetTextColour( 0f, 0f, 0f, 0.74f );
				LogsButton.SetTextScale( 0.9f, 0.9f );
				LogsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Quit button
			QuitButton = win.GetControls().AddButton( "QuitGame", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "End / Leave", 540, 412, 90, 25 );
			if ( QuitButton != null )
			{
				QuitButton.SetFont( "Main" );
				QuitButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				QuitButton.SetTextScale( 1f, 1f );
				QuitButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat button
			ChatButton = win.GetControls().AddButton( "Chat", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 10, 412, 60, 25 );
			if ( ChatButton != null )
			{
				ChatButton.SetFont( "Main" );
				ChatButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatButton.SetTextScale( 1f, 1f );
				ChatButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat text frame
			ChatHistoryFrame = win.GetControls().AddPushButton( "ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 170, 255, 300, 135 );
			if ( ChatHistoryFrame != null )
			{
				ChatHistoryFrame.SetFont( "Main" );
				ChatHistoryFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatHistoryFrame.SetTextScale( 1f, 1f );
				( (Button)ChatHistoryFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				ChatHistoryFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
			}
			else ok = false;

			// Rules button
			ShowRulesButton = win.GetControls().AddButton( "ShowRules", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Rules", 10, 140, 45, 25 );
			if ( ShowRulesButton != null )
			{
				ShowRulesButton.SetFont( "Main" );
				ShowRulesButton.SetTextColour( 0f, 0f, 0f, 0.74f );
				ShowRulesButton.SetTextScale( 0.9f, 0.9f );
				ShowRulesButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
				ShowRulesButton.Hide();
			}
			else ok = false;

			// Chat face icon
			ChatFaceButton = win.GetControls().AddButton( "ChatFace", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 75, 412, 25, 25 );
			if ( ChatFaceButton != null )
			{
				ChatFaceButton.SetStandardOverlay( global::App.Widgets.Renderer.StdOverlay.Face );
				ChatFaceButton.SetFont( "Main" );
				ChatFaceButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatFaceButton.SetTextScale( 1f, 1f );
				ChatFaceButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// False if any of the ten widgets failed to add. The widgets that did succeed stay in
			// their fields and in the window.
			if ( ok == false )
			{
				Log2.LogStep( "Could not add button(s) to window" );
				return ( false );
			}

			return ( true );
		}
		// Phone portrait layout
		public Window CreatePhonePortraitWindow( WindowWorkspace dk )
		{
			// Cleared first, as in the desktop builder, so a failed AddWindow leaves MainWindow
			// null.
			MainWindow = null;

			// This window shows the tray, adds "Chat" as second button text and uses a shorter
			// title than the other four layouts.
			var wiInfo = new Window.WindowOptions()
			{
				AnchorStyle = global::App.Widgets.Window.WindowAnchor2.Standard,

				// Positional area of this window will be in, and for general window sizing
				X = 0,
				Y = 50,
				Width = 640,
				Height = 430,

				Anchor = global::App.Widgets.Window.WindowAnchor.Default,

				// Show the lower tray or not...?
				ShowTray = true,

				// NOT A PARENT PANEL...
				IsParentPanel = false,

				// Show window title
				BWr = true,
				// Close [ X ] button loading texture
				CloseButtonTexture = "MWIN_TEXBUT_DEFAULT",

				// Color overlay ( default )
				OverlayTexture = "MWIN_TEXBUT_DEFAULT",

				// Window title / (caption / banner)
				Title = "Network Game Paused",

				// bottom right button loading texture ("MWIN_TEXBUT_NONE" for no bottom right button)
				CornerButtonTexture = "MWIN_TEXBUT_NONE",

				// Back button
				BackButtonText = "Back",
				SecondButtonText = "Chat",
				ThirdButtonText = null,

				FontName = "Main",

				BWX = null,
				BorderOverlay = null,
				BorderCorners = null
			};

			// The workspace is switched to PhonePortrait before the window is added, whatever
			// layout CreatePausedCollection set on it.
			dk.SetLayout( global::Utilities.DisplayProfile.Layout.PhonePortrait );
			MainWindow = dk.AddWindow( "MainWin", in wiInfo );
			if ( MainWindow == null )
			{
				Log2.LogStep( "Could not add window" );
				return ( null );
			}

			// Show overlay
			MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
			MainWindow.SetTextScale( 1f, 1f );
			MainWindow.SetTextAlign( TextRenderer.HorizontalAlign.Centre );
			MainWindow.SetTextOffset( 0f, 0f );

			// Add buttons
			if ( AddPhonePortraitButtons( MainWindow ) == false )  // for phone portrait
			{
				// A widget failure is logged only. The window still gets its border and owner and
				// is returned.
				Log2.LogStep( "Could not add buttons to window" );
			}

			// Needs Screen set by an earlier bind. The second SetBorder argument is false here,
			// unlike the desktop window.
			if ( Screen.Settings.ShowWindowBorder == true ) // show windows border?
			{
				MainWindow.SetBorder( true, false );
			}

			// Set last, after the window and widgets exist, as in every window builder.
			MainWindow.SetOwner( (Control)this );
			return ( MainWindow );
		}
		// Add buttons for phone portrait window if window exists - - this method defines all of the right buttons for this window
		public bool AddPhonePortraitButtons( Window win )
		{
			// Cleared as in AddDesktopButtons, so a null window or a failed widget never leaves a
			// widget from another layout in these fields.
			ResumeButton = null;			// Resume button
			OptionsButton = null;         // Options button
			RulesFrame = null;         // Rules frame
			RulesButton = null;         // Rules details box
			LogsButton = null;         // Logs button
			QuitButton = null;         // Quit game button
			ChatButton = null;         // Chat button
			ChatHistoryFrame = null;         // ChatPanel
			ShowRulesButton = null;         // Rules button
			ChatFaceButton = null;         // Face

			// A null window returns false with every widget field already null.
			if ( win == null )
			{
				Log2.LogStep( "No window" );
				return ( false );
			}

			bool ok = true;

			/*
			*		MAIN PANEL 
			*/

			// Resume button
			ResumeButton  = win.GetControls().AddButton( "Resume", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Resume Game", 240, 375, 380, 45 );
			if ( ResumeButton != null )
			{
				ResumeButton.SetFont( "Main" );
				ResumeButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ResumeButton.SetTextScale( 1, 1 );
				ResumeButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Options button
			OptionsButton = win.GetControls().AddButton( "Options", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Options", 20, 315, 290, 40 );
			if ( OptionsButton != null )
			{
				OptionsButton.SetFont( "Main" );
				OptionsButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				OptionsButton.SetTextScale( 1f, 1f );
				OptionsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Rules frame
			RulesFrame = win.GetControls().AddPushButton( "RulesFrame", "Back1", "RULES", 265, 135, 200, 70 );
			if ( RulesFrame != null )
			{
				RulesFrame.SetFont( "Main" );
				RulesFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesFrame.SetTextScale( 1f, 1f );
				( (Button)RulesFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				RulesFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
				RulesFrame.Hide();
			}
			else ok = false;

			// Rules details box
			RulesButton = win.GetControls().AddDetailsBox( "Rules", "MWIN_TEXBUT_NONE", 270, 170, 185, 30 );
			if ( RulesButton != null )
			{
				RulesButton.SetFont( "Main" );
				RulesButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesButton.SetTextScale( 1f, 1f );
				( (Button)RulesButton ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
				RulesButton.Hide();
			}
			else ok = false;

			// Logs button
			LogsButton = win.GetControls().AddButton( "Logs", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Logs", 330, 315, 290, 40 );
			if ( LogsButton != null )
			{
				LogsButton.SetFont( "Main" );
				LogsButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				LogsButton.SetTextScale( 1f, 1f );
				LogsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Quit button
			QuitButton = win.GetControls().AddButton( "QuitGame", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "End / Leave", 330, 260, 290, 40 );
			if ( QuitButton != null )
			{
				QuitButton.SetFont( "Main" );
				QuitButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				QuitButton.SetTextScale( 1f, 1f );
				QuitButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat button
			ChatButton = win.GetControls().AddButton( "Chat", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 15, 375, 135, 45 );
			if ( ChatButton != null )
			{
				ChatButton.SetFont( "Main" );
				ChatButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatButton.SetTextScale( 1f, 1f );
				ChatButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat text frame
			ChatHistoryFrame = win.GetControls().AddPushButton( "ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 15, 15, 610, 230 );
			if ( ChatHistoryFrame != null )
			{
				ChatHistoryFrame.SetFont( "Main" );
				ChatHistoryFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatHistoryFrame.SetTextScale( 1f, 1f );
				( (Button)ChatHistoryFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				ChatHistoryFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
			}
			else ok = false;

			// Rules button
			ShowRulesButton = win.GetControls().AddButton( "ShowRules", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Rules", 20, 260, 290, 40 );
			if ( ShowRulesButton != null )
			{
				ShowRulesButton.SetFont( "Main" );
				ShowRulesButton.SetTextColour( 0f, 0f, 0f, 0.74f );
				ShowRulesButton.SetTextScale( 0.9f, 0.9f );
				ShowRulesButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat face icon
			ChatFaceButton = win.GetControls().AddButton( "ChatFace", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 160, 375, 60, 45 );
			if ( ChatFaceButton != null )
			{
				ChatFaceButton.SetStandardOverlay( global::App.Widgets.Renderer.StdOverlay.Face );
				ChatFaceButton.SetFont( "Main" );
				ChatFaceButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatFaceButton.SetTextScale( 1f, 1f );
				ChatFaceButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// False if any widget failed to add, and each success is kept in its field.
			if ( ok == false )
			{
				Log2.LogStep( "Could not add button(s) to window" );
				return ( false );
			}

			return ( true );
		}
		// Phone landscape layout
		public Window CreatePhoneLandscapeWindow( WindowWorkspace dk )
		{
			// Cleared first so a failed AddWindow leaves MainWindow null.
			MainWindow = null;

			var wiInfo = new Window.WindowOptions()
			{
				AnchorStyle = global::App.Widgets.Window.WindowAnchor2.Standard,

				// Positional area of this window will be in, and for general window sizing
				X = 0,
				Y = 55,
				Width = 640,
				Height = 425,

				Anchor = global::App.Widgets.Window.WindowAnchor.Default,

				// Show the lower tray or not...?
				ShowTray = true,

				// NOT A PARENT PANEL...
				IsParentPanel = false,

				// Show window title
				BWr = true,
				// Close [ X ] button loading texture
				CloseButtonTexture = "MWIN_TEXBUT_DEFAULT",

				// Color overlay ( default )
				OverlayTexture = "MWIN_TEXBUT_DEFAULT",

				// Window title / (caption / banner)
				Title = "Network Game -  Game Paused",

				// bottom right button loading texture ("MWIN_TEXBUT_NONE" for no bottom right button)
				CornerButtonTexture = "MWIN_TEXBUT_NONE",

				// Back button
				BackButtonText = "Back",
				SecondButtonText = "Chat",
				ThirdButtonText = null,

				FontName = "Main",

				BWX = null,
				BorderOverlay = null,
				BorderCorners = null
			};

			// The workspace is switched to PhoneLandscape before the window is added.
			dk.SetLayout( global::Utilities.DisplayProfile.Layout.PhoneLandscape );
			MainWindow = dk.AddWindow( "MainWin", in wiInfo );
			if ( MainWindow == null )
			{
				Log2.LogStep( "Could not add window" );
				return ( null );
			}

			// Show overlay
			MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
			MainWindow.SetTextScale( 1f, 1f );
			MainWindow.SetTextAlign( TextRenderer.HorizontalAlign.Centre );
			MainWindow.SetTextOffset( 0f, 0f );

			// Add buttons
			if ( AddPhoneLandscapeButtons( MainWindow ) == false )
			{
				Log2.LogStep( "Could not add buttons to window" );
			}

			// Needs Screen set by an earlier bind, and passes false as the second border argument.
			if ( Screen.Settings.ShowWindowBorder == true ) // show windows border?
			{
				MainWindow.SetBorder( true, false );
			}

			MainWindow.SetOwner( (Control)this );
			return ( MainWindow );
		}
		// Add buttons for the phone landscape window if that window exists - this method defines all the buttons for this window
		public bool AddPhoneLandscapeButtons( Window win )
		{
			// Every field is cleared up front so that after this call each field holds only a
			// widget from this layout or null.
			ResumeButton = null;			// Resume button
			OptionsButton = null;         // Options button
			RulesFrame = null;         // Rules frame
			RulesButton = null;         // Rules details box
			LogsButton = null;         // Logs button
			QuitButton = null;         // Quit game button
			ChatButton = null;         // Chat button
			ChatHistoryFrame = null;         // Chat panel
			ShowRulesButton = null;         // Rules button
			ChatFaceButton = null;         // Chat face icon

			if ( win == null )
			{
				Log2.LogStep( "No window" );
				return ( false );
			}

			bool ok = true;

			/*
			*		MAIN PANEL 
			*/

			// Resume button
			ResumeButton = win.GetControls().AddButton( "Resume", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Resume Game", 180, 355, 280, 60 );
			if ( ResumeButton != null )
			{
				ResumeButton.SetFont( "Main" );
				ResumeButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ResumeButton.SetTextScale( 1, 1 );
				ResumeButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Options button
			OptionsButton = win.GetControls().AddButton( "Options", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Options", 171.67f, 295, 140, 40 );
			if ( OptionsButton != null )
			{
				OptionsButton.SetFont( "Main" );
				OptionsButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				OptionsButton.SetTextScale( 1f, 1f );
				OptionsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Rules frame
			RulesFrame = win.GetControls().AddPushButton( "RulesFrame", "Back1", "RULES", 155, 120, 190, 85 );
			if ( RulesFrame != null )
			{
				RulesFrame.SetFont( "Main" );
				RulesFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesFrame.SetTextScale( 1f, 1f );
				( (Button)RulesFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				RulesFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
				RulesFrame.Hide();
			}
			else ok = false;

			// Rules details box
			RulesButton = win.GetControls().AddDetailsBox( "Rules", "MWIN_TEXBUT_NONE", 155, 120, 190, 85 );
			if ( RulesButton != null )
			{
				RulesButton.SetFont( "Main" );
				RulesButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesButton.SetTextScale( 1f, 1f );
				( (Button)RulesButton ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
				RulesButton.Hide();
			}
			else ok = false;

			// Logs button
			LogsButton = win.GetControls().AddButton( "Logs", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Logs", 328.33f, 295, 140, 40 );
			if ( LogsButton != null )
			{
				LogsButton.SetFont( "Main" );
				LogsButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				LogsButton.SetTextScale( 1f, 1f );
				LogsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Quit button
			QuitButton = win.GetControls().AddButton( "QuitGame", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "End / Leave", 485, 295, 140, 40 );
			if ( QuitButton != null )
			{
				QuitButton.SetFont( "Main" );
				QuitButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				QuitButton.SetTextScale( 1f, 1f );
				QuitButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat button
			ChatButton = win.GetControls().AddButton( "Chat", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 10, 365, 70, 50 );
			if ( ChatButton != null )
			{
				ChatButton.SetFont( "Main" );
				ChatButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatButton.SetTextScale( 1f, 1f );
				ChatButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat text frame
			ChatHistoryFrame = win.GetControls().AddPushButton( "ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 37.5f, 15, 565, 250 );
			if ( ChatHistoryFrame != null )
			{
				ChatHistoryFrame.SetFont( "Main" );
				ChatHistoryFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatHistoryFrame.SetTextScale( 1f, 1f );
				( (Button)ChatHistoryFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				ChatHistoryFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
			}
			else ok = false;

			// Rules button
			ShowRulesButton = win.GetControls().AddButton( "ShowRules", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Rules", 15, 295, 140, 40 );
			if ( ShowRulesButton != null )
			{
				ShowRulesButton.SetFont( "Main" );
				ShowRulesButton.SetTextColour( 0f, 0f, 0f, 0.74f );
				ShowRulesButton.SetTextScale( 0.9f, 0.9f );
				ShowRulesButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat face icon
			ChatFaceButton = win.GetControls().AddButton( "ChatFace", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 90, 365, 40, 50 );
			if ( ChatFaceButton != null )
			{
				ChatFaceButton.SetStandardOverlay( global::App.Widgets.Renderer.StdOverlay.Face );
				ChatFaceButton.SetFont( "Main" );
				ChatFaceButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatFaceButton.SetTextScale( 1f, 1f );
				ChatFaceButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Reports false if any widget is missing. The window itself was already built by the
			// caller.
			if ( ok == false )
			{
				Log2.LogStep( "Could not add button(s) to window" );
				return ( false );
			}

			return ( true );
		}
		// Tablet portrait
		public Window CreateTabletPortraitWindow( WindowWorkspace dk )
		{
			// Cleared first so a failed AddWindow leaves MainWindow null.
			MainWindow = null;

			var wiInfo = new Window.WindowOptions()
			{
				AnchorStyle = global::App.Widgets.Window.WindowAnchor2.Standard,

				// Positional area of this window will be in, and for general window sizing
				X = 0,
				Y = 35,
				Width = 640,
				Height = 445,

				Anchor = global::App.Widgets.Window.WindowAnchor.Default,

				// Show the lower tray or not...?
				ShowTray = true,

				// NOT A PARENT PANEL...
				IsParentPanel = false,

				// Show window title
				BWr = true,
				// Close [ X ] button loading texture
				CloseButtonTexture = "MWIN_TEXBUT_DEFAULT",

				// Color overlay ( default )
				OverlayTexture = "MWIN_TEXBUT_DEFAULT",

				// Window title / (caption / banner)
				Title = "Network Game -  Game Paused",

				// bottom right button loading texture ("MWIN_TEXBUT_NONE" for no bottom right button)
				CornerButtonTexture = "MWIN_TEXBUT_NONE",

				// Back button
				BackButtonText = "Back",
				SecondButtonText = "Chat",
				ThirdButtonText = null,

				FontName = "Main",

				BWX = null,
				BorderOverlay = null,
				BorderCorners = null
			};

			// The workspace is switched to TabletPortrait before the window is added.
			dk.SetLayout( global::Utilities.DisplayProfile.Layout.TabletPortrait );
			MainWindow = dk.AddWindow( "MainWin", in wiInfo );
			if ( MainWindow == null )
			{
				Log2.LogStep( "Could not add window" );
				return ( null );
			}

			// Show overlay
			MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
			MainWindow.SetTextScale( 1f, 1f );
			MainWindow.SetTextAlign( TextRenderer.HorizontalAlign.Centre );
			MainWindow.SetTextOffset( 0f, 0f );

			// Add buttons
			if ( AddTabletPortraitButtons( MainWindow ) == false )
			{
				Log2.LogStep( "Could not add buttons to window" );
			}

			// Needs Screen set by an earlier bind, and passes false as the second border argument.
			if ( Screen.Settings.ShowWindowBorder == true ) // show windows border?
			{
				MainWindow.SetBorder( true, false );
			}

			MainWindow.SetOwner( (Control)this );
			return ( MainWindow );
		}
		/// <summary>
		/// Builds the tablet portrait widgets into win. The fields are reset first, then each
		/// widget is tried in turn, with failures collected into the result.
		/// </summary>
		public bool AddTabletPortraitButtons( Window win )
		{
			ResumeButton = null;			// Resume button
			OptionsButton = null;         // Options button
			RulesFrame = null;         // Rules frame
			RulesButton = null;         // Rules details box
			LogsButton = null;         // Logs button
			QuitButton = null;         // Quit game button
			ChatButton = null;         // Chat button
			ChatHistoryFrame = null;         // Chat panel
			ShowRulesButton = null;         // Rules button
			ChatFaceButton = null;         // Chat face icon

			if ( win == null )
			{
				Log2.LogStep( "No window" );
				return ( false );
			}

			bool ok = true;

			/*
			*		MAIN PANEL 
			*/

			// Resume button
			ResumeButton = win.GetControls().AddButton( "Resume", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Resume Game",185f, 400, 270, 35 );
			if ( ResumeButton != null )
			{
				ResumeButton.SetFont( "Main" );
				ResumeButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ResumeButton.SetTextScale( 1, 1 );
				ResumeButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Options button
			OptionsButton = win.GetControls().AddButton( "Options", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Options", 60, 345, 175, 30 );
			if ( OptionsButton != null )
			{
				OptionsButton.SetFont( "Main" );
				OptionsButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				OptionsButton.SetTextScale( 1f, 1f );
				OptionsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Rules frame
			RulesFrame = win.GetControls().AddPushButton( "RulesFrame", "Back1", "RULES", 60, 5, 520, 165 );
			if ( RulesFrame != null )
			{
				RulesFrame.SetFont( "Main" );
				RulesFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesFrame.SetTextScale( 1f, 1f );
				( (Button)RulesFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				RulesFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
			}
			else ok = false;

			// Rules details box
			RulesButton = win.GetControls().AddDetailsBox( "Rules", "MWIN_TEXBUT_NONE", 70, 35, 500, 125 );
			if ( RulesButton != null )
			{
				RulesButton.SetFont( "Main" );
				RulesButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesButton.SetTextScale( 1f, 1f );
				( (Button)RulesButton ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Logs button
			LogsButton = win.GetControls().AddButton( "Logs", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Logs", 260, 345, 120, 30 );
			if ( LogsButton != null )
			{
				LogsButton.SetFont( "Main" );
				LogsButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				LogsButton.SetTextScale( 1f, 1f );
				LogsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Quit button
			QuitButton = win.GetControls().AddButton( "QuitGame", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "End / Leave", 405, 345, 175, 30 );
			if ( QuitButton != null )
			{
				QuitButton.SetFont( "Main" );
				QuitButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				QuitButton.SetTextScale( 1f, 1f );
				QuitButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat button
			ChatButton = win.GetControls().AddButton( "Chat", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 10, 400, 85, 35 );
			if ( ChatButton != null )
			{
				ChatButton.SetFont( "Main" );
				ChatButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatButton.SetTextScale( 1f, 1f );
				ChatButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat text frame
			ChatHistoryFrame = win.GetControls().AddPushButton( "ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 60, 185, 520, 135 );
			if ( ChatHistoryFrame != null )
			{
				ChatHistoryFrame.SetFont( "Main" );
				ChatHistoryFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatHistoryFrame.SetTextScale( 1f, 1f );
				( (Button)ChatHistoryFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				ChatHistoryFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
			}
			else ok = false;

			// Rules button
			ShowRulesButton = win.GetControls().AddButton( "ShowRules", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Rules", 15, 220, 60, 20 );
			if ( ShowRulesButton != null )
			{
				ShowRulesButton.SetFont( "Main" );
				ShowRulesButton.SetTextColour( 0f, 0f, 0f, 0.74f );
				ShowRulesButton.SetTextScale( 0.9f, 0.9f );
				ShowRulesButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
				ShowRulesButton.Hide();
			}
			else ok = false;

			// Chat face icon
			ChatFaceButton = win.GetControls().AddButton( "ChatFace", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 105, 400, 45, 35 );
			if ( ChatFaceButton != null )
			{
				ChatFaceButton.SetStandardOverlay( global::App.Widgets.Renderer.StdOverlay.Face );
				ChatFaceButton.SetFont( "Main" );
				ChatFaceButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatFaceButton.SetTextScale( 1f, 1f );
				ChatFaceButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			if ( ok == false )
			{
				Log2.LogStep( "Could not add button(s) to window" );
				return ( false );
			}

			return ( true );
		}
		// Tablet landscape layout window and window settings
		public Window CreateTabletLandscapeWindow( WindowWorkspace dk )
		{
			// Cleared first so a failed AddWindow leaves MainWindow null.
			MainWindow = null;

			var wiInfo = new Window.WindowOptions()
			{
				AnchorStyle = global::App.Widgets.Window.WindowAnchor2.Standard,

				// Positional area of this window will be in, and for general window sizing
				X = 0,
				Y = 40,
				Width = 640,
				Height = 440,

				Anchor = global::App.Widgets.Window.WindowAnchor.Default,

				// Show the lower tray or not...?
				ShowTray = true,

				// NOT A PARENT PANEL...
				IsParentPanel = false,

				// Show window title
				BWr = true,
				// Close [ X ] button loading texture
				CloseButtonTexture = "MWIN_TEXBUT_DEFAULT",

				// Color overlay ( default )
				OverlayTexture = "MWIN_TEXBUT_DEFAULT",

				// Window title / (caption / banner)
				Title = "Network Game -  Game Paused",

				// bottom right button loading texture ("MWIN_TEXBUT_NONE" for no bottom right button)
				CornerButtonTexture = "MWIN_TEXBUT_NONE",

				// Back button
				BackButtonText = "Back",
				SecondButtonText = "Chat",
				ThirdButtonText = null,

				FontName = "Main",

				BWX = null,
				BorderOverlay = null,
				BorderCorners = null
			};

			// The workspace is switched to TabletLandscape before the window is added.
			dk.SetLayout( global::Utilities.DisplayProfile.Layout.TabletLandscape );
			MainWindow = dk.AddWindow( "MainWin", in wiInfo );
			if ( MainWindow == null )
			{
				Log2.LogStep( "Could not add window" );
				return ( null );
			}

			// Show overlay
			MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
			MainWindow.SetTextScale( 1f, 1f );
			MainWindow.SetTextAlign( TextRenderer.HorizontalAlign.Centre );
			MainWindow.SetTextOffset( 0f, 0f );

			// Add buttons
			if ( AddTabletLandscapeButtons( MainWindow ) == false )
			{
				Log2.LogStep( "Could not add buttons to window" );
			}

			// Needs Screen set by an earlier bind, and passes false as the second border argument.
			if ( Screen.Settings.ShowWindowBorder == true ) // show windows border?
			{
				MainWindow.SetBorder( true, false );
			}

			MainWindow.SetOwner( (Control)this );
			return ( MainWindow );
		}
		/// <summary>
		/// Builds the tablet landscape widgets into win, with the rules and chat panels side by
		/// side instead of stacked.
		/// </summary>
		public bool AddTabletLandscapeButtons( Window win )
		{
			ResumeButton = null;			// Resume button
			OptionsButton = null;         // Options button
			RulesFrame = null;         // Rules frame
			RulesButton = null;         // Rules details box
			LogsButton = null;         // Logs button
			QuitButton = null;         // Quit game button
			ChatButton = null;         // Chat button
			ChatHistoryFrame = null;         // Chat panel
			ShowRulesButton = null;         // Rules button
			ChatFaceButton = null;         // Chat face icon

			if ( win == null )
			{
				Log2.LogStep( "No window" );
				return ( false );
			}

			bool ok = true;

			/*
			*		MAIN PANEL 
			*/

			// Resume button
			ResumeButton = win.GetControls().AddButton( "Resume", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Resume Game", 232.5f, 390, 175, 40 );
			if ( ResumeButton != null )
			{
				ResumeButton.SetFont( "Main" );
				ResumeButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ResumeButton.SetTextScale( 1, 1 );
				ResumeButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Options button
			OptionsButton = win.GetControls().AddButton( "Options", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Options", 110, 330, 125, 30 );
			if ( OptionsButton != null )
			{
				OptionsButton.SetFont( "Main" );
				OptionsButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				OptionsButton.SetTextScale( 1f, 1f );
				OptionsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Rules frame
			RulesFrame = win.GetControls().AddPushButton( "RulesFrame", "Back1", "RULES", 10, 10, 300, 300 );
			if ( RulesFrame != null )
			{
				RulesFrame.SetFont( "Main" );
				RulesFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesFrame.SetTextScale( 1f, 1f );
				( (Button)RulesFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				RulesFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
			}
			else ok = false;

			// Rules details box
			RulesButton = win.GetControls().AddDetailsBox( "Rules", "MWIN_TEXBUT_NONE", 15, 45, 290, 260 );
			if ( RulesButton != null )
			{
				RulesButton.SetFont( "Main" );
				RulesButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				RulesButton.SetTextScale( 1f, 1f );
				( (Button)RulesButton ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Logs button
			LogsButton = win.GetControls().AddButton( "Logs", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Logs", 257.5f, 330, 125, 30 );
			if ( LogsButton != null )
			{
				LogsButton.SetFont( "Main" );
				LogsButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				LogsButton.SetTextScale( 1f, 1f );
				LogsButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Quit button
			QuitButton = win.GetControls().AddButton( "QuitGame", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "End / Leave", 405, 330, 125, 30 );
			if ( QuitButton != null )
			{
				QuitButton.SetFont( "Main" );
				QuitButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				QuitButton.SetTextScale( 1f, 1f );
				QuitButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat button
			ChatButton = win.GetControls().AddButton( "Chat", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 10, 395, 75, 35 );
			if ( ChatButton != null )
			{
				ChatButton.SetFont( "Main" );
				ChatButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatButton.SetTextScale( 1f, 1f );
				ChatButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Chat text frame
			ChatHistoryFrame = win.GetControls().AddPushButton( "ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 330, 10, 300, 300 );
			if ( ChatHistoryFrame != null )
			{
				ChatHistoryFrame.SetFont( "Main" );
				ChatHistoryFrame.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatHistoryFrame.SetTextScale( 1f, 1f );
				( (Button)ChatHistoryFrame ).SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
				ChatHistoryFrame.SetFillColour( 1f, 1f, 1f, 0.75f );
			}
			else ok = false;

			// Rules button
			ShowRulesButton = win.GetControls().AddButton( "ShowRules", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Rules", 30, 70, 35, 25 );
			if ( ShowRulesButton != null )
			{
				ShowRulesButton.SetFont( "Main" );
				ShowRulesButton.SetTextColour( 0f, 0f, 0f, 0.74f );
				ShowRulesButton.SetTextScale( 0.9f, 0.9f );
				ShowRulesButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
				ShowRulesButton.Hide();
			}
			else ok = false;

			// Chat face icon
			ChatFaceButton = win.GetControls().AddButton( "ChatFace", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 95, 395, 35, 35 );
			if ( ChatFaceButton != null )
			{
				ChatFaceButton.SetStandardOverlay( global::App.Widgets.Renderer.StdOverlay.Face );
				ChatFaceButton.SetFont( "Main" );
				ChatFaceButton.SetTextColour( 0f, 0f, 0f, 0.8f );
				ChatFaceButton.SetTextScale( 1f, 1f );
				ChatFaceButton.SetTextAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			if ( ok == false )
			{
				Log2.LogStep( "Could not add button(s) to window" );
				return ( false );
			}

			return ( true );
		}
		// Clean up
		public override void OnLoad()
		{
			// Clears the collection, window and all ten widget fields, but not Screen. The
			// constructors call this before binding. It only drops references and removes nothing
			// already added to a workspace.
			PausedCollection = null;
			MainWindow = null;
			ResumeButton = null;
			OptionsButton = null;
			RulesFrame = null;
			RulesButton = null;
			LogsButton = null;
			QuitButton = null;
			ChatButton = null;
			ChatHistoryFrame = null;
			ShowRulesButton = null;
			ChatFaceButton = null;
		}
	}
}
