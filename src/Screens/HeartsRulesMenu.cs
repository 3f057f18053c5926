/*
 * Shows and edits the Hearts rules held in a rules grid: Cell01 is the game length index and
 * Cell02 to Cell09 are the eight rules. OnData picks a mode (tournament setup, tournament view,
 * hand pass, network or local) and calls InitializeScreen, which loads every box from the grid
 * that tourLib returns and enables the boxes only when editing is allowed. The handler given to
 * each box writes its value into the matching cell. OnCommand then calls CustomGameVariationCheck,
 * which compares the grid with the five default option sets and stores the matching variation
 * index, or 5 for Custom. GameRulesString renders the same grid as text for a details box.
 */
using System;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Utilities;

namespace Screens
{
	public class HeartsRulesMenu : GameRulesScreen
	{

		#region Private Variables

		/// <summary>
		/// The index into this list is the variation index: 0 to 4 match the DefaultOptionSets
		/// entries and 5, "Custom", is what GetGameVariationType returns when no default set
		/// matches.
		/// </summary>
		readonly string[] GAME_VARIATION_STRINGS = new string[] { "Standard Hearts", "Spot Hearts", "Black Maria", "Omnibus Hearts",
																	"Omnibus Spot Hearts", "Custom" };
		/// <summary>
		/// Indexed by Cell02. Cell02 also decides which game length labels SetupLengthButton loads.
		/// </summary>
		readonly string[] PENALTY_POINTS_STRINGS = new string[] { "Standard", "Spot" };

		const string HELP_STANDARD_SPOT_STR = "Standard:\nEach Heart card scores 1 penalty point and the Queen of Spades scores 13." +
			"\n\nSpot:\nEach Heart card scores its pip value: Two=2, Three=3, ... Ten=10, Jack=11, Queen=12, King=13, Ace=14, " +
			"and the Queen of Spades scores 25.";
		const string HELP_HEARTS_BROKEN_STR = "If this option is turned on, then a Heart cannot be lead until Hearts are \"Broken\"." +
			"\n\nHearts being \"Broken\" means that a Heart has been played in a previous trick." +
			"\n\nA Heart can also be lead if you have only Hearts left in your hand.";
		const string HELP_QS_BREAK_HEARTS_STR = "If this option is turned on, when a Queen of Spades is played it \"Breaks\" Hearts also.";
		/// <summary>
		/// Short labels for the box and long names for GameRulesString. Both lists are indexed by
		/// Cell05, so they must keep the same order.
		/// </summary>
		readonly string[] BONUS_CARD_STRINGS = new string[] { "Off", "Jack D.", "Ten D." };
		readonly string[] BONUS_CARD_LONG_NAMES = new string[] { "Off", "Jack of Diamonds", "Ten of Diamonds" };
		const string HELP_BONUS_CARD_STR = "If the bonus card option is turned on, then when a Jack (or Ten depending on the setting) of " +
			"Diamonds is taken it reduces the trick winner's score by 10 points.";
		const string HELP_PLAY_POINT_CARD_STR = "If this option is turned on, then a point card (a Heart or the Queen of Spades) " +
			"can not be played in the first trick.";
		readonly string[] GAME_STARTER_STRINGS = new string[] { "Two of Clubs", "Player on Dealer's Left" };
		const string HELP_GAME_STARTER_STR = "Choose between the Two of Clubs or the player to the dealer's left starting the first trick.";
		readonly string[] PASS_PLAY_OPTIONS = new string[] { "Alternate", "Left", "Right" };
		const string HELP_PASS_PLAY_STR = "Alternate:\nFor the first deal pass cards left. For the second deal pass cards right. " +
			"Next in four player games pass cards opposite, then repeat passing left, right, etc.,\n\nLeft:\nAlways pass cards left.\n\nRight:" +
			"\nAlways pass cards right.";
		readonly string[] SHOOT_MOON_STRINGS = new string[] { "Old Moon", "New Moon", "Ask" };
		const string HELP_SHOOT_MOON_STR = "Old Moon:\nPoints added to all opponents' scores.\n\nNew Moon:" +
			"\nPoints subtracted from player's score.\n\nAsk:\nPlayers is asked if they want to use the Old Moon or New Moon system.";

		const string HELP_GAME_LENGTH_STR = "Choose the number of points that when reached end the game.\n\nThere are different values depending on the " +
			"\"Penalty Points\" setting.";

