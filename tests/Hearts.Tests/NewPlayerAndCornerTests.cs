using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// The new offline player's form.
    /// </summary>
    [Collection("Files")]
    public class NewPlayerAndCornerTests
    {
        /// <summary>
        /// The name field's command on leaving it (Index 0: a click on Country, Escape) keeps the
        /// form open with its chosen country.
        /// </summary>
        [Fact]
        public void LeavingTheNameFieldKeepsTheFormAndItsCountry() => FlowTests.WithGame((form, game) =>
        {
            GameScreen screens = game.GetStateMachine();
            Assert.True(((ScreenHost)screens).Initialize());
            screens.GoTo(UserScreenHost.NewUserState, null);
            NewUserView view = screens.UserScreens.GetNewUserScreen();
            view.CountryInput.SelectItem(3);
            view.NameInput.SetText("Cleo");

            Button.ButtonSnapshot left = view.NameInput.CreateRequest();
            left.Index = 0;
            view.OnCommand(view.NameInput, left);
            Assert.True(((ScreenHost)screens).GetCurrentScreen() == UserScreenHost.NewUserState);
            Assert.Equal(CountryFlagDisplay.GetCountryCode(3), view.GetCountryCode());
        });
    }
}
