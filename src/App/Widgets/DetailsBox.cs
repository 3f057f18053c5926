using System;
using System.Collections.Generic;
using Engine;
using Utilities;

namespace App.Widgets
{
    /// <summary>
    /// A box of running text (rules, help, credits, dialog messages). The text is broken into
    /// lines that fit the width and scrolls when it is taller than the box. A marker "&lt;N&lt;" or
    /// "&gt;N&gt;" (N a digit) switches the following text to style N, whose colour, alpha and
    /// scale are set per style; style 0 is the button's own caption style.
    /// </summary>
    public class DetailsBox : Button
    {
        private const int StyleCount = 10;

        private class Style
        {
            public ColourRGBA? Colour;
            public float Alpha = 1f;
            public float Scale = 1f;
        }

        public class Segment
        {
            public int Style;
            public string Text;
        }

        public class Line
        {
            public List<Segment> Parts = new List<Segment>();
            public float Width;
            public float Height;
        }

        private readonly Style[] styles = Array.ConvertAll(new Style[StyleCount], style => new Style());
        private readonly List<Line> lines = new List<Line>();
        private float lineSpacing = 1f;
        private float widthFactor = 1f;
        private bool fitToBox;
        private float scrollOffset;
        private string laidOutText;
        private float laidOutWidth;
        private float fitScale = 1f;

        public DetailsBox(WindowManager host, string name, ButtonContainer container, string texture, float x, float y, float width, float height) : base(host, name, container, Button.ButtonKind.Bracket, texture, "", x, y, width, height)
        {
            this.IsInitialised = true;
        }

        public void SetStyle(int style, ColourRGB colour, float alpha, float scale)
        {
            if (style < 0 || style >= StyleCount)
            {
                Log2.LogStep("Bad style: " + style.ToString());
                return;
            }
            this.styles[style].Colour = colour;
            this.styles[style].Alpha = alpha;
            this.styles[style].Scale = scale;
            this.laidOutText = null;
        }

        /// <summary>
        /// Colour and alpha of unmarked text.
        /// </summary>
        public void SetBaseStyle(ColourRGB colour, float alpha)
        {
            this.styles[0].Colour = colour;
            this.styles[0].Alpha = alpha;
        }

        public void SetLineSpacing(float spacing)
        {
            this.lineSpacing = spacing;
            this.laidOutText = null;
        }

        /// <summary>
        /// The share of the box width the lines may take, centred in the box.
        /// </summary>
        public void SetWidthFactor(float factor)
        {
            this.widthFactor = factor;
            this.laidOutText = null;
        }

        /// <summary>
        /// Text taller than the box is drawn scaled down until it fits instead of scrolling.
        /// </summary>
        public void TrimToFit()
        {
            this.fitToBox = true;
            this.laidOutText = null;
        }

        public void SetBackgroundAlpha(float alpha)
        {
            ColourRGBA tint = this.HasTint ? this.Tint : ColourRGBA.a(1f);
            tint.A = alpha;
            this.SetTint(tint);
        }

        /// <summary>
        /// Lays the text out again now, for the current text, styles and width.
        /// </summary>
        public void Apply()
        {
            this.laidOutText = null;
            this.Layout();
        }

        /// <summary>
        /// The box takes focus only when there is something to scroll.
        /// </summary>
        public bool IsSelectable()
        {
            this.Layout();
            return this.GetContentHeight() > this.Bounds.H;
        }

        public IList<Line> GetLines()
        {
            this.Layout();
            return this.lines;
        }

        public float GetScrollOffset()
        {
            return this.scrollOffset;
        }

        public void ScrollBy(float amount)
        {
            this.Layout();
            float limit = Math.Max(0f, this.GetContentHeight() - this.Bounds.H);
            this.scrollOffset = Math.Min(limit, Math.Max(0f, this.scrollOffset + amount));
        }

