using System;

using App.Core;
using Utilities;
using App.Widgets;

namespace App.Boards
{
	/// <summary>
	/// Screen that builds the boards window for one display layout: desktop, phone or tablet, each
	/// in portrait or landscape. The button fields hold whatever the last layout built; fields that
	/// layout does not create stay null.
	/// </summary>
	public class BoardsScreen : Control
	{
        #region STATE

        public DisplayProfile Profile;

        #region GUI OBJECTS
        public WindowWorkspace SetsGroup;
        public Window MainWindow;

        //background of the set area
        public Button BackgroundButton;

        //board set
        public Button SetButton;

        //texture quality
        public Button TexQualLabel;
        public Button TexQualButton;
        public Button TexQualInfoButton;

        //board actions
        public Button CreateButton;
        public Button EditButton;
        public Button DeleteButton;

        //render window
        public Button RenderBgButton;

        public Button ViewButton;
		public Button GetPhotoButton;
		#endregion


		#endregion

		#region CONSTRUCTORS
		public BoardsScreen(WindowManager e, ScreenHost f) : base(e, f)
		{
			// Set class defaults for the member variables
			Profile = null;
			// OnLoad clears every window and button field before binding, so a partly built
			// earlier state never leaks into a new screen.
			OnLoad();
			// If the pointer to the class instance that is managing this class is not null then bind to it.
			if (f != null) BindContext(f);
			// Profile stays null when no window is available. The window builders later read
			// Profile.ScreenMetrics without checking it.
			if (window != null)
			{
				// Store a reference to main interface state for fast access.
				Profile = window.Profile;
			}
		}

		//------------------------------------------------------------------------------------------------------------------------

		public BoardsScreen(ScreenHost e) : base(e)
		{
			// Set class defaults for the member variables
			Profile = null;
			OnLoad();
			// If the pointer to the class instance that is managing this class is not null then bind to it.
			if (e != null) BindContext(e);
			if (window != null)
			{
				// Store a reference to main interface state for fast access.
				Profile = window.Profile;
			}
		}

		#endregion


		//------------------------------------------------------------------------------------------------------------------------

        #region PUBLIC METHODS

		public void BindContext(ScreenHost e)
		{
			// This only logs the condition. If the host is null, execution goes on
			// and the lines below still dereference it.
			Log2.LogCondition(e != null && e.GetWindow() != null, "");
			base.BindContext(e);
			window = e.GetWindow();
			Profile = window != null ? window.Profile : null;
		}

		//------------------------------------------------------------------------------------------------------------------------

		public Boolean AttachAndShow(ScreenHost e, ScreenId f)
		{
			Log2.LogCondition(e != null, "");
			BindContext(e);
			// The result of the host's A call is returned unchanged, so true or false here means
			// whatever that call decides.
			return e.A(f, this);
		}

        //------------------------------------------------------------------------------------------------------------------------
		public override void OnData(object e)
		{
			// no common data member(s) to describe this widgets state

		}

		//------------------------------------------------------------------------------------------------------------------------

		public override void OnRedraw()
		{
			// no common data member(s) to describe this widgets state

		}

		//------------------------------------------------------------------------------------------------------------------------

		public override void OnEvent(InputEvent e)
		{
			if (e == null) return;
			// no common data member(s) to describe this widgets state
		}

		//------------------------------------------------------------------------------------------------------------------------

		public override Boolean OnCommand(Button e, Button.ButtonSnapshot f)
		{
			// Returning false reports every button command as unhandled by this screen.
			return false;
		}
		#endregion

		//------------------------------------------------------------------------------------------------------------------------

		public override Boolean OnHostReady(WindowManager e)
		{
			// no common data member(s) to describe this widgets state

			// Check if we have all the requirements.
			if (e == null) { Log2.LogStep("No mwin"); return false; }

			// Setup widgets

			// Get desktop
			if (CreateSetsGroup(e, e.N()) == null) return false;
			// Success means only that the collection and a window object exist. Button creation
			// failures inside the builders are logged and do not fail this call.
			return true;


		}
		//------------------------------------------------------------------------------------------------------------------------

