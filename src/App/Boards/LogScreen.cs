/*
 * Builds and owns the log viewer screen: one window with a large log text area and a row of five
 * buttons (copy selected, copy all, help, clear, back), laid out separately for desktop, phone and
 * tablet orientations. Construction clears every widget reference and binds the host context,
 * which supplies the window and its DisplayProfile. When the host is ready, CreateLogCollection
 * adds a "Log" collection to a desktop. It then dispatches on the window manager's layout to one
 * Create*Window method, which adds the main window and calls the matching Add*Buttons method.
 * ApplyLayout rebuilds only the buttons on an existing window for a given layout. The public
 * fields hold the widgets from the most recent build, or null where that step failed.
 */
using App.Widgets;
using Utilities;
using App.Core;

namespace App.Boards {
   /// <summary>
   /// Screen controller for the log viewer; the overridden callbacks below do no work of their own,
   /// and the screen's state lives in the widget fields that the build methods fill in.
   /// </summary>
   public class LogScreen : Control {

	   /// <summary>
	   /// Profile of the bound window; every Create*Window method reads Options.ScaleToFit from it,
	   /// so BindContext or a constructor must have set it before a window is built.
	   /// </summary>
	   public DisplayProfile Display;

	   /// <summary>
	   /// Assigned only at the end of a successful CreateLogCollection and cleared at its start, so
	   /// a failed build leaves it null rather than pointing at an older collection.
	   /// </summary>
	   public WindowWorkspace LogCollection;
	   /// <summary>
	   /// The window added by the latest Create*Window call; null while that call runs and after it
	   /// fails to add the window.
	   /// </summary>
	   public Window MainWindow;
	   /// <summary>
	   /// Large text area filling most of the window above the button row; it is created with a
	   /// single space as its text and uses HorizontalAlign.None rather than the centring used by
	   /// the buttons.
	   /// </summary>
	   public Button LogText;
	   /// <summary>
	   /// These five buttons share one row beneath LogText in every layout, ordered left to right
	   /// as copy selected, copy all, help, clear, back.
	   /// </summary>
	   public Button CopySelectedButton;
	   public Button CopyAllButton;
	   public Button HelpButton;
      public Button ClearButton;
      public Button BackButton;

	   /// <summary>
	   /// Constructor that also passes a window manager to the base: clears every reference through
	   /// OnLoad first, binds the host when one is given, then reads the profile from window.
	   /// </summary>
	   public LogScreen(WindowManager manager, ScreenHost host) : base(manager, host) {

         // Display stays null unless a host is bound or window is already set when the check below
         // runs.
         Display = null;
		   OnLoad ();

		   if(host != null)
			   BindContext (host);

         // Re-reads the profile; with a host this repeats the value BindContext stored, and
         // without one it uses whatever window the base holds.
         if (window != null)
            Display = window.Profile;
	   }

	   /// <summary>
	   /// Same sequence as the other constructor, without a window manager passed to the base.
	   /// </summary>
	   public LogScreen(ScreenHost host) : base(host){

         Display = null;
         OnLoad ();

		   if(host != null)
			   BindContext (host);

         if (window != null)
            Display = window.Profile;
	   }

	   /// <summary>
	   /// Binds the base to the host, then caches the host's window and that window's profile; the
	   /// host and its GetWindow result must be non-null, because window.Profile is read right
	   /// after and a null window would throw.
	   /// </summary>
	   public void BindContext(ScreenHost host){

         Log2.LogCondition (host != null && host.GetWindow () != null, "");
		   base.BindContext (host);
		   window = host.GetWindow ();

         // Display follows whichever host was bound last, since it is read from the freshly cached
         // window.
         Display = window.Profile;
	   }

	   /// <summary>
	   /// Binds to the host and asks it to show the given screen with this controller, returning
	   /// whatever ShowScreen reports; binding happens on every call, so presenting through another
	   /// host rebinds window and Display.
	   /// </summary>
	   public bool Present(ScreenHost host, ScreenId screen){

         Log2.LogCondition (host != null, "");

			   BindContext (host);
         return host.ShowScreen(screen, this);
	   }

	   /// <summary>
	   /// OnData, OnRedraw and OnEvent are empty overrides, so data, redraw requests and input
	   /// events reaching this screen change nothing here.
	   /// </summary>
	   public override void OnData(object data){
	   }

	   public override void OnRedraw(){
	   }

	   public override void OnEvent(InputEvent inputEvent){
	   }

      /// <summary>
      /// Returns false for every button and snapshot, including presses on the copy, clear and back
      /// buttons built below.
      /// </summary>
      public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
      {
         return false;
      }

