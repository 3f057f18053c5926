/*
 * Helpers that set an XNA Vector3 in place from values, an array or a Vector2, and format it for
 * display.
 */
namespace App.Core
{
    using Utilities;
    using Microsoft.Xna.Framework;

    public static class Vector3Extensions
    {
        public static void Set(this ref Vector3 e, float f, float g, float h)
        {
            e.X = f;
            e.Y = g;
            e.Z = h;
        }
        /// <summary>
        /// Accepts exactly three elements; null or any other length logs and leaves the vector
        /// unchanged.
        /// </summary>
        public static bool SetFromArray(this ref Vector3 e, float[] f)
        {
            if (f == null)
            {
                Log2.LogStep("No array.");
                return false;
            }
            if (f.Length != 3)
            {
                Log2.LogStep($"Array has length of {f.Length}.");
                return false;
            }
            e.X = f[0];
            e.Y = f[1];
            e.Z = f[2];
            return true;
        }
        /// <summary>
        /// Sets only X and Y; Z keeps its value.
        /// </summary>
        public static void Set(this ref Vector3 e, float f, float g)
        {
            e.X = f;
            e.Y = g;
        }
        /// <summary>
        /// Copies X and Y from the Vector2; Z keeps its value.
        /// </summary>
        public static void SetFromVector2(this ref Vector3 e, Vector2 f)
        {
            e.X = f.X;
            e.Y = f.Y;
        }
        public static string ToDisplayString(this Vector3 e)
        {
            return $"{MathUtil.Format(e.X)}, {MathUtil.Format(e.Y)}, {MathUtil.Format(e.Z)}";
        }
    }
}