		public WindowWorkspace CreateSetsGroup(WindowManager e, PopupCollectionManager f)   //main setup function
		{
			// Cleared first, so a failed rebuild never leaves SetsGroup pointing at an older
			// collection.
			SetsGroup = null;
			// Check if we have all the requirements.
			if (e == null) { Log2.LogStep("No mwin"); return null; }
			PopupCollectionManager g;
			// When a caller-supplied collection manager is given, it wins over the window
			// manager's default.
			if (f != null) g = f;
			else
			{
				// Get default desktop
				g = e.N();
				if (g == null) { Log2.LogStep("Could not get default desktop"); return null; }
			}

			// Check for valid layout and add a sub-collection of widgets to desktop
			WindowWorkspace h = g.AddCollection("Sets");
			// The layout checks below are separate ifs rather than else-ifs. The flag set in each
			// is what keeps the later fallbacks from building a second window.
			if (h != null)
			{
				// Set flag to true if a layout was recognised.
				Boolean i = false;
				// Apply the current layout to the collection.
				h.SetLayout(e.b());
				// Desktop
				if (e.b() == DisplayProfile.Layout.Desktop)
				{
					CreateMainWindow(h);
					i = true;
				}
				// Phone portrait
				if (e.b() == DisplayProfile.Layout.PhonePortrait)
				{
					CreatePhonePortraitWindow(h);
					i = true;
				}
				// Phone landscape
				if (e.b() == DisplayProfile.Layout.PhoneLandscape)
				{
					CreatePhoneLandscapeWindow(h);
					i = true;
				}
				// Tablet portrait
				if (e.b() == DisplayProfile.Layout.TabletPortrait)
				{
					CreateTabletPortraitWindow(h);
					i = true;
				}
				// Tablet landscape
				if (e.b() == DisplayProfile.Layout.TabletLandscape)
				{
					CreateTabletLandscapeWindow(h);
					i = true;
				}
				// if no tablet layout is set then use phone
				if (!i && e.b() == DisplayProfile.Layout.TabletPortrait)
				{
					CreatePhonePortraitWindow(h);
					i = true;
				}
				// if no tablet layout is set then use phone
				if (!i && e.b() == DisplayProfile.Layout.TabletLandscape)
				{
					CreatePhoneLandscapeWindow(h);
					i = true;
				}

				// if the current layout has not been recognised then just use desktop layout.
				if (!i) { CreateMainWindow(h); i = true; }
			}
			else { Log2.LogStep("Could not create collection 'Sets'"); return null; }
			// SetsGroup is set only on success. Every early return leaves it null, because it was
			// cleared at the top.
			SetsGroup = h;
			return h;
		}


        //------------------------------------------------------------------------------------------------------------------------

        // Adds the buttons for the given layout to a window.
        public Boolean ApplyLayout(DisplayProfile.Layout e, Window f)
		{
			// A null window is the only way this returns false.
			if (f == null) { Log2.LogNoteF(null); return false; }
			Boolean gc = false;
			// Desktop
			if (e == DisplayProfile.Layout.Desktop)
			{
				CreateButtons(f);
				gc = true;
			}
			// Phone portrait
			if (e == DisplayProfile.Layout.PhonePortrait)
			{
				CreatePhonePortraitButtons(f);
				gc = true;
			}
			// Phone landscape
			if (e == DisplayProfile.Layout.PhoneLandscape)
			{
				CreatePhoneLandscapeButtons(f);
				gc = true;
			}
			// Tablet portrait
			if (e == DisplayProfile.Layout.TabletPortrait)
			{
				CreateTabletPortraitButtons(f);
				gc = true;
			}
			// Tablet landscape
			if (e == DisplayProfile.Layout.TabletLandscape)
			{
				CreateTabletLandscapeButtons(f);
				gc = true;
			}
			// if no tablet layout is set then use phone
			if (!gc && e == DisplayProfile.Layout.TabletPortrait)
			{
				CreatePhonePortraitButtons(f);
				gc = true;
			}
			// if no tablet layout is set then use phone
			if (!gc && e == DisplayProfile.Layout.TabletLandscape)
			{
				CreatePhoneLandscapeButtons(f);
				gc = true;
			}

			// if the current layout has not been recognised then just use Desktop layout.
			if (!gc)
			{
				CreateButtons(f);
				gc = true;
			}
			// This is always true once past the null check, because the final fallback builds
			// desktop buttons.
			return gc;

		}

