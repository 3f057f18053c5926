using System;
using Engine;
using Utilities;

namespace App.Widgets
{
    public partial class Button
    {
        private bool shrinkToFit;
        private float minTextScale;
        private float maxTextScale;
        private Microsoft.Xna.Framework.Vector2 textOffset;
        private bool cancelMark;
        private Button nextButton;
        private DateTime? focusStart;
        private const double FocusGrowSeconds = 0.25;

        /// <summary>
        /// Colour of the caption (and of the skin texture behind it).
        /// </summary>
        public void SetTextColour(float red, float green, float blue, float alpha)
        {
            this.BaseColour = new ColourRGBA(red, green, blue, alpha);
        }

        public void SetTextColour(ColourRGBA colour)
        {
            this.BaseColour = colour;
        }

        public void SetTextColour(in ColourRGBA? colour)
        {
            if (colour.HasValue)
            {
                this.BaseColour = colour.Value;
            }
            else
            {
                this.BaseColour.a();
            }
        }

        public void SetTextColour(ColourRGB? colour)
        {
            this.SetTextColour(colour.HasValue ? new ColourRGBA(colour.Value) : (ColourRGBA?)null);
        }

        public void SetTextAlpha(float alpha)
        {
            this.BaseColour.A = alpha;
        }

        public void SetTextScale(float scaleX, float scaleY)
        {
            this.TextScaleX = scaleX;
            this.TextScaleY = scaleY;
        }

        public void SetTextScale(float scale)
        {
            this.SetTextScale(scale, scale);
        }

        public void SetTextAlign(TextRenderer.HorizontalAlign align)
        {
            this.Alignment = align;
        }

        /// <summary>
        /// The tint multiplies both the caption colour and the texture colour.
        /// </summary>
        public void SetTint(float red, float green, float blue, float alpha)
        {
            this.HasTint = true;
            this.Tint = new ColourRGBA(red, green, blue, alpha);
        }

        /// <summary>
        /// The fill colours the picture when no tint is set.
        /// </summary>
        public void SetFill(float red, float green, float blue, float alpha)
        {
            this.HasFill = true;
            this.Fill = new ColourRGBA(red, green, blue, alpha);
        }

        /// <summary>
        /// An override colour multiplies the caption and picture colours while it is set; null
        /// removes it.
        /// </summary>
        public void SetColourOverride(ColourRGBA? colour)
        {
            this.OverlayColour = colour;
        }

        internal ColourRGBA? GetColourOverride()
        {
            return this.OverlayColour;
        }

        internal ColourRGBA ApplyColourOverride(ColourRGBA colour, ColourRGBA? colourOverride)
        {
            if (colourOverride.HasValue)
            {
                return colour * colourOverride.Value;
            }
            return colour;
        }

        public static ColourRGBA ApplyTint(ColourRGBA colour, ColourRGBA? tint)
        {
            if (tint.HasValue)
            {
                return colour * tint.Value;
            }
            return colour;
        }

