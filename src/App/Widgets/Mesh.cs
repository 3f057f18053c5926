namespace App.Widgets
{
	using System;
	using Engine;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Utilities;

	/// <summary>
	/// A list of coloured (optionally textured) triangles. Draw() puts them on the screen, with
	/// x and y in layout units; D() draws them in the world through the render state's camera.
	/// </summary>
	public class Mesh
	{
		public enum MeshKind
		{
			Triangles
		}

		/// <summary>Textured triangles for the world (the board).</summary>
		public enum WorldMeshKind
		{
			Bmy
		}

		private readonly DisplayProfile profile;
		private Texture texture;
		private RenderState.LitVertex[] vertices;
		private int triangles;

		/// <summary>The normal of a triangle that faces the viewer (see RenderState.LitVertex).</summary>
		public static readonly Vector3 FacingNormal = new Vector3(0f, 0f, -1f);

		public Mesh(DisplayProfile profile, MeshKind kind, int triangleCount, Texture texture)
		{
			this.profile = profile;
			this.texture = texture;
			Resize(triangleCount);
		}

		public Mesh(DisplayProfile profile, WorldMeshKind kind, int triangleCount, Texture texture) : this(profile, MeshKind.Triangles, triangleCount, texture)
		{
		}

		/// <summary>Sets the number of triangles, keeping the ones that stay; new ones are white.</summary>
		public void Resize(int triangleCount)
		{
			int count = Math.Max(0, triangleCount);
			RenderState.LitVertex[] resized = new RenderState.LitVertex[count * 3];
			for (int i = 0; i < resized.Length; i++)
			{
				resized[i] = new RenderState.LitVertex(Vector3.Zero, FacingNormal, Color.White, Vector2.Zero);
			}
			if (vertices != null)
			{
				Array.Copy(vertices, resized, Math.Min(vertices.Length, resized.Length));
			}
			vertices = resized;
			triangles = count;
		}

		public int GetTriangleCount()
		{
			return triangles;
		}

		public bool HasData()
		{
			return vertices != null && triangles > 0;
		}

		public bool A()
		{
			return HasData();
		}

		public void Release()
		{
			vertices = null;
			triangles = 0;
			texture = null;
		}

		public void d()
		{
			Release();
		}

		private bool Valid(int index)
		{
			return vertices != null && index >= 0 && index < triangles;
		}

		public void SetTriangle(int index, float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3)
		{
			a(index, new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3));
		}

		/// <summary>The triangle's corners.</summary>
		public void a(int index, Vector3 p1, Vector3 p2, Vector3 p3)
		{
			if (!Valid(index))
			{
				return;
			}
			vertices[index * 3].Position = p1;
			vertices[index * 3 + 1].Position = p2;
			vertices[index * 3 + 2].Position = p3;
		}

		/// <summary>The triangle's texture coordinates.</summary>
		public void A(int index, Vector2 t1, Vector2 t2, Vector2 t3)
		{
			if (!Valid(index))
			{
				return;
			}
			vertices[index * 3].TextureCoordinate = t1;
			vertices[index * 3 + 1].TextureCoordinate = t2;
			vertices[index * 3 + 2].TextureCoordinate = t3;
		}

		/// <summary>The triangle's normals, for lit drawing in the world.</summary>
		public void B(int index, Vector3 n1, Vector3 n2, Vector3 n3)
		{
			if (!Valid(index))
			{
				return;
			}
			vertices[index * 3].SetNormal(n1);
			vertices[index * 3 + 1].SetNormal(n2);
			vertices[index * 3 + 2].SetNormal(n3);
		}

		public void SetColour(int index, ColourRGBA colour)
		{
			if (!Valid(index))
			{
				return;
			}
			Color c = new Color(colour.R, colour.G, colour.B, colour.A);
			vertices[index * 3].Color = c;
			vertices[index * 3 + 1].Color = c;
			vertices[index * 3 + 2].Color = c;
		}

		/// <summary>Triangles first and second as the rectangle between the two opposite corners.</summary>
		public void SetRect(int first, int second, Vector3 corner1, Vector3 corner2)
		{
			Vector3 c12 = new Vector3(corner2.X, corner1.Y, corner1.Z);
			Vector3 c21 = new Vector3(corner1.X, corner2.Y, corner2.Z);
			a(first, corner1, c12, corner2);
			a(second, corner1, corner2, c21);
		}

		/// <summary>Draws the triangles on the screen (x, y in layout units).</summary>
		public void Draw()
		{
			if (!HasData())
			{
				return;
			}
			RenderState.LitVertex[] screen = (RenderState.LitVertex[])vertices.Clone();
			for (int i = 0; i < screen.Length; i++)
			{
				screen[i].Position = RenderState.ToScreen(screen[i].Position.X, screen[i].Position.Y);
			}
			Render(screen, true);
		}

		/// <summary>Draws the triangles in the world.</summary>
		public void D()
		{
			if (HasData())
			{
				Render(vertices, false);
			}
		}

		private void Render(RenderState.LitVertex[] data, bool onScreen)
		{
			RenderState state = profile?.RenderState;
			if (state == null || !state.R())
			{
				return;
			}
			state.DrawTriangles(data, PrimitiveType.TriangleList, triangles, texture != null && texture.G() ? texture.GetTexture() : null, onScreen);
		}
	}
}
