/*
 * Turns table key presses and menu actions into screen changes and game-state steps. ShowScreen is
 * the common route: when the game screen is current it first runs ProgressGame, which saves the
 * game under a state chosen from ending, bidding or other play and opens the main menu, and only
 * then opens the requested screen. TryHandleCommand picks one of three key maps from the program's
 * aG() and aE() results, sending ten keys to LoadSlot or SelectSlot. Several methods return at
 * once on phone and tablet layouts.
 */
namespace Game
{
	/// <summary>
	/// Handles the table commands.
	/// </summary>
	public class TableCommands
	{
		private Utilities.DisplayProfile displayProfile;
		private HeartsGame game;
		/// <summary>
		/// Taken from game.GetMenu() once at construction; when it is null, ShowScreen and
		/// ProgressGame log and return.
		/// </summary>
		private App.Widgets.WindowManager windowManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="Game.TableCommands"/> class.
		/// </summary>
		/// <param name="game">The game.</param>
		public TableCommands(HeartsGame game)
		{
			this.game = game;
			displayProfile = game.GetProgram();
			windowManager = this.game.GetMenu();
		}
		
		private void ShowScreen(uint screen)
		{
			if (windowManager == null) { Utilities.Log2.LogNoteR(null); return; }
			// The screen host must be open; leaving the game screen runs ProgressGame(true, true)
			// first so the game is saved before the switch.
			if (!((App.Widgets.ScreenHost)game.GetStateMachine()).IsOpen()) { Utilities.Log2.LogNoteH(null); return; }
			if (((App.Widgets.ScreenHost)game.GetStateMachine()).GetCurrentScreen() == App.Menus.GameScreen.GameState) { ProgressGame(true, true); }
			((App.Widgets.ScreenHost)game.GetStateMachine()).A((App.Core.ScreenId)screen, null);
		}
		
		/// <summary>
		/// Handles the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		public bool TryHandleCommand(Utilities.KeyCode key)
		{
			// Returns true only for a handled key; phone and tablet layouts never handle keys
			// here.
			if (Utilities.DeviceDetector.IsHybridPhoneOrTablet()) { return false; }
			
			// With aG() true and aE() false the ten keys map in order to LoadSlot 0 to 9; with
			// aE() true only two keys act; otherwise the same ten keys go to SelectSlot and NS to
			// StartAlternateGame. Every branch ignores keys while IsLoadingMode is true, except
			// mK.
			if (game.program.aG() && !game.program.aE())
			{
				if (!game.IsLoadingMode())
				{
				 if (key == Utilities.KeyCode.mb) { LoadSlot(0); return true; }
				 if (key == Utilities.KeyCode.mC) { LoadSlot(1); return true; }
				 if (key == Utilities.KeyCode.mc) { LoadSlot(2); return true; }
				 if (key == Utilities.KeyCode.mD) { LoadSlot(3); return true; }
				 if (key == Utilities.KeyCode.md) { LoadSlot(4); return true; }
				 if (key == Utilities.KeyCode.mE) { LoadSlot(5); return true; }
				 if (key == Utilities.KeyCode.me) { LoadSlot(6); return true; }
				 if (key == Utilities.KeyCode.mF) { LoadSlot(7); return true; }
				 if (key == Utilities.KeyCode.mf) { LoadSlot(8); return true; }
				 if (key == Utilities.KeyCode.mB) { LoadSlot(9); return true; }
				}
			}
			else if (game.program.aE())
			{
				if (!game.IsLoadingMode())
				{
					if (key == Utilities.KeyCode.ma) { StartDeckGame(); return true; }
					if (key == Utilities.KeyCode.Mt) { SelectDesktopSet(); return true; }
				}
			}
			else
			{
				if (!game.IsLoadingMode())
				{
					if (key == Utilities.KeyCode.mb) { SelectSlot(0); return true; }
					if (key == Utilities.KeyCode.mC) { SelectSlot(1); return true; }
					if (key == Utilities.KeyCode.mc) { SelectSlot(2); return true; }
					if (key == Utilities.KeyCode.mD) { SelectSlot(3); return true; }
					if (key == Utilities.KeyCode.md) { SelectSlot(4); return true; }
					if (key == Utilities.KeyCode.mE) { SelectSlot(5); return true; }
					if (key == Utilities.KeyCode.me) { SelectSlot(6); return true; }
					if (key == Utilities.KeyCode.mF) { SelectSlot(7); return true; }
					if (key == Utilities.KeyCode.mf) { SelectSlot(8); return true; }
					if (key == Utilities.KeyCode.mB) { SelectSlot(9); return true; }
					if (key == Utilities.KeyCode.NS) { StartAlternateGame(); return true; }
				}
				// mK sits outside the loading-mode test, so it runs ProgressGame even while
				// loading.
				if (key == Utilities.KeyCode.mK) { ProgressGame(true, true); return true; }
			}
			return false;
		}