      /// <summary>
      /// Builds the log collection on the manager's desktop once the host is ready; true only when
      /// a collection was created. Window or button failures inside that build are logged but do
      /// not make this false, because CreateLogCollection returns the collection whatever the
      /// Create*Window call returned.
      /// </summary>
      public override bool OnHostReady(WindowManager mwin)
      {
         if (mwin == null)
         {
            Log2.LogStep("No mwin");
            return false;
         }

         // When GetDesktop returns null here, the fallback inside CreateLogCollection asks
         // GetDesktop again, gets null and returns null, so this path reports false.
         if (CreateLogCollection(mwin, mwin.GetDesktop()) == null)
            return false;

         return true;
      }

      /// <summary>
      /// Adds a collection named "Log" to popupManager, or to the manager's desktop when
      /// popupManager is null, tags it with the manager's current layout and builds the window for
      /// that layout. Returns null when mwin is null, no desktop is available or AddCollection
      /// fails.
      /// </summary>
      public WindowWorkspace CreateLogCollection(WindowManager mwin, PopupCollectionManager popupManager)
      {

         // Cleared first so every early return leaves LogCollection null.
         LogCollection = null;

         if (mwin == null)
         {
            Log2.LogStep("No mwin");
            return null;
         }

         PopupCollectionManager deskToUse;

         // An explicit collection manager is preferred; the desktop is only fetched when none was
         // passed.
         if (popupManager != null)
            deskToUse = popupManager;
         else
         {
            deskToUse = mwin.GetDesktop();

            if (deskToUse == null)
            {
               Log2.LogStep("Could not get default desktop");
               return null;
            }
         }

         WindowWorkspace collection;

         collection = deskToUse.AddCollection("Log");

         if(collection != null){

            bool layoutDone = false;

            // The collection takes the manager's layout here; the Create*Window method chosen
            // below sets it again to the layout that method builds.
            collection.SetLayout(mwin.GetLayout());

            // Each layout has its own if rather than else-if, and GetLayout is called again for
            // each comparison; layoutDone records whether any branch ran.
            if(mwin.GetLayout() == DisplayProfile.Layout.Desktop){

               CreateDesktopWindow(collection);
               layoutDone = true;
            }

            if(mwin.GetLayout() == DisplayProfile.Layout.PhonePortrait){

               CreatePhonePortraitWindow (collection);
               layoutDone = true;
            }

            if(mwin.GetLayout() == DisplayProfile.Layout.PhoneLandscape){

               CreatePhoneLandscapeWindow(collection);
               layoutDone = true;
            }

            if(mwin.GetLayout() == DisplayProfile.Layout.TabletPortrait){

               CreateTabletPortraitWindow(collection);
               layoutDone = true;
            }

            if(mwin.GetLayout() == DisplayProfile.Layout.TabletLandscape){

               CreateTabletLandscapeWindow (collection);
               layoutDone = true;
            }

            // Any layout other than the five above gets the desktop window, and
            // CreateDesktopWindow then resets the collection's layout to Desktop, replacing the
            // unmatched value set earlier.
            if(!layoutDone){
               CreateDesktopWindow(collection);
               layoutDone = true;
            }
         }else{

               Log2.LogStep("Could not create collection 'Log'");
               return null;
         }

         // Reached after one Create*Window call ran, whether or not it managed to add the window
         // and its buttons.
         LogCollection = collection;
         return collection;
      }

      /// <summary>
      /// Adds the button set for lay to an existing window without creating a new window or
      /// collection, replacing the field references with the new buttons. Returns false only for a
      /// null window; otherwise true, whatever the chosen Add*Buttons call reports.
      /// </summary>
      public bool ApplyLayout(DisplayProfile.Layout lay, Window winToUserOn)
      {

         if (winToUserOn == null)
         {
            Log2.LogNoteF(null);
            return false;
         }

         bool layoutDone = false;

         // Same dispatch as in CreateLogCollection, separate ifs with a desktop fallback, but
         // driven by the caller's lay instead of the manager's layout.
         if (lay == DisplayProfile.Layout.Desktop)
         {
            AddDesktopButtons(winToUserOn);
            layoutDone = true;
         }

         if (lay == DisplayProfile.Layout.PhonePortrait)
         {
            AddPhonePortraitButtons(winToUserOn);
            layoutDone = true;
         }

         if (lay == DisplayProfile.Layout.PhoneLandscape)
         {
            AddPhoneLandscapeButtons(winToUserOn);
            layoutDone = true;
         }

         if (lay == DisplayProfile.Layout.TabletPortrait)
         {
            AddTabletPortraitButtons(winToUserOn);
            layoutDone = true;
         }

         if (lay == DisplayProfile.Layout.TabletLandscape)
         {
            AddTabletLandscapeButtons(winToUserOn);
            layoutDone = true;
         }

         if (!layoutDone)
         {
            AddDesktopButtons(winToUserOn);
            layoutDone = true;
         } 

         return layoutDone;
      }