		/// <summary>
		/// Holds the rules text only while BuildContent runs. BuildContent and DidReturn both clear
		/// it.
		/// </summary>
		string gameRulesMessage;

		/// <summary>
		/// OnCommand passes these ids to ShowHelp. Any id outside 1 to 9 shows nothing.
		/// </summary>
		const int HELP_PENALTY_POINTS = 1;
		const int HELP_HEARTS_BROKEN = 2;
		const int HELP_QS_BREAKS_HEARTS = 3;
		const int HELP_BONUS_CARD = 4;
		const int HELP_PLAY_POINT_CARD = 5;
		const int HELP_GAME_STARTER = 6;
		const int HELP_PASS_PLAY = 7;
		const int HELP_SHOOT_MOON = 8;
		const int HELP_GAME_LENGTH = 9;

		#endregion

		#region Private Data

		/// <summary>
		/// These hold the last editable flag and game length flag, so InitializeScreen calls that
		/// pass null reuse the mode that OnData chose.
		/// </summary>
		bool onInit;
		bool onInitReturn;
		/// <summary>
		/// True means the screen is in a tournament mode, and tourLib then returns the tournament
		/// grid. Once one is true, later OnData calls keep that mode whatever info says. DidReturn
		/// resets both to null.
		/// </summary>
		bool? tournamentSetupPage;
		bool? tournamentViewPage;
		readonly HeartsGame game;

		#endregion

		#region Constructor and Destructor

		public HeartsRulesMenu(HeartsGame t, ScreenHost o)
			: base(o)
		{
			game = t;
		}

		#endregion

		#region Public Methods

		public override void OnEvent(InputEvent e)
		{
			// empty
		}

		/// <summary>
		/// The checks run in priority order: the tournament modes first, then hand pass
		/// (read-only), then network (editable), then local. When info is not null it is cast to
		/// string.
		/// </summary>
		public override void OnData(object info)
		{
			if (tournamentSetupPage == true || (info != null && StringUtil.Matches((string)info, "TourSetup")))
			{
				tournamentSetupPage = true;
				tournamentViewPage = false;
				InitializeScreen(true, 1, false);
				MainWindow.SetTitle("Tournament Game Rules");

				return;
			}

			if (tournamentViewPage == true || (info != null && StringUtil.Matches((string)info, "TourView")))
			{
				tournamentViewPage = true;
				tournamentSetupPage = false;
				InitializeScreen(false, 0, false);
				MainWindow.SetTitle("Tournament Game Rules");

				return;
			}

			if (game.IsHandPass())
			{
				tournamentSetupPage = false;
				tournamentViewPage = false;
				InitializeScreen(false, 0, false);
				MainWindow.SetTitle("Game Rules (Tournament)");

				return;
			}

			if (game.IsNetworkReady())
			{
				tournamentSetupPage = false;
				tournamentViewPage = false;
				InitializeScreen(true, 1, true);
				MainWindow.SetTitle("Network Game Rules");

				return;
			}

			tournamentSetupPage = false;
			tournamentViewPage = false;
			// Local games can be edited only while no match is in progress. Otherwise the rules
			// are shown read-only.
			InitializeScreen(!game.GetHeartsGame().IsMatchInProgress(null, false, false), 1, true);
			MainWindow.SetTitle("Local Game Rules");
		}

		/// <summary>
		/// Returns the stored grid by ref, so the handlers write straight into the game's options
		/// rather than into a copy.
		/// </summary>
		ref GameData.CellGrid tourLib()
		{
			return ref game.GetHeartsGame().Options.GetRules(tournamentSetupPage == true || tournamentViewPage == true);
		}

