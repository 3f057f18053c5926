/*
 * Builds a camera settings panel: a workspace collection named "Cameras" that holds one window
 * filled with labels, sliders and buttons. Construction clears every widget field through OnLoad,
 * then binds a host through BindContext, which fills window and Manager. The host later calls
 * OnHostReady, which runs CreateCameraGroup, then CreateWindow, then AddControls, and each stores
 * what it made in the public fields. The input handlers are empty and OnCommand returns false, so
 * the panel only lays out controls; nothing here reads or changes a camera.
 */
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;
using System.Diagnostics.CodeAnalysis;

namespace App.Boards
{
    /// <summary>
    /// Every widget field is public and holds the object AddControls got back, or null when that
    /// creation failed or has not run yet.
    /// </summary>
    public class CameraSettingsDialog : Control
    {
        /// <summary>
        /// Read from the bound window's Profile. It stays null when no host or no window is bound,
        /// and CreateWindow reads Manager.ScreenMetrics, so a window must be bound before that
        /// call.
        /// </summary>
        public DisplayProfile Manager;
        /// <summary>
        /// Set only at the end of a CreateCameraGroup call that got a collection; it is cleared at
        /// the start of each call and by OnLoad.
        /// </summary>
        public WindowWorkspace CamerasGroup;
        /// <summary>
        /// The window that CreateWindow adds under the name "MainWin". AddControls fills it, and it
        /// stays null if AddWindow returned null.
        /// </summary>
        public Window MainWindow;
        /// <summary>
        /// RenderPanel through AspectDefaultButton are the seventeen widgets AddControls creates,
        /// in declaration order; each is cleared at the start of AddControls and in OnLoad.
        /// </summary>
        public Button RenderPanel;
        public Button BackPanel;
        public Button CameraLabel;
        public Button RestoreButton;
        public Button CurrentText;
        /// <summary>
        /// The SliderControl fields come from the overload of A that takes no ButtonKind, and they
        /// are cast to Button for the alignment call.
        /// </summary>
        public SliderControl FromXField;
        public Button CenterFromXButton;
        public SliderControl FromYField;
        public SliderControl FromZField;
        public SliderControl DistanceField;
        public SliderControl HeightField;
        public SliderControl SideField;
        public Button CenterSideButton;
        public SliderControl FovField;
        public Button FovDefaultButton;
        public SliderControl AspectField;
        public Button AspectDefaultButton;

        /// <summary>
        /// Both constructors follow the same order: clear Manager, clear the widget fields through
        /// OnLoad, bind the host if one is given, then fill Manager from window.
        /// </summary>
        public CameraSettingsDialog(WindowManager mwin, ScreenHost sc)
          : base(mwin, sc)
        {
            this.Manager = null;
            // OnLoad runs first and does not touch Manager or window, so the values BindContext
            // sets next survive.
            this.OnLoad();
            if (sc != null)
            {
                this.BindContext(sc);
            }
            // When sc is null, BindContext is skipped and this is the only way Manager is set,
            // from whatever window the base constructor left.
            if (this.window != null)
            {
                this.Manager = this.window.Profile;
            }
        }

        /// <summary>
        /// Same steps as the two-argument constructor, without a WindowManager for the base.
        /// </summary>
        public CameraSettingsDialog(ScreenHost sc)
          : base(sc)
        {
            this.Manager = null;
            this.OnLoad();
            if (sc != null)
            {
                this.BindContext(sc);
            }
            if (this.window != null)
            {
                this.Manager = this.window.Profile;
            }
        }

        /// <summary>
        /// Declared with new, so code that holds the dialog as a Control calls the base BindContext
        /// and skips the window and Manager refresh below.
        /// </summary>
        public new void BindContext(ScreenHost sc)
        {
            // The check only logs. A null host still throws on the following lines.
            Log2.LogCondition(sc != null && sc.GetWindow() != null, "");
            base.BindContext(sc);
            this.window = sc.GetWindow();
            // Manager is refreshed on every bind, so rebinding to a host without a window leaves
            // Manager null rather than keeping the old profile.
            this.Manager = this.window != null ? this.window.Profile : null;
        }

