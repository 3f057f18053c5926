/*
 * Builds a lights settings page: a workspace collection named "Lights" holding one window that
 * carries two background panels, label and value buttons, sliders and a colour picker. The
 * constructors clear all references through OnLoad, bind to a screen host when one is given and
 * take the display profile from the host's window. OnHostReady passes the window manager's N()
 * desktop to GetOrCreateLights, which adds the collection, sets its layout and calls
 * CreateMainWindow, which in turn calls CreateControls. The control fields are public and reset to
 * null before each build, so a control that fails to be created stays null. Input, redraw and data
 * handlers do nothing, and OnCommand returns false.
 */
namespace App.Boards
{
    using Utilities;
    using App.Core;
    using App.Widgets;
    using App.Menus;

    // Page for the MWIN window 'Lights' displaying controls for the light settings
    public class LightsPanel : Control
    {
        // Display profile in use
        public DisplayProfile Gui;


        // ***********************************
        // BUTTONS
        // ***********************************
        
        // Collection holding the window
        public WindowWorkspace LightsGroup;

        /// <summary>
        /// Set by CreateMainWindow, and left null until it runs or when AddWindow fails.
        /// </summary>
        public Window MainWindow;
        
        // Section 1
        public Button RenderBackground;
        /// <summary>
        /// Background is placed at x 20 and RenderBackground at x 330, both 290 wide and 270 high,
        /// so the two panels stand 20 apart (20 + 290 = 310, then 330).
        /// </summary>
        public Button Background;

        // Section 2
        public Button SystemLabel;
        /// <summary>
        /// Each value button sits 17 below its label; for example the System label is at y 108 and
        /// its value at y 125.
        /// </summary>
        public Button SystemValue;
        public Button AmbientLevelLabel;
        /// <summary>
        /// Slider fields are created by the Bm().A overload that takes no ButtonKind.
        /// </summary>
        public SliderControl AmbientLevelValue;

        // Section 3
        public Button ColourSetLabel;
        public Button ColourSetValue;
        /// <summary>
        /// Created by Bm().b and 53 high, the tallest control in the left column.
        /// </summary>
        public ColourPicker CustomColour;

        // Section 4
        public Button IntensityLabel;
        /// <summary>
        /// Section 4 labels are 65 wide at x 30 and right aligned, ending at 95, so their text sits
        /// 5 left of the 200-wide sliders that start at x 100.
        /// </summary>
        public SliderControl IntensityValue;
        public Button YPosLabel;
        public SliderControl YPosValue;
        public Button HeightLabel;
        public SliderControl HeightValue;
        
        // Constructor. Sets
        //      e:      MWIN instance
        //      f:      Screen host
        public LightsPanel(WindowManager e, ScreenHost f)
            : base(e, f)
        {
            // Cleared first so the page has no profile unless a bound window supplies one below.
            Gui = null;

            // Resets the collection, window and every control reference before any binding.
            this.OnLoad();

            // BindContext calls e.GetWindow(), so it is only reached with a non-null host.
            if (f != null)
            {
                this.BindContext(f);
            }

            // window is inherited; after BindContext it holds the host's window, otherwise it
            // holds whatever the base constructor left.
            if (window != null)
            {
                // Repeats the profile read from BindContext, and also covers a window that was set
                // without a host binding.
                Gui = window.Profile;
            }
        }

        // Constructor. Sets
        //      e:      Screen host 
        public LightsPanel(ScreenHost e) : base(e)
        {
            // Same sequence as the two-argument constructor, but only the host is passed to the
            // base.
            Gui = null;

            this.OnLoad();

            if (e != null)
            {
                this.BindContext(e);
            }

            if (window != null)
            {
                Gui = window.Profile;
            }
        }

        // Sets
        //      e:      Screen host
        public void BindContext(ScreenHost e)
        {
            // Checks that the host and its window exist; the lines below dereference both.
            Log2.LogCondition(e != null && e.GetWindow() != null, "");

            // The base binding runs before the window and profile are read from the host.
            base.BindContext(e);
            
            window = e.GetWindow();

            // The profile from here decides later whether CreateMainWindow enables editing.
            Gui = window.Profile;
        }

