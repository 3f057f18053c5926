/*
 * Builds a chat settings window with a place button, two column headings and five slider controls,
 * and lays it out for one of five display layouts. When the host is ready, OnHostReady calls
 * BuildOptionsCollection. That adds a "ChatOptions" collection to a desktop and picks one
 * Create*Window method from the window manager's layout, with any other layout getting the desktop
 * version. Each Create*Window adds a "Main" window, styles it and fills it through the matching
 * Add*Controls, which clear and then reassign the shared public control fields. ApplyLayout runs
 * the same control builders on a window that already exists. CurrentProfile is read from the bound
 * window when binding, and the phone creators depend on it, so binding has to happen before they
 * run.
 */
using System;
using System.Collections.Generic;
using App.Core;
using App.Widgets;
using App.Menus;
using Utilities;

namespace App.Boards {
    /// <summary>
    /// Manages the chat settings window.
    /// </summary>
    public class ChatSettingsPanel : Control {
        /// <summary>
        /// Profile of the bound window. It is null until a constructor or BindContext finds a
        /// window. CreatePhonePortraitWindow and CreatePhoneLandscapeWindow read its Display
        /// without a null check, so it must be set before either of them runs.
        /// </summary>
        public DisplayProfile CurrentProfile = null;

        // Public UI objects.
        public WindowWorkspace ChatOptionsCollection = null;
        /// <summary>
        /// The window built by the most recent Create*Window call. Each creator sets it to null
        /// first, so if AddWindow fails it stays null instead of pointing at an older window. Every
        /// layout shares this one field, so only the last window built is reachable through it.
        /// </summary>
        public Window          ChatSettingsWindow    = null;

        // Place label.
        public Button          PlaceLabel            = null;

        // Avatar Settings
        public Button          AvatarsHeadingLabel   = null;
        /// <summary>
        /// Avatar-column sliders for size, opacity and duration. Each Add*Controls call reassigns
        /// them through the AddButton overload that takes no button kind. After a call they refer
        /// only to the controls in the window passed to that call.
        /// </summary>
        public SliderControl   AvChatSizeControl     = null;
        public SliderControl   AvChatAlphaControl    = null;
        public SliderControl   AvChatDurationControl = null;

        // List Settings
        public Button          ListsHeadingLabel     = null;
        /// <summary>
        /// Screen-column sliders for size and opacity. The screen column has no duration slider in
        /// any of the layouts. Like the avatar sliders, they are cleared and rebuilt by every
        /// Add*Controls call.
        /// </summary>
        public SliderControl   ListChatSizeControl   = null;
        public SliderControl   ListChatAlphaControl  = null;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="pMwin">MWin UI system</param>
        /// <param name="pDefaultDesktop">Default desktop</param>
        public ChatSettingsPanel( WindowManager pMwin, ScreenHost pDefaultDesktop )
            : base( pMwin, pDefaultDesktop ) {
            // Init local stuff.
            CurrentProfile = null;

            // Base initialization.
            OnLoad();

            // If a desktop is provided, bind to it.
            if ( pDefaultDesktop != null ) {
                // OnLoad has already cleared every UI reference by this point. Binding now records
                // the desktop and fetches its window, and BindContext also sets CurrentProfile
                // from that window.
                BindContext( pDefaultDesktop );
            }

            // Take the profile.
            if ( window != null ) {
                // window is an inherited field. When a desktop was passed, BindContext has already
                // set it and this reads the same profile a second time. When no desktop was
                // passed, this step picks up whatever window the base class already holds, so the
                // profile can still be filled without binding.
                CurrentProfile = window.Profile;
            }
        }


        /// <summary>
        /// Constructor - with default desktop.
        /// </summary>
        /// <param name="pDefaultDesktop">Default desktop</param>
        public ChatSettingsPanel( ScreenHost pDefaultDesktop )
            : base( pDefaultDesktop ) {
            // Init local stuff.
            CurrentProfile = null;

            // Base initialization.
            OnLoad();

            // If a desktop is provided, bind to it.
            if ( pDefaultDesktop != null ) {
                // This is the same sequence as the two-argument constructor. Only the base call
                // differs, taking the desktop alone without a window manager, so CurrentProfile
                // ends up null when neither BindContext nor the inherited window supplies one.
                BindContext( pDefaultDesktop );
            }

            // Take the profile.
            if ( window != null ) {
                // This line can still fill CurrentProfile when the desktop was null. It does so
                // only if the base class already holds a window, because BindContext was skipped.
                CurrentProfile = window.Profile;
            }
        }


        /// <summary>
        /// Bind to a desktop.
        /// </summary>
        /// <param name="pDesktop">Desktop</param>
        public void BindContext( ScreenHost pDesktop ) {
            // Check inputs.
            Log2.LogCondition( pDesktop != null && pDesktop.GetWindow() != null, "" );

            // Record.
            base.BindContext( pDesktop );
            // The window is taken from the desktop again here because the log call above only
            // records a failed check and does not stop execution. With no window,
            // CurrentProfile stays null.
            window = pDesktop.GetWindow();
            // The profile set here is the one the phone window creators later check for IsPhone.
            // Re-binding to another desktop therefore changes whether phone windows are centred on
            // the next build.
            CurrentProfile = window != null ? window.Profile : null;
        }


        /// <summary>
        /// Bind to a desktop and open on a screen, returning success.
        /// </summary>
        /// <param name="pDesktop">Desktop</param>
        /// <param name="pScreen">Screen</param>
        /// <returns>Success</returns>
        public bool AttachAndOpen( ScreenHost pDesktop, ScreenId pScreen ) {
            // Check inputs.
            Log2.LogCondition( pDesktop != null, "" );

            // Record.
            BindContext( pDesktop );
            // BindContext runs first, so window and CurrentProfile already reflect this desktop
            // when registerAndLoad receives the panel for the given screen. The bool that
            // registerAndLoad returns is passed back unchanged as this method's success value.
            return pDesktop.registerAndLoad( pScreen, this );
        }


        /// <summary>
        /// Receive a message.
        /// </summary>
        /// <param name="pMsg">Message</param>
        public override void OnData( Object pMsg ) {
        }


        /// <summary>
        /// Refresh the mwin (and all elements).
        /// </summary>
        public override void OnRedraw() {
        }


        /// <summary>
        /// Receive an input event.
        /// </summary>
        /// <param name="pEvent">Event</param>
        public override void OnEvent( InputEvent pEvent ) {
        }


