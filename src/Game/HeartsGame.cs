using System;
using System.Reflection;
using ProtoBuf.Meta;
using Microsoft.Xna.Framework;
using Engine;
using CardsCore;
using Utilities;
using Account;
using App.Core;
using App.Menus;
using App.Widgets;
using App.Cameras;
using App.Boards;
using Screens;

namespace Game
{
	public class HeartsGame
	{
		#region vars

		internal readonly HeartsForm program;
		internal readonly Logger2 logger;
		private readonly string logName;
		private readonly int instanceId;
		private readonly LaunchManager launchManager;
		private readonly Metrics metrics;
		private readonly WindowManager windowManager;
		private readonly GameScreen gameScreen;
		private Account2 account;
		private OptionsManager optionsManager;
		private SpeechBubble speechBubble;
		private MultiplayerGame multiplayerGame;
		private MultiplayerSession2 multiplayerSession;
		private readonly AchievementManager achievements;
		private Tournament tournament;
		private UserCabinet userCabinet;
		private readonly TableCommands mainMenu;
		private readonly GameActions gameActions;
		private readonly Cards cards;
		private readonly CardDeckLoader deckLoader;
		private readonly DeckManager deckManager;
		private readonly GameContext gameContext;
		private readonly HeartsLayout heartsLayout;
		private readonly RoundScorePanel roundScorePanel;
		private readonly GameStatistics statistics;
		private readonly HeartsSoundManager sounds;
		private readonly CameraController2 camera;
		private readonly Board board;
		private readonly GameTimer timer;
		private readonly TableCommands rightMenu;
		private sbyte deckGenState;
		private sbyte viewMode;
		private double recordedTime;
		private double nextCheckTime;
		internal bool exitRequested;
		private bool updateDialogShown;
		private PanelLayout panelLayout;
		public GameMode gameMode;
		public Texture scoreBgTexture;
		public Texture tableTexture;
		public Texture backTexture;
		public Texture miscTexture;
		public float cardSpeed;
		public LayoutVars layoutVars;
		public CardLayout layoutData;
		static bool LoadModelsForProtobufDone;
		private int lightingWarnings;
		private Vector2 centeredCursor;
		private Vector2 cursorPosition;
		const sbyte NormalScaleHigh4 = 2;
		const sbyte ExtraScalerHigh = 4;
		public RuleSettings pendingSettings;
		private sbyte loginState;
		private CardGroup menuCardGroup;

		#endregion vars

		#region public read-only accessors

