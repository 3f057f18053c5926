/*
 * Compares XNA matrices element by element and builds rotation matrices from three angles.
 */
namespace App.Core
{
    using System;

    using Microsoft.Xna.Framework;

    public static class MatrixExtensions
    {
        /// <summary>
        /// Exact float equality over all sixteen elements, with no tolerance; a value off by
        /// rounding counts as different.
        /// </summary>
        public static bool IsSameAs(this ref Matrix e, ref Matrix f)
        {
            return e.M11 == f.M11 && e.M22 == f.M22 && e.M33 == f.M33 && e.M44
                   == f.M44 && e.M12 == f.M12 && e.M13 == f.M13 && e.M14 == f.M14
                   && e.M21 == f.M21 && e.M23 == f.M23 && e.M24 == f.M24 && e.M31
                   == f.M31 && e.M32 == f.M32 && e.M34 == f.M34 && e.M41 == f.M41
                   && e.M42 == f.M42 && e.M43 == f.M43;
        }
        /// <summary>
        /// True only for an exact identity matrix.
        /// </summary>
        public static bool IsIdentity(this ref Matrix e)
        {
            return e.M11 == 1f && e.M22 == 1f && e.M33 == 1f && e.M44 == 1f
                   && e.M12 == 0f && e.M13 == 0f && e.M14 == 0f && e.M21 == 0f
                   && e.M23 == 0f && e.M24 == 0f && e.M31 == 0f && e.M32 == 0f
                   && e.M34 == 0f && e.M41 == 0f && e.M42 == 0f && e.M43 == 0f;
        }
        public static Matrix FromEulerAngles(in Vector3 rot)
        {
            return FromEulerAngles(rot.X, rot.Y, rot.Z);
        }
        /// <summary>
        /// Builds a rotation from angles e, f and g in radians using their cosines and sines, with
        /// no translation and M44 of 1. All zeros give the identity. With only g at π/2, M11 and
        /// M22 are 0, M12 is −1 and M21 is 1.
        /// </summary>
        public static Matrix FromEulerAngles(float e, float f, float g)
        {
            float h = (float)Math.Cos(e);
            float i = (float)Math.Sin(e);
            float j = (float)Math.Cos(f);
            float k = (float)Math.Sin(f);
            float l = (float)Math.Cos(g);
            float m = (float)Math.Sin(g);
            float n = h * k;
            float o = i * k;
            return new Matrix(j * l, j * -m, k, 0f, o * l + h * m, o * -m
                              + h * l, i * -j, 0f, n * -l + i * m, n * m + i * l,
                              h * j, 0f, 0f, 0f, 0f, 1f);
        }
    }
}