        // Bind to the screen host and open the page on the given screen
        //      e:      Screen host
        //      f:      Screen to open
        public bool OpenWindow(ScreenHost e, ScreenId f)
        {
            // Checks the host that the next two lines dereference.
            Log2.LogCondition(e != null, "");
            // Binding first means window and Gui are set before the host opens this page.
            this.BindContext(e);
            // Returns the host's own result for opening the page on screen f.
            return e.A(f, this);
        }


        //***********************************
        // INTERFACE Control
        //***********************************

        // Receive data for the page; nothing to do
        public override void OnData(object e)
        {
        }

        // Nothing to redraw
        public override void OnRedraw()
        {
        }

        // Handle an input event; nothing to do
        public override void OnEvent(InputEvent e)
        {
        }

        // Handle a command from a button; none are handled
        public override bool OnCommand(Button e, Button.ButtonSnapshot f)
        {
            // false reports that the page did not handle the command.
            return false;
        }

        // Open and initialise page.
        // Sets:
        //      e:      MWIN instance
        // Returns
        //      true on success
        public override bool OnHostReady(WindowManager e)
        {
            // Without a window manager the page cannot be created, so the caller gets false.
            if (e == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }

            // Create page on default desktop
            if (this.GetOrCreateLights(e, e.N()) == null)
            {
                // A null collection means no desktop, no collection or an earlier failure, all
                // already logged.
                return false;
            }
            
            return true;
        }

