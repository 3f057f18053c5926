using System;
using System.Collections.Generic;
using Utilities;

namespace App.Widgets
{
    /// <summary>
    /// A modal alert window which displays a message and custom controls.
    /// </summary>
    public partial class DialogWindow
    {
        #region PUBLIC

        /// <summary>
        /// A window info.
        /// </summary>
        public class DialogInfo
        {
            public bool Closable;

            /// <summary>
            /// Our window message.
            /// </summary>
            public string Message;

            /// <summary>
            /// The window dimensions. A negative X or Y centers the window on the screen.
            /// </summary>
            public Engine.IDimension Bounds;

            /// <summary>
            /// Our background colour.
            /// </summary>
            public Engine.ColourRGB Background;

            /// <summary>
            /// The default constructor.
            /// </summary>
            public DialogInfo()
            {
                Bounds = new Engine.IDimension(-1, -1, 400, 300);
                Background = new Engine.ColourRGB(0.94f, 0.94f, 0.94f); //just a standard background colour. 
            }
        }

        public const int ButtonLimit = 10;

        public const int ButtonDefault = 8;

        /// <summary>
        /// A callback function for a button.
        /// </summary>
        public delegate void ActionCallback();

        /// <summary>
        /// A callback function for a selector.
        /// </summary>
        public delegate void SelectionCallback(int buttonNum);

        /// <summary>
        /// A callback function which is regularly called.
        /// </summary>
        public delegate bool LoopCondition();

        /// <summary>
        /// A callback function which returns the label of the specified button.
        /// </summary>
        public delegate string TextProvider(int buttonNum);

        /// <summary>
        /// A callback function for a toggle.
        /// </summary>
        public delegate void ToggleCallback(bool buttonPressed);

        /// <summary>
        /// A callback function for a button press.
        /// </summary>
        public delegate void ResultCallback(int buttonNum);

        /// <summary>
        /// The text alignments.
        /// </summary>
        public enum TextAlignment : int
        {
            Left = 0,
            Right = 1,
            Center = 2,
        }

        /// <summary>
        /// The control types.
        /// </summary>
        public enum ControlKind : int
        {
            Message = 0,
            Text = 1, //static text
            Button = 2, //push button
            Image = 3,
            Toggle = 4,
            Spacer = 5,
            Selector = 6,
            Checkbox = 7,
        }

        /// <summary>
        /// Return the number of controls.
        /// </summary>
        public int ButtonCount()
        {
            return m_lButtons.Count;
        }