		/// <summary>
		/// Shows the message for the specified game kind.
		/// </summary>
		/// <param name="kind">The game kind.</param>
		public void ApplyStatusMessage(GameContext.GameKind kind)
		{
			// The mode is switched to Menu before the kind is passed on and the help overlay is
			// updated.
			game.A(HeartsGame.GameMode.Menu);
			game.GetHeartsGame().a(kind);
			game.GetHelpOverlay().A();
			game.GetHeartsGame().aHb.A();
		}

		/// <summary>
		/// Resumes the game.
		/// </summary>
		public void ResumeGame()
		{
			ProgressGame(true, true);
		}
		
		/// <summary>
		/// Exits the game.
		/// </summary>
		public void ResetBoard()
		{
			// Exits with code 0 and no callback.
			App.Widgets.MacSystemServices.ExitWithCallback(displayProfile, 0, null);
		}

		/// <summary>
		/// Aliases of ProgressGame with the same defaults.
		/// </summary>
		public void A(bool changeBackdrop = true, bool restoreBackdrop = true) => ProgressGame(changeBackdrop, restoreBackdrop);
		public void Show(bool changeBackdrop = true, bool restoreBackdrop = true) => ProgressGame(changeBackdrop, restoreBackdrop);

		/// <summary>
		/// Moves the game on to the table.
		/// </summary>
		/// <param name="changeBackdrop">Set true to change the backdrop first.</param>
		/// <param name="restoreBackdrop">Set true to restore the backdrop afterwards.</param>
		public void ProgressGame(bool changeBackdrop = true, bool restoreBackdrop = true)
		{
			if (windowManager == null) { Utilities.Log2.LogNoteR(null); return; }

			// When both flags are requested but the current screen is not the game screen, neither
			// backdrop step runs.
			if (changeBackdrop && restoreBackdrop && windowManager.J() != App.Menus.GameScreen.GameState) { changeBackdrop = false; restoreBackdrop = false; }
			
			if (changeBackdrop)
			{
				App.Menus.MainMenuScreen.ApplyBackdrop(displayProfile);
			}

			if (windowManager.aN()) { windowManager.aS(); }

			if (game.GetMode() == HeartsGame.GameMode.Loading)
			{
				game.GetStateMachine().N().a().X();
			}
			if (game.GetMode() == HeartsGame.GameMode.Paused)
			{
				game.GetStateMachine().N().A().r();
			}
			if (game.GetMode() == HeartsGame.GameMode.Menu)
			{
				if (((App.Widgets.ScreenHost)game.GetStateMachine()).GetCurrentScreen() == App.Menus.GameScreen.GameState) { game.GetStateMachine().C().B(null); }
				// A game still loading is set to Playing, then j().i() runs when a saved state
				// exists and j().J() otherwise; the early return skips every save step below.
				if (game.IsLoadingMode())
				{
					game.A(HeartsGame.GameMode.Playing);
					if (game.HasSavedState()) { game.GetStateMachine().j().i(); } else { game.GetStateMachine().j().J(); }
					if (restoreBackdrop) { App.Menus.MainMenuScreen.RestoreBackdrop(displayProfile); }
					return;
				}
				game.GetHelpOverlay().A(true);
				game.GetHeartsGame().A(false);
				game.GetHeartsGame().ah();
			}

			// wasShowing is read before H().J() runs; it decides both the save state and the
			// follow-up window after the menu opens.
			bool wasShowing = game.GetStateMachine().H().i();
			game.GetStateMachine().H().J();
			var network = game.GetNetwork();
			if (network != null) { network.A(false); }

            // Ending takes bMV, bidding with wasShowing false takes bMv, and everything else bMU.
            if (game.IsEndingState()) { game.SetSaveState(GameContext.GameKind.bMV); }
			else if (game.IsBiddingState() && !wasShowing) { game.SetSaveState(GameContext.GameKind.bMv); }
			else { game.SetSaveState(GameContext.GameKind.bMU); }

			game.A(HeartsGame.GameMode.Playing);
			// Saved before the menus are entered: the Local Play menu lays out Continue Game from the saved file.
			game.GetHeartsGame().z();
			windowManager.A(App.Menus.GameScreen.MainState, null);

			// Follow-ups depend on the screen now current: ending on the local screen calls
			// D().j(), bidding calls FindWindow(true) on the local screen or FindWindow(false) on
			// the online screen, and otherwise, if wasShowing and no exit was requested,
			// c().FindWindow(true) runs outside the menu screen.
			if (game.IsEndingState() && ((App.Widgets.ScreenHost)game.GetStateMachine()).GetCurrentScreen() == App.Menus.GameScreen.LocalState) { game.GetStateMachine().D().j(); }

			if (game.IsBiddingState() && ((App.Widgets.ScreenHost)game.GetStateMachine()).GetCurrentScreen() == App.Menus.GameScreen.LocalState && !wasShowing) { ((App.Menus.ButtonScreenBase)game.GetStateMachine().D()).FindWindow(true); }
			else if (game.IsBiddingState() && ((App.Widgets.ScreenHost)game.GetStateMachine()).GetCurrentScreen() == App.Menus.GameScreen.OnlineState && !wasShowing) { ((App.Menus.ButtonScreenBase)game.GetStateMachine().d()).FindWindow(false); }
			else if (wasShowing && ((App.Widgets.ScreenHost)game.GetStateMachine()).GetCurrentScreen() != App.Menus.GameScreen.MenuState && !game.exitRequested) { game.GetStateMachine().c().FindWindow(true); }
			// exitRequested is cleared here so it affects only one pass.
			if (game.exitRequested) { game.exitRequested = false; }

			if (restoreBackdrop) { App.Menus.MainMenuScreen.RestoreBackdrop(displayProfile); }
		}
		
