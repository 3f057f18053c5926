using System;
using System.Collections.Generic;
using App.Boards;
using App.Core;
using App.Widgets;
using Engine;
using Game;
using Screens;
using Utilities;

namespace App.Menus
{
	/// <summary>
	/// Builds the program-wide screens (options host and its pages, credits, logs, DLC store, code
	/// entry) and registers them with the screen host under their ids.
	/// </summary>
	public class ActionIds
	{
		public static readonly ScreenId aWe = new ScreenId("oOPT");
		public static readonly ScreenId Options = aWe;
		public static readonly ScreenId Splash = new ScreenId("oSPL");
		public static readonly ScreenId Logs = new ScreenId("oLOG");
		public static readonly ScreenId Credits = new ScreenId("oCRD");
		public static readonly ScreenId InGame = new ScreenId("oIAP");
		public static readonly ScreenId DlcStore = InGame;
		public static readonly ScreenId aWj = InGame;
		public static readonly ScreenId EnterCode = new ScreenId("oCOD");
		public static readonly ScreenId aWF = new ScreenId("oCAM");

		public static readonly ScreenId KeysPage = new ScreenId("oKEY");
		public static readonly ScreenId LightsPage = new ScreenId("oLIT");
		public static readonly ScreenId StartupPage = new ScreenId("oSTR");
		public static readonly ScreenId DisplayModePage = new ScreenId("oDSP");

		public delegate void dkj(in Dimension area, bool show);
		public delegate void RegionHandler(in Dimension area, bool show);

		private readonly DisplayProfile profile;
		private readonly LaunchManager launcher;
		private readonly ScreenHost screens;
		private readonly OptionsScreen optionsScreen;
		private readonly CreditsScreen creditsScreen;
		private readonly LogPanel logPanel;
		private readonly ItemPurchaseScreen purchaseScreen;
		private readonly CodeEntryScreen codeEntryScreen;
		private readonly KeyHelpScreen keyHelpScreen;
		private readonly LightsPanel lightsPanel;
		private readonly StartupOptionsScreen startupScreen;
		private readonly DisplayModeScreen displayModeScreen;
		private readonly Eo cameraScreen;

		public ActionIds(DisplayProfile profile, LaunchManager launcher, ScreenHost screens, WindowManager windows, UserScreenHost userScreens, ContentLoader loader,
			bool animateCredits, bool showKeys, bool keysTrackFocus, bool showDisplayMode, bool showStartup, bool showLights, bool f7, bool showLogs, bool showStore,
			bool f10, bool f11, bool f12, bool f13,
			Func<LaunchManager.Options> optionsGetter, EngineConstants.ConditionCallback isPlaying, EngineConstants.ApplyCallback applyHybrid, KeyHelpScreen.BackAction keysBack,
			EngineConstants.ApplyCallback showMainMenu, RegionHandler regionHandler, Func<App.Cameras.CameraController2> cameraGetter, Action cameraReset,
			Func<App.Cameras.CameraController2.CameraOptions> cameraOptionsGetter, LightsPanel.ChangedHandler lightsChanged, KeyHelpScreen.KeyBindingsProvider keyBindings,
			LightsPanel.OptionsProvider lightsOptions, ItemPurchaseScreen.ItemGetter itemGetter, ItemPurchaseScreen.ItemActivator itemActivator)
		{
			this.profile = profile;
			this.launcher = launcher;
			this.screens = screens;
			Log2.LogCondition(this.screens != null, "No screens");

			optionsScreen = new OptionsScreen(windows, screens, showMainMenu);
			creditsScreen = new CreditsScreen(profile, this, Credits, animateCredits);
			if (showLogs)
			{
				logPanel = new LogPanel(screens, launcher);
			}
			if (showStore)
			{
				purchaseScreen = new ItemPurchaseScreen(screens, launcher, itemGetter, itemActivator);
				codeEntryScreen = new CodeEntryScreen(screens, launcher, purchaseScreen);
			}
			if (showKeys)
			{
				keyHelpScreen = new KeyHelpScreen(screens, launcher, loader, keysTrackFocus, keyBindings, keysBack, showMainMenu);
			}
			if (showLights)
			{
				lightsPanel = new LightsPanel(windows, screens, launcher, lightsOptions, lightsChanged, regionHandler, isPlaying, showMainMenu);
			}
			if (showStartup)
			{
				startupScreen = new StartupOptionsScreen(screens, launcher, applyHybrid);
			}
			if (showDisplayMode)
			{
				displayModeScreen = new DisplayModeScreen(screens, launcher);
			}
			cameraScreen = new Eo(screens, cameraGetter, cameraReset, cameraOptionsGetter);
		}

