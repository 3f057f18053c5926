/*
 * Builds a new-player form (name and country fields with labels, back and continue controls, and
 * title pictures) as a control that a window manager hosts. When the host is ready, OnHostReady
 * calls BuildCollection, which adds a "UserNew" collection and chooses one of five Create*Window
 * methods from the manager's current layout, falling back to the desktop one. Each Create*Window
 * adds a single "MainWin" window, fills it through its matching Add*Controls method, and then
 * hands this control to the window. The window and controls are kept in public fields, and each
 * Add*Controls method nulls the fields it fills before creating anything. The constructors and
 * BindContext copy the host window's profile into Screen, which every Create*Window reads, so
 * binding has to come before a window is built.
 */
using Utilities;
using App.Widgets;
using App.Core;
using App.Menus;

using Microsoft.Xna.Framework;

namespace App.Boards
{
	/// <summary>
	/// UseCase User New
	/// </summary>
	public class UserNewWindow
		: Control
	{
		/// <summary>
		/// The display profile of the screen
		/// </summary>
		public DisplayProfile Screen;

		/// <summary>
		/// The collection holding the window
		/// </summary>
		public WindowWorkspace UserNewCollection;

		/// <summary>
		/// The window
		/// </summary>
		public Window MainWindow;

		/// <summary>
		/// The new player title
		/// </summary>
		public PushButton NewPlayerTitle;

		/// <summary>
		/// Name of the user
		/// </summary>
		public Button NameInput;

		/// <summary>
		/// Go back button
		/// </summary>
		public Button BackButton;

		/// <summary>
		/// The text for the name field
		/// </summary>
		public Button NameLabel;

		/// <summary>
		/// Country of the user
		/// </summary>
		public Button CountryInput;

		/// <summary>
		/// The text for the country field
		/// </summary>
		public Button CountryLabel;

		/// <summary>
		/// Continue button
		/// </summary>
		public Button ContinueButton;

		/// <summary>
		/// The game title picture
		/// </summary>
		public Button TitlePicture;

		/// <summary>
		/// The sol text picture
		/// </summary>
		public Button SolTextPicture;

		/// <summary>
		/// Clears the collection, window and control fields through OnLoad, then binds to the host
		/// when one is given, which sets window and Screen. The final check copies window.Profile
		/// into Screen again whenever window is non-null, so Screen follows the window even when no
		/// host was passed.
		/// </summary>
		public UserNewWindow(WindowManager manager, ScreenHost host)
		 : base(manager, host)
		{
			Screen = null;

			// OnLoad runs before binding, so every collection, window and control field is null
			// before any window can be built.
			OnLoad();

			if (host != null)
			{
				BindContext(host);
			}

			// This test is separate from the host test, so Screen is taken from window.Profile
			// whenever window is set after the steps above, with or without a host.
			if (window != null)
			{
				Screen = window.Profile;
			}
		}

		/// <summary>
		/// Runs the same sequence as the two-argument constructor and differs only in the base
		/// constructor it chains to.
		/// </summary>
		public UserNewWindow(ScreenHost host)
		 : base(host)
		{
			Screen = null;

			OnLoad();

			if (host != null)
			{
				BindContext(host);
			}

			if (window != null)
			{
				Screen = window.Profile;
			}
		}

		/// <summary>
		/// Binds this control to its screen host
		/// </summary>
		/// <param name="host">The screen host</param>
		public void BindContext(ScreenHost host)
		{
			// The condition is only logged, not enforced; with a null host the
			// lines below throw.
			Log2.LogCondition((host != null && host.GetWindow() != null), "");

			base.BindContext(host);
			// The window is read from the host after the base binding has run, and Screen follows
			// it, becoming null when the host reports no window.
			window = host.GetWindow();
			Screen = window != null ? window.Profile : null;
		}

		/// <summary>
		/// Binds the host and hands this control to it for the given screen
		/// </summary>
		/// <param name="host">The screen host</param>
		/// <param name="screenId">The screen</param>
		public bool BindSessionHandler(ScreenHost host, ScreenId screenId)
		{
			Log2.LogCondition(host != null, "");
			BindContext(host);

			// The result is whatever the host's A call returns for this screen and control.
			// BindContext has already run at this point, so window and Screen reflect this host
			// before the host receives the control.
			return host.A(screenId, (Control)this);
		}

		/// <summary>
		/// Incoming data is ignored, and no field of this control changes.
		/// </summary>
		public override void OnData(object data)
		{
		}

		/// <summary>
		/// Redraw requests change nothing here.
		/// </summary>
		public override void OnRedraw()
		{
		}

		/// <summary>
		/// Input events are ignored by this control.
		/// </summary>
		public override void OnEvent(InputEvent inputEvent)
		{
		}

		/// <summary>
		/// Returns false for every button and snapshot, and no field or window is touched.
		/// </summary>
		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}

