/*
 * Implements a horizontal value slider on top of Button. The value lives in currentValue within
 * [minimum, maximum]. Changes from SetValue, bound holders, pointer drags, keys and analog input
 * all go through ApplyValue. ApplyValue clamps and snaps the value, refreshes the label through
 * UpdateText, and writes the value back into the holder chosen by Binding.BpM. It then either
 * sends a ButtonSnapshot through Activate or calls NotifyChanged. The range setters reset the
 * value to the minimum, ValueToPosition and ComputeValueFromPosition map between value and pixel
 * x, and EndDrag closes a drag by resending the final value.
 */
using Utilities;
using App.Widgets;
using Engine;
using System;
using System.Linq;

namespace App.Menus
{
    /// <summary>
    /// The constructor fixes the kind to ButtonKind.Quote, and ApplyValue and the Bind*Holder
    /// methods refuse any other kind.
    /// </summary>
    public class Slider : Button
    {
        /// <summary>
        /// Kept within [minimum, maximum] by ApplyValue; Reset and the range setters assign it
        /// directly, without clamping, text update or notification.
        /// </summary>
        private double currentValue;
        private double minimum;
        /// <summary>
        /// StepCoarse uses this and clamps its result to the range, while StepFine uses fineStep
        /// and only moves when a whole step fits.
        /// </summary>
        private double coarseStep;
        private double maximum;
        private double fineStep;

        private ColourRGBA emptyColour;
        private ColourRGBA fillColour;

        /// <summary>
        /// Decides how DrawFill lays out the bar and which colour it uses; ComputeValueFromPosition
        /// also mirrors the pointer when it is Right.
        /// </summary>
        private FillMode fillMode;

        /// <summary>
        /// When true and the range is non-empty, position and value are related through a log curve
        /// instead of linearly; after Reset only SetLogarithmic changes it.
        /// </summary>
        private bool logarithmic;

        private float logScale;

        private bool bracketValue;
        /// <summary>
        /// 0 stops UpdateText from touching the label, 100 means whole-number display, and
        /// ConfigureDecimals otherwise stores decimals + 1 so the format is "N" + (decimalMode -
        /// 1); 2 decimals gives 3 and "N2".
        /// </summary>
        private sbyte decimalMode;
        /// <summary>
        /// Applied only to the decimal display, never to the stored value: a value of 0.25 with
        /// scale 100 and 1 decimal shows 25.0.
        /// </summary>
        private float displayScale;
        /// <summary>
        /// 0 or below means no snapping; SnapValue accepts only 1, 10 and 0.1 down to 0.0001 and
        /// resets anything else to 0.
        /// </summary>
        private float snap;
        /// <summary>
        /// Number of leading characters of Buffers[0] kept in front of the number; 0 makes
        /// UpdateText show the number alone.
        /// </summary>
        private int prefixLength;

        private bool wholeNumbers;

        /// <summary>
        /// HandleKey sets this false on entry and true only for the six step keys.
        /// </summary>
        private bool keyHandled;

        /// <summary>
        /// Neither the constructor nor Reset sets this, so it starts false and ProcessAction,
        /// UpdateChoice, HandleAnalog, HandleKey and IsActionHeld refuse input until
        /// SetEnabled(true) is called.
        /// </summary>
        private bool enabled;

        private bool changedByUser; //When slider value was changed by user

        public delegate void ChangedHandler(Slider p);

        /// <summary>
        /// Stored by Bind and called by RaiseUpdate; HasUpdateHandler reports whether one is set.
        /// </summary>
        private ChangedHandler changedHandler;
        public double Value()
        {
            return currentValue;
        }
        /// <summary>
        /// A non-user change with requests allowed: the value is clamped and snapped, and when
        /// HasSource(false) holds it is sent as a request with IsCommitted false.
        /// </summary>
        public void SetValue(double p)
        {
            SetValueAndNotify(p, true);
        }
        public ColourRGBA FillColour()
        {
            return fillColour;
        }
        public void SetFillColour(ColourRGBA p)
        {
            fillColour = p;
        }
        public ColourRGBA EmptyColour()
        {
            return emptyColour;
        }
        public void SetEmptyColour(ColourRGBA p)
        {
            emptyColour = p;
        }
        public FillMode FillModeValue()
        {
            return fillMode;
        }
        public void SetFillMode(FillMode p)
        {
            fillMode = p;
        }
        /// <summary>
        /// Only gates input handling; Tick, Render and SetValue work either way.
        /// </summary>
        public void SetEnabled(bool v)
        {
            enabled = v;
        }

