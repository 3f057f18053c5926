/*
 * A horizontal slider button that holds a double value between a minimum and a maximum. It draws a
 * track with optional arrows and a thumb, and turns mouse, key, gamepad and stick input into value
 * changes. Every change goes through SetValueInternal, whether it comes from the Set*Value
 * methods, Step, StepBy, MoveBy or a thumb drag. That method clamps, snaps, refreshes the label,
 * writes the value into any bound holder and notifies. GetThumbX and PositionToValueCore map
 * between value and pixel position, optionally along a logarithmic curve, and must stay inverses
 * for drags to follow the pointer. Set a range first, because ApplyRange resets the value to the
 * low end and derives default step sizes from the range.
 */
using System;
using App.Widgets;
using Engine;
using Utilities;

namespace App.Menus
{
    /// <summary>
    /// Built as a ButtonKind.Colon button. Every getter and SetValueInternal check for that kind
    /// and refuse any other.
    /// </summary>
    public class SliderControl : Button
    {
        public delegate void ValueChangedHandler(SliderControl slider);

        private double currentValue;
        private double minValue;
        private double maxValue;
        private double largeStep;
        private double smallStep;
        private bool logarithmic;
        /// <summary>
        /// Null selects the natural logarithmic curve. Otherwise the curve's base is e multiplied
        /// by this value.
        /// </summary>
        private float? logBase;
        /// <summary>
        /// 0 hides the value, 1 to 5 mean the decimal count plus one, and 100 selects integer
        /// display.
        /// </summary>
        private sbyte formatMode;
        /// <summary>
        /// The number of leading characters of buffer 0 that RefreshLabel keeps as the label
        /// prefix, captured when the format is set.
        /// </summary>
        private int labelLength;
        private float displayScale;
        /// <summary>
        /// 0 turns snapping off. Any value that ApplySnap does not list is logged on first use and
        /// reset to 0.
        /// </summary>
        private float snap;
        private bool bracketValue;
        /// <summary>
        /// When set, overrides the style's thumb height in DrawSlider.
        /// </summary>
        private float? thumbSize;
        private bool integerRange;
        private bool keyHandled;
        /// <summary>
        /// Set by drag updates that reached the notify stage, and consumed by EndDrag to send one
        /// final notification.
        /// </summary>
        private bool pendingCommit;
        /// <summary>
        /// Created lazily on the first stick input, with power 1 and squaring enabled.
        /// </summary>
        private DragAccelerator accelerator;
        private ValueChangedHandler changedHandler;
        /// <summary>
        /// Passes ButtonKind.Colon to the base, which is the kind every value method checks for.
        /// Reset then gives the defaults: range 0 to 100, large step 10, small step 1.
        /// </summary>
        public SliderControl(WindowManager manager, string name, ButtonContainer container, string label, string caption, float x, float y, float width, float height)
            : base(manager, name, container, ButtonKind.Colon, label, caption, x, y, width, height)
        {
            Reset();
        }

        /// <summary>
        /// Restores range, steps, format and snap to defaults. The changed handler, the accelerator
        /// and the initialised flag are left as they are.
        /// </summary>
        public override void Reset()
        {
            keyHandled = true;
            pendingCommit = false;
            thumbSize = null;
            currentValue = 0;
            minValue = 0;
            maxValue = 100;
            largeStep = 10;
            logarithmic = false;
            logBase = null;
            smallStep = 1;
            integerRange = true;
            formatMode = 0;
            labelLength = 0;
            displayScale = 1;
            bracketValue = false;
            snap = 0;
        }

        /// <summary>
        /// Sets both arrow flags together. The track-width maths only looks at CanScrollBack, so
        /// keeping them equal keeps the thumb and the arrows aligned.
        /// </summary>
        public void SetArrowVisibility(bool visible)
        {
            CanScrollBack = visible;
            CanScrollForward = visible;
        }

        public void SetThumbSize(float? size)
        {
            thumbSize = size;
        }

        /// <summary>
        /// integerRange ends up true only because it is assigned after ApplyRange, which sets it to
        /// false.
        /// </summary>
        public void SetIntRange(int low, int high, int largeStepSize = 0, int smallStepSize = 0)
        {
            ApplyRange(low, high, largeStepSize, smallStepSize);
            integerRange = true;
        }

        public void SetFloatRange(float low, float high, float largeStepSize = 0, float smallStepSize = 0)
        {
            ApplyRange(low, high, largeStepSize, smallStepSize);
        }

        public void SetDoubleRange(double low, double high, double largeStepSize = 0, double smallStepSize = 0)
        {
            ApplyRange(low, high, largeStepSize, smallStepSize);
        }

        /// <summary>
        /// Shared by all three range setters. Reversed bounds are swapped, so (100, 0) becomes 0 to
        /// 100. The value is reset to the new low end. min and max are assigned before SetStepSizes
        /// runs, because that method derives its defaults from them.
        /// </summary>
        private void ApplyRange(double low, double high, double largeStepSize, double smallStepSize)
        {
            if (high < low)
            {
                Log2.LogStep("highPos: " + high + " < lowPos: " + low + ". Inverting...");
                var swap = high;
                high = low;
                low = swap;
            }
            currentValue = low;
            minValue = low;
            maxValue = high;
            SetStepSizes(largeStepSize, smallStepSize);
            integerRange = false;
            IsInitialised = true;
        }