        public void a(string name) => this.SetFontName(name);
        public void SetFont(string name) => this.SetFontName(name);
        public void SetLayer(string name) => this.SetFontName(name);
        public void SetGroup(string name) => this.SetFontName(name);
        public void SetColl(string name) => this.SetFontName(name);
        public void SetContext(string name) => this.SetFontName(name);
        public void setParentID(string name) => this.SetFontName(name);
        public void MWin_SetParentWindow(string name) => this.SetFontName(name);
        public void B(float red, float green, float blue, float alpha) => this.SetTextColour(red, green, blue, alpha);
        public void SetColour(float red, float green, float blue, float alpha) => this.SetTextColour(red, green, blue, alpha);
        public void SetLegacyColors(float red, float green, float blue, float alpha) => this.SetTextColour(red, green, blue, alpha);
        public void setColor(float red, float green, float blue, float alpha) => this.SetTextColour(red, green, blue, alpha);
        public void SetBackgroundColour(float red, float green, float blue, float alpha) => this.SetTextColour(red, green, blue, alpha);
        public void SetBackgroundColor(float red, float green, float blue, float alpha) => this.SetTextColour(red, green, blue, alpha);
        public void SetBlend(float red, float green, float blue, float alpha) => this.SetTextColour(red, green, blue, alpha);
        public void b(float scaleX, float scaleY) => this.SetTextScale(scaleX, scaleY);
        public void SetScaleText(float scaleX, float scaleY) => this.SetTextScale(scaleX, scaleY);
        public void SetScale(float scaleX, float scaleY) => this.SetTextScale(scaleX, scaleY);
        public void setLineSpacing(float scaleX, float scaleY) => this.SetTextScale(scaleX, scaleY);
        public void SetAlpha(float scaleX, float scaleY) => this.SetTextScale(scaleX, scaleY);
        public void A(TextRenderer.HorizontalAlign align) => this.SetTextAlign(align);
        public void SetAlignment(TextRenderer.HorizontalAlign align) => this.SetTextAlign(align);
        public void SetAlign(TextRenderer.HorizontalAlign align) => this.SetTextAlign(align);
        public void SetTextAlignment(TextRenderer.HorizontalAlign align) => this.SetTextAlign(align);
        public void setLineJust(TextRenderer.HorizontalAlign align) => this.SetTextAlign(align);
        public void b(float red, float green, float blue, float alpha) => this.SetTint(red, green, blue, alpha);
        public void SetInstExTrans(float red, float green, float blue, float alpha) => this.SetTint(red, green, blue, alpha);
        public void SetBorderColor(float red, float green, float blue, float alpha) => this.SetTint(red, green, blue, alpha);
        /// <summary>
        /// Blends the button towards the highlight colour by alpha (0: as it is, 1: that colour).
        /// </summary>
        public void SetHighlight(float red, float green, float blue, float alpha) => this.SetTint(1f + (red - 1f) * alpha, 1f + (green - 1f) * alpha, 1f + (blue - 1f) * alpha, 1f);
        public void a(ColourRGBA? colour) => this.SetColourOverride(colour);
            internal WindowManager.DialogListItem GetMetrics()
        {
            return this.Host.GetMetrics();
        }

        internal TextRenderer GetTextRenderer()
        {
            return this.Host.Fonts.GetRenderer(this.Layer, true);
        }

        /// <summary>
        /// The parent's layout scale, applied only when the parent uses scaling.
        /// </summary>
        internal float @as()
        {
            if (this.Controller != null && this.Controller.UsesScale)
            {
                return this.Host.Layout.ScaleX;
            }
            return 1f;
        }

        internal float aT()
        {
            if (this.Controller != null && this.Controller.UsesScale)
            {
                return this.Host.Layout.ScaleY;
            }
            return 1f;
        }

        internal bool HasTextAt(int index)
        {
            return TextExtensions.HasText(this.Buffers[index]);
        }

        internal string GetTextAt(int index)
        {
            return TextExtensions.Text(this.Buffers[index]);
        }

        /// <summary>
        /// Puts the caption colour and scale on the shared renderer of the button's font. A
        /// disabled button draws at half alpha.
        /// </summary>
        internal void PrepareTextRenderer()
        {
            TextRenderer renderer = this.GetTextRenderer();
            if (renderer == null)
            {
                return;
            }
            ColourRGBA colour = this.HasTint ? this.BaseColour * this.Tint : this.BaseColour;
            if (!this.IsActive2)
            {
                colour = colour.MultiplyAlpha(0.5f);
            }
            renderer.SetColourValue(this.ApplyColourOverride(colour, this.GetColourOverride()));
            renderer.SetScale(this.TextScaleX * this.@as(), this.TextScaleY * this.aT());
        }

        private void SetRendererColour(TextRenderer renderer, ColourRGBA? colour)
        {
            if (renderer != null)
            {
                renderer.SetColour(colour);
            }
        }

        internal void DrawCaption()
        {
            if (this.Host == null || !this.HasTextAt(0))
            {
                return;
            }
            WindowManager.DialogListItem metrics = this.GetMetrics();
            this.PrepareTextRenderer();
            TextRenderer renderer = this.GetTextRenderer();
            if (this.shrinkToFit && renderer != null)
            {
                float width = renderer.MeasureTextWidth(this.GetDisplayText(), true, true);
                float room = this.Bounds.W - metrics.Bsd * 2f;
                if ((room > 0f && width > room) || this.maxTextScale > 0f)
                {
                    renderer.SetScale(this.GetFittedScale(this.TextScaleX, width, room) * this.@as(), this.GetFittedScale(this.TextScaleY, width, room) * this.aT());
                }
            }
            Dimension area = this.Bounds;
            area.X += this.textOffset.X;
            area.Y += this.textOffset.Y;
            this.Host.A(this.Layer, this.Alignment, metrics.Bsd, area, null, this.Buffers[0], this.Controller == null || this.Controller.Yz, true, this.WrapText);
        }

