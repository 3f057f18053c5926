/*
 * Builds a screen that adds one "DeckGenAces" collection holding a single "MainWin" window, then
 * fills that window with label and value widgets: an Aces row, a tall SysAces widget, a Center Pip
 * row and four suit Y rows whose values are sliders. Control runs OnHostReady →
 * CreateDeckCollection → CreateMainWindow → CreateAceButtons. Each step stores what it made in a
 * public field and clears that field first, so a failed step leaves null behind. Both constructors
 * run OnLoad to null every field and then bind the host, which gives uiContext a value before
 * CreateMainWindow reads its ScreenMetrics. The data, redraw and input overrides do nothing.
 */
using App.Widgets;
using Utilities;

namespace App.Boards
{
    public class DeckGenScreen : Control
    {
        /// <summary>
        /// Taken from the bound window's Profile and null until a window is bound. CreateMainWindow
        /// reads ScreenMetrics from it, so binding has to happen before that call.
        /// </summary>
        public DisplayProfile uiContext;

        /// <summary>
        /// Assigned only when CreateDeckCollection ends with a non-null collection. That call
        /// clears it first, so any failure leaves null.
        /// </summary>
        public WindowWorkspace deckCollection;

        /// <summary>
        /// Holds the window from the latest CreateMainWindow call, or null if AddWindow returned
        /// null.
        /// </summary>
        public Window mainWindow;

        /// <summary>
        /// The thirteen widget fields form six label/value pairs plus SysAcesValue.
        /// CreateAceButtons nulls all of them before rebuilding, so after a partial failure only
        /// the widgets that were actually created are non-null.
        /// </summary>
        public Button AcesLabel;

        public Button AcesValue;

        public Button SysAcesValue;

        public Button CenterPipLabel;

        public Button CenterPipValue;

        public Button HeartsYLabel;

        /// <summary>
        /// A slider rather than a Button. It is created through the Bm().A overload that takes no
        /// ButtonKind, as are the other three suit Y values.
        /// </summary>
        public App.Menus.SliderControl HeartsYValue;

        public Button SpadesYLabel;

        public App.Menus.SliderControl SpadesYValue;

        public Button ClubsYLabel;

        public App.Menus.SliderControl ClubsYValue;

        public Button DiamondsYLabel;

        public App.Menus.SliderControl DiamondsYValue;

        /// <summary>
        /// OnLoad clears the fields first, then BindContext sets window and uiContext from win. The
        /// last check re-reads the Profile, so when win is null uiContext still comes from any
        /// window already held.
        /// </summary>
        public DeckGenScreen(WindowManager host, ScreenHost win) : base(host, win)
        {
            uiContext = null;
            OnLoad();
            if (win != null)
            {
                BindContext(win);
            }
            if (window != null)
            {
                uiContext = window.Profile;
            }
        }

        /// <summary>
        /// Runs the same sequence as the two-argument constructor, without passing a WindowManager
        /// to the base.
        /// </summary>
        public DeckGenScreen(ScreenHost win) : base(win)
        {
            uiContext = null;
            OnLoad();
            if (win != null)
            {
                BindContext(win);
            }
            if (window != null)
            {
                uiContext = window.Profile;
            }
        }

        /// <summary>
        /// LogCondition reports a null win or window. The base binding runs before window is read,
        /// and uiContext becomes null when GetWindow() returns null.
        /// </summary>
        public void BindContext(ScreenHost win)
        {
            Log2.LogCondition(win != null && win.GetWindow() != null, "");
            base.BindContext(win);
            window = win.GetWindow();
            uiContext = window != null ? window.Profile : null;
        }

        /// <summary>
        /// Rebinds to win, then hands seed and this screen to win.A and returns that call's result
        /// unchanged.
        /// </summary>
        public bool TryOpenCollection(ScreenHost win, App.Core.ScreenId seed)
        {
            Log2.LogCondition(win != null, "");
            BindContext(win);
            return win.A(seed, this);
        }