		/// <summary>
		/// Selects the score option.
		/// </summary>
		/// <param name="slot">The option.</param>
		public void SelectSlot(sbyte slot)
		{
			if (Utilities.DeviceDetector.IsHybridPhoneOrTablet()) { return; }
			
			// 10 opens the aWF screen; any other non-negative value becomes the timers' current
			// slot before the timers are reset and q() runs; negative values do nothing.
			// TryHandleCommand only passes 0 to 9.
			if (slot == 10)
			{
				ShowScreen((uint)App.Menus.ActionIds.aWF);
				game.GetTimers()?.A(-1, null);
				game.ResetTimers(false);
			}
			else if (slot >= 0)
			{
				// This line reads the timers with a null check, like the calls after it.
				if (game.GetTimers() != null) { game.GetTimers().aVz.Current = slot; }
				game.GetTimers()?.A(-1, null);
				game.ResetTimers(false);
				// The table's cards are placed through the camera: the new one lays them out again.
				game.GetHeartsGame().q();
			}
		}
		
		/// <summary>
		/// Selects the rules option.
		/// </summary>
		/// <param name="slot">The option.</param>
		public void LoadSlot(sbyte slot)
		{
			if (game.GetUiPanels() == null) { return; }
			// The wait banner appears before the bounds tests, so it shows even when the slot is
			// rejected.
			game.GetProgram().A("Please wait...", App.Widgets.TextBanner.Anchor.Default, 1.0f);
			if (Utilities.DeviceDetector.IsHybridPhoneOrTablet())
			{
				// Phone and tablet layouts bound the slot by hw.Count, desktop-or-off layouts by
				// hW; a slot in range is passed as a short and n().A(false).K() follows.
				if (game.GetUiPanels().hw != null && slot >= 0 && slot < game.GetUiPanels().hw.Count)
				{
					game.GetUiPanels().A((short)slot);
					game.GetStateMachine().n().A(false).K();
				}
			}
			else if (Utilities.DeviceDetector.IsHybridDesktopOrOff())
			{
				if (slot >= 0 && slot < game.GetUiPanels().hW)
				{
					game.GetUiPanels().a((short)slot);
					game.GetStateMachine().n().A(false).K();
				}
			}
		}
		
		/// <summary>
		/// Shows the Rules.
		/// </summary>
		public void TriggerAutoPlay()
		{
			// Opens HelpState through ShowScreen, which saves the game first when leaving the game
			// screen.
			ShowScreen((uint)App.Menus.GameScreen.HelpState);
		}
		
		/// <summary>
		/// Shows the Scores.
		/// </summary>
		public void TriggerDeal()
		{
			// Opens DisplayState through ShowScreen.
			ShowScreen((uint)App.Menus.GameScreen.DisplayState);
		}

		/// <summary>
		/// Shows the deck screen for the current user deck.
		/// </summary>
		public void StartDeckGame()
		{
			// Only a user deck goes on: a missing or built-in deck, a game that cannot play a
			// card, or aN() true all stop before the screen opens.
			CardsCore.Cards.DeckInfo deck = game.GetCards().b(game.GetGameRules().auG.CurDeckNameDesktop);
			if (deck == null) { return; }
			if (deck.IsBuiltIn()) { return; }

			if (!game.CanPlayCard() || windowManager.aN()) { return; }

			ShowScreen((uint)App.Cameras.DeckIds.aUu);
		}
		
		/// <summary>
		/// Shows the screen for the current desktop set.
		/// </summary>
		public void SelectDesktopSet()
		{
			if (Utilities.DeviceDetector.IsHybridPhoneOrTablet()) { return; }
			
			if (!game.CanPlayCard() || windowManager.aN() || game.GetUiPanels() == null) { return; }
			// Accepts only sets from 9 up to below hW; with hW at 12, only 9, 10 and 11 pass.
			if (game.GetUiPanels().hX.CurSetDesktop < 9 || game.GetUiPanels().hX.CurSetDesktop >= game.GetUiPanels().hW) { return; }
			ShowScreen((uint)App.Core.FileSystem.ia);
		}
		
		/// <summary>
		/// Shows the alternate game screen.
		/// </summary>
		public void StartAlternateGame()
		{
			// Opens the Options action screen through ShowScreen.
			ShowScreen((uint)App.Menus.ActionIds.Options);
		}
	}
}
