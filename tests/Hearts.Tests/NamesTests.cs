using App.Cameras;
using App.Core;
using Engine;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    public class NamesTests
    {
        [Fact]
        public void SelectingABuiltInDesktopSlotLoadsItsPreset()
        {
            Board board = new Board(null, null);
            board.a((short)3);
            board.B();
            Assert.Equal(board.Presets[3].TableTextureName, board.CurrentAppearance.TableTextureName);
            Assert.Equal(board.Presets[3].TableShape, board.CurrentAppearance.TableShape);
            Assert.Equal(3, board.hX.CurSetDesktop);
        }

        [Fact]
        public void SelectingASlotBeyondTheListLoadsNothing()
        {
            Board board = new Board(null, null);
            board.a((short)20);
            Assert.False(board.B());
        }

        [Fact]
        public void ButtonZoomScalesAroundTheCentre()
        {
            Dimension d = new Dimension(10f, 20f, 100f, 50f);
            Dimension z = DimensionExtensions.ScaleBy(in d, 0.8f);
            Assert.Equal(d.CenterX, z.CenterX, 3);
            Assert.Equal(d.CenterY, z.CenterY, 3);
            Assert.Equal(80f, z.W, 3);
            Assert.Equal(40f, z.H, 3);
        }

        [Fact]
        public void AvatarTextRoundTripsThroughTheReplayNames()
        {
            AvatarData avatar = new AvatarData();
            avatar.Randomise();
            string text = avatar.Serialize(null);
            AvatarData copy = new AvatarData();
            Assert.True(copy.Deserialize(text));
            Assert.Equal(text, copy.Serialize(null));
        }
    }
}