        /// <summary>
        /// Also declared with new. It binds the host first so Manager is current, then passes msgk
        /// and this dialog to the host's A and returns that result unchanged.
        /// </summary>
        public new bool ShowWithOptions(ScreenHost sc, ScreenId msgk)
        {
            Log2.LogCondition(sc != null, "");
            this.BindContext(sc);
            return sc.A(msgk, this);
        }

        /// <summary>
        /// The four handlers below do nothing, and OnCommand answers false for every button, so
        /// presses on this panel's controls are not acted on here.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822", Justification = "Reviewed. Suppression is OK here.")]
        public override void OnData(object obj)
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1822", Justification = "Reviewed. Suppression is OK here.")]
        public override void OnRedraw()
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1822", Justification = "Reviewed. Suppression is OK here.")]
        public override void OnEvent(InputEvent notice)
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1822", Justification = "Reviewed. Suppression is OK here.")]
        public override bool OnCommand(Button ctrl, Button.ButtonSnapshot e)
        {
            return false;
        }

        /// <summary>
        /// Returns true only when CreateCameraGroup produced a collection; a null mwin is logged
        /// and gives false.
        /// </summary>
        public override bool OnHostReady(WindowManager mwin)
        {
            if (mwin == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }
            // mwin.N() is passed as d. If it is null, CreateCameraGroup calls N() again, and a
            // second null logs "Could not get default desktop" and makes this return false.
            if (this.CreateCameraGroup(mwin, mwin.N()) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a "Cameras" collection to d, or to mwin.N() when d is null, builds the window in it
        /// and returns the collection, or null on any failure before the window step.
        /// </summary>
        public WindowWorkspace CreateCameraGroup(WindowManager mwin, PopupCollectionManager d)
        {
            // Cleared first so that every early return leaves CamerasGroup null instead of
            // pointing at a collection from an earlier call.
            this.CamerasGroup = null;
            if (mwin == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }
            PopupCollectionManager collections;
            if (d != null)
            {
                collections = d;
            }
            else
            {
                collections = mwin.N();
                if (collections == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            WindowWorkspace group = collections.AddCollection("Cameras");
            if (group != null)
            {
                bool flag = false;
                // The layout from mwin.b() is applied here, but CreateWindow then calls
                // SetLayout(Desktop) on the same collection, so that call is the last one made.
                group.SetLayout(mwin.b());
                // Both branches call CreateWindow with the same argument, so every layout value
                // gets the same window.
                if (mwin.b() == DisplayProfile.Layout.Desktop)
                {
                    // The window result is not checked: when AddWindow fails, the collection is
                    // still stored in CamerasGroup and returned.
                    this.CreateWindow(group);
                    flag = true;
                }
                if (!flag)
                {
                    this.CreateWindow(group);
                    flag = true;
                }
            }
            else
            {
                Log2.LogStep("Could not create collection 'Cameras'");
                return null;
            }
            this.CamerasGroup = group;
            return group;
        }

        /// <summary>
        /// Adds the widgets to he and returns true for any layout once he is non-null. The
        /// AddControls result does not change the return value, so a partly built window still
        /// reports true.
        /// </summary>
        public bool ApplyLayout(DisplayProfile.Layout layout, Window he)
        {
            if (he == null)
            {
                // A null window is logged through LogNoteF with a null argument and gives false.
                Log2.LogNoteF(null);
                return false;
            }
            bool flag = false;
            if (layout == DisplayProfile.Layout.Desktop)
            {
                this.AddControls(he);
                flag = true;
            }
            if (!flag)
            {
                this.AddControls(he);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Creates "MainWin" in cntr, fills it with AddControls and attaches this dialog to it.
        /// Manager must be non-null, since ScreenMetrics is read after the widgets are added.
        /// </summary>
        public Window CreateWindow(WindowWorkspace cntr)
        {
            // Cleared first so that a failed AddWindow leaves MainWindow null.
            this.MainWindow = null;
            // The same option values appear in FileChooserDialog.CreateWindow; the DLC dialog
            // differs in BWo, BWp, BWq, BWr and several string options.
            Window.WindowOptions options = new Window.WindowOptions();
            options.BWn = Window.WindowAnchor2.Standard;
            options.BWO = 0.0f;
            options.BWo = 0.0f;
            options.BWP = 640f;
            options.BWp = 480f;
            options.BWQ = Window.WindowAnchor.BWG;
            options.BWq = false;
            options.BWR = false;
            options.BWr = false;
            options.BWs = "MWIN_TEXBUT_NONE";
            options.BWv = null;
            options.BWw = null;
            options.BWT = "MWIN_TEXBUT_NONE";
            options.BWt = "MWIN_FONT_DEFAULT";
            options.BWS = null;
            options.BWV = null;
            options.BWW = null;
            options.BWX = null;
            options.BWx = null;
            options.BWY = null;
            // Forces the Desktop layout on cntr just before the window is added, whatever layout
            // the caller set.
            cntr.SetLayout(DisplayProfile.Layout.Desktop);
            this.MainWindow = cntr.AddWindow("MainWin", in options);
            if (this.MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            this.MainWindow.A(1f, 1f, 1f, 1f);
            this.MainWindow.A(1f, 1f);
            this.MainWindow.A(TextRenderer.HorizontalAlign.None);
            this.MainWindow.B(0.0f, 0.0f);
            // A failed widget build is only logged; the window is still kept, attached and
            // returned.
            if (!this.AddControls(this.MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Only this IsDesktop check depends on the profile; the DLC dialog's window skips this
            // step.
            if (this.Manager.ScreenMetrics.IsDesktop)
            {
                this.MainWindow.A(true, true);
            }
            // Attaching the dialog is the last step, after all widgets exist.
            this.MainWindow.A((Control)this);
            return this.MainWindow;
        }

        /// <summary>
        /// Creates the seventeen widgets on mwin's Bm() in a fixed order and returns true only if
        /// every creation returned non-null. A failure does not stop later creations, so the fields
        /// that did succeed stay usable.
        /// </summary>
        public bool AddControls(Window mwin)
        {
            // Cleared first so that a creation that fails leaves its field null rather than
            // holding a widget from a window built earlier.
            this.RenderPanel = null;
            this.BackPanel = null;
            this.CameraLabel = null;
            this.RestoreButton = null;
            this.CurrentText = null;
            this.FromXField = null;
            this.CenterFromXButton = null;
            this.FromYField = null;
            this.FromZField = null;
            this.DistanceField = null;
            this.HeightField = null;
            this.SideField = null;
            this.CenterSideButton = null;
            this.FovField = null;
            this.FovDefaultButton = null;
            this.AspectField = null;
            this.AspectDefaultButton = null;
            // Checked after the clearing, so a null window also leaves every widget field null.
            if (mwin == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            // Starts true and is set false by any null result. For example, if only FovField
            // fails, the other sixteen are still created and configured, and the method returns
            // false.
            bool flag = true;
            // Each widget follows one pattern: create it through Bm() with its arguments, then, if
            // it is non-null, call a("Main"), B, b and A on it, and for most widgets also C with a
            // "Cameras_" string.
            this.RenderPanel = mwin.Bm().A("RenderBg", Button.ButtonKind.Space, "Back3", "", 335f, 105f, 290f, 270f);
            if (this.RenderPanel != null)
            {
                this.RenderPanel.a("Main");
                this.RenderPanel.B(1f, 1f, 1f, 0.8f);
                this.RenderPanel.b(1f, 1f);
                this.RenderPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            this.BackPanel = mwin.Bm().A("Bg", Button.ButtonKind.Space, "Back1", " ", 15f, 105f, 300f, 305f);
            if (this.BackPanel != null)
            {
                this.BackPanel.a("Main");
                this.BackPanel.B(1f, 1f, 1f, 0.8f);
                this.BackPanel.b(1f, 1f);
                this.BackPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            // CameraLabel gets E(true) and larger b values, 1.3, than the other widgets.
            this.CameraLabel = mwin.Bm().A("CameraText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Camera", 20f, 110f, 78f, 20f);
            if (this.CameraLabel != null)
            {
                this.CameraLabel.E(true);
                this.CameraLabel.a("Main");
                this.CameraLabel.B(1f, 1f, 1f, 0.8f);
                this.CameraLabel.b(1.3f, 1.3f);
                this.CameraLabel.A(TextRenderer.HorizontalAlign.None);
                this.CameraLabel.C("Cameras_CameraText");
            }
            else
            {
                flag = false;
            }
            this.RestoreButton = mwin.Bm().A("Restore", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Default", 245f, 112f, 60f, 20f);
            if (this.RestoreButton != null)
            {
                this.RestoreButton.a("Main");
                this.RestoreButton.B(1f, 1f, 1f, 0.7f);
                this.RestoreButton.b(0.9f, 0.9f);
                this.RestoreButton.A(TextRenderer.HorizontalAlign.Centre);
                this.RestoreButton.C("Cameras_Restore");
            }
            else
            {
                flag = false;
            }
            // CurrentText is created with ButtonKind.Star and empty text, and gets no C call.
            this.CurrentText = mwin.Bm().A("Current", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 25f, 140f, 280f, 25f);
            if (this.CurrentText != null)
            {
                this.CurrentText.a("Main");
                this.CurrentText.B(1f, 1f, 1f, 0.8f);
                this.CurrentText.b(1f, 1f);
                this.CurrentText.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            this.FromXField = mwin.Bm().A("FromX", "MWIN_TEXBUT_DEFAULT", "Look From X", 25f, 185f, 210f, 25f);
            if (this.FromXField != null)
            {
                this.FromXField.a("Main");
                this.FromXField.B(1f, 1f, 1f, 0.7f);
                this.FromXField.b(0.9f, 0.9f);
                ((Button)this.FromXField).A(TextRenderer.HorizontalAlign.Centre);
                this.FromXField.C("Cameras_FromX");
            }
            else
            {
                flag = false;
            }
            this.CenterFromXButton = mwin.Bm().A("CenterFromX", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Center", 245f, 185f, 60f, 25f);
            if (this.CenterFromXButton != null)
            {
                this.CenterFromXButton.a("Main");
                this.CenterFromXButton.B(1f, 1f, 1f, 0.7f);
                this.CenterFromXButton.b(0.9f, 0.9f);
                this.CenterFromXButton.A(TextRenderer.HorizontalAlign.Centre);
                this.CenterFromXButton.C("Cameras_CenterFromX");
            }
            else
            {
                flag = false;
            }
            this.FromYField = mwin.Bm().A("FromY", "MWIN_TEXBUT_DEFAULT", "Look From Y", 25f, 215f, 210f, 25f);
            if (this.FromYField != null)
            {
                this.FromYField.a("Main");
                this.FromYField.B(1f, 1f, 1f, 0.7f);
                this.FromYField.b(0.9f, 0.9f);
                ((Button)this.FromYField).A(TextRenderer.HorizontalAlign.Centre);
                this.FromYField.C("Cameras_FromY");
            }
            else
            {
                flag = false;
            }
            this.FromZField = mwin.Bm().A("FromZ", "MWIN_TEXBUT_DEFAULT", "Look From Z", 25f, 245f, 210f, 25f);
            if (this.FromZField != null)
            {
                this.FromZField.a("Main");
                this.FromZField.B(1f, 1f, 1f, 0.7f);
                this.FromZField.b(0.9f, 0.9f);
                ((Button)this.FromZField).A(TextRenderer.HorizontalAlign.Centre);
                this.FromZField.C("Cameras_FromZ");
            }
            else
            {
                flag = false;
            }
            this.DistanceField = mwin.Bm().A("Distance", "MWIN_TEXBUT_DEFAULT", "Distance", 25f, 280f, 210f, 25f);
            if (this.DistanceField != null)
            {
                this.DistanceField.a("Main");
                this.DistanceField.B(1f, 1f, 1f, 0.7f);
                this.DistanceField.b(0.9f, 0.9f);
                ((Button)this.DistanceField).A(TextRenderer.HorizontalAlign.Centre);
                this.DistanceField.C("Cameras_Distance");
            }
            else
            {
                flag = false;
            }
            this.HeightField = mwin.Bm().A("Height", "MWIN_TEXBUT_DEFAULT", "Height", 25f, 310f, 210f, 25f);
            if (this.HeightField != null)
            {
                this.HeightField.a("Main");
                this.HeightField.B(1f, 1f, 1f, 0.7f);
                this.HeightField.b(0.9f, 0.9f);
                ((Button)this.HeightField).A(TextRenderer.HorizontalAlign.Centre);
                this.HeightField.C("Cameras_Height");
            }
            else
            {
                flag = false;
            }
            // SideField and CenterSideButton get no C call. Their numeric arguments, 318.45 and
            // 412.41 with 0, differ from the 25 and 245 pattern of the other rows.
            this.SideField = mwin.Bm().A("Side", "MWIN_TEXBUT_DEFAULT", "Side", 318.45f, 0.0f, 91.51f, 25f);
            if (this.SideField != null)
            {
                this.SideField.a("Main");
                this.SideField.B(1f, 1f, 1f, 0.7f);
                this.SideField.b(0.9f, 0.9f);
                ((Button)this.SideField).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            this.CenterSideButton = mwin.Bm().A("CenterSide", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Center", 412.41f, 0.0f, 40.99f, 25f);
            if (this.CenterSideButton != null)
            {
                this.CenterSideButton.a("Main");
                this.CenterSideButton.B(1f, 1f, 1f, 0.7f);
                this.CenterSideButton.b(0.9f, 0.9f);
                this.CenterSideButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            this.FovField = mwin.Bm().A("Fov", "MWIN_TEXBUT_DEFAULT", "Field of View", 25f, 345f, 210f, 25f);
            if (this.FovField != null)
            {
                this.FovField.a("Main");
                this.FovField.B(1f, 1f, 1f, 0.7f);
                this.FovField.b(0.9f, 0.9f);
                ((Button)this.FovField).A(TextRenderer.HorizontalAlign.Centre);
                this.FovField.C("Cameras_Fov");
            }
            else
            {
                flag = false;
            }
            this.FovDefaultButton = mwin.Bm().A("FovDefault", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Default", 245f, 345f, 60f, 25f);
            if (this.FovDefaultButton != null)
            {
                this.FovDefaultButton.a("Main");
                this.FovDefaultButton.B(1f, 1f, 1f, 0.7f);
                this.FovDefaultButton.b(0.9f, 0.9f);
                this.FovDefaultButton.A(TextRenderer.HorizontalAlign.Centre);
                this.FovDefaultButton.C("Cameras_FovDefault");
            }
            else
            {
                flag = false;
            }
            this.AspectField = mwin.Bm().A("Aspect", "MWIN_TEXBUT_DEFAULT", "Aspect", 25f, 375f, 210f, 25f);
            if (this.AspectField != null)
            {
                this.AspectField.a("Main");
                this.AspectField.B(1f, 1f, 1f, 0.7f);
                this.AspectField.b(0.9f, 0.9f);
                ((Button)this.AspectField).A(TextRenderer.HorizontalAlign.Centre);
                this.AspectField.C("Cameras_Aspect");
            }
            else
            {
                flag = false;
            }
            this.AspectDefaultButton = mwin.Bm().A("AspectDefault", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Default", 245f, 375f, 60f, 25f);
            if (this.AspectDefaultButton != null)
            {
                this.AspectDefaultButton.a("Main");
                this.AspectDefaultButton.B(1f, 1f, 1f, 0.7f);
                this.AspectDefaultButton.b(0.9f, 0.9f);
                this.AspectDefaultButton.A(TextRenderer.HorizontalAlign.Centre);
                this.AspectDefaultButton.C("Cameras_AspectDefault");
            }
            else
            {
                flag = false;
            }
            // One message covers every failure; which widgets failed shows only as null fields.
            if (!flag)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears every widget field together with CamerasGroup and MainWindow, but not Manager or
        /// window, so it can run before BindContext in the constructors.
        /// </summary>
        public override void OnLoad()
        {
            this.CamerasGroup = null;
            this.MainWindow = null;
            this.RenderPanel = null;
            this.BackPanel = null;
            this.CameraLabel = null;
            this.RestoreButton = null;
            this.CurrentText = null;
            this.FromXField = null;
            this.CenterFromXButton = null;
            this.FromYField = null;
            this.FromZField = null;
            this.DistanceField = null;
            this.HeightField = null;
            this.SideField = null;
            this.CenterSideButton = null;
            this.FovField = null;
            this.FovDefaultButton = null;
            this.AspectField = null;
            this.AspectDefaultButton = null;
        }
    }
}
