/*
 * Builds a settings screen made of label and value controls for game time, time format, clock,
 * corner buttons, transparency, battery and brightness, with a separate arrangement for each of
 * five layouts. Control runs from OnHostReady into CreateDisplayCollection, which picks one
 * CreateXxxWindow builder, and that builder fills its window through the matching AddXxxControls
 * method. ApplyLayout runs only the control-adding step, against a window the caller already has.
 * Every builder reads Options, which is taken from the bound window's Profile, so BindContext must
 * run first; the constructors do this when given a ScreenHost, and TryShow does it again. OnLoad
 * clears the stored control references and runs in both constructors before binding.
 */
using Utilities;
using App.Core;
using App.Widgets;

namespace App.Menus
{
	/// <summary>
	/// Display user menu. Derived from Control.
	/// </summary>
	public class DisplayOptionsMenu : Control
	{
		/* -- Members -- */
		/// <summary>
		/// Game configuration.
		/// </summary>
		public Utilities.DisplayProfile Options;


		/// <summary>
		/// Main display collection.
		/// </summary>
		public WindowWorkspace CurrentDisplay;

		/// <summary>
		/// Main page window.
		/// </summary>
		public Window MainWindow;

		/// <summary>
		/// Main deck background.
		/// </summary>
		public Button BackgroundControl;

		#region "Main"



		/// <summary>
		/// Show time text.
		/// </summary>
		public Button ShowTimeLabel;

		/// <summary>
		/// Show Time checkbox.
		/// </summary>
		public Button ShowTimeValue;


		/// <summary>
		/// Time format text.
		/// </summary>
		public Button TimeFormatLabel;

		/// <summary>
		/// Time format checkbox.
		/// </summary>
		public Button TimeFormatValue;


		/// <summary>
		/// Show clock text.
		/// </summary>
		public Button ShowClockLabel;

		/// <summary>
		/// Show clock checkbox.
		/// </summary>
		public Button ShowClockValue;

		/// <summary>
		/// Hide Menu text.
		/// </summary>
		public Button HideMenuLabel;

		/// <summary>
		/// Hide Menu checkbox.
		/// </summary>
		public Button HideMenuValue;

		/// <summary>
		/// Score/time blend text.
		/// </summary>
		public Button ScoresBlendLabel;

		/// <summary>
		/// Score/time blend.
		/// </summary>
		public SliderControl ScoresBlendValue;

		/// <summary>
		/// Show battery text.
		/// </summary>
		public Button ShowBatteryLabel;

		/// <summary>
		/// Arrow button to show battery indicator.
		/// </summary>
		public Button ShowBatteryValue;

		/// <summary>
		/// Battery position text.
		/// </summary>
		public Button BatteryPosLabel;

		/// <summary>
		/// Arrow button to show battery indicator position.
		/// </summary>
		public Button BatteryPosValue;

		/// <summary>
		/// Flash battery when low text.
		/// </summary>
		public Button FlashBatteryLabel;

		/// <summary>
		/// Arrow button to show flash battery when low percent.
		/// </summary>
		public SliderControl FlashBatteryValue;

		/// <summary>
		/// Battery transparency text.
		/// </summary>
		public Button BatteryTransLabel;

		/// <summary>
		/// Arrow button to show battery indicator transparency.
		/// </summary>
		public SliderControl BatteryTransValue;
        #endregion

        #region "Portrait"	
        /// <summary>
        /// Auto brightness text.
        /// </summary>
        public Button BrightnessLabel;

        /// <summary>
        /// Arrow button to show auto brightness.
        /// </summary>
        public SliderControl BrightnessValue;
        #endregion

        /* -- Methods -- */
        public DisplayOptionsMenu ( WindowManager win, ScreenHost state ) : base ( win, state )
		{
			// Options and every control field start out null before any binding happens. If state
			// is null, BindContext is skipped, and the window check below is then the only step
			// that can set Options. When binding does happen, the second assignment repeats the
			// value BindContext already stored.
			Options = null;
			OnLoad ( );
			if ( state != null )
				BindContext ( state );

			if ( window != null )
				Options = window.Profile;
		}


		/// <summary>
		/// This follows the same sequence as the constructor above. The only difference is the base
		/// constructor, which here receives just the ScreenHost and no WindowManager.
		/// </summary>
		public DisplayOptionsMenu ( ScreenHost state ) : base ( state )
		{
			Options = null;
			OnLoad ( );
			if ( state != null )
				BindContext ( state );

			if ( window != null )
				Options = window.Profile;
		}


		/// <summary>
		/// Bind this object to the screen host's window. This is called by the constructor.
		/// </summary>
		/// <param name="state">State.</param>
		public void BindContext ( ScreenHost state )
		{
			// The base binding runs first, and then window and Options are refreshed from
			// state.GetWindow(). Rebinding to another host therefore replaces Options, and any
			// builder run afterwards reads the Profile of the window bound last. This method is
			// declared without override, so a call made through a Control-typed reference runs the
			// base BindContext, not this one.
			Log2.LogCondition ( state != null && state.GetWindow ( ) != null, "" );
			base.BindContext ( state );
			window = state.GetWindow ( );
			Options = window.Profile;
		}


		/// <summary>
		/// Initialize (or change) display objects. This must be called in the event handler
		/// for entering the display page.
		/// </summary>
		/// <returns><c>true</c> on success, <c>false</c> if an error occurred.</returns>
		/// <param name="state">State.</param>
		/// <param name="win">Window.</param>
		public bool TryShow ( ScreenHost state, App.Core.ScreenId win )
		{
			// TryShow rebinds on every call, so Options follows the host given here even when the
			// constructor was bound to another. The ScreenId and this menu, cast to Control, are
			// then passed to state.A, and its bool is returned unchanged.
			Log2.LogCondition ( state != null, "" );
			BindContext ( state );
			return state.A ( win, ( Control ) this );
		}


		public override void OnData ( object e )
		{
		}


		public override void OnRedraw ( )
		{
		}


		public override void OnEvent ( InputEvent psh )
		{
		}


		public override bool OnCommand ( Button sh, Button.ButtonSnapshot key )
		{
			return false;
		}


		/// <summary>
		/// Set up the display options for the host window.
		/// </summary>
		/// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
		/// <param name="win">Window.</param>
		public override bool OnHostReady ( WindowManager win )
		{
			// A null manager is logged and reported as false before CreateDisplayCollection runs,
			// so CurrentDisplay keeps whatever it held.
			if ( win == null )
			{
				Log2.LogStep ( "No mwin" );
				return false;
			}

			// OnHostReady succeeds exactly when a collection comes back. Failures inside the
			// window and control builders are only logged, so true does not mean that MainWindow
			// or every control exists. If win.N() yields null here, CreateDisplayCollection calls
			// win.N() once more before giving up.
			if ( CreateDisplayCollection ( win, win.N ( ) ) == null )
				return false;

			return true;
		}


