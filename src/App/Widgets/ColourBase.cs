namespace App.Widgets
{
	using System;
	using System.IO;
	using Engine;
	using Utilities;

	/// <summary>
	/// An RGBA pixel image in memory (rows top to bottom): created blank, read from and written
	/// to TGA files, halved, and composed from other images with a blend. rt, rU, ru, rT and rV are
	/// the width, height, bits per pixel, pixels and pixel count.
	/// </summary>
	public class ColourBase
	{
		public struct Pixel
		{
			public byte R;
			public byte G;
			public byte B;
			public byte A;

			public Pixel(byte r, byte g, byte b, byte a)
			{
				R = r;
				G = g;
				B = b;
				A = a;
			}

			public byte Bmo { get { return R; } set { R = value; } }
			public byte BmP { get { return G; } set { G = value; } }
			public byte Bmp { get { return B; } set { B = value; } }
			public byte BmQ { get { return A; } set { A = value; } }
		}

		/// <summary>
		/// How a copied pixel meets the one under it: BmF and Replace copy, Blend and Bmf lay the
		/// source over by its alpha, BmI multiplies, Bmh adds, Bmj tints the destination with the
		/// source colour where the source is opaque, BmH keeps the lighter, BmG the darker, BmL
		/// masks the destination alpha with the source alpha.
		/// </summary>
		public enum TgaBlendMode
		{
			BmF,
			Bmf,
			BmI,
			Bmh,
			Bmj,
			BmH,
			BmG,
			BmL,
			Blend,
			Replace
		}

		public int rt;
		public int rU;
		public int ru = 32;
		public int rV;
		public Pixel[] rT;

		public int Width { get { return rt; } }
		public int Height { get { return rU; } }
		public int Depth { get { return ru; } }
		public Pixel[] Pixels { get { return rT; } }

		/// <summary>True while the image holds pixels.</summary>
		public bool a()
		{
			return rT != null && rV > 0;
		}

		/// <summary>A width x height image of the given bit depth filled with the colour.</summary>
		public bool Create(int width, int height, int depth, ColourRGBA fill)
		{
			if (width <= 0 || height <= 0)
			{
				return false;
			}
			rt = width;
			rU = height;
			ru = depth;
			rV = width * height;
			rT = new Pixel[rV];
			Pixel p = ToPixel(fill);
			for (int i = 0; i < rV; i++)
			{
				rT[i] = p;
			}
			return true;
		}

		public bool Create(int width, int height, int depth)
		{
			return Create(width, height, depth, new ColourRGBA(0f, 0f, 0f, 0f));
		}

		public bool A(int width, int height, int depth, ColourRGBA fill)
		{
			return Create(width, height, depth, fill);
		}

		/// <summary>Sets every pixel to transparent black.</summary>
		public void Clear()
		{
			if (rT != null)
			{
				Array.Clear(rT, 0, rT.Length);
			}
		}

		/// <summary>Frees the pixels.</summary>
		public void b()
		{
			rT = null;
			rt = rU = rV = 0;
		}

		public void Release()
		{
			b();
		}

		private static Pixel ToPixel(in ColourRGBA c)
		{
			return new Pixel(ToByte(c.R), ToByte(c.G), ToByte(c.B), ToByte(c.A));
		}

		private static byte ToByte(float v)
		{
			return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
		}

		// Copies

		/// <summary>This image becomes a copy of the source.</summary>
		public bool A(ColourBase source, bool copyPixels)
		{
			if (source == null || !source.a())
			{
				return false;
			}
			rt = source.rt;
			rU = source.rU;
			ru = source.ru;
			rV = source.rV;
			rT = copyPixels ? (Pixel[])source.rT.Clone() : new Pixel[rV];
			return true;
		}

		public bool A(ColourBase source)
		{
			return A(source, true);
		}

		/// <summary>This image becomes the source at half its width and height (2x2 averages).</summary>
		public bool a(ColourBase source, bool average)
		{
			if (source == null || !source.a() || source.rt < 2 || source.rU < 2)
			{
				return false;
			}
			int w = source.rt / 2;
			int h = source.rU / 2;
			Pixel[] half = new Pixel[w * h];
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Pixel p00 = source.rT[(y * 2) * source.rt + x * 2];
					if (!average)
					{
						half[y * w + x] = p00;
						continue;
					}
					Pixel p10 = source.rT[(y * 2) * source.rt + x * 2 + 1];
					Pixel p01 = source.rT[(y * 2 + 1) * source.rt + x * 2];
					Pixel p11 = source.rT[(y * 2 + 1) * source.rt + x * 2 + 1];
					half[y * w + x] = new Pixel((byte)((p00.R + p10.R + p01.R + p11.R) / 4), (byte)((p00.G + p10.G + p01.G + p11.G) / 4),
						(byte)((p00.B + p10.B + p01.B + p11.B) / 4), (byte)((p00.A + p10.A + p01.A + p11.A) / 4));
				}
			}
			rt = w;
			rU = h;
			ru = source.ru;
			rV = w * h;
			rT = half;
			return true;
		}

		/// <summary>Puts this image's pixels into the texture (which takes this size).</summary>
		public bool B(Texture texture)
		{
			return texture != null && a() && texture.SetPixels(this);
		}

		/// <summary>
		/// Copies the source rectangle (srcW/srcH below 1 mean the whole width/height) into the
		/// destination rectangle of this image, scaled to fit, mirrored on request, with the
		/// blend. threshold: source pixels with alpha at or below it (0 to 1) are skipped.
		/// </summary>
		public bool A(int srcX, int srcY, int srcW, int srcH, ColourBase source, int dstX, int dstY, int dstW, int dstH, bool flipX, bool flipY, TgaBlendMode blend, float threshold)
		{
			return Compose(srcX, srcY, srcW, srcH, source, dstX, dstY, dstW, dstH, flipX, flipY, blend, 1f, threshold);
		}

		public bool CopyFrom(int srcX, int srcY, int srcW, int srcH, ColourBase source, int dstX, int dstY, int dstW, int dstH, bool flipX, bool flipY, TgaBlendMode blend, float threshold)
		{
			return A(srcX, srcY, srcW, srcH, source, dstX, dstY, dstW, dstH, flipX, flipY, blend, threshold);
		}

		/// <summary>As the 13-argument copy, with an opacity for the source; swap exchanges x and y.</summary>
		public bool A(int srcX, int srcY, int srcW, int srcH, ColourBase source, int dstX, int dstY, int dstW, int dstH, bool flipX, bool flipY, TgaBlendMode blend, bool swap, float opacity, bool unused)
		{
			if (swap)
			{
				return Compose(srcY, srcX, srcH, srcW, source, dstX, dstY, dstW, dstH, flipY, flipX, blend, opacity, 0f);
			}
			return Compose(srcX, srcY, srcW, srcH, source, dstX, dstY, dstW, dstH, flipX, flipY, blend, opacity, 0f);
		}

		private bool Compose(int srcX, int srcY, int srcW, int srcH, ColourBase source, int dstX, int dstY, int dstW, int dstH, bool flipX, bool flipY, TgaBlendMode blend, float opacity, float threshold)
		{
			if (source == null || !source.a() || !a())
			{
				return false;
			}
			if (srcW < 1)
			{
				srcW = source.rt - srcX;
			}
			if (srcH < 1)
			{
				srcH = source.rU - srcY;
			}
			if (dstW < 1)
			{
				dstW = rt - dstX;
			}
			if (dstH < 1)
			{
				dstH = rU - dstY;
			}
			if (srcW < 1 || srcH < 1 || dstW < 1 || dstH < 1)
			{
				return false;
			}
			int skipAlpha = (int)(threshold * 255f);
			for (int y = 0; y < dstH; y++)
			{
				int ty = dstY + y;
				if (ty < 0 || ty >= rU)
				{
					continue;
				}
				int sy = srcY + (flipY ? dstH - 1 - y : y) * srcH / dstH;
				if (sy < 0 || sy >= source.rU)
				{
					continue;
				}
				for (int x = 0; x < dstW; x++)
				{
					int tx = dstX + x;
					if (tx < 0 || tx >= rt)
					{
						continue;
					}
					int sx = srcX + (flipX ? dstW - 1 - x : x) * srcW / dstW;
					if (sx < 0 || sx >= source.rt)
					{
						continue;
					}
					Pixel s = source.rT[sy * source.rt + sx];
					if (threshold > 0f && s.A <= skipAlpha)
					{
						continue;
					}
					if (opacity < 1f)
					{
						s.A = (byte)(s.A * Math.Max(0f, opacity));
					}
					ref Pixel d = ref rT[ty * rt + tx];
					d = Mix(s, d, blend);
				}
			}
			return true;
		}

		private static Pixel Mix(Pixel s, Pixel d, TgaBlendMode blend)
		{
			switch (blend)
			{
				case TgaBlendMode.BmF:
				case TgaBlendMode.Replace:
					return s;
				case TgaBlendMode.BmI:
					return Over(new Pixel((byte)(s.R * d.R / 255), (byte)(s.G * d.G / 255), (byte)(s.B * d.B / 255), s.A), d);
				case TgaBlendMode.Bmh:
					return Over(new Pixel((byte)Math.Min(255, s.R + d.R), (byte)Math.Min(255, s.G + d.G), (byte)Math.Min(255, s.B + d.B), s.A), d);
				case TgaBlendMode.Bmj:
					return s.A == 0 ? d : Over(new Pixel(s.R, s.G, s.B, (byte)(s.A * d.A / 255)), d);
				case TgaBlendMode.BmH:
					return Over(new Pixel(Math.Max(s.R, d.R), Math.Max(s.G, d.G), Math.Max(s.B, d.B), s.A), d);
				case TgaBlendMode.BmG:
					return Over(new Pixel(Math.Min(s.R, d.R), Math.Min(s.G, d.G), Math.Min(s.B, d.B), s.A), d);
				case TgaBlendMode.BmL:
					return new Pixel(d.R, d.G, d.B, (byte)(d.A * s.A / 255));
				default:
					return Over(s, d);
			}
		}

		/// <summary>Source over destination by the source alpha.</summary>
		private static Pixel Over(Pixel s, Pixel d)
		{
			int sa = s.A;
			int ia = 255 - sa;
			int outA = sa + d.A * ia / 255;
			return new Pixel((byte)((s.R * sa + d.R * ia) / 255), (byte)((s.G * sa + d.G * ia) / 255), (byte)((s.B * sa + d.B * ia) / 255), (byte)outA);
		}

		/// <summary>
		/// Spreads the image's opaque shapes outward by the factor of the border width (1 leaves
		/// it unchanged): each pixel takes the most opaque pixel within that many pixels.
		/// </summary>
		public void ApplyScaling(float factor)
		{
			int radius = (int)Math.Round(factor) - 1;
			if (!a() || radius <= 0)
			{
				return;
			}
			Pixel[] result = new Pixel[rV];
			for (int y = 0; y < rU; y++)
			{
				for (int x = 0; x < rt; x++)
				{
					Pixel best = rT[y * rt + x];
					for (int dy = -radius; dy <= radius; dy++)
					{
						for (int dx = -radius; dx <= radius; dx++)
						{
							int nx = x + dx;
							int ny = y + dy;
							if (nx >= 0 && ny >= 0 && nx < rt && ny < rU && rT[ny * rt + nx].A > best.A)
							{
								best = rT[ny * rt + nx];
							}
						}
					}
					result[y * rt + x] = best;
				}
			}
			rT = result;
		}

		public void ApplyScaling()
		{
			ApplyScaling(1f);
		}

		// Files

		/// <summary>Reads an image file; TGA is read here, other formats are not images of this kind.</summary>
		public bool Load(string path, bool flipRows)
		{
			if (Texture.DetectFormat(path, Texture.TextureFormat.Unknown) == Texture.TextureFormat.Tga)
			{
				return LoadTga(path, flipRows);
			}
			Log2.LogStep("Only TGA images can be read into memory: " + path);
			return false;
		}

		public bool A(string path, bool flipRows)
		{
			return Load(path, flipRows);
		}

		/// <summary>
		/// Reads a TGA file (true colour or grey, 8/24/32 bits, raw or run-length encoded). With
		/// flipRows the rows are stored top to bottom whatever the file's origin, else in the file's order.
		/// </summary>
		public bool LoadTga(string path, bool flipRows)
		{
			try
			{
				return ReadTga(File.ReadAllBytes(path), flipRows);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Log2.LogStep("Could not read " + path + ": " + e.Message);
				return false;
			}
		}

		public bool ReadTga(byte[] data, bool flipRows = true)
		{
			if (data == null || data.Length < 18)
			{
				return false;
			}
			int idLength = data[0];
			int colourMapType = data[1];
			int imageType = data[2];
			int width = data[12] | (data[13] << 8);
			int height = data[14] | (data[15] << 8);
			int bits = data[16];
			bool topDown = (data[17] & 0x20) != 0;
			bool rle = imageType == 10 || imageType == 11;
			bool grey = imageType == 3 || imageType == 11;
			if (colourMapType != 0 || !(imageType == 2 || imageType == 3 || imageType == 10 || imageType == 11) || width <= 0 || height <= 0)
			{
				return false;
			}
			int bytesPerPixel = bits / 8;
			if (!(bytesPerPixel == 1 && grey) && bytesPerPixel != 3 && bytesPerPixel != 4)
			{
				return false;
			}
			int offset = 18 + idLength;
			Pixel[] pixels = new Pixel[width * height];
			int count = 0;
			while (count < pixels.Length)
			{
				int run = 1;
				bool repeat = false;
				if (rle)
				{
					if (offset >= data.Length)
					{
						return false;
					}
					byte header = data[offset++];
					run = (header & 0x7F) + 1;
					repeat = (header & 0x80) != 0;
				}
				for (int i = 0; i < run && count < pixels.Length; i++)
				{
					int at = repeat ? offset : offset + i * bytesPerPixel;
					if (at + bytesPerPixel > data.Length)
					{
						return false;
					}
					pixels[count++] = grey
						? new Pixel(data[at], data[at], data[at], 255)
						: new Pixel(data[at + 2], data[at + 1], data[at], bytesPerPixel == 4 ? data[at + 3] : (byte)255);
				}
				offset += repeat ? bytesPerPixel : run * bytesPerPixel;
			}
			rt = width;
			rU = height;
			ru = bits;
			rV = width * height;
			rT = new Pixel[rV];
			for (int y = 0; y < height; y++)
			{
				int from = (topDown || !flipRows ? y : height - 1 - y) * width;
				Array.Copy(pixels, from, rT, y * width, width);
			}
			return true;
		}

		/// <summary>Writes the image as an uncompressed 32-bit TGA file.</summary>
		public bool A(string path)
		{
			if (!a())
			{
				return false;
			}
			byte[] data = new byte[18 + rV * 4];
			data[2] = 2;
			data[12] = (byte)rt;
			data[13] = (byte)(rt >> 8);
			data[14] = (byte)rU;
			data[15] = (byte)(rU >> 8);
			data[16] = 32;
			data[17] = 0x28;
			for (int i = 0; i < rV; i++)
			{
				data[18 + i * 4] = rT[i].B;
				data[18 + i * 4 + 1] = rT[i].G;
				data[18 + i * 4 + 2] = rT[i].R;
				data[18 + i * 4 + 3] = rT[i].A;
			}
			try
			{
				File.WriteAllBytes(path, data);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Log2.LogStep("Could not write " + path + ": " + e.Message);
				return false;
			}
		}
	}
}

/// <summary>Pixel.A(r, g, b), which cannot sit beside the field A; global like ColourRGBAExtensions.</summary>
public static class ColourBasePixelExtensions
{
	public static void A(this ref App.Widgets.ColourBase.Pixel pixel, byte r, byte g, byte b)
	{
		pixel.R = r;
		pixel.G = g;
		pixel.B = b;
	}
}
