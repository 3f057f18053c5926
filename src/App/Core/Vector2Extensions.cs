/*
 * Helpers that set an XNA Vector2 in place from values, an array or a Vector3, and format it for
 * display.
 */
namespace App.Core
{
    using Utilities;

    using Microsoft.Xna.Framework;

    public static class Vector2Extensions
    {
        public static void Set(this ref Vector2 e, float f, float g)
        {
            e.X = f;
            e.Y = g;
        }
        /// <summary>
        /// Accepts exactly two elements; null or any other length logs and leaves the vector
        /// unchanged.
        /// </summary>
        public static bool SetFromArray(this ref Vector2 e, float[] f)
        {
            if (f == null)
            {
                Log2.LogStep("No array.");
                return false;
            }
            if (f.Length != 2)
            {
                Log2.LogStep($"Array has length of {f.Length}.");
                return false;
            }
            e.X = f[0];
            e.Y = f[1];
            return true;
        }
        /// <summary>
        /// Copies X and Y; Z is dropped.
        /// </summary>
        public static void SetFromVector3(this ref Vector2 e, Vector3 f)
        {
            e.X = f.X;
            e.Y = f.Y;
        }
        /// <summary>
        /// Formats as "x, y" with MathUtil.Format for each part.
        /// </summary>
        public static string ToDisplayString(this Vector2 e)
        {
            return $"{MathUtil.Format(e.X)}, {MathUtil.Format(e.Y)}";
        }
    }
}
