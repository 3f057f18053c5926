namespace Utilities
{
	using Microsoft.Xna.Framework.Graphics;

	/// <summary>The effect a TextRenderer draws a font texture with (world, view, projection, texture).</summary>
	public class TextEffect : BasicEffect
	{
		public TextEffect(GraphicsDevice device) : base(device)
		{
		}

		/// <summary>Applies the first pass, so the matrices and texture take effect.</summary>
		public void F()
		{
			CurrentTechnique.Passes[0].Apply();
		}
	}
}
