using System;
using System.Globalization;
using System.IO;
using App.Widgets;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Utilities;
using Xunit;
using Texture = App.Widgets.Texture;

// The graphics tests open a window; MonoGame allows one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hearts.Tests
{
    public class EngineTests
    {
        private static void Near(float expected, float actual)
        {
            Assert.Equal(expected, actual, 3);
        }

        // Colours

        [Fact]
        public void ColourRgbaArithmeticAndAlphaHelpers()
        {
            ColourRGBA c = new ColourRGBA(0.5f, 0.25f, 1f, 0.8f);
            ColourRGBA product = c * new ColourRGBA(0.5f, 1f, 0.5f, 0.5f);
            Assert.Equal(new ColourRGBA(0.25f, 0.25f, 0.5f, 0.4f), product);
            Near(0.4f, c.MultiplyAlpha(0.5f).A);
            Near(0.4f, c.C(0.5f).A);
            Near(0.3f, c.c(0.3f).A);
            Near(0.25f, c.Darken(0.5f).R);
            Near(0.75f, c.Lighten(0.5f).R);
            Assert.Equal(c.B, c.B);
            Assert.Equal(c.A, c.dmn);
            Assert.True(c != c.c(0.1f));
        }

        [Fact]
        public void ColourRgbaChannelsClampAndWhiteReset()
        {
            ColourRGBA c = new ColourRGBA(2f, -1f, 0.5f, 3f);
            Assert.Equal(2f, c.A(0));
            c.A(2, 0.75f);
            Assert.Equal(0.75f, c.B);
            c.B();
            Assert.Equal(new ColourRGBA(1f, 0f, 0.75f, 1f), c);
            c.a();
            Assert.Equal(new ColourRGBA(1f, 1f, 1f, 1f), c);
            Assert.Equal(new ColourRGBA(1f, 1f, 1f, 0.5f), ColourRGBA.a(0.5f));
        }

        [Fact]
        public void ColourRgbConvertsToRgbaAndParsesHex()
        {
            ColourRGB rgb = new ColourRGB("#ff8000");
            Near(1f, rgb.R);
            Near(128f / 255f, rgb.G);
            Near(0f, rgb.B);
            ColourRGBA rgba = rgb;
            Assert.Equal(1f, rgba.A);
            Assert.Equal(rgb.R, rgba.R);
            Assert.Equal(new ColourRGB(1f, 1f, 1f), new ColourRGB((byte)255, (byte)255, (byte)255));
            Near(0.5f, new ColourRGB(1f, 1f, 1f).B(0.5f).G);
            Near(rgb.GetBrightness(), rgb.Desaturate(1f).R);
        }

        [Fact]
        public void ColourConvertersRoundTripXnaColor()
        {
            Color c = ColourRgbaConverter.A(new ColourRGBA(1f, 0.5f, 0f, 0.25f));
            Assert.Equal(new Color(1f, 0.5f, 0f, 0.25f), c);
            ColourRGB back = ColourConverter.ToColourRGB(c);
            Near(1f, back.R);
            Near(c.G / 255f, back.G);
            Assert.Equal(Color.White, ColourConverter2.ToColor(Colour.White));
            Near(0.5f, ColourRgbaConverter.a(new ColourRGBA(0.5f, 0.5f, 0.5f, 0f)).R);
        }

        // Texture coordinates and margins

        [Fact]
        public void TexCoordsFullCopyAndClear()
        {
            TexCoords full = new TexCoords(true);
            Assert.Equal(new TexCoords(0f, 0f, 1f, 1f), full);
            TexCoords copy = default;
            copy.CopyFrom(new TexCoords(0.25f, 0.5f, 0.75f, 1f));
            Assert.Equal(0.75f, copy.TU2);
            copy.Clear();
            Assert.Equal(default(TexCoords), copy);
        }

        [Fact]
        public void MarginTotalsAndDimensionInsets()
        {
            Margin m = new Margin(3f, 5f);
            Assert.Equal(6f, m.Horizontal);
            Assert.Equal(10f, m.Vertical);
            Assert.Equal(m.Horizontal, m.CRy);
            Assert.Equal(m.Vertical, m.CRZ);
            Margin sides = new Margin(1f, 2f, 3f, 4f);
            Dimension inner = DimensionExtensions.DeflateByMargin(new Dimension(10f, 20f, 100f, 50f), in sides);
            Assert.Equal(new Dimension(11f, 22f, 96f, 44f), inner);
            Dimension outer = DimensionExtensions.InflateByMargin(inner, in sides);
            Assert.Equal(new Dimension(10f, 20f, 100f, 50f), outer);
        }

        [Fact]
        public void BoolOneByteConvertsBothWays()
        {
            BoolOneByte b = true;
            Assert.True(b);
            b = false;
            Assert.False(b);
            Assert.Equal(0, b.Value);
        }

        // Ranges, clamps and interpolation

        [Fact]
        public void MathUtilClampBetweenRoundAndLerp()
        {
            sbyte s = 9;
            MathUtil.Clamp(ref s, (sbyte)0, (sbyte)3);
            Assert.Equal(3, s);
            int i = -4;
            MathUtil.Clamp(ref i, 0, 10);
            Assert.Equal(0, i);
            Assert.Equal(127, MathUtil.a(300, -127, 127));
            Assert.True(MathUtil.Between(0, 0, 3));
            Assert.False(MathUtil.Between(3, 0, 3));
            Assert.Equal(3, MathUtil.Round(2.5f));
            Assert.Equal(-3, MathUtil.a(-2.5));
            Near(7.5f, MathUtil.Lerp(5f, 10f, 0.5f));
            Assert.Equal(new Dimension(5f, 5f, 15f, 15f), MathUtil.Lerp(new Dimension(0f, 0f, 10f, 10f), new Dimension(10f, 10f, 20f, 20f), 0.5f));
            Near(0.5f, MathUtil.A(new ColourRGBA(0f, 0f, 0f, 0f), new ColourRGBA(1f, 1f, 1f, 1f), 0.5f).G);
            Near(5f, MathUtil.A(3f, 4f));
            float x = 1f, y = 2f;
            MathUtil.A(ref x, ref y);
            Assert.Equal((2f, 1f), (x, y));
            Assert.Equal("1.5", MathUtil.Format(1.5f));
            Assert.True(MathUtil.A(5f, 5f, new Dimension(0f, 0f, 10f, 10f)));
        }

        [Fact]
        public void MathUtilRangesPickWithinBounds()
        {
            MathUtil.Range3 range = new MathUtil.Range3 { X = new MathUtil.Range(1f, 2f), Y = new MathUtil.Range(0f, 0f), Z = new MathUtil.Range(-3f, -2f) };
            Assert.True(MathUtil.A(range));
            Assert.False(MathUtil.A(new MathUtil.VectorRange()));
            for (int n = 0; n < 50; n++)
            {
                Vector3 v = MathUtil.a(range);
                Assert.InRange(v.X, 1f, 2f);
                Assert.Equal(0f, v.Y);
                Assert.InRange(v.Z, -3f, -2f);
            }
        }

        [Fact]
        public void TimeUtilRandomPicksStayInRange()
        {
            for (int n = 0; n < 100; n++)
            {
                Assert.InRange(TimeUtil.A(4, 7, false), 4, 6);
                Assert.InRange(TimeUtil.RandomIndex(5, false), 0, 4);
                Assert.InRange(TimeUtil.A(2.4f, 4f, false), 2.4f, 4f);
                Assert.Contains(TimeUtil.RandomDirection(), new sbyte[] { -1, 1 });
            }
            float clamped = 5f;
            TimeUtil.a(ref clamped, 0f, 1f);
            Assert.Equal(1f, clamped);
            Assert.True(TimeUtil.A(3.0f, 3f));
            Assert.False(TimeUtil.A(2.2f, 3f));
        }

        [Fact]
        public void TimeUtilPhasesWrapAndFinish()
        {
            float phase = 0f;
            Near(1f, TimeUtil.Pulse(ref phase, 0.5f));
            float accumulator = 0f;
            Near(0.5f, TimeUtil.AdvanceCycle(ref accumulator, 500f, out bool wrapped));
            Assert.False(wrapped);
            Near(0.25f, TimeUtil.AdvanceCycle(ref accumulator, 750f, out wrapped));
            Assert.True(wrapped);
            float progress = 0.9f;
            Near(1f, TimeUtil.B(ref progress, 0.5f, out bool done));
            Assert.True(done);
        }

        // Dates and text formatting

        [Fact]
        public void DateAndTimeFormatting()
        {
            DateTime when = new DateTime(2024, 2, 29, 13, 5, 9, DateTimeKind.Utc);
            long seconds = DateUtil.ToSeconds(when);
            Assert.Equal(1709211909L, seconds);
            Assert.Equal(when, TimeUtil.FromSecondsUtc(seconds));
            Assert.Equal("2024-02-29 13:05:09", TimeUtil.FormatDateTime(in when));
            CultureInfo saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("02/29/2024 13:05", DateUtil.FormatDateTime(in when));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
            Assert.Equal("2.20", TimeUtil.FormatVersion(2.2f));
            Assert.Equal("2.845", TimeUtil.FormatVersion(2.845f));
            Assert.Equal("512 B", TimeUtil.FormatSize(512, 1));
            Assert.Equal("1.5 KB", TimeUtil.FormatSize(1536, 1));
            Assert.Equal("2.0 MB", TimeUtil.FormatSize(2L * 1024 * 1024, 1));
        }

        [Fact]
        public void ReadLineSplitsNewsAndEmailCheck()
        {
            TimeUtil.ChatTextReaderState reader = default;
            reader.Text = "one\r\ntwo\nthree";
            Assert.Equal("one", TimeUtil.ReadLine(ref reader));
            Assert.Equal("two", TimeUtil.ReadLine(ref reader));
            Assert.Equal("three", TimeUtil.ReadLine(ref reader));
            Assert.Null(TimeUtil.ReadLine(ref reader));
            Assert.True(TimeUtil.IsValidEmail("a.b@example.org", -1));
            Assert.False(TimeUtil.IsValidEmail("a.b@example", -1));
            Assert.False(TimeUtil.IsValidEmail("a@example.org", 5));
        }

        // Images

        private static string TempFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), "hearts-engine-" + Guid.NewGuid().ToString("N") + name);
        }

        [Fact]
        public void TgaWrittenAndReadBackKeepsSizeAndPixels()
        {
            ColourBase image = new ColourBase();
            Assert.True(image.Create(3, 2, 32, new ColourRGBA(0f, 0f, 1f, 1f)));
            image.Pixels[0] = new ColourBase.Pixel(255, 0, 0, 128);
            image.Pixels[5] = new ColourBase.Pixel(0, 255, 0, 255);
            string path = TempFile(".tga");
            try
            {
                Assert.True(image.A(path));
                ColourBase read = new ColourBase();
                Assert.True(read.LoadTga(path, false));
                Assert.Equal((3, 2, 32), (read.Width, read.Height, read.Depth));
                Assert.Equal(image.Pixels, read.Pixels);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TgaRunLengthBottomUpFileIsReadTopDown()
        {
            // 2x2, 24-bit RLE, origin bottom left: bottom row one run of red, top row raw blue, white.
            byte[] tga =
            {
                0, 0, 10, 0, 0, 0, 0, 0, 0, 0, 0, 0, 2, 0, 2, 0, 24, 0,
                0x81, 0, 0, 255,
                0x01, 255, 0, 0, 255, 255, 255
            };
            ColourBase image = new ColourBase();
            Assert.True(image.ReadTga(tga));
            Assert.Equal(new ColourBase.Pixel(0, 0, 255, 255), image.Pixels[0]);
            Assert.Equal(new ColourBase.Pixel(255, 255, 255, 255), image.Pixels[1]);
            Assert.Equal(new ColourBase.Pixel(255, 0, 0, 255), image.Pixels[2]);
            Assert.Equal(new ColourBase.Pixel(255, 0, 0, 255), image.Pixels[3]);
            Assert.False(new ColourBase().ReadTga(new byte[10]));
            Assert.True(image.ReadTga(tga, false));
            Assert.Equal(new ColourBase.Pixel(255, 0, 0, 255), image.Pixels[0]);
        }

        [Fact]
        public void ImagesComposeWithBlendAndHalve()
        {
            ColourBase canvas = new ColourBase();
            canvas.Create(4, 4, 32, new ColourRGBA(0f, 0f, 0f, 1f));
            ColourBase stamp = new ColourBase();
            stamp.Create(1, 1, 32, new ColourRGBA(1f, 1f, 1f, 0.5f));
            Assert.True(canvas.A(0, 0, 0, 0, stamp, 2, 2, 2, 2, false, false, ColourBase.TgaBlendMode.Blend, 0f));
            Assert.Equal(new ColourBase.Pixel(0, 0, 0, 255), canvas.Pixels[0]);
            Assert.Equal(new ColourBase.Pixel(128, 128, 128, 255), canvas.Pixels[15]);
            ColourBase half = new ColourBase();
            Assert.True(half.a(canvas, true));
            Assert.Equal((2, 2), (half.Width, half.Height));
            Assert.Equal(128, half.Pixels[3].R);
            Assert.Equal(0, half.Pixels[0].R);
        }

        [Fact]
        public void TextureFormatsFromFileNames()
        {
            Assert.Equal(Texture.TextureFormat.Tga, Texture.DetectFormat("Cards/ba.TGA", Texture.TextureFormat.Unknown));
            Assert.Equal(Texture.TextureFormat.Jpg, Texture.DetectFormat("a.jpeg", Texture.TextureFormat.Unknown));
            Assert.Equal(Texture.TextureFormat.BMx, Texture.A("noextension", Texture.TextureFormat.BMx));
            Assert.True(Texture.HasAlphaChannel("x.png", false));
            Assert.False(Texture.HasAlphaChannel("x.bmp", true));
        }
    }

    public sealed class GfxFixture : IDisposable
    {
        public readonly WindowProfileFixture.TestProfile Profile = new WindowProfileFixture.TestProfile("HeartsEngineTests");

        public GfxFixture()
        {
            Profile.RunOneFrame();
        }

        public void Dispose()
        {
            Profile.Dispose();
        }
    }

    public class EngineGraphicsTests : IClassFixture<GfxFixture>
    {
        private readonly WindowProfileFixture.TestProfile profile;

        public EngineGraphicsTests(GfxFixture fixture)
        {
            profile = fixture.Profile;
        }

        private static Color[] Render(WindowProfileFixture.TestProfile profile, Action draw)
        {
            GraphicsDevice device = profile.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, 64, 48))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                draw();
                profile.RenderState.Flush();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[64 * 48];
                target.GetData(pixels);
                return pixels;
            }
        }

        [Fact]
        public void TexturesLoadPngAndTgaAndTextIsMeasuredAndDrawn()
        {
            string png = Path.Combine(Path.GetTempPath(), "hearts-engine-" + Guid.NewGuid().ToString("N") + ".png");
            string tga = Path.ChangeExtension(png, ".tga");
            try
            {
                GraphicsDevice device = profile.GraphicsDevice;
                using (Texture2D source = new Texture2D(device, 3, 2))
                using (FileStream stream = File.Create(png))
                {
                    source.SetData(new[] { Color.Red, Color.Red, Color.Red, Color.Red, Color.Red, Color.Lime });
                    source.SaveAsPng(stream, 3, 2);
                }
                Texture fromPng = new Texture(profile);
                Assert.True(fromPng.A(png, true, Texture.RenderPass.Default));
                Assert.Equal((3, 2), (fromPng.GetWidth(), fromPng.GetHeight()));
                Assert.Equal(new ColourBase.Pixel(0, 255, 0, 255), fromPng.Pixels[5]);

                ColourBase image = new ColourBase();
                image.Create(4, 4, 32, new ColourRGBA(0f, 0f, 1f, 1f));
                Assert.True(image.A(tga));
                Texture fromTga = new Texture(profile, "Tga", true);
                Assert.False(fromTga.IsLoaded());
                Assert.True(fromTga.A(tga));
                Assert.Equal(4, fromTga.e());
                Assert.False(new Texture(profile).Load(tga + ".missing", true, Texture.RenderPass.Default));

                Color[] drawn = Render(profile, () => fromPng.Draw(new Dimension(0f, 0f, 640f, 480f)));
                Assert.Equal(Color.Red, drawn[0]);
                Assert.Equal(Color.Lime, drawn[63 * 1 + 47 * 64]);

                TextRenderer text = new TextRenderer(profile, new TextRenderer.FontSettings("DejaVuSans") { FontSize = 24 });
                Assert.True(text.LoadFont());
                Vector2 size = text.MeasureString("Hearts").Value;
                Assert.True(size.X > size.Y && size.Y > 10f);
                Color[] written = Render(profile, () =>
                {
                    text.SetColour((ColourRGBA?)new ColourRGBA(1f, 1f, 1f, 1f));
                    text.BeginDrawing(0);
                    text.DrawTextAt(new Vector2(4f, 4f), new LocalizedText("Hearts"));
                    text.EndDrawing();
                });
                Assert.Contains(written, c => c.R > 128);
            }
            finally
            {
                File.Delete(png);
                File.Delete(tga);
            }
        }

        [Fact]
        public void ProgramFontWithoutANameIsTheDefaultTrueTypeFont()
        {
            Assert.True(profile.MainFont.EnsureFontLoaded());
            Assert.True(profile.MainFont.HasFont());
            Assert.Equal(DynamicFontFactory.DefaultSize, profile.MainFont.GetTextHeight(false, true));
        }

        /// <summary>
        /// A released renderer leaves the host's update handlers, which would otherwise keep it
        /// alive as long as the host. (Forcing a collection here would finalize windows that
        /// other tests left while this window draws.)
        /// </summary>
        [Fact]
        public void AReleasedRendererIsNotKeptAliveByItsHost()
        {
            TextRenderer text = new TextRenderer(profile, new TextRenderer.FontSettings("DejaVuSans") { FontSize = 24 });
            Assert.True(text.LoadFont());
            text.ReleaseFont();
            Delegate handlers = (Delegate)typeof(RenderHost).GetField("updateHandlers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(profile);
            Assert.DoesNotContain(handlers?.GetInvocationList() ?? new Delegate[0], handler => handler.Target == text);
        }

        [Fact]
        public void TextInTheWorldIsPlacedByTheWorldTransform()
        {
            TextRenderer text = new TextRenderer(profile, new TextRenderer.FontSettings("DejaVuSans") { FontSize = 24 });
            Assert.True(text.LoadFont());
            text.SetColour((ColourRGBA?)new ColourRGBA(1f, 1f, 1f, 1f));
            text.SetScale(0.01f, 0.01f);
            profile.RenderState.ResetWorldMatrix();
            Color[] drawn = Render(profile, () =>
            {
                text.BeginDrawingPure();
                text.DrawTextAt(Vector2.Zero, new LocalizedText("Hearts"));
                text.EndDrawing();
            });
            Assert.True(Array.Exists(drawn[(64 * 16)..(64 * 32)], c => c.R > 128));
            Assert.False(Array.Exists(drawn[..(64 * 12)], c => c.R > 128));
        }

        [Fact]
        public void BubbleTextBreaksAtNewlinesAndLongWordsStayWithinTheWidth()
        {
            TextRenderer text = new TextRenderer(profile, new TextRenderer.FontSettings("DejaVuSans") { FontSize = 24 });
            Assert.True(text.LoadFont());
            Assert.Equal(new[] { "Hi", "all" }, Array.ConvertAll(TextWrapper.WrapText("Hi\nall", 200f, 1f, text), line => line.Value));
            float widest = 200f + text.MeasureCharAdvance('m', false, true);
            Assert.All(TextWrapper.WrapText("Hi " + new string('m', 40), 200f, 1f, text), line => Assert.True(line.MeasuredWidth < widest));
        }

        [Fact]
        public void LightingShadesWorldTrianglesByTheirNormals()
        {
            BlendModes state = profile.RenderState;
            Mesh mesh = new Mesh(profile, Mesh.MeshKind.Triangles, 2, null);
            mesh.SetRect(0, 1, new Vector3(-1f, -1f, 0f), new Vector3(1f, 1f, 0f));
            ColourRGB white = Colour.White;
            state.A(0.2f);
            state.X();
            state.B(in white);
            state.a(0f, 0f, 10f);
            Assert.Equal(255, Render(profile, mesh.D)[0].R);

            Vector3 away = -Mesh.FacingNormal;
            mesh.B(0, away, away, away);
            mesh.B(1, away, away, away);
            Assert.InRange(Render(profile, mesh.D)[0].R, 40, 60);

            Assert.True(state.W());
            Assert.Equal(255, Render(profile, mesh.D)[0].R);
            state.V();
        }

        [Fact]
        public void PointLightFallsOffWithAngleAndEndsAtItsRange()
        {
            BlendModes state = profile.RenderState;
            Mesh mesh = new Mesh(profile, Mesh.MeshKind.Triangles, 2, null);
            mesh.SetRect(0, 1, new Vector3(-1f, -1f, 0f), new Vector3(1f, 1f, 0f));
            state.A(0f);
            state.x();
            state.A(0, Colour.White, Colour.Black, new Vector3(0f, 0f, 0.5f), 10f, 1f, 1f, 0f, 0f);
            Assert.InRange(Render(profile, mesh.D)[0].R, 75, 95);
            state.A(0, Colour.White, Colour.Black, new Vector3(0f, 0f, 0.5f), 1f, 1f, 1f, 0f, 0f);
            Assert.Equal(0, Render(profile, mesh.D)[0].R);
            state.V();
        }

        [Fact]
        public void AreaDrawingEndsOnTheWholeWindowAndRestartDropsTheBlend()
        {
            BlendModes state = profile.RenderState;
            state.B(new Dimension(0f, 0f, 320f, 240f));
            Assert.False(state.IsFullSize());
            state.aS();
            Assert.True(state.IsFullSize());
            state.SetBlendState(BlendState.Additive);
            state.Restart(true, false);
            Assert.Same(BlendState.Additive, state.CurrentBlend);
            state.Restart(false, false);
            state.Flush();
            Assert.Same(BlendState.NonPremultiplied, state.CurrentBlend);
        }
    }
}
