namespace App.Widgets
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Engine;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Utilities;

	/// <summary>
	/// An image file (PNG, TGA, JPG, BMP, GIF) held as pixels and as a GPU texture, drawn as a
	/// textured quad with its texture coordinates and colour. A quad goes either to a rectangle of
	/// the screen in layout units (bounds, position) or to a rectangle of the world (area) through
	/// the render state's world, view and projection.
	/// </summary>
	public class Texture : ColourBase, IDisposable
	{
		/// <summary>How a texture is loaded and filtered; the engine keeps one sampler, so these differ only in name.</summary>
		public enum RenderPass
		{
			Default,
			Standard,
			Normal,
			Linear,
			Opaque,
			Blended,
			Alpha,
			PowerOfTwo,
			Srgb,
			Flat,
			Background,
			BMS,
			BMv,
			BMR,
			BMr
		}

		public enum TextureFormat
		{
			Unknown,
			Png,
			Tga,
			Gif,
			Jpg,
			Bmp,
			BmA,
			BMx,
			BMZ
		}

		public enum QuadMode
		{
			Quad,
			BMW
		}

		/// <summary>
		/// A frame drawn in nine parts: edges EdgeWidth/EdgeHeight wide on screen, taken from
		/// TexEdgeU/TexEdgeV of the texture; FillCentre draws the middle too.
		/// </summary>
		public struct PartsData
		{
			public float EdgeWidth;
			public float EdgeHeight;
			public float TexEdgeU;
			public float TexEdgeV;
			public bool FillCentre;

			public PartsData(float edgeWidth, float edgeHeight, float texEdgeU, float texEdgeV, bool fillCentre)
			{
				EdgeWidth = edgeWidth;
				EdgeHeight = edgeHeight;
				TexEdgeU = texEdgeU;
				TexEdgeV = texEdgeV;
				FillCentre = fillCentre;
			}
		}

		/// <summary>PartsData under the name the backdrop callers use.</summary>
		public struct BackdropParts
		{
			public PartsData Parts;

			public BackdropParts(float edgeWidth, float edgeHeight, float texEdgeU, float texEdgeV, bool fillCentre)
			{
				Parts = new PartsData(edgeWidth, edgeHeight, texEdgeU, texEdgeV, fillCentre);
			}

			public static implicit operator PartsData(BackdropParts value)
			{
				return value.Parts;
			}
		}

		/// <summary>The image file suffixes (without the dot), in the order they are tried.</summary>
		public static readonly string[] rn = { "png", "tga", "jpg", "jpeg", "bmp", "gif" };

		private readonly DisplayProfile profile;
		private Texture2D gpu;
		private TexCoords coords = new TexCoords(true);
		private readonly Stack<TexCoords> savedCoords = new Stack<TexCoords>();
		private ColourRGBA colour = new ColourRGBA(1f, 1f, 1f, 1f);
		private Dimension bounds;
		private Vector3 areaTopLeft = new Vector3(-0.5f, 0.5f, 0f);
		private Vector3 areaBottomRight = new Vector3(0.5f, -0.5f, 0f);
		private float scale = 1f;
		private Vector3 normal = Mesh.FacingNormal;
		private bool useBounds;
		private readonly string name;

		public Texture(DisplayProfile profile)
		{
			this.profile = profile;
		}

		/// <summary>A texture named for the log; its file is loaded later (A, Create).</summary>
		public Texture(DisplayProfile profile, string name, bool alphaBlend) : this(profile)
		{
			this.name = name;
		}

		private RenderState State
		{
			get { return profile?.RenderState; }
		}

		// Loading

		public static TextureFormat DetectFormat(string fileName, TextureFormat fallback)
		{
			switch (Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant())
			{
				case ".png": return TextureFormat.Png;
				case ".tga": return TextureFormat.Tga;
				case ".gif": return TextureFormat.Gif;
				case ".jpg":
				case ".jpeg": return TextureFormat.Jpg;
				case ".bmp": return TextureFormat.Bmp;
				default: return fallback;
			}
		}

		public static TextureFormat A(string fileName, TextureFormat fallback)
		{
			return DetectFormat(fileName, fallback);
		}

		/// <summary>True for the formats that carry an alpha channel (PNG, TGA, GIF).</summary>
		public static bool HasAlphaChannel(string fileName, bool assumeForUnknown)
		{
			TextureFormat format = DetectFormat(fileName, TextureFormat.Unknown);
			return format == TextureFormat.Unknown ? assumeForUnknown : format == TextureFormat.Png || format == TextureFormat.Tga || format == TextureFormat.Gif;
		}

		/// <summary>Loads the image file into pixels and a GPU texture; false when it cannot be read.</summary>
		public bool A(string fileName, bool alphaBlend, RenderPass pass)
		{
			E();
			if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
			{
				Log2.LogStep("No texture file " + fileName + " for " + name);
				return false;
			}
			bool read;
			if (DetectFormat(fileName, TextureFormat.Unknown) == TextureFormat.Tga)
			{
				read = LoadTga(fileName, true);
			}
			else
			{
				read = ReadWithDevice(fileName);
			}
			if (!read || !Upload())
			{
				return false;
			}
			return true;
		}

		public bool A(string fileName)
		{
			return A(fileName, true, RenderPass.Default);
		}

		public bool Load(string fileName, bool alphaBlend, RenderPass pass)
		{
			return A(fileName, alphaBlend, pass);
		}

		public bool LoadFromFile(string fileName, bool alphaBlend, RenderPass pass)
		{
			return A(fileName, alphaBlend, pass);
		}

		public bool Create(string fileName, bool alphaBlend, RenderPass pass)
		{
			return A(fileName, alphaBlend, pass);
		}

		/// <summary>Creates the GPU texture for the pixels held (a 1x1 white one when there are none).</summary>
		public bool Create()
		{
			if (!a())
			{
				Create(1, 1, 32, new ColourRGBA(1f, 1f, 1f, 1f));
			}
			return Upload();
		}

		private bool ReadWithDevice(string fileName)
		{
			GraphicsDevice device = State?.Device;
			if (device == null)
			{
				return false;
			}
			try
			{
				using (FileStream stream = File.OpenRead(fileName))
				using (Texture2D decoded = Texture2D.FromStream(device, stream))
				{
					Color[] data = new Color[decoded.Width * decoded.Height];
					decoded.GetData(data);
					rt = decoded.Width;
					rU = decoded.Height;
					ru = 32;
					rV = data.Length;
					rT = new Pixel[rV];
					for (int i = 0; i < data.Length; i++)
					{
						rT[i] = new Pixel(data[i].R, data[i].G, data[i].B, data[i].A);
					}
				}
				return true;
			}
			catch (Exception e) when (e is IOException || e is InvalidOperationException || e is ArgumentException)
			{
				Log2.LogStep("Could not read image " + fileName + ": " + e.Message);
				return false;
			}
		}

		private bool Upload()
		{
			GraphicsDevice device = State?.Device;
			if (device == null || !a())
			{
				return false;
			}
			gpu?.Dispose();
			gpu = new Texture2D(device, rt, rU, false, SurfaceFormat.Color);
			Color[] data = new Color[rV];
			for (int i = 0; i < rV; i++)
			{
				data[i] = new Color(rT[i].R, rT[i].G, rT[i].B, rT[i].A);
			}
			gpu.SetData(data);
			return true;
		}

		/// <summary>Takes the image's pixels (and size) and uploads them.</summary>
		public bool SetPixels(ColourBase image)
		{
			if (!A(image, true))
			{
				return false;
			}
			return Upload();
		}

		/// <summary>Makes a texture of the size filled with the colour (transparent when none); the size is kept as given.</summary>
		public bool A(ref int width, ref int height, bool alphaBlend, Color? fill)
		{
			Color c = fill ?? Color.Transparent;
			if (!Create(width, height, 32, new ColourRGBA(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f)))
			{
				return false;
			}
			return Upload();
		}

		/// <summary>Fills the rectangle (w or h below 0: to the edge) with the colour and uploads.</summary>
		public bool A(float x, float y, float w, float h, in ColourRGBA fill)
		{
			if (!a())
			{
				return false;
			}
			ColourBase block = new ColourBase();
			block.Create(1, 1, 32, fill);
			Compose(block, x, y, w, h);
			return Upload();
		}

		public bool A(float x, float y, float w, float h, in ColourRGB fill)
		{
			return A(x, y, w, h, new ColourRGBA(in fill, 1f));
		}

		/// <summary>
		/// Copies the source's rectangle (sw or sh below 0: the whole) into this texture's
		/// rectangle (dw or dh below 0: to the edge), scaled, and uploads; blend lays it over.
		/// </summary>
		public bool A(ColourBase source, int sx, int sy, int sw, int sh, int dx, int dy, int dw, int dh, bool blend)
		{
			if (source == null || !source.a())
			{
				return false;
			}
			if (!a())
			{
				Create(dw > 0 ? dw : (sw > 0 ? sw : source.rt), dh > 0 ? dh : (sh > 0 ? sh : source.rU), 32, new ColourRGBA(0f, 0f, 0f, 0f));
			}
			if (!A(sx, sy, sw, sh, source, dx, dy, dw, dh, false, false, blend ? TgaBlendMode.Blend : TgaBlendMode.Replace, 0f))
			{
				return false;
			}
			return Upload();
		}

		private void Compose(ColourBase block, float x, float y, float w, float h)
		{
			A(0, 0, 1, 1, block, (int)x, (int)y, w < 0 ? 0 : (int)w, h < 0 ? 0 : (int)h, false, false, TgaBlendMode.Replace, 0f);
		}

		// State

		public bool G()
		{
			return gpu != null && !gpu.IsDisposed;
		}

		public bool IsLoaded()
		{
			return G();
		}

		public bool Loaded()
		{
			return G();
		}

		public bool IsReady()
		{
			return G();
		}

		public bool IsCreated()
		{
			return G();
		}

		public int e()
		{
			return rt;
		}

		public int F()
		{
			return rU;
		}

		public int GetWidth()
		{
			return rt;
		}

		public int GetHeight()
		{
			return rU;
		}

		public Texture2D GetTexture()
		{
			return gpu;
		}

		/// <summary>Frees the GPU texture and the pixels.</summary>
		public void E()
		{
			gpu?.Dispose();
			gpu = null;
			b();
		}

		public new void Release()
		{
			E();
		}

		public void Destroy()
		{
			E();
		}

		public void Delete()
		{
			E();
		}

		public void Unload()
		{
			E();
		}

		public void Dispose()
		{
			E();
		}

		/// <summary>Drops the pixels kept in memory; the GPU texture stays.</summary>
		public void g()
		{
			b();
		}

		// Coordinates, colour, placement

		public void A(in TexCoords tc, bool draw)
		{
			coords = tc;
			if (draw)
			{
				H();
			}
		}

		public void SetTexCoords(in TexCoords tc, bool draw)
		{
			A(in tc, draw);
		}

		public void SetTexCoords(in TexCoords tc, in ColourRGBA? tint, bool draw)
		{
			colour = tint ?? new ColourRGBA(1f, 1f, 1f, 1f);
			A(in tc, draw);
		}

		public void SetTexCoords(in TexCoords tc, float r, float g, float b, float a, bool draw)
		{
			colour = new ColourRGBA(r, g, b, a);
			A(in tc, draw);
		}

		public void SetTexCoords(float u1, float v1, float u2, float v2, in ColourRGBA? tint, bool draw)
		{
			SetTexCoords(new TexCoords(u1, v1, u2, v2), in tint, draw);
		}

		public void SetTexCoords(float u1, float v1, float u2, float v2, float r, float g, float b, float a, bool draw)
		{
			SetTexCoords(new TexCoords(u1, v1, u2, v2), r, g, b, a, draw);
		}

		public void PushTexCoords(in TexCoords tc, bool draw)
		{
			savedCoords.Push(coords);
			A(in tc, draw);
		}

		public void PopTexCoords()
		{
			if (savedCoords.Count > 0)
			{
				coords = savedCoords.Pop();
			}
		}

		/// <summary>Sets the coordinates and draws (see Draw).</summary>
		public void B(in TexCoords tc, bool flipU)
		{
			coords = flipU ? new TexCoords(tc.TU2, tc.TV1, tc.TU1, tc.TV2) : tc;
			Draw();
		}

		public void B(float u1, float v1, float u2, float v2, bool flipU)
		{
			B(new TexCoords(u1, v1, u2, v2), flipU);
		}

		public void A(ColourRGBA? tint)
		{
			colour = tint ?? new ColourRGBA(1f, 1f, 1f, 1f);
		}

		public void A(in ColourRGBA tint)
		{
			colour = tint;
		}

		public void A(in ColourRGB tint)
		{
			colour = new ColourRGBA(tint);
		}

		public void A(float r, float g, float b, float a)
		{
			colour = new ColourRGBA(r, g, b, a);
		}

		public void SetColour(float r, float g, float b, float a)
		{
			A(r, g, b, a);
		}

		public void SetColour(in ColourRGBA tint)
		{
			colour = tint;
		}

		public void SetColourRGBA(float r, float g, float b, float a)
		{
			A(r, g, b, a);
		}

		public void SetTint(in ColourRGBA tint)
		{
			colour = tint;
		}

		public void A(float opacity)
		{
			colour.A = opacity;
		}

		/// <summary>Sets the coordinates and the colour; draws at the screen bounds when draw is set.</summary>
		public void A(in TexCoords tc, in ColourRGBA tint, bool draw)
		{
			colour = tint;
			A(in tc, draw);
		}

		public void SetOpacity(float opacity)
		{
			colour.A = opacity;
		}

		public void SetScale(float value)
		{
			scale = value;
		}

		/// <summary>The normal of the world quads, for lit drawing (see RenderState.LitVertex).</summary>
		public void A(in Vector3 normal)
		{
			this.normal = normal;
		}

		/// <summary>The world quad from its top-left to its bottom-right corner.</summary>
		public void A(QuadMode mode, Vector3 topLeft, Vector3 bottomRight)
		{
			areaTopLeft = topLeft;
			areaBottomRight = bottomRight;
			useBounds = false;
		}

		/// <summary>The world quad from (x1, y1) to (x2, y2), y up.</summary>
		public void SetArea(float x1, float y1, float x2, float y2)
		{
			areaTopLeft = new Vector3(x1, y2, 0f);
			areaBottomRight = new Vector3(x2, y1, 0f);
			useBounds = false;
		}

		/// <summary>The world quad at (x, y) with the size, y up.</summary>
		public void B(float x, float y, float w, float h)
		{
			SetArea(x, y, x + w, y + h);
		}

		public void a(float x, float y, float w, float h)
		{
			B(x, y, w, h);
		}

		public void SetBounds(in Dimension area)
		{
			bounds = area;
			useBounds = true;
		}

		public void b(Dimension area)
		{
			bounds = area;
			useBounds = true;
		}

		public void SetPosition(in Dimension area)
		{
			bounds = area;
			useBounds = true;
		}

		public void SetPosition(float x, float y, float w, float h)
		{
			bounds = new Dimension(x, y, w, h);
			useBounds = true;
		}

		public void SetCoords(float x, float y, float w, float h)
		{
			bounds = new Dimension(x, y, w, h);
			useBounds = true;
		}

		// Drawing

		/// <summary>Draws at the screen bounds, or the world quad when an area was set last.</summary>
		public void H()
		{
			Draw();
		}

		public void Draw()
		{
			if (useBounds)
			{
				DrawScreen(in bounds);
				return;
			}
			DrawWorld(areaTopLeft, new Vector3(areaBottomRight.X, areaTopLeft.Y, areaTopLeft.Z), new Vector3(areaTopLeft.X, areaBottomRight.Y, areaBottomRight.Z), areaBottomRight);
		}

		public void h()
		{
			Draw();
		}

		public void Draw(in Dimension area)
		{
			bounds = area;
			useBounds = true;
			DrawScreen(in area);
		}

		/// <summary>Sets the screen bounds and draws there.</summary>
		public void B(in Dimension area)
		{
			Draw(in area);
		}

		/// <summary>Draws at the rectangle: on the screen, or in the world plane z = 0 (y up).</summary>
		public void A(in Dimension area, bool onScreen)
		{
			if (onScreen)
			{
				Draw(in area);
			}
			else
			{
				DrawWorld(new Vector3(area.X, -area.Y, 0f), new Vector3(area.X + area.W, -area.Y, 0f), new Vector3(area.X, -(area.Y + area.H), 0f), new Vector3(area.X + area.W, -(area.Y + area.H), 0f));
			}
		}

		public void a(in Dimension area, bool onScreen)
		{
			A(in area, onScreen);
		}

		/// <summary>Draws at the screen area; its one caller (an emoticon in a chat line or panel) asks for the
		/// screen transform or none, both on the screen.</summary>
		public void DrawAt(Dimension area, bool transformed)
		{
			Draw(in area);
		}

		/// <summary>Draws the quad between the four corners (layout units), mirrored on request.</summary>
		public void A(in FourCornerPoints corners, bool onScreen, bool mirror)
		{
			TexCoords tc = mirror ? new TexCoords(coords.TU2, coords.TV1, coords.TU1, coords.TV2) : coords;
			if (onScreen)
			{
				Quad(RenderState.ToScreen(corners.TopLeft.X, corners.TopLeft.Y), RenderState.ToScreen(corners.TopRight.X, corners.TopRight.Y),
					RenderState.ToScreen(corners.BottomLeft.X, corners.BottomLeft.Y), RenderState.ToScreen(corners.BottomRight.X, corners.BottomRight.Y), tc, true);
			}
			else
			{
				Quad(new Vector3(corners.TopLeft.X, -corners.TopLeft.Y, 0f), new Vector3(corners.TopRight.X, -corners.TopRight.Y, 0f),
					new Vector3(corners.BottomLeft.X, -corners.BottomLeft.Y, 0f), new Vector3(corners.BottomRight.X, -corners.BottomRight.Y, 0f), tc, false);
			}
		}

		/// <summary>
		/// A frame: the area drawn in nine parts with edges of the given size (layout units) taken
		/// from the texture's outer fraction edgeUV; the centre only when fillCentre.
		/// </summary>
		public void A(in Dimension area, float edge, float edgeUV, bool fillCentre, bool unused, bool onScreen)
		{
			DrawFramed(area, edge, edge, edgeUV, edgeUV, fillCentre, !onScreen);
		}

		public void DrawFramed(Dimension area, float edgeW, float edgeH, float edgeU, float edgeV, bool fillCentre, bool inWorld)
		{
			TexCoords whole = coords;
			float[] xs = { area.X, area.X + edgeW, area.X + area.W - edgeW, area.X + area.W };
			float[] ys = { area.Y, area.Y + edgeH, area.Y + area.H - edgeH, area.Y + area.H };
			float du = (whole.TU2 - whole.TU1) * edgeU;
			float dv = (whole.TV2 - whole.TV1) * edgeV;
			float[] us = { whole.TU1, whole.TU1 + du, whole.TU2 - du, whole.TU2 };
			float[] vs = { whole.TV1, whole.TV1 + dv, whole.TV2 - dv, whole.TV2 };
			for (int row = 0; row < 3; row++)
			{
				for (int column = 0; column < 3; column++)
				{
					if (row == 1 && column == 1 && !fillCentre)
					{
						continue;
					}
					Dimension part = new Dimension(xs[column], ys[row], xs[column + 1] - xs[column], ys[row + 1] - ys[row]);
					if (part.W <= 0f || part.H <= 0f)
					{
						continue;
					}
					coords = new TexCoords(us[column], vs[row], us[column + 1], vs[row + 1]);
					A(in part, !inWorld);
				}
			}
			coords = whole;
		}

		/// <summary>Draws the area as a frame described by the parts data.</summary>
		public void DrawParts(in Dimension area, PartsData parts, bool inWorld)
		{
			DrawFramed(area, parts.EdgeWidth, parts.EdgeHeight > 0f ? parts.EdgeHeight : parts.EdgeWidth, parts.TexEdgeU, parts.TexEdgeV > 0f ? parts.TexEdgeV : parts.TexEdgeU, parts.FillCentre, inWorld);
		}

		/// <summary>The rectangle in layout units that the world rectangle (plane z = 0, y up) covers on the screen.</summary>
		public static Dimension a(DisplayProfile display, in Dimension world)
		{
			RenderState state = display?.RenderState;
			if (state == null)
			{
				return world;
			}
			Matrix transform = state.ag() * state.aF() * state.aE();
			Vector3 p1 = Vector3.Transform(new Vector3(world.X, -world.Y, 0f), transform);
			Vector3 p2 = Vector3.Transform(new Vector3(world.X + world.W, -(world.Y + world.H), 0f), transform);
			float x1 = (p1.X + 1f) / 2f * Metrics.LayoutWidth;
			float y1 = (1f - p1.Y) / 2f * Metrics.LayoutHeight;
			float x2 = (p2.X + 1f) / 2f * Metrics.LayoutWidth;
			float y2 = (1f - p2.Y) / 2f * Metrics.LayoutHeight;
			return new Dimension(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
		}

		private void DrawScreen(in Dimension area)
		{
			float w = area.W * scale;
			float h = area.H * scale;
			float x = area.X + (area.W - w) / 2f;
			float y = area.Y + (area.H - h) / 2f;
			Quad(RenderState.ToScreen(x, y), RenderState.ToScreen(x + w, y), RenderState.ToScreen(x, y + h), RenderState.ToScreen(x + w, y + h), coords, true);
		}

		private void DrawWorld(Vector3 topLeft, Vector3 topRight, Vector3 bottomLeft, Vector3 bottomRight)
		{
			Quad(topLeft, topRight, bottomLeft, bottomRight, coords, false);
		}

		private void Quad(Vector3 topLeft, Vector3 topRight, Vector3 bottomLeft, Vector3 bottomRight, TexCoords tc, bool screen)
		{
			RenderState state = State;
			if (state == null || !G() || !state.R())
			{
				return;
			}
			Color c = new Color(colour.R, colour.G, colour.B, colour.A);
			RenderState.LitVertex[] vertices =
			{
				new RenderState.LitVertex(topLeft, normal, c, new Vector2(tc.TU1, tc.TV1)),
				new RenderState.LitVertex(topRight, normal, c, new Vector2(tc.TU2, tc.TV1)),
				new RenderState.LitVertex(bottomLeft, normal, c, new Vector2(tc.TU1, tc.TV2)),
				new RenderState.LitVertex(bottomRight, normal, c, new Vector2(tc.TU2, tc.TV2))
			};
			state.DrawTriangles(vertices, PrimitiveType.TriangleStrip, 2, gpu, screen);
		}
	}
}