		/// <summary>
		/// A null initPass or setOldData reuses the stored flag. initOption 0 shows the variation
		/// as a fixed label, 1 loads it as a selectable list, and 2 reloads only that list and
		/// returns early, which is what CustomGameVariationCheck needs.
		/// </summary>
		public void InitializeScreen(bool? initPass, sbyte initOption, bool? setOldData)
		{
			bool init;
			if (!initPass.HasValue)
				init = onInit;
			else
			{
				init = initPass.Value;
				onInit = init;
			}

			bool mayReturn;
			if (!setOldData.HasValue)
				mayReturn = onInitReturn;
			else
			{
				mayReturn = setOldData.Value;
				onInitReturn = mayReturn;
			}

			if (MainWindow != null && MainWindow.GetReturnButton() != null)
			{
				Button returnButton = MainWindow.GetReturnButton();
				// The return button shows only on read-only, non-tournament pages.
				returnButton.SetVisible(!init && tournamentViewPage != true && tournamentSetupPage != true);
			}

			if (initOption != 0)
			{
				VarBox.SetListStringsLimited(6, GAME_VARIATION_STRINGS);
				VarBox.SetValue(game.GetGameState(true).Settings.Top, btnGameVariationHandler, false);
				VarBox.Enable(init);
				if (initOption == 2)
					return;
			}
			else
			{
				VarBox.SetLabel(ArrayUtil.GetAt(GAME_VARIATION_STRINGS, game.GetGameState(true).Settings.Top, true, true));
				VarBox.Enable(init);
			}

			PipValuesBox.SetStrings(2, PENALTY_POINTS_STRINGS);
			PipValuesBox.SetValueWithFlag(tourLib().Cell02, btnPenaltyPointsHandler, false);
			PipValuesBox.Enable(init);

			BreakHeartsBox.SetToken(2, "Common_NoYesList");
			BreakHeartsBox.SetValueWithFlag(tourLib().Cell03, btnHeartsMustBeBrokenHandler, false);
			BreakHeartsBox.Enable(init);

			QSBreaksBox.SetToken(2, "Common_NoYesList");
			QSBreaksBox.SetValueWithFlag(tourLib().Cell04, btnQSBreaksHeartsHandler, false);
			// QS-breaks-Hearts applies only when Hearts must be broken, so it is enabled only when
			// that box selects Yes (index above 0).
			QSBreaksBox.Enable(init && BreakHeartsBox.GetSelection() > 0);

			BonusCardBox.SetStrings(3, BONUS_CARD_STRINGS);
			BonusCardBox.SetValueWithFlag(tourLib().Cell05, btnBonusCardHandler, false);
			BonusCardBox.Enable(init);

			FirstTrickBox.SetToken(2, "Common_NoYesList");
			FirstTrickBox.SetValueWithFlag(tourLib().Cell06, btnPlayPointCardInFirstTrickHandler, false);
			FirstTrickBox.Enable(init);

			GameStarterBox.SetListStringsLimited(2, GAME_STARTER_STRINGS);
			GameStarterBox.SetValue(tourLib().Cell07, btnGameStarterHandler, false);
			GameStarterBox.Enable(init);

			PassingBox.SetStrings(3, PASS_PLAY_OPTIONS);
			PassingBox.SetValueWithFlag(tourLib().Cell08, btnPassPlayHandler, false);
			PassingBox.Enable(init);

			ShootMoonBox.SetStrings(3, SHOOT_MOON_STRINGS);
			ShootMoonBox.SetValueWithFlag(tourLib().Cell09, btnShootMoonHandler, false);
			ShootMoonBox.Enable(init);

			SetupLengthButton(GameLengthBox);
			// The game length needs both flags. For example, tournament setup passes setOldData
			// false, so the length there stays fixed even though the other boxes can be edited.
			GameLengthBox.Enable(init & mayReturn);

			PipValuesBox.SetSelected(!init);
			BreakHeartsBox.SetSelected(!init);
			QSBreaksBox.SetSelected(!init);
			BonusCardBox.SetSelected(!init);
			FirstTrickBox.SetSelected(!init);
			PassingBox.SetSelected(!init);
			ShootMoonBox.SetSelected(!init);
			// The game length box also counts as selected when its own flag is off, which matches
			// its disabled state above.
			GameLengthBox.SetSelected(!init || !mayReturn);

			VarBox.BeginLoadComboBox();
			PipValuesBox.BeginLoadComboBox();
			BreakHeartsBox.BeginLoadComboBox();
			QSBreaksBox.BeginLoadComboBox();
			BonusCardBox.BeginLoadComboBox();
			FirstTrickBox.BeginLoadComboBox();
			GameStarterBox.BeginLoadComboBox();
			PassingBox.BeginLoadComboBox();
			ShootMoonBox.BeginLoadComboBox();
			GameLengthBox.BeginLoadComboBox();

			MainWindow.EndLoad();

			// Run after the load so the variation box matches the grid. If the stored index
			// differs, the check reloads only the variation list (initOption 2).
			CustomGameVariationCheck();

			TestButton?.Hide();

			if (game.GetModules().State.ShowSideButtons && DeviceDetector.IsHybridDesktopOrOff())
			{
				LaunchManager.LayoutMetrics metrics = LaunchManager.GetLayoutMetrics(DeviceInfo);
				ChangeButton.SetSize(metrics.TopOffset, metrics.LabelHeight);
				BackButton.SetSize(metrics.TopOffset, metrics.LabelHeight);
				BackButton.Show();
				BackButton.BringToFront();
				// The return button's visibility was set earlier in this call. When it is hidden
				// (editing or tournament), Change is hidden and Back moves to the right edge.
				if (!(MainWindow.GetReturnButton()?.IsVisible() ?? false) || tournamentSetupPage == true || tournamentViewPage == true)
				{
					ChangeButton.Hide();
					BackButton.AlignRightEdge();
				}
				MainWindow.GetReturnButton()?.Hide();
				MainWindow.GetSecondaryButton()?.Hide();
			}
			else
			{
				ChangeButton?.Hide();
				BackButton?.Hide();
			}

			MainWindow.FinishLayout();
			MainWindow.Present(game.GetModules().State.OpenEffect, 0.1, false, 4f, false);
		}