        /// <summary>
        /// Receive a button command.
        /// </summary>
        /// <param name="pButton">Button</param>
        /// <param name="pSnapshot">Button state</param>
        /// <returns>Whether handled</returns>
        public override bool OnCommand( Button pButton, Button.ButtonSnapshot pSnapshot ) {
            return false;
        }


        /// <summary>
        /// Build the UI once the host is ready.
        /// </summary>
        /// <param name="pMwin">MWin UI system</param>
        /// <returns>Success</returns>
        public override bool OnHostReady( WindowManager pMwin ) {
            // Without a window manager neither a desktop nor a layout can be looked up. The method
            // logs and reports failure before touching any fields.
            if ( pMwin == null ) {
                Log2.LogStep( "No mwin" );
                return false;
            }
            // The manager's default desktop is passed in explicitly. If it is null,
            // BuildOptionsCollection asks the manager for the default desktop a second time and
            // logs the failure when that also returns null.
            if ( BuildOptionsCollection( pMwin, pMwin.GetDefaultDesktop() ) == null ) {
                return false;
            }
            // Success here means only that the collection was created. BuildOptionsCollection
            // ignores what the creators return, so true is returned even if the window or its
            // buttons could not be added.
            return true;
        }


        /// <summary>
        /// Create the options collection with the window for the current layout.
        /// </summary>
        /// <param name="pMwin">MWin UI system</param>
        /// <param name="pDesktop">Desktop (or null for the default one)</param>
        /// <returns>Collection (or null on error)</returns>
        public WindowWorkspace BuildOptionsCollection( WindowManager pMwin, PopupCollectionManager pDesktop ) {
            // The field is cleared first so that each early return below leaves it null. It is
            // assigned only once a collection exists and a creator has run.
            ChatOptionsCollection = null;
            if ( pMwin == null ) {
                Log2.LogStep( "No mwin" );
                return null;
            }

            // Get the desktop.
            PopupCollectionManager tDesktop;
            // A caller-supplied desktop takes precedence. Only a null argument falls back to the
            // manager's default desktop.
            if ( pDesktop != null ) {
                tDesktop = pDesktop;
            } else {
                tDesktop = pMwin.GetDefaultDesktop();
                // With no usable desktop there is nowhere to add the collection. The method
                // returns null and ChatOptionsCollection stays cleared.
                if ( tDesktop == null ) {
                    Log2.LogStep( "Could not get default desktop" );
                    return null;
                }
            }

            // Add the collection.
            WindowWorkspace tHolder = tDesktop.AddCollection( "ChatOptions" );
            // If AddCollection returns null, no window is built. The null result is what makes
            // OnHostReady return false.
            if ( tHolder == null ) {
                Log2.LogStep( "Could not create collection 'ChatOptions'" );
                return null;
            }
            // The collection first takes the manager's layout. The chosen creator then sets it
            // again to its own fixed layout. The two values differ only in the fallback case,
            // where a layout outside the five handled below is switched to Desktop.
            tHolder.SetLayout( pMwin.GetLayout() );

            // Create the window for the layout.
            bool tDone = false;
            // This is a series of independent checks rather than an else-if chain, and GetLayout
            // is called again for each one. Each compares against a different layout value, so if
            // GetLayout returns the same value each time, at most one creator runs and tDone
            // records that one did.
            if ( pMwin.GetLayout() == DisplayProfile.Layout.Desktop ) {
                CreateDesktopWindow( tHolder );
                tDone = true;
            }
            if ( pMwin.GetLayout() == DisplayProfile.Layout.PhonePortrait ) {
                CreatePhonePortraitWindow( tHolder );
                tDone = true;
            }
            if ( pMwin.GetLayout() == DisplayProfile.Layout.PhoneLandscape ) {
                CreatePhoneLandscapeWindow( tHolder );
                tDone = true;
            }
            if ( pMwin.GetLayout() == DisplayProfile.Layout.TabletPortrait ) {
                CreateTabletPortraitWindow( tHolder );
                tDone = true;
            }
            if ( pMwin.GetLayout() == DisplayProfile.Layout.TabletLandscape ) {
                CreateTabletLandscapeWindow( tHolder );
                tDone = true;
            }
            // None of the five layouts matched. Any other layout value gets the desktop window,
            // with the desktop geometry and the desktop control set.
            if ( !tDone ) {
                CreateDesktopWindow( tHolder );
            }

            // This is stored only after a creator has run. Because the creator's return value is
            // not checked, the collection is stored and returned even when AddWindow failed and
            // ChatSettingsWindow is null.
            ChatOptionsCollection = tHolder;
            return tHolder;
        }


        /// <summary>
        /// Add the buttons for a layout to an existing window.
        /// </summary>
        /// <param name="pLayout">Layout</param>
        /// <param name="pWin">Window</param>
        /// <returns>Success</returns>
        public bool ApplyLayout( DisplayProfile.Layout pLayout, Window pWin ) {
            // A null window is rejected before any control fields are touched. This differs from
            // the Add*Controls methods, which clear all of their fields before checking their
            // window.
            if ( pWin == null ) {
                Log2.LogNoteF( null );
                return false;
            }
            // The dispatch matches BuildOptionsCollection, but it only adds controls to the given
            // window. It does not create a window, does not call SetLayout on a collection and
            // does not register a delegate.
            bool tDone = false;
            if ( pLayout == DisplayProfile.Layout.Desktop ) {
                AddDesktopControls( pWin );
                tDone = true;
            }
            if ( pLayout == DisplayProfile.Layout.PhonePortrait ) {
                AddPhonePortraitControls( pWin );
                tDone = true;
            }
            if ( pLayout == DisplayProfile.Layout.PhoneLandscape ) {
                AddPhoneLandscapeControls( pWin );
                tDone = true;
            }
            if ( pLayout == DisplayProfile.Layout.TabletPortrait ) {
                AddTabletPortraitControls( pWin );
                tDone = true;
            }
            if ( pLayout == DisplayProfile.Layout.TabletLandscape ) {
                AddTabletLandscapeControls( pWin );
                tDone = true;
            }
            // A layout outside the five handled ones falls back to the desktop control set, the
            // same choice BuildOptionsCollection makes for windows.
            if ( !tDone ) {
                AddDesktopControls( pWin );
                tDone = true;
            }
            // After the fallback, tDone is true on every path that reaches this line. The result
            // is therefore true for any non-null window, whatever the chosen Add*Controls call
            // returned.
            return tDone;
        }


