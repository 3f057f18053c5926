/*
 * Builds a file chooser layout in a workspace collection and a window both named "GetFile": a
 * frame, a title, drive and file lists, a directory line, a preview area, and OK and Cancel
 * buttons. The flow matches the other dialogs: the constructors clear fields through OnLoad and
 * bind a host, then OnHostReady runs CreateFileGroup, CreateWindow and AddControls in turn. No
 * handler is implemented, so no drive, directory or file is listed or chosen here, and the
 * directory line starts as "unset".
 */
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Boards
{
    public class FileChooserDialog : Control
    {
        /// <summary>
        /// Taken from the bound window's Profile. CreateWindow reads its ScreenMetrics, so a window
        /// must be bound before OnHostReady.
        /// </summary>
        public DisplayProfile Manager;
        /// <summary>
        /// Holds the "GetFile" collection once CreateFileGroup gets one; null otherwise.
        /// </summary>
        public WindowWorkspace FileGroup;
        public Window FileWindow;
        /// <summary>
        /// FileFrame is the only PushButton field; it comes from Bm().C rather than Bm().A.
        /// </summary>
        public PushButton FileFrame;
        public Button TitleText;
        /// <summary>
        /// The two lists are the only widgets created with ButtonKind.Slash.
        /// </summary>
        public Button DrivesList;
        public Button FilesList;
        public Button OkButton;
        public Button DirText;
        public Button PreviewPanel;
        public Button CancelButton;

        /// <summary>
        /// Clears fields through OnLoad before binding sc, so the window and Manager set by
        /// BindContext are kept.
        /// </summary>
        public FileChooserDialog(WindowManager mwinp, ScreenHost sc)
          : base(mwinp, sc)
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
        /// Same steps, with only a host for the base constructor.
        /// </summary>
        public FileChooserDialog(ScreenHost sc)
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
        /// Hides the base method with new, so it runs only through a FileChooserDialog reference;
        /// it refreshes window and Manager on each call.
        /// </summary>
        public new void BindContext(ScreenHost sc)
        {
            // LogCondition only records the failure. A null host still throws on the
            // lines that follow.
            Log2.LogCondition(sc != null && sc.GetWindow() != null, "");
            base.BindContext(sc);
            this.window = sc.GetWindow();
            this.Manager = this.window != null ? this.window.Profile : null;
        }

        /// <summary>
        /// Binds sc and returns its A result for msgk and this dialog.
        /// </summary>
        public new bool ShowWithOptions(ScreenHost sc, ScreenId msgk)
        {
            Log2.LogCondition(sc != null, "");
            this.BindContext(sc);
            return sc.A(msgk, this);
        }

        public override void OnData(object obj)
        {
        }

        public override void OnRedraw()
        {
        }

        public override void OnEvent(InputEvent notice)
        {
        }

        /// <summary>
        /// Returns false for every button, OK and Cancel included.
        /// </summary>
        public override bool OnCommand(Button ctrl, Button.ButtonSnapshot e)
        {
            return false;
        }

        /// <summary>
        /// Returns false for a null mwinp or when CreateFileGroup returns null.
        /// </summary>
        public override bool OnHostReady(WindowManager mwinp)
        {
            if (mwinp == null)
            {
                Log2.LogStep("No mwinp");
                return false;
            }
            if (this.CreateFileGroup(mwinp, mwinp.N()) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a "GetFile" collection to d, falling back to mwinp.N() when d is null, then builds
        /// the window. The collection is kept even if CreateWindow returns null.
        /// </summary>
        public WindowWorkspace CreateFileGroup(WindowManager mwinp, PopupCollectionManager d)
        {
            this.FileGroup = null;
            if (mwinp == null)
            {
                Log2.LogStep("No mwinp");
                return null;
            }
            PopupCollectionManager collections;
            if (d != null)
            {
                collections = d;
            }
            else
            {
                collections = mwinp.N();
                if (collections == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            WindowWorkspace group = collections.AddCollection("GetFile");
            if (group != null)
            {
                bool flag = false;
                // Overridden by the SetLayout(Desktop) that CreateWindow makes next on the same
                // collection.
                group.SetLayout(mwinp.b());
                // Both branches build the same window.
                if (mwinp.b() == DisplayProfile.Layout.Desktop)
                {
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
                Log2.LogStep("Could not create collection 'GetFile'");
                return null;
            }
            this.FileGroup = group;
            return group;
        }

        /// <summary>
        /// True for any layout when he is non-null, regardless of how many of the eight widgets
        /// AddControls created.
        /// </summary>
        public bool ApplyLayout(DisplayProfile.Layout layout, Window he)
        {
            if (he == null)
            {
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
        /// Uses the same options as the camera dialog's window, but adds the window under the name
        /// "GetFile" instead of "MainWin".
        /// </summary>
        public Window CreateWindow(WindowWorkspace cntr)
        {
            // Cleared first so that a failed AddWindow leaves FileWindow null.
            this.FileWindow = null;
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
            cntr.SetLayout(DisplayProfile.Layout.Desktop);
            // FileWindow plays the role that MainWindow plays in the other two dialogs.
            this.FileWindow = cntr.AddWindow("GetFile", in options);
            if (this.FileWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            this.FileWindow.A(1f, 1f, 1f, 1f);
            this.FileWindow.A(1f, 1f);
            this.FileWindow.A(TextRenderer.HorizontalAlign.None);
            this.FileWindow.B(0.0f, 0.0f);
            // Widget failures are only logged; the window is still attached and returned.
            if (!this.AddControls(this.FileWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // Manager must be non-null here; on a desktop screen the window also gets A(true,
            // true).
            if (this.Manager.ScreenMetrics.IsDesktop)
            {
                this.FileWindow.A(true, true);
            }
            this.FileWindow.A((Control)this);
            return this.FileWindow;
        }

        /// <summary>
        /// Creates eight widgets on mwin's Bm() and returns true only if none came back null. A
        /// failure, for example of PreviewPanel, still lets Cancel and the rest be created.
        /// </summary>
        public bool AddControls(Window mwin)
        {
            // Cleared first so that a failed creation leaves null, not a widget from an earlier
            // window.
            this.FileFrame = null;
            this.TitleText = null;
            this.DrivesList = null;
            this.FilesList = null;
            this.OkButton = null;
            this.DirText = null;
            this.PreviewPanel = null;
            this.CancelButton = null;
            if (mwin == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool flag = true;
            // The frame's alignment call casts to Button so that it binds to Button's A.
            this.FileFrame = mwin.Bm().C("Frame1", "MWIN_TEXBUT_DEFAULT", "", 40f, 30f, 560f, 420f);
            if (this.FileFrame != null)
            {
                this.FileFrame.a("Main");
                this.FileFrame.B(1f, 1f, 1f, 0.8f);
                this.FileFrame.b(1f, 1f);
                ((Button)this.FileFrame).A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }

            // Only the title gets E(true) and the larger b values, 1.3.
            this.TitleText = mwin.Bm().A("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Choose File", 170f, 40f, 300f, 20f);
            if (this.TitleText != null)
            {
                this.TitleText.E(true);
                this.TitleText.a("Main");
                this.TitleText.B(1f, 1f, 1f, 0.8f);
                this.TitleText.b(1.3f, 1.3f);
                this.TitleText.A(TextRenderer.HorizontalAlign.Centre);
                this.TitleText.C("GetFile_Title");
            }
            else
            {
                flag = false;
            }
            this.DrivesList = mwin.Bm().A("Drives", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 55f, 105f, 85f, 295f);
            if (this.DrivesList != null)
            {
                this.DrivesList.a("Main");
                this.DrivesList.B(1f, 1f, 1f, 0.8f);
                this.DrivesList.b(1f, 1f);
                this.DrivesList.A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                flag = false;
            }
            this.FilesList = mwin.Bm().A("Files", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 145f, 105f, 305f, 295f);
            if (this.FilesList != null)
            {
                this.FilesList.a("Main");
                this.FilesList.B(1f, 1f, 1f, 0.8f);
                this.FilesList.b(1f, 1f);
                this.FilesList.A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                flag = false;
            }
            // OK and Cancel use the shared strings "Common_ButtonOk" and "Popup_Cancel" rather
            // than "GetFile_" ones.
            this.OkButton = mwin.Bm().A("Ok", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 235f, 410f, 70f, 25f);
            if (this.OkButton != null)
            {
                this.OkButton.a("Main");
                this.OkButton.B(1f, 1f, 1f, 0.8f);
                this.OkButton.b(1f, 1f);
                this.OkButton.A(TextRenderer.HorizontalAlign.Centre);
                this.OkButton.C("Common_ButtonOk");
            }
            else
            {
                flag = false;
            }
            // DirText starts with the literal text "unset", and nothing in this class replaces it.
            this.DirText = mwin.Bm().A("Dir", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "unset", 55f, 75f, 400f, 25f);
            if (this.DirText != null)
            {
                this.DirText.a("Main");
                this.DirText.B(1f, 1f, 1f, 0.8f);
                this.DirText.b(1f, 1f);
                this.DirText.A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                flag = false;
            }
            // The preview area uses the style string "Black" and has no C call.
            this.PreviewPanel = mwin.Bm().A("Preview", Button.ButtonKind.Space, "Black", "", 460f, 170f, 125f, 140f);
            if (this.PreviewPanel != null)
            {
                this.PreviewPanel.a("Main");
                this.PreviewPanel.B(1f, 1f, 1f, 0.8f);
                this.PreviewPanel.b(1f, 1f);
                this.PreviewPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            this.CancelButton = mwin.Bm().A("Cancel", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Cancel", 335f, 410f, 70f, 25f);
            if (this.CancelButton != null)
            {
                this.CancelButton.a("Main");
                this.CancelButton.B(1f, 1f, 1f, 0.8f);
                this.CancelButton.b(1f, 1f);
                this.CancelButton.A(TextRenderer.HorizontalAlign.Centre);
                this.CancelButton.C("Popup_Cancel");
            }
            else
            {
                flag = false;
            }


            // One log line covers all failures; the failed widgets show as null fields.
            if (!flag)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the collection, the window and the eight widget fields, leaving Manager and
        /// window to BindContext.
        /// </summary>
        public override void OnLoad()
        {
            this.FileGroup = null;
            this.FileWindow = null;
            this.FileFrame = null;
            this.TitleText = null;
            this.DrivesList = null;
            this.FilesList = null;
            this.OkButton = null;
            this.DirText = null;
            this.PreviewPanel = null;
            this.CancelButton = null;
        }
    }
}
