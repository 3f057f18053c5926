/*
 * Builds a help window that shows one of two views, chosen by the flag set through SetTipsMode
 * before AcceptInput runs. In tips mode, LoadTips parses a tips file into titled entries and
 * AcceptInput lays them out as toggle buttons in two columns, each wired through a TipSelector to
 * ShowTip, which opens a popup with that entry's text. Otherwise a details box shows the
 * how-to-play text, read once and cached. OnRestart clears all cached state so the next build
 * reloads from the files.
 */
using System.Collections.Generic;
using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Utilities;

namespace Screens
{
	public class TipsWindow : ButtonScreenBase
	{
		public TipsWindow (HeartsGame game, GameScreen screen, ScreenId id) : base (game, screen, id)
		{
		}

		/// <summary>
		/// Read only by AcceptInput, so it must be set before the grid is built.
		/// </summary>
		internal void SetTipsMode (bool showTips)
		{
			this.showTips = showTips;
		}

		private DetailsBox detailsBox;

		private Button lastTipButton;

		private string howToPlayText;

		private class TipEntry
		{
			public string Title;

			public List<string> Lines;
		}

		/// <summary>
		/// Null means not yet loaded; an empty list means loading was tried and found nothing, so
		/// LoadTips does not retry until OnRestart.
		/// </summary>
		private List<TipEntry> tips;

		private bool showTips = false;

		internal override int GetIndex ()
		{
			return 2;
		}

		internal override bool AcceptInput (ButtonGrid grid)
		{
			if (showTips) {
				LoadTips ();
				// The five-entry table is indexed by the display profile's layout value, so that
				// value must stay within 0 to 4.
				float columnWidth = new float[]{ 250f, 250f, 250f, 280f, 250f} [(int)((DisplayProfile)Handle).A (DisplayProfile.Layout.Unset)];
				ButtonGrid panel = grid.AddSubGrid (0, 0, 1, 3, ButtonGrid.FixedWidth (columnWidth * 2f + 20f));
				panel.SetBackdropColour ("StdWinBack", null, false, new Engine.Margin (0f, 0f));
				panel.SetLargePadding ();
				panel.SetCellPadding (6f);
				panel.AddTextButton (0, 0, "Tips & Tricks".ToUpper (), "MWIN_TEXBUT_NONE", "Main", "Heading3", null, null, null);
				// Rounds up for two columns: 5 tips give 5/2 = 2, then 2*2 < 5 bumps it to 3 rows.
				int rowCount = ListUtil.CountOrZero (tips, false) / 2;
				if (rowCount * 2 < ListUtil.CountOrZero (tips, false)) {
					rowCount++;
				}
				ButtonGrid tipGrid = panel.AddSubGrid (0, 1, 2, rowCount, null);
				tipGrid.SetCellPadding (5f);
				for (int row = 0; row < rowCount; row++) {
					tipGrid.SetRowPixels (row, 25f + tipGrid.CellPadding.Vertical);
				}
				int column = 0;
				ButtonGrid.CellOptions cellOptions = ButtonGrid.FixedWidth (columnWidth);
				// After the loop this holds the button for the final tip, which OnLeave adjusts.
				lastTipButton = null;
				for (int index = 0; index < ListUtil.CountOrZero (tips, false); index++) {
					// Each button gets its own selector so its callback carries its own index
					// rather than the loop variable.
					TipSelector selector = new TipSelector ();
					selector.Owner = this;
					selector.Index = index;
					// Tips fill left then right: index 4 lands in column 0, row 2.
					lastTipButton = tipGrid.AddToggleButton (column, index / 2, tips [index].Title, new Button.ListSource2 (selector.OnSelected), "MWIN_TEXBUT_DEFAULT", "Main", "Small2", null, false, false, cellOptions)?.Button;
					lastTipButton?.Suspend ();
					column++;
					if (column == 2)
						column = 0;
				}
				Button credit = panel.AddTextButton (0, 2, "Tips courtesy of 'cardsharp77' from the game's forums.", "MWIN_TEXBUT_NONE", "Main", "Small", null, null, null)?.Button;
				credit?.n (0.6f);
				credit?.N (credit.F (true) * 0.8f);
				grid.SetRowAuto (0);
				grid.SetColumnAuto (0);
				((ScreenBase)this).FindWindow (true).Z ();
			} else {
				grid.SetRowStars (0, 1f);
				detailsBox = (grid.AddTextInputButton (0, 0, null, "MWIN_TEXBUT_DEFAULT", "Main", "Buttons", null, null, null)?.Button as DetailsBox);
				detailsBox.A (1, Engine.Colour.SlateGray, 1f, 1.2f);
				detailsBox.A (2, Engine.Colour.BlueA2, 1f, 0.9f);
				detailsBox.A (Engine.Colour.Black, 0.8f);
				((Button)detailsBox).A (TextRenderer.HorizontalAlign.None);
				detailsBox.A (GetHowToPlayText ());
			}
			App.Menus.MainMenuScreen.AddBackButton ((DisplayProfile)Handle, grid, 1, new Button.ListSource2 (Unload), 0, "Back");
			return true;
		}