        /// <summary>
        /// Create a desktop window.
        /// </summary>
        /// <param name="pHolderBtns">MWin collection (to add windows to)</param>
        /// <returns>Window (or null on error)</returns>
        public Window CreateDesktopWindow( WindowWorkspace pHolderBtns ) {
            // Init objects.
            ChatSettingsWindow = null;

            // Set up various elements.
            var tWinOptions = new Window.WindowOptions {
                ParentID = "Main",
                WindowTitle = "Chat Settings",
                XNum = 180.0f, YNum = 162.5f, XDen = 280.0f, YDen = 155,
                ZoomType = Window.WindowAnchor2.Standard,
                Anchor = Window.WindowAnchor.Plain,
                HasTitle = true, HasGoBtn = true, HasByeBtn = true,
                GoBtn = "MWIN_TEXBUT_DEFAULT", GoBtnTall = "MWIN_TEXBUT_DEFAULT",
                ByeBtn = "MWIN_TEXBUT_DEFAULT", ByeBtnTall = "MWIN_TEXBUT_DEFAULT",
                GoText = "Back", InfoText = "Info.",
                GoBtnIcon = null,
                ByeBtnIcon = "Common_ButtonGoBack",
                TitleTextID = null,
            };
            // The holder is switched to Desktop regardless of its current layout. Calling this
            // method directly, or reaching it through the fallback, always leaves the collection
            // in desktop layout.
            pHolderBtns.SetLayout( DisplayProfile.Layout.Desktop );
            // The window is added under the id "Main". Every control added below calls setParentID
            // with the same "Main" id.
            ChatSettingsWindow = pHolderBtns.AddWindow( "Main", tWinOptions );
            // When AddWindow fails, no buttons are added and no delegate is registered.
            // ChatSettingsWindow stays null from the reset above.
            if ( ChatSettingsWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            // The window is tinted white at 0.8 alpha. The controls below use the same 0.8, and
            // the headings use 0.7.
            ChatSettingsWindow.setColor( 1.0f, 1.0f, 1.0f, 0.8f );
            ChatSettingsWindow.setLineSpacing( 1.0f, 1.0f );
            ChatSettingsWindow.setLineJust( TextRenderer.HorizontalAlign.Centre );
            // The window is placed at 0,0 after it is created. The window options above still
            // carry their own layout numbers of 180, 162.5, 280 and 155.
            ChatSettingsWindow.setPos( 0, 0 );

            // Add buttons.
            if ( !AddDesktopControls( ChatSettingsWindow ) ) {
                // A failure to add buttons is only logged. The window is still registered and
                // returned, so a caller gets a non-null window that may be missing some controls.
                Log2.LogStep( "Could not add buttons to window" );
            }

            // Refresh layout.
            ChatSettingsWindow.registerDelegate( this );
            // Registering this panel as the window's delegate is the last step on every path that
            // produced a window, including the path where some buttons could not be added.
            return ChatSettingsWindow;
        }


        /// <summary>
        /// Add buttons to a window assuming Desktop Layout.
        /// </summary>
        /// <param name="pWin">Window</param>
        /// <returns>Success</returns>
        public bool AddDesktopControls( Window pWin ) {
            // Set up buttons.
            PlaceLabel = null;

            // Avatar settings.
            AvatarsHeadingLabel = null;
            // Every control field is cleared before the window check. After a null window or a
            // failed AddButton, the affected fields are null rather than pointing at controls in a
            // window built earlier.
            AvChatSizeControl = null;
            AvChatAlphaControl = null;
            AvChatDurationControl = null;

            // List settings.
            ListsHeadingLabel = null;
            ListChatSizeControl = null;
            ListChatAlphaControl = null;

            // Check inputs.
            if ( pWin == null ) {
                Log2.LogStep( "No window" );
                // A null window returns false with all seven control fields already null.
                // PlaceLabel is among them.
                return false;
            }
            // tOk collects failures across all eight AddButton calls. Each control is still
            // attempted after an earlier one fails, so one missing control does not stop the rest
            // from being created.
            bool tOk = true;

            // Add place selector.
            PlaceLabel = pWin.getButtonCollection().AddButton(
                "Place", Button.ButtonKind.Star,
                "MWIN_TEXBUT_DEFAULT", "", 30, 15, 220, 20 );
            // The place button is of Star kind with empty text, placed at 30,15 with a width of
            // 220. It spans 30 to 250 across the top, above both columns.
            if ( PlaceLabel != null ) {
                PlaceLabel.setAutoPad( true );
                PlaceLabel.setParentID( "Main" );
                PlaceLabel.setColor( 1, 1, 1, 0.8f );
                PlaceLabel.setLineSpacing( 1f, 1f );
                PlaceLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add avatar settings.
            AvatarsHeadingLabel = pWin.getButtonCollection().AddButton(
                "AvatarsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Avatar Texts", 25, 45, 110, 20 );
            // Headings are Space buttons using the MWIN_TEXBUT_NONE style. They are dimmer than
            // the sliders, with alpha 0.7 against 0.8, and use tighter 0.9 line spacing. The
            // avatar heading sits at 25,45 and the screen heading at 145,45.
            if ( AvatarsHeadingLabel != null ) {
                AvatarsHeadingLabel.setAutoPad( true );
                AvatarsHeadingLabel.setParentID( "Main" );
                AvatarsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                AvatarsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                AvatarsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }
            // Chat size
            AvChatSizeControl = pWin.getButtonCollection().AddButton(
                "AvChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 25, 70, 110, 20 );
            // The avatar column is at x 25 and is 110 wide, so it spans 25 to 135 and leaves a 10
            // gap before the screen column at 145. Slider rows step by 25 at y 70, 95 and 120, and
            // each is 20 tall, leaving 5 between rows.
            if ( AvChatSizeControl != null ) {
                AvChatSizeControl.setAutoPad( true );
                AvChatSizeControl.setParentID( "Main" );
                AvChatSizeControl.setColor( 1, 1, 1, 0.8f );
                AvChatSizeControl.setLineSpacing( 1f, 1f );
                AvChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat alpha
            AvChatAlphaControl = pWin.getButtonCollection().AddButton(
                "AvChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 25, 95, 110, 20 );
            // The opacity row sits at y 95, one 25 step below size. The screen column's opacity
            // slider sits on the same row.
            if ( AvChatAlphaControl != null ) {
                AvChatAlphaControl.setAutoPad( true );
                AvChatAlphaControl.setParentID( "Main" );
                AvChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                AvChatAlphaControl.setLineSpacing( 1f, 1f );
                AvChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat duration
            AvChatDurationControl = pWin.getButtonCollection().AddButton(
                "AvChatDuration", "MWIN_TEXBUT_DEFAULT", "Duration", 25, 120, 110, 20 );
            // Duration occupies the third row at y 120. Only the avatar column has this row, so
            // the screen column ends one row shorter.
            if ( AvChatDurationControl != null ) {
                AvChatDurationControl.setAutoPad( true );
                AvChatDurationControl.setParentID( "Main" );
                AvChatDurationControl.setColor( 1, 1, 1, 0.8f );
                AvChatDurationControl.setLineSpacing( 1f, 1f );
                AvChatDurationControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add list settings.
            ListsHeadingLabel = pWin.getButtonCollection().AddButton(
                "ListsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Screen Texts", 145, 45, 110, 20 );
            // The screen column mirrors the avatar heading at x 145, spanning 145 to 255. Its
            // right edge passes the place button's right edge of 250 by 5.
            if ( ListsHeadingLabel != null ) {
                ListsHeadingLabel.setAutoPad( true );
                ListsHeadingLabel.setParentID( "Main" );
                ListsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                ListsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                ListsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }
            // List chat size
            ListChatSizeControl = pWin.getButtonCollection().AddButton(
                "ListChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 145, 70, 110, 20 );
            // These use the same rows as the avatar sliders at y 70 and 95. The size and opacity
            // controls of the two columns line up side by side.
            if ( ListChatSizeControl != null ) {
                ListChatSizeControl.setAutoPad( true );
                ListChatSizeControl.setParentID( "Main" );
                ListChatSizeControl.setColor( 1, 1, 1, 0.8f );
                ListChatSizeControl.setLineSpacing( 1f, 1f );
                ListChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat alpha
            ListChatAlphaControl = pWin.getButtonCollection().AddButton(
                "ListChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 145, 95, 110, 20 );
            if ( ListChatAlphaControl != null ) {
                ListChatAlphaControl.setAutoPad( true );
                ListChatAlphaControl.setParentID( "Main" );
                ListChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                ListChatAlphaControl.setLineSpacing( 1f, 1f );
                ListChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else { tOk = false; }

            // Done.
            if ( !tOk ) {
                // One log line covers any number of failed controls. Callers only see false, and
                // the null fields show which controls are missing.
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }


        /// <summary>
        /// Create a phone portrait window.
        /// </summary>
        /// <param name="pHolderBtns">MWin collection (to add windows to)</param>
        /// <returns>Window (or null on error)</returns>
        public Window CreatePhonePortraitWindow( WindowWorkspace pHolderBtns ) {
            // Init objects.
            ChatSettingsWindow = null;

            // Set up various elements.
            var tWinOptions = new Window.WindowOptions {
                ParentID = "Main",
                WindowTitle = "Chat Settings",
                XNum = 0, YNum = 50, XDen = 640, YDen = 460,
                ZoomType = Window.WindowAnchor2.Standard,
                Anchor = Window.WindowAnchor.Plain,
                HasTitle = true, HasGoBtn = true, HasByeBtn = true,
                GoBtn = "MWIN_TEXBUT_DEFAULT", GoBtnTall = "MWIN_TEXBUT_DEFAULT",
                ByeBtn = "MWIN_TEXBUT_DEFAULT", ByeBtnTall = "MWIN_TEXBUT_DEFAULT",
                GoText = "Back", InfoText = "Info.",
                GoBtnIcon = null,
                ByeBtnIcon = null,
                TitleTextID = null,
            };
            // The collection is forced into phone portrait layout whether this was reached through
            // BuildOptionsCollection or called directly.
            pHolderBtns.SetLayout( DisplayProfile.Layout.PhonePortrait );
            ChatSettingsWindow = pHolderBtns.AddWindow( "Main", tWinOptions );
            if ( ChatSettingsWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            ChatSettingsWindow.setColor( 1.0f, 1.0f, 1.0f, 0.8f );
            ChatSettingsWindow.setLineSpacing( 1.0f, 1.0f );
            ChatSettingsWindow.setLineJust( TextRenderer.HorizontalAlign.Centre );
            ChatSettingsWindow.setPos( 0, 0 );


            // Add buttons.
            if ( !AddPhonePortraitControls( ChatSettingsWindow ) ) {
                // As in the desktop creator, missing buttons are only logged. Centring and
                // delegate registration still go ahead.
                Log2.LogStep( "Could not add buttons to window" );
            }

            // Make central.
            if ( CurrentProfile.Display.IsPhone ) {
                // The window is centred only when the bound profile reports a phone display. On
                // any other device this layout keeps the 0,0 position set above.
                ChatSettingsWindow.makeCentral( true, false );
            }

            // Refresh layout.
            ChatSettingsWindow.registerDelegate( this );
            // The window is returned even when some controls failed, and the same value is left in
            // ChatSettingsWindow.
            return ChatSettingsWindow;
        }


        /// <summary>
        /// Add buttons to a window assuming Phone Portrait Layout.
        /// </summary>
        /// <param name="pWin">Window</param>
        /// <returns>Success</returns>
        public bool AddPhonePortraitControls( Window pWin ) {
            // Set up buttons.
            PlaceLabel = null;

            // Avatar settings.
            AvatarsHeadingLabel = null;
            // These are the same resets as in the desktop builder. Whichever Add*Controls ran last
            // owns all of these fields, because every layout writes to the same ones.
            AvChatSizeControl = null;
            AvChatAlphaControl = null;
            AvChatDurationControl = null;

            // List settings.
            ListsHeadingLabel = null;
            ListChatSizeControl = null;
            ListChatAlphaControl = null;

            // Check inputs.
            if ( pWin == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            bool tOk = true;

            // Add place selector.
            PlaceLabel = pWin.getButtonCollection().AddButton(
                "Place", Button.ButtonKind.Star,
                "MWIN_TEXBUT_DEFAULT", "", 25, 15, 585, 45 );
            // The phone portrait place button is 585 wide at x 25, spanning 25 to 610. It is 45
            // tall, more than double the desktop height of 20.
            if ( PlaceLabel != null ) {
                PlaceLabel.setAutoPad( true );
                PlaceLabel.setParentID( "Main" );
                PlaceLabel.setColor( 1, 1, 1, 0.8f );
                PlaceLabel.setLineSpacing( 1f, 1f );
                PlaceLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add avatar settings.
            AvatarsHeadingLabel = pWin.getButtonCollection().AddButton(
                "AvatarsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Avatar Texts", 25, 85, 275, 45 );
            // Portrait headings are 275 wide and 45 tall at y 85. Unlike the landscape and tablet
            // layouts, both headings here keep setAutoPad.
            if ( AvatarsHeadingLabel != null ) {
                AvatarsHeadingLabel.setAutoPad( true );
                AvatarsHeadingLabel.setParentID( "Main" );
                AvatarsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                AvatarsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                AvatarsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat size
            AvChatSizeControl = pWin.getButtonCollection().AddButton(
                "AvChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 25, 125, 275, 45 );
            // Portrait slider rows step by 55 at y 125, 180 and 235. Each is 45 tall, leaving a
            // gap of 10. The avatar column spans 25 to 300.
            if ( AvChatSizeControl != null ) {
                AvChatSizeControl.setAutoPad( true );
                AvChatSizeControl.setParentID( "Main" );
                AvChatSizeControl.setColor( 1, 1, 1, 0.8f );
                AvChatSizeControl.setLineSpacing( 1f, 1f );
                AvChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat alpha
            AvChatAlphaControl = pWin.getButtonCollection().AddButton(
                "AvChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 25, 180, 275, 45 );
            if ( AvChatAlphaControl != null ) {
                AvChatAlphaControl.setAutoPad( true );
                AvChatAlphaControl.setParentID( "Main" );
                AvChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                AvChatAlphaControl.setLineSpacing( 1f, 1f );
                AvChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat duration
            AvChatDurationControl = pWin.getButtonCollection().AddButton(
                "AvChatDuration", "MWIN_TEXBUT_DEFAULT", "Duration", 25, 235, 275, 45 );
            if ( AvChatDurationControl != null ) {
                AvChatDurationControl.setAutoPad( true );
                AvChatDurationControl.setParentID( "Main" );
                AvChatDurationControl.setColor( 1, 1, 1, 0.8f );
                AvChatDurationControl.setLineSpacing( 1f, 1f );
                AvChatDurationControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add list settings.
            ListsHeadingLabel = pWin.getButtonCollection().AddButton(
                "ListsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Screen Texts", 340, 85, 275, 45 );
            // The screen column starts at x 340, a gap of 40 after the avatar column's right edge
            // at 300. It spans 340 to 615.
            if ( ListsHeadingLabel != null ) {
                ListsHeadingLabel.setAutoPad( true );
                ListsHeadingLabel.setParentID( "Main" );
                ListsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                ListsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                ListsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat size
            ListChatSizeControl = pWin.getButtonCollection().AddButton(
                "ListChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 340, 125, 275, 45 );
            if ( ListChatSizeControl != null ) {
                ListChatSizeControl.setAutoPad( true );
                ListChatSizeControl.setParentID( "Main" );
                ListChatSizeControl.setColor( 1, 1, 1, 0.8f );
                ListChatSizeControl.setLineSpacing( 1f, 1f );
                ListChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat alpha
            ListChatAlphaControl = pWin.getButtonCollection().AddButton(
                "ListChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 340, 180, 275, 45 );
            if ( ListChatAlphaControl != null ) {
                ListChatAlphaControl.setAutoPad( true );
                ListChatAlphaControl.setParentID( "Main" );
                ListChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                ListChatAlphaControl.setLineSpacing( 1f, 1f );
                ListChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else { tOk = false; }

            // Done.
            if ( !tOk ) {
                // The result follows the same rule as every other builder: false if any of the
                // eight controls could not be created, even though the rest were added.
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }


        /// <summary>
        /// Create a phone landscape window.
        /// </summary>
        /// <param name="pHolderBtns">MWin collection (to add windows to)</param>
        /// <returns>Window (or null on error)</returns>
        public Window CreatePhoneLandscapeWindow( WindowWorkspace pHolderBtns ) {
            // Init objects.
            ChatSettingsWindow = null;

            // Set up various elements.
            var tWinOptions = new Window.WindowOptions {
                ParentID = "Main",
                WindowTitle = "Chat Settings",
                XNum = 0, YNum = 55, XDen = 640, YDen = 425,
                ZoomType = Window.WindowAnchor2.Standard,
                Anchor = Window.WindowAnchor.Plain,
                HasTitle = true, HasGoBtn = true, HasByeBtn = true,
                GoBtn = "MWIN_TEXBUT_DEFAULT", GoBtnTall = "MWIN_TEXBUT_DEFAULT",
                ByeBtn = "MWIN_TEXBUT_DEFAULT", ByeBtnTall = "MWIN_TEXBUT_DEFAULT",
                GoText = "Back", InfoText = "Info.",
                GoBtnIcon = null,
                ByeBtnIcon = null,
                TitleTextID = null,
            };
            // The collection is forced into phone landscape layout before the window is added.
            pHolderBtns.SetLayout( DisplayProfile.Layout.PhoneLandscape );
            ChatSettingsWindow = pHolderBtns.AddWindow( "Main", tWinOptions );
            if ( ChatSettingsWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            ChatSettingsWindow.setColor( 1.0f, 1.0f, 1.0f, 0.8f );
            ChatSettingsWindow.setLineSpacing( 1.0f, 1.0f );
            ChatSettingsWindow.setLineJust( TextRenderer.HorizontalAlign.Centre );
            ChatSettingsWindow.setPos( 0, 0 );

            // Add buttons.
            if ( !AddPhoneLandscapeControls( ChatSettingsWindow ) ) {
                Log2.LogStep( "Could not add buttons to window" );
            }

            // Make central.
            if ( CurrentProfile.Display.IsPhone ) {
                // The IsPhone check matches the portrait creator. CurrentProfile has to be bound
                // before this runs, because Display is read from it directly.
                ChatSettingsWindow.makeCentral( true, false );
            }

            // Refresh layout.
            ChatSettingsWindow.registerDelegate( this );
            return ChatSettingsWindow;
        }


        /// <summary>
        /// Add buttons to a window assuming Phone Landscape Layout.
        /// </summary>
        /// <param name="pWin">Window</param>
        /// <returns>Success</returns>
        public bool AddPhoneLandscapeControls( Window pWin ) {
            // Set up buttons.
            PlaceLabel = null;

            // Avatar settings.
            AvatarsHeadingLabel = null;
            // The fields are reset exactly as in the other builders. A failed landscape build
            // clears any references left by a previous portrait build.
            AvChatSizeControl = null;
            AvChatAlphaControl = null;
            AvChatDurationControl = null;

            // List settings.
            ListsHeadingLabel = null;
            ListChatSizeControl = null;
            ListChatAlphaControl = null;

            // Check inputs.
            if ( pWin == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            bool tOk = true;

            // Add place selector.
            PlaceLabel = pWin.getButtonCollection().AddButton(
                "Place", Button.ButtonKind.Star,
                "MWIN_TEXBUT_DEFAULT", "", 45, 35, 550, 50 );
            // The landscape place button sits lower, at 45,35, and is 550 wide and 50 tall,
            // spanning 45 to 595.
            if ( PlaceLabel != null ) {
                PlaceLabel.setAutoPad( true );
                PlaceLabel.setParentID( "Main" );
                PlaceLabel.setColor( 1, 1, 1, 0.8f );
                PlaceLabel.setLineSpacing( 1f, 1f );
                PlaceLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add avatar settings.
            AvatarsHeadingLabel = pWin.getButtonCollection().AddButton(
                "AvatarsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Avatar Texts", 47.5f, 115, 255, 25 );
            // Landscape headings are 25 tall at y 115 and skip setAutoPad, which the portrait and
            // desktop headings call. Everything else about their styling matches.
            if ( AvatarsHeadingLabel != null ) {
                AvatarsHeadingLabel.setParentID( "Main" );
                AvatarsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                AvatarsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                AvatarsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat size
            AvChatSizeControl = pWin.getButtonCollection().AddButton(
                "AvChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 47.5f, 150, 255, 50 );
            // The avatar column starts at x 47.5 and is 255 wide, spanning 47.5 to 302.5. Rows
            // step by 55 at y 150, 205 and 260, and each is 50 tall, leaving a 5 gap.
            if ( AvChatSizeControl != null ) {
                AvChatSizeControl.setAutoPad( true );
                AvChatSizeControl.setParentID( "Main" );
                AvChatSizeControl.setColor( 1, 1, 1, 0.8f );
                AvChatSizeControl.setLineSpacing( 1f, 1f );
                AvChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat alpha
            AvChatAlphaControl = pWin.getButtonCollection().AddButton(
                "AvChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 47.5f, 205, 255, 50 );
            if ( AvChatAlphaControl != null ) {
                AvChatAlphaControl.setAutoPad( true );
                AvChatAlphaControl.setParentID( "Main" );
                AvChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                AvChatAlphaControl.setLineSpacing( 1f, 1f );
                AvChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat duration
            AvChatDurationControl = pWin.getButtonCollection().AddButton(
                "AvChatDuration", "MWIN_TEXBUT_DEFAULT", "Duration", 47.5f, 260, 255, 50 );
            if ( AvChatDurationControl != null ) {
                AvChatDurationControl.setAutoPad( true );
                AvChatDurationControl.setParentID( "Main" );
                AvChatDurationControl.setColor( 1, 1, 1, 0.8f );
                AvChatDurationControl.setLineSpacing( 1f, 1f );
                AvChatDurationControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add list settings.
            ListsHeadingLabel = pWin.getButtonCollection().AddButton(
                "ListsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Screen Texts", 337.5f, 115, 255, 25 );
            // The screen heading at x 337.5 leaves a gap of 35 after the avatar column. It also
            // skips setAutoPad.
            if ( ListsHeadingLabel != null ) {
                ListsHeadingLabel.setParentID( "Main" );
                ListsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                ListsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                ListsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat size
            ListChatSizeControl = pWin.getButtonCollection().AddButton(
                "ListChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 337.5f, 150, 255, 50 );
            // The screen column sliders reuse the avatar rows at y 150 and 205, spanning 337.5 to
            // 592.5.
            if ( ListChatSizeControl != null ) {
                ListChatSizeControl.setAutoPad( true );
                ListChatSizeControl.setParentID( "Main" );
                ListChatSizeControl.setColor( 1, 1, 1, 0.8f );
                ListChatSizeControl.setLineSpacing( 1f, 1f );
                ListChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat alpha
            ListChatAlphaControl = pWin.getButtonCollection().AddButton(
                "ListChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 337.5f, 205, 255, 50 );
            if ( ListChatAlphaControl != null ) {
                ListChatAlphaControl.setAutoPad( true );
                ListChatAlphaControl.setParentID( "Main" );
                ListChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                ListChatAlphaControl.setLineSpacing( 1f, 1f );
                ListChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else { tOk = false; }

            // Done.
            if ( !tOk ) {
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }


        /// <summary>
        /// Create a tablet portrait normal window.
        /// </summary>
        /// <param name="pHolderBtns">MWin collection (to add windows to)</param>
        /// <returns>Window (or null on error)</returns>
        public Window CreateTabletPortraitWindow( WindowWorkspace pHolderBtns ) {
            // Init objects.
            ChatSettingsWindow = null;

            // Set up various elements.
            var tWinOptions = new Window.WindowOptions {
                ParentID = "Main",
                WindowTitle = "Chat Settings",
                XNum = 42.5f, YNum = 140.0f,
                XDen = 555.0f, YDen = 205,
                ZoomType = Window.WindowAnchor2.Standard,
                Anchor = Window.WindowAnchor.Plain,
                HasTitle = true, HasGoBtn = true, HasByeBtn = true,
                GoBtn = "MWIN_TEXBUT_DEFAULT", GoBtnTall = "MWIN_TEXBUT_DEFAULT",
                ByeBtn = "MWIN_TEXBUT_DEFAULT", ByeBtnTall = "MWIN_TEXBUT_DEFAULT",
                GoText = "Back", InfoText = "Info.",
                GoBtnIcon = null,
                ByeBtnIcon = null,
                TitleTextID = null,
            };
            // The collection is forced into tablet portrait layout. Unlike the phone creators,
            // neither tablet creator centres the window.
            pHolderBtns.SetLayout( DisplayProfile.Layout.TabletPortrait );
            ChatSettingsWindow = pHolderBtns.AddWindow( "Main", tWinOptions );
            if ( ChatSettingsWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            ChatSettingsWindow.setColor( 1.0f, 1.0f, 1.0f, 0.8f );
            ChatSettingsWindow.setLineSpacing( 1.0f, 1.0f );
            ChatSettingsWindow.setLineJust( TextRenderer.HorizontalAlign.Centre );
            ChatSettingsWindow.setPos( 0, 0 );

            // Add buttons.
            if ( !AddTabletPortraitControls( ChatSettingsWindow ) ) {
                // Missing controls are logged and the window is still registered and returned.
                Log2.LogStep( "Could not add buttons to window" );
            }

            // Refresh layout.
            ChatSettingsWindow.registerDelegate( this );
            return ChatSettingsWindow;
        }


        /// <summary>
        /// Add buttons to a window assuming Tablet Portrait Layout.
        /// </summary>
        /// <param name="pWin">Window</param>
        /// <returns>Success</returns>
        public bool AddTabletPortraitControls( Window pWin ) {
            // Set up buttons.
            PlaceLabel = null;

            // Avatar settings.
            AvatarsHeadingLabel = null;
            AvChatSizeControl = null;
            AvChatAlphaControl = null;
            AvChatDurationControl = null;

            // List settings.
            ListsHeadingLabel = null;
            ListChatSizeControl = null;
            ListChatAlphaControl = null;

            // Check inputs.
            if ( pWin == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            bool tOk = true;

            // Add place selector.
            PlaceLabel = pWin.getButtonCollection().AddButton(
                "Place", Button.ButtonKind.Star,
                "MWIN_TEXBUT_DEFAULT", "", 35, 15, 460, 30 );
            // The tablet portrait place button spans 35 to 495 at y 15 and is 30 tall.
            if ( PlaceLabel != null ) {
                PlaceLabel.setAutoPad( true );
                PlaceLabel.setParentID( "Main" );
                PlaceLabel.setColor( 1, 1, 1, 0.8f );
                PlaceLabel.setLineSpacing( 1f, 1f );
                PlaceLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add avatar settings.
            AvatarsHeadingLabel = pWin.getButtonCollection().AddButton(
                "AvatarsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Avatar Texts", 35, 60, 220, 15 );
            // Tablet portrait headings are 15 tall at y 60, the shortest of any layout, and skip
            // setAutoPad.
            if ( AvatarsHeadingLabel != null ) {
                AvatarsHeadingLabel.setParentID( "Main" );
                AvatarsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                AvatarsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                AvatarsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }
            // Chat size
            AvChatSizeControl = pWin.getButtonCollection().AddButton(
                "AvChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 35, 80, 220, 30 );
            // The avatar column spans 35 to 255. Rows step by 40 at y 80, 120 and 160, and each is
            // 30 tall, leaving 10 between rows.
            if ( AvChatSizeControl != null ) {
                AvChatSizeControl.setAutoPad( true );
                AvChatSizeControl.setParentID( "Main" );
                AvChatSizeControl.setColor( 1, 1, 1, 0.8f );
                AvChatSizeControl.setLineSpacing( 1f, 1f );
                AvChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat alpha
            AvChatAlphaControl = pWin.getButtonCollection().AddButton(
                "AvChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 35, 120, 220, 30 );
            if ( AvChatAlphaControl != null ) {
                AvChatAlphaControl.setAutoPad( true );
                AvChatAlphaControl.setParentID( "Main" );
                AvChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                AvChatAlphaControl.setLineSpacing( 1f, 1f );
                AvChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat duration
            AvChatDurationControl = pWin.getButtonCollection().AddButton(
                "AvChatDuration", "MWIN_TEXBUT_DEFAULT", "Duration", 35, 160, 220, 30 );
            if ( AvChatDurationControl != null ) {
                AvChatDurationControl.setAutoPad( true );
                AvChatDurationControl.setParentID( "Main" );
                AvChatDurationControl.setColor( 1, 1, 1, 0.8f );
                AvChatDurationControl.setLineSpacing( 1f, 1f );
                AvChatDurationControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add list settings.
            ListsHeadingLabel = pWin.getButtonCollection().AddButton(
                "ListsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Screen Texts", 300, 60, 220, 15 );
            // The screen column starts at x 300, a 45 gap after the avatar column, and spans 300
            // to 520.
            if ( ListsHeadingLabel != null ) {
                ListsHeadingLabel.setParentID( "Main" );
                ListsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                ListsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                ListsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat size
            ListChatSizeControl = pWin.getButtonCollection().AddButton(
                "ListChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 300, 80, 220, 30 );
            // These reuse the avatar rows at y 80 and 120, so size and opacity line up across the
            // two columns.
            if ( ListChatSizeControl != null ) {
                ListChatSizeControl.setAutoPad( true );
                ListChatSizeControl.setParentID( "Main" );
                ListChatSizeControl.setColor( 1, 1, 1, 0.8f );
                ListChatSizeControl.setLineSpacing( 1f, 1f );
                ListChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat alpha
            ListChatAlphaControl = pWin.getButtonCollection().AddButton(
                "ListChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 300, 120, 220, 30 );
            if ( ListChatAlphaControl != null ) {
                ListChatAlphaControl.setAutoPad( true );
                ListChatAlphaControl.setParentID( "Main" );
                ListChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                ListChatAlphaControl.setLineSpacing( 1f, 1f );
                ListChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else { tOk = false; }

            // Done.
            if ( !tOk ) {
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }


        /// <summary>
        /// Create a tablet landscape normal window.
        /// </summary>
        /// <param name="pHolderBtns">MWin collection (to add windows to)</param>
        /// <returns>Window (or null on error)</returns>
        public Window CreateTabletLandscapeWindow( WindowWorkspace pHolderBtns ) {
            // Init objects.
            ChatSettingsWindow = null;

            // Set up various elements.
            var tWinOptions = new Window.WindowOptions {
                ParentID = "Main",
                WindowTitle = "Chat Settings",
                XNum = 115.0f, YNum = 117.5f, XDen = 410.0f, YDen = 245,
                ZoomType = Window.WindowAnchor2.Standard,
                Anchor = Window.WindowAnchor.Plain,
                HasTitle = true, HasGoBtn = true, HasByeBtn = true,
                GoBtn = "MWIN_TEXBUT_DEFAULT", GoBtnTall = "MWIN_TEXBUT_DEFAULT",
                ByeBtn = "MWIN_TEXBUT_DEFAULT", ByeBtnTall = "MWIN_TEXBUT_DEFAULT",
                GoText = "Back", InfoText = "Info.",
                GoBtnIcon = null,
                ByeBtnIcon = null,
                TitleTextID = null,
            };
            // The collection is forced into tablet landscape layout before the window is added.
            pHolderBtns.SetLayout( DisplayProfile.Layout.TabletLandscape );
            ChatSettingsWindow = pHolderBtns.AddWindow( "Main", tWinOptions );
            if ( ChatSettingsWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            ChatSettingsWindow.setColor( 1.0f, 1.0f, 1.0f, 0.8f );
            ChatSettingsWindow.setLineSpacing( 1.0f, 1.0f );
            ChatSettingsWindow.setLineJust( TextRenderer.HorizontalAlign.Centre );
            ChatSettingsWindow.setPos( 0, 0 );

            // Add buttons.
            if ( !AddTabletLandscapeControls( ChatSettingsWindow ) ) {
                // Failures are logged only, as in the other creators. The caller still receives
                // the window.
                Log2.LogStep( "Could not add buttons to window" );
            }

            // Refresh layout.
            ChatSettingsWindow.registerDelegate( this );
            // Whatever layout produced it, the returned window is also the one left in
            // ChatSettingsWindow.
            return ChatSettingsWindow;
        }


        /// <summary>
        /// Add buttons to a window assuming Tablet Landscape Layout.
        /// </summary>
        /// <param name="pWin">Window</param>
        /// <returns>Success</returns>
        public bool AddTabletLandscapeControls( Window pWin ) {
            // Set up buttons.
            PlaceLabel = null;

            // Avatar settings.
            AvatarsHeadingLabel = null;
            AvChatSizeControl = null;
            AvChatAlphaControl = null;
            AvChatDurationControl = null;

            // List settings.
            ListsHeadingLabel = null;
            ListChatSizeControl = null;
            ListChatAlphaControl = null;

            // Check inputs.
            if ( pWin == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            bool tOk = true;

            // Add place selector.
            PlaceLabel = pWin.getButtonCollection().AddButton(
                "Place", Button.ButtonKind.Star,
                "MWIN_TEXBUT_DEFAULT", "", 15, 15, 370, 35 );
            // The tablet landscape place button spans 15 to 385 at y 15 and is 35 tall.
            if ( PlaceLabel != null ) {
                PlaceLabel.setAutoPad( true );
                PlaceLabel.setParentID( "Main" );
                PlaceLabel.setColor( 1, 1, 1, 0.8f );
                PlaceLabel.setLineSpacing( 1f, 1f );
                PlaceLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add avatar settings.
            AvatarsHeadingLabel = pWin.getButtonCollection().AddButton(
                "AvatarsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Avatar Texts", 15, 75, 185, 20 );
            // The headings sit at y 75 and are 20 tall, and they skip setAutoPad like the other
            // tablet and landscape headings.
            if ( AvatarsHeadingLabel != null ) {
                AvatarsHeadingLabel.setParentID( "Main" );
                AvatarsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                AvatarsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                AvatarsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }
            // Chat size
            AvChatSizeControl = pWin.getButtonCollection().AddButton(
                "AvChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 15, 105, 185, 35 );
            // The avatar column spans 15 to 200. Rows step by 45 at y 105, 150 and 195, and each
            // is 35 tall, leaving a 10 gap.
            if ( AvChatSizeControl != null ) {
                AvChatSizeControl.setAutoPad( true );
                AvChatSizeControl.setParentID( "Main" );
                AvChatSizeControl.setColor( 1, 1, 1, 0.8f );
                AvChatSizeControl.setLineSpacing( 1f, 1f );
                AvChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat alpha
            AvChatAlphaControl = pWin.getButtonCollection().AddButton(
                "AvChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 15, 150, 185, 35 );
            if ( AvChatAlphaControl != null ) {
                AvChatAlphaControl.setAutoPad( true );
                AvChatAlphaControl.setParentID( "Main" );
                AvChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                AvChatAlphaControl.setLineSpacing( 1f, 1f );
                AvChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Chat duration
            AvChatDurationControl = pWin.getButtonCollection().AddButton(
                "AvChatDuration", "MWIN_TEXBUT_DEFAULT", "Duration", 15, 195, 185, 35 );
            if ( AvChatDurationControl != null ) {
                AvChatDurationControl.setAutoPad( true );
                AvChatDurationControl.setParentID( "Main" );
                AvChatDurationControl.setColor( 1, 1, 1, 0.8f );
                AvChatDurationControl.setLineSpacing( 1f, 1f );
                AvChatDurationControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // Add list settings.
            ListsHeadingLabel = pWin.getButtonCollection().AddButton(
                "ListsHeading", Button.ButtonKind.Space,
                "MWIN_TEXBUT_NONE", "Screen Texts", 210, 75, 185, 20 );
            // The screen column starts at x 210, a gap of 10 after the avatar column, and spans
            // 210 to 395.
            if ( ListsHeadingLabel != null ) {
                ListsHeadingLabel.setParentID( "Main" );
                ListsHeadingLabel.setColor( 1, 1, 1, 0.7f );
                ListsHeadingLabel.setLineSpacing( 0.9f, 0.9f );
                ListsHeadingLabel.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat size
            ListChatSizeControl = pWin.getButtonCollection().AddButton(
                "ListChatSize", "MWIN_TEXBUT_DEFAULT", "Size", 210, 105, 185, 35 );
            if ( ListChatSizeControl != null ) {
                ListChatSizeControl.setAutoPad( true );
                ListChatSizeControl.setParentID( "Main" );
                ListChatSizeControl.setColor( 1, 1, 1, 0.8f );
                ListChatSizeControl.setLineSpacing( 1f, 1f );
                ListChatSizeControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else {
                tOk = false;
            }

            // List chat alpha
            ListChatAlphaControl = pWin.getButtonCollection().AddButton(
                "ListChatAlpha", "MWIN_TEXBUT_DEFAULT", "Opacity", 210, 150, 185, 35 );
            if ( ListChatAlphaControl != null ) {
                ListChatAlphaControl.setAutoPad( true );
                ListChatAlphaControl.setParentID( "Main" );
                ListChatAlphaControl.setColor( 1, 1, 1, 0.8f );
                ListChatAlphaControl.setLineSpacing( 1f, 1f );
                ListChatAlphaControl.setLineJust( TextRenderer.HorizontalAlign.Centre );
            } else { tOk = false; }

            // Done.
            if ( !tOk ) {
                // The outcome is the same as in the other builders: false if any control is
                // missing, true only when all eight were created.
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }


        /// <summary>
        /// Clear the UI references.
        /// </summary>
        public override void OnLoad() {
            // The constructors call this before binding, so every UI reference starts out null.
            // CurrentProfile is not touched here, because the constructors and BindContext manage
            // it separately.
            ChatOptionsCollection = null;
            ChatSettingsWindow = null;
            PlaceLabel = null;
            AvatarsHeadingLabel = null;
            AvChatSizeControl = null;
            AvChatAlphaControl = null;
            AvChatDurationControl = null;
            ListsHeadingLabel = null;
            ListChatSizeControl = null;
            ListChatAlphaControl = null;
        }

    }
}
