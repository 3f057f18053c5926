/*
 * Builds and runs a tournament screen with three parts: a games table showing one chosen table
 * across every round, a standings table, and a bottom row holding a state-dependent start button
 * and a back/done button. Attach lays out the grids and allocates one button container per round
 * and seat in _pbuts. RefreshGames and RefreshStandings then fill the two tables, and each of them
 * fetches the Tournament again through GetTournament instead of keeping it. OnEnter loads
 * pictures, runs OnShow and OnHide once, then decides whether a trophy appears. OnHide advances
 * the trophy reveal, OnEvent draws it while trophy data is set, and OnState drops the widget
 * references and releases pictures.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using Utilities;
using Engine;

using App.Core;
using App.Cameras;
using App.Widgets;
using Game;

namespace App.Menus {
	public class TournamentScreen : ScreenBase {
		/// <summary>
		/// The layout profile comes from the host's window and is needed both here, to build the
		/// TrophyRenderer, and later for sizing and per-frame timing.
		/// </summary>
		public TournamentScreen(CabinetSession session, ScreenHost host, ScreenId screenId) : base(host, screenId) {
			_model_tournament = session;
			_gameControl = host;
			_layout = _gameControl.GetWindow().Profile;
			Log2.LogCondition(_layout != null, "");
			_animation = new TrophyRenderer(_layout);
		}

		public override ScreenBase.SetupData GetSetup() { return new ScreenBase.SetupData { AnimateOpen = false, PosX = 1, PosY = 2, ButtonText = "MWIN_TEXBUT_NONE", LeftText = "Tournament" }; }

		/// <summary>
		/// Asks the session for a tournament on every call. Returns null when there is none or when
		/// IsValid(true) fails, and every caller treats null as a reason to do nothing.
		/// </summary>
		private Tournament GetTournament() {
			var tournament = _model_tournament.CreateSession();
			if (tournament == null) return null;
			if (!tournament.IsValid(true)) return null;
			return tournament;
		}

		/// <summary>
		/// Returns null when there is no valid tournament, and "?" after logging for an index
		/// outside Players. For example, pNum 4 with four players gives "?".
		/// </summary>
		private string GetPlayerName(int pNum) {
			var tournament = GetTournament();
			if (tournament == null) return null;
			if (pNum < 0 || pNum >= tournament.Players.Length) { Log2.LogStep("Bad pNum: " + pNum.ToString()); return "?"; }
			return tournament.Players[pNum].Name;
		}

		/// <summary>
		/// Returns false only when there is no valid tournament. FillOtherGames and ComputeRankings
		/// run first so that results and PlayerOrder are current when RefreshStandings reads them.
		/// When there are no rounds or fewer than two players, it still returns true, leaving only
		/// the STANDINGS header built.
		/// </summary>
		public override bool Attach(ButtonGrid grid) {
			var tournament = GetTournament();
			if (tournament == null) return false;
			tournament.FillOtherGames(); tournament.ComputeRankings();

			// The outer grid's row 0 takes the free height for the two tables, and row 1 is sized
			// to a button for the bottom bar.
			grid.SetLargePadding();
			grid.SetColumnStars(0, 1);
			grid.SetRowStars(0, 1);
			if (DeviceDetector.IsHybridPhoneOrTablet()) grid.FitRowToButton(1, 0); else grid.FitRowToTallButton(1, 0);
			var halves = grid.AddSubGrid(0, 0, 2, 1, null);
			// Two equal columns: games on the left, standings on the right.
			halves.SetColumnStars(0, 0.5f); halves.SetColumnStars(1, 0.5f);
			halves.SetRowStars(0, 1);
			// The games column has three rows: a 25-pixel header, a button-height row for the
			// table selector, and the rest for the games table.
			var gamesGrid = halves.AddSubGrid(0, 0, 1, 3, null);
			if (DeviceDetector.IsHybridDesktopOrOff()) gamesGrid.SetLargePadding();
			gamesGrid.SetSmallCellPadding();
			gamesGrid.SetRowPixels(0, 25);
			gamesGrid.FitRowToButton(1, 0);
			gamesGrid.SetRowStars(2, 1);
			var standingsGrid = halves.AddSubGrid(1, 0, 1, 2, null);
			if (DeviceDetector.IsHybridDesktopOrOff()) standingsGrid.SetLargePadding();
			standingsGrid.SetSmallCellPadding();
			standingsGrid.SetRowPixels(0, 25);
			standingsGrid.SetRowStars(1, 1);
			standingsGrid.SetColumnStars(0, 1);
			standingsGrid.AddTextButton(0, 0, "STANDINGS", "MWIN_TEXBUT_NONE", "Main", "Buttons", null, null, null);

			var roundCount = ArrayUtil.B<Schedule.Round2>(tournament.Games, false);
			if (roundCount <= 0 || tournament.PlayerCount < 2) {
				Log2.LogNoteH(null);
				return true;
			}

			// Seven columns, matching the seven headers RefreshStandings writes, and one row per
			// player.
			var standingsCell = standingsGrid.AddCustomButton(
				0, 1,
				new GridControl.GridCellOptions { CJJ = true, CJj = false }, new GridControl.GridColumnOptions { CJo = true, CJQ = true }, 7, GridControl.ColumnSizeMode.CJg, tournament.Players.Length,
				"Main", ButtonGrid.SmallButtonStyle(), null, null, new ButtonGrid.CellOptions { AutoFit = false, ColumnSpan = 1 }
			);
			_table_rows = (GridControl)standingsCell.Button;
			_table_rows.ClearTexture();

			// _currentTableViewed keeps its value across Attach calls and resets to 0 when
			// negative or past the table count. When round 0 has no Matches, tableCount is null,
			// the comparison with a null int? is false, and the index is kept.
			if (_currentTableViewed >= 0) {
				var tableCount = tournament.Games[0].Matches == null ? (int?)null : ArrayUtil.B<Schedule.Match2>(tournament.Games[0].Matches, false);
				if (_currentTableViewed >= tableCount) _currentTableViewed = 0;
			} else _currentTableViewed = 0;

			// Holds rounds × PlayerCount containers. The loop stops at the first round with no
			// match for the viewed table, so later rows stay null. A match whose seat count
			// differs from PlayerCount ends Attach before the games table and bottom bar are
			// built.
			_pbuts = new ButtonContainer[roundCount, tournament.PlayerCount];
			for (var i = 0; i < roundCount; i++) {
				var matches = tournament.Games[i].Matches;
				var match = matches == null ? null : ArrayUtil.a<Schedule.Match2>(matches, _currentTableViewed, true, true);
				if (match == null) break;
				if (ArrayUtil.B<Schedule.Seat>(match.Seats, false) != tournament.PlayerCount) { Log2.LogStep("Bad table player numbers."); return true; }

				for (int j = 0; j < tournament.PlayerCount; j++) {
					_pbuts[i, j] = new ButtonContainer(_gameControl.GetWindow(), null);
					var container = _pbuts[i, j];
					// Each container is a 40×30 picture area above a 40×10 text strip. Children
					// are added as picture, text background, name, then score, and RefreshGames
					// indexes them in that order.
					var ghBut_Pic_H = 30;
					var ghBut_Text_H = 10;
					container.A($"GP_{i}_{j}_Pic", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", null, 0, 0, 40, ghBut_Pic_H);
					var textBg = container.A($"GP_{i}_{j}_TextBg", Button.ButtonKind.Space, "MWIN_TEXBUT_DEFAULT", null, 0, ghBut_Pic_H, 40, ghBut_Text_H);

					// With no StartSide there are no scores, so only a name button is added and
					// the container has three children.
					if (match.StartSide == default(Schedule.StartSide)) {
						var nameButton = container.A($"GP_{i}_{j}_Name", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", null, textBg.x());
						nameButton.N(0.5f); nameButton.q();
					} else {
						var nameButton = container.A($"GP_{i}_{j}_Name", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", null, textBg.x());
						var scoreButton = container.A($"GP_{i}_{j}_Score", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", null, textBg.x());
						nameButton.A(TextRenderer.HorizontalAlign.None);
						scoreButton.A(TextRenderer.HorizontalAlign.Right);
						nameButton.N(0.5f); nameButton.q();
						scoreButton.N(0.5f); scoreButton.q();

					}
					_pbuts[i, j].l();
				}

			}

			// Taken from the first match of the first round. It stays 0 when there are no rounds
			// or matches, which leaves the games table with just its round column.
			int seatsPerTable = 0;
			if (ArrayUtil.a<Schedule.Round2>(tournament.Games, false) && ArrayUtil.a<Schedule.Match2>(tournament.Games[0].Matches, false)) seatsPerTable = ArrayUtil.B<Schedule.Seat>(tournament.Games[0].Matches[0].Seats, false);

			string[] tableNames;
			// One label per table in round 0, numbered from 1, such as "Table 1" and "Table 2".
			// The label is shortened to "Tab." when the layout check holds and tables seat four.
			if (ArrayUtil.a<Schedule.Round2>(tournament.Games, false)) tableNames = new string[tournament.Games[0].Matches.Length];
			else tableNames = new string[0];

			var tableLabel = _layout.F(DisplayProfile.Layout.Unset) && seatsPerTable == 4 ? "Tab." : "Table";
			for (int i = 0; i < tableNames.Length; i++) tableNames[i] = $"{tableLabel} {i + 1}";


			_game_button = gamesGrid.AddTextButton(0, 0, "GAMES", "MWIN_TEXBUT_NONE", "Main", "Buttons", null, null, null)?.Button;
			_table_button = gamesGrid.AddListCallbackButton(0, 1, tableNames, _currentTableViewed, OnTableSelected, "MWIN_TEXBUT_DEFAULT", "Main", ButtonGrid.DefaultButtonStyle(), null, null, null, false)?.Button;

			// Up to 5 rounds are all visible, 6 to 10 show half, and more show a third, using
			// integer division. For example, 7 rounds gives 3 and 12 rounds gives 4.
			var visibleRows = roundCount <= 5 ? roundCount : roundCount <= 10 ? roundCount / 2 : roundCount / 3;

			// seatsPerTable + 1 columns: column 0 holds the round number and one column per seat
			// follows.
			var gamesCell = gamesGrid.AddCustomButton(
				0, 2,
				new GridControl.GridCellOptions { CJJ = true, CJj = false }, new GridControl.GridColumnOptions { CJo = true, CJQ = true }, seatsPerTable + 1, GridControl.ColumnSizeMode.CJg, visibleRows,
				"Main", "Small", null, null, new ButtonGrid.CellOptions { AutoFit = false, ColumnSpan = 1 }
			);
			_table_buts = (GridControl)gamesCell.Button;
			_table_buts.ClearTexture();


			ButtonGrid x_bottom = grid.AddSubGrid(0, 1, 3, 1, null);
			if (DeviceDetector.IsHybridPhoneOrTablet()) x_bottom.FitRowToButton(0, 0); else x_bottom.FitRowToTallButton(0, 0);

			var metrics = LaunchManager.GetLayoutMetrics(_layout);
			x_bottom.SetColumnPixels(0, metrics.TopOffset);
			x_bottom.SetColumnStars(1, 1);
			x_bottom.SetColumnPixels(2, metrics.TopOffset);

			// The checks run in priority order: local winner, completed, local loser, then a fresh
			// round. Labels are 1-based, so Advance shows CurrentGameIndex + 2. For example, index
			// 2 (round 3) reads "Advance to Round 4".
			_startButton = x_bottom.AddToggleButton(1, 0, "Start", null, "MWIN_TEXBUT_DEFAULT", "Main", "Buttons", null, false, true, ButtonGrid.FixedWidth(200))?.Button;
			if (tournament.IsLocalWinner()) {
				_startButton?.B($"Continue Round {tournament.CurrentGameIndex + 1}");
				_startButton?.SetListSource(ContinueRound);
			} else if (tournament.CanComplete()) {
				// Seat values 0, 1 and 2 are the placings UpdateTrophy turns into a trophy, so
				// only those players get the games/trophy toggle. Any other placing deactivates
				// the button.
				if (tournament.CanComplete() && tournament.Players[0].Seat < 3 && _startButton != null) {
					_startButton.B("Show Games");
					_startButton.SetListSource(ToggleTrophy);
				} else {
					_startButton?.B("Tournament Finished");
					_startButton?.Deactivate();
				}
			} else if (tournament.IsLocalLoser()) {
				_startButton?.B($"Advance to Round {tournament.CurrentGameIndex + 2}");
				_startButton?.SetListSource(AdvanceRound);
			} else {
				_startButton?.B($"Start Round {tournament.CurrentGameIndex + 1}");
				_startButton?.SetListSource(StartRound);
			}

			// The same slot reads "Done" once the tournament can complete, and "Back" otherwise.
			x_bottom.AddSmallButton(2, 0, tournament.CanComplete() ? "Done" : "Back", OnBack, "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, true, false, LaunchManager.CreateLayoutOptions(_layout));

			FindWindow(true)?.Y();

			return true;
		}

		/// <summary>
		/// Rebuilds the games table for the newly chosen table and refreshes the window before
		/// starting the table's fade.
		/// </summary>
		private void OnTableSelected(Button button) {
			_currentTableViewed = button.GetSelection();
			RefreshGames(true, false);
			_table_buts?.StartFadeTo(0, 1);
		}
		

		/// <summary>
		/// Needs Attach to have built _table_buts and _pbuts, and returns early after logging
		/// otherwise. _animation_pic is cleared so SetPlayerPicture adopts the first avatar found
		/// again. The value read into scroll is handed back after the rows are rebuilt.
		/// </summary>
		private void RefreshGames(bool refreshWindow, bool scrollToRound) {
			var tournament = GetTournament(); if (tournament == null) return;

			if (_table_buts == null || _pbuts == null) {
				Log2.LogNoteR(null);
				return;
			}

			_animation_pic = null;
			var scroll = _table_buts.o();

			_table_buts.A(_table_buts.l() == 5 ? new int[] { 10, 20, 20, 20, 20 } : new int[] { 10, 25, 25, 25 });
			_table_buts.A(1, TextRenderer.HorizontalAlign.None); for (int i = 1; i < _table_buts.l(); i++) _table_buts.A(i, TextRenderer.HorizontalAlign.Centre);
			_table_buts.A(0, 0.7f, 0.6f);
			_table_buts.A(_table_buts.l() == 5 ? new string[] { "Round", "Player 1", "Player 2", "Player 3", "Player 4" } : new string[] { "Round", "Player 1", "Player 2", "Player 3" });
			_table_buts.A(0.7f, -1);
			_table_buts.A(new ColourRGBA(Colour.Black, 0.5f), -1);
			((Button)_table_buts).A(new Button.DrawHandler(DrawNothing), 0, null);
			if (_layout.F(DisplayProfile.Layout.Unset)) _table_buts.A(GridControl.ColumnSizeMode.CJg, new int?((int)(_table_rows.aE() / 60f)), null);
			_table_buts.J();

			var roundCount = ArrayUtil.B<Schedule.Round2>(tournament.Games, false);
			if (roundCount > 0) {
				var firstMatches = tournament.Games[0].Matches;
				if (firstMatches != null && ArrayUtil.B<Schedule.Match2>(firstMatches, false) > 0) {
					var tableCount = tournament.Games[0].Matches.Length;
					// An index outside this tournament's tables is logged and reset to the first
					// table.
					if (_currentTableViewed < 0 || _currentTableViewed >= tableCount) { Log2.LogStep("Bad _currentTableViewed: " + _currentTableViewed.ToString()); _currentTableViewed = 0; }

					for (int i = 0; i < roundCount; i++) {
						var match = tournament.Games[i].GetMatch(_currentTableViewed);
						if (match == null) break;
						var seatCount = ArrayUtil.B<Schedule.Seat>(match.Seats, false);

						var row = _table_buts.j(); _table_buts.A(row, 0, (i + 1).ToString()); // num of round
						// These hold the extreme seat Table values. When Options.bTV is set the
						// roles swap, so the lowest value counts as best. For example, values 3,
						// 5, 5, 8 give most 8 and fewest 3, or most 3 and fewest 8 with bTV.
						int mostPoints = 0, fewestPoints = 0;
						if (match.StartSide != default(Schedule.StartSide)) {
							if (tournament.Options.bTV) {
								mostPoints = match.Seats.Min(seat => seat.Table);
								fewestPoints = match.Seats.Max(seat => seat.Table);
							} else {
								mostPoints = match.Seats.Max(seat => seat.Table);
								fewestPoints = match.Seats.Min(seat => seat.Table);
							}
						}
						for (int j = 0; j < seatCount; j++) {
							var buttons = _pbuts[i, j]?.xu;
							if (buttons == null) { Log2.LogStep("No player buttons."); return; }
							var seat = match.Seats[j];
							SetPlayerPicture(tournament, seat.PlayerNumber, buttons[0]);
							buttons[2].B(GetPlayerName(seat.PlayerNumber));

							// When all seats are equal, every seat gets the middle colour.
							// Otherwise the best and worst seats get their own colours and the
							// rest get the middle one. Neutral StartSide and other StartSides use
							// different colour sets, and with no StartSide the colour is set to
							// null.
							if (match.StartSide != default(Schedule.StartSide)) {
								if (match.StartSide == Schedule.StartSide.Neutral) {
									if (mostPoints == fewestPoints) buttons[1].B(ThemeColours.LI);
									else if (seat.Table == mostPoints) buttons[1].B(ThemeColours.LH);
									else if (seat.Table == fewestPoints) buttons[1].B(ThemeColours.Lh);
									else buttons[1].B(ThemeColours.LI);
								} else {
									if (mostPoints == fewestPoints) buttons[1].B(ThemeColours.Lj);
									else if (seat.Table == mostPoints) buttons[1].B(ThemeColours.Li);
									else if (seat.Table == fewestPoints) buttons[1].B(ThemeColours.LJ);
									else buttons[1].B(ThemeColours.Lj);
								}
							} else buttons[1].B((ColourRGBA?)null);

							if (ListUtil.A(buttons, 3, false, false)) {
								if (match.StartSide != default(Schedule.StartSide)) buttons[3].B(seat.Table.ToString());
								else buttons[3].B("-");
							}

							// j + 1 because column 0 holds the round number.
							_table_buts.A(row, j + 1, _pbuts[i, j], new Vector2(0+5, 0+5));

							if (i > tournament.CurrentGameIndex) _table_buts.a(row, Colour.White2);
						}
					}

					_table_buts.a(scroll);
					// Only scrolls when the tournament has moved past its first round.
					if (scrollToRound && tournament.CurrentGameIndex > 0) {
						_table_buts.b(tournament.CurrentGameIndex);
					}
					_table_buts.b();
				}
			}

			// Table selection passes true. OnShow and AdvanceRound pass false.
			if (refreshWindow) RefreshWindow();
		}

		/// <summary>
		/// Also relies on Attach having built _table_rows. Rows follow PlayerOrder, so
		/// ComputeRankings must have run for the order to be current.
		/// </summary>
		private void RefreshStandings() {
			var tournament = GetTournament(); if (tournament == null) return;

			if (_table_rows == null) { Log2.LogNoteR(null); return; }
			_table_rows.A(new int[] { 9, 14, 24, 13, 13, 13, 14 });
			_table_rows.A(0, 0.6f, 0.6f);
			_table_rows.A(2, TextRenderer.HorizontalAlign.None);

			_table_rows.A(new string[] { "", "Player", "", "Played", "Won", "Lost", "Score" });
			_table_rows.A(0.7f, -1);
			_table_rows.A(new ColourRGBA(Colour.Black, 0.5f), -1);

			float rowHeight = new float[] { 35, 35, 35, 36, 44 }[(int)_layout.A(DisplayProfile.Layout.Unset)];
			// The visible row count comes from the table height divided by a per-layout row
			// height.
			_table_rows.A(GridControl.ColumnSizeMode.CJg, new int?((int)(_table_rows.aE() / rowHeight)), null);

			_table_rows.J();

			// Finds the three highest distinct positive scores. Lifted comparisons with null are
			// false, so players without Stats never qualify. For example, scores 10, 10, 7, 5, 0
			// give most 10, second 7 and third 5, and both players on 10 share the top highlight.
			// A best score of 0 leaves second and third null.
			uint? most = tournament.Players.Max(p => p.Stats?.C());
			uint? second = null;
			if (most.HasValue) foreach (var p in tournament.Players) { var score = p.Stats?.C(); if (score > 0 && score < most && (!second.HasValue || score > second)) second = score; }
			uint? third = null;
			if (second.HasValue) foreach (var p in tournament.Players) { var score = p.Stats?.C(); if (score > 0 && score < second && (!third.HasValue || score > third)) third = score; }

			// Rank is shown 1-based. Column 1 is left null in the text so the picture button can
			// be placed there. The offset of 100 tells DrawPlayerPicture to zoom.
			if (tournament.PlayerOrder != null) for (int rank = 0; rank < tournament.PlayerOrder.Length; rank++) { var playerNum = tournament.PlayerOrder[rank]; var player = tournament.Players[playerNum]; var playerScore = player.Stats?.C();
					var cells = player.Stats != null
						? new string[] { (rank + 1).ToString(), null, player.Name, $"{player.Stats.A()}", $"{player.Stats.btE}", $"{player.Stats.btF}", $"{player.Stats.C()}" }
						: new string[] { (rank + 1).ToString(), null, player.Name, "", "", "", "" };
					var row = _table_rows.A(cells, true);

					var pic = new Button(((Button)_table_rows).J(), $"ST_{rank}_Pic", null, Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", null, 0, 0, 40, 40);
					SetPlayerPicture(tournament, playerNum, pic, 100);
					_table_rows.A(row, 1, pic, null);

					// Players with a zero or missing score, or one below third place, get the
					// plain row colour. The top three also get larger values passed for their row.
					if (playerScore > 0) {
						if (playerScore == most) _table_rows.a(row, ThemeColours.LM);
						else if (playerScore == second) _table_rows.a(row, ThemeColours.LL.B(0.01f));
						else if (playerScore == third) _table_rows.a(row, ThemeColours.Ll.b(0.5f).a(0.1f));
						else _table_rows.a(row, Colour.White1.B(0.1f));

						if (playerScore == most) _table_rows.A(row, 1.5f);
						else if (playerScore == second) _table_rows.A(row, 1.35f);
						else if (playerScore == third) _table_rows.A(row, 1.2f);
					} else _table_rows.a(row, Colour.White1.B(0.1f));
				}
		}

		/// <summary>
		/// Registers DrawPlayerPicture with pNum + ssOffset as its argument, so the zoom flag
		/// travels with the player number. The first avatar seen is kept in _animation_pic, which
		/// OnShow and OnHide then update.
		/// </summary>
		private void SetPlayerPicture(Tournament tournament, int pNum, Button button, int ssOffset = 0) {
			if (tournament == null || button == null) { Log2.LogNoteD(null); return; }
			var player = tournament.Players == null ? null : ArrayUtil.a<Schedule.PlayerEntry>(tournament.Players, pNum, true, true);
			if (player == null) return;

			button.A(new Button.DrawHandler(DrawPlayerPicture), pNum + ssOffset, null);

			if (_animation_pic == null && player.Avatar != null) { _animation_pic = player.Avatar; _animation_pic.DisableDecor(); }
		}

		/// <summary>
		/// Fetches the tournament again on each draw. Arguments of 100 or more carry the zoom flag,
		/// so 103 draws player 3 zoomed.
		/// </summary>
		private void DrawPlayerPicture(Button button, in Dimension area, Renderer.State state, ColourRGBA? colour, int pNum, object data) {
			var tournament = GetTournament(); if (tournament == null) return;

			bool doButtonZoom = false;
			if (pNum >= 100) { doButtonZoom = true; pNum -= 100; }

			if (!ArrayUtil.A<Schedule.PlayerEntry>(tournament.Players, pNum, false, true)) return;
			var player = tournament.Players[pNum];

			float buttonzoom_scale = 0.92f;
			float sizeScale = _layout.F(DisplayProfile.Layout.Unset) ? 1.3333334f : 1;
			if (player.Avatar != null) {
				Dimension? bubbleArea = null;
				// A Handicap value scales the bubble from its bottom centre, and zoom then shrinks
				// the result, or the whole area, to 92%.
				if (player.Handicap.HasValue) bubbleArea = DimensionExtensions.ScaleFromBottomCenter(in area, player.Handicap.Value, player.Handicap.Value);
				if (doButtonZoom) { if (bubbleArea != null) bubbleArea = DimensionExtensions.G(bubbleArea.Value, buttonzoom_scale); else bubbleArea = DimensionExtensions.G(in area, buttonzoom_scale); }
				// A partial alpha is set as the avatar's fade ceiling for this draw only and reset
				// to null afterwards, so other draws of the same avatar stay opaque.
				if (colour != null && colour.Value.A < 1) { player.Avatar.SetMaxFadeAlpha(colour.Value.A); player.Avatar.ShowBubble(bubbleArea != null ? bubbleArea.Value : area, true, true, true, true); player.Avatar.SetMaxFadeAlpha(null); }
				else player.Avatar.ShowBubble(bubbleArea != null ? bubbleArea.Value : area, true, true, true, true);
			} else if (player.Texture != null && player.Rating > 0) {
				// The width is the area height × Rating × sizeScale. For example, a height of 40
				// with Rating 1 and scale 1.333 gives about 53. Players with no avatar and Rating
				// 0 draw nothing.
				var pictureArea = DimensionExtensions.SetWidthAroundCenter(in area, area.H * player.Rating * sizeScale);
				if (doButtonZoom) {
					float dx = _layout.a(DisplayProfile.Layout.Unset) ? 0.7f : 0.9f;
					pictureArea = DimensionExtensions.SetSizeAroundCenter2(in pictureArea, dx, buttonzoom_scale * dx);
				}
				player.Texture.A(in player.Portrait, false); player.Texture.B(in pictureArea);
				// The tint is restored to white after drawing so later draws of the shared texture
				// are not tinted.
				if (colour != null && colour.Value.A < 1) { player.Texture.A(colour.Value); player.Texture.H(); player.Texture.A((ColourRGBA)Colour.White); }
				else player.Texture.H();
			}
		}

		private void DrawNothing(Button button, in Dimension area, Renderer.State state, ColourRGBA? colour, int pNum, object data) {}


		/// <summary>
		/// Pictures load before OnShow fills the tables that draw them. OnHide runs once here to
		/// apply any pending fade state before UpdateTrophy decides on a trophy.
		/// </summary>
		public override void OnEnter(object data) {
			LoadPictures();
			OnShow();

			var window = FindWindow(true);
			window?.A(_model_tournament.manager?.State?.CCv == true, 0.1, false, 1f, false);

			OnHide();

			UpdateTrophy();
		}

		/// <summary>
		/// Players[0] placing 0, 1 or 2 maps to gold, silver, or the default kind, which ShowTrophy
		/// labels as third place. AddTrophyToCabinet is also called after HideTrophy, but it
		/// returns false then because the trophy data is null.
		/// </summary>
		private void UpdateTrophy() {
			var tournament = GetTournament();
			if (tournament?.CanComplete() == true) {
				if (tournament.Players[0].Seat == 0) ShowTrophy(TrophyRenderer.TrophyKind.Gold);
				else if (tournament.Players[0].Seat == 1) ShowTrophy(TrophyRenderer.TrophyKind.Silver);
				else if (tournament.Players[0].Seat == 2) ShowTrophy(default(TrophyRenderer.TrophyKind));
				else HideTrophy();

				AddTrophyToCabinet();
			} else HideTrophy();
		}

		private void ShowTrophy(TrophyRenderer.TrophyKind kind) {
			var tournament = GetTournament(); if (tournament == null) return;

			// The date falls back to now when the tournament has no completion time.
			_justFinishedCompetitionData = new UserCabinet.Trophy {
				Title = tournament.Players[0].Name,
				Kind = kind,
				Label = tournament.CompetitionType2.ToString(),
				Date = tournament.CompletedAt == null ? DateTime.Now : tournament.CompletedAt.Value,
				Tier = GetTrophyTier(tournament.CompetitionType2),
			};
			// Restarting the accumulator at 0 replays the reveal that OnHide advances.
			_justFinishedCompetitionDataAccum = 0;

			_justFinishedCompetitionMult = TrophyRenderer.GetTrophySize(_justFinishedCompetitionData.Kind, _justFinishedCompetitionData.Tier) * 3.2f;

			_animation.LoadSpread();

			LoadTrophy(true);

			// _game_button doubles as the result banner while the trophy shows. HideTrophy
			// restores "GAMES".
			if (_justFinishedCompetitionData.Kind == TrophyRenderer.TrophyKind.Gold) _game_button.A("You Won!"); else if (_justFinishedCompetitionData.Kind == TrophyRenderer.TrophyKind.Silver) _game_button.A("Runner Up!"); else if (_justFinishedCompetitionData.Kind == default(TrophyRenderer.TrophyKind)) _game_button.A("You Got 3rd Place!");

			_table_button?.at();
			_table_buts?.at();
		}

		/// <summary>
		/// Marathon maps to Tier4, Standard to Tier3, and every other type to Tier2.
		/// </summary>
		static private TrophyRenderer.TrophyTier GetTrophyTier(Tournament.CompetitionType competitionType) {
			if (competitionType == Tournament.CompetitionType.Marathon) return TrophyRenderer.TrophyTier.Tier4;
			if (competitionType == Tournament.CompetitionType.Standard) return TrophyRenderer.TrophyTier.Tier3;
			return TrophyRenderer.TrophyTier.Tier2;
		}

		/// <summary>
		/// Clearing the data stops OnEvent drawing and makes AddTrophyToCabinet return false.
		/// </summary>
		private void HideTrophy() {
			_justFinishedCompetitionData = null;
			_animation.UnloadSpread();
			_animation.UnloadSprites();

			_table_button?.N();
			((Button)_table_buts)?.N();

			_game_button?.B("GAMES");
		}

		/// <summary>
		/// Adds the trophy once per tournament, guarded by Added and by AddTrophy's result. Success
		/// sets the popup flag that OnState acts on.
		/// </summary>
		private bool AddTrophyToCabinet() {
			if (_justFinishedCompetitionData == null) return false;

			var tournament = GetTournament(); if (tournament == null) return false;

			if (tournament.Added) return false;

			if (!tournament.AddTrophy(_justFinishedCompetitionData)) return false;

			_doHighsUnlockedPopup = true;
			return true;
		}

		/// <summary>
		/// The trophy's maximum height is cut to 60% under the same layout check used elsewhere.
		/// The games table scrolls to the current round.
		/// </summary>
		public override void OnShow() {
			_animation_pic?.DisableDecor();

			_justFinishedCompetitionMaxScale = new Size(1.25f / _layout.k().X, 1);
			if (_layout.F(DisplayProfile.Layout.Unset)) _justFinishedCompetitionMaxScale.H *= 0.6f;

			RefreshGames(false, true);
			RefreshStandings();
		}

		/// <summary>
		/// When the player pictures fail to load, the trophy sprites are not loaded either.
		/// </summary>
		private bool LoadPictures() {
			if (_model_tournament.CreateSession()?.LoadPlayerPictures() != true) return false;

			LoadTrophy(false);
			return true;
		}
		
		/// <summary>
		/// The parameter is ignored. Without trophy data this does nothing.
		/// </summary>
		private void LoadTrophy(bool unused = false) {
			if (_justFinishedCompetitionData == null) return;
			_animation.LoadTrophySprites(_justFinishedCompetitionData.Kind);
			_animation.LoadSpread();
		}

		/// <summary>
		/// Undoes LoadPictures and LoadTrophy, and is called from OnState.
		/// </summary>
		private void ReleasePictures() {
			_model_tournament.CreateSession()?.ReleasePlayerPictures();
			_animation.UnloadSpread();
			_animation.UnloadSprites();
		}

		/// <summary>
		/// While the games table has a secondary animation running, every player child button takes
		/// the table's fade colour, and _focusOnline records that it was applied. On the first call
		/// after the animation ends, those colours are cleared once and the flag resets.
		/// </summary>
		public override void OnHide() {
			if (_pbuts != null) {
				bool fading = _table_buts?.HasSecondaryAnimation() == true;

				if (fading) {
					for (int i = _pbuts.GetLowerBound(0), ia = _pbuts.GetUpperBound(0); i <= ia; i++) {
						for (int j = _pbuts.GetLowerBound(1), jb = _pbuts.GetUpperBound(1); j <= jb; j++) {
							var buttons = _pbuts[i, j]?.xu;
							if (buttons != null) {
								foreach (var pb in buttons) {
									var fadeColour = _table_buts.BK();
									pb.a(fadeColour);
								}
							}
						}
					}
					_focusOnline = true;
				} else if (_focusOnline) {
					for (int i = _pbuts.GetLowerBound(0), ia = _pbuts.GetUpperBound(0); i <= ia; i++) {
						for (int j = _pbuts.GetLowerBound(1), jb = _pbuts.GetUpperBound(1); j <= jb; j++) {
							var buttons = _pbuts[i, j]?.xu;
							if (buttons != null) {
								foreach (var pb in buttons) {
									ColourRGB? noColour = null;
									pb.a(noColour);
								}
							}
						}
					}
					_focusOnline = false;
				}
			}

			_animation_pic?.Update();
			// The reveal advances at twice DeltaSeconds and is clamped to 1, so it takes about
			// half a second. It pauses while the table is fading.
			if (_animation.HasSpread()) {
				if (_justFinishedCompetitionDataAccum < 1 && !_focusOnline) {
					_justFinishedCompetitionDataAccum += _layout.DeltaSeconds * 2;
					if (_justFinishedCompetitionDataAccum > 1) _justFinishedCompetitionDataAccum = 1;
				}
				if (!_focusOnline) _animation.GetSpread(false).c();
			}
		}

		public override void OnEvent(InputEvent inputEvent) {
			// Draws only for the Yc event, while trophy data exists and the tournament is valid.
			if (inputEvent == InputEvent.Yc && _justFinishedCompetitionData != null && GetTournament() != null) {
				var leftRightS = _justFinishedCompetitionMult.W;
				var topBottomS = _justFinishedCompetitionMult.H;
				var titleHeightIncludingAdsOffset = 0f;
				if (_table_button != null) {
					var refSizeH = _layout.ScreenMetrics.a().HalfWidth;
					// The offset is a fraction of half the screen width, and it shifts both the
					// trophy and the spread sideways.
					titleHeightIncludingAdsOffset = (refSizeH - _table_button.ag()) / refSizeH;
				}
				// The trophy box is centred on the screen and sized from the kind-and-tier
				// multiplier and the layout maximum scale, then nudged by 0.7% of screen height
				// per unit of the height multiplier.
				var trophyArea = DimensionExtensions.SetSizeAroundCenter2(_layout.ScreenMetrics.C(), 0.3f * leftRightS * _justFinishedCompetitionMaxScale.W, 0.22f * topBottomS * _justFinishedCompetitionMaxScale.H);
				var movedArea = DimensionExtensions.Translate(in trophyArea, -titleHeightIncludingAdsOffset * _layout.ScreenMetrics.a().HalfWidth, _layout.ScreenMetrics.a().H * 0.007f * topBottomS);
				_animation.DrawTrophy(_table_button?.Bn(), _justFinishedCompetitionData, in movedArea, false, _justFinishedCompetitionDataAccum);
				_animation.DrawSpread(_justFinishedCompetitionData.Kind, -titleHeightIncludingAdsOffset, 0, 0.87f * _justFinishedCompetitionMult.W * _justFinishedCompetitionMaxScale.W, 0.85f * _justFinishedCompetitionMult.H * _justFinishedCompetitionMaxScale.H, _justFinishedCompetitionDataAccum);
			}
		}

		public override bool HandleInput(in InputEvents.InputEvent input) { return false; }

		/// <summary>
		/// StartRound passes false and ContinueRound passes true. Both navigate to the screen
		/// reported back through their callback.
		/// </summary>
		private void StartRound() {
			var tournament = GetTournament();
			if (tournament == null) return;
			tournament.RecordResult(false, new Tournament.ScoreReporter(OnRoundStarted));
		}

		private void ContinueRound() {
			var tournament = GetTournament();
			if (tournament == null) return;
			tournament.RecordResult(true, new Tournament.ScoreReporter(OnRoundContinued));
		}

		private void AdvanceRound() {
			var tournament = GetTournament();
			if (tournament == null) return;

			// Results are refreshed before checking, and an incomplete round leaves the screen
			// unchanged.
			tournament.FillOtherGames(); RefreshStandings(); // make sure we have latest tournament results

			if (!tournament.IsGameComplete()) return; // can't advance yet

			// Advances only when a next round exists. It then relayouts, selects the first table,
			// and refreshes both tables.
			if (tournament.CurrentGameIndex < tournament.Games.Length - 1) {
				tournament.CurrentGameIndex++;
				base.Relayout();
				_table_button?.SetSelection(0, 1);
				RefreshGames(false, true);
				RefreshStandings();
			} else Log2.LogSuccess("Tournament is over.");
		}

		public override void OnState(ScreenId? screenId) {
			// The popup is shown before _game_button is cleared below, because it is reached
			// through that button.
			if (_doHighsUnlockedPopup) {
				_doHighsUnlockedPopup = false;
				_game_button?.J()?.A("Your trophy cabinet has been updated!", null, null, null, null, null, null);
			}

			// With these references cleared, later refresh calls hit their null guards and return.
			_game_button = null;
			_table_button = null;
			_table_buts = null;
			_table_rows = null;
			_startButton = null;
			_animation_pic = null;

			ReleasePictures();
		}

		private void ToggleTrophy() {
			// A label of "Show Games" means the trophy is visible, so this hides it. Otherwise
			// UpdateTrophy restores it.
			if (StringUtil.B(_startButton.U(), "Show Games")) {
				HideTrophy();
				_startButton?.B("Show Trophy");
			} else {
				UpdateTrophy();
				_startButton?.B("Show Games");
			}
		}

		private void OnBack() { GoBack(); }

		private void OnRoundStarted(ScreenId screenId) { base.GoTo(screenId, null); }
		private void OnRoundContinued(ScreenId screenId) { base.GoTo(screenId, null); }

		//
		// Member variables
		//
		readonly CabinetSession _model_tournament;
		readonly DisplayProfile _layout; 
		readonly ScreenHost _gameControl;
		readonly TrophyRenderer _animation;
		/// <summary>
		/// Index of the table shown in the games table. It persists across Attach calls and is
		/// validated there.
		/// </summary>
		int _currentTableViewed;
		Button _game_button;
		Button _table_button;
		GridControl _table_buts;
		/// <summary>
		/// Player cell containers indexed by round and seat.
		/// </summary>
		ButtonContainer[,] _pbuts;
		/// <summary>
		/// The first player avatar found during a refresh, which OnShow and OnHide update.
		/// </summary>
		SpeechBubble _animation_pic;
		/// <summary>
		/// Trophy size for the current kind and tier, times 3.2.
		/// </summary>
		Size _justFinishedCompetitionMult;
		/// <summary>
		/// Non-null only while a trophy is shown.
		/// </summary>
		UserCabinet.Trophy _justFinishedCompetitionData;
		/// <summary>
		/// Trophy reveal progress, from 0 to 1.
		/// </summary>
		float _justFinishedCompetitionDataAccum;
		Size _justFinishedCompetitionMaxScale;
		bool _doHighsUnlockedPopup;
		/// <summary>
		/// True while fade colours are applied to the player buttons.
		/// </summary>
		bool _focusOnline;
		Button _startButton;
		GridControl _table_rows;
	}
}