		internal override void OnLeave ()
		{
			// Only with an odd tip count, where the final button sits alone in column 0 of the
			// last row.
			if (lastTipButton != null && ListUtil.CountOrZero (tips, false) / 2 * 2 != ListUtil.CountOrZero (tips, false)) {
				float[] widths = new float[]{ 100f, 150f, 150f, 160f, 120f };
				lastTipButton.SetWidthProp (widths [(int)((DisplayProfile)Handle).A (DisplayProfile.Layout.Unset)]);
				lastTipButton.AlignRightEdge ();
			}
		}

		internal override void OnRelease ()
		{
		}

		private string GetHowToPlayText ()
		{
			if (howToPlayText == null) {
				howToPlayText = FileStore.c (ResourcePaths.HowToPlayPath);
			}
			return howToPlayText;
		}

		private void LoadTips ()
		{
			// Skips reparsing when entries are already cached.
			if (tips != null)
				return;
			tips = new List<TipEntry> ();
			string text = FileStore.c (ResourcePaths.TipsPath);
			if (text == null)
				return;
			string[] lines = text.Split ('\n');
			if (ArrayUtil.IsNullOrEmpty (lines, false))
				return;
			howToPlayText = null;
			TipEntry current = null;
			foreach (string line in lines) {
				// A line starting with the marker opens a new entry titled by that line with the
				// marker text removed; following lines become its body until the next marker.
				if (line.StartsWith ("<1<")) {
					if (current != null) {
						tips.Add (current);
						current = null;
					}
					current = new TipEntry () {
						Title = line.Replace ("<1<", ""),
						Lines = new List<string> ()
					};
				} else if (current != null) {
					current.Lines.Add (line);
				} else {
					// Lines before the first marker belong to no entry and are only logged.
					Log2.LogHint ("Ignoring text: " + line);
				}
			}
			if (current != null) {
				tips.Add (current);
			}
		}

		private void ShowTip (int index)
		{
			if (!ListUtil.IsValidIndex (tips, index, true, true))
				return;
			TipEntry tip = tips [index];
			string body = "";
			foreach (string line in tip.Lines) {
				body = body + line + "\n";
			}
			// Drops the newline appended after the last line, along with any trailing blank lines.
			body = body.TrimEnd ('\n');
			ViewInfo.A (tip.Title, null, body, "StdButtonBack", 400f, 300f, 1, 0, false, null);
			((Button)ViewInfo.aL ()).A (TextRenderer.HorizontalAlign.None);
		}

		internal override void OnRestart ()
		{
			detailsBox = null;
			lastTipButton = null;
			howToPlayText = null;
			tips = null;
		}

		/// <summary>
		/// Binds one tip index to the window for a button callback.
		/// </summary>
		private sealed class TipSelector
		{
			public int Index;

			public TipsWindow Owner;

			internal void OnSelected ()
			{
				Owner.ShowTip (Index);
			}
		}
	}
}
