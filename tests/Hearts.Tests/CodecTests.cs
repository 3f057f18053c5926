using System.Linq;
using App.Core;
using Xunit;

namespace Hearts.Tests
{
    public class CodecTests
    {
        [Fact]
        public void Base32RoundTripsUnlockCodeBytes()
        {
            byte[] data = Enumerable.Range(0, 16).Select(i => (byte)(i * 37 + 5)).ToArray();
            string text = Base32Codec.Encode(data);
            Assert.Equal(32, text.Length);
            Assert.DoesNotContain('L', text);
            Assert.Equal(data, Base32Codec.Decode(text));
        }

        [Fact]
        public void Base32RejectsCharactersOutsideItsAlphabet()
        {
            Assert.Throws<System.ArgumentException>(() => Base32Codec.Decode("ABCO"));
        }

        [Fact]
        public void BoolSByteAndByteHoldersRoundTripThroughProtobuf()
        {
            Assert.True(ProtoBuf.Serializer.DeepClone(new Engine.BoolHolder(true)).GetValue());
            Assert.Equal(-5, ProtoBuf.Serializer.DeepClone(new Engine.SByteHolder(-5)).GetValue());
            Assert.Equal(200, ProtoBuf.Serializer.DeepClone(new Engine.ByteHolder(200)).GetValue());
        }
    }
}