	   /// <summary>
	   /// Builds the desktop window: 640 by 450 at (0, 30), anchored top-left, with title bar and
	   /// back button, not resizable. Returns null when the workspace refuses the window; otherwise
	   /// returns it even when some buttons failed, which is only logged.
	   /// </summary>
	   public Window CreateDesktopWindow(WindowWorkspace workspace){

		   MainWindow = null;
		   // Options are the same in all five layouts except Y and Height; here Y + Height is 30 +
		   // 450 = 480.
		   Window.WindowOptions qcom = new Window.WindowOptions (){ Style = Window.WindowAnchor2.Standard, X = 0.0f, Y = 30.0f, Width = 640.0f, Height = 450.0f, Anchor = Window.WindowAnchor.TopLeft, ShowTitleBar = true, Resizable = false, ShowBackButton = true, BackgroundTexture = "MWIN_TEXBUT_DEFAULT", TitleTexture = "MWIN_TEXBUT_DEFAULT", TitleOverlay = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Log Entries", BackText = "Back", BWW = null, TitleKey = "Logs_Title", BackKey = "Common_ButtonGoBack", HelpKey = null };

         workspace.SetLayout(DisplayProfile.Layout.Desktop);

		   // MainWindow is reassigned here, so a failed add leaves it null from the reset above.
		   MainWindow = workspace.AddWindow("MainWin", qcom);
		   if(MainWindow == null){
            Log2.LogStep("Could not add window");
			   return null;
		   }

		   // The window tint is white at 0.8 alpha, slightly more opaque than the 0.7 used for the
		   // log text area.
		   MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
		   MainWindow.SetTextScale(1.0f, 1.0f);
		   MainWindow.SetTextAlign (TextRenderer.HorizontalAlign.Centre);
           MainWindow.SetTextOffset(0.0f, 0.0f);

		   // Button failures are only logged; the window is still configured and returned.
		   if(!AddDesktopButtons(MainWindow)){
            Log2.LogStep("Could not add buttons to window");
		   }

         // Only the desktop layout passes true for both SetStretch arguments; the four other
         // layouts pass false for the second. Display must be non-null here.
         if (Display.Options.ScaleToFit)
            MainWindow.SetStretch(true, true);

		   // Controller registration comes last, after the widgets and stretch settings are in
		   // place.
		   MainWindow.SetController (this);
		   return MainWindow;
	   }

	   /// <summary>
	   /// Adds the log area and five buttons for the desktop layout and stores each one in its
	   /// field. All six fields are nulled before the null-window check, so a failed call keeps no
	   /// references to widgets of an earlier window. Every widget is attempted even after an
	   /// earlier one fails; creationOk only collects failures, and widgets that were created stay
	   /// assigned.
	   /// </summary>
	   public bool AddDesktopButtons(Window targetWindow){

		   LogText = null;
		   CopySelectedButton = null;
		   CopyAllButton = null;
		   HelpButton = null;
         ClearButton = null;
         BackButton = null;

		   if(targetWindow == null){
            Log2.LogStep("No window");
		   	return false;
		   }

		   bool creationOk = true;

         // The log area spans x 10 to 630 and y 5 to 395 in the 640-wide window; the button row
         // starts at y 405, leaving a 10-unit gap.
         LogText = targetWindow.GetButtons().AddButton("Log", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " ", 10.0f, 5.0f, 620.0f, 390.0f);
		   if(LogText != null){
		   	LogText.SetFontName("Main");
		   	LogText.SetColour(1.0f, 1.0f, 1.0f, 0.7f);
            LogText.SetTextScale (0.9f, 0.9f);
			LogText.SetTextAlign(TextRenderer.HorizontalAlign.None);
		   } else
		   	creationOk = false;

         // Row, left to right: copy selected 15–205, copy all 225–360, help 375–405, clear
         // 490–550, back 565–625, all 35 high and ending at y 440 inside the 450-high window.
         CopySelectedButton = targetWindow.GetButtons().AddButton("CopySel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy selected line(s)", 15.0f, 405.0f, 190.0f, 35.0f);
		   if(CopySelectedButton != null){
		   	CopySelectedButton.SetFontName("Main");
		   	CopySelectedButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            CopySelectedButton.SetTextScale (1.0f, 1.0f);
			CopySelectedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
         CopySelectedButton.SetTextKey("Logs_CopySel");
		   } else
		   	creationOk = false;

		   CopyAllButton = targetWindow.GetButtons().AddButton("CopyAll", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy all lines", 225.0f, 405.0f, 135.0f, 35.0f);
		   if(CopyAllButton != null){
		   	CopyAllButton.SetFontName("Main");
            CopyAllButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            CopyAllButton.SetTextScale(1.0f, 1.0f);
         CopyAllButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
         CopyAllButton.SetTextKey("Logs_CopyAll");

		   } else
			   creationOk = false;

		   HelpButton = targetWindow.GetButtons().AddButton("Help", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 375.0f, 405.0f, 30.0f, 35.0f);
		   if(HelpButton != null){
			   HelpButton.SetFontName("Main");
			   HelpButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
			   HelpButton.SetTextScale(1.0f, 1.0f);
			   HelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);

		   } else
			   creationOk = false;

         ClearButton = targetWindow.GetButtons().AddButton("Clear", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Clear", 490.0f, 405.0f, 60.0f, 35.0f);
         if (ClearButton != null)
         {
            // Only the desktop layout pins the clear and back buttons; the other layouts leave
            // them unpinned.
            ClearButton.SetPinned(true);
            ClearButton.SetFontName("Main");
            ClearButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            ClearButton.SetTextScale(1.0f, 1.0f);
            ClearButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            ClearButton.SetTextKey("Logs_Clear");

         }
         else
            creationOk = false;

		   BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 565.0f, 405.0f, 60.0f, 35.0f);
		   if(BackButton != null){
            BackButton.SetPinned(true);
			BackButton.SetFontName("Main");
			BackButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
			BackButton.SetTextScale(1.0f, 1.0f);
			BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
		        BackButton.SetTextKey("Common_ButtonGoBack");

		   } else
			   creationOk = false;

		   // One log line covers all failures and does not say which widget was missing.
		   if(!creationOk){
			   Log2.LogStep("Could not add button(s) to window");
			   return false;
		   }

		   return true;
	   }

		/// <summary>
		/// Phone portrait window: 640 by 430 at (0, 50), bottom edge at 480 like the desktop
		/// window, with the same options and failure handling as CreateDesktopWindow.
		/// </summary>
		public Window CreatePhonePortraitWindow(WindowWorkspace workspace){

		   MainWindow = null;
		   Window.WindowOptions qcom = new Window.WindowOptions (){ Style = Window.WindowAnchor2.Standard, X = 0.0f, Y = 50.0f, Width = 640.0f, Height = 430.0f, Anchor = Window.WindowAnchor.TopLeft, ShowTitleBar = true, Resizable = false, ShowBackButton = true, BackgroundTexture = "MWIN_TEXBUT_DEFAULT", TitleTexture = "MWIN_TEXBUT_DEFAULT", TitleOverlay = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Log Entries", BackText = "Back", BWW = null, TitleKey = "Logs_Title", BackKey = "Common_ButtonGoBack", HelpKey = null };

         workspace.SetLayout(DisplayProfile.Layout.PhonePortrait);

		   MainWindow = workspace.AddWindow("MainWin", qcom);

		   if(MainWindow == null){
            Log2.LogStep("Could not add window");
			   return null;
		   }

		   MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
		   MainWindow.SetTextScale(1.0f, 1.0f);
		   MainWindow.SetTextAlign (TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0.0f, 0.0f);

		   if(!AddPhonePortraitButtons(MainWindow)){
            Log2.LogStep("Could not add buttons to window");
		   }

         if (Display.Options.ScaleToFit)
            MainWindow.SetStretch(true, false);

		   MainWindow.SetController (this);
		   return MainWindow;
		}

		/// <summary>
		/// Phone portrait buttons, with the same reset, attempt-all and creationOk rules as
		/// AddDesktopButtons.
		/// </summary>
		public bool AddPhonePortraitButtons(Window targetWindow){

		   LogText = null;
		   CopySelectedButton = null;
		   CopyAllButton = null;
		   HelpButton = null;
         ClearButton = null;
         BackButton = null;

		   if(targetWindow == null){
            Log2.LogStep("No window");
			   return false;
		   }

		   bool creationOk = true;

         // Log area y 5 to 370; the text scale is 0.75 by 0.9 here and in the other non-desktop
         // layouts, against 0.9 by 0.9 on desktop.
         LogText = targetWindow.GetButtons().AddButton("Log", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " ", 10.0f, 5.0f, 620.0f, 365.0f);
		   if(LogText != null){
            LogText.SetFontName("Main");
            LogText.SetColour(1.0f, 1.0f, 1.0f, 0.7f);
            LogText.SetTextScale(0.75f, 0.9f);
            LogText.SetTextAlign(TextRenderer.HorizontalAlign.None);
		   } else
			   creationOk = false;


         // Row at y 380, 45 high, ending at 425 in the 430-high window: copy selected 10–210, copy
         // all 220–345, help 355–415, clear 430–525, back 535–630.
         CopySelectedButton = targetWindow.GetButtons().AddButton("CopySel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy Selected", 10.0f, 380.0f, 200.0f, 45.0f);
         if (CopySelectedButton != null)
         {
            // Auto-fit is turned on for every button in this row except back.
            CopySelectedButton.SetAutoFit(true);
            CopySelectedButton.SetFontName("Main");
            CopySelectedButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            CopySelectedButton.SetTextScale(1.0f, 1.0f);
            CopySelectedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            CopySelectedButton.SetTextKey("Log_CopySel");
         }
         else
            creationOk = false;

         CopyAllButton = targetWindow.GetButtons().AddButton("CopyAll", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy All", 220.0f, 380.0f, 125.0f, 45.0f);
         if (CopyAllButton != null)
         {
            CopyAllButton.SetAutoFit(true);
            CopyAllButton.SetFontName("Main");
            CopyAllButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            CopyAllButton.SetTextScale(1.0f, 1.0f);
            CopyAllButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            CopyAllButton.SetTextKey("Log_CopyAll");

         }
         else
            creationOk = false;

         HelpButton = targetWindow.GetButtons().AddButton("Help", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 355.0f, 380.0f, 60.0f, 45.0f);
         if (HelpButton != null)
         {
            HelpButton.SetAutoFit(true);
            HelpButton.SetFontName("Main");
            HelpButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            HelpButton.SetTextScale(1.0f, 1.0f);
            HelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
         }
         else
            creationOk = false;

         ClearButton = targetWindow.GetButtons().AddButton("Clear", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Clear", 430.0f, 380.0f, 95.0f, 45.0f);
         if (ClearButton != null)
         {
            ClearButton.SetAutoFit(true);
            ClearButton.SetFontName("Main");
            ClearButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            ClearButton.SetTextScale(1.0f, 1.0f);
            ClearButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            ClearButton.SetTextKey("Logs_Clear");
         }
         else
            creationOk = false;

		   BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535.0f, 380.0f, 95.0f, 45.0f);
		   if(BackButton != null){
			   BackButton.SetFontName("Main");
			   BackButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
			   BackButton.SetTextScale(1.0f, 1.0f);
			   BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            BackButton.SetTextKey("Common_ButtonGoBack");

		   } else
			   creationOk = false;

		   if(!creationOk){
            Log2.LogStep("Could not add button(s) to window");
			   return false;
		   }

		   return true;
		}

		/// <summary>
		/// Phone landscape window: 640 by 425 at (0, 55), bottom edge at 480; otherwise built like
		/// the phone portrait window.
		/// </summary>
		public Window CreatePhoneLandscapeWindow(WindowWorkspace workspace){

		   MainWindow = null;
		   Window.WindowOptions qcom = new Window.WindowOptions (){ Style = Window.WindowAnchor2.Standard, X = 0.0f, Y = 55.0f, Width = 640.0f, Height = 425.0f, Anchor = Window.WindowAnchor.TopLeft, ShowTitleBar = true, Resizable = false, ShowBackButton = true, BackgroundTexture = "MWIN_TEXBUT_DEFAULT", TitleTexture = "MWIN_TEXBUT_DEFAULT", TitleOverlay = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Log Entries", BackText = "Back", BWW = null, TitleKey = "Logs_Title", BackKey = "Common_ButtonGoBack", HelpKey = null };

         workspace.SetLayout(DisplayProfile.Layout.PhoneLandscape);

		   MainWindow = workspace.AddWindow("MainWin", qcom);

		   if(MainWindow == null){
            Log2.LogStep("Could not add window");
			   return null;
		   }

		   MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
		   MainWindow.SetTextScale(1.0f, 1.0f);
		   MainWindow.SetTextAlign (TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0.0f, 0.0f);

		   if(!AddPhoneLandscapeButtons(MainWindow)){
            Log2.LogStep("Could not add buttons to window");
		   }

         if (Display.Options.ScaleToFit)
            MainWindow.SetStretch(true, false);

		   MainWindow.SetController (this);
		   return MainWindow;
		}

		/// <summary>
		/// Phone landscape buttons, with the same reset and failure rules as AddDesktopButtons; no
		/// button here uses auto-fit or pinning.
		/// </summary>
		public bool AddPhoneLandscapeButtons(Window targetWindow){

		   LogText = null;
		   CopySelectedButton = null;
		   CopyAllButton = null;
		   HelpButton = null;
         ClearButton = null;
         BackButton = null;

		   if(targetWindow == null){
            Log2.LogStep("No window");
			   return false;
		   }

		   bool creationOk = true;

         // Log area y 5 to 360; the row below starts at 370, 45 high, ending at 415 in the
         // 425-high window.
         LogText = targetWindow.GetButtons().AddButton("Log", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " ", 10.0f, 5.0f, 620.0f, 355.0f);
		   if(LogText != null){
            LogText.SetFontName("Main");
            LogText.SetColour(1.0f, 1.0f, 1.0f, 0.7f);
            LogText.SetTextScale(0.75f, 0.9f);
            LogText.SetTextAlign(TextRenderer.HorizontalAlign.None);
		   } else
			   creationOk = false;


         // Row, left to right: copy selected 15–190, copy all 200–340, help 350–405, clear
         // 445–530, back 540–625.
         CopySelectedButton = targetWindow.GetButtons().AddButton("CopySel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy Selected", 15.0f, 370.0f, 175.0f, 45.0f);
		   if(CopySelectedButton != null){
			   CopySelectedButton.SetFontName("Main");
			   CopySelectedButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
			   CopySelectedButton.SetTextScale(1.0f, 1.0f);
			   CopySelectedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
		        CopySelectedButton.SetTextKey("Log_CopySel");
		   } else
			   creationOk = false;


		   CopyAllButton = targetWindow.GetButtons().AddButton("CopyAll", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy All", 200.0f, 370.0f, 140.0f, 45.0f);
		   if(CopyAllButton != null){
			   CopyAllButton.SetFontName("Main");
			   CopyAllButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
			   CopyAllButton.SetTextScale(1.0f, 1.0f);
			   CopyAllButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            CopyAllButton.SetTextKey("Log_CopyAll");

		   } else
			   creationOk = false;


		   HelpButton = targetWindow.GetButtons().AddButton("Help", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 350.0f, 370.0f, 55.0f, 45.0f);
         if (HelpButton != null)
         {
            HelpButton.SetFontName("Main");
            HelpButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            HelpButton.SetTextScale(1.0f, 1.0f);
            HelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);

         }
         else
            creationOk = false;

         ClearButton = targetWindow.GetButtons().AddButton("Clear", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Clear", 445.0f, 370.0f, 85.0f, 45.0f);
         if (ClearButton != null)
         {
            ClearButton.SetFontName("Main");
            ClearButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            ClearButton.SetTextScale(1.0f, 1.0f);
            ClearButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            ClearButton.SetTextKey("Logs_Clear");

         }
         else
            creationOk = false;

		   BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 540.0f, 370.0f, 85.0f, 45.0f);
		   if(BackButton != null){
			   BackButton.SetFontName("Main");
			   BackButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
			   BackButton.SetTextScale(1.0f, 1.0f);
			   BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            BackButton.SetTextKey("Common_ButtonGoBack");
		   } else
			   creationOk = false;

		   if(!creationOk){
            Log2.LogStep("Could not add button(s) to window");
			   return false;
		   }

		   return true;
		}

		/// <summary>
		/// Tablet portrait window: 640 by 450 at (0, 35), so its bottom edge is at 485 rather than
		/// the 480 of the desktop and phone windows.
		/// </summary>
		public Window CreateTabletPortraitWindow(WindowWorkspace workspace){

		   MainWindow = null;
		   Window.WindowOptions qcom = new Window.WindowOptions (){ Style = Window.WindowAnchor2.Standard, X = 0.0f, Y = 35.0f, Width = 640.0f, Height = 450.0f, Anchor = Window.WindowAnchor.TopLeft, ShowTitleBar = true, Resizable = false, ShowBackButton = true, BackgroundTexture = "MWIN_TEXBUT_DEFAULT", TitleTexture = "MWIN_TEXBUT_DEFAULT", TitleOverlay = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Log Entries", BackText = "Back", BWW = null, TitleKey = "Logs_Title", BackKey = "Common_ButtonGoBack", HelpKey = null };

         workspace.SetLayout(DisplayProfile.Layout.TabletPortrait);

		   MainWindow = workspace.AddWindow("MainWin", qcom);

		   if(MainWindow == null){
            Log2.LogStep("Could not add window");
			   return null;
		   }

		   MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
		   MainWindow.SetTextScale(1.0f, 1.0f);
		   MainWindow.SetTextAlign (TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0.0f, 0.0f);

		   if(!AddTabletPortraitButtons(MainWindow)){
            Log2.LogStep("Could not add buttons to window");
		   }

         if (Display.Options.ScaleToFit)
            MainWindow.SetStretch(true, false);

		   MainWindow.SetController (this);
		   return MainWindow;
		}

		/// <summary>
		/// Tablet portrait buttons, with the same reset and failure rules as AddDesktopButtons.
		/// </summary>
		public bool AddTabletPortraitButtons(Window targetWindow){

		   LogText = null;
		   CopySelectedButton = null;
		   CopyAllButton = null;
		   HelpButton = null;
         ClearButton = null;
         BackButton = null;

		   if(targetWindow == null){
            Log2.LogStep("No window");
			   return false;
		   }

		  
		   bool creationOk = true;

		   // Log area y 5 to 405; the 30-high row at y 410 ends at 440 in the 450-high window.
		   LogText = targetWindow.GetButtons().AddButton("Log", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " ", 10.0f, 5.0f, 620.0f, 400.0f);
		   if(LogText != null){
			   LogText.SetFontName("Main");
			   LogText.SetColour(1.0f, 1.0f, 1.0f, 0.7f);
            LogText.SetTextScale(0.75f, 0.9f);
            LogText.SetTextAlign(TextRenderer.HorizontalAlign.None);

		   } else
			   creationOk = false;

         // Row: copy selected 10–210, copy all 220–365, help 375–420, clear 450–535, back 545–630;
         // auto-fit is on for the first three only.
         CopySelectedButton = targetWindow.GetButtons().AddButton("CopySel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy Selected", 10.0f, 410.0f, 200.0f, 30.0f);
         if (CopySelectedButton != null)
         {
            CopySelectedButton.SetAutoFit(true);
            CopySelectedButton.SetFontName("Main");
            CopySelectedButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            CopySelectedButton.SetTextScale(1.0f, 1.0f);
            CopySelectedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            CopySelectedButton.SetTextKey("Log_CopySel");

         }
         else
            creationOk = false;

         CopyAllButton = targetWindow.GetButtons().AddButton("CopyAll", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy All", 220.0f, 410.0f, 145.0f, 30.0f);
         if (CopyAllButton != null)
         {
            CopyAllButton.SetAutoFit(true);
            CopyAllButton.SetFontName("Main");
            CopyAllButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            CopyAllButton.SetTextScale(1.0f, 1.0f);
            CopyAllButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            CopyAllButton.SetTextKey("Log_CopyAll");

         }
         else
            creationOk = false;

         HelpButton = targetWindow.GetButtons().AddButton("Help", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 375.0f, 410.0f, 45.0f, 30.0f);
         if (HelpButton != null)
         {
            HelpButton.SetAutoFit(true);
            HelpButton.SetFontName("Main");
            HelpButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            HelpButton.SetTextScale(1.0f, 1.0f);
            HelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);

         }
         else
            creationOk = false;

         ClearButton = targetWindow.GetButtons().AddButton("Clear", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Clear", 450.0f, 410.0f, 85.0f, 30.0f);
         if (ClearButton != null)
         {
            ClearButton.SetFontName("Main");
            ClearButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            ClearButton.SetTextScale(1.0f, 1.0f);
            ClearButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            ClearButton.SetTextKey("Logs_Clear");

         }
         else
            creationOk = false;

		   BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 545.0f, 410.0f, 85.0f, 30.0f);
		   if(BackButton != null){
			   BackButton.SetFontName("Main");
			   BackButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
			   BackButton.SetTextScale(1.0f, 1.0f);
			   BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);

            BackButton.SetTextKey("Common_ButtonGoBack");

		   } else
			   creationOk = false;

		   if(!creationOk){
            Log2.LogStep("Could not add button(s) to window");
			   return false;
		   }

		   return true;
		}

		/// <summary>
		/// Tablet landscape window: 640 by 445 at (0, 40), bottom edge at 485 like tablet portrait.
		/// </summary>
		public Window CreateTabletLandscapeWindow(WindowWorkspace workspace){

		   MainWindow = null;
		   Window.WindowOptions qcom = new Window.WindowOptions (){ Style = Window.WindowAnchor2.Standard, X = 0.0f, Y = 40.0f, Width = 640.0f, Height = 445.0f, Anchor = Window.WindowAnchor.TopLeft, ShowTitleBar = true, Resizable = false, ShowBackButton = true, BackgroundTexture = "MWIN_TEXBUT_DEFAULT", TitleTexture = "MWIN_TEXBUT_DEFAULT", TitleOverlay = null, BWT = "MWIN_TEXBUT_NONE", FontName = "Main", Title = "Log Entries", BackText = "Back", BWW = null, TitleKey = "Logs_Title", BackKey = "Common_ButtonGoBack", HelpKey = null };

         workspace.SetLayout(DisplayProfile.Layout.TabletLandscape);

		   MainWindow = workspace.AddWindow("MainWin", qcom);

		   if(MainWindow == null){
            Log2.LogStep("Could not add window");
			   return null;
		   }

		   MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
		   MainWindow.SetTextScale(1.0f, 1.0f);
		   MainWindow.SetTextAlign (TextRenderer.HorizontalAlign.Centre);
            MainWindow.SetTextOffset(0.0f, 0.0f);

		   if(!AddTabletLandscapeButtons(MainWindow)){
            Log2.LogStep("Could not add buttons to window");
		   }

         if (Display.Options.ScaleToFit)
            MainWindow.SetStretch(true, false);

		   MainWindow.SetController (this);
		   return MainWindow;
		}

		/// <summary>
		/// Tablet landscape buttons, with the same reset and failure rules as AddDesktopButtons;
		/// this is the only layout that turns on auto-fit for all five buttons, back included.
		/// </summary>
		public bool AddTabletLandscapeButtons(Window targetWindow){

		   LogText = null;
		   CopySelectedButton = null;
		   CopyAllButton = null;
		   HelpButton = null;
         ClearButton = null;
         BackButton = null;

		   if(targetWindow == null){
            Log2.LogStep("No window");
			   return false;
		   }

		   bool creationOk = true;

		   // Log area y 5 to 395; the 35-high row at y 400 ends at 435 in the 445-high window.
		   LogText = targetWindow.GetButtons().AddButton("Log", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", " ", 10.0f, 5.0f, 620.0f, 390.0f);
		   if(LogText != null){
			   LogText.SetFontName("Main");
			   LogText.SetColour(1.0f, 1.0f, 1.0f, 0.7f);
			   LogText.SetTextScale(0.75f, 0.9f);
			   LogText.SetTextAlign(TextRenderer.HorizontalAlign.None);

		   } else
			   creationOk = false;

		   // Row: copy selected 10–180, copy all 190–305, help 315–360, clear 470–545, back
		   // 555–630.
		   CopySelectedButton = targetWindow.GetButtons().AddButton("CopySel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy Selected", 10.0f, 400.0f, 170.0f, 35.0f);
         if (CopySelectedButton != null)
         {
            CopySelectedButton.SetAutoFit(true);
            CopySelectedButton.SetFontName("Main");
            CopySelectedButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            CopySelectedButton.SetTextScale(1.0f, 1.0f);
            CopySelectedButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            CopySelectedButton.SetTextKey("Log_CopySel");
         }
         else
            creationOk = false;

		   CopyAllButton = targetWindow.GetButtons().AddButton("CopyAll", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Copy All", 190.0f, 400.0f, 115.0f, 35.0f);
         if (CopyAllButton != null)
         {
            CopyAllButton.SetAutoFit(true);
            CopyAllButton.SetFontName("Main");
            CopyAllButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            CopyAllButton.SetTextScale(1.0f, 1.0f);
            CopyAllButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            CopyAllButton.SetTextKey("Log_CopyAll");
         }
         else
            creationOk = false;

		   HelpButton = targetWindow.GetButtons().AddButton("Help", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 315.0f, 400.0f, 45.0f, 35.0f);
		   if(HelpButton != null){
            HelpButton.SetAutoFit(true);
            HelpButton.SetFontName("Main");
            HelpButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            HelpButton.SetTextScale(1.0f, 1.0f);
            HelpButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);

		   } else
			   creationOk = false;

         ClearButton = targetWindow.GetButtons().AddButton("Clear", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Clear", 470.0f, 400.0f, 75.0f, 35.0f);
         if (ClearButton != null)
         {
            ClearButton.SetAutoFit(true);
            ClearButton.SetFontName("Main");
            ClearButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
            ClearButton.SetTextScale(1.0f, 1.0f);
            ClearButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            ClearButton.SetTextKey("Logs_Clear");

         }
		   else
			   creationOk = false;

		   BackButton = targetWindow.GetButtons().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 555.0f, 400.0f, 75.0f, 35.0f);
		   if(BackButton != null){
			   BackButton.SetAutoFit(true);
			   BackButton.SetFontName("Main");
			   BackButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
			   BackButton.SetTextScale(1.0f, 1.0f);
			   BackButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            BackButton.SetTextKey("Common_ButtonGoBack");

		   } else
			   creationOk = false;

		   if(!creationOk){
			   Log2.LogStep("Could not add button(s) to window");
			   return false;
		   }
		   return true;
		}

	   /// <summary>
	   /// Resets the collection, the window and all six widget references to null; both
	   /// constructors call it before binding, so a new screen holds no widgets until a build
	   /// method runs.
	   /// </summary>
	   public override void OnLoad(){
		   LogCollection = null;
		   MainWindow = null;
		   LogText = null;
		   CopySelectedButton = null;
		   CopyAllButton = null;
		   HelpButton = null;
         ClearButton = null;
         BackButton = null;
	   }


   }

}
