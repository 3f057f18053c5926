/*
 * Holds game helpers whose state carries between calls. UpdateFocus refreshes the scoreboard on a
 * timer and reacts to focus changes, UpdateBuyState drives a pulsing scoreboard value, HandleLink
 * places RenderState and redraws the board, and OpenUrl opens a fixed page for one key.
 * NextScoreUpdate and pulsing keep state between calls; Invalidate and Reset clear it.
 */
using App.Cameras;
using App.Menus;
using App.Widgets;
using Utilities;


namespace Game {
	public class GameActions {
		private DisplayProfile program;
		private HeartsGame game;
		private WindowManager windows;
		private float cameraHeight;
		private bool wasFocused;
		public double NextScoreUpdate;
		private bool pulsing;
		private float pulseTime;

		internal GameActions(HeartsGame e) {
			this.game = e;
			Log2.LogCondition(this.game != null, "No game");
			this.windows = this.game.GetMenu();
			Log2.LogCondition(this.windows != null, "No mwin");

			this.program = e.GetProgram();
			cameraHeight = 5;
			wasFocused = false;

			this.NextScoreUpdate = 0;
			// Unloads the state machine's screen only when the current screen is
			// GameScreen.GameState.
			this.UnloadGameMenu();
		}

		public void UnloadGameMenu() {
			if (((ScreenHost)game.GetStateMachine()).GetCurrentScreen() == GameScreen.GameState) {
				this.game.GetStateMachine().C().Unload();
			}
		}

		public void HandleLink(bool render = true) {
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				this.program.RenderState.ao();
			} else {
				// On devices that are not phones or tablets, RenderState is placed at height
				// cameraHeight, which the constructor sets to 5; passing render false skips the
				// board redraw.
				this.program.RenderState.B(0, cameraHeight, 0);
			}
			if (render) {
				this.game.GetUiPanels().RenderBoard();
			}
		}

		public void Idle() {

		}

		public double IdleTime { get => NextScoreUpdate; set => NextScoreUpdate = value; }
		public void A() => UnloadGameMenu();
		public void a() => Idle();
		public void a(bool focused) => UpdateFocus(focused);
		public void Update() => UpdateBuyState();

		// A layout change or a new game makes the next UpdateFocus refresh the scoreboard at once.
		public void Invalidate() {
			this.NextScoreUpdate = 0;
		}

		public void Reset() {
			this.NextScoreUpdate = 0;
			// Clearing pulsing means the next UpdateBuyState outside the pulse range will not
			// write the bpl-based value.
			this.pulsing = false;
		}


		public void UpdateBuyState() {
			// Does nothing without a scoreboard, when bpK is 5, or when the scoreboard's B().bWi
			// is false.
			if (this.game.GetScoreBoard() != null && this.game.GetGameState(true).Gameplay.bpK != 5 && this.game.GetScoreBoard().B().bWi) {
				var j = this.game.GetScoreBoard().B();
				// Entry needs bpK 3, or bWj set with bWK in a range that depends on bpK: 0 to bpL
				// always qualifies, any value when bpK is 0, at most 25 when bpK is 2, at most 50
				// when bpK is 1.
				if (this.game.GetGameState(true).Gameplay.bpK == 3 || (j.bWj && ((j.bWK >= 0 && j.bWK <= this.game.GetGameState(true).Gameplay.bpL) || this.game.GetGameState(true).Gameplay.bpK == 0 || (this.game.GetGameState(true).Gameplay.bpK == 2 && j.bWK <= 25) || (this.game.GetGameState(true).Gameplay.bpK == 1 && j.bWK <= 50)))) {
					if (j.bWj && j.bWK >= 0 && j.bWK <= this.game.GetGameState(true).Gameplay.bpL) {
						this.game.GetScoreBoard().A(TimeUtil.A(ref pulseTime, this.program.DeltaSeconds));
						this.pulsing = true;
					} else if (this.pulsing) {
						// Leaving the pulse range writes bpl / 100 once, so bpl 80 gives 0.8f, and
						// then clears pulsing.
						this.game.GetScoreBoard().A(this.game.GetGameState(true).Gameplay.bpl / 100.0f);
						this.pulsing = false;
					}
					this.game.GetScoreBoard().A(true);
				}
			}
		}

		public void UpdateFocus(bool focused) {
			if (!this.game.HasUser()) {
				return;
			}

			if (this.game.GetScoreBoard() != null && this.game.GetGameState(true).Gameplay.bpK != 5) {
				// Updates the scoreboard at most once every 15 time units of Time.
				if (this.program.Time >= this.NextScoreUpdate) {
					this.game.GetScoreBoard().A();
					this.NextScoreUpdate = this.program.Time + 15d;
				}
			}

			if (focused != this.wasFocused) {
				// A focus change calls A(0.75f) on the group's MPSI UI outside Menu mode;
				// wasFocused starts false, so a first call with focused true counts as a change.
				if (this.game.GetGroup()?.GetMpsiUi() != null && this.game.gameMode != HeartsGame.GameMode.Menu) {
					this.game.GetGroup().GetMpsiUi().A(0.75f);
				}

				this.wasFocused = focused;
			}
		}

		public void OpenUrl(string e, BrowserHelper.BrowserMode f = BrowserHelper.BrowserMode.bVn, BrowserHelper.BrowserTarget g = BrowserHelper.BrowserTarget.bVP) {
			// Only the "buy" key opens a page through BrowserHelper with the given mode and
			// target; any other key only calls Log2.LogNoteM.
			if (StringUtil.A(e, "buy")) {
				BrowserHelper.A(this.program, this.windows, (string)null, "hearts/buy/index.html", f, g);
			} else {
				Log2.LogNoteM(null);
			}
		}
	}
}
