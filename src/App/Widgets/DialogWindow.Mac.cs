/*
 * Builds and drives the macOS form of the dialog with AppKit: an NSAlert whose accessory view
 * hosts the custom controls. InternCreate must run first, because it makes the alert and the
 * enclosing view that InternAddButton places controls into. NewWindowLoopTimed then blocks in the
 * alert's modal session, and an optional System.Timers timer calls the loop condition. A false
 * result from that condition, or a call to InternStopModal, aborts the session. m_bLoopRunning is
 * the shared flag that keeps the create, run, stop and destroy paths from overlapping, and
 * InternDestruct releases the timer and the alert.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using System.Collections.Generic;
using System.Timers;
using Utilities;

namespace App.Widgets
{
    /// <summary>
    /// The macOS implementation of DialogWindow.
    /// </summary>
    public partial class DialogWindow
    {
        #region PRIVATE
        /// <summary>
        /// A stored control.
        /// </summary>
        public class ButtonInfo
        {
            /// <summary>
            /// The control type.
            /// </summary>
            public ControlKind Type;

            /// <summary>
            /// The control dimensions.
            /// </summary>
            public Engine.IDimension Bounds;

            /// <summary>
            /// The push button callback function. May be null.
            /// </summary>
            public ActionCallback Action;

            public int Index;

            public ToggleCallback ToggleHandler;

            public bool Checked;

            public Engine.SByteHolder StateHolder;

            public int Id;

            public SelectionCallback SelectionHandler;

            public ToggleCallback ValueHandler;

            public int Revision;

            public Engine.IntHolder ValueHolder;

            public Engine.SByteHolder FlagHolder;

            /// <summary>
            /// The native control.
            /// </summary>
            public NSView View;

            /// <summary>
            /// Allocates the bounds and the three holders, so a freshly built ButtonInfo never has
            /// null holder fields, even when an object initializer only sets Type and Bounds.
            /// </summary>
            public ButtonInfo()
            {
                Bounds = new Engine.IDimension();
                StateHolder = new Engine.SByteHolder(0);
                ValueHolder = new Engine.IntHolder();
                FlagHolder = new Engine.SByteHolder(0);
            }
        }

        /// <summary>
        /// A menu option.
        /// </summary>
        private class MenuOption
        {
            public string Text;
            public int Value;
        }

        /// <summary>
        /// A menu.
        /// </summary>
        private class MenuItem
        {
            public string Title;
            public List<MenuOption> Options;

            public MenuItem()
            {
                this.Options = new List<MenuOption>();
            }
        }

        /// <summary>
        /// The menus.
        /// </summary>
        private class MenuModel
        {
            public List<MenuItem> Items;

            public MenuModel()
            {
                this.Items = new List<MenuItem>();
            }
        }

        /// <summary>
        /// The vertical offset of static text controls.
        /// </summary>
        private const int TextOffsetY = 3;

        /// <summary>
        /// True if the window has been created.
        /// </summary>
        private bool m_bWindowCreated;

        /// <summary>
        /// The window dimensions and position.
        /// </summary>
        private Engine.IDimension m_dimGui;

        /// <summary>
        /// The scale factor applied to control bounds.
        /// </summary>
        private float m_ratioGui;

        /// <summary>
        /// The list of controls.
        /// </summary>
        private List<ButtonInfo> m_lButtons;

        private MenuModel m_l;

        /// <summary>
        /// The button press callback (or null).
        /// </summary>
        private ResultCallback m_cbButton;

        /// <summary>
        /// True if the window loop is currently running.
        /// </summary>
        private bool m_bLoopRunning;

        /// <summary>
        /// This callback - if not null - is called periodically while in the modal loop. If it returns false, the modal loop is exited.
        /// </summary>
        private LoopCondition m_cbTimedCall;

        /// <summary>
        /// The timer for modal timed calls.
        /// </summary>
        private Timer m_timerTimedCall;

        /// <summary>
        /// The alert that backs the window; it is null before InternCreate and after
        /// InternDestruct, and InternIsCreated reports exactly this.
        /// </summary>
        private NSAlert m_dialog;

        /// <summary>
        /// The alert's accessory view and the parent of every added control; it shares the alert's
        /// lifetime and is cleared together with it.
        /// </summary>
        private NSView m_viewEnclosing;

        /// <summary>
        /// Refuses to run while a modal session is active or when an alert already exists, so one
        /// DialogWindow owns at most one alert at a time. It reads m_dimGui, so CreateWindow must
        /// assign the fitted bounds before calling it.
        /// </summary>
        private bool InternCreate(DialogInfo info, string butName, ActionCallback fctButton1)
        {
            // The callback is copied into a local, and the button's Activated handler below
            // captures that local.
            ActionCallback fnc = fctButton1;
            if (m_bLoopRunning)
            {
                Log2.LogStep("Modal running.");
                return false;
            }
            try
            {
                if (m_dialog != null)
                {
                    Log2.LogStep("Already exists.");
                    return false;
                }
                m_dialog = new NSAlert();
                m_dialog.MessageText = info.Message;
                m_dialog.Window.Title = "";

                // The accessory view takes the window's width and height from m_dimGui, with its
                // origin at 0,0, so control positions are relative to the view.
                CGRect r = new CGRect(0, 0, m_dimGui.W, m_dimGui.H);

                m_viewEnclosing = new NSView(r);
                m_viewEnclosing.WantsLayer = true;
                m_viewEnclosing.Layer.BackgroundColor = new CGColor(0.8f, 0.803f, 0.801f);
                m_dialog.AccessoryView = m_viewEnclosing;
                // A first button is added when a label or a callback is given; the callback may
                // still be null, in which case pressing it does nothing.
                if (!String.IsNullOrEmpty(butName) || fnc != null)
                {
                    NSButton button1 = m_dialog.AddButton(butName);
                    button1.Activated += delegate {
                        fnc?.Invoke();
                    };
                }
                return true;
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, null);
                return false;
            }
        }

        /// <summary>
        /// Start a modal loop. Return when it is aborted. Uses System.Timers.
        /// </summary>
        /// <param name="timerDelaySec">In: The seconds (decimal value!) between calls of the timed function.</param>
        /// <param name="fCallbackTimed">In: The function run every specified seconds, or null then we only wait for user input. If the function returns false, the loop is aborted.</param>
        /// <returns>True on success.</returns>
        private bool NewWindowLoopTimed(double timerDelaySec, LoopCondition fCallbackTimed)
        {
            // Four preconditions are checked in order: the window must be created, the alert must
            // exist, and no modal session may already be running. Each failure logs and returns
            // false without touching the timer.
            if (!Log2.IsEnabledFor(m_bWindowCreated, "No window")) return false;
            if (m_dialog == null)
            {
                Log2.LogStep("No alert.");
                return false;
            }
            if (m_bLoopRunning == true)
            {
                Log2.LogStep("Modal already running.");
                return false;
            }
            try
            {
                m_cbTimedCall = fCallbackTimed;
                // Any timer left over from an earlier loop is stopped and disposed before a new
                // one is made, so at most one timer ever calls OnTimedEvent.
                if (m_timerTimedCall != null)
                {
                    m_timerTimedCall.Stop();
                    m_timerTimedCall.Dispose();
                    m_timerTimedCall = null;
                }
                if (m_cbTimedCall != null)
                {
                    // The Timer interval is in milliseconds; for example, 0.25 seconds becomes 250
                    // ms. The interval must be positive, so a zero delay with a non-null callback
                    // makes the constructor throw, and the catch below returns false.
                    m_timerTimedCall = new Timer(timerDelaySec * 1000.0);
                    m_timerTimedCall.Elapsed += OnTimedEvent;
                    m_timerTimedCall.AutoReset = true;
                    m_timerTimedCall.Enabled = true;
                }
                // The flag is set before RunModal, which blocks until the modal session ends.
                // While the session runs, InternStopModal can see the flag and call AbortModal.
                m_bLoopRunning = true;
                m_dialog.RunModal();
                m_bLoopRunning = false;
                // Once RunModal returns, the timer and the callback are torn down, so no timed
                // call fires after the loop has ended.
                if (m_timerTimedCall != null) //in case the user stops the loop from a timed callback function.
                {
                    m_timerTimedCall.Stop();
                    m_timerTimedCall.Dispose();
                    m_timerTimedCall = null;
                }
                m_cbTimedCall = null;
                return true;
            }
            catch (Exception ex)
            {
                // The error path releases the same state as the normal path, leaving m_cbTimedCall
                // and m_timerTimedCall null. m_bLoopRunning is not reset here.
                m_cbTimedCall = null;
                if (m_timerTimedCall != null)
                {
                    m_timerTimedCall.Stop();
                    m_timerTimedCall.Dispose();
                    m_timerTimedCall = null;
                }
                Log2.LogException(ex, null);
                return false;
            }
        }

        /// <summary>
        /// The timer callback called during the modal loop - if set.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // The timer's Elapsed event is raised on a thread-pool thread, so this method can
            // still be entered after the callback has been cleared; in that case it only logs and
            // returns.
            if (m_cbTimedCall == null)
            {
                Log2.LogNoteH(null);
                return;
            }
            // A false result from the loop condition disposes the timer so that no further ticks
            // arrive, then ends the session. The stop is called with false, so an already finished
            // loop is not reported as an error.
            if (!m_cbTimedCall())
            {
                if (m_timerTimedCall != null)
                {
                    m_timerTimedCall.Stop();
                    m_timerTimedCall.Dispose();
                    m_timerTimedCall = null;
                }
                InternStopModal(false);
            }
        }

        /// <summary>
        /// Stop the modal loop.
        /// </summary>
        /// <returns>True on success.</returns>
        private bool InternStopModal()
        {
            if (m_dialog == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            if (!InternStopModal(true)) return false;
            return true;
        }

        /// <summary>
        /// Shared stop logic. When bAssertFatalIfNotRunning is false and no loop is running, it
        /// returns true, so the timer and teardown paths can call it freely. Otherwise it aborts
        /// the application's modal session and clears the running flag.
        /// </summary>
        private bool InternStopModal(bool bAssertFatalIfNotRunning)
        {
            if (m_dialog == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            if (m_bLoopRunning == false)
            {
                if (bAssertFatalIfNotRunning)
                {
                    Log2.LogStep("Modal is not running.");
                    return false;
                }
                return true;
            }
            NSApplication.SharedApplication.AbortModal();
            m_bLoopRunning = false;
            return true;
        }

        private bool InternIsCreated()
        {
            if (m_dialog != null) return true;
            return false;
        }

        /// <summary>
        /// Takes an index that is already in m_lButtons, because AddControl appends the ButtonInfo
        /// before it calls this method. The native control is made from that entry's bounds and
        /// stored back into it.
        /// </summary>
        private bool InternAddButton(ControlKind type, string label, int id)
        {

            // The handler below captures the id copy, so a button's Activated event is dispatched
            // to its own index in Button_activated.
            var id2 = id;

            if (m_viewEnclosing == null)
            {
                Log2.LogNoteR(null);
                return false;
            }

            ref var bl = ref m_lButtons[id2].Bounds;

            CGRect rect = new CGRect(new CGPoint(bl.X, bl.Y), new CGSize(bl.W, bl.H));
            // Converts a top-left y into AppKit's bottom-up frame coordinates. For example, with a
            // view 300 high, a control 20 high at y 10 gets frame y 300 - 20 - 10 = 270.
            rect.Y = m_viewEnclosing.Frame.Bottom - bl.H - bl.Y;

            NSView control = null;
            switch (type)
            {
                // Only Text and Button produce a native control here. Message, Image, Selector,
                // Checkbox and unknown kinds log and return false, so AddControl returns -1 for
                // them while their ButtonInfo stays in the list.
                case ControlKind.Message:
                    Log2.LogNoteM(null);
                    return false;
                case ControlKind.Text:
                    // Shifts static text up by TextOffsetY points, since a larger y is higher in
                    // these coordinates.
                    rect.Y += TextOffsetY;
                    var text = new NSTextField() { Frame = rect };
                    text.StringValue = label;
                    text.Editable = false;
                    text.DrawsBackground = false;
                    text.Bezeled = false;
                    text.Selectable = false;
                    control = text;
                    break;
                case ControlKind.Button:
                    var button = new NSButton() { Frame = rect, Title = label };
                    button.Activated += delegate { Button_activated(id2); }; ;
                    control = button;
                    break;
                case ControlKind.Image:
                    Log2.LogNoteM(null);
                    return false;
                case ControlKind.Toggle:
                    // A Toggle is passed on as a Selector with the same index, so it returns
                    // whatever the Selector case returns.
                    return InternAddButton(ControlKind.Selector, label, id2);
                case ControlKind.Selector:
                    Log2.LogNoteM(null);
                    return false;
                case ControlKind.Checkbox:
                    Log2.LogNoteM(null);
                    return false;
                default:
                    Log2.LogStep("Unknown button type: " + type);
                    return false;
            }
            if (control == null)
            {
                Log2.LogNoteH(null);
                return false;
            }
            // The control is shown only after it has been attached to the enclosing view, and it
            // is recorded in View so that later text and alignment changes can find it.
            m_viewEnclosing.AddSubview(control);
            m_lButtons[id2].View = control;
            return true;
        }

        /// <summary>
        /// The object callback of buttons.
        /// </summary>
        /// <param name="buttonNum">In: The button number from AddControl().</param>
        private void Button_activated(int buttonNum)
        {
            // Rejects indices outside the list, since the handler only knows the number it
            // captured.
            if (buttonNum < 0 || buttonNum >= m_lButtons.Count)
            {
                Log2.LogStep("Bad buttonNum: " + buttonNum);
                return;
            }

            var b = m_lButtons[buttonNum];
            // Only push buttons run a callback, and Action may be null. Every other kind logs and
            // returns.
            if (b.Type == ControlKind.Button)
            {
                b.Action?.Invoke();
            }
            else if (b.Type == ControlKind.Selector)
            {
                Log2.LogNoteM(null);
                return;
            }
            else
            {
                Log2.LogNoteM(null);
                return;
            }
        }

        private bool InternButtonSetNewText(int nButton, string label)
        {
            // The checks here (window created, valid index, native view present) run on the
            // calling thread; only the text change itself is dispatched to the main thread.
            if (!m_bWindowCreated || nButton < 0 || nButton >= m_lButtons.Count)
            {
                Log2.LogNoteF(null);
                return false;
            }
            var b = m_lButtons[nButton];
            if (b.View == null)
            {
                Log2.LogStep("No control");
                return false;
            }
            bool bSuccess = true;

            using (var pool = new NSAutoreleasePool())
            {
                pool.BeginInvokeOnMainThread(delegate
                {
                    try
                    {
                        // The cast follows the kind, matching what InternAddButton created:
                        // NSButton for Button, NSTextField for Text. A cast that fails would be
                        // caught below and reported as failure.
                        if (b.Type == ControlKind.Button)
                        {
                            var ctl = (NSButton)b.View;
                            ctl.Title = label;
                        }
                        else if (b.Type == ControlKind.Text)
                        {
                            var ctl = (NSTextField)b.View;
                            ctl.StringValue = label;
                        }
                        else if (b.Type == ControlKind.Image)
                        {
                            Log2.LogNoteM(null);
                            bSuccess = false;
                        }
                        else
                        {
                            Log2.LogStep("Only supported for push button, static and edit text buttons");
                            bSuccess = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log2.LogException(ex, null);
                        bSuccess = false;
                    }
                });
            }
            return bSuccess;
        }

        private bool InternButtonSetAlignment(int nButton, TextAlignment al)
        {
            if (!m_bWindowCreated || nButton < 0 || nButton >= m_lButtons.Count)
            {
                Log2.LogNoteF(null);
                return false;
            }
            var b = m_lButtons[nButton];
            if (b.View == null)
            {
                Log2.LogStep("No control");
                return false;
            }
            bool bSuccess = true;

            using (var pool = new NSAutoreleasePool())
            {
                pool.BeginInvokeOnMainThread(delegate
                {
                    try
                    {
                        if (b.Type == ControlKind.Button)
                        {
                            var ctl = (NSButton)b.View;
                            // Maps the alignment: Center and Right map directly, and any other
                            // value, Left included, becomes left alignment. The same mapping is
                            // used for text fields below.
                            if (al == TextAlignment.Center)
                            {
                                ctl.Alignment = NSTextAlignment.Center;
                            }
                            else if (al == TextAlignment.Right)
                            {
                                ctl.Alignment = NSTextAlignment.Right;
                            }
                            else
                            {
                                ctl.Alignment = NSTextAlignment.Left;
                            }
                        }
                        else if (b.Type == ControlKind.Text)
                        {
                            var ctl = (NSTextField)b.View;
                            if (al == TextAlignment.Center)
                            {
                                ctl.Alignment = NSTextAlignment.Center;
                            }
                            else if (al == TextAlignment.Right)
                            {
                                ctl.Alignment = NSTextAlignment.Right;
                            }
                            else
                            {
                                ctl.Alignment = NSTextAlignment.Left;
                            }
                        }
                        else if (b.Type == ControlKind.Image)
                        {
                            Log2.LogNoteM(null);
                            bSuccess = false;
                        }
                        else
                        {
                            Log2.LogStep("Only supported for push button, static and edit text buttons");
                            bSuccess = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log2.LogException(ex, null);
                        bSuccess = false;
                    }
                });
            }
            return bSuccess;
        }

        /// <summary>
        /// Tears down in a fixed order: first the timed callback and the timer, so no tick can call
        /// into a half-destroyed dialog, then the modal session, then the alert.
        /// </summary>
        private void InternDestruct()
        {

            m_cbTimedCall = null;
            if (m_timerTimedCall != null)
            {
                m_timerTimedCall.Stop();
                m_timerTimedCall.Dispose();
                m_timerTimedCall = null;
            }
            InternStopModal(false); //may be called after the modal has returned, so we don't request an error.
            if (m_dialog != null)
            {
                // Disposing the alert drops the accessory view with it, so both references are
                // cleared together, and InternCreate may then build a new alert.
                m_dialog.Dispose();
                m_dialog = null;
                m_viewEnclosing = null;
            }
        }
        #endregion //PRIVATE
    }
}
