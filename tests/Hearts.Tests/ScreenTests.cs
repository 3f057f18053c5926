using System.IO;
using App.Core;
using ProtoBuf;
using Xunit;

namespace Hearts.Tests
{
    public class ScreenTests
    {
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