		[System.Diagnostics.DebuggerStepThrough]
		public HeartsForm GetProgram()
		{
			return program;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public LaunchManager GetModules()
		{
			return launchManager;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public ResolutionSettings GetRequiredSettings(bool assert = true)
		{
			if (launchManager?.Module == null)
			{
				if (assert)
				{
					Log2.LogNoteF(null);
				}

				return null;
			}

			return launchManager.Module;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public ref ResolutionSettings.ModuleSettings GetResolutionSettings()
		{
			logger.B(launchManager != null && launchManager.Module != null, "");
			return ref launchManager.Module.aWd;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public Account2 GetUser()
		{
			return account;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public bool HasUser()
		{
			if ((account == null) || !account.iK)
			{
				return false;
			}

			return true;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public OptionsManager GetGame()
		{
			if (optionsManager == null)
			{
				Log2.LogNoteF(null);
			}

			return optionsManager;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public OptionsManager.OptionsData GetGameState(bool assert = true)
		{
			OptionsManager.OptionsData data = optionsManager?.GetOptions();
			if (data == null && assert)
			{
				Log2.LogNoteF(null);
			}

			return data;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public OptionsManager.UserExtraData GetUserExtraData()
		{
			return GetGame()?.GetUserExtraData(false);
		}

		[System.Diagnostics.DebuggerStepThrough]
		public bool IsPlayingMode()
		{
			if (gameMode == GameMode.Playing)
			{
				return true;
			}

			return false;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public string GetGameName()
		{
			return logName;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public string GetGameNamePrefix()
		{
			if (StringUtil.A(logName, "Game"))
			{
				return "";
			}

			return logName + ":";
		}

		[System.Diagnostics.DebuggerStepThrough]
		public int GetInstanceId()
		{
			return instanceId;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public WindowManager GetMenu()
		{
			if (windowManager == null)
			{
				Log2.LogNoteF(null);
			}

			return windowManager;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public GameScreen GetStateMachine()
		{
			if (gameScreen == null)
			{
				Log2.LogNoteF(null);
			}

			return gameScreen;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public LayoutVars GetLayoutVars()
		{
			return layoutVars;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public CardLayout GetLayoutData()
		{
			return layoutData;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public AchievementManager GetHudManager()
		{
			if (achievements == null)
			{
				Log2.LogNoteF(null);
			}

			return achievements;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public UserCabinet GetUsersStore()
		{
			return userCabinet;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public Tournament GetSavedGameStore()
		{
			if (tournament == null)
			{
				Log2.LogNoteF(null);
			}

			return tournament;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public bool IsReady()
		{
			return true;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public TableCommands GetMainMenu()
		{
			return mainMenu;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public GameActions GetLayoutManager()
		{
			return gameActions;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public Cards GetCards()
		{
			return cards;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public CardDeckLoader GetDealer()
		{
			return deckLoader;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public DeckManager GetGameRules()
		{
			return deckManager;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public GameContext GetHeartsGame()
		{
			return gameContext;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public HeartsLayout GetViewport()
		{
			return heartsLayout;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public RoundScorePanel GetAnimator()
		{
			return roundScorePanel;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public GameStatistics GetPlayMode()
		{
			return statistics;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public HeartsSoundManager GetPopups()
		{
			return sounds;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public PanelLayout GetScoreBoard()
		{
			return panelLayout;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public CameraController2 GetTimers()
		{
			return camera;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public Board GetUiPanels()
		{
			return board;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public GameMode GetMode()
		{
			return gameMode;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public GameTimer GetHelpOverlay()
		{
			return timer;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public TableCommands GetRightMenu()
		{
			return rightMenu;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public GameData.PlayerRecord GetDisplayOptions()
		{
			return GetGameState(true).AudioSettings;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public ref GameData.CellGrid GetDisplayOptionsRef()
		{
			return ref GetGameState(true).ScoreTable;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public override string ToString()
		{
			return logName + ":HG";
		}

		#endregion public read-only accessors

		#region public interface

		bool FirstGame = true;

		public HeartsGame(HeartsForm program, LaunchManager modules, string logName, int id)
		{
			logger = new Logger2((logName != null) ? logName : "Game", new Logger2.LogSink(program.GetStartupSettings), "HeartsGame::", 0, false);
			this.program = program;
			metrics = program.T();
			launchManager = modules;
			logger.B((object)this.program != null, "no program");
			logger.B(launchManager != null, "no modules");
			logger.B(metrics != null, "no window");
			if (logName != null)
			{
				this.logName = logName;
			}
			else
			{
				this.logName = "Game";
			}

			instanceId = id;
			pendingSettings = new RuleSettings(true);
			windowManager = new WindowManager(this.program);
			camera = new CameraController2(this.program, null);
			board = new Board(this.program, null);
			achievements = new AchievementManager(this);
			gameScreen = new GameScreen(this.program, launchManager, this, windowManager);
			scoreBgTexture = new Texture(this.program, null, false);
			tableTexture = new Texture(this.program, null, false);
			backTexture = new Texture(this.program, null, false);
			miscTexture = new Texture(this.program, null, false);
			layoutVars = new LayoutVars();
			layoutData = new CardLayout();
			cards = new Cards(this.program);
			deckLoader = new CardDeckLoader(this.program, launchManager, cards, false);
			deckManager = new DeckManager(this.program, launchManager, cards, deckLoader, new DeckManager.ReadyCheck(() => true));
			gameContext = new GameContext(this);
			heartsLayout = new HeartsLayout(this);
			roundScorePanel = new RoundScorePanel(this);
			mainMenu = new TableCommands(this);
			gameActions = new GameActions(this);
			statistics = new GameStatistics(this);
			sounds = new HeartsSoundManager(this);
			timer = new GameTimer(this);
			rightMenu = new TableCommands(this);
			panelLayout = new PanelLayout(this.program);
			gameMode = GameMode.Unset;
			cardSpeed = 100f;

			cards.A(new Cards.CardFlagAction(OnTimerElapsed));
			gameScreen.IsOpen().RefreshHearts();
		}

		public Screens.CameraScreen GetGameView()
		{
			return GetStateMachine().l().a(false);
		}

		public App.Boards.BoardEditor GetAudio()
		{
			return GetStateMachine().n().a(false);
		}

		public Screens.DeckGenScreen GetCamera()
		{
			return GetStateMachine().N().a();
		}

		public BoardScreen GetAudioRef()
		{
			return GetStateMachine().n().A(false);
		}

		public Screens.LightsPanel GetInput()
		{
			return GetStateMachine().l().C(false);
		}

		public DeckScreen GetOverlay()
		{
			return GetStateMachine().N().A();
		}

		internal void ResetCards()
		{
			GetGameView().A(true);
			cards.A(new Cards.CardEntry(HandleDlcAction));
			heartsLayout.ApplyLayout(DisplayProfile.Layout.Unset);
			SetMode(GameMode.Unset);
		}

		public void A(GameMode newMode) => SetMode(newMode);

		public void SetMode(GameMode newMode)
		{
			if (gameMode == newMode)
			{
				return;
			}

			gameMode = newMode;
		}

		internal bool LoadAssets()
		{
			windowManager.wc = true;
			windowManager.wD = true;
			windowManager.a(true);
			SkinLoader.LoadButtonTextures(windowManager, ResourcePaths.ContentRootPath, "Buttons.png");
			windowManager.Fonts.a();
			windowManager.Fonts.A("Main");
			SkinLoader.LoadTextFonts(windowManager, 0);
			ConfigureWindowManager();
			achievements.GetAwardsList().A(HeartsSoundManager.GetEngine());
			return true;
		}

		void ConfigureWindowManager()
		{
			SkinLoader.ApplyDefaultLayout(windowManager);
			if (DeviceDetector.IsXbox())
			{
				windowManager.SkinOptions.BTX[0].BsJ *= 1.5f;
				windowManager.SkinOptions.BTX[0].BsI *= 1.5f;
			}
			windowManager.SkinOptions.BTG = 0;
			windowManager.SkinOptions.BTg = false;
			ButtonLayoutStyler.ApplyButtonLayout(program, windowManager);
		}

		public void ShowMessage(string text)
		{
			windowManager.C(text);
		}

		public void ShowMessageWithTitle(string title, string text)
		{
			windowManager.b(title, text);
		}

		internal bool StartGame()
		{
			InitializeGame();
			ResetScene();
			SetMode(GameMode.Ended);
			((App.Widgets.ScreenHost)gameScreen).Initialize();
			gameScreen.Restart().ApplyCurrentState();
			return true;
		}

		internal void UpdateGame()
		{
			if (DeviceDetector.IsHybridDesktopOrOff())
			{
				ResetScene();
				return;
			}
			RebuildScene();
		}

		void ResetScene()
		{
			if (program.RenderState != null)
			{
				program.RenderState.G();
				program.RenderState.J();
				program.RenderState.B(false);
			}
			ApplyViewMode(0);
			ResetTimers(false);
			ReloadLayoutVars();
			heartsLayout.ApplyLayoutSize(0f, 0f, DisplayProfile.Layout.Unset);
			gameContext.q();
			board.LayoutBoardMesh();
			gameActions.A();
			if (((App.Widgets.ScreenHost)gameScreen)?.IsOpen() ?? false)
			{
				((App.Widgets.ScreenHost)gameScreen).Draw();
			}
			GetNetwork()?.Suspend();
			switch (gameMode)
			{
				case GameMode.Playing:
					camera.ApplyCamera(10, null);
					ResetTimers(false);
					break;
				case GameMode.Menu:
					break;
			}
			gameContext.G();
			roundScorePanel.UpdateLayout();
			GetRequiredSettings(true).f();
		}

		void LoadProtobufTypes()
		{
			if (LoadModelsForProtobufDone)
			{
				return;
			}

			if (gameContext?.a((string)null, false) != true)
			{
				LoadModelsForProtobufDone = true;
				return;
			}

			Log2.PerformanceTimer perfTimer = new Log2.PerformanceTimer(null, null, false, 0);
			perfTimer.Report("Begin.", null, 0);
			RuntimeTypeModel.Default.Add(typeof(GameContext.HeartsSavedGame), true);
			for (int i = 0; i < 4; i++)
			{
				RuntimeTypeModel.Default.CompileInPlace();
			}
			perfTimer.ReportEnd(null, null, 0);
			LoadModelsForProtobufDone = true;
		}

		public void ApplyLighting(bool force = false)
		{
			if (gameMode == GameMode.Playing && !force)
			{
				ApplyCursor(false);
				return;
			}

			if (!HasUser())
			{
				return;
			}

			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				program.RenderState.A(0.3f);
				program.RenderState.X();
				BlendModes blend = program.RenderState;
				ColourRGB white = Colour.White;
				blend.B(in white);
				BlendModes lightBlend = program.RenderState;
				Vector3 lightPosition = new Vector3(50f, 50f, 100f);
				lightBlend.A(in lightPosition);
			}
			else
			{
				LightingSettings.Options lighting = GetGameState(true).InputSettings;
				if ((sbyte)lighting.System == 0)
				{
					program.RenderState.A(lighting.DirectionalAmbientLevel);
					program.RenderState.X();
					program.RenderState.B(in lighting.MainColour);
					program.RenderState.a(100f, -100f, 150f);
				}
				else
				{
					if (lightingWarnings < 5)
					{
						logger.U(null);
						lightingWarnings++;
					}
					program.RenderState.x();
					program.RenderState.A(0, lighting.MainColour, Colour.Black, new Vector3(0f, 0f, lighting.PointHeight), 400f, lighting.PointIntensity, 1f, 0f, 0f);
				}
			}

			ApplyCursor(false);
		}

		internal LaunchManager.Options GetGameOptions()
		{
			if (account == null || !account.iK)
			{
				return null;
			}

			if (optionsManager == null)
			{
				return null;
			}

			return optionsManager.GetOptions().HostOptions;
		}

		internal bool HandleDlcAction(Cards.DecksPackDlcAction action)
		{
			switch (action)
			{
				case Cards.DecksPackDlcAction.IsAvailable:
					return true;
				case Cards.DecksPackDlcAction.IsActivated:
					return GetModules().Display.a(false, false)?.BeL ?? false;
				case Cards.DecksPackDlcAction.HasJustBeenPurchased:
					GetModules().Display.a(true, true).BeL = true;
					if (!GetModules().Display.a())
					{
						return false;
					}
					if (windowManager.e(false))
					{
						windowManager.B(Localization.B("Upgrades_YourPurchasedItemIsNowAvailable", "Your item is now available!", false));
					}
					return true;
				default:
					Log2.LogNoteH(null);
					return false;
			}
		}

		internal bool StartSession(Account2 user, bool loadFlag, bool cancel)
		{
			if (cancel)
			{
				if (sounds.AreSoundsLoaded())
				{
					sounds.StopAllSounds(true);
				}
				return false;
			}

			account = user;
			if (FirstGame)
			{
				account.ii++;
				FirstGame = false;
			}

			pendingSettings = new RuleSettings(true);
			optionsManager = new OptionsManager(this, user);
			optionsManager.LoadOptions(loadFlag, cancel);
			CameraController2.ApplyPresetsTo(camera.Options, 10);
			CameraController2.ApplyPresetsTo(camera.Options, 11);
			if (GetGameState(true).MultiplayerOptions.ListsChatTextsAlpha_100 == 0 && GetGameState(true).MultiplayerOptions.ListsChatTextsSize_100 == 0)
			{
				GetGameState(true).MultiplayerOptions.SetDefaultChatTextSizes();
			}

			PlayerSetup.Validate(ref GetGameState(true).AudioSettings);
			if (GetGameState(true).Gameplay.bpO != 15)
			{
				GetGameState(true).Gameplay.bpO = 0;
			}
			GetGameState(true).Gameplay.bpO = 15;
			if (account.ig < 2.6f)
			{
				logger.g("Updating cameras [V" + account.ig.ToString() + "]");
				GetTimers().ResetOptions();
				GetTimers().Options.Current = 1;
			}

			tournament = new Tournament(program, GetProgram().GetPrimaryKey(), new Schedule.FlagSettings { IsEnabled = true }, program.a("SavedGames", true), account.B(),
				new Tournament.PlayerFactory(gameContext.d),
				new Tournament.PlayerPictureLoader(gameContext.A),
				new Tournament.DataSerializer(gameContext.A),
				new Tournament.MatchInitializer(gameContext.A),
				new Tournament.OutcomeSetter(gameContext.A),
				new Tournament.OtherGamesFiller(gameContext.A),
				new Tournament.TournamentClosed(gameContext.B),
				new Tournament.TrophyAddingHandler(gameContext.A),
				new Tournament.CabinetProvider(GetCabinet));
			if (!tournament.Load())
			{
				tournament.Reset();
			}

			userCabinet = new UserCabinet(program, program.GetPrimaryKey(), program.a("Users", false), user.B());
			userCabinet.Load();
			if (sounds.AreSoundsLoaded())
			{
				sounds.StopAllSounds(true);
			}
			sounds.LoadSounds();
			if (panelLayout != null)
			{
				panelLayout.A();
				if (!panelLayout.a())
				{
					panelLayout = null;
				}
			}

			speechBubble = account.C()?.J();
			if (!LoadUserGraphics())
			{
				return false;
			}

			achievements.PopulateAwards();
			gameContext.f();
			SetMode(GameMode.Playing);
			gameActions.A();
			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				gameScreen.GetGeneralOptions().ValidateGame();
				ChangeScreen(program.ap(), true);
			}

			ApplyCardHandler();
			gameScreen.GetGeneralOptions().ApplyDefaultCardBack();
			gameScreen.GetNextScreen().ApplyLayout((Button.ButtonSnapshot)null, true);
			sounds.ApplyVolumes();
			sounds.ApplyMusicVolumes(false);
			windowManager.A(GameScreen.MainState, (object)null);
			if (GetResolutionSettings().JustRegistered == 1)
			{
				GetResolutionSettings().JustRegistered = 2;
			}

			if (GetGameState(true).MultiplayerOptions.AutoLogin)
			{
				bool autoLogin = true;
				string subscriptionMessage = null;
				if (MultiplayerSession2.IsDebugOutputEnabled())
				{
					NetworkAccount networkAccount = GetPlayerSettings();
					if (networkAccount == null || networkAccount.GetSubscriptionStatus(true, ref subscriptionMessage, false)?.IsActive() != true)
					{
						autoLogin = false;
					}
				}

				if (StringUtil.a(subscriptionMessage))
				{
					gameScreen.m().GetOptionsPage().A(subscriptionMessage);
				}

				if (autoLogin)
				{
					if (GetGroup() == null)
					{
						if (GetNetwork() != null)
						{
							if (GetNetwork().StartGame((NetworkMessages.GameType)2, "", false))
							{
								GetGroup().ScheduleAutoLogin();
							}
						}
						else
						{
							logger.i("No network game.");
						}
					}
					else
					{
						GetGroup().ScheduleAutoLogin();
					}
				}
			}

			if (!GetGameState(true).Gameplay.bpt && ((App.Widgets.ScreenHost)GetStateMachine()).GetCurrentScreen() == GameScreen.MainState && windowManager.e(false))
			{
				GetGameState(true).Gameplay.bpt = true;
				windowManager.B((string)null, "Welcome to TelriLia' Hearts!\n\nDo you want to learn how to play the game?", new WindowManager.DialogCallback(OnWelcomeResult));
			}

			if (windowManager.e(false) && ((App.Widgets.ScreenHost)gameScreen).GetCurrentScreen() == GameScreen.MainState && AppUpdater.CanCheckForUpdates())
			{
				if ((GetRequiredSettings(true).aWE?.bup ?? false) && !updateDialogShown)
				{
					ShowIntro();
					updateDialogShown = true;
				}
			}

			return true;
		}

		public void ShowIntro()
		{
			if (!AppUpdater.CanCheckForUpdates())
			{
				Log2.LogNoteH(null);
				return;
			}

			if (GetRequiredSettings(true).aWE == null || !GetRequiredSettings(true).aWE.bup)
			{
				return;
			}

			AppUpdater.ShowUpdateDialog(program, windowManager, GetRequiredSettings(true).aWE);
		}

		public void ApplyCardHandler()
		{
			if (GetGameState(true).Gameplay.bpd)
			{
				cards.A(new Cards.DragState(sounds.StopSound));
				return;
			}

			cards.A((Cards.DragState)null);
		}

		public void SetMenuVisible(bool visible = true, bool animate = true)
		{
			if (mainMenu == null)
			{
				logger.i("No menu");
				return;
			}

			mainMenu.ProgressGame(visible, animate);
		}

		public void ShowMainMenu()
		{
			if (GetMode() == GameMode.Playing)
			{
				((App.Widgets.ScreenHost)gameScreen).Back();
				return;
			}

			SetMode(GameMode.Menu);
			((App.Widgets.ScreenHost)gameScreen).A(GameScreen.GameState, (object)null);
		}

		public bool RequestBack()
		{
			if (multiplayerGame?.IsGameRunning() ?? false)
			{
				return true;
			}

			achievements.GetAwardsList().G();
			if (!((App.Widgets.ScreenHost)gameScreen).IsPopupOpen())
			{
				return false;
			}

			gameActions.a(false);
			switch (gameMode)
			{
				case GameMode.Playing:
					launchManager.FadeStep();
					break;
				case GameMode.Menu:
					gameContext.ai();
					roundScorePanel.Animate();
					CheckRecordedTime();
					break;
				default:
					launchManager.FadeStep();
					break;
			}

			return true;
		}

		public void RecordTime()
		{
			recordedTime = program.Time;
		}

		public void OnTimerElapsed(int index, bool flag1, bool flag2)
		{
			RecordTime();
		}

		void CheckRecordedTime()
		{
			if (recordedTime != 0d && program.Time > recordedTime + 1.5)
			{
				recordedTime = 0d;
			}
		}

		public void ResetTimers(bool resetCamera = false)
		{
			if (resetCamera)
			{
				camera.ApplyCamera(-1, null);
			}
			else
			{
				camera.UpdateView();
			}

			ApplyLighting(false);
		}

		public void RecordNextCheck()
		{
			nextCheckTime = program.Time + 1d;
		}

		public void ApplyCursor(bool force = false)
		{
			if (!force && gameMode == GameMode.Menu)
			{
				if (DeviceDetector.IsHybridDesktopOrOff() && board.CurrentAppearance.BEX == 0)
				{
					program.RenderState.A(in board.CurrentAppearance.BEy);
					return;
				}

				program.RenderState.A(in ThemeColours.Ld);
				return;
			}

			program.RenderState.A(in ThemeColours.Ld);
		}

		internal void OnSceneReady()
		{
		}

		internal void OnLogEvent(string text)
		{
		}

		internal void HandleFocus(bool focused)
		{
			if (DeviceDetector.IsHybridPhoneOrTablet() || DeviceDetector.IsSmallScreen())
			{
				if (!HasUser())
				{
					return;
				}

				SetGameActive(!focused);
				if (!focused)
				{
					if (program.RenderState?.R() ?? false)
					{
						HandleCancel();
					}
				}
			}
		}

		internal void ChangeScreen(DisplayProfile.ScreenOrientation screenLayout, bool force)
		{
			if (HasUser())
			{
				if (GetGameState(true).Gameplay.bpp == OptionsManager.SkillLevel.Alternate)
				{
					if (screenLayout == DisplayProfile.ScreenOrientation.Bjl || screenLayout == DisplayProfile.ScreenOrientation.BjM)
					{
						if (program.ar())
						{
							screenLayout = program.ap();
						}
						else
						{
							screenLayout = DisplayProfile.ScreenOrientation.Bjk;
						}
					}
				}
				else if (GetGameState(true).Gameplay.bpp == OptionsManager.SkillLevel.Extended)
				{
					if ((int)screenLayout == 0 || screenLayout == DisplayProfile.ScreenOrientation.BjL)
					{
						if (program.aS())
						{
							screenLayout = program.ap();
						}
						else
						{
							screenLayout = DisplayProfile.ScreenOrientation.Bjl;
						}
					}
				}
			}

			if (!force && screenLayout == program.ap())
			{
				return;
			}

			if (windowManager.aN())
			{
				windowManager.aS();
			}

			((DisplayProfile)program).A(screenLayout);
			if (((App.Widgets.ScreenHost)gameScreen).IsOpen())
			{
				((App.Widgets.ScreenHost)gameScreen).Clear();
			}
			else
			{
				windowManager.R();
			}

			RebuildScene();
		}

		void RebuildScene()
		{
			ResetScene();
			ConfigureWindowManager();
			HasUser();
			GetGroup()?.RefreshMpsiView();
			if (GetStateMachine().Clear().i())
			{
				gameContext.A();
			}
		}

		internal void ApplyNetworkState(bool active)
		{
			if (DeviceDetector.IsHybridPhoneOrTablet() || DeviceDetector.IsSmallScreen())
			{
				Log2.LogNoteO(null);
			}

			GetNetwork()?.SetActive(active);
		}

		public void HandleCancel()
		{
			if (!HasUser())
			{
				return;
			}

			if (gameMode == GameMode.Menu && !IsLoadingMode())
			{
				gameContext.A(false, (string)null);
			}

			CloseSession(true);
		}

		public void CloseSession(bool report = true)
		{
			if (account == null)
			{
				if (report)
				{
					logger.E("No user.");
				}
				return;
			}

			if (!account.iK)
			{
				if (report)
				{
					logger.E("User is not loaded.");
				}
				return;
			}

			GetUserExtraData().A();
			achievements.ImportAwardsAsync();
			if (optionsManager != null)
			{
				optionsManager.CaptureOptions();
			}

			launchManager.Display.A(account, true, false);
			launchManager.Module.f();
			launchManager.Module.a(true);
		}

		public void ResetUser()
		{
			if (account == null)
			{
				logger.E("No user.");
				return;
			}

			if (!account.iK)
			{
				logger.E("User is not loaded.");
				return;
			}

			userCabinet = null;
			CloseLobby();
			CloseSession(true);
			ReleaseAvatar();
			statistics.Clear();
			sounds.StopAllSounds(false);
			account = null;
			speechBubble = null;
			SetMode(GameMode.Ended);
		}

		[System.Diagnostics.DebuggerStepThrough]
		public TextRenderer GetWindowInfo()
		{
			return program.MainFont;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public MultiplayerGame GetNetwork()
		{
			return multiplayerGame;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public MultiplayerSession2 GetLobbyHost()
		{
			return multiplayerSession;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public NetworkController GetGroup()
		{
			return multiplayerSession?.GetNetworkController();
		}

		public void SetSaveState(GameContext.GameKind kind)
		{
			logger.B(gameContext != null, "");
			gameContext.A(kind);
		}

		public GameContext.GameKind GetSaveState()
		{
			logger.B(gameContext != null, "");
			return gameContext.d();
		}

		public bool HasSavedState()
		{
			logger.B(gameContext != null, "");
			return gameContext.E();
		}

		public bool IsLoadingMode()
		{
			if (GetSaveState() == GameContext.GameKind.bMu)
			{
				return true;
			}

			return false;
		}

		public bool IsEndingState()
		{
			if (GetSaveState() == GameContext.GameKind.bMV)
			{
				return true;
			}

			return false;
		}

		public bool IsBiddingState()
		{
			if (GetSaveState() == GameContext.GameKind.bMv)
			{
				return true;
			}

			return false;
		}

		public bool IsHandPass()
		{
			if (IsEndingState())
			{
				return true;
			}

			if (CabinetSession.IsSessionMode(((App.Widgets.ScreenHost)gameScreen).GetCurrentScreen()))
			{
				return true;
			}

			return false;
		}

		public void ClearSelection()
		{
			logger.B(gameContext != null, "");
			gameContext.N();
			GetNetwork()?.RemoveSession();
		}

		public bool CanPlayCard()
		{
			if (!((App.Widgets.ScreenHost)gameScreen).IsOpen())
			{
				logger.N(null);
				return false;
			}

			if (gameMode != GameMode.Menu)
			{
				return false;
			}

			if (((App.Widgets.ScreenHost)gameScreen).GetCurrentScreen() != GameScreen.GameState)
			{
				return false;
			}

			return true;
		}

		public ScreenId GetDefaultScreen()
		{
			return GameScreen.MainState;
		}

		public MultiplayerController GetMultiplayer()
		{
			logger.B(gameContext != null, "No hearts");
			logger.B(gameContext.aHc != null, "No hearts mp");
			return gameContext.aHc;
		}

		public NetworkAccount GetPlayerSettings()
		{
			return GetUser()?.C();
		}

		public SpeechBubble GetSeatState(bool unused = false)
		{
			if (speechBubble == null)
			{
				Log2.LogNoteF(null);
				return null;
			}

			return speechBubble;
		}

		internal void ResetSession()
		{
			multiplayerSession?.LeavePreGame(IsLocalHost());
			gameScreen.IsOpen().ResetState();
			multiplayerSession?.Disconnect();
			GetNetwork()?.ClearSession();
			if (gameMode == GameMode.Menu && !IsLoadingMode())
			{
				gameContext.A(true, (string)null);
			}

			ResetUser();
			account = null;
			speechBubble = null;
			((App.Widgets.ScreenHost)gameScreen).Refresh();
			if (windowManager.p())
			{
				windowManager.P();
			}

			statistics.ClearGames();
			if (gameContext != null)
			{
				gameContext.P();
			}

			sounds.StopAllSounds(true);
		}

		internal bool LoadAll()
		{
			if (!windowManager.k())
			{
				return false;
			}

			GetNetwork()?.Update();
			if (!scoreBgTexture.A(ResourcePaths.ScoresBackgroundPath, true, Texture.RenderPass.BMS))
			{
				Log2.LogStep("Could not load score bg texture");
				return false;
			}

			if (!miscTexture.A("Content/Common/Misc/ME_Misc.png", true, Texture.RenderPass.BMS))
			{
				return false;
			}

			if (!gameContext.aA())
			{
				return false;
			}

			if (gameMode == GameMode.Ended || windowManager.J() == GameScreen.MainState)
			{
				gameScreen.Restart().GetUserSelectScreen().e();
			}

			gameScreen.Restart().GetUserSelectScreen().e();
			TickSound.Initialize(program, HeartsSoundManager.GetEngine());
			gameScreen.CheckScreensReady();
			achievements.FlushAwards();
			panelLayout?.b();
			if (!LoadUserGraphics())
			{
				return false;
			}

			sounds.LoadSounds();
			return true;
		}

		bool LoadUserGraphics()
		{
			if (!HasUser())
			{
				return true;
			}

			Button label = GetLoadingLabel();
			if (label != null && label.T() != null)
			{
				label.N();
				program.Y();
			}

			int step = 0;
			sbyte result = 1;
			do
			{
				result = LoadStep(step, true);
				if (((App.Widgets.ScreenHost)gameScreen).IsOpen() && label != null)
				{
					int percent = (int)Math.Round((step + 1) * 100f / 9f);
					label.A(string.Format("Loading Player {0}: {1}%", account.A(true), percent));
					program.Y();
				}
				step++;
			}
			while (result > 0);

			if (result < 0)
			{
				MacSystemServices.ShowPopup(program, MacSystemServices.AlertLevel.Critical, "STARTUP ERROR", "Could not load user graphics (V:{tickVar}).", null);
				return false;
			}

			FinishUserLoad();
			return true;
		}

		Button GetLoadingLabel()
		{
			if (gameScreen == null || !((App.Widgets.ScreenHost)gameScreen).IsOpen())
			{
				return null;
			}

			if (windowManager.J() == App.Core.UserScreenHost.UserSelectState)
			{
				return gameScreen.Restart().GetUserSelectScreen().LoadProgressLabel;
			}

			if (windowManager.J() == App.Core.UserScreenHost.LoadUserState)
			{
				return gameScreen.Restart().GetUserListScreen().CFo;
			}

			if (windowManager.J() == App.Core.UserScreenHost.NewUserState)
			{
				return gameScreen.Restart().GetNewUserScreen().CFU;
			}

			return null;
		}

		void FinishUserLoad()
		{
			ApplyViewMode(-1);
			camera.ApplyCamera(-1, null);
			ResetTimers(false);
			GetAudioRef().ReloadBoard();
			ResetScene();
		}

		sbyte LoadStep(int step, bool verbose)
		{
			if (step == 0)
			{
				deckGenState = 0;
				if (!DeviceDetector.IsHybridPhoneOrTablet())
				{
					deckGenState = deckLoader.GenerateDeck(true, 0, true);
					if (deckGenState < 0)
					{
						deckGenState = 1;
					}
				}
			}
			else if (step == 1)
			{
				if (deckGenState != 0)
				{
					if (deckLoader.GenerateDeck(false, 0, true) < 0)
					{
						Log2.LogStep("Could not generate deck");
						return -1;
					}
					deckGenState = 0;
				}
			}
			else if (step >= 2 && step <= 3)
			{
				if (!heartsLayout.HandleMenuChoice(step - 2))
				{
					Log2.LogStep(string.Format("Could not load cards [{0}]", step - 2));
					return -1;
				}
			}
			else if (step == 4)
			{
				GetPlayerSettings()?.ReloadAvatar();
			}
			else if (step == 5)
			{
				statistics.ValidateStatsFile();
			}
			else if (step == 6)
			{
				statistics.LoadGamesOfType((GameStatistics.GameType)(-1));
			}
			else if (step == 7)
			{
				LoadProtobufTypes();
			}
			else
			{
				return 0;
			}

			return 1;
		}

		void ApplyViewMode(sbyte mode)
		{
			if (program.RenderState == null)
			{
				return;
			}

			if (mode < 0)
			{
				mode = viewMode;
			}

			program.RenderState.A(0.1f, 200f, true);
			viewMode = mode;
			if (HasUser())
			{
				camera.ApplyCamera(-1, null);
			}
		}

		internal void Dispose()
		{
			sounds.ResetSounds();
			ReleaseAvatar();
			panelLayout?.C();
			achievements.ResetAwards();
			TickSound.Stop();
			gameScreen.ResetScreens();
			gameScreen.Restart().GetUserSelectScreen().G();
			scoreBgTexture.E();
			backTexture.E();
			miscTexture.E();
			windowManager.l();
			board.DisposeBoardResources();
			gameContext.ab();
			GetNetwork()?.Reset();
		}

		void ReleaseAvatar()
		{
			GetPlayerSettings()?.DisposeAvatar();
			heartsLayout.ResetLayout();
		}

		internal bool HandleInput(in InputEvents.InputEvent inputEvent)
		{
			if (metrics == null)
			{
				return false;
			}

			if (multiplayerSession != null && ((App.Widgets.ScreenHost)gameScreen).GetCurrentScreen() != GameScreen.AdsState && multiplayerSession.TryHandleInput(inputEvent))
			{
				return true;
			}

			if (gameScreen.HandleInput(in inputEvent))
			{
				return true;
			}

			if (windowManager.A(in inputEvent))
			{
				return true;
			}

			if (windowManager.aN() && windowManager.p())
			{
				return true;
			}

			if (roundScorePanel.HandleInput(in inputEvent))
			{
				return true;
			}

			bool handled = false;
			switch (inputEvent.Kind)
			{
				case InputEvents.InputKind.BJt:
					UpdateCursor(in inputEvent.BJz);
					break;
				case InputEvents.InputKind.BJU:
					handled = HandlePointerButton(inputEvent.BjA, inputEvent.Bja);
					break;
				case InputEvents.InputKind.BJv:
					handled = HandleKeyDown(inputEvent.Key);
					break;
				case InputEvents.InputKind.BJV:
					handled = HandleKeyUp(inputEvent.Key);
					break;
				case InputEvents.InputKind.BJW:
					UpdateCursor(in inputEvent.BJz);
					handled = HandlePointerButton(inputEvent.BjA, true);
					break;
				case InputEvents.InputKind.BJw:
					UpdateCursor(in inputEvent.BJz);
					break;
				case InputEvents.InputKind.BJX:
					UpdateCursor(in inputEvent.BJz);
					handled = HandlePointerButton(inputEvent.BjA, false);
					break;
			}

			return handled;
		}

		bool HandlePointerButton(sbyte button, bool pressed)
		{
			if (gameMode == GameMode.Menu && metrics != null && program.Time > nextCheckTime)
			{
				gameContext.A(button, pressed);
			}

			return false;
		}

		void UpdateCursor(in Vector2 pos)
		{
			centeredCursor = program.B(in pos);
			cursorPosition = program.A(in pos);
			if (gameMode == GameMode.Menu)
			{
				gameContext.A(in centeredCursor);
				gameScreen.C().ConvertPoint(ref cursorPosition);
				if (((App.Widgets.ScreenHost)gameScreen).GetCurrentScreen() == GameScreen.GameState)
				{
					gameScreen.C().HandleMouse(cursorPosition.X, cursorPosition.Y);
				}
			}
		}

		void OnExitOrWindowedResult(WindowManager.DialogResult result)
		{
			if ((int)result == 0)
			{
				return;
			}

			if (result == WindowManager.DialogResult.BSO)
			{
				MacSystemServices.ExitWithCallback(program, 0, null);
				return;
			}

			if (result == WindowManager.DialogResult.BSP)
			{
				program.OC?.Invoke();
			}
		}

		void OnExitResult(WindowManager.DialogResult result)
		{
			if ((int)result == 0)
			{
				return;
			}

			MacSystemServices.ExitWithCallback(program, 0, null);
		}

		bool HandleKeyDown(KeyCode key)
		{
			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				return false;
			}

			if (multiplayerSession?.IsInGameOrWaiting() ?? false)
			{
				return false;
			}

			if (key == KeyCode.mK && ((App.Widgets.ScreenHost)gameScreen).GetCurrentScreen() == GameScreen.MainState && !windowManager.aN())
			{
				if (!program.ScreenMetrics.Sl && !DeviceDetector.IsHeadless())
				{
					windowManager.aO();
					windowManager.a(Localization.B("Main_ExitOrWindowedButtons", 0).ToString(), Localization.B("Main_ExitOrWindowedButtons", 1).ToString(), (string)null);
					windowManager.C((string)null, Localization.D("Main_ExitOrWindowedMsg").ToString(), new WindowManager.DialogCallback(OnExitOrWindowedResult));
					windowManager.ao();
					return true;
				}

				windowManager.a(Localization.B("Main_ExitOrWindowedButtons", 0).ToString(), (string)null);
				windowManager.B((string)null, Localization.D("Main_ExitMsg").ToString(), new WindowManager.DialogCallback(OnExitOrWindowedResult));
				return true;
			}

			if (gameMode == GameMode.Menu)
			{
				if (rightMenu.TryHandleCommand(key))
				{
					return true;
				}

				if (gameContext.A(key))
				{
					return true;
				}
			}

			return false;
		}

		bool HandleKeyUp(KeyCode key)
		{
			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				return false;
			}

			multiplayerSession?.IsInGameOrWaiting();
			return false;
		}

		internal Vector2 GetCursorPosition()
		{
			return cursorPosition;
		}

		public void InitializeGame()
		{
			Account.LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
			multiplayerSession = null;
			loginState = -1;
			multiplayerGame = new MultiplayerGame(program, launchManager, gameScreen.l(), gameScreen.m(), windowManager, GetWindowInfo(), "Hearts", 3.22f, logName, instanceId, GameScreen.MainState, "HeartsN3", 3.22f,
				new ChatSession.ChatTextLoader(gameScreen.GetSoundMenu().i().a),
				new MultiplayerGame.UserProvider(GetAccount),
				new MultiplayerSession2.OptionsProvider(GetMultiplayerOptions),
				new MultiplayerSession2.PreGameProvider(GetMultiplayerSounds),
				new MultiplayerSession2.TextCallback(CheckVersion),
				new MultiplayerSession2.LeaveHandler(UpdateLayout),
				new MultiplayerGame.LoadingStateHandler(UpdateSession),
				new MultiplayerGame.LobbyRequestHandler(ShowScreen),
				new MultiplayerGame.MainMenuHandler(NavigateToScreen),
				new MultiplayerGame.ResetHandler(OnReset),
				new MultiplayerGame.ReturnHandler(HideMenuIfInGame),
				new MultiplayerSession2.GameValidator(HandleCommand),
				new MultiplayerSession2.StartValidator(ShowHelp),
				new MultiplayerSession2.CanProceedCheck(IsLoadingMode),
				new Logger2.LogSink(program.GetStartupSettings));
			ApplyOptions();
		}

		internal void ApplyOptions()
		{
			multiplayerGame?.SetNetworkOptions(2, 4, pendingSettings.aLK, new MultiplayerSession2.SessionFlags
			{
				connectRetries = pendingSettings.aLe,
				connectRetriesAlt = pendingSettings.aLF,
				stateTimeoutSetting = pendingSettings.aLf,
				stateTimeoutSettingAlt = pendingSettings.aLG,
				retryLimitSetting = pendingSettings.aLg,
				retryLimitSettingAlt = pendingSettings.aLH,
				heartbeatSetting = pendingSettings.aLI,
				heartbeatSettingAlt = pendingSettings.aLh,
				reconnectSetting = pendingSettings.aLi,
				reconnectSettingAlt = pendingSettings.aLJ,
				maxRetriesSetting = pendingSettings.aLj,
				debugFlag = pendingSettings.aLk
			});
			ProgramRegistry.Register((ProgramRegistry.ProgramId)1, 3.22f);
		}

		public void CheckVersion(string upgradeMessage)
		{
			if (DeviceDetector.IsHybridDesktopOrOff() && !DeviceDetector.IsMacAppStore() && !DeviceDetector.IsSmallScreen() && GetRequiredSettings(true) != null && HasUser())
			{
				GetResolutionSettings().LastVersionCheckDate.A(DateTime.MinValue);
				if (windowManager == null || !windowManager.p() || windowManager.aN())
				{
					return;
				}

				string MsgText = "Your version of the game is too old.\n\n";
				if (StringUtil.a(upgradeMessage))
				{
					MsgText += "\n" + upgradeMessage;
				}
				else
				{
					MsgText += "Please update your game to the latest version.";
				}

				windowManager.B("Old Game Version", MsgText);
			}
		}

		public void UpdateLayout(bool show, MessagePanel panel, bool animate)
		{
			if (((App.Widgets.ScreenHost)GetStateMachine()).GetCurrentScreen() == GameScreen.GameState)
			{
				if (!show)
				{
					GetStateMachine().C().GetHost();
					return;
				}

				Dimension? area = GetStateMachine().C().GetResources();
				if (!area.HasValue)
				{
					return;
				}

				MessagePanel.PanelState state = panel?.GetState();
				if (state == null)
				{
					return;
				}

				state.LeftEdge = area.Value.X;
				state.RightEdge = area.Value.Right;
				state.spacing = area.Value.Bottom;
				state.PanelSize = new Size(area.Value.W, area.Value.H);
				if (windowManager.A("Main", "Small", out Vector2 offset, out ColourRGBA colour))
				{
					state.screenOffset = offset;
					state.baseColour = colour;
				}
			}
		}

		void UpdateSession(bool clear)
		{
			if (clear || GetNetwork() == null)
			{
				multiplayerSession = null;
				return;
			}

			multiplayerSession = GetNetwork().GetSession();
		}

		public bool IsLocalHost()
		{
			if (GetMultiplayer().IsGameActive())
			{
				return true;
			}

			return false;
		}

		void ShowScreen(ScreenId screen)
		{
			HideMenuIfInGame();
			((App.Widgets.ScreenHost)gameScreen).A(screen, (object)null);
		}

		void NavigateToScreen(ScreenId screen)
		{
			HideMenuIfInGame();
			gameScreen.m().NavigateTo(screen);
		}

		void OnReset()
		{
			ShowMainMenu();
		}

		void HideMenuIfInGame()
		{
			if (((App.Widgets.ScreenHost)gameScreen).GetCurrentScreen() == GameScreen.GameState)
			{
				SetMenuVisible(true, false);
			}
		}

		public void SetNetworkFlag(bool active)
		{
			GetNetwork().SetActive(active);
		}

		public bool IsNetworkReady()
		{
			return GetNetwork().IsActive();
		}

		public bool HandleCommand(ClientSession session)
		{
			gameScreen.IsOpen().A(session);
			return true;
		}

		public bool ShowHelp()
		{
			((App.Widgets.ScreenHost)gameScreen).A(GameScreen.PromptState, (object)null);
			return true;
		}

		public void SetGameActive(bool active)
		{
			if (active)
			{
				loginState = -1;
				if (GetGroup()?.IsThreadLoggedIn() ?? false)
				{
					if ((windowManager?.i() ?? false) && windowManager.J() == NetworkOptionsController.StatusScreen)
					{
						windowManager.A(GameScreen.MainState, (object)null);
					}

					GetGroup().ResetSession();
					GetGroup().Update();
					GetGroup().Update();
					loginState = 1;
				}

				if (!IsLoadingMode())
				{
					if (((App.Widgets.ScreenHost)gameScreen)?.GetCurrentScreen() != GameScreen.PromptState
						&& ((App.Widgets.ScreenHost)gameScreen)?.GetCurrentScreen() != GameScreen.PurchaseState)
					{
						multiplayerGame?.RemoveSession();
						return;
					}
				}

				SetRunning(true);
				return;
			}

			if (loginState == 1)
			{
				GetGroup()?.RequestLogin();
			}
			else
			{
				SetRunning(false);
			}

			loginState = -1;
		}

		public void SetRunning(bool running)
		{
			gameScreen.IsOpen().B(running);
		}

		public void ShowMultiplayer()
		{
			if (!HasUser())
			{
				Log2.LogBanner("HMPQ: User not loaded.");
				return;
			}

			if (!IsLoadingMode())
			{
				return;
			}

			if (GetLobbyHost() == null)
			{
				Log2.LogBanner("HMPQ: No mp.");
				return;
			}

			GetLobbyHost().HandlePlayerQuit(GetHeartsGame().j() > 0, true, false, GetHeartsGame().K(), GetHeartsGame().k());
		}

		public void CloseLobby()
		{
			multiplayerGame?.RemoveSession();
			if (GetGameState(false) != null)
			{
				MultiplayerSession2.SetDebugMode(GetGameState(true).MultiplayerOptions.ClosePortsOnExit);
				return;
			}

			MultiplayerSession2.SetDebugMode(false);
		}

		bool LoadLayoutVarsFile(bool check)
		{
			string path = GetLayoutVarsPath(check);
			if (path == null)
			{
				return false;
			}

			PVarsFileData data = FileStore.E<PVarsFileData>(path, true);
			if (data == null)
			{
				return false;
			}

			if (!ApplyCommonVars(data.Common, layoutVars))
			{
				return false;
			}

			if (DeviceDetector.IsHybridDesktopOrOff())
			{
				if (!ApplyPlatformVars(data.Desktop, layoutVars))
				{
					return false;
				}
			}
			else if (DeviceDetector.IsHybridPhoneActive() && program.ar())
			{
				if (!ApplyPlatformVars(data.HandHeldP, layoutVars))
				{
					return false;
				}
			}
			else if (DeviceDetector.IsHybridPhoneActive() && program.aS())
			{
				if (!ApplyPlatformVars(data.HandHeldL, layoutVars))
				{
					return false;
				}
			}
			else if (DeviceDetector.IsHybridTabletActive() && program.ar())
			{
				if (!ApplyPlatformVars(data.TabletP, layoutVars))
				{
					return false;
				}
			}
			else if (DeviceDetector.IsHybridTabletActive() && program.aS())
			{
				if (!ApplyPlatformVars(data.TabletL, layoutVars))
				{
					return false;
				}
			}
			else
			{
				Log2.LogStep("Layout not supported.");
			}

			return true;
		}

		static string GetLayoutVarsPath(bool check)
		{
			if (check)
			{
				Log2.LogNoteH(null);
				return ResourcePaths.PassingVarsPath;
			}

			return ResourcePaths.PassingVarsPath;
		}

		static bool ApplyCommonVars(PVarsCommonData data, LayoutVars vars)
		{
			if (data == null || vars == null)
			{
				Log2.LogNoteD(null);
				return false;
			}

			bool ok = true;
			if (!ArrayExtensions.CopyFrom<float>(vars.PassPileAngLeftFour, data.players_pass_pile_ang_left_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PassPileAngLeftThree, data.players_pass_pile_ang_left_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PassPileAngRightFour, data.players_pass_pile_ang_right_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PassPileAngRightThree, data.players_pass_pile_ang_right_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PassPileAngOppFour, data.players_pass_pile_ang_opp_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.WinPileAngFour, data.players_win_pile_ang_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.WinPileAngThree, data.players_win_pile_ang_3)) ok = false;
			if (!ok)
			{
				Log2.LogStep("All vars did not load properly.");
				return false;
			}

			return true;
		}

		static bool ApplyPlatformVars(PVarsPlatformData data, LayoutVars vars)
		{
			if (data == null || vars == null)
			{
				Log2.LogNoteD(null);
				return false;
			}

			bool ok = true;
			if (!Vector2Extensions.SetFromArray(ref vars.CardScaleFour, data.card_scale_4)) ok = false;
			if (!Vector2Extensions.SetFromArray(ref vars.CardScaleThree, data.card_scale_3)) ok = false;
			if (!Vector2Extensions.SetFromArray(ref vars.TextRatio, data.text_ratio)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayersHandAngFour, data.players_hand_ang_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayersHandAngThree, data.players_hand_ang_3)) ok = false;
			if (!CopyPositions(vars.PlayersHandPosFour, data.players_hand_pos_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayersHandSpreadUpFour, data.players_hand_spread_up_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayersHandSpreadDownFour, data.players_hand_spread_down_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayersHandSpreadUpOthersFour, data.players_hand_spread_up_others_4)) ok = false;
			if (!CopyPositions(vars.PlayersHandPosThree, data.players_hand_pos_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayersHandSpreadUpThree, data.players_hand_spread_up_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayersHandSpreadDownThree, data.players_hand_spread_down_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayersHandSpreadUpOthersThree, data.players_hand_spread_up_others_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.LocalPlayerHandHgaps, data.local_player_hand_hgaps)) ok = false;
			if (!CopyPositions(vars.PassPilePosLeftFour, data.players_pass_pile_pos_left_4)) ok = false;
			if (!CopyPositions(vars.PassPilePosRightFour, data.players_pass_pile_pos_right_4)) ok = false;
			if (!CopyPositions(vars.PassPilePosOppFour, data.players_pass_pile_pos_opp_4)) ok = false;
			if (!CopyPositions(vars.PassPilePosLeftThree, data.players_pass_pile_pos_left_3)) ok = false;
			if (!CopyPositions(vars.PassPilePosRightThree, data.players_pass_pile_pos_right_3)) ok = false;
			if (!Vector2Extensions.SetFromArray(ref vars.PassingLeftRecPosFour, data.local_player_passing_left_rec_pos_4)) ok = false;
			if (!Vector2Extensions.SetFromArray(ref vars.PassingRightRecPosFour, data.local_player_passing_right_rec_pos_4)) ok = false;
			if (!Vector2Extensions.SetFromArray(ref vars.PassingOppRecPosFour, data.local_player_passing_opp_rec_pos_4)) ok = false;
			if (!Vector2Extensions.SetFromArray(ref vars.PassingLeftRecPosThree, data.local_player_passing_left_rec_pos_3)) ok = false;
			if (!Vector2Extensions.SetFromArray(ref vars.PassingRightRecPosThree, data.local_player_passing_right_rec_pos_3)) ok = false;
			vars.PassingLeftRecAngFour = data.local_player_passing_left_rec_ang_4;
			vars.PassingRightRecAngFour = data.local_player_passing_right_rec_ang_4;
			vars.PassingOppRecAngFour = data.local_player_passing_opp_rec_ang_4;
			vars.PassingLeftRecAngThree = data.local_player_passing_left_rec_ang_3;
			vars.PassingRightRecAngThree = data.local_player_passing_right_rec_ang_3;
			vars.PassRecSpreadMult = data.local_player_pass_rec_spread_mult;
			if (!CopyPositions(vars.PlayPilePosFour, data.players_play_pile_pos_4)) ok = false;
			if (!CopyPositions(vars.PlayPilePosThree, data.players_play_pile_pos_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayPileAngFour, data.players_play_pile_ang_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayPileAngThree, data.players_play_pile_ang_3)) ok = false;
			if (!CopyPositions(vars.PlayPilePosVarAddFour, data.players_play_pile_pos_var_add_4)) ok = false;
			if (!CopyPositions(vars.PlayPilePosVarAddThree, data.players_play_pile_pos_var_add_3)) ok = false;
			if (!CopyPositions(vars.PlayPilePosVarSubFour, data.players_play_pile_pos_var_sub_4)) ok = false;
			if (!CopyPositions(vars.PlayPilePosVarSubThree, data.players_play_pile_pos_var_sub_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayPileAngVarFour, data.players_play_pile_ang_var_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayPileAngVarThree, data.players_play_pile_ang_var_3)) ok = false;
			if (!CopyPositions(vars.WinPilePosFour, data.players_win_pile_pos_4)) ok = false;
			if (!CopyPositions(vars.WinPilePosThree, data.players_win_pile_pos_3)) ok = false;
			if (!CopyPositions(vars.ScorePilePosFour, data.players_score_pile_pos_4)) ok = false;
			if (!CopyPositions(vars.ScorePilePosThree, data.players_score_pile_pos_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScorePileAngFour, data.players_score_pile_ang_4)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScorePileAngThree, data.players_score_pile_ang_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScorePilesSpreads, data.players_score_piles_spreads)) ok = false;
			if (!Vector2Extensions.SetFromArray(ref vars.PlayersNameTextScalePure, data.players_name_text_scale_pure)) ok = false;
			if (!CopyPositions(vars.NamePosFour, data.players_name_pos_4)) ok = false;
			if (!CopyPositions(vars.NamePosThree, data.players_name_pos_3)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.NameTextHeightAdjust, data.players_name_text_height_adjust)) ok = false;
			if (!DimensionExtensions.SetFromArray(ref vars.NameStatusBgDim, data.players_name_status_bg_dim)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.PlayerPictureSizes, data.player_picture_sizes)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.StatusTextSizes, data.status_text_sizes)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.StatusBgBoxValuesOne, data.status_bg_box_values_1)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.StatusBgBoxValuesTwo, data.status_bg_box_values_2)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.MessageBoxValues, data.message_box_values)) ok = false;
			if (!DimensionExtensions.SetFromArray(ref vars.ScoresSmallBoxDim, data.scores_small_box_dim)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScoresSmallBoxTextSizes, data.scores_small_box_text_sizes)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScoresSmallBoxValues, data.scores_small_box_values)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScoresInGameTextSizes, data.scores_in_game_text_sizes)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScoresInGameValues, data.scores_in_game_values)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScoresInGamePadding, data.scores_in_game_padding)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ScoresInGameRenderValues, data.scores_in_game_render_values)) ok = false;
			if (!ArrayExtensions.CopyFrom<float>(vars.ButtonsSizes, data.buttons_sizes)) ok = false;
			if (!ok)
			{
				Log2.LogStep("All vars did not load properly.");
				return false;
			}

			return true;
		}

		static bool CopyPositions(Vector2[] dest, float[] source)
		{
			if (dest == null)
			{
				Log2.LogNoteD(null);
				return false;
			}

			if (source == null || source.Length == 0)
			{
				Log2.LogStep("No source.");
				return false;
			}

			if (source.Length == 8)
			{
				if (dest.Length != 4)
				{
					Log2.LogStep(string.Format("Dest length is {0} not 4.", dest.Length));
					return false;
				}

				for (int i = 0; i < 4; i++)
				{
					Vector2Extensions.Set(ref dest[i], source[i * 2], source[i * 2 + 1]);
				}
			}
			else if (source.Length == 6)
			{
				if (dest.Length != 3)
				{
					Log2.LogStep(string.Format("Dest length is {0} not 3.", dest.Length));
					return false;
				}

				for (int i = 0; i < 3; i++)
				{
					Vector2Extensions.Set(ref dest[i], source[i * 2], source[i * 2 + 1]);
				}
			}
			else
			{
				Log2.LogStep(string.Format("Bad array length {0}.", source.Length));
				return false;
			}

			return true;
		}

		void ReloadLayoutVars()
		{
			layoutVars = new LayoutVars();
			LoadLayoutVarsFile(false);
			MirrorLayoutVars();
		}

		void MirrorLayoutVars()
		{
			MirrorIfUnset(ref layoutVars.PlayersHandPosFour[3], layoutVars.PlayersHandPosFour[1], true, false);
			MirrorIfUnset(ref layoutVars.PlayersHandPosThree[2], layoutVars.PlayersHandPosThree[1], true, false);
			if (layoutVars.PlayersHandSpreadUpThree[0] == 0f)
			{
				for (int i = 0; i < 4; i++)
				{
					layoutVars.PlayersHandSpreadUpThree[i] = layoutVars.PlayersHandSpreadUpFour[i];
				}
			}

			if (layoutVars.PlayersHandSpreadDownThree[0] == 0f)
			{
				for (int i = 0; i < 4; i++)
				{
					layoutVars.PlayersHandSpreadDownThree[i] = layoutVars.PlayersHandSpreadDownFour[i];
				}
			}

			if (layoutVars.PlayersHandSpreadUpOthersThree[0] == 0f)
			{
				for (int i = 0; i < 4; i++)
				{
					layoutVars.PlayersHandSpreadUpOthersThree[i] = layoutVars.PlayersHandSpreadUpOthersFour[i];
				}
			}

			MirrorIfUnset(ref layoutVars.PassPilePosRightFour[0], layoutVars.PassPilePosLeftFour[0], true, false);
			if (DeviceDetector.IsHybridPhoneActive())
			{
				MirrorIfUnset(ref layoutVars.PassPilePosLeftFour[3], layoutVars.PassPilePosLeftFour[1], true, true);
				MirrorIfUnset(ref layoutVars.PassPilePosRightFour[3], layoutVars.PassPilePosRightFour[1], true, true);
			}

			MirrorIfUnset(ref layoutVars.PassPilePosOppFour[3], layoutVars.PassPilePosOppFour[1], true, true);
			MirrorIfUnset(ref layoutVars.PassingRightRecPosFour, layoutVars.PassingLeftRecPosFour, true, false);
			MirrorIfUnset(ref layoutVars.PassingRightRecPosThree, layoutVars.PassingLeftRecPosThree, true, false);
			MirrorIfUnset(ref layoutVars.PlayPilePosFour[3], layoutVars.PlayPilePosFour[1], true, false);
			MirrorIfUnset(ref layoutVars.PlayPilePosThree[2], layoutVars.PlayPilePosThree[1], true, false);
			layoutVars.PlayPilePosVarSubFour[0].X = layoutVars.PlayPilePosVarAddFour[0].X;
			layoutVars.PlayPilePosVarAddFour[2].X = layoutVars.PlayPilePosVarAddFour[0].X;
			layoutVars.PlayPilePosVarSubFour[2].X = layoutVars.PlayPilePosVarSubFour[0].X;
			layoutVars.PlayPilePosVarSubFour[2].Y = layoutVars.PlayPilePosVarAddFour[0].Y;
			layoutVars.PlayPilePosVarSubFour[1].Y = layoutVars.PlayPilePosVarAddFour[1].Y;
			layoutVars.PlayPilePosVarAddFour[3].Y = layoutVars.PlayPilePosVarAddFour[1].Y;
			layoutVars.PlayPilePosVarSubFour[3].Y = layoutVars.PlayPilePosVarSubFour[1].Y;
			layoutVars.PlayPilePosVarSubFour[3].X = layoutVars.PlayPilePosVarAddFour[1].X;
			for (int i = 1; i < 4; i++)
			{
				layoutVars.PlayPileAngVarFour[i] = layoutVars.PlayPileAngVarFour[0];
			}

			MirrorIfUnset(ref layoutVars.WinPilePosFour[3], layoutVars.WinPilePosFour[1], true, true);
			MirrorIfUnset(ref layoutVars.WinPilePosThree[2], layoutVars.WinPilePosThree[1], true, false);
			MirrorIfUnset(ref layoutVars.ScorePilePosFour[3], layoutVars.ScorePilePosFour[1], true, true);
			MirrorIfUnset(ref layoutVars.ScorePilePosThree[2], layoutVars.ScorePilePosThree[1], true, false);
			MirrorIfUnset(ref layoutVars.NamePosFour[3], layoutVars.NamePosFour[1], true, false);
			MirrorIfUnset(ref layoutVars.NamePosThree[2], layoutVars.NamePosThree[1], true, false);
			UpdateLayoutData();
		}

		static void MirrorIfUnset(ref Vector2 target, Vector2 source, bool flipX, bool flipY)
		{
			if (target.X != 0f || target.Y != 0f)
			{
				return;
			}

			if (flipX)
			{
				target.X = -source.X;
			}
			else
			{
				target.X = source.X;
			}

			if (flipY)
			{
				target.Y = -source.Y;
				return;
			}

			target.Y = source.Y;
		}

		public void UpdateLayoutData()
		{
			if (!HasUser())
			{
				return;
			}

			Vector2 fullSize = new Vector2(layoutVars.PlayerPictureSizes[0], layoutVars.PlayerPictureSizes[1]);
			Vector2 scaledSize = new Vector2(0f, 0f);
			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				Vector2Extensions.Set(ref scaledSize, layoutVars.PlayerPictureSizes[0] * layoutVars.PlayerPictureSizes[2], layoutVars.PlayerPictureSizes[1] * layoutVars.PlayerPictureSizes[2]);
			}
			else
			{
				Vector2Extensions.Set(ref scaledSize, layoutVars.PlayerPictureSizes[0] * layoutVars.PlayerPictureSizes[3], layoutVars.PlayerPictureSizes[1] * layoutVars.PlayerPictureSizes[3]);
			}

			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				layoutData.topBounds.Set(-scaledSize.X / 2f, -scaledSize.Y, scaledSize.X, scaledSize.Y);
				layoutData.bottomBounds.Set(-fullSize.X / 2f, -fullSize.Y, fullSize.X, fullSize.Y);
			}
			else
			{
				layoutData.topBounds.Set(-scaledSize.X / 2f, -scaledSize.Y, scaledSize.X, scaledSize.Y);
				layoutData.bottomBounds.Set(-fullSize.X / 2f, -fullSize.Y, fullSize.X, fullSize.Y);
			}

			layoutData.topSmoothed = DimensionExtensions.DeflateRelative(in layoutData.topBounds, 0f, 0.07f, 0f, 0.05f);
			layoutData.bottomSmoothed = DimensionExtensions.DeflateRelative(in layoutData.bottomBounds, 0f, 0.07f, 0f, 0.05f);
			layoutData.statusTextScale.X = layoutVars.StatusTextSizes[0] * layoutVars.TextRatio.X;
			layoutData.statusTextScale.Y = layoutVars.StatusTextSizes[0] * layoutVars.TextRatio.Y;
			layoutData.statusTextScaleAlt.X = layoutVars.StatusTextSizes[1] * layoutVars.TextRatio.X;
			layoutData.statusTextScaleAlt.Y = layoutVars.StatusTextSizes[1] * layoutVars.TextRatio.Y;
			layoutData.buttonsScale.X = layoutVars.ButtonsSizes[2] * layoutVars.TextRatio.X;
			layoutData.buttonsScale.Y = layoutVars.ButtonsSizes[2] * layoutVars.TextRatio.Y;
			layoutData.smallBoxTextScales[0].X = layoutVars.ScoresSmallBoxTextSizes[0] * layoutVars.TextRatio.X;
			layoutData.smallBoxTextScales[0].Y = layoutVars.ScoresSmallBoxTextSizes[0] * layoutVars.TextRatio.Y;
			layoutData.smallBoxTextScales[1].X = layoutVars.ScoresSmallBoxTextSizes[1] * layoutVars.TextRatio.X;
			layoutData.smallBoxTextScales[1].Y = layoutVars.ScoresSmallBoxTextSizes[1] * layoutVars.TextRatio.Y;
			layoutData.inGameTextScales[0].X = layoutVars.ScoresInGameTextSizes[0] * layoutVars.TextRatio.X;
			layoutData.inGameTextScales[0].Y = layoutVars.ScoresInGameTextSizes[0] * layoutVars.TextRatio.Y;
			layoutData.inGameTextScales[1].X = layoutVars.ScoresInGameTextSizes[1] * layoutVars.TextRatio.X;
			layoutData.inGameTextScales[1].Y = layoutVars.ScoresInGameTextSizes[1] * layoutVars.TextRatio.Y;
			if (gameContext != null)
			{
				gameContext.T();
			}
		}

		public void UpdateRender()
		{
			if (program.RenderState == null)
			{
				return;
			}

			switch (gameMode)
			{
				case GameMode.Unset:
				case GameMode.Idle:
				case GameMode.Ended:
					DrawModules();
					break;
				case GameMode.Playing:
				case GameMode.Loading:
					DrawModules();
					break;
				case GameMode.Menu:
				case GameMode.Paused:
					gameScreen.GetWindow().L();
					DrawGame(false);
					gameScreen.GetWindow().l();
					break;
			}

			gameScreen.HandleEvent(InputEvent.YC);
			windowManager.ac();
			gameScreen.HandleEvent(InputEvent.Yc);
			windowManager.aD();
			multiplayerSession?.Tick();
			if (windowManager.aN())
			{
				windowManager.ad();
			}

			gameScreen.HandleEvent(InputEvent.YD);
			achievements.GetAwardsList().g();
		}

		void DrawGame(bool overlayOnly)
		{
			if (overlayOnly)
			{
				bool restore = program.RenderState.W();
				gameActions.HandleLink(true);
				if (restore)
				{
					program.RenderState.u();
				}
				return;
			}

			if (gameMode != GameMode.Menu && gameMode != GameMode.Paused)
			{
				return;
			}

			if (DeviceDetector.IsHybridDesktopOrOff())
			{
				if (board.CurrentAppearance.BEX == 0 || board.BackgroundTexture == null || !board.BackgroundTexture.G())
				{
					program.RenderState.G();
				}
				else
				{
					program.RenderState.e(true);
					if (!program.RenderState.A(false, false))
					{
						return;
					}

					board.BackgroundTexture.A(1f, 1f, 1f, 1f);
					board.BackgroundTexture.H();
					program.RenderState.p();
					program.RenderState.aL();
				}
			}

			gameActions.HandleLink(true);
			cards.BeginDraw();
			gameContext.ad();
			cards.EndDraw();
			gameActions.UpdateBuyState();
			gameContext.aD();
			roundScorePanel.Draw();
			gameContext.aE();
			gameActions.a();
		}

		void DrawModules()
		{
			launchManager.HandleInput(windowManager);
		}

		public void ShowScoreCards(DisplayProfile.ScreenOrientation screenLayout, bool force) => ChangeScreen(screenLayout, force);

		public void ShowScoreCards(in Dimension area, bool highlight)
		{
			if (menuCardGroup == null)
			{
				if (cards == null)
				{
					return;
				}

				menuCardGroup = new CardGroup(cards, (string)null);
				menuCardGroup.A(cards, "CardGroupForMenus", 52, 0, true, true, 0f, 0f, 0f, true, CardGroup.AlignType.HorzSpreadFan1, 6, 1.2f, 0f, 1.2f, 0f, false, 0, 0);
				menuCardGroup.A(2f, 1.5f, true);
				menuCardGroup.A(true, (Cards.Suit)0, (Cards.Rank)14, 0, true);
				menuCardGroup.A(true, (Cards.Suit)1, (Cards.Rank)13, 0, true);
				menuCardGroup.A(true, (Cards.Suit)2, (Cards.Rank)12, 0, true);
				menuCardGroup.A(true, (Cards.Suit)3, (Cards.Rank)11, 0, true);
				menuCardGroup.A(true, (Cards.Suit)0, (Cards.Rank)10, 0, true);
				menuCardGroup.A(false, (Cards.Suit)0, (Cards.Rank)9, 0, true);
				foreach (Card card in menuCardGroup.Cards)
				{
					Vector3? position = null;
					Vector3? rotation = null;
					Vector3? scale = new Vector3(1f, 1.1f, 1f);
					card.A(in position, in rotation, in scale);
				}

				menuCardGroup.b(cards);
				return;
			}

			menuCardGroup.A(2f, 1.5f, true);
			GetTimers()?.ApplyCamera(-1, null);
			program.RenderState.B(in area);
			gameActions.HandleLink(highlight);
			cards.BeginDraw();
			menuCardGroup.o();
			cards.EndDraw();
			gameActions.a();
			program.RenderState.aS();
		}

		UserCabinet GetCabinet(Tournament source)
		{
			return userCabinet;
		}

		void OnWelcomeResult(WindowManager.DialogResult result)
		{
			if (result == WindowManager.DialogResult.BSO)
			{
				exitRequested = true;
				GetStateMachine().RequestRedraw().FindWindow(false);
				GetStateMachine().GetSoundMenu().f();
			}
		}

		Account2 GetAccount()
		{
			return account;
		}

		MultiplayerSession2.Options GetMultiplayerOptions()
		{
			return GetGameState(true)?.MultiplayerOptions;
		}

		MultiplayerSounds GetMultiplayerSounds()
		{
			return sounds?.musicController;
		}

		#endregion public interface

		#region local data structures

		public class CardLayout
		{
			public Dimension topSmoothed;
			public Dimension bottomSmoothed;
			public Dimension topBounds;
			public Dimension bottomBounds;
			public Vector2 statusTextScale;
			public Vector2 statusTextScaleAlt;
			public Vector2 buttonsScale;
			public Vector3[] scoreBoxCorners = new Vector3[5];
			public Vector2[] smallBoxTextScales = new Vector2[2];
			public Vector2[] inGameTextScales = new Vector2[2];
		}

		public class LayoutVars
		{
			public Vector2 CardScaleFour;
			public Vector2 CardScaleThree;
			public Vector2 TextRatio;
			public Vector2 PassingLeftRecPosFour;
			public Vector2 PassingRightRecPosFour;
			public Vector2 PassingOppRecPosFour;
			public float PassingLeftRecAngFour;
			public float PassingRightRecAngFour;
			public float PassingOppRecAngFour;
			public Vector2 PassingLeftRecPosThree;
			public Vector2 PassingRightRecPosThree;
			public float PassingLeftRecAngThree;
			public float PassingRightRecAngThree;
			public float PassRecSpreadMult;
			public Vector2 PlayersNameTextScalePure;
			public Dimension NameStatusBgDim;
			public Dimension ScoresSmallBoxDim;
			public Vector2[] PlayersHandPosFour = new Vector2[4];
			public float[] PlayersHandAngFour = new float[4];
			public float[] PlayersHandSpreadUpFour = new float[4];
			public float[] PlayersHandSpreadDownFour = new float[4];
			public float[] PlayersHandSpreadUpOthersFour = new float[4];
			public Vector2[] PlayersHandPosThree = new Vector2[3];
			public float[] PlayersHandAngThree = new float[3];
			public float[] PlayersHandSpreadUpThree = new float[4];
			public float[] PlayersHandSpreadDownThree = new float[4];
			public float[] PlayersHandSpreadUpOthersThree = new float[4];
			public float[] LocalPlayerHandHgaps = new float[4];
			public Vector2[] PassPilePosLeftFour = new Vector2[4];
			public float[] PassPileAngLeftFour = new float[4];
			public Vector2[] PassPilePosRightFour = new Vector2[4];
			public float[] PassPileAngRightFour = new float[4];
			public Vector2[] PassPilePosOppFour = new Vector2[4];
			public float[] PassPileAngOppFour = new float[4];
			public Vector2[] PassPilePosLeftThree = new Vector2[3];
			public float[] PassPileAngLeftThree = new float[3];
			public Vector2[] PassPilePosRightThree = new Vector2[3];
			public float[] PassPileAngRightThree = new float[3];
			public Vector2[] PlayPilePosFour = new Vector2[4];
			public Vector2[] PlayPilePosThree = new Vector2[3];
			public float[] PlayPileAngFour = new float[4];
			public float[] PlayPileAngThree = new float[3];
			public Vector2[] PlayPilePosVarAddFour = new Vector2[4];
			public Vector2[] PlayPilePosVarAddThree = new Vector2[3];
			public Vector2[] PlayPilePosVarSubFour = new Vector2[4];
			public Vector2[] PlayPilePosVarSubThree = new Vector2[3];
			public float[] PlayPileAngVarFour = new float[4];
			public float[] PlayPileAngVarThree = new float[3];
			public Vector2[] WinPilePosFour = new Vector2[4];
			public Vector2[] WinPilePosThree = new Vector2[3];
			public float[] WinPileAngFour = new float[4];
			public float[] WinPileAngThree = new float[3];
			public Vector2[] ScorePilePosFour = new Vector2[4];
			public float[] ScorePileAngFour = new float[4];
			public Vector2[] ScorePilePosThree = new Vector2[3];
			public float[] ScorePileAngThree = new float[3];
			public float[] ScorePilesSpreads = new float[2];
			public Vector2[] NamePosFour = new Vector2[4];
			public Vector2[] NamePosThree = new Vector2[3];
			public float[] NameTextHeightAdjust = new float[5];
			public float[] PlayerPictureSizes = new float[4];
			public float[] StatusTextSizes = new float[2];
			public float[] StatusBgBoxValuesOne = new float[5];
			public float[] StatusBgBoxValuesTwo = new float[5];
			public float[] MessageBoxValues = new float[3];
			public float[] ScoresSmallBoxTextSizes = new float[3];
			public float[] ScoresSmallBoxValues = new float[6];
			public float[] ScoresInGameTextSizes = new float[2];
			public float[] ScoresInGameValues = new float[5];
			public float[] ScoresInGamePadding = new float[5];
			public float[] ScoresInGameRenderValues = new float[8];
			public float[] ButtonsSizes = new float[3];
		}

		#region Json Files

		[Obfuscation]
		private class PVarsFileData
		{
			public float Version;
			public PVarsCommonData Common;
			public PVarsPlatformData Desktop;
			public PVarsPlatformData HandHeldP;
			public PVarsPlatformData HandHeldL;
			public PVarsPlatformData TabletP;
			public PVarsPlatformData TabletL;
		}

		[Obfuscation]
		private class PVarsCommonData
		{
			public float[] players_pass_pile_ang_left_4;
			public float[] players_pass_pile_ang_right_4;
			public float[] players_pass_pile_ang_opp_4;
			public float[] players_pass_pile_ang_left_3;
			public float[] players_pass_pile_ang_right_3;
			public float[] players_win_pile_ang_4;
			public float[] players_win_pile_ang_3;
			public float[] debug_values;
		}

		[Obfuscation]
		private class PVarsPlatformData
		{
			public float[] card_scale_4;
			public float[] card_scale_3;
			public float[] text_ratio;
			public float[] players_hand_ang_4;
			public float[] players_hand_pos_4;
			public float[] players_hand_ang_3;
			public float[] players_hand_pos_3;
			public float[] players_hand_spread_up_4;
			public float[] players_hand_spread_down_4;
			public float[] players_hand_spread_up_others_4;
			public float[] players_hand_spread_up_3;
			public float[] players_hand_spread_down_3;
			public float[] players_hand_spread_up_others_3;
			public float[] local_player_hand_hgaps;
			public float[] players_name_pos_4;
			public float[] players_name_pos_3;
			public float[] players_pass_pile_pos_left_4;
			public float[] players_pass_pile_pos_right_4;
			public float[] players_pass_pile_pos_opp_4;
			public float[] players_pass_pile_pos_left_3;
			public float[] players_pass_pile_pos_right_3;
			public float[] local_player_passing_left_rec_pos_4;
			public float local_player_passing_left_rec_ang_4;
			public float[] local_player_passing_right_rec_pos_4;
			public float local_player_passing_right_rec_ang_4;
			public float[] local_player_passing_opp_rec_pos_4;
			public float local_player_passing_opp_rec_ang_4;
			public float[] local_player_passing_left_rec_pos_3;
			public float local_player_passing_left_rec_ang_3;
			public float[] local_player_passing_right_rec_pos_3;
			public float local_player_passing_right_rec_ang_3;
			public float local_player_pass_rec_spread_mult;
			public float pass_rec_spread_mult;
			public float[] players_play_pile_ang_4;
			public float[] players_play_pile_pos_4;
			public float[] players_play_pile_ang_3;
			public float[] players_play_pile_pos_3;
			public float[] players_play_pile_pos_var_add_4;
			public float[] players_play_pile_pos_var_add_3;
			public float[] players_play_pile_pos_var_sub_4;
			public float[] players_play_pile_pos_var_sub_3;
			public float[] players_play_pile_ang_var_4;
			public float[] players_play_pile_ang_var_3;
			public float[] players_win_pile_pos_4;
			public float[] players_win_pile_pos_3;
			public float[] players_score_pile_ang_4;
			public float[] players_score_pile_pos_4;
			public float[] players_score_pile_ang_3;
			public float[] players_score_pile_pos_3;
			public float[] players_score_piles_spreads;
			public float[] players_name_text_scale_pure;
			public float[] players_name_text_height_adjust;
			public float[] players_name_status_bg_dim;
			public float[] player_picture_sizes;
			public float[] status_text_sizes;
			public float[] status_bg_box_values_1;
			public float[] status_bg_box_values_2;
			public float[] message_box_values;
			public float[] scores_small_box_dim;
			public float[] scores_small_box_text_sizes;
			public float[] scores_small_box_values;
			public float[] scores_in_game_text_sizes;
			public float[] scores_in_game_values;
			public float[] scores_in_game_padding;
			public float[] scores_in_game_render_values;
			public float[] buttons_sizes;
		}

		#endregion Json Files

		#endregion local data structures

		#region enums

		public enum GameMode : int
		{
			Unset = -1,
			Idle = 0,
			Ended = 1,
			Playing = 2,
			Menu = 3,
			Paused = 4,
			Loading = 5,
		}

		#endregion enums
	}
}