		/// <summary>
		/// Create the 'Display' collection and its window for the current layout.
		/// </summary>
		/// <returns>Display collection.</returns>
		/// <param name="win">Window.</param>
		/// <param name="desk">Desktop.</param>
		public WindowWorkspace CreateDisplayCollection ( WindowManager win, PopupCollectionManager desk )
		{
			// CurrentDisplay is cleared first and assigned only on the final success path. Every
			// early return therefore leaves it null instead of pointing at a collection from an
			// earlier call.
			CurrentDisplay = null;
			if ( win == null )
			{
				Log2.LogStep ( "No mwin" );
				return null;
			}

			PopupCollectionManager d;
			// A supplied desk takes priority; win.N() is consulted only when desk is null, and a
			// null from it ends the method with null.
			if ( desk != null )
				d = desk;
			else
			{
				d = win.N ( );
				if ( d == null )
				{
					Log2.LogStep ( "Could not get default desktop" );
					return null;
				}
			}

			// The new collection is always named "Display". A null result is logged in the else
			// branch and returns null, with CurrentDisplay still cleared.
			WindowWorkspace t = d.AddCollection ( "Display" );
			if ( t != null )
			{
				bool f = false;
				// The collection's layout is set from win.b() here, but each builder then calls
				// SetLayout again with its own fixed value. For a value that matches none of the
				// five tested layouts, the collection first takes that value and is then switched
				// to Desktop by CreateDesktopWindow.
				t.SetLayout ( win.b ( ) );
				// Each test is a separate if against a distinct enum value, and f records that a
				// builder ran. With PhoneLandscape, the Desktop and PhonePortrait tests fail,
				// CreatePhoneLandscapeWindow runs, f becomes true, and the desktop fallback at the
				// end is skipped.
				if ( win.b ( ) == DisplayProfile.Layout.Desktop )
				{
					CreateDesktopWindow ( t );
					f = true;
				}

				if ( win.b ( ) == DisplayProfile.Layout.PhonePortrait )
				{
					CreatePhonePortraitWindow ( t );
					f = true;
				}

				if ( win.b ( ) == DisplayProfile.Layout.PhoneLandscape )
				{
					CreatePhoneLandscapeWindow ( t );
					f = true;
				}

				if ( win.b ( ) == DisplayProfile.Layout.TabletPortrait )
				{
					CreateTabletPortraitWindow ( t );
					f = true;
				}

				if ( win.b ( ) == DisplayProfile.Layout.TabletLandscape )
				{
					CreateTabletLandscapeWindow ( t );
					f = true;
				}

				if ( !f && win.b ( ) == DisplayProfile.Layout.TabletPortrait )
				{
					CreatePhonePortraitWindow ( t );
					f = true;
				}

				if ( !f && win.b ( ) == DisplayProfile.Layout.TabletLandscape )
				{
					CreatePhoneLandscapeWindow ( t );
					f = true;
				}

				// A layout value matched by none of the tests above still gets a window, namely
				// the desktop arrangement.
				if ( !f )
				{
					CreateDesktopWindow ( t );
					f = true;
				}
			}
			else
			{
				Log2.LogStep ( "Could not create collection 'Display'" );
				return null;
			}

			// The builder's return value is not examined, so success here means only that the
			// collection exists. Callers that need the window should read MainWindow, which the
			// chosen builder sets to null when AddWindow fails.
			CurrentDisplay = t;
			return t;
		}


		/// <summary>
		/// Add the display controls for the given layout to a window.
		/// </summary>
		/// <param name="layout">>Layout type.</param>
		/// <param name="win">Window.</param>
		public bool ApplyLayout ( DisplayProfile.Layout layout, Window win )
		{
			// ApplyLayout adds controls to an existing window. It creates no window or collection
			// and leaves MainWindow, CurrentDisplay and the collection's layout untouched.
			if ( win == null )
			{
				Log2.LogNoteF ( null );
				return false;
			}

			// The selection order matches CreateDisplayCollection, so each layout gets the same
			// control set in both places. A change to one chain needs the same change in the other
			// to keep them in step.
			bool f = false;
			if ( layout == DisplayProfile.Layout.Desktop )
			{
				AddDesktopControls ( win );
				f = true;
			}

			if ( layout == DisplayProfile.Layout.PhonePortrait )
			{
				AddPhonePortraitControls ( win );
				f = true;
			}

			if ( layout == DisplayProfile.Layout.PhoneLandscape )
			{
				AddPhoneLandscapeControls ( win );
				f = true;
			}

			if ( layout == DisplayProfile.Layout.TabletPortrait )
			{
				AddTabletPortraitControls ( win );
				f = true;
			}

			if ( layout == DisplayProfile.Layout.TabletLandscape )
			{
				AddTabletLandscapeControls ( win );
				f = true;
			}

			if ( !f && layout == DisplayProfile.Layout.TabletPortrait )
			{
				AddPhonePortraitControls ( win );
				f = true;
			}

			if ( !f && layout == DisplayProfile.Layout.TabletLandscape )
			{
				AddPhoneLandscapeControls ( win );
				f = true;
			}

			// Layout values not handled above receive the desktop control set, which has the
			// battery rows and no brightness row.
			if ( !f )
			{
				AddDesktopControls ( win );
				f = true;
			}

			// The Add method's own result is ignored, and f is true on every path that reaches
			// this point. The only false result therefore comes from a null window.
			return f;
		}


		/// <summary>
		/// Setup the display window for desktops.
		/// </summary>
		/// <returns>Main menu window.</returns>
		/// <param name="desk">Desktop.</param>
		public Window CreateDesktopWindow ( WindowWorkspace desk )
		{
			// MainWindow is cleared before AddWindow is tried, so a failed attempt leaves it null
			// rather than holding the window from a previous layout.
			MainWindow = null;
			// Desktop options use 0 for BWO and BWo with 640 and 480 for BWP and BWp. The other
			// four builders keep BWP at 640 and split 480 between BWo and BWp (50 + 430, 55 + 425,
			// 35 + 445, 40 + 440). BWS and BWV are null here, whereas the other builders set them
			// to "Display Options" and "Back".
			var options = new Window.WindowOptions ( ) { BWn = Window.WindowAnchor2.Standard, BWO = 0f, BWo = 0f, BWP = 640f, BWp = 480f, BWQ = Window.WindowAnchor.BWG, BWq = false, BWR = false, BWr = false, BWs = "MWIN_TEXBUT_NONE", BWv = null, BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "MWIN_FONT_DEFAULT", BWS = null, BWV = null, BWW = null, BWX = null, BWx = null, BWY = null };

			// This overrides the layout that CreateDisplayCollection gave the collection, so the
			// collection always carries the layout of the window actually built.
			desk.SetLayout ( DisplayProfile.Layout.Desktop );
			// "MainWin" is the window name used by all five builders. The options struct is passed
			// by read-only reference through `in`.
			MainWindow = desk.AddWindow ( "MainWin", in options );
			if ( MainWindow == null )
			{
				Log2.LogStep ( "Could not add window" );
				return null;
			}

			// The desktop window receives A(1, 1, 1, 1) and HorizontalAlign.None. The phone and
			// tablet windows receive A(0, 0, 0, 0.8) and Centre, while B(0, 0) is the same in all
			// five builders.
			MainWindow.A ( 1.0f, 1.0f, 1.0f, 1.0f );
			MainWindow.A ( 1.0f, 1.0f );
			MainWindow.A ( TextRenderer.HorizontalAlign.None );
			MainWindow.B ( 0f, 0f );

			// Add buttons.
			if ( !AddDesktopControls ( MainWindow ) )
				Log2.LogStep ( "Could not add buttons to window" );

			// A failure to add controls is only logged above, so the window is still completed and
			// returned. Options must already be set, because ScreenMetrics is read through it
			// here; the desktop builder passes (true, true) where the others pass (true, false).
			if ( Options.ScreenMetrics.IsDesktop )
				MainWindow.A ( true, true );

			// The menu is attached to the window only after every control has been attempted.
			MainWindow.A ( ( Control ) this );
			return MainWindow;
		}


