//
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
//
using our = Utilities;
//
using App.Core;
using App.Widgets;
//
namespace App.Menus
{
  /// <summary>
  /// Controller that builds one named page collection holding a single "MainWin" window, using one
  /// of five layout-specific builders. Each builder fills the window with a title picture, a status
  /// label and a back button, and keeps them in the public fields below. The data, redraw and input
  /// handlers do nothing, and every button command returns false.
  /// </summary>
  public class MainWindowController : Control
  {
  //
  public our.DisplayProfile ScreenInfo;
  //
  public WindowWorkspace	CurrentPage;			// Collection: "AccGoogle"
  /// <summary>
  /// Set by whichever Create*Window call ran last. It is cleared at the start of each such call, so
  /// it stays null when AddWindow fails.
  /// </summary>
  public Window	MainWindow;			// Window: "MainWin"
  /// <summary>
  /// This and the next two fields are cleared and refilled by every Add*Elements call, so they
  /// refer to the elements of the most recent call, not necessarily MainWindow's.
  /// </summary>
  public Button	TitlePicture;			// Button: "TitlePic"
  public Button	StatusLabel;			// Button: "Status"
  public Button	BackButton;			// Button: "Back"
  //
  //
  public MainWindowController( WindowManager m, ScreenHost w )
    : base( m, w )
  {
    //
    ScreenInfo = null;
    //
    OnLoad();
    //
    if ( w != null )
    {
      // OnLoad has already nulled every page, window and button field. A non-null host is then
      // bound so that window and ScreenInfo come from it.
      BindContext( w );
    }
    //
    if ( window != null )
    {
      // Reads Profile again from whatever window holds after binding, so ScreenInfo stays null
      // only when window is null.
      ScreenInfo = window.Profile;
    }
    //
  }
  /// <summary>
  /// Same sequence as the other constructor, without a WindowManager passed to the base: clear
  /// ScreenInfo, run OnLoad, bind a non-null host, then read the profile.
  /// </summary>
  public MainWindowController( ScreenHost w )
    : base( w )
  {
    //
    ScreenInfo = null;
    //
    OnLoad();
    //
    if ( w != null )
    {
      BindContext( w );
    }
    //
    if ( window != null )
    {
      ScreenInfo = window.Profile;
    }

  }
  /// <summary>
  /// Expects a non-null host. The condition is only logged, so a null w still
  /// throws on the next line's dereference.
  /// </summary>
  public void BindContext( ScreenHost w )
  {
    our.Log2.LogCondition( ( w != null ) && ( w.GetWindow() != null ), "" );
    base.BindContext( w );
    // window is re-read from the host after base binding, so ScreenInfo follows the host's current
    // window. A null window gives a null ScreenInfo.
    window = w.GetWindow();
    ScreenInfo = window != null ? window.Profile : null;
    //
  }
  /// <summary>
  /// Binds this controller to w before calling w.A with d and this, so window and ScreenInfo
  /// already reflect w during that call. The result is returned unchanged.
  /// </summary>
  public bool AttachAndDispatch( ScreenHost w, ScreenId d )
  {
    //
    our.Log2.LogCondition( w != null, "" );
    // The null check is only logged, so a null w reaches BindContext.
    BindContext( w );
    //
    return w.A( d, this );
  }
  /// <summary>
  /// Ignores every payload.
  /// </summary>
  public override void OnData( object osend )
  {
  }
  public override void OnRedraw()
  {
  }
  /// <summary>
  /// Ignores every input event.
  /// </summary>
  public override void OnEvent( InputEvent wcs )
  {
  }
  public override bool OnCommand( Button button, Button.ButtonSnapshot snapshot )
  {
    // Reports false for every button and snapshot, whatever was pressed.
    return false;
  }
  //
  //
  public override bool OnHostReady( WindowManager Mwin )
  {
    //
    if ( Mwin == null )
    {
      // A null manager fails before BuildPageCollection runs, so CurrentPage keeps its previous
      // value here.
      our.Log2.LogStep( "No mwin" );
      return false;
    }
    //
    // COLLECTION
    if ( BuildPageCollection( Mwin, Mwin.N() ) == null )
    {
      // Only a null desktop or a null collection makes this fail. A window or element failure
      // inside the build is logged there and still yields a non-null collection.
      return false;
    }
    //
    return true;
  }
  /// <summary>
  /// Clears CurrentPage, resolves a desktop, adds the named collection, and builds the main window
  /// whose layout matches the value from Mwin.b(). On success it stores the collection in
  /// CurrentPage and returns it; every failure path returns null with CurrentPage null.
  /// </summary>
  public WindowWorkspace BuildPageCollection( WindowManager Mwin, PopupCollectionManager Desktop )
  {
    //
    // Collection
    CurrentPage = null;
    //
    if ( Mwin == null )
    {
      // CurrentPage was already cleared above, so this early exit leaves it null.
      our.Log2.LogStep( "No mwin" );
      return null;
    }
    //
    PopupCollectionManager Our_Desktop;
    // A null Desktop falls back to Mwin.N(). OnHostReady passes that same call's result, so both
    // routes start from the manager's own desktop.
    if ( Desktop == null )
    {
      Our_Desktop = Mwin.N();
      if ( Our_Desktop == null )
      {
        our.Log2.LogStep( "Could not get default desktop" );
        return null;
      }
    }
    else
    {
      Our_Desktop = Desktop;
    }
    //
    //
    WindowWorkspace Collection;
    // The collection is always added under the same name, whichever layout follows.
    Collection = Our_Desktop.AddCollection( "AccGoogle" );
    // A null collection aborts with null. A non-null one is returned even if the window built into
    // it fails.
    if ( Collection != null )
    {
      //
      bool bAdded = false;
      //
      Collection.SetLayout( Mwin.b() );
      //
      //
      if ( Mwin.b() == our.DisplayProfile.Layout.Desktop )
      {
        // The value from Mwin.b() picks the builder. For example, a PhoneLandscape value runs
        // CreatePhoneLandscapeWindow and sets bAdded to true. Each builder replaces MainWindow and
        // the button fields.
        CreateDesktopWindow( Collection );
        bAdded = true;
      }
      //
      if ( Mwin.b() == our.DisplayProfile.Layout.PhonePortrait )
      {
        CreatePhonePortraitWindow( Collection );
        bAdded = true;
      }
      //
      if ( Mwin.b() == our.DisplayProfile.Layout.PhoneLandscape )
      {
        CreatePhoneLandscapeWindow( Collection );
        bAdded = true;
      }
      if ( Mwin.b() == our.DisplayProfile.Layout.TabletPortrait )
      {
        CreateTabletPortraitWindow( Collection );
        bAdded = true;
      }
      //
      if ( Mwin.b() == our.DisplayProfile.Layout.TabletLandscape )
      {
        CreateTabletLandscapeWindow( Collection );
        bAdded = true;
      }
      //
      if ( ( bAdded == false ) && ( Mwin.b() == our.DisplayProfile.Layout.TabletPortrait ) )
      {
        CreatePhonePortraitWindow( Collection );
        bAdded = true;
      }
      //
      if ( ( bAdded == false ) && ( Mwin.b() == our.DisplayProfile.Layout.TabletLandscape ) )
      {
        CreatePhoneLandscapeWindow( Collection );
        bAdded = true;
      }
      //
      if ( bAdded == false )
      {
        // A value matching none of the five checks gets the desktop window. That builder's own
        // SetLayout call replaces the value set on the collection just before the checks.
        CreateDesktopWindow( Collection );
        bAdded = true;
      }
      //
    }
    else
    {
      our.Log2.LogStep( "Could not create collection 'AccGoogle'" );
      return null;
    }
    //
    CurrentPage = Collection;
    // CurrentPage is set only here, after a collection exists, and is returned as the same
    // reference.
    return Collection;
  }
  //
  //
  //
  public bool ApplyLayout( our.DisplayProfile.Layout layout, Window windowHandle )
  {
    //
    if ( windowHandle == null )
    {
      // A null window is rejected before any elements are added, and false is the only failing
      // result.
      our.Log2.LogNoteF( null );
      return false;
    }
    //
    //
    bool bAdded = false;
    //
    //
    if ( layout == our.DisplayProfile.Layout.Desktop )
    {
      // Adds elements to an existing window without creating one or calling SetLayout, so
      // MainWindow and CurrentPage are not changed. The button fields are still replaced by the
      // Add*Elements call.
      AddDesktopElements( windowHandle );
      bAdded = true;
    }
    //
    if ( layout == our.DisplayProfile.Layout.PhonePortrait )
    {
      AddPhonePortraitElements( windowHandle );
      bAdded = true;
    }
    //
    if ( layout == our.DisplayProfile.Layout.PhoneLandscape )
    {
      AddPhoneLandscapeElements( windowHandle );
      bAdded = true;
    }
    if ( layout == our.DisplayProfile.Layout.TabletPortrait )
    {
      AddTabletPortraitElements( windowHandle );
      bAdded = true;
    }
    //
    if ( layout == our.DisplayProfile.Layout.TabletLandscape )
    {
      AddTabletLandscapeElements( windowHandle );
      bAdded = true;
    }
    //
    if ( ( bAdded == false ) && ( layout == our.DisplayProfile.Layout.TabletPortrait ) )
    {
      AddPhonePortraitElements( windowHandle );
      bAdded = true;
    }
    //
    if ( ( bAdded == false ) && ( layout == our.DisplayProfile.Layout.TabletLandscape ) )
    {
      AddPhoneLandscapeElements( windowHandle );
      bAdded = true;
    }
    //
    if ( bAdded == false )
    {
      // Unmatched layouts get the desktop elements. bAdded does not record whether the
      // Add*Elements call succeeded, so any non-null window returns true.
      AddDesktopElements( windowHandle );
      bAdded = true;
    }
    //
    return bAdded;
  }
  //
  //
  //
  public Window CreateDesktopWindow( WindowWorkspace Collection )
  {
    //
    // Window
    MainWindow = null;
    //
    Window.WindowOptions New_PreAllocParams = new Window.WindowOptions
    {
      BWn = Window.WindowAnchor2.Standard,
      BWO = 0.0f,
      BWo = 0.0f,
      BWP = 640.0f,
      BWp = 480.0f,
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
      BWY = null,
    };
    // The collection's layout is forced to Desktop here even when BuildPageCollection set another
    // value first, as in its fallback case.
    Collection.SetLayout( our.DisplayProfile.Layout.Desktop );
    // All five builders pass identical options and the same window name; they differ only in the
    // layout they set and the elements they add.
    MainWindow = Collection.AddWindow( "MainWin", New_PreAllocParams );
    // MainWindow was cleared above, so a failed add leaves it null and returns null.
    if ( MainWindow == null )
    {
      our.Log2.LogStep( "Could not add window" );
      return null;
    }
    MainWindow.A( 1.0f, 1.0f, 1.0f, 1.0f );
    MainWindow.A( 1.0f, 1.0f );
    MainWindow.A( our.TextRenderer.HorizontalAlign.None );
    MainWindow.B( 0.0f, 0.0f );
    //
    if ( !AddDesktopElements( MainWindow ) )
    {
      // An element failure is only logged; the window is still configured, given this controller
      // and returned.
      our.Log2.LogStep( "Could not add buttons to window" );
    }
    //
    if ( ScreenInfo.ScreenMetrics.IsDesktop == true )
    {
      // Applied only when the screen metrics report a desktop. ScreenInfo must be non-null here,
      // which holds once BindContext has found a window.
      MainWindow.A( true, true );
    }
    //
    MainWindow.A( this );
    //
    return MainWindow;
  }
  //
  //
  //
  public bool AddDesktopElements( Window Window )
  {
    //
    TitlePicture = null;
    //
    StatusLabel = null;
    //
    BackButton = null;
    //
    //
    //
    if ( Window == null )
    {
      // The button fields are cleared before this check, so a null window never leaves buttons
      // from an earlier call in them.
      our.Log2.LogStep( "No window" );
      return false;
    }
    //
    //
    bool bAdded = true;
    //
    TitlePicture = Window.Bm().A( "TitlePic", Button.ButtonKind.Word, "Back2", "", 170.0f, 10.0f, 300.0f, 90.0f );
    // All three buttons are attempted even after an earlier one fails. bAdded only records that at
    // least one is missing.
    if ( TitlePicture != null )
    {
      TitlePicture.a( "Main" );
      TitlePicture.B( 0.0f, 0.0f, 0.0f, 0.7f );
      TitlePicture.b( 0.7f, 1.0f );
      TitlePicture.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    StatusLabel = Window.Bm().A( "Status", Button.ButtonKind.Space, "StdButtonBack", "Status", 112.5f, 255.0f, 415.0f, 35.0f );
    if ( StatusLabel != null )
    {
      StatusLabel.a( "Main" );
      StatusLabel.B( 1.0f, 1.0f, 1.0f, 0.8f );
      StatusLabel.b( 1.0f, 1.0f );
      StatusLabel.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    BackButton = Window.Bm().A( "Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535.0f, 430.0f, 90.0f, 35.0f );
    if ( BackButton != null )
    {
      BackButton.a( "Main" );
      BackButton.B( 1.0f, 1.0f, 1.0f, 0.8f );
      BackButton.b( 1.0f, 1.0f );
      BackButton.A( our.TextRenderer.HorizontalAlign.Centre );
      BackButton.C( "Common_ButtonGoBack" );
    }
    else
    {
      bAdded = false;
    }
    //
    //
    if ( bAdded == false )
    {
      // Buttons that were created stay in the window and in their fields even though false is
      // returned.
      our.Log2.LogStep( "Could not add button(s) to window" );
      return false;
    }
    //
    //
    return true;
  }
  //
  //
  //
  public Window CreatePhonePortraitWindow( WindowWorkspace Collection )
  {
    //
    // Window
    MainWindow = null;
    //
    Window.WindowOptions New_PreAllocParams = new Window.WindowOptions
    {
      BWn = Window.WindowAnchor2.Standard,
      BWO = 0.0f,
      BWo = 0.0f,
      BWP = 640.0f,
      BWp = 480.0f,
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
      BWY = null,
    };
    // Same steps as CreateDesktopWindow, but the collection layout is forced to PhonePortrait and
    // phone-portrait elements are added.
    Collection.SetLayout( our.DisplayProfile.Layout.PhonePortrait );
    MainWindow = Collection.AddWindow( "MainWin", New_PreAllocParams );
    if ( MainWindow == null )
    {
      our.Log2.LogStep( "Could not add window" );
      return null;
    }
    MainWindow.A( 1.0f, 1.0f, 1.0f, 1.0f );
    MainWindow.A( 1.0f, 1.0f );
    MainWindow.A( our.TextRenderer.HorizontalAlign.None );
    MainWindow.B( 0.0f, 0.0f );
    //
    if ( !AddPhonePortraitElements( MainWindow ) )
    {
      // Only logged, as in the desktop builder; the window is still returned.
      our.Log2.LogStep( "Could not add buttons to window" );
    }
    //
    if ( ScreenInfo.ScreenMetrics.IsDesktop == true )
    {
      MainWindow.A( true, true );
    }
    //
    MainWindow.A( this );
    //
    return MainWindow;
  }
  //
  //
  //
  public bool AddPhonePortraitElements( Window Window )
  {
    //
    TitlePicture = null;
    //
    StatusLabel = null;
    //
    BackButton = null;
    //
    //
    //
    if ( Window == null )
    {
      our.Log2.LogStep( "No window" );
      return false;
    }
    //
    //
    bool bAdded = true;
    //
    TitlePicture = Window.Bm().A( "TitlePic", Button.ButtonKind.Word, "Back2", "", 10.0f, 5.0f, 620.0f, 90.0f );
    // The phone-portrait title uses different numbers from the desktop one, with the same texture,
    // colour calls and alignment.
    if ( TitlePicture != null )
    {
      TitlePicture.a( "Main" );
      TitlePicture.B( 0.0f, 0.0f, 0.0f, 0.7f );
      TitlePicture.b( 0.7f, 1.0f );
      TitlePicture.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    StatusLabel = Window.Bm().A( "Status", Button.ButtonKind.Space, "Back2", "Status", 10.0f, 220.0f, 620.0f, 40.0f );
    // Unlike the desktop set, this status label is created with "Back2" rather than
    // "StdButtonBack".
    if ( StatusLabel != null )
    {
      StatusLabel.a( "Main" );
      StatusLabel.B( 1.0f, 1.0f, 1.0f, 0.8f );
      StatusLabel.b( 1.0f, 1.0f );
      StatusLabel.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    BackButton = Window.Bm().A( "Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 510.0f, 430.0f, 125.0f, 45.0f );
    if ( BackButton != null )
    {
		  // Only the phone-portrait and tablet-landscape sets call E(true) on their back button.
		  BackButton.E( true );
      BackButton.a( "Main" );
      BackButton.B( 1.0f, 1.0f, 1.0f, 0.8f );
      BackButton.b( 1.0f, 1.0f );
      BackButton.A( our.TextRenderer.HorizontalAlign.Centre );
      BackButton.C( "Common_ButtonGoBack" );
    }
    else
    {
      bAdded = false;
    }
    //
    //
    if ( bAdded == false )
    {
      // False if any of the three buttons is missing. The others remain created.
      our.Log2.LogStep( "Could not add button(s) to window" );
      return false;
    }
    //
    //
    return true;
  }
  //
  //
  //
  public Window CreatePhoneLandscapeWindow( WindowWorkspace Collection )
  {
    //
    // Window
    MainWindow = null;
    //
    Window.WindowOptions New_PreAllocParams = new Window.WindowOptions
    {
      BWn = Window.WindowAnchor2.Standard,
      BWO = 0.0f,
      BWo = 0.0f,
      BWP = 640.0f,
      BWp = 480.0f,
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
      BWY = null,
    };
    // Forces the collection layout to PhoneLandscape before adding the window, as each builder
    // does with its own layout.
    Collection.SetLayout( our.DisplayProfile.Layout.PhoneLandscape );
    MainWindow = Collection.AddWindow( "MainWin", New_PreAllocParams );
    if ( MainWindow == null )
    {
      our.Log2.LogStep( "Could not add window" );
      return null;
    }
    MainWindow.A( 1.0f, 1.0f, 1.0f, 1.0f );
    MainWindow.A( 1.0f, 1.0f );
    MainWindow.A( our.TextRenderer.HorizontalAlign.None );
    MainWindow.B( 0.0f, 0.0f );
    //
    if ( !AddPhoneLandscapeElements( MainWindow ) )
    {
      // Element failure is logged but does not stop the window from being returned.
      our.Log2.LogStep( "Could not add buttons to window" );
    }
    //
    if ( ScreenInfo.ScreenMetrics.IsDesktop == true )
    {
      MainWindow.A( true, true );
    }
    //
    MainWindow.A( this );
    //
    return MainWindow;
  }
  //
  //
  //
  public bool AddPhoneLandscapeElements( Window Window )
  {
    //
    TitlePicture = null;
    //
    StatusLabel = null;
    //
    BackButton = null;
    //
    //
    //
    if ( Window == null )
    {
      our.Log2.LogStep( "No window" );
      return false;
    }
    //
    //
    bool bAdded = true;
    //
    TitlePicture = Window.Bm().A( "TitlePic", Button.ButtonKind.Word, "Back2", "", 115.0f, 10.0f, 410.0f, 95.0f );
    // This set uses its own numbers for all three buttons and, like phone portrait, "Back2" for
    // the status label.
    if ( TitlePicture != null )
    {
      TitlePicture.a( "Main" );
      TitlePicture.B( 0.0f, 0.0f, 0.0f, 0.7f );
      TitlePicture.b( 0.7f, 1.0f );
      TitlePicture.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    StatusLabel = Window.Bm().A( "Status", Button.ButtonKind.Space, "Back2", "Status", 20.0f, 205.0f, 600.0f, 70.0f );
    if ( StatusLabel != null )
    {
      StatusLabel.a( "Main" );
      StatusLabel.B( 1.0f, 1.0f, 1.0f, 0.8f );
      StatusLabel.b( 1.0f, 1.0f );
      StatusLabel.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    BackButton = Window.Bm().A( "Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535.0f, 400.0f, 90.0f, 65.0f );
    if ( BackButton != null )
    {
      BackButton.a( "Main" );
      BackButton.B( 1.0f, 1.0f, 1.0f, 0.8f );
      BackButton.b( 1.0f, 1.0f );
      BackButton.A( our.TextRenderer.HorizontalAlign.Centre );
      BackButton.C( "Common_ButtonGoBack" );
    }
    else
    {
      bAdded = false;
    }
    //
    //
    if ( bAdded == false )
    {
      // Same rule as the other sets: false when any button is missing, with the rest left in
      // place.
      our.Log2.LogStep( "Could not add button(s) to window" );
      return false;
    }
    //
    //
    return true;
  }
  //
  //
  //
  public Window CreateTabletPortraitWindow( WindowWorkspace Collection )
  {
    //
    // Window
    MainWindow = null;
    //
    Window.WindowOptions New_PreAllocParams = new Window.WindowOptions
    {
      BWn = Window.WindowAnchor2.Standard,
      BWO = 0.0f,
      BWo = 0.0f,
      BWP = 640.0f,
      BWp = 480.0f,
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
      BWY = null,
    };
    // Forces the collection layout to TabletPortrait before adding the window.
    Collection.SetLayout( our.DisplayProfile.Layout.TabletPortrait );
    MainWindow = Collection.AddWindow( "MainWin", New_PreAllocParams );
    if ( MainWindow == null )
    {
      our.Log2.LogStep( "Could not add window" );
      return null;
    }
    MainWindow.A( 1.0f, 1.0f, 1.0f, 1.0f );
    MainWindow.A( 1.0f, 1.0f );
    MainWindow.A( our.TextRenderer.HorizontalAlign.None );
    MainWindow.B( 0.0f, 0.0f );
    //
    if ( !AddTabletPortraitElements( MainWindow ) )
    {
      // Only logged; the window is returned either way.
      our.Log2.LogStep( "Could not add buttons to window" );
    }
    //
    if ( ScreenInfo.ScreenMetrics.IsDesktop == true )
    {
      MainWindow.A( true, true );
    }
    //
    MainWindow.A( this );
    //
    return MainWindow;
  }
  //
  //
  //
  public bool AddTabletPortraitElements( Window Window )
  {
    //
    TitlePicture = null;
    //
    StatusLabel = null;
    //
    BackButton = null;
    //
    //
    //
    if ( Window == null )
    {
      our.Log2.LogStep( "No window" );
      return false;
    }
    //
    //
    bool bAdded = true;
    //
    TitlePicture = Window.Bm().A( "TitlePic", Button.ButtonKind.Word, "Back2", "", 170.0f, 10.0f, 300.0f, 90.0f );
    // The tablet-portrait set repeats the desktop calls and numbers, except that the status label
    // uses "Back2".
    if ( TitlePicture != null )
    {
      TitlePicture.a( "Main" );
      TitlePicture.B( 0.0f, 0.0f, 0.0f, 0.7f );
      TitlePicture.b( 0.7f, 1.0f );
      TitlePicture.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    StatusLabel = Window.Bm().A( "Status", Button.ButtonKind.Space, "Back2", "Status", 112.5f, 255.0f, 415.0f, 35.0f );
    if ( StatusLabel != null )
    {
      StatusLabel.a( "Main" );
      StatusLabel.B( 1.0f, 1.0f, 1.0f, 0.8f );
      StatusLabel.b( 1.0f, 1.0f );
      StatusLabel.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    BackButton = Window.Bm().A( "Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535.0f, 430.0f, 90.0f, 35.0f );
    if ( BackButton != null )
    {
      BackButton.a( "Main" );
      BackButton.B( 1.0f, 1.0f, 1.0f, 0.8f );
      BackButton.b( 1.0f, 1.0f );
      BackButton.A( our.TextRenderer.HorizontalAlign.Centre );
      BackButton.C( "Common_ButtonGoBack" );
    }
    else
    {
      bAdded = false;
    }
    //
    //
    if ( bAdded == false )
    {
      // False if any button is missing; the created ones stay in the window.
      our.Log2.LogStep( "Could not add button(s) to window" );
      return false;
    }
    //
    //
    return true;
  }
  //
  //
  //
  public Window CreateTabletLandscapeWindow( WindowWorkspace Collection )
  {
    //
    // Window
    MainWindow = null;
    //
    Window.WindowOptions New_PreAllocParams = new Window.WindowOptions
    {
      BWn = Window.WindowAnchor2.Standard,
      BWO = 0.0f,
      BWo = 0.0f,
      BWP = 640.0f,
      BWp = 480.0f,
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
      BWY = null,
    };
    // Forces the collection layout to TabletLandscape before adding the window.
    Collection.SetLayout( our.DisplayProfile.Layout.TabletLandscape );
    MainWindow = Collection.AddWindow( "MainWin", New_PreAllocParams );
    if ( MainWindow == null )
    {
      our.Log2.LogStep( "Could not add window" );
      return null;
    }
    MainWindow.A( 1.0f, 1.0f, 1.0f, 1.0f );
    MainWindow.A( 1.0f, 1.0f );
    MainWindow.A( our.TextRenderer.HorizontalAlign.None );
    MainWindow.B( 0.0f, 0.0f );
    //
    if ( !AddTabletLandscapeElements( MainWindow ) )
    {
      // Only logged; the window is still returned.
      our.Log2.LogStep( "Could not add buttons to window" );
    }
    //
    if ( ScreenInfo.ScreenMetrics.IsDesktop == true )
    {
      MainWindow.A( true, true );
    }
    //
    MainWindow.A( this );
    //
    return MainWindow;
  }
  //
  //
  //
  public bool AddTabletLandscapeElements( Window Window )
  {
    //
    TitlePicture = null;
    //
    StatusLabel = null;
    //
    BackButton = null;
    //
    //
    //
    if ( Window == null )
    {
      our.Log2.LogStep( "No window" );
      return false;
    }
    //
    //
    bool bAdded = true;
    //
    TitlePicture = Window.Bm().A( "TitlePic", Button.ButtonKind.Word, "Back2", "", 170.0f, 10.0f, 300.0f, 90.0f );
    // Same numbers and textures as the tablet-portrait set. The status label and back button
    // additionally get E(true).
    if ( TitlePicture != null )
    {
      TitlePicture.a( "Main" );
      TitlePicture.B( 0.0f, 0.0f, 0.0f, 0.7f );
      TitlePicture.b( 0.7f, 1.0f );
      TitlePicture.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    StatusLabel = Window.Bm().A( "Status", Button.ButtonKind.Space, "Back2", "Status", 112.5f, 255.0f, 415.0f, 35.0f );
    if ( StatusLabel != null )
    {
		  // This is the only set that calls E(true) on the status label.
		  StatusLabel.E( true );
      StatusLabel.a( "Main" );
      StatusLabel.B( 1.0f, 1.0f, 1.0f, 0.8f );
      StatusLabel.b( 1.0f, 1.0f );
      StatusLabel.A( our.TextRenderer.HorizontalAlign.Centre );
    }
    else
    {
      bAdded = false;
    }
    //
    BackButton = Window.Bm().A( "Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 535.0f, 430.0f, 90.0f, 35.0f );
    if ( BackButton != null )
    {
		  BackButton.E( true );
      BackButton.a( "Main" );
      BackButton.B( 1.0f, 1.0f, 1.0f, 0.8f );
      BackButton.b( 1.0f, 1.0f );
      BackButton.A( our.TextRenderer.HorizontalAlign.Centre );
      BackButton.C( "Common_ButtonGoBack" );
    }
    else
    {
      bAdded = false;
    }
    //
    //
    if ( bAdded == false )
    {
      // False if any button is missing; the other buttons stay created.
      our.Log2.LogStep( "Could not add button(s) to window" );
      return false;
    }
    //
    //
    return true;
  }
  //
  //
  //
  public override void OnLoad()
  {
    //
    CurrentPage = null;
    //
    MainWindow = null;
    // Clears only the page, window and button references. ScreenInfo is left as it is, which is
    // why both constructors null it themselves before calling OnLoad.
    TitlePicture = null;
    StatusLabel = null;
    BackButton = null;
    //
  }//
   //
   //
  }//eof: MainWindowController class
}//eof: namespace