		/// <summary>
		/// Cell01 outside 0 to 2 is logged and reset to 2; for example, 3 becomes 2. The labels
		/// depend on the penalty setting: Cell02 above 0 uses WinScoreLabels and 0 uses
		/// ScoreStepLabels.
		/// </summary>
		public void SetupLengthButton(Button button)
		{
			if (button == null)
			{
				Log2.LogStep("No button.");
				return;
			}

			if (tourLib().Cell01 < 0 || tourLib().Cell01 >= 3)
			{
				Log2.LogStep("Warning: Bad length " + tourLib().Cell01.ToString() + ".");
				tourLib().Cell01 = 2;
			}

			if (tourLib().Cell02 > 0)
				button.SetStrings(3, GameOptions.WinScoreLabels);
			else
				button.SetStrings(3, GameOptions.ScoreStepLabels);

			button.SetValueWithFlag(tourLib().Cell01, btnGameLengthHandler, false);
		}

		/// <summary>
		/// Returns true when the button was handled and false for any button this screen does not
		/// own. Back and Change are tested first.
		/// </summary>
		public override bool OnCommand(Button button, Button.ButtonSnapshot state)
		{
			if (button == BackButton || button.ConfirmClickIfEnabled())
				DidReturn();
			else if (button == ChangeButton || button.ConfirmArrowClickIfEnabled())
				ConfirmChange();
			else if (button == VarBox)
				ApplyGameVariation(state);
			else if (button == VarInfoButton)
				ShowVariationHelp();
			else if (button == PipValuesInfoButton)
				ShowHelp(HELP_PENALTY_POINTS);
			else if (button == BreakHeartsInfoButton)
				ShowHelp(HELP_HEARTS_BROKEN);
			else if (button == QSBreaksInfoButton)
				ShowHelp(HELP_QS_BREAKS_HEARTS);
			else if (button == BonusCardInfoButton)
				ShowHelp(HELP_BONUS_CARD);
			else if (button == FirstTrickInfoButton)
				ShowHelp(HELP_PLAY_POINT_CARD);
			else if (button == GameStarterInfoButton)
				ShowHelp(HELP_GAME_STARTER);
			else if (button == PassingInfoButton)
				ShowHelp(HELP_PASS_PLAY);
			else if (button == ShootMoonInfoButton)
				ShowHelp(HELP_SHOOT_MOON);
			else if (button == GameLengthInfoButton)
				ShowHelp(HELP_GAME_LENGTH);
			else if (button == PipValuesBox)
			{
				// A change in penalty points swaps the game length labels, so the length box is
				// rebuilt before the variation is checked again.
				SetupLengthButton(GameLengthBox);
				CustomGameVariationCheck();
			}
			else if (button == BreakHeartsBox)
			{
				// Reloads the boxes so that QSBreaksBox's enabled state follows the new
				// Hearts-broken value.
				InitializeScreen(null, 0, null);
				CustomGameVariationCheck();
			}
			else if (button == QSBreaksBox)
				CustomGameVariationCheck();
			else if (button == BonusCardBox)
				CustomGameVariationCheck();
			else if (button == FirstTrickBox)
				CustomGameVariationCheck();
			else if (button == GameStarterBox)
				CustomGameVariationCheck();
			else if (button == PassingBox)
				CustomGameVariationCheck();
			else if (button == ShootMoonBox)
				CustomGameVariationCheck();
			else
				return false;

			return true;
		}