		/// <summary>
		/// Returns true only when a manager is given and BuildCollection yields a collection from
		/// the manager returned by manager.N(). A window that failed to build inside that
		/// collection still counts as success, because BuildCollection does not look at the
		/// Create*Window result.
		/// </summary>
		public override bool OnHostReady(WindowManager manager)
		{
			if (manager == null)
			{
				Log2.LogStep("No mwin");
				return false;
			}
			else if (BuildCollection(manager, manager.N()) != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears UserNewCollection, resolves a collection manager, adds a collection named
		/// "UserNew" and builds its window for the manager's current layout. UserNewCollection is
		/// set only once a collection exists, so on every failure path it stays null and the method
		/// returns null.
		/// </summary>
		public WindowWorkspace BuildCollection(WindowManager manager, PopupCollectionManager collections)
		{
			UserNewCollection = null;

			if (manager == null)
			{
				Log2.LogStep("No mwin");
				return null;
			}

			PopupCollectionManager collectionManager = null;

			// A non-null collections argument is used as given. OnHostReady passes manager.N()
			// here, so the else branch runs only when that call returned null, and it then asks
			// N() a second time. If N() is null again, the build stops.
			if (collections != null)
			{
				collectionManager = collections;
			}
			else
			{
				PopupCollectionManager defaultManager = manager.N();

				if (defaultManager == null)
				{
					Log2.LogStep("Could not get default desktop");
					return null;
				}
				else
				{
					collectionManager = defaultManager;
				}
			}

			// A null collection goes to the else branch below, which logs and returns null with
			// UserNewCollection still cleared.
			WindowWorkspace collection = collectionManager.AddCollection("UserNew");

			if (collection != null)
			{
				bool flag = false;

				// The collection gets manager.b() as its layout first, and each Create*Window then
				// sets its own layout again. If b() returns a layout that none of the five checks
				// match, the collection ends up with Desktop after the fallback.
				collection.SetLayout(manager.b());

				// These are separate ifs rather than an else chain. manager.b() is read again for
				// each check, and flag records whether any of them matched.
				if (manager.b() == global::Utilities.DisplayProfile.Layout.Desktop)
				{
					CreateDesktopWindow(collection);
					flag = true;
				}

				if (manager.b() == global::Utilities.DisplayProfile.Layout.PhonePortrait)
				{
					CreatePhonePortraitWindow(collection);
					flag = true;
				}

				if (manager.b() == global::Utilities.DisplayProfile.Layout.PhoneLandscape)
				{
					CreatePhoneLandscapeWindow(collection);
					flag = true;
				}

				if (manager.b() == global::Utilities.DisplayProfile.Layout.TabletPortrait)
				{
					CreateTabletPortraitWindow(collection);
					flag = true;
				}

				if (manager.b() == global::Utilities.DisplayProfile.Layout.TabletLandscape)
				{
					CreateTabletLandscapeWindow(collection);
					flag = true;
				}

				// Any layout not handled above gets the desktop window. When b() returns the same
				// value on every read, exactly one Create*Window call runs per build.
				if (flag == false)
				{
					CreateDesktopWindow(collection);
					flag = true;
				}
			}
			else
			{
				Log2.LogStep("Could not create collection 'UserNew'");
				return null;
			}

			// The collection is stored and returned whether or not its window was created. A null
			// from Create*Window is only logged inside that method.
			UserNewCollection = collection;
			return collection;
		}

		/// <summary>
		/// Sets up a UserNew window
		/// </summary>
		/// <param name="layout">The layout to use</param>
		/// <param name="Mwin">The window to add the controls to</param>
		/// <returns>False if there is no window</returns>
		public bool ApplyLayout(DisplayProfile.Layout layout, Window Mwin)
		{
			// A null window is the only case that makes this method return false.
			if (Mwin == null)
			{
				Log2.LogNoteF(null);
				return false;
			}

			bool flag = false;

			// Adds controls to a window the caller already has. Unlike the Create*Window path, no
			// window is created and no collection layout is set.
			if (layout == global::Utilities.DisplayProfile.Layout.Desktop)
			{
				AddDesktopControls(Mwin);
				flag = true;
			}

			if (layout == global::Utilities.DisplayProfile.Layout.PhonePortrait)
			{
				AddPhonePortraitControls(Mwin);
				flag = true;
			}

			if (layout == global::Utilities.DisplayProfile.Layout.PhoneLandscape)
			{
				AddPhoneLandscapeControls(Mwin);
				flag = true;
			}

			if (layout == global::Utilities.DisplayProfile.Layout.TabletPortrait)
			{
				AddTabletPortraitControls(Mwin);
				flag = true;
			}

			if (layout == global::Utilities.DisplayProfile.Layout.TabletLandscape)
			{
				AddTabletLandscapeControls(Mwin);
				flag = true;
			}

			// Layouts other than the five above fall back to the desktop controls, as
			// BuildCollection does.
			if (flag == false)
			{
				AddDesktopControls(Mwin);
				flag = true;
			}

			// flag is true here on every path, and the Add*Controls result does not feed into it,
			// so a window whose controls failed still yields true.
			return flag;
		}

		/// <summary>
		/// Adds a window named "MainWin" with fixed options, applies a fixed set of window calls,
		/// fills the window with the desktop controls, and passes this control to it last.
		/// MainWindow is cleared first, so a failed AddWindow leaves it null and null is returned.
		/// A failure while adding controls is only logged, and the window is still returned.
		/// </summary>
		public Window CreateDesktopWindow(WindowWorkspace workspace)
		{
			MainWindow = null;

			// The options are identical in all five Create*Window methods. Only the layout given
			// to SetLayout and the Add*Controls method called afterwards differ.
			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0f,
				BWo = 0f,
				BWP = 640f,
				BWp = 480f,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false,
				BWR = false,
				BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null,
				BWw = null,
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "MWIN_FONT_DEFAULT",
				BWS = null,
				BWV = null,
				BWW = null,
				BWX = null,
				BWx = null,
				BWY = null
			};

			// The layout is set before AddWindow, so the workspace already carries Desktop when
			// the window is added.
			workspace.SetLayout(global::Utilities.DisplayProfile.Layout.Desktop);

			MainWindow = workspace.AddWindow("MainWin", options);

			if (MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}
			else
			{
				// The same four calls with the same arguments run in every Create*Window method,
				// always before any controls are added.
				MainWindow.A(1f, 1f, 1f, 1f);
				MainWindow.A(1f, 1f);
				MainWindow.A(TextRenderer.HorizontalAlign.None);
				MainWindow.B(0f, 0f);

				if (AddDesktopControls(MainWindow) == false)
				{
					Log2.LogStep("Could not add buttons to window");
				}

				// Screen must already be set here, which the constructors or BindContext arrange.
				// A(true, true) is called only when the screen metrics report a desktop.
				if (Screen.ScreenMetrics.IsDesktop)
				{
					MainWindow.A(true, true);
				}

				// This control is handed to the window last, after the window has been styled and
				// filled.
				MainWindow.A((Control)this);
			}

			return MainWindow;
		}

		/// <summary>
		/// Creates eight desktop controls through the window's Bm() factory, each from a name, a
		/// kind, a style key, an initial text and four numbers, then runs a("Main") and the B, b
		/// and A calls on each. A failed creation clears flag but does not stop the remaining
		/// controls from being made, so one bad control leaves the others in place. The method then
		/// logs once and returns false.
		/// </summary>
		public bool AddDesktopControls(Window Mwin)
		{
			// All eight fields filled below are nulled first, so a control that fails to be
			// created leaves its field null instead of holding one from an earlier build.
			NewPlayerTitle = null;
			NameInput = null;
			BackButton = null;
			NameLabel = null;
			CountryInput = null;
			CountryLabel = null;
			ContinueButton = null;
			TitlePicture = null;

			if (Mwin == null)
			{
				Log2.LogStep("No window");
				return false;
			}
			else
			{
				bool flag = true;

				// The title is the only control in this form built through C on the factory rather
				// than A, and it gets the key "Users_New".
				NewPlayerTitle = Mwin.Bm().C("Bg", "MWIN_TEXBUT_NONE", "New Player", 140f, 165f, 360f, 245f);

				if (NewPlayerTitle != null)
				{
					NewPlayerTitle.a("Main");
					NewPlayerTitle.B(1f, 1f, 1f, 0.8f);
					NewPlayerTitle.b(1f, 1f);
					((Button)NewPlayerTitle).A(TextRenderer.HorizontalAlign.None);
					NewPlayerTitle.C("Users_New");
				}
				else
				{
					flag = false;
				}

				// The name field starts with empty text and, unlike the labels, gets no C key; the
				// country field below gets none either.
				NameInput = Mwin.Bm().A("Name", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 240f, 220f, 240f, 35f);

				if (NameInput != null)
				{
					NameInput.a("Main");
					NameInput.B(1f, 1f, 1f, 0.8f);
					NameInput.b(1f, 1f);
					NameInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				// On desktop the back control reads "Cancel" with key "Popup_Cancel", while the
				// other layouts use "Back" with "Common_ButtonGoBack". Likewise, the continue
				// control reads "Create" with "Common_Create" here and "Continue" with
				// "UserNew_Continue" elsewhere.
				BackButton = Mwin.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Cancel", 415f, 360f, 65f, 35f);

				if (BackButton != null)
				{
					BackButton.a("Main");
					BackButton.B(1f, 1f, 1f, 0.8f);
					BackButton.b(1f, 1f);
					BackButton.A(TextRenderer.HorizontalAlign.Centre);
					BackButton.C("Popup_Cancel");
				}
				else
				{
					flag = false;
				}

				NameLabel = Mwin.Bm().A("NameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Player Name", 150f, 220f, 85f, 35f);

				if (NameLabel != null)
				{
					NameLabel.a("Main");
					NameLabel.B(1f, 1f, 1f, 0.8f);
					NameLabel.b(1f, 1f);
					NameLabel.A(TextRenderer.HorizontalAlign.Right);
					NameLabel.C("UserNew_NameText");
				}
				else
				{
					flag = false;
				}

				CountryInput = Mwin.Bm().A("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 240f, 285f, 240f, 35f);

				if (CountryInput != null)
				{
					CountryInput.a("Main");
					CountryInput.B(1f, 1f, 1f, 0.8f);
					CountryInput.b(1f, 1f);
					CountryInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				CountryLabel = Mwin.Bm().A("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country", 150f, 285f, 85f, 35f);

				if (CountryLabel != null)
				{
					CountryLabel.a("Main");
					CountryLabel.B(1f, 1f, 1f, 0.8f);
					CountryLabel.b(1f, 1f);
					CountryLabel.A(TextRenderer.HorizontalAlign.Right);
					CountryLabel.C("UserNew_CountryText");
				}
				else
				{
					flag = false;
				}

				ContinueButton = Mwin.Bm().A("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create", 245f, 360f, 150f, 35f);

				if (ContinueButton != null)
				{
					ContinueButton.a("Main");
					ContinueButton.B(1f, 1f, 1f, 0.8f);
					ContinueButton.b(1f, 1f);
					ContinueButton.A(TextRenderer.HorizontalAlign.Centre);
					ContinueButton.C("Common_Create");
				}
				else
				{
					flag = false;
				}

				// The title picture gets B(0, 0, 0, 0.7) and b(0.7, 1), while every other desktop
				// control gets B(1, 1, 1, 0.8) and b(1, 1).
				TitlePicture = Mwin.Bm().A("GameTitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 170f, 10f, 300f, 90f);

				if (TitlePicture != null)
				{
					TitlePicture.a("Main");
					TitlePicture.B(0f, 0f, 0f, 0.7f);
					TitlePicture.b(0.7f, 1f);
					TitlePicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				// One log line covers any number of failed controls, and the caller sees only
				// false.
				if (flag == false)
				{
					Log2.LogStep("Could not add button(s) to window");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Follows the same steps as CreateDesktopWindow, but the workspace gets the PhonePortrait
		/// layout and the window is filled by AddPhonePortraitControls.
		/// </summary>
		public Window CreatePhonePortraitWindow(WindowWorkspace workspace)
		{
			MainWindow = null;

			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0f,
				BWo = 0f,
				BWP = 640f,
				BWp = 480f,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false,
				BWR = false,
				BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null,
				BWw = null,
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "MWIN_FONT_DEFAULT",
				BWS = null,
				BWV = null,
				BWW = null,
				BWX = null,
				BWx = null,
				BWY = null
			};

			// The layout is set before the window is added, as in every Create*Window method.
			workspace.SetLayout(global::Utilities.DisplayProfile.Layout.PhonePortrait);

			MainWindow = workspace.AddWindow("MainWin", options);

			if (MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}
			else
			{
				MainWindow.A(1f, 1f, 1f, 1f);
				MainWindow.A(1f, 1f);
				MainWindow.A(TextRenderer.HorizontalAlign.None);
				MainWindow.B(0f, 0f);

				// A failure here is only logged, and the window is still styled, handed this
				// control and returned.
				if (AddPhonePortraitControls(MainWindow) == false)
				{
					Log2.LogStep("Could not add buttons to window");
				}

				if (Screen.ScreenMetrics.IsDesktop)
				{
					MainWindow.A(true, true);
				}

				MainWindow.A((Control)this);
			}

			return MainWindow;
		}

		/// <summary>
		/// Builds the phone-portrait form: eight controls, with no new-player title but with both a
		/// sol text picture and a title picture. The six form controls each get E(true) before the
		/// rest of their setup, and the two pictures do not.
		/// </summary>
		public bool AddPhonePortraitControls(Window Mwin)
		{
			// NewPlayerTitle is not among the cleared fields, since this layout never creates it.
			NameInput = null;
			BackButton = null;
			NameLabel = null;
			CountryInput = null;
			CountryLabel = null;
			ContinueButton = null;
			SolTextPicture = null;
			TitlePicture = null;

			if (Mwin == null)
			{
				Log2.LogStep("No window");
				return false;
			}
			else
			{
				bool flag = true;

				// The name field starts with empty text and gets no C key, as on desktop.
				NameInput = Mwin.Bm().A("Name", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 250f, 200f, 360f, 45f);

				if (NameInput != null)
				{
					NameInput.E(true);
					NameInput.a("Main");
					NameInput.B(1f, 1f, 1f, 0.8f);
					NameInput.b(1f, 1f);
					NameInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				BackButton = Mwin.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535f, 430f, 90f, 45f);

				if (BackButton != null)
				{
					BackButton.E(true);
					BackButton.a("Main");
					BackButton.B(1f, 1f, 1f, 0.8f);
					BackButton.b(1f, 1f);
					BackButton.A(TextRenderer.HorizontalAlign.Centre);
					BackButton.C("Common_ButtonGoBack");
				}
				else
				{
					flag = false;
				}

				NameLabel = Mwin.Bm().A("NameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Player Name", 5f, 200f, 240f, 45f);

				if (NameLabel != null)
				{
					NameLabel.E(true);
					NameLabel.a("Main");
					NameLabel.B(1f, 1f, 1f, 0.8f);
					NameLabel.b(1f, 1f);
					NameLabel.A(TextRenderer.HorizontalAlign.Right);
					NameLabel.C("UserNew_NameText");
				}
				else
				{
					flag = false;
				}

				CountryInput = Mwin.Bm().A("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 250f, 270f, 300f, 45f);

				if (CountryInput != null)
				{
					CountryInput.E(true);
					CountryInput.a("Main");
					CountryInput.B(1f, 1f, 1f, 0.8f);
					CountryInput.b(1f, 1f);
					CountryInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				CountryLabel = Mwin.Bm().A("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country", 5f, 270f, 240f, 45f);

				if (CountryLabel != null)
				{
					CountryLabel.E(true);
					CountryLabel.a("Main");
					CountryLabel.B(1f, 1f, 1f, 0.8f);
					CountryLabel.b(1f, 1f);
					CountryLabel.A(TextRenderer.HorizontalAlign.Right);
					CountryLabel.C("UserNew_CountryText");
				}
				else
				{
					flag = false;
				}

				ContinueButton = Mwin.Bm().A("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 140f, 430f, 360f, 45f);

				if (ContinueButton != null)
				{
					ContinueButton.E(true);
					ContinueButton.a("Main");
					ContinueButton.B(1f, 1f, 1f, 0.8f);
					ContinueButton.b(1f, 1f);
					ContinueButton.A(TextRenderer.HorizontalAlign.Centre);
					ContinueButton.C("UserNew_Continue");
				}
				else
				{
					flag = false;
				}

				// The sol text picture gets B(0, 0, 0, 0.7) and b(0.7, 1), while the title picture
				// below gets the B(1, 1, 1, 0.8) and b(1, 1) used by the form controls.
				SolTextPicture = Mwin.Bm().A("SolTextPic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 10f, 10f, 620f, 90f);

				if (SolTextPicture != null)
				{
					SolTextPicture.a("Main");
					SolTextPicture.B(0f, 0f, 0f, 0.7f);
					SolTextPicture.b(0.7f, 1f);
					SolTextPicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				TitlePicture = Mwin.Bm().A("GameTitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 10.53f, 8.26f, 618.93f, 116.74f);

				if (TitlePicture != null)
				{
					TitlePicture.a("Main");
					TitlePicture.B(1f, 1f, 1f, 0.8f);
					TitlePicture.b(1f, 1f);
					TitlePicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				// The method returns false if any of the eight creations failed, after all of them
				// have been attempted.
				if (flag == false)
				{
					Log2.LogStep("Could not add button(s) to window");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Follows the same steps as CreateDesktopWindow with the PhoneLandscape layout and
		/// AddPhoneLandscapeControls.
		/// </summary>
		public Window CreatePhoneLandscapeWindow(WindowWorkspace workspace)
		{
			MainWindow = null;

			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0f,
				BWo = 0f,
				BWP = 640f,
				BWp = 480f,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false,
				BWR = false,
				BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null,
				BWw = null,
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "MWIN_FONT_DEFAULT",
				BWS = null,
				BWV = null,
				BWW = null,
				BWX = null,
				BWx = null,
				BWY = null
			};

			workspace.SetLayout(global::Utilities.DisplayProfile.Layout.PhoneLandscape);

			MainWindow = workspace.AddWindow("MainWin", options);

			if (MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}
			else
			{
				MainWindow.A(1f, 1f, 1f, 1f);
				MainWindow.A(1f, 1f);
				MainWindow.A(TextRenderer.HorizontalAlign.None);
				MainWindow.B(0f, 0f);

				// As in the other builders, a false result only adds a log line.
				if (AddPhoneLandscapeControls(MainWindow) == false)
				{
					Log2.LogStep("Could not add buttons to window");
				}

				if (Screen.ScreenMetrics.IsDesktop)
				{
					MainWindow.A(true, true);
				}

				MainWindow.A((Control)this);
			}

			return MainWindow;
		}

		/// <summary>
		/// Creates the same eight controls as AddPhonePortraitControls, with the same texts, keys,
		/// E(true) calls and setup values; only the numbers passed to A differ.
		/// </summary>
		public bool AddPhoneLandscapeControls(Window Mwin)
		{
			NameInput = null;
			BackButton = null;
			NameLabel = null;
			CountryInput = null;
			CountryLabel = null;
			ContinueButton = null;
			SolTextPicture = null;
			TitlePicture = null;

			if (Mwin == null)
			{
				Log2.LogStep("No window");
				return false;
			}
			else
			{
				bool flag = true;

				NameInput = Mwin.Bm().A("Name", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 259.51f, 171.15f, 295f, 50f);

				if (NameInput != null)
				{
					NameInput.E(true);
					NameInput.a("Main");
					NameInput.B(1f, 1f, 1f, 0.8f);
					NameInput.b(1f, 1f);
					NameInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				BackButton = Mwin.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 510f, 419f, 120f, 50f);

				if (BackButton != null)
				{
					BackButton.E(true);
					BackButton.a("Main");
					BackButton.B(1f, 1f, 1f, 0.8f);
					BackButton.b(1f, 1f);
					BackButton.A(TextRenderer.HorizontalAlign.Centre);
					BackButton.C("Common_ButtonGoBack");
				}
				else
				{
					flag = false;
				}

				NameLabel = Mwin.Bm().A("NameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Player Name", 20f, 171.15f, 230f, 50f);

				if (NameLabel != null)
				{
					NameLabel.E(true);
					NameLabel.a("Main");
					NameLabel.B(1f, 1f, 1f, 0.8f);
					NameLabel.b(1f, 1f);
					NameLabel.A(TextRenderer.HorizontalAlign.Right);
					NameLabel.C("UserNew_NameText");
				}
				else
				{
					flag = false;
				}

				CountryInput = Mwin.Bm().A("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 259.51f, 258.85f, 295f, 50f);

				if (CountryInput != null)
				{
					CountryInput.E(true);
					CountryInput.a("Main");
					CountryInput.B(1f, 1f, 1f, 0.8f);
					CountryInput.b(1f, 1f);
					CountryInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				CountryLabel = Mwin.Bm().A("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country", 20f, 258.85f, 230f, 50f);

				if (CountryLabel != null)
				{
					CountryLabel.E(true);
					CountryLabel.a("Main");
					CountryLabel.B(1f, 1f, 1f, 0.8f);
					CountryLabel.b(1f, 1f);
					CountryLabel.A(TextRenderer.HorizontalAlign.Right);
					CountryLabel.C("UserNew_CountryText");
				}
				else
				{
					flag = false;
				}

				ContinueButton = Mwin.Bm().A("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 220f, 419f, 200f, 50f);

				if (ContinueButton != null)
				{
					ContinueButton.E(true);
					ContinueButton.a("Main");
					ContinueButton.B(1f, 1f, 1f, 0.8f);
					ContinueButton.b(1f, 1f);
					ContinueButton.A(TextRenderer.HorizontalAlign.Centre);
					ContinueButton.C("UserNew_Continue");
				}
				else
				{
					flag = false;
				}

				// The two pictures are created back to back with slightly different numbers, and
				// the title picture is created last.
				SolTextPicture = Mwin.Bm().A("SolTextPic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 169.97f, 10f, 300.07f, 90f);

				if (SolTextPicture != null)
				{
					SolTextPicture.a("Main");
					SolTextPicture.B(0f, 0f, 0f, 0.7f);
					SolTextPicture.b(0.7f, 1f);
					SolTextPicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				// The title picture uses the numbers 170, 10, 300, 90, the same as in the desktop
				// and tablet-landscape layouts.
				TitlePicture = Mwin.Bm().A("GameTitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 170f, 10f, 300f, 90f);

				if (TitlePicture != null)
				{
					TitlePicture.a("Main");
					TitlePicture.B(1f, 1f, 1f, 0.8f);
					TitlePicture.b(1f, 1f);
					TitlePicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				if (flag == false)
				{
					Log2.LogStep("Could not add button(s) to window");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Follows the same steps as CreateDesktopWindow with the TabletPortrait layout and
		/// AddTabletPortraitControls.
		/// </summary>
		public Window CreateTabletPortraitWindow(WindowWorkspace workspace)
		{
			MainWindow = null;

			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0f,
				BWo = 0f,
				BWP = 640f,
				BWp = 480f,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false,
				BWR = false,
				BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null,
				BWw = null,
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "MWIN_FONT_DEFAULT",
				BWS = null,
				BWV = null,
				BWW = null,
				BWX = null,
				BWx = null,
				BWY = null
			};

			workspace.SetLayout(global::Utilities.DisplayProfile.Layout.TabletPortrait);

			MainWindow = workspace.AddWindow("MainWin", options);

			if (MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}
			else
			{
				MainWindow.A(1f, 1f, 1f, 1f);
				MainWindow.A(1f, 1f);
				MainWindow.A(TextRenderer.HorizontalAlign.None);
				MainWindow.B(0f, 0f);

				// A false result is logged, and the window is still returned.
				if (AddTabletPortraitControls(MainWindow) == false)
				{
					Log2.LogStep("Could not add buttons to window");
				}

				if (Screen.ScreenMetrics.IsDesktop)
				{
					MainWindow.A(true, true);
				}

				MainWindow.A((Control)this);
			}

			return MainWindow;
		}

		/// <summary>
		/// Creates the sol text picture first, then the same six form controls as the phone layouts
		/// with their E(true) calls, texts and keys, and the title picture last. The sol text
		/// picture gets B(0, 0, 0, 0.8) and b(1, 1.3), and the title picture gets B(1, 1, 1, 1) and
		/// b(1, 1).
		/// </summary>
		public bool AddTabletPortraitControls(Window Mwin)
		{
			SolTextPicture = null;
			NameInput = null;
			BackButton = null;
			NameLabel = null;
			CountryInput = null;
			CountryLabel = null;
			ContinueButton = null;
			TitlePicture = null;

			if (Mwin == null)
			{
				Log2.LogStep("No window");
				return false;
			}
			else
			{
				bool flag = true;

				// If this first creation fails, flag is cleared and the remaining seven controls
				// are still created.
				SolTextPicture = Mwin.Bm().A("SolTextPic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 90f, 10f, 460f, 50f);

				if (SolTextPicture != null)
				{
					SolTextPicture.a("Main");
					SolTextPicture.B(0f, 0f, 0f, 0.8f);
					SolTextPicture.b(1f, 1.3f);
					SolTextPicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				NameInput = Mwin.Bm().A("Name", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 250f, 190f, 305f, 30f);

				if (NameInput != null)
				{
					NameInput.E(true);
					NameInput.a("Main");
					NameInput.B(1f, 1f, 1f, 0.8f);
					NameInput.b(1f, 1f);
					NameInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				BackButton = Mwin.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 520f, 440f, 100f, 30f);

				if (BackButton != null)
				{
					BackButton.E(true);
					BackButton.a("Main");
					BackButton.B(1f, 1f, 1f, 0.8f);
					BackButton.b(1f, 1f);
					BackButton.A(TextRenderer.HorizontalAlign.Centre);
					BackButton.C("Common_ButtonGoBack");
				}
				else
				{
					flag = false;
				}

				NameLabel = Mwin.Bm().A("NameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Player Name", 5f, 190f, 240f, 30f);

				if (NameLabel != null)
				{
					NameLabel.E(true);
					NameLabel.a("Main");
					NameLabel.B(1f, 1f, 1f, 0.8f);
					NameLabel.b(1f, 1f);
					NameLabel.A(TextRenderer.HorizontalAlign.Right);
					NameLabel.C("UserNew_NameText");
				}
				else
				{
					flag = false;
				}

				CountryInput = Mwin.Bm().A("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 250f, 260f, 305f, 30f);

				if (CountryInput != null)
				{
					CountryInput.E(true);
					CountryInput.a("Main");
					CountryInput.B(1f, 1f, 1f, 0.8f);
					CountryInput.b(1f, 1f);
					CountryInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				CountryLabel = Mwin.Bm().A("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country", 5f, 260f, 240f, 30f);

				if (CountryLabel != null)
				{
					CountryLabel.E(true);
					CountryLabel.a("Main");
					CountryLabel.B(1f, 1f, 1f, 0.8f);
					CountryLabel.b(1f, 1f);
					CountryLabel.A(TextRenderer.HorizontalAlign.Right);
					CountryLabel.C("UserNew_CountryText");
				}
				else
				{
					flag = false;
				}

				ContinueButton = Mwin.Bm().A("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 240f, 440f, 160f, 30f);

				if (ContinueButton != null)
				{
					ContinueButton.E(true);
					ContinueButton.a("Main");
					ContinueButton.B(1f, 1f, 1f, 0.8f);
					ContinueButton.b(1f, 1f);
					ContinueButton.A(TextRenderer.HorizontalAlign.Centre);
					ContinueButton.C("UserNew_Continue");
				}
				else
				{
					flag = false;
				}

				// The title picture's numbers differ from the phone and landscape layouts, which
				// all use 170, 10, 300, 90.
				TitlePicture = Mwin.Bm().A("GameTitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 87.5f, 10f, 465f, 70f);

				if (TitlePicture != null)
				{
					TitlePicture.a("Main");
					TitlePicture.B(1f, 1f, 1f, 1f);
					TitlePicture.b(1f, 1f);
					TitlePicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				if (flag == false)
				{
					Log2.LogStep("Could not add button(s) to window");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Follows the same steps as CreateDesktopWindow with the TabletLandscape layout and
		/// AddTabletLandscapeControls.
		/// </summary>
		public Window CreateTabletLandscapeWindow(WindowWorkspace workspace)
		{
			MainWindow = null;

			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0f,
				BWo = 0f,
				BWP = 640f,
				BWp = 480f,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false,
				BWR = false,
				BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null,
				BWw = null,
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "MWIN_FONT_DEFAULT",
				BWS = null,
				BWV = null,
				BWW = null,
				BWX = null,
				BWx = null,
				BWY = null
			};

			workspace.SetLayout(global::Utilities.DisplayProfile.Layout.TabletLandscape);

			MainWindow = workspace.AddWindow("MainWin", options);

			if (MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}
			else
			{
				MainWindow.A(1f, 1f, 1f, 1f);
				MainWindow.A(1f, 1f);
				MainWindow.A(TextRenderer.HorizontalAlign.None);
				MainWindow.B(0f, 0f);

				// As elsewhere, a failure to add controls does not stop the window from being
				// returned.
				if (AddTabletLandscapeControls(MainWindow) == false)
				{
					Log2.LogStep("Could not add buttons to window");
				}

				if (Screen.ScreenMetrics.IsDesktop)
				{
					MainWindow.A(true, true);
				}

				MainWindow.A((Control)this);
			}

			return MainWindow;
		}

		/// <summary>
		/// Creates the same controls in the same order as AddTabletPortraitControls, with the same
		/// texts, keys and setup calls; only the numbers passed to A differ.
		/// </summary>
		public bool AddTabletLandscapeControls(Window Mwin)
		{
			SolTextPicture = null;
			NameInput = null;
			BackButton = null;
			NameLabel = null;
			CountryInput = null;
			CountryLabel = null;
			ContinueButton = null;
			TitlePicture = null;

			if (Mwin == null)
			{
				Log2.LogStep("No window");
				return false;
			}
			else
			{
				bool flag = true;

				// The sol text picture gets B(0, 0, 0, 0.8) and b(1, 1.3), the same values as in
				// tablet portrait.
				SolTextPicture = Mwin.Bm().A("SolTextPic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 140f, 10f, 360f, 70f);

				if (SolTextPicture != null)
				{
					SolTextPicture.a("Main");
					SolTextPicture.B(0f, 0f, 0f, 0.8f);
					SolTextPicture.b(1f, 1.3f);
					SolTextPicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				NameInput = Mwin.Bm().A("Name", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 285f, 190f, 240f, 35f);

				if (NameInput != null)
				{
					NameInput.E(true);
					NameInput.a("Main");
					NameInput.B(1f, 1f, 1f, 0.8f);
					NameInput.b(1f, 1f);
					NameInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				BackButton = Mwin.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 525f, 435f, 100f, 35f);

				if (BackButton != null)
				{
					BackButton.E(true);
					BackButton.a("Main");
					BackButton.B(1f, 1f, 1f, 0.8f);
					BackButton.b(1f, 1f);
					BackButton.A(TextRenderer.HorizontalAlign.Centre);
					BackButton.C("Common_ButtonGoBack");
				}
				else
				{
					flag = false;
				}

				NameLabel = Mwin.Bm().A("NameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Player Name", 65f, 190f, 210f, 35f);

				if (NameLabel != null)
				{
					NameLabel.E(true);
					NameLabel.a("Main");
					NameLabel.B(1f, 1f, 1f, 0.8f);
					NameLabel.b(1f, 1f);
					NameLabel.A(TextRenderer.HorizontalAlign.Right);
					NameLabel.C("UserNew_NameText");
				}
				else
				{
					flag = false;
				}

				CountryInput = Mwin.Bm().A("Country", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 285f, 280f, 240f, 35f);

				if (CountryInput != null)
				{
					CountryInput.E(true);
					CountryInput.a("Main");
					CountryInput.B(1f, 1f, 1f, 0.8f);
					CountryInput.b(1f, 1f);
					CountryInput.A(TextRenderer.HorizontalAlign.None);
				}
				else
				{
					flag = false;
				}

				CountryLabel = Mwin.Bm().A("CountryText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Country", 65f, 280f, 210f, 35f);

				if (CountryLabel != null)
				{
					CountryLabel.E(true);
					CountryLabel.a("Main");
					CountryLabel.B(1f, 1f, 1f, 0.8f);
					CountryLabel.b(1f, 1f);
					CountryLabel.A(TextRenderer.HorizontalAlign.Right);
					CountryLabel.C("UserNew_CountryText");
				}
				else
				{
					flag = false;
				}

				ContinueButton = Mwin.Bm().A("Continue", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Continue", 240f, 430f, 160f, 35f);

				if (ContinueButton != null)
				{
					ContinueButton.E(true);
					ContinueButton.a("Main");
					ContinueButton.B(1f, 1f, 1f, 0.8f);
					ContinueButton.b(1f, 1f);
					ContinueButton.A(TextRenderer.HorizontalAlign.Centre);
					ContinueButton.C("UserNew_Continue");
				}
				else
				{
					flag = false;
				}

				// The title picture uses 170, 10, 300, 90, the same numbers as the desktop and
				// phone-landscape layouts.
				TitlePicture = Mwin.Bm().A("GameTitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 170f, 10f, 300f, 90f);

				if (TitlePicture != null)
				{
					TitlePicture.a("Main");
					TitlePicture.B(1f, 1f, 1f, 1f);
					TitlePicture.b(1f, 1f);
					TitlePicture.A(TextRenderer.HorizontalAlign.Centre);
				}
				else
				{
					flag = false;
				}

				// The method returns false if any creation failed, after all eight have been
				// attempted.
				if (flag == false)
				{
					Log2.LogStep("Could not add button(s) to window");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Clears all references to the collection, window and controls
		/// </summary>
		public override void OnLoad()
		{
			// Both constructors call this before binding a host. Screen is not among the fields
			// cleared here and keeps the value the constructor gave it.
			UserNewCollection = null;
			MainWindow = null;
			NewPlayerTitle = null;
			NameInput = null;
			BackButton = null;
			NameLabel = null;
			CountryInput = null;
			CountryLabel = null;
			ContinueButton = null;
			TitlePicture = null;
			SolTextPicture = null;
		}
	}
}
