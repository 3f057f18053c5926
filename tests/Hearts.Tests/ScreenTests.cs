using System.IO;
using App.Core;
using ProtoBuf;
using Xunit;

namespace Hearts.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void ScreenIdPacksFourCharactersIntoUintAndBack()
        {
            ScreenId game = new ScreenId("GAME");
            Assert.Equal(0x47414D45u, (uint)game);
            Assert.Equal("GAME", ((ScreenId)0x47414D45u).ToString());
            Assert.Equal(game, (ScreenId)(uint)game);
            Assert.Equal(new ScreenId("uUSR"), new ScreenId((uint)new ScreenId("uUSR")));
        }

        [Fact]
        public void ScreenIdEqualityFollowsTheCharacters()
        {
            Assert.True(new ScreenId("MAIN") == new ScreenId("MAIN"));
            Assert.True(new ScreenId("GENL") != new ScreenId("GENo"));
            Assert.False(new ScreenId("MAIN") != new ScreenId("MAIN"));
            Assert.Equal(new ScreenId("MAIN").GetHashCode(), ((ScreenId)(uint)new ScreenId("MAIN")).GetHashCode());
        }

        [Fact]
        public void ScreenIdValidityAndReset()
        {
            Assert.False(ScreenId.KQ.IsValid());
            Assert.False(default(ScreenId).IsValid());
            Assert.False(new ScreenId(null).IsValid());
            Assert.False(((ScreenId)0u).a());
            ScreenId id = new ScreenId("PAUS");
            Assert.True(id.IsValid());
            id.A();
            Assert.True(id == ScreenId.KQ);
        }

        [ProtoContract]
        public class SavedScreen
        {
            [ProtoMember(1)] public ScreenId Screen;
        }

        [Fact]
        public void ScreenIdSurvivesSavedOptions()
        {
            using MemoryStream stream = new MemoryStream();
            Serializer.Serialize(stream, new SavedScreen { Screen = new ScreenId("SNDo") });
            stream.Position = 0;
            Assert.True(Serializer.Deserialize<SavedScreen>(stream).Screen == new ScreenId("SNDo"));
        }

    }
}