        /// <summary>
        /// None fills from the left inset to the value in fillColour. Right draws the same width
        /// anchored at the right inset in emptyColour. Left draws between the value and aR(), in
        /// fillColour or emptyColour depending on the value's side.
        /// </summary>
        public enum FillMode
        {
            None = 0,
            Right = 1,
            Left = 2,
        }
        /// <summary>
        /// The kind passed to the base is Quote, which ApplyValue and the Bind*Holder methods
        /// check; Reset then applies the 0..100 defaults.
        /// </summary>
        public Slider(WindowManager iwin, string text, ButtonContainer rect, string defaultTex, string hoverTex, float left, float top, float right, float bottom) :
            base(iwin, text, rect, Button.ButtonKind.Quote, defaultTex, hoverTex, left, top, right, bottom)
        {
            fillColour = new ColourRGBA(Colour.ForestGreen);
            emptyColour = new ColourRGBA(Colour.MexicanRed);
            Reset();
        }
        /// <summary>
        /// Restores range 0..100, steps 10 and 1, no snapping and no text display, setting
        /// currentValue without notifying. It leaves enabled, the colours, fillMode and
        /// changedHandler as they are.
        /// </summary>
        public override void Reset()
        {
            keyHandled = true;
            changedByUser = false;
            currentValue = 0;
            minimum = 0;
            maximum = 100;
            coarseStep = 10;
            fineStep = 1;
            decimalMode = 0;
            wholeNumbers = true;
            logarithmic = false;
            logScale = 1;
            prefixLength = 0;
            displayScale = 1;
            bracketValue = false;
            snap = 0;
        }
        /// <summary>
        /// Goes through SetDoubleRange, so a step of 0 or less becomes a tenth or hundredth of the
        /// span without rounding (0..15 gives 1.5 and 0.15), and only afterwards flags whole
        /// numbers.
        /// </summary>
        public void SetIntRange(int minValue, int maxValue, int offset, int fineOffset)
        {
            SetDoubleRange(minValue, maxValue, offset, fineOffset);
            wholeNumbers = true;
        }
        public void SetFloatRange(float minValue, float maxValue, float offset, float fineOffset)
        {
            // An inverted range is ignored and the previous range and value stay. Equal bounds are
            // accepted and give zero default steps.
            if (maxValue < minValue)
            {
                return;
            }
            // Non-positive steps default to a tenth and a hundredth of the span; 0..1 gives 0.1
            // and 0.01.
            if (offset <= 0)
            {
                offset = (maxValue - minValue) / 10;
            }
            if (fineOffset <= 0)
            {
                fineOffset = (maxValue - minValue) / 100;
            }

            // The value jumps to the minimum without ApplyValue, so no text update, holder
            // write-back or notification happens here.
            currentValue = minValue;
            minimum = minValue;
            maximum = maxValue;
            coarseStep = offset;
            fineStep = fineOffset;
            wholeNumbers = false;

            IsInitialised = true;
        }
        /// <summary>
        /// Only a step of exactly zero is replaced here. The defaults use integer division and are
        /// at least 1, e.g. 0..255 gives 25 and 2, and 0..50 gives 5 and 1.
        /// </summary>
        public void ApplyIntRange(int minValue, int maxValue, int offset, int fineOffset)
        {
            if (maxValue < minValue)
            {
                return;
            }
            if (offset == 0)
            {
                offset = Math.Max(1, (maxValue - minValue) / 10);
            }
            if (fineOffset == 0)
            {
                fineOffset = Math.Max(1, (maxValue - minValue) / 100);
            }

            currentValue = minValue;
            minimum = minValue;

            maximum = maxValue;
            coarseStep = offset;
            fineStep = fineOffset;
            wholeNumbers = true;

            IsInitialised = true;
        }
        /// <summary>
        /// Same checks and defaults as SetFloatRange, in double precision.
        /// </summary>
        public void SetDoubleRange(double minValue, double maxValue, double offset, double fineOffset)
        {
            ApplyDoubleRange(minValue, maxValue, offset, fineOffset);
        }
        private void ApplyDoubleRange(double minValue, double maxValue, double offset, double fineOffset)
        {
            if (maxValue < minValue)
            {
                return;
            }
            if (offset <= 0)
            {
                offset = (maxValue - minValue) / 10;
            }
            if (fineOffset <= 0)
            {
                fineOffset = (maxValue - minValue) / 100;
            }

            currentValue = minValue;
            minimum = minValue;
            maximum = maxValue;
            coarseStep = offset;
            fineStep = fineOffset;
            wholeNumbers = false;

            IsInitialised = true;
        }
        /// <summary>
        /// min turns decimal display on, roundDecimal is the number of decimals and min2 keeps the
        /// current label as a prefix. min3 scales the shown number, with 0 meaning 1, and min4
        /// wraps the number in brackets.
        /// </summary>
        public void ConfigureDecimals(bool min, int roundDecimal, bool min2, float min3 = 0f, bool min4 = true)
        {
            // The prefix length is measured now, so later UpdateText calls keep that many leading
            // characters of Buffers[0].
            if (min2 && A(0))
            {
                prefixLength = TextExtensions.Length(Buffers[0]);
            }
            else
            {
                prefixLength = 0;
            }

            // Out-of-range decimals are only logged; the value still goes into decimalMode below.
            if (roundDecimal < 0 || roundDecimal > 4)
            {
                Log2.LogStep("Decimal places not supported: " + roundDecimal.ToString());
            }

            // Turning display off returns before UpdateText, so the current label stays, and
            // bracketValue and displayScale keep earlier settings.
            if (min == false)
            {
                decimalMode = 0;
                return;
            }

            // Offset by one so that 0 can mean off: 2 decimals gives decimalMode 3.
            decimalMode = (sbyte)(roundDecimal + 1);
            bracketValue = min4;

            if (min3 != 0)
            {
                displayScale = min3;
            }
            else
            {
                displayScale = 1;
            }

            UpdateText();
        }
        /// <summary>
        /// roundDecimal acts only as a switch here. Any positive value selects whole-number display
        /// (decimalMode 100), while 0 or below turns display off without touching the label.
        /// </summary>
        public void ConfigureWhole(int roundDecimal, bool min, bool min2 = true)
        {
            if (min && A(0))
            {
                prefixLength = TextExtensions.Length(Buffers[0]);
            }
            else
            {
                prefixLength = 0;
            }

            if (roundDecimal <= 0)
            {
                decimalMode = 0;
                return;
            }

            decimalMode = 100;
            bracketValue = min2;

            UpdateText();
        }

