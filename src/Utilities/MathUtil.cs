using Engine;
using Microsoft.Xna.Framework;
using System;
using System.Globalization;

namespace Utilities
{
	/// <summary>
	/// Rounding, clamping, interpolation and small geometry helpers, with the range types the
	/// particle settings use.
	/// </summary>
	public static class MathUtil
	{
		/// <summary>A float range from BHA (low) to BHa (high).</summary>
		public struct Range
		{
			public float BHA;
			public float BHa;

			public Range(float low, float high)
			{
				BHA = low;
				BHa = high;
			}
		}

		/// <summary>One Range per axis; axis 0 to 2 is X, Y, Z.</summary>
		public class VectorRange
		{
			public Range X;
			public Range Y;
			public Range Z;

			public Range A(int axis)
			{
				return axis == 0 ? X : axis == 1 ? Y : Z;
			}
		}

		public class Range3 : VectorRange
		{
		}

		public struct ValueRange
		{
			public float Low;
			public float High;

			public ValueRange(float low, float high)
			{
				Low = low;
				High = high;
			}
		}

		/// <summary>A random vector with each axis picked in that axis's range.</summary>
		public static Vector3 a(VectorRange range)
		{
			return new Vector3(RandomHelper.NextFloatInRange(range.X.BHA, range.X.BHa), RandomHelper.NextFloatInRange(range.Y.BHA, range.Y.BHa), RandomHelper.NextFloatInRange(range.Z.BHA, range.Z.BHa));
		}

		/// <summary>True when any axis of the range is not 0 to 0.</summary>
		public static bool A(VectorRange range)
		{
			for (int axis = 0; axis < 3; axis++)
			{
				Range r = range.A(axis);
				if (r.BHA != 0f || r.BHa != 0f)
				{
					return true;
				}
			}
			return false;
		}

		public static float Abs(float x)
		{
			return Math.Abs(x);
		}

		public static float A(float x)
		{
			return Math.Abs(x);
		}

		public static int A(int x)
		{
			return Math.Abs(x);
		}

		/// <summary>Length of the vector (x, y).</summary>
		public static float A(float x, float y)
		{
			return (float)Math.Sqrt(x * x + y * y);
		}

		/// <summary>Angle in radians of the vector (x, y) from the x axis.</summary>
		public static float C(float x, float y)
		{
			return (float)Math.Atan2(y, x);
		}

		public static void A<T>(ref T x, ref T y)
		{
			T t = x;
			x = y;
			y = t;
		}

		public static ColourRGBA A(in ColourRGBA from, in ColourRGBA to, float t)
		{
			return new ColourRGBA(from.R + (to.R - from.R) * t, from.G + (to.G - from.G) * t, from.B + (to.B - from.B) * t, from.A + (to.A - from.A) * t);
		}

		public static ColourRGB A(in ColourRGB from, in ColourRGB to, float t)
		{
			return new ColourRGB(from.R + (to.R - from.R) * t, from.G + (to.G - from.G) * t, from.B + (to.B - from.B) * t);
		}

		public static Vector3 A(in Vector3 from, in Vector3 to, float t)
		{
			return Vector3.Lerp(from, to, t);
		}

		public static Vector3 a(in Vector3 from, in Vector3 to, float t)
		{
			return Vector3.Lerp(from, to, t);
		}

		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * t;
		}

		public static Vector2 Lerp(Vector2 from, Vector2 to, float t)
		{
			return Vector2.Lerp(from, to, t);
		}

		public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
		{
			return Vector3.Lerp(from, to, t);
		}

		public static Dimension Lerp(in Dimension from, in Dimension to, float t)
		{
			return A(from, to, t);
		}

		public static ColourRGBA Lerp(in ColourRGBA from, in ColourRGBA to, float t)
		{
			return A(from, to, t);
		}

		/// <summary>Rounds half away from zero.</summary>
		public static int Round(float x)
		{
			return (int)Math.Round(x, MidpointRounding.AwayFromZero);
		}

		public static double Round(double x)
		{
			return Math.Round(x, MidpointRounding.AwayFromZero);
		}

		/// <summary>True when the point lies inside the rectangle (edges included).</summary>
		public static bool A(float x, float y, in Dimension area)
		{
			return x >= area.X && y >= area.Y && x <= area.X + area.W && y <= area.Y + area.H;
		}

		/// <summary>The rectangle part way (t, 0 to 1) from one to the other.</summary>
		public static Dimension A(in Dimension from, in Dimension to, float t)
		{
			return new Dimension(Lerp(from.X, to.X, t), Lerp(from.Y, to.Y, t), Lerp(from.W, to.W, t), Lerp(from.H, to.H, t));
		}

		/// <summary>The distance between two points.</summary>
		public static float A(in Vector2 p, in Vector2 q)
		{
			return Vector2.Distance(p, q);
		}

		/// <summary>Rounds half away from zero to an int.</summary>
		public static int a(double x)
		{
			return (int)Math.Round(x, MidpointRounding.AwayFromZero);
		}

		public static int RoundToInt(float x)
		{
			return (int)Math.Round(x, MidpointRounding.AwayFromZero);
		}

		public static int FloorToInt(float x)
		{
			return (int)Math.Floor(x);
		}

		public static int a(int x, int min, int max)
		{
			return x < min ? min : x > max ? max : x;
		}

		public static void Clamp(ref sbyte x, sbyte min, sbyte max)
		{
			Clamp<sbyte>(ref x, min, max);
		}

		public static void Clamp<T>(ref T x, T min, T max) where T : IComparable<T>
		{
			if (x.CompareTo(min) < 0)
			{
				x = min;
			}
			else if (x.CompareTo(max) > 0)
			{
				x = max;
			}
		}

		/// <summary>True when min &lt;= x &lt; max (an index check against a count).</summary>
		public static bool Between(int x, int min, int max)
		{
			return x >= min && x < max;
		}

		public static float b(float x, float y)
		{
			return (x + y) / 2f;
		}

		public static decimal Midpoint(decimal x, decimal y)
		{
			return (x + y) / 2m;
		}

		/// <summary>The size of the box from the min corner to the max corner.</summary>
		public static Vector3 Extent(Vector3 min, Vector3 max)
		{
			return max - min;
		}

		/// <summary>Up to three decimals, invariant culture ("1.5", "-0.125").</summary>
		public static string Format(float x)
		{
			return x.ToString("0.###", CultureInfo.InvariantCulture);
		}
	}
}