        // Create and initialise page.
        // Sets:
        //      rendDevice:     MWIN instance
        //      desktopI:       Collection manager instance or null for default
        // Returns
        //      the collection on success otherwise null
        public WindowWorkspace GetOrCreateLights(WindowManager rendDevice, PopupCollectionManager desktopI)
        {
            // Cleared so that any early return leaves no collection recorded.
            LightsGroup = null;

            if (rendDevice == null)
            {
                // No window manager means no desktop can be found, so null is returned.
                Log2.LogStep("No mwin");
                return null;
            }

            // Desktop to add collection to
            PopupCollectionManager aDesktop;

            // A supplied desktop takes precedence; otherwise the manager's N() desktop is used.
            if (desktopI != null)
            {
                aDesktop = desktopI;
            }
            else
            {
                aDesktop = rendDevice.N();
                if (aDesktop == null)
                {
                    // Reached when desktopI was null and N() also gives null; OnHostReady hits
                    // this when N() is null.
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }

            // Collection for placement of windows
            WindowWorkspace aContainer = aDesktop.AddCollection("Lights");
            // AddCollection can return null, in which case nothing else is built.
            if (aContainer != null)
            {
                bool retFlag = false;

                // The collection first takes the manager's layout; CreateMainWindow later sets it
                // to Desktop regardless.
                aContainer.SetLayout(rendDevice.b()); 

                // For the Desktop layout the first branch builds the window; for any other layout
                // retFlag is still false and the second branch builds it, so CreateMainWindow runs
                // once either way.
                if (rendDevice.b() == DisplayProfile.Layout.Desktop)
                {
                    this.CreateMainWindow(aContainer);
                    retFlag = true;
                }
                
                if (retFlag == false)
                {
                    // CreateMainWindow's result is not checked here, so the collection is still
                    // returned when the window could not be added.
                    this.CreateMainWindow(aContainer);
                    retFlag = true;
                }
                
            }
            else
            {
                Log2.LogStep("Could not create collection 'Lights'");
                return null;
            }

            // Recorded only once the collection exists.
            LightsGroup = aContainer;

            return aContainer;
        }

        // Set the menu arrangement structure
        // Sets:
        //      e:      Layout to arrange
        //      f:      Window to receive the controls
        // Returns True if worked otherwise false
        public bool ApplyLayout(DisplayProfile.Layout e, Window f)
        {
            if (f == null)
            {
                // With no window there is nothing to put controls into, so false is returned.
                Log2.LogNoteF(null);
                return false;
            }
            
            bool retFlag = false;
                        
            // Both branches call CreateControls once for every layout value: the first for
            // Desktop, the second for any other.
            if (e == DisplayProfile.Layout.Desktop)
            {
                // For desktop wide screen etc
                this.CreateControls(f);
                retFlag = true;
            }

            if (retFlag == false)
            {
                // Just use desktop layout for all circumstances
                this.CreateControls(f);
                retFlag = true;
            }
            
            // retFlag records that a branch ran, not the result of CreateControls.
            return retFlag;
        }

        // Create window for the desktop.
        // Sets:
        //      e:      Container for window
        // Returns:     Window instance or null on error
        public Window CreateMainWindow(WindowWorkspace e)
        {
            // Cleared so that a failed AddWindow leaves the field null as well as the return
            // value.
            MainWindow = null;

            Window.WindowOptions aInit = new Window.WindowOptions();

            aInit.BWn = Window.WindowAnchor2.Standard;
            aInit.BWO = 0f; 
            aInit.BWo = 0f;        
            // The controls from CreateControls reach x 620 (330 + 290) and y 375 (105 + 270),
            // inside the 640 by 480 values set here.
            aInit.BWP = 640f;      
            aInit.BWp = 480f;
            aInit.BWQ = Window.WindowAnchor.BWG;
            aInit.BWq = false;
            aInit.BWR = false;
            aInit.BWr = false;
            // The same "MWIN_TEXBUT_NONE" name is given to the label buttons in CreateControls.
            aInit.BWs = "MWIN_TEXBUT_NONE";
            aInit.BWv = null;
            aInit.BWw = null;
            aInit.BWT = "MWIN_TEXBUT_NONE";
            aInit.BWt = "MWIN_FONT_DEFAULT";
            aInit.BWS = null;
            aInit.BWV = null;
            aInit.BWW = null;
            aInit.BWX = null;
            aInit.BWx = null;
            aInit.BWY = null;

            //Ensure we arrange buttons for full screen
            e.SetLayout(DisplayProfile.Layout.Desktop);

            // Window container
            MainWindow = e.AddWindow("MainWin", in aInit);
            // If the window could not be added, no styling or controls are applied and null is
            // returned.
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            // Style window as required
            MainWindow.A(1f, 1f, 1f, 1f);
            MainWindow.A(1f, 1f);
            MainWindow.A(TextRenderer.HorizontalAlign.None);
            MainWindow.B(0f, 0f);

            // Create controls in window
            if (!this.CreateControls(MainWindow))
            {
                // The failure is only logged; the window is still styled, registered and returned,
                // and the controls that failed stay null.
                Log2.LogStep("Could not add buttons to window");
            }
            
            // Enable editing when the display profile asks for it
            if (Gui != null && Gui.ScreenMetrics.IsDesktop == true)
            {
                // Runs only when a profile is bound and reports a desktop; an unbound page has Gui
                // null and skips this.
                MainWindow.A(true, true);
            }
            
            // Register with window
            MainWindow.A(this);

            // The returned window is also kept in MainWindow.
            return MainWindow;
        }

        // Create controls for the window
        // Sets:
        //      e:      window to receive controls
        // Returns:
        //      true on success otherwise false
        public bool CreateControls(Window e)
        {
            // Every field is reset so that a partial failure leaves nulls rather than controls
            // from an earlier window.
            RenderBackground = null;
            Background = null;
            SystemLabel = null;
            SystemValue = null;
            AmbientLevelLabel = null;
            AmbientLevelValue = null;
            ColourSetLabel = null;
            ColourSetValue = null;
            CustomColour = null;
            IntensityLabel = null;
            IntensityValue = null;
            YPosLabel = null;
            YPosValue = null;
            HeightLabel = null;
            HeightValue = null;
            
            if (e == null)
            {
                // Returns with every control field null.
                Log2.LogStep("No window");
                return false;
            }

            // Stays true only if every control is created; a failure clears it, but the remaining
            // controls are still attempted.
            bool retFlag = true;

            // Back 3 - Background for Options - Lights
            RenderBackground = e.Bm().A("RenderBg", Button.ButtonKind.Space, "Back3", "", 330f, 105f, 290f, 270f);
            // Creation can return null; the styling calls are applied only to a control that
            // exists.
            if (RenderBackground != null)
            {
                RenderBackground.a("Main");
                RenderBackground.B(1f, 1f, 1f, 0.8f);
                RenderBackground.b(1f, 1f);
                RenderBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }

            // Back 1- Background for Options - Lights
            Background = e.Bm().A("Bg", Button.ButtonKind.Space, "Back1", "", 20f, 105f, 290f, 270f);
            if (Background != null)
            {
                Background.a("Main");
                Background.B(1f, 1f, 1f, 0.8f);
                Background.b(1f, 1f);
                Background.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }

            // System... - Selection of different light types 
            SystemLabel = e.Bm().A("SystemText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Light System", 55f, 108f, 219f, 16f);
            // Labels are 219 wide at x 55 and values 270 wide at x 30, so their centres match: 55
            // + 109.5 = 164.5 and 30 + 135 = 165.
            if (SystemLabel != null)
            {
                SystemLabel.a("Main");
                SystemLabel.B(1f, 1f, 1f, 0.8f);
                SystemLabel.b(1f, 1f);
                SystemLabel.A(TextRenderer.HorizontalAlign.Centre);
                // Ident for localised string
                SystemLabel.C("Lights_SystemText");
            }
            else
            {
                retFlag = false;
            }
            
            // Star kind with a single space caption, unlike the label buttons, which use the Space
            // kind and carry fixed text.
            SystemValue = e.Bm().A("System", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 30f, 125f, 270f, 21f);
            
            if (SystemValue != null)
            {
                SystemValue.a("Main");
                SystemValue.B(1f, 1f, 1f, 0.8f);
                SystemValue.b(1f, 1f);
                SystemValue.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }
            
            // Light level....                    
            AmbientLevelLabel = e.Bm().A("AmbientLevelText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Ambient Light Level", 55f, 148f, 219f, 16f);
            
            if (AmbientLevelLabel != null)
            {
                AmbientLevelLabel.a("Main");
                AmbientLevelLabel.B(1f, 1f, 1f, 0.8f);
                AmbientLevelLabel.b(1f, 1f);
                AmbientLevelLabel.A(TextRenderer.HorizontalAlign.Centre);
                AmbientLevelLabel.C("Lights_AmbientLevelText");
            }
            else
            {
                retFlag = false;
            }

            // Light level value
            AmbientLevelValue = e.Bm().A("AmbientLevel", "MWIN_TEXBUT_DEFAULT", " ", 30f, 165f, 270f, 21f);

            // The slider gets the same styling as the buttons; its alignment call is reached
            // through a Button cast.
            if (AmbientLevelValue != null)                                                
            {
                AmbientLevelValue.a("Main");
                AmbientLevelValue.B(1f, 1f, 1f, 0.8f);
                AmbientLevelValue.b(1f, 1f);
                ((Button)AmbientLevelValue).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }
            
            // Light colours...
            ColourSetLabel = e.Bm().A("ColourSetText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Light Colour", 55f, 190f, 219f, 16f);
            // Rows step down the left column: labels at y 108, 148 and 190, values at y 125, 165
            // and 207.
            if (ColourSetLabel != null)
            {
                ColourSetLabel.a("Main");
                ColourSetLabel.B(1f, 1f, 1f, 0.8f);
                ColourSetLabel.b(1f, 1f);
                ColourSetLabel.A(TextRenderer.HorizontalAlign.Centre);
                ColourSetLabel.C("Lights_ColourSetText");
            }
            else
            {
                retFlag = false;
            }

            // Colours
            ColourSetValue = e.Bm().A("ColourSet", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 30f, 207f, 270f, 21f);
            // Same styling and Star kind as SystemValue.
            if (ColourSetValue != null)
            {
                ColourSetValue.a("Main");
                ColourSetValue.B(1f, 1f, 1f, 0.8f);
                ColourSetValue.b(1f, 1f);
                ColourSetValue.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }

            // Light - Custom colour
            CustomColour = e.Bm().b("CustomColour", "MWIN_TEXBUT_NONE", " ", 30f, 230.37f, 270f, 53f);
            // The picker spans y 230.37 to 283.37, which leaves room above the Intensity row at y
            // 295.
            if (CustomColour != null)
            {
                CustomColour.a("Main");
                CustomColour.B(1f, 1f, 1f, 0.8f);
                CustomColour.b(1f, 1f);
                ((Button)CustomColour).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }

            // Intensity
            IntensityLabel = e.Bm().A("IntensityText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Intensity", 30f, 295f, 65f, 21f);
            // From Intensity on, labels and sliders share one row instead of stacking, with rows
            // 25 apart at y 295, 320 and 345.
            if (IntensityLabel != null)
            {
                IntensityLabel.a("Main");
                IntensityLabel.B(1f, 1f, 1f, 0.8f);
                IntensityLabel.b(1f, 1f);
                IntensityLabel.A(TextRenderer.HorizontalAlign.Right);
                IntensityLabel.C("Lights_Intensity");
            }
            else
            {
                retFlag = false;
            }
            
            IntensityValue = e.Bm().A("Intensity", "MWIN_TEXBUT_DEFAULT", " ", 100f, 295f, 200f, 21f);
            // Slider placed to the right of its label, at x 100 and 200 wide, ending at 300 like
            // the value buttons above (30 + 270).
            if (IntensityValue != null)
            {
                IntensityValue.a("Main");
                IntensityValue.B(1f, 1f, 1f, 0.8f);
                IntensityValue.b(1f, 1f);
                ((Button)IntensityValue).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }

            // Y Position
            YPosLabel = e.Bm().A("YPosText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Position", 30f, 320f, 65f, 21f);
            if (YPosLabel != null)
            {
                YPosLabel.a("Main");
                YPosLabel.B(1f, 1f, 1f, 0.8f);
                YPosLabel.b(1f, 1f);
                YPosLabel.A(TextRenderer.HorizontalAlign.Right);
                // The ident differs in form from the control name YPosText.
                YPosLabel.C("Lights_PosSetText");
            }
            else
            {
                retFlag = false;
            }


            // The slider shares the Position row at y 320.
            YPosValue = e.Bm().A("YPos", "MWIN_TEXBUT_DEFAULT", " ", 100f, 320f, 200f, 21f);
            if (YPosValue != null)
            {
                YPosValue.a("Main");
                YPosValue.B(1f, 1f, 1f, 0.8f);
                YPosValue.b(1f, 1f);
                ((Button)YPosValue).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }
            
            // Y Height
            HeightLabel = e.Bm().A("HeightText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Height", 30f, 345f, 65f, 21f);
            if (HeightLabel != null)
            {
                HeightLabel.a("Main");
                HeightLabel.B(1f, 1f, 1f, 0.8f);
                HeightLabel.b(1f, 1f);
                HeightLabel.A(TextRenderer.HorizontalAlign.Right);
                HeightLabel.C("Lights_HeightText");
            }
            else
            {
                retFlag = false;
            }


            // The last row ends at y 366 (345 + 21), inside the backgrounds that end at 375.
            HeightValue = e.Bm().A("Height", "MWIN_TEXBUT_DEFAULT", " ", 100f, 345f, 200f, 21f);
            if (HeightValue != null)
            {
                HeightValue.a("Main");
                HeightValue.B(1f, 1f, 1f, 0.8f);
                HeightValue.b(1f, 1f);
                ((Button)HeightValue).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                retFlag = false;
            }

            // One log entry covers any number of failed controls.
            if (retFlag == false)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            // Return success
            return true;
        }

        // Clear references to the collection, window and controls
        public override void OnLoad()
        {
            // Unlike CreateControls, this also clears the collection and window, leaving the page
            // fully unbuilt; both constructors call it first.
            LightsGroup = null;
            MainWindow = null;
            RenderBackground = null;
            Background = null;
            SystemLabel = null;
            SystemValue = null;
            AmbientLevelLabel = null;
            AmbientLevelValue = null;
            ColourSetLabel = null;
            ColourSetValue = null;
            CustomColour = null;
            IntensityLabel = null;
            IntensityValue = null;
            YPosLabel = null;
            YPosValue = null;
            HeightLabel = null;
            HeightValue = null;
        }
    }
}
