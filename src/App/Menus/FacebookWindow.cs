/*
 * Builds the "AccFacebook" screen: one fixed 640 by 480 main window holding a title picture, a
 * status label and a back button, with positions chosen by the display layout. The constructors
 * clear the widget fields through OnLoad and then bind to the parent host, which supplies the
 * window and the display profile. TryBind also registers the screen with the host under a screen
 * id. When the host is ready, OnHostReady calls CreateCollection, which adds the collection and
 * runs the Build*Window method for the window manager's layout; that method creates the window and
 * calls the matching Add*Controls. ApplyLayout adds buttons to a window that already exists. Every
 * build overwrites the public widget fields.
 */
using App.Widgets;

namespace App.Menus {
	/// <summary>
	/// Implements page AccFacebook
	/// </summary>
	public class FacebookWindow : Control {
		// Variable declarations

		public Utilities.DisplayProfile				Profile;
		/// <summary>
		/// Holds the collection from the most recent CreateCollection call. That call sets it to
		/// null first, so it stays null if the desktop or the collection cannot be obtained.
		/// </summary>
		public WindowWorkspace				Collection;
		/// <summary>
		/// Holds the window built by whichever Build*Window method ran last. Each of them clears it
		/// first, so it is null after a failed AddWindow.
		/// </summary>
		public Window				MainWindow;
		/// <summary>
		/// The three button fields are cleared at the top of every Add*Controls call and then
		/// filled one by one. After a partial failure, the buttons that were added stay set and the
		/// ones that failed stay null.
		/// </summary>
		public Button				TitlePicture;
		public Button				StatusLabel;
		public Button				BackButton;
		//
		// Window start: SetupWindow
		//
		public FacebookWindow(WindowManager mWin, ScreenHost parentWin) : base(mWin, parentWin) {
			// Init variable declarations

			Profile = null;

			// OnLoad clears the widget fields before binding, so a new instance holds no widget
			// references until a build method fills them. Binding happens only when a parent host
			// is given; without one, Profile stays null.
			OnLoad();
			if (parentWin != null) BindContext(parentWin);
			{ if (window != null) Profile = window.Profile; }

		}   // SetupWindow
		/// <summary>
		/// Follows the same steps as the constructor above, but passes only the parent host to the
		/// base class, with no window manager.
		/// </summary>
		public FacebookWindow(ScreenHost parentWin) : base(parentWin) {
			// Init variable declarations

			Profile = null;

			OnLoad();
			if (parentWin != null) BindContext(parentWin);
			{ if (window != null) Profile = window.Profile; }

		}   // SetupWindow
		/// <summary>
		/// Refreshes the context from the host. The base binding runs first, then the window is
		/// read from the host and the profile is copied from it. The condition is logged with an
		/// empty message.
		/// </summary>
		public void BindContext(ScreenHost parentWin) {
			// Param assertions

			Utilities.Log2.LogCondition((parentWin != null) && (parentWin.GetWindow() != null), "");

			base.BindContext(parentWin);

			window = parentWin.GetWindow();
			// Profile follows the window and becomes null when the host has no window. The
			// Build*Window methods read Profile.Settings, so they need this step to have produced
			// a non-null profile.
			Profile = window != null ? window.Profile : null;
		}
		/// <summary>
		/// Binds to the host and then registers this screen under the given screen id, returning
		/// whatever RegisterScreen returns. Because binding comes first, the screen already has its
		/// window and profile when the host registers it.
		/// </summary>
		public bool TryBind(ScreenHost parentWin, App.Core.ScreenId tab) {
			// Param assertions

			Utilities.Log2.LogCondition((parentWin != null), "");

			BindContext(parentWin);

			return parentWin.RegisterScreen(tab, this);
		}   // SetupWindow
		/// <summary>
		/// OnData, OnRedraw and OnEvent have empty bodies, so data, redraw and input events that
		/// reach this screen leave its state unchanged.
		/// </summary>
		public override void OnData(object arg) {            // LockWindow
		}   // LockWindow
		public override void OnRedraw() {   // UpdateCallback
		}   // UpdateCallback
		public override void OnEvent(InputEvent  thisWinInfo) {   // DrawCallback
		}   // DrawCallback
		/// <summary>
		/// Returns false for every button and event type, so this screen reports that it handled no
		/// command.
		/// </summary>
		public override bool OnCommand(Button thisCtrl, Button.ButtonSnapshot evType) {   // ButCallback
			return false;
		}   // ButCallback

