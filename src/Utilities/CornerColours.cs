/*
 * Holds one colour for each corner of a shape, indexed 0 to 3 as top-left, top-right,
 * bottom-right, bottom-left, the same order as FourCornerPoints.GetCorner. The colours are set all
 * together through a constructor, or one at a time through SetColour.
 */
using Microsoft.Xna.Framework;
using Engine;

namespace Utilities
{
    public struct CornerColours
    {
        public Color TopLeftColour;
        public Color TopRightColour;
        public Color BottomRightColour;
        public Color BottomLeftColour;
        public CornerColours(in Color topLeft, in Color topRight, in Color bottomRight, in Color bottomLeft)
        {
            TopLeftColour = topLeft;
            TopRightColour = topRight;
            BottomRightColour = bottomRight;
            BottomLeftColour = bottomLeft;
        }
        public CornerColours(in ColourRGB topLeft, in ColourRGB topRight, in ColourRGB bottomRight, in ColourRGB bottomLeft)
        {
            // Each ColourRGB goes through ColourConverter2.A to produce the stored Color.
            TopLeftColour = ColourConverter2.A(topLeft);
            TopRightColour = ColourConverter2.A(topRight);
            BottomRightColour = ColourConverter2.A(bottomRight);
            BottomLeftColour = ColourConverter2.A(bottomLeft);
        }

        public CornerColours(bool normal)
        {
            // True fills all four corners with white, and false fills them with black.
            if (normal) TopLeftColour = BottomLeftColour = BottomRightColour = TopRightColour = Color.White;
            else TopLeftColour = BottomLeftColour = BottomRightColour = TopRightColour = Color.Black;
        }

        /// <summary>
        /// An index outside 0 to 3 changes no colour and calls Log2.LogNoteD instead; a valid index
        /// stores ColourRgbaConverter.A's result.
        /// </summary>
        public void SetColour(int index, in ColourRGBA colour) {
            switch (index) {
                case 0: TopLeftColour = ColourRgbaConverter.A(colour); break;
                case 1: TopRightColour = ColourRgbaConverter.A(colour); break;
                case 2: BottomRightColour = ColourRgbaConverter.A(colour); break;
                case 3: BottomLeftColour = ColourRgbaConverter.A(colour); break;
                default: Log2.LogNoteD(null); break;
            }
        }

        /// <summary>
        /// Uses the same indexing as the ColourRGBA overload, but stores the Color as given.
        /// </summary>
        public void SetColour(int index, in Color color) {
            switch (index) {
                case 0: TopLeftColour = color; break;
                case 1: TopRightColour = color; break;
                case 2: BottomRightColour = color; break;
                case 3: BottomLeftColour = color; break;
                default: Log2.LogNoteD(null); break;
            }
        }
    }
}
