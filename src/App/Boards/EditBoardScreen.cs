/*
 * Builds and shows an editing screen as a control. Once bound to a host, it takes that host's
 * window and display profile and creates a workspace named SetsEdit on a desktop. It adds a single
 * 640 by 480 window called MainWin to that workspace and fills it with labelled rows, two colour
 * pickers, four sliders, several buttons and two background panels. Building runs OnHostReady,
 * then BuildSetsCollection, CreateWindow and CreateWidgets, each storing what it made in public
 * fields; Open only binds and asks the host to show the screen. OnLoad, run by both constructors,
 * and the start of CreateWidgets reset those fields to null, so they hold widgets only after a
 * build. Gui must be set by BindContext before CreateWindow runs, because the full-screen choice
 * is read from it; data, redraw and input callbacks do nothing, and OnCommand reports every
 * command as unhandled.
 */
using System;
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Boards
{
    /// <summary>
    /// Holds one public field per display element so other code can reach the widgets after a
    /// build; the window field read and written in the constructors and BindContext is not declared
    /// in this class and comes from the Control base.
    /// </summary>
    public class EditBoardScreen : Control
    {
        /** Display profile of the hosting window */
        public DisplayProfile Gui;

        // display components - only set to not null while loaded
        public WindowWorkspace SetsCollection;
        /** Main window */
        public Window MainWindow;
        /** Background for text box object name */
        public Button BackgroundPanel;
        /** 'Edit Part' heading text*/
        public Button WhichTextLabel;
        /** Object name text */
        public Button WhichButton;
        /** 'Save' button */
        public Button SaveButton;
        /** 'Type' 'title' text */
        public Button TypeTextLabel;
        /** 'Type' text body */
        public Button TypeField;
        /** 'Shape' 'title' text */
        public Button ShapeTextLabel;
        /** 'Shape' text body */
        public Button ShapeField;
        /** 'File' 'title' text */
        public Button FileTextLabel;
        /** 'File' text body */
        public Button FileNameField;
        /** Texture list */
        public Button TexturesButton;
        /** 'Lighting' 'title' text */
        public Button LitTextLabel;
        /** 'Lighting' text */
        public Button LitField;
        /** 'Gradient' 'title' text */
        public Button GradientTextLabel;
        /** 'Gradient' text */
        public Button GradientField;
        /** 'Browse' button */
        public Button BrowseButton;
        /** 'Colour1' 'title' text */
        public Button Colour1Label;
        /** 'Colour1' entry */
        public ColourPicker Colour1Picker;
        /** 'Colour2' 'title' text */
        public Button Colour2Label;
        /** 'Colour2' entry */
        public ColourPicker Colour2Picker;
        /** 'XTiling' 'title' text */
        public Button XTilingLabel;
        /** 'XTiling' interactive text */
        public Button XTilingField;
        /** 'YTiling' 'title' text */
        public Button YTilingLabel;
        /** 'YTiling' interactive text */
        public Button YTilingField;
        /** 'ExtraSize' 'title' text */
        public Button ExtraSizeLabel;
        /** 'ExtraSize' width entry */
        public SliderControl ExtraWidthField;
        /** 'ExtraSize' height entry */
        public SliderControl ExtraHeightField;
        /** 'ExtraSize' information button */
        public Button ExtraSizeInfoButton;
        /** Background for render parameters */
        public Button RenderBackground;
        /** 'PlayingAreaSize' 'title' text */
        public Button PlayingAreaSizeLabel;
        /** 'PlayingAreaSize' width entry */
        public SliderControl PlayingAreaWidthField;
        /** 'PlayingAreaSize' height entry */
        public SliderControl PlayingAreaHeightField;
        /** 'PlayingAreaSize' information button */
        public Button PlayingAreaSizeInfoButton;

        /** Constructor */
        public EditBoardScreen(WindowManager manager, ScreenHost host) : base(manager, host)
        {
            // OnLoad clears the widget, window and collection fields but not Gui, so the
            // constructor clears Gui itself before deciding below whether a profile is available.
            Gui = null;

            // clear fields of this object's interface components
            OnLoad();

            // bind to the host if provided

            if (host != null)
            {
                // BindContext assigns both window and Gui from the host, so when a host is given
                // the block below only reassigns Gui from that same window.
                BindContext(host);
            }

            // Without a host this is the only profile lookup, and it uses whatever window the base
            // constructor left, if any; with neither a host nor such a window Gui stays null.
            if (window != null)
            {
                Gui = window.Profile;
            }
        }

        /** Constructor */
        public EditBoardScreen(ScreenHost host) : base(host)
        {
            // Same sequence as the constructor that takes a WindowManager: clear Gui, clear the
            // display fields through OnLoad, bind when a host is given, then copy the profile of
            // whatever window is set.
            Gui = null;

            // clear fields of this object's interface components
            OnLoad();

            // bind to the host if provided

            if (host != null)
            {
                // BindContext reads host.GetWindow(); a host without a window leaves Gui null.
                BindContext(host);
            }

            if (window != null)
            {
                Gui = window.Profile;
            }
        }

        /** Store window data. */
        public void BindContext(ScreenHost host)
        {
            // Precondition is a non-null host. The check only logs, so the
            // host is still dereferenced below on bad input.
            Log2.LogCondition(host != null && host.GetWindow() != null, "");

            // The base class binds first and window is then set from the host directly, so
            // whatever the base step stored, window ends up as the host's current window and Gui
            // follows it.
            base.BindContext(host);
            window = host.GetWindow();
            // A null window gives a null Gui. CreateWindow reads Gui.Options, so a host that has a
            // window must have been bound before a window is built.
            Gui = window != null ? window.Profile : null;
        }

        /** Load window onto display */
        public bool Open(ScreenHost host, ScreenId screen)
        {
            // Open builds no widgets itself; it binds to the host and asks it to show this control
            // under the given ScreenId, returning the host's answer unchanged.
            Log2.LogCondition(host != null, "");

            // store this window in the provided window manager
            BindContext(host);

            // load window onto display
            return host.ShowScreen(screen, this);
        }

        /** Receives data for this interface; nothing to do.
            \return No value returned */
        public override void OnData(object data)
        {
        }

        /** Called when this interface should be redrawn; nothing to do.
            @return No value returned */
        public override void OnRedraw()
        {
        }

        /** Called with an input event for this interface; nothing to do.
            \param inputEvent	Event received
            \return        No value returned */
        public override void OnEvent(InputEvent inputEvent)
        {
        }

        /** Called when a button of this interface issues a command.
            \param button	Calling GUI visual component
            \param snapshot	State of the button
            \return        true if the command was handled
         */
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            // nothing done here
            return false;
        }

        /** Add visual components of this object to window manager so those components are displayed and respond to user
         *    input.
            @param manager Window manager on which this interface will be added
            @return true upon success */
        public override bool OnHostReady(WindowManager manager)
        {
            // Without a manager nothing is built and false is returned; no fields are cleared on
            // this path, so earlier widget references stay as they were.
            if (manager == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }

            // The default desktop is passed in explicitly. If it is null, BuildSetsCollection sees
            // a null desktop, asks the manager for the default again, logs when that is null too
            // and returns null, so this method returns false.
            PopupCollectionManager collections = manager.GetDefaultDesktop();
            // True means only that the SetsCollection workspace was created: a failed AddWindow in
            // CreateWindow or a failed widget in CreateWidgets is logged but does not change this
            // result.
            return BuildSetsCollection(manager, collections) != null;
        }

        /** Create the collection of this interface
            @param manager Window manager to add visual components of the interface to
            @param desktop Desktop on which the interface will be added, or null for the default one
            @return Created collection, or null upon failure
         */
        public WindowWorkspace BuildSetsCollection(WindowManager manager, PopupCollectionManager desktop)
        {
            // SetsCollection is cleared first and assigned only at the end, so every early return
            // leaves it null instead of pointing at an older workspace.
            SetsCollection = null;
            if (manager == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }

            PopupCollectionManager collections;
            // An explicit desktop wins; only a null one falls back to the manager's default, and a
            // missing default stops the method before any collection is added.
            if (desktop != null)
            {
                collections = desktop;
            }
            else
            {
                collections = manager.GetDefaultDesktop();
                if (collections == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }

            // The collection is added under the fixed name SetsEdit; a null result goes to the
            // else branch below and ends the method.
            WindowWorkspace workspace = collections.AddCollection("SetsEdit");
            if (workspace != null)
            {
                bool added = false;
                // The workspace first takes the manager's layout, but CreateWindow switches it to
                // Desktop before adding the window, so the layout in effect when AddWindow runs is
                // always Desktop.
                workspace.SetLayout(manager.GetLayout());

                // Exactly one CreateWindow call happens per build. Example: with layout Desktop
                // this branch runs CreateWindow and sets added to true, so the next branch is
                // skipped; any other layout skips this branch and takes the next one.
                if (manager.GetLayout() == DisplayProfile.Layout.Desktop)
                {
                    CreateWindow(workspace);
                    added = true;
                }

                // Reached for every layout other than Desktop, which receives the same
                // CreateWindow call; the returned window is not checked, so the workspace is still
                // kept and returned if it failed.
                if (!added)
                {
                    // desktop, main
                    CreateWindow(workspace);
                    added = true;
                }
            }
            else
            {
                // A failed AddCollection logs and returns null, and SetsCollection stays null from
                // the reset at the top.
                Log2.LogStep("Could not create collection \'SetsEdit\'");
                return null;
            }

            // all done
            SetsCollection = workspace;
            return workspace;
        }

        /** Add layout components to main window
            @param layout Layout currently in use
            @param win Window object on desktop
            @return true upon success
        */
        public bool ApplyLayout(DisplayProfile.Layout layout, Window win)
        {
            // A null window returns false here, before CreateWidgets would clear the widget
            // fields, so existing references survive this path.
            if (win == null)
            {
                Log2.LogNoteF(null);
                return false;
            }

            // Both branches run CreateWidgets once and its result is not kept, so any non-null win
            // returns true. Example: layout Desktop runs the first branch and sets added to true;
            // the second branch is skipped, and the method returns true even if some widgets
            // failed.
            bool added = false;
            if (layout == DisplayProfile.Layout.Desktop)
            {
                CreateWidgets(win);
                added = true;
            }

            if (!added)
            {
                CreateWidgets(win);
                added = true;
            }

            return added;
        }

        /** Add components of the main window
            @param workspace Collection to load components on
            @return Pointer to newly create window
        */
        public Window CreateWindow(WindowWorkspace workspace)
        {
            // Cleared first so a failed AddWindow leaves MainWindow null rather than a window from
            // an earlier build.
            MainWindow = null;

            // create window and add to collection
            Window.WindowOptions options = new Window.WindowOptions() {
                Mode = Window.WindowAnchor2.Standard,
                X = 0f,
                Y = 0f,
                Width = 640f,
                Height = 480f,
                Anchor = Window.WindowAnchor.TopLeft,
                BWq = false,
                BWR = false,
                BWr = false,
                BackgroundTexture = "MWIN_TEXBUT_NONE",
                BackgroundColour = null,
                BackgroundOverlay = null,
                TitleTexture = "MWIN_TEXBUT_NONE",
                Font = "MWIN_FONT_DEFAULT",
                Title = null,
                TitleColour = null,
                BWW = null,
                BorderColour = null,
                Icon = null,
                Tooltip = null
            };

            // place window on correct desktop provided for this window
            workspace.SetLayout(DisplayProfile.Layout.Desktop);
            // The options are passed by readonly reference. They place the window at 0,0, anchored
            // top-left and 640 by 480 in size, with the NONE texture for background and title, the
            // default font, and no title, colours, icon or tooltip.
            MainWindow = workspace.AddWindow("MainWin", in options);

            // On a null window, no widget is made and SetHandler is not called. The null goes back
            // to BuildSetsCollection, which still returns its workspace.
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            {
                // White at full alpha, unit scale, no horizontal alignment and zero offset are set
                // on the window before any widget is created on it.
                MainWindow.SetColour(1f, 1f, 1f, 1f);

                MainWindow.SetScale(1f, 1f );

                MainWindow.SetAlign(TextRenderer.HorizontalAlign.None);

                MainWindow.SetOffset(0f, 0f );

                // addd buttons
                if (!CreateWidgets(MainWindow))
                {
                    // A widget failure is only logged: the window keeps the widgets that were
                    // created, still goes full screen if asked, and still gets this control as its
                    // handler.
                    Log2.LogStep("Could not add buttons to window");
                }

                // set window to fullscreen
                if (Gui.Options.FullScreen)
                {
                    // Gui must be non-null by now, since the flag comes from Gui.Options; when it
                    // is false the window keeps the 640 by 480 size from the options.
                    MainWindow.SetFullScreen(true, true);
                }
            }

            // set handler for event callback
            MainWindow.SetHandler(this);

            //all done
            return MainWindow;
        }

        /** Set objects for the main menu and all its elements
            @param win Window on which this interface will be added
            @return true upon success
        */
        public bool CreateWidgets(Window win)
        {
            // All 33 widget fields are cleared before building, so a null window or a failed
            // creation leaves null rather than a widget from a previous window; SetsCollection and
            // MainWindow are left alone here, unlike in OnLoad.
            BackgroundPanel = null;
            WhichTextLabel = null;
            WhichButton = null;
            SaveButton = null;
            TypeTextLabel = null;
            TypeField = null;
            ShapeTextLabel = null;
            ShapeField = null;
            FileTextLabel = null;
            FileNameField = null;
            TexturesButton = null;
            LitTextLabel = null;
            LitField = null;
            GradientTextLabel = null;
            GradientField = null;
            BrowseButton = null;
            Colour1Label = null;
            Colour1Picker = null;
            Colour2Label = null;
            Colour2Picker = null;
            XTilingLabel = null;
            XTilingField = null;
            YTilingLabel = null;
            YTilingField = null;
            ExtraSizeLabel = null;
            ExtraWidthField = null;
            ExtraHeightField = null;
            ExtraSizeInfoButton = null;
            RenderBackground = null;
            PlayingAreaSizeLabel = null;
            PlayingAreaWidthField = null;
            PlayingAreaHeightField = null;
            PlayingAreaSizeInfoButton = null;

            // With no window every widget field stays null from the reset above and false is
            // returned.
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // ok only goes from true to false. Each widget is attempted even after an earlier
            // failure, and one failure makes the whole call false while the widgets already made
            // stay in the window and in their fields.
            bool ok = true;

            // background for name text
            BackgroundPanel = win.GetBuilder().AddButton("Bg", Button.ButtonKind.Space, "Back1",
                "", 20f, 105f, 290f, 350f);
            // Reading the last four numbers as x, y, width and height, the panel spans 20 to 310
            // across and 105 to 455 down. That encloses every row below, down to the Save button
            // ending at 449.
            if (BackgroundPanel != null)
            {
                // Every widget created in this method joins the group Main.
                BackgroundPanel.SetGroup("Main");
                BackgroundPanel.SetTextColour(1f, 1f, 1f, 0.8f);
                BackgroundPanel.SetTextScale(1f, 1f);
                BackgroundPanel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'Edit Part' heading
            WhichTextLabel = win.GetBuilder().AddButton("WhichText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Edit Part", 56.27f, 110f, 212.45f, 20f);
            // The heading's centre is 56.27 + 212.45 / 2 = 162.5, the same as the name field below
            // (25 + 275 / 2). Headings, backgrounds and the two ? buttons use alpha 0.8 at unit
            // scale; the rows below use alpha 0.7 at scale 0.75 by 0.9.
            if (WhichTextLabel != null)
            {
                WhichTextLabel.SetEmphasis(true);
                WhichTextLabel.SetGroup("Main");
                WhichTextLabel.SetTextColour(1f, 1f, 1f, 0.8f);
                WhichTextLabel.SetTextScale(1f, 1f);
                WhichTextLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                // Labels and the Save and Browse buttons get a text key besides their literal
                // text. The value fields, the name field and the ? buttons get no key, and the
                // value fields start with empty text.
                WhichTextLabel.SetTextKey("EditBoard_WhichText");
            }
            else
            {
                ok = false;
            }

            // part name text
            WhichButton = win.GetBuilder().AddButton("Which", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT",
                "", 25f, 135f, 275f, 20f);
            if (WhichButton != null)
            {
                WhichButton.SetEmphasis(true);
                WhichButton.SetGroup("Main");
                WhichButton.SetTextColour(1f, 1f, 1f, 0.8f);
                WhichButton.SetTextScale(1f, 1f);
                WhichButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'Save' button
            SaveButton = win.GetBuilder().AddButton("Save", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT",
                "Save", 130f, 429f, 70f, 20f);
            // Save spans 130 to 200 across, centred at 165, the same centre as the background
            // panel (20 + 290 / 2), and sits below the last row, which ends at 415.
            if (SaveButton != null)
            {
                SaveButton.SetEmphasis(true);
                SaveButton.SetGroup("Main");
                SaveButton.SetTextColour(1f, 1f, 1f, 0.8f);
                SaveButton.SetTextScale(1f, 1f);
                SaveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                SaveButton.SetTextKey("Common_ButtonSave");
            }
            else
            {
                ok = false;
            }

            // 'Type' 'title'
            TypeTextLabel = win.GetBuilder().AddButton("TypeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Type", 25f, 170f, 70f, 15f);
            // Each row pairs a right-aligned label at x 25, 70 wide and so ending at 95, with a
            // centred value starting at x 100. The Type, Shape, File, Lighting and Gradient rows
            // step 20 down from 170, leaving 5 between rows 15 high.
            if (TypeTextLabel != null)
            {
                TypeTextLabel.SetGroup("Main");
                TypeTextLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                TypeTextLabel.SetTextScale(0.75f, 0.9f);
                TypeTextLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                TypeTextLabel.SetTextKey("EditBoard_TypeText");
            }
            else
            {
                ok = false;
            }

            // 'Type' text body
            TypeField = win.GetBuilder().AddButton("SeType", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT",
                "", 100f, 170f, 200f, 15f);
            // Value fields use the Star kind and the default texture, while labels use the Space
            // kind and the NONE texture.
            if (TypeField != null)
            {
                TypeField.SetGroup("Main");
                TypeField.SetTextColour(1f, 1f, 1f, 0.7f);
                TypeField.SetTextScale(0.75f, 0.9f);
                TypeField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'Shape' 'title'
            ShapeTextLabel = win.GetBuilder().AddButton("ShapeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Shape", 25f, 190f, 70f, 15f);
            if (ShapeTextLabel != null)
            {
                ShapeTextLabel.SetGroup("Main");
                ShapeTextLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                ShapeTextLabel.SetTextScale(0.75f, 0.9f);
                ShapeTextLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                ShapeTextLabel.SetTextKey("EditBoard_ShapeText");
            }
            else
            {
                ok = false;
            }

            // 'Shape' text body
            ShapeField = win.GetBuilder().AddButton("Shape", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT",
                "", 100f, 190f, 200f, 15f);
            if (ShapeField != null)
            {
                ShapeField.SetGroup("Main");
                ShapeField.SetTextColour(1f, 1f, 1f, 0.7f);
                ShapeField.SetTextScale(0.75f, 0.9f);
                ShapeField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'File' 'title'
            FileTextLabel = win.GetBuilder().AddButton("FileText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "File", 25f, 210f, 70f, 15f);
            if (FileTextLabel != null)
            {
                FileTextLabel.SetGroup("Main");
                FileTextLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                FileTextLabel.SetTextScale(0.75f, 0.9f);
                FileTextLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                FileTextLabel.SetTextKey("EditBoard_FileText");
            }
            else
            {
                ok = false;
            }

            // 'File' text body
            FileNameField = win.GetBuilder().AddButton("FileName", Button.ButtonKind.Space, "MWIN_TEXBUT_DEFAULT",
                "", 100f, 210f, 135f, 15f);
            // Unlike the other value fields this one uses the Space kind. It is 135 wide and ends
            // at 235, so the 55-wide Browse button starting at 245 still ends at 300, the right
            // edge shared by the full-width value fields.
            if (FileNameField != null)
            {
                FileNameField.SetGroup("Main");
                FileNameField.SetTextColour(1f, 1f, 1f, 0.7f);
                FileNameField.SetTextScale(0.75f, 0.9f);
                FileNameField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'Textures' list
            TexturesButton = win.GetBuilder().AddButton("Textures", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT",
                "Row 1", 138.9f, 197.38f, 110.97f, 15.41f);
            // The Dash-kind Textures button starts with the text Row 1. It covers 138.9 to 249.87
            // across and 197.38 to 212.79 down, within the value column across the Shape and File
            // rows rather than on a row of its own.
            if (TexturesButton != null)
            {
                TexturesButton.SetGroup("Main");
                TexturesButton.SetTextColour(1f, 1f, 1f, 0.7f);
                TexturesButton.SetTextScale(0.75f, 0.9f);
                TexturesButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'Lighting' 'title'
            LitTextLabel = win.GetBuilder().AddButton("LitText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Lighting", 25f, 230f, 70f, 15f);
            if (LitTextLabel != null)
            {
                LitTextLabel.SetGroup("Main");
                LitTextLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                LitTextLabel.SetTextScale(0.75f, 0.9f);
                LitTextLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                // This label's text key comes from a Lights_ entry, not an EditBoard_ one like the
                // other row labels.
                LitTextLabel.SetTextKey("Lights_Title");
            }
            else
            {
                ok = false;
            }

            // 'Lighting' text
            LitField = win.GetBuilder().AddButton("Lit", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT",
                "", 100f, 230f, 200f, 15f);
            if (LitField != null)
            {
                LitField.SetGroup("Main");
                LitField.SetTextColour(1f, 1f, 1f, 0.7f);
                LitField.SetTextScale(0.75f, 0.9f);
                LitField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'Gradient' 'title'
            GradientTextLabel = win.GetBuilder().AddButton("GradientText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Gradient", 25f, 250f, 70f, 15f);
            if (GradientTextLabel != null)
            {
                GradientTextLabel.SetGroup("Main");
                GradientTextLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                GradientTextLabel.SetTextScale(0.75f, 0.9f);
                GradientTextLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                GradientTextLabel.SetTextKey("EditBoard_GradientText");
            }
            else
            {
                ok = false;
            }

            // 'Gradient' text
            GradientField = win.GetBuilder().AddButton("Gradient", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT",
                "", 100f, 250f, 200f, 15f);
            if (GradientField != null)
            {
                GradientField.SetGroup("Main");
                GradientField.SetTextColour(1f, 1f, 1f, 0.7f);
                GradientField.SetTextScale(0.75f, 0.9f);
                GradientField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'Browse' button
            BrowseButton = win.GetBuilder().AddButton("Browse", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT",
                "Browse...", 245f, 210f, 55f, 15f);
            // Browse uses the row text style of alpha 0.7 and scale 0.75 by 0.9, unlike Save and
            // the ? buttons, which use 0.8 and unit scale.
            if (BrowseButton != null)
            {
                BrowseButton.SetGroup("Main");
                BrowseButton.SetTextColour(1f, 1f, 1f, 0.7f);
                BrowseButton.SetTextScale(0.75f, 0.9f);
                BrowseButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                BrowseButton.SetTextKey("EditBoard_Browse");
            }
            else
            {
                ok = false;
            }

            // 'Colour1' 'title'
            Colour1Label = win.GetBuilder().AddButton("Colour1Text", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Colour 1", 25f, 270f, 70f, 30f);
            // The colour rows are 30 high instead of 15 and start at 270 and 305, a step of 35.
            // Each keeps the same 5 gap before the next row: 270 + 30 = 300 before 305, and 305 +
            // 30 = 335 before the tiling row at 340.
            if (Colour1Label != null)
            {
                Colour1Label.SetGroup("Main");
                Colour1Label.SetTextColour(1f, 1f, 1f, 0.7f);
                Colour1Label.SetTextScale(0.75f, 0.9f);
                Colour1Label.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                Colour1Label.SetTextKey("EditBoard_Colour1Text");
            }
            else
            {
                ok = false;
            }

            // 'Colour1' interactive text
            Colour1Picker = win.GetBuilder().AddColourPicker("Colour1", "MWIN_TEXBUT_DEFAULT", " ",
                100f, 270f, 200f, 30f);
            // Colour pickers come from AddColourPicker rather than AddButton and are given a
            // single space as text, where the other value fields get an empty string.
            if (Colour1Picker != null)
            {
                Colour1Picker.SetGroup("Main");
                Colour1Picker.SetTextColour(1f, 1f, 1f, 0.7f);
                Colour1Picker.SetTextScale(0.75f, 0.9f);
                Colour1Picker.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'Colour2' 'title'
            Colour2Label = win.GetBuilder().AddButton("Colour2Text", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Colour 2", 25f, 305f, 70f, 30f);
            if (Colour2Label != null)
            {
                Colour2Label.SetGroup("Main");
                Colour2Label.SetTextColour(1f, 1f, 1f, 0.7f);
                Colour2Label.SetTextScale(0.75f, 0.9f);
                Colour2Label.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                Colour2Label.SetTextKey("EditBoard_Colour2Text");
            }
            else
            {
                ok = false;
            }

            // 'Colour2' interactive text
            Colour2Picker = win.GetBuilder().AddColourPicker("Colour2", "MWIN_TEXBUT_DEFAULT", " ",
                100f, 305f, 200f, 30f);
            if (Colour2Picker != null)
            {
                Colour2Picker.SetGroup("Main");
                Colour2Picker.SetTextColour(1f, 1f, 1f, 0.7f);
                Colour2Picker.SetTextScale(0.75f, 0.9f);
                Colour2Picker.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'XTiling' 'title'
            XTilingLabel = win.GetBuilder().AddButton("XTilingText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Horz. Tiling", 25f, 340f, 70f, 15f);
            // The tiling rows return to the 15-high, 20-step pattern at 340 and 360, with
            // Star-kind value fields like the rows above.
            if (XTilingLabel != null)
            {
                XTilingLabel.SetGroup("Main");
                XTilingLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                XTilingLabel.SetTextScale(0.75f, 0.9f);
                XTilingLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                XTilingLabel.SetTextKey("EditBoard_XTilingText");
            }
            else
            {
                ok = false;
            }

            // 'XTiling' interactive text
            XTilingField = win.GetBuilder().AddButton("XTiling", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT",
                "", 100f, 340f, 200f, 15f);
            if (XTilingField != null)
            {
                XTilingField.SetGroup("Main");
                XTilingField.SetTextColour(1f, 1f, 1f, 0.7f);
                XTilingField.SetTextScale(0.75f, 0.9f);
                XTilingField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'YTiling' 'title'
            YTilingLabel = win.GetBuilder().AddButton("YTilingText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Vert. Tiling", 25f, 360f, 70f, 15f);
            if (YTilingLabel != null)
            {
                YTilingLabel.SetGroup("Main");
                YTilingLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                YTilingLabel.SetTextScale(0.75f, 0.9f);
                YTilingLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                YTilingLabel.SetTextKey("EditBoard_YTilingText");
            }
            else
            {
                ok = false;
            }

            // 'YTiling' interactive text
            YTilingField = win.GetBuilder().AddButton("YTiling", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT",
                "", 100f, 360f, 200f, 15f);
            if (YTilingField != null)
            {
                YTilingField.SetGroup("Main");
                YTilingField.SetTextColour(1f, 1f, 1f, 0.7f);
                YTilingField.SetTextScale(0.75f, 0.9f);
                YTilingField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'ExtraSize' 'title'
            ExtraSizeLabel = win.GetBuilder().AddButton("ExtraSizeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Extra Size", 25f, 380f, 70f, 15f);
            if (ExtraSizeLabel != null)
            {
                ExtraSizeLabel.SetGroup("Main");
                ExtraSizeLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                ExtraSizeLabel.SetTextScale(0.75f, 0.9f);
                ExtraSizeLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                ExtraSizeLabel.SetTextKey("EditBoard_ExtraSizeText");
            }
            else
            {
                ok = false;
            }

            // 'ExtraSize' width entry
            ExtraWidthField = win.GetBuilder().AddSlider("ExtraWidth", "MWIN_TEXBUT_DEFAULT", "",
                100f, 380f, 85f, 15f);
            // The Extra Size row splits the value column into a width slider from 100 to 185, a
            // height slider from 190 to 275 and a ? button from 285 to 300. This keeps the 300
            // right edge of the rows above with gaps of 5 and 10.
            if (ExtraWidthField != null)
            {
                ExtraWidthField.SetGroup("Main");
                ExtraWidthField.SetTextColour(1f, 1f, 1f, 0.7f);
                ExtraWidthField.SetTextScale(0.75f, 0.9f);
                ExtraWidthField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'ExtraSize' height entry
            ExtraHeightField = win.GetBuilder().AddSlider("ExtraHeight", "MWIN_TEXBUT_DEFAULT", "",
                190f, 380f, 85f, 15f);
            if (ExtraHeightField != null)
            {
                ExtraHeightField.SetGroup("Main");
                ExtraHeightField.SetTextColour(1f, 1f, 1f, 0.7f);
                ExtraHeightField.SetTextScale(0.75f, 0.9f);
                ExtraHeightField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'ExtraSize' information button
            ExtraSizeInfoButton = win.GetBuilder().AddButton("ExtraSizeInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT",
                "?", 285f, 380f, 15f, 15f);
            if (ExtraSizeInfoButton != null)
            {
                ExtraSizeInfoButton.SetGroup("Main");
                ExtraSizeInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                ExtraSizeInfoButton.SetTextScale(1f, 1f);
                ExtraSizeInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // background for render parameters
            RenderBackground = win.GetBuilder().AddButton("RenderBg", Button.ButtonKind.Space, "Back3",
                "", 330f, 105f, 290f, 270f);
            // The render background sits beside the edit panel, from 330 to 620 across and 105 to
            // 375 down, inside the 640-wide window; no widget made in this method is placed over
            // it.
            if (RenderBackground != null)
            {
                RenderBackground.SetGroup("Main");
                RenderBackground.SetTextColour(1f, 1f, 1f, 0.8f);
                RenderBackground.SetTextScale(1f, 1f);
                RenderBackground.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'PlayingAreaSize' 'title'
            PlayingAreaSizeLabel = win.GetBuilder().AddButton("PlayingAreaSizeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE",
                "Playing Area", 25f, 400f, 70f, 15f);
            // Playing Area repeats the Extra Size layout one row lower at 400, with the same
            // slider widths and ? button position.
            if (PlayingAreaSizeLabel != null)
            {
                PlayingAreaSizeLabel.SetGroup("Main");
                PlayingAreaSizeLabel.SetTextColour(1f, 1f, 1f, 0.7f);
                PlayingAreaSizeLabel.SetTextScale(0.75f, 0.9f);
                PlayingAreaSizeLabel.SetTextAlign(TextRenderer.HorizontalAlign.Right);
                PlayingAreaSizeLabel.SetTextKey("EditBoard_PlayingAreaSizeText");
            }
            else
            {
                ok = false;
            }

            // 'PlayingAreaSize' width entry
            PlayingAreaWidthField = win.GetBuilder().AddSlider("PlayingAreaWidth", "MWIN_TEXBUT_DEFAULT", "",
                100f, 400f, 85f, 15f);
            if (PlayingAreaWidthField != null)
            {
                PlayingAreaWidthField.SetGroup("Main");
                PlayingAreaWidthField.SetTextColour(1f, 1f, 1f, 0.7f);
                PlayingAreaWidthField.SetTextScale(0.75f, 0.9f);
                PlayingAreaWidthField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'PlayingAreaSize' height entry
            PlayingAreaHeightField = win.GetBuilder().AddSlider("PlayingAreaHeight", "MWIN_TEXBUT_DEFAULT", "",
                190f, 400f, 85f, 15f);
            if (PlayingAreaHeightField != null)
            {
                PlayingAreaHeightField.SetGroup("Main");
                PlayingAreaHeightField.SetTextColour(1f, 1f, 1f, 0.7f);
                PlayingAreaHeightField.SetTextScale(0.75f, 0.9f);
                PlayingAreaHeightField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // 'PlayingAreaSize' information button
            PlayingAreaSizeInfoButton = win.GetBuilder().AddButton("PlayingAreaSizeInfo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT",
                "?", 285f, 400f, 15f, 15f);
            if (PlayingAreaSizeInfoButton != null)
            {
                PlayingAreaSizeInfoButton.SetGroup("Main");
                PlayingAreaSizeInfoButton.SetTextColour(1f, 1f, 1f, 0.8f);
                PlayingAreaSizeInfoButton.SetTextScale(1f, 1f);
                PlayingAreaSizeInfoButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                ok = false;
            }

            // One log line covers any number of failures, and false is returned without removing
            // the widgets already added or clearing their fields.
            if (!ok)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            // all done
            return true;
        }

        /** Clear fields of this object's interface components which have been initialized. */
        public override void OnLoad()
        {
            // Clears the collection, the window and all 33 widget references, but not Gui. The
            // constructors call it so every display field starts null before any build.
            SetsCollection = null;

            MainWindow = null;

            BackgroundPanel = null;
            WhichTextLabel = null;
            WhichButton = null;
            SaveButton = null;
            TypeTextLabel = null;
            TypeField = null;
            ShapeTextLabel = null;
            ShapeField = null;
            FileTextLabel = null;
            FileNameField = null;
            TexturesButton = null;

            LitTextLabel = null;
            LitField = null;
            GradientTextLabel = null;
            GradientField = null;
            BrowseButton = null;
            Colour1Label = null;
            Colour1Picker = null;
            Colour2Label = null;
            Colour2Picker = null;
            XTilingLabel = null;
            XTilingField = null;
            YTilingLabel = null;
            YTilingField = null;
            ExtraSizeLabel = null;
            ExtraWidthField = null;
            ExtraHeightField = null;
            ExtraSizeInfoButton = null;
            RenderBackground = null;
            PlayingAreaSizeLabel = null;
            PlayingAreaWidthField = null;
            PlayingAreaHeightField = null;
            PlayingAreaSizeInfoButton = null;
        }
    }
}