        /// <summary>
        /// A tint (or, without one, the colour override alone) for skin elements; null lets the
        /// skin use its own state colour.
        /// </summary>
        internal ColourRGBA? A(ColourRGBA? tint)
        {
            ColourRGBA? colourOverride = this.GetColourOverride();
            if (!colourOverride.HasValue)
            {
                return tint;
            }
            if (!tint.HasValue)
            {
                return colourOverride;
            }
            return tint.Value * colourOverride.Value;
        }

        private ColourRGBA? GetSkinTint()
        {
            return this.A(this.HasTint ? this.Tint : (ColourRGBA?)null);
        }

        internal void DrawBackground(Renderer.State state)
        {
            this.DrawBackground(state, this.Bounds.X, this.Bounds.Y, this.Bounds.W, this.Bounds.H);
        }

        /// <summary>
        /// Draws the custom state texture when one is set, else the named skin element.
        /// </summary>
        internal void DrawBackground(Renderer.State state, float x, float y, float width, float height)
        {
            if (this.Host == null || width <= 0f || height <= 0f)
            {
                return;
            }
            if (this.HasNormalTextures)
            {
                int slot = state < Renderer.State.Normal ? (int)Renderer.State.Normal : (int)state;
                WindowManager.TextureState entry = this.NormalTextures.Bte[slot];
                if (entry.BtE == null)
                {
                    entry = this.NormalTextures.Bte[(int)Renderer.State.Normal];
                }
                if (entry.BtE == null)
                {
                    return;
                }
                ColourRGBA colour = new ColourRGBA(entry.BtC, entry.Btc, entry.BtD, entry.Btd);
                ColourRGBA? tint = this.GetSkinTint();
                if (tint.HasValue)
                {
                    colour = colour * tint.Value;
                }
                Dimension area = new Dimension(x, y, width, height);
                entry.BtE.SetColour(colour.R, colour.G, colour.B, colour.A);
                entry.BtE.SetBounds(in area);
                this.Host.Batch.Begin();
                entry.BtE.Draw();
                this.Host.Batch.End();
                return;
            }
            if (this.DrawLayer >= 0)
            {
                this.Host.Textures.DrawButtonRect(this.DrawLayer, state, x, y, width, height, this.GetSkinTint());
            }
        }

        /// <summary>
        /// Draws what lies over the body: the overlay element and the custom draw handler.
        /// </summary>
        internal void DrawForeground(Renderer.State state)
        {
            ColourRGBA? tint = this.GetSkinTint();
            if (this.OverlayIndex >= 0)
            {
                this.Host.Textures.DrawButton(this.OverlayIndex, state, this.Bounds, tint);
            }
            if (this.ActionTarget != null)
            {
                this.ActionTarget(this, in this.Bounds, state, tint, this.ActionIndex, this.ActionData);
            }
        }

        public void SetDrawHandler(DrawHandler handler, int index, object data)
        {
            this.ActionTarget = handler;
            this.ActionIndex = index;
            this.ActionData = data;
        }

        internal Renderer.State GetDrawState()
        {
            if (!this.IsActive2)
            {
                return Renderer.State.Disabled;
            }
            if (this.IsPressed)
            {
                return Renderer.State.Pressed;
            }
            if (this.IsHovered || (this.IsChecked && this.Kind == ButtonKind.Word))
            {
                return Renderer.State.High;
            }
            return Renderer.State.Normal;
        }

        /// <summary>
        /// Opens a frame: only a shown button draws. A Space button without texture or picture
        /// (a plain label) draws unclipped, which is the case Present leaves alone.
        /// </summary>
        internal bool BeginDraw()
        {
            if (this.Host == null || !this.IsAvailable)
            {
                return false;
            }
            if (this.Kind == ButtonKind.Space && !this.HasTexture() && !this.HasPicture())
            {
                return true;
            }
            if (this.Extent.H <= 0f)
            {
                return false;
            }
            return this.ClipAndDraw(this.Extent.X, this.Extent.Y, this.Extent.W, this.Extent.H);
        }

        private void ApplyClip()
        {
            this.Host.Canvas.SetClip(this.Extent.X, this.Extent.Y, this.Extent.W, this.Extent.H);
        }

        /// <summary>
        /// Per-frame entry: Tick and OnUpdate open the frame, Render and Draw paint. Subclasses
        /// override whichever step they replace.
        /// </summary>
        internal virtual void Tick()
        {
            this.OnUpdate();
        }

