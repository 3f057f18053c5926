using Microsoft.Xna.Framework;

namespace Engine
{
	/// <summary>XNA Color to ColourRGB; alpha is dropped.</summary>
	public static class ColourConverter
	{
		public static ColourRGB ToColourRGB(in Color c)
		{
			return new ColourRGB(c.R, c.G, c.B);
		}
	}

	/// <summary>ColourRGB to an opaque XNA Color.</summary>
	public static class ColourConverter2
	{
		public static Color ToColor(in ColourRGB c)
		{
			return new Color(c.R, c.G, c.B, 1f);
		}

		public static Color A(in ColourRGB c)
		{
			return ToColor(c);
		}
	}

	/// <summary>ColourRGBA to XNA Color (straight alpha, as stored) and to ColourRGB.</summary>
	public static class ColourRgbaConverter
	{
		public static Color A(in ColourRGBA c)
		{
			return new Color(c.R, c.G, c.B, c.A);
		}

		public static ColourRGB a(in ColourRGBA c)
		{
			return new ColourRGB(c.R, c.G, c.B);
		}
	}
}
