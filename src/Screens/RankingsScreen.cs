/*
 * Shows a rankings table for one of two game-type slots and one of three periods, filled from
 * results fetched through AccountService. OnData sets up the columns, picks the starting slot from
 * the current multiplayer session, positions the widgets and draws whatever is cached. OnRedraw
 * fetches the current slot's tables at most once per RefreshSeconds, a period change fetches at
 * once, and a slot change only redraws from cache. Cell text, sorting and own-row lookup all read
 * the table chosen by GetCurrentTable. RefreshList and ApplySort call each other, and the first
 * parameter of RefreshList ends that loop.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using Account;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Utilities;
using Engine;

namespace Screens
{
	public class RankingsScreen : App.Menus.RankingsScreen
	{
		/// <summary>
		/// Sizes both tables and nextRefreshTimes; QueryRankings maps only slot indices 0 and 1 to
		/// a game type.
		/// </summary>
		public const int SlotCount = 2;

		private LaunchManager launchManager;
		private AccountScreens.AccountProvider accountProvider;
		private AccountScreens.ProfileProvider sessionProvider;

		/// <summary>
		/// Indexes tables and nextRefreshTimes; periodIndex picks the table field and the filter
		/// entry.
		/// </summary>
		private sbyte gameTypeIndex;
		private sbyte periodIndex;

		private readonly string[] gameTypeNames = new string[] { "Competitive", "Casual", "Custom" };

		private ModeTables[] tables;
		/// <summary>
		/// One per slot. GetCurrentTable and QueryRankings use these three fields for periodIndex
		/// 0, 1 and 2 respectively.
		/// </summary>
		private class ModeTables
		{
			public Messages.CountSummary CompetitiveTable;
			public Messages.CountSummary CasualTable;
			public Messages.CountSummary CustomTable;
		}

		/// <summary>
		/// Entries start at DateTime.MinValue, so the first OnRedraw for a slot fetches at once.
		/// </summary>
		private DateTime[] nextRefreshTimes;

		private const double RefreshSeconds = 300;

		private const int ColumnPosition = 0;
		private const int ColumnName = 1;
		private const int ColumnPlayed = 2;
		private const int ColumnWon = 3;
		private const int ColumnPlaced = 4;
		private const int ColumnLost = 5;
		private const int ColumnRanking = 6;
		private const int ColumnCount = 7;

		/// <summary>
		/// Null at first, so the first ApplySort always counts as a change of key.
		/// </summary>
		private AccountService.SortKey? lastSortKey;

		public RankingsScreen(ScreenHost e, LaunchManager f, AccountScreens.AccountProvider g, AccountScreens.ProfileProvider h) : base(e)
		{
			launchManager = f;
			accountProvider = g;
			sessionProvider = h;
			tables = new ModeTables[SlotCount];
			for (int i = 0; i < SlotCount; i++)
				tables[i] = new ModeTables();
			nextRefreshTimes = new DateTime[SlotCount];
		}

		public override void OnEvent(InputEvent e)
		{
		}

		public override void OnData(object e)
		{
			MainWindow?.Z();
			MainWindow?.Y();

			// Rows are selected by the layout value from DisplayInfo and hold one width per
			// column. The second row gives columns 2 to 5 zero width.
			int[,] f = new[,]
			{
				{ 8, 30, 14, 10, 10, 10, 18 },
				{ 18, 57, 00, 00, 00, 00, 25 },
				{ 9, 40, 12, 08, 08, 08, 15 },
				{ 8, 38, 12, 08, 08, 08, 18 },
				{ 8, 38, 12, 08, 08, 08, 18 },
			};

			MultiplayerSession2 g = sessionProvider?.Invoke();
			if (g == null)
				Log2.LogHint("No MP.");

			if (FilterButton != null)
			{
				FilterButton.SetStringArray(new[] { "This Month", "Last Month", "All Time" });
				FilterButton.SetValueWithFlag(periodIndex, OnPeriodChanged, false);
			}

			if (RankingsList != null)
			{
				RankingsList.A(true, false, false, true, 0, true);
				RankingsList.A(false, null, null, null, true, null, null, false, 0.9f, true, 0.9f, null, null, null);
				((Button) RankingsList).q();
				RankingsList.A(7);
				for (int m = 0; m < 7; m++)
					RankingsList.A(m, f[(int) DisplayInfo.A(DisplayProfile.Layout.Unset), m], true);
				RankingsList.A(0, TextRenderer.HorizontalAlign.Centre);
				RankingsList.A(1, TextRenderer.HorizontalAlign.None);
				RankingsList.A(6, TextRenderer.HorizontalAlign.Centre);
				RankingsList.A(2, TextRenderer.HorizontalAlign.Centre);
				RankingsList.A(3, TextRenderer.HorizontalAlign.Centre);
				RankingsList.A(4, TextRenderer.HorizontalAlign.Centre);
				RankingsList.A(5, TextRenderer.HorizontalAlign.Centre);
				RankingsList.A(0.7f, 0.7f, 1, 1, 1, 0.5f);
				RankingsList.A(0, 0.8f, 0.8f, 1, 1, 1, 0.5f);
				for (int n = 2; n <= 5; n++)
				{
					RankingsList.A(n, 0.8f, 0.8f, 1, 1, 1, 0.8f);
				}
				// The header row uses row index -1, which GetCellText treats as column titles.
				string[] h = new string[7];
				for (int o = 0; o < 7; o++)
					h[o] = GetCellText(-1, o);
				RankingsList.A(h);
			}

			if (WhichPanel != null)
				WhichPanel.A(SlotCount, -1, gameTypeNames);
			if (WhichButton != null)
				WhichButton.SetStrings(SlotCount, gameTypeNames);

			// Clamps a stale index before the session-based choice below can override it.
			if (gameTypeIndex < 0 || gameTypeIndex >= SlotCount)
				gameTypeIndex = 0;
			if (g == null || MultiplayerSession2.CanAutoRetry())
				gameTypeIndex = 0;
			else if (g.IsRankedOrCasualOrTest())
			{
				if (g.GetGameType() == NetworkMessages.GameType.Competitive)
					gameTypeIndex = 0;
				else if (g.GetGameType() == NetworkMessages.GameType.Casual)
					gameTypeIndex = 1;
			}

			MainWindow.aX();
			if (MultiplayerSession2.CanAutoRetry())
			{
				if (WhichButton?.n() == true && MainWindow != null && RankingsList != null)
				{
					if (FilterButton?.n() == true)
					{
						// Keeps the gap between the filter and the list after the filter is moved
						// under WhichButton. For example, a filter at 100 and a list at 130 give p
						// = -30, and tablet layouts widen that by 10 or 5 pixels.
						float p = FilterButton.aG() - RankingsList.aF();
						// On some devices the rankings table doesn't quite line up perfectly with the generating widget...
						if (DisplayInfo.A(DisplayProfile.Layout.Unset) == DisplayProfile.Layout.TabletPortrait)
							p += 10;
						else if (DisplayInfo.A(DisplayProfile.Layout.Unset) == DisplayProfile.Layout.TabletLandscape)
							p += 5;
						FilterButton.E(WhichButton.aD());
						RankingsList.SetTop(FilterButton.aG() + p);
					}
					else
						RankingsList.SetTop(WhichButton.aF());
				}

				WhichPanel?.at();
				WhichButton?.at();
				if (DeviceDetector.IsHybridDesktopOrOff() && RankingsList != null)
				{
					// The list is as wide as the window less 20, but never wider than 600.
					RankingsList.e(Math.Min(MainWindow.ad() - 20, 600));
					RankingsList.AlignRightEdge();
					FilterButton?.SetPositionRelativeTo(RankingsList, 0, 0);
				}
			}
			else
			{
				Log2.LogNoteQ(null);
			}

			// Draws from cached tables only. Before the first fetch the table is null and the list
			// is just cleared.
			RefreshList();

			if (DeviceDetector.IsHybridDesktopOrOff() || DeviceDetector.IsHybridTabletActive())
			{
				if (BackButton != null)
				{
					if (launchManager?.State?.CCV == true)
					{
						LaunchManager.ConfigureScreen(DisplayInfo, BackButton, true, true);
						if (((Button) RankingsList)?.n() ?? false)
						{
							LaunchManager.LayoutMetrics s = LaunchManager.GetLayoutMetrics(DisplayInfo);
							BackButton.H(MainWindow.aE() - s.Gap);
							RankingsList.SetHeightTo(BackButton.aD() - s.Gap);
						}
					}
					else if (MainWindow.A() && MainWindow.@as())
						BackButton.at();
					else
					{
						BackButton.AlignRightEdge();
						BackButton.H(MainWindow.aE() - MainWindow.aP() - 10);
					}
				}
			}
			MainWindow.A(launchManager?.State?.CCv == true, 0.1d, false, 1);
		}

		/// <summary>
		/// Returns null for a period outside 0 to 2 and when the slot lookup yields nothing.
		/// </summary>
		private Messages.CountSummary GetCurrentTable()
		{
			if (periodIndex == 0)
				return ArrayUtil.a(tables, gameTypeIndex, true, true)?.CompetitiveTable;
			else if (periodIndex == 1)
				return ArrayUtil.a(tables, gameTypeIndex, true, true)?.CasualTable;
			else if (periodIndex == 2)
				return ArrayUtil.a(tables, gameTypeIndex, true, true)?.CustomTable;
			else
			{
				Log2.LogNoteH(null);
				return null;
			}
		}

		/// <summary>
		/// e is true only when ApplySort calls in; it then skips sorting, selection restore and tab
		/// updates. f drops the remembered selection. The outer call saves the selection, sorts,
		/// which rebuilds the rows once, then rebuilds them again and restores the saved row, or
		/// scrolls to the player's own row if nothing was selected.
		/// </summary>
		private void RefreshList(bool e = false, bool f = false)
		{
			Messages.CountSummary g = GetCurrentTable();
			if (g != null && ArrayUtil.a(g.Tallies, false))
			{
				int? h = null;
				if (!f)
				{
					if (RankingsList?.L() > 0)
						h = RankingsList?.P();
				}
				if (!e)
					ApplySort();
				if (RankingsList != null)
				{
					RankingsList.J();
					// Each tally adds one row, and FillRow then colours it, using Limit as the
					// player's own rank.
					for (int j = 0; j < g.Tallies.Length; j++)
					{
						string[] k = new string[7];
						for (int m = 0; m < 7; m++)
						{
							k[m] = GetCellText(j, m);
						}
						int l = RankingsList.A(k, true);

						FillRow(g.Tallies[j], g.Limit, RankingsList, l);
					}
				}
				if (!e && !h.HasValue && GetOwnRowIndex() >= 0)
				{
					RankingsList.d(GetOwnRowIndex());
				}
				else if (!e && h.HasValue)
					RankingsList.GetText(h.Value);
			}
			else
				RankingsList?.J();
			if (!e)
			{
				WhichPanel?.A(gameTypeIndex, 0, 0);
				WhichButton?.SetSelection(gameTypeIndex, 0);
			}
		}

		/// <summary>
		/// Updates a row in a list box to view a MP user's rankings.
		/// </summary>
		/// <param name="e">Player's rankings statistic.</param>
		/// <param name="f">The "your" rank within the users rankings (at the end of the update).</param>
		/// <param name="g">List box.</param>
		/// <param name="h">Index of the row being updated.</param>
		public static bool FillRow(Messages.VoteTally e, int? f, ChatSource g, int h)
		{
			// The background blends by rank. Ranks below 20 set i = 1 - Rank/20 and j = 1, so Rank
			// 5 gives i = 0.75. Ranks 20 to 50 set j = 1 - (Rank-20)/31, so Rank 35 gives j ≈
			// 0.52. Higher ranks leave both at 0. A rank near the own rank lightens the row
			// through k, so a distance of 0 gives k = 1 and a distance of 3 gives k = 0.
			if (e == null || g == null)
			{
				Log2.LogNoteD(null);
				return false;
			}
			float i = 0;
			float j = 0;
			float k = 0;
			if (e.Rank < 20)
			{
				i = 1 - (e.Rank / 20f);
				j = 1;
			}
			else if (e.Rank < 20 + 31)
			{
				j = 1 - ((e.Rank - 20) / 31f);
			}
			if (f.HasValue)
			{
				int m = MathUtil.A(f.Value - e.Rank);
				if (m <= 3)
					k = 1 - (m / 3f);
			}
			Engine.ColourRGB n = MathUtil.A(Colour.Gossamer.a(2 / 10f),
				Colour.PurpleMountainsMajesty.a(2 / 10f).b(3 / 10f), i);
			Engine.ColourRGB o = MathUtil.A(Colour.SlateGray.a(2 / 10f).b(2 / 10f), n, j);
			Engine.ColourRGB p = o.a(k * 1 / 10f);
			g.A(h, p.B(2 / 5f), Renderer.StandardTexture.White);
			// The own row gets its own text colour, and rank 0 gets a different white from the
			// other rows.
			if (f.HasValue && e.Rank == f.Value)
			{
				g.A(h, Colour.ParisDaisy.b(7 / 10f).a(1 / 10f));
			}
			else
				g.A(h, e.Rank == 0 ? Colour.White : Colour.White1);

			return true;
		}

		/// <summary>
		/// Fetches one table for the current slot and period into ModeTables and then redraws. It
		/// returns false only when there is no set-up account, the slot is not 0 or 1, or the slot
		/// lookup fails. A fetch that yields no table still returns true and only shows its
		/// message.
		/// </summary>
		private bool QueryRankings()
		{
			NetworkAccount e = accountProvider?.Invoke()?.iJ;
			if (e?.IsUserSetup() != true)
			{
				Log2.LogStep("No account.");
				return false;
			}
			NetworkMessages.GameType f;
			if (gameTypeIndex == 0)
				f = NetworkMessages.GameType.Competitive;
			else if (gameTypeIndex == 1)
				f = NetworkMessages.GameType.Casual;
			else
			{
				Log2.LogNoteH(null);
				return false;
			}
			bool g = false;
			ModeTables h = ArrayUtil.a<ModeTables>(tables, gameTypeIndex, true, true);
			if (h == null)
			{
				RefreshList();
				return false;
			}
			if (!(window.aN()))
				window.c(null, "Updating...");
			string i = null;
			bool r = true;
			// Periods 0 and 1 call StartSession with opposite flag pairs, and period 2 calls
			// JoinSession. Each stores its result in the field GetCurrentTable reads for that
			// period.
			NetworkMessages.Room j = new NetworkMessages.Room(e.GetProgramName(), f, null);
			if (periodIndex == 0)
			{
				string k;
				h.CompetitiveTable = AccountService.StartSession(j, true, false, e.GetUserName(), g, out k);
				if (h.CompetitiveTable == null && StringUtil.a(k))
					i = k;
			}
			else if (periodIndex == 1)
			{
				string l;
				h.CasualTable = AccountService.StartSession(j, false, true, e.GetUserName(), g, out l);
				if (h.CasualTable == null && StringUtil.a(l))
					i = l;
			}
			else if (periodIndex == 2)
			{
				string m;
				h.CustomTable = AccountService.JoinSession(j, e.GetUserName(), g, out m);
				if (h.CustomTable == null && StringUtil.a(m))
					i = m;
			}
			window.ap();
			if (i != null)
			{
				Log2.LogStep(i);
				if (!(window.aN()))
					window.c(i);
			}
			RefreshList();
			return r;
		}
		
		/// <summary>
		/// Gets the list box index for "your" player.
		/// </summary>
		private int GetOwnRowIndex()
		{
			Messages.CountSummary e = GetCurrentTable();
			if (e == null)
				return -1;
			if (ArrayUtil.A(e.Tallies, false) || e.Limit == null)
				return -1;
			for (int f = 0; f < e.Tallies.Length; f++)
			{
				if (e.Tallies[f].Rank == e.Limit)
					return f;
			}
			return -1;
		}

		/// <summary>
		/// Turns the list's sort state into a SortKey, where 0 and 1 are the default order and its
		/// reverse. It sorts the tallies, then rebuilds the rows without re-sorting and clears the
		/// old selection when the key differs from lastSortKey.
		/// </summary>
		private void ApplySort()
		{
			Messages.CountSummary e = GetCurrentTable();
			if (e == null)
				return;
			if (ArrayUtil.A(e.Tallies, false))
				return;
			if (RankingsList == null)
				return;
			ChatSource.RankingTableState f = RankingsList.s();
			AccountService.SortKey g = AccountService.SortKey.Default;
			switch (f.CJZ)
			{
				case 0:
					g = AccountService.SortKey.Default;
					break;
				case 1:
					g = AccountService.SortKey.DefaultReversed;
					break;
				case 6:
					g = AccountService.SortKey.Rank;
					break;
				case 2:
					g = AccountService.SortKey.Score;
					break;
				case 3:
					g = AccountService.SortKey.Wins;
					break;
				case 4:
					g = AccountService.SortKey.Draws;
					break;
				case 5:
					g = AccountService.SortKey.Losses;
					break;
			}
			AccountService.SetSortOrder(e, g, f.CJz);

			bool h = false;
			AccountService.SortKey? j = lastSortKey;
			AccountService.SortKey k = g;
			if (!(j == k))
			{
				h = true;
				lastSortKey = g;
			}

			RefreshList(true, h);
		}

		/// <summary>
		/// Row -1 gives header titles. For data rows, Position shows Rank + 1, so Rank 0 shows
		/// "1.", and an index outside the tallies gives null.
		/// </summary>
		private string GetCellText(int e, int f)
		{
			if (e < 0)
			{
				switch (f)
				{
					case ColumnPosition:
						return "Pos.";
					case ColumnName:
						return "Name";
					case ColumnRanking:
						return "Ranking";
					case ColumnPlayed:
						return "Played";
					case ColumnWon:
						return "Won %";
					case ColumnPlaced:
						return "Placed %";
					case ColumnLost:
						return "Lost %";
					default:
						return null;
				}
			}
			else
			{
				Messages.CountSummary g = GetCurrentTable();
				if (g == null)
					return null;
				if (g.Tallies == null || e < 0 || e >= g.Tallies.Length)
					return null;
				Messages.VoteTally h = g.Tallies[e];
				switch (f)
				{
					case ColumnPosition:
						return (h.Rank + 1) + ".";
					case ColumnName:
						return h.Label;
					case ColumnPlayed:
						return h.Total + "";
					case ColumnWon:
						return h.YesPercentText();
					case ColumnPlaced:
						return h.RemainingPercentText();
					case ColumnLost:
						return h.NoPercentText();
					case ColumnRanking:
						return h.Count + "";
					default:
						return null;
				}
			}
		}

		/// <summary>
		/// Sets the next time before fetching, so a failed fetch also waits 300 seconds before
		/// retrying for this slot.
		/// </summary>
		public override void OnRedraw()
		{
			if (DateTime.Now >= nextRefreshTimes[gameTypeIndex])
			{
				nextRefreshTimes[gameTypeIndex] = DateTime.Now.AddSeconds(RefreshSeconds);
				if (!(QueryRankings()) && !(window.aN()))
					window.b(null, "Could not get the rankings.\n\nPlease check your internet connection or try again later.\n\nMore information may be available in the logs in the \"About\" section.");
			}
		}

		/// <summary>
		/// Returns false for buttons it does not handle. A list click sorts only when the snapshot
		/// is linked.
		/// </summary>
		public override bool OnCommand(Button e, Button.ButtonSnapshot f)
		{
			if (e.aX())
				Close();
			else if (e.ax())
				ShowInfo();
			else if (e == BackButton)
				Close();

			else if (e == RankingsList)
			{
				if (f.IsLinked)
					ApplySort();
			}
			else if (e == WhichPanel)
				SelectGameType((sbyte) WhichPanel.by());
			else if (e == WhichButton)
				SelectGameType((sbyte) WhichButton.GetSelection());
			else
				return false;
			return true;
		}

		/// <summary>
		/// Only redraws from cache. A slot never fetched still has its MinValue time, so the next
		/// OnRedraw fetches it.
		/// </summary>
		private void SelectGameType(sbyte e)
		{
			if (MultiplayerSession2.GetNetworkEnabled() == false)
				Log2.LogNoteH(null);
			if (gameTypeIndex == e)
				return;
			gameTypeIndex = e;
			RefreshList();
		}

		private void ShowInfo()
		{
			AccountScreen.ShowRankingsInfo(DisplayInfo, window);
		}

		private void Close()
		{
			window.A();
		}

		/// <summary>
		/// Fetches at once without resetting the slot's refresh timer.
		/// </summary>
		private void OnPeriodChanged(Button e)
		{
			periodIndex = e.GetSByte();
			QueryRankings();
		}
	}
}