        internal virtual void OnUpdate()
        {
            if (!this.BeginDraw())
            {
                return;
            }
            this.Render();
            this.Present();
        }

        internal virtual void Render()
        {
            this.Draw();
        }

        internal virtual void Draw()
        {
            Renderer.State state = this.GetDrawState();
            switch (this.Kind)
            {
                case ButtonKind.Comma:
                    this.DrawBackground(state);
                    this.DrawEditBox();
                    break;
                case ButtonKind.Dash:
                    this.DrawClosedArrows(state);
                    this.DrawSelectedItem();
                    this.DrawOpenList(state);
                    break;
                case ButtonKind.Plus:
                    this.DrawBackground(state);
                    this.DrawCheckBox(state);
                    this.ArrangeArrows(state);
                    break;
                case ButtonKind.Star:
                    this.DrawState(state);
                    this.DrawContents();
                    break;
                case ButtonKind.Slash:
                    this.Draw(state);
                    this.DrawItems();
                    break;
                case ButtonKind.Close:
                    this.DrawBackground(state);
                    this.DrawMeshes(state);
                    break;
                case ButtonKind.Newline:
                    this.DrawBackground(state);
                    this.DrawScrollBar(state);
                    break;
                default:
                    this.DrawBackground(state);
                    this.DrawPicture();
                    this.DrawCaption();
                    break;
            }
            this.DrawForeground(state);
        }

        internal virtual void ClearPressed()
        {
            this.IsPressed = false;
        }

        internal virtual void RebuildGeometry()
        {
            this.RebuildMeshes();
        }

        internal WindowManager.DialogListItem Bo() => this.GetMetrics();
        internal TextRenderer Bn() => this.GetTextRenderer();
        internal TextRenderer GetFontSettings() => this.GetTextRenderer();
        internal bool A(int index) => this.HasTextAt(index);
        internal string a(int index) => this.GetTextAt(index);
        internal bool az() => this.HasTextAt(0);
        internal string Ba() => this.GetText();
        internal void BO() => this.PrepareTextRenderer();
        internal void Bm() => this.DrawCaption();
        internal void LayoutLabel() => this.DrawCaption();
        internal void B(Renderer.State state) => this.DrawBackground(state);
        //  What the sliders draw over their track: the picture, the caption (the value's text) and the foreground.
        internal void a(Renderer.State state) { this.DrawPicture(); this.DrawCaption(); this.DrawForeground(state); }
        internal Renderer.State Bj() => this.GetDrawState();
        internal bool Bi() => this.BeginDraw();
        internal void BJ() => this.Present();
        public void A(DrawHandler handler, int index, object data) => this.SetDrawHandler(handler, index, data);

        public void SetTint(ColourRGBA? colour)
        {
            this.HasTint = colour.HasValue;
            if (colour.HasValue)
            {
                this.Tint = colour.Value;
            }
        }

        /// <summary>
        /// Takes scale and colour from a named text style of the button's font, as MeasureButton
        /// does; an unknown style changes nothing.
        /// </summary>
        public bool SetTextStyle(string style)
        {
            Microsoft.Xna.Framework.Vector2 scale;
            ColourRGBA colour;
            if (this.Host == null || !this.Host.TryGetTextStyle(this.Layer, style, out scale, out colour))
            {
                return false;
            }
            WindowManager.DialogListItem metrics = this.GetMetrics();
            if (metrics != null && metrics.TextScale.X > 0f && metrics.TextScale.Y > 0f)
            {
                scale = new Microsoft.Xna.Framework.Vector2(scale.X * metrics.TextScale.X, scale.Y * metrics.TextScale.Y);
            }
            this.SetTextScale(scale.X, scale.Y);
            this.BaseColour = colour;
            return true;
        }

        public float GetTextWidth()
        {
            TextRenderer renderer = this.GetTextRenderer();
            if (renderer == null || !this.HasTextAt(0))
            {
                return 0f;
            }
            this.PrepareTextRenderer();
            return renderer.MeasureTextWidth(this.GetDisplayText(), true, true);
        }

        /// <summary>
        /// The layouts mark a button as the default of their window: the one Enter presses while
        /// no button has the keyboard focus (Window.HandleKey). The mark is kept in Selectable.
        /// </summary>
        public void SetDefault(bool value)
        {
            this.SetSelectable(value);
        }

        public bool IsDefault()
        {
            return this.GetSelectable();
        }