        /// <summary>
        /// Zero or negative sizes pick defaults from the current range. Example with range 0 to
        /// 200: a large step of 0 gives 20 and -10 gives 2; a small step of 0 gives 2 and -10 gives
        /// 0.2.
        /// </summary>
        public void SetStepSizes(double largeStepSize, double smallStepSize)
        {
            if (largeStepSize <= -10)
            {

                largeStepSize = Math.Abs((maxValue - minValue) / 100);
            }
            else
                if (largeStepSize <= 0)
                {
                    largeStepSize = Math.Abs((maxValue - minValue) / 10);
                }

            if (smallStepSize <= -10)
            {
                smallStepSize = Math.Abs((maxValue - minValue) / 1000);
            }
            else
                if (smallStepSize <= 0)
                {
                    smallStepSize = Math.Abs((maxValue - minValue) / 100);
                }
            largeStep = largeStepSize;
            smallStep = smallStepSize;
        }

        /// <summary>
        /// With keepLabel true and base.A(0) holding, the current length of buffer 0 becomes the
        /// label prefix length. Otherwise the value replaces the label entirely.
        /// </summary>
        public void SetFormat(bool showValue, int decimals, bool keepLabel, float scale = 0, bool bracketed = true)
        {
            if (!keepLabel || !base.A(0))
            {
                labelLength = 0;
            }
            else
            {
                labelLength = TextExtensions.Length(Buffers[0]);
            }
            // Decimal counts outside 0 to 4 are only logged, and still go into formatMode.
            if (decimals < 0 || decimals > 4)
            {
                Log2.LogStep("Decimal places not supported: " + decimals);
            }
            if (!showValue)
            {
                formatMode = 0;
            }
            else
            {
                formatMode = (sbyte)(1 + decimals);
                bracketValue = bracketed;
                // A scale of 0 means the value is shown unscaled. For example, a scale of 100
                // shows 0.5 as 50.
                if (scale != 0)
                {
                    displayScale = scale;
                }
                else
                {
                    displayScale = 1;
                }
                RefreshLabel();
            }
        }

        /// <summary>
        /// Same label capture as SetFormat, but selects integer display (formatMode 100) with no
        /// decimals and no scale.
        /// </summary>
        public void SetIntegerFormat(bool showValue, bool keepLabel, bool bracketed = true)
        {
            if (!keepLabel || !base.A(0))
            {
                labelLength = 0;
            }
            else
            {
                labelLength = TextExtensions.Length(Buffers[0]);
            }
            if (!showValue)
            {
                formatMode = 0;
            }
            else
            {
                formatMode = 100;
                bracketValue = bracketed;
                RefreshLabel();
            }
        }

        /// <summary>
        /// Rebuilds the button text as the kept label prefix followed by the value, bare, with a
        /// space, or in " [ ]" brackets. It does nothing while formatMode is 0.
        /// </summary>
        public void RefreshLabel()
        {
            if (formatMode == 0)
            {
                return;
            }
            // Read through GetFloat, so decimal display works at float precision.
            var number = GetFloat();
            var text = "";
            // If buffer 0 is shorter than labelLength, the prefix is dropped and only the value is
            // shown.
            if (base.A(0) && Buffers[0].Value.Length >= labelLength)
            {
                text = Buffers[0].Value.Substring(0, labelLength);
            }
            // If the captured prefix already holds a bracketed value, for example "Volume [50]",
            // it is cut back to "Volume" so the old value is not shown twice.
            if (bracketValue && labelLength != 0 && StringUtil.a(text) && text.Contains(" ["))
            {
                int bracketIndex = text.IndexOf(" [");
                if (bracketIndex > 0)
                {
                    text = text.Substring(0, bracketIndex);
                }
            }
            // Integer mode truncates with an int cast, so 7.9 shows as "7".
            if (formatMode == 100)
            {
                if (labelLength == 0)
                {
                    text = ((int)currentValue).ToString();
                }
                else
                    if (bracketValue)
                    {
                        text = text + " [" + ((int)currentValue) + "]";
                    }
                    else
                    {
                        text = text + " " + ((int)currentValue);
                    }
            }
            else
            {
                // formatMode 3 gives the format "N2". So 0.5 with displayScale 100 shows as
                // "50.00", using the current culture's separators.
                if (labelLength == 0)
                {
                    var scaled = number * displayScale;
                    text = scaled.ToString("N" + (formatMode - 1));
                }
                else
                    if (bracketValue)
                    {
                        var scaled = number * displayScale;
                        text = text + " [" + scaled.ToString("N" + (formatMode - 1)) + "]";
                    }
                    else
                    {
                        var scaled = number * displayScale;
                        text = text + " " + scaled.ToString("N" + (formatMode - 1));
                    }
            }
            // The assembled text is handed to B.
            B(text);
        }

