/*
 * Gives copying forms of FourCornerPoints edits: each takes the source by readonly reference and
 * returns a new value, so the source stays unchanged.
 */
using Microsoft.Xna.Framework;
using Engine;

namespace Utilities
{
    public static class FourCornerExtensions
    {
        public static FourCornerPoints Translated(this in FourCornerPoints cp, in Vector2 v)
        {
            Vector2 TL = cp.TopLeft + v;
            Vector2 TR = cp.TopRight + v;
            Vector2 BR = cp.BottomRight + v;
            Vector2 BL = cp.BottomLeft + v;
            return new FourCornerPoints(in TL, in TR, in BR, in BL);
        }

        public static FourCornerPoints WithRightHeight(this in FourCornerPoints cp, float multHeight, FourCornerPoints.ResizeAnchor ctr)
        {
            // ResizeRightHeight changes its struct in place, so it runs on this copy.
            FourCornerPoints F = new FourCornerPoints(in cp);
            F.ResizeRightHeight(multHeight, ctr);
            return F;
        }
    }
}