		public ScreenHost GetScreenHost()
		{
			return screens;
		}

		public OptionsScreen A(bool log)
		{
			if (log)
			{
				Log2.LogCondition(optionsScreen != null, "");
			}
			return optionsScreen;
		}

		public KeyHelpScreen D(bool log)
		{
			if (log)
			{
				Log2.LogCondition(keyHelpScreen != null, "");
			}
			return keyHelpScreen;
		}

		public Eo a(bool log)
		{
			if (log)
			{
				Log2.LogCondition(cameraScreen != null, "");
			}
			return cameraScreen;
		}

		public LightsPanel C(bool log)
		{
			if (log)
			{
				Log2.LogCondition(lightsPanel != null, "");
			}
			return lightsPanel;
		}

		public CreditsScreen GetCreditsScreen(bool log)
		{
			if (log)
			{
				Log2.LogCondition(creditsScreen != null, "");
			}
			return creditsScreen;
		}

		/// <summary>
		/// Registers the options host and the program screens, and adds the pages this object
		/// owns to the options host. Every registration is tried; false if any failed.
		/// </summary>
		public bool C()
		{
			bool s = true;
			if (!screens.AddScreen(aWe, optionsScreen))
			{
				s = false;
			}
			if (logPanel != null && !screens.AddScreen(Logs, logPanel))
			{
				s = false;
			}
			if (purchaseScreen != null && !screens.AddScreen(InGame, purchaseScreen))
			{
				s = false;
			}
			if (codeEntryScreen != null && !screens.AddScreen(EnterCode, codeEntryScreen))
			{
				s = false;
			}
			if (cameraScreen != null && !screens.AddScreen(aWF, cameraScreen))
			{
				s = false;
			}
			AddPage(KeysPage, keyHelpScreen, "Keys", "Options_KeysTitleShort", "Keyboard", "Options_KeysTitle");
			AddPage(LightsPage, lightsPanel, "Lights", "Options_LightsTitleShort", "Lighting", "Options_LightsTitle");
			AddPage(StartupPage, startupScreen, "Startup", "Options_StartupTitleShort", "Startup Options", "Options_StartupTitle");
			AddPage(DisplayModePage, displayModeScreen, "Screen", "Options_ScreenTitleShort", "Screen Mode", "Options_ScreenTitle");
			return s;
		}

		private void AddPage(ScreenId id, Control page, string shortText, string shortKey, string text, string key)
		{
			if (page == null)
			{
				return;
			}
			optionsScreen.A(new EngineConstants.PageDescriptor
			{
				CRg = id,
				CRH = new EngineConstants.LocalizedText(shortText, shortKey),
				CRh = new EngineConstants.LocalizedText(text, key),
				CRI = new EngineConstants.CommandHandler(page.OnCommand),
				CRi = new EngineConstants.ScreenGetter(page.BindContext),
				CRj = new EngineConstants.RefreshHandler(page.OnRedraw),
				CRK = new EngineConstants.EnabledGetter(page.OnLoad)
			});
		}

		/// <summary>
		/// Clears the state of the owned screens, so the next show starts afresh.
		/// </summary>
		public void D()
		{
			optionsScreen.OnLoad();
			creditsScreen.ClearCredits();
		}