        public void SetSnap(float snapSize)
        {
            snap = snapSize;
        }

        public float GetSnap()
        {
            return snap;
        }

        /// <summary>
        /// The typed setters all widen the value to double and call SetValueInternal as a non-drag,
        /// non-forced change.
        /// </summary>
        public void SetIntValue(int newValue, bool notify, sbyte eventKind = 0)
        {
            SetValueInternal(newValue, false, false, notify, eventKind);
        }

        public void SetFloatValue(float newValue, bool notify, sbyte eventKind = 0)
        {
            SetValueInternal(newValue, false, false, notify, eventKind);
        }

        public void SetLongValue(long newValue, bool notify, sbyte eventKind = 0)
        {
            SetValueInternal(newValue, false, false, notify, eventKind);
        }

        public void SetULongValue(ulong newValue, bool notify, sbyte eventKind = 0)
        {
            SetValueInternal(newValue, false, false, notify, eventKind);
        }

        public void SetDoubleValue(double newValue, bool notify, sbyte eventKind = 0)
        {
            SetValueInternal(newValue, false, false, notify, eventKind);
        }

        /// <summary>
        /// The single path for value changes: check the kind, clamp to range, skip if unchanged,
        /// snap, store, refresh the label, write any binding, then notify. Drag updates
        /// additionally mark a pending commit, and eventKind chooses which ButtonNotice, if any, is
        /// raised.
        /// </summary>
        private void SetValueInternal(double newValue, bool fromDrag, bool force, bool notify, sbyte eventKind = 0)
        {
            if (Kind != ButtonKind.Colon)
            {
                Log2.LogStep("Not a scrollbar: " + Label);
                return;
            }
            // Clamping happens before both the equality test and the snap.
            if (newValue < minValue)
            {
                newValue = minValue;
            }
            if (newValue > maxValue)
            {
                newValue = maxValue;
            }
            // An unchanged value still refreshes the label. It can still send an activation
            // request when notify is set and a source exists, but it writes no binding, sets no
            // pending commit and raises no event. EndDrag relies on this to resend the same value.
            if (!force && currentValue == newValue)
            {
                RefreshLabel();
                if (notify && HasSource(false))
                {
                    var request = CreateRequest();
                    // The request carries the drag flag in IsCommitted and the value in Timestamp.
                    request.IsCommitted = fromDrag;
                    request.Timestamp = newValue;
                    Activate(request);
                }
                return;
            }
            newValue = ApplySnap(newValue);
            currentValue = newValue;
            RefreshLabel();
            // Writes the new value into whichever holder the binding kind names. Second bindings
            // receive an sbyte after MathUtil.a, limited to -127 and 127; SecondAlt bindings
            // receive a byte limited to 0 and 255.
            if (Binding.BpM == BindingKind.Second)
            {
                var rounded = MathUtil.a(newValue);
                rounded = MathUtil.a(rounded, -127, 127);
                if (Binding.BpN != null)
                {
                    Binding.BpN.SetValue((sbyte)rounded);
                }
            }
            else
                if (Binding.BpM == BindingKind.SecondAlt)
                {
                    var rounded = MathUtil.a(newValue);
                    rounded = MathUtil.a(rounded, 0, 255);
                    if (Binding.Bpn != null)
                    {
                        Binding.Bpn.SetValue((byte)rounded);
                    }
                }
                else
                    if (Binding.BpM == BindingKind.Third)
                    {
                        if (Binding.BpO != null)
                        {
                            // Third bindings divide by Bpo when it is positive, mirroring
                            // BindIntValue's multiply. Example: a slider value of 50 with Bpo 10
                            // stores 5.
                            if (Binding.Bpo > 0)
                            {
                                Binding.BpO.SetValue(MathUtil.a(newValue / Binding.Bpo));
                            }
                            else
                            {
                                Binding.BpO.SetValue(MathUtil.a(newValue));
                            }
                        }
                    }
                    else
                        if (Binding.BpM == BindingKind.Sixth && Binding.BpU != null)
                        {
                            // Sixth bindings divide by Bpv when it is positive, matching the
                            // multiply in BindFloatValue and SyncFromBinding.
                            if (Binding.Bpv > 0)
                            {
                                Binding.BpU.SetValue((float)newValue / Binding.Bpv);
                            }
                            else
                            {
                                Binding.BpU.SetValue((float)newValue);
                            }
                        }

            // Without notify and a source, NotifyChanged decides whether to go on. When it returns
            // false, the pending commit and the events below are skipped.
            if (notify && HasSource(false))
            {
                var request = CreateRequest();
                request.IsCommitted = fromDrag;
                request.Timestamp = newValue;
                Activate(request);
            }
            else
                if (!NotifyChanged())
                {
                    return;
                }

            if (fromDrag)
            {
                pendingCommit = true;
            }
            // 1 raises BRN and 2 raises BRn. Step, StepBy and MoveBy pass 1, drags pass 2, and any
            // other value raises nothing.
            if (eventKind > 0)
            {
                if (eventKind == 1)
                {
                    RaiseEvent(WindowManager.ButtonNotice.BRN);
                }
                else
                    if (eventKind == 2)
                    {
                        RaiseEvent(WindowManager.ButtonNotice.BRn);
                    }
            }
        }

