// Stands in for the SpriteFontPlus package (SpriteFontPlus.DynamicSpriteFont), as
// Utilities/TextRenderer.cs draws and measures text with it. Hands on to FontStashSharp.MonoGame,
// which rasterises the TTF glyphs into texture atlases as they are first drawn.
using System.Collections.Generic;
using System.Linq;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteFontPlus
{
	public class DynamicSpriteFont
	{
		private readonly FontSystem fontSystem;
		private readonly FontStashSharp.DynamicSpriteFont font;
		private readonly FontSystemEffect effect;
		private readonly int effectAmount;

		private DynamicSpriteFont(FontSystem fontSystem, float size, FontSystemEffect effect, int effectAmount)
		{
			this.fontSystem = fontSystem;
			this.font = fontSystem.GetFont(size);
			this.effect = effect;
			this.effectAmount = effectAmount;
		}

		/// <summary>
		/// A font of the given pixel size from the bytes of a TTF file. Glyphs go into atlases of
		/// textureWidth x textureHeight; a stroke above 0 outlines them, else a blur above 0 blurs them.
		/// </summary>
		public static DynamicSpriteFont FromTtf(byte[] ttf, float defaultSize, int textureWidth = 1024, int textureHeight = 1024, int blur = 0, int stroke = 0)
		{
			var fontSystem = new FontSystem(new FontSystemSettings { TextureWidth = textureWidth, TextureHeight = textureHeight, PremultiplyAlpha = false });
			fontSystem.AddFont(ttf);
			if (stroke > 0)
			{
				return new DynamicSpriteFont(fontSystem, defaultSize, FontSystemEffect.Stroked, stroke);
			}
			if (blur > 0)
			{
				return new DynamicSpriteFont(fontSystem, defaultSize, FontSystemEffect.Blurry, blur);
			}
			return new DynamicSpriteFont(fontSystem, defaultSize, FontSystemEffect.None, 0);
		}

		/// <summary>
		/// Extra space between characters, in pixels.
		/// </summary>
		public float Spacing { get; set; }

		/// <summary>
		/// The atlas textures the glyphs drawn so far were put in.
		/// </summary>
		public IEnumerable<Texture2D> Textures
		{
			get { return fontSystem.Atlases.Select(atlas => atlas.Texture).Where(texture => texture != null).ToList(); }
		}

		public Vector2 MeasureString(string text)
		{
			return font.MeasureString(text, null, Spacing, 0f, effect, effectAmount);
		}

		/// <summary>
		/// Draws the text with its top-left corner at pos; returns the x where the text ends.
		/// </summary>
		public float DrawString(SpriteBatch batch, string text, Vector2 pos, Color color, Vector2 scale, float depth)
		{
			return font.DrawText(batch, text, pos, color, 0f, Vector2.Zero, scale, depth, Spacing, 0f, TextStyle.None, effect, effectAmount);
		}
	}
}
