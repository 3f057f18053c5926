/*
 * Builds three multiplayer pages (a match session, a game-select screen and a multiplayer options
 * screen) and answers navigation questions about them. The constructor creates every page from the
 * supplied host and provider delegates. RegisterPages hands the pages to the screen host under
 * their screen ids, and ShowNetworkOptions adds a page descriptor whose handlers all point at the
 * options screen. NavigateTo, CanLeaveStatus and CanGoBack decide what to do from the host's
 * current screen, and the getters return the built pages.
 */
namespace Account
{
	public class NetworkOptionsController
	{
		private readonly global::App.Widgets.ScreenHost screenHost;
		private readonly global::App.Widgets.WindowManager windowManager;
		private readonly global::App.Menus.ActionIds actionIds;
		private readonly global::App.Boards.MultiplayerOptionsScreen optionsScreen;
		private readonly global::App.Boards.NetworkGameSelectScreen gameSelectScreen;
		private readonly global::App.Boards.MatchSession matchSession;


		/// <summary>
		/// RootScreen, SettingsScreen and StatusScreen are the ids registered with the host and
		/// recognised by IsNetworkScreen. OptionsScreen is used only as the descriptor's page id
		/// and as the target that NavigateTo opens.
		/// </summary>
		public static readonly global::App.Core.ScreenId RootScreen = new global::App.Core.ScreenId("mpOL");
		public static readonly global::App.Core.ScreenId SettingsScreen = new global::App.Core.ScreenId("mpSL");
		public static readonly global::App.Core.ScreenId StatusScreen = new global::App.Core.ScreenId("mpLY");
		public static readonly global::App.Core.ScreenId OptionsScreen = new global::App.Core.ScreenId("mpOo");
	
	
		/// <summary>
		/// These delegates are not stored here; the constructor passes them straight into the page
		/// objects it builds.
		/// </summary>
		public delegate global::App.Core.Account2 ContextProvider();
		public delegate NetworkController SessionProvider();
		public delegate global::Game.MultiplayerSession2.Options OptionsProvider();
		public delegate void GameSelectHandler(global::Game.NetworkMessages.GameType gameType, string name, bool flag);
	
	
		public global::App.Boards.NetworkGameSelectScreen GetOptionsPage()
		{
			// The constructor always assigns this field from a new expression, so the condition
			// holds on any constructed instance, and the field is returned either way.
			bool isSet = gameSelectScreen != null;
			global::Utilities.Log2.LogCondition(isSet, "");
			
			return gameSelectScreen;
		}


		public global::App.Boards.MultiplayerOptionsScreen GetNetworkPage()
		{
			bool isSet = optionsScreen != null;
			global::Utilities.Log2.LogCondition(isSet, "");

			return optionsScreen;
		}


		public global::App.Boards.MatchSession GetStatusPage()
		{
			bool isSet = matchSession != null;
			global::Utilities.Log2.LogCondition(isSet, "");

			return matchSession;
		}

		public NetworkOptionsController(
			global::App.Widgets.ScreenHost host,
			global::App.Menus.LaunchManager launchManager,
			global::App.Widgets.WindowManager manager,
			global::App.Menus.ActionIds actions,
			ContextProvider contextProvider,
			SessionProvider sessionProvider,
			OptionsProvider optionsProvider,
			GameSelectHandler gameSelectHandler,
			string passwordPrefix = null)
		{
			screenHost = host;
			windowManager = manager;
			actionIds = actions;
			// The options screen and the match session share the same sessionProvider. Only the
			// match session receives passwordPrefix, which defaults to null.
			optionsScreen = new global::App.Boards.MultiplayerOptionsScreen(host, launchManager, actions, sessionProvider, optionsProvider);
			gameSelectScreen = new global::App.Boards.NetworkGameSelectScreen(host, launchManager, contextProvider, gameSelectHandler);
			matchSession = new global::App.Boards.MatchSession(host, sessionProvider, passwordPrefix);
		}


