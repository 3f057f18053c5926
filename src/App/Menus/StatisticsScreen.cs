/*
 * Shows game statistics for a chosen set of game records, filtered by a date range, a calendar
 * month, a calendar year or the last N games, as a two-column totals grid, a per-player ranking
 * grid, a bar chart and, with enough points, a smoothed line chart drawn over it. Attach builds
 * the widgets and OnShow lays the chart widgets over a placeholder panel. OnEnter clamps the saved
 * selections and then calls FilterGameTypes, which loads records of the selected game type only
 * when that type differs from lastShownGameType and then runs BuildBarStatistics. That pipeline
 * runs in a fixed order: range fields, then filteredGames, then player groups, totals, ranking and
 * chart. All selections live in the game state preferences, and OnState drops the widget
 * references and resets lastShownGameType so that the next entry reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using App.Core;
using App.Widgets;
using Game;
using Utilities;
using static App.Cameras.GameStatistics;

namespace App.Menus
{

	public class StatisticsScreen : ScreenBase
	{
		/// <summary>
		/// Number of statistics rows; it matches the entries in kShowTypeDescriptions and the
		/// values of ShowType.
		/// </summary>
		private const int kNumShowTypes = 11;
		/// <summary>
		/// Used as both the row and column count of the 3x3 sub-grid that holds the selectors, the
		/// two grids and the chart panel.
		/// </summary>
		private const int kNumShowTypeButtons = 3;
		/// <summary>
		/// Row labels indexed by ShowType value, so their order must follow the enum exactly.
		/// </summary>
		private readonly string[] kShowTypeDescriptions = new string[]
		{
			"Games Played",
			"Games Won",
			"Won %",
			"Games Placed",
			"Placed %",
			"Games Lost",
			"Lost %",
			"Game Points %",
			"Hands Played",
			"Times Shot the Moon",
			"Shooting Percentage"
		};
		/// <summary>
		/// Row index in the BarStatistics grid and the value stored in Prefs.statisticsShowType,
		/// which OnEnter clamps to 0..10 before any cast.
		/// </summary>
		[System.Reflection.Obfuscation]
		private enum ShowType : sbyte
		{
			NumGamesPlayed,
			NumGamesWon,
			PercGamesWon,
			NumGamesPlaced,
			PercGamesPlaced,
			NumGamesLost,
			PercGamesLost,
			PercPointsPerGame,
			NumHandsPlayed,
			NumTimesYouShot,
			PercTimesYouShot
		}
		
		/// <summary>
		/// Item count for BarFontRange in Range mode, one per DateRange value.
		/// </summary>
		private const sbyte kNumDateRangeButtons = 5;
		/// <summary>
		/// Stored in Prefs.statisticsShowDateRange, clamped to 0..4; CalculateFilteringDateRange
		/// maps each value to a start date and a chart bucket count.
		/// </summary>
		[System.Reflection.Obfuscation]
		private enum DateRange : sbyte
		{
			Last7Days,
			Last30Days,
			Last52Weeks,
			Last60Months,
			AllTime
		}
		
		/// <summary>
		/// Item count passed to SetItems in Games mode; OnEnter clamps
		/// Prefs.statisticsShowGameRange to 0..3.
		/// </summary>
		private const sbyte kNumGameRangeButtons = 4;
		/// <summary>
		/// CalculateFilteringDateRange maps each value to the number of most recent games kept.
		/// </summary>
		[System.Reflection.Obfuscation]
		private enum GameRange : sbyte
		{
			LastGame,
			Last10Games,
			Last50Games,
			Last100Games,
			Last200Games
		}
		
		private const sbyte kNumGameTypeSets = 4;
		/// <summary>
		/// Index of the BarGameType drop-down; FilterGameTypes maps each value to the GameType it
		/// loads.
		/// </summary>
		[System.Reflection.Obfuscation]
		private enum GameTypeSet : sbyte
		{
			LocalGames,
			OnlinePublicGames,
			OnlinePrivateGames
		}
		
		/// <summary>
		/// Chooses which of the four filter modes applies; stored in
		/// Prefs.statisticsShowDateSelection, clamped to 0..3, and its names fill the range-type
		/// list button.
		/// </summary>
		[System.Reflection.Obfuscation]
		private enum RangeType : sbyte
		{
			Range,
			Month,
			Year,
			Games
		}

		/// <summary>
		/// Read from the preferences on every access, so a value stored by ChangeRangeType is seen
		/// by the next call without any cached copy.
		/// </summary>
		private RangeType rangeType { get { return (RangeType)game.GetGameState(true).Prefs.statisticsShowDateSelection; } }
		
		/// <summary>
		/// Number of months or years offered; entry i means i months or years before the current
		/// one.
		/// </summary>
		private const int kMonthOrYearLimit = 6;
		/// <summary>
		/// Below this many datapoints the trend line chart is hidden.
		/// </summary>
		private const int kMinSummaryChartPoints = 6;
		private static readonly ColourRGB BarGraphColor;
		private static readonly ColourRGB BarGraphColorDark;
		private static readonly ColourRGB BarGraphColorLight;
		private static readonly ColourRGBA BarGrayBackdrop;
		private static readonly ColourRGBA BarGreenHighlight;

		private HeartsForm form;
		private HeartsGame game;
		private GameScreen gameScreen;
		private WindowManager windowManager;
		private Button BarGameType;
		private Button BarFontRange;
		private GridControl BarStatistics;
		private GridControl BarPlayers;
		private ChartView BarStatsChart;
		private ChartView BarStatsSummaryChart;
		private Button BarStatsChartPanel;
		private Button BarStatsNoDataLabel;
		/// <summary>
		/// GameTypeSet index currently loaded into the play mode; -1 means nothing loaded and
		/// forces the next FilterGameTypes to reload.
		/// </summary>
		private int lastShownGameType;
		/// <summary>
		/// Null when there are no records or none pass the filter; every consumer checks for that.
		/// </summary>
		private List<GameRecord> filteredGames;
		private List<PlayerGroup> filteredPlayerData;
		/// <summary>
		/// Inclusive bounds of the date filter; null means unbounded, and a set begin with a null
		/// end means through today.
		/// </summary>
		private CalendarDate? DateRangeBegin;
		private CalendarDate? DateRangeEnd;
		/// <summary>
		/// Number of chart buckets in the date-based modes, set by CalculateFilteringDateRange.
		/// </summary>
		private int BarFontRangeEnd;
		/// <summary>
		/// Number of most recent games kept in Games mode; null in the other modes.
		/// </summary>
		private int? GameRangeFontRange;
		/// <summary>
		/// Totals behind the value column of the BarStatistics grid.
		/// </summary>
		private StatsTotals statisticsData;
		
		public StatisticsScreen( HeartsGame p_game, GameScreen ao, ScreenId af ) : base( ao, af )
		{
			game = p_game;
			gameScreen = ao;
			form = game.GetProgram();
			windowManager = gameScreen.GetWindow();
			lastShownGameType = -1;
		}
		
		public bool CanRefresh()
		{
			return true;
		}
		
		public void TryLoad()
		{
		}
	
		/// <summary>
		/// Large layouts are chosen on hybrid desktop or active tablet; the Transfer note and its
		/// close action appear only when AchievementManager allows award transfer.
		/// </summary>
		public override ScreenBase.SetupData GetSetup()
		{
			bool isLarge = DeviceDetector.IsHybridDesktopOrOff() || DeviceDetector.IsHybridTabletActive();
			
			return new ScreenBase.SetupData()
			{
				AnimateOpen = false,
				PosX = 3,
				PosY = isLarge ? 3 : 1,
				LeftText = "Statistics",
				ButtonText = "MWIN_TEXBUT_NONE",
				HeaderText = isLarge ? null : "Back",
				NoteText = AchievementManager.CanTransferAwards() ? "Transfer" : null,
				CloseAction = AchievementManager.CanTransferAwards() ? new System.Action(Message_Transfer) : null
			};
		}
		
		/// <summary>
		/// Builds the layout and returns false if a sub-grid cannot be created. The charts and the
		/// no-data label are added to the window's buttons instead of the grid, so OnShow must copy
		/// the placeholder panel's bounds onto them.
		/// </summary>
		public override bool Attach( ButtonGrid p_displayPortalPart0 )
		{
			bool showTaskBar = DeviceDetector.IsHybridDesktopOrOff() || DeviceDetector.IsHybridTabletActive();
			
			const float kBarFontRangeButtonWidth = 20;
			const float kAvatarSideDimension = 3;
			const float kBarFontRangeButtonMargin = 10;
			const float kAvatarTextMargin = 5;
			const float kBarGraphLabelRightGap = 2;
			const float kNoDataLabelWidth = 130;
			const float kTextButtonWidth = 170;
			// Height of the back-button row on large layouts: 20 + 3 + 3 = 26 pixels.
			float buttonWidth = kBarFontRangeButtonWidth + kAvatarSideDimension + kAvatarSideDimension;
			p_displayPortalPart0.SetLargePadding();
			p_displayPortalPart0.SetColumnStars( 0, 0.5f );
			p_displayPortalPart0.SetColumnPixels( 1, 630 );
			p_displayPortalPart0.SetColumnStars( 2, 0.5f );
			p_displayPortalPart0.SetRowStars( 0, 1 );
			if (showTaskBar)
			{
				p_displayPortalPart0.SetRowPixels( 1, kBarFontRangeButtonMargin );
				p_displayPortalPart0.SetRowPixels( 2, (showTaskBar ? buttonWidth : 0) );
			}
			ButtonGrid barDisplayPortal;
			barDisplayPortal = p_displayPortalPart0.AddSubGrid( 1, 0, kNumShowTypeButtons, kNumShowTypeButtons, null );
			if (barDisplayPortal == null)
			{
				return false;
			}
			barDisplayPortal.SetLargePadding();
			barDisplayPortal.SetSmallCellPadding();
			barDisplayPortal.SetRowStars( 0, 1 );
			barDisplayPortal.SetRowPixels( 1, kBarGraphLabelRightGap - 3 );
			barDisplayPortal.SetRowPixels( 2, kNoDataLabelWidth );
			barDisplayPortal.SetColumnPixels( 0, kTextButtonWidth );
			barDisplayPortal.SetColumnStars( 1, 0.6f );
			barDisplayPortal.SetColumnStars( 2, 0.4f );
			barDisplayPortal.SetBackdropColour( "Back2", null, false, null );
			ButtonGrid barStatistics_Temp;
			// One column of five rows: row 0 holds the range-type list, row 2 BarFontRange and row
			// 4 BarGameType, with rows 1 and 3 as spacers.
			barStatistics_Temp = barDisplayPortal.AddSubGrid( 0, 0, 1, 5, null );
			if (barStatistics_Temp == null)
			{
				return false;
			}
			barStatistics_Temp.SetRowPixels( 0, 20 );
			barStatistics_Temp.SetRowPixels( 1, 5 );
			barStatistics_Temp.SetRowStars( 2, 0.625f );
			barStatistics_Temp.SetRowPixels( 3, 10 );
			barStatistics_Temp.SetRowStars( 4, 0.375f );
			barStatistics_Temp.SetColumnStars( 0, 1 );
			barStatistics_Temp.SetCellPadding( 0, 0, kAvatarTextMargin, 0 );

			// Starts at the saved range type. ChangeRangeType stores a pick, and
			// OnRangeTypeChanged refills BarFontRange and reruns the pipeline; that method reads
			// rangeType from the preferences, so it sees the new mode only once the pick has been
			// stored.
			barStatistics_Temp.AddListCallbackButton<sbyte>( 0, 0, EnumNameHelper.GetNames( typeof(RangeType), false ),
				game.GetGameState(true).Prefs.statisticsShowDateSelection, new Button.ButtonCallback( ChangeRangeType ),
				"MWIN_TEXBUT_DEFAULT", "Main", "Small", null, new Button.ListSource2( OnRangeTypeChanged ),
				ButtonGrid.FixedWidth( kTextButtonWidth - 5 ), false );

			// Choosing an item reruns the whole pipeline; the null-conditional leaves the field
			// null if creation fails, and later methods check for that.
			BarFontRange = barStatistics_Temp.AddDropDownButton( 0, 2, null, null, null, -1, "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, new Button.ListSource2( BuildBarStatistics ), null )?.Button;
			BarGameType = barStatistics_Temp.AddDropDownButton( 0, 4, null, null, null, -1, "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, new Button.ListSource2( FilterGameTypes ), null )?.Button;

			BarStatistics = (GridControl)(object)barDisplayPortal.AddCustomButton( 1, 0, null, null, null, null, null, "Main", "Small", null, new Button.ListSource2( ChangeShowType ), null )?.Button;
			BarPlayers = (GridControl)(object)barDisplayPortal.AddCustomButton( 2, 0, null, null, null, null, null, "Main", "Small", null, new Button.ListSource2( ChangePlayerSelection ), null )?.Button;

			// Placeholder panel spanning three columns; only its bounds are used, by OnShow, to
			// place the charts and the no-data label.
			BarStatsChartPanel = barDisplayPortal.AddTextButton( 0, 2, null, "Back3", "Main", "Buttons", null, null, new ButtonGrid.CellOptions() { ColumnSpan = 3 } )?.Button;
			// Created with a placeholder 100x100 dimension; the real bounds are set in OnShow.
			BarStatsChart = FindWindow(true).GetButtons().AddChart( "GraphId", "MWIN_TEXBUT_NONE", new Dimension( 0f, 0f, 100f, 100f ) );
			BarStatsSummaryChart = FindWindow(true).GetButtons().AddChart( "Graph2Id", "MWIN_TEXBUT_NONE", new Dimension( 0f, 0f, 100f, 100f ) );
			BarStatsNoDataLabel = FindWindow(true).GetButtons().AddLabel( "NoDataTextId", Button.ButtonKind.Label, "MWIN_TEXBUT_NONE", "NOT ENOUGH DATA", new Dimension( 0f, 0f, 100f, 100f ) );
			BarStatsChart.SetOpacity( 0.7f );
			BarStatsChart.SetBackground( Colour.Black, 0.6f );

			// Large layouts get an explicit back button whose callback goes back; otherwise the
			// window's context handler does the same through OnWindowBack.
			if (showTaskBar)
			{
				MainMenuScreen.AddBackButton( (DisplayProfile)form, p_displayPortalPart0, 2, new Button.ListSource2( RefreshBase ), 1, "Back" );
			}
			else
			{
				FindWindow(true).SetContextHandler( new Button.ContextHandler( OnWindowBack ) );
			}
			return true;
		}

		public override void OnEnter( object e )
		{
			// Without game state or both grids nothing can be filled, so the method logs and
			// leaves the screen unpopulated.
			if (game?.GetGameState(true) == null || BarStatistics == null || BarPlayers == null)
			{
				Log2.LogNoteR(null);
				return;
			}
			// Clamping keeps the enum casts and list selections below inside their item lists,
			// even if stored preferences are out of range.
			MathUtil.Clamp( ref game.GetGameState(true).Prefs.statisticsShowDateSelection, (sbyte)0, (sbyte)3 );
			MathUtil.Clamp( ref game.GetGameState(true).Prefs.statisticsShowDateRange, (sbyte)0, (sbyte)4 );
			MathUtil.Clamp( ref game.GetGameState(true).Prefs.statisticsShowGameRange, (sbyte)0, (sbyte)3 );
			MathUtil.Clamp( ref game.GetGameState(true).Prefs.statisticsGameTypeFilter, (sbyte)0, (sbyte)2 );
			MathUtil.Clamp( ref game.GetGameState(true).Prefs.statisticsShowType, (sbyte)0, (sbyte)10 );
			
			if (BarGameType != null)
			{
				BarGameType.ResetList();
				// The saved filter must be selected here, because FilterGameTypes reads the
				// drop-down selection, not the preference.
				BarGameType.SetItems( 3, 3, EnumNameHelper.GetNames( typeof(GameTypeSet), false ) );
				BarGameType.Select( (int)game.GetGameState(true).Prefs.statisticsGameTypeFilter, (sbyte)0, (sbyte)0 );
			}
			if (BarFontRange != null)
			{
				BarFontRange.ResetList();
				// Fills BarFontRange for the current mode before any data is loaded.
				FilterGameStatistics();
			}
			
			BarStatistics.SetOptions( false, true, false, true, (sbyte)0, false, null );
			BarStatistics.SetStyle( true, 2f, 2f, 0f, false, null, null, true, 1f, true, null, null, null, null );
			BarStatistics.SetColumnCount( 2 );
			if (DeviceDetector.IsHybridPhoneActive())
			{
				BarStatistics.SetSizing( GridControl.ColumnSizeMode.Fill, null, null );
			}
			else
			{
				// Phones let the grid fill its space; elsewhere it gets one fixed row for each of
				// the 11 statistics.
				BarStatistics.SetSizing( GridControl.ColumnSizeMode.FixedRows, kNumShowTypes, null );
			}
			BarStatistics.SetColumnWidth( 0, 80, true );
			BarStatistics.SetColumnWidth( 1, 20, true );
			BarStatistics.SetColumnAlignment( 0, TextRenderer.HorizontalAlign.None );
			BarStatistics.SetColumnAlignment( 1, TextRenderer.HorizontalAlign.Centre );
			BarPlayers.SetOptions( false, true, false, false, (sbyte)0, false, null );
			BarPlayers.SetStyle( true, 2f, 2f, 0f, false, null, null, true, 1f, true, null, null, null, null );
			BarPlayers.SetColumnCount( 2 );
			BarPlayers.SetSizing( GridControl.ColumnSizeMode.Scroll, null, null );
			BarPlayers.SetColumnAlignment( 0, TextRenderer.HorizontalAlign.None );
			BarPlayers.SetColumnAlignment( 1, TextRenderer.HorizontalAlign.Right );
			BarPlayers.SetColumnWidths( new int[]{70,30} );
			// Loads records for the selected type if needed and runs the pipeline that fills both
			// grids and the chart.
			FilterGameTypes( );
			
			FindWindow(true).PlaySound( game.GetModules().Sounds.PageOpen, 0.1, false, 1f, false );
		}
		
		public override void OnShow()
		{
			// OnShow runs positioning only; if any overlay widget is missing it logs and skips it.
			if (BarStatsNoDataLabel == null || BarStatsChartPanel == null || BarStatsChart == null)
			{
				Log2.LogNoteR(null);
				return;
			}
			var statsNDL = BarStatsNoDataLabel;
			Dimension nci = BarStatsChartPanel.GetBounds();
			statsNDL.SetBounds( in nci );
			var statsC = BarStatsChart;
			nci = BarStatsChartPanel.GetBounds();
			// The bar chart is inset from the panel by fixed edge margins, while the no-data label
			// covers the whole panel.
			Dimension dimension_1 = DimensionExtensions.DeflateByEdges( in nci, 30f, 15f, 12f, 5f );
			statsC.SetBounds( in dimension_1 );
			var statsSummary = BarStatsSummaryChart;
			if (statsSummary == null) { return; }
			// The summary chart takes the bar chart's bounds exactly, so the trend line is drawn
			// over the bars.
			nci = BarStatsChart.GetBounds();
			statsSummary.SetBounds( in nci );
		}

		/// <summary>
		/// Rebuilds all 11 rows as label plus value text from statisticsData, colours both columns
		/// and reselects the saved show type. Values can be null text when the totals had no usable
		/// games.
		/// </summary>
		private void BuildBarStatisticsHeader()
		{
			if (BarStatistics == null)
			{
				Log2.LogNoteR(null);
				return;
			}

			BarStatistics.ClearRows();
			for (int i = 0; i < kNumShowTypes; i++)
			{
				BarStatistics.AddRow( new string[] { BarStatisticsNumberStringForUserDataAndType( i, 0 ), BarStatisticsNumberStringForUserDataAndType( i, 1 ) }, true );
			}
			
			for (int i = 0; i < kNumShowTypes; i++)
			{
				BarStatistics.SetCellColour( i, 0, new ColourRGBA?(BarGrayBackdrop) );
				BarStatistics.SetCellColour( i, 1, new ColourRGBA?(BarGreenHighlight) );
			}
			BarStatistics.SelectRow( (int)game.GetGameState(true).Prefs.statisticsShowType, (sbyte)1, false, (sbyte)0 );
		}

		/// <summary>
		/// The order matters: the range fields feed CalculateFilteredGames, whose filteredGames
		/// feeds the grouping, the totals and the chart, and the sort must run before
		/// FilterStatistics lists the groups.
		/// </summary>
		private void BuildBarStatistics()
		{
			CalculateFilteringDateRange();
			filteredGames = CalculateFilteredGames();
			PopulateFilteredPlayerData();
			SortSurroundingPlayersData();
			CalculateStatisticsTotals();
			FilterStatistics();
			FilterChart();
		}

		/// <summary>
		/// With move 0 it returns the label for row flee, with move 1 that row's value text from
		/// statisticsData; any other move or an out-of-range flee gives null.
		/// </summary>
		private String BarStatisticsNumberStringForUserDataAndType( int flee, int move )
		{
			if (move == 0)
			{
				if (flee >= 0 && flee < kNumShowTypes)
				{
					return kShowTypeDescriptions[flee];
				}
			}
			else if (move == 1)
			{
				switch ((ShowType)flee)
				{
					case ShowType.NumGamesPlayed: return statisticsData.GamesPlayedText;
					case ShowType.NumGamesWon: return statisticsData.GamesWonText;
					case ShowType.PercGamesWon: return statisticsData.PercentWonText;
					case ShowType.NumGamesPlaced: return statisticsData.GamesPlacedText;
					case ShowType.PercGamesPlaced: return statisticsData.PercentPlacedText;
					case ShowType.NumGamesLost: return statisticsData.GamesLostText;
					case ShowType.PercGamesLost: return statisticsData.PercentLostText;
					case ShowType.PercPointsPerGame: return statisticsData.PointsPerGameText;
					case ShowType.NumHandsPlayed: return statisticsData.HandsPlayedText;
					case ShowType.NumTimesYouShot: return statisticsData.TimesShotText;
					case ShowType.PercTimesYouShot: return statisticsData.ShootingPercentageText;
				}
			}
			return null;
		}

		private void ChangePlayerSelection()
		{
		}
		
		/// <summary>
		/// Only the chart and the ranking depend on the show type, so the totals are not
		/// recomputed; the sort runs before FilterStatistics because rows are added in list order.
		/// </summary>
		private void ChangeShowType()
		{
			game.GetGameState(true).Prefs.statisticsShowType = (sbyte)BarStatistics.GetSelectedRow();
			FilterChart();
			SortSurroundingPlayersData();
			FilterStatistics();
		}

		private void OnRangeTypeChanged()
		{
			FilterGameStatistics();
			BuildBarStatistics();
		}
		
		/// <summary>
		/// Resets all range fields, then sets them for the current mode. For Last7Days the begin is
		/// today minus 6 days, which with today makes 7 days and 7 buckets. AllTime leaves the
		/// begin null and uses 100 buckets.
		/// </summary>
		private void CalculateFilteringDateRange()
		{
			DateRangeBegin = null;
			DateRangeEnd = null;
			GameRangeFontRange = null;
			if ((sbyte)rangeType == (sbyte)RangeType.Range)
			{
				switch ((DateRange)game.GetGameState(true).Prefs.statisticsShowDateRange)
				{
					case DateRange.Last7Days:
						DateRangeBegin = CalendarDate.Today().AddDays(-6);
						BarFontRangeEnd = 7;
						break;
					case DateRange.Last30Days:
						DateRangeBegin = CalendarDate.Today().AddDays(-29);
						BarFontRangeEnd = 30;
						break;
					case DateRange.Last52Weeks:
						// Today minus 363 days, plus today, spans 364 days, which is 52 × 7, so
						// the 52 buckets are one week each.
						DateRangeBegin = CalendarDate.Today().AddDays(-363);
						BarFontRangeEnd = 52;
						break;
					case DateRange.Last60Months:
						// Sixty months back plus one day, so the span ends on today without
						// repeating the start day.
						DateRangeBegin = CalendarDate.Today().AddMonths(-60).AddDays( 1 );
						BarFontRangeEnd = 60;
						break;
					case DateRange.AllTime:
						BarFontRangeEnd = 100;
						break;
					default:
						Log2.LogNoteH(null);
						BarFontRangeEnd = 100;
						break;
				}
			}
			else if (rangeType == RangeType.Month)
			{
				CalendarDate start;
				// statisticsShowMonth counts months back from now, so 0 is the current month and 1
				// the previous one.
				start = CalendarDate.Today().AddMonths(-game.GetGameState(true).Prefs.statisticsShowMonth);
				DateRangeBegin = start.StartOfMonth();
				DateRangeEnd = start.EndOfMonth();
				// One bucket per day of the month: for a 31-day month the end minus the begin is
				// 30 days, plus 1 gives 31 buckets.
				BarFontRangeEnd = (int)(DateRangeEnd.Value.ToDateTime(true) - DateRangeBegin.Value.ToDateTime(true)).TotalDays + 1;
			}
			else if (rangeType == RangeType.Year)
			{
				CalendarDate start;
				start = CalendarDate.Today().AddYears(-game.GetGameState(true).Prefs.statisticsShowYear);
				DateRangeBegin = start.StartOfYear();
				DateRangeEnd = start.EndOfYear();
				// A whole calendar year is split into 52 buckets.
				BarFontRangeEnd = 52;
			}
			else if (rangeType == RangeType.Games)
			{
				switch ((GameRange)game.GetGameState(true).Prefs.statisticsShowGameRange)
				{
					case GameRange.LastGame:
						GameRangeFontRange = 1;
						break;
					case GameRange.Last10Games:
						GameRangeFontRange = 10;
						break;
					case GameRange.Last50Games:
						GameRangeFontRange = 50;
						break;
					case GameRange.Last100Games:
						GameRangeFontRange = 100;
						break;
					case GameRange.Last200Games:
						GameRangeFontRange = 200;
						break;
					default:
						Log2.LogNoteH(null);
						break;
				}
			}
		}
		
		/// <summary>
		/// Refills BarFontRange with the items for the current mode and binds its selection to the
		/// matching preference, through a callback that stores each new pick. Nothing happens
		/// without the widget.
		/// </summary>
		private void FilterGameStatistics()
		{
			if (BarFontRange == null) return;

			if ((sbyte)rangeType == (sbyte)RangeType.Range)
			{
				BarFontRange.SetItems( kNumDateRangeButtons, kNumDateRangeButtons, EnumNameHelper.GetNames( typeof(DateRange), false ) );
				BarFontRange.BindSelection<sbyte>( game.GetGameState(true).Prefs.statisticsShowDateRange, new Button.ButtonCallback( ChangeDateRange ) );
			}
			else if (rangeType == RangeType.Month)
			{
				String[] strings = new string[kMonthOrYearLimit];
				for (int i = 0; i < kMonthOrYearLimit; i++)
				{
					// Entry i is i months before now, matching how CalculateFilteringDateRange
					// uses statisticsShowMonth; the year is shown only when it differs from the
					// current year.
					DateTime date = DateTime.Now.AddMonths(-i);
					if (date.Year == DateTime.Now.Year)
					{
						strings[i] = date.ToString("MMMM");
					}
					else
					{
						strings[i] = date.ToString("MMMM yyyy");
					}
				}
				BarFontRange.SetItems( kMonthOrYearLimit, kMonthOrYearLimit, strings);
				BarFontRange.BindSelection<sbyte>( game.GetGameState(true).Prefs.statisticsShowMonth, new Button.ButtonCallback( ChangeMonth ) );
			}
			else if (rangeType == RangeType.Year)
			{
				String[] strings = new string[kMonthOrYearLimit];
				for (int i = 0; i < kMonthOrYearLimit; i++)
				{
					// Entry i is i years before now, matching the statisticsShowYear offset.
					DateTime date = DateTime.Now.AddYears(-i);
					strings[i] = date.ToString("yyyy");
				}
				BarFontRange.SetItems( kMonthOrYearLimit, kMonthOrYearLimit, strings);
				BarFontRange.BindSelection<sbyte>( game.GetGameState(true).Prefs.statisticsShowYear, new Button.ButtonCallback( ChangeYear ) );
			}
			else if (rangeType == RangeType.Games)
			{
				BarFontRange.SetItems( kNumGameRangeButtons, kNumGameRangeButtons, EnumNameHelper.GetNames( typeof(GameRange), false ) );
				BarFontRange.BindSelection<sbyte>( game.GetGameState(true).Prefs.statisticsShowGameRange, new Button.ButtonCallback( ChangeGameRange ) );
			}
		}

		/// <summary>
		/// Without a selection it does nothing. If the selected type is already loaded it only
		/// rebuilds; otherwise it clears the play mode, loads that type, records it in
		/// lastShownGameType and the preferences, and then rebuilds.
		/// </summary>
		private void FilterGameTypes()
		{
			sbyte selectedGameTypeSet = -1;
			if (BarGameType != null)
			{
				selectedGameTypeSet = (sbyte)BarGameType.GetSelectedIndex();
			}
			if (selectedGameTypeSet < 0)
			{
				return;
			}
			if (lastShownGameType == selectedGameTypeSet)
			{
				BuildBarStatistics( );
				return;
			}
			
			game.GetPlayMode().Clear();
			if (selectedGameTypeSet == (sbyte)GameTypeSet.LocalGames)
			{
				game.GetPlayMode().LoadGamesOfType( GameType.Comp );
			}
			else if (selectedGameTypeSet == (sbyte)GameTypeSet.OnlinePublicGames)
			{
				game.GetPlayMode().LoadGamesOfType( GameType.MpCompetitive );
			}
			else if (selectedGameTypeSet == (sbyte)GameTypeSet.OnlinePrivateGames)
			{
				game.GetPlayMode().LoadGamesOfType( GameType.MpPrivate );
			}
			else
			{
				Log2.LogNoteH(null);
				// Unknown indices log and load GameType.Unset so the play mode still holds a
				// defined set.
				game.GetPlayMode().LoadGamesOfType( GameType.Unset );
			}
			
			lastShownGameType = selectedGameTypeSet;
			game.GetGameState(true).Prefs.statisticsGameTypeFilter = selectedGameTypeSet;

			BuildBarStatistics( );
		}
		
		/// <summary>
		/// Selects the given game type and reloads through FilterGameTypes; it returns true whether
		/// or not the drop-down exists.
		/// </summary>
		public bool SelectGameType( sbyte p_min )
		{
			if (BarGameType != null)
			{
				BarGameType.Select( (int)p_min, (sbyte)0, (sbyte)0 );
			}
			FilterGameTypes( );
			return true;
		}

		/// <summary>
		/// Reacts only to Refresh, and passes it to the lobby host when there is one.
		/// </summary>
		public override void OnEvent( InputEvent e )
		{
			if (e != InputEvent.Refresh)
			{
				return;
			}
			game.GetLobbyHost()?.Refresh();
		}

		// Filter the games with dates within the selected range.
		private List<GameRecord> CalculateFilteredGames()
		{
			// Returns null for no records and for an empty result, so callers test for null and
			// empty alike.
			List<GameRecord> wins;
			wins = game.GetPlayMode().GetGames();
			if (ListUtil.IsNullOrEmpty<GameRecord>(wins))
			{
				return null;
			}
			
			List<GameRecord> result_games = null;
			if (rangeType == RangeType.Games)
			{
				int? range_games = GameRangeFontRange;
				int gte0 = 0;
				// True only when GameRangeFontRange has a value greater than zero.
				if (range_games.GetValueOrDefault() > gte0 & range_games != null)
				{
					// Keeps the final N entries in list order; with N = 10 and 4 records, all 4
					// are kept.
					int num_games = Math.Min(GameRangeFontRange.Value, wins.Count);
					result_games = new List<GameRecord>();
					for (int i = wins.Count - num_games; i < wins.Count; i++)
					{
						result_games.Add(wins[i]);
					}
				}
			}
			else if (DateRangeBegin != null && DateRangeEnd != null)
			{
				// Both bounds inclusive; used by the Month and Year modes.
				result_games = wins.Where(IsGameWithinDates).ToList();
			}
			else if (DateRangeBegin != null)
			{
				// Range modes other than AllTime: every record from the begin date onward.
				result_games = wins.Where(IsGameMoreRecentThanDate).ToList();
			}
			else
			{
				result_games = new List<GameRecord>();
				foreach (GameRecord game in wins)
				{
					result_games.Add(game);
				}
			}

			if (ListUtil.IsNullOrEmpty<GameRecord>(result_games))
			{
				return null;
			}

			// Every kept record is marked before the grouping and totals read its user seat.
			foreach (GameRecord game in result_games)
			{
				game.MarkUserPlayer();
			}
			
			return result_games;
		}

		// Populate filteredPlayerData from filteredGames.
		private void PopulateFilteredPlayerData()
		{
			filteredPlayerData = null;
			if (ListUtil.IsNullOrEmpty<GameRecord>(filteredGames)) return;
			filteredPlayerData = new List<PlayerGroup>();
			foreach (var game in filteredGames)
			{
				for (var i = 0; i < game.Players.Length; i++)
				{
					PlayerRecord player = game.Players[i];
					bool isUser = (i == game.UserPlayerIndex);
					// Linear search of the groups for each seat; the user's seat joins the single
					// local group through Matches, while other seats match by id and name.
					PlayerGroup storedData = filteredPlayerData.Where(p => p.Matches(player, isUser)).FirstOrDefault();
					if (storedData == null)
					{
						storedData = new PlayerGroup(player);
						filteredPlayerData.Add(storedData);
					}
					storedData.Games2.Add(game);
				}
			}

			// Reached only if the kept games have no players.
			if (ListUtil.IsNullOrEmpty<PlayerGroup>(filteredPlayerData))
			{
				Log2.LogStep("No players in games.");
				filteredPlayerData = null;
				return;
			}
		}

		/// <summary>
		/// Sorts by the current show type's value, highest first; ties put the local player first,
		/// then order by name. Missing values count as -1000 and sink to the bottom.
		/// </summary>
		private void SortSurroundingPlayersData()
		{
			if (filteredPlayerData == null) return;
			ShowType showType = (ShowType)game.GetGameState(true).Prefs.statisticsShowType;
			filteredPlayerData.Sort((first, second) =>
			{
				int firstValue = first.GetIntValue(showType);
				int secondValue = second.GetIntValue(showType);
				if (firstValue != secondValue)
				{
					return secondValue.CompareTo(firstValue);
				}
				if (first.IsLocalPlayer() != second.IsLocalPlayer())
				{
					return second.IsLocalPlayer().CompareTo(first.IsLocalPlayer());
				}
				return first.Player.PlayerName.CompareTo(second.Player.PlayerName);
			});
		}
		
		/// <summary>
		/// Clears the ranking and adds one row per group that has a value for the show type; groups
		/// whose percentage needs more games are left out. The local player shows as "You", is
		/// highlighted, and the grid scrolls to that row.
		/// </summary>
		private void FilterStatistics()
		{
			if (BarPlayers == null)
			{
				Log2.LogNoteR(null);
				return;
			}
			if (BarPlayers.GetColumnCount() < 1) { return; }
			BarPlayers.ClearRows();

			if (ListUtil.IsNullOrEmpty<PlayerGroup>(filteredPlayerData))
			{
				return;
			}

			ShowType type = (ShowType)game.GetGameState(true).Prefs.statisticsShowType;
			int? representationRow0 = null;
			for (int i = 0; i < filteredPlayerData.Count; i++)
			{
				PlayerGroup data = filteredPlayerData[i];
				bool isPercentages;
				int? num = data.GetValue( type, out isPercentages );
				if (num.HasValue)
				{
					int rowIndex = BarPlayers.AddRow
					(
						new string[] { data.IsLocalPlayer() ? "You" : data.Player.PlayerName, (num).ToString() + (isPercentages ? "%" : "") },
						true
					);
					if (data.IsLocalPlayer()) BarPlayers.SetRowColour( rowIndex, new ColourRGBA?(ThemeColours.Highlight) );
					if (data.IsLocalPlayer() && representationRow0 == null) representationRow0 = rowIndex;
				}
			}

			if (representationRow0 != null)
			{
				BarPlayers.ScrollToRow( representationRow0.Value );
			}
		}

		/// <summary>
		/// Works in two passes over the datapoints: the first finds the minimum and maximum, and
		/// the second builds the values. Both start at 0, so the axis range always includes zero.
		/// </summary>
		private void FilterChart()
		{
			if (BarStatsChart == null)
			{
				return;
			}
			
			if (ListUtil.IsNullOrEmpty<GameRecord>(filteredGames))
			{
				BuildChartWithNoData();
				return;
			}

			// Get date range
			ShowType selectedShowType = (ShowType)game.GetGameState(true).Prefs.statisticsShowType;
			DateTime firstDate, lastDate;
			List<GameRecord>[] gamesForGraph = null;
			int numDatapoints = 0;
			
			if (rangeType == RangeType.Games)
			{
				// In Games mode each datapoint is one game, and the axis dates are those of the
				// first and last kept records.
				firstDate = filteredGames[0].Date.ToDateTime(true);
				lastDate = filteredGames[filteredGames.Count - 1].Date.ToDateTime(true);
				if (GameRangeFontRange != null)
				{
					numDatapoints = GameRangeFontRange.Value;
				}
			}
			else
			{
				numDatapoints = BarFontRangeEnd;
				gamesForGraph = new List<GameRecord>[BarFontRangeEnd];

				firstDate = DateRangeBegin == null ? filteredGames[0].Date.ToDateTime(true) : DateRangeBegin.Value.ToDateTime(true);
				lastDate = DateRangeEnd == null ? CalendarDate.Today().ToDateTime(true) : DateRangeEnd.Value.ToDateTime(true);
				var dateRange = lastDate - firstDate;
				// Bucket width in days. For Last7Days the span is 6 days, so (6 + 1) / 7 = 1 day
				// per bucket, and a game from today lands in index 6.
				var daysPerXPoint = (dateRange.TotalDays + 1) / BarFontRangeEnd;
				var xDates = new System.DateTime[BarFontRangeEnd + 1];
				xDates[0] = firstDate;
				for (int i = 0; i < BarFontRangeEnd; i++)
				{
					gamesForGraph[i] = new List<GameRecord>();
					xDates[i + 1] = xDates[i].AddDays(daysPerXPoint);
				}
				foreach (var game in filteredGames)
				{
					TimeSpan timeSinceBegin = game.Date.ToDateTime(true) - firstDate;
					int index = (int)(timeSinceBegin.TotalDays / daysPerXPoint);
					// Games that compute to an index outside the buckets, for instance from
					// rounding at the last edge, are skipped.
					if (index < 0 || index >= BarFontRangeEnd) { continue; }
					gamesForGraph[index].Add(game);
				}
			}
			
			// Set up graph.
			if (numDatapoints <= 0)
			{
				Log2.LogNoteH(null);
				BuildChartWithNoData();
				return;
			}
			BarStatsNoDataLabel.Hide();
			double unscaledMax = 0, unscaledMin = 0;
			for (int i = 0; i < numDatapoints; i++)
			{
				StatsTotals taskData = new StatsTotals();
				if (rangeType == RangeType.Games)
				{
					// Datapoint i maps to filteredGames[Count - N + i]; with N = 10 and 4 games, i
					// = 0..5 are negative and stay empty, so the bars sit at the right end.
					var index = filteredGames.Count - numDatapoints + i;
					if (index >= 0 && index < filteredGames.Count)
					{
						GatherStatisticDataFromGame(ref taskData, filteredGames[index]);
					}
				}
				if (gamesForGraph != null)
				{
					foreach (GameRecord game in gamesForGraph[i])
					{
						GatherStatisticDataFromGame(ref taskData, game);
					}
				}
				
				GetNumbersFromDataPoint(ref taskData);
				// For each show type exactly one of the two outputs is set.
				GetNumbersForTaskAndShowType(ref taskData, selectedShowType, out uint? numberUInt, out float? numberFloat);
				if (numberUInt != null)
				{
					unscaledMax = Math.Max(numberUInt.Value, unscaledMax);
					unscaledMin = Math.Min(numberUInt.Value, unscaledMin);
				}
				if (numberFloat != null)
				{
					unscaledMax = Math.Max(numberFloat.Value, unscaledMax);
					unscaledMin = Math.Min(numberFloat.Value, unscaledMin);
				}
			}
			
			// The second pass rebuilds the same totals instead of storing the first pass's
			// results.
			var decimals = new decimal[numDatapoints];
			for (int i = 0; i < numDatapoints; i++)
			{
				StatsTotals taskData;
				taskData = new StatsTotals();
				if (rangeType == RangeType.Games)
				{
					var index = filteredGames.Count - numDatapoints + i;
					if (index >= 0 && index < filteredGames.Count)
					{
						GatherStatisticDataFromGame(ref taskData, filteredGames[index]);
					}
				}
				if (gamesForGraph != null)
				{
					foreach (GameRecord game in gamesForGraph[i])
					{
						GatherStatisticDataFromGame(ref taskData, game);
					}
				}
				
				GetNumbersFromDataPoint(ref taskData);
				GetNumbersForTaskAndShowType(ref taskData, selectedShowType, out uint? numberUInts, out float? numberFloats);
				if (numberUInts != null)
				{
					decimals[i] = numberUInts.Value;
				}
				if (numberFloats != null)
				{
					decimals[i] = (decimal)numberFloats.Value;
				}
			}

			var theChart = BarStatsChart;
			if (theChart == null) return;
			theChart.SetColours( new ChartView.ColourSet2
			{
				OuterColour = (ColourRGBA)BarGraphColor,
				AccentColour = (ColourRGBA)BarGraphColor,
				MainColour = (ColourRGBA)BarGraphColorLight
			} );
			theChart.UpdateLayout( ChartView.ChartKind.Bar, null, ChartView.LabelPlacement.Hidden, null, null, null, 2f, 0f, 0.5f, null, null );
			theChart.Show();
			theChart.SetHorzRange( decimal.Zero, (decimal)(numDatapoints - 1), numDatapoints, (decimal)unscaledMin, (decimal)unscaledMax, true );
			// Labels are integers unless the maximum is in (0, 10), the minimum is at least -10
			// and either one is fractional; then a maximum of 2.5 shows as "2.50".
			var maxString = ((long)unscaledMax).ToString();
			var minString = ((long)unscaledMin).ToString();
			if ( unscaledMax > 0.0 && unscaledMax < 10 && unscaledMin >= -10 )
			{
				if (MathUtil.Round(unscaledMax) != unscaledMax || MathUtil.Round(unscaledMin) != unscaledMin)
				{
					maxString = unscaledMax.ToString("N2");
					minString = unscaledMin.ToString("N2");
				}
			}
			if (selectedShowType == ShowType.PercGamesWon || selectedShowType == ShowType.PercGamesLost || selectedShowType == ShowType.PercPointsPerGame || selectedShowType == ShowType.PercTimesYouShot)
			{
				maxString += "%";
				minString += "%";
			}
			// Axis dates use the user's date format.
			var displayStartDate = new CalendarDate(in firstDate).ToDisplayString(game.GetUser().DateFormat);
			var displayEndDate = new CalendarDate(in lastDate).ToDisplayString(game.GetUser().DateFormat);
			theChart.SetAxisLabels(maxString, minString, displayStartDate, displayEndDate);
			theChart.ClearSeries();
			theChart.AddSeries( null, (ColourRGBA)BarGraphColorLight, (ColourRGBA)BarGraphColorDark, null, null );
			theChart.BeginHorzValues();
			for (int i = 0; i < numDatapoints; i++)
			{
				theChart.SetHorzValue( 0, i, decimals[i], null );
			}
			theChart.EndHorzValues( true );
			
			// Show trend chart.
			if (numDatapoints >= kMinSummaryChartPoints && BarStatsSummaryChart != null)
			{
				// Window size depends on the point count: 30 or more points use five neighbours,
				// fewer use three.
				var axc0aChart = BarStatsSummaryChart;
				axc0aChart.UpdateLayout( ChartView.ChartKind.Line, false, ChartView.LabelPlacement.Hidden, false, null, null, null, null, null, null, null );
				axc0aChart.Show();
				axc0aChart.SetHorzRange( decimal.Zero, (decimal)(numDatapoints - 1), numDatapoints, (decimal)unscaledMin, (decimal)unscaledMax, true );
				axc0aChart.ClearSeries();
				axc0aChart.AddSeries( 1.5f, new ColourRGBA(Colour.AeroBlue, 0.6f), null, null, null );
				axc0aChart.BeginHorzValues();
				for (int i = 0; i < numDatapoints; i++)
				{
					if (numDatapoints >= 30)
					{
						// Generate a 5-point average trend.
						decimal? x0 = i <= 1 ? null : (decimal?)decimals[i - 2];
						decimal? x1 = i <= 0 ? null : (decimal?)decimals[i - 1];
						decimal? x2 = decimals[i];
						decimal? x3 = i >= numDatapoints - 1 ? null : (decimal?)decimals[i + 1];
						decimal? x4 = i >= numDatapoints - 2 ? null : (decimal?)decimals[i + 2];
						decimal x = AverageOfFive(x0, x1, x2, x3, x4);
						axc0aChart.SetHorzValue( 0, i, x, null );
					}
					else
					{
						// Generate a 3-point average trend.
						decimal? x0 = i <= 0 ? null : (decimal?)decimals[i - 1];
						decimal? x1 = decimals[i];
						decimal? x2 = i >= numDatapoints - 1 ? null : (decimal?)decimals[i + 1];
						decimal x = AverageOfThree(x0, x1, x2);
						axc0aChart.SetHorzValue( 0, i, x, null );
					}
				}
				axc0aChart.EndHorzValues( true );
				return;
			}
			// With fewer than kMinSummaryChartPoints points the trend chart is cleared and hidden.
			if (BarStatsSummaryChart != null)
			{
				BarStatsSummaryChart.ClearSeries();
				BarStatsSummaryChart.Hide();
			}
		}
		
		/// <summary>
		/// Count show types fill numberUInt and percentage types fill numberFloat; the other output
		/// stays null.
		/// </summary>
		private void GetNumbersForTaskAndShowType( ref StatsTotals taskData, ShowType type, out uint? numberUInt, out float? numberFloat )
		{
			numberUInt = null;
			if (type == ShowType.NumGamesPlayed)
			{
				numberUInt = taskData.GamesPlayed;
			}
			else if (type == ShowType.NumGamesWon)
			{
				numberUInt = taskData.GamesWon;
			}
			else if (type == ShowType.NumGamesPlaced)
			{
				numberUInt = taskData.GamesPlaced;
			}
			else if (type == ShowType.NumGamesLost)
			{
				numberUInt = taskData.GamesLost;
			}
			else if (type == ShowType.NumHandsPlayed)
			{
				numberUInt = taskData.HandsPlayed;
			}
			else if (type == ShowType.NumTimesYouShot)
			{
				numberUInt = taskData.TimesShotTheMoon;
			}
			numberFloat = null;
			if (type == ShowType.PercGamesWon)
			{
				numberFloat = taskData.PercentWon;
			}
			else if (type == ShowType.PercGamesPlaced)
			{
				numberFloat = taskData.PercentPlaced;
			}
			else if (type == ShowType.PercGamesLost)
			{
				numberFloat = taskData.PercentLost;
			}
			else if (type == ShowType.PercPointsPerGame)
			{
				numberFloat = taskData.PercentPointsPerGame;
			}
			else if (type == ShowType.PercTimesYouShot)
			{
				numberFloat = taskData.ShootingPercentage;
			}
		}
		
		/// <summary>
		/// Resets the bar chart to a range of 0..1 with 2 points, clears and hides both charts, and
		/// shows the no-data label.
		/// </summary>
		private void BuildChartWithNoData()
		{
			if (BarStatsChart != null)
			{
				BarStatsChart.SetAxisLabels( null, null, null, null );
				BarStatsChart.SetHorzRange( decimal.Zero, decimal.One, 2, decimal.Zero, decimal.One, true );
				BarStatsChart.ClearSeries();
				BarStatsChart.Hide();
			}
			if (BarStatsSummaryChart != null)
			{
				BarStatsSummaryChart.ClearSeries();
				BarStatsSummaryChart.Hide();
			}
			BarStatsNoDataLabel?.Show();
		}

		/// <summary>
		/// Without the grid there is nothing to show, so statisticsData is left as it was.
		/// Otherwise it sums the kept games, formats the text and rebuilds the totals grid.
		/// </summary>
		private void CalculateStatisticsTotals()
		{
			if (BarStatistics == null)
			{
				return;
			}
			statisticsData = new StatsTotals();
			if (ListUtil.HasItems<GameRecord>(filteredGames))
			{
				for (int i = 0; i < filteredGames.Count; i++)
				{
					// Repeats the begin-date test on the already filtered games; in Games mode the
					// begin is null, so every game counts.
					if (DateRangeBegin == null || filteredGames[i].Date >= DateRangeBegin.Value)
					{
						GatherStatisticDataFromGame(ref statisticsData, filteredGames[i]);
					}
				}
			}
			GetNumbersFromDataPoint(ref statisticsData);
			BuildBarStatisticsHeader();
		}

		/// <summary>
		/// Adds one game to the totals. PlayerCount takes the latest game's value, HandsPlayed adds
		/// game.Variant, and a positive standing counts a win, a negative one a loss and zero a
		/// placing. The points share is the user's score over the highest score: 26 over 104 adds
		/// 0.25. It returns true in every case.
		/// </summary>
		private bool GatherStatisticDataFromGame( ref StatsTotals taskData, GameRecord game )
		{
			taskData.PlayerCount = game.PlayerCount();
			taskData.GamesPlayed += 1;
			taskData.HandsPlayed = (uint)(taskData.HandsPlayed + game.Variant);
			if (game.UserPlayerIndex >= 0 && game.UserPlayerIndex < game.PlayerCount())
			{
				ref PlayerRecord user = ref game.Players[game.UserPlayerIndex];
				sbyte numWinners = this.game.GetPlayMode().GetPlayerStanding(game, game.UserPlayerIndex);
				if (numWinners > 0)
				{
					taskData.GamesWon += 1;
				}
				else if (numWinners < 0)
				{
					taskData.GamesLost += 1;
				}
				else
				{
					taskData.GamesPlaced += 1;
				}
				short points = game.HighestScore();
				float percGamePtsForUser = 0f;
				if (points > 0)
				{
					percGamePtsForUser = (float)user.Score / points;
				}
				taskData.TotalPoints += percGamePtsForUser;
				taskData.TimesShotTheMoon += user.Tally;
			}
			else
			{
				Log2.LogNoteH(null);
			}
			return true;
		}
		
		/// <summary>
		/// Formats the totals. Percentages and their text need games, hands and a player count
		/// above zero; otherwise every text except GamesPlayedText is null. For example, 2 wins in
		/// 8 games gives 25, and TotalPoints of 1.5 over 6 games gives 25%.
		/// </summary>
		private bool GetNumbersFromDataPoint( ref StatsTotals taskData )
		{
			for (int i = 0; i < 5; i++)
			{
				taskData.GamesPlayedText = taskData.GamesPlayed.ToString();
				taskData.HandsPlayedText = taskData.HandsPlayed.ToString();
				if (taskData.GamesPlayed > 0
				    && taskData.HandsPlayed > 0
				    && taskData.PlayerCount > 0)
				{
					taskData.PercentWon = MathUtil.Round( (float)taskData.GamesWon * 100f / taskData.GamesPlayed );
					taskData.PercentPlaced = MathUtil.Round( (float)taskData.GamesPlaced * 100f / taskData.GamesPlayed );
					taskData.PercentLost = MathUtil.Round( (float)taskData.GamesLost * 100f / taskData.GamesPlayed );
					taskData.PercentPointsPerGame = MathUtil.Round( taskData.TotalPoints * 100f / taskData.GamesPlayed );
					taskData.ShootingPercentage = MathUtil.Round( (float)taskData.TimesShotTheMoon * 100f / taskData.HandsPlayed );

					taskData.GamesWonText = taskData.GamesWon.ToString();
					taskData.GamesPlacedText = taskData.GamesPlaced.ToString();
					taskData.GamesLostText = taskData.GamesLost.ToString();
					taskData.PercentWonText = ((int)taskData.PercentWon).ToString() + "%";
					taskData.PercentPlacedText = ((int)taskData.PercentPlaced).ToString() + "%";
					taskData.PercentLostText = ((int)taskData.PercentLost).ToString() + "%";
					taskData.PointsPerGameText = ((int)taskData.PercentPointsPerGame).ToString() + "%";
					taskData.TimesShotText = taskData.TimesShotTheMoon.ToString();
					taskData.ShootingPercentageText = ((int)taskData.ShootingPercentage).ToString() + "%";
				}
				else
				{
					taskData.GamesWonText = null;
					taskData.GamesPlacedText = null;
					taskData.GamesLostText = null;
					taskData.PercentWonText = null;
					taskData.PercentPlacedText = null;
					taskData.PercentLostText = null;
					taskData.PointsPerGameText = null;
					taskData.HandsPlayedText = null;
					taskData.TimesShotText = null;
					taskData.ShootingPercentageText = null;
				}
			}
			return true;
		}
		
		public override void OnHide()
		{
		}

		private void Message_Transfer()
		{
			game.GetHudManager().StartTransfer();
		}

		/// <summary>
		/// Drops every widget reference, clears the loaded games and resets lastShownGameType to
		/// -1, so the next FilterGameTypes loads again.
		/// </summary>
		public override void OnState( ScreenId? e )
		{
			BarGameType = null;
			BarFontRange = null;
			BarPlayers = null;
			BarStatistics = null;
			BarStatsChart = null;
			BarStatsSummaryChart = null;
			BarStatsChartPanel = null;
			BarStatsNoDataLabel = null;
			TryLoad();
			game.GetPlayMode().Clear();
			lastShownGameType = -1;
		}

		/// <summary>
		/// Callback of the large-layout back button.
		/// </summary>
		public void RefreshBase()
		{
			base.GoBack();
		}
		
		/// <summary>
		/// The light colour is assigned before BarGreenHighlight, which is built from it, so these
		/// assignments must keep their order.
		/// </summary>
		static StatisticsScreen()
		{
			BarGraphColor = new ColourRGB(0.45490196f, 0.35686275f, 0.25490198f);
			BarGraphColorDark = Colour.GreenC3;
			BarGraphColorLight = Colour.GreenC2;
			BarGrayBackdrop = new ColourRGBA(Colour.Gray4, 0.8f);
			BarGreenHighlight = new ColourRGBA(BarGraphColorLight, 1.0f);
		}
		
		//
		// Events
		//

		private void ChangeRangeType(Button A_1)
		{
			// Stores the picked range type; rangeType reads it back from the preferences.
			game.GetGameState(true).Prefs.statisticsShowDateSelection = A_1.GetSByte();
		}

		private void OnWindowBack(Window A_1)
		{
			base.GoBack();
		}
		
		/// <summary>
		/// These handlers only store the picked index; the drop-down's list callback then runs
		/// BuildBarStatistics, which reads the stored value.
		/// </summary>
		private void ChangeDateRange(Button A_1 )
		{
			game.GetGameState(true).Prefs.statisticsShowDateRange = (sbyte)A_1.GetSelectedIndex();
		}
		
		private void ChangeMonth(Button A_1 )
		{
			game.GetGameState(true).Prefs.statisticsShowMonth = (sbyte)A_1.GetSelectedIndex();
		}
		
		private void ChangeYear(Button A_1 )
		{
			game.GetGameState(true).Prefs.statisticsShowYear = (sbyte)A_1.GetSelectedIndex();
		}

		private void ChangeGameRange(Button A_1 )
		{
			game.GetGameState(true).Prefs.statisticsShowGameRange = (sbyte)A_1.GetSelectedIndex();
		}

		/// <summary>
		/// Requires both bounds; CalculateFilteredGames calls it only when both are set.
		/// </summary>
		private bool IsGameWithinDates( GameRecord game )
		{
			return game.Date >= DateRangeBegin.Value && game.Date <= DateRangeEnd.Value;
		}

		private bool IsGameMoreRecentThanDate( GameRecord game )
		{
			return game.Date >= DateRangeBegin.Value;
		}

		/// <summary>
		/// Averages only the values present, e.g. (null, 4, 6) gives 5; if all are null it returns
		/// 0.
		/// </summary>
		internal static decimal AverageOfThree( decimal? x0, decimal? x1, decimal? x2 )
		{
			int count = 0;
			decimal sum = 0;
			if (x0.HasValue)
			{
				sum += x0.Value;
				count++;
			}
			if (x1.HasValue)
			{
				sum += x1.Value;
				count++;
			}
			if (x2.HasValue)
			{
				sum += x2.Value;
				count++;
			}
			if (count == 0)
			{
				return decimal.Zero;
			}
			return sum / count;
		}

		/// <summary>
		/// Same rule for five values: (null, null, 3, 5, 7) gives 5.
		/// </summary>
		internal static decimal AverageOfFive( decimal? x0, decimal? x1, decimal? x2, decimal? x3, decimal? x4 )
		{
			int count = 0;
			decimal sum = 0;
			if (x0.HasValue)
			{
				sum += x0.Value;
				count++;
			}
			if (x1.HasValue)
			{
				sum += x1.Value;
				count++;
			}
			if (x2.HasValue)
			{
				sum += x2.Value;
				count++;
			}
			if (x3.HasValue)
			{
				sum += x3.Value;
				count++;
			}
			if (x4.HasValue)
			{
				sum += x4.Value;
				count++;
			}
			if (count == 0)
			{
				return decimal.Zero;
			}
			return sum / count;
		}

		/// <summary>
		/// One player's games across the filter, with its own per-player statistics taken from the
		/// records instead of StatsTotals.
		/// </summary>
		private class PlayerGroup
		{
			public PlayerKey Player;
			public List<GameRecord> Games2;

			public PlayerGroup( PlayerRecord record )
			{
				Player = new PlayerKey(record);
				Games2 = new List<GameRecord>();
			}

			public bool IsLocalPlayer()
			{
				return Player.IsLocal;
			}

			/// <summary>
			/// The local group takes only the user's seat, and no other group does. Other players
			/// match only on a non-empty stored name, an equal id and a matching name.
			/// </summary>
			public bool Matches( PlayerRecord record, bool isUser )
			{
				if (Player.IsLocal & isUser)
				{
					return true;
				}
				if (Player.IsLocal != isUser)
				{
					return false;
				}
				if (StringUtil.IsNullOrEmpty(Player.PlayerName))
				{
					return false;
				}
				if (record == null)
				{
					return false;
				}
				if (record.PlayerId == Player.PlayerId && StringUtil.Matches(record.Name, Player.PlayerName))
				{
					return true;
				}
				return false;
			}

			public int? GetValue( ShowType type, out bool isPercentage )
			{
				isPercentage = false;
				switch (type)
				{
					case ShowType.NumGamesPlayed:
						return GamesPlayed();
					case ShowType.NumGamesWon:
						return GamesWon();
					case ShowType.PercGamesWon:
						isPercentage = true;
						return PercentWon();
					case ShowType.NumGamesPlaced:
						return GamesPlaced();
					case ShowType.PercGamesPlaced:
						isPercentage = true;
						return PercentPlaced();
					case ShowType.NumGamesLost:
						return GamesLost();
					case ShowType.PercGamesLost:
						isPercentage = true;
						return PercentLost();
					case ShowType.PercPointsPerGame:
						isPercentage = true;
						return PercentPointsPerGame();
					case ShowType.NumHandsPlayed:
						return HandsPlayed();
					case ShowType.NumTimesYouShot:
						return TimesShotTheMoon();
					case ShowType.PercTimesYouShot:
						isPercentage = true;
						return ShootingPercentage();
					default:
						return null;
				}
			}

			/// <summary>
			/// Missing values become -1000, so they sort below any real value.
			/// </summary>
			public int GetIntValue( ShowType type )
			{
				bool isPercentage;
				int? value = GetValue(type, out isPercentage);
				if (!value.HasValue)
				{
					return -1000;
				}
				return value.Value;
			}

			public int GamesPlayed()
			{
				if (Games2 == null)
				{
					return 0;
				}
				return Games2.Count;
			}

			public int GamesWon()
			{
				if (Games2 == null)
				{
					return 0;
				}
				return Games2.Sum(g => g.IsLowestScorer(Player) ? 1 : 0);
			}

			public int GamesPlaced()
			{
				if (Games2 == null)
				{
					return 0;
				}
				return Games2.Sum(g => g.IsMiddleScorer(Player) ? 1 : 0);
			}

			public int GamesLost()
			{
				if (Games2 == null)
				{
					return 0;
				}
				return Games2.Sum(g => g.IsHighestScorer(Player) ? 1 : 0);
			}

			public float TotalPoints()
			{
				if (Games2 == null)
				{
					return 0f;
				}
				return Games2.Sum(g => g.GetPlayerScoreRatio(Player));
			}

			public int? PercentWon()
			{
				return Percentage(GamesWon());
			}

			public int? PercentPlaced()
			{
				return Percentage(GamesPlaced());
			}

			public int? PercentLost()
			{
				return Percentage(GamesLost());
			}

			public int? PercentPointsPerGame()
			{
				return Percentage(TotalPoints());
			}

			/// <summary>
			/// Percentages need at least 3 games, so 2 games give null; 2 wins in 5 games gives 40.
			/// </summary>
			private int? Percentage( int count )
			{
				int numGames = GamesPlayed();
				if (numGames < 3)
				{
					return null;
				}
				return MathUtil.Round(count * 100f / numGames);
			}

			private int? Percentage( float total )
			{
				int numGames = GamesPlayed();
				if (numGames < 3)
				{
					return null;
				}
				return MathUtil.Round(total * 100f / numGames);
			}

			public int HandsPlayed()
			{
				return Games2.Sum(g => g.Variant);
			}

			public int TimesShotTheMoon()
			{
				if (Games2 == null)
				{
					return 0;
				}
				return Games2.Sum(g => g.GetPlayerTally(Player));
			}

			/// <summary>
			/// Needs at least 3 hands; 2 moon shots in 20 hands gives 10.
			/// </summary>
			public int? ShootingPercentage()
			{
				if (Games2 == null)
				{
					return 0;
				}
				int numHands = HandsPlayed();
				if (numHands < 3)
				{
					return null;
				}
				return MathUtil.Round(TimesShotTheMoon() * 100f / numHands);
			}
		}

		/// <summary>
		/// Passed by ref, so the gather and format methods change the caller's copy. Counters are
		/// summed per game, and the text fields are filled only by GetNumbersFromDataPoint.
		/// </summary>
		public struct StatsTotals
		{
			public sbyte PlayerCount;
			public uint GamesPlayed;
			public string GamesPlayedText;
			public uint GamesWon;
			public string GamesWonText;
			public float PercentWon;
			public string PercentWonText;
			public uint GamesPlaced;
			public string GamesPlacedText;
			public float PercentPlaced;
			public string PercentPlacedText;
			public uint GamesLost;
			public string GamesLostText;
			public float PercentLost;
			public string PercentLostText;
			public float TotalPoints;
			public float PercentPointsPerGame;
			public string PointsPerGameText;
			public uint HandsPlayed;
			public string HandsPlayedText;
			public uint TimesShotTheMoon;
			public string TimesShotText;
			public float ShootingPercentage;
			public string ShootingPercentageText;
		}
	}
}