        /// <summary>
        /// Rebuilds the label from the current value; with decimalMode 0 it returns and leaves the
        /// label alone.
        /// </summary>
        private void UpdateText()
        {
            if (decimalMode == 0)
            {
                return;
            }
            // The decimal branch formats this float copy, so only float precision reaches the
            // text.
            float val = (float)currentValue;

            string str = "";

            if (A(0))
            {
                // The prefix is the first prefixLength characters of Buffers[0].CRz when A(0)
                // holds; otherwise str stays empty.
                str = Buffers[0].CRz.Substring(0, prefixLength);
            }

            // Whole-number display truncates toward zero: 3.9 shows 3 and -2.5 shows -2, and with
            // the prefix "Vol" the text becomes "Vol [3]" or "Vol 3".
            if (decimalMode == 100)
            {
                if (prefixLength == 0)
                {
                    str = ((int)currentValue).ToString();
                }
                else if (bracketValue == true)
                {
                    str = str + " [" + ((int)currentValue).ToString() + "]";
                }
                else
                {
                    str = str + " " + ((int)currentValue).ToString();
                }
            }
            else
            {

                if (prefixLength == 0)
                {
                    // The N format adds group separators and follows the current culture; value
                    // 1234.5 with scale 1 and decimalMode 2 gives "1,234.5" in an English culture.
                    str = (val * displayScale).ToString("N" + (decimalMode - 1).ToString());
                }
                else if (bracketValue == true)
                {
                    str = str + " [" + (val * displayScale).ToString("N" + (decimalMode - 1).ToString()) + "]";
                }
                else
                {
                    str = str + " " + (val * displayScale).ToString("N" + (decimalMode - 1).ToString());
                }
            }

            B(str);
        }
        /// <summary>
        /// Unsupported values are accepted here and only rejected, with a log, the next time
        /// SnapValue runs.
        /// </summary>
        public void SetSnap(float b)
        {
            snap = b;
        }
        /// <summary>
        /// min2 only controls whether a request is sent when HasSource(false) holds. The change is
        /// never marked as a user change, so IsCommitted is false and changedByUser is untouched.
        /// </summary>
        public void SetValueAndNotify(double min, bool min2)
        {
            ApplyValue(min, false, false, min2);
        }
        /// <summary>
        /// min is the new value, and min2 marks a user change, setting IsCommitted and, at the end,
        /// changedByUser. min3 forces the full update even when the value is unchanged, min4 allows
        /// a request through Activate, and min5 enables the clamp hints.
        /// </summary>
        private void ApplyValue(double min,
            bool min2, bool min3, bool min4,
            bool min5 = true)
        {
            if (Kind != ButtonKind.Quote)
            {
                Log2.LogStep("Not a scrollbar: " + Label);
                return;
            }

            // Clamping happens before snapping and logs a hint unless min5 is false; UpdateChoice,
            // EndDrag and both step methods pass false.
            if (min < minimum)
            {
                if (min5)
                {
                    Log2.LogHint(Label + ": Clamped low value from " + min + " to " + minimum);
                }
                min = minimum;
            }
            if (min > maximum)
            {
                if (min5)
                {
                    Log2.LogHint(Label + ": Clamped high value from " + min + " to " + maximum);
                }
                min = maximum;
            }

            //Ignore all this stuff if values are the same
            if (min3 == false && currentValue == min)
            {
                // Even for an unchanged value a request is still sent when allowed. Text, holders
                // and changedByUser are left alone and the method returns.
                if (min4 == true && HasSource(false))
                {
                    ButtonSnapshot Var = CreateRequest();
                    Var.IsCommitted = min2;
                    Var.Timestamp = min;

                    Activate(Var);
                }
                return;
            }

            // Snapping follows the equality check, so an input that snaps back to the current
            // value (3.2 with snap 1 and current 3) still refreshes text, holders and
            // notification.
            min = SnapValue(min);

            currentValue = min;
            UpdateText();

            //Set Linked values
            if (Binding.BpM == BindingKind.Second)
            {
                // For Second the value goes through MathUtil.a and then MathUtil.a with bounds
                // -127 and 127 before the sbyte cast; SecondAlt uses 0 and 255 before the byte
                // cast.
                int sb_Val = MathUtil.a(min);
                sb_Val = MathUtil.a(sb_Val, -127, 127);

                if (Binding.BpN != null)
                {
                    Binding.BpN.A((sbyte)(sb_Val));
                }
            }
            else if (Binding.BpM == BindingKind.SecondAlt)
            {
                int b_Val = MathUtil.a(min);
                b_Val = MathUtil.a(b_Val, 0, 255);

                if (Binding.Bpn != null)
                {
                    Binding.Bpn.A((byte)(b_Val));
                }
            }
            else if (Binding.BpM == BindingKind.Third)
            {
                if (Binding.BpO != null)
                {
                    // Third, Fifth and FifthAlt divide by their scale factor when it is positive,
                    // undoing the multiply in the Bind*Holder methods; with Bpo 10, a slider value
                    // of 35 writes MathUtil.a(3.5).
                    Binding.BpO.A(MathUtil.a(Binding.Bpo > 0 ? min / Binding.Bpo : min));
                }
            }
            else if (Binding.BpM == BindingKind.Fifth)
            {
                if (Binding.BpS != null)
                {
                    Binding.BpS.A(MathUtil.a(Binding.Bps > 0 ? min / Binding.Bps : min));
                }
            }
            else if (Binding.BpM == BindingKind.FifthAlt)
            {
                if (Binding.BpT != null)
                {
                    Binding.BpT.A((ulong)(uint)MathUtil.a(Binding.Bpt > 0 ? min / Binding.Bpt : min));
                }
            }
            else if (Binding.BpM == BindingKind.Sixth)
            {
                if (Binding.BpU != null)
                {
                    if (Binding.Bpv > 0)
                    {
                        // Sixth divides as float by Bpv when it is positive and passes the result
                        // without MathUtil.a.
                        Binding.BpU.A((float)min / Binding.Bpv);
                    }
                    else
                    {
                        Binding.BpU.A((float)min);
                    }
                }
            }

            // With a source, the change goes out as a request carrying IsCommitted = min2 and the
            // value in Timestamp. Otherwise NotifyChanged is called, and a false result returns
            // before changedByUser is set.
            if (min4 == true && HasSource(false))
            {
                ButtonSnapshot Var2 = CreateRequest();
                Var2.IsCommitted = min2;
                Var2.Timestamp = min;

                Activate(Var2);
            }
            else if (NotifyChanged() == false)
            {
                return;
            }

            // This flag is what makes EndDrag send one more request with the final value once
            // dragging stops.
            if (min2)
            {
                changedByUser = true;
            }
        }

