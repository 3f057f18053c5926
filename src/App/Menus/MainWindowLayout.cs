/*
 * Builds a "General Options" window in one of five screen layouts and keeps public references to
 * its window and buttons. A host is bound first so that DeviceProfile is filled in. OnHostReady
 * then calls CreateGeneralCollection, which adds a "General" collection to the desktop and picks
 * one Create*Window method from the window manager's layout. That method builds the window and
 * calls the matching Add*Controls method to place seventeen buttons. ApplyLayout runs the same
 * Add*Controls choice on a window that already exists. All five layouts write into one shared set
 * of button fields, so those fields only refer to the buttons from the most recent Add*Controls
 * call.
 */
using Utilities;
using App.Core;
using App.Widgets;

namespace App.Menus
{
  /// <summary>
  /// A Control whose OnData, OnRedraw and OnEvent overrides are empty and whose OnCommand handles
  /// nothing. Its work is building windows and laying out buttons. Its state is the bound profile,
  /// the General workspace, the main window and seventeen public button references that other code
  /// can read.
  /// </summary>
  public class MainWindowLayout : Control
  {
    /// <summary>
    /// Comes from window.Profile during binding and stays null until a host with a window is bound.
    /// Every Create*Window method reads it to decide whether to turn on the focus border.
    /// </summary>
    public DisplayProfile DeviceProfile;
    /// <summary>
    /// Set only at the end of a successful CreateGeneralCollection and cleared when that method
    /// starts. Any early failure therefore leaves it null rather than pointing at an older
    /// workspace.
    /// </summary>
    public WindowWorkspace GeneralCollection;

    /// <summary>
    /// Cleared when each Create*Window starts and reassigned from workspace.AddWindow, so it is
    /// null whenever the most recent window creation failed.
    /// </summary>
    public Window MainWindow;
    /// <summary>
    /// This field and the sixteen below are reset and refilled by whichever Add*Controls method ran
    /// last. A button that failed to be created stays null, so code reading these fields has to
    /// check each one.
    /// </summary>
    public Button Background;
    public Button ConfirmInputText;
    public Button ConfirmInput;
    public Button RotationText;
    public Button Rotation;
    public Button EffectsText;
    public Button Effects;
    public Button PlayLayoutText;
    public Button PlayLayout;
    public Button PlayLayoutInfo;
    public Button ShuffleMethodText;
    public Button ShuffleMethod;
    public Button ShuffleMethodInfo;
    public Button Device;
    public Button HybridModeText;
    public Button HybridMode;
    public Button HybridModeInfo;

    /// <summary>
    /// Builds the layout with a window manager. Binding happens inside the constructor when a host
    /// is given; otherwise BindContext must be called before any window is built.
    /// </summary>
    public MainWindowLayout( WindowManager manager, ScreenHost host ) : base( manager, host )
    {
      // DeviceProfile is set to null here because OnLoad clears every other reference but does not
      // touch the profile.
      DeviceProfile = null;
      // OnLoad runs before binding, so all references start out null even when binding then fails
      // partway.
      OnLoad();
      // A null host skips binding, which leaves window and DeviceProfile as whatever they were
      // before this point.
      if ( host != null )
        BindContext( host );
      // Takes the profile from window again whenever window is set. This also covers the null-host
      // path when window was already assigned before this point.
      if ( window != null )
        DeviceProfile = window.Profile;
    }

    /// <summary>
    /// Same sequence as the other constructor, but without a window manager: clear, bind when a
    /// host is given, then copy the window's profile.
    /// </summary>
    public MainWindowLayout( ScreenHost host ) : base( host )
    {
      DeviceProfile = null;
      OnLoad();
      if ( host != null )
        BindContext( host );
      if ( window != null )
        DeviceProfile = window.Profile;
    }

    /// <summary>
    /// Precondition: host must be non-null. LogCondition only logs and
    /// does not return, so the lines after it dereference host. This is what
    /// sets DeviceProfile. Every Create*Window method reads DeviceProfile.Settings, so binding has
    /// to happen before any window is built.
    /// </summary>
    public void BindContext( ScreenHost host )
    {
      Log2.LogCondition( host != null && host.GetWindow() != null, "" );
      base.BindContext( host );
      window = host.GetWindow();
      DeviceProfile = window != null ? window.Profile : null;
    }

    /// <summary>
    /// Binds to the host and asks it to show the given screen with this layout as its control. It
    /// returns whatever ShowScreen reports, so false comes from the host, not from any window
    /// building here.
    /// </summary>
    public bool BindAndLoad( ScreenHost host, ScreenId screen )
    {
      Log2.LogCondition( host != null, "" );
      BindContext( host );
      // Binding has to come first. ShowScreen may lead to OnHostReady, and the Create*Window
      // methods reached from there read DeviceProfile.
      return host.ShowScreen( screen, this );
    }

    /// <summary>
    /// Ignores any data passed in.
    /// </summary>
    public override void OnData( object data )
    {
    }

    /// <summary>
    /// Draws nothing beyond what the window and its buttons draw themselves.
    /// </summary>
    public override void OnRedraw()
    {
    }

    /// <summary>
    /// Discards every input event.
    /// </summary>
    public override void OnEvent( InputEvent input )
    {
    }

    /// <summary>
    /// Returns false for every button and snapshot, reporting no command as handled by this class.
    /// </summary>
    public override bool OnCommand( Button button, Button.ButtonSnapshot snapshot )
    {
      return false;
    }

    /// <summary>
    /// Entry point once a window manager is available. It returns true only when the General
    /// collection was created. A null manager is logged and returns false before anything is built.
    /// </summary>
    public override bool OnHostReady( WindowManager manager )
    {
      if ( manager == null )
      {
        Log2.LogStep( "No mwin" );
        return false;
      }
      // Passes the manager's desktop explicitly. CreateGeneralCollection would look up the same
      // desktop itself if this argument were null.
      if ( CreateGeneralCollection( manager, manager.GetDesktop() ) == null )
        return false;
      return true;
    }

    /// <summary>
    /// Adds a "General" collection to the given desktop, or to the manager's desktop when none is
    /// given. It builds the window that matches the manager's current layout, stores the workspace
    /// in GeneralCollection and returns it. It returns null when the manager is null, no desktop is
    /// available, or AddCollection fails. The Create*Window result is not checked, so a non-null
    /// return does not guarantee that MainWindow exists.
    /// </summary>
    public WindowWorkspace CreateGeneralCollection( WindowManager manager, PopupCollectionManager collections )
    {
      // Cleared first so that every null return leaves GeneralCollection null, instead of leaving
      // the workspace from an earlier call in place.
      GeneralCollection = null;
      if ( manager == null )
      {
        Log2.LogStep( "No mwin" );
        return null;
      }
      PopupCollectionManager desktop;
      // An explicitly supplied collection manager takes priority. Only when it is null does the
      // method fall back to the manager's desktop and fail if that is also missing.
      if ( collections != null )
        desktop = collections;
      else
      {
        desktop = manager.GetDesktop();
        if ( desktop == null )
        {
          Log2.LogStep( "Could not get default desktop" );
          return null;
        }
      }
      // The name "General" is the same on every call, so calling this again asks the desktop for
      // another collection under that name.
      WindowWorkspace workspace = desktop.AddCollection( "General" );
      if ( workspace != null )
      {
        bool flag = false;
        // The workspace gets the manager's layout first. The chosen Create*Window then sets it
        // again to its own layout, which differs only when the desktop fallback below runs.
        workspace.SetLayout( manager.GetLayout() );
        // Each layout check calls GetLayout again and sets flag when it matches, and the fallbacks
        // below run only while flag is still false. The five known layouts map one-to-one onto the
        // five Create*Window methods.
        if ( manager.GetLayout() == DisplayProfile.Layout.Desktop )
        {
          CreateDesktopWindow( workspace );
          flag = true;
        }
        if ( manager.GetLayout() == DisplayProfile.Layout.PhonePortrait )
        {
          CreatePhonePortraitWindow( workspace );
          flag = true;
        }
        if ( manager.GetLayout() == DisplayProfile.Layout.PhoneLandscape )
        {
          CreatePhoneLandscapeWindow( workspace );
          flag = true;
        }
        if ( manager.GetLayout() == DisplayProfile.Layout.TabletPortrait )
        {
          CreateTabletPortraitWindow( workspace );
          flag = true;
        }
        if ( manager.GetLayout() == DisplayProfile.Layout.TabletLandscape )
        {
          CreateTabletLandscapeWindow( workspace );
          flag = true;
        }
        if ( !flag && manager.GetLayout() == DisplayProfile.Layout.TabletPortrait )
        {
          CreatePhonePortraitWindow( workspace );
          flag = true;
        }
        if ( !flag && manager.GetLayout() == DisplayProfile.Layout.TabletLandscape )
        {
          CreatePhoneLandscapeWindow( workspace );
          flag = true;
        }
        // Any layout value outside the five checked above gets the desktop window.
        // CreateDesktopWindow then resets the workspace layout to Desktop, replacing the unknown
        // value set earlier.
        if ( !flag )
        {
          CreateDesktopWindow( workspace );
          flag = true;
        }
      }
      else
      {
        Log2.LogStep( "Could not create collection 'General'" );
        return null;
      }
      // Reached after any of the window builders has run, whether or not it produced a window.
      GeneralCollection = workspace;
      return workspace;
    }