		/// <summary>
		/// Logs and fails when the window manager is null. Otherwise it passes the default desktop
		/// to CreateCollection and returns true only if a collection was created.
		/// </summary>
		public override bool OnHostReady(WindowManager mWin) {   // CreateSubWins
			// Param assertions

			if (mWin == null) { Utilities.Log2.LogStep("No mwin"); return false; }
			// This desktop may be null. In that case CreateCollection looks it up again itself and
			// fails only if that second lookup also returns null.
			var mDT = mWin.GetDefaultDesktop();

			if (CreateCollection(mWin, mDT) == null) return false;

			return true;
		}   // CreateSubWins
		/// <summary>
		/// Creates the "AccFacebook" collection on a desktop and fills it with the main window for
		/// the window manager's current layout. It returns the collection, which is also stored in
		/// Collection, or null when the manager, the desktop or the collection is missing.
		/// </summary>
		public WindowWorkspace CreateCollection(WindowManager mWin, PopupCollectionManager mDT) {   // SetupTabAccFacebook
			Collection = null;

			// Param assertions

			if (mWin == null) { Utilities.Log2.LogStep("No mwin"); return null; }

			PopupCollectionManager  theParent;

			// A desktop passed in explicitly is used as given; a null one falls back to the
			// manager's default desktop.
			if (mDT != null) {
				theParent = mDT;
			} else {	// Get default desktop
				theParent = mWin.GetDefaultDesktop();
				if (theParent == null) { Utilities.Log2.LogStep("Could not get default desktop"); return null; }
			}

			{
				// AddCollection may return null. Then the failure is logged and null is returned,
				// and Collection stays null from the reset above.
				var t = theParent.AddCollection("AccFacebook");
				if (t != null) {
					bool published = false;
					// The collection receives the manager's layout before any window is built.
					// Each Build*Window method then sets the collection layout again, to the
					// layout it builds for.
					t.SetLayout(mWin.GetLayout());

					// Each layout is tested in turn, the matching Build*Window method is called,
					// and published records that one has run. For example, with PhoneLandscape
					// only the third test matches, so BuildPhoneLandscapeWindow runs and the
					// desktop fallback below is skipped.
					if (mWin.GetLayout() == Utilities.DisplayProfile.Layout.Desktop) {
							BuildDesktopWindow(t);
							published = true;
					}
					if (mWin.GetLayout() == Utilities.DisplayProfile.Layout.PhonePortrait) {
								BuildPhonePortraitWindow(t);
						published = true;
					}
					if (mWin.GetLayout() == Utilities.DisplayProfile.Layout.PhoneLandscape) {
							BuildPhoneLandscapeWindow(t);
						published = true;
					}
					if (mWin.GetLayout() == Utilities.DisplayProfile.Layout.TabletPortrait) {
							BuildTabletPortraitWindow(t);
						published = true;
					}
					if (mWin.GetLayout() == Utilities.DisplayProfile.Layout.TabletLandscape) {
							BuildTabletLandscapeWindow(t);
						published = true;
					}
					if ((!published) && (mWin.GetLayout() == Utilities.DisplayProfile.Layout.TabletPortrait)) {
								BuildPhonePortraitWindow(t);
								published = true;
					}
					if ((!published) && (mWin.GetLayout() == Utilities.DisplayProfile.Layout.TabletLandscape)) {
								BuildPhoneLandscapeWindow(t);
								published = true;
					}
					// Any layout not matched above gets the desktop window.
					if (!published) {
							BuildDesktopWindow(t);
							published = true;
					}
					// Collection is stored even if the window or its buttons failed to build,
					// because the Build*Window result is not checked here.
					Collection = t;
				} else {
					Utilities.Log2.LogStep("Could not create collection 'AccFacebook'");
					return null;
				}
			}

			return Collection;
		}   // SetupTabAccFacebook
		/// <summary>
		/// Adds the buttons for a given layout to an existing window, without creating a window or
		/// a collection. It returns false only for a null window. Once the window is present, the
		/// result is true even if the chosen Add*Controls call failed, because that call's return
		/// value is not used.
		/// </summary>
		public bool ApplyLayout(Utilities.DisplayProfile.Layout layout, Window mWin) {   // SetupTabAccFacebook
			// Param assertions

			if (mWin == null) { Utilities.Log2.LogNoteF(null); return false; }

			bool published = false;

			// Layouts are dispatched the same way as in CreateCollection, with the desktop
			// controls as the fallback for any layout not listed.
			if (layout == Utilities.DisplayProfile.Layout.Desktop) { AddDesktopControls(mWin); published = true; }
			if (layout == Utilities.DisplayProfile.Layout.PhonePortrait) { AddPhonePortraitControls(mWin); published = true; }
			if (layout == Utilities.DisplayProfile.Layout.PhoneLandscape) { AddPhoneLandscapeControls(mWin); published = true; }
			if (layout == Utilities.DisplayProfile.Layout.TabletPortrait) { AddTabletPortraitControls(mWin); published = true; }
			if (layout == Utilities.DisplayProfile.Layout.TabletLandscape) { AddTabletLandscapeControls(mWin); published = true; }

			if ((!published) && (layout == Utilities.DisplayProfile.Layout.TabletPortrait)) { AddPhonePortraitControls(mWin); published = true; }
			if ((!published) && (layout == Utilities.DisplayProfile.Layout.TabletLandscape)) { AddPhoneLandscapeControls(mWin); published = true; }

			if (!published) { AddDesktopControls(mWin); published = true; }

			return published;

		}   // SetupTabAccFacebook
		/// <summary>
		/// Builds the desktop main window in a collection. It sets the collection layout and adds a
		/// fixed, non-modal, non-scrolling "MainWin" of 640 by 480 at the top-left origin. It then
		/// sets neutral colour, scale, alignment and offset, adds the desktop buttons, applies
		/// accessibility when the profile setting is on, and makes this screen the owner. It
		/// returns the window, or null when AddWindow fails.
		/// </summary>
		public Window BuildDesktopWindow(WindowWorkspace tab) {   // SetupWindowMainWin
			MainWindow = null;

			var window_info = new Window.WindowOptions() {

				Kind = Window.WindowAnchor2.Standard,
				X = 0,
				Y = 0,
				Width = 640,
				Height = 480,
				Anchor = Window.WindowAnchor.TopLeft,
				IsModal = false,
				IsScrollable = false,
				IsMovable = false,
				BackgroundTexture = "MWIN_TEXBUT_NONE",
				BackgroundColour = null,
				BackgroundTint = null,
				BorderTexture = "MWIN_TEXBUT_NONE",
				Font = "MWIN_FONT_DEFAULT",
				TitleText = null,
				OnOpen = null,
				OnClose = null,
				OnUpdate = null,
				OnDraw = null,
				Tag = null
			}; tab.SetLayout(Utilities.DisplayProfile.Layout.Desktop);

			MainWindow = tab.AddWindow("MainWin", window_info);
			// Stops before any styling or button setup, leaving MainWindow null.
			if (MainWindow == null) { Utilities.Log2.LogStep("Could not add window"); return null; }

			// Could set initial values for window main

			MainWindow.SetColour(1F, 1F, 1F, 1F);
			MainWindow.SetScale(1F, 1F);
			MainWindow.SetAlignment(Utilities.TextRenderer.HorizontalAlign.None);
			MainWindow.SetOffset(0, 0);

			// A failure to add buttons is only logged; the window still gets the accessibility
			// step and its owner and is returned. The accessibility step reads Profile.Settings
			// directly, so Profile must be set from a bound host window before any Build*Window
			// call.
			if (!AddDesktopControls(MainWindow)) Utilities.Log2.LogStep("Could not add buttons to window");
			{ if (Profile.Settings.Accessible) MainWindow.ApplyAccessibility(true, true); }
			// Links the window back to this screen as its owner.
			MainWindow.SetOwner(this);
			return MainWindow;
		}   // SetupWindowMainWin
		/// <summary>
		/// Adds the title picture, status label and back button for the desktop layout. Each button
		/// is attempted even if an earlier one failed, and any null result clears success. If any
		/// button is missing, the method logs and returns false at the end.
		/// </summary>
		public bool AddDesktopControls(Window  mWin) {   // DefineSubDTButWindowMainWin
			TitlePicture = null;
			StatusLabel = null;
			BackButton = null;

			// Param assertions

			if (mWin == null) { Utilities.Log2.LogStep("No window"); return false; }

			bool success = true;

			// Reading the last four arguments as left, top, width and height, 170 + 300 + 170 =
			// 640, so the picture is centred across the 640-wide window. Its text is empty and is
			// drawn black at 0.7 alpha and 0.7 horizontal scale.
			TitlePicture = mWin.GetButtons().AddButton("TitlePic", Button.ButtonKind.Word, "Back2", "", 170, 10, 300, 90);
			if (TitlePicture != null) {
				// Could set initial values for button BUTTONTitlePic

				TitlePicture.SetFontName("Main");
				TitlePicture.SetTextColour(0F, 0, 0, 0.7F);
				TitlePicture.SetTextScale(0.7F, 1);
				TitlePicture.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			// Centred the same way: 112.5 + 415 + 112.5 = 640. Vertically it spans 255 to 290.
			StatusLabel = mWin.GetButtons().AddButton("Status", Button.ButtonKind.Space, "StdButtonBack", "Status", 112.5f, 255, 415, 35);
			if (StatusLabel != null) {
				// Could set initial values for button BUTTONStatus

				StatusLabel.SetFontName("Main");
				StatusLabel.SetTextColour(1F, 1F, 1F, 0.8F);
				StatusLabel.SetTextScale(1F, 1F);
				StatusLabel.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			// The back button ends at 535 + 90 = 625 and 430 + 35 = 465, inside the 640 by 480
			// window. A text key is set after the creation call gives it the label "Back".
			BackButton = mWin.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535, 430, 90, 35);
			if (BackButton != null) {
				// Could set initial values for button BUTTONBack

				BackButton.SetFontName("Main");
				BackButton.SetTextColour(1F, 1F, 1F, 0.8F);
				BackButton.SetTextScale(1F, 1F);
				BackButton.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
				BackButton.SetTextKey("Common_ButtonGoBack");
			} else {
				success = false;
			}

			// success is checked only after all three buttons have been attempted.
			if (!success) {
				Utilities.Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;

		}   // DefineSubDTButWindowMainWin
		/// <summary>
		/// Follows the same steps as BuildDesktopWindow, using the phone-portrait layout on the
		/// collection and the phone-portrait buttons.
		/// </summary>
		public Window BuildPhonePortraitWindow(WindowWorkspace tab) {   // SetupWindowMainWin
			MainWindow = null;

			var window_info = new Window.WindowOptions() {

				Kind = Window.WindowAnchor2.Standard,
				X = 0,
				Y = 0,
				Width = 640,
				Height = 480,
				Anchor = Window.WindowAnchor.TopLeft,
				IsModal = false,
				IsScrollable = false,
				IsMovable = false,
				BackgroundTexture = "MWIN_TEXBUT_NONE",
				BackgroundColour = null,
				BackgroundTint = null,
				BorderTexture = "MWIN_TEXBUT_NONE",
				Font = "MWIN_FONT_DEFAULT",
				TitleText = null,
				OnOpen = null,
				OnClose = null,
				OnUpdate = null,
				OnDraw = null,
				Tag = null
			}; tab.SetLayout(Utilities.DisplayProfile.Layout.PhonePortrait);

			MainWindow = tab.AddWindow("MainWin", window_info);
			if (MainWindow == null) { Utilities.Log2.LogStep("Could not add window"); return null; }

			// Could set initial values for window main

			MainWindow.SetColour(1F, 1F, 1F, 1F);
			MainWindow.SetScale(1F, 1F);
			MainWindow.SetAlignment(Utilities.TextRenderer.HorizontalAlign.None);
			MainWindow.SetOffset(0, 0);

			if (!AddPhonePortraitControls(MainWindow)) Utilities.Log2.LogStep("Could not add buttons to window");
			{ if (Profile.Settings.Accessible) MainWindow.ApplyAccessibility(true, true); }
			MainWindow.SetOwner(this);
			return MainWindow;
		}   // SetupWindowMainWin
		/// <summary>
		/// The phone-portrait buttons are wider, with 10-unit margins, and the status label and
		/// back button wrap their text.
		/// </summary>
		public bool AddPhonePortraitControls(Window  mWin) {   // DefineSubDTButWindowMainWin
			TitlePicture = null;
			StatusLabel = null;
			BackButton = null;

			// Param assertions

			if (mWin == null) { Utilities.Log2.LogStep("No window"); return false; }

			bool success = true;

			// 10 + 620 + 10 = 640, so the picture fills the width except for a 10-unit margin on
			// each side.
			TitlePicture = mWin.GetButtons().AddButton("TitlePic", Button.ButtonKind.Word, "Back2", "", 10, 5, 620, 90);
			if (TitlePicture != null) {
				// Could set initial values for button BUTTONTitlePic

				TitlePicture.SetFontName("Main");
				TitlePicture.SetTextColour(0F, 0, 0, 0.7F);
				TitlePicture.SetTextScale(0.7F, 1);
				TitlePicture.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			// Its middle lies at 217.5 + 45 / 2 = 240, half of the 480 height, so the label is
			// centred vertically. Wrapping lets longer status text fit within the 45-unit height.
			StatusLabel = mWin.GetButtons().AddButton("Status", Button.ButtonKind.Space, "Back2", "Status", 10, 217.5f, 620, 45);
			if (StatusLabel != null) {
				// Could set initial values for button BUTTONStatus

				StatusLabel.SetWrapText(true);
				StatusLabel.SetFontName("Main");
				StatusLabel.SetTextColour(1F, 1F, 1F, 0.8F);
				StatusLabel.SetTextScale(1F, 1F);
				StatusLabel.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			// It is larger than the desktop version and ends at 480 + 150 = 630 and 425 + 45 =
			// 470, leaving 10 units to the right and bottom edges.
			BackButton = mWin.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 480, 425, 150, 45);
			if (BackButton != null) {
				// Could set initial values for button BUTTONBack

				BackButton.SetWrapText(true);
				BackButton.SetFontName("Main");
				BackButton.SetTextColour(1F, 1F, 1F, 0.8F);
				BackButton.SetTextScale(1F, 1F);
				BackButton.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
				BackButton.SetTextKey("Common_ButtonGoBack");
			} else {
				success = false;
			}

			if (!success) {
				Utilities.Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;

		}   // DefineSubDTButWindowMainWin
		/// <summary>
		/// Follows the same steps as BuildDesktopWindow, for the phone-landscape layout and its
		/// buttons.
		/// </summary>
		public Window BuildPhoneLandscapeWindow(WindowWorkspace tab) {   // SetupWindowMainWin
			MainWindow = null;

			var window_info = new Window.WindowOptions() {

				Kind = Window.WindowAnchor2.Standard,
				X = 0,
				Y = 0,
				Width = 640,
				Height = 480,
				Anchor = Window.WindowAnchor.TopLeft,
				IsModal = false,
				IsScrollable = false,
				IsMovable = false,
				BackgroundTexture = "MWIN_TEXBUT_NONE",
				BackgroundColour = null,
				BackgroundTint = null,
				BorderTexture = "MWIN_TEXBUT_NONE",
				Font = "MWIN_FONT_DEFAULT",
				TitleText = null,
				OnOpen = null,
				OnClose = null,
				OnUpdate = null,
				OnDraw = null,
				Tag = null
			}; tab.SetLayout(Utilities.DisplayProfile.Layout.PhoneLandscape);

			MainWindow = tab.AddWindow("MainWin", window_info);
			if (MainWindow == null) { Utilities.Log2.LogStep("Could not add window"); return null; }

			// Could set initial values for window main

			MainWindow.SetColour(1F, 1F, 1F, 1F);
			MainWindow.SetScale(1F, 1F);
			MainWindow.SetAlignment(Utilities.TextRenderer.HorizontalAlign.None);
			MainWindow.SetOffset(0, 0);

			if (!AddPhoneLandscapeControls(MainWindow)) Utilities.Log2.LogStep("Could not add buttons to window");
			{ if (Profile.Settings.Accessible) MainWindow.ApplyAccessibility(true, true); }
			MainWindow.SetOwner(this);
			return MainWindow;
		}   // SetupWindowMainWin
		/// <summary>
		/// The phone-landscape buttons use a taller title picture and status label, and no control
		/// wraps its text.
		/// </summary>
		public bool AddPhoneLandscapeControls(Window  mWin) {   // DefineSubDTButWindowMainWin
			TitlePicture = null;
			StatusLabel = null;
			BackButton = null;

			// Param assertions

			if (mWin == null) { Utilities.Log2.LogStep("No window"); return false; }

			bool success = true;

			// 92.5 + 455 + 92.5 = 640, so the picture is centred horizontally and is 110 units
			// tall.
			TitlePicture = mWin.GetButtons().AddButton("TitlePic", Button.ButtonKind.Word, "Back2", "", 92.5f, 10, 455, 110);
			if (TitlePicture != null) {
				// Could set initial values for button BUTTONTitlePic

				TitlePicture.SetFontName("Main");
				TitlePicture.SetTextColour(0F, 0, 0, 0.7F);
				TitlePicture.SetTextScale(0.7F, 1);
				TitlePicture.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			// 20 + 600 + 20 = 640, and the middle lies at 205 + 70 / 2 = 240, so the label is
			// centred in both directions.
			StatusLabel = mWin.GetButtons().AddButton("Status", Button.ButtonKind.Space, "Back2", "Status", 20, 205, 600, 70);
			if (StatusLabel != null) {
				// Could set initial values for button BUTTONStatus

				StatusLabel.SetFontName("Main");
				StatusLabel.SetTextColour(1F, 1F, 1F, 0.8F);
				StatusLabel.SetTextScale(1F, 1F);
				StatusLabel.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			// It ends at 540 + 90 = 630 and 405 + 65 = 470, 10 units from the right and bottom
			// edges.
			BackButton = mWin.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 540, 405, 90, 65);
			if (BackButton != null) {
				// Could set initial values for button BUTTONBack

				BackButton.SetFontName("Main");
				BackButton.SetTextColour(1F, 1F, 1F, 0.8F);
				BackButton.SetTextScale(1F, 1F);
				BackButton.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
				BackButton.SetTextKey("Common_ButtonGoBack");
			} else {
				success = false;
			}

			if (!success) {
				Utilities.Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;

		}   // DefineSubDTButWindowMainWin
		/// <summary>
		/// Follows the same steps as BuildDesktopWindow, for the tablet-portrait layout and its
		/// buttons.
		/// </summary>
		public Window BuildTabletPortraitWindow(WindowWorkspace tab) {   // SetupWindowMainWin
			MainWindow = null;

			var window_info = new Window.WindowOptions() {

				Kind = Window.WindowAnchor2.Standard,
				X = 0,
				Y = 0,
				Width = 640,
				Height = 480,
				Anchor = Window.WindowAnchor.TopLeft,
				IsModal = false,
				IsScrollable = false,
				IsMovable = false,
				BackgroundTexture = "MWIN_TEXBUT_NONE",
				BackgroundColour = null,
				BackgroundTint = null,
				BorderTexture = "MWIN_TEXBUT_NONE",
				Font = "MWIN_FONT_DEFAULT",
				TitleText = null,
				OnOpen = null,
				OnClose = null,
				OnUpdate = null,
				OnDraw = null,
				Tag = null
			}; tab.SetLayout(Utilities.DisplayProfile.Layout.TabletPortrait);

			MainWindow = tab.AddWindow("MainWin", window_info);
			if (MainWindow == null) { Utilities.Log2.LogStep("Could not add window"); return null; }

			// Could set initial values for window main

			MainWindow.SetColour(1F, 1F, 1F, 1F);
			MainWindow.SetScale(1F, 1F);
			MainWindow.SetAlignment(Utilities.TextRenderer.HorizontalAlign.None);
			MainWindow.SetOffset(0, 0);

			if (!AddTabletPortraitControls(MainWindow)) Utilities.Log2.LogStep("Could not add buttons to window");
			{ if (Profile.Settings.Accessible) MainWindow.ApplyAccessibility(true, true); }
			MainWindow.SetOwner(this);
			return MainWindow;
		}   // SetupWindowMainWin
		/// <summary>
		/// The tablet-portrait buttons use exactly the desktop positions, sizes and text settings.
		/// </summary>
		public bool AddTabletPortraitControls(Window  mWin) {   // DefineSubDTButWindowMainWin
			TitlePicture = null;
			StatusLabel = null;
			BackButton = null;

			// Param assertions

			if (mWin == null) { Utilities.Log2.LogStep("No window"); return false; }

			bool success = true;

			TitlePicture = mWin.GetButtons().AddButton("TitlePic", Button.ButtonKind.Word, "Back2", "", 170, 10, 300, 90);
			if (TitlePicture != null) {
				// Could set initial values for button BUTTONTitlePic

				TitlePicture.SetFontName("Main");
				TitlePicture.SetTextColour(0F, 0, 0, 0.7F);
				TitlePicture.SetTextScale(0.7F, 1);
				TitlePicture.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			StatusLabel = mWin.GetButtons().AddButton("Status", Button.ButtonKind.Space, "Back2", "Status", 112.5f, 255, 415, 35);
			if (StatusLabel != null) {
				// Could set initial values for button BUTTONStatus

				StatusLabel.SetFontName("Main");
				StatusLabel.SetTextColour(1F, 1F, 1F, 0.8F);
				StatusLabel.SetTextScale(1F, 1F);
				StatusLabel.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			BackButton = mWin.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535, 430, 90, 35);
			if (BackButton != null) {
				// Could set initial values for button BUTTONBack

				BackButton.SetFontName("Main");
				BackButton.SetTextColour(1F, 1F, 1F, 0.8F);
				BackButton.SetTextScale(1F, 1F);
				BackButton.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
				BackButton.SetTextKey("Common_ButtonGoBack");
			} else {
				success = false;
			}

			if (!success) {
				Utilities.Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;

		}   // DefineSubDTButWindowMainWin
		/// <summary>
		/// Follows the same steps as BuildDesktopWindow, for the tablet-landscape layout and its
		/// buttons.
		/// </summary>
		public Window BuildTabletLandscapeWindow(WindowWorkspace tab) {   // SetupWindowMainWin
			MainWindow = null;

			var window_info = new Window.WindowOptions() {

				Kind = Window.WindowAnchor2.Standard,
				X = 0,
				Y = 0,
				Width = 640,
				Height = 480,
				Anchor = Window.WindowAnchor.TopLeft,
				IsModal = false,
				IsScrollable = false,
				IsMovable = false,
				BackgroundTexture = "MWIN_TEXBUT_NONE",
				BackgroundColour = null,
				BackgroundTint = null,
				BorderTexture = "MWIN_TEXBUT_NONE",
				Font = "MWIN_FONT_DEFAULT",
				TitleText = null,
				OnOpen = null,
				OnClose = null,
				OnUpdate = null,
				OnDraw = null,
				Tag = null
			}; tab.SetLayout(Utilities.DisplayProfile.Layout.TabletLandscape);

			MainWindow = tab.AddWindow("MainWin", window_info);
			if (MainWindow == null) { Utilities.Log2.LogStep("Could not add window"); return null; }

			// Could set initial values for window main

			MainWindow.SetColour(1F, 1F, 1F, 1F);
			MainWindow.SetScale(1F, 1F);
			MainWindow.SetAlignment(Utilities.TextRenderer.HorizontalAlign.None);
			MainWindow.SetOffset(0, 0);

			if (!AddTabletLandscapeControls(MainWindow)) Utilities.Log2.LogStep("Could not add buttons to window");
			{ if (Profile.Settings.Accessible) MainWindow.ApplyAccessibility(true, true); }
			MainWindow.SetOwner(this);
			return MainWindow;
		}   // SetupWindowMainWin
		/// <summary>
		/// The tablet-landscape buttons share the desktop positions and sizes, but the status label
		/// and back button wrap their text, as in the phone-portrait layout.
		/// </summary>
		public bool AddTabletLandscapeControls(Window  mWin) {   // DefineSubDTButWindowMainWin
			TitlePicture = null;
			StatusLabel = null;
			BackButton = null;

			// Param assertions

			if (mWin == null) { Utilities.Log2.LogStep("No window"); return false; }

			bool success = true;

			TitlePicture = mWin.GetButtons().AddButton("TitlePic", Button.ButtonKind.Word, "Back2", "", 170, 10, 300, 90);
			if (TitlePicture != null) {
				// Could set initial values for button BUTTONTitlePic

				TitlePicture.SetFontName("Main");
				TitlePicture.SetTextColour(0F, 0, 0, 0.7F);
				TitlePicture.SetTextScale(0.7F, 1);
				TitlePicture.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			StatusLabel = mWin.GetButtons().AddButton("Status", Button.ButtonKind.Space, "Back2", "Status", 112.5f, 255, 415, 35);
			if (StatusLabel != null) {
				// Could set initial values for button BUTTONStatus

				StatusLabel.SetWrapText(true);
				StatusLabel.SetFontName("Main");
				StatusLabel.SetTextColour(1F, 1F, 1F, 0.8F);
				StatusLabel.SetTextScale(1F, 1F);
				StatusLabel.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
			} else {
				success = false;
			}

			BackButton = mWin.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535, 430, 90, 35);
			if (BackButton != null) {
				// Could set initial values for button BUTTONBack

				BackButton.SetWrapText(true);
				BackButton.SetFontName("Main");
				BackButton.SetTextColour(1F, 1F, 1F, 0.8F);
				BackButton.SetTextScale(1F, 1F);
				BackButton.SetTextAlignment(Utilities.TextRenderer.HorizontalAlign.Centre);
				BackButton.SetTextKey("Common_ButtonGoBack");
			} else {
				success = false;
			}

			if (!success) {
				Utilities.Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;

		}   // DefineSubDTButWindowMainWin
		/// <summary>
		/// Resets the collection, window and button fields to null; both constructors call it
		/// before binding. Profile is not touched here, so it keeps the value set by the
		/// constructor or by BindContext.
		/// </summary>
		public override void OnLoad() {
			// Global variable initialization

			Collection = null;
			MainWindow = null;
			TitlePicture = null;
			StatusLabel = null;
			BackButton = null;

		}   // SetupVariables
	}   // FacebookWindow
}
