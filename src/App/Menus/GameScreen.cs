/*
 * Gathers the card game's menus, option pages and supporting services into one screen host built
 * around a single HeartsGame. The constructor creates each screen with the game and this host. It
 * wires the services through lambdas that read the game only when they are called, and it adds
 * three option pages to the ActionIds page list. CanShow then loads or registers every screen and
 * service, running all steps and returning false if any of them failed. RefreshScreens is called
 * from OnShowing, OnHiding and OnUpdate to reset shared services, while CheckScreensReady and
 * ResetScreens act on the services and on whichever screen id the base reports as current.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Account;
using App.Cameras;
using App.Core;
using Engine;
using Game;
using Screens;
using Utilities;


namespace App.Menus {
	public class GameScreen : Widgets.ScreenHost {

		/// <summary>
		/// Kept so OnShowing can reach RenderState; the same profile also goes to the base host,
		/// UserScreenHost, ActionIds and the ads screen.
		/// </summary>
		private readonly DisplayProfile profile;
		/// <summary>
		/// Every constructor lambda reads this field when it is invoked, not when it is built, so
		/// services see the game as it is at call time; the constructor only logs when it is null,
		/// which is why most lambdas guard with ?. or an explicit null check.
		/// </summary>
		private readonly HeartsGame game;
		public InGameMenu GameMenu;
		public MainMenuScreen MainMenu;
		/// <summary>
		/// OptionsMenu, DisplayMenu and SoundMenu are created with LocalState, OnlineState and
		/// MenuState respectively, and CheckScreensReady finds them through those ids rather than
		/// through the field names.
		/// </summary>
		public global::Screens.GameMenu OptionsMenu;
		public NetworkMenuScreen DisplayMenu;
		public global::Screens.MainMenu SoundMenu;
		public GameSetupScreen NewGameMenu;
		public HeartsRulesMenu RulesMenu;
		public AiPlayersPage PlayersPage;
		public StatisticsScreen Statistics;
		public ReplayScreen Replay;
		public GeneralOptionsPage GeneralOptions;
		public Boards.DisplayOptionsPage DisplayOptions;
		public SoundOptionsScreen SoundOptions;
		public TipsWindow Help;
		public global::Screens.CommandHandler Pause;
		public AwardsScreen Awards;
		public PreMpGameController PreMpGame;
		public LayoutOptionsPage LayoutOptions;
		public global::Screens.MainMenuScreen Ads;
		public Core.UserScreenHost UserScreens;
		public ActionIds Actions;
		public AccountScreens Accounts;
		public NetworkOptionsController NetworkOptions;
		public DeckIds Decks;
		public FileSystem Files;
		public CabinetSession Cabinet;
		public ReplayViewer Viewer;
		public ScreenController2 Contacts;
		public RecommendLauncher Recommend;


		/// <summary>
		/// These ids are passed to screens at construction or to this.A in CanShow, and they are
		/// compared with GetCurrentScreen in CheckScreensReady and ResetScreens; because those
		/// branches test equality in order, two equal ids would let the earlier branch take both
		/// screens.
		/// </summary>
		public static readonly ScreenId GameState = new ScreenId("GAME");
		public static readonly ScreenId MainState = new ScreenId("MAIN");
		public static readonly ScreenId LocalState = new ScreenId("LOCL");
		public static readonly ScreenId OnlineState = new ScreenId("ONLN");
		public static readonly ScreenId MenuState = new ScreenId("MENU");
		public static readonly ScreenId NewGameState = new ScreenId("NEWG");
		public static readonly ScreenId RuleState = new ScreenId("RULE");
		public static readonly ScreenId PlayersState = new ScreenId("PLRS");
		public static readonly ScreenId StatState = new ScreenId("STAT");
		public static readonly ScreenId ReplayState = new ScreenId("REPL");
		public static readonly ScreenId PauseState = new ScreenId("PAUS");
		public static readonly ScreenId AwardState = new ScreenId("AWRD");
		public static readonly ScreenId HelpState = new ScreenId("HELP");
		public static readonly ScreenId GeneralState = new ScreenId("GENL");
		public static readonly ScreenId DisplayState = new ScreenId("DISP");
		public static readonly ScreenId SoundsState = new ScreenId("SNDS");
		public static readonly ScreenId PromptState = new ScreenId("PRMP");
		public static readonly ScreenId PurchaseState = new ScreenId("PSMP");
		public static readonly ScreenId AdsState = new ScreenId("GADS");
		/// <summary>
		/// These three ids name the option pages inside the ActionIds page list, while
		/// GeneralState, DisplayState and SoundsState register the same page objects with this host
		/// in CanShow.
		/// </summary>
		public static readonly ScreenId GeneralOptionsState = new ScreenId("GENo");
		public static readonly ScreenId DisplayOptionsState = new ScreenId("DISo");
		public static readonly ScreenId SoundsOptionsState = new ScreenId("SNDo");


		/// <summary>
		/// Each accessor passes a non-null check on its field to Log2.LogCondition and then returns
		/// the field unchanged, so a caller still gets null when the field is unset;
		/// DebuggerStepThrough makes the debugger step over these bodies.
		/// </summary>
		[DebuggerStepThrough]
		public InGameMenu C() {
			Log2.LogCondition(this.GameMenu != null, "");
			return this.GameMenu;
		}

		/// <summary>
		/// The new modifier hides any inherited member of the same name: a call through a
		/// GameScreen reference returns the field, while a call through a base-typed reference
		/// reaches the inherited member instead.
		/// </summary>
		[DebuggerStepThrough]
		public new MainMenuScreen RequestRedraw() {
			Log2.LogCondition(this.MainMenu != null, "");
			return this.MainMenu;
		}

		[DebuggerStepThrough]
		public new global::Screens.GameMenu RequestLayout() {
			Log2.LogCondition(this.OptionsMenu != null, "");
			return this.OptionsMenu;
		}

		[DebuggerStepThrough]
		public new NetworkMenuScreen Initialize() {
			Log2.LogCondition(this.DisplayMenu != null, "");
			return this.DisplayMenu;
		}

		[DebuggerStepThrough]
		public global::Screens.MainMenu GetSoundMenu() {
			Log2.LogCondition(this.SoundMenu != null, "");
			return this.SoundMenu;
		}

		[DebuggerStepThrough]
		public TipsWindow GetHelpScreen() {
			Log2.LogCondition(this.Help != null, "");
			return this.Help;
		}

		[DebuggerStepThrough]
		public new GameSetupScreen IsActive() {
			Log2.LogCondition(this.NewGameMenu != null, "");
			return this.NewGameMenu;
		}

		[DebuggerStepThrough]
		public new HeartsRulesMenu Back() {
			Log2.LogCondition(this.RulesMenu != null, "");
			return this.RulesMenu;
		}

		[DebuggerStepThrough]
		public new AiPlayersPage Update() {
			Log2.LogCondition(this.PlayersPage != null, "");
			return this.PlayersPage;
		}

		[DebuggerStepThrough]
		public new StatisticsScreen Draw() {
			Log2.LogCondition(this.Statistics != null, "");
			return this.Statistics;
		}

		[DebuggerStepThrough]
		public new ReplayScreen Clear() {
			Log2.LogCondition(this.Replay != null, "");
			return this.Replay;
		}

		[DebuggerStepThrough]
		public GeneralOptionsPage GetGeneralOptions() {
			Log2.LogCondition(this.GeneralOptions != null, "");
			return this.GeneralOptions;
		}

		[DebuggerStepThrough]
		public new Boards.DisplayOptionsPage GetNextScreen() {
			Log2.LogCondition(this.DisplayOptions != null, "");
			return this.DisplayOptions;
		}

		[DebuggerStepThrough]
		public new SoundOptionsScreen GetPreviousScreen() {
			Log2.LogCondition(this.SoundOptions != null, "");
			return this.SoundOptions;
		}

		[DebuggerStepThrough]
		public new global::Screens.CommandHandler IsPopupOpen() {
			Log2.LogCondition(this.Pause != null, "");
			return this.Pause;
		}

		[DebuggerStepThrough]
		public new PreMpGameController IsOpen() {
			Log2.LogCondition(this.PreMpGame != null, "");
			return this.PreMpGame;
		}

		[DebuggerStepThrough]
		public new LayoutOptionsPage HasTransition() {
			Log2.LogCondition(this.LayoutOptions != null, "");
			return this.LayoutOptions;
		}

		[DebuggerStepThrough]
		public new global::Screens.MainMenuScreen Refresh() {
			Log2.LogCondition(this.Ads != null, "");
			return this.Ads;
		}

		[DebuggerStepThrough]
		public new Core.UserScreenHost Restart() {
			Log2.LogCondition(this.UserScreens != null, "");
			return this.UserScreens;
		}

		[DebuggerStepThrough]
		public ActionIds GetActionIds() {
			Log2.LogCondition(this.Actions != null, "");
			return this.Actions;
		}

		[DebuggerStepThrough]
		public AccountScreens GetAccountScreens() {
			Log2.LogCondition(this.Accounts != null, "");
			return this.Accounts;
		}

		[DebuggerStepThrough]
		public NetworkOptionsController GetNetworkOptions() {
			Log2.LogCondition(this.NetworkOptions != null, "");
			return this.NetworkOptions;
		}

		[DebuggerStepThrough]
		public DeckIds GetDeckIds() {
			Log2.LogCondition(this.Decks != null, "");
			return this.Decks;
		}

		[DebuggerStepThrough]
		public FileSystem GetFileSystem() {
			Log2.LogCondition(this.Files != null, "");
			return this.Files;
		}

		[DebuggerStepThrough]
		public CabinetSession GetCabinetSession() {
			Log2.LogCondition(this.Cabinet != null, "");
			return this.Cabinet;
		}

		[DebuggerStepThrough]
		public ReplayViewer GetReplayViewer() {
			Log2.LogCondition(this.Viewer != null, "");
			return this.Viewer;
		}

		/// <summary>
		/// These aliases forward to the accessors, so several names share one object: c,
		/// GetMenuScreen and RequestRedraw return MainMenu; GetTable, GetGameScreen and
		/// GetCornerButtons return GameMenu; l, GetScreenFactory, GetLayout and GetFocus return
		/// Actions.
		/// </summary>
		public MainMenuScreen c() => this.RequestRedraw();
		public MainMenuScreen GetMenuScreen() => this.RequestRedraw();
		public global::Screens.GameMenu D() => this.RequestLayout();
		public NetworkMenuScreen d() => this.Initialize();
		public AiPlayersPage G() => this.Update();
		public ReplayScreen H() => this.Clear();
		public PreMpGameController GetPreMpGameController() => this.IsOpen();
		public global::Screens.MainMenuScreen GetOtherGamesScreen() => this.Refresh();
		public ActionIds l() => this.GetActionIds();
		public ActionIds GetScreenFactory() => this.GetActionIds();
		public NetworkOptionsController m() => this.GetNetworkOptions();
		public FileSystem n() => this.GetFileSystem();
		public DeckIds N() => this.GetDeckIds();
		public CabinetSession GetTournamentMenus() => this.GetCabinetSession();
		public CabinetSession GetMenus() => this.GetCabinetSession();
		public Boards.DisplayOptionsPage I() => this.GetNextScreen();
		public HeartsRulesMenu f() => this.Back();
		public HeartsRulesMenu GetRulesPanel() => this.Back();
		public new PreMpGameController j() => this.IsOpen();
		public InGameMenu GetTable() => this.C();
		public PreMpGameController GetOptionsMenu() => this.IsOpen();
		public InGameMenu GetGameScreen() => this.C();
		public InGameMenu GetCornerButtons() => this.C();
		public ActionIds GetLayout() => this.GetActionIds();
		public ActionIds GetFocus() => this.GetActionIds();
		public Core.UserScreenHost GetTextures() => this.Restart();
		public ReplayScreen GetReplayPlayer() => this.Clear();



		/// <summary>
		/// Builds in dependency order: screens first, then UserScreens, then ActionIds, which takes
		/// UserScreens. FileSystem takes Actions, DeckIds takes Actions and Files, AccountScreens
		/// takes UserScreens and NetworkOptions takes Actions, and the cabinet, viewer, ads,
		/// contacts and recommend launcher come last; moving a construction ahead of its inputs
		/// would pass null.
		/// </summary>
		public GameScreen(DisplayProfile profile, LaunchManager launcher, HeartsGame heartsGame, Widgets.WindowManager windows) : base(profile, windows, false) {

			this.profile = profile;
			Log2.LogCondition(this.profile != null, "No program");
			this.game = heartsGame;
			Log2.LogCondition(this.game != null, "No game");

			// Screens built with an id know it from the start; those built without one here get
			// their id when CanShow passes them to this.A with RuleState, PlayersState and the
			// other ids.
			this.GameMenu = new InGameMenu(heartsGame, this, GameState);

			this.MainMenu = new MainMenuScreen(heartsGame, this, MainState);
			this.OptionsMenu = new global::Screens.GameMenu(heartsGame, this, LocalState);
			this.DisplayMenu = new NetworkMenuScreen(heartsGame, this, OnlineState);
			this.SoundMenu = new global::Screens.MainMenu(heartsGame, this, MenuState);
			this.NewGameMenu = new GameSetupScreen(heartsGame, this, NewGameState);
			this.RulesMenu = new HeartsRulesMenu(heartsGame, this);
			this.PlayersPage = new AiPlayersPage(heartsGame, this);
			this.Statistics = new StatisticsScreen(heartsGame, this, StatState);
			this.Replay = new ReplayScreen(heartsGame, this, ReplayState);
			this.GeneralOptions = new GeneralOptionsPage(heartsGame, this);
			this.DisplayOptions = new Boards.DisplayOptionsPage(heartsGame, this);
			this.SoundOptions = new SoundOptionsScreen(heartsGame, this);
			this.Help = new TipsWindow(heartsGame, this, HelpState);
			this.Pause = new global::Screens.CommandHandler(heartsGame, this);
			// The awards screen is built from the HUD's awards list through unguarded calls, so
			// GetHudManager must already return an object when this constructor runs.
			this.Awards = new AwardsScreen(this, heartsGame.GetHudManager().GetAwardsList(), launcher);
			this.PreMpGame = new PreMpGameController(heartsGame, this);
			this.LayoutOptions = new LayoutOptionsPage(heartsGame, this);
			// A missing localization entry leaves this text argument null through the ?. chain
			// instead of failing.
			this.UserScreens = new Core.UserScreenHost(profile, launcher, this, windows, Localization.D("Country_Note_Scores")?.CRz, true);

			// The device checks in this argument list are evaluated once here, so the flags do not
			// follow later changes; the lambdas, by contrast, query this.game on every call.
			this.Actions = new ActionIds(profile, launcher, this, windows, this.UserScreens, null, true, !DeviceDetector.IsHybridPhoneOrTablet(), false, !DeviceDetector.IsHeadless(), !DeviceDetector.IsHybridPhoneOrTablet(), true, false, true, !DeviceDetector.IsHybridPhoneOrTablet(), false, false, true, true,
				() => this.game.GetGameOptions(),
				() => this.game != null && this.game.GetMode() == HeartsGame.GameMode.Playing,
				() => DeviceDetector.IsHybridAvailable(),
				() => { },
				() => {
					// Returns false when there is no game, otherwise opens the main menu and
					// reports true; FileSystem and DeckIds receive the same logic.
					if (this.game == null) {
						return false;
					}
					this.game.ShowMainMenu();
					return true;
				},
				(in Dimension area, bool show) => this.game?.ShowScoreCards(in area, show),
				() => this.game?.GetTimers(),
				() => this.game?.ResetTimers(true),
				() => {
					// Yields null until the game has a user, so the game state is not read before
					// then.
					if (this.game == null || this.game.GetUser() == null) {
						return null;
					}
					return this.game.GetGameState(true).bQS;
				},
				() => this.game?.ApplyLighting(true),
				this.GetKeyBindings,
				null,
				(int index, out int count) => PackLoader.LoadPack(this.game, index, out count),
				item => PackLoader.IsPackValid(this.game, item));

			this.Files = new FileSystem(launcher, this, this.Actions, null, DeviceDetector.IsHybridDesktopOrOff(), true, true,
				() => this.game != null && this.game.GetMode() == HeartsGame.GameMode.Playing,
				() => {
					if (this.game == null) {
						return false;
					}
					this.game.ShowMainMenu();
					return true;
				},
				(in Dimension area, bool show) => this.game?.ShowScoreCards(in area, show),
				show => this.game?.ApplyCursor(show),
				() => this.game?.GetUiPanels(),
				null);

			// DeckIds reads cards, rules, dealer and user data lazily through ?. chains, so each
			// of those lambdas yields null when the game or user is missing.
			this.Decks = new DeckIds(this, launcher, this.Actions, this.Files, null, false,
				() => this.game?.GetCards(),
				() => this.game?.GetGameRules(),
				() => this.game?.GetDealer(),
				() => {
					if (this.game == null) {
						return false;
					}
					this.game.ShowMainMenu();
					return true;
				},
				() => this.game?.GetUser()?.A(true),
				() => this.game?.GetUser()?.iI,
				true, true, Localization.D("Decks_Lock4ColsMessageStd")?.CRz);

			this.Accounts = new AccountScreens(this, launcher, this.UserScreens,
				() => {
					Log2.LogCondition(this.game != null, "");
					return this.game.GetUser();
				},
				close => {
					Log2.LogCondition(this.game != null, "");
					this.game.CloseSession(close);
				},
				() => {
					Log2.LogCondition(this.game != null, "");
					return this.game.GetLobbyHost();
				},
				"TelriLia' Hearts 3");

			this.NetworkOptions = new NetworkOptionsController(this, launcher, windows, this.Actions,
				() => {
					Log2.LogCondition(this.game != null, "");
					return this.game.GetUser();
				},
				() => {
					Log2.LogCondition(this.game != null, "");
					return this.game.GetGroup();
				},
				() => {
					Log2.LogCondition(this.game != null, "");
					return this.game.GetGameState(true)?.bQu;
				},
				(type, name, flag) => {
					Log2.LogCondition(this.game != null, "");
					// Each call runs H on the network before A, which receives the type, name and
					// flag.
					this.game.GetNetwork().H();
					this.game.GetNetwork().A(type, name, flag);
				},
				null);

			// The factory delegate binds to OptionsMenu's i method, obtained through
			// RequestLayout, so OptionsMenu must already exist; a later reassignment of
			// OptionsMenu does not change the bound target.
			this.Cabinet = new CabinetSession(this, launcher, new CabinetSession.SessionFactory(this.RequestLayout().i));
			this.Viewer = new ReplayViewer(this, launcher);
			this.Ads = new global::Screens.MainMenuScreen(profile, null, this, launcher);
			// Tell a Friend in Titles opens the recommend screen, whose Contacts button adds contacts.
			this.Contacts = new ScreenController2(this, launcher, null, heartsGame.GetProgram()?.GetPrimaryKey());
			// Contacts is passed in here, so it is built first; the email lambda returns null
			// whenever the game, user, iJ or account details are missing.
			this.Recommend = new RecommendLauncher(this, launcher, this.Contacts, () => this.game?.GetUser()?.iJ?.GetAccountDetails()?.Email, ContactOptions.AppInfo.Hearts, GameInfo.GetVersionMajor(), heartsGame.GetProgram()?.GetPrimaryKey(), null);


			// Adds the general, display and sound option pages, in that order, to the page list
			// returned by Actions.A(false). Each descriptor wires that page's command, context,
			// redraw, load, confirm and save handlers under the *OptionsState ids rather than the
			// ids CanShow uses.
			this.Actions.A(false).A(new EngineConstants.PageDescriptor { CRg = GeneralOptionsState, CRH = new EngineConstants.LocalizedText("Main", "Options_MainTitleShort"), CRh = new EngineConstants.LocalizedText("General Options", "Options_MainTitle"), CRI = new EngineConstants.CommandHandler(this.GeneralOptions.OnCommand), CRi = new EngineConstants.ScreenGetter(((Widgets.Control)this.GeneralOptions).BindContext), CRj = new EngineConstants.RefreshHandler(this.GeneralOptions.OnRedraw), CRK = new EngineConstants.EnabledGetter(((Widgets.Control)this.GeneralOptions).OnLoad), CRJ = new EngineConstants.ConfirmHandler(this.GeneralOptions.OnConfirm), CRk = new EngineConstants.CloseHandler(this.GeneralOptions.SaveIfConfirmed) });
			this.Actions.A(false).A(new EngineConstants.PageDescriptor { CRg = DisplayOptionsState, CRH = new EngineConstants.LocalizedText("Display", "Options_DisplayTitleShort"), CRh = new EngineConstants.LocalizedText("Display Options", "Options_DisplayTitle"), CRI = new EngineConstants.CommandHandler(this.DisplayOptions.OnCommand), CRi = new EngineConstants.ScreenGetter(((Widgets.Control)this.DisplayOptions).BindContext), CRj = new EngineConstants.RefreshHandler(this.DisplayOptions.OnRedraw), CRK = new EngineConstants.EnabledGetter(this.DisplayOptions.OnLoad), CRJ = new EngineConstants.ConfirmHandler(this.DisplayOptions.OnConfirm), CRk = new EngineConstants.CloseHandler(this.DisplayOptions.SaveIfConfirmed) });
			this.Actions.A(false).A(new EngineConstants.PageDescriptor { CRg = SoundsOptionsState, CRH = new EngineConstants.LocalizedText("Sounds", "Options_SoundsTitleShort"), CRh = new EngineConstants.LocalizedText("Sounds", "Options_SoundsTitle"), CRI = new EngineConstants.CommandHandler(this.SoundOptions.OnCommand), CRi = new EngineConstants.ScreenGetter(((Widgets.Control)this.SoundOptions).BindContext), CRj = new EngineConstants.RefreshHandler(this.SoundOptions.OnRedraw), CRK = new EngineConstants.EnabledGetter(((Widgets.Control)this.SoundOptions).OnLoad), CRJ = new EngineConstants.ConfirmHandler(this.SoundOptions.OnConfirm), CRk = new EngineConstants.CloseHandler(this.SoundOptions.SaveIfConfirmed) });
			// ShowAllKeys is set only when D(true) returns an object; the assignment itself goes
			// through D(false).
			if (this.Actions.D(true) != null) {
				this.Actions.D(false).ShowAllKeys = true;
			}

			// Runs after the three option pages were added, so NetworkOptions and Files receive
			// Actions with those pages already registered.
			this.NetworkOptions.ShowNetworkOptions(this.Actions);
			this.Files.A(this.Actions.A(false));
		}

		/// <summary>
		/// Builds a new list on every call; the method is handed to ActionIds as a delegate, so the
		/// list is rebuilt whenever ActionIds asks for it. It holds six entries, or seven when the
		/// device is not headless, with the fullscreen binding placed just before the main-menu
		/// one.
		/// </summary>
		private List<KeyHelpScreen.KeyBinding> GetKeyBindings() {
			List<KeyHelpScreen.KeyBinding> s = new List<KeyHelpScreen.KeyBinding>();
			s.Add(KeyHelpScreen.CreateOptionsKeyBinding("O"));
			s.Add(KeyHelpScreen.CreateCameraKeyBinding());
			s.Add(KeyHelpScreen.CreateBoardKeyBinding());
			s.Add(KeyHelpScreen.CreateEditBoardKeyBinding());
			s.Add(KeyHelpScreen.CreateEditDeckKeyBinding());
			if (!DeviceDetector.IsHeadless()) {
				s.Add(KeyHelpScreen.CreateFullscreenKeyBinding());
			}
			s.Add(KeyHelpScreen.CreateMainMenuKeyBinding());
			return s;
		}

		/// <summary>
		/// Keeps a running result instead of returning early, so a failed step does not stop the
		/// later ones; it returns true only when every step succeeded.
		/// </summary>
		public override bool CanShow() {
			bool s = true;
			if (!((ScreenBase)this.GameMenu).TryLoad()) {
				s = false;
			}
			if (!((ScreenBase)this.MainMenu).TryLoad()) {
				s = false;
			}
			if (!((ScreenBase)this.OptionsMenu).TryLoad()) {
				s = false;
			}
			if (!((ScreenBase)this.DisplayMenu).TryLoad()) {
				s = false;
			}
			if (!((ScreenBase)this.SoundMenu).TryLoad()) {
				s = false;
			}
			if (!((ScreenBase)this.NewGameMenu).TryLoad()) {
				s = false;
			}
			// Screens constructed without an id are registered here through this.A under their
			// state id.
			if (!this.A(RuleState, this.RulesMenu)) {
				s = false;
			}
			if (!this.A(PlayersState, this.PlayersPage)) {
				s = false;
			}
			if (!((ScreenBase)this.Statistics).TryLoad()) {
				s = false;
			}
			if (!((ScreenBase)this.Replay).TryLoad()) {
				s = false;
			}
			if (!this.A(GeneralState, this.GeneralOptions)) {
				s = false;
			}
			if (!this.A(SoundsState, this.SoundOptions)) {
				s = false;
			}
			if (!this.A(DisplayState, this.DisplayOptions)) {
				s = false;
			}
			if (!((ScreenBase)this.Help).TryLoad()) {
				s = false;
			}
			if (!this.A(PauseState, this.Pause)) {
				s = false;
			}
			if (!this.A(AwardState, this.Awards)) {
				s = false;
			}
			if (!this.A(PromptState, this.PreMpGame)) {
				s = false;
			}
			if (!this.A(PurchaseState, this.LayoutOptions)) {
				s = false;
			}
			if (!this.A(AdsState, this.Ads)) {
				s = false;
			}
			// The || stops at the first false, so Recommend.Show is skipped when Contacts.Connect
			// fails.
			if (!this.Contacts.Connect() || !this.Recommend.Show()) {
				s = false;
			}
			if (!this.UserScreens.RegisterScreens(true)) {
				s = false;
			}
			if (!this.Actions.C()) {
				s = false;
			}
			if (!this.Accounts.RegisterScreens()) {
				s = false;
			}
			if (!this.NetworkOptions.RegisterPages()) {
				s = false;
			}
			if (!this.Decks.c()) {
				s = false;
			}
			if (!this.Files.A()) {
				s = false;
			}
			if (!this.Cabinet.IsReady()) {
				s = false;
			}
			if (!this.Viewer.IsReady()) {
				s = false;
			}
			return s;
		}

		/// <summary>
		/// Reports false and logs which check failed when the window's p() check fails or the base
		/// host is not open; IsPlayable builds on this result.
		/// </summary>
		public bool IsMenuOpen() {
			if (!base.GetWindow().p()) {
				Log2.LogStep("MWin is not on.");
				return false;
			}
			if (!base.IsOpen()) {
				Log2.LogStep("Screens are not on.");
				return false;
			}
			return true;
		}

		public bool IsPlayable() {
			if (!this.IsMenuOpen()) {
				return false;
			}
			// Even with the menu open, the game is not playable while the window's aN() is true.
			if (base.GetWindow().aN()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sets RenderState to zero when it exists and shows the state machine window only while the game is
		/// in Menu mode.
		/// </summary>
		public override void OnShowing() {
			// Runs RefreshScreens first, as OnHiding and OnUpdate also do, so each show starts
			// from reset option pages and services.
			this.RefreshScreens();
			if (profile.RenderState != null) {
				this.profile.RenderState.A(0f, 0f, 0f);
			}

			// SetMpsiFlags runs only when GetGroup returns a group; ApplyCursor(true) always runs.
			game.GetGroup()?.SetMpsiFlags(true, true);
			game.ApplyCursor(true);
			if (game.GetMode() == HeartsGame.GameMode.Menu) {
				game.GetStateMachine().C().Show(true);
			}
		}

		public override void OnHiding() {
			this.RefreshScreens();
			base.GetWindow().N().c();
		}

		public override void OnScreenEntered(ScreenId s) {
			// Does nothing before the game has a user, which leaves the layout manager and group
			// untouched until then.
			if (!game.HasUser()) {
				return;
			}
			this.game.GetLayoutManager().A();
			this.game.GetGroup()?.RefreshUi();
		}

		/// <summary>
		/// Mirrors OnShowing with opposite arguments, ApplyCursor(false) and, in Menu mode,
		/// Hide(false) on the state machine's screen; it also refreshes the group UI and the layout
		/// on every call.
		/// </summary>
		public override void OnUpdate() {
			this.RefreshScreens();
			if (game.GetGroup() != null) {
				this.game.GetGroup().SetMpsiFlags(true, true);
				this.game.GetGroup().RefreshUi();
			}
			game.ApplyCursor(false);
			if (game.GetMode() == HeartsGame.GameMode.Menu) {
				game.GetStateMachine().C().Hide(false);
			}
			this.game.GetLayoutManager().A();
		}

		/// <summary>
		/// Each service is reached through ?., so an unassigned member is skipped; Cabinet.OnClose
		/// and Viewer.Stop here pair with Cabinet.OnOpen and Viewer.Start in ResetScreens.
		/// </summary>
		public void RefreshScreens() {
			this.game.GetGroup()?.ClearMatch();
			this.GeneralOptions?.OnLoad();
			this.DisplayOptions?.OnLoad();
			this.SoundOptions?.OnLoad();
			this.Actions?.D();
			this.Decks?.D();
			this.Accounts?.InitializeScreens();
			this.Files?.a();
			this.Cabinet?.OnClose();
			this.Viewer?.Stop();
		}

		/// <summary>
		/// The service checks all run regardless of earlier failures. After them only the branch
		/// for the current screen runs, and of those branches only the game screen's RefreshWindow
		/// result can make the method return false; on StatState with every service ready,
		/// CanRefresh is called and the result stays true.
		/// </summary>
		public bool CheckScreensReady() {
			bool s = true;
			if (this.Accounts != null && !this.Accounts.ValidateCurrentScreen()) {
				s = false;
			}
			if (this.NetworkOptions != null && !this.NetworkOptions.CanLeaveStatus()) {
				s = false;
			}
			if (this.Decks != null && !this.Decks.d()) {
				s = false;
			}
			if (this.Cabinet != null && !this.Cabinet.CanClose()) {
				s = false;
			}
			if (this.Viewer != null && !this.Viewer.IsActive()) {
				s = false;
			}
			if (base.GetCurrentScreen() == GameState) {
				if (!this.GameMenu.RefreshWindow()) {
					s = false;
				}
			} else if (base.GetCurrentScreen() == MainState) {
				this.MainMenu.GetResources();
			} else if (base.GetCurrentScreen() == LocalState) {
				((ButtonScreenBase)this.OptionsMenu).TryLoad();
			} else if (base.GetCurrentScreen() == OnlineState) {
				((ButtonScreenBase)this.DisplayMenu).TryLoad();
			} else if (base.GetCurrentScreen() == MenuState) {
				((ButtonScreenBase)this.SoundMenu).TryLoad();
			} else if (base.GetCurrentScreen() == NewGameState) {
				((ButtonScreenBase)this.NewGameMenu).TryLoad();
			} else if (base.GetCurrentScreen() == PlayersState) {
				// Pairs with DisposeSprites in ResetScreens.
				this.PlayersPage.CreateSprites();
			} else if (base.GetCurrentScreen() == ReplayState) {
				this.Replay.IsEnabled();
			} else if (base.GetCurrentScreen() == StatState) {
				this.Statistics.CanRefresh();
			} else if (base.GetCurrentScreen() == HelpState) {
				((ButtonScreenBase)this.Help).TryLoad();
			} else if (base.GetCurrentScreen() == AdsState) {
				// Pairs with ClearImages in ResetScreens, which likewise runs only while the ads
				// screen is current.
				this.Ads.SetupPictures();
			}
			return s;
		}

		/// <summary>
		/// Services go through ?., but the screens are called directly, so this needs a fully
		/// constructed host; the menu screens are reset with a null argument to ResetTo or
		/// ReturnToScreen.
		/// </summary>
		public void ResetScreens() {
			this.Accounts?.RefreshScreens();
			this.NetworkOptions?.ResetStatus();
			this.Decks?.E();
			this.Cabinet?.OnOpen();
			this.Viewer?.Start();
			this.GameMenu.Relayout();

			this.MainMenu.ReturnToScreen(null);
			this.OptionsMenu.ResetTo(null);
			this.DisplayMenu.ResetTo(null);
			this.SoundMenu.ResetTo(null);
			this.NewGameMenu.ResetTo(null);
			this.PlayersPage.DisposeSprites();
			this.Statistics.TryLoad();
			this.Replay.TryLoad();
			this.Help.ResetTo(null);
			if (base.GetCurrentScreen() == AdsState) {
				this.Ads.ClearImages();
			}

		}
	}
}
