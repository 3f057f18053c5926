/*
 * Builds a menu control that, once a window manager is ready, adds a collection named "Users",
 * creates one window named MainWin in it and fills that window with six Word buttons, a title
 * space, a loading label and a flag button. The arrangement comes from a layout value: there are
 * five hand-placed variants, and any other value falls back to the desktop one. Control runs from
 * a constructor through BindContext, then OnHostReady into CreateUsersCollection, which calls one
 * Build*Window method, which in turn calls the matching Add*Buttons method. ApplyLayout reruns
 * only an Add*Buttons method, on a window the caller supplies. All of these share the public
 * widget fields and Display, which binding must set before any window is built.
 */
using App.Core;
using App.Widgets;
using Utilities;
namespace App.Boards {
    /// <summary>
    /// Holds the collection, the window and nine widget references as public fields. Each
    /// Add*Buttons call nulls and reassigns all nine, so the fields describe the most recent button
    /// pass. That is not necessarily the window built first, for example after ApplyLayout is
    /// called on another window.
    /// </summary>
    public class UserMenu : Control {
        /// <summary>
        /// Set only after a window is bound. Every Build*Window method reads Display.ScreenMetrics.IsDesktop, so
        /// Display must be non-null before any of them runs.
        /// </summary>
        public DisplayProfile Display;
        /// <summary>
        /// Assigned only at the end of a successful CreateUsersCollection and cleared at its start,
        /// so it stays null after any attempt that returned null.
        /// </summary>
        public WindowWorkspace UsersCollection;
        /// <summary>
        /// Set by whichever Build*Window ran last and cleared at that method's start, so it is null
        /// whenever AddWindow returned null; ApplyLayout never writes it.
        /// </summary>
        public Window MainWindow;
        /// <summary>
        /// Each stays null until an Add*Buttons pass creates it, and stays null after a pass whose
        /// creation call for that widget returned null.
        /// </summary>
        public Button NewButton, SignInButton, ImportButton, ManageButton, DeviceButton, ExitButton;
        /// <summary>
        /// These are created in the same pass as the six buttons above; TitlePicture and
        /// LoadProgressLabel use ButtonKind.Space, and LangFlagButton uses ButtonKind.Word.
        /// </summary>
        public Button TitlePicture, LoadProgressLabel, LangFlagButton;
        /// <summary>
        /// OnLoad resets every widget field before binding, so a control built here starts with no
        /// widget references whatever the base constructor did. Display is assigned last, from
        /// whatever window binding left on the base class.
        /// </summary>
        public UserMenu( WindowManager MWin, ScreenHost Cfg )
            : base( MWin, Cfg ) {
            // Display is cleared here explicitly because OnLoad leaves Display untouched.
            Display = null;
            OnLoad();

            // With a null Cfg, BindContext is skipped, because BindContext dereferences Cfg
            // without checking it.
            if( Cfg != null ) {
                BindContext( Cfg );
            }
            // This runs even after BindContext has set Display. In the null-Cfg case it picks up a
            // window the base class may already hold; with no window, Display stays null and no
            // Build*Window method may run yet.
            if( base.window != null ) {
                Display = base.window.Profile;
            }
        }
        /// <summary>
        /// Follows the same sequence as the other constructor, but the base constructor receives
        /// only the host and no window manager.
        /// </summary>
        public UserMenu( ScreenHost Cfg )
            : base( Cfg ) {
            Display = null;
            OnLoad();

            if( Cfg != null ) {
                BindContext( Cfg );
            }
            if( base.window != null ) {
                Display = base.window.Profile;
            }
        }
        /// <summary>
        /// Precondition: Cfg must be non-null. The LogCondition call only
        /// records the check and does not return, and the next lines dereference Cfg.
        /// </summary>
        public void BindContext( ScreenHost Cfg ) {
            Log2.LogCondition( ( Cfg != null && Cfg.GetWindow() != null ), "" );
            // The base binding runs before base.window is read and replaced. Because this method
            // is declared without override, a caller holding the object as a Control reaches only
            // the base version, and Display is then not updated.
            base.BindContext( Cfg );
            // This replaces any window set earlier, including one the base constructor may have
            // set.
            base.window = Cfg.GetWindow();
            // Display follows the window just bound. A host whose GetWindow returns null resets
            // Display to null, and a later Build*Window call would then throw at
            // Display.ScreenMetrics.
            Display = base.window != null ? base.window.Profile : null;
        }
        /// <summary>
        /// Binds first, so that Display and base.window reflect Cfg before Cfg.A receives this
        /// control. A null Cfg gets past the logged check and then throws inside BindContext when
        /// Cfg.GetWindow is called.
        /// </summary>
        public bool TryShow( ScreenHost Cfg, ScreenId An ) {
            Log2.LogCondition( Cfg != null, "" );
            BindContext( Cfg );
            // The boolean from Cfg.A is returned unchanged; this method adds no result of its own.
            return Cfg.A( An, this );
        }
        /// <summary>
        /// Clears the collection, the window and all nine widget references, but not Display. Both
        /// constructors call it before any binding.
        /// </summary>
        public override void OnLoad() {
            UsersCollection = null;
            MainWindow = null;
            NewButton = null;
            SignInButton = null;
            ImportButton = null;
            ManageButton = null;
            DeviceButton = null;
            ExitButton = null;
            TitlePicture = null;
            LoadProgressLabel = null;
            LangFlagButton = null;
        }
        /// <summary>
        /// OnData, OnRedraw and OnEvent have empty bodies, so data, redraw requests and input
        /// events that reach this control change nothing here.
        /// </summary>
        public override void OnData( object P ) {
        }
        public override void OnRedraw() {
        }
        public override void OnEvent( InputEvent Cfg ) {
        }
        /// <summary>
        /// Returns false for every button and snapshot, so this hook never returns true for any
        /// command.
        /// </summary>
        public override bool OnCommand( Button Doi, Button.ButtonSnapshot c ) {
            return false;
        }
        /// <summary>
        /// This is where the whole menu gets built. True means only that the Users collection was
        /// created, even if its window or some buttons could not be added.
        /// </summary>
        public override bool OnHostReady( WindowManager MWin ) {
            if( MWin == null ) {
                Log2.LogStep( "No mwin" );
                return false;
            }
            // MWin.N() is passed in as the preferred manager. If it returns null,
            // CreateUsersCollection calls N() again itself and logs if that call also returns
            // null.
            if( CreateUsersCollection( MWin, MWin.N() ) == null ) {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Clears UsersCollection first so that every early return leaves it null. Desktop0 is used
        /// when it is non-null; otherwise the window manager's own N() result is used, and a null
        /// there ends the method.
        /// </summary>
        public WindowWorkspace CreateUsersCollection( WindowManager MWin, PopupCollectionManager Desktop0 ) {
            UsersCollection = null;
            if( MWin == null ) {
                Log2.LogStep( "No mwin" );
                return null;
            }
            PopupCollectionManager Desktop;
            if( Desktop0 != null ) {
                Desktop = Desktop0;
            } else {
                Desktop = MWin.N();
                if( Desktop == null ) {
                    Log2.LogStep( "Could not get default desktop" );
                    return null;
                }
            }
            // Only the name "Users" is ever used. A null result goes to the else branch, which
            // logs and returns null without building anything.
            WindowWorkspace Address = Desktop.AddCollection( "Users" );
            if( Address != null ) {
                bool HasCollection = false;
                // The collection first takes the manager's layout value. Each Build*Window method
                // then sets its own layout on the same collection, so on the fallback path the
                // collection ends up marked Desktop whatever b() returned.
                Address.SetLayout( MWin.b() );
                // MWin.b() is read again for each comparison. These are separate ifs, not else-if,
                // so every comparison that matches runs its builder. default(Layout) is the enum's
                // zero value. Example: a value that matches none of the five leaves HasCollection
                // false and reaches the desktop fallback below.
                if( MWin.b() == default( DisplayProfile.Layout ) ) {
                    BuildDesktopWindow( Address );
                    HasCollection = true;
                }
                if( MWin.b() == DisplayProfile.Layout.PhonePortrait ) {
                    BuildPhonePortraitWindow( Address );
                    HasCollection = true;
                }
                if( MWin.b() == DisplayProfile.Layout.PhoneLandscape ) {
                    BuildPhoneLandscapeWindow( Address );
                    HasCollection = true;
                }
                if( MWin.b() == DisplayProfile.Layout.TabletPortrait ) {
                    BuildTabletPortraitWindow( Address );
                    HasCollection = true;
                }
                if( MWin.b() == DisplayProfile.Layout.TabletLandscape ) {
                    BuildTabletLandscapeWindow( Address );
                    HasCollection = true;
                }


                // Fall back to the desktop layout
                if( !HasCollection ) {
                    // The builder's result is not checked, so Address is stored and returned even
                    // when the window or its buttons could not be added.
                    BuildDesktopWindow( Address );
                    HasCollection = true;
                }
            } else {
                Log2.LogStep( "Could not create collection 'Users'" );
                return null;
            }
            UsersCollection = Address;
            return Address;
        }
        /// <summary>
        /// Adds buttons to an existing window instead of creating one. It uses the same five-way
        /// choice as CreateUsersCollection, but on the la argument, and it touches neither a
        /// collection's layout nor MainWindow.
        /// </summary>
        public bool ApplyLayout( DisplayProfile.Layout la, Window Mw ) {
            if( Mw == null ) {
                // A null window is reported through LogNoteF with a null argument, and the method
                // returns false without clearing any widget field.
                Log2.LogNoteF( null );
                return false;
            }
            bool HasCollection = false;
            // These are separate ifs, as in CreateUsersCollection. The Add* results are discarded,
            // so once Mw is non-null the method returns true even if some widgets failed. Example:
            // la = TabletPortrait runs AddTabletPortraitButtons and sets HasCollection, which
            // skips the fallback.
            if( la == default( DisplayProfile.Layout ) ) {
                AddDesktopButtons( Mw );
                HasCollection = true;
            }
            if( la == DisplayProfile.Layout.PhonePortrait ) {
                AddPhonePortraitButtons( Mw );
                HasCollection = true;
            }
            if( la == DisplayProfile.Layout.PhoneLandscape ) {
                AddPhoneLandscapeButtons( Mw );
                HasCollection = true;
            }
            if( la == DisplayProfile.Layout.TabletPortrait ) {
                AddTabletPortraitButtons( Mw );
                HasCollection = true;
            }
            if( la == DisplayProfile.Layout.TabletLandscape ) {
                AddTabletLandscapeButtons( Mw );
                HasCollection = true;
            }

            // Fall back to the desktop layout
            if( !HasCollection ) {
                AddDesktopButtons( Mw );
                HasCollection = true;
            }
            return HasCollection;
        }
        /// <summary>
        /// Creates MainWin in the given collection, fills it with the desktop arrangement and
        /// returns it. Address is dereferenced without a check, so it must be non-null.
        /// </summary>
        public Window BuildDesktopWindow( WindowWorkspace Address ) {
            // Cleared first so that a null result from AddWindow leaves MainWindow null rather
            // than pointing at an older window.
            MainWindow = null;
            // These option values are identical in all five Build*Window methods. The builders
            // differ only in the layout set below, the arguments of the first A call on the
            // window, and which button pass runs.
            Window.WindowOptions MwCfg = new Window.WindowOptions {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0f,
                BWo = 0f,
                BWP = 640,
                BWp = 480,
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

            // This overrides the layout CreateUsersCollection set from MWin.b(), so a fallback
            // build still marks the collection Desktop.
            Address.SetLayout( DisplayProfile.Layout.Desktop );
            MainWindow = Address.AddWindow( "MainWin", MwCfg );
            if( MainWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            // The desktop and phone windows pass 1f for all four arguments here; the two tablet
            // windows pass 0f, 0f, 0f, 1f.
            MainWindow.A( 1f, 1f, 1f, 1f );
            MainWindow.A( 1f, 1f );

            MainWindow.A( TextRenderer.HorizontalAlign.None );
            MainWindow.B( 0f, 0f );
            // A button failure is only logged. The window is still configured and returned,
            // holding whichever widgets were created.
            if( !AddDesktopButtons( MainWindow ) ) {
                Log2.LogStep( "Could not add buttons to window" );
            }

            // This branch depends only on the screen metrics, not on the chosen layout, so a phone
            // or tablet arrangement built on a screen that reports IsDesktop also gets A(true,
            // true).
            if( Display.ScreenMetrics.IsDesktop ) {
                MainWindow.A( true, true );
            }
            // This control is passed to the window as the last step, after every widget creation
            // has been attempted. The other four builders keep the same order.
            MainWindow.A( this );

            return MainWindow;
        }
        /// <summary>
        /// Clears all nine widget fields before checking Mw, so even a null window leaves them null
        /// rather than pointing at another window's widgets. Every creation is attempted even after
        /// one fails, and the fields keep the widgets that were created.
        /// </summary>
        public bool AddDesktopButtons( Window Mw ) {
            NewButton = null;
            SignInButton = null;
            ImportButton = null;
            ManageButton = null;
            DeviceButton = null;
            ExitButton = null;
            TitlePicture = null;
            LoadProgressLabel = null;
            LangFlagButton = null;
            if( Mw == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            // Starts true and is only ever set to false, so the method returns true exactly when
            // all nine creation calls returned non-null.
            bool HasButs = true;
            // Each created button gets a("Main"), then B with four floats, b with two floats, an
            // alignment and a C key, in that order. In this pass no widget gets E(true), unlike
            // most widgets in the other four passes.
            NewButton = Mw.Bm().A( "New", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "New Player", (float)( 15 ), (float)( 430 ), (float)( 120 ), (float)( 35 ) );
            if( NewButton != null ) {
                NewButton.a( "Main" );
                NewButton.B( 1f, 1f, 1f, 0.8f );
                NewButton.b( 1f, 1f );
                NewButton.A( TextRenderer.HorizontalAlign.Centre );
                NewButton.C( "Users_New" );
            } else {
                HasButs = false;
            }
            // New, SignIn, Manage and Exit share 430 as their second number. Their first numbers
            // run 15, 178.33, 341.67 and 505, steps of about 163.33, which is (505 - 15) / 3
            // rounded.
            SignInButton = Mw.Bm().A( "SignIn", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", 178.33f, (float)( 430 ), (float)( 120 ), (float)( 35 ) );
            if( SignInButton != null ) {
                SignInButton.a( "Main" );
                SignInButton.B( 1f, 1f, 1f, 0.8f );
                SignInButton.b( 1f, 1f );
                SignInButton.A( TextRenderer.HorizontalAlign.Centre );
                SignInButton.C( "Users_SignIn" );
            } else {
                HasButs = false;
            }
            // Import and Device share 385, which is 45 less than the 430 of the other four
            // buttons; 45 is their last argument, 35, plus 10.
            ImportButton = Mw.Bm().A( "Import", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Import Player", (float)( 15 ), (float)( 385 ), (float)( 120 ), (float)( 35 ) );
            if( ImportButton != null ) {
                ImportButton.a( "Main" );
                ImportButton.B( 1f, 1f, 1f, 0.8f );
                ImportButton.b( 1f, 1f );
                ImportButton.A( TextRenderer.HorizontalAlign.Centre );
                // The desktop pass and both tablet passes use Users_ImportPlayer here, while the
                // two phone passes use Users_Import.
                ImportButton.C( "Users_ImportPlayer" );
            } else {
                HasButs = false;
            }
            ManageButton = Mw.Bm().A( "Manage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Load Player", 341.67f, (float)( 430 ), (float)( 120 ), (float)( 35 ) );
            if( ManageButton != null ) {
                ManageButton.a( "Main" );
                ManageButton.B( 1f, 1f, 1f, 0.8f );
                ManageButton.b( 1f, 1f );
                ManageButton.A( TextRenderer.HorizontalAlign.Centre );
                ManageButton.C( "Users_Load" );
            } else {
                HasButs = false;
            }
            DeviceButton = Mw.Bm().A( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", (float)( 505 ), (float)( 385 ), (float)( 120 ), (float)( 35 ) );
            if( DeviceButton != null ) {
                DeviceButton.a( "Main" );
                DeviceButton.B( 1f, 1f, 1f, 0.8f );
                DeviceButton.b( 1f, 1f );
                DeviceButton.A( TextRenderer.HorizontalAlign.Centre );
                DeviceButton.C( "Users_Device" );
            } else {
                HasButs = false;
            }
            ExitButton = Mw.Bm().A( "Exit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Exit Game", (float)( 505 ), (float)( 430 ), (float)( 120 ), (float)( 35 ) );
            if( ExitButton != null ) {
                ExitButton.a( "Main" );
                ExitButton.B( 1f, 1f, 1f, 0.8f );
                ExitButton.b( 1f, 1f );
                ExitButton.A( TextRenderer.HorizontalAlign.Centre );
                ExitButton.C( "Users_Exit" );
            } else {
                HasButs = false;
            }
            // The width argument is 150 + 150 = 300. TitlePicture gets no C call in any pass, and
            // its B and b arguments differ from those of the buttons.
            TitlePicture = Mw.Bm().A( "TitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", (float)( 170 ), (float)( 10 ), (float)( 150 + 150 ), (float)( 90 ) );
            if( TitlePicture != null ) {
                TitlePicture.a( "Main" );
                TitlePicture.B( 0f, 0f, 0f, 0.7f );
                TitlePicture.b( 0.7f, 1f );
                TitlePicture.A( TextRenderer.HorizontalAlign.Centre );
            } else {
                HasButs = false;
            }
            // This is the only widget in each pass created with style Back4. It gets
            // Common_Loading from C instead of a Users_ key.
            LoadProgressLabel = Mw.Bm().A( "LoadProgress", Button.ButtonKind.Space, "Back4", "Loading...", (float)( 205 ), (float)( 385 ), (float)( 230 ), (float)( 35 ) );
            if( LoadProgressLabel != null ) {
                LoadProgressLabel.a( "Main" );
                LoadProgressLabel.B( 1f, 1f, 1f, 0.8f );
                LoadProgressLabel.b( 1f, 1f );
                LoadProgressLabel.A( TextRenderer.HorizontalAlign.Centre );
                LoadProgressLabel.C( "Common_Loading" );
            } else {
                HasButs = false;
            }
            // It has empty text and no C call, and it is the only widget in every pass aligned
            // Right.
            LangFlagButton = Mw.Bm().A( "LangFlag", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", (float)( 595 ), (float)( 5 ), (float)( 40 ), (float)( 30 ) );
            if( LangFlagButton != null ) {
                LangFlagButton.a( "Main" );
                LangFlagButton.B( 1f, 1f, 1f, 0.8f );
                LangFlagButton.b( 1f, 1f );
                LangFlagButton.A( TextRenderer.HorizontalAlign.Right );
            } else {
                HasButs = false;
            }
            // A failure is logged once for the whole pass, not once per widget.
            if( !HasButs ) {
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs the same steps as BuildDesktopWindow, with the layout set to PhonePortrait and
        /// AddPhonePortraitButtons as the button pass.
        /// </summary>
        public Window BuildPhonePortraitWindow( WindowWorkspace Address ) {
            MainWindow = null;
            Window.WindowOptions MwCfg = new Window.WindowOptions {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0f,
                BWo = 0f,
                BWP = 640,
                BWp = 480,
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


            Address.SetLayout( DisplayProfile.Layout.PhonePortrait );
            MainWindow = Address.AddWindow( "MainWin", MwCfg );
            if( MainWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            MainWindow.A( 1f, 1f, 1f, 1f );
            MainWindow.A( 1f, 1f );

            MainWindow.A( TextRenderer.HorizontalAlign.None );
            MainWindow.B( 0f, 0f );
            if( !AddPhonePortraitButtons( MainWindow ) ) {
                Log2.LogStep( "Could not add buttons to window" );
            }

            if( Display.ScreenMetrics.IsDesktop ) {
                MainWindow.A( true, true );
            }
            MainWindow.A( this );

            return MainWindow;
        }
        /// <summary>
        /// Uses the same clear-then-create pattern and return rule as AddDesktopButtons. Here New,
        /// Import, Manage, Device and LangFlag get E(true), and Exit gets at().
        /// </summary>
        public bool AddPhonePortraitButtons( Window Mw ) {
            NewButton = null;
            SignInButton = null;
            ImportButton = null;
            ManageButton = null;
            DeviceButton = null;
            ExitButton = null;
            TitlePicture = null;
            LoadProgressLabel = null;
            LangFlagButton = null;
            if( Mw == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            bool HasButs = true;
            // The second number is 370 + 45 + 10 = 425. Import uses 370 with a last argument of
            // 45, so New begins 10 past Import's 370 + 45; SignIn and Manage use the same 425.
            NewButton = Mw.Bm().A( "New", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "New Player", 10f, (float)( 370 + 45 + 10 ), (float)( 180 ), (float)( 45 ) );
            if( NewButton != null ) {
                NewButton.E( true );
                NewButton.a( "Main" );
                NewButton.B( 1f, 1f, 1f, 0.8f );
                NewButton.b( 1f, 1f );
                NewButton.A( TextRenderer.HorizontalAlign.Centre );
                NewButton.C( "Users_New" );
            } else {
                HasButs = false;
            }
            // SignIn is 175 wide, while New and Import are 180 and Manage and Device are 190.
            SignInButton = Mw.Bm().A( "SignIn", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", (float)( 233 ), (float)( 370 + 45 + 10 ), (float)( 175 ), (float)( 45 ) );
            if( SignInButton != null ) {
                SignInButton.a( "Main" );
                SignInButton.B( 1f, 1f, 1f, 0.8f );
                SignInButton.b( 1f, 1f );
                SignInButton.A( TextRenderer.HorizontalAlign.Centre );
                SignInButton.C( "Users_SignIn" );
            } else {
                HasButs = false;
            }
            ImportButton = Mw.Bm().A( "Import", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Import", (float)( 10 ), (float)( 370 ), (float)( 180 ), (float)( 45 ) );
            if( ImportButton != null ) {
                ImportButton.E( true );
                ImportButton.a( "Main" );
                ImportButton.B( 1f, 1f, 1f, 0.8f );
                ImportButton.b( 1f, 1f );
                ImportButton.A( TextRenderer.HorizontalAlign.Centre );
                ImportButton.C( "Users_Import" );
            } else {
                HasButs = false;
            }
            ManageButton = Mw.Bm().A( "Manage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Load Player", (float)( 440 ), (float)( 370 + 10 + 45 ), (float)( 190 ), (float)( 45 ) );
            if( ManageButton != null ) {
                ManageButton.E( true );
                ManageButton.a( "Main" );
                ManageButton.B( 1f, 1f, 1f, 0.8f );
                ManageButton.b( 1f, 1f );
                ManageButton.A( TextRenderer.HorizontalAlign.Centre );
                ManageButton.C( "Users_Load" );
            } else {
                HasButs = false;
            }
            DeviceButton = Mw.Bm().A( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", (float)( 440 ), (float)( 370 ), (float)( 190 ), (float)( 45 ) );
            if( DeviceButton != null ) {
                DeviceButton.E( true );
                DeviceButton.a( "Main" );
                DeviceButton.B( 1f, 1f, 1f, 0.8f );
                DeviceButton.b( 1f, 1f );
                DeviceButton.A( TextRenderer.HorizontalAlign.Centre );
                DeviceButton.C( "Users_Device" );
            } else {
                HasButs = false;
            }
            // Exit gets at() in this pass and in both landscape-and-tablet passes, but not in the
            // desktop pass. It sits at 15, 105, apart from the 370 and 425 values.
            ExitButton = Mw.Bm().A( "Exit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Exit Game", (float)( 15 ), (float)( 105 ), (float)( 120 ), (float)( 35 ) );
            if( ExitButton != null ) {
                ExitButton.a( "Main" );
                ExitButton.B( 1f, 1f, 1f, 0.8f );
                ExitButton.b( 1f, 1f );
                ExitButton.A( TextRenderer.HorizontalAlign.Centre );
                ExitButton.C( "Users_Exit" );
                ExitButton.at();
            } else {
                HasButs = false;
            }
            // The width is 640 - 10 - 10 = 620, so 10 + 620 = 630 ends 10 short of the 640 also
            // passed as BWP.
            TitlePicture = Mw.Bm().A( "TitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", (float)( 10 ), (float)( 10 ), (float)( 640 - 10 - 10 ), (float)( 90 ) );
            if( TitlePicture != null ) {
                TitlePicture.a( "Main" );
                TitlePicture.B( 0f, 0f, 0f, 0.7f );
                TitlePicture.b( 0.7f, 1f );
                TitlePicture.A( TextRenderer.HorizontalAlign.Centre );
            } else {
                HasButs = false;
            }
            // 367.5 is the only fractional argument in this pass; the label starts at 135 and ends
            // at 502.5.
            LoadProgressLabel = Mw.Bm().A( "LoadProgress", Button.ButtonKind.Space, "Back4", "Loading...", (float)( 135 ), (float)( 305 ), 367.5f, (float)( 35 ) );
            if( LoadProgressLabel != null ) {
                LoadProgressLabel.a( "Main" );
                LoadProgressLabel.B( 1f, 1f, 1f, 0.8f );
                LoadProgressLabel.b( 1f, 1f );
                LoadProgressLabel.A( TextRenderer.HorizontalAlign.Centre );
                LoadProgressLabel.C( "Common_Loading" );
            } else {
                HasButs = false;
            }
            LangFlagButton = Mw.Bm().A( "LangFlag", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", (float)( 540 ), (float)( 105 ), ( 90 ), ( 45 ) );
            if( LangFlagButton != null ) {
                LangFlagButton.E( true );
                LangFlagButton.a( "Main" );
                LangFlagButton.B( 1f, 1f, 1f, 0.8f );
                LangFlagButton.b( 1f, 1f );
                LangFlagButton.A( TextRenderer.HorizontalAlign.Right );
            } else {
                HasButs = false;
            }
            if( !HasButs ) {
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs the same steps as BuildDesktopWindow, with the layout set to PhoneLandscape and
        /// AddPhoneLandscapeButtons as the button pass.
        /// </summary>
        public Window BuildPhoneLandscapeWindow( WindowWorkspace Address ) {
            MainWindow = null;
            Window.WindowOptions MwCfg = new Window.WindowOptions {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0f,
                BWo = 0f,
                BWP = 640,
                BWp = 480,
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

            Address.SetLayout( DisplayProfile.Layout.PhoneLandscape );
            MainWindow = Address.AddWindow( "MainWin", MwCfg );
            if( MainWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            MainWindow.A( 1f, 1f, 1f, 1f );
            MainWindow.A( 1f, 1f );

            MainWindow.A( TextRenderer.HorizontalAlign.None );
            MainWindow.B( 0f, 0f );
            if( !AddPhoneLandscapeButtons( MainWindow ) ) {
                Log2.LogStep( "Could not add buttons to window" );
            }

            if( Display.ScreenMetrics.IsDesktop ) {
                MainWindow.A( true, true );
            }
            MainWindow.A( this );

            return MainWindow;
        }
        /// <summary>
        /// Same pattern as the other passes. The five Word buttons other than Exit are 150 by 50,
        /// and New, Import, Manage, Device and LangFlag get E(true).
        /// </summary>
        public bool AddPhoneLandscapeButtons( Window Mw ) {
            NewButton = null;
            SignInButton = null;
            ImportButton = null;
            ManageButton = null;
            DeviceButton = null;
            ExitButton = null;
            TitlePicture = null;
            LoadProgressLabel = null;
            LangFlagButton = null;
            if( Mw == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            bool HasButs = true;
            // 370 + 40 + 10 = 420, shared by New, SignIn and Manage. Import uses 355 and Device
            // uses 370 - 10 = 360, so those two differ by 5.
            NewButton = Mw.Bm().A( "New", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "New Player", (float)( 20 ), (float)( 370 + 40 + 10 ), (float)( 150 ), (float)( 50 ) );
            if( NewButton != null ) {
                NewButton.E( true );
                NewButton.a( "Main" );
                NewButton.B( 1f, 1f, 1f, 0.8f );
                NewButton.b( 1f, 1f );
                NewButton.A( TextRenderer.HorizontalAlign.Centre );
                NewButton.C( "Users_New" );
            } else {
                HasButs = false;
            }
            SignInButton = Mw.Bm().A( "SignIn", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", (float)( 245 ), (float)( 370 + 40 + 10 ), (float)( 150 ), (float)( 50 ) );
            if( SignInButton != null ) {
                SignInButton.a( "Main" );
                SignInButton.B( 1f, 1f, 1f, 0.8f );
                SignInButton.b( 1f, 1f );
                SignInButton.A( TextRenderer.HorizontalAlign.Centre );
                SignInButton.C( "Users_SignIn" );
            } else {
                HasButs = false;
            }
            ImportButton = Mw.Bm().A( "Import", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Import", (float)( 20 ), (float)( 355 ), (float)( 150 ), (float)( 50 ) );
            if( ImportButton != null ) {
                ImportButton.E( true );
                ImportButton.a( "Main" );
                ImportButton.B( 1f, 1f, 1f, 0.8f );
                ImportButton.b( 1f, 1f );
                ImportButton.A( TextRenderer.HorizontalAlign.Centre );
                ImportButton.C( "Users_Import" );
            } else {
                HasButs = false;
            }
            // x = 640 - 20 - 150 = 470, and 470 + 150 = 620 ends 20 short of 640, mirroring New's
            // x of 20; Device uses the same x.
            ManageButton = Mw.Bm().A( "Manage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Load Player", (float)( 640 - 20 - 150 ), (float)( 370 + 40 + 10 ), (float)( 150 ), (float)( 50 ) );
            if( ManageButton != null ) {
                ManageButton.E( true );
                ManageButton.a( "Main" );
                ManageButton.B( 1f, 1f, 1f, 0.8f );
                ManageButton.b( 1f, 1f );
                ManageButton.A( TextRenderer.HorizontalAlign.Centre );
                ManageButton.C( "Users_Load" );
            } else {
                HasButs = false;
            }
            DeviceButton = Mw.Bm().A( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", (float)( 640 - 20 - 150 ), (float)( 370 - 10 ), (float)( 150 ), (float)( 50 ) );
            if( DeviceButton != null ) {
                DeviceButton.E( true );
                DeviceButton.a( "Main" );
                DeviceButton.B( 1f, 1f, 1f, 0.8f );
                DeviceButton.b( 1f, 1f );
                DeviceButton.A( TextRenderer.HorizontalAlign.Centre );
                DeviceButton.C( "Users_Device" );
            } else {
                HasButs = false;
            }
            // Exit sits at 40, 35 with at(), and in this pass it is the only widget that is 120 by
            // 35.
            ExitButton = Mw.Bm().A( "Exit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Exit Game", (float)( 40 ), (float)( 35 ), (float)( 120 ), (float)( 35 ) );
            if( ExitButton != null ) {
                ExitButton.a( "Main" );
                ExitButton.B( 1f, 1f, 1f, 0.8f );
                ExitButton.b( 1f, 1f );
                ExitButton.A( TextRenderer.HorizontalAlign.Centre );
                ExitButton.C( "Users_Exit" );
                ExitButton.at();
            } else {
                HasButs = false;
            }
            // The second number is 370 - 370 = 0. The width is 640 - 120 - 120 = 400, so the span
            // from 120 to 520 leaves 120 on each side of 640.
            TitlePicture = Mw.Bm().A( "TitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", (float)( 120 ), (float)( 370 - 370 ), (float)( 640 - 120 - 120 ), (float)( 90 ) );
            if( TitlePicture != null ) {
                TitlePicture.a( "Main" );
                TitlePicture.B( 0f, 0f, 0f, 0.7f );
                TitlePicture.b( 0.7f, 1f );
                TitlePicture.A( TextRenderer.HorizontalAlign.Centre );
            } else {
                HasButs = false;
            }
            // 640 / 4 is integer division and gives exactly 160. With a width of 320 the span ends
            // at 480, 160 short of 640.
            LoadProgressLabel = Mw.Bm().A( "LoadProgress", Button.ButtonKind.Space, "Back4", "Loading...", (float)( 640 / 4 ), ( float )( 270 ), (float)( 320 ), (float)( 47 ) );
            if( LoadProgressLabel != null ) {
                LoadProgressLabel.a( "Main" );
                LoadProgressLabel.B( 1f, 1f, 1f, 0.8f );
                LoadProgressLabel.b( 1f, 1f );
                LoadProgressLabel.A( TextRenderer.HorizontalAlign.Centre );
                LoadProgressLabel.C( "Common_Loading" );
            } else {
                HasButs = false;
            }
            // x = 640 - 50 - 5 = 585, so with width 50 the flag ends at 635.
            LangFlagButton = Mw.Bm().A( "LangFlag", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", (float)( 640 - 50 - 5 ), (float)( 5 ), ( 50 ), ( 50 ) );
            if( LangFlagButton != null ) {
                LangFlagButton.E( true );
                LangFlagButton.a( "Main" );
                LangFlagButton.B( 1f, 1f, 1f, 0.8f );
                LangFlagButton.b( 1f, 1f );
                LangFlagButton.A( TextRenderer.HorizontalAlign.Right );
            } else {
                HasButs = false;
            }
            if( !HasButs ) {
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs the same steps as BuildDesktopWindow, except that the first A call on the window
        /// gets 0f, 0f, 0f, 1f, the layout is TabletPortrait and AddTabletPortraitButtons fills the
        /// window.
        /// </summary>
        public Window BuildTabletPortraitWindow( WindowWorkspace Address ) {
            MainWindow = null;
            Window.WindowOptions MwCfg = new Window.WindowOptions {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0f,
                BWo = 0f,
                BWP = 640,
                BWp = 480,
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

            Address.SetLayout( DisplayProfile.Layout.TabletPortrait );
            MainWindow = Address.AddWindow( "MainWin", MwCfg );
            if( MainWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            MainWindow.A( 0f, 0f, 0f, 1f );
            MainWindow.A( 1f, 1f );

            MainWindow.A( TextRenderer.HorizontalAlign.None );
            MainWindow.B( 0f, 0f );
            if( !AddTabletPortraitButtons( MainWindow ) ) {
                Log2.LogStep( "Could not add buttons to window" );
            }

            if( Display.ScreenMetrics.IsDesktop ) {
                MainWindow.A( true, true );
            }
            MainWindow.A( this );

            return MainWindow;
        }
        /// <summary>
        /// Same pattern as the other passes. Here LoadProgressLabel also gets E(true),
        /// LangFlagButton gets d(true), and Exit gets at() but no C key.
        /// </summary>
        public bool AddTabletPortraitButtons( Window Mw ) {
            NewButton = null;
            SignInButton = null;
            ImportButton = null;
            ManageButton = null;
            DeviceButton = null;
            ExitButton = null;
            TitlePicture = null;
            LoadProgressLabel = null;
            LangFlagButton = null;
            if( Mw == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            bool HasButs = true;
            // 5 + 5 + 5 = 15 and 30 + 0 = 30. New, SignIn and Manage share 430, and Import and
            // Device share 395, 35 less.
            NewButton = Mw.Bm().A( "New", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "New Player", (float)( 5 + 5 + 5 ), (float)( 430 ), (float)( 140 ), (float)( 30 + 0 ) );
            if( NewButton != null ) {
                NewButton.E( true );
                NewButton.a( "Main" );
                NewButton.B( 1f, 1f, 1f, 0.8f );
                NewButton.b( 1f, 1f );
                NewButton.A( TextRenderer.HorizontalAlign.Centre );
                NewButton.C( "Users_New" );
            } else {
                HasButs = false;
            }
            SignInButton = Mw.Bm().A( "SignIn", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", (float)( 250 ), (float)( 430 ), (float)( 140 ), (float)( 30 + 0 ) );
            if( SignInButton != null ) {
                SignInButton.a( "Main" );
                SignInButton.B( 1f, 1f, 1f, 0.8f );
                SignInButton.b( 1f, 1f );
                SignInButton.A( TextRenderer.HorizontalAlign.Centre );
                SignInButton.C( "Users_SignIn" );
            } else {
                HasButs = false;
            }
            ImportButton = Mw.Bm().A( "Import", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Import Player", (float)( 5 + 5 + 5 ), (float)( 395 ), (float)( 140 ), (float)( 30 + 0 ) );
            if( ImportButton != null ) {
                ImportButton.E( true );
                ImportButton.a( "Main" );
                ImportButton.B( 1f, 1f, 1f, 0.8f );
                ImportButton.b( 1f, 1f );
                ImportButton.A( TextRenderer.HorizontalAlign.Centre );
                ImportButton.C( "Users_ImportPlayer" );
            } else {
                HasButs = false;
            }
            // Manage and Device sit at 485 with width 140, so they end at 625, 15 short of 640,
            // mirroring the 15 used by New and Import.
            ManageButton = Mw.Bm().A( "Manage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Load Player", (float)( 485 ), (float)( 430 ), (float)( 140 ), (float)( 30 + 0 ) );
            if( ManageButton != null ) {
                ManageButton.E( true );
                ManageButton.a( "Main" );
                ManageButton.B( 1f, 1f, 1f, 0.8f );
                ManageButton.b( 1f, 1f );
                ManageButton.A( TextRenderer.HorizontalAlign.Centre );
                ManageButton.C( "Users_Load" );
            } else {
                HasButs = false;
            }
            DeviceButton = Mw.Bm().A( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", (float)( 485 ), (float)( 395 ), (float)( 140 ), (float)( 30 + 0 ) );
            if( DeviceButton != null ) {
                DeviceButton.E( true );
                DeviceButton.a( "Main" );
                DeviceButton.B( 1f, 1f, 1f, 0.8f );
                DeviceButton.b( 1f, 1f );
                DeviceButton.A( TextRenderer.HorizontalAlign.Centre );
                DeviceButton.C( "Users_Device" );
            } else {
                HasButs = false;
            }
            // Unlike the desktop and phone passes, Exit here gets no C call and no Users_Exit key,
            // only at().
            ExitButton = Mw.Bm().A( "Exit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Exit Game", (float)( 35 ), (float)( 20 ), (float)( 140 ), (float)( 35 + 0 ) );
            if( ExitButton != null ) {
                ExitButton.a( "Main" );
                ExitButton.B( 1f, 1f, 1f, 0.8f );
                ExitButton.b( 1f, 1f );
                ExitButton.A( TextRenderer.HorizontalAlign.Centre );
                ExitButton.at();
            } else {
                HasButs = false;
            }
            // The width is 640 - 240 = 400. B(1f, 1f, 1f, 1f) and b(1f, 1f) replace the 0f, 0f,
            // 0f, 0.7f and 0.7f, 1f that the desktop and phone passes give the title widget.
            TitlePicture = Mw.Bm().A( "TitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", (float)( 120 ), (float)( 10 ), (float)( 640 - 120 - 120 ), (float)( 90 ) );
            if( TitlePicture != null ) {
                TitlePicture.a( "Main" );
                TitlePicture.B( 1f, 1f, 1f, 1f );
                TitlePicture.b( 1f, 1f );
                TitlePicture.A( TextRenderer.HorizontalAlign.Centre );
            } else {
                HasButs = false;
            }
            // Only this pass calls E(true) on the loading label.
            LoadProgressLabel = Mw.Bm().A( "LoadProgress", Button.ButtonKind.Space, "Back4", "Loading...", (float)( 205 ), (float)( 340 ), (float)( 230 ), (float)( 30 ) );
            if( LoadProgressLabel != null ) {
                LoadProgressLabel.E( true );
                LoadProgressLabel.a( "Main" );
                LoadProgressLabel.B( 1f, 1f, 1f, 0.8f );
                LoadProgressLabel.b( 1f, 1f );
                LoadProgressLabel.A( TextRenderer.HorizontalAlign.Centre );
                LoadProgressLabel.C( "Common_Loading" );
            } else {
                HasButs = false;
            }
            // x = 640 - 60 - 5 = 575, ending at 635. d(true) is called on this widget only, and
            // nowhere else in the class.
            LangFlagButton = Mw.Bm().A( "LangFlag", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", (float)( 640 - 60 - 5 ), (float)( 5 ), ( 60 ), ( 30 ) );
            if( LangFlagButton != null ) {
                LangFlagButton.d( true );
                LangFlagButton.E( true );
                LangFlagButton.a( "Main" );
                LangFlagButton.B( 1f, 1f, 1f, 0.8f );
                LangFlagButton.b( 1f, 1f );
                LangFlagButton.A( TextRenderer.HorizontalAlign.Right );
            } else {
                HasButs = false;
            }
            if( !HasButs ) {
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs the same steps as BuildTabletPortraitWindow, with the layout set to TabletLandscape
        /// and AddTabletLandscapeButtons as the button pass.
        /// </summary>
        public Window BuildTabletLandscapeWindow( WindowWorkspace Address ) {
            MainWindow = null;
            Window.WindowOptions MwCfg = new Window.WindowOptions {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0f,
                BWo = 0f,
                BWP = 640,
                BWp = 480,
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


            Address.SetLayout( DisplayProfile.Layout.TabletLandscape );
            MainWindow = Address.AddWindow( "MainWin", MwCfg );
            if( MainWindow == null ) {
                Log2.LogStep( "Could not add window" );
                return null;
            }
            MainWindow.A( 0f, 0f, 0f, 1f );
            MainWindow.A( 1f, 1f );

            MainWindow.A( TextRenderer.HorizontalAlign.None );
            MainWindow.B( 0f, 0f );
            if( !AddTabletLandscapeButtons( MainWindow ) ) {
                Log2.LogStep( "Could not add buttons to window" );
            }

            if( Display.ScreenMetrics.IsDesktop ) {
                MainWindow.A( true, true );
            }
            MainWindow.A( this );

            return MainWindow;
        }
        /// <summary>
        /// Same pattern as the other passes. Every widget except SignIn, TitlePicture and
        /// LoadProgressLabel gets E(true), including Exit, which again gets at() but no C key.
        /// </summary>
        public bool AddTabletLandscapeButtons( Window Mw ) {
            NewButton = null;
            SignInButton = null;
            ImportButton = null;
            ManageButton = null;
            DeviceButton = null;
            ExitButton = null;
            TitlePicture = null;
            LoadProgressLabel = null;
            LangFlagButton = null;
            if( Mw == null ) {
                Log2.LogStep( "No window" );
                return false;
            }
            bool HasButs = true;
            // x is 5 + 5 + 5 = 15, the second number is 370 + 40 + 20 = 430, the width is 120 + 10
            // = 130 and the height is 30 + 5 = 35.
            NewButton = Mw.Bm().A( "New", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "New Player", (float)( 5 + 5 + 5 ), (float)( 370 + 40 + 20 ), (float)( 120 + 10 ), (float)( 30 + 5 ) );
            if( NewButton != null ) {
                NewButton.E( true );
                NewButton.a( "Main" );
                NewButton.B( 1f, 1f, 1f, 0.8f );
                NewButton.b( 1f, 1f );
                NewButton.A( TextRenderer.HorizontalAlign.Centre );
                NewButton.C( "Users_New" );
            } else {
                HasButs = false;
            }
            // SignIn alone keeps width 120 in this pass; its last argument, 30 + 5 + 0, still
            // comes to 35.
            SignInButton = Mw.Bm().A( "SignIn", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Sign In", (float)( 260 ), (float)( 370 + 40 + 20 ), (float)( 120 ), (float)( 30 + 5 + 0 ) );
            if( SignInButton != null ) {
                SignInButton.a( "Main" );
                SignInButton.B( 1f, 1f, 1f, 0.8f );
                SignInButton.b( 1f, 1f );
                SignInButton.A( TextRenderer.HorizontalAlign.Centre );
                SignInButton.C( "Users_SignIn" );
            } else {
                HasButs = false;
            }
            ImportButton = Mw.Bm().A( "Import", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Import Player", (float)( 5 + 5 + 5 ), (float)( 390 ), (float)( 120 + 10 ), (float)( 30 + 5 ) );
            if( ImportButton != null ) {
                ImportButton.E( true );
                ImportButton.a( "Main" );
                ImportButton.B( 1f, 1f, 1f, 0.8f );
                ImportButton.b( 1f, 1f );
                ImportButton.A( TextRenderer.HorizontalAlign.Centre );
                ImportButton.C( "Users_ImportPlayer" );
            } else {
                HasButs = false;
            }
            // x = 640 - 5 - 5 - 5 - 130 = 495, so 495 + 130 = 625 ends 15 before 640, the same
            // margin as New's x of 15; Device repeats it at 390.
            ManageButton = Mw.Bm().A( "Manage", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Load Player", (float)( 640 - 5 - 5 - 5 - ( 120 + 10 ) ), (float)( 370 + 40 + 20 ), (float)( 120 + 10 ), (float)( 30 + 5 ) );
            if( ManageButton != null ) {
                ManageButton.E( true );
                ManageButton.a( "Main" );
                ManageButton.B( 1f, 1f, 1f, 0.8f );
                ManageButton.b( 1f, 1f );
                ManageButton.A( TextRenderer.HorizontalAlign.Centre );
                ManageButton.C( "Users_Load" );
            } else {
                HasButs = false;
            }
            DeviceButton = Mw.Bm().A( "Device", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Device", (float)( 640 - 5 - 5 - 5 - ( 120 + 10 ) ), (float)( 390 ), (float)( 120 + 10 ), (float)( 30 + 5 ) );
            if( DeviceButton != null ) {
                DeviceButton.E( true );
                DeviceButton.a( "Main" );
                DeviceButton.B( 1f, 1f, 1f, 0.8f );
                DeviceButton.b( 1f, 1f );
                DeviceButton.A( TextRenderer.HorizontalAlign.Centre );
                DeviceButton.C( "Users_Device" );
            } else {
                HasButs = false;
            }
            // 5 * 5 = 25, and the width 120 + 10 = 130 matches the other buttons of this pass.
            ExitButton = Mw.Bm().A( "Exit", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Exit Game", (float)( 5 * 5 ), (float)( 35 ), (float)( 120 + 10 ), (float)( 35 + 0 ) );
            if( ExitButton != null ) {
                ExitButton.E( true );
                ExitButton.a( "Main" );
                ExitButton.B( 1f, 1f, 1f, 0.8f );
                ExitButton.b( 1f, 1f );
                ExitButton.A( TextRenderer.HorizontalAlign.Centre );
                ExitButton.at();
            } else {
                HasButs = false;
            }
            // (640 - 340) / 2 = 150 in integer arithmetic, so the 340-wide title spans 150 to 490,
            // with 150 on each side within 640.
            TitlePicture = Mw.Bm().A( "TitlePic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", (float)( ( 640 - 340 ) / 2 ), (float)( 10 ), (float)( 340 ), (float)( 90 ) );
            if( TitlePicture != null ) {
                TitlePicture.a( "Main" );
                TitlePicture.B( 1f, 1f, 1f, 1f );
                TitlePicture.b( 1f, 1f );
                TitlePicture.A( TextRenderer.HorizontalAlign.Centre );
            } else {
                HasButs = false;
            }
            // 370 - 5 - 5 - 25 = 335; with x 185 and width 270 the label spans 185 to 455.
            LoadProgressLabel = Mw.Bm().A( "LoadProgress", Button.ButtonKind.Space, "Back4", "Loading...", (float)( 185 ), (float)( 370 - 5 - 5 - 25 ), (float)( 270 ), (float)( 30 ) );
            if( LoadProgressLabel != null ) {
                LoadProgressLabel.a( "Main" );
                LoadProgressLabel.B( 1f, 1f, 1f, 0.8f );
                LoadProgressLabel.b( 1f, 1f );
                LoadProgressLabel.A( TextRenderer.HorizontalAlign.Centre );
                LoadProgressLabel.C( "Common_Loading" );
            } else {
                HasButs = false;
            }
            // 595 + 40 = 635, the same end point as the flag in the desktop pass, but with height
            // 35 instead of 30.
            LangFlagButton = Mw.Bm().A( "LangFlag", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", (float)( 595 ), (float)( 5 ), (float)( 40 ), (float)( 35 ) );
            if( LangFlagButton != null ) {
                LangFlagButton.E( true );
                LangFlagButton.a( "Main" );
                LangFlagButton.B( 1f, 1f, 1f, 0.8f );
                LangFlagButton.b( 1f, 1f );
                LangFlagButton.A( TextRenderer.HorizontalAlign.Right );
            } else {
                HasButs = false;
            }
            if( !HasButs ) {
                Log2.LogStep( "Could not add button(s) to window" );
                return false;
            }
            return true;
        }
    }
}
