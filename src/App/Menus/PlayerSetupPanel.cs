/*
 * Builds a settings window for players 2 to 4 inside a collection named "Players", and keeps a
 * field for every workspace, window and widget it creates. The constructors clear those fields
 * through OnLoad, then BindContext takes the window and its DisplayProfile from the ScreenHost.
 * OnHostReady hands the manager to BuildPlayersGroup, which picks one of five Create*Window
 * methods from the manager's Layout value. Each Create*Window method adds a window named "MainWin"
 * and calls its matching Build*Widgets method, which lays out a header pair and three label,
 * picture and name columns with that layout's own numbers. ApplyLayout reruns a Build*Widgets
 * method on a window the caller supplies, while the data, redraw and event handlers do nothing and
 * OnCommand returns false.
 */
namespace App.Menus
{
//######################################################################################
//######################################################################################
//######################################################################################
    public class PlayerSetupPanel : App.Widgets.Control     
    {
        /// <summary>
        /// The panel keeps one reference per widget it builds. The Build*Widgets methods null every
        /// one of them first and then refill them, so the fields always describe the most recent
        /// layout, or hold null where creation failed. Profile must be non-null before any
        /// Create*Window method runs, because each one reads Profile.ScreenMetrics.IsDesktop without checking it.
        /// </summary>
        public global::Utilities.DisplayProfile Profile;
        
        /// <summary>
        /// Set only by BuildPlayersGroup, and only after AddCollection has returned a collection.
        /// That method sets it to null on entry, so a failed build leaves null here rather than the
        /// group from an earlier build. It is stored even when the Create*Window call for that
        /// collection returned null, so a non-null value here does not imply that MainWindow is
        /// set.
        /// </summary>
        public App.Widgets.WindowWorkspace PlayersGroup;
        /// <summary>
        /// Holds the window named "MainWin" from the most recent Create*Window call. Each of those
        /// methods nulls it before calling AddWindow, so a failed AddWindow leaves null here and
        /// the earlier window is no longer referenced by this field. The Build*Widgets methods work
        /// only on their argument and never read this field, so ApplyLayout can fill a different
        /// window without changing it.
        /// </summary>
        public App.Widgets.Window MainWindow;
        /// <summary>
        /// The only widget made through the Bm().C call and typed as PushButton; the other eleven
        /// come from Bm().A and are typed as App.Widgets.Button. Every layout creates it first,
        /// under the name "GpFrame" with the "StdWinBack" string, before any other widget.
        /// </summary>
        public PushButton FrameBackground;
        /// <summary>
        /// Header pair built by every layout. The label is created with ButtonKind.Space,
        /// "MWIN_TEXBUT_NONE" and the text "Number of Players:", while PlayerCountText uses
        /// ButtonKind.Star, "MWIN_TEXBUT_DEFAULT" and a single space as its text. In the four
        /// layouts other than desktop, both header widgets also get an E(true) call that the
        /// desktop set leaves out.
        /// </summary>
        public App.Widgets.Button PlayersLabel;
        public App.Widgets.Button PlayerCountText;
        /// <summary>
        /// Three fields per player, for players 2, 3 and 4; there are none for player 1. Within a
        /// layout, a player's label, picture and name receive the same first and third numeric
        /// arguments, and their widget names follow the pattern "PlNText", "PlNPic" and "PlNName".
        /// Pictures use ButtonKind.Word with "StdButtonBack2". Labels use ButtonKind.Space with
        /// "MWIN_TEXBUT_NONE", and names use ButtonKind.Space with "Back4".
        /// </summary>
        public App.Widgets.Button Player2Label;
        public App.Widgets.Button Player2Picture;
        public App.Widgets.Button Player2Name;
        public App.Widgets.Button Player3Label;
        public App.Widgets.Button Player3Picture;
        public App.Widgets.Button Player3Name;
        public App.Widgets.Button Player4Label;
        public App.Widgets.Button Player4Picture;
        public App.Widgets.Button Player4Name;                
        

//===============================================================================

        public PlayerSetupPanel(App.Widgets.WindowManager manager, App.Widgets.ScreenHost host) : base(manager,host)
        {              
            // Profile is reset here because OnLoad clears the workspace, window and widget fields
            // but never touches Profile. A panel built with a null host and no window therefore
            // keeps a null Profile.
            Profile = null;        
            
            // OnLoad sets PlayersGroup, MainWindow and all twelve widget fields to null, so the
            // panel starts with no references from any earlier build. OnLoad is an override, so an
            // override in a subclass would run here, before BindContext.
            OnLoad();        
            
            // With a null host, BindContext is skipped entirely; it would otherwise reach
            // host.GetWindow() and fail.
            if(host != null)
            {
                BindContext(host);
            }        
            if(window != null)
            {
                // The window field is not declared in this class. When BindContext has run, this
                // assigns the same Profile it already stored. When host was null, this is the only
                // step that can set Profile, reading whatever window holds after the base
                // constructor.
                Profile = window.Profile;
            }        
        }
        
//===============================================================================

        public PlayerSetupPanel(App.Widgets.ScreenHost host) : base(host)
        {        
            // Same sequence as the constructor that takes a manager; only the base constructor
            // call differs, receiving the host alone.
            Profile = null;              

            OnLoad();        
            if(host != null)
            {
                BindContext(host);
            }
            if(window != null)
            {
                Profile = window.Profile;
            }
        }

//===============================================================================

        public void BindContext(App.Widgets.ScreenHost host)
        {
            // The condition is logged with an empty message. Execution continues to the
            // dereferences below, which need host to be non-null.
            global::Utilities.Log2.LogCondition((((host != null) && (host.GetWindow() != null))), "");
            
            // The base BindContext runs before window is read, and window is then overwritten with
            // host.GetWindow(). Whatever window holds after the base call is therefore replaced by
            // the host's window.
            base.BindContext(host);
            window = host.GetWindow();        
            // Profile follows the window: a null window gives a null Profile, and the
            // Create*Window methods read Profile without a check. Calling BindContext with another
            // host switches window and Profile together.
            Profile = window != null ? window.Profile : null;        
        }
      
//===============================================================================

        public bool Open(App.Widgets.ScreenHost host, App.Core.ScreenId screen)
        {
            // The null test on host only feeds logging and does not branch. BindContext and the
            // return statement both use host, so Open needs a non-null host.
            global::Utilities.Log2.LogCondition((host != null), "");
            
            BindContext(host);
            
            // The panel binds itself to the host before it passes itself and the screen id to
            // host.A, so window and Profile are already set from that host when the call runs. The
            // bool from host.A is returned unchanged.
            return host.A(screen,this);
        }        
        
//===============================================================================

        public override void OnData(object data)
        {        
        }          

//===============================================================================