		/// <summary>
		/// A snapshot with Kind 0 is ignored. For variations 0 to 4, Cell02 to Cell09 are copied
		/// from the default set and the screen reloads. Custom (5) leaves the grid unchanged, and
		/// game length (Cell01) is never copied.
		/// </summary>
		void ApplyGameVariation(Button.ButtonSnapshot state)
		{
			if (state != null && state.Kind == 0)
				return;

			ref GameData.CellGrid lib = ref tourLib();
			OptionsManager.DisplayOptions display = game.GetGameState(true)?.Settings;
			if (display == null)
			{
				Log2.LogNoteR(null);
				return;
			}

			if (display.Top >= 0 && display.Top < 5)
			{
				ref GameData.CellGrid stdLib = ref GameOptions.DefaultOptionSets[display.Top];
				lib.Cell02 = stdLib.Cell02;
				lib.Cell03 = stdLib.Cell03;
				lib.Cell04 = stdLib.Cell04;
				lib.Cell05 = stdLib.Cell05;
				lib.Cell06 = stdLib.Cell06;
				lib.Cell07 = stdLib.Cell07;
				lib.Cell08 = stdLib.Cell08;
				lib.Cell09 = stdLib.Cell09;

				InitializeScreen(null, 0, null);
			}
		}

		void ShowVariationHelp()
		{
			window.ShowMessage("The variation you select will change all the individual rule settings.\n" +
				"If you make changes to any individual rule settings, this will change the variation to 'Custom'.");
		}

		void DidReturn()
		{
			if (tournamentSetupPage == true)
			{
				// Tournament setup hands the edited grid, serialized, to the tournament setup menu
				// before closing.
				game.GetStateMachine().GetMenus().GetTournamentSetup().RulesData = DataHelpers.SerializeProto(tourLib(), true);
				tournamentSetupPage = null;
				tournamentViewPage = null;

				window.CloseDialog();
				game.GetStateMachine().GetMenus().Refresh(false);

				return;
			}

			if (tournamentViewPage == true)
			{
				tournamentSetupPage = null;
				tournamentViewPage = null;

				window.CloseDialog();
				game.GetStateMachine().GetMenus().ReturnToTournament();

				return;
			}

			if (game.IsNetworkReady())
			{
				// In network play, closing leads back to the options menu only when the next
				// screen is the prompt state. Otherwise the dialog just closes and the screen is
				// logged.
				if (((ScreenHost)game.GetStateMachine()).GetNextScreen() == GameScreen.PromptState)
				{
					tournamentSetupPage = null;
					tournamentViewPage = null;

					window.CloseDialog();
					game.GetStateMachine().GetOptionsMenu().Reopen();

					return;
				}
				else
				{
					Log2.LogStep(string.Format("Prev screen is {0}.", ((ScreenHost)game.GetStateMachine()).GetNextScreen()));

					tournamentSetupPage = null;
					tournamentViewPage = null;

					window.CloseDialog();

					return;
				}
			}

			gameRulesMessage = null;
			tournamentSetupPage = null;
			tournamentViewPage = null;
			window.CloseDialog();
		}

