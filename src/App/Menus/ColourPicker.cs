using System;
using Engine;
using Utilities;
using App.Widgets;

namespace App.Menus
{
    /// <summary>
    /// A swatch button that shows a colour and steps to the next colour of its palette when it is
    /// pressed, then tells its handler. The palette is either the one given with the value or,
    /// for a free colour, a standard set of colours.
    /// </summary>
    public class ColourPicker : Button
    {
        public delegate void ColourChangedHandler(ColourPicker picker);

        public delegate void ColourPickedHandler(ColourPicker picker);

        private static readonly ColourRGB[] StandardColours = new ColourRGB[]
        {
            Colour.White, Colour.Gray, Colour.Black, Colour.SlateGray, Colour.DarkSlateBlue, Colour.BlueA2,
            Colour.TeaGreen, Colour.FernGreen, Colour.ForestGreen, Colour.FuelYellow, Colour.MexicanRed, Colour.Gray4,
        };

        private ColourRGB colour;
        private ColourRGB[] palette = StandardColours;
        private int index = -1;
        private ColourChangedHandler colourHandler;
        private Action<int> indexHandler;

        public ColourPicker(WindowManager host, string name, ButtonContainer container, string texture, string text, float x, float y, float width, float height) : base(host, name, container, Button.ButtonKind.Symbol, texture, text, x, y, width, height)
        {
            this.IsInitialised = true;
        }

        public ColourRGB GetColour()
        {
            return this.colour;
        }

        /// <summary>
        /// With notify the handler is told as for a change by the user.
        /// </summary>
        public void SetColour(in ColourRGB value, bool notify = false)
        {
            this.colour = value;
            // A colour read back from a file (five decimals) matches its palette entry only nearly.
            ColourRGB read = value;
            this.index = Array.FindIndex(this.palette, c => Math.Abs(c.R - read.R) + Math.Abs(c.G - read.G) + Math.Abs(c.B - read.B) < 0.001f);
            if (notify)
            {
                this.Notify();
            }
        }

        /// <summary>
        /// Sets the colour without calling the handler, then installs the handler for the user's
        /// changes. Only a ColourRGB value is taken.
        /// </summary>
        public void SetValueWithHandler<T>(T value, ColourChangedHandler handler)
        {
            this.palette = StandardColours;
            this.indexHandler = null;
            if (value is ColourRGB rgb)
            {
                this.SetColour(in rgb);
            }
            else
            {
                Log2.LogStep("Bad colour type: " + typeof(T).Name);
            }
            this.colourHandler = handler;
        }

        /// <summary>
        /// Picks from a palette: the handler gets the new palette index.
        /// </summary>
        public void SetPalette(ColourRGB[] colours, int? selected, Action<int> handler)
        {
            this.palette = colours ?? StandardColours;
            this.colourHandler = null;
            this.indexHandler = handler;
            this.index = selected >= 0 && selected < this.palette.Length ? selected.Value : 0;
            if (this.palette.Length > 0)
            {
                this.colour = this.palette[this.index];
            }
        }

        /// <summary>
        /// Moves to the next palette colour (or back with a negative step), wrapping round, and
        /// calls the handler.
        /// </summary>
        public void Step(int step)
        {
            if (this.palette.Length == 0)
            {
                return;
            }
            int next = this.index < 0 ? 0 : this.index + step;
            next %= this.palette.Length;
            if (next < 0)
            {
                next += this.palette.Length;
            }
            this.index = next;
            this.colour = this.palette[next];
            this.Notify();
        }

        private void Notify()
        {
            if (this.indexHandler != null && this.index >= 0)
            {
                this.indexHandler(this.index);
            }
            if (this.colourHandler != null)
            {
                this.colourHandler(this);
            }
        }

        internal override bool ProcessAction(sbyte button, bool pressed, byte source, bool secondary)
        {
            // The base button presses and activates on the left button alone: for the right one
            // the hold (Press) stands for the press, and the activation that tells the screen is here.
            if (!pressed && (button == 0 ? this.IsPressed : button == 1 && this.IsHeld()) && this.GetEnabled())
            {
                this.Step(button == 0 ? 1 : -1);
                if (button == 1)
                {
                    return this.Activate(null);
                }
            }
            return base.ProcessAction(button, pressed, source, secondary);
        }

        internal override void Draw()
        {
            Renderer.State state = this.GetDrawState();
            this.DrawBackground(state);
            Dimension swatch = DimensionExtensions.Deflate(in this.Bounds, Math.Min(this.Bounds.W, this.Bounds.H) * 0.2f);
            ColourRGBA fill = new ColourRGBA(this.colour, this.GetEnabled() ? 1f : 0.5f);
            this.Host.Textures.DrawStdButton(Renderer.StandardTexture.White, Renderer.State.Normal, swatch, this.A((ColourRGBA?)fill));
            this.DrawCaption();
            this.DrawForeground(state);
        }

        public ColourRGB j() => this.GetColour();
        public void A(out ColourRGB value) => value = this.GetColour();
        public void A<T>(T value, ColourPickedHandler handler) => this.SetValueWithHandler(value, handler == null ? null : new ColourChangedHandler(handler));
        public void A(ColourRGB[] colours, int? selected, Action<int> handler) => this.SetPalette(colours, selected, handler);
    }
}
