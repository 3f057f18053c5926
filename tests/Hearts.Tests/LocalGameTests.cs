using System.Runtime.CompilerServices;
using App.Menus;
using CardsCore;
using Game;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>Online seat takeover, connection rules and the card table's animation settings.</summary>
    public class LocalGameTests
    {
        private static HeartsForm Form() => (HeartsForm)RuntimeHelpers.GetUninitializedObject(typeof(HeartsForm));

        [Fact]
        public void NewPlayersJoinOnlyBeforeTheGameStarts()
        {
            GameContext context = new GameContext(null);
            Assert.True(context.B(false));
            Assert.True(context.CreateLocalServer(Form(), GameContext.SessionType.Quick, 4, -1, null));
            Assert.False(context.B(false));
            Assert.True(context.B(true));
            context.aC();
            Assert.False(context.B(true));
            context.E(true);
            Assert.True(context.B(true));
        }

        [Fact]
        public void TakeoverNeedsASeatAndTheLocalPlayersGame()
        {
            GameContext context = new GameContext(null);
            Assert.True(context.CreateLocalServer(Form(), GameContext.SessionType.Quick, 4, -1, null));
            Assert.True(context.a((sbyte)2));
            Assert.False(context.a((sbyte)-1));
            Assert.False(context.a((sbyte)GameTypes.PlayerCount));
            Assert.False(context.A(1));
        }

        [Fact]
        public void DefaultScaleSetsTheLaunchSpeed()
        {
            Cards cards = new Cards(Form());
            cards.ApplyScale(4f);
            Assert.Equal(4f, cards.GetAnimationSpeed());
            cards.C();
            Assert.Equal(3f, cards.GetAnimationSpeed());
            Assert.False(cards.h());
        }
    }
}
