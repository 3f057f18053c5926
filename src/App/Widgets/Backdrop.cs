namespace App.Widgets
{
	using System;
	using Engine;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Utilities;

	/// <summary>
	/// A list of coloured quads drawn in one go: rectangles of the screen in layout units (Fixed
	/// and BMJ lists: banner and chat backdrops) or quads in the world (BMk: particles), with an
	/// optional shared texture.
	/// </summary>
	public class Backdrop
	{
		public enum QuadListMode
		{
			Fixed,
			BMJ,
			BMk
		}

		private readonly DisplayProfile profile;
		private readonly QuadListMode mode;
		private Texture texture;
		private VertexPositionColorTexture[] vertices;
		private int capacity;
		private int used;
		private Vector3 invalidVertex;

		public Backdrop(DisplayProfile profile, QuadListMode mode, int count, Texture texture)
		{
			this.profile = profile;
			this.mode = mode;
			this.texture = texture;
			capacity = Math.Max(0, count);
			used = capacity;
			vertices = new VertexPositionColorTexture[capacity * 4];
			for (int i = 0; i < capacity; i++)
			{
				A(i, new TexCoords(true), false);
				A(i, Color.White);
			}
		}

		public Backdrop(DisplayProfile profile, QuadListMode mode, int count) : this(profile, mode, count, null)
		{
		}

		private bool Valid(int index)
		{
			return vertices != null && index >= 0 && index < capacity;
		}

		public Texture a()
		{
			return texture;
		}

		public void A(Texture value)
		{
			texture = value;
		}

		/// <summary>How many quads, from the first, are drawn.</summary>
		public void A(int count)
		{
			used = Math.Clamp(count, 0, capacity);
		}

		public void A(int index, Color colour)
		{
			if (!Valid(index))
			{
				return;
			}
			for (int corner = 0; corner < 4; corner++)
			{
				vertices[index * 4 + corner].Color = colour;
			}
		}

		public void A(int index, ColourRGBA colour)
		{
			A(index, new Color(colour.R, colour.G, colour.B, colour.A));
		}

		public void SetComponent(int index, ColourRGBA colour)
		{
			A(index, colour);
		}

		/// <summary>The quad as a rectangle of the screen in layout units.</summary>
		public void A(int index, Dimension area)
		{
			if (!Valid(index))
			{
				return;
			}
			vertices[index * 4].Position = RenderState.ToScreen(area.X, area.Y);
			vertices[index * 4 + 1].Position = RenderState.ToScreen(area.X + area.W, area.Y);
			vertices[index * 4 + 2].Position = RenderState.ToScreen(area.X, area.Y + area.H);
			vertices[index * 4 + 3].Position = RenderState.ToScreen(area.X + area.W, area.Y + area.H);
		}

		public void SetComponent(int index, Dimension area)
		{
			A(index, area);
		}

		/// <summary>The quad in the world from its top-left (x1, y1, z1) to its bottom-right corner.</summary>
		public void A(int index, Texture.QuadMode quadMode, float x1, float y1, float z1, float x2, float y2, float z2)
		{
			if (!Valid(index))
			{
				return;
			}
			vertices[index * 4].Position = new Vector3(x1, y1, z1);
			vertices[index * 4 + 1].Position = new Vector3(x2, y1, z1);
			vertices[index * 4 + 2].Position = new Vector3(x1, y2, z2);
			vertices[index * 4 + 3].Position = new Vector3(x2, y2, z2);
		}

		public void A(int index, TexCoords coords, bool flipU)
		{
			if (!Valid(index))
			{
				return;
			}
			float left = flipU ? coords.TU2 : coords.TU1;
			float right = flipU ? coords.TU1 : coords.TU2;
			vertices[index * 4].TextureCoordinate = new Vector2(left, coords.TV1);
			vertices[index * 4 + 1].TextureCoordinate = new Vector2(right, coords.TV1);
			vertices[index * 4 + 2].TextureCoordinate = new Vector2(left, coords.TV2);
			vertices[index * 4 + 3].TextureCoordinate = new Vector2(right, coords.TV2);
		}

		/// <summary>
		/// The position of a corner (0 top left, 1 top right, 2 bottom left, 3 bottom right) of a
		/// quad, to change in place; valid is false (and a spare is returned) for a bad index.
		/// </summary>
		public ref Vector3 a(int index, int corner, out bool valid)
		{
			valid = Valid(index) && corner >= 0 && corner < 4;
			if (!valid)
			{
				return ref invalidVertex;
			}
			return ref vertices[index * 4 + corner].Position;
		}

		/// <summary>Draws the quads in use.</summary>
		public void b()
		{
			RenderState state = profile?.RenderState;
			if (state == null || !state.R() || used == 0)
			{
				return;
			}
			short[] indices = new short[used * 6];
			for (int i = 0; i < used; i++)
			{
				indices[i * 6] = (short)(i * 4);
				indices[i * 6 + 1] = (short)(i * 4 + 1);
				indices[i * 6 + 2] = (short)(i * 4 + 2);
				indices[i * 6 + 3] = (short)(i * 4 + 1);
				indices[i * 6 + 4] = (short)(i * 4 + 3);
				indices[i * 6 + 5] = (short)(i * 4 + 2);
			}
			BasicEffect effect = state.BeginTriangles(texture != null && texture.G() ? texture.GetTexture() : null, mode != QuadListMode.BMk);
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Apply();
				state.Device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, used * 4, indices, 0, used * 2);
			}
		}

		public void Draw()
		{
			b();
		}

		/// <summary>Frees the quads.</summary>
		public void C()
		{
			vertices = null;
			capacity = used = 0;
			texture = null;
		}
	}
}