		/// <summary>
		/// Builds a background plus ten rows of label and value controls: five toggle rows, a
		/// transparency slider and four battery rows. A failed control clears f but does not stop
		/// the controls after it.
		/// </summary>
		public bool AddDesktopControls ( Window win )
		{
			// Only the fields this layout fills are reset first. BrightnessLabel and
			// BrightnessValue are not part of this set and keep whatever they held.
			BackgroundControl = null;
			ShowTimeLabel = null;
			ShowTimeValue = null;
			TimeFormatLabel = null;
			TimeFormatValue = null;
			ShowClockLabel = null;
			ShowClockValue = null;
			HideMenuLabel = null;
			HideMenuValue = null;
			ScoresBlendLabel = null;
			ScoresBlendValue = null;
			ShowBatteryLabel = null;
			ShowBatteryValue = null;
			BatteryPosLabel = null;
			BatteryPosValue = null;
			FlashBatteryLabel = null;
			FlashBatteryValue = null;
			BatteryTransLabel = null;
			BatteryTransValue = null;

			if ( win == null )
			{
				Log2.LogStep ( "No window" );
				return false;
			}

			// f starts true and becomes false on any null control. The window can end up partly
			// filled, and each control that failed leaves its field null.
			bool f = true;

			// The background literals relate to the desktop window options: 102.5 is (640 − 435) /
			// 2 and 67.5 is (480 − 345) / 2. Changing the third or fourth value here means
			// recomputing the first two to keep that relation.
			BackgroundControl = win.Bm ( ).A ( "Bg", Button.ButtonKind.Space, "Back1", "", 102.5f, 67.5f, 435.0f, 345.0f );
			if ( BackgroundControl != null )
			{
				BackgroundControl.a ( "Main" );
				BackgroundControl.B ( 1.0f, 1.0f, 1.0f, 0.7f );
				BackgroundControl.b ( 1.1f, 1.2f );
				BackgroundControl.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			// Each label starts at 115 with a third argument of 185, and its value control starts
			// at 305, which is 115 + 185 + 5. The second argument steps by 35 per row: 85, 120,
			// 155, 190, 225. Labels use ButtonKind.Space, "MWIN_TEXBUT_NONE" and Right alignment.
			ShowTimeLabel = win.Bm ( ).A ( "ShowTimeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Time", 115.0f, 85.0f, 185.0f, 25.0f );
			if ( ShowTimeLabel != null )
			{
				ShowTimeLabel.a ( "Main" );
				ShowTimeLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeLabel.b ( 1.0f, 1.0f );
				ShowTimeLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			// Toggle value controls use ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", a single-space
			// caption and Centre alignment. The same pattern repeats in every layout.
			ShowTimeValue = win.Bm ( ).A ( "ShowTime", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 305.0f, 85.0f, 220.0f, 25.0f );
			if ( ShowTimeValue != null )
			{
				ShowTimeValue.a ( "Main" );
				ShowTimeValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeValue.b ( 1.0f, 1.0f );
				ShowTimeValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			TimeFormatLabel = win.Bm ( ).A ( "TimeFormatText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Time Format", 115.0f, 120.0f, 185.0f, 25.0f );
			if ( TimeFormatLabel != null )
			{
				TimeFormatLabel.a ( "Main" );
				TimeFormatLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatLabel.b ( 1.0f, 1.0f );
				TimeFormatLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			TimeFormatValue = win.Bm ( ).A ( "TimeFormat", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 305.0f, 120.0f, 220.0f, 25.0f );
			if ( TimeFormatValue != null )
			{
				TimeFormatValue.a ( "Main" );
				TimeFormatValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatValue.b ( 1.0f, 1.0f );
				TimeFormatValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowClockLabel = win.Bm ( ).A ( "ShowClockText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Clock", 115.0f, 155.0f, 185.0f, 25.0f );
			if ( ShowClockLabel != null )
			{
				ShowClockLabel.a ( "Main" );
				ShowClockLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockLabel.b ( 1.0f, 1.0f );
				ShowClockLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowClockValue = win.Bm ( ).A ( "ShowClock", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 305.0f, 155.0f, 220.0f, 25.0f );
			if ( ShowClockValue != null )
			{
				ShowClockValue.a ( "Main" );
				ShowClockValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockValue.b ( 1.0f, 1.0f );
				ShowClockValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			HideMenuLabel = win.Bm ( ).A ( "HideMenuText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Auto Hide Corner Buttons", 115.0f, 190.0f, 185.0f, 25.0f );
			if ( HideMenuLabel != null )
			{
				HideMenuLabel.a ( "Main" );
				HideMenuLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuLabel.b ( 1.0f, 1.0f );
				HideMenuLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			HideMenuValue = win.Bm ( ).A ( "HideMenu", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 305.0f, 190.0f, 220.0f, 25.0f );
			if ( HideMenuValue != null )
			{
				HideMenuValue.a ( "Main" );
				HideMenuValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuValue.b ( 1.0f, 1.0f );
				HideMenuValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ScoresBlendLabel = win.Bm ( ).A ( "ScoresTimeBlendText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Transparency", 115.0f, 225.0f, 185.0f, 25.0f );
			if ( ScoresBlendLabel != null )
			{
				ScoresBlendLabel.a ( "Main" );
				ScoresBlendLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendLabel.b ( 1.0f, 1.0f );
				ScoresBlendLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			// This A overload takes no ButtonKind and returns a SliderControl; FlashBatteryValue,
			// BatteryTransValue and BrightnessValue are made the same way.
			ScoresBlendValue = win.Bm ( ).A ( "ScoresTimeBlend", "MWIN_TEXBUT_DEFAULT", " ", 305.0f, 225.0f, 220.0f, 25.0f );
			if ( ScoresBlendValue != null )
			{
				// The cast in the alignment call below makes that call resolve against Button's A,
				// as it does for the other sliders.
				ScoresBlendValue.a ( "Main" );
				ScoresBlendValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendValue.b ( 1.0f, 1.0f );
				( ( Button ) ScoresBlendValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			// The battery rows start at 270, which is 45 below the transparency row at 225, and
			// then return to 35 steps: 305, 340, 375.
			ShowBatteryLabel = win.Bm ( ).A ( "ShowBatteryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Show Battery Indicator", 115.0f, 270.0f, 185.0f, 25.0f );
			if ( ShowBatteryLabel != null )
			{
				ShowBatteryLabel.a ( "Main" );
				ShowBatteryLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowBatteryLabel.b ( 1.0f, 1.0f );
				ShowBatteryLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			// ShowBatteryValue is the only value control in the file made with ButtonKind.Dash and
			// a visible caption, "Row 1". It appears only in the desktop set.
			ShowBatteryValue = win.Bm ( ).A ( "ShowBattery", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 305.0f, 270.0f, 220.0f, 25.0f );
			if ( ShowBatteryValue != null )
			{
				ShowBatteryValue.a ( "Main" );
				ShowBatteryValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowBatteryValue.b ( 1.0f, 1.0f );
				ShowBatteryValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			BatteryPosLabel = win.Bm ( ).A ( "BatteryPosText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Battery Indicator Position", 115.0f, 305.0f, 185.0f, 25.0f );
			if ( BatteryPosLabel != null )
			{
				BatteryPosLabel.a ( "Main" );
				BatteryPosLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BatteryPosLabel.b ( 1.0f, 1.0f );
				BatteryPosLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			BatteryPosValue = win.Bm ( ).A ( "BatteryPos", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 305.0f, 305.0f, 220.0f, 25.0f );
			if ( BatteryPosValue != null )
			{
				BatteryPosValue.a ( "Main" );
				BatteryPosValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BatteryPosValue.b ( 1.0f, 1.0f );
				BatteryPosValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			FlashBatteryLabel = win.Bm ( ).A ( "FlashBatteryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Flash Indicator When Less Than", 115.0f, 340.0f, 185.0f, 25.0f );
			if ( FlashBatteryLabel != null )
			{
				FlashBatteryLabel.a ( "Main" );
				FlashBatteryLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				FlashBatteryLabel.b ( 1.0f, 1.0f );
				FlashBatteryLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			// Unlike the other sliders, this one is created with a non-blank caption, " N %".
			FlashBatteryValue = win.Bm ( ).A ( "FlashBattery", "MWIN_TEXBUT_DEFAULT", " N %", 305.0f, 340.0f, 220.0f, 25.0f );
			if ( FlashBatteryValue != null )
			{
				FlashBatteryValue.a ( "Main" );
				FlashBatteryValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				FlashBatteryValue.b ( 1.0f, 1.0f );
				( ( Button ) FlashBatteryValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			BatteryTransLabel = win.Bm ( ).A ( "BatteryTransText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Battery Indicator Transparency", 115.0f, 375.0f, 185.0f, 25.0f );
			if ( BatteryTransLabel != null )
			{
				BatteryTransLabel.a ( "Main" );
				BatteryTransLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BatteryTransLabel.b ( 1.0f, 1.0f );
				BatteryTransLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			BatteryTransValue = win.Bm ( ).A ( "BatteryTrans", "MWIN_TEXBUT_DEFAULT", " ", 305.0f, 375.0f, 220.0f, 25.0f );
			if ( BatteryTransValue != null )
			{
				BatteryTransValue.a ( "Main" );
				BatteryTransValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BatteryTransValue.b ( 1.0f, 1.0f );
				( ( Button ) BatteryTransValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			// One summary message covers any number of failed controls, since f does not record
			// which control failed.
			if ( !f )
			{
				Log2.LogStep ( "Could not add button(s) to window" );
				return false;
			}

			return true;
		}


		/// <summary>
		/// Phone-portrait builder. It follows the desktop builder's steps with different window
		/// options, a dark 0.8 colour, Centre alignment, and (true, false) for the IsDesktop case.
		/// </summary>
		public Window CreatePhonePortraitWindow ( WindowWorkspace desk )
		{
			MainWindow = null;
			// BWo 50 plus BWp 430 gives 480. BWq and BWr are true, and BWt is "Main", the same
			// string every control passes to a().
			var options = new Window.WindowOptions ( ) { BWn = Window.WindowAnchor2.Standard, BWO = 0f, BWo = 50f, BWP = 640f, BWp = 430f, BWQ = Window.WindowAnchor.BWG, BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_DEFAULT", BWt = "Main", BWS = "Display Options", BWV = "Back", BWW = null, BWX = null, BWx = null, BWY = null };

			desk.SetLayout ( DisplayProfile.Layout.PhonePortrait );
			MainWindow = desk.AddWindow ( "MainWin", in options );
			if ( MainWindow == null )
			{
				Log2.LogStep ( "Could not add window" );
				return null;
			}

			MainWindow.A ( 0f, 0f, 0f, 0.8f );
			MainWindow.A ( 1.0f, 1.0f );
			MainWindow.A ( TextRenderer.HorizontalAlign.Centre );
			MainWindow.B ( 0f, 0f );

			// Add buttons
			if ( !AddPhonePortraitControls ( MainWindow ) )
				Log2.LogStep ( "Could not add buttons to window" );

			// Options is read here, so this builder also needs a prior BindContext.
			if ( Options.ScreenMetrics.IsDesktop )
				MainWindow.A ( true, false );

			MainWindow.A ( ( Control ) this );
			return MainWindow;
		}


		/// <summary>
		/// Builds six rows (brightness, game time, format, clock, corner buttons, transparency)
		/// with no background and no battery rows. BackgroundControl and the battery fields are not
		/// reset here and keep earlier values.
		/// </summary>
		public bool AddPhonePortraitControls ( Window win )
		{
			BrightnessLabel = null;
			BrightnessValue = null;
			ShowTimeLabel = null;
			ShowTimeValue = null;
			TimeFormatLabel = null;
			TimeFormatValue = null;
			ShowClockLabel = null;
			ShowClockValue = null;
			HideMenuLabel = null;
			HideMenuValue = null;
			ScoresBlendLabel = null;
			ScoresBlendValue = null;

			if ( win == null )
			{
				Log2.LogStep ( "No window" );
				return false;
			}

			bool f = true;

			// Each label starts at 10 and spans 340, ending at 350; its value starts at 355 and
			// spans 270, ending at 625. Rows sit at 10, 75, 125, 175, 225 and 270: a 65 gap after
			// brightness, 50 between the toggle rows, and 45 before transparency.
			BrightnessLabel = win.Bm ( ).A ( "BrightText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Brightness when Playing", 10.0f, 10.0f, 340.0f, 40.0f );
			if ( BrightnessLabel != null )
			{
				BrightnessLabel.a ( "Main" );
				BrightnessLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BrightnessLabel.b ( 1.0f, 1.0f );
				BrightnessLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			// The brightness slider gets an empty caption, whereas the other blank value controls
			// use a single space.
			BrightnessValue = win.Bm ( ).A ( "Brightness", "MWIN_TEXBUT_DEFAULT", "", 355.0f, 10.0f, 270.0f, 40.0f );
			if ( BrightnessValue != null )
			{
				BrightnessValue.a ( "Main" );
				BrightnessValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BrightnessValue.b ( 1.0f, 1.0f );
				( ( Button ) BrightnessValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowTimeLabel = win.Bm ( ).A ( "ShowTimeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Time", 10.0f, 75.0f, 340.0f, 40.0f );
			if ( ShowTimeLabel != null )
			{
				ShowTimeLabel.a ( "Main" );
				ShowTimeLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeLabel.b ( 1.0f, 1.0f );
				ShowTimeLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowTimeValue = win.Bm ( ).A ( "ShowTime", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 355.0f, 75.0f, 270.0f, 40.0f );
			if ( ShowTimeValue != null )
			{
				ShowTimeValue.a ( "Main" );
				ShowTimeValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeValue.b ( 1.0f, 1.0f );
				ShowTimeValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			TimeFormatLabel = win.Bm ( ).A ( "TimeFormatText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Format", 10.0f, 125.0f, 340.0f, 40.0f );
			if ( TimeFormatLabel != null )
			{
				TimeFormatLabel.a ( "Main" );
				TimeFormatLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatLabel.b ( 1.0f, 1.0f );
				TimeFormatLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			TimeFormatValue = win.Bm ( ).A ( "TimeFormat", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 355.0f, 125.0f, 270.0f, 40.0f );
			if ( TimeFormatValue != null )
			{
				TimeFormatValue.a ( "Main" );
				TimeFormatValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatValue.b ( 1.0f, 1.0f );
				TimeFormatValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowClockLabel = win.Bm ( ).A ( "ShowClockText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Clock", 10.0f, 175.0f, 340.0f, 40.0f );
			if ( ShowClockLabel != null )
			{
				ShowClockLabel.a ( "Main" );
				ShowClockLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockLabel.b ( 1.0f, 1.0f );
				ShowClockLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowClockValue = win.Bm ( ).A ( "ShowClock", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 355.0f, 175.0f, 270.0f, 40.0f );
			if ( ShowClockValue != null )
			{
				ShowClockValue.a ( "Main" );
				ShowClockValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockValue.b ( 1.0f, 1.0f );
				ShowClockValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			HideMenuLabel = win.Bm ( ).A ( "HideMenuText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Auto Hide Corner Buttons", 10.0f, 225.0f, 340.0f, 40.0f );
			if ( HideMenuLabel != null )
			{
				HideMenuLabel.a ( "Main" );
				HideMenuLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuLabel.b ( 1.0f, 1.0f );
				HideMenuLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			HideMenuValue = win.Bm ( ).A ( "HideMenu", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 355.0f, 225.0f, 270.0f, 40.0f );
			if ( HideMenuValue != null )
			{
				HideMenuValue.a ( "Main" );
				HideMenuValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuValue.b ( 1.0f, 1.0f );
				HideMenuValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ScoresBlendLabel = win.Bm ( ).A ( "ScoresTimeBlendText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Transparency", 10.0f, 270.0f, 340.0f, 40.0f );
			if ( ScoresBlendLabel != null )
			{
				ScoresBlendLabel.a ( "Main" );
				ScoresBlendLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendLabel.b ( 1.0f, 1.0f );
				ScoresBlendLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ScoresBlendValue = win.Bm ( ).A ( "ScoresTimeBlend", "MWIN_TEXBUT_DEFAULT", " ", 355.0f, 270.0f, 270.0f, 40.0f );
			if ( ScoresBlendValue != null )
			{
				ScoresBlendValue.a ( "Main" );
				ScoresBlendValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendValue.b ( 1.0f, 1.0f );
				( ( Button ) ScoresBlendValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			if ( !f )
			{
				Log2.LogStep ( "Could not add button(s) to window" );
				return false;
			}

			return true;
		}


		/// <summary>
		/// Phone-landscape builder. Its steps and appearance calls match the phone-portrait
		/// builder, differing only in BWo and BWp and the control set it adds.
		/// </summary>
		public Window CreatePhoneLandscapeWindow ( WindowWorkspace desk )
		{
			MainWindow = null;
			// BWo 55 plus BWp 425 gives 480.
			var options = new Window.WindowOptions ( ) { BWn = Window.WindowAnchor2.Standard, BWO = 0f, BWo = 55f, BWP = 640f, BWp = 425f, BWQ = Window.WindowAnchor.BWG, BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_DEFAULT", BWt = "Main", BWS = "Display Options", BWV = "Back", BWW = null, BWX = null, BWx = null, BWY = null };

			desk.SetLayout ( DisplayProfile.Layout.PhoneLandscape );
			MainWindow = desk.AddWindow ( "MainWin", in options );
			if ( MainWindow == null )
			{
				Log2.LogStep ( "Could not add window" );
				return null;
			}

			MainWindow.A ( 0f, 0f, 0f, 0.8f );
			MainWindow.A ( 1.0f, 1.0f );
			MainWindow.A ( TextRenderer.HorizontalAlign.Centre );
			MainWindow.B ( 0f, 0f );

			// Add buttons.
			if ( !AddPhoneLandscapeControls ( MainWindow ) )
				Log2.LogStep ( "Could not add buttons to window" );

			if ( Options.ScreenMetrics.IsDesktop )
				MainWindow.A ( true, false );

			MainWindow.A ( ( Control ) this );
			return MainWindow;
		}


		/// <summary>
		/// Uses the same six rows as phone portrait, with larger cells, and likewise leaves the
		/// background and battery fields untouched.
		/// </summary>
		public bool AddPhoneLandscapeControls ( Window win )
		{
			BrightnessLabel = null;
			BrightnessValue = null;
			ShowTimeLabel = null;
			ShowTimeValue = null;
			TimeFormatLabel = null;
			TimeFormatValue = null;
			ShowClockLabel = null;
			ShowClockValue = null;
			HideMenuLabel = null;
			HideMenuValue = null;
			ScoresBlendLabel = null;
			ScoresBlendValue = null;

			if ( win == null )
			{
				Log2.LogStep ( "No window" );
				return false;
			}

			bool f = true;

			// Each label runs from 10 to 285, which is 10 + 275, and its value starts at 290 with
			// a span of 330, ending at 620. Rows sit at 15, then 90 after a 75 gap, then in 55
			// steps: 145, 200, 255, 310. Each row is 45 high.
			BrightnessLabel = win.Bm ( ).A ( "BrightText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Brightness when Playing", 10.0f, 15.0f, 275.0f, 45.0f );
			if ( BrightnessLabel != null )
			{
				BrightnessLabel.a ( "Main" );
				BrightnessLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BrightnessLabel.b ( 1.0f, 1.0f );
				BrightnessLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			BrightnessValue = win.Bm ( ).A ( "Brightness", "MWIN_TEXBUT_DEFAULT", "", 290.0f, 15.0f, 330.0f, 45.0f );
			if ( BrightnessValue != null )
			{
				BrightnessValue.a ( "Main" );
				BrightnessValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BrightnessValue.b ( 1.0f, 1.0f );
				( ( Button ) BrightnessValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowTimeLabel = win.Bm ( ).A ( "ShowTimeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Time", 10.0f, 90.0f, 275.0f, 45.0f );
			if ( ShowTimeLabel != null )
			{
				ShowTimeLabel.a ( "Main" );
				ShowTimeLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeLabel.b ( 1.0f, 1.0f );
				ShowTimeLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowTimeValue = win.Bm ( ).A ( "ShowTime", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 290.0f, 90.0f, 330.0f, 45.0f );
			if ( ShowTimeValue != null )
			{
				ShowTimeValue.a ( "Main" );
				ShowTimeValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeValue.b ( 1.0f, 1.0f );
				ShowTimeValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			TimeFormatLabel = win.Bm ( ).A ( "TimeFormatText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Format", 10.0f, 145.0f, 275.0f, 45.0f );
			if ( TimeFormatLabel != null )
			{
				TimeFormatLabel.a ( "Main" );
				TimeFormatLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatLabel.b ( 1.0f, 1.0f );
				TimeFormatLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			TimeFormatValue = win.Bm ( ).A ( "TimeFormat", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 290.0f, 145.0f, 330.0f, 45.0f );
			if ( TimeFormatValue != null )
			{
				TimeFormatValue.a ( "Main" );
				TimeFormatValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatValue.b ( 1.0f, 1.0f );
				TimeFormatValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowClockLabel = win.Bm ( ).A ( "ShowClockText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Clock", 10.0f, 200.0f, 275.0f, 45.0f );
			if ( ShowClockLabel != null )
			{
				ShowClockLabel.a ( "Main" );
				ShowClockLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockLabel.b ( 1.0f, 1.0f );
				ShowClockLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowClockValue = win.Bm ( ).A ( "ShowClock", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 290.0f, 200.0f, 330.0f, 45.0f );
			if ( ShowClockValue != null )
			{
				ShowClockValue.a ( "Main" );
				ShowClockValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockValue.b ( 1.0f, 1.0f );
				ShowClockValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			HideMenuLabel = win.Bm ( ).A ( "HideMenuText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Auto Hide Corner Buttons", 10.0f, 255.0f, 275.0f, 45.0f );
			if ( HideMenuLabel != null )
			{
				HideMenuLabel.a ( "Main" );
				HideMenuLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuLabel.b ( 1.0f, 1.0f );
				HideMenuLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			HideMenuValue = win.Bm ( ).A ( "HideMenu", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 290.0f, 255.0f, 330.0f, 45.0f );
			if ( HideMenuValue != null )
			{
				HideMenuValue.a ( "Main" );
				HideMenuValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuValue.b ( 1.0f, 1.0f );
				HideMenuValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ScoresBlendLabel = win.Bm ( ).A ( "ScoresTimeBlendText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Transparency", 10.0f, 310.0f, 275.0f, 45.0f );
			if ( ScoresBlendLabel != null )
			{
				ScoresBlendLabel.a ( "Main" );
				ScoresBlendLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendLabel.b ( 1.0f, 1.0f );
				ScoresBlendLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ScoresBlendValue = win.Bm ( ).A ( "ScoresTimeBlend", "MWIN_TEXBUT_DEFAULT", " ", 290.0f, 310.0f, 330.0f, 45.0f );
			if ( ScoresBlendValue != null )
			{
				ScoresBlendValue.a ( "Main" );
				ScoresBlendValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendValue.b ( 1.0f, 1.0f );
				( ( Button ) ScoresBlendValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			if ( !f )
			{
				Log2.LogStep ( "Could not add button(s) to window" );
				return false;
			}

			return true;
		}


		/// <summary>
		/// Tablet-portrait builder. It is identical to the phone builders apart from its vertical
		/// split and BWT, which is "MWIN_TEXBUT_NONE" instead of "MWIN_TEXBUT_DEFAULT".
		/// </summary>
		public Window CreateTabletPortraitWindow ( WindowWorkspace desk )
		{
			MainWindow = null;
			// BWo 35 plus BWp 445 gives 480.
			var options = new Window.WindowOptions ( ) { BWn = Window.WindowAnchor2.Standard, BWO = 0f, BWo = 35f, BWP = 640f, BWp = 445f, BWQ = Window.WindowAnchor.BWG, BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "Main", BWS = "Display Options", BWV = "Back", BWW = null, BWX = null, BWx = null, BWY = null };

			desk.SetLayout ( DisplayProfile.Layout.TabletPortrait );
			MainWindow = desk.AddWindow ( "MainWin", in options );
			if ( MainWindow == null )
			{
				Log2.LogStep ( "Could not add window" );
				return null;
			}

			MainWindow.A ( 0f, 0f, 0f, 0.8f );
			MainWindow.A ( 1.0f, 1.0f );
			MainWindow.A ( TextRenderer.HorizontalAlign.Centre );
			MainWindow.B ( 0f, 0f );

			// Add buttons
			if ( !AddTabletPortraitControls ( MainWindow ) )
				Log2.LogStep ( "Could not add buttons to window" );

			if ( Options.ScreenMetrics.IsDesktop )
				MainWindow.A ( true, false );

			MainWindow.A ( ( Control ) this );
			return MainWindow;
		}


		/// <summary>
		/// Builds the same six rows as the phone sets plus a background. Every control except the
		/// background also receives E(true).
		/// </summary>
		public bool AddTabletPortraitControls ( Window win )
		{
			// BackgroundControl is reset here because this layout recreates it; the battery fields
			// are not reset.
			BackgroundControl = null;
			BrightnessLabel = null;
			BrightnessValue = null;
			ShowTimeLabel = null;
			ShowTimeValue = null;
			TimeFormatLabel = null;
			TimeFormatValue = null;
			ShowClockLabel = null;
			ShowClockValue = null;
			HideMenuLabel = null;
			HideMenuValue = null;
			ScoresBlendLabel = null;
			ScoresBlendValue = null;

			if ( win == null )
			{
				Log2.LogStep ( "No window" );
				return false;
			}

			bool f = true;

			// 5 + 630 + 5 equals 640, the BWP width used by every builder's window options.
			BackgroundControl = win.Bm ( ).A ( "Bg", Button.ButtonKind.Space, "Back1", "", 5.0f, 5.0f, 630.0f, 270.0f );
			if ( BackgroundControl != null )
			{
				BackgroundControl.a ( "Main" );
				BackgroundControl.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BackgroundControl.b ( 1.0f, 1.0f );
				BackgroundControl.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			// Each label runs from 15 to 295, which is 15 + 280, and its value starts at 300 with
			// a span of 320, ending at 620. Rows sit at 20, then 70 after a 50 gap, then 40 apart:
			// 110, 150, 190, 230.
			BrightnessLabel = win.Bm ( ).A ( "BrightText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Brightness when Playing", 15.0f, 20.0f, 280.0f, 30.0f );
			if ( BrightnessLabel != null )
			{
				// E(true) is called before a("Main") on each tablet control. Neither the phone
				// sets nor the desktop set call E.
				BrightnessLabel.E ( true );
				BrightnessLabel.a ( "Main" );
				BrightnessLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BrightnessLabel.b ( 1.0f, 1.0f );
				BrightnessLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			BrightnessValue = win.Bm ( ).A ( "Brightness", "MWIN_TEXBUT_DEFAULT", "", 300.0f, 20.0f, 320.0f, 30.0f );
			if ( BrightnessValue != null )
			{
				BrightnessValue.E ( true );
				BrightnessValue.a ( "Main" );
				BrightnessValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BrightnessValue.b ( 1.0f, 1.0f );
				( ( Button ) BrightnessValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowTimeLabel = win.Bm ( ).A ( "ShowTimeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Time", 15.0f, 70.0f, 280.0f, 30.0f );
			if ( ShowTimeLabel != null )
			{
				ShowTimeLabel.E ( true );
				ShowTimeLabel.a ( "Main" );
				ShowTimeLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeLabel.b ( 1.0f, 1.0f );
				ShowTimeLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowTimeValue = win.Bm ( ).A ( "ShowTime", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 300.0f, 70.0f, 320.0f, 30.0f );
			if ( ShowTimeValue != null )
			{
				ShowTimeValue.E ( true );
				ShowTimeValue.a ( "Main" );
				ShowTimeValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeValue.b ( 1.0f, 1.0f );
				ShowTimeValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			TimeFormatLabel = win.Bm ( ).A ( "TimeFormatText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Format", 15.0f, 110.0f, 280.0f, 30.0f );
			if ( TimeFormatLabel != null )
			{
				TimeFormatLabel.E ( true );
				TimeFormatLabel.a ( "Main" );
				TimeFormatLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatLabel.b ( 1.0f, 1.0f );
				TimeFormatLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			TimeFormatValue = win.Bm ( ).A ( "TimeFormat", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 300.0f, 110.0f, 320.0f, 30.0f );
			if ( TimeFormatValue != null )
			{
				TimeFormatValue.E ( true );
				TimeFormatValue.a ( "Main" );
				TimeFormatValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatValue.b ( 1.0f, 1.0f );
				TimeFormatValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowClockLabel = win.Bm ( ).A ( "ShowClockText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Clock", 15.0f, 150.0f, 280.0f, 30.0f );
			if ( ShowClockLabel != null )
			{
				ShowClockLabel.E ( true );
				ShowClockLabel.a ( "Main" );
				ShowClockLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockLabel.b ( 1.0f, 1.0f );
				ShowClockLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowClockValue = win.Bm ( ).A ( "ShowClock", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 300.0f, 150.0f, 320.0f, 30.0f );
			if ( ShowClockValue != null )
			{
				ShowClockValue.E ( true );
				ShowClockValue.a ( "Main" );
				ShowClockValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockValue.b ( 1.0f, 1.0f );
				ShowClockValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			HideMenuLabel = win.Bm ( ).A ( "HideMenuText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Auto Hide Corner Buttons", 15.0f, 190.0f, 280.0f, 30.0f );
			if ( HideMenuLabel != null )
			{
				HideMenuLabel.E ( true );
				HideMenuLabel.a ( "Main" );
				HideMenuLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuLabel.b ( 1.0f, 1.0f );
				HideMenuLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			HideMenuValue = win.Bm ( ).A ( "HideMenu", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 300.0f, 190.0f, 320.0f, 30.0f );
			if ( HideMenuValue != null )
			{
				HideMenuValue.E ( true );
				HideMenuValue.a ( "Main" );
				HideMenuValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuValue.b ( 1.0f, 1.0f );
				HideMenuValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ScoresBlendLabel = win.Bm ( ).A ( "ScoresTimeBlendText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Transparency", 15.0f, 230.0f, 280.0f, 30.0f );
			if ( ScoresBlendLabel != null )
			{
				ScoresBlendLabel.E ( true );
				ScoresBlendLabel.a ( "Main" );
				ScoresBlendLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendLabel.b ( 1.0f, 1.0f );
				ScoresBlendLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ScoresBlendValue = win.Bm ( ).A ( "ScoresTimeBlend", "MWIN_TEXBUT_DEFAULT", " ", 300.0f, 230.0f, 320.0f, 30.0f );
			if ( ScoresBlendValue != null )
			{
				ScoresBlendValue.E ( true );
				ScoresBlendValue.a ( "Main" );
				ScoresBlendValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendValue.b ( 1.0f, 1.0f );
				( ( Button ) ScoresBlendValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			if ( !f )
			{
				Log2.LogStep ( "Could not add button(s) to window" );
				return false;
			}

			return true;
		}


		/// <summary>
		/// Tablet-landscape builder. It matches the tablet-portrait builder apart from BWo, BWp and
		/// the control set it adds.
		/// </summary>
		public Window CreateTabletLandscapeWindow ( WindowWorkspace desk )
		{
			MainWindow = null;
			// BWo 40 plus BWp 440 gives 480.
			var options = new Window.WindowOptions ( ) { BWn = Window.WindowAnchor2.Standard, BWO = 0f, BWo = 40f, BWP = 640f, BWp = 440f, BWQ = Window.WindowAnchor.BWG, BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "Main", BWS = "Display Options", BWV = "Back", BWW = null, BWX = null, BWx = null, BWY = null };

			desk.SetLayout ( DisplayProfile.Layout.TabletLandscape );
			MainWindow = desk.AddWindow ( "MainWin", in options );
			if ( MainWindow == null )
			{
				Log2.LogStep ( "Could not add window" );
				return null;
			}

			MainWindow.A ( 0f, 0f, 0f, 0.8f );
			MainWindow.A ( 1.0f, 1.0f );
			MainWindow.A ( TextRenderer.HorizontalAlign.Centre );
			MainWindow.B ( 0f, 0f );

			// Add buttons.
			if ( !AddTabletLandscapeControls ( MainWindow ) )
				Log2.LogStep ( "Could not add buttons to window" );

			if ( Options.ScreenMetrics.IsDesktop )
				MainWindow.A ( true, false );

			MainWindow.A ( ( Control ) this );
			return MainWindow;
		}


		/// <summary>
		/// Builds the same background and six rows as tablet portrait, with narrower labels and
		/// E(true) on every control except the background.
		/// </summary>
		public bool AddTabletLandscapeControls ( Window win )
		{
			BackgroundControl = null;
			BrightnessLabel = null;
			BrightnessValue = null;
			ShowTimeLabel = null;
			ShowTimeValue = null;
			TimeFormatLabel = null;
			TimeFormatValue = null;
			ShowClockLabel = null;
			ShowClockValue = null;
			HideMenuLabel = null;
			HideMenuValue = null;
			ScoresBlendLabel = null;
			ScoresBlendValue = null;

			if ( win == null )
			{
				Log2.LogStep ( "No window" );
				return false;
			}

			bool f = true;

			// 35 + 570 + 35 equals 640, so the background sits evenly between both edges of the
			// 640 width.
			BackgroundControl = win.Bm ( ).A ( "Bg", Button.ButtonKind.Space, "Back1", "", 35.0f, 5.0f, 570.0f, 305.0f );
			if ( BackgroundControl != null )
			{
				BackgroundControl.a ( "Main" );
				BackgroundControl.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BackgroundControl.b ( 1.0f, 1.0f );
				BackgroundControl.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			// Each label runs from 45 to 265, which is 45 + 220, and its value starts at 270 with
			// a span of 320, ending at 590. That end is less than the background's 35 + 570 = 605.
			// Rows sit at 20, then 80 after a 60 gap, then 45 apart: 125, 170, 215, 260.
			BrightnessLabel = win.Bm ( ).A ( "BrightText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Brightness when Playing", 45.0f, 20.0f, 220.0f, 35.0f );
			if ( BrightnessLabel != null )
			{
				BrightnessLabel.E ( true );
				BrightnessLabel.a ( "Main" );
				BrightnessLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BrightnessLabel.b ( 1.0f, 1.0f );
				BrightnessLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			BrightnessValue = win.Bm ( ).A ( "Brightness", "MWIN_TEXBUT_DEFAULT", "", 270.0f, 20.0f, 320.0f, 35.0f );
			if ( BrightnessValue != null )
			{
				BrightnessValue.E ( true );
				BrightnessValue.a ( "Main" );
				BrightnessValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				BrightnessValue.b ( 1.0f, 1.0f );
				( ( Button ) BrightnessValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowTimeLabel = win.Bm ( ).A ( "ShowTimeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Game Time", 45.0f, 80.0f, 220.0f, 35.0f );
			if ( ShowTimeLabel != null )
			{
				ShowTimeLabel.E ( true );
				ShowTimeLabel.a ( "Main" );
				ShowTimeLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeLabel.b ( 1.0f, 1.0f );
				ShowTimeLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowTimeValue = win.Bm ( ).A ( "ShowTime", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 270.0f, 80.0f, 320.0f, 35.0f );
			if ( ShowTimeValue != null )
			{
				ShowTimeValue.E ( true );
				ShowTimeValue.a ( "Main" );
				ShowTimeValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowTimeValue.b ( 1.0f, 1.0f );
				ShowTimeValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			TimeFormatLabel = win.Bm ( ).A ( "TimeFormatText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Format", 45.0f, 125.0f, 220.0f, 35.0f );
			if ( TimeFormatLabel != null )
			{
				TimeFormatLabel.E ( true );
				TimeFormatLabel.a ( "Main" );
				TimeFormatLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatLabel.b ( 1.0f, 1.0f );
				TimeFormatLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			TimeFormatValue = win.Bm ( ).A ( "TimeFormat", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 270.0f, 125.0f, 320.0f, 35.0f );
			if ( TimeFormatValue != null )
			{
				TimeFormatValue.E ( true );
				TimeFormatValue.a ( "Main" );
				TimeFormatValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				TimeFormatValue.b ( 1.0f, 1.0f );
				TimeFormatValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ShowClockLabel = win.Bm ( ).A ( "ShowClockText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Clock", 45.0f, 170.0f, 220.0f, 35.0f );
			if ( ShowClockLabel != null )
			{
				ShowClockLabel.E ( true );
				ShowClockLabel.a ( "Main" );
				ShowClockLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockLabel.b ( 1.0f, 1.0f );
				ShowClockLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ShowClockValue = win.Bm ( ).A ( "ShowClock", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 270.0f, 170.0f, 320.0f, 35.0f );
			if ( ShowClockValue != null )
			{
				ShowClockValue.E ( true );
				ShowClockValue.a ( "Main" );
				ShowClockValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ShowClockValue.b ( 1.0f, 1.0f );
				ShowClockValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			HideMenuLabel = win.Bm ( ).A ( "HideMenuText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Auto Hide Corner Buttons", 45.0f, 215.0f, 220.0f, 35.0f );
			if ( HideMenuLabel != null )
			{
				HideMenuLabel.E ( true );
				HideMenuLabel.a ( "Main" );
				HideMenuLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuLabel.b ( 1.0f, 1.0f );
				HideMenuLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			HideMenuValue = win.Bm ( ).A ( "HideMenu", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 270.0f, 215.0f, 320.0f, 35.0f );
			if ( HideMenuValue != null )
			{
				HideMenuValue.E ( true );
				HideMenuValue.a ( "Main" );
				HideMenuValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				HideMenuValue.b ( 1.0f, 1.0f );
				HideMenuValue.A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			ScoresBlendLabel = win.Bm ( ).A ( "ScoresTimeBlendText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Transparency", 45.0f, 260.0f, 220.0f, 35.0f );
			if ( ScoresBlendLabel != null )
			{
				ScoresBlendLabel.E ( true );
				ScoresBlendLabel.a ( "Main" );
				ScoresBlendLabel.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendLabel.b ( 1.0f, 1.0f );
				ScoresBlendLabel.A ( TextRenderer.HorizontalAlign.Right );

			}
			else
				f = false;

			ScoresBlendValue = win.Bm ( ).A ( "ScoresTimeBlend", "MWIN_TEXBUT_DEFAULT", " ", 270.0f, 260.0f, 320.0f, 35.0f );
			if ( ScoresBlendValue != null )
			{
				ScoresBlendValue.E ( true );
				ScoresBlendValue.a ( "Main" );
				ScoresBlendValue.B ( 0.0f, 0.0f, 0.0f, 0.8f );
				ScoresBlendValue.b ( 1.0f, 1.0f );
				( ( Button ) ScoresBlendValue ).A ( TextRenderer.HorizontalAlign.Centre );

			}
			else
				f = false;

			if ( !f )
			{
				Log2.LogStep ( "Could not add button(s) to window" );
				return false;
			}

			return true;
		}


		/// <summary>
		/// Reset this instance.
		/// </summary>
		public override void OnLoad ( )
		{
			// Release everything
			CurrentDisplay = null;
			// Options is the one field OnLoad leaves as it is; the constructors clear it
			// themselves. Only fields change here: nothing is called on the collection or window
			// that were referenced.
			MainWindow = null;
			BackgroundControl = null;
			ShowTimeLabel = null;
			ShowTimeValue = null;
			TimeFormatLabel = null;
			TimeFormatValue = null;
			ShowClockLabel = null;
			ShowClockValue = null;
			HideMenuLabel = null;
			HideMenuValue = null;
			ScoresBlendLabel = null;
			ScoresBlendValue = null;
			ShowBatteryLabel = null;
			ShowBatteryValue = null;
			BatteryPosLabel = null;
			BatteryPosValue = null;
			FlashBatteryLabel = null;
			FlashBatteryValue = null;
			BatteryTransLabel = null;
			BatteryTransValue = null;
			// The brightness fields are cleared here as well, so after OnLoad no control reference
			// from any layout remains.
			BrightnessLabel = null;
			BrightnessValue = null;
		}
	} //class DisplayOptionsMenu
} //namespace App.Menus
