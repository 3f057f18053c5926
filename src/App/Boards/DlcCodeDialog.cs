/*
 * Builds a DLC code entry panel in a workspace collection named "DlcCode": one window with
 * labelled name and code boxes, a note, an Activate button and a Paste button. It follows the
 * camera panel's flow: the constructors clear fields through OnLoad and bind a host, and
 * OnHostReady runs CreateCodeGroup, which runs CreateWindow, which runs AddControls. Unlike that
 * panel, CreateWindow never reads Manager, and its window options carry title and back-button
 * text. The handlers are empty and OnCommand returns false, so entered text is not read and no
 * code is redeemed in this class.
 */
using System.Diagnostics.CodeAnalysis;
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Boards
{
    public class DlcCodeDialog : Control
    {
        /// <summary>
        /// Filled from the bound window's Profile, but nothing in this class reads it after that.
        /// </summary>
        public DisplayProfile Manager;
        /// <summary>
        /// Holds the "DlcCode" collection after a CreateCodeGroup call that got one; it is null
        /// after any early return or OnLoad.
        /// </summary>
        public WindowWorkspace DlcCodeGroup;
        public Window MainWindow;
        /// <summary>
        /// BackPanel through PasteButton are the twelve widgets AddControls creates, in declaration
        /// order.
        /// </summary>
        public Button BackPanel;
        public Button HeadingText;
        public Button InnerPanel;
        public Button FirstNameLabel;
        public Button LastNameLabel;
        public Button CodeLabel;
        public Button FullVersionNote;
        /// <summary>
        /// The three entry boxes are the only widgets created with ButtonKind.Comma.
        /// </summary>
        public Button FirstNameBox;
        public Button LastNameBox;
        public Button CodeBox;
        public Button RedeemButton;
        public Button PasteButton;
    
        /// <summary>
        /// Same order as the other dialogs: clear Manager, run OnLoad, bind sc when given, then
        /// take Manager from window.
        /// </summary>
        public DlcCodeDialog(WindowManager mwinp, ScreenHost sc)
          : base(mwinp, sc)
        {
            this.Manager = null;
            this.OnLoad();
            if (sc != null)
            {
                this.BindContext(sc);
            }
            // This also sets Manager when sc is null but the base constructor left a window.
            if (this.window != null)
            {
                this.Manager = this.window.Profile;
            }
        }
    
        /// <summary>
        /// Same steps, without a WindowManager for the base constructor.
        /// </summary>
        public DlcCodeDialog(ScreenHost sc)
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
        /// Declared with new, not override: a call through a Control reference reaches the base
        /// version and leaves Manager as it was.
        /// </summary>
        public new void BindContext(ScreenHost sc)
        {
            // LogCondition only records a failed check. Execution goes on, and a null host
            // still throws on the lines below.
            Log2.LogCondition(sc != null && sc.GetWindow() != null, "");
            base.BindContext(sc);
            this.window = sc.GetWindow();
            // Null when the host has no window.
            this.Manager = this.window != null ? this.window.Profile : null;
        }
    
        /// <summary>
        /// Binds first so that window and Manager match sc, then returns the host's A result for
        /// msgk and this dialog.
        /// </summary>
        public new bool ShowWithOptions(ScreenHost sc, ScreenId msgk)
        {
            Log2.LogCondition(sc != null, "");
            this.BindContext(sc);
            return sc.A(msgk, this);
        }
    
        /// <summary>
        /// OnData ignores obj, so data sent to this dialog is dropped.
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
    
        /// <summary>
        /// Every command is answered false, including Redeem and Paste presses.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822", Justification = "Reviewed. Suppression is OK here.")]
        public override bool OnCommand(Button ctrl, Button.ButtonSnapshot e)
        {
            return false;
        }
    
        /// <summary>
        /// True only when CreateCodeGroup returned a collection.
        /// </summary>
        public override bool OnHostReady(WindowManager mwinp)
        {
            if (mwinp == null)
            {
                Log2.LogStep("No mwinp");
                return false;
            }
            // A null from mwinp.N() is retried once inside CreateCodeGroup before giving up.
            if (this.CreateCodeGroup(mwinp, mwinp.N()) == null)
            {
                return false;
            }
            return true;
        }
    
        /// <summary>
        /// Same steps as CreateCameraGroup, with the collection named "DlcCode"; the group is
        /// stored and returned even if CreateWindow returned null.
        /// </summary>
        public WindowWorkspace CreateCodeGroup(WindowManager mwinp, PopupCollectionManager d)
        {
            this.DlcCodeGroup = null;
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
            WindowWorkspace group = collections.AddCollection("DlcCode");
            if (group != null)
            {
                bool flag = false;
                // Superseded by the SetLayout(Desktop) call inside CreateWindow, which runs after
                // it on the same collection.
                group.SetLayout(mwinp.b());
                // Both branches make the same call, so the layout value does not change which
                // window is built.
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
                Log2.LogStep("Could not create collection 'DlcCode'");
                return null;
            }
            this.DlcCodeGroup = group;
            return group;
        }
    
        /// <summary>
        /// Returns true for every layout when he is non-null, whether or not AddControls managed to
        /// create all twelve widgets.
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
        /// Adds "MainWin" with options that, unlike those of the camera and file dialogs, set BWo
        /// to 30, BWp to 450, BWq and BWr to true, and give BWS, BWV, BWX and BWx the strings "DLC
        /// Code", "Back", "DlcCode_Title" and "Common_ButtonGoBack".
        /// </summary>
        public Window CreateWindow(WindowWorkspace cntr)
        {
            this.MainWindow = null;
            Window.WindowOptions options = new Window.WindowOptions();
            options.BWn = Window.WindowAnchor2.Standard;
            options.BWO = 0.0f;
            options.BWo = 30f;
            options.BWP = 640f;
            options.BWp = 450f;
            options.BWQ = Window.WindowAnchor.BWG;
            options.BWq = true;
            options.BWR = false;
            options.BWr = true;
            options.BWs = "MWIN_TEXBUT_DEFAULT";
            options.BWv = "MWIN_TEXBUT_DEFAULT";
            options.BWw = null;
            options.BWT = "MWIN_TEXBUT_NONE";
            options.BWt = "Main";
            options.BWS = "DLC Code";
            options.BWV = "Back";
            options.BWW = null;
            options.BWX = "DlcCode_Title";
            options.BWx = "Common_ButtonGoBack";
            options.BWY = null;
            // Desktop is forced here, after CreateCodeGroup applied the manager's layout.
            cntr.SetLayout(DisplayProfile.Layout.Desktop);
            this.MainWindow = cntr.AddWindow("MainWin", in options);
            if (this.MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            // The window is given 0.7 as the fourth value and HorizontalAlign.Centre, where the
            // camera and file windows use 1 and None.
            this.MainWindow.A(1f, 1f, 1f, 0.7f);
            this.MainWindow.A(1f, 1f);
            this.MainWindow.A(TextRenderer.HorizontalAlign.Centre);
            this.MainWindow.B(0.0f, 0.0f);
            // A partial widget build is only logged, and there is no IsDesktop step, so this
            // method works with Manager null.
            if (!this.AddControls(this.MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            this.MainWindow.A((Control) this);
            return this.MainWindow;
        }
    
        /// <summary>
        /// Creates the twelve widgets in order. Any null result sets the flag false, but later
        /// widgets are still created, so if CodeBox fails the other eleven exist and the method
        /// returns false.
        /// </summary>
        public bool AddControls(Window mwin)
        {
            // Cleared first so that failed creations leave null instead of widgets from an earlier
            // window.
            this.BackPanel = null;
            this.HeadingText = null;
            this.InnerPanel = null;
            this.FirstNameLabel = null;
            this.LastNameLabel = null;
            this.CodeLabel = null;
            this.FullVersionNote = null;
            this.FirstNameBox = null;
            this.LastNameBox = null;
            this.CodeBox = null;
            this.RedeemButton = null;
            this.PasteButton = null;
            if (mwin == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            bool flag = true;
            // BackPanel uses the style "Back1" and InnerPanel uses "Back3"; both have empty text
            // and no C call.
            this.BackPanel = mwin.Bm().A("Bg", Button.ButtonKind.Space, "Back1", "", 80f, 10f, 480f, 295f);
            if (this.BackPanel != null)
            {
                this.BackPanel.a("Main");
                this.BackPanel.B(1f, 1f, 1f, 0.7f);
                this.BackPanel.b(1f, 1f);
                this.BackPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            // The heading and name labels pass C strings prefixed "Upgrades_" and "Reg_", while
            // the code-specific widgets use "DlcCode_".
            this.HeadingText = mwin.Bm().A("Heading", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Enter the code you received when you purchased:", 115f, 15f, 410f, 35f);
            if (this.HeadingText != null)
            {
                this.HeadingText.a("Main");
                this.HeadingText.B(1f, 1f, 1f, 0.7f);
                this.HeadingText.b(1f, 1f);
                this.HeadingText.A(TextRenderer.HorizontalAlign.Centre);
                this.HeadingText.C("Upgrades_EnterCodeDetails");
            }
            else
            {
                flag = false;
            }
            this.InnerPanel = mwin.Bm().A("Bg2", Button.ButtonKind.Space, "Back3", "", 95f, 60f, 460f, 160f);
            if (this.InnerPanel != null)
            {
                this.InnerPanel.a("Main");
                this.InnerPanel.B(1f, 1f, 1f, 0.7f);
                this.InnerPanel.b(1f, 1f);
                this.InnerPanel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                flag = false;
            }
            // The three labels use right alignment and end with a second, four-argument b call
            // after C.
            this.FirstNameLabel = mwin.Bm().A("FirstNameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "First Name:", 105f, 80f, 80f, 30f);
            if (this.FirstNameLabel != null)
            {
                this.FirstNameLabel.a("Main");
                this.FirstNameLabel.B(1f, 1f, 1f, 0.7f);
                this.FirstNameLabel.b(1f, 1f);
                this.FirstNameLabel.A(TextRenderer.HorizontalAlign.Right);
                this.FirstNameLabel.C("Reg_EnterKeyFirstName");
                this.FirstNameLabel.b(1f, 1f, 1f, 0.7846167f);
            }
            else
            {
                flag = false;
            }
            this.LastNameLabel = mwin.Bm().A("LastNameText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Last Name:", 105f, 125f, 80f, 30f);
            if (this.LastNameLabel != null)
            {
                this.LastNameLabel.a("Main");
                this.LastNameLabel.B(1f, 1f, 1f, 0.7f);
                this.LastNameLabel.b(1f, 1f);
                this.LastNameLabel.A(TextRenderer.HorizontalAlign.Right);
                this.LastNameLabel.C("Reg_EnterKeyLastName");
                this.LastNameLabel.b(1f, 1f, 1f, 0.7846167f);
            }
            else
            {
                flag = false;
            }
            this.CodeLabel = mwin.Bm().A("CodeText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Code:", 105f, 170f, 80f, 30f);
            if (this.CodeLabel != null)
            {
                this.CodeLabel.a("Main");
                this.CodeLabel.B(1f, 1f, 1f, 0.7f);
                this.CodeLabel.b(1f, 1f);
                this.CodeLabel.A(TextRenderer.HorizontalAlign.Right);
                this.CodeLabel.C("DlcCode_Code");
                this.CodeLabel.b(1f, 1f, 1f, 0.7846167f);
            }
            else
            {
                flag = false;
            }
            // The note is named "FullVersionName" and keyed "DlcCode_FullVersionName"; it uses
            // E(true) and unequal b values, 0.75 and 0.9.
            this.FullVersionNote = mwin.Bm().A("FullVersionName", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Note: If you copy the code in your email you can paste it here using the paste button.", 87.5f, 225f, 465f, 20f);
            if (this.FullVersionNote != null)
            {
                this.FullVersionNote.E(true);
                this.FullVersionNote.a("Main");
                this.FullVersionNote.B(1f, 1f, 1f, 0.7f);
                this.FullVersionNote.b(0.75f, 0.9f);
                this.FullVersionNote.A(TextRenderer.HorizontalAlign.Centre);
                this.FullVersionNote.C("DlcCode_FullVersionName");
                this.FullVersionNote.b(1f, 1f, 1f, 0.6307715f);
            }
            else
            {
                flag = false;
            }
            this.FirstNameBox = mwin.Bm().A("FirstName", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 190f, 80f, 160f, 30f);
            if (this.FirstNameBox != null)
            {
                // Only the first-name box gets aV(), and it is called before the shared a, B, b, A
                // sequence.
                this.FirstNameBox.aV();
                this.FirstNameBox.a("Main");
                this.FirstNameBox.B(1f, 1f, 1f, 0.7f);
                this.FirstNameBox.b(0.9f, 0.9f);
                this.FirstNameBox.A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                flag = false;
            }
            this.LastNameBox = mwin.Bm().A("LastName", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 190f, 125f, 160f, 30f);
            if (this.LastNameBox != null)
            {
                this.LastNameBox.a("Main");
                this.LastNameBox.B(1f, 1f, 1f, 0.7f);
                this.LastNameBox.b(0.9f, 0.9f);
                this.LastNameBox.A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                flag = false;
            }
            this.CodeBox = mwin.Bm().A("Code", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 190f, 170f, 355f, 30f);
            if (this.CodeBox != null)
            {
                this.CodeBox.a("Main");
                this.CodeBox.B(1f, 1f, 1f, 0.7f);
                this.CodeBox.b(0.9f, 0.9f);
                this.CodeBox.A(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                flag = false;
            }
            // Activate is stored as RedeemButton under the name "Redeem"; because OnCommand
            // returns false, its press does nothing in this class.
            this.RedeemButton = mwin.Bm().A("Redeem", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Activate", 260f, 260f, 120f, 30f);
            if (this.RedeemButton != null)
            {
                this.RedeemButton.a("Main");
                this.RedeemButton.B(1f, 1f, 1f, 0.7f);
                this.RedeemButton.b(1f, 1f);
                this.RedeemButton.A(TextRenderer.HorizontalAlign.Centre);
                this.RedeemButton.C("DlcCode_Redeem");
            }
            else
            {
                flag = false;
            }
            // Paste is the last widget and, like the note, gets E(true).
            this.PasteButton = mwin.Bm().A("Paste", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Paste", 495f, 145f, 45f, 20f);
            if (this.PasteButton != null)
            {
                this.PasteButton.E(true);
                this.PasteButton.a("Main");
                this.PasteButton.B(1f, 1f, 1f, 0.7f);
                this.PasteButton.b(0.9f, 0.9f);
                this.PasteButton.A(TextRenderer.HorizontalAlign.Centre);
                this.PasteButton.C("DlcCode_Paste");
            }
            else
            {
                flag = false;
            }
            // One log line covers any number of failures.
            if (!flag)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }
    
        /// <summary>
        /// Resets the collection, the window and all twelve widget fields; Manager and window are
        /// left for BindContext.
        /// </summary>
        public override void OnLoad()
        {
            this.DlcCodeGroup = null;
            this.MainWindow = null;
            this.BackPanel = null;
            this.HeadingText = null;
            this.InnerPanel = null;
            this.FirstNameLabel = null;
            this.LastNameLabel = null;
            this.CodeLabel = null;
            this.FullVersionNote = null;
            this.FirstNameBox = null;
            this.LastNameBox = null;
            this.CodeBox = null;
            this.RedeemButton = null;
            this.PasteButton = null;
        }
    }
}