		/// <summary>
		/// For dialogue, lines are wrapped in markup tokens; otherwise the tokens are empty. The
		/// variation is worked out from the grid with GetGameVariationType rather than read from
		/// the stored index. Each list is indexed directly by its cell, so every cell must stay
		/// within its list's range.
		/// </summary>
		public string GameRulesString(bool forDialogue)
		{
			string h1 = "", h2 = "", h3 = "", br = "\n";

			if (forDialogue)
			{
				h1 = "<1<";
				if (DeviceDetector.IsHybridPhoneActive())
					h2 = "\n>2>";
				else
					h2 = ">2>";
				h3 = ">2>";
				br = "\n";
			}


			ref GameData.CellGrid tLib = ref tourLib();

			string str = "";

			// The dialogue form adds a space before the line break after the win score.
			if (forDialogue)
				str = str + h1 + "Game length: " + h3 + game.GetHeartsGame().Options.GetWinScore().ToString() + " " + br;
			else
				str = str + h1 + "Game length: " + h3 + game.GetHeartsGame().Options.GetWinScore().ToString() + br;

			str = str + h1 + h3 + br;
			str = str + h1 + "Variation: " + h3 + GAME_VARIATION_STRINGS[GetGameVariationType()] + br;
			str = str + h1 + h3 + br;
			str = str + h1 + "Penalty points: " + h2 + PENALTY_POINTS_STRINGS[tLib.Cell02] + br;
			str = str + h1 + "Hearts must be broken: " + h2 + Localization.GetListItem("Common_NoYesList", tLib.Cell03)?.ToString() + br;
			// The QS-breaks line is left out when Hearts need not be broken, because that setting
			// does not apply then.
			if (tLib.Cell03 != 0)
				str = str + h1 + "QS breaks hearts: " + h2 + Localization.GetListItem("Common_NoYesList", tLib.Cell04)?.ToString() + br;
			str = str + h1 + "Bonus card: " + h2 + BONUS_CARD_LONG_NAMES[tLib.Cell05] + br;
			str = str + h1 + "Play point card in first trick: " + h2 + Localization.GetListItem("Common_NoYesList", tLib.Cell06)?.ToString() + br;
			str = str + h1 + "Starter: " + h2 + GAME_STARTER_STRINGS[tLib.Cell07] + br;
			str = str + h1 + "Passing: " + h2 + PASS_PLAY_OPTIONS[tLib.Cell08] + br;
			str = str + h1 + "Shoot The Moon scoring: " + h2 + SHOOT_MOON_STRINGS[tLib.Cell09] + br;

			// Removes up to two trailing newlines. The last line ends with a single br, so one is
			// usually removed.
			for (int i = 0; i < 2; ++i)
			{
				if (str.EndsWith("\n"))
					str = str.Substring(0, str.Length - 1);
			}

			return str;
		}

		public override void OnRedraw() { }

		/// <summary>
		/// Unknown option values return without showing a message.
		/// </summary>
		public void ShowHelp(sbyte option)
		{
			switch (option)
			{
				default: return;
				case HELP_PENALTY_POINTS: window.ShowMessage(HELP_STANDARD_SPOT_STR); break;
				case HELP_HEARTS_BROKEN: window.ShowMessage(HELP_HEARTS_BROKEN_STR); break;
				case HELP_QS_BREAKS_HEARTS: window.ShowMessage(HELP_QS_BREAK_HEARTS_STR); break;
				case HELP_BONUS_CARD: window.ShowMessage(HELP_BONUS_CARD_STR); break;
				case HELP_PLAY_POINT_CARD: window.ShowMessage(HELP_PLAY_POINT_CARD_STR); break;
				case HELP_GAME_STARTER: window.ShowMessage(HELP_GAME_STARTER_STR); break;
				case HELP_PASS_PLAY: window.ShowMessage(HELP_PASS_PLAY_STR); break;
				case HELP_SHOOT_MOON: window.ShowMessage(HELP_SHOOT_MOON_STR); break;
				case HELP_GAME_LENGTH: window.ShowMessage(HELP_GAME_LENGTH_STR); break;
			}
		}

		/// <summary>
		/// These members only forward to ShowScreen and BuildContent.
		/// </summary>
		public void d() => ShowScreen();
		public void Show() => ShowScreen();
		public void Attach(DetailsBox b) => BuildContent(b);
		public void A(DetailsBox b) => BuildContent(b);

		public void ShowScreen()
		{
			window.OpenDialog("Game Rules", null, null, "StdButtonBack2", 300.0F, 210.0F, 1, 0, false, null);
			BuildContent(window.GetDetailsBox());
		}

