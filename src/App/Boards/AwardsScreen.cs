/*
 * Builds and holds the awards screen: one collection named "Awards" holding a main window, plus a
 * background control, a tasks list and Back and Transfer buttons, laid out for the display layout
 * the window manager reports. Construction clears the widget references through OnLoad and then
 * binds the screen to its host, which also caches the display profile. When the host becomes
 * ready, OnHostReady runs BuildAwardsPanel, which picks one Create*Window method by layout,
 * falling back to the desktop one. Each Create*Window method makes the window and then calls its
 * matching Add*Buttons method. All of them write to the same public fields, so those fields always
 * describe the most recently built window and controls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using App.Core;
using App.Widgets;
using Utilities;
using App.Menus;

namespace App.Boards
{
	/// <summary>
	/// Screen control whose input, data and redraw hooks are left empty, so its visible behavior
	/// comes only from the windows and buttons it builds.
	/// </summary>
	public class AwardsScreen : Control
	{
		/// <summary>
		/// Profile of the bound window; stays null until binding finds a window, and every
		/// Create*Window method reads its ScreenMetrics.IsDesktop flag.
		/// </summary>
		public DisplayProfile DeviceInfo;
		/// <summary>
		/// Collection from the last BuildAwardsPanel call, or null when that call failed before
		/// adding one.
		/// </summary>
		public WindowWorkspace AwardsPanel;
		/// <summary>
		/// Window from the last Create*Window call; each of those methods clears it first, so a
		/// failed add leaves it null.
		/// </summary>
		public Window MainWindow;
		/// <summary>
		/// This field and the three after it are reset and refilled by each Add*Buttons call, and
		/// each one is left null if its own control could not be created.
		/// </summary>
		public Button BackgroundControl;
		public ChatSource TasksList;
		public Button BackButton;
		public Button TransferButton;

		/// <summary>
		/// OnLoad runs before binding, so the widget fields start null even if binding is skipped
		/// because aGroup is null.
		/// </summary>
		public AwardsScreen(WindowManager rWin, ScreenHost aGroup) : base(rWin, aGroup)
		{
			DeviceInfo=null;
			OnLoad();

			// Binding happens only for a non-null group; without one the screen has no window and
			// DeviceInfo stays null.
			if (aGroup!=null)
				BindContext(aGroup);

			// window is the inherited field that the base constructor or BindContext may already
			// have set; the profile is read only when it is present.
			if (window!=null)
				DeviceInfo=window.Profile;
		}

		/// <summary>
		/// Matches the other constructor except that no window manager is passed to the base class.
		/// </summary>
		public AwardsScreen(ScreenHost aGroup) : base(aGroup)
		{
			DeviceInfo=null;
			OnLoad();

			if (aGroup!=null)
				BindContext(aGroup);

			if (window!=null)
				DeviceInfo=window.Profile;
		}

		/// <summary>
		/// Calls the base binding first, then sets window from the group and refreshes DeviceInfo,
		/// so the cached profile follows whatever window the group now reports.
		/// </summary>
		public void BindContext(ScreenHost aGroup)
		{
			// States the precondition: a non-null group that has a window.
			Log2.LogCondition(aGroup!=null && aGroup.GetWindow()!=null, "");

			base.BindContext(aGroup);

			window=aGroup.GetWindow();
			// A group without a window gives a null profile rather than keeping the old one.
			DeviceInfo=window != null ? window.Profile : null;
		}

		/// <summary>
		/// Rebinds to aGroup before showing, so window and DeviceInfo match that group, then
		/// returns whatever the group's A call reports for this style and screen.
		/// </summary>
		public bool Show(ScreenHost aGroup, ScreenId style)
		{
			Log2.LogCondition(aGroup!=null, "");

			BindContext(aGroup);

			return aGroup.A(style, this);
		}

		/// <summary>
		/// Ignores incoming data; nothing on this screen depends on it.
		/// </summary>
		public override void OnData(object data)
		{
		}

		public override void OnRedraw()
		{
		}

		/// <summary>
		/// Input events are not handled here.
		/// </summary>
		public override void OnEvent(InputEvent event_data)
		{
		}

		/// <summary>
		/// Returns false for every button and snapshot, so this screen never reports a command as
		/// handled.
		/// </summary>
		public override bool OnCommand(Button b, Button.ButtonSnapshot ce)
		{
			return false;
		}

		/// <summary>
		/// Returns false when there is no window manager or when the panel cannot be built, and
		/// true only after BuildAwardsPanel returns a collection.
		/// </summary>
		public override bool OnHostReady(WindowManager rWin)
		{
			if (rWin==null) {
				Log2.LogStep("No mwin");
				return false;
			}

			//Find
			if (BuildAwardsPanel(rWin, rWin.N())==null)
				return false;

			return true;
		}

		/// <summary>
		/// Clears AwardsPanel, then adds the "Awards" collection to desk, or to rWin.N() when desk
		/// is null, and builds the window for the current layout. It returns the collection, or
		/// null on any failure before the add succeeds.
		/// </summary>
		public WindowWorkspace BuildAwardsPanel(WindowManager rWin, PopupCollectionManager desk)
		{
			// Cleared first so that any early return leaves no reference to an earlier panel.
			AwardsPanel=null;
			if (rWin==null) {
				Log2.LogStep("No mwin");
				return null;
			}

			//Default
			PopupCollectionManager dk;
			if (desk!=null)
				dk=desk;
			else {
				// Fallback path. When OnHostReady passes a null rWin.N(), this second call is made
				// and, if it is also null, the build stops here.
				dk=rWin.N();
				if (dk==null) {
					Log2.LogStep("Could not get default desktop");
					return null;
				}
			}

			//Add
			var oa=dk.AddCollection("Awards");
			// A null collection goes to the else branch, which logs and returns null without
			// touching the layout.
			if (oa!=null) {
				var oq=false;

				// The collection gets the reported layout here, and the chosen Create*Window
				// method sets it again; in the fallback case it is set to Desktop whatever
				// rWin.b() returned.
				oa.SetLayout(rWin.b());

				// Each test is a separate if, and rWin.b() is read again for each one. A single
				// reported value matches at most one branch; for example, PhoneLandscape runs only
				// CreatePhoneLandscapeWindow and sets oq, so the fallback is skipped.
				if (rWin.b()==DisplayProfile.Layout.Desktop) {
					CreateDesktopWindow(oa);
					oq=true;
				}

				if (rWin.b()==DisplayProfile.Layout.PhonePortrait) {
					CreatePhonePortraitWindow(oa);
					oq=true;
				}

				if (rWin.b()==DisplayProfile.Layout.PhoneLandscape) {
					CreatePhoneLandscapeWindow(oa);
					oq=true;
				}

				if (rWin.b()==DisplayProfile.Layout.TabletPortrait) {
					CreateTabletPortraitWindow(oa);
					oq=true;
				}

				if (rWin.b()==DisplayProfile.Layout.TabletLandscape) {
					CreateTabletLandscapeWindow(oa);
					oq=true;
				}

				// Any layout value not listed above gets the desktop window.
				if (!oq) {
					CreateDesktopWindow(oa);
					oq=true;
				}
			} else {
				Log2.LogStep("Could not create collection 'Awards'");
				return null;
			}

			// The collection is stored and returned even when the Create*Window call returned
			// null, because that result is not checked.
			AwardsPanel=oa;
			return oa;
		}

		/// <summary>
		/// Adds only the controls for layout to an existing window and does not create a window. It
		/// returns false only when win is null, and true otherwise, whether or not the button setup
		/// succeeded.
		/// </summary>
		public bool ApplyLayout(DisplayProfile.Layout layout, Window win)
		{
			if (win==null) {
				Log2.LogNoteF(null);
				return false;
			}

			var oq=false;

			if (layout==DisplayProfile.Layout.Desktop) {
				AddDesktopButtons(win);
				oq=true;
			}

			if (layout==DisplayProfile.Layout.PhonePortrait) {
				AddPhonePortraitButtons(win);
				oq=true;
			}

			if (layout==DisplayProfile.Layout.PhoneLandscape) {
				AddPhoneLandscapeButtons(win);
				oq=true;
			}

			if (layout==DisplayProfile.Layout.TabletPortrait) {
				AddTabletPortraitButtons(win);
				oq=true;
			}

			if (layout==DisplayProfile.Layout.TabletLandscape) {
				AddTabletLandscapeButtons(win);
				oq=true;
			}

			//Default
			if (!oq) {
				AddDesktopButtons(win);
				oq=true;
			}

			return oq;
		}

		/// <summary>
		/// Creates the desktop main window in oa. Unlike the other four variants, its options carry
		/// title and go-back strings and the "MWIN_TEXBUT_NONE" value. The two vertical values 30
		/// and 450 add up to 480, the same total as every other variant (50+430, 55+425, 35+445,
		/// 40+440), with 640 for BWP in each.
		/// </summary>
		public Window CreateDesktopWindow(WindowWorkspace oa)
		{
			MainWindow=null;
			var wa=new Window.WindowOptions() {
				BWn=Window.WindowAnchor2.Standard, BWO=0f, BWo=30f, BWP=640f, BWp=450f, BWQ=Window.WindowAnchor.BWG,
				BWq=true, BWR=true, BWr=true, BWs="MWIN_TEXBUT_DEFAULT", BWv="MWIN_TEXBUT_DEFAULT", BWw="MWIN_TEXBUT_DEFAULT",
				BWt="Main", BWS="Awards", BWV="Back", BWW="Transfer", BWX="Awards_Title",
				BWx="Common_ButtonGoBack",
				BWT="MWIN_TEXBUT_NONE",
				BWY=null
			};

			//Data
			oa.SetLayout(DisplayProfile.Layout.Desktop);
			// On failure MainWindow stays null, because it was cleared above and the method
			// returns before any setup.
			MainWindow=oa.AddWindow("MainWin", wa);
			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
			}

			//Setup window
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);

			//Buttons
			if (!AddDesktopButtons(MainWindow))
				Log2.LogStep("Could not add buttons to window");

			//Show
			if (DeviceInfo.ScreenMetrics.IsDesktop)
				MainWindow.A(true, true);

			//Show
			MainWindow.A(this);

			return MainWindow;
		}

		/// <summary>
		/// Clears all four control fields, then creates each control in turn on wa.Bm(). oq
		/// collects failures, so a failed control does not stop the later ones, and the method
		/// returns true only if all four were created.
		/// </summary>
		public bool AddDesktopButtons(Window wa)
		{
			BackgroundControl=null;
			TasksList=null;
			BackButton=null;
			TransferButton=null;

			if (wa==null) {
				Log2.LogStep("No window");
				return false;
			}

			var oq=true;
			// The background uses the "Back1" style and an empty label; the four numbers are 20,
			// 5, 600 and 440 on desktop and differ in each layout.
			BackgroundControl=wa.Bm().A(
				"Bg",
				Button.ButtonKind.Space,
				"Back1",
				"",
				20f,
				5f, 600f, 440f
			);
			if (BackgroundControl!=null) {
				BackgroundControl.a("Main");
				BackgroundControl.B(1f, 1f, 1f, 0.8f);
				BackgroundControl.b(1f, 1f);
				BackgroundControl.A(TextRenderer.HorizontalAlign.Centre);
			} else
				oq=false;

			// Only the desktop layout calls aV on the tasks list, and desktop controls get no at
			// call, unlike every other layout.
			TasksList=wa.Bm().A(
				"Tasks",
				"MWIN_TEXBUT_NONE",
				25f,
				15f,
				590f,
				420f
			);
			if (TasksList!=null) {
				TasksList.aV();
				TasksList.a("Main");
				TasksList.B(1f, 1f, 1f, 0.8f);
				((Button)TasksList).b(1f, 1f);
				((Button)TasksList).A(TextRenderer.HorizontalAlign.Centre);
			} else
				oq=false;

			// Back and Transfer share y 285 and size 70 by 25 here and differ only in x: 330 for
			// Back and 240 for Transfer.
			BackButton=wa.Bm().A(
				"Back",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Back",
				330f,
				285f,
				70f, 25f
			);
			if (BackButton!=null) {
				BackButton.a("Main");
				BackButton.B(1f, 1f, 1f, 0.7f);
				BackButton.b(0.9f, 0.9f);
				BackButton.A(TextRenderer.HorizontalAlign.Centre);

				// Only the Back button gets the "Common_ButtonGoBack" string.
				BackButton.C("Common_ButtonGoBack");
			} else
				oq=false;


			TransferButton=wa.Bm().A(
				"Transfer",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Transfer",
				240f,
				285f,
				70f, 25f
			);
			if (TransferButton!=null) {
				TransferButton.a("Main");
				TransferButton.B(1f, 1f, 1f, 0.7f);
				TransferButton.b(0.9f, 0.9f);
				TransferButton.A(TextRenderer.HorizontalAlign.Centre);
			} else
				oq=false;

			//OK
			if (!oq) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Phone portrait window: same flow as the desktop one, but with vertical values 50 and
		/// 430, no title or go-back strings, and "MWIN_TEXBUT_DEFAULT" for BWT.
		/// </summary>
		public Window CreatePhonePortraitWindow(WindowWorkspace oa)
		{
			MainWindow=null;
			var wa=new Window.WindowOptions() {
				BWn=Window.WindowAnchor2.Standard, BWO=0f, BWo=50f, BWP=640f, BWp=430f, BWQ=Window.WindowAnchor.BWG,
				BWq=true, BWR=true, BWr=true, BWs="MWIN_TEXBUT_DEFAULT", BWv="MWIN_TEXBUT_DEFAULT", BWw="MWIN_TEXBUT_DEFAULT",
				BWt="Main", BWS="Awards", BWV="Back", BWW="Transfer", BWX=null, BWx=null,
				BWT="MWIN_TEXBUT_DEFAULT",
				BWY=null
			};

			//Data
			oa.SetLayout(DisplayProfile.Layout.PhonePortrait);
			MainWindow=oa.AddWindow("MainWin", wa);

			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
			}

			//Setup window
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);

			//Buttons
			if (!AddPhonePortraitButtons(MainWindow))
				Log2.LogStep("Could not add buttons to window");

			//Show
			if (DeviceInfo.ScreenMetrics.IsDesktop)
				MainWindow.A(true, false);

			//Show
			MainWindow.A(this);

			return MainWindow;
		}

		/// <summary>
		/// Same pattern as AddDesktopButtons, with a smaller background (600 by 350 at 20, 60) and
		/// a tasks list at 10, 5. Every control except the tasks list also gets at.
		/// </summary>
		public bool AddPhonePortraitButtons(Window wa)
		{
			BackgroundControl=null;
			TasksList=null;
			BackButton=null;
			TransferButton=null;

			if (wa==null) {
				Log2.LogStep("No window");
				return false;
			}

			var oq=true;
			BackgroundControl=wa.Bm().A(
				"Bg",
				Button.ButtonKind.Space,
				"Back1",
				"",
				20f,
				60f, 600f, 350f
			);
			if (BackgroundControl!=null) {
				BackgroundControl.a("Main");
				BackgroundControl.B(1f, 1f, 1f, 0.8f);
				BackgroundControl.b(1f, 1f);
				BackgroundControl.A(TextRenderer.HorizontalAlign.Centre);
				BackgroundControl.at();
			} else
				oq=false;

			TasksList=wa.Bm().A(
				"Tasks",
				"MWIN_TEXBUT_NONE",
				10f,
				5f,
				620f,
				420f
			);
			if (TasksList!=null) {
				TasksList.a("Main");
				TasksList.B(1f, 1f, 1f, 0.8f);
				((Button)TasksList).b(1f, 1f);
				((Button)TasksList).A(TextRenderer.HorizontalAlign.Centre);
			} else
				oq=false;

			// Back sits at 40, 5 and Transfer at 310, 270, both 60 wide; the height is 45 here, 50
			// in phone landscape, 30 in tablet portrait and 35 in tablet landscape.
			BackButton=wa.Bm().A(
				"Back",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Back",
				40f,
				5f,
				60f, 45f
			);
			if (BackButton!=null) {
				// In both phone layouts, Back and Transfer each receive d(true) and E(true); the
				// tablet layouts give those calls to Transfer only.
				BackButton.d(true);
				BackButton.E(true);

				BackButton.a("Main");
				BackButton.B(1f, 1f, 1f, 0.7f);
				BackButton.b(0.9f, 0.9f);
				BackButton.A(TextRenderer.HorizontalAlign.Centre);

				BackButton.C("Common_ButtonGoBack");
				BackButton.at();
			} else
				oq=false;


			TransferButton=wa.Bm().A(
				"Transfer",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Transfer",
				310f,
				270f,
				60f, 45f
			);
			if (TransferButton!=null) {
				TransferButton.d(true);
				TransferButton.E(true);

				TransferButton.a("Main");
				TransferButton.B(1f, 1f, 1f, 0.7f);
				TransferButton.b(0.9f, 0.9f);
				TransferButton.A(TextRenderer.HorizontalAlign.Centre);
				TransferButton.at();
			} else
				oq=false;

			//OK
			if (!oq) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Phone landscape window, with vertical values 55 and 425; otherwise it matches the phone
		/// portrait version.
		/// </summary>
		public Window CreatePhoneLandscapeWindow(WindowWorkspace oa)
		{
			MainWindow=null;
			var wa=new Window.WindowOptions() {
				BWn=Window.WindowAnchor2.Standard, BWO=0f, BWo=55f, BWP=640f, BWp=425f, BWQ=Window.WindowAnchor.BWG,
				BWq=true, BWR=true, BWr=true, BWs="MWIN_TEXBUT_DEFAULT", BWv="MWIN_TEXBUT_DEFAULT", BWw="MWIN_TEXBUT_DEFAULT",
				BWt="Main", BWS="Awards", BWV="Back", BWW="Transfer", BWX=null, BWx=null,
				BWT="MWIN_TEXBUT_DEFAULT",
				BWY=null
			};

			//Data
			oa.SetLayout(DisplayProfile.Layout.PhoneLandscape);
			MainWindow=oa.AddWindow("MainWin", wa);

			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
			}

			//Setup window
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);

			//Buttons
			if (!AddPhoneLandscapeButtons(MainWindow))
				Log2.LogStep("Could not add buttons to window");

			//Show
			if (DeviceInfo.ScreenMetrics.IsDesktop)
				MainWindow.A(true, false);

			//Show
			MainWindow.A(this);

			return MainWindow;
		}

		public bool AddPhoneLandscapeButtons(Window wa)
		{
			BackgroundControl=null;
			TasksList=null;
			BackButton=null;
			TransferButton=null;

			if (wa==null) {
				Log2.LogStep("No window");
				return false;
			}

			var oq=true;
			// Only this layout uses the "Back2" background style, with numbers 0, 0, 90 and 85.
			BackgroundControl=wa.Bm().A(
				"Bg",
				Button.ButtonKind.Space,
				"Back2",
				"",
				0f,
				0f,
				90f, 85f
			);
			if (BackgroundControl!=null) {
				BackgroundControl.a("Main");
				BackgroundControl.B(1f, 1f, 1f, 0.8f);
				BackgroundControl.b(1f, 1f);
				BackgroundControl.A(TextRenderer.HorizontalAlign.Centre);
				BackgroundControl.at();
			} else
				oq=false;

			// The tasks list height is 405 here, against 420 or 445 in the other layouts.
			TasksList=wa.Bm().A(
				"Tasks",
				"MWIN_TEXBUT_NONE",
				10f,
				10f,
				620f,
				405f
			);
			if (TasksList!=null) {
				TasksList.a("Main");
				TasksList.B(1f, 1f, 1f, 0.8f);
				((Button)TasksList).b(1f, 1f);
				((Button)TasksList).A(TextRenderer.HorizontalAlign.Centre);
			} else
				oq=false;

			BackButton=wa.Bm().A(
				"Back",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Back",
				40f,
				5f,
				60f, 50f
			);
			if (BackButton!=null) {
				BackButton.d(true);
				BackButton.E(true);

				BackButton.a("Main");
				BackButton.B(1f, 1f, 1f, 0.7f);
				BackButton.b(0.9f, 0.9f);
				BackButton.A(TextRenderer.HorizontalAlign.Centre);

				BackButton.C("Common_ButtonGoBack");
				BackButton.at();
			} else
				oq=false;


			TransferButton=wa.Bm().A(
				"Transfer",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Transfer",
				310f,
				270f,
				60f, 50f
			);
			if (TransferButton!=null) {
				TransferButton.d(true);
				TransferButton.E(true);

				TransferButton.a("Main");
				TransferButton.B(1f, 1f, 1f, 0.7f);
				TransferButton.b(0.9f, 0.9f);
				TransferButton.A(TextRenderer.HorizontalAlign.Centre);
				TransferButton.at();
			} else
				oq=false;

			//OK
			if (!oq) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tablet portrait window, with vertical values 35 and 445 and the "MWIN_TEXBUT_NONE" value
		/// like desktop.
		/// </summary>
		public Window CreateTabletPortraitWindow(WindowWorkspace oa)
		{
			MainWindow=null;
			var wa=new Window.WindowOptions() {
				BWn=Window.WindowAnchor2.Standard, BWO=0f, BWo=35f, BWP=640f, BWp=445f, BWQ=Window.WindowAnchor.BWG,
				BWq=true, BWR=true, BWr=true, BWs="MWIN_TEXBUT_DEFAULT", BWv="MWIN_TEXBUT_DEFAULT", BWw="MWIN_TEXBUT_DEFAULT",
				BWt="Main", BWS="Awards", BWV="Back", BWW="Transfer", BWX=null, BWx=null,
				BWT="MWIN_TEXBUT_NONE",
				BWY=null
			};

			//Data
			oa.SetLayout(DisplayProfile.Layout.TabletPortrait);
			MainWindow=oa.AddWindow("MainWin", wa);

			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
			}

			//Setup window
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);

			//Buttons
			if (!AddTabletPortraitButtons(MainWindow))
				Log2.LogStep("Could not add buttons to window");

			//Show
			if (DeviceInfo.ScreenMetrics.IsDesktop)
				MainWindow.A(true, false);

			//Show
			MainWindow.A(this);

			return MainWindow;
		}

		public bool AddTabletPortraitButtons(Window wa)
		{
			BackgroundControl=null;
			TasksList=null;
			BackButton=null;
			TransferButton=null;

			if (wa==null) {
				Log2.LogStep("No window");
				return false;
			}

			var oq=true;
			// The background numbers 425, 375, 175 and 40 differ from every other layout.
			BackgroundControl=wa.Bm().A(
				"Bg",
				Button.ButtonKind.Space,
				"Back1",
				"",
				425f,
				375f,
				175f, 40f
			);
			if (BackgroundControl!=null) {
				BackgroundControl.a("Main");
				BackgroundControl.B(1f, 1f, 1f, 0.8f);
				BackgroundControl.b(1f, 1f);
				BackgroundControl.A(TextRenderer.HorizontalAlign.Centre);
				BackgroundControl.at();
			} else
				oq=false;

			// The tasks list starts at 10, 0 with height 445, the tallest of all five layouts.
			TasksList=wa.Bm().A(
				"Tasks",
				"MWIN_TEXBUT_NONE",
				10f,
				0f,
				620f,
				445f
			);
			if (TasksList!=null) {
				TasksList.a("Main");
				TasksList.B(1f, 1f, 1f, 0.8f);
				((Button)TasksList).b(1f, 1f);
				((Button)TasksList).A(TextRenderer.HorizontalAlign.Centre);
			} else
				oq=false;

			BackButton=wa.Bm().A(
				"Back",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Back",
				40f,
				5f,
				60f, 30f
			);
			// Back gets no d or E call in either tablet layout, unlike Transfer.
			if (BackButton!=null) {
				BackButton.a("Main");
				BackButton.B(1f, 1f, 1f, 0.7f);
				BackButton.b(0.9f, 0.9f);
				BackButton.A(TextRenderer.HorizontalAlign.Centre);

				BackButton.C("Common_ButtonGoBack");
				BackButton.at();
			} else
				oq=false;


			TransferButton=wa.Bm().A(
				"Transfer",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Transfer",
				310f,
				270f,
				60f, 30f
			);
			if (TransferButton!=null) {
				TransferButton.d(true);
				TransferButton.E(true);

				TransferButton.a("Main");
				TransferButton.B(1f, 1f, 1f, 0.7f);
				TransferButton.b(0.9f, 0.9f);
				TransferButton.A(TextRenderer.HorizontalAlign.Centre);
				TransferButton.at();
			} else
				oq=false;

			//OK       
			if (!oq) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tablet landscape window, with vertical values 40 and 440 and "MWIN_TEXBUT_DEFAULT" for
		/// BWT.
		/// </summary>
		public Window CreateTabletLandscapeWindow(WindowWorkspace oa)
		{
			MainWindow=null;
			var wa=new Window.WindowOptions() {
				BWn=Window.WindowAnchor2.Standard, BWO=0f, BWo=40f, BWP=640f, BWp=440f, BWQ=Window.WindowAnchor.BWG,
				BWq=true, BWR=true, BWr=true, BWs="MWIN_TEXBUT_DEFAULT", BWv="MWIN_TEXBUT_DEFAULT", BWw="MWIN_TEXBUT_DEFAULT",
				BWt="Main", BWS="Awards", BWV="Back", BWW="Transfer", BWX=null, BWx=null,
				BWT="MWIN_TEXBUT_DEFAULT",
				BWY=null
			};

			//Data
			oa.SetLayout(DisplayProfile.Layout.TabletLandscape);
			MainWindow=oa.AddWindow("MainWin", wa);

			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
			}

			//Setup window
			MainWindow.A(1f, 1f, 1f, 0.8f);
			MainWindow.A(1f, 1f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0f, 0f);

			//Buttons
			if (!AddTabletLandscapeButtons(MainWindow))
				Log2.LogStep("Could not add buttons to window");

			//Show
			if (DeviceInfo.ScreenMetrics.IsDesktop)
				MainWindow.A(true, false);

			//Show
			MainWindow.A(this);

			return MainWindow;
		}

		public bool AddTabletLandscapeButtons(Window wa)
		{
			BackgroundControl=null;
			TasksList=null;
			BackButton=null;
			TransferButton=null;

			if (wa==null) {
				Log2.LogStep("No window");
				return false;
			}

			var oq=true;
			// The background numbers are 20, 60, 75 and 45.
			BackgroundControl=wa.Bm().A(
				"Bg",
				Button.ButtonKind.Space,
				"Back1",
				"",
				20f,
				60f, 75f, 45f
			);
			if (BackgroundControl!=null) {
				BackgroundControl.a("Main");
				BackgroundControl.B(1f, 1f, 1f, 0.8f);
				BackgroundControl.b(1f, 1f);
				BackgroundControl.A(TextRenderer.HorizontalAlign.Centre);
				BackgroundControl.at();
			} else
				oq=false;

			TasksList=wa.Bm().A(
				"Tasks",
				"MWIN_TEXBUT_NONE",
				10f,
				10f,
				620f,
				420f
			);
			if (TasksList!=null) {
				TasksList.a("Main");
				TasksList.B(1f, 1f, 1f, 0.8f);
				((Button)TasksList).b(1f, 1f);
				((Button)TasksList).A(TextRenderer.HorizontalAlign.Centre);
			} else
				oq=false;

			BackButton=wa.Bm().A(
				"Back",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Back",
				40f,
				5f,
				60f, 35f
			);
			if (BackButton!=null) {
				BackButton.a("Main");
				BackButton.B(1f, 1f, 1f, 0.7f);
				BackButton.b(0.9f, 0.9f);
				BackButton.A(TextRenderer.HorizontalAlign.Centre);

				BackButton.C("Common_ButtonGoBack");
				BackButton.at();
			} else
				oq=false;


			TransferButton=wa.Bm().A(
				"Transfer",
				Button.ButtonKind.Word,
				"MWIN_TEXBUT_DEFAULT",
				"Transfer",
				310f,
				270f,
				60f, 35f
			);
			if (TransferButton!=null) {
				TransferButton.d(true);
				TransferButton.E(true);

				TransferButton.a("Main");
				TransferButton.B(1f, 1f, 1f, 0.7f);
				TransferButton.b(0.9f, 0.9f);
				TransferButton.A(TextRenderer.HorizontalAlign.Centre);
				TransferButton.at();
			} else
				oq=false;

			//OK   
			if (!oq) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Clears every widget reference but leaves DeviceInfo alone. The constructors call it
		/// before binding, so a fresh screen holds no controls until a build runs.
		/// </summary>
		public override void OnLoad()
		{
			AwardsPanel=null;
			MainWindow=null;
			BackgroundControl=null;
			TasksList=null;
			BackButton=null;
			TransferButton=null;
		}
	}
}
