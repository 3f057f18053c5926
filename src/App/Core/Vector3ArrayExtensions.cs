/*
 * Finds per-axis minimum and maximum over a Vector3 array and returns MathUtil.Extent of the two.
 */
namespace App.Core
{
    using Utilities;
    using Microsoft.Xna.Framework;

    public static class Vector3ArrayExtensions
    {
        /// <summary>
        /// Null or empty input gives null, and a single element is returned as it is, without going
        /// through Extent.
        /// </summary>
        public static Vector3? GetBounds(this Vector3[] e)
        {
            if (e == null || e.Length == 0)
            {
                return null;
            }
            if (e.Length == 1)
            {
                return e[0];
            }
            Vector3 f = e[0];
            Vector3 g = e[0];
            // Both corners start at the first element. For (0,0,0) and (2,−1,5), the minimum
            // becomes (0,−1,0) and the maximum (2,0,5).
            for (int i = 1; i < e.Length; i++)
            {
                ref var v = ref e[i];
                if (v.X < f.X)
                {
                    f.X = v.X;
                }
                else if (v.X > g.X)
                {
                    g.X = v.X;
                }
                if (v.Y < f.Y)
                {
                    f.Y = v.Y;
                }
                else if (v.Y > g.Y)
                {
                    g.Y = v.Y;
                }
                if (v.Z < f.Z)
                {
                    f.Z = v.Z;
                }
                else if (v.Z > g.Z)
                {
                    g.Z = v.Z;
                }
            }
            return MathUtil.Extent(f, g);
        }
    }
}