        /// <summary>
        /// Rounds to the snap grid using Math.Round, which rounds halves to even. Examples: a snap
        /// of 0.125 turns 3.3 into round(26.4) / 8 = 3.25, and a snap of 10 turns 47 into 50.
        /// </summary>
        private double ApplySnap(double newValue)
        {
            if (snap <= 0)
            {
                return newValue;
            }
            if (snap == 1)
            {
                return Math.Round(newValue);
            }
            if (snap == 0.1f)
            {
                return Math.Round(newValue * 10) * 0.1;
            }
            if (snap == 0.01f)
            {
                return Math.Round(newValue * 100) * 0.01;
            }
            if (snap == 0.001f)
            {
                return Math.Round(newValue * 1000) * 0.001;
            }
            if (snap == 0.0001f)
            {
                return Math.Round(newValue * 10000) * 0.0001;
            }
            if (snap == 10)
            {
                return Math.Round(newValue / 10) * 10;
            }
            if (snap == 0.125f)
            {
                return Math.Round(newValue * 8) / 8;
            }
            if (snap == 0.0625f)
            {
                return Math.Round(newValue * 16) / 16;
            }
            // Clearing snap means the warning is logged once, and later values pass through
            // unsnapped.
            Log2.LogStep("Unsupported snap value: " + snap);
            snap = 0;
            return newValue;
        }

        /// <summary>
        /// The handler is detached while the value is set, so a RaiseUpdate during the set calls
        /// nothing and HasUpdateHandler reports false. The handler is attached only afterwards.
        /// </summary>
        public void SetValueWithHandler<T>(T newValue, ValueChangedHandler handler, bool notify = false)
        {
            changedHandler = null;
            SetGenericValue(newValue, notify);
            changedHandler = handler;
        }

        public void SetChangedHandler(ValueChangedHandler handler)
        {
            changedHandler = handler;
        }

        public void ClearChangedHandler()
        {
            changedHandler = null;
        }

        internal override bool HasUpdateHandler()
        {
            return changedHandler != null;
        }

        internal override void RaiseUpdate()
        {
            if (changedHandler != null)
            {
                // Copied to a local before the call.
                var handler = changedHandler;
                handler(this);
            }
        }

