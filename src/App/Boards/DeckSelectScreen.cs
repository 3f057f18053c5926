/*
 * Builds the card-deck selection screen: once its window manager is ready, it adds a "Decks"
 * collection to a desktop and fills one "MainWin" window with widgets laid out for one of five
 * display layouts. Construction resets every widget field through OnLoad and, when a host is
 * given, binds to it, which caches the host window's DisplayProfile in ScreenProfile. OnHostReady
 * hands off to BuildDecksStage, which picks a Create*Window method from the layout value the
 * manager reports. Each Create method configures the window and then calls its matching
 * Add*Buttons method, which creates the widgets and stores them in the public fields. ApplyLayout
 * runs only that Add step against a window the caller already has. The widget fields are
 * overwritten on each build, so they hold the widgets from the most recent build that assigned
 * them.
 */
using Utilities;
using App.Core;
using App.Widgets;

namespace App.Boards
{
	/// <summary>
	/// DeckList menu
	/// </summary>
	public class DeckSelectScreen : Control
	{
		//Windows
		public Window MainWindow = null;

		//Widgets
		// Window collection
		public WindowWorkspace DecksStage = null;
		// Set
		public Button SetButton = null;
		// Window background
		public Button BackgroundPanel = null;
		// Deck image buttons
		public Button DeckButton = null;
		/// <summary>
		/// LoadButton, NewButton, EditButton and DeleteButton are created only by
		/// AddDesktopButtons, in one column of equal-width buttons. The phone and tablet Add
		/// methods neither reset nor assign them, so after a switch away from the desktop layout
		/// they keep whatever the last desktop build stored, or null if none ran since OnLoad.
		/// </summary>
		public Button LoadButton = null;
		public Button NewButton = null;
		public Button EditButton = null;
		public Button DeleteButton = null;
		/// <summary>
		/// CardsBackground is assigned by all five Add methods. The desktop build gives it the
		/// "Back4" texture string; every other layout passes "Black". In each layout it is created
		/// before the deck slots and its rectangle encloses the whole DeckSlot grid.
		/// </summary>
		public Button CardsBackground = null;
		/// <summary>
		/// DeckSlot1 to DeckSlot20 are created by every Add method as a grid of ButtonKind.Space
		/// widgets named "DeckCard1" to "DeckCard20". The desktop and tablet layouts use four rows
		/// of five, and phone landscape uses rows of seven, seven and six. Callers that walk the
		/// slots by number must keep to 1..20, since no other slot fields exist.
		/// </summary>
		public Button DeckSlot1 = null;
		public Button DeckSlot2 = null;
		public Button DeckSlot3 = null;
		public Button DeckSlot4 = null;
		public Button DeckSlot5 = null;
		public Button DeckSlot6 = null;
		public Button DeckSlot7 = null;
		public Button DeckSlot8 = null;
		public Button DeckSlot9 = null;
		public Button DeckSlot10 = null;
		public Button DeckSlot11 = null;
		public Button DeckSlot12 = null;
		public Button DeckSlot13 = null;
		public Button DeckSlot14 = null;
		public Button DeckSlot15 = null;
		public Button DeckSlot16 = null;
		public Button DeckSlot17 = null;
		public Button DeckSlot18 = null;
		public Button DeckSlot19 = null;
		public Button DeckSlot20 = null;
		/// <summary>
		/// PrintButton, UploadButton and UnlockButton exist only in the desktop layout. The other
		/// Add methods never touch them, so their values survive a layout change.
		/// </summary>
		public Button PrintButton = null;
		public Button UploadButton = null;
		public Button UnlockButton = null;
		/// <summary>
		/// The FourColsLock label, toggle and "?" button are built by every layout, at different
		/// positions each time. The desktop label reads "4 Colour Decks" with key
		/// "Decks_Lock4ColsText", while the other four layouts use "Use 4 Colours when applicable"
		/// with "Decks_FourColsLockText".
		/// </summary>
		public Button FourColsLockLabel = null;
		public Button FourColsLockButton = null;
		public Button FourColsLockInfoButton = null;
		/// <summary>
		/// The texture-quality label, button and "?" button are desktop-only. TexQualButton is the
		/// only widget in the class built with ButtonKind.Dash, and its initial text is "Row 1".
		/// </summary>
		public Button TexQualLabel = null;
		public Button TexQualButton = null;
		public Button TexQualInfoButton = null;
		// Other settings
		public Button BackButtonBackground = null;
		/// <summary>
		/// MoreButton and CardSelectorBackground, like BackButtonBackground above, are created only
		/// by AddDesktopButtons and cleared only there and in OnLoad.
		/// </summary>
		public Button MoreButton = null;
		public Button CardSelectorBackground = null;
		/// <summary>
		/// Card1Button to Card12Button are built by all five layouts. Desktop places all twelve in
		/// one row, while the phone and tablet layouts split them over two rows except tablet
		/// landscape.
		/// </summary>
		public Button Card1Button = null;
		public Button Card2Button = null;
		public Button Card3Button = null;
		public Button Card4Button = null;
		public Button Card5Button = null;
		public Button Card6Button = null;
		public Button Card7Button = null;
		public Button Card8Button = null;
		public Button Card9Button = null;
		public Button Card10Button = null;
		public Button Card11Button = null;
		public Button Card12Button = null;
		/// <summary>
		/// Card13Button to Card32Button are created only by the desktop layout, which continues the
		/// same single row out to Card32. No other Add method resets them.
		/// </summary>
		public Button Card13Button = null;
		public Button Card14Button = null;
		public Button Card15Button = null;
		public Button Card16Button = null;
		public Button Card17Button = null;
		public Button Card18Button = null;
		public Button Card19Button = null;
		public Button Card20Button = null;
		public Button Card21Button = null;
		public Button Card22Button = null;
		public Button Card23Button = null;
		public Button Card24Button = null;
		public Button Card25Button = null;
		public Button Card26Button = null;
		public Button Card27Button = null;
		public Button Card28Button = null;
		public Button Card29Button = null;
		public Button Card30Button = null;
		public Button Card31Button = null;
		public Button Card32Button = null;
		/// <summary>
		/// Only ten edit buttons exist, numbered 23 to 32 to match the last ten desktop card
		/// buttons. All ten carry the text "+" and are created only by AddDesktopButtons.
		/// </summary>
		public Button Card23EditButton = null;
		public Button Card24EditButton = null;
		public Button Card25EditButton = null;
		public Button Card26EditButton = null;
		public Button Card27EditButton = null;
		public Button Card28EditButton = null;
		public Button Card29EditButton = null;
		public Button Card30EditButton = null;
		public Button Card31EditButton = null;
		public Button Card32EditButton = null;
		/// <summary>
		/// CardsBackground2 and CardCustomButton belong to the four non-desktop layouts.
		/// AddDesktopButtons does not reset them, so after a switch to desktop they still point at
		/// the previous layout's widgets until OnLoad runs.
		/// </summary>
		public Button CardsBackground2 = null;
		/// <summary>
		/// CardCustomButton is always created with the text "Use Photo" and the key
		/// "Decks_CardCustom"; its position and size differ per layout.
		/// </summary>
		public Button CardCustomButton = null;

		// Layout type that was chosen
		public DisplayProfile ScreenProfile = null;


		/// <summary>
		/// Both constructors run the same steps after their base call: clear ScreenProfile, reset
		/// all widget fields through OnLoad, bind to the host if one was given, then read the
		/// profile from window. With a null layout no binding happens, and ScreenProfile stays null
		/// unless the base class left window set.
		/// </summary>
		public DeckSelectScreen(WindowManager mwin, ScreenHost layout)
			:base(mwin, layout)
		{
			// OnLoad never touches ScreenProfile, so the constructor clears it separately before
			// anything can read it.
			ScreenProfile = null;
			// OnLoad has to run before BindContext so that a fresh instance starts with every
			// widget field and DecksStage null. Binding itself creates no widgets.
			OnLoad();

			// Binding is skipped for a null host. BindContext would throw on null because its
			// LogCondition check does not stop execution.
			if(layout != null)
				BindContext(layout);
			// window is the field that BindContext assigns from the host. This second read of
			// Profile covers the path where no host was given but window is already set.
			if(window != null)
				ScreenProfile = window.Profile;
		}
			
		/// <summary>
		/// Same sequence as the constructor above. The only difference is that no WindowManager
		/// reaches the base class.
		/// </summary>
		public DeckSelectScreen(ScreenHost layout)
			:base(layout)
		{
			ScreenProfile = null;
			OnLoad();

			if(layout != null)
				BindContext(layout);
			if(window != null)
				ScreenProfile = window.Profile;
		}

		/// <summary>
		/// Binds this screen to a host and caches that host's window and its Profile. The
		/// condition is only logged, so a null host still reaches the dereferences below and
		/// throws.
		/// </summary>
		public void BindContext(ScreenHost layout)
		{
			Log2.LogCondition(layout != null && layout.GetWindow() != null, "");

			// The base binding runs first. window is then reassigned from layout.GetWindow(), so
			// whatever window held before is replaced by the host's current window.
			base.BindContext(layout);
			window = layout.GetWindow();

			// Every Create*Window method reads ScreenProfile.ScreenMetrics.IsDesktop, so this must be set before any
			// window is built.
			ScreenProfile = window != null ? window.Profile : null;
		}

		/// <summary>
		/// Initialize this display's contents
		/// </summary>
		/// <param name="layout">Host for this display</param>
		/// <param name="mwin">Screen to open</param>
		/// <returns>True on success</returns>
		public bool OpenScreen(ScreenHost layout, ScreenId mwin)
		{
			// A null host is only logged here. BindContext and layout.A both dereference it, so a
			// null host ends in an exception.
			Log2.LogCondition(layout != null, "");
			// Binding happens before the host call so that window and ScreenProfile are already
			// set if the host builds this screen's windows during that call.
			BindContext(layout);
			// The result is exactly what the host's A call returns for mwin and this screen;
			// nothing else here affects it.
			return layout.A(mwin, this);
		}

		/// <summary>
		/// Empty override: data delivered to the screen is ignored.
		/// </summary>
		override public void OnData(object param)
		{

		}

		/// <summary>
		/// Empty override: nothing is redrawn here beyond what the widgets handle themselves.
		/// </summary>
		public override void OnRedraw()
		{

		}

		/// <summary>
		/// Empty override: input events are not handled at screen level.
		/// </summary>
		public override void OnEvent(InputEvent message)
		{

		}

		/// <summary>
		/// Every widget and snapshot gets the same answer, so no command is ever reported as
		/// handled by this screen.
		/// </summary>
		public override bool OnCommand(Button widget, Button.ButtonSnapshot tch)
		{
			// Returning false for every widget keeps this override side-effect free; any button
			// logic has to live elsewhere.
			return false;
		}

		/// <summary>
		/// Entry point for building the screen once a window manager is available. It succeeds only
		/// when BuildDecksStage returns a collection. Because BuildDecksStage does not check the
		/// Create method's result, a window that failed to add still counts as success here.
		/// </summary>
		public override bool OnHostReady(WindowManager mwin)
		{
			// Fails before N() is called, so a null manager never reaches BuildDecksStage.
			if(mwin == null)
			{
				Log2.LogStep("No mwin");
				return false;
			}

			// The desktop from N() may be null. BuildDecksStage calls N() again in that case and
			// fails only if the second lookup also yields null.
			PopupCollectionManager desk = mwin.N();

			// A null result covers all three failures inside BuildDecksStage: no manager, no
			// desktop, or no "Decks" collection. DecksStage is null in each of those cases.
			if(BuildDecksStage(mwin, desk) == null)
				return false;

			return true;
		}

		#region Layout Recommendations

		/// <summary>
		/// Creates the "Decks" collection on desk, or on the manager's N() desktop when desk is
		/// null, and builds the window for the manager's reported layout. It returns the collection
		/// and stores it in DecksStage; on any early exit it returns null and DecksStage stays
		/// null.
		/// </summary>
		public WindowWorkspace BuildDecksStage(WindowManager mwin, PopupCollectionManager desk)
		{
			// Cleared first so that a failed build never leaves a collection from an earlier call
			// in DecksStage.
			DecksStage = null;

			if(mwin == null)
			{
				Log2.LogStep("No mwin");
				return null;
			}

			//Add to desktop if given
			if(desk == null)
			{
				// Fallback lookup, used only when the caller passed a null desk. OnHostReady
				// passes N() itself, so this runs only if that first lookup returned null.
				desk = mwin.N();

				// With no desktop there is nowhere to add the collection, so the build stops here.
				if(desk == null)
				{
					Log2.LogStep("Could not get default desktop");
					return null;
				}
			}

			// The collection name "Decks" is fixed. Calling this method twice asks the same desk
			// for a second collection of that name, and what AddCollection does with a duplicate
			// is up to the desk.
			WindowWorkspace coll = desk.AddCollection("Decks");

			if(coll != null)
			{
				bool added = false;

				// The collection receives the manager's layout value before any window exists.
				// Each Create method then calls SetLayout again with its own fixed value, which
				// matters only in the fallback case below.
				coll.SetLayout(mwin.b());

				// The checks are separate if statements rather than else-if, and mwin.b() is
				// evaluated again for each one. The added flag records whether any of them
				// matched.
				if(mwin.b() == DisplayProfile.Layout.Desktop)
				{
					CreateDesktopWindow(coll);
					added = true;

				}
				if(mwin.b() == DisplayProfile.Layout.PhonePortrait)
				{
					CreatePhonePortraitWindow(coll);
					added = true;
				}
				if(mwin.b() == DisplayProfile.Layout.PhoneLandscape)
				{
					CreatePhoneLandscapeWindow(coll);
					added = true;
				}
				if(mwin.b() == DisplayProfile.Layout.TabletPortrait)
				{
					CreateTabletPortraitWindow(coll);
					added = true;
				}
				if(mwin.b() == DisplayProfile.Layout.TabletLandscape)
				{
					CreateTabletLandscapeWindow(coll);
					added = true;
				}

				//Some new size
				if(!added && mwin.b() == DisplayProfile.Layout.TabletPortrait)
				{
					CreatePhonePortraitWindow(coll);
					added = true;
				}
				if(!added && mwin.b() == DisplayProfile.Layout.TabletLandscape)
				{
					CreatePhoneLandscapeWindow(coll);
					added = true;
				}

				//Defaults
				if(!added)
				{
					// Any layout value other than the five named ones, such as a newly added enum
					// member, gets the desktop window. CreateDesktopWindow then replaces the
					// collection's layout with Desktop, overriding the value set from mwin.b()
					// above.
					CreateDesktopWindow(coll);
					added = true;
				}
			}
			else
			{
				Log2.LogStep("Could not create collection 'Decks'");
				return null;
			}

			// DecksStage is set only on this path. The collection is stored even if the Create
			// method returned null because AddWindow failed.
			DecksStage = coll;
			return coll;
		}