        /// <summary>
        /// snap is a float, so each test compares against a float literal and a value set as 0.1f
        /// matches. Math.Round rounds halves to even: with snap 10, 45 becomes 40 and 55 becomes
        /// 60, and with snap 0.1, 2.46 becomes about 2.5.
        /// </summary>
        private double SnapValue(double min)
        {
            if (snap <= 0)
            {
                return min;
            }
            else if (snap == 1)
            {
                return Math.Round(min);
            }
            else if (snap == 0.1f)
            {
                return Math.Round(min * 10) *0.1;
            }
            else if (snap == 0.01f)
            {
                return Math.Round(min * 100) * 0.01;
            }
            else if (snap == 0.001f)
            {
                return Math.Round(min * 1000) * 0.001;
            }
            else if (snap == 0.0001f)
            {
                return Math.Round(min * 10000) * 0.0001;
            }
            else if (snap == 10)
            {
                return Math.Round(min / 10) * 10;
            }
            // Any other snap is logged once and reset to 0, so later calls skip snapping.
            Log2.LogStep("Unsupported snap value: " + snap.ToString());
            snap = 0;
            return min;
        }
        /// <summary>
        /// The value is set without a request or user flag. The handler is stored only afterwards,
        /// so that initial set cannot reach the new handler through RaiseUpdate.
        /// </summary>
        public void Bind<T>(T min, ChangedHandler min2)
        {
            SetFromValue(min, false);
            changedHandler = min2;
        }
        internal override bool HasUpdateHandler()
        {
            return changedHandler != null;
        }
        internal override void RaiseUpdate()
        {
            if (changedHandler != null)
            {
                changedHandler(this);
            }
        }