        /// <summary>
        /// Return the control with the given index, or null.
        /// </summary>
        public ButtonInfo GetButton(int i)
        {
            if (i < 0 || i >= m_lButtons.Count)
            {
                return null;
            }
            return m_lButtons[i];
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DialogWindow()
        {
            m_ratioGui = 1f;
            m_dimGui = new Engine.IDimension();
            m_lButtons = new List<ButtonInfo>();
            m_l = new MenuModel();
        }

        ~DialogWindow()
        {
            // The finalizer releases the native alert if the owner never called CloseWindow.
            if (m_bWindowCreated == true)
            {
                CloseWindow();
            }
            m_bWindowCreated = false;
        }

        /// <summary>
        /// Add a menu. Must be called before the window is created.
        /// </summary>
        /// <param name="sTitle">In: The menu title.</param>
        /// <returns>The index of the menu, or -1 on failure.</returns>
        public int AddMenu(string sTitle)
        {
            // Menus are only recorded before creation; after that the call fails with -1.
            if (m_bWindowCreated)
            {
                Log2.LogStep("Call before creating window.");
                return -1;
            }
            // A null or empty title is rejected, so every stored menu has a title.
            if (sTitle == null || sTitle.Length == 0)
            {
                Log2.LogNoteD(null);
                return -1;
            }
            MenuItem l = new MenuItem() { Title = sTitle };
            m_l.Items.Add(l);
            return m_l.Items.Count - 1;
        }

        /// <summary>
        /// Add an option to a menu. Must be called before the window is created.
        /// </summary>
        /// <param name="iN">In: The menu index.</param>
        /// <param name="sLabel">In: The option text.</param>
        /// <param name="nValue">In: The option value.</param>
        /// <returns>The index of the option, or -1 on failure.</returns>
        public int AddMenuOption(int iN, string sLabel, int nValue)
        {
            if (m_bWindowCreated)
            {
                Log2.LogStep("Call before creating window.");
                return -1;
            }
            // The menu index must come from an earlier AddMenu call.
            if (iN < 0 || iN >= m_l.Items.Count)
            {
                Log2.LogNoteD(null);
                return -1;
            }
            MenuOption l = new MenuOption() { Text = sLabel, Value = nValue };
            m_l.Items[iN].Options.Add(l);
            return m_l.Items[iN].Options.Count - 1;
        }

        /// <summary>
        /// Set which function will handle a button press.
        /// </summary>
        /// <param name="f">In: The callback function.</param>
        public void SetResultCallback(ResultCallback f)
        {
            m_cbButton = f;
        }

        /// <summary>
        /// Create the window.
        /// </summary>
        /// <param name="info">In: The window info.</param>
        /// <param name="butName">In: The label of the first button. Or null.</param>
        /// <param name="fctButton1">In: The callback for the first button. Or null.</param>
        /// <returns>True if the window could be created.</returns>
        public bool CreateWindow(DialogInfo info, string butName = null, ActionCallback fctButton1 = null)
        {
            // A null info or a second creation is refused before any state changes.
            if (!Log2.IsEnabledFor(info != null, "No info specified")) return false;
            if (!Log2.IsEnabledFor(!m_bWindowCreated, "Window already created")) return false;
            m_ratioGui = 1f;
            System.Nullable<Engine.Dimension> dimScreen = null;
            dimScreen = DisplayProfile.ScreenDimensions();
            var dim = info.Bounds;

            if (dimScreen.HasValue)
            {
                //fit the window to the screen
                if (dim.W > dimScreen.Value.W) dim.W = (int)dimScreen.Value.W;
                if (dim.H > dimScreen.Value.H) dim.H = (int)dimScreen.Value.H;
                // A negative X or Y centres the window. Example: screen 1440 wide, window 400
                // gives X = (1440 - 400) / 2 = 520.
                if (dim.X < 0) dim.X = (int)((dimScreen.Value.W - dim.W) / 2f);
                if (dim.Y < 0) dim.Y = (int)((dimScreen.Value.H - dim.H) / 2f);
                // Runs after width is clamped, so a window that would run past the right or bottom
                // edge is pushed back onto the screen; X ends up at 0 or more.
                if (dim.X + dim.W > dimScreen.Value.W) dim.X = (int)dimScreen.Value.W - dim.W;
                if (dim.Y + dim.H > dimScreen.Value.H) dim.Y = (int)dimScreen.Value.H - dim.H;

                // m_ratioGui was just reset to 1, so this call leaves dim unchanged; scaling only
                // takes effect if the ratio is above 1.
                ScaleBounds("Win", ref dim, (int)dimScreen.Value.W, (int)dimScreen.Value.H, false);
            }
            m_dimGui = dim;
            // m_dimGui must be set first because InternCreate sizes the accessory view from it.
            if (!InternCreate(info, butName, fctButton1)) return false;
            // The control list is cleared only after native creation succeeds, so control indices
            // start at 0 for each new window and a failed creation leaves the old list alone.
            m_lButtons.Clear();
            m_bWindowCreated = true;
            return true;
        }

        /// <summary>
        /// Return the current window size.
        /// </summary>
        /// <param name="w">Out: Width.</param>
        /// <param name="h">Out: Height.</param>
        /// <returns>True if there is a window.</returns>
        public bool GetWindowSize(out int w, out int h)
        {
            if (!Log2.IsEnabledFor(m_bWindowCreated, "No window"))
            {
                w = 0;
                h = 0;
                return false;
            }
            w = m_dimGui.W;
            h = m_dimGui.H;
            return true;
        }

        /// <summary>
        /// If the ratio is above 1f, scale the bounds. Not intended for the user to call.
        /// </summary>
        /// <param name="typeS">In: Information about the control type.</param>
        /// <param name="dim">In: The coordinate. The ratio will be applied.</param>
        /// <param name="xG">In: The window width.</param>
        /// <param name="yG">In: The window height.</param>
        /// <param name="bPosOnly">In: True == scale the position relative to the origin, false == relative to the center.</param>
        private void ScaleBounds(string typeS, ref Engine.IDimension dim, float xG, float yG, bool bPosOnly)
        {
            // A ratio of 1 or below means no scaling, so bounds pass through unchanged.
            if (m_ratioGui <= 1f) return;
            dim.W = (int)(dim.W * m_ratioGui);
            dim.H = (int)(dim.H * m_ratioGui);
            if (!bPosOnly)
            {
                float x, y;
                // Centre-relative scaling: the distance from the window centre is scaled, so with
                // width 400, X 100 and ratio 2 the distance 100 becomes 200 and X becomes 0.
                x = xG / 2f - dim.X;
                y = yG / 2f - dim.Y;
                x *= m_ratioGui;
                y *= m_ratioGui;
                // Negative coordinates are left alone so the centring rule still applies to them
                // later.
                if (dim.X >= 0) dim.X = (int)(xG / 2f - x);
                if (dim.Y >= 0) dim.Y = (int)(yG / 2f - y);
            }
            else
            {
                // Origin-relative scaling simply multiplies the position; with X 50 and ratio 1.5,
                // X becomes 75.
                if (dim.X >= 0) dim.X = (int)(dim.X * m_ratioGui);
                if (dim.Y >= 0) dim.Y = (int)(dim.Y * m_ratioGui);
            }
        }

        /// <summary>
        /// Run the modal window loop until it is stopped or the timed function returns false.
        /// </summary>
        /// <param name="timerDelaySec">In: The seconds (decimal value!) between calls of the timed function.</param>
        /// <param name="fCallbackTimed">In: The function run every timerDelaySec seconds or null then we only wait for user input. If the function returns false, the loop is stopped.</param>
        /// <returns>True on success.</returns>
        public bool RunLoop(double timerDelaySec = 0, LoopCondition fCallbackTimed = null)
        {
            if (!m_bWindowCreated)
            {
                Log2.LogNoteF(null);
                return false;
            }

            // Blocks until the modal loop ends, either from the user, StopLoop or the timed
            // callback returning false.
            if (!NewWindowLoopTimed(timerDelaySec, fCallbackTimed))
            {
                Log2.LogStep("Could not run window loop.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stop a window loop. After that, you probably want to close the window with CloseWindow().
        /// </summary>
        /// <returns>True on success.</returns>
        public bool StopLoop()
        {
            if (!m_bWindowCreated)
            {
                Log2.LogNoteF(null);
                return false;
            }
            if (!InternStopModal())
            {
                Log2.LogStep("Could not stop window loop.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// True if there is an open window.
        /// </summary>
        /// <returns>True if the alert has been created.</returns>
        public bool IsAlertCreated()
        {
            if (!m_bWindowCreated) return false;
            return InternIsCreated();
        }

        /// <summary>
        /// Free the window.
        /// </summary>
        public void CloseWindow()
        {
            if (!Log2.IsEnabledFor(m_bWindowCreated, "No window")) return;
            InternDestruct();
            m_bWindowCreated = false;
        }

        /// <summary>
        /// Add another control.
        /// </summary>
        /// <param name="type">In: The control type.</param>
        /// <param name="dim">In: The control dimensions. The coordinates are for the left top corner.</param>
        /// <param name="label">In: The text displayed by the control. Or null.</param>
        /// <returns>The index of the control if success, -1 if failure.</returns>
        public int AddControl(ControlKind type, Engine.IDimension dim, string label)
        {
            if (!Log2.IsEnabledFor(m_bWindowCreated, "No window")) return -1;
            // Works on a copy so the caller's dimension is not changed by the clamping below.
            var dim2 = dim;
            if (dim2.W > m_dimGui.W) dim2.W = m_dimGui.W;
            if (dim2.H > m_dimGui.H) dim2.H = m_dimGui.H;
            // A negative X or Y centres the control in the window. Example: window 400 wide,
            // control 100 gives X = 150.
            if (dim2.X < 0) dim2.X = (int)(m_dimGui.W / 2f - dim2.W / 2f);
            if (dim2.Y < 0) dim2.Y = (int)(m_dimGui.H / 2f - dim2.H / 2f);
            // Keeps the control inside the window after the width and height were clamped to it.
            if (dim2.X + dim2.W > m_dimGui.W) dim2.X = m_dimGui.W - dim2.W;
            if (dim2.Y + dim2.H > m_dimGui.H) dim2.Y = m_dimGui.H - dim2.H;

            // Positions are scaled from the window origin, not its centre, because they are
            // relative to the window.
            ScaleBounds(label, ref dim2, m_dimGui.W, m_dimGui.H, true);

            var b = new ButtonInfo
            {
                Type = type,
                Bounds = dim2,
            };
            // The entry is added before the native control so InternAddButton can look it up by
            // its index; on failure it stays in the list and -1 is returned.
            m_lButtons.Add(b);
            if (!InternAddButton(type, label, m_lButtons.Count - 1))
            {
                return -1;
            }
            // The index is the position in m_lButtons and is what every other control method
            // takes.
            return m_lButtons.Count - 1; //means success.
        }

        public int AddMessage(in Engine.IDimension dim, string label)
        {
            return AddControl(ControlKind.Message, dim, label);
        }

        public int AddTextField(in Engine.IDimension dim, string label, TextAlignment al)
        {
            int idx = AddControl(ControlKind.Text, dim, label);
            if (idx < 0) return -1;
            // The return of SetAlignment is not checked, so a failed alignment still returns the
            // index.
            SetAlignment(idx, al);
            return idx;
        }

        public int AddPushButton(in Engine.IDimension dim, string label, ActionCallback fnc)
        {
            int idx = AddControl(ControlKind.Button, dim, label);
            if (idx < 0) return -1;
            SetPushAction(idx, fnc);
            return idx;
        }

        public int AddImage(in Engine.IDimension dim, string label)
        {
            int idx = AddControl(ControlKind.Image, dim, label);
            if (idx < 0) return -1;
            return idx;
        }

        public int AddToggle(in Engine.IDimension dim, int len, string ph, ToggleCallback cb)
        {
            // Toggle, selector and checkbox controls are created without a label; their helper
            // setters always return false, so these methods return -1 after adding the control.
            int idx = AddControl(ControlKind.Toggle, dim, "");
            if (idx < 0) return -1;

            if (!SetNumericText(idx, len, ph)) return -1;

            SetToggleHandler(idx, cb);
            return idx;
        }

        public int AddSelector(in Engine.IDimension dim, int len, string ph, SelectionCallback cb)
        {
            int idx = AddControl(ControlKind.Selector, dim, "");
            if (idx < 0) return -1;

            if (!SetItemText(idx, len, ph)) return -1;

            SetSelectionHandler(idx, cb);
            return idx;
        }

        public int AddCheckbox(in Engine.IDimension dim, string label)
        {
            int idx = AddControl(ControlKind.Checkbox, dim, "");
            if (idx < 0) return -1;
            if (!SetControlHint(idx, label)) return -1;
            return idx;
        }

        /// <summary>
        /// Show or hide a control. Not supported; returns false.
        /// </summary>
        /// <param name="nButton">In: The control.</param>
        /// <param name="bEnable">In: true == show, false == hide.</param>
        /// <returns>True on success.</returns>
        public bool SetChecked(int nButton, bool bEnable)
        {
            // Validates the window and index, then always fails because showing and hiding is not
            // supported.
            if (!m_bWindowCreated || nButton < 0 || nButton >= m_lButtons.Count)
            {
                Log2.LogNoteF(null);
                return false;
            }
            var b = m_lButtons[nButton];

            Log2.LogNoteM(null);
            return false;
        }

        public bool ShowControl(int nButton)
        {
            return SetChecked(nButton, true);
        }

        public bool HideControl(int nButton)
        {
            return SetChecked(nButton, false);
        }

        /// <summary>
        /// Set new text for a control. Updates the control.
        /// </summary>
        /// <param name="nButton">In: The control id.</param>
        /// <param name="str">In: The text displayed on the control. Or null for no text.</param>
        /// <returns>True on success.</returns>
        public bool SetControlText(int nButton, string str)
        {
            if (!m_bWindowCreated || nButton < 0 || nButton >= m_lButtons.Count)
            {
                Log2.LogNoteF(null);
                return false;
            }
            var b = m_lButtons[nButton];

            return InternButtonSetNewText(nButton, str);
        }

        /// <summary>
        /// Set the alignment of the text.
        /// </summary>
        /// <param name="nButton">In: The control id.</param>
        /// <param name="al">In: The alignment.</param>
        /// <returns>True on success.</returns>
        public bool SetAlignment(int nButton, TextAlignment al)
        {
            if (!m_bWindowCreated || nButton < 0 || nButton >= m_lButtons.Count)
            {
                Log2.LogNoteF(null);
                return false;
            }
            var b = m_lButtons[nButton];

            return InternButtonSetAlignment(nButton, al);
        }

        public bool SetPushAction(int nButton, ActionCallback cb)
        {
            if (!m_bWindowCreated || nButton < 0 || nButton >= m_lButtons.Count)
            {
                Log2.LogNoteF(null);
                return false;
            }
            var b = m_lButtons[nButton];
            // Only push buttons store an action; Button_activated calls it on press.
            if (!Log2.IsEnabledFor(b.Type == ControlKind.Button, "Not a push button")) return false;
            b.Action = cb;
            return true;
        }

        public bool EnableControl(int nButton)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetNumericText(int nButton, int nLength, string sPlaceholder)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetToggleHandler(int nButton, ToggleCallback cb)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetStateFlags(int nButton, bool bEnable, bool bSetEnable)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool FocusControl(int nButton)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetTextWrapping(int nButton, string str, bool bModifyRect)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool RemoveControl(int nButton)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetItemText(int nButton, int nButton2, string str)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetTextProvider(int nButton, int nButton2, TextProvider cb)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetSelectionHandler(int nButton, SelectionCallback cb)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetBoolHandler(int nButton, ToggleCallback cb)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetControlTag(int nButton, int nButton2)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool TryGetValue(int nButton, ref int pnVal)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public bool SetControlLabel(int nButton, string sLabel)
        {
            Log2.LogNoteM(null);
            return false;
        }

        public int GetControlState(int nButton)
        {
            Log2.LogNoteM(null);
            return 0;
        }

        public bool SetControlHint(int nButton, string sLabel)
        {
            Log2.LogNoteM(null);
            return false;
        }

        #endregion //PUBLIC
    }
}
