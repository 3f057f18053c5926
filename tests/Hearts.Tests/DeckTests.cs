using System;
using System.IO;
using System.Runtime.CompilerServices;
using App.Menus;
using CardsCore;
using Xunit;

namespace Hearts.Tests
{
    public class DeckTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "decktests_" + Path.GetRandomFileName());

        private Cards NewCards(bool packBought)
        {
            Directory.CreateDirectory(Path.Combine(root, "Deck Settings"));
            Directory.CreateDirectory(Path.Combine(root, "Elements"));
            Directory.CreateDirectory(Path.Combine(root, "DeckGen"));
            File.WriteAllText(Path.Combine(root, "Deck Settings", "Belgian 1.dat"), "DG_BASE_TYPE: 1\nDG_KINGS_TYPE: 0\n");
            File.WriteAllText(Path.Combine(root, "Deck Settings", "Belgian 2.dat"), "DG_BASE_TYPE: 0\n");
            Cards cards = new Cards((HeartsForm)RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm)));
            cards.SetUpdateHandler(id => { });
            cards.SetCardEntry(action => action == Cards.DecksPackDlcAction.IsAvailable || packBought);
            Assert.True(cards.SetupDesktopPaths(root + "/Deck Settings", root + "/Elements", null, root + "/DeckGen"));
            return cards;
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void DeckListIsReadFromTheSettingsFolder()
        {
            Cards cards = NewCards(false);
            Assert.Equal(2, cards.o());
            Assert.True(cards.DeckExists("Belgian 1", false));
            Assert.False(cards.DeckExists("Circus", false));
            Assert.NotNull(cards.GetCardDeckDesktopByName("Belgian 2"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PackDeckIsUsableOnlyWhenBought(bool bought)
        {
            Cards cards = NewCards(bought);
            Assert.True(cards.k());
            Assert.Equal(bought, cards.L());
            Assert.Equal(bought, cards.GetCardDeckDesktopByName("Belgian 2").IsTemporary());
            Assert.True(cards.GetCardDeckDesktopByName("Belgian 1").IsTemporary());
        }

        [Fact]
        public void FourColoursSwitchTheGeneratedFolder()
        {
            Cards cards = NewCards(false);
            Assert.EndsWith("/2Cols", cards.m());
            Assert.True(cards.c(true));
            Assert.True(cards.P());
            Assert.EndsWith("/4Cols", cards.m());
            Assert.False(cards.c(true));
            Assert.True(cards.CheckNeedToRebuildOpponentDeck(false));
            Assert.EndsWith("/2Cols", cards.m());
        }

        [Fact]
        public void DeckSettingsAreReadAndWrittenBack()
        {
            Cards cards = NewCards(false);
            Assert.False(cards.SaveSettings());
            Assert.True(cards.LoadDeckSettings("Belgian 1"));
            Assert.Equal(1, cards.DeckSettingsData.BbY);
            Assert.Equal(0, cards.DeckSettingsData.BCC);
            Assert.True(cards.SaveSettings());
            string saved = File.ReadAllText(Path.Combine(root, "Deck Settings", "Belgian 1.dat"));
            Assert.Contains("DG_BASE_TYPE: 1", saved);
            Assert.Contains("MCG_FADE_LEVEL", saved);
            Assert.False(cards.LoadDeckSettings("Circus"));
        }

        [Fact]
        public void StopCurrentStopsTheSlotChosenBySetAnimationIndex()
        {
            Cards cards = new Cards((HeartsForm)RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm)));
            int ended = -1;
            cards.SetAnimationIndex(2);
            Assert.True(cards.StartAnimation(1f, slot => ended = slot));
            cards.StopCurrent(true);
            Assert.Equal(2, ended);
            Assert.False(cards.Animations[2].IsLocked);
        }
    }
}