		/// <summary>
		/// Re-adds widgets to an existing window for the given layout, without creating a window or
		/// collection. It returns true whenever win is non-null, because one branch always sets
		/// added; whether the widgets were actually created is reported only by the Add method's
		/// own log line.
		/// </summary>
		public bool ApplyLayout(DisplayProfile.Layout layout, Window win)
		{
			// A null window is rejected before any Add method runs, so the widget fields are left
			// untouched in this case. Each Add method would otherwise reset its fields before
			// doing its own null check.
			if(win == null)
			{
				Log2.LogNoteF(null);
				return false;
			}

			// Tracks whether one of the five named layouts matched, so the default branch below
			// runs only for other values.
			bool added = false;

			// The Add method's bool result is discarded here and in every branch below.
			if(layout == DisplayProfile.Layout.Desktop)
			{
				AddDesktopButtons(win);
				added = true;

			}
			if(layout == DisplayProfile.Layout.PhonePortrait)
			{
				AddPhonePortraitButtons(win);
				added = true;
			}
			if(layout == DisplayProfile.Layout.PhoneLandscape)
			{
				AddPhoneLandscapeButtons(win);
				added = true;
			}
			if(layout == DisplayProfile.Layout.TabletPortrait)
			{
				AddTabletPortraitButtons(win);
				added = true;
			}
			if(layout == DisplayProfile.Layout.TabletLandscape)
			{
				AddTabletLandscapeButtons(win);
				added = true;
			}

			//Some new size
			if(!added && layout == DisplayProfile.Layout.TabletPortrait)
			{
				AddPhonePortraitButtons(win);
				added = true;
			}
			if(!added && layout == DisplayProfile.Layout.TabletLandscape)
			{
				AddPhoneLandscapeButtons(win);
				added = true;
			}

			//Defaults
			if(!added)
			{
				AddDesktopButtons(win);
				added = true;
			}

			return added;
		}

		/// <summary>
		/// Adds "MainWin" to the collection with the desktop options, applies the window settings
		/// shared by all layouts, then creates the desktop widgets. It returns null only when
		/// AddWindow fails. A widget failure is logged and the window is still returned.
		/// </summary>
		public Window CreateDesktopWindow(WindowWorkspace collection)
		{
			// Cleared first so that a failed AddWindow leaves MainWindow null rather than holding
			// a previous layout's window.
			MainWindow = null;
			// The option sets differ between layouts only in BWo, BWp and BWT. In all five, BWo
			// plus BWp equals 480; here that is 30 + 450. Desktop and both tablet layouts use
			// "MWIN_TEXBUT_NONE" for BWT, and both phone layouts use "MWIN_TEXBUT_DEFAULT".
			Window.WindowOptions cParam = new Window.WindowOptions
				{ 
					BWn = Window.WindowAnchor2.Standard,
					BWO = 0, 
					BWo = 30,
					BWP = 640, 
					BWp = 450, 
					BWQ = Window.WindowAnchor.BWG,
					BWq = true, 
					BWR = false, 
					BWr = true, 
					BWs = "MWIN_TEXBUT_DEFAULT",
					BWv = "MWIN_TEXBUT_DEFAULT",
					BWw = null,
					BWT = "MWIN_TEXBUT_NONE",
					BWt = "Main",
					BWS = "Card Decks",
					BWV = "Back",
					BWW = null,
					BWX = "Options_DecksTitle",
					BWx = "Common_ButtonGoBack",
					BWY = null
				};

			// Overrides the layout BuildDecksStage set from mwin.b(). That is how an unrecognised
			// layout value ends up recorded as Desktop.
			collection.SetLayout(DisplayProfile.Layout.Desktop);

			// Every Create method uses the name "MainWin". Only one of them runs per
			// BuildDecksStage call, so the collection gets a single window of that name.
			MainWindow = collection.AddWindow("MainWin", cParam);

			// Nothing else is added when the window is missing, and the widget fields keep their
			// previous values.
			if(MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}

			//Alpha it
			MainWindow.A(1f, 1f, 1f, 0.8f);

			// These three calls use the same arguments in all five Create methods; only the Add
			// method and the two bools passed further down differ.
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0, 0);

			// The result of the Add method is only logged. A partly built window is still
			// returned, and the fields that failed are null.
			if(!AddDesktopButtons(MainWindow))//Add widgets
				Log2.LogStep("Could not add buttons to window");

			// ScreenProfile is read here without a null check, so BindContext must have found a
			// window with a profile before any Create method runs. Desktop passes (true, true);
			// the other four Create methods pass (true, false).
			if(ScreenProfile.ScreenMetrics.IsDesktop)
				MainWindow.A(true, true);

			// Passed last, after every widget exists, and in the same position in all five Create
			// methods.
			MainWindow.A(this);
			return MainWindow;
		}

