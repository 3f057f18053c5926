using App.Widgets;
using Utilities;

namespace App.Boards
  {
  /**
  * @brief Create a new contact
  *
  * This screen shows a dialog with which the user
  * can enter a new contact
  */
  public class ContactsNewScreen : Control
    {
    /**
    * @brief Display profile of the window we run under
    */
    public DisplayProfile Profile;

    /**
    * @brief Collection holding the new contact dialog
    */
    public WindowWorkspace CurrentPage;

    /**
    * @brief Window holding the new contact dialog
    */
    public Window MainWindow;

    /**
    * @brief Pointer to the widget representing a button
    *
    * This points to the widget that we use to add
    * an "Ok" button with which we can create the
    * new contact, or go back to the previous
    * window
    */
    public Button OkButton = null;
    
    /**
    * @brief Pointer to the widget representing a simple piece of text
    *
    * This points to the widget that we use
    * to put "First Name" on
    */
    public Button FirstNameLabel = null;
    
    /**
    * @brief Pointer to the widget representing an edit-able piece of text
    *
    * This points to the widget that we use to put the
    * new contacts "First Name" on
    */
    public Button FirstNameField = null;
    
    /**
    * @brief Pointer to the widget representing a simple piece of text
    *
    * This points to the widget that we use
    * to put "Last Name" on
    */
    public Button LastNameLabel = null;
    
    /**
    * @brief Pointer to the widget representing an edit-able piece of text
    *
    * This points to the widget that we use to put the
    * new contacts "Last Name" on
    */
    public Button LastNameField = null;
    
    /**
    * @brief Pointer to the widget representing a simple piece of text
    *
    * This points to the widget that we use
    * to put "E-Mail" on
    */
    public Button EmailLabel = null;
    
    /**
    * @brief Pointer to the widget representing an edit-able piece of text
    *
    * This points to the widget that we use to put the
    * new contacts "E-Mail" on
    */
    public Button EmailField = null;

    /**
    * @brief Pointer to the widget representing a simple piece of text
    *
    * This points to the widget that we use
    * to put "Required" on; this tells the user
    * that the fields with ( * ) behind it
    * are requireds
    */
    public Button RequiredLabel = null;
    
    /**
    * @brief Pointer to the widget representing a button
    *
    * This points to the widget that we use to add
    * a "Paste" button with which we can paste text
    * into the E-Mail field
    */
    public Button PasteEmailButton = null;

    /**
    * @brief Constructor for the new contact screen
    *
    * @param e The window manager to run under; sent along to base constructor
    * @param f Screen host to bind to; may be null
    */
    public ContactsNewScreen(WindowManager e, ScreenHost f) : base(e, f)
      {
      // Profile starts null and stays null unless a window is found below. OnLoad only clears the
      // page, window and widget references, so it is safe to run before any host is bound.
      Profile = null;
      OnLoad();
      // The host is optional here. Without one, the screen keeps whatever window the base
      // constructor set.
      if (f != null)
        {
        BindContext(f);
        }
      // window belongs to the base class. It may already be set by the base constructor even when
      // no host is passed, so Profile is read from it in either case.
      if (window != null)
        {
        Profile = window.Profile;
        }
      }
    
    /**
    * @brief Constructor for the new contact screen
    *
    * @param e Screen host to bind to; sent along to base constructor
    */
    public ContactsNewScreen(ScreenHost e) : base(e)
      {
      // Same sequence as the two-argument constructor: reset Profile, clear references, bind if
      // possible, then take Profile from the window.
      Profile = null;
      OnLoad();
      if (e != null)
        {
        BindContext(e);
        }
      if (window != null)
        {
        Profile = window.Profile;
        }
      }

    /**
    * @brief Bind the screen to a screen host
    *
    * This method allows us to set the screen host
    * after constructing the object if
    * we cannot do so at construction-time
    * @param e Screen host to bind to
    */
    public void BindContext(ScreenHost e)
      {
      // Both the host and its window are expected to be non-null here. The lines below dereference
      // e without any further test.
      global::Utilities.Log2.LogCondition(e != null && e.GetWindow() != null, "");
      base.BindContext(e);
      // The window is taken from the host after the base bind, so Profile always follows the host
      // most recently bound.
      window = e.GetWindow();
      
      Profile = window != null ? window.Profile : null;
      }

    /**
    * @brief Bind the screen to a screen host and enter a screen
    *
    * @param e Screen host to bind to
    * @param f Screen to enter
    * @return The result of entering the screen
    */
    public bool BindSession(ScreenHost e, global::App.Core.ScreenId f)
      {
      // The host must be non-null. It is used to enter the screen right after binding.
      global::Utilities.Log2.LogCondition(e != null, "");
      
      // Binding comes before EnterScreen so that window and Profile are already set when the
      // screen is entered.
      BindContext(e);
      
      return e.EnterScreen(f, (Control)this);
      }
      
    /**
    * @brief Called when data is passed to the screen
    *
    * @param e The data
    */
    public override void OnData(object e)
      {
      }
      
    /**
    * @brief Called when the screen needs redrawing
    */
    public override void OnRedraw()
      {
      }
      
    /**
    * @brief Called when an input event arrives
    *
    * @param e The input event
    */
    public override void OnEvent(InputEvent e)
      {
      }
      
    /**
    * @brief Called when one of the widgets of the screen gets touched
    *
    * @param e Widget that got touched
    * @param f Touch parameters
    */
    public override bool OnCommand(Button e, Button.ButtonSnapshot f)
      {
      // No widget touch is acted on here; every command returns false.
      return false;
      }

    /**
    * @brief Add a default "new" collection of nice dialog with contact information
    *
    * This adds a collection that shows a nice dialog in the middle of the
    * screen, this is user to create new contacts
    * @return True if the collection was created, false if not
    */
    public override bool OnHostReady(WindowManager e)
      {
      // Without a window manager there is no layout or desktop to build on.
      if (e == null)
        {
        global::Utilities.Log2.LogStep("No mwin");
        return false;
        }
      // The manager's default desktop is passed explicitly. CreatePageFor falls back to the same
      // desktop when given null.
      if (CreatePageFor(e, e.GetDefaultDesktop()) == null)
        {
        return false;
        }
      return true;
      }
      
    /**
    * @brief Add a default "new" collection of nice dialog with contact information
    *
    * This adds a collection that shows a nice dialog in the middle of the
    * screen, this is user to create new contacts
    * @return Pointer to the collection if it was created, null if not
    */
    public WindowWorkspace CreatePageFor(WindowManager e, PopupCollectionManager fdesktop)
      {
      // The page is cleared first, so any early return leaves CurrentPage null instead of pointing
      // at an older collection.
      CurrentPage = null;
      
      if (e == null)
        {
        global::Utilities.Log2.LogStep("No mwin");
        return null;
        }
      
      PopupCollectionManager desktop;
      
      // A desktop supplied by the caller takes precedence. The default desktop is looked up only
      // when none is given.
      if (fdesktop != null)
        {
        desktop = fdesktop;
        }
      else
        {
        desktop = e.GetDefaultDesktop();
        if (desktop == null)
          {
          global::Utilities.Log2.LogStep("Could not get default desktop");
          return null;
          }
        }
      
      // The collection is always named "New", whichever desktop it is added to.
      WindowWorkspace newc = desktop.AddCollection("New");
      
      if (newc != null)
        {
        bool addok = false;

        // The collection takes the manager's layout first. Each Build*Window method then sets its
        // own layout on it again.
        newc.SetLayout(e.GetLayout());
        // These checks compare the same value, so at most one of them matches. The addok flag
        // tracks whether any did.
        if (e.GetLayout() == global::Utilities.DisplayProfile.Layout.Generic)
          {
          BuildDesktopWindow(newc);
          addok = true;
          }

        if (e.GetLayout() == global::Utilities.DisplayProfile.Layout.PhonePortrait)
          {
          BuildPhonePortraitWindow(newc);
          addok = true;
          }

        if (e.GetLayout() == global::Utilities.DisplayProfile.Layout.PhoneLandscape)
          {
          BuildPhoneLandscapeWindow(newc);
          addok = true;
          }

        if (e.GetLayout() == global::Utilities.DisplayProfile.Layout.TabletPortrait)
          {
          BuildTabletPortraitWindow(newc);
          addok = true;
          }

        if (e.GetLayout() == global::Utilities.DisplayProfile.Layout.TabletLandscape)
          {
          BuildTabletLandscapeWindow(newc);
          addok = true;
          }

        // Layouts not listed above fall back to the desktop window, so a collection always gets a
        // window-building attempt.
        if (!addok)
          {
          BuildDesktopWindow(newc);
          addok = true;
          }
        }
      else
        {
        global::Utilities.Log2.LogStep("Could not create collection 'New'");
        return null;
        }
      
      // CurrentPage is set only once the collection exists. The window inside it may still have
      // failed to build, which is only logged.
      CurrentPage = newc;
      return newc;
      }
    
    /**
    * @brief Add new contact dialog for a layout
    *
    * This takes the main window and adds everything that
    * the dialog needs based on the supplied layout.
    * This method figures out which layout we're using and adds one of
    * AddDesktopControls(), AddPhonePortraitControls(), AddPhoneLandscapeControls(),
    * AddTabletPortraitControls() or AddTabletLandscapeControls() to do the dirty work.
    * @param e The device layout to add
    * @param f Window to add the new contact dialog to
    * @return True if the construction worked, false if not
    */
    public bool ApplyLayout(DisplayProfile.Layout e, Window f)
      {
      // A null window is the only case that returns false.
      if (f == null)
        {
        global::Utilities.Log2.LogNoteF(null);
        return false;
        }
      
      // Same dispatch as CreatePageFor, but it adds widgets to an existing window instead of
      // building a new one.
      bool addok = false;

      if (e == global::Utilities.DisplayProfile.Layout.Generic)
        {
        AddDesktopControls(f);
        addok = true;
        }

      if (e == global::Utilities.DisplayProfile.Layout.PhonePortrait)
        {
        AddPhonePortraitControls(f);
        addok = true;
        }

      if (e == global::Utilities.DisplayProfile.Layout.PhoneLandscape)
        {
        AddPhoneLandscapeControls(f);
        addok = true;
        }

      if (e == global::Utilities.DisplayProfile.Layout.TabletPortrait)
        {
        AddTabletPortraitControls(f);
        addok = true;
        }

      if (e == global::Utilities.DisplayProfile.Layout.TabletLandscape)
        {
        AddTabletLandscapeControls(f);
        addok = true;
        }

      // Unknown layouts get the desktop widgets, so the result is true whenever the window is
      // non-null.
      if (!addok)
        {
        AddDesktopControls(f);
        addok = true;
        }

      return addok;
      }

    /**
    * @brief Add new contact "desktop" layout
    *
    * This adds a window to a collection that contains the New Contact dialog
    * in the desktop layout
    * @return Pointer to the window if it was added, null if not
    */
    public Window BuildDesktopWindow(WindowWorkspace e)
      {
      // Cleared first so that a failed AddWindow leaves MainWindow null rather than stale.
      MainWindow = null;
      
      // The window is centred on a 640 x 480 area: (640 - 315) / 2 = 162.5 and (480 - 275) / 2 =
      // 102.5.
      Window.WindowOptions wp = new Window.WindowOptions()
        {
        WindowPosition = global::App.Widgets.Window.WindowAnchor2.Standard,
        WindowX = 162.5f,
        WindowY = 102.5f,
        WindowWidth = 315f,
        WindowHeight = 275f,
        MaxWindowWidthType = global::App.Widgets.Window.WindowAnchor.Plain,
        Movable = true,
        ResizeMovable = false,
        Closable = true,
        TextureName = "MWIN_TEXBUT_DEFAULT",
        DialogTitleTextureName = "MWIN_TEXBUT_DEFAULT",
        TitleOverlayName = null,
        GoBackTextureName = "MWIN_TEXBUT_DEFAULT",
        Layer = "Main",
        Title = "Create New Contact",
        GoBackText = "Back",
        GoBackIcon = null,
        TranslateCaption = "ContactsNew_Title",
        TranslateGoBackText = "Common_ButtonGoBack",
        HelpText = null
        };

      // The collection is switched to the Desktop layout here, whatever layout CreatePageFor set
      // on it before.
      e.SetLayout(global::Utilities.DisplayProfile.Layout.Desktop);
      MainWindow = e.AddWindow("MainWin", in wp);
      
      if (MainWindow == null)
        {
        global::Utilities.Log2.LogStep("Could not add window");
        return null;
        }

      MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
      MainWindow.SetTextScale(1.0f, 1.0f);
      MainWindow.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
      MainWindow.SetScrollOffset(0.0f, 0.0f);
      
      // Missing widgets are only logged. The window is still owned and returned, possibly with
      // some widgets absent.
      if (!AddDesktopControls(MainWindow))
        {
        global::Utilities.Log2.LogStep("Could not add buttons to window");
        }
      
      // Ownership is set last, after all widgets are in place.
      MainWindow.SetOwner((Control)this);
      
      return MainWindow;
      }
    
    /**
    * @brief Add widgets for "desktop" layout
    *
    * This adds widgets that make up the New Contact window on
    * the desktop layout
    * @return True if the widgets could be added, false if not
    */
    public bool AddDesktopControls(Window e)
      {
      // Every reference is reset first, so a widget that fails to add is left null, not pointing
      // at a widget from an earlier build.
      OkButton = null;
      FirstNameLabel = null;
      FirstNameField = null;
      LastNameLabel = null;
      LastNameField = null;
      EmailLabel = null;
      EmailField = null;
      RequiredLabel = null;
      PasteEmailButton = null;

      if (e == null)
        {
        global::Utilities.Log2.LogStep("No window");
        return false;
        }

      // f records any failure. All widgets are still attempted after one fails.
      bool f = true;

      // The OK button is centred horizontally: 125 + 65 / 2 = 157.5, which is half of the 315
      // window width. Unlike the other layouts, this one does not auto-fit the OK and Paste
      // buttons.
      OkButton = e.Widgets().AddButton("OK", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 125f, 235f, 65f, 30f);
      if (OkButton != null)
        {
        OkButton.SetLayer("Main");
        OkButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        OkButton.SetTextScale(1.0f, 1.0f);
        OkButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        OkButton.SetTranslationKey("Common_ButtonOk");
        }
      else
        {
        f = false;
        }

      // Labels sit in a right-aligned column from x 10 to 95. Rows step down by 35 (10, 45, 80).
      FirstNameLabel = e.Widgets().AddButton("FirstNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "First Name", 10f, 10f, 85f, 20f);
      if (FirstNameLabel != null)
        {
        FirstNameLabel.SetAutoFit(true);
        FirstNameLabel.SetLayer("Main");
        FirstNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameLabel.SetTextScale(1.0f, 1.0f);
        FirstNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        FirstNameLabel.SetTranslationKey("ContactsNew_FirstName");
        }
      else
        {
        f = false;
        }

      // Fields start 10 to the right of the label column and end at 105 + 200 = 305, leaving a 10
      // margin inside the 315 window. They start with empty text and have no translation key, so
      // what the user types is not replaced.
      FirstNameField = e.Widgets().AddButton("FirstName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 105f, 10f, 200f, 20f);
      if (FirstNameField != null)
        {
        FirstNameField.SetAutoFit(true);
        FirstNameField.SetLayer("Main");
        FirstNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameField.SetTextScale(1.0f, 1.0f);
        FirstNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      LastNameLabel = e.Widgets().AddButton("LastNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Last Name", 10f, 45f, 85f, 20f);
      if (LastNameLabel != null)
        {
        LastNameLabel.SetAutoFit(true);
        LastNameLabel.SetLayer("Main");
        LastNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameLabel.SetTextScale(1.0f, 1.0f);
        LastNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        LastNameLabel.SetTranslationKey("ContactsNew_LastName");
        }
      else
        {
        f = false;
        }

      LastNameField = e.Widgets().AddButton("LastName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 105f, 45f, 200f, 20f);
      if (LastNameField != null)
        {
        LastNameField.SetAutoFit(true);
        LastNameField.SetLayer("Main");
        LastNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameField.SetTextScale(1.0f, 1.0f);
        LastNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      EmailLabel = e.Widgets().AddButton("EMailLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "E-mail", 10f, 80f, 85f, 20f);
      if (EmailLabel != null)
        {
        EmailLabel.SetAutoFit(true);
        EmailLabel.SetLayer("Main");
        EmailLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailLabel.SetTextScale(1.0f, 1.0f);
        EmailLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        EmailLabel.SetTranslationKey("ContactsNew_EMail");
        }
      else
        {
        f = false;
        }

      EmailField = e.Widgets().AddButton("EMail", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 105f, 80f, 200f, 20f);
      if (EmailField != null)
        {
        EmailField.SetAutoFit(true);
        EmailField.SetLayer("Main");
        EmailField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailField.SetTextScale(1.0f, 1.0f);
        EmailField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      // The note shares the bottom row with the OK button (y 245 against 235 + 30 = 265).
      RequiredLabel = e.Widgets().AddButton("RequiredLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Required", 5f, 245f, 75f, 20f);
      if (RequiredLabel != null)
        {
        RequiredLabel.SetAutoFit(true);
        RequiredLabel.SetLayer("Main");
        RequiredLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        RequiredLabel.SetTextScale(1.0f, 1.0f);
        RequiredLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        RequiredLabel.SetTranslationKey("ContactsNew_Required");
        // The note's text alpha of 0.63 is lower than the 0.8 used elsewhere, so it reads dimmer
        // than the labels.
        RequiredLabel.SetTextColour(1.0f, 1.0f, 1.0f, 0.63f);
        }
      else
        {
        f = false;
        }

      // The Paste button's right edge 250 + 55 = 305 lines up with the fields. It sits just below
      // the e-mail field, which ends at 80 + 20 = 100.
      PasteEmailButton = e.Widgets().AddButton("PasteEmail", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Paste", 250f, 105f, 55f, 20f);
      if (PasteEmailButton != null)
        {
        PasteEmailButton.SetLayer("Main");
        PasteEmailButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        PasteEmailButton.SetTextScale(1.0f, 1.0f);
        PasteEmailButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        // The paste text reuses the "DlcCode_Paste" translation key.
        PasteEmailButton.SetTranslationKey("DlcCode_Paste");
        }
      else
        {
        f = false;
        }

      // A single log line covers any number of failed widgets.
      if (!f)
        {
        global::Utilities.Log2.LogStep("Could not add button(s) to window");
        return false;
        }

      return true;
      }

    /**
    * @brief Add new contact "phone portrait" layout
    *
    * This adds a window to a collection that contains the New Contact dialog
    * in the phone portrait layout
    * @return Pointer to the window if it was added, null if not
    */
    public Window BuildPhonePortraitWindow(WindowWorkspace e)
      {
      MainWindow = null;
      
      // Full width, and the bottom edge reaches 480: 50 + 430.
      Window.WindowOptions wp = new Window.WindowOptions()
        {
        WindowPosition = global::App.Widgets.Window.WindowAnchor2.Standard,
        WindowX = 0f,
        WindowY = 50f,
        WindowWidth = 640f,
        WindowHeight = 430f,
        MaxWindowWidthType = global::App.Widgets.Window.WindowAnchor.Plain,
        Movable = true,
        ResizeMovable = false,
        Closable = true,
        TextureName = "MWIN_TEXBUT_DEFAULT",
        DialogTitleTextureName = "MWIN_TEXBUT_DEFAULT",
        TitleOverlayName = null,
        GoBackTextureName = "MWIN_TEXBUT_DEFAULT",
        Layer = "Main",
        Title = "Create New Contact",
        GoBackText = "Back",
        GoBackIcon = null,
        TranslateCaption = "ContactsNew_Title",
        TranslateGoBackText = "Common_ButtonGoBack",
        HelpText = null
        };

      e.SetLayout(global::Utilities.DisplayProfile.Layout.PhonePortrait);
      MainWindow = e.AddWindow("MainWin", in wp);
      
      if (MainWindow == null)
        {
        global::Utilities.Log2.LogStep("Could not add window");
        return null;
        }

      MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
      MainWindow.SetTextScale(1.0f, 1.0f);
      MainWindow.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
      MainWindow.SetScrollOffset(0.0f, 0.0f);
      
      if (!AddPhonePortraitControls(MainWindow))
        {
        global::Utilities.Log2.LogStep("Could not add buttons to window");
        }
      
      // The maximise setting is honoured only by the phone and tablet windows. Profile must
      // already be set from a bound window by this point.
      if (Profile.Settings.MaximiseDialogs)
        {
        MainWindow.SetMaximised(true, false);
        }

      MainWindow.SetOwner((Control)this);
      
      return MainWindow;
      }
    
    /**
    * @brief Add widgets for "phone portrait" layout
    *
    * This adds widgets that make up the New Contact window on
    * a phone portrait layout
    * @return True if the widgets could be added, false if not
    */
    public bool AddPhonePortraitControls(Window e)
      {
      OkButton = null;
      FirstNameLabel = null;
      FirstNameField = null;
      LastNameLabel = null;
      LastNameField = null;
      EmailLabel = null;
      EmailField = null;
      RequiredLabel = null;
      PasteEmailButton = null;

      if (e == null)
        {
        global::Utilities.Log2.LogStep("No window");
        return false;
        }

      bool f = true;

      // Centred: 237.5 + 165 / 2 = 320, half of the 640 width.
      OkButton = e.Widgets().AddButton("OK", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 237.5f, 375f, 165f, 45f);
      if (OkButton != null)
        {
        OkButton.SetAutoFit(true);
        OkButton.SetLayer("Main");
        OkButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        OkButton.SetTextScale(1.0f, 1.0f);
        OkButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        OkButton.SetTranslationKey("Common_ButtonOk");
        }
      else
        {
        f = false;
        }

      // The label column runs from 10 to 230. Rows step by 50 (10, 60, 110).
      FirstNameLabel = e.Widgets().AddButton("FirstNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "First Name", 10f, 10f, 220f, 45f);
      if (FirstNameLabel != null)
        {
        FirstNameLabel.SetAutoFit(true);
        FirstNameLabel.SetLayer("Main");
        FirstNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameLabel.SetTextScale(1.0f, 1.0f);
        FirstNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        FirstNameLabel.SetTranslationKey("ContactsNew_FirstName");
        }
      else
        {
        f = false;
        }

      // Fields run from 245 to 245 + 375 = 620, leaving a 20 margin on the right.
      FirstNameField = e.Widgets().AddButton("FirstName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 245f, 10f, 375f, 45f);
      if (FirstNameField != null)
        {
        FirstNameField.SetAutoFit(true);
        FirstNameField.SetLayer("Main");
        FirstNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameField.SetTextScale(1.0f, 1.0f);
        FirstNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      LastNameLabel = e.Widgets().AddButton("LastNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Last Name", 10f, 60f, 220f, 45f);
      if (LastNameLabel != null)
        {
        LastNameLabel.SetAutoFit(true);
        LastNameLabel.SetLayer("Main");
        LastNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameLabel.SetTextScale(1.0f, 1.0f);
        LastNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        LastNameLabel.SetTranslationKey("ContactsNew_LastName");
        }
      else
        {
        f = false;
        }

      LastNameField = e.Widgets().AddButton("LastName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 245f, 60f, 375f, 45f);
      if (LastNameField != null)
        {
        LastNameField.SetAutoFit(true);
        LastNameField.SetLayer("Main");
        LastNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameField.SetTextScale(1.0f, 1.0f);
        LastNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      EmailLabel = e.Widgets().AddButton("EMailLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "E-mail", 10f, 110f, 220f, 45f);
      if (EmailLabel != null)
        {
        EmailLabel.SetAutoFit(true);
        EmailLabel.SetLayer("Main");
        EmailLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailLabel.SetTextScale(1.0f, 1.0f);
        EmailLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        EmailLabel.SetTranslationKey("ContactsNew_EMail");
        }
      else
        {
        f = false;
        }

      EmailField = e.Widgets().AddButton("EMail", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 245f, 110f, 375f, 45f);
      if (EmailField != null)
        {
        EmailField.SetAutoFit(true);
        EmailField.SetLayer("Main");
        EmailField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailField.SetTextScale(1.0f, 1.0f);
        EmailField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      RequiredLabel = e.Widgets().AddButton("RequiredLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Required", 10f, 375f, 215f, 45f);
      if (RequiredLabel != null)
        {
        RequiredLabel.SetAutoFit(true);
        RequiredLabel.SetLayer("Main");
        RequiredLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        RequiredLabel.SetTextScale(1.0f, 1.0f);
        RequiredLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        RequiredLabel.SetTranslationKey("ContactsNew_Required");
        RequiredLabel.SetTextColour(1.0f, 1.0f, 1.0f, 0.63f);
        }
      else
        {
        f = false;
        }

      // The Paste button ends at 495 + 120 = 615. It sits below the e-mail field, which ends at
      // 110 + 45 = 155.
      PasteEmailButton = e.Widgets().AddButton("PasteEmail", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Paste", 495f, 165f, 120f, 45f);
      if (PasteEmailButton != null)
        {
        PasteEmailButton.SetAutoFit(true);
        PasteEmailButton.SetLayer("Main");
        PasteEmailButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        PasteEmailButton.SetTextScale(1.0f, 1.0f);
        PasteEmailButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        PasteEmailButton.SetTranslationKey("DlcCode_Paste");
        }
      else
        {
        f = false;
        }

      if (!f)
        {
        global::Utilities.Log2.LogStep("Could not add button(s) to window");
        return false;
        }

      return true;
      }

    /**
    * @brief Add new contact "phone landscape" layout
    *
    * This adds a window to a collection that contains the New Contact dialog
    * in the phone landscape layout
    * @return Pointer to the window if it was added, null if not
    */
    public Window BuildPhoneLandscapeWindow(WindowWorkspace e)
      {
      MainWindow = null;
      
      // The bottom edge reaches 480: 55 + 425.
      Window.WindowOptions wp = new Window.WindowOptions()
        {
        WindowPosition = global::App.Widgets.Window.WindowAnchor2.Standard,
        WindowX = 0f,
        WindowY = 55f,
        WindowWidth = 640f,
        WindowHeight = 425f,
        MaxWindowWidthType = global::App.Widgets.Window.WindowAnchor.Plain,
        Movable = true,
        ResizeMovable = false,
        Closable = true,
        TextureName = "MWIN_TEXBUT_DEFAULT",
        DialogTitleTextureName = "MWIN_TEXBUT_DEFAULT",
        TitleOverlayName = null,
        GoBackTextureName = "MWIN_TEXBUT_DEFAULT",
        Layer = "Main",
        Title = "Create New Contact",
        GoBackText = "Back",
        GoBackIcon = null,
        TranslateCaption = "ContactsNew_Title",
        TranslateGoBackText = "Common_ButtonGoBack",
        HelpText = null
        };

      e.SetLayout(global::Utilities.DisplayProfile.Layout.PhoneLandscape);
      MainWindow = e.AddWindow("MainWin", in wp);
      
      if (MainWindow == null)
        {
        global::Utilities.Log2.LogStep("Could not add window");
        return null;
        }

      MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
      MainWindow.SetTextScale(1.0f, 1.0f);
      MainWindow.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
      MainWindow.SetScrollOffset(0.0f, 0.0f);
      
      if (!AddPhoneLandscapeControls(MainWindow))
        {
        global::Utilities.Log2.LogStep("Could not add buttons to window");
        }
      
      if (Profile.Settings.MaximiseDialogs)
        {
        MainWindow.SetMaximised(true, false);
        }

      MainWindow.SetOwner((Control)this);
      
      return MainWindow;
      }
    
    /**
    * @brief Add widgets for "phone landscape" layout
    *
    * This adds widgets that make up the New Contact window on
    * a phone landscape layout
    * @return True if the widgets could be added, false if not
    */
    public bool AddPhoneLandscapeControls(Window e)
      {
      OkButton = null;
      FirstNameLabel = null;
      FirstNameField = null;
      LastNameLabel = null;
      LastNameField = null;
      EmailLabel = null;
      EmailField = null;
      RequiredLabel = null;
      PasteEmailButton = null;

      if (e == null)
        {
        global::Utilities.Log2.LogStep("No window");
        return false;
        }

      bool f = true;

      // Centred: 240 + 160 / 2 = 320.
      OkButton = e.Widgets().AddButton("OK", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 240f, 355f, 160f, 50f);
      if (OkButton != null)
        {
        OkButton.SetAutoFit(true);
        OkButton.SetLayer("Main");
        OkButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        OkButton.SetTextScale(1.0f, 1.0f);
        OkButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        OkButton.SetTranslationKey("Common_ButtonOk");
        }
      else
        {
        f = false;
        }

      // Labels run from 15 to 185. Rows step by 60 (20, 80, 140).
      FirstNameLabel = e.Widgets().AddButton("FirstNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "First Name", 15f, 20f, 170f, 50f);
      if (FirstNameLabel != null)
        {
        FirstNameLabel.SetAutoFit(true);
        FirstNameLabel.SetLayer("Main");
        FirstNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameLabel.SetTextScale(1.0f, 1.0f);
        FirstNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        FirstNameLabel.SetTranslationKey("ContactsNew_FirstName");
        }
      else
        {
        f = false;
        }

      // Fields run from 205 to 205 + 405 = 610.
      FirstNameField = e.Widgets().AddButton("FirstName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 205f, 20f, 405f, 50f);
      if (FirstNameField != null)
        {
        FirstNameField.SetAutoFit(true);
        FirstNameField.SetLayer("Main");
        FirstNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameField.SetTextScale(1.0f, 1.0f);
        FirstNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      LastNameLabel = e.Widgets().AddButton("LastNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Last Name", 15f, 80f, 170f, 50f);
      if (LastNameLabel != null)
        {
        LastNameLabel.SetAutoFit(true);
        LastNameLabel.SetLayer("Main");
        LastNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameLabel.SetTextScale(1.0f, 1.0f);
        LastNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        LastNameLabel.SetTranslationKey("ContactsNew_LastName");
        }
      else
        {
        f = false;
        }

      LastNameField = e.Widgets().AddButton("LastName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 205f, 80f, 405f, 50f);
      if (LastNameField != null)
        {
        LastNameField.SetAutoFit(true);
        LastNameField.SetLayer("Main");
        LastNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameField.SetTextScale(1.0f, 1.0f);
        LastNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      EmailLabel = e.Widgets().AddButton("EMailLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "E-mail", 15f, 140f, 170f, 50f);
      if (EmailLabel != null)
        {
        EmailLabel.SetAutoFit(true);
        EmailLabel.SetLayer("Main");
        EmailLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailLabel.SetTextScale(1.0f, 1.0f);
        EmailLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        EmailLabel.SetTranslationKey("ContactsNew_EMail");
        }
      else
        {
        f = false;
        }

      EmailField = e.Widgets().AddButton("EMail", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 205f, 140f, 405f, 50f);
      if (EmailField != null)
        {
        EmailField.SetAutoFit(true);
        EmailField.SetLayer("Main");
        EmailField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailField.SetTextScale(1.0f, 1.0f);
        EmailField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      RequiredLabel = e.Widgets().AddButton("RequiredLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Required", 5f, 355f, 160f, 50f);
      if (RequiredLabel != null)
        {
        RequiredLabel.SetAutoFit(true);
        RequiredLabel.SetLayer("Main");
        RequiredLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        RequiredLabel.SetTextScale(1.0f, 1.0f);
        RequiredLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        RequiredLabel.SetTranslationKey("ContactsNew_Required");
        RequiredLabel.SetTextColour(1.0f, 1.0f, 1.0f, 0.63f);
        }
      else
        {
        f = false;
        }

      // The Paste button's right edge 525 + 85 = 610 matches the fields. It starts below the
      // e-mail field, which ends at 140 + 50 = 190.
      PasteEmailButton = e.Widgets().AddButton("PasteEmail", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Paste", 525f, 200f, 85f, 50f);
      if (PasteEmailButton != null)
        {
        PasteEmailButton.SetAutoFit(true);
        PasteEmailButton.SetLayer("Main");
        PasteEmailButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        PasteEmailButton.SetTextScale(1.0f, 1.0f);
        PasteEmailButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        PasteEmailButton.SetTranslationKey("DlcCode_Paste");
        }
      else
        {
        f = false;
        }

      if (!f)
        {
        global::Utilities.Log2.LogStep("Could not add button(s) to window");
        return false;
        }

      return true;
      }

    /**
    * @brief Add new contact "tablet portrait" layout
    *
    * This adds a window to a collection that contains the New Contact dialog
    * in the tablet portrait layout
    * @return Pointer to the window if it was added, null if not
    */
    public Window BuildTabletPortraitWindow(WindowWorkspace e)
      {
      MainWindow = null;
      
      // The bottom edge reaches 480: 35 + 445.
      Window.WindowOptions wp = new Window.WindowOptions()
        {
        WindowPosition = global::App.Widgets.Window.WindowAnchor2.Standard,
        WindowX = 0f,
        WindowY = 35f,
        WindowWidth = 640f,
        WindowHeight = 445f,
        MaxWindowWidthType = global::App.Widgets.Window.WindowAnchor.Plain,
        Movable = true,
        ResizeMovable = false,
        Closable = true,
        TextureName = "MWIN_TEXBUT_DEFAULT",
        DialogTitleTextureName = "MWIN_TEXBUT_DEFAULT",
        TitleOverlayName = null,
        GoBackTextureName = "MWIN_TEXBUT_DEFAULT",
        Layer = "Main",
        Title = "Create New Contact",
        GoBackText = "Back",
        GoBackIcon = null,
        TranslateCaption = "ContactsNew_Title",
        TranslateGoBackText = "Common_ButtonGoBack",
        HelpText = null
        };

      e.SetLayout(global::Utilities.DisplayProfile.Layout.TabletPortrait);
      MainWindow = e.AddWindow("MainWin", in wp);
      
      if (MainWindow == null)
        {
        global::Utilities.Log2.LogStep("Could not add window");
        return null;
        }

      MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
      MainWindow.SetTextScale(1.0f, 1.0f);
      MainWindow.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
      MainWindow.SetScrollOffset(0.0f, 0.0f);
      
      if (!AddTabletPortraitControls(MainWindow))
        {
        global::Utilities.Log2.LogStep("Could not add buttons to window");
        }
      
      if (Profile.Settings.MaximiseDialogs)
        {
        MainWindow.SetMaximised(true, false);
        }

      MainWindow.SetOwner((Control)this);
      
      return MainWindow;
      }
    
    /**
    * @brief Add widgets for "tablet portrait" layout
    *
    * This adds widgets that make up the New Contact window on
    * a tablet portrait layout
    * @return True if the widgets could be added, false if not
    */
    public bool AddTabletPortraitControls(Window e)
      {
      OkButton = null;
      FirstNameLabel = null;
      FirstNameField = null;
      LastNameLabel = null;
      LastNameField = null;
      EmailLabel = null;
      EmailField = null;
      RequiredLabel = null;
      PasteEmailButton = null;

      if (e == null)
        {
        global::Utilities.Log2.LogStep("No window");
        return false;
        }

      bool f = true;

      // Centred: 237.5 + 165 / 2 = 320.
      OkButton = e.Widgets().AddButton("OK", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 237.5f, 395f, 165f, 30f);
      if (OkButton != null)
        {
        OkButton.SetAutoFit(true);
        OkButton.SetLayer("Main");
        OkButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        OkButton.SetTextScale(1.0f, 1.0f);
        OkButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        OkButton.SetTranslationKey("Common_ButtonOk");
        }
      else
        {
        f = false;
        }

      // Labels run from 45 to 205. Rows step by 35 (10, 45, 80).
      FirstNameLabel = e.Widgets().AddButton("FirstNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "First Name", 45f, 10f, 160f, 30f);
      if (FirstNameLabel != null)
        {
        FirstNameLabel.SetAutoFit(true);
        FirstNameLabel.SetLayer("Main");
        FirstNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameLabel.SetTextScale(1.0f, 1.0f);
        FirstNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        FirstNameLabel.SetTranslationKey("ContactsNew_FirstName");
        }
      else
        {
        f = false;
        }

      // Fields run from 230 to 230 + 305 = 535, leaving room for the Paste button on the e-mail
      // row.
      FirstNameField = e.Widgets().AddButton("FirstName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 230f, 10f, 305f, 30f);
      if (FirstNameField != null)
        {
        FirstNameField.SetAutoFit(true);
        FirstNameField.SetLayer("Main");
        FirstNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameField.SetTextScale(1.0f, 1.0f);
        FirstNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      LastNameLabel = e.Widgets().AddButton("LastNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Last Name", 45f, 45f, 160f, 30f);
      if (LastNameLabel != null)
        {
        LastNameLabel.SetAutoFit(true);
        LastNameLabel.SetLayer("Main");
        LastNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameLabel.SetTextScale(1.0f, 1.0f);
        LastNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        LastNameLabel.SetTranslationKey("ContactsNew_LastName");
        }
      else
        {
        f = false;
        }

      LastNameField = e.Widgets().AddButton("LastName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 230f, 45f, 305f, 30f);
      if (LastNameField != null)
        {
        LastNameField.SetAutoFit(true);
        LastNameField.SetLayer("Main");
        LastNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameField.SetTextScale(1.0f, 1.0f);
        LastNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      EmailLabel = e.Widgets().AddButton("EMailLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "E-mail", 45f, 80f, 160f, 30f);
      if (EmailLabel != null)
        {
        EmailLabel.SetAutoFit(true);
        EmailLabel.SetLayer("Main");
        EmailLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailLabel.SetTextScale(1.0f, 1.0f);
        EmailLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        EmailLabel.SetTranslationKey("ContactsNew_EMail");
        }
      else
        {
        f = false;
        }

      EmailField = e.Widgets().AddButton("EMail", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 230f, 80f, 305f, 30f);
      if (EmailField != null)
        {
        EmailField.SetAutoFit(true);
        EmailField.SetLayer("Main");
        EmailField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailField.SetTextScale(1.0f, 1.0f);
        EmailField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      RequiredLabel = e.Widgets().AddButton("RequiredLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Required", 15f, 395f, 150f, 30f);
      if (RequiredLabel != null)
        {
        RequiredLabel.SetAutoFit(true);
        RequiredLabel.SetLayer("Main");
        RequiredLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        RequiredLabel.SetTextScale(1.0f, 1.0f);
        RequiredLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        RequiredLabel.SetTranslationKey("ContactsNew_Required");
        RequiredLabel.SetTextColour(1.0f, 1.0f, 1.0f, 0.63f);
        }
      else
        {
        f = false;
        }

      // The Paste button shares the e-mail row (y 80), 10 to the right of the field end at 535,
      // and ends at 620.
      PasteEmailButton = e.Widgets().AddButton("PasteEmail", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Paste", 545f, 80f, 75f, 30f);
      if (PasteEmailButton != null)
        {
        PasteEmailButton.SetAutoFit(true);
        PasteEmailButton.SetLayer("Main");
        PasteEmailButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        PasteEmailButton.SetTextScale(1.0f, 1.0f);
        PasteEmailButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        PasteEmailButton.SetTranslationKey("DlcCode_Paste");
        }
      else
        {
        f = false;
        }

      if (!f)
        {
        global::Utilities.Log2.LogStep("Could not add button(s) to window");
        return false;
        }

      return true;
      }

    /**
    * @brief Add new contact "tablet landscape" layout
    *
    * This adds a window to a collection that contains the New Contact dialog
    * in the tablet landscape layout
    * @return Pointer to the window if it was added, null if not
    */
    public Window BuildTabletLandscapeWindow(WindowWorkspace e)
      {
      MainWindow = null;
      
      // The bottom edge reaches 480: 40 + 440.
      Window.WindowOptions wp = new Window.WindowOptions()
        {
        WindowPosition = global::App.Widgets.Window.WindowAnchor2.Standard,
        WindowX = 0f,
        WindowY = 40f,
        WindowWidth = 640f,
        WindowHeight = 440f,
        MaxWindowWidthType = global::App.Widgets.Window.WindowAnchor.Plain,
        Movable = true,
        ResizeMovable = false,
        Closable = true,
        TextureName = "MWIN_TEXBUT_DEFAULT",
        DialogTitleTextureName = "MWIN_TEXBUT_DEFAULT",
        TitleOverlayName = null,
        GoBackTextureName = "MWIN_TEXBUT_DEFAULT",
        Layer = "Main",
        Title = "Create New Contact",
        GoBackText = "Back",
        GoBackIcon = null,
        TranslateCaption = "ContactsNew_Title",
        TranslateGoBackText = "Common_ButtonGoBack",
        HelpText = null
        };

      e.SetLayout(global::Utilities.DisplayProfile.Layout.TabletLandscape);
      MainWindow = e.AddWindow("MainWin", in wp);
      
      if (MainWindow == null)
        {
        global::Utilities.Log2.LogStep("Could not add window");
        return null;
        }

      MainWindow.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
      MainWindow.SetTextScale(1.0f, 1.0f);
      MainWindow.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
      MainWindow.SetScrollOffset(0.0f, 0.0f);
      
      if (!AddTabletLandscapeControls(MainWindow))
        {
        global::Utilities.Log2.LogStep("Could not add buttons to window");
        }
      
      if (Profile.Settings.MaximiseDialogs)
        {
        MainWindow.SetMaximised(true, false);
        }

      MainWindow.SetOwner((Control)this);
      
      return MainWindow;
      }
    
    /**
    * @brief Add widgets for "tablet landscape" layout
    *
    * This adds widgets that make up the New Contact window on
    * a tablet landscape layout
    * @return True if the widgets could be added, false if not
    */
    public bool AddTabletLandscapeControls(Window e)
      {
      OkButton = null;
      FirstNameLabel = null;
      FirstNameField = null;
      LastNameLabel = null;
      LastNameField = null;
      EmailLabel = null;
      EmailField = null;
      RequiredLabel = null;
      PasteEmailButton = null;

      if (e == null)
        {
        global::Utilities.Log2.LogStep("No window");
        return false;
        }

      bool f = true;

      // Centred: 265 + 110 / 2 = 320.
      OkButton = e.Widgets().AddButton("OK", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 265f, 395f, 110f, 35f);
      if (OkButton != null)
        {
        OkButton.SetAutoFit(true);
        OkButton.SetLayer("Main");
        OkButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        OkButton.SetTextScale(1.0f, 1.0f);
        OkButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        OkButton.SetTranslationKey("Common_ButtonOk");
        }
      else
        {
        f = false;
        }

      // Labels run from 50 to 180. Rows step by 45 (30, 75, 120).
      FirstNameLabel = e.Widgets().AddButton("FirstNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "First Name", 50f, 30f, 130f, 35f);
      if (FirstNameLabel != null)
        {
        FirstNameLabel.SetAutoFit(true);
        FirstNameLabel.SetLayer("Main");
        FirstNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameLabel.SetTextScale(1.0f, 1.0f);
        FirstNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        FirstNameLabel.SetTranslationKey("ContactsNew_FirstName");
        }
      else
        {
        f = false;
        }

      // Fields run from 185 to 185 + 355 = 540.
      FirstNameField = e.Widgets().AddButton("FirstName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 185f, 30f, 355f, 35f);
      if (FirstNameField != null)
        {
        FirstNameField.SetAutoFit(true);
        FirstNameField.SetLayer("Main");
        FirstNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        FirstNameField.SetTextScale(1.0f, 1.0f);
        FirstNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      LastNameLabel = e.Widgets().AddButton("LastNameLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Last Name", 50f, 75f, 130f, 35f);
      if (LastNameLabel != null)
        {
        LastNameLabel.SetAutoFit(true);
        LastNameLabel.SetLayer("Main");
        LastNameLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameLabel.SetTextScale(1.0f, 1.0f);
        LastNameLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        LastNameLabel.SetTranslationKey("ContactsNew_LastName");
        }
      else
        {
        f = false;
        }

      LastNameField = e.Widgets().AddButton("LastName", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 185f, 75f, 355f, 35f);
      if (LastNameField != null)
        {
        LastNameField.SetAutoFit(true);
        LastNameField.SetLayer("Main");
        LastNameField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        LastNameField.SetTextScale(1.0f, 1.0f);
        LastNameField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      EmailLabel = e.Widgets().AddButton("EMailLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "E-mail", 50f, 120f, 130f, 35f);
      if (EmailLabel != null)
        {
        EmailLabel.SetAutoFit(true);
        EmailLabel.SetLayer("Main");
        EmailLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailLabel.SetTextScale(1.0f, 1.0f);
        EmailLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Right);
        EmailLabel.SetTranslationKey("ContactsNew_EMail");
        }
      else
        {
        f = false;
        }

      EmailField = e.Widgets().AddButton("EMail", global::App.Widgets.Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 185f, 120f, 355f, 35f);
      if (EmailField != null)
        {
        EmailField.SetAutoFit(true);
        EmailField.SetLayer("Main");
        EmailField.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        EmailField.SetTextScale(1.0f, 1.0f);
        EmailField.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        }
      else
        {
        f = false;
        }

      // The note sits at y 390, slightly above the OK row at 395.
      RequiredLabel = e.Widgets().AddButton("RequiredLabel", global::App.Widgets.Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Required", 10f, 390f, 125f, 35f);
      if (RequiredLabel != null)
        {
        RequiredLabel.SetAutoFit(true);
        RequiredLabel.SetLayer("Main");
        RequiredLabel.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        RequiredLabel.SetTextScale(1.0f, 1.0f);
        RequiredLabel.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.None);
        RequiredLabel.SetTranslationKey("ContactsNew_Required");
        RequiredLabel.SetTextColour(1.0f, 1.0f, 1.0f, 0.63f);
        }
      else
        {
        f = false;
        }

      // The Paste button shares the e-mail row (y 120), 10 past the field end at 540, and ends at
      // 615.
      PasteEmailButton = e.Widgets().AddButton("PasteEmail", global::App.Widgets.Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Paste", 550f, 120f, 65f, 35f);
      if (PasteEmailButton != null)
        {
        PasteEmailButton.SetAutoFit(true);
        PasteEmailButton.SetLayer("Main");
        PasteEmailButton.SetColour(1.0f, 1.0f, 1.0f, 0.8f);
        PasteEmailButton.SetTextScale(1.0f, 1.0f);
        PasteEmailButton.SetTextAlign(global::Utilities.TextRenderer.HorizontalAlign.Centre);
        PasteEmailButton.SetTranslationKey("DlcCode_Paste");
        }
      else
        {
        f = false;
        }

      if (!f)
        {
        global::Utilities.Log2.LogStep("Could not add button(s) to window");
        return false;
        }

      return true;
      }


    /**
    * @brief Release the widgets we have added to this screen
    *
    * This clears all references to the collection, window and
    * widgets of this screen
    */
    public override void OnLoad()
      {
      // Both constructors call this before binding. It only drops references and does not remove
      // anything from a desktop or collection.
      CurrentPage = null;
      
      MainWindow = null;
      OkButton = null;
      FirstNameLabel = null;
      FirstNameField = null;
      LastNameLabel = null;
      LastNameField = null;
      EmailLabel = null;
      EmailField = null;
      RequiredLabel = null;
      PasteEmailButton = null;
      }
    }
  }
