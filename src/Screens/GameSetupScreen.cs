using System.Linq;
using Engine;
using Utilities;
using App.Widgets;
using App.Menus;
using App.Core;
using Account;
using Game;

namespace Screens
{
    /// <summary>
    /// screen for user to enter the new game table
    /// </summary>
    public class GameSetupScreen : ButtonScreenBase
    {
        #region Fields (4) 

        
        /// <summary>
        /// vertical offset of the rules label from the bottom of the rules button
        /// </summary>
        private const float RulesLabelOffset = 5f;
        /// <summary>
        /// players button
        /// </summary>
        private Button playersButton;
        /// <summary>
        /// rules button
        /// </summary>
        private Button rulesButton;
        /// <summary>
        /// Sits over the rules button and opens the rules screen when clicked (see FinishSetup).
        /// OnLeave positions it relative to that button.
        /// </summary>
        private Button rulesLabel;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="GameSetupScreen"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="screens">The screen manager.</param>
        /// <param name="screenId">The screen id.</param>
        public GameSetupScreen(HeartsGame game, GameScreen screens, ScreenId screenId)
            : base(game, screens, screenId)
        {
            
        }

        #endregion Constructors 

        #region Methods (10) 

        // Overridden Methods (7) 

        /// <summary>
        /// creates the player sprites before proceeding
        /// </summary>
        /// <returns></returns>
        internal override bool CanProceed()
        {
            // This always returns true. OnShown also calls it, so the sprites are created again
            // each time the screen is shown. OnReset disposes them.
            Context.GetStateMachine().G().CreateSprites();
            return true;
        }

        /// <summary>
        /// disposes the player sprites
        /// </summary>
        internal override void OnReset()
        {
            Context.GetStateMachine().G().DisposeSprites();
        }

        /// <summary>
        /// Gets the screen index.
        /// </summary>
        internal override int GetIndex()
        {
            return 3;
        }

        /// <summary>
        /// Builds the screen's controls
        /// </summary>
        /// <param name="grid">grid to add the controls to</param>
        /// <returns></returns>
        internal override bool AcceptInput(ButtonGrid grid)
        {
            LaunchManager.LayoutMetrics metrics = LaunchManager.GetLayoutMetrics(Context.GetProgram());

            // Only the tablet landscape layout gets the tighter cell padding of 2.
            if (Handle.A(DisplayProfile.Layout.Unset) == DisplayProfile.Layout.TabletLandscape)
            {
                grid.SetCellPadding(2f);
            }

            AiPlayersPage aiPlayers = Context.GetStateMachine().G();

            // The page is first laid out in a separate 640x480 window named TempWin. This is done
            // only to read its seat bounds, which size row 0 and column 0 of the grid.
            Window.WindowOptions options = new Window.WindowOptions();
            options.A(null, null, null, 640f, 480f, null);

            Window window = new Window(GetHost(), "TempWin", null, Handle.A(DisplayProfile.Layout.Unset), options);
            aiPlayers.A(Handle.A(DisplayProfile.Layout.Unset), window);
            Dimension seatBounds = aiPlayers.bjg.GetBounds();

            window.Bm().h();
            aiPlayers.A();

            WindowManager.DialogListItem style = GetHost().M();

            // Rules row height. For example, an ItemHeight of 50 gives 40 here, so row 1 is
            // padding + BTC + 50.
            float rulesHeight = metrics.ItemHeight * 0.8f;
            grid.SetRowPixels(0, grid.CellPadding.Vertical + style.BTC + seatBounds.H);
            grid.SetRowPixels(1, grid.CellPadding.Vertical + style.BTC + rulesHeight + 10.0f);
            grid.SetRowPixels(2, grid.CellPadding.Vertical + metrics.ItemHeight + metrics.Gap * 2f);
            grid.SetColumnPixels(0, grid.CellPadding.Horizontal + seatBounds.W);

            playersButton = grid.AddPlainButton(0, 0, "Players", "MWIN_TEXBUT_DEFAULT", "Main", "Buttons", TextRenderer.HorizontalAlign.None, null, null)?.Button;
            rulesButton = grid.AddPlainButton(0, 1, "Rules", "MWIN_TEXBUT_DEFAULT", "Main", "Buttons", TextRenderer.HorizontalAlign.None, null, null)?.Button;
            rulesLabel = ((Game.ScreenBase)this).FindWindow(true).Bm().A("Rules", "Setup Game Rules", new Dimension(0.0f, 0.0f, metrics.MenuWidth, rulesHeight), "MWIN_TEXBUT_DEFAULT");
            rulesLabel.CopyStyleFrom(rulesButton);
            rulesLabel.A(TextRenderer.HorizontalAlign.Centre);
            rulesLabel.SetListSource(new Button.ListSource2(FinishSetup));


            // This sub-grid spans three columns of row 2. The middle star column stretches for
            // Start Game, and the two outer fixed columns are BSZ wide.
            ButtonGrid buttonRow = grid.AddSubGrid(0, 2, 3, 1, null);

            buttonRow.SetColumnPixels(0, style.BSZ);
            buttonRow.SetColumnStars(1, 1f);
            buttonRow.SetColumnPixels(2, style.BSZ);

            App.Menus.MainMenuScreen.AddMenuButton(Handle, buttonRow, 0, "Start Game", new Button.ListSource2(Initialize), 1);
            App.Menus.MainMenuScreen.AddBackButton(Handle, buttonRow, 0, new Button.ListSource2(Unload), 2, "Back");

            // After measuring, the page is rebound to this screen's own window.
            aiPlayers.A(Handle.A(DisplayProfile.Layout.Unset), ((Game.ScreenBase)this).FindWindow(true));
            // All four page buttons send their changes to OnCommand with no extra argument.
            aiPlayers.bjh.SetTextSource(new Button.ChangedHandler(button => aiPlayers.OnCommand(button, null)), false);
            aiPlayers.bji.SetTextSource(new Button.ChangedHandler(button => aiPlayers.OnCommand(button, null)), false);
            aiPlayers.bjK.SetTextSource(new Button.ChangedHandler(button => aiPlayers.OnCommand(button, null)), false);
            aiPlayers.bjl.SetTextSource(new Button.ChangedHandler(button => aiPlayers.OnCommand(button, null)), false);

            return true;
        }