        /// <summary>
        /// The type code comes from the runtime type, and the value is unboxed through object
        /// because a generic T cannot be cast to a numeric type directly. Types without a case,
        /// such as long, uint or decimal, are logged and leave the value unchanged.
        /// </summary>
        private void SetFromValue<T>(T min, bool min2)
        {
            switch (Type.GetTypeCode(min.GetType()))
            {
                case TypeCode.Byte:
                    SetValueAndNotify((byte)(object)min, min2);
                    break;
                case TypeCode.SByte:
                    SetValueAndNotify((sbyte)(object)min, min2);
                    break;
                case TypeCode.Int16:
                    SetValueAndNotify((short)(object)min, min2);
                    break;
                case TypeCode.UInt16:
                    SetValueAndNotify((ushort)(object)min, min2);
                    break;
                case TypeCode.Int32:
                    SetValueAndNotify((int)(object)min, min2);
                    break;
                case TypeCode.Single:
                    SetValueAndNotify((float)(object)min, min2);
                    break;
                case TypeCode.Double:
                    SetValueAndNotify((double)(object)min, min2);
                    break;
                default:
                    Log2.LogStep("Unsupported type:" + min.GetType().ToString());
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless the kind is Quote and BindSByte accepts the holder; the holder's
        /// current value is then loaded, with min2 deciding whether a request is sent.
        /// </summary>
        public void BindSByteHolder(SByteHolder min, bool min2)
        {
            if (Kind != ButtonKind.Quote)
            {
                return;
            }
            if (BindSByte(min) == false)
            {
                return;
            }

            SetValueAndNotify(min.A(), min2);
        }
        public void BindByteHolder(ByteHolder min, bool min2)
        {
            if (Kind != ButtonKind.Quote)
            {
                return;
            }
            if (BindByte(min) == false)
            {
                return;
            }
            SetValueAndNotify(min.A(), min2);
        }
        /// <summary>
        /// min2 goes to BindInt and min3 is the notify flag for loading the holder's value.
        /// </summary>
        public void BindIntHolder(IntHolder min, int min2, bool min3)
        {
            if (Kind != ButtonKind.Quote)
            {
                return;
            }
            if (BindInt(min, min2) == false)
            {
                return;
            }
            // The int holder value is multiplied by the binding's scale factor. The reverse
            // scaling is applied on write-back (see ApplyValue).
            SetValueAndNotify(min.A() * Binding.Bpo, min3);
        }
        /// <summary>
        /// Same order as BindIntHolder, with Bps as the scale factor.
        /// </summary>
        public void BindLongHolder(LongHolder min, int min2, bool min3)
        {
            if (Kind != ButtonKind.Quote)
            {
                return;
            }
            if (BindLong(min, min2) == false)
            {
                return;
            }

            SetValueAndNotify(min.A() * Binding.Bps, min3);
        }
        /// <summary>
        /// Same order as BindIntHolder, with Bpt as the scale factor.
        /// </summary>
        public void BindULongHolder(ULongHolder min, uint min2, bool min3)
        {
            if (Kind != ButtonKind.Quote)
            {
                return;
            }
            if (BindULong(min, min2) == false)
            {
                return;
            }

            SetValueAndNotify(min.A() * Binding.Bpt, min3);
        }
        /// <summary>
        /// BindFloat is called first here; the kind and null checks only decide whether the
        /// holder's value, multiplied by Bpv, is loaded.
        /// </summary>
        public void BindFloatHolder(FloatHolder min, float min2, bool min3)
        {
            if (BindFloat(min, min2) == false)
            {
                return;
            }
            if (Kind != ButtonKind.Quote)
            {
                return;
            }
            if (min == null)
            {
                return;
            }
            double fi_Val = min.A() * Binding.Bpv;

            SetValueAndNotify(fi_Val, min3);
        }
        /// <summary>
        /// Pulls the bound holder's current value into the slider, using the same scaling as the
        /// Bind*Holder methods and min as the notify flag. Any other binding kind changes nothing.
        /// </summary>
        internal void SyncFromHolder(bool min)
        {
            if (Kind != ButtonKind.Quote)
            {
                return;
            }

            switch (Binding.BpM) //Get float from linked value
            {
                case BindingKind.Sixth:
                    // Sixth narrows the scaled value to float before it is set.
                    SetValueAndNotify((float)(Binding.BpU.A() * Binding.Bpv), min);
                    break;

                case BindingKind.Second:
                    SetValueAndNotify(Binding.BpN.A(), min);
                    break;

                case BindingKind.SecondAlt:
                    SetValueAndNotify(Binding.Bpn.A(), min);
                    break;

                case BindingKind.Third:
                    SetValueAndNotify(Binding.BpO.A() * Binding.Bpo, min);
                    break;

                case BindingKind.Fifth:
                    SetValueAndNotify(Binding.BpS.A() * Binding.Bps, min);
                    break;

                case BindingKind.FifthAlt:
                    SetValueAndNotify(Binding.BpT.A() * Binding.Bpt, min);
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// The mapping in ValueToPosition and ComputeValueFromPosition reads only logarithmic, not
        /// logScale.
        /// </summary>
        private void SetLogarithmic(bool min = true, float min2 = 1)
        {
            logarithmic = min;
            logScale = min2;

            if (min2 != 1)
            {
                Log2.LogNoteM();
            }
        }

        internal override void Tick()
        {
            if (Bi() == false)
            {
                return;
            }
            Render();
            BJ();
        }
        /// <summary>
        /// The fill is drawn after base.B and before a, between what those two calls draw.
        /// </summary>
        internal override void Render()
        {
            Renderer.State gjState = Bj();

            base.B(gjState);

            DrawFill(gjState);
            a(gjState);
        }
        /// <summary>
        /// The bar spans the bounds minus a horizontal inset f4 on each side and a vertical inset
        /// f5 at top and bottom. The value's x comes from ValueToPosition.
        /// </summary>
        private void DrawFill(Renderer.State bS)
        {
            WindowManager.DialogListItem Des = Bo();

            float val = ValueToPosition();

            float f4 = Des.BsL * @as();
            float f5 = Des.Bsl * aT();

            float f6_TY1 = Bounds.Y + f5;
            float f7_Height = Bounds.H - f5 - f5;

            float f2, f3;
            bool lV1;

            // Right keeps the width measured from the left inset but places the bar to end at the
            // right inset: with bounds x 100 and w 220, inset 10 and position 160, the width is 50
            // and the bar starts at 260.
            if (fillMode == FillMode.Right)
            {
                f2 = Bounds.X + f4;
                f3 = val - f2;

                f2 = (Bounds.X + Bounds.W) - f4 - f3;

                lV1 = false;
            }
            else if (fillMode == FillMode.Left)
            {
                // Left draws between aR() and the value. With aR() at 150, position 180 gives x
                // 150 width 30 in fillColour, 120 gives x 120 width 30 in emptyColour, and exactly
                // 150 draws nothing.
                f2 = Bounds.X + f4;
                f3 = val - f2;

                float val3 = f2 + f3;
                float val4 = aR();

                if (val3 > val4)
                {
                    f2 = val4;
                    f3 = val3 - val4;

                    lV1 = true;
                }
                else if (val3 < val4)
                {
                    f2 = val3;
                    f3 = val4 - val3;

                    lV1 = false;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // None fills from the left inset edge to the value in fillColour.
                f2 = Bounds.X + f4;
                f3 = val - f2;

                lV1 = true;
            }
            // A zero or negative width draws nothing, which is the case for None at the minimum.
            if (f3 <= 0)
            {
                return;
            }

            // When HasTint holds, the chosen colour is multiplied by Tint.
            if (HasTint)
            {
                Host.Textures.A(Host.Textures.a(Renderer.StandardTexture.Progress), Renderer.State.Normal, f2, f6_TY1, f3, f7_Height, (lV1 ? fillColour : emptyColour) * Tint);
            }
            else
            {
                Host.Textures.A(Host.Textures.a(Renderer.StandardTexture.Progress), Renderer.State.Normal, f2, f6_TY1, f3, f7_Height, (lV1 ? fillColour : emptyColour));
            }
        }
        /// <summary>
        /// Alignment2 serves as the drag flag: 1 while dragging, 0 otherwise. Any action other than
        /// min 0 with min2 true ends a drag, and returns true only when no drag was in progress.
        /// </summary>
        internal override bool ProcessAction(sbyte min, bool min2, byte min3, bool min4)
        {
            if (enabled == false)
            {
                return false;
            }
            IsPressed = false;

            if (base.ValidateAction(min, min2, min3) == false)
            {
                return false;
            }
            if (!(min == 0 && min2 == true))
            {
                bool hi_Ret = false;

                if (Alignment2 == 0)
                {
                    hi_Ret = true;
                }

                EndDrag();

                return hi_Ret;
            }
            IsPressed = true;
            // A press starts a drag only when Host.Ww.X lies within the horizontal bounds; outside
            // them it returns false with IsPressed still set.
            if (Host.Ww.X < Bounds.X || Host.Ww.X >= Bounds.X + Bounds.W)
            {
                return false;
            }

            // The drag flag is set before UpdateChoice, because UpdateChoice ignores calls while
            // it is 0; this lets the press itself move the value to the pointer.
            Alignment2 = 1;

            UpdateChoice();

            return true;
        }
        /// <summary>
        /// Ends a drag first, which resends the final value if the user changed it, then lets the
        /// base clear its state; a disabled slider skips both.
        /// </summary>
        internal override void ClearPending()
        {
            if (enabled == false)
            {
                return;
            }
            EndDrag();
            base.ClearPending();
        }
        /// <summary>
        /// Only while dragging: maps the pointer's x to a value and applies it as a user change
        /// with requests allowed and clamp hints off, which also sets changedByUser for EndDrag.
        /// </summary>
        internal override bool UpdateChoice()
        {
            if (enabled == false)
            {
                return false;
            }
            if (CanInteractNow() == false)
            {
                return false;
            }
            if (Alignment2 == 0)
            {
                return false;
            }

            double fi_Val = ValueFromPosition(Host.Ww.X);

            ApplyValue(fi_Val, true, false, true, false);

            return true;
        }
        /// <summary>
        /// Positive input steps down by fineStep and negative input steps up. The loop runs once
        /// per started unit, so 2.5 gives three steps and 0.3 gives one, and RaiseEvent fires only
        /// if the value moved.
        /// </summary>
        internal override bool HandleAnalog(float min)
        {
            if (enabled == false)
            {
                return false;
            }
            if (CanHandleAnalog() == false)
            {
                return false;
            }

            double valID = currentValue;

            if (min > 0)
            {
                for (int hh = 0; hh < min; hh++)
                {
                    StepFine(-1);
                }
            }
            else if (min < 0)
            {
                for (int hh = 0; hh < -min; hh++)
                {
                    StepFine(1);
                }
            }

            if (currentValue != valID)
            {
                base.RaiseEvent(WindowManager.ButtonNotice.BRn);
            }

            return true;
        }
        internal override bool IsActionHeld()
        {
            if (enabled == false)
            {
                return false;
            }
            if (CanHandleClick() == false)
            {
                return false;
            }

            // Reports whether a drag is in progress.
            return Alignment2 == 0 ? false : true;
        }

        /// <summary>
        /// After a user change it reapplies currentValue as a non-user value. Since the value is
        /// unchanged, ApplyValue takes its early path and only sends a request with IsCommitted
        /// false when HasSource(false) holds. The flag is cleared first, so this happens once per
        /// drag.
        /// </summary>
        private void EndDrag()
        {
            Alignment2 = 0;
            IsPressed = false;

            if (changedByUser)
            {
                changedByUser = false;
                ApplyValue(currentValue, false, false, true, false);
            }
        }
        /// <summary>
        /// Codes no and mh step by fineStep down and up, and NG/ng and nc/nC both step by
        /// coarseStep down and up. Handled keys reach base.ResolveKey with true, others with false.
        /// </summary>
        internal override bool HandleKey(KeyCode iV)
        {
            if (enabled == false)
            {
                return false;
            }

            if (CanHandleKey() == false)
            {
                return false;
            }

            keyHandled = false;

            switch (iV)
            {
                case KeyCode.no:
                    StepFine(-1);
                    break;
                case KeyCode.mh:
                    StepFine(1);
                    break;
                case KeyCode.NG:
                    StepCoarse(-1);
                    break;
                case KeyCode.ng:
                    StepCoarse(1);
                    break;
                case KeyCode.nc:
                    StepCoarse(-1);
                    break;
                case KeyCode.nC:
                    StepCoarse(1);
                    break;
                default:
                    keyHandled = false;
                    return base.ResolveKey(iV, false);
            }
            keyHandled = true;
            return base.ResolveKey(iV, true);
        }
        /// <summary>
        /// Moves only if a whole step fits inside the range, so with range 0..100 and step 1, a
        /// value of 99.5 cannot step up. An unchanged value returns without calling ApplyValue.
        /// </summary>
        private void StepFine(int min)
        {
            double hawk_Value = currentValue;
            if (min > 0) //Upwards
            {
                if (currentValue <= maximum - fineStep)
                {
                    hawk_Value = currentValue + fineStep;
                }
            }
            else
            {
                if (currentValue >= minimum + fineStep)
                {
                    hawk_Value = currentValue - fineStep;
                }
            }

            if (hawk_Value == currentValue)
            {
                return;
            }

            ApplyValue(hawk_Value, false, false, true, false);
        }
        /// <summary>
        /// Unlike StepFine it clamps to the range, so 95 plus 10 becomes 100. It always calls
        /// ApplyValue, which at a bound takes the unchanged-value path.
        /// </summary>
        private void StepCoarse(int min)
        {
            double hawk_Value = currentValue;

            if (min > 0)
            {
                hawk_Value = hawk_Value + coarseStep;
            }
            else
            {
                hawk_Value = hawk_Value - coarseStep;
            }

            if (hawk_Value >= maximum)
            {
                hawk_Value = maximum;
            }

            if (hawk_Value < minimum)
            {
                hawk_Value = minimum;
            }

            ApplyValue(hawk_Value, false, false, true, false);
        }
        /// <summary>
        /// Ending the drag before the base release lets EndDrag send the final value first.
        /// </summary>
        internal override void Release()
        {
            EndDrag();

            base.Release();
        }
        /// <summary>
        /// Linear case: x = Bounds.X + inset + (value - minimum) * (Bounds.W - 2 * inset) /
        /// (maximum - minimum). With x 100, width 220, inset 10 and range 0..100, value 25 gives
        /// 110 + 25 * 200 / 100 = 160.
        /// </summary>
        private float ValueToPosition()
        {
            WindowManager.DialogListItem Des = Bo();

            float m = Bounds.X;

            double val; //Value

            // The fraction t of the range is clamped to 0..1 and mapped through ln(t * (e - 1) +
            // 1). This keeps 0 at 0 and 1 at 1 and bends the middle: t 0.5 gives about 0.62.
            if (logarithmic && maximum > minimum)
            {
                double val2 = (currentValue - minimum) / (maximum - minimum);
                if (val2 < 0)
                {
                    val2 = 0;
                }
                if (val2 > 1)
                {
                    val2 = 1;
                }

                double val3 = 0;

                if (val2 > 0)
                {
                    val3 = Math.Log(val2 * (Math.E - 1) + 1);
                }
                val = val3 * (maximum - minimum);
            }
            else
            {
                val = currentValue - minimum;
            }

            float val5 = Des.BsL * @as();
            val = val * ((m + Bounds.W) - m - (val5 * 2));

            float val2_ = m + val5;

            double val4 = maximum - minimum;
            // An empty range puts the position at the left inset edge instead of dividing by zero.
            if (val4 == 0)
            {
                return val2_;
            }

            val = val / val4;

            val = val + val2_;

            return (float)val;
        }
        private double ValueFromPosition(float min)
        {
            return ComputeValueFromPosition(min);
        }
        /// <summary>
        /// Inverse of ValueToPosition: value = minimum + (x - Bounds.X - inset) * (maximum -
        /// minimum) / (Bounds.W - 2 * inset). With the numbers used there, x 160 gives 25.
        /// </summary>
        private double ComputeValueFromPosition(float min)
        {
            double ReferenceValue;
            double FB;
            float f2, ValueB;

            // For Right the pointer is mirrored around aR(), so x becomes 2 * aR() - x.
            if (fillMode == FillMode.Right)
            {
                float dif2 = aR() - min;
                min = aR() + dif2;
            }

            f2 = Bounds.X;
            ValueB = Bo().BsL * @as();

            ReferenceValue = min - (f2 + ValueB);
            ReferenceValue = ReferenceValue * (maximum - minimum);

            FB = Bounds.W - (ValueB * 2);
            // With no usable width the result is 0, not the minimum; ApplyValue then clamps it
            // into range.
            if (FB <= 0)
            {
                return 0;
            }

            ReferenceValue = ReferenceValue / FB;
            ReferenceValue = ReferenceValue + minimum;

            // Results are clamped only while the pointer is inside the matching edge, and a
            // pointer past an edge keeps the raw result for ApplyValue to clamp. For example, x
            // 105 gives -2.5, which is clamped here to 0 because 105 is not left of Bounds.X.
            if ((min >= f2) && (ReferenceValue < minimum))
            {
                ReferenceValue = minimum;
            }
            else if ((min < f2 + Bounds.W) && (ReferenceValue > maximum))
            {
                ReferenceValue = maximum;
            }

            // The log branch uses (exp(t) - 1) / (e - 1), the exact inverse of the curve in
            // ValueToPosition, so t 0.62 maps back to about 0.5.
            if (logarithmic && maximum > minimum)
            {
                double val2 = (ReferenceValue - minimum) / (maximum - minimum);
                if (val2 < 0)
                {
                    val2 = 0;
                }
                if (val2 > 1)
                {
                    val2 = 1;
                }

                double val3 = 0;

                if (val2 > 0)
                {
                    val3 = (Math.Exp(val2) - 1) / (Math.E - 1);
                }

                return (val3 * (maximum - minimum)) + minimum;
            }


            return ReferenceValue;


        }
    }
}