        /// <summary>
        /// The window's own second button (H): the screens handle it as their confirm or next
        /// action, beside the button of their own layout that does the same.
        /// </summary>
        public bool IsConfirmButton()
        {
            return this.Controller != null && this.Controller.GetSecondaryButton() == this;
        }

        public bool IsCancelButton()
        {
            return this.Controller != null && this.Controller.IsBackButton(this);
        }

        /// <summary>
        /// Marks a button a screen made itself as its way back, the one its window presses on
        /// Escape when the window has no back button of its own.
        /// </summary>
        public void MarkAsBack()
        {
            this.cancelMark = true;
        }

        public bool IsMarkedBack()
        {
            return this.cancelMark;
        }

        /// <summary>
        /// A caption scaled within min..max: shrunk to fit the button, never below min.
        /// </summary>
        public void SetScaleRange(float min, float max)
        {
            this.minTextScale = min;
            this.maxTextScale = max;
            this.shrinkToFit = true;
        }

        /// <summary>
        /// A caption scale for a caption width in the room it has: shrunk to fit, within
        /// min..max.
        /// </summary>
        internal float GetFittedScale(float scale, float textWidth, float room)
        {
            float fitted = room > 0f && textWidth > room ? scale * room / textWidth : scale;
            if (this.maxTextScale > 0f)
            {
                fitted = Math.Min(fitted, this.maxTextScale);
            }
            return Math.Max(fitted, this.minTextScale);
        }

        /// <summary>
        /// Moves the caption from where its alignment puts it.
        /// </summary>
        public void SetTextOffset(float x, float y)
        {
            this.textOffset = new Microsoft.Xna.Framework.Vector2(x, y);
        }

        /// <summary>
        /// The button that follows this one when it stands in no group (GetNext).
        /// </summary>
        public void SetNextButton(Button next)
        {
            this.nextButton = next;
        }

        /// <summary>
        /// How far the focus highlight has grown since the button took the focus: 0 while it is
        /// not focused, rising to 1 over FocusGrowSeconds.
        /// </summary>
        public float GetFocusProgress()
        {
            if (!this.IsFocused())
            {
                this.focusStart = null;
                return 0f;
            }
            DateTime now = DateTime.UtcNow;
            if (!this.focusStart.HasValue)
            {
                this.focusStart = now;
            }
            return (float)Math.Min(1.0, (now - this.focusStart.Value).TotalSeconds / FocusGrowSeconds);
        }

        /// <summary>
        /// The scale of a pressed or pointed-at button's picture: 2 units in on each side.
        /// </summary>
        public static float GetPressScale(float height)
        {
            return height > 4f ? (height - 4f) / height : 1f;
        }

        /// <summary>
        /// The window lays out and animates its buttons.
        /// </summary>
        public Window GetLayout() => this.GetParent();
        public Window GetAnimator() => this.GetParent();
        /// <summary>
        /// aV gives the button its window's keyboard focus.
        /// </summary>
        public void aV() => this.Controller?.Focus(this, null);
        public void aU() => this.MarkAsBack();
        public void B(bool visible) => this.SetVisible(visible);
        public void a(bool inactive) => this.ApplyHoverState(inactive);
        public void j(float width) => this.SetWidth(width);
        /// <summary>
        /// Clears what a previous visit left on the button: a press or open list, and a capture.
        /// </summary>
        public void b(bool resetHover)
        {
            this.ClearPending();
            this.Deactivate(resetHover);
        }

        /// <summary>
        /// The caption's text scale across (true) or down (false).
        /// </summary>
        public float F(bool horizontal)
        {
            return horizontal ? this.TextScaleX : this.TextScaleY;
        }

        public void SetAsCancel() => this.MarkAsBack();
        public void au() => this.SetDefault(true);
        public void q() => this.Reset();
        public void i() => this.SetAutoWidth();
        public void Bd() => this.SetAutoHeight();
        public bool O() => this.IsHidden();
        public bool Bk() => this.HasAnimation();

        public bool IsCloseButton()
        {
            return this.Controller != null && this.Controller.IsCloseButton(this);
        }

        public void B(ColourRGBA? colour) => this.SetTint(colour);
        public bool D(string style) => this.SetTextStyle(style);
        public bool SetFontStyle(string style) => this.SetTextStyle(style);
        public bool SetElementDimensScale(string style) => this.SetTextStyle(style);
        internal float BP() => this.GetTextWidth();
        public void d(bool value) => this.SetDefault(value);
        public bool IsCancel() => this.IsCancelButton();