		//------------------------------------------------------------------------------------------------------------------------
		// defines what we want to appear in the GUI in Desktop/PC mode.
		public Window CreateMainWindow(WindowWorkspace e)
		{
			// Cleared before creation, so if AddWindow fails, MainWindow reads null instead of the
			// previous window.
			MainWindow = null;
			Window.WindowOptions f = new Window.WindowOptions() { BWn = Window.WindowAnchor2.Standard, BWO = 0, BWo = 0, BWP = 640, BWp = 480, BWQ = Window.WindowAnchor.BWG, BWq = false, BWR = false, BWr = false, BWs = "MWIN_TEXBUT_NONE", BWv = null, BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "MWIN_FONT_DEFAULT", BWS = null, BWV = null, BWW = null, BWX = null, BWx = null, BWY = null };
			// The layout is stamped on the collection before the window is added, matching the one
			// that CreateSetsGroup already set.
			e.SetLayout(DisplayProfile.Layout.Desktop);
			MainWindow = e.AddWindow("MainWin", f);
			if (MainWindow == null) { Log2.LogStep("Could not add window"); return null; }
			// Desktop uses full opacity, 1f. The phone and tablet windows use 0.8f.
			MainWindow.A(1f, 1f, 1f, 1f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.None);
			MainWindow.B(0f, 0f);

			// Add buttons to the window
			if (!CreateButtons(MainWindow)) Log2.LogStep("Could not add buttons to window");
			// Profile is read without a null check, so BindContext must have run with a host that
			// has a window. Otherwise this line throws.
			if (Profile.ScreenMetrics.IsDesktop) MainWindow.A(true, true);
			MainWindow.A(this);
			return MainWindow;
		}


		//------------------------------------------------------------------------------------------------------------------------

