using Engine;
using Microsoft.Xna.Framework;
using ProtoBuf;
using System;
using System.Globalization;

namespace Engine
{
	/// <summary>
	/// An opaque colour, each channel a float in 0 to 1. Blue and dml are the blue channel under
	/// the names older callers use.
	/// </summary>
	[ProtoContract]
	public struct ColourRGB : IEquatable<ColourRGB>
	{
		[ProtoMember(1)] public float R;
		[ProtoMember(2)] public float G;
		[ProtoMember(3)] public float B;

		public ColourRGB(float r, float g, float b)
		{
			R = r;
			G = g;
			B = b;
		}

		public ColourRGB(byte r, byte g, byte b) : this(r / 255f, g / 255f, b / 255f)
		{
		}

		/// <summary>From "#rrggbb" (the '#' is optional).</summary>
		public ColourRGB(string hex)
		{
			string s = hex.TrimStart('#');
			R = int.Parse(s.Substring(0, 2), NumberStyles.HexNumber) / 255f;
			G = int.Parse(s.Substring(2, 2), NumberStyles.HexNumber) / 255f;
			B = int.Parse(s.Substring(4, 2), NumberStyles.HexNumber) / 255f;
		}

		public ColourRGB(in ColourRGB c) : this(c.R, c.G, c.B)
		{
		}

		public float Blue { get { return B; } set { B = value; } }
		public float dml { get { return B; } set { B = value; } }

		public void Set(float r, float g, float b)
		{
			R = r;
			G = g;
			B = b;
		}

		/// <summary>Channel 0 to 2 is red, green, blue.</summary>
		public float A(int channel)
		{
			return channel == 0 ? R : channel == 1 ? G : B;
		}

		/// <summary>Every channel scaled by the factor.</summary>
		public ColourRGB A(float factor)
		{
			return new ColourRGB(R * factor, G * factor, B * factor);
		}

		public bool a(in ColourRGB other)
		{
			return Equals(other);
		}

		public ColourRGB Scale(float factor)
		{
			return A(factor);
		}

		public ColourRGB a(float amount)
		{
			return Lighten(amount);
		}

		public ColourRGB b(float amount)
		{
			return Desaturate(amount);
		}

		/// <summary>Moves toward black by the amount (0 to 1).</summary>
		public ColourRGB Darken(float amount)
		{
			return A(1f - amount);
		}

		/// <summary>Moves toward white by the amount (0 to 1).</summary>
		public ColourRGB Lighten(float amount)
		{
			return new ColourRGB(R + (1f - R) * amount, G + (1f - G) * amount, B + (1f - B) * amount);
		}

		public ColourRGB Tint(float amount)
		{
			return Lighten(amount);
		}

		/// <summary>Moves toward the grey of the same brightness by the amount (0 to 1).</summary>
		public ColourRGB Desaturate(float amount)
		{
			float grey = GetBrightness();
			return new ColourRGB(R + (grey - R) * amount, G + (grey - G) * amount, B + (grey - B) * amount);
		}

		/// <summary>Perceived brightness (Rec. 601 luma).</summary>
		public float GetBrightness()
		{
			return 0.299f * R + 0.587f * G + 0.114f * B;
		}

		public static implicit operator ColourRGBA(ColourRGB c)
		{
			return new ColourRGBA(c.R, c.G, c.B, 1f);
		}

		public static bool operator ==(ColourRGB x, ColourRGB y)
		{
			return x.Equals(y);
		}

		public static bool operator !=(ColourRGB x, ColourRGB y)
		{
			return !x.Equals(y);
		}

		public bool Equals(ColourRGB other)
		{
			return R == other.R && G == other.G && B == other.B;
		}

		public override bool Equals(object obj)
		{
			return obj is ColourRGB other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(R, G, B);
		}

		public override string ToString()
		{
			return string.Format("[{0}, {1}, {2}]", R, G, B);
		}
	}
}

/// <summary>B beside the field B; global for the same reason as ColourRGBAExtensions.</summary>
public static class ColourRGBExtensions
{
	/// <summary>Darkens by the amount, as Darken.</summary>
	public static ColourRGB B(this in ColourRGB c, float amount)
	{
		return c.Darken(amount);
	}
}