        /// <summary>
        /// A caption wider than the button (less its padding) is drawn scaled down to fit.
        /// </summary>
        public void SetShrinkToFit(bool value)
        {
            this.shrinkToFit = value;
        }

        /// <summary>
        /// The alpha of the whole button, carried by the colour override so it reaches caption,
        /// picture and skin elements alike.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            ColourRGBA colour = this.OverlayColour ?? ColourRGBA.a(1f);
            colour.A = alpha;
            this.OverlayColour = colour;
        }

        public float GetAlpha()
        {
            return this.OverlayColour.HasValue ? this.OverlayColour.Value.A : 1f;
        }

        public ColourRGBA? GetTint()
        {
            if (this.HasTint)
            {
                return this.Tint;
            }
            return null;
        }

        /// <summary>
        /// The value index of a selecting control: the picked row of a list or drop-down, the
        /// option of a strip, 1 or 0 for a check box.
        /// </summary>
        public int GetValueIndex()
        {
            switch (this.Kind)
            {
                case ButtonKind.Dash:
                    return this.GetSelectedIndex2();
                case ButtonKind.Slash:
                    return this.GetSelectedIndex();
                case ButtonKind.Plus:
                    return this.GetChecked() ? 1 : 0;
            }
            return this.GetSelection();
        }

        public bool HasBorder()
        {
            if (!this.EnsureChoice())
            {
                return false;
            }
            return this.Choice.IsEnabled;
        }

        internal bool HasActionHandler()
        {
            return this.GridSource != null;
        }

        public void Invalidate()
        {
            this.Host.Invalidate();
        }

        /// <summary>
        /// Clips drawing to an area; null goes back to the button's own extent.
        /// </summary>
        public void SetClip(Dimension? area)
        {
            if (!area.HasValue)
            {
                this.ApplyClip();
                return;
            }
            this.Host.Canvas.SetClip(area.Value.X, area.Value.Y, area.Value.W, area.Value.H);
        }

        public void E(bool value) => this.SetShrinkToFit(value);
        public void Enable(bool value) => this.SetShrinkToFit(value);
        public void SetAutoFit(bool value) => this.SetShrinkToFit(value);
        public void SetFitText(bool value) => this.SetShrinkToFit(value);
        public void setAutoPad(bool value) => this.SetShrinkToFit(value);
        public void SetEmphasis(bool value) => this.SetShrinkToFit(value);
        public void n(float alpha) => this.SetAlpha(alpha);
        public float Bg() => this.GetAlpha();
        public void m(float scale) => this.SetTextScale(scale);
        public void N(float scale) => this.SetTextScale(scale);
        public void SetFontScale(float scale) => this.SetTextScale(scale);
        public ColourRGBA? BK() => this.GetTint();
        public int by() => this.GetValueIndex();
        public bool aX() => this.IsCancelButton();
        public bool ConfirmClickIfEnabled() => this.IsCancelButton();
        public bool av() => this.IsCloseButton();
        public bool ax() => this.IsConfirmButton();
        public bool ConfirmArrowClickIfEnabled() => this.IsConfirmButton();
        public void SetSquare(bool value) => this.SetDefault(value);
        public void SetRound(bool value) => this.SetDefault(value);
        public void SetPinned(bool value) => this.SetDefault(value);
        public void SetValueUpdate(bool value) => this.SetDefault(value);
        public bool SetActionHandler(ActionHandler handler, int first, int second, bool checkController) => this.SetGridSource(handler, first, second, checkController);
        public int? GetMaxLength() => this.State.MaxLength;
        public void SetBackground(ColourRGB colour, float alpha) => this.SetTint(new ColourRGBA(colour, alpha));
        internal void DrawBackground() => this.DrawBackground(this.GetDrawState());
        internal void A(Renderer.State state, float x, float y, float width, float height) => this.DrawBackground(state, x, y, width, height);
        internal bool Bp() => this.DrawPicture();
        internal bool HasTitle() => this.HasTextAt(0);
        internal void DrawTitle() => this.DrawCaption();
        internal void ResetTextState() => this.PrepareTextRenderer();
        public void SetFillColour(float red, float green, float blue, float alpha) => this.SetTint(red, green, blue, alpha);
        public void SetFrameColour(float red, float green, float blue, float alpha) => this.SetTint(red, green, blue, alpha);
    }
}