		/// <summary>
		/// Creates the desktop widget set: a background, the deck button, a column of action
		/// buttons, a 5-by-4 slot grid, a settings row at y 360 and a single row of 32 small card
		/// buttons with 10 "+" buttons beneath. Every widget is attempted even after a failure, and
		/// a single log line plus false reports that at least one was missing.
		/// </summary>
		public bool AddDesktopButtons(Window win)
		{
			// Window background
			BackgroundPanel = null;
			// Set
			SetButton = null;
			// Deck image buttons
			DeckButton = null;
			LoadButton = null;
			NewButton = null;
			EditButton = null;
			DeleteButton = null;
			CardsBackground = null;
			DeckSlot1 = null;
			DeckSlot2 = null;
			DeckSlot3 = null;
			DeckSlot4 = null;
			DeckSlot5 = null;
			DeckSlot6 = null;
			DeckSlot7 = null;
			DeckSlot8 = null;
			DeckSlot9 = null;
			DeckSlot10 = null;
			DeckSlot11 = null;
			DeckSlot12 = null;
			DeckSlot13 = null;
			DeckSlot14 = null;
			DeckSlot15 = null;
			DeckSlot16 = null;
			DeckSlot17 = null;
			DeckSlot18 = null;
			DeckSlot19 = null;
			DeckSlot20 = null;
			PrintButton = null;
			UploadButton = null;
			UnlockButton = null;
			FourColsLockLabel = null;
			FourColsLockButton = null;
			FourColsLockInfoButton = null;
			TexQualLabel = null;
			TexQualButton = null;
			TexQualInfoButton = null;
			// Other settings
			BackButtonBackground = null;
			MoreButton = null;
			CardSelectorBackground = null;
			Card1Button = null;
			Card2Button = null;
			Card3Button = null;
			Card4Button = null;
			Card5Button = null;
			Card6Button = null;
			Card7Button = null;
			Card8Button = null;
			Card9Button = null;
			Card10Button = null;
			Card11Button = null;
			Card12Button = null;
			Card13Button = null;
			Card14Button = null;
			Card15Button = null;
			Card16Button = null;
			Card17Button = null;
			Card18Button = null;
			Card19Button = null;
			Card20Button = null;
			Card21Button = null;
			Card22Button = null;
			Card23Button = null;
			Card24Button = null;
			Card25Button = null;
			Card26Button = null;
			Card27Button = null;
			Card28Button = null;
			Card29Button = null;
			Card30Button = null;
			Card31Button = null;
			Card32Button = null;
			Card23EditButton = null;
			Card24EditButton = null;
			Card25EditButton = null;
			Card26EditButton = null;
			Card27EditButton = null;
			Card28EditButton = null;
			Card29EditButton = null;
			Card30EditButton = null;
			Card31EditButton = null;
			Card32EditButton = null;

			// The reset runs before this check, so a null window leaves every desktop field null.
			// CardsBackground2 and CardCustomButton are not part of the reset.
			if(win == null)
			{
				Log2.LogStep("No window");
				return false;
			}

			// Starts true and is only ever cleared. Each null result below flips it to false
			// without stopping the build, so the remaining widgets are still created.
			bool added = true;

			//Background
			BackgroundPanel = win.Bm().A("Bg", 
				Button.ButtonKind.Space,
				"Back1",
				"", 
				20, 
				10, 
				600, 
				380);
			// Every widget below follows the same pattern: configure only when A returned a
			// widget, otherwise mark the build as failed. The configuration calls run in the order
			// a, B, b, A, with C and E added only on some buttons.
			if(BackgroundPanel != null)
			{
				BackgroundPanel.a("Main");
				BackgroundPanel.B(1f, 1f, 1f, 0.7f);
				BackgroundPanel.b(1.1f, 1.2f);
				BackgroundPanel.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck Set
			SetButton = win.Bm().A("Set",
				Button.ButtonKind.Star,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				30, 
				20, 
				580, 
				27);
			if(SetButton != null)
			{
				SetButton.a("Main");
				SetButton.B(1f, 1f, 1f, 0.7f);
				SetButton.b(1.1f, 1.2f);//Substitute
				SetButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck card image buttons
			DeckButton = win.Bm().A("Deck",
				Button.ButtonKind.Slash,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				35,
				65,
				200,
				275);
			if(DeckButton != null)
			{
				DeckButton.a("Main");
				DeckButton.B(1f, 1f, 1f, 0.7f);
				DeckButton.b(1.1f, 1.2f);//Substitute
				DeckButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck img load
			LoadButton = win.Bm().A("Load",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Load", 
				540, 
				215, 
				70, 
				20);
			if(LoadButton != null)
			{
				LoadButton.E(true);
				LoadButton.a("Main");
				LoadButton.B(1f, 1f, 1f, 0.7f);
				LoadButton.b(0.9f, 0.9f);
				LoadButton.A(TextRenderer.HorizontalAlign.Centre);
				LoadButton.C("Common_Load");
			}
			else
				added = false;

			//Deck img new
			NewButton = win.Bm().A("New",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Create", 
				540, 
				65, 
				70, 
				22);
			if(NewButton != null)
			{
				NewButton.a("Main");
				NewButton.B(1f, 1f, 1f, 0.7f);
				NewButton.b(0.9f, 0.9f);
				NewButton.A(TextRenderer.HorizontalAlign.Centre);
				NewButton.C("Common_Create");
			}
			else
				added = false;

			//Deck img edit
			EditButton = win.Bm().A("Edit",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Edit", 
				540, 
				95, 
				70, 
				22);
			if(EditButton != null)
			{
				EditButton.a("Main");
				EditButton.B(1f, 1f, 1f, 0.7f);
				EditButton.b(0.9f, 0.9f);
				EditButton.A(TextRenderer.HorizontalAlign.Centre);
				EditButton.C("Decks_Edit");
			}
			else
				added = false;

			//Deck img del
			DeleteButton = win.Bm().A("Delete",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Delete", 
				540, 
				125, 
				70, 
				22);
			if(DeleteButton != null)
			{
				DeleteButton.a("Main");
				DeleteButton.B(1f, 1f, 1f, 0.7f);
				DeleteButton.b(0.9f, 0.9f);
				DeleteButton.A(TextRenderer.HorizontalAlign.Centre);
				DeleteButton.C("Decks_Delete");
			}
			else
				added = false;

			//Deck Cards
			CardsBackground = win.Bm().A("CardsBg",
				Button.ButtonKind.Space,
				"Back4",
				"", 
				250, 
				60, 
				280, 
				285);
			if(CardsBackground != null)
			{
				CardsBackground.a("Main");
				CardsBackground.B(1f, 1f, 1f, 0.7f);
				CardsBackground.b(1.1f, 1.2f);
				CardsBackground.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			// cardX advances by cardW + 5 = 55 per column and resets to 255 at each new row, while
			// cardY advances by cardH + 5 = 70. The columns are therefore 255, 310, 365, 420 and
			// 475, and the rows 65, 135, 205 and 275.
			float cardX = 255, cardY = 65, cardW = 50, cardH = 65;
			//Card 1
			DeckSlot1 = win.Bm().A("DeckCard1",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot1 != null)
			{
				DeckSlot1.a("Main");
				DeckSlot1.B(1f, 1f, 1f, 0.8f);
				DeckSlot1.b(1f, 1f);
				DeckSlot1.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 2
			DeckSlot2 = win.Bm().A("DeckCard2",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot2 != null)
			{
				DeckSlot2.a("Main");
				DeckSlot2.B(1f, 1f, 1f, 0.8f);
				DeckSlot2.b(1f, 1f);
				DeckSlot2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 3
			DeckSlot3 = win.Bm().A("DeckCard3",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot3 != null)
			{
				DeckSlot3.a("Main");
				DeckSlot3.B(1f, 1f, 1f, 0.8f);
				DeckSlot3.b(1f, 1f);
				DeckSlot3.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 4
			DeckSlot4 = win.Bm().A("DeckCard4",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot4 != null)
			{
				DeckSlot4.a("Main");
				DeckSlot4.B(1f, 1f, 1f, 0.8f);
				DeckSlot4.b(1f, 1f);
				DeckSlot4.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 5
			DeckSlot5 = win.Bm().A("DeckCard5",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"",
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot5 != null)
			{
				DeckSlot5.a("Main");
				DeckSlot5.B(1f, 1f, 1f, 0.8f);
				DeckSlot5.b(1f, 1f);
				DeckSlot5.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 6
			DeckSlot6 = win.Bm().A("DeckCard6",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 255, 
				cardY += cardH + 5, 
				cardW, 
				cardH);
			if(DeckSlot6 != null)
			{
				DeckSlot6.a("Main");
				DeckSlot6.B(1f, 1f, 1f, 0.8f);
				DeckSlot6.b(1f, 1f);
				DeckSlot6.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 7
			DeckSlot7 = win.Bm().A("DeckCard7",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot7 != null)
			{
				DeckSlot7.a("Main");
				DeckSlot7.B(1f, 1f, 1f, 0.8f);
				DeckSlot7.b(1f, 1f);
				DeckSlot7.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 8
			DeckSlot8 = win.Bm().A("DeckCard8",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot8 != null)
			{
				DeckSlot8.a("Main");
				DeckSlot8.B(1f, 1f, 1f, 0.8f);
				DeckSlot8.b(1f, 1f);
				DeckSlot8.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 9
			DeckSlot9 = win.Bm().A("DeckCard9",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot9 != null)
			{
				DeckSlot9.a("Main");
				DeckSlot9.B(1f, 1f, 1f, 0.8f);
				DeckSlot9.b(1f, 1f);
				DeckSlot9.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 10
			DeckSlot10 = win.Bm().A("DeckCard10",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot10 != null)
			{
				DeckSlot10.a("Main");
				DeckSlot10.B(1f, 1f, 1f, 0.8f);
				DeckSlot10.b(1f, 1f);
				DeckSlot10.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 11
			DeckSlot11 = win.Bm().A("DeckCard11",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 255, 
				cardY += cardH + 5, 
				cardW, 
				cardH);
			if(DeckSlot11 != null)
			{
				DeckSlot11.a("Main");
				DeckSlot11.B(1f, 1f, 1f, 0.8f);
				DeckSlot11.b(1f, 1f);
				DeckSlot11.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 12
			DeckSlot12 = win.Bm().A("DeckCard12",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot12 != null)
			{
				DeckSlot12.a("Main");
				DeckSlot12.B(1f, 1f, 1f, 0.8f);
				DeckSlot12.b(1f, 1f);
				DeckSlot12.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 13
			DeckSlot13 = win.Bm().A("DeckCard13",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot13 != null)
			{
				DeckSlot13.a("Main");
				DeckSlot13.B(1f, 1f, 1f, 0.8f);
				DeckSlot13.b(1f, 1f);
				DeckSlot13.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 14
			DeckSlot14 = win.Bm().A("DeckCard14",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot14 != null)
			{
				DeckSlot14.a("Main");
				DeckSlot14.B(1f, 1f, 1f, 0.8f);
				DeckSlot14.b(1f, 1f);
				DeckSlot14.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 15
			DeckSlot15 = win.Bm().A("DeckCard15",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot15 != null)
			{
				DeckSlot15.a("Main");
				DeckSlot15.B(1f, 1f, 1f, 0.8f);
				DeckSlot15.b(1f, 1f);
				DeckSlot15.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 16
			DeckSlot16 = win.Bm().A("DeckCard16",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 255, 
				cardY += cardH + 5, 
				cardW, 
				cardH);
			if(DeckSlot16 != null)
			{
				DeckSlot16.a("Main");
				DeckSlot16.B(1f, 1f, 1f, 0.8f);
				DeckSlot16.b(1f, 1f);
				DeckSlot16.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 17
			DeckSlot17 = win.Bm().A("DeckCard17",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot17 != null)
			{
				DeckSlot17.a("Main");
				DeckSlot17.B(1f, 1f, 1f, 0.8f);
				DeckSlot17.b(1f, 1f);
				DeckSlot17.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 18
			DeckSlot18 = win.Bm().A("DeckCard18",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot18 != null)
			{
				DeckSlot18.a("Main");
				DeckSlot18.B(1f, 1f, 1f, 0.8f);
				DeckSlot18.b(1f, 1f);
				DeckSlot18.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 19
			DeckSlot19 = win.Bm().A("DeckCard19",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot19 != null)
			{
				DeckSlot19.a("Main");
				DeckSlot19.B(1f, 1f, 1f, 0.8f);
				DeckSlot19.b(1f, 1f);
				DeckSlot19.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 20
			DeckSlot20 = win.Bm().A("DeckCard20",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += cardW + 5, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot20 != null)
			{
				DeckSlot20.a("Main");
				DeckSlot20.B(1f, 1f, 1f, 0.8f);
				DeckSlot20.b(1f, 1f);
				DeckSlot20.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck print
			PrintButton = win.Bm().A("Print",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Print", 
				540, 
				155, 
				70, 
				22);
			if(PrintButton != null)
			{
				PrintButton.a("Main");
				PrintButton.B(1f, 1f, 1f, 0.7f);
				PrintButton.b(0.9f, 0.9f);
				PrintButton.A(TextRenderer.HorizontalAlign.Centre);
				PrintButton.C("Decks_Print");
			}
			else
				added = false;


			//Deck upload
			UploadButton = win.Bm().A("Upload",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Upload", 
				540, 
				185, 
				70, 
				22);
			if(UploadButton != null)
			{
				UploadButton.a("Main");
				UploadButton.B(1f, 1f, 1f, 0.7f);
				UploadButton.b(0.9f, 0.9f);
				UploadButton.A(TextRenderer.HorizontalAlign.Centre);
				UploadButton.C("Decks_Upload");
			}
			else
				added = false;

			//Unlock
			UnlockButton = win.Bm().A("Unlock",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Unlock", 
				35, 
				360, 
				65, 
				20);
			if(UnlockButton != null)
			{
				UnlockButton.E(true);
				UnlockButton.a("Main");
				UnlockButton.B(1f, 1f, 1f, 0.7f);
				UnlockButton.b(0.9f, 0.9f);
				UnlockButton.A(TextRenderer.HorizontalAlign.Centre);
				UnlockButton.C("Decks_Unlock");
			}
			else
				added = false;

			//Lock 4colours
			FourColsLockLabel = win.Bm().A("FourColsLockText",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_NONE",
				"4 Colour Decks", 
				110, 
				360, 
				110, 
				21);
			if(FourColsLockLabel != null)
			{
				FourColsLockLabel.a("Main");
				FourColsLockLabel.B(1f, 1f, 1f, 0.7f);
				FourColsLockLabel.b(0.9f, 0.9f);
				FourColsLockLabel.A(TextRenderer.HorizontalAlign.Right);
				FourColsLockLabel.C("Decks_Lock4ColsText");
			}
			else
				added = false;
			// Starts with the text "Unset", like the deck button; nothing here sets its real
			// value.
			FourColsLockButton = win.Bm().A("FourColsLock",
				Button.ButtonKind.Star,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				225, 
				360, 
				65, 
				21);
			if(FourColsLockButton != null)
			{
				FourColsLockButton.a("Main");
				FourColsLockButton.B(1f, 1f, 1f, 0.7f);
				FourColsLockButton.b(0.9f, 0.9f);
				FourColsLockButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Uses the same 0.8f and (1f, 1f) arguments as the slot widgets, unlike the 0.7f and
			// (0.9f, 0.9f) used by the rest of the row.
			FourColsLockInfoButton = win.Bm().A("FourColsLockInfo",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"?", 
				295, 
				360, 
				20, 
				21);
			if(FourColsLockInfoButton != null)
			{
				FourColsLockInfoButton.a("Main");
				FourColsLockInfoButton.B(1f, 1f, 1f, 0.8f);
				FourColsLockInfoButton.b(1f, 1f);
				FourColsLockInfoButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck texture quality
			TexQualLabel = win.Bm().A("TexQualText",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_NONE",
				"Deck Texture Quality", 
				325, 
				360, 
				145, 
				21);
			if(TexQualLabel != null)
			{
				TexQualLabel.a("Main");
				TexQualLabel.B(1f, 1f, 1f, 0.7f);
				TexQualLabel.b(0.9f, 0.9f);
				TexQualLabel.A(TextRenderer.HorizontalAlign.Right);
				TexQualLabel.C("Decks_TexQualText");
			}
			else
				added = false;
			// Fills 475–585, leaving room for the "?" button at 590.
			TexQualButton = win.Bm().A("TexQual",
				Button.ButtonKind.Dash,
				"MWIN_TEXBUT_DEFAULT",
				"Row 1", 
				475, 
				360, 
				110, 
				21);
			if(TexQualButton != null)
			{
				TexQualButton.a("Main");
				TexQualButton.B(1f, 1f, 1f, 0.7f);
				TexQualButton.b(0.9f, 0.9f);
				TexQualButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Last item in the settings row, ending at 610.
			TexQualInfoButton = win.Bm().A("TexQualInfo",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"?", 
				590, 
				360, 
				20, 
				21);
			if(TexQualInfoButton != null)
			{
				TexQualInfoButton.a("Main");
				TexQualInfoButton.B(1f, 1f, 1f, 0.7f);
				TexQualInfoButton.b(0.9f, 0.9f);
				TexQualInfoButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Selected card back image
			BackButtonBackground = win.Bm().A("BackBg",
				Button.ButtonKind.Space,
				"Back1",
				"", 
				25, 
				395, 
				39.78f, 
				45.4f);
			if(BackButtonBackground != null)
			{
				BackButtonBackground.a("Main");
				BackButtonBackground.B(1f, 1f, 1f, 0.7f);
				BackButtonBackground.b(1.1f, 1.2f);
				BackButtonBackground.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card back img....
			MoreButton = win.Bm().A("More",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"More...", 
				95, 
				425, 
				75, 
				20);
			if(MoreButton != null)
			{
				MoreButton.E(true);
				MoreButton.a("Main");
				MoreButton.B(1f, 1f, 1f, 0.8f);
				MoreButton.b(1f, 1f);
				MoreButton.A(TextRenderer.HorizontalAlign.Centre);
				MoreButton.C("Decks_More");
			}
			else
				added = false;

			//Card selector (small image)
			CardSelectorBackground = win.Bm().A("CardSel",
				Button.ButtonKind.Space,
				"StdOutline",
				"", 
				62.92f, 
				425, 
				20.50f, 
				20);
			if(CardSelectorBackground != null)
			{
				CardSelectorBackground.a("Main");
				CardSelectorBackground.B(1f, 1f, 1f, 0.7f);
				CardSelectorBackground.b(1.1f, 1.2f);
				CardSelectorBackground.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card back choices
			cardX = 23.87f; cardY = 405; cardW = 15; cardH = 17;
			Card1Button = win.Bm().A("Card1",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(Card1Button != null)
			{
				Card1Button.a("Main");
				Card1Button.B(1f, 1f, 1f, 0.7f);
				Card1Button.b(1.1f, 1.2f);
				Card1Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// 42.5 is 23.87 + 18.63. The later literals step by 18.62 or 18.63 to keep the row
			// even.
			Card2Button = win.Bm().A("Card2",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"",
				42.5f, 
				cardY, 
				cardW, 
				cardH);
			if(Card2Button != null)
			{
				Card2Button.a("Main");
				Card2Button.B(1f, 1f, 1f, 0.7f);
				Card2Button.b(1.1f, 1.2f);
				Card2Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card3Button = win.Bm().A("Card3",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				61.12f, 
				cardY, 
				cardW, 
				cardH);
			if(Card3Button != null)
			{
				Card3Button.a("Main");
				Card3Button.B(1f, 1f, 1f, 0.7f);
				Card3Button.b(1.1f, 1.2f);
				Card3Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card4Button = win.Bm().A("Card4",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				79.74f, 
				cardY, 
				cardW, 
				cardH);
			if(Card4Button != null)
			{
				Card4Button.a("Main");
				Card4Button.B(1f, 1f, 1f, 0.7f);
				Card4Button.b(1.1f, 1.2f);
				Card4Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card5Button = win.Bm().A("Card5",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				98.36f, 
				cardY, 
				cardW, 
				cardH);
			if(Card5Button != null)
			{
				Card5Button.a("Main");
				Card5Button.B(1f, 1f, 1f, 0.7f);
				Card5Button.b(1.1f, 1.2f);
				Card5Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card6Button = win.Bm().A("Card6",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				116.98f, 
				cardY, 
				cardW, 
				cardH);
			if(Card6Button != null)
			{
				Card6Button.a("Main");
				Card6Button.B(1f, 1f, 1f, 0.7f);
				Card6Button.b(1.1f, 1.2f);
				Card6Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card7Button = win.Bm().A("Card7",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				135.6f, 
				cardY, 
				cardW, 
				cardH);
			if(Card7Button != null)
			{
				Card7Button.a("Main");
				Card7Button.B(1f, 1f, 1f, 0.7f);
				Card7Button.b(1.1f, 1.2f);
				Card7Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card8Button = win.Bm().A("Card8",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				154.22f, 
				cardY, 
				cardW, 
				cardH);
			if(Card8Button != null)
			{
				Card8Button.a("Main");
				Card8Button.B(1f, 1f, 1f, 0.7f);
				Card8Button.b(1.1f, 1.2f);
				Card8Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card9Button = win.Bm().A("Card9",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				172.84f, 
				cardY, 
				cardW, 
				cardH);
			if(Card9Button != null)
			{
				Card9Button.a("Main");
				Card9Button.B(1f, 1f, 1f, 0.7f);
				Card9Button.b(1.1f, 1.2f);
				Card9Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card10Button = win.Bm().A("Card10",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				191.46f, 
				cardY, 
				cardW, 
				cardH);
			if(Card10Button != null)
			{
				Card10Button.a("Main");
				Card10Button.B(1f, 1f, 1f, 0.7f);
				Card10Button.b(1.1f, 1.2f);
				Card10Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card11Button = win.Bm().A("Card11",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				210.08f, 
				cardY, 
				cardW, 
				cardH);
			if(Card11Button != null)
			{
				Card11Button.a("Main");
				Card11Button.B(1f, 1f, 1f, 0.7f);
				Card11Button.b(1.1f, 1.2f);
				Card11Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card12Button = win.Bm().A("Card12",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				228.71f, 
				cardY, 
				cardW, 
				cardH);
			if(Card12Button != null)
			{
				Card12Button.a("Main");
				Card12Button.B(1f, 1f, 1f, 0.7f);
				Card12Button.b(1.1f, 1.2f);
				Card12Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card13Button = win.Bm().A("Card13",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"",
				247.33f, 
				cardY, 
				cardW, 
				cardH);
			if(Card13Button != null)
			{
				Card13Button.a("Main");
				Card13Button.B(1f, 1f, 1f, 0.7f);
				Card13Button.b(1.1f, 1.2f);
				Card13Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card14Button = win.Bm().A("Card14",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				265.95f, 
				cardY, 
				cardW, 
				cardH);
			if(Card14Button != null)
			{
				Card14Button.a("Main");
				Card14Button.B(1f, 1f, 1f, 0.7f);
				Card14Button.b(1.1f, 1.2f);
				Card14Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card15Button = win.Bm().A("Card15",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				284.57f, 
				cardY, 
				cardW, 
				cardH);
			if(Card15Button != null)
			{
				Card15Button.a("Main");
				Card15Button.B(1f, 1f, 1f, 0.7f);
				Card15Button.b(1.1f, 1.2f);
				Card15Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card16Button = win.Bm().A("Card16",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				303.19f, 
				cardY, 
				cardW, 
				cardH);
			if(Card16Button != null)
			{
				Card16Button.a("Main");
				Card16Button.B(1f, 1f, 1f, 0.7f);
				Card16Button.b(1.1f, 1.2f);
				Card16Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card17Button = win.Bm().A("Card17",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				321.81f, 
				cardY, 
				cardW, 
				cardH);
			if(Card17Button != null)
			{
				Card17Button.a("Main");
				Card17Button.B(1f, 1f, 1f, 0.7f);
				Card17Button.b(1.1f, 1.2f);
				Card17Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card18Button = win.Bm().A("Card18",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				340.43f, 
				cardY, 
				cardW, 
				cardH);
			if(Card18Button != null)
			{
				Card18Button.a("Main");
				Card18Button.B(1f, 1f, 1f, 0.7f);
				Card18Button.b(1.1f, 1.2f);
				Card18Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card19Button = win.Bm().A("Card19",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				359.05f, 
				cardY, 
				cardW, 
				cardH);
			if(Card19Button != null)
			{
				Card19Button.a("Main");
				Card19Button.B(1f, 1f, 1f, 0.7f);
				Card19Button.b(1.1f, 1.2f);
				Card19Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card20Button = win.Bm().A("Card20",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				377.67f, 
				cardY, 
				cardW, 
				cardH);
			if(Card20Button != null)
			{
				Card20Button.a("Main");
				Card20Button.B(1f, 1f, 1f, 0.7f);
				Card20Button.b(1.1f, 1.2f);
				Card20Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Same spacing continues: 377.67 + 18.62 = 396.29 for Card21.
			Card21Button = win.Bm().A("Card21",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 396.29f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card21Button != null)
			{
				Card21Button.a("Main");
				Card21Button.B(1f, 1f, 1f, 0.7f);
				Card21Button.b(1.1f, 1.2f);
				Card21Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card22Button = win.Bm().A("Card22",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 414.92f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card22Button != null)
			{
				Card22Button.a("Main");
				Card22Button.B(1f, 1f, 1f, 0.7f);
				Card22Button.b(1.1f, 1.2f);
				Card22Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card23Button = win.Bm().A("Card23",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 433.54f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card23Button != null)
			{
				Card23Button.a("Main");
				Card23Button.B(1f, 1f, 1f, 0.7f);
				Card23Button.b(1.1f, 1.2f);
				Card23Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card24Button = win.Bm().A("Card24",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 452.16f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card24Button != null)
			{
				Card24Button.a("Main");
				Card24Button.B(1f, 1f, 1f, 0.7f);
				Card24Button.b(1.1f, 1.2f);
				Card24Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card25Button = win.Bm().A("Card25",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 470.78f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card25Button != null)
			{
				Card25Button.a("Main");
				Card25Button.B(1f, 1f, 1f, 0.7f);
				Card25Button.b(1.1f, 1.2f);
				Card25Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card26Button = win.Bm().A("Card26",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 489.4f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card26Button != null)
			{
				Card26Button.a("Main");
				Card26Button.B(1f, 1f, 1f, 0.7f);
				Card26Button.b(1.1f, 1.2f);
				Card26Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card27Button = win.Bm().A("Card27",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 508.02f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card27Button != null)
			{
				Card27Button.a("Main");
				Card27Button.B(1f, 1f, 1f, 0.7f);
				Card27Button.b(1.1f, 1.2f);
				Card27Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card28Button = win.Bm().A("Card28",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 526.64f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card28Button != null)
			{
				Card28Button.a("Main");
				Card28Button.B(1f, 1f, 1f, 0.7f);
				Card28Button.b(1.1f, 1.2f);
				Card28Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card29Button = win.Bm().A("Card29",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 545.26f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card29Button != null)
			{
				Card29Button.a("Main");
				Card29Button.B(1f, 1f, 1f, 0.7f);
				Card29Button.b(1.1f, 1.2f);
				Card29Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card30Button = win.Bm().A("Card30",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 563.88f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card30Button != null)
			{
				Card30Button.a("Main");
				Card30Button.B(1f, 1f, 1f, 0.7f);
				Card30Button.b(1.1f, 1.2f);
				Card30Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card31Button = win.Bm().A("Card31",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 582.5f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card31Button != null)
			{
				Card31Button.a("Main");
				Card31Button.B(1f, 1f, 1f, 0.7f);
				Card31Button.b(1.1f, 1.2f);
				Card31Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Card32 at 601.13 plus cardW 15 ends at 616.13, the right end of the 32-button row.
			Card32Button = win.Bm().A("Card32",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "", 
				 601.13f, 
				 cardY, 
				 cardW, 
				 cardH);
			if(Card32Button != null)
			{
				Card32Button.a("Main");
				Card32Button.B(1f, 1f, 1f, 0.7f);
				Card32Button.b(1.1f, 1.2f);
				Card32Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Add buttons for accesibility
			Card23EditButton = win.Bm().A("Card23Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 268.33f, 
				 420, 
				 14, 
				 16);
			if(Card23EditButton != null)
			{
				Card23EditButton.a("Main");
				Card23EditButton.B(1f, 1f, 1f, 0.8f);
				Card23EditButton.b(1f, 1f);
				Card23EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card24EditButton = win.Bm().A("Card24Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 298.11f, 
				 420, 
				 14, 
				 16);
			if(Card24EditButton != null)
			{
				Card24EditButton.a("Main");
				Card24EditButton.B(1f, 1f, 1f, 0.8f);
				Card24EditButton.b(1f, 1f);
				Card24EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card25EditButton = win.Bm().A("Card25Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 327.89f, 
				 420, 
				 14, 
				 16);
			if(Card25EditButton != null)
			{
				Card25EditButton.a("Main");
				Card25EditButton.B(1f, 1f, 1f, 0.8f);
				Card25EditButton.b(1f, 1f);
				Card25EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card26EditButton = win.Bm().A("Card26Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 357.67f, 
				 420, 
				 14, 
				 16);
			if(Card26EditButton != null)
			{
				Card26EditButton.a("Main");
				Card26EditButton.B(1f, 1f, 1f, 0.8f);
				Card26EditButton.b(1f, 1f);
				Card26EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card27EditButton = win.Bm().A("Card27Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 387.44f, 
				 420, 
				 14, 
				 16);
			if(Card27EditButton != null)
			{
				Card27EditButton.a("Main");
				Card27EditButton.B(1f, 1f, 1f, 0.8f);
				Card27EditButton.b(1f, 1f);
				Card27EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card28EditButton = win.Bm().A("Card28Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 417.22f, 
				 420, 
				 14, 
				 16);
			if(Card28EditButton != null)
			{
				Card28EditButton.a("Main");
				Card28EditButton.B(1f, 1f, 1f, 0.8f);
				Card28EditButton.b(1f, 1f);
				Card28EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Whole-number x 447 rather than a value continuing the 29.78 step.
			Card29EditButton = win.Bm().A("Card29Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 447, 
				 420, 
				 14, 
				 16);
			if(Card29EditButton != null)
			{
				Card29EditButton.a("Main");
				Card29EditButton.B(1f, 1f, 1f, 0.8f);
				Card29EditButton.b(1f, 1f);
				Card29EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card30EditButton = win.Bm().A("Card30Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 476.77f, 
				 420, 
				 14, 
				 16);
			if(Card30EditButton != null)
			{
				Card30EditButton.a("Main");
				Card30EditButton.B(1f, 1f, 1f, 0.8f);
				Card30EditButton.b(1f, 1f);
				Card30EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card31EditButton = win.Bm().A("Card31Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 505, 
				 420, 
				 14, 
				 16);
			if(Card31EditButton != null)
			{
				Card31EditButton.a("Main");
				Card31EditButton.B(1f, 1f, 1f, 0.8f);
				Card31EditButton.b(1f, 1f);
				Card31EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card32EditButton = win.Bm().A("Card32Edit",
				 Button.ButtonKind.Word,
				 "MWIN_TEXBUT_DEFAULT",
				 "+", 
				 535, 
				 420, 
				 14, 
				 16);
			if(Card32EditButton != null)
			{
				Card32EditButton.a("Main");
				Card32EditButton.B(1f, 1f, 1f, 0.8f);
				Card32EditButton.b(1f, 1f);
				Card32EditButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			// One log line covers any number of missing widgets. The caller learns only that at
			// least one failed, and the individual fields show which.
			if(!added)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// Layout Recommendations
		public Window CreatePhonePortraitWindow(WindowWorkspace collection)
		{
			MainWindow = null;
			// BWo 50 and BWp 430 keep the shared sum of 480. BWT is "MWIN_TEXBUT_DEFAULT" here,
			// unlike desktop.
			Window.WindowOptions cParam = new Window.WindowOptions
				{ 
					BWn = Window.WindowAnchor2.Standard,
					BWO = 0, 
					BWo = 50,
					BWP = 640, 
					BWp = 430, 
					BWQ = Window.WindowAnchor.BWG,
					BWq = true, 
					BWR = false, 
					BWr = true, 
					BWs = "MWIN_TEXBUT_DEFAULT",
					BWv = "MWIN_TEXBUT_DEFAULT",
					BWw = null,
					BWT = "MWIN_TEXBUT_DEFAULT",
					BWt = "Main",
					BWS = "Card Decks",
					BWV = "Back",
					BWW = null,
					BWX = "Options_DecksTitle",
					BWx = "Common_ButtonGoBack",
					BWY = null
				};

			// Records PhonePortrait on the collection, matching the value BuildDecksStage already
			// set for this branch.
			collection.SetLayout(DisplayProfile.Layout.PhonePortrait);

			MainWindow = collection.AddWindow("MainWin", cParam);

			if(MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}

			//Alpha it
			MainWindow.A(1f, 1f, 1f, 0.8f);

			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0, 0);

			// A widget failure is only logged, as in every Create method.
			if(!AddPhonePortraitButtons(MainWindow))//Add widgets
				Log2.LogStep("Could not add buttons to window");

			// Non-desktop layouts pass (true, false), where desktop passes (true, true).
			if(ScreenProfile.ScreenMetrics.IsDesktop)
				MainWindow.A(true, false);

			MainWindow.A(this);
			return MainWindow;
		}

		/// <summary>
		/// Add widgets to window (layout might differ)
		/// </summary>
		/// <param name="win">Window to add to</param>
		/// <returns>True on Success</returns>
		public bool AddPhonePortraitButtons(Window win)
		{
			// Set
			DeckButton = null;
			// Deck image buttons
			CardsBackground = null;
			DeckSlot1 = null;
			DeckSlot2 = null;
			DeckSlot3 = null;
			DeckSlot4 = null;
			DeckSlot5 = null;
			DeckSlot6 = null;
			DeckSlot7 = null;
			DeckSlot8 = null;
			DeckSlot9 = null;
			DeckSlot10 = null;
			DeckSlot11 = null;
			DeckSlot12 = null;
			DeckSlot13 = null;
			DeckSlot14 = null;
			DeckSlot15 = null;
			DeckSlot16 = null;
			DeckSlot17 = null;
			DeckSlot18 = null;
			DeckSlot19 = null;
			DeckSlot20 = null;
			FourColsLockButton = null;
			// Other settings
			FourColsLockLabel = null;
			FourColsLockInfoButton = null;
			CardsBackground2 = null;
			Card1Button = null;
			Card2Button = null;
			Card3Button = null;
			Card4Button = null;
			Card5Button = null;
			Card6Button = null;
			Card7Button = null;
			Card8Button = null;
			Card9Button = null;
			Card10Button = null;
			Card11Button = null;
			Card12Button = null;
			CardCustomButton = null;

			// Checked after the reset, so a null window leaves this method's fields null and does
			// not touch any other field.
			if(win == null)
			{
				Log2.LogStep("No window");
				return false;
			}

			bool added = true;

			//Deck Set
			DeckButton = win.Bm().A("Deck",
				Button.ButtonKind.Slash,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				30, 
				19, 
				295, 
				205);
			if(DeckButton != null)
			{
				DeckButton.a("Main");
				DeckButton.B(1f, 1f, 1f, 0.8f);
				DeckButton.b(1f, 1f);
				DeckButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck cards background
			CardsBackground = win.Bm().A("CardsBg",
				Button.ButtonKind.Space,
				"Black",
				"", 
				345.0f, 
				17, 
				285, 
				206);
			if(CardsBackground != null)
			{
				CardsBackground.a("Main");
				CardsBackground.B(1f, 1f, 1f, 0.8f);
				CardsBackground.b(1f, 1f);
				CardsBackground.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck card image buttons

			//Card 1-5
			float cardX = 353.79f, cardY = 23, cardW = 48, cardH = 45;
			//Card 1
			DeckSlot1 = win.Bm().A("DeckCard1",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot1 != null)
			{
				// In this layout every deck slot receives the E(true) call. The other four layouts
				// make no E call on the slots.
				DeckSlot1.E(true);
				DeckSlot1.a("Main");
				DeckSlot1.B(1f, 1f, 1f, 0.8f);
				DeckSlot1.b(1f, 1f);
				DeckSlot1.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 2
			DeckSlot2 = win.Bm().A("DeckCard2",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot2 != null)
			{
				DeckSlot2.E(true);
				DeckSlot2.a("Main");
				DeckSlot2.B(1f, 1f, 1f, 0.8f);
				DeckSlot2.b(1f, 1f);
				DeckSlot2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 3
			DeckSlot3 = win.Bm().A("DeckCard3",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot3 != null)
			{
				DeckSlot3.E(true);
				DeckSlot3.a("Main");
				DeckSlot3.B(1f, 1f, 1f, 0.8f);
				DeckSlot3.b(1f, 1f);
				DeckSlot3.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 4
			DeckSlot4 = win.Bm().A("DeckCard4",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot4 != null)
			{
				DeckSlot4.E(true);
				DeckSlot4.a("Main");
				DeckSlot4.B(1f, 1f, 1f, 0.8f);
				DeckSlot4.b(1f, 1f);
				DeckSlot4.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 5
			DeckSlot5 = win.Bm().A("DeckCard5",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"",
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot5 != null)
			{
				DeckSlot5.E(true);
				DeckSlot5.a("Main");
				DeckSlot5.B(1f, 1f, 1f, 0.8f);
				DeckSlot5.b(1f, 1f);
				DeckSlot5.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card 6-10
			//Card 6
			DeckSlot6 = win.Bm().A("DeckCard6",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 353.79f, 
				cardY += 50, 
				cardW, 
				cardH);
			if(DeckSlot6 != null)
			{
				DeckSlot6.E(true);
				DeckSlot6.a("Main");
				DeckSlot6.B(1f, 1f, 1f, 0.8f);
				DeckSlot6.b(1f, 1f);
				DeckSlot6.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 7
			DeckSlot7 = win.Bm().A("DeckCard7",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot7 != null)
			{
				DeckSlot7.E(true);
				DeckSlot7.a("Main");
				DeckSlot7.B(1f, 1f, 1f, 0.8f);
				DeckSlot7.b(1f, 1f);
				DeckSlot7.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 8
			DeckSlot8 = win.Bm().A("DeckCard8",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot8 != null)
			{
				DeckSlot8.E(true);
				DeckSlot8.a("Main");
				DeckSlot8.B(1f, 1f, 1f, 0.8f);
				DeckSlot8.b(1f, 1f);
				DeckSlot8.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 9
			DeckSlot9 = win.Bm().A("DeckCard9",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot9 != null)
			{
				DeckSlot9.E(true);
				DeckSlot9.a("Main");
				DeckSlot9.B(1f, 1f, 1f, 0.8f);
				DeckSlot9.b(1f, 1f);
				DeckSlot9.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 10
			DeckSlot10 = win.Bm().A("DeckCard10",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot10 != null)
			{
				DeckSlot10.E(true);
				DeckSlot10.a("Main");
				DeckSlot10.B(1f, 1f, 1f, 0.8f);
				DeckSlot10.b(1f, 1f);
				DeckSlot10.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 11
			DeckSlot11 = win.Bm().A("DeckCard11",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 353.79f, 
				cardY += 50, 
				cardW, 
				cardH);
			if(DeckSlot11 != null)
			{
				DeckSlot11.E(true);
				DeckSlot11.a("Main");
				DeckSlot11.B(1f, 1f, 1f, 0.8f);
				DeckSlot11.b(1f, 1f);
				DeckSlot11.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 12
			DeckSlot12 = win.Bm().A("DeckCard12",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot12 != null)
			{
				DeckSlot12.E(true);
				DeckSlot12.a("Main");
				DeckSlot12.B(1f, 1f, 1f, 0.8f);
				DeckSlot12.b(1f, 1f);
				DeckSlot12.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 13
			DeckSlot13 = win.Bm().A("DeckCard13",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot13 != null)
			{
				DeckSlot13.E(true);
				DeckSlot13.a("Main");
				DeckSlot13.B(1f, 1f, 1f, 0.8f);
				DeckSlot13.b(1f, 1f);
				DeckSlot13.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 14
			DeckSlot14 = win.Bm().A("DeckCard14",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot14 != null)
			{
				DeckSlot14.E(true);
				DeckSlot14.a("Main");
				DeckSlot14.B(1f, 1f, 1f, 0.8f);
				DeckSlot14.b(1f, 1f);
				DeckSlot14.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 15
			DeckSlot15 = win.Bm().A("DeckCard15",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot15 != null)
			{
				DeckSlot15.E(true);
				DeckSlot15.a("Main");
				DeckSlot15.B(1f, 1f, 1f, 0.8f);
				DeckSlot15.b(1f, 1f);
				DeckSlot15.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card 16
			DeckSlot16 = win.Bm().A("DeckCard16",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 354, 
				cardY += 50, 
				cardW, 
				cardH);
			if(DeckSlot16 != null)
			{
				DeckSlot16.E(true);
				DeckSlot16.a("Main");
				DeckSlot16.B(1f, 1f, 1f, 0.8f);
				DeckSlot16.b(1f, 1f);
				DeckSlot16.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 17
			DeckSlot17 = win.Bm().A("DeckCard17",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot17 != null)
			{
				DeckSlot17.E(true);
				DeckSlot17.a("Main");
				DeckSlot17.B(1f, 1f, 1f, 0.8f);
				DeckSlot17.b(1f, 1f);
				DeckSlot17.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 18
			DeckSlot18 = win.Bm().A("DeckCard18",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot18 != null)
			{
				DeckSlot18.E(true);
				DeckSlot18.a("Main");
				DeckSlot18.B(1f, 1f, 1f, 0.8f);
				DeckSlot18.b(1f, 1f);
				DeckSlot18.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 19
			DeckSlot19 = win.Bm().A("DeckCard19",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot19 != null)
			{
				DeckSlot19.E(true);
				DeckSlot19.a("Main");
				DeckSlot19.B(1f, 1f, 1f, 0.8f);
				DeckSlot19.b(1f, 1f);
				DeckSlot19.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 20
			DeckSlot20 = win.Bm().A("DeckCard20",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot20 != null)
			{
				DeckSlot20.E(true);
				DeckSlot20.a("Main");
				DeckSlot20.B(1f, 1f, 1f, 0.8f);
				DeckSlot20.b(1f, 1f);
				DeckSlot20.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Lock 4colours
			FourColsLockButton = win.Bm().A("FourColsLock",
				Button.ButtonKind.Star,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				170, 
				262, 
				300, 
				45);
			if(FourColsLockButton != null)
			{
				FourColsLockButton.E(true);
				FourColsLockButton.a("Main");
				FourColsLockButton.B(1f, 1f, 1f, 0.8f);
				FourColsLockButton.b(1f, 1f);
				FourColsLockButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Created after the toggle but placed above it, at y 238 with a height of 20 and
			// centre alignment.
			FourColsLockLabel = win.Bm().A("FourColsLockText",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_NONE",
				"Use 4 Colours when applicable", 
				80, 
				238, 
				480, 
				20);
			if(FourColsLockLabel != null)
			{
				FourColsLockLabel.a("Main");
				FourColsLockLabel.B(1f, 1f, 1f, 0.8f);
				FourColsLockLabel.b(1f, 1f);
				FourColsLockLabel.A(TextRenderer.HorizontalAlign.Centre);
				FourColsLockLabel.C("Decks_FourColsLockText");
			}
			else
				added = false;
			// 50 by 45 at x 485, matching the toggle's height of 45.
			FourColsLockInfoButton = win.Bm().A("FourColsLockInfo",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"?", 
				485, 
				262,
				50, 
				45);
			if(FourColsLockInfoButton != null)
			{
				FourColsLockInfoButton.E(true);
				FourColsLockInfoButton.a("Main");
				FourColsLockInfoButton.B(1f, 1f, 1f, 0.8f);
				FourColsLockInfoButton.b(1f, 1f);
				FourColsLockInfoButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck cards background 2
			CardsBackground2 = win.Bm().A("CardsBg2",
				Button.ButtonKind.Space,
				"Black",
				"", 
				15f, 
				315, 
				610, 
				110);
			if(CardsBackground2 != null)
			{
				CardsBackground2.a("Main");
				CardsBackground2.B(1f, 1f, 1f, 0.8f);
				CardsBackground2.b(1f, 1f);
				CardsBackground2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card back choices
			cardX = 30; cardY = 325; cardW = 50; cardH = 40;
			Card1Button = win.Bm().A("Card1",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(Card1Button != null)
			{
				Card1Button.a("Main");
				Card1Button.B(1f, 1f, 1f, 0.8f);
				Card1Button.b(1f, 1f);
				Card1Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// The first row steps by 74: 30, 104, 178, 252, 326, 400. Six 50-wide buttons end at
			// 450, leaving room for the custom button at 475.
			Card2Button = win.Bm().A("Card2",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"",
				cardX += 74, 
				cardY, 
				cardW, 
				cardH);
			if(Card2Button != null)
			{
				Card2Button.a("Main");
				Card2Button.B(1f, 1f, 1f, 0.8f);
				Card2Button.b(1f, 1f);
				Card2Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card3Button = win.Bm().A("Card3",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 74, 
				cardY, 
				cardW, 
				cardH);
			if(Card3Button != null)
			{
				Card3Button.a("Main");
				Card3Button.B(1f, 1f, 1f, 0.8f);
				Card3Button.b(1f, 1f);
				Card3Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card4Button = win.Bm().A("Card4",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 74, 
				cardY, 
				cardW, 
				cardH);
			if(Card4Button != null)
			{
				Card4Button.a("Main");
				Card4Button.B(1f, 1f, 1f, 0.8f);
				Card4Button.b(1f, 1f);
				Card4Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card5Button = win.Bm().A("Card5",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 74, 
				cardY, 
				cardW, 
				cardH);
			if(Card5Button != null)
			{
				Card5Button.a("Main");
				Card5Button.B(1f, 1f, 1f, 0.8f);
				Card5Button.b(1f, 1f);
				Card5Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card6Button = win.Bm().A("Card6",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 74, 
				cardY, 
				cardW, 
				cardH);
			if(Card6Button != null)
			{
				Card6Button.a("Main");
				Card6Button.B(1f, 1f, 1f, 0.8f);
				Card6Button.b(1f, 1f);
				Card6Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Second row: cardX returns to 30 and cardY becomes 375.
			Card7Button = win.Bm().A("Card7",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 30, 
				cardY += 50, 
				cardW, 
				cardH);
			if(Card7Button != null)
			{
				Card7Button.a("Main");
				Card7Button.B(1f, 1f, 1f, 0.8f);
				Card7Button.b(1f, 1f);
				Card7Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// The second-row steps are 75, 75, 70, 75, 75, giving 30, 105, 180, 250, 325 and 400,
			// so the row ends at 400 as the first one does.
			Card8Button = win.Bm().A("Card8",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 75, 
				cardY, 
				cardW, 
				cardH);
			if(Card8Button != null)
			{
				Card8Button.a("Main");
				Card8Button.B(1f, 1f, 1f, 0.8f);
				Card8Button.b(1f, 1f);
				Card8Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card9Button = win.Bm().A("Card9",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 75, 
				cardY, 
				cardW, 
				cardH);
			if(Card9Button != null)
			{
				Card9Button.a("Main");
				Card9Button.B(1f, 1f, 1f, 0.8f);
				Card9Button.b(1f, 1f);
				Card9Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card10Button = win.Bm().A("Card10",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 70, 
				cardY, 
				cardW, 
				cardH);
			if(Card10Button != null)
			{
				Card10Button.a("Main");
				Card10Button.B(1f, 1f, 1f, 0.8f);
				Card10Button.b(1f, 1f);
				Card10Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card11Button = win.Bm().A("Card11",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 75, 
				cardY, 
				cardW, 
				cardH);
			if(Card11Button != null)
			{
				Card11Button.a("Main");
				Card11Button.B(1f, 1f, 1f, 0.8f);
				Card11Button.b(1f, 1f);
				Card11Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card12Button = win.Bm().A("Card12",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 75, 
				cardY, 
				cardW, 
				cardH);
			if(Card12Button != null)
			{
				Card12Button.a("Main");
				Card12Button.B(1f, 1f, 1f, 0.8f);
				Card12Button.b(1f, 1f);
				Card12Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card custom
			CardCustomButton = win.Bm().A("CardCustom",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Use Photo", 
				475, 
				348, 
				140, 
				45);
			if(CardCustomButton != null)
			{
				CardCustomButton.E(true);
				CardCustomButton.a("Main");
				CardCustomButton.B(1f, 1f, 1f, 0.7f);
				CardCustomButton.b(0.75f, 0.9f);
				CardCustomButton.A(TextRenderer.HorizontalAlign.Centre);
				CardCustomButton.C("Decks_CardCustom");
			}
			else
				added = false;

			// Same reporting as the other Add methods: false plus one log line if any widget was
			// missing.
			if(!added)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// Layout recommendations
		public Window CreatePhoneLandscapeWindow(WindowWorkspace collection)
		{
			MainWindow = null;
			// BWo 55 and BWp 425, again summing to 480.
			Window.WindowOptions cParam = new Window.WindowOptions
				{ 
					BWn = Window.WindowAnchor2.Standard,
					BWO = 0, 
					BWo = 55,
					BWP = 640, 
					BWp = 425, 
					BWQ = Window.WindowAnchor.BWG,
					BWq = true, 
					BWR = false, 
					BWr = true, 
					BWs = "MWIN_TEXBUT_DEFAULT",
					BWv = "MWIN_TEXBUT_DEFAULT",
					BWw = null,
					BWT = "MWIN_TEXBUT_DEFAULT",
					BWt = "Main",
					BWS = "Card Decks",
					BWV = "Back",
					BWW = null,
					BWX = "Options_DecksTitle",
					BWx = "Common_ButtonGoBack",
					BWY = null
				};

			// The collection is tagged PhoneLandscape before the window is added.
			collection.SetLayout(DisplayProfile.Layout.PhoneLandscape);

			MainWindow = collection.AddWindow("MainWin", cParam);

			if(MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}

			//Alpha it
			MainWindow.A(1f, 1f, 1f, 0.8f);

			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0, 0);

			if(!AddPhoneLandscapeButtons(MainWindow))//Add widgets
				Log2.LogStep("Could not add buttons to window");

			// Passes (true, false), as every non-desktop layout does.
			if(ScreenProfile.ScreenMetrics.IsDesktop)
				MainWindow.A(true, false);

			MainWindow.A(this);
			return MainWindow;
		}

		/// <summary>
		/// Add widgets to window (layout might differ)
		/// </summary>
		/// <param name="win">Window to add to</param>
		/// <returns>True on Success</returns>
		public bool AddPhoneLandscapeButtons(Window win)
		{
			// Set
			DeckButton = null;
			// Deck image buttons
			CardsBackground = null;
			DeckSlot1 = null;
			DeckSlot2 = null;
			DeckSlot3 = null;
			DeckSlot4 = null;
			DeckSlot5 = null;
			DeckSlot6 = null;
			DeckSlot7 = null;
			DeckSlot8 = null;
			DeckSlot9 = null;
			DeckSlot10 = null;
			DeckSlot11 = null;
			DeckSlot12 = null;
			DeckSlot13 = null;
			DeckSlot14 = null;
			DeckSlot15 = null;
			DeckSlot16 = null;
			DeckSlot17 = null;
			DeckSlot18 = null;
			DeckSlot19 = null;
			DeckSlot20 = null;
			FourColsLockButton = null;
			// Lock 4colours
			FourColsLockLabel = null;
			FourColsLockInfoButton = null;
			CardsBackground2 = null;
			Card1Button = null;
			Card2Button = null;
			Card3Button = null;
			Card4Button = null;
			Card5Button = null;
			Card6Button = null;
			Card7Button = null;
			Card8Button = null;
			Card9Button = null;
			Card10Button = null;
			Card11Button = null;
			Card12Button = null;
			CardCustomButton = null;

			if(win == null)
			{
				Log2.LogStep("No window");
				return false;
			}

			bool added = true;

			//Deck Set
			DeckButton = win.Bm().A("Deck",
				Button.ButtonKind.Slash,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				24.65f, 
				16.4f, 
				230, 
				258.6f);
			if(DeckButton != null)
			{
				DeckButton.a("Main");
				DeckButton.B(1f, 1f, 1f, 0.8f);
				DeckButton.b(1f, 1f);
				DeckButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck cards background
			CardsBackground = win.Bm().A("CardsBg",
				Button.ButtonKind.Space,
				"Black",
				"", 
				264.95f, 
				16.4f, 
				350.4f, 
				230);
			if(CardsBackground != null)
			{
				CardsBackground.a("Main");
				CardsBackground.B(1f, 1f, 1f, 0.8f);
				CardsBackground.b(1f, 1f);
				CardsBackground.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck card image buttons

			//Card 1-7
			float cardX = 273.08f, cardY = 27.52f, cardW = 40, cardH = 63;
			//Card 1
			DeckSlot1 = win.Bm().A("DeckCard1",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot1 != null)
			{
				DeckSlot1.a("Main");
				DeckSlot1.B(1f, 1f, 1f, 0.8f);
				DeckSlot1.b(1f, 1f);
				DeckSlot1.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 2
			DeckSlot2 = win.Bm().A("DeckCard2",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				321.84f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot2 != null)
			{
				DeckSlot2.a("Main");
				DeckSlot2.B(1f, 1f, 1f, 0.8f);
				DeckSlot2.b(1f, 1f);
				DeckSlot2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 3
			DeckSlot3 = win.Bm().A("DeckCard3",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				370.6f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot3 != null)
			{
				DeckSlot3.a("Main");
				DeckSlot3.B(1f, 1f, 1f, 0.8f);
				DeckSlot3.b(1f, 1f);
				DeckSlot3.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 4
			DeckSlot4 = win.Bm().A("DeckCard4",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				419.37f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot4 != null)
			{
				DeckSlot4.a("Main");
				DeckSlot4.B(1f, 1f, 1f, 0.8f);
				DeckSlot4.b(1f, 1f);
				DeckSlot4.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 5
			DeckSlot5 = win.Bm().A("DeckCard5",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"",
				468.13f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot5 != null)
			{
				DeckSlot5.a("Main");
				DeckSlot5.B(1f, 1f, 1f, 0.8f);
				DeckSlot5.b(1f, 1f);
				DeckSlot5.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 6
			DeckSlot6 = win.Bm().A("DeckCard6",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				516.89f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot6 != null)
			{
				DeckSlot6.a("Main");
				DeckSlot6.B(1f, 1f, 1f, 0.8f);
				DeckSlot6.b(1f, 1f);
				DeckSlot6.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 7
			DeckSlot7 = win.Bm().A("DeckCard7",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				565.65f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot7 != null)
			{
				DeckSlot7.a("Main");
				DeckSlot7.B(1f, 1f, 1f, 0.8f);
				DeckSlot7.b(1f, 1f);
				DeckSlot7.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card 8-14
			//Card 8
			DeckSlot8 = win.Bm().A("DeckCard8",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY = 100.52f, 
				cardW, 
				cardH);
			if(DeckSlot8 != null)
			{
				DeckSlot8.a("Main");
				DeckSlot8.B(1f, 1f, 1f, 0.8f);
				DeckSlot8.b(1f, 1f);
				DeckSlot8.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 9
			DeckSlot9 = win.Bm().A("DeckCard9",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				321.84f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot9 != null)
			{
				DeckSlot9.a("Main");
				DeckSlot9.B(1f, 1f, 1f, 0.8f);
				DeckSlot9.b(1f, 1f);
				DeckSlot9.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 10
			DeckSlot10 = win.Bm().A("DeckCard10",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				370.6f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot10 != null)
			{
				DeckSlot10.a("Main");
				DeckSlot10.B(1f, 1f, 1f, 0.8f);
				DeckSlot10.b(1f, 1f);
				DeckSlot10.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 11
			DeckSlot11 = win.Bm().A("DeckCard11",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				419.37f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot11 != null)
			{
				DeckSlot11.a("Main");
				DeckSlot11.B(1f, 1f, 1f, 0.8f);
				DeckSlot11.b(1f, 1f);
				DeckSlot11.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 12
			DeckSlot12 = win.Bm().A("DeckCard12",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				468.13f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot12 != null)
			{
				DeckSlot12.a("Main");
				DeckSlot12.B(1f, 1f, 1f, 0.8f);
				DeckSlot12.b(1f, 1f);
				DeckSlot12.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 13
			DeckSlot13 = win.Bm().A("DeckCard13",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				516.89f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot13 != null)
			{
				DeckSlot13.a("Main");
				DeckSlot13.B(1f, 1f, 1f, 0.8f);
				DeckSlot13.b(1f, 1f);
				DeckSlot13.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 14
			DeckSlot14 = win.Bm().A("DeckCard14",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				565.65f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot14 != null)
			{
				DeckSlot14.a("Main");
				DeckSlot14.B(1f, 1f, 1f, 0.8f);
				DeckSlot14.b(1f, 1f);
				DeckSlot14.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card 15-20
			//Card 15
			DeckSlot15 = win.Bm().A("DeckCard15",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY = 174, 
				cardW, 
				cardH);
			if(DeckSlot15 != null)
			{
				DeckSlot15.a("Main");
				DeckSlot15.B(1f, 1f, 1f, 0.8f);
				DeckSlot15.b(1f, 1f);
				DeckSlot15.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 16
			DeckSlot16 = win.Bm().A("DeckCard16",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				321.84f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot16 != null)
			{
				DeckSlot16.a("Main");
				DeckSlot16.B(1f, 1f, 1f, 0.8f);
				DeckSlot16.b(1f, 1f);
				DeckSlot16.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 17
			DeckSlot17 = win.Bm().A("DeckCard17",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				370.6f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot17 != null)
			{
				DeckSlot17.a("Main");
				DeckSlot17.B(1f, 1f, 1f, 0.8f);
				DeckSlot17.b(1f, 1f);
				DeckSlot17.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 18
			DeckSlot18 = win.Bm().A("DeckCard18",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				419.37f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot18 != null)
			{
				DeckSlot18.a("Main");
				DeckSlot18.B(1f, 1f, 1f, 0.8f);
				DeckSlot18.b(1f, 1f);
				DeckSlot18.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 19
			DeckSlot19 = win.Bm().A("DeckCard19",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				468.13f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot19 != null)
			{
				DeckSlot19.a("Main");
				DeckSlot19.B(1f, 1f, 1f, 0.8f);
				DeckSlot19.b(1f, 1f);
				DeckSlot19.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 20
			DeckSlot20 = win.Bm().A("DeckCard20",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				516.89f, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot20 != null)
			{
				DeckSlot20.a("Main");
				DeckSlot20.B(1f, 1f, 1f, 0.8f);
				DeckSlot20.b(1f, 1f);
				DeckSlot20.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Lock 4colours
			FourColsLockButton = win.Bm().A("FourColsLock",
				Button.ButtonKind.Star,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				10, 
				360.28f, 
				189.87f, 
				50);
			if(FourColsLockButton != null)
			{
				FourColsLockButton.E(true);
				FourColsLockButton.a("Main");
				FourColsLockButton.B(1f, 1f, 1f, 0.8f);
				FourColsLockButton.b(1f, 1f);
				FourColsLockButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Created after the toggle but sits above it, ending at 323.05 + 34.79 = 357.84, just
			// before the toggle's y.
			FourColsLockLabel = win.Bm().A("FourColsLockText",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_NONE",
				"Use 4 Colours when applicable", 
				10.0f, 
				323.05f, 
				189.87f, 
				34.79f);
			if(FourColsLockLabel != null)
			{
				FourColsLockLabel.a("Main");
				FourColsLockLabel.B(1f, 1f, 1f, 0.8f);
				FourColsLockLabel.b(1f, 1f);
				FourColsLockLabel.A(TextRenderer.HorizontalAlign.Centre);
				FourColsLockLabel.C("Decks_FourColsLockText");
			}
			else
				added = false;
			// Placed at 209.52, so the gap to the toggle's right end at 199.87 is 9.65. It is
			// 41.97 wide and matches the toggle's height of 50.
			FourColsLockInfoButton = win.Bm().A("FourColsLockInfo",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"?", 
				209.52f, 
				360.28f,
				41.97f, 
				50);
			if(FourColsLockInfoButton != null)
			{
				FourColsLockInfoButton.E(true);
				FourColsLockInfoButton.a("Main");
				FourColsLockInfoButton.B(1f, 1f, 1f, 0.8f);
				FourColsLockInfoButton.b(1f, 1f);
				FourColsLockInfoButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck cards background 2
			CardsBackground2 = win.Bm().A("CardsBg2",
				Button.ButtonKind.Space,
				"Black",
				"", 
				264.3f, 
				275.0f,
				370.4f, 
				145);
			if(CardsBackground2 != null)
			{
				CardsBackground2.a("Main");
				CardsBackground2.B(1f, 1f, 1f, 0.8f);
				CardsBackground2.b(1f, 1f);
				CardsBackground2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card back choices
			cardX = 272.43f; cardY = 283.0f; cardW = 42; cardH = 60;
			Card1Button = win.Bm().A("Card1",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(Card1Button != null)
			{
				Card1Button.a("Main");
				Card1Button.B(1f, 1f, 1f, 0.8f);
				Card1Button.b(1f, 1f);
				Card1Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card2Button = win.Bm().A("Card2",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"",
				324.53f, 
				cardY, 
				cardW, 
				cardH);
			if(Card2Button != null)
			{
				Card2Button.a("Main");
				Card2Button.B(1f, 1f, 1f, 0.8f);
				Card2Button.b(1f, 1f);
				Card2Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card3Button = win.Bm().A("Card3",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				376.62f, 
				cardY, 
				cardW, 
				cardH);
			if(Card3Button != null)
			{
				Card3Button.a("Main");
				Card3Button.B(1f, 1f, 1f, 0.8f);
				Card3Button.b(1f, 1f);
				Card3Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card4Button = win.Bm().A("Card4",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				428.72f, 
				cardY, 
				cardW, 
				cardH);
			if(Card4Button != null)
			{
				Card4Button.a("Main");
				Card4Button.B(1f, 1f, 1f, 0.8f);
				Card4Button.b(1f, 1f);
				Card4Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card5Button = win.Bm().A("Card5",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				480.81f, 
				cardY, 
				cardW, 
				cardH);
			if(Card5Button != null)
			{
				Card5Button.a("Main");
				Card5Button.B(1f, 1f, 1f, 0.8f);
				Card5Button.b(1f, 1f);
				Card5Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card6Button = win.Bm().A("Card6",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				532.91f, 
				cardY, 
				cardW, 
				cardH);
			if(Card6Button != null)
			{
				Card6Button.a("Main");
				Card6Button.B(1f, 1f, 1f, 0.8f);
				Card6Button.b(1f, 1f);
				Card6Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Card7 at 585 ends at 627, the right end of the first row.
			Card7Button = win.Bm().A("Card7",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				585, 
				cardY, 
				cardW, 
				cardH);
			if(Card7Button != null)
			{
				Card7Button.a("Main");
				Card7Button.B(1f, 1f, 1f, 0.8f);
				Card7Button.b(1f, 1f);
				Card7Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Second row: cardX still holds 272.43 and cardY grows by 68 to 351. Only five buttons
			// follow, Card8 to Card12.
			Card8Button = win.Bm().A("Card8",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY += 68, 
				cardW, 
				cardH);
			if(Card8Button != null)
			{
				Card8Button.a("Main");
				Card8Button.B(1f, 1f, 1f, 0.8f);
				Card8Button.b(1f, 1f);
				Card8Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card9Button = win.Bm().A("Card9",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				324.53f, 
				cardY, 
				cardW, 
				cardH);
			if(Card9Button != null)
			{
				Card9Button.a("Main");
				Card9Button.B(1f, 1f, 1f, 0.8f);
				Card9Button.b(1f, 1f);
				Card9Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card10Button = win.Bm().A("Card10",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				376.62f, 
				cardY, 
				cardW, 
				cardH);
			if(Card10Button != null)
			{
				Card10Button.a("Main");
				Card10Button.B(1f, 1f, 1f, 0.8f);
				Card10Button.b(1f, 1f);
				Card10Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card11Button = win.Bm().A("Card11",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				428.72f, 
				cardY, 
				cardW, 
				cardH);
			if(Card11Button != null)
			{
				Card11Button.a("Main");
				Card11Button.B(1f, 1f, 1f, 0.8f);
				Card11Button.b(1f, 1f);
				Card11Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card12Button = win.Bm().A("Card12",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				480.81f, 
				cardY, 
				cardW, 
				cardH);
			if(Card12Button != null)
			{
				Card12Button.a("Main");
				Card12Button.B(1f, 1f, 1f, 0.8f);
				Card12Button.b(1f, 1f);
				Card12Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card custom
			CardCustomButton = win.Bm().A("CardCustom",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Use Photo", 
				542, 
				356, 
				85, 
				50);
			if(CardCustomButton != null)
			{
				CardCustomButton.E(true);
				CardCustomButton.a("Main");
				CardCustomButton.B(1f, 1f, 1f, 0.7f);
				CardCustomButton.b(0.75f, 0.9f);
				CardCustomButton.A(TextRenderer.HorizontalAlign.Centre);
				CardCustomButton.C("Decks_CardCustom");
			}
			else
				added = false;

			if(!added)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tablet-portrait counterpart of the Create methods, with its own option values and widget
		/// method.
		/// </summary>
		public Window CreateTabletPortraitWindow(WindowWorkspace collection)
		{
			MainWindow = null;
			// BWo 35 and BWp 445 sum to 480. BWT uses "MWIN_TEXBUT_NONE" as on desktop.
			Window.WindowOptions cParam = new Window.WindowOptions
				{ 
					BWn = Window.WindowAnchor2.Standard,
					BWO = 0, 
					BWo = 35,
					BWP = 640, 
					BWp = 445, 
					BWQ = Window.WindowAnchor.BWG,
					BWq = true, 
					BWR = false, 
					BWr = true, 
					BWs = "MWIN_TEXBUT_DEFAULT",
					BWv = "MWIN_TEXBUT_DEFAULT",
					BWw = null,
					BWT = "MWIN_TEXBUT_NONE",
					BWt = "Main",
					BWS = "Card Decks",
					BWV = "Back",
					BWW = null,
					BWX = "Options_DecksTitle",
					BWx = "Common_ButtonGoBack",
					BWY = null
				};

			// Tags the collection TabletPortrait before the window is added.
			collection.SetLayout(DisplayProfile.Layout.TabletPortrait);

			MainWindow = collection.AddWindow("MainWin", cParam);

			if(MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}

			//Alpha it
			MainWindow.A(1f, 1f, 1f, 0.8f);

			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0, 0);

			if(!AddTabletPortraitButtons(MainWindow))//Add widgets
				Log2.LogStep("Could not add buttons to window");

			// Passes (true, false), as all non-desktop layouts do.
			if(ScreenProfile.ScreenMetrics.IsDesktop)
				MainWindow.A(true, false);

			MainWindow.A(this);
			return MainWindow;
		}

		/// <summary>
		/// Add widgets to window (layout might differ)
		/// </summary>
		/// <param name="win">Window to add to</param>
		/// <returns>True on Success</returns>
		public bool AddTabletPortraitButtons(Window win)
		{
			// Window background
			BackgroundPanel = null;
			// Set
			DeckButton = null;
			// Deck image buttons
			CardsBackground = null;
			DeckSlot1 = null;
			DeckSlot2 = null;
			DeckSlot3 = null;
			DeckSlot4 = null;
			DeckSlot5 = null;
			DeckSlot6 = null;
			DeckSlot7 = null;
			DeckSlot8 = null;
			DeckSlot9 = null;
			DeckSlot10 = null;
			DeckSlot11 = null;
			DeckSlot12 = null;
			DeckSlot13 = null;
			DeckSlot14 = null;
			DeckSlot15 = null;
			DeckSlot16 = null;
			DeckSlot17 = null;
			DeckSlot18 = null;
			DeckSlot19 = null;
			DeckSlot20 = null;
			FourColsLockButton = null;
			// Lock 4colours
			FourColsLockLabel = null;
			FourColsLockInfoButton = null;
			CardsBackground2 = null;
			Card1Button = null;
			Card2Button = null;
			Card3Button = null;
			Card4Button = null;
			Card5Button = null;
			Card6Button = null;
			Card7Button = null;
			Card8Button = null;
			Card9Button = null;
			Card10Button = null;
			Card11Button = null;
			Card12Button = null;
			CardCustomButton = null;

			if(win == null)
			{
				Log2.LogStep("No window");
				return false;
			}

			bool added = true;

			//Background
			BackgroundPanel = win.Bm().A("Bg", 
				Button.ButtonKind.Space,
				"Back1",
				"", 
				10, 
				5, 
				615, 
				390);
			if(BackgroundPanel != null)
			{
				BackgroundPanel.a("Main");
				BackgroundPanel.B(1f, 1f, 1f, 0.7f);
				BackgroundPanel.b(1.1f, 1.2f);
				BackgroundPanel.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck Set
			DeckButton = win.Bm().A("Deck",
				Button.ButtonKind.Slash,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				25, 
				15, 
				270, 
				210);
			if(DeckButton != null)
			{
				DeckButton.a("Main");
				DeckButton.B(1f, 1f, 1f, 0.7f);
				DeckButton.b(0.9f, 0.9f);
				DeckButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck cards background
			CardsBackground = win.Bm().A("CardsBg",
				Button.ButtonKind.Space,
				"Black",
				"", 
				315, 
				10, 
				295, 
				220);
			if(CardsBackground != null)
			{
				CardsBackground.a("Main");
				CardsBackground.B(1f, 1f, 1f, 0.7f);
				CardsBackground.b(1.1f, 1.2f);
				CardsBackground.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck card image buttons

			//Card 1-5
			float cardX = 328.79f, cardY = 17, cardW = 50, cardH = 46;
			//Card 1
			DeckSlot1 = win.Bm().A("DeckCard1",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot1 != null)
			{
				DeckSlot1.a("Main");
				DeckSlot1.B(1f, 1f, 1f, 0.8f);
				DeckSlot1.b(1f, 1f);
				DeckSlot1.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 2
			DeckSlot2 = win.Bm().A("DeckCard2",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot2 != null)
			{
				DeckSlot2.a("Main");
				DeckSlot2.B(1f, 1f, 1f, 0.8f);
				DeckSlot2.b(1f, 1f);
				DeckSlot2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 3
			DeckSlot3 = win.Bm().A("DeckCard3",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot3 != null)
			{
				DeckSlot3.a("Main");
				DeckSlot3.B(1f, 1f, 1f, 0.8f);
				DeckSlot3.b(1f, 1f);
				DeckSlot3.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 4
			DeckSlot4 = win.Bm().A("DeckCard4",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot4 != null)
			{
				DeckSlot4.a("Main");
				DeckSlot4.B(1f, 1f, 1f, 0.8f);
				DeckSlot4.b(1f, 1f);
				DeckSlot4.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 5
			DeckSlot5 = win.Bm().A("DeckCard5",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"",
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot5 != null)
			{
				DeckSlot5.a("Main");
				DeckSlot5.B(1f, 1f, 1f, 0.8f);
				DeckSlot5.b(1f, 1f);
				DeckSlot5.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card 6-10
			//Card 6
			DeckSlot6 = win.Bm().A("DeckCard6",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 328.79f, 
				cardY += 53, 
				cardW, 
				cardH);
			if(DeckSlot6 != null)
			{
				DeckSlot6.a("Main");
				DeckSlot6.B(1f, 1f, 1f, 0.8f);
				DeckSlot6.b(1f, 1f);
				DeckSlot6.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 7
			DeckSlot7 = win.Bm().A("DeckCard7",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot7 != null)
			{
				DeckSlot7.a("Main");
				DeckSlot7.B(1f, 1f, 1f, 0.8f);
				DeckSlot7.b(1f, 1f);
				DeckSlot7.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 8
			DeckSlot8 = win.Bm().A("DeckCard8",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot8 != null)
			{
				DeckSlot8.a("Main");
				DeckSlot8.B(1f, 1f, 1f, 0.8f);
				DeckSlot8.b(1f, 1f);
				DeckSlot8.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 9
			DeckSlot9 = win.Bm().A("DeckCard9",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot9 != null)
			{
				DeckSlot9.a("Main");
				DeckSlot9.B(1f, 1f, 1f, 0.8f);
				DeckSlot9.b(1f, 1f);
				DeckSlot9.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 10
			DeckSlot10 = win.Bm().A("DeckCard10",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot10 != null)
			{
				DeckSlot10.a("Main");
				DeckSlot10.B(1f, 1f, 1f, 0.8f);
				DeckSlot10.b(1f, 1f);
				DeckSlot10.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 11
			DeckSlot11 = win.Bm().A("DeckCard11",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 328.79f, 
				cardY += 54, 
				cardW, 
				cardH);
			if(DeckSlot11 != null)
			{
				DeckSlot11.a("Main");
				DeckSlot11.B(1f, 1f, 1f, 0.8f);
				DeckSlot11.b(1f, 1f);
				DeckSlot11.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 12
			DeckSlot12 = win.Bm().A("DeckCard12",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot12 != null)
			{
				DeckSlot12.a("Main");
				DeckSlot12.B(1f, 1f, 1f, 0.8f);
				DeckSlot12.b(1f, 1f);
				DeckSlot12.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 13
			DeckSlot13 = win.Bm().A("DeckCard13",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot13 != null)
			{
				DeckSlot13.a("Main");
				DeckSlot13.B(1f, 1f, 1f, 0.8f);
				DeckSlot13.b(1f, 1f);
				DeckSlot13.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 14
			DeckSlot14 = win.Bm().A("DeckCard14",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot14 != null)
			{
				DeckSlot14.a("Main");
				DeckSlot14.B(1f, 1f, 1f, 0.8f);
				DeckSlot14.b(1f, 1f);
				DeckSlot14.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 15
			DeckSlot15 = win.Bm().A("DeckCard15",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot15 != null)
			{
				DeckSlot15.a("Main");
				DeckSlot15.B(1f, 1f, 1f, 0.8f);
				DeckSlot15.b(1f, 1f);
				DeckSlot15.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card 16
			DeckSlot16 = win.Bm().A("DeckCard16",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 328.79f, 
				cardY += 54, 
				cardW, 
				cardH);
			if(DeckSlot16 != null)
			{
				DeckSlot16.a("Main");
				DeckSlot16.B(1f, 1f, 1f, 0.8f);
				DeckSlot16.b(1f, 1f);
				DeckSlot16.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 17
			DeckSlot17 = win.Bm().A("DeckCard17",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot17 != null)
			{
				DeckSlot17.a("Main");
				DeckSlot17.B(1f, 1f, 1f, 0.8f);
				DeckSlot17.b(1f, 1f);
				DeckSlot17.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 18
			DeckSlot18 = win.Bm().A("DeckCard18",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot18 != null)
			{
				DeckSlot18.a("Main");
				DeckSlot18.B(1f, 1f, 1f, 0.8f);
				DeckSlot18.b(1f, 1f);
				DeckSlot18.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 19
			DeckSlot19 = win.Bm().A("DeckCard19",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot19 != null)
			{
				DeckSlot19.a("Main");
				DeckSlot19.B(1f, 1f, 1f, 0.8f);
				DeckSlot19.b(1f, 1f);
				DeckSlot19.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 20
			DeckSlot20 = win.Bm().A("DeckCard20",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 55, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot20 != null)
			{
				DeckSlot20.a("Main");
				DeckSlot20.B(1f, 1f, 1f, 0.8f);
				DeckSlot20.b(1f, 1f);
				DeckSlot20.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Lock 4colours
			FourColsLockButton = win.Bm().A("FourColsLock",
				Button.ButtonKind.Star,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				170, 
				250, 
				300, 
				30);
			if(FourColsLockButton != null)
			{
				FourColsLockButton.E(true);
				FourColsLockButton.a("Main");
				FourColsLockButton.B(1f, 1f, 1f, 0.7f);
				FourColsLockButton.b(0.9f, 0.9f);
				FourColsLockButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Spans the same 170 to 470 as the toggle, just above it.
			FourColsLockLabel = win.Bm().A("FourColsLockText",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_NONE",
				"Use 4 Colours when applicable", 
				170, 
				230,
				300, 
				20);
			if(FourColsLockLabel != null)
			{
				FourColsLockLabel.a("Main");
				FourColsLockLabel.B(1f, 1f, 1f, 0.7f);
				FourColsLockLabel.b(0.9f, 0.9f);
				FourColsLockLabel.A(TextRenderer.HorizontalAlign.Centre);
				FourColsLockLabel.C("Decks_FourColsLockText");
			}
			else
				added = false;
			// At x 485, 15 past the toggle's right end at 470.
			FourColsLockInfoButton = win.Bm().A("FourColsLockInfo",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"?", 
				485, 
				250,
				50, 
				30);
			if(FourColsLockInfoButton != null)
			{
				FourColsLockInfoButton.E(true);
				FourColsLockInfoButton.a("Main");
				FourColsLockInfoButton.B(1f, 1f, 1f, 0.7f);
				FourColsLockInfoButton.b(0.9f, 0.9f);
				FourColsLockInfoButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck cards background 2
			CardsBackground2 = win.Bm().A("CardsBg2",
				Button.ButtonKind.Space,
				"Black",
				"", 
				47.5f, 
				295, 
				545, 
				93);
			if(CardsBackground2 != null)
			{
				CardsBackground2.a("Main");
				CardsBackground2.B(1f, 1f, 1f, 0.7f);
				CardsBackground2.b(1.1f, 1.2f);
				CardsBackground2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card back choices
			cardX = 65; cardY = 300; cardW = 53; cardH = 37;
			Card1Button = win.Bm().A("Card1",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(Card1Button != null)
			{
				Card1Button.a("Main");
				Card1Button.B(1f, 1f, 1f, 0.7f);
				Card1Button.b(1.1f, 1.2f);
				Card1Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card2Button = win.Bm().A("Card2",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"",
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card2Button != null)
			{
				Card2Button.a("Main");
				Card2Button.B(1f, 1f, 1f, 0.7f);
				Card2Button.b(1.1f, 1.2f);
				Card2Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card3Button = win.Bm().A("Card3",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card3Button != null)
			{
				Card3Button.a("Main");
				Card3Button.B(1f, 1f, 1f, 0.7f);
				Card3Button.b(1.1f, 1.2f);
				Card3Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card4Button = win.Bm().A("Card4",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card4Button != null)
			{
				Card4Button.a("Main");
				Card4Button.B(1f, 1f, 1f, 0.7f);
				Card4Button.b(1.1f, 1.2f);
				Card4Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card5Button = win.Bm().A("Card5",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card5Button != null)
			{
				Card5Button.a("Main");
				Card5Button.B(1f, 1f, 1f, 0.7f);
				Card5Button.b(1.1f, 1.2f);
				Card5Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card6Button = win.Bm().A("Card6",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card6Button != null)
			{
				Card6Button.a("Main");
				Card6Button.B(1f, 1f, 1f, 0.7f);
				Card6Button.b(1.1f, 1.2f);
				Card6Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Second row: cardX back to 65 and cardY 300 + 45 = 345. Card7 to Card12 use 1f and
			// (1f, 1f) where the first row uses 0.7f and (1.1f, 1.2f).
			Card7Button = win.Bm().A("Card7",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 65, 
				cardY += 45, 
				cardW, 
				cardH);
			if(Card7Button != null)
			{
				Card7Button.a("Main");
				Card7Button.B(1f, 1f, 1f, 1f);
				Card7Button.b(1f, 1f);
				Card7Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card8Button = win.Bm().A("Card8",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card8Button != null)
			{
				Card8Button.a("Main");
				Card8Button.B(1f, 1f, 1f, 1f);
				Card8Button.b(1f, 1f);
				Card8Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card9Button = win.Bm().A("Card9",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card9Button != null)
			{
				Card9Button.a("Main");
				Card9Button.B(1f, 1f, 1f, 1f);
				Card9Button.b(1f, 1f);
				Card9Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card10Button = win.Bm().A("Card10",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card10Button != null)
			{
				Card10Button.a("Main");
				Card10Button.B(1f, 1f, 1f, 1f);
				Card10Button.b(1f, 1f);
				Card10Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card11Button = win.Bm().A("Card11",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card11Button != null)
			{
				Card11Button.a("Main");
				Card11Button.B(1f, 1f, 1f, 1f);
				Card11Button.b(1f, 1f);
				Card11Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card12Button = win.Bm().A("Card12",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 69f, 
				cardY, 
				cardW, 
				cardH);
			if(Card12Button != null)
			{
				Card12Button.a("Main");
				Card12Button.B(1f, 1f, 1f, 1f);
				Card12Button.b(1f, 1f);
				Card12Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card custom
			CardCustomButton = win.Bm().A("CardCustom",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Use Photo", 
				485, 
				326, 
				95, 
				30);
			if(CardCustomButton != null)
			{
				CardCustomButton.E(true);
				CardCustomButton.a("Main");
				CardCustomButton.B(1f, 1f, 1f, 0.7f);
				CardCustomButton.b(0.75f, 0.9f);
				CardCustomButton.A(TextRenderer.HorizontalAlign.Centre);
				CardCustomButton.C("Decks_CardCustom");
			}
			else
				added = false;

			if(!added)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tablet-landscape counterpart of the Create methods.
		/// </summary>
		public Window CreateTabletLandscapeWindow(WindowWorkspace collection)
		{
			MainWindow = null;
			// BWo 40 and BWp 440 sum to 480. BWT uses "MWIN_TEXBUT_NONE".
			Window.WindowOptions cParam = new Window.WindowOptions
				{ 
					BWn = Window.WindowAnchor2.Standard,
					BWO = 0, 
					BWo = 40,
					BWP = 640, 
					BWp = 440, 
					BWQ = Window.WindowAnchor.BWG,
					BWq = true, 
					BWR = false, 
					BWr = true, 
					BWs = "MWIN_TEXBUT_DEFAULT",
					BWv = "MWIN_TEXBUT_DEFAULT",
					BWw = null,
					BWT = "MWIN_TEXBUT_NONE",
					BWt = "Main",
					BWS = "Card Decks",
					BWV = "Back",
					BWW = null,
					BWX = "Options_DecksTitle",
					BWx = "Common_ButtonGoBack",
					BWY = null
				};

			// Tags the collection TabletLandscape before the window is added.
			collection.SetLayout(DisplayProfile.Layout.TabletLandscape);

			MainWindow = collection.AddWindow("MainWin", cParam);

			if(MainWindow == null)
			{
				Log2.LogStep("Could not add window");
				return null;
			}

			//Alpha it
			MainWindow.A(1f, 1f, 1f, 0.8f);

			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0, 0);

			if(!AddTabletLandscapeButtons(MainWindow))//Add widgets
				Log2.LogStep("Could not add buttons to window");

			// Passes (true, false), as all non-desktop layouts do.
			if(ScreenProfile.ScreenMetrics.IsDesktop)
				MainWindow.A(true, false);

			MainWindow.A(this);
			return MainWindow;
		}

		/// <summary>
		/// Add widgets to window (layout might differ)
		/// </summary>
		/// <param name="win">Window to add to</param>
		/// <returns>True on Success</returns>
		public bool AddTabletLandscapeButtons(Window win)
		{
			// Window background
			BackgroundPanel = null;
			// Set
			DeckButton = null;
			// Deck image buttons
			CardsBackground = null;
			DeckSlot1 = null;
			DeckSlot2 = null;
			DeckSlot3 = null;
			DeckSlot4 = null;
			DeckSlot5 = null;
			DeckSlot6 = null;
			DeckSlot7 = null;
			DeckSlot8 = null;
			DeckSlot9 = null;
			DeckSlot10 = null;
			DeckSlot11 = null;
			DeckSlot12 = null;
			DeckSlot13 = null;
			DeckSlot14 = null;
			DeckSlot15 = null;
			DeckSlot16 = null;
			DeckSlot17 = null;
			DeckSlot18 = null;
			DeckSlot19 = null;
			DeckSlot20 = null;
			FourColsLockButton = null;
			// Lock 4colours
			FourColsLockLabel = null;
			FourColsLockInfoButton = null;
			CardsBackground2 = null;
			Card1Button = null;
			Card2Button = null;
			Card3Button = null;
			Card4Button = null;
			Card5Button = null;
			Card6Button = null;
			Card7Button = null;
			Card8Button = null;
			Card9Button = null;
			Card10Button = null;
			Card11Button = null;
			Card12Button = null;
			CardCustomButton = null;

			if(win == null)
			{
				Log2.LogStep("No window");
				return false;
			}

			bool added = true;

			//Background
			BackgroundPanel = win.Bm().A("Bg", 
				Button.ButtonKind.Space,
				"Back1",
				"", 
				21.89f, 
				5,
				596.23f, 
				370);
			if(BackgroundPanel != null)
			{
				BackgroundPanel.a("Main");
				BackgroundPanel.B(1f, 1f, 1f, 0.7f);
				BackgroundPanel.b(1.1f, 1.2f);
				BackgroundPanel.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck Set
			DeckButton = win.Bm().A("Deck",
				Button.ButtonKind.Slash,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				53.38f, 
				20, 
				252.83f, 
				210);
			if(DeckButton != null)
			{
				DeckButton.a("Main");
				DeckButton.B(1f, 1f, 1f, 0.7f);
				DeckButton.b(0.9f, 0.9f);
				DeckButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck cards background
			CardsBackground = win.Bm().A("CardsBg",
				Button.ButtonKind.Space,
				"Black",
				"", 
				332.79f, 
				15, 
				261.83f, 
				240);
			if(CardsBackground != null)
			{
				CardsBackground.a("Main");
				CardsBackground.B(1f, 1f, 1f, 0.7f);
				CardsBackground.b(0.9f, 0.9f);
				CardsBackground.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck card image buttons

			//Card 1-5
			float cardX = 341.79f, cardY = 24, cardW = 44, cardH = 55;
			//Card 1
			DeckSlot1 = win.Bm().A("DeckCard1",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot1 != null)
			{
				DeckSlot1.a("Main");
				DeckSlot1.B(1f, 1f, 1f, 0.8f);
				DeckSlot1.b(1f, 1f);
				DeckSlot1.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 2
			DeckSlot2 = win.Bm().A("DeckCard2",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot2 != null)
			{
				DeckSlot2.a("Main");
				DeckSlot2.B(1f, 1f, 1f, 0.8f);
				DeckSlot2.b(1f, 1f);
				DeckSlot2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 3
			DeckSlot3 = win.Bm().A("DeckCard3",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot3 != null)
			{
				DeckSlot3.a("Main");
				DeckSlot3.B(1f, 1f, 1f, 0.8f);
				DeckSlot3.b(1f, 1f);
				DeckSlot3.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 4
			DeckSlot4 = win.Bm().A("DeckCard4",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot4 != null)
			{
				DeckSlot4.a("Main");
				DeckSlot4.B(1f, 1f, 1f, 0.8f);
				DeckSlot4.b(1f, 1f);
				DeckSlot4.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 5
			DeckSlot5 = win.Bm().A("DeckCard5",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"",
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot5 != null)
			{
				DeckSlot5.a("Main");
				DeckSlot5.B(1f, 1f, 1f, 0.8f);
				DeckSlot5.b(1f, 1f);
				DeckSlot5.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card 6-10
			//Card 6
			DeckSlot6 = win.Bm().A("DeckCard6",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 341.79f, 
				cardY += 57, 
				cardW, 
				cardH);
			if(DeckSlot6 != null)
			{
				DeckSlot6.a("Main");
				DeckSlot6.B(1f, 1f, 1f, 0.8f);
				DeckSlot6.b(1f, 1f);
				DeckSlot6.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 7
			DeckSlot7 = win.Bm().A("DeckCard7",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot7 != null)
			{
				DeckSlot7.a("Main");
				DeckSlot7.B(1f, 1f, 1f, 0.8f);
				DeckSlot7.b(1f, 1f);
				DeckSlot7.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 8
			DeckSlot8 = win.Bm().A("DeckCard8",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot8 != null)
			{
				DeckSlot8.a("Main");
				DeckSlot8.B(1f, 1f, 1f, 0.8f);
				DeckSlot8.b(1f, 1f);
				DeckSlot8.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 9
			DeckSlot9 = win.Bm().A("DeckCard9",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot9 != null)
			{
				DeckSlot9.a("Main");
				DeckSlot9.B(1f, 1f, 1f, 0.8f);
				DeckSlot9.b(1f, 1f);
				DeckSlot9.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 10
			DeckSlot10 = win.Bm().A("DeckCard10",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot10 != null)
			{
				DeckSlot10.a("Main");
				DeckSlot10.B(1f, 1f, 1f, 0.8f);
				DeckSlot10.b(1f, 1f);
				DeckSlot10.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 11
			DeckSlot11 = win.Bm().A("DeckCard11",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 341.79f, 
				cardY += 57, 
				cardW, 
				cardH);
			if(DeckSlot11 != null)
			{
				DeckSlot11.a("Main");
				DeckSlot11.B(1f, 1f, 1f, 0.8f);
				DeckSlot11.b(1f, 1f);
				DeckSlot11.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 12
			DeckSlot12 = win.Bm().A("DeckCard12",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot12 != null)
			{
				DeckSlot12.a("Main");
				DeckSlot12.B(1f, 1f, 1f, 0.8f);
				DeckSlot12.b(1f, 1f);
				DeckSlot12.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 13
			DeckSlot13 = win.Bm().A("DeckCard13",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot13 != null)
			{
				DeckSlot13.a("Main");
				DeckSlot13.B(1f, 1f, 1f, 0.8f);
				DeckSlot13.b(1f, 1f);
				DeckSlot13.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 14
			DeckSlot14 = win.Bm().A("DeckCard14",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot14 != null)
			{
				DeckSlot14.a("Main");
				DeckSlot14.B(1f, 1f, 1f, 0.8f);
				DeckSlot14.b(1f, 1f);
				DeckSlot14.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 15
			DeckSlot15 = win.Bm().A("DeckCard15",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot15 != null)
			{
				DeckSlot15.a("Main");
				DeckSlot15.B(1f, 1f, 1f, 0.8f);
				DeckSlot15.b(1f, 1f);
				DeckSlot15.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card 16
			DeckSlot16 = win.Bm().A("DeckCard16",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX = 342, 
				cardY += 57, 
				cardW, 
				cardH);
			if(DeckSlot16 != null)
			{
				DeckSlot16.a("Main");
				DeckSlot16.B(1f, 1f, 1f, 0.8f);
				DeckSlot16.b(1f, 1f);
				DeckSlot16.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 17
			DeckSlot17 = win.Bm().A("DeckCard17",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot17 != null)
			{
				DeckSlot17.a("Main");
				DeckSlot17.B(1f, 1f, 1f, 0.8f);
				DeckSlot17.b(1f, 1f);
				DeckSlot17.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 18
			DeckSlot18 = win.Bm().A("DeckCard18",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot18 != null)
			{
				DeckSlot18.a("Main");
				DeckSlot18.B(1f, 1f, 1f, 0.8f);
				DeckSlot18.b(1f, 1f);
				DeckSlot18.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 19
			DeckSlot19 = win.Bm().A("DeckCard19",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot19 != null)
			{
				DeckSlot19.a("Main");
				DeckSlot19.B(1f, 1f, 1f, 0.8f);
				DeckSlot19.b(1f, 1f);
				DeckSlot19.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card 20
			DeckSlot20 = win.Bm().A("DeckCard20",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 50, 
				cardY, 
				cardW, 
				cardH);
			if(DeckSlot20 != null)
			{
				DeckSlot20.a("Main");
				DeckSlot20.B(1f, 1f, 1f, 0.8f);
				DeckSlot20.b(1f, 1f);
				DeckSlot20.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Lock 4colours
			FourColsLockButton = win.Bm().A("FourColsLock",
				Button.ButtonKind.Star,
				"MWIN_TEXBUT_DEFAULT",
				"Unset", 
				52.48f, 
				267, 
				204.87f, 
				38.79f);
			if(FourColsLockButton != null)
			{
				FourColsLockButton.a("Main");
				FourColsLockButton.B(1f, 1f, 1f, 0.7f);
				FourColsLockButton.b(0.9f, 0.9f);
				FourColsLockButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// The label sits at 55 to 255 and 245 to 265, just above the toggle's y of 267.
			FourColsLockLabel = win.Bm().A("FourColsLockText",
				Button.ButtonKind.Space,
				"MWIN_TEXBUT_NONE",
				"Use 4 Colours when applicable", 
				55f, 
				245f, 
				200f, 
				20);
			if(FourColsLockLabel != null)
			{
				FourColsLockLabel.a("Main");
				FourColsLockLabel.B(1f, 1f, 1f, 0.7f);
				FourColsLockLabel.b(0.9f, 0.9f);
				FourColsLockLabel.A(TextRenderer.HorizontalAlign.Centre);
				FourColsLockLabel.C("Decks_FourColsLockText");
			}
			else
				added = false;
			// 41.97 by 30 at 264.52 and y 272, so it is vertically centred on neither edge of the
			// 38.79-high toggle.
			FourColsLockInfoButton = win.Bm().A("FourColsLockInfo",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"?", 
				264.52f, 
				272f,
				41.97f, 
				30);
			if(FourColsLockInfoButton != null)
			{
				FourColsLockInfoButton.a("Main");
				FourColsLockInfoButton.B(1f, 1f, 1f, 0.7f);
				FourColsLockInfoButton.b(0.9f, 0.9f);
				FourColsLockInfoButton.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Deck cards background 2
			CardsBackground2 = win.Bm().A("CardsBg2",
				Button.ButtonKind.Space,
				"Black",
				"", 
				23f, 
				315, 
				594, 
				55);
			if(CardsBackground2 != null)
			{
				CardsBackground2.a("Main");
				CardsBackground2.B(1f, 1f, 1f, 0.7f);
				CardsBackground2.b(1.1f, 1.2f);
				CardsBackground2.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			//Card back choices
			cardX = 30; cardY = 320; cardW = 35; cardH = 45;
			Card1Button = win.Bm().A("Card1",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX, 
				cardY, 
				cardW, 
				cardH);
			if(Card1Button != null)
			{
				Card1Button.a("Main");
				Card1Button.B(1f, 1f, 1f, 0.7f);
				Card1Button.b(1.1f, 1.2f);
				Card1Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// Starting with 49.55 and alternating keeps every x at two decimals. Eleven steps add
			// up to 545.0 exactly, which puts Card12 on the whole number 575.
			Card2Button = win.Bm().A("Card2",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"",
				cardX += 49.55f, 
				cardY, 
				cardW, 
				cardH);
			if(Card2Button != null)
			{
				Card2Button.a("Main");
				Card2Button.B(1f, 1f, 1f, 0.7f);
				Card2Button.b(1.1f, 1.2f);
				Card2Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card3Button = win.Bm().A("Card3",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.54f, 
				cardY, 
				cardW, 
				cardH);
			if(Card3Button != null)
			{
				Card3Button.a("Main");
				Card3Button.B(1f, 1f, 1f, 0.7f);
				Card3Button.b(1.1f, 1.2f);
				Card3Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card4Button = win.Bm().A("Card4",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.55f, 
				cardY, 
				cardW, 
				cardH);
			if(Card4Button != null)
			{
				Card4Button.a("Main");
				Card4Button.B(1f, 1f, 1f, 0.7f);
				Card4Button.b(1.1f, 1.2f);
				Card4Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card5Button = win.Bm().A("Card5",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.54f, 
				cardY, 
				cardW, 
				cardH);
			if(Card5Button != null)
			{
				Card5Button.a("Main");
				Card5Button.B(1f, 1f, 1f, 0.7f);
				Card5Button.b(1.1f, 1.2f);
				Card5Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card6Button = win.Bm().A("Card6",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.55f, 
				cardY, 
				cardW, 
				cardH);
			if(Card6Button != null)
			{
				Card6Button.a("Main");
				Card6Button.B(1f, 1f, 1f, 0.7f);
				Card6Button.b(1.1f, 1.2f);
				Card6Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			// From Card7 onward the buttons get 1f and (1f, 1f) instead of 0.7f and (1.1f, 1.2f),
			// although they share one row with Card1 to Card6.
			Card7Button = win.Bm().A("Card7",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.54f, 
				cardY, 
				cardW, 
				cardH);
			if(Card7Button != null)
			{
				Card7Button.a("Main");
				Card7Button.B(1f, 1f, 1f, 1f);
				Card7Button.b(1f, 1f);
				Card7Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card8Button = win.Bm().A("Card8",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.55f, 
				cardY, 
				cardW, 
				cardH);
			if(Card8Button != null)
			{
				Card8Button.a("Main");
				Card8Button.B(1f, 1f, 1f, 1f);
				Card8Button.b(1f, 1f);
				Card8Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card9Button = win.Bm().A("Card9",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.54f, 
				cardY, 
				cardW, 
				cardH);
			if(Card9Button != null)
			{
				Card9Button.a("Main");
				Card9Button.B(1f, 1f, 1f, 1f);
				Card9Button.b(1f, 1f);
				Card9Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card10Button = win.Bm().A("Card10",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.55f, 
				cardY, 
				cardW, 
				cardH);
			if(Card10Button != null)
			{
				Card10Button.a("Main");
				Card10Button.B(1f, 1f, 1f, 1f);
				Card10Button.b(1f, 1f);
				Card10Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card11Button = win.Bm().A("Card11",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.54f, 
				cardY, 
				cardW, 
				cardH);
			if(Card11Button != null)
			{
				Card11Button.a("Main");
				Card11Button.B(1f, 1f, 1f, 1f);
				Card11Button.b(1f, 1f);
				Card11Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;
			Card12Button = win.Bm().A("Card12",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"", 
				cardX += 49.55f, 
				cardY, 
				cardW, 
				cardH);
			if(Card12Button != null)
			{
				Card12Button.a("Main");
				Card12Button.B(1f, 1f, 1f, 1f);
				Card12Button.b(1f, 1f);
				Card12Button.A(TextRenderer.HorizontalAlign.Centre);
			}
			else
				added = false;

			//Card custom
			CardCustomButton = win.Bm().A("CardCustom",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Use Photo", 
				535, 
				285, 
				75, 
				25);
			if(CardCustomButton != null)
			{
				CardCustomButton.a("Main");
				CardCustomButton.B(1f, 1f, 1f, 0.7f);
				CardCustomButton.b(0.75f, 0.9f);
				CardCustomButton.A(TextRenderer.HorizontalAlign.Centre);
				CardCustomButton.C("Decks_CardCustom");
			}
			else
				added = false;

			if(!added)
			{
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Clears DecksStage, MainWindow and every widget field, including the ones only one layout
		/// uses. Both constructors call it before binding, and it leaves ScreenProfile alone.
		/// </summary>
		public override void OnLoad()
		{
			// Cleared together with MainWindow, so a reload leaves no collection or window from an
			// earlier build referenced here.
			DecksStage = null;

			MainWindow = null;

			BackgroundPanel = null;
			SetButton = null;
			DeckButton = null;
			LoadButton = null;
			NewButton = null;
			EditButton = null;
			DeleteButton = null;
			CardsBackground = null;
			DeckSlot1 = null;
			DeckSlot2 = null;
			DeckSlot3 = null;
			DeckSlot4 = null;
			DeckSlot5 = null;
			DeckSlot6 = null;
			DeckSlot7 = null;
			DeckSlot8 = null;
			DeckSlot9 = null;
			DeckSlot10 = null;
			DeckSlot11 = null;
			DeckSlot12 = null;
			DeckSlot13 = null;
			DeckSlot14 = null;
			DeckSlot15 = null;
			DeckSlot16 = null;
			DeckSlot17 = null;
			DeckSlot18 = null;
			DeckSlot19 = null;
			DeckSlot20 = null;
			PrintButton = null;
			UploadButton = null;
			UnlockButton = null;
			FourColsLockLabel = null;
			FourColsLockButton = null;
			FourColsLockInfoButton = null;
			TexQualLabel = null;
			TexQualButton = null;
			TexQualInfoButton = null;
			BackButtonBackground = null;
			MoreButton = null;
			CardSelectorBackground = null;
			Card1Button = null;
			Card2Button = null;
			Card3Button = null;
			Card4Button = null;
			Card5Button = null;
			Card6Button = null;
			Card7Button = null;
			Card8Button = null;
			Card9Button = null;
			Card10Button = null;
			Card11Button = null;
			Card12Button = null;
			Card13Button = null;
			Card14Button = null;
			Card15Button = null;
			Card16Button = null;
			Card17Button = null;
			Card18Button = null;
			Card19Button = null;
			Card20Button = null;
			Card21Button = null;
			Card22Button = null;
			Card23Button = null;
			Card24Button = null;
			Card25Button = null;
			Card26Button = null;
			Card27Button = null;
			Card28Button = null;
			Card29Button = null;
			Card30Button = null;
			Card31Button = null;
			Card32Button = null;
			Card23EditButton = null;
			Card24EditButton = null;
			Card25EditButton = null;
			Card26EditButton = null;
			Card27EditButton = null;
			Card28EditButton = null;
			Card29EditButton = null;
			Card30EditButton = null;
			Card31EditButton = null;
			Card32EditButton = null;
			// These last two are the only place CardsBackground2 and CardCustomButton are reset
			// besides the phone and tablet Add methods; AddDesktopButtons does not clear them.
			CardsBackground2 = null;
			CardCustomButton = null;
		}
	}
}
