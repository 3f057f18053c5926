using System.Collections.Generic;
using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// The new offline player's form and the table's auto-hidden corner buttons.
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

        /// <summary>
        /// A pointer the window reports moved (to a corner of the table, where the auto-hidden corner
        /// buttons come back) is a move at that place, though the frame's mouse state still holds the
        /// last click's place, as X11 keeps it for a pointer moved by absolute moves.
        /// </summary>
        [Fact]
        public void PointerMovedByTheWindowsMoveEventsIsAMoveThoughTheMouseStateStays()
        {
            InputEvents input = new InputEvents();
            MouseState lastClick = new MouseState(400, 300, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            input.Collect(lastClick, new Point(800, 600), new List<InputEvents.InputEvent>());

            input.Moved = new Point(780, 590);
            List<InputEvents.InputEvent> events = new List<InputEvents.InputEvent>();
            input.Collect(lastClick, new Point(800, 600), events);
            Assert.Equal(InputEvents.InputKind.MouseMove, Assert.Single(events).Kind);
            Assert.Equal(new Vector2(0.975f, 590f / 600f), events[0].Position);
        }
    }
}