        /// <summary>
        /// Splits text into segments at the style markers (a digit between two of '<' and '>':
        /// "<1<", ">2>", "<3>"); the style carries on across lines.
        /// </summary>
        public static List<Segment> ParseStyles(string text, ref int style)
        {
            List<Segment> parts = new List<Segment>();
            int start = 0;
            for (int i = 0; i + 2 < text.Length; i++)
            {
                char open = text[i];
                if ((open == '<' || open == '>') && char.IsDigit(text[i + 1]) && (text[i + 2] == '<' || text[i + 2] == '>'))
                {
                    if (i > start)
                    {
                        parts.Add(new Segment { Style = style, Text = text.Substring(start, i - start) });
                    }
                    style = text[i + 1] - '0';
                    start = i + 3;
                    i += 2;
                }
            }
            if (start < text.Length)
            {
                parts.Add(new Segment { Style = style, Text = text.Substring(start) });
            }
            return parts;
        }

        private void Layout()
        {
            string text = this.GetDisplayText() ?? "";
            float width = this.Bounds.W * this.widthFactor;
            if (text == this.laidOutText && width == this.laidOutWidth)
            {
                return;
            }
            this.laidOutText = text;
            this.laidOutWidth = width;
            this.lines.Clear();
            this.fitScale = 1f;
            TextRenderer renderer = this.GetTextRenderer();
            if (renderer == null)
            {
                return;
            }
            this.BreakLines(renderer, text, width);
            if (this.fitToBox)
            {
                float height = this.GetContentHeight();
                if (height > this.Bounds.H && height > 0f)
                {
                    // The lines are measured unscaled again (the fit scale is applied when drawn).
                    float fit = this.Bounds.H / height;
                    this.lines.Clear();
                    this.BreakLines(renderer, text, width / fit);
                    this.fitScale = fit;
                }
            }
            this.scrollOffset = 0f;
            this.PrepareTextRenderer();
        }

        private void BreakLines(TextRenderer renderer, string text, float width)
        {
            int style = 0;
            foreach (string paragraph in text.Replace("\r", "").Split('\n'))
            {
                Line line = new Line();
                foreach (Segment part in ParseStyles(paragraph, ref style))
                {
                    this.ApplyStyle(renderer, part.Style, 1f);
                    string[] words = part.Text.Split(' ');
                    for (int w = 0; w < words.Length; w++)
                    {
                        string word = w < words.Length - 1 ? words[w] + " " : words[w];
                        float wordWidth = renderer.MeasureTextWidth(word, true, true);
                        if (line.Width + wordWidth > width && line.Width > 0f)
                        {
                            this.lines.Add(line);
                            line = new Line();
                        }
                        Segment last = line.Parts.Count > 0 ? line.Parts[line.Parts.Count - 1] : null;
                        if (last != null && last.Style == part.Style)
                        {
                            last.Text += word;
                        }
                        else
                        {
                            line.Parts.Add(new Segment { Style = part.Style, Text = word });
                        }
                        line.Width += wordWidth;
                        line.Height = Math.Max(line.Height, renderer.GetTextHeight(true, true));
                    }
                }
                if (line.Height <= 0f)
                {
                    this.ApplyStyle(renderer, style, 1f);
                    line.Height = renderer.GetTextHeight(true, true);
                }
                this.lines.Add(line);
            }
        }

        private float GetContentHeight()
        {
            float height = 0f;
            foreach (Line line in this.lines)
            {
                height += line.Height * this.lineSpacing;
            }
            return height * this.fitScale;
        }

        private void ApplyStyle(TextRenderer renderer, int style, float alpha)
        {
            Style setting = this.styles[Math.Min(Math.Max(style, 0), StyleCount - 1)];
            ColourRGBA colour = setting.Colour ?? this.BaseColour;
            colour.A = (setting.Colour.HasValue ? 1f : colour.A) * setting.Alpha * alpha;
            renderer.SetColourValue(this.ApplyColourOverride(this.HasTint ? colour * this.Tint : colour, this.GetColourOverride()));
            renderer.SetScale(this.TextScaleX * setting.Scale * this.fitScale * this.@as(), this.TextScaleY * setting.Scale * this.fitScale * this.aT());
        }