		/// <summary>
		/// The options host: a window with one tab per registered page; the chosen page is bound
		/// to the host and drawn below the tabs.
		/// </summary>
		public class OptionsScreen : Control
		{
			private readonly List<EngineConstants.PageDescriptor> pages = new List<EngineConstants.PageDescriptor>();
			private readonly EngineConstants.ApplyCallback backAction;
			private EngineConstants.PageDescriptor current;
			private Button backgroundButton;

			/// <summary>
			/// Tab of the current page, first page-area button, and the options window.
			/// </summary>
			public Button CEq;
			public Button CER;
			public Window CEQ;

			public OptionsScreen(WindowManager windows, ScreenHost host, EngineConstants.ApplyCallback back) : base(windows, host)
			{
				backAction = back;
			}

			public bool A(EngineConstants.PageDescriptor page)
			{
				if (page == null || !page.CRg.IsValid() || Find(page.CRg) != null)
				{
					Log2.LogNoteD(null);
					return false;
				}
				pages.Add(page);
				return true;
			}

			/// <summary>
			/// Shows the page with this id; false when no such page is registered. The page left
			/// is confirmed and closed first.
			/// </summary>
			public bool B(ScreenId id)
			{
				EngineConstants.PageDescriptor page = Find(id);
				if (page == null)
				{
					return false;
				}
				if (current != null && current != page)
				{
					bool allow = true;
					current.CRJ?.Invoke(false, out allow);
					if (!allow)
					{
						return false;
					}
					current.CRk?.Invoke(false);
				}
				current = page;
				page.CRi?.Invoke(screen);
				page.CRK?.Invoke();
				page.CRj?.Invoke();
				return true;
			}

			public ScreenId C()
			{
				return current != null ? current.CRg : ScreenId.KQ;
			}

			/// <summary>
			/// The button the page draws its background under.
			/// </summary>
			public void a(Button background)
			{
				backgroundButton = background;
			}

			/// <summary>
			/// Moves on to the page after the current one (the first after the last).
			/// </summary>
			public void f()
			{
				if (pages.Count == 0)
				{
					return;
				}
				int i = current == null ? -1 : pages.IndexOf(current);
				B(pages[(i + 1) % pages.Count].CRg);
			}

			public string GetTitle()
			{
				return current?.CRh?.Get();
			}

			private EngineConstants.PageDescriptor Find(ScreenId id)
			{
				foreach (EngineConstants.PageDescriptor page in pages)
				{
					if (page.CRg == id)
					{
						return page;
					}
				}
				return null;
			}

			public override bool OnHostReady(WindowManager host)
			{
				return host != null;
			}

			public override void OnLoad()
			{
				current = null;
				backgroundButton = null;
				CEq = null;
				CER = null;
			}

			/// <summary>
			/// Opens the page given as data (a ScreenId), else the current page, else the first.
			/// </summary>
			public override void OnData(object data)
			{
				if (data is ScreenId && B((ScreenId)data))
				{
					return;
				}
				if (current != null)
				{
					B(current.CRg);
				}
				else if (pages.Count > 0)
				{
					B(pages[0].CRg);
				}
			}

			public override void OnRedraw()
			{
				current?.CRj?.Invoke();
			}

			public override void OnEvent(InputEvent e)
			{
			}

			/// <summary>
			/// Commands go to the current page; a command it leaves is the back request, which
			/// closes the page and leaves the options.
			/// </summary>
			public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
			{
				if (current?.CRI != null && current.CRI(button, snapshot))
				{
					return true;
				}
				if (button != null && button == backgroundButton)
				{
					return false;
				}
				bool allow = true;
				current?.CRJ?.Invoke(true, out allow);
				if (!allow)
				{
					return true;
				}
				current?.CRk?.Invoke(true);
				return backAction != null && backAction();
			}
		}
	}
}