        public override void OnData(object e)
        {
        }

        public override void OnRedraw()
        {
        }

        public override void OnEvent(InputEvent e)
        {
        }

        /// <summary>
        /// Returns false for every button and snapshot.
        /// </summary>
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot) => false;

        /// <summary>
        /// Passes host.N() as the collection source; if that is null, CreateDeckCollection calls
        /// host.N() again before giving up. Returns true only when a collection was created.
        /// </summary>
        public override bool OnHostReady(WindowManager host)
        {
            if (host == null)
            {
                Log2.LogStep("No mwinp");
                return false;
            }
            if (CreateDeckCollection(host, host.N()) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null collections argument falls back to host.N(). A null result there, or a failed
        /// AddCollection, returns null with deckCollection still null.
        /// </summary>
        public WindowWorkspace CreateDeckCollection(WindowManager host, PopupCollectionManager collections)
        {
            deckCollection = null;
            if (host == null)
            {
                Log2.LogStep("No mwinp");
                return null;
            }
            PopupCollectionManager manager;
            if (collections != null)
            {
                manager = collections;
            }
            else
            {
                manager = host.N();
                if (manager == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            WindowWorkspace collection = manager.AddCollection("DeckGenAces");
            if (collection != null)
            {
                bool flag = false;
                // The collection is given host.b() here, but CreateMainWindow then calls
                // SetLayout(Desktop) on the same workspace, so Desktop is the last value set.
                collection.SetLayout(host.b());
                // Exactly one main window is made for any layout. The Desktop branch sets flag,
                // which skips the second branch, and every other layout reaches the second branch.
                // The window result is discarded, so the collection is stored and returned even if
                // no window was added.
                if (host.b() == DisplayProfile.Layout.Desktop)
                {
                    _ = CreateMainWindow(collection);
                    flag = true;
                }
                if (!flag)
                {
                    _ = CreateMainWindow(collection);
                    flag = true;
                }
            }
            else
            {
                Log2.LogStep("Could not create collection 'DeckGenAces'");
                return null;
            }
            deckCollection = collection;
            return collection;
        }

        /// <summary>
        /// Forwards to CreateAceButtons unchanged.
        /// </summary>
        public bool A(Window win) => CreateAceButtons(win);

        /// <summary>
        /// Returns false only for a null window. Otherwise it rebuilds the widgets through
        /// CreateAceButtons for any layout value and returns true even if some widgets failed,
        /// because that result is discarded.
        /// </summary>
        public bool ApplyLayout(DisplayProfile.Layout layout, Window win)
        {
            if (win == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            bool flag = false;
            if (layout == DisplayProfile.Layout.Desktop)
            {
                _ = CreateAceButtons(win);
                flag = true;
            }
            if (!flag)
            {
                _ = CreateAceButtons(win);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Cleared first so that a failed AddWindow leaves no earlier window in the field.
        /// </summary>
        public Window CreateMainWindow(WindowWorkspace workspace)
        {
            mainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions
            {
                BWn = Window.WindowAnchor2.Standard,
                BWO = 0f,
                BWo = 0f,
                BWP = 640f,
                BWp = 480f,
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
            workspace.SetLayout(DisplayProfile.Layout.Desktop);
            mainWindow = workspace.AddWindow("MainWin", in options);
            if (mainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            mainWindow.A(1f, 1f, 1f, 1f);
            mainWindow.A(1f, 1f);
            mainWindow.A(TextRenderer.HorizontalAlign.None);
            mainWindow.B(0f, 0f);
            // A widget failure is only logged: the window still gets the calls below and is
            // returned.
            if (!CreateAceButtons(mainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // uiContext must be non-null at this point, so a window has to be bound before this
            // method runs.
            if (uiContext.ScreenMetrics.IsDesktop)
            {
                mainWindow.A(true, true);
            }
            // The screen is passed to the window last, after all of its widgets exist.
            mainWindow.A(this);
            return mainWindow;
        }

        /// <summary>
        /// Creates the thirteen widgets in order. A failed widget clears flag, but the rest are
        /// still attempted, so the result is false if any widget is missing while the ones that
        /// were made stay in their fields.
        /// </summary>
        public bool CreateAceButtons(Window win)
        {
            AcesLabel = null;
            AcesValue = null;
            SysAcesValue = null;
            CenterPipLabel = null;
            CenterPipValue = null;
            HeartsYLabel = null;
            HeartsYValue = null;
            SpadesYLabel = null;
            SpadesYValue = null;
            ClubsYLabel = null;
            ClubsYValue = null;
            DiamondsYLabel = null;
            DiamondsYValue = null;
            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool flag = true;
            // Labels use ButtonKind.Space, the "MWIN_TEXBUT_NONE" style, fixed text and Right
            // alignment. The Aces and Center Pip values use Star with Centre, and SysAces uses
            // Slash with None. SysAcesValue alone passes 109 and 355 as its last two numbers,
            // where every other widget ends with 19.
            AcesLabel = win.Bm().A("AcesText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Aces",
                15f, 80f, 114f, 19f);
            if (AcesLabel != null)
            {
                AcesLabel.a("Main");
                AcesLabel.B(1f, 1f, 1f, 0.8f);
                AcesLabel.b(1f, 1f);
                AcesLabel.A(TextRenderer.HorizontalAlign.Right);
                AcesLabel.C("DeckGen_AcesText");
            }
            else
            {
                flag = false;
            }
            AcesValue = win.Bm().A("Aces", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT",
                "", 132f, 80f, 384f, 19f);
            if (AcesValue != null)
            {
                AcesValue.a("Main");
                AcesValue.B(1f, 1f, 1f, 0.8f);
                AcesValue.b(1f, 1f);
                AcesValue.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            SysAcesValue = win.Bm().A("SysAces", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT",
                "", 524f, 80f, 109f, 355f);
            if (SysAcesValue != null)
            {
                SysAcesValue.a("Main");
                SysAcesValue.B(1f, 1f, 1f, 0.8f);
                SysAcesValue.b(1f, 1f);
                SysAcesValue.A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                flag = false;
            }
            CenterPipLabel = win.Bm().A("AcesCenterPipText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Center Pip",
                126f, 114f, 80.6f, 19f);
            if (CenterPipLabel != null)
            {
                CenterPipLabel.a("Main");
                CenterPipLabel.B(1f, 1f, 1f, 0.8f);
                CenterPipLabel.b(1f, 1f);
                CenterPipLabel.A(TextRenderer.HorizontalAlign.Right);
                CenterPipLabel.C("DeckGen_AcesCenterPipText");
            }
            else
            {
                flag = false;
            }
            CenterPipValue = win.Bm().A("AcesCenterPip", Button.ButtonKind.Star,
                "MWIN_TEXBUT_DEFAULT", "", 210.6f, 114f, 125.6f, 19f);
            if (CenterPipValue != null)
            {
                CenterPipValue.a("Main");
                CenterPipValue.B(1f, 1f, 1f, 0.8f);
                CenterPipValue.b(1f, 1f);
                CenterPipValue.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }

            // The suit rows pass 140, 165, 190 and 215 as their second number, following 80 for
            // Aces and 114 for Center Pip. Their labels pass 126 (125.6 for Spades) and their
            // values 210.6.
            HeartsYLabel = win.Bm().A("AcesHeartsYText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Hearts Y",
                126f, 140f, 80.6f, 19f);
            if (HeartsYLabel != null)
            {
                HeartsYLabel.a("Main");
                HeartsYLabel.B(1f, 1f, 1f, 0.8f);
                HeartsYLabel.b(1f, 1f);
                HeartsYLabel.A(TextRenderer.HorizontalAlign.Right);
                HeartsYLabel.C("DeckGenAces_AcesHeartsYText");
            }
            else
            {
                flag = false;
            }
            // Uses the overload without a ButtonKind. The alignment call below goes through a
            // Button-typed reference.
            HeartsYValue = win.Bm().A("AcesHeartsY", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 140f, 125.6f, 19f);
            if (HeartsYValue != null)
            {
                HeartsYValue.a("Main");
                HeartsYValue.B(1f, 1f, 1f, 0.8f);
                HeartsYValue.b(1f, 1f);
                ((Button)HeartsYValue).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }

            SpadesYLabel = win.Bm().A("AcesSpadesYText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Spades Y",
                125.6f, 165f, 80.6f, 19f);
            if (SpadesYLabel != null)
            {
                SpadesYLabel.a("Main");
                SpadesYLabel.B(1f, 1f, 1f, 0.8f);
                SpadesYLabel.b(1f, 1f);
                SpadesYLabel.A(TextRenderer.HorizontalAlign.Right);
                SpadesYLabel.C("DeckGenAces_AcesSpadesYText");
            }
            else
            {
                flag = false;
            }
            SpadesYValue = win.Bm().A("AcesSpadesY", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 165f, 125.6f, 19f);
            if (SpadesYValue != null)
            {
                SpadesYValue.a("Main");
                SpadesYValue.B(1f, 1f, 1f, 0.8f);
                SpadesYValue.b(1f, 1f);
                ((Button)SpadesYValue).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }

            ClubsYLabel = win.Bm().A("AcesClubsText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Clubs Y",
                126f, 190f, 80.6f, 19f);
            if (ClubsYLabel != null)
            {
                ClubsYLabel.a("Main");
                ClubsYLabel.B(1f, 1f, 1f, 0.8f);
                ClubsYLabel.b(1f, 1f);
                ClubsYLabel.A(TextRenderer.HorizontalAlign.Right);
                ClubsYLabel.C("DeckGenAces_AcesClubsText");
            }
            else
            {
                flag = false;
            }
            ClubsYValue = win.Bm().A("AcesClubsY", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 190f, 125.6f, 19f);
            if (ClubsYValue != null)
            {
                ClubsYValue.a("Main");
                ClubsYValue.B(1f, 1f, 1f, 0.8f);
                ClubsYValue.b(1f, 1f);
                ((Button)ClubsYValue).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }

            DiamondsYLabel = win.Bm().A("AcesDiamondsYText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Diamonds Y",
                126f, 215f, 80.6f, 19f);
            if (DiamondsYLabel != null)
            {
                DiamondsYLabel.a("Main");
                DiamondsYLabel.B(1f, 1f, 1f, 0.8f);
                DiamondsYLabel.b(1f, 1f);
                DiamondsYLabel.A(TextRenderer.HorizontalAlign.Right);
                DiamondsYLabel.C("DeckGenAces_AcesDiamondsYText");
            }
            else
            {
                flag = false;
            }
            DiamondsYValue = win.Bm().A("AcesDiamondsY", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 215f, 125.6f, 19f);
            if (DiamondsYValue != null)
            {
                DiamondsYValue.a("Main");
                DiamondsYValue.B(1f, 1f, 1f, 0.8f);
                DiamondsYValue.b(1f, 1f);
                ((Button)DiamondsYValue).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            // One log line covers any number of failed widgets.
            if (!flag)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nulls the collection, window and widget fields but leaves uiContext to the constructors,
        /// which call this method before binding.
        /// </summary>
        public override void OnLoad()
        {
            deckCollection = null;
            mainWindow = null;
            AcesLabel = null;
            AcesValue = null;
            SysAcesValue = null;
            CenterPipLabel = null;
            CenterPipValue = null;
            HeartsYLabel = null;
            HeartsYValue = null;
            SpadesYLabel = null;
            SpadesYValue = null;
            ClubsYLabel = null;
            ClubsYValue = null;
            DiamondsYLabel = null;
            DiamondsYValue = null;
        }
    }
}