        public override void OnRedraw()
        {
        }
        
//===============================================================================

        public override void OnEvent(App.Widgets.InputEvent inputEvent)
        {
        }

//===============================================================================

        public override bool OnCommand(App.Widgets.Button button, App.Widgets.Button.ButtonSnapshot snapshot)
        {
            // Ignores both the button and its snapshot and returns false for every call; none of
            // the widget fields is consulted.
            return false;
        }                   

//===============================================================================

        public override bool OnHostReady(App.Widgets.WindowManager manager)
        {
            // A null manager is rejected before anything is built, so every field keeps the value
            // it had.
            if(manager == null)
            {
                global::Utilities.Log2.LogStep("No mwin");            
                return false;
            }                

            // manager.N() is passed as the collection manager. If it returns null,
            // BuildPlayersGroup calls N() once more and fails only if that second result is also
            // null. The group itself is kept in PlayersGroup, and only a null or non-null result
            // is reported here.
            if(BuildPlayersGroup(manager, manager.N()) == null)
            {
                return false;
            }

            // True means only that the "Players" collection was created. Window or widget creation
            // inside it can still have failed, because BuildPlayersGroup does not check what the
            // Create*Window call returns.
            return true;

        }
//===============================================================================

        public App.Widgets.WindowWorkspace BuildPlayersGroup(App.Widgets.WindowManager manager, App.Widgets.PopupCollectionManager collections)
        {
            // Cleared first so that every early return below leaves PlayersGroup null, not
            // pointing at a group from an earlier call.
            PlayersGroup = null;        

            if(manager == null)
            {
                global::Utilities.Log2.LogStep("No mwin");            
                return null;
            }                

            //-----------------------------------------

            App.Widgets.PopupCollectionManager dt;
            // A collection manager supplied by the caller takes priority; only a null one falls
            // back to manager.N().
            if(collections!=null)
            {
                dt = collections;
            }
            else
            {
                //---------------------------------

                dt = manager.N();
                // Without any collection manager there is nowhere to add the "Players" collection,
                // so the build stops with a log entry and a null result.
                if(dt == null)
                {
                    global::Utilities.Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            
            //-----------------------------------------
        
            App.Widgets.WindowWorkspace cj = dt.AddCollection("Players");
            // A null result from AddCollection ends the build through the else branch below;
            // otherwise cj gets its layout and one window.
            if(cj != null)
            {
                bool success = false;
                
                // The layout is set on cj from manager.b() before any window exists. The chosen
                // Create*Window method then sets it again with its own fixed value, which matters
                // for the desktop fallback below.
                cj.SetLayout(manager.b());
                
                // Five separate tests pick the Create*Window method that matches the Layout value.
                // For example, if manager.b() returns TabletLandscape, only the fifth test
                // matches, CreateTabletLandscapeWindow runs and success becomes true.
                if(manager.b() == global::Utilities.DisplayProfile.Layout.Desktop)
                {
                    CreateDesktopWindow(cj);
                    success = true;
                }
                if(manager.b() == global::Utilities.DisplayProfile.Layout.PhonePortrait)
                {
                    CreatePhonePortraitWindow(cj);
                    success = true;
                }
                if(manager.b() == global::Utilities.DisplayProfile.Layout.PhoneLandscape)
                {
                    CreatePhoneLandscapeWindow(cj);
                    success = true;
                }            
                if(manager.b() == global::Utilities.DisplayProfile.Layout.TabletPortrait)
                {
                    CreateTabletPortraitWindow(cj);
                    success = true;
                }
                if(manager.b() == global::Utilities.DisplayProfile.Layout.TabletLandscape)
                {
                    CreateTabletLandscapeWindow(cj);
                    success = true;
                }

                if((!success) && (manager.b() == global::Utilities.DisplayProfile.Layout.TabletPortrait))
                {
                    CreatePhonePortraitWindow(cj);
                    success = true;
                }
                if((!success) && (manager.b() == global::Utilities.DisplayProfile.Layout.TabletLandscape))
                {
                    CreatePhoneLandscapeWindow(cj);
                    success = true;
                }

                // A Layout value outside the five tested gets the desktop window. In that case cj
                // was first given the unmatched value by the SetLayout call above, and
                // CreateDesktopWindow then sets it to Desktop.
                if(!success)
                {
                    CreateDesktopWindow(cj);
                    success = true;
                }            
            }
            else
            {
                global::Utilities.Log2.LogStep("Could not create collection 'Players'");
                return null;                
            }
            // The collection is stored and returned whether or not the Create*Window call produced
            // a window. That window is not passed back from here; it is held only in MainWindow.
            PlayersGroup = cj;        
            return cj;
        }

//===============================================================================

        public bool ApplyLayout(global::Utilities.DisplayProfile.Layout view, App.Widgets.Window win)
        {
            // A null window is logged and reported as false. No widget field is cleared in that
            // case, because the clearing happens inside the Build*Widgets methods, which are never
            // reached.
            if(win == null)
            {
                global::Utilities.Log2.LogNoteF(null);
                return false;
            }

            bool success = false;
            
            // Same five-way choice as BuildPlayersGroup, but made on the view argument and
            // producing only widgets, not a window. The given window is filled in place;
            // MainWindow and PlayersGroup stay as they were, while the twelve widget fields are
            // replaced.
            if(view == global::Utilities.DisplayProfile.Layout.Desktop)
            {
                BuildDesktopWidgets(win);
                success = true;
            }
            if(view == global::Utilities.DisplayProfile.Layout.PhonePortrait)
            {
                BuildPhonePortraitWidgets(win);
                success = true;
            }
            if(view == global::Utilities.DisplayProfile.Layout.PhoneLandscape)
            {
                BuildPhoneLandscapeWidgets(win);
                success = true;
            }            
            if(view == global::Utilities.DisplayProfile.Layout.TabletPortrait)
            {
                BuildTabletPortraitWidgets(win);
                success = true;
            }
            if(view == global::Utilities.DisplayProfile.Layout.TabletLandscape)
            {
                BuildTabletLandscapeWidgets(win);
                success = true;
            }

            if((!success) && (view == global::Utilities.DisplayProfile.Layout.TabletPortrait))
            {
                BuildPhonePortraitWidgets(win);
                success = true;
            }
            if((!success) && (view == global::Utilities.DisplayProfile.Layout.TabletLandscape))
            {
                BuildPhoneLandscapeWidgets(win);
                success = true;
            }

            // Any view value other than the five tested falls back to the desktop widget set.
            if(!success)
            {
                BuildDesktopWidgets(win);
                success = true;
            }        
            
            // For a non-null window this returns true on every path. The bool returned by the
            // Build*Widgets call is not used, so a window with some widgets missing still gives
            // true.
            return success;
        
        }
        
//===============================================================================

        public App.Widgets.Window CreateDesktopWindow(App.Widgets.WindowWorkspace cj)
        {
            // Cleared first so that a failed AddWindow leaves MainWindow null instead of pointing
            // at an older window.
            MainWindow = null;

            // Window options for the desktop layout. Across the five Create*Window methods, only
            // BWo and BWp change: 30 and 450 here, 50 and 430 for phone portrait, and 55 and 425
            // for phone landscape, each pair summing to 480. The tablet pairs, 35 and 480 and 40
            // and 480, sum to 515 and 520. The strings "Computer Players", "Back" and "Change" and
            // all other values match in all five methods.
            App.Widgets.Window.WindowOptions ms = 
            new App.Widgets.Window.WindowOptions()
            {
                BWn = App.Widgets.Window.WindowAnchor2.Standard,

                // Location
                BWO = 0,
                BWo = 30,
                BWP = 640,
                BWp = 450,
                
                BWR = true,                
                BWq = true,
                BWr = true,
                BWQ = App.Widgets.Window.WindowAnchor.BWG,                
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",
                BWt = "Main",
                
                // Present
                BWS = "Computer Players",                
                BWV = "Back",
                BWW = "Change",
                BWX = null,
                BWx = null,
                BWY = null,
            };
                
            //-------------------------------------------

            cj.SetLayout(global::Utilities.DisplayProfile.Layout.Desktop);
            
            // The window name "MainWin" is the same in all five layouts, so every Create*Window
            // call asks its collection for a window of that name.
            MainWindow = cj.AddWindow("MainWin", ms);
            if(MainWindow == null)
            {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }    
            
            // These four calls on the window are identical in every layout: 0, 0, 0, 0.8, then 1,
            // 1, then Centre alignment, then 0, 0. The same 0, 0, 0, 0.8 and 1, 1 values recur on
            // nearly every widget built below.
            MainWindow.A(0.0f, 0.0f, 0.0f, 0.8f);                    
            MainWindow.A(1.0f,1.0f);    
            MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0.0f,0.0f);

            //-------------------------------------------        
            // Add our stuff to the window

            if(!(BuildDesktopWidgets(MainWindow)))
            {
                // A widget failure is logged but does not stop window creation. The window is
                // still finished and returned, with null in each widget field whose creation
                // failed.
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }

            //-------------------------------------------        
            
            if(Profile.ScreenMetrics.IsDesktop)
            {
                // Only the desktop layout passes true as the second argument; the four other
                // Create*Window methods call A(true, false). The call is made only when
                // Profile.ScreenMetrics.IsDesktop is true, whichever layout was chosen.
                MainWindow.A(true, true);
            }

            //-------------------------------------------

            MainWindow.A(this);                
            // The panel is passed to the window only after the widgets exist. The window is
            // returned even when some widgets were not created.
            return MainWindow;
        }
        
//===============================================================================

        public bool BuildDesktopWidgets(App.Widgets.Window win)
        { 
            FrameBackground = null;
            
            PlayersLabel = null;
            PlayerCountText = null;

            Player2Label = null;
            Player2Picture = null;
            Player2Name = null;

            Player3Label = null;
            Player3Picture = null;
            Player3Name = null;

            Player4Label = null;
            Player4Picture = null;
            Player4Name = null;       

            // The null-window test comes after the clearing, so a call with a null window still
            // discards the references from the previous layout.
            if(win == null)
            {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }        
            
            // errored starts true, and each failed creation sets it to false; the final test
            // returns false when it is false. Creation carries on after a failure, so one null
            // result does not stop the remaining widgets. For example, if only Player3Picture
            // fails, the other eleven fields are set, errored ends false and the method returns
            // false.
            bool errored = true;
                    
            //------------------------------
            
            FrameBackground = win.Bm().C("GpFrame",
                            "StdWinBack","",
                            90,
                            10,
                            460,
                            185); 

            // The desktop frame takes the numbers 90, 10, 460 and 185. Adding the first and third
            // gives 550, and the midpoint of 90 and 550 is 320, half of the 640 given as BWP in
            // the window options. Unlike the phone frames, this frame has empty text and gets no
            // at() call.
            if(FrameBackground != null)
            {
                FrameBackground.a("Main");
                FrameBackground.B(0.0f,0.0f,0.0f,0.8f);    
                FrameBackground.b(1.0f,1.0f);        
                
                // The frame uses HorizontalAlign.None, while every other desktop widget uses
                // Centre.
                FrameBackground.A(global::Utilities.TextRenderer.HorizontalAlign.None);                                      
            }
            else
            {
                errored = false;
            }
            
            //------------------------------
            
            PlayersLabel = win.Bm().A("NumPlayersText",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Number of Players:",
                            190,
                            25,
                            125,
                            25);
                                             
            // The header pair starts at 190 and 320, with third arguments 125 and 130. 190 + 125 =
            // 315, which is 5 short of where the count widget starts. 320 + 130 = 450, so the pair
            // spans 190 to 450, a midpoint of 320.
            if(PlayersLabel != null)
            {
                PlayersLabel.a("Main");
                PlayersLabel.B(0.0f,0.0f,0.0f,0.8f);    
                PlayersLabel.b(1.0f,1.0f);        
                PlayersLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                                          
            //------------------------------
                        
            PlayerCountText = win.Bm().A("NumPlayers",
                            App.Widgets.Button.ButtonKind.Star, 
                            "MWIN_TEXBUT_DEFAULT",                     
                            " ",
                            320,
                            25,
                            130,
                            25);
                                             
            if(PlayerCountText != null)
            {
                PlayerCountText.a("Main");
                PlayerCountText.B(0.0f,0.0f,0.0f,0.8f);    
                PlayerCountText.b(1.0f,1.0f);        
                PlayerCountText.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }

            //------------------------------

            Player2Label = win.Bm().A("Pl2Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 2",
                            110,
                            60,
                            130,
                            25);
                                             
            // Desktop player columns start at 190's neighbours 110, 255 and 400, a step of 145,
            // each with a third argument of 130, so consecutive columns are 15 apart. The last
            // ends at 400 + 130 = 530, so the three span 110 to 530 around 320. Down a column, the
            // second argument runs 60, 85, 155: the label's 60 plus its 25 gives 85 for the
            // picture, and 85 plus the picture's 65 gives 150, 5 short of the name at 155.
            if(Player2Label != null)
            {
                Player2Label.a("Main");
                Player2Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Label.b(1.0f,1.0f);                        
                Player2Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
                                           
            //------------------------------

            Player2Picture = win.Bm().A("Pl2Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            110,
                            85,
                            130,
                            65);
                                             
            // Picture widgets get a single space as text and the "StdButtonBack2" string. In every
            // layout their fourth argument, 65 here, is the largest of the three widgets in the
            // column.
            if(Player2Picture != null)
            {
                Player2Picture.a("Main");
                Player2Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Picture.b(1.0f,1.0f);        
                Player2Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player2Name = win.Bm().A("Pl2Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name2",
                            110,
                            155,
                            130,
                            25);
            
            // Name widgets get the fixed texts "Name2", "Name3" and "Name4"; no method in this
            // class writes to them after creation.
            if(Player2Name != null)
            {
                Player2Name.a("Main");
                Player2Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Name.b(1.0f,1.0f);        
                Player2Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            

            //------------------------------

            Player3Label = win.Bm().A("Pl3Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 3",
                            255,
                            60,
                            130,
                            25);
                                             
            if(Player3Label != null)
            {
                Player3Label.a("Main");
                Player3Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Label.b(1.0f,1.0f);        
                Player3Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player3Picture = win.Bm().A("Pl3Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            255,
                            85,
                            130,
                            65);
                                             
            if(Player3Picture != null)
            {
                Player3Picture.a("Main");
                Player3Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Picture.b(1.0f,1.0f);        
                Player3Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player3Name = win.Bm().A("Pl3Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name3",
                            255,
                            155,
                            130,
                            25);
            
            if(Player3Name != null)
            {
                Player3Name.a("Main");
                Player3Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Name.b(1.0f,1.0f);        
                Player3Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
             

            //------------------------------

            Player4Label = win.Bm().A("Pl4Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 4",
                            400,
                            60,
                            130,
                            25);
                                             
            if(Player4Label != null)
            {
                Player4Label.a("Main");
                Player4Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Label.b(1.0f,1.0f);        
                Player4Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player4Picture = win.Bm().A("Pl4Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            400,
                            85,
                            130,
                            65);
                                             
            if(Player4Picture != null)
            {
                Player4Picture.a("Main");
                Player4Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Picture.b(1.0f,1.0f);        
                Player4Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player4Name = win.Bm().A("Pl4Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name4",
                            400,
                            155,
                            130,
                            25);
            
            if(Player4Name != null)
            {
                Player4Name.a("Main");
                Player4Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Name.b(1.0f,1.0f);        
                Player4Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
   
            //------------------------------                                                             
            
            if(!errored)
            {
                // One log entry covers any number of failures. The caller only sees false and has
                // to test the fields for null to learn which widgets are missing.
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;                                                            
        }        

//===============================================================================

        public App.Widgets.Window CreatePhonePortraitWindow(App.Widgets.WindowWorkspace cj)
        {
            MainWindow = null;

            App.Widgets.Window.WindowOptions ms = 
            new App.Widgets.Window.WindowOptions()
            {
                BWn = App.Widgets.Window.WindowAnchor2.Standard,

                // Location
                BWO = 0,
                BWo = 50,
                BWP = 640,
                BWp = 430,

                BWR = true,                                
                BWq = true,
                BWr = true,
                BWQ = App.Widgets.Window.WindowAnchor.BWG,                
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",
                BWt = "Main",
                
                // Present
                BWS = "Computer Players",                                              
                BWV = "Back",
                BWW = "Change",
                BWX = null,
                BWx = null,
                BWY = null,
            };
                
            //-------------------------------------------

            cj.SetLayout(global::Utilities.DisplayProfile.Layout.PhonePortrait);
            
            // From here to the return, everything matches CreateDesktopWindow except the layout
            // set on cj, the Build method called and the second argument of the call made when
            // IsDesktop is true.
            MainWindow = cj.AddWindow("MainWin", ms);
            if(MainWindow == null)
            {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }    
            
            MainWindow.A(0.0f, 0.0f, 0.0f, 0.8f);                    
            MainWindow.A(1.0f,1.0f);    
            MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0.0f,0.0f);

            //-------------------------------------------        
            // Add our stuff to the window

            if(!(BuildPhonePortraitWidgets(MainWindow)))
            {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }

            //-------------------------------------------        
            
            if(Profile.ScreenMetrics.IsDesktop)
            {
                // Passes false as the second argument where the desktop window passes true.
                // Whether the call happens still depends on Profile.ScreenMetrics.IsDesktop, not
                // on the phone layout.
                MainWindow.A(true, false);
            }
       
            //-------------------------------------------

            MainWindow.A(this);                
            return MainWindow;
        }
        
//===============================================================================

        public bool BuildPhonePortraitWidgets(App.Widgets.Window win)
        { 
            FrameBackground = null;
            
            PlayersLabel = null;
            PlayerCountText = null;

            Player2Label = null;
            Player2Picture = null;
            Player2Name = null;

            Player3Label = null;
            Player3Picture = null;
            Player3Name = null;

            Player4Label = null;
            Player4Picture = null;
            Player4Name = null;       

            if(win == null)
            {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }        
            
            // The phone-portrait set differs from the desktop set in the frame's text, the extra
            // at() call on the frame, the E(true) calls on the header pair and all numeric
            // arguments. The errored flag works the same way.
            bool errored = true;
                    
            //------------------------------
            
            FrameBackground = win.Bm().C("GpFrame",
                            "StdWinBack","Game Players",
                            30,
                            350,
                            220,
                            75); 

            // This frame gets the text "Game Players", the only non-empty frame text in the five
            // layouts. Its second argument, 350, is larger than any other second argument in this
            // set; the names, the next largest, sit at 210.
            if(FrameBackground != null)
            {
                FrameBackground.a("Main");
                FrameBackground.B(0.0f,0.0f,0.0f,0.8f);    
                FrameBackground.b(1.0f,1.0f);        
                
                FrameBackground.A(global::Utilities.TextRenderer.HorizontalAlign.None);                                      
                // at() is called on the frame only in the two phone layouts.
                FrameBackground.at();                                       
            }
            else
            {
                errored = false;
            }
            
            //------------------------------
            
            PlayersLabel = win.Bm().A("NumPlayersText",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Number of Players:",
                            15,
                            15,
                            320,
                            45);
            
            // Header arguments are 15 and 330, with third arguments 320 and 275. The pair spans
            // from 15 to 330 + 275 = 605, a midpoint of 310, and both widgets use 45 as the fourth
            // argument instead of the desktop's 25.
            if(PlayersLabel != null)
            {
                // E(true) is called on both header widgets in the phone and tablet layouts, before
                // the shared styling calls; the desktop set omits it.
                PlayersLabel.E(true);
                PlayersLabel.a("Main");
                PlayersLabel.B(0.0f,0.0f,0.0f,0.8f);    
                PlayersLabel.b(1.0f,1.0f);        
                PlayersLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                                          
            //------------------------------
            
            PlayerCountText = win.Bm().A("NumPlayers",
                            App.Widgets.Button.ButtonKind.Star, 
                            "MWIN_TEXBUT_DEFAULT",                     
                            " ",
                            330,
                            15,
                            275,
                            45);
                                             
            if(PlayerCountText != null)
            {
                PlayerCountText.E(true);
                PlayerCountText.a("Main");
                PlayerCountText.B(0.0f,0.0f,0.0f,0.8f);    
                PlayerCountText.b(1.0f,1.0f);        
                PlayerCountText.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }

            //------------------------------

            Player2Label = win.Bm().A("Pl2Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 2",
                            10,
                            90,
                            200,
                            25);
                                             
            // Phone-portrait columns start at 10, 220 and 430, a step of 210, each with a third
            // argument of 200. They end at 430 + 200 = 630, spanning 10 to 630 around 320. Down
            // the column, the label at 90 plus 25 gives 115 for the picture, and 115 plus 95 gives
            // exactly 210 for the name, whose fourth argument here is 35 rather than 25.
            if(Player2Label != null)
            {
                Player2Label.a("Main");
                Player2Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Label.b(1.0f,1.0f);                        
                Player2Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
                                           
            //------------------------------

            Player2Picture = win.Bm().A("Pl2Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            10,
                            115,
                            200,
                            95);
                                             
            if(Player2Picture != null)
            {
                Player2Picture.a("Main");
                Player2Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Picture.b(1.0f,1.0f);        
                Player2Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player2Name = win.Bm().A("Pl2Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name2",
                            10,
                            210,
                            200,
                            35);
            
            if(Player2Name != null)
            {
                Player2Name.a("Main");
                Player2Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Name.b(1.0f,1.0f);        
                Player2Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            

            //------------------------------

            Player3Label = win.Bm().A("Pl3Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 3",
                            220,
                            90,
                            200,
                            25);
                                             
            if(Player3Label != null)
            {
                Player3Label.a("Main");
                Player3Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Label.b(1.0f,1.0f);        
                Player3Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player3Picture = win.Bm().A("Pl3Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            220,
                            115,
                            200,
                            95);
                                             
            if(Player3Picture != null)
            {
                Player3Picture.a("Main");
                Player3Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Picture.b(1.0f,1.0f);        
                Player3Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player3Name = win.Bm().A("Pl3Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name3",
                            220,
                            210,
                            200,
                            35);
            
            if(Player3Name != null)
            {
                Player3Name.a("Main");
                Player3Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Name.b(1.0f,1.0f);        
                Player3Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
             

            //------------------------------

            Player4Label = win.Bm().A("Pl4Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 4",
                            430,
                            90,
                            200,
                            25);
                                             
            if(Player4Label != null)
            {
                Player4Label.a("Main");
                Player4Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Label.b(1.0f,1.0f);        
                Player4Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player4Picture = win.Bm().A("Pl4Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            430,
                            115,
                            200,
                            95);
                                             
            if(Player4Picture != null)
            {
                Player4Picture.a("Main");
                Player4Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Picture.b(1.0f,1.0f);        
                Player4Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player4Name = win.Bm().A("Pl4Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name4",
                            430,
                            210,
                            200,
                            35);
            
            if(Player4Name != null)
            {
                Player4Name.a("Main");
                Player4Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Name.b(1.0f,1.0f);        
                Player4Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
   
            //------------------------------                                                             
            
            if(!errored)
            {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;                                                            
        }   
        
//===============================================================================

        public App.Widgets.Window CreatePhoneLandscapeWindow(App.Widgets.WindowWorkspace cj)
        {
            MainWindow = null;

            App.Widgets.Window.WindowOptions ms = 
            new App.Widgets.Window.WindowOptions()
            {
                BWn = App.Widgets.Window.WindowAnchor2.Standard,

                // Location
                BWO = 0,
                BWo = 55,
                BWP = 640,
                BWp = 425,

                BWR = true,                                                
                BWq = true,
                BWr = true,
                BWQ = App.Widgets.Window.WindowAnchor.BWG,                
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",
                BWt = "Main",
                
                // Present
                BWS = "Computer Players",                                              
                BWV = "Back",
                BWW = "Change",
                BWX = null,
                BWx = null,
                BWY = null,
            };
                
            //-------------------------------------------

            cj.SetLayout(global::Utilities.DisplayProfile.Layout.PhoneLandscape);
            
            // As in the other Create*Window methods, BWo and BWp (55 and 425 here) are the only
            // option values that differ. PhoneLandscape is set on cj before the window is added.
            MainWindow = cj.AddWindow("MainWin", ms);
            if(MainWindow == null)
            {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }    
            
            MainWindow.A(0.0f, 0.0f, 0.0f, 0.8f);                    
            MainWindow.A(1.0f,1.0f);    
            MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0.0f,0.0f);

            //-------------------------------------------        
            // Add our stuff to the window

            if(!(BuildPhoneLandscapeWidgets(MainWindow)))
            {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }

            //-------------------------------------------        
            
            if(Profile.ScreenMetrics.IsDesktop)
            {
                MainWindow.A(true, false);
            }
       
            //-------------------------------------------

            MainWindow.A(this);                
            return MainWindow;
        }
        
//===============================================================================

        public bool BuildPhoneLandscapeWidgets(App.Widgets.Window win)
        { 
            FrameBackground = null;
            
            PlayersLabel = null;
            PlayerCountText = null;

            Player2Label = null;
            Player2Picture = null;
            Player2Name = null;

            Player3Label = null;
            Player3Picture = null;
            Player3Name = null;

            Player4Label = null;
            Player4Picture = null;
            Player4Name = null;       

            if(win == null)
            {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }        
            
            bool errored = true;
                    
            //------------------------------
            
            FrameBackground = win.Bm().C("GpFrame",
                            "StdWinBack",
                            "",                            
                            500,
                            345,
                            60,
                            70);                            

            // The phone-landscape frame takes 500, 345, 60 and 70, numbers unlike those of any
            // other layout's frame, and its text is empty.
            if(FrameBackground != null)
            {
                // d(true) is called only on this layout's frame, and before the shared styling
                // calls.
                FrameBackground.d(true);

                //------------------------------
                
                FrameBackground.a("Main");
                FrameBackground.B(0.0f,0.0f,0.0f,0.8f);    
                FrameBackground.b(1.0f,1.0f);        
                
                // This is the only frame given Centre alignment; the other four layouts use
                // HorizontalAlign.None for the frame.
                FrameBackground.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);                                      
                FrameBackground.at();                                       
            }
            else
            {
                errored = false;
            }
            
            //------------------------------
            
            PlayersLabel = win.Bm().A("NumPlayersText",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Number of Players:",
                            132.5f,
                            15,
                            195,
                            50);
            
            // The label starts at the fractional 132.5, and the count's first argument, 327.5,
            // equals 132.5 plus the label's 195. The count ends at 327.5 + 180 = 507.5, and (132.5
            // + 507.5) / 2 = 320, the same midpoint as the player columns. With these widths, a
            // whole-number start could not give a midpoint of exactly 320.
            if(PlayersLabel != null)
            {
                PlayersLabel.E(true);
                PlayersLabel.a("Main");
                PlayersLabel.B(0.0f,0.0f,0.0f,0.8f);    
                PlayersLabel.b(1.0f,1.0f);        
                PlayersLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                                          
            //------------------------------
            
            PlayerCountText = win.Bm().A("NumPlayers",
                            App.Widgets.Button.ButtonKind.Star, 
                            "MWIN_TEXBUT_DEFAULT",                     
                            " ",
                            327.5f,
                            15,
                            180,
                            50);
                                             
            if(PlayerCountText != null)
            {
                PlayerCountText.E(true);
                PlayerCountText.a("Main");
                PlayerCountText.B(0.0f,0.0f,0.0f,0.8f);    
                PlayerCountText.b(1.0f,1.0f);        
                PlayerCountText.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }

            //------------------------------

            Player2Label = win.Bm().A("Pl2Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 2",
                            60,
                            95,
                            160,
                            30);
                                             
            // Columns start at 60, 240 and 420, a step of 180, each with a third argument of 160,
            // and span 60 to 580 around 320. Down the column, the label's 95 plus 30 is 125, but
            // the picture starts at 135. Then 135 plus 155 is 290, 10 short of the name at 300, so
            // this layout leaves 10 at both steps.
            if(Player2Label != null)
            {
                Player2Label.a("Main");
                Player2Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Label.b(1.0f,1.0f);                        
                Player2Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
                                           
            //------------------------------

            Player2Picture = win.Bm().A("Pl2Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            60,
                            135,
                            160,
                            155);
                                             
            // The picture's fourth argument, 155, is the largest used for pictures in any layout,
            // more than twice the desktop's 65.
            if(Player2Picture != null)
            {
                Player2Picture.a("Main");
                Player2Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Picture.b(1.0f,1.0f);        
                Player2Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player2Name = win.Bm().A("Pl2Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name2",
                            60,
                            300,
                            160,                            
                            35);
            
            if(Player2Name != null)
            {
                Player2Name.a("Main");
                Player2Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Name.b(1.0f,1.0f);        
                Player2Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            

            //------------------------------

            Player3Label = win.Bm().A("Pl3Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 3",
                            240,
                            95,
                            160,
                            30);
                                             
            if(Player3Label != null)
            {
                Player3Label.a("Main");
                Player3Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Label.b(1.0f,1.0f);        
                Player3Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player3Picture = win.Bm().A("Pl3Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            240,
                            135,
                            160,
                            155);
                                             
            if(Player3Picture != null)
            {
                Player3Picture.a("Main");
                Player3Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Picture.b(1.0f,1.0f);        
                Player3Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player3Name = win.Bm().A("Pl3Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name3",
                            240,
                            300,
                            160,
                            35);
            
            if(Player3Name != null)
            {
                Player3Name.a("Main");
                Player3Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Name.b(1.0f,1.0f);        
                Player3Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
             

            //------------------------------

            Player4Label = win.Bm().A("Pl4Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 4",
                            420,
                            95,
                            160,
                            30);
                                             
            if(Player4Label != null)
            {
                Player4Label.a("Main");
                Player4Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Label.b(1.0f,1.0f);        
                Player4Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player4Picture = win.Bm().A("Pl4Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            420,
                            135,
                            160,
                            155);

            if(Player4Picture != null)
            {
                Player4Picture.a("Main");
                Player4Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Picture.b(1.0f,1.0f);        
                Player4Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player4Name = win.Bm().A("Pl4Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name4",
                            420,
                            300,
                            160,                            
                            35);
            
            if(Player4Name != null)
            {
                Player4Name.a("Main");
                Player4Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Name.b(1.0f,1.0f);        
                Player4Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
   
            //------------------------------                                                             
            
            if(!errored)
            {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;                                                            
        }             

//===============================================================================

        public App.Widgets.Window CreateTabletPortraitWindow(App.Widgets.WindowWorkspace cj)
        {
            MainWindow = null;

            App.Widgets.Window.WindowOptions ms = 
            new App.Widgets.Window.WindowOptions()
            {
                BWn = App.Widgets.Window.WindowAnchor2.Standard,

                // Location
                BWO = 0,
                BWo = 35,
                BWP = 640,
                BWp = 480,

                BWR = true,                                
                BWq = true,
                BWr = true,
                BWQ = App.Widgets.Window.WindowAnchor.BWG,                
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",
                BWt = "Main",
                
                // Present
                BWS = "Computer Players",                                              
                BWV = "Back",
                BWW = "Change",
                BWX = null,
                BWx = null,
                BWY = null,
            };
                
            //-------------------------------------------

            cj.SetLayout(global::Utilities.DisplayProfile.Layout.TabletPortrait);
            
            // The tablet-portrait options use BWo 35 and BWp 480. The tablet-landscape window
            // keeps BWp at 480 and changes only BWo, to 40.
            MainWindow = cj.AddWindow("MainWin", ms);
            if(MainWindow == null)
            {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }    
            
            MainWindow.A(0.0f, 0.0f, 0.0f, 0.8f);                    
            MainWindow.A(1.0f,1.0f);    
            MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0.0f,0.0f);

            //-------------------------------------------        
            // Add our stuff to the window

            if(!(BuildTabletPortraitWidgets(MainWindow)))
            {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }

            //-------------------------------------------        
            
            if(Profile.ScreenMetrics.IsDesktop)
            {
                MainWindow.A(true, false);
            }
       
            //-------------------------------------------

            MainWindow.A(this);                
            return MainWindow;
        }
        
//===============================================================================

        public bool BuildTabletPortraitWidgets(App.Widgets.Window win)
        { 
            FrameBackground = null;
            
            PlayersLabel = null;
            PlayerCountText = null;

            Player2Label = null;
            Player2Picture = null;
            Player2Name = null;

            Player3Label = null;
            Player3Picture = null;
            Player3Name = null;

            Player4Label = null;
            Player4Picture = null;
            Player4Name = null;       

            if(win == null)
            {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }        
            
            bool errored = true;
                    
            //------------------------------
            
            FrameBackground = win.Bm().C("GpFrame",
                            "StdWinBack","",
                            30,
                            10,
                            580,
                            190);                                            
                            
            // The tablet-portrait frame ends at 30 + 580 = 610, a midpoint of (30 + 610) / 2 =
            // 320. Its 580 is the largest third argument of any frame.
            if(FrameBackground != null)
            {
                FrameBackground.a("Main");
                FrameBackground.B(0.0f,0.0f,0.0f,0.8f);    
                FrameBackground.b(1.0f,1.0f);        
                
                FrameBackground.A(global::Utilities.TextRenderer.HorizontalAlign.None);                                      
            }
            else
            {
                errored = false;
            }
            
            //------------------------------
            
            PlayersLabel = win.Bm().A("NumPlayersText",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Number of Players:",
                            137.5f,
                            20,
                            195,
                            30);
                                             
            // The same centring pattern as phone landscape applies. 137.5 + 195 = 332.5, where the
            // count starts, and 332.5 + 170 = 502.5, so (137.5 + 502.5) / 2 = 320.
            if(PlayersLabel != null)
            {
                PlayersLabel.E(true);
                PlayersLabel.a("Main");
                PlayersLabel.B(0.0f,0.0f,0.0f,0.8f);    
                PlayersLabel.b(1.0f,1.0f);        
                PlayersLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                                          
            //------------------------------
            
            PlayerCountText = win.Bm().A("NumPlayers",
                            App.Widgets.Button.ButtonKind.Star, 
                            "MWIN_TEXBUT_DEFAULT",                     
                            " ",
                            332.5f,
                            20,
                            170,
                            30);
                                             
            if(PlayerCountText != null)
            {
                PlayerCountText.E(true);
                PlayerCountText.a("Main");
                PlayerCountText.B(0.0f,0.0f,0.0f,0.8f);    
                PlayerCountText.b(1.0f,1.0f);        
                PlayerCountText.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }

            //------------------------------

            Player2Label = win.Bm().A("Pl2Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 2",
                            45,
                            55,
                            180,
                            25);
                                             
            // Columns start at 45, 230 and 415, a step of 185, each with a third argument of 180,
            // and span 45 to 595 around 320. Rows follow on with no leftover: 55 + 25 = 80 for the
            // picture and 80 + 85 = 165 for the name.
            if(Player2Label != null)
            {
                Player2Label.a("Main");
                Player2Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Label.b(1.0f,1.0f);                        
                Player2Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
                                           
            //------------------------------

            Player2Picture = win.Bm().A("Pl2Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            45,
                            80,
                            180,
                            85);
                                             
            if(Player2Picture != null)
            {
                Player2Picture.a("Main");
                Player2Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Picture.b(1.0f,1.0f);        
                Player2Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player2Name = win.Bm().A("Pl2Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name2",
                            45,
                            165,
                            180,
                            25);

            if(Player2Name != null)
            {
                Player2Name.a("Main");
                Player2Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Name.b(1.0f,1.0f);        
                Player2Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            

            //------------------------------

            Player3Label = win.Bm().A("Pl3Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 3",
                            230,
                            55,
                            180,
                            25);
                                             
            if(Player3Label != null)
            {
                Player3Label.a("Main");
                Player3Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Label.b(1.0f,1.0f);        
                Player3Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player3Picture = win.Bm().A("Pl3Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            230,
                            80,
                            180,
                            85);

            if(Player3Picture != null)
            {
                Player3Picture.a("Main");
                Player3Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Picture.b(1.0f,1.0f);        
                Player3Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player3Name = win.Bm().A("Pl3Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name3",
                            230,
                            165,
                            180,
                            25);
            
            if(Player3Name != null)
            {
                Player3Name.a("Main");
                Player3Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Name.b(1.0f,1.0f);        
                Player3Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
             

            //------------------------------

            Player4Label = win.Bm().A("Pl4Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 4",
                            415,
                            55,
                            180,
                            25);
                                             
            if(Player4Label != null)
            {
                Player4Label.a("Main");
                Player4Label.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Label.b(1.0f,1.0f);        
                Player4Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player4Picture = win.Bm().A("Pl4Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            415,
                            80,
                            180,
                            85);

            if(Player4Picture != null)
            {
                Player4Picture.a("Main");
                Player4Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Picture.b(1.0f,1.0f);        
                Player4Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player4Name = win.Bm().A("Pl4Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name4",
                            415,
                            165,
                            180,
                            25);
            
            if(Player4Name != null)
            {
                Player4Name.a("Main");
                Player4Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Name.b(1.0f,1.0f);        
                Player4Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
   
            //------------------------------                                                             
            
            if(!errored)
            {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;                                                            
        } 

//===============================================================================

        public App.Widgets.Window CreateTabletLandscapeWindow(App.Widgets.WindowWorkspace cj)
        {
            MainWindow = null;

            App.Widgets.Window.WindowOptions ms = 
            new App.Widgets.Window.WindowOptions()
            {
                BWn = App.Widgets.Window.WindowAnchor2.Standard,

                // Location
                BWO = 0,
                BWo = 40,
                BWP = 640,
                BWp = 480,

                BWR = true,                                                
                BWq = true,
                BWr = true,
                BWQ = App.Widgets.Window.WindowAnchor.BWG,                
                BWs = "MWIN_TEXBUT_DEFAULT",
                BWv = "MWIN_TEXBUT_DEFAULT",
                BWw = "MWIN_TEXBUT_DEFAULT",
                BWT = "MWIN_TEXBUT_NONE",
                BWt = "Main",
                
                // Present
                BWS = "Computer Players",                                              
                BWV = "Back",
                BWW = "Change",
                BWX = null,
                BWx = null,
                BWY = null,
            };
                
            //-------------------------------------------

            cj.SetLayout(global::Utilities.DisplayProfile.Layout.TabletLandscape);
            
            // Differs from CreateTabletPortraitWindow only in BWo (40 instead of 35), the layout
            // set on cj and the Build method it calls.
            MainWindow = cj.AddWindow("MainWin", ms);
            if(MainWindow == null)
            {
                global::Utilities.Log2.LogStep("Could not add window");
                return null;
            }    
            
            MainWindow.A(0.0f, 0.0f, 0.0f, 0.8f);                    
            MainWindow.A(1.0f,1.0f);    
            MainWindow.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            MainWindow.B(0.0f,0.0f);

            //-------------------------------------------        
            // Add our stuff to the window

            if(!(BuildTabletLandscapeWidgets(MainWindow)))
            {
                global::Utilities.Log2.LogStep("Could not add buttons to window");
            }

            //-------------------------------------------        
            
            if(Profile.ScreenMetrics.IsDesktop)
            {
                MainWindow.A(true, false);
            }
       
            //-------------------------------------------

            MainWindow.A(this);                
            return MainWindow;
        }
        
//===============================================================================

        public bool BuildTabletLandscapeWidgets(App.Widgets.Window win)
        { 
            FrameBackground = null;
            
            PlayersLabel = null;
            PlayerCountText = null;

            Player2Label = null;
            Player2Picture = null;
            Player2Name = null;

            Player3Label = null;
            Player3Picture = null;
            Player3Name = null;

            Player4Label = null;
            Player4Picture = null;
            Player4Name = null;       

            if(win == null)
            {
                global::Utilities.Log2.LogStep("No window");
                return false;
            }        
            
            bool errored = true;
                    
            //------------------------------
            
            FrameBackground = win.Bm().C("GpFrame",
                            "StdWinBack","",
                            70,
                            10,
                            480,
                            205);                            

            // The frame starts at 70 and its third argument is 480, so it ends at 550, a midpoint
            // of 310 rather than the 320 of the desktop and tablet-portrait frames.
            if(FrameBackground != null)
            {
                FrameBackground.a("Main");
                FrameBackground.B(0.0f,0.0f,0.0f,0.8f);    
                FrameBackground.b(1.0f,1.0f);        
                
                FrameBackground.A(global::Utilities.TextRenderer.HorizontalAlign.None);                                      
            }
            else
            {
                errored = false;
            }
            
            //------------------------------
            
            PlayersLabel = win.Bm().A("NumPlayersText",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Number of Players:",
                            162.5f,
                            20,
                            185,
                            35);
            
            // 162.5 + 185 = 347.5, the count's first argument, and 347.5 + 130 = 477.5, so (162.5
            // + 477.5) / 2 = 320. The fourth argument, 35, lies between the desktop's 25 and phone
            // portrait's 45.
            if(PlayersLabel != null)
            {
                PlayersLabel.E(true);
                PlayersLabel.a("Main");
                PlayersLabel.B(0.0f,0.0f,0.0f,0.8f);    
                PlayersLabel.b(1.0f,1.0f);        
                PlayersLabel.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }
                                                          
            //------------------------------
            
            PlayerCountText = win.Bm().A("NumPlayers",
                            App.Widgets.Button.ButtonKind.Star, 
                            "MWIN_TEXBUT_DEFAULT",                     
                            " ",
                            347.5f,
                            20,
                            130,
                            35);
                                             
            if(PlayerCountText != null)
            {
                PlayerCountText.E(true);
                PlayerCountText.a("Main");
                PlayerCountText.B(0.0f,0.0f,0.0f,0.8f);    
                PlayerCountText.b(1.0f,1.0f);        
                PlayerCountText.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }

            //------------------------------

            Player2Label = win.Bm().A("Pl2Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 2",
                            85,
                            60,
                            140,
                            25);
                                             
            // Columns start at 85, 240 and 395, a step of 155, each with a third argument of 140,
            // and span 85 to 535. Down the column, 60 + 25 = 85 for the picture and 85 + 90 = 175,
            // so the name at 180 sits 5 beyond that.
            if(Player2Label != null)
            {
                Player2Label.a("Main");
                // Only the tablet-landscape player labels use 0.74 and 0.9 in these two calls;
                // every other widget in all layouts uses 0.8 and 1.0.
                Player2Label.B(0.0f,0.0f,0.0f,0.74f);    
                Player2Label.b(0.9f,0.9f);                        
                Player2Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
                // This four-argument b call comes after the alignment call, on each of the three
                // player labels here and on no widget in any other layout.
                Player2Label.b(1.0f,1.0f,1.0f,0.9f);                                        
            }
            else
            {
                errored = false;
            }            
                                           
            //------------------------------

            Player2Picture = win.Bm().A("Pl2Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            85,
                            85,
                            140,
                            90);
                                             
            if(Player2Picture != null)
            {
                Player2Picture.a("Main");
                Player2Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Picture.b(1.0f,1.0f);        
                Player2Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player2Name = win.Bm().A("Pl2Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name2",
                            85,
                            180,
                            140,
                            25);
                                        
            if(Player2Name != null)
            {
                Player2Name.a("Main");
                Player2Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player2Name.b(1.0f,1.0f);        
                Player2Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            

            //------------------------------

            Player3Label = win.Bm().A("Pl3Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 3",
                            240,
                            60,
                            140,
                            25);
                                             
            if(Player3Label != null)
            {
                Player3Label.a("Main");
                Player3Label.B(0.0f,0.0f,0.0f,0.74f);                    
                Player3Label.b(0.9f,0.9f);                        
                Player3Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
                Player3Label.b(1.0f,1.0f,1.0f,0.9f);                                        
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player3Picture = win.Bm().A("Pl3Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            240,
                            85,
                            140,
                            90);
                                             
            if(Player3Picture != null)
            {
                Player3Picture.a("Main");
                Player3Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Picture.b(1.0f,1.0f);        
                Player3Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player3Name = win.Bm().A("Pl3Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name3",
                            240,
                            180,
                            140,
                            25);
                                        
            if(Player3Name != null)
            {
                Player3Name.a("Main");
                Player3Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player3Name.b(1.0f,1.0f);        
                Player3Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
             

            //------------------------------

            Player4Label = win.Bm().A("Pl4Text",
                            App.Widgets.Button.ButtonKind.Space, 
                            "MWIN_TEXBUT_NONE",                     
                            "Player 4",
                            395,
                            60,
                            140,
                            25);
                                             
            if(Player4Label != null)
            {
                Player4Label.a("Main");
                Player4Label.B(0.0f,0.0f,0.0f,0.74f);                                        
                Player4Label.b(0.9f,0.9f);                        
                Player4Label.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
                Player4Label.b(1.0f,1.0f,1.0f,0.9f);                                        
            }
            else
            {
                errored = false;
            }
                                          

            //------------------------------

            Player4Picture = win.Bm().A("Pl4Pic",
                            App.Widgets.Button.ButtonKind.Word, 
                            "StdButtonBack2",                     
                            " ",
                            395,
                            85,
                            140,
                            90);
                                             
            if(Player4Picture != null)
            {
                Player4Picture.a("Main");
                Player4Picture.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Picture.b(1.0f,1.0f);        
                Player4Picture.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }                                      
                                     
            //------------------------------

            Player4Name = win.Bm().A("Pl4Name",
                            App.Widgets.Button.ButtonKind.Space,
                            "Back4",
                            "Name4",
                            395,
                            180,
                            140,
                            25);
                                        
            if(Player4Name != null)
            {
                Player4Name.a("Main");
                Player4Name.B(0.0f,0.0f,0.0f,0.8f);    
                Player4Name.b(1.0f,1.0f);        
                Player4Name.A(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                errored = false;
            }            
   
            //------------------------------                                                             
            
            if(!errored)
            {
                global::Utilities.Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;                                                            
        }  

//===============================================================================
        public override void OnLoad()
        {
            //--------------------------------------

            PlayersGroup = null;
            // Together with PlayersGroup above, this clears MainWindow and the twelve widget
            // fields, fourteen references in all, and leaves Profile alone, which is why the
            // constructors reset Profile themselves. Only the references are dropped; the widgets
            // they pointed to are not touched here.
            MainWindow = null;
            FrameBackground = null;
            PlayersLabel = null;
            PlayerCountText = null;
            Player2Label = null;
            Player2Picture = null;
            Player2Name = null;
            Player3Label = null;
            Player3Picture = null;
            Player3Name = null;
            Player4Label = null;
            Player4Picture = null;
            Player4Name = null;
        }
    }   
}
