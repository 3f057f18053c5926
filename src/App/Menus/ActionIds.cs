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

		public delegate void BoundsHandler(in Dimension area, bool show);
		public delegate void RegionHandler(in Dimension area, bool show);

		private readonly ScreenHost screens;
		private readonly OptionsScreen optionsScreen;
		private readonly CreditsScreen creditsScreen;
		private readonly LogPanel logPanel;
		private readonly ItemPurchaseScreen purchaseScreen;
		private readonly CodeEntryScreen codeEntryScreen;
		private readonly KeyHelpScreen keyHelpScreen;
		private readonly global::Screens.LightsPanel lightsPanel;
		private readonly StartupOptionsScreen startupScreen;
		private readonly DisplayModeScreen displayModeScreen;
		private readonly CameraScreen cameraScreen;

		public ActionIds(DisplayProfile profile, LaunchManager launcher, ScreenHost screens, WindowManager windows, UserScreenHost userScreens, ContentLoader loader,
			bool animateCredits, bool showKeys, bool keysTrackFocus, bool showDisplayMode, bool showStartup, bool showLights, bool f7, bool showLogs, bool showStore,
			bool f10, bool f11, bool f12, bool f13,
			Func<LaunchManager.Options> optionsGetter, EngineConstants.ConditionCallback isPlaying, EngineConstants.ApplyCallback applyHybrid, KeyHelpScreen.BackAction keysBack,
			EngineConstants.ApplyCallback showMainMenu, RegionHandler regionHandler, Func<App.Cameras.CameraController2> cameraGetter, Action cameraReset,
			global::Screens.LightsPanel.OptionsProvider lightsOptions, global::Screens.LightsPanel.ChangedHandler lightsChanged, KeyHelpScreen.KeyBindingsProvider keyBindings,
			Func<App.Cameras.CameraController2.CameraOptions> cameraOptionsGetter, ItemPurchaseScreen.ItemGetter itemGetter, ItemPurchaseScreen.ItemActivator itemActivator)
		{
			this.screens = screens;
			Log2.LogCondition(this.screens != null, "No screens");

			optionsScreen = new OptionsScreen(windows, screens, showMainMenu, optionsGetter);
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
				lightsPanel = new global::Screens.LightsPanel(windows, screens, launcher, lightsOptions, lightsChanged, regionHandler, isPlaying, showMainMenu);
			}
			if (showStartup)
			{
				startupScreen = new StartupOptionsScreen(screens, launcher, applyHybrid);
			}
			if (showDisplayMode)
			{
				displayModeScreen = new DisplayModeScreen(screens, launcher);
			}
			cameraScreen = new CameraScreen(screens, cameraGetter, cameraReset, cameraOptionsGetter, regionHandler);
		}

		public ScreenHost GetScreenHost()
		{
			return screens;
		}

		public OptionsScreen A(bool log) => Checked(optionsScreen, log);

		public OptionsScreen GetButton(bool log) => A(log);
		public OptionsScreen GetAnimator(bool log) => A(log);
		public OptionsScreen GetTracker(bool log) => A(log);

		private static T Checked<T>(T screen, bool log)
		{
			if (log)
			{
				Log2.LogCondition(screen != null, "");
			}
			return screen;
		}

		public KeyHelpScreen D(bool log) => Checked(keyHelpScreen, log);

		public CameraScreen a(bool log) => Checked(cameraScreen, log);

		public global::Screens.LightsPanel C(bool log) => Checked(lightsPanel, log);

		public CreditsScreen GetCreditsScreen(bool log) => Checked(creditsScreen, log);

		/// <summary>
		/// Registers the options host and the program screens, and adds the pages this object
		/// owns to the options host. Every registration is tried; false if any failed.
		/// </summary>
		public bool C()
		{
			bool s = true;
			if (!screens.AddScreen(Options, optionsScreen))
			{
				s = false;
			}
			if (!((Game.ScreenBase)creditsScreen).TryLoad())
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
			AddPage(aWF, cameraScreen, "Cameras", "Options_CamerasTitleShort", "Cameras", "Options_CamerasTitle");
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
		/// The options host: a tab bar with one tab per registered page and a back button; the
		/// chosen page is bound to the host and its own windows are built below the tabs. The
		/// page shown is kept in the player's options and shown again the next time.
		/// </summary>
		public class OptionsScreen : Control
		{
			private readonly List<EngineConstants.PageDescriptor> pages = new List<EngineConstants.PageDescriptor>();
			private readonly List<Button> tabs = new List<Button>();
			private readonly List<WindowWorkspace> pageCollections = new List<WindowWorkspace>();
			private readonly EngineConstants.ApplyCallback backAction;
			private readonly Func<LaunchManager.Options> optionsGetter;
			private EngineConstants.PageDescriptor current;
			private Button backButton;

			/// <summary>
			/// Tab of the current page, first page-area button, and the options window.
			/// </summary>
			public Button CEq;
			public Button CER;
			public Window CEQ;

			public OptionsScreen(WindowManager windows, ScreenHost host, EngineConstants.ApplyCallback back, Func<LaunchManager.Options> options) : base(windows, host)
			{
				backAction = back;
				optionsGetter = options;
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
			/// Shows the page with this id; false when no such page is registered or the page left
			/// does not allow leaving. The page left is confirmed and closed first.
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
				//	The page is built anew, also when it is shown again (its tab, or the boards page
				//	back from its editor).
				ClosePage();
				current = page;
				LaunchManager.Options options = optionsGetter?.Invoke();
				if (options != null)
				{
					options.OptionsSubScreenId = page.CRg;
				}
				page.CRi?.Invoke(screen);
				page.CRK?.Invoke();
				OpenPage(page);
				page.CRj?.Invoke();
				//	The page takes the clicks below the tab bar: the tabs and Back keep theirs.
				float top = CEQ != null ? CEQ.Bounds.Y + CEQ.Bounds.H : 0f;
				foreach (WindowWorkspace collection in pageCollections)
				{
					collection.ClipArea = new Dimension(0f, top, window.GetDesignSize().W, window.GetDesignSize().H - top);
					collection.hasClipDimension = true;
				}
				CEq = tabs.Count == pages.Count ? tabs[pages.IndexOf(page)] : null;
				tabs.ForEach(tab => tab.SetHighlighted(tab == CEq));
				return true;
			}

			/// <summary>
			/// The page's control (the object its handlers belong to).
			/// </summary>
			private static Control GetPage(EngineConstants.PageDescriptor page)
			{
				return (page.CRI?.Target ?? page.CRi?.Target ?? page.CRj?.Target) as Control;
			}

			/// <summary>
			/// Builds the page's windows while the options are on screen. The page's windows carry
			/// its long title, and Escape in a window without its own back button leaves the options.
			/// </summary>
			private void OpenPage(EngineConstants.PageDescriptor page)
			{
				Control control = GetPage(page);
				PopupCollectionManager collections = window?.N();
				if (control == null || collections == null || CEQ == null)
				{
					return;
				}
				List<WindowWorkspace> before = new List<WindowWorkspace>(collections.collections);
				control.OnHostReady(window);
				List<WindowWorkspace> made = collections.collections.FindAll(c => !before.Contains(c));
				pageCollections.AddRange(made);
				foreach (WindowWorkspace collection in made)
				{
					foreach (Window pageWindow in collection.GetWindows() ?? new List<Window>())
					{
						pageWindow.SetCaption(page.CRh?.Get() ?? "");
						//	A title band (Network, Decks: the page's own Back) above the page's area, or
						//	controls at its top (Cameras: Side and its Center), lay over the tabs, where
						//	their clicks go: the window moves down below them.
						float over = CEQ.Bounds.Y + CEQ.Bounds.H - pageWindow.Bounds.Y;
						if (over > 0f && (pageWindow.Area.Y > pageWindow.Bounds.Y || pageWindow.Bq().Exists(b => b.Bounds.Y < pageWindow.Bounds.Y + over)))
						{
							pageWindow.A(new Dimension(pageWindow.Area.X, pageWindow.Area.Y + over, pageWindow.Area.W, pageWindow.Area.H - over), false);
						}
						if (pageWindow.GetBackButton() == null)
						{
							pageWindow.A(w => OnEvent(InputEvent.Escape));
						}
					}
				}
				control.OnData(null);
			}

			private void ClosePage()
			{
				PopupCollectionManager collections = window?.N();
				foreach (WindowWorkspace collection in pageCollections)
				{
					collections?.RemoveCollection(collection);
				}
				pageCollections.Clear();
				CER = null;
			}

			/// <summary>
			/// Lays the current page out again (after its controls moved).
			/// </summary>
			public void A(bool redraw)
			{
				if (redraw)
				{
					current?.CRj?.Invoke();
				}
			}

			public ScreenId C()
			{
				return current != null ? current.CRg : ScreenId.None;
			}

			/// <summary>
			/// The current page's background button; the page's controls follow it.
			/// </summary>
			public void a(Button background)
			{
				CER = background;
			}
			public bool Activate(Button button, Button.ButtonSnapshot snapshot) => OnCommand(button, snapshot);
			public void Animate(Button background) => a(background);
			public void SetTarget(Button background) => a(background);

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

			/// <summary>
			/// Builds the tab bar: one tab per page (its short title), then the back button.
			/// </summary>
			public override bool OnHostReady(WindowManager host)
			{
				if (host == null)
				{
					Log2.LogStep("No mwinp");
					return false;
				}
				window = host;
				WindowWorkspace collection = host.N()?.AddCollection("Options");
				if (collection == null)
				{
					Log2.LogStep("Could not create collection 'Options'");
					return false;
				}
				Window.WindowOptions options = new Window.WindowOptions
				{
					BWn = Window.WindowAnchor2.Standard,
					BWP = 640f,
					BWp = 24f,
					BWQ = Window.WindowAnchor.BWG,
					BWs = "MWIN_TEXBUT_NONE",
					BWT = "MWIN_TEXBUT_NONE",
					BWt = "MWIN_FONT_DEFAULT"
				};
				CEQ = collection.AddWindow("Tabs", in options);
				if (CEQ == null)
				{
					return false;
				}
				tabs.Clear();
				float width = 560f / System.Math.Max(1, pages.Count);
				for (int i = 0; i < pages.Count; i++)
				{
					Button tab = CEQ.GetBuilder().AddButton("Tab" + i, Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", pages[i].CRH?.Get() ?? "", i * width, 2f, width - 2f, 20f);
					tabs.Add(tab);
				}
				backButton = CEQ.GetBuilder().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 565f, 2f, 73f, 20f);
				CEQ.A(this);
				OnData(null);
				return true;
			}

			public override void OnLoad()
			{
				ClosePage();
				current = null;
				CEq = null;
			}

			/// <summary>
			/// Opens the page given as data (a ScreenId), else the current page, else the one shown
			/// last, else the first.
			/// </summary>
			public override void OnData(object data)
			{
				EngineConstants.PageDescriptor reopen = current;
				if (data is ScreenId && Find((ScreenId)data) != null)
				{
					reopen = Find((ScreenId)data);
				}
				else if (reopen == null && pages.Count > 0)
				{
					LaunchManager.Options options = optionsGetter?.Invoke();
					reopen = (options != null ? Find(options.OptionsSubScreenId) : null) ?? pages[0];
				}
				ClosePage();
				current = null;
				if (reopen != null)
				{
					B(reopen.CRg);
				}
			}

			public override void OnRedraw()
			{
				current?.CRj?.Invoke();
			}

			/// <summary>
			/// Escape leaves the options as the back button does; other events go to the page shown
			/// (its preview is drawn on them).
			/// </summary>
			public override void OnEvent(InputEvent e)
			{
				if (e == InputEvent.Escape && backButton != null)
				{
					OnCommand(backButton, backButton.CreateRequest());
				}
				else if (e != InputEvent.Escape && current != null)
				{
					GetPage(current)?.OnEvent(e);
				}
			}

			/// <summary>
			/// A tab opens its page; the back button confirms and closes the page and leaves the
			/// options; other commands go to the current page.
			/// </summary>
			public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
			{
				int tab = button != null ? tabs.IndexOf(button) : -1;
				if (tab >= 0 && tab < pages.Count)
				{
					B(pages[tab].CRg);
					return true;
				}
				if (button == null || button != backButton)
				{
					return current?.CRI != null && current.CRI(button, snapshot);
				}
				bool allow = true;
				current?.CRJ?.Invoke(true, out allow);
				if (!allow)
				{
					return true;
				}
				ScreenId shown = screen != null ? screen.GetCurrentScreen() : ScreenId.None;
				current?.CRk?.Invoke(true);
				ClosePage();
				current = null;
				// A page whose close leaves the options itself (General, Sounds) has gone back already.
				if (screen != null && screen.GetCurrentScreen() != shown)
				{
					return true;
				}
				return backAction == null || backAction();
			}
		}
	}
}
