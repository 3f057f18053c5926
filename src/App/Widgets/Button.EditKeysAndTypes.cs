/*
 * Handles text editing for Button: keyboard keys move the caret, delete characters, or start and
 * end editing, and clipboard text can be inserted at the caret. Gamepad buttons and analog axis
 * input are turned into key codes and passed to HandleKeyCommand2. Paste, Backspace and Delete
 * build the new string and hand it to ApplyEdit, which validates it, stores it, enforces
 * MaxLength, moves the caret, may fire an activation request and then raises Changed. All of these
 * work on the shared EditState in State, chiefly Text, CaretIndex and MaxLength, and most editing
 * happens only while IsActive3 is set. The rest declares Button's nested data classes, enums and
 * delegate types.
 */
namespace App.Widgets {
    public partial class Button {
        // Pastes the clipboard text at the caret, with line breaks turned into spaces.
        private bool PasteFromClipboard() {
            // Returns false when there is no usable clipboard text or the edit is rejected, and
            // true once the text is inserted. It also returns true, with nothing inserted, when
            // the field is already full.
            if (!App.Core.Clipboard.HasText())
                return false;

            string s = App.Core.Clipboard.GetText(-1);
            if (Utilities.StringUtil.IsNullOrEmpty(s))
                return false;


            // Convert line breaks to spaces.
            s = s.Replace("\r\n", " ");
            s = s.Replace("\r", " ");
            s = s.Replace("\n", " ");


            // Trim any text that won't fit.
            if (this.State.MaxLength.HasValue && this.State.MaxLength.GetValueOrDefault()>0) {
                int Length = Utilities.TextExtensions.Length(this.State.Text);
                // Once the text has reached the limit, the paste counts as handled but changes
                // nothing.
                if (Length >= this.State.MaxLength.Value) return true;

                if (s.Length + Length > this.State.MaxLength.GetValueOrDefault()) {
                    // Keeps only what fits. For example, with MaxLength 10, existing length 7 and
                    // pasted "abcde", 5 + 7 = 12 exceeds 10, so the paste becomes "abc" (10 - 7 =
                    // 3 characters).
                    s = s.Substring(0, this.State.MaxLength.Value - Length);
                }
            }


            // The caret shift equals the inserted length, so the caret ends up just after the
            // pasted text.
            if (!this.ApplyEdit(
                  this.State.Text.Value.Substring(0, this.State.CaretIndex) + s + this.State.Text.Value.Substring(this.State.CaretIndex)
                , s.Length
                , true
            ))
                return false;

            return true;
        }

        /// <summary>
        /// Central commit step for edits. Text is the complete new string, CursorShiftX is a
        /// relative caret move (null leaves the caret alone), and Param asks for an activation
        /// request after the change. Returns false without changing anything when there is no text
        /// object or the validator rejects the new string.
        /// </summary>
        private bool ApplyEdit(string Text, int? CursorShiftX, bool Param) {
            if (this.State.Text == null) {
                Utilities.Log2.LogNoteR(null);
                return false;
            }
            // The validator sees the whole proposed string before anything is written. A rejection
            // leaves the text, the caret and the listeners untouched.
            if (this.State.Validator != null && !this.State.Validator(Text))
                return false;
            
            
            State.Text.SetValue(Text);
            // The length limit is enforced again here, because some callers, unlike the paste
            // path, do not trim their input first.
            if (State.MaxLength.HasValue && State.MaxLength.GetValueOrDefault()>0 && State.Text.Value.Length > State.MaxLength.Value) {
                State.Text.SetValue(State.Text.Value.Substring(0, State.MaxLength.Value));
            }

            // The caret is moved and clamped only after truncation, so it can never sit past the
            // end of the stored text. For example, a caret at 0 with a shift of -1 stays at 0.
            if (CursorShiftX.HasValue) {
                this.State.CaretIndex += CursorShiftX.GetValueOrDefault();
                if (this.State.CaretIndex < 0) this.State.CaretIndex = 0;
                if (this.State.CaretIndex > State.Text.Value.Length) this.State.CaretIndex = State.Text.Value.Length;
            }


            // The caret display is refreshed before any activation or Changed listener runs, so
            // they see the updated position.
            this.RefreshCaret();
            
            // An activation is sent only when Param is true, RepeatEnabled is set,
            // HasSource(false) succeeds and an action handler exists. The request carries Index
            // -1.
            if (Param) {
                if (this.State.RepeatEnabled)
                if (this.HasSource(false))
                if (this.HasActionHandler()) {
                    ButtonSnapshot Arg = this.CreateRequest();
                    Arg.Index = -1;
                    this.Activate(Arg);
                }
            }
            
            
            // Changed is raised last, after the text, the caret and any activation request have
            // been handled.
            this.RaiseChanged();
            return true;
        }

