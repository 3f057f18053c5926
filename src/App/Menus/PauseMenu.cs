/*
 * Builds and tracks the pause screen: a "Pause" collection on a window manager's desktop holding
 * one "MainWin" window whose contents depend on the layout. Construction clears the widget fields
 * through OnLoad and, given a host, binds it so Display holds the host window's profile. When the
 * host reports ready, OnHostReady calls BuildPauseGroup, which picks CreateDesktopWindow or
 * CreatePhoneWindow, and these fill the window through AddButtons or AddBox. Both window builders
 * read Display, so a host with a window must be bound before they run. The data, redraw and input
 * hooks do nothing, and no command is reported as handled.
 */
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus
{
public class PauseMenu : Control
{
    /// <summary>
    /// Profile of the bound host window; null until a bind finds a window, and both window builders
    /// read it without a null check.
    /// </summary>
    public DisplayProfile Display;
    /// <summary>
    /// Collection from the last BuildPauseGroup call; it is reset at the start of each call, so it
    /// stays null when that call fails.
    /// </summary>
    public WindowWorkspace PauseGroup;
//Game 
    public Window MainWindow;

//Game Paused

    public Button DoneButton;
    public Button BackButton;

    /// <summary>
    /// Set only by AddBox, which leaves DoneButton and BackButton untouched, so after a phone build
    /// those keep whatever they held before.
    /// </summary>
    public Button BoxButton;

    /// <summary>
    /// Clears the fields first, then binds; with a null host nothing is bound and Display stays
    /// null.
    /// </summary>
    public PauseMenu (WindowManager pwin, ScreenHost sim) : base(pwin, sim)
    {
        Display = null;
        this.OnLoad ();
        if (sim != null)
        {
            this.BindContext (sim);
        }
        if (window != null)
        {
            Display = window.Profile;
        }
    }

    /// <summary>
    /// Same sequence as the two-argument constructor, for callers without a WindowManager.
    /// </summary>
    public PauseMenu (ScreenHost sim) : base(sim)
    {
        Display = null;
        this.OnLoad ();
        if (sim != null)
        {
            this.BindContext (sim);
        }
        if (window != null)
        {
            Display = window.Profile;
        }
    }

    /// <summary>
    /// The base class binds first, then the window and Display are taken from the host's GetWindow
    /// result, so a host with no window leaves both null.
    /// </summary>
    public void BindContext (ScreenHost sim)
    {
        Log2.LogCondition (sim != null && sim.GetWindow() != null, "");

        base.BindContext (sim);
        window = sim.GetWindow();
        Display = window != null ? window.Profile : null;
    }

    /// <summary>
    /// Binds before handing this control to the host so Display is current; the result is whatever
    /// sim.A reports for the given screen id.
    /// </summary>
    public bool ShowOn (ScreenHost sim, ScreenId windowId)
    {
        Log2.LogCondition (sim != null, "");
        this.BindContext (sim);

        return sim.A (windowId, (Control)this);
    }

    public override void OnData (object param)
    {
    }

    public override void OnRedraw ()
    {
    }

    public override void OnEvent (InputEvent dtb)
    {
    }

    /// <summary>
    /// Returns false for every button and state.
    /// </summary>
    public override bool OnCommand (Button sv, Button.ButtonSnapshot state)
    {
        return false;
    }

    /// <summary>
    /// Ready only when a pause collection could be built on the desk from mwin.N(); a null manager
    /// or a failed build gives false.
    /// </summary>
    public override bool OnHostReady (WindowManager mwin)
    {
        if (mwin == null)
        {
            Log2.LogStep ("No mwin");
            return false;
        }
        if (BuildPauseGroup (mwin, mwin.N()) == null)
        {
            return false;
        }
        return true;
    }

    public WindowWorkspace BuildPauseGroup (WindowManager mwin, PopupCollectionManager deskArg)
    {
        // Cleared first so a failed build leaves no stale collection behind.
        PauseGroup = null;

        if (mwin == null)
        {
            Log2.LogStep ("No mwin");
            return null;
        }

        // Setup and add the view to the mwin.
        PopupCollectionManager desk;
        // A caller-supplied desk wins; otherwise mwin.N() is asked, and a null there ends the
        // build.
        if (deskArg != null)
        {
            desk = deskArg;
        }
        else
        {
            desk = mwin.N();
            if (desk == null)
            {
                Log2.LogStep ("Could not get default desktop");
                return null;
            }
        }

        WindowWorkspace group = desk.AddCollection ("Pause");
        if (group != null)
        {
            bool added = false;
            // The value from mwin.b() sets the collection layout and picks the window: Profile
            // gives the desktop window, PhoneLandscape and TabletLandscape the phone window,
            // anything else the desktop window. For example, TabletLandscape fails the first two
            // checks, leaves added false and reaches CreatePhoneWindow in the third.
            group.SetLayout (mwin.b());
            if (mwin.b() == DisplayProfile.Layout.Profile)
            {
                CreateDesktopWindow(group);
                added = true;
            }
            if (mwin.b() == DisplayProfile.Layout.PhoneLandscape)
            {
                CreatePhoneWindow(group);
                added = true;
            }
            if (!added)
            {
                if (mwin.b() == DisplayProfile.Layout.TabletLandscape)
                {
                    CreatePhoneWindow(group);
                    added = true;
                }
            }
            // added is already true for the three named layouts, so this default runs only for
            // other values.
            if (!added)
            {
                CreateDesktopWindow(group);
                added = true;
            }
        }
        else
        {
            Log2.LogStep ("Could not create collection 'Pause'");
            return null;
        }

        // Keep track of view only if successfully created.
        PauseGroup = group;
        // The window builders' results are not checked, so the collection is kept even if no
        // window could be added to it.
        return group;
    }

    /// <summary>
    /// Fills an existing window: PhoneLandscape gets the single box, and every other value,
    /// TabletLandscape included, gets the Done and Back buttons. Returns false only for a null
    /// window, since the add methods' results are ignored.
    /// </summary>
    public bool ApplyLayout (DisplayProfile.Layout layout, Window win)
    {
        if (win == null)
        {
            Log2.LogNoteF (null);
            return false;
        }

        // Setup the window(s) for the given screen dimensions.
        bool win_setup = false;

        if (layout == DisplayProfile.Layout.Profile)
        {
            AddButtons(win);
            win_setup = true;
        }
        if (layout == DisplayProfile.Layout.PhoneLandscape)
        {
            AddBox(win);
            win_setup = true;
        }
        if (!win_setup)
        {
            AddButtons(win);
            win_setup = true;
        }
        return win_setup;
    }

    /// <summary>
    /// Builds MainWin on the given collection and fills it through AddButtons. MainWindow is reset
    /// first, so a failed AddWindow leaves it null and the method returns null.
    /// </summary>
    public Window CreateDesktopWindow (WindowWorkspace desk)
    {
        MainWindow = null;

        Window.WindowOptions bcp = new Window.WindowOptions(){BWn = Window.WindowAnchor2.Standard, BWO = 0.000000f, BWo = 0.000000f, BWP = 640.000000f, BWp = 480.000000f, BWQ = Window.WindowAnchor.BWG, BWq = false, BWR = false, BWr = false, BWs = "MWIN_TEXBUT_NONE", BWv = null, BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "MWIN_FONT_DEFAULT", BWS = null, BWV = null, BWW = null, BWX = null, BWx = null, BWY = null};

        // Replaces the layout BuildPauseGroup set on the collection with Desktop, even when the
        // manager reported Profile.
        desk.SetLayout(DisplayProfile.Layout.Desktop);
        MainWindow = desk.AddWindow ("MainWin", bcp);
        if (MainWindow == null)
        {
            Log2.LogStep ("Could not add window");
            return null;
        }
        MainWindow.A (1.000000f, 1.000000f, 1.000000f, 1.000000f);
        MainWindow.A (1.000000f, 1.000000f);
        MainWindow.A (TextRenderer.HorizontalAlign.None);
        MainWindow.B (0.000000f, 0.000000f);
        if (!this.AddButtons (MainWindow))
        {
            Log2.LogStep ("Could not add buttons to window");
                // Don't return. Continue to build window.
        }

        // Display must have been set by a bind; a null Display throws here.
        if (Display.ScreenMetrics.IsDesktop)
        {
            MainWindow.A (true, true);
        }

        MainWindow.A (this);
        return MainWindow;
    }

    /// <summary>
    /// Adds the Done button labelled Resume and the Back button captioned GAME PAUSED with
    /// identical styling. Both are attempted even when the first fails; a missing one stays null
    /// and the result is false.
    /// </summary>
    public bool AddButtons (Window win)
    {
        DoneButton = null;
        BackButton = null;

        if (win == null)
        {
            Log2.LogStep ("No window");
            return false;
        }

        bool areas_allocated;

        // Buttons

        areas_allocated = true;

        DoneButton = win.Bm ().A ("Done", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Resume", 264f, 302f, 112f, 30f);
        if (DoneButton != null)
        {
            DoneButton.a ("Main");
            DoneButton.B (0.000000f, 0.000000f, 0.000000f, 0.800000f);
            DoneButton.b (1.000000f, 1.000000f);
            DoneButton.A (TextRenderer.HorizontalAlign.Centre);
        }
        else
        {
            areas_allocated = false;
        }

        BackButton = win.Bm ().A ("Bg", Button.ButtonKind.Word, "Back1", "GAME PAUSED", 167.000000f, 178.000000f, 306.000000f, 124.000000f);
        if (BackButton != null)
        {
            BackButton.a ("Main");
            BackButton.B (0.000000f, 0.000000f, 0.000000f, 0.800000f);
            BackButton.b (1.000000f, 1.000000f);
            BackButton.A (TextRenderer.HorizontalAlign.Centre);
        }
        else
        {
            areas_allocated = false;
        }
        if (!areas_allocated)
        {
            Log2.LogStep ("Could not add button(s) to window");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Mirror of CreateDesktopWindow with the same options and window settings, but with the
    /// PhoneLandscape layout and the single box from AddBox.
    /// </summary>
    public Window CreatePhoneWindow (WindowWorkspace desk)
    {
        MainWindow = null;

        Window.WindowOptions bcp = new Window.WindowOptions(){BWn = Window.WindowAnchor2.Standard, BWO = 0.000000f, BWo = 0.000000f, BWP = 640.000000f, BWp = 480.000000f, BWQ = Window.WindowAnchor.BWG, BWq = false, BWR = false, BWr = false, BWs = "MWIN_TEXBUT_NONE", BWv = null, BWw = null, BWT = "MWIN_TEXBUT_NONE", BWt = "MWIN_FONT_DEFAULT", BWS = null, BWV = null, BWW = null, BWX = null, BWx = null, BWY = null};

        desk.SetLayout(DisplayProfile.Layout.PhoneLandscape);
        MainWindow = desk.AddWindow ("MainWin", bcp);
        if (MainWindow == null)
        {
            Log2.LogStep ("Could not add window");
            return null;
        }
        MainWindow.A (1.000000f, 1.000000f, 1.000000f, 1.000000f);
        MainWindow.A (1.000000f, 1.000000f);
        MainWindow.A (TextRenderer.HorizontalAlign.None);
        MainWindow.B (0.000000f, 0.000000f);
        if (!this.AddBox (MainWindow))
        {
            Log2.LogStep ("Could not add buttons to window");
                // Don't return. Continue to build window.
        }

        if (Display.ScreenMetrics.IsDesktop)
        {
            MainWindow.A (true, true);
        }

        MainWindow.A (this);
        return MainWindow;
    }

    /// <summary>
    /// Adds one Box button captioned GAME PAUSED; false when the window is null or the button could
    /// not be made, leaving BoxButton null.
    /// </summary>
    public bool AddBox (Window win)
    {
        BoxButton = null;

        if (win == null)
        {
            Log2.LogStep ("No window");
            return false;
        }

        bool areas_allocated;

        // Buttons.

        areas_allocated = true;

        BoxButton = win.Bm ().A ("Box", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "GAME PAUSED", 180.567993f, 179.119995f, 278.850006f, 121.760002f);
        if (BoxButton != null)
        {
            BoxButton.a ("Main");
            BoxButton.B (0.000000f, 0.000000f, 0.000000f, 0.800000f);
            BoxButton.b (1.000000f, 1.000000f);
            BoxButton.A (TextRenderer.HorizontalAlign.Centre);
        }
        else
        {
            areas_allocated = false;
        }

        if (!areas_allocated)
        {
            Log2.LogStep ("Could not add button(s) to window");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Resets the collection, window and button references but not Display, which the constructors
    /// clear on their own.
    /// </summary>
    public override void OnLoad ()
    {
        PauseGroup = null;

        // Nullify remaining backup variables.
        MainWindow = null;
        DoneButton = null;
        BackButton = null;
        BoxButton = null;
    }
}
}