        /// <summary>
        /// refreshes the screen when shown
        /// </summary>
        internal override void OnShown()
        {
            this.CanProceed();
        }

        /// <summary>
        /// lays out the players page beside the players button
        /// </summary>
        internal override void OnLeave()
        {
            // "NewGame" is sent before the page is read and arranged. bjg is shown only while the
            // row is arranged and hidden again afterwards. If bjg is null, both calls are skipped.
            Context.GetStateMachine().G().OnData("NewGame");
            AiPlayersPage aiPlayers = Context.GetStateMachine().G();
            aiPlayers.bjg?.Show();
            aiPlayers.OnTick();

            Dimension bounds = playersButton.GetScreenBounds();

            float offset = GetHost().M().BTC;
            // Moves the top down by BTC and shrinks the height by the same amount, so the bottom
            // edge stays put. For example, Y 100, H 200 and BTC 20 become Y 120, H 180, with the
            // bottom still at 300.
            bounds.Y += offset;
            bounds.H -= offset;

            aiPlayers.ArrangeRow(bounds);

            aiPlayers.bjg?.Hide();

            rulesLabel.SetCenterYProp(rulesButton.GetCenterXProp());
            // The label's bottom sits RulesLabelOffset (5) above the rules button's bottom.
            rulesLabel.SetBottomProp(rulesButton.GetBottomProp() - RulesLabelOffset);
        }

        /// <summary>
        /// Releases the screen - nothing to do
        /// </summary>
        internal override void OnRelease()
        { }

        // Internal Methods (1) 

        /// <summary>
        /// starts new game
        /// </summary>
        internal void Initialize()
        {
            Context.GetHeartsGame().A(true, null, false, false);
            // StartGameNow runs only after the queued transition, not immediately.
            Context.GetStateMachine().c().QueueTransition(GameContext.SessionType.Quick, false, null, new App.Menus.MainMenuScreen.AfterCallback(this.StartGameNow));
        }

        // Private Methods (2) 

        /// <summary>
        /// really starts the game
        /// </summary>
        private void StartGameNow()
        {
            this.ResetTo(null);

            Context.GetStateMachine().c().Unload();
            Context.GetHudManager().e();

        }

        /// <summary>
        /// opens the game rules screen
        /// </summary>
        private void FinishSetup()
        {
            // The save state is recorded before leaving for the rules screen.
            Context.SetSaveState(GameContext.GameKind.bMU);
            this.GoTo(GameScreen.RuleState, null);
        }

        #endregion Methods 

        /// <summary>
        /// Frees the screen on navigate off.
        /// </summary>
        internal override void OnRestart()
        {
            // These are rebuilt by AcceptInput, and until then they are null.
            playersButton = null;
            rulesButton = null;
            rulesLabel = null;
        }
    }
}