        // Returns true if the key was handled.
        private bool HandleKeyCommand(Utilities.KeyCode Key) {
            // While not active, Enter activates editing and every other key is left unhandled.
            if (!this.IsActive3 && Key == Utilities.KeyCode.Enter) {
                this.Activate(1);
                return true;
            }
            if (!this.IsActive3) return false;



            // With no text object there is nothing to edit, so the key falls through to other
            // handlers after a log entry.
            if (this.State.Text == null) {
                Utilities.Log2.LogStep("No text");
                return false;
            }
                



            // Enter ends editing with Deactivate(1) and Escape ends it with Deactivate(0). Callers
            // can use the different arguments to tell confirm from cancel.
            if (Key == Utilities.KeyCode.Enter) {
                this.Deactivate(1);
                return true;
            }
            
            if (Key == Utilities.KeyCode.Escape) {
                this.Deactivate(0);
                return true;
            }
            
            // Cursor left.
            if (Key == Utilities.KeyCode.Left) {
                // The caret stops at 0 instead of going negative, but the refresh and Changed
                // event still run at the boundary.
                if (State.CaretIndex > 0) State.CaretIndex--;
                this.RefreshCaret();
                this.RaiseChanged();
                return true;
            }
            // Cursor right.
            if (Key == Utilities.KeyCode.Right) {
                // The caret may equal the text length, which is the slot after the last character.
                if (State.CaretIndex < State.Text.Value.Length) State.CaretIndex++;
                this.RefreshCaret();
                this.RaiseChanged();
                return true;
            }
            // Cursor to start.
            if (Key == Utilities.KeyCode.Home) {
                State.CaretIndex = 0;
                this.RefreshCaret();
                this.RaiseChanged();
                return true;
            }
            // Cursor to end.
            if (Key == Utilities.KeyCode.End) {
                State.CaretIndex = State.Text.Value.Length;
                this.RefreshCaret();
                this.RaiseChanged();
                return true;
            }

            // Delete character to the left.
            if (Key == Utilities.KeyCode.Back) {
                // Backspace at the start of the text is swallowed without an edit.
                if (State.CaretIndex <= 0) return true;

                // Removes the character just before the caret and shifts the caret back by one.
                // For example, with "abc" and the caret at 2, the result is "ac" with the caret at
                // 1.
                this.ApplyEdit(
                      State.Text.Value.Substring(0, State.CaretIndex - 1)
                    + State.Text.Value.Substring(State.CaretIndex)
                    , -1
                    , true
                );
                return true;
            }
            // Delete character to the right.
            if (Key == Utilities.KeyCode.Delete) {
                // Delete at the end of the text is swallowed. Otherwise the character after the
                // caret is removed and the caret stays where it is (shift 0).
                if (State.CaretIndex >= State.Text.Value.Length) return true;
                
                this.ApplyEdit(
                      State.Text.Value.Substring(0, State.CaretIndex)
                    + State.Text.Value.Substring(State.CaretIndex + 1)
                    , 0
                    , true
                );
                return true;
            }
            
            // Up and Down are consumed so that they do not move focus away from the field while
            // editing.
            if (Key == Utilities.KeyCode.Up || Key == Utilities.KeyCode.Down)
                return true;



            return false; // Not handled
        }