    /// <summary>
    /// Adds one layout's buttons to an existing window without creating a window, changing the
    /// workspace layout or touching MainWindow. A null target returns false. Otherwise the result
    /// is true, because the final branch always sets flag. The Add*Controls result is not read, so
    /// true means a layout was chosen, not that every button was added.
    /// </summary>
    public bool ApplyLayout( DisplayProfile.Layout layout, Window target )
    {
      // This null check is the only case that returns false. The Add*Controls methods would also
      // refuse a null target, but after first clearing all the button fields.
      if ( target == null )
      {
        Log2.LogNoteF( null );
        return false;
      }
      bool flag = false;
      if ( layout == DisplayProfile.Layout.Desktop )
      {
        AddDesktopControls( target );
        flag = true;
      }
      if ( layout == DisplayProfile.Layout.PhonePortrait )
      {
        AddPhonePortraitControls( target );
        flag = true;
      }
      if ( layout == DisplayProfile.Layout.PhoneLandscape )
      {
        AddPhoneLandscapeControls( target );
        flag = true;
      }
      if ( layout == DisplayProfile.Layout.TabletPortrait )
      {
        AddTabletPortraitControls( target );
        flag = true;
      }
      if ( layout == DisplayProfile.Layout.TabletLandscape )
      {
        AddTabletLandscapeControls( target );
        flag = true;
      }
      if ( !flag && layout == DisplayProfile.Layout.TabletPortrait )
      {
        AddPhonePortraitControls( target );
        flag = true;
      }
      if ( !flag && layout == DisplayProfile.Layout.TabletLandscape )
      {
        AddPhoneLandscapeControls( target );
        flag = true;
      }
      // A layout value outside the five known ones is laid out with the desktop controls, the same
      // fallback CreateGeneralCollection uses.
      if ( !flag )
      {
        AddDesktopControls( target );
        flag = true;
      }
      // Always true at this point, since the branch above sets flag whenever no earlier branch
      // did.
      return flag;
    }

    /// <summary>
    /// Builds the full-screen 640 by 480 window with no title bar and no back control, then fills
    /// it with the desktop buttons. Returns null only when the workspace refuses the window. If the
    /// buttons fail, that is logged and the window is still returned and registered. The workspace
    /// must be non-null, because it is used without a check.
    /// </summary>
    public Window CreateDesktopWindow( WindowWorkspace workspace )
    {
      // Cleared first so that an AddWindow failure leaves MainWindow null rather than pointing at
      // a previously built window.
      MainWindow = null;
      Window.WindowOptions options = new Window.WindowOptions();
      options.Style = Window.WindowAnchor2.Standard;
      // The desktop window starts at the top edge (Y 0) and takes the full 480 height. Every other
      // layout shifts Y down and shrinks Height by the same amount, for example 50 + 430 = 480 on
      // phone portrait.
      options.X = 0f;
      options.Y = 0f;
      options.Width = 640f;
      options.Height = 480f;
      options.Anchor = Window.WindowAnchor.Default;
      // The desktop is the only layout that hides both the title and the back control.
      options.ShowTitle = false;
      options.Resizable = false;
      options.ShowBack = false;
      options.BackgroundTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleOverlay = null;
      options.BackTexture = "MWIN_TEXBUT_NONE";
      options.FontName = "Main";
      options.Title = "General Options";
      options.BackText = "Back";
      options.BWW = null;
      options.ExtraText = null;
      options.Overlay = null;
      options.Tooltip = null;
      // The workspace layout is set before AddWindow, so the window is created under the Desktop
      // layout even when CreateGeneralCollection got here through the fallback for an unknown
      // layout.
      workspace.SetLayout( DisplayProfile.Layout.Desktop );
      MainWindow = workspace.AddWindow( "MainWin", options );
      // Only a window failure aborts. Button failures further down are logged but do not change
      // the return value.
      if ( MainWindow == null )
      {
        Log2.LogStep( "Could not add window" );
        return null;
      }
      // Window-level text settings. Each button also sets its own colour, scale and alignment, and
      // here they use the same 0.8 alpha and scale 1.
      MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
      MainWindow.SetTextScale( 1f, 1f );
      MainWindow.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      MainWindow.SetTextOffset( 0f, 0f );
      // Runs after the window text settings and before SetControl, so the buttons already exist
      // when this Control is attached.
      if ( !AddDesktopControls( MainWindow ) )
        Log2.LogStep( "Could not add buttons to window" );
      // The desktop is the only layout that passes true as the second argument. The four other
      // layouts pass false.
      if ( DeviceProfile.Settings.UseFocusBorder )
        MainWindow.SetFocusBorder( true, true );
      // Attaches this object as the window's control, which routes it to the empty handlers and
      // the OnCommand above.
      MainWindow.SetControl( this );
      return MainWindow;
    }