		public Boolean CreateButtons(Window e)    //Desktop
		{
			// Only the desktop fields are reset here. ViewButton and GetPhotoButton keep whatever
			// value they had before.
			BackgroundButton = null;
			SetButton = null;
			TexQualLabel = null;
			TexQualButton = null;
			TexQualInfoButton = null;
			CreateButton = null;
			EditButton = null;
			DeleteButton = null;
			RenderBgButton = null;

			// Check for items
			if (e == null) { Log2.LogStep("No window"); return false; }
            // Every button is attempted even after one fails, so a single failure still leaves the
            // others on screen. Only the return value reports it.
            Boolean success = true;

			// add background grid item
            BackgroundButton = e.Bm().A("Bg", Button.ButtonKind.Space, "Back1", "", 20f, 105f, 290f, 295f);
			if (BackgroundButton != null)
			{
				BackgroundButton.a("Main");
				BackgroundButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				BackgroundButton.b(1.1f, 1.2f);
				BackgroundButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

			// add item1
			SetButton = e.Bm().A("Set", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 59f, 115f, 211f, 195f);
			if (SetButton != null)
			{
				SetButton.a("Main");
				SetButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				SetButton.b(0.9f, 0.9f);
				SetButton.A(TextRenderer.HorizontalAlign.Centre);
			}
		    else { success = false; }

			// add item2
            TexQualLabel = e.Bm().A("TexQualText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Board Texture Quality", 59f, 319f, 211f, 15f);
			if (TexQualLabel != null)
			{
				TexQualLabel.a("Main");
				TexQualLabel.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				TexQualLabel.b(0.9f, 0.9f);
				TexQualLabel.A(TextRenderer.HorizontalAlign.Centre);
                TexQualLabel.C("Boards_TexQualText");
			}
			else { success = false; }

            TexQualButton = e.Bm().A("TexQual", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 64f, 335f, 200f, 22f);
			if (TexQualButton != null)
			{
				TexQualButton.a("Main");
				TexQualButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				TexQualButton.b(0.9f, 0.9f);
				TexQualButton.A(TextRenderer.HorizontalAlign.Centre);
            }
			else { success = false; }

            // Placed right of the quality selector: 64 + 200 = 264, leaving an 8-unit gap before
            // 272.
            TexQualInfoButton = e.Bm().A("TexQualInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 272f, 335f, 23f, 22f);
			if (TexQualInfoButton != null)
			{
				TexQualInfoButton.a("Main");
				TexQualInfoButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				TexQualInfoButton.b(0.9f, 0.9f);
				TexQualInfoButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

            // The Create, Edit and Delete row sits at y 365. Edit ends at 188 + 50 = 238 and
            // Delete starts at 245, a 7-unit gap.
            CreateButton = e.Bm().A("Create", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Create New Board", 36f, 365f, 129f, 22f);
			if (CreateButton != null)
			{
				CreateButton.a("Main");
				CreateButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				CreateButton.b(0.9f, 0.9f);
				CreateButton.A(TextRenderer.HorizontalAlign.Centre);
                CreateButton.C("Boards_Create");
            }
			else { success = false; }

            EditButton = e.Bm().A("Edit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Edit", 188f, 365f, 50f, 22f);
			if (EditButton != null)
			{
				EditButton.a("Main");
				EditButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				EditButton.b(0.9f, 0.9f);
				EditButton.A(TextRenderer.HorizontalAlign.Centre);
                EditButton.C("Boards_Edit");
            }
			else { success = false; }

            DeleteButton = e.Bm().A("Delete", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Delete", 245f, 365f, 50f, 22f);
			if (DeleteButton != null)
			{
				DeleteButton.a("Main");
				DeleteButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				DeleteButton.b(0.9f, 0.9f);
				DeleteButton.A(TextRenderer.HorizontalAlign.Centre);
                DeleteButton.C("Boards_Delete");
            }
			else { success = false; }

			// add background render window
            RenderBgButton = e.Bm().A("RenderBg", Button.ButtonKind.Space, "Back3", "", 330f, 105f, 290f, 270f);
			if (RenderBgButton != null)
			{
				RenderBgButton.a("Main");
				RenderBgButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				RenderBgButton.b(1.1f, 1.2f);
				RenderBgButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

			if (!success)
			{
                Log2.LogStep("Could not add button(s) to window");
				return false;
			}
			return true;
		}

		//------------------------------------------------------------------------------------------------------------------------

		// Adds phone portrait items
		public Window CreatePhonePortraitWindow(WindowWorkspace e)
		{
			MainWindow = null;
			Window.WindowOptions f = new Window.WindowOptions() { BWn = Window.WindowAnchor2.Standard, BWO = 0, BWo = 50, BWP = 640, BWp = 430, BWQ = Window.WindowAnchor.BWG, BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "Main", BWS = "Backgrounds", BWV = "Back", BWW = null, BWX = "Options_BackgroundsTitle", BWx = "Common_ButtonGoBack", BWY = null };
			e.SetLayout(DisplayProfile.Layout.PhonePortrait);
			MainWindow = e.AddWindow("MainWin", f);
			if (MainWindow == null) { Log2.LogStep("Could not add window"); return null; }
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);
			// Add buttons to the window
			if (!CreatePhonePortraitButtons(MainWindow)) Log2.LogStep("Could not add buttons to window");
			// Phone and tablet windows pass false as the second flag here, where the desktop
			// window passes true.
			if (Profile.ScreenMetrics.IsDesktop) MainWindow.A(true, false);
			MainWindow.A(this);
			return MainWindow;
		}

		//------------------------------------------------------------------------------------------------------------------------

		public Boolean CreatePhonePortraitButtons(Window e)    //PhonePortrait
		{
			// The desktop-only fields (TexQual*, Create, Edit, Delete and RenderBg) are not reset
			// here and keep their previous values.
			SetButton = null;
			ViewButton = null;
			GetPhotoButton = null;

			// Check for items
			if (e == null) { Log2.LogStep("No window"); return false; }
			Boolean success = true;

			// add set button
			SetButton = e.Bm().A("Set", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 360, 5f, 270f, 360f);
			if (SetButton != null)
			{
				SetButton.a("Main");
				SetButton.B(1f, 1f, 1f, 0.8f);   //this seems to be the transparency
				SetButton.b(1f, 1f);
				SetButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

			ViewButton = e.Bm().A("View", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "View", 545, 380f, 85f, 45f);
			if (ViewButton != null)
			{
                // Only some builders call E(true) on the View button. The phone landscape builder
                // skips it.
                ViewButton.E(true);
				ViewButton.a("Main");
                ViewButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				ViewButton.b(0.9f, 0.9f);
				ViewButton.A(TextRenderer.HorizontalAlign.Centre);
                ViewButton.C("Boards_View");
            }
			else { success = false; }

			GetPhotoButton = e.Bm().A("GetPhoto", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Use Photo", 360, 380f, 175f, 45f);

			if (GetPhotoButton != null)
			{
                GetPhotoButton.E(true);
				GetPhotoButton.a("Main");
                GetPhotoButton.B(1f, 1f, 1f, 0.8f);   //this seems to be the transparency
				GetPhotoButton.b(1f, 1f);
				GetPhotoButton.A(TextRenderer.HorizontalAlign.Centre);
                GetPhotoButton.C("Boards_GetPhoto");
            }
			else { success = false; }

			if (!success)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}
			return true;
		}

		//------------------------------------------------------------------------------------------------------------------------

		// Adds phone landscape items
		public Window CreatePhoneLandscapeWindow(WindowWorkspace e)
		{
			MainWindow = null;
			Window.WindowOptions f = new Window.WindowOptions() { BWn = Window.WindowAnchor2.Standard, BWO = 0, BWo = 55, BWP = 640, BWp = 425, BWQ = Window.WindowAnchor.BWG, BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "Main", BWS = "Backgrounds", BWV = "Back", BWW = null, BWX = "Options_BackgroundsTitle", BWx = "Common_ButtonGoBack", BWY = null };
			e.SetLayout(DisplayProfile.Layout.PhoneLandscape);
			MainWindow = e.AddWindow("MainWin", f);
			if (MainWindow == null) { Log2.LogStep("Could not add window"); return null; }
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);
			// Add buttons to the window
			if (!CreatePhoneLandscapeButtons(MainWindow)) Log2.LogStep("Could not add buttons to window");
			if (Profile.ScreenMetrics.IsDesktop) MainWindow.A(true, false);
			MainWindow.A(this);
			return MainWindow;
		}

		//------------------------------------------------------------------------------------------------------------------------

		public Boolean CreatePhoneLandscapeButtons(Window e)    //PhoneLandscape
		{
			SetButton = null;
			ViewButton = null;
			GetPhotoButton = null;

			// Check for items
			if (e == null) { Log2.LogStep("No window"); return false; }
			Boolean success = true;

			// add set button
			SetButton = e.Bm().A("Set", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 425, 10f, 205f, 345f);
			if (SetButton != null)
			{
				SetButton.a("Main");
				SetButton.B(1f, 1f, 1f, 0.8f);   //this seems to be the transparency
				SetButton.b(1f, 1f);
				SetButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

			// Unlike the other small-screen layouts, this View button never gets E(true).
			ViewButton = e.Bm().A("View", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "View", 565, 370f, 65f, 45f);
			if (ViewButton != null)
			{
				ViewButton.a("Main");
				ViewButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				ViewButton.b(0.9f, 0.9f);
				ViewButton.A(TextRenderer.HorizontalAlign.Centre);
                ViewButton.C("Boards_View");
            }
			else { success = false; }

            GetPhotoButton = e.Bm().A("GetPhoto", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Use Photo", 425, 370f, 130f, 45f);

            if (GetPhotoButton != null)
			{
				GetPhotoButton.a("Main");
				GetPhotoButton.B(1f, 1f, 1f, 0.8f);   //this seems to be the transparency
				GetPhotoButton.b(1f, 1f);
				GetPhotoButton.A(TextRenderer.HorizontalAlign.Centre);
                GetPhotoButton.C("Boards_GetPhoto");
            }
			else { success = false; }

			if (!success)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}
			return true;
		}


		//------------------------------------------------------------------------------------------------------------------------

		// Adds Tablet portrait items
		public Window CreateTabletPortraitWindow(WindowWorkspace e)
		{
			MainWindow = null;
			Window.WindowOptions f = new Window.WindowOptions() { BWn = Window.WindowAnchor2.Standard, BWO = 0, BWo = 35, BWP = 640, BWp = 445, BWQ = Window.WindowAnchor.BWG, BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "Main", BWS = "Backgrounds", BWV = "Back", BWW = null, BWX = "Options_BackgroundsTitle", BWx = "Common_ButtonGoBack", BWY = null };
			e.SetLayout(DisplayProfile.Layout.TabletPortrait);
			MainWindow = e.AddWindow("MainWin", f);
			if (MainWindow == null) { Log2.LogStep("Could not add window"); return null; }
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);
			// Add buttons to the window
			if (!CreateTabletPortraitButtons(MainWindow)) Log2.LogStep("Could not add buttons to window");
			if (Profile.ScreenMetrics.IsDesktop) MainWindow.A(true, false);
			MainWindow.A(this);
			return MainWindow;
		}

		//------------------------------------------------------------------------------------------------------------------------

		public Boolean CreateTabletPortraitButtons(Window e)    //TabletPortrait
		{
			// Unlike the phone builders, the tablet builders also reset and recreate
			// BackgroundButton.
			BackgroundButton = null;
			SetButton = null;
			ViewButton = null;
			GetPhotoButton = null;

			// Check for items
			if (e == null) { Log2.LogStep("No window"); return false; }
			Boolean success = true;

			// add background grid item
			BackgroundButton = e.Bm().A("Bg", Button.ButtonKind.Space, "Back1", "", 20f, 15f, 270f, 365f);
			if (BackgroundButton != null)
			{
				BackgroundButton.a("Main");
				BackgroundButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				BackgroundButton.b(1.1f, 1.2f);
				BackgroundButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

			// add set button
			SetButton = e.Bm().A("Set", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 40, 25f, 230f, 305f);
			if (SetButton != null)
			{
				SetButton.a("Main");
				SetButton.B(1f, 1f, 1f, 0.8f);   //this seems to be the transparency
				SetButton.b(1f, 1f);
				SetButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

			// GetPhoto ends at 40 + 145 = 185, and View starts at 200.
			ViewButton = e.Bm().A("View", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "View", 200f, 340f, 70f, 30f);
			if (ViewButton != null)
			{
                ViewButton.E(true);
                ViewButton.a("Main");
				ViewButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				ViewButton.b(0.9f, 0.9f);
				ViewButton.A(TextRenderer.HorizontalAlign.Centre);
                ViewButton.C("Boards_View");
            }
			else { success = false; }

            GetPhotoButton = e.Bm().A("GetPhoto", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Use Photo", 40f, 340f, 145f, 30f);
			if (GetPhotoButton != null)
			{
                GetPhotoButton.E(true);
                GetPhotoButton.a("Main");
				GetPhotoButton.B(1f, 1f, 1f, 0.8f);   //this seems to be the transparency
				GetPhotoButton.b(1f, 1f);
				GetPhotoButton.A(TextRenderer.HorizontalAlign.Centre);
                GetPhotoButton.C("Boards_GetPhoto");
            }
			else { success = false; }

			if (!success)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}
			return true;
		}

		//------------------------------------------------------------------------------------------------------------------------

		// Adds Tablet landscape items
		public Window CreateTabletLandscapeWindow(WindowWorkspace e)
		{
			MainWindow = null;
			Window.WindowOptions f = new Window.WindowOptions() { BWn = Window.WindowAnchor2.Standard, BWO = 0, BWo = 40, BWP = 640, BWp = 440, BWQ = Window.WindowAnchor.BWG, BWq = true, BWR = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", BWv = "MWIN_TEXBUT_DEFAULT", BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "Main", BWS = "Backgrounds", BWV = "Back", BWW = null, BWX = "Options_BackgroundsTitle", BWx = "Common_ButtonGoBack", BWY = null };
			e.SetLayout(DisplayProfile.Layout.TabletLandscape);
			MainWindow = e.AddWindow("MainWin", f);
			if (MainWindow == null) { Log2.LogStep("Could not add window"); return null; }
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);
			// Add buttons to the window
			if (!CreateTabletLandscapeButtons(MainWindow)) Log2.LogStep("Could not add buttons to window");
			if (Profile.ScreenMetrics.IsDesktop) MainWindow.A(true, false);
			MainWindow.A(this);
			return MainWindow;
		}

		//------------------------------------------------------------------------------------------------------------------------

		public Boolean CreateTabletLandscapeButtons(Window e)    //TabletLandscape
		{
			BackgroundButton = null;
			SetButton = null;
			ViewButton = null;
			GetPhotoButton = null;

            // Check for items
            if (e == null) { Log2.LogStep("No window"); return false; }
			Boolean success = true;

			// add background grid item
			BackgroundButton = e.Bm().A("Bg", Button.ButtonKind.Space, "Back1", "", 15f, 15f, 210f, 365f);
			if (BackgroundButton != null)
			{
				BackgroundButton.a("Main");
				BackgroundButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				BackgroundButton.b(1.1f, 1.2f);
				BackgroundButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

			// add set button
			SetButton = e.Bm().A("Set", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 25, 25f, 190f, 300f);
			if (SetButton != null)
			{
				SetButton.a("Main");
				SetButton.B(1f, 1f, 1f, 0.8f);   //this seems to be the transparency
				SetButton.b(1f, 1f);
				SetButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else { success = false; }

			ViewButton = e.Bm().A("View", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "View", 155f, 335f, 60f, 35f);
			if (ViewButton != null)
			{
                ViewButton.E(true);
                ViewButton.a("Main");
				ViewButton.B(1f, 1f, 1f, 0.7f);   //this seems to be the transparency
				ViewButton.b(0.9f, 0.9f);
				ViewButton.A(TextRenderer.HorizontalAlign.Centre);
                ViewButton.C("Boards_View");
            }
			else { success = false; }

			GetPhotoButton = e.Bm().A("GetPhoto", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Use Photo", 25f, 335f, 120f, 35f);
			if (GetPhotoButton != null)
			{
                GetPhotoButton.E(true);
                GetPhotoButton.a("Main");
				GetPhotoButton.B(1f, 1f, 1f, 0.8f);   //this seems to be the transparency
				GetPhotoButton.b(1f, 1f);
				GetPhotoButton.A(TextRenderer.HorizontalAlign.Centre);
                GetPhotoButton.C("Boards_GetPhoto");
            }
			else { success = false; }

			if (!success)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		#region STANDARD FUNCTIONS
		//------------------------------------------------------------------------------------------------------------------------
		public override void OnLoad()
		{
			// Release window pointers
			#region WINDOWS
			SetsGroup = null;
			MainWindow = null;
			#endregion

			// Release buttons
			#region BUTTONS
			BackgroundButton = null;
			SetButton = null;
			TexQualLabel = null;
			TexQualButton = null;
			TexQualInfoButton = null;
			CreateButton = null;
			EditButton = null;
			DeleteButton = null;
			RenderBgButton = null;
			ViewButton = null;
			GetPhotoButton = null;
			#endregion
		}
		#endregion

	}
}