        /// <summary>
        /// Maps gamepad input onto editing actions and returns true when the input is consumed. The
        /// caller can then skip its own handling of that input.
        /// </summary>
        private bool HandleInputEvent2(WindowManager.GamepadInput Control) {
            switch (Control.Button) {
                case WindowManager.GamepadButton.A:
                    // A acts on release (IsDown false) but consumes both press and release. If the
                    // field is not active it is treated like a mouse press, otherwise like Enter.
                    if (!Control.IsDown) {
                        if (!this.IsActive3)
                            this.HandleMousePress();
                        else
                            this.HandleKeyCommand2(Utilities.KeyCode.Enter);
                    }
                    return true;
                
                // X and Y are swallowed with no effect.
                case WindowManager.GamepadButton.X:
                case WindowManager.GamepadButton.Y:
                    return true;
                
                case WindowManager.GamepadButton.B:
                    // B is consumed only while the field is active. On release it acts like
                    // Escape.
                    if (!this.IsActive3) return false;
                    if (!Control.IsDown)
                        this.HandleKeyCommand2(Utilities.KeyCode.Escape);
                    return true;
                
                case WindowManager.GamepadButton.DPadLeft:
                case WindowManager.GamepadButton.DPadRight:
                case WindowManager.GamepadButton.DPadUp:
                case WindowManager.GamepadButton.DPadDown:
                    // The D-pad edits only while HasPendingSubmit is true: Left and Right move the
                    // caret, Up jumps to the start and Down jumps to the end, each acting on
                    // press. Otherwise the break leads to the final return false, so the D-pad can
                    // still move focus.
                    if (this.HasPendingSubmit()) {
                        if (Control.IsDown) {
                            if (Control.Button == WindowManager.GamepadButton.DPadLeft) this.HandleKeyCommand2(Utilities.KeyCode.Left);
                            if (Control.Button == WindowManager.GamepadButton.DPadRight) this.HandleKeyCommand2(Utilities.KeyCode.Right);
                            if (Control.Button == WindowManager.GamepadButton.DPadUp) this.HandleKeyCommand2(Utilities.KeyCode.Home);
                            if (Control.Button == WindowManager.GamepadButton.DPadDown) this.HandleKeyCommand2(Utilities.KeyCode.End);
                        }
                        return true;
                    }
                    break;
            
                case WindowManager.GamepadButton.LeftStickLeft:
                case WindowManager.GamepadButton.LeftStickRight:
                case WindowManager.GamepadButton.LeftStickUp:
                case WindowManager.GamepadButton.LeftStickDown:
                    // Left-stick directions use the same mapping as the D-pad, but they are always
                    // consumed, even when no editing is pending.
                    if (Control.IsDown) {
                        if (Control.Button == WindowManager.GamepadButton.LeftStickLeft) this.HandleKeyCommand2(Utilities.KeyCode.Left);
                        if (Control.Button == WindowManager.GamepadButton.LeftStickRight) this.HandleKeyCommand2(Utilities.KeyCode.Right);
                        if (Control.Button == WindowManager.GamepadButton.LeftStickUp) this.HandleKeyCommand2(Utilities.KeyCode.Home);
                        if (Control.Button == WindowManager.GamepadButton.LeftStickDown) this.HandleKeyCommand2(Utilities.KeyCode.End);
                    }
                    return true;
                
                default:
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Treats the axis value as a horizontal stick with a dead zone of ±0.5. For example, -0.7
        /// moves left, 0.7 moves right and 0.3 is ignored and returns false.
        /// </summary>
        private bool HandleAxis2(float Param) {
            if (this.HasPendingSubmit()) {
                if (Param < -0.5f) {
                    // ThrottleRepeat limits how often a held stick repeats a caret move. A
                    // throttled step still returns true, so the axis stays consumed.
                    if (this.ThrottleRepeat(true))
                        this.HandleKeyCommand2(Utilities.KeyCode.Left);
                    return true;
                }
                if (Param > 0.5f) {
                    if (this.ThrottleRepeat(true))
                        this.HandleKeyCommand2(Utilities.KeyCode.Right);
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Ends editing as a cancel (Deactivate(0)) when the field loses focus. On a hybrid phone
        /// or tablet with State.Mode 2, editing stays active.
        /// </summary>
        private void ClearFocusState() {
            if (this.IsActive3) {
                if (!Utilities.DeviceDetector.IsHybridPhoneOrTablet() || this.State.Mode != 2) {
                    Deactivate(0);
                }
            }
        }

        //
        //	NON-CALLBACK EVENTS
        //
        // Used to see if this text box is in focus.
        internal bool IsActive() {
            // Reports the IsActive3 flag that HandleKeyCommand and the gamepad handlers use to
            // decide whether editing is in progress.
            return this.IsActive3;
        }
        // Tells the parent window that the text has changed.
        private void RaiseChanged() {
            // Every caret move and committed edit in this file ends with this event.
            this.RaiseEvent(WindowManager.ControlEvent.Changed);
        }



        /// <summary>
        /// Returns 0 after logging when there is no font. With a window, the string is first passed
        /// through that window's Translate, so the measured width matches the displayed text.
        /// </summary>
        internal static float MeasureText(Utilities.TextRenderer Font, Window T, string S) {
            if (Font == null)
            { Utilities.Log2.LogNoteD(null); return 0; }

            if (T == null) return Font.MeasureTextWidth(S, true, true);
            return Font.MeasureTextWidth(T.Translate(S), true, true);
        }



        /// <summary>
        /// Plain data holder for sizes, colours and meshes. It has no logic.
        /// </summary>
        internal class LabelStyle {
            public float Width;
            public float Height;
            public Engine.ColourRGBA ForeColour, BackColour, BorderColour;
            public Mesh Font, Icon, Overlay;
        }



        /// <summary>
        /// Plain layout settings with a label text. The fields are only stored here.
        /// </summary>
        internal class LayoutOptions {
            public float Spacing;
            public float Indent;
            public float Leading;
            public float Trailing;
            public float Tracking;
            public int RowCount, ColumnCount;
            public bool Wrapped;
            public sbyte Alignment;
            public float Baseline;

            public string Label;
        }



        /// <summary>
        /// Delays a state until a given number of seconds have passed. The countdown starts on the
        /// first IsElapsed call, not at construction.
        /// </summary>
        public class BlinkTimer {
            public float? MinWidth;
            public float? ResolvedMinWidth;
            public float? MaxScale;
            public float? ResolvedMaxScale;
            public Microsoft.Xna.Framework.Vector2? Offset;
            public float Scale;
            public float? ResolvedOffset;
            public bool HasOverride;
            private double elapsedSeconds;
            private System.DateTime? startTime;
            private bool paused;
            
            internal BlinkTimer(
                  float? CyclicPhaseMax
                , float? CyclicPhaseMin
                , Microsoft.Xna.Framework.Vector2? ControlResult
                , double SecondsToReachPhase = 0
                , float PhaseSpeed = 1
            ) {
                // The constructor stores CyclicPhaseMax in MinWidth and CyclicPhaseMin in
                // MaxScale. SecondsToReachPhase becomes the delay that IsElapsed later adds to the
                // current time.
                this.MinWidth = CyclicPhaseMax;
                this.MaxScale = CyclicPhaseMin;
                this.Offset = ControlResult;
                this.Scale = PhaseSpeed;
                this.elapsedSeconds = SecondsToReachPhase;
                this.InitializeOverrides();
            }



            //  Uses the constructor's arguments to set this class' public fields.
            private void InitializeOverrides() {
                // HasOverride becomes true if any of these holds: MinWidth is set and not 1,
                // MaxScale is set and below 1, or Offset is set. For example, MinWidth 1 with
                // MaxScale 0.5 gives ResolvedMinWidth null, ResolvedMaxScale 0.5 and HasOverride
                // true.
                this.HasOverride = false;

                if (MinWidth.HasValue && MinWidth != 1) {
                    this.ResolvedMinWidth = this.MinWidth.Value;
                    this.HasOverride = true;
                }
                else {
                    this.ResolvedMinWidth = null;
                }

                if (this.MaxScale.HasValue && this.MaxScale < 1) {
                    this.ResolvedMaxScale = this.MaxScale.Value;
                    this.HasOverride = true;
                }
                else {
                    this.ResolvedMaxScale = null;
                }

                if (this.Offset.HasValue) {
                    // When Offset is present, only ResolvedOffset 0 is stored, not the vector
                    // itself.
                    this.ResolvedOffset = 0;
                    this.HasOverride = true;
                }
                else {
                    this.ResolvedOffset = null;
                }
            }



            internal bool IsElapsed() {
                // While paused, the countdown is never started. The timer reports elapsed only if
                // a due time was already set and has passed.
                if (this.paused) {
                    if (this.startTime.HasValue) {
                        if (System.DateTime.Now >= this.startTime.GetValueOrDefault())
                            return true;
                    }
                    return false;
                }

                if (!this.startTime.HasValue) {
                    // The due time is set once, on first use, as now plus elapsedSeconds. For
                    // example, a delay of 2 set at 10:00:00 makes IsElapsed true from 10:00:02.
                    this.startTime = System.DateTime.Now.AddSeconds(this.elapsedSeconds);
                }

                if (this.startTime.HasValue && System.DateTime.Now < this.startTime.GetValueOrDefault())
                    return false;
                return true;
            }



            /// <summary>
            /// IsActive is the inverse of IsElapsed, so reading it can start the countdown.
            /// </summary>
            internal bool IsActive => !this.IsElapsed();

            internal void Pause() {
                this.paused = true;
            }
            internal void Resume() {
                this.paused = false;
            }
            /// <summary>
            /// Accept reports whether the timer is paused. When paused or not yet started, the
            /// stored delay is returned. Otherwise the result is the seconds past the due time,
            /// clamped to 0 before it is reached.
            /// </summary>
            internal double GetElapsedSeconds(out bool Accept) {
                Accept = this.paused;

                if (this.paused || !this.startTime.HasValue)
                    return this.elapsedSeconds;

                double Result = (System.DateTime.Now - this.startTime.Value).TotalSeconds;
                if (Result < 0) return 0;

                return Result;
            }
        }



        internal class ChoiceSettings {
            public bool IsVisible;
            public int LineCount;
            public int FirstLine;
            public WindowManager.ControlCallbackTarget Layout;
            public WindowManager.DialogSelectHandler Theme;
            public Utilities.LocalizedText[] Segments;
            public string[] Lines;
            public float[] Widths;
            public bool IsDrawn;
            public bool NeedsRefresh;
            public int Revision;
            public bool IsEnabled;
            public float Opacity;
            public bool IsHighlighted;
            public System.Nullable<Engine.Margin> Margin;
            public bool IsSelected;
            public Button.ResizeHandler ResizeCallback;
        }



        /// <summary>
        /// Carries the request data passed to Activate. The index-like fields start at -1 to mean
        /// unset, and ApplyEdit also sets Index to -1.
        /// </summary>
        public class ButtonSnapshot {
            public string Tooltip;
            public string Caption;

            public int Index;
            public bool IsCommitted;
            public double Timestamp;
            public sbyte Kind;
            public int StartIndex;

            public bool HasSelection;
            public int EndIndex;

            public int Depth;
            public bool IsMerged;

            public int Cursor;
            public sbyte Flags;
            public int Anchor;
            public bool IsLocal;

            public bool IsLinked;
            public sbyte Priority;
            public bool IsShown;
            public bool IsPending;
            public Button Owner;

            public ButtonSnapshot() {
                this.StartIndex = -1;
                this.EndIndex = -1;
                this.Depth = -1;
                this.Cursor = -1;
                this.Anchor = -1;
            }
        }
        
        

        /// <summary>
        /// Holds one typed value holder per supported kind, plus some cached values. The Bp-named
        /// properties are read-only aliases that return the matching fields unchanged.
        /// </summary>
        internal class ValueBinding {
            public BindingKind Alignment;
            public Engine.BoolHolder BoolValue;
            public Engine.SByteHolder SByteValue;
            public Engine.ByteHolder ByteValue;
            public Engine.IntHolder IntValue;
            public int IntCache;
            public Engine.UIntHolder UIntValue;
            public uint UIntCache;
            public Engine.ShortHolder ShortValue;
            public short ShortCache;
            public Engine.UShortHolder UShortValue;
            public ushort UShortCache;
            public Engine.LongHolder LongValue;
            public long LongCache;
            public Engine.ULongHolder ULongValue;
            public ulong ULongCache;
            public Engine.FloatHolder FloatValue;
            public Engine.FloatHolder FloatCache;
            public Engine.FloatHolder FloatSource;
            public float FloatBuffer;
            public Engine.ColourRGBHolder ColourValue;
            public Engine.StringHolder StringValue;
            public BindingKind BpM => Alignment;
            public Engine.SByteHolder BpN => SByteValue;
            public Engine.ByteHolder Bpn => ByteValue;
            public Engine.IntHolder BpO => IntValue;
            public int Bpo => IntCache;
            public Engine.LongHolder BpS => LongValue;
            public long Bps => LongCache;
            public Engine.ULongHolder BpT => ULongValue;
            public ulong Bpt => ULongCache;
            public Engine.FloatHolder BpU => FloatValue;
            public float Bpv => FloatBuffer;
        }



        public class SavedState {
            public sbyte Direction;
            public float Position;
            public float Velocity;
        }



        /// <summary>
        /// Tracks pointer and gesture state for the owning button. Indices and coordinates start at
        /// -1 to mean not yet recorded.
        /// </summary>
        private class InputState {
            private Button owner;
            public int PressCount;
            public int ReleaseCount;
            public WindowManager.ControlCallbackTarget Layout;
            public Utilities.LocalizedText[] Segments;
            public WindowManager.DialogSelectHandler Theme;
            public bool IsHeld;
            public bool IsCaptured;
            public int StartIndex;
            public int EndIndex;
            public int AnchorIndex;
            public int FocusIndex;
            public float StartX;
            public float StartY;
            public float EndX;
            public float EndY;
            public float DragX;
            public float DragY;
            public float Speed;
            public bool IsDragging;
            public bool IsSwiping;
            public float Scale;
            public float Rotation;
            public float MinX;
            public float MinY;
            public int TapCount;
            public int DefaultIndex;
            public double Elapsed;
            public Microsoft.Xna.Framework.Vector2 Point;
            public sbyte Phase;
            public Button.ExtentChangedHandler Callback;

            public InputState(Button button) {
                owner = button;
                PressCount = 0;
                ReleaseCount = 0;
                Layout = null;
                Segments = null;
                Theme = null;
                IsHeld = false;
                IsCaptured = false;
                StartIndex = -1;
                EndIndex = -1;
                AnchorIndex = -1;
                FocusIndex = -1;
                StartX = -1f;
                StartY = -1f;
                EndX = -1f;
                EndY = -1f;
                DragX = -1f;
                DragY = -1f;
                Speed = -1f;
                IsDragging = false;
                IsSwiping = false;
                Scale = -1f;
                Rotation = -1f;
                MinX = -1f;
                MinY = -1f;
                TapCount = 0;
                // DefaultIndex starts from InitialRepeatMs rather than -1.
                DefaultIndex = InitialRepeatMs;
                Phase = 0;
            }
        }



        internal class ControlState {
            public bool IsReady;
            public int Cursor;
            public int Length;
            public bool[] Flags;
            public int Stride;
            public int Offset;
            public int Padding;
            public bool IsScrollable;
            public bool IsWrapping;
            public bool AutoSize;
            public WindowManager.ControlCallbackTarget Layout;
            public WindowManager.DialogSelectHandler Theme;
            public Utilities.LocalizedText[] Segments;
            public bool IsLocked;
            public Button.RenderHandler Painter;
            public object Tag;
            public float Left;
            public float Top;
            public int Index;
            public bool IsOpen;
            public Button.RectBounds Bounds;
            public System.Collections.Generic.List<Engine.ColourRGBA> Colours;
            public bool IsFocusable;
            public bool IsVisible;
            public bool IsHovered;
            public DragAccelerator Source;
            public float Width;
            public float Height;
            public float Ratio;
            public double StartTime;
            public double EndTime;
            public float Min;
            public float Max;

            /// <summary>
            /// AutoSize defaults to true. Every other field keeps its C# default.
            /// </summary>
            public ControlState() {
                AutoSize = true;
            }
        }



        internal class ElementOptions {
            public sbyte Priority;
            public Texture Target;
            public PictureSetManager Origin;
            public int? Limit;
            public bool IsRequired;
            public float Tolerance;
            public bool IsCached;
            public Engine.TexCoords Coords;
            public Texture.PartsData? Filter;
            public bool IsSmooth;
            public bool IsTiled;
            public Utilities.TextRenderer.VerticalAlign Blend;
            public float? Angle;
            public Engine.Dimension Size;
            public Engine.Dimension MaxSize;
            public bool IsMirrored;
            /// <summary>
            /// Corners always starts as a four-element array of zeros, and Alpha starts fully
            /// opaque at 1.
            /// </summary>
            public float[] Corners = new float[4];
            public float Alpha = 1f;
        }



        /// <summary>
        /// Editing state shared by the paste, key and ApplyEdit paths. CaretIndex is kept between 0
        /// and the length of Text.
        /// </summary>
        internal class EditState {
            public bool IsLocked;
            public sbyte Mode;
            public Utilities.LocalizedText Text;
            public int? MaxLength;
            public int CaretIndex;
            public ClickMode ClickState;
            public WindowManager.DialogCancelHandler Validator;
            public WindowManager.ActivateHandler Decorator;
            public bool ShowCaret;
            public bool RepeatEnabled;
            public bool IsWordWrap;
            public bool IsPassword;
            public Utilities.LocalizedText CaretGlyph;
            public Utilities.LocalizedText SpaceGlyph;
            public Utilities.LocalizedText MaskGlyph;

            public EditState() {
                IsLocked = false;
                Mode = 0;
                // Text starts as an empty, non-null object, so the null checks in ApplyEdit and
                // HandleKeyCommand pass unless Text is later set to null.
                Text = new Utilities.LocalizedText("");
                // A null MaxLength, like zero or a negative value, means the editing code applies
                // no length limit.
                MaxLength = null;
                CaretIndex = 0;
                ClickState = ClickMode.None;
                Decorator = null;
                ShowCaret = false;
                RepeatEnabled = false;
                IsWordWrap = false;
                IsPassword = false;
                CaretGlyph = new Utilities.LocalizedText("I");
                SpaceGlyph = new Utilities.LocalizedText(" ");
                MaskGlyph = new Utilities.LocalizedText("*");
            }
        }



        /// <summary>
        /// Each edge and size has a pair of fields, a value and a separate offset.
        /// </summary>
        internal struct RectBounds {
            public float Left;
            public float LeftOffset;
            public float Right;
            public float RightOffset;
            public float Top;
            public float TopOffset;
            public float Bottom;
            public float BottomOffset;
            public float Width;
            public float WidthOffset;
            public float Height;
            public float HeightOffset;
            public float MinWidth;
            public float MinWidthOffset;
            public float MaxWidth;
            public float MaxWidthOffset;
        }



        private struct ClipboardData {
            public WindowManager BpX;
            public string Bpy;
            public string BpY;
            public string Bpx;
        }



        /// <summary>
        /// Label shares value 2 with Space and Scrollbar shares value 10 with Slash. Code comparing
        /// these values cannot tell the aliased names apart, and a switch cannot list both names of
        /// a pair as separate cases.
        /// </summary>
        public enum ButtonKind: int {
              Invalid = -1
            , Blank   =  0
            , Word    =  1
            , Space   =  2
            , Label   =  Space
            , Comma   =  3
            , Colon   =  4
            , Period  =  5
            , Quote   =  6
            , Dash    =  7
            , Plus    =  8
            , Star    =  9
            , Slash   = 10
            , Scrollbar = Slash
            , Open    = 11
            , Close   = 12
            , Brace   = 13
            , Bracket = 14
            , Tab     = 15
            , Newline = 16
            , Mark    = 17
            , Symbol  = 18
        }



        /// <summary>
        /// Box is an alias of ThirdAlt (5), so the two names compare equal.
        /// </summary>
        public enum BindingKind: int {
              First       =  0
            , FirstAlt    =  1

            , Second      =  2
            , SecondAlt   =  3
            , Third       =  4
            , ThirdAlt    =  5
            , Box         =  ThirdAlt
            , Fourth      =  6
            , FourthAlt   =  7
            , Fifth       =  8
            , FifthAlt    =  9
            , Sixth       = 10
            , SixthAlt    = 11
            , Seventh     = 12
            , SeventhAlt  = 13

            , Eighth      = 14
        }



        /// <summary>
        /// None is the value EditState starts with.
        /// </summary>
        public enum ClickMode: int {
              None = 0
            , Word = 1
            , Line = 2
            , All  = 3
        }



        /// <summary>
        /// ResizeHandler and ExtentChangedHandler have the same signature but are distinct delegate
        /// types, so one cannot be assigned to the other without wrapping.
        /// </summary>
        public delegate void ResizeHandler(int index, Engine.Dimension area);
        public delegate void ActionHandler(WindowManager manager, Button.ButtonSnapshot snapshot, int index, int count);
        public delegate void ContextHandler(Window window);
        public delegate bool ConfirmHandler(bool allowClose);
        public delegate bool KeyHandler2(Utilities.KeyCode key, Button button);
        public delegate bool InputFilterHandler(Button button, WindowManager.GamepadInput input);
        /// <summary>
        /// DrawHandler and RenderHandler share a signature, including the read-only area passed by
        /// in, but in C# they are still separate, non-interchangeable types.
        /// </summary>
        public delegate void DrawHandler(Button button, in Engine.Dimension area, Renderer.State state, Engine.ColourRGBA? tint, int index, object data);
        public delegate void FocusHandler(bool focused);
        public delegate void ListSource2();
        public delegate void ChangedHandler(Button button);
        public delegate bool AnalogHandler2(float movement);
        public delegate void ButtonCallback(Button button);
        public delegate void ExtentChangedHandler(int index, Engine.Dimension area);
        public delegate void RenderHandler(Button button, in Engine.Dimension area, Renderer.State state, Engine.ColourRGBA? tint, int index, object data);
    }
}
