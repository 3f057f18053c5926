using System;
using System.Reflection;
using App.Menus;
using App.Widgets;
using Game;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// The local table's keys and in-game menu, the rules screen and the options as the Local Play
    /// menu opens them: each through the screens the game registers (FlowTests.WithGame).
    /// </summary>
    [Collection("Files")]
    public class TableTests
    {
        /// <summary>The game's screens opened and set up as the game does when it starts.</summary>
        private static void WithScreens(Action<HeartsForm, HeartsGame, GameScreen> test) => FlowTests.WithGame((form, game) =>
        {
            game.GetMenu().a(true);
            game.InitializeGame();
            Assert.True(((ScreenHost)game.GetStateMachine()).Initialize());
            test(form, game, game.GetStateMachine());
        });

        /// <summary>A quick game at the table, run on to the player's pass.</summary>
        private static GameContext AtTheTable(HeartsForm form, HeartsGame game, GameScreen screens)
        {
            GameContext table = game.GetHeartsGame();
            Assert.True(table.PrepareSession(GameContext.SessionType.Quick));
            Assert.True(table.StartSession(false, null, false));
            table.BeginSession();
            game.SetMode(HeartsGame.GameMode.Menu);
            screens.GoTo(GameScreen.GameState, null);
            Run(form, table, 2000, () => table.getVars().MainState == GameTypes.MainState.Passing && table.getState().PassingVars.State == PassingController.PassingState.SelectCards);
            return table;
        }

        internal static void Run(HeartsForm form, GameContext table, int steps, Func<bool> until)
        {
            for (int step = 0; step < steps && !until(); step++)
            {
                form.oj += 0.05;
                form.Op = 0.05f;
                table.ai();
            }
        }

        /// <summary>A key pressed and released: the game's input goes to the screen shown before the windows' buttons.</summary>
        private static bool Key(HeartsGame game, KeyCode key)
        {
            bool taken = ((ScreenHost)game.GetStateMachine()).HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, Key = key });
            game.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJV, Key = key });
            return taken;
        }

        private static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// Right and Enter pass a card, as the table's hint says: the table screen takes them before
        /// the menu bar's buttons (whose Menu button Enter pressed), and the in-game menu stays shut.
        /// </summary>
        [Fact]
        public void KeysAtTheTablePassACardNotOpenTheMenu() => WithScreens((form, game, screens) =>
        {
            GameContext table = AtTheTable(form, game, screens);
            Assert.True(Key(game, KeyCode.Right));
            Assert.True(Key(game, KeyCode.Enter));
            Run(form, table, 40, () => false);
            Assert.Equal(1, table.getState().PassingVars.Players[0].NumCardsPassed);
            Assert.False(Field<ChatSession>(screens.GameMenu, "contextMenu")?.a() ?? false);
        });

        /// <summary>End Game asks Yes or No; No leaves the player at the table with the game.</summary>
        [Fact]
        public void EndGameAsksAndNoKeepsTheGame() => WithScreens((form, game, screens) =>
        {
            AtTheTable(form, game, screens);
            typeof(InGameMenu).GetMethod("ConfirmEndGame", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screens.GameMenu, null);
            Window dialog = game.GetMenu().GetLastDialog();
            Assert.Equal("Yes", dialog.FindButton("DialogButton0").GetText());
            Assert.Equal("No", dialog.FindButton("DialogButton1").GetText());

            dialog.FindButton("DialogButton1").Activate(null);
            Assert.False(game.GetMenu().IsDialogOpen());
            Assert.Equal(GameScreen.GameState, screens.GetCurrentScreen());
        });

        /// <summary>
        /// Escape at a local game goes back to Local Play (entered from the main menu), which offers
        /// Continue Game for the game it saved. (The game is left from the new-game screen: the
        /// table's own screen needs the graphics this form has not started.)
        /// </summary>
        [Fact]
        public void EscapeAtTheTableSavesAndLocalPlayOffersContinueGame() => WithScreens((form, game, screens) =>
        {
            screens.MainMenu.PendingRequest = GameScreen.LocalState;
            GameContext table = game.GetHeartsGame();
            Assert.True(table.PrepareSession(GameContext.SessionType.Quick));
            Assert.True(table.StartSession(false, null, false));
            table.BeginSession();
            game.SetMode(HeartsGame.GameMode.Menu);
            screens.GoTo(GameScreen.NewGameState, null);
            game.HandleInput(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJv, Key = KeyCode.Escape });
            Assert.Equal(GameScreen.LocalState, screens.GetCurrentScreen());
            Assert.Contains(((ScreenBase)screens.OptionsMenu).FindWindow().GetButtons().Buttons, b => b.GetText() == "Continue Game");
        });

        /// <summary>Options opened from the Local Play menu go back to it (the General page's close already goes back).</summary>
        [Fact]
        public void OptionsFromLocalPlayGoBackToLocalPlay() => WithScreens((form, game, screens) =>
        {
            game.SetMode(HeartsGame.GameMode.Playing);
            screens.GoTo(GameScreen.MainState, null);
            screens.GoTo(GameScreen.LocalState, null);
            ((ButtonScreenBase)screens.D()).EnsureLoaded();
            Assert.Equal(ActionIds.Options, screens.GetCurrentScreen());

            screens.HandleEvent(InputEvent.Escape);
            Assert.Equal(GameScreen.LocalState, screens.GetCurrentScreen());
        });

        /// <summary>Editable rules offer Back, not Change (which only a game in progress needs).</summary>
        [Fact]
        public void EditableRulesOfferBackNotChange() => WithScreens((form, game, screens) =>
        {
            screens.GoTo(GameScreen.RuleState, null);
            Window rules = screens.RulesMenu.MainWindow;
            Assert.True(rules.GetBackButton().IsVisible());
            Assert.False(rules.GetSecondaryButton().IsVisible());
        });

        /// <summary>At a local table with both clocks on, the game clock stands below the local clock.</summary>
        [Fact]
        public void BothClocksAtTheLocalTableStandOneBelowTheOther() => WithScreens((form, game, screens) =>
        {
            AtTheTable(form, game, screens);
            game.GetGameState(true).Gameplay.bpH = true;
            game.GetGameState(true).Gameplay.bpI = 1;
            screens.GameMenu.OnShow();
            Assert.True(Field<Button>(screens.GameMenu, "gameClockButton").GetY() > Field<Button>(screens.GameMenu, "localClockButton").GetBottom());
        });
    }
}