        internal override void Draw()
        {
            Renderer.State state = this.GetDrawState();
            this.DrawBackground(state);
            this.Layout();
            TextRenderer renderer = this.GetTextRenderer();
            if (renderer != null)
            {
                float y = this.Bounds.Y - this.scrollOffset;
                this.SetClip(this.Bounds);
                foreach (Line line in this.lines)
                {
                    float height = line.Height * this.lineSpacing * this.fitScale;
                    if (y + height >= this.Bounds.Y && y <= this.Bounds.Y + this.Bounds.H)
                    {
                        float x = this.GetLineLeft(line.Width);
                        foreach (Segment part in line.Parts)
                        {
                            this.ApplyStyle(renderer, part.Style, 1f);
                            LocalizedText text = new LocalizedText(part.Text);
                            renderer.DrawTextAligned(x, y + height / 2f, TextRenderer.HorizontalAlign.None, TextRenderer.VerticalAlign.Middle, text, true);
                            x += renderer.MeasureTextWidth(part.Text, true, true);
                        }
                    }
                    y += height;
                }
                this.SetClip(null);
                this.PrepareTextRenderer();
            }
            this.DrawForeground(state);
        }

        /// <summary>
        /// Where a line of the given width starts in the text column, by the alignment.
        /// </summary>
        internal float GetLineLeft(float lineWidth)
        {
            float room = this.Bounds.W * this.widthFactor;
            float x = this.Bounds.X + (this.Bounds.W - room) / 2f;
            if (this.Alignment == TextRenderer.HorizontalAlign.Centre)
            {
                x += (room - lineWidth * this.fitScale) / 2f;
            }
            else if (this.Alignment == TextRenderer.HorizontalAlign.Right)
            {
                x += room - lineWidth * this.fitScale;
            }
            return x;
        }

        internal override bool HandleAnalog(float value)
        {
            if (!this.IsSelectable())
            {
                return base.HandleAnalog(value);
            }
            this.ScrollBy(-value * this.GetStandardLineHeight());
            return true;
        }

        /// <summary>
        /// While the pointer holds the text, it follows the pointer up or down.
        /// </summary>
        private float? dragFrom;
        internal override bool ProcessAction(sbyte button, bool pressed, byte source, bool secondary)
        {
            this.dragFrom = button == 0 && pressed && this.Host != null ? this.Host.Mouse.Y : (float?)null;
            return base.ProcessAction(button, pressed, source, secondary);
        }
        internal override bool IsActionHeld()
        {
            return this.dragFrom.HasValue || base.IsActionHeld();
        }
        internal override bool UpdateChoice()
        {
            if (!this.dragFrom.HasValue)
            {
                return base.UpdateChoice();
            }
            this.ScrollBy(this.dragFrom.Value - this.Host.Mouse.Y);
            this.dragFrom = this.Host.Mouse.Y;
            return true;
        }

        private float GetStandardLineHeight()
        {
            return this.lines.Count > 0 ? this.lines[0].Height * this.lineSpacing * this.fitScale : 1f;
        }

        public void A(int style, ColourRGB colour, float alpha, float scale) => this.SetStyle(style, colour, alpha, scale);
        public void SetRowStyle(int style, ColourRGB colour, float alpha, float scale) => this.SetStyle(style, colour, alpha, scale);
        public void SetLineColour(int style, ColourRGB colour, float alpha, float scale) => this.SetStyle(style, colour, alpha, scale);
        public void SetButtonColor(int style, ColourRGB colour, float alpha, float scale) => this.SetStyle(style, colour, alpha, scale);
        public void A(ColourRGB colour, float alpha) => this.SetBaseStyle(colour, alpha);
        /// <summary>
        /// Empties the box (the rules list without a server state); BuildContent fills it again
        /// and never shows a hidden box.
        /// </summary>
        public void K() => this.ClearText();
    }
}