		public bool RegisterPages()
		{
			// Every registration is attempted even after an earlier one fails. For example, if the
			// second fails, the third is still registered and false is returned.
			bool allRegistered = true;

			if (!screenHost.A(RootScreen, optionsScreen))
				allRegistered = false;
			if (!screenHost.A(SettingsScreen, gameSelectScreen))
				allRegistered = false;
			if (!screenHost.A(StatusScreen, matchSession))
				allRegistered = false;

			return allRegistered;
		}


		public bool ShowNetworkOptions(global::App.Menus.ActionIds actions)
		{
			if (actions == null)
			{
				global::Utilities.Log2.LogNoteD(null);
				return false;
			}

			// Without an action set, or when A(false) yields null, no page is added and false is
			// returned.
			if (actions.A(false) == null)
			{
				global::Utilities.Log2.LogNoteR(null);
				return false;
			}

			// Every handler in the descriptor is bound to an optionsScreen method, so commands,
			// redraw, load and close on this page are all handled by that screen.
			actions.A(false).A(new global::Screens.EngineConstants.PageDescriptor
			{
				CRg = OptionsScreen,
				CRH = new global::Screens.EngineConstants.LocalizedText("Network", "Options_NetworkTitleShort"),
				CRh = new global::Screens.EngineConstants.LocalizedText("Network Options", "Options_NetworkTitle"),
				CRI = new global::Screens.EngineConstants.CommandHandler(optionsScreen.OnCommand),
				CRi = new global::Screens.EngineConstants.ScreenGetter(optionsScreen.BindContext),
				CRj = new global::Screens.EngineConstants.RefreshHandler(optionsScreen.OnRedraw),
				CRK = new global::Screens.EngineConstants.EnabledGetter(optionsScreen.OnLoad),
				CRJ = new global::Screens.EngineConstants.ConfirmHandler(optionsScreen.QueryClose),
				CRk = new global::Screens.EngineConstants.CloseHandler(optionsScreen.SaveIfConfirmed)
			});

			return true;
		}


		public static bool IsNetworkScreen(global::App.Core.ScreenId screenId)
		{
			// Only the three registered ids count, so OptionsScreen returns false.
			if (screenId == RootScreen)
				return true;
			if (screenId == SettingsScreen)
				return true;
			if (screenId == StatusScreen)
				return true;

			return false;
		}


		public bool CanLeaveStatus()
		{
			// Leaving is refused only while the host shows StatusScreen and matchSession.d() is
			// false; on any other screen the answer is true.
			if (screenHost.GetCurrentScreen() == StatusScreen && !matchSession.d())
				return false;

			return true;
		}


		public void ResetStatus()
		{
			matchSession.E();
		}


		public bool NavigateTo(global::App.Core.ScreenId? expectedStateId = null)
		{
			// Only null or RootScreen is accepted; any other id is logged and rejected.
			if (expectedStateId != null && expectedStateId != RootScreen)
			{
				global::Utilities.Log2.LogStep($"Bad screen id ({expectedStateId} != {RootScreen}).");
				return false;
			}

			if (screenHost.GetCurrentScreen() == RootScreen)
				return true;

			// With no usable action set, the host is switched straight to RootScreen with a null
			// argument and success is reported.
			if (actionIds?.A(false) == null)
			{
				screenHost.A(RootScreen, (object)null);
				return true;
			}

			// The host is moved to the Options screen first so the options page can then be opened
			// inside it.
			if (screenHost.GetCurrentScreen() != global::App.Menus.ActionIds.Options)
				screenHost.A(global::App.Menus.ActionIds.Options, (object)null);
			return actionIds.A(false).B(OptionsScreen);
		}


		public bool CanGoBack()
		{
			// The checks run in order. A missing manager gives false; p() false gives true;
			// StatusScreen gives true; aN() true gives false; SettingsScreen gives false. For
			// example, on SettingsScreen with p() true and aN() false, the result is false.
			if (windowManager == null)
			{
				global::Utilities.Log2.LogNoteH(null);
				return false;
			}
			if (!windowManager.p())
			{
				return true;
			}

			if (screenHost.GetCurrentScreen() == StatusScreen)
			{
				return true;
			}

			if (windowManager.aN())
			{
				return false;
			}

			if (screenHost.GetCurrentScreen() == SettingsScreen)
			{
				return false;
			}

			return true;
		}
	}
}