		/// <summary>
		/// A null box is logged and left alone. Otherwise the box is styled and filled with the
		/// dialogue form of the rules text.
		/// </summary>
		public void BuildContent(DetailsBox b)
		{
			if (b == null)
			{
				Log2.LogStep("No button.");
				return;
			}

			b.SetWidthFactor(0.9F);
			b.SetButtonColor(1, Engine.Colour.Black, 0.7F, 1.0F);
			b.SetButtonColor(2, Engine.Colour.Black, 0.9F, 1.0F);
			b.TrimToFit();

			gameRulesMessage = null;
			gameRulesMessage = GameRulesString(true);
			if (gameRulesMessage != null)
			{
				b.SetText(gameRulesMessage);
				gameRulesMessage = null;
			}
			else
				b.SetText(null);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Stores the computed variation only when it differs, then refreshes only the variation
		/// list (initOption 2) so that the rule boxes are not reloaded while one is being handled.
		/// </summary>
		private void CustomGameVariationCheck()
		{
			sbyte gameVariation = GetGameVariationType();
			if (game.GetGameState(true).Settings.Top != gameVariation)
			{
				game.GetGameState(true).Settings.Top = gameVariation;
				InitializeScreen(null, 2, null);
			}
		}

		/// <summary>
		/// Returns the first default set that matches Cell02 to Cell09, or 5 when none match.
		/// Cell04 is ignored when Cell03 is 0; for example, a grid that matches set 1 except for
		/// QS-breaks still returns 1 if Hearts-broken is off. Game length is never compared.
		/// </summary>
		private sbyte GetGameVariationType()
		{
			ref GameData.CellGrid lib = ref tourLib();

			for (sbyte i = 0; i < 5; ++i)
			{
				ref GameData.CellGrid stdLib = ref GameOptions.DefaultOptionSets[i];
				if (lib.Cell02 == stdLib.Cell02 && lib.Cell03 == stdLib.Cell03 &&
					(lib.Cell03 == 0 || lib.Cell04 == stdLib.Cell04) &&
					lib.Cell05 == stdLib.Cell05 && lib.Cell06 == stdLib.Cell06 &&
					lib.Cell07 == stdLib.Cell07 && lib.Cell08 == stdLib.Cell08 &&
					lib.Cell09 == stdLib.Cell09)
				{
					return i;
				}
			}

			return 5;
		}

		/// <summary>
		/// Not allowed in network or ending states. If a match is in progress, the player must
		/// confirm ending it; otherwise the code goes on as if Yes had been chosen.
		/// </summary>
		private void ConfirmChange()
		{
			if (game.IsNetworkReady() || game.IsEndingState())
			{
				Log2.LogStep("Should not be called.");
				return;
			}

			if (game.GetHeartsGame().IsMatchInProgress(null, false, false))
			{
				window.AskYesNo(null, "This will end the current game.\n\nContinue?", new WindowManager.DialogCallback(OnEndGameChoice));
				return;
			}

			OnEndGameChoice(WindowManager.DialogResult.Yes);
		}

		/// <summary>
		/// After the match ends, OnData runs again so the mode and editability are worked out anew
		/// with no match in progress.
		/// </summary>
		private void OnEndGameChoice(WindowManager.DialogResult choice)
		{
			if (choice != WindowManager.DialogResult.Yes)
				return;

			game.GetHeartsGame().EndMatch(null, false);
			OnData(null);
		}

		/// <summary>
		/// The variation list is loaded with SetValue, so its handler reads the selected value. The
		/// game starter below follows the same pattern.
		/// </summary>
		void btnGameVariationHandler(Button button)
		{
			game.GetGameState(true).Settings.Top = button.GetSelectedSByte();
		}

		void btnPenaltyPointsHandler(Button button)
		{
			tourLib().Cell02 = button.GetSByte();
		}

		void btnHeartsMustBeBrokenHandler(Button button)
		{
			tourLib().Cell03 = button.GetSByte();
		}

		void btnQSBreaksHeartsHandler(Button button)
		{
			tourLib().Cell04 = button.GetSByte();
		}

		void btnBonusCardHandler(Button button)
		{
			tourLib().Cell05 = button.GetSByte();
		}

		void btnPlayPointCardInFirstTrickHandler(Button button)
		{
			tourLib().Cell06 = button.GetSByte();
		}

		void btnGameStarterHandler(Button button)
		{
			tourLib().Cell07 = button.GetSelectedSByte();
		}

		void btnPassPlayHandler(Button button)
		{
			tourLib().Cell08 = button.GetSByte();
		}

		void btnShootMoonHandler(Button button)
		{
			tourLib().Cell09 = button.GetSByte();
		}

		void btnGameLengthHandler(Button button)
		{
			// Stores the game length index, which SetupLengthButton keeps between 0 and 2.
			tourLib().Cell01 = button.GetSByte();
		}

		#endregion Private Methods


	}
}
