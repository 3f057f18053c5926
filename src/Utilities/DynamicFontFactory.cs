namespace Utilities
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	/// <summary>
	/// Makes fonts from TrueType files: a SpriteFontPlus.DynamicSpriteFont that renders glyphs as
	/// they are needed, or a SpriteFont baked from one for the printable Latin-1 characters. A font
	/// name or path that is not a TTF/OTF file found on disk falls back to Assets/Fonts/&lt;name&gt;.ttf
	/// and then to the first file of FallbackFonts that exists.
	/// </summary>
	public static class DynamicFontFactory
	{
		/// <summary>Height of a line at scale 1 in layout units: the desktop metrics' 20-unit button rows hold it with their 4 units, and a replay's bar fits beside Menu.</summary>
		public const int DefaultSize = 14;

		/// <summary>The program font when the program names none.</summary>
		public const string DefaultFont = "DejaVuSans";

		/// <summary>DejaVu Sans from Debian's fonts-dejavu-core, then from its other usual places.</summary>
		public static readonly string[] FallbackFonts =
		{
			"Assets/Fonts/DejaVuSans.ttf",
			"/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
			"/usr/share/fonts/dejavu/DejaVuSans.ttf",
			"/usr/share/fonts/TTF/DejaVuSans.ttf"
		};

		/// <summary>The TTF/OTF file for the source or name; null when no font file exists at all.</summary>
		public static string ResolveFontFile(string source, string fontName)
		{
			List<string> candidates = new List<string>();
			foreach (string name in new[] { source, fontName })
			{
				if (string.IsNullOrEmpty(name))
				{
					continue;
				}
				string extension = Path.GetExtension(name).ToLowerInvariant();
				if (extension == ".ttf" || extension == ".otf")
				{
					candidates.Add(name);
				}
				else
				{
					candidates.Add(name + ".ttf");
					candidates.Add(Path.Combine(DeviceDetector.AssetsFolder, "Fonts", Path.GetFileName(name) + ".ttf"));
				}
			}
			candidates.AddRange(FallbackFonts);
			foreach (string candidate in candidates)
			{
				if (File.Exists(candidate))
				{
					return candidate;
				}
			}
			return null;
		}

		/// <summary>
		/// A dynamic font of the pixel size (DefaultSize when 0 or less) from the font bytes, or else
		/// from the source/name's file; weight above 400 is drawn with a one-pixel stroke when no
		/// stroke is given. Padding is not needed by the glyph atlas. Null when no font file exists.
		/// </summary>
		public static SpriteFontPlus.DynamicSpriteFont dlq(int fontSize, string source, string fontName, byte[] fontData, int weight, int stroke, int paddingX, int paddingY, float blur)
		{
			byte[] data = fontData;
			if (data == null)
			{
				string file = ResolveFontFile(source, fontName);
				if (file == null)
				{
					Log2.LogStep("No font file for " + (source ?? fontName));
					return null;
				}
				data = File.ReadAllBytes(file);
			}
			int effectStroke = stroke > 0 ? stroke : (weight > 400 ? 1 : 0);
			return SpriteFontPlus.DynamicSpriteFont.FromTtf(data, fontSize > 0 ? fontSize : DefaultSize, 1024, 1024, (int)Math.Round(blur), effectStroke);
		}

		/// <summary>
		/// A SpriteFont baked from the TTF file (DefaultSize pixels) for the characters 32 to 126
		/// and 160 to 255, drawn white (straight alpha) into one texture; smoothEdges keeps the
		/// anti-aliased edges, else the glyph alpha is cut at one half.
		/// </summary>
		public static SpriteFont dlq(string ttfPath, GraphicsDevice device, bool smoothEdges)
		{
			SpriteFontPlus.DynamicSpriteFont font = dlq(DefaultSize, ttfPath, null, null, 400, 0, 0, 0, 0f);
			if (font == null || device == null)
			{
				return null;
			}
			List<char> characters = new List<char>();
			for (int c = 32; c < 256; c++)
			{
				if (c < 127 || c >= 160)
				{
					characters.Add((char)c);
				}
			}
			int lineHeight = (int)Math.Ceiling(font.MeasureString("Mg").Y);
			const int atlasWidth = 512;
			List<Rectangle> bounds = new List<Rectangle>();
			int x = 0;
			int y = 0;
			foreach (char c in characters)
			{
				int width = Math.Max(1, (int)Math.Ceiling(font.MeasureString(c.ToString()).X)) + 2;
				if (x + width > atlasWidth)
				{
					x = 0;
					y += lineHeight + 2;
				}
				bounds.Add(new Rectangle(x, y, width, lineHeight));
				x += width;
			}
			int atlasHeight = y + lineHeight + 2;
			Color[] pixels = new Color[atlasWidth * atlasHeight];
			using (RenderTarget2D target = new RenderTarget2D(device, atlasWidth, atlasHeight))
			using (SpriteBatch batch = new SpriteBatch(device))
			{
				RenderTargetBinding[] previous = device.GetRenderTargets();
				device.SetRenderTarget(target);
				device.Clear(Color.Transparent);
				batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
				for (int i = 0; i < characters.Count; i++)
				{
					font.DrawString(batch, characters[i].ToString(), new Vector2(bounds[i].X + 1, bounds[i].Y), Color.White, Vector2.One, 0f);
				}
				batch.End();
				device.SetRenderTargets(previous);
				target.GetData(pixels);
			}
			for (int i = 0; i < pixels.Length; i++)
			{
				byte alpha = smoothEdges ? pixels[i].A : (pixels[i].A >= 128 ? (byte)255 : (byte)0);
				pixels[i] = new Color((byte)255, (byte)255, (byte)255, alpha);
			}
			Texture2D texture = new Texture2D(device, atlasWidth, atlasHeight);
			texture.SetData(pixels);
			List<Rectangle> cropping = new List<Rectangle>();
			List<Vector3> kerning = new List<Vector3>();
			foreach (Rectangle r in bounds)
			{
				cropping.Add(new Rectangle(0, 0, r.Width, r.Height));
				kerning.Add(new Vector3(0f, r.Width, 0f));
			}
			return new SpriteFont(texture, bounds, cropping, characters, lineHeight, 0f, kerning, '?');
		}
	}
}
