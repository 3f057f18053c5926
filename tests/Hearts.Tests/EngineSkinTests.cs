using System;
using System.IO;
using App.Widgets;
using Engine;
using Game;
using Xunit;

namespace Hearts.Tests
{
    public class EngineSkinTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowManager manager;

        public EngineSkinTests(WindowProfileFixture fixture)
        {
            this.manager = new WindowManager(fixture.Profile);
        }

        private static string NewSkinFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hearts-skin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "Buttons.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            return folder;
        }

        [Fact]
        public void SkinLoaderRegistersPiecesStylesAndStandardSlots()
        {
            string folder = NewSkinFolder();
            try
            {
                Assert.True(SkinLoader.LoadButtonTextures(this.manager, folder, "Buttons.png"));
                Renderer skin = this.manager.Textures;

                Renderer.TextureButton back = skin.FindButton("Back1");
                Assert.Equal(2, back.HorizontalMode);
                Assert.Equal(10.9f, back.HorizontalCapWidth);
                Assert.Equal(0.239f, back.BottomCapUv);
                Assert.Equal(8.4f, back.PaddingX);
                Assert.Equal(4.4f, back.PaddingHeight);

                Renderer.StateImage line = skin.FindButton("HorzLine").States[(int)Renderer.State.Normal];
                Assert.True(line.HasTint);
                Assert.Equal(0.303f, line.Tint.A);

                Assert.Equal("StdWinBack", skin.B(Renderer.StandardTexture.WinBack));
                Assert.Equal("StdOverlayFace", skin.B(Renderer.StdOverlay.Face));
                Assert.Equal(skin.a("StdWinBack"), skin.a(Renderer.StandardTexture.WinBack));
                Assert.True(skin.GetStdTextureButton(Renderer.StandardTexture.ButtonHide).States[(int)Renderer.State.Pressed].HasTint);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ClearingAStandardSlotUnbindsIt()
        {
            string folder = NewSkinFolder();
            try
            {
                SkinLoader.LoadButtonTextures(this.manager, folder, "Buttons.png");
                Renderer skin = this.manager.Textures;
                Assert.True(skin.A(Renderer.StandardTexture.WinTitle));
                Assert.Equal(-1, skin.a(Renderer.StandardTexture.WinTitle));
                Assert.False(skin.A(Renderer.StandardTexture.WinTitle));
                Assert.False(skin.DrawTexture(Renderer.StandardTexture.WinTitle, Renderer.State.Normal, new Dimension(0f, 0f, 10f, 10f), null));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void MissingSheetFailsTheLoad()
        {
            Assert.False(SkinLoader.LoadButtonTextures(this.manager, Path.GetTempPath(), "no-such-sheet-" + Guid.NewGuid().ToString("N") + ".png"));
        }

        [Fact]
        public void TextStylesGoOnTheMainFont()
        {
            FontRegistry fonts = this.manager.Fonts;
            Assert.True(fonts.a());
            Assert.Equal(0, fonts.A("Main"));
            Assert.True(SkinLoader.LoadTextFonts(this.manager, 0));
            FontRegistry.FontStyle? title = fonts.FindStyle(0, "Title");
            Assert.Equal(1.2f, title.Value.Size.X);
            Assert.Equal(new ColourRGBA(0f, 0f, 0f, 0.8f), title.Value.Colour);
            Assert.Equal(-1, fonts.A(5, "Title", 1f, 1f, new ColourRGBA(0f, 0f, 0f, 1f)));
            Assert.Equal(0, this.manager.A("Main"));
            Assert.Equal(-1, this.manager.A("MWIN_FONT_DEFAULT"));
        }
    }
}