        /// <summary>
        /// Dispatches on the runtime type code of the boxed value. uint goes through SetLongValue
        /// so it keeps its full range. long, ulong, decimal and other types are logged and ignored.
        /// A null argument throws at GetType.
        /// </summary>
        private void SetGenericValue<T>(T newValue, bool notify)
        {
            switch (Type.GetTypeCode(newValue.GetType()))
            {
                case TypeCode.Byte:
                    SetIntValue((int)((byte)(object)newValue), notify);
                    break;
                case TypeCode.SByte:
                    SetIntValue((int)((sbyte)(object)newValue), notify);
                    break;
                case TypeCode.Int16:
                    SetIntValue((int)((short)(object)newValue), notify);
                    break;
                case TypeCode.UInt16:
                    SetIntValue((int)((ushort)(object)newValue), notify);
                    break;
                case TypeCode.Int32:
                    SetIntValue((int)(object)newValue, notify);
                    break;
                case TypeCode.UInt32:
                    SetLongValue((long)((uint)(object)newValue), notify);
                    break;
                case TypeCode.Single:
                    SetFloatValue((float)(object)newValue, notify);
                    break;
                case TypeCode.Double:
                    SetDoubleValue((double)(object)newValue, notify);
                    break;
                default:
                    {
                        Log2.LogStep("Unsupported type:" + (newValue.GetType()));
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing unless the button is a slider and BindSByte accepts the holder. It then
        /// pulls the holder's current value into the slider.
        /// </summary>
        public void BindSByteValue(SByteHolder holder, bool notify)
        {
            if (Kind != ButtonKind.Colon)
            {
                return;
            }
            if (!BindSByte(holder))
            {
                return;
            }
            SetIntValue(holder.GetValue(), notify);
        }

        public void BindByteValue(ByteHolder holder, bool notify)
        {
            if (Kind != ButtonKind.Colon)
            {
                return;
            }
            if (!BindByte(holder))
            {
                return;
            }
            SetIntValue(holder.GetValue(), notify);
        }

        /// <summary>
        /// The slider shows the holder value multiplied by Bpo. Example: a holder value of 5 with
        /// Bpo 10 sets the slider to 50.
        /// </summary>
        public void BindIntValue(IntHolder holder, int scale, bool notify)
        {
            if (Kind != ButtonKind.Colon)
            {
                return;
            }
            if (!BindInt(holder, scale))
            {
                return;
            }
            SetIntValue(holder.GetValue() * Binding.Bpo, notify);
        }

        /// <summary>
        /// This one binds before checking the kind, then multiplies the holder value by Bpv.
        /// </summary>
        public void BindFloatValue(FloatHolder holder, float scale, bool notify)
        {
            if (!BindFloat(holder, scale))
            {
                return;
            }
            if (Kind != ButtonKind.Colon)
            {
                return;
            }
            if (holder == null)
            {
                return;
            }
            SetFloatValue(holder.GetValue() * Binding.Bpv, notify);
        }

        /// <summary>
        /// Reads the bound holder back into the slider with the same scaling the Bind methods use.
        /// Binding kinds without a case are logged and left unchanged.
        /// </summary>
        internal void SyncFromBinding(bool notify)
        {
            if (Kind != ButtonKind.Colon)
            {
                return;
            }
            switch (Binding.BpM)
            {
                case BindingKind.Second:
                    {
                        SetIntValue((int)Binding.BpN.GetValue(), notify);
                        break;
                    }
                case BindingKind.SecondAlt:
                    {
                        SetIntValue((int)Binding.Bpn.GetValue(), notify);
                        break;
                    }
                case BindingKind.Third:
                    {
                        SetIntValue(Binding.BpO.GetValue() * Binding.Bpo, notify);
                        break;
                    }
                case BindingKind.Sixth:
                    {
                        SetFloatValue(Binding.BpU.GetValue() * Binding.Bpv, notify);
                        break;
                    }
                default:
                    {
                        Log2.LogStep("Type not implemented: " + Binding.BpM);
                        break;
                    }
            }
        }

        /// <summary>
        /// Switches the value-to-position mapping in GetThumbX and PositionToValueCore between
        /// linear and logarithmic.
        /// </summary>
        public void SetChoiceLayout(bool useLogScale = true, float? scaleBase = null)
        {
            logarithmic = useLogScale;
            logBase = scaleBase;
        }

        /// <summary>
        /// Truncates toward zero. A wrong button kind yields -1.
        /// </summary>
        public int GetInt()
        {
            if (Kind != ButtonKind.Colon)
            {
                Log2.LogStep("Bad type: " + Kind);
                return -1;
            }
            return (int)GetDouble();
        }

        public float GetFloat()
        {
            if (Kind != ButtonKind.Colon)
            {
                Log2.LogStep("Bad type: " + Kind);
                return -1;
            }
            return (float)GetDouble();
        }

        public float k() => GetFloat();

        /// <summary>
        /// Values outside -128 to 127 are logged and give 0, so 200 returns 0.
        /// </summary>
        public sbyte GetSByte2()
        {
            if (Kind != ButtonKind.Colon)
            {
                Log2.LogStep("Bad type: " + Kind);
                return -1;
            }
            var number = (int)GetDouble();
            if (number < sbyte.MinValue || number > sbyte.MaxValue)
            {
                Log2.LogStep("Bad value: " + number);
                return 0;
            }
            return (sbyte)number;
        }

        /// <summary>
        /// Values outside 0 to 255 are logged and give 0. A wrong kind also gives 0, not -1.
        /// </summary>
        public byte GetByte()
        {
            if (Kind != ButtonKind.Colon)
            {
                Log2.LogStep("Bad type: " + Kind);
                return 0;
            }
            var number = (int)GetDouble();
            if (number < byte.MinValue || number > byte.MaxValue)
            {
                Log2.LogStep("Bad value: " + number);
                return 0;
            }
            return (byte)number;
        }

        public double GetDouble()
        {
            if (Kind != ButtonKind.Colon)
            {
                Log2.LogStep("Bad type: " + Kind);
                return -1;
            }
            return currentValue;
        }

        /// <summary>
        /// Draw and BJ run only when Bi() returns true.
        /// </summary>
        internal override void OnUpdate()
        {
            if (!Bi())
            {
                return;
            }
            Draw();
            BJ();
        }

        /// <summary>
        /// The slider graphics are drawn between base.B and a, all with the same state.
        /// </summary>
        internal override void Draw()
        {
            var state = Bj();
            base.B(state);
            DrawSlider(state);
            a(state);
        }

        /// <summary>
        /// The thumb height comes from thumbSize, or from the style's BsH, multiplied by aT(). It
        /// is capped at the button height and centred vertically. Arrows sit Bsg in from each edge
        /// and are Bsf wide. The thumb is always drawn in the Normal state.
        /// </summary>
        private void DrawSlider(Renderer.State state)
        {
            WindowManager.DialogListItem style = Bo();
            float thumbHeight;
            if (thumbSize != null)
            {
                thumbHeight = Convert.ToSingle(thumbSize) * aT();
            }
            else
            {
                thumbHeight = style.BsH * aT();
            }
            if (thumbHeight > Bounds.H)
            {
                thumbHeight = Bounds.H;
            }
            var thumbX = GetThumbX();
            var top = Bounds.Y + Bounds.H / 2 - thumbHeight / 2;
            ColourRGBA? tint = null;
            if (HasTint)
            {
                tint = Tint;
            }
            tint = A(tint);
            if (CanScrollBack)
            {
                Host.Textures.A(Host.Textures.a(Renderer.StandardTexture.LeftArrow), state, Bounds.X + style.Bsg, top, style.Bsf, style.BsH, tint);
            }
            if (CanScrollForward)
            {
                Host.Textures.A(Host.Textures.a(Renderer.StandardTexture.RightArrow), state, Bounds.X + Bounds.W - style.Bsf - style.Bsg, top, style.Bsf, style.BsH, tint);
            }
            Host.Textures.A(Host.Textures.a(Renderer.StandardTexture.ScrollButton), Renderer.State.Normal, thumbX, top, style.Bsh * @as(), thumbHeight, tint);
        }

        /// <summary>
        /// A press handles, in order: the left arrow, the right arrow, grabbing the thumb, and
        /// paging toward the click. Any other action, or a release, ends a drag.
        /// </summary>
        internal override bool ProcessAction(sbyte action, bool pressed, byte source, bool repeat)
        {
            IsPressed = false;
            if (!base.ValidateAction(action, pressed, source))
            {
                return false;
            }
            // Returns true only if no drag was active when the release arrived.
            if (action != 0 || !pressed)
            {
                var wasIdle = false;
                if (Alignment2 == 0)
                {
                    wasIdle = true;
                }
                EndDrag();
                return wasIdle;
            }
            IsPressed = true;
            var mouseX = Host.Ww.X;
            var left = Bounds.X;
            // Presses outside the horizontal bounds are not consumed.
            if (mouseX < left || mouseX >= left + Bounds.W)
            {
                return false;
            }
            var style = Bo();
            // The arrow zones use strict comparisons, so their edge pixels fall through to the
            // thumb and track tests.
            if (CanScrollBack && mouseX > left + style.Bsg && mouseX < left + style.Bsg + style.Bsf)
            {
                StepArrow(0);
                return true;
            }
            if (CanScrollForward && mouseX > left + Bounds.W - style.Bsg - style.Bsf && mouseX < left + Bounds.W - style.Bsg)
            {
                StepArrow(1);
                return true;
            }
            var thumbX = GetThumbX();
            var thumbWidth = style.Bsh * @as();
            if (mouseX >= thumbX && mouseX < thumbX + thumbWidth)
            {
                // Stores the grab point relative to the thumb's centre, so UpdateChoice can move
                // the thumb by the pointer's movement without a jump.
                CachedStartX = mouseX - thumbX - thumbWidth / 2;
                Alignment2 = 1;
                return true;
            }
            // A click on the track pages by one largeStep toward the click. Clicks that map
            // outside the range are not consumed.
            double clickedValue = PositionToValue(mouseX);
            if (clickedValue < minValue || clickedValue > maxValue)
            {
                return false;
            }
            if (clickedValue > currentValue)
            {
                StepBy(1);
                return true;
            }
            StepBy(-1);
            return true;
        }

        /// <summary>
        /// EndDrag runs first, so a pending commit is sent before the base clears its own state.
        /// </summary>
        internal override void ClearPending()
        {
            EndDrag();
            base.ClearPending();
        }

        /// <summary>
        /// 0 steps down by one smallStep, and any other value steps up.
        /// </summary>
        private void StepArrow(int direction)
        {
            if (direction == 0)
            {
                Step(-1);
            }
            else
            {
                Step(1);
            }
        }

        /// <summary>
        /// Runs while a drag is active. Subtracting CachedStartX and then the half thumb width
        /// inside PositionToValueCore leaves the thumb's old position plus the pointer delta.
        /// Example: grabbing and then moving 10 pixels right moves the thumb 10 pixels.
        /// </summary>
        internal override bool UpdateChoice()
        {
            if (!CanInteractNow())
            {
                return false;
            }
            if (Alignment2 == 0)
            {
                return false;
            }
            double newValue;
            var mouseX = Host.Ww.X;
            mouseX -= CachedStartX;
            newValue = PositionToValue(mouseX);
            // Sent as a drag change (fromDrag true, eventKind 2), so EndDrag later sends a final
            // non-drag notification.
            SetValueInternal(newValue, true, false, true, 2);
            return true;
        }

        /// <summary>
        /// Steps once for every whole or partial unit of amount. Example: 2.3 runs the loop for i =
        /// 0, 1 and 2, giving three small steps. Each step raises its own BRN, and one BRn follows
        /// if the value moved.
        /// </summary>
        internal override bool HandleAnalog(float amount)
        {
            if (!CanHandleAnalog())
            {
                return false;
            }
            var previous = currentValue;
            if (amount > 0)
            {
                for (int i = 0; i < amount; i++)
                {
                    StepArrow(1);
                }
            }
            else
                if (amount < 0)
                {
                    for (int i = 0; i < -amount; i++)
                    {
                        StepArrow(0);
                    }
                }
            if (currentValue != previous)
            {
                RaiseEvent(WindowManager.ButtonNotice.BRn);
            }
            return true;
        }

        /// <summary>
        /// Reports true while a thumb drag is in progress.
        /// </summary>
        internal override bool IsActionHeld()
        {
            if (!CanHandleClick())
            {
                return false;
            }
            return Alignment2 != 0;
        }

        /// <summary>
        /// Alignment2 back at 0 marks no drag. If drag updates were sent, the current value is
        /// resent as a non-drag notification. It takes the unchanged-value path in
        /// SetValueInternal, so only the request goes out.
        /// </summary>
        private void EndDrag()
        {
            Alignment2 = 0;
            IsPressed = false;
            if (pendingCommit)
            {
                pendingCommit = false;
                SetValueInternal(GetDouble(), false, false, true);
            }
        }

        /// <summary>
        /// no, nC, mh and nc page by largeStep; NG and ng move one smallStep. Every other key is
        /// passed to ResolveKey as unhandled.
        /// </summary>
        internal override bool HandleKey(KeyCode key)
        {
            if (!CanHandleKey())
            {
                return false;
            }
            keyHandled = false;
            switch (key)
            {
                case KeyCode.no:
                    {
                        StepBy(-1);
                        break;
                    }
                case KeyCode.mh:
                    {
                        StepBy(1);
                        break;
                    }
                case KeyCode.NG:
                    {
                        Step(-1);
                        break;
                    }
                case KeyCode.ng:
                    {
                        Step(1);
                        break;
                    }
                case KeyCode.nc:
                    {
                        StepBy(1);
                        break;
                    }
                case KeyCode.nC:
                    {
                        StepBy(-1);
                        break;
                    }
                default:
                    {
                        keyHandled = false;
                        return base.ResolveKey(key, false);
                    }
            }
            keyHandled = true;
            return base.ResolveKey(key, true);
        }

        /// <summary>
        /// BRR and BRr step down and up when input.BRy holds. Both buttons are consumed even when
        /// it does not hold.
        /// </summary>
        internal override bool HandleEvent(WindowManager.GamepadInput input)
        {
            switch (input.BRY)
            {
                case WindowManager.GamepadButton.BRR:
                    {
                        if (input.BRy)
                        {
                            Step(-1);
                        }
                        return true;
                    }
                case WindowManager.GamepadButton.BRr:
                    {
                        if (input.BRy)
                        {
                            Step(1);
                        }
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Horizontal stick movement moves the slider by a fraction of the whole range. That
        /// fraction is x × 0.2 × acceleration × Display.DeltaSeconds, per call. For example, with x at 1, a
        /// factor of 1 and DeltaSeconds at 0.016, it moves about 0.32% of the range.
        /// </summary>
        internal override bool HandleAnalogPair(float x, float y)
        {
            if (x == 0)
            {
                return false;
            }
            if (accelerator == null)
            {
                accelerator = new DragAccelerator(1);
            }
            var factor = accelerator.Accelerate(Display, x);
            // The move is relative, so the result is a fraction of the range, which MoveBy clamps.
            MoveBy(x * 0.2f * factor * Display.DeltaSeconds, true);
            return true;
        }

        /// <summary>
        /// Moves only when a full smallStep fits, and does not clamp to the edge. Example: range 0
        /// to 100, small step 1, value 99.5: stepping up does nothing.
        /// </summary>
        public void Step(sbyte direction)
        {
            var newValue = currentValue;
            if (direction < 0)
            {
                if (currentValue >= minValue + smallStep)
                {
                    newValue = currentValue - smallStep;
                }
            }
            else
                if (direction > 0)
                {
                    if (currentValue <= maxValue - smallStep)
                    {
                        newValue = currentValue + smallStep;
                    }
                }
            if (newValue == currentValue)
            {
                return;
            }
            SetValueInternal(newValue, false, false, true, 1);
        }

        /// <summary>
        /// Unlike Step, this clamps to the edge. Example: at 95 with a large step of 10, stepping
        /// up gives 100.
        /// </summary>
        public void StepBy(int direction)
        {
            var newValue = currentValue;
            if (direction > 0)
            {
                newValue = newValue + largeStep;
            }
            else
                if (direction < 0)
                {
                    newValue = newValue - largeStep;
                }
            if (newValue >= maxValue)
            {
                newValue = maxValue;
            }
            if (newValue < minValue)
            {
                newValue = minValue;
            }
            SetValueInternal(newValue, false, false, true, 1);
        }

        /// <summary>
        /// In relative mode the amount is a fraction of the range, so 0.1 over 0 to 50 adds 5.
        /// Otherwise it is added as is. No call is made if clamping leaves the value unchanged.
        /// </summary>
        public void MoveBy(float amount, bool relative)
        {
            var newValue = currentValue;
            if (relative)
            {
                newValue += amount * (maxValue - minValue);
            }
            else
            {
                newValue += amount;
            }
            if (newValue > maxValue)
            {
                newValue = maxValue;
            }
            if (newValue < minValue)
            {
                newValue = minValue;
            }
            if (newValue == currentValue)
            {
                return;
            }
            SetValueInternal(newValue, false, false, true, 1);
        }

        /// <summary>
        /// The drag ends, and any pending commit is sent, before the base releases.
        /// </summary>
        internal override void Release()
        {
            EndDrag();
            base.Release();
        }

        /// <summary>
        /// Maps the current value to the thumb's left edge. The track starts BsK in from the left,
        /// plus Bsf when arrows show. Its width is Bounds.W minus the thumb width, 2·BsK and, with
        /// arrows, 2·Bsf. Linear example: range 0 to 100, value 25, track 200 puts the thumb 50
        /// past the start.
        /// </summary>
        private float GetThumbX()
        {
            double offset, range;
            float start;
            var left = Bounds.X;
            WindowManager.DialogListItem style = Bo();
            var thumbWidth = style.Bsh * @as();
            // Bends the position along ln(f·(e−1)+1), which maps 0 to 0 and 1 to 1. Example: f =
            // 0.5 gives about 0.620 of the track.
            if (logarithmic && maxValue > minValue)
            {
                var fraction = (currentValue - minValue) / (maxValue - minValue);
                if (fraction < 0)
                {
                    fraction = 0;
                }
                if (fraction > 1)
                {
                    fraction = 1;
                }
                double scaled = 0;
                if (fraction > 0)
                {
                    if (logBase == null)
                    {
                        scaled = Math.Log(fraction * ((Math.E) - 1) + 1);
                    }
                    else
                    {
                        // With logBase 2 the curve's base is about 5.437, and dividing by its log
                        // keeps the end points at 0 and 1.
                        var baseValue = (Math.E) * (float)logBase;
                        try
                        {
                            scaled = Math.Log(fraction * (baseValue - 1) + 1) / Math.Log(baseValue);
                        }
                        catch (Exception ex)
                        {
                            Log2.LogException(ex, null);
                        }
                    }
                }
                offset = scaled * (maxValue - minValue);
            }
            else
            {
                offset = currentValue - minValue;
            }
            if (CanScrollBack)
            {
                offset *= Bounds.W - thumbWidth - style.BsK * 2 - style.Bsf * 2;
            }
            else
            {
                offset *= left + Bounds.W - left - thumbWidth - style.BsK * 2;
            }
            if (CanScrollBack)
            {
                start = left + style.BsK + style.Bsf;
            }
            else
            {
                start = left + style.BsK;
            }
            range = maxValue - minValue;
            // An empty range pins the thumb at the track start and avoids dividing by zero.
            if (range == 0)
            {
                return start;
            }
            offset = offset / range;
            offset = offset + start;
            return (float)offset;
        }

        private double PositionToValue(float position)
        {
            return PositionToValueCore(position);
        }

        /// <summary>
        /// The inverse of GetThumbX. It removes the half thumb width and the track start, then
        /// scales by range over track width. In log mode it undoes the curve with (e^f−1)/(e−1).
        /// Example: 0.620 maps back to 0.5.
        /// </summary>
        private double PositionToValueCore(float position)
        {
            double result, track;
            var left = Bounds.X;
            WindowManager.DialogListItem style = Bo();
            var thumbWidth = style.Bsh * @as();
            if (CanScrollBack)
            {
                result = position - thumbWidth / 2 - (left + style.BsK + style.Bsf);
                result *= maxValue - minValue;
                track = Bounds.W - thumbWidth - style.BsK * 2 - style.Bsf * 2;
            }
            else
            {
                result = position - thumbWidth / 2 - (left + style.BsK);
                result *= maxValue - minValue;
                track = Bounds.W - thumbWidth - style.BsK * 2;
            }
            // A zero-width track returns 0, whatever the range.
            if (track == 0)
            {
                return 0;
            }
            result /= track;
            result += minValue;
            // Clamping only applies to positions inside the button, so positions outside it can
            // map beyond the range. ProcessAction rejects those, and SetValueInternal clamps them.
            if (position >= left && result < minValue)
            {
                result = minValue;
            }
            if (position < left + Bounds.W && result > maxValue)
            {
                result = maxValue;
            }
            if (logarithmic && maxValue > minValue)
            {
                var fraction = (result - minValue) / (maxValue - minValue);
                if (fraction < 0)
                {
                    fraction = 0;
                }
                if (fraction > 1)
                {
                    fraction = 1;
                }
                double scaled = 0;
                if (logBase == null)
                {
                    if (fraction > 0)
                    {
                        scaled = (Math.Exp(fraction) - 1) / ((Math.E) - 1);
                    }
                }
                else
                {
                    var baseValue = (Math.E) * (float)logBase;
                    if (fraction > 0)
                    {
                        scaled = (Math.Pow(baseValue, fraction) - 1) / (baseValue - 1);
                    }
                }
                return scaled * (maxValue - minValue) + minValue;
            }
            return result;
        }

        /// <summary>
        /// True only when the pointer is within the button's vertical bounds and the thumb's
        /// horizontal span.
        /// </summary>
        public bool IsMouseOver()
        {
            if (Host == null)
            {
                return false;
            }
            if (Host.Ww.Y < Bounds.Y || Host.Ww.Y >= Bounds.Y + Bounds.H)
            {
                return false;
            }
            WindowManager.DialogListItem style = Bo();
            var thumbX = GetThumbX();
            if (Host.Ww.X < thumbX || Host.Ww.X >= thumbX + style.Bsh * @as())
            {
                return false;
            }
            return true;
        }
    }
}