    /// <summary>
    /// Places the desktop buttons. Labels sit in a right-aligned column from x 115 to 210, and
    /// value controls start at x 215. On the Effects row the control ends at 215 + 305 = 520. On
    /// the Play Layout row the control ends at 485 and the "?" button fills 495 to 520. Rows start
    /// at y 165 and step by 40. The Rotation pair sits lower, at y 381.5.
    /// </summary>
    public bool AddDesktopControls( Window target )
    {
      // All seventeen fields are cleared before the null check, so a null target leaves no field
      // pointing at buttons from an earlier window.
      Background = null;
      ConfirmInputText = null;
      ConfirmInput = null;
      RotationText = null;
      Rotation = null;
      EffectsText = null;
      Effects = null;
      PlayLayoutText = null;
      PlayLayout = null;
      PlayLayoutInfo = null;
      ShuffleMethodText = null;
      ShuffleMethod = null;
      ShuffleMethodInfo = null;
      Device = null;
      HybridModeText = null;
      HybridMode = null;
      HybridModeInfo = null;
      // A null target logs and returns false with every button field already null.
      if ( target == null )
      {
        Log2.LogStep( "No window" );
        return false;
      }
      // Starts true and is cleared by any failed AddButton. Each failure is recorded, and the
      // remaining buttons are still created, so a partial layout is possible.
      bool flag = true;
      // The background panel spans 101 to 539 across and 151.25 to 328.75 down, which covers the
      // Effects through Mode rows but not the Rotation pair at y 381.5.
      Background = target.GetButtons().AddButton( "Bg", Button.ButtonKind.Space, "Back1", "", 101f, 151.25f, 438f, 177.5f );
      if ( Background != null )
      {
        Background.SetFont( "Main" );
        Background.SetTextColour( 0f, 0f, 0f, 0.8f );
        Background.SetTextScale( 1f, 1f );
        Background.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // On the desktop both Confirm Card Selection buttons are created hidden and deactivated, so
      // the row exists in the fields but is not shown.
      ConfirmInputText = target.GetButtons().AddButton( "ConfirmInputText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Confirm Card Selection", 15f, 20f, 60f, 27f );
      if ( ConfirmInputText != null )
      {
        // The hidden state is set before the font and colour. Order does not matter for these
        // setters, but the button stays hidden until other code calls SetHidden(false).
        ConfirmInputText.SetHidden( true );
        ConfirmInputText.SetFont( "Main" );
        ConfirmInputText.SetTextColour( 0f, 0f, 0f, 0.8f );
        ConfirmInputText.SetTextScale( 1f, 1f );
        ConfirmInputText.SetAlignment( TextRenderer.HorizontalAlign.Right );
        ConfirmInputText.Deactivate();
      }
      else
        flag = false;
      ConfirmInput = target.GetButtons().AddButton( "ConfirmInput", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 70f, 20f, 60f, 27f );
      if ( ConfirmInput != null )
      {
        ConfirmInput.SetHidden( true );
        ConfirmInput.SetFont( "Main" );
        ConfirmInput.SetTextColour( 0f, 0f, 0f, 0.8f );
        ConfirmInput.SetTextScale( 1f, 1f );
        ConfirmInput.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        ConfirmInput.Deactivate();
      }
      else
        flag = false;
      // The Rotation pair is visible but deactivated on this layout. On the tablet layouts it
      // stays active.
      RotationText = target.GetButtons().AddButton( "RotationText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Rotation", 116.95f, 381.5f, 90f, 27f );
      if ( RotationText != null )
      {
        RotationText.SetFont( "Main" );
        RotationText.SetTextColour( 0f, 0f, 0f, 0.8f );
        RotationText.SetTextScale( 1f, 1f );
        RotationText.SetAlignment( TextRenderer.HorizontalAlign.Right );
        RotationText.Deactivate();
      }
      else
        flag = false;
      Rotation = target.GetButtons().AddButton( "Rotation", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 210f, 381.5f, 315f, 27f );
      if ( Rotation != null )
      {
        Rotation.SetFont( "Main" );
        Rotation.SetTextColour( 0f, 0f, 0f, 0.8f );
        Rotation.SetTextScale( 1f, 1f );
        Rotation.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        Rotation.Deactivate();
      }
      else
        flag = false;
      EffectsText = target.GetButtons().AddButton( "EffectsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Effects", 115f, 165f, 95f, 27f );
      if ( EffectsText != null )
      {
        EffectsText.SetFont( "Main" );
        EffectsText.SetTextColour( 0f, 0f, 0f, 0.8f );
        EffectsText.SetTextScale( 1f, 1f );
        EffectsText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      Effects = target.GetButtons().AddButton( "Effects", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 215f, 165f, 305f, 27f );
      if ( Effects != null )
      {
        Effects.SetFont( "Main" );
        Effects.SetTextColour( 0f, 0f, 0f, 0.8f );
        Effects.SetTextScale( 1f, 1f );
        Effects.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      PlayLayoutText = target.GetButtons().AddButton( "PlayLayoutText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Play Layout", 115f, 205f, 95f, 27f );
      if ( PlayLayoutText != null )
      {
        PlayLayoutText.SetFont( "Main" );
        PlayLayoutText.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayoutText.SetTextScale( 1f, 1f );
        PlayLayoutText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      PlayLayout = target.GetButtons().AddButton( "PlayLayout", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 215f, 205f, 270f, 27f );
      if ( PlayLayout != null )
      {
        PlayLayout.SetFont( "Main" );
        PlayLayout.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayout.SetTextScale( 1f, 1f );
        PlayLayout.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      PlayLayoutInfo = target.GetButtons().AddButton( "PlayLayoutInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 495f, 205f, 25f, 27f );
      if ( PlayLayoutInfo != null )
      {
        PlayLayoutInfo.SetFont( "Main" );
        PlayLayoutInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayoutInfo.SetTextScale( 1f, 1f );
        PlayLayoutInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodText = target.GetButtons().AddButton( "ShuffleMethodText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shuffle Method", 115f, 245f, 95f, 27f );
      if ( ShuffleMethodText != null )
      {
        ShuffleMethodText.SetFont( "Main" );
        ShuffleMethodText.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethodText.SetTextScale( 1f, 1f );
        ShuffleMethodText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      // This is the only value control built with the Dash kind and starting text "Row 1". Every
      // other value control is a Star with a single space as its text.
      ShuffleMethod = target.GetButtons().AddButton( "ShuffleMethod", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 215f, 245f, 270f, 27f );
      if ( ShuffleMethod != null )
      {
        ShuffleMethod.SetFont( "Main" );
        ShuffleMethod.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethod.SetTextScale( 1f, 1f );
        ShuffleMethod.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodInfo = target.GetButtons().AddButton( "ShuffleMethodInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 495f, 245f, 25f, 27f );
      if ( ShuffleMethodInfo != null )
      {
        ShuffleMethodInfo.SetFont( "Main" );
        ShuffleMethodInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethodInfo.SetTextScale( 1f, 1f );
        ShuffleMethodInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // Device sits at the right end of the Mode row (x 460 to 520) and is hidden on this layout
      // but not deactivated.
      Device = target.GetButtons().AddButton( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", 460f, 285f, 60f, 30f );
      if ( Device != null )
      {
        Device.SetHidden( true );
        Device.SetFont( "Main" );
        Device.SetTextColour( 0f, 0f, 0f, 0.8f );
        Device.SetTextScale( 1f, 1f );
        Device.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // The Mode row runs from left to right as "?" at 200, the HybridMode control at 265 and the
      // right-aligned "Mode" label at 330 to 380, with all three deactivated here.
      HybridModeText = target.GetButtons().AddButton( "HybridModeText", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Mode", 330f, 285f, 50f, 30f );
      if ( HybridModeText != null )
      {
        HybridModeText.SetFont( "Main" );
        HybridModeText.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridModeText.SetTextScale( 1f, 1f );
        HybridModeText.SetAlignment( TextRenderer.HorizontalAlign.Right );
        HybridModeText.Deactivate();
      }
      else
        flag = false;
      HybridMode = target.GetButtons().AddButton( "HybridMode", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 265f, 285f, 50f, 30f );
      if ( HybridMode != null )
      {
        HybridMode.SetFont( "Main" );
        HybridMode.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridMode.SetTextScale( 1f, 1f );
        HybridMode.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        HybridMode.Deactivate();
      }
      else
        flag = false;
      HybridModeInfo = target.GetButtons().AddButton( "HybridModeInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 200f, 285f, 50f, 30f );
      if ( HybridModeInfo != null )
      {
        HybridModeInfo.SetFont( "Main" );
        HybridModeInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridModeInfo.SetTextScale( 1f, 1f );
        HybridModeInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        HybridModeInfo.Deactivate();
      }
      else
        flag = false;
      // The single log line covers any number of failed buttons. The return value is the only
      // signal a caller gets.
      if ( !flag )
      {
        Log2.LogStep( "Could not add button(s) to window" );
        return false;
      }
      return true;
    }

    /// <summary>
    /// Builds the phone-portrait window, shifted down 50 and 430 tall with the title and back
    /// controls shown, then adds the phone-portrait buttons. Failure rules are the same as for the
    /// desktop builder: only AddWindow failure returns null.
    /// </summary>
    public Window CreatePhonePortraitWindow( WindowWorkspace workspace )
    {
      MainWindow = null;
      Window.WindowOptions options = new Window.WindowOptions();
      options.Style = Window.WindowAnchor2.Standard;
      options.X = 0f;
      // 50 + 430 keeps the bottom edge at 480, the same as the full-height desktop window.
      options.Y = 50f;
      options.Width = 640f;
      options.Height = 430f;
      options.Anchor = Window.WindowAnchor.Default;
      options.ShowTitle = true;
      options.Resizable = false;
      // The phone layouts show the back control with the default texture. The tablet layouts show
      // it with the "NONE" texture instead.
      options.ShowBack = true;
      options.BackgroundTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleOverlay = null;
      options.BackTexture = "MWIN_TEXBUT_DEFAULT";
      options.FontName = "Main";
      options.Title = "General Options";
      options.BackText = "Back";
      options.BWW = null;
      options.ExtraText = null;
      options.Overlay = null;
      options.Tooltip = null;
      // The workspace is switched to PhonePortrait before the window is added, so the window
      // belongs to that layout.
      workspace.SetLayout( DisplayProfile.Layout.PhonePortrait );
      MainWindow = workspace.AddWindow( "MainWin", options );
      if ( MainWindow == null )
      {
        Log2.LogStep( "Could not add window" );
        return null;
      }
      MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
      MainWindow.SetTextScale( 1f, 1f );
      MainWindow.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      MainWindow.SetTextOffset( 0f, 0f );
      // A failure here is only logged; the window is still returned and still gets SetControl
      // below.
      if ( !AddPhonePortraitControls( MainWindow ) )
        Log2.LogStep( "Could not add buttons to window" );
      // Unlike the desktop window, the focus border is enabled here with false as its second
      // argument.
      if ( DeviceProfile.Settings.UseFocusBorder )
        MainWindow.SetFocusBorder( true, false );
      MainWindow.SetControl( this );
      return MainWindow;
    }

    /// <summary>
    /// Stacks every setting vertically across the full width. Each label sits on its own 20-high
    /// row with its control 25 below it, and label rows fall at y 5, 85, 165, 245 and 320. Full
    /// rows span x 15 to 625. The Play Layout and Shuffle Method controls stop at 495 so that the
    /// "?" buttons can fill 505 to 625.
    /// </summary>
    public bool AddPhonePortraitControls( Window target )
    {
      Background = null;
      ConfirmInputText = null;
      ConfirmInput = null;
      RotationText = null;
      Rotation = null;
      EffectsText = null;
      Effects = null;
      PlayLayoutText = null;
      PlayLayout = null;
      PlayLayoutInfo = null;
      ShuffleMethodText = null;
      ShuffleMethod = null;
      ShuffleMethodInfo = null;
      Device = null;
      HybridModeText = null;
      HybridMode = null;
      HybridModeInfo = null;
      if ( target == null )
      {
        Log2.LogStep( "No window" );
        return false;
      }
      bool flag = true;
      // Here the background is a small shrink-to-fit button at x 20 to 125 and y 370 to 415,
      // deactivated, instead of a large panel behind the rows.
      Background = target.GetButtons().AddButton( "Bg", Button.ButtonKind.Space, "Back1", "", 20f, 370f, 105f, 45f );
      if ( Background != null )
      {
        // Of the five layouts, this is the only one that sets shrink-to-fit on the background.
        Background.SetShrinkToFit( true );
        Background.SetFont( "Main" );
        Background.SetTextColour( 0f, 0f, 0f, 0.8f );
        Background.SetTextScale( 1f, 1f );
        Background.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        Background.Deactivate();
      }
      else
        flag = false;
      // Unlike the desktop, the confirm row is visible and active on this layout. Its label uses
      // HorizontalAlign.None where the desktop uses Right.
      ConfirmInputText = target.GetButtons().AddButton( "ConfirmInputText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Confirm Card Selection", 15f, 5f, 610f, 20f );
      if ( ConfirmInputText != null )
      {
        ConfirmInputText.SetFont( "Main" );
        ConfirmInputText.SetTextColour( 0f, 0f, 0f, 0.8f );
        ConfirmInputText.SetTextScale( 1f, 1f );
        // None is used for every stacked label here, and also for the PlayLayout control, while
        // the other value controls stay centred.
        ConfirmInputText.SetAlignment( TextRenderer.HorizontalAlign.None );
      }
      else
        flag = false;
      // The control row starts 25 below its label (30 against 5) and is 45 high, so it ends at y
      // 75, ten above the next label at 85.
      ConfirmInput = target.GetButtons().AddButton( "ConfirmInput", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 15f, 30f, 610f, 45f );
      if ( ConfirmInput != null )
      {
        ConfirmInput.SetFont( "Main" );
        ConfirmInput.SetTextColour( 0f, 0f, 0f, 0.8f );
        ConfirmInput.SetTextScale( 1f, 1f );
        ConfirmInput.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      RotationText = target.GetButtons().AddButton( "RotationText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Rotation", 15f, 85f, 610f, 20f );
      if ( RotationText != null )
      {
        RotationText.SetFont( "Main" );
        RotationText.SetTextColour( 0f, 0f, 0f, 0.8f );
        RotationText.SetTextScale( 1f, 1f );
        RotationText.SetAlignment( TextRenderer.HorizontalAlign.None );
      }
      else
        flag = false;
      Rotation = target.GetButtons().AddButton( "Rotation", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 15f, 110f, 610f, 45f );
      if ( Rotation != null )
      {
        Rotation.SetFont( "Main" );
        Rotation.SetTextColour( 0f, 0f, 0f, 0.8f );
        Rotation.SetTextScale( 1f, 1f );
        Rotation.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      EffectsText = target.GetButtons().AddButton( "EffectsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Effects", 15f, 165f, 610f, 20f );
      if ( EffectsText != null )
      {
        EffectsText.SetFont( "Main" );
        EffectsText.SetTextColour( 0f, 0f, 0f, 0.8f );
        EffectsText.SetTextScale( 1f, 1f );
        EffectsText.SetAlignment( TextRenderer.HorizontalAlign.None );
      }
      else
        flag = false;
      Effects = target.GetButtons().AddButton( "Effects", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 15f, 190f, 610f, 45f );
      if ( Effects != null )
      {
        Effects.SetFont( "Main" );
        Effects.SetTextColour( 0f, 0f, 0f, 0.8f );
        Effects.SetTextScale( 1f, 1f );
        Effects.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      PlayLayoutText = target.GetButtons().AddButton( "PlayLayoutText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Play Layout", 15f, 245f, 610f, 20f );
      if ( PlayLayoutText != null )
      {
        PlayLayoutText.SetFont( "Main" );
        PlayLayoutText.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayoutText.SetTextScale( 1f, 1f );
        PlayLayoutText.SetAlignment( TextRenderer.HorizontalAlign.None );
      }
      else
        flag = false;
      // PlayLayout is 480 wide, leaving the 505 to 625 strip on the same y 270 row for
      // PlayLayoutInfo.
      PlayLayout = target.GetButtons().AddButton( "PlayLayout", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 15f, 270f, 480f, 40f );
      if ( PlayLayout != null )
      {
        PlayLayout.SetFont( "Main" );
        PlayLayout.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayout.SetTextScale( 1f, 1f );
        PlayLayout.SetAlignment( TextRenderer.HorizontalAlign.None );
      }
      else
        flag = false;
      PlayLayoutInfo = target.GetButtons().AddButton( "PlayLayoutInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 505f, 270f, 120f, 40f );
      if ( PlayLayoutInfo != null )
      {
        PlayLayoutInfo.SetFont( "Main" );
        PlayLayoutInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayoutInfo.SetTextScale( 1f, 1f );
        PlayLayoutInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodText = target.GetButtons().AddButton( "ShuffleMethodText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shuffle Method", 15f, 320f, 610f, 20f );
      if ( ShuffleMethodText != null )
      {
        ShuffleMethodText.SetFont( "Main" );
        ShuffleMethodText.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethodText.SetTextScale( 1f, 1f );
        ShuffleMethodText.SetAlignment( TextRenderer.HorizontalAlign.None );
      }
      else
        flag = false;
      ShuffleMethod = target.GetButtons().AddButton( "ShuffleMethod", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 15f, 345f, 480f, 40f );
      if ( ShuffleMethod != null )
      {
        ShuffleMethod.SetFont( "Main" );
        ShuffleMethod.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethod.SetTextScale( 1f, 1f );
        ShuffleMethod.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodInfo = target.GetButtons().AddButton( "ShuffleMethodInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 505f, 345f, 120f, 40f );
      if ( ShuffleMethodInfo != null )
      {
        ShuffleMethodInfo.SetFont( "Main" );
        ShuffleMethodInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethodInfo.SetTextScale( 1f, 1f );
        ShuffleMethodInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // Device sits at x 40, inside the small background button, and is hidden and deactivated on
      // this layout.
      Device = target.GetButtons().AddButton( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", 40f, 385f, 60f, 30f );
      if ( Device != null )
      {
        Device.SetHidden( true );
        Device.SetFont( "Main" );
        Device.SetTextColour( 0f, 0f, 0f, 0.8f );
        Device.SetTextScale( 1f, 1f );
        Device.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        Device.Deactivate();
      }
      else
        flag = false;
      // The Mode row shares the bottom strip with the background, at y 390 with a 25 height. All
      // three of its buttons are deactivated on this layout.
      HybridModeText = target.GetButtons().AddButton( "HybridModeText", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Mode", 135f, 390f, 100f, 25f );
      if ( HybridModeText != null )
      {
        HybridModeText.SetFont( "Main" );
        HybridModeText.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridModeText.SetTextScale( 1f, 1f );
        HybridModeText.SetAlignment( TextRenderer.HorizontalAlign.Right );
        HybridModeText.Deactivate();
      }
      else
        flag = false;
      HybridMode = target.GetButtons().AddButton( "HybridMode", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 250f, 390f, 240f, 25f );
      if ( HybridMode != null )
      {
        HybridMode.SetFont( "Main" );
        HybridMode.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridMode.SetTextScale( 1f, 1f );
        HybridMode.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        HybridMode.Deactivate();
      }
      else
        flag = false;
      HybridModeInfo = target.GetButtons().AddButton( "HybridModeInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 435f, 380f, 50f, 25f );
      if ( HybridModeInfo != null )
      {
        HybridModeInfo.SetFont( "Main" );
        HybridModeInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridModeInfo.SetTextScale( 1f, 1f );
        HybridModeInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        HybridModeInfo.Deactivate();
      }
      else
        flag = false;
      if ( !flag )
      {
        Log2.LogStep( "Could not add button(s) to window" );
        return false;
      }
      return true;
    }

    /// <summary>
    /// Builds the phone-landscape window, shifted down 55 and 425 tall with the title and a
    /// default-textured back control, then adds the phone-landscape buttons. As with the other
    /// builders, only AddWindow failure returns null.
    /// </summary>
    public Window CreatePhoneLandscapeWindow( WindowWorkspace workspace )
    {
      MainWindow = null;
      Window.WindowOptions options = new Window.WindowOptions();
      options.Style = Window.WindowAnchor2.Standard;
      options.X = 0f;
      // 55 + 425 keeps the bottom edge at 480.
      options.Y = 55f;
      options.Width = 640f;
      options.Height = 425f;
      options.Anchor = Window.WindowAnchor.Default;
      options.ShowTitle = true;
      options.Resizable = false;
      options.ShowBack = true;
      options.BackgroundTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleOverlay = null;
      // Uses the default back texture, as phone portrait does.
      options.BackTexture = "MWIN_TEXBUT_DEFAULT";
      options.FontName = "Main";
      options.Title = "General Options";
      options.BackText = "Back";
      options.BWW = null;
      options.ExtraText = null;
      options.Overlay = null;
      options.Tooltip = null;
      workspace.SetLayout( DisplayProfile.Layout.PhoneLandscape );
      MainWindow = workspace.AddWindow( "MainWin", options );
      if ( MainWindow == null )
      {
        Log2.LogStep( "Could not add window" );
        return null;
      }
      MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
      MainWindow.SetTextScale( 1f, 1f );
      MainWindow.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      MainWindow.SetTextOffset( 0f, 0f );
      if ( !AddPhoneLandscapeControls( MainWindow ) )
        Log2.LogStep( "Could not add buttons to window" );
      if ( DeviceProfile.Settings.UseFocusBorder )
        MainWindow.SetFocusBorder( true, false );
      MainWindow.SetControl( this );
      return MainWindow;
    }

    /// <summary>
    /// Puts each label and its control on the same row: labels are right-aligned in x 5 to 255, and
    /// controls run from x 260 to 630. Rows are 50 high and step by 65, starting at y 15, 80, 145,
    /// 210 and 275. The Mode row and the Play Layout "?" button sit together lower down, at y 365
    /// to 370.
    /// </summary>
    public bool AddPhoneLandscapeControls( Window target )
    {
      Background = null;
      ConfirmInputText = null;
      ConfirmInput = null;
      RotationText = null;
      Rotation = null;
      EffectsText = null;
      Effects = null;
      PlayLayoutText = null;
      PlayLayout = null;
      PlayLayoutInfo = null;
      ShuffleMethodText = null;
      ShuffleMethod = null;
      ShuffleMethodInfo = null;
      Device = null;
      HybridModeText = null;
      HybridMode = null;
      HybridModeInfo = null;
      if ( target == null )
      {
        Log2.LogStep( "No window" );
        return false;
      }
      bool flag = true;
      // The background is a small 45 by 30 deactivated button at x 20, y 370, the same corner the
      // phone-portrait layout uses.
      Background = target.GetButtons().AddButton( "Bg", Button.ButtonKind.Space, "Back1", "", 20f, 370f, 45f, 30f );
      if ( Background != null )
      {
        Background.SetFont( "Main" );
        Background.SetTextColour( 0f, 0f, 0f, 0.8f );
        Background.SetTextScale( 1f, 1f );
        Background.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        Background.Deactivate();
      }
      else
        flag = false;
      // Shrink-to-fit is set on the first three label and control pairs and on PlayLayoutInfo, but
      // not on the Play Layout or Shuffle Method rows.
      ConfirmInputText = target.GetButtons().AddButton( "ConfirmInputText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Confirm Card Selection", 5f, 15f, 250f, 50f );
      if ( ConfirmInputText != null )
      {
        // Shrink-to-fit is set before the font, so the label keeps that flag whatever font is
        // applied next.
        ConfirmInputText.SetShrinkToFit( true );
        ConfirmInputText.SetFont( "Main" );
        ConfirmInputText.SetTextColour( 0f, 0f, 0f, 0.8f );
        ConfirmInputText.SetTextScale( 1f, 1f );
        ConfirmInputText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      // 260 + 370 = 630, so the control leaves 10 at the right edge of the 640-wide window.
      ConfirmInput = target.GetButtons().AddButton( "ConfirmInput", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 260f, 15f, 370f, 50f );
      if ( ConfirmInput != null )
      {
        ConfirmInput.SetShrinkToFit( true );
        ConfirmInput.SetFont( "Main" );
        ConfirmInput.SetTextColour( 0f, 0f, 0f, 0.8f );
        ConfirmInput.SetTextScale( 1f, 1f );
        ConfirmInput.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      RotationText = target.GetButtons().AddButton( "RotationText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Rotation", 5f, 80f, 250f, 50f );
      if ( RotationText != null )
      {
        RotationText.SetShrinkToFit( true );
        RotationText.SetFont( "Main" );
        RotationText.SetTextColour( 0f, 0f, 0f, 0.8f );
        RotationText.SetTextScale( 1f, 1f );
        RotationText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      Rotation = target.GetButtons().AddButton( "Rotation", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 260f, 80f, 370f, 50f );
      if ( Rotation != null )
      {
        Rotation.SetShrinkToFit( true );
        Rotation.SetFont( "Main" );
        Rotation.SetTextColour( 0f, 0f, 0f, 0.8f );
        Rotation.SetTextScale( 1f, 1f );
        Rotation.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      EffectsText = target.GetButtons().AddButton( "EffectsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Effects", 5f, 145f, 250f, 50f );
      if ( EffectsText != null )
      {
        EffectsText.SetShrinkToFit( true );
        EffectsText.SetFont( "Main" );
        EffectsText.SetTextColour( 0f, 0f, 0f, 0.8f );
        EffectsText.SetTextScale( 1f, 1f );
        EffectsText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      Effects = target.GetButtons().AddButton( "Effects", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 260f, 145f, 370f, 50f );
      if ( Effects != null )
      {
        Effects.SetShrinkToFit( true );
        Effects.SetFont( "Main" );
        Effects.SetTextColour( 0f, 0f, 0f, 0.8f );
        Effects.SetTextScale( 1f, 1f );
        Effects.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      PlayLayoutText = target.GetButtons().AddButton( "PlayLayoutText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Play Layout", 5f, 210f, 250f, 50f );
      if ( PlayLayoutText != null )
      {
        PlayLayoutText.SetFont( "Main" );
        PlayLayoutText.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayoutText.SetTextScale( 1f, 1f );
        PlayLayoutText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      PlayLayout = target.GetButtons().AddButton( "PlayLayout", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 260f, 210f, 370f, 50f );
      if ( PlayLayout != null )
      {
        PlayLayout.SetFont( "Main" );
        PlayLayout.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayout.SetTextScale( 1f, 1f );
        PlayLayout.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // The "?" for Play Layout is not on the Play Layout row (y 210). It sits at x 550 to 630, y
      // 365, on the bottom strip beside the Mode row.
      PlayLayoutInfo = target.GetButtons().AddButton( "PlayLayoutInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 550f, 365f, 80f, 50f );
      if ( PlayLayoutInfo != null )
      {
        PlayLayoutInfo.SetShrinkToFit( true );
        PlayLayoutInfo.SetFont( "Main" );
        PlayLayoutInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        PlayLayoutInfo.SetTextScale( 1f, 1f );
        PlayLayoutInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodText = target.GetButtons().AddButton( "ShuffleMethodText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shuffle Method", 5f, 275f, 250f, 50f );
      if ( ShuffleMethodText != null )
      {
        ShuffleMethodText.SetFont( "Main" );
        ShuffleMethodText.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethodText.SetTextScale( 1f, 1f );
        ShuffleMethodText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      ShuffleMethod = target.GetButtons().AddButton( "ShuffleMethod", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 260f, 275f, 290f, 50f );
      if ( ShuffleMethod != null )
      {
        ShuffleMethod.SetFont( "Main" );
        ShuffleMethod.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethod.SetTextScale( 1f, 1f );
        ShuffleMethod.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodInfo = target.GetButtons().AddButton( "ShuffleMethodInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 560f, 275f, 70f, 50f );
      if ( ShuffleMethodInfo != null )
      {
        ShuffleMethodInfo.SetFont( "Main" );
        ShuffleMethodInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        ShuffleMethodInfo.SetTextScale( 1f, 1f );
        ShuffleMethodInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // Device is hidden and deactivated here, as on phone portrait, and placed at x 280, y 360.
      Device = target.GetButtons().AddButton( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", 280f, 360f, 60f, 30f );
      if ( Device != null )
      {
        Device.SetHidden( true );
        Device.SetFont( "Main" );
        Device.SetTextColour( 0f, 0f, 0f, 0.8f );
        Device.SetTextScale( 1f, 1f );
        Device.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        Device.Deactivate();
      }
      else
        flag = false;
      // The Mode label runs from x 75 to 230.12, which leaves a 9.88 gap before the HybridMode
      // control at x 240. All three Mode buttons are deactivated on this layout.
      HybridModeText = target.GetButtons().AddButton( "HybridModeText", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Mode", 75f, 370f, 155.12f, 25f );
      if ( HybridModeText != null )
      {
        HybridModeText.SetFont( "Main" );
        HybridModeText.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridModeText.SetTextScale( 1f, 1f );
        HybridModeText.SetAlignment( TextRenderer.HorizontalAlign.Right );
        HybridModeText.Deactivate();
      }
      else
        flag = false;
      HybridMode = target.GetButtons().AddButton( "HybridMode", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 240f, 370f, 240f, 25f );
      if ( HybridMode != null )
      {
        HybridMode.SetFont( "Main" );
        HybridMode.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridMode.SetTextScale( 1f, 1f );
        HybridMode.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        HybridMode.Deactivate();
      }
      else
        flag = false;
      HybridModeInfo = target.GetButtons().AddButton( "HybridModeInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 490f, 370f, 50f, 25f );
      if ( HybridModeInfo != null )
      {
        HybridModeInfo.SetFont( "Main" );
        HybridModeInfo.SetTextColour( 0f, 0f, 0f, 0.8f );
        HybridModeInfo.SetTextScale( 1f, 1f );
        HybridModeInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
        HybridModeInfo.Deactivate();
      }
      else
        flag = false;
      if ( !flag )
      {
        Log2.LogStep( "Could not add button(s) to window" );
        return false;
      }
      return true;
    }

    /// <summary>
    /// Builds the tablet-portrait window, shifted down 35 and 445 tall with the title shown and the
    /// back control using the "NONE" texture, then adds the tablet-portrait buttons. Failure rules
    /// match the other builders.
    /// </summary>
    public Window CreateTabletPortraitWindow( WindowWorkspace workspace )
    {
      MainWindow = null;
      Window.WindowOptions options = new Window.WindowOptions();
      options.Style = Window.WindowAnchor2.Standard;
      options.X = 0f;
      // 35 + 445 keeps the bottom edge at 480.
      options.Y = 35f;
      options.Width = 640f;
      options.Height = 445f;
      options.Anchor = Window.WindowAnchor.Default;
      options.ShowTitle = true;
      options.Resizable = false;
      options.ShowBack = true;
      options.BackgroundTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleOverlay = null;
      // As on the desktop and tablet landscape, the back texture is "NONE", but unlike the desktop
      // the back control is shown.
      options.BackTexture = "MWIN_TEXBUT_NONE";
      options.FontName = "Main";
      options.Title = "General Options";
      options.BackText = "Back";
      options.BWW = null;
      options.ExtraText = null;
      options.Overlay = null;
      options.Tooltip = null;
      workspace.SetLayout( DisplayProfile.Layout.TabletPortrait );
      MainWindow = workspace.AddWindow( "MainWin", options );
      if ( MainWindow == null )
      {
        Log2.LogStep( "Could not add window" );
        return null;
      }
      MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
      MainWindow.SetTextScale( 1f, 1f );
      MainWindow.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      MainWindow.SetTextOffset( 0f, 0f );
      if ( !AddTabletPortraitControls( MainWindow ) )
        Log2.LogStep( "Could not add buttons to window" );
      if ( DeviceProfile.Settings.UseFocusBorder )
        MainWindow.SetFocusBorder( true, false );
      MainWindow.SetControl( this );
      return MainWindow;
    }

    /// <summary>
    /// Right-aligned labels fill x 30 to 170 and controls start at x 170. Every row ends at x 605:
    /// ConfirmInput is 230 + 375, Rotation is 170 + 435, and PlayLayout ends at 540 before its "?"
    /// at 555 + 50. Rows are 30 high and step by 45 from y 15. Nothing on this layout is hidden or
    /// deactivated.
    /// </summary>
    public bool AddTabletPortraitControls( Window target )
    {
      Background = null;
      ConfirmInputText = null;
      ConfirmInput = null;
      RotationText = null;
      Rotation = null;
      EffectsText = null;
      Effects = null;
      PlayLayoutText = null;
      PlayLayout = null;
      PlayLayoutInfo = null;
      ShuffleMethodText = null;
      ShuffleMethod = null;
      ShuffleMethodInfo = null;
      Device = null;
      HybridModeText = null;
      HybridMode = null;
      HybridModeInfo = null;
      if ( target == null )
      {
        Log2.LogStep( "No window" );
        return false;
      }
      bool flag = true;
      // The background panel spans 20 to 620 across and 5 to 330 down, enclosing every row, the
      // last of which ends at 240 + 30 = 270, and the Device button, which ends at 315.
      Background = target.GetButtons().AddButton( "Bg", Button.ButtonKind.Space, "Back1", "", 20f, 5f, 600f, 325f );
      if ( Background != null )
      {
        Background.SetFont( "Main" );
        // The tablet layouts use alpha 0.74 and text scale 0.9 on every button, where the desktop
        // and phone layouts use 0.8 and 1.
        Background.SetTextColour( 0f, 0f, 0f, 0.74f );
        Background.SetTextScale( 0.9f, 0.9f );
        Background.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // ConfirmInputText is 200 wide here, against 140 for the other labels. ConfirmInput
      // therefore starts at 230 rather than 170 and is 375 wide, so it still ends at 605.
      ConfirmInputText = target.GetButtons().AddButton( "ConfirmInputText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Confirm Card Selection", 30f, 15f, 200f, 30f );
      if ( ConfirmInputText != null )
      {
        ConfirmInputText.SetShrinkToFit( true );
        ConfirmInputText.SetFont( "Main" );
        ConfirmInputText.SetTextColour( 0f, 0f, 0f, 0.74f );
        ConfirmInputText.SetTextScale( 0.9f, 0.9f );
        ConfirmInputText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      ConfirmInput = target.GetButtons().AddButton( "ConfirmInput", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 230f, 15.01f, 375f, 30f );
      if ( ConfirmInput != null )
      {
        ConfirmInput.SetShrinkToFit( true );
        ConfirmInput.SetFont( "Main" );
        ConfirmInput.SetTextColour( 0f, 0f, 0f, 0.74f );
        ConfirmInput.SetTextScale( 0.9f, 0.9f );
        ConfirmInput.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      RotationText = target.GetButtons().AddButton( "RotationText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Rotation", 30f, 60f, 140f, 30f );
      if ( RotationText != null )
      {
        RotationText.SetShrinkToFit( true );
        RotationText.SetFont( "Main" );
        RotationText.SetTextColour( 0f, 0f, 0f, 0.74f );
        RotationText.SetTextScale( 0.9f, 0.9f );
        RotationText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      Rotation = target.GetButtons().AddButton( "Rotation", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 170f, 60f, 435f, 30f );
      if ( Rotation != null )
      {
        Rotation.SetShrinkToFit( true );
        Rotation.SetFont( "Main" );
        Rotation.SetTextColour( 0f, 0f, 0f, 0.74f );
        Rotation.SetTextScale( 0.9f, 0.9f );
        Rotation.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      EffectsText = target.GetButtons().AddButton( "EffectsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Effects", 30f, 105f, 140f, 30f );
      if ( EffectsText != null )
      {
        EffectsText.SetShrinkToFit( true );
        EffectsText.SetFont( "Main" );
        EffectsText.SetTextColour( 0f, 0f, 0f, 0.74f );
        EffectsText.SetTextScale( 0.9f, 0.9f );
        EffectsText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      Effects = target.GetButtons().AddButton( "Effects", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 170f, 105f, 435f, 30f );
      if ( Effects != null )
      {
        Effects.SetShrinkToFit( true );
        Effects.SetFont( "Main" );
        Effects.SetTextColour( 0f, 0f, 0f, 0.74f );
        Effects.SetTextScale( 0.9f, 0.9f );
        Effects.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      PlayLayoutText = target.GetButtons().AddButton( "PlayLayoutText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Play Layout", 30f, 150f, 140f, 30f );
      if ( PlayLayoutText != null )
      {
        PlayLayoutText.SetFont( "Main" );
        PlayLayoutText.SetTextColour( 0f, 0f, 0f, 0.74f );
        PlayLayoutText.SetTextScale( 0.9f, 0.9f );
        PlayLayoutText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      PlayLayout = target.GetButtons().AddButton( "PlayLayout", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 170f, 150f, 370f, 30f );
      if ( PlayLayout != null )
      {
        PlayLayout.SetFont( "Main" );
        PlayLayout.SetTextColour( 0f, 0f, 0f, 0.74f );
        PlayLayout.SetTextScale( 0.9f, 0.9f );
        PlayLayout.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      PlayLayoutInfo = target.GetButtons().AddButton( "PlayLayoutInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 555f, 150f, 50f, 30f );
      if ( PlayLayoutInfo != null )
      {
        PlayLayoutInfo.SetShrinkToFit( true );
        PlayLayoutInfo.SetFont( "Main" );
        PlayLayoutInfo.SetTextColour( 0f, 0f, 0f, 0.74f );
        PlayLayoutInfo.SetTextScale( 0.9f, 0.9f );
        PlayLayoutInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodText = target.GetButtons().AddButton( "ShuffleMethodText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shuffle Method", 30f, 195f, 140f, 30f );
      if ( ShuffleMethodText != null )
      {
        ShuffleMethodText.SetFont( "Main" );
        ShuffleMethodText.SetTextColour( 0f, 0f, 0f, 0.74f );
        ShuffleMethodText.SetTextScale( 0.9f, 0.9f );
        ShuffleMethodText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      ShuffleMethod = target.GetButtons().AddButton( "ShuffleMethod", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 170f, 195f, 370f, 30f );
      if ( ShuffleMethod != null )
      {
        ShuffleMethod.SetFont( "Main" );
        ShuffleMethod.SetTextColour( 0f, 0f, 0f, 0.74f );
        ShuffleMethod.SetTextScale( 0.9f, 0.9f );
        ShuffleMethod.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodInfo = target.GetButtons().AddButton( "ShuffleMethodInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 555f, 195f, 50f, 30f );
      if ( ShuffleMethodInfo != null )
      {
        ShuffleMethodInfo.SetFont( "Main" );
        ShuffleMethodInfo.SetTextColour( 0f, 0f, 0f, 0.74f );
        ShuffleMethodInfo.SetTextScale( 0.9f, 0.9f );
        ShuffleMethodInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // Device is visible and active on this layout, at x 520 to 605, y 285, just below the Mode
      // row.
      Device = target.GetButtons().AddButton( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", 520f, 285f, 85f, 30f );
      if ( Device != null )
      {
        Device.SetShrinkToFit( true );
        Device.SetFont( "Main" );
        Device.SetTextColour( 0f, 0f, 0f, 0.74f );
        Device.SetTextScale( 0.9f, 0.9f );
        Device.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      HybridModeText = target.GetButtons().AddButton( "HybridModeText", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Mode", 30f, 240f, 140f, 30f );
      if ( HybridModeText != null )
      {
        HybridModeText.SetShrinkToFit( true );
        HybridModeText.SetFont( "Main" );
        HybridModeText.SetTextColour( 0f, 0f, 0f, 0.74f );
        HybridModeText.SetTextScale( 0.9f, 0.9f );
        HybridModeText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      // The y of 240.01 sits 0.01 below the 240 used by the rest of the Mode row.
      HybridMode = target.GetButtons().AddButton( "HybridMode", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 170f, 240.01f, 370f, 30f );
      if ( HybridMode != null )
      {
        HybridMode.SetShrinkToFit( true );
        HybridMode.SetFont( "Main" );
        HybridMode.SetTextColour( 0f, 0f, 0f, 0.74f );
        HybridMode.SetTextScale( 0.9f, 0.9f );
        HybridMode.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      HybridModeInfo = target.GetButtons().AddButton( "HybridModeInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 555f, 240f, 50f, 30f );
      if ( HybridModeInfo != null )
      {
        HybridModeInfo.SetShrinkToFit( true );
        HybridModeInfo.SetFont( "Main" );
        HybridModeInfo.SetTextColour( 0f, 0f, 0f, 0.74f );
        HybridModeInfo.SetTextScale( 0.9f, 0.9f );
        HybridModeInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      if ( !flag )
      {
        Log2.LogStep( "Could not add button(s) to window" );
        return false;
      }
      return true;
    }

    /// <summary>
    /// Builds the tablet-landscape window, shifted down 40 and 440 tall (40 + 440 = 480) with the
    /// title and a "NONE"-textured back control, then adds the tablet-landscape buttons. Only
    /// AddWindow failure returns null.
    /// </summary>
    public Window CreateTabletLandscapeWindow( WindowWorkspace workspace )
    {
      MainWindow = null;
      Window.WindowOptions options = new Window.WindowOptions();
      options.Style = Window.WindowAnchor2.Standard;
      options.X = 0f;
      // The offset here is 40, against 35 on tablet portrait and 50 and 55 on the phone layouts.
      options.Y = 40f;
      options.Width = 640f;
      options.Height = 440f;
      options.Anchor = Window.WindowAnchor.Default;
      options.ShowTitle = true;
      options.Resizable = false;
      options.ShowBack = true;
      options.BackgroundTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleTexture = "MWIN_TEXBUT_DEFAULT";
      options.TitleOverlay = null;
      options.BackTexture = "MWIN_TEXBUT_NONE";
      options.FontName = "Main";
      options.Title = "General Options";
      options.BackText = "Back";
      options.BWW = null;
      options.ExtraText = null;
      options.Overlay = null;
      options.Tooltip = null;
      workspace.SetLayout( DisplayProfile.Layout.TabletLandscape );
      MainWindow = workspace.AddWindow( "MainWin", options );
      if ( MainWindow == null )
      {
        Log2.LogStep( "Could not add window" );
        return null;
      }
      MainWindow.SetTextColour( 0f, 0f, 0f, 0.8f );
      MainWindow.SetTextScale( 1f, 1f );
      MainWindow.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      MainWindow.SetTextOffset( 0f, 0f );
      if ( !AddTabletLandscapeControls( MainWindow ) )
        Log2.LogStep( "Could not add buttons to window" );
      if ( DeviceProfile.Settings.UseFocusBorder )
        MainWindow.SetFocusBorder( true, false );
      MainWindow.SetControl( this );
      return MainWindow;
    }

    /// <summary>
    /// Right-aligned labels fill x 25 to 195 and controls start at x 200. Rows end at x 615, with
    /// ConfirmInput at 200 + 415 and PlayLayout ending at 565 before its "?" at 575 + 40. Rows are
    /// 35 high and step by 45 from y 20. As on tablet portrait, nothing is hidden or deactivated.
    /// </summary>
    public bool AddTabletLandscapeControls( Window target )
    {
      Background = null;
      ConfirmInputText = null;
      ConfirmInput = null;
      RotationText = null;
      Rotation = null;
      EffectsText = null;
      Effects = null;
      PlayLayoutText = null;
      PlayLayout = null;
      PlayLayoutInfo = null;
      ShuffleMethodText = null;
      ShuffleMethod = null;
      ShuffleMethodInfo = null;
      Device = null;
      HybridModeText = null;
      HybridMode = null;
      HybridModeInfo = null;
      if ( target == null )
      {
        Log2.LogStep( "No window" );
        return false;
      }
      bool flag = true;
      // The background spans 15 to 625 across and 5 to 295 down, which encloses the last row
      // ending at 245 + 35 = 280.
      Background = target.GetButtons().AddButton( "Bg", Button.ButtonKind.Space, "Back1", "", 15f, 5f, 610f, 290f );
      if ( Background != null )
      {
        Background.SetFont( "Main" );
        Background.SetTextColour( 0f, 0f, 0f, 0.74f );
        Background.SetTextScale( 0.9f, 0.9f );
        Background.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // Labels here are 170 wide and 35 high, against 140 and 30 on tablet portrait.
      ConfirmInputText = target.GetButtons().AddButton( "ConfirmInputText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Confirm Card Selection", 25f, 20f, 170f, 35f );
      if ( ConfirmInputText != null )
      {
        ConfirmInputText.SetShrinkToFit( true );
        ConfirmInputText.SetFont( "Main" );
        ConfirmInputText.SetTextColour( 0f, 0f, 0f, 0.74f );
        ConfirmInputText.SetTextScale( 0.9f, 0.9f );
        ConfirmInputText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      ConfirmInput = target.GetButtons().AddButton( "ConfirmInput", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 200f, 20f, 415f, 35f );
      if ( ConfirmInput != null )
      {
        ConfirmInput.SetShrinkToFit( true );
        ConfirmInput.SetFont( "Main" );
        ConfirmInput.SetTextColour( 0f, 0f, 0f, 0.74f );
        ConfirmInput.SetTextScale( 0.9f, 0.9f );
        ConfirmInput.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      RotationText = target.GetButtons().AddButton( "RotationText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Rotation", 25f, 65f, 170f, 35f );
      if ( RotationText != null )
      {
        RotationText.SetShrinkToFit( true );
        RotationText.SetFont( "Main" );
        RotationText.SetTextColour( 0f, 0f, 0f, 0.74f );
        RotationText.SetTextScale( 0.9f, 0.9f );
        RotationText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      Rotation = target.GetButtons().AddButton( "Rotation", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 200f, 65f, 415f, 35f );
      if ( Rotation != null )
      {
        Rotation.SetShrinkToFit( true );
        Rotation.SetFont( "Main" );
        Rotation.SetTextColour( 0f, 0f, 0f, 0.74f );
        Rotation.SetTextScale( 0.9f, 0.9f );
        Rotation.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      EffectsText = target.GetButtons().AddButton( "EffectsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Effects", 25f, 110f, 170f, 35f );
      if ( EffectsText != null )
      {
        EffectsText.SetShrinkToFit( true );
        EffectsText.SetFont( "Main" );
        EffectsText.SetTextColour( 0f, 0f, 0f, 0.74f );
        EffectsText.SetTextScale( 0.9f, 0.9f );
        EffectsText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      Effects = target.GetButtons().AddButton( "Effects", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 200f, 110f, 415f, 35f );
      if ( Effects != null )
      {
        Effects.SetShrinkToFit( true );
        Effects.SetFont( "Main" );
        Effects.SetTextColour( 0f, 0f, 0f, 0.74f );
        Effects.SetTextScale( 0.9f, 0.9f );
        Effects.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      PlayLayoutText = target.GetButtons().AddButton( "PlayLayoutText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Play Layout", 25f, 155f, 170f, 35f );
      if ( PlayLayoutText != null )
      {
        PlayLayoutText.SetFont( "Main" );
        PlayLayoutText.SetTextColour( 0f, 0f, 0f, 0.74f );
        PlayLayoutText.SetTextScale( 0.9f, 0.9f );
        PlayLayoutText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      PlayLayout = target.GetButtons().AddButton( "PlayLayout", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 200f, 155f, 365f, 35f );
      if ( PlayLayout != null )
      {
        PlayLayout.SetFont( "Main" );
        PlayLayout.SetTextColour( 0f, 0f, 0f, 0.74f );
        PlayLayout.SetTextScale( 0.9f, 0.9f );
        PlayLayout.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      PlayLayoutInfo = target.GetButtons().AddButton( "PlayLayoutInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 575f, 155f, 40f, 35f );
      if ( PlayLayoutInfo != null )
      {
        PlayLayoutInfo.SetShrinkToFit( true );
        PlayLayoutInfo.SetFont( "Main" );
        PlayLayoutInfo.SetTextColour( 0f, 0f, 0f, 0.74f );
        PlayLayoutInfo.SetTextScale( 0.9f, 0.9f );
        PlayLayoutInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodText = target.GetButtons().AddButton( "ShuffleMethodText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Shuffle Method", 25f, 200f, 170f, 35f );
      if ( ShuffleMethodText != null )
      {
        ShuffleMethodText.SetFont( "Main" );
        ShuffleMethodText.SetTextColour( 0f, 0f, 0f, 0.74f );
        ShuffleMethodText.SetTextScale( 0.9f, 0.9f );
        ShuffleMethodText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      ShuffleMethod = target.GetButtons().AddButton( "ShuffleMethod", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", "Row 1", 200f, 200f, 365f, 35f );
      if ( ShuffleMethod != null )
      {
        ShuffleMethod.SetFont( "Main" );
        ShuffleMethod.SetTextColour( 0f, 0f, 0f, 0.74f );
        ShuffleMethod.SetTextScale( 0.9f, 0.9f );
        ShuffleMethod.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      ShuffleMethodInfo = target.GetButtons().AddButton( "ShuffleMethodInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 575f, 200f, 40f, 35f );
      if ( ShuffleMethodInfo != null )
      {
        ShuffleMethodInfo.SetFont( "Main" );
        ShuffleMethodInfo.SetTextColour( 0f, 0f, 0f, 0.74f );
        ShuffleMethodInfo.SetTextScale( 0.9f, 0.9f );
        ShuffleMethodInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // Device shares the y 245 row with the Mode controls, taking x 25 to 95 of the label column.
      // The Mode label is narrowed to x 115 to 195 to make room.
      Device = target.GetButtons().AddButton( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", 25f, 245f, 70f, 35f );
      if ( Device != null )
      {
        Device.SetShrinkToFit( true );
        Device.SetFont( "Main" );
        Device.SetTextColour( 0f, 0f, 0f, 0.74f );
        Device.SetTextScale( 0.9f, 0.9f );
        Device.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // The Mode label stays right-aligned, so it still ends flush against the HybridMode control
      // at x 200.
      HybridModeText = target.GetButtons().AddButton( "HybridModeText", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Mode", 115f, 245f, 80f, 35f );
      if ( HybridModeText != null )
      {
        HybridModeText.SetShrinkToFit( true );
        HybridModeText.SetFont( "Main" );
        HybridModeText.SetTextColour( 0f, 0f, 0f, 0.74f );
        HybridModeText.SetTextScale( 0.9f, 0.9f );
        HybridModeText.SetAlignment( TextRenderer.HorizontalAlign.Right );
      }
      else
        flag = false;
      HybridMode = target.GetButtons().AddButton( "HybridMode", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 200f, 245f, 365f, 35f );
      if ( HybridMode != null )
      {
        HybridMode.SetShrinkToFit( true );
        HybridMode.SetFont( "Main" );
        HybridMode.SetTextColour( 0f, 0f, 0f, 0.74f );
        HybridMode.SetTextScale( 0.9f, 0.9f );
        HybridMode.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      HybridModeInfo = target.GetButtons().AddButton( "HybridModeInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 575f, 245f, 40f, 35f );
      if ( HybridModeInfo != null )
      {
        HybridModeInfo.SetShrinkToFit( true );
        HybridModeInfo.SetFont( "Main" );
        HybridModeInfo.SetTextColour( 0f, 0f, 0f, 0.74f );
        HybridModeInfo.SetTextScale( 0.9f, 0.9f );
        HybridModeInfo.SetAlignment( TextRenderer.HorizontalAlign.Centre );
      }
      else
        flag = false;
      // As in the other Add*Controls methods, one log line covers every failed button, and false
      // is the only sign of a partial layout.
      if ( !flag )
      {
        Log2.LogStep( "Could not add button(s) to window" );
        return false;
      }
      return true;
    }

    /// <summary>
    /// Clears the workspace, the window and all seventeen button references, but not DeviceProfile.
    /// Both constructors call it before binding, so the layout starts with nothing built.
    /// </summary>
    public override void OnLoad()
    {
      // The workspace and window are cleared here as well as the buttons. The Add*Controls methods
      // reset only the buttons, and the Create*Window methods reset only the window.
      GeneralCollection = null;
      MainWindow = null;
      Background = null;
      ConfirmInputText = null;
      ConfirmInput = null;
      RotationText = null;
      Rotation = null;
      EffectsText = null;
      Effects = null;
      PlayLayoutText = null;
      PlayLayout = null;
      PlayLayoutInfo = null;
      ShuffleMethodText = null;
      ShuffleMethod = null;
      ShuffleMethodInfo = null;
      Device = null;
      HybridModeText = null;
      HybridMode = null;
      HybridModeInfo = null;
    }
  }
}
