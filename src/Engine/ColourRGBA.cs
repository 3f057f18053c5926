using Engine;
using Microsoft.Xna.Framework;
using ProtoBuf;
using System;

namespace Engine
{
	/// <summary>
	/// A colour with alpha, each channel a float in 0 to 1. dmm and dmn are the blue and alpha
	/// channels under the names older callers use.
	/// </summary>
	[ProtoContract]
	public struct ColourRGBA : IEquatable<ColourRGBA>
	{
		[ProtoMember(1)] public float R;
		[ProtoMember(2)] public float G;
		[ProtoMember(3)] public float B;
		[ProtoMember(4)] public float A;

		public ColourRGBA(float r, float g, float b, float a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public ColourRGBA(in ColourRGB rgb, float a)
		{
			R = rgb.R;
			G = rgb.G;
			B = rgb.B;
			A = a;
		}

		public ColourRGBA(in ColourRGB rgb) : this(rgb, 1f)
		{
		}

		public ColourRGBA(in ColourRGBA c)
		{
			R = c.R;
			G = c.G;
			B = c.B;
			A = c.A;
		}

		public float dmm { get { return B; } set { B = value; } }
		public float dmn { get { return A; } set { A = value; } }
		public float Alpha { get { return A; } set { A = value; } }

		/// <summary>White at the given opacity.</summary>
		public static ColourRGBA a(float alpha)
		{
			return new ColourRGBA(1f, 1f, 1f, alpha);
		}

		/// <summary>Resets to opaque white.</summary>
		public void a()
		{
			R = G = B = A = 1f;
		}

		public void Set(float r, float g, float b, float a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public void CopyFrom(in ColourRGBA c)
		{
			this = c;
		}

		public void Clear()
		{
			R = G = B = A = 0f;
		}

		public void Clamp()
		{
			R = MathHelper.Clamp(R, 0f, 1f);
			G = MathHelper.Clamp(G, 0f, 1f);
			B = MathHelper.Clamp(B, 0f, 1f);
			A = MathHelper.Clamp(A, 0f, 1f);
		}

		/// <summary>The same colour with its alpha multiplied by the factor.</summary>
		public ColourRGBA MultiplyAlpha(float factor)
		{
			return new ColourRGBA(R, G, B, A * factor);
		}

		public ColourRGBA C(float factor)
		{
			return MultiplyAlpha(factor);
		}

		/// <summary>The same colour with the given alpha.</summary>
		public ColourRGBA c(float alpha)
		{
			return new ColourRGBA(R, G, B, alpha);
		}

		/// <summary>The colour channels scaled by the factor; alpha is kept.</summary>
		public ColourRGBA d(float factor)
		{
			return new ColourRGBA(R * factor, G * factor, B * factor, A);
		}

		/// <summary>Moves the colour channels toward black by the amount (0 to 1).</summary>
		public ColourRGBA Darken(float amount)
		{
			return d(1f - amount);
		}

		public ColourRGBA E(float amount)
		{
			return Darken(amount);
		}

		/// <summary>Moves the colour channels toward white by the amount (0 to 1).</summary>
		public ColourRGBA Lighten(float amount)
		{
			return new ColourRGBA(R + (1f - R) * amount, G + (1f - G) * amount, B + (1f - B) * amount, A);
		}

		public static ColourRGBA operator *(ColourRGBA x, ColourRGBA y)
		{
			return new ColourRGBA(x.R * y.R, x.G * y.G, x.B * y.B, x.A * y.A);
		}

		public static ColourRGBA operator *(ColourRGBA x, float f)
		{
			return new ColourRGBA(x.R * f, x.G * f, x.B * f, x.A * f);
		}

		public static bool operator ==(ColourRGBA x, ColourRGBA y)
		{
			return x.Equals(y);
		}

		public static bool operator !=(ColourRGBA x, ColourRGBA y)
		{
			return !x.Equals(y);
		}

		public bool Equals(ColourRGBA other)
		{
			return R == other.R && G == other.G && B == other.B && A == other.A;
		}

		public override bool Equals(object obj)
		{
			return obj is ColourRGBA other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(R, G, B, A);
		}

		public override string ToString()
		{
			return string.Format("[{0}, {1}, {2}, {3}]", R, G, B, A);
		}
	}
}

/// <summary>
/// The channel and set-all calls named A and B, which cannot sit beside the fields of the same
/// names; in the global namespace so that files naming Engine.ColourRGBA in full see them too.
/// Channel index 0 to 3 is red, green, blue, alpha.
/// </summary>
public static class ColourRGBAExtensions
{
	public static float A(this in ColourRGBA c, int channel)
	{
		switch (channel)
		{
			case 0: return c.R;
			case 1: return c.G;
			case 2: return c.B;
			default: return c.A;
		}
	}

	public static void A(this ref ColourRGBA c, int channel, float value)
	{
		switch (channel)
		{
			case 0: c.R = value; break;
			case 1: c.G = value; break;
			case 2: c.B = value; break;
			default: c.A = value; break;
		}
	}

	public static void A(this ref ColourRGBA c, in ColourRGBA value)
	{
		c = value;
	}

	public static void A(this ref ColourRGBA c, in ColourRGB rgb)
	{
		c = new ColourRGBA(rgb, 1f);
	}

	public static void A(this ref ColourRGBA c, in ColourRGB rgb, float alpha)
	{
		c = new ColourRGBA(rgb, alpha);
	}

	public static void A(this ref ColourRGBA c, float r, float g, float b, float a)
	{
		c.Set(r, g, b, a);
	}

	/// <summary>Clamps every channel to 0 to 1.</summary>
	public static void B(this ref ColourRGBA c)
	{
		c.Clamp();
	}
}
