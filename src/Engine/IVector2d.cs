/*
 * A mutable pair of integer coordinates with in-place setters and an exact equality test. Because
 * it is a struct, GetZero hands out a copy of the shared (0, 0) value, so callers can change the
 * result without affecting later calls.
 */
using System.Reflection;

namespace Engine
{
    [Obfuscation(ApplyToMembers = false)]
    public partial struct IVector2d
    {
        [Obfuscation]
        public int X;
        [Obfuscation]
        public int Y;

        private static readonly IVector2d zero = new IVector2d(0, 0);

        public static IVector2d GetZero() { return zero; }

        public IVector2d(int x, int y)
        {
            X = x; Y = y;
        }

        /// <summary>
        /// Fills both components with v, so IVector2d(3) is (3, 3).
        /// </summary>
        public IVector2d(int v)
        {
            X = v; Y = v;
        }

        /* Copy constructor */
        public IVector2d(in IVector2d v)
        {
            X = v.X; Y = v.Y;
        }

        public void CopyFrom(in IVector2d v)
        {
            X = v.X; Y = v.Y;
        }

        public void SetValues(int x, int y)
        {
            X = x; Y = y;
        }

        public void Set(int x, int y)
        {
            SetValues(x, y);
        }

        public void SetToZero()
        {
            X = 0; Y = 0;
        }
        public void SetToOne()
        {
            X = 1; Y = 1;
        }

        /// <summary>
        /// Compares both components exactly; every component must match for true.
        /// </summary>
        public bool IsEqualTo(IVector2d v)
        {
            if (X == v.X && Y == v.Y)
            {
                return true;
            }

            return false;
        }
    }
}
