/*
 * Implements a button's interaction state, drawing helpers, size measurement, a simple animation
 * record, checkbox behaviour and choice-list content. Press, Release, Activate and Deactivate
 * share the IsHovered and IsActive2 flags, and the cached interactable flag is refreshed by
 * UpdateInteractable after activation changes. For checkboxes, ArrangeArrows lays out the label
 * and, for centred text, stores Offset; DrawCheckBox later reads Offset to place the box and draws
 * nothing while it is zero. Every choice member first passes EnsureChoice, so InitChoice must have
 * created Choice. The content setters then reset the entry counters, recompute segment widths and
 * refresh the scroll arrows, in that order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Engine;

using App.Core;
using App.Menus;
using Utilities;


namespace App.Widgets
{
    public partial class Button
    {
        #region Utility

        /// <summary>
        /// Returns false when there is no canvas or controller, so the caller can skip drawing.
        /// Returns true without touching the clip when the host is not drawing. Otherwise it clips
        /// the rectangle so it never starts above or left of the controller origin, then applies
        /// that clip.
        /// </summary>
        protected bool ClipAndDraw(float x, float y, float width, float height)
        {
            if (Host.Canvas == null)
                return false;

            if (Controller == null)
                return false;

            if (Host.IsDrawing() == false)
            {
                return true;
            }
            
            if (Controller != null)
            {
                // Moving the top edge down to the origin also shrinks the height by the same
                // amount. For example, y = 10 with origin Y = 30 and height 100 becomes y = 30 and
                // height 80. The horizontal check below does the same for x and width.
                if (y < Controller.Origin.Y)
                {
                    height -= Controller.Origin.Y - y;
                    y = Controller.Origin.Y;
                }

                if (x < Controller.Origin.X)
                {
                    width -= Controller.Origin.X - x;
                    x = Controller.Origin.X;
                }
            }

            // Canvases that use a clip stack get a push, onto the layout's stack when there is one
            // or else onto the canvas itself. Other canvases have their clip set directly instead.
            if (Host.Canvas.UsesClipStack())
            {
                if (Host.Layout.ClipStack != null)
                    Host.Layout.ClipStack.Push(new Dimension(x, y, width, height));
                else
                    Host.Canvas.PushClip(new Dimension(x, y, width, height));
            }
            else
                Host.Canvas.SetClip(x, y, width, height);

            return true;
        }

        /// <summary>
        /// Its only effect is clearing an active canvas clip. The early returns skip that when
        /// there is no canvas, for a Space button with neither texture nor picture, when the host
        /// is not drawing, or when the height is zero or negative.
        /// </summary>
        public void Present()
        {
            if (Host.Canvas == null)
                return;

            if (Kind == ButtonKind.Space && HasTexture() == false && HasPicture() == false)
                return;

            if (Host.IsDrawing() == false)
                return;

            if (Extent.H <= 0f)
                return;

            if (Host.Canvas.IsClipped())
                Host.Canvas.ResetClip();
        }

        /// <summary>
        /// A second press while IsHovered is already set does nothing, so capture and the handler
        /// call happen once per press. Only Slash buttons take capture.
        /// </summary>
        internal virtual void Press()
        {
            if (IsHovered)
                return;
            
            IsHovered = true;
            
            if (Kind == ButtonKind.Slash)
                AcquireCapture();

            Host.Invalidate();

            if (toggleHandler != null)
                toggleHandler(true);
        }

        internal virtual void Release()
        {
            // This cleanup for Comma, Dash and Slash runs on every release, even when the button
            // was not hovered.
            switch (Kind)
            {
                case ButtonKind.Comma:
                    ClearFocusState();
                    break;
                case ButtonKind.Dash:
                    CloseList(false, true);
                    break;
                case ButtonKind.Slash:
                    ResetDragState();
                    break;
            }
           
            Deactivate2();

            // The handler gets false only if a press had set IsHovered, so each notified press is
            // matched by exactly one notified release.
            if (IsHovered)
            {
                IsHovered = false;
                Host.Invalidate();

                if (toggleHandler != null)
                    toggleHandler(false);
            }
        }
        
        internal void Activate()
        {
            // Activating an already active button does nothing, so the scroll and invalidate steps
            // run only on the transition to active.
            if (IsActive2)
                return;

            if (isRefreshing)    //  recursion guard.
                return;

            // The flag is set before any work and cleared at the end, so any re-entry into
            // Activate during this body returns at the check above.
            isRefreshing = true;
            
            IsActive2 = true;
            
            // IsActive2 is set first so that the interactable value computed here reflects the new
            // active state.
            UpdateInteractable();
            
            if (IsEnabled() && Host != null && Controller != null)
            {
                // The controller's scroll is updated only when ScrollIntoView reports true, and
                // only for enabled buttons with both a host and a controller.
                if (Host.ScrollIntoView(Bounds, null))
                    Controller.UpdateScroll();
            }
            
            if (Host != null)
                Host.Invalidate();

            isRefreshing = false;
        }

        internal void Deactivate()
        {
            if (!IsActive2)
                return;

            // A hovered button is released while it still counts as active, before the flag is
            // cleared and interactable is recomputed.
            if (IsHovered)
                Release();

            IsActive2 = false;
            
            UpdateInteractable();

            Host.Invalidate();
        }

        /// <summary>
        /// Returns the cached value without re-evaluating it, so it is only current after
        /// UpdateInteractable has run, as Activate and Deactivate do.
        /// </summary>
        internal bool IsInteractable()
        {
            return interactable;
        }

        internal void UpdateInteractable()
        {
            interactable = ComputeInteractable();
        }
                
        /// <summary>
        /// Hidden, disabled or not-ready buttons are never interactable. Among the kinds, Space,
        /// Mark, Brace and Close are always excluded. A Word button is excluded when its controller
        /// has no default button and it has no source. A Bracket button is excluded only when it is
        /// a DetailsBox that reports it is not selectable. Everything else is interactable.
        /// </summary>
        private bool ComputeInteractable()
        {
            if (!IsShown())
                return false;

            if (!IsEnabled())
                return false;

            if (!IsReady())
                return false;
                        
            if (Kind == ButtonKind.Word && Controller != null && Controller.GetDefaultButton(false) == null && HasSource(true) == false)
                return false;

            if (Kind == ButtonKind.Space)
                return false;

            if (Kind == ButtonKind.Mark)
                return false;

            if (Kind == ButtonKind.Bracket)
            {
                // The as-cast tests whether this Bracket button is a DetailsBox. Bracket buttons
                // of other types skip this check and stay interactable.
                if (this as DetailsBox != null && ((DetailsBox) this).IsSelectable() == false)
                    return false;
            }

            if (Kind == ButtonKind.Brace)
                return false;

            if (Kind == ButtonKind.Close)
                return false;

            return true;
        }

        /// <summary>
        /// Returns null when the button is not found in its group or is the first one; otherwise it
        /// returns the button one position earlier in Group.Buttons.
        /// </summary>
        public Button GetPrevious()
        {
            int index = GetIndex();
            if (index < 0)
                return null;

            if (index == 0)
                return null;

            return Group.Buttons[index-1];
        }
        /// <summary>
        /// When the button is not in a group list (index -1), it falls back to the nextButton
        /// field. At the last position it returns null; with three buttons, index 2 equals Count -
        /// 1 and so gives null.
        /// </summary>
        public Button GetNext()
        {
            int index = GetIndex();
            if (index < 0)
                return nextButton;

            if (index >= Group.Buttons.Count - 1)
                return null;

            return Group.Buttons[index+1];
        }

        /// <summary>
        /// Finds the button by reference with a linear scan. It returns -1 and logs when there is
        /// no group or the button is absent.
        /// </summary>
        public int GetIndex()
        {
            if (Group == null)
            {
                Log2.LogStep("No group.");
                return -1;
            }

            for (int i = 0; i < Group.Buttons.Count; i++)
            {
                if (Group.Buttons[i] == this)
                    return i;
            }

            Log2.LogStep("Could not find ourself in group.");
            return -1;
        }

        /// <summary>
        /// Computes a preferred size from the window manager's metrics, without needing a Button
        /// instance. When there is text, the content size comes from the text style for textTexID
        /// and token. The switch at the end then adapts that size per kind. It returns null when
        /// metrics, the style or the renderer are missing, or when the kind has no size rule.
        /// </summary>
        public static Engine.Size? MeasureButton(WindowManager buttonUI, Window textDispArea, ButtonKind buttonType,
            string text, string[] texts, string textTexID, string token, bool hori)
        {
            Engine.Size? contentSize = null;

            WindowManager.DialogListItem defaultGraphics = buttonUI.GetMetrics();
            if (defaultGraphics == null)
                return null;

            float textHeight = 0f;

            Microsoft.Xna.Framework.Vector2 transformation;

            // Without text or texts, contentSize stays null, and only kinds that build a size from
            // metrics alone (Colon, Mark) return a value.
            if (StringUtil.HasText(text) || ArrayUtil.HasItems(texts, false))
            {
                int texId = buttonUI.GetTextureId(textTexID);

                Engine.ColourRGBA foreColour;
                if (buttonUI.TryGetTextStyle(texId, token, out transformation, out foreColour))
                {
                    // The style's scale is multiplied by the metrics' TextScale only when both
                    // components are positive, so a zero or unset TextScale leaves the style scale
                    // as it is.
                    if (defaultGraphics.TextScale.X > 0f && defaultGraphics.TextScale.Y > 0f)
                    {
                        transformation = new Microsoft.Xna.Framework.Vector2(
                            transformation.X * defaultGraphics.TextScale.X,
                            transformation.Y * defaultGraphics.TextScale.Y);
                    }

                    TextRenderer textSprite = buttonUI.GetFonts()?.GetRenderer(texId, true);
                    if (textSprite != null)
                    {
                        // The renderer's scale is changed for measuring and is set back to this
                        // saved value after the size has been computed.
                        Microsoft.Xna.Framework.Vector2 savedScale = textSprite.GetScale();

                        textSprite.SetScaleVectorInUnits(transformation);

                        textHeight = textSprite.GetTextHeight(true, false);

                        float innerWidth;
                        float innerHeight;

                        if (StringUtil.HasText(text))
                        {
                            // check \n
                            if (text.Contains("\n"))
                            {
                                // For multi-line text the width is that of the widest line. The
                                // height is the line height times the line count, so "ab\ncdef"
                                // measures as the width of "cdef" and two line heights.
                                string[] texts2 = text.Split('\n');

                                innerWidth = 0f;
                                foreach (string text2 in texts2)
                                {
                                    innerWidth = System.Math.Max(innerWidth, MeasureText(textSprite, textDispArea, text2));
                                }

                                innerHeight = textSprite.GetTextHeight(true, true) * texts2.Length;
                            }
                            else
                            {
                                innerHeight = textHeight;
                                innerWidth = MeasureText(textSprite, textDispArea, text);
                            }
                        }
                        else if (buttonType == ButtonKind.Star && ArrayUtil.HasItems(texts, false))
                        {
                            innerHeight = textHeight;

                            // Horizontal choices sit side by side, so each label's width plus
                            // padding on both sides is summed. Widths 20 and 30 with ChoicePadding
                            // 5 give 30 + 40 = 70.
                            if (hori)
                            {
                                innerWidth = 0f;
                                foreach (string text2 in texts)
                                {
                                    innerWidth += MeasureText(textSprite, textDispArea, text2) + defaultGraphics.ChoicePadding * 2f;
                                }
                            }
                            else
                            {
                                // Non-horizontal layout uses the widest label plus both paddings,
                                // times the count from ArrayUtil.Count. Widths 20 and 30 with
                                // padding 5 and two entries give (30 + 10) × 2 = 80.
                                float maxWidth = 0f;
                                foreach (string text2 in texts)
                                {
                                    maxWidth = System.Math.Max(maxWidth, MeasureText(textSprite, textDispArea, text2));
                                }

                                innerWidth = (maxWidth + defaultGraphics.ChoicePadding * 2f) * ArrayUtil.Count(texts, false);
                            }
                        }
                        else if ((buttonType == ButtonKind.Slash || buttonType == ButtonKind.Dash) && ArrayUtil.HasItems(texts, false))
                        {
                            innerHeight = textHeight;

                            innerWidth = 0f;

                            // Slash uses ScrollPadding and Dash uses DropPadding, applied on both
                            // sides of the widest entry. Dash then adds two ArrowWidth amounts.
                            float pad = (buttonType == ButtonKind.Slash ? defaultGraphics.ScrollPadding : defaultGraphics.DropPadding);

                            foreach (string text2 in texts)
                            {
                                innerWidth = System.Math.Max(innerWidth, MeasureText(textSprite, textDispArea, text2) + (pad*2f));
                            }

                            if (buttonType == ButtonKind.Dash)
                            {
                                innerWidth += defaultGraphics.ArrowWidth + defaultGraphics.ArrowWidth;
                            }
                        }
                        else
                            return null;

                        // Both heights gain 4 only when there is content height, so an empty
                        // measurement stays at zero.
                        if (innerHeight > 0f)
                        {
                            innerHeight += 4f;
                            textHeight += 4f;
                        }

                        // GetOuterPadding is applied to both sides of the measured width.
                        float outerPadding = GetOuterPadding(buttonType, true, innerWidth, defaultGraphics);
                        innerWidth += outerPadding*2f;

                        textSprite.SetScaleVector(savedScale);


                        contentSize = new Size(innerWidth, innerHeight);
                    }
                    else 
                        return null;
                }
                else
                    return null;
            }
            // This switch decides how the measured content becomes the result. For most text kinds
            // a missing content size yields null.
            switch (buttonType)
            {
                case ButtonKind.Word:
                case ButtonKind.Space:
                case ButtonKind.Comma:
                case ButtonKind.Dash:
                case ButtonKind.Star:
                case ButtonKind.Slash:
                    if (contentSize.HasValue)
                        return contentSize;
                    else
                        return null;
                case ButtonKind.Bracket:
                    if (contentSize.HasValue)
                        return new Size(contentSize.Value.W, textHeight);
                    else
                        return null;
                
                case ButtonKind.Blank:
                case ButtonKind.Period:
                case ButtonKind.Quote:
                case ButtonKind.Plus:
                case ButtonKind.Open:
                case ButtonKind.Close:
                case ButtonKind.Newline:
                case ButtonKind.Symbol:
                    // These kinds have no size rule here; the call is logged and returns null.
                    Log2.LogNoteI();
                    return null;
                case ButtonKind.Colon:
                    // The minimum Colon size is two scroll arrows plus the bar in width, and
                    // ScrollHeight in height. Content can only enlarge it: arrows of 10 and a bar
                    // of 40 give 60, and content 80 wide raises the width to 80.
                    Size scrollerMinSize = new Size(defaultGraphics.ScrollArrowWidth + defaultGraphics.ScrollBarWidth + defaultGraphics.ScrollArrowWidth, defaultGraphics.ScrollHeight);
                    if (contentSize.HasValue)
                    {
                        if (contentSize.Value.W > scrollerMinSize.W)
                            scrollerMinSize.W = contentSize.Value.W;
                        
                        if (contentSize.Value.H > scrollerMinSize.H)
                            scrollerMinSize.H = contentSize.Value.H;
                    }
                    return scrollerMinSize;
                case ButtonKind.Tab:
                    return null;
                case ButtonKind.Brace:
                    return null;
                case ButtonKind.Mark:
                    // Mark starts from zero. It gains MarkHeight when there is text, then adds any
                    // positive content width and height. MarkHeight 6 with 50×20 content gives
                    // 50×26.
                    Size rippleSize = new Size(0f, 0f);

                    if (StringUtil.HasText(text))
                        rippleSize.H = defaultGraphics.MarkHeight;

                    if (contentSize.HasValue)
                    {
                        if (contentSize.Value.W > 0f)
                            rippleSize.W += contentSize.Value.W;
                        if (contentSize.Value.H > 0f)
                            rippleSize.H += contentSize.Value.H;
                    }

                    return rippleSize;
                default:
                    Log2.LogNoteM();
                    return null;
            }
        }
        
        #endregion


        #region Transition

        public void StartAnimation(float? alpha = null, float? separate = null, Vector2? scale = null, double wait = 0, float speed = 1f)
        {
            // Any running animation is replaced. The Start* helpers below each fill only one of
            // alpha, separate or scale and start with no wait.
            Animation = new BlinkTimer(alpha, separate, scale, wait, speed);
        }

        public void StartFadeFrom(float alpha = 0f, float speed = 1f)
        {
            Animation = new BlinkTimer(alpha, null, null, 0, speed);
        }

        public void StartFadeTo(float separate = 0f, float speed = 1f)
        {
            Animation = new BlinkTimer(null, separate, null, 0, speed);
        }

        public void StartSlide(Vector2 scale, float speed = 1f)
        {
            Animation = new BlinkTimer(null, null, scale, 0, speed);
        }

        /// <summary>
        /// Calls Pause on the current animation, if there is one.
        /// </summary>
        internal void ResetAnimation()
        {
            if (Animation != null)
                Animation.Pause();
        }

        /// <summary>
        /// Calls Resume on the current animation, if there is one.
        /// </summary>
        internal void CompleteAnimation()
        {
            if (Animation != null)
                Animation.Resume();
        }

        internal double? GetAnimationProgress(out bool done)
        {
            // done is cleared first so it has a defined value when there is no animation and null
            // is returned.
            done = false;

            if (Animation != null)
                return Animation.GetElapsedSeconds(out done);

            return null;
        }

        /// <summary>
        /// Meant to be called once per frame; it returns true while the button still needs
        /// animating. An animation without an override is dropped at once. While IsElapsed is false
        /// it returns true without changing the values, which is the wait phase.
        /// </summary>
        public bool AdvanceAnimation()
        {
            if (Animation == null)
                return false;

            if (Animation.HasOverride == false)
            {
                Animation = null;
                return false;
            }

            if (!Animation.IsElapsed())
                return true;
            
            var params2 = Animation;

            bool stillTrans = false;
            // Each value below 1 grows by FrameTime × 2 × Scale and is clamped to 1. With
            // FrameTime 0.016 and Scale 1 it grows 0.032 per frame, so it goes from 0 to 1 in 32
            // frames. A value already at 1 is cleared to null on the following call.
            if (params2.ResolvedMinWidth != null)
            {
                if (params2.ResolvedMinWidth.Value < 1f)
                {
                    params2.ResolvedMinWidth += Display.FrameTime * 2f * params2.Scale;
                    if (params2.ResolvedMinWidth > 1f)
                        params2.ResolvedMinWidth = 1f;
                    stillTrans = true;
                }
                else
                    params2.ResolvedMinWidth = null;
            }

            if (params2.ResolvedMaxScale != null)
            {
                if (params2.ResolvedMaxScale.Value < 1f)
                {
                    params2.ResolvedMaxScale += Display.FrameTime * 2f * params2.Scale;
                    if (params2.ResolvedMaxScale > 1f)
                        params2.ResolvedMaxScale = 1f;
                    stillTrans = true;
                }
                else
                    params2.ResolvedMaxScale = null;
            }

            // The animation ends only on a call where neither value had to grow. The frame that
            // reaches 1 still returns true, and the next call clears it.
            if (!stillTrans)
            {
                Animation = null;
                return false;
            }
            
            return true;
        }

        public bool HasAnimation()
        {
            return Animation != null;
        }

        public bool HasSecondaryAnimation()
        {
            if (Animation == null)
                return false;

            // Reports true only while the ResolvedMaxScale part is still pending.
            return Animation.ResolvedMaxScale != null;
        }

        public void ClearAnimation()
        {
            Animation = null;
        }
        #endregion

        internal void RaiseEvent(WindowManager.ChangeNotice action)
        {
            // Events are dropped when there is no host, when the host's input is disabled, or when
            // the button is locked.
            if (Host == null || Host.IsInputEnabled() == false)
                return;

            if (IsLocked)
                return;

            // Repeat notices are throttled to one per 0.06 seconds, and lastEventTime holds the
            // earliest time the next one may pass. Repeats at t, t + 0.03 and t + 0.07 send the
            // first and the third.
            if (action == WindowManager.ChangeNotice.Repeat)
            {
                if (DateTime.UtcNow < lastEventTime)
                    return;
                else
                    lastEventTime = DateTime.UtcNow.AddSeconds(0.06);
            }

            Host.Notify(action);
        }
        
        public virtual void ResetState()
        {
            IsChecked = false;
            Offset = 0f;
            IsInitialised = true;
        }
        
        /// <summary>
        /// Only Plus buttons accept this. If a scroll flag is set it is logged, but the check still
        /// proceeds.
        /// </summary>
        public void SetChecked(bool check, bool callHandlers)
        {
            if (Kind != ButtonKind.Plus)
            {
                Log2.LogStep("Button " + Label + " is not a checkbox.");
                return;
            }

            if (CanScrollBack || CanScrollForward)
            {
                Log2.LogStep("Arrows must be false");
            }
            
            IsChecked = check;
            
            // The binding's Alignment selects which typed target receives the state: bool
            // directly, or sbyte, byte or int as 1 for checked and 0 for unchecked. A missing
            // target is skipped.
            if (Binding.Alignment == BindingKind.FirstAlt)
            {
                if (Binding.BoolValue != null)
                    Binding.BoolValue.SetValue(check);
            }
            else if (Binding.Alignment == BindingKind.Second)
            {
                if (Binding.SByteValue != null)
                    Binding.SByteValue.SetValue((sbyte) (check ? 1 : 0));
            }
            else if (Binding.Alignment == BindingKind.SecondAlt)
            {
                if (Binding.ByteValue != null)
                    Binding.ByteValue.SetValue((byte) (check ? 1 : 0));
            }
            else if (Binding.Alignment == BindingKind.Third)
            {
                if (Binding.IntValue != null)
                    Binding.IntValue.SetValue((check ? 1 : 0));
            }

            // With callHandlers and a source, a request carrying the new state in HasSelection is
            // passed to Activate. Otherwise only NotifyChanged is called.
            if (callHandlers && HasSource(false))
            {
                ButtonSnapshot action = CreateRequest();

                action.HasSelection = check;

                Activate(action);
            }
            else
                NotifyChanged();
        }

        /// <summary>
        /// Slash and Dash buttons forward to their own value setters. Every other kind is handled
        /// as a checkbox, and the handler passed in is installed only after the new state has been
        /// written.
        /// </summary>
        public void SetValue<T>(T check, ButtonCallback handler)
        {
            if (Kind == ButtonKind.Slash)
            {
                SetEntryValue(check, handler);
                return;
            }
            if (Kind == ButtonKind.Dash)
            {
                SetValue(check, handler, false);
                return;
            }
            SetUpdateHandler(null);
            SetCheckedFrom(check, false);
            SetUpdateHandler(handler); 
        }

        private void SetCheckedFrom<T>(T check, bool callHandlers)
        {
            // The runtime type selects the conversion. bool is used as is; byte, sbyte and int
            // count as checked only when greater than zero, so sbyte -1 and 0 are unchecked and
            // byte 2 is checked. Other types are logged and leave the state unchanged.
            switch (Type.GetTypeCode(check.GetType()))
            {
                case TypeCode.Boolean:
                    SetChecked((bool) (object)check, callHandlers);
                    break;

                case TypeCode.Byte:
                    SetChecked(((Byte) (object) check > 0), callHandlers);
                    break;

                case TypeCode.SByte:
                    SetChecked(((SByte) (object) check > 0), callHandlers);
                    break;

                case TypeCode.Int32:
                    SetChecked(((Int32) (object) check > 0), callHandlers);
                    break;

                default:
                    Log2.LogStep("Unsupported type:" + check.GetType());
                    break;
            }
        }

        public bool GetChecked()
        {
            return IsChecked;
        }
        
        /// <summary>
        /// Lays out the label inside bounds that are temporarily reduced to leave room for the box.
        /// Each case undoes its own changes in reverse, so Bounds ends up unchanged. Alignments not
        /// listed lay nothing out.
        /// </summary>
        private void ArrangeArrows(Renderer.State state)
        {
            if (HasTextAt(0) == false)
                return;

            TextRenderer textUD = GetTextRenderer();
            if (textUD == null)
                return;

            WindowManager.DialogListItem imgSet = GetMetrics();
            float leftBoxW = imgSet.CheckBoxWidth;
            float rightBoxW = imgSet.CheckBoxMargin;
            float middleBoxW = imgSet.CheckBoxGap;
            // Gap is the space kept between box and label. Like the box metrics, it is scaled by
            // ScaleX when the controller uses scaling.
            float rippleSize = Gap;

            if (Controller != null && Controller.UsesScale && Host.Layout.ScaleX != 1f)
            {
                leftBoxW *= Host.Layout.ScaleX;
                rightBoxW *= Host.Layout.ScaleX;
                middleBoxW *= Host.Layout.ScaleX;
                rippleSize *= Host.Layout.ScaleX;
            }

            float widget_horiz_padding = leftBoxW + rightBoxW + middleBoxW;

            switch (Alignment)
            {
                // With a box width of 16, margin 4 and gap 2, the padding is 22. With Gap 3 and a
                // width of 200, the label is laid out from X + 19 with a width of 178, to the
                // right of the box.
                case TextRenderer.HorizontalAlign.None:

                    Bounds.W -= widget_horiz_padding;
                    Bounds.X += widget_horiz_padding - rippleSize;
                    LayoutLabel();
                    Bounds.X -= widget_horiz_padding - rippleSize;
                    Bounds.W += widget_horiz_padding;
                    break;
                case TextRenderer.HorizontalAlign.Centre:

                    // Centred text gives up the padding on both sides. The cursor is placed at the
                    // end of the longer of the two buffers before layout, and the value returned
                    // by SetCursorIndex(-1) afterwards becomes Offset, which DrawCheckBox uses to
                    // place the box.
                    Bounds.W -= widget_horiz_padding + widget_horiz_padding;
                    Bounds.X += widget_horiz_padding;
                    if (TextExtensions.Length(Buffers[1]) > TextExtensions.Length(Buffers[0]))
                        textUD.SetCursorIndex(TextExtensions.Length(Buffers[1]));
                    else
                        textUD.SetCursorIndex(TextExtensions.Length(Buffers[0]));
                    LayoutLabel();

                    Offset = textUD.SetCursorIndex(-1);

                    Bounds.X -= widget_horiz_padding;
                    Bounds.W += widget_horiz_padding + widget_horiz_padding;
                    break;
                case TextRenderer.HorizontalAlign.Right:

                    // For right alignment the padding comes off the width, but the label shifts
                    // only by Gap, leaving the box space at the right edge.
                    Bounds.W -= widget_horiz_padding;
                    Bounds.X += rippleSize;
                    LayoutLabel();
                    Bounds.X -= rippleSize;
                    Bounds.W += widget_horiz_padding;
                    break;
            }
        }

        private void DrawCheckBox(Renderer.State state)
        {
            Renderer.StandardTexture texId;
            // The checked state alone selects the texture; the tint is used only when HasTint is
            // set.
            if (IsChecked)
            {
                texId = Renderer.StandardTexture.CheckButton;
            }
            else
            {
                texId = Renderer.StandardTexture.UncheckButton;
            }

            WindowManager.DialogListItem imgSet = GetMetrics();
            
            Engine.ColourRGBA? override2 = null;
            if (HasTint)
                override2 = Tint;


            float leftBoxW = imgSet.CheckBoxWidth;
            float middleBoxH = imgSet.CheckBoxHeight;
            float rightBoxW = imgSet.CheckBoxMargin;
            float middleBoxW = imgSet.CheckBoxGap;


            // Widths scale by ScaleX and the box height by ScaleY, so the box can stretch
            // unevenly.
            if (Controller != null && Controller.UsesScale)
            {
                if (Host.Layout.ScaleX != 1f)
                {
                    leftBoxW *= Host.Layout.ScaleX;
                    rightBoxW *= Host.Layout.ScaleX;
                    middleBoxW *= Host.Layout.ScaleX;
                }

                if (Host.Layout.ScaleY != 1f)
                    middleBoxH *= Host.Layout.ScaleY;
            }

            if (HasTextAt(0))
            {
                // boxX1 is the left slot just inside the margin, and boxX2 is the right slot. With
                // X 0, width 200, box 16 and margin 4, these are 4 and 180.
                float boxX1 = Bounds.X + rightBoxW;
                float boxX2 = Bounds.X + Bounds.W - leftBoxW - rightBoxW;

                float boxX;
                switch (Alignment)
                {
                    case TextRenderer.HorizontalAlign.None:

                        boxX = boxX1;
                        
                        break;
                    case TextRenderer.HorizontalAlign.Centre:
                        // A zero Offset means ArrangeArrows has not stored a centred position, so
                        // the box is not drawn. Otherwise it sits one gap after Offset and is
                        // clamped to the two slots. The right limit is checked first, so when
                        // boxX1 exceeds boxX2 the left slot wins.
                        if (Offset == 0f)
                            return;
                        boxX = Offset + middleBoxW;
                        if (boxX > boxX2)
                            boxX = boxX2;
                        if (boxX < boxX1)
                            boxX = boxX1;

                        break;
                    case TextRenderer.HorizontalAlign.Right:

                        boxX = boxX2;
                        
                        break;
                    default:

                        // Alignments not listed above place the box like None, on the left.
                        boxX = boxX1;
                        
                        break;
                }

                Host.Textures.Draw(Host.Textures.Get(texId), state, boxX, Bounds.Y + Bounds.H / 2f - middleBoxH / 2f,
                    leftBoxW, middleBoxH, override2);
            }
            else
            {
                // Without a label the box is centred horizontally and vertically in the bounds.
                Host.Textures.Draw(Host.Textures.Get(texId), state, Bounds.X + Bounds.W / 2f - leftBoxW / 2f, Bounds.Y + Bounds.H / 2f - middleBoxH / 2f,
                    leftBoxW, middleBoxH, override2);
            }
        }

        private void SetFromArrow(SByte value, bool callHandlers)
        {
            // Only the value 0 toggles, and only when callHandlers is set; otherwise nothing
            // changes.
            if (value != 0)
                return;

            if (callHandlers)
            {
                SetChecked(IsChecked ? false : true, true);
            }
        }
        
        private bool TryToggle(SByte value)
        {
            // Value 0 toggles with handlers and reports the input as handled; any other value is
            // left for other handlers.
            if (value != 0)
                return false;

            SetChecked(IsChecked ? false : true, true);

            return true;
        }

        private bool HandleKey3(KeyCode value)
        {
            // Enter and Space toggle the box and run the handlers; other keys are not handled
            // here.
            if (value == KeyCode.Enter || value == KeyCode.Space)
            {
                SetChecked(IsChecked ? false : true, true);

                return true;
            }

            return false;
        }

        private bool HandleInput(WindowManager.GamepadInput value)
        {
            switch (value.Button)
            {
                case WindowManager.GamepadButton.ButtonA:
                case WindowManager.GamepadButton.ButtonB:
                case WindowManager.GamepadButton.ButtonX:
                    // A, B and X are reported as handled on both press and release, but only a
                    // press toggles. Other buttons return false.
                    if (value.IsPressed)
                        HandleKey3(KeyCode.Enter);

                    return true;
            }

            return false;
        }

        #region Choice

        private void InitChoice()
        {
            Choice = new ChoiceSettings();
            // Revision starts at -1 for a new choice state.
            Choice.Revision = -1;
            IsInitialised = true;
        }

        private bool EnsureChoice()
        {
            // All choice members return early through this check when Choice was never created.
            // Star buttons log a different note from other kinds.
            if (Choice == null)
            {
                if (Kind != ButtonKind.Star)
                {
                    Log2.LogStep($"Not a choice button ({Kind}).");
                }
                else
                    Log2.LogNoteR();
                return false;
            }

            return true;
        }

        public void SetSelected(bool on = true)
        {
            if (EnsureChoice() == false)
                return;

            // Setting the current value again does nothing, so selection text is shown only on a
            // real change to on.
            if (Choice.IsVisible == on)
                return;
            Choice.IsVisible = on;

            if (on)
            {
                PrepareSelection();
                // Shows the text of the current selection after PrepareSelection. The
                // null-conditional passes null when no text exists for that index.
                ShowText(GetText(GetSelection())?.Value);
            }

            UpdateArrows();
        }

        public bool IsSelected()
        {
            if (EnsureChoice() == false)
                return false;

            return Choice.IsVisible;
        }

        /// <summary>
        /// Here LineCount is the current index and FirstLine the entry count. The back arrow needs
        /// an index above 0, and the forward arrow needs LineCount &lt; FirstLine - 1. With 3
        /// entries, index 0 gives only forward, and index 2 gives only back.
        /// </summary>
        private void UpdateArrows()
        {
            if (EnsureChoice() == false)
                return;

            if (Choice.IsVisible == false)
            {
                CanScrollBack = false;
                CanScrollForward = false;
            }
            else
            {
                // Both arrows stay off unless the button is active and available, and when the
                // choice is not visible.
                if (IsActive2 && IsAvailable)
                {
                    if (Choice.LineCount > 0)
                        CanScrollBack = true;
                    else
                        CanScrollBack = false;

                    if (Choice.LineCount < Choice.FirstLine-1)
                        CanScrollForward = true;
                    else
                        CanScrollForward = false;
                }
                else
                {
                    CanScrollBack = false;
                    CanScrollForward = false;
                }
            }
        }
        
        public void SetChoiceLayout(bool allowCirc = true, Margin? contentPadding = null)
        {
            if (EnsureChoice() == false)
                return;

            // Only stores the two settings; no widths or arrows are recomputed.
            Choice.IsSelected = allowCirc;
            Choice.Margin = contentPadding;
        }

        public void SetTextEntries(int numEntries, LocalizedText[] texts, bool copy = true)
        {
            if (EnsureChoice() == false)
                return;

            if (texts == null)
            {
                Log2.LogStep("Null texts: " + Label);
                return;
            }

            if (texts.Length == 0)
            {
                Log2.LogStep("invalid num in list: " + texts.Length + " (ID: " + Label + ")");
                return;
            }
            // numEntries may be smaller than the array, but not larger; the extra texts are still
            // kept in Segments.
            if (texts.Length < numEntries)
            {
                Log2.LogStep("Not enought texts: " + texts.Length + " (ID: " + Label + ")");
                return;
            }
            
            // Index and entry count are reset, and every other content source is cleared, so
            // GetText reads these segments.
            Choice.LineCount = 0;
            Choice.FirstLine = numEntries;
            Choice.Layout = null;
            Choice.Theme = null;
            Choice.IsDrawn = false;
            SetListToken(null);

            if (KeepsRawStrings())
            {
                // Raw strings are kept only for the first numEntries texts.
                Choice.Lines = new string[numEntries];
                for (int i = 0; i < numEntries; i++)
                    Choice.Lines[i] = TextExtensions.Text(texts[i]);
            }

            // With copy set, Segments is a new array of new LocalizedText objects. Without it,
            // Segments is the caller's array, so the settings and Translate calls below act on the
            // caller's objects.
            if (copy)
            {
                Choice.Segments = new LocalizedText[texts.Length];
                for (int i = 0; i < Choice.Segments.Length; i++)
                    Choice.Segments[i] = new LocalizedText(texts[i]);
            }
            else
                Choice.Segments = texts;

            foreach (var text in Choice.Segments)
            {
                ApplyTextSettings(text);
                text.Translate(GetTextRenderer(), true);
            }

            IsInitialised = true;
            // Widths are computed before arrows so both reflect the new count.
            RecalculateSegments();
            UpdateArrows();
        }

        public void SetStrings(int numEntries, string[] strings)
        {
            if (EnsureChoice() == false)
                return;

            if (strings == null)
            {
                Log2.LogStep("Null strings: " + Label);
                return;
            }

            if (strings.Length == 0)
            {
                Log2.LogStep("invalid num in list: " + strings.Length + " (ID: " + Label + ")");
                return;
            }
            if (strings.Length < numEntries)
            {
                Log2.LogStep("Not enought strings: " + strings.Length + " (ID: " + Label + ")");
                return;
            }

            // Same reset as SetTextEntries. Here the strings are wrapped in new LocalizedText
            // objects and given text settings, but Translate is not called.
            Choice.LineCount = 0;
            Choice.FirstLine = numEntries;
            Choice.Layout = null;
            Choice.Theme = null;
            Choice.IsDrawn = false;
            SetListToken(null);

            if (KeepsRawStrings())
            {
                Choice.Lines = new string[numEntries];
                for (int i = 0; i < numEntries; i++)
                    Choice.Lines[i] = strings[i];
            }

            Choice.Segments = new LocalizedText[strings.Length];
            for (int i = 0; i < Choice.Segments.Length; i++)
            {
                Choice.Segments[i] = new LocalizedText(strings[i]);
                ApplyTextSettings(Choice.Segments[i]);
            }

            IsInitialised = true;
            RecalculateSegments();
            UpdateArrows();
        }

        public void SetTexts(LocalizedText[] texts)
        {
            if (EnsureChoice() == false)
                return;

            if (texts == null)
            {
                Log2.LogStep("Null texts: " + Label);
                return;
            }

            // Uses every text as an entry, with copying on by default.
            SetTextEntries(texts.Length, texts);
        }

        public void SetStringArray(string[] strings)
        {
            if (EnsureChoice() == false)
                return;

            if (strings == null)
            {
                Log2.LogStep("Null strings: " + Label);
                return;
            }

            // Uses every string as an entry.
            SetStrings(strings.Length, strings);
        }

        public void DistributeWidths(List<string> strings)
        {
            if (EnsureChoice() == false)
                return;

            if (strings == null)
            {
                Log2.LogStep("Null strings: " + Label);
                return;
            }

            // The list is copied into an array and goes through the same checks and reset as
            // SetStrings.
            string[] strings2 = new string[strings.Count];
            for (int i = 0; i < strings.Count; i++)
                strings2[i] = strings[i];

            SetStringArray(strings2);
        }

        public void SetTextProvider(int numEntries, WindowManager.ControlCallbackTarget callback)
        {
            if (EnsureChoice() == false)
                return;

            if (numEntries <= 0)
            {
                Log2.LogStep("invalid num entries: " + numEntries);
                return;
            }

            if (callback == null)
            {
                Log2.LogStep("Null callback: " + Label);
                return;
            }

            // Entries come from the callback stored in Layout, so segments, Theme and token are
            // cleared. The count must be positive because nothing else defines it.
            Choice.LineCount = 0;
            Choice.FirstLine = numEntries;
            Choice.Theme = null;
            Choice.Segments = null;
            Choice.Layout = callback;
            Choice.IsDrawn = false;
            SetListToken(null);

            IsInitialised = true;
            RecalculateSegments();
            UpdateArrows();
        }

        public void SetStringProvider(int numEntries, WindowManager.DialogSelectHandler callback)
        {
            if (EnsureChoice() == false)
                return;

            if (numEntries <= 0)
            {
                Log2.LogStep("invalid num entries: " + numEntries);
                return;
            }

            if (callback == null)
            {
                Log2.LogStep("Null callback: " + Label);
                return;
            }

            // Entries come from the callback stored in Theme; GetText wraps each returned value in
            // a LocalizedText.
            Choice.LineCount = 0;
            Choice.FirstLine = numEntries;
            Choice.Theme = callback;
            Choice.Segments = null;
            Choice.Layout = null;
            Choice.IsDrawn = false;
            SetListToken(null);

            IsInitialised = true;
            RecalculateSegments();
            UpdateArrows();
        }

        public void SetToken(int numEntries, string textTexToken)
        {
            if (EnsureChoice() == false)
                return;

            if (numEntries <= 0)
            {
                Log2.LogStep("invalid num: " + numEntries + " (ID: " + Label + ")");
                return;
            }

            if (StringUtil.HasText(textTexToken) == false)
            {
                Log2.LogStep("Null token (" + Label + ")");
                return;
            }

            // Only this setter sets IsDrawn to true. GetText then reads entries through
            // Localization using ListId, when ListId is 0 or more.
            Choice.LineCount = 0;
            Choice.FirstLine = numEntries;
            Choice.Layout = null;
            Choice.Segments = null;
            Choice.Theme = null;
            Choice.IsDrawn = true;
            SetListToken(textTexToken);

            IsInitialised = true;
            RecalculateSegments();
            UpdateArrows();
        }

        public void SetTextFormat(ResizeHandler arrowData)
        {
            if (EnsureChoice() == false)
                return;

            // Only stored; no recalculation happens here.
            Choice.ResizeCallback = arrowData;
        }

        internal void RefreshSegments()
        {
            RecalculateSegments();
        }

        public void SetSegmentsEnabled(bool autoFit = true)
        {
            if (EnsureChoice() == false)
                return;

            // Turns width calculation on or off. When off, RecalculateSegments clears Widths.
            Choice.IsHighlighted = autoFit;
            RecalculateSegments();
        }

        internal void ConvertStringsToTexts()
        {
            if (EnsureChoice() == false)
                return;

            // Runs only when raw Lines exist and cover every segment. The new texts do not get
            // ApplyTextSettings here. Lines is cleared afterwards, so a second call does nothing.
            if (Choice.Lines == null)
                return;
            if (Choice.Segments == null || Choice.Lines.Length < Choice.Segments.Length)
                return;

            for (int i = 0; i < Choice.Segments.Length; i++)
            {
                Choice.Segments[i] = new LocalizedText(Choice.Lines[i]);
            }

            Choice.Lines = null;
        }

        /// <summary>
        /// Computes each entry's share of Bounds.W from its measured text width. Widths is left
        /// null when the feature is off, there are no entries, there is no renderer, any entry is
        /// empty, or the total is not positive.
        /// </summary>
        private void RecalculateSegments()
        {
            if (Choice == null)
                return;

            if (Choice.IsHighlighted == false)
            {
                Choice.Widths = null;
                return;
            }

            if (Choice.FirstLine <= 0)
            {
                Choice.Widths = null;
                return;
            }

            // The renderer is prepared before it is fetched and used for measuring.
            PrepareTextRenderer();

            TextRenderer textUD = GetTextRenderer();
            if (textUD == null)
            {
                Choice.Widths = null;
                return;
            }
            
            Choice.Widths = new float[Choice.FirstLine];

            float total = 0f;

            for (int i = 0; i < Choice.FirstLine; i++)
            {
                LocalizedText textEntry = GetText(i);
                if (TextExtensions.IsEmpty(textEntry))
                {
                    Log2.LogStep("No text for entry: " + i);
                    Choice.Widths = null;
                    return;
                }

                Choice.Widths[i] = textEntry.MeasureWidth(textUD).Value;

                total += Choice.Widths[i];
            }

            if (total <= 0f)
            {
                Log2.LogNoteH();
                Choice.Widths = null;
                return;
            }

            for (int i = 0; i < Choice.FirstLine; i++)
            {
                // Without the IsEnabled flag the widths scale in proportion: 20, 30 and 50 across
                // 200 give 40, 60 and 100.
                if (Choice.IsEnabled == false)
                    Choice.Widths[i] = Choice.Widths[i] * Bounds.W / total;
                else
                {
                    // With the flag, extraW is a quarter of an even share. The entry at LineCount
                    // gets extraW plus its share of the full width, and the others share the width
                    // minus extraW. For the same input with LineCount 0, extraW is about 16.67, so
                    // the widths are about 56.67, 55 and 91.67.
                    float extraW = Bounds.W / Choice.FirstLine * 0.25f;

                    if (i == Choice.LineCount)
                        Choice.Widths[i] = extraW + (Choice.Widths[i] * Bounds.W / total);
                    else
                        Choice.Widths[i] = Choice.Widths[i] * (Bounds.W - extraW) / total;
                }
            }
        }

        public LocalizedText GetText(int entry)
        {
            if (EnsureChoice() == false)
                return null;
            
            // Sources are tried in a fixed order: the Layout callback, then Segments, then the
            // Theme callback, then the localization list. In this branch the result is returned as
            // it comes.
            if (KeepsRawStrings() == false)
            {
                if (Choice.Layout != null)
                    return Choice.Layout(entry, this);
                else if (Choice.Segments != null)
                    return ArrayUtil.GetAt(Choice.Segments, entry, true, true);
                else if (Choice.Theme != null)
                    return new LocalizedText(Choice.Theme(entry, this));
                else if (Choice.IsDrawn == true && ListId >= 0)
                    return Localization.GetEntry(ListId, entry);
                else 
                    return null;
            }
            else
            {
                // When raw strings are kept, results from callbacks and localization are wrapped
                // in a new LocalizedText and given text settings. Segments are still returned
                // directly.
                LocalizedText result;
                if (Choice.Layout != null)
                    result = new LocalizedText(Choice.Layout(entry, this));
                else if (Choice.Segments != null)
                    return ArrayUtil.GetAt(Choice.Segments, entry, true, true);
                else if (Choice.Theme != null)
                    result = new LocalizedText(Choice.Theme(entry, this));
                else if (Choice.IsDrawn == true && ListId >= 0)
                    result = new LocalizedText(Localization.GetEntry(ListId, entry));
                else
                    return null;

                if (result == null)
                    return null;

                ApplyTextSettings(result);
                return result;
            }
        }

        public int GetCount()
        {
            if (EnsureChoice() == false)
                return default;
            
            return Choice.FirstLine;
        }

        public void SelectIndex(int entry)
        {
            // Passes 0 as the second argument of SetSelection, the same value ApplyValue gets when
            // the callback flag is off.
            SetSelection(entry, 0);
        }

        public void SelectBool(bool check)
        {
            // True maps to index 1 and false to index 0.
            SetSelection(check ? 1 : 0, 0);
        }

        public bool SelectByText(string ntry)
        {
            if (EnsureChoice() == false)
                return false;

            if (StringUtil.IsEmpty(ntry))
            {
                Log2.LogNoteD();
                return false;
            }

            // The search string gets the same text settings as the entries, so SameText compares
            // texts prepared the same way. The first match is selected.
            LocalizedText id_entry = new LocalizedText(ntry);
            ApplyTextSettings(id_entry);

            for (int i = 0; i < GetCount(); i++)
            {
                if (TextExtensions.SameText(id_entry, GetText(i)))
                {
                    SetSelection(i, 0);
                    return true;
                }
            }

            Log2.LogStep("Entry not found: " + ntry);
            return false;
        }
        
        public void SetValueWithFlag<T>(T index, ButtonCallback handler, bool callback = false)
        {
            if (EnsureChoice() == false)
                return;

            // The handler is cleared while the value is applied and installed afterwards. The
            // callback flag reaches SetSelection as 1 or 0.
            SetUpdateHandler(null);
            ApplyValue(index, callback ? (sbyte) 1 : (sbyte) 0);
            SetUpdateHandler(handler);
        }

        private void ApplyValue<T>(T index, SByte callback)
        {
            if (EnsureChoice() == false)
                return;

            // bool goes to SetSelection with a bool argument. The integer types up to 16 bits,
            // plus Int32, are widened to int. Any other type is logged and ignored.
            switch (Type.GetTypeCode(index.GetType()))
            {
                case TypeCode.Boolean:
                    SetSelection((bool) (object) index, callback);
                    break;

                case TypeCode.Byte:
                    SetSelection((int) (Byte) (object) index, callback);
                    break;

                case TypeCode.SByte:
                    SetSelection((int) (SByte) (object) index, callback);
                    break;

                case TypeCode.Int16:
                    SetSelection((int) (Int16) (object) index, callback);
                    break;

                case TypeCode.UInt16:
                    SetSelection((int) (UInt16) (object) index, callback);
                    break;

                case TypeCode.Int32:
                    SetSelection((Int32) (object) index, callback);
                    break;

                default:
                    Log2.LogStep("Unsupported type:" + index.GetType());
                    break;
            }
        }
        #endregion
        /// <summary>
        /// The arrow style always shows an option, so a "nothing selected" index moves to the first.
        /// </summary>
        private void PrepareSelection()
        {
            // With 3 entries, an index of -1 becomes 0; a list with no entries keeps -1.
            if (Choice.LineCount < 0 && Choice.FirstLine > 0)
                Choice.LineCount = 0;
        }

        /// <summary>
        /// A push button (Word) keeps the highlighted look while on, as the chosen part of a
        /// segment drawn with the push-button texture; a choice button shows its selection.
        /// </summary>
        public void SetHighlighted(bool on)
        {
            // Word buttons set IsChecked directly, with no kind check, binding write or change
            // notice. Other kinds go through SetSelected, which logs and returns when there is no
            // Choice.
            if (Kind == ButtonKind.Word)
                IsChecked = on;
            else
                SetSelected(on);
        }
        /// <summary>
        /// Only recomputes the segment widths.
        /// </summary>
        public void BeginLoadComboBox() => RefreshSegments();
    }
}
